/*
 * Drives Photon disconnection and builds the fixed-text popups shown when joining a guild raid
 * room fails or the raid event is unavailable. DisconnectPhoton is a coroutine that keeps a
 * loading window up and RoomSetingStatus.isDisconnect raised while the connection leaves the
 * Connected state. Each popup is loaded from a Resources prefab, parented to the game canvas and
 * laid out by hand. The event-end builders and the password error popup wire their own OK-button
 * and back-button close path. The others only set text and return the popup, leaving buttons and
 * closing to the caller.
 */
using System;
using UnityEngine;
using System.Collections;
using UniRx;
using UnityEngine.UI;

public class GuildRaidManager : MonoBehaviour {
    /// <summary>
    /// Must be started with StartCoroutine; yield return 0 waits one frame per check. Any state
    /// other than Connected ends the wait, so an intermediate Disconnecting state already counts as
    /// done. If the state stays Connected, the loop, the loading window and the flag all persist.
    /// </summary>
    public IEnumerator DisconnectPhoton()
    {
        Singleton<GameUIManager>.Instance.ctrlLoading.MakeSmallLoadingWindow(LoadingController.LoadType.Load);

        // The flag is true only while this coroutine waits, and it is reset before the loading
        // window is removed.
        RoomSetingStatus.isDisconnect = true;
        PhotonNetwork.Disconnect();
        while (PhotonNetwork.connectionState == ConnectionState.Connected)
        {
            yield return 0;
        }
        RoomSetingStatus.isDisconnect = false;
        Singleton<GameUIManager>.Instance.ctrlLoading.DestroyLoadingWindow();
    }

    /// <summary>
    /// Same close flow as GuildRaidInstance.InstanceEventEndPopup, but layout is set directly
    /// instead of through InitRectTransform. Nothing is returned, so the popup is only removed by
    /// its own OK or back handling.
    /// </summary>
    public void MakeEventEndPopup(Action action)
    {
        GameObject pop = (GameObject)Instantiate(Resources.Load("Popup01Medium"));
        RectTransform rt = pop.GetComponent<RectTransform>();
        // SetParent keeps world position by default, so the local values are set afterwards to put
        // the popup at the canvas origin at scale one. A sizeDelta of zero makes its size equal
        // the span between its anchors.
        rt.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
        rt.localScale = Vector3.one;
        rt.localPosition = Vector3.zero;
        rt.sizeDelta = Vector2.zero;
        PopupObjects p = pop.GetComponent<PopupObjects>();
        p.titleText.text = "確認";
        p.detailText.text = "イベントが終了しました。";
        // The OK handler fires once, stops if this component is destroyed, and is disposed
        // together with the popup.
        p.positiveBtn.OnClickAsObservable().First().TakeUntilDestroy(this).Subscribe(_ =>
        {
            // Dropping the latest back-button registration, expected to be the one made below,
            // keeps back input from running the close path a second time after OK was pressed.
            Singleton<BackButtonManager>.Instance.DeleteLastEvent();
            Singleton<BackButtonManager>.Instance.SetEneble(false);
            // Back input stays disabled until the close wait on "PopupFlag" completes. Then it is
            // re-enabled, the optional action runs, and the popup is destroyed last.
            p.closeAnim.WaitBooleanEndEvent("PopupFlag", false, () =>
                {
                    Singleton<BackButtonManager>.Instance.SetEneble(true);
                    if (action != null)
                    {
                        action();
                    }
                    Destroy(pop);
                });
        }).AddTo(pop);
        // The back-button path runs the same close sequence without DeleteLastEvent and is
        // registered with the OK_SMALL sound.
        Singleton<BackButtonManager>.Instance.SetEvent(this, () =>
        {
            Singleton<BackButtonManager>.Instance.SetEneble(false);
            p.closeAnim.WaitBooleanEndEvent("PopupFlag", false, () =>
                {
                    Singleton<BackButtonManager>.Instance.SetEneble(true);
                    if (action != null)
                    {
                        action();
                    }
                    Destroy(pop);
                });
        }, SE_NAME.OK_SMALL, null);
    }

    /// <summary>
    /// Identical to MakeEventEndPopup except for the message, which says no raid boss is currently
    /// present.
    /// </summary>
    public void MakeRaidEventEndPopup(Action action)
    {
        GameObject pop = (GameObject)Instantiate(Resources.Load("Popup01Medium"));
        RectTransform rt = pop.GetComponent<RectTransform>();
        rt.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
        rt.localScale = Vector3.one;
        rt.localPosition = Vector3.zero;
        rt.sizeDelta = Vector2.zero;
        PopupObjects p = pop.GetComponent<PopupObjects>();
        p.titleText.text = "確認";
        p.detailText.text = "現在レイドボスは出現しておりません。";
        p.positiveBtn.OnClickAsObservable().First().TakeUntilDestroy(this).Subscribe(_ =>
        {
            Singleton<BackButtonManager>.Instance.DeleteLastEvent();
            Singleton<BackButtonManager>.Instance.SetEneble(false);
            p.closeAnim.WaitBooleanEndEvent("PopupFlag", false, () =>
                {
                    Singleton<BackButtonManager>.Instance.SetEneble(true);
                    if (action != null)
                    {
                        action();
                    }
                    Destroy(pop);
                });
        }).AddTo(pop);
        Singleton<BackButtonManager>.Instance.SetEvent(this, () =>
        {
            Singleton<BackButtonManager>.Instance.SetEneble(false);
            p.closeAnim.WaitBooleanEndEvent("PopupFlag", false, () =>
                {
                    Singleton<BackButtonManager>.Instance.SetEneble(true);
                    if (action != null)
                    {
                        action();
                    }
                    Destroy(pop);
                });
        }, SE_NAME.OK_SMALL, null);
    }

    /// <summary>
    /// Identical again, with a message saying no raid is currently present.
    /// </summary>
    public void MakeSmallRaidEventEndPopup(Action action)
    {
        GameObject pop = (GameObject)Instantiate(Resources.Load("Popup01Medium"));
        RectTransform rt = pop.GetComponent<RectTransform>();
        rt.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
        rt.localScale = Vector3.one;
        rt.localPosition = Vector3.zero;
        rt.sizeDelta = Vector2.zero;
        PopupObjects p = pop.GetComponent<PopupObjects>();
        p.titleText.text = "確認";
        p.detailText.text = "現在レイドは出現しておりません。";
        p.positiveBtn.OnClickAsObservable().First().TakeUntilDestroy(this).Subscribe(_ =>
        {
            Singleton<BackButtonManager>.Instance.DeleteLastEvent();
            Singleton<BackButtonManager>.Instance.SetEneble(false);
            p.closeAnim.WaitBooleanEndEvent("PopupFlag", false, () =>
                {
                    Singleton<BackButtonManager>.Instance.SetEneble(true);
                    if (action != null)
                    {
                        action();
                    }
                    Destroy(pop);
                });
        }).AddTo(pop);
        Singleton<BackButtonManager>.Instance.SetEvent(this, () =>
        {
            Singleton<BackButtonManager>.Instance.SetEneble(false);
            p.closeAnim.WaitBooleanEndEvent("PopupFlag", false, () =>
                {
                    Singleton<BackButtonManager>.Instance.SetEneble(true);
                    if (action != null)
                    {
                        action();
                    }
                    Destroy(pop);
                });
        }, SE_NAME.OK_SMALL, null);
    }

    /// <summary>
    /// Title and detail come from the caller, and the positive button's label is set by finding its
    /// direct child named "Text". No click or back-button handler is attached, so the caller must
    /// close and destroy the returned popup.
    /// </summary>
    public GameObject MakeNotJoinPopup(string title,string detail)
    {
        GameObject pop = (GameObject)Instantiate(Resources.Load("Popup01Medium"));
        RectTransform rt = pop.GetComponent<RectTransform>();
        rt.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
        rt.localPosition = Vector3.zero;
        rt.localScale = Vector3.one;
        rt.sizeDelta = Vector2.zero;
        PopupObjects p = pop.GetComponent<PopupObjects>();
        p.titleText.text = title;
        p.detailText.text = detail;
        p.positiveBtn.transform.FindChild("Text").GetComponent<Text>().text = "OK";
        return pop;
    }

    /// <summary>
    /// Uses the Popup02Medium prefab instead of Popup01Medium. After a failed attempt to enter the
    /// chosen room, the message asks whether to search again with the same conditions, and the
    /// positive button is relabelled to match. Handlers are left to the caller.
    /// </summary>
    public GameObject MakeRetrySearchPopup()
    {
        GameObject pop = (GameObject)Instantiate(Resources.Load("Popup02Medium"));
        RectTransform rt = pop.GetComponent<RectTransform>();
        rt.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
        rt.localPosition = Vector3.zero;
        rt.localScale = Vector3.one;
        rt.sizeDelta = Vector2.zero;
        PopupObjects p = pop.GetComponent<PopupObjects>();
        p.titleText.text = "確認";
        p.detailText.text = "選択したルームに入ることができませんでした。\n同じ条件で再検索しルームに入りますか？";
        p.positiveBtn.transform.FindChild("Text").GetComponent<Text>().text = "再検索";
        return pop;
    }

    /// <summary>
    /// The full-room, disbanded-room and no-matching-room popups differ only in their message and,
    /// like MakeNotJoinPopup, attach no handlers.
    /// </summary>
    public GameObject MakeMaxRoomPopup()
    {
        GameObject pop = (GameObject)Instantiate(Resources.Load("Popup01Medium"));
        RectTransform rt = pop.GetComponent<RectTransform>();
        rt.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
        rt.localPosition = Vector3.zero;
        rt.localScale = Vector3.one;
        rt.sizeDelta = Vector2.zero;
        PopupObjects p = pop.GetComponent<PopupObjects>();
        p.titleText.text = "確認";
        p.detailText.text = "選択したルームは満員で\n入ることができませんでした。";
        return pop;
    }

    public GameObject MakeDisRoomPopup()
    {
        GameObject pop = (GameObject)Instantiate(Resources.Load("Popup01Medium"));
        RectTransform rt = pop.GetComponent<RectTransform>();
        rt.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
        rt.localPosition = Vector3.zero;
        rt.localScale = Vector3.one;
        rt.sizeDelta = Vector2.zero;
        PopupObjects p = pop.GetComponent<PopupObjects>();
        p.titleText.text = "確認";
        p.detailText.text = "選択したルームは解散されているため\n入ることができませんでした。";
        return pop;
    }

    /// <summary>
    /// Asks for a four-digit number. Unlike the event-end popups it takes no action, but it still
    /// wires its own close path, so the returned reference is destroyed once the player closes it
    /// and Unity's == null then reports true.
    /// </summary>
    public GameObject MakePasswardErrorPopup()
    {
        GameObject pop = (GameObject)Instantiate(Resources.Load("Popup01Medium"));
        RectTransform rt = pop.GetComponent<RectTransform>();
        rt.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
        rt.localScale = Vector3.one;
        rt.localPosition = Vector3.zero;
        rt.sizeDelta = Vector2.zero;
        PopupObjects p = pop.GetComponent<PopupObjects>();
        p.titleText.text = "確認";
        p.detailText.text = "４桁の数字を入力してください。";
        p.positiveBtn.OnClickAsObservable().First().TakeUntilDestroy(this).Subscribe(_ =>
        {
            Singleton<BackButtonManager>.Instance.DeleteLastEvent();
            Singleton<BackButtonManager>.Instance.SetEneble(false);
            p.closeAnim.WaitBooleanEndEvent("PopupFlag", false, () =>
            {
                Singleton<BackButtonManager>.Instance.SetEneble(true);
                Destroy(pop);
            });
        }).AddTo(pop);
        Singleton<BackButtonManager>.Instance.SetEvent(this, () =>
        {
            Singleton<BackButtonManager>.Instance.SetEneble(false);
            p.closeAnim.WaitBooleanEndEvent("PopupFlag", false, () =>
            {
                Singleton<BackButtonManager>.Instance.SetEneble(true);
                Destroy(pop);
            });
        }, SE_NAME.OK_SMALL, null);
        return pop;
    }

    public GameObject MakeNotRoomPopup()
    {
        GameObject pop = (GameObject)Instantiate(Resources.Load("Popup01Medium"));
        RectTransform rt = pop.GetComponent<RectTransform>();
        rt.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
        rt.localPosition = Vector3.zero;
        rt.localScale = Vector3.one;
        rt.sizeDelta = Vector2.zero;
        PopupObjects p = pop.GetComponent<PopupObjects>();
        p.titleText.text = "確認";
        p.detailText.text = "条件に該当するルームを\n見つけることができませんでした。";
        return pop;
    }

	void Start () {
	
	}
	
	void Update () {
	
	}
}
