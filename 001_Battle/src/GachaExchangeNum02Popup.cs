/*
 * Shows the final confirmation for an exchange chosen in GachaExchangeNum01Popup: the item, the
 * amount received, and the held BreakLimitItem count before and after paying. Init fills the
 * labels and wires the buttons, so it must run before any click. OK starts the server exchange
 * coroutine with the goods id and count. Its message callback opens a one-button result popup that
 * runs the endAction forwarded from the first popup.
 */
using UnityEngine;
using UnityEngine.UI;
using UniRx;

public class GachaExchangeNum02Popup : MonoBehaviourCustom
{
    //交換するアイテムの名前　例：蜂蜜檸檬漬け
    [SerializeField]
    private Text itemNameText;

    //交換するアイテムの個数
    [SerializeField]
    private Text itemNumText;

    //交換前に持っている精霊試練の書
    [SerializeField]
    private Text beforeHaveNumText;

    //交換後に持つことができる精霊試練の書
    [SerializeField]
    private Text afterHaveNumText;

    //交換するアイテムのアイコン
    [SerializeField]
    private GameObject iconObj; 


    //確認画面なので、OKボタンとキャンセルボタンが必要
    [SerializeField]
    private Button okButton;
    [SerializeField]
    private Button cancelButton;

    //アニメーションするオブジェクトにアタッチされているコンポーネント
    [SerializeField]
    private Animator anim;

    //交換するアイテムの情報
    private ExchangeGoods data;

    //このポップアップが終わった時に動作させる処理
    private System.Action endAction;
   
    public void Init(ExchangeGoods _data,int itemNum, System.Action _endAction)
    {
        data = _data;
        endAction = _endAction;

        var icon = iconObj.GetComponent<AssetIconLoader>();
        icon.DownLoadRawImage(iconObj.GetComponent<RawImage>(), data.item1Type, data.item1Id);
        itemNameText.text = AssetString.GetAssetName((ASSET_TYPE)_data.item1Type, _data.item1Id);
        // The amount received is the count times the quantity per exchange: 12 exchanges of an
        // entry worth 2 show 24 with the counter suffix.
        itemNumText.text = (itemNum * data.item1Value).ToString() + "個";
        beforeHaveNumText.text = Singleton<UserDataController>.Instance.BreakLimitItem.ToString();
        // Balance after paying: 500 held, a price of 30 and 12 exchanges show 140.
        var tem = Singleton<UserDataController>.Instance.BreakLimitItem - (_data.price * itemNum);
        afterHaveNumText.text = tem.ToString();
        CtrlButton(itemNum);

        Singleton<BackButtonManager>.Instance.SetEvent(this,
            () => Singleton<GameUIManager>.Instance.ctrlPopup.DeletePopupAfterAnim(anim,
                    () => Destroy(gameObject)));
    }

    //OKCancelボタンのアクションを決める
    private void CtrlButton(int itemNum)
    {
        //Cancelは今の状態を破棄して戻る
        cancelButton.OnClickAsObservable().Where(_ => Singleton<GameUIManager>.Instance.IsButtonPushOk())
            .Subscribe(_ =>
            {
                // Cancel sends no request and does not run endAction.
                Singleton<GameUIManager>.Instance.ctrlPopup.DeletePopupAfterAnim(anim,
                                () => Destroy(gameObject));
                //最後に追加したBackButtonの動作を消す
                Singleton<BackButtonManager>.Instance.DeleteLastEvent();
            }).AddTo(this);

        //OKはサーバーに交換リクエスト処理を送る
        okButton.OnClickAsObservable().Where(_ => Singleton<GameUIManager>.Instance.IsButtonPushOk())
            .Subscribe(_ =>
            {
                // The goods id and the chosen count go to ExchangeFairyTear. The message callback
                // opens the result popup, and the second callback closes this popup with its
                // animation.
                StartCoroutine(SingletonMonoBehaviour<GachaConnectController>.Instance.ExchangeFairyTear(
                    data.id,
                    itemNum,
                    (message) => MakeResultPopup(message),
                    () => Singleton<GameUIManager>.Instance.ctrlPopup.DeletePopupAfterAnim(anim,
                        () => Destroy(gameObject))));
            }).AddTo(this);
    }


    //交換が終わった報告のダイアログを作成
    private void MakeResultPopup(string message)
    {
        // The result popup's single button runs endAction, the callback first passed to
        // GachaExchangeNum01Popup's Init.
        Singleton<GameUIManager>.Instance.ctrlPopup.MakeOneButtonPopup(
            "交換完了",
            message,
            () => endAction(),
            true);
    }



}
