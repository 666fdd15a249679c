/*
 * Drives the guild search-condition popup. Init loads the request controller's SearchData from
 * per-login PlayerPrefs, whose keys are the login id followed by a field suffix, and Set paints
 * the labels and base colors from those values. Button subscriptions open sub-screens whose
 * callbacks write the chosen id back into that shared SearchData and repaint its label. The search
 * button saves the four conditions and hands the same SearchData to the controller's GetSearchData
 * coroutine. Reset, reached only through a confirmation popup, clears the data, the UI and the
 * stored prefs.
 */
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using System;

namespace Guild
{
	public class GuildSearchPopupController : MonoBehaviour {

		public Button CancelBtn;
		public Button GuildPolicyBtn;
		public Button ActiveTimeBtn;
		public Button RequestSettingBtn;
		public Button ResetBtn;
		public InputField_Fix input;
		public Button GuildSearchBtn;
		public Text PolicyText;
		public Text ActiveText;
		public Text ApproveText;
		/// <summary>
		/// Prefab instantiated afresh on each tap of its button, like the two below, one per search
		/// condition.
		/// </summary>
		public GameObject GuildPolicy;
		public GameObject GuildActive;
		public GameObject GuildRequestSetting;
		/// <summary>
		/// Overwritten by Init with the controller passed in, so it only refers to the right
		/// controller after Init has run.
		/// </summary>
		public GuildRequestPopupController ctrlPopup;
		public Image GuildPolicyBaseImage;
		public Image ActiveTimeBaseImage;
		public Image RequestSettingBaseImage;

		//ギルド検索条件設定
		public void Init(GuildRequestPopupController requestCtrl)
		{
			// A new SearchData replaces whatever the controller held, so the conditions always
			// start from the saved prefs and not from an earlier popup.
			requestCtrl.search_data = new SearchData();

			// Each field falls back when its key is absent: an empty name, and -1 for the three
			// numeric conditions, which this class treats as 指定なし (not specified). A login id with
			// nothing saved yet gets name "" and -1 for policy, active_time and approve.
			if (PlayerPrefs.HasKey(Singleton<GameDataManager>.Instance.GetLoginId().ToString() + "UnionSearchName")) {
				requestCtrl.search_data.name = PlayerPrefs.GetString(Singleton<GameDataManager>.Instance.GetLoginId().ToString() + "UnionSearchName");
			} else {
				requestCtrl.search_data.name = string.Empty;
			}
			if (PlayerPrefs.HasKey(Singleton<GameDataManager>.Instance.GetLoginId().ToString() + "UnionSearchPolicy")) {
				requestCtrl.search_data.policy = PlayerPrefs.GetInt(Singleton<GameDataManager>.Instance.GetLoginId().ToString() + "UnionSearchPolicy");
			} else {
				requestCtrl.search_data.policy = -1;;
			}
			if (PlayerPrefs.HasKey(Singleton<GameDataManager>.Instance.GetLoginId().ToString() + "UnionSearchActiveTime")) {
				requestCtrl.search_data.active_time = PlayerPrefs.GetInt(Singleton<GameDataManager>.Instance.GetLoginId().ToString() + "UnionSearchActiveTime");
			} else {
				requestCtrl.search_data.active_time = -1;;
			}
			if (PlayerPrefs.HasKey(Singleton<GameDataManager>.Instance.GetLoginId().ToString() + "UnionSearchApprove")) {
				requestCtrl.search_data.approve = PlayerPrefs.GetInt(Singleton<GameDataManager>.Instance.GetLoginId().ToString() + "UnionSearchApprove");
			} else {
				requestCtrl.search_data.approve = -1;;
			}

			ctrlPopup = requestCtrl;
			// Set must run after search_data is filled, because its specified branches index
			// master data with search_data values.
			Set (requestCtrl);

			//入力した検索キーワードを保持する
			input.onValueChange.AsObservable().Subscribe(x => {
				requestCtrl.search_data.name = x.ToString();
			}).AddTo(this);

			//ボタンイベント設定
			GuildPolicyBtn.OnClickAsObservable().Where(_ => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)).Subscribe(_ => 
				{
					//方針の条件設定画面を呼び出す
					GameObject policy_screen = Instantiate(GuildPolicy) as GameObject;
					policy_screen.transform.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
					Singleton<GameUIManager>.Instance.InitRectTransform(policy_screen, Vector3.one);
					// The current policy id is passed in, and the callback stores the picked id
					// first; the else branch then reads it back from search_data and looks it up
					// as a string key, so id 3 reads entry "3". Any id other than -1 is expected
					// to exist in GuildPolicyMasterData.
					policy_screen.GetComponent<GuildSearchPolicySettingController>().Init(requestCtrl.search_data.policy, (int id) => {
						requestCtrl.search_data.policy = id;
						// -1 restores the grey-blue base (110, 114, 154) and the 指定なし label, the
						// same pair Set and Reset use for an unset condition.
						if (id == -1) {
							PolicyText.text = "指定なし";
							Color32 color32 = new Color32();
							color32.r = 110;
							color32.g = 114;
							color32.b = 154;
							color32.a = 255;
							GuildPolicyBaseImage.color = color32;
						} else {
							Color32 color32 = new Color32();
							// Master rows supply r, g and b, which are cast to byte; alpha is
							// always forced to 255.
							color32.r = (byte)CacheManager.GuildPolicyMasterData[requestCtrl.search_data.policy.ToString()].r;
							color32.g = (byte)CacheManager.GuildPolicyMasterData[requestCtrl.search_data.policy.ToString()].g;
							color32.b = (byte)CacheManager.GuildPolicyMasterData[requestCtrl.search_data.policy.ToString()].b;
							color32.a = 255;
							GuildPolicyBaseImage.color = color32;
							PolicyText.text = CacheManager.GuildPolicyMasterData[requestCtrl.search_data.policy.ToString()].name;
						}
					});
				}).AddTo(this);

			// Taps are ignored while two or more touches are down or Escape is held, the same
			// filter every button in this class uses.
			ActiveTimeBtn.OnClickAsObservable().Where(_ => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)).Subscribe(_ => 
				{
					//行動時間の条件設定画面を呼び出す
					GameObject time_screen = Instantiate(GuildActive) as GameObject;
					time_screen.transform.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
					Singleton<GameUIManager>.Instance.InitRectTransform(time_screen, Vector3.one);
					// Same pattern as policy, with active_time looked up in
					// GuildActivityMasterData.
					time_screen.GetComponent<GuildSearchActiveTimeSettingController>().Init(requestCtrl.search_data.active_time, (int id) => {
						requestCtrl.search_data.active_time = id;
						if (id == -1) {
							ActiveText.text = "指定なし";
							Color32 color32 = new Color32();
							color32.r = 110;
							color32.g = 114;
							color32.b = 154;
							color32.a = 255;
							ActiveTimeBaseImage.color = color32;
						} else {
							Color32 color32 = new Color32();
							color32.r = (byte)CacheManager.GuildActivityMasterData[requestCtrl.search_data.active_time.ToString()].r;
							color32.g = (byte)CacheManager.GuildActivityMasterData[requestCtrl.search_data.active_time.ToString()].g;
							color32.b = (byte)CacheManager.GuildActivityMasterData[requestCtrl.search_data.active_time.ToString()].b;
							color32.a = 255;
							ActiveTimeBaseImage.color = color32;
							ActiveText.text = CacheManager.GuildActivityMasterData[requestCtrl.search_data.active_time.ToString()].name;
						}
					});
				}).AddTo(this);

			RequestSettingBtn.OnClickAsObservable().Where(_ => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)).Subscribe(_ => 
				{
					//参加設定の条件設定画面を呼び出す
					GameObject request_screen = Instantiate(GuildRequestSetting) as GameObject;
					request_screen.transform.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
					Singleton<GameUIManager>.Instance.InitRectTransform(request_screen, Vector3.one);
					// Approval has no master table: 0 shows green with 自動加入 (auto-join), 1 shows
					// amber with 承認制 (approval required), and any other id, including -1, shows
					// 指定なし.
					request_screen.GetComponent<GuildSearchApprovalSettingController>().Init(requestCtrl.search_data.approve, (int id) => {
						requestCtrl.search_data.approve = id;
						if (id == 0) {
							Color32 color32 = new Color32();
							color32.r = 0;
							color32.g = 193;
							color32.b = 73;
							color32.a = 255;
							RequestSettingBaseImage.color = color32;
							ApproveText.text = "自動加入";
						} else if(id == 1) {
							Color32 color32 = new Color32();
							color32.r = 236;
							color32.g = 171;
							color32.b = 0;
							color32.a = 255;
							RequestSettingBaseImage.color = color32;
							ApproveText.text = "承認制";
						} else {
							Color32 color32 = new Color32();
							color32.r = 110;
							color32.g = 114;
							color32.b = 154;
							color32.a = 255;
							RequestSettingBaseImage.color = color32;
							ApproveText.text = "指定なし";
						}

					});
				}).AddTo(this);

			GuildSearchBtn.OnClickAsObservable().Where(_ => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)).Subscribe(_ => 
				{
					//ギルド検索をする
					PlayerPrefs.SetString(Singleton<GameDataManager>.Instance.GetLoginId().ToString() + "UnionSearchName", requestCtrl.search_data.name);
					// Conditions reach PlayerPrefs only here and in Reset, so choices made in the
					// sub-screens are not saved if the popup is closed without searching.
					PlayerPrefs.SetInt(Singleton<GameDataManager>.Instance.GetLoginId().ToString() + "UnionSearchPolicy", requestCtrl.search_data.policy);
					PlayerPrefs.SetInt(Singleton<GameDataManager>.Instance.GetLoginId().ToString() + "UnionSearchActiveTime", requestCtrl.search_data.active_time);
					PlayerPrefs.SetInt(Singleton<GameDataManager>.Instance.GetLoginId().ToString() + "UnionSearchApprove", requestCtrl.search_data.approve);
					// The controller's list type is set to Search before the fetch starts.
					ctrlPopup.NowListType = GuildRequestListType.Search;
					// The coroutine runs on this component, so Unity stops it if this popup is
					// destroyed before it finishes.
					StartCoroutine(ctrlPopup.GetSearchData(requestCtrl.search_data, this.gameObject));
				}).AddTo(this);

			//条件リセットの確認ポップアップを出す
			ResetBtn.OnClickAsObservable().Where(_ => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)).Subscribe(_ => 
				{
				   // The conditions are not cleared here; Reset only runs from the confirmation
				   // popup's positive button.
				   MakeResetPopup();
				}).AddTo(this);
			
			//クローズする
			CancelBtn.OnClickAsObservable().Where(_ => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)).Subscribe(_ => 
				{
					// Back handling is disabled around teardown, and DeleteLastEvent removes the
					// latest registered back event before the popup is destroyed. The handler
					// registered below destroys the popup without calling DeleteLastEvent.
					BackButtonManager.Instance.SetEneble(false);
					BackButtonManager.Instance.DeleteLastEvent();
					// Destroying the GameObject also disposes every subscription added with
					// AddTo(this).
					Destroy(this.gameObject);
					BackButtonManager.Instance.SetEneble(true);
				}).AddTo(this);

			//戻るボタンをクローズ
			BackButtonManager.Instance.SetEvent(this, () => {
				BackButtonManager.Instance.SetEneble(false);
				Destroy(this.gameObject);
				BackButtonManager.Instance.SetEneble(true);
			}, null);
		}

		//表示切替
		private void Set(GuildRequestPopupController requestCtrl)
		{
			//方針
			if (!PlayerPrefs.HasKey(Singleton<GameDataManager>.Instance.GetLoginId().ToString() + "UnionSearchPolicy") || (PlayerPrefs.HasKey(Singleton<GameDataManager>.Instance.GetLoginId().ToString() + "UnionSearchPolicy") && PlayerPrefs.GetInt(Singleton<GameDataManager>.Instance.GetLoginId().ToString() + "UnionSearchPolicy") == -1)) {
				// The condition reduces to "key absent or stored value is -1". Otherwise
				// search_data.policy, loaded from that same key in Init, indexes the master data.
				PolicyText.text = "指定なし";
				Color32 color32 = new Color32();
				color32.r = 110;
				color32.g = 114;
				color32.b = 154;
				color32.a = 255;
				GuildPolicyBaseImage.color = color32;
			}
			else {
				Color32 color32 = new Color32();
				color32.r = (byte)CacheManager.GuildPolicyMasterData[requestCtrl.search_data.policy.ToString()].r;
				color32.g = (byte)CacheManager.GuildPolicyMasterData[requestCtrl.search_data.policy.ToString()].g;
				color32.b = (byte)CacheManager.GuildPolicyMasterData[requestCtrl.search_data.policy.ToString()].b;
				color32.a = 255;
				GuildPolicyBaseImage.color = color32;
				PolicyText.text = CacheManager.GuildPolicyMasterData[requestCtrl.search_data.policy.ToString()].name;
			}

			//行動時間
			if (!PlayerPrefs.HasKey(Singleton<GameDataManager>.Instance.GetLoginId().ToString() + "UnionSearchActiveTime") || (PlayerPrefs.HasKey(Singleton<GameDataManager>.Instance.GetLoginId().ToString() + "UnionSearchActiveTime") && PlayerPrefs.GetInt(Singleton<GameDataManager>.Instance.GetLoginId().ToString() + "UnionSearchActiveTime") == -1)) {
				// Same check for active time; its specified branch uses the value Init loaded into
				// search_data.active_time.
				ActiveText.text = "指定なし";
				Color32 color32 = new Color32();
				color32.r = 110;
				color32.g = 114;
				color32.b = 154;
				color32.a = 255;
				ActiveTimeBaseImage.color = color32;
			}
			else {
				Color32 color32 = new Color32();
				color32.r = (byte)CacheManager.GuildActivityMasterData[requestCtrl.search_data.active_time.ToString()].r;
				color32.g = (byte)CacheManager.GuildActivityMasterData[requestCtrl.search_data.active_time.ToString()].g;
				color32.b = (byte)CacheManager.GuildActivityMasterData[requestCtrl.search_data.active_time.ToString()].b;
				color32.a = 255;
				ActiveTimeBaseImage.color = color32;
				ActiveText.text = CacheManager.GuildActivityMasterData[requestCtrl.search_data.active_time.ToString()].name;
			}

			//参加設定
			if (PlayerPrefs.HasKey(Singleton<GameDataManager>.Instance.GetLoginId().ToString() + "UnionSearchApprove") && PlayerPrefs.GetInt(Singleton<GameDataManager>.Instance.GetLoginId().ToString() + "UnionSearchApprove") == 0) {
				// Only stored values 0 and 1 get a color of their own; an absent key or any other
				// value shows 指定なし.
				Color32 color32 = new Color32();
				color32.r = 0;
				color32.g = 193;
				color32.b = 73;
				color32.a = 255;
				RequestSettingBaseImage.color = color32;
				ApproveText.text = "自動加入";
			} else if(PlayerPrefs.HasKey(Singleton<GameDataManager>.Instance.GetLoginId().ToString() + "UnionSearchApprove") && PlayerPrefs.GetInt(Singleton<GameDataManager>.Instance.GetLoginId().ToString() + "UnionSearchApprove") == 1) {
				Color32 color32 = new Color32();
				color32.r = 236;
				color32.g = 171;
				color32.b = 0;
				color32.a = 255;
				RequestSettingBaseImage.color = color32;
				ApproveText.text = "承認制";
			} else {
				Color32 color32 = new Color32();
				color32.r = 110;
				color32.g = 114;
				color32.b = 154;
				color32.a = 255;
				RequestSettingBaseImage.color = color32;
				ApproveText.text = "指定なし";
			}

			//キーワード
			if (PlayerPrefs.HasKey(Singleton<GameDataManager>.Instance.GetLoginId().ToString() + "UnionSearchName")) {
				// Restores the saved keyword into the field; Init has already put the same string
				// into search_data.name.
				input.text = PlayerPrefs.GetString(Singleton<GameDataManager>.Instance.GetLoginId().ToString() + "UnionSearchName");
			} else {
				input.text = string.Empty;
			}
		}

		//ギルドの条件をリセットする
		private void Reset()
		{
			// ctrlPopup is the same controller Init's handlers reach through requestCtrl, so
			// giving it a new SearchData means later sub-screen callbacks and searches act on the
			// cleared values.
			ctrlPopup.search_data = new SearchData();
			ctrlPopup.search_data.name = string.Empty;
			ctrlPopup.search_data.policy = -1;
			ctrlPopup.search_data.active_time = -1;
			ctrlPopup.search_data.approve = -1;

			input.text = string.Empty;

			// One neutral color is shared by all three base images.
			Color32 color32 = new Color32();
			color32.r = 110;
			color32.g = 114;
			color32.b = 154;
			color32.a = 255;
			GuildPolicyBaseImage.color = color32;
			ActiveTimeBaseImage.color = color32;
			RequestSettingBaseImage.color = color32;

			PolicyText.text = "指定なし";
			ActiveText.text = "指定なし";
			ApproveText.text = "指定なし";

			// Unlike sub-screen choices, a reset is saved at once, so the cleared conditions
			// remain even if the popup is closed without searching.
			PlayerPrefs.SetString(Singleton<GameDataManager>.Instance.GetLoginId().ToString() + "UnionSearchName", ctrlPopup.search_data.name);
			PlayerPrefs.SetInt(Singleton<GameDataManager>.Instance.GetLoginId().ToString() + "UnionSearchPolicy", ctrlPopup.search_data.policy);
			PlayerPrefs.SetInt(Singleton<GameDataManager>.Instance.GetLoginId().ToString() + "UnionSearchActiveTime", ctrlPopup.search_data.active_time);
			PlayerPrefs.SetInt(Singleton<GameDataManager>.Instance.GetLoginId().ToString() + "UnionSearchApprove", ctrlPopup.search_data.approve);
		}

		//条件リセットポップアップ
		private void MakeResetPopup()
		{	
			// A generic medium popup prefab is loaded from Resources, placed on the shared canvas
			// and filled with a reset confirmation message.
			GameObject pop = Instantiate(Resources.Load("Popup02Medium")) as GameObject;
			pop.transform.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
			Singleton<GameUIManager>.Instance.InitRectTransform(pop, Vector3.one);
			PopupObjects com = pop.GetComponent<PopupObjects>();
			com.titleText.text = "確認";
			com.detailText.text = "検索条件をリセットしますか？";

			// These subscriptions are tied to the search popup, not to the confirmation, so they
			// are disposed only when the search popup is destroyed.
			com.positiveBtn.OnClickAsObservable().Where(_ => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)).Subscribe(_ => 
				{
					// Both buttons disable back handling and remove the back event registered at
					// the end of this method. They destroy the confirmation only after its close
					// animation reports PopupFlag false, then enable back handling again.
					BackButtonManager.Instance.SetEneble(false);
					BackButtonManager.Instance.DeleteLastEvent();
					// Reset runs before the close animation ends, so the labels behind the
					// confirmation are already cleared when it closes.
					Reset();
					com.closeAnim.WaitBooleanEndEvent("PopupFlag", false, ()=>{					
						Destroy(pop);
						BackButtonManager.Instance.SetEneble(true);
					});
				}).AddTo(this);

			com.negativeBtn.OnClickAsObservable().Where(_ => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)).Subscribe(_ => 
				{
					BackButtonManager.Instance.SetEneble(false);
					BackButtonManager.Instance.DeleteLastEvent();
					com.closeAnim.WaitBooleanEndEvent("PopupFlag", false, ()=>{					
						Destroy(pop);
						BackButtonManager.Instance.SetEneble(true);
					});
				}).AddTo(this);

			//戻るボタンをクローズ
			BackButtonManager.Instance.SetEvent(this, () => {
				// The back key closes the confirmation the same way the negative button does, but
				// without calling DeleteLastEvent.
				BackButtonManager.Instance.SetEneble(false);
				com.closeAnim.WaitBooleanEndEvent("PopupFlag", false, ()=>{					
					Destroy(pop);
					BackButtonManager.Instance.SetEneble(true);
				});
			}, null);
		}
	}
}
