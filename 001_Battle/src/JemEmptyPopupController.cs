/*
 * Wires a purchase-prompt popup. It shows the sum of PurchasePaid and PurchaseFree, sends the buy
 * button to positiveAction, and sends the cancel button and the Android back button to
 * negativeAction. Each path first plays the popup's closing animation, then destroys the popup.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using UniRx;

public class JemEmptyPopupController : MonoBehaviourCustom
{
    [SerializeField]
    private Text jemNumText;
    [SerializeField]
    private Button buyButton;
    [SerializeField]
    private Button cancelButton;
    [SerializeField]
    private Animator anim;

    public void Init(Action positiveAction , Action negativeAction)
    {
        jemNumText.text = (Singleton<UserDataController>.Instance.PurchasePaid + Singleton<UserDataController>.Instance.PurchaseFree).ToString();
        // First() makes each button answer a single click; AddTo(this) disposes the subscription
        // when this component is destroyed.
        buyButton.OnClickAsObservable().First().Subscribe(_ =>
            {
                Singleton<GameUIManager>.Instance.ctrlPopup.DeletePopupAfterAnim(anim, () =>
                    {
                        positiveAction();
                        Destroy(this.gameObject);
                    });
            }).AddTo(this);

        cancelButton.OnClickAsObservable().First().Subscribe(_ =>
        {
            Singleton<GameUIManager>.Instance.ctrlPopup.DeletePopupAfterAnim(anim, () =>
            {
                negativeAction();
                Destroy(this.gameObject);
            });
        }).AddTo(this);

        // android back
        Singleton<BackButtonManager>.Instance.SetEvent(this, () =>
        {
            Singleton<GameUIManager>.Instance.ctrlPopup.DeletePopupAfterAnim(anim, () =>
            {
                negativeAction();
                Destroy(this.gameObject);
            });
        }, null);

    }
}
