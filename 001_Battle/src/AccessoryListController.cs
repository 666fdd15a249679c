/*
 * Drives a scrollable grid of the player's owned accessories in two modes: with Unit_id 0 it
 * browses them and lets the player pick up to ten to sell, and with a nonzero Unit_id it equips or
 * removes an accessory in slot SlotType of that unit. SetAccessory rebuilds the view: it resizes a
 * pool of cell objects to the owned count and lays them out in rows of MaxLineNum. It then sorts
 * the data with the saved sort type and the job dictionary, pushes each sorted entry into the cell
 * at the same index, and restores the highlighted cell. Cell clicks arrive through
 * SetTargetAccessory, which updates the detail panel, the sell selection and the highlight kept in
 * PrevItem and m_select. Equip and sell requests run as coroutines that post form fields to the
 * server, wait until the request is done and then call SetAccessory again, so the view is rebuilt
 * after every change.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// アクセサリー一覧のコントローラー
/// </summary>
public class AccessoryListController : MonoBehaviourCustom
{

    #region public

    /// <summary>
    /// アクセサリー座標
    /// </summary>
    public Vector2 AccessoryPosition;

    /// <summary>
    /// スクロールオフセット
    /// </summary>
    public Vector2 Offset;

    /// <summary>
    /// 横の最大数
    /// </summary>
    public int MaxLineNum;

    /// <summary>
    /// アクセサリープレハブ
    /// </summary>
    public GameObject AccessoryPrefab;

    /// <summary>
    /// アクセサリースクロールビュー
    /// </summary>
    public ScrollRect AccessoryScroll;

    /// <summary>
    /// アクセサリー詳細
    /// </summary>
    public AccessoryDetailController AccessoryDetail;

    /// <summary>
    /// 変更ポップアップ
    /// </summary>
    public GameObject ChangePop;
    /// <summary>
    /// Live instance of ChangePop while the equip-change confirmation is open; it is set to null
    /// when that popup's buttons close it, and OnDestroy destroys it if it is still present.
    /// </summary>
    private GameObject m_ChangePop;

    /// <summary>
    /// ソートボタン
    /// </summary>
    public Button SortButton;

    /// <summary>
    /// ソートポップアップ
    /// </summary>
    public GameObject SortPop;
    /// <summary>
    /// Sort popup instance, created on the first sort button press and reused for later presses;
    /// destroyed in OnDestroy.
    /// </summary>
    private GameObject m_SortPopup;

    /// <summary>
    /// 装備はずすボタン
    /// </summary>
    public Button RemoveButton;

    /// <summary>
    /// 破棄選択切り替えボタン
    /// </summary>
    public Toggle ExChangeButton;

    /// <summary>
    /// 破棄開始ポップアッププレハブ
    /// </summary>
    public GameObject ExchangePrefab;

    /// <summary>
    /// ソートリスト
    /// </summary>
    List<AccessorySort.Result> sortList;

    /// <summary>
    /// ソートの情報
    /// </summary>
    Dictionary<AccessoryJob, bool> JobSortDic;

    /// <summary>
    /// 選択されたアクセサリーデータ
    /// </summary>
    UserAccessoryData m_select;

    /// <summary>
    /// 前回選択したアクセサリー
    /// </summary>
    AccessoryList PrevItem = null;
    #endregion

    #region private

    /// <summary>
    /// アクセサリー情報
    /// </summary>
    List<UserAccessoryData> DataList = new List<UserAccessoryData>();

    /// <summary>
    /// Viewのアクセサリーリスト
    /// </summary>
    List<GameObject> accessoryList = new List<GameObject>();

    /// <summary>
    /// 選択したアクセサリー
    /// </summary>
    List<AccessoryList> accessoryComp = new List<AccessoryList>();

    /// <summary>
    /// アクセサリー使用中ユーザー情報
    /// </summary>
    List<UserUnitData> unitAccessory = new List<UserUnitData>();

    /// <summary>
    /// アクセサリーを装備させたいキャラクターID
    /// </summary>
    public long Unit_id;

    /// <summary>
    /// 破棄有効フラグ
    /// </summary>
    bool DismantlingFlag;

    /// <summary>
    /// アクセサリーリストモード
    /// </summary>
    public enum AccessoryListMode
    {
        /// <summary>
        /// Set on the detail panel when Unit_id is 0 and the sell toggle is off.
        /// </summary>
        List,
        /// <summary>
        /// Set while the sell toggle is on in list mode.
        /// </summary>
        Remove,
        /// <summary>
        /// Set whenever a nonzero Unit_id is given, i.e. when equipping for a unit.
        /// </summary>
        Change,
    }

    /// <summary>
    /// 装備スロットの種類
    /// </summary>
    public int SlotType = 1;

    #endregion

    /// <summary>
    /// 閉じるボタンを押した時
    /// </summary>
    public UnityAction CloseAction;

    /// <summary>
    /// アクセサリー選択モードの時
    /// </summary>
    private UnityAction<long> Action;

    /// <summary>
    /// 交換アイコン処理
    /// </summary>
    public AccessoryExchangeList ExchangeIcons;

    /// <summary>
    /// 排出モードの詳細ビューオブジェクト
    /// </summary>
    public GameObject ExchangeModeDetail;

    /// <summary>
    /// 排出モードの案内オブジェクト
    /// </summary>
    public GameObject ExchangeModeInfo;

    /// <summary>
    /// TMP：アクセサリー効果テキスト
    /// </summary>
    public Text AcceHaveText;

    /// <summary>
    /// TMP：現在の絞り込みテキスト
    /// </summary>
    public Text CurrentSortText;

    private void Awake()
    {
        // Runs first so the sort request built below always has a job dictionary to pass.
        InitJobSortDic();

        RemoveButton.OnClickAsObservable().Subscribe(_ => {
            // Id 0 means unequip: SetUserAccessory treats it as removing whatever sits in slot
            // SlotType.
            SetUserAccessory(0);
        });
        // UniRx's toggle observable emits the current isOn on subscription as well as on each
        // change, so Cancel also runs once here during Awake. Any later isOn assignment that
        // changes the value, as in SetAccessoryModeButton, also goes through Cancel.
        ExChangeButton.OnValueChangedAsObservable().Subscribe(a => {
            Cancel(a);
        });

        SortButton.OnClickAsObservable().Subscribe(_ =>
        {
            if (m_SortPopup == null) initSortPopup();
            var comp = m_SortPopup.GetComponent<AccessorySortPop>();
            // DataList is refreshed from the full owned set, so the popup works on current data
            // rather than the previously sorted list.
            DataList = new List<UserAccessoryData>(Singleton<GameDataManager>.Instance.userAccessoryData.Data.Values);
            var request = new AccessorySortPop.Request(DataList, JobSortDic, response =>
            {
                // The highlighted cell is about to receive new data from SortUpdate, so its
                // accessory is saved into m_select first and can be found again after reordering.
                if (PrevItem != null)
                {
                    m_select = PrevItem.GetAccessoryData();
                }

                // Entries are marked not removable only while sell mode is on, when they are worn
                // by a unit or have favorite > 0. This reads unitAccessory as last filled by
                // getUpdateSortList.
                response.result.ForEach(x => x.isNotRemove = DismantlingFlag ? UnitAccessory(x) || x.favorite > 0 : false);
                sortList = response.result;

                SortUpdate(response.result);

                if (m_select != null)
                {
                    // Relights the cell that now shows m_select, wherever the sort moved it.
                    EnableCacheSelectedIcon();
                }
            });

            // The popup keeps the request and calls the response lambda above when the player
            // confirms a sort.
            comp.Set(request);

            m_SortPopup.SetActive(true);
        });
    }

    void OnDestroy()
    {
        // Both popups are parented to other objects, not to this one, so they are destroyed
        // explicitly here.
        if (m_SortPopup != null) Destroy(m_SortPopup);
        if (m_ChangePop != null) Destroy(m_ChangePop);
    }

    /// <summary>
    /// Clears the detail panel, the highlighted cell and the cached selection together, leaving
    /// nothing selected.
    /// </summary>
    public void InitSelectable()
    {
        AccessoryDetail.SetNull();
        DisableClickIcon();
        m_select = null;
    }

    public void InitJobSortDic()
    {
        // Runs only once; later calls keep the existing dictionary and whatever values it holds.
        if (JobSortDic != null) return;

        JobSortDic = new Dictionary<AccessoryJob, bool>();
        // Every AccessoryJob value starts as true.
        foreach (var name in System.Enum.GetNames(typeof(AccessoryJob)))
        {
            JobSortDic.Add((AccessoryJob)System.Enum.Parse(typeof(AccessoryJob), name), true);
        }
    }

    /// <summary>
    /// アクセサリーリストの初期化
    /// </summary>
    /// <param name="Unit_id">ユーザーユニットID</param>
    /// <param name="action">決定ボタンを押した時の処理</param>
    public void SetAccessory(long Unit_id = 0, UnityEngine.Events.UnityAction<long> action = null)
    {
        // Action is kept for the equip coroutine, which calls it with the id it sent. Unit_id 0
        // selects list/sell mode and any other value selects equip mode for that unit.
        Action = action;
        this.Unit_id = Unit_id;
        // Enabled on every call; it is disabled again below only when the unit's chosen slot is
        // empty.
        RemoveButton.interactable = true;

        SetAccessoryModeButton();

        // Also refreshes unitAccessory and DataList, which UnitAccessory and SortUpdate rely on.
        sortList = getUpdateSortList();

        var content = AccessoryScroll.content;
        //リストの数と情報の数が異なれば、再生成
        if (accessoryList.Count != Singleton<GameDataManager>.Instance.userAccessoryData.Data.Count)
        {
            InstantiateAccessory(Singleton<GameDataManager>.Instance.userAccessoryData.Data.Count);
            // Height is rows * AccessoryPosition.y + Offset.y with rows = (count - 1) / MaxLineNum
            // + 1. For example, 7 accessories with MaxLineNum 3 gives 6 / 3 + 1 = 3 rows. With 0
            // accessories, integer division truncates -1 / 3 to 0, which still gives one row.
            content.sizeDelta = new Vector2(content.sizeDelta.x, ((Singleton<GameDataManager>.Instance.userAccessoryData.Data.Count - 1) / MaxLineNum + 1) * AccessoryPosition.y + Offset.y);
        }
        if (Singleton<GameDataManager>.Instance.userAccessoryData.Data.Count == 0)
        {
            // With nothing owned, the detail object, layout, sort and selection restore are all
            // skipped.
            return;
        }
        AccessoryDetail.AccessoryActiveObj.SetActive(true);
        // Layout also clears every cell's click icon, so the highlight is restored further down.
        SetAccessoryPosition();

        //ソートデータを反映する
        SortUpdate(sortList);
        // Resets the scroll position of the content after each rebuild.
        content.anchoredPosition = Vector2.zero;
        // When PrevItem is still set, the highlight is restored from it and the unit's slot is not
        // consulted.
        if (PrevItem != null)
        {
            enableSelectClickIcon();
        }
        else if (Unit_id != 0)
        {
            // SlotType 1 reads the unit's accessories_id and 2 reads accessories_id_2; any other
            // value leaves the detail panel and highlight untouched. An id of 0 means the slot is
            // empty, so removal is disabled and nothing is selected.
            switch (SlotType)
            {
                case 1:
                    if (Singleton<GameDataManager>.Instance.userUnitData.Data[Unit_id].accessories_id == 0)
                    {
                        RemoveButton.interactable = false;
                        AccessoryDetail.SetNull();
                        DisableClickIcon();
                    }
                    else
                    {
                        // The equipped id is used as a key into the owned accessories, so a filled
                        // slot must reference an accessory present in userAccessoryData.
                        AccessoryDetail.Set(Singleton<GameDataManager>.Instance.userAccessoryData.Data[Singleton<GameDataManager>.Instance.userUnitData.Data[Unit_id].accessories_id], Singleton<GameDataManager>.Instance.userUnitData.Data[Unit_id].accessories_id);
                        m_select = Singleton<GameDataManager>.Instance.userAccessoryData.Data[Singleton<GameDataManager>.Instance.userUnitData.Data[Unit_id].accessories_id];
                        enableEquipClickIcon(SlotType);
                    }
                    break;
                case 2:
                    if (Singleton<GameDataManager>.Instance.userUnitData.Data[Unit_id].accessories_id_2 == 0)
                    {
                        RemoveButton.interactable = false;
                        AccessoryDetail.SetNull();
                        DisableClickIcon();
                    }
                    else
                    {
                        AccessoryDetail.Set(Singleton<GameDataManager>.Instance.userAccessoryData.Data[Singleton<GameDataManager>.Instance.userUnitData.Data[Unit_id].accessories_id_2], Singleton<GameDataManager>.Instance.userUnitData.Data[Unit_id].accessories_id_2);
                        m_select = Singleton<GameDataManager>.Instance.userAccessoryData.Data[Singleton<GameDataManager>.Instance.userUnitData.Data[Unit_id].accessories_id_2];
                        enableEquipClickIcon(SlotType);
                    }
                    break;

            }
        }
        else
        {
            // In list mode with no previous highlight, the detail panel starts empty.
            AccessoryDetail.SetNull();
            DisableClickIcon();
        }
    }

    /// <summary>
    /// 選択されたアクセサリーの詳細表示
    /// </summary>
    /// <param name="slotType">装備スロットの種類</param>
    public void setEquipClickDetail(int slotType)
    {
        // Requires Unit_id to be set and the given slot to hold an owned accessory, because its id
        // is used as a dictionary key. Slot values other than 1 or 2 only refresh the highlight.
        switch (slotType)
        {
            case 1:
                AccessoryDetail.Set(Singleton<GameDataManager>.Instance.userAccessoryData.Data[Singleton<GameDataManager>.Instance.userUnitData.Data[Unit_id].accessories_id], Singleton<GameDataManager>.Instance.userUnitData.Data[Unit_id].accessories_id);
                break;
            case 2:
                AccessoryDetail.Set(Singleton<GameDataManager>.Instance.userAccessoryData.Data[Singleton<GameDataManager>.Instance.userUnitData.Data[Unit_id].accessories_id_2], Singleton<GameDataManager>.Instance.userUnitData.Data[Unit_id].accessories_id_2);
                break;
        }
        enableEquipClickIcon(slotType);
    }

    /// <summary>
    /// 選択モード中、他のリスト押下後にアクティブを解除
    /// </summary>
    public void DisableClickIcon()
    {
        if (PrevItem != null)
        {
            // PrevItem is cleared as well as unlit, so later checks of PrevItem != null see no
            // highlight.
            PrevItem.SetClickIconActive(false);
            PrevItem = null;
        }
    }

    /// <summary>
    /// 選択モード中、他のリスト押下後に戻った時：アクティブを引き継ぐ
    /// </summary>
    /// <param name="slotType"></param>
    private void enableEquipClickIcon(int slotType)
    {
        if (PrevItem != null)
        {
            // The old highlight is removed first so the previous cell does not stay lit.
            DisableClickIcon();
        }

        // Switches on the SlotType field. Each cell's accessory id is compared with the accessory
        // equipped in that slot; if no cell matches, PrevItem stays null.
        switch (SlotType)
        {
            case 1:
                var findResult = accessoryList.Find(x => (x.GetComponent<AccessoryList>()).GetAccessoryData().id == Singleton<GameDataManager>.Instance.userAccessoryData.Data[Singleton<GameDataManager>.Instance.userUnitData.Data[Unit_id].accessories_id].id);
                if (findResult != null)
                {
                    var comp = findResult.GetComponent<AccessoryList>();
                    comp.SetClickIconActive(true);
                    PrevItem = comp;
                }
                break;
            case 2:
                findResult = accessoryList.Find(x => (x.GetComponent<AccessoryList>()).GetAccessoryData().id == Singleton<GameDataManager>.Instance.userAccessoryData.Data[Singleton<GameDataManager>.Instance.userUnitData.Data[Unit_id].accessories_id_2].id);
                if (findResult != null)
                {
                    var comp = findResult.GetComponent<AccessoryList>();
                    comp.SetClickIconActive(true);
                    PrevItem = comp;
                }
                break;
        }
    }

    /// <summary>
    /// 追加モード中、ソート動作後に元選択したリストを選択状態にする
    /// </summary>
    private void enableSelectClickIcon()
    {
        // PrevItem must be non-null here. The match uses the id of the data PrevItem currently
        // holds, and if no cell matches, PrevItem is left unchanged.
        var findResult = accessoryList.Find(x => (x.GetComponent<AccessoryList>()).GetAccessoryData().id == PrevItem.GetAccessoryData().id);
        if (findResult != null)
        {
            var comp = findResult.GetComponent<AccessoryList>();
            PrevItem = comp;
            PrevItem.SetClickIconActive(true);
        }
    }

    /// <summary>
    /// ソート後に保持していた選択アクセサリーを選択状態にする
    /// </summary>
    public void EnableCacheSelectedIcon()
    {
        // m_select must be non-null. After a sort the cells hold new data, and this relights the
        // one whose accessory id equals the selected one.
        var findResult = accessoryList.Find(x => (x.GetComponent<AccessoryList>()).GetAccessoryData().id == m_select.id);
        if (findResult != null)
        {
            var comp = findResult.GetComponent<AccessoryList>();
            PrevItem = comp;
            PrevItem.SetClickIconActive(true);
        }
    }

    /// <summary>
    /// ビューを更新
    /// </summary>
    public void ViewUpdate()
    {
        // Re-sorts from current game data without resizing the cell pool. SortUpdate needs at
        // least as many sorted entries as cells, and PrevItem must be set because
        // enableSelectClickIcon reads it.
        sortList = getUpdateSortList();
        SortUpdate(sortList);
        enableSelectClickIcon();
    }

    /// <summary>
    /// 閉じる時の処理
    /// </summary>
    /// <param name="action"></param>
    public void SetCloseAction(UnityEngine.Events.UnityAction action)
    {
        CloseAction = action;
    }

    /// <summary>
    /// アクセサリー生成
    /// </summary>
    /// <param name="num">生成数</param>
    private void InstantiateAccessory(int num)
    {
        // Grows the pool by instantiating cells under the scroll content, or shrinks it by
        // destroying cells from the end. Kept cells are reused, and SortUpdate later reassigns
        // their data.
        if (accessoryList.Count < num)
        {
            for (int i = accessoryList.Count; i < num; i++)
            {
                GameObject instantiateObj = Instantiate(AccessoryPrefab, Vector3.zero, Quaternion.identity) as GameObject;
                accessoryList.Add(instantiateObj);
                //コンテンツの子要素にセットする
                RectTransform accessoryCell = instantiateObj.GetComponent<RectTransform>();
                accessoryCell.SetParent(AccessoryScroll.content);
                // SetParent keeps world values by default, so local position and scale are reset
                // afterwards; the final grid position comes from SetAccessoryPosition.
                accessoryCell.localPosition = Vector3.zero;
                accessoryCell.localScale = Vector3.one;
            }
        }
        else
        {
            // Counts down from the current size to num, removing the last cell on each pass. For
            // example, 12 cells and num 9 removes three.
            for (int i = accessoryList.Count; i > num; i--)
            {
                var obj = accessoryList[accessoryList.Count - 1];
                Destroy(obj);
                accessoryList.RemoveAt(accessoryList.Count - 1);
            }
        }
    }

    /// <summary>
    /// アクセサリー選択モードごとの設定
    /// </summary>
    private void SetAccessoryModeButton()
    {
        // Gives the detail panel a reference back to this controller.
        AccessoryDetail.controller = this;
        if (Unit_id == 0)
        {
            // In list mode the sell toggle is forced off. If it was on, the change fires
            // Cancel(false), which clears the sell selection.
            ExChangeButton.isOn = false;
            AccessoryDetail.SetListMode(AccessoryListMode.List);
            AccessoryDetail.InitExchangeValue();
            RemoveButton.gameObject.SetActive(false);
            ExChangeButton.gameObject.SetActive(true);
        }
        else
        {
            // In equip mode the sell toggle is hidden and the remove button is shown instead; the
            // toggle's value is left as it was.
            AccessoryDetail.SetListMode(AccessoryListMode.Change);
            RemoveButton.gameObject.SetActive(true);
            ExChangeButton.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// アクセサリーの座標設定
    /// </summary>
    private void SetAccessoryPosition()
    {
        int index = 0;
        foreach (var obj in accessoryList)
        {
            RectTransform accessoryCell = obj.GetComponent<RectTransform>();
            AccessoryList list = obj.GetComponent<AccessoryList>();
            // Each cell gets a back-reference to this controller and has its click icon cleared.
            list.Controller = this;
            list.SetClickIconActive(false);
            // Cell i goes to column i % MaxLineNum and row i / MaxLineNum, minus Offset, then
            // shifted by half a cell. For example, MaxLineNum 4 and i 5 gives column 1, row 1:
            // (AccessoryPosition.x, -AccessoryPosition.y) - Offset + (x / 2, -y / 2).
            accessoryCell.anchoredPosition = new Vector2(index % MaxLineNum * AccessoryPosition.x, index / MaxLineNum * -AccessoryPosition.y) - Offset;
            accessoryCell.anchoredPosition += new Vector2(AccessoryPosition.x / 2f, -AccessoryPosition.y / 2f);
            index++;
        }
    }

    /// <summary>
    /// 現在装備中か判定
    /// </summary>
    /// <param name="data"></param>
    /// <returns></returns>
    public bool UnitAccessory(UserAccessoryData data)
    {
        // True when any unit in unitAccessory holds this accessory in either slot. The answer
        // reflects unitAccessory as last refreshed by getUpdateSortList.
        var accessoryId = data.id;
        foreach (var userdata in unitAccessory)
        {
            if (accessoryId == userdata.accessories_id) return true;
            if (accessoryId == userdata.accessories_id_2) return true;
        }
        return false;
    }

    /// <summary>
    /// クリックしたアクセサリーの詳細を表示
    /// </summary>
    /// <param name="target"></param>
    public void SetTargetAccessory(AccessoryList target)
    {
        // targetId is the accessory in the unit's chosen slot, or 0 in list mode or for other slot
        // types; the detail panel receives it alongside the clicked accessory.
        long targetId;
        if (Unit_id != 0)
        {
            switch (SlotType)
            {
                case 1:
                    targetId = Singleton<GameDataManager>.Instance.userUnitData.Data[Unit_id].accessories_id;
                    break;
                case 2:
                    targetId = Singleton<GameDataManager>.Instance.userUnitData.Data[Unit_id].accessories_id_2;
                    break;
                default:
                    targetId = 0;
                    break;
            }
        }
        else
        {
            targetId = 0;
        }

        // Outside sell mode a click shows details; in sell mode the detail panel is not updated by
        // the click.
        if (!DismantlingFlag)
        {
            AccessoryDetail.Set(target.GetAccessoryData(), targetId);
        }
        if (Unit_id == 0 && DismantlingFlag)
        {
            // Cells with ExChangeflag set are not added to or removed from the selection, but they
            // still become the highlighted cell below.
            if (!target.ExChangeflag)
            {
                if (!accessoryComp.Contains(target))
                {
                    // Selection is capped at 10, so a click on an unselected cell is ignored once
                    // ten are chosen. Each selected cell shows its 1-based position in the
                    // selection.
                    if (accessoryComp.Count < 10)
                    {
                        accessoryComp.Add(target);
                        target.SetRemoveNum(accessoryComp.Count);
                        // The exchange value is passed rarity * 10 on select and rarity * -10 on
                        // deselect. For example, selecting and then deselecting a rarity 3
                        // accessory passes +30 and then -30.
                        AccessoryDetail.SetExchangeValue(target.GetAccessoryData().accessoryDM.rarity * 10);
                        ExchangeIcons.Set(accessoryComp.Select(x => x.GetAccessoryData()).ToList());
                        ExchangeIcons.Observe();
                    }
                }
                else
                {
                    AccessoryDetail.SetExchangeValue(target.GetAccessoryData().accessoryDM.rarity * -10);
                    target.SetRemoveNum(0);
                    accessoryComp.Remove(target);
                    // The remaining selections are renumbered 1..n. For example, removing B from
                    // [A, B, C] renumbers C from 3 to 2.
                    for (int i = 0; i < accessoryComp.Count; i++)
                    {
                        accessoryComp[i].SetRemoveNum(i + 1);
                    }
                    ExchangeIcons.Set(accessoryComp.Select(x => x.GetAccessoryData()).ToList());
                    ExchangeIcons.Observe();
                }
                // The guidance object is visible only while nothing is selected.
                ExchangeModeInfo.SetActive(accessoryComp.Count <= 0);
            }
        }

        // Only the previous cell's icon is cleared here. The clicked cell becomes PrevItem and
        // m_select so that sorting and refreshes can find it again.
        if (PrevItem != null && PrevItem != target)
        {
            PrevItem.SetClickIconActive(false);
        }
        PrevItem = target;
        m_select = PrevItem.GetAccessoryData();
    }

    /// <summary>
    /// 破棄選択モードの切り替え
    /// </summary>
    /// <param name="isActive"></param>
    public void Cancel(bool isActive)
    {
        // The highlight is dropped even in equip mode, before the early return.
        DisableClickIcon();

        //編集モードの戻るの場合
        if (Unit_id != 0) return;
        // DismantlingFlag changes only in list mode.
        DismantlingFlag = isActive;

        if (!isActive)
        {
            if (accessoryComp != null)
            {
                // Turning sell mode off unmarks every selected cell and empties the selection,
                // then pushes the empty list to the exchange icons.
                accessoryComp.ForEach(x =>
                {
                    x.SetRemoveNum(0);
                });
                accessoryComp.Clear();

                ExchangeIcons.Set(accessoryComp.Select(x => x.GetAccessoryData()).ToList());
                ExchangeIcons.Observe();
            }
            AccessoryDetail.SetListMode(AccessoryListMode.List);
        }
        else
        {
            AccessoryDetail.SetListMode(AccessoryListMode.Remove);
        }

        //装備中アクセサリー破棄許可情報を更新
        if (sortList != null) sortList.ForEach(x => x.isNotRemove = DismantlingFlag ? UnitAccessory(x) || x.favorite > 0 : false);

        // Every cell redraws after the flags above are recomputed, and then the selection is
        // cleared.
        accessoryList.ForEach(x => x.GetComponent<AccessoryList>().UpdateView());
        InitSelectable();
    }

    /// <summary>
    /// アクセサリーをユーザーユニットに装備させる処理
    /// 0の時はアクセサリー外し
    /// </summary>
    /// <param name="id">アクセサリーID</param>
    public void SetUserAccessory(long id)
    {

        // Id 0 from the remove button, or an empty slot, goes to checkEquipPopup and then the
        // equip request. Replacing a filled slot opens the change popup first. A SlotType other
        // than 1 or 2 does nothing.
        switch (SlotType)
        {
            case 1:
                if (Singleton<GameDataManager>.Instance.userUnitData.Data[Unit_id].accessories_id == 0 || id == 0)
                {
                    checkEquipPopup(id, () =>
                    {
                        StartCoroutine(SetAccessoryCoroutine(id));
                    });
                }
                else
                {
                    SetAccessoryChangePop(id);
                }
                break;
            case 2:
                if (Singleton<GameDataManager>.Instance.userUnitData.Data[Unit_id].accessories_id_2 == 0 || id == 0)
                {
                    checkEquipPopup(id, () =>
                    {
                        StartCoroutine(SetAccessoryCoroutine(id));
                    });
                }
                else
                {
                    SetAccessoryChangePop(id);
                }
                break;
        }
    }

    private void checkEquipPopup(long acceUniqueId, UnityAction okCallback)
    {
        // Looks for a unit already wearing this accessory in either slot. For id 0 a match is
        // possible through an empty slot, but the check below ignores it.
        var result = unitAccessory.Find(x => x.accessories_id == acceUniqueId || x.accessories_id_2 == acceUniqueId);

        if (result != null && acceUniqueId != 0)
        {
            var text = string.Format("選択したアクセサリーを{0}が装備しています。\n外して装備しますか", result.unitDM.name);
            GameObject popup = null;
            popup = PopupObjects.ResourcesLoad(
                "Popup02Medium",
                PopupModel.Full(
                "装備変更確認",
                text,
                "装備", "キャンセル",
                new UnityEngine.Events.UnityAction(() =>
                {
                    Singleton<BackButtonManager>.Instance.PushBackButton();
                    okCallback();
                }),
                new UnityEngine.Events.UnityAction(() =>
                {
                    Singleton<BackButtonManager>.Instance.PushBackButton();
                })
            ),
                false
            );
            // Placed under the footer's parent and moved to the last sibling so it draws above its
            // siblings; local values are reset after reparenting.
            popup.transform.SetParent(SingletonMonoBehaviour<FooderController>.Instance.transform.parent);
            popup.transform.localPosition = Vector3.zero;
            popup.transform.localScale = Vector3.one;
            popup.transform.SetAsLastSibling();
            popup.GetComponent<RectTransform>().sizeDelta = Vector2.zero;
            // The back event disables input through EventSystem while the close animation plays,
            // then re-enables it and destroys the popup once PopupFlag turns false.
            Singleton<BackButtonManager>.Instance.SetEvent(this, () =>
            {
                var comp = popup.GetComponent<PopupObjects>();
                var es = EventSystem.current;
                es.enabled = false;
                comp.closeAnim.WaitBooleanEndEvent("PopupFlag", false, () =>
                {
                    es.enabled = true;
                    Destroy(popup);
                });
            });
        }
        else
        {
            // No other unit wears it, or this is an unequip, so the request continues without
            // asking.
            okCallback();
        }
    }

    /// <summary>
    /// アクセサリー装備処理
    /// </summary>
    /// <param name="accessory_id">アクセサリーID</param>
    private IEnumerator SetAccessoryCoroutine(long accessory_id)
    {
        // A loading window covers the request, and the loop below polls IsDone once per frame.
        Singleton<GameUIManager>.Instance.ctrlLoading.MakeSmallLoadingWindow(LoadingController.LoadType.Connect);

        string Url = Singleton<NetworkManager>.Instance.GetUrl(Singleton<GameDataManager>.Instance.GetServerProgramPath() + "api/unit/accessory/equip");
        // Posts user_unit_id, uaid and slot from SetAccessoryID.
        using (var response = Singleton<NetworkManager>.Instance.Download(Url, SetAccessoryID(accessory_id)))
        {
            while (!response.IsDone) yield return 0;
            // Once the request is done, the list is rebuilt through SetAccessory with the same
            // unit and callback, and then the details are cleared.
            SetAccessory(Unit_id, Action);
            AccessoryDetail.SetNull();
        }

        Singleton<GameUIManager>.Instance.ctrlLoading.DestroyLoadingWindow();
        // The callbacks run after the loading window is removed: Action receives the id that was
        // sent (0 for a removal), followed by CloseAction.
        if (Action != null) Action(accessory_id);
        if (CloseAction != null) CloseAction();
    }

    /// <summary>
    /// アクセサリーが装備されている場合にポップアップを表示
    /// </summary>
    /// <param name="id"></param>
    private void SetAccessoryChangePop(long id)
    {
        // A back event is registered so the back button destroys this popup; AccessoryEquipPop
        // receives the unit, the new id and the slot.
        m_ChangePop = Instantiate(ChangePop, Vector3.zero, Quaternion.identity) as GameObject;
        Singleton<BackButtonManager>.Instance.SetEvent(this, () =>
        {
            Destroy(m_ChangePop);
        });
        m_ChangePop.GetComponent<AccessoryEquipPop>().Set(Unit_id, id, SlotType);

        m_ChangePop.GetComponent<PopupObjects>().Set(
            PopupModel.Full(
                string.Empty,
                string.Empty,
                "OK", "キャンセル",
                           new UnityEngine.Events.UnityAction(() =>
        {

            // OK still goes through checkEquipPopup, so taking the accessory from another unit
            // asks a second time. Only after that is the back event removed, the request started
            // and the popup destroyed.
            checkEquipPopup(id, () =>
            {
                Singleton<BackButtonManager>.Instance.DeleteLastEvent();
                StartCoroutine(SetAccessoryCoroutine(id));
                if (m_ChangePop != null)
                {
                    Destroy(m_ChangePop);
                    m_ChangePop = null;
                }
            });

        }),
        new UnityEngine.Events.UnityAction(() =>
        {
            // Cancel removes the back event registered above and destroys the popup.
            Singleton<BackButtonManager>.Instance.DeleteLastEvent();
            if (m_ChangePop != null)
            {
                Destroy(m_ChangePop);
                m_ChangePop = null;
            }
        })
            )
        );

        RectTransform popCell = m_ChangePop.GetComponent<RectTransform>();
        // Parented next to the footer with local values reset after reparenting.
        popCell.SetParent(SingletonMonoBehaviour<FooderController>.Instance.transform.parent);
        popCell.localPosition = Vector3.zero;
        popCell.localScale = Vector3.one;
        popCell.sizeDelta = Vector2.zero;
    }

    /// <summary>
    /// アクセサリーIDを送る
    /// </summary>
    /// <param name="id">ユーザーアクセサリーデータID</param>
    /// <returns></returns>
    Dictionary<string, string> SetAccessoryID(long id)
    {
        // Form fields for the equip request; uaid is 0 for a removal.
        return new Dictionary<string, string>()
        {
            { "user_unit_id", Unit_id.ToString() },
            { "uaid", id.ToString() },
            { "slot", SlotType.ToString() },
        };
    }

    /// <summary>
    /// 排出モードのアクセサリーを破棄
    /// </summary>
    public void RemoveAccessory()
    {
        FooderController fooder = SingletonMonoBehaviour<FooderController>.Instance;
        GameObject obj = null;
        // The back event is registered before the popup exists. Its lambda captures the variable
        // obj, so it destroys whatever instance obj holds when it runs.
        Singleton<BackButtonManager>.Instance.SetEvent(this, () =>
        {
            Destroy(obj);
        });
        obj = Instantiate(ExchangePrefab, Vector3.zero, Quaternion.identity) as GameObject;
        // The popup receives the current selection and the exchange value text from the detail
        // panel. OK starts the sell request, then removes the back event and destroys the popup.
        obj.GetComponent<AccessoryExchngePop>().SetExchangePop(accessoryComp, AccessoryDetail.ExchangeValue.text, () =>
        {
            StartCoroutine(RemoveAccessoryCoroutine());
            Singleton<BackButtonManager>.Instance.DeleteLastEvent();
            Destroy(obj);
        }, () =>
        {
            Singleton<BackButtonManager>.Instance.DeleteLastEvent();
            Destroy(obj);
        });
        // Parented to the footer's root and moved last so it draws above the rest.
        obj.transform.SetParent(fooder.transform.root);
        obj.transform.localPosition = Vector3.zero;
        obj.transform.localScale = Vector3.one;
        obj.GetComponent<RectTransform>().sizeDelta = Vector2.zero;
        obj.transform.SetAsLastSibling();
    }

    /// <summary>
    /// 廃棄アクセサリーAPI通信
    /// </summary>
    /// <returns></returns>
    private IEnumerator RemoveAccessoryCoroutine()
    {
        Singleton<GameUIManager>.Instance.ctrlLoading.MakeSmallLoadingWindow(LoadingController.LoadType.Connect);

        // Sell request, using the selection fields from SetAccessoryRemove.
        string Url = Singleton<NetworkManager>.Instance.GetUrl(Singleton<GameDataManager>.Instance.GetServerProgramPath() + "api/accessory/sell");
        using (var response = Singleton<NetworkManager>.Instance.Download(Url, SetAccessoryRemove()))
        {
            while (!response.IsDone) yield return 0;
            // The detail panel is cleared before SetAccessory rebuilds. In list mode, SetAccessory
            // forces the sell toggle off, which clears the selection through Cancel.
            AccessoryDetail.SetNull();
            SetAccessory(Unit_id, Action);
        }

        Singleton<GameUIManager>.Instance.ctrlLoading.DestroyLoadingWindow();
    }

    /// <summary>
    /// 削除アクセサリーAPI用のデータセット
    /// </summary>
    /// <returns></returns>
    Dictionary<string, string> SetAccessoryRemove()
    {
        // Keys are uaids[0], uaids[1] and so on, in selection order with one per selected cell; an
        // empty selection produces an empty form.
        var dic = new Dictionary<string, string>();
        int i = 0;
        foreach (var data in accessoryComp)
        {
            dic.Add("uaids[" + i.ToString() + "]", data.GetAccessoryData().id.ToString());
            i++;
        }
        return dic;
    }

    /// <summary>
    /// 排出後に表示を更新
    /// </summary>
    public void AccessoryUpdata()
    {
        // The same full rebuild that runs after the equip and sell requests.
        SetAccessory(Unit_id, Action);
    }

    /// <summary>
    /// ソートポップアップを生成
    /// </summary>
    void initSortPopup()
    {
        m_SortPopup = Instantiate<GameObject>(SortPop);
        // Parented to the global menu's root and placed last so it draws over the other children;
        // local values are reset afterwards.
        m_SortPopup.transform.parent = SingletonMonoBehaviour<GlobalMenuController>.Instance.transform.root;
        m_SortPopup.transform.SetAsLastSibling();
        m_SortPopup.transform.localScale = Vector3.one;
        m_SortPopup.GetComponent<RectTransform>().sizeDelta = Vector2.zero;
        m_SortPopup.transform.localPosition = Vector3.zero;
    }

    /// <summary>
    /// ソート対象のアクセサリー情報を取得する
    /// </summary>
    /// <returns></returns>
    List<AccessorySort.Result> getUpdateSortList()
    {
        // Keeps only units with at least one slot filled, which is the set UnitAccessory searches.
        unitAccessory = new List<UserUnitData>(Singleton<GameDataManager>.Instance.userUnitData.Data.Values);
        unitAccessory = unitAccessory.FindAll(x => x.accessories_id > 0 || x.accessories_id_2 > 0);

        DataList = new List<UserAccessoryData>(Singleton<GameDataManager>.Instance.userAccessoryData.Data.Values);
        // Each owned accessory is wrapped in a sort result, then sorted with the saved default
        // sort type and the job dictionary.
        var userData = DataList.ConvertAll(x => new AccessorySort.Result(x));
        return AccessorySort.Sort(AccessorySort.LoadSortDefaultType(), JobSortDic, ref userData);

    }
    /// <summary>
    /// ソート結果に応じて現在所持するアクセサリーデータとユーザーユニットを比較し、DataListを更新する
    /// </summary>
    /// <param name="sortResult"></param>
    void SortUpdate(List<AccessorySort.Result> sortResult)
    {
        // The ids selected for sale are captured before the loop, because the loop gives new data
        // to the same cell objects that accessoryComp points to.
        var beforeResolveIds = accessoryComp.Select(x => x.GetComponent<AccessoryList>().GetAccessoryData().id).ToList();

        // Cell i shows sortResult[i], so sortResult needs at least as many entries as there are
        // cells, and any extra entries are not shown. The equipped flag comes from UnitAccessory.
        for (int i = 0; i < accessoryList.Count; i++)
        {
            var comp = accessoryList[i].GetComponent<AccessoryList>();
            comp.Set(sortResult[i], UnitAccessory(sortResult[i]), 0);
        }

        // DataList takes the sorted order before setResolveNumber runs, because it reads
        // DataList[i] for each cell.
        DataList = sortResult.ConvertAll(x => (UserAccessoryData)x);
        setResolveNumber(beforeResolveIds);

        // Shows the number of sorted entries.
        if (AcceHaveText) AcceHaveText.text = DataList.Count.ToString();

        // The label is the name of the saved sort type.
        if (CurrentSortText) CurrentSortText.text = AccessorySortV2.GetSortName(AccessorySort.LoadSortDefaultType());
    }

    /// <summary>
    /// ソート動作によってドロップ対象が移動した時の対応処理
    /// </summary>
    /// <param name="resolveIds"></param>
    void setResolveNumber(List<long> resolveIds)
    {
        // There is nothing to remap when no accessory is selected for sale.
        if (accessoryComp.Count <= 0) return;

        for (int i = 0; i < accessoryList.Count; i++)
        {
            var comp = accessoryList[i].GetComponent<AccessoryList>();

            // A cell's position in the old selection order decides which accessoryComp slot it now
            // fills. For example, with old ids [42, 17], a cell now showing 17 becomes
            // accessoryComp[1] and shows 2, and a cell whose id is not in the list shows 0.
            int removeNum = resolveIds.FindIndex(x => x == DataList[i].id);
            if (removeNum >= 0) accessoryComp[removeNum] = comp;

            removeNum = removeNum >= 0 ? removeNum + 1 : 0;
            comp.SetRemoveNum(removeNum);
        }
    }
}
