/*
 * Makes a UI button that can be dragged around the screen and flung. While it is dragged, Update
 * records each frame's displacement. After release, the button keeps moving by that amount, which
 * shrinks by SlowValue every frame until it stops. MoveLimitPosition keeps the button inside the
 * enclosing Canvas. A click that does not finish a drag plays a tap sound and calls the board
 * manager's drag event, and animator booleans mirror the pressed, normal and disabled states.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace BBS
{
	public class BBSDragButtonController : MonoBehaviour,
		IPointerDownHandler,
		IPointerClickHandler,
		IDragHandler,
		IEndDragHandler
		{
			public Animator Anim;
			private Vector2 _size = Vector2.zero;
			/// <summary>
			/// The size is read from sizeDelta on first use and cached; a real size of zero would
			/// be read again on every access.
			/// </summary>
			private Vector2 size { get { if ( _size == Vector2.zero ) { _size = Myrect.sizeDelta; } return _size; } }

			private RectTransform _Myrect;
			private RectTransform Myrect {
				get {  if ( _Myrect == null ) { _Myrect = this.gameObject.GetComponent<RectTransform>(); }
					return _Myrect;
				}
			}
			
			public bool Interactable  = true; // 操作抑制
			
			public float SlowValue = 0.8f;
			
			private Vector2 moveValue = new Vector2(0, 0);
			private Vector2 prevPosition =  new Vector2(0, 0);
			
			private Vector2 _canvas_size = Vector2.zero;
			/// <summary>
			/// Walks up the parents to the first Canvas and caches its size; if none is found the
			/// value stays zero and is looked up again on the next read.
			/// </summary>
			private Vector2 canvas_size {
				get
				{
					if ( _canvas_size == Vector2.zero )
					{
						Canvas canvas = transform.parent.GetComponent<Canvas>();
						
						Transform temp = transform.parent;
						
						while ( canvas == null )
						{
							canvas = temp.parent.GetComponent<Canvas>();
							
							if( temp.parent == null )
							{
								break;
							}
							
							temp = temp.parent;
						}
						
						if ( canvas != null )
						{
							_canvas_size = canvas.GetComponent<RectTransform>().sizeDelta;
						}
					}
					
					return _canvas_size;
				}
				
			}
			
			/// <summary>
			/// Decides whether Update tracks the drag or lets the button coast, and blocks the
			/// click action while it is still set.
			/// </summary>
			private bool Draging = false;
			
			void Start () {
			}
			
			void Update () {
				if ( !Interactable ) {
					if ( Anim != null ) {
						Anim.SetBool("Pressed", false );
						Anim.SetBool("Normal", false );
						Anim.SetBool("Disabled", true );
					}
					return;
				}

				if(Draging)
				{
					SetDragValue ();
				}
				
				else
				{
					moveIcon ();
				}
			}
			
			public void OnDrag(PointerEventData dragpointer)
			{
				Vector3 mousePos = Input.mousePosition; // UIのマウスの座標
				
				Vector2 viewportPos = Camera.main.ScreenToViewportPoint(mousePos);
				
				// Converts the viewport fraction to canvas-centred coordinates. Example: on an
				// 800-wide canvas, viewport x 0.75 gives 800*0.75-400 = 200.
				transform.localPosition = new Vector2(canvas_size.x * viewportPos.x - (canvas_size.x / 2), canvas_size.y * viewportPos.y - (canvas_size.y / 2));
				
				Draging = true;
			}
			
			public void OnEndDrag(PointerEventData dragpointer)
			{
				Draging = false;
				
				if ( Anim != null ) {
					Anim.SetBool("Pressed", false );
					Anim.SetBool("Normal", true );
				}
			}
			
			public void OnPointerClick(PointerEventData dragpointer)
			{
				if ( Anim != null ) {
					Anim.SetBool("Pressed", false );
					Anim.SetBool("Normal", true );
				}
				
				if (!Draging) // マウスを左クリックしたとき
				{
					Singleton<CriSoundManager>.Instance.PlaySystemSE("TapSoundSE", CriSoundModel.buttonNameDic[SE_NAME.OK_SMALL]);
					
					Singleton<BBSManager>.Instance.DragButtonEvent();
				}
				
				Draging = false;
			}
			
			public void OnPointerExit( PointerEventData data )
			{
				if ( Anim != null ) {
					Anim.SetBool("Pressed", false );
					Anim.SetBool("Normal", true );
				}
			}
			
			public void OnPointerDown(PointerEventData data)
			{
				if ( Anim != null ) {
					Anim.SetBool("Pressed", true );
					Anim.SetBool("Release", false );
				}
			}
			
			private void SetDragValue()
			{
				moveValue = Myrect.anchoredPosition - prevPosition;
				prevPosition = Myrect.anchoredPosition;
				
				    MoveLimitPosition();
			}
			
			private void moveIcon()
			{
				if ( moveValue == Vector2.zero )
				{
					return;
				}
				
				// The velocity shrinks each frame. At 0.8, a 10-unit step becomes 8, then 6.4, and
				// so on, and it is set to zero once its length is 1 or less.
				moveValue *= SlowValue;
				
				Myrect.anchoredPosition += moveValue;

				MoveLimitPosition();
				
				if ( Vector2.Distance( Vector2.zero, moveValue ) <= 1 )
				{
					moveValue = Vector2.zero;
				}
				
				prevPosition = Myrect.anchoredPosition;
			}
			
			private void MoveLimitPosition()
			{
				float y = Myrect.anchoredPosition.y;
				float x = Myrect.anchoredPosition.x;
				
				// Keeps half the button inside half the canvas. Example: with a canvas height of
				// 1000 and a button height of 100, y is held between -450 and 450.
				if ( Myrect.anchoredPosition.y > canvas_size.y / 2f - size.y / 2f )
				{
					y = canvas_size.y / 2f - size.y / 2f;
				}
				
				if ( Myrect.anchoredPosition.y < -canvas_size.y / 2f + size.y / 2f )
				{
					y = -canvas_size.y / 2f + size.y / 2f;
				}
				
				if ( Myrect.anchoredPosition.x > canvas_size.x / 2f - size.x / 2f )
				{
					x = canvas_size.x / 2f - size.x / 2f;
				}
				
				if ( Myrect.anchoredPosition.x < -canvas_size.x / 2f + size.x / 2f )
				{
					x = -canvas_size.x / 2f + size.x / 2f;
				}
				
				Myrect.anchoredPosition = new Vector2( x, y );
			}
			
		}
	}
