/*
 * Drives one chat line in the battle lobby: a per-line menu (ReportObj) with report, copy and
 * guild-invite actions, plus a link into the BBS. ActiveReportObj toggles the menu and records it
 * on BattleLobbyManager, so opening one line's menu hides another's. The button handlers wired in
 * Awake act on MyuuId and MessageText. The report action clones this line into a
 * ChatReportPopupController. The guild action runs a coroutine that queries the server and opens a
 * guild detail popup whose mode depends on the reply.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using System;

namespace BattleLobby
{
    public class ChatBaseObjects : MonoBehaviour
    {
        public Text MessageText;
        public Text UserNameText;
        public Image ImageColor;
        private const string getGuildDataUrl = "api/guild/get/info";
        public string message = string.Empty;

        /// <summary>
        /// Invoked by OpenBBS before the link is followed, when set.
        /// </summary>
        public Action closeActionButton;

        public GameObject ReportObj;
        public LimitingDistanceClick ReportBtn;
        public LimitingDistanceClick CopyBtn;
        public LimitingDistanceClick GuildSolicitationBtn;

        /// <summary>
        /// Id of the message's sender; zero stops the guild button, and the value goes as-is to the
        /// report popup.
        /// </summary>
        public long MyuuId;

        void Awake()
        {
            // Every button is optional. Each subscription passes only taps with fewer than two
            // touches while Escape is not held. AddTo ties the subscription to this component, so
            // it is disposed when the component is destroyed.
            if (ReportBtn != null)
            {
                this.ReportBtn.OnClick
                    .AsObservable()
                    .Where(x => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape))
                    .Subscribe(_ =>
                    {
                        // The menu is closed before the action, so it does not stay open behind
                        // the popup or after copying.
                        ReportObj.SetActive(false);
                        MakeReportPopup();
                    }).AddTo(this);
            }
            if (CopyBtn != null)
            {
                this.CopyBtn.OnClick
                    .AsObservable()
                    .Where(x => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape))
                    .Subscribe(_ =>
                    {
                        ReportObj.SetActive(false);
                        ClipBoard.ExportString(MessageText.text);
                    }).AddTo(this);
            }
            if (GuildSolicitationBtn != null)
            {
                this.GuildSolicitationBtn.OnClick
                    .AsObservable()
                    .Where(x => MyuuId != 0 && Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape))
                    .Subscribe(_ =>
                    {
                        GuildSolicitation(MyuuId);
                    }).AddTo(this);
            }
        }

        private void MakeReportPopup()
        {
            // The popup goes on the UI canvas rather than inside the chat list, with its position
            // and scale reset.
            GameObject PopupObj = (GameObject)Instantiate(Singleton<BattleLobbyObject>.Instance.ReportPopup);
            RectTransform PopupTransform = PopupObj.GetComponent<RectTransform>();
            PopupTransform.SetParent(Singleton <GameUIManager>.Instance.Canvas.transform);
            PopupTransform.localPosition = Vector3.zero;
            PopupTransform.localScale = Vector3.one;
            PopupTransform.sizeDelta = Vector3.zero;
            ChatReportPopupController controller = PopupObj.GetComponent<ChatReportPopupController>();
            // Passing this GameObject lets the popup clone the whole line as a preview. The text
            // and sender id are what go into the report request.
            controller.SetObject(this.gameObject, MessageText.text, MyuuId);
        }

        public void OpenBBS()
        {
            if (closeActionButton != null)
            {
                this.closeActionButton();
            }
            // Past the close callback, nothing happens when the message has no BBS link or the
            // link names no known quest.
            string BBSUrl = ChatString.GetBBSUrl(message);
            if (string.IsNullOrEmpty(BBSUrl) || Singleton<BBSInstance>.Instance.GetBBSQuestData(BBSUrl).questName == BBSLinkQuestInfo.NotFoundName)
            {
                return;
            }
            Singleton<BBSInstance>.Instance.CreateBBSMainFromLink(BBSUrl);
        }

        public void ActiveReportObj()
        {
            // NowReportObj is shared by every chat line, so at most one line's menu stays visible.
            // A second tap on the same line closes its menu.
            if (PhotonSingleton<BattleLobbyManager>.Instance.NowReportObj != null &&
                PhotonSingleton<BattleLobbyManager>.Instance.NowReportObj != ReportObj)
            {
                PhotonSingleton<BattleLobbyManager>.Instance.NowReportObj.SetActive(false);
            }
            if (ReportObj.activeSelf == false)
            {
                // IsChatScroll is true exactly while some line's menu is open through this toggle.
                PhotonSingleton<BattleLobbyManager>.Instance.IsChatScroll = true;
                PhotonSingleton<BattleLobbyManager>.Instance.NowReportObj = ReportObj;
                ReportObj.SetActive(true);
            }
            else
            {
                PhotonSingleton<BattleLobbyManager>.Instance.NowReportObj = null;
                ReportObj.SetActive(false);
                PhotonSingleton<BattleLobbyManager>.Instance.IsChatScroll = false;
            }
        }

        public void GuildSolicitation(long user_id)
        {
            LobbyString lobbyStr = new LobbyString();
            // When CheckPlayerReady reports true, no guild request is made.
            if (lobbyStr.CheckPlayerReady())
            {
                return;
            }
            else
            {
                StartCoroutine(GetGuildData(user_id));
            }
        }
        private IEnumerator GetGuildData(long user_id)
        {
            // The back button and a loading window are held for the whole request. Each exit path
            // below re-enables the back button and removes the window.
            Singleton<BackButtonManager>.Instance.SetEneble(false);
            Singleton<GameUIManager>.Instance.ctrlLoading.MakeSmallLoadingWindow(LoadingController.LoadType.Connect);

            Dictionary<string, string> QueryParams = new Dictionary<string, string>();
            QueryParams.Add("get_user_id", user_id.ToString());

            using (NetworkManager.NetworkResponse nr = Singleton<NetworkManager>.Instance.Download(Singleton<GameDataManager>.Instance.GetServerProgramPath() + getGuildDataUrl, QueryParams, true, true))
            {
                // Polls once per frame until the download finishes.
                while (!nr.IsDone)
                    yield return 0;

                // A reply without a request_guild object ends quietly, with no popup.
                if (!nr.JsonData["data"].KeyExists("request_guild"))
                {
                    Singleton<BackButtonManager>.Instance.SetEneble(true);
                    Singleton<GameUIManager>.Instance.ctrlLoading.DestroyLoadingWindow();
                    yield break;
                }
                if (!nr.JsonData["data"]["request_guild"].IsObject)
                {
                    Singleton<BackButtonManager>.Instance.SetEneble(true);
                    Singleton<GameUIManager>.Instance.ctrlLoading.DestroyLoadingWindow();
                    yield break;
                }


                Guild.GuildType gType = Guild.GuildType.None;
                Guild.GuildData guild_data = new Guild.GuildData();
                guild_data.Set(nr.JsonData["data"]["request_guild"]);

                // Choosing the popup mode: a nonzero request_flg gives CancelRequest. Otherwise,
                // if the local player already has a guild (nonzero id), the mode is None.
                // Otherwise approve 0 gives Subscribe and any other value gives Request. For
                // example, request_flg 0, no own guild and approve 1 give Request.
                long requestId = nr.JsonData["data"]["request_flg"].ToInt64();
                if (requestId != 0)
                {
                    gType = Guild.GuildType.CancelRequest;
                }
                else if (Singleton<GameDataManager>.Instance.userGuildData.Data != null && 
                          Singleton<GameDataManager>.Instance.userGuildData.Data.id != 0)
                {
                    gType = Guild.GuildType.None;
                }
                else if (guild_data.approve == 0)
                {
                    gType = Guild.GuildType.Subscribe;
                }
                else
                {
                    gType = Guild.GuildType.Request;
                }

                GameObject detail = GameObject.Instantiate(Singleton<BattleLobbyObject>.Instance.GuildRequestDetailPre);
                detail.transform.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
                Singleton<GameUIManager>.Instance.InitRectTransform(detail, Vector3.one);
                // The raw request_flg value is passed along as requestId together with the mode.
                detail.GetComponent<Guild.GuildRequestDetailPopupController>().Init(gType, guild_data, requestId);

                Singleton<BackButtonManager>.Instance.SetEneble(true);
                Singleton<GameUIManager>.Instance.ctrlLoading.DestroyLoadingWindow();
            }

            yield break;
        }

    }
}
