// Tests of the shop part's second half: gifts, unit/VIP/mileage shops, exchanges, banners, weapon and accessory work.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using LitJson;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using Xunit;

public class Shop2Tests : GameTest
{
	readonly TestServer server = new TestServer();
	readonly List<string> bodies = new List<string>();

	readonly Xunit.Abstractions.ITestOutputHelper output;
	void Log(string m, string t, LogType ty) { if (ty == LogType.Exception || ty == LogType.Error) output.WriteLine(m + "\n" + t); }

	public Shop2Tests(Xunit.Abstractions.ITestOutputHelper o)
	{
		output = o; Application.logMessageReceived += Log;
		GameManager gm = Program.BuildScene();
		StepUntil(() => gm.IsStarted, 10);
		Singleton<GameUIManager>.Instance.IconMaterial = new Material((Shader)null);
		Singleton<GameUIManager>.Instance.ctrlLoading.loadPrefabs = Enumerable.Range(0, 8).Select(i => Resources.Load("AssetLoading")).ToArray();
		Singleton<GameDataManager>.Instance.SetServerPath(JsonMapper.ToObject("{\"api_url\":\"" + server.Url + "\"}"));
	}

	public override void Dispose()
	{
		server.Dispose();
		foreach (IDictionary d in new IDictionary[] { CacheManager.WeaponMasterData, CacheManager.WeaponRarityMasterData, CacheManager.WeapnLightLvMasterData, CacheManager.UnitMasterData, CacheManager.AccessoryMasterData, CacheManager.AccessoryUpgradeMasterData, CacheManager.RuneMasterData })
			d.Clear();
		Application.logMessageReceived -= Log;
		base.Dispose();
	}

	void On(string path, string data) => server.On(path, b => { lock (bodies) bodies.Add(path + "?" + Uri.UnescapeDataString(b)); return "{\"returnCode\":\"0\",\"data\":" + data + "}"; });

	bool Sent(string path, string part = "") { lock (bodies) return bodies.Any(b => b.StartsWith(path + "?") && b.Contains(part)); }

	// Frames with a short real-time pause, for waits on the local server.
	static void Wait(Func<bool> done, int frames = 200) => StepUntil(() => { System.Threading.Thread.Sleep(2); return done(); }, frames);

	static readonly HashSet<Type> Leaf = new HashSet<Type> { typeof(LimitingDistanceClick), typeof(OnEventWaitAnimator), typeof(UIAssetLoadController), typeof(PopupObjects), typeof(CriButtonSoundPlayer), typeof(RuneItem) };

	// Fills the inspector references a prefab would hold (Unity and plain UI parts; icon holders with their loaders) with new child objects.
	static T Wire<T>(T c) where T : Component
	{
		for (Type ty = c.GetType(); ty != typeof(MonoBehaviour) && ty != typeof(Component); ty = ty.BaseType)
			foreach (FieldInfo f in ty.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
			{
				if (!f.IsPublic && !f.IsDefined(typeof(SerializeField))) continue;
				Type ft = f.FieldType, e = ft.IsArray ? ft.GetElementType() : ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>) ? ft.GetGenericArguments()[0] : ft;
				if (e != typeof(GameObject) && !Leaf.Contains(e) && !(typeof(Component).IsAssignableFrom(e) && !e.IsAbstract && (e.Namespace ?? "").StartsWith("UnityEngine"))) continue;
				Func<object> make = () =>
				{
					var g = new GameObject(f.Name, typeof(RectTransform));
					g.transform.SetParent(c.transform);
					if (f.Name.ToLower().Contains("icon")) { g.AddComponent<AssetIconLoader>(); g.AddComponent<UIAssetLoadController>(); }
					if (e == typeof(GameObject)) return g;
					Component k = g.GetComponent(e) ?? g.AddComponent(e);
					return Wire(k);
				};
				object v = f.GetValue(c);
				if (ft.IsArray) { var a = v is Array x && x.Length > 0 ? x : Array.CreateInstance(e, 3); for (int i = 0; i < a.Length; i++) if (a.GetValue(i) as UnityEngine.Object == null) a.SetValue(make(), i); f.SetValue(c, a); }
				else if (ft != e) { var l = (IList)(v ?? Activator.CreateInstance(ft)); while (l.Count < 3) l.Add(make()); f.SetValue(c, l); }
				else if (v as UnityEngine.Object == null) f.SetValue(c, make());
			}
		return c;
	}

	// A prefab: an asset (no lifecycle until instantiated) whose root holds a wired T.
	static T Prefab<T>() where T : Component => Wire(Resources.Load<GameObject>(typeof(T).Name).AddComponent<T>());

	// A live screen object: wired and set up before its Awake runs.
	static T Make<T>(Action<T> setup = null) where T : Component
	{
		GameObject go = new GameObject(typeof(T).Name, typeof(RectTransform));
		go.SetActive(false);
		T c = Wire(go.AddComponent<T>());
		setup?.Invoke(c);
		go.SetActive(true);
		return c;
	}

	static object Get(object o, string field) => o.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(o);

	static void Set(object o, string field, object value) => o.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(o, value);

	// --- gifts ---

	static string Present(int id) => "{\"present_box_id\":\"" + id + "\",\"message\":\"m\",\"asset_type_id\":1,\"asset_id\":1,\"asset_count\":50,\"reason_code\":0,\"status_code\":0,\"order_number\":\"\",\"unit_param_level\":0,\"unit_param_break_limit\":0}";

	[Fact]
	public void Gift_ClaimSendsThePresentAndShowsWhatCameAndTheRest()
	{
		On("api/present/list", "{\"present_count\":2,\"user_data\":{\"user_present_box\":[" + Present(11) + "," + Present(12) + "]}}");
		On("api/present/receive", "{\"present_count\":1,\"over_flag\":\"0\",\"receive_text\":[\"50 gems\"],\"user_data\":{\"user_present_box\":[" + Present(12) + "]}}");
		GameObject mypage = new GameObject("Mypage");
		mypage.AddComponent<MypageData>();
		mypage.AddComponent<MypageBalloonController>();
		mypage.AddComponent<MypageConnectController>();
		MypageObject objects = mypage.AddComponent<MypageObject>();
		GiftBaseUIController row = Prefab<GiftBaseUIController>();
		objects.GiftBasePopup = row.gameObject;
		GiftGetUIController got = Prefab<GiftGetUIController>();
		got.TextPre = Prefab<Text>().gameObject;
		objects.ReceivePopup = got.gameObject;
		objects.GiftPopup = Prefab<GiftUIController>().gameObject;
		GiftPopupController gifts = mypage.AddComponent<GiftPopupController>();

		gifts.StartCoroutine(gifts.MakeGiftPopupCoroutine());
		Wait(() => UnityEngine.Object.FindObjectsOfType<GiftBaseUIController>().Count(r => r.gameObject.activeInHierarchy) == 2);
		GiftBaseUIController first = UnityEngine.Object.FindObjectsOfType<GiftBaseUIController>().First(r => r.data?.presentId == "11");
		first.getPresentButton.onClick.Invoke();
		Wait(() => UnityEngine.Object.FindObjectOfType<GiftGetUIController>() != null);

		Assert.True(Sent("api/present/receive", "pid=11") && Sent("api/present/receive", "page=1"));
		Assert.Equal("50 gems", UnityEngine.Object.FindObjectOfType<GiftGetUIController>().Content.GetComponentInChildren<Text>().text);
		Assert.Equal(new[] { "12" }, SingletonMonoBehaviour<MypageData>.Instance.giftData.Select(g => g.presentId));
		UnityEngine.Object.FindObjectOfType<GiftGetUIController>().okButton.onClick.Invoke();
		StepUntil(() => UnityEngine.Object.FindObjectOfType<GiftGetUIController>() == null, 60);
		Assert.Equal(1, UnityEngine.Object.FindObjectsOfType<GiftBaseUIController>().Count(r => r.gameObject.activeInHierarchy));
	}

	// --- VIP shop ---

	static string Charge(int id, int type) => "{\"purchase_item_data_id\":" + id + ",\"item_identifier\":\"vip" + id + "\",\"name\":\"VIP\",\"currency_symbol\":\"Y\",\"price\":\"980\",\"asset_type_id\":1,\"asset_id\":1,\"asset_count\":0,\"item_type\":" + type + "}";

	[Fact]
	public void VipShop_StandardBoxPurchaseEndsUnpaidAndGrantsNothing()
	{
		On("api/purchase/list", "{\"purchaseItems\":[" + Charge(41, 1) + "," + Charge(42, 2) + "],\"smiles_exchange_id\":5,\"standard_lucky_box_Id\":6,\"deluxe_lucky_box_Id\":7,\"user_data\":{\"user_vip\":{}}}");
		On("api/purchase/check", "{}");
		On("api/purchase/status/set", "{\"trunsaction_id\":\"T9\"}");
		On("api/purchase/buy", "{\"vip_assets\":[]}");
		new GameObject("ComboIAB", typeof(ComboIABEventListener));
		ShopController shop = Singleton<GameUIManager>.Instance.ctrlShop;
		List<ChargeData> items = null;
		shop.StartCoroutine(shop.MakeVipItemList(l => items = l));
		Wait(() => items != null);
		VipMenuPopupController vip = Make<VipMenuPopupController>(v =>
		{
			v.SetData(items[0], items[1]);
			foreach (string banner in new[] { "smileExchangeBanner", "standardBanner", "deluxeBanner" })
				foreach (Type t in new[] { typeof(Button), typeof(RawImage), typeof(UIAssetLoadController) }) ((GameObject)Get(v, banner)).AddComponent(t);
			Set(v, "conformPopup", Prefab<PopupObjects>().gameObject);
			Set(v, "payGetPopup", Prefab<VipGetPopupController>().gameObject);
		});
		Host.Step();

		((GameObject)Get(vip, "standardBanner")).GetComponent<Button>().onClick.Invoke();
		Wait(() => Singleton<GameUIManager>.Instance.Canvas.GetComponentInChildren<PopupObjects>() != null);
		Singleton<GameUIManager>.Instance.Canvas.GetComponentInChildren<PopupObjects>().positiveBtn.onClick.Invoke();
		Wait(() => Sent("api/purchase/status/set", "status=201"));

		Assert.True(Sent("api/purchase/check", "pid=41") && Sent("api/purchase/status/set", "tid=T9"));
		Assert.False(Sent("api/purchase/buy"));
		Assert.Null(UnityEngine.Object.FindObjectOfType<VipGetPopupController>());
	}

	// --- exchanges ---

	static readonly string EmptySlots = string.Join(",", Enumerable.Range(2, 4).Select(i => "\"item" + i + "_type\":0,\"item" + i + "_id\":0,\"item" + i + "_value\":0"));

	static ExchangeGoods Goods(int price, int limit, int remaining) => new ExchangeGoods { id = 31, price = price, limit = limit, remaining = remaining, item1Type = (int)ASSET_TYPE.EXP_ITEM, item1Id = 1, item1Value = 5 };

	static void Tears(int n) => ((ReactiveProperty<int>)Get(Singleton<UserDataController>.Instance, "breakLimitItem")).Value = n;

	[Fact]
	public void TearExchange_ChosenCountIsSentAfterBothConfirmations()
	{
		Tears(250);
		On("api/shop/tears/list", "{\"exchangeItems\":[{\"id\":31,\"price\":30,\"purchase_limit\":10,\"limit_reset\":1,\"item1_type\":5,\"item1_id\":1,\"item1_value\":5,"
			+ EmptySlots + ",\"remaining\":4}]}");
		On("api/shop/exchange", "{\"message\":\"done\"}");
		new GameObject("Gacha").AddComponent<GachaConnectController>();
		ExchangeItemBase row = Prefab<ExchangeItemBase>();
		GachaExchangeNum01Popup count = Prefab<GachaExchangeNum01Popup>();
		Set(count, "lastCheckPopupPre", Prefab<GachaExchangeNum02Popup>().gameObject);
		Set(row, "numSetPopupPre", count.gameObject);
		FairyTearExchangePopup list = Make<FairyTearExchangePopup>(p => Set(p, "listBasePre", row.gameObject));

		list.Init();
		Wait(() => list.GetComponentInChildren<ExchangeItemBase>() != null);
		((LimitingDistanceClick)Get(list.GetComponentInChildren<ExchangeItemBase>(), "button")).OnClick.Invoke();
		GachaExchangeNum01Popup first = UnityEngine.Object.FindObjectOfType<GachaExchangeNum01Popup>();
		((Button)Get(first, "tenPlusButton")).onClick.Invoke();
		((Button)Get(first, "okButton")).onClick.Invoke();
		GachaExchangeNum02Popup second = UnityEngine.Object.FindObjectOfType<GachaExchangeNum02Popup>();
		((Button)Get(second, "okButton")).onClick.Invoke();
		Wait(() => Sent("api/shop/exchange"));

		Assert.True(Sent("api/shop/exchange", "exchange_id=31") && Sent("api/shop/exchange", "num=4"));
		Assert.Equal(new[] { "20個", "130" }, new[] { ((Text)Get(second, "itemNumText")).text, ((Text)Get(second, "afterHaveNumText")).text });
	}

	[Theory]
	[InlineData(250, 0, 0, "tenPlusButton", "008")]
	[InlineData(250, 10, 3, "tenPlusButton", "003")]
	[InlineData(20, 0, 0, "onePlusButton", "001")]
	[InlineData(250, 0, 0, "oneMinusButton", "001")]
	public void TearExchangeCount_StaysBetweenOneAndWhatTearsAndTheLimitAllow(int tears, int limit, int remaining, string button, string shown)
	{
		Tears(tears);
		GachaExchangeNum01Popup popup = Make<GachaExchangeNum01Popup>();
		popup.Init(Goods(30, limit, remaining), null);

		((Button)Get(popup, button)).onClick.Invoke();

		Assert.Equal(shown, string.Concat(new[] { "hundredNumText", "tenNumText", "oneNumText" }.Select(f => ((Text)Get(popup, f)).text)));
	}

	// --- weapons ---

	// A server answer's user data reaching the game as any API answer does.
	static void Answer(string userData) => Singleton<GameDataManager>.Instance.SetData(JsonMapper.ToObject("{\"returnCode\":\"0\",\"data\":{\"user_data\":{" + userData + "}}}"));

	static string Unit(long id, long main, long accessory = 0) => "{\"id\":" + id + ",\"unit_id\":101,\"level\":1,\"break_limit\":0,\"exp\":0,\"created_time\":\"\",\"updated_time\":\"\",\"accessory01_id\":" + accessory + ",\"accessory02_id\":0,"
		+ "\"weapon_main_id\":0,\"weapon_sub_id\":0,\"weapon_main_ids\":[" + main + "],\"awakening\":0,\"exp_light_lv\":0,\"skin_id\":0" + string.Concat(Enumerable.Range(1, 7).Select(i => ",\"select_command0" + i + "\":0,\"command0" + i + "\":\"0\"")) + "}";

	// Weapons as "id:weapon_id:level:awakening"; masters 1001 (hp 50, atk 10) and 1002 (hp 20, atk 30, magician) of rarity 3, 1003 of rarity 2, 1004 an event weapon of rarity 3.
	static void Weapons(params string[] weapons)
	{
		foreach (WeaponDataModel m in new[] { new WeaponDataModel { id = 1001, rarity = 3, name = "A", hp = 50, atk = 10, atk_grow = 1 }, new WeaponDataModel { id = 1002, rarity = 3, name = "B", hp = 20, atk = 30, job = (int)WeaponJob.Magician },
			new WeaponDataModel { id = 1003, rarity = 2, name = "C" }, new WeaponDataModel { id = 1004, rarity = 3, name = "D", event_ = 1 } })
			CacheManager.WeaponMasterData[m.id.ToString()] = m;
		foreach (int r in new[] { 2, 3 })
		{
			CacheManager.WeaponRarityMasterData[r.ToString()] = new WeaponRarityDataModel { id = r, rarity = r, name = "R" + r, maxlv = 10 * r, next_exp = 100, material_exp = 50 * r, sale_soul = 5 };
			CacheManager.WeapnLightLvMasterData[r.ToString()] = Enumerable.Range(0, 5).ToDictionary(a => a.ToString(), a => Enumerable.Range(1, 30).ToDictionary(l => l.ToString(),
				l => new Dictionary<string, WeapnLightLvDataModel> { { "0", new WeapnLightLvDataModel { light_lv = l + a } }, { "1", new WeapnLightLvDataModel { light_lv = l } } }));
		}
		CacheManager.UnitMasterData["101"] = new UnitDataModel { id = 101, name = "Ann", job_id = 1, rarity = 3 };
		Answer("\"user_weapon\":[" + string.Join(",", weapons.Select(w => w.Split(':')).Select(w =>
			"{\"id\":" + w[0] + ",\"user_id\":1,\"weapon_id\":" + w[1] + ",\"level\":" + w[2] + ",\"exp\":0,\"favorite\":0,\"awakening\":" + w[3] + "}")) + "]");
	}

	static UserWeaponData Weapon(long id) => Singleton<GameDataManager>.Instance.userWeaponData.GetData(id);

	// The weapon detail panel prefab, with its icon, the outline on its light level text and its stat arrows hidden.
	static GameObject DetailPanel()
	{
		WeaponDetailController d = Prefab<WeaponDetailController>();
		d.weaponIconController = Wire(new GameObject("Icon", typeof(RectTransform)).AddComponent<WeaponIconController>());
		d.weaponIconController.transform.SetParent(d.transform);
		d.LightLvText.gameObject.AddComponent<Outline>();
		foreach (GameObject arrow in new[] { d.HpUpObj, d.HpDownObj, d.AtkUpObj, d.AtkDownObj, d.AgiUpObj, d.AgiDownObj }) arrow.SetActive(false);
		return d.gameObject;
	}

	[Fact]
	public void WeaponEquip_ComparesWithTheSlotThenSendsUnitWeaponAndSlot()
	{
		Weapons("21:1001:1:0", "22:1002:1:0");
		Answer("\"user_unit\":[" + Unit(11, 21) + "]");
		On("api/unit/weapon/equip", "{\"user_data\":{\"user_unit\":[" + Unit(11, 22) + "]}}");
		WeaponChangeEquipController popup = Make<WeaponChangeEquipController>(p => p.DetailBase = DetailPanel());
		bool equipped = false;

		popup.Init(Singleton<GameDataManager>.Instance.userUnitData.GetData(11), EquipWeaponType.MAIN_WEAPON, Weapon(21), Weapon(22), null, () => equipped = true);
		WeaponDetailController after = popup.AfterDetailBaseParent.GetComponentInChildren<WeaponDetailController>();
		popup.OKBtn.onClick.Invoke();
		Wait(() => equipped);

		Assert.Equal(new[] { true, false, false, true }, new[] { after.HpDownObj, after.HpUpObj, after.AtkDownObj, after.AtkUpObj }.Select(o => o.activeSelf));
		Assert.True(Sent("api/unit/weapon/equip", "user_unit_id=11") && Sent("api/unit/weapon/equip", "uwid=22") && Sent("api/unit/weapon/equip", "slot=1"));
		Assert.Equal(22, Singleton<GameDataManager>.Instance.userUnitData.GetData(11).main_weapon_ids[0]);
	}

	WeaponStrengtheningController Strengthening(long baseId, params long[] materials)
	{
		WeaponStrengtheningController c = Make<WeaponStrengtheningController>();
		c.select_weapon_data = Weapon(baseId);
		foreach (long m in materials) c.StrengtheningList.Add(m, Weapon(m));
		return c;
	}

	[Fact]
	public void WeaponStrengthen_PreviewsTheGainThenSendsBaseAndMaterials()
	{
		Weapons("21:1001:1:0", "23:1001:2:0", "24:1002:1:0");
		On("api/weapon/upgrade", "{\"user_data\":{\"user_weapon\":[{\"id\":21,\"user_id\":1,\"weapon_id\":1001,\"level\":5,\"exp\":50,\"favorite\":0,\"awakening\":1}]}}");
		WeaponStrengtheningDetailController popup = Make<WeaponStrengtheningDetailController>(p =>
		{
			p.DetailBase = DetailPanel();
			p.WeaponIcon = Prefab<WeaponIconController>().gameObject;
		});

		popup.Init(Weapon(21), Strengthening(21, 23, 24), null);
		popup.OKBtn.onClick.Invoke();
		Wait(() => Weapon(23) == null);

		Assert.Equal("5", popup.after_weapon_detail.NowLvText.text);
		Assert.True(popup.after_weapon_detail.NewAwakeObjs[0].activeSelf && popup.AlertObj.activeSelf);
		Assert.True(Sent("api/weapon/upgrade", "base_uwid=21") && Sent("api/weapon/upgrade", "material_uwids[0]=23") && Sent("api/weapon/upgrade", "material_uwids[1]=24"));
		Assert.Equal(new[] { 5, 1 }, new[] { Weapon(21).level, Weapon(21).awakening });
	}

	[Theory]
	[InlineData("21:1001:1:0", "23:1001:2:0", 3, 1)]
	[InlineData("21:1001:28:0", "24:1002:5:0", 2, 0)]
	[InlineData("21:1001:1:1", "23:1001:1:2,25:1001:1:0", 3, 4)]
	[InlineData("21:1003:1:0", "24:1002:1:0,25:1003:1:0", 2, 1)]
	public void WeaponStrengthenGain_IsMaterialExpByLevelCappedAtMaxAndSameWeaponsAwaken(string baseWeapon, string materials, int levels, int awakenings)
	{
		Weapons(materials.Split(',').Append(baseWeapon).ToArray());
		WeaponStrengtheningController c = Strengthening(21, materials.Split(',').Select(m => long.Parse(m.Split(':')[0])).ToArray());

		Assert.Equal(new[] { levels, awakenings }, new[] { c.GetLevelUpValue(Weapon(21)), c.UpAwakeNum(Weapon(21)) });
	}

	WeaponRefineController Refine(Action<WeaponRefineController.Response> sorted) => Make<WeaponRefineController>(r =>
	{
		r.ClassObjects = new List<WeaponRefineController.JobObject>();
		r.JobObjects = Enum.GetValues(typeof(WeaponJob)).Cast<WeaponJob>().Select(j => new WeaponRefineController.JobObject { JobType = j, Toggle = new GameObject(j.ToString()).AddComponent<Toggle>() }).ToList();
		r.Set(new WeaponRefineController.Request(WeaponScene.Sell, WeaponSort.GetWeaponSortData(), new Dictionary<WeaponJob, bool>(), x => sorted(x)));
	});

	[Fact]
	public void WeaponRefine_PutsHiddenJobsLastAndKeepsTheChoiceForTheScreen()
	{
		Weapons("21:1001:1:0", "22:1002:1:0", "23:1001:2:0");
		WeaponRefineController.Response got = null;
		WeaponRefineController refine = Refine(r => got = r);
		refine.Init();

		refine.JobObjects.Single(j => j.JobType == WeaponJob.Magician).Toggle.isOn = false;
		refine.SortButton.onClick.Invoke();
		StepUntil(() => got != null, 60);
		WeaponRefineController again = Refine(null);
		again.Init();

		Assert.Equal("22*", string.Join(",", got.result.Select(r => r.uwData.id + (r.isLimit ? "*" : ""))).Split(',').Last());
		Assert.Equal(new[] { WeaponJob.Magician }, again.JobObjects.Where(j => !j.Toggle.isOn).Select(j => j.JobType));
	}

	[Fact]
	public void WeaponExchange_OffersSameRarityWeaponsAndSendsFiveForTheChosenOne()
	{
		Weapons("21:1001:1:0", "22:1002:1:0", "23:1001:2:0", "24:1001:3:0", "25:1001:4:0", "26:1003:1:0", "27:1004:1:0");
		On("api/weapon/exchange", "{\"user_data\":{\"user_weapon\":[{\"id\":28,\"user_id\":1,\"weapon_id\":1002,\"level\":1,\"exp\":0,\"favorite\":0,\"awakening\":0}]}}");
		List<WeaponSortData> offered = WeaponSort.GetExchangeWeaponDataList(CacheManager.WeaponMasterData["1002"]);
		WeaponExchangeMaterialController materials = Make<WeaponExchangeMaterialController>(m => m.WeaponIconObj = Prefab<WeaponIconController>().gameObject);
		foreach (long id in new long[] { 21, 22, 23, 24, 25 }) materials.AddSelect(Weapon(id));
		WeaponExchangePopupController popup = Make<WeaponExchangePopupController>(p =>
		{
			p.DetailBase = DetailPanel();
			p.WeaponIconObj = Prefab<WeaponIconController>().gameObject;
		});

		popup.Init(new SelectWeaponData { weaponID = 1002 }, materials);
		popup.OKBtn.onClick.Invoke();
		Wait(() => Weapon(28) != null);

		Assert.Equal(new long[] { 21, 22, 23, 24, 25 }, offered.Select(w => w.uwData.id).OrderBy(i => i));
		Assert.True(Sent("api/weapon/exchange", "get_wid=1002") && Enumerable.Range(0, 5).All(i => Sent("api/weapon/exchange", "uwids[" + i + "]=" + (21 + i))));
	}

	// --- accessories ---

	// Accessories as "id:accessory_id:rank"; master 1 of rarity 3, master 2 of rarity 1; each rank up costs five of rune 7.
	static void Accessories(params string[] list)
	{
		foreach (int a in new[] { 1, 2 })
		{
			CacheManager.AccessoryMasterData[a.ToString()] = new AccessoryDataModel { id = a, rarity = a == 1 ? 3 : 1, category = 1 };
			CacheManager.AccessoryUpgradeMasterData[a.ToString()] = Enumerable.Range(1, 3).ToDictionary(r => r.ToString(), r => new AccessoryUpgradeDataModel { id = a * 10 + r, accessory_id = a, rank = r, name = "A" + a, flavor = "", upgrade_rune1 = 7, upgrade_rune_value1 = 5 });
		}
		CacheManager.UnitMasterData["101"] = new UnitDataModel { id = 101, name = "Ann", job_id = 1, rarity = 3 };
		Answer("\"user_accessory\":[" + string.Join(",", list.Select(a => a.Split(':')).Select(a => "{\"id\":" + a[0] + ",\"user_id\":1,\"accessory_id\":" + a[1] + ",\"rank\":" + a[2] + ",\"favorite\":0,\"created_time\":\"\",\"updated_time\":\"\"}")) + "]");
	}

	static UserAccessoryData Accessory(long id) => Singleton<GameDataManager>.Instance.userAccessoryData.Data[id];

	[Fact]
	public void AccessoryEquip_IntoAnEmptySlotSendsUnitAccessoryAndSlot()
	{
		Accessories("5:1:1", "6:2:1");
		Answer("\"user_unit\":[" + Unit(11, 0) + "]");
		On("api/unit/accessory/equip", "{\"user_data\":{\"user_unit\":[" + Unit(11, 0, 6) + "]}}");
		Make<AccessoryControllerV2>();
		AccessoryListControllerV2 list = Make<AccessoryListControllerV2>(l => l.Unit_id = 11);

		list.SetUserAccessory(6);
		Wait(() => Sent("api/unit/accessory/equip"));

		Assert.True(Sent("api/unit/accessory/equip", "user_unit_id=11") && Sent("api/unit/accessory/equip", "uaid=6") && Sent("api/unit/accessory/equip", "slot=1"));
		Assert.Equal(6, Singleton<GameDataManager>.Instance.userUnitData.GetData(11).accessories_id);
	}

	[Fact]
	public void AccessorySell_ConfirmSendsThePicksAndWarnsAboutRareOnes()
	{
		Accessories("5:1:1", "6:2:1", "7:2:1");
		On("api/accessory/sell", "{\"user_data\":{\"user_accessory\":[{\"id\":7,\"user_id\":1,\"accessory_id\":2,\"rank\":1,\"favorite\":0,\"created_time\":\"\",\"updated_time\":\"\"}]}}");
		Make<FooderController>();
		AccessoryExchngePopV2 confirm = Prefab<AccessoryExchngePopV2>();
		for (int i = 0; i < 2; i++) new GameObject("Slot" + i, typeof(RectTransform)).transform.SetParent(confirm.ExchangeAcceIcon.transform);
		AccessoryListV2 icon = Prefab<AccessoryListV2>();
		icon.FavoriteIcon.AddComponent<Image>();
		icon.View = Make<AccessoryViewV2>();
		icon.View.transform.SetParent(icon.transform);
		Make<AccessoryControllerV2>(c => { c.AcceExchangePopV2Pre = confirm.gameObject; c.AcceListIconV2Pre = icon.gameObject; });
		AccessoryListControllerV2 list = Make<AccessoryListControllerV2>(l => l.AccessoryDetail = Make<AccessoryDetailControllerV2>());
		((List<UserAccessoryData>)Get(list, "accessoryComp")).AddRange(new[] { Accessory(5), Accessory(6) });

		list.RemoveAccessory();
		AccessoryExchngePopV2 shown = UnityEngine.Object.FindObjectOfType<AccessoryExchngePopV2>();
		shown.YesButton.onClick.Invoke();
		Wait(() => Sent("api/accessory/sell"));

		Assert.True(shown.cautionText.gameObject.activeSelf);
		Assert.True(Sent("api/accessory/sell", "uaids[0]=5") && Sent("api/accessory/sell", "uaids[1]=6"));
		Assert.Equal(new long[] { 7 }, Singleton<GameDataManager>.Instance.userAccessoryData.Data.Keys);
	}

	[Fact]
	public void AccessoryUpgradeEffect_ShowsTheRuneCountThenSkipsAndClosesOnTaps()
	{
		Accessories("5:1:1");
		AccessoryControllerV2 acce = Make<AccessoryControllerV2>(c => c.AcceProductionCanvas = new GameObject("Canvas"));
		AccessoryProductionController effect = Make<AccessoryProductionController>(p => Set(p, "RuneEffects", Enumerable.Range(0, 3).Select(i => new GameObject("Rune" + i)).ToArray()));
		bool ended = false;
		Host.Step();

		effect.Init(2, Accessory(5), () => ended = true);
		Button tap = (Button)Get(effect, "TapArea");
		tap.onClick.Invoke();
		tap.onClick.Invoke();
		StepUntil(() => ended, 30);

		Assert.Equal(new[] { false, true, false }, ((GameObject[])Get(effect, "RuneEffects")).Select(r => r.activeSelf));
		Assert.Null(acce.AcceProductionCanvas);
	}

	[Fact]
	public void AccessoryUpgrade_NeedsEnoughOfEveryRuneThenSendsTheAccessory()
	{
		Accessories("5:1:1");
		CacheManager.RuneMasterData["7"] = new RuneDataModel { id = 7, name = "Rune" };
		On("api/accessory/upgrade", "{\"user_data\":{\"user_accessory\":[{\"id\":5,\"user_id\":1,\"accessory_id\":1,\"rank\":2,\"favorite\":0,\"created_time\":\"\",\"updated_time\":\"\"}]}}");
		Make<AccessoryControllerV2>();
		AccessoryDetailControllerV2 detail = Prefab<AccessoryDetailControllerV2>();
		detail.View = Make<AccessoryViewV2>(v => v.Magic = Make<AccessoryMagicView>(m => m.MagicObjects = Enumerable.Range(0, 3).Select(i => new AccessoryMagicView.MagicObj { MagicText = new GameObject().AddComponent<Text>(), KeyLocks = new GameObject() }).ToList()));
		detail.View.transform.SetParent(detail.transform);
		RuneUsePopupController runes = Prefab<RuneUsePopupController>();
		Wire(runes.gameObject.AddComponent<PopupObjects>());
		AccessoryUpgradePopV2 upgrade = Make<AccessoryUpgradePopV2>(u => { u.AccessorDetailPrefab = detail.gameObject; u.RunePrefab = runes.gameObject; });

		Answer("\"user_rune\":[{\"rune_id\":7,\"num\":4}]");
		upgrade.SetAccessory(5);
		bool shortOfRunes = !upgrade.UpGrade.interactable;
		Answer("\"user_rune\":[{\"rune_id\":7,\"num\":5}]");
		upgrade.SetAccessory(5);
		upgrade.UpGrade.onClick.Invoke();
		UnityEngine.Object.FindObjectOfType<RuneUsePopupController>().GetComponent<PopupObjects>().positiveBtn.onClick.Invoke();
		Wait(() => Accessory(5).rank == 2);

		Assert.True(shortOfRunes && Sent("api/accessory/upgrade", "uaid=5"));
	}

	// --- unit shop ---

	[Fact]
	public void UnitShop_ListsTheServersGoodsAndTradesAnOwnedTicketForOne()
	{
		On("api/shop/unit/list", "{\"unit_shop_items\":[{\"id\":51,\"item_name\":\"Skin\",\"description\":\"\",\"mr_lower_limit\":0,\"mr_upper_limit\":0,\"price\":300,\"purchase_limit\":1,"
			+ "\"item1_type\":5,\"item1_id\":1,\"item1_value\":1," + EmptySlots + ",\"remaining\":1,\"start_time\":0,\"end_time\":0,\"use_item_id\":[5],\"use_item_num\":1,\"use_price_type\":1}],\"unit_shop_exist_flag\":1}");
		On("api/shop/unit/buy", "{}");
		Singleton<GameDataManager>.Instance.SetData(JsonMapper.ToObject("{\"returnCode\":\"0\",\"data\":{\"item_data\":{\"5\":{\"id\":5,\"active\":1,\"category_id\":4,\"name\":\"Ticket\",\"comment\":\"\",\"value1\":0,\"value2\":0}},"
			+ "\"user_data\":{\"user_item\":[{\"user_id\":1,\"item_id\":5,\"num\":2,\"created_time\":\"\",\"updated_time\":\"\",\"category_id\":4}]}}}"));
		UnitShopListBaseController row = Prefab<UnitShopListBaseController>();
		foreach (string layout in new[] { "UnitBase", "SkinBase" })
		{
			UnitShopListBase goods = Make<UnitShopListBase>(g => ((GameObject)Get(g, "itemCommentObj")).AddComponent<Text>());
			goods.transform.SetParent(row.transform);
			Set(row, layout, goods);
		}
		UnitShopTicketController tickets = Prefab<UnitShopTicketController>();
		Set(tickets, "TicketBase", Prefab<UnitShopTicketBase>().gameObject);
		UnitShopController.Model model = null;
		UnitShopController.GetUnitShopGoods().Subscribe(m => model = m);
		Wait(() => model != null);
		UnitShopController shop = Make<UnitShopController>(u => { Set(u, "GoodsBase", row.gameObject); Set(u, "ticketPopup", tickets.gameObject); });

		shop.Subscribe(model);
		Host.Step();
		((LimitingDistanceClick)Get(shop.GetComponentInChildren<UnitShopListBase>(), "TicketPurchaseButton")).OnClick.Invoke();
		Host.Step();
		((LimitingDistanceClick)Get(UnityEngine.Object.FindObjectOfType<UnitShopTicketBase>(), "button")).OnClick.Invoke();
		((Button)Get(UnityEngine.Object.FindObjectOfType<UnitShopTicketController>(), "OkButton")).onClick.Invoke();
		Wait(() => Sent("api/shop/unit/buy"));

		Assert.Equal("Skin", ((Text)Get(shop.GetComponentInChildren<UnitShopListBase>(), "itemNameText")).text);
		Assert.True(Sent("api/shop/unit/buy", "sid=51") && Sent("api/shop/unit/buy", "tid=5"));
	}
}
