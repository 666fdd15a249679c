/*
 * Shows the gift popup. The coroutine replaces any existing popup with a fresh instance on the UI
 * canvas and hides four of its children. It then shows a small loading window while
 * MypageConnectController.GiftConnect runs, and fills the popup through GiftUIController.SetData
 * once that call reports back. MakeAcceptanceGift separately spawns the receive-gift popup under
 * the mypage scene UI.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

//授与品ポップアップ表示用データ
public class GiftPopupController : MonoBehaviourCustom {

    GameObject mainPopup;       //ポップアップ

    Text pageText;              //授与品補完テキスト

    public IEnumerator MakeGiftPopupCoroutine()
    {
        //ポップアップが空でないなら消滅
        if (mainPopup != null)
        {
            Destroy(mainPopup);
            mainPopup = null;
        }

        mainPopup = MakeInitGiftPopup();

        //通信(授与品の取得)
        Singleton<GameUIManager>.Instance.ctrlLoading.MakeSmallLoadingWindow(LoadingController.LoadType.Connect);
        bool isEnd = false;
        MypageConnectController ctrlConnect = SingletonMonoBehaviour<MypageObject>.Instance.gameObject.GetComponent<MypageConnectController>();
        StartCoroutine(ctrlConnect.GiftConnect(1, () => {
            isEnd = true;
        }));
        // isEnd is set only by GiftConnect's callback, and the loop yields one frame at a time
        // until then, so the loading window stays up and SetData never runs before the connection
        // finishes.
        while (!isEnd)
        {
            yield return 0;
        }
        Singleton<GameUIManager>.Instance.ctrlLoading.DestroyLoadingWindow();

        GiftUIController ctrlGiftUI = mainPopup.GetComponent<GiftUIController>();
        ctrlGiftUI.SetData();
    }

    //ポップアップの作成
    GameObject MakeInitGiftPopup()
    {
        GameObject tmp = Instantiate(SingletonMonoBehaviour<MypageObject>.Instance.GiftPopup) as GameObject;
        tmp.transform.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
        Singleton<GameUIManager>.Instance.InitRectTransform(tmp, Vector3.one);
        tmp.transform.localPosition = Vector3.zero;
        // Passing true includes inactive children, so the named objects are found even when they
        // are already hidden.
        Transform[] children = tmp.GetComponentsInChildren<Transform>(true);
        foreach(Transform child in children)
        {
            if(child.name == "EmptyText")
            {
                child.gameObject.SetActive(false);
            }
            else if (child.name == "ScrollBar")
            {
                child.gameObject.SetActive(false);
            }
            else if (child.name == "LeftBtn")
            {
                child.gameObject.SetActive(false);
            }
            else if (child.name == "RightBtn")
            {
                child.gameObject.SetActive(false);
            }
        }
        return tmp;
    }

    public void MakeAcceptanceGift()
    {
        var tmp = Instantiate(SingletonMonoBehaviour<MypageObject>.Instance.ReceiveGiftPopup) as GameObject;
        tmp.transform.SetParent(SingletonMonoBehaviour<MypageObject>.Instance.SceneUI.transform);
        // Only the scale is reset here; the position is left as instantiated.
        tmp.transform.localScale = Vector3.one;
    }
}
