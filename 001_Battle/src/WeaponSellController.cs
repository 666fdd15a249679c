/*
 * Drives the weapon sale screen: a paged list of the player's weapons, built by a coroutine twenty
 * rows per page, from which the player picks up to MaxSellNum weapons into a tray of icon slots.
 * Init wires the header, the back button and every button, then loads the weapons sorted and
 * filtered by the saved sort type and job filter. The sort and refine popups hand a new result to
 * SortUpdate. Rows call AddList and RemoveList, which keep SellList (the ordered ids),
 * SellWeaponList (id to tray icon) and the crystal total in step. After a confirmed sale,
 * UpdateList rebuilds the list and empties the tray.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UniRx;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;


public class WeaponSellController : MonoBehaviour
{
    /// <summary>
    /// Page size: 45 weapons give pages of 20, 20 and 5 rows.
    /// </summary>
    public const int MaxCountNum = 20;//1ページに表示する武器数
    /// <summary>
    /// Cap on selections; AddList puts the n-th pick into SellContent[n-1], so SellContent needs at
    /// least this many slots.
    /// </summary>
    public int MaxSellNum = 10;

    public GameObject WeaponContent;//全武器のリスト
    public GameObject[] SellContent;//売却リスト

    public GameObject ListObject;//表示用リストオブジェクト
    public GameObject SellPopup;//売却ポップアップ
    public GameObject WeaponIconObj;
    public GameObject EmptyTextObj;//武器所持数0の場合→「表示する武器がありません」
    public GameObject InfoSellTextObj;// 初期：「売却する武器がありません」

    public Button SortBtn;//ソートボタン
    public Button RefineBtn;//強化素材ボタン
    public Button SellBtn;//売却ボタン
    public Button ReSetBtn;//リセットボタン
    public Scrollbar ScrollBar;//スクロールバー
    public int NowPageNum;//今のページ数
    public int MaxPageNum;//最終ページ数
    public bool IsMakeList;//リスト作成中、スクロール不可にしてリスト取得バグ防止
    public Button RightArrowBtn;//Page切り替え
    public Button LeftArrowBtn;//Page切り替え
    public Text GetSoulCrystalNumText;//取得予定コア数
    public Text PageText;//ページ数  0/0で表示
    public Animator Anim;
    public Action EndAction;

    /// <summary>
    /// Raw sort data, copied fresh each time the sort or refine button is pressed and passed to
    /// that popup.
    /// </summary>
    private List<WeaponSortData> DataList = new List<WeaponSortData>();
    public GameObject SortPopupPre;
    public GameObject SortDramRollPre;

    /// <summary>
    /// Handle of the running MakeList, so a new page build can stop the previous one first.
    /// </summary>
    private IEnumerator CoroutineList;
    public bool IsDetail;

    /// <summary>
    /// Order matters: a weapon's position here is the number shown on its row and the tray slot its
    /// icon sits in.
    /// </summary>
    public List<long> SellList = new List<long>();//売却リスト
    /// <summary>
    /// Maps each selected weapon id to its tray icon so that removal can destroy the matching icon.
    /// </summary>
    public Dictionary<long, GameObject> SellWeaponList = new Dictionary<long, GameObject>();
    private List<UserWeaponData> WeaponDataList = new List<UserWeaponData>();//値は使用後に毎回クリアされる
    public WeaponScene weaponScene = WeaponScene.Sell;

    public Text SortText;//どのソートかわかるテキスト
    /// <summary>
    /// Job filter passed to the sort popups and applied by InitSortData; built once by
    /// InitJobSortDic.
    /// </summary>
    private Dictionary<WeaponJob, bool> JobSortDic;

    public Text WeaponHaveNumText;//保有武器数
    public Text WeaponMaxNumText;//最大保有武器数


    // Initialize Logic
    public void Init()
    {
        Singleton<GameSceneManager>.Instance.ChangeHeaderName(HEADER_NAME.Weapon_Sell);
        // Back does nothing itself; it only runs EndAction when one is assigned.
        Singleton<BackButtonManager>.Instance.SetEvent(this, () =>
        {
            if (EndAction != null)
                EndAction();
        });

        WeaponHaveNumText.text = Singleton<GameDataManager>.Instance.userWeaponData.Data.Count.ToString();
        WeaponMaxNumText.text = Singleton<GameDataManager>.Instance.userData.weapon_max.ToString();

        //画面を降ろすアニメーション
        Anim.SetBool("SceneAnimFlag", true);

        GetSoulCrystalNumText.text = "0";
        SellBtn.interactable = false;
        // Must run before InitSortData, which passes JobSortDic into the sort.
        InitJobSortDic(weaponScene);

        Dictionary<long, UserWeaponData> Datas = new Dictionary<long, UserWeaponData>();
        Datas = InitSortData();

        // Clearing first means a repeated Init does not keep stale rows or tray entries.
        WeaponDataList.Clear();
        SellWeaponList.Clear();
        foreach (var dat in Datas)
        {
            WeaponDataList.Add(dat.Value);
        }

        // Ceiling division with a floor of one page: 45 weapons give 45/20 = 2, plus 1 for the
        // remainder of 5, so 3 pages; 40 give exactly 2; none gives 1 page and the empty notice.
        MaxPageNum = 1;        
        if (Datas.Count != 0)
        {
            if (Datas.Count % MaxCountNum > 0)
            {
                MaxPageNum = (Datas.Count / MaxCountNum) + 1;
            }
            else
            {
                MaxPageNum = Datas.Count / MaxCountNum;
            }
            PageText.text = "1/" + MaxPageNum;
            EmptyTextObj.SetActive(false);
        }
        else
        {
            PageText.text = "1/1";
            EmptyTextObj.SetActive(true);
        }

        // Stopping any running build first keeps two coroutines from filling WeaponContent at
        // once.
        if (CoroutineList != null)
        {
            StopCoroutine(CoroutineList);
        }
        CoroutineList = MakeList(1);
        StartCoroutine(CoroutineList);

        // Every button handler here ignores multi-touch and clicks while Escape is held; AddTo
        // ties each subscription to this object's lifetime.
        SortBtn.OnClickAsObservable().Where(x => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)).Subscribe(_ =>
            {
                //ダムロール表示
                GameObject DramRoll = InstanceSortDramRoll();
                // The drum roll's scroll area is placed at a fixed offset on the canvas.
                GameObject ScrollArea = DramRoll.transform.Find("DramRollScrollArea").gameObject;
                var DramRollRect = ScrollArea.GetComponent<RectTransform>();
                DramRollRect.localPosition = Vector3.zero;
                DramRollRect.anchoredPosition = new Vector3(-422f, -32f, 0f);
                DramRollRect.localScale = Vector3.one;

               DataList = new List<WeaponSortData>(WeaponSort.GetWeaponSortData());

                // The popup gets the scene, the raw data and the job filter; its result goes to
                // SortUpdate, which rebuilds page 1.
                WeaponDramRollController.Request request = new WeaponDramRollController.Request(
                    IsDetail,
                    weaponScene,
                    DataList,
                    JobSortDic,
                    response =>
                    {
                        SortUpdate(response.result);
                    });

                ScrollDramRollController scroll = DramRoll.GetComponent<ScrollDramRollController>();
                // The component is added when the prefab lacks it, so the ContentsList access
                // below has an object to read.
                if (scroll == null) scroll = DramRoll.AddComponent<ScrollDramRollController>();
                scroll.ContentsList[0].gameObject.SetActive(false);
                var weaponDdramRollController = DramRoll.GetComponent<WeaponDramRollController>();
                weaponDdramRollController.Set(request);
                weaponDdramRollController.Init();
            }).AddTo(this);

        RefineBtn.OnClickAsObservable().Where(x => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)).Subscribe(_ =>
            {
                // The refine filter reuses the sort popup prefab through its
                // WeaponRefineController and reports back through SortUpdate, like the sort
                // button.
                var refineController = InstanceSortPopup().GetComponent<WeaponRefineController>();
                DataList = new List<WeaponSortData>(WeaponSort.GetWeaponSortData());
                WeaponRefineController.Request request = new WeaponRefineController.Request(
                    weaponScene,
                    DataList,
                    JobSortDic,
                    response =>
                    {
                        SortUpdate(response.result);

                    });

                refineController.Set(request);
                refineController.Init();
            }).AddTo(this);

        SellBtn.OnClickAsObservable().Where(x => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)).Subscribe(_ =>
            {
                var obj = Instantiate(SellPopup);
                obj.transform.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
                Singleton<GameUIManager>.Instance.InitRectTransform(obj, Vector3.one);
                var com = obj.GetComponent<WeaponSellPopupController>();
                // UpdateList is handed over as the callback for a confirmed sale.
                com.Init(this, UpdateList);
            }).AddTo(this);

        RightArrowBtn.OnClickAsObservable().Where(x => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)).Subscribe(_ =>
            {
                if (CoroutineList != null)
                {
                    StopCoroutine(CoroutineList);
                }
                // Arrows page relative to NowPageNum; SetPageButton disables them on the first and
                // last page, which keeps the page in range.
                CoroutineList = MakeList(NowPageNum + 1);
                StartCoroutine(CoroutineList);
            }).AddTo(this);

        LeftArrowBtn.OnClickAsObservable().Where(x => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)).Subscribe(_ =>
            {
                if (CoroutineList != null)
                {
                    StopCoroutine(CoroutineList);
                }
                CoroutineList = MakeList(NowPageNum - 1);
                StartCoroutine(CoroutineList);
            }).AddTo(this);

        ReSetBtn.OnClickAsObservable().Where(x => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)).Subscribe(_ => ReSet()).AddTo(this);
        // Reset stays disabled until AddList enables it.
        ReSetBtn.interactable = false;
    }

    /// <summary>
    /// Sorts a copy of the sort data by this scene's saved default sort type and the job filter,
    /// then returns it keyed by weapon id; callers copy the values into WeaponDataList in
    /// enumeration order.
    /// </summary>
    public Dictionary<long, UserWeaponData> InitSortData()
    {
        Dictionary<long, UserWeaponData> Datas = new Dictionary<long, UserWeaponData>();
        var tmpDataList = new List<WeaponSortData>(WeaponSort.GetWeaponSortData());
        var listData = tmpDataList.ConvertAll(x => new WeaponSort.Result(x));
        listData = WeaponSort.CommonSort(WeaponSort.LoadSortDefaultType(weaponScene), JobSortDic, ref listData);
        Datas = WeaponSort.returnUserWeaponSortData(listData);
        return Datas;
    }


    /// <summary>
    /// Reloads the sorted data, resets the page count, total and buttons, empties SellList and
    /// destroys every tray icon before building page 1 again.
    /// </summary>
    private void UpdateList()
    {
        //売却確定した時に呼ばれる
        InfoSellTextObj.SetActive(true);

        Dictionary<long, UserWeaponData> Datas = InitSortData();

        var child = WeaponContent.transform.GetComponentsInChildren<Transform>();
        for (int i = 0; i < child.Length; i++)
        {
            if (child[i].name == "Content")
                continue;
            Destroy(child[i].gameObject);
        }

        WeaponDataList.Clear();
        foreach (var dat in Datas)
        {
            WeaponDataList.Add(dat.Value);
        }
        MaxPageNum = 1;
        if (Datas.Count != 0)
        {
            if (Datas.Count % MaxCountNum > 0)
            {
                MaxPageNum = (Datas.Count / MaxCountNum) + 1;
            }
            else
            {
                MaxPageNum = Datas.Count / MaxCountNum;
            }
            PageText.text = "1/" + MaxPageNum;
            EmptyTextObj.SetActive(false);
        }
        else
        {
            PageText.text = "1/1";
            EmptyTextObj.SetActive(true);
        }

        //取得予定コア0
        GetSoulCrystalNumText.text = "0";

        //ボタン押せるか
        SellBtn.interactable = false;
        ReSetBtn.interactable = false;

        //売却リストのエレメントを全て削除
        //売却リストの武器も削除
        SellList.Clear();
        List<long> idList = new List<long>(SellWeaponList.Keys);
        foreach (var id in idList)
        {
            Destroy(SellWeaponList[id]);
        }
        SellWeaponList.Clear();

        if (CoroutineList != null)
        {
            StopCoroutine(CoroutineList);
        }
        CoroutineList = MakeList(1);
        StartCoroutine(CoroutineList);

        WeaponHaveNumText.text = Singleton<GameDataManager>.Instance.userWeaponData.Data.Count.ToString();
        WeaponMaxNumText.text = Singleton<GameDataManager>.Instance.userData.weapon_max.ToString();
    }

    // リストを作成するコルーチン
    private IEnumerator MakeList(int NowPage)
    {
        // リスト作成中フラグを立ててスクロール不可に
        IsMakeList = true;
        // The label shows the saved default sort type, not the type from any popup result.
        SortText.text = WeaponSort.GetSortName(WeaponSort.LoadSortDefaultType(weaponScene));
        // ScrollView下のアイテムを一旦削除
        var child = WeaponContent.transform.GetComponentsInChildren<Transform>();
        for (int i = 0; i < child.Length; i++)
        {
            // GetComponentsInChildren also returns WeaponContent's own Transform; entries named
            // Content are skipped. Destroy only takes effect at the end of the frame, so old rows
            // still exist while new ones are added.
            if (child[i].name == "Content")
                continue;
            Destroy(child[i].gameObject);
        }

        // 一番上スクロール
        ScrollBar.value = 1.0f;

        NowPageNum = NowPage;
        SetPageButton();

        var instanceCount = 0;
        // Trace: page 3 of 45 weapons starts at 40 and, being the last page, runs to Count, giving
        // 5 rows; earlier pages stop at startIdx + 20.
        var startIdx = (NowPage - 1) * MaxCountNum;
        for (var i = startIdx; i < (NowPage >= MaxPageNum ? WeaponDataList.Count : startIdx + MaxCountNum); i++)
        {
            // Yields one frame per six rows: instanceCount reaches 6 after six rows, so the
            // seventh iteration yields and resets it.
            if (instanceCount > 5)
            {
                yield return 0;
                instanceCount = 0;
            }

            GameObject Obj = Instantiate(ListObject);
            Obj.transform.SetParent(WeaponContent.transform);
            Singleton<GameUIManager>.Instance.InitRectTransform(Obj, Vector3.one);
            var Com = Obj.GetComponent<WeaponSellListObjectController>();
            // Selection is restored before Com.Init, because Init calls SetMaxSelectWeapon when
            // the tray is full, and that reads IsSelect to decide whether the row is blocked.
            foreach (var id in SellList)
            {
                if (id == WeaponDataList[i].id)
                {
                    Com.SelectBalloonObj.SetActive(true);
                    Com.SelectNumText.text = MySelectNum(Singleton<GameDataManager>.Instance.userWeaponData.GetData(id)).ToString();
                    Com.IsSelect = true;
                    break;
                }
            }
            Com.Init(WeaponDataList[i], this);
            // 売却予定の武器リストに入っていたら選択状態に
            if (SellWeaponList.ContainsKey(WeaponDataList[i].id))
            {
                Com.SetFocusImage(true);
            }

            // Equipped weapons get the disabled overlay.
            if (WeaponDataList[i].GetEquipUnitUniqueID() != 0)
            {
                Com.Disabled.SetActive(true);
            }

            instanceCount += 1;
        }
        IsMakeList = false;
    }

    // ページングボタンの切り替え
    private void SetPageButton()
    {
        if (MaxPageNum == 1)
        {
            RightArrowBtn.interactable = false;
            LeftArrowBtn.interactable = false;
        }
        else if (NowPageNum > 1)
        {
            if (MaxPageNum <= NowPageNum)
            {
                RightArrowBtn.interactable = false;
                LeftArrowBtn.interactable = true;
            }
            else
            {
                RightArrowBtn.interactable = true;
                LeftArrowBtn.interactable = true;
            }
        }
        else
        {
            RightArrowBtn.interactable = true;
            LeftArrowBtn.interactable = false;
        }
        PageText.text = NowPageNum.ToString() + "/" + MaxPageNum.ToString();
    }

    //何番目に選択したか
    public int MySelectNum(UserWeaponData data)
    {
        int selectNum = 1;
        foreach (var id in SellList)
        {
            if (id == data.id)
            {
                return selectNum;
            }
            selectNum += 1;
        }

        return selectNum;
    }

    //値段を出す
    public int TotalSoulCrystalNum()
    {
        int total = 0;
        foreach (var id in SellList)
        {
            total += CacheManager.WeaponRarityMasterData[CacheManager.WeaponMasterData[Singleton<GameDataManager>.Instance.userWeaponData.GetData(id).weapon_id.ToString()].rarity.ToString()].sale_soul * Singleton<GameDataManager>.Instance.userWeaponData.GetData(id).level;
        }
        return total;
    }

    //売却アラート
    public bool IsAlert()
    {
        foreach (var id in SellList)
        {
            if (CacheManager.WeaponRarityMasterData[CacheManager.WeaponMasterData[Singleton<GameDataManager>.Instance.userWeaponData.GetData(id).weapon_id.ToString()].rarity.ToString()].rarity >= Singleton<Config>.Instance.serverConfig.WeaponSellAlertRarity || Singleton<GameDataManager>.Instance.userWeaponData.GetData(id).awakening > 0)
            {
                return true;
            }
        }
        return false;
    }

    //売却予定リストに追加  必要な操作もする
    public void AddList(UserWeaponData data)
    {
        InfoSellTextObj.SetActive(false);

        //売却ボタン有効化
        SellBtn.interactable = true;
        ReSetBtn.interactable = true;

        SellList.Add(data.id);

        GetSoulCrystalNumText.text = TotalSoulCrystalNum().ToString();

        //売却するアイテム表示
        GameObject Obj = Instantiate(WeaponIconObj);
        Obj.transform.SetParent(SellContent[(SellList.Count - 1)].transform);
        Singleton<GameUIManager>.Instance.InitRectTransform(Obj, Vector3.one);
        var com = Obj.GetComponent<WeaponIconController>();
        com.SetAll(CacheManager.WeaponMasterData[data.weapon_id.ToString()], data, true, true);
        com.UpdateColor();
        SellWeaponList.Add(data.id, Obj);

        // 選択できる最大数だったらボタンDisable
        if (SellList.Count >= MaxSellNum)
        {
            // Only rows already built are switched to the full state; rows built later by MakeList
            // check the cap in their own Init.
            var Comps = WeaponContent.GetComponentsInChildren<WeaponSellListObjectController>();
            foreach (var com1 in Comps)
            {
                com1.SetMaxSelectWeapon();
            }
        }
    }

    //売却予定リストから削除
    public void RemoveList(UserWeaponData data)
    {
        bool wasFull = false;
        // 選択できる最大数だったら、選択解除後、ボタンDisableの必要がなくなるのでフラグを立てておく
        if (SellList.Count >= MaxSellNum)
        {
            wasFull = true;
        }

        SellList.Remove(data.id);

        GetSoulCrystalNumText.text = TotalSoulCrystalNum().ToString();

        //ListObjectの"choiceNum"反映
        var Comps = WeaponContent.GetComponentsInChildren<WeaponSellListObjectController>();
        // Every row is renumbered because removing one id shifts later positions down by one;
        // unselected rows get Count + 1, but their balloon stays hidden.
        foreach (var com in Comps)
        {
            com.SelectNumText.text = MySelectNum(com.my_weapon_data).ToString();
            // Leaving the full state: SetDisable lifts the overlay that SetMaxSelectWeapon put on
            // unselected rows.
            if (wasFull)
                com.SetDisable();
        }

        //売却武器削除
        GameObject tmpObj = SellWeaponList[data.id];
        SellWeaponList.Remove(data.id);
        // DestroyImmediate takes the icon out of its slot at once, so the childCount checks below
        // see the gap in this same call.
        DestroyImmediate(tmpObj);

        if (SellList.Count == 0)
        {
            InfoSellTextObj.SetActive(true);
            SellBtn.interactable = false;
            ReSetBtn.interactable = false;
        }
        else
        {
            //空白がないように前持ってくる
            for (var i = 0; i < SellContent.Length - 1; i++)
            {
                // There is one gap at a time, so a single pass shifts later icons left: [A, _, C]
                // moves C into slot 1; slot 2 is then empty and slot 3 has nothing to move.
                if (SellContent[i].transform.childCount == 0)
                {
                    if (SellContent[i + 1].transform.childCount != 0)
                    {
                        var iconObj = SellContent[i + 1].transform.GetChild(0).gameObject;
                        iconObj.transform.SetParent(SellContent[i].transform);
                        Singleton<GameUIManager>.Instance.InitRectTransform(iconObj, Vector3.one);
                    }
                }
            }
        }
    }

    //リセットボタン
    public void ReSet()
    {
        ReSetBtn.interactable = false;
        SellList.Clear();

        GetSoulCrystalNumText.text = TotalSoulCrystalNum().ToString();

        WeaponSellListObjectController[] Comps = WeaponContent.GetComponentsInChildren<WeaponSellListObjectController>();
        foreach (var com in Comps)
        {
            com.IsSelect = false;
            com.SelectBalloonObj.SetActive(false);
            com.SelectObj.SetActive(false);
            com.SetDisable();
        }

        //売却リスト用のアイテム削除
        foreach (var data in SellWeaponList)
        {
            DestroyImmediate(data.Value);
        }
        SellWeaponList.Clear();

        InfoSellTextObj.SetActive(true);
        SellBtn.interactable = false;
    }

    public GameObject InstanceSortDramRoll()
    {
        GameObject obj = Instantiate(SortDramRollPre);
        obj.transform.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
        Singleton<GameUIManager>.Instance.InitRectTransform(obj, Vector3.one);

        return obj;
    }
    public GameObject InstanceSortPopup()
    {
        GameObject obj = Instantiate(SortPopupPre);
        obj.transform.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
        Singleton<GameUIManager>.Instance.InitRectTransform(obj, Vector3.one);
        return obj;
    }

    public void InitJobSortDic(WeaponScene weaponScene)
    {
        // Built only once per instance; later calls keep the current filter even when a different
        // weaponScene is passed.
        if (JobSortDic != null)
            return;

        JobSortDic = new Dictionary<WeaponJob, bool>();

        var sort = WeaponSort.LoadJobSort(weaponScene);
        // An empty saved value enables every job.
        if (sort == string.Empty)
        {
            //ファイルがない
            foreach (var job in Enum.GetNames(typeof(WeaponJob)))
            {
                JobSortDic.Add((WeaponJob)Enum.Parse(typeof(WeaponJob), job), true);
            }
        }
        else
        {
            var tmp = sort.Split(',');
            var strElements = new List<bool>();

            foreach (var sortElement in tmp)
            {
                // Convert.ToBoolean accepts only true or false text, ignoring case; any other
                // element throws a FormatException.
                strElements.Add(Convert.ToBoolean(sortElement));
            }

            // Saved booleans are matched to WeaponJob names by position; a job past the end of the
            // saved list is enabled.
            int i = 0;
            foreach (var job in Enum.GetNames(typeof(WeaponJob)))
            {
                JobSortDic.Add((WeaponJob)Enum.Parse(typeof(WeaponJob), job), i < strElements.Count ? strElements[i] : true);
                i += 1;
            }
        }
    }

    /// <summary>
    /// Replaces the list with a sort or refine result and shows page 1; MakeList sets the page text
    /// and arrows through SetPageButton.
    /// </summary>
    private void SortUpdate(List<WeaponSort.Result> sortResult, int page = 1)
    {
        List<UserWeaponData> userWeaponDataList = WeaponSort.returnUserWeaponSortDataList(sortResult);

        WeaponDataList.Clear();
        // The list is replaced, not filled, so the sorted result is used as is; MaxPageNum is
        // recalculated here with the same ceiling page count as Init, with a minimum of one page.
        WeaponDataList = userWeaponDataList;
        MaxPageNum = Math.Max(1, (WeaponDataList.Count + MaxCountNum - 1) / MaxCountNum);

        if (CoroutineList != null)
        {
            StopCoroutine(CoroutineList);
        }
        CoroutineList = MakeList(1);
        StartCoroutine(CoroutineList);
    }
}
