/*
 * Shows a popup whose cancel button closes it. Init subscribes both buttons, each click passes
 * only when IsButtonPushOk allows it, and AddTo ends the subscriptions with this object.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UniRx;

public class SmileBoxPopup : MonoBehaviourCustom
{
    [SerializeField]
    Text maxNumText;
    [SerializeField]
    GameObject presentNameObj;
    [SerializeField]
    GameObject presentNameParent;
    [SerializeField]
    Text valueText;
    [SerializeField]
    Text descriptionText;
    [SerializeField]
    Button buyButton;
    [SerializeField]
    Button cancelButton;
    [SerializeField]
    Animator anim;

    public void Init()
    {
        CtrlButton();
    }

    void CtrlButton()
    {
        buyButton.OnClickAsObservable()
        .Where(_ => Singleton<GameUIManager>.Instance.IsButtonPushOk())
        .Subscribe(_ =>
        {
        }).AddTo(this);

        cancelButton.OnClickAsObservable()
        .Where(_ => Singleton<GameUIManager>.Instance.IsButtonPushOk())
        .Subscribe(_ =>
        {
            // The object is destroyed in the callback, after DeletePopupAfterAnim has run the
            // closing animation on anim.
            Singleton<GameUIManager>.Instance.ctrlPopup.DeletePopupAfterAnim(anim, () =>
            {
                Destroy(gameObject);
            });
        }).AddTo(this);
    }
}
