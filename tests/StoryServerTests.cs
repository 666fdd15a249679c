// Tests of the story part's screens: tutorial routing, the opening movie, title, home load, options, recording settings, the web view, past stories and the solo map start.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Threading;
using LitJson;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Step = TutorialController.TutorialType;

/// <summary>
/// Base for story screen tests. It provides a local server with a log of what was sent, a list of
/// logged exceptions, and undo actions that put back static cache state once the test ends.
/// </summary>
public abstract class StoryServerTest : StoryTest
{
	protected readonly TestServer server = new TestServer();
	/// <summary>
	/// Each entry is "path?" followed by the unescaped request body. Sent searches these entries.
	/// </summary>
	readonly List<string> sent = new List<string>();
	protected readonly List<string> errors = new List<string>();
	/// <summary>
	/// Run in the order they were added, in Dispose, to restore what MastersLoaded and Cached
	/// changed in static caches.
	/// </summary>
	readonly List<Action> undo = new List<Action>();

	protected StoryServerTest() { Application.logMessageReceived += Log; }
	public override void Dispose() { server.Dispose(); undo.ForEach(a => a()); Application.logMessageReceived -= Log; base.Dispose(); }
	/// <summary>
	/// Only exceptions are kept. Wait reports them when it fails.
	/// </summary>
	void Log(string m, string trace, LogType t) { if (t == LogType.Exception) errors.Add(m + "\n" + trace); }

	// Answers a path with {"returnCode":"0","data":data}, keeping each request's body.
	protected void On(string path, string data = "{}") => server.On(path, b => { lock (sent) sent.Add(path + "?" + Uri.UnescapeDataString(b)); return Ok(data); });

	/// <summary>
	/// The path must be followed by "?", so "api/a" does not match a request to "api/ab". part is a
	/// plain substring: "val=3" would also match "val=30", and an empty part matches any request to
	/// the path.
	/// </summary>
	protected bool Sent(string path, string part = "") { lock (sent) return sent.Exists(s => s.StartsWith(path + "?") && s.Contains(part)); }

	// Frames with a short real-time pause, for waits on the local server; a failure shows the exceptions logged.
	protected new void Wait(Func<bool> done, int frames = 300)
	{
		// Each frame sleeps 2 ms before stepping, so 300 frames give the server at least 600 ms.
		for (int i = 0; i < frames && !done(); i++) { Thread.Sleep(2); Host.Step(); }
		Assert.True(done(), string.Join("\n", errors));
	}

	// The first scene's root objects as the start program builds them, with the canvas parts, pointed at the local server.
	protected GameManager Build()
	{
		GameManager gm = Program.BuildScene();
		StepUntil(() => gm.IsStarted, 10);
		CanvasParts();
		// The API address points at the local server, so every request the screens make goes to
		// the paths registered with On.
		gm.GameData.SetServerPath(JsonMapper.ToObject("{\"api_url\":\"" + server.Url + "\"}"));
		return gm;
	}

	// Every master table marked loaded, as after the master import.
	protected void MastersLoaded()
	{
		// Reaches the private static loadStates dictionary. Each entry's LoadState becomes the
		// enum value "Loaded", and its old value is saved for undo.
		foreach (object state in ((System.Collections.IDictionary)typeof(CacheManager).GetField("loadStates", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).Values)
		{
			FieldInfo f = state.GetType().GetField("LoadState");
			object old = f.GetValue(state);
			f.SetValue(state, Enum.Parse(f.FieldType, "Loaded"));
			undo.Add(() => f.SetValue(state, old));
		}
	}

	// An asset bundle already downloaded and cached under its hash.
	protected T Cached<T>(string file, T asset) where T : UnityEngine.Object
	{
		// The asset bundle is found by hash: the file name maps to "hash-" plus the name, and the
		// asset is stored under that hash. Undo removes the hash entry.
		CacheManager.AssetHashData[file] = "hash-" + file;
		undo.Add(() => CacheManager.AssetHashData.Remove(file));
		Singleton<AssetBundleManager>.Instance.AssetBundlesObjList["hash-" + file] = asset;
		return asset;
	}

	protected static GameSceneManager Scenes => Singleton<GameSceneManager>.Instance;

	protected static void InTutorial(Step step)
	{
		Singleton<UserDataController>.Instance.SetTutorial((int)step);
		// With the end time emptied, CheckTutorialFlg treats the set step as pending, as the route
		// test asserts.
		Set(Singleton<UserDataController>.Instance, "tutorialEndTime", "");
	}
}

public class TutorialRouteTests : StoryServerTest
{
	/// <summary>
	/// Each case gives a pending step, whether a cleared quest record exists, the scene that should
	/// open, and the step saved before it opens (NONE means no save).
	/// </summary>
	[Theory]
	[InlineData(Step.DOWNLOAD, false, SCENE_NAME.Adventure, Step.TUTO_SCENARIO_1)]
	[InlineData(Step.BATTLE_2, false, SCENE_NAME.Battle, Step.NONE)]
	[InlineData(Step.BATTLE_2, true, SCENE_NAME.Solo, Step.LVUP_START)]
	[InlineData(Step.OPENING, false, SCENE_NAME.Solo, Step.WORLD_1)]
	[InlineData(Step.MYPAGE_2, false, SCENE_NAME.Mypage, Step.NONE)]
	public void PendingTutorialStepOpensItsSceneSavingTheNextStepFirst(Step step, bool battleWon, SCENE_NAME scene, Step saved)
	{
		On("api/user/tutorial/set");
		Build();
		InTutorial(step);
		MastersLoaded();
		// With this quest record, BATTLE_2 goes on to Solo and saves LVUP_START instead of opening
		// Battle again.
		if (battleWon) Singleton<GameDataManager>.Instance.userQuestData.SetData(JsonMapper.ToObject("{\"1\":{\"1\":\"1\"}}"));

		Assert.True(Singleton<TutorialManager>.Instance.CheckTutorialFlg());
		Wait(() => Scenes.nowSceneName == scene && !Scenes.isChanging);

		// A save request carrying the next step's number is sent exactly when a step is expected.
		Assert.Equal(saved != Step.NONE, Sent("api/user/tutorial/set", "val=" + (int)saved));
	}

	[Theory]
	[InlineData(true, false, SCENE_NAME.Title, false)]
	[InlineData(false, true, SCENE_NAME.Solo, true)]
	[InlineData(false, false, SCENE_NAME.Other, false)]
	public void OpeningMovieLeadsOnWhenItEndsOrIsSkippedFromTheTitle(bool fromTitle, bool tutorial, SCENE_NAME next, bool saved)
	{
		On("api/user/tutorial/set");
		GameManager gm = Build();
		if (tutorial) InTutorial(Step.OPENING);
		gm.GameData.isTitleOpening = fromTitle;
		// A 16-byte file at the movie's path, so the opening player finds the file on the device.
		Directory.CreateDirectory(gm.GameData.GetPersistentDataPath() + "/Movie");
		File.WriteAllBytes(gm.GameData.GetPersistentDataPath() + "/Movie/" + OpMoviePlayer.OpMovieFileName, new byte[16]);
		OpMoviePlayer movie = Prefab<OpMoviePlayer>();
		movie.SceneFade = Ui("SceneFade", ":Animator");
		gm.Tutorial.TutoMoviePre = movie.gameObject;

		new GameObject("OpeningManager").AddComponent<OpeningManager>();
		// Waits for the cloned player to report Playing, which needs up to 120 frames.
		Wait(() => Find<OpMoviePlayer>("OpMoviePlayer(Clone)")?.status == CriManaPlayer.Status.Playing, 120);
		if (fromTitle)
		{
			Find<OpMoviePlayer>("OpMoviePlayer(Clone)").SkipTapArea.onClick.Invoke();
			// From the title, the skip tap starts a scene change within 25 frames.
			StepUntil(() => Scenes.isChanging, 25);
		}
		Wait(() => Scenes.nowSceneName == next && !Scenes.isChanging);

		// Only the tutorial case saves WORLD_1. The other cases go on without a request.
		Assert.Equal(saved, Sent("api/user/tutorial/set", "val=" + (int)Step.WORLD_1));
	}
}

public class TitleTests : StoryServerTest
{
	// The title scene: its objects, with the title screen built by TitleManager under the canvas's content layer.
	static TitleController Title()
	{
		TitleObjects objects = Fill(new GameObject("TitleObjects").AddComponent<TitleObjects>());
		objects.TitleLogoMat = objects.HalfTexMat = new Material((Shader)null);
		objects.TitleLogoSP1 = objects.TitleLogoSP2 = Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), Vector2.zero);
		objects.Title = Prefab<TitleController>().gameObject;
		new GameObject("TitleManager").AddComponent<TitleManager>();
		// TitleManager builds the title screen from the prefab. One extra frame lets it finish
		// setting itself up.
		StepUntil(() => Find<TitleController>("TitleController(Clone)") != null, 30);
		Host.Step();
		return Find<TitleController>("TitleController(Clone)");
	}

	/// <summary>
	/// -1 leaves the per-account key unset. An unset key or 0 counts as a first start and shows
	/// TapToStart with the policy; 1 shows TapToStart_02.
	/// </summary>
	[Theory]
	[InlineData(-1, true)]
	[InlineData(0, true)]
	[InlineData(1, false)]
	public void StartOnTheTitleMarksTheAccountStartedAndChecksTheVersion(int startedBefore, bool first)
	{
		On("api/check/version");
		Build();
		// The flag is stored per account, under the login id followed by a fixed suffix.
		string key = Singleton<GameDataManager>.Instance.GetLoginId() + "CheckTitleFirstLogin";
		if (startedBefore >= 0) PlayerPrefs.SetInt(key, startedBefore);
		TitleController title = Title();

		Assert.Equal(new[] { first, !first, first }, new[] { title.TapToStart.gameObject.activeSelf, title.TapToStart_02.gameObject.activeSelf, title.UserPoricy.activeSelf });
		(first ? title.TapToStart : title.TapToStart_02).onClick.Invoke();
		// Tapping start sends the version check with cmv=-1, and then the flag reads 1.
		Wait(() => Sent("api/check/version", "cmv=-1"), 200);

		Assert.Equal(1, PlayerPrefs.GetInt(key));
	}
}

public class OptionSettingTests : StoryServerTest
{
	// The option screen as its prefab holds it: seven buttons, the sound sliders and the voice switch.
	static OptionController Option()
	{
		GameObject screen = new GameObject("Option", typeof(RectTransform));
		// The screen stays inactive while its parts are filled in, so its components do not Awake
		// until activation.
		screen.SetActive(false);
		OptionController option = Fill(screen.AddComponent<OptionController>());
		option.ButtonEvent.ButtonList = new List<Button>();
		// Seven buttons, indexed by OptionController.ButtonType.
		for (int i = 0; i < 7; i++) option.ButtonEvent.ButtonList.Add(Part<Button>(option, "Button" + i));
		option.LoadVoice = new TogglePopup.ToggleObject { toggle = Part<Toggle>(option, "LoadVoice"), toggleAnimator = Part<Animator>(option, "Switch") };
		option.VOICE.fillRect = Part<Image>(option.VOICE, "Fill").rectTransform;
		screen.SetActive(true);
		Host.Step();
		return option;
	}

	[Fact]
	public void SoundVolumesSetOnTheOptionScreenAreSaved()
	{
		Build();
		OptionController option = Option();

		// Setting the slider values is enough. The three volumes come back from the "SoundData"
		// storage entry.
		option.BGM.value = 0.25f;
		option.SE.value = 0.5f;
		option.VOICE.value = 0.75f;

		CriSoundManager.SoundData saved = new CriSoundManager.SoundData();
		Storage.Load(saved, "SoundData");
		Assert.Equal(new[] { 0.25f, 0.5f, 0.75f }, new[] { saved.bgmVolume, saved.seVolume, saved.voiceVolume });
	}

	/// <summary>
	/// pushChat -1 marks a hidden row. After the first toggle is turned off, push1 becomes 0, and
	/// push3 keeps -1 in the request. With no change, no request is made.
	/// </summary>
	[Theory]
	[InlineData(1, true, "push1=0&push2=1&push3=1&push4=1&push5=1")]
	[InlineData(-1, true, "push1=0&push2=1&push3=-1&push4=1&push5=1")]
	[InlineData(1, false, null)]
	public void ChangedPushSettingsAreSentKeepingHiddenRowsHidden(int chat, bool change, string expected)
	{
		On("api/user/profile/set");
		Build();
		foreach (string f in new[] { "pushStamina", "pushInfo", "pushChat", "pushExperience", "pushGuildMessage" })
			Set(Singleton<UserDataController>.Instance, f, f == "pushChat" ? chat : 1);
		OptionController option = Option();
		TogglePopup prefab = Prefab<TogglePopup>();
		prefab.ToggleObjectList = new List<TogglePopup.ToggleObject>();
		// Each toggle sits in its own row object. The row's active state shows whether that
		// setting is offered.
		for (int i = 0; i < 5; i++) prefab.ToggleObjectList.Add(new TogglePopup.ToggleObject { toggle = Part<Toggle>(Part<RectTransform>(prefab, "Row" + i), "Toggle") });
		prefab.ButtonEvent.ButtonList = new List<Button> { Part<Button>(prefab, "Close") };
		option.PushPopupPrefab = prefab.gameObject;

		option.ButtonEvent.ButtonList[(int)OptionController.ButtonType.PushSetting].onClick.Invoke();
		StepUntil(() => Find<TogglePopup>("TogglePopup(Clone)") != null, 60);
		TogglePopup popup = Find<TogglePopup>("TogglePopup(Clone)");
		Host.Step();
		// Row 2 (chat) shows only when pushChat is not -1.
		Assert.Equal(chat != -1, popup.ToggleObjectList[2].toggle.transform.parent.gameObject.activeSelf);
		if (change) popup.ToggleObjectList[0].toggle.isOn = false;
		popup.ButtonEvent.ButtonList[0].onClick.Invoke();
		StepUntil(() => popup == null, 60);
		// Waits for the request only in the cases that expect one.
		Wait(() => expected == null || Sent("api/user/profile/set"), 60);

		Assert.Equal(expected != null, Sent("api/user/profile/set", expected ?? ""));
	}
}

public class NoticeTests : StoryServerTest
{
	[Fact]
	public void NoticeOpensTheWebViewOnItsPageForThePlayerAndClosesWithItsButton()
	{
		GameManager gm = Build();
		InfoController info = new GameObject("Controller").AddComponent<InfoController>();
		info.InfoPopup = Ui("Popup05WebView", "Root:Animator", "CloseBtn:Button", "WebViewArea");
		info.WebObject = Ui("WebView", ":WebViewManager");
		bool closed = false;

		// The close action sets closed, which lets the test check that closing the popup runs it.
		info.Open(new InfoController.Request { url = server.Url + "info", isStretch = true, waitAnimTime = 0.2f, closeAction = () => closed = true });
		StepUntil(() => WebMediator.IsVisible(), 30);
		// The page URL opened gets the escaped login id appended as login_id.
		Assert.Equal(server.Url + "info?login_id=" + Uri.EscapeDataString(gm.GameData.GetLoginId()), typeof(WebMediator).GetField("url", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null));
		Find<Button>("CloseBtn").onClick.Invoke();
		StepUntil(() => Find<Button>("CloseBtn") == null, 60);

		Assert.True(closed);
		Assert.False(WebMediator.IsVisible());
		// After the popup has closed, the back button is enabled again.
		Assert.True(Singleton<BackButtonManager>.Instance.GetEneble());
	}

	[Fact]
	public void NoticeGachaLinkSelectsTheLinkedGacha()
	{
		GameManager gm = Build();
		var link = new WebMediator.WebMediatorMessage { path = "/gacha" };
		link.args["id"] = "12";

		// A link message with path "/gacha" and id "12" selects gacha 12.
		InfoController.WebViewCallback(link);

		Assert.Equal(12, gm.GameData.prefsData.GachaPrefs.seletedGachaId);
	}

	/// <summary>
	/// Recording now leaves reservation 0, while a battle or gacha recording saves 1. Each detail
	/// text is checked only as a prefix.
	/// </summary>
	[Theory]
	[InlineData(OpenRecController.RecordType.Now, "今すぐ録画を開始します", 0)]
	[InlineData(OpenRecController.RecordType.Battle, "バトル開始時から", 1)]
	[InlineData(OpenRecController.RecordType.Gacha, "スカウト演出の", 1)]
	public void RecordSettingsAreKeptForTheAccountAndShownOnReopening(OpenRecController.RecordType type, string detail, int reserved)
	{
		GameManager gm = Build();
		// The voice setting is stored per account before the screen opens. The reopened screen
		// shows it switched on.
		PlayerPrefs.SetInt(gm.GameData.GetLoginId() + "OPENRECVoiceEnabled", 1);
		RecordSettingController prefab = Prefab<RecordSettingController>();
		RecordSettingController settings = UnityEngine.Object.Instantiate(prefab.gameObject).GetComponent<RecordSettingController>();
		settings.Init(null);

		settings.SetRecordType("録画", type);
		settings.SetBitRate("1500kbps", 1500000);
		settings.RecordBtn.onClick.Invoke();
		// The record button closes the settings screen. A new instance is then made to read back
		// what was saved.
		StepUntil(() => settings == null, 60);
		settings = UnityEngine.Object.Instantiate(prefab.gameObject).GetComponent<RecordSettingController>();
		settings.Init(null);

		Assert.Equal(reserved, PlayerPrefs.GetInt(gm.GameData.GetLoginId() + "OPENRECRecordReservation"));
		Assert.StartsWith(detail, settings.PlaceDetailText.text);
		// 30fps is shown although only the bit rate was set.
		Assert.Equal(new[] { "1500kbps", "30fps" }, new[] { settings.BitRateText.text, settings.FreamRateText.text });
		Assert.True(settings.VoiceRealCondition.isOn);
	}
}

public class PastStoryTests : StoryServerTest
{
	// Chapter 1 holds past story 1 ("Prologue"): quest 401 with scene 11 before and scene 12 after the battle.
	OtherPastStoryController PastStories(string records)
	{
		Build();
		Set(Singleton<UserDataController>.Instance, "lastWorldId", 1);
		if (records != "") Singleton<GameDataManager>.Instance.userQuestData.SetData(JsonMapper.ToObject(records));
		// Master data chain: facility "1" leads to story 10, which leads to quest 401. Past story
		// 1, "Prologue", points at story 40. Adventure scenes 11 and 12 belong to quest 401, and
		// scene 12 has bef_aft 1.
		Master(CacheManager.FacilityMasterData, "1", new FacilityDataModel { id = 10 });
		Master(CacheManager.StoryMasterData, "10", new StoryDataModel { id = 40, type = 1 });
		Master(CacheManager.QuestMasterData, "40", new QuestDataModel { id = 401 });
		Master(CacheManager.AdventurePastMasterData, "1", new AdventurePastDataModel { id = 1, story_id = 40, story_name = "Prologue" });
		Master(CacheManager.AdventureMasterData, "401", new AdventureDataModel { id = 11, quest_id = 401, chapter = 1 }, new AdventureDataModel { id = 12, quest_id = 401, chapter = 1, bef_aft = 1 });
		GameObject other = new GameObject("Other");
		// The other menu's object stays inactive, so its manager serves only as a reference for
		// the past-story screen.
		other.SetActive(false);
		OtherPastStoryController past = new GameObject("PastStory", typeof(RectTransform)).AddComponent<OtherPastStoryController>();
		past.CtrlOther = Fill(other.AddComponent<OtherManager>());
		AllChapterListController chapters = Prefab<AllChapterListController>();
		chapters.gameObject.AddComponent<OnEventWaitAnimator>();
		chapters.StoryChapterPre = Prefab<PastStoryButtonController>().gameObject;
		Part<Text>(chapters.StoryChapterPre.transform, "ChapterNameText");
		past.AllChapterListPre = chapters.gameObject;
		AllStoryListController scenes = Prefab<AllStoryListController>();
		scenes.gameObject.AddComponent<OnEventWaitAnimator>();
		scenes.StoryListPre = Prefab<PastStoryButtonController>().gameObject;
		Part<Text>(scenes.StoryListPre.transform, "StoryNameText");
		past.AllStoryListPre = scenes.gameObject;
		past.OtherProtectImagePre = Ui("OtherProtectImage");
		past.Init();
		return past;
	}

	[Fact]
	public void ChosenChapterListsItsStoriesAndAChosenStoryReplaysItsScenes()
	{
		PastStories("{\"1\":{\"401\":\"1\"}}");

		// Tapping the chapter button builds the story list, whose entry shows "Prologue".
		Find<PastStoryButtonController>("PastStoryButtonController(Clone)").LimitingButton.OnClick.Invoke();
		StepUntil(() => Find<Text>("StoryNameText") != null, 60);
		Assert.Equal("Prologue", Find<Text>("StoryNameText").text);
		Find<Text>("StoryNameText").GetComponentInParent<PastStoryButtonController>().LimitingButton.OnClick.Invoke();
		Wait(() => Scenes.nowSceneName == SCENE_NAME.Adventure && !Scenes.isChanging);

		// Both scenes of the quest are queued for the adventure scene, in order 11 then 12.
		Assert.Equal(new[] { 11, 12 }, Singleton<GameDataManager>.Instance.PastStoryData.IdsList);
		Assert.True(Singleton<GameDataManager>.Instance.PastStoryData.isPastStory);
	}

	/// <summary>
	/// With no record there are no scenes and chapter 1 is locked. A record value "0" opens scene
	/// 11 only; "1" opens both 11 and 12.
	/// </summary>
	[Theory]
	[InlineData("", "", true)]
	[InlineData("{\"1\":{\"401\":\"0\"}}", "11", false)]
	[InlineData("{\"1\":{\"401\":\"1\"}}", "11 12", false)]
	public void StoryScenesOpenAsTheirQuestIsStartedAndCleared(string records, string scenes, bool locked)
	{
		OtherPastStoryController past = PastStories(records);

		// Reads key 1 and then key 1 inside it, joining the scene ids with spaces. It gives ""
		// when the outer key is missing.
		Assert.Equal(scenes, past.MainStoryData.TryGetValue(1, out var chapter) ? string.Join(" ", chapter[1]) : "");
		Assert.Equal(locked, past.LastMainStoryData.ContainsKey(1));
	}
}

public class SoloMapStartTests : StoryServerTest
{
	/// <summary>
	/// Experience released but not yet shown reports experience with val 1, and already shown
	/// reports nothing. A last area of 3 against shown area 2 reports area with val 3, and equal
	/// areas report nothing.
	/// </summary>
	[Theory]
	[InlineData(true, false, 2, 2, "api/user/experience_production/set", 1)]
	[InlineData(true, true, 2, 2, "", 0)]
	[InlineData(false, false, 3, 2, "api/user/area_production/set", 3)]
	[InlineData(false, false, 2, 2, "", 0)]
	public void SoloMapReportsTheUnlocksItIsAboutToShow(bool expReleased, bool expShown, int lastArea, int shownArea, string report, int val)
	{
		string[] reports = { "api/user/experience_production/set", "api/user/area_production/set", "api/user/hard_production_area/set" };
		On("api/event/solo/list");
		foreach (string path in reports) On(path);
		Build();
		UserDataController user = Singleton<UserDataController>.Instance;
		// These properties are set through reflection rather than direct assignment.
		typeof(UserDataController).GetProperty("isReleaseExperience").SetValue(user, expReleased);
		typeof(UserDataController).GetProperty("isReleaseExperienceProduction").SetValue(user, expShown);
		typeof(UserDataController).GetProperty("releaseAreaProduction").SetValue(user, shownArea);
		Set(user, "lastWorldId", lastArea);
		Set(user, "currentWorldId", 1);
		Singleton<Config>.Instance.serverConfig.isExperienceFlag = true;
		Solo.SoloData solo = Singleton<Solo.SoloData>.Instance;
		solo.BgCamera = new GameObject("BgCamera").AddComponent<Camera>();
		solo.ctrlButton = Fill(new GameObject("SoloButtons", typeof(RectTransform)).AddComponent<SoloButtonController>());
		SoloContentObject content = Prefab<SoloContentObject>();
		Fill(content.CtrlBanner);
		Singleton<SoloObject>.Instance.SoloPre = content.gameObject;
		Singleton<SoloObject>.Instance.SoloUICanvas = new GameObject("SoloUICanvas", typeof(RectTransform));

		// The solo manager starts the map. Waiting for mode TOP lets every report it makes get
		// sent.
		new GameObject("SoloManager").AddComponent<SoloManager>();
		Wait(() => solo.mode == Solo.SoloData.MODE.TOP);

		// Joins, in reports order, every path that received a request, so each case names exactly
		// the reports it expects.
		Assert.Equal(report, string.Join(" ", Array.FindAll(reports, p => Sent(p))));
		Assert.True(report == "" || Sent(report, "val=" + val));
	}

	// The unit background bundle holds no texture: the map still goes on to set up its area and buttons, with no background sprite.
	[Fact]
	public void SoloMapGoesOnWhenTheUnitBackgroundBundleHoldsNoTexture()
	{
		On("api/event/solo/list");
		On("api/user/area_production/set");
		Build();
		Master(CacheManager.FacilityMasterData, "1", new FacilityDataModel { id = 931 });
		Master(CacheManager.StoryMasterData, "931", new StoryDataModel { id = 940, type = 1 });
		Master(CacheManager.QuestMasterData, "940", new QuestDataModel { id = 401 }, new QuestDataModel { id = 402 });
		// The unit background file is cached as a GameObject where a texture would be expected.
		Cached("bu0002_tex.cpk", new GameObject("NotATexture"));
		UserDataController user = Singleton<UserDataController>.Instance;
		Set(user, "lastWorldId", 1);
		Set(user, "currentWorldId", 1);
		Solo.SoloData solo = Singleton<Solo.SoloData>.Instance;
		solo.BgCamera = new GameObject("BgCamera").AddComponent<Camera>();
		solo.ctrlButton = Fill(new GameObject("SoloButtons", typeof(RectTransform)).AddComponent<SoloButtonController>());
		SoloContentObject content = Prefab<SoloContentObject>();
		Fill(content.CtrlBanner);
		Singleton<SoloObject>.Instance.SoloPre = content.gameObject;
		Singleton<SoloObject>.Instance.SoloUICanvas = new GameObject("SoloUICanvas", typeof(RectTransform));

		new GameObject("SoloManager").AddComponent<SoloManager>();
		// Quest 402 is the later of the two quests. Reaching it shows the area setup went on.
		Wait(() => solo.CurrentLastMainQuestId == 402);

		Assert.False(solo.isUnitBgLoad);
		Assert.Null(solo.UnitBgSprite);
	}
}

public class HomeLoadTests : StoryServerTest
{
	[Fact]
	public void HomeLoadCountsGiftsKeepsTheBannersItCanShowAndPicksTheBackground()
	{
		// The gacha's ticket_ids "7,8" should become the ints 7 and 8.
		string gacha = "{\"id\":5,\"tutorial\":0,\"stepup_flag\":0,\"end_flag\":0,\"priority\":1,\"name\":\"G\",\"count_reset_type\":0,\"count_reset_max\":0,\"count_reset_week\":0,\"count_reset_day\":0,\"count_reset_time\":\"\",\"ticket_ids\":\"7,8\"}";
		Func<int, int, int, string> banner = (id, type, number) => "{\"id\":" + id + ",\"priority\":1,\"type\":" + type + ",\"number\":" + number + ",\"banner_file\":\"b\",\"info_url\":\"\"}";
		// Five banners with types 0, 1, 1, 2 and 9, of which only ids 1 and 2 are kept. Background
		// 13, with priority 1, wins over background 12, with priority 2.
		On("api/mypage", "{\"mypage_data\":{\"present_count\":3},\"gacha_data\":[" + gacha + "],\"banner_data\":[" + banner(1, 0, 0) + "," + banner(2, 1, 1) + ","
			+ banner(3, 1, 2) + "," + banner(4, 2, 1) + "," + banner(5, 9, 0) + "],\"bg_data\":[{\"id\":1,\"bg_id\":12,\"priority\":2,\"type\":0},{\"id\":2,\"bg_id\":13,\"priority\":1,\"type\":0}]}");
		Build();
		GameObject home = new GameObject("Mypage");
		foreach (Type t in new[] { typeof(MypageData), typeof(MypageObject), typeof(MypageAssetLoader) }) home.AddComponent(t);
		MypageConnectController connect = home.AddComponent<MypageConnectController>();
		// The returned background must be this exact object, the one cached for bg_id 13.
		GameObject background = Cached("bu0013_pre.cpk", new GameObject("bu0013"));
		Cached("bu0002_tex.cpk", new Texture2D(4, 4));
		bool loaded = false;

		// Runs the home download with a callback, which sets loaded when everything has been
		// handled.
		connect.StartCoroutine(connect.download(() => loaded = true));
		Wait(() => loaded);

		MypageData data = SingletonMonoBehaviour<MypageData>.Instance;
		Assert.Equal(3, data.GiftNum);
		Assert.Equal(new[] { 7, 8 }, data.gachaList[0].ticketIds);
		Assert.Equal(new[] { 1, 2 }, data.bannerData.ConvertAll(b => b.id));
		Assert.Same(background, SingletonMonoBehaviour<MypageAssetLoader>.Instance.GetBackgroundObj());
		Assert.NotNull(SingletonMonoBehaviour<MypageObject>.Instance.UnitBgSprite);
	}

	// The home screen's buttons are set up again on each refresh; a tap on the gift button still opens one gift list.
	[Fact]
	public void GiftButtonOpensOneGiftListAfterTheHomeIsRefreshed()
	{
		On("api/present/list", "{\"present_count\":0,\"user_data\":{\"user_present_box\":[]}}");
		Build();
		GameObject home = new GameObject("Mypage");
		// Components the gift button's path uses. The gift popups come from the two prefabs set
		// below.
		foreach (Type t in new[] { typeof(MypageData), typeof(MypageConnectController), typeof(GiftPopupController), typeof(MypagePopupController) }) home.AddComponent(t);
		MypageObject objects = home.AddComponent<MypageObject>();
		objects.Controller = home;
		objects.GiftPopup = Prefab<GiftUIController>().gameObject;
		objects.GiftBasePopup = Prefab<GiftBaseUIController>().gameObject;
		MypageButtonController buttons = Fill(new GameObject("SceneUI", typeof(RectTransform)).AddComponent<MypageButtonController>());
		Host.Step();

		// Called twice to set up the buttons as a refresh would. The gift button must still make
		// one request for each tap.
		buttons.Init();
		buttons.Init();
		// Buttons respond only while IsButtonOn is true.
		Singleton<GameUIManager>.Instance.IsButtonOn = true;
		((Button)Get(buttons, "giftButton")).onClick.Invoke();
		Wait(() => Sent("api/present/list"));
		// Steps 20 more frames with pauses, so a second request, if made, would reach the server
		// before the count is checked.
		for (int i = 0; i < 20; i++) { Thread.Sleep(5); Host.Step(); }

		lock (server.Requests) Assert.Single(server.Requests.FindAll(p => p.EndsWith("api/present/list")));
	}
}
