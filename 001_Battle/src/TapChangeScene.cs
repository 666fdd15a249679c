/*
 * Start only waits one second before ending, and Update does nothing.
 */
using UnityEngine;
using System.Collections;

public class TapChangeScene : MonoBehaviourCustom
{
	IEnumerator Start()
	{
		
		yield return new WaitForSeconds(1);
	}
	
	void Update()
	{
	}
}
