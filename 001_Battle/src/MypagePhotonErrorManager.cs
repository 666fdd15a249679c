/*
 * Handles Photon connection failures on the my page screen by showing a confirmation popup. Each
 * failure callback stops the playback and returns early during a chat battle join, a scene change,
 * or a failure already being handled. Otherwise it sets RoomSetingStatus.IsFailedConnect as a
 * latch, so only one popup appears. Most paths then wait in a coroutine for GameManager and
 * GameDataManager to go idle, and pick a room-creation popup or a disconnect popup from
 * IsRoomCreate. The popup buttons and back key share MypageMultiButtonManager.isDown to reject
 * extra taps. Reconnect clears the latch and calls Init; cancel closes the popup and may return to
 * the Mypage scene.
 */
using System.Collections;
using UnityEngine;
using UniRx;
using UnityEngine.UI;
using UnityEngine.Events;

/// <summary>
/// マイページでフォトンの接続失敗処理.
/// </summary>
public class MypagePhotonErrorManager : MonoBehaviourCustom
{
    /// <summary>
    /// 新規作成時チェック用.
    /// </summary>
    private RoomSetingStatus roomSettingStatus;

    /// <summary>
    /// Resets the shared static RoomSetingStatus through its Init when this component wakes, before
    /// later Photon callbacks read its flags.
    /// </summary>
    private void Awake()
    {
        RoomSetingStatus.Init();
    }

    /// <summary>
    /// Photon callback for a connection lost after it was established; the chat-join and
    /// scene-change guards come before anything is stopped.
    /// </summary>
    private void OnConnectionFail(DisconnectCause cause)
    {
        if (Singleton<GameChatManager>.Instance.IsBattleJoinFromChat)
        {
            return;
        }

        if (Singleton<GameSceneManager>.Instance.isChanging)
        {
            return;
        }

        // Playback is stopped before the latch check, so repeated callbacks while a popup is
        // already up still stop it.
        Singleton<MypageMultiObject>.Instance.Playback.Stop();
        // IsFailedConnect is the latch: the first failure sets it below, and every later failure
        // returns here until a popup button clears it.
        if (RoomSetingStatus.isDisconnect || Singleton<GameSceneManager>.Instance.isChanging || RoomSetingStatus.IsFailedConnect)
        {
            return;
        }

        RoomSetingStatus.IsFailedConnect = true;

		// The loading window is closed now and again after the coroutine's wait, since the wait
		// may last several frames.
		Singleton<GameUIManager>.Instance.ctrlLoading.DestroyLoadingWindow();

		// Started by method name, unlike OnDisconnectedFromPhoton, which passes the IEnumerator
		// directly.
		StartCoroutine("DisconnectCoroutine");
    }

	private IEnumerator DisconnectCoroutine()
    {
		// yield return 0 resumes next frame, so this polls once per frame; while either flag stays
		// true, no popup is shown.
		while (GMSingleton<GameManager>.Instance.isRunningCharge || Singleton<GameDataManager>.Instance.isConnect)
        {
			yield return 0;
        }

        Singleton<GameUIManager>.Instance.ctrlLoading.DestroyLoadingWindow();

        // IsRoomCreate chooses the message: a room-creation failure gets its own single-button
        // popup, anything else the reconnect or cancel popup.
        if (!RoomSetingStatus.IsRoomCreate)
        {
            MakeDisconnectedPhoton();
        }
        else
        {
			MakeFieldCreateRoom();
        }
    }

    /// <summary>
    /// Photon callback for a disconnect; same flow as OnConnectionFail except there is no separate
    /// isChanging check before stopping playback.
    /// </summary>
    private void OnDisconnectedFromPhoton()
    {
        if (Singleton<GameChatManager>.Instance.IsBattleJoinFromChat)
        {
            return;
        }

        Singleton<MypageMultiObject>.Instance.Playback.Stop();
        if (RoomSetingStatus.isDisconnect || Singleton<GameSceneManager>.Instance.isChanging || RoomSetingStatus.IsFailedConnect)
        {
            return;
        }

        RoomSetingStatus.IsFailedConnect = true;

		Singleton<GameUIManager>.Instance.ctrlLoading.DestroyLoadingWindow();

		StartCoroutine(DisconnectCoroutine());
    }

    /// <summary>
    /// Photon callback for a failed first connect; same latch flow, but the coroutine shows the
    /// lobby variant of the popup.
    /// </summary>
    private void OnFailedToConnectToPhoton(DisconnectCause cause)
    {
        if (Singleton<GameChatManager>.Instance.IsBattleJoinFromChat)
        {
            return;
        }

        Singleton<MypageMultiObject>.Instance.Playback.Stop();
        if (RoomSetingStatus.isDisconnect || Singleton<GameSceneManager>.Instance.isChanging || RoomSetingStatus.IsFailedConnect)
        {
            return;
        }

        RoomSetingStatus.IsFailedConnect = true;

        Singleton<GameUIManager>.Instance.ctrlLoading.DestroyLoadingWindow();

		StartCoroutine("FaildConnectCoroutine");
    }

	private IEnumerator FaildConnectCoroutine()
    {
		while (GMSingleton<GameManager>.Instance.isRunningCharge || Singleton<GameDataManager>.Instance.isConnect)
        {
			yield return 0;
        }

        Singleton<GameUIManager>.Instance.ctrlLoading.DestroyLoadingWindow();

        if (!RoomSetingStatus.IsRoomCreate)
        {
            // MakeFaildConnectLobby differs from MakeDisconnectedPhoton only in its cancel button,
            // which closes without changing scene.
            MakeFaildConnectLobby();
        }
        else
        {
            MakeFieldCreateRoom();
        }
    }

    /// <summary>
    /// When the concurrent user limit is reached, the disconnect popup is built at once, with no
    /// wait coroutine and no IsRoomCreate check.
    /// </summary>
    private void OnPhotonMaxCccuReached()
    {
        if (Singleton<GameChatManager>.Instance.IsBattleJoinFromChat)
        {
            return;
        }

        Singleton<MypageMultiObject>.Instance.Playback.Stop();
        if (RoomSetingStatus.isDisconnect || Singleton<GameSceneManager>.Instance.isChanging || RoomSetingStatus.IsFailedConnect)
        {
            return;
        }

        RoomSetingStatus.IsFailedConnect = true;

        Singleton<GameUIManager>.Instance.ctrlLoading.DestroyLoadingWindow();

        MakeDisconnectedPhoton();
    }

    /// <summary>
    /// Only the chat-join guard runs; no latch is set and no popup is shown.
    /// </summary>
    private void OnCustomAuthenticationFailed(string error)
    {
        if (Singleton<GameChatManager>.Instance.IsBattleJoinFromChat)
        {
            return;
        }
    }

    private void OnApplicationQuit()
    {
        if (Singleton<GameChatManager>.Instance.IsBattleJoinFromChat)
        {
            return;
        }

        Singleton<MypageMultiObject>.Instance.Playback.Stop();
        // Disconnect is called only when Photon reports connected and ready; otherwise quitting
        // just stops the playback.
        if (!PhotonNetwork.connectedAndReady)
        {
            return;
        }
		
		PhotonNetwork.Disconnect();
    }

    /// <summary>
    /// ネットの接続が切れがしましたという表示を作るだけ
    /// </summary>
    public GameObject MakeDisconnectedPhoton()
    {
        // Cleared so the new popup's buttons pass the Where filter on their first tap.
        Singleton<MypageMultiButtonManager>.Instance.isDown = false;

        GameObject pop = Instantiate(Singleton<MypageMultiObject>.Instance.Popup02Mid);
        RectTransform rt = pop.GetComponent<RectTransform>();
        rt.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
        rt.localPosition = Vector3.zero;
        rt.localScale = Vector3.one;
        // With localPosition zero and unit scale, a zero sizeDelta makes the popup exactly the
        // size of its anchor rectangle on the canvas.
        rt.sizeDelta = Vector2.zero;

        PopupObjects popup = pop.GetComponent<PopupObjects>();

        popup.titleText.text = "確認";
        popup.detailText.text = "接続が切断されました。";
        popup.positiveBtn.transform.FindChild("Text").GetComponent<Text>().text = "再接続";
        popup.negativeBtn.transform.FindChild("Text").GetComponent<Text>().text = "キャンセル";

        //　リロード
        popup.positiveBtn.OnClickAsObservable()
            .Where(x => !Singleton<MypageMultiButtonManager>.Instance.isDown)
            .First()
            .Subscribe(_ =>
            {
#region BackButton
                // Where drops taps while isDown is set, and First makes each button fire at most
                // once per popup; the back key is disabled and its last handler removed so it
                // can't also close this popup.
                Singleton<BackButtonManager>.Instance.SetEneble(false);
                Singleton<BackButtonManager>.Instance.DeleteLastEvent();
#endregion
                Singleton<MypageMultiButtonManager>.Instance.isDown = true;

                // Clearing the latch lets a later connection failure open a new popup.
                RoomSetingStatus.IsFailedConnect = false;

                // Init attempts a reconnect only when the peer is in the PeerCreated state.
                Init();

                // Destroying pop waits until the close animation sets PopupFlag to false; isDown
                // stays true until then, blocking other buttons.
                popup.closeAnim.WaitBooleanEndEvent("PopupFlag", false, () =>
                {
#region BackButton
                    Singleton<BackButtonManager>.Instance.SetEneble(true);
#endregion
                    Singleton<MypageMultiButtonManager>.Instance.isDown = false;
                    Destroy(pop);
                });
            });

        //　戻る
        popup.negativeBtn.OnClickAsObservable()
            .Where(x => !Singleton<MypageMultiButtonManager>.Instance.isDown)
            .First()
            .Subscribe(_ =>
            {
                // Cancel sets isDown before anything else, so a reconnect tap in the same moment
                // is filtered out.
                Singleton<MypageMultiButtonManager>.Instance.isDown = true;
#region BackButton
                Singleton<BackButtonManager>.Instance.SetEneble(false);
                Singleton<BackButtonManager>.Instance.DeleteLastEvent();
#endregion
                popup.closeAnim.WaitBooleanEndEvent("PopupFlag", false, () =>
                {
                    // Going back to the Mypage scene happens only after the close animation ends;
                    // the latch is not cleared here.
                    Singleton<GameSceneManager>.Instance.ChangeScene(SCENE_NAME.Mypage);
#region BackButton
                    Singleton<BackButtonManager>.Instance.SetEneble(true);
#endregion
                    Destroy(pop);

                });
            });

#region BackButton
        // Registers the device back key as a second cancel path tied to this component; the second
        // delegate does nothing.
        Singleton<BackButtonManager>.Instance.SetEvent(this, () =>
        {
            Singleton<MypageMultiButtonManager>.Instance.isDown = true;
            Singleton<BackButtonManager>.Instance.SetEneble(false);
            popup.closeAnim.WaitBooleanEndEvent("PopupFlag", false, () =>
            {
                Singleton<GameSceneManager>.Instance.ChangeScene(SCENE_NAME.Mypage);
                Singleton<BackButtonManager>.Instance.SetEneble(true);
                Destroy(pop);

            });
            return;
        }, () =>
        {
            return;
        });
#endregion

        return pop;
    }

    /// <summary>
    /// ロビーの接続がエラーがおきましたという表示を作るだけ
    /// </summary>
    public GameObject MakeFaildConnectLobby()
    {
        // Same layout and reconnect path as MakeDisconnectedPhoton.
        Singleton<MypageMultiButtonManager>.Instance.isDown = false;

        GameObject pop = Instantiate(Singleton<MypageMultiObject>.Instance.Popup02Mid);
        RectTransform rt = pop.GetComponent<RectTransform>();
        rt.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
        rt.localPosition = Vector3.zero;
        rt.localScale = Vector3.one;
        rt.sizeDelta = Vector2.zero;

        PopupObjects popup = pop.GetComponent<PopupObjects>();

        popup.titleText.text = "確認";
        popup.detailText.text = "接続が切断されました。";
        popup.positiveBtn.transform.FindChild("Text").GetComponent<Text>().text = "再接続";
        popup.negativeBtn.transform.FindChild("Text").GetComponent<Text>().text = "キャンセル";

        //　リロード
        popup.positiveBtn.OnClickAsObservable()
            .Where(x => !Singleton<MypageMultiButtonManager>.Instance.isDown)
            .First()
            .Subscribe(_ =>
            {
#region BackButton
                Singleton<BackButtonManager>.Instance.SetEneble(false);
                Singleton<BackButtonManager>.Instance.DeleteLastEvent();
#endregion
                Singleton<MypageMultiButtonManager>.Instance.isDown = true;

                RoomSetingStatus.IsFailedConnect = false;

                Init();

                popup.closeAnim.WaitBooleanEndEvent("PopupFlag", false, () =>
                {
#region BackButton
                    Singleton<BackButtonManager>.Instance.SetEneble(true);
#endregion
                    Singleton<MypageMultiButtonManager>.Instance.isDown = false;
                    Destroy(pop);
                });
            });

        //　戻る
        popup.negativeBtn.OnClickAsObservable()
            .Where(x => !Singleton<MypageMultiButtonManager>.Instance.isDown)
            .First()
            .Subscribe(_ =>
            {
                // This cancel only closes the popup and clears isDown, leaving the current scene
                // as it is.
                Singleton<MypageMultiButtonManager>.Instance.isDown = true;
#region BackButton
                Singleton<BackButtonManager>.Instance.SetEneble(false);
                Singleton<BackButtonManager>.Instance.DeleteLastEvent();
#endregion
                popup.closeAnim.WaitBooleanEndEvent("PopupFlag", false, () =>
                {
#region BackButton
                    Singleton<BackButtonManager>.Instance.SetEneble(true);
#endregion
                    Singleton<MypageMultiButtonManager>.Instance.isDown = false;
                    Destroy(pop);

                });
            });

#region BackButton
        // Unlike the cancel button above, the back key here changes to the Mypage scene.
        Singleton<BackButtonManager>.Instance.SetEvent(this, () =>
        {
            Singleton<MypageMultiButtonManager>.Instance.isDown = true;
            Singleton<BackButtonManager>.Instance.SetEneble(false);
            popup.closeAnim.WaitBooleanEndEvent("PopupFlag", false, () =>
            {
                Singleton<GameSceneManager>.Instance.ChangeScene(SCENE_NAME.Mypage);
                Singleton<BackButtonManager>.Instance.SetEneble(true);
                Destroy(pop);

            });
            return;
        }, () =>
        {
            return;
        });
#endregion

        return pop;
    }

    /// <summary>
    /// マルチバトルの作成で失敗しましたという表示を作るだけ
    /// </summary>
    public GameObject MakeFieldCreateRoom()
    {
        // Cleared first so the next failure shows a disconnect popup instead of this one.
        RoomSetingStatus.IsRoomCreate = false;

        // Popup01Mid is used here, and only its positive button is wired, as the single way to
        // close.
        GameObject pop = Instantiate(Singleton<MypageMultiObject>.Instance.Popup01Mid);
        RectTransform rt = pop.GetComponent<RectTransform>();
        rt.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
        rt.localPosition = Vector3.zero;
        rt.localScale = Vector3.one;
        rt.sizeDelta = Vector2.zero;

        PopupObjects popup = pop.GetComponent<PopupObjects>();

        popup.titleText.text = "確認";
        popup.detailText.text = "ルームを作成することができませんでした。\n" +
            "通信状況の良い場所で再度作成してください。";

        //　戻る
        popup.positiveBtn.OnClickAsObservable()
            .Where(x => !Singleton<MypageMultiButtonManager>.Instance.isDown)
            .First()
            .Subscribe(_ =>
            {
#region BackButton
                Singleton<BackButtonManager>.Instance.SetEneble(false);
                Singleton<BackButtonManager>.Instance.DeleteLastEvent();
#endregion
                Singleton<MypageMultiButtonManager>.Instance.isDown = true;

                // Clears the latch without calling Init, so no reconnect is attempted.
                RoomSetingStatus.IsFailedConnect = false;
                popup.closeAnim.WaitBooleanEndEvent("PopupFlag", false, () =>
                {
#region BackButton
                    Singleton<BackButtonManager>.Instance.SetEneble(true);
#endregion
                    Singleton<MypageMultiButtonManager>.Instance.isDown = false;
                    Destroy(pop);
                });
            });

#region BackButton
        // The back key repeats the OK button's steps and is registered with the OK_SMALL sound
        // effect.
        Singleton<BackButtonManager>.Instance.SetEvent(this, () =>
        {
            Singleton<BackButtonManager>.Instance.SetEneble(false);
            Singleton<MypageMultiButtonManager>.Instance.isDown = true;
            RoomSetingStatus.IsFailedConnect = false;
            popup.closeAnim.WaitBooleanEndEvent("PopupFlag", false, () =>
            {
#region BackButton
                Singleton<BackButtonManager>.Instance.SetEneble(true);
#endregion
                Singleton<MypageMultiButtonManager>.Instance.isDown = false;
                Destroy(pop);

            });
        }, SE_NAME.OK_SMALL, null);
#endregion

        return pop;
    }

    public void Init()
    {
        // Only a freshly created peer starts a connection; in any other state the call does
        // nothing, with no loading window shown.
        if (PhotonNetwork.connectionStateDetailed == PeerState.PeerCreated)
        {
            // The small loading window is shown before Connect so it covers the whole connection
            // attempt.
            Singleton<GameUIManager>.Instance.ctrlLoading.MakeSmallLoadingWindow(LoadingController.LoadType.Connect);
            PhotonSingleton<PhotonManager>.Instance.Connect();
        }
    }
}
