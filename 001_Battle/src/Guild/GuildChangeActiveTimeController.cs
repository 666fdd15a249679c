/*
 * Shows a popup listing guild activity-time options from the master data and lets the user keep
 * exactly one selected. On OK it passes the chosen id to the caller's action. Init seeds now_id
 * from the guild's stored active_time, builds the rows, then wires OK, cancel and the back button.
 * Every close path disables the back button, waits for the PopupFlag close animation, destroys the
 * popup and re-enables the back button. Rows report taps through a callback that updates now_id
 * and switches the other rows off, so they behave like radio buttons.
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
    public class GuildChangeActiveTimeController : MonoBehaviourCustom
    {
        public GameObject ListBase;
        public Button OKBtn;
        public Button NonBtn;
        public GameObject Content;
        public OnEventWaitAnimator closeAnim;
        /// <summary>
        /// Id of the selected row. It starts as the guild's stored active time and is replaced each
        /// time a row's toggle turns on.
        /// </summary>
        public int now_id;
        // Use this for initialization
        public void Init(System.Action<int> action)
        {
            now_id = Singleton<GameDataManager>.Instance.userGuildData.Data.active_time;
            MakeList();
            // OK and cancel ignore clicks while two or more touches are down or Escape is held.
            // Only OK invokes the action, and it does so before the close animation starts.
            OKBtn.OnClickAsObservable()
                .Where(_ => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape))
                .Subscribe(_ =>
                {
                    Singleton<BackButtonManager>.Instance.SetEneble(false);
                    Singleton<BackButtonManager>.Instance.DeleteLastEvent();
                    action.Invoke(now_id);
                    closeAnim.WaitBooleanEndEvent("PopupFlag", false, () =>
                    {
                        Destroy(gameObject);
                        Singleton<BackButtonManager>.Instance.SetEneble(true);
                    });
                })
                .AddTo(this);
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

            // The back button closes the popup the same way cancel does, without invoking the
            // action. Unlike the buttons, this path does not call DeleteLastEvent.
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
                // Removes rows left from an earlier build but spares any transform named Grid.
                // Unity's Destroy only takes effect at the end of the frame.
                Destroy(t.gameObject);
            }
            foreach (var target in CacheManager.GuildActivityMasterData)
            {
                var obj = (GameObject)Instantiate(ListBase);
                obj.transform.SetParent(Content.transform);
                Singleton<GameUIManager>.Instance.InitRectTransform(obj, Vector3.one);
                obj.GetComponent<GuildCreateActiveTimeSettingListBaseController>().Init(target.Value.id, (int id) => {
                    now_id = id;
                    CheckToggle();
                });
                // Pre-selects the row matching now_id. Turning its toggle on runs the row's
                // callback, which sets now_id to the same id and switches off rows built before
                // it. Example: an active_time of 3 leaves only row 3 on.
                if (obj.GetComponent<GuildCreateActiveTimeSettingListBaseController>().my_id == now_id)
                {
                    obj.GetComponent<GuildCreateActiveTimeSettingListBaseController>().thisToggle.GetComponent<CriButtonSoundPlayer>().IsWaitForOneFrame = true;
                    obj.GetComponent<GuildCreateActiveTimeSettingListBaseController>().thisToggle.isOn = true;
                }
            }
        }

        private void CheckToggle()
        {
            var all_toggle = Content.transform.GetComponentsInChildren<GuildCreateActiveTimeSettingListBaseController>();
            foreach (var t in all_toggle)
            {
                // Keeps the row holding now_id and turns off the rest. A row that is switched off
                // becomes interactable again in its own handler, so it can be picked later.
                if (t.my_id == now_id) continue;
                t.thisToggle.GetComponent<CriButtonSoundPlayer>().IsWaitForOneFrame = true;
                t.thisToggle.isOn = false;
            }
        }
    }
}
