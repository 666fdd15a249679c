/*
 * Runs a battle tower event screen. Set swaps the lobby UI camera for a new tower camera, locks
 * the back button and starts SetCoroutine, which builds the quest list sorted by descending id,
 * chooses the first scroll focus and wires the back and capture buttons. The capture button opens
 * a popup with a web view: InitPopup finds its parts, and GetInfoHTML loads the page. BackScene
 * undoes the camera and header changes and destroys this object; IsEnd blocks capture clicks once
 * leaving has begun.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UniRx;
using UnityEngine.UI;

namespace BattleTower
{

	public class BattleTowerManager : MonoBehaviour
	{
		public GameObject ScrollView;
		public GameObject TowerPreParent;
		public GameObject BGPreParent;
		public GameObject CameraObj;
		public Canvas CanvsObj;
		public GameObject MainObj;
		private List<EventMultiQuestDataModel> dummyList = new List<EventMultiQuestDataModel>();

		public Button OfficialCaptureBtn;
		public GameObject InfoPopup;
		public GameObject WebObject;
		public bool IsEnd = false;
		public ScrollController scroll_ctrl;
		private RectTransform WebViewAreaRect;
		private GameObject webObj;
		private GameObject InfoPopupObj;
		private WebViewManager com;
		private UnityEngine.UI.Button okButton;
		public TowerScrollLimited limited;


		void Awake()
		{
			// Hides the content until Set fills it.
			MainObj.SetActive (false);
		}

		/// <summary>
		/// event_id must be a key of collectEventData and of the master cache used in SetCoroutine.
		/// </summary>
		public void Set(int event_id)
		{
			scroll_ctrl.Init(event_id);
			// ヘッダー設定.
			Singleton<GameSceneManager>.Instance.SetHeaderName(Singleton<GameDataManager>.Instance.eventData.collectEventData[event_id].name);
			MainObj.SetActive (true);
			// UIカメラ無効化.
			Singleton<LobbyObject>.Instance.UICamera.enabled = false;
			// タワーカメラ設定.
			Singleton<LobbyObject>.Instance.TowerCameraObj = Instantiate (CameraObj) as GameObject;
			CanvsObj.worldCamera = Singleton<LobbyObject>.Instance.TowerCameraObj.GetComponent<Camera>();
			// 戻るボタン無効化.
			Singleton<BackButtonManager>.Instance.SetEneble(false);
			// コルーチン開始.
			StartCoroutine(SetCoroutine(event_id));
		}

		/// <summary>
		/// Clears the lobby's tower references, waits one frame, then resolves each tower quest id
		/// through the master cache, keyed by the event id string and then the quest id string.
		/// </summary>
		private IEnumerator SetCoroutine(int event_id)
		{
			Singleton<LobbyObject>.Instance.BattleTowerBackGround = null;
			Singleton<LobbyObject>.Instance.BattleTowerPrefab = null;
			List<EventMultiQuestDataModel> SortList = new List<EventMultiQuestDataModel> ();

			yield return 0;
				for(int i =0; i<Singleton<GameDataManager>.Instance.eventData.collectEventData [event_id].TowerData.Count; i++)
				{
					SortList.Add (CacheManager.EventMultiQuestMasterData [event_id.ToString ()] [Singleton<GameDataManager>.Instance.eventData.collectEventData [event_id].TowerData[i].ToString ()]);
				}

			// sort2 orders by descending id, so ids 3, 1, 2 become 3, 2, 1.
			SortList.Sort (sort2);
			dummyList.Clear ();
			for (int i = 0; i < SortList.Count; i++)
			{
				dummyList.Add (SortList [i]);
			}
			// dummyList must be filled first, because GetFirstFocusScrollValue reads it.
			limited.SetCreate (dummyList, GetFirstFocusScrollValue());
			// 戻るボタン設定.
			Singleton<BackButtonManager>.Instance.SetEvent(this, () => { StartCoroutine(BackScene()); }, null);
			//Sarch Button
			OfficialCaptureBtn.OnClickAsObservable().
			Where(_ =>  Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape) && IsEnd == false).
			Subscribe(_ => {
				// Only reached when there are fewer than two touches, Escape is not held and IsEnd
				// is false.
				Singleton<CriSoundManager>.Instance.PlaySystemSE("TapSoundSE", CriSoundModel.buttonNameDic[SE_NAME.OK_SMALL]);
				CreateWebView (Singleton<GameDataManager>.Instance.eventData.collectEventData[event_id].tower_url);
			}).AddTo(this);
			// 戻るボタン有効化.
			Singleton<BackButtonManager>.Instance.SetEneble(true);
		}
		/// <summary>
		/// Locks the back button and plays the fade-out, then waits 0.5 seconds before restoring
		/// the header, UI camera and lobby state.
		/// </summary>
		IEnumerator BackScene()
		{
			IsEnd = true;
			dummyList.Clear ();
			// 戻るボタン無効化.
			Singleton<BackButtonManager>.Instance.SetEneble(false);
			// 表示を消す.
			Singleton<GameSceneManager>.Instance.PlayIOAnim(false);
			yield return new WaitForSeconds (0.5f);
			// ヘッダー設定.
			Singleton<GameSceneManager>.Instance.ChangeHeaderName(HEADER_NAME.MultiLobby);
			Singleton<LobbyObject>.Instance.BattleTowerPrefab = null;
			// UIカメラ有効化.
			Singleton<LobbyObject>.Instance.UICamera.enabled = true;
			// タワーカメラ削除.
			if (Singleton<LobbyObject>.Instance.TowerCameraObj != null)
			{
				Destroy(Singleton<LobbyObject>.Instance.TowerCameraObj);
			}
			// Unity destroys the object at the end of the frame, and nothing below yields, so the
			// remaining lines still run.
			Destroy(gameObject);
			// 表示.
			Singleton<GameSceneManager>.Instance.PlayIOAnim(true);
			// 戻るボタン有効化.
			Singleton<BackButtonManager>.Instance.SetEneble(true);
			// The fairy speech is refreshed only while PipiDeath is false.
			if(!Singleton<LobbyManager>.Instance.PipiDeath)
			{
				Singleton<LobbyObject>.Instance.baseObject.GetComponent<LobbyMultiBaseObject> ().SetFairytext (Singleton<LobbyManager>.Instance.pipiSpeechController.GetSpeech ());
			}

		}

		/// <summary>
		/// Same descending id order as sort2, but for key/value pairs, comparing their values.
		/// </summary>
		private int sort(KeyValuePair<string, EventMultiQuestDataModel> key1, KeyValuePair<string, EventMultiQuestDataModel> key2)
		{
			// 比較メソッド.
			if (key1.Value.id == key2.Value.id)
			{
				return 0;
			}
			// IDが大きい順.
			return key2.Value.id - key1.Value.id;
		}

		/// <summary>
		/// Returns key2.id - key1.id. For ids 5 and 9 this gives 4, so 9 sorts before 5; equal ids
		/// give 0.
		/// </summary>
		private int sort2(EventMultiQuestDataModel key1, EventMultiQuestDataModel key2)
		{
			// 比較メソッド.
			if (key1.id == key2.id)
			{
				return 0;
			}
			// IDが大きい順.
			return key2.id - key1.id;
		}

		/// <summary>
		/// Walks ChildList and returns the last item of the leading run whose IsOpen is true.
		/// Returns null when the list is empty or the first item is closed.
		/// </summary>
		private GameObject GetFirstFocus()
		{
			GameObject FirstFocusObj = null;
			for (int i = 0; i < ScrollView.GetComponent<ScrollController> ().ChildList.Count; i++) 
			{
				if (ScrollView.GetComponent<ScrollController> ().ChildList [i].GetComponent<BattleTowerQuestListObjectController> ().IsOpen == true) 
				{
					FirstFocusObj = ScrollView.GetComponent<ScrollController> ().ChildList [i];
				} else {
					break;
				}
			}
			return FirstFocusObj;
		}
		/// <summary>
		/// Returns the index of the first quest that has no unlock quest (unlock_quest_id 0) or
		/// whose unlock quest has a user status of 1 or more; otherwise returns 0. Example: for
		/// [30, 20, 10], if 30 needs a quest with no user record and 20 needs one with status 1,
		/// the result is 1.
		/// </summary>
		private int GetFirstFocusScrollValue()
		{
			int value = 0;
			for (int i = 0; i < dummyList.Count; i++) 
			{
				if(CacheManager.EventMultiQuestMasterData [dummyList[i].event_id.ToString ()] [dummyList [i].id.ToString ()].unlock_quest_id == 0)
				{
					value = i;
					break;
				}
				else if(Singleton<GameDataManager>.Instance.userEventMultiQuestData.Data.ContainsKey(CacheManager.EventMultiQuestMasterData [dummyList[i].event_id.ToString ()] [dummyList [i].id.ToString ()].unlock_quest_id.ToString ()))
				{
					if(Singleton<GameDataManager>.Instance.userEventMultiQuestData.Data[CacheManager.EventMultiQuestMasterData [dummyList[i].event_id.ToString ()] [dummyList [i].id.ToString ()].unlock_quest_id.ToString ()].status>=1)
					{
						value = i;
						break;
					}
				}
			}
			return value;
		}

		public void CreateWebView(string url)
		{
			// Started by name, so the method name must stay CreateWebViewCoroutine.
			StartCoroutine ("CreateWebViewCoroutine", url);
		}
		public IEnumerator CreateWebViewCoroutine(string url)
		{
			// Allows only one popup at a time; ClosePopup clears this reference.
			if (InfoPopupObj != null)
			{// 比較.
				yield break;
			}
			Singleton<CriSoundManager>.Instance.PlaySystemSE(CriSoundModel.SystemSE.Info);
			// ポップアップ作成.
			InfoPopupObj = Instantiate(InfoPopup) as GameObject;
			InfoPopupObj.transform.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
			Singleton<GameUIManager>.Instance.InitRectTransform(InfoPopupObj, Vector3.one);
			InfoPopupObj.transform.localPosition = Vector3.zero;
			// Removes any UserPolicyManager the popup prefab carries.
			var userPolicyManager = InfoPopupObj.GetComponent<UserPolicyManager>();
			if (userPolicyManager != null)
			{
				Destroy(userPolicyManager);
				userPolicyManager = null;
			}
			// InitPopup runs at once up to its first yield, so it sets WebViewAreaRect before the
			// size calls below use it.
			StartCoroutine(InitPopup(InfoPopupObj));

			webObj = Instantiate (WebObject)as GameObject;
			webObj.transform.position = Vector3.zero;
			com = webObj.GetComponent<WebViewManager>();
			// Gives the popup references to the web view manager and object.
			var dr=InfoPopupObj.AddComponent<WebViewDestroyReflesh>();
			dr.manager = webObj.GetComponent<WebViewManager> ();
			dr.WebObj = webObj;

			// A local flag that the end callback sets; the field of the same name is not touched.
			bool IsEnd = false;

			StartCoroutine (GetInfoHTML (Singleton<NetworkManager>.Instance.GetWebviewUrl(url, true), 
				Singleton<GameUIManager>.Instance.GetHeightSize(true,WebViewAreaRect.sizeDelta.y,WebViewAreaRect.localPosition.y),
				Singleton<GameUIManager>.Instance.GetHeightSize(false,WebViewAreaRect.sizeDelta.y,WebViewAreaRect.localPosition.y),
				Singleton<GameUIManager>.Instance.GetWidthSize(true,WebViewAreaRect.sizeDelta.x,WebViewAreaRect.localPosition.x),
				Singleton<GameUIManager>.Instance.GetWidthSize(false,WebViewAreaRect.sizeDelta.x,WebViewAreaRect.localPosition.x),
				
				() => {
					IsEnd = true;
				}));

			// This coroutine ends only after GetInfoHTML has called the callback.
			while (!IsEnd)
			{
				yield return 0;
			}
		}
		// ポップアップの初期化.
		private IEnumerator InitPopup(GameObject obj)
		{
			Transform[] children = obj.GetComponentsInChildren<Transform>(true);
			foreach (var child in children)
			{
				// ボタン取得.
				if (child.name == "CloseBtn")
				{
					okButton = child.GetComponent<Button>();
				}else if(child.name == "WebViewArea")
				{
					WebViewAreaRect = child.GetComponent<RectTransform> ();
				}
			}
			// 戻るボタン無効化.
			Singleton<BackButtonManager>.Instance.SetEneble(false);

			//1秒後にボタンアクティブにしとこう
			yield return new WaitForSeconds (1.0f);
			// The back button is re-enabled after one second, and only then are the close handlers
			// attached.
			Singleton<BackButtonManager>.Instance.SetEneble

			(true);

			// 決定ボタンにイベント設定.
			okButton.OnClickAsObservable().First().Subscribe(_ =>
				{
					// First() limits this to one click, and AddTo ties the subscription to the
					// popup's lifetime. The handler removes the back-button event registered
					// below, then closes the popup.
					Singleton<BackButtonManager>.Instance.DeleteLastEvent();
					ClosePopup();
				}).AddTo(InfoPopupObj);

			Singleton<BackButtonManager>.Instance.SetEvent(this, () => { ClosePopup(); }, null);
		}
		/// <summary>
		/// ポップアップ閉じる.
		/// </summary>
		private void ClosePopup(){
			// Does nothing unless the popup, the manager and the web object all exist. It calls
			// Reflesh before destroying the web object and then the popup.
			if (InfoPopupObj == null)
			{// 比較.
				return;
			}
			if (com == null) {
				return;
			}
			if (webObj == null) {
				return;
			}
			com.Reflesh();
			com = null;
			Destroy(webObj);
			webObj = null;

			Destroy(InfoPopupObj);
			InfoPopupObj = null;
		}

		/// <summary>
		/// Waits 0.3 seconds, passes the page URL and the four margins to the manager, waits one
		/// frame, then signals completion.
		/// </summary>
		public IEnumerator GetInfoHTML(string url, int top, int bot, int left, int right, Action endAction)
		{
			yield return new WaitForSeconds (0.3f);
			com.WebSet(url,top,bot,left,right);
			yield return 0;
			endAction.Invoke();
		}
	}
}
