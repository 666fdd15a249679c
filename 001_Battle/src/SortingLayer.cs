using UnityEngine;

public class SortingLayer : MonoBehaviour
{
	/// <summary>
	/// Needs a Renderer on the same object and looks it up on every access.
	/// </summary>
	public int OrderInLayer
	{
		get { return GetComponent<Renderer>().sortingOrder; }
		set { GetComponent<Renderer>().sortingOrder = value; }
	}
}
