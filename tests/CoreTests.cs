// Tests of the core part: the start, the API client, storage, the master version check, scenes, popups, sound binds, push and helpers.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using LitJson;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Xunit.Abstractions;

/// <summary>
/// Each test builds the scene against its own TestServer and drives frames with the GameTest
/// helpers. Request bodies and "[Android]" log lines are recorded, so tests can check what was sent
/// to the server and to the native side.
/// </summary>
public class CoreTests : GameTest
{
	readonly TestServer server = new TestServer();
	/// <summary>
	/// Both lists are filled from callbacks: bodies by the server's handler, android by the log
	/// event. Every read and write locks the list.
	/// </summary>
	readonly List<string> bodies = new List<string>(), android = new List<string>();
	readonly ITestOutputHelper output;

	/// <summary>
	/// logMessageReceived is a static event. Without the removal in Dispose, it would keep calling
	/// this finished test's Log and output.
	/// </summary>
	public CoreTests(ITestOutputHelper o) { output = o; Application.logMessageReceived += Log; }

	public override void Dispose()
	{
		Application.logMessageReceived -= Log;
		server.Dispose();
		CacheManager.SoundVersionData.Clear();
		CacheManager.RaidDropMasterData.Clear();
		base.Dispose();
	}

	void Log(string m, string trace, LogType t)
	{
		// Lines starting with "[Android]" are the native calls the push test checks in order.
		if (m.StartsWith("[Android]")) lock (android) android.Add(m);
		// Exceptions logged by game code are sent to the test output with their trace, since they
		// would not fail the test by themselves.
		if (t == LogType.Exception) output.WriteLine(m + "\n" + trace);
	}

	/// <summary>
	/// Wraps the data in a returnCode "0" envelope. The body is recorded unescaped, so checks can
	/// look for plain "hash=" or "cmv=-1".
	/// </summary>
	void On(string path, string data) => server.On(path, b => { lock (bodies) bodies.Add(path + "?" + Uri.UnescapeDataString(b)); return "{\"returnCode\":\"0\",\"data\":" + data + "}"; });

	bool Sent(string path) { lock (server.Requests) return server.Requests.Any(r => r.EndsWith(path)); }

	// The root objects of the first scene, as the start program builds them.
	static GameManager Build()
	{
		GameManager gm = Program.BuildScene();
		StepUntil(() => gm.IsStarted, 10);
		return gm;
	}

	// The parts of the shared canvas prefab that a scene change uses: the canvas, its content layer and the footer menu.
	static void CanvasParts()
	{
		GameObject canvas = Singleton<GameUIManager>.Instance.Canvas;
		canvas.AddComponent<Canvas>();
		// Fill is applied to each added controller before the scene change uses it.
		Fill(canvas.AddComponent<UIController>());
		GameObject footer = new GameObject("Footer", typeof(RectTransform));
		footer.transform.SetParent(canvas.transform);
		Fill(footer.AddComponent<FooderController>());
	}

	[Fact]
	public void CoreStartChecksTheAppThenLogsInOnTheServerItNamesAndTakesTheUserToTheTitle()
	{
		// The check answer names another api_url ending in "v1/". The login then goes to that
		// path, which still reaches the test server, and hit_effect 0 turns the hit effect off.
		On("api/check/app", "{\"api_url\":\"http://api.example/v1/\",\"hit_effect\":0,\"damage_label\":1,\"screen_half\":0,\"graphic_half\":0,\"init_light_weight\":0}");
		On("api/user/login", "{\"title\":1}");
		GameManager gm = Build();
		CanvasParts();
		Assert.NotNull(gm.GameUI.ctrlPopup);
		Assert.Same(gm.transform.Find("Data").GetComponent<AppDataController>(), gm.GameData.appData);
		// The private id is set to 7 by reflection, so the final check has a known value to find
		// on Data.
		typeof(UserDataController).GetField("id", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(gm.GameData.userData, 7L);

		Button skip = Program.BuildLogo();

		// The player taps through both logos; the login's answer sends the game to the title.
		Wait(() => { skip.onClick.Invoke(); return gm.GameScene.nowSceneName == SCENE_NAME.Title && !gm.GameScene.isChanging; }, 600);
		lock (bodies)
		{
			Assert.Contains(bodies, b => b.StartsWith("api/check/app?") && b.Contains("hash="));
			Assert.Contains(bodies, b => b.StartsWith("api/user/login?") && b.Contains("login_id="));
		}
		Assert.True(Sent("v1/api/user/login"));
		Assert.False(gm.GameData.prefsData.BattlePrefs.isHitEffectActive);
		Assert.Equal("http://api.example/v1/", PlayerPrefs.GetString("LastConnectServer"));
		// The user's data sits on Data, which the scene change keeps.
		Assert.Equal(7L, Singleton<UserDataController>.Instance.Id);
	}

	/// <summary>
	/// Case 1: code 3 with data.error gives "E3". Case 2: code 9 with no data gives the code
	/// itself. Case 3: no route, so 404, the callback is not called and isTimeout is set.
	/// </summary>
	[Theory]
	[InlineData("{\"returnCode\":\"3\",\"data\":{\"error\":\"E3\"}}", "E3", true)]
	[InlineData("{\"returnCode\":\"9\"}", "9", true)]
	[InlineData(null, "404", false)]
	public void CoreDownloadReportsErrorAnswersAndFailures(string answer, string error, bool callback)
	{
		GameManager gm = Build();
		gm.GameData.SetServerPath(JsonMapper.ToObject("{\"api_url\":\"http://api.example/\"}"));
		if (answer != null) server.On("api/user/info", b => answer);
		bool called = false;
		NetworkManager.NetworkResponse nr = gm.Network.Download(gm.GameData.GetServerProgramPath() + "api/user/info", null, false, false, () => called = true);
		Wait(() => nr.IsDone);

		Assert.Contains(error, nr.Error);
		Assert.Equal(callback, called);
		Assert.Equal(answer == null, nr.isTimeout);
	}

	[Fact]
	public void CoreMasterCheckSendsTheGameToLoadingWhenATableIsMissing()
	{
		GameManager gm = Build();
		CanvasParts();
		gm.GameData.SetServerPath(JsonMapper.ToObject("{\"api_url\":\"http://api.example/\"}"));
		// The local versions are all 5 and the server answers with the same 5s. Only the unknown
		// table "core_test_table" can send the game to Loading.
		gm.GameMaster.SetVersion(5, 5, 5, 5, 5);
		On("api/check/version", "{\"masterVer\":5,\"assetVer\":5,\"shaderVer\":5,\"soundVer\":5,\"movieVer\":5,\"tables\":{\"core_test_table\":\"0\"}}");
		gm.StartCoroutine(gm.GameMaster.CheckVersion());
		Wait(() => gm.GameScene.nowSceneName == SCENE_NAME.Loading && !gm.GameScene.isChanging);

		lock (bodies) Assert.Contains(bodies, b => b.StartsWith("api/check/version?") && b.Contains("cmv=-1"));
		Assert.Equal("Loading", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
		// The master version stays 5 even though the request carried cmv=-1.
		Assert.Equal(5, gm.GameMaster.GetMasterVersion());
	}

	[Fact]
	public void CoreSceneChangeClearsTheOldSceneAndKeepsTheRoot()
	{
		GameManager gm = Build();
		CanvasParts();
		// Made before the change, so it belongs to the old scene. It must be gone after the change
		// while the GameManager survives.
		GameObject old = new GameObject("LogoObjects");
		gm.GameScene.ChangeScene(SCENE_NAME.Title);
		Wait(() => gm.GameScene.nowSceneName == SCENE_NAME.Title && !gm.GameScene.isChanging);

		Assert.Equal("Title", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
		Assert.Equal(SCENE_NAME.Logo, gm.GameScene.preSceneName);
		Assert.True(old == null);
		Assert.False(gm == null);
	}

	[Fact]
	public void CorePopupOpensOnTheCanvasAndClosesWithItsButton()
	{
		GameManager gm = Build();
		GameObject prefab = new GameObject("EventItemPopup", typeof(RectTransform));
		PopupObjects parts = Fill(prefab.AddComponent<PopupObjects>());
		// The close animation component is set so the negative button's close can run and finish.
		parts.closeAnim = prefab.AddComponent<OnEventWaitAnimator>();
		GameObject popup = gm.GameUI.ctrlPopup.OpenEventItemPop(prefab, gm.GameUI.Canvas.transform);
		Assert.Same(gm.GameUI.Canvas.transform, popup.transform.parent);

		popup.GetComponent<PopupObjects>().negativeBtn.onClick.Invoke();
		StepUntil(() => popup == null, 60);
		// After the close, the back button is enabled again. The prefab the popup was copied from
		// is not destroyed with it.
		Assert.True(Singleton<BackButtonManager>.Instance.GetEneble());
		Assert.False(prefab == null);
	}

	[Fact]
	public void CoreVoiceIsBoundOnceThroughTheBindQueue()
	{
		GameManager gm = Build();
		Directory.CreateDirectory(gm.GameData.GetPersistentDataPath() + "/Sound");
		// A 16-byte placeholder is enough for a file to exist at the path the voice bind reads.
		File.WriteAllBytes(gm.GameData.GetPersistentDataPath() + "/Sound/0012CharacterVoice.cpk", new byte[16]);
		var results = new List<string>();
		for (int i = 1; i <= 2; i++)
		{
			gm.StartCoroutine(Singleton<CriSoundInstaller>.Instance.BindAndLoad(12, e => results.Add(e)));
			// The calls run one after the other: the second starts only after the first reported.
			Wait(() => results.Count == i, 60);
		}

		Assert.Equal(new string[] { null, null }, results);
		// Both calls succeed with one entry in the bind list, so the second call reuses unit 12's
		// bind.
		Assert.Single(Singleton<BindManager>.Instance.cacheBindList);
		Assert.True(Singleton<BindManager>.Instance.ContainsBindIds(Singleton<CriSoundInstaller>.Instance.BindUnitDic[12].BindId));
	}

	[Fact]
	public void CoreVoiceBindRefusedAtTheBindLimitReachesTheCaller()
	{
		GameManager gm = Build();
		Directory.CreateDirectory(gm.GameData.GetPersistentDataPath() + "/Sound");
		File.WriteAllBytes(gm.GameData.GetPersistentDataPath() + "/Sound/0012CharacterVoice.cpk", new byte[16]);
		// 200 placeholder entries fill the bind list, so the next bind is refused.
		Singleton<BindManager>.Instance.cacheBindList.AddRange(Enumerable.Range(0, 200).Select(i => new BindManager.BindResponse()));
		string error = "none";
		gm.StartCoroutine(Singleton<CriSoundInstaller>.Instance.BindAndLoad(12, e => error = e));
		StepUntil(() => error != "none", 60);

		Assert.Equal("max bind", error);
	}

	// Unit voice, monster voice and emotion SE binds refused at the bind limit: two calls at once both hear of it, and a call once binds are freed binds.
	[Fact]
	public void CoreVoiceBindRefusedAtTheBindLimitIsBoundByTheNextCall()
	{
		GameManager gm = Build();
		string sound = gm.GameData.GetPersistentDataPath() + "/Sound/";
		Directory.CreateDirectory(sound);
		foreach (string file in new[] { "0012CharacterVoice.cpk", "mv0005.cpk", "se_joy.cpk" }) File.WriteAllBytes(sound + file, new byte[16]);
		CriSoundInstaller installer = Singleton<CriSoundInstaller>.Instance;
		var calls = new Func<UnityEngine.Events.UnityAction<string>, System.Collections.IEnumerator>[] {
			c => installer.BindAndLoad(12, c), c => installer.MonsterBindAndLoad(5, c), c => installer.BindUnitEmotion(1, "se_joy", (e, id, f) => c(e)) };
		List<BindManager.BindResponse> binds = Singleton<BindManager>.Instance.cacheBindList;
		binds.AddRange(Enumerable.Range(0, 200).Select(i => new BindManager.BindResponse()));

		foreach (var call in calls)
		{
			var results = new List<string>();
			gm.StartCoroutine(call(e => results.Add(e)));
			gm.StartCoroutine(call(e => results.Add(e)));
			// Both calls started together must each get the refusal. Neither may wait forever on
			// the other's failed bind.
			StepUntil(() => results.Count == 2, 60);
			Assert.All(results, e => Assert.Contains("max bind", e));
		}
		// Freeing the list lets each kind bind on its next call. Each reports null and ends up in
		// the bind list.
		binds.Clear();
		foreach (var call in calls)
		{
			string error = "none";
			gm.StartCoroutine(call(e => error = e));
			StepUntil(() => error != "none", 60);
			Assert.Null(error);
		}
		Assert.True(Singleton<BindManager>.Instance.ContainsBindIds(installer.BindUnitDic[12].BindId));
		Assert.True(Singleton<BindManager>.Instance.ContainsBindIds(installer.BindEnemyDic[5].BindId));
		Assert.True(Singleton<BindManager>.Instance.ContainsBindIds(installer.BindEmotionDic["se_joy"].BindId));
	}

	// Ult and gacha SE binds refused at the bind limit are not kept as scene binds, so the next skill SE bind still binds.
	[Fact]
	public void CoreSceneSeBindRefusedAtTheBindLimitLeavesLaterBindsWorking()
	{
		GameManager gm = Build();
		string sound = gm.GameData.GetPersistentDataPath() + "/Sound/";
		Directory.CreateDirectory(sound);
		foreach (string file in new[] { "uu0007_se.cpk", "Gacha1.cpk", "Gacha10.cpk", "GachaW.cpk", "ua0003_se.cpk" }) File.WriteAllBytes(sound + file, new byte[16]);
		CriSoundInstaller installer = Singleton<CriSoundInstaller>.Instance;
		List<BindManager.BindResponse> binds = Singleton<BindManager>.Instance.cacheBindList;
		binds.AddRange(Enumerable.Range(0, 200).Select(i => new BindManager.BindResponse()));
		int done = 0;
		gm.StartCoroutine(installer.BindUltSE(7, () => done++));
		gm.StartCoroutine(installer.BindGachaSE(() => done++));
		gm.StartCoroutine(installer.BindWeaponGachaSE(() => done++));
		// All three refused calls still finish and bump done, reaching 3, and none of them is left
		// in SceneBindList.
		StepUntil(() => done == 3, 60);
		Assert.Empty(installer.SceneBindList);

		binds.Clear();
		gm.StartCoroutine(installer.BindAllySkillSE(3, () => done++));
		StepUntil(() => done == 4, 60);
		// The ally skill SE for 3 binds once the list is cleared, and its file path is kept as a
		// scene bind.
		Assert.Contains(installer.SceneBindList, b => b.request.Path == sound + "ua0003_se.cpk");
	}

	[Fact]
	public void CorePushRegistersTheDeviceAfterTheUserData()
	{
		GameManager gm = Build();
		gm.GameData.SetServerPath(JsonMapper.ToObject("{\"api_url\":\"http://api.example/\"}"));
		On("api/user/getdata", "{\"user_data\":{\"user_friend_max\":45}}");
		// CheckFlg fetches the user data first. The native push calls follow, ending with the
		// device registration the wait looks for.
		gm.StartCoroutine(gm.CheckFlg());
		Wait(() => { lock (android) return android.Any(m => m.Contains("onCallRegistDevice")); });

		List<string> calls;
		// IndexOf + 1 drops the leading dot, so each kept entry starts at "onCall".
		lock (android) calls = android.Where(m => m.Contains(".onCall")).Select(m => m.Substring(m.IndexOf(".onCall") + 1)).ToList();
		// The GUID is set from the user id before the SDK is initialised, and the device is
		// registered last.
		Assert.Equal(new[] { "onCallSetGUID(" + gm.GameData.userData.Id + ")", "onCallInitaillize(YOUR_PNOTE_DEV_APP_ID, YOUR_PNOTE_DEV_SECRET_KEY, YOUR_PNOTE_DEV_SENDER_ID)", "onCallRegistDevice()" }, calls);
		Assert.True(Sent("api/user/getdata"));
	}

	/// <summary>
	/// Updates when the file is missing (case 1) or the stored "2" is older than the server's 3
	/// (case 2). Nothing updates when stored is equal or newer (3, 4) or when the server has no
	/// version for the file (case 5).
	/// </summary>
	[Theory]
	[InlineData(false, 3, "2", true)]
	[InlineData(true, 3, "2", true)]
	[InlineData(true, 3, "3", false)]
	[InlineData(true, 3, "4", false)]
	[InlineData(true, -1, "0", false)]
	public void CoreSoundFileIsDownloadedOnlyWhenMissingOrOlder(bool exists, int serverVersion, string stored, bool update)
	{
		GameManager gm = Build();
		string file = "0012CharacterVoice.cpk";
		Directory.CreateDirectory(gm.GameData.GetPersistentDataPath() + "/Sound");
		if (exists) File.WriteAllBytes(gm.GameData.GetPersistentDataPath() + "/Sound/" + file, new byte[1]);
		if (serverVersion >= 0) CacheManager.SoundVersionData[file] = (uint)serverVersion;
		PlayerPrefs.SetString(file, stored);

		Assert.Equal(update, Singleton<CriInstallManager>.Instance.checkUpdateVersion(file, CriInstallManager.InstallType.Sound));
	}

	[Fact]
	public void CoreCountdownAtZeroShowsTheExchangeCoverWhenNoOtherCoverIsSet()
	{
		EventTimeController timer = new GameObject("Row", typeof(RectTransform)).AddComponent<EventTimeController>();
		timer.timeText = new GameObject("Time", typeof(RectTransform)).AddComponent<Text>();
		timer.ExCangeCover = new GameObject("ExCangeCover", typeof(RectTransform));
		timer.ExCangeCover.SetActive(false);
		// Init with no time set counts from zero. After one step the text reads "0秒" and the
		// exchange cover shows.
		timer.Init();
		Host.Step();

		Assert.True(timer.ExCangeCover.activeSelf);
		Assert.Equal("0秒", timer.timeText.text);
	}

	[Fact]
	public void CoreDailyRaidCountdownReadsTheRaidsOwnSchedule()
	{
		GameManager gm = Build();
		var raid = new RaidEventData();
		raid.Set(JsonMapper.ToObject("{\"id\":5,\"name\":\"R\",\"file\":\"\",\"boss_hp\":1,\"kill_bonus\":0,\"time_limit\":0,\"position\":0,\"schedule_type\":3,"
			+ "\"schedule_value01\":3600,\"schedule_value02\":90000,\"schedule_value03\":0,\"raid_instance\":{},\"url\":\"\"}"));
		gm.GameData.eventData.raidEventData[5] = raid;
		GameObject row = new GameObject("Row", typeof(RectTransform));
		DateTime now = gm.GameData.GetCurrentDateTime();
		EventTimeManager.SetRaidEventTime(5, GameDataManager.EventType.Raid, row, new GameObject("Time", typeof(RectTransform)).AddComponent<Text>());

		// The expected value is 90000 − 3600 − seconds since midnight. For example, at 10:00:00
		// this is 90000 − 3600 − 36000 = 50400.
		Assert.Equal(90000 - 3600 - (now.Hour * 3600 + now.Minute * 60 + now.Second), row.GetComponent<EventTimeController>().setTime);
	}

	[Fact]
	public void CorePoolHandsBackAFreedEffectOnceTwentyAreMade()
	{
		GameObject prefab = Resources.Load<GameObject>("DashEffect");
		ObjectPool pool = Singleton<ObjectPool>.Instance;
		// Twenty instances of the effect are made before one is returned, as the test name
		// requires.
		List<GameObject> made = Enumerable.Range(0, 20).Select(i => pool.Instantiate(prefab)).ToList();
		// A delay of 0 hands the object back at once, and the next step deactivates it.
		pool.Destroy(made[5], 0f);  // its clip has ended
		StepUntil(() => !made[5].activeSelf, 5);

		// The next Instantiate gives back the freed object instead of making a twenty-first, and
		// the object is active again.
		Assert.Same(made[5], pool.Instantiate(prefab));
		Assert.All(made, o => Assert.True(o.activeSelf));  // none of those still playing is cut off
	}

	[Fact]
	public void CoreTutorialHintShownRightAfterTheLastOneClosesStaysUp()
	{
		GameManager gm = Build();
		PopupController popups = gm.GameUI.ctrlPopup;
		// Set puts a bare object in as the popup's TutoWindow2 prefab.
		Set(popups, "TutoWindow2", new GameObject("TutoWindow2", typeof(RectTransform)));
		popups.MakeTutoWindow2("1", "first", Vector3.zero);

		// The delete starts the first window's 0.3 second close. The second window is made at
		// once, before that close ends.
		popups.DeleteTutoWindow();
		popups.MakeTutoWindow2("2", "second", Vector3.zero);
		GameObject second = (GameObject)Get(popups, "tutoWindow");
		Host.Step(60);  // past the first one's 0.3 second close

		// The first window's delayed removal must not take the second window with it.
		Assert.False(second == null);
	}

	// The stamina recovery list (item 2 held, stamina 0 of 100) and its confirm popup; the server refuses the item's use.
	[Fact]
	public void CoreStaminaItemRefusedByTheServerLeavesItsConfirmPopupWorking()
	{
		GameManager gm = Build();
		gm.GameData.SetServerPath(JsonMapper.ToObject("{\"api_url\":\"http://api.example/\"}"));
		int asked = 0;
		// The handler runs on the server's side, so the count is updated with Interlocked. Every
		// call answers with code 3.
		server.On("api/item/stamina/use", b => { Interlocked.Increment(ref asked); return "{\"returnCode\":\"3\",\"data\":{\"error\":\"E3\"}}"; });
		gm.GameData.itemData.SetItemData(JsonMapper.ToObject("[{\"id\":2,\"active\":1,\"category_id\":0,\"name\":\"Heart\",\"comment\":\"\",\"value1\":0,\"value2\":0}]"));
		gm.GameData.userItemData.SetData(JsonMapper.ToObject("[{\"user_id\":\"7\",\"item_id\":\"2\",\"num\":\"1\",\"category_id\":\"0\",\"created_time\":\"\",\"updated_time\":\"\"}]"));
		// staminaMax is set to 100 while stamina stays at 0, so the item is offered.
		Set(gm.GameData.userData, "staminaMax", 100);
		PopupItemSelectController list = Fill(new GameObject("ItemSelect", typeof(RectTransform)).AddComponent<PopupItemSelectController>());
		list.enabled = false;  // its counts and icons are not what this test looks at
		list.UseButton = Enumerable.Range(0, 3).Select(i => new GameObject("Use" + i, typeof(RectTransform), typeof(Button))).ToArray();
		GameObject confirm = Resources.Load<GameObject>("CheckPopup");
		PopupObjects parts = Fill(confirm.AddComponent<PopupObjects>());
		parts.rawImage.gameObject.AddComponent<GetRawImageIcon>();
		list.CheckPopup = confirm;
		list.gameObject.AddComponent<PopupStaminaItem>().SetStaminaItem();
		list.UseButton[0].GetComponent<Button>().onClick.Invoke();
		// The confirm popup is the PopupObjects copy that is not the loaded prefab itself.
		Button yes = UnityEngine.Object.FindObjectsOfType<PopupObjects>().Single(p => p.gameObject != confirm).positiveBtn;

		yes.onClick.Invoke();
		// After the refusal the connection flag is cleared and the loading window is gone.
		Wait(() => asked == 1 && !gm.GameData.isConnect);
		Assert.True((GameObject)Get(gm.GameUI.ctrlLoading, "LoadingWindow") == null);
		yes.onClick.Invoke();  // the player tries again
		// A second press reaches the server again, so the refusal leaves the confirm button
		// working.
		Wait(() => asked == 2);
	}

	[Fact]
	public void CoreRaidRecommendsTheThirdNormalDropItsFirstSlotNames()
	{
		// The recommend slot says type 1, number 3. This names the third normal drop (type 4, id
		// 30), not the first slot's (2, 10).
		CacheManager.RaidDropMasterData["8"] = new RaidDropDataModel { recommend_drop_type1 = 1, recommend_drop_id1 = 3, dropitem1_type = 2, dropitem1_id = 10, dropitem3_type = 4, dropitem3_id = 30 };

		Assert.Equal(new[] { 4, 30 }, QuestRecommendDropController.GetRecommendDropItemID(0, 8, GameDataManager.QuestType.EVENTMULTIQUEST, 0, GameDataManager.EventType.Raid));
	}

	/// <summary>
	/// A value shorter than the length is zero-padded, so 7 with length 3 gives "007". A longer one
	/// is left whole, so 1234 stays "1234".
	/// </summary>
	[Theory]
	[InlineData(7, 3, "007")]
	[InlineData(1234, 2, "1234")]
	[InlineData(0, 2, "00")]
	public void CoreCompletePadsWithZeros(int value, int length, string expected) => Assert.Equal(expected, value.Complete(length));

	/// <summary>
	/// Minutes are not wrapped into hours: 3725 seconds is 62 × 60 + 5, which gives "62:05".
	/// </summary>
	[Theory]
	[InlineData(0, "00:00")]
	[InlineData(59, "00:59")]
	[InlineData(60, "01:00")]
	[InlineData(3725, "62:05")]
	public void CoreDigitalTimeIsMinutesAndSeconds(int seconds, string expected) => Assert.Equal(expected, seconds.GetDigitalTime());

	/// <summary>
	/// Only full-width digits change. The full-width letter "Ａ" is kept as it is.
	/// </summary>
	[Theory]
	[InlineData("１２３abc", "123abc")]
	[InlineData("Ａ０９", "Ａ09")]
	[InlineData("", "")]
	public void CoreHankakuConvertsOnlyFullWidthDigits(string text, string expected) => Assert.Equal(expected, text.ConvertToHankaku());

	/// <summary>
	/// Start and size count UTF-8 bytes. Each kana is 3 bytes, so bytes 3 to 8 give "いう". A range
	/// past the end is clipped, and a start past the end gives "".
	/// </summary>
	[Theory]
	[InlineData("abcdef", 1, 2, "bc")]
	[InlineData("abcdef", 2, 10, "cdef")]
	[InlineData("abc", 5, 1, "")]
	[InlineData("あいう", 3, 6, "いう")]
	public void CoreMidUtf8ByteClipsARangeRunningPastTheEnd(string text, int start, int size, string expected) => Assert.Equal(expected, text.MidUtf8Byte(start, size));

	/// <summary>
	/// The last line "abcd" has 4 characters, which is over the limit of 3, so the check is false.
	/// </summary>
	[Fact]
	public void CoreOneLineTextCheckRefusesAnOverLongLastLine() => Assert.False(ZalviNixExtensions.IsTextConfigOneLine("ab\nabcd", 3, 0));
}
