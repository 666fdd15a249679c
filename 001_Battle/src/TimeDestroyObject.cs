using UnityEngine;

public class TimeDestroyObject : MonoBehaviour
{
	public void Init(float time)
	{
		// The delay is in scaled time, so a zero timeScale postpones it.
		Destroy(gameObject, time);
	}
}
