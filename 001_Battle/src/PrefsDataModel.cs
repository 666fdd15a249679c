/*
 * Holds user settings as serializable flag groups that are persisted in PlayerPrefs as ints, where
 * 1 means true and 0 means false. Each group has Save and Load using fixed keys, and Load supplies
 * a per-key default when nothing is stored. The balloon and battle groups can also be filled from
 * UI toggle lists indexed by their enums and exported as bool lists in the same order.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

/// <summary>
/// Eight notification-balloon flags; Load and SettingClear both make every flag true by default.
/// </summary>
[System.Serializable]
public class BalloonPrefs
{
    public bool isAll;
    public bool isMission;
    public bool isFriend;
    public bool isPresent;
    public bool isFooter;
    public bool isJobCraft;
    public bool isUnitSkill;
    public bool isNotifyMission;


    /// <summary>
    /// The values are positions in the toggle list given to Set and in GetList, so the UI toggles
    /// must follow this order.
    /// </summary>
    public enum BalloonToggle
    {
        All,
        Mission,
        Friend,
        Present,
        Footer,
        JobCraft,
        UnitSkill,
        NotifyMission
    }

    public void Save()
    {
        PlayerPrefs.SetInt("Balloon_All", isAll ? 1 : 0);
        PlayerPrefs.SetInt("Balloon_Mission", isMission ? 1 : 0);
        PlayerPrefs.SetInt("Balloon_Friend", isFriend ? 1 : 0);
        PlayerPrefs.SetInt("Balloon_Present", isPresent ? 1 : 0);
        PlayerPrefs.SetInt("Balloon_Footer", isFooter ? 1 : 0);
        PlayerPrefs.SetInt("Balloon_JobCraft", isJobCraft ? 1 : 0);
        PlayerPrefs.SetInt("Balloon_UnitSkill", isUnitSkill ? 1 : 0);
        PlayerPrefs.SetInt("Notify_Mission", isNotifyMission ? 1 : 0);
    }

    public void Load()
    {
        // Any stored value above 0 reads as true, and a missing key defaults to 1, so a fresh
        // install has every balloon on.
        this.isAll = PlayerPrefs.GetInt("Balloon_All", 1) > 0;
        this.isMission = PlayerPrefs.GetInt("Balloon_Mission", 1) > 0;
        this.isFriend = PlayerPrefs.GetInt("Balloon_Friend", 1) > 0;
        this.isPresent = PlayerPrefs.GetInt("Balloon_Present", 1) > 0;
        this.isFooter = PlayerPrefs.GetInt("Balloon_Footer", 1) > 0;
        this.isJobCraft = PlayerPrefs.GetInt("Balloon_JobCraft", 1) > 0;
        this.isUnitSkill = PlayerPrefs.GetInt("Balloon_UnitSkill", 1) > 0;
        this.isNotifyMission = PlayerPrefs.GetInt("Notify_Mission", 1) > 0;
    }

    public void Set(List<Toggle> toggleList)
    {
        this.isAll = toggleList[(int)BalloonToggle.All].isOn;
        this.isMission = toggleList[(int)BalloonToggle.Mission].isOn;
        this.isFriend = toggleList[(int)BalloonToggle.Friend].isOn;
        this.isPresent = toggleList[(int)BalloonToggle.Present].isOn;
        this.isFooter = toggleList[(int)BalloonToggle.Footer].isOn;
        this.isJobCraft = toggleList[(int)BalloonToggle.JobCraft].isOn;
        this.isUnitSkill = toggleList[(int)BalloonToggle.UnitSkill].isOn;
        // The eighth toggle is optional: with exactly seven toggles isNotifyMission keeps its
        // previous value, while fewer than seven throws at indexing.
        if (toggleList.Count > 7)
        {
            this.isNotifyMission = toggleList[(int)BalloonToggle.NotifyMission].isOn;
        }
    }

    public void SettingClear()
    {
        isAll = isMission = isFriend = isPresent = isFooter = isJobCraft = isUnitSkill = isNotifyMission = true;
    }

    /// <summary>
    /// The order matches BalloonToggle, so element i lines up with toggle i.
    /// </summary>
    public List<bool> GetList()
    {
        return new List<bool>()
        {
            this.isAll, 
            this.isMission,
            this.isFriend, 
            this.isPresent,
            this.isFooter,
            this.isJobCraft,
            this.isUnitSkill,
            this.isNotifyMission,
        };
    }
}

/// <summary>
/// The pad flags default to false and the hit-effect and damage-label flags default to true, both
/// in Load and in SettingClear.
/// </summary>
[System.Serializable]
public class BattlePrefs
 {
     public bool isPadFix;
     public bool isPadActive;
     public bool isHitEffectActive;
     public bool isAnimationDamageLabel;
     
    public enum BattleToggle
    {
        PadFix,
        PadActive,
        isHitEffectActive,
        isAnimationDamageLabel,
    }
    
    public void Save()
    {
        PlayerPrefs.SetInt("Battle_PadFix", isPadFix ? 1 : 0);
        PlayerPrefs.SetInt("Battle_PadActive", isPadActive ? 1 : 0);
        PlayerPrefs.SetInt("isHitEffectActive", isHitEffectActive ? 1 : 0);
        PlayerPrefs.SetInt("isAnimationDamageLabel", isAnimationDamageLabel ? 1 : 0);
    }

    public void Load()
    {
        this.isPadFix = PlayerPrefs.GetInt("Battle_PadFix", 0) > 0;
        this.isPadActive = PlayerPrefs.GetInt("Battle_PadActive", 0) > 0;
        this.isHitEffectActive = PlayerPrefs.GetInt("isHitEffectActive", 1) > 0;
        this.isAnimationDamageLabel = PlayerPrefs.GetInt("isAnimationDamageLabel", 1) > 0;
    }

    /// <summary>
    /// Only the first two toggles are read; the hit-effect and damage-label flags are left as they
    /// are.
    /// </summary>
    public void Set(List<Toggle> toggleList)
    {
        this.isPadFix = toggleList[(int)BattleToggle.PadFix].isOn;
        this.isPadActive = toggleList[(int)BattleToggle.PadActive].isOn;
    }

    public void SettingClear()
    {
        isPadFix = isPadActive = false;
        isHitEffectActive = isAnimationDamageLabel = true;
    }

    public List<bool> GetList()
    {
        return new List<bool>()
        {
            this.isPadFix,
            this.isPadActive,
            this.isHitEffectActive,
            this.isAnimationDamageLabel
        };
    }
}

/// <summary>
/// Logout and half-resolution flags, both false when nothing is stored.
/// </summary>
[System.Serializable]
public class OtherPrefs
{
    public bool isMenuLogOut;
    public bool isScreenQualityHalf;

    public void Save()
    {
        PlayerPrefs.SetInt("Menu_LogOut", this.isMenuLogOut ? 1 : 0);
        PlayerPrefs.SetInt("isScreenQualityHalf", this.isScreenQualityHalf ? 1 : 0);
    }

    public void Load()
    {
        this.isMenuLogOut = PlayerPrefs.GetInt("Menu_LogOut", 0) > 0;
        this.isScreenQualityHalf = PlayerPrefs.GetInt("isScreenQualityHalf", 0) > 0;
    }

    /// <summary>
    /// Only the screen-quality flag is reset; isMenuLogOut keeps its value.
    /// </summary>
    public void SettingClear()
    {
        this.isScreenQualityHalf = false;
    }
}

/// <summary>
/// The selected gacha id, where -1 is the value used when nothing is stored.
/// </summary>
[System.Serializable]
public class GachaPrefs
{
    public int seletedGachaId =-1;

    public void Save()
    {
        PlayerPrefs.SetInt("SelectedGachaId", seletedGachaId);
    }

    public void Load()
    {
        seletedGachaId = PlayerPrefs.GetInt("SelectedGachaId", -1);
    }
}
