/*
 * Turns pointer events on a UI element into click, long-press, drag and drop events for a target
 * object, and keeps the element over that object every frame. current and status are static, so
 * across all UnitMove instances only one gesture runs at a time. OnPointerDown starts
 * PressCoroutine, which raises Press after enough fixed updates. Releasing before then raises
 * Click, while dragging with DragTriger set moves the target under the pointer and ending the drag
 * raises Drop.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;

public class UnitMove : MonoBehaviour, IPointerExitHandler, IPointerDownHandler, IPointerUpHandler, IDragHandler, IEndDragHandler
{
	public bool DragTriger = false;
	/// <summary>
	/// Fixed-update steps before a held press becomes a long press; for example, 50 steps at a 0.02
	/// s fixed step take one second.
	/// </summary>
	[Range( 1, 300 )][SerializeField] private int _tapCallFrameCount;

	public DragEvent Drag;
	public DropEvent Drop;
	public ClickEvent Click;
	public PressEvent Press;

	public GameObject target;
	public Camera Subcamera;
	public bool Interactable;

	private RectTransform rect;
	private Vector2 ScreenScale;

	private int PressCount = 0;
	private IEnumerator PressIEnu;
	
	private static UnitMove current;
	private enum ButtonStatus{
		Down,
		Click,
		Longpress,
		Drag,
		Drop,
	}
	private static ButtonStatus status;
	private int pointer_Id;


	private void Awake(){
		// Factors converting screen pixels into the units Update writes to anchoredPosition; for
		// example, on a 2272-pixel-wide screen x values are halved.
		ScreenScale = new Vector2 (1136f / Screen.width, 640f / Screen.height);
		// Each instance's Awake resets the shared status, as if no gesture were running.
		status = ButtonStatus.Drop;
	}

	/// <summary>
	/// Frees the shared gesture slot, so any instance can start a new press.
	/// </summary>
	public void DefaultStatus(){
		current = null;
		status = ButtonStatus.Drop;
	}

	public void Set(UnitModel model){
		target = model.gameObject;
	}
	
	// pointer down
	public void OnPointerDown(PointerEventData eventData){

		if (!Interactable)
			return;
		
		// Another instance owns the running gesture, so this press is ignored.
		if (current != null)
			return;
		
		// A new press starts only after the previous gesture has finished; Down and Drag block it.
		if(	status == ButtonStatus.Drop || 
		   	status == ButtonStatus.Click ||
		   	status == ButtonStatus.Longpress )
		{
			if(target.GetActive()){
				// Starting and stopping by name lets the other handlers cancel the coroutine with
				// the same string.
				StopCoroutine("PressCoroutine");
				StartCoroutine("PressCoroutine");
				
				current = this;
				status = ButtonStatus.Down;
				// Drag and end-drag accept only this pointer id, so a second finger cannot move
				// the target.
				pointer_Id = eventData.pointerId;
			}
		}
	}

	IEnumerator PressCoroutine(){
		PressCount = 0;
	
		if(target.GetActive()){
			while( PressCount < _tapCallFrameCount ){
				yield return new WaitForFixedUpdate();
				PressCount++;
			}
			// After a long press, current stays set until pointer up, so no other instance can
			// start in the meantime.
			status = ButtonStatus.Longpress;
			Press.Invoke();
		}
	}

	//pointer out
	public void OnPointerExit(PointerEventData eventData){
		
		if(current != this)
			return;
		
		// Leaving the element cancels the press only when dragging is off; with DragTriger set,
		// the pointer may leave while it drags.
		if(target.GetActive()&&DragTriger==false){
			StopCoroutine("PressCoroutine");
			DefaultStatus();
		}
	}

	//pointer up
	public void OnPointerUp(PointerEventData eventData){

		if(current != this)
			return;
		
		// After a long press, releasing only frees the slot and raises no click.
		if(status == ButtonStatus.Longpress){
			current = null;
		}
		if(status == ButtonStatus.Down){
				if(target.GetActive()&&PressCount>=0){
				StopCoroutine("PressCoroutine");
				Click.Invoke();
				
				current = null;
				status = ButtonStatus.Click;
			}
		}
	}
	
	public void OnDrag(PointerEventData eventData){

		if(current != this || pointer_Id != eventData.pointerId)
			return;
		
		// Any drag cancels the pending long press. With DragTriger off, status stays Down, so
		// releasing still clicks.
		StopCoroutine("PressCoroutine");

		if(target.GetActive()){
			if(DragTriger==false) return;

			// A negative count marks the press as a drag; OnPointerUp clicks only while PressCount
			// is 0 or more.
			PressCount = -1;

			Vector2 _pos = Subcamera.ScreenToWorldPoint(eventData.position);
			// Keeps the target's own z, so only x and y follow the pointer.
			target.transform.position = new Vector3( _pos.x, _pos.y, target.transform.position.z );

			Drag.Invoke ();
			status = ButtonStatus.Drag;
		}
	}
	
	
	public void OnEndDrag(PointerEventData eventData){

		if(current != this)
			return;

		if(target.GetActive()){

			// Only the pointer that started the drag can drop it.
			if(status == ButtonStatus.Drag&&pointer_Id==eventData.pointerId){
				Drop.Invoke();

				current = null;
				status = ButtonStatus.Drop;
			}
		}
	}

	void OnApplicationPause(bool pauseStatus)
	{
		// On resume, a drag cut off by the pause is finished with Drop, so the shared status does
		// not stay in Drag.
		if(pauseStatus == false)
		{
			if(current != this)
				return;

			if(target.GetActive()){
				if(status == ButtonStatus.Drag){
					Drop.Invoke();
					
					current = null;
					status = ButtonStatus.Drop;
				}
			}
		}
	}
	
	void Start(){
		rect = GetComponent<RectTransform>();
	}
	
	void Update(){
		// Projects the target through Subcamera and scales the result into anchored units, keeping
		// this element over it every frame.
		if(target != null){
			Vector2 pos = Subcamera.WorldToScreenPoint(target.transform.position);
			rect.anchoredPosition = new Vector2(pos.x * ScreenScale.x, pos.y * ScreenScale.y);
		}
	}
	
	[System.Serializable]
	public class DragEvent : UnityEvent{}
	[System.Serializable]
	public class DropEvent : UnityEvent{}
	[System.Serializable]
	public class ClickEvent : UnityEvent{}
	[System.Serializable]
	public class PressEvent : UnityEvent{}
}
