/*
 * Shows the player's accessories as a paged, scrollable grid of 20 items per page, either the
 * whole inventory (Unit_id 0, where items can be picked for selling) or only the items that fit
 * one slot of one unit (Unit_id non-zero, where the chosen item is equipped or removed).
 * SetAccessory, UpdateAccessory and the sort popups build a sorted list, and UpdateAccessory or
 * SortUpdate cut it into pageList and hand the current page to the inherited scroll list through
 * GetDataCount and SetData. Selection, slot type, scroll position and tutorial state are shared
 * with the AccessoryControllerV2 singleton and survive a rebuild there. Equipping, unequipping and
 * selling go through confirmation popups and then coroutines that post to the server and refresh
 * the view once the response is done.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System.Collections;
using System.Collections.Generic;
using UniRx;
using System.Linq;
using System;

/// <summary>
/// Item objects live in the inherited objectList and are rebuilt after every sort or page change,
/// so any state that must outlive a rebuild is kept in AccessoryControllerV2.Instance rather than
/// on the items.
/// </summary>
public class AccessoryListControllerV2 : ScrollVirtualObjLineUpBase
{
    /// <summary>
    /// List is plain browsing, Remove is the sell-selection mode (DismantlingFlag follows it), and
    /// Change is used when the list was opened for a unit slot; the int value of Change is also
    /// passed to AccessoryDetail.Set in one place.
    /// </summary>
    public enum AccessoryListMode { List, Remove, Change };
    private const int pageMaxNum = 20;//アクセサリのリストに表示する上限
    public AccessoryDetailControllerV2 AccessoryDetail;//アクセサリ詳細コントローラー
    /// <summary>
    /// Holds the swap-confirmation popup made by SetAccessoryChangePop; it is set back to null
    /// whenever that popup is destroyed, and OnDestroy removes it if it is still open.
    /// </summary>
    GameObject m_ChangePop;
    public Button SortButton;//ソート項目
    public Button SortDramRollButton;//ドラムロールの様子を伺うボタン
    GameObject m_SortPopup;//ソート項目ポップアップ
    public Button RemoveButton;//決定ボタン

    public Toggle ExChangeButton;//売却ボタン

    /// <summary>
    /// Refilled from GameDataManager before each sort; after SortUpdate it holds the sorted results
    /// themselves, which are passed wherever UserAccessoryData is expected.
    /// </summary>
    List<UserAccessoryData> DataList = new List<UserAccessoryData>();
    /// <summary>
    /// Accessories picked for selling, in pick order; an item's badge number is its index here plus
    /// one, and no more than 10 are accepted by SetTargetAccessory.
    /// </summary>
    List<UserAccessoryData> accessoryComp = new List<UserAccessoryData>();
    /// <summary>
    /// Snapshot of the units with at least one filled slot, rebuilt by both getUpdateSortList
    /// methods; UnitAccessory and the "already equipped elsewhere" lookups read only this snapshot.
    /// </summary>
    List<UserUnitData> unitAccessory = new List<UserUnitData>();

    //アクセサリソート後の格納先
    List<AccessorySortV2.Result> sortList;
    //ジョブソート(true対象にソートする)
    Dictionary<AccessoryJob, bool> JobSortDic;
    //アーティファクトカテゴリソート（true対象にソートする
    Dictionary<AccessoryCategory, bool> categorySortDic;
    //アクセサリ上限の制限（ページ分けに使う）
    List<List<AccessorySortV2.Result>> pageList = new List<List<AccessorySortV2.Result>>();
    /// <summary>
    /// Slice of sortList for the current page; its Count is what GetDataCount reports, and SetData
    /// indexes into it.
    /// </summary>
    List<AccessorySortV2.Result> nowPageList = new List<AccessorySortV2.Result>();
    // アクセサリのアイテムのコントローラ
    AccessoryListV2 PrevItem;
    //現在表示しているページ目
    int nowPage = 1;
    /// <summary>
    /// Zero means the all-accessories view where selling is possible; any other value is the unit
    /// whose slot (AccessoryControllerV2.Instance.SlotType) is being edited and which is sent to
    /// the equip API.
    /// </summary>
    public long Unit_id;
    //売却モードがついているか
    bool DismantlingFlag;
    /// <summary>
    /// Called with the accessory id after the equip request finishes, both in the normal path and
    /// after the tutorial save.
    /// </summary>
    UnityAction<long> Action;
    public UnityAction CloseAction;

    public AccessoryExchangeListV2 ExchangeIcons;
    public GameObject ExchangeModeDetail;
    public GameObject ExchangeModeInfo;
    public Text AcceHaveText;//所持数値表示先
    public Text AcceMaxText;//所持上限値表示先
    public Text NowPageText;//今のページ数
    public Text MaxPageText;//全体のページ数
    public Text CurrentSortText;

    public GameObject NoArtifactTextObj;
    public GameObject NoEquipArtifactTextObj;

    public GameObject PopupSmall;//小ポップUI。
    public Button NextButton;//次へ
    public Button PrevButton;//前へ

    /// <summary>
    /// Kept at 1 or more by every place that recomputes it, so "page 1 of 1" is shown for an empty
    /// list.
    /// </summary>
    int maxPage = 0;
    /// <summary>
    /// All button subscriptions are made once here, so the sort dictionaries must be loaded first
    /// because the sort popups receive them by reference.
    /// </summary>
    private void Awake()
    {
        //ジョブソートリストを作成
        InitJobSortDic();
        //カテゴリソートリストを作成
        InitCategorySortDic();

        //「決定」ボタンを配置
        RemoveButton.OnClickAsObservable().Subscribe(
            _ =>
            {
                //マルチのアーティファクト装備時の解除で、装備解除期間前は警告メッセージを出す
                if(AccessoryControllerV2.Instance.isDetail && Singleton<UnitDetailDataV2>.Instance.IsMulti)
                {
                    // In multiplayer unit detail, CheckPlayerReady returning true stops the
                    // unequip before any request is sent.
                    LobbyString lob = new LobbyString();
                    if (lob.CheckPlayerReady()) return;
                }
                // An id of 0 takes the unequip path of SetUserAccessory, which ends up posting
                // uaid "0" for the current slot.
                SetUserAccessory(0);
            }
        );

        //伝授モード
        if (ExChangeButton != null)
        {
            // Turning the toggle on enters sell mode and turning it off leaves it and clears the
            // selection; both go through Cancel.
            ExChangeButton.OnValueChangedAsObservable().Subscribe(
                a =>
                {
                    Cancel(a);
                }
            );
        }

        //ソートモードボタンを配置
        if (SortButton != null)
        {
            SortButton.OnClickAsObservable().Subscribe(
                _ =>
                {
                    // A new popup instance is made and parented to the canvas on every click, and
                    // m_SortPopup points at the latest one.
                    initSortPopup();

                    var sortPop = m_SortPopup.GetComponent<AccessorySortPopV2>();
                    // The popup sorts the whole inventory, not the current page or the
                    // slot-filtered list.
                    DataList = new List<UserAccessoryData>(Singleton<GameDataManager>.Instance.userAccessoryData.Data.Values);
                    var request = new AccessorySortPopV2.Request(
                        DataList,
                        JobSortDic,
                        categorySortDic,
                        response =>
                        {
                            //先に保存
                            if(PrevItem != null)
                            {
                                // Saved before SortUpdate destroys the item objects, so the
                                // selected accessory can be highlighted again after the rebuild.
                                AccessoryControllerV2.Instance.PrevItemAcceData = PrevItem.GetAccessoryData();
                            }

                            //ソートしてからview更新
                            response.result.ForEach(x =>
                                x.isNotRemove = DismantlingFlag ? (UnitAccessory(x) || x.favorite > 0 || IsSelectRemove(x.id)) : false
                            );

                            //保存
                            this.sortList = response.result;
                            // SortUpdate is called without a page, so a new sort always starts at
                            // page 1.
                            SortUpdate(response.result);
                            //「決定」ボタンでのスクロール値を変更しない
                            if(AccessoryControllerV2.Instance.PrevItemAcceData != null)
                            {
                                // Looks for the saved id among the current item objects and
                                // highlights it only if one is found.
                                EnableCacheSelectedIcon();
                            }
                        }
                    );
                    // The callback above runs later, when the popup hands back its result, not
                    // during this call.
                    sortPop.Set(request);
                }
            );
        }

        //ドラムロールのボタンを配置
        SortDramRollButton.OnClickAsObservable().Subscribe(
            _ =>
            {
                // The drum-roll popup is created from the prefab held by AccessoryControllerV2 and
                // laid over the whole canvas.
                GameObject g = Instantiate(AccessoryControllerV2.Instance.AcceSortDramRollPopV2Pre);
                g.transform.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
                Singleton<GameUIManager>.Instance.InitRectTransform(g, Vector3.one);

                // Init is called before Set so the popup is ready to receive the request.
                AccesoryDramRollController drama = g.GetComponent<AccesoryDramRollController>();
                drama.Init();

                //ドラムロールの結果をListに反映
                DataList = new List<UserAccessoryData>(Singleton<GameDataManager>.Instance.userAccessoryData.Data.Values);
                //動的処理
                var request = new AccesoryDramRollController.Request(
                    !(Unit_id == 0),//ドラムロールを表示するか
                    DataList,//ドラムロールのリスト
                    JobSortDic,//ジョブソート
                    categorySortDic,//カテゴリソート
                    response =>
                    {
                        //先に保存
                        if (PrevItem != null)
                        {
                            // Same steps as the sort popup callback: keep the selection, mark
                            // which items may not be sold, sort, then highlight again.
                            AccessoryControllerV2.Instance.PrevItemAcceData = PrevItem.GetAccessoryData();
                        }

                        //ソートしてからview更新
                        response.result.ForEach(x =>
                            x.isNotRemove = DismantlingFlag ? (UnitAccessory(x) || x.favorite > 0 || IsSelectRemove(x.id)) : false
                        );

                        //保存
                        this.sortList = response.result;
                        // Starts again at page 1 with the drum-roll result, which also becomes the
                        // stored sortList.
                        SortUpdate(response.result);
                        //「決定」ボタンでのスクロール値を変更しない
                        if (AccessoryControllerV2.Instance.PrevItemAcceData != null)
                        {
                            // Only runs when a selection exists, because EnableCacheSelectedIcon
                            // reads PrevItemAcceData.id.
                            EnableCacheSelectedIcon();
                        }
                    }
                );
                // The first request argument is true only when the list belongs to a unit, which
                // decides whether the drum roll is shown.
                drama.Set(request);
            }
        );

        // Clicks made with two or more fingers or while Escape is held are ignored;
        // First().Repeat() takes a single click, completes and subscribes again, so each accepted
        // click is handled once.
        NextButton.OnClickAsObservable().Where(_ => (Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)))
            .First().Repeat().Subscribe(
            _ =>
            {
                // Already on the last page: nothing happens, so maxPage is never exceeded.
                if (nowPage >= maxPage) return;
                // ViewUpdate rebuilds and re-sorts the list with the saved sort type before
                // showing the next page, so a page change also picks up new inventory data.
                ViewUpdate(nowPage + 1);
                // Sends the new page back to its top after the list has been rebuilt.
                ResetScrollBar();
            }
        );
        PrevButton.OnClickAsObservable().Where(_ => (Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)))
            .First().Repeat().Subscribe(
            _ =>
            {
                // Page numbers start at 1, so the first page cannot go back.
                if (nowPage <= 1) return;
                ViewUpdate(nowPage - 1);
                ResetScrollBar();
            }
        );

        //所持数値
        AcceHaveText.text = Singleton<GameDataManager>.Instance.userAccessoryData.Data.Count.ToString();
        // The owned count here is the whole inventory; UpdateAccessory and SortUpdate later
        // overwrite it with the count of the list actually shown.
        AcceMaxText.text = Singleton<GameDataManager>.Instance.userData.ArtifactMax.ToString();
    }

    /// <summary>
    /// Only the popups this controller made are removed; other popups close themselves.
    /// </summary>
    private void OnDestroy()
    {
        if(m_SortPopup != null)
        {
            Destroy(m_SortPopup);
        }
        if(m_ChangePop != null)
        {
            Destroy(m_ChangePop);
        }
    }

    /// <summary>
    /// 選択状態を初期化する
    /// </summary>
    public void InitSelectable()
    {
        // Clears the detail panel and removes the highlight from the selected item, leaving the
        // sell selection untouched.
        AccessoryDetail.SetNull();
        DisableClickIcon();
    }

    /// <summary>
    /// ジョブソートリストを生成する
    /// </summary>
    public void InitJobSortDic()
    {
        // Returns early when already built, so later calls keep the current filter instead of
        // reloading the saved one.
        if (JobSortDic != null) return;

        JobSortDic = new Dictionary<AccessoryJob, bool>();
        string saveData = AccessorySortV2.LoadJobSort();
        // Nothing saved yet: every job is enabled, so no accessory is filtered out by job.
        if (saveData == string.Empty)
        {
            foreach (string accessory in Enum.GetNames(typeof(AccessoryJob)))
            {
                JobSortDic.Add((AccessoryJob)Enum.Parse(typeof(AccessoryJob), accessory), true);
            }
        }
        else
        {
            // Saved data is a comma-separated list of booleans in enum order; AccessoryJob names
            // past the last entry are included.
            string[] splitData = saveData.Split(',');

            List<bool> boolData = new List<bool>();
            foreach (string flag in splitData)
            {
                // Convert.ToBoolean accepts "True" and "False" in any letter case and throws
                // FormatException for any other text.
                boolData.Add(Convert.ToBoolean(flag));
            }
            int count = 0;
            foreach (string accessory in Enum.GetNames(typeof(AccessoryJob)))
            {
                // Example: saved text "True,False" with four job names gives true, false, true,
                // true.
                JobSortDic.Add((AccessoryJob)Enum.Parse(typeof(AccessoryJob), accessory), count < boolData.Count ? boolData[count] : true);
                count++;
            }

        }
    }

    /// <summary>
    /// ユニット詳細からジョブソートを行う
    /// </summary>
    void SetJobSortFromUnitDetail()
    {
        // The all-accessories view keeps the saved job filter; only a unit view replaces it.
        if (Unit_id == 0) return;

        if (JobSortDic == null)
        {
            JobSortDic = new Dictionary<AccessoryJob, bool>();
        }
        // Every job is reset to false and then only the unit's own job is enabled, so a unit sees
        // just the accessories for its job; the saved filter is left as it was.
        JobSortDic.Clear();

        foreach (string accessory in Enum.GetNames(typeof(AccessoryJob)))
        {
            JobSortDic.Add((AccessoryJob)Enum.Parse(typeof(AccessoryJob), accessory), false);
        }
        // If the unit's job maps to no key, every job stays false.
        if (JobSortDic.ContainsKey(AccessorySortV2.GetAccessoryJob(Singleton<GameDataManager>.Instance.userUnitData.GetData(Unit_id).unitDM.job_id)))
        {
            JobSortDic[AccessorySortV2.GetAccessoryJob(Singleton<GameDataManager>.Instance.userUnitData.GetData(Unit_id).unitDM.job_id)] = true;
        }
    }

    /// <summary>
    /// アーティファクトカテゴリソートリストを初期化
    /// </summary>
    private void InitCategorySortDic()
    {
        // Built once, like the job filter; Awake is the first caller.
        if (categorySortDic != null) return;

        categorySortDic = new Dictionary<AccessoryCategory, bool>();
        string saveData = AccessorySortV2.LoadAcceCategorySort();
        // Nothing saved yet: every category is enabled.
        if (saveData == string.Empty)
        {
            foreach (string accessory in Enum.GetNames(typeof(AccessoryCategory)))
            {
                categorySortDic.Add((AccessoryCategory)Enum.Parse(typeof(AccessoryCategory), accessory), true);
            }
        }
        else
        {
            string[] splitData = saveData.Split(',');

            List<bool> boolData = new List<bool>();
            foreach (string flag in splitData)
            {
                boolData.Add(Convert.ToBoolean(flag));
            }
            int count = 0;
            foreach (string accessory in Enum.GetNames(typeof(AccessoryCategory)))
            {
                // Each category name takes the saved flag at the same position, in the order
                // Enum.GetNames returns.
                categorySortDic.Add((AccessoryCategory)Enum.Parse(typeof(AccessoryCategory), accessory), boolData[count]);
                count++;
            }

        }
    }

    /// <summary>
    /// Viewの更新する
    /// </summary>
    public void SetAccessory(long Unit_id = 0, UnityAction<long> action = null)
    {
        // Main entry when the screen opens: it stores the callback and unit, sets the mode
        // buttons, fixes the job filter, then either shows the empty state or rebuilds and selects
        // the right accessory.
        Action = action;
        this.Unit_id = Unit_id;

        //解除ボタンを押せるようにする
        RemoveButton.interactable = true;

        //アクセサリのモードボタン切り替え
        SetAccessoryModeButton();
        //ジョブソートのセットを行う
        SetJobSortFromUnitDetail();

        // Both empty-state labels are hidden first, and at most one is turned on again below.
        NoArtifactTextObj.SetActive(false);
        NoEquipArtifactTextObj.SetActive(false);

        //指定されていたポジションをスクロールさせる
        RectTransform tr = Scroll.content;

        // With no accessories at all, the page stays empty: paging is disabled at 1 of 1 and the
        // method returns before any list is built or selected.
        if (Singleton<GameDataManager>.Instance.userAccessoryData.Data.Count <= 0)
        {
            if (Unit_id == 0)
            {
                if (SortButton != null)
                {
                    SortButton.gameObject.SetActive(true);
                }
                NoArtifactTextObj.SetActive(true);
            }
            else
            {
                if (SortButton != null)
                {
                    SortButton.gameObject.SetActive(false);
                }
                NoEquipArtifactTextObj.SetActive(true);
            }
            AccessoryDetail.SetNull();

            nowPage = 1;
            maxPage = 1;
            NowPageText.text = nowPage.ToString();
            MaxPageText.text = maxPage.ToString();

            PrevButton.interactable = false;
            PrevButton.GetComponent<Animator>().Play("Disabled");
            NextButton.interactable = false;
            NextButton.GetComponent<Animator>().Play("Disabled");
            
            //現在のソート情報を書き込む
            if (CurrentSortText != null)
            {
                CurrentSortText.text = AccessorySortV2.GetSortName(AccessorySort.LoadSortDefaultType());
            }

            return;
        }
        else
        {
            // The list is rebuilt only when the number of item objects differs from the number of
            // owned accessories; with a saved selection the saved page is restored, otherwise page
            // 1.
            if (objectList.Count != Singleton<GameDataManager>.Instance.userAccessoryData.Data.Count)
            {
                UpdateAccessory(AccessoryControllerV2.Instance.PrevItemAcceData != null ? AccessoryControllerV2.Instance.PrevAcceListPage : 1);
            }
        }

        // Reached only when accessories exist, so the detail area is shown.
        AccessoryDetail.AccessoryActiveObj.SetActive(true);

        // The content is moved back to its top; a rebuild above can set its own position through
        // ContentPosition.
        tr.anchoredPosition = new Vector2(0.0f, 0.0f);
        // All-accessories view: show the saved selection if there is one, otherwise clear the
        // detail and the highlight.
        if (Unit_id == 0)
        {
            //未装備のアクセサリを持ってきたとき
            if (AccessoryControllerV2.Instance.PrevItemAcceData != null)
            {
                // The saved accessory is read again from GameDataManager by id, so the detail
                // shows the current level and rank rather than the stored copy.
                AccessoryDetail.Set(Singleton<GameDataManager>.Instance.userAccessoryData.Data[AccessoryControllerV2.Instance.PrevItemAcceData.id],
                    0, 0, false);
            }
            else
            {
                AccessoryDetail.SetNull();
                //詳細表示もしない
                DisableClickIcon();
            }
        }
        else
        {
            //装備中のアクセサリを持ってきたとき
            if (AccessoryControllerV2.Instance.PrevItemAcceData != null)
            {
                // The slot decides which equipped id is passed to the detail as the item being
                // compared; a slot other than One or Two passes 0.
                switch (AccessoryControllerV2.Instance.SlotType)
                {
                    case ((int)AccessoryPosition.One):
                        AccessoryDetail.Set(Singleton<GameDataManager>.Instance.userAccessoryData.Data[AccessoryControllerV2.Instance.PrevItemAcceData.id],
                            Singleton<GameDataManager>.Instance.userUnitData.Data[Unit_id].accessories_id, 0, true);
                        break;

                    case ((int)AccessoryPosition.Two):
                        AccessoryDetail.Set(Singleton<GameDataManager>.Instance.userAccessoryData.Data[AccessoryControllerV2.Instance.PrevItemAcceData.id],
                            Singleton<GameDataManager>.Instance.userUnitData.Data[Unit_id].accessories_id_2, 0, true);
                        break;
                    default:
                        AccessoryDetail.Set(Singleton<GameDataManager>.Instance.userAccessoryData.Data[AccessoryControllerV2.Instance.PrevItemAcceData.id],
                            0, 0, true);
                        break;
                }
            }
            else
            {
                // No saved selection: the accessory already in the slot becomes the selection; an
                // empty slot disables the Remove button, since there is nothing to take off.
                switch (AccessoryControllerV2.Instance.SlotType)
                {
                    case ((int)AccessoryPosition.One):
                        //装備欄が空欄だった時
                        if (Singleton<GameDataManager>.Instance.userUnitData.Data[Unit_id].accessories_id == 0)
                        {
                            RemoveButton.interactable = false;
                            AccessoryDetail.SetNull();
                            DisableClickIcon();
                        } 
                        else
                        {
                            AccessoryDetail.Set(Singleton<GameDataManager>.Instance.userAccessoryData.Data[Singleton<GameDataManager>.Instance.userUnitData.Data[Unit_id].accessories_id],
                            Singleton<GameDataManager>.Instance.userUnitData.Data[Unit_id].accessories_id, (int)AccessoryListMode.Change, true);
                            // Stored in the singleton so that later rebuilds and SetData highlight
                            // the equipped item.
                            AccessoryControllerV2.Instance.PrevItemAcceData = Singleton<GameDataManager>.Instance.userAccessoryData.Data[Singleton<GameDataManager>.Instance.userUnitData.Data[Unit_id].accessories_id];
                        }
                        break;

                    case ((int)AccessoryPosition.Two):
                        //装備欄が空欄だった時
                        if (Singleton<GameDataManager>.Instance.userUnitData.Data[Unit_id].accessories_id_2 == 0)
                        {
                            RemoveButton.interactable = false;
                            AccessoryDetail.SetNull();
                            DisableClickIcon();
                        }
                        else
                        {
                            AccessoryDetail.Set(Singleton<GameDataManager>.Instance.userAccessoryData.Data[Singleton<GameDataManager>.Instance.userUnitData.Data[Unit_id].accessories_id_2],
                            Singleton<GameDataManager>.Instance.userUnitData.Data[Unit_id].accessories_id_2, 0, false);
                            AccessoryControllerV2.Instance.PrevItemAcceData = Singleton<GameDataManager>.Instance.userAccessoryData.Data[Singleton<GameDataManager>.Instance.userUnitData.Data[Unit_id].accessories_id_2];
                        }
                        break;
                    default:
                        AccessoryDetail.SetNull();
                        //詳細表示もしない
                        DisableClickIcon();
                        break;
                }
            }
        }

        //チュートリアル処理
        if (Singleton<GameDataManager>.Instance.userData.tutoArtifact == (int)TutorialController.TutorialTransStep.ARTIFACT_1)
        {
            if (Singleton<GameDataManager>.Instance.userData.tutoArtifact == (int)TutorialController.TutorialTransStep.ARTIFACT_1 ||
                Singleton<GameDataManager>.Instance.userData.tutoArtifact == (int)TutorialController.TutorialTransStep.ARTIFACT_2)
            {

                SortDramRollButton.interactable = false;

                if (Singleton<GameDataManager>.Instance.userData.tutoArtifact == (int)TutorialController.TutorialTransStep.ARTIFACT_1)
                {
                    AccessoryDetail.SetNull();
                    DisableClickIcon();
                }
            }
        }
    }

    /// <summary>
    /// アイコンからカーソルを外す
    /// </summary>
    public void DisableClickIcon()
    {
        // Safe to call with no highlight; PrevItem is cleared so later code does not act on an
        // item that has lost its highlight.
        if (PrevItem != null)
        {
            PrevItem.SetClickIconActive(false);
            PrevItem = null;
        }
    }

    /// <summary>
    /// 装備中のアクセサリにカーソルを合わせる
    /// </summary>
    /// <param name="slotType"></param>
    void enableEquipClickIcon(int slotType)
    {
        // Moves the highlight to the list item holding the accessory equipped in the given slot;
        // if that item is not on the current page nothing is highlighted.
        if (PrevItem != null)
        {
            DisableClickIcon();
        }
        switch (slotType)
        {
            case ((int)AccessoryPosition.One):
                var target1 = objectList.Find(x => x.GetComponent<AccessoryListV2>().GetAccessoryData().id == Singleton<GameDataManager>.Instance.userAccessoryData.Data[Singleton<GameDataManager>.Instance.userUnitData.Data[Unit_id].accessories_id].id);
                if (target1 != null)
                {
                    var accessory = target1.GetComponent<AccessoryListV2>();
                    accessory.SetClickIconActive(true);
                    PrevItem = accessory;
                }
                break;
            case ((int)AccessoryPosition.Two):
                var target2 = objectList.Find(x => x.GetComponent<AccessoryListV2>().GetAccessoryData().id == Singleton<GameDataManager>.Instance.userAccessoryData.Data[Singleton<GameDataManager>.Instance.userUnitData.Data[Unit_id].accessories_id_2].id);
                if (target2 != null)
                {
                    var accessory = target2.GetComponent<AccessoryListV2>();
                    accessory.SetClickIconActive(true);
                    PrevItem = accessory;
                }
                break;
            default:
                break;
        }
    }
    void enableSelectClickIcon()
    {
        // Needs PrevItem to be non-null; it re-finds the item object with the same accessory id
        // and makes it the highlighted one.
        var target = objectList.Find(x => x.GetComponent<AccessoryListV2>().GetAccessoryData().id == PrevItem.GetAccessoryData().id);
        if(target != null)
        {
            var accessory = target.GetComponent<AccessoryListV2>();
            PrevItem = accessory;
            PrevItem.SetClickIconActive(true);
        }
    }

    public void EnableCacheSelectedIcon()
    {
        // Callers check PrevItemAcceData for null first, since its id is read here.
        var target = objectList.Find(x => x.GetComponent<AccessoryListV2>().GetAccessoryData().id == AccessoryControllerV2.Instance.PrevItemAcceData.id);
        if (target != null)
        {
            var accessory = target.GetComponent<AccessoryListV2>();
            PrevItem = accessory;
            PrevItem.SetClickIconActive(true);
        }
    }

    /// <summary>
    /// Zero or a negative page keeps the current one; for example ViewUpdate() with the default -1
    /// re-sorts and stays on nowPage.
    /// </summary>
    public void ViewUpdate(int page = -1)
    {
        if (Unit_id == 0)
        {
            // The list builder depends on the view: the full inventory for Unit_id 0, or the
            // slot-filtered list for a unit.
            sortList = getUpdateSortList();
        }
        else
        {
            sortList = getUpdateSortListFromUnitDetail();
        }

        SortUpdate(sortList, page <= 0 ? nowPage : page);

    }

    /// <summary>
    /// Stores the close callback; this class does not call it itself.
    /// </summary>
    public void SetCloseAction(UnityAction action)
    {
        CloseAction = action;
    }

    /// <summary>
    /// アクセサリをすべて削除する
    /// </summary>
    public void DestroyAccessoryList()
    {
        //一つずつ削除
        foreach (GameObject obj in objectList)
        {
            // Each item object is destroyed and the list emptied, so the next fill starts from
            // nothing.
            Destroy(obj);
        }
        //リスト削除
        objectList.Clear();
    }

    /// <summary>
    /// Viewの更新(ソートなし)
    /// </summary>
    public void UpdateAccessory(int page = 1)
    {
        // Full rebuild with the saved default sort, the page shown, tutorial targeting and scroll
        // restore; SortUpdate does the same paging but without the tutorial steps.
        NoArtifactTextObj.SetActive(false);
        NoEquipArtifactTextObj.SetActive(false);

        if (Unit_id == 0)
        {
            if (SortButton != null)
            {
                SortButton.gameObject.SetActive(true);
            }
            sortList = getUpdateSortList();
            if(sortList.Count <= 0)
            {
                NoArtifactTextObj.SetActive(true);
            }
        }
        else
        {
            if (SortButton != null)
            {
                SortButton.gameObject.SetActive(false);
            }
            sortList = getUpdateSortListFromUnitDetail();
            if(sortList.Count <= 0)
            {
                NoEquipArtifactTextObj.SetActive(true);
            }
        }

        //保存
        nowPage = page;
        // Pages are rounded up: 45 items give 45 / 20 = 2 plus 1 for the remainder, so 3 pages; 40
        // items give exactly 2.
        maxPage = sortList.Count / pageMaxNum + ((sortList.Count % pageMaxNum == 0) ? 0 : 1);

        // An empty list gives 0 pages from the formula and is raised to 1.
        if (maxPage <= 0)
        {
            maxPage = 1;
        }

        pageList.Clear();
        nowPageList.Clear();

        //チュートテリアル専用
        long prevAccessoryId = 0;
        // In the artifact tutorial the accessory in the first slot of the current party leader is
        // looked up so it can be skipped as the tutorial target; a leaderIndex outside 1 to 4
        // leaves the unit id at 0.
        if (Singleton<GameDataManager>.Instance.userData.tutoArtifact == (int)TutorialController.TutorialTransStep.ARTIFACT_1 ||
            Singleton<GameDataManager>.Instance.userData.tutoArtifact == (int)TutorialController.TutorialTransStep.ARTIFACT_2)
        {
            long prevUnitData = 0;
            PartyData partyData = Singleton<GameDataManager>.Instance.partyData.GetData(Singleton<GameDataManager>.Instance.userData.CurrentPartyId);
            int index = partyData.leaderIndex;
            if(index == 1)
            {
                prevUnitData = partyData.unit01_id;
            }
            else if(index == 2)
            {
                prevUnitData = partyData.unit02_id;
            }
            else if(index == 3)
            {
                prevUnitData = partyData.unit03_id;
            }
            else if(index == 4)
            {
                prevUnitData = partyData.unit04_id;
            }
            // GetData is called twice, once to check for null and once to read the slot; a missing
            // unit gives 0.
            prevAccessoryId = Singleton<GameDataManager>.Instance.userUnitData.GetData(prevUnitData) == null ? 0 : Singleton<GameDataManager>.Instance.userUnitData.GetData(prevUnitData).accessories_id;
        }

        if (sortList.Count > 0)
        {
            for (int cnt = 0; cnt < maxPage; cnt++)
            {
                // Example with 45 items: page index 2 starts at 40, and because 40 + 20 is at
                // least 45 it takes the remaining 5 items instead of 20.
                pageList.Add(sortList.GetRange(cnt * pageMaxNum, (cnt * pageMaxNum + pageMaxNum) >= sortList.Count ?
                    (sortList.Count - cnt * pageMaxNum) : pageMaxNum));
            }
            // page must lie between 1 and maxPage, since it is turned into a 0-based index here.
            nowPageList = pageList[nowPage - 1];

            //アクセサリのチュートテリアル処理を
            if (Singleton<GameDataManager>.Instance.userData.tutoArtifact == (int)TutorialController.TutorialTransStep.ARTIFACT_1)
            {
                // Takes the first accessory, in dictionary order, whose upgrade master entry for
                // its id and rank matches the step's target and that is not the leader's equipped
                // one; it becomes the selection and the list jumps to its page.
                foreach (KeyValuePair<long, UserAccessoryData> data in Singleton<GameDataManager>.Instance.userAccessoryData.Data)
                {
                    //とりあえず装備してないアクセサリで強化可能なアクセサリを選んでおく
                    if (CacheManager.AccessoryUpgradeMasterData[data.Value.accessoryDM.id.ToString()][data.Value.rank.ToString()].id == (int)TutorialController.ArtifactMasterId.UPGRADE_ONE)
                    {
                        //でも前回選んだアクセサリを装備してたらだめ
                        if (prevAccessoryId != data.Value.id)
                        {
                            AccessoryControllerV2.Instance.PrevItemAcceData = data.Value;
                            break;
                        }
                    }
                }
                FocusUpgradeAcce();
            }
            else if (Singleton<GameDataManager>.Instance.userData.tutoArtifact == (int)TutorialController.TutorialTransStep.ARTIFACT_2)
            {
                foreach (KeyValuePair<long, UserAccessoryData> data in Singleton<GameDataManager>.Instance.userAccessoryData.Data)
                {
                    //とりあえず装備してないアクセサリで強化可能なアクセサリを選んでおく
                    if (CacheManager.AccessoryUpgradeMasterData[data.Value.accessoryDM.id.ToString()][data.Value.rank.ToString()].id == (int)TutorialController.ArtifactMasterId.UPGRADE_TWO)
                    {
                        //でも前回選んだアクセサリを装備してたらだめ
                        if (prevAccessoryId != data.Value.id)
                        {
                            AccessoryControllerV2.Instance.PrevItemAcceData = data.Value;
                            break;
                        }
                    }
                }
                FocusUpgradeAcce();
            }
            else if (AccessoryControllerV2.Instance.returnUpgrade && AccessoryControllerV2.Instance.PrevItemAcceData != null && AccessoryControllerV2.Instance.SecondOpen)
            {
                FocusUpgradeAcce();
            }
            else if (!AccessoryControllerV2.Instance.returnUpgrade && AccessoryControllerV2.Instance.SecondOpen && !DismantlingFlag)
            {
                ContentPosition = AccessoryControllerV2.Instance.ScrollPosition;
            }
        }

        // Paging is locked in both artifact tutorial steps, in addition to the usual first and
        // last page limits.
        PrevButton.interactable = (nowPage > 1) && Singleton<GameDataManager>.Instance.userData.tutoArtifact != (int)TutorialController.TutorialTransStep.ARTIFACT_1 &&
            !(Singleton<GameDataManager>.Instance.userData.tutoArtifact == (int)TutorialController.TutorialTransStep.ARTIFACT_2);
        if (!PrevButton.interactable)
        {
            PrevButton.GetComponent<Animator>().Play("Disabled");
        }
        NextButton.interactable = (nowPage < maxPage) && Singleton<GameDataManager>.Instance.userData.tutoArtifact != (int)TutorialController.TutorialTransStep.ARTIFACT_1 &&
            !(Singleton<GameDataManager>.Instance.userData.tutoArtifact == (int)TutorialController.TutorialTransStep.ARTIFACT_2);
        if (!NextButton.interactable)
        {
            NextButton.GetComponent<Animator>().Play("Disabled");
        }

        NowPageText.text = nowPage.ToString();
        MaxPageText.text = maxPage.ToString();

        //売却対象がなかったときに解除する
        if (accessoryComp.Count == 0)
        {
            SetAccessoryModeButton();
        }

        //一旦リストを削除する
        DestroyAccessoryList();
        //文字を更新
        if (AcceHaveText != null)
        {
            // Shows the count of the list being displayed, so a unit view shows only the
            // accessories that fit its slot.
            AcceHaveText.text = sortList.Count.ToString();
        }

        //現在のソート情報を書き込む
        if (CurrentSortText != null)
        {
            CurrentSortText.text = AccessorySortV2.GetSortName(AccessorySort.LoadSortDefaultType());
        }

        //リストを更新

        StopCoroutine("InstanceImageAccesory");
        // Stopping first by name means only one fill coroutine runs after repeated rebuilds.
        StartCoroutine("InstanceImageAccesory");

        // Without a selection and outside sell mode, the detail panel is left empty.
        if(AccessoryControllerV2.Instance.PrevItemAcceData == null && !DismantlingFlag)
        {
            AccessoryDetail.SetNull();
        }

        // Marks that the list has been built once, so later opens restore scroll or focus;
        // returnUpgrade is cleared so focusing from the upgrade screen happens only once.
        AccessoryControllerV2.Instance.SecondOpen = true;
        AccessoryControllerV2.Instance.returnUpgrade = false;
    }

    //生成する数を返す
    protected override int GetDataCount()
    {
        // Only the current page is generated, so at most 20 item objects exist at a time.
        return nowPageList.Count;
    }

    //データアクセス用のコールバック
    protected override void SetData(int num, GameObject obj)
    {
        // num is the index within nowPageList, and the second Set argument marks whether any unit
        // in the snapshot has this accessory equipped.
        AccessoryListV2 accessory = obj.GetComponent<AccessoryListV2>();
        accessory.Set(nowPageList[num], UnitAccessory(nowPageList[num]), 0);

        long selected = 0;
        if(AccessoryControllerV2.Instance.PrevItemAcceData != null)
        {
            selected = AccessoryControllerV2.Instance.PrevItemAcceData.id;
        }
        // The saved selection is highlighted again whenever its item is built, except in the first
        // artifact tutorial step.
        if (selected == nowPageList[num].id && (Singleton<GameDataManager>.Instance.userData.tutoArtifact != (int)TutorialController.TutorialTransStep.ARTIFACT_1))
        {
            accessory.SetClickIconActive(true);
            PrevItem = accessory;
        }
        else
        {
            accessory.SetClickIconActive(false);
        }

        // Items already picked for selling show their pick number; 0 is given to all others.
        UserAccessoryData comp = accessoryComp.Find(x => x.id == accessory.GetAccessoryData().id);
        if (comp != null)
        {
            //リストの番号を表示
            accessory.SetRemoveNum(accessoryComp.IndexOf(comp) + 1);
        }
        else
        {
            //リストの番号を表示
            accessory.SetRemoveNum(0);
        }

        //伝授チュートリアル専用処理
        if (Singleton<GameDataManager>.Instance.userData.tutoArtifact == (int)TutorialController.TutorialTransStep.ARTIFACT_1)
        {
            // In the tutorial only the selected accessory that matches the step's upgrade target
            // gets its icon enabled and the tutorial cursor; every other item is dimmed, and the
            // cursor is hidden if it was parented under this item object, since item objects are
            // rebuilt.
            if (AccessoryControllerV2.Instance.PrevItemAcceData.id == nowPageList[num].id)
            {
                if (CacheManager.AccessoryUpgradeMasterData[nowPageList[num].accessoryDM.id.ToString()][nowPageList[num].rank.ToString()].id == (int)TutorialController.ArtifactMasterId.UPGRADE_ONE)
                {
                    //チュートリアルIDをセット
                    if (AccessoryControllerV2.Instance.TutoAccessoryId == 0 || AccessoryControllerV2.Instance.TutoAccessoryId == nowPageList[num].id)
                    {
                        obj.GetComponent<LimitingDistanceClick>().Interactible = true;
                        accessory.SetEnableIcon(true);
                        AccessoryControllerV2.Instance.TutorialArtifactObj = obj;
                        AccessoryControllerV2.Instance.TutoAccessoryId = nowPageList[num].id;

                        if (AccessoryControllerV2.Instance.TutorialArtifactCursol != null)
                        {
                            AccessoryControllerV2.Instance.TutorialArtifactCursol.SetActive(true);
                            AccessoryControllerV2.Instance.TutorialArtifactCursol.GetComponent<Animator>().SetInteger("TutorialArrowFlag", (int)ArrowCreateType.NOT_EVOLUATION_ARTIFACT_LIST);
                        }
                    }
                    else
                    {
                        obj.GetComponent<LimitingDistanceClick>().Interactible = false;
                        accessory.SetEnableIcon(false);

                        if (AccessoryControllerV2.Instance.TutorialArtifactCursol != null && obj == AccessoryControllerV2.Instance.TutorialArtifactCursol.transform.parent.gameObject)
                        {
                            AccessoryControllerV2.Instance.TutorialArtifactCursol.SetActive(false);
                        }
                    }
                }
                else
                {
                    obj.GetComponent<LimitingDistanceClick>().Interactible = false;
                    accessory.SetEnableIcon(false);

                    if (AccessoryControllerV2.Instance.TutorialArtifactCursol != null && obj == AccessoryControllerV2.Instance.TutorialArtifactCursol.transform.parent.gameObject)
                    {
                        AccessoryControllerV2.Instance.TutorialArtifactCursol.SetActive(false);
                    }
                }
            }
            else
            {
                obj.GetComponent<LimitingDistanceClick>().Interactible = false;
                accessory.SetEnableIcon(false);

                if (AccessoryControllerV2.Instance.TutorialArtifactCursol != null && obj == AccessoryControllerV2.Instance.TutorialArtifactCursol.transform.parent.gameObject)
                {
                    AccessoryControllerV2.Instance.TutorialArtifactCursol.SetActive(false);
                }
            }
        }
        else if (Singleton<GameDataManager>.Instance.userData.tutoArtifact == (int)TutorialController.TutorialTransStep.ARTIFACT_2)
        {
            // The second tutorial step follows the same pattern with its own upgrade target, but
            // the target's click limiter is left off while its icon stays enabled.
            if (AccessoryControllerV2.Instance.PrevItemAcceData.id == nowPageList[num].id)
            {
                if (CacheManager.AccessoryUpgradeMasterData[nowPageList[num].accessoryDM.id.ToString()][nowPageList[num].rank.ToString()].id == (int)TutorialController.ArtifactMasterId.UPGRADE_TWO)
                {
                    //チュートリアルIDをセット
                    if (AccessoryControllerV2.Instance.TutoAccessoryId == 0 || AccessoryControllerV2.Instance.TutoAccessoryId == nowPageList[num].id)
                    {
                        obj.GetComponent<LimitingDistanceClick>().Interactible = false;
                        accessory.SetEnableIcon(true);
                        AccessoryControllerV2.Instance.TutorialArtifactObj = obj;
                        AccessoryControllerV2.Instance.TutoAccessoryId = nowPageList[num].id;

                        if (AccessoryControllerV2.Instance.TutorialArtifactCursol != null)
                        {
                            AccessoryControllerV2.Instance.TutorialArtifactCursol.SetActive(true);
                            AccessoryControllerV2.Instance.TutorialArtifactCursol.GetComponent<Animator>().SetInteger("TutorialArrowFlag", (int)ArrowCreateType.NOT_EVOLUATION_ARTIFACT_LIST);
                        }
                    }
                    else
                    {
                        obj.GetComponent<LimitingDistanceClick>().Interactible = false;
                        accessory.SetEnableIcon(false);

                        if (AccessoryControllerV2.Instance.TutorialArtifactCursol != null && obj == AccessoryControllerV2.Instance.TutorialArtifactCursol.transform.parent.gameObject)
                        {
                            AccessoryControllerV2.Instance.TutorialArtifactCursol.SetActive(false);
                        }
                    }
                }
                else
                {
                    obj.GetComponent<LimitingDistanceClick>().Interactible = false;
                    accessory.SetEnableIcon(false);

                    if (AccessoryControllerV2.Instance.TutorialArtifactCursol != null && obj == AccessoryControllerV2.Instance.TutorialArtifactCursol.transform.parent.gameObject)
                    {
                        AccessoryControllerV2.Instance.TutorialArtifactCursol.SetActive(false);
                    }
                }
            }
            else
            {
                obj.GetComponent<LimitingDistanceClick>().Interactible = false;
                accessory.SetEnableIcon(false);

                if (AccessoryControllerV2.Instance.TutorialArtifactCursol != null && obj == AccessoryControllerV2.Instance.TutorialArtifactCursol.transform.parent.gameObject)
                {
                    AccessoryControllerV2.Instance.TutorialArtifactCursol.SetActive(false);
                }
            }
        }
    }

    /// <summary>
    /// Gives each item a reference back to this controller when it is created.
    /// </summary>
    protected override void SetController(GameObject obj)
    {
        AccessoryListV2 accessory = obj.GetComponent<AccessoryListV2>();
        accessory.Controller = this;
    }

    /// <summary>
    /// アクセサリのボタン切り替え 
    /// 呼び出し元：ユニット詳細：ユニット強化
    /// </summary>
    void SetAccessoryModeButton()
    {
        //伝授用に登録
        AccessoryDetail.controller = this;

        // All-accessories view: the detail keeps Remove mode if it is already in it and otherwise
        // goes to List; the sell total is reset and the unequip button hidden.
        if (Unit_id == 0)
        {
            //装備していないアクセサリの時
            AccessoryDetail.SetListMode(AccessoryDetail.GetAccessoryMode() != AccessoryListMode.Remove ? AccessoryListMode.List : AccessoryListMode.Remove);
            //売却値段をリセット
            AccessoryDetail.InitExchangeValue();
            //装備解除ボタンを非表示
            RemoveButton.gameObject.SetActive(false);
            //売却mode切り替え
            DismantlingFlag = AccessoryDetail.GetAccessoryMode() == AccessoryListMode.Remove ? true : false;

            // sortList is null before the first build, so marks are only refreshed once a list
            // exists.
            if (sortList != null)
            {
                // In sell mode an item may not be picked when any unit has it equipped, when it is
                // marked as favorite, or when 10 items are already picked and it is not one of
                // them; outside sell mode nothing is blocked.
                sortList.ForEach(x =>
                    x.isNotRemove = DismantlingFlag ? (UnitAccessory(x) || x.favorite > 0 || IsSelectRemove(x.id)) : false
                );
            }
        }
        else
        {
            // The unequip button is shown only when the detail was not already in Change mode,
            // then the detail is put into Change mode.
            if (AccessoryDetail.GetAccessoryMode() != AccessoryListMode.Change)
            {
                //装備解除ボタン表示
                RemoveButton.gameObject.SetActive(true);
            }
            //装備しているアクセサリの時
            AccessoryDetail.SetListMode(AccessoryListMode.Change);

            //売却ボタン非表示
            if (ExChangeButton != null)
            {
                // Selling is not offered in a unit view.
                ExChangeButton.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Checks both slots of every unit in the unitAccessory snapshot, so it reflects the state from
    /// the last list build, not the server.
    /// </summary>
    public bool UnitAccessory(UserAccessoryData data)
    {
        long id = data.id;
        foreach (UserUnitData unit in unitAccessory)
        {
            if (id == unit.accessories_id)
            {
                return true;
            }
            if (id == unit.accessories_id_2)
            {
                return true;
            }
        }
        return false;
    }

    //クリックしたら違う色表示
    /// <summary>
    /// 対象のアクセサリを渡す
    /// </summary>
    /// <param name="target">対象</param>
    public void SetTargetAccessory(AccessoryListV2 target)
    {
        // For a unit view this is the id already in the target slot, passed to the detail as the
        // item being compared; otherwise it stays 0.
        long equip = 0;
        if (Unit_id != 0)
        {
            switch (AccessoryControllerV2.Instance.SlotType)
            {
                case ((int)AccessoryPosition.One):
                    equip = Singleton<GameDataManager>.Instance.userUnitData.Data[Unit_id].accessories_id;
                    break;
                case ((int)AccessoryPosition.Two):
                    equip = Singleton<GameDataManager>.Instance.userUnitData.Data[Unit_id].accessories_id_2;
                    break;
            }
        }

        //アクセサリ表示
        if (!DismantlingFlag)
        {
            // Outside sell mode a tap opens the detail with display mode 1.
            AccessoryDetail.Set(target.GetAccessoryData(),
                equip, 1, false);
        }

        // Only in the all-accessories view and in sell mode does a tap add the item to the sell
        // selection or remove it; items with ExChangeflag set are skipped.
        if (Unit_id == 0 && DismantlingFlag && !target.ExChangeflag)
        {
            //売却listに入れる
            UserAccessoryData comp = accessoryComp.Find(x => x.id == target.GetAccessoryData().id);
            if (comp == null)
            {
                //10個入ってたらアウト
                if (accessoryComp.Count < 10)
                {
                    // The badge shows the new count; the third pick, for example, shows 3.
                    accessoryComp.Add(target.GetAccessoryData());
                    //リストの番号を表示
                    target.SetRemoveNum(accessoryComp.Count);

                    // The break_soul value for this accessory and rank is added to the running
                    // total in the detail; removing the item below subtracts the same value.
                    int break_soul = CacheManager.AccessoryUpgradeMasterData[target.GetAccessoryData().accessory_id.ToString()][target.GetAccessoryData().rank.ToString()].break_soul;

                    AccessoryDetail.SetExchangeValue(break_soul);
                    ExchangeIcons.Set(accessoryComp);
                    ExchangeIcons.Observe();

                    // Reaching 10 picks refreshes every visible item so that all unpicked ones
                    // become blocked through IsSelectRemove.
                    if (accessoryComp.Count == 10)
                    {
                        foreach (GameObject obj in objectList)
                        {
                            AccessoryListV2 accessory = obj.GetComponent<AccessoryListV2>();
                            if (accessory == null) continue;
                            accessory.data.isNotRemove = DismantlingFlag ? (UnitAccessory(accessory.data) || accessory.data.favorite > 0 || IsSelectRemove(accessory.data.id)) : false;
                            accessory.UpdateView();
                        }
                    }
                }
            }
            else
            {
                // The count before removal is kept so the view can tell whether the selection was
                // full.
                int befor = accessoryComp.Count;
                int break_soul = CacheManager.AccessoryUpgradeMasterData[target.GetAccessoryData().accessory_id.ToString()][target.GetAccessoryData().rank.ToString()].break_soul;
                AccessoryDetail.SetExchangeValue(-break_soul);
                accessoryComp.Remove(comp);

                // Removing shifts the later picks up: with A, B, C picked, removing B makes C show
                // 2.
                SetRemoveNum();

                ExchangeIcons.Set(accessoryComp);
                ExchangeIcons.Observe();

                // The selection was full before this removal, so the other items are refreshed and
                // become pickable again.
                if (befor == 10)
                {
                    foreach (GameObject obj in objectList)
                    {
                        AccessoryListV2 accessory = obj.GetComponent<AccessoryListV2>();
                        if (accessory == null) continue;
                        accessory.data.isNotRemove = DismantlingFlag ? (UnitAccessory(accessory.data) || accessory.data.favorite > 0 || IsSelectRemove(accessory.data.id)) : false;
                        accessory.UpdateView();
                    }
                }
            }

            // The mode hint is shown only while nothing is picked.
            ExchangeModeInfo.SetActive((accessoryComp.Count <= 0));
        }
        // Only the previous item loses its highlight; tapping the same item again keeps it.
        if (PrevItem != null && PrevItem != target)
        {
            PrevItem.SetClickIconActive(false);
        }

        PrevItem = target;
        // Kept in the singleton so the selection survives rebuilds and sort changes.
        AccessoryControllerV2.Instance.PrevItemAcceData = PrevItem.GetAccessoryData();
    }

    /// <summary>
    /// 伝授のキャンセルあるいはOK
    /// </summary>
    /// <param name="isActive"></param>
    public void Cancel(bool isActive)
    {
        // The highlight is always cleared, but a unit view returns at once because selling is not
        // offered there.
        DisableClickIcon();
        if (Unit_id != 0) return;

        DismantlingFlag = isActive;
        // Leaving sell mode drops the sell selection, its numbers and icons, and, if the detail
        // was in Remove mode, the saved selection too.
        if (!isActive)
        {
            if (AccessoryDetail.GetAccessoryMode() == AccessoryListMode.Remove)
            {
                AccessoryControllerV2.Instance.PrevItemAcceData = null;
            }
            if (accessoryComp != null)
            {
                accessoryComp.Clear();

                SetRemoveNum();

                ExchangeIcons.Set(accessoryComp);
                ExchangeIcons.Observe();
            }

            // The toggle's sound is switched with the mode: CANCEL when leaving sell mode and
            // OK_SMALL when entering it.
            ExChangeButton.GetComponent<CriButtonSoundPlayer>().seName = SE_NAME.CANCEL; 
            AccessoryDetail.SetListMode(AccessoryListMode.List);
        }
        else
        {
            ExChangeButton.GetComponent<CriButtonSoundPlayer>().seName = SE_NAME.OK_SMALL; 
            AccessoryDetail.SetListMode(AccessoryListMode.Remove);
        }

        // Blocking marks are recomputed for the new mode and every visible item is redrawn, then
        // the detail and highlight are cleared.
        if (sortList != null)
        {
            sortList.ForEach(x =>
                x.isNotRemove = DismantlingFlag ? (UnitAccessory(x) || x.favorite > 0 || IsSelectRemove(x.id)) : false
            );
        }

        objectList.ForEach(x =>
            x.GetComponent<AccessoryListV2>().UpdateView()
        );
        InitSelectable();
    }

    public void ResetRemove()
    {
        AccessoryDetail.SetNull();
        if (accessoryComp != null)
        {
            accessoryComp.Clear();

            SetRemoveNum();

            ExchangeIcons.Set(accessoryComp);
            ExchangeIcons.Observe();
            AccessoryDetail.SetListMode(AccessoryListMode.Remove);
            if (PrevItem != null)
            {
                PrevItem.SetClickIconActive(false);
            }
            foreach (GameObject obj in objectList)
            {
                AccessoryListV2 accessory = obj.GetComponent<AccessoryListV2>();
                if (accessory == null) continue;
                accessory.data.isNotRemove = DismantlingFlag ? (UnitAccessory(accessory.data) || accessory.data.favorite > 0 || IsSelectRemove(accessory.data.id)) : false;
                accessory.UpdateView();
            }
        }
    }

    /// <summary>
    /// Renumbers every visible item from its position in accessoryComp, so the numbers stay in
    /// sequence after any change to the selection.
    /// </summary>
    private void SetRemoveNum()
    {
        foreach (GameObject obj in objectList)
        {
            var list = obj.GetComponent<AccessoryListV2>();

            UserAccessoryData comp = accessoryComp.Find(x => x.id == list.GetAccessoryData().id);
            if (comp != null)
            {
                //リストの番号を表示
                list.SetRemoveNum(accessoryComp.IndexOf(comp) + 1);
            }
            else
            {
                //リストの番号を表示
                list.SetRemoveNum(0);
            }
        }
    }

    /// <summary>
    /// セットを押したらアクセサリを装備する
    /// </summary>
    public void SetUserAccessory(long id)
    {
        // Only slots One and Two are handled; any other slot type does nothing.
        switch (AccessoryControllerV2.Instance.SlotType)
        {
            case ((int)AccessoryPosition.One):
                // An empty slot or an unequip request goes straight to the equip request, through
                // the "equipped elsewhere" warning if needed; a filled slot with a new accessory
                // opens the swap popup first.
                if (Singleton<GameDataManager>.Instance.userUnitData.Data[Unit_id].accessories_id == 0 || id == 0)
                {
                    //装備解除の表示を付けたら音変えたい
                    UserUnitData equipUnit = unitAccessory.Find(x => x.accessories_id == id || x.accessories_id_2 == id);
                    if (equipUnit != null && id != 0)
                    {
                        Singleton<CriSoundManager>.Instance.PlaySystemSE("TapSoundSE", CriSoundModel.buttonNameDic[SE_NAME.OK_SMALL]);
                    }
                    else
                    {
                        Singleton<CriSoundManager>.Instance.PlaySystemSE("TapSoundSE", CriSoundModel.buttonNameDic[SE_NAME.SET_ACCESSORY]);
                    }
                    //完全に外す処理の時はポップが出る
                    checkEquipPopup(id, equipUnit,
                        () => StartCoroutine(SetAccessoryCoroutine(id)));
                }
                else
                {
                    Singleton<CriSoundManager>.Instance.PlaySystemSE("TapSoundSE", CriSoundModel.buttonNameDic[SE_NAME.OK_SMALL]);
                    SetAccessoryChangePop(id);
                }
                break;
            case ((int)AccessoryPosition.Two):
                if (Singleton<GameDataManager>.Instance.userUnitData.Data[Unit_id].accessories_id_2 == 0 || id == 0)
                {
                    //装備解除の表示を付けたら音変えたい
                    UserUnitData equipUnit = unitAccessory.Find(x => x.accessories_id == id || x.accessories_id_2 == id);
                    if (equipUnit != null && id != 0)
                    {
                        Singleton<CriSoundManager>.Instance.PlaySystemSE("TapSoundSE", CriSoundModel.buttonNameDic[SE_NAME.OK_SMALL]);
                    }
                    else
                    {
                        Singleton<CriSoundManager>.Instance.PlaySystemSE("TapSoundSE", CriSoundModel.buttonNameDic[SE_NAME.SET_ACCESSORY]);
                    }
                    //完全に外す処理の時はポップが出る
                    checkEquipPopup(id, equipUnit,
                        () => StartCoroutine(SetAccessoryCoroutine(id)));
                }
                else
                {
                    Singleton<CriSoundManager>.Instance.PlaySystemSE("TapSoundSE", CriSoundModel.buttonNameDic[SE_NAME.OK_SMALL]);
                    SetAccessoryChangePop(id);
                }
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// 装備の警告ポップを出す
    /// </summary>
    /// <param name="acceUniqueId">セットするアーティファクトのユニークID</param>
    /// <param name="equipUnit">セット先のユニット。オブジェクトがnullなら処理は実行しない</param>
    /// <param name="okCallback">警告ポップのOK時に実行する処理</param>
    private void checkEquipPopup(long acceUniqueId, UserUnitData equipUnit, UnityAction okCallback)
    {
        //UserUnitData nullの時は装備解除なので、そのまま実行
        if (equipUnit != null && acceUniqueId != 0)
        {
            // The warning popup is shown only when the accessory is already on another unit and is
            // not an unequip; otherwise okCallback runs at once.
            GameObject popup = Instantiate(AccessoryControllerV2.Instance.AcceEquipAlertPopupPre);
            PopupObjects com = popup.GetComponent<PopupObjects>();

            //ポップのデータをセット
            popup.GetComponent<AccessoryEquipAlertController>().SetData(equipUnit);
            popup.transform.SetParent(SingletonMonoBehaviour<FooderController>.Instance.transform.parent);
            Singleton<GameUIManager>.Instance.InitRectTransform(popup, Vector3.one);

            //OKボタンを押したら
            com.positiveBtn.OnClickAsObservable().Where(_ => (Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)))
                .First().Repeat().Subscribe(
                _ =>
                {
                    // The back-button handler registered below is removed, and input plus the back
                    // button stay disabled until the close animation has finished and the popup is
                    // destroyed.
                    Singleton<BackButtonManager>.Instance.DeleteLastEvent();

                    Singleton<GameSceneManager>.Instance.SetEventSystemEneble(false);
                    Singleton<BackButtonManager>.Instance.SetEneble(false);
                    //ポップを閉じるアニメーション
                    com.closeAnim.WaitBooleanEndEvent("PopupFlag", false, () =>
                    {
                        Singleton<BackButtonManager>.Instance.SetEneble(true);
                        Singleton<GameSceneManager>.Instance.SetEventSystemEneble(true);
                        Destroy(popup);
                    }
                    );
                    com.positiveBtn.GetComponent<CriButtonSoundPlayer>().seName = SE_NAME.SET_ACCESSORY;
                    // The callback runs right away, while the popup is still closing.
                    okCallback();
                }
            );

            //バツボタンを押したら
            com.negativeBtn.OnClickAsObservable().Where(_ => (Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)))
                .First().Repeat().Subscribe(
                _ =>
                {
                    // Closing with the cross button runs the same close steps but never calls
                    // okCallback.
                    Singleton<BackButtonManager>.Instance.DeleteLastEvent();

                    Singleton<GameSceneManager>.Instance.SetEventSystemEneble(false);
                    Singleton<BackButtonManager>.Instance.SetEneble(false);
                    com.closeAnim.WaitBooleanEndEvent("PopupFlag", false, () =>
                    {
                        Singleton<BackButtonManager>.Instance.SetEneble(true);
                        Singleton<GameSceneManager>.Instance.SetEventSystemEneble(true);
                        Destroy(popup);
                    }
                    );
                }
            );

            //Androidの戻るボタン時の処理
            Singleton<BackButtonManager>.Instance.SetEvent(
                this,
                () =>
                {

                    // The back button closes the popup like the cross button and does not equip.
                    Singleton<BackButtonManager>.Instance.SetEneble(false);
                    Singleton<GameSceneManager>.Instance.SetEventSystemEneble(false);
                    com.closeAnim.WaitBooleanEndEvent("PopupFlag", false, () =>
                    {
                        Singleton<BackButtonManager>.Instance.SetEneble(true);
                        Singleton<GameSceneManager>.Instance.SetEventSystemEneble(true);
                        Destroy(popup);
                    }
                    );
                }
            );

            // In the second artifact tutorial step cancel is locked and the tutorial cursor is
            // moved onto the OK button, 100 units above its centre.
            if(Singleton<GameDataManager>.Instance.userData.tutoArtifact == (int)TutorialController.TutorialTransStep.ARTIFACT_2)
            {
                popup.GetComponent<PopupObjects>().negativeBtn.interactable = false;
                AccessoryControllerV2.Instance.DestroyTutorialCursol();
                AccessoryControllerV2.Instance.TutorialArtifactCursol = AccessoryControllerV2.Instance.InstanceTutorialCursol((int)AccessoryControllerV2.ArrowPositionIndex.ARTIFACT_EQUIPMENT);
                AccessoryControllerV2.Instance.TutorialArtifactCursol.transform.SetParent(popup.GetComponent<PopupObjects>().positiveBtn.transform);
                RectTransform rect = AccessoryControllerV2.Instance.TutorialArtifactCursol.GetComponent<RectTransform>();
                rect.localScale = Vector3.one;
                rect.localPosition = new Vector3(0, 100, 0);
            }
        }
        else
        {
            okCallback();
        }
        
    }
    //アクセサリをセットをするためのコルーチン
    IEnumerator SetAccessoryCoroutine(long accessory_id)
    {
        // The loading window opens before the request; the back-button data is saved before the
        // call and restored after it, and the coroutine waits frame by frame until the response is
        // done.
        Singleton<GameUIManager>.Instance.ctrlLoading.MakeSmallLoadingWindow(LoadingController.LoadType.Connect);

        string Url = Singleton<NetworkManager>.Instance.GetUrl(Singleton<GameDataManager>.Instance.GetServerProgramPath() + "api/unit/accessory/equip");
        Singleton<BackButtonManager>.Instance.SetCloneDate();
        using (NetworkManager.NetworkResponse response = Singleton<NetworkManager>.Instance.Download(Url, SetAccessoryID(accessory_id)))
        {
            while (!response.IsDone)
                yield return 0;

            yield return 0;//ページが切り替わって最終行が消えないように

            Singleton<BackButtonManager>.Instance.SetPrevData();

            // On a network error the coroutine stops without changing the view.
            if (response.Error != null)
                yield break;

            // In the unit detail view the unit entry in UnitDetailDataV2 is replaced with the one
            // in GameDataManager, so the detail screen reads the unit's current slots.
            if (ExChangeButton != null && AccessoryControllerV2.Instance.isDetail)
            {
                Singleton<UnitDetailDataV2>.Instance.Data = Singleton<GameDataManager>.Instance.userUnitData.Data[Singleton<UnitDetailDataV2>.Instance.Data.id];
            }

            // In the second artifact tutorial step the tutorial progress is saved first, and the
            // detail refresh, the list refresh, the callback and the next tutorial action all run
            // in the save callback.
            if (Singleton<GameDataManager>.Instance.userData.tutoArtifact == (int)TutorialController.TutorialTransStep.ARTIFACT_2)
            {
                //演出再生
                Singleton<TutorialManager>.Instance.SetNum((int)TutorialManager.ErrorProductionType.ARTIFACT_TUTORIAL_2);

                //一時的に演出中のソート処理を制限
                Singleton<BackButtonManager>.Instance.SetEneble(false);

                Singleton<GameDataManager>.Instance.userData.SaveEachTutorial(TutorialController.EachTutorialType.ARTIFACT,
                    4,
                    () =>
                    {
                        AccessoryDetail.Set(AccessoryControllerV2.Instance.PrevItemAcceData, Singleton<GameDataManager>.Instance.userUnitData.Data[Unit_id].accessories_id, 0, false);
                        ViewUpdate(nowPage);

                        AccessoryDetail.SetTuotorialAfterButton();

                        Singleton<GameUIManager>.Instance.ctrlLoading.DestroyLoadingWindow();

                        //カーソルを消す
                        Singleton<UnitMainV2Instance>.Instance.DestroyTutorialCursol();

                        //コールバックを
                        if (Action != null)
                        {
                            Action(accessory_id);
                        }

                        //プレイ処理あとに行う処理を これで演出が終わったあとにソートができるようになる
                        Singleton<AdventureController>.Instance.ctrlData.isTutoWait = false;
                        Singleton<AdventureController>.Instance.ctrlData.PlayAction = EndArtifactTutorial;
                    }
                );
            }
            else
            {
                // Normal path: close loading, run the callback, then show the current slot's
                // accessory as the equipped one and refresh the current page.
                Singleton<GameUIManager>.Instance.ctrlLoading.DestroyLoadingWindow();
                //コールバックを
                if (Action != null)
                {
                    Action(accessory_id);
                }

                //アクセサリを装備した後の選択状況の変更
                long id;
                // After equipping, the detail compares against whatever is now in the unit's slot;
                // the all-accessories view uses 0.
                if (Unit_id != 0)
                {
                    switch (AccessoryControllerV2.Instance.SlotType)
                    {
                        case ((int)AccessoryPosition.One):
                            id = Singleton<GameDataManager>.Instance.userUnitData.Data[Unit_id].accessories_id;
                            break;
                        case ((int)AccessoryPosition.Two):
                            id = Singleton<GameDataManager>.Instance.userUnitData.Data[Unit_id].accessories_id_2;
                            break;
                        default:
                            id = 0;
                            break;
                    }
                }
                else
                {
                    id = 0;
                }

                AccessoryDetail.Set(AccessoryControllerV2.Instance.PrevItemAcceData, id, 0, false);
                //ソートはとくにしない
                ViewUpdate(nowPage);
            }
        }

    }

    void SetAccessoryChangePop(long id)
    {
        // Opens the swap popup for an occupied slot; OK closes it and then goes on to the
        // "equipped elsewhere" warning and the equip request, while cancel and the back button
        // only close it.
        m_ChangePop = (GameObject)Instantiate(AccessoryControllerV2.Instance.AcceEquipPopV2Pre, Vector3.zero, Quaternion.identity);
        var com = m_ChangePop.GetComponent<PopupObjects>();

        // The back-button handler closes the popup after its animation and clears m_ChangePop so
        // OnDestroy does not destroy it twice.
        Singleton<BackButtonManager>.Instance.SetEvent(this, delegate
        {
            Singleton<BackButtonManager>.Instance.SetEneble(false);
            OnEventWaitAnimator anim = com.closeAnim;
            anim.WaitBooleanEndEvent("PopupFlag", false, () =>
            {
                Singleton<BackButtonManager>.Instance.SetEneble(true);
                if (m_ChangePop != null)
                {
                    Destroy(m_ChangePop);
                    m_ChangePop = null;
                }
            }
           );
        });

        //アイコンを外した画面というポップ
        m_ChangePop.GetComponent<AccessoryEquipPopV2>().Set(Unit_id, id, AccessoryControllerV2.Instance.SlotType);

        // The button labels are set in code.
        com.positiveText.text = "OK";
        com.negativeText.text = "キャンセル";
        // First() without Repeat means each popup reacts to a single OK click.
        com.positiveBtn.OnClickAsObservable().Where(_ => (Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)))
            .First().Subscribe(_ =>
            {
                Singleton<BackButtonManager>.Instance.SetEneble(false);
                UserUnitData equipUnit = unitAccessory.Find(x => x.accessories_id == id || x.accessories_id_2 == id);

                //装備解除の表示を付けたら音変えたい
                if (equipUnit != null && id != 0)
                {
                    // The OK sound depends on whether the accessory is taken from another unit
                    // (OK_SMALL) or comes in free (SET_ACCESSORY).
                    m_ChangePop.GetComponent<PopupObjects>().positiveBtn.GetComponent<CriButtonSoundPlayer>().seName = SE_NAME.OK_SMALL; 
                }
                else
                {
                    m_ChangePop.GetComponent<PopupObjects>().positiveBtn.GetComponent<CriButtonSoundPlayer>().seName = SE_NAME.SET_ACCESSORY; 
                }

                com.closeAnim.WaitBooleanEndEvent("PopupFlag", false, () => {
                    Singleton<BackButtonManager>.Instance.SetEneble(true);
                    // The back-button event registered when the popup opened is removed only after
                    // the animation, then the popup is destroyed before the next step.
                    Singleton<BackButtonManager>.Instance.DeleteLastEvent();
                    if (m_ChangePop != null)
                    {
                        Destroy(m_ChangePop);
                        m_ChangePop = null;
                    }
                    checkEquipPopup(id, equipUnit,
                        () => StartCoroutine(SetAccessoryCoroutine(id)));
                }
                );
            }
            );

        com.negativeBtn.OnClickAsObservable().Where(_ => (Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)))
            .First().Subscribe(_ =>
            {
                Singleton<BackButtonManager>.Instance.SetEneble(false);
                com.closeAnim.WaitBooleanEndEvent("PopupFlag", false
                            , () =>
                            {
                                Singleton<BackButtonManager>.Instance.SetEneble(true);
                                Singleton<BackButtonManager>.Instance.DeleteLastEvent();
                                if (m_ChangePop != null)
                                {
                                    Destroy(m_ChangePop);
                                    m_ChangePop = null;
                                }
                            }
                        );
            }
            );

        m_ChangePop.transform.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
        Singleton<GameUIManager>.Instance.InitRectTransform(m_ChangePop, Vector3.one);

        // In the second artifact tutorial step cancel is locked and the cursor points at OK.
        if (Singleton<GameDataManager>.Instance.userData.tutoArtifact == (int)TutorialController.TutorialTransStep.ARTIFACT_2)
        {
            com.negativeBtn.interactable = false;
            AccessoryControllerV2.Instance.DestroyTutorialCursol();
            AccessoryControllerV2.Instance.TutorialArtifactCursol = AccessoryControllerV2.Instance.InstanceTutorialCursol((int)AccessoryControllerV2.ArrowPositionIndex.ARTIFACT_EQUIPMENT);
            AccessoryControllerV2.Instance.TutorialArtifactCursol.transform.SetParent(com.positiveBtn.transform);
            RectTransform rect = AccessoryControllerV2.Instance.TutorialArtifactCursol.GetComponent<RectTransform>();
            rect.localScale = Vector3.one;
            rect.localPosition = new Vector3(0, 100, 0);
        }

    }

    /// <summary>
    /// Form fields for the equip request; for example Unit_id 123, id 0 and SlotType 1 send
    /// user_unit_id "123", uaid "0" and slot "1".
    /// </summary>
    Dictionary<string, string> SetAccessoryID(long id)
    {
        return new Dictionary<string, string>()
        {
            { "user_unit_id", Unit_id.ToString()},
            { "uaid", id.ToString()},
            { "slot", AccessoryControllerV2.Instance.SlotType.ToString()}
        };
    }

    //伝授の決定ボタンを押したとき
    public void RemoveAccessory()
    {
        // Opens the sell confirmation listing the picked accessories and the total; OK starts the
        // sell request, and cancel or the back button just closes it.
        FooderController f_controller = SingletonMonoBehaviour<FooderController>.Instance;

        GameObject textObj = null;
        Singleton<BackButtonManager>.Instance.SetEvent(this, delegate
        {
            Destroy(textObj);
        });

        textObj = (GameObject)Instantiate(AccessoryControllerV2.Instance.AcceExchangePopV2Pre, Vector3.zero, Quaternion.identity);
        // The total is passed as the text currently shown in the detail, not recomputed.
        textObj.GetComponent<AccessoryExchngePopV2>().SetExchangePop(accessoryComp, AccessoryDetail.ExchangeValue.text, () =>
        {
            StartCoroutine(RemoveAccessoryCoroutine());
            Singleton<BackButtonManager>.Instance.DeleteLastEvent();
            Destroy(textObj);
        },
                () =>
                {
                    Singleton<BackButtonManager>.Instance.DeleteLastEvent();
                    Destroy(textObj);
                });

        // Placed under the root of the footer's hierarchy, stretched to its parent by the zero
        // size, and moved last so it draws above its siblings.
        textObj.transform.SetParent(f_controller.transform.root);
        textObj.transform.localPosition = Vector3.zero;
        textObj.transform.localScale = Vector3.one;
        textObj.GetComponent<RectTransform>().sizeDelta = Vector2.zero;
        textObj.transform.SetAsLastSibling();
    }

    IEnumerator RemoveAccessoryCoroutine()
    {
        // Posts the sale, then clears the detail and the selection, rebuilds the list on page 1
        // and shows a completion popup.
        Singleton<GameUIManager>.Instance.ctrlLoading.MakeSmallLoadingWindow(LoadingController.LoadType.Connect);

        string Url = Singleton<NetworkManager>.Instance.GetUrl(Singleton<GameDataManager>.Instance.GetServerProgramPath() + "api/accessory/sell");
        using (NetworkManager.NetworkResponse response = Singleton<NetworkManager>.Instance.Download(Url, SetAccessoryRemove()))
        {
            while (!response.IsDone)
                yield return 0;

            AccessoryDetail.SetNull();

            // The count and total are read before the selection is cleared, so the message reports
            // what was sold.
            int accessoryNum = accessoryComp.Count;
            string accessoryText = "アーティファクトを" + accessoryNum.ToString() + "個売却し、\nソウルクリスタルを" + AccessoryDetail.ExchangeValue.text + "個\n獲得しました。";

            if (accessoryComp != null)
            {
                accessoryComp.Clear();

                SetRemoveNum();

                ExchangeIcons.Set(accessoryComp);
                ExchangeIcons.Observe();
            }

            //スクロール位置の保存
            AccessoryControllerV2.Instance.ScrollPosition = GetContentPosition();

            // UpdateAccessory is called with no argument, so the list comes back on page 1.
            UpdateAccessory();

            // The completion popup closes after its animation whether OK or the back button is
            // used.
            GameObject obj = (GameObject)Instantiate(PopupSmall);
            obj.transform.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
            Singleton<GameUIManager>.Instance.InitRectTransform(obj, Vector3.one);

            PopupObjects pop = obj.GetComponent<PopupObjects>();
            Animator anima = obj.GetComponentInChildren<Animator>();

            pop.Set(PopupModel.Full("売却完了", accessoryText, "OK", String.Empty,
                () =>
                {
                    Singleton<BackButtonManager>.Instance.SetEneble(false);
                    Singleton<GameUIManager>.Instance.ctrlPopup.DeletePopupAfterAnim(anima, () =>
                    {
                        Singleton<BackButtonManager>.Instance.SetEneble(true);
                        Singleton<BackButtonManager>.Instance.DeleteLastEvent();
                        Destroy(obj);
                    });
                }, null));

            Singleton<BackButtonManager>.Instance.SetEvent(this, delegate
            {
                Singleton<BackButtonManager>.Instance.SetEneble(false);
                Singleton<GameUIManager>.Instance.ctrlPopup.DeletePopupAfterAnim(anima, () =>
                {
                    Singleton<BackButtonManager>.Instance.SetEneble(true);
                    Destroy(obj);
                });
            });

            // The sell sound plays once the result popup is up.
            Singleton<CriSoundManager>.Instance.PlaySystemSE("TapSoundSE", 
              CriSoundModel.buttonNameDic[SE_NAME.BREAK_ACCESSORY]);
        }
        // The loading window is closed after the using block has disposed of the response.
        Singleton<GameUIManager>.Instance.ctrlLoading.DestroyLoadingWindow();
    }

    /// <summary>
    /// One indexed field per picked accessory in pick order; two picks give uaids[0] and uaids[1].
    /// </summary>
    Dictionary<string, string> SetAccessoryRemove()
    {
        Dictionary<string, string> sample = new Dictionary<string, string>();
        int cnt = 0;
        foreach (UserAccessoryData comp in accessoryComp)
        {
            sample.Add("uaids[" + cnt.ToString() + "]", comp.id.ToString());
            cnt++;
        }
        return sample;
    }

    /// <summary>
    /// 外部から呼び出し
    /// </summary>
    public void AccessoryUpdata()
    {
        // Kept as a public entry point that does a full rebuild on page 1.
        UpdateAccessory();
    }

    //ソートポップ
    private void initSortPopup()
    {
        // Each call makes a new popup, parented to the canvas and fitted to it.
        m_SortPopup = Instantiate(AccessoryControllerV2.Instance.AcceListSortPopV2Pre);
        m_SortPopup.transform.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
        Singleton<GameUIManager>.Instance.InitRectTransform(m_SortPopup, Vector3.one);
    }

    /// <summary>
    /// 更新したソート状態にしたリストを取得(全ユニットを対象)
    /// </summary>
    /// <returns></returns>
    private List<AccessorySortV2.Result> getUpdateSortList()
    {
        //アクセサリを装備しているユニット一覧
        unitAccessory = new List<UserUnitData>(Singleton<GameDataManager>.Instance.userUnitData.Data.Values);
        // Only units with a filled slot are kept, which is what UnitAccessory relies on.
        unitAccessory = unitAccessory.FindAll(x => x.accessories_id > 0 || x.accessories_id_2 > 0);

        //デフォルトの表示順で並べる
        DataList = new List<UserAccessoryData>(Singleton<GameDataManager>.Instance.userAccessoryData.Data.Values);
        // Each accessory is wrapped in a sort result and sorted with the saved default type and
        // both the job and category filters.
        List<AccessorySortV2.Result> data = DataList.ConvertAll(x => new AccessorySortV2.Result(x));

        return AccessorySortV2.Sort(
            AccessorySortV2.LoadSortDefaultType(),
            JobSortDic,
            categorySortDic,
            ref data
        );
    }

    private List<AccessorySortV2.Result> getUpdateSortListFromUnitDetail()
    {
        // Same snapshot as the all-accessories view, so UnitAccessory works the same in both
        // views.
        unitAccessory = new List<UserUnitData>(Singleton<GameDataManager>.Instance.userUnitData.Data.Values);
        unitAccessory = unitAccessory.FindAll(x => x.accessories_id > 0 || x.accessories_id_2 > 0);
        DataList = new List<UserAccessoryData>(Singleton<GameDataManager>.Instance.userAccessoryData.Data.Values);

        List<AccessorySortV2.Result> data = DataList.ConvertAll(x => new AccessorySortV2.Result(x));

        // Only accessories whose category equals the open slot type are kept, and the sort applies
        // the job filter but not the category filter.
        List<AccessorySortV2.Result> list = data.FindAll(a => a.accessoryDM.category == AccessoryControllerV2.Instance.SlotType );
        return AccessorySortV2.SortFromUnitDetail(
                AccessorySortV2.LoadSortDefaultType(),
                JobSortDic,
                ref list);
    }

    /// <summary>
    /// ソート順を更新し、View情報を更新する
    /// </summary>
    private void SortUpdate(List<AccessorySortV2.Result> sortResult, int page = 1)
    {
        // Pages and redraws a finished result; page defaults to 1, and unlike UpdateAccessory it
        // does not look at tutorial steps when enabling the page buttons.
        nowPage = page;
        // Same rounding as UpdateAccessory: 21 items give 2 pages and 0 items give 1 after the
        // check below.
        maxPage = sortResult.Count / pageMaxNum + ((sortResult.Count % pageMaxNum == 0) ? 0 : 1);

        if (maxPage <= 0)
        {
            maxPage = 1;
        }

        NowPageText.text = nowPage.ToString();
        MaxPageText.text = maxPage.ToString();

        PrevButton.interactable = nowPage > 1;
        if (!PrevButton.interactable)
        {
            PrevButton.GetComponent<Animator>().Play("Disabled");
        }
        NextButton.interactable = nowPage < maxPage;
        if (!NextButton.interactable)
        {
            NextButton.GetComponent<Animator>().Play("Disabled");
        }

        pageList.Clear();
        // A new empty list, so the page count reported to the scroll list is 0 when there are no
        // results.
        nowPageList = new List<AccessorySortV2.Result>();
        if (sortResult.Count > 0)
        {
            for (int cnt = 0; cnt < maxPage; cnt++)
            {
                pageList.Add(sortResult.GetRange(cnt * pageMaxNum, (cnt * pageMaxNum + pageMaxNum) >= sortResult.Count ?
                    (sortResult.Count - cnt * pageMaxNum) : pageMaxNum));
            }
            // pageList is only rebuilt when results exist; with an empty result nowPageList stays
            // empty.
            nowPageList = pageList[nowPage - 1];
        }

        // With nothing picked for selling the mode buttons are synced; otherwise, in sell mode,
        // the blocking marks are recomputed on the new result.
        if (accessoryComp.Count == 0)
        {
            SetAccessoryModeButton();
        }
        else if (DismantlingFlag)
        {
            if (sortResult != null)
            {
                sortResult.ForEach(x =>
                    x.isNotRemove = DismantlingFlag ? (UnitAccessory(x) || x.favorite > 0 || IsSelectRemove(x.id)) : false
                );
            }
        }

        DestroyAccessoryList();

        //スクロール位置を戻す
        if (AccessoryControllerV2.Instance.SecondOpen)
        {
            // Content height is rows times row height plus offset: for 20 items with 4 per row
            // that is 5 rows; if the content is shorter than the panel, the panel size is used
            // instead.
            RectTransform tr = Scroll.content;
            var size = Vector2.zero;
            size = new Vector2(PanelSize.sizeDelta.x,
                ((GetDataCount() - 1) / MaxLineNum + 1) * ImageSize.y + Offset.y);
            if (tr.sizeDelta.y < PanelSize.sizeDelta.y)
            {
                size = new Vector2(PanelSize.sizeDelta.x, PanelSize.sizeDelta.y);
            }
            ContentPosition = new Vector3(0, -size.y / 2 + PanelSize.sizeDelta.y / 2, 0f);
        }

        //リストを更新
        StopCoroutine("InstanceImageAccesory");
        StartCoroutine("InstanceImageAccesory");

        // DataList now holds the sorted results themselves, in display order.
        DataList = sortResult.ConvertAll<UserAccessoryData>(x => x);
        SetRemoveNum();

        //文字を更新
        if (AcceHaveText != null)
        {
            AcceHaveText.text = sortResult.Count.ToString();
        }

        //現在のソート情報を書き込む
        if (CurrentSortText != null)
        {
            CurrentSortText.text = AccessorySortV2.GetSortName(AccessorySort.LoadSortDefaultType());
        }

        // Without a selection and outside sell mode the detail panel is cleared.
        if (AccessoryControllerV2.Instance.PrevItemAcceData == null && !DismantlingFlag)
        {
            AccessoryDetail.SetNull();
        }
    }

    private void ResetScrollBar()
    {
        // Stops any inertia first so the reset below is not carried on by the old scroll movement.
        Scroll.StopMovement();
        StartCoroutine(UpdateBar());
    }

    /// <summary>
    /// スクロール位置をリセットする
    /// </summary>
    public void ResetScroll()
    {
        // Public wrapper around ResetScrollBar.
        ResetScrollBar();
    }

    private IEnumerator UpdateBar()
    {
        // Waits one frame so the position is set after this frame's changes to the list; a
        // vertical normalized position of 1 is the top.
        yield return 0;
        Scroll.normalizedPosition = new Vector2(Scroll.normalizedPosition.x, 1f);
    }

    /// <summary>
    /// Returns the 1-based page and the 0-based row within that page; for example index 9 on the
    /// second page with 4 items per row gives {2, 2}, and null when the id is on no page.
    /// </summary>
    int[] FindPage(long id)
    {
        for (int p = 0; p < pageList.Count; p++)
        {
            var list = pageList[p];
            int lineNum = list.FindIndex(x => x.id == id);
            if (lineNum >= 0)
            {
                return new int[] { p + 1, lineNum / MaxLineNum };
            }
        }

        return null;
    }
    /// <summary>
    /// Stores the current page so SetAccessory can reopen on it when a selection exists.
    /// </summary>
    public void SavePage()
    {
        AccessoryControllerV2.Instance.PrevAcceListPage = nowPage;
    }

    private void FocusUpgradeAcce()
    {
        // Needs a saved selection; if its id is on no page the view is left as it is.
        var page = FindPage(AccessoryControllerV2.Instance.PrevItemAcceData.id);
        if (page == null) return;

        nowPage = page[0];
        nowPageList = pageList[nowPage - 1];

        RectTransform tr = Scroll.content;
        var size = Vector2.zero;
        size = new Vector2(PanelSize.sizeDelta.x,
            ((GetDataCount() - 1) / MaxLineNum + 1) * ImageSize.y + Offset.y);
        if (tr.sizeDelta.y < PanelSize.sizeDelta.y)
        {
            size = new Vector2(PanelSize.sizeDelta.x, PanelSize.sizeDelta.y);
        }

        // The row is capped at 7 before being turned into an offset: row 3 with rows 200 high and
        // content 1000 high adds 600 - 1000 = -400 to the position.
        float lineNum = (page[1] > 7 ? 7 : page[1]) * ImageSize.y - size.y;
        ContentPosition = new Vector3(0, -size.y / 2 + PanelSize.sizeDelta.y / 2 + lineNum, 0f);
    }

    private void Update()
    {
        // The inherited ImageUpdate runs every frame.
        ImageUpdate();
    }

    /// <summary>
    /// チュートリアル用
    /// </summary>
    void EndArtifactTutorial()
    {
        // Set as the post-play action when the equip tutorial finishes; it creates the tutorial
        // guide and starts its ARTIFACT_END guide.
        Singleton<UnitMainV2Object>.Instance.TutorialGuide = Singleton<UnitMainV2Instance>.Instance.InstanceTutorialUnit();
        Singleton<UnitMainV2Object>.Instance.TutorialGuide.GetComponent<TutorialGuideController>().Init(TutorialGuideController.GuideType.ARTIFACT_END, null);
    }

    //選択リストが10件かつ現在選択中のアーティファクトIDがリストに含まれているか
    private bool IsSelectRemove(long user_acce_id)
    {
        // True only when 10 items are already picked and this id is not among them; with fewer
        // than 10 picks nothing is blocked by this rule.
        if (accessoryComp.Count == 10 && accessoryComp.Find(a => a.id == user_acce_id) == null)
        {
            return true;
        }

        return false;
    }
}
