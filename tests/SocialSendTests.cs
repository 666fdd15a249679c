// Tests of the social part's sending side: what the game emits on the chat socket (to a local Socket.IO server), guild screens and profiles over the API.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.WebSockets;
using System.Reflection;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using Guild;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static SocialScreens;

// A minimal Socket.IO 2 server (Engine.IO 3 over WebSocket) on 127.0.0.1: opens the namespace, answers pings, records events and sends them.
public sealed class ChatSocketServer : IDisposable
{
	/// <summary>
	/// Accepts exactly one HTTP context in Serve, so each server instance serves a single client
	/// connection and then only that socket.
	/// </summary>
	readonly HttpListener listener = new HttpListener();
	/// <summary>
	/// Each entry is the JSON array of an Event packet as the client sent it, starting at its first
	/// '['. Serve adds entries on a background thread, so every reader locks the list first.
	/// </summary>
	public readonly List<string> Received = new List<string>();
	/// <summary>
	/// The raw query string of the upgrade request, leading '?' included; the chat tests check the
	/// user and product ids in it.
	/// </summary>
	public string Query { get; private set; }
	public string Url { get; }
	WebSocket ws;
	/// <summary>
	/// The namespace the client joined, such as "/chat", kept so Emit can address events to it; it
	/// stays null until the client sends its namespace connect.
	/// </summary>
	string nsp;

	public ChatSocketServer()
	{
		// The port comes from TestServer.FreePort, so parallel test classes do not collide on one
		// listener prefix.
		Url = "http://127.0.0.1:" + TestServer.FreePort();
		listener.Prefixes.Add(Url + "/");
		listener.Start();
		// Serve runs in the background so the constructor returns at once; the game connects
		// later, when the test calls PowerConnect.
		Task.Run(Serve);
	}

	/// <summary>
	/// Each call sends one complete text frame; endOfMessage is true, so the client never sees a
	/// split packet.
	/// </summary>
	Task Send(string text) => ws.SendAsync(Encoding.UTF8.GetBytes(text), WebSocketMessageType.Text, true, CancellationToken.None);

	// The game's one client: the Engine.IO open packet and the default namespace, then pings, the namespace join and events.
	async Task Serve()
	{
		HttpListenerContext ctx;
		// Stopping the listener in Dispose makes GetContextAsync throw, and the catch ends Serve
		// quietly when no client ever connected.
		try { ctx = await listener.GetContextAsync(); } catch { return; }
		Query = ctx.Request.Url.Query;
		ws = (await ctx.AcceptWebSocketAsync(null)).WebSocket;
		// Engine.IO packet 0 is the handshake. The empty upgrades list keeps the client on
		// WebSocket, and with pingInterval 25000 ms and pingTimeout 60000 ms it pings well within
		// a test's lifetime.
		await Send("0{\"sid\":\"s1\",\"upgrades\":[],\"pingInterval\":25000,\"pingTimeout\":60000}");
		// Socket.IO packet 40 with no namespace confirms the default namespace, which a Socket.IO
		// 2 client expects before it joins its own.
		await Send("40");
		// Large frames arrive in several chunks. The builder below joins the chunks until
		// EndOfMessage, so one packet is never handled in pieces.
		var buffer = new byte[65536];
		var text = new StringBuilder();
		while (ws.State == WebSocketState.Open)
		{
			WebSocketReceiveResult r;
			// A closed or aborted socket throws here, and Serve just ends, so a test's teardown
			// cannot fault the background task.
			try { r = await ws.ReceiveAsync(buffer, CancellationToken.None); } catch { return; }
			text.Append(Encoding.UTF8.GetString(buffer, 0, r.Count));
			if (!r.EndOfMessage) continue;
			string p = text.ToString();
			text.Clear();
			// Engine.IO ping "2" gets pong "3". A namespace join such as "40/chat,?uid=1" becomes
			// nsp "/chat": Substring(2) drops "40", and the split cuts at the first ',' or '?'.
			// The reply "40/chat," confirms the join. For an event such as
			// "42/chat,[\"initialize\"]", only "[\"initialize\"]" is stored.
			if (p == "2") await Send("3");
			else if (p.StartsWith("40/")) { nsp = p.Substring(2).Split(',', '?')[0]; await Send("40" + nsp + ","); }
			else if (p.StartsWith("42")) lock (Received) Received.Add(p.Substring(p.IndexOf('[')));
		}
	}

	// An event of the server on the game's namespace.
	public void Emit(string ev, params object[] args) => Send("42" + nsp + "," + JsonSerializer.Serialize(new object[] { ev }.Concat(args))).Wait();

	/// <summary>
	/// Stopping the listener also ends a Serve still waiting for its client. An open WebSocket is
	/// left to the client side to close.
	/// </summary>
	public void Dispose() { listener.Stop(); }
}

/// <summary>
/// Builds screens by reflection the way their prefabs would be wired, and reaches private fields by
/// name, so tests can drive the UI without scene assets.
/// </summary>
static class SocialScreens
{
	// A screen as its prefab holds it: a child object for each empty public or serialized object field.
	internal static T Wired<T>(GameObject go = null) where T : Component
	{
		// A RectTransform is added up front because UI components expect one. With no object
		// given, a new one named after the type is made; when one is given, an existing T on it is
		// reused.
		go = go ?? new GameObject(typeof(T).Name, typeof(RectTransform));
		T c = go.GetComponent<T>() ?? go.AddComponent<T>();
		// Walks from T up through its base types and stops at MonoBehaviour. DeclaredOnly means
		// each level lists just its own fields, so inherited private fields are reached too and
		// none is visited twice.
		for (Type t = typeof(T); t != typeof(MonoBehaviour); t = t.BaseType)
			foreach (FieldInfo f in t.GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly))
			{
				// A field is skipped when it is neither public nor marked [SerializeField], when
				// it already holds a live Unity object, or when it is not a GameObject or a
				// concrete Component type. The && groups bind before the ||. The != uses Unity's
				// object equality, so a destroyed reference counts as empty and gets refilled.
				if (!f.IsPublic && !f.IsDefined(typeof(SerializeField)) || f.GetValue(c) as UnityEngine.Object != null || !(f.FieldType == typeof(GameObject) || typeof(Component).IsAssignableFrom(f.FieldType) && !f.FieldType.IsAbstract)) continue;
				// The child is named after the field, so tests and Transform.Find can locate it by
				// that name.
				GameObject child = new GameObject(f.Name, typeof(RectTransform));
				child.transform.SetParent(go.transform);
				// A GameObject field takes the child itself. A Component field takes the component
				// the child already has, such as its RectTransform for a Transform field, or else
				// a newly added one. Only direct fields are filled; the new child's own fields are
				// not wired in turn.
				f.SetValue(c, f.FieldType == typeof(GameObject) ? (object)child : child.GetComponent(f.FieldType) ?? child.AddComponent(f.FieldType));
			}
		return c;
	}

	/// <summary>
	/// Reads a public or private instance field by name. A name that does not exist makes GetField
	/// return null, and the call then throws instead of returning a default.
	/// </summary>
	internal static T Get<T>(object o, string name) => (T)o.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance).GetValue(o);
	/// <summary>
	/// Writes a field by name, with the same lookup rule as Get, for state the code under test
	/// keeps private.
	/// </summary>
	internal static void Field(object o, string name, object value) => o.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance).SetValue(o, value);
	/// <summary>
	/// Transform.Find takes a slash path relative to the canvas, so "OkPopup(Clone)/Content/Text"
	/// reaches a grandchild; it returns null while the popup is not yet instantiated.
	/// </summary>
	internal static Transform OnCanvas(string name) => Singleton<GameUIManager>.Instance.Canvas.transform.Find(name);
}

/// <summary>
/// Each test gets a fresh scene, chat socket server and connected chat manager from the
/// constructor, and asserts on what reaches the server's Received list.
/// </summary>
public class ChatSendTests : GameTest
{
	/// <summary>
	/// xUnit builds a new instance per test, so every test has its own server and Received list.
	/// </summary>
	readonly ChatSocketServer server = new ChatSocketServer();
	readonly GameChatManager chat;
	/// <summary>
	/// Reads the singleton on each access, so it always reflects the current scene's chat database.
	/// </summary>
	static ChatDataBase Db => Singleton<ChatDataBase>.Instance;

	public ChatSendTests()
	{
		GameManager gm = Program.BuildScene();
		// Steps the game loop up to 10 times until the scene has started; the chat settings below
		// are set after that.
		StepUntil(() => gm.IsStarted, 10);
		// The chat object of the scene; the chat server's address and the player (1, tutorial done) come from the login.
		GameObject obj = new GameObject("ChatObj");
		// All six social controllers go on one object, which is handed to the chat manager's
		// ChatObj field before it connects.
		foreach (Type t in new[] { typeof(FriendController), typeof(GroupController), typeof(GuildApiController), typeof(LogfeedController), typeof(UserDetailController), typeof(GroupInfoController) })
			obj.AddComponent(t);
		chat = Singleton<GameChatManager>.Instance;
		Field(chat, "ChatObj", obj);
		// Points the chat client at the local server; the product id "p1" then shows up as pid=p1
		// in the connection query.
		gm.GameData.SetChatURL(server.Url);
		gm.GameData.SetChatProductID("p1");
		// The user id is set by reflection as a long, and the connection query then carries it as
		// uid=1.
		Field(gm.GameData.userData, "id", 1L);
		Field(gm.GameData.userData, "tutorial", 99);
		chat.PowerConnect();
		// Connect only starts the socket, so the constructor waits until the manager reports it is
		// connecting before any test runs.
		Wait(() => chat.IsConnecting());
	}

	/// <summary>
	/// The chat manager is destroyed first, while the server still listens, and the server is
	/// stopped last.
	/// </summary>
	public override void Dispose() { UnityEngine.Object.DestroyImmediate(chat); base.Dispose(); server.Dispose(); }

	// The first event of that name that reached the server, as its JSON array.
	string Sent(string ev)
	{
		string found = null;
		// The search pattern includes the closing quote, so "get_initial_data" cannot match a
		// longer event name that starts the same way. The lock is needed because Serve appends on
		// another thread. Calling twice returns the same first entry, which is how the
		// initial-data test checks both ends of one packet.
		Wait(() => { lock (server.Received) found = server.Received.FirstOrDefault(r => r.StartsWith("[\"" + ev + "\"")); return found != null; });
		return found;
	}

	[Fact]
	public void ConnectingLogsInAndAsksForTheInitialData()
	{
		// The query is read once the WebSocket upgrade has arrived, which the constructor's wait
		// for a connecting manager allows for.
		Assert.Contains("uid=1", server.Query);
		Assert.Contains("pid=p1", server.Query);
		Assert.Equal("[\"initialize\"]", Sent("initialize"));
		Assert.Equal("[\"set_login_status\",1]", Sent("set_login_status"));
		// Both asserts inspect the same first get_initial_data packet: its two leading "0"
		// arguments, and its end.
		Assert.StartsWith("[\"get_initial_data\",\"0\",\"0\",", Sent("get_initial_data"));
		Assert.EndsWith(",\"{}\",\"{}\"]", Sent("get_initial_data"));  // no guild timestamp: empty guild and guild-system maps
	}

	[Fact]
	public void EndedInviteToARoomWithAnEmojiNameShowsAsEnded()
	{
		GroupInviteMessageController invite = Wired<GroupInviteMessageController>();
		// The flag is cleared first, so only Init can have turned it on for an ended battle
		// invite.
		Get<GameObject>(invite, "limitOverObj").SetActive(false);
		// The name goes through JSON with a surrogate-pair escape, so the invite is parsed with a
		// character outside the basic plane.
		string message = "{\"name\":\"room1/Raid \\ud83d\\ude00\",\"creator\":\"5\",\"limit\":\"3\",\"pass\":0,\"quest_type\":\"0\",\"event_type\":\"0\",\"n_id\":\"1\",\"quest_id\":\"1\"}";
		invite.Init(new MessageData { type = CHAT_TYPE.GROUP_END_BATTLE_INVITE, id = "78", num = "4", message = message }, new FriendData { id = 5 });
		Assert.True(Get<GameObject>(invite, "limitOverObj").activeSelf);
	}

	[Fact]
	public void FriendChatSendButtonSendsTheTypedMessage()
	{
		FriendChatUIController ui = Wired<FriendChatUIController>();
		ui.Init(new FriendData { id = 5, userName = "Aki" }, () => { });
		InputField input = Get<InputField>(ui, "inputField");
		input.text = "hello";
		// The send button is invoked directly, as a click would. The server should then get the
		// friend id as a string, followed by the text.
		Get<Button>(ui, "sendButton").onClick.Invoke();
		Assert.Equal("[\"send_friend_message\",\"5\",\"hello\"]", Sent("send_friend_message"));
		// A successful send empties the input field.
		Assert.Equal("", input.text);
	}

	[Fact]
	public void CreatingAGroupSendsItsSettingsAndOpensItOnceTheServerListsIt()
	{
		GroupData opened = null;
		// The callback records the group the controller opens, so the test can wait on it.
		chat.ctrlGroup.openGroupChatUI = g => opened = g;
		chat.ctrlGroup.CreateNewGroup("Raiders", new List<string> { "5", "6" }, true, false, new List<int> { 2 }, "Weekly raids");
		// The two flags true, false go out as 1 and 0; the names, member ids and the int list keep
		// their JSON types.
		Assert.Equal("[\"create_group\",\"Raiders\",[\"5\",\"6\"],1,0,[2],\"Weekly raids\"]", Sent("create_group"));

		// The group is opened only after both server events have arrived: the created id and then
		// a group list holding it.
		server.Emit("group_created", "77");
		server.Emit("group_list_received", "500", new { update = new[] { new { id = "77", name = "Raiders", role = "1" } } });
		Wait(() => opened != null);
		// Role "1" in the server's list comes back as GROUP_ROLE.MANAGER on the opened group.
		Assert.Equal(GROUP_ROLE.MANAGER, opened.role);
		Assert.Equal("[\"get_group_member\",\"77\"]", Sent("get_group_member"));
	}

	/// <summary>
	/// The room code follows the chat type: a friend is 1, a group and a group battle invite are
	/// both 2, and a guild is 3. The other fields are the message num "12", reason key "3" and the
	/// typed text.
	/// </summary>
	[Theory]
	[InlineData(CHAT_TYPE.FRIEND, "5", "[\"send_report\",1,\"5\",\"12\",\"3\",\"rude\"]")]
	[InlineData(CHAT_TYPE.GROUP, "78", "[\"send_report\",2,\"78\",\"12\",\"3\",\"rude\"]")]
	[InlineData(CHAT_TYPE.GROUP_BATTLE_INVITE, "78", "[\"send_report\",2,\"78\",\"12\",\"3\",\"rude\"]")]
	[InlineData(CHAT_TYPE.GUILD, "90", "[\"send_report\",3,\"90\",\"12\",\"3\",\"rude\"]")]
	public void ReportingAMessageSendsItsRoomAndReason(CHAT_TYPE room, string roomId, string expected)
	{
		// Aki (5) is a friend, a member of group 78 and of the player's guild 90.
		var aki = new { id = "5", name = "Aki", online = "1", deleted = "0", role = "3" };
		server.Emit("friend_list_received", "100", new { update = new[] { aki } });
		server.Emit("group_member_received", new { id = "78", name = "Raiders", members = new[] { aki } });
		server.Emit("guild_list_received", "600", new { update = new[] { new { id = "90", name = "Dawn", role = "0" } } });
		server.Emit("guild_member_received", new { id = "90", name = "Dawn", members = new[] { aki } });
		// The server events are handled on the game's side asynchronously, so the test waits until
		// the guild membership has arrived before it builds the popup.
		Wait(() => Db.MyGuild != null && Db.MyGuild.memberCount == 1);
		// Only reason key "3" exists, so it is the reason the popup sends.
		Db.SetReportType(LitJson.JsonMapper.ToObject("{\"3\":\"Spam\"}"));

		ReportPopupController report = Wired<ReportPopupController>();
		// The popup needs a user row prefab, so one is provided through its private userPre field.
		Field(report, "userPre", Wired<FriendListBase>().gameObject);
		report.Init(new MessageData { type = room, id = roomId, senderId = "5", num = "12", message = "..." });
		Get<InputField>(report, "inputFieldText").text = "rude";
		Get<Button>(report, "reportButton").onClick.Invoke();
		Assert.Equal(expected, Sent("send_report"));
	}

	[Fact]
	public void ServerConfirmationOfAReportShowsTheOkPopup()
	{
		// The chat screen's OK popup prefab: a title, a text under Content and a button root.
		GameObject ok = new GameObject("OkPopup", typeof(RectTransform));
		foreach (string path in new[] { "TitleText", "Content", "Content/Text", "BtnRoot" })
			new GameObject(path.Split('/').Last(), typeof(RectTransform), path == "BtnRoot" ? typeof(Button) : typeof(Text)).transform.SetParent(path == "Content/Text" ? ok.transform.Find("Content") : ok.transform);
		// The OK popup prefab reaches the chat code through ChatUIObject.OkPopup, which is wired
		// before the server event.
		Wired<ChatUIObject>().OkPopup = ok;
		// report_sended carries no arguments; the popup then opens on the canvas as a clone of the
		// prefab.
		server.Emit("report_sended");
		Wait(() => OnCanvas("OkPopup(Clone)") != null);
		Assert.Equal("通報しました", OnCanvas("OkPopup(Clone)/Content/Text").GetComponent<Text>().text);
	}

	// The profile prefab is loaded blank from Resources, so the flow stops once the popup is put up.
	[Fact]
	public void UserDetailRequestOpensTheProfileWithTheServersAnswer()
	{
		chat.ctrlUserDetail.GetUserDetail(5, PROFIEL_TYPE.NORMAL);
		// The user id is sent as the number 5, unlike the string ids of the other chat events.
		Assert.Equal("[\"get_user_detail\",5]", Sent("get_user_detail"));
		// The cast to object passes the array as one argument. Without it, the anonymous-type
		// array converts to object[] through array covariance and would fill the params list
		// itself, spreading its elements into separate arguments.
		server.Emit("receive_user_detail", (object)new[] { new { id = "5", name = "Aki", multi_rank = "12" } });
		Wait(() => OnCanvas("UserProfilePopup(Clone)") != null);
	}

	[Theory]
	[InlineData(10, "[\"set_event_status\",\"ev1\",1]")]
	[InlineData(0, null)]
	public void AcceptingAFriendRequestOnTheProfileAnswersItUnlessTheFriendListIsFull(int friendMax, string expected)
	{
		// A limit of 0 means the friend list counts as full, so accepting must send nothing.
		Singleton<UserDataController>.Instance.FriendMaxNum = friendMax;
		GameObject chatUI = new GameObject("ChatUI", typeof(RectTransform));
		// ChatUIController and ChatUIObject share one object, as on the chat screen; the focus
		// controller stands alone.
		Wired<ChatUIController>(chatUI);
		Wired<ChatUIObject>(chatUI);
		Wired<GroupFocusController>();
		// The profile prefab: the popup with its user and unit panels; Aki leads with unit 9101.
		UserProfielPopupController profile = Wired<UserProfielPopupController>();
		Wired<UserProfielInfoController>(profile.gameObject);
		Wired<UnitProfielInfoController>(profile.gameObject);
		// The master data for unit 9101 is needed because the unit panel looks up Aki's leading
		// unit by id.
		CacheManager.UnitMasterData["9101"] = new UnitDataModel { id = 9101, name = "Ann", job_id = 1, rarity = 3 };
		CacheManager.UnitCommandMasterData["9101"] = new Dictionary<string, UnitCommandDataModel>();
		var aki = new UserDetailData { id = 5, userName = "Aki" };
		aki.unit.unitId = 9101;
		profile.Init(aki, PROFIEL_TYPE.FRIEND_INVITE, "ev1");
		Get<Button>(profile, "friendInviteOKButton").onClick.Invoke();
		// A fixed number of steps is used, because in the full-list case nothing is ever sent and
		// there is nothing to wait for.
		for (int i = 0; i < 30; i++) { Host.Step(); Thread.Sleep(5); }
		lock (server.Received) Assert.Equal(expected, server.Received.FirstOrDefault(r => r.Contains("set_event_status")));
		// Unity's == treats a destroyed object as null. With expected null (list full), the
		// profile must still exist and both sides are true; when the answer is sent, the profile
		// is destroyed and both sides are false.
		Assert.Equal(expected == null, profile != null);
	}

	[Fact]
	public void ProfileBuiltWithoutAUnitCameraClosesWithItsCloseButton()
	{
		UserProfielPopupController profile = Wired<UserProfielPopupController>();
		Wired<UserProfielInfoController>(profile.gameObject);
		Wired<UnitProfielInfoController>(profile.gameObject);
		// Clearing the wired camera checks that the profile builds and closes without one.
		profile.unitCamera = null;
		CacheManager.UnitMasterData["9101"] = new UnitDataModel { id = 9101, name = "Ann", job_id = 1, rarity = 3 };
		CacheManager.UnitCommandMasterData["9101"] = new Dictionary<string, UnitCommandDataModel>();
		var aki = new UserDetailData { id = 5, userName = "Aki" };
		aki.unit.unitId = 9101;
		profile.Init(aki, PROFIEL_TYPE.NORMAL);
		Host.Step();

		Get<Button>(profile, "closeButton").onClick.Invoke();
		// Up to 120 steps pass until the close has destroyed the popup, which then compares equal
		// to null.
		StepUntil(() => profile == null, 120);
	}
}

/// <summary>
/// Each test sets up a scene with the player (1) as master of guild 90, and fakes the API through
/// TestServer. Forms the server receives are collected in posted.
/// </summary>
public class GuildScreenTests : GameTest
{
	readonly TestServer server = new TestServer();
	/// <summary>
	/// Each request body is parsed as a URL-encoded form; Posted reads from the first one.
	/// </summary>
	readonly List<System.Collections.Specialized.NameValueCollection> posted = new List<System.Collections.Specialized.NameValueCollection>();
	readonly GameManager gm;

	public GuildScreenTests()
	{
		gm = Program.BuildScene();
		StepUntil(() => gm.IsStarted, 10);
		gm.GameData.SetServerPath(Json("{'api_url':'http://game.example/'}"));
		Field(gm.GameData.userData, "id", 1L);
		// The icon material has no shader, which is enough for icon setup to run.
		gm.GameUI.IconMaterial = new Material((Shader)null);
		CacheManager.IconsMasterData["1"] = new IconsDataModel { id = 1 };
		CacheManager.GuildPolicyMasterData["1"] = new GuildPolicyDataModel { id = 1, name = "Casual" };
		CacheManager.GuildActivityMasterData["1"] = new GuildActivityDataModel { id = 1, name = "Nights" };
		// The player (1) is master of guild 90 with Aki (5) and Ben (6); its base (facility 1) needs 800 more points.
		gm.GameData.SetData(Json("{'data':{'guild':" + Guild(3, 2, Member(1, "Me", 1), Member(5, "Aki", 0), Member(6, "Ben", 0)) + "}}"));
	}

	public override void Dispose() { base.Dispose(); server.Dispose(); }

	/// <summary>
	/// Every single quote becomes a double quote, so the data in these literals cannot hold an
	/// apostrophe.
	/// </summary>
	static LitJson.JsonData Json(string s) => LitJson.JsonMapper.ToObject(s.Replace('\'', '"'));
	static string Member(long id, string name, int role) => "{'user_id':" + id + ",'icon_id':1,'role':" + role + ",'contribute_point':0,'user_name':'" + name + "','multi_rank':3,'last_login_time':'2024-05-01 10:00:00','favorite_type':1}";
	/// <summary>
	/// Guild(num, baseLevel, members) varies only the member count, base level and member list. The
	/// one facility keeps contribute_point 4200 against next_contribute_point 5000.
	/// </summary>
	static string Guild(int num, int baseLevel, params string[] members) => "{'id':90,'name':'Dawn','icon_id':1,'introduction':'','master_user':1,'master_user_name':'Me','user_num':" + num + ",'user_max':30,'policy':1,'active_time':1,'approve':1,'guild_base_id':1,'created_time':'2024-05-01 10:00:00','member':[" + string.Join(",", members) + "],"
		+ "'facility':[{'id':1,'name':'Base','comment':'','open_flag':1,'level':" + baseLevel + ",'unlock_level':1,'max_level':10,'contribute_point':4200,'next_contribute_point':5000,'unlock_comment':''}]}";
	static string Request(long id, long user, string name) => "{'id':" + id + ",'user_id':" + user + ",'guild_id':90,'type':1,'value':'','status':0,'user_data':" + Member(user, name, 0) + "}";

	/// <summary>
	/// Registers an answer for an API path. The returned body wraps data in returnCode; the tests
	/// use "0" for success and "12" for a refusal.
	/// </summary>
	void On(string path, string code, string data) => server.On(path, body => { lock (posted) posted.Add(System.Web.HttpUtility.ParseQueryString(body)); return ("{'returnCode':'" + code + "','data':" + data + "}").Replace('\'', '"'); });
	/// <summary>
	/// Only the first recorded request is read, so each test's first call to the server is the one
	/// checked.
	/// </summary>
	string[] Posted(params string[] keys) => keys.Select(k => posted[0][k]).ToArray();

	// The guild top screen behind the popups, as the guild scene holds it.
	static GuildTopController Top() { GuildTopController top = Wired<GuildTopController>(); Singleton<GuildObjects>.Instance.GuildTopObj = top.gameObject; return top; }

	// A member row prefab: its job icon loads through an asset loader.
	static GameObject Row<T>() where T : Component { T row = Wired<T>(); (typeof(T).GetField("JobIcon")?.GetValue(row) as Component)?.gameObject.AddComponent<UIAssetLoadController>(); return row.gameObject; }

	/// <summary>
	/// Runs a private coroutine method by name; the caller passes the result to StartCoroutine.
	/// Null entries in args stand for optional arguments, such as callbacks.
	/// </summary>
	static IEnumerator Private(object o, string name, params object[] args) => (IEnumerator)o.GetType().GetMethod(name, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(o, args);

	// The applicant list of the guild base popup, with Cid's request (501).
	static GuildApplicantListController Applicants()
	{
		// The guild top screen is registered first, as the popup flows expect it in GuildObjects.
		Top();
		var list = Wired<GuildApplicantListController>();
		list.ListBase = Row<GuildApplicantListBaseController>();
		var request = new GuildRequestData();
		request.Set(Json(Request(501, 7, "Cid")));
		list.Init(new List<GuildRequestData> { request }, () => { });
		return list;
	}

	// The confirmation and result popups are loaded blank from Resources: the test starts what the confirm button starts, and the flow stops at the result popup.
	[Theory]
	[InlineData(GuildRequestStatus.Approve, "1")]
	[InlineData(GuildRequestStatus.UnApprove, "2")]
	public void ConfirmedApplicantDecisionIsSentForThePlayersGuild(GuildRequestStatus decision, string status)
	{
		var list = Applicants();
		On("api/guild/request/set/status", "0", "{'guild':" + Guild(4, 2, Member(1, "Me", 1)) + ",'request':[]}");
		// The null third argument is passed as the private Approve method's last parameter.
		list.StartCoroutine(Private(list, "Approve", list.GuildRequestDataList[0], (int)decision, null));
		Wait(() => OnCanvas("Popup01Medium(Clone)") != null);
		// The decision maps to a status string: Approve to "1", UnApprove to "2"; the guild id
		// comes from the player's guild data.
		Assert.Equal(new[] { "90", "501", status }, Posted("guild_id", "request_id", "status"));
		// On success, the guild in the answer replaces the player's guild data, so user_num
		// becomes 4.
		Assert.Equal(4, gm.GameData.userGuildData.Data.user_num);
	}

	[Fact]
	public void RefusedApplicantDecisionListsTheServersRemainingRequests()
	{
		var list = Applicants();
		// A refusal still carries a request list, and the popup takes it as the new applicant
		// list.
		On("api/guild/request/set/status", "12", "{'request':[" + Request(502, 8, "Dan") + "]}");
		list.StartCoroutine(Private(list, "Approve", list.GuildRequestDataList[0], (int)GuildRequestStatus.Approve, null));
		Wait(() => list.GuildRequestDataList.Count == 1 && list.GuildRequestDataList[0].id == 502);
		// One more step lets the rows be rebuilt from the new list before they are read.
		Host.Step();
		Assert.Equal(new[] { "Dan" }, list.Content.GetComponentsInChildren<GuildApplicantListBaseController>().Select(r => r.UserNameText.text));
	}

	[Fact]
	public void GuildCreateFormSendsItsSettingsAndClosesTheRequestScreen()
	{
		var requests = Wired<GuildRequestPopupController>();
		var form = Wired<GuildCreatePopupController>();
		form.Init(requests);
		// The introduction input is tied to its text component, as in the prefab.
		form.GuildIntroductionInput.textComponent = form.GuildIntroductionText;
		form.GuildNameInput.text = "Dawn";
		form.GuildIntroductionInput.text = "Friendly folk";
		On("api/guild/create", "0", "{}");
		form.GuildCreateBtn.onClick.Invoke();
		// Success destroys both the form and the request screen; Unity's == then reports both as
		// null.
		Wait(() => requests == null && form == null);
		// Without other choices, policy, active time, approval and icon are all sent as "1".
		Assert.Equal(new[] { "Dawn", "Friendly folk", "1", "1", "1", "1" }, Posted("name", "introduction", "policy", "active_time", "approve", "icon"));
	}

	[Fact]
	public void RefusedGuildCreateKeepsTheFormAndTheRequestScreenOpen()
	{
		var requests = Wired<GuildRequestPopupController>();
		var form = Wired<GuildCreatePopupController>();
		form.Init(requests);
		form.GuildIntroductionInput.textComponent = form.GuildIntroductionText;
		form.GuildNameInput.text = "Dawn";
		On("api/guild/create", "12", "{'error':'name taken'}");
		form.GuildCreateBtn.onClick.Invoke();
		// After the refusal is posted and the loading window is gone, 60 more steps show that
		// neither screen closes later.
		Wait(() => posted.Count > 0 && Get<GameObject>(Singleton<GameUIManager>.Instance.ctrlLoading, "LoadingWindow") == null);
		Host.Step(60);
		Assert.True(form != null && requests != null);
	}

	[Theory]
	[InlineData("Dawn", "1")]
	[InlineData("", "-1")]
	public void GuildSearchSendsAndKeepsTheFiltersAndListsTheResults(string name, string nameFlag)
	{
		var requests = Wired<GuildRequestPopupController>();
		requests.ListBase = Row<GuildRequestListBaseController>();
		// The empty-result message object needs a Text, which the wiring does not add for a plain
		// GameObject field.
		requests.NonGuildRequestObj.AddComponent<Text>();
		var search = Wired<GuildSearchPopupController>();
		search.Init(requests);
		search.input.text = name;
		On("api/guild/search", "0", "{'search_result':[" + Guild(3, 2) + "]}");
		search.GuildSearchBtn.onClick.Invoke();
		Wait(() => search == null);
		Host.Step();
		// An empty name is sent with name_flag "-1" and "Dawn" with "1"; the three other filters
		// are "-1".
		Assert.Equal(new[] { name, nameFlag, "-1", "-1", "-1" }, Posted("name", "name_flag", "policy", "active_time", "approve"));
		// The search name is stored under the login id followed by "UnionSearchName", so the next
		// search starts from it.
		Assert.Equal(name, PlayerPrefs.GetString(gm.GameData.GetLoginId() + "UnionSearchName"));
		Assert.Equal(new[] { "Dawn" }, requests.Content.GetComponentsInChildren<GuildRequestListBaseController>().Select(r => r.GuildNameText.text));
	}

	[Fact]
	public void ExpellingAMemberSendsTheKickAndRebuildsTheActionList()
	{
		Top();
		var action = Wired<GuildMemberActionPopupController>();
		action.ListBase = Row<GuildMemberListBaseController>();
		var board = Wired<GuildMemberPopupController>();
		board.ListBase = Row<GuildMemberListBaseController>();
		action.Init(board, GuildMemberListType.Expulsion);
		Func<string[]> rows = () => action.Content.GetComponentsInChildren<GuildMemberListBaseController>().Select(r => r.UserNameText.text).ToArray();
		// The expulsion list shows Aki and Ben but not the player.
		Assert.Equal(new[] { "Aki", "Ben" }, rows());
		var check = Wired<GuildMemberCheckPopupController>();
		check.JobIcon.gameObject.AddComponent<UIAssetLoadController>();
		// member[1] is Aki, the second member in the guild data, so the kick goes to user 5.
		check.Init(action, gm.GameData.userGuildData.Data.member[1], GuildMemberListType.Expulsion);
		On("api/guild/kick/user", "0", "{'guild':" + Guild(2, 2, Member(1, "Me", 1), Member(6, "Ben", 0)) + "}");
		check.OKBtn.onClick.Invoke();
		// The list is rebuilt from the answer's guild, which no longer has Aki.
		Wait(() => rows().SequenceEqual(new[] { "Ben" }));
		Assert.Equal(new[] { "90", "5" }, Posted("guild_id", "kick_user_id"));
	}

	[Fact]
	public void AppointingASubMasterAPlainMemberSendsTheMembersRole()
	{
		// Aki starts with role 2 here, so appointing changes her role.
		gm.GameData.SetData(Json("{'data':{'guild':" + Guild(3, 2, Member(1, "Me", 1), Member(5, "Aki", 2), Member(6, "Ben", 0)) + "}}"));
		Top();
		var action = Wired<GuildMemberActionPopupController>();
		action.ListBase = Row<GuildMemberListBaseController>();
		var board = Wired<GuildMemberPopupController>();
		board.ListBase = Row<GuildMemberListBaseController>();
		action.Init(board, GuildMemberListType.Appointment);
		var check = Wired<GuildMemberCheckPopupController>();
		check.JobIcon.gameObject.AddComponent<UIAssetLoadController>();
		check.Init(action, gm.GameData.userGuildData.Data.member[1], GuildMemberListType.Appointment);
		On("api/guild/role/set", "0", "{'guild':" + Guild(3, 2, Member(1, "Me", 1), Member(5, "Aki", 0), Member(6, "Ben", 0)) + "}");
		// Turning the member toggle on selects the plain-member role.
		check.MemberToggle.isOn = true;
		check.OKBtn.onClick.Invoke();
		Wait(() => posted.Count > 0);
		Assert.Equal(new[] { "5", "0" }, Posted("set_user_id", "role"));  // a plain member is role 0, as the guild's other screens read it
	}

	// The first row (Aki) of the member action popup in appointment or expulsion mode.
	static GuildMemberListBaseController ActionRow(GuildMemberListType type)
	{
		Top();
		var action = Wired<GuildMemberActionPopupController>();
		action.ListBase = Row<GuildMemberListBaseController>();
		var board = Wired<GuildMemberPopupController>();
		board.ListBase = Row<GuildMemberListBaseController>();
		action.Init(board, type);
		// Returns the first row, which is Aki, since the player is not listed.
		return action.Content.GetComponentsInChildren<GuildMemberListBaseController>()[0];
	}

	// Both confirmation popups send to the server's root and then rebuild the action list.
	[Theory]
	[InlineData(GuildMemberListType.Appointment)]
	[InlineData(GuildMemberListType.Expulsion)]
	public void FailedMemberActionShowsNoCompletionPopup(GuildMemberListType type)
	{
		GuildMemberListBaseController row = ActionRow(type);
		MonoBehaviourCustom confirm;
		if (type == GuildMemberListType.Appointment) { var p = Wired<GuildAppointmentPopupController>(); p.Init(row); confirm = p; }
		else { var p = Wired<GuildExplusionPopupController>(); p.Init(row); confirm = p; }
		// An empty path answers at the server's root, where both confirmation popups send.
		On("", "12", "{'error':'not allowed'}");
		confirm.StartCoroutine(Private(confirm, type.ToString()));
		// The wait ends when a completion popup appears or the confirmation is destroyed; the
		// assert then requires that none appeared.
		Wait(() => GameObject.Find("Popup01Midium(Clone)") != null || confirm == null);
		Assert.Null(GameObject.Find("Popup01Midium(Clone)"));
		// Exactly one request reached the server, at the root path.
		Assert.Equal(new[] { "" }, server.Requests);
	}

	[Fact]
	public void PolicyChangeDialogListsThePolicies()
	{
		// The master data is static and shared between tests, so the added policy is removed in
		// finally.
		CacheManager.GuildPolicyMasterData["2"] = new GuildPolicyDataModel { id = 2, name = "Hardcore" };
		try
		{
			var dialog = Wired<GuildChangePolicyController>();
			dialog.Content.name = "Grid";
			var row = Wired<GuildCreatePolicySettingListBaseController>();
			// The toggle's row gets a sound player on the same object.
			row.thisToggle.gameObject.AddComponent<CriButtonSoundPlayer>();
			dialog.ListBase = row.gameObject;
			dialog.Init(id => { });
			var rows = dialog.Content.GetComponentsInChildren<GuildCreatePolicySettingListBaseController>();
			Assert.Equal(new[] { "Casual", "Hardcore" }, rows.Select(r => r.thisText.text));
			// Only the first policy's toggle is on.
			Assert.Equal(new[] { true, false }, rows.Select(r => r.thisToggle.isOn));
		}
		finally { CacheManager.GuildPolicyMasterData.Remove("2"); }
	}

	[Fact]
	public void ClaimingAGuildMissionSendsItAndShowsTheReward()
	{
		// Guild missions 11 (the special slot) and 12, 50 gems each.
		gm.GameData.missionData.SetMissoinInstance(Json("[" + string.Join(",", new[] { 11, 12 }.Select(id => "{'id':" + id + ",'title':'Hunt','comment':'','progress':3,'progress_max':3,'status':1,'schedule_type':3,'asset_type':1,'asset_id':0,'asset_count':50}")) + "]"));
		Singleton<GuildObjects>.Instance.MissionReceivePopup = Wired<GuildMissionGetPopupController>().gameObject;
		var row = Wired<GuildMissionUIBase>();
		row.iconImage.AddComponent<RawImage>();
		row.iconImage.AddComponent<AssetIconLoader>();
		row.Setup(Wired<GuildMissionUIController>(), new MissionUIData { id = 12, MissionType = (int)MISSION_TYPE.GUILD, missionName = "Hunt", status = 1, num = "3", maxNum = "3" });
		// The row shows the reward count from mission 12's data.
		Assert.Equal("50", row.numText.text);
		On("api/mission/receive", "0", "{'over_flag':0,'receive_message':'50 gems'}");
		row.getRewardButton.OnClick.Invoke();
		GuildMissionGetPopupController popup = null;
		Wait(() => (popup = Singleton<GameUIManager>.Instance.Canvas.GetComponentInChildren<GuildMissionGetPopupController>()) != null);
		// A guild mission claim is sent with mtype "4" and the mission id.
		Assert.Equal(new[] { "4", "12" }, Posted("mtype", "mid"));
		// The result text is the mission name with a fixed suffix, then a line break and the
		// server's receive_message.
		Assert.Equal("Huntの達成報酬\n50 gems", Get<Text>(popup, "resultText").text);
	}

	[Fact]
	public void AFailedGuildMissionClaimClosesTheLoadingWindow()
	{
		On("api/mission/receive", "12", "{}");
		var row = Wired<GuildMissionUIBase>();
		// The loading window is opened first, so the wait below shows the failure path closes it
		// and re-enables the back button.
		Singleton<GameUIManager>.Instance.ctrlLoading.MakeSmallLoadingWindow(LoadingController.LoadType.Connect);
		row.StartCoroutine(row.GetRewardConnect(7, (int)MISSION_TYPE.GUILD, (rate, isOver, message) => { }));
		Wait(() => posted.Count > 0);
		Wait(() => Get<GameObject>(Singleton<GameUIManager>.Instance.ctrlLoading, "LoadingWindow") == null && Singleton<BackButtonManager>.Instance.GetEneble());
	}

	/// <summary>
	/// DAILY and DAILY_SP both go out as "1", WEEKLY_SP as "2" and GUILD_SP as "4".
	/// </summary>
	[Theory]
	[InlineData(MISSION_TYPE.DAILY, "1")]
	[InlineData(MISSION_TYPE.DAILY_SP, "1")]
	[InlineData(MISSION_TYPE.WEEKLY_SP, "2")]
	[InlineData(MISSION_TYPE.GUILD_SP, "4")]
	public void MissionClaimsAreSentUnderTheServersMissionType(MISSION_TYPE type, string mtype)
	{
		On("api/mission/receive", "0", "{'over_flag':1}");
		bool? over = null;
		var row = Wired<GuildMissionUIBase>();
		row.StartCoroutine(row.GetRewardConnect(7, (int)type, (rate, isOver, message) => over = isOver));
		Wait(() => over != null);
		Assert.Equal(mtype, posted[0]["mtype"]);
		// over_flag 1 in the answer reaches the callback as isOver true.
		Assert.True(over);
	}

	/// <summary>
	/// Four digit columns; index 0 is the thousands digit and index 3 the units.
	/// </summary>
	static T[] Digits<T>() where T : Component => Enumerable.Range(0, 4).Select(_ => new GameObject("Digit", typeof(RectTransform)).AddComponent<T>()).ToArray();

	[Fact]
	public void LaboDonationIsCappedByThePlayersPointsAndRefreshesTheGuildTop()
	{
		GuildTopController top = Top();
		Field(gm.GameData.userData, "contributePoint", 300L);
		var labo = Wired<GuildLaboUpdatePopupController>();
		labo.ColNumUpBtn = Digits<Button>();
		labo.ColNumDownBtn = Digits<Button>();
		labo.ColNumText = Digits<Text>();
		labo.Init(gm.GameData.userGuildData.Data.facility[1], Wired<GuildLaboUIController>());
		// With 300 points, the hundreds button gives 100, 200, 300, and the fourth press stays at
		// 300, so the text reads "0300".
		for (int i = 0; i < 4; i++) labo.ColNumUpBtn[2].onClick.Invoke();
		Assert.Equal("0300", string.Concat(labo.ColNumText.Select(t => t.text)));
		// The thousands button is disabled, since one step there would exceed the 300 points.
		Assert.False(labo.ColNumUpBtn[0].interactable);
		On("api/guild/facility/upgrade", "0", "{'guild':" + Guild(3, 3, Member(1, "Me", 1)) + "}");
		labo.ServicesBtn.onClick.Invoke();
		Wait(() => top.GuildBaseLvText.text == "ベース Lv.3");
		// The point is the chosen 300, with the facility's current 4200 points and level 2.
		Assert.Equal(new[] { "90", "1", "300", "4200", "2" }, Posted("guild_id", "facility_id", "point", "facility_point", "facility_level"));
	}

	[Fact]
	public void TreasureBoxResetRefillsTheBoxFromTheAnswer()
	{
		var box = Wired<GuildTreasureBoxConfController>();
		box.IconObj = Wired<GuildTreasureBoxIconController>().gameObject;
		// The 4 given here is the schedule id that Reset posts later.
		box.Init(new List<BoxInfoData>(), 3, 10, 4, 0, null);
		Assert.True(box.BoxResetBtn.interactable);
		On("api/guild/treasure/reset", "0", "{'remaining_count':10,'max_remaining_count':10,'gold_remaining_flag':0,'message':'Reset','box_info':[{'index':1,'box_grade':1,'asset_type_id':1,'asset_id':0,'asset_count':5,'remaining':10,'max_remaining':10}]}");
		// Reset is started with schedule 4 and no callbacks.
		box.StartCoroutine(Private(box, "Reset", 4, null, null));
		Wait(() => box.RemainText.text == "10");
		Host.Step();
		Assert.Equal("4", posted[0]["schedule_id"]);
		// After the reset, the reset button is no longer interactable.
		Assert.False(box.BoxResetBtn.interactable);
		// The answer's one box entry, with asset_count 5, gives a single icon showing "×5".
		Assert.Equal(new[] { "×5" }, box.Content.GetComponentsInChildren<GuildTreasureBoxIconController>().Select(i => i.ValueText.text));
	}
}
