/*
 * Draws one unit or skin goods row on top of the stamina shop row base: it shows the icon, comment
 * and limit markers, and switches the gem, ticket, paid, free and sold-out parts according to the
 * goods price type, ticket ids and remaining count. Subscribe stores the view model and runs Init,
 * and Start sends clicks on the buy and ticket buttons to the controller callbacks in that model.
 * SetText reads the stored model, so Subscribe has to run before Init.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UniRx;

public class UnitShopListBase : StaminaShopGoodsBase {

    [SerializeField] private LimitingDistanceClick TicketPurchaseButton;
    [SerializeField] private Text UseTicketNumText;
    [SerializeField] private RawImage TicketIcon;
    [SerializeField] private Sprite DefaultTicket;
    [SerializeField] private List<GameObject> JemPurchaseObjects;
    [SerializeField] private List<GameObject> TicketPurchaseObjects;
    [SerializeField] private List<GameObject> PayJemPurcaseObjects;
    [SerializeField] private List<GameObject> FreeJemPurchaseObjects;
    [SerializeField] private List<GameObject> BlackPanels;
    [SerializeField] private GameObject OrObject;

    /// <summary>
    /// View model built by UnitShopController for each row; the two actions call back into the
    /// controller's gem and ticket purchase flows.
    /// </summary>
    public class Model {
        public ItemShopGoods goods;
        public UnitShopController.Category category;
        public UnityAction<Model> jemPurchaseAction;
        public UnityAction<Model> ticketPurchaseAction;
    }
    private Model model;

    /// <summary>
    /// Passes a null popup controller because purchases go through the model's callbacks instead.
    /// </summary>
    public void Subscribe(Model model) {
        this.model = model;
        goodsData = model.goods;
        Init(goodsData, null);
    }
    override public void Init(ItemShopGoods _goodsData, StaminaShopPopupController _ctrlShopPopup) {
        goodsData = _goodsData;

        UIAssetLoadController assetCtrl = iconImg.gameObject.GetComponent<UIAssetLoadController>();
        // Clears the previously loaded icon asset, since pooled rows are rebound to other goods.
        assetCtrl.DestroyAssetLoadParentObj();

        AssetIconLoader assetIconLoaderScript = iconImg.gameObject.GetComponent<AssetIconLoader>();
        assetIconLoaderScript.DownLoadRawImage(iconImg, _goodsData.assetType1, goodsData.item1Id, false);
        // Adds the icon controller only on first use and initialises it again on later binds.
        if (!iconImg.GetComponent<AssetIconController>()) {
            iconImg.gameObject.AddComponent<AssetIconController>().Init(goodsData.assetType1, goodsData.item1Id);
        } else {
            iconImg.GetComponent<AssetIconController>().Init(goodsData.assetType1, goodsData.item1Id);
        }

        //文字サイズが変わるのでリセットする
        resetCommentMove();
        Text commentText = itemCommentObj.GetComponent<Text>();
        commentText.text = _goodsData.comment;

        SetText();

        InitUnitBase(_goodsData);

        isInitEnd = true;
    }

    /// <summary>
    /// Stores the comment's starting position and rect before the first Init, so resetCommentMove
    /// can put the text back.
    /// </summary>
    void Awake() {
        commentStartPos = itemCommentObj.transform.localPosition;
        commentRect = itemCommentObj.GetComponent<RectTransform>();
    }

    private void Start() {
        if (buyButton != null) {
            // A click is ignored until the UI allows button presses and a model is bound; AddTo
            // ends the subscription when this component is destroyed.
            buyButton.OnClick.AsObservable()
                .Where(_ => Singleton<GameUIManager>.Instance.IsButtonPushOk() && model != null)
                .Subscribe(_ => model.jemPurchaseAction(model))
                .AddTo(this);
        }
        if (TicketPurchaseButton != null) {
            TicketPurchaseButton.OnClick.AsObservable()
                .Where(_ => Singleton<GameUIManager>.Instance.IsButtonPushOk() && model != null)
                .Subscribe(_ => model.ticketPurchaseAction(model))
                .AddTo(this);
        }
    }

    /// <summary>
    /// Overridden with an empty body, so base-class calls to it do nothing in this row.
    /// </summary>
    protected override void CtrlButton() {
    }

    protected override void SetText() {
        base.SetText();
        // Equal start and end times mean there is no sale period, so the balloon and time limit
        // are hidden; the same holds for equal MR limits.
        bool limitTimeFlag = model.goods.startTime < model.goods.endTime;
        bool limitMRFlag = model.goods.mrLowerLimit < model.goods.mrUpperLimit;
        balloonObj.SetActive(limitTimeFlag);
        limitTimeObj.SetActive(limitTimeFlag);
        limitMRObj.SetActive(limitMRFlag);
    }

    private void InitUnitBase(ItemShopGoods goods) {
        UnitShopGoods unitGoods = goods as UnitShopGoods;
        if (unitGoods == null) {
            return;
        }
        if (TicketIcon != null) {
            // A first ticket id of 0 means the goods cannot be bought with tickets; otherwise an
            // ITEM icon with a fixed id is loaded instead of the default sprite.
            if (unitGoods.useItemIds[0] != 0) {
                AssetIconLoader assetIconLoaderScript = TicketIcon.gameObject.GetComponent<AssetIconLoader>();
                assetIconLoaderScript.DownLoadRawImage(TicketIcon, (int)ASSET_TYPE.ITEM, 5, false);
            } else {
                TicketIcon.texture = DefaultTicket.texture;
            }
        }
        if (UseTicketNumText != null) {
            UseTicketNumText.text = unitGoods.useItemNum.ToString();
        }
        // A price type of 0 hides the gem button, so such goods can only be bought with tickets.
        buyButton.gameObject.SetActive(unitGoods.usePriceType != 0);
        buyButton.Interactible = (goods.remaining == 0)? false : true;
        if (TicketPurchaseButton != null) {
            //チケットで買わないことがあるのでここでもremainingチェックする
            TicketPurchaseButton.Interactible = (goods.remaining == 0)? false : true;
        }
        for (var i = 0; i < JemPurchaseObjects.Count; i++) {
            JemPurchaseObjects[i].SetActive(unitGoods.usePriceType != 0);
        }
        for (var i = 0; i < TicketPurchaseObjects.Count; i++) {
            TicketPurchaseObjects[i].SetActive(unitGoods.useItemIds[0] != 0);
        }
        if (OrObject != null) {
            // The "or" marker appears only when the goods can be bought both with gems and with
            // tickets.
            OrObject.SetActive(unitGoods.usePriceType != 0 && unitGoods.useItemIds[0] != 0);
        }
        for (var i = 0; i < PayJemPurcaseObjects.Count; i++) {
            //有償ジェムを使う場合にはUI変更する
            PayJemPurcaseObjects[i].SetActive(unitGoods.usePriceType == 2);
        }
        for (var i = 0; i < FreeJemPurchaseObjects.Count; i++) {
            //無償ジェムのみで購入する時
            FreeJemPurchaseObjects[i].SetActive(unitGoods.usePriceType == 1);
        }
        // A remaining count of 0 means sold out: both buttons are disabled and the black panels
        // cover the row.
        for (var i = 0; i < BlackPanels.Count; i++) {
            BlackPanels[i].SetActive(goods.remaining == 0);
        }

        // -1 means unlimited and shows "∞"; positive counts are white and 0 is red.
        remaindNumText.text = goods.remaining == -1 ? "∞" : goods.remaining.ToString();
        remaindNumText.color = goods.remaining > 0 || goods.remaining == -1 ? Color.white : Color.red;
    }
}
