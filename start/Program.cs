// Start of the game: builds the root objects of the first scene (Logo) and drives the frame loop.
using System;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;

static class Program
{
	static int Main(string[] args)
	{
		int frames = args.Length > 0 ? int.Parse(args[0]) : 0;

		GameObject root = new GameObject("GameManager") { tag = "GameController" };
		GameObject data = new GameObject("Data");
		data.transform.SetParent(root.transform);
		foreach (Type t in new[] { typeof(AppDataController), typeof(UserUnitDataController), typeof(PartyDataController), typeof(GiftDataController),
			typeof(InfomationDataController), typeof(MissionDataController), typeof(JobcraftDataController), typeof(UserAccessoryDataController),
			typeof(UserQuestDataController), typeof(UserQuestMapDataController), typeof(UserMultiQuestDataController), typeof(UserMultiQuestMissionDataController),
			typeof(UserEventMultiQuestDataController), typeof(UserEventMultiQuestMissionDataController), typeof(UserStaminaRecoverItemController),
			typeof(UserMapRootDataController), typeof(UserZoneMissionController), typeof(UserMapPositionController), typeof(UserEffectDataController),
			typeof(UserRaidEventDataController), typeof(UserEventDataController), typeof(UserRaidEventRewardDataController), typeof(UserRaidQuestDataController),
			typeof(UserEventItemDataController), typeof(UserEventRewardDataController), typeof(UserEventAdventureController), typeof(UserHintDataController),
			typeof(UserExperienceQuestDataController), typeof(UserJobRuneDataController), typeof(UserJob), typeof(UserJobCategoryDataController),
			typeof(UserExpItemDataController), typeof(GachaDataController), typeof(UserItemDataController), typeof(UserIconDataController),
			typeof(LoginBonusDataController), typeof(UnitWordsDataController), typeof(PrefsDataController), typeof(EventDataController),
			typeof(UserUnitVoiceController), typeof(UserRaidTwitterDataController), typeof(SendFoxController), typeof(ItemDataController),
			typeof(LockItemFlagDataController), typeof(UserExperienceZoneMissionDataController), typeof(UserMovieDataController), typeof(GachaItemConnectData),
			typeof(UserWeaponDataController), typeof(UserVipDataController), typeof(UserEventFirstClearDataController), typeof(UserGuildDataController),
			typeof(UserGuildRaidQuestDataController), typeof(UserGuildRaidRewardDataController), typeof(UserGuildRaidMissionDataController),
			typeof(GuildRaidDataController), typeof(UserSkinData), typeof(DimensionRewardDataController) })
			data.AddComponent(t);
		GameObject ui = new GameObject("UIController");
		ui.transform.SetParent(root.transform);
		foreach (Type t in new[] { typeof(FadeController), typeof(PopupController), typeof(LoadingController), typeof(ShopController), typeof(StaminaShopController) })
			ui.AddComponent(t);
		GameUIManager uiManager = root.AddComponent<GameUIManager>();
		uiManager.TapControllerPre = Resources.Load<GameObject>("TapController");
		uiManager.SceneFade = Resources.Load<GameObject>("SceneFade");
		root.AddComponent<AssetIconLoader>();
		GameObject atom = new GameObject("Atom");
		atom.AddComponent<Atom>();
		UnityEngine.Object.DontDestroyOnLoad(atom);
		root.AddComponent<GameManager>();

		LogoObjects logo = new GameObject("LogoObjects").AddComponent<LogoObjects>();
		logo.Canvas = new GameObject("Canvas", typeof(RectTransform));
		foreach (string name in new[] { "DorbetorLogo", "PhLogo", "AgeAdvice", "Back" })
		{
			GameObject o = new GameObject(name, typeof(RectTransform), typeof(RawImage));
			o.transform.SetParent(logo.Canvas.transform);
			typeof(LogoObjects).GetField(name).SetValue(logo, o);
		}
		new GameObject("LogoManager").AddComponent<LogoManager>().SkipButton = new GameObject("Skip", typeof(RectTransform), typeof(Button)).GetComponent<Button>();

		for (int i = 0; (frames == 0 || i < frames) && !Host.quit; i++)
		{
			Host.Step();
			if (frames == 0) Thread.Sleep(TimeSpan.FromSeconds(Time.unscaledDeltaTime));
		}
		return 0;
	}
}
