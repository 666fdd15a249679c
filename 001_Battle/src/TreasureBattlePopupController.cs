/*
 * Runs a popup that starts a treasure battle by spending either an event item or gems, once or ten
 * times. Init sets everything up: it starts a background prefab download, fills in the counts,
 * costs and icons from GameDataManager event data, disables the item buttons the player can't
 * afford, and wires every button and the back-button handler. Each action button first checks the
 * event period and then opens a yes/no confirmation from MakeItemPopup or MakeMoneyPopup. That
 * popup's yes button sends eid, draw_type and use_type through gachaItemConnectData.Load, after
 * which EndAction changes scene or ErrorAction re-enables input. The hint button opens a web view
 * inside an info popup, tracked by InfoPopupObj, webObj and com until ClosePopup clears them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class TreasureBattlePopupController : MonoBehaviour
{
	public Button CancelBtn;
	public Button HintBtn;

	public Button ItemTreasureBattleOneBtn;
	public Button ItemTreasureBattleTenBtn;
	public Button GemTreasureBattleOneBtn;
	public Button GemTreasureBattleTenBtn;

	public Text ItemNameTitleText;
	public RawImage ItemOneRawImage;
	public RawImage ItemTenRawImage;
	public RawImage HaveItemRawImage;

	public Text HaveItemValueText;
	public Text HaveGemValueText;

	public OnEventWaitAnimator CloseAnim;

	public GameObject WebObject;
	public GameObject InfoPopup;

	public GameObject ConfirmFeverTimeItemObj;
	public GameObject ConfirmFeverTimeGemObj;

	public Text ItemOnceText;
	public Text ItemTenText;
	public Text GemOnceText;
	public Text GemTenText;

	public GameObject PoorItemOnce;
	public GameObject PoorItemTenth;

	public GameObject Parent;

	/// <summary>
	/// Set to true once a close starts, and back to false only by ErrorAction; while it is true,
	/// the action and cancel buttons ignore clicks, though the hint button does not check it.
	/// </summary>
	private bool isDown;
	/// <summary>
	/// Found by name in InitPopup and read by CreateWebViewCoroutine to compute the web view
	/// margins.
	/// </summary>
	private RectTransform WebViewAreaRect;
	private GameObject webObj;
	private GameObject InfoPopupObj;
	private WebViewManager com;
	private Button okButton;
	/// <summary>
	/// Shows a loading indicator under Parent and a small loading window, polls the asset bundle
	/// request each frame until IsDone, instantiates the loaded prefab under Parent, then removes
	/// both indicators. The using block disposes the request after the prefab is instantiated.
	/// </summary>
	private IEnumerator DownLoadPre()
	{
		var load = Parent.GetComponent<UIAssetLoadController>();
		load.MakeAssetLoadingObj(LoadingController.LOAD_UI_SIZE.L64x64, Parent.transform, null);
		Singleton<GameUIManager>.Instance.ctrlLoading.MakeSmallLoadingWindow(LoadingController.LoadType.Load);
		using (var nr = Singleton<NetworkManager>.Instance.LoadAssetBundle("/Image/Ui_bg/Object/bo0004_pre", true))
		{
			while (!nr.IsDone)
			{
				yield return 0;
			}
			var pre = (GameObject)Instantiate(nr.AssetBundle);
			pre.transform.SetParent(Parent.transform);
			Singleton<GameUIManager>.Instance.InitRectTransform(pre, Vector3.one);
			load.DestroyAssetLoadObj();
			load.DestroyAssetLoadParentObj();
			Singleton<GameUIManager>.Instance.ctrlLoading.DestroyLoadingWindow();
		}
	}
	
	/// <summary>
	/// event_id must be a key of collectEventData, and the item id it names must be in
	/// EventItemMasterData, or the indexers here throw. The download coroutine runs alongside the
	/// rest of the setup.
	/// </summary>
	public void Init(int event_id,GameDataManager.EventType event_type)
	{
		StartCoroutine(DownLoadPre());
		HaveGemValueText.text = (Singleton<UserDataController>.Instance.PurchasePaid + Singleton<UserDataController>.Instance.PurchaseFree).ToString();

		// Refreshes the gem total every frame, so purchases made while the popup is open show up
		// at once. AddTo(this) ends the subscription when this object is destroyed.
		this.UpdateAsObservable().Subscribe(_ =>
		{
			HaveGemValueText.text = (Singleton<UserDataController>.Instance.PurchasePaid + Singleton<UserDataController>.Instance.PurchaseFree).ToString();
		}).AddTo(this);

		int itemID = Singleton<GameDataManager>.Instance.eventData.collectEventData[event_id].treasure_battle_data.use_event_item_id;

		ItemNameTitleText.text = CacheManager.EventItemMasterData[itemID.ToString()].name + "で";

		// Stays 0 when the user has no entry for this event or for this item.
		long itemNum = 0;
		if (Singleton<GameDataManager>.Instance.userEventItemData.Data.ContainsKey(event_id))
		{
			if (Singleton<GameDataManager>.Instance.userEventItemData.Data[event_id].ContainsKey(itemID))
			{
				itemNum = Singleton<GameDataManager>.Instance.userEventItemData.Data[event_id][itemID].num;
			}
			else
			{
				itemNum = 0;
			}
		}


		// The "#,#" format prints nothing for zero, so zero needs its own branch. For example,
		// 12345 gives "12,345" followed by a line break.
		if (itemNum != 0)
		{
			HaveItemValueText.text = String.Format("{0:#,#}\r\n", itemNum);
		}
		else
		{
			HaveItemValueText.text = "0";
		}

		// Loads the same icon path into all three images: the one-run button, the ten-run button
		// and the owned-count icon.
		ItemOneRawImage.GetComponent<UIAssetLoadController>().Load("/Image/icon/EventItem/ei" + Singleton<GameDataManager>.Instance.eventData.collectEventData[event_id].treasure_battle_data.use_event_item_id.Complete(4) + "_tex");
		ItemTenRawImage.GetComponent<UIAssetLoadController>().Load("/Image/icon/EventItem/ei" + Singleton<GameDataManager>.Instance.eventData.collectEventData[event_id].treasure_battle_data.use_event_item_id.Complete(4) + "_tex");
		HaveItemRawImage.GetComponent<UIAssetLoadController>().Load("/Image/icon/EventItem/ei" + Singleton<GameDataManager>.Instance.eventData.collectEventData[event_id].treasure_battle_data.use_event_item_id.Complete(4) + "_tex");

		//所持数不足なら全部切る
		if (itemNum < Singleton<GameDataManager>.Instance.eventData.collectEventData[event_id].treasure_battle_data.treasure_battle_item_once)
		{
			ItemTreasureBattleOneBtn.interactable = false;
			PoorItemOnce.SetActive(true);
		}
		if (itemNum < Singleton<GameDataManager>.Instance.eventData.collectEventData[event_id].treasure_battle_data.treasure_battle_item_tenth)
		{
			ItemTreasureBattleTenBtn.interactable = false;
			PoorItemTenth.SetActive(true);
		}

		// Only the value 1 shows the marker; any other value hides it.
		if (Singleton<GameDataManager>.Instance.eventData.collectEventData[event_id].treasure_battle_data.treasure_battle_fever_purchase_confirm == 1)
		{
			ConfirmFeverTimeGemObj.SetActive(true);
		}
		else
		{
			ConfirmFeverTimeGemObj.SetActive(false);
		}//Confirm画面が表示される状態かどうか
		if (Singleton<GameDataManager>.Instance.eventData.collectEventData[event_id].treasure_battle_data.treasure_battle_fever_item_confirm == 1)
		{
			ConfirmFeverTimeItemObj.SetActive(true);
		}
		else
		{
			ConfirmFeverTimeItemObj.SetActive(false);
		}//Confirm画面が表示される状態かどうか

		ItemOnceText.text = "×" + Singleton<GameDataManager>.Instance.eventData.collectEventData[event_id].treasure_battle_data.treasure_battle_item_once;
		ItemTenText.text = "×" + Singleton<GameDataManager>.Instance.eventData.collectEventData[event_id].treasure_battle_data.treasure_battle_item_tenth;
		GemOnceText.text = "×" + Singleton<GameDataManager>.Instance.eventData.collectEventData[event_id].treasure_battle_data.treasure_battle_purchase_once;
		GemTenText.text = "×" + Singleton<GameDataManager>.Instance.eventData.collectEventData[event_id].treasure_battle_data.treasure_battle_purchase_tenth;

		// The Where filter drops taps made while two or more touches are down or while Escape is
		// held; every other button here uses the same filter.
		HintBtn.OnClickAsObservable().Where(x => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)).Subscribe(_ =>
		{
			CreateWebView(Singleton<GameDataManager>.Instance.eventData.collectEventData[event_id].treasure_battle_data.url);
		}).AddTo(this);
		//強化アイテムでの実行
		ItemTreasureBattleOneBtn.OnClickAsObservable().Where(x => !isDown && Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)).Subscribe(_ =>
		{
			// Checks the event period when the button is pressed rather than in Init, so a popup
			// left open past the period change shows the end notice instead.
			if(EventTimeManager.CheckEventExChangeTime(event_id, event_type))
			{ 
				MakeItemPopup(CacheManager.EventItemMasterData[itemID.ToString()].name, Singleton<GameDataManager>.Instance.eventData.collectEventData[event_id].treasure_battle_data.treasure_battle_item_once, 1, 1, event_id,event_type,"1");
			}
			else
			{
				MakeEventEndPopup(null);
			}
		}).AddTo(this);
		//強化アイテムでの実行 10回
		ItemTreasureBattleTenBtn.OnClickAsObservable().Where(x => !isDown && Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)).Subscribe(_ =>
		{
			if (EventTimeManager.CheckEventExChangeTime(event_id, event_type))
			{ 
				MakeItemPopup(CacheManager.EventItemMasterData[itemID.ToString()].name, Singleton<GameDataManager>.Instance.eventData.collectEventData[event_id].treasure_battle_data.treasure_battle_item_tenth, 2, 1,event_id, event_type,"10");
			}
			else
			{
				MakeEventEndPopup(null);
			}
		}).AddTo(this);
		//ジェムでの実行
		GemTreasureBattleOneBtn.OnClickAsObservable().Where(x => !isDown && Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)).Subscribe(_ =>
		{
			if (EventTimeManager.CheckEventExChangeTime(event_id, event_type))
			{
				// This affordability check reads the gem totals from GameDataManager.userData,
				// while the display above reads UserDataController. If the check fails, the shop
				// prompt opens instead of the confirmation.
				if (Singleton<GameDataManager>.Instance.userData.PurchaseFree + Singleton<GameDataManager>.Instance.userData.PurchasePaid < Singleton<GameDataManager>.Instance.eventData.collectEventData[event_id].treasure_battle_data.treasure_battle_purchase_once)
				{
					MakeNotMoneyPopup();
				}
				else
				{ 
					MakeMoneyPopup(Singleton<GameDataManager>.Instance.eventData.collectEventData[event_id].treasure_battle_data.treasure_battle_purchase_once, 1, 2, event_id, event_type,"1");
				}
			}
			else
			{
				MakeEventEndPopup(null);
			}


		}).AddTo(this);
		//ジェムでの実行 10回
		GemTreasureBattleTenBtn.OnClickAsObservable().Where(x => !isDown && Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)).Subscribe(_ =>
		{
			if (EventTimeManager.CheckEventExChangeTime(event_id, event_type))
			{
				if (Singleton<GameDataManager>.Instance.userData.PurchaseFree + Singleton<GameDataManager>.Instance.userData.PurchasePaid < Singleton<GameDataManager>.Instance.eventData.collectEventData[event_id].treasure_battle_data.treasure_battle_purchase_tenth)
				{
					MakeNotMoneyPopup();
				}
				else
				{ 
					// use_type 2 marks gem payment, and draw_type 2 marks the ten-run.
					MakeMoneyPopup(Singleton<GameDataManager>.Instance.eventData.collectEventData[event_id].treasure_battle_data.treasure_battle_purchase_tenth, 2, 2, event_id, event_type,"10");
				}
			}
			else
			{
				MakeEventEndPopup(null);

			}
		}).AddTo(this);


		CancelBtn.OnClickAsObservable().Where(x => !isDown && Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)).Subscribe(_ =>
		{
			// The back button is disabled and isDown is set before the close animation, so neither
			// a second tap nor the back key can start another action while the animation plays.
			Singleton<BackButtonManager>.Instance.SetEneble(false);
			isDown = true;
			// Removes the back-button handler registered at the end of Init before closing. The
			// back-key path below leaves that step out.
			Singleton<BackButtonManager>.Instance.DeleteLastEvent();

			// The object is destroyed and the back button re-enabled only in the animation-end
			// callback.
			CloseAnim.WaitBooleanEndEvent("PopupFlag", false, () =>
			{
				Destroy(gameObject);
				Singleton<BackButtonManager>.Instance.SetEneble(true);

			});

		}).AddTo(this);

		// The back key closes the popup the same way as CancelBtn.
		Singleton<BackButtonManager>.Instance.SetEvent(this, () =>
		{
			Singleton<BackButtonManager>.Instance.SetEneble(false);
			isDown = true;

			CloseAnim.WaitBooleanEndEvent("PopupFlag", false, () =>
			{
				Destroy(gameObject);
				Singleton<BackButtonManager>.Instance.SetEneble(true);
			});

		});
	}
	//期間が切り替わってるなら表示される
	private void MakeEventEndPopup(Action action)
	{
		var pop = Instantiate(Singleton<LobbyObject>.Instance.Popup01Mid);
		var rect = pop.GetComponent<RectTransform>();
		rect.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
		rect.localScale = Vector3.one;
		rect.localPosition = Vector3.zero;
		rect.sizeDelta = Vector2.zero;
		var popupObject = pop.GetComponent<PopupObjects>();
		popupObject.titleText.text = "確認";

		popupObject.detailText.text = "イベントが終了しました。";

		// First() lets only one tap through. TakeUntilDestroy(this) and AddTo(pop) end the
		// subscription if either this popup or the notice is destroyed.
		popupObject.positiveBtn.OnClickAsObservable().First().TakeUntilDestroy(this).Subscribe(_ =>
		{
			// LobbyButtonManager.isDown is raised while the notice closes and lowered in the
			// animation callback.
			Singleton<LobbyButtonManager>.Instance.isDown = true;
			Singleton<BackButtonManager>.Instance.DeleteLastEvent();
			Singleton<BackButtonManager>.Instance.SetEneble(false);
			popupObject.closeAnim.WaitBooleanEndEvent("PopupFlag", false, () =>
			{
				Singleton<BackButtonManager>.Instance.SetEneble(true);
				Singleton<LobbyButtonManager>.Instance.isDown = false;
				if (action != null) action();
				Destroy(pop);
			});
		}).AddTo(pop);
		Singleton<BackButtonManager>.Instance.SetEvent(this, () =>
		{
			Singleton<LobbyButtonManager>.Instance.isDown = true;
			Singleton<BackButtonManager>.Instance.SetEneble(false);
			popupObject.closeAnim.WaitBooleanEndEvent("PopupFlag", false, () =>
			{

				Singleton<BackButtonManager>.Instance.SetEneble(true);
				Singleton<LobbyButtonManager>.Instance.isDown = false;
				if (action != null) action();
				Destroy(pop);
			});

		}, SE_NAME.OK_SMALL);
	}
	
	/// <summary>
	/// use_num and num are used only in the message text. draw_type and use_type become request
	/// parameters.
	/// </summary>
	public void MakeMoneyPopup(int use_num, int draw_type, int use_type, int event_id, GameDataManager.EventType event_type,string num)
	{
		var obj = (GameObject)Instantiate(Resources.Load("Popup02Medium"));
		obj.transform.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
		Singleton<GameUIManager>.Instance.InitRectTransform(obj, Vector3.one);
		var popupObject = obj.GetComponent<PopupObjects>();
		var b = popupObject.positiveBtn;
		var c = popupObject.negativeBtn;
		popupObject.positiveText.text = "はい";
		popupObject.negativeText.text = "いいえ";
		// The event period is checked again on confirm, because time may have passed while the
		// dialog was open.
		b.OnClickAsObservable().Where(_ => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)).First().Subscribe(_ =>
		{
			if (EventTimeManager.CheckEventExChangeTime(event_id, event_type))
			{
				// The back button stays disabled after the request starts. EndAction or
				// ErrorAction re-enables it.
				Singleton<BackButtonManager>.Instance.SetEneble(false);
				Dictionary<string, string> param = new Dictionary<string, string>();
				param.Add("eid", event_id.ToString());
				param.Add("draw_type", draw_type.ToString());
				param.Add("use_type", use_type.ToString());
				// The coroutine runs on this component, so the request callbacks reach EndAction
				// or ErrorAction on this popup while the confirmation plays its close animation.
				StartCoroutine(Singleton<GameDataManager>.Instance.gachaItemConnectData.Load(param, EndAction, ErrorAction));
				popupObject.closeAnim.WaitBooleanEndEvent("PopupFlag", false, () =>
				{
					Destroy(obj);
				});
			}
			else
			{
				MakeEventEndPopup(null);
			}
		});

		// On no, the back-button handler for this dialog is removed and input is restored only
		// after the close animation ends.
		c.OnClickAsObservable().Where(_ => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)).First().Subscribe(_ =>
		{
			Singleton<BackButtonManager>.Instance.SetEneble(false);

			popupObject.closeAnim.WaitBooleanEndEvent("PopupFlag", false, () =>
			{
				Singleton<BackButtonManager>.Instance.DeleteLastEvent();
				Singleton<BackButtonManager>.Instance.SetEneble(true);
				Destroy(obj);
			});
		});

		// Registers the back key for this dialog. The second argument is an empty callback.
		Singleton<BackButtonManager>.Instance.SetEvent(this, () =>
		{
			Singleton<BackButtonManager>.Instance.SetEneble(false);
			popupObject.closeAnim.WaitBooleanEndEvent("PopupFlag", false, () =>
			{
				Singleton<BackButtonManager>.Instance.SetEneble(true);
				Destroy(obj);
			});
		}, () =>
		{

		});
		popupObject.titleText.text = "確認";
		popupObject.detailText.text = "ジェムを" + use_num.ToString() + "個使用して、\nトレジャーバトルを" + num + "回行いますか？";
	}
	/// <summary>
	/// Works the same way as MakeMoneyPopup, with the item name put into the message. The callers
	/// pass use_type 1.
	/// </summary>
	public void MakeItemPopup(string name,int use_num,int draw_type,int use_type, int event_id, GameDataManager.EventType event_type,string num)
	{
		var obj = (GameObject)Instantiate(Resources.Load("Popup02Medium"));
		obj.transform.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
		Singleton<GameUIManager>.Instance.InitRectTransform(obj, Vector3.one);
		var popupObject = obj.GetComponent<PopupObjects>();
		var b = popupObject.positiveBtn;
		var c = popupObject.negativeBtn;
		popupObject.positiveText.text = "はい";
		popupObject.negativeText.text = "いいえ";
		b.OnClickAsObservable().Where(_ => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)).First().Subscribe(_ =>
		{
			if (EventTimeManager.CheckEventExChangeTime(event_id, event_type))
			{
				Singleton<BackButtonManager>.Instance.SetEneble(false);
				Dictionary<string, string> param = new Dictionary<string, string>();
				param.Add("eid", event_id.ToString());
				param.Add("draw_type", draw_type.ToString());
				param.Add("use_type", use_type.ToString());
				StartCoroutine(Singleton<GameDataManager>.Instance.gachaItemConnectData.Load(param, EndAction, ErrorAction));
				popupObject.closeAnim.WaitBooleanEndEvent("PopupFlag", false, () =>
				{
					Destroy(obj);
				});
			}
			else
			{
				MakeEventEndPopup(null);
			}
		});

		c.OnClickAsObservable().Where(_ => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)).First().Subscribe(_ =>
		{
			Singleton<BackButtonManager>.Instance.SetEneble(false);

			popupObject.closeAnim.WaitBooleanEndEvent("PopupFlag", false, () =>
			{
				Singleton<BackButtonManager>.Instance.DeleteLastEvent();
				Singleton<BackButtonManager>.Instance.SetEneble(true);
				Destroy(obj);
			});
		});

		Singleton<BackButtonManager>.Instance.SetEvent(this, () =>
		{
			Singleton<BackButtonManager>.Instance.SetEneble(false);
			popupObject.closeAnim.WaitBooleanEndEvent("PopupFlag", false, () =>
			{
				Singleton<BackButtonManager>.Instance.SetEneble(true);
				Destroy(obj);
			});
		}, () =>
		{

		});
		popupObject.titleText.text = "確認";
		popupObject.detailText.text = name + "を" + use_num.ToString() + "個使用して、\nトレジャーバトルを" + num + "回行いますか？";
	}

	/// <summary>
	/// Called when the battle request succeeds: the scene change is requested first, and then this
	/// popup plays its close animation and is destroyed.
	/// </summary>
	private void EndAction()
	{

		Singleton<GameSceneManager>.Instance.ChangeScene(SCENE_NAME.GachaItem);
		CloseAnim.WaitBooleanEndEvent("PopupFlag", false, () =>
		{
			Destroy(gameObject);
			Singleton<BackButtonManager>.Instance.SetEneble(true);

		});
	}
	/// <summary>
	/// Called when the battle request fails. It clears isDown and re-enables the back button, so
	/// the player can try again.
	/// </summary>
	private void ErrorAction()
	{
		isDown = false;
		Singleton<BackButtonManager>.Instance.SetEneble(true);

	}
	private void CreateWebView(string url)
	{
		// Starts the coroutine by its method name.
		StartCoroutine("CreateWebViewCoroutine", url);
	}

	/// <summary>
	/// Opens the info popup and its web view. The InfoPopupObj guard stops repeated hint taps from
	/// opening a second copy.
	/// </summary>
	private IEnumerator CreateWebViewCoroutine(string url)
	{
		// InfoPopupが生成済みなら終了
		if (InfoPopupObj != null)
		{
			yield break;
		}
		// インフォPOPUP表示SE
		Singleton<CriSoundManager>.Instance.PlaySystemSE(CriSoundModel.SystemSE.Info);
		// 情報ポップアップ画面の生成
		InfoPopupObj = Instantiate(InfoPopup) as GameObject;
		InfoPopupObj.transform.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
		Singleton<GameUIManager>.Instance.InitRectTransform(InfoPopupObj, Vector3.one);
		InfoPopupObj.transform.localPosition = Vector3.zero;

		// Removes any UserPolicyManager component from the new popup copy before use.
		var userPolicyManager = InfoPopupObj.GetComponent<UserPolicyManager>();
		if (userPolicyManager != null)
			{
				Destroy(userPolicyManager);
				userPolicyManager = null;
			}

		// テキスト等の初期化
		StartCoroutine(InitPopup(InfoPopupObj));

		// WEBObjectの生成
		webObj = Instantiate(WebObject) as GameObject;
		webObj.transform.position = Vector3.zero;
		com = webObj.GetComponent<WebViewManager>();

		// Gives the popup object a WebViewDestroyReflesh holding references to the web view
		// manager and its object.
		WebViewDestroyReflesh dr = InfoPopupObj.AddComponent<WebViewDestroyReflesh>();
		dr.manager = webObj.GetComponent<WebViewManager>();
		dr.WebObj = webObj;
		var isEnd = false;
		// The top and bottom margins come from the area's height and y position, and the left and
		// right margins from its width and x position. This coroutine then waits each frame until
		// GetInfoHTML calls back.
		StartCoroutine(GetInfoHTML(
			Singleton<NetworkManager>.Instance.GetWebviewUrl(
				url, true),
			Singleton<GameUIManager>.Instance.GetHeightSize(true, WebViewAreaRect.sizeDelta.y, WebViewAreaRect.localPosition.y),
			Singleton<GameUIManager>.Instance.GetHeightSize(false, WebViewAreaRect.sizeDelta.y, WebViewAreaRect.localPosition.y),
			Singleton<GameUIManager>.Instance.GetWidthSize(true, WebViewAreaRect.sizeDelta.x, WebViewAreaRect.localPosition.x),
			Singleton<GameUIManager>.Instance.GetWidthSize(false, WebViewAreaRect.sizeDelta.x, WebViewAreaRect.localPosition.x), () =>
			{
				isEnd = true;

			}));
		while (!isEnd)
		{
			yield return 0;
		}
	}

	/// <summary>
	/// Matches children by exact name, including inactive ones; if several share a name, the last
	/// one found wins.
	/// </summary>
	private IEnumerator InitPopup(GameObject obj)
	{
		// 子オブジェクトの取得
		var children = obj.GetComponentsInChildren<Transform>(true);
		foreach (var child in children)
		{
			if (child.name == "CloseBtn")
			{
				okButton = child.GetComponent<Button>();
			}
			else if (child.name == "WebViewArea")
			{
				WebViewAreaRect = child.GetComponent<RectTransform>();
			}
		}

		// The back button is disabled for one second after the popup opens, and only then are the
		// close button and back key wired.
		Singleton<BackButtonManager>.Instance.SetEneble(false);
		yield return new WaitForSeconds(1f);
		Singleton<BackButtonManager>.Instance.SetEneble(true);

		// A close-button tap removes the last back-button handler before closing; the back key
		// calls ClosePopup directly.
		okButton.OnClickAsObservable().First().Subscribe(_ =>
		{				

			Singleton<BackButtonManager>.Instance.DeleteLastEvent();
			ClosePopup();

		}).AddTo(InfoPopupObj);

		Singleton<BackButtonManager>.Instance.SetEvent(this, ClosePopup);
		
	}

	/// <summary>
	/// ポップアップを閉じる
	/// </summary>
	private void ClosePopup()
	{
		// 未表示なら終了
		if (InfoPopupObj == null || com == null || webObj == null)
		{
			return;
		}
		// Reflesh is called on the manager before its object is destroyed.
		com.Reflesh();
		com = null;
		Destroy(webObj);
		webObj = null;

		
		Destroy(InfoPopupObj);
		// Clearing InfoPopupObj lets the next hint tap create the popup again.
		InfoPopupObj = null;
	}

	/// <summary>
	/// 情報HTMLの取得
	/// </summary>
	public IEnumerator GetInfoHTML(string url, int top, int bot, int left, int right, Action endAction)
	{
		// Waits 0.3 seconds before loading the page into the web view, then one more frame before
		// signalling the caller.
		yield return new WaitForSeconds(0.3f);
		com.WebSet(url, top, bot, left, right);
		yield return 0;
		endAction();
	}
	
	/// <summary>
	/// Opens a yes/no prompt shown when there are too few gems. Yes opens the shop UI after the
	/// prompt's close animation, and no only closes the prompt.
	/// </summary>
	public void MakeNotMoneyPopup()
	{
		var obj = (GameObject)Instantiate(Resources.Load("Popup02Medium"));
		obj.transform.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
		Singleton<GameUIManager>.Instance.InitRectTransform(obj, Vector3.one);
		var popupObject = obj.GetComponent<PopupObjects>();
		var b = popupObject.positiveBtn;
		var c = popupObject.negativeBtn;
		popupObject.positiveText.text = "はい";
		popupObject.negativeText.text = "いいえ";
		b.OnClickAsObservable().Where(_ => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)).First().Subscribe(_ =>
		{
			Singleton<BackButtonManager>.Instance.SetEneble(false);

			popupObject.closeAnim.WaitBooleanEndEvent("PopupFlag", false, () =>
			{
				Singleton<BackButtonManager>.Instance.DeleteLastEvent();
				Singleton<BackButtonManager>.Instance.SetEneble(true);
				Destroy(obj);
				// The shop is created only after this prompt has been destroyed, so the two never
				// show together.
				Singleton<GameUIManager>.Instance.ctrlShop.MakeShopUI(() =>
				{
				}, null);
			});
		});

		c.OnClickAsObservable().Where(_ => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)).First().Subscribe(_ =>
		{
			Singleton<BackButtonManager>.Instance.SetEneble(false);

			popupObject.closeAnim.WaitBooleanEndEvent("PopupFlag", false, () =>
			{
				Singleton<BackButtonManager>.Instance.DeleteLastEvent();
				Singleton<BackButtonManager>.Instance.SetEneble(true);
				Destroy(obj);
			});
		});

		// The back key closes the prompt without opening the shop.
		Singleton<BackButtonManager>.Instance.SetEvent(this, () =>
		{
			Singleton<BackButtonManager>.Instance.SetEneble(false);
			popupObject.closeAnim.WaitBooleanEndEvent("PopupFlag", false, () =>
			{
				Singleton<BackButtonManager>.Instance.SetEneble(true);
				Destroy(obj);
			});
		}, () =>
		{

		});
		popupObject.titleText.text = "ジェム不足";
		popupObject.detailText.text = "ジェムが足りません。\nジェムを購入しますか？";
	}
}
