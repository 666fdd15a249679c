// Tests of the core's loaders and data: asset bundles, sound installs, the row queue, user data, the master registry, the back button,
// the wait queue, the carousel, the age list, the job gift board and guild raid unlocks.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using LitJson;
using UnityEngine;
using Xunit;

/// <summary>
/// Each test builds the scene through Program, drives frames with the GameTest stepping helpers,
/// and answers downloads from its own TestServer. The CacheManager tables used here are static and
/// are filled by hand, so Dispose clears them to keep one test's data out of the next.
/// </summary>
public class CoreLoaderTests : GameTest
{
	/// <summary>
	/// xUnit makes a new class instance for each test, so each test gets its own server and its own
	/// request list.
	/// </summary>
	readonly TestServer server = new TestServer();

	/// <summary>
	/// Clears every static CacheManager table the tests in this class write to. base.Dispose runs
	/// last, so the shared GameTest teardown comes after this class's own cleanup.
	/// </summary>
	public override void Dispose()
	{
		server.Dispose();
		CacheManager.AssetHashData.Clear();
		CacheManager.SoundVersionData.Clear();
		CacheManager.GiftMasterData.Clear();
		CacheManager.GiftMapMasterData.Clear();
		CacheManager.DimensionQuestMasterData.Clear();
		CacheManager.DimensionCategoryMasterData.Clear();
		CacheManager.DimensionKeyMasterData.Clear();
		base.Dispose();
	}

	/// <summary>
	/// Returns only once the manager reports IsStarted. The 10 passed to StepUntil bounds the wait,
	/// so a test never runs against a half-started scene.
	/// </summary>
	static GameManager Build()
	{
		GameManager gm = Program.BuildScene();
		StepUntil(() => gm.IsStarted, 10);
		return gm;
	}

	// The server paths as the check answer gives them, all on the local test server.
	void Paths(GameManager gm)
	{
		// The trailing slash is trimmed so that joining it with "/api/" does not give a double
		// slash.
		string url = server.Url.TrimEnd('/');
		gm.GameData.SetServerPath(JsonMapper.ToObject("{\"api_url\":\"" + url + "/api/\",\"asset_url\":\"" + url + "/assets\",\"sound_url\":\"" + url + "/sound/\"}"));
	}

	/// <summary>
	/// Locks the request list the server appends to while answering. EndsWith lets a test name a
	/// file or path without its host.
	/// </summary>
	bool Sent(string path) { lock (server.Requests) return server.Requests.Any(r => r.EndsWith(path)); }

	[Fact]
	public void AssetBundleIsDownloadedSavedAndCachedFromTheAssetServer()
	{
		GameManager gm = Build();
		Paths(gm);
		// The handler returns the body the bundle file must hold afterwards; the file check below
		// compares it exactly.
		server.On("assets/unit_0012.cpk", b => "bundle-bytes");
		// The hash from AssetHashData is the key under which the loaded bundle is kept in
		// AssetBundlesObjList, as the Same check shows.
		CacheManager.AssetHashData["unit_0012.cpk"] = "h12";
		// The name "unit/unit_0012" ends up saved and requested as "unit_0012.cpk": the folder
		// part is dropped and ".cpk" is used.
		NetworkManager.NetworkResponse res = Singleton<AssetBundleManager>.Instance.GetAssetBundle("unit/unit_0012", false, false);
		Wait(() => res.IsDone);

		Assert.Null(res.Error);
		Assert.Equal("bundle-bytes", File.ReadAllText(gm.GameData.GetPersistentDataPath() + "/AssetBundle/unit_0012.cpk"));
		Assert.NotNull(res.AssetBundle);
		Assert.Same(res.AssetBundle, Singleton<AssetBundleManager>.Instance.AssetBundlesObjList["h12"]);
		// Once the load ends, the queue count is back to zero and the check list is empty, so
		// nothing of this load stays pending.
		Assert.Equal(0, Singleton<AssetBundleManager>.Instance.QueueCount);
		Assert.Empty(Singleton<AssetBundleManager>.Instance.AssetBundlesListCheck);
	}

	/// <summary>
	/// Case 1: the stored file differs from the master hash and no hash is given, so it downloads.
	/// Case 2: the stored file matches, so no request is sent. Case 3: a non-empty given hash skips
	/// the download even though the stored file is stale.
	/// </summary>
	[Theory]
	[InlineData("old", false, true)]
	[InlineData("new", false, false)]
	[InlineData("old", true, false)]
	public void AssetBundleIsDownloadedOnlyWhenMissingOrChanged(string stored, bool givenHash, bool download)
	{
		GameManager gm = Build();
		Paths(gm);
		server.On("assets/unit_0013.cpk", b => "new");
		string dir = gm.GameData.GetPersistentDataPath() + "/AssetBundle/";
		Directory.CreateDirectory(dir);
		File.WriteAllText(dir + "unit_0013.cpk", "new");
		// The hash is taken while the file holds "new", which is the server's content. The file is
		// then overwritten with the case's stored text, so only "old" disagrees with the master
		// hash.
		CacheManager.AssetHashData["unit_0013.cpk"] = HashUtility.MD5(dir + "unit_0013.cpk");
		File.WriteAllText(dir + "unit_0013.cpk", stored);
		// The ".ab" name maps to the same "unit_0013.cpk" file. The last argument is "" unless the
		// case gives a hash.
		NetworkManager.NetworkResponse res = Singleton<AssetBundleManager>.Instance.GetAssetBundle("unit_0013.ab", false, false, 0, givenHash ? "given" : "");
		Wait(() => res.IsDone);

		Assert.Equal(download, Sent("unit_0013.cpk"));
		// When nothing is downloaded the stored text stays, even "old" in case 3. A bundle is
		// still returned in every case.
		Assert.Equal(download ? "new" : stored, File.ReadAllText(dir + "unit_0013.cpk"));
		Assert.NotNull(res.AssetBundle);
	}

	[Fact]
	public void AssetImageWhoseLoadEndsWithoutABundleShowsTheAssetErrorPopup()
	{
		GameManager gm = Build();
		Paths(gm);
		CacheManager.AssetHashData["banner_01.cpk"] = "hb";
		// The queue starts no row, so the test ends the download itself, without a bundle.
		AssetBundleQueue queue = Singleton<AssetBundleQueue>.Instance;
		// With no rows the queue starts no request, so the test can finish the waiting request
		// itself.
		queue.RowCount = 0;
		GameObject banner = new GameObject("Banner", typeof(RectTransform), typeof(UnityEngine.UI.RawImage));
		banner.transform.SetParent(gm.GameUI.Canvas.transform);
		banner.AddComponent<UIAssetLoadController>().Load("banner/banner_01");
		// Reads the queue's private waitingRequestQueue field through Get, to reach the request
		// the banner load queued.
		var waiting = (Queue<AssetBundleQueue.Request>)Get(queue, "waitingRequestQueue");
		StepUntil(() => waiting.Count == 1, 10);
		// The response is marked done without a bundle. This is the failure the image loader must
		// report.
		waiting.Peek().networkRequest.GetResponse().IsDone = true;
		// Ten frames let the loader see the finished response and open its error popup.
		for (int i = 0; i < 10; i++) Host.Step();

		Assert.True(GameObject.Find("Popup01Medium(Clone)") != null);
		// The failed load is still counted by the manager after the popup shows.
		Assert.Equal(1, Singleton<AssetBundleManager>.Instance.QueueCount);
	}

	[Fact]
	public void JobIconIsLoadedFromTheAssetServerIntoItsImage()
	{
		GameManager gm = Build();
		Paths(gm);
		server.On("assets/jo0007_mini_tex.cpk", b => "icon");
		CacheManager.AssetHashData["jo0007_mini_tex.cpk"] = "h7";
		GameObject icon = new GameObject("Icon", typeof(RectTransform));
		icon.transform.SetParent(gm.GameUI.Canvas.transform);
		UnityEngine.UI.RawImage image = icon.AddComponent<UnityEngine.UI.RawImage>();
		// Job 7 becomes the file "jo0007_mini_tex.cpk": the id is zero-padded to four digits. Its
		// hash "h7" is where the bundle ends up cached.
		icon.AddComponent<AssetIconLoader>().DownLoadJobIcon(image, 7);
		// The wait needs both conditions. The bundle must be cached and the queue empty, so the
		// file checks run after the load has fully ended.
		Wait(() => Singleton<AssetBundleManager>.Instance.AssetBundlesObjList.ContainsKey("h7") && Singleton<AssetBundleManager>.Instance.QueueCount == 0);

		Assert.True(File.Exists(gm.GameData.GetPersistentDataPath() + "/AssetBundle/jo0007_mini_tex.cpk"));
		Assert.True(Sent("assets/jo0007_mini_tex.cpk"));
	}

	/// <summary>
	/// Case 1 is a small 16-byte file. Case 2 is 5,000,001 bytes, so the body crosses five million
	/// bytes. A size of -1 registers no route, so the server answers 404.
	/// </summary>
	[Theory]
	[InlineData(16, null)]
	[InlineData(5000001, null)]
	[InlineData(-1, "404")]
	public void SoundFileIsInstalledFromTheSoundServer(int size, string error)
	{
		GameManager gm = Build();
		Paths(gm);
		const string file = "0099CharacterVoice.cpk";
		// No route is registered for a negative size, which is the source of the 404 in the error
		// case.
		if (size >= 0) server.On("sound/" + file, b => new string('x', size));
		CacheManager.SoundVersionData[file] = 4;
		// "none" marks "not called yet", because on success the callback passes null.
		string result = "none";
		gm.StartCoroutine(Singleton<CriInstallManager>.Instance.DownloadFile(file, CriInstallManager.InstallType.Sound, e => result = e));
		// Up to 600 for the wait, leaving room for the five-million-byte body.
		Wait(() => result != "none", 600);

		string path = gm.GameData.GetPersistentDataPath() + "/Sound/" + file;
		if (error == null)
		{
			Assert.Null(result);
			Assert.Equal(size, new FileInfo(path).Length);
			// On success the version from SoundVersionData (4) is stored in PlayerPrefs under the
			// file name, as text.
			Assert.Equal("4", PlayerPrefs.GetString(file));
		}
		else
		{
			Assert.Contains(error, result);
			Assert.False(File.Exists(path));
			// On failure no version is stored, so PlayerPrefs gives back its "" default.
			Assert.Equal("", PlayerPrefs.GetString(file));
		}
	}

	[Fact]
	public void MovieInstallThatFailsStoresNoVersion()
	{
		GameManager gm = Build();
		// Here server.Url is joined to "api/" and "movie/" without trimming, so this test depends
		// on the Url ending in a slash. No movie route exists, so the install gets a 404.
		gm.GameData.SetServerPath(JsonMapper.ToObject("{\"api_url\":\"" + server.Url + "api/\",\"movie_url\":\"" + server.Url + "movie/\"}"));
		// The AssetHashData entry supplies the version ("4") that the install would store; the
		// test checks that it is not stored.
		CacheManager.AssetHashData["op.usm"] = "4";
		string result = "none";
		gm.StartCoroutine(Singleton<CriMovieInstaller>.Instance.Install("op.usm", CriMovieInstaller.MovieType.OPENING, e => result = e));
		Wait(() => result != "none", 600);

		Assert.Contains("404", result);
		Assert.Equal("", PlayerPrefs.GetString("op.usm"));
	}

	[Fact]
	public void InstallQueueRunsItsRowsInTurnAndDropsCancelledRequests()
	{
		GameManager gm = Build();
		Paths(gm);
		server.On("sound/a.cpk", b => "a");
		server.On("sound/b.cpk", b => "b");
		CriInstallQueue queue = Singleton<CriInstallQueue>.Instance;
		// One row means only one request works at a time, so b waits behind a. That is why b can
		// still be cancelled before it starts.
		queue.RowCount = 1;
		var done = new List<string>();
		string dir = gm.GameData.GetPersistentDataPath() + "/Sound/";
		var a = new CriInstallQueue.Request(gm.GameData.GetSoundAssetPath(), dir, "a.cpk", r => done.Add("a"));
		var b = new CriInstallQueue.Request(gm.GameData.GetSoundAssetPath(), dir, "b.cpk", r => done.Add("b"));
		queue.Enqueue(a);
		queue.Enqueue(b);
		Assert.Equal(new[] { a }, queue.GetWorkingRequests());
		// b is cancelled while it is still waiting. The queue drops it instead of requesting it,
		// and b's callback never runs.
		b.Cancelled = true;
		Wait(() => done.Count == 1 && queue.GetWorkingRequests().Count == 0);
		// Ten more frames give a cancelled b the chance to start wrongly before the checks run.
		for (int i = 0; i < 10; i++) Host.Step();

		Assert.Equal(new[] { "a" }, done);
		Assert.True(File.Exists(dir + "a.cpk"));
		Assert.False(Sent("b.cpk"));
	}

	[Fact]
	public void UserDataAnswerFillsItemsQuestsAndVip()
	{
		GameManager gm = Build();
		Paths(gm);
		// Every number comes as a JSON string. user_quest is keyed first by difficulty ("2") and
		// then by quest id ("1001"), with status "3".
		server.On("api/user/getdata", b => "{\"returnCode\":\"0\",\"data\":{\"user_data\":{" +
			"\"user_item\":[{\"user_id\":\"7\",\"item_id\":\"30\",\"num\":\"12\",\"category_id\":\"1\",\"created_time\":\"\",\"updated_time\":\"\"}]," +
			"\"user_quest\":{\"2\":{\"1001\":\"3\"}}," +
			"\"user_vip\":{\"bonus_index\":\"4\"}}}}");
		NetworkManager.NetworkResponse nr = gm.Network.Download(gm.GameData.GetServerProgramPath() + "api/user/getdata", null, false, true);
		Wait(() => nr.IsDone);

		Assert.Null(nr.Error);
		Assert.Equal(12, gm.GameData.userItemData.GetUserItemData((ItemCategory)1, 30).num);
		// GetData takes the quest id first and the difficulty second. The quest sits under
		// difficulty 2.
		UserQuestData quest = gm.GameData.userQuestData.GetData("1001", "2");
		Assert.Equal(3, quest.status);
		Assert.Equal(2, quest.difficulty);
		// Difficulty 1 has no entry for quest 1001, so the lookup gives null.
		Assert.Null(gm.GameData.userQuestData.GetData("1001", "1"));
		Assert.Equal(4, gm.GameData.userVipData.Data.bonusIndex);
	}

	/// <summary>
	/// Case 4: a name that is not a master table does not block "all loaded", so only known tables
	/// that are not loaded make the answer false. Case 3: nothing is loaded, so asking for "area"
	/// is false.
	/// </summary>
	[Theory]
	[InlineData(new[] { "area" }, new[] { "area" }, true)]
	[InlineData(new[] { "area" }, new[] { "area", "map" }, false)]
	[InlineData(new string[0], new[] { "area" }, false)]
	[InlineData(new string[0], new[] { "no_such_table" }, true)]
	public void MasterTablesCountAsLoadedOnlyWhenEveryNamedOneIs(string[] loaded, string[] asked, bool expected)
	{
		// Initialize runs before the chosen tables are marked, so each case starts from the same
		// states.
		CacheManager.Initialize();
		foreach (string name in loaded) CacheManager.SetLoadState(name, CacheManager.LoadState.Loaded);

		Assert.Equal(expected, CacheManager.IsAllMasterLoaded(asked.ToList()));
		// With no list, every table counts, and no case loads them all, so the answer is false.
		Assert.False(CacheManager.IsAllMasterLoaded());
	}

	/// <summary>
	/// Two pushes with two targets. Normally top runs and then under. If top's object is destroyed,
	/// its entry is passed over, under runs first, and the second push runs nothing.
	/// </summary>
	[Theory]
	[InlineData(false, "top")]
	[InlineData(true, "under")]
	public void BackButtonRunsTheTopMostLiveTarget(bool destroyTop, string expected)
	{
		Build();
		BackButtonManager back = Singleton<BackButtonManager>.Instance;
		var ran = new List<string>();
		GameObject under = new GameObject("under"), top = new GameObject("top");
		back.SetEvent(under.AddComponent<BackTarget>(), () => ran.Add("under"));
		back.SetEvent(top.AddComponent<BackTarget>(), () => ran.Add("top"));
		if (destroyTop) UnityEngine.Object.DestroyImmediate(top);
		back.PushBackButton();
		back.PushBackButton();

		Assert.Equal(destroyTop ? new[] { "under" } : new[] { "top", "under" }, ran);
		Assert.Equal(expected, ran[0]);
	}

	[Fact]
	public void BackActionThatRemovesItsOwnEntryLeavesTheOneBelow()
	{
		Build();
		BackButtonManager back = Singleton<BackButtonManager>.Instance;
		var ran = new List<string>();
		back.SetEvent(new GameObject("under").AddComponent<BackTarget>(), () => ran.Add("under"));
		// The top action removes the last entry from inside its own run. The second push still
		// runs under, so that removal takes only top's own entry.
		back.SetEvent(new GameObject("top").AddComponent<BackTarget>(), () => { ran.Add("top"); back.DeleteLastEvent(); });
		back.PushBackButton();
		back.PushBackButton();

		Assert.Equal(new[] { "top", "under" }, ran);
	}

	[Fact]
	public void MasterLoadGoesOnPastATableWhoseFileIsMissing()
	{
		Build();
		CacheManager.Initialize();
		// Load runs over every table. The skin table's file is missing, so the skin table ends in
		// Error while a later table still loads.
		CacheManager.Load();

		Assert.Equal(CacheManager.LoadState.Error, CacheManager.GetLoadState(CacheManager.SkinMasterData));
		Assert.Equal(CacheManager.LoadState.Loaded, CacheManager.GetLoadState(CacheManager.ComebackBonusMasterData));
	}

	/// <summary>
	/// Yields one null per frame for the given count and then calls done. The action's result thus
	/// lands after that many steps.
	/// </summary>
	static System.Collections.IEnumerator Frames(int frames, Action done)
	{
		for (int i = 0; i < frames; i++) yield return null;
		done();
	}

	/// <summary>
	/// Stop on "hero" cuts the running action, so "first" never lands. Clear lets it finish. In
	/// both cases the next action under the same name still runs.
	/// </summary>
	[Theory]
	[InlineData(false)]
	[InlineData(true)]
	public void WaitQueueRunsTheNextActionAfterAStopOrAClear(bool clear)
	{
		NameQueue queue = new GameObject("Queue").AddComponent<NameQueue>();
		var ran = new List<string>();
		queue.Add("hero", Frames(3, () => ran.Add("first")));
		// One step leaves the first action mid-run (it needs three frames) when it is stopped or
		// cleared.
		Host.Step();
		if (clear) queue.Clear(); else queue.Stop("hero");
		for (int i = 0; i < 10; i++) Host.Step();
		queue.Add("hero", Frames(1, () => ran.Add("second")));
		for (int i = 0; i < 10; i++) Host.Step();

		Assert.Equal(clear ? new[] { "first", "second" } : new[] { "second" }, ran);
	}

	[Fact]
	public void CarouselStepRefusedAtItsLastItemGivesInputBack()
	{
		Build();
		// The stub input module is added to the scene's event system so the test can see whether
		// the carousel leaves input enabled.
		InputModule input = UnityEngine.EventSystems.EventSystem.current.gameObject.AddComponent<InputModule>();
		UnityEngine.UI.ScrollRect view = new GameObject("Carousel", typeof(RectTransform)).AddComponent<UnityEngine.UI.ScrollRect>();
		view.content = new GameObject("Content", typeof(RectTransform)).GetComponent<RectTransform>();
		view.content.SetParent(view.transform);
		for (int i = 0; i < 3; i++)
		{
			RectTransform item = new GameObject("Item" + i, typeof(RectTransform)).GetComponent<RectTransform>();
			// Three items of 100 by 100. The -100 passed to MoveImmediate is one item's width
			// toward the last item.
			item.sizeDelta = new Vector2(100, 100);
			item.SetParent(view.content);
		}
		ScrollCenterController carousel = view.gameObject.AddComponent<ScrollCenterController>();
		// Waits until the carousel reports it can move before the test moves it.
		StepUntil(carousel.GetMoveFlag, 60);
		// Jumps straight to item 2, the last of items 0 to 2, so MoveLeft has nowhere to go.
		carousel.MoveImmediate(2, -100f);
		carousel.MoveLeft();
		for (int i = 0; i < 30; i++) Host.Step();

		Assert.Equal(2, carousel.ObjNum);
		// After the refused step, input must be enabled again; otherwise the screen would stop
		// taking touches.
		Assert.True(input.enabled);
	}

	[Fact]
	public void AgeListRowPlacedOffScreenShowsWhenTheListIsDraggedToIt()
	{
		GameManager gm = Build();
		GameObject frame = new GameObject("AgeList", typeof(RectTransform));
		frame.transform.SetParent(gm.GameUI.Canvas.transform);
		AgeCheckSwipe swipe = frame.AddComponent<AgeCheckSwipe>();
		// The age check controller comes from the built scene.
		swipe.ctrlAgeCheck = UnityEngine.Object.FindObjectOfType<AgeCheckController>();
		swipe.SwipeTarget = new GameObject("Content", typeof(RectTransform));
		swipe.SwipeTarget.transform.SetParent(frame.transform);
		GameObject[] rows = new GameObject[2];
		for (int i = 0; i < 2; i++)
		{
			rows[i] = new GameObject("Row" + i, typeof(RectTransform));
			rows[i].transform.SetParent(swipe.SwipeTarget.transform);
			// Rows sit 600 apart (y 0 and -600). After one step the second row is off screen and
			// hidden.
			rows[i].transform.localPosition = new Vector3(0, -600 * i, 0);
			swipe.SetObj(rows[i]);
		}
		swipe.topObj = rows[0];
		swipe.bottomObj = rows[1];
		Host.Step();
		Assert.False(rows[1].activeSelf);

		var ped = new UnityEngine.EventSystems.PointerEventData(UnityEngine.EventSystems.EventSystem.current) { pointerId = 0 };
		swipe.OnBeginDrag(ped);
		// The drag begins at the default position and moves to y 600. This moves the content by
		// the 600 between the rows, which shows row 1 and hides row 0.
		ped.position = new Vector2(0, 600);
		swipe.OnDrag(ped);

		Assert.True(rows[1].activeSelf);
		Assert.False(rows[0].activeSelf);
	}

	[Theory]
	[InlineData(5, true)]
	[InlineData(4, false)]
	public void JobGiftNextToTheJobsStartNodeCanBeOpenedWithItsPoints(int points, bool expected)
	{
		GameManager gm = Build();
		// Gift category "1" has index 1 (id 101) and index 2 (id 102), and index 2 costs unlock_jp
		// 5.
		CacheManager.GiftMasterData["1"] = new Dictionary<string, GiftDataModel> { { "1", new GiftDataModel { id = 101, index = 1 } }, { "2", new GiftDataModel { id = 102, index = 2, unlock_jp = 5 } } };
		// Map 101 is the start node for job category 3 (start = 3), and its connect_id1 names
		// index 2.
		CacheManager.GiftMapMasterData["101"] = new GiftMapDataModel { id = 101, gift_index = 1, start = 3, division = 1, connect_id1 = 2 };
		CacheManager.GiftMapMasterData["102"] = new GiftMapDataModel { id = 102, gift_index = 2, division = 1 };
		// Board 1 is marked open, so its gifts are looked at.
		gm.GameData.jobcraftData.OpenBoardData.Add(1);
		// Job category 3 holds the case's points. With 5 points the neighbour costing 5 can be
		// opened; with 4 it cannot.
		gm.GameData.jobCategoryData.SetData(JsonMapper.ToObject("[{\"job_category_id\":\"3\",\"level\":\"1\",\"exp\":\"0\",\"point\":\"" + points + "\"}]"));

		Assert.Equal(expected, gm.GameData.jobCategoryData.CheckCanOpenJobGift());
	}

	[Fact]
	public void HardRaidFloorStaysLockedUntilItsNormalFloorIsCleared()
	{
		GameManager gm = Build();
		// Category 3 has Normal floors 1 and 2 (ids 11, 12) and Hard floors 1 and 2 (ids 21, 22).
		CacheManager.DimensionQuestMasterData["3"] = new Dictionary<string, DimensionQuestDataModel> {
			{ "11", new DimensionQuestDataModel { id = 11, floor = 1, name = "Normal 1" } }, { "12", new DimensionQuestDataModel { id = 12, floor = 2, name = "Normal 2" } },
			{ "21", new DimensionQuestDataModel { id = 21, hard_flag = 1, floor = 1, name = "Hard 1" } }, { "22", new DimensionQuestDataModel { id = 22, hard_flag = 1, floor = 2, name = "Hard 2" } } };
		CacheManager.DimensionCategoryMasterData["3"] = new DimensionCategoryDataModel { unlockitem_id = 1 };
		CacheManager.DimensionKeyMasterData["1"] = new DimensionKeyDataModel { name = "Key" };
		// The hard release flag is set so hard floors are subject to the unlock check at all.
		Singleton<Config>.Instance.serverConfig.dimension_hard_release_flag = true;
		gm.GameData.userGuildData.SetData(JsonMapper.ToObject("{\"id\":\"9\",\"name\":\"Union\",\"icon_id\":\"1\",\"introduction\":\"\",\"master_user\":\"7\",\"master_user_name\":\"Aki\",\"user_num\":\"1\"," +
			"\"user_max\":\"30\",\"policy\":\"0\",\"active_time\":\"0\",\"approve\":\"0\",\"guild_base_id\":\"1\",\"created_time\":\"\",\"dimension_quest_release\":{\"3\":[11,12,21,22]}}"));
		// Only 11 (Normal 1) and 21 (Hard 1) are marked "1" in the season, so quest 22 still lacks
		// Normal 2.
		gm.GameData.userGuildRaidQuestData.SetSeasonData(JsonMapper.ToObject("{\"3\":{\"11\":\"1\",\"21\":\"1\"}}"));

		Assert.Equal(UserGuildRaidQuestDataController.UnLockType.NOT_CLEAR, gm.GameData.userGuildRaidQuestData.CheckUnlockType(3, 22, 1));
		// Each condition line is coloured by its state: Normal 2, not cleared, gets ff3c00, and
		// Hard 1, cleared, gets 00ff3c.
		Assert.Equal("・<color=#ff3c00>Normal 2をクリア</color>\n・<color=#00ff3c>Hard 1をクリア</color>", gm.GameData.userGuildRaidQuestData.RequiredConditions(3, 22));
	}

	/// <summary>
	/// An empty component whose only job is to give the back-button targets an object that can be
	/// destroyed.
	/// </summary>
	public class BackTarget : MonoBehaviour { }
	/// <summary>
	/// Closes the generic wait queue over string names, such as "hero".
	/// </summary>
	public class NameQueue : WaitActionBase<string> { }
	/// <summary>
	/// Process is abstract on BaseInputModule, so this override exists only to allow the module to
	/// be added and checked.
	/// </summary>
	public class InputModule : UnityEngine.EventSystems.BaseInputModule { public override void Process() { } }
}
