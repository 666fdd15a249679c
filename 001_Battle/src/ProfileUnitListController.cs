/*
 * Shows another player's units as a paged icon list of 30 per page, built from the lookup
 * dictionaries passed in Data. Create or Init pairs each unit with its accessories, weapons and
 * skins, sorts the list and feeds the current page to a fixed pool of icons held by
 * UnitListCreator. The sort drum and the focus popup both rebuild the list through updateList.
 * Units filtered out by focus are kept at the end of the list and flagged inactive. Create must
 * run before Init, Observe or paging, because it is the only place that builds the icon pool and
 * the first PageList.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UniRx;

public class ProfileUnitListController : MonoBehaviour {

    /// <summary>
    /// Input bundle: lookup tables keyed by id that Create and Init join against each unit, plus a
    /// callback run after the close animation ends.
    /// </summary>
    public class Data
    {
        public Dictionary<long, UserUnitData> userUnitDic;
        public Dictionary<long, UserAccessoryData> userAccessoryDic;
        public Dictionary<long, UserWeaponData> userWeaponDic;
        public Dictionary<int, List<int>> userSkinData;
        public UnityAction closeCallback;

        /// <summary>
        /// Defaults to true; InstanceUnitDetail passes its negation as IsChatMyUnit.
        /// </summary>
        public bool isOtherUser = true;

        public Data(Dictionary<long, UserUnitData> userUnit, Dictionary<long, UserAccessoryData> userAccessory, Dictionary<long,UserWeaponData> userWeapon, Dictionary<int,List<int>> userSkinData, UnityAction closeCallback)
        {
            this.userUnitDic = userUnit;
            this.userAccessoryDic = userAccessory;
            this.userWeaponDic = userWeapon;
            this.userSkinData = userSkinData;
            this.closeCallback = closeCallback;
        }
    }

    /// <summary>
    /// Every unit in display order: units that pass the focus first, then the ones in focusOutData.
    /// </summary>
    private List<ProfileUnitListView.Data> unitData;
    /// <summary>
    /// Units excluded by the last focus choice; empty until a focus is applied.
    /// </summary>
    private List<ProfileUnitListView.Data> focusOutData;
    /// <summary>
    /// Last focus flags, kept so Init can apply them again; both stay null until the focus popup
    /// first answers.
    /// </summary>
    private List<bool> focusElements;
    private List<bool> focusJobs;

    /// <summary>
    /// Pages of 30 over unitData; rebuilt whenever unitData changes, because it works from the list
    /// it was given.
    /// </summary>
    private PageList<ProfileUnitListView.Data> pageData;
    private Data data;

    public GameObject Grid;

    public UnitListCreator Creator;

    public Button SortButton;
    public Button FocusButton;
    public Button RightButton;
    public Button LeftButton;
    public Button CloseButton;
    public OnEventWaitAnimator CloseAnim;
    public Text CurrentPageText;
    public Text MaxPageText;
    public ScrollRect Scroll;

    public GameObject Drum;
    public Text currentSortText;
    private List<string> sortTexts;

    public enum SortType
    {
        Rarity, Level, Hp, Atk, Agi, NameUp, NameDown
    }
    /// <summary>
    /// Starts as Rarity, the first enum value, so a new list opens sorted by rarity.
    /// </summary>
    private SortType currentSort;

    public GameObject FocusPopup;
    private UserUnitListSortController focusPopupInstance;

    public GameObject UnitDetailCanvasPre;
    private OtherUnitDetailController otherUnityDetailCtrl;

    private bool isQuit;

    //==========================================================================================
    //Functions
    private void Awake()
    {
        unitData = new List<ProfileUnitListView.Data>();
        focusOutData = new List<ProfileUnitListView.Data>();
        // Order must match SortType, because the drum index and currentSort are cast to each other
        // and used to index this list.
        sortTexts = new List<string>
        {
            "レア度",
            "レベル",
            "HP",
            "攻撃力",
            "素早さ",
            "名前(昇順)",
            "名前(降順)",
        };
    }

    // Use this for initialization
    void Start () {
        //ボタンイベント
        LeftButton.OnClickAsObservable().Where(x => Singleton<GameUIManager>.Instance.IsButtonPushOk()).Subscribe(x => prev());
        // Each button is gated by IsButtonPushOk, so taps are ignored while the UI manager blocks
        // input.
        RightButton.OnClickAsObservable().Where(x => Singleton<GameUIManager>.Instance.IsButtonPushOk()).Subscribe(x => next());
        CloseButton.OnClickAsObservable().Where(x => Singleton<GameUIManager>.Instance.IsButtonPushOk()).Subscribe(x =>
        {
            close();
            // Also drops the back-button event that OnEnable registered, so the back button does
            // not call close a second time.
            Singleton<BackButtonManager>.Instance.DeleteLastEvent();
        }
        );
        //ソートボタン
        SortButton.OnClickAsObservable().Where(x => Singleton<GameUIManager>.Instance.IsButtonPushOk()).Subscribe(x =>
        {
            // A new drum is made on every tap; the drum destroys itself after a choice is
            // confirmed.
            GameObject go = Instantiate(Drum);
            go.transform.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
            Singleton<GameUIManager>.Instance.InitRectTransform(go, Vector3.one);
            ProfileUnitListDrum drum = go.GetComponent<ProfileUnitListDrum>();
            drum.Init((text, index) =>
            {
                // Picking the sort already in use does nothing, so the list is not re-sorted and
                // the scroll stays where it is.
                if ((int)currentSort == index)
                {
                    return;
                }
                currentSort = (SortType)index;
                currentSortText.text = text;
                sortAction(currentSort);
            }, sortTexts, (int)currentSort);
        });
        //フォーカスボタン
        FocusButton.OnClickAsObservable().Where(x => Singleton<GameUIManager>.Instance.IsButtonPushOk()).Subscribe(x =>
        {
            // The popup is created once and then only reactivated, so its settings carry over
            // between openings.
            if (focusPopupInstance != null)
            {
                focusPopupInstance.gameObject.SetActive(true);
                return;
            }
            GameObject go = Instantiate(FocusPopup);
            go.transform.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
            Singleton<GameUIManager>.Instance.InitRectTransform(go, Vector3.one);
            focusPopupInstance = go.GetComponent<UserUnitListSortController>();

            UserUnitListSortController.Request request = new UserUnitListSortController.Request();
            request.focusCallback = response =>
            {
                // Every answer from the popup re-filters the list and stores the flags in
                // focusElements and focusJobs.
                setFocusActive(response.elements, response.jobs);
            };
            request.cancelCallback = null;
            focusPopupInstance.Set(request);
        });
    }

    private void OnEnable()
    {
        // Each enable registers close with the back button and resets the scroll after the frame
        // ends.
        Singleton<BackButtonManager>.Instance.SetEvent(this, this.close, null);
        StartCoroutine(initScroll());
    }

    private void close()
    {
        // Input and the back button stay off during the close animation and are turned back on in
        // its end callback.
        Singleton<GameSceneManager>.Instance.SetEventSystemEneble(false);
        Singleton<BackButtonManager>.Instance.SetEneble(false);
        CloseAnim.WaitBooleanEndEvent("PopupFlag", false, delegate
        {
            Singleton<GameSceneManager>.Instance.SetEventSystemEneble(true);
            Singleton<BackButtonManager>.Instance.SetEneble(true);
            if (data.closeCallback != null)
            {
                data.closeCallback();
            }
            // The popup is parented to the shared canvas rather than to this object, so it has to
            // be destroyed here or it would outlive the list.
            if (focusPopupInstance != null)
            {
                DestroyImmediate(focusPopupInstance.gameObject);
                DestroyImmediate(focusPopupInstance);
                focusPopupInstance = null;
            }
            DestroyImmediate(gameObject);
            DestroyImmediate(this);
        });
    }

    //初期化
    public void Create(Data data)
    {
        // Builds the icon pool, so call it once; later reloads go through Init, which reuses the
        // icons.
        this.data = data;

        //アクティブ化
        foreach(KeyValuePair<long, UserUnitData> pair in data.userUnitDic)
        {
            ProfileUnitListView.Data pageData = new ProfileUnitListView.Data();
            pageData.unit = pair.Value;
            // A missing accessory id leaves that slot unset rather than failing.
            if (data.userAccessoryDic.ContainsKey(pair.Value.accessories_id))
            {
                pageData.accessory1 = data.userAccessoryDic[pair.Value.accessories_id];
            }
            if (data.userAccessoryDic.ContainsKey(pair.Value.accessories_id_2))
            {
                pageData.accessory2 = data.userAccessoryDic[pair.Value.accessories_id_2];
            }
            foreach(long mainId in pair.Value.main_weapon_ids)
            {
                // A missing weapon id adds a null entry, so the lists keep the same length and
                // slot order as the unit's id arrays.
                var weaponData = data.userWeaponDic.ContainsKey(mainId) ? data.userWeaponDic[mainId] : null;
                pageData.mainWeapons.Add(weaponData);
            }
            foreach (long subId in pair.Value.sub_weapon_ids)
            {
                var weaponData = data.userWeaponDic.ContainsKey(subId) ? data.userWeaponDic[subId] : null;
                pageData.subWeapons.Add(weaponData);
            }

            // Skins are looked up by unit_id cast to int; units with no entry keep the default
            // skinIds.
            if (data.userSkinData.ContainsKey((int)pair.Value.unit_id))
            {
                pageData.skinIds = data.userSkinData[(int)pair.Value.unit_id];
            }

            pageData.isActive = true;
            pageData.TapCallback = InstanceUnitDetail;
            unitData.Add(pageData);
        }

        // Sorted before paging, so page 1 starts with the best unit under the current sort.
        sort(currentSort, unitData);
        currentSortText.text = sortTexts[(int)currentSort];

        // Creator.Set fills the pool in order and blanks the icons the page does not reach.
        pageData = new PageList<ProfileUnitListView.Data>(unitData, 30);
        Creator.baseCreate(Grid);
        Creator.Set(pageData.GetCurrentPage());

        pageTextUpdate();
    }

    /// <summary>
    /// Rebuilds from new data while reusing the icons made by Create; the last focus is applied
    /// again to the new units.
    /// </summary>
    public void Init(Data data)
    {
        this.data = data;
        //メンバリスト
        unitData.Clear();
        unitData = new List<ProfileUnitListView.Data>();
        // The old exclusions are dropped here and rebuilt at the end from the saved flags, because
        // the new Data can hold different units.
        focusOutData.Clear();

        //アクティブ化
        foreach (KeyValuePair<long, UserUnitData> pair in data.userUnitDic)
        {
            ProfileUnitListView.Data pageData = new ProfileUnitListView.Data();
            pageData.unit = pair.Value;
            if (data.userAccessoryDic.ContainsKey(pair.Value.accessories_id))
            {
                pageData.accessory1 = data.userAccessoryDic[pair.Value.accessories_id];
            }
            if (data.userAccessoryDic.ContainsKey(pair.Value.accessories_id_2))
            {
                pageData.accessory2 = data.userAccessoryDic[pair.Value.accessories_id_2];
            }
            foreach (long mainId in pair.Value.main_weapon_ids)
            {
                var weaponData = data.userWeaponDic.ContainsKey(mainId) ? data.userWeaponDic[mainId] : null;
                pageData.mainWeapons.Add(weaponData);
            }
            foreach (long subId in pair.Value.sub_weapon_ids)
            {
                var weaponData = data.userWeaponDic.ContainsKey(subId) ? data.userWeaponDic[subId] : null;
                pageData.subWeapons.Add(weaponData);
            }

            if (data.userSkinData.ContainsKey((int)pair.Value.unit_id))
            {
                pageData.skinIds = data.userSkinData[(int)pair.Value.unit_id];
            }

            pageData.isActive = true;
            pageData.TapCallback = InstanceUnitDetail;
            unitData.Add(pageData);
        }

        sort(currentSort, unitData);
        currentSortText.text = sortTexts[(int)currentSort];
        pageData = new PageList<ProfileUnitListView.Data>(unitData, 30);
        // Reuses the existing icons; baseCreate is not called again.
        Creator.Set(pageData.GetCurrentPage());
        pageTextUpdate();
        if (focusElements != null && focusJobs != null)
        {
            setFocusActive(focusElements, focusJobs);
        }
    }

    //ページセットの監視(毎フレーム)
    public void Observe()
    {
        //ボタン押し続け判定
        Creator.Observe();

        //Nextの問題
        RightButton.interactable = !(pageData.MaxPage == 1);
        // Both arrows are disabled when everything fits on one page, since paging would land on
        // the same page.
        LeftButton.interactable = !(pageData.MaxPage == 1);
    }

    //ページ送り
    private void next()
    {
        // Resets the grid and stops any scroll inertia, so the new page shows from the top.
        Grid.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
        Scroll.velocity = Vector2.zero;
        // Wraps around: with MaxPage 3 and the last page open (index 2), Next goes to index 0.
        List<ProfileUnitListView.Data> pageData = this.pageData.IsEndPage ? this.pageData.GetSelectPage(0) : this.pageData.GetNextPage();
        Creator.Set(pageData);
        // Observe runs right away so the icons update in the same frame as the page change.
        Creator.Observe();

        pageTextUpdate();
    }
    private void prev()
    {
        Grid.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
        Scroll.velocity = Vector2.zero;
        // Wraps the other way: from index 0 it opens index MaxPage - 1.
        List<ProfileUnitListView.Data> pageData = this.pageData.IsFirstPage ? this.pageData.GetSelectPage(this.pageData.MaxPage - 1) : this.pageData.GetPrevPage();
        Creator.Set(pageData);
        Creator.Observe();
        pageTextUpdate();
    }

    private void pageTextUpdate()
    {
        MaxPageText.text = this.pageData.MaxPage.ToString();
        // PageIndex counts from zero, so it is shown plus one.
        CurrentPageText.text = (this.pageData.PageIndex + 1).ToString();
    }

    private IEnumerator initScroll()
    {
        // Waits until the frame's rendering is done, so the reset is applied after this frame's
        // layout and scroll updates.
        yield return new WaitForEndOfFrame();
        Scroll.velocity = Vector2.zero;
        Grid.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
    }

    /// <summary>
    /// List.Sort does not keep the order of equal items, so ties are left to the fallback keys in
    /// OtherUserUnitSort; an unknown type leaves the list as it is.
    /// </summary>
    private void sort(SortType type,List<ProfileUnitListView.Data> target)
    {
        //ソートの実行
        switch (type)
        {
            case SortType.Rarity:
                target.Sort((x, y) => OtherUserUnitSort.RarityUpper(x.unit, y.unit));
                break;
            case SortType.Level:
                target.Sort((x, y) => OtherUserUnitSort.LevelUpper(x.unit, y.unit));
                break;
            case SortType.Hp:
                target.Sort((x, y) => OtherUserUnitSort.HpUpper(x.unit, y.unit));
                break;
            case SortType.Atk:
                target.Sort((x, y) => OtherUserUnitSort.ATKUpper(x.unit, y.unit));
                break;
            case SortType.Agi:
                target.Sort((x, y) => OtherUserUnitSort.AGLUpper(x.unit, y.unit));
                break;
            case SortType.NameUp:
                target.Sort((x, y) => OtherUserUnitSort.NameUpper(x.unit,y.unit));
                break;
            case SortType.NameDown:
                target.Sort((x, y) => OtherUserUnitSort.NameDown(x.unit, y.unit));
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Returns the units whose element flag is off; the list needs at least six flags, and
    /// use_element values outside 0-5 use flag 0.
    /// </summary>
    private List<ProfileUnitListView.Data> getElementDisActiveList(List<bool> elementActiveList)
    {
        List<ProfileUnitListView.Data> nonActives = unitData.FindAll(x =>
        {
            switch (x.unit.unitDM.use_element)
            {
                case 0:
                    return !elementActiveList[0];
                case 1:
                    return !elementActiveList[1];
                case 2:
                    return !elementActiveList[2];
                case 3:
                    return !elementActiveList[3];
                case 4:
                    return !elementActiveList[4];
                case 5:
                    return !elementActiveList[5];
                default:
                    // Example: use_element 7 with elementActiveList[0] false excludes the unit, as
                    // element 0 would be.
                    return !elementActiveList[0];
            }
        });
        return nonActives;
    }

    /// <summary>
    /// Job ids 1-10 map to flags 0-9, so the list needs ten entries; a unit with any other job id
    /// is always excluded.
    /// </summary>
    private List<ProfileUnitListView.Data> getJobDisActiveList(List<bool> jobActiveList)
    {
        List<ProfileUnitListView.Data> nonActives = unitData.FindAll(x =>
        {
            switch (x.unit.unitDM.job_id)
            {
                case 1:
                    return !jobActiveList[0];
                case 2:
                    return !jobActiveList[1];
                case 3:
                    return !jobActiveList[2];
                case 4:
                    return !jobActiveList[3];
                case 5:
                    return !jobActiveList[4];
                case 6:
                    return !jobActiveList[5];
                case 7:
                    return !jobActiveList[6];
                case 8:
                    return !jobActiveList[7];
                case 9:
                    return !jobActiveList[8];
                case 10:
                    return !jobActiveList[9];
                default:
                    return true;
            }
        });
        return nonActives;
    }

    /// <summary>
    /// Saves the flags for Init, then excludes a unit if either its element or its job is turned
    /// off.
    /// </summary>
    private void setFocusActive(List<bool> elementActiveList,List<bool> jobActiveList)
    {
        focusElements = elementActiveList;
        focusJobs = jobActiveList;
        List<ProfileUnitListView.Data> nonElements = getElementDisActiveList(elementActiveList);
        List<ProfileUnitListView.Data> nonJobs = getJobDisActiveList(jobActiveList);

        //属性と職業のどちらかがNonなら対象とする
        focusOutData = new List<ProfileUnitListView.Data>(nonElements);
        // The Contains check keeps a unit from being added twice when both its element and its job
        // are off.
        nonJobs.ForEach(x => { if (!focusOutData.Contains(x)) { focusOutData.Add(x); } });
        //対象者リストを更新
        unitData.ForEach(x => x.isFocusActive = !focusOutData.Contains(x));


        //フォーカスリストから除外
        unitData.RemoveAll(x => focusOutData.Contains(x));
        //非アクティブリストをソート(アクティブリストのみソートすると後ろにいく)
        sort(currentSort, unitData);
        sort(currentSort, focusOutData);
        //リスト更新
        unitData.AddRange(focusOutData);
        updateList();

        //スクロールを一番上へ
        StartCoroutine(initScroll());
    }

    /// <summary>
    /// Keeps the focus split: focused units and excluded units are sorted separately, then joined
    /// with the excluded ones last, and the result replaces unitData.
    /// </summary>
    private void sortAction(SortType type)
    {
        //フォーカス外を除いてソートする
        List<ProfileUnitListView.Data> sortData = unitData.FindAll(x => !focusOutData.Contains(x));
        sort(type, sortData);
        sort(type, focusOutData);
        sortData.AddRange(focusOutData);
        //アイコンリスト更新
        unitData = sortData;
        updateList();

        //スクロールを一番上へ
        StartCoroutine(initScroll());
    }

    //リストが更新された時に更新してください
    private void updateList()
    {
        // Must run after any change to unitData; it builds a fresh PageList, refreshes the icons
        // and arrows through Observe, and updates the page numbers.
        pageData = new PageList<ProfileUnitListView.Data>(unitData, 30);
        List<ProfileUnitListView.Data> currentPage = pageData.GetCurrentPage();
        Creator.Set(currentPage);
        Observe();
        pageTextUpdate();
    }

    //スキン対応
    private void InstanceUnitDetail(ProfileUnitListView.Data data)
    {
        GameObject go = Instantiate(UnitDetailCanvasPre);
        OtherUnitDetailController detailController = go.GetComponent<OtherUnitDetailController>();
        // Kept so OnDisable can reach the detail screen; the close callback clears it once that
        // screen closes.
        otherUnityDetailCtrl = detailController;
        detailController.CtrlData.IsChat = true;
        detailController.CtrlData.IsChatMyUnit = !this.data.isOtherUser;
        detailController.CtrlData.UnitSkinIds = data.skinIds;
        // Always two accessory slots; either one may be null when Create found no match.
        UserAccessoryData[] accessoryDatas = new UserAccessoryData[2];
        accessoryDatas[0] = data.accessory1;
        accessoryDatas[1] = data.accessory2;
        detailController.Init(data.unit, delegate
        {
            otherUnityDetailCtrl = null;
        }, accessoryDatas, null, data.mainWeapons.ToArray(), data.subWeapons.ToArray());
    }

    private void OnApplicationQuit()
    {
        // Set during shutdown so OnDisable skips calling into the detail screen.
        isQuit = true;
    }

    private void OnDisable()
    {
        // Calls SetBackButton2 only if a detail screen opened from this list is still open.
        if (otherUnityDetailCtrl != null && !isQuit)
        {
            otherUnityDetailCtrl.SetBackButton2();
            otherUnityDetailCtrl = null;
        }
    }

    //ページ内に表示するコントローラI/F
    [System.Serializable]
    public class UnitListCreator
    {
        /// <summary>
        /// Number of icons pooled under the grid; set in the inspector.
        /// </summary>
        public int InstanceCount;
        public GameObject InstanceObject;
        private List<ProfileUnitListView> instanceIconList;

        public UnitListCreator()
        {
            instanceIconList = new List<ProfileUnitListView>();
        }
        /// <summary>
        /// Instantiates InstanceCount icons and resets each one's position and scale under the
        /// grid; calling it twice would double the pool.
        /// </summary>
        public void baseCreate(GameObject Grid)
        {
            for (int i = 0; i < InstanceCount; ++i)
            {
                GameObject go = GameObject.Instantiate(InstanceObject);
                ProfileUnitListView unitListView = go.GetComponent<ProfileUnitListView>();
                RectTransform tra = go.GetComponent<RectTransform>();
                tra.SetParent(Grid.transform);
                tra.anchoredPosition = Vector2.zero;
                tra.localPosition = Vector3.zero;
                tra.localScale = Vector3.one;

                instanceIconList.Add(unitListView);
            }
        }

        /// <summary>
        /// Example: 30 pooled icons and a 12-item page set icons 0-11 and give the other 18 an
        /// empty Data.
        /// </summary>
        public void Set(List<ProfileUnitListView.Data> dataList)
        {
            for (int i = 0; i < instanceIconList.Count; ++i)
            {
                if(i < dataList.Count)
                {
                    instanceIconList[i].Set(dataList[i]);
                }
                else
                {
                    instanceIconList[i].Set(new ProfileUnitListView.Data());
                }
            }
        }

        public void Observe()
        {
            foreach (var icon in instanceIconList)
            {
                icon.Observe();
            }
        }
    }
}
