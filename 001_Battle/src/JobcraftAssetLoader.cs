/*
 * Builds job-craft UI pieces from inspector-assigned prefabs and from asset bundles fetched
 * through NetworkManager. At Start it flattens the per-job icon prefab lists into two indexed
 * lists, which the icon getters then index by job and icon type, so those getters must run after
 * Start. The board position, board background, board icon and area background loads are coroutines
 * on this singleton that poll IsDone once per frame inside a using block. The position and
 * area-background loads show a timeout popup that either retries or switches to Mypage. The
 * background and board-icon getters return the object made by the parent's UIAssetLoadController
 * at once and instantiate the loaded asset under the transform its callback passes in.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class JobcraftAssetLoader : SingletonMonoBehaviour<JobcraftAssetLoader>
{
    // ここにJobcraftで使用されるプレハブをアサインする
    public GameObject staminaReleaseIconPre = null;     //スタミナのリリースアイコン
    public GameObject staminaUnReleaseIconPre = null;   //スタミナの未リリースアイコン
    public Texture2D BackgroundTex = null;              //エリア選択/ボードの描写背景
    /// <summary>
    /// Cache of loaded position objects keyed by board id, filled only by GetCraftBoardPos on a
    /// successful load, so a failed non-timeout load leaves no entry for that id.
    /// </summary>
    public Dictionary<int, Object> posObjDic = new Dictionary<int, Object>();           //ポジションオブジェクト格納用
    public Dictionary<int, Object> bgObjDic = new Dictionary<int, Object>();            //背景オブジェクト格納用

    //リリースアイコン（1:スタミナ 2:光 3:重 4:仙 5:遠 6:魔 7:全 の順にアサインすること）
    public List<GameObject/*プレハブを参照する*/> lightReleaseIconPre = new List<GameObject>();        //リリースアイコン 光
    public List<GameObject/*プレハブを参照する*/> heavyReleaseIconPre = new List<GameObject>();        //リリースアイコン 重
    public List<GameObject/*プレハブを参照する*/> sealdReleaseIconPre = new List<GameObject>();        //リリースアイコン 仙
    public List<GameObject/*プレハブを参照する*/> longDisReleaseIconPre = new List<GameObject>();      //リリースアイコン 遠
    public List<GameObject/*プレハブを参照する*/> magicianReleaseIconPre = new List<GameObject>();     //リリースアイコン 魔
    public List<GameObject/*プレハブを参照する*/> alljobReleaseIconPre = new List<GameObject>();       //リリースアイコン 全職

    //未リリースアイコン（1:スタミナ 2:光 3:重 4:仙 5:遠 6:魔 7:全 の順にアサインすること）
    public List<GameObject/*プレハブを参照する*/> lightUnReleaseIconPre = new List<GameObject>();      //リリースなしアイコン 光
    public List<GameObject/*プレハブを参照する*/> heavyUnReleaseIconPre = new List<GameObject>();      //リリースなしアイコン 重
    public List<GameObject/*プレハブを参照する*/> sealdUnReleaseIconPre = new List<GameObject>();      //リリースなしアイコン 仙
    public List<GameObject/*プレハブを参照する*/> longDisUnReleaseIconPre = new List<GameObject>();    //リリースなしアイコン 遠
    public List<GameObject/*プレハブを参照する*/> magicianUnReleaseIconPre = new List<GameObject>();   //リリースなしアイコン 魔
    public List<GameObject/*プレハブを参照する*/> alljobUnReleaseIconPre = new List<GameObject>();     //リリースなしアイコン 全職

    /// <summary>
    /// Layout after Start is index 0 for stamina, then the light, heavy, seald, longDis, magician
    /// and alljob lists appended in that order; unReleaseIconPre uses the same layout so equal
    /// indices give matching pairs.
    /// </summary>
    private List<GameObject> releaseIconPre = new List<GameObject>();         //Start Function　でリソースを読み込み後格納される
    private List<GameObject> unReleaseIconPre = new List<GameObject>();       //Start Function　でリソースを読み込み後格納される

    //デバッグ用
    public bool isDebugError = true;

    ///<summary>
    /// アイコンのプレハブをリストに格納する
    ///</summary>
    void Start()
    {
        //リリースアイコン格納
        //スタミナ
        releaseIconPre.Add(staminaReleaseIconPre);

        //光（2）,
        CreatePrefabList(lightReleaseIconPre, releaseIconPre);

        //重（3）
        CreatePrefabList(heavyReleaseIconPre, releaseIconPre);

        //仙（4）
        CreatePrefabList(sealdReleaseIconPre, releaseIconPre);

        //遠（5）
        CreatePrefabList(longDisReleaseIconPre, releaseIconPre);

        //魔（6）
        CreatePrefabList(magicianReleaseIconPre, releaseIconPre);

        //全職（7）
        CreatePrefabList(alljobReleaseIconPre, releaseIconPre);



        //未リリースアイコン格納
        //スタミナ
        unReleaseIconPre.Add(staminaUnReleaseIconPre);

        //光（2）
        CreatePrefabList(lightUnReleaseIconPre, unReleaseIconPre);

        //重（3）
        CreatePrefabList(heavyUnReleaseIconPre, unReleaseIconPre);

        //仙（4）
        CreatePrefabList(sealdUnReleaseIconPre, unReleaseIconPre);

        //遠（5）
        CreatePrefabList(longDisUnReleaseIconPre, unReleaseIconPre);

        //魔（6）
        CreatePrefabList(magicianUnReleaseIconPre, unReleaseIconPre);

        //全職（7）
        CreatePrefabList(alljobUnReleaseIconPre, unReleaseIconPre);
    }

    ///<summary>
    /// リストの要素を格納先のリストに追加する
    ///</summary>
    private void CreatePrefabList(List<GameObject/*プレハブを参照するGameObject直下のList*/> list, List<GameObject> targetList)
    {
        // Appends in list order, including null slots, so positions stay fixed; removing an
        // inspector entry instead shifts every later icon's index.
        foreach (GameObject obj in list)
        {
            targetList.Add(obj);
        }
    }



    //リリースアイコン追加関数
    public GameObject/*Jobcraft層で生成*/ GetReleaseIconObj(int jobType, int iconType, GameObject/*Jobcraft層で使用したGameObjectを参照*/ parent, int size)
    {
        // The stride of 5 means each job list must hold five prefabs, with iconType 2 to 6 picking
        // its first to fifth entry and +1 skipping the stamina slot; e.g. jobType 2, iconType 3
        // gives 5*1+1+1 = 7, the second heavy prefab.
        int index = (5 * (jobType - 1) + (iconType - 2) + 1);
        // An index outside the list, such as iconType 0 from an unmapped GetIconType value
        // (jobType 1 gives -1), makes the List indexer throw ArgumentOutOfRangeException.
        GameObject obj = (GameObject)GameObject.Instantiate(releaseIconPre[index]);

        obj.transform.SetParent(parent.transform);
        GameUIManager.Instance.InitRectTransform(obj, Vector3.one);
        obj.AddComponent<SynchroLimitButtonColor>();
        // Makes the icon a square of the requested side, e.g. size 64 gives 64x64.
        obj.GetComponent<RectTransform>().sizeDelta = new Vector2(size, size);

        return obj;
    }

    //スタミナ用リリースアイコン追加関数
    public GameObject GetStaminaReleaseIconObj(GameObject parent, int size, int staminaValue)
    {
        GameObject obj = (GameObject)GameObject.Instantiate(releaseIconPre[0]);

        obj.transform.SetParent(parent.transform);
        GameUIManager.Instance.InitRectTransform(obj, Vector3.one);
        obj.AddComponent<SynchroLimitButtonColor>();
        obj.GetComponent<RectTransform>().sizeDelta = new Vector2(size, size);
        // The prefab's first child must carry a Text; the plus sign is always prefixed, so 30
        // shows "+30".
        obj.transform.GetChild(0).GetComponent<Text>().text = "+" + staminaValue;

        // ギフトアイコン
        var image = obj.GetComponent<Image>();
        image.sprite = MemoryCleanManager.Instance.GiftSprite;
        // new Material copies JCGiftMat, so each stamina icon gets its own material and changing
        // it leaves the shared asset alone.
        image.material = new Material(MemoryCleanManager.Instance.JCGiftMat);

        return obj;
    }

    //未リリースアイコン追加関数
    public GameObject GetUnReleaseIconObj(int jobType, int iconType, GameObject parent, int size)
    {
        // Same index formula as GetReleaseIconObj, so the same jobType and iconType pick the
        // unreleased counterpart of that release icon.
        int index = (5 * (jobType - 1) + (iconType - 2) + 1);
        GameObject obj = (GameObject)GameObject.Instantiate(unReleaseIconPre[index]);

        obj.transform.SetParent(parent.transform);
        GameUIManager.Instance.InitRectTransform(obj, Vector3.one);
        obj.AddComponent<SynchroLimitButtonColor>();
        obj.GetComponent<RectTransform>().sizeDelta = new Vector2(size, size);

        return obj;
    }

    //スタミナ用未リリースアイコン追加関数
    public GameObject GetStaminaUnreleaseIconObj(GameObject parent, int size)
    {
        GameObject obj = (GameObject)GameObject.Instantiate(unReleaseIconPre[0]);

        obj.transform.SetParent(parent.transform);
        GameUIManager.Instance.InitRectTransform(obj, Vector3.one);
        obj.AddComponent<SynchroLimitButtonColor>();
        obj.GetComponent<RectTransform>().sizeDelta = new Vector2(size, size);

        return obj;
    }

    /// <summary>
    /// endAction runs after the response is disposed whether the load succeeded or not; the object
    /// is only built when the load succeeded and parent still exists.
    /// </summary>
    private IEnumerator LoadGiftIcon(string path, Transform parent, System.Action endAction, int size)
    {
        using (NetworkManager.NetworkResponse nr = Singleton<NetworkManager>.Instance.LoadAssetBundle(path, true, false, 0, string.Empty))
        {
            while (!nr.IsDone)
            {
                // Yielding 0 resumes on the next frame, so this polls once per frame.
                yield return 0;
            }

            if (nr.Error == null && nr.AssetBundle != null)
            {
                if (parent != null)
                {
                    GameObject obj = (GameObject)GameObject.Instantiate(nr.AssetBundle);
                    obj.transform.SetParent(parent);
                    obj.transform.localPosition = Vector3.zero;
                    obj.transform.localScale = Vector3.one;
                    obj.AddComponent<SynchroLimitButtonColor>();
                    obj.GetComponent<RectTransform>().sizeDelta = new Vector2(size, size);
                }
            }
        }

        endAction();
    }

    /// <summary>
    /// 移動先のオブジェクト取得
    /// </summary>
    public IEnumerator GetCraftBoardAsset(int id)
    {
        //表示中以外のボードぶんのオブジェクトを用意しておく
        bool isPosEnd = false;

        // yield return on StartCoroutine already suspends until GetCraftBoardPos ends; the flag
        // loop then waits for its endAction as well.
        yield return StartCoroutine(GetCraftBoardPos(id, () =>
        {
            isPosEnd = true;
        }));
        while (!isPosEnd)
        {
            //ジョブクラフトボードのポジションオブジェクトが帰ってくるまで待つ
            yield return 0;
        }
    }

    /// <summary>
    /// ポジションオブジェクト取得
    /// </summary>
    private IEnumerator GetCraftBoardPos(int id, System.Action endAction)
    {
        // A cached id completes at once without touching the network.
        if (posObjDic.ContainsKey(id))
        {
            endAction();
            yield break;
        }

        // Ids are zero-padded to four digits, e.g. 12 gives
        // "/Jobcraft/Position/jc0012_position_pre".
        string path = "/Jobcraft/Position/jc" + id.ToString().PadLeft(4, '0') + "_position_pre";

        using (NetworkManager.NetworkResponse data = Singleton<NetworkManager>.Instance.LoadAssetBundle(path, false, false, 0, string.Empty))
        {
            while (!data.IsDone)
            {
                yield return 0;
            }

            if (data.Error == null && data.AssetBundle != null)
            {
                Object posData = data.AssetBundle;
                posObjDic.Add(id, posData);
            }
            else if (data.isTimeout)
            {
                var isEnd = false;

                //リトライ
                GameUIManager.Instance.ctrlPopup.MakeTimeoutPopup("いいえ", () =>
                {
                    // Retry restarts the whole coroutine, which checks the cache again; its
                    // callback both ends this wait and forwards to the caller's endAction, so the
                    // caller is told once.
                    StartCoroutine(GetCraftBoardPos(id, () =>
                    {
                        isEnd = true;
                        endAction();
                    }));
                }, () =>
                {
                    Singleton<GameSceneManager>.Instance.ChangeScene(SCENE_NAME.Mypage);
                    isEnd = true;
                });

                // This wait stays inside the using block, so the timed-out response is not
                // disposed until the popup is answered and any retry ends.
                while (!isEnd)
                {
                    yield return 0;
                }

                yield break;
            }
        }

        // Reached after a success, or after an error that was not a timeout, in which case nothing
        // was stored in posObjDic.
        endAction();
    }

    /// <summary>
    /// 背景オブジェクト取得
    /// </summary>
    private IEnumerator GetCraftBoardBg(int id, System.Action endAction)
    {
        // Waits for the bundle load, then disposes the response and calls endAction; nothing from
        // the response is read.
        string path = "/Jobcraft/Bg/jc" + id.ToString().PadLeft(4, '0') + "_bg_pre";

        using (NetworkManager.NetworkResponse nr = Singleton<NetworkManager>.Instance.LoadAssetBundle(path, true, false, 0, string.Empty))
        {
            while (!nr.IsDone)
            {
                yield return 0;
            }

        }

        endAction();
    }

    /// <summary>
    /// 背景オブジェクト取得(呼出し側)
    /// </summary>
    public GameObject GetCraftBoardBg(int id, GameObject parent)
    {
        string path = "/Jobcraft/Bg/jc" + id.ToString().PadLeft(4, '0') + "_bg_pre";

        // Reuses a controller already on the parent, so repeated calls for the same parent share
        // one.
        UIAssetLoadController loader = parent.GetComponent<UIAssetLoadController>();
        if (loader == null)
        {
            loader = parent.AddComponent<UIAssetLoadController>();
        }

        return loader.MakeAssetLoadingObjDontDestroyAtNotActive(LoadingController.LOAD_UI_SIZE.L128x128, parent.transform, (t) =>
        {
            // The coroutine runs on this singleton rather than on the parent, so it keeps running
            // while this component lives; DestroyAssetLoadObj runs on the same loader once the
            // load ends, whether or not it succeeded.
            StartCoroutine(LoadCraftBoardBackGround(path, t, () =>
            {
                loader.DestroyAssetLoadObj();
            }));
        });
    }

    private IEnumerator LoadCraftBoardBackGround(string path, Transform parent, System.Action action)
    {
        using (NetworkManager.NetworkResponse nr = Singleton<NetworkManager>.Instance.LoadAssetBundle(path, true, false, 0, string.Empty))
        {
            while (!nr.IsDone)
            {
                yield return 0;
            }

            // Only Error is checked here, unlike LoadGiftIcon, which also tests AssetBundle for
            // null.
            if (nr.Error == null)
            {
                GameObject obj = (GameObject)GameObject.Instantiate(nr.AssetBundle);
                obj.transform.SetParent(parent);
                obj.transform.localPosition = Vector3.zero;
                obj.transform.localScale = Vector3.one;

                // GetComponentInChildren searches the object itself first, so this is the root's
                // own Transform, and iterating a Transform visits only its direct children: the
                // root and deeper descendants keep their layers.
                Transform children = obj.GetComponentInChildren<Transform>();
                foreach (Transform child in children)
                {
                    child.gameObject.layer = 9;
                }
            }
        }

        action();
    }

    /// <summary>
    /// ボードアイコン取得
    /// </summary>
    public GameObject GetBoardIcon(int id, GameObject parent, ChangeBoardUIController ctrlChangeBoardUI)
    {
        string path = "/Jobcraft/Board/jc" + id.ToString().PadLeft(4, '0') + "_board_pre";

        UIAssetLoadController loader = parent.GetComponent<UIAssetLoadController>();
        if (loader == null)
        {
            loader = parent.AddComponent<UIAssetLoadController>();
        }

        // Same pattern as the background getter but with the smaller L64x64 loading size.
        return loader.MakeAssetLoadingObjDontDestroyAtNotActive(LoadingController.LOAD_UI_SIZE.L64x64, parent.transform, (t) =>
        {
            StartCoroutine(LoadBoardIcon(id, path, t, ctrlChangeBoardUI, () =>
            {
                loader.DestroyAssetLoadObj();
            }));
        });
    }

    private IEnumerator LoadBoardIcon(int id, string path, Transform parent, /*boardアイコン用：*/ChangeBoardUIController ctrlChangeBoardUI, System.Action action)
    {
        using (NetworkManager.NetworkResponse nr = Singleton<NetworkManager>.Instance.LoadAssetBundle(path, true, false, 0, string.Empty))
        {
            while (!nr.IsDone)
            {
                yield return 0;
            }

            // Waits one more frame after the load finishes before instantiating.
            yield return 0;

            if (nr.Error == null)
            {
                GameObject obj = (GameObject)GameObject.Instantiate(nr.AssetBundle);
                obj.transform.SetParent(parent);
                obj.transform.localPosition = Vector3.zero;
                obj.transform.localScale = Vector3.one;
            }
        }

        action();
    }

    /// <summary>
    /// Maps asset icon types 1 to 5 onto icon types 2 to 6 used by the icon index formula; e.g. 4
    /// gives 2, the first prefab of a job's list. Any other value gives 0.
    /// </summary>
    private int GetIconType(int assetIconType)
    {
        int iconType = 0;

        switch (assetIconType)
        {
            case 1:
                iconType = 3;
                break;

            case 2:
                iconType = 5;
                break;

            case 3:
                iconType = 6;
                break;

            case 4:
                iconType = 2;
                break;

            case 5:
                iconType = 4;
                break;
        }

        return iconType;
    }

    /// <summary>
    /// Inverse of GetIconType for 2 to 6: GetAssetType(GetIconType(a)) returns a for a from 1 to 5,
    /// e.g. 1 to 3 and back to 1. Other values give 0.
    /// </summary>
    private int GetAssetType(int type)
    {
        int assetType = 0;

        switch (type)
        {
            case 2:
                assetType = 4;
                break;

            case 3:
                assetType = 1;
                break;

            case 4:
                assetType = 5;
                break;

            case 5:
                assetType = 2;
                break;

            case 6:
                assetType = 3;
                break;
        }

        return assetType;
    }

    /// <summary>
    /// アセットロード用のCoroutine  エリア選択背景取得
    /// </summary>
    public IEnumerator LoadBGCoroutine()
    {
        string fullPath = "/Image/Ui_bg/bu0010_tex";
        bool isFailed = false;

        using (NetworkManager.NetworkResponse nr = Singleton<NetworkManager>.Instance.LoadAssetBundle(fullPath, true, false, 0, string.Empty))
        {
            while (!nr.IsDone)
            {
                yield return 0;
            }

            if (nr.Error == null && nr.AssetBundle != null)
            {
                // The explicit cast throws InvalidCastException if the loaded object is not a
                // Texture2D.
                BackgroundTex = (Texture2D)nr.AssetBundle;
                yield return 0;
            }
            else
            {
                // On failure the response is released first, and the load runs again only when
                // the retry popup is accepted.
                isFailed = true;
            }
        }

        // Any error, not only a timeout, leads to the popup here.
        if (isFailed)
        {
            var isEnd = false;
            var isRetry = false;

            //リトライ
            GameUIManager.Instance.ctrlPopup.MakeTimeoutPopup("いいえ", () =>
            {
                // Retry only sets flags; the reload starts after the wait loop below.
                isRetry = true;
                isEnd = true;
            }, () =>
            {
                Singleton<GameSceneManager>.Instance.ChangeScene(SCENE_NAME.Mypage);
                isEnd = true;
            });

            while (!isEnd)
            {
                yield return 0;
            }

            if (isRetry)
            {
                // Each retry nests one coroutine deeper, and this one resumes only after the
                // nested load ends, so a caller yielding on LoadBGCoroutine waits through every
                // retry.
                yield return StartCoroutine(LoadBGCoroutine());
            }
        }
    }
}
