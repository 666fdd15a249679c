/*
 * Shows a guild treasure box's prize list with each prize's remaining count, and lets the player
 * reset the box through the server. Init stores the box state, builds the icon list in a
 * coroutine, and wires the reset button, the cancel button and a back-button handler that close
 * the popup with its animation. The reset button opens a confirmation popup. Confirming runs
 * Reset, which posts schedule_id, hands the response's data node to the caller's callback,
 * refreshes the stored state and the list, and shows a completion popup. Each close path disables
 * the back-button manager while the close animation plays and re-enables it after the popup is
 * destroyed.
 */
using System.Collections;
using System.Collections.Generic;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using UnityEngine.UI;

namespace Guild
{
    /// <summary>
    /// Popup controller; Init must be called after instantiation, because the list, the buttons and
    /// the back-button handler are all set up there.
    /// </summary>
    public class GuildTreasureBoxConfController : MonoBehaviourCustom
    {
        /// <summary>
        /// Relative path; Reset appends it to the server program path from GameDataManager.
        /// </summary>
        private const string reset_url = "api/guild/treasure/reset";
        public Text RemainText;
        public Button BoxResetBtn;
        public GameObject Content;
        public Scrollbar scroll_bar;
        public GameObject IconObj;
        public Button CancelBtn;
        public OnEventWaitAnimator closeAnim;
        /// <summary>
        /// Box state set by Init and overwritten by Reset from the server response; MakeList reads
        /// BoxDatas.
        /// </summary>
        private List<BoxInfoData> BoxDatas;
        private int Remain;
        private int Max_Remain;
        private int Schedule_Id;
        private int Remain_Flag;
        /// <summary>
        /// action is only invoked after a reset request completes, and receives the response's
        /// "data" node; schedule_id and remain_flag are captured by the reset button's handler at
        /// this call.
        /// </summary>
        public void Init(List<BoxInfoData> data, int remain, int max_remain, int schedule_id, int remain_flag, System.Action<LitJson.JsonData> action)
        {
            BoxDatas = data;
            Remain = remain;
            Max_Remain = max_remain;
            Schedule_Id = schedule_id;
            Remain_Flag = remain_flag;
            StartCoroutine(MakeList());
            RemainText.text = remain.ToString();
            // Equal counts disable reset, e.g. remain 100 with max_remain 100; any lower remain
            // leaves the button as the prefab set it.
            if (max_remain == remain)
                BoxResetBtn.interactable = false;
            // The filter drops clicks made with two or more touches or while Escape is held; AddTo
            // ends the subscription when this object is destroyed.
            BoxResetBtn.OnClickAsObservable().Where(_ => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)).Subscribe(_ =>
            {
                MakeBoxResetPopup(schedule_id, remain_flag, action);
            }).AddTo(this);
            CancelBtn.OnClickAsObservable().Where(_ => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)).Subscribe(_ =>
            {
                // The back button is disabled and this popup's registered back event removed
                // before the close animation, so the popup cannot be closed a second time while it
                // plays.
                Singleton<BackButtonManager>.Instance.SetEneble(false);
                Singleton<BackButtonManager>.Instance.DeleteLastEvent();
                closeAnim.WaitBooleanEndEvent("PopupFlag", false, () =>
                {
                    Destroy(gameObject);
                    Singleton<BackButtonManager>.Instance.SetEneble(true);
                });
            }).AddTo(this);
            // Registers the hardware back action for this popup; it closes through the same
            // animate-then-destroy sequence as the cancel button.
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
        /// <summary>
        /// Clears the existing icons, then instantiates one icon per BoxInfoData, yielding a frame
        /// after every fifth. For example, 12 items are built as 5, 5 and 2 over three frames.
        /// </summary>
        public IEnumerator MakeList()
        {
            var child = Content.transform.GetComponentsInChildren<Transform>();
            foreach (var c in child)
            {
                // GetComponentsInChildren also returns Content's own Transform, so the container
                // is skipped by name and only its children are destroyed.
                if (c.name == "Content")
                    continue;
                Destroy(c.gameObject);
            }
            int cnt = 0;
            foreach (var i in BoxDatas)
            {
                if (cnt >= 5)
                {
                    yield return 0;
                    cnt = 0;
                }
                var obj = Instantiate(IconObj);
                obj.transform.SetParent(Content.transform);
                Singleton<GameUIManager>.Instance.InitRectTransform(obj, Vector3.one);
                obj.GetComponent<GuildTreasureBoxIconController>().Init(i);
                cnt++;
            }
            // Runs only after the last icon is created, so the scroll position is set against the
            // full list.
            StartCoroutine(ChangeScrollValue());
        }
        /// <summary>
        /// Waits one frame so the layout can update before the scrollbar is moved to its value-1
        /// end.
        /// </summary>
        private IEnumerator ChangeScrollValue()
        {
            yield return 0;
            scroll_bar.value = 1;
        }
        private void MakeBoxResetPopup(int schedule_id, int remain_flag, System.Action<LitJson.JsonData> action)
        {
            // The confirmation popup is parented to this object, so it is destroyed along with
            // this one.
            var pop = (GameObject)Instantiate(Resources.Load("Popup02Medium"));
            pop.transform.SetParent(gameObject.transform);
            Singleton<GameUIManager>.Instance.InitRectTransform(pop, Vector3.one);
            PopupObjects com = pop.GetComponent<PopupObjects>();
            com.titleText.text = "BOXをリセット";
            // A remain_flag of 1 selects the longer warning text; any other value gets the short
            // confirmation.
            if (remain_flag == 1)
                com.detailText.text = "金の宝箱からドロップするアイテムが残っています。\n本当にBOXをリセットしますか？\n※BOXをリセットすると\n収録されている景品が初期状態にもどります。";
            else
                com.detailText.text = "BOXをリセットしますか？\n※BOXをリセットすると\n収録されている景品が初期状態にもどります。";
            com.positiveBtn.OnClickAsObservable().Where(_ => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)).Subscribe(_ =>
            {
                // Confirmation leaves this popup open; Reset closes it once the server answers.
                StartCoroutine(Reset(schedule_id, pop, action));
            }).AddTo(this);
            com.negativeBtn.OnClickAsObservable().Where(_ => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)).Subscribe(_ =>
            {
                Singleton<BackButtonManager>.Instance.SetEneble(false);
                Singleton<BackButtonManager>.Instance.DeleteLastEvent();
                com.closeAnim.WaitBooleanEndEvent("PopupFlag", false, () =>
                {
                    Destroy(pop);
                    Singleton<BackButtonManager>.Instance.SetEneble(true);
                });
            }).AddTo(this);
            // Registers a back action for the confirmation popup on top of this popup's own.
            Singleton<BackButtonManager>.Instance.SetEvent(this, () =>
            {
                com.closeAnim.WaitBooleanEndEvent("PopupFlag", false, () =>
                {
                    Destroy(pop);
                    Singleton<BackButtonManager>.Instance.SetEneble(true);
                });
            });
        }
        /// <summary>
        /// Sends the reset request for schedule_id and applies the response: caller callback, local
        /// state, a rebuilt list, a completion popup, and then closing the confirmation popup pop.
        /// </summary>
        private IEnumerator Reset(int schedule_id, GameObject pop, System.Action<LitJson.JsonData> action)
        {
            Singleton<BackButtonManager>.Instance.SetEneble(false);
            Singleton<GameUIManager>.Instance.ctrlLoading.MakeSmallLoadingWindow(LoadingController.LoadType.Connect);
            var QueryParams = new Dictionary<string, string>();
            QueryParams.Add("schedule_id", schedule_id.ToString());
            // The request is disposed when the using block ends, after the response has been
            // applied.
            using (var nr = Singleton<NetworkManager>.Instance.Download(Singleton<GameDataManager>.Instance.GetServerProgramPath() + reset_url, QueryParams, true, true, null, true))
            {
                // Polls once per frame until the download reports done.
                while (!nr.IsDone)
                    yield return 0;
                // The guild top screen is refreshed only while the current scene is Guild.
                if (Singleton<GameSceneManager>.Instance.nowSceneName == SCENE_NAME.Guild)
                    Singleton<GuildObjects>.Instance.GuildTopObj.GetComponent<GuildTopController>().Set();
                if (action != null)
                    action(nr.JsonData["data"]);
                // The response's data node is parsed into TicketResponseData; box_infos replaces
                // the list that MakeList then rebuilds.
                var data = new TicketResponseData();
                data.UpdateData(nr.JsonData["data"]);
                BoxDatas = data.box_infos;
                RemainText.text = data.remaining_count.ToString();
                // Same equal-count rule as in Init, applied to the counts the server returned.
                if (data.max_remaining_count == data.remaining_count)
                    BoxResetBtn.interactable = false;
                Remain = data.remaining_count;
                Max_Remain = data.max_remaining_count;
                Schedule_Id = data.schedule_id;
                Remain_Flag = data.gold_remaining_flag;
                StartCoroutine(MakeList());
                // Removes the confirmation popup's back event before the completion popup
                // registers its own.
                Singleton<BackButtonManager>.Instance.SetEneble(false);
                Singleton<BackButtonManager>.Instance.DeleteLastEvent();
                Make01MidPopup("完了", nr.JsonData["data"]["message"].ToString());
                pop.GetComponent<PopupObjects>().closeAnim.WaitBooleanEndEvent("PopupFlag", false, () =>
                {
                    Destroy(pop);
                    Singleton<BackButtonManager>.Instance.SetEneble(true);
                });
                // The loading window opened at the start is removed last, once the UI has been
                // updated.
                Singleton<GameUIManager>.Instance.ctrlLoading.DestroyLoadingWindow();
            }
        }
        /// <summary>
        /// Single-button popup parented to the main canvas rather than to this object, so it stays
        /// up independently of this popup. Its OK button and the back button both close it with the
        /// close animation.
        /// </summary>
        public void Make01MidPopup(string titleText, string detailText)
        {
            var pop = (GameObject)Instantiate(Resources.Load("Popup01Medium"));
            pop.transform.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
            Singleton<GameUIManager>.Instance.InitRectTransform(pop, Vector3.one);
            PopupObjects com = pop.GetComponent<PopupObjects>();
            com.titleText.text = titleText;
            com.detailText.text = detailText;
            com.positiveBtn.OnClickAsObservable().Where(_ => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)).Subscribe(_ =>
            {
                Singleton<BackButtonManager>.Instance.SetEneble(false);
                Singleton<BackButtonManager>.Instance.DeleteLastEvent();
                com.closeAnim.WaitBooleanEndEvent("PopupFlag", false, () =>
                {
                    Destroy(pop);
                    Singleton<BackButtonManager>.Instance.SetEneble(true);
                });
            }).AddTo(this);
            Singleton<BackButtonManager>.Instance.SetEvent(this, () =>
            {
                Singleton<BackButtonManager>.Instance.SetEneble(false);
                com.closeAnim.WaitBooleanEndEvent("PopupFlag", false, () =>
                {
                    Destroy(pop);
                    Singleton<BackButtonManager>.Instance.SetEneble(true);
                });
            });
        }
    }
}
