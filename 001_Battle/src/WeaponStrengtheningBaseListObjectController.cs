/*
 * Fills one row of the base-weapon list on the strengthening screen from a user weapon. It shows
 * the disabled overlay when refining is disabled, along with the icon, name, level, parameter
 * bonuses, stack icons and skill names. The detail button opens a weapon detail popup, whose
 * callback swaps in updated data and refreshes the favorite icon. Tapping the row plays a sound,
 * then calls unityAction and action in that order.
 */
using UnityEngine;
using System.Collections;
using System.Linq;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.UI;
using UniRx;

public class WeaponStrengtheningBaseListObjectController : WeaponListObjectController
{
    public LimitingDistanceClick thisBtn;
    public GameObject Disabled;

    public void Init(UserWeaponData data, System.Action action , UnityAction<UserWeaponData, bool, bool> unityAction)
    {
        //データセット
        my_weapon_data = data;

        if (data.refine_disabled == true)
        {
            Disabled.SetActive(true);
        }
        else
        {
            Disabled.SetActive(false);
        }

        //キャッシュと計算値取得
        WeaponDataModel _tmpData = CacheManager.WeaponMasterData[data.weapon_id.ToString()];
        WeaponParameter _tmpWeaponParameter = ComboExtensions.GetWeaponParameter(data.weapon_id, data.level, data.awakening);
        WeaponAllData weaponAllData = ComboExtensions.GetWeaponAllData(data.weapon_id, data.level, data.awakening);

        weaponIconController.SetAll(_tmpData, data, true, true, true);
        weaponIconController.UpdateColor();

        //0行目
        WeaponNameText.text = _tmpData.name.ToString();
        // A job of -1 always shows "1/1". Otherwise the level is shown over the rarity's maxlv;
        // for example, level 12 with maxlv 40 shows "12/40".
        if (_tmpData.job != -1)
        {
            LvText.text = data.level.ToString() + "/" + CacheManager.WeaponRarityMasterData[_tmpData.rarity.ToString()].maxlv.ToString();
        }
        else
        {

            LvText.text = "1/1";
        }

        //1行目
        HpValueText.text = "+" + _tmpWeaponParameter.HP;
        AtkValueText.text = "+" + _tmpWeaponParameter.Atk;
        AgiValueText.text = "+" + _tmpWeaponParameter.Agi;
        LightLvText.text = "+" + ComprehensiveExtensions.GetWeaponPoint(data).ToString();


        //スタックLvより取得
        if (_tmpData.stack_id != 0)
        {
            StackNameText.text = CacheManager.StackMasterData[_tmpData.stack_id.ToString()].stack_name.ToString();

            int tmpIconNum = 0;
            // One icon is enabled per active stack; Stack 3 enables StackIcons[0] to [2], all
            // loading the same image. StackIcons needs at least Stack entries. Icons past that
            // count are left as they were.
            for (int i = 0; i < weaponAllData.ActiveStackAbility.Stack; i++)
            {
                StackIcons[tmpIconNum].gameObject.SetActive(true);
                StackIcons[tmpIconNum].GetComponent<UIAssetLoadController>().Load("/Image/icon/Stack/gs" + weaponAllData.ActiveStackAbility.ID.Complete(4) + "_tex", false, true);
                tmpIconNum++;
            }
        }
        else
        {
            StackNameText.text = string.Empty;
        }

        if (_tmpData.main_weapon_skill_id != 0)
        {
            MainWeaponSkillNameText.text = CacheManager.WeaponMainSkillBaseMasterData[_tmpData.main_weapon_skill_id.ToString()].name;
        }
        else
        {
            MainWeaponSkillNameText.text = string.Empty;
        }

        if (_tmpData.sub_weapon_skill_id != 0)
        {
            // The sub skill is looked up by skill id first, then by the weapon's upgrade_rank.
            SubWeaponSkillNameText.text = CacheManager.WeaponSubSkillMasterData[_tmpData.sub_weapon_skill_id.ToString()][data.upgrade_rank.ToString()].name;
        }
        else
        {
            SubWeaponSkillNameText.text = string.Empty;
        }


        //詳細ボタンイベント
        DetailBtn.OnClick.AsObservable().Where(x => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)).Subscribe(_ =>
        {
            if (my_weapon_data == null) return;

            //ポップアップ作成
            var popUp = Instantiate(WeaponDetailPopup);
            var rect = popUp.GetComponent<RectTransform>();
            // The popup is parented to the UI content layer and its local position, scale and size
            // delta are reset.
            rect.SetParent(Singleton<GameUIManager>.Instance.Canvas.GetComponent<UIController>().contentLayer.transform);
            rect.localPosition = Vector3.zero;
            rect.localScale = Vector3.one;
            rect.sizeDelta = Vector2.zero;

            //コントローラーに情報を渡し、スタック、スキルの説明文を作成
            var tmpController = popUp.GetComponent<WeaponDetailPopupController>();
            tmpController.InitUserWeapon(my_weapon_data, false, true, updateWeaponData =>
            {
                // Replacing my_weapon_data means later detail and row taps see the updated weapon.
                UpdateListUI(updateWeaponData);
            });

        }).AddTo(this);

        thisBtn.OnClick.AsObservable().Where(x => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)).Subscribe(_ =>
        {
            if (my_weapon_data == null) return;

            Singleton<CriSoundManager>.Instance.PlaySystemSE("TapSoundSE", CriSoundModel.buttonNameDic[SE_NAME.OK_SMALL]);

            // This passes the data given to Init, not my_weapon_data, with both flags false, and
            // action runs after it.
            unityAction(data,false,false);
            action();


        }).AddTo(this);

    }

    void UpdateListUI(UserWeaponData data)
    {
        my_weapon_data = data;
        weaponIconController.SetFavoriteIcon(data);
    }
}
