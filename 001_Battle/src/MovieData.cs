/*
 * A MonoBehaviour with empty Start and Update methods.
 */
using UnityEngine;

public class MovieData : MonoBehaviour {

	void Start () {
	
	}
	
	void Update () {
	
	}
}
