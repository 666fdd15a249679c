/*
 * Drives the player's horizontal movement from an on-screen pad and the keyboard. Pointer handlers
 * record where a press starts and where it is now. Update reads WASD: held keys feed the same
 * start/end pair through InputKey, and quick repeat presses of A or D become steps. MouseControl
 * then draws the pad. GetCommand turns the horizontal difference of the pair into Left, Right or
 * None for Run; while the actor aims, the pair steers the target icon instead. A short pointer
 * release steps instead of running. The component disables itself in Awake and only handles input
 * once something enables it.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace Battle
{
    public class UserMovementEditorInput : MonoBehaviour, IEventSystemHandler, IPointerDownHandler, IPointerUpHandler, IDragHandler
    {
        public Actor actor;
        public GameObject Mouse;
        public Transform Pointer;
        public float PointerWidthPosition;
        public float PointerheightPosition;

        /// <summary>
        /// Comes from the pad-fix preference in Start. When it is set, presses that begin on the
        /// right half of the screen give no movement, and the drag is measured from the pad image,
        /// which no longer follows the press.
        /// </summary>
        public bool NoMeveflag;
        /// <summary>
        /// Comes from the pad-active preference; when it is true, the pad image is hidden.
        /// </summary>
        public bool NoImageActive;

        /// <summary>
        /// The clamp in MouseControl uses the literal 36, which equals this value.
        /// </summary>
        private const float maxRadius = 36.0f;

        /// <summary>
        /// In seconds: a pointer release sooner than this after the press counts as a tap and makes
        /// the actor step.
        /// </summary>
        const float TAP = 0.17f;
        /// <summary>
        /// Holds the time of the last press. InputKey refreshes it every frame a movement key is
        /// held, so the double-tap window counts from the last frame a key was down.
        /// </summary>
        float touchTime;
        Vector3 tempPosition = Vector3.zero;
        Vector2 canvasSize = Vector2.zero;
        /// <summary>
        /// Canvas units per screen pixel on each axis, set in Start.
        /// </summary>
        Vector2 canvasScale = Vector3.one;
        /// <summary>
        /// For pointer input, startAt and endAt hold the press origin and current position in
        /// screen pixels. For keyboard input they hold a zero origin and the key direction, with
        /// each axis -1, 0 or 1.
        /// </summary>
        Vector2 startAt = Vector2.zero;
        Vector2 endAt = Vector2.zero;
        /// <summary>
        /// True while a pointer or movement key is active; Update moves the actor only while it is
        /// set.
        /// </summary>
        bool onPressing = false;
        /// <summary>
        /// Set on each frame a movement key is held, so MouseControl leaves the pad at rest during
        /// keyboard input.
        /// </summary>
        bool downKey = false;
        public Command CurrentDirectionCommand;

        void IPointerDownHandler.OnPointerDown(PointerEventData eventData)
        {
            if (!this.enabled || actor == null)
            {
                return;
            }

            // Reads Input.mousePosition rather than eventData, so the stored points are raw screen
            // pixels.
            startAt = Input.mousePosition;
            endAt = Input.mousePosition;
            touchTime = Time.time;
            onPressing = true;
        }

        void IPointerUpHandler.OnPointerUp(PointerEventData eventData)
        {
            if (!this.enabled || actor == null)
            {
                return;
            }

            if (!BattleManager.Instance.IsAutoMode)
            {
                // Tap example: a press at 4.00 s released at 4.10 s gives 0.10 < 0.17, so the
                // actor steps in the direction GetCommand derives. A release at 4.30 s returns the
                // actor to idle instead.
                if (((Time.time - touchTime) < TAP))
                {
                    actor.Step(GetCommand());
                    BattleManager.Instance.SetLastControlTime();
                }
                else
                {
                    actor.Idle(false);
                }
            }
            // Cleared in auto mode as well, so a press never outlives its release.
            onPressing = false;
        }

        void IDragHandler.OnDrag(PointerEventData eventData)
        {
            if (!this.enabled || actor == null)
            {
                return;
            }

            endAt = Input.mousePosition;
        }
        private void Awake()
        {
            // Starts disabled. The pointer handlers check enabled, and Update runs only after the
            // component is enabled.
            this.enabled = false;
        }

        private void Start()
        {
            canvasSize = BattleUIController.Instance.GetCanvasSize();
            // Example: a 1280x720 canvas on a 2560x1440 screen gives (0.5, 0.5).
            canvasScale = new Vector2(canvasSize.x / Screen.width, canvasSize.y / Screen.height);

            NoMeveflag = GameDataManager.Instance.prefsData.BattlePrefs.isPadFix;
            NoImageActive = GameDataManager.Instance.prefsData.BattlePrefs.isPadActive;
        }

        public void SetActor(Actor actor)
        {
            this.actor = actor;
        }

        private void Update() 
        {
            // Reset at the start of each frame and set again below by any held movement key.
            this.downKey = false;
            if (actor == null)
            {
                return;
            }
            // Clears the direction first, so a frame without input reports none.
            this.actor.SetInputtingDirection(Command.None);

            #region キーボード操作

            //======================左右連続入力

            if (Input.GetKeyDown(KeyCode.A))
            {
                // A repeat press of A steps left if it comes within 0.34 s of touchTime and the
                // last key direction in endAt was left or none. Example: A released at 5.00 s and
                // pressed again at 5.20 s, with endAt.x at -1, makes the actor run and then step
                // left. Nothing happens while a step or backstep is already playing.
                if ((((Time.time - this.touchTime) < 0.34f) && (this.endAt.x <= 0f)))
                {
                    if ((this.actor.GetCurrentAnimName() != UnitAnimName.Step) && (this.actor.GetCurrentAnimName() != UnitAnimName.Backstep))
                    {
                        this.actor.SetInputtingDirection(Command.Left);
                        this.actor.Run(Command.Left);

                        this.actor.Step(Command.Left);
                        BattleManager.Instance.SetLastControlTime();
                        // Returning here skips the movement and pad handling for this frame.
                        return;
                    }
                }
            }
            else
            {
                // Mirrors the A case for D, but is only checked on frames when A was not just
                // pressed.
                if (Input.GetKeyDown(KeyCode.D) && (((Time.time - this.touchTime) < 0.34f) && (this.endAt.x >= 0f)) && ((this.actor.GetCurrentAnimName() != UnitAnimName.Step) && (this.actor.GetCurrentAnimName() != UnitAnimName.Backstep)))
                {
                    this.actor.SetInputtingDirection(Command.Right);
                    this.actor.Run(Command.Right);
                    this.actor.Step(Command.Right);
                    BattleManager.Instance.SetLastControlTime();
                    return;
                }
            }

            //======================移動処理

            int h = 0;
            // h and v sum the held keys, so opposite keys cancel: A with D gives h = 0.
            int v = 0;

            if (Input.GetKey(KeyCode.A))
            {
                h -= 1;
                this.downKey = true;
            }
            if (Input.GetKey(KeyCode.S))
            {
                v -= 1;
                this.downKey = true;
            }
            if (Input.GetKey(KeyCode.D))
            {
                h += 1;
                this.downKey = true;
            }
            if (Input.GetKey(KeyCode.W))
            {
                v += 1;
                this.downKey = true;
            }
            if (this.downKey)
            {
                // Feeds keyboard input through the same start/end pair that pointer input uses.
                this.InputKey(new Vector2((float)h, (float)v));
            }


                // Only the first released key in the order A, D, W, S is handled each frame. It
                // ends the press and idles the actor unless a step is playing.
                if (Input.GetKeyUp(KeyCode.A))
                {
                    this.onPressing = false;
                    if ((this.actor.GetCurrentAnimName() != UnitAnimName.Step) && (this.actor.GetCurrentAnimName() != UnitAnimName.Backstep))
                    {
                        this.actor.Idle(false);
                    }
                }
                else if (Input.GetKeyUp(KeyCode.D))
                {
                    this.onPressing = false;
                    if ((this.actor.GetCurrentAnimName() != UnitAnimName.Step) && (this.actor.GetCurrentAnimName() != UnitAnimName.Backstep))
                    {
                        this.actor.Idle(false);
                    }
                }
                else if (Input.GetKeyUp(KeyCode.W))
                {
                    this.onPressing = false;
                    if ((this.actor.GetCurrentAnimName() != UnitAnimName.Step) && (this.actor.GetCurrentAnimName() != UnitAnimName.Backstep))
                    {
                        this.actor.Idle(false);
                    }
                }
                else if (Input.GetKeyUp(KeyCode.S))
                {
                    this.onPressing = false;
                    if ((this.actor.GetCurrentAnimName() != UnitAnimName.Step) && (this.actor.GetCurrentAnimName() != UnitAnimName.Backstep))
                    {
                        this.actor.Idle(false);
                    }
                }

            #endregion

            // Runs before the auto-mode check, so the pad is drawn and reset in every mode.
            this.MouseControl();

            // Reset each frame; it holds a run direction only on frames where the actor is told to
            // run.
            this.CurrentDirectionCommand = Command.None;

            if (!onPressing || BattleManager.Instance.IsAutoMode)
            {
                return;
            }

            // While the actor aims, the drag moves the target icon and the actor gets no run
            // command.
            if (actor.IsAiming)
            {
                this.TargetMove();
            }
            else
            {
                CurrentDirectionCommand = GetCommand();
                actor.SetInputtingDirection(CurrentDirectionCommand);
                actor.Run(CurrentDirectionCommand);
            }

            BattleManager.Instance.SetLastControlTime();
        }

        private void InputKey(Vector2 dis)
        {
            // A zero origin makes endAt a pure direction, so GetCommand reads its sign: (-1, 0)
            // gives Left.
            this.startAt = new Vector2(0f, 0f);
            this.endAt = dis;
            // During a step or backstep touchTime is left unchanged, so the double-tap window
            // keeps counting from before the step.
            if ((this.actor.GetCurrentAnimName() != UnitAnimName.Step) && (this.actor.GetCurrentAnimName() != UnitAnimName.Backstep))
            {
                this.touchTime = Time.time;
            }
            this.onPressing = true;
        }

        Command GetCommand()
        {
            // With the pad fixed, a press that starts on the right half of the screen gives no
            // direction.
            if (NoMeveflag && startAt.x > Screen.width / 2f)
            {
                return Command.None;
            }
            // Only x is compared: any horizontal difference, however small, picks a side, and
            // equal x gives None.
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

        void MouseControl()
        {
            this.Mouse.SetActive(!NoImageActive);
            // The pad follows the press only for pointer input, meaning no key is held. When the
            // pad is fixed, it also requires a press that starts on the left half.
            if (this.onPressing && !downKey && (!this.NoMeveflag || !(this.startAt.x > ((float)Screen.width) / 2f)))
            {
                Vector3 position;
                if (this.NoMeveflag)
                {
                    position = new Vector3(this.Mouse.transform.localPosition.x + (this.canvasSize.x / 2f), this.Mouse.transform.localPosition.y + (this.canvasSize.y / 2f), 100f);
                    position.z = 0f;
                    // With the pad fixed, startAt is rebuilt in screen pixels from the pad image's
                    // canvas position, so the drag is measured from the pad. Example: with a
                    // 1280x720 canvas and scale 0.5, a pad at local (-400, -200) is at canvas
                    // (240, 160), giving startAt (480, 320).
                    this.startAt = new Vector2((this.Mouse.transform.localPosition.x + (this.canvasSize.x / 2f)) / this.canvasScale.x, (this.Mouse.transform.localPosition.y + (this.canvasSize.y / 2f)) / this.canvasScale.y);
                }
                else
                {
                    LocatorController controller = base.gameObject.GetComponent<LocatorController>();
                    // With a floating pad, the pad image moves to the locator position for the
                    // press origin, converted from screen pixels to centred canvas coordinates.
                    if (this.Mouse.transform.localPosition != controller.getLocatorPosition(this.startAt))
                    {
                        Vector3 tmpPosition = controller.getLocatorPosition(this.startAt);
                        this.Mouse.transform.localPosition = new Vector3((tmpPosition.x * this.canvasScale.x) - (this.canvasSize.x / 2f), (tmpPosition.y * this.canvasScale.y) - (this.canvasSize.y / 2f));
                    }
                    position = new Vector3(this.startAt.x * this.canvasScale.x, this.startAt.y * this.canvasScale.y, 0f);
                }
                this.tempPosition = new Vector3(this.endAt.x * this.canvasScale.x, this.endAt.y * this.canvasScale.y, 0f);
                // The knob offset is end minus start in canvas units, clamped to a length of 36.
                this.Pointer.localPosition = Vector3.ClampMagnitude(this.tempPosition - position, 36f);
            }
            else
            {
                // A fixed-pad press that began on the right half is dropped here, so Update's
                // movement code stops running for it.
                if (this.onPressing && (this.NoMeveflag && (this.startAt.x > (((float)Screen.width) / 2f))))
                {
                    this.onPressing = false;
                }
                LocatorController controller = base.gameObject.GetComponent<LocatorController>();
                // With no active press, the pad returns to its rest point and the knob recentres.
                // The rest point is given as fractions of screen width and height.
                Vector3 tmpPosition = controller.getLocatorPosition(new Vector2(Screen.width * this.PointerWidthPosition, Screen.height * this.PointerheightPosition));
                this.Mouse.transform.localPosition = new Vector3((tmpPosition.x * this.canvasScale.x) - (this.canvasSize.x / 2f), (tmpPosition.y * this.canvasScale.y) - (this.canvasSize.y / 2f));
                this.Pointer.localPosition = Vector3.zero;
            }
        }

        void TargetMove()
        {
            // A zero-length drag normalises to the zero vector, so the icon gets no direction.
            Vector2 startControl = endAt - startAt;//=MOUSE VECTOR

            Vector3 mouse = new Vector3(startControl.x, startControl.y, 0);
            mouse.Normalize();
            BattleUIController.Instance.MoveTargetIcon(mouse);
        }
    }
}
