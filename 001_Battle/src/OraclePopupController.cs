/*
 * Fills a popup's title, message, close button and animator by walking every child transform and
 * matching names, then closes it on the first click after Init ends. Close disables the back
 * button and hands the animator to the popup controller's delete-after-animation routine. In that
 * callback it runs the caller's end action, re-enables the back button and destroys the popup.
 * Init must run before Close, because anim and ButtonAction are only set there.
 */
using UnityEngine;
using System;
using UniRx;
using UnityEngine.UI;

public class OraclePopupController : MonoBehaviourCustom
{
    private Animator anim;
    private System.Action ButtonAction;
    /// <summary>
    /// Init中にアニメーションを開始させないように調整
    /// </summary>
    private bool isInitEnd = false;

    public void Init(string message, System.Action endAction)
    {
        isInitEnd = false;
        ButtonAction = endAction;

        Transform[] objs = gameObject.GetComponentsInChildren<Transform>();
        for (int i = 0; i < objs.Length; i++)
        {
            if (objs[i].name == "TitleText")
            {
                objs[i].GetComponent<Text>().text = "スカウト結果";
            }
            else if (objs[i].name == "Text" && objs[i].parent.name == "Panel")
            {
                objs[i].GetComponent<Text>().text = message;
            }
            else if (objs[i].name == "BtnRoot")
            {
                //閉じるボタン
                CtrlButton(objs[i].GetComponent<Button>());
            }
            else if (objs[i].name == "Root")
            {
                anim = objs[i].GetComponent<Animator>();
            }
        }

        isInitEnd = true;
    }

    private void CtrlButton(Button button)
    {
        button.OnClickAsObservable()
            .Where(_ => isInitEnd == true)
            .First()
            .Subscribe(_ =>
            {
                Close();
            })
            .AddTo(this);
    }

    public void Close()
    {
        Singleton<BackButtonManager>.Instance.SetEneble(false);
        Singleton<GameUIManager>.Instance.ctrlPopup.DeletePopupAfterAnim(anim, () =>
        {
            ButtonAction();
            Singleton<BackButtonManager>.Instance.SetEneble(true);
            Destroy(this.gameObject);
        });
    }
}
