/*
 * Runs the limit-break screen for one unit. The start button opens a confirm popup that states how
 * many items will be used. OK sends the break-limit request and then plays BreakLimitEffect, and
 * cancel closes the popup after its animation. Back button handling goes through
 * BackButtonManager: NegativeAction is registered when the popup is built and removed on OK.
 * UpdateBreakLimitInfo refreshes the button state and texts in a fixed order.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections;
using System.Collections.Generic;
using UniRx;

namespace UnitDetail{
	/// <summary>
	/// 限界表示ポップアップを開くコントローラー
	/// </summary>
	public class BreakLimitController : MonoBehaviour {
		/// <summary>
		/// ユーザーユニット内データ
		/// </summary>
		public UserUnitData userUnit;

		public Button BreakLimitStartButton;
		public Button BreakLimitCancelButton;

		public Text LimitValueText;
		public Text LimitMaxValueText;
		public Text NeedItemNumText;
		public Text HaveItemNumText;
		public Text BeforeLevelText;
		public Text AfterLevelText;


		public GameObject BreakLimitPrefab;

		public GameObject PopupObject { private set; get; }
		private UnitDetailManager UDM;
		/// <summary>
		/// Items needed per break; stays -1 until set, which keeps the start button disabled.
		/// </summary>
		private int breakLimitItemNum = -1;

		void Awake(){
			UDM = gameObject.GetComponent<UnitDetailManager>();
		}

		void Start(){
			BreakLimitStartButton.OnClickAsObservable().Subscribe (_ => 
				PushBreakLimitStartButtonProcess()
			);
			BreakLimitCancelButton.OnClickAsObservable().Subscribe (_ => 
				Singleton<BackButtonManager>.Instance.PushBackButton()
			);
		}

		void Update(){
		}

		private void PushBreakLimitStartButtonProcess(){
			// At the maximum break count the popup reports 0 items.
			string neednum = userUnit.limit_over_num >= UDM.GetBreakLimitMaxNum() ? "0" : breakLimitItemNum.ToString();
			string text = "オラクルを" + neednum + "個を消費し\n限界突破しますか？";
		
			if(PopupObject == null){
				// Cancel presses the back button, which runs the NegativeAction registered here.
				Singleton<BackButtonManager>.Instance.SetEvent(this,NegativeAction);
				PopupObject = UnitDetailPopupController.CreateOkCancelPopup(
					"限界突破",
					text,
					PositiveAction,
					Singleton<BackButtonManager>.Instance.PushBackButton,
					false
				);

			} else {
				// When the popup already exists, the animator flag is set again to show it, and
				// back handling is blocked meanwhile.
				if(PopupObject.GetActive()){
					Singleton<BackButtonManager>.Instance.SetEneble(false);
					PopupObject.GetComponent<PopupObjects>().closeAnim.gameObject.GetComponent<Animator>().SetBool("PopupFlag",true);
				}
			}
		}

		/// <summary>
		/// ポップアップのOKボタンのイベント
		/// </summary>
		private void PositiveAction(){
			BreakLimitTransmission();
			// Drops the NegativeAction entry so a later back press doesn't close a popup that is
			// already handled.
			Singleton<BackButtonManager>.Instance.DeleteLastEvent();
		}

		/// <summary>
		/// ポップアップのNoボタンのイベント
		/// </summary>
		private void NegativeAction(){
			// Input and back handling stay off until the close animation ends, so no tap lands on
			// a popup that is closing.
			EventSystem es = EventSystem.current;
			es.enabled = false;
			Singleton<BackButtonManager>.Instance.SetEneble(false);
			PopupObject.GetComponent<PopupObjects>().closeAnim.WaitBooleanEndEvent("PopupFlag",false, () => {	
				es.enabled = true;
				Singleton<BackButtonManager>.Instance.SetEneble(true);
				if(PopupObject != null){	Destroy (PopupObject);	}
			});
		}

		public void ChangeButtonState(){
			// Disabled when no item count is set, when the user holds fewer items than needed (for
			// example 2 held of 3), or when the unit is at its maximum break count.
			if (breakLimitItemNum <= 0 || Singleton<UserDataController>.Instance.BreakLimitItem < breakLimitItemNum || userUnit.limit_over_num >= UDM.GetBreakLimitMaxNum()) {
				BreakLimitStartButton.interactable = false;
			} else {
				BreakLimitStartButton.interactable = true;
				NeedItemNumText.text = breakLimitItemNum.ToString();
			}
		}

		/// <summary>
		/// 限界表示ヘッダー名取得
		/// </summary>
		public void PushBackButtonProcess(){
			// Expects a header name to have been pushed when this screen opened.
			SingletonMonoBehaviour<HeaderController>.Instance.sceneNameText.text = UDM.headerNameHistory.Pop();
			UDM.BreakLimitMainObject.SetActive(false);
		}
		
		public void CheckNeedItemNum(){
		}

		private void BreakLimitTransmission(){
			StartCoroutine(BreakLimitTransmissionCoroutine());
		}
		private IEnumerator BreakLimitTransmissionCoroutine(){
			// The id is read before the request so the reload targets this unit.
			long user_unit_id = userUnit.id;
			string Url = GetBreakLimitURL();
			Singleton<GameUIManager>.Instance.ctrlLoading.MakeSmallLoadingWindow(LoadingController.LoadType.Connect);

			using (NetworkManager.NetworkResponse response = Singleton<NetworkManager>.Instance.Download (Url, CreatePostData (), isUseSessionId: true, isMakeSessionIdOnEmpty: true)) {
				while (!response.IsDone)
					yield return 0;

				// Reloaded whether or not the request succeeded, and the effect below is also
				// played in both cases.
				UDM.SetUserUnitData(Singleton<GameDataManager>.Instance.userUnitData.GetData(user_unit_id));
			}


			Singleton<GameUIManager>.Instance.ctrlLoading.DestroyLoadingWindow();

			GameObject obj = (GameObject)Instantiate (BreakLimitPrefab, Vector3.zero, Quaternion.identity);
			RectTransform rect = obj.GetComponent<RectTransform>();
			rect.SetParent(Singleton<GameUIManager>.Instance.Canvas.gameObject.transform);
			rect.sizeDelta = Vector2.zero;
			rect.localPosition = Vector3.zero;
			rect.localScale = Vector3.one;

			BreakLimitEffect effect = obj.GetComponent<BreakLimitEffect>();
			// The effect receives the unit's max_lv as its final level and counts up to it from
			// five below.
			effect.Init(userUnit.unitDM.id,userUnit.max_lv);
		}

		/// <summary>
		/// 演出後に実行される
		/// 変更後のデータに書き換える
		/// </summary>
		public void Result(){
			// Expected after the effect ends; it clears the popup and redraws with the new data.
			UnitDetailPopupController.DestroyOnlyOkPopup();
			UpdateBreakLimitInfo();
		}

		private string GetBreakLimitURL(){
			string Url = Singleton<NetworkManager>.Instance.GetUrl(
				Singleton<GameDataManager>.Instance.GetServerProgramPath() + "api/unit/break_limit"
				);
			return Url;
		}
		private Dictionary<string, string> CreatePostData(){
			return new Dictionary<string, string> {
				{"user_unit_id", userUnit.id.ToString()},
			};
		}
		/// <summary>
		/// テキストなどの描画データ更新
		/// </summary>
		private void UpdateDrawData(){
			// Each text is optional and is skipped when not assigned.
			if(userUnit == null) return;
			if(LimitValueText != null){
				LimitValueText.text = userUnit.limit_over_num.ToString();
			}
			if(LimitMaxValueText != null){
				LimitMaxValueText.text = UDM.GetBreakLimitMaxNum().ToString();
			}
			if(NeedItemNumText != null){
				NeedItemNumText.text = " " + (userUnit.limit_over_num >= UDM.GetBreakLimitMaxNum() ? "0" : breakLimitItemNum.ToString());
			}
			if(HaveItemNumText != null){
				HaveItemNumText.text = " " + Singleton<UserDataController>.Instance.BreakLimitItem.ToString();
			}
			if(BeforeLevelText != null){
				BeforeLevelText.text = userUnit.max_lv.ToString();
			}
			// Below the cap the next level is five higher, so max_lv 60 shows 65; at the cap it
			// shows 60.
			int lvAfter = userUnit.limit_over_num < UDM.GetBreakLimitMaxNum() ? userUnit.max_lv + 5 : userUnit.max_lv;
			if(AfterLevelText != null){
				AfterLevelText.text = lvAfter.ToString();
			}
		}
		public void UpdateBreakLimitInfo(){
			// Destroys any confirm popup first, then updates the item count, button state and
			// texts, and finally the shared detail view.
			if(PopupObject != null){
				Destroy(PopupObject);
			}
			CheckNeedItemNum();
			ChangeButtonState();
			UpdateDrawData();
			UDM.ViewUpdate();
		}
	}

} // namespace UnitDetail{
