/*
 * Runs the unit and skin shop screen: it takes a Model holding two goods lists and their enable
 * flags, draws one pooled row per goods item for the current category, and turns row button
 * presses into purchases. Data comes from GetUnitShopGoods, a coroutine that reads the shop list
 * endpoint and emits a Model. Subscribe must be called with that Model before any tab or row is
 * used, because changeCategory reads the stored model. A purchase goes through a balance check, a
 * confirmation popup, an expiry check and a buy request. After a success, dismissing the result
 * popup fetches the list again and rebinds the rows in the current category.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UniRx;

public class UnitShopController : MonoBehaviour {

    [SerializeField] private Button CloseButton;
    [SerializeField] private Button UnitOnButton;
    [SerializeField] private Button UnitOffButton;
    [SerializeField] private Button SkinOnButton;
    [SerializeField] private Button SkinOffButton;
    [SerializeField] private Button ItemShopButton;
    [SerializeField] private GameObject Grid;
    [SerializeField] private ScrollRect Scroll;
    [SerializeField] private GameObject GoodsBase;
    [SerializeField] private GameObject ticketPopup;
    [SerializeField] private Animator CloseAnimator;
    [SerializeField] private GameObject TabSpaceObj;

    /// <summary>
    /// Selects which list in the Model the rows show; None is set only by Disable, and any value
    /// other than Unit picks skinList.
    /// </summary>
    public enum Category {
        None,
        Unit,
        Skin
    }

    /// <summary>
    /// The defaults are two empty lists and both flags false, so a response without those keys
    /// yields no rows and a hidden tab bar.
    /// </summary>
    public class Model {
        public IList<ItemShopGoods> unitList;
        public IList<ItemShopGoods> skinList;
        public UnityAction itemShopAction;
        public bool enableUnit;
        public bool enableSkin;

        public Model() {
            unitList = new List<ItemShopGoods>();
            skinList = new List<ItemShopGoods>();
            enableUnit = false;
            enableSkin = false;
        }
    }
    protected Model model;
    private Category currentCategory;
    /// <summary>
    /// Row pool shared by both categories; createListBase only adds to it and setViewModel hides
    /// surplus rows, so only Disable removes rows.
    /// </summary>
    private IList<UnitShopListBaseController> instanceList = new List<UnitShopListBaseController>();

    private void Start() {
        // Only the Off buttons have click handlers; switching resets the scroll first so the new
        // list starts at the top, then rebinds rows and moves the highlight.
        UnitOffButton.OnClickAsObservable().Subscribe(_ => {
            initScroll();
            changeCategory(Category.Unit);
            setOnTab(Category.Unit);
        });
        SkinOffButton.OnClickAsObservable().Subscribe(_ => {
            initScroll();
            changeCategory(Category.Skin);
            setOnTab(Category.Skin);
        });
        CloseButton.OnClickAsObservable().Subscribe(_ => {
            Close();
        });
    }

    /// <summary>
    /// Entry point after loading: stores the model, shows the tab bar only when both shops exist,
    /// and opens Unit when it is enabled and Skin otherwise.
    /// </summary>
    public void Subscribe(Model model) {
        this.model = model;
        setActiveTab(model);
        Category category = model.enableUnit ? Category.Unit : Category.Skin;
        setOnTab(category);
        changeCategory(category);
    }

    /// <summary>
    /// Destroys every pooled row and clears the category, so the next changeCategory rebuilds the
    /// rows from scratch.
    /// </summary>
    public void Disable() {
        for (int i = 0;i < instanceList.Count; i++) {
            Destroy(instanceList[i].gameObject);
        }
        instanceList.Clear();
        currentCategory = Category.None;
    }

    /// <summary>
    /// Refresh path used after a purchase: keeps currentCategory instead of choosing again from the
    /// flags, so the user stays on the tab they were viewing.
    /// </summary>
    private void updateSubscribe(Model model) {
        this.model = model;
        setOnTab(currentCategory);
        IList<ItemShopGoods> goodsList = currentCategory == Category.Unit ? this.model.unitList : this.model.skinList;
        createListBase(goodsList);
        setViewModel(goodsList);
    }

    private void setActiveTab(Model model) {
        // The tab bar is the parent object of UnitOnButton; with only one category enabled there
        // is nothing to switch, so the bar and its spacer are hidden.
        UnitOnButton.transform.parent.gameObject.SetActive(model.enableSkin && model.enableUnit);
        TabSpaceObj.SetActive(model.enableUnit && model.enableSkin);
    }

    private void setOnTab(Category category) {
        // The On buttons are the highlighted state of each tab, and exactly one is shown for Unit
        // or Skin.
        UnitOnButton.gameObject.SetActive(category == Category.Unit);
        SkinOnButton.gameObject.SetActive(category == Category.Skin);
    }

    private void createListBase(IList<ItemShopGoods> goodsList) {
        // Example: 3 pooled rows and 5 goods creates 2 more rows; 2 goods returns here and keeps
        // all 3, and setViewModel then hides the third row.
        if (goodsList.Count < instanceList.Count) {
            return;
        }
        int listCount = instanceList.Count;
        // listCount is read before the loop because instanceList.Count grows while rows are added.
        for (int i = 0; i < goodsList.Count - listCount; i++) {
            GameObject instance = Instantiate(GoodsBase);
            instance.transform.SetParent(Grid.transform);
            Singleton<GameUIManager>.Instance.InitRectTransform(instance, Vector3.one);
            UnitShopListBaseController instanceCtrl = instance.GetComponent<UnitShopListBaseController>();
            instanceList.Add(instanceCtrl);
        }
    }

    private void setViewModel(IList<ItemShopGoods> goodsList) {
        // Each visible row gets a new view model carrying the goods item, the category that picks
        // its unit or skin layout, and the two purchase callbacks of this controller.
        for (int i = 0; i < instanceList.Count; i++) {
            instanceList[i].gameObject.SetActive(goodsList.Count > i);
            if (goodsList.Count <= i) {
                continue;
            }
            UnitShopListBase.Model model = new UnitShopListBase.Model();
            model.goods = goodsList[i];
            model.category = currentCategory;
            model.jemPurchaseAction = purchase;
            model.ticketPurchaseAction = selectTicketPopup;
            instanceList[i].Subscribe(model);
        }
    }

    private void changeCategory(Category category) {
        currentCategory = category;
        // Needs Subscribe to have stored model first; createListBase has to run before
        // setViewModel so that every goods index has a row.
        IList<ItemShopGoods> goodsList = currentCategory == Category.Unit ? model.unitList : model.skinList;
        createListBase(goodsList);
        setViewModel(goodsList);
    }

    private void initScroll() {
        // Moves the grid back to its origin and stops any scroll inertia so that motion from the
        // old list does not carry over.
        RectTransform rect = Grid.GetComponent<RectTransform>();
        rect.anchoredPosition = Vector2.zero;
        Scroll.velocity = Vector2.zero;
    }

    private IList<UnitShopListBase.Model> convertViewModel(IList<ItemShopGoods> goodsList) {
        var list = goodsList.Select(m => new UnitShopListBase.Model { goods = m }).ToList();
        return new ReadOnlyCollection<UnitShopListBase.Model>(list);
    }

    private void updateShopGoods() {
        // Downloads the list again and rebinds the rows through updateSubscribe; if the request
        // fails, no error handler is attached here.
        GetUnitShopGoods().Subscribe(updateSubscribe);
    }

    public void Close() {
        // Plays the close animation through the popup manager and destroys the whole shop object
        // only when it ends.
        Singleton<GameUIManager>.Instance.ctrlPopup.DeletePopupAfterAnim(
            CloseAnimator,
            ()=>{
                Destroy(gameObject);
            }
        );
    }

    public static IObservable<Model> GetUnitShopGoods() {
        // Wraps the coroutine as an observable so callers receive the Model through Subscribe.
        return Observable.FromCoroutine<Model>((observer) => unitShopConnect(observer));
    }

    private static IEnumerator unitShopConnect(IObserver<Model> observer) {
        // Shows a loading window and marks a connection as running; each exit path below removes
        // the loading window again.
        Singleton<GameUIManager>.Instance.ctrlLoading.MakeSmallLoadingWindow(LoadingController.LoadType.Connect);
        Singleton<GameDataManager>.Instance.isConnect = true;
        Model updateModel = new Model();

        using (NetworkManager.NetworkResponse data = Singleton<NetworkManager>.Instance.Download(
            Singleton<GameDataManager>.Instance.GetServerProgramPath() + "api/shop/unit/list",
            null,
            true,
            true,
            null,
            true)) {
            // Waits one frame at a time until the download is done.
            while (!data.IsDone) {
                yield return 0;
            }
            // On a network error the loading window is removed and OnError is raised, so OnNext is
            // not called.
            if (data.Error != null) {
                Singleton<GameUIManager>.Instance.ctrlLoading.DestroyLoadingWindow();
                observer.OnError(new System.Exception(data.Error));
                yield break;
            }
            // Each key is optional; a missing key keeps the Model default, an empty list or false.
            if (data.JsonData["data"].KeyExists("unit_shop_items")) {
                updateModel.unitList = UnitShopGoods.SerializeList(data.JsonData["data"]["unit_shop_items"]);
            }
            if (data.JsonData["data"].KeyExists("skin_shop_items")) {
                updateModel.skinList = UnitShopGoods.SerializeList(data.JsonData["data"]["skin_shop_items"]);
            }
            if (data.JsonData["data"].KeyExists("unit_shop_exist_flag")) {
                // The flag is compared as text, so only a value that prints as "1" enables the
                // shop.
                updateModel.enableUnit = data.JsonData["data"]["unit_shop_exist_flag"].ToString() == "1";
            }
            if (data.JsonData["data"].KeyExists("skin_shop_exist_flag")) {
                updateModel.enableSkin = data.JsonData["data"]["skin_shop_exist_flag"].ToString() == "1";
            }
        }

        Singleton<GameUIManager>.Instance.ctrlLoading.DestroyLoadingWindow();
        observer.OnNext(updateModel);
    }

    /// <summary>
    /// sid is the goods id and tid the ticket id; gem purchases keep the default tid of 0. The
    /// response is parsed in the same way as the list response.
    /// </summary>
    private static IEnumerator purchaseConnect(IObserver<Model> observer, ItemShopGoods goods, int useTicketId = 0) {
        Singleton<GameUIManager>.Instance.ctrlLoading.MakeSmallLoadingWindow(LoadingController.LoadType.Connect);
        Singleton<GameDataManager>.Instance.isConnect = true;
        var param = new Dictionary<string, string>();
        param.Add("sid", goods.id.ToString());
        param.Add("tid", useTicketId.ToString());
        Model updateModel = new Model();

        using (NetworkManager.NetworkResponse data = Singleton<NetworkManager>.Instance.Download(
            Singleton<GameDataManager>.Instance.GetServerProgramPath() + "api/shop/unit/buy",
            param,
            true,
            true,
            null,
            true)) {
            while (!data.IsDone) {
                yield return 0;
            }
            if (data.Error != null) {
                Singleton<GameUIManager>.Instance.ctrlLoading.DestroyLoadingWindow();
                observer.OnError(new System.Exception(data.Error));
                yield break;
            }
            if (data.JsonData["data"].KeyExists("unit_shop_items")) {
                updateModel.unitList = UnitShopGoods.SerializeList(data.JsonData["data"]["unit_shop_items"]);
            }
            if (data.JsonData["data"].KeyExists("skin_shop_items")) {
                updateModel.skinList = UnitShopGoods.SerializeList(data.JsonData["data"]["skin_shop_items"]);
            }
            if (data.JsonData["data"].KeyExists("unit_shop_exist_flag")) {
                updateModel.enableUnit = data.JsonData["data"]["unit_shop_exist_flag"].ToString() == "1";
            }
            if (data.JsonData["data"].KeyExists("skin_shop_exist_flag")) {
                updateModel.enableSkin = data.JsonData["data"]["skin_shop_exist_flag"].ToString() == "1";
            }
        }

        Singleton<GameUIManager>.Instance.ctrlLoading.DestroyLoadingWindow();
        observer.OnNext(updateModel);
    }

    private void purchase(UnitShopListBase.Model selectModel) {
        UnitShopGoods goods = selectModel.goods as UnitShopGoods;
        if (goods == null) {
            return;
        }
        // A price type of 1 goes to the combined free and paid gem check; every other value, 2
        // included, goes to the paid-only check.
        if (goods.usePriceType == 1) { //無課金ジェムで購入
            jemPurchase(goods);
        } else { //有課金ジェムで購入
            payJemPurchase(goods);
        }
    }

    private void jemPurchase(UnitShopGoods goods) {
        // Example: price 100 with 60 free and 50 paid gems passes, since 100 is not greater than
        // 110; with 30 paid and 60 free it fails.
        if (goods.price > (Singleton<UserDataController>.Instance.PurchaseFree + Singleton<UserDataController>.Instance.PurchasePaid)) {
            makeDontHaveMoney();
        } else {
            PurchaseCheckPopup(goods);
        }
    }

    private void payJemPurchase(UnitShopGoods goods) {
        // Only the paid balance counts here, so free gems cannot cover the price.
        if (goods.price > Singleton<UserDataController>.Instance.PurchasePaid) {
            makeDontHavePayMoney();
        } else {
            PurchaseCheckPopup(goods);
        }
    }

    private void makeDontHaveMoney() {
        Singleton<GameUIManager>.Instance.ctrlShop.MakeEmptyPopup(null, null);
    }

    private void makeDontHavePayMoney() {
        // Shows both gem balances; confirming opens the shop UI through ctrlShop, and cancelling
        // only closes the popup.
        Singleton<GameUIManager>.Instance.ctrlPopup.MakeTwoButtonPopup(
            "確認",
            "有償ジェムが不足しています。\nジェムを購入しますか？\n" +
            "所持ジェム\t無償×"+Singleton<UserDataController>.Instance.PurchaseFree+
            "\n\t\t\t有償×"+Singleton<UserDataController>.Instance.PurchasePaid,
            "購入する",
            "キャンセル",
            ()=>{
                Singleton<GameUIManager>.Instance.ctrlShop.MakeShopUI(null, null);
            },
            null);
    }

    private void PurchaseCheckPopup(UnitShopGoods goods) {
        string nameStr = string.Format("ジェム{0}個消費して、\n{1}\nを購入しますか?", goods.price, goods.itemName);
        // For paid-only goods the question gets a prefix and is followed by the current free and
        // paid balances.
        if (goods.usePriceType == 2) {
            nameStr = "有償" + nameStr + "\n所持ジェム\t無償×"+Singleton<UserDataController>.Instance.PurchaseFree+
                "\n\t\t\t有償×"+Singleton<UserDataController>.Instance.PurchasePaid;
        }
        // Declared before the model so the callbacks can capture the variable; they run only after
        // it has been assigned below.
        GameObject popup = null;
        PopupModel model = PopupModel.Full(
            "購入確認",
            nameStr,
            "はい",
            "いいえ",
            ()=>{
                // Expiry is checked again when the user confirms, since the sale may end while the
                // popup is open; the notice refreshes the list when dismissed.
                if (isTimeoutPurchase(goods)) {
                    Singleton<GameUIManager>.Instance.ctrlPopup.MakeSmallOneButtonPopup(
                        "確認",
                        "既に販売期間が終了しています。",
                        ()=>updateShopGoods()
                    );
                    closePopup(popup);
                    return;
                }
                // The confirmation popup stays open during the request and closes after a success
                // or an error; only a success shows the result popup.
                Observable.FromCoroutine<Model>((observer) => purchaseConnect(observer, goods))
                    .Subscribe(
                        m=>{
                            purchaseEndPopup(goods);
                            closePopup(popup);
                        },
                        exception => {
                            closePopup(popup);
                        }
                    )
                ;
            },
            ()=>{
                closePopup(popup);
            }
        );
        popup = PopupObjects.ResourcesLoad("Popup02Medium", model);
        popup.transform.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
        Singleton<GameUIManager>.Instance.InitRectTransform(popup, Vector3.one);

        Singleton<BackButtonManager>.Instance.SetEvent(popup.GetComponent<PopupObjects>(), () => {
            closePopup(popup);
        });
    }

    /// <summary>
    /// Blocks the back button while the close animation waits for PopupFlag to turn false, then
    /// enables it again and destroys the popup.
    /// </summary>
    private void closePopup(GameObject popupInstance) {
        PopupObjects popup = popupInstance.GetComponent<PopupObjects>();
        if (popup == null) {
            return;
        }
        Singleton<BackButtonManager>.Instance.SetEneble(false);
        popup.closeAnim.WaitBooleanEndEvent("PopupFlag", false, () => {
            Singleton<BackButtonManager>.Instance.SetEneble(true);
            Destroy(popupInstance);
        });
    }

    /// <summary>
    /// Result popup: both the OK button and the back button refresh the shop list and then close
    /// the popup.
    /// </summary>
    private void purchaseEndPopup(UnitShopGoods goods) {
        string nameStr = string.Format("{0}\nを購入しました", goods.itemName);
        GameObject popup = null;
        PopupModel model = PopupModel.Full(
            "確認",
            nameStr,
            "OK",
            string.Empty,
            () => {
                updateShopGoods();
                closePopup(popup);
            }, null);
        popup = PopupObjects.ResourcesLoad("Popup01Medium", model);
        popup.transform.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
        Singleton<GameUIManager>.Instance.InitRectTransform(popup, Vector3.one);

        Singleton<BackButtonManager>.Instance.SetEvent(popup.GetComponent<PopupObjects>(), () => {
            updateShopGoods();
            closePopup(popup);
        });
    }

    private bool isTimeoutPurchase(ItemShopGoods goodsData) {
        // Equal start and end times mark goods without a sale period, which never expire.
        if (goodsData.startTime == goodsData.endTime) {
            return false; //無期限
        }

        // Example: an end time 5 seconds before the current server time gives -5, so the goods
        // count as expired; exactly 0 also counts.
        var seconds = (goodsData.endTime - Singleton<GameDataManager>.Instance.GetCurrentDateTime()).TotalSeconds;
        return seconds <= 0d;
    }

    /// <summary>
    /// Opens the ticket popup for the selected row and gives it the exchange callback, which
    /// receives the goods item and the chosen ticket id.
    /// </summary>
    private void selectTicketPopup(UnitShopListBase.Model selectModel) {
        var ticketPopupInstance = Instantiate(ticketPopup);
        ticketPopupInstance.transform.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
        Singleton<GameUIManager>.Instance.InitRectTransform(ticketPopupInstance, Vector3.one);

        var ticketPopupCtrl = ticketPopupInstance.GetComponent<UnitShopTicketController>();
        var ticketModel = new UnitShopTicketController.Model();
        ticketModel.goods = selectModel.goods as UnitShopGoods;
        ticketModel.exchangeAction = (goods, ticketId) => {
            // The expiry check uses the row's goods, not the goods argument, and shows the same
            // notice as a gem purchase.
            if (isTimeoutPurchase(selectModel.goods)) {
                Singleton<GameUIManager>.Instance.ctrlPopup.MakeSmallOneButtonPopup(
                    "確認",
                    "既に販売期間が終了しています。",
                    ()=>updateShopGoods()
                );
                return;
            }
            // Buys with the chosen ticket id and shows the result popup on success; the ticket
            // popup itself is not closed here.
            Observable.FromCoroutine<Model>((observer) => purchaseConnect(observer, goods, ticketId))
                .Subscribe(
                    m => {
                        purchaseEndPopup(goods);
                    }
                )
            ;
        };
        ticketPopupCtrl.Subscribe(ticketModel);
    }
}
