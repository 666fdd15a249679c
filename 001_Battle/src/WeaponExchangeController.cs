/*
 * Shows the player's exchange-candidate weapons as a sorted, job-filtered list split into pages of
 * WeaponMaxPageNum icons, with a detail panel for the tapped icon. Init builds the detail panel
 * and job filter, sorts the data, splits it into pages through InitWeaponDataList, then MakeList
 * draws the current page through the GetDataCount and SetData overrides. Tapping an icon stores
 * its id in swData, and the exchange button opens the material selection screen with it. The sort
 * and refine popups return new results through SortUpdate, which rebuilds pages from the first
 * one. IsEnd is shared by every button filter and blocks input once the screen starts leaving.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using UniRx;
using UniRx.Triggers;
using UnityEngine.UI;

/// <summary>
/// 武器一覧画面用コントローラ
/// </summary>
public class WeaponExchangeController: ScrollVirtualObjLineUpBase
{
    /// <summary>
    /// 1ページあたりに表示する武器数
    /// </summary>
    public const int WeaponMaxPageNum = 50;

    /// <summary>
    /// データベースから名前を取得する、その際のパス名
    /// </summary>
    public const string get_path = "";  

    #region ScrollItem

    #region Prefab&objects
        // 詳細表示プレハブ
        public GameObject DetailBase;

        // 詳細表示オブジェの親
        public GameObject DetailBaseParent;

        // WeaponDetailController
        public WeaponDetailController detailController;

        // ソート状態
        public Text SortText;

        // 今のページ数
        public Text NowPageText;

        // 最大ページ数
        public Text MaxPageText;

        // カードがないときに表示するもの
        public GameObject EmptyObj;

        // ソートボタン
        public Button SortBtn;

        // 精錬ボタン
        public Button RefineBtn;

        // 交換ボタン
        public Button ExchangeBtn;

        // 上限表示用バー
        public Scrollbar ScrollBar;
    #endregion

    #region Bool
        // リストが生成されているかどうか
        public bool IsMakeList = false;
    #endregion

    #region Int
        // 現在のページ番号
        public int NowPageNum = 0;
    #endregion

    #region JobSortDictionary
        /// <summary>
        /// jobごと絞り込みのDictionary
        /// </summary>
        private Dictionary<WeaponJob, bool> JobSortDic = null;
    #endregion

    #region List
        /// <summary>
        /// アイテム管理配列
        /// </summary>
        public List<List<WeaponDataModel>> WeaponData = new List<List<WeaponDataModel>>();
    #endregion

    #region ButtonObj
        /// <summary>
        /// 次のページへ移るボタン
        /// </summary>
        public Button RightArrowBtn;

        /// <summary>
        /// 前のページへ移るボタン
        /// </summary>
        public Button LeftArrowBtn;
    #endregion

    #region Objects
        /// <summary>
        /// 武器アイコンオブジェクト
        /// </summary>
        public GameObject WeaponIconObj;

        /// <summary>
        /// 所持カードオブジェクト
        /// </summary>
        public GameObject Content;

        public SelectWeaponData swData;
    #endregion

    /// <summary>
    /// 並び替え後のデータリスト
    /// </summary>
    private List<WeaponSortData> DataList = new List<WeaponSortData>();

    public WeaponScene weaponScene = WeaponScene.Exchange;
    /// <summary>
    /// 素材選択画面のプレハブ
    /// </summary>
    public GameObject SelectMaterial;
    /// <summary>
    /// Set once the screen starts leaving (exchange or back), and checked by every button filter so
    /// no further clicks are handled during the exit coroutine.
    /// </summary>
    private bool IsEnd = false;
    public Animator anim;
    public Action EndAction;
    /// <summary>
    /// Refine-disabled flags for the whole sorted list, in the same order as the flattened pages of
    /// WeaponData, so SetData indexes it by page offset plus position.
    /// </summary>
    private List<bool> isLimitList = new List<bool>();

    public GameObject dramRollPrefab;
    public GameObject refinePrefab;
    public bool IsDetail = false;

    /// <summary>
    /// Init
    /// </summary>
    public void Init()
    {
        // Steps run in a set order: the detail panel and job filter must exist before sorting, and
        // WeaponData must be filled before MakeList, because GetDataCount and SetData read it.
        Singleton<GameSceneManager>.Instance.ChangeHeaderName(HEADER_NAME.Weapon_Exchange);
        anim.SetBool("SceneAnimFlag", true);

        List<WeaponDataModel> WeaponDataList = new List<WeaponDataModel>();
        

        // 詳細プレハブ読み込み
        var detailPanel = UnityEngine.Object.Instantiate(DetailBase);
        detailPanel.transform.SetParent(DetailBaseParent.transform);
        Singleton<GameUIManager>.Instance.InitRectTransform(
                                            detailPanel,
                                            Vector3.one);
        // 詳細表示のコントローラを設定
        detailController = detailPanel.GetComponent<WeaponDetailController>();
        // Until an icon is tapped, the detail panel shows its placeholder; SetStatus swaps these
        // two objects back.
        detailController.NoSelectObject.SetActive(true);
        detailController.ActiveObject.SetActive(false);

        // The job filter is built before sorting because CommonSort takes it as jobSortDic.
        InitJobSortDic(weaponScene);
        //武器リストを並び替える
        List<WeaponSortData> dataList = new List<WeaponSortData>(WeaponSort.GetExchangeHopeWeaponDataList());
        var convertedDataList = dataList.ConvertAll(x => new WeaponSort.Result(x));
        convertedDataList = WeaponSort.CommonSort(
            sortType: WeaponSort.LoadSortDefaultType(weaponScene),
            jobSortDic: JobSortDic,
            result: ref convertedDataList);
        List<WeaponDataModel> result_X = WeaponSort.returnWeaponDataSortDataList(convertedDataList);//positionlistでできたデータをもとに変換したリスト
        // Both lists come from the same convertedDataList, so isLimitList[i] matches the i-th
        // weapon before it is split into pages.
        isLimitList = WeaponSort.returnRefineDisabled(convertedDataList);

        //武器アイコンの生成
        WeaponDataList = result_X;
        InitWeaponDataList(WeaponDataList);

        //ページネーションの作成
        if (WeaponData.Count <= WeaponMaxPageNum)
        {
            RightArrowBtn.interactable = false;
            LeftArrowBtn.interactable = false;
        }
        else
        {
            RightArrowBtn.interactable = true;
            LeftArrowBtn.interactable = true;
        }

        //リストを作成
        MakeList();

        // Checked every frame: the exchange button is clickable only while an icon has been
        // selected into swData.
        this
            .UpdateAsObservable()
            .Subscribe(_ =>
            {
                if (swData == null) ExchangeBtn.interactable = false;
                else ExchangeBtn.interactable = true;
            })
            .AddTo(this);

        // Each button filter drops clicks after IsEnd is set, during multi-touch, or while Escape
        // is held.
        SortBtn
            .OnClickAsObservable()
            .Where(x => 
                !IsEnd &&
                Input.touchCount < 2 &&
                !Input.GetKey(KeyCode.Escape)
            )
            .Subscribe(_ =>
            {
                var dramRoll = UnityEngine.Object.Instantiate(dramRollPrefab);
                dramRoll.transform.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
                Singleton<GameUIManager>.Instance.InitRectTransform(
                                            dramRoll,
                                            Vector3.one);
                GameObject scrollPanel = dramRoll.transform.FindChild("DramRollScrollArea").gameObject;
                RectTransform rectTransform = scrollPanel.GetComponent<RectTransform>();
                rectTransform.localPosition = Vector3.zero;
                rectTransform.anchoredPosition = new Vector3(398f, -32f, 0f);
                rectTransform.localScale = Vector3.one;

                // DataList is reloaded on every open so the popup sorts the current
                // exchange-candidate data, and its result comes back through SortUpdate, which
                // resets to the first page.
                DataList = new List<WeaponSortData>(WeaponSort.GetExchangeHopeWeaponDataList());

                var request = new WeaponDramRollController.Request(
                    IsDetail,
                    weaponScene,
                    DataList,
                    JobSortDic,
                    response =>
                    {
                        SortUpdate(response.result);
                    });
                var controller = dramRoll.GetComponent<ScrollDramRollController>();
                if (controller == null) controller = dramRoll.AddComponent<ScrollDramRollController>();
                // Turns off entries 0, 2, 6 and 7 of the drum roll's contents list for this
                // screen.
                controller.ContentsList[0].gameObject.SetActive(false);   // キャラロック
                controller.ContentsList[2].gameObject.SetActive(false);   // キャラロック
                controller.ContentsList[6].gameObject.SetActive(false);   // キャラロック
                controller.ContentsList[7].gameObject.SetActive(false);   // キャラロック

                var weaponDD = dramRoll.GetComponent<WeaponDramRollController>();
                weaponDD.Set(request);
                weaponDD.Init();
            })
            .AddTo(this);
        RefineBtn
            .OnClickAsObservable()
            .Where(x => 
                !IsEnd &&
                Input.touchCount < 2 &&
                !Input.GetKey(KeyCode.Escape)
            )
            .Subscribe(_ =>
            {
                var refine = UnityEngine.Object.Instantiate(refinePrefab);
                refine.transform.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
                Singleton<GameUIManager>.Instance.InitRectTransform(
                                            refine,
                                            Vector3.one);
                var controller = refine.GetComponent<WeaponRefineController>();

                // Same reload as the sort popup; the refine popup's result is also applied through
                // SortUpdate.
                DataList = new List<WeaponSortData>(WeaponSort.GetExchangeHopeWeaponDataList());

                var request = new WeaponRefineController.Request(
                                        weaponScene,
                                        DataList,
                                        JobSortDic,
                                        response => SortUpdate(response.result)
                                        );
                controller.Set(request);
                controller.Init();
                
            })
            .AddTo(this);

        ExchangeBtn
            .OnClickAsObservable()
            .Where(x =>
                !IsEnd &&
                Input.touchCount < 2 &&
                !Input.GetKey(KeyCode.Escape)
            )
            .Subscribe(_ =>
            {
                // The Update subscription already disables the button without a selection; this
                // return also guards a click that arrives in the same frame.
                if (swData == null) return;

                #region ゲームスタート
                    // Setting IsEnd first stops all the filtered buttons, and the loop then makes
                    // every icon on the page untappable before the transition coroutine starts.
                    IsEnd = true;

                    // ブロックする
                    for (int i = 0; i < this.objectList.Count; i++)
                    {
                        var obj = this.objectList[i];
                        var iconCom = obj.gameObject.GetComponent<WeaponIconController>();
                        iconCom.thisBtn.Interactible = false;
                    }

                    StartCoroutine(ChangeMaterial());
                #endregion
            })
            .AddTo(this);

        RightArrowBtn
            .OnClickAsObservable()
            .Where(x => 
                !IsEnd &&
                Input.touchCount < 2 &&
                !Input.GetKey(KeyCode.Escape)
            )
            .Subscribe(_ =>
            {
                // NowPageNum is not clamped here; MakeList disables the right arrow on the last
                // page and the left arrow on the first, which keeps it in range.
                NowPageNum++;
                // 再表示
                MakeList();
            })
            .AddTo(this);
        LeftArrowBtn
            .OnClickAsObservable()
            .Where(x => 
                !IsEnd &&
                Input.touchCount < 2 &&
                !Input.GetKey(KeyCode.Escape)
            )
            .Subscribe(_ =>
            {
                NowPageNum--;
                // 再表示
                MakeList();
            })
            .AddTo(this);

        // The back button handler also sets IsEnd, so no other button reacts while End runs.
        Singleton<BackButtonManager>.Instance.SetEvent(this, () => {
            // 戻る
            IsEnd = true;
            StartCoroutine("End");
        });
    }

    /// <summary>
    /// WeaponDataList(武器一覧)の更新
    /// </summary>
    public void InitWeaponDataList(List<WeaponDataModel> list)
    {
        //対象の武器データが取得できた時
        if(list.Count != 0)
        {
            //武器カードがない時の画像を削除する
            EmptyObj.SetActive(false);

            //以前の武器一覧情報を削除
            if (WeaponData.Count != 0)
            {
                // Old pages are cleared so a re-sort replaces them rather than appending to them.
                WeaponData.Clear();
            }

            //リストを1ページ最大数(WeaponMaxPageNum)ごとに分割
            for(int i = 0; i < list.Count; i+=WeaponMaxPageNum)
            {
                //追加するリストの数
                int addnum = WeaponMaxPageNum;
                // Example with 120 weapons: i = 0 and i = 50 take 50 each, and at i = 100, 150 >
                // 119, so addnum becomes 120 - 100 = 20, giving pages of 50, 50 and 20. With
                // exactly 100, the second chunk also takes 100 - 50 = 50.
                if (i + addnum > list.Count - 1)
                {
                    //1ページ最大数(50)を合計が超える場合は、足りない分だけ取る
                    addnum = list.Count - (i+0);
                }
                WeaponData.Add(list.GetRange(i + 0, addnum));
            }
        }
        //対象の武器データが取得できなかった時
        else
        {
            //武器カードがない時の画像ON
            EmptyObj.SetActive(true);
        }
    }

    /// <summary>
    /// 素材選択画面に移る処理
    /// </summary>
    /// <returns></returns>
    IEnumerator ChangeMaterial()
    {
        //戻るボタンの操作無効化
        Singleton<BackButtonManager>.Instance.DeleteLastEvent();
        // Drops the last registered back-button event and disables the back button so it cannot
        // fire during the transition.
        Singleton<BackButtonManager>.Instance.SetEneble(false);

        //終了前のアニメーション
        anim.SetBool("SceneAnimFlag", false);

        //終了前のアニメーションが発火するまで待つ
        yield return new WaitForSeconds(0.333f);

        //素材選択ページ生成
        var mat = UnityEngine.Object.Instantiate(SelectMaterial);
        // The material screen is parented to the canvas content layer and initialised with the
        // selected weapon before this screen is destroyed.
        mat.transform.SetParent(Singleton<GameUIManager>.Instance.Canvas.GetComponent<UIController>().contentLayer.transform);
        Singleton<GameUIManager>.Instance.InitRectTransform(
                                            mat,
                                             Vector3.one);
        //素材選択ページのInit
        var com = mat.GetComponent<WeaponExchangeMaterialController>();
        com.Init(swData);

        //オブジェクトを破棄
        MonoBehaviourCustom.Destroy(gameObject);

        // ボタン有効化
        Singleton<BackButtonManager>.Instance.SetEneble(true);
    }

    /// <summary>
    /// 前の画面に戻る処理
    /// </summary>
    /// <returns></returns>
    IEnumerator End()
    {
        //ボタン無効化
        Singleton<BackButtonManager>.Instance.SetEneble(false);

        // プロフィールまわりを「見える」にする
        Singleton<UnitV2Instance>.Instance.InstanceUnitCollider();

        //終了前のアニメーション
        anim.SetBool("SceneAnimFlag", false);

        //カバーを終了前のアニメーションにする
        Singleton<UnitMainV2Object>.Instance.CoverBg.GetComponent<Animator>().SetBool("UnitBgFlag", false);
        // The header, unit screen and cover animation are switched before the wait, and the cover
        // is destroyed only after it.
        Singleton<GameSceneManager>.Instance.ChangeHeaderName(HEADER_NAME.Unit);
        Singleton<UnitMainV2Controller>.Instance.SetUnitChange();
        Singleton<UnitMainV2Object>.Instance.UnitChangeV2.transform.SetAsFirstSibling();

        //カバーが終了前のアニメーションを発火させるまで待つ
        yield return new WaitForSeconds(0.333f);

        //カバーを全て破棄
        Singleton<UnitMainV2Instance>.Instance.DestroyCoverBg();

        //ボタンを有効化
        Singleton<BackButtonManager>.Instance.SetEneble(true);

        // The back button is re-enabled and the collider removed before this object is destroyed.
        Singleton<UnitV2Instance>.Instance.DestroyCollider();

        //オブジェクトを破棄
            MonoBehaviourCustom.Destroy(gameObject);
    }
    #endregion

    /// <summary>
    /// Called when an icon is tapped: hides the placeholder, shows the active detail view and fills
    /// it with the tapped weapon's data.
    /// </summary>
    public void SetStatus(WeaponDataModel dataModel)
    {
        detailController.NoSelectObject.SetActive(false);
        detailController.ActiveObject.SetActive(true);

        detailController.InitNoUserWeapon(dataModel);
    }

    /// <summary>
    /// リストに武器オブジェクトを入れ込む
    /// </summary>
    public void MakeList()
    {
        // The sort label shows the saved default sort type for this scene.
        SortText.text = WeaponSort.GetSortName(WeaponSort.LoadSortDefaultType(weaponScene));

        int pageNumber = 1;
        // The page count is the ceiling of the exchange-candidate count divided by
        // WeaponMaxPageNum: 120 gives 120 / 50 + 1 = 3, 100 gives 2, and 0 gives 0, which is shown
        // as "0".
        if(Singleton<GameDataManager>.Instance.userWeaponData.ExchangeHopeWeaponDataList().Count % WeaponMaxPageNum > 0)
        {
            pageNumber = Singleton<GameDataManager>.Instance.userWeaponData.ExchangeHopeWeaponDataList().Count / WeaponMaxPageNum + 1;
        }
        else
        {
            pageNumber = Singleton<GameDataManager>.Instance.userWeaponData.ExchangeHopeWeaponDataList().Count / WeaponMaxPageNum;
        }

        NowPageText.text = (NowPageNum + 1).ToString();
        
        if(pageNumber != 0)
        {
            MaxPageText.text = pageNumber.ToString();
        }
        else
        {
            MaxPageText.text = "0";
        }

        // ページ数が1ページより多いときは、ページ送りボタンを表示
        if(pageNumber > 1)
        {
            LeftArrowBtn.gameObject.SetActive(true);
            RightArrowBtn.gameObject.SetActive(true);
            

            // 一番左にいるか
            if (NowPageNum > 0)
            {
                
                    // On a page after the first, the right arrow is off only on the last page, for
                    // example NowPageNum 2 with 3 pages; on the first page only the left arrow is
                    // off.
                    if (pageNumber <= NowPageNum + 1)
                    {
                        // 一番右のときは出さない
                        RightArrowBtn.interactable = false;
                        LeftArrowBtn.interactable = true;
                    }
                    else
                    {
                        RightArrowBtn.interactable = true;
                        LeftArrowBtn.interactable = true;
                    }
            }
            else{
                    RightArrowBtn.interactable = true;
                    LeftArrowBtn.interactable = false;
                }
        }
        else{
        // With one page or none, both arrows stay uninteractable.
        LeftArrowBtn.interactable = false;
        RightArrowBtn.interactable = false;
        }

        // アイコンをすべて破棄
        this.DestroyAllObjectList();

        // アイコンを生成
        StartCoroutine("InstanceImageAccesory");
    }

    #region ScrollVirtualObjLineUpBase

    /// <summary>
    /// リスト生成時に、生成する必要があるオブジェの個数を返す
    /// </summary>
    /// <returns></returns>
    protected override int GetDataCount()
    {
        // 全アイテムを返す
        return NowPageNum < WeaponData.Count ? WeaponData[NowPageNum].Count : 0;
    }

    /// <summary>
    /// アイテムを設定
    /// (マスターから特定の情報を探す)
    /// </summary>
    /// <returns></returns>
    protected override void SetData(int num, GameObject obj)
    {
        // Called by the base class for each icon on the current page, where num is the index
        // within WeaponData[NowPageNum].
        var weaponIconController = obj.GetComponent<WeaponIconController>();
        // カスタムウェポンアイコンに渡すもの
        weaponIconController.SetAll(WeaponData[NowPageNum][num], null, true ,true ,true);
        // A tap stores the icon's weapon id in swData, which enables the exchange button on the
        // next Update, and fills the detail panel.
        weaponIconController.SetBtn(
            () =>
            {
                // 詳細ページを表示
                var sw = new SelectWeaponData();
                sw.weaponID = weaponIconController.my_data_model.id;
                swData = sw;

                SetStatus(weaponIconController.my_data_model);
            });

        // 画面に映るかどうか(Inは画面に映る)
        var FocusController = obj.AddComponent<WeaponIconFocusController>();
        FocusController.CheckFocus(this);

        // isLimitList is built for the whole sorted list, so the in-page index num is offset by
        // the pages before this one.
        weaponIconController.UpdateColor(null, isLimitList[NowPageNum * WeaponMaxPageNum + num]);
    }
    #endregion

    #region 選択されてる時の処理
    /// <summary>
    /// Selection is matched by weapon id only, and it is false when either side is null.
    /// </summary>
    public bool IsSelect(WeaponDataModel dataModel)
    {
        if(swData == null || dataModel == null)
        {
            return false;
        }

        if(swData.weaponID == dataModel.id)
        {
            return true;
        }

        return false;
    }
    #endregion

    #region ここからSort機能
    /// <summary>
    /// 職業絞込みのDicを作る
    /// 保存された設定がなければ全職業を表示する
    /// </summary>
    public void InitJobSortDic(WeaponScene weaponScene)
    {
        // Once built, the dictionary is kept, so a later call with another weaponScene does not
        // reload it.
        if (JobSortDic != null)
        {

            return;
        }
        
        JobSortDic = new Dictionary<WeaponJob, bool>();
        var readData = WeaponSort.LoadJobSort(weaponScene);
        // userdefaultから取得できないとき
        if(readData == "")
        {
            // With no saved setting, every WeaponJob is enabled.
            var job_values = Enum.GetNames(typeof(WeaponJob));
            foreach (string name in job_values)
            {
                JobSortDic.Add((WeaponJob)Enum.Parse(typeof(WeaponJob), name), true);
            }
        }else{
            // The saved value is comma-separated booleans in WeaponJob declaration order.
            // Convert.ToBoolean throws on any other text, and enum names past the last entry are
            // enabled.
            string[] savedValues = readData.Split(',');
            List<bool> boolData = new List<bool>();
            for(int i = 0; i < savedValues.Length; i++){
                boolData.Add(System.Convert.ToBoolean(savedValues[i]));
            }
            int index = 0;
            var job_values = Enum.GetNames(typeof(WeaponJob));
            foreach (string name in job_values)
            {
                // Example: saved "true,false" with three job names gives true, false, then true
                // for the third name, which has no saved value.
                JobSortDic.Add((WeaponJob)Enum.Parse(typeof(WeaponJob), name), index < boolData.Count ? boolData[index] : true);
                index++;
            }
        }
    }
    /// <summary>
    /// Applies a result from the sort or refine popup: refreshes the refine flags, rebuilds the
    /// pages and redraws. With the default page, NowPageNum becomes 0.
    /// </summary>
    void SortUpdate(List<WeaponSort.Result> sortResult, int page = 1)
    {
        NowPageNum = page - 1;
        List<WeaponDataModel> result_X = WeaponSort.returnWeaponDataSortDataList(sortResult);//positionlistでできたデータをもとに変換したリスト
        isLimitList = WeaponSort.returnRefineDisabled(sortResult);
        InitWeaponDataList(result_X);
        MakeList();
    }
    #endregion
}
