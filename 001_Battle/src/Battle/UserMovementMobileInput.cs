/*
 * Drives the player's horizontal movement from a touch pad. OnPointerDown claims one finger, and
 * Update follows that finger through Input.touches, recording where it began and where it is now.
 * MouseControl places the pad and knob. GetCommand turns the horizontal drag into Left, Right or
 * None for Run; while the actor aims, the drag steers the target icon instead. A quick release
 * steps, and losing the finger ends the press and idles the actor.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace Battle
{
    public class UserMovementMobileInput : MonoBehaviour, IEventSystemHandler, IPointerDownHandler, IPointerUpHandler
    {
        /// <summary>
        /// The maximum length, in canvas units, of the knob's offset from the pad.
        /// </summary>
        private const float maxRadius = 62.0f;
        public Actor actor;
        public GameObject Mouse;
        public Transform Pointer;

        public float PointerWidthPosition;
        public float PointerheightPosition;

        public bool NoMeveflag;
        public bool NoImageActive;
        
        Vector3 controlPosition;
        /// <summary>
        /// Pointer id of the finger that owns the current press; other fingers cannot end the press
        /// or idle the actor.
        /// </summary>
        int myFingerId;

        float touchTime;
        Vector2 canvasSize = Vector2.zero;
        Vector2 canvasScale = Vector2.one;
        /// <summary>
        /// The value startAt and endAt return to whenever a press ends.
        /// </summary>
        readonly Vector2 initPosition = new Vector2(9999, 9999);
        Vector2 startAt = Vector2.zero;
        Vector2 endAt = Vector2.zero;
        bool onPressing = false;
        public Command CurrentDirectionCommand;
        
        private void Awake()
        {
        }

        private void Start()
        {
            canvasSize = BattleUIController.Instance.GetCanvasSize();
            canvasScale = new Vector2(canvasSize.x / Screen.width, canvasSize.y / Screen.height);

            NoMeveflag = GameDataManager.Instance.prefsData.BattlePrefs.isPadFix;
            NoImageActive = GameDataManager.Instance.prefsData.BattlePrefs.isPadActive;
        }

        public void SetActor(Actor actor)
        {
            this.actor = actor;
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            // A second finger is ignored while one finger already owns the pad.
            if (!this.enabled || actor == null || onPressing)
            {
                return;
            }

            // Only the finger and the time are stored here; startAt and endAt are filled from the
            // touch's Began phase in Update.
            myFingerId = eventData.pointerId;
            touchTime = Time.time;
            onPressing = true;
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            if (!this.enabled || actor == null || !onPressing)
            {
                return;
            }

            if (!BattleManager.Instance.IsAutoMode)
            {

                // A release within 0.17 s of the press steps in the direction from GetCommand. A
                // longer press idles the actor only when the owning finger lifts.
                if (((Time.time - touchTime) < 0.17f))
                {
                    actor.Step(GetCommand());
                    BattleManager.Instance.SetLastControlTime();
                }
                else if (myFingerId == eventData.pointerId)
                {
                    actor.Idle(false);
                }
            }

            // Only the owning finger ends the press, so lifting another finger leaves movement
            // running.
            if (myFingerId == eventData.pointerId)
            {
                InitPosition();
                onPressing = false;
            }
        }

        private void Update()
        {
            if (onPressing)
            {
                Touch currentTouch = new Touch();
                int phase = 0;//0:Began, 1:Moved, 2:Stationary, 3:Ended

                // No touches at all means the owning finger is gone without a pointer-up, so the
                // press is ended here.
                if (Input.touches.Length <= 0)
                {
                    myFingerId = 0;
                    if (actor != null)
                    {
                        actor.Idle(false);
                    }
                    InitPosition();
                    onPressing = false;
                    phase = 3; // Ended
                }
                else
                {
                    currentTouch = GetMyTouch();
                    phase = (int)currentTouch.phase;

                    //OnPointerUpが再起しなくても強制的に消す処理
                    if (currentTouch.fingerId != myFingerId)
                    {
                        // GetMyTouch falls back to another finger when the owner is missing, so a
                        // mismatch here ends the press.
                        phase = 3; //ENDED
                        if (actor != null)
                        {
                            actor.Idle(false);
                        }
                        InitPosition();
                        onPressing = false;
                    }
                }

                if (onPressing)
                {
                    // The Ended and Canceled phases return here, skipping pad drawing and movement
                    // for this frame; OnPointerUp then clears the press.
                    switch (phase)
                    {
                        case 0: OnBegan(currentTouch); break;
                        case 1: OnMoved(currentTouch); break;
                        case 2: OnStationary(currentTouch); break;
                        case 3: return;
                        default: return;
                    }
                }
            }

            MouseControl();

            //Joystick
            CurrentDirectionCommand = Command.None;
            if (actor != null)
            {
                // Cleared every frame before any early return, so the actor sees no direction
                // unless a run is issued below.
                actor.SetInputtingDirection(CurrentDirectionCommand);
            }

            if (!onPressing || BattleManager.Instance.IsAutoMode)
            {
                return;
            }

            if (actor != null)
            {

                if (actor.IsAiming)
                {
                    TargetMove();
                }
                else
                {
                    CurrentDirectionCommand = GetCommand();

                    actor.SetInputtingDirection(CurrentDirectionCommand);
                    actor.Run(CurrentDirectionCommand);
                }
            }

            BattleManager.Instance.SetLastControlTime();
        }

        void OnBegan(Touch touch)
        {
            // Sets both ends to the touch point, so the drag starts at zero length.
            startAt = touch.position;
            endAt = touch.position;
        }

        void OnMoved(Touch touch)
        {
            endAt = touch.position;
        }

        void OnStationary(Touch touch)
        {
            endAt = touch.position;
        }

        void OnEnded(Touch touch)
        {
            endAt = touch.position;
        }

        Command GetCommand()
        {
            // With the pad fixed, a press that starts on the right half of the screen gives no
            // direction.
            if (NoMeveflag && startAt.x > Screen.width / 2f)
            {
                return Command.None;
            }

            // move direction determination (less than 8 pixel move distance is invalidity)
            if (Mathf.Abs(startAt.x - endAt.x) < 8f)
            {
                return Command.None;
            }

            // Past the dead zone only the sign matters: start x 100 with end x 120 gives Right,
            // and end x 80 gives Left.
            if (startAt.x < endAt.x)
            {
                return Command.Right;
            }
            else if (endAt.x < startAt.x)
            {
                return Command.Left;
            }

            return Command.None;
        }

        Touch GetMyTouch()
        {
            Touch[] touches = Input.touches;
            for (int i = 0; i < touches.Length; i++)
            {
                if (touches[i].fingerId == myFingerId)
                {
                    return touches[i];
                }
            }
            // Returns the newest touch when the owning finger is not found; Update then sees a
            // different fingerId and ends the press.
            return Input.touches[Input.touches.Length - 1];
        }

        void MouseControl()
        {
            // NoImageActive hides the pad image, but input still works.
            Mouse.SetActive(!NoImageActive);

            if (onPressing && (!NoMeveflag || !(startAt.x > ((float)Screen.width) / 2f)))
            {
                Vector3 position;
                if (!NoMeveflag)
                {
                    controlPosition = new Vector3(startAt.x, startAt.y, 100);
                    controlPosition.z = 0;

                    LocatorController controller = GetComponent<LocatorController>();
                    Vector3 tmpPosition = controller.getLocatorPosition(startAt);
                    // With a floating pad, the pad image moves under the press origin, converted
                    // from screen pixels to centred canvas coordinates.
                    Mouse.transform.localPosition = new Vector3((tmpPosition.x * canvasScale.x) - canvasSize.x / 2f, (tmpPosition.y * canvasScale.y) - canvasSize.y / 2f);

                    position = new Vector3(startAt.x * canvasScale.x, startAt.y * canvasScale.y, 100);
                }
                else
                {
                    position = new Vector3(Mouse.transform.localPosition.x + canvasSize.x / 2f, Mouse.transform.localPosition.y + canvasSize.y / 2f, 100);
                    // With the pad fixed, startAt is recomputed from the pad image's position, so
                    // the drag is measured from the pad and not from where the finger landed.
                    startAt = new Vector2((Mouse.transform.localPosition.x + canvasSize.x / 2f) / canvasScale.x, (Mouse.transform.localPosition.y + canvasSize.y / 2f) / canvasScale.y);
                }

                controlPosition = new Vector3(endAt.x * canvasScale.x, endAt.y * canvasScale.y, 100);
                controlPosition.z = 0;
                // The knob offset, end minus start in canvas units, is clamped to a length of
                // maxRadius.
                Pointer.localPosition = Vector3.ClampMagnitude(controlPosition - position, maxRadius);
            }
            else
            {
                // A fixed-pad press that began on the right half is dropped, so Update stops
                // moving the actor for it.
                if (onPressing && NoMeveflag && startAt.x > Screen.width / 2f)
                {
                    onPressing = false;
                }

                LocatorController controller = GetComponent<LocatorController>();
                // At rest the pad sits at the given fractions of screen width and height, with the
                // knob centred.
                Vector3 tmpPosition = controller.getLocatorPosition(new Vector2(Screen.width * PointerWidthPosition, Screen.height * PointerheightPosition));
                Mouse.transform.localPosition = new Vector3((tmpPosition.x * canvasScale.x) - canvasSize.x / 2f, (tmpPosition.y * canvasScale.y) - canvasSize.y / 2f);
                Pointer.localPosition = Vector3.zero;
            }
        }

        void InitPosition()
        {
            startAt = this.initPosition;
            endAt = this.initPosition;
        }

        void TargetMove()
        {
            // A zero-length drag normalises to the zero vector, leaving the target icon with no
            // direction.
            Vector2 startControl = endAt - startAt;//=MOUSE VECTOR

            Vector3 mouse = new Vector3(startControl.x, startControl.y, 0);
            mouse.Normalize();
            BattleUIController.Instance.MoveTargetIcon(mouse);
        }
    }
}
