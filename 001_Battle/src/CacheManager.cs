/*
 * Holds the game's master-data tables as public static collections and tracks, for each table,
 * whether it has been read. Initialize, run by the static constructor and callable again, clears
 * every collection and registers it in loadStates under a file name with the state Waiting. Load
 * runs either directly or on a background thread started by LoadLocalMasterBackground. For each
 * Waiting entry it dispatches on the name, reads and maps that table's JSON through
 * GameMasterManager and LitJson, assigns the result to the field and marks the entry Loaded or
 * Error. Load replaces field objects, so each entry also records the collection last assigned, and
 * FindState resolves a collection to its entry either as a registry key or through that record.
 * Callers poll GetLoadState or IsAllMasterLoaded, often with the names from GetMypageMasterList,
 * before reading the fields.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;

/// マスターデータキャッシュマネージャ.
public static class CacheManager
{

	/// <summary>
	/// Waiting is the first member, so it is the enum's default value (0). A State that Initialize
	/// creates without setting LoadState therefore starts as Waiting, which is the only state Load
	/// picks up. Error is stored by Load when a read throws, and GetLoadState also returns it for a
	/// collection that matches no entry.
	/// </summary>
	public enum LoadState
	{
		Waiting,//待機中
		Loading,//読み込み中
		Loaded,//読み込み完了
		Error//キャッシュなし
	}

	/// <summary>
	/// One registry entry per table. MasterName is both the key Load's switch dispatches on and the
	/// name passed to LoadFile. Cache holds the collection object most recently associated with the
	/// entry, so a field that Load has replaced can still be traced back to its entry.
	/// </summary>
	class State
	{
		/// <summary>
		/// Written by Load (Loading, then Loaded or Error) and by both SetLoadState overloads. Read
		/// by GetLoadState and both IsAllMasterLoaded overloads, which may poll it from another
		/// thread while Load runs in the background.
		/// </summary>
		public LoadState LoadState;
		/// <summary>
		/// Must equal one of Load's case labels character for character for the table to be read.
		/// The comparison is ordinal and case-sensitive, so "shaderHash" and "shaderhash" would be
		/// different names.
		/// </summary>
		public string MasterName;
		/// <summary>
		/// Typed as object because the tables have different generic types. Initialize sets it,
		/// Deserialize overwrites it with each result it returns, and the ng_words case overwrites
		/// it once more with the list it builds. FindState compares it by reference only.
		/// </summary>
		public object Cache;
	}


	/// <summary>
	/// Registry of all tables, keyed by the collection instances registered by the latest
	/// Initialize. List and Dictionary do not override Equals or GetHashCode, so keys compare by
	/// reference: two empty dictionaries of the same type are still different keys. Load never
	/// updates the keys, so after a table is read its key is the old, cleared instance, and only
	/// Cache points at the object the field now holds.
	/// </summary>
	private static Dictionary<ICollection, State> loadStates = new Dictionary<ICollection, State>();

	// マスターデータ
	public static Dictionary<string, UnitDataModel> UnitMasterData = new Dictionary<string, UnitDataModel>();
	/// <summary>
	/// Two-level table: LitJson fills it from a JSON object whose values are themselves objects, so
	/// a lookup needs an outer key and then an inner key. Like the other table fields, it holds an
	/// empty collection until Load reads its file and assigns a new one.
	/// </summary>
	public static Dictionary<string, Dictionary<string, UnitCommandDataModel>> UnitCommandMasterData = new Dictionary<string, Dictionary<string, UnitCommandDataModel>>();
	public static Dictionary<string, SkillDataModel> SkillMasterData = new Dictionary<string, SkillDataModel>();
	public static Dictionary<string, Dictionary<string, SkillAtkDataModel>> SkillAtkMasterData = new Dictionary<string, Dictionary<string, SkillAtkDataModel>>();
	public static Dictionary<string, Dictionary<string, MonsterSkillAtkDataModel>> MonsterSkillAtkMasterData = new Dictionary<string, Dictionary<string, MonsterSkillAtkDataModel>>();
	public static Dictionary<string, MonsterCategryDataModel> MonsterCategoryMasterData = new Dictionary<string, MonsterCategryDataModel>();
	public static Dictionary<string, Dictionary<string, MonsterCommandDataModel>> MonsterCommandMasterData = new Dictionary<string, Dictionary<string, MonsterCommandDataModel>>();
	public static Dictionary<string, MonsterDataModel> MonsterMasterData = new Dictionary<string, MonsterDataModel>();
	public static Dictionary<string, JobDataModel> JobMasterData = new Dictionary<string, JobDataModel>();
	public static Dictionary<string, JobCategoryDataModel> JobCategoryMasterData = new Dictionary<string, JobCategoryDataModel>();
	public static Dictionary<string, AreaDataModel> AreaMasterData = new Dictionary<string, AreaDataModel>();
	public static Dictionary<string, AccessoryDataModel> AccessoryMasterData = new Dictionary<string, AccessoryDataModel>();
	public static Dictionary<string, MonsterAIDataModel> MonsterAIMasterData = new Dictionary<string, MonsterAIDataModel>();
	public static Dictionary<string, MonsterSkillDataModel> MonsterSkillMasterData = new Dictionary<string, MonsterSkillDataModel>();
	public static Dictionary<string, OugiDataModel> OugiMasterData = new Dictionary<string, OugiDataModel>();
	public static Dictionary<string, Dictionary<string, OugiAtkDataModel>> OugiAtkMasterData = new Dictionary<string, Dictionary<string, OugiAtkDataModel>>();
	public static Dictionary<string, MissionDataModel> MissionMasterData = new Dictionary<string, MissionDataModel>();
	public static Dictionary<string, Dictionary<string, StoryDataModel>> StoryMasterData = new Dictionary<string, Dictionary<string, StoryDataModel>>();
	public static Dictionary<string, Dictionary<string, QuestDataModel>> QuestMasterData = new Dictionary<string, Dictionary<string, QuestDataModel>>();
	public static Dictionary<string, Dictionary<string, MultiQuestDataModel>> MultiQuestMasterData = new Dictionary<string, Dictionary<string, MultiQuestDataModel>>();
	public static Dictionary<string, Dictionary<string, MonsterPartsDataModel>> MonsterPartsMasterData = new Dictionary<string, Dictionary<string, MonsterPartsDataModel>>();
	public static Dictionary<string, LoginBonusDataModel> LoginBonusMasterData = new Dictionary<string, LoginBonusDataModel>();
	public static Dictionary<string, AbilityDataModel> AbilityMasterData = new Dictionary<string, AbilityDataModel>();
	public static Dictionary<string, Dictionary<string, MultiQuestMissionDataModel>> MultiQuestMissionMasterData = new Dictionary<string, Dictionary<string, MultiQuestMissionDataModel>>();
	public static Dictionary<string, EventDataModel> EventMasterData = new Dictionary<string, EventDataModel>();
	public static Dictionary<string, Dictionary<string, EventMultiQuestDataModel>> EventMultiQuestMasterData = new Dictionary<string, Dictionary<string, EventMultiQuestDataModel>>();
	public static Dictionary<string, BattleStepDropDataModel> BattleStepDropMasterData = new Dictionary<string, BattleStepDropDataModel>();
	public static Dictionary<string, Dictionary<string, BattleStepWaveDataModel>> BattleStepWaveMasterData = new Dictionary<string, Dictionary<string, BattleStepWaveDataModel>>();
	public static Dictionary<string, Dictionary<string, MapDataModel>> MapMasterData = new Dictionary<string, Dictionary<string, MapDataModel>>();
	public static Dictionary<string, Dictionary<string, EventQuestDropDataModel>> EventQuestDropMasterData = new Dictionary<string, Dictionary<string, EventQuestDropDataModel>>();
	public static Dictionary<string, Dictionary<string, EventQuestWaveDataModel>> EventQuestWaveMasterData = new Dictionary<string, Dictionary<string, EventQuestWaveDataModel>>();
	public static Dictionary<string, Dictionary<string, EventQuestMissionDataModel>> EventQuestMissionMasterData = new Dictionary<string, Dictionary<string, EventQuestMissionDataModel>>();
	public static Dictionary<string, Dictionary<string, MultiQuestWaveDataModel>> MultiQuestWaveMasterData = new Dictionary<string, Dictionary<string, MultiQuestWaveDataModel>>();
	public static Dictionary<string, MultiQuestDropDataModel> MultiQuestDropMasterData = new Dictionary<string, MultiQuestDropDataModel>();
	public static Dictionary<string, MultiRankDataModel> MultiRankMasterData = new Dictionary<string, MultiRankDataModel>();
	public static Dictionary<string, MultiRankCategoryDataModel> MultiRankCateoryMasterData = new Dictionary<string, MultiRankCategoryDataModel>();
	public static Dictionary<string, Dictionary<string, UnitStoryDataModel>> UnitStoryMasterData = new Dictionary<string, Dictionary<string, UnitStoryDataModel>>();
	public static Dictionary<string, UnitRegistDataModel> UnitRegistMasterData = new Dictionary<string, UnitRegistDataModel>();
	public static Dictionary<string, UnitCommentDataModel> UnitCommentMasterData = new Dictionary<string, UnitCommentDataModel>();
	public static Dictionary<string, Dictionary<string, UnitUnlockDataModel>> UnitUnlockMasterData = new Dictionary<string, Dictionary<string, UnitUnlockDataModel>>();
	public static Dictionary<string, SkillBaseDataModel> SkillBaseMasterData = new Dictionary<string, SkillBaseDataModel>();
	public static Dictionary<string, Dictionary<string, SkillUpgradeDataModel>> SkillUpgradeMasterData = new Dictionary<string, Dictionary<string, SkillUpgradeDataModel>>();
	public static Dictionary<string, MonsterBaseDataModel> MonsterBaseMasterData = new Dictionary<string, MonsterBaseDataModel>();
	public static Dictionary<string, MonsterResistDataModel> MonsterResistMasterData = new Dictionary<string, MonsterResistDataModel>();
	public static Dictionary<string, Dictionary<string, FacilityDataModel>> FacilityMasterData = new Dictionary<string, Dictionary<string, FacilityDataModel>>();
	public static Dictionary<string, Dictionary<string, ZoneDataModel>> ZoneMasterData = new Dictionary<string, Dictionary<string, ZoneDataModel>>();
	public static Dictionary<string, ZoneDropDataModel> ZoneDropMasterData = new Dictionary<string, ZoneDropDataModel>();
	public static Dictionary<string, Dictionary<string, ZoneWaveDataModel>> ZoneWaveMasterData = new Dictionary<string, Dictionary<string, ZoneWaveDataModel>>();
	public static Dictionary<string, Dictionary<string, ZoneMissionDataModel>> ZoneMissionMasterData = new Dictionary<string, Dictionary<string, ZoneMissionDataModel>>();
	public static Dictionary<string, Dictionary<string, BattleStepDifficultyDataModel>> BattleStepDifficultyMasterData = new Dictionary<string, Dictionary<string, BattleStepDifficultyDataModel>>();
	public static Dictionary<string, Dictionary<string, TreasureStepDifficultyDataModel>> TreasureStepDifficultyMasterData = new Dictionary<string, Dictionary<string, TreasureStepDifficultyDataModel>>();
	public static Dictionary<string, CraftBoardDataModel> CraftBoardMasterData = new Dictionary<string, CraftBoardDataModel>();
	public static Dictionary<string, Dictionary<string, GiftDataModel>> GiftMasterData = new Dictionary<string, Dictionary<string, GiftDataModel>>();
	public static Dictionary<string, GiftMapDataModel> GiftMapMasterData = new Dictionary<string, GiftMapDataModel>();
	public static Dictionary<string, RuneDataModel> RuneMasterData = new Dictionary<string, RuneDataModel>();
	public static Dictionary<string, RuneCategoryDataModel> RuneCategoryMasterData = new Dictionary<string, RuneCategoryDataModel>();
	public static Dictionary<string, Dictionary<string, AdventureDataModel>> AdventureMasterData = new Dictionary<string, Dictionary<string, AdventureDataModel>>();
	public static Dictionary<string, Dictionary<string, AccessoryUpgradeDataModel>> AccessoryUpgradeMasterData = new Dictionary<string, Dictionary<string, AccessoryUpgradeDataModel>>();
	public static Dictionary<string, MonsterAiBaseDataModel> MonsterAiBaseMasterData = new Dictionary<string, MonsterAiBaseDataModel>();
	public static Dictionary<string, RarityDataModel> RarityMasterData = new Dictionary<string, RarityDataModel>();
	public static Dictionary<string, EnchantMasterDataModel> EnchantMasterData = new Dictionary<string, EnchantMasterDataModel>();
	public static Dictionary<string, UnitExpDataModel> UnitExpMasterData = new Dictionary<string, UnitExpDataModel>();
	public static Dictionary<string, GrowStageDataModel> GrowStageMasterData = new Dictionary<string, GrowStageDataModel>();
	public static Dictionary<string, BgLocationDataModel> BgLocationMasterData = new Dictionary<string, BgLocationDataModel>();
	public static Dictionary<string, IconsDataModel> IconsMasterData = new Dictionary<string, IconsDataModel>();
	public static Dictionary<string, Dictionary<string, LimitBreakDataModel>> LimitBreakMasterData = new Dictionary<string, Dictionary<string, LimitBreakDataModel>>();
	public static Dictionary<string, GetTearsDataModel> GetTearsMasterData = new Dictionary<string, GetTearsDataModel>();
	public static Dictionary<string, Dictionary<string, AdventurePastDataModel>> AdventurePastMasterData = new Dictionary<string, Dictionary<string, AdventurePastDataModel>>();
	public static Dictionary<string, Dictionary<string, RaidQuestDataModel>> RaidQuestMasterData = new Dictionary<string, Dictionary<string, RaidQuestDataModel>>();
	public static Dictionary<string, RaidDropDataModel> RaidDropMasterData = new Dictionary<string, RaidDropDataModel>();
	public static Dictionary<string, Dictionary<string, EventPointDataModel>> EventPointMasterData = new Dictionary<string, Dictionary<string, EventPointDataModel>>();
	public static Dictionary<string, EventItemDataModel> EventItemMasterData = new Dictionary<string, EventItemDataModel>();
	public static Dictionary<string, Dictionary<string, RaidEventPointDataModel>> RaidEventPointMasterData = new Dictionary<string, Dictionary<string, RaidEventPointDataModel>>();
	public static Dictionary<string, Dictionary<string, EventAdventureDataModel>> EventAdventureMasterData = new Dictionary<string, Dictionary<string, EventAdventureDataModel>>();
	public static Dictionary<string, Dictionary<string, EventAdventurePastDataModel>> EventAdventurePastMasterData = new Dictionary<string, Dictionary<string, EventAdventurePastDataModel>>();
	public static Dictionary<string, EventLevelDataModel> EventLevelMasterData = new Dictionary<string, EventLevelDataModel>();
	public static Dictionary<string, Dictionary<string, ComebackBonusDataModel>> ComebackBonusMasterData = new Dictionary<string, Dictionary<string, ComebackBonusDataModel>>();
	public static Dictionary<string, TearsExchangeDataModel> TearsExchangeMasterData = new Dictionary<string, TearsExchangeDataModel>();
	public static Dictionary<string, JobLvDataModel> JobLvMasterData = new Dictionary<string, JobLvDataModel>();
	public static Dictionary<string, Dictionary<string, TutorialZoneDataModel>> TutorialZoneMasterData = new Dictionary<string, Dictionary<string, TutorialZoneDataModel>>();
	public static Dictionary<string, Dictionary<string, TutorialZoneWaveDataModel>> TutorialZoneWaveMasterData = new Dictionary<string, Dictionary<string, TutorialZoneWaveDataModel>>();
	public static Dictionary<string, Dictionary<string, UnitVoiceListDataModel>> UnitVoiceListMasterData = new Dictionary<string, Dictionary<string, UnitVoiceListDataModel>>();
	public static Dictionary<string, Dictionary<string, ElementInfoDataModel>> ElementInfoMasterData = new Dictionary<string, Dictionary<string, ElementInfoDataModel>>();
	public static Dictionary<string, Dictionary<string, TrainingZoneDataModel>> TrainingZoneMasterData = new Dictionary<string, Dictionary<string, TrainingZoneDataModel>>();
	public static Dictionary<string, Dictionary<string, TrainingZoneWaveDataModel>> TrainingZoneWaveMasterData = new Dictionary<string, Dictionary<string, TrainingZoneWaveDataModel>>();
	public static Dictionary<string, TrainingZoneDropDataModel> TrainingZoneDropMasterData = new Dictionary<string, TrainingZoneDropDataModel>();
	public static Dictionary<string, TipsMasterDataModel> TipsMasterData = new Dictionary<string, TipsMasterDataModel>();
	/// <summary>
	/// Not filled directly from JSON. The ng_words case reads a string-to-string object and keeps
	/// only the values, so the keys in that file never appear here.
	/// </summary>
	public static List<string> NgWordMaster = new List<string>();
	public static Dictionary<string, FailMasterDataModel> FailMasterData = new Dictionary<string, FailMasterDataModel>();
	public static Dictionary<string, RaidEventDataModel> RaidEventMasterData = new Dictionary<string, RaidEventDataModel>();
	public static Dictionary<string, EventMissionDataModel> EventMissionMasterData = new Dictionary<string, EventMissionDataModel>();
	public static Dictionary<string, MultiFilterDataModel> MultiFilterMasterData = new Dictionary<string, MultiFilterDataModel>();
	/// <summary>
	/// Read directly as a JSON array of strings under the name shaderHash. It is the second table
	/// GetMypageMasterList names.
	/// </summary>
	public static List<string> ShaderList = new List<string>();
	public static Dictionary<string, string> AssetHashData = new Dictionary<string, string>();
	/// <summary>
	/// Filled from the soundVersion file as a map of string keys to uint values; MovieVersionData
	/// below is read the same way from movieVersion.
	/// </summary>
	public static Dictionary<string, uint> SoundVersionData = new Dictionary<string, uint>();
	public static Dictionary<string, uint> MovieVersionData = new Dictionary<string, uint>();
	public static Dictionary<string, List<string>> ReferenceList = new Dictionary<string, List<string>>();
	public static Dictionary<string, ExperienceZoneDataModel> ExperienceZoneMasterData = new Dictionary<string, ExperienceZoneDataModel>();
	public static Dictionary<string, Dictionary<string, ExperienceZoneWaveDataModel>> ExperienceZoneWaveMasterData = new Dictionary<string, Dictionary<string, ExperienceZoneWaveDataModel>>();
	public static Dictionary<string, ExperienceZoneDropDataModel> ExperienceZoneDropMasterData = new Dictionary<string, ExperienceZoneDropDataModel>();
	public static Dictionary<string, Dictionary<string, ExperienceZoneMissionDataModel>> ExperienceZoneMissionMasterData = new Dictionary<string, Dictionary<string, ExperienceZoneMissionDataModel>>();
	public static Dictionary<string, WeaponDataModel> WeaponMasterData = new Dictionary<string, WeaponDataModel>();
	public static Dictionary<string, WeaponMainSkillBaseDataModel> WeaponMainSkillBaseMasterData = new Dictionary<string, WeaponMainSkillBaseDataModel>();
	public static Dictionary<string, Dictionary<string, WeaponMainSkillUpgradeDataModel>> WeaponMainSkillUpgradeMasterData = new Dictionary<string, Dictionary<string, WeaponMainSkillUpgradeDataModel>>();
	public static Dictionary<string, Dictionary<string, WeaponMainSkillAtkDataModel>> WeaponMainSkillAtkMasterData = new Dictionary<string, Dictionary<string, WeaponMainSkillAtkDataModel>>();
	public static Dictionary<string, Dictionary<string, WeaponSubSkillDataModel>> WeaponSubSkillMasterData = new Dictionary<string, Dictionary<string, WeaponSubSkillDataModel>>();
	public static Dictionary<string, WeaponRarityDataModel> WeaponRarityMasterData = new Dictionary<string, WeaponRarityDataModel>();
	public static Dictionary<string, TrapSkillDataModel> TrapSkillMasterData = new Dictionary<string, TrapSkillDataModel>();
	public static Dictionary<string, Dictionary<string, TrapSkillAtkDataModel>> TrapSkillAtkMasterData = new Dictionary<string, Dictionary<string, TrapSkillAtkDataModel>>();
	public static Dictionary<string, UnitBaseDataModel> UnitBaseMasterData = new Dictionary<string, UnitBaseDataModel>();
	public static Dictionary<string, GuildActivityDataModel> GuildActivityMasterData = new Dictionary<string, GuildActivityDataModel>();
	public static Dictionary<string, GuildPolicyDataModel> GuildPolicyMasterData = new Dictionary<string, GuildPolicyDataModel>();
	public static Dictionary<string, GuildIconsDataModel> GuildIconsMasterData = new Dictionary<string, GuildIconsDataModel>();
	public static Dictionary<string, DimensionCategoryDataModel> DimensionCategoryMasterData = new Dictionary<string, DimensionCategoryDataModel>();
	public static Dictionary<string, Dictionary<string, DimensionRewardDataModel>> DimensionRewardMasterData = new Dictionary<string, Dictionary<string, DimensionRewardDataModel>>();
	public static Dictionary<string, Dictionary<string, DimensionQuestDataModel>> DimensionQuestMasterData = new Dictionary<string, Dictionary<string, DimensionQuestDataModel>>();
	/// <summary>
	/// Three-level table read by the dimension_treasure case. A lookup needs three string keys,
	/// outer to inner, before it reaches a DimensionTreasureDataModel.
	/// </summary>
	public static Dictionary<string, Dictionary<string, Dictionary<string, DimensionTreasureDataModel>>> DimensionTreasureMasterData = new Dictionary<string, Dictionary<string, Dictionary<string, DimensionTreasureDataModel>>>();
	public static Dictionary<string, Dictionary<string, DimensionBurstDataModel>> DimensionBurstMasterData = new Dictionary<string, Dictionary<string, DimensionBurstDataModel>>();
	public static Dictionary<string, Dictionary<string, DimensionGimmickDataModel>> DimensionGimmickMasterData = new Dictionary<string, Dictionary<string, DimensionGimmickDataModel>>();
	public static Dictionary<string, DimensionKeyDataModel> DimensionKeyMasterData = new Dictionary<string, DimensionKeyDataModel>();
	public static Dictionary<string, AwakeningItemDataModel> AwakeningItemMasterData = new Dictionary<string, AwakeningItemDataModel>();
	public static Dictionary<string, Dictionary<string, DimensionWaveDataModel>> DimensionWaveMasterData = new Dictionary<string, Dictionary<string, DimensionWaveDataModel>>();
	public static Dictionary<string, Dictionary<string, DimensionMissionDataModel>> DimensionMissionMasterData = new Dictionary<string, Dictionary<string, DimensionMissionDataModel>>();
	public static Dictionary<string, GimmickDataModel> GimmickMasterData = new Dictionary<string, GimmickDataModel>();
	public static Dictionary<string, Dictionary<string, UnitAwakeningDataModel>> UnitAwakeningMasterData = new Dictionary<string, Dictionary<string, UnitAwakeningDataModel>>();
	public static Dictionary<string, StackDataModel> StackMasterData = new Dictionary<string, StackDataModel>();
	public static Dictionary<string, Dictionary<string, StackAbilityDataModel>> StackAbilityMasterData = new Dictionary<string, Dictionary<string, StackAbilityDataModel>>();
	/// <summary>
	/// Four-level table read by the weapn_light_lv case, the deepest shape here. A lookup needs
	/// four string keys in turn, and reading a missing key at any level through the indexer throws
	/// KeyNotFoundException.
	/// </summary>
	public static Dictionary<string, Dictionary<string, Dictionary<string, Dictionary<string, WeapnLightLvDataModel>>>> WeapnLightLvMasterData = new Dictionary<string, Dictionary<string, Dictionary<string, Dictionary<string, WeapnLightLvDataModel>>>>();
	public static Dictionary<string, Dictionary<string, BattleStepGimmickDataModel>> BattleStepGimmickMasterData = new Dictionary<string, Dictionary<string, BattleStepGimmickDataModel>>();
	public static Dictionary<string, Dictionary<string, EventQuestGimmickDataModel>> EventQuestGimmickMasterData = new Dictionary<string, Dictionary<string, EventQuestGimmickDataModel>>();
	public static Dictionary<string, Dictionary<string, ZoneGimmickDataModel>> ZoneGimmickMasterData = new Dictionary<string, Dictionary<string, ZoneGimmickDataModel>>();
	public static Dictionary<string, Dictionary<string, MultiQuestGimmickDataModel>> MultiQuestGimmickMasterData = new Dictionary<string, Dictionary<string, MultiQuestGimmickDataModel>>();
	public static Dictionary<string, SkinDataModel> SkinMasterData = new Dictionary<string, SkinDataModel>();

	public static bool IsDone = false;
	/// <summary>
	/// Holds the thread most recently started by LoadLocalMasterBackground. Each call overwrites
	/// it, and nothing in this class joins or inspects it.
	/// </summary>
	private static Thread thread;

	/// <summary>
	/// C# runs the static field initializers in declaration order before this body, so loadStates
	/// and every table field already hold collections when Initialize clears and registers them.
	/// Because the class declares an explicit static constructor, it runs on first access to any
	/// static member.
	/// </summary>
	static CacheManager()
	{
		Initialize();
	}


	/// <summary>
	/// Lookup is by object identity, against the registered collection or the one Load last read
	/// for it. Any other collection reports Error rather than throwing.
	/// </summary>
	public static LoadState GetLoadState<T>(T e) where T : ICollection
	{
		// Worked case: right after Initialize, GetLoadState(AreaMasterData) hits the registry key
		// and returns Waiting. Once Load has read area, AreaMasterData holds a new dictionary, so
		// the key lookup misses and FindState's scan matches the entry's Cache; the same call then
		// returns Loaded, or Error if the read threw. A null argument reaches
		// Dictionary.TryGetValue and throws ArgumentNullException instead of returning Error.
		var found = FindState(e);
		if (found == null)
			return LoadState.Error;
		return found.LoadState;
	}

	/// <summary>
	/// Uses the same lookup as GetLoadState, but a collection that matches no entry is ignored
	/// silently. Setting Waiting queues the table for the next Load. Setting Loaded marks it ready
	/// without reading anything, and both IsAllMasterLoaded overloads then count it as loaded.
	/// </summary>
	public static void SetLoadState<T>(T e, LoadState state) where T : ICollection
	{
		var found = FindState(e);
		if (found == null)
			return;
		found.LoadState = state;
	}

	/// <summary>
	/// Finds the entry by file name instead of by collection, so it works when the caller holds no
	/// reference to the field. The comparison is ordinal and case-sensitive. Only the first
	/// matching entry changes, and an unknown name changes nothing and raises no error. The names
	/// Initialize registers are all distinct, so the first match is also the only one.
	/// </summary>
	public static void SetLoadState(string masterName, LoadState state)
	{
		foreach (var i in loadStates.Values)
		{
			if (i.MasterName == masterName)
			{
				i.LoadState = state;
				return;
			}
		}
	}

	/// <summary>
	/// True only when every registered entry is Loaded. Waiting, Loading and Error all count as not
	/// loaded. One table whose read threw therefore keeps this false until its state changes, for
	/// example by resetting it to Waiting and running Load again.
	/// </summary>
	public static bool IsAllMasterLoaded()
	{
		foreach (var i in loadStates.Values)
		{
			if (i.LoadState != LoadState.Loaded)
				return false;
		}
		return true;

	}

	/// <summary>
	/// Checks only entries whose MasterName appears in masterNames; other entries are skipped
	/// whatever their state. Example: for ["area", "skin", "unknown"] it returns true once area and
	/// skin are both Loaded, because "unknown" matches no entry and is ignored, as is a null item
	/// from GetMypageMasterList. An empty list yields true, and a null list throws
	/// NullReferenceException at the first Contains. Each Contains is a linear search, so the cost
	/// grows with entries times names.
	/// </summary>
	public static bool IsAllMasterLoaded(List<string> masterNames)
	{
		foreach (var i in loadStates.Values)
		{
			if (!masterNames.Contains(i.MasterName))
				continue;
			if (i.LoadState != LoadState.Loaded)
				return false;
		}

		return true;

	}

	/// <summary>
	/// Starts Load on a new thread and returns at once; progress is visible only by polling
	/// GetLoadState or IsAllMasterLoaded. Each call starts another thread and stores it in the
	/// thread field.
	/// </summary>
	public static void LoadLocalMasterBackground()
	{
		// ThreadStart wraps Load itself, so the thread runs the same loop as a direct call.
		thread = new Thread(new ThreadStart(Load));
		// A background thread does not keep the process alive, so when the application exits it
		// does not wait for the remaining tables.
		thread.IsBackground = true;
		thread.Start();
	}

	/// <summary>
	/// Reads the registry's Waiting entries one after another on the calling thread, and may be
	/// called directly instead of through LoadLocalMasterBackground. For each entry it clears the
	/// collection the field holds, reads and maps the file through Deserialize, assigns the result
	/// to the field and sets the entry's final state. A second call reads nothing new unless some
	/// entry has been set back to Waiting or Initialize has rebuilt the registry.
	/// </summary>
	public static void Load()
	{
		// Inside the loop only the State objects change, never the dictionary, so the enumeration
		// stays valid. Adding or removing registry entries while this runs, as Initialize does,
		// would make the enumerator throw InvalidOperationException.
		foreach (var i in loadStates.Values)
		{
		    // Loaded, Loading and Error entries are skipped, so a failed table is not retried on
		    // its own. Calling SetLoadState(name, LoadState.Waiting) and then Load again re-reads
		    // just that table.
		    if (i.LoadState != LoadState.Waiting)
		        continue;
			// The table is marked Loading before the read. If Deserialize throws, the table is
			// marked Error and the remaining tables are still read.
			i.LoadState = LoadState.Loading;
			try
			{
		    // Dispatches on MasterName. Every case follows the same pattern: clear the collection
		    // the field holds, then assign the freshly read one. The type argument given to
		    // Deserialize must match the field's declared type, because the result is assigned
		    // straight to that field.
		    switch (i.MasterName)
            {
				case "monster_skill_atk":
					{
						// Clear empties the old instance in place, so any code still holding it,
						// including the registry key, now sees an empty table. This runs before
						// the read, so a read that throws leaves the field on the emptied instance
						// rather than on its earlier contents.
						if (MonsterSkillAtkMasterData != null)
						{
							MonsterSkillAtkMasterData.Clear();
						}
						// The field now refers to a new object, not the instance registered in
						// loadStates. Deserialize records it as the entry's Cache, so GetLoadState,
						// SetLoadState and GetMasterName still find the entry through this field.
						MonsterSkillAtkMasterData = Deserialize<Dictionary<string, Dictionary<string, MonsterSkillAtkDataModel>>>(i);
						break;
					}
				// Single-level table: the file must hold one JSON object, and each of its values
				// maps to a MonsterCategryDataModel under a string key.
				case "monster_category":
					{
						if (MonsterCategoryMasterData != null)
						{
							MonsterCategoryMasterData.Clear();
						}
						MonsterCategoryMasterData = Deserialize<Dictionary<string, MonsterCategryDataModel>>(i);
						break;
					}
				case "monster_command":
					{
						if (MonsterCommandMasterData != null)
						{
							MonsterCommandMasterData.Clear();
						}
						MonsterCommandMasterData = Deserialize<Dictionary<string, Dictionary<string, MonsterCommandDataModel>>>(i);
						break;
					}
				case "job_category":
					{
						if (JobCategoryMasterData != null)
						{
							JobCategoryMasterData.Clear();
						}
						JobCategoryMasterData = Deserialize<Dictionary<string, JobCategoryDataModel>>(i);
						break;
					}
				// As in each case, the old object stays the registry key after the read. From here
				// on AreaMasterData refers to the object that Deserialize recorded as the entry's
				// Cache, which is how FindState still resolves it.
				case "area":
					{
						if (AreaMasterData != null)
						{
							AreaMasterData.Clear();
						}
						AreaMasterData = Deserialize<Dictionary<string, AreaDataModel>>(i);
						break;
					}
				case "monster_ai":
					{
						if (MonsterAIMasterData != null)
						{
							MonsterAIMasterData.Clear();
						}
						MonsterAIMasterData = Deserialize<Dictionary<string, MonsterAIDataModel>>(i);
						break;
					}
				case "monster_skill":
					{
						if (MonsterSkillMasterData != null)
						{
							MonsterSkillMasterData.Clear();
						}
						MonsterSkillMasterData = Deserialize<Dictionary<string, MonsterSkillDataModel>>(i);
						break;
					}
				case "ougi":
					{
						if (OugiMasterData != null)
						{
							OugiMasterData.Clear();
						}
						OugiMasterData = Deserialize<Dictionary<string, OugiDataModel>>(i);
						break;
					}
				// Two-level table: the JSON object's values must themselves be objects, each
				// becoming an inner Dictionary<string, OugiAtkDataModel>.
				case "ougi_atk":
					{
						if (OugiAtkMasterData != null)
						{
							OugiAtkMasterData.Clear();
						}
						OugiAtkMasterData = Deserialize<Dictionary<string, Dictionary<string, OugiAtkDataModel>>>(i);
						break;
					}
				case "monster_parts":
					{
						if (MonsterPartsMasterData != null)
						{
							MonsterPartsMasterData.Clear();
						}
						MonsterPartsMasterData = Deserialize<Dictionary<string, Dictionary<string, MonsterPartsDataModel>>>(i);
						break;
					}
				// multi_quest_mission is one of the tables GetMypageMasterList names, so
				// IsAllMasterLoaded over that list stays false until this case finishes and the
				// entry is marked Loaded.
				case "multi_quest_mission":
					{
						if (MultiQuestMissionMasterData != null)
						{
							MultiQuestMissionMasterData.Clear();
						}
						MultiQuestMissionMasterData = Deserialize<Dictionary<string, Dictionary<string, MultiQuestMissionDataModel>>>(i);
						break;
					}
				case "battle_step_drop":
					{
						if (BattleStepDropMasterData != null)
						{
							BattleStepDropMasterData.Clear();
						}
						BattleStepDropMasterData = Deserialize<Dictionary<string, BattleStepDropDataModel>>(i);
						break;
					}
				case "battle_step_wave":
					{
						if (BattleStepWaveMasterData != null)
						{
							BattleStepWaveMasterData.Clear();
						}
						BattleStepWaveMasterData = Deserialize<Dictionary<string, Dictionary<string, BattleStepWaveDataModel>>>(i);
						break;
					}
				case "map":
					{
						if (MapMasterData != null)
						{
							MapMasterData.Clear();
						}
						MapMasterData = Deserialize<Dictionary<string, Dictionary<string, MapDataModel>>>(i);
						break;
					}
				case "event_quest_drop":
					{
						if (EventQuestDropMasterData != null)
						{
							EventQuestDropMasterData.Clear();
						}
						EventQuestDropMasterData = Deserialize<Dictionary<string, Dictionary<string, EventQuestDropDataModel>>>(i);
						break;
					}
				case "multi_quest_drop":
					{
						if (MultiQuestDropMasterData != null)
						{
							MultiQuestDropMasterData.Clear();
						}
						MultiQuestDropMasterData = Deserialize<Dictionary<string, MultiQuestDropDataModel>>(i);
						break;
					}
				// multi_rank is also named by GetMypageMasterList. Its entry is found there
				// through the field's current object, so the name resolves both before and after
				// this read.
				case "multi_rank":
					{
						if (MultiRankMasterData != null)
						{
							MultiRankMasterData.Clear();
						}
						MultiRankMasterData = Deserialize<Dictionary<string, MultiRankDataModel>>(i);
						break;
					}
				case "unit_story":
					{
						if (UnitStoryMasterData != null)
						{
							UnitStoryMasterData.Clear();
						}
						UnitStoryMasterData = Deserialize<Dictionary<string, Dictionary<string, UnitStoryDataModel>>>(i);
						break;
					}
				// The file is named unit_resist while the field is UnitRegistMasterData. The label
				// must match the name registered in Initialize, not the field name, for this table
				// to be read.
				case "unit_resist":
					{
						if (UnitRegistMasterData != null)
						{
							UnitRegistMasterData.Clear();
						}
						UnitRegistMasterData = Deserialize<Dictionary<string, UnitRegistDataModel>>(i);
						break;
					}
				case "monster_resist":
					{
						if (MonsterResistMasterData != null)
						{
							MonsterResistMasterData.Clear();
						}
						MonsterResistMasterData = Deserialize<Dictionary<string, MonsterResistDataModel>>(i);
						break;
					}
				case "zone_drop":
					{
						if (ZoneDropMasterData != null)
						{
							ZoneDropMasterData.Clear();
						}
						ZoneDropMasterData = Deserialize<Dictionary<string, ZoneDropDataModel>>(i);
						break;
					}
				case "zone_mission":
					{
						if (ZoneMissionMasterData != null)
						{
							ZoneMissionMasterData.Clear();
						}
						ZoneMissionMasterData = Deserialize<Dictionary<string, Dictionary<string, ZoneMissionDataModel>>>(i);
						break;
					}
				case "treasure_step_difficulty":
					{
						if (TreasureStepDifficultyMasterData != null)
						{
							TreasureStepDifficultyMasterData.Clear();
						}
						TreasureStepDifficultyMasterData = Deserialize<Dictionary<string, Dictionary<string, TreasureStepDifficultyDataModel>>>(i);
						break;
					}
				case "craft_board":
					{
						if (CraftBoardMasterData != null)
						{
							CraftBoardMasterData.Clear();
						}
						CraftBoardMasterData = Deserialize<Dictionary<string, CraftBoardDataModel>>(i);
						break;
					}
				// gift and gift_map below, together with craft_board above, are all named by
				// GetMypageMasterList. gift is two-level, so it needs a JSON object of objects;
				// gift_map is single-level.
				case "gift":
					{
						if (GiftMasterData != null)
						{
							GiftMasterData.Clear();
						}
						GiftMasterData = Deserialize<Dictionary<string, Dictionary<string, GiftDataModel>>>(i);
						break;
					}
				case "gift_map":
					{
						if (GiftMapMasterData != null)
						{
							GiftMapMasterData.Clear();
						}
						GiftMapMasterData = Deserialize<Dictionary<string, GiftMapDataModel>>(i);
						break;
					}
				case "rune_category":
					{
						if (RuneCategoryMasterData != null)
						{
							RuneCategoryMasterData.Clear();
						}
						RuneCategoryMasterData = Deserialize<Dictionary<string, RuneCategoryDataModel>>(i);
						break;
					}
				case "adventure":
					{
						if (AdventureMasterData != null)
						{
							AdventureMasterData.Clear();
						}
						AdventureMasterData = Deserialize<Dictionary<string, Dictionary<string, AdventureDataModel>>>(i);
						break;
					}
				case "monster_ai_base":
					{
						if (MonsterAiBaseMasterData != null)
						{
							MonsterAiBaseMasterData.Clear();
						}
						MonsterAiBaseMasterData = Deserialize<Dictionary<string, MonsterAiBaseDataModel>>(i);
						break;
					}
				case "rarity":
					{
						if (RarityMasterData != null)
						{
							RarityMasterData.Clear();
						}
						RarityMasterData = Deserialize<Dictionary<string, RarityDataModel>>(i);
						break;
					}
				case "unit_exp":
					{
						if (UnitExpMasterData != null)
						{
							UnitExpMasterData.Clear();
						}
						UnitExpMasterData = Deserialize<Dictionary<string, UnitExpDataModel>>(i);
						break;
					}
				case "limitbreak":
					{
						if (LimitBreakMasterData != null)
						{
							LimitBreakMasterData.Clear();
						}
						LimitBreakMasterData = Deserialize<Dictionary<string, Dictionary<string, LimitBreakDataModel>>>(i);
						break;
					}
				case "gettears":
					{
						if (GetTearsMasterData != null)
						{
							GetTearsMasterData.Clear();
						}
						GetTearsMasterData = Deserialize<Dictionary<string, GetTearsDataModel>>(i);
						break;
					}
				case "adventure_past":
					{
						if (AdventurePastMasterData != null)
						{
							AdventurePastMasterData.Clear();
						}
						AdventurePastMasterData = Deserialize<Dictionary<string, Dictionary<string, AdventurePastDataModel>>>(i);
						break;
					}
				case "raid_drop":
					{
						if (RaidDropMasterData != null)
						{
							RaidDropMasterData.Clear();
						}
						RaidDropMasterData = Deserialize<Dictionary<string, RaidDropDataModel>>(i);
						break;
					}
				case "event_point":
					{
						if (EventPointMasterData != null)
						{
							EventPointMasterData.Clear();
						}
						EventPointMasterData = Deserialize<Dictionary<string, Dictionary<string, EventPointDataModel>>>(i);
						break;
					}
				case "event_adventure_past":
					{
						if (EventAdventurePastMasterData != null)
						{
							EventAdventurePastMasterData.Clear();
						}
						EventAdventurePastMasterData = Deserialize<Dictionary<string, Dictionary<string, EventAdventurePastDataModel>>>(i);
						break;
					}
				case "tears_exchange":
					{
						if (TearsExchangeMasterData != null)
						{
							TearsExchangeMasterData.Clear();
						}
						TearsExchangeMasterData = Deserialize<Dictionary<string, TearsExchangeDataModel>>(i);
						break;
					}
				case "job_lv":
					{
						if (JobLvMasterData != null)
						{
							JobLvMasterData.Clear();
						}
						JobLvMasterData = Deserialize<Dictionary<string, JobLvDataModel>>(i);
						break;
					}
				case "tutorial_zone":
					{
						if (TutorialZoneMasterData != null)
						{
							TutorialZoneMasterData.Clear();
						}
						TutorialZoneMasterData = Deserialize<Dictionary<string, Dictionary<string, TutorialZoneDataModel>>>(i);
						break;
					}
				case "tutorial_zone_wave":
					{
						if (TutorialZoneWaveMasterData != null)
						{
							TutorialZoneWaveMasterData.Clear();
						}
						TutorialZoneWaveMasterData = Deserialize<Dictionary<string, Dictionary<string, TutorialZoneWaveDataModel>>>(i);
						break;
					}
				// unit_voicelist is read as a two-level table and is one of the tables
				// GetMypageMasterList names.
				case "unit_voicelist":
					{
						if (UnitVoiceListMasterData != null)
						{
							UnitVoiceListMasterData.Clear();
						}
						UnitVoiceListMasterData = Deserialize<Dictionary<string, Dictionary<string, UnitVoiceListDataModel>>>(i);
						break;
					}
				case "element_info":
					{
						if (ElementInfoMasterData != null)
						{
							ElementInfoMasterData.Clear();
						}
						ElementInfoMasterData = Deserialize<Dictionary<string, Dictionary<string, ElementInfoDataModel>>>(i);
						break;
					}
				case "training_zone":
					{
						if (TrainingZoneMasterData != null)
						{
							TrainingZoneMasterData.Clear();
						}
						TrainingZoneMasterData = Deserialize<Dictionary<string, Dictionary<string, TrainingZoneDataModel>>>(i);
						break;
					}
				case "training_zone_wave":
					{
						if (TrainingZoneWaveMasterData != null)
						{
							TrainingZoneWaveMasterData.Clear();
						}
						TrainingZoneWaveMasterData = Deserialize<Dictionary<string, Dictionary<string, TrainingZoneWaveDataModel>>>(i);
						break;
					}
				case "training_zone_drop":
					{
						if (TrainingZoneDropMasterData != null)
						{
							TrainingZoneDropMasterData.Clear();
						}
						TrainingZoneDropMasterData = Deserialize<Dictionary<string, TrainingZoneDropDataModel>>(i);
						break;
					}
				case "tips_master":
					{
						if (TipsMasterData != null)
						{
							TipsMasterData.Clear();
						}
						TipsMasterData = Deserialize<Dictionary<string, TipsMasterDataModel>>(i);
						break;
					}
				case "fail_master":
					{
						if (FailMasterData != null)
						{
							FailMasterData.Clear();
						}
						FailMasterData = Deserialize<Dictionary<string, FailMasterDataModel>>(i);
						break;
					}
				// A List<string> is read from a JSON array. Clear empties the list object
				// registered in Initialize, which stays the registry key while the field moves on
				// to the new list.
				case "shaderHash":
					{
						if (ShaderList != null)
						{
							ShaderList.Clear();
						}
						ShaderList = Deserialize<List<string>>(i);
						break;
					}
				// Plain string-to-string map, and the first table GetMypageMasterList names.
				case "assetHash":
					{
						if (AssetHashData != null)
						{
							AssetHashData.Clear();
						}
						AssetHashData = Deserialize<Dictionary<string, string>>(i);
						break;
					}
				// Values are mapped to uint. movieVersion below is read the same way, and both are
				// named by GetMypageMasterList.
				case "soundVersion":
					{
						if (SoundVersionData != null)
						{
							SoundVersionData.Clear();
						}
						SoundVersionData = Deserialize<Dictionary<string, uint>>(i);
						break;
					}
				case "movieVersion":
					{
						if (MovieVersionData != null)
						{
							MovieVersionData.Clear();
						}
						MovieVersionData = Deserialize<Dictionary<string, uint>>(i);
						break;
					}
				// grow_stage is named by GetMypageMasterList, so a failure here keeps
				// IsAllMasterLoaded over that list false.
				case "grow_stage":
					{
						if (GrowStageMasterData != null)
						{
							GrowStageMasterData.Clear();
						}
						GrowStageMasterData = Deserialize<Dictionary<string, GrowStageDataModel>>(i);
						break;
					}
				case "enchant_master":
					{
						if (EnchantMasterData != null)
						{
							EnchantMasterData.Clear();
						}
						EnchantMasterData = Deserialize<Dictionary<string, EnchantMasterDataModel>>(i);
						break;
                    }
				case "unit_unlock":
					{
						if (UnitUnlockMasterData != null)
						{
							UnitUnlockMasterData.Clear();
						}
						UnitUnlockMasterData = Deserialize<Dictionary<string, Dictionary<string, UnitUnlockDataModel>>>(i);
						break;
					}
				case "ability":
					{
						if (AbilityMasterData != null)
						{
							AbilityMasterData.Clear();
						}
						AbilityMasterData = Deserialize<Dictionary<string, AbilityDataModel>>(i);
						break;
					}
				// The only case that reshapes the data after reading it, and the only one that
				// sets the entry's Cache itself.
				case "ng_words":
					{
						if (NgWordMaster != null)
						{
							NgWordMaster.Clear();
						}

						// Read as a string-to-string object. For the moment Deserialize has
						// recorded this dictionary, not the list built below, as the entry's
						// Cache.
						var ngWordDict = Deserialize<Dictionary<string, string>>(i);
						// Only the values are kept, in the dictionary's enumeration order, and the
						// keys are dropped. Example: an object with two entries becomes a
						// two-element list holding their two values.
						NgWordMaster = new List<string>(ngWordDict.Values);
						// The field now holds the list, not the dictionary Deserialize recorded,
						// so Cache is pointed at the list. Without this line,
						// GetLoadState(NgWordMaster) after a read would match no entry and report
						// Error, and GetMasterName would return null.
						i.Cache = NgWordMaster;
						break;
					}
				case "skill_upgrade":
					{
						if (SkillUpgradeMasterData != null)
						{
							SkillUpgradeMasterData.Clear();
						}
						SkillUpgradeMasterData = Deserialize<Dictionary<string, Dictionary<string, SkillUpgradeDataModel>>>(i);
						break;
                    }
				case "unit_command":
					{
						if (UnitCommandMasterData != null)
						{
							UnitCommandMasterData.Clear();
						}
						UnitCommandMasterData = Deserialize<Dictionary<string, Dictionary<string, UnitCommandDataModel>>>(i);
						break;
					}
				case "skill":
					{
						if (SkillMasterData != null)
						{
							SkillMasterData.Clear();
						}
						SkillMasterData = Deserialize<Dictionary<string, SkillDataModel>>(i);
						break;
					}
				case "skill_base":
					{
						if (SkillBaseMasterData != null)
						{
							SkillBaseMasterData.Clear();
						}
						SkillBaseMasterData = Deserialize<Dictionary<string, SkillBaseDataModel>>(i);
						break;
					}
				case "skill_atk":
					{
						if (SkillAtkMasterData != null)
						{
							SkillAtkMasterData.Clear();
						}
						SkillAtkMasterData = Deserialize<Dictionary<string, Dictionary<string, SkillAtkDataModel>>>(i);
						break;
					}
				case "story":
					{
						if( StoryMasterData != null )
						{
							StoryMasterData.Clear();
						}
						StoryMasterData = Deserialize<Dictionary<string, Dictionary<string, StoryDataModel>>>(i);
						break;
                    }
				case "facility":
					{
						if (FacilityMasterData != null)
						{
							FacilityMasterData.Clear();
						}
						FacilityMasterData = Deserialize<Dictionary<string, Dictionary<string, FacilityDataModel>>>(i);
						break;
					}
				// bg_location is single-level and named by GetMypageMasterList.
				case "bg_location":
					{
						if (BgLocationMasterData != null)
						{
							BgLocationMasterData.Clear();
						}
						BgLocationMasterData = Deserialize<Dictionary<string, BgLocationDataModel>>(i);
						break;
					}
				case "battle_step_difficulty":
					{
						if (BattleStepDifficultyMasterData != null)
						{
							BattleStepDifficultyMasterData.Clear();
						}
						BattleStepDifficultyMasterData = Deserialize<Dictionary<string, Dictionary<string, BattleStepDifficultyDataModel>>>(i);
						break;
					}
				case "quest":
					{
						if (QuestMasterData != null)
						{
							QuestMasterData.Clear();
						}
						QuestMasterData = Deserialize<Dictionary<string, Dictionary<string, QuestDataModel>>>(i);
						break;
					}
				case "zone":
					{
						if (ZoneMasterData != null)
						{
							ZoneMasterData.Clear();
						}
						ZoneMasterData = Deserialize<Dictionary<string, Dictionary<string, ZoneDataModel>>>(i);
						break;
					}
				// monster and monster_base below are both named by GetMypageMasterList and are
				// each read as a single-level table keyed by string.
				case "monster":
					{
						if (MonsterMasterData != null)
						{
							MonsterMasterData.Clear();
						}
						MonsterMasterData = Deserialize<Dictionary<string, MonsterDataModel>>(i);
						break;
					}
				case "monster_base":
					{
						if (MonsterBaseMasterData != null)
						{
							MonsterBaseMasterData.Clear();
						}
						MonsterBaseMasterData = Deserialize<Dictionary<string, MonsterBaseDataModel>>(i);
						break;
					}
				case "zone_wave":
					{
						if (ZoneWaveMasterData != null)
						{
							ZoneWaveMasterData.Clear();
						}
						ZoneWaveMasterData = Deserialize<Dictionary<string, Dictionary<string, ZoneWaveDataModel>>>(i);
						break;
					}
				// multi_quest_wave, event_multi_quest, event_quest_wave and event_quest_mission
				// are all two-level tables named by GetMypageMasterList.
				case "multi_quest_wave":
					{
						if (MultiQuestWaveMasterData != null)
						{
							MultiQuestWaveMasterData.Clear();
						}
						MultiQuestWaveMasterData = Deserialize<Dictionary<string, Dictionary<string, MultiQuestWaveDataModel>>>(i);
						break;
					}
				case "event_multi_quest":
					{
						if (EventMultiQuestMasterData != null)
						{
							EventMultiQuestMasterData.Clear();
						}
						EventMultiQuestMasterData = Deserialize<Dictionary<string, Dictionary<string, EventMultiQuestDataModel>>>(i);
						break;
					}
				case "event_quest_wave":
					{
						if (EventQuestWaveMasterData != null)
						{
							EventQuestWaveMasterData.Clear();
						}
						EventQuestWaveMasterData = Deserialize<Dictionary<string, Dictionary<string, EventQuestWaveDataModel>>>(i);
						break;
					}
				case "event_quest_mission":
					{
						if (EventQuestMissionMasterData != null)
						{
							EventQuestMissionMasterData.Clear();
						}
						EventQuestMissionMasterData = Deserialize<Dictionary<string, Dictionary<string, EventQuestMissionDataModel>>>(i);
						break;
					}
				// raid_quest is two-level and named by GetMypageMasterList; raid_drop, read above,
				// is single-level and is not named there.
				case "raid_quest":
					{
						if (RaidQuestMasterData != null)
						{
							RaidQuestMasterData.Clear();
						}
						RaidQuestMasterData = Deserialize<Dictionary<string, Dictionary<string, RaidQuestDataModel>>>(i);
						break;
					}
				case "raid_event":
					{
						if (RaidEventMasterData != null)
						{
							RaidEventMasterData.Clear();
						}
						RaidEventMasterData = Deserialize<Dictionary<string, RaidEventDataModel>>(i);
						break;
					}
				case "event":
					{
						if (EventMasterData != null)
						{
							EventMasterData.Clear();
						}
						EventMasterData = Deserialize<Dictionary<string, EventDataModel>>(i);
						break;
					}
				case "raid_event_point":
					{
						if (RaidEventPointMasterData != null)
						{
							RaidEventPointMasterData.Clear();
						}
						RaidEventPointMasterData = Deserialize<Dictionary<string, Dictionary<string, RaidEventPointDataModel>>>(i);
						break;
					}
				case "event_adventure":
					{
						if (EventAdventureMasterData != null)
						{
							EventAdventureMasterData.Clear();
						}
						EventAdventureMasterData = Deserialize<Dictionary<string, Dictionary<string, EventAdventureDataModel>>>(i);
						break;
					}
				case "event_level":
					{
						if (EventLevelMasterData != null)
						{
							EventLevelMasterData.Clear();
						}
						EventLevelMasterData = Deserialize<Dictionary<string, EventLevelDataModel>>(i);
						break;
					}
				case "event_mission":
					{
						if (EventMissionMasterData != null)
						{
							EventMissionMasterData.Clear();
						}
						EventMissionMasterData = Deserialize<Dictionary<string, EventMissionDataModel>>(i);
						break;
					}
				case "multi_filter":
					{
						if (MultiFilterMasterData != null)
						{
							MultiFilterMasterData.Clear();
						}
						MultiFilterMasterData = Deserialize<Dictionary<string, MultiFilterDataModel>>(i);
						break;
					}
				case "experience_zone":
					{
						if (ExperienceZoneMasterData != null)
						{
							ExperienceZoneMasterData.Clear();
						}
						ExperienceZoneMasterData = Deserialize<Dictionary<string, ExperienceZoneDataModel>>(i);
						break;
					}
				case "experience_zone_drop":
					{
						if (ExperienceZoneDropMasterData != null)
						{
							ExperienceZoneDropMasterData.Clear();
						}
						ExperienceZoneDropMasterData = Deserialize<Dictionary<string, ExperienceZoneDropDataModel>>(i);
						break;
					}
				case "experience_zone_mission":
					{
						if (ExperienceZoneMissionMasterData != null)
						{
							ExperienceZoneMissionMasterData.Clear();
						}
						ExperienceZoneMissionMasterData = Deserialize<Dictionary<string, Dictionary<string, ExperienceZoneMissionDataModel>>>(i);
						break;
					}
				case "experience_zone_wave":
					{
						if (ExperienceZoneWaveMasterData != null)
						{
							ExperienceZoneWaveMasterData.Clear();
						}
						ExperienceZoneWaveMasterData = Deserialize<Dictionary<string, Dictionary<string, ExperienceZoneWaveDataModel>>>(i);
						break;
					}
				// weapon is the last table GetMypageMasterList names, and it is read as a
				// single-level table keyed by string.
				case "weapon":
					{
						if (WeaponMasterData != null)
						{
							WeaponMasterData.Clear();
						}
						WeaponMasterData = Deserialize<Dictionary<string, WeaponDataModel>>(i);
						break;
					}
				case "weapon_mainskillbase":
					{
						if (WeaponMainSkillBaseMasterData != null)
						{
							WeaponMainSkillBaseMasterData.Clear();
						}
						WeaponMainSkillBaseMasterData = Deserialize<Dictionary<string, WeaponMainSkillBaseDataModel>>(i);
						break;
					}
				case "weapon_mainskill_upgrade":
					{
						if (WeaponMainSkillUpgradeMasterData != null)
						{
							WeaponMainSkillUpgradeMasterData.Clear();
						}
						WeaponMainSkillUpgradeMasterData = Deserialize<Dictionary<string, Dictionary<string, WeaponMainSkillUpgradeDataModel>>>(i);
						break;
					}
				case "weapon_mainskill_atk":
					{
						if (WeaponMainSkillAtkMasterData != null)
						{
							WeaponMainSkillAtkMasterData.Clear();
						}
						WeaponMainSkillAtkMasterData = Deserialize<Dictionary<string, Dictionary<string, WeaponMainSkillAtkDataModel>>>(i);
						break;
					}
				case "weapon_subskill":
					{
						if (WeaponSubSkillMasterData != null)
						{
							WeaponSubSkillMasterData.Clear();
						}
						WeaponSubSkillMasterData = Deserialize<Dictionary<string, Dictionary<string, WeaponSubSkillDataModel>>>(i);
						break;
					}
				case "weapon_rarity":
					{
						if (WeaponRarityMasterData != null)
						{
							WeaponRarityMasterData.Clear();
						}
						WeaponRarityMasterData = Deserialize<Dictionary<string, WeaponRarityDataModel>>(i);
						break;
					}
				case "trap_skill":
					{
						if (TrapSkillMasterData != null)
						{
							TrapSkillMasterData.Clear();
						}
						TrapSkillMasterData = Deserialize<Dictionary<string, TrapSkillDataModel>>(i);
						break;
					}
				case "trap_skill_atk":
					{
						if (TrapSkillAtkMasterData != null)
						{
							TrapSkillAtkMasterData.Clear();
						}
						TrapSkillAtkMasterData = Deserialize<Dictionary<string, Dictionary<string, TrapSkillAtkDataModel>>>(i);
						break;
					}
				case "unit_base":
					{
						if (UnitBaseMasterData != null)
						{
							UnitBaseMasterData.Clear();
						}
						UnitBaseMasterData = Deserialize<Dictionary<string, UnitBaseDataModel>>(i);
						break;
					}
				case "guild_active_time":
					{
						if (GuildActivityMasterData != null)
						{
							GuildActivityMasterData.Clear();
						}
						GuildActivityMasterData = Deserialize<Dictionary<string, GuildActivityDataModel>>(i);
						break;
					}
				case "guild_policy":
					{
						if (GuildPolicyMasterData != null)
						{
							GuildPolicyMasterData.Clear();
						}
						GuildPolicyMasterData = Deserialize<Dictionary<string, GuildPolicyDataModel>>(i);
						break;
					}
				case "guild_icon":
					{
						if (GuildIconsMasterData != null)
						{
							GuildIconsMasterData.Clear();
						}
						GuildIconsMasterData = Deserialize<Dictionary<string, GuildIconsDataModel>>(i);
						break;
					}
				case "dimension_category":
					{
						if (DimensionCategoryMasterData != null)
						{
							DimensionCategoryMasterData.Clear();
						}
						DimensionCategoryMasterData = Deserialize<Dictionary<string, DimensionCategoryDataModel>>(i);
						break;
					}
				case "dimension_reward":
					{
						if (DimensionRewardMasterData != null)
						{
							DimensionRewardMasterData.Clear();
						}
						DimensionRewardMasterData = Deserialize<Dictionary<string, Dictionary<string, DimensionRewardDataModel>>>(i);
						break;
					}
				case "dimension_quest":
					{
						if (DimensionQuestMasterData != null)
						{
							DimensionQuestMasterData.Clear();
						}
						DimensionQuestMasterData = Deserialize<Dictionary<string, Dictionary<string, DimensionQuestDataModel>>>(i);
						break;
					}
				// The three-level type argument needs JSON nested three objects deep. A file with
				// fewer levels fails to map, the exception reaches the catch, and the entry
				// becomes Error.
				case "dimension_treasure":
					{
						if (DimensionTreasureMasterData != null)
						{
							DimensionTreasureMasterData.Clear();
						}
						DimensionTreasureMasterData = Deserialize<Dictionary<string, Dictionary<string, Dictionary<string, DimensionTreasureDataModel>>>>(i);
						break;
					}
				case "dimension_burst":
					{
						if (DimensionBurstMasterData != null)
						{
							DimensionBurstMasterData.Clear();
						}
						DimensionBurstMasterData = Deserialize<Dictionary<string, Dictionary<string, DimensionBurstDataModel>>>(i);
						break;
					}
				case "dimension_gimmick":
					{
						if (DimensionGimmickMasterData != null)
						{
							DimensionGimmickMasterData.Clear();
						}
						DimensionGimmickMasterData = Deserialize<Dictionary<string, Dictionary<string, DimensionGimmickDataModel>>>(i);
						break;
					}
				case "dimension_key":
					{
						if (DimensionKeyMasterData != null)
						{
							DimensionKeyMasterData.Clear();
						}
						DimensionKeyMasterData = Deserialize<Dictionary<string, DimensionKeyDataModel>>(i);
						break;
					}
				case "awakening_item":
					{
						if (AwakeningItemMasterData != null)
						{
							AwakeningItemMasterData.Clear();
						}
						AwakeningItemMasterData = Deserialize<Dictionary<string, AwakeningItemDataModel>>(i);
						break;
					}
				case "dimension_wave":
					{
						if (DimensionWaveMasterData != null)
						{
							DimensionWaveMasterData.Clear();
						}
						DimensionWaveMasterData = Deserialize<Dictionary<string, Dictionary<string, DimensionWaveDataModel>>>(i);
						break;
					}
				case "dimension_mission":
					{
						if (DimensionMissionMasterData != null)
						{
							DimensionMissionMasterData.Clear();
						}
						DimensionMissionMasterData = Deserialize<Dictionary<string, Dictionary<string, DimensionMissionDataModel>>>(i);
						break;
					}
				case "gimmick":
					{
						if (GimmickMasterData != null)
						{
							GimmickMasterData.Clear();
						}
						GimmickMasterData = Deserialize<Dictionary<string, GimmickDataModel>>(i);
						break;
					}
				case "unit_awakening":
					{
						if (UnitAwakeningMasterData != null)
						{
							UnitAwakeningMasterData.Clear();
						}
						UnitAwakeningMasterData = Deserialize<Dictionary<string, Dictionary<string, UnitAwakeningDataModel>>>(i);
						break;
					}
				case "stack":
					{
						if (StackMasterData != null)
						{
							StackMasterData.Clear();
						}
						StackMasterData = Deserialize<Dictionary<string, StackDataModel>>(i);
						break;
					}
				case "stack_ability":
					{
						if (StackAbilityMasterData != null)
						{
							StackAbilityMasterData.Clear();
						}
						StackAbilityMasterData = Deserialize<Dictionary<string, Dictionary<string, StackAbilityDataModel>>>(i);
						break;
					}
				// The label keeps the spelling registered in Initialize; the two must stay
				// identical for this table to be read. The JSON must be nested four objects deep.
				case "weapn_light_lv":
					{
						if (WeapnLightLvMasterData != null)
						{
							WeapnLightLvMasterData.Clear();
						}
						WeapnLightLvMasterData = Deserialize<Dictionary<string, Dictionary<string, Dictionary<string, Dictionary<string, WeapnLightLvDataModel>>>>>(i);
						break;
					}
				case "battle_step_gimmick":
					{
						if (BattleStepGimmickMasterData != null)
						{
							BattleStepGimmickMasterData.Clear();
						}
						BattleStepGimmickMasterData = Deserialize<Dictionary<string, Dictionary<string, BattleStepGimmickDataModel>>>(i);
						break;
					}
				case "event_quest_gimmick":
					{
						if (EventQuestGimmickMasterData != null)
						{
							EventQuestGimmickMasterData.Clear();
						}
						EventQuestGimmickMasterData = Deserialize<Dictionary<string, Dictionary<string, EventQuestGimmickDataModel>>>(i);
						break;
					}
				case "zone_gimmick":
					{
						if (ZoneGimmickMasterData != null)
						{
							ZoneGimmickMasterData.Clear();
						}
						ZoneGimmickMasterData = Deserialize<Dictionary<string, Dictionary<string, ZoneGimmickDataModel>>>(i);
						break;
					}
				case "multi_quest_gimmick":
					{
						if (MultiQuestGimmickMasterData != null)
						{
							MultiQuestGimmickMasterData.Clear();
						}
						MultiQuestGimmickMasterData = Deserialize<Dictionary<string, Dictionary<string, MultiQuestGimmickDataModel>>>(i);
						break;
					}
				// Last named case; the field is read as a single-level table keyed by string.
				case "skin":
					{
						if (SkinMasterData != null)
						{
							SkinMasterData.Clear();
						}
						SkinMasterData = Deserialize<Dictionary<string, SkinDataModel>>(i);
						break;

					}
				// A registered name with no case of its own reads nothing. Its try still completes
				// normally, so the entry is marked Loaded below with its collection left as
				// Initialize cleared it.
				default:
					break;
			}
			}
			catch (Exception)
			{
				// Only the entry's state changes here. If the exception came from Deserialize, the
				// field still holds the collection cleared before the read.
				i.LoadState = LoadState.Error;
				// continue skips the Loaded assignment below, and the loop moves on to the next
				// entry.
				continue;
			}

			// Reached for each entry whose try finished without throwing, including names that
			// matched no case.
			i.LoadState = LoadState.Loaded;
		}
	}

	/// <summary>
	/// Reads the raw text for state.MasterName through the GameMasterManager singleton, maps it
	/// with LitJson into T, records the result as the entry's Cache and returns it. Nothing is
	/// caught here: an exception from the read or the mapping reaches Load's catch, and then Cache
	/// keeps whatever it pointed to before.
	/// </summary>
	private static T Deserialize<T>(State state)
	{
		string value = Singleton<GameMasterManager>.Instance.LoadFile(state.MasterName);
		// T decides the JSON shape required: Dictionary<string, X> needs an object of objects,
		// each further nested Dictionary needs one more level of objects, and List<string> needs
		// an array of strings.
		T result = LitJson.JsonMapper.ToObject<T>(value);
		// Recording the result is what lets FindState map the field's new object back to this
		// entry, because the registry key stays the old instance.
		state.Cache = result;
		return result;
	}


	/// <summary>
	/// Names of the tables needed before the home screen can be shown, meant to be passed to
	/// IsAllMasterLoaded(List&lt;string&gt;). Each name is resolved through the registry, so an
	/// entry is null if its field holds neither the registered instance nor the one Load last read.
	/// </summary>
	public static List<string> GetMypageMasterList()
	{
		// The list is built afresh on each call, so every name reflects whatever object its field
		// holds at that moment. A null item matches no MasterName in
		// IsAllMasterLoaded(List<string>), so that table is simply not waited on.
		return new List<string>()
		{
	    	GetMasterName(AssetHashData),
		    GetMasterName(ShaderList),
		    GetMasterName(SoundVersionData),
		    GetMasterName(MovieVersionData),
			GetMasterName(UnitMasterData),
			GetMasterName(IconsMasterData),
			GetMasterName(RuneMasterData),
			GetMasterName(EventItemMasterData),
			GetMasterName(AccessoryUpgradeMasterData),
			GetMasterName(AccessoryMasterData),
			GetMasterName(MissionMasterData),
			GetMasterName(UnitCommentMasterData),
			GetMasterName(ComebackBonusMasterData),
			GetMasterName(LoginBonusMasterData),
			GetMasterName(JobMasterData),
			GetMasterName(GiftMasterData),
			GetMasterName(GiftMapMasterData),
			GetMasterName(CraftBoardMasterData),
			GetMasterName(UnitVoiceListMasterData),
			GetMasterName(GrowStageMasterData),
			GetMasterName(MultiRankCateoryMasterData),
			GetMasterName(MultiQuestMasterData),
			GetMasterName(MultiRankMasterData),
			GetMasterName(MonsterBaseMasterData),
			GetMasterName(MonsterMasterData),
			GetMasterName(BgLocationMasterData),
			GetMasterName(MultiQuestMissionMasterData),
			GetMasterName(RaidQuestMasterData),
			GetMasterName(EventMultiQuestMasterData),
			GetMasterName(EventQuestWaveMasterData),
			GetMasterName(EventQuestMissionMasterData),
			GetMasterName(MultiQuestWaveMasterData),
			GetMasterName(WeaponMasterData),
		};
	}

	/// <summary>
	/// Returns the file name registered for a collection. Because it goes through FindState, it
	/// works both for the instance Initialize registered and for a collection Load has assigned
	/// since; null means neither matched.
	/// </summary>
	private static string GetMasterName<T>(T e) where T : ICollection
	{
		var found = FindState(e);
		if (found == null)
			return null;
		return found.MasterName;
	}

	/// <summary>
	/// Two-step lookup. The hash lookup finds the instance Initialize registered. The linear scan
	/// then compares each entry's Cache by reference, which catches a collection assigned later by
	/// Load or by the ng_words case. The scan returns the first match in enumeration order, and the
	/// method returns null when neither step matches. Equal contents never count, so a copy of a
	/// table is not found.
	/// </summary>
	private static State FindState(ICollection e)
	{
		State state;
		// Tried first, so a collection that is both a registry key and another entry's Cache
		// resolves to the entry it is keyed under. TryGetValue throws ArgumentNullException when e
		// is null.
		if (loadStates.TryGetValue(e, out state))
			return state;
		foreach (var i in loadStates.Values)
		{
			if (ReferenceEquals(i.Cache, e))
				return i;
		}
		return null;
	}

	/// <summary>
	/// Rebuilds the registry from the current field values. Each table's collection is cleared in
	/// place and registered as a new State in Waiting, so every table, including one already read,
	/// is read again by the next Load. Whatever objects the fields hold at the time of the call,
	/// which after a Load are the collections Load assigned, become the new registry keys.
	/// </summary>
	public static void Initialize()
	{
		// Emptying the registry first lets Initialize run more than once. Without it, Add would
		// throw ArgumentException for any field still holding the instance registered last time.
		loadStates.Clear();

		// Clear empties the existing object instead of creating a new one, so any code holding a
		// reference to it sees an empty table from this point.
		UnitMasterData.Clear();
		// Dictionary.Add throws ArgumentException on a duplicate key, so each field must hold its
		// own collection instance; two fields sharing one object would stop Initialize at the
		// second Add. LoadState is left at its default, Waiting.
		loadStates.Add(UnitMasterData, new State() { MasterName = "unit", Cache = UnitMasterData });

		UnitCommandMasterData.Clear();
		loadStates.Add(UnitCommandMasterData, new State() { MasterName = "unit_command", Cache = UnitCommandMasterData });

		SkillMasterData.Clear();
		loadStates.Add(SkillMasterData, new State() { MasterName = "skill", Cache = SkillMasterData });

		SkillAtkMasterData.Clear();
		// The Cache object stored for each entry is kept as given here until Load reads the table,
		// which replaces it with the collection it read.
		loadStates.Add(SkillAtkMasterData, new State() { MasterName = "skill_atk", Cache = MonsterSkillAtkMasterData });

		MonsterSkillAtkMasterData.Clear();
		// This instance is registered here as a key, while the skill_atk entry above already holds
		// it as Cache. FindState tries keys first, so before any read it resolves to
		// monster_skill_atk.
		loadStates.Add(MonsterSkillAtkMasterData, new State() { MasterName = "monster_skill_atk", Cache = MonsterSkillAtkMasterData });

		MonsterCategoryMasterData.Clear();
		loadStates.Add(MonsterCategoryMasterData, new State() { MasterName = "monster_category", Cache = MonsterCategoryMasterData });

		MonsterCommandMasterData.Clear();
		loadStates.Add(MonsterCommandMasterData, new State() { MasterName = "monster_command", Cache = MonsterCommandMasterData });

		MonsterMasterData.Clear();
		loadStates.Add(MonsterMasterData, new State() { MasterName = "monster", Cache = MonsterMasterData });

		JobMasterData.Clear();
		loadStates.Add(JobMasterData, new State() { MasterName = "job", Cache = JobMasterData });

		JobCategoryMasterData.Clear();
		loadStates.Add(JobCategoryMasterData, new State() { MasterName = "job_category", Cache = JobCategoryMasterData });

		AreaMasterData.Clear();
		loadStates.Add(AreaMasterData, new State() { MasterName = "area", Cache = AreaMasterData });

		AccessoryMasterData.Clear();
		loadStates.Add(AccessoryMasterData, new State() { MasterName = "accessory", Cache = AccessoryMasterData });

		MonsterAIMasterData.Clear();
		loadStates.Add(MonsterAIMasterData, new State() { MasterName = "monster_ai", Cache = MonsterAIMasterData });

		MonsterSkillMasterData.Clear();
		loadStates.Add(MonsterSkillMasterData, new State() { MasterName = "monster_skill", Cache = MonsterSkillMasterData });

		OugiMasterData.Clear();
		loadStates.Add(OugiMasterData, new State() { MasterName = "ougi", Cache = OugiMasterData });

		OugiAtkMasterData.Clear();
		loadStates.Add(OugiAtkMasterData, new State() { MasterName = "ougi_atk", Cache = OugiAtkMasterData });

		MissionMasterData.Clear();
		loadStates.Add(MissionMasterData, new State() { MasterName = "mission", Cache = MissionMasterData });

		StoryMasterData.Clear();
		loadStates.Add(StoryMasterData, new State() { MasterName = "story", Cache = StoryMasterData });

		QuestMasterData.Clear();
		loadStates.Add(QuestMasterData, new State() { MasterName = "quest", Cache = QuestMasterData });

		MultiQuestMasterData.Clear();
		loadStates.Add(MultiQuestMasterData, new State() { MasterName = "multi_quest", Cache = MultiQuestMasterData });

		MonsterPartsMasterData.Clear();
		loadStates.Add(MonsterPartsMasterData, new State() { MasterName = "monster_parts", Cache = MonsterPartsMasterData });

		LoginBonusMasterData.Clear();
		loadStates.Add(LoginBonusMasterData, new State() { MasterName = "login_bonus", Cache = LoginBonusMasterData });

		AbilityMasterData.Clear();
		loadStates.Add(AbilityMasterData, new State() { MasterName = "ability", Cache = AbilityMasterData });

		MultiQuestMissionMasterData.Clear();
		loadStates.Add(MultiQuestMissionMasterData, new State() { MasterName = "multi_quest_mission", Cache = MultiQuestMissionMasterData });

		EventMasterData.Clear();
		loadStates.Add(EventMasterData, new State() { MasterName = "event", Cache = EventMasterData });

		EventMultiQuestMasterData.Clear();
		loadStates.Add(EventMultiQuestMasterData, new State() { MasterName = "event_multi_quest", Cache = EventMultiQuestMasterData });

		BattleStepDropMasterData.Clear();
		loadStates.Add(BattleStepDropMasterData, new State() { MasterName = "battle_step_drop", Cache = BattleStepDropMasterData });

		BattleStepWaveMasterData.Clear();
		loadStates.Add(BattleStepWaveMasterData, new State() { MasterName = "battle_step_wave", Cache = BattleStepWaveMasterData });

		MapMasterData.Clear();
		loadStates.Add(MapMasterData, new State() { MasterName = "map", Cache = MapMasterData });

		EventQuestDropMasterData.Clear();
		loadStates.Add(EventQuestDropMasterData, new State() { MasterName = "event_quest_drop", Cache = EventQuestDropMasterData });

		EventQuestWaveMasterData.Clear();
		loadStates.Add(EventQuestWaveMasterData, new State() { MasterName = "event_quest_wave", Cache = EventQuestWaveMasterData });

		EventQuestMissionMasterData.Clear();
		loadStates.Add(EventQuestMissionMasterData, new State() { MasterName = "event_quest_mission", Cache = EventQuestMissionMasterData });

		MultiQuestWaveMasterData.Clear();
		loadStates.Add(MultiQuestWaveMasterData, new State() { MasterName = "multi_quest_wave", Cache = MultiQuestWaveMasterData });

		MultiQuestDropMasterData.Clear();
		loadStates.Add(MultiQuestDropMasterData, new State() { MasterName = "multi_quest_drop", Cache = MultiQuestDropMasterData });

		MultiRankMasterData.Clear();
		loadStates.Add(MultiRankMasterData, new State() { MasterName = "multi_rank", Cache = MultiRankMasterData });

		MultiRankCateoryMasterData.Clear();
		loadStates.Add(MultiRankCateoryMasterData, new State() { MasterName = "multi_rankcategory", Cache = MultiRankCateoryMasterData });

		UnitStoryMasterData.Clear();
		loadStates.Add(UnitStoryMasterData, new State() { MasterName = "unit_story", Cache = UnitStoryMasterData });

		UnitRegistMasterData.Clear();
		// The name registered for UnitRegistMasterData is unit_resist, the same string as Load's
		// case label. The two must stay identical, because a name with no matching case is marked
		// Loaded without being read.
		loadStates.Add(UnitRegistMasterData, new State() { MasterName = "unit_resist", Cache = UnitRegistMasterData });

		UnitCommentMasterData.Clear();
		loadStates.Add(UnitCommentMasterData, new State() { MasterName = "unit_comment", Cache = UnitCommentMasterData });

		UnitUnlockMasterData.Clear();
		loadStates.Add(UnitUnlockMasterData, new State() { MasterName = "unit_unlock", Cache = UnitUnlockMasterData });

		SkillBaseMasterData.Clear();
		loadStates.Add(SkillBaseMasterData, new State() { MasterName = "skill_base", Cache = SkillBaseMasterData });

		SkillUpgradeMasterData.Clear();
		loadStates.Add(SkillUpgradeMasterData, new State() { MasterName = "skill_upgrade", Cache = SkillUpgradeMasterData });

		MonsterBaseMasterData.Clear();
		loadStates.Add(MonsterBaseMasterData, new State() { MasterName = "monster_base", Cache = MonsterBaseMasterData });

		MonsterResistMasterData.Clear();
		loadStates.Add(MonsterResistMasterData, new State() { MasterName = "monster_resist", Cache = MonsterResistMasterData });

		FacilityMasterData.Clear();
		loadStates.Add(FacilityMasterData, new State() { MasterName = "facility", Cache = FacilityMasterData });

		ZoneMasterData.Clear();
		loadStates.Add(ZoneMasterData, new State() { MasterName = "zone", Cache = ZoneMasterData });

		ZoneDropMasterData.Clear();
		loadStates.Add(ZoneDropMasterData, new State() { MasterName = "zone_drop", Cache = ZoneDropMasterData });

		ZoneWaveMasterData.Clear();
		loadStates.Add(ZoneWaveMasterData, new State() { MasterName = "zone_wave", Cache = ZoneWaveMasterData });

		ZoneMissionMasterData.Clear();
		loadStates.Add(ZoneMissionMasterData, new State() { MasterName = "zone_mission", Cache = ZoneMissionMasterData });

		BattleStepDifficultyMasterData.Clear();
		loadStates.Add(BattleStepDifficultyMasterData, new State() { MasterName = "battle_step_difficulty", Cache = BattleStepDifficultyMasterData });

		TreasureStepDifficultyMasterData.Clear();
		loadStates.Add(TreasureStepDifficultyMasterData, new State() { MasterName = "treasure_step_difficulty", Cache = TreasureStepDifficultyMasterData });

		CraftBoardMasterData.Clear();
		loadStates.Add(CraftBoardMasterData, new State() { MasterName = "craft_board", Cache = CraftBoardMasterData });

		GiftMasterData.Clear();
		loadStates.Add(GiftMasterData, new State() { MasterName = "gift", Cache = GiftMasterData });

		GiftMapMasterData.Clear();
		loadStates.Add(GiftMapMasterData, new State() { MasterName = "gift_map", Cache = GiftMapMasterData });

		RuneMasterData.Clear();
		loadStates.Add(RuneMasterData, new State() { MasterName = "rune", Cache = RuneMasterData });

		RuneCategoryMasterData.Clear();
		loadStates.Add(RuneCategoryMasterData, new State() { MasterName = "rune_category", Cache = RuneCategoryMasterData });

		AdventureMasterData.Clear();
		loadStates.Add(AdventureMasterData, new State() { MasterName = "adventure", Cache = AdventureMasterData });

		AccessoryUpgradeMasterData.Clear();
		loadStates.Add(AccessoryUpgradeMasterData, new State() { MasterName = "accessory_upgrade", Cache = AccessoryUpgradeMasterData });

		MonsterAiBaseMasterData.Clear();
		loadStates.Add(MonsterAiBaseMasterData, new State() { MasterName = "monster_ai_base", Cache = MonsterAiBaseMasterData });

		RarityMasterData.Clear();
		loadStates.Add(RarityMasterData, new State() { MasterName = "rarity", Cache = RarityMasterData });

		EnchantMasterData.Clear();
		loadStates.Add(EnchantMasterData, new State() { MasterName = "enchant_master", Cache = EnchantMasterData });

		UnitExpMasterData.Clear();
		loadStates.Add(UnitExpMasterData, new State() { MasterName = "unit_exp", Cache = UnitExpMasterData });
		
		GrowStageMasterData.Clear();
		loadStates.Add(GrowStageMasterData, new State() { MasterName = "grow_stage", Cache = GrowStageMasterData });

		BgLocationMasterData.Clear();
		loadStates.Add(BgLocationMasterData, new State() { MasterName = "bg_location", Cache = BgLocationMasterData });

		IconsMasterData.Clear();
		loadStates.Add(IconsMasterData, new State() { MasterName = "icons", Cache = IconsMasterData });

		LimitBreakMasterData.Clear();
		loadStates.Add(LimitBreakMasterData, new State() { MasterName = "limitbreak", Cache = LimitBreakMasterData });

		GetTearsMasterData.Clear();
		loadStates.Add(GetTearsMasterData, new State() { MasterName = "gettears", Cache = GetTearsMasterData });

		AdventurePastMasterData.Clear();
		loadStates.Add(AdventurePastMasterData, new State() { MasterName = "adventure_past", Cache = AdventurePastMasterData });

		RaidQuestMasterData.Clear();
		loadStates.Add(RaidQuestMasterData, new State() { MasterName = "raid_quest", Cache = RaidQuestMasterData });

		RaidDropMasterData.Clear();
		loadStates.Add(RaidDropMasterData, new State() { MasterName = "raid_drop", Cache = RaidDropMasterData });

		EventPointMasterData.Clear();
		loadStates.Add(EventPointMasterData, new State() { MasterName = "event_point", Cache = EventPointMasterData });

		EventItemMasterData.Clear();
		loadStates.Add(EventItemMasterData, new State() { MasterName = "event_item", Cache = EventItemMasterData });

		RaidEventPointMasterData.Clear();
		loadStates.Add(RaidEventPointMasterData, new State() { MasterName = "raid_event_point", Cache = RaidEventPointMasterData });

		RaidEventMasterData.Clear();
		loadStates.Add(RaidEventMasterData, new State() { MasterName = "raid_event", Cache = RaidEventMasterData });

		EventAdventureMasterData.Clear();
		loadStates.Add(EventAdventureMasterData, new State() { MasterName = "event_adventure", Cache = EventAdventureMasterData });

		EventAdventurePastMasterData.Clear();
		loadStates.Add(EventAdventurePastMasterData, new State() { MasterName = "event_adventure_past", Cache = EventAdventurePastMasterData });

		EventLevelMasterData.Clear();
		loadStates.Add(EventLevelMasterData, new State() { MasterName = "event_level", Cache = EventLevelMasterData });

		ComebackBonusMasterData.Clear();
		loadStates.Add(ComebackBonusMasterData, new State() { MasterName = "comeback_bonus", Cache = ComebackBonusMasterData });

		TearsExchangeMasterData.Clear();
		loadStates.Add(TearsExchangeMasterData, new State() { MasterName = "tears_exchange", Cache = TearsExchangeMasterData });

		JobLvMasterData.Clear();
		loadStates.Add(JobLvMasterData, new State() { MasterName = "job_lv", Cache = JobLvMasterData });

		TutorialZoneMasterData.Clear();
		loadStates.Add(TutorialZoneMasterData, new State() { MasterName = "tutorial_zone", Cache = TutorialZoneMasterData });

		TutorialZoneWaveMasterData.Clear();
		loadStates.Add(TutorialZoneWaveMasterData, new State() { MasterName = "tutorial_zone_wave", Cache = TutorialZoneWaveMasterData });

		UnitVoiceListMasterData.Clear();
		loadStates.Add(UnitVoiceListMasterData, new State() { MasterName = "unit_voicelist", Cache = UnitVoiceListMasterData });

		ElementInfoMasterData.Clear();
		loadStates.Add(ElementInfoMasterData, new State() { MasterName = "element_info", Cache = ElementInfoMasterData });

		TrainingZoneMasterData.Clear();
		loadStates.Add(TrainingZoneMasterData, new State() { MasterName = "training_zone", Cache = TrainingZoneMasterData });

		EventMissionMasterData.Clear();
		loadStates.Add(EventMissionMasterData, new State() { MasterName = "event_mission", Cache = EventMissionMasterData });

		MultiFilterMasterData.Clear();
		loadStates.Add(MultiFilterMasterData, new State() { MasterName = "multi_filter", Cache = MultiFilterMasterData });

		ExperienceZoneMasterData.Clear();
		loadStates.Add(ExperienceZoneMasterData, new State() { MasterName = "experience_zone", Cache = ExperienceZoneMasterData });

		ExperienceZoneDropMasterData.Clear();
		loadStates.Add(ExperienceZoneDropMasterData, new State() { MasterName = "experience_zone_drop", Cache = ExperienceZoneDropMasterData });

		ExperienceZoneMissionMasterData.Clear();
		loadStates.Add(ExperienceZoneMissionMasterData, new State() { MasterName = "experience_zone_mission", Cache = ExperienceZoneMissionMasterData });

		ExperienceZoneWaveMasterData.Clear();
		loadStates.Add(ExperienceZoneWaveMasterData, new State() { MasterName = "experience_zone_wave", Cache = ExperienceZoneWaveMasterData });

		TrainingZoneWaveMasterData.Clear();
		loadStates.Add(TrainingZoneWaveMasterData, new State() { MasterName = "training_zone_wave", Cache = TrainingZoneWaveMasterData });

		TrainingZoneDropMasterData.Clear();
		loadStates.Add(TrainingZoneDropMasterData, new State() { MasterName = "training_zone_drop", Cache = TrainingZoneDropMasterData });

		TipsMasterData.Clear();
		loadStates.Add(TipsMasterData, new State() { MasterName = "tips_master", Cache = TipsMasterData });

		NgWordMaster.Clear();
		// Registered with the list itself as Cache. After a read, the ng_words case replaces both
		// the field and the Cache with the list it builds from the file's values.
		loadStates.Add(NgWordMaster, new State() { MasterName = "ng_words", Cache = NgWordMaster });

		FailMasterData.Clear();
		loadStates.Add(FailMasterData, new State() { MasterName = "fail_master", Cache = FailMasterData });

		ShaderList.Clear();
	    // The four tables GetMypageMasterList names first are registered from here on under
	    // camelCase names, which match their case labels in Load exactly.
	    loadStates.Add(ShaderList, new State() {MasterName = "shaderHash", Cache = ShaderList});

	    AssetHashData.Clear();
	    loadStates.Add(AssetHashData, new State() {MasterName = "assetHash", Cache = AssetHashData});

	    SoundVersionData.Clear();
	    loadStates.Add(SoundVersionData, new State() {MasterName = "soundVersion", Cache = SoundVersionData});

	    MovieVersionData.Clear();
	    loadStates.Add(MovieVersionData, new State() {MasterName = "movieVersion", Cache = MovieVersionData});

	    WeaponMasterData.Clear();
		loadStates.Add(WeaponMasterData, new State() { MasterName = "weapon", Cache = WeaponMasterData });

		WeaponMainSkillBaseMasterData.Clear();
		loadStates.Add(WeaponMainSkillBaseMasterData, new State() { MasterName = "weapon_mainskillbase", Cache = WeaponMainSkillBaseMasterData });

		WeaponMainSkillUpgradeMasterData.Clear();
		loadStates.Add(WeaponMainSkillUpgradeMasterData, new State() { MasterName = "weapon_mainskill_upgrade", Cache = WeaponMainSkillUpgradeMasterData });

		WeaponMainSkillAtkMasterData.Clear();
		loadStates.Add(WeaponMainSkillAtkMasterData, new State() { MasterName = "weapon_mainskill_atk", Cache = WeaponMainSkillAtkMasterData });

		WeaponSubSkillMasterData.Clear();
		loadStates.Add(WeaponSubSkillMasterData, new State() { MasterName = "weapon_subskill", Cache = WeaponSubSkillMasterData });

		WeaponRarityMasterData.Clear();
		loadStates.Add(WeaponRarityMasterData, new State() { MasterName = "weapon_rarity", Cache = WeaponRarityMasterData });

		TrapSkillAtkMasterData.Clear();
		loadStates.Add(TrapSkillAtkMasterData, new State() { MasterName = "trap_skill_atk", Cache = TrapSkillAtkMasterData });

		TrapSkillMasterData.Clear();
		loadStates.Add(TrapSkillMasterData, new State() { MasterName = "trap_skill", Cache = TrapSkillMasterData });

		UnitBaseMasterData.Clear();
		loadStates.Add(UnitBaseMasterData, new State() { MasterName = "unit_base", Cache = UnitBaseMasterData });

		GuildActivityMasterData.Clear();
		loadStates.Add(GuildActivityMasterData, new State() { MasterName = "guild_active_time", Cache = GuildActivityMasterData });

		GuildPolicyMasterData.Clear();
		loadStates.Add(GuildPolicyMasterData, new State() { MasterName = "guild_policy", Cache = GuildPolicyMasterData });

		GuildIconsMasterData.Clear();
		loadStates.Add(GuildIconsMasterData, new State() { MasterName = "guild_icon", Cache = GuildIconsMasterData });

		DimensionCategoryMasterData.Clear();
		loadStates.Add(DimensionCategoryMasterData, new State() { MasterName = "dimension_category", Cache = DimensionCategoryMasterData });

		DimensionRewardMasterData.Clear();
		loadStates.Add(DimensionRewardMasterData, new State() { MasterName = "dimension_reward", Cache = DimensionRewardMasterData });

		DimensionQuestMasterData.Clear();
		loadStates.Add(DimensionQuestMasterData, new State() { MasterName = "dimension_quest", Cache = DimensionQuestMasterData });

		DimensionTreasureMasterData.Clear();
		loadStates.Add(DimensionTreasureMasterData, new State() { MasterName = "dimension_treasure", Cache = DimensionTreasureMasterData });

		DimensionBurstMasterData.Clear();
		loadStates.Add(DimensionBurstMasterData, new State() { MasterName = "dimension_burst", Cache = DimensionBurstMasterData });

		DimensionGimmickMasterData.Clear();
		loadStates.Add(DimensionGimmickMasterData, new State() { MasterName = "dimension_gimmick", Cache = DimensionGimmickMasterData });

		DimensionKeyMasterData.Clear();
		loadStates.Add(DimensionKeyMasterData, new State() { MasterName = "dimension_key", Cache = DimensionKeyMasterData });

		AwakeningItemMasterData.Clear();
		loadStates.Add(AwakeningItemMasterData, new State() { MasterName = "awakening_item", Cache = AwakeningItemMasterData });

		DimensionWaveMasterData.Clear();
		loadStates.Add(DimensionWaveMasterData, new State() { MasterName = "dimension_wave", Cache = DimensionWaveMasterData });

		DimensionMissionMasterData.Clear();
		loadStates.Add(DimensionMissionMasterData, new State() { MasterName = "dimension_mission", Cache = DimensionMissionMasterData });

		GimmickMasterData.Clear();
		loadStates.Add(GimmickMasterData, new State() { MasterName = "gimmick", Cache = GimmickMasterData });

		UnitAwakeningMasterData.Clear();
		loadStates.Add(UnitAwakeningMasterData, new State() { MasterName = "unit_awakening", Cache = UnitAwakeningMasterData });

		StackMasterData.Clear();
		loadStates.Add(StackMasterData, new State() { MasterName = "stack", Cache = StackMasterData });

		StackAbilityMasterData.Clear();
		loadStates.Add(StackAbilityMasterData, new State() { MasterName = "stack_ability", Cache = StackAbilityMasterData });

		WeapnLightLvMasterData.Clear();
		loadStates.Add(WeapnLightLvMasterData, new State() { MasterName = "weapn_light_lv", Cache = WeapnLightLvMasterData });

		BattleStepGimmickMasterData.Clear();
		loadStates.Add(BattleStepGimmickMasterData, new State() { MasterName = "battle_step_gimmick", Cache = BattleStepGimmickMasterData });

		EventQuestGimmickMasterData.Clear();
		loadStates.Add(EventQuestGimmickMasterData, new State() { MasterName = "event_quest_gimmick", Cache = EventQuestGimmickMasterData });

		ZoneGimmickMasterData.Clear();
		loadStates.Add(ZoneGimmickMasterData, new State() { MasterName = "zone_gimmick", Cache = ZoneGimmickMasterData });

		MultiQuestGimmickMasterData.Clear();
		loadStates.Add(MultiQuestGimmickMasterData, new State() { MasterName = "multi_quest_gimmick", Cache = MultiQuestGimmickMasterData });

		SkinMasterData.Clear();
		// Last registration. A table becomes readable only with a field, an entry here and a case
		// in Load that uses the same name; without the case it is marked Loaded and never read.
		loadStates.Add(SkinMasterData, new State() { MasterName = "skin", Cache = SkinMasterData });
	}
}
