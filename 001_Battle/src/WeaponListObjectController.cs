/*
 * Fills one row of a weapon list from the user's weapon data and master data, then lets the player
 * equip that weapon or open its details. Init does everything in one pass: it stores the weapon,
 * slot, unit id and callbacks, writes the texts and stack icons, and subscribes both buttons. The
 * equip handler opens a change popup and gives it the unit, the slot, the weapon now in that slot
 * (or null), this row's weapon and the two callbacks. The detail popup is handed UpdateListUI,
 * which keeps the stored weapon current for later clicks.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Events;
using System;
using UniRx;


public class WeaponListObjectController : MonoBehaviour{

	public WeaponIconController weaponIconController;
	public Text WeaponNameText;
	public Text LvText;
	public Text HpValueText;
	public Text AtkValueText;
	public Text AgiValueText;
	public Text MainWeaponSkillNameText;
	public Text SubWeaponSkillNameText;
    public LimitingDistanceClick EquipBtn;
    public LimitingDistanceClick DetailBtn;
    public UserWeaponData my_weapon_data;
    public EquipWeaponType now_slot;
    public long my_unit_unique_id;
    public Action multi_action;
    /// <summary>
    /// Init stores these callbacks and passes them on unchanged, MultiAction before EquipAction, to
    /// the equip change popup.
    /// </summary>
    private Action EquipAction;
    private Action MultiAction;

    public GameObject WeaponDetailPopup;
    public GameObject WeaponEquipChangePopup;
    public Text LightLvText;
    public Text StackNameText;
    public RawImage[] StackIcons = new RawImage[5];


	/// <summary>
	/// Requires data to be non-null and present in CacheManager.WeaponMasterData, since its fields
	/// are read before any check. The click handlers are set up here, so the buttons do nothing
	/// until Init runs.
	/// </summary>
	public void Init(UserWeaponData data, EquipWeaponType slot, long unit_unique_id
                     ,Action equipAction, Action multiAction)
    {
        my_weapon_data = data;
        now_slot = slot;
        my_unit_unique_id = unit_unique_id;
        EquipAction = equipAction;
        MultiAction = multiAction;

		WeaponDataModel my_weapon_model = CacheManager.WeaponMasterData[data.weapon_id.ToString()];
        WeaponAllData AllData = data.weapon_id.GetWeaponAllData(data.level,data.awakening);
        weaponIconController.SetAll(my_weapon_model, data, true, true, true);
        weaponIconController.UpdateColor(null, false);
        WeaponNameText.text = my_weapon_model.name.ToString();
        LightLvText.text = "+" + data.GetWeaponPoint().ToString();

        if (my_weapon_model.stack_id != 0)
        {
            StackNameText.text = CacheManager.StackMasterData[my_weapon_model.stack_id.ToString()].stack_name.ToString();
            // This loop only turns icons on, never off. With Stack 2, icons 0 and 1 show the stack
            // texture and icons 2 to 4 keep their prefab state. Stack must not exceed
            // StackIcons.Length.
            int index = 0;
            for (int i = 0; i < AllData.ActiveStackAbility.Stack; i++)
            {
                StackIcons[index].gameObject.SetActive(true);
                StackIcons[index].GetComponent<UIAssetLoadController>().Load(
                    "/Image/icon/Stack/gs" + AllData.ActiveStackAbility.ID.Complete(4) + "_tex",false);
                index++;
            }
        }
        else
        {
            StackNameText.text = string.Empty;
        }


        // A job of -1 shows a fixed 1/1 without reading the rarity table; otherwise the maximum
        // comes from the rarity's maxlv.
        if (my_weapon_model.job != -1)
        {
            LvText.text = data.level.ToString() + "/" 
                + CacheManager.WeaponRarityMasterData[my_weapon_model.rarity.ToString()].maxlv.ToString();
        }
        else
        {
            LvText.text = "1/1";
        }

        // Main slot rows show parameters; sub slot rows and any other slot show sub_parameters.
        if (now_slot == EquipWeaponType.MAIN_WEAPON)
        {
            HpValueText.text = "+" + AllData.parameters.HP.ToString();
            AtkValueText.text = "+" + AllData.parameters.Atk.ToString();
            AgiValueText.text = "+" + AllData.parameters.Agi.ToString();
        }
        else
        {
            HpValueText.text = "+" + AllData.sub_parameters.HP.ToString();
            AtkValueText.text = "+" + AllData.sub_parameters.Atk.ToString();
            AgiValueText.text = "+" + AllData.sub_parameters.Agi.ToString();
        }

        if (my_weapon_model.main_weapon_skill_id != 0)
        {
            MainWeaponSkillNameText.text = CacheManager.WeaponMainSkillBaseMasterData[my_weapon_model.main_weapon_skill_id.ToString()].name;
        }
        else
        {
            MainWeaponSkillNameText.text = string.Empty;
        }

        if (my_weapon_model.sub_weapon_skill_id != 0)
        {
            // The sub skill name depends on both the skill id and the weapon's upgrade_rank.
            SubWeaponSkillNameText.text = CacheManager.WeaponSubSkillMasterData[my_weapon_model.sub_weapon_skill_id.ToString()][data.upgrade_rank.ToString()].name;
        }
        else
        {
            SubWeaponSkillNameText.text = string.Empty;
        }


        // This uses the same click filter as the detail button: fewer than two touches, Escape not
        // held and not in tutorial steps 2 to 4.
        Observable.Where<UniRx.Unit>(UnityEventExtensions.AsObservable(EquipBtn.OnClick), x => (Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape) && !isTutorial()))
            .Subscribe(_ =>
            {
                if (my_weapon_data == null)
                {
                    return;
                }

                GameObject PopupObject = (GameObject)Instantiate(WeaponEquipChangePopup);
                RectTransform rt = PopupObject.GetComponent<RectTransform>();
                // Unlike the detail popup, the equip popup is parented straight to the canvas
                // rather than to its content layer.
                rt.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
                rt.localPosition = Vector3.zero;
                rt.localScale = Vector3.one;
                rt.sizeDelta = Vector2.zero;
                WeaponChangeEquipController com = PopupObject.GetComponent<WeaponChangeEquipController>();

                if (now_slot == EquipWeaponType.MAIN_WEAPON)
                {
                    // The unit's first main weapon id tells what is equipped now. An id of 0 means
                    // the slot is empty and null is passed as the current weapon; otherwise the id
                    // is looked up in userWeaponData.
                    if (Singleton<GameDataManager>.Instance.userUnitData.Data[my_unit_unique_id].main_weapon_ids[0] != 0)
                    {
                        com.Init(Singleton<GameDataManager>.Instance.userUnitData.Data[my_unit_unique_id]
                               , now_slot
                               , Singleton<GameDataManager>.Instance.userWeaponData.Data[Singleton<GameDataManager>.Instance.userUnitData.Data[my_unit_unique_id].main_weapon_ids[0]]
                               , my_weapon_data
                               , MultiAction
                               , EquipAction);
                    }
                    else
                    {
                        com.Init(Singleton<GameDataManager>.Instance.userUnitData.Data[my_unit_unique_id]
                               , now_slot
                               , null
                               , my_weapon_data
                               , MultiAction
                               , EquipAction);

                    }
                }
                else if(now_slot == EquipWeaponType.SUB_WEAPON)
                {
                    // The same rule applies to the sub slot, using the first sub weapon id.
                    if (Singleton<GameDataManager>.Instance.userUnitData.Data[my_unit_unique_id].sub_weapon_ids[0] != 0)
                    {
                        com.Init(Singleton<GameDataManager>.Instance.userUnitData.Data[my_unit_unique_id]
                               , now_slot
                               , Singleton<GameDataManager>.Instance.userWeaponData.Data[Singleton<GameDataManager>.Instance.userUnitData.Data[my_unit_unique_id].sub_weapon_ids[0]]
                               , my_weapon_data
                               , MultiAction
                               , EquipAction);
                    }
                    else
                    {
                        com.Init(Singleton<GameDataManager>.Instance.userUnitData.Data[my_unit_unique_id]
                               , now_slot
                               , null
                               , my_weapon_data
                               , MultiAction
                               , EquipAction);

                    }
                }

            }).AddTo(this);



        Observable.Where<UniRx.Unit>(UnityEventExtensions.AsObservable(DetailBtn.OnClick), x => (Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape) && !isTutorial()))
            .Subscribe(_ =>{

                if (my_weapon_data == null)
                {
                    return;
                }
                GameObject PopupObject = (GameObject)Instantiate(WeaponDetailPopup);
                RectTransform rt = PopupObject.GetComponent<RectTransform>();
                rt.SetParent(Singleton<GameUIManager>.Instance.Canvas.GetComponent<UIController>().contentLayer.transform);
				rt.localPosition = Vector3.zero;
                rt.localScale = Vector3.one;
                rt.sizeDelta = Vector2.zero;
				WeaponDetailPopupController com = PopupObject.GetComponent<WeaponDetailPopupController> ();

                // The main slot passes false as the second InitUserWeapon argument and every other
                // slot passes true; UpdateListUI is given as the callback.
                if (now_slot == EquipWeaponType.MAIN_WEAPON)
                {
					com.InitUserWeapon (my_weapon_data, false, true, UpdateListUI);
                }
                else
                {
					com.InitUserWeapon (my_weapon_data, true, true, UpdateListUI);
                }
            }).AddTo(this);
    }


    /// <summary>
    /// Keeps the row's stored weapon in step with the popup and redraws only the favorite mark; the
    /// other texts are not refreshed.
    /// </summary>
    private void UpdateListUI(UserWeaponData data)
    {
        my_weapon_data = data;

        weaponIconController.SetFavoriteIcon(data);
    }

    //Tutorial
    bool isTutorial()
    {
        // Returns true while tutoArtifact is 2, 3 or 4, which blocks both buttons.
        if (Singleton<GameDataManager>.Instance.userData.tutoArtifact >= 2 && Singleton<GameDataManager>.Instance.userData.tutoArtifact <= 4)
            return true;
        else
            return false;
    }
}
