/*
 * Shows one popup with an ability's name, description and unlock level, and closes it back to the
 * main unit detail view. The popup is built on first use and reused after that, so its OK
 * subscription is made once. Closing it also hides the ability screen on UnitDetailManager and
 * resets its state.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UniRx;

namespace UnitDetail{
public class AbilityDetailController : MonoBehaviourCustom {

		/// <summary>
	/// ユーザーユニット内データ
	/// </summary>
	public UserUnitData userUnit;

	public GameObject AbiltiyDetailPrefab;
	public GameObject PopupObject { private set; get; }
	private UnitDetailManager UDM;
	
	private AbilityPopup popup;

	void Awake() {
		UDM = gameObject.GetComponent<UnitDetailManager>();
	}
	


	/// <summary>
	/// 詳細表示ウィンドウ
	/// </summary>
	public void CreateAbilityDetailWindow(int abilityId,int abilityIndex) {
		if(PopupObject == null){
			PopupObject = (GameObject)GameObject.Instantiate (AbiltiyDetailPrefab);
			// Placed under the header's parent so it is drawn in the same UI tree as the header.
			PopupObject.transform.SetParent(SingletonMonoBehaviour<HeaderController>.Instance.gameObject.transform.parent);
			RectTransform rt = PopupObject.GetComponent<RectTransform>();
			rt.transform.localPosition = Vector3.zero;
			rt.transform.localScale = Vector3.one;
			// A zero sizeDelta makes the rect match its anchors.
			rt.sizeDelta = Vector2.zero;
			popup = PopupObject.GetComponent<AbilityPopup>();
			popup.positiveBtn.OnClickAsObservable().Subscribe (_ => 
				PushBackButtonProcess()
			);
		} else {
			if(!PopupObject.GetActive()){
				PopupObject.SetActive(true);
			}
		}

		// A negative id leaves the texts from the previous ability in place.
		if(abilityId >= 0){
			popup.titleText.text = CacheManager.AbilityMasterData[abilityId.ToString()].name;
			popup.detailText.text = CacheManager.AbilityMasterData[abilityId.ToString()].comment;
			
			UnitUnlockDataModel unlockModel = userUnit.GetAbilityUnlock(abilityIndex);
			
			// With no unlock entry for this slot, the level and state texts keep their previous
			// values.
			if(unlockModel != null){
				popup.LimitLvText.text = unlockModel.lv.ToString();
				// Unlocked when the unit level has reached the unlock level; unlock 20 with unit
				// level 25 shows the unlocked text.
				popup.LimitStateText.text = (unlockModel.lv <= userUnit.level) ? "解放済み" : "未開放";
			}
		}

	}

	/// <summary>
	/// Needs the popup to exist, because PopupObject is used without a null check.
	/// </summary>
	public void PushBackButtonProcess(){
		PopupObject.SetActive(false);
		Singleton<BackButtonManager>.Instance.SetEneble(true);

		//アビリーティ詳細画面閉じる
		UDM.AbilityMainObject.SetActive(false);
		UDM.state = DetailState.DetailMain;
	}

}

} // namespace UnitDetail{
