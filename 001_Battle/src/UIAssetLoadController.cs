/*
 * Loads texture bundles into this object's Image, or into its RawImage if it has no Image, while a
 * loading indicator prefab sits under a holder child. Load and LoadMypageBanner first hide the
 * graphic by zeroing its alpha and rebuild the indicator. They then stop the previous load kept in
 * coroutine and start a new one only while the object is active in the hierarchy; on success they
 * remove the indicator and restore alpha. LoadWithAlpha fetches a colour texture and an alpha
 * texture in parallel into the material's _MainTex and _AlphaTex.
 */
using UnityEngine;
using System.Collections;
using UniRx;
using UniRx.Triggers;

public class UIAssetLoadController : MonoBehaviourCustom
{

	/// <summary>
	/// Cast to int as the index into ctrlLoading.loadPrefabs, which chooses the indicator prefab
	/// that the load methods create.
	/// </summary>
	public LoadingController.LOAD_UI_SIZE	LoadUIsize;

	/// <summary>
	/// loadObj is the indicator instance and parentObj is the empty holder it sits under; both are
	/// destroyed and rebuilt on each load.
	/// </summary>
	private GameObject	loadObj	= null;
	private GameObject	parentObj = null;
	/// <summary>
	/// Only single-file loads are stored here, so a new Load or LoadMypageBanner can stop the
	/// earlier one; alpha loads are not tracked.
	/// </summary>
	private IEnumerator	coroutine = null;


	/// <summary>
	/// Builds the holder under parent at zero position and unit scale, places a new indicator under
	/// it and hands the holder's transform to action for extra setup. Earlier objects are not
	/// removed here, so callers in this class clear them first.
	/// </summary>
	public GameObject MakeAssetLoadingObj(LoadingController.LOAD_UI_SIZE LoadUIsize, Transform parent,
		System.Action<Transform> action = null)
	{
		parentObj = new GameObject();
		parentObj.transform.SetParent( parent );
		parentObj.transform.localPosition = Vector3.zero;

		parentObj.transform.localScale = Vector3.one;

		GameObject	go	= (GameObject)GameObject.Instantiate( Singleton<GameUIManager>.Instance.ctrlLoading.loadPrefabs[(int)LoadUIsize] );
		go.transform.SetParent( parentObj.transform );
		go.transform.localPosition = Vector3.zero;
		go.transform.localScale = Vector3.one;
		loadObj = go;

		// Disabling the indicator, for example by deactivating this object, destroys it; the
		// holder remains.
		loadObj.OnDisableAsObservable().Subscribe( _ => { DestroyAssetLoadObj(); } );

		if (action != null)
			action(parentObj.transform);

		return parentObj;
	}

	/// <summary>
	/// Same construction, but any previous holder and indicator are destroyed first and no disable
	/// hook is attached, so the indicator survives deactivation.
	/// </summary>
	public GameObject MakeAssetLoadingObjDontDestroyAtNotActive(LoadingController.LOAD_UI_SIZE LoadUIsize, Transform parent,
		System.Action<Transform> action = null)
	{
		if (loadObj != null)
			Destroy(loadObj);
		if (parentObj != null)
			Destroy(parentObj);
		loadObj		= null;
		parentObj	= null;

		parentObj = new GameObject();
		parentObj.transform.SetParent( parent );
		parentObj.transform.localPosition = Vector3.zero;

		parentObj.transform.localScale = Vector3.one;

		GameObject	go	= (GameObject)GameObject.Instantiate( Singleton<GameUIManager>.Instance.ctrlLoading.loadPrefabs[(int)LoadUIsize] );
		go.transform.SetParent( parentObj.transform );
		go.transform.localPosition = Vector3.zero;
		go.transform.localScale = Vector3.one;
		loadObj = go;
		if (action != null)
			action(parentObj.transform);

		return parentObj;
	}

	public void DestroyAssetLoadObj()
	{
		if (loadObj != null)
			Destroy(loadObj);
		loadObj = null;
	}

	public void DestroyAssetLoadParentObj()
	{
		if (loadObj != null)
			Destroy(loadObj);
		if (parentObj != null)
			Destroy(parentObj);
		loadObj		= null;
		parentObj	= null;
	}

	/// <summary>
	/// With notAlfaZero true, InitTex is skipped and the old picture stays visible during the load.
	/// With isEmptyImage false, a RawImage keeps its old texture but its alpha is still zeroed.
	/// </summary>
	public void Load( string FilePath, bool notAlfaZero = false, bool isEmptyImage = true )
	{
		// ロードUIの削除
		DestroyAssetLoadParentObj();

		//ロード前の初期化
		if( notAlfaZero == false ){
			InitTex( isEmptyImage );
		}

		// ロードUIの生成
		MakeAssetLoadingObj(LoadUIsize, transform);

		//通信を開始
		if(coroutine != null)
		{
			StopCoroutine(coroutine);
			coroutine = null;
		}
		// The callback runs only on success, so after a failure the graphic stays transparent
		// under the indicator.
		coroutine = LoadCoroutine(FilePath, false, 
			(result) => {
				//成功した場合の処理
				if(result == true){
					DestroyAssetLoadParentObj();
					SetEndTexColor();
				}
			});
		// Unity cannot start coroutines on an inactive object, so while inactive the load is only
		// stored and the indicator stays.
		if( gameObject.activeInHierarchy == true ){
			StartCoroutine(coroutine);
		}
	}

	/// <summary>
	/// Same as Load with both flags at their defaults, except that hash is passed on to the
	/// download.
	/// </summary>
	public void LoadMypageBanner( string FilePath, string hash)
	{
		// ロードUIの削除
		DestroyAssetLoadParentObj();

		//ロード前の初期化
		InitTex( true );

		// ロードUIの生成
		MakeAssetLoadingObj(LoadUIsize, transform);

		//通信を開始
		if(coroutine != null)
		{
			StopCoroutine(coroutine);
			coroutine = null;
		}
		coroutine = LoadCoroutine(FilePath, false, 
			(result) => {
				//成功した場合の処理
				if(result == true){
					DestroyAssetLoadParentObj();
					SetEndTexColor();
				}
			},hash);
		if( gameObject.activeInHierarchy == true ){
			StartCoroutine(coroutine);
		}
	}

	// アルファマット用の読み込み
	public void LoadWithAlpha( string FilePath, string alphaPath )
	{
		// ロードUIの削除
		DestroyAssetLoadParentObj();

		//ロード前の初期化
		InitTex(true);
		// Unlike Load, an inactive object returns here before the indicator is built.
		if( gameObject.activeInHierarchy == false ) return;

		// ロードUIの生成
		MakeAssetLoadingObj(LoadUIsize, transform);

		// 通信を開始
		StartCoroutine( LoadWithAlphaCoroutine(FilePath, alphaPath) );
	}

	/// <summary>
	/// Both downloads run side by side, and each callback flags its half. The loop polls every
	/// frame until both are done; one more frame passes before the indicator is removed and full
	/// alpha is applied.
	/// </summary>
	IEnumerator LoadWithAlphaCoroutine( string FilePath, string alphaPath )
	{
		bool	isColorEnd	= false;
		bool	isAlphaEnd	= false;

		//通信を開始（カラー画像）
		StartCoroutine(
				LoadCoroutine(FilePath, false,
						(result)=>{
							isColorEnd = true;
						})
			);
		//通信を開始（アルファ画像）
		StartCoroutine(
			LoadCoroutine(alphaPath, true, 
			(result) => {
				isAlphaEnd = true;
			}));

		//ロード完了まで待つ
		while( !(isColorEnd && isAlphaEnd) ){
			yield return 0;
		}
		yield return 0;

		// ロードUIの削除
		DestroyAssetLoadParentObj();
		SetEndTexWithAlpha();


		// 再度読み込み
		StartCoroutine(
			LoadCoroutine(FilePath, false,
			(result)=>{
				isColorEnd = true;
			})
		);
		//通信を開始（アルファ画像）
		StartCoroutine(
			LoadCoroutine(alphaPath, true, 
			(result) => {
				isAlphaEnd = true;
			}));
		gameObject.SetActive(false);
		gameObject.SetActive(true);
	}

	/// <summary>
	/// On failure this shows the asset error popup (back to the title) and ends without calling
	/// endAction, as AssetBundleManager does for a missing hash.
	/// </summary>
	IEnumerator LoadCoroutine(string filePath, bool isAlpha, System.Action<bool> endAction)
	{
		// Polls IsDone each frame, and the using block disposes the response when the coroutine
		// runs to its end or breaks. The texture is applied first, and endAction is called a frame
		// later with whether Error is null.
		NetworkManager.NetworkResponse nr = null;
		using( nr = Singleton<NetworkManager>.Instance.LoadAssetBundle(filePath, true, false) )
		{
			while (nr.IsDone == false)
			{
				yield return 0;
			}

			if (nr.Error == null && nr.AssetBundle != null){
				SetTex( nr.AssetBundle, isAlpha );
				yield return 0;		//危ないので一呼吸おく
			} else {
				// 失敗した場合はエラーポップアップ（タイトルへ戻る）
				Singleton<GameUIManager>.Instance.ctrlPopup.MakeForcedBackTitleErrorAsset();
				yield break;
			}

			if( endAction != null )
				endAction( nr.Error == null );
		}
	}

	/// <summary>
	/// Same as the overload above but passes hash to the download.
	/// </summary>
	IEnumerator LoadCoroutine(string filePath, bool isAlpha, System.Action<bool> endAction, string hash )
	{
		NetworkManager.NetworkResponse nr = null;
		using( nr = Singleton<NetworkManager>.Instance.LoadAssetBundle(filePath, true, false, 0, hash) )
		{
			while (nr.IsDone == false)
			{
				yield return 0;
			}

			if (nr.Error == null && nr.AssetBundle != null){
				SetTex( nr.AssetBundle, isAlpha );
				yield return 0;		//危ないので一呼吸おく
			} else {
				// 失敗した場合はエラーポップアップ（タイトルへ戻る）
				Singleton<GameUIManager>.Instance.ctrlPopup.MakeForcedBackTitleErrorAsset();
				yield break;
			}

			if( endAction != null )
				endAction( nr.Error == null );
		}
	}

	/// <summary>
	/// Image takes precedence: its sprite is always cleared and its alpha zeroed. A RawImage loses
	/// its texture only when isEmptyImage is set. With neither component, nothing changes.
	/// </summary>
	void InitTex( bool isEmptyImage )
	{
		var image = GetComponent<UnityEngine.UI.Image>();
		if (image != null)
		{
			image.sprite = null;
			var empcolor = image.color;
			empcolor.a = 0;
			image.color = empcolor;
			return;
		}

		var rawImg = GetComponent<UnityEngine.UI.RawImage>();
		if (rawImg != null)
		{
			if( isEmptyImage ){
				rawImg.texture = null;
			}
			var empcolor = rawImg.color;
			empcolor.a = 0;
			rawImg.color = empcolor;
		}
	}

	/// <summary>
	/// Makes the material's _Color transparent white and leaves the graphic's own colour untouched.
	/// </summary>
	void InitTexWithAlpha(){
		var image = GetComponent<UnityEngine.UI.Image>();
		if (image != null)
		{
			if (image.material != null)
			{
				image.material.SetColor("_Color", new Color(1,1,1,0)); 
			}
			return;
		}

		var rawImg = GetComponent<UnityEngine.UI.RawImage>();
		if (rawImg != null)
		{
			if (rawImg.material != null)
			{
				rawImg.material.SetColor("_Color", new Color(1,1,1,0)); 
			}
		}
	}

	/// <summary>
	/// Restores only alpha to 1 and keeps the colour's RGB.
	/// </summary>
	void SetEndTexColor(){
		var image = GetComponent<UnityEngine.UI.Image>();
		if (image != null)
		{
			var empcolor = image.color;
			empcolor.a = 1;
			image.color = empcolor;
			return;
		}

		var rawImg = GetComponent<UnityEngine.UI.RawImage>();
		if (rawImg != null)
		{
			var empcolor = rawImg.color;
			empcolor.a = 1;
			rawImg.color = empcolor;
		}
	}

	/// <summary>
	/// Sets both the graphic's alpha and the material's _Color to opaque white, undoing
	/// InitTexWithAlpha as well as InitTex.
	/// </summary>
	void SetEndTexWithAlpha(){
		var image = GetComponent<UnityEngine.UI.Image>();
		if (image != null)
		{
			var empcolor = image.color;
			empcolor.a = 1;
			image.color = empcolor;
			if (image.material != null)
			{
				image.material.SetColor("_Color", new Color(1,1,1,1)); 
			}
			return;
		}

		var rawImg = GetComponent<UnityEngine.UI.RawImage>();
		if (rawImg != null)
		{
			var empcolor = rawImg.color;
			empcolor.a = 1;
			rawImg.color = empcolor;
			if (rawImg.material != null)
			{
				rawImg.material.SetColor("_Color", new Color(1,1,1,1)); 
			}
		}
	}

	/// <summary>
	/// Image wins when both exist; otherwise the texture goes to the RawImage.
	/// </summary>
	void SetTex( UnityEngine.Object asset, bool isAlpha ){
		var image = GetComponent<UnityEngine.UI.Image>();
		if (image != null)
		{
			SetSprite( asset, image, isAlpha );
			return;
		}

		var rawImg = GetComponent<UnityEngine.UI.RawImage>();
		SetTex2D( asset, rawImg, isAlpha );
	}

	/// <summary>
	/// A colour texture becomes the Image sprite over its full size; for example, 512x256 gives
	/// rect (0,0,512,256), centre pivot, one pixel per unit. An alpha texture only sets the
	/// material's _AlphaTex.
	/// </summary>
	void SetSprite( UnityEngine.Object asset, UnityEngine.UI.Image img, bool isAlpha )
	{
		UnityEngine.Texture2D	assets	= (UnityEngine.Texture2D)asset;
		var rect = new Rect(0.0f,0.0f,(float)assets.width,(float)assets.height);
		var sprite	= Sprite.Create(assets, rect, new Vector2(0.5f, 0.5f), 1f);

		if( isAlpha == false ){
			img.sprite = sprite;
		}
		if (img.material != null)
		{
			if( isAlpha == false ){
				img.material.SetTexture("_MainTex", sprite.texture);
			}else{
				img.material.SetTexture("_AlphaTex", sprite.texture);
			}
		}
	}

	void SetTex2D( UnityEngine.Object asset, UnityEngine.UI.RawImage img, bool isAlpha )
	{
		if( isAlpha == false ){
			img.texture = (UnityEngine.Texture2D)asset;
		}
		if (img.material != null)
		{
			if( isAlpha == false ){
				img.material.SetTexture("_MainTex", (UnityEngine.Texture2D)asset);
			}else{
				img.material.SetTexture("_AlphaTex", (UnityEngine.Texture2D)asset);
			}
		}
	}

	void OnDestroy(){
	}
}
