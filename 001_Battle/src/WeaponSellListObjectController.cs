/*
 * Fills one row of the sell list and handles taps on it. Init fills the weapon's icon, name,
 * level, stats, stack icons and skill names from cached master data, sets the row's blocked state,
 * and wires two buttons. Tapping the row adds the weapon to the controller's sale list or removes
 * it. Taps are refused for equipped weapons, and new picks are refused once MaxSellNum is reached.
 * The detail button opens a popup whose callback refreshes the row and drops it from the sale.
 * SetDisable and SetMaxSelectWeapon decide the overlay and whether the row can be tapped.
 */
using UniRx;
using UnityEngine;
using UnityEngine.UI;


public class WeaponSellListObjectController : WeaponListObjectController
{
    public GameObject SelectBalloonObj;
    public GameObject SelectObj;
    public Text SelectNumText;

    public LimitingDistanceClick thisBtn;
    /// <summary>
    /// The controller sets this before Init for rows already in SellList; SetMaxSelectWeapon reads
    /// it.
    /// </summary>
    public bool IsSelect;

    public GameObject Disabled;

    /// <summary>
    /// Kept for UpdateListUI, which runs later from the detail popup.
    /// </summary>
    private WeaponSellController CtrlList;

    public void Init(UserWeaponData data, WeaponSellController controller)
    {
        my_weapon_data = data;
        CtrlList = controller;

        var weaponMasterData = CacheManager.WeaponMasterData[data.weapon_id.ToString()];
        var weaponParam = ComboExtensions.GetWeaponParameter(data.weapon_id, data.level, data.awakening);
        var weaponAllData = ComboExtensions.GetWeaponAllData(data.weapon_id, data.level, data.awakening);

        weaponIconController.SetAll(weaponMasterData, data, true, true);
        weaponIconController.UpdateColor();
        WeaponNameText.text = weaponMasterData.name.ToString();

        // A job of -1 shows a fixed 1/1 level; other weapons show their level over their rarity's
        // maxlv.
        if (weaponMasterData.job != -1)
        {
            LvText.text = data.level.ToString() + "/" + CacheManager.WeaponRarityMasterData[weaponMasterData.rarity.ToString()].maxlv.ToString();
        }
        else
        {
            LvText.text = "1/1";
        }

        HpValueText.text = "+" + weaponParam.HP.ToString();
        AtkValueText.text = "+" + weaponParam.Atk.ToString();
        AgiValueText.text = "+" + weaponParam.Agi.ToString();
        LightLvText.text = "+" + data.GetWeaponPoint().ToString();

        //スタック表示
        if (weaponMasterData.stack_id != 0)
        {
            StackNameText.text = CacheManager.StackMasterData[weaponMasterData.stack_id.ToString()].stack_name.ToString();
            var iconCounter = 0;
            // One icon per active stack, filling StackIcons from index 0, so the array needs at
            // least Stack entries.
            for (var i = 0; i < weaponAllData.ActiveStackAbility.Stack; ++i)
            {
                StackIcons[iconCounter].gameObject.SetActive(true);
                StackIcons[iconCounter].GetComponent<UIAssetLoadController>().Load("/Image/icon/Stack/gs" + weaponAllData.ActiveStackAbility.ID.Complete(4) + "_tex", false);
                ++iconCounter;
            }
        }
        else
        {
            StackNameText.text = string.Empty;
        }

        //メインスキル名
        if (weaponMasterData.main_weapon_skill_id != 0)
        {
            MainWeaponSkillNameText.text = CacheManager.WeaponMainSkillBaseMasterData[weaponMasterData.main_weapon_skill_id.ToString()].name;
        }
        else
        {
            MainWeaponSkillNameText.text = string.Empty;
        }

        //サブスキル名
        if (weaponMasterData.sub_weapon_skill_id != 0)
        {
            SubWeaponSkillNameText.text = CacheManager.WeaponSubSkillMasterData[weaponMasterData.sub_weapon_skill_id.ToString()][data.upgrade_rank.ToString()].name;
        }
        else
        {
            SubWeaponSkillNameText.text = string.Empty;
        }

        // 選択できる最大数だったらボタンDisable
        if (controller.SellList.Count >= controller.MaxSellNum)
        {
            SetMaxSelectWeapon();
        }
        else
        {
            SetDisable();
        }

        //インスタンス作成時にイベント設定
        //選択
        thisBtn.OnClick.AsObservable().Where(x => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)).Subscribe(_ =>
            {
                // Equipped weapons ignore taps here, since SetDisable leaves them tappable unless
                // they are favorites.
                if (data.GetEquipUnitUniqueID() != 0)
                    return;

                Singleton<CriSoundManager>.Instance.PlaySystemSE("TapSoundSE", CriSoundModel.buttonNameDic[SE_NAME.SELECT]);

                if (IsSelect == false)
                {
                    // もし選択できるをは最大数だったら、処理をそこで終了
                    if (controller.SellList.Count >= controller.MaxSellNum)
                    {
                        return;
                    }

                    IsSelect = true;
                    SelectBalloonObj.SetActive(true);
                    // MySelectNum runs before AddList, so it returns Count + 1, the position this
                    // id takes once added.
                    SelectNumText.text = controller.MySelectNum(data).ToString();
                    controller.AddList(data);
                    SelectObj.SetActive(true);
                }
                else
                {
                    IsSelect = false;
                    SelectBalloonObj.SetActive(false);
                    controller.RemoveList(data);
                    SelectObj.SetActive(false);
                }
            }).AddTo(this);

        //詳細
        DetailBtn.OnClick.AsObservable().Where(x => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)).Subscribe(_ =>
            {
                var obj = Instantiate(WeaponDetailPopup);
                var tmp = obj.GetComponent<RectTransform>();
                tmp.SetParent(Singleton<GameUIManager>.Instance.Canvas.GetComponent<UIController>().contentLayer.transform);
                tmp.localPosition = Vector3.zero;
                tmp.localScale = Vector3.one;
                tmp.sizeDelta = Vector2.zero;

                var com = obj.GetComponent<WeaponDetailPopupController>();
                // UpdateListUI is the popup's callback and receives the updated weapon data.
                com.InitUserWeapon(my_weapon_data, false, true, UpdateListUI);
            }).AddTo(this);
    }

    /// <summary>
    /// Takes the updated data and favorite icon from the detail popup and recomputes the blocked
    /// state. A selected row is then deselected and removed from the sale list through RemoveList.
    /// </summary>
    private void UpdateListUI(UserWeaponData data)
    {
        my_weapon_data = data;
        weaponIconController.SetFavoriteIcon(data);

        SetDisable();

        if (IsSelect)
        {
            IsSelect = false;
            SelectBalloonObj.SetActive(false);
            CtrlList.RemoveList(data);
            SelectObj.SetActive(false);
        }
    }

    public void SetFocusImage(bool isActive)
    {
        SelectObj.SetActive(isActive);
    }

    public void SetDisable()
    {
        // The overlay shows for equipped, refine_disabled or favorite weapons, but only favorites
        // lose interactivity; equipped ones stay tappable and the tap handler returns early.
        Disabled.SetActive(my_weapon_data.GetEquipUnitUniqueID() != 0 || my_weapon_data.refine_disabled || my_weapon_data.favorite == 1);
        if (my_weapon_data.favorite == 1)
        {
            thisBtn.Interactible = false;
        }
        else
        {
            thisBtn.Interactible = true;
        }
    }

    /// <summary>
    /// With a full tray, unselected rows get the overlay, while selected rows keep their normal
    /// state so they can still be deselected.
    /// </summary>
    public void SetMaxSelectWeapon()
    {
        Disabled.SetActive(!IsSelect);
        if (IsSelect)
        {
            SetDisable();
        }
    }
}
