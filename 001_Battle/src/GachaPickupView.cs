/*
 * Shows one gacha prize as an illustration, an optional pickup image and a 3D model. Set stores
 * the Data and can destroy the current model, and Observe must follow it because it reads that
 * data. Observe stops earlier loads, then starts coroutines that fetch colour and alpha textures
 * into the illustration's material, the pickup texture, and either a unit model or a fixed dummy
 * body wearing the prize weapon. During model loads UnitParent is moved far away, and LateUpdate
 * makes BaseUnitParent, which holds the model, follow UnitParent's x and y every frame.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UniRx;

public class GachaPickupView : MonoBehaviour
{
	/// <summary>
	/// ユニット立ち絵描画用イメージコンポーネント
	/// </summary>
	public Image unitImage;
	/// <summary>
	/// 武器立ち絵描画用イメージコンポーネント
	/// </summary>
	public Image weaponImage;
	/// <summary>
	/// 立ち絵のローディング画像
	/// </summary>
	private GameObject mainLoading;
	/// <summary>
	/// ピックアップユニット用画像コンポーネント
	/// </summary>
	public RawImage pickupImage;
	/// <summary>
	/// ピックアップ画像のローディング画像
	/// </summary>
	private GameObject pickupLoading;
	/// <summary>
	/// ユニットモデルの親オブジェクト
	/// </summary>
	public GameObject UnitParent;
	/// <summary>
	/// モデルユニット用の親
	/// </summary>
	public GameObject BaseUnitParent;
	/// <summary>
	/// 後ろに表示される台座
	/// </summary>
	public GameObject backBase;
	/// <summary>
	/// 表示モデル
	/// </summary>
	private GameObject unitModel;
	/// <summary>
	/// ユニット装備の武器モデル
	/// </summary>
	private GameObject mainWeaponModel;
	/// <summary>
	/// ユニット装備のサブ武器モデル
	/// </summary>
	private GameObject subWeaponModel;
	/// <summary>
	/// ローディングモデル
	/// </summary>
	private GameObject unitLoading;
	/// <summary>
	/// 台座アイテム用の位置情報
	/// </summary>
	private Vector3 unitPos;
	/// <summary>
	/// インスタンスワールド座標
	/// </summary>
	private Vector3 unitInstanceWorldPosition;
	/// <summary>
	/// ビューに表示する情報
	/// </summary>
	protected Data data;
	/// <summary>
	/// 再生アニメーション名のリスト
	/// </summary>
	private List<string> animationNames = new List<string>();

	/// <summary>
	/// ↑の画像コンポーネントを選択
	/// </summary>
	public Image MainImage
	{
		// Weapon picks weaponImage; every other category picks unitImage.
		get { return data.type == GachaCategory.Weapon ? weaponImage : unitImage; }
	}

	void Start()
	{
		// The local position is kept so loadUnit and loadWeapon can put UnitParent back after
		// moving it to (999,999,999).
		unitPos = UnitParent.transform.localPosition;
		unitInstanceWorldPosition = UnitParent.transform.position;
		// Image.material（CanvasRendererの）はインスタンスリークの原因になるようなので手動でインスタンス化します
		// https://unity3d.com/jp/support/documentation/Manual/MaterialsAndShaders.html で
		// if you access renderer.material in a script, rendererResult.materialInstance is automatically created.
		// と説明されているので
		// https://docs.unity3d.com/ja/current/ScriptReference/Renderer-material.html には
		// it will automatically create a copy of the material and assign it to the renderer.
		// ですが、こちらをコーリングしても意味はなかったので、明示的にインスタンス化しています
		unitImage.material = new Material(unitImage.material);
		// loadMainTex writes _MainTex and _AlphaTex on these per-view copies, not on the shared
		// material assets.
		weaponImage.material = new Material(weaponImage.material);
	}

	private string mainTexPath(int id)
	{
		// Scout uses the upper-body path and every other category the weapon path; ids are padded
		// to four digits, so id 12 gives ".../wt0012" for a weapon.
		string format = data.type == GachaCategory.Scout ?
			"/Image/illust/UpperBody_1024/un{0:D4}_up" :
			"/Image/illust/Wepon/wt{0:D4}";
		return String.Format(format, id);
	}

	/// <summary>
	/// 表示情報をセット
	/// </summary>
	public void Set(Data data)
	{
		// The reset runs before the new data is stored; without it the load coroutines keep the
		// existing model, since they return early while unitModel is set.
		if (data.isModelReset)
		{
			resetModel();
		}
		this.data = data;
	}

	/// <summary>
	/// モデルの削除と状態リセット
	/// </summary>
	private void resetModel()
	{
		Destroy(unitModel);
		// Clearing the field is what lets the next load build a new model.
		unitModel = null;
	}

	/// <summary>
	/// 値を見て描画を変更します
	/// </summary>
	public void Observe()
	{
		// Cancels coroutines from an earlier Observe so a slow earlier load cannot overwrite the
		// new data's images or model.
		StopAllCoroutines();

		weaponImage.gameObject.SetActive(data.type == GachaCategory.Weapon);
		unitImage.gameObject.SetActive(data.type == GachaCategory.Scout);
		// メイン立ち絵
		Image img = data.type == GachaCategory.Weapon ? weaponImage : unitImage;
		{
			// The loader is always looked up on unitImage, even when the target is weaponImage,
			// and the main image loads only if that component exists.
			UIAssetLoadController loader = unitImage.GetComponent<UIAssetLoadController>();
			if (loader != null)
			{
				// The path is used only by the weapon branch of loadMainTex; the scout branch
				// builds its paths from IconLoader.
				StartCoroutine(loadMainTex(loader, mainTexPath(data.id), img));
			}
		}
		{
			UIAssetLoadController loader =  pickupImage.GetComponent<UIAssetLoadController>();
			if (loader != null)
			{
				// An empty pickupTexPath leaves the pickup image hidden.
				StartCoroutine(loadPickupTex(loader, data.pickupTexPath));
			}
		}
		// 3Dモデル
		modelLoad(data.id);
		// 背景台座
		if (backBase != null)
		{
			// The pedestal is shown only for Scout.
			backBase.SetActive(data.type == GachaCategory.Scout);
		}
	}

	/// <summary>
	/// メイン立ち絵を読み込み
	/// </summary>
	private IEnumerator loadMainTex(UIAssetLoadController loader, string path, Image target)
	{
		// Removes the spinner left by an earlier, possibly stopped, run before making a new one.
		if (mainLoading != null) Destroy(mainLoading);

		loader.LoadUIsize = LoadingController.LOAD_UI_SIZE.L64x64;
		mainLoading = loader.MakeAssetLoadingObj(loader.LoadUIsize, target.transform, null);

		NetworkManager.NetworkResponse alphaTex = null;
		NetworkManager.NetworkResponse colorTex = null;
		// The image stays hidden on an empty path or a load error, and is shown again only after
		// both textures are set.
		target.enabled = false;

		if (path == string.Empty)
		{
			yield break;
		}
		// Publish holds the single value until Connect; Observable.Return then emits
		// synchronously, so the matching branch has set alphaTex and colorTex by the time the loop
		// below reads them.
		var pub = Observable.Return(data).Publish();
		pub.Where(d => d.type == GachaCategory.Scout).Subscribe(d => {
			var info = new UnitAssetPath(d.id, 0);
			// Both scout paths come from IconLoader with UnitAssetPath(id, 0); the path argument
			// is not used here.
			alphaTex = NetworkManager.Instance.LoadAssetBundle(GameManager.Instance.IconLoader.GetAlfaUnitUpperBodyAssetPath(info));
			colorTex = NetworkManager.Instance.LoadAssetBundle(GameManager.Instance.IconLoader.GetUnitUpperBodyAssetPath(info));
		}).AddTo(gameObject);
		pub.Where(d => d.type == GachaCategory.Weapon).Subscribe(d => {
			// Suffixes pick the alpha and colour bundles, for example ".../wt0012_a_tex" and
			// ".../wt0012_c_tex".
			alphaTex =  NetworkManager.Instance.LoadAssetBundle(path + "_a_tex");
			colorTex =  NetworkManager.Instance.LoadAssetBundle(path + "_c_tex");
		}).AddTo(gameObject);
		pub.Connect();
		// Polled once a frame until both requests finish.
		while (!alphaTex.IsDone || !colorTex.IsDone)
		{
			yield return null;
		}

		// On an error of either request the method ends with the image still hidden.
		if (alphaTex.Error !=  null || colorTex.Error != null)
		{
			yield break;
		}

		// ロード完了して画像セット
		Texture2D tex = colorTex.AssetBundle as Texture2D;
		Rect rect = new Rect(0f, 0f, tex.width, tex.height);
		// The sprite covers the whole texture, pivot centred, one pixel per unit.
		Sprite sp = Sprite.Create(tex, rect, new Vector2(0.5f, 0.5f), 1f);
		target.sprite = sp;
		// The colour texture fills _MainTex and the alpha texture fills _AlphaTex on the material
		// copy made in Start.
		target.material.SetTexture("_MainTex", tex);
		target.material.SetTexture("_AlphaTex", alphaTex.AssetBundle as Texture2D);
		alphaTex.Dispose();
		colorTex.Dispose();

		Destroy(mainLoading);
		target.enabled = true;
	}

    /// <summary>
    /// ピックアップユニット画像をロード
    /// </summary>
	private IEnumerator loadPickupTex(UIAssetLoadController loader, string path)
	{
		if (pickupLoading != null) Destroy(pickupLoading);
		// The image is hidden during the load and is shown again at the end even after an error,
		// so the previous texture stays visible then.
		pickupImage.enabled = false;

		if (path == string.Empty)
		{
			yield break;
		}

		loader.LoadUIsize = LoadingController.LOAD_UI_SIZE.L64x64;
		pickupLoading = loader.MakeAssetLoadingObj(loader.LoadUIsize, pickupImage.transform, null);

		// The using block disposes the response once the texture has been taken or the error seen.
		using (var res = NetworkManager.Instance.LoadAssetBundle(path))
		{
			while (!res.IsDone)
			{
				yield return null;
			}

			if (res.Error == null)
			{
				pickupImage.texture = res.AssetBundle as Texture2D;
			}
		}

		Destroy(pickupLoading);
		pickupImage.enabled = true;
	}
		
	/// <summary>
	/// モデルのロード
	/// </summary>
	private void modelLoad(int id)
	{
		// Scout loads a unit model; every other category loads the dummy body with a weapon.
		if (data.type == GachaCategory.Scout)
		{
			StartCoroutine(loadUnit(id));
		}
		else
		{
			StartCoroutine(loadWeapon(id));
		}
	}

	/// <summary>
	/// ユニットモデルをロード
	/// </summary>
	private IEnumerator loadUnit(int id)
	{
		if (unitLoading != null) Destroy(unitLoading);

		UIAssetLoadController loader = UnitParent.GetComponent<UIAssetLoadController>();
		if (!loader)
		{
			loader = UnitParent.AddComponent<UIAssetLoadController>();
		}
		// The spinner goes under UnitParent's parent so it stays in view while UnitParent itself
		// is moved away.
		unitLoading = loader.MakeAssetLoadingObj(LoadingController.LOAD_UI_SIZE.L64x64, UnitParent.transform.parent, null);

		// The spinner's local position takes BaseUnitParent's world x and z and its world y plus
		// 100.
		unitLoading.transform.localPosition = new Vector3(BaseUnitParent.transform.position.x, BaseUnitParent.transform.position.y + 100f, BaseUnitParent.transform.position.z);
		// Moving UnitParent far off also moves BaseUnitParent, because LateUpdate copies
		// UnitParent's world x and y onto it, so the model builds out of view.
		UnitParent.transform.position = new Vector3(999f, 999f, 999f);

		// Waits for the nested coroutine to finish before removing the spinner and restoring
		// UnitParent's position saved in Start.
		yield return StartCoroutine(loadUnitCoroutine(id));

		Destroy(unitLoading);
		UnitParent.transform.localPosition = unitPos;
	}

	/// <summary>
	/// ユニットモデル処理
	/// </summary>
	private IEnumerator loadUnitCoroutine(int id)
	{
		// An existing model is kept; only Set with isModelReset clears it.
		if (unitModel != null) yield break;

		var unitAsset = new UnitAssetPath(id, 0);
		var unit = Singleton<UnitLoader>.Instance.LoadUnitSpecificAnim(unitAsset, null, true);

		while (!unit.IsDone)
		{
			yield return null;
		}

		// The size from unit master data, keyed by the id as a string, scales x and y; z stays 1.
		float size = Convert.ToSingle(CacheManager.UnitMasterData[id.ToString()].size);
		unitModel = unit.InstantiateModel(true);
		unitModel.transform.SetParent(BaseUnitParent.transform);
		unitModel.transform.localPosition = new Vector3(0f, 0f, 0f);
		unitModel.transform.localRotation = Quaternion.Euler(0f, 180f, 0f);
		unitModel.transform.localScale = new Vector3(size, size, 1f);

		//子オブジェクトで描画されるためHierarchy, LateUpdate包括的な手法として子もレイヤーを子に適用する
		SetLayerRecursively(unitModel, unitModel.transform.root.gameObject.layer);
		// Waits one frame before the caller removes the spinner.
		yield return null;
	}

	/// <summary>
	/// 武器を着けるためのダミーモデルのロード
	/// </summary>
	private IEnumerator loadWeaponDummyUnit()
	{
		if (unitModel != null) yield break;

		// The body bundle name is fixed: the format with 1 gives "gd0001_pre".
		var unit = NetworkManager.Instance.LoadAssetBundle(string.Format("gd{0:D4}_pre", 1));
	
		while (!unit.IsDone)
		{
			yield return null;
		}
	
		unitModel = Instantiate(unit.AssetBundle as GameObject) as GameObject;
		unitModel.transform.SetParent(BaseUnitParent.transform);
		unitModel.transform.localPosition = new Vector3(0f, 0f, 0f);
		unitModel.transform.localRotation = Quaternion.Euler(0f, 180f, 0f);
		unitModel.transform.localScale = new Vector3(1f, 1f, 1f);
	
		// The response is disposed once the instance exists.
		unit.Dispose();
	
		// Names are rebuilt in the Animation component's enumeration order; loadWeapon indexes
		// this list by job.
		animationNames.Clear();
		Animation anim = unitModel.GetComponent<Animation>();
		if (anim == null)
		{
			yield break;
		}
		foreach(AnimationState buf in anim)
		{
			animationNames.Add(buf.name);
		}
	}

	/// <summary>
	/// 武器モデルをロード
	/// ロード済みのというかマスターの中にあるやつ
	/// </summary>
	private IEnumerator loadWeapon(int id)
	{
		if (unitLoading != null) Destroy(unitLoading);
		UIAssetLoadController loader = UnitParent.GetComponent<UIAssetLoadController>();
		if (!loader)
		{
			loader = UnitParent.AddComponent<UIAssetLoadController>();
		}
		unitLoading = loader.MakeAssetLoadingObj(LoadingController.LOAD_UI_SIZE.L64x64, UnitParent.transform.parent, null);

		unitLoading.transform.localPosition = new Vector3(BaseUnitParent.transform.position.x, BaseUnitParent.transform.position.y + 100f, BaseUnitParent.transform.position.z);
		UnitParent.transform.position = new Vector3(999f, 999f, 999f);
		
		// Body and weapon load at the same time; the weapon is awaited first, then the body
		// coroutine if it is still running.
		var unitCoroutine = StartCoroutine(loadWeaponDummyUnit());
		var weapon = Singleton<UnitLoader>.Instance.LoadWeapon(data.id);

		while( !weapon.IsDone)
		{
			yield return null;
		}

		yield return unitCoroutine;

		// The body's own weapon and sub-weapon children are removed so only the prize weapon
		// shows. FindChild returns null when a child is missing, and that child is then skipped.
		GameObject currentMainWeapon = unitModel.transform.FindChild("weapon") != null ? unitModel.transform.FindChild("weapon").gameObject : null;
		GameObject currentSubWeapon = unitModel.transform.FindChild("sub_weapon") != null ? unitModel.transform.FindChild("sub_weapon").gameObject : null;
		if (currentMainWeapon != null)
		{
			Destroy(currentMainWeapon);
		}
		if (currentSubWeapon != null)
		{
			Destroy(currentSubWeapon);
		}

		// A temporary weapon instance supplies the weapon and sub_weapon children, which move onto
		// the body; the rest of the instance is destroyed afterwards.
		GameObject model = Instantiate(weapon.WeaponAsset) as GameObject;
		Transform mainWeapon = model.transform.FindChild("weapon");
		Transform subWeapon = model.transform.FindChild("sub_weapon");

		mainWeapon.SetParent(unitModel.transform);
		subWeapon.SetParent(unitModel.transform);

		if (unitModel == null)
		{
			yield break;
		}

		// Weapon renderers get one shared material, and their scale is set against the body's
		// scale.
		setWeaponMaterial(mainWeapon, unitModel);
		setWeaponMaterial(subWeapon, unitModel);

		mainWeaponModel = mainWeapon.gameObject;
		subWeaponModel = subWeapon.gameObject;

		// Zero local position puts both weapons at the body's origin.
		mainWeaponModel.transform.localPosition = Vector3.zero;
		subWeaponModel.transform.localPosition = Vector3.zero;
		Destroy(model);

		Animation animation = unitModel.GetComponent<Animation>();
		// The job value is the index: job 2 plays the third collected name, and nothing plays if
		// the list is shorter.
		if (animation != null && animationNames.Count > (int)data.job)
		{
			animation.Play(animationNames[(int)data.job]);
		}

		//子オブジェクトで描画されるためHierarchy, LateUpdate包括的な手法として子もレイヤーを子に適用する
		SetLayerRecursively(unitModel, unitModel.transform.root.gameObject.layer);
		yield return null;

		Destroy(unitLoading);
		// Restores UnitParent to the local position saved in Start, bringing the model back into
		// view.
		UnitParent.transform.localPosition = unitPos;
	}

	private void setWeaponMaterial(Transform weaponTransform, GameObject unitModel)
	{
		// All descendants, including inactive ones, are searched; the first renderer with a
		// material sets useMaterial, and every later renderer is given it.
		Transform[] children = weaponTransform.GetComponentsInChildren<Transform> (true);

		Material useMaterial = null;
		foreach (Transform cTransform in children) {
			if (cTransform.GetComponent<Renderer> () == null || cTransform.GetComponent<Renderer> ().material == null) {
				continue;
			}
			if (useMaterial != null) {
				cTransform.GetComponent<Renderer> ().material = useMaterial;
			} else {
				useMaterial = cTransform.GetComponent<Renderer> ().material;
			}
		}
		foreach (Transform target1 in weaponTransform) {
			foreach (Transform target2 in target1){
				bool skip = ((target2.GetComponent<Renderer>() == null) || (target2.GetComponent<Renderer>().material == null));
				if(skip){
					continue;
				}
				// Only children of direct children with a renderer are rescaled: local (1,1,1)
				// under a body scaled (2,2,1) becomes (0.5,0.5,1); z is left alone.
				target2.localScale = new Vector3(target2.localScale.x / unitModel.transform.localScale.x, target2.localScale.y / unitModel.transform.localScale.y, target2.localScale.z);
			}
		}
	}

	/// <summary>
	/// インスタンスワールド座標の更新
	/// </summary>
	void LateUpdate()
	{
		//インスタンスからワールド座標を取得
		unitInstanceWorldPosition = UnitParent.transform.position;

		if (BaseUnitParent != null)
		{
			// The model holder follows UnitParent's world x and y with z fixed at -1, including
			// during the far-off move at load time.
			BaseUnitParent.transform.position = new Vector3(unitInstanceWorldPosition.x, unitInstanceWorldPosition.y, -1f);
		}
		return;
	}

	private void SetLayerRecursively(GameObject self, int layer)
	{
		// Sets the layer on the object, then recurses depth-first into every child.
		self.layer = layer;
		foreach (Transform n in self.transform)
		{
			SetLayerRecursively(n.gameObject, layer);
		}
	}

	/// <summary>
	/// ビューに表示する情報
	/// </summary>
	public class Data
	{
		/// <summary>
		/// ユニットまたは武器のID
		/// </summary>
		public int id;
		/// <summary>
		/// ピックアップかどうか
		/// </summary>
		public bool isPickup;
		/// <summary>
		/// ピックアップ画像のパス
		/// </summary>
		public string pickupTexPath;
		/// <summary>
		/// 装備武器のインデックス
		/// </summary>
		public Job job;
		/// <summary>
		/// モデルの再生成が必要かどうか
		/// ページが切り替わる、武器、ユニットが送られたらリセットをかける
		/// ステップ毎はリセット不要
		/// </summary>
		public bool isModelReset;
		/// <summary>
		/// ユニット/武器...GachaType
		/// </summary>
		public GachaCategory type;
	}
}
