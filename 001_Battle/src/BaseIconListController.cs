/*
 * Base controller for a paged icon-list popup. Create stores the popup data, asks the subclass's
 * ConvertToIconData for the full request list, splits it into pages of 30, builds InstanceCount
 * cells under Grid and fills them with the current page; Init does the same without building
 * cells. Next and Prev wrap around the page ends, refill the cells and refresh them. Closing
 * blocks input, waits for the close animation, hides the popup and then runs the data's close
 * callback.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// アイコンリスト画面ベースコントローラ
/// </summary>
public class BaseIconListController<TData, TIconData> : MonoBehaviour
    where TData : BaseIconListController<TData, TIconData>.BaseData
    where TIconData : BaseIconItem<TIconData>.BaseRequest, new()
{
    // ポップアップ情報
    public class BaseData
    {
        public UnityAction closeCallback;               //閉じた時に呼び出すコールバック
    }

    /// <summary>一覧で表示されているリクエストデータ</summary>
    List<TIconData> iconData;

    /// <summary>ページ分割したリクエストデータ</summary>
    PageList<TIconData> pageData;

    /// <summary>生成するアイコンの数</summary>
    public int InstanceCount;

    /// <summary>生成するアイコンのオブジェクト</summary>
    public GameObject InstanceObject;

    /// <summary>アイコン生成情報</summary>
    public IconListCreator Creator;

    /// <summary>ページ遷移ボタン</summary>
    public Button RightButton, LeftButton;

    /// <summary>現在のページ数</summary>
    public Text CurrentPageText;

    /// <summary>最大ページ数</summary>
    public Text MaxPageText;

    /// <summary>スクロール制御コンポーネント</summary>
    public ScrollRect Scroll;

    /// <summary>回転する基準となるオブジェクト</summary>
    public GameObject Grid;

    /// <summary>ポップアップに表示するデータ</summary>
    protected TData data;

    /// <summary>
    /// Given one action in Awake that closes the popup and removes the latest back-button entry.
    /// </summary>
    public ButtonEvents ButtonEvent;

    public OnEventWaitAnimator CloseAnim;


    /// <summary>
    /// Awake
    /// </summary>
    void Awake()
    {
        // Created here so Init can call Clear even before Create has run.
        iconData = new List<TIconData>();

        ButtonEvent.Set(new List<UnityAction> { () => {
            close();
            BackButtonManager.Instance.DeleteLastEvent();
        }});

        // Built from inspector values; no cells exist until Create calls baseCreate.
        Creator = new IconListCreator(InstanceCount, InstanceObject);
    }


    /// <summary>
    /// Start
    /// </summary>
    void Start()
    {
        LeftButton.onClick.AddListener(delegate () { Prev(); });
        RightButton.onClick.AddListener(delegate () { Next(); });
    }

    /// <summary>
    /// 画面表示
    /// </summary>
    void OnEnable()
    {
        // Registers close with the back-button manager each time the popup is shown.
        BackButtonManager.Instance.SetEvent(this, close, null);

        StartCoroutine(initScroll());

    }

    // スクロール位置を調整する処理
    IEnumerator initScroll() {
        // Waits until the end of the frame, then clears leftover scroll motion and returns the
        // grid to its origin.
        yield return new WaitForEndOfFrame();
        Scroll.velocity = Vector2.zero;
        Grid.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
    }

    #region オーバーライド 

    /// <summary>
    /// リクエストデータに変換
    /// </summary>
    public virtual List<TIconData> ConvertToIconData()
    {
        // Subclasses build the requests from data, which Create and Init set before calling this.
        return new List<TIconData>();
    }

    #endregion

    #region ページ制御

    /// <summary>
    /// 画面生成
    /// </summary>
    public void Create(TData data)
    {
        //画面情報設定
        this.data = data;

        iconData = ConvertToIconData();

        // Each page holds up to 30 requests. Creator.Set shows only as many as there are cells and
        // gives any extra cells an empty request.
        pageData = new PageList<TIconData>(iconData, 30);

        // baseCreate appends new cells on every call, so Create is for the first build and Init
        // refreshes the same cells.
        Creator.baseCreate(Grid);

        Creator.Set(pageData.GetCurrentPage());

        pageTextUpdate();
    }


    /// <summary>
    /// ポップアップ情報設定
    /// </summary>
    public void Init(TData data)
    {
        this.data = data;

        iconData.Clear();
        iconData = new List<TIconData>();

        iconData = ConvertToIconData();

        pageData = new PageList<TIconData>(iconData, 30);

        // Refills the cells built by Create; with no prior Create the creator has no cells and
        // nothing is shown.
        Creator.Set(pageData.GetCurrentPage());

        pageTextUpdate();
    }


    /// <summary>
    /// アイコンの状態のみ更新
    /// </summary>
    public void Observe()
    {
        Creator.Observe();

        // Both arrows are disabled only when there is exactly one page.
        RightButton.interactable = pageData.MaxPage == 1 ? false : true;
        LeftButton.interactable = pageData.MaxPage == 1 ? false : true;
    }


    /// <summary>
    /// 次ページのアイコンを表示
    /// </summary>
    public void Next()
    {
        Grid.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
        Scroll.velocity = Vector2.zero;

        // From the last page Next wraps to page 0; with 3 pages, index 2 goes to index 0.
        var list = pageData.IsEndPage ?
            pageData.GetSelectPage(0) :
            pageData.GetNextPage();

        Creator.Set(list);
        Creator.Observe();

        pageTextUpdate();
    }


    /// <summary>
    /// 前ページのアイコンを表示
    /// </summary>
    public void Prev()
    {
        Grid.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
        Scroll.velocity = Vector2.zero;

        // From the first page Prev wraps to MaxPage - 1; with 3 pages, index 0 goes to index 2.
        var list = pageData.IsFirstPage ?
            pageData.GetSelectPage(pageData.MaxPage - 1) :
            pageData.GetPrevPage();

        Creator.Set(list);
        Creator.Observe();

        pageTextUpdate();
    }


    /// <summary>
    /// ページ情報のテキストを更新する処理
    /// </summary>
    void pageTextUpdate()
    {
        MaxPageText.text = pageData.MaxPage.ToString();
        // PageIndex is zero-based, so it is shown plus one.
        CurrentPageText.text = (pageData.PageIndex + 1).ToString();
    }
    #endregion


    /// <summary>
    /// 画面を閉じる処理
    /// </summary>
    protected void close()
    {
        // Input and the back button stay off until the animation callback turns them back on, so
        // taps and back presses are blocked while the popup closes.
        GameSceneManager.Instance.SetEventSystemEneble(false);
        BackButtonManager.Instance.SetEneble(false);
        CloseAnim.WaitBooleanEndEvent("PopupFlag", false,
            delegate () {
                GameSceneManager.Instance.SetEventSystemEneble(true);
                BackButtonManager.Instance.SetEneble(true);
                // The popup is hidden before closeCallback runs.
                this.gameObject.SetActive(false);
                if (data.closeCallback != null) {
                    data.closeCallback.Invoke();
                }
                
            });
        
    }


    /// <summary>
    /// アイコンの生成と表示を行うクラス
    /// </summary>
    public class IconListCreator
    {
        /// <summary>生成するアイコンの数</summary>
        int instanceCount;

        /// <summary>生成するアイコンのオブジェクト</summary>
        GameObject instanceObject;

        /// <summary>生成したアイコン</summary>
        List<BaseIconItem<TIconData>> instanceIconList;

        public IconListCreator(int instanceCount, GameObject instanceObject)
        {
            this.instanceCount = instanceCount;
            this.instanceObject = instanceObject;
            instanceIconList = new List<BaseIconItem<TIconData>>();
        }

        /// <summary>
        /// アイコンを生成してGridに配置
        /// </summary>
        public void baseCreate(GameObject Grid)
        {
            // Each call appends InstanceCount cells under Grid; the prefab must carry a
            // BaseIconItem for the same request type.
            for (int i = 0; i < instanceCount; i++)
            {
                GameObject obj = Instantiate(instanceObject);
                BaseIconItem<TIconData> item = obj.GetComponent<BaseIconItem<TIconData>>();
                RectTransform rect = obj.GetComponent<RectTransform>();
                rect.SetParent(Grid.transform);
                rect.anchoredPosition = Vector2.zero;
                rect.localPosition = Vector3.zero;
                rect.localScale = Vector3.one;
                instanceIconList.Add(item);
            }
        }

        /// <summary>
        /// 表示するデータを設定
        /// </summary>
        public void Set(List<TIconData> dataList)
        {
            for (int i = 0; i < instanceIconList.Count; i++)
            {
                // Cells past the page's end get a default request with isActive false, so Observe
                // hides them; 12 cells and a 5-item page leave 7 hidden.
                if (i < dataList.Count)
                {
                    instanceIconList[i].Set(dataList[i]);
                }
                else
                {
                    instanceIconList[i].Set(new TIconData());
                }
            }
        }

        /// <summary>
        /// 状態だけ更新
        /// </summary>
        public void Observe()
        {
            foreach (BaseIconItem<TIconData> item in instanceIconList)
            {
                item.Observe();
            }
        }
    }
}
