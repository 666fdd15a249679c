/*
 * Fills one skill detail page from master data and a battle skill. The name, tips and damage come
 * from the caches, and up to three upgrade status lines come from the skill's upgrade data for the
 * given rank. The skill's Details are then scanned to choose the icons. For attack type, element,
 * ailment and status change, the first detail that differs from the default is kept. Seven effect
 * flags are set whenever any detail has that effect. The ailment icon takes precedence over the
 * status change, and the effect flags are placed into the effect slots one per slot in a fixed
 * priority order.
 */
using UnityEngine;

using UnityEngine.UI;

using Battle;

public class SkillDetailPageController : MonoBehaviourCustom
{
    public Image TypeIcon;      // アイコン・スキル属性
    public Image SkillTypeIcon; //スキル攻撃種
    public RawImage StatusIcon;  // ステータス変化・異常状態

    public Text SkillNameText;  // スキル名
    public Text SkillDetailText;    // スキル詳細
    public Text SynthesisValueText;  //合成値
    public Text DamageText; //威力値

    /// <summary>
    /// Shows the current rank against the maximum through UpgradeView.SetSkillRank.
    /// </summary>
    public UpgradeView UpgradeRank;  // レベル

    /// <summary>
    /// These three models are loaded by SetData on every call and describe the skill currently
    /// shown.
    /// </summary>
    protected SkillDataModel skillData;

    protected SkillUpgradeDataModel upGradeData;

    protected SkillBaseDataModel skillBaseData;

    /// <summary>
    /// Holds six effect icon slots by default; the slot-filling loop in SetData walks whatever
    /// length the array has.
    /// </summary>
    public RawImage[] SkillEfectImage = new RawImage[6];

    public GameObject NoIconObj;

    /// <summary>
    /// Upgrade status lines; SetData writes indexes 0 to 2, so the array needs at least three
    /// entries.
    /// </summary>
    public Text[] SkillStatusInfo;

    public void SetData(int skillId, int rank, int maxRank, Battle.Skill skill)
    {
        //スキルで使うマスターデータの取得
        skillData = CacheManager.SkillMasterData[skillId.ToString()];
        // The upgrade model is looked up by the skill's base id and the rank passed in, not by the
        // skill id.
        upGradeData = ComboExtensions.GetSkillUpgradeDataModel(skillData.base_id, rank);
        skillBaseData = CacheManager.SkillBaseMasterData[skillData.base_id.ToString()];

        //ステータス情報表記
        //スキルレベル
        UpgradeRank.SetSkillRank(rank, maxRank); //xx > xx+1

        //スキル名
        SkillNameText.text = skillData.name;

        //スキル詳細
        SkillDetailText.text = skillData.skill_tips;

        //Damage数値
        DamageText.text = ComboExtensions.GetSkillDamage(skill, rank).ToString();

        //合成値
        SynthesisValueText.text = "+" + upGradeData.light_lv;

        //変化
        //一度にすべてを表示する

        //Initialize
        foreach (Text text in SkillStatusInfo)
        {
            // Every line is cleared and turned on first, so any line past index 2, or one left
            // over from a previous skill, ends up empty and is hidden by the loop below.
            text.text = string.Empty;
            text.gameObject.SetActive(true);
        }

        SkillUpgradeDataModel skillUpgradeData = ComboExtensions.GetSkillUpgradeDataModel(skillData.base_id, rank);
        // isSkill is true only when the base data's skill_type is 3; DrawStatus receives it with
        // each type/value pair.
        var isSkill = CacheManager.SkillBaseMasterData[skillUpgradeData.base_id.ToString()].skill_type == 3;
        SkillStatusInfo[0].text = SkillUpGradeControllerV2.DrawStatus(skillUpgradeData.upgrade_type1, skillUpgradeData.upgrade_value1, isSkill);
        SkillStatusInfo[1].text = SkillUpGradeControllerV2.DrawStatus(skillUpgradeData.upgrade_type2, skillUpgradeData.upgrade_value2, isSkill);
        SkillStatusInfo[2].text = SkillUpGradeControllerV2.DrawStatus(skillUpgradeData.upgrade_type3, skillUpgradeData.upgrade_value3, isSkill);
        for (int i = 0; i < SkillStatusInfo.Length; ++i)
        {
            if (SkillStatusInfo[i].text == string.Empty)
            {
                SkillStatusInfo[i].gameObject.SetActive(false);
            }
            else
            {
                SkillStatusInfo[i].gameObject.SetActive(true);
            }
        }

        //効果情報表記
        //スキルが付与する効果がない場合
        if (skill.Details == null)
        {
            // The icons are hidden with alpha 0 rather than deactivated, so the later path that
            // sets alpha back to 1 makes them visible again.
            SkillTypeIcon.color = new Color(1f, 1f, 1f, 0f);
            TypeIcon.color = new Color(1f, 1f, 1f, 0f);
            StatusIcon.color = new Color(1f, 1f, 1f, 0f);
            StatusIcon.color = new Color(1f, 1f, 1f, 0f);
            // Any icon load still running from a previous skill is stopped so it cannot fill the
            // hidden icon later.
            StatusIcon.GetComponent<GetRawImageIcon>().StopLoadImageIcon();


            for (int SkillEfectCount = 0; SkillEfectCount < SkillEfectImage.Length; SkillEfectCount++)
            {
                SkillEfectImage[SkillEfectCount].color = new Color(1f, 1f, 1f, 0f);
                SkillEfectImage[SkillEfectCount].GetComponent<GetRawImageIcon>().StopLoadImageIcon();
            }

            // With no details, the "no effect" marker is shown in place of effect icons.
            NoIconObj.SetActive(true);
            // This early return leaves the effect slots' active state as it was from the previous
            // call.
            return;
        }

            // These defaults also mean "not found yet". Because Slash is the default, the first
            // detail with a non-Slash attack type wins: details of Slash, Magic, Smash give Magic,
            // while all-Slash details keep Slash.
            AtkElement tmpAtk = AtkElement.Slash;
            Element tmpElement = Element.None;
            StatusAilment tmpAilment = StatusAilment.None;
            StatusChanges tmpStatus = StatusChanges.None;
            // The flags are ints holding 0 or 1, so they can be summed for the NoIcon check and
            // cleared one by one as slots are filled.
            int isAir = 0, isDown = 0, isBound = 0, isDaisharin = 0, isKirimomi = 0, isHaritsuke = 0, isKnockback = 0;
        foreach (Battle.BattleSkillDetail details in skill.Details)
        {
            //斬属性
            if (tmpAtk == AtkElement.Slash)
            {
                if (details.AtkElement != AtkElement.Slash)
                {
                    tmpAtk = details.AtkElement; //撃　打　魔
                }
            }
            //属性
            if (tmpElement == Element.None)
            {
                if (details.Element != Element.None)
                {
                    tmpElement = details.Element; //火 水 土 光　闇
                }
            }
            //状態異常
            if (tmpAilment == StatusAilment.None)
            {
                // Only ailments accepted by DebuffStatus are kept; the first accepted one wins.
                if (SkillUpGradeControllerV2.DebuffStatus(details.StatusAilment))
                {
                    tmpAilment = details.StatusAilment;
                }
            }
            //状態変化
            if (tmpStatus == StatusChanges.None)
            {
                // Likewise, only status changes accepted by BuffStatus are kept; the first
                // accepted one wins.
                if (SkillUpGradeControllerV2.BuffStatus(details.StatusChange))
                {
                    tmpStatus = details.StatusChange;
                }
            }
            //汎用
            if (isAir == 0)
            {
                if (details.IsAirAtk)
                {
                    isAir = 1;
                }
            }
            if (isDown == 0)
            {
                if (details.IsDownAtk)
                {
                    isDown = 1;
                }
            }
            if (isBound == 0)
            {
                if (details.IsBoundAtk)
                {
                    isBound = 1;
                }
            }
            if (isKirimomi == 0)
            {
                if (details.IsKirimomiAtk)
                {
                    isKirimomi = 1;
                }
            }
            if (isDaisharin == 0)
            {
                if (details.IsDaisharinAtk)
                {
                    isDaisharin = 1;
                }
            }

            if (isHaritsuke == 0)
            {
                if (details.IsHaritsukeAtk)
                {
                    isHaritsuke = 1;
                }
            }

            if (isKnockback == 0)
            {
                // Any non-zero ForceKnockbackPower, including a negative one, sets the knockback
                // flag.
                if ((details.ForceKnockbackPower != 0))
                {
                    isKnockback = 1;
                }
            }
        }

        // Opacity is restored here because an earlier call for a skill without details may have
        // set these icons transparent.
        SkillTypeIcon.color = new Color(1f, 1f, 1f, 1f);
        TypeIcon.color = new Color(1f, 1f, 1f, 1f);
        StatusIcon.color = new Color(1f, 1f, 1f, 1f);

        // The attack types map to TypeSprite indexes 0 to 3; any other value leaves the sprite
        // from the previous call in place.
        if (tmpAtk == AtkElement.Slash)
        {
            SkillTypeIcon.sprite = Singleton<SkillUpGradeControllerV3>.Instance.CtrlUI.TypeSprite[0];
        }
        else if (tmpAtk == AtkElement.Smash)
        {
            SkillTypeIcon.sprite = Singleton<SkillUpGradeControllerV3>.Instance.CtrlUI.TypeSprite[1];
        }
        else if (tmpAtk == AtkElement.Shot)
        {
            SkillTypeIcon.sprite = Singleton<SkillUpGradeControllerV3>.Instance.CtrlUI.TypeSprite[2];
        }
        else if (tmpAtk == AtkElement.Magic)
        {
            SkillTypeIcon.sprite = Singleton<SkillUpGradeControllerV3>.Instance.CtrlUI.TypeSprite[3];
        }


        // Element.None has its own sprite at index 0, so an element icon is always shown once
        // details exist. Only one of these checks can match.
        if (tmpElement == Element.None)
        {
            TypeIcon.sprite = Singleton<SkillUpGradeControllerV3>.Instance.CtrlUI.ElementSprite[0];
        }
        if (tmpElement == Element.Fire)
        {
            TypeIcon.sprite = Singleton<SkillUpGradeControllerV3>.Instance.CtrlUI.ElementSprite[1];
        }
        if (tmpElement == Element.Water)
        {
            TypeIcon.sprite = Singleton<SkillUpGradeControllerV3>.Instance.CtrlUI.ElementSprite[2];
        }
        if (tmpElement == Element.Earth)
        {
            TypeIcon.sprite = Singleton<SkillUpGradeControllerV3>.Instance.CtrlUI.ElementSprite[3];
        }
        if (tmpElement == Element.Light)
        {
            TypeIcon.sprite = Singleton<SkillUpGradeControllerV3>.Instance.CtrlUI.ElementSprite[4];
        }
        if (tmpElement == Element.Dark)
        {
            TypeIcon.sprite = Singleton<SkillUpGradeControllerV3>.Instance.CtrlUI.ElementSprite[5];
        }

        // The ailment and the status change share one icon. If both are present, only the ailment
        // is shown; if neither is, the icon is hidden and any pending load is stopped.
        if (tmpAilment != StatusAilment.None)
        {
            StatusIcon.GetComponent<GetRawImageIcon>().LoadImageIcon("/Image/icon/Status/id" + ZalviNixExtensions.Complete((int)tmpAilment, 4) + "_tex", LoadingController.LOAD_UI_SIZE.L32x32);
        }
        else if (tmpStatus != StatusChanges.None)
        {
            StatusIcon.GetComponent<GetRawImageIcon>().LoadImageIcon("/Image/icon/Status/ib" + ZalviNixExtensions.Complete((int)tmpStatus, 4) + "_tex", LoadingController.LOAD_UI_SIZE.L32x32);
        }
        else
        {
            StatusIcon.color = new Color(1f, 1f, 1f, 0f);
            StatusIcon.GetComponent<GetRawImageIcon>().StopLoadImageIcon();
        }

        //何も付与もしくはスキルが無い場合NoIconを表示する
        if (isAir + isDown + isBound + isKirimomi + isDaisharin + isHaritsuke + isKnockback == 0)
        {
            NoIconObj.SetActive(true);
        }
        else
        {
            NoIconObj.SetActive(false);
        }


        // Each slot is cleared and deactivated, then takes the highest-priority flag still set and
        // clears it. The order is Air, Down, Bound, Kirimomi/Daisharin, Haritsuke, Knockback. For
        // example, with Down and Knockback set, slot 0 gets Down, slot 1 gets Knockback, and the
        // rest stay inactive.
        for (int SkillEfectCount = 0; SkillEfectCount < SkillEfectImage.Length; SkillEfectCount++)
        {
            SkillEfectImage[SkillEfectCount].color = new Color(1f, 1f, 1f, 0f);
            SkillEfectImage[SkillEfectCount].GetComponent<GetRawImageIcon>().StopLoadImageIcon();

            SkillEfectImage[SkillEfectCount].gameObject.SetActive(false);

            if (isAir == 1)
            {
                SkillEfectImage[SkillEfectCount].gameObject.SetActive(true);
                SkillEfectImage[SkillEfectCount].GetComponent<GetRawImageIcon>().LoadImageIcon("/Image/icon/Status/is" + ZalviNixExtensions.Complete(1, 4) + "_tex", LoadingController.LOAD_UI_SIZE.L32x32);
                isAir = 0;
            }
            else if (isDown == 1)
            {
                SkillEfectImage[SkillEfectCount].gameObject.SetActive(true);
                SkillEfectImage[SkillEfectCount].GetComponent<GetRawImageIcon>().LoadImageIcon("/Image/icon/Status/is" + ZalviNixExtensions.Complete(2, 4) + "_tex", LoadingController.LOAD_UI_SIZE.L32x32);
                isDown = 0;
            }
            else if (isBound == 1)
            {
                SkillEfectImage[SkillEfectCount].gameObject.SetActive(true);
                SkillEfectImage[SkillEfectCount].GetComponent<GetRawImageIcon>().LoadImageIcon("/Image/icon/Status/is" + ZalviNixExtensions.Complete(3, 4) + "_tex", LoadingController.LOAD_UI_SIZE.L32x32);
                isBound = 0;
            }
            else if (isKirimomi == 1 || isDaisharin == 1)
            {
                SkillEfectImage[SkillEfectCount].gameObject.SetActive(true);
                SkillEfectImage[SkillEfectCount].GetComponent<GetRawImageIcon>().LoadImageIcon("/Image/icon/Status/is" + ZalviNixExtensions.Complete(4, 4) + "_tex", LoadingController.LOAD_UI_SIZE.L32x32);
                isKirimomi = 0;
                isDaisharin = 0;
            }
            else if (isHaritsuke == 1)
            {
                SkillEfectImage[SkillEfectCount].gameObject.SetActive(true);
                SkillEfectImage[SkillEfectCount].GetComponent<GetRawImageIcon>().LoadImageIcon("/Image/icon/Status/is" + ZalviNixExtensions.Complete(5, 4) + "_tex", LoadingController.LOAD_UI_SIZE.L32x32);
                isHaritsuke = 0;
            }
            else if (isKnockback == 1)
            {
                SkillEfectImage[SkillEfectCount].gameObject.SetActive(true);
                SkillEfectImage[SkillEfectCount].GetComponent<GetRawImageIcon>().LoadImageIcon("/Image/icon/Status/is" + ZalviNixExtensions.Complete(6, 4) + "_tex", LoadingController.LOAD_UI_SIZE.L32x32);
                isKnockback = 0;
            }
        }
    }

}
