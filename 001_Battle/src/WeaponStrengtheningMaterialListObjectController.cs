/*
 * Drives one row of the material picker. It fills the row from the weapon's master data and
 * parameters, and a tap adds the weapon to or removes it from the shared
 * WeaponStrengtheningController list. A per-frame subscription greys the row out when the list is
 * full, the weapon is equipped, the controller rejects it, or it is refine-disabled or a
 * favourite. The detail button opens a popup whose callback, UpdateListUI, replaces the row's data
 * and drops it from the selection.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using UnityEngine.UI;

public class WeaponStrengtheningMaterialListObjectController : WeaponListObjectController
{
	public LimitingDistanceClick thisBtn;

	/// <summary>
	/// True while this row's weapon is in the controller's list; the tap handler and UpdateListUI
	/// keep it in step with SelectObj.
	/// </summary>
	public bool MySelectStatus;

	public GameObject SelectObj;

	public GameObject Disabled;

	private WeaponStrengtheningController CtrlList;

	/// <summary>
	/// Result of the last full-list, equipped and NonSelect check; it is not recomputed while the
	/// weapon is selected.
	/// </summary>
	private bool MaxSelectNumFlag;

	public void Init(UserWeaponData data, WeaponStrengtheningController controller)
	{
		base.my_weapon_data = data;
		CtrlList = controller;
		this.UpdateAsObservable().Subscribe(delegate
		{
			if (!(controller == null) && base.my_weapon_data != null)
			{
				// Selected weapons skip this check, so the pick that fills the list does not grey
				// out its own row.
				if (!controller.IsSelect(base.my_weapon_data))
				{
					if (controller.StrengtheningList.Count >= controller.MaxSelectNum || data.GetEquipUnitUniqueID() != 0L || controller.NonSelect(base.my_weapon_data))
					{
						Disabled.SetActive(value: true);
						MaxSelectNumFlag = true;
					}
					else
					{
						Disabled.SetActive(value: false);
						MaxSelectNumFlag = false;
					}
				}
				if (MaxSelectNumFlag || base.my_weapon_data.refine_disabled || base.my_weapon_data.favorite == 1)
				{
					Disabled.SetActive(value: true);
				}
				else
				{
					Disabled.SetActive(value: false);
				}
				// This block runs last each frame and decides the button's interactivity; the
				// Disabled state set just above stays. Favorite weapons can never be tapped.
				if (base.my_weapon_data.favorite == 1)
				{
					thisBtn.Interactible = false;
					Disabled.SetActive(value: true);
				}
				else
				{
					thisBtn.Interactible = true;
				}
			}
		}).AddTo(this);
		// Sets the starting state before the first Update tick; the per-frame subscription then
		// recomputes Disabled from the list state.
		if (data.refine_disabled || data.favorite == 1)
		{
			Disabled.SetActive(value: true);
		}
		else
		{
			Disabled.SetActive(value: false);
		}
		if (data.favorite == 1)
		{
			thisBtn.Interactible = false;
			Disabled.SetActive(value: true);
		}
		else
		{
			thisBtn.Interactible = true;
			Disabled.SetActive(value: false);
		}
		if (controller.IsSelect(base.my_weapon_data))
		{
			MySelectStatus = true;
			SelectObj.SetActive(value: true);
		}
		WeaponDataModel weaponDataModel = CacheManager.WeaponMasterData[data.weapon_id.ToString()];
		WeaponParameter weaponParameter = ComboExtensions.GetWeaponParameter(data.weapon_id, data.level, data.awakening);
		WeaponAllData weaponAllData = ComboExtensions.GetWeaponAllData(data.weapon_id, data.level, data.awakening);
		base.weaponIconController.SetAll(weaponDataModel, data);
		base.weaponIconController.UpdateColor();
		base.WeaponNameText.text = weaponDataModel.name.ToString();
		// Master entries with job -1 show a fixed 1/1 instead of level over the rarity's maxlv.
		if (weaponDataModel.job != -1)
		{
			base.LvText.text = data.level + "/" + CacheManager.WeaponRarityMasterData[weaponDataModel.rarity.ToString()].maxlv;
		}
		else
		{
			base.LvText.text = "1/1";
		}
		base.HpValueText.text = "+" + weaponParameter.HP;
		base.AtkValueText.text = "+" + weaponParameter.Atk;
		base.AgiValueText.text = "+" + weaponParameter.Agi;
		base.LightLvText.text = "+" + ComprehensiveExtensions.GetWeaponPoint(data).ToString();
		if (weaponDataModel.stack_id != 0)
		{
			base.StackNameText.text = CacheManager.StackMasterData[weaponDataModel.stack_id.ToString()].stack_name.ToString();
			int stackIndex = 0;
			// Shows one icon per active stack, each loading the same image for the ability's ID.
			for (int i = 0; i < weaponAllData.ActiveStackAbility.Stack; i++)
			{
				StackIcons[stackIndex].gameObject.SetActive(value: true);
				StackIcons[stackIndex].GetComponent<UIAssetLoadController>().Load("/Image/icon/Stack/gs" + weaponAllData.ActiveStackAbility.ID.Complete(4) + "_tex");
				stackIndex++;
			}
		}
		else
		{
			base.StackNameText.text = string.Empty;
		}
		if (weaponDataModel.main_weapon_skill_id != 0)
		{
			base.MainWeaponSkillNameText.text = CacheManager.WeaponMainSkillBaseMasterData[weaponDataModel.main_weapon_skill_id.ToString()].name;
		}
		else
		{
			base.MainWeaponSkillNameText.text = string.Empty;
		}
		if (weaponDataModel.sub_weapon_skill_id != 0)
		{
			// The sub-skill name is looked up by skill id and then by the weapon's upgrade_rank.
			base.SubWeaponSkillNameText.text = CacheManager.WeaponSubSkillMasterData[weaponDataModel.sub_weapon_skill_id.ToString()][data.upgrade_rank.ToString()].name;
		}
		else
		{
			base.SubWeaponSkillNameText.text = string.Empty;
		}
		// Opening details is blocked while the controller reports IsMakeList, and by the same
		// Escape and multi-touch filter as the tap button.
		DetailBtn.OnClick.AsObservable().Where((Unit x) => !controller.IsMakeList && (!Input.GetKey(KeyCode.Escape) && Input.touchCount < 2) ? true : false).Subscribe(delegate
		{
			if (!(base.my_weapon_data == null))
			{
				GameObject gameObject = UnityEngine.Object.Instantiate(base.WeaponDetailPopup);
				RectTransform popupRect = gameObject.GetComponent<RectTransform>();
				popupRect.SetParent(Singleton<GameUIManager>.Instance.Canvas.GetComponent<UIController>().contentLayer.transform);
				popupRect.localPosition = Vector3.zero;
				popupRect.localScale = Vector3.one;
				popupRect.sizeDelta = Vector2.zero;
				gameObject.GetComponent<WeaponDetailPopupController>().InitUserWeapon(base.my_weapon_data, false, true, UpdateListUI);
			}
		}).AddTo(this);
		thisBtn.OnClick.AsObservable().Where((Unit x) => !controller.NonSelect(data) && !controller.IsMakeList && (!Input.GetKey(KeyCode.Escape) && Input.touchCount < 2) ? true : false).Subscribe(delegate
		{
			// Equipped weapons are ignored; a new pick is added only if the list has room, while
			// removal needs no check.
			if (!(base.my_weapon_data == null) && data.GetEquipUnitUniqueID() == 0L)
			{
				if (!MySelectStatus)
				{
					if (controller.StrengtheningList.Count < controller.MaxSelectNum)
					{
						Singleton<CriSoundManager>.Instance.PlaySystemSE("TapSoundSE", CriSoundModel.buttonNameDic[SE_NAME.SELECT]);
						MySelectStatus = true;
						controller.AddStrengtheningList(base.my_weapon_data);
						SelectObj.SetActive(value: true);
					}
				}
				else
				{
					Singleton<CriSoundManager>.Instance.PlaySystemSE("TapSoundSE", CriSoundModel.buttonNameDic[SE_NAME.SELECT]);
					MySelectStatus = false;
					controller.RemoveStrengtheningList(base.my_weapon_data);
					SelectObj.SetActive(value: false);
				}
			}
		}).AddTo(this);
	}

	/// <summary>
	/// Called by the detail popup with the weapon's data; a selected row is deselected and removed
	/// from the list, so a weapon changed in the popup has to be picked again.
	/// </summary>
	private void UpdateListUI(UserWeaponData data)
	{
		base.my_weapon_data = data;
		base.weaponIconController.SetFavoriteIcon(data);
		if (MySelectStatus)
		{
			Singleton<CriSoundManager>.Instance.PlaySystemSE("TapSoundSE", CriSoundModel.buttonNameDic[SE_NAME.SELECT]);
			MySelectStatus = false;
			CtrlList.RemoveStrengtheningList(base.my_weapon_data);
			SelectObj.SetActive(value: false);
		}
	}
}
