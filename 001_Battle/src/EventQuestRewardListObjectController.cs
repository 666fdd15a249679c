/*
 * Renders one row of the event point reward list and claims its reward once. Init fills the name,
 * icon, quantity and point cost. It then wires the button to Receive, hides it behind BlackImage
 * once claimed, or greys it out while the user's point-item balance is below the cost. Receive
 * always claims a single unit, shows a confirmation popup, and has the owning
 * EventQuestRewardController refresh its total and rebuild its rows while keeping the scroll
 * position. isConnect is set during the request and cleared on error or when the popup closes.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using UniRx;

public class EventQuestRewardListObjectController : MonoBehaviourCustom
{
	public Text ItemNameText;
	public RawImage ItemIconImage;
	public Text GetValueText;
	public Text NeedValueText;
	
	public Button ReceiveBtn;

	public GameObject BlackImage;

	private const string receiveUrl = "api/event/reward/receive";

	
	public void Init(int eventID, EventPointDataModel data, EventQuestRewardController controller)
	{
		ItemNameText.text = GMSingleton<GameManager>.Instance.IconLoader.GetItemName(data.item_type, data.item_id);
		NeedValueText.text = string.Format("{0:#,#}\r", data.points);
		GetValueText.text = "x" + data.item_value;
		GMSingleton<GameManager>.Instance.IconLoader.DownLoadRawImage(ItemIconImage, data.item_type, data.item_id);
		// When a claim record exists, only its count decides: 0 leaves the button live without
		// checking the balance, while 1 or more marks the row as claimed.
		if(Singleton<GameDataManager>.Instance.userEventRewardData.Data.ContainsKey((long)data.id))
		{
			if(Singleton<GameDataManager>.Instance.userEventRewardData.Data[(long)data.id].count < 1)
			{
				ReceiveBtn.OnClickAsObservable()
					.TakeUntilDestroy(this)
					.Subscribe(_ =>
					{
						// The click starts the request directly, with no count selection popup.
						// TakeUntilDestroy and AddTo end the subscription with the row.
						StartCoroutine(Receive(data, controller));
					
					})
					.AddTo(this);
			}
			else
			{
				ReceiveBtn.gameObject.SetActive(false);
				BlackImage.SetActive(true);
			}
		}
		else
		{
			// Without a claim record, the user's balance of request_item_id under event_id must
			// reach data.points; a missing event or item entry counts as zero.
			if(Singleton<GameDataManager>.Instance.userEventItemData.Data.ContainsKey((long)data.event_id))
			{
				if(Singleton<GameDataManager>.Instance.userEventItemData.Data[(long)data.event_id].ContainsKey((long)data.request_item_id))
				{
					if(Singleton<GameDataManager>.Instance.userEventItemData.Data[(long)data.event_id][(long)data.request_item_id].num >= data.points)
					{
						ReceiveBtn.OnClickAsObservable()
							.TakeUntilDestroy(this)
							.Subscribe(_ =>
							{
								StartCoroutine(Receive(data, controller));
							
							})
							.AddTo(this);
					}
					else
					{
						ReceiveBtn.transform.FindChild("Text").GetComponent<Text>().text = "未達成";
						// The Button component is switched off so clicks do nothing, and the grey
						// tint marks the button visually.
						ReceiveBtn.enabled = false;
						ReceiveBtn.GetComponent<Image>().color = new Color32(100, 100, 100, 255);
					}
				}
				else
				{
					//交換できてアイテム初期化されてない
					ReceiveBtn.transform.FindChild("Text").GetComponent<Text>().text = "未達成";
					ReceiveBtn.enabled = false;
					ReceiveBtn.GetComponent<Image>().color = new Color32(100, 100, 100, 255);
				}
			}
			else
			{
				//交換できてアイテム初期化されてない
				ReceiveBtn.transform.FindChild("Text").GetComponent<Text>().text = "未達成";
				ReceiveBtn.enabled = false;
				ReceiveBtn.GetComponent<Image>().color = new Color32(100, 100, 100, 255);
			}
		}
	}


	private IEnumerator Receive(EventPointDataModel data, EventQuestRewardController controller)
	{
		Singleton<GameDataManager>.Instance.isConnect = true;
		Singleton<GameUIManager>.Instance.ctrlLoading.MakeSmallLoadingWindow(LoadingController.LoadType.Connect);

		Dictionary<string, string> QueryParams = new Dictionary<string, string>();
		QueryParams.Add("rid", data.id.ToString());
		// num is fixed at 1, matching the single claim this row allows.
		QueryParams.Add("num", "1");

		using (NetworkManager.NetworkResponse nr = Singleton<NetworkManager>.Instance.Download(Singleton<GameDataManager>.Instance.GetServerProgramPath() + receiveUrl, QueryParams))
		{
			// Waits frame by frame for the response; the using block disposes it when the
			// coroutine leaves the block.
			while (!nr.IsDone)
			{ yield return 0; }

			// On error the whole reward list is destroyed and the loading window closed. isConnect
			// is reset on this path.
			if (nr.Error != null)
			{
				Singleton<GameDataManager>.Instance.isConnect = false;
				Singleton<GameUIManager>.Instance.ctrlLoading.DestroyLoadingWindow();
				Destroy(controller.gameObject);
			}
			else
			{
				//受け取り確認ポップアップ
				MakeReceivePopup(nr.JsonData["data"].KeyExists("receive_title")?nr.JsonData["data"]["receive_title"].ToString():"確認", nr.JsonData["data"].KeyExists("receive_message")?nr.JsonData["data"]["receive_message"].ToString():"報酬を受け取りました。");

				// The popup above falls back to a fixed title and message when the server data
				// lacks receive_title or receive_message. The scroll value is saved before
				// MakeList(…, true), whose WaitInstance restores it after the rows are rebuilt.
				controller.now_scroll_value = controller.scroll_bar.value;
				controller.SetUI(data.event_id);
				controller.MakeList(data.event_id, true);

				Singleton<GameUIManager>.Instance.ctrlLoading.DestroyLoadingWindow();
			}
		}
	}

	
	/// <summary>
	/// Both the OK button and the back key wait for PopupFlag to turn false, then clear isConnect
	/// and destroy the popup. OK also drops the last back-key event, and First() handles only one
	/// click.
	/// </summary>
	public void MakeReceivePopup(string title, string message)
	{
		GameObject obj = (GameObject)Instantiate(Resources.Load("Popup01Medium"));
		RectTransform rect = obj.GetComponent<RectTransform>();
		rect.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
		rect.localPosition = Vector3.zero;
		rect.localScale = Vector3.one;
		rect.sizeDelta = Vector2.zero;
		
		PopupObjects popobj = obj.GetComponent<PopupObjects>();
		popobj.titleText.text = title.ToString();
		popobj.detailText.text = message.ToString();
		Button okbtn = popobj.positiveBtn;
		okbtn.transform.FindChild("Text").GetComponent<Text>().text = "OK";
		if(okbtn != null)
		{
			okbtn.OnClickAsObservable()
				.First()
				.Subscribe(_ =>
				{
					Singleton<BackButtonManager>.Instance.DeleteLastEvent();
					popobj.closeAnim.WaitBooleanEndEvent("PopupFlag", false, delegate()
					                                     {
						Singleton<GameDataManager>.Instance.isConnect = false;
						Destroy(obj);
						obj = null;
					});
					
				});
		}
		Singleton<BackButtonManager>.Instance.SetEvent(popobj, delegate
		{
			popobj.closeAnim.WaitBooleanEndEvent("PopupFlag", false, delegate()
			{
				Singleton<GameDataManager>.Instance.isConnect = false;
				Destroy(obj);
				obj = null;
			});
		}, SE_NAME.OK_SMALL);
	}
	
	/// <summary>
	/// Maps a reward type code to a display name. Types 1 and 5 return fixed names, 2 reads the
	/// item data, 3 reads the rune master, 4 reads the accessory upgrade master under key "1" using
	/// the id from the accessory master, and 9 reads the event item master. Any other type gives an
	/// empty string.
	/// </summary>
	private string GetItemName(int type, int id)
	{
		
		switch(type)
		{
		case 1:
			return "ジェム";
		case 2:
			return Singleton<GameDataManager>.Instance.itemData.itemData[id].name;
		case 3:
			return CacheManager.RuneMasterData[id.ToString()].name;
		case 4:
			return CacheManager.AccessoryUpgradeMasterData["1"][CacheManager.AccessoryMasterData[id.ToString()].id.ToString()].name;
		case 5:
			return "ソウルクリスタル";
		case 9:
			return CacheManager.EventItemMasterData[id.ToString()].name;
		default:
			return string.Empty;
		}
	}
}
