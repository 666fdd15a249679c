/*
 * Shows a popup with a title, detail text and an icon loaded from the model's asset path. It
 * closes through the close button or the back button, and either path plays the close animation
 * before destroying the object and switching back handling on again.
 */
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using System;

public class PlayerIconDetailController : MonoBehaviour {

	public UIAssetLoadController iconLoader;
	public PopupObjects popUpObjs;

	private Graphic UserIcon;
	private bool isNewMaterial;

	public void Init(IconPopupModel model){
		popUpObjs.titleText.text=model.title;
		popUpObjs.detailText.text=model.detail;

		UserIcon = iconLoader.GetComponent<Graphic> ();
		if (UserIcon != null) {
			// Setting the material to null puts the icon back on its default material before the
			// new asset loads.
			UserIcon.material = null;
		}

		iconLoader.Load (model.runeAssetPath, false, true);

		popUpObjs.negativeBtn
			.OnClickAsObservable()
			.Where(x => (Input.touchCount < 2) && !Input.GetKey(KeyCode.Escape))
			.Subscribe(_ => {
				//閉じるボタンに　戻るボタンのイベントを削除させる
				Singleton<BackButtonManager>.Instance.SetEneble(false);
				// Only the close-button path calls DeleteLastEvent; the back-button handler does
				// not.
				Singleton<BackButtonManager>.Instance.DeleteLastEvent();
				popUpObjs.closeAnim.WaitBooleanEndEvent("PopupFlag",false,delegate {
					GameObject.Destroy(gameObject);
					Singleton<BackButtonManager>.Instance.SetEneble(true);
				});
			})
			.AddTo (this);

		//戻るボタンに渡す
		Singleton<BackButtonManager>.Instance.SetEvent(this, ()=>{
			Singleton<BackButtonManager>.Instance.SetEneble(false);
			popUpObjs.closeAnim.WaitBooleanEndEvent("PopupFlag",false,delegate {
				GameObject.Destroy(gameObject);
				Singleton<BackButtonManager>.Instance.SetEneble(true);
			});
		});



	}

	//メモリリーク対策
	void OnDetroy(){
		if (UserIcon != null) {
			if (UserIcon.material != null) {
				if (isNewMaterial) {
					GameObject.DestroyImmediate (UserIcon.material);
				}
			}
		}
	}
}
