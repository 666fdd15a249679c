/*
 * Shows one gimmick as an icon with its level, name, optional debuff label and frame, all read
 * from the gimmick master data. GimmickId and GimmickLv must be set before Init, and Init must run
 * before a tap opens the detail popup, since the popup reads the data Init cached. A tap opens a
 * popup built from a prefab that carries its own copy of this component, which is given the same
 * id and level and initialised. The popup closes through its OK button or the back button, and
 * both play the close animation before destroying it. The other public methods only hide labels or
 * switch a greyed broken look on and off.
 */
using UnityEngine;
using UnityEngine.UI;
using UniRx;

public class GimmickIconController : MonoBehaviour {

	public int GimmickId;
	public int GimmickLv;
	public Text LvText;
	public Text NameText;
	public Text DebuffText;
	public Text LvLabelText;
	public RawImage IconImage;
	public RawImage FrameImage;
	public GameObject GimmickDetailPopupPre;
	public LimitingDistanceClick Click;
	/// <summary>
	/// Cached by Init from the master data and later read for the popup title and comment.
	/// </summary>
	GimmickDataModel data;
	public GameObject BreakObj;

	public void Init(){
		// The master data is keyed by the id as a decimal string, so GimmickId 12 is looked up as
		// "12".
		data = CacheManager.GimmickMasterData[GimmickId.ToString()];
		if (LvText != null) {
			LvText.text = GimmickLv.ToString ();
		}
		if (NameText != null) {
			NameText.text = data.gimmick_category_name;
		}

		if (IconImage != null) {
			GMSingleton<GameManager>.Instance.IconLoader.DownLoadGimmickImage (IconImage, GimmickId);
		}
		if (FrameImage != null) {
			GMSingleton<GameManager>.Instance.IconLoader.DownLoadGimmickFrameImage (FrameImage, GimmickLv);
		}

		// Only category 1 gimmicks show a debuff label, and its name comes from gimmick_value1.
		if (DebuffText != null && CacheManager.GimmickMasterData [GimmickId.ToString ()].gimmick_category_id == 1) {
			DebuffText.text = CacheManager.GimmickMasterData [GimmickId.ToString ()].gimmick_value1.GetDebuffName ();
		}

		if (Click != null) {
			// A fresh LimitClick replaces any previous one, so subscribers attached to the old
			// instance are not reached by clicks raised on this one.
			Click.OnClick = new LimitingDistanceClick.LimitClick ();
			// Taps are dropped while two or more fingers touch or Escape is held. First followed
			// by Repeat takes one accepted tap, then subscribes again, so each accepted tap plays
			// the sound and opens one popup.
			Click.OnClick
				.AsObservable()
				.Where(_ => Input.touchCount < 2 && !Input.GetKey (KeyCode.Escape))
				.First ()
				.Repeat()
				.Subscribe (_ => {
					Singleton<CriSoundManager>.Instance.PlaySystemSE ("TapSoundSE", CriSoundModel.buttonNameDic [SE_NAME.OK_SMALL]);
					InstanceGimmickDetailPopup ();
				});
		}
	}

	/// <summary>
	/// Turns the icon into a display-only badge. Setting Click to null also makes a later Init skip
	/// the tap wiring.
	/// </summary>
	public void ActiveGimmickIcon(){
		if (Click != null) {
			Click.enabled = false;
			Click = null;
		}
		if (LvText != null) {
			LvText.gameObject.SetActive (false);
		}
		if (NameText != null) {
			NameText.gameObject.SetActive (false);
		}
		if (DebuffText != null) {
			DebuffText.gameObject.SetActive (false);
		}
		if (LvLabelText != null) {
			LvLabelText.gameObject.SetActive (false);
		}
	}

	public void GimmickBreak(){
		// BreakObj, IconImage and FrameImage have no null checks here, unlike in Init, so they
		// must be assigned. A 128 tint multiplies each colour channel by about half.
		BreakObj.SetActive (true);
		IconImage.color = new Color32 (128, 128, 128, 255);
		FrameImage.color = new Color32 (128, 128, 128, 255);
	}

	public void GimmickNotBreak(){
		BreakObj.SetActive (false);
		// A white tint restores the images to their unmodified colours.
		IconImage.color = new Color32 (255,255,255, 255);
		FrameImage.color = new Color32 (255,255,255, 255);
	}

	/// <summary>
	/// Hides only the name and debuff labels and keeps the level visible, unlike ActiveGimmickIcon.
	/// </summary>
	public void ActiveQuestStatus(){
		if (NameText != null) {
			NameText.gameObject.SetActive (false);
		}
		if (DebuffText != null) {
			DebuffText.gameObject.SetActive (false);
		}
	}

	void InstanceGimmickDetailPopup(){
		// The prefab must carry both a GimmickIconController and an IconPopup, because both are
		// fetched from the instance without null checks.
		GameObject obj = Instantiate (GimmickDetailPopupPre) as GameObject;
		obj.transform.SetParent (Singleton<GameUIManager>.Instance.Canvas.transform);
		Singleton<GameUIManager> .Instance.InitRectTransform (obj, Vector3.one);
		GimmickIconController icon = obj.GetComponent<GimmickIconController> ();
		icon.GimmickId = this.GimmickId;
		icon.GimmickLv = this.GimmickLv;
		icon.Init ();
		IconPopup pop = obj.GetComponent<IconPopup> ();
		pop.titleText.text = data.gimmick_name;
		pop.detailText.text = data.gimmick_comment;

		// First lets only the first accepted tap close the popup. AddTo ties the subscription to
		// this icon, not to the popup.
		pop.positiveBtn
			.OnClickAsObservable ()
			.Where(_ => Input.touchCount < 2 && !Input.GetKey (KeyCode.Escape))
			.First()
			.Subscribe (_ => {
				// The back button is locked during the close animation. The event registered below
				// is removed because the popup is being closed by the button instead.
				Singleton<BackButtonManager>.Instance.SetEneble(false);
				Singleton<BackButtonManager>.Instance.DeleteLastEvent();
				// The delegate runs when the close animation driven by the PopupFlag parameter
				// ends. Only then is the popup destroyed and the back button unlocked.
				pop.closeAnim.WaitBooleanEndEvent("PopupFlag", false, delegate {
					Destroy (obj);
					Singleton<BackButtonManager>.Instance.SetEneble(true);
				});
			})
			.AddTo (this);

		// The back button takes the same close path. This path does not call DeleteLastEvent
		// itself.
		Singleton<BackButtonManager>.Instance.SetEvent (this,() => {
			Singleton<BackButtonManager>.Instance.SetEneble(false);
			pop.closeAnim.WaitBooleanEndEvent("PopupFlag", false, delegate {
				Destroy (obj);
				Singleton<BackButtonManager>.Instance.SetEneble(true);
			});
		});
	}
}
