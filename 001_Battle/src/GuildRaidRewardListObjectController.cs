/*
 * Fills one row of the guild raid reward list and runs its receive request. Init shows either an
 * item reward or a floor entry: the item's button state comes from the user's reward status keyed
 * by reward id and then point, and the floor entry is dimmed once it is unlocked. Receive posts
 * the claim and shows the server's message in a popup. It then saves the scroll position and has
 * the parent GuildRaidRewardController redraw its header and rebuild all rows.
 * GameDataManager.isConnect stays true from the request until that popup is closed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// ギルドレイド進捗初回報酬リストオブジェクトコントローラ
/// </summary>
public class GuildRaidRewardListObjectController : MonoBehaviour
{
    //送信URL
	const string receiveUrl = "api/guild/dimension/reward/receive";

	//報酬アイテム名
	public Text ItemNameText;
	//取得数量
	public Text GetValueText;
	//討伐数
	public Text NeedValueText;
	//アイコン画像
	public RawImage ItemIconImage;
    //受取りボタン
    public Button ReceiveBtn;
	//闇
	public GameObject BlackImage;
	//イベントID
	private int currentEventID;

    /// <summary>
    /// 初期化
    /// </summary>
    public void Init(int eventID, GuildRaidData.GuildRaidRewardData data, GuildRaidRewardController controller)
    {
        currentEventID = eventID;
        ItemNameText.text = !data.isFloor ? GMSingleton<GameManager>.Instance.IconLoader.GetItemName(data.item_type, data.item_id) : data.quest_name;
		// "#,#" adds thousands separators, so 12500 shows as "12,500", while a point of 0 formats
		// to an empty string.
		NeedValueText.text = string.Format("{0:#,#}\r", data.point);
		GetValueText.text = !data.isFloor ? "x" + data.item_value.ToString() : string.Empty;
        if(!data.isFloor) {
            //画像取得
            GMSingleton<GameManager>.Instance.IconLoader.DownLoadRawImage(ItemIconImage, data.item_type, data.item_id);
            //受取りボタン
            if(Singleton<GameDataManager>.Instance.userGuildRaidRewardData.Data.ContainsKey(data.id) && Singleton<GameDataManager>.Instance.userGuildRaidRewardData.Data[data.id].ContainsKey(data.point)) {
                // Status 1 makes the button claimable; any other stored status hides the button
                // and shows BlackImage.
                if(Singleton<GameDataManager>.Instance.userGuildRaidRewardData.Data[data.id][data.point].status == 1) {
                    ReceiveBtn.OnClickAsObservable().TakeUntilDestroy(this).Subscribe(_ => StartCoroutine(Receive(data, controller))).AddTo(this);
                } else {
                    ReceiveBtn.gameObject.SetActive(false);
                    BlackImage.SetActive(true);
                }
            } else {
                // A reward with no status entry keeps its button visible but disabled and greyed
                // out.
                ReceiveBtn.transform.FindChild("Text").GetComponent<Text>().text = "未達成";
                ReceiveBtn.enabled = false;
                ReceiveBtn.GetComponent<Image>().color = new Color32(100, 100, 100, 255);
            }
        } else {
            ReceiveBtn.gameObject.SetActive(false);
            // && binds tighter than ||, so BlackImage shows when a non-zero member threshold is
            // met, or when current points reach the floor's point whatever the member count.
            if(data.un_lock_member != 0 && data.un_lock_member <= Singleton<GuildRaidController>.Instance.CtrlData.GuildMemberNum ||
                 Singleton<GuildRaidController>.Instance.CtrlData.CurrentPoint >= data.point)
            {
                BlackImage.SetActive(true);
            }
        }
	}

    /// <summary>
    /// 受取り処理
    /// </summary>
    IEnumerator Receive(GuildRaidData.GuildRaidRewardData data, GuildRaidRewardController controller) {
		Singleton<GameDataManager>.Instance.isConnect = true;
		Singleton<GameUIManager>.Instance.ctrlLoading.MakeSmallLoadingWindow(LoadingController.LoadType.Connect);
		Dictionary<string, string> QueryParams = new Dictionary<string, string>();
		// The reward is identified by the raid id and its point value, which is also the second
		// key of the status lookup in Init.
		QueryParams.Add("dcid", Singleton<GuildRaidController>.Instance.CtrlData.GuildRaidId.ToString());
		QueryParams.Add("rindex", data.point.ToString());
		using (NetworkManager.NetworkResponse nr = Singleton<NetworkManager>.Instance.Download (Singleton<GameDataManager>.Instance.GetServerProgramPath()+receiveUrl, QueryParams, true, true, null, true)) {
			// Waits one frame at a time; the using block disposes the response on both the error
			// path and the success path.
			while (!nr.IsDone) {
				yield return 0;
			}

			if (nr.Error != null) {
				Singleton<GameUIManager>.Instance.ctrlLoading.DestroyLoadingWindow();
				Singleton<GameDataManager>.Instance.isConnect = false;
				// On error the whole reward list is destroyed, not just this row.
				Destroy(controller.gameObject);
				yield break;
			}

			// If receive_title or receive_message is missing, a default title and message are used
			// instead.
			MakeReceivePopup(nr.JsonData["data"].KeyExists("receive_title") ? nr.JsonData["data"]["receive_title"].ToString() : "確認", nr.JsonData["data"].KeyExists("receive_message") ? nr.JsonData["data"]["receive_message"].ToString() : "報酬を受け取りました。");
            // Saved before the rebuild so that WaitInstance can put the scroll bar back where it
            // was.
            controller.now_scroll_value = controller.scroll_bar.value;
			controller.SetUI(currentEventID);
			// The rebuild passes the event id and replaces every row,
			// including this one.
			controller.MakeList(currentEventID, true);
            controller.UpdateScrollIcon();
			Singleton<GameUIManager>.Instance.ctrlLoading.DestroyLoadingWindow();
		}
	}

	public void MakeReceivePopup(string title, string message)
	{
		// Loads Popup01Medium from Resources and places it on the UI canvas, centred, at unit
		// scale and with sizeDelta zero so it takes the size of its anchors.
		GameObject popupObj = (GameObject)Instantiate(Resources.Load("Popup01Medium"));
		RectTransform rect = popupObj.GetComponent<RectTransform>();
		rect.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
		rect.localPosition = Vector3.zero;
		rect.localScale = Vector3.one;
		rect.sizeDelta = Vector2.zero;

		PopupObjects popupObjComponent = popupObj.GetComponent<PopupObjects>();
		popupObjComponent.titleText.text = title.ToString();
		popupObjComponent.detailText.text = message.ToString();
		Button buttonA = popupObjComponent.positiveBtn;
		buttonA.transform.FindChild("Text").GetComponent<Text>().text = "OK";
		if(buttonA != null)
		{
			// First() lets the OK button close the popup only once; closing by either path
			// re-enables the back button and clears isConnect after the animation.
			buttonA.OnClickAsObservable().First().Subscribe(_ => {
				Singleton<BackButtonManager>.Instance.SetEneble(false);
				Singleton<BackButtonManager>.Instance.DeleteLastEvent();

                popupObjComponent.closeAnim.WaitBooleanEndEvent("PopupFlag", false, () => {
					Singleton<BackButtonManager>.Instance.SetEneble(true);
					Singleton<GameDataManager>.Instance.isConnect = false;
					Destroy(popupObj);
                    popupObj = null;
				});
			});
		}

		// The back-button handler is registered on the popup component with SE_NAME.CANCEL and,
		// unlike the OK path, does not call DeleteLastEvent.
		Singleton<BackButtonManager>.Instance.SetEvent(popupObjComponent, () => {
			Singleton<BackButtonManager>.Instance.SetEneble(false);

            popupObjComponent.closeAnim.WaitBooleanEndEvent("PopupFlag", false, () => {
				Singleton<BackButtonManager>.Instance.SetEneble(true);
				Singleton<GameDataManager>.Instance.isConnect = false;
				Destroy(popupObj);
                popupObj = null;
			});
		}, SE_NAME.CANCEL);
	}
}
