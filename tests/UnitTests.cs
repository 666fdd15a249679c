// Tests of the unit part: level up, awakening, break limit, skins, the party, job craft gifts, the unit list and its sort rules.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Reflection;
using LitJson;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

public abstract class UnitWorld : GameTest
{
	protected readonly TestServer Server = new TestServer();
	protected readonly List<NameValueCollection> Posts = new List<NameValueCollection>();
	readonly Action keepLoading;

	// The root objects of the scene (as start/Program.cs builds them), the scene's header and footer, and a small master data set.
	protected UnitWorld()
	{
		ClearMasters();
		GameManager manager = Program.BuildScene();
		GameUIManager uiManager = manager.GetComponent<GameUIManager>();
		uiManager.IconMaterial = new Material((Shader)null);
		MemoryCleanManager memory = new GameObject("MemoryClean").AddComponent<MemoryCleanManager>();
		memory.UnitBgMat = memory.UnitLvUpBgMat = new Material((Shader)null);
		StepUntil(() => manager.IsStarted, 10);
		Screen<FooderController>().enabled = false;
		Screen<HeaderController>().enabled = false;
		// The blank stand-in of the "ConnectingSmall" prefab has no RectTransform, so a loading window is kept up in its place.
		FieldInfo window = typeof(LoadingController).GetField("LoadingWindow", BindingFlags.NonPublic | BindingFlags.Instance);
		Host.Updated += keepLoading = () => window.SetValue(uiManager.ctrlLoading, window.GetValue(uiManager.ctrlLoading) ?? new GameObject("Connecting"));
		GameDataManager.Instance.SetServerPath(JsonMapper.ToObject("{\"api_url\":\"" + Server.Url + "\"}"));

		CacheManager.UnitMasterData = M<UnitDataModel>("{'101':{'id':101,'name':'Ann','rarity':3,'job_id':1,'hp':100,'atk':50,'agi':10,'hp_grow':10,'atk_grow':5,'size':1.0},"
			+ "'102':{'id':102,'name':'Bea','rarity':4,'job_id':2,'hp':120,'atk':40,'agi':20,'hp_grow':20,'atk_grow':4,'size':1.0}}");
		CacheManager.RarityMasterData = M<RarityDataModel>("{'3':{'max_lv':40,'limit_break_value':4},'4':{'max_lv':50,'limit_break_value':4}}");
		CacheManager.GrowStageMasterData = M<GrowStageDataModel>("{'1':{'min_lv':1,'max_lv':10,'grow_rate':1.0},'2':{'min_lv':11,'max_lv':99,'grow_rate':1.5}}");
		CacheManager.UnitExpMasterData = M<UnitExpDataModel>("{" + string.Join(",", Enumerable.Range(1, 60).Select(l => "'" + l + "':{'lv':" + l + ",'exp':20}")) + "}");
		CacheManager.LimitBreakMasterData = new Dictionary<string, Dictionary<string, LimitBreakDataModel>> { { "3", M<LimitBreakDataModel>("{'1':{'tears':5},'2':{'tears':10},'3':{'tears':20},'4':{'tears':40}}") } };
		CacheManager.UnitCommandMasterData = new Dictionary<string, Dictionary<string, UnitCommandDataModel>> { { "101", new Dictionary<string, UnitCommandDataModel>() }, { "102", new Dictionary<string, UnitCommandDataModel>() } };
		CacheManager.UnitVoiceListMasterData = new Dictionary<string, Dictionary<string, UnitVoiceListDataModel>> { { "101", new Dictionary<string, UnitVoiceListDataModel>() }, { "102", new Dictionary<string, UnitVoiceListDataModel>() } };
		CacheManager.UnitUnlockMasterData = new Dictionary<string, Dictionary<string, UnitUnlockDataModel>> { { "3", M<UnitUnlockDataModel>("{'1':{'lv':1}}") }, { "4", M<UnitUnlockDataModel>("{'1':{'lv':1}}") } };
	}

	public override void Dispose() { Host.Updated -= keepLoading; Server.Dispose(); ClearMasters(); base.Dispose(); }

	static void ClearMasters()
	{
		foreach (FieldInfo f in typeof(CacheManager).GetFields(BindingFlags.Public | BindingFlags.Static))
			if (f.FieldType.IsGenericType && f.FieldType.GetGenericTypeDefinition() == typeof(Dictionary<,>)) f.SetValue(null, Activator.CreateInstance(f.FieldType));
	}

	protected static Dictionary<string, T> M<T>(string json) => JsonMapper.ToObject<Dictionary<string, T>>(json.Replace('\'', '"'));

	// One owned unit as the server sends it.
	protected static string Unit(long id, int unitId, int level, int breaks = 0, int awake = 0, int skin = 0, int light = 0, string command01 = "0", int select01 = 0)
	{
		string s = "{'id':'" + id + "','unit_id':'" + unitId + "','level':'" + level + "','break_limit':'" + breaks + "','exp':'0','created_time':'2020-01-01 00:00:00','updated_time':'2020-01-01 00:00:00',"
			+ "'accessory01_id':'0','accessory02_id':'0','weapon_main_id':'0','weapon_sub_id':'0','awakening':'" + awake + "','exp_light_lv':'" + light + "','skin_id':'" + skin + "',"
			+ "'command01':'" + command01 + "','select_command01':'" + select01 + "'";
		for (int i = 2; i <= 7; i++) s += ",'select_command0" + i + "':'0','command0" + i + "':'0'";
		return s + "}";
	}

	protected static string Answer(string userData) => ("{'returnCode':'0','data':{'user_data':{" + userData + "}}}").Replace('\'', '"');

	protected static void Load(string userData) => GameDataManager.Instance.SetData(JsonMapper.ToObject(Answer(userData)));

	protected static UserUnitData Owned(long id) => GameDataManager.Instance.userUnitData.GetData(id);

	protected void Answers(string path, string json) => Server.On(path, body => { lock (Posts) Posts.Add(System.Web.HttpUtility.ParseQueryString(body)); return json; });

	// The player's stock, which only the server's full user record sets.
	protected static void Own(string field, object value)
	{
		FieldInfo f = typeof(UserDataController).GetField(field, BindingFlags.NonPublic | BindingFlags.Instance);
		PropertyInfo reactive = f.FieldType.GetProperty("Value");
		if (reactive == null) f.SetValue(UserDataController.Instance, value); else reactive.SetValue(f.GetValue(UserDataController.Instance), value);
	}

	// The confirmation popups come from Resources, which the stand-in leaves blank, so their OK handler is called directly.
	protected static void Confirm(object screen, string handler) => screen.GetType().GetMethod(handler, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(screen, null);

	// A screen component as its prefab holds it: each empty object reference points at a child with that component.
	protected static T Screen<T>(Action<T> before = null) where T : Component
	{
		GameObject go = new GameObject(typeof(T).Name, typeof(RectTransform));
		go.SetActive(false);
		T c = Wired(go.AddComponent<T>());
		if (before != null) before(c);
		go.SetActive(true);
		return c;
	}

	protected static T Wired<T>(T c, int depth = 0) where T : Component
	{
		foreach (FieldInfo f in c.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
		{
			Type t = f.FieldType.IsArray ? f.FieldType.GetElementType() : f.FieldType;
			if (t != typeof(GameObject) && (!typeof(Component).IsAssignableFrom(t) || t.IsAbstract)) continue;
			Array a = f.GetValue(c) as Array;
			if (f.FieldType.IsArray && (a == null || a.Length == 0)) f.SetValue(c, a = Array.CreateInstance(t, 4));
			for (int i = 0; i < (a == null ? 1 : a.Length); i++)
				if ((a == null ? f.GetValue(c) : a.GetValue(i)) == null)
				{
					GameObject slot = new GameObject(f.Name + "Slot", typeof(RectTransform)), go = new GameObject(f.Name, typeof(RectTransform));
					slot.transform.SetParent(c.transform);
					go.transform.SetParent(slot.transform);
					object part = t == typeof(GameObject) ? go : (object)go.AddComponent(t);
					if (part is Component p && depth < 1 && t.Assembly == typeof(GameManager).Assembly) Wired(p, depth + 1);
					if (a == null) f.SetValue(c, part); else a.SetValue(part, i);
				}
		}
		return c;
	}
}

public class UnitJobTests : UnitWorld
{
	[Fact]
	public void HoldingLevelUpSpendsCrystalsAndTheAnswerGivesTheNewLevel()
	{
		Load("'user_unit':[" + Unit(11, 101, 5) + "]");
		Own("soulCristal", 1000L);
		UnitLvUpControllerV2 lvup = Wired(UnitLvUpControllerV2.Instance);
		lvup.UnitData = Owned(11);
		bool listUpdated = false;
		lvup.EndAction = () => listUpdated = true;
		UnitLvUpMainControllerV2 main = Screen<UnitLvUpMainControllerV2>(m => { m.BackBg.AddComponent<SpriteRenderer>(); m.MaskBg.AddComponent<SpriteRenderer>(); });
		main.StartCoroutine(main.Init());
		Host.Step(20);
		Answers("api/unitlvup/use", Answer("'user_unit':[" + Unit(11, 101, 7) + "]"));
		main.CtrlLongTap.onTap.Invoke(Vector2.zero);
		StepUntil(() => main.UnitLvText.text == "7", 100);
		main.CtrlLongTap.onExit.Invoke();
		StepUntil(() => listUpdated, 200);
		Assert.Equal("11", Posts[0]["user_unit_id"]);
		Assert.InRange(int.Parse(Posts[0]["num"]), 40, 59);
		Assert.Equal(7, lvup.UnitData.level);
	}

	[Fact]
	public void AwakeningTakesTheAwakenedUnitFromTheAnswer()
	{
		CacheManager.UnitAwakeningMasterData["101"] = M<UnitAwakeningDataModel>("{'1':{'awakening':1,'hp':30,'atk':7,'agi':2,"
			+ string.Join(",", Enumerable.Range(1, 4).Select(i => "'required_item_type_" + i + "':5,'required_item_id_" + i + "':1,'required_item_value_" + i + "':10")) + "},'2':{'awakening':2}}");
		Load("'user_unit':[" + Unit(11, 101, 5) + "]");
		Wired(UnitAwakeController.Instance).UnitData = Owned(11);
		UnitAwakeMainController main = Screen<UnitAwakeMainController>(m => { m.BackBg.AddComponent<SpriteRenderer>(); m.MaskBg.AddComponent<SpriteRenderer>(); });
		main.StartCoroutine(main.Init());
		Host.Step(20);
		Answers("api/unit/awakening", Answer("'user_unit':[" + Unit(11, 101, 5, awake: 1) + "]"));
		Confirm(main, "Transmission");
		StepUntil(() => UnitAwakeController.Instance.UnitData.awake == 1, 200);
		Assert.Equal("11", Posts[0]["user_unit_id"]);
		Assert.Equal(140 + 30, UnitAwakeController.Instance.UnitData.hp);
	}

	[Fact]
	public void BreakLimitSendsTheChosenStepsAndTakesTheNewCap()
	{
		Load("'user_unit':[" + Unit(11, 101, 40) + "]");
		Own("breakLimitItem", 100);
		BreakLimitControllerV3 screen = Screen<BreakLimitControllerV3>();
		screen.Init(Owned(11));
		screen.BreakUpButton[1].onClick.Invoke();
		Answers("api/unit/summary/break_limit", Answer("'user_unit':[" + Unit(11, 101, 40, breaks: 2) + "]"));
		Confirm(screen, "BreakLimitTransmission");
		StepUntil(() => screen.Data.limit_over_num == 2, 200);
		Assert.Equal("2", Posts[0]["num"]);
		Assert.Equal(50, screen.Data.max_lv);
	}

	[Fact]
	public void SkinChosenInTheListIsShownEquippedOnEveryButton()
	{
		CacheManager.SkinMasterData = M<SkinDataModel>("{'7':{'id':7,'chara_id':101,'skin_name':'Summer','hp':10}}");
		Load("'user_unit':[" + Unit(11, 101, 5) + "]");
		GameDataManager.Instance.userSkinData.SetData(JsonMapper.ToObject("{\"101\":[7]}"));
		GameObject popup = Screen<PopupObjects>().gameObject;
		Wired(popup.AddComponent<UnitSkinBaseController>());
		UnitSkinController skins = Screen<UnitSkinController>();
		skins.CtrlInstance.CtrlObj = skins.CtrlObj;
		skins.CtrlObj.UnitSkinListBasePre = Screen<UnitSkinBaseController>(b => b.UnitSkinDetailPopup = popup).gameObject;
		skins.CtrlData.Data = Owned(11);
		skins.SetSkinList();
		UnitSkinBaseController summer = skins.CtrlData.SkinBaseDic[7];
		Answers("api/unit/skin/change", Answer("'user_unit':[" + Unit(11, 101, 5, skin: 7) + "]"));
		summer.Click.OnClick.Invoke();
		GameObject.Find("PopupObjects(Clone)").GetComponent<PopupObjects>().positiveBtn.onClick.Invoke();
		StepUntil(() => summer.Equiped.activeSelf, 200);
		Assert.Equal(new[] { "11", "7" }, new[] { Posts[0]["user_unit_id"], Posts[0]["skin_id"] });
		Assert.False(skins.CtrlData.SkinBaseDic[0].Equiped.activeSelf);
	}

	[Fact]
	public void PartyEditsAreSavedWhenTheUnitScreenCloses()
	{
		string party = "{'id':'1','name':'A','leader_index':1,'unit01_id':'11','unit02_id':'12','unit03_id':'0','unit04_id':'0'}";
		Load("'user_unit':[" + Unit(11, 101, 5) + "," + Unit(12, 102, 5) + "],'user_party':[" + party + "]");
		Own("currentPartyId", 1L);
		UnitMainV2Data.Instance.CloneData = GameDataManager.Instance.partyData.PartyDataClone();
		PartyData edit = UnitMainV2Data.Instance.CloneData[0];
		edit.SetUnitID(2, 0);
		edit.SetUnitID(3, 12);
		edit.SetleaderIndex(12);
		Answers("api/party/save", Answer("'user_party':[" + party.Replace("'leader_index':1", "'leader_index':3").Replace("'12','unit03_id':'0'", "'0','unit03_id':'12'") + "]"));
		UnitMainV2Controller main = new GameObject("UnitMain").AddComponent<UnitMainV2Controller>();
		main.StartCoroutine(main.ChangeSceneAction());
		StepUntil(() => GameDataManager.Instance.partyData.Data[0].unit03_id == 12, 200);
		Assert.Equal(new[] { "1", "11", "0", "12", "3" }, new[] { "current_id", "parties[0][unit01_id]", "parties[0][unit02_id]", "parties[0][unit03_id]", "parties[0][leader_index]" }.Select(k => Posts[0][k]));
		Host.Step(2);
		Assert.False(main.IsPartyChange());
	}

	[Theory]
	[InlineData("0", true)]
	[InlineData("1", false)]
	public void JobCraftGiftIsTakenOnlyWhenTheServerAgrees(string returnCode, bool taken)
	{
		new GameObject("Jobcraft").AddComponent<JobcraftDataManager>();
		Answers("api/job_craft/gift/take", "{\"returnCode\":\"" + returnCode + "\",\"data\":{}}");
		bool done = false;
		JobcraftConnectController.Instance.StartCoroutine(JobcraftConnectController.Instance.GetGiftConnect(2, 5, () => done = true));
		StepUntil(() => Posts.Count > 0 && BackButtonManager.Instance.GetEneble(), 200);
		Assert.Equal(new[] { "2", "5" }, new[] { Posts[0]["jid"], Posts[0]["gid"] });
		Assert.Equal(taken, done);
	}

	[Fact]
	public void UnitListShowsUnitsOfTheChosenJobsFirstInTheChosenOrder()
	{
		Load("'user_unit':[" + Unit(11, 101, 5) + "," + Unit(12, 102, 9) + "," + Unit(13, 101, 30) + "]");
		UnitSortV2.SavePriorityJob(~0 ^ 2);
		UnitSortV2.SaveSortDefaultType(UnitSortV2.SortType.LEVEL);
		GameObject list = new GameObject("UnitList");
		list.SetActive(false);
		List<UnitSortV2.Result> units = list.AddComponent<UnitListControllerV2>().SortUserUnit(new PartyData(), null);
		Assert.Equal(new long[] { 13, 11, 12 }, units.Select(u => u.id));
		Assert.Equal(new[] { false, false, true }, units.Select(u => u.isOutUnit));
	}

	[Fact]
	public void SortPickedEarlierInTheSortPopupCanBePickedAgain()
	{
		GameObject pop = new GameObject("UnitSortPop", typeof(RectTransform));
		pop.SetActive(false);
		UnitSortControllerV2 sort = pop.AddComponent<UnitSortControllerV2>();
		sort.jobButton = sort.ElementButton = new GameObject[0];
		sort.ONcolor = Color.red;
		sort.OFFcolor = Color.gray;
		pop.SetActive(true);
		var buttons = new[] { UnitSortV2.SortType.RANK, UnitSortV2.SortType.LEVEL }.ToDictionary(t => t, t =>
		{
			GameObject go = new GameObject(t.ToString(), typeof(RectTransform), typeof(UnityEngine.UI.Toggle));
			go.transform.SetParent(pop.transform);
			UnitSortButtonV2 b = go.AddComponent<UnitSortButtonV2>();
			b.type = t;
			b.Controller = sort;
			b.Init();
			return go.GetComponent<UnityEngine.UI.Toggle>();
		});
		foreach (UnitSortV2.SortType t in new[] { UnitSortV2.SortType.RANK, UnitSortV2.SortType.LEVEL, UnitSortV2.SortType.RANK })
			buttons[t].OnPointerClick(null);
		Assert.Equal(UnitSortV2.SortType.RANK, Get(sort, "SortFlag"));
		Assert.True(buttons[UnitSortV2.SortType.LEVEL].interactable);
		Assert.Equal(Color.gray, buttons[UnitSortV2.SortType.LEVEL].colors.normalColor);
		Assert.False(buttons[UnitSortV2.SortType.RANK].interactable);
	}
}

public class UnitRuleTests : UnitWorld
{
	[Theory]
	[InlineData(1, 0, 100, 50, 10)]
	[InlineData(10, 0, 190, 95, 10)]
	[InlineData(12, 0, 215, 107, 10)]
	[InlineData(12, 1, 245, 114, 12)]
	public void StatsGrowByLevelBandAndAddTheAwakeningBonus(int level, int awake, int hp, int atk, int agi)
	{
		CacheManager.UnitAwakeningMasterData["101"] = M<UnitAwakeningDataModel>("{'1':{'awakening':1,'hp':30,'atk':7,'agi':2}}");
		Load("'user_unit':[" + Unit(11, 101, level, awake: awake) + "]");
		Assert.Equal(new[] { hp, atk, agi }, new[] { Owned(11).hp, Owned(11).atk, Owned(11).agi });
	}

	[Theory]
	[InlineData("3,5,7", 0, 3)]
	[InlineData("3,5,7", 2, 7)]
	[InlineData("4,15", 1, 15)]
	[InlineData("12", 0, 12)]
	[InlineData("3,5", 2, 0)]
	public void SkillLevelIsTheRankAtTheChosenSkillIndex(string ranks, int index, int level)
	{
		Load("'user_unit':[" + Unit(11, 101, 5, command01: ranks, select01: index) + "]");
		Assert.Equal(level, Owned(11).commandList[0]);
	}

	[Theory]
	[InlineData(UnitSortV2.SortType.COMPREHENSIVE, new long[] { 11, 12, 14, 13 })]
	[InlineData(UnitSortV2.SortType.PARTY, new long[] { 11, 14, 12, 13 })]
	[InlineData(UnitSortV2.SortType.RANK, new long[] { 12, 14, 11, 13 })]
	[InlineData(UnitSortV2.SortType.LEVEL, new long[] { 13, 12, 11, 14 })]
	[InlineData(UnitSortV2.SortType.HP, new long[] { 13, 12, 11, 14 })]
	[InlineData(UnitSortV2.SortType.AGL, new long[] { 12, 14, 11, 13 })]
	[InlineData(UnitSortV2.SortType.GET, new long[] { 14, 13, 12, 11 })]
	[InlineData(UnitSortV2.SortType.NAME_UP, new long[] { 13, 11, 12, 14 })]
	[InlineData(UnitSortV2.SortType.NAME_DOWN, new long[] { 12, 14, 13, 11 })]
	public void UnitsSortByTheChosenKeyThenByStrengthRarityAndLevel(UnitSortV2.SortType type, long[] order)
	{
		Load("'user_unit':[" + Unit(11, 101, 5, light: 50) + "," + Unit(12, 102, 9) + "," + Unit(13, 101, 30) + "," + Unit(14, 102, 1) + "]");
		List<UserUnitData> units = GameDataManager.Instance.userUnitData.Data.Values.ToList();
		PartyData party = new PartyData().SetPhotonPartyData(1, "A", 1, 0, 14, 11, 0);
		UnitSortV2.Sort(type, units, party);
		Assert.Equal(order, units.Select(u => u.id));
	}

	[Theory]
	[InlineData(0, "", "5", "45", true, false)]
	[InlineData(0, "+1", "15", "50", true, true)]
	[InlineData(0, "+10", "75", "60", false, true)]
	[InlineData(0, "+10 -1", "35", "55", true, true)]
	[InlineData(0, "-10", "5", "45", true, false)]
	[InlineData(3, "", "40", "60", false, false)]
	public void BreakLimitChoiceAddsTheTearsOfEachStepWithinTheRarityCap(int breaks, string presses, string tears, string level, bool canRaise, bool canLower)
	{
		Load("'user_unit':[" + Unit(11, 101, 40, breaks) + "]");
		BreakLimitControllerV3 screen = Screen<BreakLimitControllerV3>();
		screen.Init(Owned(11));
		foreach (string p in presses.Split(' ', StringSplitOptions.RemoveEmptyEntries))
			(p[0] == '+' ? screen.BreakUpButton : screen.BreakDownButton)[p.Length == 3 ? 0 : 1].onClick.Invoke();
		Assert.Equal(new[] { tears, level }, new[] { screen.NeedTearsNumText.text, screen.DesignationLevelText.text });
		Assert.Equal(new[] { canRaise, canLower }, new[] { screen.BreakUpButton[1].interactable, screen.BreakDownButton[1].interactable });
	}

	[Theory]
	[InlineData(7, 0, 10, "Summer", "10")]
	[InlineData(7, 1, 10, "Summer", "14")]
	[InlineData(0, 0, 10, "基本衣装", "0")]
	public void SkinBonusIsFlatOrAPercentOfTheUnitsStat(int skinId, int hpType, int hp, string name, string bonus)
	{
		CacheManager.SkinMasterData = M<SkinDataModel>("{'7':{'id':7,'chara_id':101,'skin_name':'Summer','hp_type':" + hpType + ",'hp':" + hp + "}}");
		Load("'user_unit':[" + Unit(11, 101, 5) + "]");
		UnitSkinBaseController button = Screen<UnitSkinBaseController>(b => { b.Data = Owned(11); b.SkinID = skinId; });
		button.Init();
		Assert.Equal(new[] { name, bonus }, new[] { button.SkinNameText.text, button.HpBonusValueText.text });
	}
}

public class UnitScreenTests : UnitWorld
{
	[Fact]
	public void AnotherPlayersUnitShowsItsStatsWhenAnAccessoryOfTheUnitIsNotSent()
	{
		Load("'user_unit':[" + Unit(11, 101, 5).Replace("'accessory01_id':'0'", "'accessory01_id':'7'") + "]");
		OtherUnitDetailData detail = new GameObject("OtherUnitDetail").AddComponent<OtherUnitDetailData>();
		detail.Data = Owned(11);
		detail.AccessoryData = new UserAccessoryData[2];
		UnitParameter stats = detail.GetUnitParameter();
		Assert.Equal(new[] { 140, 70, 10 }, new[] { stats.HP, stats.Atk, stats.Agi });
	}

	[Fact]
	public void AddingOneLevelChoosesTheCrystalsForTheNextLevelOnly()
	{
		CacheManager.UnitExpMasterData = M<UnitExpDataModel>("{" + string.Join(",", Enumerable.Range(1, 60).Select(l => "'" + l + "':{'lv':" + l + ",'exp':" + l * 10 + "}")) + "}");
		Load("'user_unit':[" + Unit(11, 101, 5) + "]");
		Own("soulCristal", 1000L);
		GameObject go = new GameObject("LvUp");
		go.SetActive(false);
		UnitDetail.LvUpController lvup = go.AddComponent<UnitDetail.LvUpController>();
		lvup.userUnit = Owned(11);
		lvup.ExpectationLvText = new GameObject("Lv").AddComponent<UnityEngine.UI.Text>();
		lvup.ExpectationExpText = new GameObject("Exp").AddComponent<UnityEngine.UI.Text>();
		lvup.ExpSlider = new GameObject("Slider").AddComponent<UnityEngine.UI.Slider>();
		lvup.lvUpItemChoiser = go.AddComponent<UnitDetail.LvUpItemChoiser>();
		lvup.lvUpItemChoiser.ChoiseNum = new UniRx.LongReactiveProperty();
		lvup.ExpectationLvText.text = "5";
		lvup.CalcLvUp();
		Assert.Equal(50, lvup.lvUpItemChoiser.ChoiseNum.Value);
		Assert.Equal(new[] { "6", "60" }, new[] { lvup.ExpectationLvText.text, lvup.ExpectationExpText.text });
	}

	[Fact]
	public void ASecondFingerDraggingAHeldUnitDoesNotLockOutTheOtherUnits()
	{
		Camera cam = new GameObject("SubCamera").AddComponent<Camera>();
		List<string> clicked = new List<string>();
		UnitMove[] handles = new[] { "A", "B" }.Select(n =>
		{
			UnitMove m = new GameObject(n, typeof(RectTransform)).AddComponent<UnitMove>();
			Set(m, "_tapCallFrameCount", 30);
			m.Drag = new UnitMove.DragEvent(); m.Drop = new UnitMove.DropEvent(); m.Click = new UnitMove.ClickEvent(); m.Press = new UnitMove.PressEvent();
			m.Click.AddListener(() => clicked.Add(n));
			m.target = new GameObject(n + "Model");
			m.Subcamera = cam;
			m.Interactable = m.DragTriger = true;
			return m;
		}).ToArray();
		Func<int, PointerEventData> finger = id => new PointerEventData(EventSystem.current) { pointerId = id };
		handles[0].OnPointerDown(finger(0));
		handles[0].OnDrag(finger(1));
		handles[0].OnEndDrag(finger(1));
		handles[0].OnPointerUp(finger(1));
		handles[0].OnPointerUp(finger(0));
		handles[1].OnPointerDown(finger(0));
		handles[1].OnPointerUp(finger(0));
		Assert.Contains("B", clicked);
	}

	[Fact]
	public void SwappingAUnitIntoAFilledSlotClosesTheListsBackHandlerToo()
	{
		Load("'user_unit':[" + Unit(11, 101, 5) + "," + Unit(12, 102, 5) + "]");
		GameSceneManager.Instance.SetSceneNameText(new GameObject("Header").AddComponent<UnityEngine.UI.Text>());
		GameObject list = new GameObject("UnitList");
		list.SetActive(false);
		list.AddComponent<UnitListControllerV2>();
		PartyData party = new PartyData().SetPhotonPartyData(1, "A", 1, 11, 0, 0, 0);
		UnitListDataV2.Instance.CurrentPartyData = party;
		UnitListDataV2.Instance.CurrentUnitData = Owned(11);
		IList<BackButtonManager.BackButtonDelegate> backs = (IList<BackButtonManager.BackButtonDelegate>)Get(BackButtonManager.Instance, "backButtonEventList");
		int before = backs.Count;
		bool changed = false;
		UnitListControllerV2.Request request = new UnitListControllerV2.Request(GameDataManager.Instance.userUnitData.Data, party) { ChangeCallback = _ => changed = true };
		BackButtonManager.Instance.SetEvent(UnitListDataV2.Instance, () => { });
		PartyChangePopV2 pop = Screen<PopupObjects>().gameObject.AddComponent<PartyChangePopV2>();
		pop.request = request;
		Set(pop, "changedata", Owned(12));
		BackButtonManager.Instance.SetEvent(pop, () => { });
		pop.ChangeUnit();
		StepUntil(() => changed, 100);
		Assert.Equal(12, party.unit01_id);
		Assert.Equal(before, backs.Count);
	}
}
