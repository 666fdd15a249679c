/*
 * Keeps this object alive when another scene is loaded.
 */
using UnityEngine;

public class TapCanvasController : MonoBehaviourCustom
{	
	void Awake()
	{
		DontDestroyOnLoad(this.gameObject);
	}
}
