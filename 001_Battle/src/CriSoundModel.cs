/*
 * Maps the game's sound enums and master data to the cue sheet and cue names that the rest of the
 * program plays, and lists the sheets fetched on first download. Enum values double as indices or
 * as the numeric parts of names: BGM values index BGMName, BattleVoice values are formatted into
 * voice cue names, and StoryChara values select voice sheets. BGM lookups read per-quest master
 * records through CacheManager, and ToBgmIndex turns their one-based ids into BGMName indices that
 * GetBattleBgmName then resolves to names. All members are static, so the only shared state is the
 * tables and the button dictionary.
 */
using UnityEngine;

using System.Collections.Generic;


public static class CriSoundModel 
{
	// BGMの種類
	public enum BGM{
		/// <summary>
		/// None (-1) lies outside BGMName; each other value from Title (0) to NoSound (14) is the
		/// index of its entry in BGMName, so the enum and the array must keep the same order and
		/// length.
		/// </summary>
		None = -1,		
		Title = 0,
		MyPage,
		WorldMap,
		Multi,
		Scout,
		Battle,
		BossBattle,
		RaidBoss,
		Result,
		Adv01,
		Adv02,
		Adv03,
		Adv04,
		Adv05,
		NoSound,
	}

	// システムSE
	public enum SystemSE{
		Info = 1,
		JobStatusUnlock,
		JobMapUnlock,
		NewSkill,
		NewAbility,
		LevelUp,
		JobLevelUp,
		ExpGet,
		MapOpen,
		MapItemOpen,
		MapItemGet,
		MultiTransition,
		MultiQuestChange,
		MultiMemberIn,
		MultiMemberOut,
		MultiMemberPrepare,
		MultiMemberPrepareCancel,
		JobCraftComplete,
		AccessoryEnhance,
		BreakLimit,
		ArtifactStrProduction,
		SkillStrProduction,
		SoundLess,
		ChatNotify,
		SkillUpgradeRelease,
		SoloEventRelease,
		WeaponStrengthLevel,
		WeaponStrengthAwake,
		WeaponStrengthLevelAndAwake,
		WeaponExchange,
		WeaponExchangeB,
		SkillUpGradeRootRelease,
		WeaponExpUp,
		GuildSubscriptionEffect,
		GuildLaboGageUp,
		GuildLaboGradeUp,
		GuildRaidFloorOpen,
		GuildRaidHardFloorOpen,
		SkillChange,
		LvUpComprehensive,
		Awake,
		AwakeResult,
		SuperAwakeResult,
		BreakGimmick,
		AwakeStatusAdd,
	}

	// ボタンのSE名
	public static Dictionary<SE_NAME, string> buttonNameDic = new Dictionary<SE_NAME, string>{{SE_NAME.GAME_START, "ts0001"},
																								{SE_NAME.OK_BIG, "ts0002"},
																								{SE_NAME.OK_SMALL, "ts0003"},
																								{SE_NAME.CANCEL, "ts0004"},
																								{SE_NAME.SELECT, "ts0005"},
																								{SE_NAME.DROPDOWN_LIST, "ts0006"},
																								{SE_NAME.CHANGE_CRAFTBOARD, "ts0007"},
																								{SE_NAME.SWITCH, "ts0008"},
																								{SE_NAME.SET_ACCESSORY, "ts0009"},
																								{SE_NAME.BREAK_ACCESSORY, "ts0010"},
																								{SE_NAME.LIST_TAB_OPEN, "ts0011"},
																								{SE_NAME.LIST_TAB_CLOSE, "ts0012"},
																								{SE_NAME.MULTI_INVITE_LIST, "ts0013"},
																								{SE_NAME.MULTI_QUEST_START, "ts0014"},
																								{SE_NAME.TEXT_TAP, "ts0015"},
																								};
																								

	// BGMセルの名前
	public static readonly string[] BGMName = {	"01_TitleBGM",
												"02_MyPageBGM",
												"03_WorldMapBGM",
												"04_MultiBGM",
												"05_ScoutBGM",
												"06_BattleBGM",
												"07_BossBattleBGM",
												"08_RaidBossBGM",
												"09_ResultBGM",
												"10_AdvBGM01",
												"11_AdvBGM02",
												"12_AdvBGM03",
												"13_AdvBGM04",
												"14_AdvBGM05",
												"15_NoSound"};

	// エモーションSEの名前
	public static readonly string[] EmotionSEName = {	"ue0001", "ue0002", "ue0003", "ue0004", "ue0005",
														"ue0006", "ue0007", "ue0008", "ue0009", "ue0010",
														"ue0011", "ue0012", "ue0013", "ue0014", "ue0015",
														"ue0016", "ue0017", "ue0018", "ue0019", "ue0020",
														"ue0021", "ue0022", "ue0023", "ue0024", "ue0025",
														"ue0026", "ue0027", "ue0028", "ue0029", "ue0030",
														"ue0031", "ue0032", "ue0033"};

	public static readonly int PartnerStart = 14;
	public static readonly int PartnerEnd = 17;

	// ウェポンガチャのSE
	public enum WGachaSE {
		BGM = 1,
		Product,
		StoneTapR,
		StoneTapHR,
		StoneTapSR,
		BreakR,
		BreakHR,
		BreakSR,
		BreakAll,
		StoneTapSSR,
		BreakSSR,
	};

	// ガチャのSE
	public enum GachaSE {
		Gacha1 = 1,
		Gacha1Result,
		Gacha10,
		Gacha10Result1_9,
		Gacha10Result10,
	}
	
	// ガチャのSE
	public enum GachaSe {
		ga0001 = 1,
		ga0002,
		ga0003,
		ga0004,
		ga0005,
		ga0006,
		ga0007,
		ga0008,
		ga0009,
		ga0010,
		ga0011,
		ga0012,
		ga0013,
		ga0014,
		ga0015,
		ga0016,
		ga0017,
		ga0018,
		ga0019,
		ga0020,
		ga0021,
		ga0022,
		ga0023,
	}


	// キャラボイスの種類
	public enum UnitType{
		/// <summary>
		/// GetUnitType chooses one of these, and GetReadVoiceCount gives a count for each except
		/// None.
		/// </summary>
		None = 0,
		Rarity1_2 = 1,
		Rarity3_4 = 2,
		StoryChara = 3
	}

	// 戦闘BGMのキューシート名
	public static string GetBattleBgmName(int bgmId){
		// Ids inside the table return their entry, e.g. 5 gives "06_BattleBGM"; larger ids
		// continue the numbering, so 15 gives "16_BGM" and 20 gives "21_BGM".
		if(bgmId < BGMName.Length){
			return BGMName[bgmId];
		}
		return string.Format("{0:D2}_BGM", bgmId + 1);
	}

	// ユニットのボイス種類
	public static UnitType GetUnitType(int unitId){
		// The checks run in this order: a base_id that is a StoryChara value wins, then a base_id
		// missing from UnitMasterData gives None, then the unit's own rarity decides, with 1 or 2
		// giving Rarity1_2 and any other value Rarity3_4.
		int baseId = CacheManager.UnitMasterData[unitId.ToString()].base_id;
		if(System.Enum.IsDefined(typeof(StoryChara), baseId)){
			return UnitType.StoryChara;
		}
		if(!CacheManager.UnitMasterData.ContainsKey(baseId.ToString())){
			return UnitType.None;
		}
		int rarity = CacheManager.UnitMasterData[unitId.ToString()].rarity;
		if(rarity == 1 || rarity == 2){
			return UnitType.Rarity1_2;
		}
		return UnitType.Rarity3_4;
	}

	// 読むボイスの数
	public static int GetReadVoiceCount(UnitType type){
		// None and any other unlisted type fall to -1, so a negative result means this method has
		// no voice count for that type.
		switch(type){
		case UnitType.Rarity1_2:  // ★1・★2
			return 18;
		case UnitType.Rarity3_4:  // ★3・★4
			return 13;
		case UnitType.StoryChara:  // ストーリー専用キャラ
			return 17;
		default:
			return -1;
		}
	}

	// 戦闘ボイスのキュー名
	public static string GetBattleCueName(int unitId, BattleVoice type){
		// Numbered variants take the voice number of their base kind and add a suffix: for unit
		// 131, NormalAttack2 gives "uv0131_bt_01_2", SpecialAction2 gives "uv0131_bt_02_2", and
		// SpecialAction3 gives "uv0131_bt_15_1" from SpecialActionLarge (15).
		switch(type){
		case BattleVoice.NormalAttack1:
			return string.Format("uv{0:D4}_bt_{1:D2}_1", unitId, (int)BattleVoice.NormalAttack);
		case BattleVoice.NormalAttack2:
			return string.Format("uv{0:D4}_bt_{1:D2}_2", unitId, (int)BattleVoice.NormalAttack);
		case BattleVoice.NormalAttack3:
			return string.Format("uv{0:D4}_bt_{1:D2}_3", unitId, (int)BattleVoice.NormalAttack);
		case BattleVoice.SpecialAction1:
			return string.Format("uv{0:D4}_bt_{1:D2}_1", unitId, (int)BattleVoice.SpecialActionSmall);
		case BattleVoice.SpecialAction2:
			return string.Format("uv{0:D4}_bt_{1:D2}_2", unitId, (int)BattleVoice.SpecialActionSmall);
		case BattleVoice.SpecialAction3:
			return string.Format("uv{0:D4}_bt_{1:D2}_1", unitId, (int)BattleVoice.SpecialActionLarge);
		case BattleVoice.SpecialAction4:
			return string.Format("uv{0:D4}_bt_{1:D2}_2", unitId, (int)BattleVoice.SpecialActionLarge);
		// DeadPartner (19) gives "uv0131_bt_19_p" for unit 131.
		case BattleVoice.DeadPartner:
			return string.Format("uv{0:D4}_bt_{1:D2}_p", unitId, (int)BattleVoice.DeadPartner);
		// Weapon action cues come from the unit's master record, and a unit id absent from
		// UnitMasterData gives an empty string.
		case BattleVoice.WeaponAction:
			if(CacheManager.UnitMasterData.ContainsKey(unitId.ToString())){
				return CacheManager.UnitMasterData[unitId.ToString()].weapon_cue;
			}
			return string.Empty;
		default:
			// Other values are formatted as they are, e.g. Dead (11) gives "uv0131_bt_11"; D2 pads
			// but never trims, so LifeCautionPartner (1007) gives "uv0131_bt_1007".
			return string.Format("uv{0:D4}_bt_{1:D2}", unitId, (int)type);
		}
	}

	// 戦闘ボイスのキューシート名
	public static string GetBattleCueSheet(int unitId, BattleVoice type){
		// Sheet names drop the variant suffix, so NormalAttack1 to NormalAttack3 all resolve to
		// sheet "uv0131_bt_01" for unit 131, while GetBattleCueName picks the cue inside that
		// sheet; DeadPartner keeps the "_p" suffix in both names.
		switch(type){
		case BattleVoice.NormalAttack1:
		case BattleVoice.NormalAttack2:
		case BattleVoice.NormalAttack3:
			return string.Format("uv{0:D4}_bt_{1:D2}", unitId, (int)BattleVoice.NormalAttack);
		case BattleVoice.SpecialAction1:
		case BattleVoice.SpecialAction2:
			return string.Format("uv{0:D4}_bt_{1:D2}", unitId, (int)BattleVoice.SpecialActionSmall);
		case BattleVoice.SpecialAction3:
		case BattleVoice.SpecialAction4:
			return string.Format("uv{0:D4}_bt_{1:D2}", unitId, (int)BattleVoice.SpecialActionLarge);
		case BattleVoice.DeadPartner:
			return string.Format("uv{0:D4}_bt_{1:D2}_p", unitId, (int)BattleVoice.DeadPartner);
		case BattleVoice.WeaponAction:
			if(CacheManager.UnitMasterData.ContainsKey(unitId.ToString())){
				return CacheManager.UnitMasterData[unitId.ToString()].weapon_cuesheet;
			}
			return string.Empty;
		default:
			return string.Format("uv{0:D4}_bt_{1:D2}", unitId, (int)type);
		}
	}

	// 初回ダウンロードするファイル名
	public static List<string> GetFirstDownloadFileNames(){
		// The list is built in a fixed order: BGM sheets, then story character voice sheets, then
		// the sound effect sheets that are always added.
		List<string> fileNames = new List<string>();

		if(!Singleton<Config>.Instance.isSkipDownloadBGM){
			// Title and NoSound are skipped, so this adds the other 13 BGMName entries.
			foreach(string bgmName in BGMName){
				if(bgmName == BGMName[(int)BGM.Title] || bgmName == BGMName[(int)BGM.NoSound]){
					continue;
				}
				fileNames.Add(bgmName);
			}
		}

		// Voice sheets are added only when the config skip flag is clear and CriSoundManager
		// reports that voices load.
		if(!Singleton<Config>.Instance.isSkipDownloadVoice && Singleton<CriSoundManager>.Instance.GetIsLoadVoice()){
			// Nine of the thirteen StoryChara values are listed; each becomes its id padded to
			// four digits, e.g. Roran (131) gives "0131CharacterVoice".
			StoryChara[] voiceCharas = {
				StoryChara.Roran,
				StoryChara.Pipi,
				StoryChara.Rebera,
				StoryChara.Cecil,
				StoryChara.Velonica,
				StoryChara.Aldo,
				StoryChara.Noel,
				StoryChara.Jesran,
				StoryChara.Gehalt,
			};
			foreach(StoryChara chara in voiceCharas){
				fileNames.Add(string.Format("{0:D4}CharacterVoice", (int)chara));
			}
		}

		// Everything from here on is always added: 1 + 30 + 33 + 4 + 10 = 78 names, so the
		// returned list holds between 78 and 100 entries.
		fileNames.Add("TestACF");
		// This loop adds he0001 through he0030.
		for(int i = 1; i <= 30; ++i){
			fileNames.Add(string.Format("he{0:D4}", i));
		}
		fileNames.AddRange(EmotionSEName);
		for(int i = 1; i <= 4; ++i){
			fileNames.Add(string.Format("bs{0:D4}", i));
		}
		fileNames.Add("BattleStatusSE");
		fileNames.Add("SummonEnemy");
		fileNames.Add("Gacha1");
		fileNames.Add("Gacha10");
		fileNames.Add("GachaW");
		fileNames.Add("Skill_SE_Root");
		fileNames.Add("Enemy_Voice_Root");
		fileNames.Add("GimmickEffectSE");
		fileNames.Add("SystemSE");
		fileNames.Add("BattleSystemSE");
		return fileNames;
	}

	// マスターのBGM ID(0は未設定)をBGMのインデックスにする
	static int ToBgmIndex(int masterBgmId, int defaultIndex){
		// Master tables store BGM ids one-based with 0 meaning unset: id 6 becomes index 5
		// (Battle), and 0 returns defaultIndex.
		return masterBgmId != 0 ? masterBgmId - 1 : defaultIndex;
	}

	// 戦闘BGMのID
	public static int GetBattleBgmId(int questType, int questId, int difficulty, int eventType = 1000){
		// A Tutorial value of 4 or training mode skips the master data and always uses the
		// standard battle track.
		if(Singleton<GameDataManager>.Instance.userData.Tutorial == 4 || PhotonSingleton<Battle.BattleManager>.Instance.IsTrainingMode){
			return (int)BGM.Battle;
		}

		string questKey = questId.ToString();
		string difficultyKey = difficulty.ToString();

		// questType selects the master table, and key order differs by table: zone, step, multi
		// quest and dimension records are keyed by difficulty then quest; raid and event multi
		// quest records are keyed by quest then difficulty; experience zone records are keyed by
		// quest alone.
		switch(questType){
		case 1:
			return ToBgmIndex(CacheManager.ZoneMasterData[difficultyKey][questKey].battle_bgm_id, (int)BGM.Battle);
		case 2:
			return ToBgmIndex(CacheManager.BattleStepDifficultyMasterData[difficultyKey][questKey].battle_bgm_id, (int)BGM.Battle);
		case 3:
			return ToBgmIndex(CacheManager.MultiQuestMasterData[difficultyKey][questKey].battle_bgm_id, (int)BGM.Battle);
		case 4:
			// Within questType 4, eventType 1000 reads raid data, 2000 reads dimension data, and
			// any other value reads the event multi quest table; the default of 1000 selects raid
			// when no eventType is passed.
			if(eventType == 1000){
				return ToBgmIndex(CacheManager.RaidQuestMasterData[questKey][difficultyKey].battle_bgm_id, (int)BGM.Battle);
			}
			if(eventType == 2000){
				return ToBgmIndex(CacheManager.DimensionQuestMasterData[difficultyKey][questKey].battle_bgm_id, (int)BGM.Battle);
			}
			return ToBgmIndex(CacheManager.EventMultiQuestMasterData[questKey][difficultyKey].battle_bgm_id, (int)BGM.Battle);
		case 5:
			return ToBgmIndex(CacheManager.ExperienceZoneMasterData[questKey].battle_bgm_id, (int)BGM.Battle);
		default:
			// Unknown quest types return Battle without reading master data.
			return (int)BGM.Battle;
		}
	}

	// ボスBGMのID
	public static int GetBossBgmId(int questType, int questId, int difficulty, int eventType = -1){
		// Uses the same tables and key orders as GetBattleBgmId but reads boss_bgm_id, with
		// BossBattle as the main fallback.
		if(Singleton<GameDataManager>.Instance.userData.Tutorial == 4 || PhotonSingleton<Battle.BattleManager>.Instance.IsTrainingMode){
			return (int)BGM.BossBattle;
		}

		string questKey = questId.ToString();
		string difficultyKey = difficulty.ToString();

		switch(questType){
		case 1:
			return ToBgmIndex(CacheManager.ZoneMasterData[difficultyKey][questKey].boss_bgm_id, (int)BGM.BossBattle);
		case 2:
			return ToBgmIndex(CacheManager.BattleStepDifficultyMasterData[difficultyKey][questKey].boss_bgm_id, (int)BGM.BossBattle);
		case 3:
			return ToBgmIndex(CacheManager.MultiQuestMasterData[difficultyKey][questKey].boss_bgm_id, (int)BGM.BossBattle);
		case 4:
			// Fallbacks differ by table: raid falls back to RaidBoss, dimension to Battle, and the
			// others to BossBattle. Because eventType defaults to -1 here, questType 4 called
			// without an eventType reads the event multi quest table.
			if(eventType == 1000){
				return ToBgmIndex(CacheManager.RaidQuestMasterData[questKey][difficultyKey].boss_bgm_id, (int)BGM.RaidBoss);
			}
			if(eventType == 2000){
				return ToBgmIndex(CacheManager.DimensionQuestMasterData[difficultyKey][questKey].boss_bgm_id, (int)BGM.Battle);
			}
			return ToBgmIndex(CacheManager.EventMultiQuestMasterData[questKey][difficultyKey].boss_bgm_id, (int)BGM.BossBattle);
		case 5:
			return ToBgmIndex(CacheManager.ExperienceZoneMasterData[questKey].boss_bgm_id, (int)BGM.BossBattle);
		default:
			return (int)BGM.BossBattle;
		}
	}
		
	// ストーリーキャラ
	public enum StoryChara{
		/// <summary>
		/// These ids run from 131 to 143; GetUnitType tests a unit's base_id against them, and
		/// GetFirstDownloadFileNames formats some of them into voice sheet names.
		/// </summary>
		Roran = 131,
		Rebera = 132,
		Cecil = 133,
		Velonica = 134,
		Aldo = 135,
		Noel = 136,
		Jesran = 137,
		Machilda= 138,
		Keines= 139,
		Deata= 140,
		Gehalt = 141,
		Kees = 142,
		Pipi = 143,
	}

	// 主人公ボイスのID 戦闘
	public enum BattleVoice
	{
		/// <summary>
		/// 1000 to 1007 and 1008 are variant ids that GetBattleCueName and GetBattleCueSheet
		/// resolve to a base kind; NormalAttack restarts the count at 1, so SpecialActionLarge is
		/// 15 and DeadPartner is 19, the numbers that appear in the cue names.
		/// </summary>
		NormalAttack1 = 1000,	
		NormalAttack2,		
		NormalAttack3,		
		SpecialAction1,	
		SpecialAction2,	
		SpecialAction3,	
		SpecialAction4,	
		LifeCautionPartner, 
		NormalAttack = 1,
		SpecialActionSmall,
		TimeUpOneMinute,
		Break,
		PartsBreak,
		JobAction,
		DamageSmall,			// ダメージ小
		DamageLarge,			// ダメージ大
		UltGaugeMax,			// アルティメットゲージ満タン
		BossAppear,
		Dead,					// 戦闘不能
		GameOver,				// 全滅
		WaveClear,				// ウェーブクリア
		BattleStart,			// バトル開始
		SpecialActionLarge,
		Ult,					// アルティメットスキル
		LifeCaution,			// 体力ピンチ
		StageClear,				// ステージクリア
		DeadPartner,			// パートナーが戦闘不能になった時
		WeaponAction = 1008,	// ウェポンアクション
	}

	// 敵ボイスのID 戦闘
	public enum EnemyVoice{
		/// <summary>
		/// DamageSmall through Break (0 to 4) match the indices of EnemyVoiceName, whose {0:D4}
		/// slot takes an id, e.g. 12 gives "mv0012_dmgs".
		/// </summary>
		None = -1,
		DamageSmall = 0,	// damages
		DamageLarge = 1,	// damagel
		Dead = 2,			// death
		Appear = 3,			// appear
		Break = 4,			// breaked
		Attack = 5,
	}

	// その他のキャラボイス
	public enum EtcVoice{
		StartupMorning = 1,
		StartupNoon = 2,
		StartupNight = 3,
		StartupMidNight = 4,
		Greeting = 5,
		RaidAnnounce = 6,
		RaidAppear = 7,
		NewGet = 8,
		DuplicateGet = 9,
		CharaSelect = 10,
		BreakLimit = 11,
		SkillUpgrade = 12,
		LevelUp = 13,
		LevelMax = 14,
		SkillRelease = 15,
		AbilityRelease = 16,
		BattleTransition = 17,
		Greeting1 = 18,
		Greeting2 = 19,
		Greeting3 = 20,
	}

	// 敵ボイスのファイル名
	public static readonly string[] EnemyVoiceName =  {"mv{0:D4}_dmgs",
														"mv{0:D4}_dmgl",
														"mv{0:D4}_death",
														"mv{0:D4}_appear",
														"mv{0:D4}_breaked"};
	
	// 戦闘用SEのID
	public enum BattleSystemSE{
		WaveStart = 1,
		WaveClear = 2,
		Warning = 3,
		BossAppear = 4,
		BossWaveStart = 5,
		GameClear = 6,
		ItemDrop = 7,
		ItemGet = 8,
		ItemGetRune = 9,
		PartsBreak = 10,	
		Break = 11,	
		RareAppear = 12,	
		UltCutIn = 13,
		TargetChange = 14,
		LifeDecrease = 15,
		PartyDefeat = 16,
		PartyRest = 17,
		VerticalChara = 18,
		HorizonalChara = 19,
		MissionClear = 20,
		CrystalCount = 21,
		RuneGet = 22,
		LevelUp = 23,
		JobLevelUp = 24,
		GaugeUp = 25,
		MultiRankUp = 26,
		MissionAllClear = 27,
		RewardRoomMaster = 28,
		ExpRareMonster = 29, // 経験値レアモンスター
		FirstContactCutin = 30, // 初回接触カットイン
		MultiRankSoulCrystal = 31,
		RaidGCDecrease = 32,
		TimeOver = 33, // タイムオーバーになった時のSE
		MRRaiseQuestOpen = 34,
		FeverTime = 35, // フィーバータイムSE
		WeaponAction = 36,		// ウェポンアクションSE
		DimensionResultTreasureOpen = 37,
	}

	// ユニット経験値増加SE
	public enum SoloExpUP{
		WhiteLong = 1,
		Red = 2,
		Blue = 3,
		Yellow = 4,
		WhiteShort = 5,
	}

	// その他戦闘SE
	public enum BattleOtherSE{
		None = 0,
		Dash = 1,
		BackStep = 2,
		ChargeIn = 3,
		ChargeOut = 4,
		MagicCast = 5,
	}
}
