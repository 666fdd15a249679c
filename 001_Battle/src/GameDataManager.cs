/*
 * Holds the client's session state and routes server replies into per-feature data controllers.
 * Init must run first. It fetches each controller as a component of one GameObject, with user data
 * coming from its own singleton. It then chooses the frame rate and local data folder by platform
 * and settles the login id. After that, SetData takes each server JSON reply, copies server-driven
 * settings into Config's serverConfig, hands each known sub-node to its controller, and records
 * the server clock and base URLs. Quest launch parameters and the device login id are saved
 * through Storage as binary records, and the time helpers estimate current server time from the
 * stored timestamp plus the real time that has passed since.
 */
using UnityEngine;
using System;
using System.IO;
using System.Text;
using System.Security.Cryptography;
using System.Collections.Generic;
using LitJson;

public partial class GameDataManager : Singleton<GameDataManager>
{
	/// <summary>
	/// Returned as is by GetDorbetorPath; nothing here parses it.
	/// </summary>
	private const string dorbetorPath = "combo20151102";
	private const string developmentServerPath = "http://203.0.113.10/combo/web/";

	private const string compositeKey = "COMPOSITE_KEY_PLACEHOLDER";
	private const string compositeIV = "COMPOSITE_IV_PLACEHOLDER";
	private const string compositeMasterIV = "COMPOSITE_MASTER_IV_PLACEHOLDER";

	/// <summary>
	/// RelationPassProcess assigns Application.targetFrameRate from one of these two by platform:
	/// the first for Windows, Android and the web player, the second for every other platform.
	/// </summary>
	private const int targetFrameRate_Etc = 30;
	private const int targetFrameRate_IOS = 30;

	/// <summary>
	/// Serialized so it shows in the Unity inspector, but SetLoginData replaces it during Init with
	/// either the configured debug id or the stored or newly made device id; GetLoginId returns it.
	/// </summary>
	[SerializeField]
	private string loginId = string.Empty;

	/// <summary>
	/// These base addresses are filled by SetServerPath from the data node of a reply, and each
	/// stays null until some reply carries its key.
	/// </summary>
	private string serverProgramPath { get; set; }
	private string serverAssetPath { get; set; }
	private string persistentDataPath { get; set; }
	/// <summary>
	/// Holds the last next_hash seen by SetData, read back through GetRetryHash.
	/// </summary>
	private string retryHash { get; set; }
	/// <summary>
	/// These three values are set together when a reply carries ts: the server's seconds,
	/// Time.realtimeSinceStartup and the local clock at that moment. GetCurrentUnixTime adds the
	/// real time passed since startTime to serverTimeStamp, so changing the device clock does not
	/// affect it.
	/// </summary>
	private long serverTimeStamp { get; set; }
	private float startTime { get; set; }
	private DateTime startDateTime { get; set; }
	private string chat_url { get; set; }
	private string chat_product_id { get; set; }
	private int openrec_id { get; set; }

	private string master_url { get; set; }

	private string asset_url { get; set; }

	private string sound_url { get; set; }
	private string movie_url { get; set; }
	private string store_url { get; set; }

	/// <summary>
	/// Filled from the remaining member of the solo and multi fever-time nodes in user data; left
	/// unchanged when a reply lacks them.
	/// </summary>
	public int userSoloFeverTimeNum;
	public int userMultiFeverTimeNum;
	public bool isChangeUnit;
	public bool isConnect;
	public bool isFirstViewMap;
	public Action MakeShopAction;
	public string BattleBackgroundPathCache;

	public bool isTitleOpening;

	public int PastStoryType;
	public bool isNotice;
	public bool isGuildJoinRequest;
	/// <summary>
	/// Parsed with Convert.ToInt32 from the string form of the event_data values, so a non-numeric
	/// value throws FormatException.
	/// </summary>
	public int experienceReleaseTime;
	public int experiencePurchaseTime;
	public int experiencePurchaseValue;
	public List<int> BattleAllyUnitIDsCache = new List<int>();
	/// <summary>
	/// Copied as an int into QuestData.prevSceneType each time SetQuestData runs, so it must hold
	/// the right scene before a quest is saved.
	/// </summary>
	public SCENE_NAME lobby_prev_scene_name = SCENE_NAME.MultiLoby;

	/// <summary>
	/// Controller references assigned in Init. Each stays null until Init runs, and after it any
	/// component GameDataObj lacks is still null, since GetComponent returns null for a missing
	/// component.
	/// </summary>
	public AppDataController appData { get; private set; }
	public UserDataController userData { get; private set; }
	public UserUnitDataController userUnitData { get; private set; }
	public UserAccessoryDataController userAccessoryData { get; private set; }
	public PartyDataController partyData { get; private set; }
	public GiftDataController giftData { get; private set; }
	public InfomationDataController infoData { get; private set; }
	public MissionDataController missionData { get; private set; }
	public JobcraftDataController jobcraftData { get; private set; }
	public UserMultiQuestDataController userMultiQuestData { get; private set; }
	public UserMultiQuestMissionDataController userMultiQuestMissionData { get; private set; }

	public UserEventMultiQuestDataController userEventMultiQuestData { get; private set; }
	public UserEventMultiQuestMissionDataController userEventMultiQuestMissionData { get; private set; }

	public UserQuestDataController userQuestData { get; private set; }
	public UserQuestMapDataController userQuestMapData { get; private set; }
	public UserRaidEventDataController userRaidEventData { get; private set; }
	public UserEventDataController userEventData { get; private set; }
	public UserRaidEventRewardDataController userRaidEventRewardData { get; private set; }
	public UserEventItemDataController userEventItemData { get; private set; }
	public UserEventRewardDataController userEventRewardData { get; private set; }
	public UserEventAdventureController userEventAdventureData { get; private set; }
	public UserHintDataController userHintData { get; private set; }

	public UserMapRootDataController userMapRootData { get; private set; }
	public UserZoneMissionController userZoneMissionData { get; private set; }
	public UserMapPositionController userMapPosition { get; private set; }
	public UserJobRuneDataController runeData { get; private set; }
	public UserJob userJob { get; private set; }
	public UserJobCategoryDataController jobCategoryData { get; private set; }
	public UserStaminaRecoverItemController userStaminaRecoverItemData { get; private set; }
	public UserExpItemDataController userExpItemData { get; private set; }
	public GachaDataController userGachaData { get; private set; }
	public UserItemDataController userItemData { get; private set; }
	public UserIconDataController userIconData { get; private set; }
	public UserEffectDataController userEffectData { get; private set; }
	public LoginBonusDataController loginBonusData { get; private set; }
	public UserUnitVoiceController userUnitVoiceData { get; private set; }
	public UserRaidTwitterDataController userRaidTwitterData { get; private set; }
	public UserRaidQuestDataController userRaidQuestData { get; private set; }
	public SendFoxController sendFox { get; private set; }

	public UnitWordsDataController unitWords { get; private set; }

	public PrefsDataController prefsData { get; private set; }
	public EventDataController eventData { get; private set; }

	public ItemDataController itemData { get; private set; }

	public LockItemFlagDataController lockItemFlagData { get; private set; }

	public UserExperienceZoneMissionDataController userExperienceZoneMissionData { get; private set; }

	public UserExperienceQuestDataController userExperienceQuestDataController { get; private set; }

	public UserMovieDataController userMovieData { get; private set; }

	public GachaItemConnectData gachaItemConnectData { get; private set; }

	public UserWeaponDataController userWeaponData { get; private set; }

	public UserVipDataController userVipData { get; private set; }

	public UserEventFirstClearDataController userEventFirstClearData { get; private set; }

	public UserGuildDataController userGuildData { get; private set; }

	public UserGuildRaidRewardDataController userGuildRaidRewardData { get; private set; }

	public UserGuildRaidMissionDataController userGuildRaidMissionData { get; private set; }

	public UserGuildRaidQuestDataController userGuildRaidQuestData { get; private set; }

	public GuildRaidDataController guildRaidData { get; private set; }

	public UserSkinData userSkinData { get; private set; }

	public DimensionRewardDataController dimensionRewardData { get; private set; }

	/// <summary>
	/// Set by SetUserData: any nonzero integer makes it true.
	/// </summary>
	public bool user_guild_ticket_log { get; private set; }
	public int user_guild_join_request_count { get; private set; }

	/// <summary>
	/// Set from the information_url member of the data node by SetData.
	/// </summary>
	public string InfoURL
	{
		get;
		set;
	}

	/// <summary>
	/// TRAINING is 99, so ONEMORE and RAID take 100 and 101 by implicit numbering. SetQuestData
	/// stores the caller's int as questType, not a member of this enum.
	/// </summary>
	public enum QuestType
	{
		QUEST = 1,
		BATTLESTEP = 2,
		MULTIQUEST = 3,
		EVENTMULTIQUEST = 4,
        SOLOEXPERIENCEQUEST = 5,
		TRAINING = 99,
		ONEMORE,
		RAID
	}

	/// <summary>
	/// None is -1, which SetQuestData stores when no event is given. Intrusion follows GuildRaid
	/// and so is 2001.
	/// </summary>
	public enum EventType
	{
		None = -1,
		Normal = 0,
		CollectionChange = 1,
		CollectionAchievement = 2,
		Challenge = 3,
		SmallRaid = 4,
		SoloEvent = 5,
		GlobalCollectionChange = 6,
		GlobalCollectionAchievement = 7,
		MultiQuest = 8,
		TrialTower = 9,
		Raid = 1000,
		GuildRaid = 2000,
		Intrusion
	}

	/// <summary>
	/// RAID and DIMENSION share their numbers with EventType.Raid and EventType.GuildRaid, so a
	/// cast between the two enums keeps those values. SPHERE becomes 2001, the same number as
	/// EventType.Intrusion.
	/// </summary>
	public enum EventMultiQuestType
	{
		RAID = (int)EventType.Raid,
		DIMENSION = (int)EventType.GuildRaid,
		SPHERE
	}

	/// <summary>
	/// Each member takes the number of an ASSET_TYPE member, so a value can be cast to or from that
	/// asset type without a lookup.
	/// </summary>
	public enum RecommendQuestDropType
	{
		Rune = (int)ASSET_TYPE.RUNE,
		Accessory = (int)ASSET_TYPE.ACCESSORY,
		Item = (int)ASSET_TYPE.EVENT_ITEM
	}

	public enum GAMEDATA
	{
		PARTY_UNIT = 4
	}

	public const int EFFECT_COUNT = 3;

	/// <summary>
	/// Plain holder of story-screen state. PastStoryData and EventStoryData are two separate
	/// instances of it, so setting one leaves the other as it was.
	/// </summary>
	public class AdvStoryClass
	{
		public bool isPastStory;
		public int CurrentChapter;
		public int RaidFlag;
		public int CurrentStoryType;
		public List<int> IdsList = new List<int>();
		public float PrevScenarioPosY;
	}

	public AdvStoryClass PastStoryData = new AdvStoryClass();
	public AdvStoryClass EventStoryData = new AdvStoryClass();

	/// <summary>
	/// Plain holder of solo-event screen state, kept in SoloEventData for the life of this manager;
	/// nothing here saves it.
	/// </summary>
	public class AdcSoloEventClass
	{
		public bool isSoloEventAdv;
		public int currentDifficulty;
		public int currentAreaId;
		public int currentEventId;
		public float currentEventPosY;
	}

	public AdcSoloEventClass SoloEventData = new AdcSoloEventClass();

	public List<int> EventAdventureIds = new List<int>();
	public List<int> EventHintGroupIds = new List<int>();

	/// <summary>
	/// Writes a LoginData record holding only this id under the LoginData key. LoginData.save
	/// writes the string with BinaryWriter, which throws on null, so id must not be null.
	/// </summary>
	public void SetDataLoginDeviceId(string id)
	{
		Storage.Save(new LoginData() { deviceId = id }, "LoginData");
	}
	
	/// <summary>
	/// Fills a fresh LoginData from the stored record and returns its deviceId; SetLoginData treats
	/// a null or empty result as no stored id.
	/// </summary>
	public string GetDataLoginDeviceId()
	{
		LoginData data = new LoginData();
		Storage.Load(data, "LoginData");
		return data.deviceId;
	}
	
	/// <summary>
	/// Removes only the LoginData record and leaves QuestData in place. On the next Init,
	/// SetLoginData finds no id and builds and stores a new one.
	/// </summary>
	public void StorageClear()
	{
		Storage.delete("LoginData");
	}
	
	/// <summary>
	/// Single-string record for Storage. save and load must stay in step, each handling one
	/// length-prefixed string.
	/// </summary>
	public sealed class LoginData : IStorageBaseClass
	{
		public string deviceId;

		public void save(System.IO.BinaryWriter writer)
		{
			writer.Write(deviceId);
		}
		
		public void load(System.IO.BinaryReader reader)
		{
			deviceId = reader.ReadString();
		}
	}

	/// <summary>
	/// Binary record of the parameters for a quest about to start, written by SetQuestData and read
	/// by GetQuestData. The numbered fields come in groups of four, filled from the first four
	/// elements of the matching SetQuestData array.
	/// </summary>
	public sealed class QuestData : IStorageBaseClass
	{
		public string questName;
		public int zoneId;
		public int questId;
		public int difficulty;
		public int questType;
		public int bgId;

		public long player1;
		public long player2;
		public long player3;
		public long player4;
		
		public int unitId1;
		public int unitId2;
		public int unitId3;
		public int unitId4;

		public long unitUniqueID1;
		public long unitUniqueID2;
		public long unitUniqueID3;
		public long unitUniqueID4;

		public int hostIndex;
		public int roomId;
		public int leaderIndex;
		
		public long userId1;
		public long userId2;
		public long userId3;
		public long userId4;

		public int timeLimit;
		public int eventType;
		public int assistJob;
        public int assistDrop;
        public int assistSoul;

		public string locationName;

		public int trialDifficulty;
		public int autoBattle;
		public int shardIndex;

		public string userName1;
		public string userName2;
		public string userName3;
		public string userName4;

		public int areaId;

		public int single_multi;
		public int mypage_flag;
		public int battle_tower_flag;

		public int quarterIndex;
		public int seasonIndex;

		public int prevSceneType;
		
		/// <summary>
		/// Fields are written in a fixed order with fixed widths: ints take four bytes, longs
		/// eight, and strings carry a length prefix. load reads them back in exactly this order, so
		/// a field added, removed or moved here must change at the same place there. A record
		/// written under another layout is misread or runs off the end of the stream. All seven
		/// strings must be non-null, because BinaryWriter.Write(string) throws on null.
		/// </summary>
		public void save(System.IO.BinaryWriter writer)
		{
			writer.Write(questName);
			writer.Write(zoneId);
			writer.Write(questId);
			writer.Write(difficulty);
			writer.Write(questType);
			writer.Write(bgId);
			
			writer.Write(player1);
			writer.Write(player2);
			writer.Write(player3);
			writer.Write(player4);
			
			writer.Write(unitId1);
			writer.Write(unitId2);
			writer.Write(unitId3);
			writer.Write(unitId4);

			writer.Write(unitUniqueID1);
			writer.Write(unitUniqueID2);
			writer.Write(unitUniqueID3);
			writer.Write(unitUniqueID4);

			writer.Write(hostIndex);
			writer.Write(roomId);
			writer.Write(leaderIndex);
            
			writer.Write(userId1);
			writer.Write(userId2);
			writer.Write(userId3);
			writer.Write(userId4);

			writer.Write(timeLimit);
			writer.Write(eventType);
			writer.Write(assistJob);
            writer.Write(assistDrop);
            writer.Write(assistSoul);

			writer.Write(locationName);

			writer.Write(trialDifficulty);
			writer.Write(autoBattle);
			writer.Write(shardIndex);

			writer.Write(userName1);
			writer.Write(userName2);
			writer.Write(userName3);
			writer.Write(userName4);

			writer.Write(areaId);

			writer.Write(single_multi);
			writer.Write(mypage_flag);
			writer.Write(battle_tower_flag);

			writer.Write(quarterIndex);
			writer.Write(seasonIndex);

			writer.Write(prevSceneType);
		}
		
		/// <summary>
		/// Mirror of save. Each read must match the type and position of its write, since the
		/// stream carries no field names; a record that is too short makes a read throw
		/// EndOfStreamException.
		/// </summary>
		public void load(System.IO.BinaryReader reader)
		{
			questName = reader.ReadString();
			zoneId = reader.ReadInt32();
			questId = reader.ReadInt32();
			difficulty = reader.ReadInt32();
			questType = reader.ReadInt32();
			bgId = reader.ReadInt32();
			
			player1 = reader.ReadInt64();
			player2 = reader.ReadInt64();
			player3 = reader.ReadInt64();
			player4 = reader.ReadInt64();
			
			unitId1 = reader.ReadInt32();
			unitId2 = reader.ReadInt32();
			unitId3 = reader.ReadInt32();
			unitId4 = reader.ReadInt32();

			unitUniqueID1 = reader.ReadInt64();
			unitUniqueID2 = reader.ReadInt64();
			unitUniqueID3 = reader.ReadInt64();
			unitUniqueID4 = reader.ReadInt64();
			
			hostIndex = reader.ReadInt32();
			roomId = reader.ReadInt32();
			leaderIndex = reader.ReadInt32();
			
			userId1 = reader.ReadInt64();
			userId2 = reader.ReadInt64();
			userId3 = reader.ReadInt64();
			userId4 = reader.ReadInt64();

			timeLimit = reader.ReadInt32();
			eventType = reader.ReadInt32();

			assistJob = reader.ReadInt32();
            assistDrop = reader.ReadInt32();
            assistSoul = reader.ReadInt32();

			locationName = reader.ReadString();

			trialDifficulty = reader.ReadInt32();
			autoBattle = reader.ReadInt32();
			shardIndex = reader.ReadInt32();

			userName1 = reader.ReadString();
			userName2 = reader.ReadString();
			userName3 = reader.ReadString();
			userName4 = reader.ReadString();

			areaId = reader.ReadInt32();

			single_multi = reader.ReadInt32();
			mypage_flag = reader.ReadInt32();
			battle_tower_flag = reader.ReadInt32();

			quarterIndex = reader.ReadInt32();
			seasonIndex = reader.ReadInt32();

			prevSceneType = reader.ReadInt32();
		}
	}
	
	/// <summary>
	/// Builds a complete QuestData from the arguments and saves it under the QuestData key,
	/// replacing any earlier record. Each array argument may be null, which saves zeros or empty
	/// strings. Otherwise it must hold at least four elements, or three for assistItems; only those
	/// first elements are used, and shorter arrays throw IndexOutOfRangeException. questName and
	/// LocationName must not be null, since save would throw when writing them.
	/// </summary>
	public void SetQuestData( 
		int zoneId, 
		int questId, 
		int difficulty, 
		int type, 
		int bgId = 0,
		string questName = "", 
		long[] player = null, 
		int[] unitId = null,
		long[] unitUniqueID = null,
		int hostIndex = 0,
		int roomId = 0,
		int leaderIndex = 0, 
		long[] userUnitIds = null, 
		int timeLimit = 10, 
		EventType eventType = EventType.None,
		int[] assistItems = null,
		string LocationName = "",
		int trialDifficulty = 0,
		int shardIndex = 0,
		string[] userName = null,
		int auto = 0,
		int areaId = 0,
		int single_multi = 0,
		int mypage_flag = 0,
		int battle_tower_flag = 0,
		int quarterIndex = 0,
		int seasonIndex = 0)
	{
		QuestData data = new QuestData();
		data.questName = questName;
		data.zoneId = zoneId;
		data.questId = questId;
		data.difficulty = difficulty;
		data.questType = type;
		data.bgId = bgId;
		data.hostIndex = hostIndex;
		data.roomId = roomId;
		data.leaderIndex = leaderIndex;
		data.timeLimit = timeLimit;
		// The enum is stored as its number, so the default EventType.None saves -1.
		data.eventType = (int)eventType;
		data.locationName = LocationName;
		
		// For player, unitId, unitUniqueID and userUnitIds alike, element 0 goes to field 1 and so
		// on up to element 3 in field 4.
		if (player != null) {
			data.player1 = player [0];
			data.player2 = player [1];
			data.player3 = player [2];
			data.player4 = player [3];
		} else {
			data.player1 = 0;
			data.player2 = 0;
			data.player3 = 0;
			data.player4 = 0;
		}

		if (unitId != null) {
			data.unitId1 = unitId [0];
			data.unitId2 = unitId [1];
			data.unitId3 = unitId [2];
			data.unitId4 = unitId [3];
		} else {
			data.unitId1 = 0;
			data.unitId2 = 0;
			data.unitId3 = 0;
			data.unitId4 = 0;
		}
		
		if (unitUniqueID != null) {
			data.unitUniqueID1 = unitUniqueID [0];
			data.unitUniqueID2 = unitUniqueID [1];
			data.unitUniqueID3 = unitUniqueID [2];
			data.unitUniqueID4 = unitUniqueID [3];
		} else {
			data.unitUniqueID1 = 0;
			data.unitUniqueID2 = 0;
			data.unitUniqueID3 = 0;
			data.unitUniqueID4 = 0;
		}

		if (userUnitIds != null) {
			data.userId1 = userUnitIds [0];
			data.userId2 = userUnitIds [1];
			data.userId3 = userUnitIds [2];
			data.userId4 = userUnitIds [3];
		} else {
			data.userId1 = 0;
			data.userId2 = 0;
			data.userId3 = 0;
			data.userId4 = 0;
		}

		// Element 0 is the job assist, 1 the drop assist and 2 the soul assist; any further
		// elements are ignored.
		if (assistItems != null) {
			data.assistJob = assistItems [0];
            data.assistDrop = assistItems[1];
            data.assistSoul = assistItems[2];
		} else {
			data.assistJob = 0;
			data.assistDrop = 0;
            data.assistSoul = 0;
		}

		data.trialDifficulty = trialDifficulty;
		data.autoBattle = auto;
		data.shardIndex = shardIndex;

		// A null userName array gives empty strings rather than nulls, which save needs. A
		// non-null array passes its elements through, so a null element in it would make save
		// throw.
		if (userName != null){
			data.userName1 = userName [0];
			data.userName2 = userName [1];
			data.userName3 = userName [2];
			data.userName4 = userName [3];
		} else {
			data.userName1 = string.Empty;
			data.userName2 = string.Empty;
			data.userName3 = string.Empty;
			data.userName4 = string.Empty;
		}

		data.areaId = areaId;

		data.single_multi = single_multi;
		data.mypage_flag = mypage_flag;
		data.battle_tower_flag = battle_tower_flag;

		data.quarterIndex = quarterIndex;
		data.seasonIndex = seasonIndex;

		// Read from the current field rather than an argument, so the scene recorded is whatever
		// lobby_prev_scene_name holds at this call.
		data.prevSceneType = (int)lobby_prev_scene_name;

		Storage.Save(data, "QuestData");
	}

	/// <summary>
	/// Loads the saved quest record, overwrites only the four unit ids and the four user ids, and
	/// saves it back. Every other field keeps its value from the last SetQuestData. Both arrays
	/// need at least four elements.
	/// </summary>
	public void SetQuestDataTutorialBattle2(int[] unitIDs, long[] userIDs)
	{
		QuestData data = GetQuestData();
		data.unitId1 = unitIDs[0];
		data.unitId2 = unitIDs[1];
		data.unitId3 = unitIDs[2];
		data.unitId4 = unitIDs[3];
		data.userId1 = userIDs[0];
		data.userId2 = userIDs[1];
		data.userId3 = userIDs[2];
		data.userId4 = userIDs[3];
		Storage.Save(data, "QuestData");
	}
	
	/// <summary>
	/// Returns a new QuestData filled by Storage.Load from the QuestData record. Each call gives a
	/// fresh object, so changes to it have no effect until it is saved again.
	/// </summary>
	public QuestData GetQuestData()
	{
		QuestData data = new QuestData();
		Storage.Load(data, "QuestData");
		return data;
	}
	
	/// <summary>
	/// Must run before SetData and the other setters, since they call through the controllers
	/// fetched here. After fetching the controllers, it sets the frame rate and data folder and
	/// then settles the login id.
	/// </summary>
	public void Init(GameObject GameDataObj)
	{
		appData = GameDataObj.GetComponent<AppDataController>();
		// The only controller reference not read from GameDataObj.
		userData = Singleton<UserDataController>.Instance;
		userUnitData = GameDataObj.GetComponent<UserUnitDataController>();
		partyData = GameDataObj.GetComponent<PartyDataController>();
		giftData = GameDataObj.GetComponent<GiftDataController>();
		infoData = GameDataObj.GetComponent<InfomationDataController>();
		missionData = GameDataObj.GetComponent<MissionDataController>();
		jobcraftData = GameDataObj.GetComponent<JobcraftDataController>();
		userAccessoryData = GameDataObj.GetComponent<UserAccessoryDataController>();
		userQuestData = GameDataObj.GetComponent<UserQuestDataController>();
		userQuestMapData = GameDataObj.GetComponent<UserQuestMapDataController>();
		userMultiQuestData = GameDataObj.GetComponent<UserMultiQuestDataController>();
		userMultiQuestMissionData = GameDataObj.GetComponent<UserMultiQuestMissionDataController>();

		userEventMultiQuestData = GameDataObj.GetComponent<UserEventMultiQuestDataController>();
		userEventMultiQuestMissionData = GameDataObj.GetComponent<UserEventMultiQuestMissionDataController>();

		userStaminaRecoverItemData = GameDataObj.GetComponent<UserStaminaRecoverItemController>();
		userMapRootData = GameDataObj.GetComponent<UserMapRootDataController>();
		userZoneMissionData = GameDataObj.GetComponent<UserZoneMissionController>();
		
		userMapPosition = GameDataObj.GetComponent<UserMapPositionController>();
		userEffectData = GameDataObj.GetComponent<UserEffectDataController>();
		
		userRaidEventData = GameDataObj.GetComponent<UserRaidEventDataController>();
		userEventData = GameDataObj.GetComponent<UserEventDataController>();
		userRaidEventRewardData = GameDataObj.GetComponent<UserRaidEventRewardDataController>();
		userRaidQuestData = GameDataObj.GetComponent<UserRaidQuestDataController>();
		userEventItemData = GameDataObj.GetComponent<UserEventItemDataController>();
		userEventRewardData = GameDataObj.GetComponent<UserEventRewardDataController>();
		userEventAdventureData = GameDataObj.GetComponent<UserEventAdventureController>();
		userHintData = GameDataObj.GetComponent<UserHintDataController>();

		userExperienceQuestDataController = GameDataObj.GetComponent<UserExperienceQuestDataController>();
		
		runeData = GameDataObj.GetComponent<UserJobRuneDataController>();
		userJob = GameDataObj.GetComponent<UserJob>();
		jobCategoryData = GameDataObj.GetComponent<UserJobCategoryDataController>();
		
		userExpItemData = GameDataObj.GetComponent<UserExpItemDataController>();
		userGachaData = GameDataObj.GetComponent<GachaDataController>();
		userItemData = GameDataObj.GetComponent<UserItemDataController>();
		userIconData = GameDataObj.GetComponent<UserIconDataController>();
		loginBonusData = GameDataObj.GetComponent<LoginBonusDataController>();
		
		unitWords = GameDataObj.GetComponent<UnitWordsDataController>();
		
		prefsData = GameDataObj.GetComponent<PrefsDataController>();
		eventData = GameDataObj.GetComponent<EventDataController>();
		userUnitVoiceData = GameDataObj.GetComponent<UserUnitVoiceController>();

		userRaidTwitterData = GameDataObj.GetComponent<UserRaidTwitterDataController>();

		
		sendFox = GameDataObj.GetComponent<SendFoxController>();
		
		itemData = GameDataObj.GetComponent<ItemDataController>();

		lockItemFlagData = GameDataObj.GetComponent<LockItemFlagDataController>();

		userExperienceZoneMissionData = GameDataObj.GetComponent<UserExperienceZoneMissionDataController>();

		userMovieData = GameDataObj.GetComponent<UserMovieDataController>();

		gachaItemConnectData = GameDataObj.GetComponent<GachaItemConnectData>();

		userWeaponData = GameDataObj.GetComponent<UserWeaponDataController>();
		userVipData = GameDataObj.GetComponent<UserVipDataController>();

		userEventFirstClearData = GameDataObj.GetComponent<UserEventFirstClearDataController>();

		userGuildData = GameDataObj.GetComponent<UserGuildDataController>();
		userGuildRaidQuestData = GameDataObj.GetComponent<UserGuildRaidQuestDataController>();
		userGuildRaidRewardData = GameDataObj.GetComponent<UserGuildRaidRewardDataController>();
		userGuildRaidMissionData = GameDataObj.GetComponent<UserGuildRaidMissionDataController>();

		guildRaidData = GameDataObj.GetComponent<GuildRaidDataController>();
		userSkinData = GameDataObj.GetComponent<UserSkinData>();

		dimensionRewardData = GameDataObj.GetComponent<DimensionRewardDataController>();

		RelationPassProcess();
		SetLoginData();
	}

	/// <summary>
	/// When Config's DebugUser is on, the configured debug login id is used and nothing is stored.
	/// Otherwise a stored id is reused. If none exists, the device's unique identifier is joined
	/// with the current Unix seconds and saved, so later launches reuse the same id; for example,
	/// identifier abc at Unix time 1000 gives abc1000.
	/// </summary>
	void SetLoginData()
	{
		if (Singleton<Config>.Instance.DebugUser) {
			loginId = Singleton<Config>.Instance.DebugLoginID;
		}
		else {
			var now_time = DateTime.Now;
			var unix_time = GetUnixTime(now_time);
			var login_id = GetDataLoginDeviceId();
			
			// Null and empty are both treated as no stored id.
			if (login_id == string.Empty || login_id == null) {
				loginId = SystemInfo.deviceUniqueIdentifier + unix_time;
				SetDataLoginDeviceId(loginId);
			}
			else {
				loginId = login_id;
			}
		}
	}

	public void SetRetryHash(string hash)
	{
		retryHash = hash;
	}
	
	public void SetServerTimeStamp(long timeStamp)
	{
		serverTimeStamp = timeStamp;
	}

	public void SetStartDateTime(DateTime time)
	{
		startDateTime = time;
	}
	
	public void SetStartTime(float time)
	{
		startTime = time;
	}

	/// <summary>
	/// These setters and getters only store and return fields. SetServerPath also writes the chat,
	/// sound, movie, openrec and store values, so a later reply carrying those keys overwrites what
	/// was set here.
	/// </summary>
	public void SetChatURL(string url){
		chat_url = url;
	}

	public void SetStoreURL(string url){
		store_url = url;
	}

	public string GetChatURL(){
		return chat_url;
	}

	public void SetChatProductID(string id){
		chat_product_id = id;
	}
	
	public string GetChatProductID(){
		return chat_product_id;
	}

	public void SetOPENRECID(int id){
		openrec_id = id;
	}

	public int GetOPENRECID(){
		return openrec_id;
	}

	public void SetSoundURL(string url){
		sound_url = url;
	}

	public string GetSoundURL (){
		return sound_url;
	}

	public void SetMovieURL (string url){
		movie_url = url;
	}

	public string GetMovieURL (){
		return movie_url;
	}

	public string GetStoreURL(){
		return store_url;
	}

	/// <summary>
	/// Updates only the base URLs whose keys the node carries and leaves the rest as they were. The
	/// asset, sound and movie addresses go through ToLocalServer. When Config's isLoadLocalServer
	/// is set, these three start from fixed addresses in place of the server's values. The api_url,
	/// chat, master and store values are stored as received, and openrec_id is read as an integer.
	/// </summary>
	public void SetServerPath(JsonData json)
	{
		if (json.KeyExists("api_url")) {
			serverProgramPath = json["api_url"].ToString();
		}
		if (json.KeyExists("asset_url")) {
			serverAssetPath = ToLocalServer(Singleton<Config>.Instance.isLoadLocalServer ? "http://10.26.8.44/combo_assets/editor5/" : json["asset_url"].ToString());
		}
		if (json.KeyExists("chat_url")) {
			chat_url = json["chat_url"].ToString();
		}
		if (json.KeyExists("chat_product_id")) {
			chat_product_id = json["chat_product_id"].ToString();
		}
		if (json.KeyExists("master_url")) {
			master_url = json["master_url"].ToString();
		}
		if (json.KeyExists("sound_url")) {
			sound_url = ToLocalServer(Singleton<Config>.Instance.isLoadLocalServer ? "http://10.26.8.44/combo_assets/sound/" : json["sound_url"].ToString());
		}
		if (json.KeyExists("movie_url")) {
			movie_url = ToLocalServer(Singleton<Config>.Instance.isLoadLocalServer ? "http://10.26.8.44/combo_assets/movie/" : json["movie_url"].ToString());
		}
		if (json.KeyExists("openrec_id")) {
			openrec_id = json["openrec_id"].ToInt32();
		}
		if (json.KeyExists("store_url")) {
			store_url = json["store_url"].ToString();
		}
	}
	
	public string GetDorbetorPath()
	{
		return dorbetorPath;
	}
	
	/// <summary>
	/// Entry point for a server reply, returning at once for null or non-object input. The app
	/// controller is applied even when there is no data object, but everything after it requires
	/// data to be an object. Sub-nodes are applied in the order below, each only if its key is
	/// present. SetServerPath runs last on the data node, so a reply's base URLs are updated after
	/// its config and user data.
	/// </summary>
	public void SetData(JsonData json)
	{
		if (json == null || json.IsObject == false) {
			return;
		}
		
		// The app controller receives the whole reply, not just its app member.
		if (json.KeyExists("app")) {
			appData.SetData(json);
		}
		
		if (json.KeyExists("data") == false)
			return;
		
		if (json["data"].IsObject == false)
			return;
		
		if (json ["data"].KeyExists ("information_url")) {
			InfoURL = json ["data"] ["information_url"].ToString ();
		}
		
		if (json["data"].KeyExists("config")) {
			SetConfigData(json["data"]["config"]);
		}

		// The gift count goes to MypageData, and the balloon text is refreshed, only while the
		// current scene is Mypage; in any other scene present_count is ignored.
		if (json["data"].KeyExists("present_count") && Singleton<GameSceneManager>.Instance.nowSceneName == SCENE_NAME.Mypage) {
			SingletonMonoBehaviour<MypageData>.Instance.GiftNum = json["data"]["present_count"].ToInt32();
			GameObject mypageData = SingletonMonoBehaviour<MypageData>.Instance.gameObject;
			MypageBalloonController MBC = mypageData.GetComponent<MypageBalloonController>();
			MBC.SetGiftBalloonText();
		}
		
		// The same user_data node is passed to both setters, and each reads its own keys from it.
		if (json["data"].KeyExists("user_data") == true) {
			SetUserData(json["data"]["user_data"]);
			SetUserQuestData(json["data"]["user_data"]);
		}
		
		if (json["data"].KeyExists("bonus")) {
			SetBonusData(json["data"]["bonus"]);
		}
		
		if (json["data"].KeyExists("mypage_data")) {
			SetMypageData(json["data"]["mypage_data"]);
		}
		
		if (json["data"].KeyExists("user_mission_reward")) {
			missionData.SetReceiveData(json["data"]["user_mission_reward"]);
		}
		
		// The three time values are captured together so GetElapsedTime measures from the moment
		// this server timestamp arrived. ts is read through its string form, so a non-numeric
		// value throws FormatException.
		if (json["data"].KeyExists("ts")) {
			SetStartDateTime(System.DateTime.Now);
			SetStartTime(Time.realtimeSinceStartup);
			SetServerTimeStamp(System.Convert.ToInt64(json["data"]["ts"].ToString()));
		}

		// Each event sub-node goes to eventData only when present; the three experience values are
		// kept as plain fields on this manager.
		if (json["data"].KeyExists("event_data"))
		{
			if (json["data"]["event_data"].KeyExists("collect_events"))
			{
				eventData.SetCollectEventData(json["data"]["event_data"]["collect_events"]);
			}
			if (json["data"]["event_data"].KeyExists("raid_events"))
			{
				eventData.SetRaidEventData(json["data"]["event_data"]["raid_events"]);
			}
			if (json["data"]["event_data"].KeyExists("raremonster_events"))
			{
				eventData.SetRareMonsterData(json["data"]["event_data"]["raremonster_events"]);
			}
			if (json["data"]["event_data"].KeyExists("indicate"))
			{
				eventData.SetIndicateData(json["data"]["event_data"]["indicate"]);
			}
			if (json["data"]["event_data"].KeyExists("collect_solo_events"))
			{
				eventData.SetCollectSoloEventData(json["data"]["event_data"]["collect_solo_events"]);
			}
			if (json["data"]["event_data"].KeyExists("collect_experience_events"))
			{
				eventData.SetCollectExperienceData(json["data"]["event_data"]["collect_experience_events"]);
			}
            if (json["data"]["event_data"].KeyExists("experience_release_time")) {
				experienceReleaseTime = System.Convert.ToInt32(json["data"]["event_data"]["experience_release_time"].ToString());
            }
            if (json["data"]["event_data"].KeyExists("experience_purchase_time")) {
				experiencePurchaseTime = System.Convert.ToInt32(json["data"]["event_data"]["experience_purchase_time"].ToString());
            }
            if (json["data"]["event_data"].KeyExists("experience_purchase_value")) {
				experiencePurchaseValue = System.Convert.ToInt32(json["data"]["event_data"]["experience_purchase_value"].ToString());
            }
			if (json["data"]["event_data"].KeyExists("raremonster_multi_events"))
			{
				eventData.SetRareMonsterEventData(json["data"]["event_data"]["raremonster_multi_events"]);
			}
		}

		// The stored retry hash is replaced only when next_hash is present and not null.
		if (json["data"].KeyExists("next_hash") && json["data"]["next_hash"] != null) {
			SetRetryHash(json["data"]["next_hash"].ToString());
		}

		if (json["data"].KeyExists("send_fox")) {
			sendFox.SetData(json["data"]["send_fox"]);
		}

		if (json["data"].KeyExists("item_data")) {
			itemData.SetItemData(json["data"]["item_data"]);
		}

		if (json["data"].KeyExists("lock_item_flag")) {
			lockItemFlagData.SetlockItemFlagData(json["data"]["lock_item_flag"]);
		}

		if (json["data"].KeyExists("chat_data")) {
			GroupTagData.SetData(json["data"]["chat_data"]);
		}

		if (json["data"].KeyExists("guild")) {
			userGuildData.SetData(json["data"]["guild"]);
		}

		if (json["data"].KeyExists("dimension_data")) {
			guildRaidData.SetDimensionData(json["data"]["dimension_data"]);
		}

		if (json["data"].KeyExists("dimension_treasure_data")) {
			dimensionRewardData.SetData(json["data"]["dimension_treasure_data"]);
		}

		// The base URLs are read from the data node itself, not from a nested object.
		SetServerPath(json["data"]);
	}

	private void SetConfigData(JsonData json)
	{
		if (json.KeyExists("chat_flag"))
		{
			Singleton<Config>.Instance.serverConfig.chatFlg = (json["chat_flag"].ToString() == "0" ? false : true);
		}

		if (json.KeyExists("tears_exchange_flag"))
		{
			Singleton<Config>.Instance.serverConfig.tearsExchangeFlg = (json["tears_exchange_flag"].ToString() == "0" ? false : true);
		}

		if (json.KeyExists("unlock_multi"))
		{
			Singleton<Config>.Instance.serverConfig.unlockMultiFlg = (json["unlock_multi"].ToString() == "0" ? false : true);
		}

		if (json.KeyExists("noah_button_flag")) {
			Singleton<Config>.Instance.serverConfig.noahFlg = (json["noah_button_flag"].ToString() == "0" ? false : true);
		}

		if (json.KeyExists("widget_button_flag")) {
			Singleton<Config>.Instance.serverConfig.widgetFlg = (json["widget_button_flag"].ToString() == "0" ? false : true);
		}

		if (json.KeyExists("invite_visible_flag"))
		{
			Singleton<Config>.Instance.serverConfig.isInviteActive = (json["invite_visible_flag"].ToString() == "0" ? false : true);
		}

		if (json.KeyExists("help_visible_flag"))
		{
			Singleton<Config>.Instance.serverConfig.isHelpActive = (json["help_visible_flag"].ToString() == "0" ? false : true);
		}

		if (json.KeyExists("contact_visible_flag"))
		{
			Singleton<Config>.Instance.serverConfig.isContactActive = (json["contact_visible_flag"].ToString() == "0" ? false : true);
		}

		if (json.KeyExists("gacha_movie_flag"))
		{
			Singleton<Config>.Instance.serverConfig.isGachaMovieActive = (json["gacha_movie_flag"].ToString() == "0" ? false : true);
		}

		if (json.KeyExists("job_level_max"))
		{
			Singleton<Config>.Instance.serverConfig.jobLevelMax = json["job_level_max"].ToInt32();
		}

		if (json.KeyExists("unlock_event_mr"))
		{
			Singleton<Config>.Instance.serverConfig.EventMRLimit = json["unlock_event_mr"].ToInt32();
		}

		if (json.KeyExists("multi_open_timing"))
		{
			Singleton<Config>.Instance.serverConfig.multiOpenTimingStr = json["multi_open_timing"].ToString();
		}

		if (json.KeyExists("contact_url"))
		{
			Singleton<Config>.Instance.serverConfig.contactURL = json["contact_url"].ToString();
		}

		if (json.KeyExists("official_site_url"))
		{
			Singleton<Config>.Instance.serverConfig.officialSiteURL = json["official_site_url"].ToString();
		}

		if (json.KeyExists("capture_site_url"))
		{
			Singleton<Config>.Instance.serverConfig.captureSiteURL = json["capture_site_url"].ToString();
		}

		if (json.KeyExists("multi_auto_item_flag"))
		{
			Singleton<Config>.Instance.serverConfig.isMultiAutoActive = (json["multi_auto_item_flag"].ToString() == "0" ? false : true);
		}

		if (json.KeyExists("multi_drop_item_flag"))
		{
			Singleton<Config>.Instance.serverConfig.isMultiDropActive = (json["multi_drop_item_flag"].ToString() == "0" ? false : true);
		}

        if (json.KeyExists("multi_exp_item_flag"))
        {
            Singleton<Config>.Instance.serverConfig.isMultiExpActive = (json["multi_exp_item_flag"].ToString() == "0" ? false : true);
        }

		if (json.KeyExists("quest_auto_item_flag"))
		{
			Singleton<Config>.Instance.serverConfig.isSoloAutoActive = (json["quest_auto_item_flag"].ToString() == "0" ? false : true);
		}

		if (json.KeyExists("quest_drop_item_flag"))
		{
			Singleton<Config>.Instance.serverConfig.isSoloDropActive = (json["quest_drop_item_flag"].ToString() == "0" ? false : true);
		}

        if (json.KeyExists("quest_exp_item_flag"))
        {
            Singleton<Config>.Instance.serverConfig.isSoloExpActive = (json["quest_exp_item_flag"].ToString() == "0" ? false : true);
        }

		if (json.KeyExists("solo_event_open_timing"))
		{
			Singleton<Config>.Instance.serverConfig.soloEventOpenTiming = json["solo_event_open_timing"].ToString();
		}

		if (json.KeyExists("experience_open_timing"))
		{
			Singleton<Config>.Instance.serverConfig.experienceOpenTiming = json["experience_open_timing"].ToString();
		}

		if (json.KeyExists("experience_flag"))
		{
			Singleton<Config>.Instance.serverConfig.isExperienceFlag = (json["experience_flag"].ToString() == "0" ? false : true);
		}

		if (json.KeyExists("unlock_hard_flag"))
		{
            Singleton<Config>.Instance.serverConfig.isUnlockHardFlag = (json["unlock_hard_flag"].ToString() == "0" ? false : true);
		}
		// Parses a comma-separated list into entries numbered from 1, where only the exact piece 1
		// counts as true. For example, 1,0,1 gives 1 true, 2 false, 3 true, and 1,,2 gives 1 true,
		// 2 false, 3 false. After the loop, the last piece is added as its own entry, so an empty
		// string still yields one entry, 1 false.
		if (json.KeyExists("unlock_hard_area_flag"))
		{
            string unlock_hard_area_flag_str = json["unlock_hard_area_flag"].ToString();
            string unlock_hard_area_flag_sepalate = string.Empty;
            int equipment_num = 1;
            var resultFlag = false;

            // Cleared first so a repeated reply replaces the earlier entries instead of extending
            // them.
            Singleton<Config>.Instance.serverConfig.unlockHardAreaFlag.Clear();
            for (int i = 0; i < unlock_hard_area_flag_str.Length; ++i)
            {
                if (unlock_hard_area_flag_str[i] == ',')
                {
                    resultFlag = (unlock_hard_area_flag_sepalate == "1" ? true : false);
                    Singleton<Config>.Instance.serverConfig.unlockHardAreaFlag.Add (equipment_num, resultFlag);
					unlock_hard_area_flag_sepalate = string.Empty;
                    equipment_num++;
                }
                else {
                    unlock_hard_area_flag_sepalate += unlock_hard_area_flag_str[i];
                }
            }
            resultFlag = (unlock_hard_area_flag_sepalate == "1" ? true : false);
            Singleton<Config>.Instance.serverConfig.unlockHardAreaFlag.Add(equipment_num, resultFlag);
		}
		if (json.KeyExists("weapon_extension_flag"))
		{
			Singleton<Config>.Instance.serverConfig.isWeaponExtensionFlag = (json["weapon_extension_flag"].ToString() == "0" ? false : true);
		}
		if (json.KeyExists("artifact_extension_flag"))
		{
			Singleton<Config>.Instance.serverConfig.isArtifactExtensionFlag = (json["artifact_extension_flag"].ToString() == "0" ? false : true);
		}
		if (json.KeyExists("artifact_extension_add_num"))
		{
			Singleton<Config>.Instance.serverConfig.artifactExtensionAddNum = Convert.ToInt32(json["artifact_extension_add_num"].ToString());
		}
		if (json.KeyExists("artifact_extension_use_num"))
		{
			Singleton<Config>.Instance.serverConfig.artifactExtensionUseNum = Convert.ToInt32(json["artifact_extension_use_num"].ToString());
		}
		if (json.KeyExists("artifact_extension_max_num"))
		{
			Singleton<Config>.Instance.serverConfig.artifactExtensionMaxNum = Convert.ToInt32(json["artifact_extension_max_num"].ToString());
		}
		if (json.KeyExists("weapon_extension_add_num"))
		{
			Singleton<Config>.Instance.serverConfig.weaponExtensionAddNum = Convert.ToInt32(json["weapon_extension_add_num"].ToString());
		}
		if (json.KeyExists("weapon_extension_use_num"))
		{
			Singleton<Config>.Instance.serverConfig.weaponExtensionUseNum = Convert.ToInt32(json["weapon_extension_use_num"].ToString());
		}
		if (json.KeyExists("weapon_extension_max_num"))
		{
			Singleton<Config>.Instance.serverConfig.weaponExtensionMaxNum = Convert.ToInt32(json["weapon_extension_max_num"].ToString());
		}

		if (json.KeyExists("weapon_upgrade_alert_rarity"))
		{
			Singleton<Config>.Instance.serverConfig.weaponUpgradeAlertRarity = Convert.ToInt32(json["weapon_upgrade_alert_rarity"].ToString());
		}
		if (json.KeyExists("weapon_sell_alert_rarity"))
		{
			Singleton<Config>.Instance.serverConfig.WeaponSellAlertRarity = Convert.ToInt32(json["weapon_sell_alert_rarity"].ToString());
		}
		if (json.KeyExists("smile_box_flag"))
		{
			Singleton<Config>.Instance.serverConfig.smile_box_flag = Convert.ToInt32(json["smile_box_flag"].ToString());
		}
		if (json.KeyExists("ordeal_open_timing"))
		{
			Singleton<Config>.Instance.serverConfig.towerOpenTiming = json["ordeal_open_timing"].ToString();
		}
		if (json.KeyExists("warning_message"))
		{
			Singleton<Config>.Instance.serverConfig.warningStr = json["warning_message"].ToString();
		}
		if (json.KeyExists("warning_message_solo"))
		{
			Singleton<Config>.Instance.serverConfig.warningStrSolo = json["warning_message_solo"].ToString();
		}
		if (json.KeyExists("guild_open_timing"))
		{
			Singleton<Config>.Instance.serverConfig.guild_open_timing = json["guild_open_timing"].ToString();
		}
		if (json.KeyExists("guild_exchange_name"))
		{
			Singleton<Config>.Instance.serverConfig.guild_exchange_name = json["guild_exchange_name"].ToString();
		}
		if (json.KeyExists("guild_open_timing_chat"))
		{
			Singleton<Config>.Instance.serverConfig.guild_open_timing_chat = json["guild_open_timing_chat"].ToString();
		}
		if (json.KeyExists("revision_max"))
		{
			Singleton<Config>.Instance.serverConfig.revision_max = Convert.ToDouble(json["revision_max"].ToString());
		}
		if (json.KeyExists("dimension_open_flag"))
		{
			Singleton<Config>.Instance.serverConfig.dimension_open_flag = (json["dimension_open_flag"].ToString() == "0" ? false : true);
		}
		if (json.KeyExists("guild_create_open_timing"))
		{
			Singleton<Config>.Instance.serverConfig.guild_create_open_timing = json["guild_create_open_timing"].ToString();
		}
		if (json.KeyExists("dimension_hard_flag"))
		{
			Singleton<Config>.Instance.serverConfig.dimension_hard_flag = (json["dimension_hard_flag"].ToString() == "0" ? false : true);
		}
		if (json.KeyExists("dimension_hard_release_flag"))
		{
			Singleton<Config>.Instance.serverConfig.dimension_hard_release_flag = (json["dimension_hard_release_flag"].ToString() == "0" ? false : true);
		}
		if (json.KeyExists("guild_treasure_item_id"))
		{
			Singleton<Config>.Instance.serverConfig.guild_treasure_item_id = json["guild_treasure_item_id"].ToInt32();
		}
	}
	
	/// <summary>
	/// Applies each present user_data key to its controller; keys absent from the reply leave that
	/// controller as it was, with the one exception below.
	/// </summary>
	public void SetUserData(JsonData json)
	{
		if (json.KeyExists("user_friend_max"))
		{
			userData.FriendMaxNum = json["user_friend_max"].ToInt32();
		}
		// Reset to 10 on every call and replaced only when user_group_max is present, so a reply
		// without that key sets it back to 10.
		userData.GroupMaxNum = 10;
		if (json.KeyExists("user_group_max"))
		{
			userData.GroupMaxNum = json["user_group_max"].ToInt32();
		}

		if (json.KeyExists("user_public_id"))
		{
			userData.SetPublicId(json["user_public_id"].ToString());
		}

		if (json.KeyExists("user_invite_url"))
		{
			userData.SetInviteUrl(json["user_invite_url"].ToString());
		}

		if (json.KeyExists("user")) {
			userData.SetData(json["user"]);
		}
		
		if (json.KeyExists("user_party")) {
			partyData.SetData(json["user_party"]);
		}
		
		if (json.KeyExists("user_unit")) {
			userUnitData.SetData(json["user_unit"]);
		}
		
		if (json.KeyExists("user_accessory")) {
			userAccessoryData.SetData(json["user_accessory"]);
		}
		
		if (json.KeyExists("user_mission")) {
			missionData.SetData(json["user_mission"]);
		}
		
		if (json.KeyExists("user_mission_instance")) {
			missionData.SetMissoinInstance(json["user_mission_instance"]);
		}

		if (json.KeyExists("user_event_mission")) {
			missionData.SetEventMissionData(json["user_event_mission"]);
		}
		
		if (json.KeyExists("user_icon")) {
			userIconData.SetData(json["user_icon"]);
		}
		
		if (json.KeyExists("user_job_craft_gift")) {
			jobcraftData.SetData(json["user_job_craft_gift"]);
		}
		
		if (json.KeyExists("user_job_craft_board")) {
			jobcraftData.SetBoardData(json["user_job_craft_board"]);
		}
		
		if (json.KeyExists("user_rune")) {
			runeData.SetData(json["user_rune"]);
		}
		
		if (json.KeyExists("user_job")) {
			userJob.SetData(json["user_job"]);
		}
		
		if (json.KeyExists("user_job_category")) {
			jobCategoryData.SetData(json["user_job_category"]);
		}
		
		if (json.KeyExists("user_item")) {
			userItemData.SetData(json["user_item"]);
		}
		
		// user_gacha and user_gacha_ticket both go through SetGachaData; when both are present,
		// user_gacha_ticket is applied second.
		if (json.KeyExists("user_gacha")) {
			userGachaData.SetGachaData(json["user_gacha"]);
		}
		
		if (json.KeyExists("user_exp_item")) {
			userExpItemData.SetData(json["user_exp_item"]);
		}

		if (json.KeyExists("user_stamina_recover_item")) {
			userStaminaRecoverItemData.SetData(json["user_stamina_recover_item"]);
		}

		if (json.KeyExists("user_gacha_ticket")) {
			userGachaData.SetGachaData(json["user_gacha_ticket"]);
		}

		if (json.KeyExists("user_effect")) {
			userEffectData.SetData(json["user_effect"]);
		}

		if (json.KeyExists("user_unit_voice")) {
			userUnitVoiceData.SetData(json["user_unit_voice"]);
		}

		if (json.KeyExists("user_raid_twitter")) {
			userRaidTwitterData.SetData(json["user_raid_twitter"]);
		}

		if (json.KeyExists("user_gacha_movie"))
		{
			userMovieData.SetData(json["user_gacha_movie"]);
		}

		// Each fever count needs both the outer key and its remaining member; a node without
		// remaining leaves the count unchanged.
		if (json.KeyExists("user_solo_fever_time") 
		    && json["user_solo_fever_time"].KeyExists("remaining"))
		{
			userSoloFeverTimeNum = json["user_solo_fever_time"]["remaining"].ToInt32();
		}

		if (json.KeyExists("user_multi_fever_time") 
		    && json["user_multi_fever_time"].KeyExists("remaining"))
		{
			userMultiFeverTimeNum = json["user_multi_fever_time"]["remaining"].ToInt32();
		}

		if (json.KeyExists("user_weapon"))
		{
			userWeaponData.SetData(json["user_weapon"]);
		}

		if (json.KeyExists("user_vip"))
		{
			userVipData.SetData(json["user_vip"]);
		}

		if (json.KeyExists("user_event_first_clear"))
		{
			userEventFirstClearData.SetData(json["user_event_first_clear"]);
		}

		// Any nonzero integer gives true.
		if (json.KeyExists("user_guild_ticket_log")) {
			user_guild_ticket_log = json ["user_guild_ticket_log"].ToInt32 () == 0 ? false : true;
		}

		if (json.KeyExists("user_guild_join_request_count")) {
			user_guild_join_request_count = json ["user_guild_join_request_count"].ToInt32 ();
		}

		if (json.KeyExists("user_awakening_item")) {
			userItemData.SetAwakeItemData(json["user_awakening_item"]);
		}
		if (json.KeyExists("user_dimension_reward"))
		{
			userGuildRaidRewardData.SetData(json["user_dimension_reward"]);
		}
		if (json.KeyExists("user_dimension_quest_quarter"))
		{
			userGuildRaidQuestData.SetData(json["user_dimension_quest_quarter"]);
		}
		if (json.KeyExists("user_dimension_quest_season"))
		{
			userGuildRaidQuestData.SetSeasonData(json["user_dimension_quest_season"]);
		}
		if (json.KeyExists("user_dimension_quest_mission"))
		{
			userGuildRaidMissionData.SetData(json["user_dimension_quest_mission"]);
		}
		if (json.KeyExists("user_unit_skin"))
		{
			userSkinData.SetData(json["user_unit_skin"]);
		}
	}
	
	/// <summary>
	/// Reads map, quest, event and raid progress from the same user_data node SetUserData received;
	/// each controller is updated only when its key is present.
	/// </summary>
	public void SetUserQuestData(JsonData json)
	{
		if (json.KeyExists("user_map_root") == true) {
			userMapRootData.SetData(json["user_map_root"]);
		}
		
		if (json.KeyExists("user_zone_mission") == true) {
			userZoneMissionData.SetData(json["user_zone_mission"]);
		}
		
		if (json.KeyExists("user_map_position") == true) {
			userMapPosition.SetData(json["user_map_position"]);
		}
		
		if (json.KeyExists("user_quest")) {
			userQuestData.SetData(json["user_quest"]);
		}

		if (json.KeyExists("user_quest_map")) {
			userQuestMapData.SetData(json["user_quest_map"]);
		}

		if (json.KeyExists("user_multi_quest")) {
			userMultiQuestData.SetData(json["user_multi_quest"]);
		}
		
		if (json.KeyExists("user_multi_quest_mission")) {
			userMultiQuestMissionData.SetData(json["user_multi_quest_mission"]);
		}

		if (json.KeyExists("user_event_quest")) {
			userEventMultiQuestData.SetData(json["user_event_quest"]);
		}

		if (json.KeyExists("user_event_quest_mission")) {
			userEventMultiQuestMissionData.SetData(json["user_event_quest_mission"]);
		}

		if (json.KeyExists("user_raid_event")) {
			userRaidEventData.SetData(json["user_raid_event"]);
		}

		if (json.KeyExists("user_event")) {
			userEventData.SetData(json["user_event"]);
		}

		if (json.KeyExists("user_raid_reward")) {
			userRaidEventRewardData.SetData(json["user_raid_reward"]);
		}

		if (json.KeyExists("user_event_item")) {
			userEventItemData.SetData(json["user_event_item"]);
		}

		if (json.KeyExists("user_event_reward")) {
			userEventRewardData.SetData(json["user_event_reward"]);
		}

		if (json.KeyExists("user_event_adventure")) {
			userEventAdventureData.SetData(json["user_event_adventure"]);
		}

		if (json.KeyExists("user_raid_quest")) {
			userRaidQuestData.SetData(json["user_raid_quest"]);
		}

		if (json.KeyExists("user_experience_zone_mission")) {
			userExperienceZoneMissionData.SetData(json["user_experience_zone_mission"]);
		}

		if (json.KeyExists("user_experience_quest")) {
			userExperienceQuestDataController.SetData(json["user_experience_quest"]);
		}
	}
	
	/// <summary>
	/// user_mission is also handled by SetUserData. A reply carrying it in both places has it
	/// applied twice, the user_data copy first, because SetData calls SetUserData earlier.
	/// </summary>
	public void SetMypageData(JsonData json)
	{
		if (json.KeyExists("user_mission")) {
			missionData.SetData(json["user_mission"]);
		}

		if (json.KeyExists("report_category")) {
			Singleton<ChatDataBase>.Instance.SetReportType(json["report_category"]);
		}

		if (json.KeyExists("start_event_adventure_ids")) {
			userEventAdventureData.SetListData(json["start_event_adventure_ids"]);
		}

		if (json.KeyExists("event_hint")) {
			userHintData.SetData(json["event_hint"]);
		}

		if (json.KeyExists("multi_hint")) {
			userHintData.SetMultiData(json["multi_hint"]);
		}

		if (json.KeyExists("hard_hint")) {
			userHintData.SetHardHintData(json["hard_hint"]);
		}

		if (json.KeyExists("start_gacha_movie_ids"))
		{
			userMovieData.SetListData(json["start_gacha_movie_ids"]);
		}

		if (json.KeyExists("event_quest_hint")) {
			userHintData.SetQuestHintData(json["event_quest_hint"]);
		}

		if (json.KeyExists("guild_release_hint")) {
			userHintData.SetGuildReleaseData(json["guild_release_hint"]);
		}

		if (json.KeyExists("guild_top_hint")) {
			userHintData.SetGuildTopData(json["guild_top_hint"]);
		}

		// Only the exact string 0 gives false.
		if (json.KeyExists("guild_join_request_flag")) {
			isGuildJoinRequest = json["guild_join_request_flag"].ToString() == "0" ? false : true;
		}
	}
	
	/// <summary>
	/// Hands the whole bonus node to the login-bonus controller without checking any key.
	/// </summary>
	public void SetBonusData(JsonData json)
	{
		loginBonusData.SetLoginBonusDatas(json);
	}
	
	/// <summary>
	/// Sets the frame rate and the folder later used by GetPersistentDataPath and the delete
	/// methods. Windows, Android and the web player use Unity's persistentDataPath. Other platforms
	/// read the OS version from SystemInfo.operatingSystem after stripping the iPhone OS or iOS
	/// prefix. If the second character is a dot, the first digit is the major version; otherwise
	/// the first two characters are.
	/// </summary>
	private void RelationPassProcess()
	{
		if (Application.platform == RuntimePlatform.WindowsEditor || 
			Application.platform == RuntimePlatform.WindowsPlayer ||
			Application.platform == RuntimePlatform.Android || 
			Application.platform == RuntimePlatform.WindowsWebPlayer) {
			Application.targetFrameRate = targetFrameRate_Etc;
			persistentDataPath = Application.persistentDataPath;
		}
		else {
			Application.targetFrameRate = targetFrameRate_IOS;
			
			float os_versin = -1f;
			
			string os = SystemInfo.operatingSystem.Replace("iPhone OS ", string.Empty);
			os = os.Replace("iOS ", string.Empty);
			
			// For example, iOS 7.1 becomes 7.1, whose second character is a dot, so 7 is parsed; 7
			// is below 8, so the folder is derived from dataPath. iOS 12.4 becomes 12.4, so the
			// else branch parses 12 and uses persistentDataPath. A version string shorter than two
			// characters makes Substring throw.
			if (os.Substring(1,1) == ".") {
				float.TryParse(os.Substring(0,1), out os_versin);
				
				// Below 8, the path is built from dataPath: its last five characters are cut, then
				// everything from the last slash on, and /Documents/tmp is appended. If TryParse
				// fails, os_versin becomes 0 and this branch is taken too.
				if (os_versin < 8) {
					persistentDataPath = Application.dataPath.Substring(0, Application.dataPath.Length - 5);
					persistentDataPath = persistentDataPath.Substring(0, persistentDataPath.LastIndexOf('/'));
					persistentDataPath += "/Documents/tmp";
				}
				else {
					persistentDataPath = Application.persistentDataPath;
				}
			}
			else {
				// A two-digit major version always gets Unity's persistentDataPath.
				float.TryParse(os.Substring(0,2), out os_versin);
				persistentDataPath = Application.persistentDataPath;
			}
		}
	}

	/// <summary>
	/// Converts to UTC first, so a Local-kind time such as DateTime.Now is shifted by the machine's
	/// offset before the epoch is subtracted. The cast drops fractional seconds, rounding toward
	/// zero for times before the epoch.
	/// </summary>
	public long GetUnixTime(DateTime targetTime)
	{
		// UTCに変換
		targetTime = targetTime.ToUniversalTime();
		
		// UNIXエポックからの経過秒数を返す
		return (long)(targetTime - UNIX_EPOCH).TotalSeconds;
	}
	
	/// <summary>
	/// The three composite getters pass straight through to ComboComposite and return what it
	/// gives.
	/// </summary>
	public string GetCompositeIV()
	{
		return ComboComposite.ComboComposite.GetIV();
	}
	
	public string GetCompositeKey()
	{
		return ComboComposite.ComboComposite.GetKey();
	}
	
	public string GetCompositeMasterIV()
	{
		return ComboComposite.ComboComposite.GetMasterIV();
	}
	
	public string GetRetryHash()
	{
		return retryHash;
	}

	public string GetLoginId()
	{
		return loginId;
	}
	
	/// <summary>
	/// Null until Init has run RelationPassProcess.
	/// </summary>
	public string GetPersistentDataPath()
	{
		return persistentDataPath;
	}
	
	public string GetServerProgramPath()
	{
		return serverProgramPath;
	}

	// Every API address, the fixed ones included, is sent to the server named by GAME_SERVER_URL (this machine by default).
	public static string ToLocalServer(string url)
	{
		Uri uri;
		// GAME_SERVER_URL is read on every call, so a change while running takes effect at the
		// next call; when it is unset, a fixed local default is used.
		string local = Environment.GetEnvironmentVariable("GAME_SERVER_URL") ?? "http://127.0.0.1:8080/";
		// Only absolute URLs with an http or https scheme are rewritten. The local base loses any
		// trailing slash and gets the original path and query appended, dropping the original
		// host, port and fragment. For example, a URL whose path and query are /assets/a.dat?v=2
		// becomes the local base followed by /assets/a.dat?v=2. Relative strings and other schemes
		// come back unchanged, and null comes back as null.
		return Uri.TryCreate(url, UriKind.Absolute, out uri) && uri.Scheme.StartsWith("http") ? local.TrimEnd('/') + uri.PathAndQuery : url;
	}
	
	public string GetServerAssetPath()
	{
		return serverAssetPath;
	}
	
	/// <summary>
	/// Returns the same api_url value as GetServerProgramPath.
	/// </summary>
	public string GetDevelopmentServerPath()
	{
		return serverProgramPath;
	}

	public string GetMasterPath()
	{
		return master_url;
	}

	public string GetSoundAssetPath()
	{
		return sound_url;
	}

	public string GetMovieAssetPath()
	{
		return movie_url;
	}

	public DateTime GetStartDateTime()
	{
		return startDateTime;
	}
	
	public float GetStartTime()
	{
		return startTime;
	}
	
	public long GetServerTimeStamp()
	{
		return serverTimeStamp;
	}
	
	/// <summary>
	/// Gives the real seconds since the last ts was applied. Before any ts, startTime is 0, so this
	/// is the time since the app started.
	/// </summary>
	public float GetElapsedTime()
	{
		return Time.realtimeSinceStartup - startTime;
	}
	
	/// <summary>
	/// For example, if ts 1000 arrives when realtimeSinceStartup is 50.0, then at 125.7 the elapsed
	/// time is 75.7, which the cast truncates to 75, giving 1075. Before any ts arrives,
	/// serverTimeStamp is 0 and the result is just seconds since launch.
	/// </summary>
	public long GetCurrentUnixTime()
	{
		return serverTimeStamp + (long)GetElapsedTime();
	}

	public DateTime GetCurrentDateTime()
	{
		return DateTimeConvert.FromUnixTime (GetCurrentUnixTime ());
	}

	/// <summary>
	/// Recursively removes the Json folder, and every file in it, under the path chosen in
	/// RelationPassProcess, if that folder exists.
	/// </summary>
	public void DeleteLocalJsonData()
	{
		if (Directory.Exists(persistentDataPath + "/Json")) {
			Directory.Delete(persistentDataPath + "/Json", true);
		}
	}

	/// <summary>
	/// Removes the TrialRomJson folder in the same recursive way.
	/// </summary>
	public void DeleteLocalTrialRomJsonData()
	{
		if (Directory.Exists(persistentDataPath + "/TrialRomJson")) {
			Directory.Delete(persistentDataPath + "/TrialRomJson", true);
		}
	}

	/// <summary>
	/// An instance field set at construction, so it is ready before any call to GetUnixTime even
	/// though it is declared after that method.
	/// </summary>
	readonly DateTime UNIX_EPOCH = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

	/// <summary>
	/// Unity calls this on quit. It drops three PlayerPrefs keys so those settings last for only
	/// one run.
	/// </summary>
	void OnApplicationQuit()
	{
		if (PlayerPrefs.HasKey("UnitPriorityJobFlags")){
			PlayerPrefs.DeleteKey("UnitPriorityJobFlags");
		}
		if (PlayerPrefs.HasKey("AccessoryJobSort")){
			PlayerPrefs.DeleteKey("AccessoryJobSort");
		}
		if (PlayerPrefs.HasKey("isAlreadyResolutionHalf")){
			PlayerPrefs.DeleteKey("isAlreadyResolutionHalf");
		}
	}

	/// <summary>
	/// PlayerPrefs key under which SetRoomName saves and GetRoomName reads the room name.
	/// </summary>
	private const string rankingRoomNameKey = "rrnk";

	/// <summary>
	/// Reads PhotonNetwork.room, so it must run while in a room. The name comes from
	/// LobbyString.GetRoomName applied to the room's custom properties, and it persists across
	/// launches in PlayerPrefs.
	/// </summary>
	public void SetRoomName()
	{
		LobbyString lobbyString = new LobbyString();
		PlayerPrefs.SetString (rankingRoomNameKey, lobbyString.GetRoomName (PhotonNetwork.room.customProperties));
	}

	/// <summary>
	/// Returns an empty string when no name has been saved.
	/// </summary>
	public string GetRoomName()
	{
		if (PlayerPrefs.HasKey (rankingRoomNameKey)) {
			return PlayerPrefs.GetString (rankingRoomNameKey);
		} else {
			return string.Empty;
		}
	}
}
