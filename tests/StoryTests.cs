// Tests of the story part: the story player, story end routing, age check, take-over, hints, options and the solo map.
using System;
using System.Collections.Generic;
using System.Reflection;
using Adventure;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Xunit.Abstractions;

public abstract class StoryTest : GameTest
{
	readonly ITestOutputHelper output;
	protected StoryTest(ITestOutputHelper o) { output = o; Application.logMessageReceived += Log; }
	void Log(string m, string t, LogType type) { if (type == LogType.Exception) output.WriteLine(m + "\n" + t); }
	public override void Dispose() { Application.logMessageReceived -= Log; base.Dispose(); }

	// The root objects of the first scene, as the start program builds them.
	protected static void Root()
	{
		GameObject root = new GameObject("GameManager") { tag = "GameController" };
		GameObject data = new GameObject("Data");
		data.transform.SetParent(root.transform);
		foreach (Type t in new[] { typeof(AppDataController), typeof(UserUnitDataController), typeof(PartyDataController), typeof(GiftDataController),
			typeof(InfomationDataController), typeof(MissionDataController), typeof(UserQuestDataController), typeof(UserHintDataController),
			typeof(PrefsDataController), typeof(EventDataController), typeof(UserMapRootDataController), typeof(UserMapPositionController) })
			data.AddComponent(t);
		GameObject ui = new GameObject("UIController");
		ui.transform.SetParent(root.transform);
		foreach (Type t in new[] { typeof(FadeController), typeof(PopupController), typeof(LoadingController), typeof(ShopController), typeof(AgeCheckController) })
			ui.AddComponent(t);
		GameUIManager uiManager = root.AddComponent<GameUIManager>();
		uiManager.TapControllerPre = Resources.Load<GameObject>("TapController");
		uiManager.SceneFade = Resources.Load<GameObject>("SceneFade");
		new GameObject("Atom").AddComponent<Atom>();
		GameManager gm = root.AddComponent<GameManager>();
		StepUntil(() => gm.IsStarted, 10);
	}

	// Gives a component the objects its prefab would: a child for each empty public or serialized GameObject or component field.
	protected static T Fill<T>(T c) where T : Component
	{
		foreach (FieldInfo f in typeof(T).GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance))
		{
			bool obj = f.FieldType == typeof(GameObject), comp = typeof(Component).IsAssignableFrom(f.FieldType) && !f.FieldType.IsAbstract;
			if (!(obj || comp) || f.GetValue(c) as UnityEngine.Object != null || !f.IsPublic && !f.IsDefined(typeof(SerializeField), false)) continue;
			GameObject g = new GameObject(f.Name, typeof(RectTransform));
			g.transform.SetParent(c.transform);
			f.SetValue(c, obj ? (object)g : g.AddComponent(f.FieldType));
		}
		return c;
	}

	// A prefab (an asset that the game instantiates) whose root holds a T with its parts.
	protected static T Prefab<T>() where T : Component
	{
		GameObject asset = Resources.Load<GameObject>(typeof(T).Name);
		asset.AddComponent<RectTransform>();
		return Fill(asset.AddComponent<T>());
	}

	// A prefab of named parts: "Path/To/Child:Component,Component".
	protected static GameObject Ui(string name, params string[] parts)
	{
		GameObject asset = Resources.Load<GameObject>(name);
		asset.AddComponent<RectTransform>();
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
			foreach (string type in p[1].Split(','))
				t.gameObject.AddComponent(typeof(Text).Assembly.GetType("UnityEngine.UI." + type) ?? typeof(Animator).Assembly.GetType("UnityEngine." + type) ?? typeof(GameManager).Assembly.GetType(type));
		}
		return asset;
	}

	protected static T Find<T>(string name) where T : Component
	{
		foreach (T c in UnityEngine.Object.FindObjectsOfType<T>()) if (c.name == name) return c;
		return null;
	}
}

public class StoryPlayerTests : StoryTest
{
	readonly AdventureController adv;
	readonly AdventureData data;

	public StoryPlayerTests(ITestOutputHelper o) : base(o)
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
	[InlineData("=abc,x", "abc", 3)]
	[InlineData("=\"two words\"]", "two words", 11)]
	[InlineData("=]", "", 0)]
	public void ValueIsReadUpToTheNextSeparator(string text, string expected, int last)
	{
		data.ScenarioText = text;
		data.ScenarioConut = 0;
		Assert.Equal(expected, adv.GetStr());
		Assert.Equal(last, data.ScenarioConut);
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
}

public class StoryEndTests : StoryTest
{
	public StoryEndTests(ITestOutputHelper o) : base(o) { }

	[Theory]
	[InlineData(SCENE_NAME.Solo, 0, "", SCENE_NAME.Battle)]
	[InlineData(SCENE_NAME.Solo, 1, "", SCENE_NAME.Solo)]
	[InlineData(SCENE_NAME.Battle, 1, "", SCENE_NAME.Solo)]
	[InlineData(SCENE_NAME.Mypage, 0, "", SCENE_NAME.Mypage)]
	[InlineData(SCENE_NAME.Other, 0, "main 5 6", SCENE_NAME.Adventure)]
	[InlineData(SCENE_NAME.Other, 0, "main 6", SCENE_NAME.Other)]
	[InlineData(SCENE_NAME.Other, 0, "event 7", SCENE_NAME.Other)]
	[InlineData(SCENE_NAME.Mypage, 0, "home 8", SCENE_NAME.Mypage)]
	public void FinishedStoryGoesOnToTheNextScene(SCENE_NAME from, int befAft, string past, SCENE_NAME expected)
	{
		Root();
		GameObject footer = new GameObject("Footer", typeof(RectTransform), typeof(HeaderChatController));
		UnityEngine.Object.DontDestroyOnLoad(footer);
		Fill(footer.AddComponent<FooderController>());
		GameSceneManager scenes = Singleton<GameSceneManager>.Instance;
		typeof(GameSceneManager).GetProperty("preSceneName").SetValue(scenes, from);
		scenes.nowSceneName = SCENE_NAME.Adventure;
		CacheManager.AdventureMasterData["1"] = new Dictionary<string, AdventureDataModel> { { "5", new AdventureDataModel { id = 5, bef_aft = befAft } } };
		PlayerPrefs.SetInt(Singleton<UserDataController>.Instance.Id + "ScenarioId", 5);
		GameDataManager gdm = Singleton<GameDataManager>.Instance;
		string[] p = past.Split(' ');
		GameDataManager.AdvStoryClass story = p[0] == "home" ? gdm.EventStoryData : gdm.PastStoryData;
		story.isPastStory = past != "";
		gdm.PastStoryType = p[0] == "event" ? 1 : 0;
		for (int i = 1; i < p.Length; i++) story.IdsList.Add(int.Parse(p[i]));

		Singleton<AdventureController>.Instance.End();
		StepUntil(() => !scenes.isChanging && scenes.nowSceneName != SCENE_NAME.None && scenes.nowSceneName != SCENE_NAME.Adventure || scenes.nowSceneName == expected && !scenes.isChanging, 300);

		Assert.Equal(expected, scenes.nowSceneName);
		Assert.Equal(p.Length > 2 ? new List<int> { 6 } : story.IdsList, story.IdsList);
	}
}
