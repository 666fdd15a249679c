/*
 * Shows the notice popup with an embedded web view. The coroutine exits if a popup already exists.
 * Otherwise it instantiates one on the canvas, strips its UserPolicyManager component and starts
 * InitPopup to find the close button, animator and web view area. It then creates the web view
 * object and waits for GetInfoHTML to load content sized to that area. ClosePopup, reached by the
 * close button or the back button, refreshes and destroys the web view, then removes the popup
 * after its close animation.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using UnityEngine.SceneManagement;
using System.Linq;
using UnityEngine.UI;
using UniRx;

//お知らせポップアップ表示用データ
public class InfoPopupController : MonoBehaviourCustom {

    GameObject InfoPopupObj;       //ポップアップ
    RectTransform WebViewAreaRect;           //WebView表示エリア
    GameObject webObj;   //WebViewコンポーネント取得用ゲームオブジェクト
    WebViewManager com;

    Button okButton;                //Ok
    OnEventWaitAnimator waitAnim;

    public IEnumerator MakeInfoPopupCoroutine()
    {
        //ポップアップが既にあるなら終了
        if (InfoPopupObj != null)
        {
            yield break;
        }

        InfoPopupObj = Instantiate(SingletonMonoBehaviour<MypageObject>.Instance.InfoPopup) as GameObject;
        InfoPopupObj.transform.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
        Singleton<GameUIManager>.Instance.InitRectTransform(InfoPopupObj, Vector3.one);
        InfoPopupObj.transform.localPosition = Vector3.zero;

        UserPolicyManager ctrlUser = InfoPopupObj.GetComponent<UserPolicyManager>();//ユーザーポリシーを削除
        if (ctrlUser != null)
        {
            Destroy(ctrlUser);
            ctrlUser = null;
        }

        // StartCoroutine runs InitPopup up to its first yield immediately, so WebViewAreaRect is
        // assigned before the size calculations below read it.
        StartCoroutine(InitPopup(InfoPopupObj));


        webObj = Instantiate(SingletonMonoBehaviour<MypageObject>.Instance.WebObject) as GameObject;
        webObj.transform.position = Vector3.zero;
        com = webObj.GetComponent<WebViewManager>();

        bool isEnd = false;
        MypageConnectController ctrlConnect = SingletonMonoBehaviour<MypageObject>.Instance.gameObject.GetComponent<MypageConnectController>();
        StartCoroutine(ctrlConnect.GetInfoHTML(com,
                                                Singleton<GameUIManager>.Instance.GetHeightSize(true,WebViewAreaRect.sizeDelta.y,WebViewAreaRect.localPosition.y),
                                                Singleton<GameUIManager>.Instance.GetHeightSize(false, WebViewAreaRect.sizeDelta.y, WebViewAreaRect.localPosition.y),
                                                Singleton<GameUIManager>.Instance.GetWidthSize(true, WebViewAreaRect.sizeDelta.x, WebViewAreaRect.localPosition.x),
                                                Singleton<GameUIManager>.Instance.GetWidthSize(false, WebViewAreaRect.sizeDelta.x, WebViewAreaRect.localPosition.x), () => { isEnd = true; }));
        while (!isEnd)
        {
            yield return 0;
        }
        ctrlConnect = null;
    }

    IEnumerator InitPopup(GameObject obj)
    {
        Transform[] children = obj.GetComponentsInChildren<Transform>(true);
        foreach (Transform child in children)
        {
            if (child.name == "CloseBtn")
            {
                okButton = child.GetComponent<Button>();
            }
            if (child.name == "Root")
            {
                waitAnim = child.GetComponent<OnEventWaitAnimator>();
            }
            if (child.name == "WebViewArea")
            {
                WebViewAreaRect = child.GetComponent<RectTransform>();
            }
        }

        // The close button and back button are wired only after this one-second delay, so the
        // popup cannot be closed during its first second.
        yield return new WaitForSeconds(1.0f);

        CtrlOKButton();
        Singleton<BackButtonManager>.Instance.SetEvent(this, ClosePopup);
    }

    void CtrlOKButton()
    {
        // First takes a single click, and AddTo ends the subscription when the popup object is
        // destroyed.
        okButton.OnClickAsObservable().First().Subscribe(_ => {
            ClosePopup();
        }).AddTo(InfoPopupObj);
    }

    void ClosePopup()
    {
        // com is nulled on the first close, so any later call, such as the back button after the
        // close button, returns here.
        if (InfoPopupObj == null || com == null || webObj == null)
        {
            return;
        }

        com.Reflesh();
        com = null;

        Destroy(webObj);
        webObj = null;

        if (waitAnim != null)
        {
            // InfoPopupObj stays set until the animation's end event destroys it, so
            // MakeInfoPopupCoroutine keeps returning early while the popup is closing.
            waitAnim.WaitBooleanEndEvent("PopupFlag", false, () => {
                Destroy(InfoPopupObj);
                InfoPopupObj = null;
            });
        }
        else {
            Destroy(InfoPopupObj);
            InfoPopupObj = null;
        }
    }
}
