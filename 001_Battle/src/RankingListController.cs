/*
 * Drives the ranking board popup. Init stores the event's Data, shows or hides the solo and multi
 * tabs from multiFlag, and one frame later loads the first page of the chosen category. Every load
 * goes through loadRanking, which fetches a 100-entry page into the cached soloData or multiData.
 * It then updates the title, tabs, jump-to-my-rank button, list controller and reward URL. Button
 * handlers registered in Start switch tabs, jump to the player's page, pick a rank range through a
 * drum-roll prefab, open the reward web view or close the popup.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine.UI;
using UnityEngine.Events;
using UniRx;

/// <summary>
/// ランキングボードのメインコントローラー
/// </summary>
public class RankingListController : MonoBehaviour {

    //イベント名表示のテキスト
    public Text TitleText;

    //報酬表示用webview
    public InfoController Info;

    //報酬一覧表示ボタン
    public Button RewardButton;

    //自分の箇所表示ボタン
    public Button MyBorderButton;

    //マルチランキング選択中のタブ
    public Button MultiOnButton;

    //マルチランキング表示切替ボタン
    public Button MultiOffButton;

    //ソロランキング選択中のタブ
    public Button SoloOnButton;

    //ソロランキング表示切替ボタン
    public Button SoloOffButton;

    //閉じるボタン
    public Button CloseButton;

    //閉じるアニメーター
    public Animator CloseAnimator;


    //ソロランキング表示
    public SoloRankingListController SoloController;

    //マルチランキング表示
    public MultiRankingListController MultiController;

    //ランキング順位帯選択ドラムロールのプレハブ
    [SerializeField]
    private GameObject ShowRangeDramroll;

    //ランキング順位帯選択ボタン
    [SerializeField]
    private Button DramRollButtonSolo;
    [SerializeField]
    private Button DramRollButtonMulti;

    //ランキング順位帯表示のテキスト
    [SerializeField]
    private Text ShowRangeTextSolo;
    [SerializeField]
    private Text ShowRangeTextMulti;

    //順位帯
    private int showRangeIndexSolo = -1;
    private int showRangeIndexMulti = -1;

    /// <summary>ランキングタブのタブ表示関係
    /// ソロ・マルチ両方のランキングがある時のみ表示する
    /// </summary>
    public GameObject TabSpaceObject, TabObject;

    //データキャッシュ
    private Data data;

    //ソロのデータキャッシュ
    private RankingDatabase.SoloRankingData soloData;

    //マルチのデータキャッシュ
    private RankingDatabase.MultiRankingData multiData;

    //直近のランキング取得が失敗したか
    private bool loadFailed;


    //ランキング表示のカテゴリ
    public enum Category
    {
        Solo,
        Multi,
    }
    /// <summary>
    /// Multi is only the starting value; initCoroutine and each successful load overwrite it.
    /// </summary>
    private Category current = Category.Multi;

    /// <summary>
    /// Appended to the server program path from GameDataManager for every ranking request.
    /// </summary>
    string baseUrl = "api/ranking/event/multi/sort";

    //報酬一覧表示用URL
    string rewardUrl = string.Empty;

    /// <summary>ランキング表示に必要なイベント情報
    /// </summary>
    public class Data
    {
        public int eventId;
        public int rankingFlag;

        /// <summary>
        /// Read by Init and initCoroutine: 0 shows the tabs and starts on Multi, 1 starts on Solo,
        /// and 2 starts on Multi without tabs.
        /// </summary>
        public int multiFlag;


        public Data(int eid, int rankingFlag, int multiFlag)
        {
            eventId = eid;
            this.rankingFlag = rankingFlag;
            this.multiFlag = multiFlag;
        }
    }

    // Use this for initialization
    void Start() {
        //報酬一覧を開く処理
        RewardButton.OnClickAsObservable()
            .Where(x => data != null && Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape))
            .Subscribe(x =>
            {
                // A click counts only after Init has set data, with fewer than two touches and
                // Escape not held. The tab-switch and jump buttons use the same filter.
                openRewardWebView();
            });

        //マルチランキング表示切替ボタン
        if (MultiOffButton != null)
        {
            MultiOffButton.OnClickAsObservable()
                .Where(x => data != null && Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape))
                .Subscribe(x => 
                {
                    SetTab(Category.Multi);
                    StartCoroutine(loadRanking(Category.Multi));
                    // The range label is reset to the first page at click time, before the load
                    // finishes and even if it fails.
                    ShowRangeTextMulti.text = "1位-100位";
                });
        }


        //ソロランキング表示切替ボタン
        if (SoloOffButton != null)
        {
            SoloOffButton.OnClickAsObservable()
                .Where(x => data != null && Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape))
                .Subscribe(x =>
                {
                        SetTab(Category.Solo);
                        StartCoroutine(loadRanking(Category.Solo));
                        ShowRangeTextSolo.text = "1位-100位";
                });
        }

        //自分の順位関係に飛ぶボタン
        MyBorderButton.OnClickAsObservable()
            .Where(x => data != null && Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape))
            .Subscribe(x =>
            {
                // The rank becomes a page offset and a zero-based row within a 100-entry page.
                // Rank 250 gives offset 200 and row 49, while an exact multiple such as 200
                // belongs to the previous page, giving offset 100 and row 99. setBorderButton
                // leaves this button interactive only when myRanking exists.
                int rank = current == Category.Solo ? soloData.myRanking.ranking : multiData.myRanking.ranking ;
                int offset = rank / 100 * 100;
                var pageRank = rank % 100 - 1;

                if (rank % 100 == 0)
                {
                    offset -= 100;
                    pageRank = 99;
                }
                StartCoroutine(loadRanking(current, offset, pageRank));
                var showRangeText = current == Category.Solo ? ShowRangeTextSolo : ShowRangeTextMulti;
                // The label shows the page bounds, for example 101位-200位 for offset 100.
                showRangeText.text = string.Format("{0}位-{1}位", offset + 1, offset + 100);
            });

        //閉じるボタン
        if (CloseButton !=null)
        {
            CloseButton.OnClickAsObservable()
                .Where(x => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape))
                .Subscribe(x =>
                {
                    // The back-button manager's last event is deleted before closing here, whereas
                    // the back-button path set at the end of Start calls close directly.
                    Singleton<BackButtonManager>.Instance.DeleteLastEvent();
                    close();
                });
        }

        //ランキングドラムロール(singleモード)
        if (DramRollButtonSolo != null)
        {
            DramRollButtonSolo.OnClickAsObservable()
            .Where(x => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape))
            .Subscribe(_ =>
            {
                // Each click instantiates a new picker on the UI canvas and resets its layout with
                // InitRectTransform.
                GameObject prefab = Instantiate(ShowRangeDramroll);
                prefab.transform.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
                //表示座標のリセット
                Singleton<GameUIManager>.Instance.InitRectTransform(prefab, Vector3.one);

                RankingShowRangeDramRoll rankingShowRangeDramRoll = prefab.GetComponent<RankingShowRangeDramRoll>();
                // The callback receives the picked label and index; index n loads the page
                // starting at offset n * 100, so index 2 shows ranks 201 to 300.
                // soloData.rankingMax is read at click time, so a solo ranking must already be
                // loaded.
                rankingShowRangeDramRoll.Init((text, index) =>
                {
                    ShowRangeTextSolo.text = text;
                    showRangeIndexSolo = index;
                    //表示ランク
                    int rank = index * 100;
                    //選択した順位帯のランキングを読み込む
                    StartCoroutine(loadRanking(Category.Solo, rank));
                }, soloData.rankingMax, 100);
            })
            .AddTo(this);
        }

        //ランキングドラムロール(multiモード)
        if (DramRollButtonMulti != null)
        {
            DramRollButtonMulti.OnClickAsObservable()
            .Where(x => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape))
            .Subscribe(_ =>
            {
                GameObject prefab = Instantiate(ShowRangeDramroll);
                prefab.transform.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
                //表示座標のリセット
                Singleton<GameUIManager>.Instance.InitRectTransform(prefab, Vector3.one);

                RankingShowRangeDramRoll rankingShowRangeDramRoll = prefab.GetComponent<RankingShowRangeDramRoll>();
                // Same flow as the solo picker, but it uses multiData, the multi label and the
                // multi index.
                rankingShowRangeDramRoll.Init((text, index) =>
                {
                    ShowRangeTextMulti.text = text;
                    showRangeIndexMulti = index;
                    //表示ランク
                    int rank = index * 100;
                    //選択した順位帯のランキングを読み込む
                    StartCoroutine(loadRanking(Category.Multi, rank));
                }, multiData.rankingMax, 100);
            })
            .AddTo(this);
        }

        //戻るボタン処理
        Singleton<BackButtonManager>.Instance.SetEvent(this, close, null);
    }

    //閉じる処理
    private void close()
    {
        // The back button is disabled while the close animation plays, then re-enabled in the
        // completion callback before the object is destroyed.
        Singleton<BackButtonManager>.Instance.SetEneble(false);
        Singleton<GameUIManager>.Instance.ctrlPopup.DeletePopupAfterAnim(CloseAnimator, () =>
        {
            Singleton<BackButtonManager>.Instance.SetEneble(true);
            if (gameObject != null)
            {
                Destroy(gameObject);
            }
        });
    }



    /// <summary>
    /// ランキング表示を初期化する
    /// </summary>
    /// <param name="data"></param>
    public void Init(Data data)
    {
        this.data = data;

        if(TabObject != null)
        {
            // Tabs are shown only when multiFlag is 0.
            TabObject.SetActive(data.multiFlag == 0);
        }

        if (TabSpaceObject != null)
        {
            TabSpaceObject.SetActive(data.multiFlag == 0);
        }
        StartCoroutine(initCoroutine(data));
    }

    /// <summary>
    /// 初期化のコルーチン処理
    /// 1フレーム待ってから表示を切り替えてランキングを読み込む
    /// </summary>
    /// <param name="data"></param>
    /// <returns></returns>
    private IEnumerator initCoroutine(Data data)
    {
        yield return null;

        // multiFlag 1 activates only the solo list and selects Solo. 0 and 2 activate only the
        // multi list. Any other value activates neither list and still loads Multi.
        SoloController.gameObject.SetActive(data.multiFlag == 1);
        MultiController.gameObject.SetActive(data.multiFlag == 0 || data.multiFlag == 2);
        current = data.multiFlag == 1 ? Category.Solo : Category.Multi;
        yield return StartCoroutine(loadRanking(current));
    }

    //ランキングを取得する
    private IEnumerator getRankingData(int eventId,Category category, int offset)
    {
        var param = new Dictionary<string, string>();
        param.Add("eid", eventId.ToString());
        // offset is the number of ranks to skip and limit fixes the page at 100, which matches the
        // 100-rank steps used by the buttons and the picker.
        param.Add("offset", offset.ToString());
        param.Add("solo", category == Category.Solo ? "1" : "0");
        param.Add("limit", "100");

        using (NetworkManager.NetworkResponse responce = Singleton<NetworkManager>.Instance.Download(Singleton<GameDataManager>.Instance.GetServerProgramPath() + baseUrl, param, true, true, null, true))
        {
            while (!responce.IsDone)
            {
                yield return 0;
            }
            //ソロとマルチでデータ形式が異なるので
            //それぞれのDeSerializeで変換する
            loadFailed = responce.Error != null;
            if (responce.Error == null)
            {
                if (category == Category.Solo)
                {
                    // The data node is parsed with the parser for the requested category, because
                    // the two layouts differ.
                    soloData = RankingDatabase.SoloRankingData.DeSerialize(responce.JsonData["data"]);
                }
                else
                {
                    multiData = RankingDatabase.MultiRankingData.DeSerialize(responce.JsonData["data"]);
                }
            }
        }
    }


    /// <summary>
    /// 報酬設定画面を開く
    /// </summary>
    private void openRewardWebView()
    {
        InfoController.Request request = new InfoController.Request();
        request.url = rewardUrl;
        request.isStretch = true;
        request.WebViewCallback = (message) =>
        {
            //WebViewからのコールバック
            InfoController.WebViewCallback(message);
            // isConnect is set while the web view is open and cleared on any callback from it.
            Singleton<GameDataManager>.Instance.isConnect = false;
        };

        Info.Open(request);
        Info.InitPosition();
        Singleton<GameDataManager>.Instance.isConnect = true;
    }


    /// <summary>
    /// 現在選択タブに応じてタブオンにする
    /// </summary>
    /// <param name="category"></param>
    private void SetTab(Category category)
    {
        // Each tab button and list controller is toggled as a pair, so exactly one category is
        // visible.
        var isMulti = category == Category.Multi;
        MultiOnButton.gameObject.SetActive(isMulti);
        MultiController.gameObject.SetActive(isMulti);
        SoloOnButton.gameObject.SetActive(!isMulti);
        SoloController.gameObject.SetActive(!isMulti);
    }

    /// <summary>
    /// Shorthand overloads that default the rank offset and the scroll value to 0.
    /// </summary>
    private IEnumerator loadRanking(Category category)
    {
        yield return StartCoroutine(loadRanking(category, 0));
    }
    private IEnumerator loadRanking(Category category,int rankOffset)
    {
        yield return StartCoroutine(loadRanking(category, rankOffset, 0));
    }

    /// <summary>
    /// ランキングの表示
    /// </summary>
    /// <param name="category"></param>
    /// <param name="rankOffset"></param>
    /// <returns></returns>
    private IEnumerator loadRanking(Category category, int rankOffset, int rankScrollValue)
    {
        // A loading window covers the whole load and is removed on both the failure path and the
        // success path. The list's scroll objects are hidden and its velocity reset before
        // fetching.
        Singleton<GameUIManager>.Instance.ctrlLoading.MakeSmallLoadingWindow(LoadingController.LoadType.Connect);
        var isMulti = category == Category.Multi;
        if (isMulti)
        {
            MultiController.scroll.SetActiveObjects(false);
            MultiController.InitScrollVelocity();
        }
        else
        {
            SoloController.scroll.SetActiveObjects(false);
            SoloController.InitScrollVelocity();
        }

        //ランキングデータの取得開始
        yield return StartCoroutine(getRankingData(data.eventId, category, rankOffset));
        // On failure nothing else changes: tab, title, button, list, rewardUrl and current keep
        // their previous state.
        if (loadFailed)
        {
            Singleton<GameUIManager>.Instance.ctrlLoading.DestroyLoadingWindow();
            yield break;
        }

         
        // These calls read recordEmpty and myRanking from the freshly cached data for this
        // category.
        setText(category);
        SetTab(category);
        setBorderButton(category);

        if (isMulti)
        {
            // rankScrollValue is passed through to Set; the jump button uses it to land on the
            // player's row.
            MultiController.Set(new MultiRankingListController.Data(multiData, rankOffset,data), rankScrollValue);

            MultiController.Observe();
        }
        else
        {
            SoloController.Set(new SoloRankingListController.Data(soloData, rankOffset,data), rankScrollValue);

            SoloController.Observe();
        }

        // rewardUrl and current change only after a successful load, so the reward button opens
        // the URL of the category shown last.
        rewardUrl = category == Category.Solo ? soloData.rewardUrl : multiData.rewardUrl;
        this.current = category;
        Singleton<GameUIManager>.Instance.ctrlLoading.DestroyLoadingWindow();
        }

    /// <summary>
    /// ランキングの上で表示用のタイトルを挿入する
    /// </summary>
    /// <param name="category"></param>
    private void setText(Category category)
    {
        if(category == Category.Solo)
        {
            TitleText.text = soloData.recordEmpty.title_text;
        }
        else
        {
            TitleText.text = multiData.recordEmpty.title_text;
        }
    }

    /// <summary>
    /// 自分の位置を反映する
    /// 
    /// </summary>
    /// <param name="category"></param>
    private void setBorderButton(Category category)
    {
        var isEnable = true;
        if (category == Category.Solo)
        {
            if (soloData.myRanking == null)
            {
                isEnable = false;
            }
            else if (soloData.myRanking.isRankIn == 0)
            {
                isEnable = false;
            }
        }
        else
        {
            if (multiData.myRanking == null)
            {
                isEnable = false;
            }
            else if (multiData.myRanking.isRankIn == 0)
            {
                isEnable = false;
            }
        }
        // The button is enabled only when myRanking exists and isRankIn is non-zero. The matching
        // animator state is played so the look follows interactable.
        MyBorderButton.interactable = isEnable;

        var animationStateName = isEnable ? "Normal" : "Disabled";
        MyBorderButton.animator.Play(animationStateName);

    }
}
