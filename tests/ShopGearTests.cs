// Tests of the shops and gear: gifts, unit and VIP shops, exchanges, banners, weapon and accessory work.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using LitJson;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Each test gets a fresh instance, so the constructor builds the scene and points the game at a
/// new fake server, and Dispose tears both down. The game's own controllers are created bare,
/// filled by Wire, and driven through buttons. Assertions check the requests the server logged and
/// the data the game kept from its answers.
/// </summary>
public class ShopGearTests : GameTest
{
	/// <summary>
	/// Fake API server for this test. Its Url becomes the game's api_url in the constructor.
	/// Answers are registered per path with On, or with server.On directly when the envelope must
	/// carry an error code.
	/// </summary>
	readonly TestServer server = new TestServer();
	/// <summary>
	/// Every request answered through On is logged here as "path?unescaped body". Both the logging
	/// handler and Sent take a lock on the list, so writes and reads never overlap.
	/// </summary>
	readonly List<string> bodies = new List<string>();

	/// <summary>
	/// Waits until the GameManager reports it has started before any singleton is touched. This way
	/// every test begins with the game's managers already set up.
	/// </summary>
	public ShopGearTests()
	{
		GameManager gm = Program.BuildScene();
		StepUntil(() => gm.IsStarted, 10);
		// What the scene's prefabs carry: the icon material.
		Singleton<GameUIManager>.Instance.IconMaterial = new Material((Shader)null);
		// Rewrites the API base to the fake server's address, so every request the game makes
		// during the test is answered by handlers registered with On or server.On.
		Singleton<GameDataManager>.Instance.SetServerPath(JsonMapper.ToObject("{\"api_url\":\"" + server.Url + "\"}"));
	}

	/// <summary>
	/// The server is stopped before the base class cleans up the scene. The CacheManager tables are
	/// reached through the type rather than an instance, so master rows added by one test would
	/// otherwise still be there in the next.
	/// </summary>
	public override void Dispose()
	{
		server.Dispose();
		foreach (IDictionary d in new IDictionary[] { CacheManager.WeaponMasterData, CacheManager.WeaponRarityMasterData, CacheManager.WeapnLightLvMasterData, CacheManager.UnitMasterData,
			CacheManager.AccessoryMasterData, CacheManager.AccessoryUpgradeMasterData, CacheManager.RuneMasterData, CacheManager.JobMasterData })
			d.Clear();
		base.Dispose();
	}

	// JSON written with single quotes.
	static string J(string s) => s.Replace('\'', '"');
	/// <summary>
	/// Registers a success answer for a path, wrapped in the same returnCode '0' envelope the game
	/// expects. For example, On("api/shop/exchange","{'message':'done'}") answers
	/// {"returnCode":"0","data":{"message":"done"}}. Each body is logged before the answer is
	/// returned.
	/// </summary>
	void On(string path, string data) => server.On(path, b => { lock (bodies) bodies.Add(path + "?" + Uri.UnescapeDataString(b)); return J("{'returnCode':'0','data':" + data + "}"); });
	/// <summary>
	/// True when any logged request to the path contains every given part as a substring. With no
	/// parts it only checks that the path was called at all, because All over an empty array is
	/// true.
	/// </summary>
	bool Sent(string path, params string[] parts) { lock (bodies) return bodies.Any(b => b.StartsWith(path + "?") && parts.All(b.Contains)); }

	// A server answer reaching the game as every API answer does (NetworkManager hands it to GameDataManager).
	static void Answer(string data) => Singleton<GameDataManager>.Instance.SetData(JsonMapper.ToObject(J("{'returnCode':'0','data':" + data + "}")));

	/// <summary>
	/// Returns null once no active object of the type is left. Tests rely on this to wait for a
	/// popup to close.
	/// </summary>
	static T Find<T>() where T : UnityEngine.Object => UnityEngine.Object.FindObjectOfType<T>();
	/// <summary>
	/// Game component types that Wire creates for serialized fields, besides GameObject and
	/// concrete UnityEngine components.
	/// </summary>
	static readonly HashSet<Type> Parts = new HashSet<Type> { typeof(LimitingDistanceClick), typeof(OnEventWaitAnimator), typeof(UIAssetLoadController), typeof(PopupObjects), typeof(CriButtonSoundPlayer), typeof(RuneItem) };

	// Fills the references a prefab would hold (Unity and plain UI parts; icon holders carry their loaders) with new child objects.
	static T Wire<T>(T c) where T : Component
	{
		// Walks from the concrete type up through its bases, stopping before MonoBehaviour and
		// Component. DeclaredOnly makes each level return only its own fields, so no field is
		// visited twice.
		for (Type ty = c.GetType(); ty != typeof(MonoBehaviour) && ty != typeof(Component); ty = ty.BaseType)
			foreach (FieldInfo f in ty.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
			{
				// Only fields Unity would serialize are filled: public ones, or those marked
				// SerializeField.
				if (!f.IsPublic && !f.IsDefined(typeof(SerializeField))) continue;
				// The element type: the element of an array, the argument of a List<T>, or else
				// the field type itself.
				Type ft = f.FieldType, e = ft.IsArray ? ft.GetElementType() : ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>) ? ft.GetGenericArguments()[0] : ft;
				// Fields of any other type, for example game controllers not listed in Parts or
				// abstract components, are left as they are.
				if (e != typeof(GameObject) && !Parts.Contains(e) && !(typeof(Component).IsAssignableFrom(e) && !e.IsAbstract && (e.Namespace ?? "").StartsWith("UnityEngine"))) continue;
				// Each made value is a new child object named after the field. A field whose name
				// contains "icon" in any case also gets an AssetIconLoader and a
				// UIAssetLoadController. A component already on the child, such as its
				// RectTransform, is reused, and every component is wired in turn, so a
				// PopupObjects gets its own buttons.
				Func<object> make = () =>
				{
					var g = new GameObject(f.Name, typeof(RectTransform));
					g.transform.SetParent(c.transform);
					if (f.Name.ToLower().Contains("icon")) { g.AddComponent<AssetIconLoader>(); g.AddComponent<UIAssetLoadController>(); }
					return e == typeof(GameObject) ? g : (object)Wire(g.GetComponent(e) ?? g.AddComponent(e));
				};
				// Existing references are kept; only missing ones are made.
				object v = f.GetValue(c);
				// An empty or null array becomes three slots, and null or destroyed entries are
				// filled. A list is padded to at least three items. A single field is filled only
				// when it is null or destroyed.
				if (ft.IsArray) { var a = v is Array x && x.Length > 0 ? x : Array.CreateInstance(e, 3); for (int i = 0; i < a.Length; i++) if (a.GetValue(i) as UnityEngine.Object == null) a.SetValue(make(), i); f.SetValue(c, a); }
				else if (ft != e) { var l = (IList)(v ?? Activator.CreateInstance(ft)); while (l.Count < 3) l.Add(make()); f.SetValue(c, l); }
				else if (v as UnityEngine.Object == null) f.SetValue(c, make());
			}
		// Returned so calls can be chained, as in Prefab and Make.
		return c;
	}

	// A prefab: an asset (no lifecycle until instantiated) whose root holds a wired T.
	static T Prefab<T>() where T : Component => Wire(Resources.Load<GameObject>(typeof(T).Name).AddComponent<T>());

	// A live screen object, wired and set up before its Awake runs.
	static T Make<T>(Action<T> setup = null) where T : Component
	{
		// Created with a RectTransform, as UI screens are.
		GameObject go = new GameObject(typeof(T).Name, typeof(RectTransform));
		// Added components on an inactive object do not get Awake or OnEnable until it is
		// activated. This lets Wire and setup fill the fields before the component's own start-up
		// code reads them.
		go.SetActive(false);
		T c = Wire(go.AddComponent<T>());
		setup?.Invoke(c);
		// Awake and OnEnable run here with the filled fields. Start waits for the next frame step,
		// which is why several tests call Host.Step before clicking.
		go.SetActive(true);
		return c;
	}

	/// <summary>
	/// Invokes the listeners directly, so a button that is not interactable still fires, unlike
	/// Tap. A field that is not a Button is cast to LimitingDistanceClick.
	/// </summary>
	static void Click(object o, string button) { if (Get(o, button) is Button b) b.onClick.Invoke(); else ((LimitingDistanceClick)Get(o, button)).OnClick.Invoke(); }
	static string Text(object o, string field) => ((Text)Get(o, field)).text;

	/// <summary>
	/// One present box entry with the given id: 50 of asset 1, and message 'm'.
	/// </summary>
	static string Present(int id) => "{'present_box_id':'" + id + "','message':'m','asset_type_id':1,'asset_id':1,'asset_count':50,'reason_code':0,'status_code':0,'order_number':'','unit_param_level':0,'unit_param_break_limit':0}";

	/// <summary>
	/// The list answer holds presents 11 and 12. The receive answer reports '50 gems' and leaves
	/// only 12.
	/// </summary>
	[Fact]
	public void Gift_ClaimSendsThePresentShowsWhatCameAndListsTheRest()
	{
		On("api/present/list", "{'present_count':2,'user_data':{'user_present_box':[" + Present(11) + "," + Present(12) + "]}}");
		On("api/present/receive", "{'present_count':1,'over_flag':'0','receive_text':['50 gems'],'user_data':{'user_present_box':[" + Present(12) + "]}}");
		// MypageObject gets the popup prefabs before GiftPopupController is added, so the
		// controller can find them when it starts.
		GameObject mypage = new GameObject("Mypage", typeof(MypageData), typeof(MypageBalloonController), typeof(MypageConnectController));
		MypageObject objects = mypage.AddComponent<MypageObject>();
		objects.GiftBasePopup = Prefab<GiftBaseUIController>().gameObject;
		objects.ReceivePopup = Prefab<GiftGetUIController>().gameObject;
		// The receive popup makes one line from this Text prefab for each received text.
		objects.ReceivePopup.GetComponent<GiftGetUIController>().TextPre = Prefab<Text>().gameObject;
		objects.GiftPopup = Prefab<GiftUIController>().gameObject;
		GiftPopupController gifts = mypage.AddComponent<GiftPopupController>();
		// Only active rows count; prefab assets are not part of the scene.
		Func<int> rows = () => UnityEngine.Object.FindObjectsOfType<GiftBaseUIController>().Count(r => r.gameObject.activeInHierarchy);
		gifts.StartCoroutine(gifts.MakeGiftPopupCoroutine());
		Wait(() => rows() == 2);
		// The null-conditional skips rows that have no data yet.
		UnityEngine.Object.FindObjectsOfType<GiftBaseUIController>().First(r => r.data?.presentId == "11").getPresentButton.onClick.Invoke();
		Wait(() => Find<GiftGetUIController>() != null);
		// The text is read before OK closes the popup.
		string got = Find<GiftGetUIController>().Content.GetComponentInChildren<Text>().text;
		Find<GiftGetUIController>().okButton.onClick.Invoke();
		StepUntil(() => Find<GiftGetUIController>() == null, 60);
		// The claim names the present and asks for the first page.
		Assert.True(Sent("api/present/receive", "pid=11", "page=1"));
		Assert.Equal("50 gems", got);
		// The list kept in MypageData follows the receive answer, not the first list.
		Assert.Equal(new[] { "12" }, SingletonMonoBehaviour<MypageData>.Instance.giftData.Select(g => g.presentId));
		Assert.Equal(1, rows());
	}

	// A finger's tap: the event system's click, which a button that is not interactable ignores.
	static void Tap(Button b) => b.OnPointerClick(new UnityEngine.EventSystems.PointerEventData(null));

	/// <summary>
	/// Two taps on OK must close the popup and run the shop action once. They must also remove only
	/// the popup's own back-button event.
	/// </summary>
	[Fact]
	public void VipBonusPopup_DoubleTapOnOkClosesItOnceAndLeavesTheShopsBackEvent()
	{
		// Gives the user an empty VIP record before the popup reads it.
		Answer("{'user_data':{'user_vip':{}}}");
		// BackButtonManager's private event list. Its size before the popup is the baseline the
		// end state must match.
		IList backEvents = (IList)Get(Singleton<BackButtonManager>.Instance, "backButtonEventList");
		int before = backEvents.Count;
		int shopActions = 0;
		// These fields are GameObjects, so Wire gives them no components. The popup's start-up
		// needs a RawImage and an Animator on them.
		VipGetPopupController popup = Make<VipGetPopupController>(v => { ((GameObject)Get(v, "PipiImage")).AddComponent<RawImage>(); ((GameObject)Get(v, "pipiBalloon")).AddComponent<Animator>(); });
		popup.SetShopActionAfterClose(() => shopActions++);
		// Both taps land in the same frame, before any close animation runs.
		Tap((Button)Get(popup, "okBtn"));
		Tap((Button)Get(popup, "okBtn"));
		StepUntil(() => Find<VipGetPopupController>() == null, 120);
		// Extra frames let any delayed second close or callback show up before the counts are
		// read.
		for (int i = 0; i < 30; i++) Host.Step();
		Assert.Equal(1, shopActions);
		Assert.Equal(before, backEvents.Count);
	}

	/// <summary>
	/// One purchase item with the given id and item_type. Its store identifier is "vip" plus the
	/// id.
	/// </summary>
	static string Charge(int id, int type) => "{'purchase_item_data_id':" + id + ",'item_identifier':'vip" + id + "','name':'VIP','currency_symbol':'Y','price':'980','asset_type_id':1,'asset_id':1,'asset_count':0,'item_type':" + type + "}";

	[Fact]
	public void VipShop_BoxPurchaseEndsUnpaidAndGrantsNothing()
	{
		// Item 41 has type 1 and item 42 has type 2. The status call hands back transaction id T9.
		On("api/purchase/list", "{'purchaseItems':[" + Charge(41, 1) + "," + Charge(42, 2) + "],'smiles_exchange_id':5,'standard_lucky_box_Id':6,'deluxe_lucky_box_Id':7,'user_data':{'user_vip':{}}}");
		On("api/purchase/check", "{}");
		On("api/purchase/status/set", "{'trunsaction_id':'T9'}");
		On("api/purchase/buy", "{'vip_assets':[]}");
		// The in-app billing event listener the purchase flow uses.
		new GameObject("ComboIAB", typeof(ComboIABEventListener));
		List<ChargeData> items = null;
		// Builds the item list the way the shop does and hands it back through the callback.
		Singleton<GameUIManager>.Instance.ctrlShop.StartCoroutine(Singleton<GameUIManager>.Instance.ctrlShop.MakeVipItemList(l => items = l));
		Wait(() => items != null);
		VipMenuPopupController vip = Make<VipMenuPopupController>(v =>
		{
			// Both items are set before Awake. Each banner gets the button, image and loader it
			// needs.
			v.SetData(items[0], items[1]);
			foreach (string banner in new[] { "smileExchangeBanner", "standardBanner", "deluxeBanner" })
				foreach (Type t in new[] { typeof(Button), typeof(RawImage), typeof(UIAssetLoadController) }) ((GameObject)Get(v, banner)).AddComponent(t);
			// Private prefab fields for the confirm popup and the bonus popup.
			Set(v, "conformPopup", Prefab<PopupObjects>().gameObject);
			Set(v, "payGetPopup", Prefab<VipGetPopupController>().gameObject);
		});
		// Lets Start run before the banner is clicked.
		Host.Step();
		((GameObject)Get(vip, "standardBanner")).GetComponent<Button>().onClick.Invoke();
		Wait(() => Singleton<GameUIManager>.Instance.Canvas.GetComponentInChildren<PopupObjects>() != null);
		Singleton<GameUIManager>.Instance.Canvas.GetComponentInChildren<PopupObjects>().positiveBtn.onClick.Invoke();
		// Status 201 marks the end of this purchase.
		Wait(() => Sent("api/purchase/status/set", "status=201"));
		// The first item, 41, was checked, and the transaction id from the status answer was sent
		// back.
		Assert.True(Sent("api/purchase/check", "pid=41") && Sent("api/purchase/status/set", "tid=T9"));
		// The purchase ends without a buy call and without a bonus popup.
		Assert.False(Sent("api/purchase/buy"));
		Assert.Null(Find<VipGetPopupController>());
	}

	/// <summary>
	/// Range(2, 4) yields 2, 3, 4 and 5, so item2 through item5 are all set to type, id and value
	/// 0.
	/// </summary>
	static readonly string EmptySlots = string.Concat(Enumerable.Range(2, 4).Select(i => ",'item" + i + "_type':0,'item" + i + "_id':0,'item" + i + "_value':0"));

	/// <summary>
	/// One good, 51 'Skin', costs one of item 5. The user owns two of item 5, a category 4 ticket.
	/// </summary>
	[Fact]
	public void UnitShop_ListsTheServersGoodsAndTradesAnOwnedTicketForOne()
	{
		On("api/shop/unit/list", "{'unit_shop_items':[{'id':51,'item_name':'Skin','description':'','mr_lower_limit':0,'mr_upper_limit':0,'price':300,'purchase_limit':1,'item1_type':5,'item1_id':1,'item1_value':1"
			+ EmptySlots + ",'remaining':1,'start_time':0,'end_time':0,'use_item_id':[5],'use_item_num':1,'use_price_type':1}],'unit_shop_exist_flag':1}");
		On("api/shop/unit/buy", "{}");
		Answer("{'item_data':{'5':{'id':5,'active':1,'category_id':4,'name':'Ticket','comment':'','value1':0,'value2':0}},"
			+ "'user_data':{'user_item':[{'user_id':1,'item_id':5,'num':2,'created_time':'','updated_time':'','category_id':4}]}}");
		// The row prefab shows one of two layouts. Each is a live UnitShopListBase under the row,
		// with the Text its comment object needs.
		UnitShopListBaseController row = Prefab<UnitShopListBaseController>();
		foreach (string layout in new[] { "UnitBase", "SkinBase" })
			Set(row, layout, Make<UnitShopListBase>(g => { ((GameObject)Get(g, "itemCommentObj")).AddComponent<Text>(); g.transform.SetParent(row.transform); }));
		UnitShopTicketController tickets = Prefab<UnitShopTicketController>();
		Set(tickets, "TicketBase", Prefab<UnitShopTicketBase>().gameObject);
		UnitShopController.Model model = null;
		// Fetches the goods the same way the screen does; the first emitted model is kept.
		UnitShopController.GetUnitShopGoods().Subscribe(m => model = m);
		Wait(() => model != null);
		// The tab bar owns UnitOnButton. The test later checks that the bar is hidden once the
		// ticket flow starts.
		GameObject tabs = new GameObject("Tabs", typeof(RectTransform));
		UnitShopController shop = Make<UnitShopController>(u =>
			{ Set(u, "GoodsBase", row.gameObject); Set(u, "ticketPopup", tickets.gameObject); tabs.transform.SetParent(u.transform); ((Button)Get(u, "UnitOnButton")).transform.SetParent(tabs.transform); });
		// Fills the screen from the model. The shown row is the first copy of the row prefab under
		// the shop.
		shop.Subscribe(model);
		UnitShopListBase shown = shop.GetComponentInChildren<UnitShopListBase>();
		Host.Step();
		// Opens the ticket popup, picks the owned ticket, then confirms.
		Click(shown, "TicketPurchaseButton");
		Host.Step();
		Click(Find<UnitShopTicketBase>(), "button");
		Click(Find<UnitShopTicketController>(), "OkButton");
		Wait(() => Sent("api/shop/unit/buy"));
		Assert.Equal("Skin", Text(shown, "itemNameText"));
		Assert.False(tabs.activeSelf);
		// The buy names the shop item 51 and the ticket item 5.
		Assert.True(Sent("api/shop/unit/buy", "sid=51", "tid=5"));
	}

	/// <summary>
	/// Sets UserDataController's private tear count, which the exchange screens read for what the
	/// user can afford.
	/// </summary>
	static void Tears(int n) => ((ReactiveProperty<int>)Get(Singleton<UserDataController>.Instance, "breakLimitItem")).Value = n;

	[Fact]
	public void TearExchange_SendsTheChosenCountAfterBothConfirmations()
	{
		// 250 tears. The good costs 30 each, gives 5 items a trade, has a limit of 10 and 4 trades
		// remaining.
		Tears(250);
		On("api/shop/tears/list", "{'exchangeItems':[{'id':31,'price':30,'purchase_limit':10,'limit_reset':1,'item1_type':5,'item1_id':1,'item1_value':5" + EmptySlots + ",'remaining':4}]}");
		On("api/shop/exchange", "{'message':'done'}");
		// The exchange request goes through a GachaConnectController found in the scene.
		new GameObject("Gacha").AddComponent<GachaConnectController>();
		ExchangeItemBase row = Prefab<ExchangeItemBase>();
		// The first number popup holds the second, last-check popup as its own prefab.
		Set(row, "numSetPopupPre", Prefab<GachaExchangeNum01Popup>().gameObject);
		Set(((GameObject)Get(row, "numSetPopupPre")).GetComponent<GachaExchangeNum01Popup>(), "lastCheckPopupPre", Prefab<GachaExchangeNum02Popup>().gameObject);
		FairyTearExchangePopup list = Make<FairyTearExchangePopup>(p => Set(p, "listBasePre", row.gameObject));
		list.Init();
		Wait(() => list.GetComponentInChildren<ExchangeItemBase>() != null);
		Click(list.GetComponentInChildren<ExchangeItemBase>(), "button");
		// Ten more would be 11, but the count stops at the 4 remaining trades.
		Click(Find<GachaExchangeNum01Popup>(), "tenPlusButton");
		Click(Find<GachaExchangeNum01Popup>(), "okButton");
		GachaExchangeNum02Popup last = Find<GachaExchangeNum02Popup>();
		Click(last, "okButton");
		Wait(() => Sent("api/shop/exchange"));
		Assert.True(Sent("api/shop/exchange", "exchange_id=31", "num=4"));
		// The last check shows 4 × 5 = 20 items, and 250 − 4 × 30 = 130 tears left.
		Assert.Equal(new[] { "20個", "130" }, new[] { Text(last, "itemNumText"), Text(last, "afterHaveNumText") });
	}

	[Fact]
	public void EventExchangeRefusedByTheServerLeavesTheGameFreeToConnect()
	{
		// Registered on the server directly, because On would wrap it in a success envelope.
		// Return code 7 has no data.
		server.On("api/event/reward/receive", b => J("{'returnCode':'7'}"));
		EventQuestExchangeController list = Make<EventQuestExchangeController>();
		EventQuestExchangeListObjectController row = Make<EventQuestExchangeListObjectController>();
		// The private Receive coroutine is started through reflection, with exchange 31 of event
		// 1, the list and a count of 1.
		row.StartCoroutine((IEnumerator)typeof(EventQuestExchangeListObjectController).GetMethod("Receive", BindingFlags.Instance | BindingFlags.NonPublic)
			.Invoke(row, new object[] { new EventPointDataModel { id = 31, event_id = 1 }, list, 1 }));
		// Unity's null check is true once the list object is destroyed, which the refusal path
		// does.
		Wait(() => list == null);

		// After the refusal the game is no longer marked as connecting, so later requests are not
		// blocked.
		Assert.False(Singleton<GameDataManager>.Instance.isConnect);
	}

	/// <summary>
	/// The three digit texts, read together. With 250 tears at 30 each, ten more stops at 250 / 30
	/// = 8 and shows 008. A limit with 3 remaining stops at 003. With 20 tears one more still shows
	/// 001, and one less from the start stays at 001.
	/// </summary>
	[Theory]
	[InlineData(250, 0, 0, "tenPlusButton", "008")]
	[InlineData(250, 10, 3, "tenPlusButton", "003")]
	[InlineData(20, 0, 0, "onePlusButton", "001")]
	[InlineData(250, 0, 0, "oneMinusButton", "001")]
	public void TearExchangeCount_StaysBetweenOneAndWhatTearsAndTheLimitAllow(int tears, int limit, int remaining, string button, string shown)
	{
		Tears(tears);
		GachaExchangeNum01Popup popup = Make<GachaExchangeNum01Popup>();
		// One good priced at 30, giving 5 of an experience item.
		popup.Init(new ExchangeGoods { id = 31, price = 30, limit = limit, remaining = remaining, item1Type = (int)ASSET_TYPE.EXP_ITEM, item1Id = 1, item1Value = 5 }, null);
		Click(popup, button);
		Assert.Equal(shown, Text(popup, "hundredNumText") + Text(popup, "tenNumText") + Text(popup, "oneNumText"));
	}

	[Fact]
	public void GachaBanners_AfterADrawLeaveOutUsedUpStepUpsAndStand80Apart()
	{
		// Step-up gachas 8 and 10 have been drawn 3 and 2 times. Gacha 8 is expected to drop out
		// and gacha 10 to stay.
		Answer("{'user_data':{'user_gacha':[" + string.Join(",", new[] { 8, 10 }.Select(g => "{'user_id':1,'gacha_id':" + g + ",'draw_type':6,'challenge_count':" + (g == 8 ? 3 : 2) + ",'created_time':'','updated_time':''}")) + "]}}");
		GachaDataBase db = new GameObject("Gacha").AddComponent<GachaDataBase>();
		// Even ids are step-ups with endFlg 2; odd ids are plain scouts.
		db.scoutGachaList.AddRange(new[] { 7, 8, 9, 10 }.Select(id => new GachaDataModel { id = id, stepFlg = id % 2 == 0, endFlg = id % 2 == 0 ? 2 : 0 }));
		BannerController banners = Make<BannerController>(b => Set(b, "bannerPre", Prefab<GachaBannerBase>().gameObject));
		// Rebuilds the banners as the screen does after a draw.
		banners.ProductionEnd();
		// Banners follow list order 7, 9, 10 and sit 80 apart from 0 down.
		Assert.Equal(new[] { 7, 9, 10 }, banners.bannerObjDic.Keys);
		Assert.Equal(new[] { 0f, -80f, -160f }, banners.bannerObjDic.Values.Select(b => b.transform.localPosition.y));
	}

	/// <summary>
	/// A unit of master 101 with one main weapon and an optional first accessory. It also has seven
	/// command pairs, all zero.
	/// </summary>
	static string Unit(long id, long main, long accessory = 0) => "{'id':" + id + ",'unit_id':101,'level':1,'break_limit':0,'exp':0,'created_time':'','updated_time':'','accessory01_id':" + accessory + ",'accessory02_id':0,'weapon_main_id':0,"
		+ "'weapon_sub_id':0,'weapon_main_ids':[" + main + "],'awakening':0,'exp_light_lv':0,'skin_id':0" + string.Concat(Enumerable.Range(1, 7).Select(i => ",'select_command0" + i + "':0,'command0" + i + "':'0'")) + "}";

	// User weapons as "id:weapon_id:level:awakening".
	static string UserWeapons(params string[] list) => "{'user_data':{'user_weapon':[" + string.Join(",", list.Select(w => w.Split(':')).Select(w =>
		"{'id':" + w[0] + ",'user_id':1,'weapon_id':" + w[1] + ",'level':" + w[2] + ",'exp':0,'favorite':0,'awakening':" + w[3] + "}")) + "]}}";

	// Masters 1001 (hp 50, atk 10) and 1002 (hp 20, atk 30, magician) of rarity 3, 1003 of rarity 2, 1004 an event weapon of rarity 3.
	static void Weapons(params string[] weapons)
	{
		// Masters are keyed by their id as a string, as the game looks them up.
		foreach (WeaponDataModel m in new[] { new WeaponDataModel { id = 1001, rarity = 3, name = "A", hp = 50, atk = 10 }, new WeaponDataModel { id = 1002, rarity = 3, name = "B", hp = 20, atk = 30, job = (int)WeaponJob.Magician },
			new WeaponDataModel { id = 1003, rarity = 2, name = "C" }, new WeaponDataModel { id = 1004, rarity = 3, name = "D", event_ = 1 } })
			CacheManager.WeaponMasterData[m.id.ToString()] = m;
		// Rarity 2 has max level 20 and material exp 100; rarity 3 has max level 30 and material
		// exp 150. Both need 100 exp per level.
		foreach (int r in new[] { 2, 3 })
			CacheManager.WeaponRarityMasterData[r.ToString()] = new WeaponRarityDataModel { id = r, rarity = r, name = "R" + r, maxlv = 10 * r, next_exp = 100, material_exp = 50 * r };
		// Light level table by rarity, then awakening 0–4, then level 1–30, then event flag "0" or
		// "1". Each entry's light_lv is level plus awakening.
		foreach (string r in new[] { "2", "3" })
			CacheManager.WeapnLightLvMasterData[r] = Enumerable.Range(0, 5).ToDictionary(a => a.ToString(), a => Enumerable.Range(1, 30).ToDictionary(l => l.ToString(), l => new[] { "0", "1" }.ToDictionary(ev => ev, ev => new WeapnLightLvDataModel { light_lv = l + a })));
		CacheManager.UnitMasterData["101"] = new UnitDataModel { id = 101, name = "Ann", job_id = 1, rarity = 3 };
		// The user's weapons replace what GameDataManager held.
		Answer(UserWeapons(weapons));
	}

	/// <summary>
	/// Returns null once the weapon is gone, which tests wait on after sales, upgrades and
	/// exchanges.
	/// </summary>
	static UserWeaponData Weapon(long id) => Singleton<GameDataManager>.Instance.userWeaponData.GetData(id);

	// The weapon detail panel prefab, with its icon, the outline on its light level text and its stat arrows hidden.
	static GameObject DetailPanel()
	{
		WeaponDetailController d = Prefab<WeaponDetailController>();
		// The icon is a live object made apart from the prefab and moved under it.
		d.weaponIconController = Make<WeaponIconController>();
		d.weaponIconController.transform.SetParent(d.transform);
		// The panel expects an Outline on the light level text.
		d.LightLvText.gameObject.AddComponent<Outline>();
		// Arrows start hidden, so any that are shown afterwards were turned on by the compare.
		foreach (GameObject arrow in new[] { d.HpUpObj, d.HpDownObj, d.AtkUpObj, d.AtkDownObj, d.AgiUpObj, d.AgiDownObj }) arrow.SetActive(false);
		return d.gameObject;
	}

	[Fact]
	public void WeaponEquip_ComparesWithTheSlotThenSendsUnitWeaponAndSlot()
	{
		// Weapon 21 has hp 50 and atk 10; weapon 22 has hp 20 and atk 30. The unit holds 21, and
		// the answer moves it to 22.
		Weapons("21:1001:1:0", "22:1002:1:0");
		Answer("{'user_data':{'user_unit':[" + Unit(11, 21) + "]}}");
		On("api/unit/weapon/equip", "{'user_data':{'user_unit':[" + Unit(11, 22) + "]}}");
		WeaponChangeEquipController popup = Make<WeaponChangeEquipController>(p => p.DetailBase = DetailPanel());
		bool equipped = false;
		// Current weapon 21 and candidate 22 for the main slot; the last callback marks the equip
		// as done.
		popup.Init(Singleton<GameDataManager>.Instance.userUnitData.GetData(11), EquipWeaponType.MAIN_WEAPON, Weapon(21), Weapon(22), null, () => equipped = true);
		WeaponDetailController after = popup.AfterDetailBaseParent.GetComponentInChildren<WeaponDetailController>();
		popup.OKBtn.onClick.Invoke();
		Wait(() => equipped);
		// Compared with the slot, hp falls from 50 to 20 and atk rises from 10 to 30.
		Assert.Equal(new[] { true, false, false, true }, new[] { after.HpDownObj, after.HpUpObj, after.AtkDownObj, after.AtkUpObj }.Select(o => o.activeSelf));
		// The main slot is sent as slot 1. The unit kept afterwards comes from the equip answer.
		Assert.True(Sent("api/unit/weapon/equip", "user_unit_id=11", "uwid=22", "slot=1"));
		Assert.Equal(22, Singleton<GameDataManager>.Instance.userUnitData.GetData(11).main_weapon_ids[0]);
	}

	// The strengthening screen with weapon 21 as base and the given materials picked.
	static WeaponStrengtheningController Strengthening(params long[] materials) =>
		Make<WeaponStrengtheningController>(c => { c.select_weapon_data = Weapon(21); foreach (long m in materials) c.StrengtheningList.Add(m, Weapon(m)); });

	[Fact]
	public void WeaponStrengthen_PreviewsTheGainThenSendsBaseAndMaterials()
	{
		// Material 23 has the base's master and material 24 does not. The answer raises 21 to
		// level 5 with awakening 1 and drops both materials.
		Weapons("21:1001:1:0", "23:1001:2:0", "24:1002:1:0");
		On("api/weapon/upgrade", UserWeapons("21:1001:5:1"));
		WeaponStrengtheningDetailController popup = Make<WeaponStrengtheningDetailController>(p => { p.DetailBase = DetailPanel(); p.WeaponIcon = Prefab<WeaponIconController>().gameObject; });
		popup.Init(Weapon(21), Strengthening(23, 24), null);
		popup.OKBtn.onClick.Invoke();
		// The materials disappear once the upgrade answer is applied.
		Wait(() => Weapon(23) == null);
		Assert.Equal("5", popup.after_weapon_detail.NowLvText.text);
		// The after panel shows the new awakening, and the alert is up.
		Assert.True(popup.after_weapon_detail.NewAwakeObjs[0].activeSelf && popup.AlertObj.activeSelf);
		Assert.True(Sent("api/weapon/upgrade", "base_uwid=21", "material_uwids[0]=23", "material_uwids[1]=24"));
		Assert.Equal(new[] { 5, 1 }, new[] { Weapon(21).level, Weapon(21).awakening });
	}

	/// <summary>
	/// Gain is material exp for the material's rarity, times its level, divided by 100. For
	/// example, 150 × 2 = 300 gives 3 levels. A level 28 base gets 150 × 5 = 750 but is capped at
	/// 30 − 28 = 2 levels. Same-master materials add their awakening plus one: 3 + 1 = 4. A rarity
	/// 2 base gets (150 + 100) / 100 = 2 levels.
	/// </summary>
	[Theory]
	[InlineData("21:1001:1:0", "23:1001:2:0", 3, 1)]
	[InlineData("21:1001:28:0", "24:1002:5:0", 2, 0)]
	[InlineData("21:1001:1:1", "23:1001:1:2,25:1001:1:0", 3, 4)]
	[InlineData("21:1003:1:0", "24:1002:1:0,25:1003:1:0", 2, 1)]
	public void WeaponStrengthenGain_IsMaterialExpByLevelCappedAtMaxAndSameWeaponsAwaken(string baseWeapon, string materials, int levels, int awakenings)
	{
		Weapons(materials.Split(',').Append(baseWeapon).ToArray());
		// Material ids are the first field of each "id:weapon:level:awakening" string.
		WeaponStrengtheningController c = Strengthening(materials.Split(',').Select(m => long.Parse(m.Split(':')[0])).ToArray());
		Assert.Equal(new[] { levels, awakenings }, new[] { c.GetLevelUpValue(Weapon(21)), c.UpAwakeNum(Weapon(21)) });
	}

	/// <summary>
	/// One toggle per WeaponJob and no class toggles. The request is for the sell screen, with the
	/// default sort, no saved job choice and the given callback.
	/// </summary>
	static WeaponRefineController Refine(Action<WeaponRefineController.Response> sorted) => Make<WeaponRefineController>(r =>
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
		// The second screen is never sorted, so its callback is never reached. It only reads back
		// the saved choice.
		WeaponRefineController refine = Refine(r => got = r), again = Refine(null);
		refine.Init();
		// Hides magician weapons; 22 is the only one.
		refine.JobObjects.Single(j => j.JobType == WeaponJob.Magician).Toggle.isOn = false;
		refine.SortButton.onClick.Invoke();
		StepUntil(() => got != null, 60);
		again.Init();
		// The hidden-job weapon comes last and is flagged with isLimit.
		Assert.Equal("22*", got.result.Select(r => r.uwData.id + (r.isLimit ? "*" : "")).Last());
		// A new screen starts with the choice made on the first.
		Assert.Equal(new[] { WeaponJob.Magician }, again.JobObjects.Where(j => !j.Toggle.isOn).Select(j => j.JobType));
	}

	[Fact]
	public void WeaponExchange_OffersSameRarityWeaponsAndSendsFiveForTheChosenOne()
	{
		// Weapons 21–25 are rarity 3 and not event weapons. 26 is rarity 2, and 27 is an event
		// weapon.
		Weapons("21:1001:1:0", "22:1002:1:0", "23:1001:2:0", "24:1001:3:0", "25:1001:4:0", "26:1003:1:0", "27:1004:1:0");
		On("api/weapon/exchange", UserWeapons("28:1002:1:0"));
		List<WeaponSortData> offered = WeaponSort.GetExchangeWeaponDataList(CacheManager.WeaponMasterData["1002"]);
		// The popup reuses the material screen's icon prefab.
		WeaponExchangeMaterialController materials = Make<WeaponExchangeMaterialController>(m => m.WeaponIconObj = Prefab<WeaponIconController>().gameObject);
		foreach (long id in new long[] { 21, 22, 23, 24, 25 }) materials.AddSelect(Weapon(id));
		WeaponExchangePopupController popup = Make<WeaponExchangePopupController>(p => { p.DetailBase = DetailPanel(); p.WeaponIconObj = materials.WeaponIconObj; });
		popup.Init(new SelectWeaponData { weaponID = 1002 }, materials);
		popup.OKBtn.onClick.Invoke();
		Wait(() => Weapon(28) != null);
		// Same-rarity, non-event weapons are offered, including one of the chosen master. Rarity 2
		// and event weapons are left out.
		Assert.Equal(new long[] { 21, 22, 23, 24, 25 }, offered.Select(w => w.uwData.id).OrderBy(i => i));
		// The exchange names the wanted master and the five material ids in pick order.
		Assert.True(Sent("api/weapon/exchange", new[] { "get_wid=1002" }.Concat(Enumerable.Range(0, 5).Select(i => "uwids[" + i + "]=" + (21 + i))).ToArray()));
	}

	// The screen listing the weapons that can be had by exchange, with a grid of ten icons, five a line.
	static WeaponExchangeController ExchangeList() => Make<WeaponExchangeController>(c => { c.DetailBase = DetailPanel(); c.ImagePre = Prefab<WeaponIconController>().gameObject; c.MaxLineNum = 5; c.maxImageNum = 10; c.ImageSize = new Vector2(10, 10); c.PanelSize.sizeDelta = new Vector2(50, 40); c.Scroll.content = (RectTransform)new GameObject("Content", typeof(RectTransform)).transform; });

	[Fact]
	public void WeaponExchangeList_WithNoWeaponOnOfferShowsTheEmptyPage()
	{
		// Master 1001 has no exchange flag, so nothing is on offer.
		Weapons("21:1001:1:0");
		WeaponExchangeController exchange = ExchangeList();
		exchange.Init();
		for (int i = 0; i < 10; i++) Host.Step();
		Assert.True(exchange.EmptyObj.activeSelf);
		// With no icons, the content is the panel's 50 × 40 size.
		Assert.Equal(new Vector2(50, 40), exchange.Scroll.content.sizeDelta);
	}

	[Fact]
	public void WeaponExchangeList_GreysTheHiddenJobsWeaponsOnTheSecondPage()
	{
		Weapons();
		// 52 weapons on offer: 50 for every job, then two magician weapons, a job the saved filter hides.
		for (int id = 3001; id <= 3052; id++) CacheManager.WeaponMasterData[id.ToString()] = new WeaponDataModel { id = id, rarity = 3, name = "E", exchange_flag = 1, job = id > 3050 ? (int)WeaponJob.Magician : 0 };
		// An active job master is present for the filter to read.
		CacheManager.JobMasterData["9"] = new JobDataModel { id = 9, active = 1 };
		// The saved filter is one flag per WeaponJob in enum order, with only Magician false.
		PlayerPrefs.SetString("WeaponExchangeJobSort", string.Join(",", Enum.GetValues(typeof(WeaponJob)).Cast<WeaponJob>().Select(j => j != WeaponJob.Magician)));
		WeaponExchangeController exchange = ExchangeList();
		exchange.Init();
		for (int i = 0; i < 30; i++) Host.Step();
		exchange.RightArrowBtn.onClick.Invoke();
		for (int i = 0; i < 10; i++) Host.Step();
		// The second page holds only the two magician weapons, and both are greyed.
		Assert.Equal(new[] { "3051:gray", "3052:gray" }, exchange.Scroll.content.GetComponentsInChildren<WeaponIconController>().Select(w => w.my_data_model.id + ":" + (w.WeaponIcon.color == Color.gray ? "gray" : "white")).OrderBy(x => x));
	}

	[Fact]
	public void WeaponExchangeList_FilteredFromTheSecondPageReopensAtTheFirst()
	{
		Weapons();
		for (int id = 3001; id <= 3052; id++) CacheManager.WeaponMasterData[id.ToString()] = new WeaponDataModel { id = id, rarity = 3, name = "E", exchange_flag = 1 };
		WeaponExchangeController exchange = ExchangeList();
		// The refine prefab gets empty job and class lists, so sorting needs no toggles.
		exchange.refinePrefab = Prefab<WeaponRefineController>().gameObject;
		exchange.refinePrefab.GetComponent<WeaponRefineController>().ClassObjects = new List<WeaponRefineController.JobObject>();
		exchange.refinePrefab.GetComponent<WeaponRefineController>().JobObjects = new List<WeaponRefineController.JobObject>();
		exchange.Init();
		for (int i = 0; i < 30; i++) Host.Step();
		// Moves to the second page and filters from there.
		exchange.RightArrowBtn.onClick.Invoke();
		exchange.RefineBtn.onClick.Invoke();
		Find<WeaponRefineController>().SortButton.onClick.Invoke();
		StepUntil(() => Find<WeaponRefineController>() == null, 60);
		for (int i = 0; i < 30; i++) Host.Step();
		// The list is back on page 1 and shows ten icons, one full page.
		Assert.Equal("1:10", exchange.NowPageText.text + ":" + exchange.Scroll.content.GetComponentsInChildren<WeaponIconController>().Length);
	}

	[Fact]
	public void WeaponSellConfirm_DoubleTapSendsOneSale()
	{
		Weapons("21:1001:1:0", "22:1002:1:0");
		string left = UserWeapons("22:1002:1:0");
		// The trailing brace of the weapon list is removed, so the title and detail go into the
		// same data object as user_data.
		On("api/weapon/sell", left.Remove(left.Length - 1) + ",'title':'t','detail':'d'}");
		// Inactive, so the sell screen's own start-up never runs. It only serves as the holder of
		// the sell list.
		GameObject screen = new GameObject("WeaponSell", typeof(RectTransform));
		screen.SetActive(false);
		WeaponSellController sell = screen.AddComponent<WeaponSellController>();
		sell.SellList.Add(21);
		WeaponSellPopupController popup = Make<WeaponSellPopupController>(p => p.WeaponIconObj = Prefab<WeaponIconController>().gameObject);
		bool sold = false;
		popup.Init(sell, () => sold = true);
		Tap(popup.popUpObjects.positiveBtn);
		Tap(popup.popUpObjects.positiveBtn);
		Wait(() => sold);
		// Short sleeps between frames give a delayed second request time to reach the server
		// before counting.
		for (int i = 0; i < 30; i++) { System.Threading.Thread.Sleep(2); Host.Step(); }
		// server.Requests counts every call, whether or not On registered the path.
		Assert.Equal(1, server.Requests.Count(r => r.EndsWith("api/weapon/sell")));
		Assert.Equal(new long[] { 22 }, Singleton<GameDataManager>.Instance.userWeaponData.Data.Keys);
	}

	[Fact]
	public void WeaponDetailPanel_ShownForAnotherWeaponDropsOldAwakeningsAndSendsOneFavoritePerTap()
	{
		// Weapon 21 has two awakenings and weapon 22 has none. After switching, no awakening mark
		// from 21 may remain.
		Weapons("21:1001:1:2", "22:1002:1:0");
		On("api/weapon/favorite", UserWeapons("22:1002:1:0"));
		// A live copy is made, since the prefab asset itself never starts.
		WeaponDetailController detail = UnityEngine.Object.Instantiate(DetailPanel()).GetComponent<WeaponDetailController>();
		List<string> told = new List<string>();
		// Shown for 21 and then for 22. Only the callback given last may be told of the favorite.
		detail.InitUserWeapon(Weapon(21), false, true, w => told.Add("21"));
		detail.InitUserWeapon(Weapon(22), false, true, w => told.Add("22"));
		Tap(detail.FavoriteBtn);
		Wait(() => told.Count > 0);
		for (int i = 0; i < 30; i++) { System.Threading.Thread.Sleep(2); Host.Step(); }
		Assert.Equal(new[] { "22" }, told);
		Assert.Equal(1, server.Requests.Count(r => r.EndsWith("api/weapon/favorite")));
		// The favorite flag is sent set for the shown weapon.
		Assert.True(Sent("api/weapon/favorite", "uwid=22", "val=1"));
		Assert.DoesNotContain(detail.AwakeObjs, o => o.activeSelf);
	}

	[Fact]
	public void WeaponExchangeMaterials_OpenWithAJobFilterSavedBeforeTheLastJobWasAdded()
	{
		Weapons("21:1001:1:0", "22:1002:1:0", "23:1001:2:0");
		// Saved by a build whose job list ended before Healer: every job shown but Magician.
		PlayerPrefs.SetString("WeaponExchangeMaterialJobSort", string.Join(",", Enum.GetValues(typeof(WeaponJob)).Cast<WeaponJob>().Where(j => j != WeaponJob.Healer).Select(j => j != WeaponJob.Magician)));
		// The row prefab gets a live icon object under it.
		WeaponExchangeListObjectController row = Prefab<WeaponExchangeListObjectController>();
		row.weaponIconController = Make<WeaponIconController>();
		row.weaponIconController.transform.SetParent(row.transform);
		WeaponExchangeMaterialController materials = Make<WeaponExchangeMaterialController>(m => { m.WeaponIconObj = Prefab<WeaponIconController>().gameObject; m.ListObj = row.gameObject; });
		materials.Init(new SelectWeaponData { weaponID = 1002 });
		Func<WeaponExchangeListObjectController[]> rows = () => materials.Content.GetComponentsInChildren<WeaponExchangeListObjectController>();
		// Waits until the list has been built and all three weapons have rows.
		StepUntil(() => !materials.IsMakeList && rows().Length == 3, 60);
		Host.Step();
		// The hidden-job weapon 22 comes last and is disabled.
		Assert.Equal(new[] { "23", "21", "22*" }, rows().Select(r => r.my_weapon_data.id + (r.Disabled.activeSelf ? "*" : "")));
	}

	[Fact]
	public void WeaponStrengthenMaterialRow_OfAHiddenJobStaysGreyed()
	{
		Weapons("21:1001:1:0", "22:1002:1:0");
		WeaponStrengtheningController screen = Strengthening();
		// Set after the screen is made, just before the row reads it.
		Weapon(22).refine_disabled = true;
		WeaponStrengtheningMaterialListObjectController row = Make<WeaponStrengtheningMaterialListObjectController>(r => r.weaponIconController = Make<WeaponIconController>());
		row.Init(Weapon(22), screen);
		Host.Step();
		Assert.True(row.Disabled.activeSelf);
	}

	// User accessories as "id:accessory_id:rank".
	static string UserAccessories(params string[] list) => "{'user_data':{'user_accessory':[" + string.Join(",", list.Select(a => a.Split(':')).Select(a =>
		"{'id':" + a[0] + ",'user_id':1,'accessory_id':" + a[1] + ",'rank':" + a[2] + ",'favorite':0,'created_time':'','updated_time':''}")) + "]}}";

	// Master 1 of rarity 3, master 2 of rarity 1; each rank up costs five of rune 7.
	static void Accessories(params string[] list)
	{
		// Upgrade rows for masters 1 and 2 at ranks 1–3 have ids 11–13 and 21–23. Each needs 5 of
		// rune 7.
		foreach (int a in new[] { 1, 2 })
			CacheManager.AccessoryUpgradeMasterData[a.ToString()] = Enumerable.Range(1, 3).ToDictionary(r => r.ToString(), r => new AccessoryUpgradeDataModel { id = a * 10 + r, accessory_id = a, rank = r, name = "A", flavor = "", upgrade_rune1 = 7, upgrade_rune_value1 = 5 });
		CacheManager.AccessoryMasterData["1"] = new AccessoryDataModel { id = 1, rarity = 3, category = 1 };
		CacheManager.AccessoryMasterData["2"] = new AccessoryDataModel { id = 2, rarity = 1, category = 1 };
		CacheManager.UnitMasterData["101"] = new UnitDataModel { id = 101, name = "Ann", job_id = 1, rarity = 3 };
		Answer(UserAccessories(list));
	}

	static UserAccessoryData Accessory(long id) => Singleton<GameDataManager>.Instance.userAccessoryData.Data[id];

	[Fact]
	public void AccessoryEquip_IntoAnEmptySlotSendsUnitAccessoryAndSlot()
	{
		// Accessory 5 is of master 1 and accessory 6 of master 2. Unit 11 starts with none, and
		// the answer gives it 6.
		Accessories("5:1:1", "6:2:1");
		Answer("{'user_data':{'user_unit':[" + Unit(11, 0) + "]}}");
		On("api/unit/accessory/equip", "{'user_data':{'user_unit':[" + Unit(11, 0, 6) + "]}}");
		// The list looks up the accessory screen in the scene, so one must exist.
		Make<AccessoryControllerV2>();
		// Picking accessory 6 for unit 11 sends the equip request.
		Make<AccessoryListControllerV2>(l => l.Unit_id = 11).SetUserAccessory(6);
		Wait(() => Sent("api/unit/accessory/equip"));
		Assert.True(Sent("api/unit/accessory/equip", "user_unit_id=11", "uaid=6", "slot=1"));
		// The unit kept afterwards comes from the equip answer.
		Assert.Equal(6, Singleton<GameDataManager>.Instance.userUnitData.GetData(11).accessories_id);
	}

	[Fact]
	public void AccessoryList_FromAUnitShowsNoRowsWhenNoneFitsTheSlot()
	{
		Accessories("5:1:1", "6:2:1");
		Answer("{'user_data':{'user_unit':[" + Unit(11, 0) + "]}}");
		AccessoryListV2 icon = Prefab<AccessoryListV2>();
		icon.FavoriteIcon.AddComponent<Image>();
		icon.View = Make<AccessoryViewV2>();
		icon.View.transform.SetParent(icon.transform);
		AccessoryControllerV2 acce = Make<AccessoryControllerV2>();
		// Four icons a line and eight a page, using a content object of its own. The page buttons
		// get the Animators they expect.
		AccessoryListControllerV2 list = Make<AccessoryListControllerV2>(l => { l.Unit_id = 11; l.AccessoryDetail = Make<AccessoryDetailControllerV2>(); l.ImagePre = icon.gameObject; l.MaxLineNum = 4; l.maxImageNum = 8; l.ImageSize = new Vector2(10, 10); l.Scroll.content = (RectTransform)new GameObject("Content", typeof(RectTransform)).transform; l.PrevButton.gameObject.AddComponent<Animator>(); l.NextButton.gameObject.AddComponent<Animator>(); });
		// Counts only shown rows that hold an accessory.
		Func<int> rows = () => UnityEngine.Object.FindObjectsOfType<AccessoryListV2>().Count(r => r.gameObject.activeInHierarchy && r.data != null);
		list.ViewUpdate();
		StepUntil(() => rows() == 2, 30);
		// Switching to slot type 2 must leave no row.
		acce.SlotType = 2;
		list.ViewUpdate();
		for (int i = 0; i < 30; i++) Host.Step();
		Assert.Equal(0, rows());
	}

	[Fact]
	public void AccessorySortPop_WithNoSortCheckedSortsBySavedDefaultAndCloses()
	{
		Accessories("5:1:1", "6:2:1");
		// An EventSystem must be present in the scene for the sort popup.
		new GameObject("EventSystem", typeof(UnityEngine.EventSystems.EventSystem));
		// Saves sort type 1 as the default that an unchecked sort falls back to.
		AccessorySort.SaveSortDefaultType((AccessorySortType)1);
		AccessorySortPop pop = Make<AccessorySortPop>(p => { p.JobObjects = new List<AccessorySortPop.JobObject>(); p.SortToggles = new List<AccessorySortPop.SortToggle>(); });
		AccessorySortPop.Response sorted = null;
		// Every accessory is passed with every job shown.
		pop.Set(new AccessorySortPop.Request(Singleton<GameDataManager>.Instance.userAccessoryData.Data.Values.ToList(), Enum.GetValues(typeof(AccessoryJob)).Cast<AccessoryJob>().ToDictionary(j => j, j => true), r => sorted = r));
		pop.SortClose();
		StepUntil(() => sorted != null, 300);
		Assert.Equal(2, sorted.result.Count);
		// Closing without a checked sort leaves the saved default at 1.
		Assert.Equal(1, AccessorySort.LoadSortDefaultType());
		Assert.False(pop.gameObject.activeSelf);
	}

	[Fact]
	public void AccessorySell_ConfirmSendsThePicksAndWarnsAboutRareOnes()
	{
		// Accessory 5 is rarity 3; accessories 6 and 7 are rarity 1. The sale answer leaves only
		// 7.
		Accessories("5:1:1", "6:2:1", "7:2:1");
		On("api/accessory/sell", UserAccessories("7:2:1"));
		Make<FooderController>();
		AccessoryExchngePopV2 confirm = Prefab<AccessoryExchngePopV2>();
		// Two slots under the icon holder, one for each accessory picked for sale.
		for (int i = 0; i < 2; i++) new GameObject("Slot", typeof(RectTransform)).transform.SetParent(confirm.ExchangeAcceIcon.transform);
		AccessoryListV2 icon = Prefab<AccessoryListV2>();
		icon.FavoriteIcon.AddComponent<Image>();
		icon.View = Make<AccessoryViewV2>();
		icon.View.transform.SetParent(icon.transform);
		Make<AccessoryControllerV2>(c => { c.AcceExchangePopV2Pre = confirm.gameObject; c.AcceListIconV2Pre = icon.gameObject; });
		AccessoryListControllerV2 list = Make<AccessoryListControllerV2>(l => l.AccessoryDetail = Make<AccessoryDetailControllerV2>());
		((List<UserAccessoryData>)Get(list, "accessoryComp")).AddRange(new[] { Accessory(5), Accessory(6) });
		list.RemoveAccessory();
		AccessoryExchngePopV2 shown = Find<AccessoryExchngePopV2>();
		shown.YesButton.onClick.Invoke();
		Wait(() => Sent("api/accessory/sell"));
		// The caution shows because a rarity 3 accessory is among the picks.
		Assert.True(shown.cautionText.gameObject.activeSelf && Sent("api/accessory/sell", "uaids[0]=5", "uaids[1]=6"));
		Assert.Equal(new long[] { 7 }, Singleton<GameDataManager>.Instance.userAccessoryData.Data.Keys);
	}

	[Fact]
	public void AccessoryUpgrade_NeedsEnoughOfEveryRuneThenSendsTheAccessory()
	{
		Accessories("5:1:1");
		// Rune 7 needs a master row for the rune popup to name it.
		CacheManager.RuneMasterData["7"] = new RuneDataModel { id = 7, name = "Rune" };
		On("api/accessory/upgrade", UserAccessories("5:1:2"));
		Make<AccessoryControllerV2>();
		AccessoryDetailControllerV2 detail = Prefab<AccessoryDetailControllerV2>();
		// The magic view needs three text and lock pairs.
		detail.View = Make<AccessoryViewV2>(v => v.Magic = Make<AccessoryMagicView>(m => m.MagicObjects = Enumerable.Range(0, 3).Select(i => new AccessoryMagicView.MagicObj { MagicText = new GameObject().AddComponent<Text>(), KeyLocks = new GameObject() }).ToList()));
		detail.View.transform.SetParent(detail.transform);
		RuneUsePopupController runes = Prefab<RuneUsePopupController>();
		// The rune popup's buttons come from a wired PopupObjects on its prefab.
		Wire(runes.gameObject.AddComponent<PopupObjects>());
		AccessoryUpgradePopV2 upgrade = Make<AccessoryUpgradePopV2>(u => { u.AccessorDetailPrefab = detail.gameObject; u.RunePrefab = runes.gameObject; });
		// 4 of the 5 runes needed leaves the upgrade button off. With 5 it can be tapped.
		Answer("{'user_data':{'user_rune':[{'rune_id':7,'num':4}]}}");
		upgrade.SetAccessory(5);
		bool shortOfRunes = !upgrade.UpGrade.interactable;
		Answer("{'user_data':{'user_rune':[{'rune_id':7,'num':5}]}}");
		upgrade.SetAccessory(5);
		upgrade.UpGrade.onClick.Invoke();
		// Confirms in the rune popup. The rank then follows the upgrade answer.
		Find<RuneUsePopupController>().GetComponent<PopupObjects>().positiveBtn.onClick.Invoke();
		Wait(() => Accessory(5).rank == 2);
		Assert.True(shortOfRunes && Sent("api/accessory/upgrade", "uaid=5"));
	}

	[Fact]
	public void AccessoryUpgrade_RefusedByTheServerShowsNoUpgradeEffect()
	{
		Accessories("5:1:1");
		CacheManager.RuneMasterData["7"] = new RuneDataModel { id = 7, name = "Rune" };
		// Return code 1 with an error body.
		server.On("api/accessory/upgrade", b => J("{'returnCode':'1','data':{'error':'E'}}"));
		// With no effect canvas, showing the effect would have to set one.
		AccessoryControllerV2 acce = Make<AccessoryControllerV2>(c => c.AcceProductionCanvas = null);
		AccessoryDetailControllerV2 detail = Prefab<AccessoryDetailControllerV2>();
		detail.View = Make<AccessoryViewV2>(v => v.Magic = Make<AccessoryMagicView>(m => m.MagicObjects = Enumerable.Range(0, 3).Select(i => new AccessoryMagicView.MagicObj { MagicText = new GameObject().AddComponent<Text>(), KeyLocks = new GameObject() }).ToList()));
		detail.View.transform.SetParent(detail.transform);
		RuneUsePopupController runes = Prefab<RuneUsePopupController>();
		Wire(runes.gameObject.AddComponent<PopupObjects>());
		AccessoryUpgradePopV2 upgrade = Make<AccessoryUpgradePopV2>(u => { u.AccessorDetailPrefab = detail.gameObject; u.RunePrefab = runes.gameObject; });
		Answer("{'user_data':{'user_rune':[{'rune_id':7,'num':5}]}}");
		upgrade.SetAccessory(5);
		upgrade.UpGrade.onClick.Invoke();
		Find<RuneUsePopupController>().GetComponent<PopupObjects>().positiveBtn.onClick.Invoke();
		// Counted through server.Requests, since this path is not logged by On.
		Wait(() => server.Requests.Any(r => r.EndsWith("api/accessory/upgrade")));
		for (int i = 0; i < 30; i++) Host.Step();
		// A refused upgrade leaves rank 1 and no effect canvas.
		Assert.Equal(1, Accessory(5).rank);
		Assert.Null(acce.AcceProductionCanvas);
	}

	[Fact]
	public void AccessoryUpgradeConfirm_CancelTappedWhileItClosesAfterOkIsIgnored()
	{
		Accessories("5:1:1");
		CacheManager.RuneMasterData["7"] = new RuneDataModel { id = 7, name = "Rune" };
		On("api/accessory/upgrade", UserAccessories("5:1:2"));
		Make<AccessoryControllerV2>();
		AccessoryDetailControllerV2 detail = Prefab<AccessoryDetailControllerV2>();
		detail.View = Make<AccessoryViewV2>(v => v.Magic = Make<AccessoryMagicView>(m => m.MagicObjects = Enumerable.Range(0, 3).Select(i => new AccessoryMagicView.MagicObj { MagicText = new GameObject().AddComponent<Text>(), KeyLocks = new GameObject() }).ToList()));
		detail.View.transform.SetParent(detail.transform);
		RuneUsePopupController runes = Prefab<RuneUsePopupController>();
		Wire(runes.gameObject.AddComponent<PopupObjects>());
		AccessoryUpgradePopV2 upgrade = Make<AccessoryUpgradePopV2>(u => { u.AccessorDetailPrefab = detail.gameObject; u.RunePrefab = runes.gameObject; });
		Answer("{'user_data':{'user_rune':[{'rune_id':7,'num':5}]}}");
		upgrade.SetAccessory(5);
		// BackButtonManager's private event list, counted before the upgrade popup opens.
		Func<int> backEvents = () => ((IList)Get(Singleton<BackButtonManager>.Instance, "backButtonEventList")).Count;
		int before = backEvents();
		upgrade.UpGrade.onClick.Invoke();
		PopupObjects confirm = Find<RuneUsePopupController>().GetComponent<PopupObjects>();
		// OK first, then Cancel one frame later, while the popup is closing.
		Tap(confirm.positiveBtn);
		Host.Step();
		Tap(confirm.negativeBtn);
		Wait(() => Accessory(5).rank == 2);
		for (int i = 0; i < 30; i++) Host.Step();
		// The back events added for the popups are removed exactly once, with no extra removal
		// from the late Cancel.
		Assert.Equal(before, backEvents());
	}

	[Fact]
	public void AccessoryUpgradeEffect_ShowsTheRuneCountThenSkipsAndClosesOnTaps()
	{
		Accessories("5:1:1");
		// A canvas stands in for the effect's; ending the effect clears it.
		AccessoryControllerV2 acce = Make<AccessoryControllerV2>(c => c.AcceProductionCanvas = new GameObject("Canvas"));
		// Three rune effect objects for the private field.
		AccessoryProductionController effect = Make<AccessoryProductionController>(p => Set(p, "RuneEffects", Enumerable.Range(0, 3).Select(i => new GameObject("Rune")).ToArray()));
		bool ended = false;
		// Lets Start run before Init.
		Host.Step();
		// A count of 2 is expected to show only the second of the three effect objects.
		effect.Init(2, Accessory(5), () => ended = true);
		// The first tap skips the effect and the second closes it, which runs the end callback.
		Click(effect, "TapArea");
		Click(effect, "TapArea");
		StepUntil(() => ended, 30);
		Assert.Equal(new[] { false, true, false }, ((GameObject[])Get(effect, "RuneEffects")).Select(r => r.activeSelf));
		Assert.Null(acce.AcceProductionCanvas);
	}
}
