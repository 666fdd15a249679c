// Tests of the story part: the story player, story end routing, age check, take-over, hints, options and the solo map.
using System;
using System.Collections.Generic;
using Adventure;
using Solo;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using LitJson;

public abstract class StoryTest : GameTest
{
	readonly List<Action> undo = new List<Action>();
	public override void Dispose() { undo.ForEach(a => a()); base.Dispose(); }

	// Puts rows into a master table for this test only.
	protected void Master<T>(Dictionary<string, Dictionary<string, T>> table, string key, params T[] rows)
	{
		Dictionary<string, T> d = new Dictionary<string, T>();
		for (int i = 0; i < rows.Length; i++) d[(i + 1).ToString()] = rows[i];
		table[key] = d;
		undo.Add(() => table.Remove(key));
	}

	// The root objects of the first scene as the start program builds them.
	protected static void Root()
	{
		GameManager gm = Program.BuildScene();
		StepUntil(() => gm.IsStarted, 10);
		Singleton<GameDataManager>.Instance.SetServerPath(JsonMapper.ToObject("{\"api_url\":\"http://127.0.0.1/\"}"));
	}

	// A prefab (an asset that the game instantiates) whose root holds a T with its parts.
	protected static T Prefab<T>() where T : Component
	{
		return Fill(Resources.Load<GameObject>(typeof(T).Name).AddComponent<T>());
	}

	// A prefab of named parts: "Path/To/Child:Component:Component".
	protected static GameObject Ui(string name, params string[] parts)
	{
		GameObject asset = Resources.Load<GameObject>(name);
		foreach (string part in parts)
		{
			string[] p = part.Split(':');
			Transform t = asset.transform;
			foreach (string n in p[0].Split('/', StringSplitOptions.RemoveEmptyEntries))
			{
				Transform c = t.Find(n) ?? new GameObject(n).transform;
				c.SetParent(t);
				c.gameObject.AddComponent<RectTransform>();
				t = c;
			}
			for (int i = 1; i < p.Length; i++)
				t.gameObject.AddComponent(typeof(Text).Assembly.GetType("UnityEngine.UI." + p[i]) ?? typeof(Text).Assembly.GetType("UnityEngine." + p[i])
					?? typeof(Text).Assembly.GetType(p[i]) ?? typeof(GameManager).Assembly.GetType(p[i]));
		}
		return asset;
	}

	// The shared canvas prefab's parts that scene changes and popups use: its menu, content layer, chat header and footer.
	protected static void CanvasParts()
	{
		GameObject canvas = Singleton<GameUIManager>.Instance.Canvas;
		canvas.SetActive(false);
		canvas.AddComponent<Canvas>();
		Fill(canvas.AddComponent<GlobalMenuController>()).ctrlUI = Fill(canvas.AddComponent<UIController>());
		GameObject footer = new GameObject("Footer", typeof(RectTransform));
		footer.transform.SetParent(canvas.transform);
		Fill(footer.AddComponent<FooderController>());
		canvas.SetActive(true);
	}

	protected static T Find<T>(string name) where T : Component
	{
		foreach (T c in UnityEngine.Object.FindObjectsOfType<T>()) if (c.name == name) return c;
		return null;
	}

	protected static T Part<T>(Component parent, string name) where T : Component
	{
		GameObject g = new GameObject(name, typeof(RectTransform));
		g.transform.SetParent(parent.transform);
		return g.AddComponent<T>();
	}

	protected static string Ok(string data) { return "{\"returnCode\":\"0\",\"data\":" + data + "}"; }
}

public class StoryPlayerTests : StoryTest
{
	readonly AdventureController adv;
	readonly AdventureData data;

	public StoryPlayerTests()
	{
		adv = Singleton<AdventureController>.Instance;
		data = adv.ctrlData;
		data.defaultFontSize = 24;
		data.defaultSpd = 0.05f;
		adv.AdventureFlagInit();
		adv.ctrlObj.Conversation = new GameObject("Conversation", typeof(RectTransform));
		adv.ctrlObj.TextPre = Ui("Text", ":Text");
		adv.ctrlObj.TapCursolPre = Ui("TapCursol");
	}

	[Fact]
	public void ScenarioTextIsDrawnLetterByLetterUpToATapWait()
	{
		data.ScenarioText = "[font_size,size=32]Hi[wait_tap]Next";
		adv.StartCoroutine(adv.ctrlAdvCon.Conversation());
		Assert.Single(adv.ctrlObj.Conversation.GetComponentsInChildren<Text>());
		StepUntil(() => !data.isConversation, 30);

		Text[] letters = adv.ctrlObj.Conversation.GetComponentsInChildren<Text>();
		Assert.Equal(new[] { "H", "i" }, Array.ConvertAll(letters, l => l.text));
		Assert.All(letters, l => Assert.Equal(32, l.fontSize));
		Assert.True(data.isTap);
		Assert.NotNull(adv.ctrlObj.TapCursol);
		Assert.Equal("Next", data.ScenarioText.Substring(data.ScenarioConut));
	}

	[Theory]
	[InlineData("[st_speed,spd=2]", "ScenrioSpeed", 0.025)]
	[InlineData("[st_speed]", "ScenrioSpeed", 0.05)]
	[InlineData("[font_size,size=40]", "FontSize", 40)]
	[InlineData("[font_size]", "FontSize", 24)]
	[InlineData("[font_max_size,size=30]", "CurrentMaxFontSize", 30)]
	[InlineData("[no_such_command,a=1,b=\"x\"]", "FontSize", 24)]
	public void CommandReadsItsSettingsAndLeavesTheCursorPastIt(string command, string field, double expected)
	{
		data.ScenarioText = command + "rest";
		data.ScenarioConut = command.IndexOfAny(new[] { ',', ']' });
		adv.StartCoroutine(adv.ReadText(command.Substring(1, data.ScenarioConut - 1)));

		Assert.Equal(expected, Convert.ToDouble(typeof(AdventureData).GetField(field).GetValue(data)), 4);
		Assert.Equal(command.Length, data.ScenarioConut);
	}

	[Theory]
	[InlineData("[wait_time,time=500]", 30)]
	[InlineData("[wait_frame,frame=4]", 5)]
	public void WaitCommandHoldsTheStoryForItsTime(string command, int frames)
	{
		data.ScenarioText = command;
		data.ScenarioConut = command.IndexOf(',');
		adv.StartCoroutine(adv.ReadText(command.Substring(1, data.ScenarioConut - 1)));
		Assert.Equal(command.Length, data.ScenarioConut);

		int waited = 0;
		for (; data.isWait && waited < 100; waited++) Host.Step();
		Assert.InRange(waited, frames - 1, frames + 1);
	}

	[Fact]
	public void ShakeStartedWhileAnotherRunsLeavesTheLayersWhereTheyWere()
	{
		Application.targetFrameRate = 30;
		GameObject[] layers = { adv.ctrlObj.CharaImageContent = new GameObject("Charas"), adv.ctrlObj.Bg = new GameObject("Bg"), adv.ctrlObj.UIMiniCharaManager = new GameObject("Minis") };
		foreach (string command in new[] { "[shake,power=1,time=1000]", "[shake,power=1,time=100]" })
		{
			data.ScenarioText = command;
			data.ScenarioConut = command.IndexOf(',');
			adv.StartCoroutine(adv.ReadText("shake"));
			// The first shake's fourth pose is off its rest point when the second starts.
			for (int i = 0; i < 4; i++) Host.Step();
		}
		for (int i = 0; i < 10; i++) Host.Step();
		Assert.All(layers, l => Assert.Equal(Vector3.zero, l.transform.localPosition));
	}
}

public class StoryEndTests : StoryTest
{
	[Theory]
	[InlineData(SCENE_NAME.Solo, 0, "", SCENE_NAME.Battle, "")]
	[InlineData(SCENE_NAME.Solo, 1, "", SCENE_NAME.Solo, "")]
	[InlineData(SCENE_NAME.Battle, 1, "", SCENE_NAME.Solo, "")]
	[InlineData(SCENE_NAME.Mypage, 0, "", SCENE_NAME.Mypage, "")]
	[InlineData(SCENE_NAME.Other, 0, "main 6", SCENE_NAME.Other, "6")]
	[InlineData(SCENE_NAME.Other, 0, "event 7 8", SCENE_NAME.Other, "7 8")]
	[InlineData(SCENE_NAME.Mypage, 0, "home 8", SCENE_NAME.Mypage, "")]
	public void FinishedStoryGoesOnToTheNextScene(SCENE_NAME from, int befAft, string past, SCENE_NAME expected, string left)
	{
		Root();
		CanvasParts();
		GameSceneManager scenes = Singleton<GameSceneManager>.Instance;
		typeof(GameSceneManager).GetProperty("preSceneName").SetValue(scenes, from);
		scenes.nowSceneName = SCENE_NAME.Adventure;
		Master(CacheManager.AdventureMasterData, "9901", new AdventureDataModel { id = 5, bef_aft = befAft });
		PlayerPrefs.SetInt(Singleton<UserDataController>.Instance.Id + "ScenarioId", 5);
		GameDataManager gdm = Singleton<GameDataManager>.Instance;
		string[] p = past.Split(' ');
		GameDataManager.AdvStoryClass story = p[0] == "home" ? gdm.EventStoryData : gdm.PastStoryData;
		story.isPastStory = past != "";
		gdm.PastStoryType = p[0] == "event" ? 1 : 0;
		for (int i = 1; i < p.Length; i++) story.IdsList.Add(int.Parse(p[i]));

		Singleton<AdventureController>.Instance.End();
		StepUntil(() => !scenes.isChanging && scenes.nowSceneName != SCENE_NAME.None, 300);

		Assert.Equal(expected, scenes.nowSceneName);
		Assert.Equal(left, string.Join(" ", story.IdsList));
	}
}

public class StoryScreenTests : StoryTest
{
	readonly TestServer server = new TestServer();
	readonly Dictionary<string, string> sent = new Dictionary<string, string>();

	public override void Dispose() { server.Dispose(); base.Dispose(); }

	// Answers a path with the given JSON, keeping the body of its first request.
	void Answer(string path, string json) { server.On(path, body => { lock (sent) sent.TryAdd(path, body); return json; }); }

	[Fact]
	public void AgeCheckSendsTheBirthMonthAndShowsTheServersAnswer()
	{
		Answer("api/purchase/birthday/set", Ok("{\"summary\":\"登録完了\",\"message\":\"登録しました\"}"));
		Root();
		ShopController shop = Singleton<GameUIManager>.Instance.ctrlShop;
		AgeCheckController age = shop.GetComponent<AgeCheckController>();
		age.BirthdayCheck = Ui("BirthdayCheck", "Root:Animator", "TitleText:Text", "Content/Text:Text", "BtnRoot:Button");
		age.BirthdayInput = Ui("BirthdayInput", "Root:OnEventWaitAnimator", "BtnRoot1:Button", "BtnRoot2:Button", "YearText:Text", "MonthText:Text");

		shop.MakeAgeCheck("年齢確認", "生年月日を入力してください");
		Assert.Equal("年齢確認", Find<Text>("TitleText").text);
		Find<Button>("BtnRoot").onClick.Invoke();
		StepUntil(() => !shop.isAnimEnd, 60);
		Find<Button>("BtnRoot1").onClick.Invoke();
		StepUntil(() => Find<Text>("TitleText")?.text == "登録完了", 120);

		Assert.Contains("date=1995-1-01", sent["api/purchase/birthday/set"]);
		Assert.Equal("登録しました", Find<Text>("Text").text);
		StepUntil(() => Find<Button>("BtnRoot1") == null, 60);
		Find<Button>("BtnRoot").onClick.Invoke();
		StepUntil(() => !Singleton<GameDataManager>.Instance.isConnect, 60);
		Assert.Null(Find<Text>("TitleText"));
	}

	[Theory]
	[InlineData("0", true)]
	[InlineData("1", false)]
	public void TakeOverCheckShowsTheAccountBeforeMovingIt(string code, bool found)
	{
		Answer("api/user/takeover/check", "{\"returnCode\":\"" + code + "\",\"data\":{\"user_data\":{\"name\":\"Alba\",\"multi_rank\":12,\"unit_count\":34}}}");
		Root();
		TakeOverManager prefab = Prefab<TakeOverManager>();
		prefab.CheckPopup = Prefab<CheckTakeOverManager>().gameObject;
		TakeOverManager take = UnityEngine.Object.Instantiate(prefab.gameObject).GetComponent<TakeOverManager>();

		take.IdText.text = "AB12CD";
		take.PassText.text = "pass1";
		take.positiveBtn.onClick.Invoke();
		StepUntil(() => take == null, 120);

		Assert.Contains("take_over_id=AB12CD", sent["api/user/takeover/check"]);
		CheckTakeOverManager check = UnityEngine.Object.FindObjectOfType<CheckTakeOverManager>();
		Assert.Equal(found, check != null);
		if (found)
		{
			Assert.Equal(new[] { "Alba", "12", "34" }, new[] { check.param1Detail.text, check.param2Detail.text, check.param3Detail.text });
			Assert.Equal(new[] { "AB12CD", "pass1" }, new[] { check.inputId, check.inputPass });
		}
	}

	[Fact]
	public void MakePassShowsTheIssuedIdAndPasswordAsTheyAre()
	{
		Answer("api/user/makepass", Ok("{\"take_over_id\":\"AB12CD\",\"password\":\"pass1\"}"));
		Root();
		MakePassManager make = UnityEngine.Object.Instantiate(Prefab<MakePassManager>().gameObject).GetComponent<MakePassManager>();

		make.OKBtn.onClick.Invoke();
		Wait(() => !string.IsNullOrEmpty(make.PassText.text));

		Assert.Equal(new[] { "AB12CD", "pass1" }, new[] { make.IdText.text, make.PassText.text });
	}

	[Theory]
	[InlineData(5, true)]
	[InlineData((int)HintController.HintUniqIds.HARD_HINT, false)]
	public void HintPopupShowsItsPagesThenClosesReportingEventHints(int group, bool reported)
	{
		Answer("api/mypage/hint/set/status", Ok("{}"));
		Root();
		string pages = "{\"1\":{\"comment\":\"first\",\"image\":\"a\"},\"2\":{\"comment\":\"second\",\"image\":\"a\"}}";
		Singleton<GameDataManager>.Instance.userHintData.SetData(JsonMapper.ToObject("{\"5\":" + pages + "}"));
		Singleton<GameDataManager>.Instance.userHintData.SetHardHintData(JsonMapper.ToObject(pages));
		HintController hint = UnityEngine.Object.Instantiate(Prefab<HintController>().gameObject).GetComponent<HintController>();
		hint.GroupId = group;

		Host.Step();
		Assert.Equal(new[] { "first", "1", "2" }, new[] { hint.DetailText.text, hint.CurrentPageText.text, hint.MaxPageText.text });
		hint.TapButton.onClick.Invoke();
		StepUntil(() => hint.TapButton.enabled, 60);
		Assert.Equal(new[] { "second", "2" }, new[] { hint.DetailText.text, hint.CurrentPageText.text });
		hint.TapButton.onClick.Invoke();
		StepUntil(() => hint == null, 120);

		Assert.Equal(reported, sent.ContainsKey("api/mypage/hint/set/status"));
		if (reported) Assert.Contains("gid=5", sent["api/mypage/hint/set/status"]);
	}

	[Fact]
	public void FinishedTutorialStorySavesTheNextTutorialStep()
	{
		Answer("api/user/tutorial/set", Ok("{}"));
		Root();
		Singleton<GameDataManager>.Instance.userData.SetTutorial((int)TutorialController.TutorialType.SCENARIO_1_A);

		Singleton<AdventureController>.Instance.End();
		StepUntil(() => sent.ContainsKey("api/user/tutorial/set"), 120);

		Assert.Contains("val=" + (int)TutorialController.TutorialType.BATTLE_2, sent["api/user/tutorial/set"]);
	}
}

public class StoryOptionTests : StoryTest
{
	[Fact]
	public void BattleOptionsAreSavedWhenTheirPopupCloses()
	{
		Root();
		CanvasParts();
		TogglePopup popup = Prefab<TogglePopup>();
		popup.ToggleObjectList = new List<TogglePopup.ToggleObject>();
		for (int i = 0; i < 4; i++) popup.ToggleObjectList.Add(new TogglePopup.ToggleObject { toggle = Part<Toggle>(popup, "Toggle" + i) });
		popup.ButtonEvent.ButtonList = new List<Button> { Part<Button>(popup, "Close") };
		GameObject screen = new GameObject("Option", typeof(RectTransform));
		screen.SetActive(false);
		OptionController option = Fill(screen.AddComponent<OptionController>());
		option.ButtonEvent.ButtonList = new List<Button>();
		for (int i = 0; i < 7; i++) option.ButtonEvent.ButtonList.Add(Part<Button>(option, "Button" + i));
		option.LoadVoice = new TogglePopup.ToggleObject { toggle = Part<Toggle>(option, "LoadVoice"), toggleAnimator = Part<Animator>(option, "Switch") };
		option.VOICE.fillRect = Part<Image>(option.VOICE, "Fill").rectTransform;
		option.BattlePopupPrefab = popup.gameObject;
		screen.SetActive(true);
		Host.Step();

		option.ButtonEvent.ButtonList[(int)OptionController.ButtonType.BattleOption].onClick.Invoke();
		StepUntil(() => UnityEngine.Object.FindObjectOfType<TogglePopup>() != null, 60);
		TogglePopup shown = UnityEngine.Object.FindObjectOfType<TogglePopup>();
		Host.Step();
		Assert.False(shown.ToggleObjectList[(int)BattlePrefs.BattleToggle.PadFix].toggle.isOn);
		shown.ToggleObjectList[(int)BattlePrefs.BattleToggle.PadFix].toggle.isOn = true;
		shown.ButtonEvent.ButtonList[0].onClick.Invoke();
		StepUntil(() => shown == null, 60);

		Assert.Equal(1, PlayerPrefs.GetInt("Battle_PadFix"));
		Assert.Equal(0, PlayerPrefs.GetInt("Battle_PadActive"));
	}
}

public class StorySoloMapTests : StoryTest
{
	[Theory]
	[InlineData("", false)]
	[InlineData("{\"1\":{\"402\":\"0\"}}", false)]
	[InlineData("{\"1\":{\"401\":\"1\"}}", false)]
	[InlineData("{\"1\":{\"402\":\"1\"}}", true)]
	[InlineData("{\"2\":{\"402\":\"1\"}}", false)]
	public void HardModeOpensOnceTheAreasLastMainQuestIsCleared(string records, bool open)
	{
		Root();
		Master(CacheManager.FacilityMasterData, "93", new FacilityDataModel { id = 931 });
		Master(CacheManager.StoryMasterData, "931", new StoryDataModel { id = 940, type = 1 }, new StoryDataModel { id = 950, type = 0 });
		Master(CacheManager.QuestMasterData, "940", new QuestDataModel { id = 401 }, new QuestDataModel { id = 402 });
		Master(CacheManager.QuestMasterData, "950", new QuestDataModel { id = 501 });
		if (records != "") Singleton<GameDataManager>.Instance.userQuestData.SetData(JsonMapper.ToObject(records));
		Singleton<Config>.Instance.serverConfig.isUnlockHardFlag = true;
		SoloData solo = Singleton<SoloData>.Instance;
		solo.CurrentAreaId = 93;
		solo.ctrlButton = Fill(new GameObject("SoloButtons", typeof(RectTransform)).AddComponent<SoloButtonController>());

		Singleton<SoloManager>.Instance.SetWorld();

		Assert.Equal(402, solo.CurrentLastMainQuestId);
		Assert.Equal(open, solo.ctrlButton.DegreeButton.gameObject.activeSelf);
	}
}

public class StorySoloQuestListTests : StoryTest
{
	public override void Dispose()
	{
		CacheManager.MapMasterData.Remove("93");
		CacheManager.StoryMasterData.Remove("931");
		CacheManager.QuestMasterData.Remove("940");
		CacheManager.ZoneWaveMasterData.Remove("401");
		if (CacheManager.ZoneMasterData.ContainsKey("1")) CacheManager.ZoneMasterData["1"].Remove("401");
		base.Dispose();
	}

	// Area 93 has one town on route 2 (its first point) with one story of one quest; the routes the player reached come from the login, by difficulty, then area.
	[Theory]
	[InlineData("{\"1\":{\"93\":{\"r2\":\"0\"}}}", 1)]
	[InlineData("{\"2\":{\"93\":{\"r2\":\"0\"}}}", 0)]
	public void QuestListShowsTheQuestsOfTownsTheRouteHasReached(string routes, int rows)
	{
		Root();
		CacheManager.MapMasterData["93"] = new Dictionary<string, MapDataModel> { ["9301"] = new MapDataModel { id = 9301, area_id = 93, type = 1, type_id = 931, root_id = 2, root_no = 1 } };
		CacheManager.StoryMasterData["931"] = new Dictionary<string, StoryDataModel> { ["940"] = new StoryDataModel { id = 940, facility_id = 931, type = 1 } };
		CacheManager.QuestMasterData["940"] = new Dictionary<string, QuestDataModel> { ["401"] = new QuestDataModel { id = 401, story_id = 940, name = "First" } };
		if (!CacheManager.ZoneMasterData.ContainsKey("1")) CacheManager.ZoneMasterData["1"] = new Dictionary<string, ZoneDataModel>();
		CacheManager.ZoneMasterData["1"]["401"] = new ZoneDataModel { id = 401, quest_id = 401, difficulty = 1, Recom_lv = 3 };
		CacheManager.ZoneWaveMasterData["401"] = new Dictionary<string, ZoneWaveDataModel>();
		Singleton<GameDataManager>.Instance.userMapRootData.SetData(JsonMapper.ToObject(routes));
		SoloData solo = Singleton<SoloData>.Instance;
		solo.CurrentAreaId = 93;
		solo.SarchDifficulty = solo.QuestDifficulty = SoloData.DIFFICULTY.NORMAL;
		solo.MaxListCount = 10;
		solo.ctrlButton = Fill(new GameObject("SoloButtons", typeof(RectTransform)).AddComponent<SoloButtonController>());
		SoloObject objects = Fill(Singleton<SoloObject>.Instance);
		objects.QuestNameBasePre = Prefab<SoloQuestButton>().gameObject;
		objects.Root = Prefab<SoloContentObject>().gameObject;

		SoloQuestListController list = Singleton<SoloQuestListController>.Instance;
		list.StartCoroutine(list.CreateQuestList(true, false));
		Host.Step();

		Assert.Equal(rows, objects.QuestListContent.transform.childCount);
		Assert.Equal(rows == 0, objects.SarchErrorObject.activeSelf);
	}
}
