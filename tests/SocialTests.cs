// Tests of the social part: chat over Socket.IO (friends, groups, guild, timeline), unread counts and stored logs, the board (BBS) and guild requests.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using BestHTTP.SocketIO;
using UnityEngine;
using Xunit;

/// <summary>
/// Drives the chat layer without a network: each test fires server events straight into the socket
/// and then reads the results back from ChatDataBase, PlayerPrefs, stored logs and the timeline
/// text that the controllers produce.
/// </summary>
public class SocialChatTests : GameTest
{
	/// <summary>
	/// AutoConnect is off, so the socket never reaches the address it is built with. Events only
	/// reach it through Receive, which calls the socket's private Fire just as BestHTTP would.
	/// </summary>
	readonly Socket socket = new SocketManager(new Uri("http://127.0.0.1:9/socket.io/"), new SocketOptions { AutoConnect = false }).GetSocket("/chat");
	readonly GameChatManager chat;
	/// <summary>
	/// Holds the message of every timeline entry made by any controller, in the order they were
	/// made. The tests check its last item or its count.
	/// </summary>
	readonly List<string> timeline = new List<string>();
	/// <summary>
	/// Shared singleton that every controller writes into. Friend and group logs are keyed by room
	/// id, so tests that touch stored logs use Room() to keep apart from each other.
	/// </summary>
	static ChatDataBase Db => Singleton<ChatDataBase>.Instance;

	/// <summary>
	/// The private fields are set before SetController and CtrlSocket are called, so those calls
	/// see this chat object and this socket. The timeline hooks are set afterwards, on the
	/// components those calls found.
	/// </summary>
	public SocialChatTests()
	{
		// The chat object of the scene: one controller of each kind, all listening on the one socket.
		GameObject obj = new GameObject("ChatObj");
		// One component of each controller type. The loop at the end of the constructor picks up
		// every one that is a ChatControllerBase.
		foreach (Type t in new[] { typeof(FriendController), typeof(GroupController), typeof(GuildApiController), typeof(LogfeedController), typeof(UserDetailController), typeof(GroupInfoController) })
			obj.AddComponent(t);
		chat = Singleton<GameChatManager>.Instance;
		Field(chat, "ChatObj", obj);
		Field(chat, "socket", socket);
		Call(chat, "SetController");
		Call(chat, "CtrlSocket");
		// Replaces the timeline UI hook on every controller, so timeline text ends up in the list
		// instead of on screen.
		foreach (ChatControllerBase c in obj.GetComponents<ChatControllerBase>()) c.makeTimeline = d => timeline.Add(d.message);
		Singleton<GameDataManager>.Instance.Init(new GameObject("Data"));
		// User id 1 is "me" in every test. Messages with sender "1" count as sent by the player,
		// and a member or leave event with id 1 acts on the player's own group or guild.
		Field(Singleton<GameDataManager>.Instance.userData, "id", 1L);
		chat.UpdateMyData();
	}

	// The chat manager goes first: its OnDestroy reports the user offline through ChatDataBase, which would
	// otherwise be made anew on the object being torn down and outlive the test.
	public override void Dispose() { UnityEngine.Object.DestroyImmediate(chat); base.Dispose(); }

	/// <summary>
	/// Reflection setter for private instance fields. A misspelt name makes GetField return null,
	/// and SetValue then throws NullReferenceException.
	/// </summary>
	static void Field(object o, string name, object value) => o.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(o, value);
	/// <summary>
	/// Calls a private parameterless instance method by name. Any exception it throws comes back
	/// wrapped in TargetInvocationException.
	/// </summary>
	static void Call(object o, string name) => o.GetType().GetMethod(name, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(o, null);
	// The server's event arrives on the socket as BestHTTP hands it over: dictionaries, lists and strings.
	void Receive(string ev, params object[] args) => typeof(Socket).GetMethod("Fire", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(socket, new object[] { ev, args });
	/// <summary>
	/// Builds a dictionary from alternating keys and values, so D("id", "5") gives {id: "5"}. A
	/// repeated key keeps its last value. An odd argument count throws IndexOutOfRangeException on
	/// the final kv[i + 1].
	/// </summary>
	static Dictionary<string, object> D(params object[] kv) { var d = new Dictionary<string, object>(); for (int i = 0; i < kv.Length; i += 2) d[(string)kv[i]] = kv[i + 1]; return d; }
	static List<object> L(params object[] items) => items.ToList();
	/// <summary>
	/// One chat message in the server's shape. The timestamp is fixed, so only num, sender and text
	/// differ between the messages a test builds.
	/// </summary>
	static Dictionary<string, object> Msg(string num, string sender, string text) => D("num", num, "sender_id", sender, "message", text, "created_time", "2024-05-01 10:00:00");
	/// <summary>
	/// A random six-digit room id in the range 100000 to 999998, since Next excludes its upper
	/// bound. It keeps one test's stored "FRIEND_" or group log apart from another's.
	/// </summary>
	static string Room() => System.Random.Shared.Next(100000, 999999).ToString();

	[Fact]
	public void FriendListUpdateAddsAndRemovesFriends()
	{
		// addFriendList fires once for each friend added, so this ends up holding the last one: id
		// 6 from the update below.
		FriendData added = null;
		chat.ctrlFriend.addFriendList = d => added = d;
		// Only id 5 has online "1", which gives an online count of 1. The leading "100" is the
		// list timestamp, and it is saved to PlayerPrefs.
		Receive("friend_list_received", "100", D("update", L(D("id", "5", "name", "Aki", "online", "1"), D("id", "6", "name", "Ben", "online", "0"))));
		Assert.Equal(new[] { "5", "6" }, Db.FriendDic.Keys.OrderBy(k => k));
		Assert.Equal("Ben", added.userName);
		Assert.Equal(1, Db.onlineFriendNum);
		Assert.Equal("100", PlayerPrefs.GetString("FriendListTimeStamp"));

		// A "remove" list drops id 5 from the dictionary and takes the online count from 1 down to
		// 0, because the removed friend was the online one. It also adds a timeline entry.
		Receive("friend_list_received", "101", D("remove", L(D("id", "5", "name", "Aki"))));
		Assert.Equal(new[] { "6" }, Db.FriendDic.Keys);
		Assert.Equal(0, Db.onlineFriendNum);
		Assert.Equal("Akiにフレンド解除されました", timeline.Last());
	}

	[Fact]
	public void FriendMessagesAreStoredMarkedUnreadAndReloaded()
	{
		string room = Room();
		var logged = new List<string>();
		// Collects every message handed to the UI, in arrival order, including the player's own
		// message from sender "1".
		chat.ctrlFriend.makeChatLog = (m, old) => logged.Add(m.message);
		// The arguments are the room id, the timestamp "200" (stored per room in friendMessageTs),
		// the message list, and a trailing "0".
		Receive("friend_message_received", room, "200", L(Msg("1", room, "hi"), Msg("2", "1", "hello"), Msg("3", room, "bye")), "0");

		Assert.Equal(new[] { "hi", "hello", "bye" }, logged);
		Assert.Equal("200", Db.friendMessageTs[room]);
		// The new-message marker points at num "1", the first message in the batch.
		// ResetNewMessage clears it to an empty string.
		Assert.Equal("1", Db.GetNewMessageId(CHAT_TYPE.FRIEND, room));
		Db.ResetNewMessage(CHAT_TYPE.FRIEND, room);
		Assert.Equal(string.Empty, Db.GetNewMessageId(CHAT_TYPE.FRIEND, room));

		// A new session reads the log back from the device, all of it already read.
		Db.messageDic.Clear();
		Assert.False(Db.LoadMessageData(CHAT_TYPE.FRIEND, long.Parse(room), 2));
		Assert.Equal(new[] { "hello", "bye" }, Db.messageDic[CHAT_TYPE.FRIEND][room].Values.Select(m => m.message));
		Assert.True(Db.messageDic[CHAT_TYPE.FRIEND][room].Values.All(m => m.isAlreadyRead));
	}

	[Fact]
	public void OlderFriendMessagesEndWithAHistoryMarker()
	{
		string room = Room();
		int rebuilt = 0;
		// Runs once for each old-message event, which is why the count reaches 2 after the two
		// events below.
		chat.ctrlFriend.makeOldChatLog = () => rebuilt++;
		Receive("friend_message_received_old", room, "0", L(Msg("1", room, "first"), Msg("2", "1", "second")));
		// Sends num "1" again. The log keeps a single "1", and the end-of-history key is added
		// after "2".
		Receive("friend_message_received_old", room, "0", L(Msg("1", room, "first")));

		Dictionary<string, MessageData> log = Db.messageDic[CHAT_TYPE.FRIEND][room];
		Assert.Equal(2, rebuilt);
		Assert.Equal(new[] { "1", "2", MessageData.EndHistoryNumber }, log.Keys);
		// Older messages are stored as already read and set no new-message marker.
		Assert.True(log.Values.All(m => m.isAlreadyRead));
		Assert.Equal(string.Empty, Db.GetNewMessageId(CHAT_TYPE.FRIEND, room));
	}

	[Fact]
	public void OlderMessagesAreStoredInAnEmptyLog()
	{
		string room = Room();
		// Stores an empty entry under the friend log's storage name first. The old message must
		// then still be saved into that log and come back on reload.
		Storage.SaveAppend(new MessageStorageData(), "FRIEND_" + room);
		Receive("friend_message_received_old", room, "0", L(Msg("1", room, "first")));
		Db.messageDic.Clear();
		Db.LoadMessageData(CHAT_TYPE.FRIEND, long.Parse(room), 10);
		Assert.Contains("first", Db.messageDic[CHAT_TYPE.FRIEND][room].Values.Select(m => m.message));
	}

	[Fact]
	public void EndedBattleInviteStaysEndedInTheStoredLog()
	{
		string room = Room();
		// Server kind "1" marks the message as a battle invite, and its message text is the room
		// JSON.
		var invite = Msg("4", "5", "{\"name\":\"room1\"}");
		invite["type"] = "1";
		Receive("group_message_received", room, "900", L(Msg("3", "5", "go?"), invite), "0");
		Assert.Equal(CHAT_TYPE.GROUP_BATTLE_INVITE, Db.messageDic[CHAT_TYPE.GROUP][room]["4"].type);

		// Carries the room id and the num of the message to change. Invite "4" turns into an ended
		// invite in memory.
		Receive("group_message_type_changed", room, "4");
		Assert.Equal(CHAT_TYPE.GROUP_END_BATTLE_INVITE, Db.messageDic[CHAT_TYPE.GROUP][room]["4"].type);
		Db.messageDic.Clear();
		Db.LoadMessageData(CHAT_TYPE.GROUP, long.Parse(room), 10);
		// Invite messages are loaded by a separate call into the same room dictionary. After both
		// loads the stored ended invite comes back after the chat message "go?".
		Db.LoadGroupInviteMessageData(long.Parse(room), 10);
		Assert.Equal(new[] { CHAT_TYPE.GROUP, CHAT_TYPE.GROUP_END_BATTLE_INVITE }, Db.messageDic[CHAT_TYPE.GROUP][room].Values.Select(m => m.type));
	}

	[Fact]
	public void InitialDataSetsFriendsGroupsGuildAndBadges()
	{
		var data = D("friends", L(D("id", "5", "name", "Aki", "online", "1", "badge", "2", "push", "0")),
			"groups", L(D("id", "40", "name", "Raiders", "badge", "3", "badge_invite", "1")),
			"system", D("badge", "-4"),
			"guild", D("id", "90", "name", "Dawn", "badge", "2", "badge_invite", "1", "badge_system_log", "4"));
		// Sent twice so the test can check that the counts are set from the data, not added up:
		// the online count stays 1 and the balloon counts stay single.
		Receive("initial_data_received", data);
		Receive("initial_data_received", data);

		Assert.False(Db.FriendDic["5"].isPushOn);
		Assert.Equal(1, Db.onlineFriendNum);
		Assert.Equal("Raiders", Db.GroupDic["40"].groupName);
		Assert.Equal(3, Db.GetGroupBalloonNum("40", CHAT_TYPE.GROUP));
		Assert.Equal(1, Db.GetGroupBalloonNum("40", CHAT_TYPE.GROUP_BATTLE_INVITE));
		// The system badge "-4" leaves newTimelineCount at 0.
		Assert.Equal(0, Db.newTimelineCount);
		Assert.Equal("Dawn", Db.MyGuild.guildName.Value);
		// The guild balloon is badge 2 + badge_invite 1 + badge_system_log 4 = 7.
		Assert.Equal(7, Db.GetGuildBalloonNum());
	}

	/// <summary>
	/// The kind decides which counter goes up: group kind "0" raises the group chat count, group
	/// kind "1" raises the battle-invite count, and guild kinds "0" and "2" each raise the guild
	/// count by one. A message from sender "1", the player, raises none of them.
	/// </summary>
	[Theory]
	[InlineData("group_message_received_new", "0", "5", 1, 0, 0)]
	[InlineData("group_message_received_new", "1", "5", 0, 1, 0)]
	[InlineData("guild_message_received_new", "0", "5", 0, 0, 1)]
	[InlineData("guild_message_received_new", "2", "5", 0, 0, 1)]
	[InlineData("group_message_received_new", "0", "1", 0, 0, 0)]
	public void NewMessagesFromOthersCountAsUnread(string ev, string kind, string sender, int groupChat, int groupInvite, int guild)
	{
		// Room "40", timestamp "300", then a single message dictionary, not a list as in the
		// received events.
		Receive(ev, "40", "300", D("num", "9", "type", kind, "sender_id", sender, "message", "yo"));
		Assert.Equal(groupChat, Db.GetGroupBalloonNum("40", CHAT_TYPE.GROUP));
		Assert.Equal(groupInvite, Db.GetGroupBalloonNum("40", CHAT_TYPE.GROUP_BATTLE_INVITE));
		Assert.Equal(guild, Db.GetGuildBalloonNum());
	}

	/// <summary>
	/// Maps the server's "type" field to CHAT_TYPE. Group kinds 1, 2 and 3 give battle invite,
	/// ended invite and master change. Guild kind 3 stays plain GUILD. Friend messages stay FRIEND
	/// whatever their kind.
	/// </summary>
	[Theory]
	[InlineData("group_message_received", CHAT_TYPE.GROUP, "1", CHAT_TYPE.GROUP_BATTLE_INVITE)]
	[InlineData("group_message_received", CHAT_TYPE.GROUP, "2", CHAT_TYPE.GROUP_END_BATTLE_INVITE)]
	[InlineData("group_message_received", CHAT_TYPE.GROUP, "3", CHAT_TYPE.GROUP_MASTER_CHANGE)]
	[InlineData("guild_message_received", CHAT_TYPE.GUILD, "1", CHAT_TYPE.GUILD_BATTLE_INVITE)]
	[InlineData("guild_message_received", CHAT_TYPE.GUILD, "3", CHAT_TYPE.GUILD)]
	[InlineData("friend_message_received", CHAT_TYPE.FRIEND, "1", CHAT_TYPE.FRIEND)]
	public void ServerMessageKindGivesTheMessageType(string ev, CHAT_TYPE room, string kind, CHAT_TYPE expected)
	{
		string id = Room();
		var m = Msg("1", "5", "x");
		m["type"] = kind;
		Receive(ev, id, "10", L(m), "0");
		Assert.Equal(expected, Db.messageDic[room][id]["1"].type);
	}

	[Fact]
	public void CreatedGroupOpensItsChatOnceListed()
	{
		GroupData opened = null;
		chat.ctrlGroup.openGroupChatUI = g => opened = g;
		// Only the group id arrives here. The chat cannot open until the group itself is in the
		// list, so one frame later nothing has opened.
		Receive("group_created", "77");
		Host.Step();
		Assert.Null(opened);

		// Lists group 77 with role "1", which becomes GROUP_ROLE.MANAGER. The waiting open then
		// goes ahead within 10 frames.
		Receive("group_list_received", "500", D("update", L(D("id", "77", "name", "Raiders", "role", "1"))));
		StepUntil(() => opened != null, 10);
		Assert.Equal("Raiders", opened.groupName);
		Assert.Equal(GROUP_ROLE.MANAGER, opened.role);
		// A newly listed group starts its message timestamp at "0".
		Assert.Equal("0", Db.groupMessageTs["77"]);
		Assert.Equal("グループ\"Raiders\"を作成しました", timeline.Last());
	}

	[Fact]
	public void GroupMembersCountOnlineAndLeave()
	{
		// The group has to be in GroupDic before its member event has anything to update.
		Receive("group_list_received", "500", D("update", L(D("id", "78", "name", "Raiders"))));
		Receive("group_member_received", D("id", "78", "name", "Raiders", "members", L(
			D("id", "1", "name", "Me", "online", "1", "deleted", "0", "role", "1"),
			D("id", "5", "name", "Aki", "online", "2", "deleted", "0", "role", "3"),
			D("id", "6", "name", "Ben", "online", "0", "deleted", "0", "role", "3"),
			D("id", "7", "name", "Cid", "online", "1", "deleted", "1", "role", "3"))));
		// Online values "1" and "2" both count, but the deleted member is left out, so only the
		// player and id 5 are counted: 2.
		Assert.Equal(2, Db.GroupDic["78"].onlineMenberNum);
		Assert.Equal(GROUP_ROLE.MANAGER, Db.GroupDic["78"].role);

		// The group id and then the member leaving. Member id 5 was online, so the online count
		// falls from 2 to 1.
		Receive("group_left", "78", "5");
		Assert.Equal("AkiがRaidersから脱退しました", timeline.Last());
		Assert.Equal(1, Db.GroupDic["78"].onlineMenberNum);
		// When the player's own id leaves, the group is removed entirely.
		Receive("group_left", "78", "1");
		Assert.False(Db.GroupDic.ContainsKey("78"));
	}

	[Fact]
	public void GuildMembershipFollowsListMembersAndLeave()
	{
		Receive("guild_list_received", "600", D("update", L(D("id", "90", "name", "Dawn", "role", "1"))));
		Assert.Equal("Dawn", Db.MyGuild.guildName.Value);
		// The guild's message timestamp is a single id/timestamp pair, starting at "0" just as for
		// a new group.
		Assert.Equal(new KeyValuePair<string, string>("90", "0"), Db.guildMessageTs);
		Assert.Equal("600", PlayerPrefs.GetString("GuildListTimeStamp"));

		Receive("guild_member_received", D("id", "90", "name", "Dawn", "members", L(D("id", "1", "name", "Me", "online", "1", "deleted", "0"), D("id", "5", "name", "Aki", "online", "0", "deleted", "0"))));
		// Two members in all, of whom only the player is online.
		Assert.Equal(2, Db.MyGuild.memberCount);
		Assert.Equal(1, Db.MyGuild.onlineMemberNum);

		Receive("guild_left", "90", "5");
		Assert.Equal("AkiがDawnから脱退しました", timeline.Last());
		Assert.Equal(1, Db.MyGuild.memberCount);
		// The player leaving clears MyGuild to null.
		Receive("guild_left", "90", "1");
		Assert.Null(Db.MyGuild);
	}

	[Fact]
	public void ApprovedGuildRequestIsLoggedOnceTheGuildArrives()
	{
		// The approval names only guild id 91, which is not known yet, so the timeline entry
		// waits.
		Receive("you_joined_guild", "91", "1");
		Host.Step();
		Assert.Empty(timeline);
		// Once guild 91 arrives with its name, the pending approval is logged, naming that guild,
		// and the unread timeline count goes to 1.
		Receive("guild_member_received", D("id", "91", "name", "Dawn", "members", L(D("id", "1", "name", "Me", "deleted", "0"))));
		StepUntil(() => timeline.Count == 1, 10);
		Assert.Equal("Dawnへの入会申請が承認されました。", timeline[0]);
		Assert.Equal(1, Db.newTimelineCount);
	}

	[Fact]
	public void LogFeedAddsNewEntriesOnce()
	{
		var entry = D("id", "800", "type", "0", "message", "Aki cleared a quest", "created_time", "2024-05-01 10:00:00");
		// Entry id 800 appears again in the second batch. It is added only once, so each counter
		// ends at 2, not 3.
		Receive("log_feed_received", "700", L(entry));
		Receive("log_feed_received", "701", L(entry, D("id", "801", "message", "Ben joined")));
		Assert.Equal(new[] { "Aki cleared a quest", "Ben joined" }, timeline);
		Assert.Equal(2, Db.newTimelineCount);
		Assert.Equal(2, Db.timeLineData.Count);
	}

	[Fact]
	public void InvitesAreStoredEachUnderItsOwnIdWithTheirKindAndTitle()
	{
		var shown = new List<ChatEventData>();
		chat.ctrlFriend.makeInvite = d => shown.Add(d);
		// MakeInviteUI is private on the base controller. The UI user data can be null, as in the
		// group invite below.
		MethodInfo invite = typeof(ChatControllerBase).GetMethod("MakeInviteUI", BindingFlags.NonPublic | BindingFlags.Instance);
		invite.Invoke(chat.ctrlFriend, new object[] { LOGFEED_TYPE.FRIEND_INVITE, "Aki sent a friend request", new FriendData { id = 5 } });
		invite.Invoke(chat.ctrlFriend, new object[] { LOGFEED_TYPE.GROUP_INVITE, "Ben invited you to Raiders", null });

		Assert.Equal(new[] { LOGFEED_TYPE.FRIEND_INVITE, LOGFEED_TYPE.GROUP_INVITE }, shown.Select(d => d.type));
		Assert.Equal(new[] { "Aki sent a friend request", "Ben invited you to Raiders" }, shown.Select(d => d.message));
		Assert.Equal(5, shown[0].actionUserData.id);
		// Each invite is kept in eventData under its own id. Two shown invites with two matching
		// keys means the ids differ.
		Assert.Equal(shown.Select(d => d.id).OrderBy(k => k), Db.eventData.Keys.OrderBy(k => k));
	}

	[Fact]
	public void FriendLeftInBattleTooLongCountsAsOffline()
	{
		// The server clock is the reference for how long a friend has been in battle.
		Singleton<GameDataManager>.Instance.SetServerTimeStamp(1700000000);
		Receive("friend_list_received", "100", D("update", L(D("id", "5", "name", "Aki", "online", "1"))));
		// Status "2" puts friend 5 into battle, which shows after one frame.
		Receive("login_status_changed", "5", "2");
		Host.Step();
		Assert.Equal(FRIEND_STATUS.InBattle, Db.FriendDic["5"].status);

		// 1801 seconds later, one more frame is enough for that friend to count as offline.
		Singleton<GameDataManager>.Instance.SetServerTimeStamp(1700000000 + 1801);
		Host.Step();
		Assert.Equal(FRIEND_STATUS.OffLine, Db.FriendDic["5"].status);
	}
}

/// <summary>
/// Runs the board screens against the local test server. Each request body is kept in posted so its
/// form fields can be checked.
/// </summary>
public class SocialServerTests : GameTest
{
	readonly TestServer server = new TestServer();
	/// <summary>
	/// Filled from the server's reply callback and read by the test, so On guards each Add with a
	/// lock.
	/// </summary>
	readonly List<System.Collections.Specialized.NameValueCollection> posted = new List<System.Collections.Specialized.NameValueCollection>();

	public SocialServerTests()
	{
		// The root objects the scene holds, as the start program builds them, and the API address from the title's settings.
		GameManager gm = Program.BuildScene();
		// The API path is set only once the scene's GameManager has started.
		StepUntil(() => gm.IsStarted, 10);
		Singleton<GameDataManager>.Instance.SetServerPath(LitJson.JsonMapper.ToObject("{\"api_url\":\"http://game.example/\"}"));
	}

	public override void Dispose() { server.Dispose(); base.Dispose(); }

	/// <summary>
	/// Parses each request body as form data into posted, in arrival order, and answers with
	/// returnCode "0" wrapping the given data.
	/// </summary>
	void On(string path, string data) => server.On(path, body => { lock (posted) posted.Add(System.Web.HttpUtility.ParseQueryString(body)); return "{\"returnCode\":\"0\",\"data\":" + data + "}"; });

	// A screen object with each empty reference of its component filled by a new child, as the prefab would have it.
	static T Wired<T>(GameObject go = null) where T : Component
	{
		// When no object is given, a new UI object named after the type is made. The component is
		// reused if the object already has one.
		go = go ?? new GameObject(typeof(T).Name, typeof(RectTransform));
		T c = go.GetComponent<T>() ?? go.AddComponent<T>();
		// DeclaredOnly on each type up to MonoBehaviour, so private serialized fields of base
		// classes are reached too.
		for (Type t = typeof(T); t != typeof(MonoBehaviour); t = t.BaseType)
			foreach (FieldInfo f in t.GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly))
			{
				// && binds tighter than ||, so a field is skipped when it is neither public nor
				// [SerializeField], when it is already set, or when it is not a GameObject or a
				// non-abstract Component type.
				if (!f.IsPublic && !f.IsDefined(typeof(SerializeField)) || f.GetValue(c) as UnityEngine.Object != null || !(f.FieldType == typeof(GameObject) || typeof(Component).IsAssignableFrom(f.FieldType) && !f.FieldType.IsAbstract)) continue;
				// Each filled part sits in its own "Box" parent under the screen, so a part's
				// parent is its box and not the screen root.
				GameObject child = new GameObject(f.Name, typeof(RectTransform)), box = new GameObject(f.Name + "Box", typeof(RectTransform));
				box.transform.SetParent(go.transform);
				child.transform.SetParent(box.transform);
				f.SetValue(c, f.FieldType == typeof(GameObject) ? (object)child : child.GetComponent(f.FieldType) ?? child.AddComponent(f.FieldType));
			}
		return c;
	}

	/// <summary>
	/// A board post in the server's JSON shape, with content_id equal to its id and favorite_count
	/// equal to hearts. The tests that append a reply array rely on it ending in a single "}".
	/// </summary>
	static string Post(long id, string title, int hearts) => "{\"id\":" + id + ",\"quest_id\":7,\"quest_type\":3,\"content_id\":" + id + ",\"content_category\":1,\"title\":\"" + title + "\",\"user_id\":9,\"user_name\":\"Aki\",\"user_icon_id\":1,\"user_multi_rank\":3,\"content\":\"text\",\"favorite_count\":" + hearts + ",\"movie_url\":\"\",\"post_time\":\"2024-05-01 10:00:00\",\"deleted_time\":null}";

	/// <summary>
	/// Puts together the board screen as the scene holds it. The list uses a wired row object as
	/// its row prefab, and the category icon array has two empty slots.
	/// </summary>
	BBS.BBSManager Board()
	{
		GameObject obj = new GameObject("BBSMain", typeof(RectTransform));
		obj.AddComponent<BBS.BBSDataController>();
		obj.AddComponent<BBS.BBSEventdataController>();
		BBS.BBSManager board = Wired<BBS.BBSManager>(obj);
		BBS.BBSListController list = Wired<BBS.BBSListController>(board.ListController.gameObject);
		list.GetScrollRect().content = new GameObject("Content", typeof(RectTransform)).GetComponent<RectTransform>();
		BBS.BBSListBaseController row = Wired<BBS.BBSListBaseController>();
		// Get reads the row's private icon controller. Wiring that controller fills its parts,
		// then it receives two empty sprites.
		Field(Wired<BBS.BBSCategoryIconController>(((Component)Get(row, "CategoryIconController")).gameObject), "CategoryIcons", new Sprite[2]);
		Field(list, "ListBasePrefab", row.gameObject);
		// The quest panel was filled when the board first opened; its master data belongs to the quest part.
		Field(Singleton<BBS.BBSQuestInfoController>.Instance, "isFirstInit", false);
		return board;
	}

	// The blank stand-in of the "ConnectingSmall" prefab has no RectTransform, so a window is put up in its place.
	static void Loading() => Field(Singleton<GameUIManager>.Instance.ctrlLoading, "LoadingWindow", new GameObject("ConnectingSmall"));

	static void Field(object o, string name, object value) => o.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(o, value);

	/// <summary>
	/// Registers the list reply before Init sends its request. It then waits until the data holds
	/// every post, plus one frame so the rows are built.
	/// </summary>
	BBS.BBSManager OpenBoard(params string[] posts)
	{
		On("api/bbs/list", "{\"continue_flag\":1,\"bbs\":[" + string.Join(",", posts) + "]}");
		BBS.BBSManager board = Board();
		Loading();
		// Quest id 7 with sort 2. The request below shows these as qid "7", qtype "3" for
		// MULTIQUEST, sort "2" and offset "0".
		board.Init(7, GameDataManager.QuestType.MULTIQUEST, 2, GameDataManager.EventType.None);
		Wait(() => board.BBSData.Data.Count == posts.Length);
		Host.Step();
		return board;
	}

	[Fact]
	public void BoardOpensWithTheServersPostList()
	{
		BBS.BBSManager board = OpenBoard(Post(11, "Boss tips", 3), Post(12, "Party?", 0));
		Assert.Equal("7", posted[0]["qid"]);
		Assert.Equal("3", posted[0]["qtype"]);
		Assert.Equal("2", posted[0]["sort"]);
		Assert.Equal("0", posted[0]["offset"]);
		Assert.Equal(new[] { "Boss tips", "Party?" }, board.ListController.GetComponentsInChildren<BBS.BBSListBaseController>().Select(r => r.bbsData.title));
	}

	[Theory]
	[InlineData(0, "0")]
	[InlineData(3, "1")]
	public void ReportSendsThePostAndWhetherItIsAReply(int replyIndex, string replyType)
	{
		// The report reply is registered before the board opens. The list request is posted[0] and
		// the report is posted[1].
		On("api/bbs/report", "{}");
		OpenBoard(Post(11, "Boss tips", 3));
		Loading();
		Singleton<BBS.BBSTransmissionManager>.Instance.Transmission(BBS.TransmissionType.Report, BBS.BBSBaseData.GetReportData(11, 2, "spam link", replyIndex));
		Wait(() => posted.Count == 2);
		// replyIndex 0 sends reply_type "0", while replyIndex 3 sends "1". rtype 2 and the text
		// are passed through unchanged.
		Assert.Equal(new[] { "11", replyType, "2", "spam link" }, new[] { "bid", "reply_type", "rtype", "content" }.Select(k => posted[1][k]));
	}

	/// <summary>
	/// Posts 1, 2 and 3 share one post time. Favorite puts 5 hearts first, then the 1-heart tie as
	/// 3 before 1. Reply orders by 2, 1 and 0 replies: ids 1, 3, 2.
	/// </summary>
	[Theory]
	[InlineData(BBS.BBSSortType.Contribution, new long[] { 3, 2, 1 })]
	[InlineData(BBS.BBSSortType.Favorite, new long[] { 2, 3, 1 })]
	[InlineData(BBS.BBSSortType.Reply, new long[] { 1, 3, 2 })]
	public void BoardSortOrders(BBS.BBSSortType type, long[] expected)
	{
		// Post 1: 1 heart, 2 replies; post 2: 5 hearts, no reply; post 3: 1 heart, 1 reply.
		var list = new[] { (1L, 1, "[{},{}]"), (2L, 5, "[]"), (3L, 1, "[{}]") }.Select(p =>
		{
			var data = new BBS.BBSBaseData();
			// Trims the post's closing brace to append a "reply" array of empty objects, whose
			// length is the reply count.
			data.Set(LitJson.JsonMapper.ToObject(Post(p.Item1, "t", p.Item2).TrimEnd('}') + ",\"reply\":" + p.Item3 + "}"));
			return new KeyValuePair<long, BBS.BBSBaseData>(p.Item1, data);
		}).ToList();
		BBS.BBSDataSortManager.Sort(type, list);
		Assert.Equal(expected, list.Select(p => p.Key));
	}

}
