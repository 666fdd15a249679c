/*
 * Drives the detail panel for one user accessory. Set or SetMulti fill the shared AccessoryView
 * from a UserAccessoryData and decide which of the equip, remove, grade-up and favorite controls
 * are shown and clickable. SetListMode(mode) stores one of three layout routines in the SetMode
 * delegate, runs it, and then refreshes the panel from the game data cache. The button handlers
 * wired in Awake call back into the owning AccessoryListController to equip, to remove, or to
 * reopen the list after an upgrade popup. Toggling favorite posts a request to the accessory
 * favorite API, then has the list redraw and reloads this panel through UpdateDetail, while
 * favoriteChangeEnabled keeps toggle changes made in code from sending that request.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UniRx;

public class AccessoryDetailController : MonoBehaviourCustom
{
    public AccessoryView View;
    public GameObject AccessoryActiveObj;
    public GameObject AccessoryActiveInfo;
    public Button GradeUpButton;
    public GameObject GradeUpPop;
    public Text FavoriteText;
    public Text CancelFavoriteText;
    public Toggle FavoriteButton;
    public Button AccessoryEquipButton;
    public Button AcccessoryRemoveButton;
    public Button AccessoryExchangeFixButton;
    public GameObject AccessoryExchangeValue;
    public AccessoryListController controller;
    public GameObject FlavorObj;
    /// <summary>
    /// Accessory currently shown; it is null after SetNull, and every handler that reads data.id
    /// relies on Set having run with a real accessory.
    /// </summary>
    UserAccessoryData data = null;
    public Text ExchangeValue;
    /// <summary>
    /// List mode stored by SetListMode; SetAccessoryFavorite and SetExchangeButton branch on it.
    /// </summary>
    private AccessoryListController.AccessoryListMode Mode;
    /// <summary>
    /// Id of the accessory the unit already wears, or 0 when no unit is given; comparing it with
    /// data.id decides whether equip or remove is offered.
    /// </summary>
    long UnitEquip_id = 0;
    private SetMode setmode;
    /// <summary>
    /// Read by Setfavorite: it is false while Set rewrites the toggle, so setting
    /// FavoriteButton.isOn in code does not post a favorite change to the server.
    /// </summary>
    private bool favoriteChangeEnabled = false;
    void Awake()
    {
        this.AccessoryEquipButton
            .OnClickAsObservable()
            .Subscribe(_ =>
            {
                // Passes the shown accessory's id to the list controller's SetUserAccessory.
                controller.SetUserAccessory(data.id);
            });
        this.AccessoryExchangeFixButton
            .OnClickAsObservable()
            .Subscribe(_ =>
            {
                // The exchange confirm button hands off to the list controller's RemoveAccessory.
                controller.RemoveAccessory();
            });
        this.FavoriteButton
            .OnValueChangedAsObservable()
            .Subscribe
            (
                favorite =>
                {
                    // This fires for every value change, including changes made in code;
                    // Setfavorite filters those out through favoriteChangeEnabled.
                    Setfavorite();
                }
            );
        this.GradeUpButton
            .OnClickAsObservable()
            .Subscribe(_ =>
            {
                SetImagePop();
            });
    }
    /// <summary>
    /// Equip and remove are offered as opposites. For example, with UnitEquip_id 12, accessory 12
    /// gets remove enabled and equip disabled, and accessory 15 gets the reverse. When a controller
    /// is present but its Unit_id is 0, both buttons are left as they were.
    /// </summary>
    public void Set(UserAccessoryData accessory, long unitEquip_id = 0)
    {
        // Cleared first so that the isOn change made by SetAccessoryFavorite below does not
        // trigger a server request; it is set again only on the last line.
        favoriteChangeEnabled = false;
        UnitEquip_id = unitEquip_id;
        data = accessory;
        AccessoryActiveObj.SetActive(true);
        // An id of 0 means an empty slot: SetNull hides the panel and clears data.
        if (accessory.id == 0)
        {
            SetNull();
            return;
        }
        View.Set(accessory);
        View.Observe();
        ActiveUpButton(accessory);
        SetAccessoryFavorite(accessory.favorite);
        FavoriteButton.interactable = true;
        // With a controller, the buttons are also shown or hidden, but only while a unit is
        // selected; without a controller, only their interactability changes.
        if (controller != null)
        {
            if (controller.Unit_id > 0)
            {
                AccessoryEquipButton.interactable = data.id == UnitEquip_id ? false : true;
                AccessoryEquipButton.gameObject.SetActive(data.id == UnitEquip_id ? false : true);
                if (AcccessoryRemoveButton != null)
                {
                    AcccessoryRemoveButton.interactable = data.id == UnitEquip_id ? true : false;
                    AcccessoryRemoveButton.gameObject.SetActive(data.id == UnitEquip_id ? true : false);
                }
            }
        }
        else
        {
            AccessoryEquipButton.interactable = data.id == UnitEquip_id ? false : true;
            if (AcccessoryRemoveButton != null)
            {
                AcccessoryRemoveButton.interactable = data.id == UnitEquip_id ? true : false;
            }
        }
        favoriteChangeEnabled = true;
    }
    public void SetNull()
    {
        data = null;
        favoriteChangeEnabled = false;
        AccessoryActiveObj.SetActive(false);
    }
    /// <summary>
    /// Works like Set but has no id-0 check, no unit-context check and no remove button handling.
    /// It leaves favoriteChangeEnabled false, so toggling favorite on a panel filled this way sends
    /// no request until Set runs again.
    /// </summary>
    public void SetMulti(UserAccessoryData accessory, long unitEquip_id)
    {
        UnitEquip_id = unitEquip_id;
        data = accessory;
        ActiveUpButton(accessory);
        View.Set(accessory);
        View.Observe();
        SetAccessoryFavorite(accessory.favorite);
        FavoriteButton.interactable = true;
        favoriteChangeEnabled = false;
        AccessoryEquipButton.interactable = data.id == UnitEquip_id ? false : true;
    }
    /// <summary>
    /// Reloads the shown accessory from GameDataManager by its id and shows it again with the same
    /// equipped id; if the id is no longer cached, the panel keeps its old content. It requires
    /// data to be non-null.
    /// </summary>
    public void UpdateDetail()
    {
        if (GameDataManager.Instance.userAccessoryData.Data.ContainsKey(data.id))
        {
            Set(GameDataManager.Instance.userAccessoryData.Data[data.id], UnitEquip_id);
        }
    }
    /// <summary>
    /// Enables grade-up only when upgrade master data has an entry for rank + 1 and, for each of up
    /// to three rune requirements with a nonzero id, the player holds at least the required count.
    /// A required rune missing from the player's rune data disables the button at once. Example: at
    /// rank 2 the key "3" is looked up; if rune1 needs 5 and the player holds 3, the button is
    /// disabled.
    /// </summary>
    void ActiveUpButton(UserAccessoryData accessory)
    {
        // Master data is keyed by the accessory id and the target rank as strings; the outer key
        // is indexed directly, so the accessory id must exist there.
        if (CacheManager.AccessoryUpgradeMasterData[accessory.accessory_id.ToString()].ContainsKey((accessory.rank + 1).ToString()))
        {
            bool canUpgrade = true;
            var custom_rune = CacheManager.AccessoryUpgradeMasterData[accessory.accessory_id.ToString()][(accessory.rank + 1).ToString()];
            // A rune id of 0 means that slot has no requirement and is skipped.
            if (custom_rune.upgrade_rune1 != 0)
            {
                if (GameDataManager.Instance.runeData.Data.ContainsKey(custom_rune.upgrade_rune1))
                {
                    if (GameDataManager.Instance.runeData.Data[custom_rune.upgrade_rune1].num < custom_rune.upgrade_rune_value1)
                    {
                        canUpgrade = false;
                    }
                }
                else
                {
                    GradeUpButton.interactable = false;
                    return;
                }
            }
            if (custom_rune.upgrade_rune2 != 0)
            {
                if (GameDataManager.Instance.runeData.Data.ContainsKey(custom_rune.upgrade_rune2))
                {
                    if (GameDataManager.Instance.runeData.Data[custom_rune.upgrade_rune2].num < custom_rune.upgrade_rune_value2)
                    {
                        canUpgrade = false;
                    }
                }
                else
                {
                    GradeUpButton.interactable = false;
                    return;
                }
            }
            if (custom_rune.upgrade_rune3 != 0)
            {
                if (GameDataManager.Instance.runeData.Data.ContainsKey(custom_rune.upgrade_rune3))
                {
                    if (GameDataManager.Instance.runeData.Data[custom_rune.upgrade_rune3].num < custom_rune.upgrade_rune_value3)
                    {
                        canUpgrade = false;
                    }
                }
                else
                {
                    GradeUpButton.interactable = false;
                    return;
                }
            }
            GradeUpButton.interactable = canUpgrade;
        }
        else
        {
            GradeUpButton.interactable = false;
            return;
        }
    }

    /// <summary>
    /// Creates the upgrade popup two levels up the hierarchy, stretched to its parent by a zero
    /// sizeDelta, and hides the list controller while it is open. The callback passed to the popup
    /// shows the list again, refreshes its accessories and resets icon selection.
    /// </summary>
    void SetImagePop()
    {
        GameObject image = (GameObject)Instantiate(GradeUpPop, Vector3.zero, Quaternion.identity);
        // Assigning transform.parent keeps the world position, so localPosition and localScale are
        // reset just after.
        image.transform.parent = this.transform.parent.parent;
        image.transform.localPosition = Vector3.zero;
        image.transform.localScale = Vector3.one;
        image.GetComponent<RectTransform>().sizeDelta = Vector2.zero;
        image.GetComponent<AccessoryUpgradePop>().SetAccessory(data.id, delegate ()
        {
            controller.gameObject.SetActive(true);
            controller.AccessoryUpdata();
            controller.DisableClickIcon();
            controller.EnableCacheSelectedIcon();
        });
        controller.gameObject.SetActive(false);
    }
    /// <summary>
    /// Adds num, which may be negative, to the count held as text in ExchangeValue, then
    /// re-evaluates the confirm button. Example: the text "2" with num -1 becomes "1". The label is
    /// the only place this count is stored.
    /// </summary>
    public void SetExchangeValue(int num)
    {
        int val = ExchangeValue.text.ToInt32();
        val += num;
        ExchangeValue.text = val.ToString();
        SetExchangeButton();
    }
    public void InitExchangeValue()
    {
        ExchangeValue.text = "0";
        SetExchangeButton();
    }
    /// <summary>
    /// The confirm button is visible only in Remove mode and clickable only while the count is
    /// above zero.
    /// </summary>
    void SetExchangeButton()
    {
        var value = ExchangeValue.text.ToInt32();
        if (Mode == AccessoryListController.AccessoryListMode.Remove)
        {
            AccessoryExchangeFixButton.gameObject.SetActive(true);
        }
        else
        {
            AccessoryExchangeFixButton.gameObject.SetActive(false);
        }
        AccessoryExchangeFixButton.interactable = value > 0;
    }
    /// <summary>
    /// In Remove mode the toggle is left untouched. Any positive value counts as favorite;
    /// FavoriteText shows when the accessory is not a favorite and CancelFavoriteText when it is.
    /// </summary>
    void SetAccessoryFavorite(int Favorite)
    {
        if (Mode == AccessoryListController.AccessoryListMode.Remove)
        {
            return;
        }
        bool isFavorite = Favorite > 0;
        FavoriteButton.isOn = isFavorite;
        if (FavoriteText != null)
        {
            FavoriteText.gameObject.SetActive(!isFavorite);
        }
        if (CancelFavoriteText != null)
        {
            CancelFavoriteText.gameObject.SetActive(isFavorite);
        }
    }

    /// <summary>
    /// Stores the mode, runs the matching layout routine and, if a real accessory is shown, reloads
    /// it so the buttons and favorite state match the new mode.
    /// </summary>
    public void SetListMode(AccessoryListController.AccessoryListMode mode)
    {
        this.Mode = mode;
        switch (mode)
        {
            case AccessoryListController.AccessoryListMode.List: setmode = SetListMode; break;
            case AccessoryListController.AccessoryListMode.Change: setmode = SetChangeMode; break;
            case AccessoryListController.AccessoryListMode.Remove: setmode = SetRemoveMode; break;
        }
        setmode();
        if (data != null && data.id > 0)
        {
            UpdateDetail();
        }
    }
    /// <summary>
    /// Base layout that Change and Remove both call before applying their own changes. Only in List
    /// mode does it reset the exchange count, hide the equip and exchange controls and hide the
    /// controller's exchange panels; in other modes it only hides the favorite toggle. Grade-up is
    /// shown in every mode.
    /// </summary>
    void SetListMode()
    {
        if (Mode == AccessoryListController.AccessoryListMode.List)
        {
            InitExchangeValue();
            FavoriteButton.gameObject.SetActive(true);
            AccessoryExchangeFixButton.gameObject.SetActive(false);
            AccessoryEquipButton.gameObject.SetActive(false);
            AccessoryExchangeValue.SetActive(false);
            AccessoryActiveObj.SetActive(true);
            if (AccessoryActiveInfo != null)
            {
                AccessoryActiveInfo.SetActive(true);
            }
            if (controller != null)
            {
                controller.ExchangeModeDetail.gameObject.SetActive(false);
                controller.ExchangeModeInfo.SetActive(false);
            }
        }
        else
        {
            FavoriteButton.gameObject.SetActive(false);
        }
        GradeUpButton.gameObject.SetActive(true);
    }

    /// <summary>
    /// Starts from the base layout, then shows the equip button disabled; the refresh in
    /// SetListMode(mode) may enable it again through Set.
    /// </summary>
    void SetChangeMode()
    {
        SetListMode();
        AccessoryEquipButton.gameObject.SetActive(true);
        AccessoryEquipButton.interactable = false;
        FavoriteButton.gameObject.SetActive(true);
        AccessoryExchangeFixButton.gameObject.SetActive(false);
        AccessoryExchangeValue.SetActive(false);
        AccessoryActiveObj.SetActive(true);
        AccessoryActiveInfo.SetActive(true);
        if (controller != null)
        {
            controller.ExchangeModeDetail.gameObject.SetActive(false);
            controller.ExchangeModeInfo.SetActive(false);
        }
    }

    /// <summary>
    /// Hides equip, grade-up and the active-effect area, and shows the exchange counter and the
    /// controller's exchange panels. SetExchangeButton runs after the base layout has hidden the
    /// confirm button, so the button ends up matching Remove mode.
    /// </summary>
    void SetRemoveMode()
    {
        SetListMode();
        AccessoryEquipButton.gameObject.SetActive(false);
        SetExchangeButton();
        AccessoryExchangeValue.SetActive(true);
        GradeUpButton.gameObject.SetActive(false);
        AccessoryActiveObj.SetActive(false);
        AccessoryActiveInfo.SetActive(false);
        if (controller != null)
        {
            controller.ExchangeModeDetail.gameObject.SetActive(true);
            controller.ExchangeModeInfo.SetActive(true);
        }
    }
    void Setfavorite()
    {
        if (data == null || !favoriteChangeEnabled)
        {
            return;
        }
        StartCoroutine(SetfavoriteCoroutine(FavoriteButton.isOn));
    }
    /// <summary>
    /// Shows a small loading window, posts the accessory id and the new flag, and polls once per
    /// frame until the response is done. It then has the list redraw and this panel reload from the
    /// cache; the response body is not read here.
    /// </summary>
    IEnumerator SetfavoriteCoroutine(bool favorite)
    {
        GameUIManager.Instance.ctrlLoading.MakeSmallLoadingWindow(LoadingController.LoadType.Connect);
        string Url = NetworkManager.Instance.GetUrl(GameDataManager.Instance.GetServerProgramPath() + "api/accessory/favorite", null, true);
        using (NetworkManager.NetworkResponse response = NetworkManager.Instance.Download(Url, SetfavoritePass(favorite), true, true, null, true))
        {
            while (!response.IsDone)
            {
                yield return 0;
            }
            controller.ViewUpdate();
            UpdateDetail();
        }
        // The loading window closes only after the using block has disposed the response.
        GameUIManager.Instance.ctrlLoading.DestroyLoadingWindow();
    }
    /// <summary>
    /// uaid carries the user accessory id, and val is "1" for favorite or "0" otherwise.
    /// </summary>
    Dictionary<string, string> SetfavoritePass(bool favorite)
    {
        Dictionary<string, string> queryParams = new Dictionary<string, string>();
        queryParams.Add("uaid", data.id.ToString());
        if (favorite)
        {
            queryParams.Add("val", "1");
        }
        else
        {
            queryParams.Add("val", "0");
        }
        return queryParams;
    }
    /// <summary>
    /// Requires an accessory to be shown, because data is null after SetNull.
    /// </summary>
    public long GetAccessoryID()
    {
        return data.id;
    }

    /// <summary>
    /// Hides every action control so the panel only displays data; AccessoryEquipPop calls this
    /// after Set.
    /// </summary>
    public void UpGradeMode()
    {
        GradeUpButton.gameObject.SetActive(false);
        FavoriteButton.gameObject.SetActive(false);
        AccessoryEquipButton.gameObject.SetActive(false);
        AccessoryExchangeFixButton.gameObject.SetActive(false);
        AccessoryExchangeValue.gameObject.SetActive(false);
    }

    /// <summary>
    /// Shows either the flavor object or the View's Magic object, never both; true shows the flavor
    /// object.
    /// </summary>
    public void ChangeFlavorOrBuf(bool isToggle)
    {
        View.Magic.gameObject.SetActive(!isToggle);
        FlavorObj.gameObject.SetActive(isToggle);
    }

    /// <summary>
    /// Signature of the three layout routines that SetListMode(mode) stores in setmode.
    /// </summary>
    private delegate void SetMode();
}
