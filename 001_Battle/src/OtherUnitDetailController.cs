/*
 * Opens a detail view of another unit on top of the current screen and closes it again. Init
 * snapshots the canvas children, collects the enabled cameras other than TapCamera, and creates a
 * camera at depth 101. It then wires the back buttons and starts SetUnitDetailMain, which loads
 * the background, builds the main controller and disables the collected cameras. While the view is
 * open, LateUpdate moves newly added canvas children into PopupRootObject. Either back coroutine
 * re-enables the collected cameras, plays the closing animations and destroys the detail canvas
 * after AnimationTime.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.Linq;
using UniRx;

public class OtherUnitDetailController : MonoBehaviour
{

	public OtherUnitDetailData CtrlData;
	public OtherUnitDetailInstance CtrlInstance;
	public OtherUnitDetailObject CtrlObject;
	private float AnimationTime = 0.3f;
	/// <summary>
	/// Holds the BackAction given to Init; each back coroutine runs it, when set, before the
	/// cameras are restored.
	/// </summary>
	private UnityEngine.Events.UnityAction EndAction;

	/// <summary>
	/// SetUnitDetailMain waits until LoadCompCount equals LoadingCount. A loader increments
	/// LoadingCount when it starts and LoadCompCount once its request is done, whether or not it
	/// succeeded.
	/// </summary>
	private int LoadingCount;
	private int LoadCompCount;

	private OtherUnitDetailMainController CtrlMain;
	private GameObject Canvas;
	private List<GameObject> CanvasChild = new List<GameObject>();
	private List<GameObject> CanvasList = new List<GameObject>();
	private List<GameObject> PreCanvasList = new List<GameObject>();
	
	
	public void SetOtherUnitDetailMainController(OtherUnitDetailMainController data)
	{
		CtrlMain = data;
	}

	void OnDestroy()
	{
		// If this object is destroyed while the camera list is still set, those cameras are turned
		// back on. The back coroutines null the list, so after either of them this step does
		// nothing.
		if(CtrlData != null && CtrlData.OtherCameraList != null)
		{
			for (int i = 0; i < CtrlData.OtherCameraList.Count; i++)
			{
				if(CtrlData.OtherCameraList[i] == null)
				{
					continue;
				}
				CtrlData.OtherCameraList[i].enabled = true;
			}
			CtrlData.OtherCameraList.Clear();
			CtrlData.OtherCameraList = null;
		}
	}
		

	void LateUpdate()
	{
		if(Canvas == null)
		{
			return;
		}

		// Any change in child count, up or down, triggers SetPopup; setting Canvas to null in
		// SetBackButtonCoroutine2 stops this check.
		if(CanvasChild.Count != Canvas.transform.childCount)
		{
			SetPopup();
		} 
	}



	public void Init(UserUnitData data,UnityEngine.Events.UnityAction BackAction, UserAccessoryData[] Accessory, UnityEngine.Events.UnityAction<long> AccessoryAction, UserWeaponData[] MainWeapon, UserWeaponData[] SubWeapon)
	{

		Canvas = Singleton<GameUIManager>.Instance.Canvas;
		CanvasChild.Clear();
		foreach(Transform child in Canvas.transform)
		{
			CanvasChild.Add(child.gameObject);
		}

		CtrlInstance.InstanceUnitDetailCollider();
		Singleton<BackButtonManager>.Instance.SetEneble(false);

		float DepthIndex = 101f;

		EndAction = BackAction;
		CtrlData.Data = data;
		CtrlData.UnitData = CacheManager.UnitMasterData[((LitJson.JsonData)CtrlData.Data.unit_id).ToInt32().ToString()];
		CtrlData.IsMyUnit = false;
		CtrlData.AccessoryAction = AccessoryAction;

		var allCameraObjects = FindObjectsOfType<Camera>();

		foreach (Camera camera in allCameraObjects)
		{
			// Cameras that are already disabled are left out, so closing doesn't turn on cameras
			// that were off.
			if(camera == null || camera.name == "TapCamera" || !camera.enabled)
			{
				continue;
			}
			CtrlData.OtherCameraList.Add(camera);
		}

		Camera CtrlCamera = CtrlInstance.InstanceUnitDetailCamera().GetComponent<Camera>();

		CtrlCamera.depth = DepthIndex;

		float ratio = (float)Screen.width / (float)Screen.height;
		// At 16:9 (ratio 1.7777778) the size is 4.5; a wider 2.0 ratio gives about 3.75, and a
		// narrower 4:3 ratio gives about 6.0.
		CtrlCamera.orthographicSize = 4.5f - (1.7777778f - ratio) * (-3.3783f);


		CtrlData.AccessoryData = Accessory;
		CtrlData.MainWeaponData = MainWeapon;
		CtrlData.SubWeaponData = SubWeapon;

		CtrlData.BackButton.OnClickAsObservable()
				.Where(_ => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape))
				.First()
				.Repeat()
				.Subscribe(_ =>
		{
			Singleton<CriSoundManager>.Instance.PlaySystemSE("TapSoundSE", CriSoundModel.buttonNameDic[SE_NAME.CANCEL]);
			// CtrlData.BackButtonAction must be set before this button is pressed;
			// EffectListController points it at its own closing path.
			CtrlData.BackButtonAction();
		});


		Singleton<BackButtonManager>.Instance.SetEvent(this, () =>
		{
			SetBackButton();
		});


		//キャンバスにカメラをアタッチ(CANVASカメラ使うことでカメラ毎にDepth地データ合成)
		CtrlObject.UnitDetailCanvas.GetComponent<Canvas>().worldCamera = CtrlCamera;

		StartCoroutine("SetUnitDetailMain");
	}	


	public void SetBackButton()
	{
		StartCoroutine("SetBackButtonCoroutine");
	}




	private IEnumerator SetBackButtonCoroutine()
	{
		//ボタンの挙動を押されないように設定
		CtrlInstance.InstanceUnitDetailCollider();
		Singleton<BackButtonManager>.Instance.SetEneble(false);
		Singleton<CriSoundLoader>.Instance.AllRemoveUnitVoiceSheet();


		if (EndAction != null)
		{
			EndAction();
		}

		// Cameras destroyed in the meantime are skipped here, as in
		// SetBackButtonCoroutine2 and OnDestroy.
		for (int i = 0; i < CtrlData.OtherCameraList.Count; i++)
		{
			if(CtrlData.OtherCameraList[i] == null)
			{
				continue;
			}
			CtrlData.OtherCameraList[i].enabled = true;
		}
		CtrlData.OtherCameraList.Clear();
		CtrlData.OtherCameraList = null;

		CtrlData.BackButtonAnim.SetBool("SceneAnimFlag", false);
		var bgAnimator = CtrlObject.RootObject.transform.parent.GetComponent<Animator>();
		bgAnimator.SetBool("UnitDetailBgFlag", false);
		// CtrlMain is used without a null check here, so this path needs SetUnitDetailMain to have
		// built the main controller first.
		CtrlMain.SetSceneAnimation((int)OnEventAnimationStart.BACK2POPUP);

		yield return new WaitForSeconds(AnimationTime);

		//ボタンの挙動を押されても平気なように設定
		Singleton<BackButtonManager>.Instance.SetEneble(true);
		CtrlInstance.DestroyUnitDetailCollider();
		Destroy(CtrlObject.UnitDetailCanvas);
	}



	public void SetBackButton2()
	{
		StartCoroutine("SetBackButtonCoroutine2");
	}
	/// <summary>
	/// Unlike SetBackButtonCoroutine, this coroutine moves the collider under PopupRootObject,
	/// clears Canvas so that LateUpdate stops moving popups, tolerates a null CtrlMain and destroys
	/// an open effect list.
	/// </summary>
	private IEnumerator SetBackButtonCoroutine2()
	{
		//ボタンの挙動を押されないように設定
		CtrlInstance.InstanceUnitDetailCollider();
		CtrlObject.UnitDetailCollider.transform.SetParent(CtrlObject.PopupRootObject.transform);
		Canvas = null;

		Singleton<BackButtonManager>.Instance.SetEneble(false);
		Singleton<CriSoundLoader>.Instance.AllRemoveUnitVoiceSheet();


		if(EndAction != null)
		{
			EndAction();
		}

		for (int i = 0; i < CtrlData.OtherCameraList.Count; i++)
		{
			if(CtrlData.OtherCameraList[i] == null)
			{
				continue;
			}
			CtrlData.OtherCameraList[i].enabled = true;
		}
		CtrlData.OtherCameraList.Clear();
		CtrlData.OtherCameraList = null;

		CtrlData.BackButtonAnim.SetBool("SceneAnimFlag", false);
		var bgAnimator = CtrlObject.RootObject.transform.parent.GetComponent<Animator>();
		bgAnimator.SetBool("UnitDetailBgFlag", false);

		if (CtrlMain != null)
		{
			CtrlMain.SetSceneAnimation((int)OnEventAnimationStart.BACK2POPUP);
		}

		if(CtrlObject.EffectList != null)
		{
			Destroy(CtrlObject.EffectList);
		}

		yield return new WaitForSeconds(AnimationTime);

		//ボタンの挙動を押されても平気なように設定
		Singleton<BackButtonManager>.Instance.SetEneble(true);
		CtrlInstance.DestroyUnitDetailCollider();
		Destroy(CtrlObject.UnitDetailCanvas);
	}


	private IEnumerator SetUnitDetailMain()
	{
		//シーンアニメーションが始まるまで待機
		yield return null;
		Singleton<GameDataManager>.Instance.isConnect = true;
		Singleton<GameUIManager>.Instance.ctrlLoading.MakeSmallLoadingWindow(LoadingController.LoadType.Load);
		StartCoroutine(SetBackGroundImage());

		// Waits frame by frame until every load started by SetBackGroundImage has finished,
		// whether or not it succeeded.
		while (LoadCompCount != LoadingCount)
		{
			yield return null;
		}
		Singleton<GameDataManager>.Instance.isConnect = false;
		Singleton<GameUIManager>.Instance.ctrlLoading.DestroyLoadingWindow();

		//ボタンの挙動を押されないように設定
		Singleton<BackButtonManager>.Instance.SetEneble(false);
		CtrlMain = CtrlInstance.InstanceUnitDetailMain().GetComponent<OtherUnitDetailMainController>();
		CtrlMain.CtrlDetail = this;
		CtrlMain.Init();



		var bgAnimator = CtrlObject.RootObject.transform.parent.GetComponent<Animator>();
		bgAnimator.SetBool("UnitDetailBgFlag", true);
		CtrlMain.SetSceneAnimation((int)OnEventAnimationStart.POPUP2BACK);


		//背景差し替え
		if (CtrlData.BgTex != null)
		{
			var rect = new Rect(0f, 0f, CtrlData.BgTex.width, CtrlData.BgTex.height);
			CtrlData.BackGroundSprite.sprite = Sprite.Create(CtrlData.BgTex, rect, new Vector2(0.5f, 0.5f), 1f);
		}


		yield return new WaitForSeconds(AnimationTime);
		CtrlInstance.DestroyUnitDetailCollider();
		//ボタンの挙動を押されても平気なように設定
		Singleton<BackButtonManager>.Instance.SetEneble(true);



		// Collected cameras are disabled only after the opening animation and wait, so the screen
		// below stays rendered while the view animates in.
		for (int i = 0; i < CtrlData.OtherCameraList.Count; i++)
		{
			CtrlData.OtherCameraList[i].enabled = false;
		}


	}



	private IEnumerator SetBackGroundImage()
	{
		LoadingCount++;

		using (NetworkManager.NetworkResponse nm = Singleton<NetworkManager>.Instance.LoadAssetBundle("/Image/Ui_bg/bu0003_tex", false, false, 0, string.Empty))
		{

			while (!nm.IsDone)
				yield return 0;

			LoadCompCount++;

			// On failure, UIAssetLoadController loads the same path onto the background sprite
			// instead. BgTex stays null, so SetUnitDetailMain skips replacing the sprite.
			if (nm == null || nm.AssetBundle == null)
			{
				UIAssetLoadController loader = CtrlData.BackGroundSprite.GetComponent<UIAssetLoadController>();
				if (loader == null)
				{
					loader = CtrlData.BackGroundSprite.gameObject.AddComponent<UIAssetLoadController>();
				}
				loader.LoadUIsize = LoadingController.LOAD_UI_SIZE.L128x128B1136x1136;
				loader.Load("/Image/Ui_bg/bu0003_tex", false, true);

				yield break;
			}

			CtrlData.BgTex = nm.AssetBundle as Texture2D;
		}
	}


	/// <summary>
	///canvasに生えたポップアップをPopHolderに移動させる。タイミング悪いとキャンバスがNULLになったりする。
	/// </summary>
	private void SetPopup()
	{
		foreach(Transform child in Singleton<GameUIManager>.Instance.Canvas.transform)
		{
			bool isExist = false;
			bool isDestroy = false;

			Transform PopupObj = child;

			// Children are matched by name against the snapshot, so a new child that shares a name
			// with an original one is not moved.
			foreach (GameObject obj in CanvasChild)
			{
				if(obj == null)
				{
					// A destroyed snapshot entry makes the snapshot be retaken after this child is
					// handled, so the counts compared in LateUpdate line up again.
					isDestroy = true;
					continue;
				}
				if(obj.name == PopupObj.name)
				{
					isExist = true;
					break;
				}
			}

			if(!isExist)
			{
				PopupObj.SetParent(CtrlObject.PopupRootObject.transform);
				RectTransform rt = PopupObj.GetComponent<RectTransform>();
				rt.localPosition = Vector3.zero;
				rt.localScale = Vector3.one;

				CanvasList.Clear();
				PreCanvasList.Add(PopupObj.gameObject);

				for (int i = 0; i < PreCanvasList.Count; i++)
				{
					if(PreCanvasList[i] == null)
					{
						continue;
					}
					CanvasList.Add(PreCanvasList[i]);
				}
				PreCanvasList.Clear();
				PreCanvasList = new List<GameObject>(CanvasList);
			}

			//aboutがサーバに通信して生えてくるから 
			if(isDestroy)
			{
				CanvasChild.Clear();
				foreach(Transform obj in Canvas.transform)
				{
					CanvasChild.Add(obj.gameObject);
				}
			}
		}
	}


}
