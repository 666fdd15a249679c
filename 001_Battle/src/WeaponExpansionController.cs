/*
 * Shows a full-size weapon illustration from its colour and alpha textures and closes on the
 * on-screen or hardware back button.
 */
using System;
using UnityEngine.UI;
using UniRx;
using UnityEngine;

public class WeaponExpansionController : MonoBehaviour {

	public const string filePath = "/Image/illust/Wepon/wt";

	public Button BackBtn;
	public RawImage WeaponImage;

	public void Init(int id){

		UIAssetLoadController controller = WeaponImage.GetComponent<UIAssetLoadController>();
		controller.LoadWithAlpha (filePath + id.ToString () + "_c_tex", filePath + id.ToString () + "_a_tex");

		BackBtn.OnClickAsObservable ()
			.Where(x => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape))
			.Subscribe(_ => {
				BackButtonManager.Instance.DeleteLastEvent();
				Destroy(this.gameObject);
			}).AddTo(this);

		// The on-screen button removes this registration with DeleteLastEvent before destroying,
		// so it is not left behind.
		BackButtonManager.Instance.SetEvent(this, ()=>{
			Destroy(this.gameObject);
		});
	}
}
