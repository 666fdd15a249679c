/*
 * Drives one purchasable gem entry in the shop list. Init fills the price, base count, bonus and
 * incentive labels from a ChargeData record, picks an icon and wires the buy button. For a paid
 * entry, each accepted press runs a chain of coroutines. CheckAgeConnect asks the server whether
 * the purchase is allowed, then ChargeConnectV2 records a pending status, runs the store purchase
 * through the shop controller, reports the result and calls the buy endpoint. The shop
 * controller's isChargePushOk flag is cleared on press and restored by the endAction callback,
 * which holds back further accepted presses until the chain ends. jemNum, computed during Init,
 * feeds the success message.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Collections;
using UniRx;

/// <summary>
/// ジェムチャージポイントベースクラス
/// </summary>
public class ChargePointBase : MonoBehaviourCustom {

	[SerializeField]
	Text ValueText;						// 値段

	[SerializeField]
	private GameObject baseNormalObj;	// 支払い済みジェム

	[SerializeField]
	private GameObject baseSpecialObj;	// 支払い済みジェム（限定特別仕様）

	[SerializeField]
	Text TotalNumText;					// ジェムの数

	[SerializeField]
	private Text TotalLabelText;		// ジェムの数（単位）

	[SerializeField]
	Text baseNumText;					// ジェムの数

	[SerializeField]
	GameObject BonusVolumeIconObj;		// おまけの量アイコン

	[SerializeField]
	Text AddNumText;					// おまけジェムの数

	[SerializeField]
	private Text bonusJemUnitText;		// おまけジェムの数（単位）

	[SerializeField]
	GameObject itemBonusObj;			// アイテムの数OBJ

	[SerializeField]
	RawImage itemIconImg;				// アイテム一の画像

	[SerializeField]
	Text itemBonusNumText;				// アイテムの数

	[SerializeField]
	GameObject saleObj;					// 豪華特典OBJ

	[SerializeField]
	GameObject firstSaleObj;			// 初回のみ豪華特典OBJ

	[SerializeField]
	GameObject limitSaleObj;			// 残りn個豪華特典OBJ

	[SerializeField]
	Text limitSaleNumText;				// 残りn個豪華特典の数字

	[SerializeField]
	Text buttonText;					// ボタンのテキスト

	[SerializeField]
	GameObject payObj;					// 課金時OBJ

	[SerializeField]
	GameObject freeObj;					// 無料時OBJ

	/// <summary>
	/// Indexed by the num passed to Init; an index past the end falls back to the last entry, and
	/// free entries always show index 0.
	/// </summary>
	public List<GameObject> iconList;	// ジェムチャージポイント用アイコン

	/// <summary>
	/// Its OnClick event is created on demand, and each Init call adds a new subscription to it.
	/// </summary>
	[SerializeField]
	LimitingDistanceClick buyButton;	// 購入ボタン

	/// <summary>
	/// Supplies the isAnimEnd and isChargePushOk gates checked before a press is accepted, and the
	/// parent canvas used for result popups.
	/// </summary>
	private ShopController ctrlShop;	// ショップコントローラー
	/// <summary>
	/// Set in Init; every label, bonus and request parameter is read from it, so Init must run
	/// before any other method here.
	/// </summary>
	private ChargeData data;

	/// <summary>
	/// Prefab instantiated by ChargeConnect when no object named ComboIAB exists in the scene.
	/// </summary>
	[SerializeField]
	private GameObject comboIABObj;		// ComboIABオブジェクト

	/// <summary>
	/// Filled by SetBonus or SetIncentiveBonus during Init of a paid entry; the free path never
	/// sets it.
	/// </summary>
	private int jemNum;					// 獲得できるジェム数（特典込み）

	#region "初期化"
	/// <summary>
	/// num selects the icon; isFree switches between the paid layout and a free layout whose button
	/// opens an external Offer screen instead of a purchase.
	/// </summary>
	public void Init(int num, ChargeData _data, ShopController _ctrlShop, bool isFree)
	{
		data = _data;
		ctrlShop = _ctrlShop;
		// Exactly one of the paid and free groups is visible after these two calls.
		payObj.SetActive(!isFree);
		freeObj.SetActive(isFree);
		if(!isFree){
			SetPriceText();
			SetBaseText();
			// Computes jemNum and the bonus labels; it must run before any purchase, because the
			// success message reads jemNum.
			CheckIncentive();
			SetIconObj(num);
			ChargeButton(data.id,buyButton);
		}else{
			saleObj.SetActive(false);
			SetFreeText();
			SetIconObj(0);
			CtrlSelectButton();
		}
		// Applied after either branch, so the special base image replaces the normal one for paid
		// and free entries alike.
		if(data.isSpecialItem)SetSpecialItemType(data);
	}
	// 値段テキストをセットする
	private void SetPriceText(){
		// The symbol is prefixed directly to the price, e.g. symbol ¥ and price 120 give ¥120.
		ValueText.text = data.symbol + data.price.ToString();
	}

	// ベーステキストのセットする
	private void SetBaseText(){
		baseNumText.text = data.assetCount.ToString();
	}

	// 特典データの確認
	private void CheckIncentive(){

		// Hides every bonus decoration first, so only the ones enabled by the chosen path remain
		// visible.
		firstSaleObj.SetActive(false);
		limitSaleObj.SetActive(false);
		saleObj.SetActive(false);
		itemBonusObj.SetActive(false);

		// The incentive layout is used only while incentives exist and remaindCount is above zero;
		// otherwise the plain discount bonus is shown.
		if(data.incentives != null && data.incentives.remaindCount > 0){
			SetIncentiveBonus();
		}else{
			SetBonus();
		}
		// The total is the base plus every gem bonus, e.g. assetCount 100, discount gems 10 and
		// incentive gems 5 give 115.
		TotalNumText.text = jemNum.ToString();
	}

	// 通常のボーナスの設定
	private void SetBonus(){
		BonusVolumeIconObj.SetActive(false);
		// Discount gems count only when the discount asset type is 1; other discount types are
		// shown as an item by CheckDiscountItem instead.
		AddNumText.text = CountDiscountJem().ToString();
		CheckDiscountItem();

		jemNum = data.assetCount + CountDiscountJem();
	}

	// 特典付きのボーナスの設定
	private void SetIncentiveBonus(){
		BonusVolumeIconObj.SetActive(true);
		int jemvolume = CountIncentiveJem();
		// The bonus number and unit turn yellow only when the incentive grants at least one gem.
		if(jemvolume != 0){
			AddNumText.color = new Color32(255, 255, 0, 255);
			bonusJemUnitText.color = new Color32(255, 255, 0, 255);
		}
		AddNumText.text = (CountDiscountJem() + jemvolume).ToString();
		CheckDiscountItem();
		CheckIncentiveItem();

		// 特典の場所
		if(data.incentives.limitType == 1){
			if(data.incentives.limitCount == 1){
				FirstSaleObjActive();
			}else if(data.incentives.limitCount > 1){
				LimitSaleObjActive();
			}
		}else{
			SaleObjActive();
		}

		jemNum = data.assetCount + CountDiscountJem() + jemvolume;
	}

	// ディスカウント分のジェムを抽出
	private int CountDiscountJem(){
		// Returns 0 when there is no discount or when it grants a non-gem asset type, so callers
		// can add the result unconditionally.
		if(data.discount == null)return 0;
		if(data.discount.asset_type_id != 1)return 0;
		return data.discount.asset_count;
	}

	// 特典のジェム分をカウント
	private int CountIncentiveJem(){
		// Sums the counts of every incentive asset with typeId 1; it relies on incentives being
		// non-null, which CheckIncentive checks before this path runs.
		int count = 0;
		List<IncentiveAsset> list = data.incentives.assets;
		foreach(IncentiveAsset a in list){
			if(a.typeId == 1){
				count += a.count;
			}
		}
		return count;
	}

	// ディスカウントアイテムのチェック
	private void CheckDiscountItem(){
		// Only a non-gem discount is shown here, as an item with its own icon and count.
		if(data.discount == null)return;
		if(data.discount.asset_type_id == 1)return;
		itemBonusObj.SetActive(true);
		itemBonusNumText.text = data.discount.asset_count.ToString();
		// Clears the old texture before the new icon is requested.
		itemIconImg.GetComponent<RawImage>().texture = null;

		AssetIconLoader loader = itemIconImg.GetComponent<AssetIconLoader>();
		// Adds the loader component on first use and reuses it afterwards.
		if (loader == null) loader = itemIconImg.gameObject.AddComponent<AssetIconLoader>();
		loader.DownLoadRawImage(itemIconImg.GetComponent<RawImage>(), data.discount.asset_type_id, data.discount.asset_id);
	}

	// 特典のアイテムチェック
	private void CheckIncentiveItem(){
		// Only the first non-gem incentive asset is shown, and it overwrites any discount item
		// that CheckDiscountItem set just before in SetIncentiveBonus.
		List<IncentiveAsset> list = data.incentives.assets;
		foreach(IncentiveAsset a in list){
			if(a.typeId != 1){
				itemBonusObj.SetActive(true);
				itemBonusNumText.text = a.count.ToString();
				itemIconImg.GetComponent<RawImage>().texture = null;
				
				AssetIconLoader loader = itemIconImg.GetComponent<AssetIconLoader>();
				if (loader == null) loader = itemIconImg.gameObject.AddComponent<AssetIconLoader>();
				loader.DownLoadRawImage(itemIconImg.GetComponent<RawImage>(), a.typeId, a.id);
				break;
			}
		}
	}

	// 特典文字列の取得
	private string GetIncentiveString(){
		// Builds the item line of the success message from the first non-gem incentive, e.g. count
		// 3 gives the asset name, を3個 and a newline; it stays empty when there is none.
		string retStr = string.Empty;
		if(data.incentives == null)return retStr;
		List<IncentiveAsset> list = data.incentives.assets;
		foreach(IncentiveAsset a in list){
			if(a.typeId != 1){
				int _typeId = a.typeId;
				int _id = a.id;
				retStr += AssetString.GetAssetName((ASSET_TYPE)_typeId, _id) + "を";
				retStr += a.count.ToString() + "個\n";
				break;
			}
		}
		return retStr;
	}

	// 1回のみ特典ページをアクティブにする
	private void FirstSaleObjActive(){
		saleObj.SetActive(true);
		firstSaleObj.SetActive(true);
		limitSaleObj.SetActive(false);
	}

	// 残数ありの制限つき特典ページをアクティブにする
	private void LimitSaleObjActive(){
		saleObj.SetActive(true);
		firstSaleObj.SetActive(false);
		limitSaleObj.SetActive(true);
		limitSaleNumText.text = data.incentives.remaindCount.ToString();
	}

	// おまけ内容が豪華のページをアクティブにする
	private void SaleObjActive(){
		saleObj.SetActive(true);
		firstSaleObj.SetActive(true);
		limitSaleObj.SetActive(false);
		// In this case firstSaleObj is reused as the badge, and its Text shows incentiveName
		// instead of the first-time wording.
		firstSaleObj.GetComponent<Text>().text = data.incentives.incentiveName;
	}
#endregion

#region "無料時系"
	// 無料時時のテキストをセット
	private void SetFreeText()
	{
		ValueText.text = "無料";
		buttonText.text = "選択";
	}

	// 課金アイテムボタンのイベントの記述と登録
	private void CtrlSelectButton(){
		// Creates the click event on demand before subscribing.
		if(buyButton.OnClick == null){
			buyButton.OnClick = new LimitingDistanceClick.LimitClick();
		}
		// This uses the same press gate as paid entries: the shop is not in its end animation,
		// presses are allowed, there are fewer than two touches and escape is not held. Each
		// accepted press opens the external Offer screen for the current user id.
		buyButton.OnClick.AsObservable().Where(_ => !ctrlShop.isAnimEnd && ctrlShop.isChargePushOk && Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)).Subscribe(_ => {
			NoahUnity.Noah.Instance.Offer(Singleton<UserDataController>.Instance.Id.ToString(), NoahUnity.Noah.Orientation.Portrait, null);
		}).AddTo(this);
	}
#endregion

#region "スペシャルアイテム系"
	// スペシャルアイテムベース画像に差し替え
	private void SetSpecialItemType(ChargeData data)
	{
		// Swaps the base image and the unit label for the special-item look.
		baseNormalObj.SetActive(false);
		baseSpecialObj.SetActive(true);
		TotalLabelText.text = "個【初回限定】";

	}
#endregion

#region "接続系"
	/// <summary>
	/// ジェムの種類別のObjをアクティブにする
	/// </summary>
	/// <param name="type">Type.</param>
	private void SetIconObj(int type)
	{
		// Hides every icon before showing one; a type beyond the list shows the last icon, e.g. 5
		// icons and type 7 show index 4. The list must not be empty.
		for(int i = 0;i < iconList.Count;i++){
			iconList[i].SetActive(false);
		}
		if(iconList.Count > type){
			iconList[type].SetActive(true);
		}else{
			iconList[iconList.Count - 1].SetActive(true);
		}
	}

	/// <summary>
	/// 課金アイテムボタンのイベントの記述と登録
	/// </summary>
	/// <param name="id">ジェムID</param>
	/// <param name="button">購入ボタン</param>
	private void ChargeButton(long id,LimitingDistanceClick button)
	{
		if(button.OnClick == null){
			button.OnClick = new LimitingDistanceClick.LimitClick();
		}
		// First followed by Repeat takes one gated press, runs the handler and resubscribes, so
		// each accepted press starts exactly one purchase chain.
		button.OnClick
			.AsObservable()
			.Where(_ => !ctrlShop.isAnimEnd && ctrlShop.isChargePushOk && Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape))
			.First()
			.Repeat()
			.Subscribe(_ => {
				// Snapshots the back-button state so SetPrevData can restore it when the chain
				// finishes.
				BackButtonManager.Instance.SetCloneDate();
				BackButtonManager.Instance.SetEneble (false);
				// Cleared here and set back only by the endAction passed down the chain, so the
				// Where gate blocks further presses until the chain ends.
				ctrlShop.isChargePushOk = false;
				StartCoroutine(CheckAgeConnect(id,()=>{
					ctrlShop.isChargePushOk = true;
				}));
			});
		
	}

	/// <summary>
	/// 購入ボタンの処理
	/// </summary>
	/// <returns>The age connect.</returns>
	/// <param name="id">ID.</param>
	/// <param name="endAction">End action.</param>
	private IEnumerator CheckAgeConnect(long id,System.Action endAction)
	{
		// Shows the connecting window and marks the game as connecting while the server check
		// runs.
		Singleton<GameUIManager>.Instance.ctrlLoading.MakeSmallLoadingWindow(LoadingController.LoadType.Connect);
		Singleton<GameDataManager>.Instance.isConnect = true;

		Dictionary<string,string> queryParams = new Dictionary<string,string>();
		queryParams.Add("pid",id.ToString());

		// The pid query asks the purchase check endpoint whether this product may be bought;
		// completion is polled once per frame.
		using(NetworkManager.NetworkResponse res = Singleton<NetworkManager>.Instance.Download(Singleton<GameDataManager>.Instance.GetServerProgramPath() + "api/purchase/check", queryParams, true, true))
		{
			while(!res.IsDone)
			{
				// The back button is disabled again on every frame of the wait.
				BackButtonManager.Instance.SetEneble(false);
				yield return 0;
			}
			Singleton<GameUIManager>.Instance.ctrlLoading.DestroyLoadingWindow();

			// Any non-null error means the purchase is not allowed. In that case the back button
			// and its saved state are restored, and endAction re-enables presses.
			if(res.Error==null){
				// On success the store flow runs as a separate coroutine, which takes over calling
				// endAction.
				BackButtonManager.Instance.SetEneble (false);
				// 課金可能年齢
				StartCoroutine(ChargeConnectV2(id,endAction));
			}else{
				// 課金不可
				BackButtonManager.Instance.SetEneble (true);
				BackButtonManager.Instance.SetPrevData();
				endAction();
			}
		}
	}

	/// <summary>
	/// アプリ内決済の流れ
	/// </summary>
	/// <returns>The connect.</returns>
	/// <param name="id">ID.</param>
	/// <param name="endAction">End action.</param>
	private IEnumerator ChargeConnect(long id,System.Action endAction)
	{
		//アプリ内課金実行
		GMSingleton<GameManager>.Instance.isRunningCharge = true;
		// This variant drives the in-app billing listener object directly instead of going through
		// the shop controller.
		Singleton<GameDataManager>.Instance.isConnect = true;

		Singleton<GameUIManager>.Instance.ctrlLoading.MakeSmallLoadingWindow(LoadingController.LoadType.Connect);

		Dictionary<string,string> setParams = new Dictionary<string, string>();
		setParams.Add("tid","0");
		setParams.Add("pid",id.ToString());
		setParams.Add("status","1");
		setParams.Add("message",string.Empty);

		// Stays empty if the status call fails or returns no trunsaction_id; later requests then
		// send an empty tid.
		string trunsaction_id = string.Empty;
		string failed_message = string.Empty;
		using(NetworkManager.NetworkResponse res = Singleton<NetworkManager>.Instance.Download(Singleton<GameDataManager>.Instance.GetServerProgramPath() + "api/purchase/status/set", setParams, true, true))
		{
			while(!res.IsDone)
			{
				yield return 0;
			}
			if(res.Error==null)
			{
				if(res.JsonData["data"].KeyExists("trunsaction_id"))
					trunsaction_id = res.JsonData["data"]["trunsaction_id"].ToString();
			}
		}
		
		// The defaults assume success in JPY; only when the config enables the billing listener
		// does its real outcome replace them.
		bool isSuccessed = true;
		string countryCode = "JPY";
		string signature = string.Empty;
		string signed_data = string.Empty;
		
		if(Singleton<Config>.Instance.UseGoogleIAB){
			isSuccessed = false;

			GameObject comboIABObje = GameObject.Find("ComboIAB");
			// Reuses the scene's ComboIAB object, or instantiates the prefab when none exists.
			if(comboIABObje == null)comboIABObje = Instantiate(comboIABObj);

			countryCode = comboIABObje.GetComponent<ComboIABEventListener>().countryCode;

			// Waits for any billing already in progress before starting this purchase, then waits
			// for the transmission to finish before reading the listener's result fields.
			while(comboIABObje.GetComponent<ComboIABEventListener>().isInBilling){
				yield return 0;
			}
			
			StartCoroutine(comboIABObje.GetComponent<ComboIABEventListener>().PurchaseProcuct(id));

			while(comboIABObje.GetComponent<ComboIABEventListener>().isInTransmission){
				yield return 0;
			}

			signature = comboIABObje.GetComponent<ComboIABEventListener>().signature;
			signed_data = comboIABObje.GetComponent<ComboIABEventListener>().oJson;
			failed_message = comboIABObje.GetComponent<ComboIABEventListener>().failed_message;
			isSuccessed = comboIABObje.GetComponent<ComboIABEventListener>().isSuccess;
		}
		
		// On success, status 2 is reported first and buy is then called with the signed data and
		// signature; only the buy result changes the UI.
		if(isSuccessed)
		{
			Dictionary<string,string> queryParams = new Dictionary<string, string>();
			queryParams.Add("pid",id.ToString());
			queryParams.Add("tid",trunsaction_id);
			queryParams.Add("status","2");
			queryParams.Add("signed_data",signed_data);
			queryParams.Add("signature",signature);
			
			setParams = new Dictionary<string, string>();
			setParams.Add("tid",trunsaction_id);
			setParams.Add("pid",id.ToString());
			setParams.Add("status","2");
			setParams.Add("message",string.Empty);
			
			using(NetworkManager.NetworkResponse res = Singleton<NetworkManager>.Instance.Download(Singleton<GameDataManager>.Instance.GetServerProgramPath() + "api/purchase/status/set", setParams, true, true))
			{
				while(!res.IsDone)
				{
					yield return 0;
				}
				if(res.Error==null)
				{
					
				}
			}
			
			using(NetworkManager.NetworkResponse res = Singleton<NetworkManager>.Instance.Download(Singleton<GameDataManager>.Instance.GetServerProgramPath() + "api/purchase/buy", queryParams, true, true))
			{
				while(!res.IsDone)
				{
					yield return 0;
				}
				if(res.Error==null)
				{	
					Singleton<GameUIManager>.Instance.ctrlShop.ClosePopup();
					// The default message uses jemNum plus the incentive item line; a receive_text
					// array from the server replaces it with its entries joined in order.
					string message = "ジェムを" + jemNum + "個\n" + GetIncentiveString() + "購入しました。";
					if(res.JsonData["data"].KeyExists("receive_text")){
						message = string.Empty;
						for(int i = 0 ; i < res.JsonData["data"]["receive_text"].Count;i++){
							message += res.JsonData["data"]["receive_text"][i].ToString();
						}
					}
					Singleton<GameUIManager>.Instance.ctrlPopup.MakeOneButtonPopup("確認", message
						, () => {
							// Outside battle, closing the popup rebuilds the shop; in battle it
							// runs BattleEndAction if one is set.
							if(Singleton<GameSceneManager>.Instance.nowSceneName != SCENE_NAME.Battle ){
								Singleton<GameUIManager>.Instance.ctrlShop.MakeShopUI(null,ctrlShop.parentCanvasObj);
							}else if(ctrlShop.BattleEndAction != null){
								ctrlShop.BattleEndAction();
							}
						}
						,false,ctrlShop.parentCanvasObj.transform);

					// Analytics purchase and LTV events are sent only when the config enables
					// them, with the country code taken from the billing listener.
					if(Singleton<Config>.Instance.isUseFox){
						FoxPlugin.sendEventPurchase(
							"jem_purchase",
							null,
							null,
							null,
							null,
							data.itemName,
							data.price,
							1,
							countryCode
						);
						
						#region "LTV計算用"
						FoxPlugin.sendLtvWithParameter(
							0,0,
							"_price",data.price.ToString());
						#endregion
					}
				}
			}
		}else{
			//アイテム購入 失敗
			Dictionary<string,string> failedParams = new Dictionary<string, string>();
			failedParams.Add("tid",trunsaction_id);
			failedParams.Add("pid",id.ToString());
			// Status 201 reports the failure together with the listener's failure message.
			failedParams.Add("status","201");
			failedParams.Add("message",failed_message);
			
			using(NetworkManager.NetworkResponse res = Singleton<NetworkManager>.Instance.Download(Singleton<GameDataManager>.Instance.GetServerProgramPath() + "api/purchase/status/set", failedParams, true, true))
			{
				while(!res.IsDone)
				{
					yield return 0;
				}
				if(res.Error==null)
				{
					
				}
			}

			Singleton<GameUIManager>.Instance.ctrlShop.ClosePopup();
			Singleton<GameUIManager>.Instance.ctrlPopup.MakeOneButtonPopup("確認", "購入できませんでした。"
		                                                               , () => {
			Singleton<GameUIManager>.Instance.ctrlShop.MakeShopUI(null,ctrlShop.parentCanvasObj);
		}
			,false,ctrlShop.parentCanvasObj.transform);
		}

		// Runs on both outcomes: the loading window is removed, endAction re-enables presses, and
		// isRunningCharge is cleared last.
		Singleton<GameUIManager>.Instance.ctrlLoading.DestroyLoadingWindow();

		endAction();
		GMSingleton<GameManager>.Instance.isRunningCharge = false;
	}

	/// <summary>
	/// アプリ内決済の流れ（ver2）
	/// </summary>
	/// <param name="id"></param>
	/// <param name="endAction"></param>
	/// <returns></returns>
	private IEnumerator ChargeConnectV2(long id,System.Action endAction)
	{
		//アプリ内課金実行
		BackButtonManager.Instance.SetEneble (false);
		// isRunningCharge and isConnect mark the purchase as running until the end of this
		// coroutine.
		GMSingleton<GameManager>.Instance.isRunningCharge = true;
		Singleton<GameDataManager>.Instance.isConnect = true;
		
		Singleton<GameUIManager>.Instance.ctrlLoading.MakeSmallLoadingWindow(LoadingController.LoadType.Connect);

		Dictionary<string,string> setParams = new Dictionary<string, string>();
		// The first status call, with tid 0 and status 1, opens a transaction; its trunsaction_id
		// is passed to every later request.
		setParams.Add("tid","0");
		setParams.Add("pid",id.ToString());
		setParams.Add("status","1");
		setParams.Add("message",string.Empty);
		
		string trunsaction_id = string.Empty;
		using(NetworkManager.NetworkResponse res = Singleton<NetworkManager>.Instance.Download(Singleton<GameDataManager>.Instance.GetServerProgramPath() + "api/purchase/status/set", setParams, true, true))
		{
			while(!res.IsDone)
			{
				BackButtonManager.Instance.SetEneble (false);
				yield return 0;
			}

			BackButtonManager.Instance.SetEneble (false);

			if(res.Error==null)
			{
				if(res.JsonData["data"].KeyExists("trunsaction_id"))
					trunsaction_id = res.JsonData["data"]["trunsaction_id"].ToString();
			}
		}
		
		// The defaults assume success; the shop controller's callback replaces the whole record
		// with the store result.
		StorePurchaseData storeData = new StorePurchaseData();
		storeData.id = id;
		storeData.isSuccessed = true;
		storeData.countryCode = "JPY";

		// Waits for the store purchase coroutine to finish before storeData is read.
		yield return StartCoroutine(Singleton<GameUIManager>.Instance.ctrlShop.StartStorePurchase(storeData,(StorePurchaseData _store_data)=>{
			storeData = _store_data;
		}));

		if(storeData.isSuccessed)
		{
			Dictionary<string,string> queryParams = new Dictionary<string, string>();
			queryParams.Add("pid",storeData.id.ToString());
			queryParams.Add("tid",trunsaction_id);
			queryParams.Add("status","2");

			// Receipt fields are added only outside debug purchase mode. Android sends signed_data
			// and signature, iPhone sends the signed data as receipt, and other platforms send
			// neither.
			if(!Singleton<Config>.Instance.debugPurchase){
				if(Application.platform == RuntimePlatform.Android && Application.platform != RuntimePlatform.WindowsPlayer){
					queryParams.Add("signed_data",storeData.signed_data);
					queryParams.Add("signature",storeData.signature);
				}else if(Application.platform == RuntimePlatform.IPhonePlayer && Application.platform != RuntimePlatform.WindowsPlayer){
					queryParams.Add("receipt",storeData.signed_data);
				}
			}
			
			setParams = new Dictionary<string, string>();
			setParams.Add("tid",trunsaction_id);
			setParams.Add("pid",storeData.id.ToString());
			setParams.Add("status","2");
			setParams.Add("message",string.Empty);
			
			// Status 2 is reported before buy; the outcome of this call is not used.
			using(NetworkManager.NetworkResponse res = Singleton<NetworkManager>.Instance.Download(Singleton<GameDataManager>.Instance.GetServerProgramPath() + "api/purchase/status/set", setParams, true, true))
			{
				while(!res.IsDone)
				{
					BackButtonManager.Instance.SetEneble (false);
					yield return 0;
				}

				BackButtonManager.Instance.SetEneble (false);

				if(res.Error==null)
				{
					
				}
			}
			
			// buy completes the purchase on the server; only its success path closes the shop
			// popup and shows the result message.
			using(NetworkManager.NetworkResponse res = Singleton<NetworkManager>.Instance.Download(Singleton<GameDataManager>.Instance.GetServerProgramPath() + "api/purchase/buy", queryParams, true, true))
			{
				while(!res.IsDone)
				{
					BackButtonManager.Instance.SetEneble (false);
					yield return 0;
				}

				BackButtonManager.Instance.SetEneble (false);

				if(res.Error==null)
				{	
					Singleton<GameUIManager>.Instance.ctrlShop.ClosePopup();
					string message = "ジェムを" + jemNum + "個\n" + GetIncentiveString() + "購入しました。";
					if(res.JsonData["data"].KeyExists("receive_text")){
						message = string.Empty;
						for(int i = 0 ; i < res.JsonData["data"]["receive_text"].Count;i++){
							message += res.JsonData["data"]["receive_text"][i].ToString();
						}
					}
					Singleton<GameUIManager>.Instance.ctrlPopup.MakeOneButtonPopup("確認", message
           		                	, () => {
						if(Singleton<GameSceneManager>.Instance.nowSceneName != SCENE_NAME.Battle ){
							Singleton<GameUIManager>.Instance.ctrlShop.MakeShopUI(null,ctrlShop.parentCanvasObj);
						}else if(ctrlShop.BattleEndAction != null){
							ctrlShop.BattleEndAction();
						}
					}
						,false,ctrlShop.parentCanvasObj.transform);
					
					// Here the analytics events use the country code from the store record.
					if(Singleton<Config>.Instance.isUseFox){
						FoxPlugin.sendEventPurchase(
							"jem_purchase",
							null,
							null,
							null,
							null,
							data.itemName,
							data.price,
							1,
							storeData.countryCode
							);
						
						#region "LTV計算用"
						FoxPlugin.sendLtvWithParameter(
							0,0,
							"_price",data.price.ToString());
						#endregion
					}
				}
			}
		}else{
			//アイテム購入 失敗
			Dictionary<string,string> failedParams = new Dictionary<string, string>();
			failedParams.Add("tid",trunsaction_id);
			failedParams.Add("pid",storeData.id.ToString());
			// Status 201 reports the failure with the store's message; the user then sees a
			// failure popup whose button rebuilds the shop.
			failedParams.Add("status","201");
			failedParams.Add("message",storeData.failed_message);
			
			using(NetworkManager.NetworkResponse res = Singleton<NetworkManager>.Instance.Download(Singleton<GameDataManager>.Instance.GetServerProgramPath() + "api/purchase/status/set", failedParams, true, true))
			{
				while(!res.IsDone)
				{
					BackButtonManager.Instance.SetEneble (false);
					yield return 0;
				}
				BackButtonManager.Instance.SetEneble (false);

				if(res.Error==null)
				{
					
				}
			}
			
			Singleton<GameUIManager>.Instance.ctrlShop.ClosePopup();
			Singleton<GameUIManager>.Instance.ctrlPopup.MakeOneButtonPopup("確認", "購入できませんでした。"
					, () => {
						Singleton<GameUIManager>.Instance.ctrlShop.MakeShopUI(null,ctrlShop.parentCanvasObj);
			}
			,false,ctrlShop.parentCanvasObj.transform);
		}
		
		// Cleanup runs for both outcomes. The back button is re-enabled and restored to the
		// snapshot taken in the press handler, then endAction lets the button accept presses
		// again.
		Singleton<GameUIManager>.Instance.ctrlLoading.DestroyLoadingWindow();
		
		BackButtonManager.Instance.SetEneble (true);

		BackButtonManager.Instance.SetPrevData();
		endAction();
		GMSingleton<GameManager>.Instance.isRunningCharge = false;
	}
#endregion
}
