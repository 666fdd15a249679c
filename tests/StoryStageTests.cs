// Tests of the story player's stage: a story script played from the story scene puts characters on stage, moves and removes them.
using Adventure;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Each test builds the story scene with Scene, plays it frame by frame with Host.Step and Wait,
/// and reads the stage back from the controller's AdventureData.
/// </summary>
public class StoryStageTests : StoryServerTest
{
	/// <summary>
	/// Set by Scene; Tap clicks its tap button, and the assertions compare stage objects' parents
	/// with its content objects.
	/// </summary>
	AdventureManager manager;

	/// <summary>
	/// Scene adds unit 9001 to the shared master data cache, so it is removed here before the base
	/// cleanup.
	/// </summary>
	public override void Dispose() { CacheManager.UnitMasterData.Remove("9001"); base.Dispose(); }

	// The story scene as its objects hold it, opened from the home screen to play story 5 (the script): the manager with the
	// scene's parts, and the controller prefab with the prefabs the stage reads; unit 9001's upper body and mini character are in the cache.
	void Scene(string script)
	{
		Build();
		// The property is set by reflection to Mypage because the first test expects the story to
		// go back there once [end] runs.
		typeof(GameSceneManager).GetProperty("preSceneName").SetValue(Scenes, SCENE_NAME.Mypage);
		Scenes.nowSceneName = SCENE_NAME.Adventure;
		PlayerPrefs.SetInt(Singleton<UserDataController>.Instance.Id + "ScenarioId", 5);
		Cached("ms0005_txt.cpk", new TextAsset(script));
		// The upper-body textures, material, model and idle clip for unit 9001 are put in the
		// cache for load_chara and pre_load_mini_chara to read.
		Cached("un9001_up_c_tex.cpk", new Texture2D(4, 4));
		Cached("un9001_up_a_tex.cpk", new Texture2D(4, 4));
		Cached("un9001_m.cpk", new Material((Shader)null));
		Cached("un9001_pre.cpk", new GameObject("Model"));
		Cached("un9001_idle_ani.cpk", new AnimationClip());
		CacheManager.UnitMasterData["9001"] = new UnitDataModel { id = 9001, size = 1 };

		GameObject controller = Resources.Load<GameObject>("AdventureController");
		// These components are added to the loaded prefab object itself, which the manager then
		// gets as ControllerPre.
		controller.AddComponent<AdventureController>();
		AdventureData settings = controller.AddComponent<AdventureData>();
		settings.defaultFontSize = 24;
		settings.defaultSpd = 0.01f;
		AdventureObject prefabs = controller.AddComponent<AdventureObject>();
		prefabs.TextPre = Ui("Text", ":Text");
		prefabs.TapCursolPre = Ui("TapCursol", ":RectTransform");
		prefabs.ConversationPre = Ui("Conversation", ":RectTransform");
		prefabs.TextBalloon01Pre = Ui("TextBalloon01", ":RectTransform", "Window", "Text");
		prefabs.CharaNamePre = Ui("CharaName", ":RectTransform", "Name:Text");
		AdventureImageCharaController image = Ui("CharaImage", ":RectTransform", ":CanvasGroup", "Image:Image").AddComponent<AdventureImageCharaController>();
		// The image field and CharaImage are wired to the child Image by hand; the first test
		// compares image.material with the saved character's material.
		image.image = image.transform.Find("Image").GetComponent<Image>();
		image.CharaImage = image.image.gameObject;
		prefabs.CharaImagePre = image.gameObject;
		prefabs.RotCharaPre = Ui("RotChara");
		prefabs.UnitShadowPre = Ui("UnitShadow");

		// The manager is created only after the prefab is complete; Fill sets its scene parts and
		// one Host.Step runs its first frame.
		manager = new GameObject("AdventureManager").AddComponent<AdventureManager>();
		manager.ControllerPre = controller;
		Fill(manager);
		Host.Step();
	}

	/// <summary>
	/// Valid only after Scene has stepped a frame, so that the controller singleton exists.
	/// </summary>
	AdventureData Data => Singleton<AdventureController>.Instance.ctrlData;

	// Plays on until the story waits for a tap.
	void UntilTap() => Wait(() => Data.isTap);

	void Tap()
	{
		// The button's onClick is invoked directly, then one frame is stepped so the story handles
		// the tap before the next Wait.
		manager.Tap.onClick.Invoke();
		Host.Step();
	}

	[Fact]
	public void StoryPutsACharacterAndAMiniCharacterOnStageMovesAndRemovesThemAndGoesBack()
	{
		// Character 0 stands at x=-200 and is flipped, mini character 1 stands at (2,1), the st
		// for 0 shows "Hi" under the name, the mini character moves to (4,1) before "Bye", and
		// then both are deleted before [end].
		Scene("[load_chara,id=9001][pre_load_mini_chara,id=9001,skin_id=0]\n"
			+ "[set_chara,id=0,chara_id=9001,name=\"Alba\",x=-200,flip=1][set_mini_chara,id=1,chara_id=9001,x=2,y=1,flip=1]\n"
			+ "[st,id=0]Hi[wait_tap]\n"
			+ "[move_mini_chara,id=1,x=4,y=1,time=100]Bye[wait_tap]\n"
			+ "[delete_chara,id=0,del_flg=1][delete_mini_chara,id=1,del_flg=1][end]");

		UntilTap();
		AdventureData data = Data;
		GameObject chara = data.SetChara[0], mini = data.SetMiniChara[1];
		Assert.Same(manager.CharaImageContent.transform, chara.transform.parent);
		Assert.Equal(new Vector3(-200, 0, 0), chara.transform.localPosition);
		// flip=1 shows up as a negative x scale.
		Assert.True(chara.transform.localScale.x < 0);
		Assert.Same(data.SaveChara[0].mat, chara.GetComponent<AdventureImageCharaController>().image.material);
		Assert.Equal("Alba", data.ST_Dic[0].transform.Find("CharaName(Clone)/Name").GetComponent<Text>().text);
		Assert.Same(manager.CharaParent.transform, mini.transform.parent);
		Assert.Equal(new Vector3(2, 1, 0), mini.transform.localPosition);

		Tap();
		UntilTap();
		// By the second wait the 100-time move is done, so the mini character sits at x=4, y=1.
		Assert.Equal(new Vector3(4, 1, 0), mini.transform.localPosition);
		Tap();
		// [end] returns to the scene set as preSceneName, Mypage; data still refers to the
		// AdventureData read earlier.
		Wait(() => Scenes.nowSceneName == SCENE_NAME.Mypage && !Scenes.isChanging);

		Assert.Empty(data.SetChara);
		Assert.Empty(data.SetMiniChara);
	}

	[Fact]
	public void ScriptNamingACharacterThatWasNotSetStopsThereWithTheErrorLogged()
	{
		// Only character 0 is set, so [st,id=1] looks up a key that is missing.
		Scene("[load_chara,id=9001][set_chara,id=0,chara_id=9001][st,id=1]Hi[wait_tap][end]");

		Wait(() => errors.Exists(e => e.StartsWith("KeyNotFoundException")));
		// Thirty more frames show that the story neither ends nor leaves the scene after the
		// error, and character 0 stays set.
		Host.Step(30);

		Assert.False(Data.isScenarioEnd);
		Assert.Equal(SCENE_NAME.Adventure, Scenes.nowSceneName);
		Assert.True(Data.SetChara.ContainsKey(0));
	}
}

public class StoryNameTests : StoryServerTest
{
	// The tutorial story's name-entry popup as its prefab holds it, with the player's name typed in.
	PopupObjects NamePopup()
	{
		Build();
		GameObject popup = new GameObject("UserNamePopup", typeof(RectTransform), typeof(Animator));
		PopupObjects parts = Fill(popup.AddComponent<PopupObjects>());
		popup.AddComponent<UserNamePopupController>();
		Host.Step();
		parts.inputFieldFix.text = "Alba";
		return parts;
	}

	/// <summary>
	/// Counts the profile/set requests the server got, holding the list's lock while it searches.
	/// </summary>
	int NameSaves() { lock (server.Requests) return server.Requests.FindAll(p => p.EndsWith("api/user/profile/set")).Count; }

	/// <summary>
	/// Null once the loading window is closed.
	/// </summary>
	GameObject LoadingWindow => Get(Singleton<GameUIManager>.Instance.ctrlLoading, "LoadingWindow") as GameObject;

	[Fact]
	public void SecondTapWhileTheNameIsSavingSendsNothingMore()
	{
		On("api/user/profile/set");
		On("api/user/tutorial/set");
		PopupObjects popup = NamePopup();

		popup.positiveBtn.onClick.Invoke();
		popup.positiveBtn.onClick.Invoke();
		Wait(() => Sent("api/user/tutorial/set"));
		// Ten more frames give a second save the time to arrive if one were sent.
		Host.Step(10);

		Assert.Equal(1, NameSaves());
		Assert.True(Sent("api/user/profile/set", "name=Alba"));
	}

	[Fact]
	public void RefusedNameClosesTheLoadingWindowAndCanBeSentAgain()
	{
		// The first request counts as 1 and is refused with returnCode 1, and the second counts as
		// 2 and gets Ok.
		server.On("api/user/profile/set", b => NameSaves() == 1 ? "{\"returnCode\":\"1\",\"data\":{}}" : Ok("{}"));
		On("api/user/tutorial/set");
		PopupObjects popup = NamePopup();

		popup.positiveBtn.onClick.Invoke();
		// Both a refused save and a closed loading window are needed before the name is changed
		// and sent again.
		Wait(() => NameSaves() == 1 && LoadingWindow == null);
		popup.inputFieldFix.text = "Ren";
		popup.positiveBtn.onClick.Invoke();
		Wait(() => Sent("api/user/tutorial/set"));

		Assert.Equal(2, NameSaves());
		Assert.Null(LoadingWindow);
	}
}

public class StoryRangerTrapTests : StoryTest
{
	/// <summary>
	/// The test adds unit 9002 to the shared cache, so it is removed here.
	/// </summary>
	public override void Dispose() { CacheManager.UnitMasterData.Remove("9002"); base.Dispose(); }

	// A ranger mini character (unit 9002) on stage holding its trap effect; the animation event places the trap, which goes off on the next frames.
	// A trap (trap ids 1 to 4) is gone once its action clip ends; a decoy (trap id 5) stays after it.
	[Theory]
	[InlineData(1, true)]
	[InlineData(5, false)]
	public void PlacedRangerTrapGoesOffAndIsGoneWhileADecoyStays(int trapId, bool gone)
	{
		Root();
		CacheManager.UnitMasterData["9002"] = new UnitDataModel { id = 9002, job_id = (int)Job.RANGER, trap_id = trapId };
		// Keyed by 1, the same id given to the mini character below, so that id is tied to unit
		// 9002.
		Singleton<AdventureController>.Instance.ctrlData.SaveMiniChara[1] = new AdventureData.MiniCharaData { miniCharaId = 9002 };
		GameObject chara = new GameObject("MiniChara");
		new GameObject("Model").transform.SetParent(chara.transform);
		AdventureMiniCharaController mini = chara.AddComponent<AdventureMiniCharaController>();
		mini.chara_type = AdventureData.LoadType.MINI_CHARA;
		mini.id = 1;
		GameObject holder = new GameObject("Holder");
		GameObject trap = new GameObject("trap");
		trap.transform.SetParent(holder.transform);
		Animation clips = trap.AddComponent<Animation>();
		// The trap gets all eight named clips, so each state it plays has a clip.
		foreach (string name in new[] { "awake", "idle", "pre", "action", "after", "damage", "death", "afterDeath" }) clips.AddClip(new AnimationClip(), name);
		mini.CurrentJobSkillEffect = holder;

		// The animation event handler is called directly instead of from a playing clip.
		mini.CtrlAnimEvent.Effect_Setti_RangerJobSkill();
		Host.Step(10);
		Assert.True(trap != null && trap.GetComponent<Animation>().IsPlaying("action"));
		// Steps up to 200 frames until the trap is destroyed or its action clip stops.
		StepUntil(() => trap == null || !trap.GetComponent<Animation>().IsPlaying("action"), 200);
		Host.Step();

		Assert.Equal(gone, trap == null);
	}
}
