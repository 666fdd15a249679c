/*
 * Passes taps on three buttons to actions supplied through Subscribe, and taps made before
 * Subscribe is called do nothing. Close removes the popup through the UI manager's popup
 * controller after the closing animation, then destroys it.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UniRx;

public class ShopSelectPopupController : MonoBehaviour {
	[SerializeField]
	private Button ItemShopButton;
	[SerializeField]
	private Button UnitSkinButton;
	[SerializeField]
	private Button CloseButton;
	[SerializeField]
	private Animator CloseAnimator;

	private Model model;

	public class Model {
		public UnityEngine.Events.UnityAction itemShopAction;
		public UnityEngine.Events.UnityAction unitSkinAction;
		public UnityEngine.Events.UnityAction closeAction;
	}

	private void Start () {
		ItemShopButton.OnClickAsObservable ().Where (_ =>  ItemShopButton != null)
			.Subscribe (_ => {
				// Only the model is checked for null, so each of its three actions must be set
				// before a tap.
				if(model != null) model.itemShopAction.Invoke();
			});

		UnitSkinButton.OnClickAsObservable ().Where (_ =>  UnitSkinButton != null)
			.Subscribe (_ => {
				if(model != null) model.unitSkinAction.Invoke();
			});

		CloseButton.OnClickAsObservable ().Where (_ =>  CloseButton != null)
			.Subscribe (_ => {
				if(model != null) model.closeAction.Invoke();
			});
	}

	public void Subscribe(Model model)
	{
		this.model = model;
	}

	public void Close()
	{
		Singleton<GameUIManager>.Instance.ctrlPopup.DeletePopupAfterAnim(CloseAnimator, () =>
			{
				Destroy(gameObject);
			});
	}
}
