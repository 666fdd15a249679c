/*
 * Fills a prefab-based popup from a PopupModel. Set copies the texts into whichever UI fields are
 * assigned and subscribes the model's two actions to the two buttons. SetWithAnim wraps both
 * actions so that input is locked and the close animation is awaited before the original action
 * runs. ResourcesLoad instantiates a prefab from Resources and calls one of the two.
 */
using UnityEngine;
using System;
using UnityEngine.UI;
using UnityEngine.Events;
using UniRx;

public class PopupObjects : MonoBehaviourCustom {

	public Text titleText = default(Text);

	public Text detailText = default(Text);

	public Button positiveBtn = default(Button);
	public Button negativeBtn = default(Button);

	public Text positiveText = default(Text);
	public Text negativeText = default(Text);

	public OnEventWaitAnimator closeAnim = default(OnEventWaitAnimator);

	public Image icon = default(Image);
	public RawImage rawImage = default(RawImage);
	public Text numText = default(Text);

	public InputField inputField = default(InputField);

	public InputField_Fix inputFieldFix = default(InputField_Fix);

	/// <summary>
	/// Each call adds new click subscriptions, so calling Set twice on one instance runs an action
	/// twice per click. A button's action in the model must be non-null whenever that button is
	/// assigned, because it is invoked without a check.
	/// </summary>
	public virtual void Set(PopupModel model){

		// default(Text) is null, so each check skips a field left unassigned on the prefab.
		if (titleText != default(Text)) {
			titleText.text = model.title;
		}

		if (detailText != default(Text)) {
			detailText.text = model.detail;
		}

		if (positiveBtn != default(Button)) {
			positiveBtn.OnClickAsObservable ().Subscribe (_ => {
				model.positiveAction.Invoke ();
			});
		}

		if (negativeBtn != default(Button)) {
			negativeBtn.onClick.AsObservable ().Subscribe (_ => {
				model.negativeAction.Invoke ();
			});
		}

		if (positiveText != default(Text)) {
			positiveText.text = model.positiveLabel;
		}


		if (negativeText != default(Text)) {
			negativeText.text = model.negativeLabel;
		}
	}

	public void SetWithAnim(PopupModel model){

		// Builds a copy of the model whose actions disable the event system and the back button,
		// then hand the original action to the close-animation callback. Inside that callback the
		// event system comes back first, then the original action runs, and only then is the back
		// button enabled again.
		PopupModel tempModel = PopupModel.Full (
			model.title,
			model.detail,
			model.positiveLabel,
			model.negativeLabel,
			delegate {
				Singleton<GameSceneManager>.Instance.SetEventSystemEneble(false);
			Singleton<BackButtonManager>.Instance.SetEneble(false);
				closeAnim.WaitBooleanEndEvent("PopupFlag",false,
					delegate {
					Singleton<GameSceneManager>.Instance.SetEventSystemEneble(true);
						model.positiveAction.Invoke();
					Singleton<BackButtonManager>.Instance.SetEneble(true);
				});
			},
			delegate {
				Singleton<GameSceneManager>.Instance.SetEventSystemEneble(false);
			Singleton<BackButtonManager>.Instance.SetEneble(false);
				closeAnim.WaitBooleanEndEvent("PopupFlag",false,
					delegate {
					Singleton<GameSceneManager>.Instance.SetEventSystemEneble(true);
						model.negativeAction.Invoke();
					Singleton<BackButtonManager>.Instance.SetEneble(true);
				});
			});

		this.Set (tempModel);
	}

	public static GameObject ResourcesLoad(string resourcePath, PopupModel model, bool isWithAnim = false){

		// The loaded prefab must carry a PopupObjects component. The instance is not parented to
		// any canvas here.
		GameObject popup = Instantiate (Resources.Load (resourcePath)) as GameObject;

		if (isWithAnim == false) {
			popup.GetComponent<PopupObjects> ().Set (model);
		} else {
			popup.GetComponent<PopupObjects> ().SetWithAnim (model);
		}


		return popup;
	}
}
