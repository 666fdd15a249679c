// Tests of multiplayer: room creation and joining, room lists and search options, the party list of a room, rankings and the battle tower.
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

public class MultiTests : GameTest
{
	static readonly LobbyString Str = new LobbyString();
	static readonly Dictionary<string, Room> Server = (Dictionary<string, Room>)typeof(PhotonNetwork).GetField("rooms", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);

	// The game root as the start program builds it, with user 7 "Aki" (multi rank 5) whose party leads with unit 11 (unit 101, a job-1 Swordman).
	public MultiTests()
	{
		Application.logMessageReceived += (m, st, t) => { if (t == LogType.Exception || t == LogType.Error) System.IO.File.AppendAllText("/tmp/mymultilog.txt", t + " " + m + "\n" + st + "\n"); };
		GameObject root = new GameObject("GameManager") { tag = "GameController" };
		GameObject data = new GameObject("Data");
		data.transform.SetParent(root.transform);
		foreach (PropertyInfo p in typeof(GameDataManager).GetProperties(BindingFlags.Public | BindingFlags.Instance))
			if (p.PropertyType.IsSubclassOf(typeof(MonoBehaviour)) && p.PropertyType != typeof(UserDataController)) data.AddComponent(p.PropertyType);
		GameObject ui = new GameObject("UIController");
		ui.transform.SetParent(root.transform);
		foreach (Type t in new[] { typeof(FadeController), typeof(PopupController), typeof(LoadingController) })
			ui.AddComponent(t);
		GameUIManager uiManager = root.AddComponent<GameUIManager>();
		uiManager.TapControllerPre = Resources.Load<GameObject>("TapController");
		uiManager.SceneFade = Resources.Load<GameObject>("SceneFade");
		root.AddComponent<AssetIconLoader>();
		new GameObject("Atom").AddComponent<Atom>();
		GameManager gm = root.AddComponent<GameManager>();
		StepUntil(() => gm.IsStarted, 10);
		CriSoundManager.Instance.SoundContainer = new GameObject("Sounds");
		CriSoundManager.Instance.SoundPrefab = Resources.Load<CriAtomSource>("Sound").gameObject;
		foreach (var kv in new Dictionary<string, object> { { "id", 7L }, { "userName", "Aki" }, { "iconId", 3 }, { "currentPartyId", 1L } })
			typeof(UserDataController).GetField(kv.Key, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(UserDataController.Instance, kv.Value);
		((UniRx.ReactiveProperty<int>)typeof(UserDataController).GetField("multiRank", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(UserDataController.Instance)).Value = 5;
		LobbyManager.Instance.enabled = false;  // the multi lobby scene, its start-up loading done
		CacheManager.UnitMasterData = new Dictionary<string, UnitDataModel> { { "101", new UnitDataModel { id = 101, name = "Ann", job_id = 1, rarity = 3 } }, { "102", new UnitDataModel { id = 102, name = "Bea", job_id = 2, rarity = 3 } } };
		GameDataManager.Instance.SetData(JsonMapper.ToObject(("{'returnCode':'0','data':{'user_data':{'user_party':[{'id':'1','name':'P','leader_index':1,'unit01_id':'11','unit02_id':'12','unit03_id':'0','unit04_id':'0'}],"
			+ "'user_unit':[" + Unit(11, 101) + "," + Unit(12, 102) + "]}}}").Replace('\'', '"')));
	}

	public override void Dispose()
	{
		if (PhotonNetwork.inRoom) PhotonNetwork.LeaveRoom();
		PhotonNetwork.Disconnect();
		Server.Clear();
		PhotonNetwork.isMessageQueueRunning = true;
		base.Dispose();
		CacheManager.MultiQuestMasterData.Clear();
		CacheManager.EventMultiQuestMasterData.Clear();
		CacheManager.RaidQuestMasterData.Clear();
		CacheManager.EventMasterData.Clear();
	}

	static string Unit(long id, int unitId)
	{
		string s = "{'id':'" + id + "','unit_id':'" + unitId + "','level':'10','break_limit':'0','exp':'0','created_time':'2020-01-01 00:00:00','updated_time':'2020-01-01 00:00:00',"
			+ "'accessory01_id':'0','accessory02_id':'0','weapon_main_id':'0','weapon_sub_id':'0','awakening':'0','exp_light_lv':'0','skin_id':'0'";
		for (int i = 1; i <= 7; i++) s += ",'select_command0" + i + "':'0','command0" + i + "':'0'";
		return s + "}";
	}

	static void Set(object o, string name, object value) => Field(o.GetType(), name).SetValue(o, value);
	static object Get(object o, string name) => Field(o.GetType(), name).GetValue(o);
	static FieldInfo Field(Type t, string name) { for (; t != null; t = t.BaseType) { var f = t.GetField(name, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance); if (f != null) return f; } return null; }

	[Fact]
	public void CreatingARoomPublishesTheQuestSettingsAndGoesToTheBattleLobby()
	{
		LobbyQuestDetailController detail = new GameObject("QuestDetail").AddComponent<LobbyQuestDetailController>();
		foreach (var kv in new Dictionary<string, object> { { "IsInit", true }, { "QuestId", 30 }, { "DifficultyID", 2 }, { "lobbyStr", Str }, { "select_unit_id", 12L } })
			Set(detail, kv.Key, kv.Value);
		object setting = Get(detail, "roomSetting");
		foreach (var kv in new Dictionary<string, object> { { "roomName", "Aki's room" }, { "passward", "1234" }, { "limitRank", 3 }, { "limitRankSwitch", true } })
			Set(setting, kv.Key, kv.Value);

		PhotonSingleton<PhotonManager>.Instance.Connect();
		StepUntil(() => PhotonNetwork.inRoom, 10);

		Hashtable room = PhotonNetwork.room.customProperties;
		Assert.Equal(30, Str.GetRoomQuestID(room));
		Assert.Equal(2, Str.GetRoomDifficultID(room));
		Assert.Equal("1234", Str.GetRoomPassward(room));
		Assert.Equal("Aki's room", Str.GetRoomName(room));
		Assert.Equal(3, Str.GetRoomLimitRank(room));
		Assert.True(Str.GetRoomLimitRankSwitch(room));
		Assert.Equal(102, Str.GetRoomLeaderUnit(room));
		Assert.Equal(2, Str.GetRoomJob(room));
		Assert.Equal(RoomStatus.Lobby, Str.GetRoomStatus(room));
		Assert.Equal(GameDataManager.QuestType.MULTIQUEST, Str.GetRoomQuestType(room));
		Assert.Equal("7", Str.GetRoomUserIds(room));
		Assert.Equal(4, PhotonNetwork.room.maxPlayers);
		Assert.StartsWith("7", PhotonNetwork.room.name);
		Host.Step(2);
		Assert.Equal(SCENE_NAME.MultiLoby, GameDataManager.Instance.lobby_prev_scene_name);
		Assert.True(detail == null);
	}

	// A popup prefab as the lobby holds it: title, text, and OK/cancel buttons.
	static GameObject Popup()
	{
		var pop = new GameObject("Popup", typeof(RectTransform)).AddComponent<PopupObjects>();
		Func<string, Type, Component> part = (n, t) => { var g = new GameObject(n, typeof(RectTransform)); g.transform.SetParent(pop.transform); return g.AddComponent(t); };
		pop.titleText = (Text)part("Title", typeof(Text));
		pop.detailText = (Text)part("Detail", typeof(Text));
		pop.positiveBtn = (Button)part("Ok", typeof(Button));
		new GameObject("Text", typeof(RectTransform), typeof(Text)).transform.SetParent(pop.positiveBtn.transform);
		pop.negativeBtn = (Button)part("Cancel", typeof(Button));
		pop.closeAnim = (OnEventWaitAnimator)part("Anim", typeof(OnEventWaitAnimator));
		return pop.gameObject;
	}

	// A room that another player made and that the lobby lists: the quest settings as the game's own room table, and its members.
	static Room Listed(string name, int quest, int members = 1, string pass = "", bool limit = false, int limitRank = 1, GameDataManager.QuestType type = GameDataManager.QuestType.MULTIQUEST, GameDataManager.EventType ev = GameDataManager.EventType.None)
	{
		var room = (Room)Activator.CreateInstance(typeof(Room), BindingFlags.NonPublic | BindingFlags.Instance, null, new object[] { name, new RoomOptions { maxPlayers = 4 } }, null);
		foreach (var kv in MultiPropertyManager.Instance.SetRoomHash(pass, quest, 1, limitRank, limit, 101, 1, "1", name, "Ben", type, ev, 0, "9", "1", 0, 0)) room.customProperties[kv.Key] = kv.Value;
		for (int i = 0; i < members; i++) Players(room).Add(Player(100 + i, 900 + i, 101));
		Server[name] = room;
		return room;
	}

	static List<PhotonPlayer> Players(RoomInfo room) => (List<PhotonPlayer>)typeof(RoomInfo).GetField("players", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(room);

	static PhotonPlayer Player(int actor, long user, int leader)
	{
		var p = (PhotonPlayer)Activator.CreateInstance(typeof(PhotonPlayer), BindingFlags.NonPublic | BindingFlags.Instance, null, new object[] { false, actor, "P" + actor }, null);
		p.customProperties[Str.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.ID)] = user;
		p.customProperties[Str.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.LEADER_UNIT)] = leader;
		return p;
	}

	static LobbySearchRoomController RoomList()
	{
		LobbyObject.Instance.Popup01Mid = LobbyObject.Instance.Popup02Mid = Popup();
		var list = new GameObject("RoomList").AddComponent<LobbySearchRoomController>();
		list.gameObject.AddComponent<SearchRoomFunction>();
		Set(list, "lobbyStr", Str);
		Set(list, "IsInit", true);
		list.select_unit_id = 11;
		return list;
	}

	[Theory]
	[InlineData(false, "同じ条件で再検索")]   // a listed room: the player is offered a new search with the same conditions
	[InlineData(true, "解散されている")]      // a room found by its password: the player is told it was disbanded
	public void JoiningARoomThatWasDisbandedShowsTheFailurePopup(bool byPassword, string told)
	{
		LobbySearchRoomController list = RoomList();
		list.isPassward = byPassword;
		RoomInfo seen = Listed("Gone", 30);
		Server.Remove("Gone");
		list.ConnectPhoton("Gone", seen, "", false, false);
		StepUntil(() => UnityEngine.Object.FindObjectsOfType<PopupObjects>().Length > 1, 20);

		PopupObjects shown = UnityEngine.Object.FindObjectsOfType<PopupObjects>().First(p => p.detailText.text != "");
		Assert.Contains(told, shown.detailText.text);
		Assert.False(PhotonNetwork.inRoom);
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
		CacheManager.MultiQuestMasterData["1"] = new Dictionary<string, MultiQuestDataModel> { { "30", new MultiQuestDataModel { id = 30, mrcate_id = 1, required_lv = 1 } } };
		Listed("Open", 30, members, pass, limit, limitRank);
		Room battling = Listed("Battling", 30);
		battling.customProperties[Str.GetRoomPropaty(LobbyString.ROOM_PROPATY.STATUS)] = RoomStatus.Battle;

		var rooms = (List<RoomInfo>)typeof(LobbySearchRoomController).GetMethod("GetDefaultRoomList", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(RoomList(), new object[] { false });
		Assert.Equal(listed ? new[] { "Open" } : new string[0], rooms.Select(r => r.name));
	}

	[Theory]
	[InlineData(GameDataManager.QuestType.MULTIQUEST, GameDataManager.EventType.None, 50, 0, 2, true)]      // free rooms join the search while an intrusion event is picked
	[InlineData(GameDataManager.QuestType.MULTIQUEST, GameDataManager.EventType.None, 51, 0, 2, false)]     // ...but not for an ordinary event
	[InlineData(GameDataManager.QuestType.MULTIQUEST, GameDataManager.EventType.None, 50, 0, 3, false)]     // ...nor at another level
	[InlineData(GameDataManager.QuestType.EVENTMULTIQUEST, GameDataManager.EventType.Normal, 51, 0, 2, true)]
	[InlineData(GameDataManager.QuestType.EVENTMULTIQUEST, GameDataManager.EventType.Raid, 0, 60, 2, true)] // raids are picked by their raid event
	[InlineData(GameDataManager.QuestType.EVENTMULTIQUEST, GameDataManager.EventType.Raid, 60, 0, 2, false)]
	[InlineData(GameDataManager.QuestType.EVENTMULTIQUEST, GameDataManager.EventType.GuildRaid, 51, 60, 2, false)]
	public void SearchOptionsPickRoomsByEventAndLevel(GameDataManager.QuestType type, GameDataManager.EventType ev, int pickedEvent, int pickedRaid, int pickedLevel, bool found)
	{
		CacheManager.EventMasterData["50"] = new EventDataModel { id = 50, event_type = (int)GameDataManager.EventType.Intrusion };
		CacheManager.EventMasterData["51"] = new EventDataModel { id = 51, event_type = (int)GameDataManager.EventType.Normal };
		CacheManager.MultiQuestMasterData["1"] = new Dictionary<string, MultiQuestDataModel> { { "30", new MultiQuestDataModel { id = 30, mrcate_id = 1, level = 2 } } };
		CacheManager.EventMultiQuestMasterData["30"] = new Dictionary<string, EventMultiQuestDataModel> { { "1", new EventMultiQuestDataModel { id = 30, event_id = 51, level = 2 } } };
		CacheManager.RaidQuestMasterData["30"] = new Dictionary<string, RaidQuestDataModel> { { "1", new RaidQuestDataModel { id = 30, event_id = 60, level = 2 } } };
		var search = new GameObject("Search").AddComponent<SearchRoomFunction>();
		if (pickedEvent != 0) search.EventIDRefineList.Add(pickedEvent);
		if (pickedRaid != 0) search.RaidIDRefineList.Add(pickedRaid);
		search.LevelIDRefineList.Add(pickedLevel);

		Assert.Equal(found, search.CheckSearchRoomOption2(Listed("R", 30, type: type, ev: ev)));
	}

	// The player is in a room of their own as actor `local`, with the listed other players; `master` leads the room.
	static void InRoom(string party, string present, int master)
	{
		PhotonNetwork.ConnectUsingSettings("1");
		StepUntil(() => PhotonNetwork.insideLobby, 5);
		Hashtable props = MultiPropertyManager.Instance.SetRoomHash("", 30, 1, 1, false, 101, 1, "1", "Mine", "Aki", GameDataManager.QuestType.MULTIQUEST, GameDataManager.EventType.None, 0, "7", "3", 0, 0);
		props[Str.GetRoomPropaty(LobbyString.ROOM_PROPATY.PARTY_INFOMATION)] = party;
		PhotonNetwork.CreateRoom("Mine", new RoomOptions { maxPlayers = 4, customRoomProperties = props }, null);
		StepUntil(() => PhotonNetwork.inRoom, 5);
		int[] actors = present.Split(',').Select(int.Parse).ToArray();
		typeof(PhotonPlayer).GetProperty("ID").SetValue(PhotonNetwork.player, actors[0]);
		typeof(RoomInfo).GetField("masterClientId", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(PhotonNetwork.room, actors[0]);
		foreach (var kv in Player(actors[0], 900 + actors[0], 100 + 2 - actors[0] % 2).customProperties) PhotonNetwork.player.customProperties[kv.Key] = kv.Value;
		foreach (int a in actors.Skip(1)) Players(PhotonNetwork.room).Add(Player(a, 900 + a, 100 + 2 - a % 2));
		if (master != actors[0]) PhotonNetwork.SetMasterClient(PhotonPlayer.Find(master));
	}

	[Theory]
	[InlineData("1,2,3", "1,3", 1, "1,3")]      // a member left: the others keep their order
	[InlineData("1,2", "1,2,4", 1, "1,2,4")]    // a newcomer goes to the end
	[InlineData("1,2,3", "1,2,3", 3, "3,2,1")]  // a new leader goes first and the old leader takes the new leader's place
	[InlineData("1,2,3", "2,3", 2, "2,3")]      // the leader left and the next one took over
	public void RoomPartyListFollowsWhoIsInTheRoom(string party, string present, int master, string expected)
	{
		InRoom(party, present, master);
		MultiPropertyManager.Instance.StartUpdateCroutine();
		Host.Step(2);

		Hashtable room = PhotonNetwork.room.customProperties;
		Assert.Equal(expected, Str.GetRoomPartyInfomation(room));
		Assert.Equal(string.Join(",", expected.Split(',').Select(a => 900 + int.Parse(a))), Str.GetRoomUserIds(room));
		Assert.Equal(string.Join(",", expected.Split(',').Select(a => 2 - int.Parse(a) % 2)), Str.GetRoomJobs(room));
	}

	// Fills the inspector references a prefab holds (Unity objects) with child objects, their own references too.
	static T Wire<T>(T c, int depth = 0) where T : Component
	{
		for (Type ty = c.GetType(); ty != typeof(MonoBehaviour) && ty != null; ty = ty.BaseType)
			foreach (FieldInfo f in ty.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
			{
				Type t = f.FieldType;
				if (!f.IsPublic && !f.IsDefined(typeof(SerializeField)) || f.GetValue(c) as UnityEngine.Object != null || t != typeof(GameObject) && (!typeof(Component).IsAssignableFrom(t) || t.IsAbstract)) continue;
				var g = new GameObject(f.Name, typeof(RectTransform));
				g.transform.SetParent(c.transform);
				if (t == typeof(GameObject)) { f.SetValue(c, g); continue; }
				Component part = g.GetComponent(t) ?? g.AddComponent(t);
				if (typeof(Selectable).IsAssignableFrom(t)) g.AddComponent<Animator>();
				f.SetValue(c, depth < 1 && t.Assembly == typeof(GameManager).Assembly ? Wire(part, depth + 1) : part);
			}
		return c;
	}

	// The event ranking board of event 5 with the server's first page of fastest rooms; the player's room is ranked `mine`.
	RankingListController Board(TestServer server, List<string> asked, int mine)
	{
		GameDataManager.Instance.SetServerPath(JsonMapper.ToObject("{\"api_url\":\"" + server.Url + "\"}"));
		CacheManager.EventMasterData["5"] = new EventDataModel { id = 5, event_type = (int)GameDataManager.EventType.Normal };
		server.On("api/ranking/event/multi/sort", body => { lock (asked) asked.Add(Uri.UnescapeDataString(body)); return ("{'returnCode':'0','data':{'eventMultiQuest':{'event_name':'Dragon','level':'Hard'},"
			+ "'empty_text':{'title_text':'Fastest rooms','update_text':'Daily'},'user_ranking':{'ranking':" + mine + "},'user_best_all':{'room_name':'B','clear_time':70},'user_ranking_flag':1,"
			+ "'ranking_sort':[{'room_name':'A','clear_time':61.25,'member01_user_id':7,'member01_user_name':'Aki','member02_user_id':3,'member02_user_name':'','member03_user_id':0,'member03_user_name':''},{'room_name':'B','clear_time':70},{'room_name':'C','clear_time':83.5}],"
			+ "'ranking_max':400}}").Replace('\'', '"'); });
		var board = Wire(new GameObject("Ranking", typeof(RectTransform)).AddComponent<RankingListController>());
		board.MultiController.scroll.transform.SetParent(board.MultiController.scrollRect.transform);
		board.Init(new RankingListController.Data(5, 1, 2));
		StepUntil(() => board.MultiController.UpdateText.text == "Daily", 100);
		return board;
	}

	[Fact]
	public void EventRankingListsTheFastestRoomsAndMarksThePlayersRoom()
	{
		using var server = new TestServer();
		var asked = new List<string>();
		RankingListController board = Board(server, asked, 2);

		Assert.Contains("eid=5", asked[0]);
		Assert.Contains("offset=0", asked[0]);
		var rows = board.MultiController.scroll.DataList;
		Assert.Equal(new[] { "A 1 01:01.25", "B 2 01:10.00", "C 3 01:23.50" }, rows.Select(r => r.name + " " + r.rank + " " + r.clearTime.ToString("mm:ss.ff")));
		Assert.Equal(new[] { false, true, false }, rows.Select(r => r.isMyRanking));
		Assert.Equal(new[] { UserType.User, UserType.Npc, UserType.None }, rows[0].roomUsers.Take(3).Select(u => u.userType));
		Assert.Equal("Fastest rooms", board.TitleText.text);
		Assert.True(board.MyBorderButton.interactable);
		Assert.True(board.MultiController.gameObject.activeSelf);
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
		RankingListController board = Board(server, asked, mine);
		var first = board.MultiController.scroll.DataList;
		board.MyBorderButton.onClick.Invoke();
		StepUntil(() => board.MultiController.scroll.DataList != first, 100);

		Assert.Contains(offset, asked[1]);
		Assert.Equal(shown, ((Text)Get(board, "ShowRangeTextMulti")).text);
	}
}
