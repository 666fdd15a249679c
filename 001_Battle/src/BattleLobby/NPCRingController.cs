/*
 * Controls the action ring shown on an NPC unit in the lobby. SetActor stores the actor and
 * subscribes the ring buttons. Each button is ignored while units may not move or the player is
 * ready, and each accepted click destroys the ring before acting on the actor's own party slot.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using UniRx.Triggers;

namespace BattleLobby
{
    public class NPCRingController : MonoBehaviour
    {
        public Button NPCRingCollider;
        public Button NPCRingDetailBtn;
        public Button NPCRingChangePlayerBtn;
        public Button NPCRingChangeAccessoryBtn;
        public Button NPCRingDisengageNPCBtn;

        Actor actor;

        /// <summary>
        /// The actor is read when a button is clicked, so it must be set before any slot-based
        /// button is pressed. Each call adds another set of subscriptions.
        /// </summary>
        public void SetActor(Actor actor, PhotonPlayer player)
        {
            this.actor = actor;
            SetBtn(player);
        }

        public void SetBtn(PhotonPlayer player)
        {
            NPCRingBtnInit(player);
        }

        void NPCRingBtnInit(PhotonPlayer player)
        {
            // The collider click only closes the ring. First().Repeat() re-arms the handler after
            // each accepted click until this component is destroyed.
            NPCRingCollider.OnClickAsObservable().Where(x => !PhotonSingleton<BattleLobbyManager>.Instance.notMoveUnit)
                .Where(y => !PhotonSingleton<BattleLobbyManager>.Instance.IsReady).First().Repeat().TakeUntilDestroy(this).Subscribe(_ =>
                {
                    Destroy(this.gameObject);
                }).AddTo(this.gameObject);

            NPCRingDetailBtn.OnClickAsObservable().Where(x => !PhotonSingleton<BattleLobbyManager>.Instance.notMoveUnit)
                .Where(y => !PhotonSingleton<BattleLobbyManager>.Instance.IsReady).First().Repeat().TakeUntilDestroy(this).Subscribe(_ =>
                {
                    Destroy(this.gameObject);
                    PhotonSingleton<BattleLobbyManager>.Instance.MakeUnitDetail(player, actor.Status.PartyType);
                }).AddTo(this.gameObject);

            NPCRingChangePlayerBtn.OnClickAsObservable().Where(x => !PhotonSingleton<BattleLobbyManager>.Instance.notMoveUnit)
                .Where(y => !PhotonSingleton<BattleLobbyManager>.Instance.IsReady).First().Repeat().TakeUntilDestroy(this).Subscribe(_ =>
                {
                    Destroy(this.gameObject);
                    // The unit list and accessory list open for this NPC's own party slot rather
                    // than the leader slot.
                    PhotonSingleton<BattleLobbyManager>.Instance.MakeUnitList(actor.Status.PartyType, false);
                }).AddTo(this.gameObject);

            NPCRingChangeAccessoryBtn.OnClickAsObservable().Where(x => !PhotonSingleton<BattleLobbyManager>.Instance.notMoveUnit)
                .Where(y => !PhotonSingleton<BattleLobbyManager>.Instance.IsReady).First().Repeat().TakeUntilDestroy(this).Subscribe(_ =>
                {
                    Destroy(this.gameObject);
                    PhotonSingleton<BattleLobbyManager>.Instance.MakeAccessoryList(actor.Status.PartyType);
                }).AddTo(this.gameObject);

            NPCRingDisengageNPCBtn.OnClickAsObservable().Where(x => !PhotonSingleton<BattleLobbyManager>.Instance.notMoveUnit)
                .Where(y => !PhotonSingleton<BattleLobbyManager>.Instance.IsReady).First().Repeat().TakeUntilDestroy(this).Subscribe(_ =>
                {
                    Destroy(this.gameObject);
                    // Removes the NPC from its party slot and passes the room's current player
                    // count along with two false flags.
                    PhotonSingleton<BattleLobbyManager>.Instance.RemoveDesignationNPCUnit(actor.Status.PartyType, PhotonNetwork.room.playerCount, false, false);

                }).AddTo(this.gameObject);
        }
    }
}
