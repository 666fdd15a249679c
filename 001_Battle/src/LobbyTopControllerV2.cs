/*
 * Builds the multiplayer lobby top screen and hands off to room selection once a Photon lobby is
 * joined. Awake registers this object with LobbyObject and sets the header. Init then either
 * connects to Photon at once (the event path) or creates the base object, fairy line, rank
 * display, event banners and button handlers. The room search button connects the same way, and
 * OnJoinedLobby completes the move using the IsEventTransition flag that Init stored.
 * MakeEventQuestList fills Content with sorted collect events, then small raids, then large raids.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Photon;

/// <summary>
/// ロビートップ
/// </summary>
public class LobbyTopControllerV2 : MonoBehaviourCustom
{
    /// <summary>
    /// Set by Init and read again in OnJoinedLobby, which passes it to the room selection screen
    /// and plays the IO animation only when it is true.
    /// </summary>
    bool IsEventTransition;
    public Button roomSearchBtn;

    public Text MRText;
    public Slider MRPSlider;
    public Text NextMRText;

    public Button HintBtn;

    #region Event
    public Scrollbar scrollBar;
    public GameObject Content;
    public GameObject EventBase;
    public GameObject TowerListObject;
    #endregion

	void Awake()
	{
        //遷移してきた際の非表示メッセージをリセット
        Singleton<LobbyManager>.Instance.IsReceivedRoomListUpdate = false;
        // Registers this screen's GameObject on LobbyObject, the shared holder that Init and
        // OnJoinedLobby also use for baseObject.
        Singleton<LobbyObject>.Instance.nowObject = this.gameObject;

        Singleton<GameSceneManager>.Instance.ChangeHeaderName(HEADER_NAME.MultiLobby);       
	}

    public void Init(bool isEventTransition = false,bool isFitPos = false,bool isTower= false)
    {
        IsEventTransition = isEventTransition;
        // On the event path Init returns here, so no base object, rank display, banners or button
        // handlers are created; the back button stays disabled until OnJoinedLobby enables it
        // again.
        if (IsEventTransition)
        {
            Singleton<BackButtonManager>.Instance.SetEneble(false);
            Singleton<GameUIManager>.Instance.ctrlLoading.MakeSmallLoadingWindow(LoadingController.LoadType.Load);
            PhotonSingleton<PhotonManager>.Instance.Connect();
            return;
        }
        else
        {
            // The base object is stored on LobbyObject so OnJoinedLobby can destroy it when
            // leaving for room selection.
            Singleton<LobbyObject>.Instance.baseObject = Singleton<LobbyManager>.Instance.MakeBase().GetComponent<LobbyMultiBaseObject>();
            // Sibling index 1 places the base object second under its parent, drawn after the
            // child at index 0 and before any later children.
            Singleton<LobbyObject>.Instance.baseObject.GetComponent<RectTransform>().SetSiblingIndex(1);
            Singleton<LobbyObject>.Instance.baseObject.GetComponent<LobbyMultiBaseObject>().SetBtn();

            // The fairy line is skipped for tower entry and when PipiDeath is set; GetSpeech may
            // also start a voice clip as a side effect.
            if (!isTower && Singleton<LobbyManager>.Instance.PipiDeath == false)
            {
                //ランダムで喋らせる
                Singleton<LobbyObject>.Instance.baseObject.GetComponent<LobbyMultiBaseObject>().SetFairytext(Singleton<LobbyManager>.Instance.pipiSpeechController.GetSpeech());
            }
        }


        MRText.text = Singleton<UserDataController>.Instance.MultiRankId.ToString();
        // Fill ratio is current rank points over the point value of the current rank's master row,
        // looked up by the rank id as a string; 300 of 1200 gives 0.25.
        MRPSlider.value = (float)Singleton<GameDataManager>.Instance.userData.Multi_rank_point / ((float)CacheManager.MultiRankMasterData[Singleton<GameDataManager>.Instance.userData.MultiRankId.ToString()].point);

        // Points still needed: the same master value minus current points, so 300 of 1200 shows
        // 900.
        NextMRText.text = ((float)CacheManager.MultiRankMasterData[Singleton<GameDataManager>.Instance.userData.MultiRankId.ToString()].point - Singleton<GameDataManager>.Instance.userData.Multi_rank_point).ToString();



        #region Event
        MakeEventQuestList();
        #endregion

        // Room search repeats Init's event path: it disables the back button, shows a small
        // loading window and connects, after which OnJoinedLobby takes over.
        Singleton<LobbyButtonManager>.Instance.SetButton(this, roomSearchBtn, () =>
        {
            Singleton<BackButtonManager>.Instance.SetEneble(false);
            Singleton<GameUIManager>.Instance.ctrlLoading.MakeSmallLoadingWindow(LoadingController.LoadType.Load);
            PhotonSingleton<PhotonManager>.Instance.Connect();
            Singleton<LobbyButtonManager>.Instance.isDown = false;
        });

        Singleton<LobbyButtonManager>.Instance.SetButton(this, HintBtn, () =>
        {
            // The hint popup comes from the LobbyObject prefab, is parented to the UI canvas and
            // has its RectTransform reset at unit scale.
            var popup = Instantiate(Singleton<LobbyObject>.Instance.HintPopupPre);
            popup.transform.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
            Singleton<GameUIManager>.Instance.InitRectTransform(popup, Vector3.one);
            Singleton<LobbyButtonManager>.Instance.isDown = false;
        });

        //バックボタン
        Singleton<BackButtonManager>.Instance.SetEvent(this, () => { Singleton<LobbyButtonManager>.Instance.isDown = true; Singleton<GameSceneManager>.Instance.ChangeScene(SCENE_NAME.Mypage); Singleton<LobbyButtonManager>.Instance.isDown = false; }, () => { return; });
    }

    #region Event
    public void MakeEventQuestList()
    {
        // The scrollbar is reset to value 1 before banners are added, so every rebuild starts from
        // the same scroll end.
        scrollBar.value = 1.0f;

        //優先度で処理するイベント
        List<KeyValuePair<int, CollectEventData>> PriorityList = new List<KeyValuePair<int, CollectEventData>>();
        // Small raids are kept apart and never sorted; they follow the sorted list in the order
        // the collect event dictionary enumerates them.
        List<KeyValuePair<int, CollectEventData>> SmallRaidList = new List<KeyValuePair<int, CollectEventData>>();

        foreach (var item in Singleton<GameDataManager>.Instance.eventData.collectEventData)
        {
            if(item.Value.event_type == (int)GameDataManager.EventType.SmallRaid)
            {
                SmallRaidList.Add(item);
            }
            else
            {
                PriorityList.Add(item);
            }
        }
        // Orders by higher priority first, then ascending event_id: priorities 5 and 3 put 5
        // first, and ids 10 and 12 at equal priority put 10 first.
        PriorityList.Sort((key1, key2) => PrioritySort(key1, key2));

        for (int i = 0; i < PriorityList.Count; i++)
        {
            // Trial tower events use the TowerListObject prefab and keep their banner hidden until
            // its sprite arrives; all other kinds use EventBase.
            if (PriorityList[i].Value.event_type == (int)GameDataManager.EventType.TrialTower)
            {
                var eventOb = Instantiate(TowerListObject);
                var eventRect = eventOb.GetComponent<RectTransform>();
                eventRect.SetParent(Content.transform);
                eventRect.localPosition = Vector3.zero;
                eventRect.localScale = Vector3.one;

                var eventCont = eventOb.GetComponent<LobbyEventBaseControllerV2>();
                eventCont.Init(PriorityList[i].Value.event_id, (GameDataManager.EventType)PriorityList[i].Value.event_type, this);
                // Runs per tower banner so that its mask and image are shown only once a sprite is
                // assigned.
                StartCoroutine(WaitMaskEnable(eventCont.BannerImage.GetComponent<Mask>(), eventCont.BannerImage));
            }
            else
            {
                var eventOb = Instantiate(EventBase);
                var eventRect = eventOb.GetComponent<RectTransform>();
                eventRect.SetParent(Content.transform);
                eventRect.localPosition = Vector3.zero;
                eventRect.localScale = Vector3.one;

                var eventCont = eventOb.GetComponent<LobbyEventBaseControllerV2>();
                eventCont.Init(PriorityList[i].Value.event_id, (GameDataManager.EventType)PriorityList[i].Value.event_type, this);
            }
        }

        for (int i = 0; i < SmallRaidList.Count; i++)
        {
            var eventOb = Instantiate(EventBase);
            var eventRect = eventOb.GetComponent<RectTransform>();
            eventRect.SetParent(Content.transform);
            eventRect.localPosition = Vector3.zero;
            eventRect.localScale = Vector3.one;

            var eventCont = eventOb.GetComponent<LobbyEventBaseControllerV2>();
            eventCont.Init(SmallRaidList[i].Value.event_id, (GameDataManager.EventType)SmallRaidList[i].Value.event_type, this);

            // A small raid moves to the front only when both EventTimeManager checks pass; since
            // each match is moved to index 0 in turn, the last match processed ends up first.
            if (EventTimeManager.CheckRaidEventTime(SmallRaidList[i].Value.event_id, GameDataManager.EventType.SmallRaid))
            {
                if (EventTimeManager.CheckEventTime(SmallRaidList[i].Value.event_id, GameDataManager.EventType.SmallRaid))
                {
                    eventRect.SetSiblingIndex(0);
                }
            }
        }

        //大型
        foreach (var item in Singleton<GameDataManager>.Instance.eventData.raidEventData)
        {
            // Large raids use EventBase and are initialised with their id as EventType.Raid; those
            // passing both time checks move to index 0, ahead of any small raid moved earlier.
            var eventOb = Instantiate(EventBase);
            var eventRect = eventOb.GetComponent<RectTransform>();
            eventRect.SetParent(Content.transform);
            eventRect.localPosition = Vector3.zero;
            eventRect.localScale = Vector3.one;

            var eventCont = eventOb.GetComponent<LobbyEventBaseControllerV2>();
            eventCont.Init(item.Value.id, GameDataManager.EventType.Raid, this);

            if (EventTimeManager.CheckRaidEventTime(item.Value.id, GameDataManager.EventType.Raid))
            {
                if (EventTimeManager.CheckEventTime(item.Value.id, GameDataManager.EventType.Raid))
                {
                    eventRect.SetSiblingIndex(0);
                }
            }
        }
    }

    /// <summary>
    /// Hides the banner and its mask, waits frame by frame while the sprite is null, then waits one
    /// more frame before showing both; it keeps waiting for as long as the sprite stays null.
    /// </summary>
    IEnumerator WaitMaskEnable(Mask mask, Image image)
    {
        mask.enabled = false;
        image.enabled = false;
        while (image.sprite == null)
        {
            yield return 0;
        }
        yield return 0;
        image.enabled = true;
        mask.enabled = true;
    }

    /// <summary>
    /// After one frame, sets the content's vertical anchored position from the PlayerPrefs float
    /// stored under the login id plus a fixed suffix, keeping x; GetFloat yields 0 when the key is
    /// absent.
    /// </summary>
    IEnumerator FitContentPos()
    {
        yield return 0;
        this.Content.GetComponent<RectTransform>().anchoredPosition = new Vector2(Content.GetComponent<RectTransform>().anchoredPosition.x, PlayerPrefs.GetFloat(Singleton<GameDataManager>.Instance.GetLoginId() + "treasure_battle_bar_pos"));
    }
    #endregion

    /// <summary>
    /// A negative result puts key1 first: key2 minus key1 makes higher priority come first (5
    /// against 3 gives -2), and equal priorities fall back to ascending event_id, with only
    /// identical ids comparing equal.
    /// </summary>
    private int PrioritySort(KeyValuePair<int, CollectEventData> key1, KeyValuePair<int, CollectEventData> key2)
    {
        if(key1.Value.priority == key2.Value.priority)
        {
            //受取優先度のためプラス値
            if(key1.Value.event_id == key2.Value.event_id)
            {
                return 0;
            }
            return key1.Value.event_id - key2.Value.event_id;
        }

        //ソート逆順のためランク１位を優先
        return key2.Value.priority - key1.Value.priority;
    }

    /// <summary>
    /// Runs when the joined-lobby callback reaches this component after Connect, and does nothing
    /// while a battle is being joined from chat. Otherwise it sets Photon flags, resets the lobby
    /// player with no event, removes the base object and opens room selection.
    /// </summary>
    void OnJoinedLobby()
    {
        if (Singleton<GameChatManager>.Instance.IsBattleJoinFromChat)
        {
            return;
        }

        // Turns on Photon message dispatch, keeps player-owned network objects when their owner
        // leaves, and stops loading the master client's scene automatically.
        PhotonNetwork.isMessageQueueRunning = true;
        PhotonNetwork.autoCleanUpPlayerObjects = false;
        PhotonNetwork.automaticallySyncScene = false;

        Singleton<LobbyManager>.Instance.InitPlayer(0,GameDataManager.EventType.None);

        //デストロイしたollbyObject.baseObjectにアクセスするとnullエラー？起きたので
        if(Singleton<LobbyObject>.Instance.baseObject != null)
            Destroy(Singleton<LobbyObject>.Instance.baseObject.gameObject);

        //選択画面に遷移
        var obj = Singleton<LobbyManager>.Instance.MakeSceneObject(Singleton<LobbyObject>.Instance.RoomSelect);
        // Passes the stored flag on to the room selection screen; on the event path the IO
        // animation also plays.
        var con = obj.GetComponent<LobbySearchRoomController>();
        con.Init(IsEventTransition);
        if (IsEventTransition)
        {
            Singleton<GameSceneManager>.Instance.PlayIOAnim(true);
        }
        Singleton<LobbyButtonManager>.Instance.isDown = false;
        // Re-enables the back button that Init's event path and the room search button disabled
        // before connecting.
        Singleton<BackButtonManager>.Instance.SetEneble(true);
    }

    /// <summary>
    /// Sets LobbyManager.isDisconnect before calling Disconnect, then polls once per frame until
    /// the state is no longer Connected, and only then changes to Mypage.
    /// </summary>
    IEnumerator DisconnectPhoton()
    {
        Singleton<LobbyManager>.Instance.isDisconnect = true;
        PhotonNetwork.Disconnect();
        while(PhotonNetwork.connectionState == ConnectionState.Connected)
        {
            yield return 0;
        }
        Singleton<GameSceneManager>.Instance.ChangeScene(SCENE_NAME.Mypage);
    }
}
