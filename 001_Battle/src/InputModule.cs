 /*
  * Input module with an empty Process; GetDepth reports the depth of the first cached raycast hit.
  */
 using UnityEngine.Events;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class InputModule : BaseInputModule
{
	public int GetDepth(){
		return FindFirstRaycast(m_RaycastResultCache).depth;
	}
	
	// Body.
	public override void Process()
	{

	}
}
