/*
 * Joins a Photon room that was picked from chat. Connect stores its arguments in fields, drops any
 * existing connection and connects again. The lobby callback then sets player properties, waits
 * for a room list, checks the target room and joins it. A joined room switches the game to the
 * BattleLobby scene. Every callback returns at once unless GameChatManager's IsBattleJoinFromChat
 * is set, which keeps this object out of other Photon flows. Failures end in MakeNotRoomPopup and,
 * in most cases, in the caller's faildAction.
 */
using UnityEngine;
using System.Collections;
using Photon;
using UnityEngine.UI;
using System.Collections.Generic;
using UniRx;

public class ChatPhotonContorller : MonoBehaviourCustom
{
    private string roomName = string.Empty;

    private GameObject invitePopup;

    public GameObject NoRoomPopPre;

    /// <summary>
    /// Set by OnReceivedRoomListUpdate and polled by OnJoinedLobbyCoroutine; Connect clears it so a
    /// list from an earlier session is not mistaken for a fresh one.
    /// </summary>
    private bool IsReceivedRoomListUpdate = false;

    /// <summary>
    /// Caller's failure callback, stored so that later Photon callbacks can run it; OnJoinedRoom
    /// clears it once the join has succeeded.
    /// </summary>
    private System.Action faildAction = null;

    public long select_unit_id = 0;

    public GameDataManager.EventType eventType = GameDataManager.EventType.None;

    /// <summary>
    /// Holds the first not-found popup this object creates; while it is non-null, MakeNotRoomPopup
    /// shows nothing new.
    /// </summary>
    private GameObject popupObj = null;

    public IEnumerator Connect(string _roomName, GameObject _invitePopup, long id, GameDataManager.EventType type, System.Action _faildAction = null)
    {
        faildAction = _faildAction;

        IsReceivedRoomListUpdate = false;
        roomName        = _roomName;
        invitePopup     = _invitePopup;
        select_unit_id  = id;
        eventType       = type;

        // PeerCreated means no connection has been made yet; in any other state the old connection
        // is dropped first, and the BattleLobby manager is torn down beforehand if that scene is
        // current.
        if (PhotonNetwork.connectionStateDetailed != PeerState.PeerCreated)
        {
            if (Singleton<GameSceneManager>.Instance.nowSceneName == SCENE_NAME.BattleLobby)
            {
                PhotonSingleton<BattleLobby.BattleLobbyManager>.Instance.InvalidDestroy();
            }

            yield return StartCoroutine( Singleton<GameSceneManager>.Instance.DisconnectPhoton() );
        }

        PhotonNetwork.sendRate = 30;
        PhotonNetwork.sendRateOnSerialize = 30;

        // The master data version is passed as Photon's game version, and Photon only matches
        // clients that use the same version string.
        PhotonNetwork.ConnectUsingSettings(Singleton<GameMasterManager>.Instance.GetMasterVersion().ToString());
    }

    /// <summary>
    /// Photon callback for a failed connection; it offers Retry, which reruns Connect with the
    /// stored arguments, or Cancel.
    /// </summary>
    void OnFailedToConnectToPhoton(DisconnectCause cause)
    {
        if (!Singleton<GameChatManager>.Instance.IsBattleJoinFromChat)
        {
            return;
        }

        Singleton<GameUIManager>.Instance.ctrlLoading.DestroyLoadingWindow();

        string message = "通信エラーが発生しました。";
        // The lambdas capture popup while it is still null; it is assigned at the ResourcesLoad
        // call below, before any button can be pressed.
        GameObject popup = null;

        PopupModel model = PopupModel.Full(
        "確認",
        message,
        "リトライ",
        "キャンセル",
        ()=> {
            Singleton<GameUIManager>.Instance.ctrlLoading.MakeSmallLoadingWindow( LoadingController.LoadType.Connect );
            StartCoroutine(
                Connect (roomName, invitePopup, select_unit_id, eventType, faildAction)
            );
            // Retry does not destroy the popup itself; it only shows a loading window, restarts
            // Connect and calls PushBackButton.
            Singleton<BackButtonManager>.Instance.PushBackButton();
        },
        ()=> {
            PopupObjects popObj = popup.GetComponent<PopupObjects>();
            // Input is blocked while the close animation runs and is restored just before the
            // popup is destroyed.
            Singleton<GameSceneManager>.Instance.SetEventSystemEneble( false );
            popObj.closeAnim.WaitBooleanEndEvent("PopupFlag", false, ()=> {
                Singleton<GameSceneManager>.Instance.SetEventSystemEneble( true );
                GameObject.Destroy( popup );
            });
            // Removes the back-button event registered below, so it cannot fire for a popup that
            // is already gone.
            Singleton<BackButtonManager>.Instance.DeleteLastEvent();
        });

        popup = PopupObjects.ResourcesLoad("Popup02Medium", model, false);
        RectTransform popupRect = popup.GetComponent<RectTransform>();
        popupRect.SetParent(SingletonMonoBehaviour<FooderController>.Instance.transform.root);
        popupRect.localPosition   = Vector3.zero;
        popupRect.localScale      = Vector3.one;
        popupRect.anchoredPosition= Vector2.zero;
        popupRect.sizeDelta       = Vector2.zero;
        popup.transform.SetAsLastSibling();
        popup.GetComponent<RectTransform>().sizeDelta = Vector3.zero;
        ////ボタン制御
        Singleton<BackButtonManager>.Instance.SetEvent(this,()=>{
            PopupObjects popObj = popup.GetComponent<PopupObjects>();
            Singleton<GameSceneManager>.Instance.SetEventSystemEneble( false );
            popObj.closeAnim.WaitBooleanEndEvent("PopupFlag", false, () => {
                Singleton<GameSceneManager>.Instance.SetEventSystemEneble( true );
                GameObject.Destroy( popup );
            });
        });
    }

    void OnReceivedRoomListUpdate()
    {
        IsReceivedRoomListUpdate   = true;
    }

    /// <summary>
    /// Photon callback after the lobby is joined. Auto cleanup is turned off so a leaving player's
    /// objects are kept, and scene sync is off because OnJoinedRoom changes the scene locally.
    /// </summary>
    void OnJoinedLobby()
    {
        if (!Singleton<GameChatManager>.Instance.IsBattleJoinFromChat)
        {
            return;
        }

        PhotonNetwork.isMessageQueueRunning = true;
        PhotonNetwork.autoCleanUpPlayerObjects = false;
        PhotonNetwork.automaticallySyncScene = false;

        InitPlayer( select_unit_id, eventType );

        StartCoroutine( OnJoinedLobbyCoroutine() );
    }

    /// <summary>
    /// Waits one frame and then for a room list. If the named room exists in Battle status outside
    /// BattleLobby, it disconnects and fails. If the room exists in any other status except Wait,
    /// it fails through OnPhotonJoinRoomFailed. In every other case it joins the room.
    /// </summary>
    IEnumerator OnJoinedLobbyCoroutine()
    {
        yield return 0;
        
        LobbyString m_LobbyString = new LobbyString();

        while( !IsReceivedRoomListUpdate )
        {
            yield return 0;
        }

        foreach (RoomInfo room in PhotonNetwork.GetRoomList())
        {
            if (room.name == roomName.ToString() &&
                m_LobbyString.GetRoomStatus(room.customProperties) != RoomStatus.Wait)
            {
                if (m_LobbyString.GetRoomStatus(room.customProperties) == RoomStatus.Battle)
                {
                    // Inside the BattleLobby scene a room in battle is not rejected, so the loop
                    // goes on and ends in JoinRoom.
                    if (Singleton<GameSceneManager>.Instance.nowSceneName != SCENE_NAME.BattleLobby ) // ロビーじゃなければ続ける
                    {
                        yield return StartCoroutine( Singleton<GameSceneManager>.Instance.DisconnectPhoton() );

                        MakeNotRoomPopup("このルームは\n現在バトル中です。");

                        if (faildAction != null)
                        {
                            faildAction();
                        }

                        Singleton<GameUIManager>.Instance.ctrlLoading.DestroyLoadingWindow();
                        yield break;
                    }
                }
                else
                {
                    // The made-up code 99999 matches no case in onPhotonJoinRoomFailed, so it
                    // takes the default branch.
                    object[] code = new object[2];
                    code[0] = 99999; // リトライしないための独自定義
                    code[1] = "Not In Lobby";
                    OnPhotonJoinRoomFailed(code);
                    yield break;
                }
            }
        }


        // A room that is not listed, or one in Wait status, is joined here; if the join fails,
        // Photon reports it through OnPhotonJoinRoomFailed.
        PhotonNetwork.JoinRoom(roomName);
    }

    /// <summary>
    /// An id of 0 sends the basic player hash. Any other id looks the unit up in userUnitData.
    /// GuildRaid events send it through SetDimensionPlayerHash, and all other events through
    /// SetSelectLeaderUnitPlayerHash.
    /// </summary>
    void InitPlayer(long id, GameDataManager.EventType eventType)
    {
        PhotonNetwork.playerName = Singleton<UserDataController>.Instance.UserName;

        UserUnitData unit;
        if (id == 0)
        {
            PhotonNetwork.SetPlayerCustomProperties(Singleton<MultiPropertyManager>.Instance.SetPlayerHash());
        }
        else
        {
                if (eventType == GameDataManager.EventType.GuildRaid)
                {
                    unit = Singleton<GameDataManager>.Instance.userUnitData.Data[id];
                    PhotonNetwork.SetPlayerCustomProperties(Singleton<MultiPropertyManager>.Instance.SetDimensionPlayerHash(unit));
                }
                else
                {
                    unit = Singleton<GameDataManager>.Instance.userUnitData.Data[id];
                    PhotonNetwork.SetPlayerCustomProperties(Singleton<MultiPropertyManager>.Instance.SetSelectLeaderUnitPlayerHash(unit));
                }
        }
    }

    void OnJoinedRoom()
    {

        if (!Singleton<GameChatManager>.Instance.IsBattleJoinFromChat)
        {
            return;
        }
        // The message queue is paused here and runs again only when re-enabled (OnJoinedLobby does
        // this), so incoming room messages are held while the scene changes.
        PhotonNetwork.isMessageQueueRunning = false;
        Singleton<BackButtonManager>.Instance.ButtonListClear();

        // The footer is rebuilt only when the unit was changed.
        if (Singleton<GameDataManager>.Instance.isChangeUnit)
        {
            //フッター再設定
            SingletonMonoBehaviour<FooderController>.Instance.Clear();
            SingletonMonoBehaviour<FooderController>.Instance.Init();
        }
        Singleton<GameDataManager>.Instance.lobby_prev_scene_name = SCENE_NAME.MultiLoby;

        Singleton<GameSceneManager>.Instance.ChangeScene(SCENE_NAME.BattleLobby);
        SingletonMonoBehaviour<HeaderChatController>.Instance.CloseChat();
        faildAction = null;
    }

    public void OnPhotonJoinRoomFailed(object[] codeAndMsg)
    {
        if (!Singleton<GameChatManager>.Instance.IsBattleJoinFromChat)
        {
            return;
        }
        // Inside BattleLobby this join path is not the one that failed, so the handler does
        // nothing.
        if (Singleton<GameSceneManager>.Instance.nowSceneName == SCENE_NAME.BattleLobby)
        {
            return;
        }
        Singleton<GameUIManager>.Instance.ctrlLoading.DestroyLoadingWindow();

        StartCoroutine(onPhotonJoinRoomFailed(codeAndMsg));
    }

    IEnumerator onPhotonJoinRoomFailed(object[] codeAndMsg)
    {
        yield return StartCoroutine( Singleton<GameSceneManager>.Instance.DisconnectPhoton() );
        Singleton<GameUIManager>.Instance.ctrlLoading.DestroyLoadingWindow();

        // A null or empty error array is treated as a disbanded room.
        if (codeAndMsg == null || codeAndMsg.Length == 0) {
            MakeNotRoomPopup("このルームは\n解散されています。");
            if (faildAction != null)
            {
                faildAction();
            }
            yield break;
        }

        // The error code is compared as a string. Only the "32765" case skips faildAction; every
        // other case runs it.
        switch(codeAndMsg[0].ToString()){
        case "32760":
            //解散されて入室できない状態
            MakeNotRoomPopup("このルームは\n解散されています。");
            if (faildAction != null)
            {
                faildAction();
            }
            break;
        case "32765":
            //人数がいっぱいで入室できない状態
            MakeNotRoomPopup("このルームは\n参加人数が上限に達しています。");
            break;
        case "32758":
            //バトル中で入室できない状態
            MakeNotRoomPopup("このルームは\n解散されています。");
            if (faildAction != null)
            {
                faildAction();
            }
            break;
        case "32764":
            //ロビー以外から入室できない状態(バトルホストが解散。)
            MakeNotRoomPopup("このルームは\n解散されています。");
            if (faildAction != null)
            {
                faildAction();
            }
            break;
        default:
            //ほぼどんなエラーが出ても解散
            MakeNotRoomPopup("このルームは\n解散されています。");
            if (faildAction != null)
            {
                faildAction();
            }
            break;
        }

        // Re-enables the back button only after the switch; the early return above skips this
        // line.
        Singleton<BackButtonManager>.Instance.SetEneble(true);
    }

    public void MakeNotRoomPopup(string message)
    {
        // Returns early if a popup was already created, so repeated failures do not stack popups.
        if ( popupObj != null ) {
            return;
        }

        GameObject pop = Instantiate(NoRoomPopPre) as GameObject;
        pop.transform.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
        Singleton<GameUIManager>.Instance.InitRectTransform(pop, Vector3.one);
        PopupObjects com = pop.GetComponent<PopupObjects>();

        com.titleText.text = "確認";
        com.detailText.text = message;
        com.positiveBtn.transform.FindChild("Text").GetComponent<Text>().text = "OK";
        // Where plus First accept only the first click that IsButtonPushOk allows, and
        // TakeUntilDestroy ends the subscription with the popup. The back button is disabled
        // during the close animation, and the invite popup is destroyed along with this one.
        com.positiveBtn.OnClickAsObservable().Where (x=>Singleton<GameUIManager>.Instance.IsButtonPushOk()).First().TakeUntilDestroy(pop).Subscribe(delegate {
            Singleton<GameChatManager>.Instance.IsBattleJoinFromChat = false;
            Singleton<BackButtonManager>.Instance.SetEneble(false);
            com.closeAnim.WaitBooleanEndEvent("PopupFlag", false, () => {
                Singleton<BackButtonManager>.Instance.SetEneble(true);
                GameObject.Destroy(pop);
                pop      = null;
                GameObject.Destroy(invitePopup);
            });
        }).AddTo(pop);
        // ボタン制御
        Singleton<BackButtonManager>.Instance.SetEvent(
            com,
            () => {
                // Back-button path: it clears the chat-join flag and closes both popups like OK,
                // but it does not disable the back button first.
                Singleton<GameChatManager>.Instance.IsBattleJoinFromChat = false;
                com.closeAnim.WaitBooleanEndEvent("PopupFlag", false, () => {
                    Singleton<BackButtonManager>.Instance.SetEneble(true);
                    GameObject.Destroy(pop);
                    pop      = null;
                    GameObject.Destroy(invitePopup);
                });
            },
            () => {
                // Second callback given to SetEvent; it does nothing.
                return;
            }
        );
        popupObj = pop;
    }
}
