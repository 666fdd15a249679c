/*
 * Runs the skin change screen for one unit. Init swaps the header, points the canvas at a newly
 * created camera and turns off the cameras in CtrlData.CameraList. It then starts loading the unit
 * model, builds the skin buttons and starts loading the background. CtrlData.Data holds the unit
 * being shown and is refreshed whenever a skin button reports a change. CtrlObj holds the scene
 * objects and CtrlInstance builds them from prefabs. The back button runs BackButtonCoroutine,
 * which undoes the header and camera changes, opens the unit detail screen and destroys this
 * object.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using UnityEngine.UI;

using LitJson;

//-----------------------------------------------------------
// ユニットスキンオブジェクト用コントローラー
//-----------------------------------------------------------
public class UnitSkinController : MonoBehaviour
{
	///<summary>スキンシーンオブジェクト</summary>
	public UnitSkinObject CtrlObj;

	///<summary>キャラクタースキンデータ</summary>
	public UnitSkinData CtrlData;

	///<summary>キャラクタースキンインスタンス</summary>
	public UnitSkinInstance CtrlInstance;

	///<summary>前回のヘッダー情報</summary>
	private string PrevHeaderName = string.Empty;

	/// アニメーションにかける時間
	private float AnimTime = 0.3f;

	/// <summary>
	/// 初期化します。
	/// </summary>
	public void Init()
	{
		InitCoroutine();
	}

	/// <summary>
	///初期化コルーチン
	/// </summary>
	private void InitCoroutine()
	{
		// 基盤ヘッダーを取得し、スキンシーンのヘッダーに切り替える
		this.PrevHeaderName = Singleton<GameSceneManager>.Instance.GetHeaderName();
		Singleton<GameSceneManager>.Instance.ChangeHeaderName(HEADER_NAME.Unit_Skin);

		// カメラかCanvasを取得する
		Camera cameraComp = CtrlInstance.InstanceCamera().GetComponent<Camera>();
		Canvas canvas = GetComponent<Canvas>();
		// The canvas renders through the camera CtrlInstance has just created, which is also
		// stored on CtrlObj.UnitSkinCamera for later destruction.
		canvas.worldCamera = cameraComp;

		// キャンバスの描画優先度を調整する
		switch(Singleton<GameSceneManager>.Instance.nowSceneName)
		{
		// A Unity camera with a higher depth draws after those with lower depth; coming from Gacha
		// or UnitV2 the depth is 30, from any other scene 78.
		case SCENE_NAME.Gacha:
			cameraComp.depth = 30.0f;
			break;
		case SCENE_NAME.UnitV2:
			cameraComp.depth = 30.0f;
			break;
		default:
			cameraComp.depth = 78.0f;
			break;
		}

		// SkinID starts as the skin the unit is currently wearing.
		CtrlData.SkinID = CtrlData.Data.skin_id;
		// The model and background loads run as coroutines, so Init returns before either
		// finishes, while the skin buttons are built at once.
		this.SetUnitModel();
		this.SetSkinList();

		this.StartCoroutine("AssetLoadBg");

		// 戻るボタンに設定する
		Singleton<BackButtonManager>.Instance.SetEvent(this, () =>
		{
			this.StartCoroutine("BackButtonCoroutine");
		});


		// カメラの優先度を下げる
		foreach(Camera lCam in this.CtrlData.CameraList)
		{
			// These cameras stay off while the screen is open and are enabled again as the first
			// step of BackButtonCoroutine.
			lCam.enabled = false;
		}
	}

	/// <summary>
	/// 戻るボタンに設定するメソッド
	/// </summary>
	private IEnumerator BackButtonCoroutine()
	{
		// カメラの優先度を上げる
		foreach(Camera lCam in this.CtrlData.CameraList)
		{
			lCam.enabled = true;
		}

		// 戻るボタンを非アクティブにする
		Singleton<BackButtonManager>.Instance.SetEneble(false);
		// The unit data, which skin buttons may have refreshed, is handed to the detail screen
		// before that screen is rebuilt below.
		Singleton<UnitDetailDataV2>.Instance.Data = this.CtrlData.Data;
		this.CtrlObj.SceneAnimator.SetBool("SceneFlag", false);

		// コライダーを生成する
		CtrlInstance.InstanceCollider();

		// AnimTime of 0.3 seconds is split into two 0.15 second waits: the first comes before the
		// detail screen is built, the second before input returns and this object is destroyed.
		yield return new WaitForSeconds(AnimTime / 2);

		Singleton<GameSceneManager>.Instance.SetHeaderName(this.PrevHeaderName);
		Singleton<UnitDetailInstanceV2>.Instance.InstanceUnitDetailMain();
		Singleton<UnitDetailMainControllerV2>.Instance.Init();
		Singleton<UnitDetailMainControllerV2>.Instance.SetSceneAnimation(6);

		yield return new WaitForSeconds(AnimTime / 2);

		// 戻るボタンを入れ込んでいるオブジェクトのスクリプトで制御するため、アクティブにしておく
		Singleton<BackButtonManager>.Instance.SetEneble(true);

		// コライダーを破棄する
		CtrlInstance.DestroyCollider();
		// The collider made at the start of the coroutine stays for the whole transition and is
		// removed just before this object is destroyed.
		Destroy(this.gameObject);
	}

	/// <summary>
	/// ユニットモデルをセットします。
	/// </summary>
	private void SetUnitModel()
	{
		// Stopping by name first cancels a model load still in progress, so a quick series of skin
		// changes ends with only the latest model being built.
		this.StopCoroutine("SetUnitModelCoroutine");
		this.StartCoroutine("SetUnitModelCoroutine");
	}

	/// <summary>
	/// ユニットモデルをセットするコルーチン
	/// </summary>
	private IEnumerator SetUnitModelCoroutine()
	{
		// The previous model container is destroyed and a fresh empty one is made under
		// UnitModelRoot to receive the new model.
		if(CtrlObj.UnitModel != null)
		{
			Destroy(CtrlObj.UnitModel);
		}

		GameObject parent = new GameObject();
		parent.transform.SetParent(CtrlObj.UnitModelRoot.transform);
		parent.transform.localPosition = Vector3.zero;
		parent.transform.localScale = Vector3.one;
		CtrlObj.UnitModel = parent;

		// The loader component is reused if present; its loading icon is scaled by 120 and put on
		// layer 27, the same layer the model is put on below.
		UIAssetLoadController assetLoader = CtrlObj.UnitModelRoot.GetComponent<UIAssetLoadController>();
		if(assetLoader == null) assetLoader = CtrlObj.UnitModelRoot.AddComponent<UIAssetLoadController>();
		assetLoader.LoadUIsize = LoadingController.LOAD_UI_SIZE.L48x48BC;
		GameObject loading = assetLoader.MakeAssetLoadingObj(assetLoader.LoadUIsize, CtrlObj.UnitModelRoot.transform, null);
		loading.transform.localPosition += new Vector3(0, 1, 5);
		loading.transform.localScale = new Vector3(120, 120, 1);
		Transform[] children = loading.GetComponentsInChildren<Transform>(true);
		foreach(Transform child in children)
		{
			child.gameObject.layer = 27;
		}

		// モデルとモーション、武器（デフォルト）をロード
		UnitAssetPath unitAsset = new UnitAssetPath(
			CtrlData.Data.unitDM.id,
			Singleton<GameDataManager>.Instance.userUnitData.Data[CtrlData.Data.id].skin_id
		);
		// An empty first main weapon slot (id 0) loads with weapon 0; otherwise the user's weapon
		// record supplies its master weapon_id.
		int weapon_id = (CtrlData.Data.main_weapon_ids[0] != 0) ? Singleton<GameDataManager>.Instance.userWeaponData.Data[CtrlData.Data.main_weapon_ids[0]].weapon_id : 0;
		// The skin passed to the loader is read from GameDataManager's user unit data for this
		// unit id, not from CtrlData.SkinID.
		UnitAndWeapon unitBundle = Singleton<UnitLoader>.Instance.LoadUnitSpecificAnimAndEmotionAndWeapon(unitAsset, weapon_id, null, null, true, true, parent);
		while(!unitBundle.IsDone) yield return 0;
		// On timeout the coroutine ends here, leaving the empty container and the loading icon in
		// place.
		if(unitBundle.IsTimeout) yield break;
		
		GameObject unitModel = unitBundle.UnitObj;

		// The scale follows the unit master size: a size of 1.5 gives a local scale of 180, 180,
		// 1.
		float size = CacheManager.UnitMasterData[CtrlData.Data.unitDM.id.ToString()].size.ToSingle();
		unitModel.transform.SetParent(CtrlObj.UnitModel.transform);
		// The model is parked at 1000, 1000 for one frame and only then moved to 0, -82 further
		// down.
		unitModel.transform.localPosition = new Vector3(1000, 1000, 5);
		unitModel.transform.localRotation = Quaternion.Euler(0, 180, 0);
		unitModel.transform.localScale = new Vector3(120 * size, 120 * size, 1);

		// The shadow is a child of the model, so it moves and scales with it.
		GameObject shadow = (GameObject)Instantiate(CtrlObj.UnitShadowPre);
		shadow.transform.SetParent(unitModel.transform);
		shadow.transform.localPosition = new Vector3(0, 0, -1);
		shadow.transform.localScale = Vector3.one;

		Animator anim = unitModel.GetComponent<Animator>();
		if(anim != null)
		{
			anim.SetBool("WorldSpaceEffect", false);
			anim.SetBool("UniqueEff_off", true);
		}

		Transform[] children2 = unitModel.GetComponentsInChildren<Transform>(true);
		foreach(Transform child in children2)
		{
			child.gameObject.layer = 27;
		}

		yield return 0;

		unitModel.transform.localPosition = new Vector3(0, -82, 5);

		// The loading icon is removed only after the model has reached its final position.
		assetLoader.DestroyAssetLoadParentObj();
	}

	/// <summary>
	/// 背景をロードします
	/// </summary>
	public IEnumerator AssetLoadBg()
	{
		// A loading icon is shown on MaskBG while the background texture bundle downloads.
		UIAssetLoadController assetLoader = CtrlObj.MaskBG.GetComponent<UIAssetLoadController>();
		if(assetLoader == null) assetLoader = CtrlObj.MaskBG.AddComponent<UIAssetLoadController>();
		assetLoader.MakeAssetLoadingObj(LoadingController.LOAD_UI_SIZE.L128x128B1136x1136, CtrlObj.MaskBG.transform, null);

		using(NetworkManager.NetworkResponse nm = Singleton<NetworkManager>.Instance.LoadAssetBundle("/Image/Ui_bg/bu0003_tex", false, false, 0, string.Empty))
		{
			while(!nm.IsDone) yield return 0;
			if(nm == null || nm.AssetBundle == null) yield break;
			SpriteRenderer sr = CtrlObj.MaskBG.GetComponent<SpriteRenderer>();
			// The bundle result is cast to Texture2D and wrapped in a sprite that covers the whole
			// texture, with its pivot at the center and 100 pixels per unit.
			Texture2D texture = (Texture2D)nm.AssetBundle;
			Rect rect = new Rect(0f, 0f, texture.width, texture.height);
			Sprite sp = Sprite.Create(texture, rect, new Vector2(0.5f, 0.5f), 100);
			sr.sprite = sp;
			assetLoader.DestroyAssetLoadParentObj();
		}
	}

	/// <summary>
	/// 全スキンボタンの情報を入れます。
	/// </summary>
	public void SetSkinList()
	{

		// 通常衣装のスキンボタンを表示
		this.InstanceBase(0);


		// Skin 0 is the default outfit and always gets a button; after it comes one button per
		// skin id the user owns for this unit's master id, if any are recorded.
		if(Singleton<GameDataManager>.Instance.userSkinData.Data.ContainsKey(CtrlData.Data.unitDM.id))
		{
			foreach(int lKey in Singleton<GameDataManager>.Instance.userSkinData.Data[CtrlData.Data.unitDM.id])
			{
				this.InstanceBase(lKey);
			}
		}
	}

	/// <summary>
	/// キャラクタースキンボタンを生成します
	/// </summary>
	/// <param name="skin_id">スキンID</param>
	private void InstanceBase(int skin_id)
	{
		// Each button is created under CtrlObj.Content and receives the current unit data.
		UnitSkinBaseController lController = CtrlInstance.InstanceSkinListBase().GetComponent<UnitSkinBaseController>();
		lController.SkinID = skin_id;
		lController.Data = CtrlData.Data;
		// When a button changes the skin, the unit is read again by id, every button's data is
		// refreshed, and the model is reloaded, which cancels any load still running.
		lController.UpdateAction = () =>
		{
			// 対象ユニットのデータを再取得
			CtrlData.Data = Singleton<GameDataManager>.Instance.userUnitData.Data[CtrlData.Data.id];

			// 他のスキンボタンのデータも更新
			foreach(var Base in CtrlData.SkinBaseDic)
			{
				Base.Value.UpdateData(CtrlData.Data);
			}

			// モデル再表示
			this.SetUnitModel();
		};

		lController.Init();

		// SkinBaseDic is keyed by skin id and Dictionary.Add throws on a repeated key, so each id
		// may appear only once per screen.
		CtrlData.SkinBaseDic.Add(skin_id, lController);
	}

}
