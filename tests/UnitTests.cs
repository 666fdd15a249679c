// Tests of the unit part: units, level up, awakening, break limit, skins, sort, party and job craft.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using LitJson;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public abstract class UnitWorld : GameTest
{
	protected readonly TestServer Server = new TestServer();
	protected readonly List<string> Bodies = new List<string>();
	public static readonly List<string> Logs = new List<string>();

	protected UnitWorld()
	{
		Application.logMessageReceived += (m, s, t) => { if (t == LogType.Exception || t == LogType.Error) Logs.Add(m + "\n" + s); };
		GameObject root = new GameObject("GameManager") { tag = "GameController" };
		GameObject data = new GameObject("Data");
		data.transform.SetParent(root.transform);
		foreach (Type t in new[] { typeof(UserUnitDataController), typeof(PartyDataController), typeof(UserWeaponDataController), typeof(UserAccessoryDataController),
			typeof(UserUnitVoiceController), typeof(UserSkinData), typeof(JobcraftDataController), typeof(UserJobCategoryDataController), typeof(UserJobRuneDataController), typeof(UserJob) })
			data.AddComponent(t);
		GameObject ui = new GameObject("UIController");
		ui.transform.SetParent(root.transform);
		foreach (Type t in new[] { typeof(FadeController), typeof(PopupController), typeof(LoadingController) })
			ui.AddComponent(t);
		GameUIManager uiManager = root.AddComponent<GameUIManager>();
		uiManager.TapControllerPre = Resources.Load<GameObject>("TapController");
		uiManager.SceneFade = Resources.Load<GameObject>("SceneFade");
		uiManager.IconMaterial = new Material((Shader)null);
		root.AddComponent<AssetIconLoader>();
		new GameObject("Atom").AddComponent<Atom>();
		MemoryCleanManager mem = new GameObject("MemoryClean").AddComponent<MemoryCleanManager>();
		mem.UnitBgMat = mem.UnitLvUpBgMat = new Material((Shader)null);
		ui.GetComponent<LoadingController>().loadPrefabs = Enumerable.Range(0, 8).Select(i => (UnityEngine.Object)Resources.Load<GameObject>("Loading" + i)).ToArray();
		GameManager gm = root.AddComponent<GameManager>();
		StepUntil(() => gm.IsStarted, 10);
		Screen<FooderController>().enabled = false;
		Screen<HeaderController>().enabled = false;
		// The blank stand-in of the "ConnectingSmall" prefab has no RectTransform, so a loading window is kept up in its place.
		FieldInfo window = typeof(LoadingController).GetField("LoadingWindow", BindingFlags.NonPublic | BindingFlags.Instance);
		Host.Updated += keep = () => { if (GameUIManager.Instance.ctrlLoading != null) window.SetValue(GameUIManager.Instance.ctrlLoading, window.GetValue(GameUIManager.Instance.ctrlLoading) ?? new GameObject("Connecting")); };
		CriSoundManager.Instance.SoundContainer = new GameObject("Sounds");
		CriSoundManager.Instance.SoundPrefab = Resources.Load<CriAtomSource>("Sound").gameObject;
		GameDataManager.Instance.SetServerPath(JsonMapper.ToObject("{\"api_url\":\"" + Server.Url + "\"}"));
		CacheManager.UnitMasterData = M<UnitDataModel>("{'101':{'id':101,'name':'Ann','rarity':3,'job_id':1,'hp':100,'atk':50,'agi':10,'hp_grow':10,'atk_grow':5,'size':1.0},"
			+ "'102':{'id':102,'name':'Bea','rarity':4,'job_id':2,'hp':120,'atk':40,'agi':20,'hp_grow':20,'atk_grow':4,'size':1.0}}");
		CacheManager.RarityMasterData = M<RarityDataModel>("{'3':{'max_lv':40,'limit_break_value':4},'4':{'max_lv':50,'limit_break_value':4}}");
		CacheManager.GrowStageMasterData = M<GrowStageDataModel>("{'1':{'min_lv':1,'max_lv':10,'grow_rate':1.0},'2':{'min_lv':11,'max_lv':99,'grow_rate':1.5}}");
		CacheManager.UnitExpMasterData = M<UnitExpDataModel>("{" + string.Join(",", Enumerable.Range(1, 60).Select(l => "'" + l + "':{'lv':" + l + ",'exp':20}")) + "}");
		CacheManager.UnitAwakeningMasterData = new Dictionary<string, Dictionary<string, UnitAwakeningDataModel>>();
		CacheManager.UnitCommandMasterData = new Dictionary<string, Dictionary<string, UnitCommandDataModel>> { { "101", new Dictionary<string, UnitCommandDataModel>() }, { "102", new Dictionary<string, UnitCommandDataModel>() } };
		CacheManager.UnitVoiceListMasterData = new Dictionary<string, Dictionary<string, UnitVoiceListDataModel>> { { "101", new Dictionary<string, UnitVoiceListDataModel>() }, { "102", new Dictionary<string, UnitVoiceListDataModel>() } };
		CacheManager.UnitUnlockMasterData = new Dictionary<string, Dictionary<string, UnitUnlockDataModel>> { { "3", M<UnitUnlockDataModel>("{'1':{'lv':1}}") }, { "4", M<UnitUnlockDataModel>("{'1':{'lv':1}}") } };
	}

	readonly Action keep;

	public override void Dispose() { Host.Updated -= keep; System.IO.File.AppendAllText("/tmp/unitlogs.txt", GetType().Name + "\n" + string.Join("\n----\n", Logs)); Logs.Clear(); Server.Dispose(); base.Dispose(); }

	protected static void Own(string field, object value)
	{
		object p = typeof(UserDataController).GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(UserDataController.Instance);
		p.GetType().GetProperty("Value").SetValue(p, value);
	}

	protected static Dictionary<string, T> M<T>(string json) => JsonMapper.ToObject<Dictionary<string, T>>(json.Replace('\'', '"'));

	protected static string Unit(long id, int unitId, int level, int breaks = 0, int awake = 0, int skin = 0)
	{
		string s = "{'id':'" + id + "','unit_id':'" + unitId + "','level':'" + level + "','break_limit':'" + breaks + "','exp':'0','created_time':'2020-01-01 00:00:00','updated_time':'2020-01-01 00:00:00',"
			+ "'accessory01_id':'0','accessory02_id':'0','weapon_main_id':'0','weapon_sub_id':'0','awakening':'" + awake + "','exp_light_lv':'0','skin_id':'" + skin + "'";
		for (int i = 1; i <= 7; i++) s += ",'select_command0" + i + "':'0','command0" + i + "':'0'";
		return s + "}";
	}

	protected static string Answer(string userData) => ("{'returnCode':'0','data':{'user_data':{" + userData + "}}}").Replace('\'', '"');

	protected void Answers(string path, string json) { Server.On(path, b => { lock (Bodies) Bodies.Add(b); return json; }); }

	protected static void Load(string userData) => GameDataManager.Instance.SetData(JsonMapper.ToObject(Answer(userData)));

	// Builds a screen component as the scene holds it: every empty object field refers to a child object with that component.
	protected static T Screen<T>(Action<T> before = null) where T : Component
	{
		GameObject go = new GameObject(typeof(T).Name, typeof(RectTransform));
		go.SetActive(false);
		T c = go.AddComponent<T>();
		Wire(c, go, 0);
		if (before != null) before(c);
		go.SetActive(true);
		return c;
	}

	protected static T Wired<T>(T c) where T : Component { Wire(c, c.gameObject, 0); return c; }

	static void Wire(object c, GameObject parent, int depth)
	{
		foreach (FieldInfo f in c.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
		{
			Type t = f.FieldType.IsArray ? f.FieldType.GetElementType() : f.FieldType;
			if (t != typeof(GameObject) && (!typeof(Component).IsAssignableFrom(t) || t.IsAbstract)) continue;
			if (f.FieldType.IsArray)
			{
				Array a = (Array)f.GetValue(c);
				if (a == null || a.Length == 0) f.SetValue(c, a = Array.CreateInstance(t, 16));
				for (int i = 0; i < a.Length; i++) if (a.GetValue(i) == null) a.SetValue(Part(t, f.Name + i, parent, depth), i);
			}
			else if (f.GetValue(c) == null) f.SetValue(c, Part(t, f.Name, parent, depth));
		}
	}

	static object Part(Type t, string name, GameObject parent, int depth)
	{
		GameObject slot = new GameObject(name + "Slot", typeof(RectTransform)), go = new GameObject(name, typeof(RectTransform));
		slot.transform.SetParent(parent.transform);
		go.transform.SetParent(slot.transform);
		if (t == typeof(GameObject)) return go;
		Component c = go.AddComponent(t);
		if (depth < 1 && t.Assembly == typeof(GameManager).Assembly) Wire(c, go, depth + 1);
		return c;
	}
}

public class UnitJobTests : UnitWorld
{
	[Fact]
	public void LevelUpHoldSpendsCrystalsAndTakesTheLevelFromTheAnswer()
	{
		Load("'user_unit':[" + Unit(11, 101, 5) + "]");
		UnitLvUpControllerV2 lvup = Wired(UnitLvUpControllerV2.Instance);
		lvup.UnitData = GameDataManager.Instance.userUnitData.GetData(11);
		bool listUpdated = false;
		lvup.EndAction = () => listUpdated = true;
		Own("soulCristal", 1000L);
		UnitLvUpMainControllerV2 main = Screen<UnitLvUpMainControllerV2>(m => { m.BackBg.AddComponent<SpriteRenderer>(); m.MaskBg.AddComponent<SpriteRenderer>(); });
		main.StartCoroutine(main.Init());
		Host.Step(20);
		Answers("api/unitlvup/use", Answer("'user_unit':[" + Unit(11, 101, 7) + "]"));
		main.CtrlLongTap.onTap.Invoke(Vector2.zero);
		Host.Step(45);
		main.CtrlLongTap.onExit.Invoke();
		StepUntil(() => listUpdated, 200);
		Assert.Equal("", Bodies[0]);
		Assert.Equal(7, lvup.UnitData.level);
		Assert.Equal("7", main.UnitLvText.text);
	}

	[Fact]
	public void AwakeningRequestTakesTheAwakenedUnitFromTheAnswer()
	{
		CacheManager.UnitAwakeningMasterData["101"] = M<UnitAwakeningDataModel>("{'1':{'awakening':1,'hp':30,'atk':7,'agi':2,'light_lv':5," + string.Join(",", Enumerable.Range(1, 4).Select(i => "'required_item_type_" + i + "':5,'required_item_id_" + i + "':1,'required_item_value_" + i + "':10")) + "},'2':{'awakening':2,'hp':60,'atk':14,'agi':4,'light_lv':9}}");
		Load("'user_unit':[" + Unit(11, 101, 5) + "]");
		UnitAwakeController.Instance.UnitData = GameDataManager.Instance.userUnitData.GetData(11);
		Wired(UnitAwakeController.Instance);
		UnitAwakeMainController main = Screen<UnitAwakeMainController>(m => { m.BackBg.AddComponent<SpriteRenderer>(); m.MaskBg.AddComponent<SpriteRenderer>(); });
		main.StartCoroutine(main.Init());
		Host.Step(20);
		Answers("api/unit/awakening", Answer("'user_unit':[" + Unit(11, 101, 5, awake: 1) + "]"));
		typeof(UnitAwakeMainController).GetMethod("Transmission", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(main, null);
		StepUntil(() => UnitAwakeController.Instance.UnitData.awake == 1, 200);
		Assert.Equal("", Bodies[0]);
		Assert.Equal(100 + 4 * 10 + 30, UnitAwakeController.Instance.UnitData.hp);
		Host.Step(100);
	}
}
