/*
 * Drives one weapon row on the exchange material selection screen, bound to a user weapon and the
 * WeaponExchangeMaterialController that owns the selection. Init fills the icon, level, stats and
 * skill texts, sets the row's disabled state once, and then re-evaluates it every frame from the
 * controller's selection count, the equip state, refine_disabled and the favorite flag. Tapping
 * the row adds it to or removes it from the controller's selection and shows its order number from
 * GetMyNum. The detail button opens a popup whose callback, UpdateListUI, swaps in the returned
 * data and deselects the row.
 */
using UnityEngine;
using System.Collections;
using UniRx;
using UniRx.Triggers;
using UnityEngine.UI;

/// <summary>
/// 武器一覧画面の武器オブジェクトコントローラ
/// </summary>
public class WeaponExchangeListObjectController : WeaponListObjectController
{
    public LimitingDistanceClick thisBtn;
    /// <summary>
    /// クリック時、選択状態にする画像
    /// </summary>
    public GameObject SelectObj;

    /// <summary>
    /// 選択順にセットされる数字のオブジェクト
    /// </summary>
    public GameObject SelectNumObj;

    /// <summary>
    /// 選択順の数字テキスト
    /// </summary>
    public Text SelectNumText;

    /// <summary>
    /// 選択状態かどうか
    /// </summary>
    public bool IsSelect = false;

    public GameObject Disabled;

    /// <summary>
    /// Kept from Init so UpdateListUI, which only receives the weapon data, can remove the row from
    /// the controller's selection.
    /// </summary>
    private WeaponExchangeMaterialController CtrlList;

    /// <summary>
    /// True when the controller's selection is full or the weapon is equipped; the per-frame check
    /// combines it with refine_disabled and the favorite flag.
    /// </summary>
    private bool MaxSelectNumFlag = false;

    /// <summary>
    /// WeaponListObjectController制御
    /// 生成された武器の情報を保持, UI制御追加
    /// </summary>
    public void Init(UserWeaponData data, WeaponExchangeMaterialController controller)
    {
        my_weapon_data = data;
        CtrlList = controller;

        // 武器データ取得
        var weaponDataModel = CacheManager.WeaponMasterData[data.weapon_id.ToString()];

        WeaponParameter weaponParameter = ComboExtensions.GetWeaponParameter(data.weapon_id, data.level, data.awakening);
        WeaponAllData weaponAllData = ComboExtensions.GetWeaponAllData(data.weapon_id, data.level, data.awakening);

        // Updateでボタンの状態を見る
        this
            .UpdateAsObservable()
            .Subscribe(_ =>
            {
                if(my_weapon_data == null || controller == null) return;

                // A selected row skips the check, so its disabled cover is not recalculated while
                // it is selected.
                if(controller.IsSelect(my_weapon_data)) return;

                if(controller.ExchangeWeaponList.Count >= controller.MaxSelectNum || data.GetEquipUnitUniqueID() != 0)
                {
                    Disabled.SetActive(true);
                    MaxSelectNumFlag = true;
                }
                else
                {
                    Disabled.SetActive(false);
                    MaxSelectNumFlag = false;
                }

                // The next block decides the final Disabled state and the favorite check after it
                // decides the taps; MaxSelectNumFlag itself is left unchanged.
                if(MaxSelectNumFlag || my_weapon_data.refine_disabled || my_weapon_data.favorite == 1)
                {
                    Disabled.SetActive(true);
                }
                else
                {
                    Disabled.SetActive(false);
                }
                if (my_weapon_data.favorite == 1)
                {
                    thisBtn.Interactible = false;
                    Disabled.SetActive(true);
                }
                else
                {
                    thisBtn.Interactible = true;
                }
                
            })
            .AddTo(this);
            
        // These are the same checks the per-frame subscription runs, applied once so the row has a
        // state before its first Update.
        if(controller.ExchangeWeaponList.Count >= controller.MaxSelectNum || data.GetEquipUnitUniqueID() != 0)
        {
            Disabled.SetActive(true);
            MaxSelectNumFlag = true;
        }
        else
        {
            Disabled.SetActive(false);
            MaxSelectNumFlag = false;
        }

        if(data.refine_disabled || data.favorite == 1)
        {
            Disabled.SetActive(true);
        }
        else
        {
            Disabled.SetActive(false);
        }
        if (data.favorite == 1)
        {
            thisBtn.Interactible = false;
            Disabled.SetActive(true);
        }
        else
        {
            thisBtn.Interactible = true;
            Disabled.SetActive(false);
        }

        // 選択状態の時は、
        if (controller.IsSelect(data))
        {
            IsSelect = true;

            // 選択状態の時の画像ON
            SelectObj.SetActive(true);

            // 選択順の数字ON
            SelectNumObj.SetActive(true);

            // 順番の数字を入れる
            SelectNumText.text = controller.GetMyNum(data).ToString();
        }

        // アイコンの生成
        weaponIconController.SetAll(weaponDataModel, data, true, true, true);
        weaponIconController.UpdateColor(null, false);

        // 名前設定
        WeaponNameText.text = weaponDataModel.name.ToString();

        // Lvを設定
        if(weaponDataModel.job != -1)
        {
            // Non-job weapons (job -1) always show "1/1"; otherwise the level is shown against the
            // rarity's max level, for example level 20 of 50 gives "20/50".
            LvText.text = data.level.ToString() + "/" + CacheManager.WeaponRarityMasterData[weaponDataModel.rarity.ToString()].maxlv.ToString();
        }
        else
        {
            LvText.text = "1/1";
        }

        // ステータス表示
        HpValueText.text = "+" + weaponParameter.HP.ToString();
        AtkValueText.text = "+" + weaponParameter.Atk.ToString();
        AgiValueText.text = "+" + weaponParameter.Agi.ToString();

        LightLvText.text = "+" + ComprehensiveExtensions.GetWeaponPoint(data, -1, null, false).ToString();

        // スタックスキル
        if (weaponDataModel.stack_id != 0)
        {
            // スキル名
            StackNameText.text = CacheManager.StackMasterData[weaponDataModel.stack_id.ToString()].stack_name.ToString();
            // 数分ONにする
            var cnt = 0;
            // cnt and i advance together, so the first Stack icons are enabled, and each one loads
            // the same image path built from the active stack ability ID.
            for (int i = 0; i < weaponAllData.ActiveStackAbility.Stack; i++)
            {
                StackIcons[cnt].gameObject.SetActive(true);
                StackIcons[cnt].GetComponent<UIAssetLoadController>().Load(
                    "/Image/icon/Stack/gs" + ZalviNixExtensions.Complete(weaponAllData.ActiveStackAbility.ID, 4) + "_tex", false, true);
                cnt++;
            }
        }
        else
        {
            // スキル名は空に
            StackNameText.text = string.Empty;
        }

        // メインスキル
        if (weaponDataModel.main_weapon_skill_id != 0)
        {
            // スキル名なしはない
            MainWeaponSkillNameText.text = CacheManager.WeaponMainSkillBaseMasterData[weaponDataModel.main_weapon_skill_id.ToString()].name;
        }
        else
        {
            MainWeaponSkillNameText.text = string.Empty;
        }

        // サブスキル
        if (weaponDataModel.sub_weapon_skill_id != 0)
        {
            // スキル名
            SubWeaponSkillNameText.text = CacheManager.WeaponSubSkillMasterData[weaponDataModel.sub_weapon_skill_id.ToString()][data.upgrade_rank.ToString()].name;
        }
        else
        {
            SubWeaponSkillNameText.text = string.Empty;
        }

        thisBtn
            .OnClick
            .AsObservable()
            .Where(x => 
                !controller.IsEnd &&
                Input.touchCount < 2 &&
                !Input.GetKey(KeyCode.Escape)
            )
            .Subscribe(_ =>
            {
                // 情報が無い時は押してほしくない！
                if(my_weapon_data == null) return;

                //装備中はお進めできない

                if(data.GetEquipUnitUniqueID() != 0) return;

                // The sound plays only after the null and equipped checks, so ignored taps are
                // silent.
                Singleton<CriSoundManager>.Instance.PlaySystemSE("TapSoundSE", CriSoundModel.buttonNameDic[SE_NAME.SELECT]);

                // 選択する(選択できる状態なら)
                if (!IsSelect)
                {
                    // 選択する
                    if (controller.ExchangeWeaponList.Count >= controller.MaxSelectNum) return;

                    // A new selection is refused once the controller holds MaxSelectNum weapons;
                    // after AddSelect, GetMyNum gives the order number shown on the row.
                    controller.AddSelect(data);
                    IsSelect = true;

                    // 選択状態の時の画像ON
                    SelectObj.SetActive(true);

                    // 選択順の数字ON
                    SelectNumObj.SetActive(true);

                    // 順番の数字を入れる
                    SelectNumText.text = controller.GetMyNum(data).ToString();
                }
                else
                {
                    // 選択しない
                    controller.RemoveSelect(data);
                    // Deselecting removes the weapon from the controller's list and hides both
                    // selection markers.
                    IsSelect = false;

                    // 選択状態の時の画像OFF
                    SelectObj.SetActive(false);

                    // 選択順の数字OFF
                    SelectNumObj.SetActive(false);
                }
            })
            .AddTo(this);

        DetailBtn
            .OnClick
            .AsObservable()
            .Where(x => 
                !controller.IsEnd &&
                Input.touchCount < 2 &&
                !Input.GetKey(KeyCode.Escape)
            )
            .Subscribe(_ =>
            {
                // 情報が無い時は押してほしくない！
                if(my_weapon_data == null) return;

                //詳細画面
                // makeProfileの代わり
                GameObject gameObj =  UnityEngine.Object.Instantiate( WeaponDetailPopup );
                RectTransform rectTransform = gameObj.GetComponent<RectTransform>();
                rectTransform.SetParent(Singleton<GameUIManager>.Instance.Canvas.GetComponent<UIController>().contentLayer.transform);
                rectTransform.localPosition = Vector3.zero;
                rectTransform.localScale = Vector3.one;
                rectTransform.sizeDelta = Vector2.zero;

                WeaponDetailPopupController com = gameObj.GetComponent<WeaponDetailPopupController>();
                // UpdateListUI is passed as the popup's callback, so changes made in the popup
                // come back to this row.
                com.InitUserWeapon(my_weapon_data, false, true, UpdateListUI);
            })
            .AddTo(this);
    }

    void UpdateListUI(UserWeaponData data)
    {
        // Replacing my_weapon_data makes the per-frame check use the returned favorite and refine
        // flags.
        my_weapon_data = data;
        weaponIconController.SetFavoriteIcon(data);
        if (IsSelect)
        {
            // A selected row is removed from the controller's selection and its markers are
            // hidden, so it has to be selected again after the popup.
            CtrlList.RemoveSelect(data);
            IsSelect = false;

            SelectObj.SetActive(false);
            SelectNumObj.SetActive(false);
        }
    }
}
