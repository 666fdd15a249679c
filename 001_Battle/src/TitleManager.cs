using UnityEngine;
using System.Collections;

public class TitleManager : MonoBehaviourCustom {

	void Start () {
		StartCoroutine( this.CtrlTitle() );
	}

	IEnumerator CtrlTitle() {

		while( Singleton<GameSceneManager>.Instance.isChanging ) {
			yield return 0;
		}

		this.MakeTitle();

		Singleton<GameUIManager>.Instance.DeleteSceneFadeObj();

	}

	void MakeTitle() {

		GameObject titleObjPre = Instantiate( SingletonMonoBehaviour<TitleObjects>.Instance.Title ) as GameObject;

		RectTransform rect = titleObjPre.GetComponent<RectTransform>();

		rect.SetParent( Singleton<GameUIManager>.Instance.Canvas.GetComponent<UIController>().contentLayer.transform );
		rect.localScale = Vector3.one;
		rect.localPosition = Vector3.zero;
		rect.sizeDelta = Vector3.zero;

		TitleController Ctrl = titleObjPre.GetComponent<TitleController>();

		Ctrl.Logo1.sprite = SingletonMonoBehaviour<TitleObjects>.Instance.TitleLogoSP1;
		Ctrl.Logo1.material = new Material (SingletonMonoBehaviour<TitleObjects>.Instance.HalfTexMat);

		Ctrl.Logo2.sprite = SingletonMonoBehaviour<TitleObjects>.Instance.TitleLogoSP2;
		Ctrl.Logo2.material = new Material(SingletonMonoBehaviour<TitleObjects>.Instance.TitleLogoMat);
		Ctrl.Logo2.material.SetTexture("_MainTex", SingletonMonoBehaviour<TitleObjects>.Instance.TitleLogoSP2.texture);

		#if UNITY_ANDROID
		GameObject noah = GameObject.Find( "Noah");
		if ( noah != null ) {

			ComboNoahHandler handler = noah.GetComponent< ComboNoahHandler >();
			handler.ShowBanner();

		}
		#endif
	}

	void MakeTrialTitle() {

		GameObject titleObjPre = Instantiate( SingletonMonoBehaviour<TitleObjects>.Instance.TrialTitle ) as GameObject;

		RectTransform rect = titleObjPre.GetComponent<RectTransform>();

		rect.SetParent( Singleton<GameUIManager>.Instance.Canvas.GetComponent<UIController>().contentLayer.transform );
		rect.localScale = Vector3.one;
		rect.localPosition = Vector3.zero;
		rect.sizeDelta = Vector3.zero;

	}

}
