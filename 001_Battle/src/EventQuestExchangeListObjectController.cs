/*
 * Renders one row of an event point exchange list and carries out the exchange for it. Init fills
 * the name, icon, reward quantity, point cost and remaining exchanges from an EventPointDataModel.
 * It then either wires the button, greys it out for lack of items, or hides it once the limit is
 * reached. A live button opens the ExchangePop prefab, whose EventQuestExchangeControllerV2 hands
 * back a chosen count; that count starts Receive, which sends the claim and, on success, shows a
 * confirmation popup and has the owning EventQuestExchangeController refresh its totals and
 * rebuild its list. GameDataManager.isConnect is set true when a request starts and cleared on
 * error or when the popup closes.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using UniRx;

public class EventQuestExchangeListObjectController : MonoBehaviourCustom
{
	public Text ItemNameText;
	public RawImage ItemIconImage;
	public Text GetValueText;
	public Text NeedValueText;
	public Text ExchangePossibleValueText;

	public Button ExchangeBtn;

	public GameObject BlackImage;

	public GameObject ExchangePop;

	private const string receiveUrl = "api/event/reward/receive";

	public void Init(int eventID, EventPointDataModel data, EventQuestExchangeController controller)
	{
		ItemNameText.text = GMSingleton<GameManager>.Instance.IconLoader.GetItemName(data.item_type, data.item_id);
		// The custom format groups thousands, so 12000 becomes "12,000"; a cost of 0 renders as an
		// empty string because "#,#" prints no digits for zero.
		NeedValueText.text = string.Format("{0:#,#}\r", data.points);
		GetValueText.text = "x" + data.item_value;
		GMSingleton<GameManager>.Instance.IconLoader.DownLoadRawImage(ItemIconImage, data.item_type, data.item_id);
		// Remaining exchanges are the limit minus the user's claimed count for this reward id: a
		// limit of 5 with 2 claimed shows 3. With no claim record the full limit is shown.
		var cnt = data.exchange_limit;
		if(Singleton<GameDataManager>.Instance.userEventRewardData.Data.ContainsKey((long)data.id))
		{
			cnt -= Singleton<GameDataManager>.Instance.userEventRewardData.Data[(long)data.id].count;
		}

		// An exchange_limit of 0 means no cap: the text shows ∞ and the branches below skip the
		// count comparison.
		if(data.exchange_limit != 0)
		{
			ExchangePossibleValueText.text = "" + cnt;
		}
		else
		{
			ExchangePossibleValueText.text = "∞";
		}

		// There are three paths: a claim record with a cap, a claim record without a cap, and no
		// claim record. Only the first can hide the button for a reached limit. All three then
		// need the user's balance of request_item_id under event_id to be at least data.points,
		// and a missing event or item entry counts as a zero balance.
		if(Singleton<GameDataManager>.Instance.userEventRewardData.Data.ContainsKey((long)data.id))
		{
			if(data.exchange_limit != 0)
			{
				if(Singleton<GameDataManager>.Instance.userEventRewardData.Data[(long)data.id].count < data.exchange_limit)
				{
					//上限が有る場合かつまだ回数の限界まで達していない
					if(Singleton<GameDataManager>.Instance.userEventItemData.Data.ContainsKey((long)data.event_id))
					{
						if(Singleton<GameDataManager>.Instance.userEventItemData.Data[(long)data.event_id].ContainsKey((long)data.request_item_id))
						{
							// Equal is enough: owning 300 with a cost of 300 enables the button,
							// while 299 does not.
							if(Singleton<GameDataManager>.Instance.userEventItemData.Data[(long)data.event_id][(long)data.request_item_id].num >= data.points)
							{
								//交換OKかつ上限に達していない場合
								ExchangeBtn.OnClickAsObservable()
									.TakeUntilDestroy(this)
									.Subscribe(_ =>
								{
									InstantiateExchangePop(data, controller);
								})
									.AddTo(this);
								
							}
							else
							{
								//交換できてアイテムが足りない場合
								ExchangeBtn.transform.FindChild("Text").GetComponent<Text>().text = "アイテム不足";
								ExchangeBtn.transform.FindChild("Text").GetComponent<Text>().fontSize = 20;
								// Turning off the Button component stops click handling, and the
								// grey tint only changes the look. The label gets a smaller font
								// to fit the shortage text.
								ExchangeBtn.enabled = false;
								ExchangeBtn.GetComponent<Image>().color = new Color32(100, 100, 100, 255);
							}
						}
						else
						{
							//交換できてアイテム初期化されてない
							ExchangeBtn.transform.FindChild("Text").GetComponent<Text>().text = "アイテム不足";
							ExchangeBtn.transform.FindChild("Text").GetComponent<Text>().fontSize = 20;
							ExchangeBtn.enabled = false;
							ExchangeBtn.GetComponent<Image>().color = new Color32(100, 100, 100, 255);
						}
					}
					else
					{
						//交換できてアイテム初期化されてない
						ExchangeBtn.transform.FindChild("Text").GetComponent<Text>().text = "アイテム不足";
						ExchangeBtn.transform.FindChild("Text").GetComponent<Text>().fontSize = 20;
						ExchangeBtn.enabled = false;
						ExchangeBtn.GetComponent<Image>().color = new Color32(100, 100, 100, 255);
					}
				}
				else
				{
					//上限に達した場合
					ExchangeBtn.gameObject.SetActive(false);
					BlackImage.SetActive(true);
				}
			}
			else
			{
				//上限がない場合
				if(Singleton<GameDataManager>.Instance.userEventItemData.Data.ContainsKey((long)data.event_id))
				{
					if(Singleton<GameDataManager>.Instance.userEventItemData.Data[(long)data.event_id].ContainsKey((long)data.request_item_id))
					{
						if(Singleton<GameDataManager>.Instance.userEventItemData.Data[(long)data.event_id][(long)data.request_item_id].num >= data.points)
						{
							//交換OKかつ上限に達していない場合
							ExchangeBtn.OnClickAsObservable()
								.TakeUntilDestroy(this)
								.Subscribe(_ =>
								{
									InstantiateExchangePop(data, controller);
								})
								.AddTo(this);
							
						}
						else
						{
							//交換できてアイテムが足りない場合
							ExchangeBtn.transform.FindChild("Text").GetComponent<Text>().text = "アイテム不足";
							ExchangeBtn.transform.FindChild("Text").GetComponent<Text>().fontSize = 20;
							ExchangeBtn.enabled = false;
							ExchangeBtn.GetComponent<Image>().color = new Color32(100, 100, 100, 255);
						}
					}
					else
					{
						//交換できてアイテム初期化されてない
						ExchangeBtn.transform.FindChild("Text").GetComponent<Text>().text = "アイテム不足";
						ExchangeBtn.transform.FindChild("Text").GetComponent<Text>().fontSize = 20;
						ExchangeBtn.enabled = false;
						ExchangeBtn.GetComponent<Image>().color = new Color32(100, 100, 100, 255);
					}
				}
				else
				{
					//交換できてアイテム初期化されてない
					ExchangeBtn.transform.FindChild("Text").GetComponent<Text>().text = "アイテム不足";
					ExchangeBtn.transform.FindChild("Text").GetComponent<Text>().fontSize = 20;
					ExchangeBtn.enabled = false;
					ExchangeBtn.GetComponent<Image>().color = new Color32(100, 100, 100, 255);
				}
			}
		}
		else
		{
			//上限待ち回数初期化されていない
			if(Singleton<GameDataManager>.Instance.userEventItemData.Data.ContainsKey((long)data.event_id))
			{
				// With no claim record the cap is not consulted; only the balance decides.
				if(Singleton<GameDataManager>.Instance.userEventItemData.Data[(long)data.event_id].ContainsKey((long)data.request_item_id))
				{
					if(Singleton<GameDataManager>.Instance.userEventItemData.Data[(long)data.event_id][(long)data.request_item_id].num >= data.points)
					{
						//交換OKかつ上限に達していない場合
						ExchangeBtn.OnClickAsObservable()
							.TakeUntilDestroy(this)
							.Subscribe(_ =>
							{
								InstantiateExchangePop(data, controller);
							})
							.AddTo(this);
						
					}
					else
					{
						//交換できてアイテムが足りない場合
						ExchangeBtn.transform.FindChild("Text").GetComponent<Text>().text = "アイテム不足";
						ExchangeBtn.transform.FindChild("Text").GetComponent<Text>().fontSize = 20;
						ExchangeBtn.enabled = false;
						ExchangeBtn.GetComponent<Image>().color = new Color32(100, 100, 100, 255);
					}
				}
				else
				{
					//交換できてアイテム初期化されてない
					ExchangeBtn.transform.FindChild("Text").GetComponent<Text>().text = "アイテム不足";
					ExchangeBtn.transform.FindChild("Text").GetComponent<Text>().fontSize = 20;
					ExchangeBtn.enabled = false;
					ExchangeBtn.GetComponent<Image>().color = new Color32(100, 100, 100, 255);
				}
			}
			else
			{
				//交換できてアイテム初期化されてない
				ExchangeBtn.transform.FindChild("Text").GetComponent<Text>().text = "アイテム不足";
				ExchangeBtn.transform.FindChild("Text").GetComponent<Text>().fontSize = 20;
				ExchangeBtn.enabled = false;
				ExchangeBtn.GetComponent<Image>().color = new Color32(100, 100, 100, 255);
			}
		}
	}


	/// <summary>
	/// Sends one claim of `count` units for reward data.id. isConnect is set true here and cleared
	/// on a request error or when the confirmation popup closes, so on success it stays true for the
	/// whole round trip plus the popup.
	/// </summary>
	private IEnumerator Receive(EventPointDataModel data, EventQuestExchangeController controller, int count)
	{
		Singleton<GameDataManager>.Instance.isConnect = true;
		Singleton<GameUIManager>.Instance.ctrlLoading.MakeSmallLoadingWindow(LoadingController.LoadType.Connect);

		Dictionary<string, string> QueryParams = new Dictionary<string, string>();
		// rid identifies the reward entry, and num is the count chosen in the exchange popup, so
		// one request can claim several units.
		QueryParams.Add("rid", data.id.ToString());
		QueryParams.Add("num", count.ToString());

		using (NetworkManager.NetworkResponse nr = Singleton<NetworkManager>.Instance.Download(Singleton<GameDataManager>.Instance.GetServerProgramPath() + receiveUrl, QueryParams))
		{
			// Polls once per frame until the download finishes; the using block disposes the
			// response when the coroutine leaves it, on either branch.
			while (!nr.IsDone)
			{ yield return 0; }

			// On error the whole list screen (controller) is destroyed rather than this row alone.
			// isConnect is reset on this path.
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

				// The confirmation popup above uses the server's receive_title and receive_message
				// when present and fixed defaults otherwise. The scroll position is stored on the
				// controller before SetUI and MakeList refresh the owned total and the rows.
				controller.now_scroll_value = controller.scroll_bar.value;
				controller.SetUI(data.event_id);
				controller.MakeList(data.event_id, true);

				// The loading window closes here while the popup stays open, so isConnect remains
				// true until the user dismisses it.
				Singleton<GameUIManager>.Instance.ctrlLoading.DestroyLoadingWindow();
			}
		}
	}

	
	/// <summary>
	/// Builds a confirmation popup from the Popup01Medium resource, parented under the UI canvas
	/// with its transform reset. The OK button and the back key share one close sequence: wait
	/// until the close animation's PopupFlag turns false, then clear isConnect and destroy the
	/// popup.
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
			// First() takes only the first click, so repeated taps cannot start the close sequence
			// twice.
			okbtn.OnClickAsObservable()
				.First()
				.Subscribe(_ =>
				{
					// Removes the back-key handler registered below, since OK is closing the popup
					// instead.
					Singleton<BackButtonManager>.Instance.DeleteLastEvent();
					popobj.closeAnim.WaitBooleanEndEvent("PopupFlag", false, delegate()
					                                     {
						Singleton<GameDataManager>.Instance.isConnect = false;
						Destroy(obj);
						obj = null;
					});
					
				});
		}
		// Registers the popup with BackButtonManager so the back key closes it the same way; this
		// path does not call DeleteLastEvent itself.
		Singleton<BackButtonManager>.Instance.SetEvent(popobj, delegate()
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
	/// Creates the exchange popup from the ExchangePop prefab under the canvas and gives it a
	/// callback that receives the chosen count.
	/// </summary>
	public void InstantiateExchangePop(EventPointDataModel data, EventQuestExchangeController controller)
	{
		GameObject obj = (GameObject)Instantiate(ExchangePop, Vector3.zero, Quaternion.identity);
		RectTransform rect = obj.GetComponent<RectTransform>();
		rect.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
		rect.sizeDelta = Vector2.zero;
		rect.localPosition = Vector3.zero;
		rect.localScale = Vector3.one;

		EventQuestExchangeControllerV2 exchange_script = obj.GetComponent<EventQuestExchangeControllerV2>();
		exchange_script.SetExchangeData(data, delegate(int count)
		{
			// The coroutine runs on this row, so it stops if the row's GameObject is destroyed
			// before the request finishes.
			StartCoroutine(Receive(data, controller, count));
		});
		
	}
}
