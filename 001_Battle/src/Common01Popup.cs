/*
 * Sets up a generic one-button message popup. Init finds child objects by name to fill in the
 * title and message, wire the button and pick up the animator, and both that button and the back
 * button lead to Close.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using UniRx;

public class Common01Popup : MonoBehaviourCustom
{
    private Animator anim;

    public void Init(string title, string message) {
        // Every descendant is tested against every name, so all TitleText children get the title,
        // only a Text whose parent is Content gets the message, and the last Root found supplies
        // the animator.
        Transform[] trans = gameObject.GetComponentsInChildren<Transform>();

        for (int i = 0; i < trans.Length; i++) {
            if (trans[i].name == "TitleText") {
                trans[i].GetComponent<Text>().text = title;
            }
            if (trans[i].name == "Text" && trans[i].parent.name == "Content") {
                trans[i].GetComponent<Text>().text = message;
            }
            if (trans[i].name == "BtnRoot") {
                CtrlButton(trans[i].GetComponent<Button>());
            }
            if (trans[i].name == "Root") {
                anim = trans[i].GetComponent<Animator>();
            }
        }

        Singleton<BackButtonManager>.Instance.SetEvent(this, () => Close());
    }

    //ボタンの制御
    private void CtrlButton(Button button) {
        button.OnClickAsObservable()
            .First()
            .Subscribe(_ => {
                Close();
            }).AddTo(this);
    }

    /// <summary>
    /// Keeps the back button disabled until the popup's close animation completes, then re-enables
    /// it and destroys the popup.
    /// </summary>
    private void Close() {
        Singleton<BackButtonManager>.Instance.SetEneble(false);
        Singleton<GameUIManager>.Instance.ctrlPopup.DeletePopupAfterAnim(anim, () => {
            Singleton<BackButtonManager>.Instance.SetEneble(true);
            Destroy(this.gameObject);
        });
    }

    /// <summary>
    /// If anim is null the popup is destroyed at once. Otherwise PopupFlag is cleared and
    /// destruction waits 0.3 seconds.
    /// </summary>
    private IEnumerator CloseCoroutine() {
        if (anim != null) {
            anim.SetBool("PopupFlag", false);
            yield return new WaitForSeconds(0.3f);
        }
        Destroy(gameObject);
    }
}
