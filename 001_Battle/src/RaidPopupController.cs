/*
 * Shows the result of a raid boss fight, success or failure, with the boss image, the participant
 * count and, on success, the points. Each Init method sets the texts, loads the boss image by its
 * id, and picks the material and the half of the image to show. It then wires the OK button and
 * the back key to the same close sequence. Guarded by isClosing so it runs once, that sequence
 * plays the close animation, clears the stored raid result, calls the caller's endAction and
 * destroys the popup.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UniRx.Triggers;
using UniRx;

public class RaidPopupController : MonoBehaviour
{
	[SerializeField]
	private Text titleText;

	[SerializeField]
	private Material successMat;

	[SerializeField]
	private Material faildMat;

	[SerializeField]
	private RawImage image;

	[SerializeField]
	private Text joinNumText;

	[SerializeField]
	private GameObject successObj;

	[SerializeField]
	private Text pointText;

	[SerializeField]
	private Button okButton;

	[SerializeField]
	private Animator anim;

	/// <summary>
	/// Shared by the OK button and the back-key handler so that only one close starts; CtrlButton
	/// resets it.
	/// </summary>
	private bool isClosing;

	public void InitSuccess (RaidResultData data, Action endAction)
	{
		this.titleText.text = "レイドボス討伐成功！！";
		this.image.material = this.successMat;
		UIAssetLoadController component = this.image.GetComponent<UIAssetLoadController> ();
		component.DestroyAssetLoadParentObj ();
		component.Load ("/Image/Raid/ri" + data.id.Complete (4) + "_tex", false, true);
		// uvRect shows half of the texture height: y 0.5 with height 0.5 on success, y 0 with the
		// same height on failure.
		this.image.uvRect = new Rect (1f, 0.5f, 1f, 0.5f);
		this.joinNumText.text = data.joinNum.ToString ();
		this.successObj.SetActive (true);
		this.pointText.text = data.point.ToString ();
		this.CtrlButton (endAction);
		// The back-key close mirrors the OK button sequence in CtrlButton.
		Singleton<BackButtonManager>.Instance.SetEvent (this, delegate {
			if (this.isClosing) {
				return;
			}
			this.isClosing = true;
			Singleton<GameUIManager>.Instance.ctrlPopup.DeletePopupAfterAnim (this.anim, delegate {
				SingletonMonoBehaviour<MypageData>.Instance.ResetRaidResult ();
				endAction ();
				// Checked because the popup may already have been destroyed by the time this
				// callback runs.
				if (this != null && base.gameObject != null) {
					UnityEngine.Object.Destroy (base.gameObject);
				}
			});
		}, null);
	}

	public void InitFaild (RaidResultData data, Action endAction) {
		this.titleText.text = "レイドボス討伐失敗！";
		this.image.material = this.faildMat;
		UIAssetLoadController component = this.image.GetComponent<UIAssetLoadController> ();
		component.DestroyAssetLoadParentObj ();
		component.Load ("/Image/Raid/ri" + data.id.Complete (4) + "_tex", false, true);
		this.image.uvRect = new Rect (1f, 0f, 1f, 0.5f);
		this.joinNumText.text = data.joinNum.ToString();
		// Points are not written on failure; the success group that shows them is hidden.
		this.successObj.SetActive (false);
		this.CtrlButton (endAction);
		Singleton<BackButtonManager>.Instance.SetEvent (this, delegate {
			if (this.isClosing) {
				return;
			}
			this.isClosing = true;
			Singleton<GameUIManager>.Instance.ctrlPopup.DeletePopupAfterAnim (this.anim, delegate {
				SingletonMonoBehaviour<MypageData>.Instance.ResetRaidResult ();
				endAction ();
				if (this != null && base.gameObject != null) {
					UnityEngine.Object.Destroy (base.gameObject);
				}
			});
		}, null);
	}

	private void CtrlButton (Action endAction)
	{
		// Only the first close (button or back key) runs; later taps are ignored while closing.
		this.isClosing = false;
		this.okButton.OnClickAsObservable ().Subscribe (delegate (UniRx.Unit _) {
			if (this.isClosing) {
				return;
			}
			this.isClosing = true;
			Singleton<GameUIManager>.Instance.ctrlPopup.DeletePopupAfterAnim (this.anim, delegate {
				SingletonMonoBehaviour<MypageData>.Instance.ResetRaidResult ();
				endAction ();
				if (this != null && base.gameObject != null) {
					UnityEngine.Object.Destroy (base.gameObject);
				}
			});
		}).AddTo (this);
	}
}
