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

public abstract class Story2Test : StoryTest
{
	protected readonly TestServer server = new TestServer();
	readonly List<string> sent = new List<string>();
	protected const BindingFlags Any = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance;

	readonly List<Action> undo = new List<Action>();
	public override void Dispose() { server.Dispose(); undo.ForEach(a => a()); Application.logMessageReceived -= Log; base.Dispose(); }

	// Every master table marked loaded, as after the master import.
	protected void MastersLoaded()
	{
		foreach (object state in ((System.Collections.IDictionary)typeof(CacheManager).GetField("loadStates", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).Values)
		{
			FieldInfo f = state.GetType().GetField("LoadState");
			object old = f.GetValue(state);
			f.SetValue(state, Enum.Parse(f.FieldType, "Loaded"));
			undo.Add(() => f.SetValue(state, old));
		}
	}
	protected Story2Test() { Logs.Clear(); Application.logMessageReceived += Log; }
	public static readonly List<string> Logs = new List<string>();
	static void Log(string m, string t, LogType ty) { if (ty != LogType.Log) Logs.Add(ty + ": " + m + "\n" + t); }

	// Answers a path with {"returnCode":"0","data":data}, keeping each request's body.
	protected void On(string path, string data = "{}") => server.On(path, b => { lock (sent) sent.Add(path + "?" + Uri.UnescapeDataString(b)); return Ok(data); });

	protected bool Sent(string path, string part = "") { lock (sent) return sent.Exists(s => s.StartsWith(path + "?") && s.Contains(part)); }

	// Frames with a short real-time pause, for waits on the local server.
	protected void Wait(Func<bool> done, int frames = 300) { for (int i = 0; i < frames && !done(); i++) { Thread.Sleep(2); Host.Step(); } Assert.True(done(), string.Join("\n", Logs) + " scene " + Scenes.nowSceneName + Scenes.isChanging + string.Join(",", server.Requests)); }

	// The first scene's root objects as the start program builds them, pointed at the local server.
	protected GameManager Build()
	{
		GameManager gm = Program.BuildScene();
		StepUntil(() => gm.IsStarted, 10);
		Singleton<GameDataManager>.Instance.SetServerPath(JsonMapper.ToObject("{\"api_url\":\"" + server.Url + "\"}"));
		return gm;
	}

	protected static void Set(object o, string field, object value) => o.GetType().GetField(field, Any).SetValue(o, value);

	protected static GameSceneManager Scenes => Singleton<GameSceneManager>.Instance;

	protected static void InTutorial(Step step)
	{
		Singleton<UserDataController>.Instance.SetTutorial((int)step);
		Set(Singleton<UserDataController>.Instance, "tutorialEndTime", "");
	}
}

public class Story2TutorialTests : Story2Test
{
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
		CanvasParts();
		InTutorial(step);
		MastersLoaded();
		if (battleWon) Singleton<GameDataManager>.Instance.userQuestData.SetData(JsonMapper.ToObject("{\"1\":{\"1\":\"1\"}}"));

		Assert.True(Singleton<TutorialManager>.Instance.CheckTutorialFlg());
		Wait(() => Scenes.nowSceneName == scene && !Scenes.isChanging);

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
		CanvasParts();
		if (tutorial) InTutorial(Step.OPENING);
		gm.GameData.isTitleOpening = fromTitle;
		Directory.CreateDirectory(gm.GameData.GetPersistentDataPath() + "/Movie");
		File.WriteAllBytes(gm.GameData.GetPersistentDataPath() + "/Movie/" + OpMoviePlayer.OpMovieFileName, new byte[16]);
		OpMoviePlayer movie = Prefab<OpMoviePlayer>();
		movie.SceneFade = Ui("SceneFade", ":Animator");
		gm.Tutorial.TutoMoviePre = movie.gameObject;

		new GameObject("OpeningManager").AddComponent<OpeningManager>();
		Wait(() => Find<OpMoviePlayer>("OpMoviePlayer(Clone)")?.status == CriManaPlayer.Status.Playing, 120);
		if (fromTitle)
		{
			Find<OpMoviePlayer>("OpMoviePlayer(Clone)").SkipTapArea.onClick.Invoke();
			StepUntil(() => Scenes.isChanging, 25);
		}
		Wait(() => Scenes.nowSceneName == next && !Scenes.isChanging);

		Assert.Equal(saved, Sent("api/user/tutorial/set", "val=" + (int)Step.WORLD_1));
	}
}
