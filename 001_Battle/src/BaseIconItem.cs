/*
 * Base for one icon cell in an icon list. The owner hands it a request with Set and then calls
 * Observe, which shows or hides the cell and its new and selected badges from that request.
 * Observe then starts a coroutine that fetches the image as an asset bundle by path, showing a
 * loading indicator and keeping the image transparent until the fetch ends. Tap plays a sound and
 * passes the request back through its callback. Subclasses supply the request type and may hook
 * setNewIcon, which runs before the new badge is applied.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 各アイコンリストのベースとなるスクリプト
/// </summary>
public class BaseIconItem<T> : MonoBehaviourCustom where T : BaseIconItem<T>.BaseRequest
{

    /// <summary>
    /// Display state for one cell; T must derive from this class, so TapCallback receives the
    /// derived request type.
    /// </summary>
    public class BaseRequest
    {
        public string url;                              //パス
        public int icon_id;                             //外見情報
        public bool isNew;                              //新アイコンフラグ
        public bool isSelect;                           //装備フラグ
        public bool isActive;                           //表示有無
        public UnityEngine.Events.UnityAction<T> TapCallback;//タップ時に呼び出す
    }

    /// <summary>表示するデータ</summary>
    protected T data;

    /// <summary>NewMaterial有無</summary>
    bool isNewMaterial;

    /// <summary>表示するアイコン</summary>
    public RawImage Icon;

    /// <summary>アイコン読み込みスクリプト</summary>
    public UIAssetLoadController IconLoader;

    /// <summary>新着オブジェクト</summary>
    public GameObject New;

    /// <summary>装備オブジェクト</summary>
    public GameObject Select;

    /// <summary>読み込み中オブジェクト</summary>
    GameObject loadingObj;

    /// <summary>読み込み中フラグ</summary>
    bool isLoading = false;


    /// <summary>
    /// 起動時処理
    /// </summary>
    void Start()
    {
        Icon.material = null;
    }


    /// <summary>
    /// マテリアル解放
    /// </summary>
    void OnDestroy()
    {
        // The material is destroyed only when isNewMaterial is set, so a material the cell did not
        // create is left alone.
        if (Icon != null && Icon.material != null && isNewMaterial)
        {
            DestroyImmediate(Icon.material);
        }
    }


    #region 外部公開関数

    /// <summary>初期化</summary>
    public void Set(T data)
    {
        this.data = data;
    }


    /// <summary>状態のみ反映</summary>
    public virtual void Observe()
    {
        // A null request hides the whole cell. IconListCreator fills unused slots with a fresh
        // default request, whose isActive is false, so those slots are hidden by the check below.
        bool actFlag = data == null ? false : true;
        gameObject.SetActive(actFlag);
        if (!actFlag) return;

        gameObject.SetActive(data.isActive);
        if (!data.isActive) return;


        setNewIcon();

        New.SetActive(data.isNew);
        Select.SetActive(data.isSelect);

        string path = data.url;

        isLoading = true;
        // Cancels any load still running for an earlier request, so a late result cannot overwrite
        // this request's image.
        StopAllCoroutines();

        //生成数制限によって非アクティブになる瞬間があるので判定
        if (gameObject.activeInHierarchy)
        {
            // Unity cannot start a coroutine on an inactive object, so the load is skipped in that
            // case.
            StartCoroutine(LoadImage(path));
        }
    }
    #endregion


    protected virtual void setNewIcon()
    {
    }

    /// <summary>
    /// 画像読み込み
    /// </summary>
    protected virtual IEnumerator LoadImage(string path)
    {
        // The loading indicator is created on the first load and only shown again on later loads.
        if (loadingObj == null) {
            loadingObj = IconLoader.MakeAssetLoadingObjDontDestroyAtNotActive (LoadingController.LOAD_UI_SIZE.L48x48, transform, null);
        } else {
            loadingObj.SetActive (true);
        }

        // Kept transparent until the fetch ends, so the earlier texture is not seen under the
        // indicator.
        Icon.color = Color.clear;

        yield return null;

        // The response is disposed when the block exits; IsDone is polled once per frame.
        using (NetworkManager.NetworkResponse response = NetworkManager.Instance.LoadAssetBundle(path, true, false, 0, string.Empty))
        {
            while (!response.IsDone)
            {
                yield return null;
            }
            // On error the texture is left as it was, but the steps below still run, so the
            // indicator is hidden and the image made visible either way.
            if (response.Error == null && Icon != null)
            {
                Icon.texture = response.AssetBundle as Texture2D;
            }
        }


        isLoading = false;

        Icon.color = Color.white;
        loadingObj.SetActive (false);
        Icon.gameObject.SetActive(false);
        Icon.gameObject.SetActive(true);

    }

    /// <summary>タップ判定に呼び出し</summary>
    public void Tap()
    {
        // Taps with two or more fingers are ignored.
        if (Input.touchCount >= 2) return;

        CriSoundManager.Instance.PlaySystemSE("TapSoundSE", "ts0003");

        if (data.TapCallback != null)
        {
            data.TapCallback(data);
        }
    }
}
