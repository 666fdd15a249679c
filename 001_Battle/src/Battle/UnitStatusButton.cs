/*
 * Turns pointer input on a unit status button into click, long-tap, flick and exit callbacks,
 * using events set in the inspector. Pointer down resets the state and, when LongTapFlag allows
 * it, goes straight to LongTap. While long-tapping, drags slide MoveObj sideways inside
 * FlickParent. Releasing the pointer or leaving the button then ends the gesture: it is a flick if
 * the pointer's local x is past the threshold, and otherwise noFlick fires.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;

namespace Battle
{
    public class UnitStatusButton : MonoBehaviour, IPointerExitHandler, IPointerDownHandler, IPointerUpHandler, IDragHandler
    {
        public float LongTapTime;
        public bool LongTapFlag;
        public Canvas canvas;
        public RectTransform FlickParent;
        public GameObject MoveObj;
        public LongTapEvent onLongtap;
        public ClickEvent onClick;
        public FlickEvent onFlick;
        public NoFlickEvent noFlick;
        public Exit onExit;
        private float time;

        [System.Serializable]
        public class LongTapEvent : UnityEvent { }
        [System.Serializable]
        public class ClickEvent : UnityEvent { }
        [System.Serializable]
        public class FlickEvent : UnityEvent { }
        [System.Serializable]
        public class Exit : UnityEvent { }
        [System.Serializable]
        public class NoFlickEvent : UnityEvent { }
        /// <summary>
        /// Carries one gesture from press through drag, release and exit; only OnPointerDown resets
        /// it.
        /// </summary>
        private State state;

        /// <summary>
        /// Only local x is compared, and strictly, so x = 150 is a flick and x = 100 is not.
        /// </summary>
        private float flickLenge = 100f;

        private enum State
        {
            Down,
            LongTap,
            UP,
            Flick,
            Exit,
        }

        public void OnDrag(PointerEventData Clickevent)
        {
            if (MoveObj == null)
            {
                return;
            }

            switch (state)
            {
                case State.LongTap:
                    Vector2 local = Vector2.zero;
                    RectTransformUtility.ScreenPointToLocalPointInRectangle(FlickParent, Clickevent.position, canvas.worldCamera, out local);
                    // Y is pinned to 0, so MoveObj only slides horizontally.
                    MoveObj.transform.localPosition = new Vector2(local.x, 0);
                    break;
                default: break;
            }
        }

        public void OnPointerDown(PointerEventData Clickevent)
        {
            state = State.Down;
            // During tutorial battle 3, up to and including the compared stage, the press stays
            // Down even with LongTapFlag set, so no long tap or flick can start.
            if (Singleton<BattleTutorialManager>.Instance.IsTutorialBattle3() && (Singleton<BattleTutorialManager>.Instance.Battle3State <= BattleTutorialManager.TutorialBattle3State.CecilUltStandBy))
            {
                state = State.Down;
            }
            else if (LongTapFlag)
            {
                state = State.LongTap;
                onLongtap.Invoke();
            }

            if (MoveObj == null)
            {
                return;
            }

            // Moves MoveObj to where the press landed, so a drag starts from that point.
            Vector2 local = Vector2.zero;
            RectTransformUtility.ScreenPointToLocalPointInRectangle(FlickParent, Clickevent.position, canvas.worldCamera, out local);
            MoveObj.transform.localPosition = new Vector2(local.x, 0);
        }

        public void OnPointerUp(PointerEventData Clickevent)
        {
            if (gameObject.GetActive() && state == State.LongTap)
            {
                Vector2 local = Vector2.zero;
                RectTransformUtility.ScreenPointToLocalPointInRectangle(FlickParent, Clickevent.position, canvas.worldCamera, out local);
                if (local.x > flickLenge)
                {
                    state = State.Flick;
                    onFlick.Invoke();
                }
                else
                {
                    noFlick.Invoke();
                }
            }
            // After a flick the state is Flick, so no click fires; a long tap with no flick fires
            // noFlick and then onClick. If the gesture already ended by leaving the button during
            // a long tap, releasing fires nothing.
            if (state == State.Down || state == State.LongTap)
            {
                onClick.Invoke();
            }
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            // Leaving during a long tap settles the gesture early, and onExit is not raised. A
            // flick stores Flick; otherwise the state becomes Exit, so the later release cannot
            // click.
            if (gameObject.GetActive() && state == State.LongTap)
            {
                Vector2 local = Vector2.zero;
                RectTransformUtility.ScreenPointToLocalPointInRectangle(FlickParent, eventData.position, canvas.worldCamera, out local);
                if (local.x > flickLenge)
                {
                    state = State.Flick;
                    onFlick.Invoke();
                }
                else
                {
                    noFlick.Invoke();
                    state = State.Exit;
                }
                return;
            }
            // For any other state, including a plain Down, onExit fires; the state stays as it
            // was, so a later release still clicks.
            onExit.Invoke();
        }
    }
}
