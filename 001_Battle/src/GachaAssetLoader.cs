/*
 * Downloads and keeps the asset bundles the gacha screen and its draw presentation use:
 * backgrounds, fairy models and animation clips, cut-in and effect prefabs, door and unit
 * textures, unit bundles, voices and job icons. Many asset groups come in pairs, a path method
 * that appends bundle paths to assetLoadPathList and a loader that requests the same paths again
 * and stores the result in a dictionary or property. AllLoadCoroutine walks assetLoadPathList to
 * preload every registered path, counting successes in loadCount and tracking responses for
 * Progress; Init runs it first for the start-screen assets, then keeps the fairy models,
 * animations and main UI background. Parallel loads are tracked with lists or dictionaries of bool
 * flags, each coroutine setting its own slot when it finishes while the caller yields until no
 * false remains. Timeouts open a popup offering a retry or a move to the my-page scene, and
 * isError and isAssetLoadError hold back or cancel other loads meanwhile.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Every loader runs on this component through StartCoroutine, so destroying or deactivating its
/// GameObject stops all pending loads.
/// </summary>
public class GachaAssetLoader : SingletonMonoBehaviour<GachaAssetLoader>
{
    /// <summary>
    /// 0:演出背景
    /// 1:妖精
    /// 2:カットイン
    /// 3:演出本体
    /// 4:演出アイテム
    /// </summary>
    private enum PRODUCT_TYPE
    {
        /// <summary>
        /// Each value is used as an index into productPath, so the order here must match that
        /// array: BACK 0 selects the background prefix and ITEM 4 the item prefix.
        /// </summary>
        BACK = 0,
        FAIRY,
        CUT,
        PRODUCT,
        ITEM,
    }
    /// <summary>
    /// The numbers 2000 to 2006 double as animation bundle numbers: LoadFairyAnimAll casts each
    /// loop number to this enum, so us2004_ani becomes Search. The enum names are also the clip
    /// names registered on each fairy's Animation.
    /// </summary>
    public enum FairyAnimType
    {
        Idle = 2000,//待機
        Result = 2001,//リザルト
        OneStart = 2002,//召喚演出開始 1回
        TenStart = 2003,//召喚演出開始 10回
        Search = 2004,//検索
        Tutorial = 2005,//チュートリアル
        TapAnim = 2006,//タッチ時
    }

    /// <summary>
    /// Path prefixes indexed by PRODUCT_TYPE; the loaders append a four-digit id and a _pre or _tex
    /// suffix, for example BACK with id 1 gives /Gacha/Bg/gb0001_pre.
    /// </summary>
    private string[] productPath =
    {
        "/Gacha/Bg/gb",//背景
        "/Gacha/Fairy/gf",//妖精
        "/Gacha/Cut/gc",//カットイン
        "/Gacha/Ensyutsu/ge",//演出本体
        "/Gacha/Item/gi",//演出アイテム
    };

    /// <summary>ガチャの妖精モデル</summary>
    public Dictionary<int, UnityEngine.Object> FairyUnitModelDic = new Dictionary<int, UnityEngine.Object>();

    /// <summary>妖精のアニメーション</summary>
    public Dictionary<FairyAnimType, AnimationClip> FairyAnimDic = new Dictionary<FairyAnimType, AnimationClip>();

    /// <summary>ガチャで出現するユニットの立ち絵テクスチャ</summary>
    private Dictionary<long, Dictionary<int, Texture2D>> drawSpriteDic = new Dictionary<long, Dictionary<int, Texture2D>>();

    /// <summary>ガチャで出現するユニットのバンドル</summary>
    private Dictionary<int, UnitBundle> drawUnit = new Dictionary<int, UnitBundle>();

    /// <summary>演出の立ち絵テクスチャ</summary>
    private Dictionary<int, Texture2D> productDic = new Dictionary<int, Texture2D>();

    /// <summary>演出背景</summary>
    public GameObject productionBack { get; private set; }

    /// <summary>演出妖精</summary>
    public GameObject productionFairy { get; private set; }

    /// <summary>カットインの背景</summary>
    public GameObject productionCut { get; private set; }

    public GameObject productionMain { get; private set; }

    /// <summary>ガチャ演出本体</summary>
    public GameObject production { get; private set; }

    /// <summary>ガチャ演出アイテム（プリン、ガチャチケットなど）</summary>
    public GameObject productionItem { get; private set; }

    /// <summary>ガチャ演出涙のエフェクト</summary>
    public GameObject productionTear { get; private set; }

    /// <summary>デモ映像</summary>
    public GameObject moviePref { get; private set; }

    /// <summary>
    /// Completion flags for LoadUnitsTex, one slot per texture request; each LoadUnitTex sets its
    /// own index to true whether or not its load succeeded.
    /// </summary>
    private List<bool> loadEndList = new List<bool>();
    /// <summary>
    /// Completion flags for LoadProductUnitTex, one slot per unit id, set to true after each
    /// request ends.
    /// </summary>
    private List<bool> loadEndList2 = new List<bool>();

    /// <summary>戻り値なしでロードするためのリソースパス</summary>
    public List<string> assetLoadPathList = new List<string>();

    /// <summary>ロード済みの戻り値なし</summary>
    public int loadCount;

    /// <summary>エラーフラグ</summary>
    private bool isError;

    /// <summary>
    /// Responses started by LoadCoroutine during the current AllLoadCoroutine run; Progress sums
    /// over them, and AllLoadCoroutine clears the list at the start of each run.
    /// </summary>
    private List<NetworkManager.NetworkResponse> resList = new List<NetworkManager.NetworkResponse>();

    /// <summary>
    /// Multiplier applied to the summed progress in Progress.
    /// </summary>
    private int weight = 10;

    /// <summary>
    /// Filled by GetMainUI or RetryGetMainUI from the bu0012 background bundle.
    /// </summary>
    public Texture2D ScoutMainUIBg;

    /// <summary>
    /// Filled by GetWeaponMainBg or RetryGetWeaponMainBg from the bu0013 background bundle.
    /// </summary>
    public Texture2D WeaponMainUIBg;


    #region

    /// <summary>ガチャ画面で使用するガチャキャラマテリアル</summary>
    public Dictionary<int, Material> fairyMatDic = new Dictionary<int, Material>();

    /// <summary>エラーを飛ばすかどうか</summary>
    public bool isDebugError = true;

    /// <summary>ロード済みユニットIDのリスト</summary>
    private List<int> loadEndUnitList = new List<int>();

    /// <summary>ユニットバンドルのロード完了フラグ</summary>
    private List<bool> loadUnitBundleList = new List<bool>();

    /// <summary>
    /// Per-unit completion flags for LoadUnitVoices, indexed by position in the unit id list.
    /// </summary>
    private List<bool> loadUnitVoiceList = new List<bool>();

    /// <summary>ドアのテクスチャリスト</summary>
    public Dictionary<int, Texture2D> doorTexDic = new Dictionary<int, Texture2D>();

    /// <summary>
    /// Completion flags for the seven animation clip loads started by LoadFairyAnimAll.
    /// </summary>
    private List<bool> loadFairyAnimList = new List<bool>();

    /// <summary>
    /// Door completion flags keyed by door number 1 to 3, filled by LoadMaxRarityObj and set by
    /// LoadDoorTex.
    /// </summary>
    private Dictionary<int, bool> doorTexFlg = new Dictionary<int, bool>();

    /// <summary>
    /// Fairy model completion flags keyed by rarity 2 to 4; StartSceneLoad waits until none of them
    /// is false.
    /// </summary>
    private Dictionary<int, bool> failyAssetFlg = new Dictionary<int, bool>();

    public Texture2D doorAlphaTex;

    /// <summary>アセット読み込み時のエラーフラグ</summary>
    private bool isAssetLoadError;

    /// <summary>演出妖精テクスチャ</summary>
    public Dictionary<string, Texture2D> ensyutuFairyTexDic = new Dictionary<string, Texture2D>();

    /// <summary>
    /// Completion flags for LoadEnsyutuFairyList, indexed by position in its rarity list.
    /// </summary>
    private List<bool> ensyutuFairyEndFlg = new List<bool>();

    /// <summary>
    /// Job icon textures keyed by job id; the first successful load for an id is kept.
    /// </summary>
    public Dictionary<int, Texture2D> JobIconTexDic = new Dictionary<int, Texture2D>();

    /// <summary>
    /// Job logo textures keyed by job id; the first successful load for an id is kept.
    /// </summary>
    public Dictionary<int, Texture2D> JobLogoTexDic = new Dictionary<int, Texture2D>();
    #endregion

    #region Getter
    /// <summary>ガチャの立ち絵取得</summary>
    public Texture2D GetUnitTex(long id, int isAlpha)
    {
        // A unit id with no entry returns null, but if the unit exists and only the other isAlpha
        // variant loaded, the inner dictionary indexer throws KeyNotFoundException.
        if (!drawSpriteDic.ContainsKey(id))
        {
            return null;
        }
        return drawSpriteDic[id][isAlpha];
    }

    /// <summary>演出の立ち絵取得</summary>
    public Texture2D GetProductUnitTex(int id)
    {
        // Returns null for ids that LoadProductUnitTex has not stored.
        if (!productDic.ContainsKey(id))
        {
            return null;
        }
        return productDic[id];
    }

    /// <summary>ガチャに必要なユニットバンドルの取得</summary>
    public UnitBundle GetUnitBundle(int unitId)
    {
        // Holds only bundles that LoadUnitBundle finished without a timeout.
        if (!drawUnit.ContainsKey(unitId))
        {
            return null;
        }
        return drawUnit[unitId];
    }
    #endregion

    /// <summary>
    /// Empties the path list so the next AllLoadCoroutine run only covers paths registered
    /// afterward; Init does the same itself.
    /// </summary>
    public void ClearPath()
    {
        assetLoadPathList.Clear();
    }

    /// <summary>キャッシュに保存していない戻り値なしのロードコルーチン</summary>
    public IEnumerator AllLoadCoroutine()
    {
        // Resetting the counter and error flag lets a run restarted from the timeout popup begin
        // from zero. loadCount grows only on successful loads, so Init keeps waiting until every
        // path has succeeded.
        loadCount = 0;
        isError = false;
        resList.Clear();

        for (int i = 0; i < assetLoadPathList.Count; i++)
        {
            // Yields one frame before each start, so requests begin one per frame rather than all
            // at once; once isError is set no further paths are started.
            yield return 0;
            if (!isError)
            {
                StartCoroutine(LoadCoroutine(assetLoadPathList[i]));
            }
        }
    }

    //戻り値なしのロード
    private IEnumerator LoadCoroutine(string path)
    {
        // A load scheduled after another load has already failed quits without making a request.
        if (isError)
        {
            yield break;
        }

        using (NetworkManager.NetworkResponse res = Singleton<NetworkManager>.Instance.LoadAssetBundle(path))
        {
            // Added before completion so Progress can report the partial progress of loads still
            // running.
            resList.Add(res);

            while (!res.IsDone)
            {
                yield return 0;
            }

            // Another load may have failed while this one was waiting; in that case this result is
            // neither counted nor reported.
            if (isError)
            {
                yield break;
            }
            if (res.Error != null)
            {
                // Every error sets isError, which stops further scheduling; only a timeout shows a
                // popup, while other errors just leave loadCount short of the path count.
                isError = true;
                //タイムアウトエラー
                if (res.isTimeout)
                {
                    bool isEnd = false;
                    // The popup's first callback restarts the whole run by name and the second
                    // leaves the gacha for the my-page scene; either one sets isEnd.
                    StopCoroutine("AllLoadCoroutine");
                    Singleton<GameUIManager>.Instance.ctrlPopup.MakeTimeoutPopup("ホームへ",
                    
                    delegate {
                        StartCoroutine("AllLoadCoroutine");
                        isEnd = true;
                    }, delegate 
                    {
                        //ガチャをやめる
                        Singleton<GameSceneManager>.Instance.ChangeScene(SCENE_NAME.Mypage);
                        isEnd = true;
                    });
                    //リトライボタンを押して再ロードが始まるまで解放されない
                    while (!isEnd)
                    {
                        yield return 0;
                    }
                    yield break;
                }
            }
            else
            {
                // Only successful loads count toward the total that Init compares with
                // assetLoadPathList.Count.
                loadCount++;
            }
        }
    }

    /// <summary>ロード割合</summary>
    /// <returns></returns>
    public float Progress()
    {
        // Adds progress and commonProgress of every tracked response and scales the sum by weight;
        // for example one response at 0.5 and 0.5 plus another at 1 and 1 gives (0.5 + 0.5 + 1 +
        // 1) * 10 = 30.
        float progress = 0f;
        for (int i = 0; i < resList.Count; i++)
        {
            progress += resList[i].progress;
            progress += resList[i].commonProgress;
        }
        return progress * weight;
    }

    /// <summary>まずガチャ画面に遷移する前に最初にロードする</summary>
    public IEnumerator Init()
    {
        // Order matters: the path list is rebuilt, every start-screen bundle is preloaded through
        // AllLoadCoroutine, and only after loadCount reaches the path count do the keeping loads
        // run.
        assetLoadPathList.Clear();
        Singleton<GameUIManager>.Instance.ctrlLoading.MakeSmallLoadingWindow(LoadingController.LoadType.Load);
        GetStartScenePath();
        StartCoroutine(AllLoadCoroutine());

        while (assetLoadPathList.Count > loadCount)
        {
            yield return 0;
        }

        // StartSceneLoad runs alongside the main presentation prefab load; the loading window
        // closes only when both have finished.
        bool isStartFairyEnd = false;
        StartCoroutine(StartSceneLoad(delegate
        {
            isStartFairyEnd = true;
        }));

        // Loads PRODUCT id 1, /Gacha/Ensyutsu/ge0001_pre, into productionMain; LoadProductionPref
        // calls back only when an object was loaded.
        yield return StartCoroutine(LoadProductionPref(PRODUCT_TYPE.PRODUCT, 1, delegate (GameObject obj)
        {
            productionMain = obj;
        }));

        while (!isStartFairyEnd)
        {
            yield return 0;
        }

        Singleton<GameUIManager>.Instance.ctrlLoading.DestroyLoadingWindow();

        yield return 0;
    }

    //ガチャの画面の背景やキャラを出す前に必要なアセットを登録
    public void GetStartScenePath()
    {
        // Registers the main UI background, three fairy models and seven animation clips, the same
        // assets StartSceneLoad later keeps.
        GetMainUIPath();

        // i from 1 to 3 gives rarities 2, 3 and 4, which GetFairyAssetPath maps to model ids 2000,
        // 2001 and 2002.
        for (int i = 1; i <= 3; i++)
        {
            GetFairyAssetPath(i + 1);
        }

        SetFairyAnimAllPath();
    }


    public IEnumerator StartSceneLoad(Action endAction)
    {
        // Each rarity gets a false flag before its load starts, so the wait below cannot find the
        // dictionary empty and end early; LoadFairyAsset sets the flag even when the model was
        // cached or failed to load.
        failyAssetFlg.Clear();
        for (int i = 1; i <= 3; i++)
        {
            failyAssetFlg.Add(i + 1, false);
            StartCoroutine(LoadFairyAsset(i + 1));
        }
        bool isAnimEnd = false;
        StartCoroutine(LoadFairyAnimAll(delegate
        {
            isAnimEnd = true;
        }));
        // The main UI background is loaded inline while the fairy and animation loads started
        // above keep running.
        yield return StartCoroutine(GetMainUI());

        //妖精のモデルとアニメーションがそろうまで待つ
        while (!isAnimEnd || failyAssetFlg.ContainsValue(false))
        {
            yield return 0;
        }

        // endAction is required here; unlike other loaders it is called without a null check.
        endAction();
    }

    /// <summary>
    /// Registers the scout main UI background bundle that GetMainUI later keeps in ScoutMainUIBg.
    /// </summary>
    private void GetMainUIPath()
    {
        string url = "/Image/Ui_bg/bu0012_tex";
        assetLoadPathList.Add(url);
    }
    /// <summary>
    /// Registers the weapon main UI background bundle, the one GetWeaponMainBg loads.
    /// </summary>
    private void GetWeaponMainUIPath()
    {
        string url = "/Image/Ui_bg/bu0013_tex";
        assetLoadPathList.Add(url);
    }
    /// <summary>
    /// On failure this schedules one retry through RetryGetMainUI, which passes true as the second
    /// LoadAssetBundle argument. The this and gameObject checks skip the retry once this component
    /// is destroyed, since Unity's overloaded null comparison reports destroyed objects as null.
    /// </summary>
    private IEnumerator GetMainUI()
    {
        string path = "/Image/Ui_bg/bu0012_tex";
        using (NetworkManager.NetworkResponse nr = Singleton<NetworkManager>.Instance.LoadAssetBundle(path))
        {
            while (!nr.IsDone)
            {
                yield return 0;
            }

            if (nr.Error == null && nr.AssetBundle != null && nr.AssetBundle != null)
            {
                ScoutMainUIBg = (Texture2D)nr.AssetBundle;
            }
            else if (this != null && gameObject != null)
            {
                StartCoroutine(RetryGetMainUI());
            }
        }
    }

    /// <summary>
    /// Single retry: a second failure leaves ScoutMainUIBg unchanged and schedules nothing more.
    /// </summary>
    private IEnumerator RetryGetMainUI()
    {
        string path = "/Image/Ui_bg/bu0012_tex";
        using (NetworkManager.NetworkResponse nr = Singleton<NetworkManager>.Instance.LoadAssetBundle(path, true))
        {
            while (!nr.IsDone)
            {
                yield return 0;
            }

            if (nr.Error == null && nr.AssetBundle != null && nr.AssetBundle != null)
            {
                ScoutMainUIBg = (Texture2D)nr.AssetBundle;
            }
        }
    }

    /// <summary>
    /// Same flow as GetMainUI for the weapon background, with one retry through
    /// RetryGetWeaponMainBg.
    /// </summary>
    private IEnumerator GetWeaponMainBg()
    {
        string path = "/Image/Ui_bg/bu0013_tex";
        using (NetworkManager.NetworkResponse nr = Singleton<NetworkManager>.Instance.LoadAssetBundle(path))
        {
            while (!nr.IsDone)
            {
                yield return 0;
            }

            if (nr.Error == null && nr.AssetBundle != null && nr.AssetBundle != null)
            {
                WeaponMainUIBg = (Texture2D)nr.AssetBundle;
            }
            else if (this != null && gameObject != null)
            {
                StartCoroutine(RetryGetWeaponMainBg());
            }
        }
    }

    /// <summary>
    /// Single retry; a second failure leaves WeaponMainUIBg as it was.
    /// </summary>
    private IEnumerator RetryGetWeaponMainBg()
    {
        string path = "/Image/Ui_bg/bu0013_tex";
        using (NetworkManager.NetworkResponse nr = Singleton<NetworkManager>.Instance.LoadAssetBundle(path, true))
        {
            while (!nr.IsDone)
            {
                yield return 0;
            }

            if (nr.Error == null && nr.AssetBundle != null && nr.AssetBundle != null)
            {
                WeaponMainUIBg = (Texture2D)nr.AssetBundle;
            }
        }
    }

    /// <summary>
    /// Stores the loaded prefab in productionBack; endAction runs whether or not the bundle loaded,
    /// so callers must check productionBack themselves.
    /// </summary>
    private IEnumerator LoadMainUIBackGround(int id, Action endAction = null)
    {
        string url = "" + id.ToString().PadLeft(4, '0') + "_pre";
        using (NetworkManager.NetworkResponse nr = Singleton<NetworkManager>.Instance.LoadAssetBundle(url, true))
        {
            while (!nr.IsDone)
            {
                yield return 0;
            }

            if (nr.AssetBundle != null && nr.AssetBundle != null)
            {
                productionBack = (GameObject)nr.AssetBundle;
            }
        }

        if (endAction != null)
        {
            endAction();
        }
    }

    private IEnumerator LoadMoviePref(int id, Action endAction = null)
    {
        // For example id 5 gives /Gacha/Movie/gm0005_pre; endAction runs whether or not moviePref
        // was set.
        string url = "/Gacha/Movie/gm" + id.ToString().PadLeft(4, '0') + "_pre";
        using (NetworkManager.NetworkResponse nr = Singleton<NetworkManager>.Instance.LoadAssetBundle(url, true))
        {
            while (!nr.IsDone)
            {
                yield return 0;
            }

            if (nr.AssetBundle != null && nr.AssetBundle != null)
            {
                moviePref = (GameObject)nr.AssetBundle;
            }
        }

        if (endAction != null)
        {
            endAction();
        }
    }

    //妖精のマテリアルのパス
    //rarityList[0]に１つ目のレアリティ、[1]に二つ目のレアリティが入る
    public void SetFairyImageMaterialsPath(List<int> rarityList)
    {
        // The index starts at 1 because it forms the two-digit suffix: rarityList [4, 2] registers
        // /Gacha/Fairy/gf0103_01_m and then gf0101_02_m. Rarity 4 maps to 3 and every other rarity
        // to 1.
        for(int i = 1; i <= rarityList.Count; ++i)
        {
            int rarity = rarityList[i-1] == 4 ? 3 : 1;
            string path = "/Gacha/Fairy/gf010" + rarity.ToString() + "_" + i.ToString().PadLeft(2, '0') + "_m";
            assetLoadPathList.Add(path);
        }
    }

    /// <summary>
    /// Returns at once; materials appear in fairyMatDic under their list index as each load
    /// finishes, and a failed load leaves its index absent.
    /// </summary>
    public void LoadFairyImageMaterials(List<int> rarityList)
    {
        List<Material> allMat = new List<Material>();
        foreach(Material mat in fairyMatDic.Values)
        {
            allMat.Add(mat);
        }

        for (int i = 0; i < allMat.Count; ++i)
        {
            allMat[i] = null;
        }
        // The dictionary is emptied before new loads start so materials from a previous draw do
        // not remain under other indices.
        fairyMatDic.Clear();


        for (int i = 0; i < rarityList.Count; ++i)
        {
            StartCoroutine(GetFairyImageMaterial(i, rarityList[i]));
        }
    }

    private IEnumerator GetFairyImageMaterial(int index, int rarity)
    {
        // Index 0 gives suffix 01, so this rebuilds the same path SetFairyImageMaterialsPath
        // registered for that position.
        int rarityTmp = rarity == 4 ? 3 : 1;
        string path = "/Gacha/Fairy/gf010" + rarityTmp.ToString() + "_" + (index + 1).ToString().PadLeft(2, '0') + "_m";
        using (NetworkManager.NetworkResponse nr = Singleton<NetworkManager>.Instance.LoadAssetBundle(path, true))
        {
            while (!nr.IsDone)
            {
                yield return 0;
            }

            if (nr.Error == null && nr.AssetBundle != null)
            {
                // Add throws on an index already present, so fairyMatDic must have been cleared by
                // LoadFairyImageMaterials first.
                fairyMatDic.Add(index, (Material)nr.AssetBundle);
            }
        }
    }
    #region ガチャカットイン演出
    /// <summary>
    /// Registers exactly the bundles GetProductionPref loads for the same arguments: background 1,
    /// cut-in 1 and item 3 always, then product 2 with item 1 (pudding) or item 4 (ticket) for a
    /// single draw, or product 3 with item 2 otherwise.
    /// </summary>
    public void SetProductionPath(bool isSingle, bool isTicket)
    {
        SetProductionPrefPath(PRODUCT_TYPE.BACK, 1);// 背景
        SetProductionPrefPath(PRODUCT_TYPE.CUT, 1);// カットイン

        // ITEM 3 is the tear effect that GetProductionPref stores in productionTear.
        SetProductionTexPath(PRODUCT_TYPE.ITEM, 3);

        if (isSingle)
        {
            SetProductionPrefPath(PRODUCT_TYPE.PRODUCT, 2);
            if (!isTicket)
            {
                //プリンのアイテム
                SetProductionTexPath(PRODUCT_TYPE.ITEM, 1);
            }
            else
            {
                //ガチャチケットのアイテム
                SetProductionTexPath(PRODUCT_TYPE.ITEM, 4);
            }
        }
        else
        {
            SetProductionPrefPath(PRODUCT_TYPE.PRODUCT, 3);
            SetProductionTexPath(PRODUCT_TYPE.ITEM, 2);
        }
    }

    /// <summary>実際にロードし始める</summary>
    public IEnumerator GetProductionPref(bool isSingle, bool isTicket)
    {
        // One flag per concurrent load and the wait at the end needs all five; in each branch
        // isMainEnd and isItemEnd are each tied to exactly one started load.
        bool isBackEnd = false;
        bool isCutEnd = false;
        bool isMainEnd = false;
        bool isItemEnd = false;
        bool isTearEnd = false;

        StartCoroutine(LoadProductionPref(PRODUCT_TYPE.BACK, 1, delegate(GameObject obj)
        {
            productionBack = obj;
            isBackEnd = true;
        }));

        StartCoroutine(LoadProductionPref(PRODUCT_TYPE.CUT, 1, delegate(GameObject obj)
        {
            productionCut = obj;
            isCutEnd = true;
        }));
        // The tear effect uses the texture path with a _tex suffix but is handed back as a
        // GameObject like the others.
        StartCoroutine(LoadProductionTex(PRODUCT_TYPE.ITEM, 3, delegate (GameObject obj)
        {
            productionTear = obj;
            isTearEnd = true;
        }));

        if (isSingle)
        {
            StartCoroutine(LoadProductionPref(PRODUCT_TYPE.PRODUCT, 2, delegate(GameObject obj)
            {
                production = obj;
                isMainEnd = true;
            }));
            if (!isTicket)
            {
                StartCoroutine(LoadProductionTex(PRODUCT_TYPE.ITEM, 1, delegate(GameObject obj)
                {
                    productionItem = obj;
                    isItemEnd = true;
                }));
            }
            else
            {
                StartCoroutine(LoadProductionTex(PRODUCT_TYPE.ITEM, 4, delegate (GameObject obj)
                {
                    productionItem = obj;
                    isItemEnd = true;
                }));
            }
        }
        else
        {
            StartCoroutine(LoadProductionPref(PRODUCT_TYPE.PRODUCT, 3, delegate(GameObject obj)
            {
                production = obj;
                isMainEnd = true;
            }));
            StartCoroutine(LoadProductionTex(PRODUCT_TYPE.ITEM, 2, delegate(GameObject obj)
            {
                productionItem = obj;
                isItemEnd = true;
            }));
        }

        // The callbacks only run for a successfully loaded object, so the wait ends only once
        // every one of these assets is present.
        while (!isBackEnd || !isCutEnd || !isMainEnd || !isItemEnd || !isTearEnd)
        {
            yield return 0;
        }
    }

    /// <summary>
    /// For example PRODUCT_TYPE.PRODUCT with id 2 gives /Gacha/Ensyutsu/ge0002_pre.
    /// </summary>
    private void SetProductionPrefPath(PRODUCT_TYPE type, int id)
    {
        string path = productPath[(int)type] + id.ToString().PadLeft(4, '0') + "_pre";
        assetLoadPathList.Add(path);
    }

    /// <summary>
    /// For example ITEM with id 4 gives /Gacha/Item/gi0004_tex.
    /// </summary>
    private void SetProductionTexPath(PRODUCT_TYPE type, int id)
    {
        string path = productPath[(int)type] + id.ToString().PadLeft(4, '0') + "_tex";
        assetLoadPathList.Add(path);
    }

    //Prefabの取得
    private IEnumerator LoadProductionPref(PRODUCT_TYPE type, int id, Action<GameObject> endAction = null)
    {
        // Same path rule as SetProductionPrefPath, so a preloaded path and its kept load agree.
        string path = productPath[(int)type] + id.ToString().PadLeft(4, '0') + "_pre";
        GameObject loadObj = null;
        using (NetworkManager.NetworkResponse nr = Singleton<NetworkManager>.Instance.LoadAssetBundle(path, true))
        {
            while (!nr.IsDone)
            {
                yield return 0;
            }

            if (nr.Error == null && nr.AssetBundle != null)
            {
                loadObj = (GameObject)nr.AssetBundle;
            }
        }

        // endAction is skipped both on error and when nothing loaded, so a caller waiting on it
        // keeps waiting.
        if (loadObj != null)
        {
            if (endAction != null)
            {
                endAction(loadObj);
            }
        }
    }

    //Textureの取得
    private IEnumerator LoadProductionTex(PRODUCT_TYPE type, int id, Action<GameObject> endAction = null)
    {
        // Same rule as SetProductionTexPath; the result is cast to GameObject, which is what every
        // caller expects.
        string path = productPath[(int)type] + id.ToString().PadLeft(4, '0') + "_tex";
        GameObject loadObj = null;
        using (NetworkManager.NetworkResponse nr = Singleton<NetworkManager>.Instance.LoadAssetBundle(path, true))
        {
            while (!nr.IsDone)
            {
                yield return 0;
            }

            if (nr.Error == null && nr.AssetBundle != null)
            {
                loadObj = (GameObject)nr.AssetBundle;
            }
        }

        if (loadObj != null)
        {
            if (endAction != null)
            {
                endAction(loadObj);
            }
        }
    }
    #endregion

    #region ドローユニット

    /// <summary>ドローで出現するユニットの立ち絵のロード</summary>
    public void LoadDrawUnitTex(Action endAction)
    {
        // Returns at once; endAction runs from LoadUnitsTex once every texture request has
        // finished.
        StartCoroutine(LoadUnitsTex(endAction));
    }
    /// <summary>ドローしたユニットの立ち絵をロード</summary>
    /// <param name="endAction"></param>
    /// <returns></returns>
    private IEnumerator LoadUnitsTex(Action endAction)
    {
        // Each drawn unit not cached by an earlier call gets two requests, the plain upper-body
        // texture (isAlpha 0) and the alpha one (isAlpha 1), each owning the slot at Count - 1
        // right after its Add.
        foreach (DrawUnit data in SingletonMonoBehaviour<GachaDataBase>.Instance.drawUnit)
        {
            if (drawSpriteDic.ContainsKey(data.unitId))
            {
                continue;
            }
            loadEndList.Add(false);
            StartCoroutine(LoadUnitTex(data.unitId, 0, loadEndList.Count - 1));

            loadEndList.Add(false);
            StartCoroutine(LoadUnitTex(data.unitId, 1, loadEndList.Count - 1));
        }
        // loadEndList is not cleared here, so slots from earlier calls are already true and do not
        // block the wait.
        while (loadEndList.Contains(false))
        {
            yield return 0;
        }
        endAction();
    }

    /// <summary>
    /// The asset path comes from the IconLoader of GameManager: isAlpha 0 picks
    /// GetUnitUpperBodyAssetPath, any other value the alpha variant.
    /// </summary>
    private IEnumerator LoadUnitTex(long id, int isAlpha, int checkerIndex)
    {
        UnitAssetPath unitAsset = new UnitAssetPath((int)id, 0);
        string url = isAlpha == 0 ? GMSingleton<GameManager>.Instance.IconLoader.GetUnitUpperBodyAssetPath(unitAsset) : GMSingleton<GameManager>.Instance.IconLoader.GetAlfaUnitUpperBodyAssetPath(unitAsset);
        using (NetworkManager.NetworkResponse nr = Singleton<NetworkManager>.Instance.LoadAssetBundle(url, true))
        {
            while (!nr.IsDone)
            {
                yield return 0;
            }

            if (nr.AssetBundle != null && nr.AssetBundle != null)
            {
                Texture2D texture = (Texture2D)nr.AssetBundle;
                // Creates the per-unit dictionary on first arrival and otherwise adds or
                // overwrites the isAlpha entry, so either of the two parallel loads may finish
                // first.
                if (!drawSpriteDic.ContainsKey(id))
                {
                    Dictionary<int, Texture2D> dic = new Dictionary<int, Texture2D>();
                    dic.Add(isAlpha, texture);
                    drawSpriteDic.Add(id, dic);
                }
                else if (!drawSpriteDic[id].ContainsKey(isAlpha))
                {
                    drawSpriteDic[id].Add(isAlpha, texture);
                }
                else
                {
                    drawSpriteDic[id][isAlpha] = texture;
                }
            }
        }
        // Set even when nothing loaded, so LoadUnitsTex never waits on a failed request;
        // GetUnitTex then finds no entry for it.
        loadEndList[checkerIndex] = true;
    }

    #endregion

    #region 演出ユニット

    /// <summary>
    /// Registers the alpha upper-body path of each unit, the same path LoadProductUnitTex keeps.
    /// </summary>
    public void SetProductUnitTexPath(List<int> list)
    {
        for (int i = 0; i < list.Count; i++)
        {
            UnitAssetPath unitAsset = new UnitAssetPath(list[i], 0);
            string url = GMSingleton<GameManager>.Instance.IconLoader.GetAlfaUnitUpperBodyAssetPath(unitAsset);
            assetLoadPathList.Add(url);
        }
    }
    /// <summary>指定したユニットのIDからキャラテクスチャを取得</summary>
    /// <param name="list"></param>
    /// <returns></returns>
    public IEnumerator LoadProductUnitTex(List<int> list, Action endAction)
    {
        // One slot per id in loadEndList2, indexed by Count - 1 after the Add; endAction may be
        // null.
        for (int i = 0; i < list.Count; i++)
        {
            loadEndList2.Add(false);
            StartCoroutine(LoadProductUnitTex(list[i], loadEndList2.Count - 1));
        }
        while (loadEndList2.Contains(false))
        {
            yield return 0;
        }

        if (endAction != null)
        {
            endAction();
        }
    }
    private IEnumerator LoadProductUnitTex(int id, int checkerIndex)
    {
        UnitAssetPath unitAsset = new UnitAssetPath(id, 0);
        string url = GMSingleton<GameManager>.Instance.IconLoader.GetAlfaUnitUpperBodyAssetPath(unitAsset);

        //ここでエラーが入ってる時はエラー中
        while (isAssetLoadError)
        {
            yield return 0;
        }

        using (NetworkManager.NetworkResponse nr = Singleton<NetworkManager>.Instance.LoadAssetBundle(url, true))
        {
            while (!nr.IsDone)
            {
                yield return 0;
            }

            if (nr.Error == null && nr.AssetBundle != null)
            {
                Texture2D texture = (Texture2D)nr.AssetBundle;
                // Stores or overwrites, so a later load for the same id replaces the texture.
                if (!productDic.ContainsKey(id))
                {
                    productDic.Add(id, texture);
                }
                else
                {
                    productDic[id] = texture;
                }
            }
        }
        // Set whether or not the load succeeded.
        loadEndList2[checkerIndex] = true;
    }
    #endregion

    #region ユニットバンドル

    /// <summary>出現したユニットのバンドルファイルロード</summary>
    public IEnumerator LoadUnitBundles(List<int> unitIdList, Action endAction, Action<int> loadCountAction, bool isRetry = false)
    {
        // Clearing the error flag releases loads waiting in LoadProductUnitTex and LoadDoorTex. On
        // a retry, bundles already counted are subtracted through loadCountAction because every
        // unit is loaded and counted again: with 5 units of which 3 had finished before the
        // timeout, loadCountAction(-3) runs, then each success adds 1.
        isAssetLoadError = false;
        if (!isRetry)
        {
            loadEndUnitList.Clear();
        }
        else
        {
            int count = 0;
            for(int i = 0; i < loadUnitBundleList.Count; ++i)
            {
                if (loadUnitBundleList[i])
                    count++;
            }
            loadCountAction(-count);
        }
        // Rebuilt with one false flag per unit; index i belongs to unitIdList[i].
        loadUnitBundleList.Clear();

        for (int i = 0; i < unitIdList.Count; i++)
        {
            loadUnitBundleList.Add(false);
            // The retry callback restarts this whole coroutine with isRetry true; its end action
            // first runs func, which releases the waiting LoadUnitBundle, and then endAction.
            StartCoroutine(LoadUnitBundle(unitIdList[i], i, loadCountAction, (func) => {
                //リトライ
                StartCoroutine(LoadUnitBundles(unitIdList, () => {
                    func();
                    endAction();
                }, loadCountAction, true));
            }));
        }
        // Watches the current list; a retry clears and refills it, so this loop then follows the
        // retry's flags.
        while (loadUnitBundleList.Contains(false))
        {
            yield return 0;
        }
        endAction();
    }

    /// <summary>
    /// count is the unit's index in loadUnitBundleList; a bundle counts as loaded when it is done
    /// and has not timed out.
    /// </summary>
    private IEnumerator LoadUnitBundle(int unitId, int count, Action<int> loadCountAction, Action<Action> retryAction)
    {
        UnitAssetPath unitAsset = new UnitAssetPath(unitId, 0);
        UnitBundle unit = Singleton<UnitLoader>.Instance.LoadUnitSpecificAnim(unitAsset);
        while (!unit.IsDone)
        {
            yield return 0;
        }

        // If another bundle already hit a timeout, this result is dropped without counting, since
        // the retry reloads every unit.
        if (isAssetLoadError)
        {
            yield break;
        }

        if (unit.IsTimeout)
        {
            if (isAssetLoadError)
            {
                yield break;
            }

            // Only the first timeout shows a popup; later ones see isAssetLoadError and return
            // early. Retry restarts LoadUnitBundles and clears the flag, while the other button
            // leaves for the my-page scene.
            isAssetLoadError = true;
            bool isRetryEnd = false;
            Singleton<GameUIManager>.Instance.ctrlPopup.MakeTimeoutPopup("ホームへ", 

            delegate {
                retryAction(delegate {
                    isRetryEnd = true;
                });
                isAssetLoadError = false;
            }, delegate{
                //ガチャをやめる
                isRetryEnd = true;
                Singleton<GameSceneManager>.Instance.ChangeScene(SCENE_NAME.Mypage);
            });
            // Keeps this coroutine alive until the retry run has ended or the player has left.
            while (!isRetryEnd)
            {
                yield return 0;
            }
        }
        else
        {
            if (isAssetLoadError)
            {
                yield break;
            }

            // drawUnit keeps the first bundle stored per unit, so a retry does not replace it.
            if (!drawUnit.ContainsKey(unitId))
            {
                drawUnit.Add(unitId, unit);
            }
            loadCountAction(1);

            // The bound check guards against a retry having cleared the flag list and refilled it
            // with fewer entries.
            if (loadUnitBundleList.Count > count)
            {
                loadUnitBundleList[count] = true;
            }
            // Records successful unit ids in the order they finished.
            loadEndUnitList.Add(unitId);
        }
    }
    #endregion

    /// <summary>おもに演出系ボイスをロード</summary>
    public IEnumerator LoadUnitVoices(List<int> unitIdList, Action endAction, Action<float> addCountAction)
    {
        // Gacha sound effects are bound alongside the voices; the callback loads them before
        // marking completion.
        bool isCriEnd = false;
        StartCoroutine(Singleton<CriSoundInstaller>.Instance.BindGachaSE(delegate
        {
            Singleton<CriSoundLoader>.Instance.LoadGacheSE();
            isCriEnd = true;
        }));

        loadUnitVoiceList.Clear();

        for (int i = 0; i < unitIdList.Count; i++)
        {
            loadUnitVoiceList.Add(false);
            StartCoroutine(LoadUnitVoice(unitIdList[i], i, addCountAction));
        }
        // Ends only when every unit voice and the sound effect binding are done; endAction is then
        // called and must not be null.
        while (loadUnitVoiceList.Contains(false) || !isCriEnd)
        {
            yield return 0;
        }
        endAction();
    }

    private IEnumerator LoadUnitVoice(int unitId, int count, Action<float> addCountAction)
    {
        // Response progress is passed through a closure made for this unit id before being
        // reported through addCountAction; a null response reports 1.
        var clo = new ProgressClosure();
        Func<float, float> closure = clo.closure(unitId);

        UnityEngine.Events.UnityAction<CriInstallQueue.Response> loadCountAction =

        delegate (CriInstallQueue.Response response) {

        float progress = 0f;
        if (response == null)
        {
            progress = 1;
        }
        else
        {
            progress = closure(response.request.Progress);
        }
        addCountAction(progress);
        };

        // After install and bind, the unit's new-get and duplicate-get voices are loaded; the
        // completion flag is set once this coroutine returns.
        yield return StartCoroutine(Singleton<CriSoundLoader>.Instance.InstallAndBindUnitVoice(unitId, delegate()
        {
            Singleton<CriSoundLoader>.Instance.LoadUnitEtcVoice(unitId, CriSoundModel.EtcVoice.NewGet);
            Singleton<CriSoundLoader>.Instance.LoadUnitEtcVoice(unitId, CriSoundModel.EtcVoice.DuplicateGet);
        }, loadCountAction));

        loadUnitVoiceList[count] = true;
    }

    /// <summary>ドアのテクスチャのロード</summary>
    private IEnumerator LoadDoorTex(int index)
    {
        // Door textures are keyed by index + 1, so door 1 is stored under 2 and door 3 under 4,
        // while doorTexFlg uses the index itself.
        if (doorTexDic.ContainsKey(index + 1))
        {
            doorTexFlg[index] = true;
            yield break;
        }

        // Delayed while a unit bundle timeout is being handled.
        while (isAssetLoadError)
        {
            yield return 0;
        }

        // For example index 2 gives /Gacha/Door/door02_tex_c.
        string path = "/Gacha/Door/door0" + index.ToString() + "_tex_c";
        using (NetworkManager.NetworkResponse res = Singleton<NetworkManager>.Instance.LoadAssetBundle(path, true))
        {
            while (!res.IsDone)
            {
                yield return 0;
            }

            // Checked again because another load of the same door may have stored it during the
            // wait; the flag below is set even when the load failed.
            if (res.Error == null && !doorTexDic.ContainsKey(index + 1))
            {
                doorTexDic.Add(index + 1, (Texture2D)res.AssetBundle);
            }
        }
        doorTexFlg[index] = true;
    }


    /// <summary>ガチャ演出に一番いいレアリティが出た時に使うオブジェクト</summary>
    public void SetMaxRarityPath(int rarity)
    {
        // Rarity 2, 3 and 4 map to fairy ids 1, 2 and 3, and any other value keeps 1; for rarity 4
        // this registers /Gacha/Fairy/gf0003_pre after the three door paths.
        int rarityId = 1;
        switch (rarity)
        {
            case 2: rarityId = 1; break;
            case 3: rarityId = 2; break;
            case 4: rarityId = 3; break;
        }

        // All three doors are registered regardless of rarity.
        for (int i = 1; i <= 3; i++)
        {
            string path = "/Gacha/Door/door0" + i.ToString() + "_tex_c";
            assetLoadPathList.Add(path);
        }

        string fariry = productPath[1] + rarityId.ToString().PadLeft(4, '0') + "_pre";
        assetLoadPathList.Add(fariry);
    }

    public IEnumerator LoadMaxRarityObj(int rarity, Action endAction)
    {
        bool isFairyEnd = false;
        // Door flags are rebuilt for doors 1 to 3 before each load starts; the wait below needs
        // them all plus the fairy prefab, whose callback runs only if it loaded.
        doorTexFlg.Clear();

        // Same mapping as SetMaxRarityPath, so the preloaded and kept fairy bundles match.
        int gfId = 1;
        switch (rarity)
        {
            case 2: gfId = 1; break;
            case 3: gfId = 2; break;
            case 4: gfId = 3; break;
        }

        for (int i = 1; i <= 3; i++)
        {
            doorTexFlg.Add(i, false);
            StartCoroutine(LoadDoorTex(i));
        }

        StartCoroutine(LoadProductionPref(PRODUCT_TYPE.FAIRY, gfId, delegate(GameObject obj)
        {
            productionFairy = obj;
            isFairyEnd = true;
        }));

        while (!isFairyEnd || doorTexFlg.ContainsValue(false))
        {
            yield return 0;
        }

        if (endAction != null)
        {
            endAction();
        }

    }
    #region ガチャトップページの妖精モデル

    /// <summary>ガチャの立ち絵を出す前にアセットをロード</summary>
    private void GetFairyAssetPath(int rarity)
    {
        // Rarity 2, 3 and 4 select model ids 2000, 2001 and 2002; any other rarity falls back to
        // 2000.
        int unitId = 2000;
        switch (rarity)
        {
            case 2:
                unitId = 2000; break;
            case 3:
                unitId = 2001; break;
            case 4:
                unitId = 2002; break;
        }
        string path = "/Character/C_Model/" + "un" + unitId.Complete(4) + "_pre";
        assetLoadPathList.Add(path);
    }

    public IEnumerator LoadFairyAsset(int rarity)
    {
        // A cached model skips the request but still sets its flag, so StartSceneLoad's wait does
        // not stall.
        if (FairyUnitModelDic.ContainsKey(rarity))
        {
            failyAssetFlg[rarity] = true;
            yield break;
        }

        int id = 2000;
        switch (rarity)
        {
            case 2:
                id = 2000; break;
            case 3:
                id = 2001; break;
            case 4:
                id = 2002; break;
        }

        string url = "/Character/C_Model/" + "un" + id.Complete(4) + "_pre";
        using (NetworkManager.NetworkResponse res = Singleton<NetworkManager>.Instance.LoadAssetBundle(url, true))
        {
            while (!res.IsDone)
            {
                yield return 0;
            }

            if (res.Error == null && res.AssetBundle != null && !FairyUnitModelDic.ContainsKey(rarity))
            {
                // The result is stored only when it loaded without an error, and the flag is set
                // afterward.
                FairyUnitModelDic.Add(rarity, res.AssetBundle);
            }
        }
        failyAssetFlg[rarity] = true;
    }

    /// <summary>
    /// Three instances are tracked separately, the top-screen fairy, the presentation fairy and the
    /// loitering fairy; each instantiate method replaces only the instance it stores.
    /// </summary>
    public GameObject TopFairyObj { get; private set; }
    public GameObject FairyObj { get; private set; }
    public GameObject LoiteringFairyObj { get; private set; }

    /// <summary>ガチャの妖精のモデルを作成</summary>
    public GameObject InstantiateTopFairyModel(int rarity, GameObject parent)
    {
        // Returns null when the model for this rarity was not loaded; parent must not be null.
        if (!FairyUnitModelDic.ContainsKey(rarity))
        {
            return null;
        }

        if (TopFairyObj != null)
        {
            DestroyTopFairyObj();
        }

        // The model sits at the parent's origin with unit scale, is turned 180 degrees about Y in
        // world space, and becomes the parent's first child.
        GameObject instance = (GameObject)Instantiate(FairyUnitModelDic[rarity]);
        instance.transform.SetParent(parent.transform);
        instance.transform.localPosition = new Vector3(0f, 0f, 0f);
        instance.transform.rotation = Quaternion.Euler(new Vector3(0, 180f, 0));
        instance.transform.localScale = new Vector3(1f, 1f, 1f);
        instance.transform.SetSiblingIndex(0);


        // Passing true includes inactive children, so the whole hierarchy moves to layer 0.
        Transform[] members = instance.GetComponentsInChildren<Transform>(true);
        foreach (Transform member in members)
        {
            member.gameObject.layer = 0;
        }

        // An Animation component is added when the prefab lacks one; every loaded clip is
        // registered under its FairyAnimType name and Idle starts if it was loaded.
        Animation anim = instance.GetComponent<Animation>();
        if (anim == null)
        {
            anim = instance.AddComponent<Animation>();
        }
        anim.animatePhysics = true;

        foreach (var animClip in FairyAnimDic)
        {
            anim.AddClip(animClip.Value, animClip.Key.ToString());
        }

        if (FairyAnimDic.ContainsKey(FairyAnimType.Idle))
        {
            anim.Play(FairyAnimType.Idle.ToString());
        }

        TopFairyObj = instance;

        return instance;
    }

    /// <summary>ガチャ妖精を叩いた時のアニメーション</summary>
    public void ChangeTopFairyAnim()
    {
        // Stopping by name before starting restarts the tap animation on each tap instead of
        // stacking coroutines; a name-based stop only reaches coroutines started by name, as this
        // one is.
        StopCoroutine("ChangeTopFairyAnimCorutine");
        StartCoroutine("ChangeTopFairyAnimCorutine");
    }

    private IEnumerator ChangeTopFairyAnimCorutine()
    {
        if (TopFairyObj == null)
        {
            yield break;
        }
        Animation anim = TopFairyObj.GetComponent<Animation>();
        if (FairyAnimDic.ContainsKey(FairyAnimType.TapAnim))
        {
            anim.Play(FairyAnimType.TapAnim.ToString());
            // Waits the tap clip's length, then falls back to Idle if that clip is loaded.
            yield return new WaitForSeconds(anim[FairyAnimType.TapAnim.ToString()].length);
        }
        if (FairyAnimDic.ContainsKey(FairyAnimType.Idle))
        {
            anim.Play(FairyAnimType.Idle.ToString());
        }
    }
    #endregion

    #region ガチャと演出の妖精のモデルのアニメーション
    /// <summary>妖精のアニメーションのパスを登録</summary>
    private void SetFairyAnimAllPath()
    {
        // Seven clips, us2000_ani to us2006_ani, one per FairyAnimType value.
        for (int i = 2000; i < 2007; i++)
        {
            string url = "/Character/C_Animation/Story/us" + i + "_ani";
            assetLoadPathList.Add(url);
        }
    }
    /// <summary>妖精のアニメーションのアセットをロード</summary>
    private IEnumerator LoadFairyAnimAll(Action endAction)
    {
        // Each clip load owns the slot at Count - 1 and sets it whether or not it succeeded.
        loadFairyAnimList.Clear();

        for (int i = 2000; i < 2007; i++)
        {
            loadFairyAnimList.Add(false);
            string url = "/Character/C_Animation/Story/us" + i + "_ani";
            StartCoroutine(LoadAnimClip(i, url, loadFairyAnimList.Count - 1));
        }
        while (loadFairyAnimList.Contains(false))
        {
            yield return 0;
        }
        endAction();
    }

    private IEnumerator LoadAnimClip(int type, string url, int count)
    {
        using (NetworkManager.NetworkResponse res = Singleton<NetworkManager>.Instance.LoadAssetBundle(url, true))
        {
            while (!res.IsDone)
            {
                yield return 0;
            }

            // A clip type already present keeps its first clip; the number is cast straight to
            // FairyAnimType.
            if (res.Error == null && res.AssetBundle != null && !FairyAnimDic.ContainsKey((FairyAnimType)type))
            {
                FairyAnimDic.Add((FairyAnimType)type, (AnimationClip)res.AssetBundle);
            }
        }
        loadFairyAnimList[count] = true;
    }

    /// <summary>妖精のモデルを作成</summary>
    public GameObject InstantiateFairyModel(bool isLoitering, int rarity, GameObject parent)
    {
        // isLoitering chooses which tracked instance is replaced and where the new one is stored;
        // unlike the top fairy, this instance keeps its sibling order.
        if (!FairyUnitModelDic.ContainsKey(rarity))
        {
            return null;
        }

        if (!isLoitering && FairyObj != null)
        {
            DestroyFairyObj();
        }
        else if (isLoitering && LoiteringFairyObj != null)
        {
            DestroyLoiteringFairyObj();
        }

        GameObject instance = (GameObject)Instantiate(FairyUnitModelDic[rarity]);
        instance.transform.SetParent(parent.transform);
        instance.transform.localPosition = new Vector3(0f, 0f, 0f);
        instance.transform.rotation = Quaternion.Euler(new Vector3(0, 180f, 0));
        instance.transform.localScale = new Vector3(1f, 1f, 1f);

        Transform[] members = instance.GetComponentsInChildren<Transform>(true);
        foreach (Transform member in members)
        {
            member.gameObject.layer = 0;
        }

        Animation anim = instance.GetComponent<Animation>();
        if (anim == null)
        {
            anim = instance.AddComponent<Animation>();
        }
        anim.animatePhysics = true;

        foreach (var animClip in FairyAnimDic)
        {
            anim.AddClip(animClip.Value, animClip.Key.ToString());
        }

        if (FairyAnimDic.ContainsKey(FairyAnimType.Idle))
        {
            anim.Play(FairyAnimType.Idle.ToString());
        }

        if (!isLoitering)
        {
            FairyObj = instance;
        }
        else
        {
            LoiteringFairyObj = instance;
        }

        return instance;
    }
    /// <summary>うろつく妖精のアニメーションを変更</summary>
    public void ChangeFairyAnim(FairyAnimType type)
    {
        // Affects only the loitering instance; a type whose clip did not load is ignored.
        if (LoiteringFairyObj == null)
        {
            return;
        }
        Animation anim = LoiteringFairyObj.GetComponent<Animation>();
        if (FairyAnimDic.ContainsKey(type))
        {
            anim.Play(type.ToString());
        }
    }

    /// <summary>
    /// With FairyObj null it returns without calling endAction; a clip that did not load makes
    /// endAction run at once.
    /// </summary>
    public IEnumerator ChangeFairyAnimEndWait(FairyAnimType type, Action endAction = null)
    {
        if (FairyObj == null)
        {
            yield break;
        }

        Animation anim = FairyObj.GetComponent<Animation>();
        if (FairyAnimDic.ContainsKey(type))
        {
            anim.Play(type.ToString());
            yield return new WaitForSeconds(anim[type.ToString()].length);
        }

        if (endAction != null)
        {
            endAction();
        }
    }

    /// <summary>
    /// Plays the clip, waits its length, then destroys FairyObj; a missing clip destroys it at
    /// once.
    /// </summary>
    public IEnumerator ChangeFairyAnimEndDestroy(FairyAnimType type)
    {
        if (FairyObj == null)
        {
            yield break;
        }

        Animation anim = FairyObj.GetComponent<Animation>();
        if (FairyAnimDic.ContainsKey(type))
        {
            anim.Play(type.ToString());
            yield return new WaitForSeconds(anim[type.ToString()].length);
        }
        DestroyFairyObj();
    }

    /// <summary>
    /// Unity defers Destroy to the end of the frame, but the property is cleared now so the next
    /// instantiate call sees no instance.
    /// </summary>
    public void DestroyTopFairyObj()
    {
        if (TopFairyObj != null)
        {
            Destroy(TopFairyObj);
        }
        TopFairyObj = null;
    }

    public void DestroyFairyObj()
    {
        if (FairyObj != null)
        {
            Destroy(FairyObj);
        }
        FairyObj = null;
    }

    public void DestroyLoiteringFairyObj()
    {
        if (LoiteringFairyObj != null)
        {
            Destroy(LoiteringFairyObj);
        }
        LoiteringFairyObj = null;
    }
    #endregion

    #region 演出妖精

    /// <summary>ロードするアセットのパスを登録</summary>
    public void SetEnsyutuFairyPath(List<int> list)
    {
        for (int i = 0; i < list.Count; i++)
        {
            // Rarity 2 maps to 1, 3 to 2 and any other value to 3; list [2, 4] registers
            // /Gacha/Fairy/gf0101_01c and gf0103_02c.
            int rarity = list[i] == 2 ? 1 : list[i] == 3 ? 2 : 3;
            string rarityStr = "010" + rarity.ToString() + "_" + (i + 1).ToString().PadLeft(2, '0');
            string path = "/Gacha/Fairy/gf" + rarityStr + "c";
            assetLoadPathList.Add(path);
        }
    }

    public IEnumerator LoadEnsyutuFairyList(List<int> list, Action endAction)
    {
        // Flags are rebuilt on each call and indexed like list.
        ensyutuFairyEndFlg.Clear();

        for (int i = 0; i < list.Count; i++)
        {
            ensyutuFairyEndFlg.Add(false);
            StartCoroutine(LoadEnsyutuFairy(i, list[i]));
        }
        while (ensyutuFairyEndFlg.Contains(false))
        {
            yield return 0;
        }
        endAction();
    }

    private IEnumerator LoadEnsyutuFairy(int index, int rarity)
    {
        int texRarity = rarity == 2 ? 1 : rarity == 3 ? 2 : 3;
        string rarityStr = "010" + texRarity.ToString() + "_" + (index + 1).ToString().PadLeft(2, '0');
        // The key is the path body without prefix and suffix, for example 0102_01 for rarity 3 at
        // index 0, so a texture cached under it skips the request.
        string key = rarityStr;
        string path = "/Gacha/Fairy/gf" + rarityStr + "c";
        if (ensyutuFairyTexDic.ContainsKey(key))
        {
            ensyutuFairyEndFlg[index] = true;
            yield break;
        }
        using (NetworkManager.NetworkResponse nr = Singleton<NetworkManager>.Instance.LoadAssetBundle(path, true))
        {
            while (!nr.IsDone)
            {
                yield return 0;
            }

            if (nr.Error == null && nr.AssetBundle != null)
            {
                Texture2D texture = (Texture2D)nr.AssetBundle;
                ensyutuFairyTexDic.Add(key, texture);
            }
        }
        // Set after success or failure alike.
        ensyutuFairyEndFlg[index] = true;
    }


    #endregion

    #region ジョブ関係
    /// <summary>
    /// For example job id 12 registers /Image/icon/job_mini/jo0012_mini_tex.
    /// </summary>
    public void SetJobIconTexPath(List<int> jobList)
    {
        for (int i = 0; i < jobList.Count; i++)
        {
            string stringJobId = jobList[i].ToString().PadLeft(4, '0');
            string url = "/Image/icon/job_mini/" + "jo" + stringJobId + "_mini_tex";
            assetLoadPathList.Add(url);
        }
    }

    /// <summary>
    /// Loads one icon at a time in list order, so the total time is the sum of the requests; failed
    /// loads are skipped and existing entries kept.
    /// </summary>
    public IEnumerator LoadJobIconTex(List<int> jobList)
    {
        for (int i = 0; i < jobList.Count; i++)
        {
            string stringJobId = jobList[i].ToString().PadLeft(4, '0');
            string path = "/Image/icon/job_mini/" + "jo" + stringJobId + "_mini_tex";
            using (NetworkManager.NetworkResponse nr = Singleton<NetworkManager>.Instance.LoadAssetBundle(path, true))
            {
                while (!nr.IsDone)
                {
                    yield return 0;
                }

                if (nr.Error == null && nr.AssetBundle != null)
                {
                    Texture2D texture = (Texture2D)nr.AssetBundle;
                    if (!JobIconTexDic.ContainsKey(jobList[i]))
                    {
                        JobIconTexDic.Add(jobList[i], texture);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Same form with job_logo and the _logo_tex suffix, for example jo0012_logo_tex.
    /// </summary>
    public void SetJobLogoTexPath(List<int> jobList)
    {
        for (int i = 0; i < jobList.Count; i++)
        {
            string stringJobId = jobList[i].ToString().PadLeft(4, '0');
            string url = "/Image/icon/job_logo/" + "jo" + stringJobId + "_logo_tex";
            assetLoadPathList.Add(url);
        }
    }

    /// <summary>
    /// Sequential like LoadJobIconTex; an id already in JobLogoTexDic keeps its first texture.
    /// </summary>
    public IEnumerator LoadJobLogoTex(List<int> jobList)
    {
        for (int i = 0; i < jobList.Count; i++)
        {
            string stringJobId = jobList[i].ToString().PadLeft(4, '0');
            string path = "/Image/icon/job_logo/" + "jo" + stringJobId + "_logo_tex";
            using (NetworkManager.NetworkResponse nr = Singleton<NetworkManager>.Instance.LoadAssetBundle(path, true))
            {
                while (!nr.IsDone)
                {
                    yield return 0;
                }

                if (nr.Error == null && nr.AssetBundle != null)
                {
                    Texture2D texture = (Texture2D)nr.AssetBundle;
                    if (!JobLogoTexDic.ContainsKey(jobList[i]))
                    {
                        JobLogoTexDic.Add(jobList[i], texture);
                    }
                }
            }
        }
    }
    #endregion
}
