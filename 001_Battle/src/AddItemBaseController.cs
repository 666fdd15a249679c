/*
 * Builds one selectable row inside an item-selection popup and handles what happens when its use
 * button is pressed. One of three initialisers fills the row: InitAssistItem for a multiplier
 * item, InitExpItem for a quest-unlock ticket, or InitJemExp for unlocking with gems, and each
 * subscribes the button to open a confirmation. Ticket and gem confirmations go through
 * ReleaseSoloQuestPopup, which on confirm runs a server coroutine, then plays the closeAnim
 * animation and destroys Parent; the caller sets both before initialising. Update refreshes the
 * displayed count every frame, reading the item count when id is non-zero and the gem total when
 * id is zero with no item data.
 */
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using System;
using System.Collections.Generic;
using Solo;
using ITEM_CATEGORY = ItemCategory;
 
public class AddItemBaseController : MonoBehaviour 
{
    /// <summary>
    /// Set by the creating list before an Init call; zero marks the gem row, and Update uses it to
    /// choose between the item count and the gem total.
    /// </summary>
    public int id;
    public GetRawImageIcon getRawImageIcon;
    public Text Title;
    public Text ItemName;
    public Text ItemNumValue;
    public Button UseButton;
    /// <summary>
    /// Animator of the enclosing list popup; waiting for its "PopupFlag" to become false delays
    /// destruction of Parent until the close animation ends.
    /// </summary>
    public OnEventWaitAnimator closeAnim;
    /// <summary>
    /// Destroyed after a use is confirmed and cleared to null afterwards; the list popup sets it to
    /// its own GameObject.
    /// </summary>
    public GameObject Parent;
    public GameObject MultipleLineBase;
    public GameObject Disable;
    /// <summary>
    /// Shown by InitAssistItem when the lock flag matches one of its rules; nothing in this class
    /// hides it again.
    /// </summary>
    public GameObject Limit;

    /// <summary>
    /// Left null for the gem row, which Update relies on to show the gem total instead.
    /// </summary>
    ItemData AddItemData;
    int lockItemFlag = 0;

    /// <summary>
    /// Fills the row for an EXP or drop-rate multiplier item and wires its button to a confirmation
    /// from QuestAssistItemController. lockFlag is compared against fixed values below to decide
    /// whether Limit appears.
    /// </summary>
    public void InitAssistItem(ItemData itemData, int lockFlag)
    {
        AddItemData = itemData;
        lockItemFlag = lockFlag;

        // Multiplier shown to the user, by integer division: value1 200 gives 2, and value1 250
        // also gives 2.
        int value  = itemData.value1 / 100;

        UserItemData userData = GameDataManager.Instance.userItemData.GetUserItemData((ItemCategory)itemData.category_id, itemData.id);
        // A missing user entry means none owned, displayed as "0".
        string num = userData == null ? "0" : userData.num.ToString();

        Title.text = value + "倍アイテム";
        ItemName.text = itemData.name;
        ItemNumValue.text = num;
 
        this.getRawImageIcon.LoadImageIcon("/Image/icon/Item/ci" + (this.id.Complete(4)) + "_tex", LoadingController.LOAD_UI_SIZE.L32x32);

        // Flag 5 shows Limit for any item. Flags 3 and 1 show it for EXP and drop-rate items
        // respectively unless value1 is 200, while flags 4 and 2 show it for those categories
        // whatever value1 is. Example: an EXP item with value1 300 under flag 3 gets Limit, but
        // the same item with value1 200 does not.
        if(lockItemFlag == 5) 
        { 
            this.Limit.SetActive(true); 
        }
        else if(itemData.value1 != 200 && ((itemData.category_id == (int)ITEM_CATEGORY.EXP_UP_ITEM       && lockItemFlag == 3) 
                                        || (itemData.category_id == (int)ITEM_CATEGORY.DROP_RATE_UP_ITEM && lockItemFlag == 1)))
        {
            this.Limit.SetActive(true);

        }
        else
        if((itemData.category_id == (int)ITEM_CATEGORY.EXP_UP_ITEM       && lockItemFlag == 4) 
        || (itemData.category_id == (int)ITEM_CATEGORY.DROP_RATE_UP_ITEM && lockItemFlag == 2))
        {
            this.Limit.SetActive(true); 
        }

        // First().Repeat() takes one click that passes the filter and then resubscribes, so every
        // qualifying click is handled. Clicks are ignored while two or more touches are down or
        // Escape is held.
        this.UseButton
            .onClick
            .AsObservable()
            .Where(_ => ( Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape) ))
            .First()
            .Repeat()
            .Subscribe(_ => 
            {
                // Categories other than the three below leave the message empty.
                string content = string.Empty;

                if(itemData.category_id == (int)ITEM_CATEGORY.AUTO_BATTLE)
                { 
                    content = itemData.name + "1個を消費することで\n次のバトル中に\nオートバトルを使用可能にします";
                }
                else
                if(itemData.category_id == (int)ITEM_CATEGORY.EXP_UP_ITEM)
                { 
                    content = itemData.name + "を1つ使って、\nEXPとソウルクリスタルを" + value + "倍にしますか？";
                }
                else 
                if(itemData.category_id == (int)ITEM_CATEGORY.DROP_RATE_UP_ITEM)
                {
                    content = itemData.name + "を1つ使って、\nドロップアイテムを" + value + "倍にしますか？";
                }

                // The callback given here waits for the list popup's close animation, re-enables
                // the back button and destroys Parent.
                QuestAssistItemController.Instance.InstanceAssistPopup("補助アイテム使用確認", content, itemData,

                () => 
                {
                    this.closeAnim.WaitBooleanEndEvent("PopupFlag", false, ()=> 
                    { 
                        BackButtonManager.Instance.SetEneble(true);
                        Destroy(this.Parent);
                        this.Parent = null;
                    }); 
                });
            }); 
    }

    /// <summary>
    /// Fills the row for an unlock ticket. value1 0 means a count-based ticket with value2 uses,
    /// and value1 1 a time-based one with value2 seconds. Any other value1 leaves Title and the
    /// confirmation text unset.
    /// </summary>
    public void InitExpItem(ItemData itemData)
    {
        AddItemData = itemData;
        UserItemData userData = GameDataManager.Instance.userItemData.GetUserItemData((ItemCategory)itemData.category_id, itemData.id);
        string num = userData == null ? "0" : userData.num.ToString();

        if(itemData.value1 == 0)
        {
            Title.text = "経験値クエストを\n" + itemData.value2.ToString() + "回だけ解放します。";
        }
        else
        if(itemData.value1 == 1)
        {
            // Seconds to whole minutes: value2 1800 shows 30, and value2 90 shows 1.
            Title.text = "経験値クエストを\n" + (itemData.value2/60).ToString() + "分だけ解放します。";
        }

        ItemName.text = itemData.name;
        ItemNumValue.text = num;
        this.MultipleLineBase.SetActive(true);
        // Disable is shown when none are owned; the button subscription below is still made.
        this.Disable.SetActive(num == "0" ? true : false);
 
        this.getRawImageIcon.LoadImageIcon("/Image/icon/Item/ci" + (this.id.Complete(4)) + "_tex", LoadingController.LOAD_UI_SIZE.L32x32);

        this.UseButton
            .onClick
            .AsObservable()
            .Where(_ => ( Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape) ))
            .First()
            .Repeat()
            .Subscribe(_ => 
            {
                string content = string.Empty;

                if(itemData.value1 == 0)
                { 
                    content = "経験値ダンジョン解放チケット回数制を使用して\n" + itemData.value2.ToString() + "回分を解放しますか？\n<color=red>（このチケットはクエストクリア時に消費されます）</color>";
                }
                else
                if(itemData.value1 == 1)
                {
                    content = "経験値ダンジョン解放チケット時間制を使用して\n" + (itemData.value2 / 60).ToString() + "分解放しますか？\n<color=red>（このチケットは使用と同時に消費されます）</color>";
                }
                
                // Passes the ticket itself so the popup shows its icon and the server call sends
                // its id.
                this.ReleaseSoloQuestPopup(content, itemData, 

                () => 
                {
                    this.closeAnim.WaitBooleanEndEvent("PopupFlag", false, ()=> 
                    { 
                        BackButtonManager.Instance.SetEneble(true); 
                        Destroy(this.Parent);
                        this.Parent = null;
                    }); 
                });
            }); 
    }

    /// <summary>
    /// Fills the gem row, summing free and paid gems as one balance. AddItemData stays null and id
    /// is 0, which is how Update knows to show the gem total.
    /// </summary>
    public void InitJemExp()
    {
        long jem = GameDataManager.Instance.userData.PurchaseFree + GameDataManager.Instance.userData.PurchasePaid;

        Title.text = "経験値クエストを\n" + (GameDataManager.Instance.experiencePurchaseTime / 60).ToString() + "分だけ解放します。";

        ItemName.text = "ジェム" + GameDataManager.Instance.experiencePurchaseValue.ToString() + "個";
        ItemNumValue.text = jem.ToString();
        this.MultipleLineBase.SetActive(true);
 
        // Icon arguments 1 and 0 match those ReleaseSoloQuestPopup uses when it has no item data.
        GMSingleton<GameManager>.Instance.IconLoader.DownLoadRawImage(this.getRawImageIcon.GetComponent<RawImage>(), 1, 0); 

        this.UseButton
            .onClick
            .AsObservable()
            .Where(_ => ( Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape) ))
            .First()
            .Repeat()
            .Subscribe(_ => 
            {
                string content = "ジェムを" + GameDataManager.Instance.experiencePurchaseValue.ToString() + "個使用して\n" + 
                (GameDataManager.Instance.experiencePurchaseTime / 60).ToString() + "分解放しますか？\n<color=red>（ジェムは使用と同時に消費されます）</color>";

                // Null data selects the gem path; MakeNotMoneyPopup runs only if the balance is
                // short when the user confirms.
                this.ReleaseSoloQuestPopup(content, null, () => { this.MakeNotMoneyPopup(); });
            }); 
    }

    /// <summary>
    /// Instantiates the "Popup02Medium" prefab under the UI canvas as a confirmation for a ticket
    /// (data set) or for gems (data null). Positive starts the matching server coroutine, or, for
    /// gems below experiencePurchaseValue, closes the popup and calls EndAction. Negative and the
    /// back button only close it.
    /// </summary>
    public void ReleaseSoloQuestPopup(string detail, ItemData data, Action EndAction = null)
    {
        GameObject trans = (GameObject)Instantiate(Resources.Load("Popup02Medium"));
        trans.transform.SetParent(GameUIManager.Instance.Canvas.transform);
        GameUIManager.Instance.InitRectTransform(trans, Vector3.one);
        PopupObjects PopObj = trans.GetComponent<PopupObjects>();

        // Icon type 2 with the item id for a ticket, or type 1 with id 0 for gems.
        GMSingleton<GameManager>.Instance.IconLoader.DownLoadRawImage(PopObj.rawImage, (data == null ? 1 : 2), (data == null ? 0 : data.id));

        PopObj.positiveBtn
            .OnClickAsObservable()
            .Where(_ => ( Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape) ))
            .First()
            .Subscribe(_ => 
            {
                // Example: 30 free plus 40 paid gems against a price of 100 gives 70 < 100, so the
                // popup closes without a server call and EndAction runs.
                if(data == null && GameDataManager.Instance.userData.PurchasePaid + GameDataManager.Instance.userData.PurchaseFree < GameDataManager.Instance.experiencePurchaseValue)
                {
                    // The back button stays disabled until the close animation finishes, so it
                    // cannot fire during the transition.
                    BackButtonManager.Instance.SetEneble(false); 

                    PopObj.closeAnim.WaitBooleanEndEvent("PopupFlag", false, ()=> 
                    {
                        // Removes the back-button event registered at the end of this method, then
                        // re-enables the button.
                        BackButtonManager.Instance.DeleteLastEvent();
                        BackButtonManager.Instance.SetEneble(true);
                        Destroy(trans);
                        trans = null;
                        EndAction();
                    });
                }
                else
                {
                    if(data == null)
                    {
                        // After the request both the list popup and this confirmation animate
                        // closed. Only the confirmation's callback destroys the objects and calls
                        // SetSoloExpProductAction on the world controller.
                        StartCoroutine(ConnectSoloExpJem(() =>
                        {
                            BackButtonManager.Instance.SetEneble(false); 
                            // Empty callback: Parent is destroyed in the confirmation's callback
                            // below.
                            this.closeAnim.WaitBooleanEndEvent("PopupFlag", false, () => 
                            { 
                            });
                    
                            PopObj.closeAnim.WaitBooleanEndEvent("PopupFlag", false, () => 
                            {
                                BackButtonManager.Instance.DeleteLastEvent();
                                BackButtonManager.Instance.SetEneble(true);
                                Destroy(this.Parent);
                                this.Parent = null;
                                Destroy(trans);
                                trans = null;
                                SoloData.Instance.ctrlWorld.SetSoloExpProductAction();
                            });
                        }));
                    }
                    else if(data != null)
                    {
                        StartCoroutine(ConnectSoloExpTicket(data, () =>
                        {
                            BackButtonManager.Instance.SetEneble(false); 
                            this.closeAnim.WaitBooleanEndEvent("PopupFlag", false, () => 
                            { 
                            });
                
                            PopObj.closeAnim.WaitBooleanEndEvent("PopupFlag", false, () => 
                            {
                                BackButtonManager.Instance.DeleteLastEvent();
                                BackButtonManager.Instance.SetEneble(true);
                                Destroy(this.Parent);
                                this.Parent = null;
                                Destroy(trans);
                                trans = null;
                                SoloData.Instance.ctrlWorld.SetSoloExpProductAction();
                            });
                        }));
                    } 
                }
            });

        // Cancel closes only this confirmation and leaves the list popup open.
        PopObj.negativeBtn
            .OnClickAsObservable()
            .Where(_ => ( Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape) ))
            .First()
            .Subscribe(_ => 
            {
                BackButtonManager.Instance.SetEneble(false);
                PopObj.closeAnim.WaitBooleanEndEvent("PopupFlag", false, ()=> 
                {
                    BackButtonManager.Instance.DeleteLastEvent();
                    BackButtonManager.Instance.SetEneble(true);
                    Destroy(trans);
                    trans = null;
                });
            });
 
        PopObj.titleText.text = "確認";
        PopObj.detailText.text = detail;

        // Back-button entry for this confirmation; it pairs with the DeleteLastEvent calls in the
        // button handlers above.
        BackButtonManager.Instance.SetEvent (
            this, 
            () => { BackButtonManager.Instance.SetEneble(false);
                    PopObj.closeAnim.WaitBooleanEndEvent("PopupFlag", false, ()=> 
                    {
                            BackButtonManager.Instance.SetEneble(true);
                    Destroy(trans);
                    trans = null;
                    });},
            () => {} ); 
    }

    /// <summary>
    /// Sends the ticket's item_id to the event release endpoint while a loading window is shown and
    /// isConnect is set. On success it resets the world controller's active state, then enables
    /// release info for value1 0, or appearance info and the time limit for value1 1. The back
    /// button is re-enabled and endAction runs once the request completes, whatever Error holds.
    /// </summary>
    private System.Collections.IEnumerator ConnectSoloExpTicket(ItemData itemData, Action endAction)
    {
        BackButtonManager.Instance.SetEneble(false);

        Dictionary<string, string> QueryParams = new Dictionary<string, string>();
        QueryParams.Add("item_id", itemData.id.ToString());

        GameDataManager.Instance.isConnect = true;
        GameUIManager.Instance.ctrlLoading.MakeSmallLoadingWindow (LoadingController.LoadType.Connect);

        using(var nm = NetworkManager.Instance.Download(GameDataManager.Instance.GetServerProgramPath() + "api/item/event/release", QueryParams, true)){

            // Polls once per frame until the download completes; the using block disposes it
            // afterwards.
            while(!nm.IsDone){
                yield return 0;
            }

            if(nm.Error == null){
                GameDataManager.Instance.isConnect = false;
                GameUIManager.Instance.ctrlLoading.DestroyLoadingWindow();
                SoloData.Instance.ctrlWorld.AllResetActive();

                if(itemData.value1 == 0)
                {
                    SoloData.Instance.ctrlWorld.SetReleaseInfo(true);
                }
                else if(itemData.value1 == 1)
                {
                    SoloData.Instance.ctrlWorld.SetAppearanceInfo(true);
                    SoloData.Instance.ctrlWorld.SetTimeLimit(true);
                }
            }
        }

        BackButtonManager.Instance.SetEneble(true);
        endAction();
    }

    /// <summary>
    /// Same flow as ConnectSoloExpTicket, but with no query parameters and the purchase release
    /// endpoint. On success it always enables appearance info and the time limit.
    /// </summary>
    private System.Collections.IEnumerator ConnectSoloExpJem(Action endAction)
    {
        BackButtonManager.Instance.SetEneble(false);

        GameDataManager.Instance.isConnect = true;
        GameUIManager.Instance.ctrlLoading.MakeSmallLoadingWindow (LoadingController.LoadType.Connect);

        using(var nm = NetworkManager.Instance.Download(GameDataManager.Instance.GetServerProgramPath() + "api/item/purchase/release", null, true)){

            while(!nm.IsDone){
                yield return 0;
            }

            if(nm.Error == null){
                GameDataManager.Instance.isConnect = false;
                GameUIManager.Instance.ctrlLoading.DestroyLoadingWindow();
                SoloData.Instance.ctrlWorld.AllResetActive();

                SoloData.Instance.ctrlWorld.SetAppearanceInfo(true);
                SoloData.Instance.ctrlWorld.SetTimeLimit(true);
            }
        }

        BackButtonManager.Instance.SetEneble(true);
        endAction();
    }

    /// <summary>
    /// Refreshes the displayed count every frame so it reflects consumption or purchases made
    /// elsewhere.
    /// </summary>
    void Update()
    {
        if(id != 0)
        {
            // An item row that has not been initialised has no data yet, so its count is not
            // touched.
            if(AddItemData == null) return;

            UserItemData userData = GameDataManager.Instance.userItemData.GetUserItemData((ItemCategory)AddItemData.category_id, AddItemData.id);
            string num = userData == null ? "0" : userData.num.ToString();

            ItemNumValue.text = num;
        }
        else if(id == 0 && AddItemData == null)
        {
            ItemNumValue.text = (GameDataManager.Instance.userData.PurchaseFree + GameDataManager.Instance.userData.PurchasePaid).ToString();

        }
    }

    /// <summary>
    /// Shows a gem-shortage prompt on the same prefab. "はい" closes it and opens the shop, while
    /// "いいえ" or the back button only close it.
    /// </summary>
    public void MakeNotMoneyPopup()
    {
        GameObject trans = (GameObject)Instantiate(Resources.Load("Popup02Medium"));
        trans.transform.SetParent(GameUIManager.Instance.Canvas.transform);
        GameUIManager.Instance.InitRectTransform(trans, Vector3.one);
        PopupObjects PopObj = trans.GetComponent<PopupObjects>();
        Button okBtn = PopObj.positiveBtn;
        Button returnBtn = PopObj.negativeBtn;
        PopObj.positiveText.text = "はい";
        PopObj.negativeText.text = "いいえ";
 
        okBtn
            .OnClickAsObservable()
            .Where(_ => ( Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape) ))
            .First()
            .Subscribe(_ => 
            {
                BackButtonManager.Instance.SetEneble(false); 
                
                PopObj.closeAnim.WaitBooleanEndEvent("PopupFlag", false, ()=> 
                {
                        BackButtonManager.Instance.DeleteLastEvent();
                        BackButtonManager.Instance.SetEneble(true); 
                        Destroy(trans);
                        GameUIManager.Instance.ctrlShop.MakeShopUI(()=>{});
                });
            });

        returnBtn
            .OnClickAsObservable()
            .Where(_ => ( Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape) ))
            .First()
            .Subscribe(_ =>
            {
                BackButtonManager.Instance.SetEneble(false); 
                
                PopObj.closeAnim.WaitBooleanEndEvent("PopupFlag", false, ()=> 
                {
                        BackButtonManager.Instance.DeleteLastEvent();
                        BackButtonManager.Instance.SetEneble(true);
                        Destroy(trans);
                });
            });

        BackButtonManager.Instance.SetEvent (
            this, 
            () => { BackButtonManager.Instance.SetEneble(false);
                     PopObj.closeAnim.WaitBooleanEndEvent("PopupFlag", false, ()=> 
                    {
                            BackButtonManager.Instance.SetEneble(true);
                        Destroy(trans);
                    });},
            () => {} ); 
       
        PopObj.titleText.text = "ジェム不足";
        PopObj.detailText.text = "ジェムが足りません。\nジェムを購入しますか？";
    }
}
