// Start of the game: builds the root objects of the first scene (Logo) and drives the frame loop.
using System;
using System.Reflection;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;

public static class Program
{
	static void Main(string[] args)
	{
		int frames = args.Length > 0 ? int.Parse(args[0]) : 0;
		BuildScene();
		BuildLogo();
		for (int i = 0; (frames == 0 || i < frames) && !Host.quit; i++)
		{
			Host.Step();
			if (frames == 0) Thread.Sleep(TimeSpan.FromSeconds(Time.unscaledDeltaTime));
		}
	}

	/// <summary>The root objects that the first scene holds: GameManager with Data and UIController, Config, Atom.</summary>
	public static GameManager BuildScene()
	{
		// A shipped Android build: in-app billing on, so purchases go through the store and carry its receipt.
		new GameObject("Config").AddComponent<Config>().UseGoogleIAB = true;
		GameObject root = new GameObject("GameManager") { tag = "GameController" };
		GameUIManager uiManager = root.AddComponent<GameUIManager>();
		uiManager.TapControllerPre = Resources.Load<GameObject>("TapController");
		uiManager.SceneFade = Resources.Load<GameObject>("SceneFade");
		// The managers sit on the root, which scene changes keep (GameSceneManager.GetRootName); they come before the
		// data controllers, whose Awake asks for them.
		foreach (Type t in new[] { typeof(AssetIconLoader), typeof(GameSceneManager), typeof(GameDataManager), typeof(GameMasterManager), typeof(NetworkManager), typeof(TutorialManager) })
			root.AddComponent(t);
		GameObject data = new GameObject("Data");
		data.transform.SetParent(root.transform);
		foreach (PropertyInfo p in typeof(GameDataManager).GetProperties(BindingFlags.Public | BindingFlags.Instance))
			if (p.PropertyType.IsSubclassOf(typeof(MonoBehaviour))) data.AddComponent(p.PropertyType);
		GameObject ui = new GameObject("UIController");
		ui.transform.SetParent(root.transform);
		foreach (Type t in new[] { typeof(FadeController), typeof(PopupController), typeof(LoadingController), typeof(ShopController), typeof(StaminaShopController), typeof(AgeCheckController) })
			ui.AddComponent(t);
		// One loading prefab for each LoadingController.LOAD_UI_SIZE.
		ui.GetComponent<LoadingController>().loadPrefabs = Array.ConvertAll(Enum.GetNames(typeof(LoadingController.LOAD_UI_SIZE)), n => (UnityEngine.Object)Resources.Load<GameObject>("Loading" + n));
		CriSoundManager sound = root.AddComponent<CriSoundManager>();
		sound.SoundPrefab = new GameObject("SoundSource", typeof(CriAtomSource));
		sound.SoundPrefab.transform.SetParent(root.transform);
		sound.SoundContainer = new GameObject("SoundContainer");
		sound.SoundContainer.transform.SetParent(root.transform);
		GameObject atom = new GameObject("Atom");
		atom.AddComponent<Atom>();
		UnityEngine.Object.DontDestroyOnLoad(atom);
		return root.AddComponent<GameManager>();
	}

	/// <summary>The logo screen; returns its skip button.</summary>
	public static Button BuildLogo()
	{
		LogoObjects logo = new GameObject("LogoObjects").AddComponent<LogoObjects>();
		logo.Canvas = new GameObject("Canvas", typeof(RectTransform));
		Func<string, GameObject> image = name => { GameObject o = new GameObject(name, typeof(RectTransform), typeof(RawImage)); o.transform.SetParent(logo.Canvas.transform); return o; };
		logo.DorbetorLogo = image("DorbetorLogo");
		logo.PhLogo = image("PhLogo");
		logo.AgeAdvice = image("AgeAdvice");
		logo.Back = image("Back");
		Button skip = new GameObject("Skip", typeof(RectTransform), typeof(Button)).GetComponent<Button>();
		new GameObject("LogoManager").AddComponent<LogoManager>().SkipButton = skip;
		return skip;
	}
}
