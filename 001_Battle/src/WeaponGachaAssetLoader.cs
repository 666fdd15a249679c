/*
 * Queues asset bundle loads for gacha weapon textures and the stage prefab, runs them as parallel
 * coroutines through NetworkManager, and shows combined asset and sound progress in the loading
 * popup. Callers queue requests with AddRequestTexDrawWeapon and AddRequestPrefab, then run
 * LoadAllRequestedAsset, LoadAllSound and UpdateAllProgress. When a download fails, isErrorAsset
 * makes the remaining loads stop, and a popup either restarts LoadAllRequestedAsset by name or
 * switches to the Mypage scene. UpdateAllProgress clears requestList once progress is complete,
 * while dicTexWeapon keeps loaded textures between batches.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

// アセットバンドル周りのロード処理
public class WeaponGachaAssetLoader : SingletonMonoBehaviour<WeaponGachaAssetLoader>
{
	public class AssetLoadInfo{
		public string path;
		public System.Action<UnityEngine.Object, int> callback;
		public int index;
		public AssetLoadInfo(string path, System.Action<UnityEngine.Object, int> callback = null, int index = 0){
			this.path = path;
			this.callback = callback;
			this.index = index;
		}
	}

	int loadCountAsset = 0;
	bool isErrorAsset = false;

	//ロードするアセットの情報。
	List<AssetLoadInfo> requestList = new List<AssetLoadInfo>();

	//ロード時の情報取得用。
	List<NetworkManager.NetworkResponse> resList = new List<NetworkManager.NetworkResponse>();

	// プロパティ
	public GameObject prefabWeaponGachaStageSet{ get; private set; }
	public Dictionary<int, Texture2D> dicTexWeapon{ get; private set; }

	/// <summary>
	/// コンストラクタ
	/// </summary>

	WeaponGachaAssetLoader()
	{
		dicTexWeapon = new Dictionary<int, Texture2D>();
	}

	/// <summary>
	/// アセットローダーに排出武器画像のロードをリクエスト
	/// </summary>
	/// <param name="drawWeapon">ロード対象の武器ID</param>
	public void AddRequestTexDrawWeapon(List<int> drawWeapon)
	{
		for (var i = 0; i < drawWeapon.Count;  i++)
		{
			string path = "/Image/illust/Weapon/wt" + drawWeapon[i].ToString().PadLeft(4, '0');	
			// Each weapon uses two keys: id*2 for the _c texture and id*2+1 for the _a texture,
			// e.g. weapon 12 loads from path wt0012 into keys 24 and 25. Only textures already in
			// the dictionary are skipped, so an id listed twice is queued twice.
			if (!dicTexWeapon.ContainsKey(drawWeapon[i] * 2))
		 {
				this.requestList.Add(new AssetLoadInfo(path + "_c_tex", (tex, id)=>{
					dicTexWeapon[id * 2] = (Texture2D)tex;
				}, drawWeapon[i]));
			}
			if (!dicTexWeapon.ContainsKey(drawWeapon[i] * 2 + 1))
		 {
				requestList.Add(new AssetLoadInfo(path + "_a_tex", (tex, id)=>{
					dicTexWeapon[id * 2 + 1] = (Texture2D)tex;
				}, drawWeapon[i]));
			}
		}
	}

	/// <summary>
	/// アセットローダーに排出カメラプレハブのロードをリクエスト
	/// </summary>
	public void AddRequestPrefab()
	{
		this.requestList.Add(new AssetLoadInfo("/Gacha/Ensyutsu/gw0001_pre", (obj, i)=>{
			prefabWeaponGachaStageSet = (GameObject)obj;
		}));
	}

	/// <summary>
	/// アセットローダーにリクエストした全てのリソースをロードします。
	/// </summary>
	/// <returns>The all requested asset.</returns>
	public IEnumerator LoadAllRequestedAsset()
	{
		isErrorAsset = false;
		loadCountAsset = 0;

		resList.Clear();

		// A restart resets the count and reloads every request, including ones that had already
		// finished.
		for (int i = 0; i < requestList.Count; i++){
			if( isErrorAsset ){
				continue;
			}
			StartCoroutine(LoadAsset(requestList[i]));
		}
		// A failed load is not counted, so this loop keeps waiting until a restart lets every
		// request succeed.
		while( loadCountAsset < requestList.Count ){
			yield return 0;
		}
	}

	/// <summary>
	/// アセットのロード処理
	/// </summary>
	/// <returns>The asset.</returns>
	/// <param name="info">取得対象のアセット情報</param>
	private IEnumerator LoadAsset(AssetLoadInfo info)
	{
		if( isErrorAsset ){
			yield break;
		}
		// The response is disposed when this block ends, after the callback; resList still holds
		// it so its progress can be read.
		using(var res = Singleton<NetworkManager>.Instance.LoadAssetBundle(info.path, false, false, 0, string.Empty))
		{
			resList.Add(res);
			while (!res.IsDone)
			{
				yield return 0;
			}
			// After the first error, loads that finish later leave quietly, so only one popup
			// appears.
			if( isErrorAsset ){
				yield break;
			}
			if (res.Error != null) {
				isErrorAsset = true;
				if(res.isTimeout){
					StartCoroutine(makeTimeoutPopup("LoadAllRequestedAsset"));
				}else{
					StartCoroutine(makeRetryPopup("LoadAllRequestedAsset"));
				}
			} else {
				if(res.AssetBundle != null && info.callback != null){
					info.callback(res.AssetBundle, info.index);
				}
				loadCountAsset++;
			}
		}
	}

	/// <summary>
	/// 「通信エラーによるロード」のポップアップ表示
	/// </summary>
	/// <returns></returns>
	private IEnumerator makeRetryPopup(string AllLoadFuncName){
		bool isEnd = false;
		this.StopCoroutine(AllLoadFuncName); // ロード処理を一旦止める。
		Singleton<GameUIManager>.Instance.ctrlPopup.MakeGetRetryPopup(new NetworkManager.NetworkRequest(), (request)=>{
			isEnd = true;
		});
		while(!isEnd){
			yield return 0;
		}
		// Waits briefly after the popup closes before restarting the load.
		yield return new WaitForSeconds(0.3f);
		StartCoroutine(AllLoadFuncName); // ロード処理を再開
	}

	/// <summary>
	/// 「タイムアウトによるロード失敗」のポップアップ表示
	/// </summary>
	/// <returns></returns>
	private IEnumerator makeTimeoutPopup(string AllLoadFuncName){
		bool isEnd = false;
		this.StopCoroutine(AllLoadFuncName); // ロード処理を一旦止める。
		Singleton<GameUIManager>.Instance.ctrlPopup.MakeTimeoutPopup("ホームへ", ()=>{
			isEnd = true;
			StartCoroutine(AllLoadFuncName);
		}, ()=>{
			isEnd = true;
			Singleton<GameSceneManager>.Instance.ChangeScene(SCENE_NAME.Mypage);
		});
		while(!isEnd){
			yield return 0;
		}
	}


	// ここから下: SE / VOICE のロード


	// ロードするsoundの総数
	int requestSound = 1;

	// ロードするsoundの情報
	Dictionary<int, float> progressListSound = new Dictionary<int, float>();

	/// <summary>
	/// 全てのサウンドデータの読み込み
	/// </summary>
	/// <returns></returns>
	public IEnumerator LoadAllSound()
	{
		progressListSound.Clear();

		StartCoroutine(LoadSE());

		float progress = 0.0f;

		// Each sound entry reaches 1.0 when it is done, so loading ends when the sum equals the
		// entry count. LoadSE adds its entry before its first yield, so the count is already 1
		// here.
		while(progress < progressListSound.Count){

			progress = 0.0f;

			for(int i = 0; i < progressListSound.Count; i++){
				progress += progressListSound[i];
			}

			yield return 0;
		}
	}

	/// <summary>
	/// 武器ガチャSEのロード
	/// </summary>
	/// <returns></returns>
	private IEnumerator LoadSE()
	{
		progressListSound.Add(0, 0.0f);
		//リクエストを設定
		yield return StartCoroutine(Singleton<CriSoundInstaller>.Instance.BindWeaponGachaSE(()=>{
			Singleton<CriSoundLoader>.Instance.LoadWeaponGacheSE();
			progressListSound[0] =1.0f;
		}));
	}


	/// <summary>
	/// アセットとサウンドの読み込み状況を更新
	/// </summary>
	/// <returns></returns>
	public IEnumerator UpdateAllProgress() {
		List<int> unitIdList = SingletonMonoBehaviour<GachaDataBase>.Instance.GetDrawUnitIdList();
		float par = 0.0f;
		// Runs until the ratio reaches 1 and every asset is counted; while an error is pending the
		// popup value stays unchanged.
		while(par < 1.0f || this.loadCountAsset < requestList.Count){
			yield return 0;

			if(isErrorAsset){ 
				continue;
			}

			float progress = 0f;

			// requestList
			for(int i = 0; i < resList.Count; i++){
				// A failed response adds nothing. The divisor counts each request plus the sound
				// total, e.g. 4 requests give 4 + 1 = 5.
				progress += (resList[i].Error == null) ? resList[i].progress + resList[i].commonProgress : 0f;
			}

			// DL進捗
			for(int i = 0; i < progressListSound.Count; i++){
				progress += progressListSound[i];
			}
			par = progress / (requestList.Count + requestSound);

			// ロード進捗
			Singleton<GameUIManager>.Instance.ctrlLoading.SetLoadingMediumPopupView(par);
		}
		// Clearing here lets the next batch start from an empty list.
		requestList.Clear();
	}
}
