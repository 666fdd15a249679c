/*
 * Turns a quick horizontal swipe on the unit detail screen into a panel swap on
 * UnitDetailController. The start point and time are taken at pointer down and again at the first
 * drag event, each drag updates the end point, and the flick check runs when the drag ends.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace UnitDetail
{
    public class UnitDetailInputManager : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IDragHandler, IEndDragHandler
    {
        public UnitDetailController UDC;

        [SerializeField]
        float FlickTime = 0.2f;
        [SerializeField]
        float FlickMinLength = 25.0f;
        Vector2 startAt, endAt, dirVector;
        float touchTime;
        bool isDrag;

        void IPointerDownHandler.OnPointerDown(PointerEventData eventData)
        {
            MoveReset(eventData.position);
        }

        void IPointerUpHandler.OnPointerUp(PointerEventData eventData)
        {
        }

        void IDragHandler.OnDrag(PointerEventData eventData)
        {
            if (!isDrag)
            {
                // The first drag event restarts from its own position and time, replacing the
                // pointer-down values.
                MoveReset(eventData.position);
            }
            isDrag = true;

            endAt = eventData.position;
            dirVector = endAt - startAt;
        }

        void IEndDragHandler.OnEndDrag(PointerEventData eventData)
        {
            // A flick must end within FlickTime seconds of the start, move more horizontally than
            // vertically and be longer than FlickMinLength scaled by screen width over 1136; at
            // 2272 px wide the minimum is 50 px.
            if (Time.time - touchTime < FlickTime && Mathf.Abs(dirVector.x) > Mathf.Abs(dirVector.y) && Vector2.Distance(startAt, endAt) > FlickMinLength * (Screen.width / 1136f))
            {
                UDC.PanelChangeProcess();
                
            }
            isDrag = false;
        }



        // Use this for initialization
        void Start()
        {
        }

        // Update is called once per frame
        void Update()
        {
        }

        void MoveReset(Vector2 pos)
        {
            startAt = pos;
            endAt = startAt;
            touchTime = Time.time;
        }
    }
}
