// Tests of the battle lobby: the host starting the battle, chat between the room's players, the hearts of the joined players and the lobby actor's movement input.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using BattleLobby;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Hashtable = ExitGames.Client.Photon.Hashtable;

/// <summary>
/// Every test builds a fresh game root. Quest master data is static, so Dispose clears it for the
/// next test.
/// </summary>
public class LobbyTests : GameTest
{
	static readonly LobbyString Str = new LobbyString();
	/// <summary>
	/// Covers instance members only, public or not. Static fields need their own flags.
	/// </summary>
	const BindingFlags Any = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance;
	BattleLobbyManager manager;

	// The game root as the start program builds it; user 7 "Aki" sits in the battle lobby's manager (its start-up loading done).
	public LobbyTests()
	{
		GameManager gm = Program.BuildScene();
		StepUntil(() => gm.IsStarted, 10);
		typeof(UserDataController).GetField("id", Any).SetValue(UserDataController.Instance, 7L);
		manager = new GameObject("BattleLobbyManager").AddComponent<BattleLobbyManager>();
		// Unity calls neither Start nor Update on a disabled component, so the tests call the
		// manager's methods themselves and set what its start-up would have set.
		manager.enabled = false;
	}

	public override void Dispose()
	{
		base.Dispose();
		CacheManager.MultiQuestMasterData.Clear();
	}

	// Aki's room of free quest 30 (difficulty 1) with `others` more players (actors 2, 3, ...).
	static void EnterRoom(int others = 0)
	{
		Hashtable props = MultiPropertyManager.Instance.SetRoomHash("", 30, 1, 1, false, 101, 1, "1", "Room", "Aki", GameDataManager.QuestType.MULTIQUEST, GameDataManager.EventType.None, 0, "7", "1", 0, 0);
		// The room is created only once the client is inside the lobby, and the player's
		// properties are written only once it is in the room.
		PhotonNetwork.ConnectUsingSettings("1");
		StepUntil(() => PhotonNetwork.insideLobby, 5);
		PhotonNetwork.CreateRoom("Room", new RoomOptions { maxPlayers = 4, customRoomProperties = props }, null);
		StepUntil(() => PhotonNetwork.inRoom, 5);
		PhotonNetwork.player.name = "Aki";
		// These are written straight into the hashtable, so no property change goes out. The id is
		// a long, as the chat row later reads back 7L.
		PhotonNetwork.player.customProperties[Str.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.ID)] = 7L;
		var players = (List<PhotonPlayer>)typeof(RoomInfo).GetField("players", Any).GetValue(PhotonNetwork.room);
		// Extra players go into the room's own list with actor numbers 2, 3, ... and names P0, P1,
		// .... None of them is local.
		for (int i = 0; i < others; i++) players.Add((PhotonPlayer)Activator.CreateInstance(typeof(PhotonPlayer), Any, null, new object[] { false, 2 + i, "P" + i }, null));
		// OrderBy on !isLocal puts the local player first, because false sorts before true. It
		// keeps the others in list order, giving the local actor followed by 2, 3, ....
		PhotonNetwork.room.customProperties[Str.GetRoomPropaty(LobbyString.ROOM_PROPATY.PARTY_INFOMATION)] = string.Join(",", PhotonNetwork.playerList.OrderBy(p => !p.isLocal).Select(p => p.ID));
	}

	// A chat row prefab as the lobby holds it: name, message and colour, tappable.
	static GameObject ChatRow(string name)
	{
		var row = new GameObject(name, typeof(RectTransform), typeof(LimitingDistanceClick));
		var chat = row.AddComponent<ChatBaseObjects>();
		chat.UserNameText = new GameObject("Name", typeof(RectTransform)).AddComponent<Text>();
		chat.MessageText = new GameObject("Message", typeof(RectTransform)).AddComponent<Text>();
		chat.ImageColor = new GameObject("Color", typeof(RectTransform)).AddComponent<Image>();
		// The parts are made children so that each copy the lobby instantiates gets its own texts
		// and image, rather than pointing at the template's.
		foreach (Component c in new Component[] { chat.UserNameText, chat.MessageText, chat.ImageColor }) c.transform.SetParent(row.transform);
		return row;
	}

	// The lobby screen (its own start-up not run), holding the chat log and the three kinds of chat rows.
	BattleLobbyController Lobby()
	{
		var holder = new GameObject("Main", typeof(RectTransform));
		// On an inactive object the controller's Awake waits, so its string table and row
		// templates are set first.
		holder.SetActive(false);
		var lobby = holder.AddComponent<BattleLobbyController>();
		typeof(BattleLobbyController).GetField("lobbyStr", Any).SetValue(lobby, Str);
		lobby.ChatBase = ChatRow("ChatBase");
		lobby.SystemChatBase = ChatRow("SystemChatBase");
		lobby.GuildSolicitationChatBase = ChatRow("GuildSolicitationChatBase");
		lobby.ChatContent = new GameObject("Content", typeof(RectTransform));
		lobby.ChatScrollRect = new GameObject("Scroll", typeof(RectTransform)).AddComponent<ScrollRect>();
		lobby.ChatScrollRect.verticalScrollbar = new GameObject("Bar", typeof(RectTransform)).AddComponent<Scrollbar>();
		// Starting at the top is what makes the later check, that the log scrolled to the bottom
		// (0), meaningful.
		lobby.ChatScrollRect.verticalScrollbar.value = 1;
		return manager.battleLobbyController = lobby;
	}

	/// <summary>
	/// Single quotes stand for double quotes, so JSON written with this can hold no apostrophe in a
	/// value.
	/// </summary>
	static LitJson.JsonData MiniJson(string json) => LitJson.JsonMapper.ToObject(json.Replace('\'', '"'));

	/// <summary>
	/// The row templates are not under the content, so only rows the lobby made are counted.
	/// </summary>
	static ChatBaseObjects[] Log(BattleLobbyController lobby) => lobby.ChatContent.GetComponentsInChildren<ChatBaseObjects>();

	[Fact]
	public void AChatMessageIsSentToTheRoomAndShownInTheLobbysChatLog()
	{
		EnterRoom(1);
		BattleLobbyController lobby = Lobby();

		// Leading and trailing spaces are expected to be trimmed from the message.
		manager.SendChat("  Hello all  ", false, manager.photonView.viewID);
		StepUntil(() => Log(lobby).Length == 1, 5);
		// A few more frames let the work that follows a new row, such as scrolling, finish.
		Host.Step(3);

		ChatBaseObjects row = Log(lobby)[0];
		Assert.Equal(new[] { "Aki", "Hello all" }, new[] { row.UserNameText.text, row.MessageText.text });
		Assert.Equal(7L, row.MyuuId);
		Assert.Equal((Color)new Color32(240, 25, 25, 255), row.ImageColor.color);  // the first player of the party writes in red
		Assert.Equal(new[] { "Hello all" }, manager.messageList);
		Assert.Equal(0f, lobby.ChatScrollRect.verticalScrollbar.value);  // the log scrolls to the newest message
	}

	[Theory]
	[InlineData("部屋の設定が変更されました。", true, false, "SystemChatBase", "", "部屋の設定が変更されました。")]
	[InlineData("union@12", true, false, "GuildSolicitationChatBase", "", "Akiさんが\n所属ユニオンへの勧誘リンクを送りました。")]
	[InlineData("bbs@ no link", false, false, "ChatBase", "Aki", "bbs@ no link")]  // a board mark without a link is ordinary chat
	[InlineData("hi", false, true, null, null, null)]                               // nothing is said once the battle starts
	public void ChatMessagesAreShownByTheirKind(string message, bool isSystem, bool battleStarted, string kind, string name, string text)
	{
		EnterRoom();
		BattleLobbyController lobby = Lobby();
		manager.IsBattleStart = battleStarted;

		manager.SendChat(message, isSystem, manager.photonView.viewID);
		Host.Step(3);

		// SingleOrDefault also fails the test if more than one row was made.
		ChatBaseObjects row = Log(lobby).SingleOrDefault();
		// Instantiated rows carry Unity's "(Clone)" suffix, which is dropped to compare with the
		// template names.
		Assert.Equal(kind, row == null ? null : row.name.Replace("(Clone)", ""));
		// A row with no user name shows "". That is told apart from no row at all, which gives
		// null.
		Assert.Equal(name, row?.UserNameText.text ?? (kind == null ? null : ""));
		Assert.Equal(text, row?.MessageText.text);
	}

	// Aki hosts quest 30 with unit 12 and helpers 11 and 13; player 2 (user 900, unit 50) is `ready`.
	void HostWithGuest(string ready)
	{
		CacheManager.MultiQuestMasterData["1"] = new Dictionary<string, MultiQuestDataModel> { { "30", new MultiQuestDataModel { id = 30, name = "Cave", timelimit = 300, bg_id = 4, heart_limit = 4 } } };
		EnterRoom(1);
		PhotonNetwork.room.customProperties[Str.GetRoomPropaty(LobbyString.ROOM_PROPATY.QUEST_COUNT)] = 1;
		Hashtable me = PhotonNetwork.player.customProperties, guest = PhotonNetwork.otherPlayers[0].customProperties;
		foreach (var (key, value) in new (LobbyString.PLAYER_PROPATY, object)[] { (LobbyString.PLAYER_PROPATY.LEADER_UNIT, 102), (LobbyString.PLAYER_PROPATY.UNIT_UNIQUE_ID, 12L),
			(LobbyString.PLAYER_PROPATY.NPC_ID_A, 101), (LobbyString.PLAYER_PROPATY.NPC_UNIQUE_ID_A, 11L), (LobbyString.PLAYER_PROPATY.NPC_ID_B, 103), (LobbyString.PLAYER_PROPATY.NPC_UNIQUE_ID_B, 13L) })
			me[Str.GetPlayerPropaty(key)] = value;
		foreach (var (key, value) in new (LobbyString.PLAYER_PROPATY, object)[] { (LobbyString.PLAYER_PROPATY.ID, 900L), (LobbyString.PLAYER_PROPATY.LEADER_UNIT, 105), (LobbyString.PLAYER_PROPATY.UNIT_UNIQUE_ID, 50L), (LobbyString.PLAYER_PROPATY.READY, ready) })
			guest[Str.GetPlayerPropaty(key)] = value;
		typeof(BattleLobbyManager).GetField("lobbyStr", Any).SetValue(manager, Str);
		manager.mobileInput = manager.gameObject.AddComponent<UserMovementMobileInput>();
		manager.editorInput = manager.gameObject.AddComponent<UserMovementEditorInput>();
		manager.InRoom = true;
	}

	[Fact]
	public void TheHostStartsTheBattleWithTheServerAndSendsTheRoomItsQuest()
	{
		using var server = new TestServer();
		GameDataManager.Instance.SetServerPath(MiniJson("{'api_url':'" + server.Url + "'}"));
		string asked = null;
		server.On("api/quest/multi/host/start", body => { asked = Uri.UnescapeDataString(body); return "{\"returnCode\":\"0\",\"data\":{\"room_id\":55,\"shard_index\":2,\"party_members\":[]}}"; });
		HostWithGuest("1");
		// Zeroing the quest data first makes roomId 55 a sign that the server's answer was
		// applied.
		GameDataManager.Instance.SetQuestData(0, 0, 0, 0);

		manager.SendGameStart();
		StepUntil(() => GameDataManager.Instance.GetQuestData().roomId == 55, 200);

		// The host's unit comes first, then the guest's, then the host's two helpers, each sent
		// with its owner's user id.
		foreach (string member in new[] { "members[0][id]=12", "members[0][user_id]=7", "members[1][id]=50", "members[1][user_id]=900", "members[2][id]=11", "members[2][user_id]=7", "members[3][id]=13", "qid=30" })
			Assert.Contains(member, asked);
		GameDataManager.QuestData quest = GameDataManager.Instance.GetQuestData();
		// There are only two players, so the third slot stays 0.
		Assert.Equal(new object[] { 30, "Cave", 300, 4, 7L, 900L, 0L }, new object[] { quest.questId, quest.questName, quest.timeLimit, quest.bgId, quest.player1, quest.player2, quest.player3 });
		Assert.True(manager.IsBattleStart);
	}

	[Fact]
	public void TheHostCannotStartWhileAnotherPlayerIsNotReady()
	{
		using var server = new TestServer();
		HostWithGuest("0");
		// The status is set to Battle beforehand, so finding Lobby afterwards shows that the
		// refused start wrote it back.
		PhotonNetwork.room.customProperties[Str.GetRoomPropaty(LobbyString.ROOM_PROPATY.STATUS)] = RoomStatus.Battle;

		manager.SendGameStart();
		Host.Step(5);

		Assert.Empty(server.Requests);  // no start is asked of the server, and the room stays in the lobby
		Assert.Equal(RoomStatus.Lobby, Str.GetRoomStatus(PhotonNetwork.room.customProperties));
	}

	[Fact]
	public void TheHostsButtonsWorkAgainWhenTheStartStopsForWantOfStamina()
	{
		HostWithGuest("1");
		CacheManager.MultiQuestMasterData["1"]["30"].stamina = 10;  // Aki has none
		BattleLobbyObject.Instance.StaminaEmptyPop = new GameObject("StaminaEmpty", typeof(RectTransform), typeof(QuestStaminaPopupManager));
		BattleLobby.LobbyButtonManager.Instance.isDown = true;  // as the start confirmation leaves it

		// Draining the enumerator runs the coroutine in one go. Whatever it yields is skipped, not
		// waited on.
		for (var start = Lobby().BattleStart(); start.MoveNext();) { }

		Assert.False(BattleLobby.LobbyButtonManager.Instance.isDown);
		Assert.False(manager.notMoveUnit);
	}

	[Fact]
	public void AGuildRaidRoomRefusesAnExperienceBoostItem()
	{
		EnterRoom();
		PhotonNetwork.room.customProperties[Str.GetRoomPropaty(LobbyString.ROOM_PROPATY.QUEST_TYPE)] = (int)GameDataManager.QuestType.EVENTMULTIQUEST;
		PhotonNetwork.room.customProperties[Str.GetRoomPropaty(LobbyString.ROOM_PROPATY.EVENT_TYPE)] = GameDataManager.EventType.GuildRaid;
		QuestAssistItemController.Instance.SoulDropItemId = 31;  // only an experience item is picked

		Assert.False(BattleLobbyDataManager.Instance.CheckUseBonusItem());
	}

	[Theory]
	[InlineData(1, 4, 0)]  // alone: no heart
	[InlineData(3, 4, 2)]  // one heart for each other player
	[InlineData(4, 4, 3)]
	[InlineData(4, 2, 2)]  // no more than the quest allows
	public void HeartsShowOneForEachOtherPlayerUpToTheQuestsLimit(int players, int limit, int shown)
	{
		CacheManager.MultiQuestMasterData["1"] = new Dictionary<string, MultiQuestDataModel> { { "30", new MultiQuestDataModel { id = 30, heart_limit = limit } } };
		EnterRoom(3);
		var all = new GameObject("Hearts", typeof(RectTransform));
		all.SetActive(false);  // built as the prefab is, its parts set before it wakes
		var hearts = all.AddComponent<BattleLobbyHeartController>();
		for (int i = 0; i < 4; i++) (hearts.heartObject[i] = new GameObject("H" + i).AddComponent<BattleLobbyHeartObject>()).Heart = new GameObject("Heart" + i);
		typeof(BattleLobbyHeartController).GetField("dataManager", Any).SetValue(hearts, BattleLobbyDataManager.Instance);
		for (int i = 0; i < 4; i++) hearts.heartObject[i].Heart.SetActive(i < limit);  // the quest's hearts as the last count left them
		var list = (List<PhotonPlayer>)typeof(RoomInfo).GetField("players", Any).GetValue(PhotonNetwork.room);
		// EnterRoom(3) made four players, and this cuts the room down to the first `players`. For
		// example, 1 leaves only the local player.
		list.RemoveRange(players, list.Count - players);

		hearts.HeartUpdate();

		// The hearts shown are min(players − 1, limit). For example, 4 players and a limit of 2
		// give 2.
		Assert.Equal(Enumerable.Range(0, 4).Select(i => i < shown), hearts.heartObject.Select(h => h.Heart.activeSelf));
	}

	[Theory]
	[InlineData(30, 0, Command.Right, 0.833, 0.484)]  // a short drag goes slower; the phone's stick is wider
	[InlineData(-50, 79, Command.Left, 0.535, 0.535)]  // mostly sideways: left
	[InlineData(40, 90, Command.UpRight, 0.406, 0.406)]
	[InlineData(-40, 90, Command.UpLeft, 0.406, 0.406)]
	[InlineData(40, -90, Command.DownRight, 0.406, 0.406)]
	[InlineData(-40, -90, Command.DownLeft, 0.406, 0.406)]
	[InlineData(0, 90, Command.Up, 0, 0)]
	[InlineData(0, -90, Command.Down, 0, 0)]
	[InlineData(0, 0, Command.None, 0, 0)]
	public void LobbyActorMovesInTheDirectionOfTheDragAtSpeedByItsLength(float dx, float dy, Command command, double editorSpeedX, double mobileSpeedX)
	{
		foreach (var (t, speedX) in new[] { (typeof(UserMovementEditorInput), editorSpeedX), (typeof(UserMovementMobileInput), mobileSpeedX) })
		{
			var input = (MonoBehaviour)new GameObject("Input").AddComponent(t);
			t.GetField("startAt", Any).SetValue(input, new Vector2(100, 100));
			t.GetField("endAt", Any).SetValue(input, new Vector2(100 + dx, 100 + dy));

			Assert.Equal(command, (Command)t.GetMethod("GetCommand", Any).Invoke(input, null));
			// The speed is read from the manager, where GetSpeed stores it, not from a return
			// value.
			t.GetMethod("GetSpeed").Invoke(input, null);
			// For the long drags the expected x speed is |dx| over the drag length, whatever the
			// sign of dx. For example, 40 / √(40² + 90²) ≈ 0.406. The drag of 30 gets less, and
			// less still on the phone.
			Assert.Equal(speedX, manager.moveSpeedX, 3);
		}
	}
}
