/*
 * Tells BBSManager to hide the reply balloon buttons whenever a pointer drags over this area or is
 * released on it.
 */
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using UnityEngine.EventSystems;

namespace BBS
{
    public class BBSReplyScrollAreaController : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IDragHandler
    {
        public void OnDrag(PointerEventData eventData)
        {
            Singleton<BBSManager>.Instance.ResetReplyBalloonButton();
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            Singleton<BBSManager>.Instance.ResetReplyBalloonButton();
        }

        /// <summary>
        /// Left empty, but Unity sends pointer-up events only to objects that also handle
        /// pointer-down.
        /// </summary>
        public void OnPointerDown(PointerEventData eventData)
        {

        }
    }
}
