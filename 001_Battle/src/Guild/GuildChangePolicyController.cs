/*
 * Shows a popup listing guild policy options from the policy master data and keeps exactly one row
 * selected. On OK it passes the chosen id to the caller's action. Init seeds now_id from the
 * guild's stored policy and builds the rows. It then wires OK, cancel and the back button to the
 * shared close sequence: disable the back button, wait for the PopupFlag animation, destroy the
 * popup, re-enable the back button. Row callbacks update now_id and switch the other rows off.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System.Linq;
using System.Linq.Expressions;
using DG.Tweening;
using DG.Tweening.Core;
using UniRx;

namespace Guild
{
    public class GuildChangePolicyController : MonoBehaviourCustom
    {
        public GameObject ListBase;
        public Button OKBtn;
        public Button NonBtn;
        public GameObject Content;
        public OnEventWaitAnimator closeAnim;
        /// <summary>
        /// Id of the selected policy. It changes only when a row's toggle turns on.
        /// </summary>
        int now_id;
        // Use this for initialization
        public void Init(System.Action<int> action)
        {
            now_id = Singleton<GameDataManager>.Instance.userGuildData.Data.policy;
            MakeList();
            // Clicks are dropped while two or more touches are down or Escape is held, so a
            // multi-touch or back press cannot also trigger OK.
            OKBtn.OnClickAsObservable()
                .Where(_ => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape))
                .Subscribe(_ =>
                {
                    Singleton<BackButtonManager>.Instance.SetEneble(false);
                    Singleton<BackButtonManager>.Instance.DeleteLastEvent();
                    // The choice is delivered before the close animation runs, so the caller
                    // receives it while the popup still exists.
                    action.Invoke(now_id);
                    closeAnim.WaitBooleanEndEvent("PopupFlag", false, () =>
                    {
                        Destroy(gameObject);
                        Singleton<BackButtonManager>.Instance.SetEneble(true);
                    });
                })
                .AddTo(this);
            // Cancel closes the popup without invoking the action, leaving the caller's policy
            // unchanged.
            NonBtn.OnClickAsObservable()
                .Where(_ => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape))
                .Subscribe(_ =>
                {
                    Singleton<BackButtonManager>.Instance.SetEneble(false);
                    Singleton<BackButtonManager>.Instance.DeleteLastEvent();
                    closeAnim.WaitBooleanEndEvent("PopupFlag", false, () =>
                    {
                        Destroy(gameObject);
                        Singleton<BackButtonManager>.Instance.SetEneble(true);
                    });
                })
                .AddTo(this);

            // The back button acts as cancel. It skips the action and does not call
            // DeleteLastEvent.
            Singleton<BackButtonManager>.Instance.SetEvent(this, () =>
            {
                Singleton<BackButtonManager>.Instance.SetEneble(false);
                closeAnim.WaitBooleanEndEvent("PopupFlag", false, () =>
                {
                    Destroy(gameObject);
                    Singleton<BackButtonManager>.Instance.SetEneble(true);
                });
            });
        }

        void MakeList()
        {
            var all_trans = Content.transform.GetComponentsInChildren<Transform>();
            foreach (var t in all_trans)
            {
                if (t.name == "Grid") continue;
                // Removes rows from any earlier build, keeping only transforms named Grid. The
                // removal is deferred until the end of the frame.
                Destroy(t.gameObject);
            }
            // Rows are built from the policy master data and each one's id is matched against
            // now_id.
            foreach (var target in CacheManager.GuildPolicyMasterData)
            {
                var obj = (GameObject)Instantiate(ListBase);
                obj.transform.SetParent(Content.transform);
                Singleton<GameUIManager>.Instance.InitRectTransform(obj, Vector3.one);
                obj.GetComponent<GuildCreatePolicySettingListBaseController>().Init(target.Value.id, (int id) => {
                    now_id = id;
                    CheckToggle();
                });
                // Turning the matching row on runs its callback immediately. That callback sets
                // now_id to the same id and clears any rows already built.
                if (obj.GetComponent<GuildCreatePolicySettingListBaseController>().my_id == now_id)
                {
                    obj.GetComponent<GuildCreatePolicySettingListBaseController>().thisToggle.GetComponent<CriButtonSoundPlayer>().IsWaitForOneFrame = true;
                    obj.GetComponent<GuildCreatePolicySettingListBaseController>().thisToggle.isOn = true;
                }
            }
        }

        private void CheckToggle()
        {
            var all_toggle = Content.transform.GetComponentsInChildren<GuildCreatePolicySettingListBaseController>();
            foreach (var t in all_toggle)
            {
                // Every row except the selected one is switched off. A row that is switched off
                // becomes tappable again through its own handler.
                if (t.my_id == now_id) continue;
                t.thisToggle.GetComponent<CriButtonSoundPlayer>().IsWaitForOneFrame = true;
                t.thisToggle.isOn = false;
            }
        }
    }
}
