/*
 * Turns pointer enter and exit over an active object into events. Entering fires OnEnter; leaving
 * fires OnEnter and then action when the exit point's local y exceeds 80, and otherwise fires
 * OnExit.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.Events;

public class FlickButton : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{	
	public OnEnterFlick OnEnter;
	public OnExitFlick OnExit;
	public UnityAction action;

	[System.Serializable]
	public class OnEnterFlick : UnityEvent
	{

	}
	[System.Serializable]
	public class OnExitFlick : UnityEvent
	{
		
	}

	public void OnPointerEnter(PointerEventData eventData)
	{
		if (gameObject.GetActive ()) 
		{
			OnEnter.Invoke();
		}
	}

	public void OnPointerExit(PointerEventData eventData)
	{
		if (gameObject.GetActive ()) 
		{
			if (transform.InverseTransformPoint (eventData.position).y > 80) 
			{
				OnEnter.Invoke();
				if(action != null)
				{
					action();
				}
			} 
			else 
			{
				OnExit.Invoke();
			}
		}
	}
}
