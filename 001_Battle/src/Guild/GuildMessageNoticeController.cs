/*
 * Shows a single guild message as a standalone notice popup. It reuses the labels, badges and
 * buttons of an attached GuildMessageListBaseController but subscribes its own handlers to them. A
 * reply sends the response to the server, shows a short confirmation popup and redraws the notice
 * from the message list the server returns. The notice can close through the cancel button, the
 * back button or a failed reply. Each of these takes the front entry off
 * GuildManager.FirstMessageDatas and opens a fresh notice for it, so queued messages appear one
 * after another until the list is empty.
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
    public class GuildMessageNoticeController : MonoBehaviourCustom
    {
        /// <summary>
        /// The same response endpoint the list row uses, appended to the server program path.
        /// </summary>
        public const string ReplyURL = "api/guild/message/response";
        public Button CancelBtn;
        /// <summary>
        /// Supplies the UI elements. This class subscribes to its buttons directly instead of
        /// calling its Init.
        /// </summary>
        public GuildMessageListBaseController CtrlListBase;

        /// <summary>
        /// Latest data for this notice. The member button reads it, and UpdateUI keeps it current
        /// after a reply.
        /// </summary>
        GuildMessageData messageData;
        /// <summary>
        /// Its PopupFlag end event triggers destruction of the notice after the close animation.
        /// </summary>
        public OnEventWaitAnimator closeAnim;

        public void Init(GuildMessageData data)
        {
            messageData = data;

            if (data.role == (int)GuildManager.Authority.Master)
            {
                CtrlListBase.MasterObj.SetActive(true);
            }
            else if (data.role == (int)GuildManager.Authority.SubMaster)
            {
                CtrlListBase.SubMasterObj.SetActive(true);
            }

            // A my_response outside the three ReplyMessage values leaves every response overlay
            // hidden.
            switch (data.my_response)
            {
                case (int)ReplyMessage.Join:
                    CtrlListBase.JoinBlackPanel.SetActive(true);
                    break;
                case (int)ReplyMessage.Pending:
                    CtrlListBase.PendingBlackPanel.SetActive(true);
                    break;
                case (int)ReplyMessage.NotJoin:
                    CtrlListBase.NotGoingBlackPanel.SetActive(true);
                    break;
                default:
                    break;
            }

            CtrlListBase.UserNameText.text = data.post_user_name;
            CtrlListBase.DateText.text = data.post_time;
            CtrlListBase.MessageText.text = data.message;

            // The response handlers capture the Init data, so Reply always sends the original
            // message id, even after UpdateUI has replaced messageData.
            CtrlListBase.JoinBtn.OnClick.AsObservable().Where(_ => !Input.GetKey(KeyCode.Escape) && Input.touchCount < 2).Subscribe(_ => 
            {
                StartCoroutine(Reply(data, ReplyMessage.Join));
            }).AddTo(this);

            CtrlListBase.PendingBtn.OnClick.AsObservable().Where(_ => !Input.GetKey(KeyCode.Escape) && Input.touchCount < 2).Subscribe(_ => 
            {
                StartCoroutine(Reply(data, ReplyMessage.Pending));
            }).AddTo(this);

            CtrlListBase.NotGoingBtn.OnClick.AsObservable().Where(_ => !Input.GetKey(KeyCode.Escape) && Input.touchCount < 2).Subscribe(_ => 
            { 
                StartCoroutine(Reply(data, ReplyMessage.NotJoin));
            }).AddTo(this);

            // Reads messageData rather than data, so the plans popup sees the state after the
            // latest successful reply.
            CtrlListBase.MemberBtn.OnClick.AsObservable().Where(_ => !Input.GetKey(KeyCode.Escape) && Input.touchCount < 2).Subscribe(_ => 
            {
                GameObject obj = Instantiate(Singleton<GuildObjects>.Instance.GuildMessagePlansPre);
                obj.transform.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
                Singleton<GameUIManager>.Instance.InitRectTransform(obj, Vector3.one);
                obj.GetComponent<GuildMemberPlansPopupController>().Init(this, messageData);
            }).AddTo(this);

            // Closing: if notices are queued, the first one is instantiated and removed from the
            // front of the list before this notice animates out. The new notice therefore already
            // exists while this one is closing, and the back button is re-enabled only once this
            // object is destroyed.
            CancelBtn.OnClickAsObservable().Where(_ => !Input.GetKey(KeyCode.Escape) && Input.touchCount < 2).Subscribe(_ =>
            {
                Singleton<BackButtonManager>.Instance.SetEneble(false);
                Singleton<BackButtonManager>.Instance.DeleteLastEvent();
                if (Singleton<GuildManager>.Instance.FirstMessageDatas.Count > 0)
                {
                    GameObject obj = Instantiate(Singleton<GuildObjects>.Instance.GuildMessageNoticePre);
                    obj.transform.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
                    Singleton<GameUIManager>.Instance.InitRectTransform(obj, Vector3.one);
                    obj.GetComponent<GuildMessageNoticeController>().Init(Singleton<GuildManager>.Instance.FirstMessageDatas[0]);
                    Singleton<GuildManager>.Instance.FirstMessageDatas.RemoveAt(0);
                }
                closeAnim.WaitBooleanEndEvent("PopupFlag", false, delegate {
                    Destroy(this.gameObject);
                    Singleton<BackButtonManager>.Instance.SetEneble(true);
                });
            }).AddTo(this);

            // The back action mirrors the cancel button but does not call DeleteLastEvent.
            Singleton<BackButtonManager>.Instance.SetEvent(this, () => {
                Singleton<BackButtonManager>.Instance.SetEneble(false);
                if (Singleton<GuildManager>.Instance.FirstMessageDatas.Count > 0)
                {
                    GameObject obj = Instantiate(Singleton<GuildObjects>.Instance.GuildMessageNoticePre);
                    obj.transform.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
                    Singleton<GameUIManager>.Instance.InitRectTransform(obj, Vector3.one);
                    obj.GetComponent<GuildMessageNoticeController>().Init(Singleton<GuildManager>.Instance.FirstMessageDatas[0]);
                    Singleton<GuildManager>.Instance.FirstMessageDatas.RemoveAt(0);
                }
                closeAnim.WaitBooleanEndEvent("PopupFlag", false, delegate {
                    Destroy(this.gameObject);
                    Singleton<BackButtonManager>.Instance.SetEneble(true);
                });
            }, null);
        }

        /// <summary>
        /// Redraws the notice for new data. The badges and response overlays are switched off
        /// before the matching ones are turned on, so a changed role or response leaves no stale
        /// marker. For example, going from Pending to Join hides PendingBlackPanel and shows
        /// JoinBlackPanel.
        /// </summary>
        public void UpdateUI(GuildMessageData data)
        {
            messageData = data;
            CtrlListBase.MasterObj.SetActive(false);
            CtrlListBase.SubMasterObj.SetActive(false);
            CtrlListBase.JoinBlackPanel.SetActive(false);
            CtrlListBase.PendingBlackPanel.SetActive(false);
            if (data.role == (int)GuildManager.Authority.Master)
            {
                CtrlListBase.MasterObj.SetActive(true);
            }
            else if (data.role == (int)GuildManager.Authority.SubMaster)
            {
                CtrlListBase.SubMasterObj.SetActive(true);
            }

            CtrlListBase.NotGoingBlackPanel.SetActive(false);
            switch (data.my_response)
            {
                case (int)ReplyMessage.Join:
                    CtrlListBase.JoinBlackPanel.SetActive(true);
                    break;
                case (int)ReplyMessage.Pending:
                    CtrlListBase.PendingBlackPanel.SetActive(true);
                    break;
                case (int)ReplyMessage.NotJoin:
                    CtrlListBase.NotGoingBlackPanel.SetActive(true);
                    break;
                default:
                    break;
            }

            CtrlListBase.UserNameText.text = data.post_user_name;
            CtrlListBase.DateText.text = data.post_time;
            CtrlListBase.MessageText.text = data.message;
        }
        /// <summary>
        /// Sends the viewer's response for data.id and waits one frame at a time until the request
        /// completes. On both success and failure, the guild top screen is refreshed and the
        /// loading window is removed afterwards.
        /// </summary>
        IEnumerator Reply(GuildMessageData data, ReplyMessage type)
        {
            Singleton<BackButtonManager>.Instance.SetEneble(false);
            Singleton<GameUIManager>.Instance.ctrlLoading.MakeSmallLoadingWindow(LoadingController.LoadType.Connect);

            Dictionary<string, string> QueryParams = new Dictionary<string, string>();
            QueryParams.Add("guild_id", Singleton<GameDataManager>.Instance.userGuildData.Data.id.ToString());
            QueryParams.Add("message_id", data.id.ToString());
            QueryParams.Add("response", ((int)type).ToString());

            // The using block disposes the request after both branches have read from it.
            using (var nr = Singleton<NetworkManager>.Instance.Download(Singleton<GameDataManager>.Instance.GetServerProgramPath() + ReplyURL, QueryParams, true, timeCount: true))
            {
                while (!nr.IsDone) yield return 0;

                if (nr.Error == null)
                {
                    switch (type)
                    {
                        case ReplyMessage.Join:
                            MakeEndPopup("参加");
                            break;
                        case ReplyMessage.Pending:
                            MakeEndPopup("未定");
                            break;
                        case ReplyMessage.NotJoin:
                            MakeEndPopup("不参加");
                            break;
                    }
                    // The response carries the guild's message list. Each entry is parsed only to
                    // read its id, and the entry that matches data.id is parsed again into
                    // newData. With no match newData stays a freshly constructed GuildMessageData,
                    // and with duplicate ids the last match wins.
                    GuildMessageData newData = new GuildMessageData();
                    if (nr.JsonData["data"]["guild_message"] != null && nr.JsonData["data"]["guild_message"].IsArray)
                    {
                        for (int i = 0; i < nr.JsonData["data"]["guild_message"].Count; i++)
                        {
                            GuildMessageData dummy = new GuildMessageData();
                            dummy.Set(nr.JsonData["data"]["guild_message"][i]);
                            if (data.id == dummy.id)
                            {
                                newData.Set(nr.JsonData["data"]["guild_message"][i]);
                            }
                        }
                    }
                    UpdateUI(newData);
                    // The back button is re-enabled here only on success. The failure branch does
                    // it in its close callback instead.
                    Singleton<BackButtonManager>.Instance.SetEneble(true);
                }
                else
                {
                    // On failure the notice closes and the next queued one opens, the same
                    // sequence the cancel button runs.
                    Singleton<BackButtonManager>.Instance.DeleteLastEvent();
                    if (Singleton<GuildManager>.Instance.FirstMessageDatas.Count > 0)
                    {
                        GameObject obj = Instantiate(Singleton<GuildObjects>.Instance.GuildMessageNoticePre);
                        obj.transform.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
                        Singleton<GameUIManager>.Instance.InitRectTransform(obj, Vector3.one);
                        obj.GetComponent<GuildMessageNoticeController>().Init(Singleton<GuildManager>.Instance.FirstMessageDatas[0]);
                        Singleton<GuildManager>.Instance.FirstMessageDatas.RemoveAt(0);
                    }
                    closeAnim.WaitBooleanEndEvent("PopupFlag", false, delegate {
                        Destroy(this.gameObject);
                        Singleton<BackButtonManager>.Instance.SetEneble(true);
                    });
                }

                Singleton<GuildObjects>.Instance.GuildTopObj.GetComponent<GuildTopController>().Set();

                Singleton<GameUIManager>.Instance.ctrlLoading.DestroyLoadingWindow();
            }
        }

        /// <summary>
        /// Builds a single-button popup from the Popup01Medium resource that tells the viewer which
        /// response was sent, joining the label from Reply with a fixed suffix. The OK button and
        /// the back action both close the popup and re-enable the back button, but only the OK
        /// button removes the latest back event.
        /// </summary>
        public void MakeEndPopup(string detailText)
        {
            GameObject pop = (GameObject)Instantiate(Resources.Load("Popup01Medium"));
            pop.transform.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
            Singleton<GameUIManager>.Instance.InitRectTransform(pop, Vector3.one);
            PopupObjects com = pop.GetComponent<PopupObjects>();

            com.titleText.text = "確認";
            com.detailText.text = detailText + "で返信しました。";

            com.positiveBtn.OnClickAsObservable().Where(_ => !Input.GetKey(KeyCode.Escape) && Input.touchCount < 2).Subscribe(_ =>
            {
                Singleton<BackButtonManager>.Instance.SetEneble(false);
                Singleton<BackButtonManager>.Instance.DeleteLastEvent();
                com.closeAnim.WaitBooleanEndEvent("PopupFlag", false, delegate { Destroy(pop); Singleton<BackButtonManager>.Instance.SetEneble(true); });
            }).AddTo(this);

            // This is registered while Reply still has the back button disabled, so the action
            // becomes usable once Reply re-enables the button after handling the response.
            Singleton<BackButtonManager>.Instance.SetEvent(this, () => {
                Singleton<BackButtonManager>.Instance.SetEneble(false);
                com.closeAnim.WaitBooleanEndEvent("PopupFlag", false, delegate { Destroy(pop); Singleton<BackButtonManager>.Instance.SetEneble(true); });
            }, null);
        }
    }
}
