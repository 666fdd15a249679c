using System;
using System.Collections;
using System.Linq;
using UnityEngine;
using Adventure;

/// <summary>
/// Plays a scenario text by walking one shared cursor (ScenarioConut) through it: plain text goes
/// to the conversation part, and each "[name,...]" command goes to its handler.
/// </summary>
public class AdventureController : Singleton<AdventureController>
{
	AdventureData data;
	AdventureObject obj;
	AdventureAssetBundleController asset;
	AdventureButtonController button;
	AdventureSoundController sound;
	AdventureLoadController advLoad;
	AdventureUIController ui;
	AdventureConversationController advCon;
	AdventureInstance instance;
	AdventureChangeController ctrlChange;
	AdventureDeleteController ctrlDelete;
	AdventureMoveController ctrlMove;
	AdventureSetController ctrlSet;
	AdventureTutorialController ctrlTuto;

	/// <summary>
	/// Every property calls Build first, so each part exists from the first access on, whichever
	/// property is read first.
	/// </summary>
	public AdventureData ctrlData { get { Build(); return data; } }
	public AdventureObject ctrlObj { get { Build(); return obj; } }
	public AdventureAssetBundleController ctrlAsset { get { Build(); return asset; } }
	public AdventureButtonController ctrlButton { get { Build(); return button; } }
	public AdventureSoundController ctrlSound { get { Build(); return sound; } }
	public AdventureLoadController ctrlAdvLoad { get { Build(); return advLoad; } }
	public AdventureUIController ctrlUI { get { Build(); return ui; } }
	public AdventureConversationController ctrlAdvCon { get { Build(); return advCon; } }
	public AdventureInstance ctrlInstance { get { Build(); return instance; } }

	// The parts are the components of this object (the controller prefab's, with what it holds); any it lacks is added.
	void Build()
	{
		// data is set only by Build, so once it is set the parts are taken as already built.
		if (data != null)
		{
			return;
		}
		data = Part<AdventureData>();
		obj = Part<AdventureObject>();
		asset = Part<AdventureAssetBundleController>();
		button = Part<AdventureButtonController>();
		sound = Part<AdventureSoundController>();
		advLoad = Part<AdventureLoadController>();
		ui = Part<AdventureUIController>();
		advCon = Part<AdventureConversationController>();
		instance = Part<AdventureInstance>();
		ctrlChange = Part<AdventureChangeController>();
		ctrlDelete = Part<AdventureDeleteController>();
		ctrlMove = Part<AdventureMoveController>();
		ctrlSet = Part<AdventureSetController>();
		ctrlTuto = Part<AdventureTutorialController>();
	}

	/// <summary>
	/// Each part type is looked up before it is added, so the object never gets a second component
	/// of a type it already has.
	/// </summary>
	T Part<T>() where T : Component
	{
		T part = GetComponent<T>();
		return part != null ? part : gameObject.AddComponent<T>();
	}

	/// <summary>
	/// Clears every reading and skip flag and puts font size, speed, position and colour back to
	/// the defaults held in the data.
	/// </summary>
	public void AdventureFlagInit()
	{
		AdventureData d = ctrlData;
		d.isReading = d.isConversation = d.isCut = d.isWait = d.isNextLine = d.isStWindow = d.isTap = d.isStWindowOnly = false;
		d.isSkip = d.isSkipCheck = d.isConWait = d.isOneFrame = d.isStopBg = d.isStopMini = d.isStopEnemy = d.isRuby = false;
		d.FontSize = d.PrevFontSize = d.CurrentMaxFontSize = d.LastMaxFontSize = d.PrevMaxFontSize = d.defaultFontSize;
		d.AllFontSize = 0;
		d.RubyVarPos = 0;
		d.ScenrioSpeed = d.defaultSpd;
		d.currentPosX = d.defaultPosX;
		d.currentPosY = d.defaultPosY;
		d.currentFontColor = new Color32(20, 10, 5, 255);
	}

	public IEnumerator MainAdventure()
	{
		// The tutorial skip mode follows isNotAdventure for the whole run.
		ctrlData.isTutoAdvSkip = ctrlData.isNotAdventure;
		// The text is cleared first so the wait loop below can tell when the load callback has set
		// it.
		ctrlData.ScenarioText = null;
		// The callback only stores the text; the loop below still waits in case the text arrives
		// after this yield has returned.
		yield return ctrlAsset.AssetLoadScenario(GetScenarioPath(), text => ctrlData.ScenarioText = text.text);
		while (ctrlData.ScenarioText == null)
		{
			// A return to the logo ends the coroutine at once, without End.
			if (ctrlAsset.isReturnLogo)
			{
				yield break;
			}
			yield return 0;
		}

		// First pass: the load commands name every asset, then the load runs while nothing is shown.
		for (ctrlData.ScenarioConut = 0; ctrlData.ScenarioConut < ctrlData.ScenarioText.Length; ++ctrlData.ScenarioConut)
		{
			if (ctrlData.ScenarioText[ctrlData.ScenarioConut] == '[')
			{
				// PreLoad ignores any command that is not a load command, but it always moves the
				// cursor to that command's ']'. The for step then moves past it.
				PreLoad(ReadTag());
			}
		}
		AdventureLoadController load = ctrlAdvLoad;
		load.GetLoadCharaAlpha();
		load.GetLoadCharaMaterial();
		load.GetLoadCharaEmotion();
		load.GetLoadCharaEmotionAlpha();
		load.GetLoadMiniChara();
		load.GetLoadEnemyChara();
		load.GetLoadMiniEmotion();
		load.GetLoadMiniEmotionEffect();
		load.GetLoadEffect();
		load.GetLoadUniqEffect();
		load.GetLoadEnemyAnimation();
		load.GetLoadBranchAnimation();
		load.GetLoadSelectJobAnimation();
		// The order matters: every request from the first pass is made, then these requests, and
		// only then WaitLoadComplete; LoadComplete is polled once per frame after that.
		ctrlData.isPreparationLoad = true;
		load.WaitLoadComplete();
		while (!load.LoadComplete)
		{
			if (ctrlAsset.isReturnLogo)
			{
				yield break;
			}
			yield return 0;
		}
		// The loading window is kept when isNotActiveLoader is set.
		if (!ctrlData.isNotActiveLoader)
		{
			Singleton<GameUIManager>.Instance.ctrlLoading.DestroyLoadingWindow();
		}
		if (!ctrlData.isNotAdventure && ctrlObj.UICanvas != null)
		{
			ctrlObj.UICanvas.SetActive(true);
		}
		if (ctrlButton.TapButton != null)
		{
			ctrlButton.TapButton.gameObject.SetActive(true);
		}

		// The second pass starts again from the first character.
		ctrlData.ScenarioConut = 0;
		// The loop ends at the end of the text or when End has set isScenarioEnd; the check after
		// the loop keeps End from running twice.
		while (ctrlData.ScenarioConut < ctrlData.ScenarioText.Length && !ctrlData.isScenarioEnd)
		{
			// A tutorial skip moves the cursor to just before the next stop command and then clears isSkip.
			if (ctrlData.isSkip && ctrlData.isTutoAdvSkip)
			{
				while (ctrlData.isSkip)
				{
					yield return 0;
				}
				// After the skip has moved the cursor, this steps one character further before
				// reading resumes.
				++ctrlData.ScenarioConut;
				continue;
			}
			char c = ctrlData.ScenarioText[ctrlData.ScenarioConut];
			if (c == '[')
			{
				// ReadText leaves the cursor just past the command's ']', so the next iteration
				// starts on fresh text.
				yield return ReadText(ReadTag());
			}
			else if (c == '/' && ctrlData.ScenarioConut + 1 < ctrlData.ScenarioText.Length && ctrlData.ScenarioText[ctrlData.ScenarioConut + 1] == '/')
			{
				// This stops on the '\n' without consuming it; the next iteration moves past it in
				// the last branch. Comments never reach the tap wait below.
				while (ctrlData.ScenarioConut < ctrlData.ScenarioText.Length && ctrlData.ScenarioText[ctrlData.ScenarioConut] != '\n')
				{
					++ctrlData.ScenarioConut;
				}
				continue;
			}
			else if (c != '\n' && c != '\r' && !ctrlData.isSkip)
			{
				// isReading and isCut are set before Conversation reads text from the cursor.
				ctrlData.isReading = true;
				ctrlData.isCut = false;
				yield return ctrlAdvCon.Conversation();
			}
			else
			{
				// Line breaks, and any text met while isSkip is set, move the cursor on by one
				// character without a tap wait.
				++ctrlData.ScenarioConut;
				continue;
			}
			// The wait ends when isTap clears, and also when skip, fast forward or the end of the
			// scenario is set.
			while (ctrlData.isTap && !ctrlData.isSkip && !ctrlData.isFastForward && !ctrlData.isScenarioEnd)
			{
				yield return 0;
			}
			// When the wait was cut short by skip, fast forward or the end, the tap flag and
			// cursor are still cleared here.
			if (ctrlData.isTap)
			{
				ctrlData.isTap = false;
				ctrlInstance.DestroyTapCursol();
			}
		}
		if (!ctrlData.isScenarioEnd)
		{
			End();
		}
	}

	// Steps past '[' and returns the command name; the cursor is left on the ',' or ']' after it.
	string ReadTag()
	{
		string tag = string.Empty;
		++ctrlData.ScenarioConut;
		// The end of the text also stops the read, so an unclosed tag returns everything after its
		// '['.
		while (ctrlData.ScenarioConut < ctrlData.ScenarioText.Length && ctrlData.ScenarioText[ctrlData.ScenarioConut] != ',' && ctrlData.ScenarioText[ctrlData.ScenarioConut] != ']')
		{
			tag += ctrlData.ScenarioText[ctrlData.ScenarioConut++];
		}
		return tag;
	}

	/// <summary>
	/// Leaves the cursor on the ']' (or at the text length), and the caller's single step moves
	/// past it.
	/// </summary>
	void SkipCommand()
	{
		while (ctrlData.ScenarioConut < ctrlData.ScenarioText.Length && ctrlData.ScenarioText[ctrlData.ScenarioConut] != ']')
		{
			++ctrlData.ScenarioConut;
		}
	}

	/// <summary>
	/// Handles one command in the first pass. Only load and pre_load commands request anything, and
	/// their handlers run with the cursor on the ',' or ']' after the name.
	/// </summary>
	void PreLoad(string tag)
	{
		AdventureLoadController load = ctrlAdvLoad;
		switch (tag)
		{
			case "load_movie": load.GetLoadMovie(); break;
			case "load_bg": load.GetLoadBg(); break;
			case "load_bgm": load.GetLoadBGM(); break;
			case "load_voice": load.GetLoadVoice(); break;
			case "load_enemy_voice": load.GetLoadEnemyVoice(); break;
			case "load_enemy_voice_origin": load.GetLoadEnemyVoiceOrigin(); break;
			case "load_se": load.GetLoadSe(); break;
			case "load_skill_se_origin": load.GetLoadSkillSeOrigin(); break;
			case "load_unit_skin": load.GetLoadUnitSkin(); break;
			case "load_chara": load.GetLoadChara(); break;
			case "load_feeling_effect": load.GetLoadFeelingEffect(); break;
			case "load_weapon": load.GetLoadWeapon(); break;
			case "load_skill": load.GetLoadSkill(); break;
			case "load_enemy_skill": load.GetLoadEnemySkill(); break;
			case "load_animation": load.GetLoadAnimation(); break;
			case "load_job_animation": load.GetLoadJobAnimation(); break;
			case "load_story_animation": load.GetLoadStoryAnimation(); break;
			case "load_cast_in_animation": load.GetLoadCastInAnimation(); break;
			case "load_cast_loop_animation": load.GetLoadCastLoopAnimation(); break;
			case "load_libera": load.GetLoadLibera(); break;
			case "load_trap_effect": load.GetLoadTrapEffect(); break;
			case "pre_load_chara_emotion": load.PreLoadCharaEmotion(); break;
			case "pre_load_mini_chara": load.PreLoadMiniChara(AdventureData.LoadType.MINI_CHARA); break;
			case "pre_load_enemy": load.PreLoadMiniChara(AdventureData.LoadType.ENEMY_CHARA); break;
			case "pre_load_mini_emotion": load.PreLoadMiniEmotion(); break;
			case "pre_load_mini_emotion_effect": load.PreLoadMiniEmotionEffect(); break;
			case "pre_load_effect": load.PreLoadEffect(); break;
			case "pre_load_uniq_effect": load.PreLoadUniqEffect(); break;
			case "pre_load_enemy_animation": load.PreLoadEnemyAnimation(); break;
			case "pre_load_branch_animation": load.PreLoadBranchAnimation(); break;
			case "pre_load_select_job_animation": load.PreLoadSelectJobAnimation(); break;
		}
		// The cursor is moved to ']' whatever the handler left, so the first pass cannot lose its
		// place.
		SkipCommand();
	}

	// Runs one command with the cursor on the ',' or ']' after its name, and leaves the cursor just past its ']'.
	// A command that takes time holds isWait until it ends; the cursor moves on as soon as its settings are read.
	public IEnumerator ReadText(string tag)
	{
		// The mini and enemy handlers are shared, and this value selects which kind of mini
		// character they act on.
		AdventureData.LoadType mini = AdventureData.LoadType.MINI_CHARA;
		AdventureData.LoadType enemy = AdventureData.LoadType.ENEMY_CHARA;
		IEnumerator co = null;
		switch (tag)
		{
			case "st": ctrlAdvCon.St(); break;
			case "r": ctrlAdvCon.NewLine(); break;
			case "n": co = ctrlAdvCon.NextLine(); break;
			case "st_speed": ctrlAdvCon.StSpeed(); break;
			case "wait_tap": ctrlAdvCon.WaitTap(); break;
			case "wait_time": co = ctrlAdvCon.WaitTime(); break;
			case "wait_frame": co = ctrlAdvCon.WaitFrame(); break;
			case "con_wait_time": co = ctrlAdvCon.ConWaitTime(); break;
			case "font_color": ctrlAdvCon.FontColor(); break;
			case "font_size": ctrlAdvCon.FontSize(); break;
			case "font_max_size": ctrlAdvCon.FontMaxSize(); break;
			case "st_window_only": ctrlAdvCon.StWindowOnly(); break;
			case "ruby": ctrlAdvCon.Ruby(); break;
			case "ruby_max_size": ctrlAdvCon.RubyMaxSize(); break;
			case "skip_check": ctrlAdvCon.SkipCheck(); break;
			case "set_skip_point": ctrlAdvCon.NotSetSkipPoint(); break;
			case "end_skip_point": co = ctrlAdvCon.EndSkipPoint(); break;
			case "one_frame": ctrlAdvCon.OneFrame(); break;
			case "center_st":
				// Centre text reads its own text up to the next tap wait, so the cursor is its own when it ends.
				yield return ctrlAdvCon.CenterSt();
				// The ']' is stepped over only if CenterSt left the cursor on it; this case
				// returns early and so skips the common step below.
				if (ctrlData.ScenarioConut < ctrlData.ScenarioText.Length && ctrlData.ScenarioText[ctrlData.ScenarioConut] == ']')
				{
					++ctrlData.ScenarioConut;
				}
				yield break;
			case "screen": co = ctrlUI.Screen(); break;
			case "screen_out": co = ctrlUI.ScreenOut(); break;
			case "show_window": ctrlUI.ShowWindow(); break;
			case "hide_window": ctrlUI.HideWindow(); break;
			case "shake": co = ctrlUI.Shake(); break;
			case "shake_mini_chara": co = ctrlUI.ShakeMiniChara(mini); break;
			case "shake_enemy": co = ctrlUI.ShakeMiniChara(enemy); break;
			case "shake_effect": co = ctrlUI.ShakeEffect(); break;
			case "chara_color": co = ctrlUI.CharaColor(mini); break;
			case "enemy_color": co = ctrlUI.CharaColor(enemy); break;
			case "stop": ctrlUI.Stop(); break;
			case "stop_off": ctrlUI.StopOff(); break;
			case "enable_skip": ctrlUI.EnableSkip(); break;
			case "enable_fast_forward": ctrlUI.EnableFastForward(); break;
			case "user_name_popup": co = ctrlUI.UserNamePopup(); break;
			case "cover_bg_color": co = ctrlUI.CoverBgColor(); break;
			case "active_skip_button": ctrlUI.ActiveSkipButton(); break;
			case "set_chara": co = ctrlSet.SetCharaImage(); break;
			case "set_mini_chara": co = ctrlSet.SetMiniChara(mini); break;
			case "set_enemy": co = ctrlSet.SetMiniChara(enemy); break;
			case "set_effect": co = ctrlSet.SetEffect(); break;
			case "set_se": co = ctrlSet.SetSe(); break;
			case "set_voice": co = ctrlSet.SetVoice(); break;
			case "change_chara_image": ctrlChange.ChangeCharaImage(); break;
			case "change_mini_chara": ctrlChange.ChangeMiniChara(mini); break;
			case "change_enemy": ctrlChange.ChangeMiniChara(enemy); break;
			case "change_animation_event_key_param": ctrlChange.ChangeAnimationEventKeyParam(); break;
			case "trap_start_up": ctrlChange.TrapStartUp(); break;
			case "change_decoy_animation": ctrlChange.ChangeDecoyAnimation(); break;
			case "action_mini_chara": co = ctrlChange.ActionMiniChara(mini); break;
			case "action_enemy": co = ctrlChange.ActionMiniChara(enemy); break;
			case "change_bg": co = ctrlChange.ChanegeBg(); break;
			case "change_bgm": ctrlChange.ChangeBgm(); break;
			case "change_bg_color": ctrlChange.ChangeBgColor(); break;
			case "change_bg_anim": co = ctrlChange.ChangeBgAnim(); break;
			case "delete_chara": co = ctrlDelete.DeleteChara(); break;
			case "delete_chara_emotion": ctrlDelete.DeleteCharaEmotion(); break;
			case "delete_mini_chara": co = ctrlDelete.DeleteMiniChara(mini); break;
			case "delete_enemy": co = ctrlDelete.DeleteMiniChara(enemy); break;
			case "delete_effect": co = ctrlDelete.DeleteEffect(); break;
			case "delete_voice": ctrlDelete.DeleteVoice(); break;
			case "delete_se": ctrlDelete.DeleteSe(); break;
			case "delete_cover_bg": ctrlDelete.DeleteCoverBg(); break;
			case "delete_cast_effect": ctrlDelete.DeleteCastEffect(); break;
			case "move_camera": co = ctrlMove.MoveCamera(); break;
			case "move_image_chara": co = ctrlMove.MoveImageChara(); break;
			case "move_mini_chara": co = ctrlMove.MoveMiniChara(mini); break;
			case "move_enemy": co = ctrlMove.MoveMiniChara(enemy); break;
			case "move_effect": co = ctrlMove.MoveEffect(); break;
			case "move_bg": ctrlMove.MoveBg(); break;
			case "stop_bg": ctrlMove.StopBg(); break;
			case "scale_chara": co = ctrlMove.ScaleChara(); break;
			case "scale_mini_chara": co = ctrlMove.ScaleMiniChara(mini); break;
			case "scale_enemy": co = ctrlMove.ScaleMiniChara(enemy); break;
			case "scale_effect": co = ctrlMove.ScaleEffect(); break;
			case "rotation_mini_chara": co = ctrlMove.RotationMiniChara(mini); break;
			case "rotation_enemy": co = ctrlMove.RotationMiniChara(enemy); break;
			case "rotation_effect": co = ctrlMove.RotationEffect(); break;
			case "zoom_camera": co = ctrlMove.ZoomCamera(); break;
			case "tuto_wait": co = ctrlTuto.TutoWait(); break;
			case "set_popup": ctrlTuto.SetPopup(); break;
			case "set_active_back": ctrlTuto.SetActiveBack(); break;
			case "tuto_soul_crystal": co = ctrlTuto.TutoSoulCrystal(); break;
			case "end": End(); break;
			// An unknown command is skipped to its ']'. Every other handler must leave the cursor
			// on ']' itself, because only one step follows.
			default: SkipCommand(); break;
		}
		// The first MoveNext runs the handler up to its first yield before the cursor moves. A
		// handler that finishes without yielding counts as not running and never sets isWait.
		bool running = co != null && co.MoveNext();
		++ctrlData.ScenarioConut;
		if (running)
		{
			ctrlData.isWait = true;
			// The value already taken by MoveNext is handed on first, then co itself is yielded so
			// that it continues from its second step rather than starting over.
			yield return co.Current;
			yield return co;
			// isWait stays set until the whole handler has finished.
			ctrlData.isWait = false;
		}
	}

	/// <summary>
	/// The file is chosen in this order: the tutorial-only run, a tutorial story step, an event
	/// past story, a main past story, and then the scenario stored for the user.
	/// </summary>
	string GetScenarioPath()
	{
		GameDataManager gdm = Singleton<GameDataManager>.Instance;
		int tuto = gdm.userData.Tutorial;
		if (ctrlData.isNotAdventure)
		{
			return "tutorial" + tuto.Complete(2);
		}
		string story = TutorialStory(tuto);
		if (story != null)
		{
			return story;
		}
		// Both past story cases read IdsList[0], so the list must not be empty while isPastStory
		// is set. End removes entries from it.
		if (gdm.EventStoryData.isPastStory)
		{
			return "es" + gdm.EventStoryData.IdsList[0].Complete(4) + "_txt";
		}
		if (gdm.PastStoryData.isPastStory)
		{
			// A PastStoryType of 0 gives a main story file; any other type gives an event file.
			return (gdm.PastStoryType == 0 ? "ms" : "es") + gdm.PastStoryData.IdsList[0].Complete(4) + "_txt";
		}
		string key = Singleton<UserDataController>.Instance.Id.ToString();
		int type = PlayerPrefs.GetInt(key + "ScenarioType");
		// Types 0 and 1 give a main story and any other type an event story. A missing key reads
		// as 0, so with nothing stored the result is a main story with id 0.
		return (type == 0 || type == 1 ? "ms" : "es") + PlayerPrefs.GetInt(key + "ScenarioId").Complete(4) + "_txt";
	}

	// The stories of the tutorial steps that play in the story scene.
	string TutorialStory(int tuto)
	{
		switch ((TutorialController.TutorialType)tuto)
		{
			case TutorialController.TutorialType.TUTO_SCENARIO_1: return "tutorial01";
			case TutorialController.TutorialType.USER_NAME:
			case TutorialController.TutorialType.TUTO_SCENARIO_2: return "tutorial02";
			case TutorialController.TutorialType.SCENARIO_1_A: return "ms0001_txt";
			case TutorialController.TutorialType.SCENARIO_1_B: return "ms0002_txt";
			case TutorialController.TutorialType.SCENARIO_1_C: return "ms0003_txt";
		}
		// Any other step returns null, and both GetScenarioPath and End take null to mean this is
		// not a tutorial story.
		return null;
	}

	/// <summary>
	/// Sets isScenarioEnd first, so the reading loop and the tap wait in MainAdventure both stop.
	/// </summary>
	public void End()
	{
		ctrlData.isScenarioEnd = true;
		ctrlData.isFastForward = false;
		// The time scale is put back to 1 before any scene change, however it was left.
		Time.timeScale = 1.0f;
		if (ctrlData.isNotAdventure)
		{
			ctrlTuto.SetEndAction();
			return;
		}
		// The return data is cleared for every story run, but not for the tutorial-only run, which
		// returns before this.
		Singleton<AdventureReturnController>.Instance.DeleteData();
		GameDataManager gdm = Singleton<GameDataManager>.Instance;
		int tuto = gdm.userData.Tutorial;
		if (TutorialStory(tuto) != null)
		{
			// The tutorial goes on with the step that follows this story.
			TutorialController.TutorialType next = ((TutorialController.TutorialType[])Enum.GetValues(typeof(TutorialController.TutorialType))).Where(t => (int)t > tuto).Min();
			gdm.userData.SaveUserTutorialData(next, () => Singleton<TutorialManager>.Instance.CheckTutorialFlg());
			return;
		}
		SCENE_NAME scene = Singleton<GameSceneManager>.Instance.preSceneName;
		if (gdm.EventStoryData.isPastStory)
		{
			// Drops the event story that just played. Another remaining id plays next in
			// Adventure; otherwise the player goes to Mypage.
			gdm.EventStoryData.IdsList.RemoveAt(0);
			gdm.EventStoryData.isPastStory = gdm.EventStoryData.IdsList.Count != 0;
			scene = gdm.EventStoryData.isPastStory ? SCENE_NAME.Adventure : SCENE_NAME.Mypage;
		}
		else if (gdm.PastStoryData.isPastStory)
		{
			// A main story plays its scenes one after another; the list is copied so the story list keeps its own.
			bool more = gdm.PastStoryType == 0 && gdm.PastStoryData.IdsList.Count > 1;
			if (more)
			{
				gdm.PastStoryData.IdsList = gdm.PastStoryData.IdsList.GetRange(1, gdm.PastStoryData.IdsList.Count - 1);
			}
			// When a past story has no further scene, it goes to SCENE_NAME.Other.
			scene = more ? SCENE_NAME.Adventure : SCENE_NAME.Other;
		}
		else if (scene == SCENE_NAME.Solo)
		{
			// A story before a quest goes on to its battle; any other goes back to the map.
			string key = Singleton<UserDataController>.Instance.Id.ToString();
			int id = PlayerPrefs.GetInt(key + "ScenarioId");
			// Both the main and the event master data are searched, and a match in either counts.
			// A missing key reads as id 0.
			bool before = CacheManager.AdventureMasterData.Values.Any(d => d.Values.Any(a => a.id == id && a.bef_aft == 0))
				|| CacheManager.EventAdventureMasterData.Values.Any(d => d.Values.Any(a => a.id == id && a.bef_aft == 0));
			scene = before ? SCENE_NAME.Battle : SCENE_NAME.Solo;
		}
		else if (scene == SCENE_NAME.Battle)
		{
			// After a story that followed a battle, play returns to Solo.
			scene = SCENE_NAME.Solo;
		}
		Singleton<GameSceneManager>.Instance.ChangeScene(scene);
	}

	/// <summary>
	/// i is the index of the '='. The result runs to the next ',' or ']', or to the end of the
	/// text. For "[wait_time=1.5]" with i on '=', it returns "1.5"; with i on the last character,
	/// it returns "".
	/// </summary>
	string ValueAt(int i)
	{
		string text = ctrlData.ScenarioText;
		int end = i + 1;
		while (end < text.Length && text[end] != ',' && text[end] != ']')
		{
			++end;
		}
		return text.Substring(i + 1, end - i - 1);
	}

	// Value readers: the cursor (or index) is on the '=' and the value runs to the next ',' or ']'.
	// GetStr, GetInt and GetFloat leave the cursor on the value's last character.
	public string GetStrIndex(int i)
	{
		// Trim removes quotes from both ends independently, so an unbalanced quote is dropped as
		// well.
		return ValueAt(i).Trim('"');
	}

	public int GetIntIndex(int i)
	{
		return GetStrIndex(i).ToInt32();
	}

	public string GetStr()
	{
		string value = ValueAt(ctrlData.ScenarioConut);
		// The cursor moves by the raw length, quotes included. From the '=' in "=1.5]" it moves 3
		// and lands on '5'.
		ctrlData.ScenarioConut += value.Length;
		return value.Trim('"');
	}

	public int GetInt()
	{
		return GetStr().ToInt32();
	}

	public float GetFloat()
	{
		return GetStr().ToSingle();
	}

	// ease 1 slows down towards the end, ease 2 speeds up from the start, anything else is linear.
	float GetRate(float time, float endTime, int ease)
	{
		// An endTime of 0 or below gives 1 at once, and a time past endTime is held at 1. At t =
		// 0.5, ease 0 gives 0.5, ease 1 gives 0.75, ease 2 gives 0.25 and any other ease gives
		// 0.5.
		float t = endTime <= 0 ? 1f : Mathf.Clamp01(time / endTime);
		// 0 linear, 1 ease-out, 2 ease-in, any other ease-in-out, as the game's other interpolations.
		return ease == 0 ? t : ease == 1 ? 1f - (1f - t) * (1f - t) : ease == 2 ? t * t : t * t * (3f - 2f * t);
	}

	/// <summary>
	/// The result is from plus the eased share of the distance. Time 1 of 2 with ease 1, from 0 to
	/// 10, gives 7.5.
	/// </summary>
	public Vector3 GetVecInterpolation(float time, float endTime, Vector3 from, Vector3 to, int ease)
	{
		return from + (to - from) * GetRate(time, endTime, ease);
	}

	public float GetFloatInterpolation(float time, float endTime, float from, float to, int ease)
	{
		return from + (to - from) * GetRate(time, endTime, ease);
	}

	public void DebugLog(string text)
	{
		Debug.Log(text);
	}

	public void UnLoadUnitVoice()
	{
		Singleton<CriSoundLoader>.Instance.UnloadUnitVoice(ctrlData.VoiceUnitId, ctrlData.VoiceType, ctrlData.CueName);
	}

	public void UnLoadEnemyVoice()
	{
		Singleton<CriSoundLoader>.Instance.UnloadMonsterBaseVoice(ctrlData.VoiceUnitId);
	}

	public void OneUnLoadUnitVoice(int unitId, UnitVoiceType type, string cueName)
	{
		Singleton<CriSoundLoader>.Instance.UnloadUnitVoice(unitId, type, cueName);
	}

	// Swaps the mini character's weapon parts for those of a loaded weapon; the own parts are kept hidden as "..._def".
	public void SetUnitWeapon(AdventureMiniCharaController ctrlAnim, int weaponId)
	{
		// Restoring first means repeated calls never stack a second "_def" suffix or leave an
		// earlier weapon in place.
		SetInitUnitWeapon(ctrlAnim);
		// The weapon is taken from the loaded objects stored under the WEAPON load type and keyed
		// by its id as a string.
		GameObject weapon = Instantiate(ctrlData.AllLoadObjDic[(int)AdventureData.LoadType.WEAPON][weaponId.ToString()]) as GameObject;
		Transform[] parts = weapon.GetComponentsInChildren<Transform>(true);
		// GetComponentsInChildren returns an array, so renaming and reparenting inside the loop do
		// not change what is visited.
		foreach (Transform def in ctrlAnim.GetComponentsInChildren<Transform>(true))
		{
			if (def.name != "weapon" && def.name != "sub_weapon")
			{
				continue;
			}
			Transform part = parts.FirstOrDefault(p => p.name == def.name);
			def.gameObject.SetActive(false);
			// The original part is renamed even when the weapon has no matching part, so
			// SetInitUnitWeapon can always restore it.
			def.name += "_def";
			if (part == null)
			{
				continue;
			}
			// With worldPositionStays set to false the part keeps its local transform and takes
			// the place of the hidden original.
			part.SetParent(def.parent, false);
			foreach (Renderer renderer in part.GetComponentsInChildren<Renderer>(true))
			{
				// Keys run 0, 1, 2 and so on in order of addition. Reading renderer.material gives
				// each renderer its own material instance.
				ctrlAnim.WeaponDic.Add(ctrlAnim.WeaponDic.Count, renderer.material);
			}
		}
		// Only the emptied instance root is destroyed; the parts moved out stay on the character.
		Destroy(weapon);
	}

	public void SetInitUnitWeapon(AdventureMiniCharaController ctrlAnim)
	{
		foreach (Transform def in ctrlAnim.GetComponentsInChildren<Transform>(true))
		{
			if (def.name != "weapon_def" && def.name != "sub_weapon_def")
			{
				continue;
			}
			// Removes the 4-character "_def" suffix, so "weapon_def" becomes "weapon".
			string name = def.name.Substring(0, def.name.Length - 4);
			// The added part is found before the original is renamed back; after the rename, Find
			// could return the original itself.
			Transform added = def.parent.Find(name);
			if (added != null)
			{
				// The part is detached first because Destroy only takes effect at the end of the
				// frame, and until then it could still be found under the parent.
				added.SetParent(null);
				Destroy(added.gameObject);
			}
			def.name = name;
			def.gameObject.SetActive(true);
		}
		// The materials of the removed parts are dropped together with them.
		ctrlAnim.WeaponDic.Clear();
	}

	public void SaveUserTutorialData(TutorialController.TutorialType type, UnityEngine.Events.UnityAction callback)
	{
		Singleton<GameDataManager>.Instance.userData.SaveUserTutorialData(type, callback);
	}

	public void MakeSmallLoadingWindow()
	{
		Singleton<GameUIManager>.Instance.ctrlLoading.MakeSmallLoadingWindow(LoadingController.LoadType.Connect);
	}

	public void DestroyLoadingWindow()
	{
		Singleton<GameUIManager>.Instance.ctrlLoading.DestroyLoadingWindow();
	}
}
