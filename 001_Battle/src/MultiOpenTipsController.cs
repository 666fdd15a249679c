/*
 * Shows a tips popup with a fixed 128x128 icon. When it is dismissed by its button or the back
 * key, it plays the close animation, switches to the multiplayer lobby scene and destroys itself.
 */
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using UniRx.Triggers;
using System;

public class MultiOpenTipsController : MonoBehaviour {
	[SerializeField]
	private GetRawImageIcon ctrlIcon;

	[SerializeField]
	private Button button;

	[SerializeField]
	private Animator anim;

	public void Init()
	{
		string assetNamePath = "/Image/QuestTips/tq0006_tex";
		ctrlIcon.LoadImageIcon(assetNamePath, LoadingController.LOAD_UI_SIZE.L128x128);
		CtrlButton();
		Singleton<BackButtonManager>.Instance.SetEvent(this, Close);
	}

	private void CtrlButton()
	{
		// Only the first click allowed by the global button gate closes the popup.
		button.OnClickAsObservable().Where((UniRx.Unit _) => Singleton<GameUIManager>.Instance.IsButtonPushOk()).First()
			.Subscribe(delegate
			{
				Close();
			})
			.AddTo(this);
	}

	private void Close()
	{
		Singleton<BackButtonManager>.Instance.SetEneble(false);
		Singleton<GameUIManager>.Instance.ctrlPopup.DeletePopupAfterAnim(anim, delegate
		{
			Singleton<GameSceneManager>.Instance.ChangeScene(SCENE_NAME.MultiLoby);
			Singleton<BackButtonManager>.Instance.SetEneble(true);
			UnityEngine.Object.Destroy(base.gameObject);
		});
	}
}
