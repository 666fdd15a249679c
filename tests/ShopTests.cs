// Tests of the shop part: gem purchase, stamina shop, gacha, missions, login bonus, weapons and accessories.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using LitJson;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ShopTests : GameTest
{
	/// <summary>
	/// Each xUnit test gets its own class instance, so every test starts with a fresh server, which
	/// Dispose shuts down.
	/// </summary>
	readonly TestServer server = new TestServer();
	/// <summary>
	/// Every request a handler registered through On answers is logged here as "path?body", with
	/// the body URL-unescaped so Sent can match plain "key=value" text such as "uwids[0]=11".
	/// </summary>
	readonly List<string> bodies = new List<string>();

	/// <summary>
	/// Each test gets a scene that has started, with every API call aimed at the local server.
	/// </summary>
	public ShopTests()
	{
		GameManager gm = Program.BuildScene();
		// The shader is null, so icon code gets a material without loading any asset.
		Singleton<GameUIManager>.Instance.IconMaterial = new Material((Shader)null);
		StepUntil(() => gm.IsStarted, 10);
		// The server path is fed as the same JSON shape the game reads, with api_url set to the
		// local server's address.
		Singleton<GameDataManager>.Instance.SetServerPath(JsonMapper.ToObject("{\"api_url\":\"" + server.Url + "\"}"));
	}

	/// <summary>
	/// The master-data caches in CacheManager are static and outlive the test instance. They are
	/// cleared here so masters one test adds cannot change the sorting or pricing results of the
	/// next.
	/// </summary>
	public override void Dispose()
	{
		server.Dispose();
		CacheManager.WeaponMasterData.Clear();
		CacheManager.WeaponRarityMasterData.Clear();
		CacheManager.MissionMasterData.Clear();
		CacheManager.AccessoryMasterData.Clear();
		base.Dispose();
	}

	/// <summary>
	/// The handler wraps the given data in a returnCode "0" envelope. The lock matches the one in
	/// Sent, because handlers add to the log while the test thread reads it.
	/// </summary>
	void On(string path, string data) => server.On(path, b => { lock (bodies) bodies.Add(path + "?" + Uri.UnescapeDataString(b)); return "{\"returnCode\":\"0\",\"data\":" + data + "}"; });

	/// <summary>
	/// The prefix is the path plus "?", so one API path does not match a longer one that starts
	/// with it. An empty part matches any request to that path, which is how GemPurchase checks
	/// that buy was never called.
	/// </summary>
	bool Sent(string path, string part) { lock (bodies) return bodies.Any(b => b.StartsWith(path + "?") && b.Contains(part)); }

	// A server answer reaching the game as any API answer does: NetworkManager hands it to GameDataManager.
	void Receive(string data)
	{
		// Every call points api/user/info at the new answer, so the same route can carry user
		// data, missions, weapons or bonuses in turn.
		On("api/user/info", data);
		// The answer goes through the game's own download path, not a direct parser call, so the
		// handling that runs is the one real API answers get.
		NetworkManager.NetworkResponse res = Singleton<NetworkManager>.Instance.Download(Singleton<GameDataManager>.Instance.GetServerProgramPath() + "api/user/info");
		StepUntil(() => res.IsDone, 50);
		// A transport or parse failure fails the test here, instead of showing up later as missing
		// data.
		Assert.Null(res.Error);
	}

	// Fills the inspector references a prefab would hold (Unity objects only) with new child objects.
	static T Wire<T>(T c) where T : Component
	{
		// The walk stops at MonoBehaviour and uses DeclaredOnly, so each field of the component's
		// own class chain is visited once, private inherited ones included.
		for (Type ty = c.GetType(); ty != typeof(MonoBehaviour); ty = ty.BaseType)
			foreach (FieldInfo f in ty.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
			{
				// Only fields Unity would serialize, public or marked SerializeField, are filled,
				// as a prefab would fill them.
				if (!f.IsPublic && !f.IsDefined(typeof(SerializeField))) continue;
				// For arrays and List<T> the element type is the one checked; any other field is
				// checked as its own type.
				Type ft = f.FieldType, e = ft.IsArray ? ft.GetElementType() : ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>) ? ft.GetGenericArguments()[0] : ft;
				// Only GameObject fields and concrete UnityEngine components such as Text, Button
				// or RawImage are made. The tests set game-defined components and prefabs
				// themselves.
				if (e != typeof(GameObject) && !(typeof(Component).IsAssignableFrom(e) && !e.IsAbstract && (e.Namespace ?? "").StartsWith("UnityEngine"))) continue;
				// Each new object is a child named after its field and carries a RectTransform.
				// GetComponent comes first because a requested RectTransform or Transform already
				// exists and cannot be added twice.
				Func<object> make = () => { var g = new GameObject(f.Name, typeof(RectTransform)); g.transform.SetParent(c.transform); return e == typeof(GameObject) ? g : (object)(g.GetComponent(e) ?? g.AddComponent(e)); };
				object v = f.GetValue(c);
				// An existing non-empty array is kept, and only its null or destroyed slots are
				// filled; otherwise a two-element array is made. Comparing through
				// UnityEngine.Object uses Unity's equality, so destroyed objects count as empty.
				// Lists are likewise padded to two items.
				if (ft.IsArray) { var a = v is Array x && x.Length > 0 ? x : Array.CreateInstance(e, 2); for (int i = 0; i < a.Length; i++) if (a.GetValue(i) as UnityEngine.Object == null) a.SetValue(make(), i); f.SetValue(c, a); }
				else if (ft != e) { var l = (IList)(v ?? Activator.CreateInstance(ft)); while (l.Count < 2) l.Add(make()); f.SetValue(c, l); }
				else if (v as UnityEngine.Object == null) f.SetValue(c, make());
			}
		// The component is returned so Wire can be chained on AddComponent.
		return c;
	}

	/// <summary>
	/// A shop tile for one charge entry is built on a wired object and bound to the scene's shop
	/// controller.
	/// </summary>
	ChargePointBase Tile(ChargeData data)
	{
		ChargePointBase tile = Wire(new GameObject("ChargePoint", typeof(RectTransform)).AddComponent<ChargePointBase>());
		// The buy button gets a LimitingDistanceClick, a game type Wire does not create, so tests
		// can call its OnClick directly.
		Set(tile, "buyButton", new GameObject("Buy", typeof(RectTransform)).AddComponent<LimitingDistanceClick>());
		tile.Init(0, data, Singleton<GameUIManager>.Instance.ctrlShop, false);
		return tile;
	}

	// --- gem purchase ---

	[Fact]
	public void GemPurchase_UnpaidStoreGrantsNothing()
	{
		// This sends the purchase down the Google IAB flow. The test then expects a status report
		// and no buy request.
		Singleton<Config>.Instance.UseGoogleIAB = true;
		On("api/purchase/check", "{}");
		// The transaction id T1 returned here is what the later status=201 report must carry as
		// tid.
		On("api/purchase/status/set", "{\"trunsaction_id\":\"T1\"}");
		// buy is answered so that a wrong call would succeed quietly; the final assertion alone
		// catches it.
		On("api/purchase/buy", "{\"receive_text\":[\"granted\"]}");
		ShopController shop = Singleton<GameUIManager>.Instance.ctrlShop;
		shop.comboIABObj = new GameObject("ComboIAB", typeof(ComboIABEventListener));
		// The two shop fields are set before the tap: comboIABObj to an object holding a
		// ComboIABEventListener, isAnimEnd to false.
		shop.isAnimEnd = false;
		ChargePointBase tile = Tile(new ChargeData { id = 3, price = 120, assetCount = 100, symbol = "¥" });

		((LimitingDistanceClick)Get(tile, "buyButton")).OnClick.Invoke();
		// The test waits up to 300 steps for the status=201 report, then checks what was sent.
		StepUntil(() => Sent("api/purchase/status/set", "status=201"), 300);

		Assert.True(Sent("api/purchase/status/set", "tid=T1"));
		// The empty part matches any buy request, so this asserts that no grant was asked for at
		// all.
		Assert.False(Sent("api/purchase/buy", ""));
	}

	/// <summary>
	/// The base grant is 100. A type-1 discount of 10 gives 110; type 5 adds nothing, so 100. Live
	/// incentives 20 and 30 with one use remaining give 110+50=160. A 50 incentive with none
	/// remaining is not counted, so 110.
	/// </summary>
	[Theory]
	[InlineData(0, 0, "", 0, "100")]
	[InlineData(1, 10, "", 0, "110")]
	[InlineData(5, 10, "", 0, "100")]
	[InlineData(1, 10, "20,30", 1, "160")]
	[InlineData(1, 10, "50", 0, "110")]
	public void ChargeTile_GemTotalCountsGemDiscountAndLiveIncentive(int discountType, int discountCount, string incentiveGems, int remaining, string total)
	{
		var data = new ChargeData { id = 3, price = 120, assetCount = 100, symbol = "¥" };
		if (discountType != 0) data.discount = new Discount { asset_type_id = discountType, asset_id = 1, asset_count = discountCount };
		// Each comma-separated value becomes a type-1 incentive asset. The limit fields are fixed
		// at 1, and remaining is the only thing that changes.
		if (incentiveGems != "") data.incentives = new Incentives { remaindCount = remaining, limitType = 1, limitCount = 1, assets = incentiveGems.Split(',').Select(n => new IncentiveAsset { typeId = 1, count = int.Parse(n) }).ToList() };

		Assert.Equal(total, ((Text)Get(Tile(data), "TotalNumText")).text);
	}

	[Fact]
	public void CommerceNotice_BackPressedWhileItFadesOutAfterCloseDoesNotThrow()
	{
		ShopController shop = Singleton<GameUIManager>.Instance.ctrlShop;
		// The loaded prefab asset gets children named CloseBtn, Root (with an OnEventWaitAnimator)
		// and WebViewArea, so the popup built from it has them.
		shop.webViewPref = Resources.Load<GameObject>("WebViewPopup");
		new GameObject("CloseBtn", typeof(RectTransform), typeof(Button)).transform.SetParent(shop.webViewPref.transform);
		new GameObject("Root", typeof(RectTransform), typeof(OnEventWaitAnimator)).transform.SetParent(shop.webViewPref.transform);
		new GameObject("WebViewArea", typeof(RectTransform)).transform.SetParent(shop.webViewPref.transform);
		shop.WebObject = Resources.Load<GameObject>("WebObject");
		shop.WebObject.AddComponent<WebViewManager>();
		// The private MakeTorihikiPopup is called by reflection to open the notice without going
		// through the shop UI.
		typeof(ShopController).GetMethod("MakeTorihikiPopup", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(shop, null);
		// Two steps run so the popup exists before its close button is tapped.
		Host.Step(2);

		((GameObject)Get(shop, "LawObj")).GetComponentInChildren<Button>().onClick.Invoke();
		// The back press lands after close while LawObj is still fading out, which is the case
		// under test.
		Singleton<BackButtonManager>.Instance.PushBackButton();
		StepUntil(() => (GameObject)Get(shop, "LawObj") == null, 60);

		// The test passes if the fade finishes without throwing, and no request is left marked as
		// connecting.
		Assert.False(Singleton<GameDataManager>.Instance.isConnect);
	}

	// --- stamina shop ---

	[Theory]
	[InlineData(100, 3600, true)]
	[InlineData(40, 3600, false)]
	[InlineData(100, -60, false)]
	[InlineData(50, 0, true)]
	public void StaminaShop_BuyNeedsEnoughGemsInsideTheSalePeriod(long gems, int saleEndsIn, bool bought)
	{
		On("api/shop/buy", "{}");
		// The private purchaseFree field is set by reflection to hold the gem balance the price is
		// checked against.
		typeof(UserDataController).GetField("purchaseFree", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(Singleton<UserDataController>.Instance, gems);
		GameObject popup = new GameObject("Popup02", typeof(RectTransform));
		foreach (string path in new[] { "TitleText", "Root", "Panel/Text", "Btn01/BtnRoot", "Btn02/BtnRoot" })
		{
			Transform parent = popup.transform;
			foreach (string name in path.Split('/'))
			{
				GameObject g = new GameObject(name, typeof(RectTransform));
				g.transform.SetParent(parent);
				parent = g.transform;
			}
			if (path.EndsWith("Text")) parent.gameObject.AddComponent<Text>();
			if (path.EndsWith("BtnRoot")) parent.gameObject.AddComponent<Button>();
		}
		StaminaShopController shop = Singleton<GameUIManager>.Instance.ctrlStaminaShop;
		shop.popup02 = popup;
		DateTime now = Singleton<GameDataManager>.Instance.GetCurrentDateTime();
		// The sale began a day ago; saleEndsIn sets when it ends, except 0, which sets the end to
		// the start time.
		var goods = new ItemShopGoods { id = 21, price = 50, assetType1 = (int)ASSET_TYPE.EXP_ITEM, item1Id = 1, item1Value = 3000, startTime = now.AddDays(-1), endTime = saleEndsIn == 0 ? now.AddDays(-1) : now.AddSeconds(saleEndsIn) };

		shop.MakeBuyCheckPopup(goods, () => { });
		// The confirm button is the first Button under the canvas whose parent is named Btn02.
		Singleton<GameUIManager>.Instance.Canvas.GetComponentsInChildren<Button>().First(b => b.transform.parent.name == "Btn02").onClick.Invoke();
		Host.Step(20);

		// bid=21 is the goods id, so a purchase shows up as a shop/buy request carrying it.
		Assert.Equal(bought, Sent("api/shop/buy", "bid=21"));
	}

	/// <summary>
	/// A second item with value 5 makes a bundle, whose set button opens its contents. A value of 0
	/// leaves a single item, and the set button is hidden.
	/// </summary>
	[Theory]
	[InlineData(5, true)]
	[InlineData(0, false)]
	public void StaminaShopTile_BundleShowsItsContentsAndASingleItemHidesTheButton(int item2Value, bool bundle)
	{
		GameObject contents = Resources.Load<GameObject>("ShopSetPopup");
		// The controller is added to the loaded ShopSetPopup asset itself, so any popup made from
		// setPopupPre carries the wired fields.
		ShopSetPopupController popup = Wire(contents.AddComponent<ShopSetPopupController>());
		((RawImage)Get(popup, "iconImg")).gameObject.AddComponent<AssetIconLoader>();
		StaminaShopGoodsBase tile = Wire(new GameObject("StaminaGoods", typeof(RectTransform)).AddComponent<StaminaShopGoodsBase>());
		((RawImage)Get(tile, "iconImg")).gameObject.AddComponent<AssetIconLoader>();
		((GameObject)Get(tile, "itemCommentObj")).AddComponent<Text>();
		// Both buttons get LimitingDistanceClick objects, so the set button's OnClick can be
		// called and its active state read.
		foreach (string button in new[] { "setButton", "buyButton" }) Set(tile, button, new GameObject(button, typeof(RectTransform)).AddComponent<LimitingDistanceClick>());
		Set(tile, "setPopupPre", contents);
		tile.Init(new ItemShopGoods { id = 21, itemName = "Pack", price = 50, assetType1 = (int)ASSET_TYPE.EXP_ITEM, item1Id = 1, item1Value = 3000, assetType2 = (int)ASSET_TYPE.EXP_ITEM, item2Id = 2, item2Value = item2Value }, null);
		LimitingDistanceClick set = (LimitingDistanceClick)Get(tile, "setButton");

		// The button is tapped only when shown. In the single-item case no popup should then exist
		// and shown stays null.
		if (set.gameObject.activeSelf) set.OnClick.Invoke();
		ShopSetPopupController shown = Singleton<GameUIManager>.Instance.Canvas.GetComponentInChildren<ShopSetPopupController>();

		Assert.Equal(bundle, set.gameObject.activeSelf);
		// A bundle popup should show the goods name Pack as its set name.
		Assert.Equal(bundle ? "Pack" : null, shown == null ? null : ((Text)Get(shown, "setNameText")).text);
	}

	// --- shop lists refused by the server ---

	[Fact]
	public void SmileExchangeList_RefusedByTheServerClosesTheLoadingWindowAndFreesTheBackButton()
	{
		// The reply bypasses On: returnCode 7 with no data envelope, and it is not logged.
		server.On("api/shop/smiles/list", b => "{\"returnCode\":\"7\"}");
		GameObject go = new GameObject("SmileExchange", typeof(RectTransform));
		// The object is inactive while the component is added and wired, so Awake does not run
		// until its references are in place.
		go.SetActive(false);
		SmileExchangePopup popup = Wire(go.AddComponent<SmileExchangePopup>());
		((GameObject)Get(popup, "smileIcon")).AddComponent<RawImage>().gameObject.AddComponent<AssetIconLoader>();
		go.SetActive(true);
		LoadingController loading = Singleton<GameUIManager>.Instance.ctrlLoading;

		popup.Init(5);
		// The test waits until the loading window is gone, then checks that the back button works
		// again.
		Wait(() => Get(loading, "LoadingWindow") as GameObject == null);

		Assert.True(Singleton<BackButtonManager>.Instance.GetEneble());
	}

	[Fact]
	public void UnitShopList_RefusedByTheServerReportsTheErrorAndClosesTheLoadingWindow()
	{
		// The same refusal as for smile exchange, here on the unit list.
		server.On("api/shop/unit/list", b => "{\"returnCode\":\"7\"}");
		Exception error = null;

		// The error reaches the subscriber's error callback. After that the loading window must
		// already be closed.
		UnitShopController.GetUnitShopGoods().Subscribe(m => { }, e => error = e);
		Wait(() => error != null);

		Assert.Null(Get(Singleton<GameUIManager>.Instance.ctrlLoading, "LoadingWindow") as GameObject);
	}

	// --- gacha ---

	[Fact]
	public void GachaDraw_SendsTheChoiceAndKeepsTheDrawnAssetsForTheReveal()
	{
		// The answer holds scout gacha 7 (weapon flag "0") and weapon gacha 8 (flag "1"). It also
		// draws unit 101 as asset type 7, gives detail "1"/"default" a use_point of 300, and
		// carries the incentive message "bonus".
		On("api/gacha/draw", "{\"gacha\":[{\"id\":7,\"name\":\"Scout\",\"weapon_gacha_flag\":\"0\",\"draw_units\":{\"5\":[{\"unit_id\":101,\"pickup\":1,\"unit_ad_banner\":0,\"unit_movie\":\"\"}]},"
			+ "\"details\":{\"1\":{\"default\":{\"gacha_id\":7,\"draw_type\":1,\"use_point\":300}}}},{\"id\":8,\"weapon_gacha_flag\":\"1\"}],"
			+ "\"exchange_rate_flag\":0,\"draw_assets\":[{\"asset_type_id\":7,\"asset_id\":101,\"asset_count\":1}],\"add_assets\":[],\"incentive_assets\":[],\"incentive_message\":\"bonus\"}");
		GameObject scene = new GameObject("Gacha");
		GachaDataBase db = scene.AddComponent<GachaDataBase>();
		// GachaDataBase shares the object with the connect controller, so the parsed answer can be
		// read from db afterwards.
		GachaConnectController connect = scene.AddComponent<GachaConnectController>();
		bool? ok = null;

		// The arguments 0f, 7, 1, 0 appear in the request as gid=7, draw_type=1 and item_id=0; r
		// reports success.
		connect.StartCoroutine(connect.GachaConnect(0f, 7, 1, 0, r => ok = r));
		StepUntil(() => ok != null, 50);

		Assert.True(ok);
		Assert.True(Sent("api/gacha/draw", "gid=7") && Sent("api/gacha/draw", "draw_type=1") && Sent("api/gacha/draw", "item_id=0"));
		Assert.Equal(new[] { 101 }, db.GetDrawUnitIdList());
		Assert.Equal("bonus", db.IncentiveMessage);
		// The weapon_gacha_flag splits the list: 7 is kept as a scout gacha and 8 as a weapon
		// gacha.
		Assert.Equal(new[] { 7 }, db.scoutGachaList.Select(g => g.id));
		Assert.Equal(new[] { 8 }, db.weaponGachaList.Select(g => g.id));
		Assert.Equal(300, db.gachaData[7].details["1"]["default"].usePoint);
	}

	/// <summary>
	/// Each pickup is "id:rarity:pickup". Flagged entries come out in pickup order: 2 (pickup 1)
	/// before 1 (pickup 2). Ties, and the unflagged case that lists every rarity-5 entry, come out
	/// lower id first: "2,4" and "2,3".
	/// </summary>
	[Theory]
	[InlineData("1:5:2,2:5:1,3:4:0", "2,1")]
	[InlineData("4:5:1,2:5:1", "2,4")]
	[InlineData("1:3:0,3:5:0,2:5:0", "2,3")]
	public void GachaPickups_FlaggedByPickupOrderElseAllOfTheTopRarity(string pickups, string shown)
	{
		var gacha = new GachaDataModel();
		foreach (int[] p in pickups.Split(',').Select(s => s.Split(':').Select(int.Parse).ToArray()))
			gacha.pickups.Add(new PickupDataModel { id = p[0], rarity = p[1], pickup = p[2] });

		Assert.Equal(shown, string.Join(",", gacha.getPickups().Select(p => p.id)));
	}

	[Fact]
	public void StepGachaBanner_CyclesWithTheUsersChallengeCountForThatDrawType()
	{
		// COUNT is replaced to make two records for gacha 7 with draw type 5, with challenge
		// counts 4 and 9.
		string entry = "{\"user_id\":1,\"gacha_id\":7,\"draw_type\":5,\"challenge_count\":COUNT,\"created_time\":\"\",\"updated_time\":\"\"}";
		Receive("{\"user_data\":{\"user_gacha\":[" + entry.Replace("COUNT", "4") + "," + entry.Replace("COUNT", "9") + "]}}");
		var gacha = new GachaDataModel { id = 7, stepFlg = true };
		// Only details key "2" exists. The expected path carries id 7 as 0007 and the step as
		// 0002.
		gacha.details["2"] = new Dictionary<string, GachaDetailModel>();

		Assert.Equal("/Image/Gachabase/Step/gx0007_0002_tex", gacha.getPickupTexPath(new PickupDataModel { id = 1 }));
	}

	[Fact]
	public void TutorialGachaHomeButton_MovesTheTutorialOnToTheHomeScreensLastStep()
	{
		GameObject footer = new GameObject("Footer", typeof(RectTransform));
		footer.transform.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
		// The footer sits under the canvas, so the tutorial has a home button to copy.
		Fill(footer.AddComponent<FooderController>());
		GachaObject gachaObject = new GameObject("GachaObject").AddComponent<GachaObject>();
		gachaObject.TutorialCollider = new GameObject("TutorialCollider", typeof(RectTransform));
		gachaObject.TutorialCursol = new GameObject("TutorialCursol", typeof(RectTransform), typeof(Animator));
		// The tutorial is set to its gacha step before the focus coroutine starts.
		Singleton<GameDataManager>.Instance.userData.SetTutorial((int)TutorialController.TutorialType.GACHA);

		// The draw is over: the tutorial points at a copy of the footer's home button, which the player taps.
		new GameObject("Gacha").AddComponent<TutoGachaController>().StartCoroutine("TutorialFocusMypage");
		Button home = null;
		// The test polls for a Button placed under the TutorialCollider and keeps it in home for
		// the tap.
		StepUntil(() => (home = UnityEngine.Object.FindObjectsOfType<Button>().FirstOrDefault(b => b.transform.parent != null && b.transform.parent.name.StartsWith("TutorialCollider"))) != null, 120);
		home.onClick.Invoke();
		// The test waits for the tutorial to leave the gacha step, then checks that it landed on
		// MYPAGE_2.
		StepUntil(() => Singleton<GameDataManager>.Instance.userData.Tutorial != (int)TutorialController.TutorialType.GACHA, 60);

		Assert.Equal((int)TutorialController.TutorialType.MYPAGE_2, Singleton<GameDataManager>.Instance.userData.Tutorial);
		// The home screen takes it as its own tutorial step (the one that ends the tutorial).
		Assert.True((bool)typeof(MypageManager).GetMethod("IsMypageTutorial", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(new GameObject("Mypage").AddComponent<MypageManager>(), null));
	}

	// --- missions ---

	static string Mission(int id, int type, int status) => "{\"id\":" + id + ",\"title\":\"m\",\"comment\":\"c\",\"progress\":1,\"progress_max\":1,\"status\":" + status + ",\"schedule_type\":" + type + ",\"expire_time\":\"2030-01-01 00:00:00\"}";

	/// <summary>
	/// The test missions: ids 1 and 2 daily with status 1, 3 weekly with status 0, 4 weekly with
	/// status 1, and 5 guild with status 1.
	/// </summary>
	void ReceiveMissions()
	{
		Receive("{\"user_data\":{\"user_mission_instance\":[" + string.Join(",", Mission(1, 1, 1), Mission(2, 1, 1), Mission(3, 2, 0), Mission(4, 2, 1), Mission(5, 3, 1)) + "]}}");
	}

	[Fact]
	public void Missions_AnswerSortsDailyWeeklyGuildAndCountsTheBadge()
	{
		MissionDataController missions = Singleton<GameDataManager>.Instance.missionData;
		Text badge = new GameObject("Badge", typeof(RectTransform)).AddComponent<Text>();
		missions.SetText(badge);

		ReceiveMissions();

		// The expected 3 matches the status-1 daily and weekly missions, ids 1, 2 and 4. Guild
		// mission 5 is not counted.
		Assert.Equal("3", badge.text);
		// The first mission of each schedule type is expected as its Sp entry: 1 for daily, 3 for
		// weekly, 5 for guild. The other daily, id 2, is the only key left in DailyData.
		Assert.Equal(new[] { 1, 3 }, new[] { missions.DailySpData.id, missions.DailySpData.type });
		Assert.Equal(new[] { 3, 4 }, new[] { missions.WeeklySpData.id, missions.WeeklySpData.type });
		Assert.Equal(new[] { 5, 7 }, new[] { missions.GuildSpData.id, missions.GuildSpData.type });
		Assert.Equal(new[] { "2" }, missions.DailyData.Keys);
	}

	[Fact]
	public void MissionCompletion_IsReportedOnceAndDailyFirst()
	{
		ReceiveMissions();
		MissionDataController missions = Singleton<GameDataManager>.Instance.missionData;

		// The first check reports the daily completion. The second reports NONE, so a completion
		// is reported only once.
		Assert.Equal(MISSION_TYPE.DAILY, missions.CheckMissionComp());
		Assert.Equal(MISSION_TYPE.NONE, missions.CheckMissionComp());
	}

	[Fact]
	public void DailyMissionStorage_ReadsItsDateBackOnADeviceWithTheThaiCalendar()
	{
		var saved = new DairyMissionStorage { dateTime = new DateTime(2030, 1, 2, 3, 4, 5) };
		CultureInfo culture = CultureInfo.CurrentCulture;
		// th-TH uses the Thai Buddhist calendar by default, so a culture-formatted date would be
		// written with a different year.
		CultureInfo.CurrentCulture = new CultureInfo("th-TH");
		// The culture is restored in finally, so a failing save cannot leave later code on the
		// Thai calendar.
		try { Storage.Save(saved, "DairyMissionStorage"); }
		finally { CultureInfo.CurrentCulture = culture; }

		var loaded = new DairyMissionStorage();
		Storage.Load(loaded, "DairyMissionStorage");
		// The load runs under the original culture, so equality shows the saved date reads back
		// across calendars.
		Assert.Equal(saved.dateTime, loaded.dateTime);
	}

	[Fact]
	public void DailyMissionList_LeavesOutAMissionWithANegativeStatus()
	{
		// Mission 2 has status -1, which the list is expected to leave out.
		Receive("{\"user_data\":{\"user_mission_instance\":[" + string.Join(",", Mission(1, 1, 1), Mission(2, 1, -1)) + "]}}");
		DailyMissionUIController daily = Wire(new GameObject("Daily", typeof(RectTransform)).AddComponent<DailyMissionUIController>());

		IEnumerator build = daily.SetReward();
		// MoveNext drives the coroutine to its end in one go; whatever it yields is not waited on.
		while (build.MoveNext()) { }

		Assert.Empty(daily.rewardContent.GetComponentsInChildren<MissionBaseUIController>());
	}

	[Fact]
	public void MissionBadge_StillCountsDailyAndWeeklyAfterARewardIsReceived()
	{
		// Master 10 has value "1" and visible_flag -1; the reward answer later names it.
		CacheManager.MissionMasterData["10"] = new MissionDataModel { id = 10, value = "1", visible_flag = -1 };
		MissionDataController missions = Singleton<GameDataManager>.Instance.missionData;
		Text badge = new GameObject("Badge", typeof(RectTransform)).AddComponent<Text>();
		missions.SetText(badge);
		Receive("{\"user_data\":{\"user_mission_instance\":[" + string.Join(",", Mission(1, 1, 1), Mission(2, 1, 1), Mission(3, 2, 1)) + "]}}");
		Assert.Equal("3", badge.text);

		// A reward answer naming mission 10 must leave the badge at the three daily and weekly
		// missions.
		Receive("{\"user_mission_reward\":{\"id\":10}}");

		Assert.Equal("3", badge.text);
	}

	/// <summary>
	/// Mission 10 depends on the master named by prerequisite, and mission 11's status decides it.
	/// Status 0 counts neither. Status 2 counts only 10. Status 1 counts both. Prerequisite 12 has
	/// no master or mission, and only 11 counts.
	/// </summary>
	[Theory]
	[InlineData(11, 0, 0)]
	[InlineData(11, 2, 1)]
	[InlineData(11, 1, 2)]
	[InlineData(12, 1, 1)]
	public void RewardMission_CountsOnlyOnceItsPrerequisiteIsReached(int prerequisite, int prerequisiteStatus, int counted)
	{
		CacheManager.MissionMasterData["10"] = new MissionDataModel { id = 10, visible_flag = prerequisite };
		CacheManager.MissionMasterData["11"] = new MissionDataModel { id = 11, visible_flag = -1 };
		MissionDataController missions = Singleton<GameDataManager>.Instance.missionData;

		// The array is passed straight to SetData, so only mission_id, progress and status reach
		// the check.
		missions.SetData(JsonMapper.ToObject("[{\"mission_id\":10,\"progress\":1,\"status\":1},{\"mission_id\":11,\"progress\":1,\"status\":" + prerequisiteStatus + "}]"));

		Assert.Equal(counted, missions.rewardCompCount);
	}

	// --- login bonus ---

	[Fact]
	public void LoginBonus_AnswerMakesTheBonusEffectsDue()
	{
		LoginBonusDataController bonus = Singleton<GameDataManager>.Instance.loginBonusData;
		// The saved shown-flag is cleared first, so isProducted starts false.
		bonus.DeleteProductFlg();
		Receive("{\"bonus\":{\"login_bonus\":{\"login_count\":5,\"combo\":3},\"comeback_bonus\":{\"past_day\":30,\"message\":\"welcome\",\"assets\":["
			+ "{\"asset_type_id\":3,\"asset_id\":1,\"asset_count\":100,\"message\":\"a\"},{\"asset_type_id\":5,\"asset_id\":2,\"asset_count\":1,\"message\":\"b\"}]}}}");

		LoginBonusProductData login = bonus.GetProductData(), comeback = bonus.GetCBProductData();
		Assert.Equal(new[] { 5, 3 }, new[] { login.loginCount, login.combo });
		Assert.False(login.isProducted);
		// The comeback assets come back as comma-joined strings in answer order: types "3,5", ids
		// "1,2", counts "100,1".
		Assert.Equal(new object[] { 30, "3,5", "1,2", "100,1", "welcome", false }, new object[] { comeback.loginCount, comeback.assetsTypeIds, comeback.assetsIds, comeback.assetsCounts, comeback.message, comeback.isProducted });

		bonus.SetProductFlg(true);
		// Marking the bonus as shown keeps its login count readable.
		Assert.Equal(5, bonus.GetProductData().loginCount);
	}

	[Fact]
	public void LoginBonus_ComebackWithoutAssetsIsStillRecorded()
	{
		LoginBonusDataController bonus = Singleton<GameDataManager>.Instance.loginBonusData;
		// Both the bonus data and its saved flag are cleared, so the comeback values come only
		// from this answer.
		bonus.ResetBonus();
		bonus.DeleteCBProductFlg();
		Receive("{\"bonus\":{\"comeback_bonus\":{\"past_day\":30,\"message\":\"welcome\"}}}");

		LoginBonusProductData comeback = bonus.GetCBProductData();
		// With no assets key the type ids are an empty string, while the day count and message are
		// kept.
		Assert.Equal(new object[] { 30, "", "welcome" }, new object[] { comeback.loginCount, comeback.assetsTypeIds, comeback.message });
	}

	// --- weapons ---

	// Weapons as "id:weapon_id:level:awakening"; masters: 1001 rarity 1 "か", 1002 rarity 3 "さ", 1003 rarity 3 magician "あ", 1004 job -1.
	void Weapons(params string[] weapons)
	{
		// Rarity 1 sells for 5 soul with max level 20; rarity 3 sells for 20 with max level 40.
		// Weapon 1004 has job -1.
		CacheManager.WeaponMasterData["1001"] = new WeaponDataModel { id = 1001, rarity = 1, name_kana = "か", atk = 10 };
		CacheManager.WeaponMasterData["1002"] = new WeaponDataModel { id = 1002, rarity = 3, name_kana = "さ", atk = 5 };
		CacheManager.WeaponMasterData["1003"] = new WeaponDataModel { id = 1003, rarity = 3, name_kana = "あ", atk = 1, job = (int)WeaponJob.Magician };
		CacheManager.WeaponMasterData["1004"] = new WeaponDataModel { id = 1004, rarity = 1, name_kana = "た", job = -1 };
		CacheManager.WeaponRarityMasterData["1"] = new WeaponRarityDataModel { id = 1, rarity = 1, name = "N", maxlv = 20, sale_soul = 5 };
		CacheManager.WeaponRarityMasterData["3"] = new WeaponRarityDataModel { id = 3, rarity = 3, name = "SR", maxlv = 40, sale_soul = 20 };
		Receive("{\"user_data\":{\"user_weapon\":[" + string.Join(",", weapons.Select(w => w.Split(':')).Select(w =>
			"{\"id\":" + w[0] + ",\"user_id\":1,\"weapon_id\":" + w[1] + ",\"level\":" + w[2] + ",\"exp\":0,\"favorite\":0,\"awakening\":" + w[3] + "}")) + "]}}");
	}

	/// <summary>
	/// 11 is 1001 at level 3. 12 is 1001 at level 4, awakened once. 13 is 1002 at level 2. 14 is
	/// magician 1003 at level 5.
	/// </summary>
	static readonly string[] Owned = { "11:1001:3:0", "12:1001:4:1", "13:1002:2:0", "14:1003:5:0" };

	WeaponSellController SellList(params long[] ids)
	{
		GameObject go = new GameObject("WeaponSell", typeof(RectTransform));
		// The object stays inactive, so the controller's Awake does not run and only SellList is
		// set.
		go.SetActive(false);
		WeaponSellController sell = go.AddComponent<WeaponSellController>();
		sell.SellList.AddRange(ids);
		return sell;
	}

	[Fact]
	public void WeaponSell_ConfirmSendsThePicksAndTakesTheServersWeaponList()
	{
		Weapons(Owned);
		// The sell answer sends back only weapon 13, which the user data must then hold alone.
		On("api/weapon/sell", "{\"user_data\":{\"user_weapon\":[{\"id\":13,\"user_id\":1,\"weapon_id\":1002,\"level\":2,\"exp\":0,\"favorite\":0,\"awakening\":0}]},\"title\":\"t\",\"detail\":\"d\"}");
		WeaponSellPopupController popup = Wire(new GameObject("SellPopup", typeof(RectTransform)).AddComponent<WeaponSellPopupController>());
		popup.popUpObjects = Wire(new GameObject("Popup", typeof(RectTransform)).AddComponent<PopupObjects>());
		popup.WeaponIconObj = Wire(new GameObject("Icon", typeof(RectTransform)).AddComponent<WeaponIconController>()).gameObject;
		bool done = false;

		popup.Init(SellList(11, 12), () => done = true);
		popup.popUpObjects.positiveBtn.onClick.Invoke();
		StepUntil(() => done, 50);

		// The picks go out as an indexed uwids list in pick order.
		Assert.True(Sent("api/weapon/sell", "uwids[0]=11") && Sent("api/weapon/sell", "uwids[1]=12"));
		Assert.Equal(new long[] { 13 }, Singleton<GameDataManager>.Instance.userWeaponData.Data.Keys);
		// 35 is 5×3 for weapon 11 plus 5×4 for weapon 12.
		Assert.Equal("35", popup.TotalSoulCrystalNumText.text);
	}

	/// <summary>
	/// 11 alone is 5×3=15 and raises no alert. Adding 12 gives 15+20=35, with an alert because 12
	/// is awakened. Adding 13 gives 15+20×2=55, with an alert because 13 is rarity 3.
	/// </summary>
	[Theory]
	[InlineData(new long[] { 11 }, 15, false)]
	[InlineData(new long[] { 11, 12 }, 35, true)]
	[InlineData(new long[] { 11, 13 }, 55, true)]
	public void WeaponSellPrice_IsRaritySoulTimesLevelAndWarnsOnRareOrAwakened(long[] picks, int price, bool alert)
	{
		Weapons(Owned);
		WeaponSellController sell = SellList(picks);

		Assert.Equal(price, sell.TotalSoulCrystalNum());
		Assert.Equal(alert, sell.IsAlert());
	}

	/// <summary>
	/// In ties the higher id comes first, so 12 comes before 11 in RARITY, ATK and both name
	/// orders. With magicians filtered out, 14 moves to the end and is marked with *.
	/// </summary>
	[Theory]
	[InlineData(WeaponSortType.RARITY, true, "14,13,12,11")]
	[InlineData(WeaponSortType.RARITY_ASC, true, "12,11,14,13")]
	[InlineData(WeaponSortType.LEBEL, true, "14,12,11,13")]
	[InlineData(WeaponSortType.ATK, true, "12,11,13,14")]
	[InlineData(WeaponSortType.GET, true, "14,13,12,11")]
	[InlineData(WeaponSortType.NAME_ASC, true, "14,12,11,13")]
	[InlineData(WeaponSortType.NAME_DESC, true, "13,12,11,14")]
	[InlineData(WeaponSortType.JOB, true, "14,13,12,11")]
	[InlineData(WeaponSortType.RARITY, false, "13,12,11,14*")]
	public void WeaponSort_OrdersByTypeAndPutsFilteredJobsLast(WeaponSortType type, bool magician, string order)
	{
		Weapons(Owned);
		// Every job is enabled except Magician when magician is false.
		var jobs = Enum.GetValues(typeof(WeaponJob)).Cast<WeaponJob>().ToDictionary(j => j, j => j != WeaponJob.Magician || magician);
		List<WeaponSort.Result> list = WeaponSort.GetWeaponSortData().ConvertAll(x => new WeaponSort.Result(x));

		list = WeaponSort.CommonSort((int)type, jobs, ref list);

		Assert.Equal(order, string.Join(",", list.Select(r => r.uwData.id + (r.isLimit ? "*" : ""))));
	}

	[Fact]
	public void StrengthenBaseList_DropsNoJobWeaponsAndPutsMaxedOnesLast()
	{
		// 16 has job -1. 15 and 17 are both at rarity 1's max level 20, with awakening 4 and 3.
		Weapons("11:1001:3:0", "15:1001:20:4", "16:1004:1:0", "17:1001:20:3");
		List<WeaponSort.Result> list = WeaponSort.GetWeaponSortData().ConvertAll(x => new WeaponSort.Result(x));

		list = WeaponSort.returnDevideWeaponDataSortDataList(list, WeaponStrengthFocusType.Base);

		// 16 is dropped, 15 goes last with the limit mark, and 17 stays unmarked.
		Assert.Equal("11,17,15*", string.Join(",", list.Select(r => r.uwData.id + (r.isLimit ? "*" : ""))));
	}

	// --- accessories ---

	[Theory]
	[InlineData(true, false, false, "1,2,3")]
	[InlineData(false, false, true, "2,3,1*")]
	[InlineData(true, true, true, "1,2,3")]
	public void AccessorySort_ShieldGroupFollowsItsShieldJobs(bool shielder, bool tanker, bool shieldGroupBefore, string order)
	{
		// Rarities 3, 2 and 1 give a rarity order of 1, 2, 3 when nothing is limited.
		CacheManager.AccessoryMasterData["1"] = new AccessoryDataModel { id = 1, rarity = 3, job = (int)AccessoryJob.Shield };
		CacheManager.AccessoryMasterData["2"] = new AccessoryDataModel { id = 2, rarity = 2, job = (int)AccessoryJob.All };
		CacheManager.AccessoryMasterData["3"] = new AccessoryDataModel { id = 3, rarity = 1, job = (int)AccessoryJob.Swordman };
		Receive("{\"user_data\":{\"user_accessory\":[" + string.Join(",", new[] { 1, 2, 3 }.Select(i =>
			"{\"id\":" + i + ",\"user_id\":1,\"accessory_id\":" + i + ",\"rank\":1,\"favorite\":0,\"created_time\":\"2020-01-01 00:00:00\",\"updated_time\":\"\"}")) + "]}}");
		// All jobs start enabled; the three flags then set Shielder, Tanker and the Shield entry.
		var jobs = Enum.GetValues(typeof(AccessoryJob)).Cast<AccessoryJob>().ToDictionary(j => j, j => true);
		jobs[AccessoryJob.Shielder] = shielder;
		jobs[AccessoryJob.Tanker] = tanker;
		jobs[AccessoryJob.Shield] = shieldGroupBefore;
		List<AccessorySort.Result> list = Singleton<GameDataManager>.Instance.userAccessoryData.Data.Values.Select(a => new AccessorySort.Result(a)).ToList();

		// Accessory 1 is limited and moved last only when both Shielder and Tanker are off,
		// whatever the Shield entry says.
		list = AccessorySort.Sort((int)AccessorySortType.Rarity, jobs, ref list);

		Assert.Equal(order, string.Join(",", list.Select(r => r.id + (r.isLimit ? "*" : ""))));
	}
}
