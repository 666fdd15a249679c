/*
 * Shows the weapon equipped in one slot of a unit and lets the player remove it or open its detail
 * popup. Set stores the weapon, slot, unit id and two callbacks. BaseStatusSet then fills the
 * texts, icon and stack icons from master data, and BaseStatusSetEmpty blanks them. The button
 * handlers are wired once in Awake and read whatever Set last stored. A removal clears the panel
 * only after the server accepts it, and the detail popup is handed UpdateListUI to report changes
 * back.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Events;
using System.Linq;
using System;
using UniRx;

public class WeaponListBaseDetailController : MonoBehaviour {

	public WeaponIconController weaponIconController;
	public Text WeaponNameText;
	public Text LvText;
	public Text HpValueText;
	public Text AtkValueText;
	public Text AgiValueText;
	public Text MainWeaponSkillNameText;
	public Text SubWeaponSkillNameText;
    public LimitingDistanceClick RemoveBtn;
    public LimitingDistanceClick DetailBtn;
    public UserWeaponData my_weapon_data;
    public long my_unit_unique_id;
    public EquipWeaponType now_slot;
    /// <summary>
    /// These callbacks come from Set and run after a successful removal, MultiAction first and then
    /// EquipAction.
    /// </summary>
    private Action EquipAction;
    private Action MultiAction;

    public GameObject WeaponDetailPopup;
    public Text LightLvText;
    public Text StackNameText;
    public RawImage[] StackIcons = new RawImage[5];


    void Awake()
    {

        // A click counts only with fewer than two touches, Escape not held and no tutorial step 2
        // to 4 running.
        Observable.Where<UniRx.Unit>(UnityEventExtensions.AsObservable(RemoveBtn.OnClick), x => (Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape) && !isTutorial()))
            .Subscribe(_ =>
            {
                // Until Set gives a weapon, clicks do nothing.
                if (my_weapon_data == null)
                {
                    return;
                }
                
                Singleton<CriSoundManager>.Instance.PlaySystemSE("TapSoundSE", CriSoundModel.buttonNameDic[SE_NAME.SET_ACCESSORY]);

                var query = new Dictionary<string, string>();
                // The request targets the unit recorded on the weapon itself rather than
                // my_unit_unique_id, and sends uwid 0 for the current slot.
                query.Add("user_unit_id", my_weapon_data.GetEquipUnitUniqueID().ToString());
                query.Add("uwid", "0");
                query.Add("slot", ((int)now_slot).ToString());
                // The callback runs only when the request returns without error; on failure the
                // panel keeps showing the weapon.
                StartCoroutine(Singleton<WeaponNetworkController>.Instance.EquipWeapon(query, () =>
                {

                    if (MultiAction != null)
                    {
                        MultiAction();
                    }
                    if (EquipAction != null)
                    {
                        EquipAction();
                    }
                    BaseStatusSetEmpty();
                }));
            }).AddTo(this);



        Observable.Where<UniRx.Unit>(UnityEventExtensions.AsObservable(DetailBtn.OnClick), x => (Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape) && !isTutorial()))
            .Subscribe(_ =>{

                if (my_weapon_data == null)
                {
                    return;
                }

                GameObject PopupObject = (GameObject)Instantiate(WeaponDetailPopup);
                RectTransform rt = PopupObject.GetComponent<RectTransform>();
                // The popup goes under the UI controller's content layer, at its origin with unit
                // scale and zero size delta.
                rt.SetParent(Singleton<GameUIManager>.Instance.Canvas.GetComponent<UIController>().contentLayer.transform);
                rt.localPosition = Vector3.zero;
                rt.localScale = Vector3.one;
                rt.sizeDelta = Vector2.zero;
				WeaponDetailPopupController com = PopupObject.GetComponent<WeaponDetailPopupController> ();

                // The second InitUserWeapon argument is false for the main slot and true for any
                // other slot, and UpdateListUI is handed over as its callback.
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
    /// Stores the weapon data handed back and refreshes only the favorite mark; the names and stats
    /// already shown stay as they were.
    /// </summary>
    private void UpdateListUI(UserWeaponData data)
    {
        my_weapon_data = data;

        weaponIconController.SetFavoriteIcon(data);
    }


    /// <summary>
    /// Only stores state; nothing is drawn until BaseStatusSet or BaseStatusSetEmpty is called.
    /// </summary>
    public void Set(UserWeaponData data, EquipWeaponType slot, long unit_unique_id
                     ,Action equipAction, Action multiAction)
    {
        my_weapon_data = data;
        now_slot = slot;
        EquipAction = equipAction;
        MultiAction = multiAction;
        my_unit_unique_id = unit_unique_id;
    }

    /// <summary>
    /// Needs my_weapon_data set and its weapon_id present in CacheManager.WeaponMasterData; the
    /// stats come from GetWeaponAllData using the weapon's level and awakening.
    /// </summary>
    public void BaseStatusSet()
    {
        WeaponDataModel my_weapon_model = CacheManager.WeaponMasterData[my_weapon_data.weapon_id.ToString()];
        WeaponAllData AllData = my_weapon_data.weapon_id.GetWeaponAllData(my_weapon_data.level, my_weapon_data.awakening);

        weaponIconController.gameObject.SetActive(true);
        weaponIconController.SetAll(my_weapon_model, my_weapon_data, true, true, true);
        weaponIconController.UpdateColor(null, false);

        WeaponNameText.text = my_weapon_model.name.ToString();
        LightLvText.text = "+" + my_weapon_data.GetWeaponPoint().ToString();


        // Every icon is hidden first so that icons from a previously shown weapon do not remain.
        for (int index = 0; index < StackIcons.Length; index++)
        {
            StackIcons[index].gameObject.SetActive(false);
        }


        if (my_weapon_model.stack_id != 0)
        {
            StackNameText.text = CacheManager.StackMasterData[my_weapon_model.stack_id.ToString()].stack_name.ToString();;
            // Shows the first Stack icons, all with the same texture: Stack 2 turns on icons 0 and
            // 1 and leaves 2 to 4 hidden. Stack must not exceed StackIcons.Length.
            for (int index = 0; index < AllData.ActiveStackAbility.Stack; index++)
            {
                StackIcons[index].gameObject.SetActive(true);
                StackIcons[index].GetComponent<UIAssetLoadController>().Load(
                    "/Image/icon/Stack/gs" + AllData.ActiveStackAbility.ID.Complete(4) + "_tex", false);
            }
        }
        else
        {
            StackNameText.text = string.Empty;
        }


        // A job of -1 skips the rarity lookup and shows a fixed 1/1.
        if (my_weapon_model.job != -1)
        {
            LvText.text = my_weapon_data.level.ToString() + "/" 
                + CacheManager.WeaponRarityMasterData[my_weapon_model.rarity.ToString()].maxlv.ToString();
        }
        else
        {
            LvText.text = "1/1";
        }

        // The main slot shows parameters; any other slot shows sub_parameters.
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
            // Sub skill names are looked up by skill id and then by the weapon's upgrade_rank.
            SubWeaponSkillNameText.text = CacheManager.WeaponSubSkillMasterData[my_weapon_model.sub_weapon_skill_id.ToString()][my_weapon_data.upgrade_rank.ToString()].name;
        }
        else
        {
            SubWeaponSkillNameText.text = string.Empty;
        }
    }


    /// <summary>
    /// Hides the icon and clears the names and the stack display; the level, stat and LightLv texts
    /// keep their old values.
    /// </summary>
    public void BaseStatusSetEmpty()
    {
        weaponIconController.gameObject.SetActive(false);
        WeaponNameText.text = string.Empty;
        MainWeaponSkillNameText.text = string.Empty;
        SubWeaponSkillNameText.text = string.Empty;

        StackNameText.text = string.Empty;
        for (int index = 0; index < StackIcons.Length; index++)
        {
            StackIcons[index].gameObject.SetActive(false);
        }
    }

    bool isTutorial()
    {
        // The buttons are blocked while tutoArtifact is 2, 3 or 4.
        if (Singleton<GameDataManager>.Instance.userData.tutoArtifact >= 2 && Singleton<GameDataManager>.Instance.userData.tutoArtifact <= 4)
            return true;
        else
            return false;
    }
}
