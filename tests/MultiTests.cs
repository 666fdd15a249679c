// Tests of multiplayer: creating and joining rooms, room lists (the union's too) and search options, a room's party list, the battle lobby's guild raid and rejoin rules, rankings, the home raid button, the battle tower and the training quest.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using LitJson;
using RankingDatabase;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Hashtable = ExitGames.Client.Photon.Hashtable;

/// <summary>
/// xUnit builds a new instance for each test, so the constructor's set-up runs before every test,
/// and Dispose then clears the static CacheManager tables that tests fill, so one test's rows
/// cannot reach the next.
/// </summary>
public class MultiTests : GameTest
{
	/// <summary>
	/// One LobbyString serves both sides: Player writes property keys through it, and the asserts
	/// read room and player properties back through its getters.
	/// </summary>
	static readonly LobbyString Str = new LobbyString();
	// The rooms on the Photon server, where other players' rooms are put (the stand-in holds one local client).
	static readonly Dictionary<string, Room> Server = (Dictionary<string, Room>)typeof(PhotonNetwork).GetField("rooms", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
	/// <summary>
	/// Private and public instance members, used for every reflective field read, write and
	/// constructor call here; it has no Static flag, so Server names its own flags.
	/// </summary>
	const BindingFlags Any = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance;

	// The game root as the start program builds it, in the multi lobby; user 7 "Aki" (multi rank 5) has a party led by unit 11 (unit 101, job 1) with unit 12 (unit 102, job 2).
	public MultiTests()
	{
		// Waits, with a bound of 10, until the game manager reports started, before the user
		// singleton is written below.
		GameManager gm = Program.BuildScene();
		StepUntil(() => gm.IsStarted, 10);
		// Private user fields are set by reflection; id 7 is the value the room-creation test
		// expects back as the room's user ids "7" and as the start of the room name, and
		// currentPartyId 1 matches the party id '1' loaded below.
		foreach (var kv in new Dictionary<string, object> { { "id", 7L }, { "userName", "Aki" }, { "iconId", 3 }, { "currentPartyId", 1L } })
			typeof(UserDataController).GetField(kv.Key, Any).SetValue(UserDataController.Instance, kv.Value);
		((UniRx.ReactiveProperty<int>)typeof(UserDataController).GetField("multiRank", Any).GetValue(UserDataController.Instance)).Value = 5;
		LobbyManager.Instance.enabled = false;  // the multi lobby scene, its start-up loading done
		// Unit 102 has job 2, which the room-creation test reads back as the room's leader unit
		// 102 and job 2 once unit 12 leads.
		CacheManager.UnitMasterData = new Dictionary<string, UnitDataModel> { { "101", new UnitDataModel { id = 101, job_id = 1, rarity = 3 } }, { "102", new UnitDataModel { id = 102, job_id = 2, rarity = 3 } } };
		// The party's unit01 and unit02 ids match the two user_unit rows that Unit builds, and
		// unit03 and unit04 are '0'.
		GameDataManager.Instance.SetData(J("{'returnCode':'0','data':{'user_data':{'user_party':[{'id':'1','name':'P','leader_index':1,'unit01_id':'11','unit02_id':'12','unit03_id':'0','unit04_id':'0'}],"
			+ "'user_unit':[" + Unit(11, 101) + "," + Unit(12, 102) + "]}}}"));
	}

	/// <summary>
	/// Calls the base first, then clears the caches the tests write; the training and tutorial
	/// tables lose only the "1" key that TrainingQuestRunsOnTheTrainingZonesTimeLimit adds, so any
	/// other rows stay.
	/// </summary>
	public override void Dispose()
	{
		base.Dispose();
		CacheManager.MultiQuestMasterData.Clear();
		CacheManager.EventMultiQuestMasterData.Clear();
		CacheManager.RaidQuestMasterData.Clear();
		CacheManager.EventMasterData.Clear();
		CacheManager.DimensionQuestMasterData.Clear();
		CacheManager.TrainingZoneMasterData.Remove("1");
		CacheManager.TutorialZoneMasterData.Remove("1");
	}

	/// <summary>
	/// Lets JSON be written with single quotes by swapping each for a double quote, so no text
	/// passed through J may hold an apostrophe; "Aki's room" is set by reflection instead.
	/// </summary>
	static JsonData J(string json) => JsonMapper.ToObject(json.Replace('\'', '"'));

	/// <summary>
	/// Builds one user_unit JSON object with every number given as a string.
	/// </summary>
	static string Unit(long id, int unitId)
	{
		string s = "{'id':'" + id + "','unit_id':'" + unitId + "','level':'10','break_limit':'0','exp':'0','created_time':'2020-01-01 00:00:00','updated_time':'2020-01-01 00:00:00',"
			+ "'accessory01_id':'0','accessory02_id':'0','weapon_main_id':'0','weapon_sub_id':'0','awakening':'0','exp_light_lv':'0','skin_id':'0'";
		// Adds seven command pairs, for example i = 1 gives
		// ",'select_command01':'0','command01':'0'"; the "0" prefix only yields two digits while i
		// stays below 10.
		for (int i = 1; i <= 7; i++) s += ",'select_command0" + i + "':'0','command0" + i + "':'0'";
		// Closes the object that the string was built without.
		return s + "}";
	}

	/// <summary>
	/// Each room is led by unit 101 with job 1 by the host "Ben", with the other positional values
	/// held fixed, so rooms differ only in name, quest, difficulty, password, rank limit, quest
	/// type and event; by default a room has no password and no active rank limit.
	/// </summary>
	static Hashtable RoomHash(string name, int quest, int difficulty = 1, string pass = "", bool limit = false, int limitRank = 1,
		GameDataManager.QuestType type = GameDataManager.QuestType.MULTIQUEST, GameDataManager.EventType ev = GameDataManager.EventType.None)
		=> MultiPropertyManager.Instance.SetRoomHash(pass, quest, difficulty, limitRank, limit, 101, 1, "1", name, "Ben", type, ev, 0, "9", "1", 0, 0);

	// A room that another player made and the lobby lists: the game's own room table, and its members.
	static Room Listed(string name, Hashtable props, int members = 1)
	{
		// Room's constructor is not public, hence Activator with Any; four seats means a room with
		// four members is full, as one room-list case uses.
		var room = (Room)Activator.CreateInstance(typeof(Room), Any, null, new object[] { name, new RoomOptions { maxPlayers = 4, customRoomProperties = props } }, null);
		// Members are actors 100, 101 and so on, users 900, 901 and so on, each leading unit 101.
		for (int i = 0; i < members; i++) Players(room).Add(Player(100 + i, 900 + i, 101));
		// Replaces any room of the same name in the server table and returns the room so callers
		// can still change it, for example its open flag or status.
		return Server[name] = room;
	}

	/// <summary>
	/// Reads the private member list of a room; adding to it is how the tests raise a room's member
	/// count.
	/// </summary>
	static List<PhotonPlayer> Players(RoomInfo room) => (List<PhotonPlayer>)typeof(RoomInfo).GetField("players", Any).GetValue(room);

	static PhotonPlayer Player(int actor, long user, int leader)
	{
		// The non-public constructor takes the local flag (false), the actor number and the name
		// "P" plus the actor number.
		var p = (PhotonPlayer)Activator.CreateInstance(typeof(PhotonPlayer), Any, null, new object[] { false, actor, "P" + actor }, null);
		// Only the user id and the leader unit are set, which are the two player properties the
		// room list and party tests read.
		p.customProperties[Str.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.ID)] = user;
		p.customProperties[Str.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.LEADER_UNIT)] = leader;
		return p;
	}

	static void EnterRoom(string name, Hashtable props)
	{
		// Connects, waits up to 5 for the lobby, creates the room with props, then waits for
		// inRoom, so the caller starts inside a room whose custom properties are props.
		PhotonNetwork.ConnectUsingSettings("1");
		StepUntil(() => PhotonNetwork.insideLobby, 5);
		PhotonNetwork.CreateRoom(name, new RoomOptions { maxPlayers = 4, customRoomProperties = props }, null);
		StepUntil(() => PhotonNetwork.inRoom, 5);
	}

	// A popup prefab as the lobbies hold it: title, text, and OK/cancel buttons.
	static GameObject Popup()
	{
		// Each part is a child with a RectTransform under the popup, made by the part helper.
		var pop = new GameObject("Popup", typeof(RectTransform)).AddComponent<PopupObjects>();
		Func<string, Type, Component> part = (n, t) => { var g = new GameObject(n, typeof(RectTransform)); g.transform.SetParent(pop.transform); return g.AddComponent(t); };
		pop.titleText = (Text)part("Title", typeof(Text));
		pop.detailText = (Text)part("Detail", typeof(Text));
		pop.positiveBtn = (Button)part("Ok", typeof(Button));
		// The OK button gets a child Text object as a label; the Cancel button has none.
		new GameObject("Text", typeof(RectTransform), typeof(Text)).transform.SetParent(pop.positiveBtn.transform);
		pop.negativeBtn = (Button)part("Cancel", typeof(Button));
		pop.closeAnim = (OnEventWaitAnimator)part("Anim", typeof(OnEventWaitAnimator));
		return pop.gameObject;
	}

	/// <summary>
	/// Returns the first non-empty detail text of any popup in the scene, or null when none has
	/// text yet, which is the condition the failure tests wait on.
	/// </summary>
	static string Shown() => UnityEngine.Object.FindObjectsOfType<PopupObjects>().Select(p => p.detailText.text).FirstOrDefault(t => t != "");

	// Fills the inspector references a prefab holds (Unity objects) with child objects, and those of the game's own parts too.
	static T Wire<T>(T c, int depth = 0) where T : Component
	{
		// Walks from the concrete type up to MonoBehaviour, leaving it out, with DeclaredOnly, so
		// each declared field is looked at once.
		for (Type ty = c.GetType(); ty != typeof(MonoBehaviour) && ty != null; ty = ty.BaseType)
			foreach (FieldInfo f in ty.GetFields(Any | BindingFlags.DeclaredOnly))
			{
				Type t = f.FieldType;
				// Skips private fields without SerializeField, fields already holding a live Unity
				// object (the cast makes a destroyed object count as empty), and types that are
				// neither GameObject nor a concrete Component; since && binds tighter than ||, a
				// public int field is skipped for its type alone.
				if (!f.IsPublic && !f.IsDefined(typeof(SerializeField)) || f.GetValue(c) as UnityEngine.Object != null || t != typeof(GameObject) && (!typeof(Component).IsAssignableFrom(t) || t.IsAbstract)) continue;
				var g = new GameObject(f.Name, typeof(RectTransform));
				g.transform.SetParent(c.transform);
				if (t == typeof(GameObject)) { f.SetValue(c, g); continue; }
				// GetComponent comes first because the child already has a RectTransform, so a
				// RectTransform field gets that one instead of a second transform being added.
				Component part = g.GetComponent(t) ?? g.AddComponent(t);
				// Buttons and other Selectables also get an Animator.
				if (typeof(Selectable).IsAssignableFrom(t)) g.AddComponent<Animator>();
				// Recurses once for the game's own component types: at depth 0,
				// RankingListController's MultiController gets its scroll and scrollRect wired,
				// while their own fields at depth 1 are left as they come.
				f.SetValue(c, depth < 1 && t.Assembly == typeof(GameManager).Assembly ? Wire(part, depth + 1) : part);
			}
		return c;
	}

	/// <summary>
	/// The private fields are filled by the Set and Get helpers; the room settings get a name,
	/// password "1234" and an active rank limit of 3.
	/// </summary>
	[Fact]
	public void CreatingARoomPublishesTheQuestSettingsAndGoesToTheBattleLobby()
	{
		// The quest detail of free quest 30 (difficulty 2) after the player set up the room and picked unit 12 to lead it.
		LobbyQuestDetailController detail = new GameObject("QuestDetail").AddComponent<LobbyQuestDetailController>();
		foreach (var kv in new Dictionary<string, object> { { "IsInit", true }, { "QuestId", 30 }, { "DifficultyID", 2 }, { "lobbyStr", Str }, { "select_unit_id", 12L } })
			Set(detail, kv.Key, kv.Value);
		object setting = Get(detail, "roomSetting");
		foreach (var kv in new Dictionary<string, object> { { "roomName", "Aki's room" }, { "passward", "1234" }, { "limitRank", 3 }, { "limitRankSwitch", true } })
			Set(setting, kv.Key, kv.Value);

		// Connecting drives the whole creation flow; the test only waits, with a bound of 10, for
		// the player to be inside the room.
		PhotonSingleton<PhotonManager>.Instance.Connect();
		StepUntil(() => PhotonNetwork.inRoom, 10);

		Hashtable room = PhotonNetwork.room.customProperties;
		// Each expected value lines up with the getter in the same position, so the room carries
		// quest 30, difficulty 2, the password, name, rank limit 3 and its switch, lobby status,
		// free-quest type and the player's user id.
		Assert.Equal(new object[] { 30, 2, "1234", "Aki's room", 3, true, RoomStatus.Lobby, GameDataManager.QuestType.MULTIQUEST, "7" }, new object[] { Str.GetRoomQuestID(room), Str.GetRoomDifficultID(room),
			Str.GetRoomPassward(room), Str.GetRoomName(room), Str.GetRoomLimitRank(room), Str.GetRoomLimitRankSwitch(room), Str.GetRoomStatus(room), Str.GetRoomQuestType(room), Str.GetRoomUserIds(room) });
		// 102 is unit 12's unit id in the constructor's master data, and job 2 is that unit's job.
		Assert.Equal(102, Str.GetRoomLeaderUnit(room));
		Assert.Equal(2, Str.GetRoomJob(room));
		Assert.Equal(12, Str.GetPlayerUnitUniqueID(PhotonNetwork.player.customProperties));
		Assert.Equal(11, Str.GetPlayerNPCUnitUniqueID(PhotonNetwork.player.customProperties, BattleLobby.PartyType.NPC_A));  // the party's leader goes along as an NPC
		Assert.Equal(4, PhotonNetwork.room.maxPlayers);
		Assert.StartsWith("7", PhotonNetwork.room.name);
		// After two steps the previous-scene name must be the multi lobby, and the detail
		// controller must be destroyed; Unity's == treats a destroyed object as null.
		Host.Step(2);
		Assert.Equal(SCENE_NAME.MultiLoby, GameDataManager.Instance.lobby_prev_scene_name);
		Assert.True(detail == null);
	}

	[Theory]
	[InlineData(false, "同じ条件で再検索")]   // picked from the list: a new search with the same conditions is offered
	[InlineData(true, "解散されている")]      // found by its password: the player is told it was disbanded
	public void JoiningARoomThatWasDisbandedShowsTheFailurePopup(bool byPassword, string told)
	{
		// Both popup slots hold the same object, so Shown finds the message whichever slot the
		// controller uses.
		LobbyObject.Instance.Popup01Mid = LobbyObject.Instance.Popup02Mid = Popup();
		var list = new GameObject("RoomList").AddComponent<LobbySearchRoomController>();
		list.gameObject.AddComponent<SearchRoomFunction>();
		Set(list, "lobbyStr", Str);
		Set(list, "IsInit", true);
		list.select_unit_id = 11;
		list.isPassward = byPassword;
		// The list keeps the RoomInfo it showed, but removing the room from the server table makes
		// the join fail as it would for a disbanded room.
		RoomInfo seen = Listed("Gone", RoomHash("Gone", 30));
		Server.Remove("Gone");

		// With a bound of 20, the test waits for a popup to carry text.
		list.ConnectPhoton("Gone", seen, "", false, false);
		StepUntil(() => Shown() != null, 20);

		Assert.Contains(told, Shown());
		Assert.False(PhotonNetwork.inRoom);
		// A failed join must leave the player neither in a room nor connected.
		Assert.False(PhotonNetwork.connected);
	}

	[Theory]
	[InlineData(1, "", false, 9, true)]       // an open room of a free quest
	[InlineData(4, "", false, 1, false)]      // full
	[InlineData(1, "1234", false, 1, false)]  // locked by a password
	[InlineData(1, "", true, 6, false)]       // asks for multi rank 6, the player has 5
	[InlineData(1, "", true, 5, true)]        // asks for the player's own rank
	[InlineData(1, "", false, 6, true)]       // a rank limit that is switched off
	public void RoomListShowsOnlyRoomsThePlayerCanJoin(int members, string pass, bool limit, int limitRank, bool listed)
	{
		// Quest 30 asks only for rank 1, so its own requirement never hides the room and only the
		// room's settings decide each case.
		CacheManager.MultiQuestMasterData["1"] = new Dictionary<string, MultiQuestDataModel> { { "30", new MultiQuestDataModel { id = 30, mrcate_id = 1, required_lv = 1 } } };
		Listed("Open", RoomHash("Open", 30, pass: pass, limit: limit, limitRank: limitRank), members);
		// A second room in battle status is listed on every run and is never expected, so the
		// expected list holds "Open" or nothing.
		Listed("Battling", RoomHash("Battling", 30)).customProperties[Str.GetRoomPropaty(LobbyString.ROOM_PROPATY.STATUS)] = RoomStatus.Battle;
		var list = new GameObject("RoomList").AddComponent<LobbySearchRoomController>();
		Set(list, "lobbyStr", Str);

		// The private list builder is called directly with false, and the room names it returns
		// are compared.
		var rooms = (List<RoomInfo>)typeof(LobbySearchRoomController).GetMethod("GetDefaultRoomList", Any).Invoke(list, new object[] { false });
		Assert.Equal(listed ? new[] { "Open" } : new string[0], rooms.Select(r => r.name));
	}

	[Theory]
	[InlineData(1, true)]   // free quest 30 asks for multi rank 1, the player has 5
	[InlineData(6, false)]  // ...asks for multi rank 6
	public void UnionRoomListChecksTheRankTheRoomsQuestAsksFor(int requiredRank, bool listed)
	{
		// Only the quest's required rank changes between cases, against the player's rank 5.
		CacheManager.MultiQuestMasterData["1"] = new Dictionary<string, MultiQuestDataModel> { { "30", new MultiQuestDataModel { id = 30, mrcate_id = 1, required_lv = requiredRank } } };
		Listed("Open", RoomHash("Open", 30));
		var list = new GameObject("RoomList").AddComponent<Guild.GuildSearchRoomController>();

		var rooms = (List<RoomInfo>)typeof(Guild.GuildSearchRoomController).GetMethod("GetRoomList", Any).Invoke(list, null);
		Assert.Equal(listed ? new[] { "Open" } : new string[0], rooms.Select(r => r.name));
	}

	[Theory]
	[InlineData(GameDataManager.QuestType.MULTIQUEST, GameDataManager.EventType.None, 50, 0, 2, true)]      // free rooms come with a picked intrusion event
	[InlineData(GameDataManager.QuestType.MULTIQUEST, GameDataManager.EventType.None, 51, 0, 2, false)]     // ...not with an ordinary one
	[InlineData(GameDataManager.QuestType.MULTIQUEST, GameDataManager.EventType.None, 50, 0, 3, false)]     // ...nor at another level
	[InlineData(GameDataManager.QuestType.EVENTMULTIQUEST, GameDataManager.EventType.Normal, 51, 0, 2, true)]
	[InlineData(GameDataManager.QuestType.EVENTMULTIQUEST, GameDataManager.EventType.Raid, 0, 60, 2, true)] // raids are picked by their raid event
	[InlineData(GameDataManager.QuestType.EVENTMULTIQUEST, GameDataManager.EventType.Raid, 60, 0, 2, false)]
	[InlineData(GameDataManager.QuestType.EVENTMULTIQUEST, GameDataManager.EventType.GuildRaid, 51, 60, 2, false)]
	public void SearchOptionsPickRoomsByEventAndLevel(GameDataManager.QuestType type, GameDataManager.EventType ev, int pickedEvent, int pickedRaid, int pickedLevel, bool found)
	{
		// Event 50 is an intrusion event and 51 a normal one; quest 30 sits at level 2 in the
		// free, event and raid tables, its event rows pointing at events 51 and 60.
		CacheManager.EventMasterData["50"] = new EventDataModel { id = 50, event_type = (int)GameDataManager.EventType.Intrusion };
		CacheManager.EventMasterData["51"] = new EventDataModel { id = 51, event_type = (int)GameDataManager.EventType.Normal };
		CacheManager.MultiQuestMasterData["1"] = new Dictionary<string, MultiQuestDataModel> { { "30", new MultiQuestDataModel { id = 30, mrcate_id = 1, level = 2 } } };
		CacheManager.EventMultiQuestMasterData["30"] = new Dictionary<string, EventMultiQuestDataModel> { { "1", new EventMultiQuestDataModel { id = 30, event_id = 51, level = 2 } } };
		CacheManager.RaidQuestMasterData["30"] = new Dictionary<string, RaidQuestDataModel> { { "1", new RaidQuestDataModel { id = 30, event_id = 60, level = 2 } } };
		var search = new GameObject("Search").AddComponent<SearchRoomFunction>();
		// A zero pick adds no filter, while a level is added in every case; for example, level 3
		// against quest level 2 gives false.
		if (pickedEvent != 0) search.EventIDRefineList.Add(pickedEvent);
		if (pickedRaid != 0) search.RaidIDRefineList.Add(pickedRaid);
		search.LevelIDRefineList.Add(pickedLevel);

		Assert.Equal(found, search.CheckSearchRoomOption2(Listed("R", RoomHash("R", 30, type: type, ev: ev))));
	}

	[Theory]
	[InlineData(1, true)]   // a room of the running regular event 51
	[InlineData(6, false)]  // ...whose quest asks for multi rank 6, the player has 5
	public void HomeRoomListShowsRoomsOfARegularEvent(int requiredRank, bool listed)
	{
		// Makes event 51 a running collect event of type 1, so the home list has an event to match
		// rooms against.
		GameDataManager.Instance.eventData.SetCollectEventData(J("[{'id':1,'event_id':51,'priority':1,'name':'Festival','file':'','event_type':1,'schedule_type':1,'schedule_value01':0,"
			+ "'schedule_value02':2000000000,'schedule_value03':0,'schedule_value04':0,'schedule_value05':0,'url':''}]"));
		// The event quest is keyed by event id "51", and only its required rank changes between
		// cases, against the player's rank 5.
		CacheManager.EventMultiQuestMasterData["51"] = new Dictionary<string, EventMultiQuestDataModel> { { "1", new EventMultiQuestDataModel { id = 1, event_id = 51, required_lv = requiredRank } } };
		Listed("Fest", RoomHash("Fest", 51, type: GameDataManager.QuestType.EVENTMULTIQUEST, ev: GameDataManager.EventType.Normal));
		var list = new GameObject("RoomList").AddComponent<MypageSearchRoomController>();
		Set(list, "lobbyStr", Str);

		// Asks for rooms of event 51 as a normal event.
		var rooms = (List<RoomInfo>)typeof(MypageSearchRoomController).GetMethod("GetRoomList", Any).Invoke(list, new object[] { 51, GameDataManager.EventType.Normal });
		Assert.Equal(listed ? new[] { "Fest" } : new string[0], rooms.Select(r => r.name));
	}

	[Fact]
	public void RetryingASearchWithTheSameConditionsFindsARaidRoomWithARankRange()
	{
		// Raid 30 (difficulty 1) runs now and asks for multi rank 1 to 10; the player has 5.
		CacheManager.RaidQuestMasterData["30"] = new Dictionary<string, RaidQuestDataModel> { { "1", new RaidQuestDataModel { id = 30, event_id = 30, required_minrank = 1, required_maxrank = 10 } } };
		// Loads raid event 30 with its raid instance, so the raid room counts as one of a running
		// raid.
		GameDataManager.Instance.eventData.SetRaidEventData(J("[{'id':30,'name':'R','file':'','boss_hp':100,'kill_bonus':0,'time_limit':300,'position':0,'schedule_type':1,'schedule_value01':0,"
			+ "'schedule_value02':2000000000,'schedule_value03':0,'url':'','raid_instance':{'status':0,'warning':2,'start_ts':0,'end_ts':90000}}]"));
		Listed("Raid", RoomHash("Raid", 30, type: GameDataManager.QuestType.EVENTMULTIQUEST, ev: GameDataManager.EventType.Raid));
		var list = new GameObject("RoomList").AddComponent<LobbySearchRoomController>();
		Set(list, "lobbyStr", Str);

		// Searches again for difficulty 1 event rooms with no password; the player's rank 5 lies
		// in the quest's range of 1 to 10, so the raid room is found.
		var rooms = (List<RoomInfo>)typeof(LobbySearchRoomController).GetMethod("GetTermsSameRoomList", Any).Invoke(list, new object[] { 1, GameDataManager.QuestType.EVENTMULTIQUEST, "" });
		Assert.Equal(new[] { "Raid" }, rooms.Select(r => r.name));
	}

	[Theory]
	[InlineData("1,2,3", "1,3", 1, "1,3")]      // a member left: the others keep their order
	[InlineData("1,2", "1,2,4", 1, "1,2,4")]    // a newcomer goes to the end
	[InlineData("1,2,3", "1,2,3", 2, "2,1,3")]  // a new leader goes first and the old leader takes the new leader's place
	[InlineData("1,2,3", "2,3", 2, "2,3")]      // the leader left and the next one took over
	public void RoomPartyListFollowsWhoIsInTheRoom(string party, string present, int master, string expected)
	{
		// The player is the first of the present actors; actor n is user 900+n leading unit 101 (job 1) if n is odd, else 102 (job 2).
		Hashtable props = RoomHash("Mine", 30);
		// The party order the room had before the members changed.
		props[Str.GetRoomPropaty(LobbyString.ROOM_PROPATY.PARTY_INFOMATION)] = party;
		EnterRoom("Mine", props);
		int[] actors = present.Split(',').Select(int.Parse).ToArray();
		// Makes the local player the first present actor and the room's master client, so the
		// other actors join as plain members.
		typeof(PhotonPlayer).GetProperty("ID").SetValue(PhotonNetwork.player, actors[0]);
		typeof(RoomInfo).GetField("masterClientId", Any).SetValue(PhotonNetwork.room, actors[0]);
		// Copies the user id and leader unit from a built player onto the local player; 102 - a %
		// 2 gives unit 101 for an odd actor and 102 for an even one.
		foreach (var kv in Player(actors[0], 900 + actors[0], 102 - actors[0] % 2).customProperties) PhotonNetwork.player.customProperties[kv.Key] = kv.Value;
		foreach (int a in actors.Skip(1)) Players(PhotonNetwork.room).Add(Player(a, 900 + a, 102 - a % 2));
		// In the leader-change cases, master 2 is set so the update sees a new leader.
		if (master != actors[0]) PhotonNetwork.SetMasterClient(PhotonPlayer.Find(master));

		// Starts the room-property update and lets it run for two steps before the room's lists
		// are read.
		MultiPropertyManager.Instance.StartUpdateCroutine();
		Host.Step(2);

		Hashtable room = PhotonNetwork.room.customProperties;
		Assert.Equal(expected, Str.GetRoomPartyInfomation(room));
		// User ids follow the expected party order, for example "2,1,3" gives "902,901,903".
		Assert.Equal(string.Join(",", expected.Split(',').Select(a => 900 + int.Parse(a))), Str.GetRoomUserIds(room));
		// Jobs follow the same order, 2 - a % 2, so actor 1 gives job 1 and actor 2 gives job 2.
		Assert.Equal(string.Join(",", expected.Split(',').Select(a => 2 - int.Parse(a) % 2)), Str.GetRoomJobs(room));
	}

	[Fact]
	public void GuildRaidLobbyLetsOnlyMembersWhoUnlockedTheFloorJoinTheRaid()
	{
		// Quest 40 is floor 1 of dimension 3, the quest the raid room uses below.
		CacheManager.DimensionQuestMasterData["3"] = new Dictionary<string, DimensionQuestDataModel> { { "40", new DimensionQuestDataModel { id = 40, dimension_id = 3, floor = 1 } } };
		LobbyManager.Instance.InitPlayer(11, GameDataManager.EventType.GuildRaid);
		EnterRoom("Raid", RoomHash("Raid", 40, 3, type: GameDataManager.QuestType.EVENTMULTIQUEST, ev: GameDataManager.EventType.GuildRaid));
		// The battle lobby manager is added after the room is entered, so it starts inside the
		// room.
		new GameObject("BattleLobbyPhotonManager").AddComponent<BattleLobby.BattleLobbyPhotonManager>();
		Func<bool> joins = () => Str.GetPlayerGuildRaidJoin(PhotonNetwork.player.customProperties);
		Hashtable floor = new Hashtable { { Str.GetRoomPropaty(LobbyString.ROOM_PROPATY.QUEST_ID), 40 } };
		// Before any check the player is marked as joining.
		Assert.True(joins());

		PhotonNetwork.room.SetCustomProperties(floor);
		StepUntil(() => !joins(), 5);  // not in a union: cannot join its raid

		// The player's union now lists quest 40 as released in dimension 3, and the raid quest
		// data holds an entry for it.
		GameDataManager.Instance.userGuildData.SetData(J("{'id':50,'name':'U','icon_id':1,'introduction':'','master_user':7,'master_user_name':'Aki','user_num':1,'user_max':30,"
			+ "'policy':0,'active_time':0,'approve':0,'guild_base_id':1,'created_time':'','dimension_quest_release':{'3':[40]}}"));
		GameDataManager.Instance.userGuildRaidQuestData.SetData(J("{'3':{'40':1}}"));
		PhotonNetwork.room.SetCustomProperties(floor);
		StepUntil(joins, 5);  // the union released the floor this quarter
	}

	[Theory]
	[InlineData(4, true, "満員")]          // the room filled up meanwhile
	[InlineData(1, false, "見つける")]     // it was closed
	[InlineData(0, true, "見つける")]      // it is gone
	public void BattleLobbyTellsWhyItCouldNotGetBackIntoItsRoom(int members, bool open, string told)
	{
		// The battle lobby's middle popup receives the message that Shown reads.
		BattleLobby.BattleLobbyObject.Instance.PopupMid01 = Popup();
		new GameObject("BattleLobbyPhotonManager").AddComponent<BattleLobby.BattleLobbyPhotonManager>();
		// With members above zero the room exists with that many members and the given open flag;
		// with zero there is no room at all.
		if (members > 0) Listed("Mine", RoomHash("Mine", 30), members).open = open;
		PhotonNetwork.ConnectUsingSettings("1");
		StepUntil(() => PhotonNetwork.insideLobby, 5);

		PhotonNetwork.JoinRoom("Mine");  // as the lobby does on reconnecting
		StepUntil(() => Shown() != null, 5);

		Assert.Contains(told, Shown());
		Assert.False(PhotonNetwork.inRoom);
	}

	// The event ranking board of event 5, which the server fills with the fastest rooms; the player's room is ranked `mine`.
	RankingListController Board(TestServer server, List<string> asked, int mine)
	{
		// Points the game's API at the test server, so the ranking request reaches the handler
		// below.
		GameDataManager.Instance.SetServerPath(J("{'api_url':'" + server.Url + "'}"));
		CacheManager.EventMasterData["5"] = new EventDataModel { id = 5, event_type = (int)GameDataManager.EventType.Normal };
		// Records each unescaped request body, under a lock since the handler may run off the
		// test's thread, and answers with three rows ranked by position; the first row names user
		// 7, lists user 3 without a name and user 0.
		server.On("api/ranking/event/multi/sort", body => { lock (asked) asked.Add(Uri.UnescapeDataString(body)); return ("{'returnCode':'0','data':{'eventMultiQuest':{'event_name':'Dragon','level':'Hard'},"
			+ "'empty_text':{'title_text':'Fastest rooms','update_text':'Daily'},'user_ranking':{'ranking':" + mine + "},'user_best_all':{'room_name':'B','clear_time':70},'user_ranking_flag':1,"
			+ "'ranking_sort':[{'room_name':'A','clear_time':61.25,'member01_user_id':7,'member01_user_name':'Aki','member02_user_id':3,'member02_user_name':'','member03_user_id':0,'member03_user_name':''},"
			+ "{'room_name':'B','clear_time':70},{'room_name':'C','clear_time':83.5}],'ranking_max':400}}").Replace('\'', '"'); });
		// Wire leaves scroll and scrollRect as siblings, so the scroll is moved under the scroll
		// rect.
		var board = Wire(new GameObject("Ranking", typeof(RectTransform)).AddComponent<RankingListController>());
		board.MultiController.scroll.transform.SetParent(board.MultiController.scrollRect.transform);
		board.Init(new RankingListController.Data(5, 1, 2));
		// Waiting, with a bound of 100, until the update text reads "Daily" from the response
		// shows that the response has been applied.
		StepUntil(() => board.MultiController.UpdateText.text == "Daily", 100);
		return board;
	}

	[Fact]
	public void EventRankingListsTheFastestRoomsAndMarksThePlayersRoom()
	{
		using var server = new TestServer();
		var asked = new List<string>();
		RankingListController board = Board(server, asked, 2);

		// The first request asks for event 5 from offset 0.
		Assert.Contains("eid=5", asked[0]);
		Assert.Contains("offset=0", asked[0]);
		var rows = board.MultiController.scroll.DataList;
		// Ranks follow row order, and clear times such as 61.25 seconds show as 01:01.25.
		Assert.Equal(new[] { "A 1 01:01.25", "B 2 01:10.00", "C 3 01:23.50" }, rows.Select(r => r.name + " " + r.rank + " " + r.clearTime.ToString("mm:ss.ff")));
		// Row B is marked because the server put the player at rank 2.
		Assert.Equal(new[] { false, true, false }, rows.Select(r => r.isMyRanking));
		// User 7 with a name reads as a user, user 3 without a name as an NPC, and user 0 as no
		// one.
		Assert.Equal(new[] { UserType.User, UserType.Npc, UserType.None }, rows[0].roomUsers.Take(3).Select(u => u.userType));
		Assert.Equal("Fastest rooms", board.TitleText.text);
		Assert.True(board.MyBorderButton.interactable);
		Assert.False(board.SoloController.gameObject.activeSelf);
	}

	[Theory]
	[InlineData(257, "offset=200", "201位-300位")]
	[InlineData(300, "offset=200", "201位-300位")]  // the last rank of a page stays on that page
	[InlineData(100, "offset=0", "1位-100位")]
	[InlineData(7, "offset=0", "1位-100位")]
	public void MyRankButtonOpensThePageHoldingThePlayersRank(int mine, string offset, string shown)
	{
		using var server = new TestServer();
		var asked = new List<string>();
		// The first list is kept so the wait can tell when the click has replaced it with a new
		// list object.
		RankingListController board = Board(server, asked, mine);
		var first = board.MultiController.scroll.DataList;
		board.MyBorderButton.onClick.Invoke();
		StepUntil(() => board.MultiController.scroll.DataList != first, 100);

		// The offsets and labels follow pages of 100: rank 257 or 300 gives offset 200 and
		// "201位-300位", while rank 7 or 100 gives offset 0.
		Assert.Contains(offset, asked[1]);
		Assert.Equal(shown, ((Text)Get(board, "ShowRangeTextMulti")).text);
	}

	[Fact]
	public void RankingThatFailsToDownloadClosesItsLoadingWindow()
	{
		using var server = new TestServer();
		GameDataManager.Instance.SetServerPath(J("{'api_url':'" + server.Url + "'}"));
		CacheManager.EventMasterData["5"] = new EventDataModel { id = 5, event_type = (int)GameDataManager.EventType.Normal };
		// Return code "1" makes the download fail.
		server.On("api/ranking/event/multi/sort", body => "{\"returnCode\":\"1\",\"data\":{}}");
		var board = Wire(new GameObject("Ranking", typeof(RectTransform)).AddComponent<RankingListController>());
		board.MultiController.scroll.transform.SetParent(board.MultiController.scrollRect.transform);

		board.Init(new RankingListController.Data(5, 1, 2));
		// Waits for the request to reach the server before checking the loading window.
		Wait(() => server.Requests.Count > 0);

		// The loading window must be closed, so the reference reads as null and the back button
		// works again.
		Wait(() => (UnityEngine.Object)Get(Singleton<GameUIManager>.Instance.ctrlLoading, "LoadingWindow") == null);
		Assert.True(Singleton<BackButtonManager>.Instance.GetEneble());
	}

	[Fact]
	public void RankRangeDrumRollOffersThePartialLastPage()
	{
		// 450 ranked rooms, 100 a page.
		var roll = Wire(new GameObject("DramRoll", typeof(RectTransform)).AddComponent<RankingShowRangeDramRoll>());
		// Fill sets up the drum roll's scroller, and the Pre button gets a click limiter and a
		// label.
		Fill(roll.gameObject.AddComponent<ScrollDramRollController>());
		var button = (GameObject)Get(roll, "ButtonPre");
		button.AddComponent<LimitingDistanceClick>();
		new GameObject("Text", typeof(RectTransform), typeof(Text)).transform.SetParent(button.transform);

		// 450 ranks at 100 a page give four full pages and a fifth, partial one, labelled up to
		// 500.
		roll.Init((text, index) => { }, 450, 100);

		var pages = roll.GetComponent<ScrollDramRollController>().ContentsList;
		Assert.Equal(5, pages.Count);
		Assert.Equal("401位-500位", pages[4].GetComponentInChildren<Text>().text);
	}

	[Fact]
	public void TrainingQuestRunsOnTheTrainingZonesTimeLimit()
	{
		// The training and tutorial tables differ in background and time limit, so the quest's
		// values show which table was read: training's 4 and 300, not tutorial's 2 and 90.
		CacheManager.TrainingZoneMasterData["1"] = new Dictionary<string, TrainingZoneDataModel> { { "0", new TrainingZoneDataModel { bg_id = 4, timelimit = 300 } } };
		CacheManager.TutorialZoneMasterData["1"] = new Dictionary<string, TutorialZoneDataModel> { { "0", new TutorialZoneDataModel { bg_id = 2, timelimit = 90 } } };

		UserDataController.Instance.SetTrainingQuestData();

		GameDataManager.QuestData quest = GameDataManager.Instance.GetQuestData();
		Assert.Equal(new[] { 4, 300 }, new[] { quest.bgId, quest.timeLimit });
	}

	[Fact]
	public void HomeRaidButtonShowsAnEmptyGaugeBeforeTheBossAppears()
	{
		// Raid 30 runs now; its instance has no boss parts yet.
		GameDataManager.Instance.eventData.SetRaidEventData(J("[{'id':30,'name':'R','file':'','boss_hp':100,'kill_bonus':0,'time_limit':300,'position':0,'schedule_type':1,'schedule_value01':0,"
			+ "'schedule_value02':2000000000,'schedule_value03':0,'url':'','raid_instance':{'status':0,'warning':2,'start_ts':0,'end_ts':90000}}]"));
		// The home page object is created before the button is wired.
		new GameObject("Mypage").AddComponent<MypageObject>();
		var button = Wire(new GameObject("RaidButton", typeof(RectTransform), typeof(Button)).AddComponent<RaidButtonController>());

		button.Init(30);

		// With no boss parts, the text must read "0" and the HP slider must stand at 0.
		Assert.Equal("0", ((Text)Get(button, "GCText")).text);
		Assert.Equal(0f, ((Slider)Get(button, "raidHpSlider")).value);
	}

	[Fact]
	public void TowerListsItsFloorsTopFirstAndOpensAtTheHighestFloorThePlayerCanEnter()
	{
		// tower_data lists the floors out of order, as 101, 103, 102, 105, 104.
		GameDataManager.Instance.eventData.SetCollectEventData(J("[{'id':1,'event_id':8,'priority':1,'name':'Sky Tower','file':'','event_type':1,'schedule_type':0,'schedule_value01':0,"
			+ "'schedule_value02':0,'schedule_value03':0,'schedule_value04':0,'schedule_value05':0,'url':'','tower_data':[101,103,102,105,104]}]"));
		// Each floor unlocks after the one below it, and floor 101 needs nothing.
		CacheManager.EventMultiQuestMasterData["8"] = Enumerable.Range(101, 5).ToDictionary(id => id.ToString(), id => new EventMultiQuestDataModel { id = id, event_id = 8, unlock_quest_id = id == 101 ? 0 : id - 1 });
		GameDataManager.Instance.userEventMultiQuestData.SetData(J("{'101':1,'102':0}"));  // floor 1 cleared, floor 2 tried
		// The header text and UI camera are given so the tower can set its name and turn the
		// camera off.
		GameSceneManager.Instance.SetSceneNameText(new GameObject("Header").AddComponent<Text>());
		LobbyObject.Instance.UICamera = new GameObject("UICamera").AddComponent<Camera>();
		var tower = Wire(new GameObject("Tower", typeof(RectTransform)).AddComponent<BattleTower.BattleTowerManager>());
		// The floor list is moved under the scroll, and its item template is 124 high.
		tower.limited.transform.SetParent(tower.scroll_ctrl.transform);
		var floorItem = tower.limited.GetComponent<BattleTower.TowerInfiniteScroll>().itemBase = new GameObject("Floor", typeof(RectTransform)).GetComponent<RectTransform>();
		floorItem.sizeDelta = new Vector2(0, 124);

		tower.Set(8);
		Host.Step(2);

		// The floors come out top first, whatever order tower_data used.
		Assert.Equal(new[] { 105, 104, 103, 102, 101 }, tower.limited.DataList.Select(q => q.id));
		// Floor 102 is fourth in that list, so it is scrolled to 3 * 124 - 320 = 52.
		Assert.Equal(3 * 124 - 320f, tower.limited.GetComponent<RectTransform>().anchoredPosition.y);  // floor 2 (index 3) is the highest open one
		Assert.Equal("Sky Tower", GameSceneManager.Instance.GetHeaderName());
		Assert.True(tower.MainObj.activeSelf);
		Assert.False(LobbyObject.Instance.UICamera.enabled);
	}
}
