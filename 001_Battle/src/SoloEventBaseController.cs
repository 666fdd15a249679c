/*
 * Sets up one solo-event entry in an event list. Init takes an event id and type. For SoloEvent
 * and any type not named in its switch, it shows or hides the mission and ranking buttons from
 * master data, loads the banner and logo, derives a clear status from the user's multi-quest
 * records and registers the entry's timer UI with EventTimeManager. A per-frame subscription then
 * keeps the ended look, the exchange timer and the mission badge up to date. The how-to-play
 * button runs CreateWebView, CreateWebViewCoroutine, InitPopup and GetInfoHTML in that order to
 * open a web-view popup, and ClosePopup tears it down.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using DG.Tweening;
using UnityEngine.Events;
using UnityEngine.UI;
using UniRx;
using UniRx.Triggers;
using Solo;

/**
 * @file SoloEventBaseController.cs
 * @brief ソロイベント共通制御
 **/
public class SoloEventBaseController : MonoBehaviour {
	public int id;

	public Button ThisBtn; //押されたボタンちゃんねる->イベント単品を表示
	public LimitingDistanceClick HowToPlayClick; //イベント詳細ボタン
	public LimitingDistanceClick MissionClick; //ミッションボタン
	public LimitingDistanceClick RankingClick; //マルチランキングボタン
	public LimitingDistanceClick ThisClick;
	public GameObject LimitTimeCover;
	public GameObject MissionBalloon;
	public GameObject InfoPopup;
	public GameObject WebObject;
	public GameObject RewardReceiveBtn;
	public GameObject NewIcon;
	public GameObject LimitCover;
	public GameObject EndEventLabelObj;
	public GameObject RemainTimeObj;
	public GameObject EventRankingPopup;
	public Image BannerImage;
	public Image LogoImage;
	public Text RemainTimeText;	//残り時間のテキスト
	public Text DateText;
	public Text MissionBalloonNumText;
	public Text RemainExChangeTimeText;
	public Text ExChangeDateText;
	private RectTransform WebViewAreaRect;
	private GameObject webObj;
	private GameObject InfoPopupObj;
	private WebViewManager com;
	private Button okButton;
	private bool remainSet;

	/*ソロイベント単品の初期化を行う*/
	/// <param name="eventID">Event I.</param>
	/// <param name="eventType">Event type.</param>
	public void Init(int eventID, GameDataManager.EventType eventType){
		// For the six listed event types Init only hides this button and wires the three button
		// streams, whose handlers then do nothing but play the tap sound.
		RewardReceiveBtn.SetActive (false);

		id = eventID;

		switch (eventType) {
		case GameDataManager.EventType.Normal:
		case GameDataManager.EventType.CollectionChange:
		case GameDataManager.EventType.CollectionAchievement:
		case GameDataManager.EventType.Challenge:
		case GameDataManager.EventType.SmallRaid:
		case GameDataManager.EventType.Raid:
			break;
		case GameDataManager.EventType.SoloEvent:
		default:
			if (CacheManager.EventMasterData [id.ToString ()].event_mission_flag == 0) {
				MissionClick.gameObject.SetActive (false);
			} else {
				MissionClick.gameObject.SetActive (true);
			}
			// Any ranking_flag of 1 or more shows the ranking button; 0 or below hides it.
			if(Singleton<GameDataManager>.Instance.eventData.collectSoloEventData[eventID].ranking_flag >= 1){
				RankingClick.gameObject.SetActive (true);
			}else{
				RankingClick.gameObject.SetActive (false);
			}

			// Each Image gets its own copy of its material, so later material changes on this
			// entry do not reach other users of the shared material.
			BannerImage.material = new Material (BannerImage.material);
			LogoImage.material = new Material (LogoImage.material);
			//アセットロード＆サイズ調整
			BannerImage.GetComponent<UIAssetLoadController> ().Load ("/Image/Banner/be" + eventID.Complete (4) + "_mini_tex", false, true);
			LogoImage.GetComponent<UIAssetLoadController> ().Load ("/Image/Banner/be" + eventID.Complete (4) + "_logo2_tex", false, true);

			//クリアしているかどうかの確認
			//クリアしていたら完了判定
			ClearStatus clearStatus = ClearStatus.COMPLETE;
			// Holds the previous quest's user status, starting at -1 so a missing first record
			// counts as NEW. Trace with records of status 3, then 1, then none: 3 leaves COMPLETE,
			// 1 turns it into CLEAR, and the missing third gives NEW because the previous status
			// is 1, not 0. Only NEW is read later, to show NewIcon.
			int eventReceiveStatus = -1;
			foreach (KeyValuePair<string, EventMultiQuestDataModel> item in  CacheManager.EventMultiQuestMasterData[eventID.ToString()]) {
				if (Singleton<GameDataManager>.Instance.userEventMultiQuestData.GetData (item.Value.id) == null) {
					if (eventReceiveStatus == 0) {
						clearStatus = ClearStatus.NONE;
					} else {
						clearStatus = ClearStatus.NEW;
					}
					break;
				} else {
					// The first record with status NEW downgrades COMPLETE to CLEAR. Any record
					// with status NONE downgrades to NONE, and once NONE is reached it stays
					// there.
					if (clearStatus == ClearStatus.COMPLETE && Singleton<GameDataManager>.Instance.userEventMultiQuestData.GetData (item.Value.id).status == (int)ClearStatus.NEW) {
						clearStatus = ClearStatus.CLEAR;
					} else {
						if (clearStatus != ClearStatus.NONE) {
							if (Singleton<GameDataManager>.Instance.userEventMultiQuestData.GetData (item.Value.id).status == (int)ClearStatus.NONE) {
								clearStatus = ClearStatus.NONE;
							}
						}
					}
					eventReceiveStatus = Singleton<GameDataManager>.Instance.userEventMultiQuestData.GetData (item.Value.id).status;
				}
			}


			EventTimeManager.SetTimeEventList (eventID, eventType, this.gameObject, RemainTimeText, DateText, LimitCover, ThisBtn, LimitTimeCover);
			// While the event runs, ThisClick is handed to the story button control. After it
			// ends, remainSet is set so the per-frame step does not register the exchange timer a
			// second time.
			if (EventTimeManager.CheckEventTime (eventID, eventType)) {
				
				Singleton<Solo.SoloData>.Instance.ctrlButton.CtrlStoryButton (ThisClick, id, this);

				if (clearStatus == ClearStatus.NEW) {
					NewIcon.SetActive (true);
				}
			} else {
				remainSet = true;
				EventTimeManager.SetTimeExChangeEventList (eventID, eventType, LimitCover, RemainExChangeTimeText, ExChangeDateText, LimitTimeCover, LimitCover, ThisBtn);

				// Filters out taps made with two or more fingers or while Escape is held. First
				// followed by Repeat re-subscribes after every accepted tap, so each tap opens the
				// end popup.
				ThisClick.OnClick.AsObservable ()
					.Where (x => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape))
					.First ()
					.Repeat ()
					.Subscribe (_ => {
						Singleton<SoloInstance>.Instance.MakeEventEndPopup (null);
				});
			}
			// Ended look: the banner is greyed, and the logo is fully transparent when it has no
			// sprite so an empty Image shows nothing. If LimitTimeCover is active, the limit cover
			// and end label are hidden; otherwise ThisClick is disabled and the end label is
			// shown.
			if (LimitCover.GetActive ()) {
				//イベント終了中のステータス
				ThisBtn.GetComponent<Image> ().color = new Color32 (128, 128, 128, 255);
				if (LogoImage.sprite != null) {
					LogoImage.color = new Color32 (200, 200, 200, 255);
				} else {
					LogoImage.color = new Color32 (200, 200, 200, 0);
				}
				if (LimitTimeCover.GetActive ()) {
					LimitCover.SetActive (false);
					EndEventLabelObj.SetActive (false);
				} else {
					ThisClick.Interactible = false;
					EndEventLabelObj.SetActive (true);
				}
				RemainTimeObj.SetActive (false);
				HowToPlayClick.Interactible = false;
			}

			// Runs every frame until this component is destroyed, so an event that ends while the
			// list is open switches to the ended look without rebuilding the entry.
			this.UpdateAsObservable ().Subscribe (_ => {
				if (!EventTimeManager.CheckEventTime (eventID, eventType)) {
					HowToPlayClick.Interactible = false;
					NewIcon.SetActive (false);
				}

				if (LimitCover.GetActive ()) {
					// remainSet limits SetTimeExChangeEventList to at most one call per entry,
					// whether it comes from Init or from here.
					if (!remainSet) {
						remainSet = true;
						EventTimeManager.SetTimeExChangeEventList (eventID, eventType, LimitCover, RemainExChangeTimeText, ExChangeDateText, LimitTimeCover, LimitCover, ThisBtn);
	
					}
					//イベント終了中のステータス
					ThisBtn.GetComponent<Image> ().color = new Color32 (128, 128, 128, 255);
					if (LogoImage.sprite != null) {
						LogoImage.color = new Color32 (200, 200, 200, 255);
					} else {
						LogoImage.color = new Color32 (200, 200, 200, 0);
					}
					if (LimitTimeCover.GetActive ()) {
						LimitCover.SetActive (false);
						EndEventLabelObj.SetActive (false);
					} else {
						ThisClick.Interactible = false;
						EndEventLabelObj.SetActive (true);
					}
					RemainTimeObj.SetActive (false);
					HowToPlayClick.Interactible = false;
				}

				if (LimitTimeCover.GetActive ()) {
					RemainTimeObj.SetActive (false);
				}

				int balloonNum = Singleton<GameDataManager>.Instance.missionData.GetEventMissionBalloonNum (0, eventID);
				// The mission badge shows the count only when it is above zero.
				if (balloonNum > 0) {
					MissionBalloon.SetActive (true);
					MissionBalloonNumText.text = balloonNum.ToString ();
				} else {
					MissionBalloon.SetActive (false);
				}
			}).AddTo (this);
			break;
		}
		// This subscription is made for every event type, but only the SoloEvent/default branch
		// opens the web view, using that event's url.
		HowToPlayClick.OnClick.AsObservable ()
			.Where (x => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape))
			.First ()
			.Repeat ()
			.Subscribe (_ => {
				Singleton<CriSoundManager>.Instance.PlaySystemSE ("TapSoundSE", CriSoundModel.buttonNameDic[SE_NAME.OK_SMALL]);
				switch (eventType) {
				case GameDataManager.EventType.Normal:
				case GameDataManager.EventType.CollectionChange:
				case GameDataManager.EventType.CollectionAchievement:
				case GameDataManager.EventType.Challenge:
				case GameDataManager.EventType.SmallRaid:
				case GameDataManager.EventType.Raid:
					break;
				case GameDataManager.EventType.SoloEvent:
				default:
					CreateWebView (Singleton<GameDataManager>.Instance.eventData.collectSoloEventData [eventID].url);
					break;
				}
			});

		// Unlike the how-to-play stream this one has no First/Repeat, and AddTo ties it to this
		// component. Each tap creates a new mission popup under the UI canvas.
		MissionClick.OnClick.AsObservable()
			.Where (x => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape))
			.Subscribe (_ => {
				Singleton<CriSoundManager>.Instance.PlaySystemSE ("TapSoundSE", CriSoundModel.buttonNameDic[SE_NAME.OK_SMALL]);
				switch (eventType) {
				case GameDataManager.EventType.Normal:
				case GameDataManager.EventType.CollectionChange:
				case GameDataManager.EventType.CollectionAchievement:
				case GameDataManager.EventType.Challenge:
				case GameDataManager.EventType.SmallRaid:
				case GameDataManager.EventType.Raid:
					break;
				case GameDataManager.EventType.SoloEvent:
				default:
					GameObject popup = GameObject.Instantiate (Singleton<SoloObject>.Instance.EventMissionPre) as GameObject;
					RectTransform rect1 = popup.GetComponent<RectTransform> ();
					rect1.SetParent (Singleton<GameUIManager>.Instance.Canvas.transform);
					Singleton<GameUIManager>.Instance.InitRectTransform (popup, Vector3.one);
					popup.GetComponent<EventMissionUIController> ().Init (0, eventID);
					break;
				}
			}).AddTo (this);

		// The ranking popup gets the event id plus its ranking_flag and multi_flag from the solo
		// event data.
		RankingClick.OnClick.AsObservable()
			.Where (x => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape))
			.Subscribe (_ => {
				Singleton<CriSoundManager>.Instance.PlaySystemSE ("TapSoundSE", CriSoundModel.buttonNameDic[SE_NAME.OK_SMALL]);
				switch (eventType) {
				case GameDataManager.EventType.Normal:
				case GameDataManager.EventType.CollectionChange:
				case GameDataManager.EventType.CollectionAchievement:
				case GameDataManager.EventType.Challenge:
				case GameDataManager.EventType.SmallRaid:
				case GameDataManager.EventType.Raid:
					break;
				case GameDataManager.EventType.SoloEvent:
				default:
					//　ランキングポップアップ表示

					GameObject popup = GameObject.Instantiate (EventRankingPopup) as GameObject;

					popup.transform.SetParent (Singleton<GameUIManager>.Instance.Canvas.transform);

					Singleton<GameUIManager>.Instance.InitRectTransform (popup, Vector3.one);

					RankingListController con = popup.GetComponent<RankingListController> ();

					con.Init (new RankingListController.Data (eventID,
						Singleton<GameDataManager>.Instance.eventData.collectSoloEventData[eventID].ranking_flag,
						Singleton<GameDataManager>.Instance.eventData.collectSoloEventData [eventID].multi_flag));

					break;
				}
			}).AddTo (this);
	}

	/// <summary>
	/// WEBViewを呼び出す
	/// </summary>
	public void CreateWebView(string url){
		// Starts the coroutine by its name with the url as the single argument.
		StartCoroutine ("CreateWebViewCoroutine", url);
	}

	/// <summary>
	/// WEBViewを呼び出す(GameObjectコルーチン呼び出し用)
	/// </summary>
	public IEnumerator CreateWebViewCoroutine(string url){
		// While a popup from this entry is open, further requests are ignored; ClosePopup clears
		// InfoPopupObj and allows the next one.
		if (InfoPopupObj != null) {
			yield break;
		}

		Singleton<CriSoundManager>.Instance.PlaySystemSE (CriSoundModel.SystemSE.Info);

		//WEBViewポップアップを呼び出す
		InfoPopupObj = GameObject.Instantiate (InfoPopup) as GameObject;
		//親セット
		InfoPopupObj.transform.SetParent (Singleton<GameUIManager>.Instance.Canvas.transform);
		//サイズセット
		Singleton<GameUIManager>.Instance.InitRectTransform (InfoPopupObj, Vector3.one);
		//中心に設定
		InfoPopupObj.transform.localPosition = Vector3.zero;

		// ポリシーのボタン制御は外すため、スクリプトを削除
		UserPolicyManager policyManager = InfoPopupObj.GetComponent<UserPolicyManager> ();

		if (policyManager != null) {
			Destroy (policyManager);
			policyManager = null;
		}

		//初期化処理
		StartCoroutine(InitPopup (InfoPopupObj));
			
		//WEBViewオブジェクト生成
		webObj = GameObject.Instantiate (WebObject)as GameObject;
		// The web object's Transform is placed at the world origin, while the popup is centered on
		// the canvas.
		webObj.transform.position = Vector3.zero;
		com = webObj.GetComponent<WebViewManager> ();
		//リフレッシュスクリプトセット
		WebViewDestroyReflesh dr = InfoPopupObj.AddComponent<WebViewDestroyReflesh> ();
		dr.manager = webObj.GetComponent<WebViewManager> ();
		dr.WebObj = webObj;

		// The size arguments below read WebViewAreaRect, which is already set because
		// StartCoroutine runs InitPopup right away up to its first yield, past the child search.
		bool isEnd = false;
		//urlセット
		StartCoroutine (GetInfoHTML (Singleton<NetworkManager>.Instance.GetWebviewUrl (url,true),
			Singleton<GameUIManager>.Instance.GetHeightSize (true, WebViewAreaRect.sizeDelta.y, WebViewAreaRect.localPosition.y),
			Singleton<GameUIManager>.Instance.GetHeightSize (false, WebViewAreaRect.sizeDelta.y, WebViewAreaRect.localPosition.y),
			Singleton<GameUIManager>.Instance.GetWidthSize (true, WebViewAreaRect.sizeDelta.x, WebViewAreaRect.localPosition.x),
			Singleton<GameUIManager>.Instance.GetWidthSize (false, WebViewAreaRect.sizeDelta.x, WebViewAreaRect.localPosition.x),
			() => {isEnd = true;}));
	
		//isEndがtrueになるまで無限ループ(同期待ち用)
		while(!isEnd){
			//完了待ちの間に一フレーム休ませる
			yield return 0;
		}
	}

	//初期化処理のコルーチン
	IEnumerator InitPopup(GameObject obj){
		//クリックイベント付与する子オブジェクトひろい
		Transform[] children = obj.GetComponentsInChildren<Transform> (true);
		// Children are matched by exact name. If several share a name, the last one found wins.
		foreach (Transform child in children) {
			if (child.name == "CloseBtn") {
				okButton = child.GetComponent<Button> ();
			} else if (child.name == "WebViewArea") {
				WebViewAreaRect = child.GetComponent<RectTransform> ();
			}
		}

		//戻るボタンの制御
		Singleton<BackButtonManager> .Instance.SetEneble (false);
		// The back button is disabled for one second after the popup opens, and the close button
		// is only wired after that.
		yield return new WaitForSeconds (1f);
		Singleton<BackButtonManager> .Instance.SetEneble (true);

		//OKボタンでポップアップ削除
		okButton.OnClickAsObservable ().First ().Subscribe(_ => {
			Singleton<BackButtonManager>.Instance.DeleteLastEvent();
			ClosePopup();
		}).AddTo (InfoPopupObj);

		//戻るボタンによるウィンドウ閉じ、遷移等の実装.
		Singleton<BackButtonManager>.Instance.SetEvent(this, ClosePopup);
	}

	//ポップアップ削除時の処理
	void ClosePopup(){
		// Returns at once if any part is already gone, so closing twice, for example by button and
		// then by back key, does nothing.
		if (InfoPopupObj == null || com == null || webObj == null) {
			return;
		}
		//WEBViewのリフレッシュ
		com.Reflesh ();
		com = null;
		Destroy (webObj);
		webObj = null;

		//ポップアップ削除
		Destroy (InfoPopupObj);
		InfoPopupObj = null;
	}

	/// <summary>
	/// Waits 0.3 seconds, sends the URL and the four edge sizes from GameUIManager to the web view,
	/// waits one frame, then runs endAction.
	/// </summary>
	public IEnumerator GetInfoHTML(string url, int top,int bot,int left,int right,System.Action endAction)
	{
		//webViewオブジェクト後に、再生成され、生成完了失敗する事象を防ぐ遅延
		yield return new WaitForSeconds (0.3f);

		//文字列表示
		com.WebSet (url,top,bot,left,right);
		//一フレーム待ち
		yield return 0;

		//終了処理
		endAction ();
	}

	/// <summary>
	/// The integer values match the status numbers on the user's multi-quest records, which the
	/// clear check compares through casts.
	/// </summary>
	private enum ClearStatus : int {
		NONE = 0,
		NEW = 1,
		CLEAR = 2,
		COMPLETE = 3,
	}
}
