/*
 * Shows a list of joinable guild raid rooms from the Photon lobby and joins the room the player
 * picks. Init starts InitCoroutine, which waits until OnReceivedRoomListUpdate raises the shared
 * IsReceivedRoomListUpdate flag on GuildRaidController, then filters the shuffled room list,
 * disconnects and builds one row per room. Buttons and popups record what the player wants in
 * isPassward, IsUpdateList, IsTermsSame and the Now fields, then call ConnectPhoton. OnJoinedLobby
 * reads those fields and either rebuilds the list, retries with the same terms, or joins a named
 * room. ConnectRoom checks the room again before PhotonNetwork.JoinRoom, and each failure code
 * leads to its own popup.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

using System.Collections.Generic;
using System.Linq;
using System;
using UniRx;

/// <summary>
/// Every Photon callback in this class returns at once until Init has run, and also whenever a
/// battle is being joined from chat. The lobby state machine is driven by public and private flags
/// rather than by parameters, so the order in which fields are set before ConnectPhoton decides
/// what happens next.
/// </summary>
public class GuildRaidRoomSearchController : MonoBehaviourCustom
{
	/// <summary>
	/// Passed to CtrlTop.InitPlayer on every lobby join. It defaults to None and is not assigned
	/// anywhere in this class.
	/// </summary>
	public GameDataManager.EventType eventType = GameDataManager.EventType.None;
	public GameObject Content;
	public GameObject RoomListObject;
	public Button PassSearchBtn;
	public Button UpdateButton;
	public Scrollbar scrollBar;
	public GameObject NotMatchRoomLabelObj;

	/// <summary>
	/// True while a password search is active. In that mode updateRoom lists only rooms whose
	/// password equals NowPass, and most failure codes open the full-room popup instead of the
	/// retry-search popup.
	/// </summary>
	public bool isPassward;
	public RoomInfo NowRoomInfo;
	public string NowPass;
	/// <summary>
	/// Makes OnJoinedLobby rebuild the room list instead of joining a room. OnJoinedLobby clears it
	/// as soon as it has been read.
	/// </summary>
	public bool IsUpdateList;
	/// <summary>
	/// Target room name for the next join. GetTermsSameRoomList skips any room with this name, so a
	/// same-terms retry never picks it again.
	/// </summary>
	public string ConnectRoomName = string.Empty;
	/// <summary>
	/// Set only by the retry popup's OK button. OnJoinedLobby clears it and runs TermsSameRoom
	/// instead of ConnectRoom.
	/// </summary>
	bool IsTermsSame;

	/// <summary>
	/// Row cap. The default, password and same-event list builders stop adding rooms once their
	/// count reaches 20.
	/// </summary>
	const int roomLimit = 20;
	/// <summary>
	/// Turns ROOM_PROPATY values into custom property keys and reads typed values from room
	/// properties. It is created in Init, so Init must run before any list is built or any room is
	/// checked.
	/// </summary>
	LobbyString lobbyStr;

	/// <summary>
	/// Set by Init. Until then OnReceivedRoomListUpdate, OnJoinedLobby, OnJoinedRoom and
	/// OnPhotonJoinRoomFailed do nothing.
	/// </summary>
	bool IsInit = false;

	/// <summary>
	/// Quest id and quest type that TermsSameRoom searches with. Neither is assigned in this class.
	/// </summary>
	public int questID { get; set; }
	public GameDataManager.QuestType questType { get; set; }

	/// <summary>
	/// Decides whether the SearchRoomFunction option filter applies to the default lists.
	/// ConnectPhoton overwrites it only when its isUpdateOptionFlag argument is true.
	/// </summary>
	bool IsSearchRoomOption;
	public Button SearchRoomOptionBtn;
	public GameObject SearchRoomOptionObj;
    /// <summary>
    /// When nonzero, the default and password lists keep only rooms whose DimensionQuestMasterData
    /// entry has this id. Zero turns the filter off.
    /// </summary>
    public int refine_id = 0;

	/// <summary>
	/// Unit id handed to CtrlTop.InitPlayer on every lobby join.
	/// </summary>
	public long select_unit_id;

	/// <summary>
	/// Photon callback for a new room list. It only raises the shared flag that the waiting
	/// coroutines poll.
	/// </summary>
	void OnReceivedRoomListUpdate()
	{
		if (Singleton<GameChatManager>.Instance.IsBattleJoinFromChat) return;
		if (IsInit == false) return;
		// The flag is cleared again at the end of MakeRoomList, on each lobby join and by the back
		// button. Each wait therefore needs an update that arrives after the clear.
		Singleton<GuildRaidController>.Instance.IsReceivedRoomListUpdate = true;
	}

	#region ルームマッチ開始時の挙動
	/// <summary>
	/// Entry point. isEventTrasition selects the same-event list instead of the default guild raid
	/// list. SearchRoomFunction is initialised before the coroutine starts because the default list
	/// builders may call CheckSearchRoomOption2 on it.
	/// </summary>
	public void Init(bool isEventTrasition)
	{
		SearchRoomOptionBtn.gameObject.SetActive(false);
		// Set before the coroutine starts, so the list update that InitCoroutine waits for is not
		// ignored by OnReceivedRoomListUpdate.
		IsInit = true;
		SearchRoomOptionObj.SetActive(true);
		this.gameObject.GetComponent<SearchRoomFunction>().Init();
		lobbyStr = new LobbyString();
		StartCoroutine(InitCoroutine(isEventTrasition));
	}

	/// <summary>
	/// Waits for a room list, builds it, disconnects, and only then wires up the back button, the
	/// password button and the refresh button and closes the loading window. Until the first list
	/// has been handled, those buttons have no handlers from this class.
	/// </summary>
	IEnumerator InitCoroutine(bool isEventTrasition)
	{
		// Polls once per frame until OnReceivedRoomListUpdate raises the flag.
		while (Singleton<GuildRaidController>.Instance.IsReceivedRoomListUpdate == false)
		{
			yield return 0;
		}
		List<RoomInfo> roomList = new List<RoomInfo>();
		// The list is copied into a local list before the disconnect below, so the rows are built
		// from this copy even after the client has left the server.
		if (isEventTrasition == false)
		{
			roomList = GetDefaultRoomList(false);
		}
		else
		{
			roomList = GetSameEventRoomList();
		}
		//サーバに接続している場合は切断
		if (PhotonNetwork.connectionState == ConnectionState.Connected)
		{
			// The static flag is held true from the Disconnect call until the connection state
			// leaves Connected, and then it is reset.
			RoomSetingStatus.isDisconnect = true;
			PhotonNetwork.Disconnect();
			while (PhotonNetwork.connectionState == ConnectionState.Connected) yield return 0;
			RoomSetingStatus.isDisconnect = false;
		}
		// An empty result shows the no-match label instead of building rows.
		if (roomList.Count != 0)
		{
			yield return StartCoroutine(MakeRoomList(roomList));
		}
		else
		{
			NotMatchRoom();
		}
		// Back button handler. It destroys the selection object if there is one, lowers the list
		// flag so later waits need a fresh update, and starts the Photon disconnect coroutine.
		Singleton<BackButtonManager>.Instance.SetEvent(this, () =>
		{
			if (Singleton<GuildRaidController>.Instance.CtrlObj.RoomSelect != null)
			{
				Destroy(Singleton<GuildRaidController>.Instance.CtrlObj.RoomSelect);
			}
			Singleton<GuildRaidController>.Instance.IsReceivedRoomListUpdate = false;
			StartCoroutine(Singleton<GuildRaidController>.Instance.CtrlManager.DisconnectPhoton());
			return;
		}, () => { });
		// Clicks are ignored during multi-touch or while Escape is held, so a second finger or the
		// back key cannot trigger the button as well.
		PassSearchBtn.OnClickAsObservable().Where(x => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape))
			.Subscribe(_ => {
				MakeInputPass();
			}).AddTo(this);
		// Refresh button. It leaves password mode, requests a list update and reconnects. The
		// current IsSearchRoomOption is passed back with the update flag set, so the option keeps
		// its value.
		UpdateButton.OnClickAsObservable().Where(x => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape))
			.Subscribe(_ => {
				isPassward = false;
				IsUpdateList = true;
				ConnectPhoton("", null, "", true, IsSearchRoomOption);
			}).AddTo(this);
		Singleton<GameUIManager>.Instance.ctrlLoading.DestroyLoadingWindow();
		yield break;
	}

	/// <summary>
	/// Removes every row and shows the empty-list label. GetComponentsInChildren also returns
	/// Content itself, and the name check skips it so the container survives.
	/// </summary>
	void NotMatchRoom(){
		Transform[] child = Content.transform.GetComponentsInChildren<Transform>();
		foreach(Transform c in child){
			if(c.name == "Content") continue;
			Destroy(c.gameObject);
		}
		NotMatchRoomLabelObj.SetActive(true);
	}

	/// <summary>
	/// Resets the scroll bar to the top, hides the empty label, destroys the old rows, and then
	/// instantiates one row per room, one per frame.
	/// </summary>
	IEnumerator MakeRoomList(List<RoomInfo> roomList, string pass = "")
	{
		scrollBar.value = 1.0f;
		NotMatchRoomLabelObj.SetActive(false);
		Transform[] child = Content.transform.GetComponentsInChildren<Transform>();
		foreach (Transform c in child)
		{
			if (c.name == "Content") continue;
			Destroy(c.gameObject);
		}
		for (int i = 0; i < roomList.Count; i++)
		{
			// Each row is parented under Content and reset to zero position and unit scale. The
			// layout on Content then decides where it sits.
			GameObject obj = ((GameObject)Instantiate(RoomListObject));
			RectTransform rto = obj.GetComponent<RectTransform>();
			rto.SetParent(Content.transform);
			rto.localPosition = Vector3.zero;
			rto.localScale = Vector3.one;
			GuildRaidRoomListObjectController com = obj.GetComponent<GuildRaidRoomListObjectController>();
			// roomInfo is assigned before com.Init is called.
			com.roomInfo = roomList[i];
			com.Init(this);

			// Only event multi-quest rooms of the GuildRaid event type get a clear-state icon. The
			// room's DIFFICULTY_ID is passed as the id argument and its QUEST_ID as the difficulty
			// argument, both parsed from strings.
			GameDataManager.QuestType type = (GameDataManager.QuestType)roomList[i].customProperties[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.QUEST_TYPE)];
			if (type == GameDataManager.QuestType.EVENTMULTIQUEST)
			{
				GameDataManager.EventType eventType = lobbyStr.GetRoomEventType(com.roomInfo.customProperties);
				if (eventType == GameDataManager.EventType.GuildRaid)
				{
					//クエストクリア状態チェック
					GameObject eventStatus = CheckDimensionQuestStatus(com, Convert.ToInt32(roomList[i].customProperties[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.DIFFICULTY_ID)].ToString()), Convert.ToInt32(roomList[i].customProperties[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.QUEST_ID)].ToString()));
					// A null result, meaning no record or status 0, leaves the row without an
					// icon.
					if (eventStatus != null) eventStatus.SetActive(true);
				}
			}
			// Yielding after each row spreads instantiation over frames. For example, 20 rooms
			// fill the list over 20 frames.
			yield return 0;
		}
		// Cleared only after the last row, so any coroutine waiting on the flag needs a new update
		// before it goes on.
		Singleton<GuildRaidController>.Instance.IsReceivedRoomListUpdate = false;
	}

	/// <summary>
	/// Shuffles the lobby list and takes up to 20 rooms through the strict first pass. If fewer
	/// than 20 pass, it tops up from the looser second pass over the same shuffled array. Example:
	/// 7 strict matches leave 13 slots for GetDefaultRoomList2.
	/// </summary>
	List<RoomInfo> GetDefaultRoomList(bool isSearchOption)
	{
		//ルームリストを念のためシャッフル
		RoomInfo[] roomArray = Shuffle(PhotonNetwork.GetRoomList());

		List<RoomInfo> list = GetDefaultRoomList1(isSearchOption, roomArray);
		if (list.Count < roomLimit)
		{
			list = GetDefaultRoomList2(isSearchOption, list, roomArray);
		}
		return list;
	}

	/// <summary>
	/// Stores the target room, room info and password, updates the search-option flag only when
	/// isUpdateOptionFlag is true, shows the small loading window and starts a connection.
	/// OnJoinedLobby reads the fields set here, together with the flags callers set beforehand, to
	/// decide what to do.
	/// </summary>
	public void ConnectPhoton(string roomName, RoomInfo roominfo, string pass, bool isUpdateOptionFlag, bool isSearchRoomOption)
	{
		ConnectRoomName = roomName;
		NowRoomInfo = roominfo;
		NowPass = pass;
		if (isUpdateOptionFlag) IsSearchRoomOption = isSearchRoomOption;
		Singleton<GameUIManager>.Instance.ctrlLoading.MakeSmallLoadingWindow(LoadingController.LoadType.Load);
		PhotonSingleton<PhotonManager>.Instance.Connect();
	}
	#endregion

	#region ロビーに入ってからの挙動
	//ロビー入室時
	void OnJoinedLobby()
	{
		// Lobby callback that acts on the flags left by the last action. IsUpdateList is checked
		// first and rebuilds the list. Otherwise IsTermsSame retries with the same terms, and if
		// neither flag is set the client joins ConnectRoomName.
		if (IsInit == false) return;
		if (Singleton<GameChatManager>.Instance.IsBattleJoinFromChat) return;

		// Message processing is switched on here, and OnJoinedRoom switches it off again before
		// the scene change. Automatic player-object cleanup and scene sync are turned off for this
		// flow.
		PhotonNetwork.isMessageQueueRunning = true;
        PhotonNetwork.autoCleanUpPlayerObjects = false;
		PhotonNetwork.automaticallySyncScene = false;
		Singleton<GuildRaidController>.Instance.CtrlTop.InitPlayer(select_unit_id, eventType);
		// Lowering the flag here makes the coroutines started below wait for a room list received
		// after this lobby join.
		Singleton<GuildRaidController>.Instance.IsReceivedRoomListUpdate = false;
		if (IsUpdateList == false)
		{
			if (IsTermsSame == false)
			{
				//指定ルームに入室
				StartCoroutine(ConnectRoom(ConnectRoomName, NowRoomInfo, NowPass));
			}
			else
			{
				// Cleared before the coroutine starts, so the next lobby join takes the normal
				// path again.
				IsTermsSame = false;
				StartCoroutine(TermsSameRoom());
			}
		}
		//ルームリスト更新を求める
		else
		{
			IsUpdateList = false;
			// Unit list objects are destroyed before the list is rebuilt.
			Singleton<GuildRaidController>.Instance.CtrlInstance.DestroyUnitList();
			StartCoroutine(updateRoom());
		}
	}

	//同じ条件のルームで探し直す
	IEnumerator TermsSameRoom()
	{
		// Waits for a fresh list, then picks one matching room at random. If there is no match, it
		// reports the internal code 32760, which the failure handler turns into the no-match
		// popup.
		while (Singleton<GuildRaidController>.Instance.IsReceivedRoomListUpdate == false)
		{
			yield return 0;
		}
		List<RoomInfo> roomList = GetTermsSameRoomList(questID, questType, ConnectRoomName);
		// Range with int bounds excludes the upper bound, so random lies between 0 and Count-1.
		// With Count 0 it is 0, but the branch below then takes the failure path and never uses
		// it.
		int random = UnityEngine.Random.Range(0, roomList.Count);
		if (roomList.Count > 0)
		{
			// The chosen room is joined with an empty password. Only passwordless rooms were kept,
			// so this matches them.
			StartCoroutine(ConnectRoom(roomList[random].name, roomList[random], ""));
		}
		else
		{
			object[] code = { 32760, "No Match Room" };
			OnPhotonJoinRoomFailed(code);
		}
		yield break;
	}

	/// <summary>
	/// Builds the same-terms retry list. It keeps Active, non-full, passwordless rooms that pass
	/// CheckReleaseQuest and have the given quest type, excluding the room just tried, then applies
	/// per-type quest and rank rules. It has no 20-room cap.
	/// </summary>
	List<RoomInfo> GetTermsSameRoomList(int questId, GameDataManager.QuestType type, string name)
	{
		List<RoomInfo> getRoomInfoList = new List<RoomInfo>();
		//ルームリストを念のためシャッフル
		RoomInfo[] roomArray = Shuffle(PhotonNetwork.GetRoomList());
		int count = 0;

		foreach (RoomInfo room in roomArray)
		{
			ExitGames.Client.Photon.Hashtable hash = room.customProperties;
			if (!CheckRequiredHash(hash)) continue;

			// Conditions are ORed and short-circuit, so the master-data lookups in
			// CheckReleaseQuest run only for Active, non-full, passwordless rooms.
			if ((GameDataManager.RoomStatus)hash[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.STATUS)] != GameDataManager.RoomStatus.Active ||
			   room.playerCount >= 4 ||
				hash[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.PASSWORD)].ToString() != string.Empty ||
				CheckReleaseQuest((GameDataManager.QuestType)hash[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.QUEST_TYPE)], Convert.ToInt32(hash[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.QUEST_ID)].ToString()), Convert.ToInt32(hash[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.DIFFICULTY_ID)].ToString()), (GameDataManager.EventType)hash[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.EVENT_TYPE)]) == false ||
				ConnectRoomName == room.name) continue;
			if ((GameDataManager.QuestType)hash[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.QUEST_TYPE)] != type) continue;



			// Multi quests match the room's QUEST_ID against questId and then check required_lv.
			// Event quests instead compare questId with the room's DIFFICULTY_ID and use the
			// room's QUEST_ID as filterQuestId.
			if ((GameDataManager.QuestType)hash[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.QUEST_TYPE)] == GameDataManager.QuestType.MULTIQUEST)
			{
				string difficultyId = hash[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.DIFFICULTY_ID)].ToString();
				if (hash[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.QUEST_ID)].ToString() != questId.ToString()) continue;
				// The room is dropped when the quest's required_lv is above the player's
				// MultiRankId. Example: required_lv 12 with rank 10 skips the room.
				if (CacheManager.MultiQuestMasterData[difficultyId][questId.ToString()].required_lv > Singleton<UserDataController>.Instance.MultiRankId) continue;
			}
			else
			{
				string filterQuestId = hash[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.QUEST_ID)].ToString();
				if (hash[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.DIFFICULTY_ID)].ToString() != questId.ToString()) continue;
				switch ((GameDataManager.EventType)hash[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.EVENT_TYPE)])
				{
					case GameDataManager.EventType.Raid:
						// Raid rank window. If both bounds are 0 there is no limit. If only the
						// minimum is 0, only the maximum is checked. If only the maximum is 0,
						// only the minimum is checked. Otherwise the rank must lie inside both.
						// Example: min 3 and max 8 reject ranks 2 and 9 and keep rank 5.
						if ((CacheManager.RaidQuestMasterData[filterQuestId.ToString()][questId.ToString()].required_minrank == 0) && (CacheManager.RaidQuestMasterData[filterQuestId.ToString()][questId.ToString()].required_maxrank == 0))
						{
						}
						else
						{
							if ((CacheManager.RaidQuestMasterData[filterQuestId.ToString()][questId.ToString()].required_minrank == 0))
							{
								if (CacheManager.RaidQuestMasterData[filterQuestId.ToString()][questId.ToString()].required_maxrank < Singleton<UserDataController>.Instance.MultiRankId) continue;
							}
							else if ((CacheManager.RaidQuestMasterData[filterQuestId.ToString()][questId.ToString()].required_maxrank == 0))
							{
								if (CacheManager.RaidQuestMasterData[filterQuestId.ToString()][questId.ToString()].required_minrank > Singleton<UserDataController>.Instance.MultiRankId) continue;
							}
							else
							{
								if (CacheManager.RaidQuestMasterData[filterQuestId][questId.ToString()].required_minrank > Singleton<UserDataController>.Instance.MultiRankId || CacheManager.RaidQuestMasterData[filterQuestId][questId.ToString()].required_maxrank < Singleton<UserDataController>.Instance.MultiRankId) continue;
							}
						}
						break;

					case GameDataManager.EventType.GuildRaid:
						// Any non-empty string from RequiredConditions skips the room.
						if (Singleton<GameDataManager>.Instance.userGuildRaidQuestData.RequiredConditions(questId, filterQuestId.ToInt32()) != string.Empty) continue;
					break;

					default:
						// Other event types only require required_lv to be no higher than the
						// player's rank.
						if (CacheManager.EventMultiQuestMasterData[filterQuestId.ToString()][questId.ToString()].required_lv > Singleton<UserDataController>.Instance.MultiRankId) continue;
						break;
				}
			}

			// Room-side rank lock. When LIMIT_RANK_SWITCH is true, a LIMIT_RANK above the player's
			// MultiRankId excludes the room. When the switch is false, LIMIT_RANK is ignored.
			if ((bool)hash[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.LIMIT_RANK_SWITCH)] && Convert.ToInt32(hash[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.LIMIT_RANK)].ToString()) > Singleton<UserDataController>.Instance.MultiRankId) continue;

			getRoomInfoList.Add(room);

			count++;
		}
		return getRoomInfoList;
	}

	/// <summary>
	/// Refresh path started from OnJoinedLobby. It waits for a fresh list, chooses the password
	/// list or the default list, clears the old rows, rebuilds the list through UpdateRoomList, and
	/// disconnects if still connected.
	/// </summary>
	public IEnumerator updateRoom()
	{
		while (Singleton<GuildRaidController>.Instance.IsReceivedRoomListUpdate == false)
		{
			yield return 0;
		}
		List<RoomInfo> roomList = new List<RoomInfo>();
		// Password mode lists only rooms whose password equals NowPass. Otherwise the default list
		// applies the IsSearchRoomOption filter.
		if (isPassward == false)
		{
			roomList = GetDefaultRoomList(IsSearchRoomOption);
		}
		else
		{
			roomList = GetTermsPassRoomList(NowPass);
		}
		//Listの中身を削除
		Transform[] child = Content.transform.GetComponentsInChildren<Transform>();
		foreach (Transform c in child)
		{
			if (c.name == "Content") continue;
			Destroy(c.gameObject);
		}
		yield return StartCoroutine(UpdateRoomList(roomList));
		//サーバに接続している場合は切断
		if (PhotonNetwork.connectionState == ConnectionState.Connected)
		{
			RoomSetingStatus.isDisconnect = true;
			PhotonNetwork.Disconnect();
			while (PhotonNetwork.connectionState == ConnectionState.Connected) yield return 0;
			RoomSetingStatus.isDisconnect = false;
		}
	}

	//読み込みが完了したらリストを表示
	//読み込み中はローディング画面を表示
	IEnumerator UpdateRoomList(List<RoomInfo> questRoomList, string pass = "")
	{
		// Shows the loading window, then builds rows or the empty label, disconnects, and closes
		// the window. The two Count checks exclude each other, so exactly one of MakeRoomList or
		// NotMatchRoom runs.
		Singleton<GameUIManager>.Instance.ctrlLoading.MakeSmallLoadingWindow(LoadingController.LoadType.Load);
		if (questRoomList.Count != 0)
		{
			yield return StartCoroutine(MakeRoomList(questRoomList, pass));
		}
		if (questRoomList.Count == 0)
		{
			NotMatchRoom();
		}
		//サーバに接続している場合は切断
		if (PhotonNetwork.connectionState == ConnectionState.Connected)
		{
			RoomSetingStatus.isDisconnect = true;
			PhotonNetwork.Disconnect();
			while (PhotonNetwork.connectionState == ConnectionState.Connected) yield return 0;
			RoomSetingStatus.isDisconnect = false;
		}
		Singleton<GameUIManager>.Instance.ctrlLoading.DestroyLoadingWindow();
	}

	/// <summary>
	/// Strict first pass. It keeps up to 20 GuildRaid rooms that are Active, have fewer than four
	/// players and no password, pass CheckReleaseQuest and the room rank lock, match refine_id when
	/// it is set, and, when isSearchOption is true, pass CheckSearchRoomOption2.
	/// </summary>
	List<RoomInfo> GetDefaultRoomList1(bool isSearchOption, RoomInfo[] roomArray)
	{
		List<RoomInfo> getRoomInfoList = new List<RoomInfo>();
		int count = 0;
		foreach (RoomInfo room in roomArray)
		{
			if (count >= roomLimit) break;
			if (isSearchOption) if (!this.gameObject.GetComponent<SearchRoomFunction>().CheckSearchRoomOption2(room)) continue;
			ExitGames.Client.Photon.Hashtable hash = room.customProperties;
			// CheckRequiredHash runs before any property read, so the casts and lookups below run
			// only on rooms that carry every key.
			if (!CheckRequiredHash(hash)) continue;
			if ((GameDataManager.RoomStatus)hash[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.STATUS)] != GameDataManager.RoomStatus.Active ||
			   room.playerCount >= 4 ||
				hash[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.PASSWORD)].ToString() != string.Empty ||
				CheckReleaseQuest((GameDataManager.QuestType)hash[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.QUEST_TYPE)],
					Convert.ToInt32(hash[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.QUEST_ID)].ToString()),
					Convert.ToInt32(hash[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.DIFFICULTY_ID)].ToString()),
					(GameDataManager.EventType)hash[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.EVENT_TYPE)]) == false ||
				(GameDataManager.EventType)hash[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.EVENT_TYPE)] != GameDataManager.EventType.GuildRaid) continue;
			if ((bool)hash[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.LIMIT_RANK_SWITCH)] &&
				Convert.ToInt32(hash[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.LIMIT_RANK)].ToString()) > Singleton<UserDataController>.Instance.MultiRankId) continue;
            // The room's difficulty id and then its quest id index DimensionQuestMasterData, and
            // the entry's id must equal refine_id. Example: refine_id 0 keeps every room, and
            // refine_id 12 keeps only rooms whose entry id is 12.
            if (refine_id != 0 &&
                CacheManager.DimensionQuestMasterData[hash[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.DIFFICULTY_ID)].ToString()][hash[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.QUEST_ID)].ToString()].id != refine_id) continue;
			getRoomInfoList.Add(room);
			count++;
		}
		return getRoomInfoList;
	}

	/// <summary>
	/// Second pass that appends to list in place. Its count starts at list.Count, so the total
	/// never goes above 20. It skips rooms already listed by name, and it checks CheckEventTime
	/// instead of CheckReleaseQuest, which admits open event rooms without the unlock and
	/// rank-window checks.
	/// </summary>
	List<RoomInfo> GetDefaultRoomList2(bool isSearchOption, List<RoomInfo> list, RoomInfo[] roomArray)
	{
		int count = list.Count;
		foreach (RoomInfo room in roomArray)
		{
			if (count >= roomLimit) break;
			bool alreadyListed = false;
			// Linear name search. The list holds at most 20 entries at this point.
			for (int j = 0; j < list.Count; j++)
			{
				if (list[j].name == room.name)
				{
					alreadyListed = true;
					break;
				}
			}
			// Duplicates are found by room name, so a room kept by the first pass is never added
			// twice.
			if (alreadyListed) continue;

			if (isSearchOption) if (!this.gameObject.GetComponent<SearchRoomFunction>().CheckSearchRoomOption2(room)) continue;
			ExitGames.Client.Photon.Hashtable hash = room.customProperties;
			if (!CheckRequiredHash(hash)) continue;
			if ((GameDataManager.RoomStatus)hash[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.STATUS)] != GameDataManager.RoomStatus.Active ||
			   room.playerCount >= 4 ||
				hash[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.PASSWORD)].ToString() != string.Empty ||
				CheckEventTime((GameDataManager.QuestType)hash[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.QUEST_TYPE)],
					Convert.ToInt32(hash[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.QUEST_ID)].ToString()),
					Convert.ToInt32(hash[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.DIFFICULTY_ID)].ToString()),
					(GameDataManager.EventType)hash[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.EVENT_TYPE)]) == false ||
				(GameDataManager.EventType)hash[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.EVENT_TYPE)] != GameDataManager.EventType.GuildRaid) continue;
			if ((bool)hash[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.LIMIT_RANK_SWITCH)] &&
				Convert.ToInt32(hash[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.LIMIT_RANK)].ToString()) > Singleton<UserDataController>.Instance.MultiRankId) continue;
            if (refine_id != 0 &&
                CacheManager.DimensionQuestMasterData[hash[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.DIFFICULTY_ID)].ToString()][hash[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.QUEST_ID)].ToString()].id != refine_id) continue;
			list.Add(room);		
			count++;
		}
		return list;
	}

	/// <summary>
	/// Password search. It shuffles the lobby list, takes up to 20 matches from the first pass, and
	/// tops up from the second pass when fewer than 20 were found.
	/// </summary>
	List<RoomInfo> GetTermsPassRoomList(string pass)
	{
		RoomInfo[] roomArray = Shuffle(PhotonNetwork.GetRoomList());

		List<RoomInfo> getRoomInfoList = GetTermsPassRoomList1(pass, roomArray);
		if (getRoomInfoList.Count < roomLimit)
		{
			getRoomInfoList = GetTermsPassRoomList2(pass, getRoomInfoList, roomArray);
		}
		return getRoomInfoList;
	}

	/// <summary>
	/// First password pass. It keeps Active, non-full GuildRaid rooms whose event is within its
	/// time window according to CheckEventTime, whose password equals pass exactly, and that pass
	/// the rank lock and the refine_id filter.
	/// </summary>
	List<RoomInfo> GetTermsPassRoomList1(string pass, RoomInfo[] roomArray)
	{
		List<RoomInfo> getRoomInfoList = new List<RoomInfo>();
		int count = 0;

		foreach (RoomInfo room in roomArray)
		{
			if (count >= roomLimit) break;
			ExitGames.Client.Photon.Hashtable hash = room.customProperties;
			if (!CheckRequiredHash(hash)) continue;
			if ((GameDataManager.RoomStatus)hash[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.STATUS)] != GameDataManager.RoomStatus.Active ||
			   room.playerCount >= 4 ||
				CheckEventTime((GameDataManager.QuestType)hash[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.QUEST_TYPE)],
					Convert.ToInt32(hash[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.QUEST_ID)].ToString()),
					Convert.ToInt32(hash[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.DIFFICULTY_ID)].ToString()),
					(GameDataManager.EventType)hash[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.EVENT_TYPE)]) == false ||
				(GameDataManager.EventType)hash[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.EVENT_TYPE)] != GameDataManager.EventType.GuildRaid) continue;
			// Exact string comparison with the room's PASSWORD property. A room with an empty
			// password matches only an empty pass.
			if (hash[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.PASSWORD)].ToString() != pass) continue;
			string questId = hash[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.QUEST_ID)].ToString();
			string difficultyId = hash[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.DIFFICULTY_ID)].ToString();
			if ((GameDataManager.QuestType)hash[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.QUEST_TYPE)] == GameDataManager.QuestType.MULTIQUEST)
			{
				if (CacheManager.MultiQuestMasterData[difficultyId][questId].required_lv > Singleton<UserDataController>.Instance.MultiRankId) { }
			}
			else
			{
				switch ((GameDataManager.EventType)hash[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.EVENT_TYPE)])
				{
					case GameDataManager.EventType.Raid:
						if ((CacheManager.RaidQuestMasterData[questId.ToString()][difficultyId].required_minrank == 0) && (CacheManager.RaidQuestMasterData[questId.ToString()][difficultyId].required_maxrank == 0))
						{
						}
						else
						{
							if ((CacheManager.RaidQuestMasterData[questId.ToString()][difficultyId].required_minrank == 0))
							{
								if (CacheManager.RaidQuestMasterData[questId.ToString()][difficultyId].required_maxrank < Singleton<UserDataController>.Instance.MultiRankId) { }
							}
							else if ((CacheManager.RaidQuestMasterData[questId.ToString()][difficultyId].required_maxrank == 0))
							{
								if (CacheManager.RaidQuestMasterData[questId.ToString()][difficultyId].required_minrank > Singleton<UserDataController>.Instance.MultiRankId) { }
							}
							else
							{
								if (CacheManager.RaidQuestMasterData[questId.ToString()][difficultyId].required_minrank <= Singleton<UserDataController>.Instance.MultiRankId && CacheManager.RaidQuestMasterData[questId.ToString()][difficultyId].required_maxrank < Singleton<UserDataController>.Instance.MultiRankId) { }
							}
						}
						break;

					case GameDataManager.EventType.GuildRaid:
					break;

					default:
						if (CacheManager.EventMultiQuestMasterData[questId.ToString()][difficultyId].required_lv > Singleton<UserDataController>.Instance.MultiRankId) { }
						break;
				}
			}

			// After the password check, only the room rank lock and refine_id can still exclude a
			// room in this loop.
			if ((bool)hash[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.LIMIT_RANK_SWITCH)] && Convert.ToInt32(hash[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.LIMIT_RANK)].ToString()) > Singleton<UserDataController>.Instance.MultiRankId) continue;
            if (refine_id != 0 &&
                CacheManager.DimensionQuestMasterData[hash[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.DIFFICULTY_ID)].ToString()][hash[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.QUEST_ID)].ToString()].id != refine_id ) continue;
			getRoomInfoList.Add(room);
			count++;
		}
		return getRoomInfoList;
	}

	/// <summary>
	/// Second password pass. It appends to getRoomInfoList in place, skips names already present,
	/// and applies CheckReleaseQuest together with the same password, rank lock and refine_id
	/// rules.
	/// </summary>
	List<RoomInfo> GetTermsPassRoomList2(string pass, List<RoomInfo> getRoomInfoList, RoomInfo[] roomArray)
	{
		int count = getRoomInfoList.Count;
		foreach (RoomInfo room in roomArray)
		{
			// The count starts at the size of the first pass, so together both passes never return
			// more than 20 rooms.
			if (count >= roomLimit) break;
			//重複チェック
			bool alreadyListed = false;
			for (int j = 0; j < getRoomInfoList.Count; j++)
			{
				if (getRoomInfoList[j].name == room.name)
				{
					alreadyListed = true;
					break;
				}
			}
			if (alreadyListed) continue;

			ExitGames.Client.Photon.Hashtable hash = room.customProperties;
			if (!CheckRequiredHash(hash)) continue;
			if ((GameDataManager.RoomStatus)hash[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.STATUS)] != GameDataManager.RoomStatus.Active ||
			   room.playerCount >= 4 ||
				CheckReleaseQuest((GameDataManager.QuestType)hash[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.QUEST_TYPE)],
					Convert.ToInt32(hash[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.QUEST_ID)].ToString()),
					Convert.ToInt32(hash[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.DIFFICULTY_ID)].ToString()),
					(GameDataManager.EventType)hash[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.EVENT_TYPE)]) == false ||
				(GameDataManager.EventType)hash[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.EVENT_TYPE)] != GameDataManager.EventType.GuildRaid) continue;
			// Both password passes require an exact match, so the top-up never adds a room with a
			// different password.
			if (hash[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.PASSWORD)].ToString() != pass) continue;
			string questId = hash[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.QUEST_ID)].ToString();
			string difficultyId = hash[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.DIFFICULTY_ID)].ToString();
			if ((GameDataManager.QuestType)hash[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.QUEST_TYPE)] == GameDataManager.QuestType.MULTIQUEST)
			{
				if (CacheManager.MultiQuestMasterData[difficultyId][questId].required_lv > Singleton<UserDataController>.Instance.MultiRankId) { }
			}
			else
			{
				switch ((GameDataManager.EventType)hash[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.EVENT_TYPE)])
				{
					case GameDataManager.EventType.Raid:
						if ((CacheManager.RaidQuestMasterData[questId.ToString()][difficultyId].required_minrank == 0) && (CacheManager.RaidQuestMasterData[questId.ToString()][difficultyId].required_maxrank == 0))
						{
						}
						else
						{
							if ((CacheManager.RaidQuestMasterData[questId.ToString()][difficultyId].required_minrank == 0))
							{
								if (CacheManager.RaidQuestMasterData[questId.ToString()][difficultyId].required_maxrank < Singleton<UserDataController>.Instance.MultiRankId) { }
							}
							else if ((CacheManager.RaidQuestMasterData[questId.ToString()][difficultyId].required_maxrank == 0))
							{
								if (CacheManager.RaidQuestMasterData[questId.ToString()][difficultyId].required_minrank > Singleton<UserDataController>.Instance.MultiRankId) { }
							}
							else
							{
								if (CacheManager.RaidQuestMasterData[questId.ToString()][difficultyId].required_minrank <= Singleton<UserDataController>.Instance.MultiRankId && CacheManager.RaidQuestMasterData[questId.ToString()][difficultyId].required_maxrank < Singleton<UserDataController>.Instance.MultiRankId) { }
							}
						}
						break;

					case GameDataManager.EventType.GuildRaid:
					break;

					default:
						if (CacheManager.EventMultiQuestMasterData[questId.ToString()][difficultyId].required_lv > Singleton<UserDataController>.Instance.MultiRankId) { }
						break;
				}
			}
			if ((bool)hash[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.LIMIT_RANK_SWITCH)] && Convert.ToInt32(hash[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.LIMIT_RANK)].ToString()) > Singleton<UserDataController>.Instance.MultiRankId) continue;
                        if (refine_id != 0 &&
                          CacheManager.DimensionQuestMasterData[hash[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.DIFFICULTY_ID)].ToString()][hash[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.QUEST_ID)].ToString()].id != refine_id ) continue;

			//↑の条件をOKしたらリストに追加
			getRoomInfoList.Add(room);
			count++;
		}
		return getRoomInfoList;
	}

	/// <summary>
	/// Decides whether the player may list or join a room's quest. Event multi quests branch on the
	/// event type and finish with EventTimeManager checks. Every other quest type goes through the
	/// unlock rules in MultiQuestMasterData.
	/// </summary>
	bool CheckReleaseQuest(GameDataManager.QuestType type, int id, int difficulty, GameDataManager.EventType eventType)
	{
		if (type == GameDataManager.QuestType.EVENTMULTIQUEST)
		{
			switch (eventType)
			{
				case GameDataManager.EventType.Raid:
					// Raid uses the same rank window as the list filters. A rank inside the window
					// then needs both CheckRaidEventTime and CheckEventTime to be true.
					if (CacheManager.RaidQuestMasterData[id.ToString()][difficulty.ToString()].required_minrank == 0 && CacheManager.RaidQuestMasterData[id.ToString()][difficulty.ToString()].required_maxrank == 0)
					{
						if (EventTimeManager.CheckRaidEventTime(id, eventType) == true)
						{
							if (EventTimeManager.CheckEventTime(id, eventType) == true) return true;
							return false;
						}
						return false;
					}
					if (CacheManager.RaidQuestMasterData[id.ToString()][difficulty.ToString()].required_minrank == 0)
					{
						if (CacheManager.RaidQuestMasterData[id.ToString()][difficulty.ToString()].required_maxrank < Singleton<UserDataController>.Instance.MultiRankId) return false;
						if (EventTimeManager.CheckRaidEventTime(id, eventType) == true)
						{
							if (EventTimeManager.CheckEventTime(id, eventType) == true) return true;
							return false;
						}
						return false;
					}
					else if (CacheManager.RaidQuestMasterData[id.ToString()][difficulty.ToString()].required_maxrank == 0)
					{
						if (CacheManager.RaidQuestMasterData[id.ToString()][difficulty.ToString()].required_minrank > Singleton<UserDataController>.Instance.MultiRankId) return false;
						if (EventTimeManager.CheckRaidEventTime(id, eventType) == true)
						{
							if (EventTimeManager.CheckEventTime(id, eventType) == true) return true;
							return false;
						}
						return false;
					}
					else
					{
						if (CacheManager.RaidQuestMasterData[id.ToString()][difficulty.ToString()].required_minrank > Singleton<UserDataController>.Instance.MultiRankId || CacheManager.RaidQuestMasterData[id.ToString()][difficulty.ToString()].required_maxrank < Singleton<UserDataController>.Instance.MultiRankId) return false;
						if (EventTimeManager.CheckRaidEventTime(id, eventType) == true)
						{
							if (EventTimeManager.CheckEventTime(id, eventType) == true) return true;
							return false;
						}
						return false;
					}

				// SmallRaid. With no unlock quest, only the two time checks matter. If the player
				// already has a record for this quest, the time checks alone decide. Otherwise the
				// unlock quest must be at least STATUS_CLEAR and the rank at least required_lv
				// before the times are checked, and any other case returns false.
				case GameDataManager.EventType.SmallRaid:
					EventMultiQuestDataModel mD = CacheManager.EventMultiQuestMasterData[id.ToString()][difficulty.ToString()];
					if (mD.unlock_quest_id == 0)
					{
						if (EventTimeManager.CheckRaidEventTime(id, eventType) == true)
						{
							if (EventTimeManager.CheckEventTime(id, eventType) == true) return true;
							return false;
						}
						return false;
					}
					else
					{
						if (Singleton<GameDataManager>.Instance.userEventMultiQuestData.Data.ContainsKey(mD.id.ToString()))
						{
							if (EventTimeManager.CheckRaidEventTime(id, eventType) == true)
							{
								if (EventTimeManager.CheckEventTime(id, eventType) == true) return true;
								return false;
							}
							return false;
						}

						if (Singleton<GameDataManager>.Instance.userEventMultiQuestData.Data.ContainsKey(mD.unlock_quest_id.ToString()))
						{
							if (Singleton<GameDataManager>.Instance.userEventMultiQuestData.Data[mD.unlock_quest_id.ToString()].status >= (int)ConquestList.STATUS.STATUS_CLEAR)
							{
								if (Singleton<UserDataController>.Instance.MultiRankId >= CacheManager.EventMultiQuestMasterData[id.ToString()][difficulty.ToString()].required_lv)
								{
									if (EventTimeManager.CheckRaidEventTime(id, eventType) == true)
									{
										if (EventTimeManager.CheckEventTime(id, eventType) == true) return true;
										return false;
									}
									return false;
								}
							}
						}
						return false;
					}

                case GameDataManager.EventType.GuildRaid:
                // GuildRaid passes difficulty first to RequiredConditions and uses difficulty, not
                // id, as the key for both time checks. Any non-empty condition string rejects the
                // room.
                if (Singleton<GameDataManager>.Instance.userGuildRaidQuestData.RequiredConditions(difficulty, id) != string.Empty) return false;

                if (EventTimeManager.CheckRaidEventTime(difficulty, eventType) == true) {
                    if (EventTimeManager.CheckEventTime(difficulty, eventType) == true) return true;
					return false;
				}
				return false;

				default:

				// Other event types follow the same unlock rules as SmallRaid, but only
				// CheckEventTime is applied, without CheckRaidEventTime.
				EventMultiQuestDataModel data = CacheManager.EventMultiQuestMasterData[id.ToString()][difficulty.ToString()];

				if (data.unlock_quest_id == 0)
				{
						if (EventTimeManager.CheckEventTime(id, eventType) == true) return true;
						return false;
					}
				else
				{
					if (Singleton<GameDataManager>.Instance.userEventMultiQuestData.Data.ContainsKey(data.id.ToString()))
					{
						if (EventTimeManager.CheckEventTime(id, eventType) == true) return true;
						return false;
					}
					if (Singleton<GameDataManager>.Instance.userEventMultiQuestData.Data.ContainsKey(data.unlock_quest_id.ToString()))
					{
						if (Singleton<GameDataManager>.Instance.userEventMultiQuestData.Data[data.unlock_quest_id.ToString()].status >= (int)ConquestList.STATUS.STATUS_CLEAR)
						{
							if (Singleton<UserDataController>.Instance.MultiRankId >= CacheManager.EventMultiQuestMasterData[id.ToString()][difficulty.ToString()].required_lv)
							{
								if (EventTimeManager.CheckEventTime(id, eventType) == true) return true;
								return false;
							}
						}
					}
					return false;
				}
			}
		}
		else
		{
			// Non-event quests. unlock_quest 0 is always open. -1 is open once the player has a
			// record for the quest, or when rank and points both sit exactly at the cap of the
			// difficulty's rank category. Any other value names a quest that must be at least
			// STATUS_CLEAR, with rank at least required_lv.
			if (CacheManager.MultiQuestMasterData[difficulty.ToString()][id.ToString()].unlock_quest == 0)
			{
				return true;
			}
			else if (CacheManager.MultiQuestMasterData[difficulty.ToString()][id.ToString()].unlock_quest == -1)
			{
				if (Singleton<GameDataManager>.Instance.userMultiQuestData.Data.ContainsKey(id.ToString()))
				{
					return true;
				}
				else
				{
					// Both values must match exactly. Example: with limit_lv 10 and 500 points
					// listed for rank 10, only rank 10 with exactly 500 points passes.
					if (Singleton<UserDataController>.Instance.MultiRankId == CacheManager.MultiRankCateoryMasterData[difficulty.ToString()].limit_lv &&
						Singleton<UserDataController>.Instance.Multi_rank_point == CacheManager.MultiRankMasterData[CacheManager.MultiRankCateoryMasterData[difficulty.ToString()].limit_lv.ToString()].point)
					{
						return true;
					}
					return false;
				}
			}
			else
			{
				if (Singleton<GameDataManager>.Instance.userMultiQuestData.Data.ContainsKey(id.ToString()))
				{
					return true;
				}
				else
				{
					// The prerequisite is looked up by the unlock_quest id. If the player has no
					// record of it, the method falls through to false.
					if (Singleton<GameDataManager>.Instance.userMultiQuestData.Data.ContainsKey(CacheManager.MultiQuestMasterData[difficulty.ToString()][id.ToString()].unlock_quest.ToString()))
					{
						if (Singleton<GameDataManager>.Instance.userMultiQuestData.Data[CacheManager.MultiQuestMasterData[difficulty.ToString()][id.ToString()].unlock_quest.ToString()].status >= (int)ConquestList.STATUS.STATUS_CLEAR)
						{
							if (Singleton<UserDataController>.Instance.MultiRankId >= CacheManager.MultiQuestMasterData[difficulty.ToString()][id.ToString()].required_lv)
							{
								return true;
							}
						}
					}
					return false;
				}
			}
		}
	}

	/// <summary>
	/// Time-only version of CheckReleaseQuest, with no unlock or rank checks. Raid and SmallRaid
	/// need both time checks keyed by id, GuildRaid needs both keyed by difficulty, and other
	/// events need only CheckEventTime. Non-event quests always pass.
	/// </summary>
	bool CheckEventTime(GameDataManager.QuestType type, int id, int difficulty, GameDataManager.EventType eventType)
	{
		if (type == GameDataManager.QuestType.EVENTMULTIQUEST)
		{
			switch (eventType)
			{
				case GameDataManager.EventType.Raid:
					if (EventTimeManager.CheckRaidEventTime(id, eventType) == true)
					{
						if (EventTimeManager.CheckEventTime(id, eventType) == true) return true;
						return false;
					}
					return false;

				case GameDataManager.EventType.SmallRaid:
					EventMultiQuestDataModel mD = CacheManager.EventMultiQuestMasterData[id.ToString()][difficulty.ToString()];
					if (EventTimeManager.CheckRaidEventTime(id, eventType) == true)
					{
						if (EventTimeManager.CheckEventTime(id, eventType) == true) return true;
						return false;
					}
					return false;

				case GameDataManager.EventType.GuildRaid:
					if (EventTimeManager.CheckRaidEventTime(difficulty, eventType) == true)
					{
						if (EventTimeManager.CheckEventTime(difficulty, eventType) == true) return true;
						return false;
					}
					return false;

				default:
					EventMultiQuestDataModel data = CacheManager.EventMultiQuestMasterData[id.ToString()][difficulty.ToString()];
					if (EventTimeManager.CheckEventTime(id, eventType) == true) return true;
					return false;
			}
		}
		else
		{
			// Non-event quests have no time window here, so the second list passes accept them on
			// the other conditions alone.
			return true;
		}
	}

	//-------------------------------------------------------------
	//ディメンションクエストのクリア状態を確認して、アイコンを表示
	GameObject CheckDimensionQuestStatus(GuildRaidRoomListObjectController com, int id, int difficulty)
	{
		// Looks up the player's quarter data by id and then by difficulty, and maps the status to
		// an icon on the row. 0 or any unknown status gives no icon, 1 gives the clear icon, and 2
		// gives the complete icon. A missing entry also gives none, and the caller activates
		// whatever object is returned.
		if (Singleton<GameDataManager>.Instance.userGuildRaidQuestData.QuarterData.ContainsKey(id) && Singleton<GameDataManager>.Instance.userGuildRaidQuestData.QuarterData[id].ContainsKey(difficulty))
		{
			switch (Singleton<GameDataManager>.Instance.userGuildRaidQuestData.QuarterData[id][difficulty].status)
			{
				case 0:
					return null;

				case 1:
					//すでにクリアしたけどかけらが残ってる状態
					return com.dimensionClearIcon;

				case 2:
					return com.dimensionCompleteIcon;

				default:
					return null;
			}
		}
		return null;
	}
		//Hashが正常かどうか判断する
	bool CheckRequiredHash(ExitGames.Client.Photon.Hashtable hash)
	{
		// Returns true only when all 20 room property keys are present. It checks only that the
		// keys exist, not the types of their values. Each list builder calls it before reading any
		// property.
		if (hash.ContainsKey(lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.DIFFICULTY_ID)) &&
			hash.ContainsKey(lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.JOB)) &&
			hash.ContainsKey(lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.JOBS)) &&
			hash.ContainsKey(lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.LEADER_UNIT)) &&
			hash.ContainsKey(lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.LIMIT_RANK)) &&
			hash.ContainsKey(lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.STATUS)) &&
			hash.ContainsKey(lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.PASSWORD)) &&
			hash.ContainsKey(lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.QUEST_ID)) &&
			hash.ContainsKey(lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.QUEST_TYPE)) &&
			hash.ContainsKey(lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.ROOM_NAME)) &&
			hash.ContainsKey(lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.USER_NAME)) &&
			hash.ContainsKey(lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.LIMIT_RANK_SWITCH)) &&
			hash.ContainsKey(lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.PARTY_INFOMATION)) &&
			hash.ContainsKey(lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.EVENT_TYPE)) &&
			hash.ContainsKey(lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.FEVER_TIME)) &&
			hash.ContainsKey(lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.USER_IDS)) &&
			hash.ContainsKey(lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.USER_ICON_ID)) &&
			hash.ContainsKey(lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.CREATE_TIME)) &&
			hash.ContainsKey(lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.LEADER_UNIT_SKIN_ID)) &&
			hash.ContainsKey(lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.LEADER_UNIT_AWAKENING)))
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Opens the password popup. It has a four-character field that is normalised when editing
	/// ends, a search button that starts a password search, a cancel button, and a back-key
	/// handler. Each of them closes the popup through its close animation.
	/// </summary>
	void MakeInputPass()
	{
		int test;
		GameObject input = (GameObject)Instantiate(Singleton<GuildRaidController>.Instance.CtrlObj.InputPassPop);
		RectTransform rto = input.GetComponent<RectTransform>();
		rto.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
		rto.localPosition = Vector3.zero;
		rto.localScale = Vector3.one;
		// A zero sizeDelta makes the popup's RectTransform the same size as its anchor area on the
		// canvas.
		rto.sizeDelta = Vector2.zero;
		PopupObjects com = input.GetComponent<PopupObjects>();
		com.titleText.text = "パスワードで検索";
		com.detailText.text = "パスワードを入力して\nルームを探すことができます。";
		com.positiveBtn.transform.FindChild("Text").GetComponent<Text>().text = "検索";
		com.inputFieldFix.transform.FindChild("Placeholder").GetComponent<Text>().text = "4桁の数字を入力してください。";
		// With at most four characters allowed, the length check below passes only for exactly
		// four characters.
		com.inputFieldFix.characterLimit = 4;
		// Editing end. If every character parses as an integer on its own and there are four of
		// them, the text is kept. Otherwise the ConvertToHankaku result is tested the same way. If
		// that also fails, the error popup opens and the field is cleared.
		com.inputFieldFix.onEndEdit.AsObservable()
			.TakeUntilDestroy(input)
			.Subscribe(pass => {
				bool isInt = true;
				for (int j = 0; j < pass.Length; j++)
				{
					if (!int.TryParse(pass[j].ToString(), out test))
					{
						isInt = false;
						break;
					}
				}
				if (pass.Length < 4 || isInt == false)
				{
					// The converted text replaces the field content only when it passes both
					// tests.
					string half = pass.ConvertToHankaku();
					isInt = true;
					for (int j = 0; j < half.Length; j++)
					{
						if (!int.TryParse(half[j].ToString(), out test))
						{
							isInt = false;
							break;
						}
					}
					if (half.Length < 4 || isInt == false)
					{
						Singleton<GuildRaidController>.Instance.CtrlManager.MakePasswardErrorPopup();
						com.inputFieldFix.text = string.Empty;
					}
					else
					{
						com.inputFieldFix.text = half.ToString();
					}
				}
				else
				{
					com.inputFieldFix.text = pass.ToString();
				}
			});

		// A search click maps to the current field text and passes when that text has four
		// characters or does not parse as an integer. First accepts only one click, and a cancel
		// click or the popup's destruction ends the stream.
		com.positiveBtn.OnClickAsObservable()
			.Select(x => com.inputFieldFix.text)
			.Where(x => x.Length == 4 || int.TryParse(x, out test) == false)
			.First()
			.TakeUntil(com.negativeBtn.OnClickAsObservable())
			.TakeUntilDestroy(com)
			.Subscribe(_ => {
				// The back key is disabled and the last back-button entry removed before
				// connecting. It is enabled again only after the close animation has finished and
				// the popup has been destroyed.
				Singleton<BackButtonManager>.Instance.SetEneble(false);
				Singleton<BackButtonManager>.Instance.DeleteLastEvent();
				// Password mode together with a list update makes OnJoinedLobby run updateRoom,
				// which then lists the rooms matching NowPass. isUpdateOptionFlag is false, so
				// IsSearchRoomOption keeps its value.
				isPassward = true;
				IsUpdateList = true;
				NowPass = com.inputFieldFix.text;
				ConnectPhoton("", null, com.inputFieldFix.text, false, false);
				com.closeAnim.WaitBooleanEndEvent("PopupFlag", false, () =>
				{
					Singleton<BackButtonManager>.Instance.SetEneble(true);
					Destroy(input);
				});
			}).AddTo(input);

		// Cancel closes the popup without connecting. TakeUntil on the search click stops this
		// stream once a search has started.
		com.negativeBtn.OnClickAsObservable()
			.First()
			.TakeUntil(com.positiveBtn.OnClickAsObservable())
			.TakeUntilDestroy(com)
			.Subscribe(_ => {
				Singleton<BackButtonManager>.Instance.SetEneble(false);
				Singleton<BackButtonManager>.Instance.DeleteLastEvent();
				com.closeAnim.WaitBooleanEndEvent("PopupFlag", false, () =>
				{
					Singleton<BackButtonManager>.Instance.SetEneble(true);
					Destroy(input);
				});
			}).AddTo(input);
		// The back key closes the popup without searching. The two buttons call DeleteLastEvent,
		// and this handler does not.
		Singleton<BackButtonManager>.Instance.SetEvent(this, () =>
		{
			Singleton<BackButtonManager>.Instance.SetEneble(false);
			com.closeAnim.WaitBooleanEndEvent("PopupFlag", false, () =>
			{
				Singleton<BackButtonManager>.Instance.SetEneble(true);
				Destroy(input);
			});
		}, () => { });
	}

	/// <summary>
	/// Swaps each position with a randomly chosen index and returns the same array, changed in
	/// place. The new order changes which rooms fill the 20 slots.
	/// </summary>
	RoomInfo[] Shuffle(RoomInfo[] deck)
	{
		for (int i = 0; i < deck.Length; i++)
		{
			var temp = deck[i];
			int randomIndex = UnityEngine.Random.Range(0, deck.Length);
			deck[i] = deck[randomIndex];
			deck[randomIndex] = temp;
		}
		return deck;
	}

	//  ここからルーム入室時の処理

	#region ルームの入室・作成成功・失敗時の挙動
	//指定ルームに入室
	public IEnumerator ConnectRoom(string roomName, RoomInfo roominfo, string pass)
	{
		ConnectRoomName = this.name;
		Singleton<GameUIManager>.Instance.ctrlLoading.MakeSmallLoadingWindow(LoadingController.LoadType.Load);
		// The transition sound handle is stored on CtrlObj, and OnJoinedRoom stops it after the
		// scene change starts.
		Singleton<GuildRaidController>.Instance.CtrlObj.Playback = Singleton<CriSoundManager>.Instance.PlaySystemSE(CriSoundModel.SystemSE.MultiTransition);
		//部屋リストの更新はおわり
		while (Singleton<GuildRaidController>.Instance.IsReceivedRoomListUpdate == false)
		{
			yield return 0;
		}
		// Checks the live entry with the target name again. A room whose status is Battle is
		// refused with 99995 unless the current scene is BattleLobby. A room that CheckInRoom
		// rejects gives 99999, which no case handles, so the default branch of the failure handler
		// applies.
		foreach (RoomInfo room in PhotonNetwork.GetRoomList())
		{
			if (room.name == roomName.ToString())
			{
				if ((GameDataManager.RoomStatus)lobbyStr.GetRoomStatus(room.customProperties) != GameDataManager.RoomStatus.Active && lobbyStr.GetRoomStatus(room.customProperties) == RoomStatus.Battle && Singleton<GameSceneManager>.Instance.nowSceneName != SCENE_NAME.BattleLobby)
				{
					object[] code02 = { 99995, "Battle Now" };
					OnPhotonJoinRoomFailed(code02);
					yield break;
				}
				if (CheckInRoom(room, pass) == false)
				{
					object[] code03 = { 99999, "Not In Lobby" };
					OnPhotonJoinRoomFailed(code03);
					yield break;
				}
			}
		}
		// Event rooms must still be within their time windows. Raid and SmallRaid check by quest
		// id, GuildRaid checks by difficulty id with its own codes, and other events check only
		// the event time.
		if (lobbyStr.GetRoomQuestType(roominfo.customProperties) == GameDataManager.QuestType.EVENTMULTIQUEST)
		{
			switch (lobbyStr.GetRoomEventType(roominfo.customProperties))
			{
				case GameDataManager.EventType.Raid:
					if (EventTimeManager.CheckRaidEventTime(lobbyStr.GetRoomQuestID(roominfo.customProperties), lobbyStr.GetRoomEventType(roominfo.customProperties)) == false)
					{
						object[] code02 = { 99998, "Event END" };
						OnPhotonJoinRoomFailed(code02);
						yield break;
					}
					if (EventTimeManager.CheckEventTime(lobbyStr.GetRoomQuestID(roominfo.customProperties), lobbyStr.GetRoomEventType(roominfo.customProperties)) == false)
					{
						object[] code03 = { 99997, "Raid END" };
						OnPhotonJoinRoomFailed(code03);
						yield break;
					}
					break;

				case GameDataManager.EventType.SmallRaid:
					if (EventTimeManager.CheckRaidEventTime(lobbyStr.GetRoomQuestID(roominfo.customProperties), lobbyStr.GetRoomEventType(roominfo.customProperties)) == false)
					{
						object[] code02 = { 99998, "Event END" };
						OnPhotonJoinRoomFailed(code02);
						yield break;
					}
					if (EventTimeManager.CheckEventTime(lobbyStr.GetRoomQuestID(roominfo.customProperties), lobbyStr.GetRoomEventType(roominfo.customProperties)) == false)
					{
						object[] code03 = { 99996, "Small Raid END" };
						OnPhotonJoinRoomFailed(code03);
						yield break;
					}
					break;

				case GameDataManager.EventType.GuildRaid:
					// 99994 for the season makes the end popup send the player back to the Guild
					// scene. 99993 for the quarter only shows the popup.
					if (EventTimeManager.CheckRaidEventTime(lobbyStr.GetRoomDifficultID(roominfo.customProperties), lobbyStr.GetRoomEventType(roominfo.customProperties)) == false)
					{
						object[] code02 = { 99994, "Guild Raid Season END" };
						OnPhotonJoinRoomFailed(code02);
						yield break;
					}
					if (EventTimeManager.CheckEventTime(lobbyStr.GetRoomDifficultID(roominfo.customProperties), lobbyStr.GetRoomEventType(roominfo.customProperties)) == false)
					{
						object[] code03 = { 99993, "Guild Raid Quarter END" };
						OnPhotonJoinRoomFailed(code03);	
						yield break;
					}
					break;

				default:
					if (EventTimeManager.CheckEventTime(lobbyStr.GetRoomQuestID(roominfo.customProperties), lobbyStr.GetRoomEventType(roominfo.customProperties)) == false)
					{
						object[] code02 = { 99998, "Event END" };
						OnPhotonJoinRoomFailed(code02);
						yield break;
					}
					break;
			}
		}
		// Reached only when no check failed. The result arrives through OnJoinedRoom or
		// OnPhotonJoinRoomFailed.
		PhotonNetwork.JoinRoom(roomName);
		yield break;
	}
	//指定ルームに入室成功している
	void OnJoinedRoom()
	{
		// On success it pauses the message queue, clears the back-button entries, stores GuildRaid
		// in lobby_prev_scene_name, and loads BattleLobby.
		if (IsInit == false) return;
		if (Singleton<GameChatManager>.Instance.IsBattleJoinFromChat) return;

		PhotonNetwork.isMessageQueueRunning = false;
		Singleton<BackButtonManager>.Instance.ButtonListClear();
		Singleton<GameDataManager>.Instance.lobby_prev_scene_name = SCENE_NAME.GuildRaid;
		Singleton<GameSceneManager>.Instance.ChangeScene(SCENE_NAME.BattleLobby);
		Singleton<GuildRaidController>.Instance.CtrlObj.Playback.Stop();
	}
	//指定ルームの入室に失敗
	public void OnPhotonJoinRoomFailed(object[] codeAndMsg)
	{
		// Photon calls this on a failed join, and this class also calls it directly with its own
		// codes. The same Init and chat guards apply to both.
		if (IsInit == false) return;
		if (Singleton<GameChatManager>.Instance.IsBattleJoinFromChat) return;

		StartCoroutine(OnPhotonJoinRoomFailedCoroutine(codeAndMsg));
	}

	IEnumerator OnPhotonJoinRoomFailedCoroutine(object[] codeAndMsg)
	{
		// Disconnects first, then stops the playback and closes the loading window, and finally
		// shows a popup chosen by the code.
		if (PhotonNetwork.connectionState == ConnectionState.Connected)
		{
			RoomSetingStatus.isDisconnect = true;
			PhotonNetwork.Disconnect();
			while (PhotonNetwork.connectionState == ConnectionState.Connected) yield return 0;
			RoomSetingStatus.isDisconnect = false;
		}
		Singleton<Guild.GuildObjects>.Instance.Playback.Stop();
		Singleton<GameUIManager>.Instance.ctrlLoading.DestroyLoadingWindow();
		// A null or empty array is treated like an unknown code: the retry-search popup in normal
		// mode, or the full-room popup in password mode.
		if (codeAndMsg == null || codeAndMsg.Length == 0)
		{
			if (isPassward == false)
			{
				MatchRetrySearchRoom();
			}
			else
			{
				MatchMaxRoom();
			}
			yield break;
		}
		// codeAndMsg[0] is compared as a string, so a boxed int and a numeric string both match.
		// 32760 comes from TermsSameRoom, and the 9999x codes that have a case come from
		// ConnectRoom.
		switch (codeAndMsg[0].ToString())
		{
			case "32760": NotMatchRoomPop(); break;
			case "32765":
				if (isPassward == false) MatchRetrySearchRoom();
				else MatchMaxRoom();
				break;

			// In password mode this code is the only one that shows the disbanded-room popup.
			case "32758":
				if (isPassward == false) MatchRetrySearchRoom();
				else MatchDisRoom();
				break;

			case "32764":
				if (isPassward == false) MatchRetrySearchRoom();
				else MatchMaxRoom();
				break;

			case "99993": Singleton<Guild.GuildManager>.Instance.InstanceEventEndPopup(null); break;
			case "99994": Singleton<Guild.GuildManager>.Instance.InstanceEventEndPopup(() => { Singleton<GameSceneManager>.Instance.ChangeScene(SCENE_NAME.Guild); }); break;
			case "99995": NotJoinRoomNowBattlePop(); break;
			case "99996": Singleton<GuildRaidController>.Instance.CtrlManager.MakeSmallRaidEventEndPopup(null); break;
			case "99997": Singleton<GuildRaidController>.Instance.CtrlManager.MakeRaidEventEndPopup(null); break;
			case "99998": Singleton<GuildRaidController>.Instance.CtrlManager.MakeEventEndPopup(null); break;
			default:
				if (isPassward == false) MatchRetrySearchRoom();
				else MatchMaxRoom();
				break;
		}
		Singleton<BackButtonManager>.Instance.SetEneble(true);
	}
	#endregion

	#region 入室に失敗した場合のポップアップ
	//ルームに入室できませんでした。ルーム削除
	void NotJoinRoomPop()
	{
		// OK closes the popup, then leaves password mode and requests a fresh list using the
		// current option flag. The back key only closes it and sets the flags for the next lobby
		// join, without connecting.
		GameObject pop = Singleton<GuildRaidController>.Instance.CtrlManager.MakeNotJoinPopup(Singleton<Config>.Instance.serverConfig.guild_exchange_name + "参加確認", "ルームに入ることができませんでした。\n部屋が解散、または人数がいっぱいです。");

		PopupObjects com = pop.GetComponent<PopupObjects>();
		com.positiveBtn.OnClickAsObservable()
			.First()
			.TakeUntilDestroy(com)
			.Subscribe(_ => {
				Singleton<BackButtonManager>.Instance.SetEneble(false);
				Singleton<BackButtonManager>.Instance.DeleteLastEvent();
				isPassward = false;
				IsUpdateList = true;
				com.closeAnim.WaitBooleanEndEvent("PopupFlag", false, () =>
				{
					Singleton<BackButtonManager>.Instance.SetEneble(true);
					Destroy(pop);
					isPassward = false;
					IsUpdateList = true;
					ConnectPhoton("", null, "", true, IsSearchRoomOption);
				});
			});

		Singleton<BackButtonManager>.Instance.SetEvent(this, () =>
		{
			Singleton<BackButtonManager>.Instance.SetEneble(false);
			isPassward = false;
			IsUpdateList = true;
			com.closeAnim.WaitBooleanEndEvent("PopupFlag", false, () =>
			{
				Singleton<BackButtonManager>.Instance.SetEneble(true);
				Destroy(pop);
			});
		}, SE_NAME.OK_SMALL);
	}

	//バトル中のルームに入ろうとしている
	void NotJoinRoomNowBattlePop()
	{
		// Same flow as the popup above, for a room that is in battle. OK reconnects for a fresh
		// list after the close animation, and the back key only closes the popup.
		GameObject pop = Singleton<GuildRaidController>.Instance.CtrlManager.MakeNotJoinPopup("確認", "このルームは\n現在バトル中です。");

		PopupObjects com = pop.GetComponent<PopupObjects>();
		com.positiveBtn.OnClickAsObservable()
			.First()
			.TakeUntilDestroy(com)
			.Subscribe(_ =>
			{
				Singleton<BackButtonManager>.Instance.SetEneble(false);
				Singleton<BackButtonManager>.Instance.DeleteLastEvent();
				isPassward = false;
				IsUpdateList = true;
				com.closeAnim.WaitBooleanEndEvent("PopupFlag", false, () =>
				{
					Singleton<BackButtonManager>.Instance.SetEneble(true);
					Destroy(pop);
					isPassward = false;
					IsUpdateList = true;
					ConnectPhoton("", null, "", true, IsSearchRoomOption);
				});
			});

		Singleton<BackButtonManager>.Instance.SetEvent(this, () =>
		{
			Singleton<BackButtonManager>.Instance.SetEneble(false);
			isPassward = false;
			IsUpdateList = true;
			com.closeAnim.WaitBooleanEndEvent("PopupFlag", false, () =>
			{
				Singleton<BackButtonManager>.Instance.SetEneble(true);
				Destroy(pop);
			});
		}, SE_NAME.OK_SMALL);
	}

	//ルームが存在しません。 しばらくたってから再度お試しください
	void MatchRetrySearchRoom()
	{
		// Retry popup. OK sets IsTermsSame so that the next lobby join runs TermsSameRoom. Cancel
		// or the back key requests a list refresh and passes the last target, so ConnectRoomName
		// and NowRoomInfo keep their values.
		GameObject pop = Singleton<GuildRaidController>.Instance.CtrlManager.MakeRetrySearchPopup();

		PopupObjects com = pop.GetComponent<PopupObjects>();
		com.positiveBtn.OnClickAsObservable()
			.First()
			.TakeUntil(com.negativeBtn.OnClickAsObservable())
			.TakeUntilDestroy(com)
			.Subscribe(_ => {
				Singleton<BackButtonManager>.Instance.SetEneble(false);
				Singleton<BackButtonManager>.Instance.DeleteLastEvent();
				isPassward = false;
				// OnJoinedLobby checks IsUpdateList before IsTermsSame, so the retry runs only
				// when no list update is pending.
				IsTermsSame = true;
				ConnectPhoton("", null, "", false, false);	//同条件ルームで探し直す・・・
				com.closeAnim.WaitBooleanEndEvent("PopupFlag", false, () =>
				{
					Singleton<BackButtonManager>.Instance.SetEneble(true);
					Destroy(pop);
				});
			});

		com.negativeBtn.OnClickAsObservable()
			.First()
			.TakeUntil(com.positiveBtn.OnClickAsObservable())
			.TakeUntilDestroy(com)
			.Subscribe(_ =>
			{
				Singleton<BackButtonManager>.Instance.SetEneble(false);
				Singleton<BackButtonManager>.Instance.DeleteLastEvent();
				isPassward = false;
				IsUpdateList = true;
				//ルームリスト更新の求めて戻る
				ConnectPhoton(ConnectRoomName, NowRoomInfo, NowPass, false, IsSearchRoomOption);
				com.closeAnim.WaitBooleanEndEvent("PopupFlag", false, () =>
				{
					Singleton<BackButtonManager>.Instance.SetEneble(true);
					Destroy(pop);
				});
			});

		Singleton<BackButtonManager>.Instance.SetEvent(this, () =>
		{
			Singleton<BackButtonManager>.Instance.SetEneble(false);
			isPassward = false;
			IsUpdateList = true;
			//ルームリスト更新の求めて戻る
			ConnectPhoton(ConnectRoomName, NowRoomInfo, NowPass, false, IsSearchRoomOption);
			com.closeAnim.WaitBooleanEndEvent("PopupFlag", false, () =>
			{
				Singleton<BackButtonManager>.Instance.SetEneble(true);
				Destroy(pop);
			});
		}, () => { });
	}

	//部屋の人数がいっぱいで入れません。
	void MatchMaxRoom()
	{
		// Full-room popup. OK and the back key both leave password mode, request a list refresh
		// with the last target and option flag, and close the popup.
		GameObject pop = Singleton<GuildRaidController>.Instance.CtrlManager.MakeMaxRoomPopup();

		PopupObjects com = pop.GetComponent<PopupObjects>();
		com.positiveBtn.OnClickAsObservable()
			.First()
			.TakeUntilDestroy(com)
			.Subscribe(_ => {
				Singleton<BackButtonManager>.Instance.DeleteLastEvent();
				Singleton<BackButtonManager>.Instance.SetEneble(false);
				isPassward = false;
				IsUpdateList = true;
				ConnectPhoton(ConnectRoomName, NowRoomInfo, NowPass, false, IsSearchRoomOption);
				com.closeAnim.WaitBooleanEndEvent("PopupFlag", false, () =>
				{
					Singleton<BackButtonManager>.Instance.SetEneble(true);
					Destroy(pop);
				});
			});

		Singleton<BackButtonManager>.Instance.SetEvent(this, () =>
		{
			Singleton<BackButtonManager>.Instance.SetEneble(false);
			isPassward = false;
			IsUpdateList = true;
			ConnectPhoton(ConnectRoomName, NowRoomInfo, NowPass, false, IsSearchRoomOption);
			com.closeAnim.WaitBooleanEndEvent("PopupFlag", false, () =>
			{
				Singleton<BackButtonManager>.Instance.SetEneble(true);
				Destroy(pop);
			});
		}, SE_NAME.OK_SMALL);
	}

	//部屋は解散中です。
	void MatchDisRoom()
	{
		// Disbanded-room popup. OK and the back key both refresh the list the same way as the
		// full-room popup.
		GameObject pop = Singleton<GuildRaidController>.Instance.CtrlManager.MakeDisRoomPopup();

		PopupObjects com = pop.GetComponent<PopupObjects>();
		com.positiveBtn.OnClickAsObservable()
			.First()
			.TakeUntilDestroy(com)
			.Subscribe(_ => {
				Singleton<BackButtonManager>.Instance.DeleteLastEvent();
				Singleton<BackButtonManager>.Instance.SetEneble(false);
				isPassward = false;
				IsUpdateList = true;
				ConnectPhoton(ConnectRoomName, NowRoomInfo, NowPass, false, IsSearchRoomOption);
				com.closeAnim.WaitBooleanEndEvent("PopupFlag", false, () =>
				{
					Singleton<BackButtonManager>.Instance.SetEneble(true);
					Destroy(pop);
				});
			});

		Singleton<BackButtonManager>.Instance.SetEvent(this, () =>
		{
			Singleton<BackButtonManager>.Instance.SetEneble(false);
			isPassward = false;
			IsUpdateList = true;
			ConnectPhoton(ConnectRoomName, NowRoomInfo, NowPass, false, IsSearchRoomOption);
			com.closeAnim.WaitBooleanEndEvent("PopupFlag", false, () =>
			{
				Singleton<BackButtonManager>.Instance.SetEneble(true);
				Destroy(pop);
			});
		}, SE_NAME.OK_SMALL);
	}

	//指定された条件のルームが存在しません
	void NotMatchRoomPop()
	{
		// No-match popup, shown for the internal code 32760 from TermsSameRoom. OK and the back
		// key both request a list refresh.
		GameObject pop = Singleton<GuildRaidController>.Instance.CtrlManager.MakeNotRoomPopup();

		PopupObjects com = pop.GetComponent<PopupObjects>();
		com.positiveBtn.OnClickAsObservable()
			.First()
			.TakeUntilDestroy(com)
			.Subscribe(_ => {
				Singleton<BackButtonManager>.Instance.SetEneble(false);
				Singleton<BackButtonManager>.Instance.DeleteLastEvent();
				isPassward = false;
				IsUpdateList = true;
				ConnectPhoton(ConnectRoomName, NowRoomInfo, NowPass, false, IsSearchRoomOption);
				com.closeAnim.WaitBooleanEndEvent("PopupFlag", false, () =>
				{
					Singleton<BackButtonManager>.Instance.SetEneble(true);
					Destroy(pop);
				});
			});

		Singleton<BackButtonManager>.Instance.SetEvent(this, () =>
		{
			Singleton<BackButtonManager>.Instance.SetEneble(false);
			isPassward = false;
			IsUpdateList = true;
			ConnectPhoton(ConnectRoomName, NowRoomInfo, NowPass, false, IsSearchRoomOption);
			com.closeAnim.WaitBooleanEndEvent("PopupFlag", false, () =>
			{
				Singleton<BackButtonManager>.Instance.SetEneble(true);
				Destroy(pop);
			});
		}, SE_NAME.OK_SMALL);
	}
	#endregion
	#endregion


	/// <summary>
	/// Used by Init when arriving from an event. It keeps up to 20 open, non-full, passwordless
	/// event multi-quest rooms that pass CheckReleaseQuest and whose event type and quest id match
	/// the event stored in PlayerPrefs, then applies the same rank rules as the same-terms list.
	/// </summary>
	List<RoomInfo> GetSameEventRoomList()
	{
		List<RoomInfo> getRoomInfoList = new List<RoomInfo>();
		//ルームリストを念のためシャッフル
		RoomInfo[] roomArray = Shuffle(PhotonNetwork.GetRoomList());
		int count = 0;

		foreach (RoomInfo room in roomArray)
		{
			if (count >= roomLimit) break;
			ExitGames.Client.Photon.Hashtable hash = room.customProperties;
			if (!CheckRequiredHash(hash)) continue;
			if ((GameDataManager.RoomStatus)hash[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.STATUS)] != GameDataManager.RoomStatus.Active ||
			   room.playerCount >= 4 ||
				hash[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.PASSWORD)].ToString() != string.Empty ||
				CheckReleaseQuest((GameDataManager.QuestType)hash[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.QUEST_TYPE)],
					Convert.ToInt32(hash[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.QUEST_ID)].ToString()),
					Convert.ToInt32(hash[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.DIFFICULTY_ID)].ToString()),
					(GameDataManager.EventType)hash[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.EVENT_TYPE)]) == false) continue;
			// The event id is read again for every room. webview_isRaid 0 takes the event type
			// from EventMasterData, and any other value forces Raid. A missing key reads as 0.
			int webview_eventid = PlayerPrefs.GetInt("webview_event_id");
			GameDataManager.EventType webview_eventtype = GameDataManager.EventType.None;
			if (PlayerPrefs.GetInt("webview_isRaid") == 0)
			{
				webview_eventtype = (GameDataManager.EventType)CacheManager.EventMasterData[webview_eventid.ToString()].event_type;
			}
			else
			{
				webview_eventtype = GameDataManager.EventType.Raid;
			}
			// Convert.ToInt32 on the raw QUEST_ID value accepts either a number or a numeric
			// string.
			if ((GameDataManager.QuestType)hash[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.QUEST_TYPE)] != GameDataManager.QuestType.EVENTMULTIQUEST ||
				webview_eventtype != (GameDataManager.EventType)hash[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.EVENT_TYPE)] ||
				webview_eventid != Convert.ToInt32(hash[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.QUEST_ID)])) continue;

			string filterQuestId = hash[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.QUEST_ID)].ToString();
			string difficultyId = hash[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.DIFFICULTY_ID)].ToString();
			if ((GameDataManager.QuestType)hash[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.QUEST_TYPE)] == GameDataManager.QuestType.MULTIQUEST)
			{
				if (CacheManager.MultiQuestMasterData[difficultyId][filterQuestId].required_lv > Singleton<UserDataController>.Instance.MultiRankId) continue;
			}
			else
			{
				switch ((GameDataManager.EventType)hash[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.EVENT_TYPE)])
				{
					case GameDataManager.EventType.Raid:
						if ((CacheManager.RaidQuestMasterData[filterQuestId.ToString()][difficultyId].required_minrank == 0) && (CacheManager.RaidQuestMasterData[filterQuestId.ToString()][difficultyId].required_maxrank == 0))
						{
						}
						else
						{
							if ((CacheManager.RaidQuestMasterData[filterQuestId.ToString()][difficultyId].required_minrank == 0))
							{
								if (CacheManager.RaidQuestMasterData[filterQuestId.ToString()][difficultyId].required_maxrank < Singleton<UserDataController>.Instance.MultiRankId) continue;
							}
							else if ((CacheManager.RaidQuestMasterData[filterQuestId.ToString()][difficultyId].required_maxrank == 0))
							{
								if (CacheManager.RaidQuestMasterData[filterQuestId.ToString()][difficultyId].required_minrank > Singleton<UserDataController>.Instance.MultiRankId) continue;
							}
							else
							{
								if (CacheManager.RaidQuestMasterData[filterQuestId.ToString()][difficultyId].required_minrank > Singleton<UserDataController>.Instance.MultiRankId || CacheManager.RaidQuestMasterData[filterQuestId.ToString()][difficultyId].required_maxrank < Singleton<UserDataController>.Instance.MultiRankId) continue;
							}
						}
						break;

					case GameDataManager.EventType.GuildRaid:
						// RequiredConditions is given the difficulty id first, in the same order
						// as in CheckReleaseQuest.
						if (Singleton<GameDataManager>.Instance.userGuildRaidQuestData.RequiredConditions(difficultyId.ToInt32(), filterQuestId.ToInt32()) != string.Empty) continue;
					break;

					default:
	                	if (CacheManager.EventMultiQuestMasterData[filterQuestId.ToString()][difficultyId].required_lv > Singleton<UserDataController>.Instance.MultiRankId) continue;
						break;
				}
			}

			// The room rank lock is applied last, the same way as in the other list builders.
			if ((bool)hash[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.LIMIT_RANK_SWITCH)] && Convert.ToInt32(hash[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.LIMIT_RANK)].ToString()) > Singleton<UserDataController>.Instance.MultiRankId) continue;

			getRoomInfoList.Add(room);

			count++;
		}

		return getRoomInfoList;
	}

	/// <summary>
	/// Final check before joining, run against the live room entry. The room must be Active with
	/// fewer than four players, have an empty password or one equal to pass, and pass
	/// CheckReleaseQuest, the quest rank rules and the room rank lock.
	/// </summary>
	bool CheckInRoom(RoomInfo room, string pass)
	{
		ExitGames.Client.Photon.Hashtable hash = room.customProperties;
		// A passwordless room accepts any pass, so a room found by name stays joinable whatever
		// password was entered.
		if ((GameDataManager.RoomStatus)hash[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.STATUS)] != GameDataManager.RoomStatus.Active ||
			   room.playerCount >= 4 ||
				(hash[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.PASSWORD)].ToString() != string.Empty && hash[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.PASSWORD)].ToString() != pass) ||
				CheckReleaseQuest((GameDataManager.QuestType)hash[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.QUEST_TYPE)],
					Convert.ToInt32(hash[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.QUEST_ID)].ToString()),
					Convert.ToInt32(hash[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.DIFFICULTY_ID)].ToString()),
					(GameDataManager.EventType)hash[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.EVENT_TYPE)]) == false) return false;

		string questId = hash[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.QUEST_ID)].ToString();
		string difficultyId = hash[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.DIFFICULTY_ID)].ToString();
		if ((GameDataManager.QuestType)hash[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.QUEST_TYPE)] == GameDataManager.QuestType.MULTIQUEST)
		{
			if (CacheManager.MultiQuestMasterData[difficultyId][questId].required_lv > Singleton<UserDataController>.Instance.MultiRankId) return false;
		}
		else
		{
			switch ((GameDataManager.EventType)hash[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.EVENT_TYPE)])
			{
				case GameDataManager.EventType.Raid:
					if ((CacheManager.RaidQuestMasterData[questId.ToString()][difficultyId].required_minrank == 0) && (CacheManager.RaidQuestMasterData[questId.ToString()][difficultyId].required_maxrank == 0))
					{
					}
					else
					{
						if ((CacheManager.RaidQuestMasterData[questId.ToString()][difficultyId].required_minrank == 0))
						{
							// Same raid rank window as the list filters, but here a miss returns
							// false instead of skipping to the next room.
							if (CacheManager.RaidQuestMasterData[questId.ToString()][difficultyId].required_maxrank < Singleton<UserDataController>.Instance.MultiRankId) return false;
						}
						else if ((CacheManager.RaidQuestMasterData[questId.ToString()][difficultyId].required_maxrank == 0))
						{
							if (CacheManager.RaidQuestMasterData[questId.ToString()][difficultyId].required_minrank > Singleton<UserDataController>.Instance.MultiRankId) return false;
						}
						else
						{
							if (CacheManager.RaidQuestMasterData[questId.ToString()][difficultyId].required_minrank > Singleton<UserDataController>.Instance.MultiRankId || CacheManager.RaidQuestMasterData[questId.ToString()][difficultyId].required_maxrank < Singleton<UserDataController>.Instance.MultiRankId) return false;
						}
					}
					break;

				case GameDataManager.EventType.GuildRaid:
					if (Singleton<GameDataManager>.Instance.userGuildRaidQuestData.RequiredConditions(difficultyId.ToInt32(), questId.ToInt32()) != string.Empty) return false;
				break;

				default:
					if (CacheManager.EventMultiQuestMasterData[questId.ToString()][difficultyId].required_lv > Singleton<UserDataController>.Instance.MultiRankId) return false;
					break;
			}
		}
		if ((bool)hash[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.LIMIT_RANK_SWITCH)] && Convert.ToInt32(hash[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.LIMIT_RANK)].ToString()) > Singleton<UserDataController>.Instance.MultiRankId) return false;

		// Reached only when every check above has passed, so ConnectRoom goes on to the event time
		// checks.
		return true;
	}

	// Use this for initialization
	void Start()
	{
	}

	// Update is called once per frame
	void Update()
	{
	}
}
