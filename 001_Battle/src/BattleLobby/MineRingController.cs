/*
 * Controls the action ring shown on the local player's own unit in the lobby. Awake hides the
 * add-NPC button for clients that are not the master, re-checking this every frame, and enables it
 * only when a party slot is free and the user has a unit placed. SetActor stores the actor and
 * subscribes each ring button. Every button is ignored while units may not move or the player is
 * ready, and each accepted click destroys the ring before opening the chosen list or detail.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using UniRx.Triggers;

namespace BattleLobby
{
    public class MineRingController : MonoBehaviour
    {
        public Button MineRingCollider;
        public Button MineRingDetailBtn;
        public Button MineRingChangePlayerBtn;
        public Button MineRingChangeAccessoryBtn;
        public Button MineRingAddNPCBtn;

        Actor actor;

        private void Awake()
        {
            if (!PhotonNetwork.isMasterClient)
            {
                MineRingAddNPCBtn.gameObject.SetActive(false);
            }

            // Runs every frame because master client status can change during the room. It only
            // ever hides the button and never shows it again.
            this.UpdateAsObservable().Subscribe(_ =>
            {
                if (!PhotonNetwork.isMasterClient)
                {
                    MineRingAddNPCBtn.gameObject.SetActive(false);
                }
            }).AddTo(this.gameObject);

            // 空いているスペースがあるかつ、基本タイプユニットが一体以上パーティーに配置されているか
            if (Singleton<BattleLobbyDataManager>.Instance.GetSpacePartyType() == PartyType.None || !Singleton<BattleLobbyDataManager>.Instance.CheckUserUnit())
            {
                MineRingAddNPCBtn.interactable = false;
            }
            else {
                MineRingAddNPCBtn.interactable = true;
            }
        }

        /// <summary>
        /// The actor is read when a button is clicked rather than when it is subscribed, so it must
        /// be set before the detail button is pressed.
        /// </summary>
        public void SetActor(Actor actor, PhotonPlayer player)
        {
            this.actor = actor;
            SetBtn(player);
        }

        /// <summary>
        /// Every call adds another set of subscriptions to the buttons.
        /// </summary>
        public void SetBtn(PhotonPlayer player)
        {
            MainRingBtnInit(player);
        }

        void MainRingBtnInit(PhotonPlayer player)
        {
            // The collider click only closes the ring. Both filters read BattleLobbyManager's
            // state at click time.
            MineRingCollider.OnClickAsObservable().Where(x => !PhotonSingleton<BattleLobbyManager>.Instance.notMoveUnit)
                .Where(y => !PhotonSingleton<BattleLobbyManager>.Instance.IsReady).First().Repeat().TakeUntilDestroy(this).Subscribe(_ =>
                {
                    // Unity's Destroy takes effect after the current frame, so the calls after it
                    // in these handlers still run.
                    Destroy(this.gameObject);
                }).AddTo(this.gameObject);

            MineRingDetailBtn.OnClickAsObservable().Where(x => !PhotonSingleton<BattleLobbyManager>.Instance.notMoveUnit)
                .Where(y => !PhotonSingleton<BattleLobbyManager>.Instance.IsReady).First().Repeat().TakeUntilDestroy(this).Subscribe(_ =>
                {
                    Destroy(this.gameObject);
                    // The detail view uses the party slot of the actor that owns this ring.
                    PhotonSingleton<BattleLobbyManager>.Instance.MakeUnitDetail(player, actor.Status.PartyType);
                }).AddTo(this.gameObject);

            MineRingChangePlayerBtn.OnClickAsObservable().Where(x => !PhotonSingleton<BattleLobbyManager>.Instance.notMoveUnit)
                .Where(y => !PhotonSingleton<BattleLobbyManager>.Instance.IsReady).First().Repeat().TakeUntilDestroy(this).Subscribe(_ =>
                {
                    Destroy(this.gameObject);
                    // Player and accessory changes always target the leader slot here, unlike the
                    // NPC ring, which uses the actor's own slot.
                    PhotonSingleton<BattleLobbyManager>.Instance.MakeUnitList(PartyType.LeaderUnit, false);
                }).AddTo(this.gameObject);

            MineRingChangeAccessoryBtn.OnClickAsObservable().Where(x => !PhotonSingleton<BattleLobbyManager>.Instance.notMoveUnit)
                .Where(y => !PhotonSingleton<BattleLobbyManager>.Instance.IsReady).First().Repeat().TakeUntilDestroy(this).Subscribe(_ =>
                {
                    Destroy(this.gameObject);
                    PhotonSingleton<BattleLobbyManager>.Instance.MakeAccessoryList(PartyType.LeaderUnit);
                }).AddTo(this.gameObject);

            MineRingAddNPCBtn.OnClickAsObservable().Where(x => !PhotonSingleton<BattleLobbyManager>.Instance.notMoveUnit)
                .Where(y => !PhotonSingleton<BattleLobbyManager>.Instance.IsReady).First().Repeat().TakeUntilDestroy(this).Subscribe(_ =>
                {
                    // The free slot and the user unit are checked again at click time. If either
                    // fails, the ring stays open and nothing happens.
                    if (Singleton<BattleLobbyDataManager>.Instance.GetSpacePartyType() != PartyType.None && Singleton<BattleLobbyDataManager>.Instance.CheckUserUnit())
                    {
                        Destroy(this.gameObject);
                        // The unit list opens for the first free party slot, and its true argument
                        // is the one that differs from the leader change list.
                        PhotonSingleton<BattleLobbyManager>.Instance.MakeUnitList(Singleton<BattleLobbyDataManager>.Instance.GetSpacePartyType(), true);
                    }

                }).AddTo(this.gameObject);
        }
    }
}
