/*
 * Shows a popup for a gift that is already released and closes it on OK. Setup fills the icon and
 * texts from the gift master data for the gift's board type and index, then wires the OK button.
 * Closing turns off the event system, plays the close animation, waits 0.3 s and destroys the
 * popup before swiping and input come back on.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UniRx;

public class ReleasePopupController : MonoBehaviourCustom {
	public GameObject icon;

	public Button okButton;

	public Text JobGiftNameText;

	public Text needJpText;

	public Text effectText;

	public Animator anim;

	public void Setup(CraftJobData data){
		SetIcon(data);
		SetText(data);
		CtrlButton();
	}

	private void SetIcon(CraftJobData data){
		icon.GetComponent<Image>().enabled = false;
		// The Image on the current icon object is turned off first, and the object GetIconPrefab
		// returns replaces the icon field.
		icon = SingletonMonoBehaviour<JobcraftObject>.Instance.GetIconPrefab(data, data.status, icon, 100);
	}

	private void SetText(CraftJobData data){
		GiftDataModel model = CacheManager.GiftMasterData[data.boardType.ToString()][data.index.ToString()];
		GiftDataString gs = new GiftDataString ();

		string typeStr = gs.GetTargetStr (model.type1);
		string effectStr = gs.GetEffectStr (model.type2);
		int upValue = gs.IsUp (model.type2);
		string flg = upValue > 0 ? "UP" : string.Empty;
		// The sign follows IsUp: a positive value gives "+", zero gives nothing and a negative
		// value gives "-". For example, -1 produces "-" and no "UP" suffix.
		string sym = upValue > 0 ? "+" : upValue == 0 ? string.Empty :"-";
		JobGiftNameText.text = typeStr + effectStr + flg;
		needJpText.text = model.unlock_jp.ToString ();
		effectText.text = typeStr + "の" + effectStr + sym + model.value + (model.type2 <= 1 ? string.Empty : "%");
	}

	private void CtrlButton(){
		// Only the first click that passes the filter closes the popup, so repeated taps cannot
		// start a second close. A click with two or more touches, or with Escape held, is ignored.
		okButton.OnClickAsObservable()
			.Where(_ => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape))
			.First()
			.Subscribe(_ => {
			ClosePopup ();
		})
			.AddTo(this);
	}
		
	public void ClosePopup(){
		StartCoroutine (waitCloseAnim ());
	}

	private IEnumerator waitCloseAnim(){
		Singleton<GameSceneManager>.Instance.SetEventSystemEneble(false);
		anim.SetBool("PopupFlag", false);
		yield return new WaitForSeconds(0.3f);
		Destroy (gameObject);
		SingletonMonoBehaviour<JobcraftDataManager>.Instance.isCanSwipe = true;
		Singleton<GameSceneManager>.Instance.SetEventSystemEneble(true);
	}
}
