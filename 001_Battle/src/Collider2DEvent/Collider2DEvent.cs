/*
 * Turns the first touch into press, drag, drop and click events for 2D colliders. Update reads
 * touch 0, and EventChanger advances the shared state from the touch phase. Update then acts on
 * that state: on Tap it hit-tests the touch point with Physics2D and remembers the hit object,
 * then it calls the matching Collider2DEvent handler on that object and returns to None.
 * ColliderPointer carries the start and end positions to every handler and recomputes the drag
 * distance whenever the end is set.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace Collider2DEvent{
	//******************************
	// Interface
	//******************************	
	public interface IPressCollider2D: UnityEngine.EventSystems.IEventSystemHandler{
		void OnPressCollider2D(ColliderPointer pointer);
	}
	public interface IDragCollider2D: UnityEngine.EventSystems.IEventSystemHandler{
		void OnDragCollider2D(ColliderPointer pointer);
	}
	public interface IDropCollider2D: UnityEngine.EventSystems.IEventSystemHandler{
		void OnDropCollider2D(ColliderPointer pointer);
	}
	public interface IClickCollider2D: UnityEngine.EventSystems.IEventSystemHandler{
		void OnClickCollider2D(ColliderPointer pointer);
	}
}

//******************************
// Extension
//******************************	
public class Model3Dbehavior : MonoBehaviour
{
	public Camera targetCamera;

	public enum State{
		None=0,
		Tap,
		Press,
		PressWait,
		Drag,
		Release,
		PressRelease,
		DragRelease,
	}



	//******************************
	// Member
	//******************************	

	// state
	public State state;
	
	// etc Instance
	private GameObject Obj = null;
	/// <summary>
	/// A single pointer instance is reused for every gesture and passed to each handler, so its
	/// fields keep their values between touches until overwritten.
	/// </summary>
	private ColliderPointer Pointer = new ColliderPointer();
	/// <summary>
	/// Holds the last moveLength delivered to a drag handler; it is reset to 0 on every new tap.
	/// </summary>
	private float prevLenge = 0;
	/// <summary>
	/// Set through Active; while false, Update returns before reading touches, so the state stays
	/// wherever it was.
	/// </summary>
	bool ColliderActive = false;
	//* private
	private Vector2 startPosition;
	//* input action t
	private int		currentPressFrameCount=0;				
	
	//******************************
	// Motion
	//******************************	
	// action-call
	public int PressCallFrameCount=15;
	//* input action m
	private float ClickSurplus=10;
		
	//******************************
	// Event
	//******************************	
	public event UnityAction PointerUpCallback;
	public event UnityAction PointerDownCallback;



	//******************************
	// Life cycle
	//******************************	
	void Awake(){
		ColliderActive = true;
		state=State.None;
	}

	void Update(){

		if(ColliderActive==false) return;
		// With no touch the state machine pauses, so release handling needs a frame in which touch
		// 0 reports Ended.
		if(Input.touchCount<=0) return;

		Touch singleTouch = Input.GetTouch(0);
		EventChanger (singleTouch);


		// Tap lasts one frame: it records the start point, hit-tests the touch and moves on to
		// Press whether or not a collider was hit.
		if(state==State.Tap){
			startPosition = singleTouch.position;
			prevLenge = 0;

			// Converts the touch through the Camera on this same GameObject; assigning to Vector2
			// drops z, and OverlapPoint returns one collider at that point or null.
			Vector2 pointerPos = GetComponent<Camera>().ScreenToWorldPoint(singleTouch.position);
			Collider2D col2d = Physics2D.OverlapPoint(pointerPos);
			Pointer.dragStartPosition=singleTouch.position;

			if (col2d!=null) {
				Obj = col2d.transform.gameObject;
				PointerDownCallback();
			}
			state = State.Press;
		}
		else if(state==State.Press){
			// Without a hit object no press event fires; the state waits in Press until release or
			// a drag.
			if(Obj==null) return;
			currentPressFrameCount ++;
			// Counts frames with a touch held in Press; at the default 15, the press handler fires
			// on the 15th such frame after the Tap frame.
			if(currentPressFrameCount>=PressCallFrameCount){
				var getCom = Obj.GetComponent(typeof(Collider2DEvent.IPressCollider2D)) as Collider2DEvent.IPressCollider2D;
				if(getCom != null) getCom.OnPressCollider2D(Pointer);
				// PressWait has no branch of its own, so the press handler fires once per touch
				// and the counter is reset below.
				state = State.PressWait;
			}
		}
		else if(state==State.Drag){
			Pointer.dragEndPosition = singleTouch.position;
				if(Obj!=null){ 
				var getCom2 = Obj.GetComponent(typeof(Collider2DEvent.IDragCollider2D)) as Collider2DEvent.IDragCollider2D;
				// The drag handler runs only when the distance from the start has changed since
				// the last call, so a finger held still sends no repeat events.
				if(getCom2 != null && Pointer.moveLength!=prevLenge)
				{
					getCom2.OnDragCollider2D(Pointer);
					prevLenge = Pointer.moveLength;
				} 
			}
		}
		else if(state==State.Release){
			var getCom3 = Obj.GetComponent(typeof(Collider2DEvent.IClickCollider2D)) as Collider2DEvent.IClickCollider2D;
			getCom3.OnClickCollider2D(Pointer);
			PointerUpCallback();
			state = State.None;
		}
		else if(state==State.PressRelease){
			PointerUpCallback();
			state=State.None;
		}
		else if(state==State.DragRelease){
			var getCom4 = Obj.GetComponent(typeof(Collider2DEvent.IDropCollider2D)) as Collider2DEvent.IDropCollider2D;
			getCom4.OnDropCollider2D(Pointer);
			PointerUpCallback();
			state=State.None;
		}

		// Clearing Obj ends the gesture, so the next Began phase can start a new Tap.
		if(state == State.None) Obj=null;
		if(state != State.Press) currentPressFrameCount=0;
	}

	//******************************
	// public
	//******************************	

	public void Active(bool flag){
		ColliderActive = flag;
	}
	
	//******************************
	// private
	//******************************	
	
	//**
	// MouseInput action
	private void EventChanger(Touch singleTouch){
		// Began is ignored while a gesture runs, so a new touch cannot restart it mid-way.
		if(singleTouch.phase == TouchPhase.Began){
			if(state!=State.None) return;
			state = State.Tap;
		}
		if(singleTouch.phase == TouchPhase.Moved){
			if(state != State.Press && state != State.Drag) return;
			// Moves closer than ClickSurplus to the start point stay a press. For example, 6 px
			// away with ClickSurplus 10 keeps Press, and PressWait never turns into Drag because
			// the check above rejects it.
			if(Mathf.Abs((startPosition-singleTouch.position).magnitude)<ClickSurplus) return;
			state=State.Drag;
		}
		// On release with no hit object the state falls back to None. With a hit object whose
		// handler fits no case, the release goes through PressRelease back to None.
		if(singleTouch.phase == TouchPhase.Ended){
			// The end position is set before the release state is chosen, so click and drop
			// handlers see the final moveLength.
			Pointer.dragEndPosition = singleTouch.position;
			
			if(Obj!=null){
				var getCom3 = Obj.GetComponent(typeof(Collider2DEvent.IClickCollider2D)) as Collider2DEvent.IClickCollider2D;
				var getCom4 = Obj.GetComponent(typeof(Collider2DEvent.IDropCollider2D)) as Collider2DEvent.IDropCollider2D;
				// Drop takes priority after a drag; click applies only to a touch still in Press.
				// A release from PressWait, or a drag over an object without a drop handler, ends
				// in PressRelease.
				if(getCom4!=null && state == State.Drag) {
					state=State.DragRelease;
				}else if(getCom3!=null && state == State.Press) {
					state=State.Release;
				}else {
					state=State.PressRelease;
				}
			}else{
				state = State.None;
			}
		}
	}
}

/// <summary>
/// Gesture data passed to handlers. moveLength is the straight-line distance from start to end; for
/// example, start (0,0) and end (3,4) give 5.
/// </summary>
public class ColliderPointer{
	public Vector2 pointerPosition;       			// Current touch position
	public Vector3 pointerWorldPosition;       		// Current WorldPosition
	public int ClickCount;                      	// Tap Call count
	
	public Vector2 dragStartPosition;      			// Drag Start position
	
	private Vector2 _dragEndPosition;       			// Drag End position
	/// <summary>
	/// Writing dragEndPosition is the only way moveLength changes, because SetMove runs solely from
	/// this setter.
	/// </summary>
	public Vector2 dragEndPosition{
		set{
			_dragEndPosition =	value;
			SetMove ();
		}
		get{
			return _dragEndPosition;
		}
	}
	
	public float moveLength{ get; private set;}
		
	private void SetMove(){
		moveLength = Vector2.Distance(dragEndPosition, dragStartPosition);
	}
}
