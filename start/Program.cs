// Start of the game: builds the root objects of the first scene (Logo) and drives the frame loop.
using System;
using System.Reflection;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;

static class Program
{
	static void Main(string[] args)
	{
		int frames = args.Length > 0 ? int.Parse(args[0]) : 0;

		GameObject root = new GameObject("GameManager") { tag = "GameController" };
		GameObject data = new GameObject("Data");
		data.transform.SetParent(root.transform);
		foreach (PropertyInfo p in typeof(GameDataManager).GetProperties(BindingFlags.Public | BindingFlags.Instance))
			if (p.PropertyType.IsSubclassOf(typeof(MonoBehaviour)) && p.PropertyType != typeof(UserDataController)) data.AddComponent(p.PropertyType);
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
		Func<string, GameObject> image = name => { GameObject o = new GameObject(name, typeof(RectTransform), typeof(RawImage)); o.transform.SetParent(logo.Canvas.transform); return o; };
		logo.DorbetorLogo = image("DorbetorLogo");
		logo.PhLogo = image("PhLogo");
		logo.AgeAdvice = image("AgeAdvice");
		logo.Back = image("Back");
		new GameObject("LogoManager").AddComponent<LogoManager>().SkipButton = new GameObject("Skip", typeof(RectTransform), typeof(Button)).GetComponent<Button>();

		for (int i = 0; (frames == 0 || i < frames) && !Host.quit; i++)
		{
			Host.Step();
			if (frames == 0) Thread.Sleep(TimeSpan.FromSeconds(Time.unscaledDeltaTime));
		}
	}
}
