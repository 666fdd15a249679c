/*
 * Lets the player pick how many times to exchange one goods entry, then passes the chosen count on
 * to a second confirmation popup. Init fills the labels from the ExchangeGoods data and the held
 * BreakLimitItem count, registers a back-button handler and wires all the buttons, so it must run
 * once before any click. The count is held as three digit fields, which six plus and minus buttons
 * edit with carry and borrow. Every edit goes through CheckNextNum or CheckMinusNum, which clamp
 * the count and switch buttons on or off, and then through ChangeNeedNumText, which redraws the
 * digits and the total cost. OK hands the data, the count and the end callback to
 * GachaExchangeNum02Popup.
 */
using System.Security.Cryptography;
using UniRx;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
public class GachaExchangeNum01Popup : MonoBehaviourCustom
{
    //交換アイテムのIocnのオブジェクト
    [SerializeField]
    private GameObject iconObj;

    //交換アイテムの名前テキスト
    [SerializeField]
    private Text itemName;

    //ひとつ分のcm
    [SerializeField]
    private Text priceText;

    //残り交換回数が書かれたテキスト
    [SerializeField]
    private Text remaindNumText;

    //残り交換回数の後ろの「%」オブジェクト
    [SerializeField]
    private  GameObject remaindSub1Text;

    //残り交換回数の後ろの回数オブジェクト
    [SerializeField]
    private GameObject remaindSub2Text;

    //cm保持数テキスト
    [SerializeField]
    private Text haveNumText;

    //必要cmテキスト
    [SerializeField]
    private Text needNumText;

    //交換数ボタンたち
    [SerializeField]
    private Button hundredPlusButton;
    [SerializeField]
    private Button tenPlusButton;
    [SerializeField]
    private Button onePlusButton;
    [SerializeField]
    private Button hundredMinusButton;
    [SerializeField]
    private Button tenMinusButton;
    [SerializeField]
    private Button oneMinusButton;

    //交換できる率
    [SerializeField]
    private Text PossibleValueText;

    //現在の百の位の数字を表したもの
    [SerializeField]
    private Text hundredNumText;
    //現在の十の位の数字を表したもの
    [SerializeField]
    private Text tenNumText;
    //現在の一の位の数字を表したもの
    [SerializeField]
    private Text oneNumText;

    //OKボタン
    [SerializeField]
    private Button okButton;


    //Cancelボタン
    [SerializeField]
    private Button cancelButton;

    //消える時のアニメーションコンポーネント
    [SerializeField]
    private Animator anim;

    //次のダイアログのプレハブ
    [SerializeField]
    private GameObject lastCheckPopupPre;

    //現在の交換数（１０００未満）
    private int hundredNum = 0;
    /// <summary>
    /// With hundredNum these hold the count as decimal digits, read as hundredNum*100 + tenNum*10 +
    /// oneNum. Each handler rebuilds the count this way, and ChangeNeedNumText lifts a total of
    /// zero back to one.
    /// </summary>
    private int tenNum = 0;
    private int oneNum = 1;
    //交換数の最大数
    private int maxNum = 1;

    /// <summary>
    /// Goods entry given to Init. Its price, limit and remaining values drive the caps, and it is
    /// passed on to the second popup.
    /// </summary>
    private ExchangeGoods data;

    /// <summary>
    /// Not invoked here. It is only forwarded to GachaExchangeNum02Popup, which runs it from its
    /// result popup's button.
    /// </summary>
    private System.Action endAction;
   
    public void Init(ExchangeGoods _data,System.Action _endAction)
    {
        data = _data;
        endAction = _endAction;

        // Largest count the held items can pay for, found by integer division: 250 held at price
        // 30 gives 8. A price of 0 would divide by zero, so the cap falls back to 1 in that case.
        maxNum = data.price != 0 ? Singleton<UserDataController>.Instance.BreakLimitItem / data.price : 1;
        var icon = iconObj.GetComponent<AssetIconLoader>();
        icon.DownLoadRawImage(iconObj.GetComponent<RawImage>(), data.item1Type, data.item1Id);
        itemName.text = AssetString.GetAssetName((ASSET_TYPE)data.item1Type, data.item1Id);
        priceText.text = data.price.ToString();


        // A limit of 0 means unlimited exchanges. The labels then show the infinity sign and the
        // no-limit text, and the two suffix objects are hidden. Otherwise both labels show the
        // remaining count.
        if(data.limit != 0)
        {
            PossibleValueText.text = data.remaining.ToString();
            remaindNumText.text = data.remaining.ToString();
        }
        else
        {
            PossibleValueText.text = "∞";
            remaindNumText.text = "制限なし";
            remaindSub1Text.SetActive(false);
            remaindSub2Text.SetActive(false);
        }

        haveNumText.text = Singleton<UserDataController>.Instance.BreakLimitItem.ToString();
        ChangeNeedNumText();

        oneNumText.text = "1";

        // The back button closes the popup with its exit animation and then destroys it, as Cancel
        // does.
        Singleton<BackButtonManager>.Instance.SetEvent(this,
            () => Singleton<GameUIManager>.Instance.ctrlPopup.DeletePopupAfterAnim(anim ,
                    () => Destroy(gameObject)));

        // The order matters here. CheckNextNum inside CtrlNumPlusButton enables the minus buttons,
        // and CtrlNumMinusButton then disables them, so the popup opens at count 1 with minus
        // locked. Swapping the two calls would leave minus enabled.
        CtrlButton();
        CtrlNumPlusButton();
        CtrlNumMinusButton();
    }

    //必要なcmを変更する
    private void ChangeNeedNumText()
    {
        // A count of 0 is raised to 1. The cost is the price times the count: price 30 with digits
        // 0, 1, 2 gives 12 and shows 360.
        var tem = hundredNum * 100 + tenNum * 10 + oneNum;
        if(tem == 0)
        {
            oneNum = 1;
            tem = 1;
        }
        var n = data.price * tem;
        needNumText.text = n.ToString();
        oneNumText.text = oneNum.ToString();
        tenNumText.text = tenNum.ToString();
        hundredNumText.text = hundredNum.ToString();

    }


    //プラスではExchangeNumがLimitを超えないか確認する
    //しそうなら最大値をLimitにする
    //マイナスは全部のボタンをまず押せるようにする
    private void CheckNextNum()
    {
        var tem = hundredNum * 100 + tenNum * 10 + oneNum;
        // The cap is maxNum when exchanges are unlimited or when the held items run out before the
        // remaining quota. Otherwise the cap is data.remaining. For example, maxNum 8 with
        // remaining 5 gives a cap of 5.
        if (maxNum < data.remaining || data.limit == 0)
        {
            // Reaching or passing the cap clamps the count to it and locks all three plus buttons.
            // Only CheckMinusNum re-enables them, after a decrease.
            if (tem >= maxNum)
            {
                tem = maxNum;
                // Splits the capped count back into digits: 257 gives 257/100 = 2, (257-200)/10 =
                // 5 and 257 % 10 = 7.
                hundredNum = tem / 100;
                tenNum = (tem - (hundredNum * 100)) / 10;
                oneNum = tem % 10;
                hundredPlusButton.interactable = false;
                tenPlusButton.interactable = false;
                onePlusButton.interactable = false;
            }
                
        }
        else
        {
            if (tem >= data.remaining)
            {
                tem = data.remaining;
                hundredNum = tem / 100;
                tenNum = (tem - (hundredNum * 100)) / 10;
                oneNum = tem % 10;
                hundredPlusButton.interactable = false;
                tenPlusButton.interactable = false;
                onePlusButton.interactable = false;
            }
        }
        // An increase always leaves room to go down, so the minus buttons are re-enabled on every
        // call.
        hundredMinusButton.interactable = true;
        tenMinusButton.interactable = true;
        oneMinusButton.interactable = true;
    }
    
    private void CheckMinusNum()
    {
        var tem = hundredNum * 100 + tenNum * 10 + oneNum;
        // At a count of 1, or 0 before ChangeNeedNumText lifts it, nothing can be subtracted, so
        // minus is locked. Plus is reopened because a decrease leaves room below the cap.
        if (tem <= 1)
        {
            hundredMinusButton.interactable = false;
            tenMinusButton.interactable = false;
            oneMinusButton.interactable = false;
        }
        hundredPlusButton.interactable = true;
        tenPlusButton.interactable = true;
        onePlusButton.interactable = true;
    }


    //値上げボタンのActionを作る
    private void CtrlNumPlusButton()
    {
        CheckNextNum();
        //百の位は９を上限とし、超えたら９９９にする
        hundredPlusButton.OnClickAsObservable().Where(_ => Singleton<GameUIManager>.Instance.IsButtonPushOk())
            .Subscribe(_ => 
            {
                hundredNum += 1;
                if(hundredNum > 9)
                {
                    hundredNum = 9;
                    tenNum = 9;
                    oneNum = 9;
                }
                // The clamp runs before the redraw, so the digits and cost shown are already
                // capped.
                CheckNextNum();
                ChangeNeedNumText();
            }).AddTo(this);


        tenPlusButton.OnClickAsObservable().Where(_ => Singleton<GameUIManager>.Instance.IsButtonPushOk())
            .Subscribe(_ =>
            {
                tenNum += 1;
                // Ten carries into the hundreds: 95 plus ten sets tenNum to 0 and adds a hundred,
                // giving 105.
                if(tenNum > 9)
                {
                    hundredNum += 1;
                    tenNum = 0;
                }
                CheckNextNum();
                ChangeNeedNumText();
            }).AddTo(this);


        onePlusButton.OnClickAsObservable().Where(_ => Singleton<GameUIManager>.Instance.IsButtonPushOk())
            .Subscribe(_ =>
            {
                oneNum += 1;
                // One carries into the tens and then the hundreds: 199 plus one becomes 200.
                if(oneNum > 9)
                {
                    tenNum += 1;
                    if(tenNum > 9)
                    {
                        hundredNum += 1;
                        tenNum = 0;
                    }
                    oneNum = 0;
                }
                CheckNextNum();
                ChangeNeedNumText();
            }).AddTo(this);
    }
    

    //値下げボタンのActionを作る
    private void CtrlNumMinusButton()
    {
        hundredMinusButton.OnClickAsObservable().Where(_ => Singleton<GameUIManager>.Instance.IsButtonPushOk())
            .Subscribe(_ =>
            {
                hundredNum -= 1;
                // Going below zero hundreds resets the count to its floor of 1 instead of wrapping
                // around.
                if(hundredNum < 0)
                {
                    hundredNum = 0;
                    tenNum = 0;
                    oneNum = 1;
                }
                CheckMinusNum();
                ChangeNeedNumText();
            }).AddTo(this);

        tenMinusButton.OnClickAsObservable().Where(_ => Singleton<GameUIManager>.Instance.IsButtonPushOk())
            .Subscribe(_ =>
            {
                tenNum -= 1;
                // Borrows from the hundreds when it can: 105 minus ten gives 95. With no hundreds,
                // the count drops to the floor of 1.
                if(tenNum < 0)
                {
                    if(hundredNum > 0)
                    {
                        hundredNum -= 1;
                        tenNum = 9;
                    }
                    else
                    {
                        tenNum = 0;
                        oneNum = 1;
                    }
                }
                CheckMinusNum();
                ChangeNeedNumText();
            }).AddTo(this);

        oneMinusButton.OnClickAsObservable().Where(_ => Singleton<GameUIManager>.Instance.IsButtonPushOk())
            .Subscribe(_ =>
            { 
                oneNum -= 1;
                // Borrow chain: 20 minus one gives 19, and 100 minus one gives 99. When tens and
                // hundreds are both zero, the count stays at 1.
                if(oneNum < 0)
                {
                    if(tenNum > 0 || hundredNum > 0)
                    {
                        tenNum -= 1;
                        if(tenNum < 0)
                        {
                            if(hundredNum > 0)
                            {
                                hundredNum -= 1;
                                tenNum = 9;
                                oneNum = 9;
                            }
                            else
                            {
                                tenNum = 0;
                                oneNum = 1;
                            }  
                        }
                        else
                        {
                            oneNum = 9;
                        }

                    }
                    else
                    {
                        oneNum = 1;
                    }
                    
                }
                CheckMinusNum();
                ChangeNeedNumText();
            }).AddTo(this);


        //最初はマイナスできないようにする
        hundredMinusButton.interactable = false;
        tenMinusButton.interactable = false;
        oneMinusButton.interactable = false;
    }


    //Cancel OKボタンのコントロール
    private void CtrlButton()
    {
        // Each button ignores clicks unless GameUIManager's IsButtonPushOk allows them.
        // AddTo(this) disposes the subscription when this component's GameObject is destroyed.
        cancelButton.OnClickAsObservable().Where(_ => Singleton<GameUIManager>.Instance.IsButtonPushOk())
            .Subscribe(_ =>
            {
                // Cancel closes the popup without opening the confirmation popup and without
                // running endAction.
                Singleton<GameUIManager>.Instance.ctrlPopup.DeletePopupAfterAnim(anim,
                                () => Destroy(gameObject));
                //最後に追加したBackButtonの動作を消す
                Singleton<BackButtonManager>.Instance.DeleteLastEvent();
            }).AddTo(this);

        okButton.OnClickAsObservable().Where(_ => Singleton<GameUIManager>.Instance.IsButtonPushOk())
            .Subscribe(_ =>
            {
                //1つ前のバックボタンの動作を消す
                Singleton<BackButtonManager>.Instance.DeleteLastEvent();
                // The back handler is dropped before this call, because the second popup's Init
                // registers its own handler through SetEvent.
                MakeLastCheckPopup();
                Singleton<GameUIManager>.Instance.ctrlPopup.DeletePopupAfterAnim(anim,
                    () => Destroy(gameObject));
            }).AddTo(this);
    }


    //２回目の確認ダイアログを作成する
    private void MakeLastCheckPopup()
    {
        // The prefab is parented under the shared canvas, and its RectTransform is reset with
        // scale one before Init.
        GameObject obj =Instantiate(lastCheckPopupPre);
        obj.transform.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
        Singleton<GameUIManager>.Instance.InitRectTransform(obj, Vector3.one);
        // The confirmed count is rebuilt from the digits, which the handlers have already kept
        // within the cap.
        int tem = hundredNum * 100 + tenNum * 10 + oneNum;
        var popup = obj.GetComponent<GachaExchangeNum02Popup>();
        popup.Init(data, tem, endAction);
    }
}
