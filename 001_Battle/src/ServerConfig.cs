/*
 * Carries switches, limits, URLs and timing strings as plain public fields with no logic of its
 * own; Config creates one instance in Awake. Fields start at false, 0 or null except the two
 * rarity thresholds, which start at 3, and unlockHardAreaFlag, which starts as an empty
 * dictionary.
 */
using UnityEngine;
using System.Collections.Generic;

public class ServerConfig
{
    public bool chatFlg;
    public bool tearsExchangeFlg;
    public bool unlockMultiFlg;	// 必要素材の数・獲得可能数閲覧可否フラグ
	public bool noahFlg;
	public bool widgetFlg;
	public int jobLevelMax;
	public int EventMRLimit;
	/// <summary>
	/// Timing values such as this one are kept as unparsed strings, and any parsing is left to the
	/// code that reads them.
	/// </summary>
	public string multiOpenTimingStr;

	public string contactURL;
	public string officialSiteURL;
	public string captureSiteURL;
	public bool isHelpActive;
	public bool isInviteActive;
	public bool isContactActive;

	public bool isGachaMovieActive;
	
	public bool isMultiAutoActive;
	public bool isMultiDropActive;
	public bool isMultiExpActive;
	
	public bool isSoloAutoActive;
	public bool isSoloDropActive;
	public bool isSoloExpActive;

	public string soloEventOpenTiming;
	public string experienceOpenTiming;
	
	public bool isExperienceFlag;

	// 難易度が難などのエリアが解禁する
	public bool isUnlockHardFlag;
	/// <summary>
	/// Each ServerConfig gets its own dictionary keyed by int, and it stays empty until entries are
	/// added.
	/// </summary>
	public Dictionary<int, bool> unlockHardAreaFlag = new Dictionary<int, bool>();

	// 武器の精錬解禁必須武器
	public bool isWeaponExtensionFlag;
	
	// 召喚石の精錬解禁必須武器
	public bool isArtifactExtensionFlag;

	// おまかせ強化での召喚石数
	public int artifactExtensionAddNum;
	public int artifactExtensionUseNum;
	public int artifactExtensionMaxNum;
	// おまかせ強化での武器数
	public int weaponExtensionAddNum;
	public int weaponExtensionUseNum;
	public int weaponExtensionMaxNum;

	/// <summary>
	/// Both rarity thresholds default to 3 when nothing overwrites them.
	/// </summary>
	public int weaponUpgradeAlertRarity = 3;
	public int WeaponSellAlertRarity = 3;
	
	// グランドスクロール解禁フラグ
	public int smile_box_flag;

	public string towerOpenTiming;
	public string warningStr;
		
	public string warningStrSolo;
    
    public string guild_open_timing;
    public string guild_exchange_name;
    public string guild_open_timing_chat;

    /// <summary>
    /// Declared as a double, unlike the integer limits above it.
    /// </summary>
    public double revision_max;
    public bool dimension_open_flag;
    public bool dimension_hard_flag;
    public bool dimension_hard_release_flag;


    public string guild_create_open_timing;   // 結社作成の解放日時
    public int guild_treasure_item_id;
}
