/*
 * Keeps the lobby manager's IsChatScroll flag true while the pointer is pressed on or dragging
 * this object, and false once the pointer is released or the drag ends. Either ending clears the
 * flag.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace BattleLobby
{
    public class BattleLobbyChatScrollDrag : MonoBehaviour, IEventSystemHandler, IPointerDownHandler, IPointerUpHandler, IDragHandler, IEndDragHandler
    {
        public void OnPointerDown(PointerEventData eventData)
        {
            PhotonSingleton<BattleLobbyManager>.Instance.IsChatScroll = true;
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            PhotonSingleton<BattleLobbyManager>.Instance.IsChatScroll = false;
        }

        public void OnDrag(PointerEventData eventData)
        {
            PhotonSingleton<BattleLobbyManager>.Instance.IsChatScroll = true;
        }

        public void OnEndDrag(PointerEventData eventData)
        {
            PhotonSingleton<BattleLobbyManager>.Instance.IsChatScroll = false;
        }
    }
}
