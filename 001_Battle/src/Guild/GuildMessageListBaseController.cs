/*
 * Drives one row of a guild message list. Init fills the row from a GuildMessageData, marks the
 * poster's rank and the viewer's current response, and subscribes the row's buttons. The delete
 * button opens a confirmation popup whose confirm button runs the Delete coroutine; each of the
 * three response buttons runs Reply with its own ReplyMessage value. Both coroutines send a
 * request to the server, refresh the guild top screen and hand the returned JSON to the owning
 * popup (CtrlPop) so it can rebuild its list. The back button is disabled while a request or a
 * popup close is under way, and turned back on when it ends.
 */
using LitJson;
using System.Collections;
using System.Collections.Generic;
using UniRx;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Guild
{
    public class GuildMessageListBaseController : MonoBehaviourCustom
    {
        /// <summary>
        /// Endpoint paths appended to the server program path. Both requests send guild_id and
        /// message_id, and Reply also sends response.
        /// </summary>
        private const string DeleteUrl = "api/guild/message/delete";
        private const string ReplyUrl = "api/guild/message/response";

        /// <summary>
        /// Rank badges. Init only switches one of these on, and never off: a poster who is neither
        /// Master nor SubMaster leaves both as they are in the prefab.
        /// </summary>
        public GameObject MasterObj;
        public GameObject SubMasterObj;
        public Text UserNameText;
        public Text DateText;
        public Text MessageText;
        public LimitingDistanceClick DeleteBtn;
        public GameObject DeleteBlackPanel;
        public LimitingDistanceClick MemberBtn;
        public LimitingDistanceClick JoinBtn;
        /// <summary>
        /// Overlays on the three response buttons. Init activates at most the one that matches the
        /// viewer's stored response.
        /// </summary>
        public GameObject JoinBlackPanel;
        public LimitingDistanceClick PendingBtn;
        public GameObject PendingBlackPanel;
        public LimitingDistanceClick NotGoingBtn;
        public GameObject NotGoingBlackPanel;

        /// <summary>
        /// Owning popup. It is passed to the member-plans popup and is told to update and rebuild
        /// its messages after each request.
        /// </summary>
        private GuildMessageAnnouncementPopupController CtrlPop;

        public void Init(GuildMessageAnnouncementPopupController ctrlPop, GuildMessageData data)
        {
            CtrlPop = ctrlPop;

            if (data.role == (int)GuildManager.Authority.Master)
            {
                MasterObj.SetActive(true);
            }
            else if (data.role == (int)GuildManager.Authority.SubMaster)
            {
                SubMasterObj.SetActive(true);
            }

            // This checks the viewing user's own role, not the poster's, so a plain Member gets
            // the overlay on the delete button.
            if (Singleton<GameDataManager>.Instance.userGuildData.GetMyMemberData().role == (byte)GuildManager.Authority.Member) DeleteBlackPanel.SetActive(true);
            UserNameText.text = data.post_user_name;
            DateText.text = data.post_time;
            MessageText.text = data.message;

            // A my_response outside the three ReplyMessage values falls to default and leaves
            // every response overlay hidden.
            switch (data.my_response)
            {
                case (int)ReplyMessage.Join:
                    JoinBlackPanel.SetActive(true);
                    break;
                case (int)ReplyMessage.Pending:
                    PendingBlackPanel.SetActive(true);
                    break;
                case (int)ReplyMessage.NotJoin:
                    NotGoingBlackPanel.SetActive(true);
                    break;
                default:
                    break;
            }

            // Every handler ignores clicks while Escape is held or while two or more touches are
            // down. AddTo(this) ties each subscription to this component, so it is disposed when
            // the row is destroyed.
            DeleteBtn.OnClick.AsObservable().Where(_ => !Input.GetKey(KeyCode.Escape) && Input.touchCount < 2).Subscribe(_ =>
            {
                MakeDeletePopup(data);
            }).AddTo(this);

            // Opens the member-plans popup on the main canvas and passes it CtrlPop and the same
            // message data.
            MemberBtn.OnClick.AsObservable().Where(_ => !Input.GetKey(KeyCode.Escape) && Input.touchCount < 2).Subscribe(_ =>
            {
                GameObject obj = Instantiate(Singleton<GuildObjects>.Instance.GuildMessagePlansPre);
                obj.transform.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
                Singleton<GameUIManager>.Instance.InitRectTransform(obj, Vector3.one);
                obj.GetComponent<GuildMemberPlansPopupController>().Init(CtrlPop, data);
            }).AddTo(this);

            // Each response button starts its own coroutine, and Reply turns off the back button
            // and shows a loading window at once.
            JoinBtn.OnClick.AsObservable().Where(_ => !Input.GetKey(KeyCode.Escape) && Input.touchCount < 2).Subscribe(_ =>
            {
                StartCoroutine(Reply(data, ReplyMessage.Join));
            }).AddTo(this);

            PendingBtn.OnClick.AsObservable().Where(_ => !Input.GetKey(KeyCode.Escape) && Input.touchCount < 2).Subscribe(_ =>
            {
                StartCoroutine(Reply(data, ReplyMessage.Pending));
            }).AddTo(this);

            NotGoingBtn.OnClick.AsObservable().Where(_ => !Input.GetKey(KeyCode.Escape) && Input.touchCount < 2).Subscribe(_ =>
            {
                StartCoroutine(Reply(data, ReplyMessage.NotJoin));
            }).AddTo(this);
        }

        /// <summary>
        /// Builds a two-button confirmation popup from the Popup02Medium resource, parents it to
        /// the UI canvas and returns it.
        /// </summary>
        public GameObject MakeDeletePopup(GuildMessageData data)
        {
            GameObject pop = (GameObject)Instantiate(Resources.Load("Popup02Medium"));
            pop.transform.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
            Singleton<GameUIManager>.Instance.InitRectTransform(pop, Vector3.one);
            PopupObjects com = pop.GetComponent<PopupObjects>();

            com.titleText.text = "削除確認";
            com.detailText.text = "メッセージを削除しますか？";

            // Confirm removes the latest back-button event and starts Delete before the close
            // animation. The close callback leaves the back button disabled because Delete
            // re-enables it when the request finishes.
            com.positiveBtn.OnClickAsObservable().Where(_ => !Input.GetKey(KeyCode.Escape) && Input.touchCount < 2).Subscribe(_ =>
            {
                Singleton<BackButtonManager>.Instance.SetEneble(false);
                Singleton<BackButtonManager>.Instance.DeleteLastEvent();
                StartCoroutine(Delete(data));
                com.closeAnim.WaitBooleanEndEvent("PopupFlag", false, delegate { Destroy(pop); });
            }).AddTo(this);

            // Cancel tears the popup down the same way without a request, so its close callback
            // re-enables the back button itself.
            com.negativeBtn.OnClickAsObservable().Where(_ => !Input.GetKey(KeyCode.Escape) && Input.touchCount < 2).Subscribe(_ =>
            {
                Singleton<BackButtonManager>.Instance.SetEneble(false);
                Singleton<BackButtonManager>.Instance.DeleteLastEvent();
                com.closeAnim.WaitBooleanEndEvent("PopupFlag", false, delegate {
                    Singleton<BackButtonManager>.Instance.SetEneble(true);
                    Destroy(pop);
                });
            }).AddTo(this);

            // Registers the device back action for this popup. It closes the popup like Cancel but
            // does not call DeleteLastEvent.
            Singleton<BackButtonManager>.Instance.SetEvent(this, () => {
                Singleton<BackButtonManager>.Instance.SetEneble(false);
                com.closeAnim.WaitBooleanEndEvent("PopupFlag", false, delegate {
                    Singleton<BackButtonManager>.Instance.SetEneble(true);
                    Destroy(pop);
                });
            }, null);

            return pop;
        }

        /// <summary>
        /// Sends the delete request for data.id in the current guild and polls IsDone once per
        /// frame. It then refreshes the guild top screen, rebuilds CtrlPop's list from the response
        /// JSON, and finally removes the loading window and re-enables the back button.
        /// </summary>
        IEnumerator Delete(GuildMessageData data)
        {
            Singleton<BackButtonManager>.Instance.SetEneble(false);
            Singleton<GameUIManager>.Instance.ctrlLoading.MakeSmallLoadingWindow(LoadingController.LoadType.Connect);

            Dictionary<string, string> QueryParams = new Dictionary<string, string>();
            QueryParams.Add("guild_id", Singleton<GameDataManager>.Instance.userGuildData.Data.id.ToString());
            QueryParams.Add("message_id", data.id.ToString());

            // The using block disposes the request only after the list has been rebuilt from
            // nr.JsonData.
            using (var nr = Singleton<NetworkManager>.Instance.Download(Singleton<GameDataManager>.Instance.GetServerProgramPath() + DeleteUrl, QueryParams, true, timeCount: true))
            {
                while (!nr.IsDone) yield return 0;

                Singleton<GuildObjects>.Instance.GuildTopObj.GetComponent<GuildTopController>().Set();

                CtrlPop.UpdateMessage(nr.JsonData);
                CtrlPop.MakeList();

                Singleton<GameUIManager>.Instance.ctrlLoading.DestroyLoadingWindow();
                Singleton<BackButtonManager>.Instance.SetEneble(true);
            }
        }

        /// <summary>
        /// Follows the same flow as Delete, with an extra response field that holds the
        /// ReplyMessage as an int. The confirmation popup appears only when the request reports no
        /// error, but the refresh and list rebuild run in either case.
        /// </summary>
        IEnumerator Reply(GuildMessageData data, ReplyMessage type)
        {
            Singleton<BackButtonManager>.Instance.SetEneble(false);
            Singleton<GameUIManager>.Instance.ctrlLoading.MakeSmallLoadingWindow(LoadingController.LoadType.Connect);

            Dictionary<string, string> QueryParams = new Dictionary<string, string>();
            QueryParams.Add("guild_id", Singleton<GameDataManager>.Instance.userGuildData.Data.id.ToString());
            QueryParams.Add("message_id", data.id.ToString());
            QueryParams.Add("response", ((int)type).ToString());

            using (var nr = Singleton<NetworkManager>.Instance.Download(Singleton<GameDataManager>.Instance.GetServerProgramPath() + ReplyUrl, QueryParams, true, timeCount: true))
            {
                while (!nr.IsDone) yield return 0;

                // Each ReplyMessage maps to its own label for CtrlPop.MakeEndPopup, and a value
                // outside the three cases shows no popup.
                if (nr.Error == null)
                {
                    switch (type)
                    {
                        case ReplyMessage.Join:
                            CtrlPop.MakeEndPopup("参加");
                            break;
                        case ReplyMessage.Pending:
                            CtrlPop.MakeEndPopup("未定");
                            break;
                        case ReplyMessage.NotJoin:
                            CtrlPop.MakeEndPopup("不参加");
                            break;
                    }
                }

                Singleton<GuildObjects>.Instance.GuildTopObj.GetComponent<GuildTopController>().Set();

                CtrlPop.UpdateMessage(nr.JsonData);
                CtrlPop.MakeList();

                Singleton<GameUIManager>.Instance.ctrlLoading.DestroyLoadingWindow();
                Singleton<BackButtonManager>.Instance.SetEneble(true);
            }
        }
    }
}
