/*
 * Runs the skin exchange ticket popup in two states. Subscribe stores the goods, spawns one row
 * per ticket item in the item master, binds each row to a model holding its owned count and
 * usability, then shows the selection state. Choosing a usable row switches to the check state.
 * There OK calls exchangeAction with the goods and the chosen ticket id, then closes; Cancel or
 * the back button only close. Closing disables the back button during the close animation, then
 * destroys the popup.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UniRx;


/// <summary>
///	ユニットスキン交換のチケット一覧を管理するクラス
/// </summary>
public class UnitShopTicketController : MonoBehaviour
{
    /// <summary>
    /// Selects which object list is active and which title text is shown.
    /// </summary>
    public enum State
    {
        TicketSelect,
        Check,
    }

    #region internal class

    public class Model
    {
        public UnitShopGoods goods;
        /// <summary>
        /// Receives the goods and the chosen ticket's item id.
        /// </summary>
        public UnityEngine.Events.UnityAction<UnitShopGoods,int> exchangeAction;
    }
    #endregion
    #region field

    [SerializeField]
    private GameObject TicketBase;

    [SerializeField]
    private GameObject Grid;

    [SerializeField]
    private Button CloseButton;

    [SerializeField]
    private Animator closeAnimator;

    [SerializeField]
    private List<GameObject> checkActiveObjects;

    [SerializeField]
    private List<GameObject> ticketListActiveObjects;

    [SerializeField]
    private Text titleText;

    [SerializeField]
    private Text ticketNameText;

    [SerializeField]
    private Text skinNameText;

    [SerializeField]
    private Text ticketNumText;

    [SerializeField]
    private Button OkButton;

    [SerializeField]
    private Button CancelButton;

    [SerializeField]
    private RawImage ticketIcon;

    protected Model model;

    /// <summary>
    /// Rows are kept in ticket-query order; setViewModel pairs instanceList[i] with ticketArray[i].
    /// </summary>
    private IList<UnitShopTicketBase> instanceList = new List<UnitShopTicketBase>();

    private State currentState;
    #endregion

    private void Start()
    {
        // The back button closes the popup from either state; checkUseTicket registers the same
        // Close again.
        Singleton<BackButtonManager>.Instance.SetEvent(this, Close);

        CloseButton.OnClickAsObservable().Subscribe(_ =>
        {
            this.Close();
        });
    }

    /// <summary>
    /// The model is stored first because getCheckTicketText, called from setViewModel, reads
    /// this.model.goods.
    /// </summary>
    public void Subscribe(Model model)
    {
        this.model = model;

        this.createListBase(model.goods);
        this.setViewModel(model.goods);

        setState(State.TicketSelect);
    }

    /// <summary>
    /// チケットスクリプトを生成する処理
    /// </summary>
    /// <param name="goods">交換するアイテムのモデル</param>
    private void createListBase(UnitShopGoods goods)
    {
        // createListBase and setViewModel run the same query over the same data, so the row count
        // and the index-to-ticket pairing rely on both queries yielding the same order.
        var ticketArray = Singleton<GameDataManager>.Instance.itemData.itemData.Where(kv => kv.Value.category_id == (int)ItemCategory.SkinExchangeTicket).ToArray();
        for (int i = 0; i < ticketArray.Length; i++)
        {
            var ticketObj = Instantiate(TicketBase);
            ticketObj.transform.SetParent(Grid.transform);
            Singleton<GameUIManager>.Instance.InitRectTransform(ticketObj);

            var ticket = ticketObj.GetComponent<UnitShopTicketBase>();
            instanceList.Add(ticket);
        }
    }

    /// <summary>
    ///	createListBaseで作りだしたクラスにviewModelをアタッチする
    /// </summary>
    private void setViewModel(UnitShopGoods goods)
    {
        var ticketArray = Singleton<GameDataManager>.Instance.itemData.itemData.Where(kv => kv.Value.category_id == (int)ItemCategory.SkinExchangeTicket).ToArray();
        for (int i = 0; i < ticketArray.Length; i++)
        {
            var model = new UnitShopTicketBase.Model();
            var userItem = Singleton<GameDataManager>.Instance.userItemData.GetUserItemData(ItemCategory.SkinExchangeTicket, ticketArray[i].Value.id);
            model.name.Value = AssetString.GetAssetName(ASSET_TYPE.STAMINA_ITEM, ticketArray[i].Value.id);
            // A missing user record counts as 0 owned.
            model.num.Value = userItem != null ? userItem.num : 0;
            model.itemId.Value = ticketArray[i].Value.id;
            model.buttonText.Value = getCheckTicketText(ticketArray[i].Value.id, goods.useItemNum);
            // A ticket is usable only when it is listed in useItemIds and enough are owned.
            // Example: with useItemNum 3 and 2 owned, selectAction is null, so the row is blacked
            // out and its label reads 枚数が足りません.
            model.selectAction = model.num.Value >= goods.useItemNum && goods.useItemIds.Contains(ticketArray[i].Value.id) ? this.checkUseTicket : (UnityEngine.Events.UnityAction<UnitShopTicketBase.Model>)null;
            instanceList[i].Subscribe(model);
        }
    }

    /// <summary>
    /// Handler for a usable row; m is that row's own model and supplies the ticket name and item
    /// id.
    /// </summary>
    private void checkUseTicket(UnitShopTicketBase.Model m)
    {
        setState(State.Check);
        setCheckText(m);
        loadIcon(m.itemId.Value, ticketIcon);

        // The OK and Cancel subscriptions are grouped here, and OK disposes them after it fires.
        // Each call subscribes anew.
        CompositeDisposable dispose = new CompositeDisposable();
        OkButton.OnClickAsObservable().Subscribe(_ =>
        {
            // exchangeAction runs before Close starts the close animation.
            model.exchangeAction(model.goods, m.itemId.Value);
            Close();
            dispose.Dispose();
        }).AddTo(dispose);

        CancelButton.OnClickAsObservable().Subscribe(_ =>
        {
            this.Close();
        }).AddTo(dispose);

        Singleton<BackButtonManager>.Instance.SetEvent(this, Close);
    }

    /// <summary>
    /// Closes another popup instance through its PopupObjects close animation. It returns without
    /// doing anything when that component is missing.
    /// </summary>
    private void closePopup(GameObject popupInstance)
    {
        PopupObjects poi = popupInstance.GetComponent<PopupObjects>();
        if (poi == null)
        {
            return;
        }

        Singleton<BackButtonManager>.Instance.SetEneble(false);
        poi.closeAnim.WaitBooleanEndEvent("PopupFlag", false, () =>
        {
            Singleton<BackButtonManager>.Instance.SetEneble(true);
            Destroy(popupInstance);
        });

    }

    /// <summary>
    /// The back button is disabled for the length of the close animation and enabled again just
    /// before the popup is destroyed.
    /// </summary>
    private void Close()
    {
        Singleton<BackButtonManager>.Instance.SetEneble(false);
        Singleton<GameUIManager>.Instance.ctrlPopup.DeletePopupAfterAnim(closeAnimator, () =>
        {
            Singleton<BackButtonManager>.Instance.SetEneble(true);
            Destroy(gameObject);
        });
    }

    /// <summary>
    /// Builds the row label from checks in this order: not in useItemIds, no master entry, none
    /// owned or zero owned, fewer than needNum. An empty string means usable; the row filters it
    /// out and keeps its default label. Example: needNum 1 with 1 owned returns empty.
    /// </summary>
    private string getCheckTicketText(int itemId,int needNum)
    {
        if (!model.goods.useItemIds.Contains(itemId))
        {//そのチケットは使用できない
            return "使用不可";
        }
        else if (!Singleton<GameDataManager>.Instance.itemData.itemData.ContainsKey(itemId))
        {//そもそもチケットのマスタがない
            return "所持していません";
        }

        var userItem = Singleton<GameDataManager>.Instance.userItemData.GetUserItemData(ItemCategory.SkinExchangeTicket, itemId);
        if(userItem == null)
        {
            return "所持していません";
        }
        else if(userItem.num == 0)
        {
            return "所持していません";
        }
        else if (userItem.num < needNum)
        {
            return "枚数が足りません";
        }

        return string.Empty;
    }

    private void setCheckText(UnitShopTicketBase.Model m)
    {
        skinNameText.text = model.goods.itemName;
        ticketNumText.text = model.goods.useItemNum.ToString();
        ticketNameText.text = m.name.Value;
    }

    private void setState(State state)
    {
        currentState = state;
        titleText.text = state == State.TicketSelect ? "チケット選択" : "チケット消費確認";

        setStateActive(state);
    }

    /// <summary>
    /// An object listed in both lists ends up following checkActiveObjects, because that loop runs
    /// last.
    /// </summary>
    private void setStateActive(State state)
    {
        for (int i = 0; i < ticketListActiveObjects.Count; i++)
        {
            ticketListActiveObjects[i].SetActive(state == State.TicketSelect);
        }

        for (int i = 0; i < checkActiveObjects.Count; i++)
        {
            checkActiveObjects[i].SetActive(state == State.Check);
        }
    }

    private void loadIcon(int itemId, RawImage icon)
    {
        // Uses the same path rule as the row's icon loader: id 7 gives ci0007_tex.
        string path = string.Format("/Image/icon/Item/ci{0:D4}_tex", itemId.ToString().PadLeft(4, '0'));
        var loadCtrl = icon.GetComponent<UIAssetLoadController>();
        if (loadCtrl == null) loadCtrl = icon.gameObject.AddComponent<UIAssetLoadController>();
        loadCtrl.LoadUIsize = LoadingController.LOAD_UI_SIZE.L48x48;
        loadCtrl.DestroyAssetLoadParentObj();
        loadCtrl.Load(path);

        // AssetIconControllerを貼り付けて画像に対するタップ判定を追加
        if (!icon.GetComponent<AssetIconController>())
        {
            icon.gameObject.AddComponent<AssetIconController>().Init(2, itemId);//2はアイテム
        }
        else
        {
            icon.GetComponent<AssetIconController>().Init(2, itemId);//2はアイテム
        }
    }
}
