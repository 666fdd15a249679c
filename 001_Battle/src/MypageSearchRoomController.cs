/*
 * Lists joinable Photon multiplayer rooms for the event chosen on the my-page screen and moves the
 * player into one of them. Init stores the event ID and type, waits for
 * MypageData.Instance.isReceivedRoomListUpdate to be raised by OnReceivedRoomListUpdate, filters
 * the room list and builds one UI row per room, then disconnects and wires the back, cancel,
 * password and refresh buttons. Every later action (refresh, password search, retry after an
 * error) calls ConnectPhoton and then waits for OnJoinedLobby. That method reads the IsUpdateList
 * and IsTermsSame flags and starts UpdateRoom, TermsSameRoom or ConnectRoom. Join failures, both
 * real and the synthetic codes ConnectRoom and TermsSameRoom build, go through
 * OnPhotonJoinRoomFailed into popups whose buttons set those flags and reconnect. Each Photon
 * callback does nothing before Init or while GameChatManager reports a battle join from chat.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using ExitGames.Client.Photon;
using UniRx;
using Hashtable = ExitGames.Client.Photon.Hashtable;

/// <summary>
/// MonoBehaviour whose Photon callbacks (OnJoinedLobby, OnJoinedRoom, OnPhotonJoinRoomFailed,
/// OnReceivedRoomListUpdate) are invoked on it by method name, which is why those private methods
/// have no callers in this class.
/// </summary>
public class MypageSearchRoomController : MonoBehaviour
{
	/// <summary>ルームに最大で表示する数</summary>
	private const int roomLimit = 20;

	/// <summary>
	/// Created in Init and used for every room-property key lookup, so none of the filter or check
	/// methods can run before Init.
	/// </summary>
	private LobbyString lobbyStr;

	/// <summary>ルームが並ぶリストのコンテンツ</summary>
	public GameObject Content;
	/// <summary>ルームのオブジェ</summary>
	public GameObject RoomListObject;

	/// <summary>パスワードボタン</summary>
	public Button PassSearchBtn;
	/// <summary>更新ボタン</summary>
	public Button UpdateButton;
	/// <summary>スクロールバー</summary>
	public Scrollbar scrollBar;


	/// <summary>マッチしなかった時に表示するオブジェ</summary>
	public GameObject NotMatchRoomLabelObj;

	/// <summary>パスワードから検索した場合</summary>
	private bool isPassward = false;

	/// <summary>繋がるルームの情報を入れて置かないといけない クイック対応用</summary>
	public RoomInfo NowRoomInfo;

	/// <summary>入力したパスワード</summary>
	public string NowPass;

	/// <summary>くりっく対応用 情報更新のしていする</summary>
	private bool IsUpdateList = false;

	/// <summary>パスワード化を行うために空のルームを取得する必要があるか isPasswardを使っているのとかぶっている気がします</summary>
	private bool IsTermsSame = false;

	/// <summary>イベントID</summary>
	private int MyEventID = 0;

	/// <summary>タイプ 例) 常設or降臨</summary>
	private GameDataManager.EventType MyEventType = GameDataManager.EventType.None;

	/// <summary>やめるボタン</summary>
	public Button CancelButton;

	/// <summary>くりっく対応用 情報更新のしていする</summary>
	public string ConnectRoomName = string.Empty;

	/// <summary>くりっく対応用【失敗したかどうかのフラグ】</summary>
	private bool IsInit = false;

	/// <summary>くりっく対応用</summary>
	public int questID { get; set; }

	/// <summary>くりっく対応用</summary>
	public GameDataManager.QuestType questType { get; set; }

	/// <summary>くりっく対応用</summary>
	public long select_unit_id = 0;


	/// <summary>くりっく対応用【呼び出し時に出すようにする】</summary>
	private void OnReceivedRoomListUpdate()
	{
		
		// Raises the shared flag that every coroutine here polls before reading
		// PhotonNetwork.GetRoomList. The flag is lowered in OnJoinedLobby and at the end of
		// MakeRoomList, so a waiting coroutine continues only after a fresh list has arrived.
		if(Singleton<GameChatManager>.Instance.IsBattleJoinFromChat)
		{
			return;
		}

		if(!IsInit)
		{
			return;
		}

		MypageData.Instance.isReceivedRoomListUpdate = true;
	}
	/// <summary>くりっく対応用【呼び出し時に出すようにする】</summary>
	public void Init(int eventID, GameDataManager.EventType type)
	{
		// Set before the coroutine starts so that Photon callbacks fired during the first
		// connection are handled rather than dropped.
		IsInit = true;
		lobbyStr = new LobbyString();


		// Stored for later refreshes; the coroutine itself uses the parameters directly.
		MyEventType = type;

		MyEventID = eventID;
		
		// Runs as a coroutine because it must wait, frame by frame, for the room-list flag and
		// then for the disconnect to finish.
		base.StartCoroutine(InitCoroutine(eventID, type));
	}
	/// <summary>くりっく対応用【呼び出し時に出すようにする】</summary>
	private IEnumerator InitCoroutine(int eventID, GameDataManager.EventType type)
	{
		while(!MypageData.Instance.isReceivedRoomListUpdate) yield return 0;

		// The first listing uses the non-password filter. An empty result clears any old rows and
		// shows the no-match label instead.
		List<RoomInfo> roomList = GetRoomList(eventID, type);


		if(roomList.Count != 0)
		{
			yield return StartCoroutine(MakeRoomList(roomList,string.Empty));
		}
		else
		{
			NotMatchRoom();
		}
		
		// Rooms are browsed while disconnected; every later action reconnects through
		// ConnectPhoton. RoomSetingStatus.isDisconnect stays true until the state leaves Connected
		// and is then lowered.
		if(PhotonNetwork.connectionState == ConnectionState.Connected)
		{
			RoomSetingStatus.isDisconnect = true;
			PhotonNetwork.Disconnect();
			while(PhotonNetwork.connectionState == ConnectionState.Connected) yield return 0;
			RoomSetingStatus.isDisconnect = false;
		}


		//戻るボタンの設定
		Singleton<BackButtonManager>.Instance.SetEvent(this,()=>{

			// The back handler holds isDown true while it rebuilds the multi top screen with the
			// same event ID and type, then destroys this screen.
			Singleton<MypageMultiButtonManager>.Instance.isDown = true;
			Singleton<BackButtonManager>.Instance.UIBackButtonOnOff(false);
			GameObject multi = Singleton<MypageMultiDataManager>.Instance.MakeSceneObjectInCanvas(Singleton<MypageMultiObject>.Instance.MypageMultiTop);
			multi.GetComponent<MypageMultiTopManager>().Init(eventID, type);
			Destroy(this.gameObject);
			Singleton<MypageMultiButtonManager>.Instance.isDown = false;

		},()=>{});

		// やめるボタン
		CancelButton.gameObject.SetActive(true);
		// Cancel clears the back-button stack, lets MypageMultiDataManager check for ending, and
		// destroys this screen.
		Singleton<MypageMultiButtonManager>.Instance.SetButton(this, CancelButton,()=>{

			Singleton<BackButtonManager>.Instance.UIBackButtonOnOff(false);
			Singleton<BackButtonManager>.Instance.ButtonListClear();
			Singleton<MypageMultiDataManager>.Instance.CheckEndApplication();
			Destroy(this.gameObject);
			Singleton<MypageMultiButtonManager>.Instance.isDown = false;

		});


		//パスワードで検索
		Singleton<MypageMultiButtonManager>.Instance.SetButton(this, PassSearchBtn,()=>{
			
			// Opens the password popup; isDown is released right away because the popup manages
			// its own buttons.
			MakeInputPass();
			Singleton<MypageMultiButtonManager>.Instance.isDown = false;
		});
		//部屋を更新
		Singleton<MypageMultiButtonManager>.Instance.SetButton(this, UpdateButton,()=>{
			
			// A refresh uses the normal filter (isPassward false) and has OnJoinedLobby route to
			// UpdateRoom (IsUpdateList true). An empty name and null room info are stored as the
			// target.
			isPassward = false;
			IsUpdateList = true;
			ConnectPhoton(string.Empty,null,string.Empty);
		});
		// The loading window is removed only after the list is built, the disconnect is complete
		// and the buttons are wired.
		Singleton<GameUIManager>.Instance.ctrlLoading.DestroyLoadingWindow();
	}

	/// <summary>
	/// Started by OnJoinedLobby when IsUpdateList was set. It waits for the new room list, then
	/// filters by password or by event depending on isPassward.
	/// </summary>
	private IEnumerator UpdateRoom()
	{
		while(!MypageData.Instance.isReceivedRoomListUpdate) yield return 0;


		List<RoomInfo> updateRoomList = new List<RoomInfo>();

		if(!isPassward)
		{
			updateRoomList = GetRoomList(MyEventID, MyEventType);
		}
		else{
			updateRoomList = GetPassRoomList(NowPass,MyEventID,MyEventType);
		}

		// Rebuilds the rows or shows the no-match label. UpdateRoomList also disconnects and hides
		// the loading window.
		yield return StartCoroutine(UpdateRoomList(updateRoomList,string.Empty));	

		if(PhotonNetwork.connectionState == ConnectionState.Connected)
		{
			RoomSetingStatus.isDisconnect = true;
			PhotonNetwork.Disconnect();
			while(PhotonNetwork.connectionState == ConnectionState.Connected) yield return 0;
			RoomSetingStatus.isDisconnect = false;
			// isDown is released only when a disconnect actually happened here.
			Singleton<MypageMultiButtonManager>.Instance.isDown = false;
		}

	}

	/// <summary>
	/// 部屋が並んでいるリストを更新
	/// </summary>
	private IEnumerator UpdateRoomList(List<RoomInfo> roomList, string pass = "")
	{
		// A small loading window covers the rebuild and is destroyed at the end, after any
		// disconnect.
		Singleton<GameUIManager>.Instance.ctrlLoading.MakeSmallLoadingWindow(LoadingController.LoadType.Load);
		// With zero rooms the old rows are removed and the no-match label is shown; otherwise
		// MakeRoomList hides the label.
		if(roomList.Count != 0)
		{
			yield return StartCoroutine(MakeRoomList(roomList, pass));
		}
		else
		{
			NotMatchRoom();
		}
		if(PhotonNetwork.connectionState == ConnectionState.Connected)
		{
			RoomSetingStatus.isDisconnect = true;
			PhotonNetwork.Disconnect();
			while(PhotonNetwork.connectionState == ConnectionState.Connected) yield return 0;
			RoomSetingStatus.isDisconnect = false;
			// The button lock is released here only if the connection was still up.
			Singleton<MypageMultiButtonManager>.Instance.isDown = false;
		}
		Singleton<GameUIManager>.Instance.ctrlLoading.DestroyLoadingWindow();
	}

	/// <summary>
	/// くりっく対応用【呼び出し時に出すようにする】
	/// ルームに入れなかった場合のエラー
	/// </summary>
	public void OnPhotonJoinRoomFailed(object[] codeAndMsg)
	{
		// Photon calls this on a failed join. TermsSameRoom and ConnectRoom also call it directly
		// with a two-element array holding an int code and a text, so the same popups cover both
		// cases.
		if(!IsInit)
		{
			return;
		}
		
		if(Singleton<GameChatManager>.Instance.IsBattleJoinFromChat)
		{
			return;
		}
		// Deferred to a coroutine so the disconnect can be awaited before any popup appears.
		StartCoroutine(OnPhotonJoinRoomFailedCoroutine(codeAndMsg));
	}
	/// <summary>くりっく対応用【呼び出し時に出すようにする】</summary>
	private IEnumerator OnPhotonJoinRoomFailedCoroutine(object[] codeAndMsg)
	{
		// Disconnects first, so that the popup buttons can reconnect cleanly through
		// ConnectPhoton.
		if(PhotonNetwork.connectionState == ConnectionState.Connected)
		{
			RoomSetingStatus.isDisconnect = true;
			PhotonNetwork.Disconnect();
			while(PhotonNetwork.connectionState == ConnectionState.Connected) yield return 0;
			RoomSetingStatus.isDisconnect = false;

		}
		// Stops the transition sound that ConnectRoom started before attempting the join.
		Singleton<MypageMultiObject>.Instance.Playback.Stop();

		Singleton<GameUIManager>.Instance.ctrlLoading.DestroyLoadingWindow();
		// A missing or empty code array is treated like an unknown error: retry search in normal
		// mode, "full" popup in password mode.
		if(codeAndMsg == null || codeAndMsg.Length == 0)
		{

			if(!isPassward)
			{
				MatchRetrySearchRoom();
			}
			else
			{
				MatchMaxRoom();
			}
			yield break;
		}

		//エラー処理
		switch(codeAndMsg[0].ToString())
		{
		//マッチしない
		case "32760":
			// Codes are compared as strings; an int code such as 32760 from TermsSameRoom becomes
			// "32760" through ToString and lands here, showing the no-room popup whose button
			// refreshes the list.
			NotMatchRoomPop();
			break;
			//部屋に入室が失敗 条件クリアしていない
		case "32765":	

			// In normal mode the player is offered a search for a room with the same conditions;
			// in password mode a retry makes no sense, so the "full" popup is shown instead.
			if(!isPassward)
			{
				MatchRetrySearchRoom();
			}
			else
			{
				MatchMaxRoom();
			}
			break;
			//部屋に入室が失敗 部屋が存在していない
		case "32758":	

			if(!isPassward)
			{
				MatchRetrySearchRoom();
			}
			else
			{
				// In password mode a room that no longer exists gets its own popup.
				MatchDisRoom();
			}

			break;
			//部屋に入室が失敗 部屋の定員以上が入った時
		case "32764":	
			// Same split as the other join failures: retry search in normal mode, "full" popup in
			// password mode.
			if(!isPassward)
			{
				MatchRetrySearchRoom();
			}
			else
			{
				MatchMaxRoom();
			}
			break;
		case "99996": // バトル時間切れ(小レイド)
			// Codes 99996, 99997 and 99998 are only produced by ConnectRoom's event-time checks.
			// They show an event-ended popup instead of offering a retry.
			Singleton<MypageMultiDataManager>.Instance.MakeSmallRaidEventEndPopup();
			break;
		case "99997":	// バトル時間切れ(イベント)
			Singleton<MypageMultiDataManager>.Instance.MakeEventEndPopup();
			break;
		case "99998":	// バトル時間切れ(レイド)
			Singleton<MypageMultiDataManager>.Instance.MakeRaidEventEndPopup();
			break;
			//想定外のエラー
		default:

			// Also reached by 99999, which ConnectRoom sends when CheckInRoom rejects the target
			// room.
			if(!isPassward)
			{
				MatchRetrySearchRoom();
			}
			else
			{
				MatchMaxRoom();
			}

			break;

		}
		// The back button is re-enabled after the popup is up; each popup has also replaced the
		// back handler with its own.
		Singleton<BackButtonManager>.Instance.SetEneble(true);
	}

	/// <summary>
	/// くりっく対応用
	/// 部屋に入る
	/// </summary>
	public void ConnectPhoton(string roomName, RoomInfo roominfo,string pass)
	{
		// Stores the target so that OnJoinedLobby and the error popups can read it later. The
		// IsUpdateList, IsTermsSame and isPassward flags must be set before this call, because
		// OnJoinedLobby decides the next step from them.
		ConnectRoomName = roomName;
		NowRoomInfo = roominfo;
		NowPass = pass;
		// The loading window stays until a list rebuild, a failure handler or a scene change
		// removes it.
		Singleton<GameUIManager>.Instance.ctrlLoading.MakeSmallLoadingWindow(LoadingController.LoadType.Load);
		PhotonSingleton<PhotonManager>.Instance.Connect();
	}
	/// <summary>
	/// くりっく対応用
	/// ロビー入室
	/// </summary>
	private void OnJoinedLobby()
	{
		
		// Ignored before Init and during a battle join from chat, so this screen does not react to
		// lobby joins it did not start.
		if(!IsInit)
		{
			return;
		}
		
		if(Singleton<GameChatManager>.Instance.IsBattleJoinFromChat)
		{
			return;
		}
		// Resumes Photon message dispatch; OnJoinedRoom pauses it again just before the scene
		// change.
		PhotonNetwork.isMessageQueueRunning = true;
		
		// Set on every lobby join so they are in place before any JoinRoom call.
		PhotonNetwork.autoCleanUpPlayerObjects = false;
		PhotonNetwork.automaticallySyncScene = false;

		// The player is re-initialised with the selected unit and the current event type before
		// any room work.
		Singleton<MypageMultiDataManager>.Instance.InitPlayer(select_unit_id,MyEventType);

		//２回目以前の検索の時に切った時に使われるととかあるので初期化
		MypageData.Instance.isReceivedRoomListUpdate = false;


		// Routing order: IsUpdateList first (refresh), then IsTermsSame (same-condition search),
		// otherwise a direct join of the room stored by ConnectPhoton. Each flag is cleared only
		// when its branch runs.
		if(!IsUpdateList)
		{
			//条件が同じものを探す
			if(!IsTermsSame)
			{
				// Direct join path; NowRoomInfo must be non-null here because ConnectRoom reads
				// its properties.
				StartCoroutine(ConnectRoom(ConnectRoomName,NowRoomInfo,NowPass));
			}
			else
			{
				IsTermsSame = false;
				StartCoroutine(TermsSameRoom());
			}
		}
		else
		{
			IsUpdateList = false;
			StartCoroutine(UpdateRoom());
		}
		
	}

	/// <summary>
	/// くりっく対応用
	/// 条件が同じルームにマッチ
	/// </summary>
	private IEnumerator TermsSameRoom()
	{
		while(!MypageData.Instance.isReceivedRoomListUpdate) yield return 0;
		// Matches the quest stored in questID and questType, excluding the room named in
		// ConnectRoomName.
		List<RoomInfo> roomList = GetTermsSameRoomList(questID,questType,ConnectRoomName);


		// The index is drawn before the count check; with zero rooms Random.Range(0, 0) returns 0
		// but the index is not used.
		int random = Random.Range(0, roomList.Count);
		if(roomList.Count > 0)
		{
			// Joins one matching room chosen at random, with no password.
			StartCoroutine(ConnectRoom(roomList[random].name,roomList[random],string.Empty));
		}
		else
		{
			// No candidate builds the synthetic 32760 code, so the failure handler shows the
			// no-room popup.
			object[] code = new object[2];
			code[0] = 32760;
			code[1] = "No Match Room";
			OnPhotonJoinRoomFailed(code);
		}
	}
	/// <summary>
	/// くりっく対応用
	/// ルームに入る
	/// </summary>
	public IEnumerator ConnectRoom(string roomName, RoomInfo roominfo, string pass)
	{
		// ConnectRoomName now holds this GameObject's name, not the joined room's name;
		// GetTermsSameRoomList compares rooms against this value.
		ConnectRoomName = this.name;

		Singleton<GameUIManager>.Instance.ctrlLoading.MakeSmallLoadingWindow(LoadingController.LoadType.Load);
		// The sound handle is kept in MypageMultiObject so that the failure handler and
		// OnJoinedRoom can stop it.
		Singleton<MypageMultiObject>.Instance.Playback = Singleton<CriSoundManager>.Instance.PlaySystemSE(CriSoundModel.SystemSE.MultiTransition);

		while(!MypageData.Instance.isReceivedRoomListUpdate) yield return 0;


		// Re-checks the target against the current list just before joining, since its status,
		// player count or password may have changed. A room missing from the list is not rejected
		// here; the JoinRoom call then reports the failure.
		foreach(RoomInfo room in PhotonNetwork.GetRoomList())
		{
			if(room.name == roomName.ToString() && !CheckInRoom(room,pass))
			{
				object[] code = new object[2];
				code[0] = 99999;
				code[1] = "Not In Lobby";
				OnPhotonJoinRoomFailed(code);
				yield break;
			}
		}

		// roominfo must be non-null, since its properties decide the event-time checks below.
		Hashtable getProps = roominfo.customProperties;

		//イベントかどうかを検出 レイドかどうか 失敗したら戻る
		if(lobbyStr.GetRoomQuestType(getProps) == GameDataManager.QuestType.EVENTMULTIQUEST)
		{
			// Raid and SmallRaid rooms must pass both the raid-time and the event-time check;
			// other event types need only the event-time check. Each failure sends its own code to
			// OnPhotonJoinRoomFailed, whose switch picks the matching end popup.
			switch(lobbyStr.GetRoomEventType(getProps))
			{
			case GameDataManager.EventType.Raid:
				if(!EventTimeManager.CheckRaidEventTime(lobbyStr.GetRoomQuestID(getProps), lobbyStr.GetRoomEventType(getProps)))
				{
					object[] code = new object[2];
					code[0] = 99998;
					code[1] = "Event END";
					OnPhotonJoinRoomFailed(code);
					yield break;
				}
				if(!EventTimeManager.CheckEventTime(lobbyStr.GetRoomQuestID(getProps), lobbyStr.GetRoomEventType(getProps)))
				{
					object[] code = new object[2];
					code[0] = 99997;
					code[1] = "Raid END";
					OnPhotonJoinRoomFailed(code);
					yield break;
				}
				
				break;
			case GameDataManager.EventType.SmallRaid:
				if(!EventTimeManager.CheckRaidEventTime(lobbyStr.GetRoomQuestID(getProps), lobbyStr.GetRoomEventType(getProps)))
				{
					object[] code = new object[2];
					code[0] = 99998;
					code[1] = "Event END";
					OnPhotonJoinRoomFailed(code);
					yield break;
				}
				if(!EventTimeManager.CheckEventTime(lobbyStr.GetRoomQuestID(getProps), lobbyStr.GetRoomEventType(getProps)))
				{
					object[] code = new object[2];
					code[0] = 99996;
					code[1] = "Small Raid END";
					OnPhotonJoinRoomFailed(code);
					yield break;
				}
				
				break;
			default:
				if(!EventTimeManager.CheckEventTime(lobbyStr.GetRoomQuestID(getProps), lobbyStr.GetRoomEventType(getProps)))
				{
					object[] code = new object[2];
					code[0] = 99998;
					code[1] = "Event END";
					OnPhotonJoinRoomFailed(code);
					yield break;
				}
				break;
			}
			
		}

		// The outcome arrives through OnJoinedRoom or OnPhotonJoinRoomFailed.
		PhotonNetwork.JoinRoom(roomName);
	}
	/// <summary>
	/// くりっく対応用
	/// ルームに入室したら
	/// </summary>
	private void OnJoinedRoom()
	{
		// Same gating as OnJoinedLobby.
		if(!IsInit)
		{
			return;
		}
		
		if(Singleton<GameChatManager>.Instance.IsBattleJoinFromChat)
		{
			return;
		}
		// Photon message dispatch is paused so that room messages are held until the BattleLobby
		// scene is ready.
		PhotonNetwork.isMessageQueueRunning = false;

		Singleton<BackButtonManager>.Instance.ButtonListClear();

		// Records the my-page as the scene to return to from the battle lobby, before the scene
		// change begins.
		Singleton<GameDataManager>.Instance.lobby_prev_scene_name = SCENE_NAME.Mypage;
		Singleton<GameSceneManager>.Instance.ChangeScene(SCENE_NAME.BattleLobby);
		// Stops the transition sound started in ConnectRoom.
		Singleton<MypageMultiObject>.Instance.Playback.Stop();
	}

	/// <summary>
	/// ルームに入る事が出来るか検査する
	/// </summary>
	/// <param name="room"></param>
	/// <returns></returns>
	private bool CheckInRoom(RoomInfo room, string pass)
	{
		// The casts below assume the room carries every property CheckRequiredHash looks for; a
		// missing key yields null and the unboxing cast throws. Checks run in order: event type
		// equals MyEventType, status 0, fewer than 4 players, password, quest release, rank
		// window, then limit rank.
		Hashtable getProps = room.customProperties;

		//契約したタイプ EventType
		if((int)getProps[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.EVENT_TYPE)] != (int)MyEventType) return false;

		//部屋の入室可能かどうか
		if((int)getProps[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.STATUS)] != 0) return false;

		//部屋の定員
		if(room.playerCount >= 4) return false;

		//パスワードがかかっている場合はパスワードが違ったら入れない
		if((getProps[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.PASSWORD)]).ToString() != string.Empty)
		{
			// An empty room password accepts any input; otherwise the text must match exactly,
			// e.g. a room password "1234" rejects an empty pass.
			if((getProps[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.PASSWORD)]).ToString() != pass) return false;
		}

		//クエストが存在しているか
		if(!CheckReleaseQuest((GameDataManager.QuestType)(int)getProps[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.QUEST_TYPE)],System.Convert.ToInt32((getProps[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.QUEST_ID)]).ToString()),System.Convert.ToInt32((getProps[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.DIFFICULTY_ID)]).ToString()),(GameDataManager.EventType)(int)getProps[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.EVENT_TYPE)])) return false;


		//魔器のｍランクを満たした場合
		string QuestId = (getProps[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.QUEST_ID)]).ToString();
		// Both IDs are kept as strings because the master-data tables are keyed by strings.
		string DifficultyId = (getProps[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.DIFFICULTY_ID)]).ToString();

		// For quest type value 3 the master table is indexed difficulty first, then quest; the
		// raid and event tables below are indexed quest first, then difficulty.
		if((int)getProps[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.QUEST_TYPE)] == 3)
		{
			if(CacheManager.MultiQuestMasterData[DifficultyId][QuestId].required_lv > Singleton<UserDataController>.Instance.MultiRankId)
			{
				return false;
			}
		}
		else
		{
			switch((GameDataManager.EventType)(int)getProps[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.EVENT_TYPE)])
			{
			case GameDataManager.EventType.Raid:
				// A zero bound means that side of the rank window is open. For example, min 5 and
				// max 0 rejects rank 3; min 0 and max 10 rejects rank 12; min 5 and max 10 accepts
				// rank 7; both 0 accepts any rank.
				if(CacheManager.RaidQuestMasterData[QuestId.ToString()][DifficultyId].required_minrank == 0
				   &&  CacheManager.RaidQuestMasterData[QuestId.ToString()][DifficultyId].required_maxrank == 0)
				{
					
				}
				else if(CacheManager.RaidQuestMasterData[QuestId.ToString()][DifficultyId].required_minrank == 0)
				{
					if(CacheManager.RaidQuestMasterData[QuestId.ToString()][DifficultyId].required_maxrank < Singleton<UserDataController>.Instance.MultiRankId)
					{
						return false;
					}
				}
				else if(CacheManager.RaidQuestMasterData[QuestId.ToString()][DifficultyId].required_maxrank == 0)
				{
					if(CacheManager.RaidQuestMasterData[QuestId.ToString()][DifficultyId].required_minrank > Singleton<UserDataController>.Instance.MultiRankId)
					{
						return false;
					}
				}
				else if(CacheManager.RaidQuestMasterData[QuestId.ToString()][DifficultyId].required_minrank > Singleton<UserDataController>.Instance.MultiRankId || 
				        CacheManager.RaidQuestMasterData[QuestId.ToString()][DifficultyId].required_maxrank < Singleton<UserDataController>.Instance.MultiRankId)
				{
					return false;
				}
				break;
			default:
				// Non-raid event quests only require the player's multi rank to be at least
				// required_lv.
				if(CacheManager.EventMultiQuestMasterData[QuestId.ToString()][DifficultyId].required_lv > Singleton<UserDataController>.Instance.MultiRankId)
				{
					return false;
				}
				break;
			}
		}
		//ランク制限なしだったら制限を見ない
		if((bool)getProps[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.LIMIT_RANK_SWITCH)])
		{
			// Checked only when the room's switch is on. For example, a limit of 20 rejects a
			// player of rank 15.
			int limitrank = System.Convert.ToInt32((getProps[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.LIMIT_RANK)]).ToString());
			if(limitrank > Singleton<UserDataController>.Instance.MultiRankId)
			{
				return false;
			}
		}
			

		// All checks passed; ConnectRoom goes on to the event-time checks.
		return true;
	}



	/// <summary>
	/// 部屋をリストに作る
	/// </summary>
	private IEnumerator MakeRoomList(List<RoomInfo> roomList, string pass)
	{
		// Resets the scrollbar to its value-1 end before the rows are rebuilt.
		scrollBar.value = 1;


		// Hides the no-match label that NotMatchRoom may have shown.
		NotMatchRoomLabelObj.SetActive(false);


		//１度以前に作ったオブジェを削除
		foreach(Transform go in Content.transform.GetComponentsInChildren<Transform>())
		{
			// GetComponentsInChildren includes the container's own transform, which is skipped by
			// its name. The container object must therefore be named "Content", or it would be
			// destroyed along with its rows.
			if(go.name == "Content") continue;
			Destroy(go.gameObject);
		}

		//内容を作る
		for(int i = 0; i < roomList.Count; i++)
		{
			// SetParent keeps world position by default, so local position and scale are reset
			// after parenting.
			GameObject temp = Instantiate(RoomListObject) as GameObject;
			RectTransform tempRec = temp.GetComponent<RectTransform>();
			tempRec.SetParent(Content.transform);
			tempRec.localPosition = Vector3.zero;
			tempRec.localScale = Vector3.one;

			MypageRoomListObjectController com = temp.GetComponent<MypageRoomListObjectController>();
			// roomInfo is assigned before Init so the row can read it during initialisation; this
			// controller and the password are handed over for the row's own join.
			com.roomInfo = roomList[i];
			com.Init(this,pass);

			GameObject statusIcon = null;
			// Picks a clear or complete icon from the player's quest records. Normal multi quests
			// are looked up by quest ID, event quests by difficulty ID, and Raid event rooms get
			// no icon.
			switch((GameDataManager.QuestType)(int)roomList[i].customProperties[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.QUEST_TYPE)])
			{
			case GameDataManager.QuestType.MULTIQUEST:
				statusIcon = CheckMultiQuestStatus(com,System.Convert.ToInt32((roomList[i].customProperties[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.QUEST_ID)]).ToString()));
				if(statusIcon != null)
				{
					statusIcon.SetActive(true);
				}

				break;

			case GameDataManager.QuestType.EVENTMULTIQUEST:
				if(lobbyStr.GetRoomEventType(com.roomInfo.customProperties) == GameDataManager.EventType.Raid)
				{

				}
				else
				{
					statusIcon = CheckEventMultiQuestStatus(com,System.Convert.ToInt32((roomList[i].customProperties[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.DIFFICULTY_ID)]).ToString()));
					if(statusIcon != null)
					{
						statusIcon.SetActive(true);
					}
				}
				break;
			}

			// Builds one row per frame, so a full list of 20 rooms takes 20 frames.
			yield return 0;
		}


		// Lowered so that the next wait needs a fresh room-list update.
		MypageData.Instance.isReceivedRoomListUpdate = false;

	}

	/// <summary>
	/// Looks up the player's record for the quest ID: status 1 gives the clear icon, status 2 the
	/// complete icon; status 0, any other status or a missing record gives null, so no icon is
	/// shown.
	/// </summary>
	private GameObject CheckMultiQuestStatus(MypageRoomListObjectController com, int id)
	{
		
		if(Singleton<GameDataManager>.Instance.userMultiQuestData.Data.ContainsKey(id.ToString()))
		{

			switch(Singleton<GameDataManager>.Instance.userMultiQuestData.Data[id.ToString()].status)
			{
			case 0:
				return null;
			case 1:
				return com.multiClearIcon;
			case 2:
				return com.multiCompleteIcon;
			default:
				return null;
				
			}
		}
		else
		{
			return null;
		}
	}

	/// <summary>
	/// Same mapping as CheckMultiQuestStatus but using event records and the row's event icons. The
	/// caller passes the room's difficulty ID as the key.
	/// </summary>
	private GameObject CheckEventMultiQuestStatus(MypageRoomListObjectController com, int id)
	{
		
		if(Singleton<GameDataManager>.Instance.userEventMultiQuestData.Data.ContainsKey(id.ToString()))
		{
			
			switch(Singleton<GameDataManager>.Instance.userEventMultiQuestData.Data[id.ToString()].status)
			{
			case 0:
				return null;
			case 1:
				return com.eventClearIcon;
			case 2:
				return com.eventCompleteIcon;
			default:
				return null;
				
			}
		}
		else
		{
			return null;
		}
	}

	/// <summary>
	/// Removes every row except the container itself, which is identified by the name "Content",
	/// and then shows the label.
	/// </summary>
	private void NotMatchRoom()
	{
		//１度以前に作ったオブジェを削除
		foreach(Transform go in Content.transform.GetComponentsInChildren<Transform>())
		{
			if(go.name == "Content") continue;
			Destroy(go.gameObject);
		}

		NotMatchRoomLabelObj.SetActive(true);
	}
	
	/// <summary>
	/// 部屋の情報を取得
	/// </summary>
	private List<RoomInfo> GetRoomList(int eventID, GameDataManager.EventType type)
	{
		// Works on a shuffled copy of the list, so each refresh shows a different subset of up to
		// 20 rooms when more qualify.
		List<RoomInfo> newList = new List<RoomInfo>();
		RoomInfo[] roomArray = Shuffle(PhotonNetwork.GetRoomList());

		int loopCount = 0;
	
		foreach (var room in roomArray)
		{
			
			// The limit counts accepted rooms, not scanned ones, so the loop may read the whole
			// list before reaching 20.
			if(loopCount >= roomLimit)
			{
				break;
			}

			// CheckRequiredHash runs before any property is cast, so the casts below never meet a
			// missing key.
			Hashtable getProps = room.customProperties;
			
			//部屋の条件が入っていないものはエラーを起こす
			if(!CheckRequiredHash(getProps))
			{
				continue;
			}

			//部屋の入室可能かどうか
			if((int)getProps[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.STATUS)] != 0) continue;

			//部屋の定員
			if(room.playerCount >= 4) continue;

			//パスワードがかかっているかどうか
			if(((getProps[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.PASSWORD)]).ToString() != string.Empty)) continue;

			//クエストが存在しているか
			if(!CheckReleaseQuest((GameDataManager.QuestType)(int)getProps[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.QUEST_TYPE)],System.Convert.ToInt32((getProps[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.QUEST_ID)]).ToString()),System.Convert.ToInt32((getProps[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.DIFFICULTY_ID)]).ToString()),(GameDataManager.EventType)(int)getProps[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.EVENT_TYPE)])) continue;

			//ショートカットバグ対応
			if((int)getProps[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.EVENT_TYPE)] == 2000) continue;


			//クエストがイベント、契約タイプイベントならば通す
			if((int)getProps[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.QUEST_TYPE)] == 4 && (int)type == (int)getProps[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.EVENT_TYPE)] && System.Convert.ToInt32((getProps[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.QUEST_ID)])) == eventID)
			{
				// Reached only by rooms whose quest type value is 4, whose event type equals the
				// requested type, and whose quest ID property equals eventID. Any room outside
				// that event is skipped without being counted.
				string QuestId = (getProps[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.QUEST_ID)]).ToString();
				string DifficultyId = (getProps[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.DIFFICULTY_ID)]).ToString();

				switch((GameDataManager.EventType)(int)getProps[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.EVENT_TYPE)])
				{
				// Same open-bound rank window as CheckInRoom: a zero bound means no limit on that
				// side.
				case GameDataManager.EventType.Raid:
					if(CacheManager.RaidQuestMasterData[QuestId.ToString()][DifficultyId].required_minrank == 0
					   &&  CacheManager.RaidQuestMasterData[QuestId.ToString()][DifficultyId].required_maxrank == 0)
					{
						
					}
					else if(CacheManager.RaidQuestMasterData[QuestId.ToString()][DifficultyId].required_minrank == 0)
					{
						if(CacheManager.RaidQuestMasterData[QuestId.ToString()][DifficultyId].required_maxrank < Singleton<UserDataController>.Instance.MultiRankId)
						{
							continue;
						}
					}
					else if(CacheManager.RaidQuestMasterData[QuestId.ToString()][DifficultyId].required_maxrank == 0)
					{
						if(CacheManager.RaidQuestMasterData[QuestId.ToString()][DifficultyId].required_minrank > Singleton<UserDataController>.Instance.MultiRankId)
						{
							continue;
						}
					}
					else if(CacheManager.RaidQuestMasterData[QuestId.ToString()][DifficultyId].required_minrank > Singleton<UserDataController>.Instance.MultiRankId || 
					        CacheManager.RaidQuestMasterData[QuestId.ToString()][DifficultyId].required_maxrank < Singleton<UserDataController>.Instance.MultiRankId)
					{
						continue;
					}
					break;
				// SmallRaid shares the default required_lv check.
				case GameDataManager.EventType.SmallRaid:
				default:
					if(CacheManager.EventMultiQuestMasterData[QuestId.ToString()][DifficultyId].required_lv > Singleton<UserDataController>.Instance.MultiRankId)
					{
						continue;
					}
					break;
				}

				//ランク制限なしだったら制限を見ない
				if((bool)getProps[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.LIMIT_RANK_SWITCH)])
				{
					// Applied only when the room's limit switch is on; the player's rank must
					// reach the room's limit.
					int limitrank = System.Convert.ToInt32((getProps[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.LIMIT_RANK)]).ToString());
					if(limitrank > Singleton<UserDataController>.Instance.MultiRankId)
					{
						continue;
					}
				}
				// リスト作成
				newList.Add(room);
				// Only accepted rooms advance the count checked against roomLimit.
				loopCount++;
			}
		}
		
		return newList;
	}

	/// <summary>
	/// パスワードでの部屋を取得
	/// </summary>
	private List<RoomInfo> GetPassRoomList(string pass, int eventID, GameDataManager.EventType type)
	{
		// Same pipeline as GetRoomList, but the room password must equal the typed text exactly,
		// so a room with an empty password never matches a 4-digit search. This filter has no
		// event-type skip check.
		List<RoomInfo> newList = new List<RoomInfo>();


		RoomInfo[] roomArray = Shuffle(PhotonNetwork.GetRoomList());

		int loopCount = 0;

		foreach (var room in roomArray)
		{
			
			if(loopCount >= roomLimit)
			{
				break;
			}


			Hashtable getProps = room.customProperties;
			
			
			
			//部屋の条件が入っていないものはエラーを起こす
			if(!CheckRequiredHash(getProps))
			{
				continue;
			}

			//部屋の入室可能かどうか
			if((int)getProps[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.STATUS)] != 0) continue;
			
			//部屋の定員
			if(room.playerCount >= 4) continue;
			

			//クエストが存在しているか
			if(!CheckReleaseQuest((GameDataManager.QuestType)(int)getProps[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.QUEST_TYPE)],System.Convert.ToInt32((getProps[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.QUEST_ID)]).ToString()),System.Convert.ToInt32((getProps[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.DIFFICULTY_ID)]).ToString()),(GameDataManager.EventType)(int)getProps[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.EVENT_TYPE)])) continue;
			
			//パスワードがかかっているかどうか
			if(((getProps[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.PASSWORD)]).ToString() != pass)) continue;
			
			
			//クエストがイベント
			if((int)getProps[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.QUEST_TYPE)] == 4 && (int)type == (int)getProps[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.EVENT_TYPE)] && System.Convert.ToInt32((getProps[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.QUEST_ID)])) == eventID)
			{
				string QuestId = (getProps[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.QUEST_ID)]).ToString();
				string DifficultyId = (getProps[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.DIFFICULTY_ID)]).ToString();
				// Unlike GetRoomList, SmallRaid has no case here and falls to the default
				// required_lv check.
				GameDataManager.EventType ev = (GameDataManager.EventType)(int)getProps[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.EVENT_TYPE)];

				switch(ev)
				{
				case GameDataManager.EventType.Raid:
					if(CacheManager.RaidQuestMasterData[QuestId.ToString()][DifficultyId].required_minrank == 0
					   &&  CacheManager.RaidQuestMasterData[QuestId.ToString()][DifficultyId].required_maxrank == 0)
					{
						
					}
					else if(CacheManager.RaidQuestMasterData[QuestId.ToString()][DifficultyId].required_minrank == 0)
					{
						if(CacheManager.RaidQuestMasterData[QuestId.ToString()][DifficultyId].required_maxrank < Singleton<UserDataController>.Instance.MultiRankId)
						{
							continue;
						}
					}
					else if(CacheManager.RaidQuestMasterData[QuestId.ToString()][DifficultyId].required_maxrank == 0)
					{
						if(CacheManager.RaidQuestMasterData[QuestId.ToString()][DifficultyId].required_minrank > Singleton<UserDataController>.Instance.MultiRankId)
						{
							continue;
						}
					}
					else if(CacheManager.RaidQuestMasterData[QuestId.ToString()][DifficultyId].required_minrank > Singleton<UserDataController>.Instance.MultiRankId || 
					        CacheManager.RaidQuestMasterData[QuestId.ToString()][DifficultyId].required_maxrank < Singleton<UserDataController>.Instance.MultiRankId)
					{
						continue;
					}
					break;
				default:
					if(CacheManager.EventMultiQuestMasterData[QuestId.ToString()][DifficultyId].required_lv > Singleton<UserDataController>.Instance.MultiRankId)
					{
						continue;
					}
					break;
					
				}

				//ランク制限なしだったら制限を見ない
				if((bool)getProps[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.LIMIT_RANK_SWITCH)])
				{
					int limitrank = System.Convert.ToInt32((getProps[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.LIMIT_RANK)]).ToString());
					if(limitrank > Singleton<UserDataController>.Instance.MultiRankId)
					{
						continue;
					}
				}
				// リスト作成
				newList.Add(room);
				// Counts accepted rooms toward roomLimit, as in GetRoomList.
				loopCount++;
			}

		}
		
		return newList;
	}


	/// <summary>
	/// クリック対応用
	/// 同じ条件の部屋を探して入る
	/// </summary>
	private List<RoomInfo> GetTermsSameRoomList(int questId,GameDataManager.QuestType type,string name)
	{
		// Unlike the other two filters, this one reads the whole list with no room cap. It also
		// excludes the room named in ConnectRoomName and requires an exact quest-type match.
		List<RoomInfo> newList = new List<RoomInfo>();
		RoomInfo[] roomArray = Shuffle(PhotonNetwork.GetRoomList());

		int loopCount = 0;
		
		foreach (var room in roomArray)
		{
			Hashtable getProps = room.customProperties;
			
			//部屋の条件が入っていないものはエラーを起こす
			if(!CheckRequiredHash(getProps))
			{
				continue;
			}
			
			//部屋の入室可能かどうか
			if((int)getProps[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.STATUS)] != 0) continue;
			
			//部屋の定員
			if(room.playerCount >= 4) continue;
			
			//パスワードがかかっているかどうか
			if(((getProps[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.PASSWORD)]).ToString() != string.Empty)) continue;
			
			//クエストが存在しているか
			if(!CheckReleaseQuest((GameDataManager.QuestType)(int)getProps[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.QUEST_TYPE)],System.Convert.ToInt32((getProps[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.QUEST_ID)]).ToString()),System.Convert.ToInt32((getProps[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.DIFFICULTY_ID)]).ToString()),(GameDataManager.EventType)(int)getProps[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.EVENT_TYPE)])) continue;

			//自分が繋がっている部屋と違う事の確認
			if(ConnectRoomName == room.name) continue;
			
			//クエストタイプの確認
			if((int)getProps[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.QUEST_TYPE)] != (int)type) continue;
			

			//常設クエストに対するマッチ差
			if((int)getProps[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.QUEST_TYPE)] == 3)
			{

				// For quest type value 3 the room's quest ID must equal questId. For other types
				// the room's difficulty ID must equal questId; for example, questId 7 accepts an
				// event room whose difficulty ID is "7".
				string DifficultyId = (getProps[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.DIFFICULTY_ID)]).ToString();

				if((getProps[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.QUEST_ID)]).ToString() != questId.ToString()) continue;
				// The difficulty-first lookup matches the layout CheckInRoom uses for this quest
				// type.
				if(CacheManager.MultiQuestMasterData[DifficultyId][questId.ToString()].required_lv > Singleton<UserDataController>.Instance.MultiRankId) continue;


			}
			else
			{
				// The event-quest branch keys master data by the room's quest ID and by questId,
				// which equals the room's difficulty ID once the check below passes.
				string QuestId = (getProps[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.QUEST_ID)]).ToString();

				if((getProps[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.DIFFICULTY_ID)]).ToString() != questId.ToString()) continue;
				
				switch((GameDataManager.EventType)(int)getProps[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.EVENT_TYPE)])
				{
				case GameDataManager.EventType.Raid:
					// TermsSameRoom passes the questID property as questId, so the two spellings
					// hold the same value in these lookups.
					if(CacheManager.RaidQuestMasterData[QuestId.ToString()][questId.ToString()].required_minrank == 0
					   &&  CacheManager.RaidQuestMasterData[QuestId.ToString()][questID.ToString()].required_maxrank == 0)
					{
						
					}
					else if(CacheManager.RaidQuestMasterData[QuestId.ToString()][questId.ToString()].required_minrank == 0)
					{
						if(CacheManager.RaidQuestMasterData[QuestId.ToString()][questId.ToString()].required_maxrank < Singleton<UserDataController>.Instance.MultiRankId)
						{
							continue;
						}
					}
					else if(CacheManager.RaidQuestMasterData[QuestId.ToString()][questId.ToString()].required_maxrank == 0)
					{
						if(CacheManager.RaidQuestMasterData[QuestId.ToString()][questId.ToString()].required_minrank > Singleton<UserDataController>.Instance.MultiRankId)
						{
							continue;
						}
					}
					else if(CacheManager.RaidQuestMasterData[QuestId.ToString()][questId.ToString()].required_minrank > Singleton<UserDataController>.Instance.MultiRankId || 
					        CacheManager.RaidQuestMasterData[QuestId.ToString()][questID.ToString()].required_maxrank < Singleton<UserDataController>.Instance.MultiRankId)
					{
						continue;
					}
					break;
				default:
					if(CacheManager.EventMultiQuestMasterData[QuestId.ToString()][questId.ToString()].required_lv > Singleton<UserDataController>.Instance.MultiRankId)
					{
						continue;
					}

					break;
				}
			}
			
			//ランク制限なしだったら制限を見ない
			if((bool)getProps[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.LIMIT_RANK_SWITCH)])
			{
				// Limit-rank check, applied to both quest branches above.
				int limitrank = System.Convert.ToInt32((getProps[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.LIMIT_RANK)]).ToString());
				if(limitrank > Singleton<UserDataController>.Instance.MultiRankId)
				{
					continue;
				}
			}
			
			// リスト作成
			newList.Add(room);
			loopCount++;
		}
		// Returned in shuffled order; TermsSameRoom then picks one entry at random.
		return newList;
	}

	/// <summary>
	/// パスワードを入力する画面を作る
	/// </summary>
	private void MakeInputPass()
	{
		// Receives the TryParse result in the search button's filter; only the success flag is
		// used.
		int inputNum;

		//ポップアップを作る
		GameObject input = Instantiate(Singleton<MypageMultiObject>.Instance.InputPassPop) as GameObject;
		RectTransform inputRec = input.GetComponent<RectTransform>();
		// Parented to the main canvas rather than this screen, so the popup owns its own lifetime
		// and is destroyed after its close animation.
		inputRec.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
		inputRec.localPosition = Vector3.zero;
		inputRec.localScale = Vector3.one;
		inputRec.sizeDelta = Vector2.zero;

		PopupObjects com = input.GetComponent<PopupObjects>();
		com.titleText.text = "パスワードで検索";
		com.detailText.text = "パスワードを入力して\nルームを探すことができます。";
		com.positiveBtn.transform.FindChild("Text").GetComponent<Text>().text = "検索";
		com.inputFieldFix.transform.FindChild("Placeholder").GetComponent<Text>().text = "4桁の数字を入力してください。";
		// The field accepts at most 4 characters, so a valid search is exactly 4 digits.
		com.inputFieldFix.characterLimit = 4;



		//パスワードを入れた時に半角のみ入力出来るように
		com.inputFieldFix.onEndEdit.AsObservable().TakeUntilDestroy(input).Subscribe(pass =>
			{
				// Runs when editing ends. If the text is shorter than 4 characters or any
				// character fails to parse as a digit, it is converted with ConvertToHankaku and
				// checked again. A passing conversion replaces the text; a failing one shows the
				// error popup and clears the field. For example, "12" stays 2 characters after
				// conversion, so it is rejected.
				int num = 0;
				bool isInt = true;
				//全部同じだったら４桁
				for(int i = 0; i < pass.Length; i++)
				{
					if(!int.TryParse(pass[i].ToString(),out num))
					{
						isInt = false;
						break;
					}
				}

				if(pass.Length < 4 || !isInt)
				{
					//半角に直す
					string half = pass.ConvertToHankaku();
					isInt = true;
					for(int i = 0; i < half.Length; i++)
					{
						if(!int.TryParse(half[i].ToString(),out num))
						{
							isInt = false;
							break;
						}
					}

					//だめだったら打ち直し
					if(half.Length < 4 || !isInt)
					{
						Singleton<MypageMultiDataManager>.Instance.MakePasswardErrorPopup();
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

		//ポジティブボタン処理
		com.positiveBtn.OnClickAsObservable().Select(x => com.inputFieldFix.text).Where(x => x.Length == 4 || !int.TryParse(x, out inputNum)).First().TakeUntil(com.negativeBtn.OnClickAsObservable()).TakeUntilDestroy(com).Subscribe(_ =>
			{
				// Handles only the first search click that passes the filter, and stops if cancel
				// is clicked first or the popup is destroyed.
				Singleton<MypageMultiButtonManager>.Instance.isDown = true;

				Singleton<BackButtonManager>.Instance.SetEneble(false);
				Singleton<BackButtonManager>.Instance.DeleteLastEvent();
				// The password flag and IsUpdateList make the coming lobby join run UpdateRoom
				// with GetPassRoomList, using the typed text as NowPass.
				isPassward = true;
				IsUpdateList = true;
				NowPass = com.inputFieldFix.text;
				ConnectPhoton(string.Empty,null,com.inputFieldFix.text);


				// Waits for the close animation's PopupFlag to become false before destroying the
				// popup and releasing the back button and the button lock.
				com.closeAnim.WaitBooleanEndEvent("PopupFlag",false,()=>{
					Singleton<BackButtonManager>.Instance.SetEneble(true);
					Singleton<MypageMultiButtonManager>.Instance.isDown = false;
					Destroy(input);
				});
			}).AddTo(input);

		//ネガティブボタンが押された時
		com.negativeBtn.OnClickAsObservable().First().TakeUntil(com.positiveBtn.OnClickAsObservable()).TakeUntilDestroy(com).Subscribe(_ =>
			{

				// Cancel closes the popup without searching; the back event that MakeInputPass
				// registered is removed first.
				Singleton<BackButtonManager>.Instance.SetEneble(false);
				Singleton<BackButtonManager>.Instance.DeleteLastEvent();

				Singleton<MypageMultiButtonManager>.Instance.isDown = true;

				com.closeAnim.WaitBooleanEndEvent("PopupFlag",false,()=>{
					Singleton<BackButtonManager>.Instance.SetEneble(true);
					Singleton<MypageMultiButtonManager>.Instance.isDown = false;
					Destroy(input);
				});
			}).AddTo(input);


		//ズルの防止
		Singleton<BackButtonManager>.Instance.SetEvent(this, ()=>{
			// The back key closes the popup the same way, without searching.
			Singleton<BackButtonManager>.Instance.SetEneble(false);
			Singleton<MypageMultiButtonManager>.Instance.isDown = true;		
			com.closeAnim.WaitBooleanEndEvent("PopupFlag",false,()=>{
				Singleton<BackButtonManager>.Instance.SetEneble(true);
				Singleton<MypageMultiButtonManager>.Instance.isDown = false;
				Destroy(input);
			});
		}, ()=>{});

	}


	/// <summary>
	/// クエストが存在しているか確認
	/// </summary>
	/// <returns><c>true</c>, if release quest was checked, <c>false</c> otherwise.</returns>
	/// <param name="id">Identifier.</param>
	/// <param name="difficulty">Difficulty.</param>
	private bool CheckReleaseQuest(GameDataManager.QuestType type, int id,int difficulty, GameDataManager.EventType eventType)
	{		
		// Event quests are decided inside the switch: Raid checks the rank window and then both
		// raid and event time; SmallRaid and the default case check an unlock condition and then
		// time. GuildRaid breaks out of the switch and is judged by the non-event unlock checks
		// below.
		if(type == GameDataManager.QuestType.EVENTMULTIQUEST)
		{

			switch(eventType)
			{
			case GameDataManager.EventType.Raid:
				// Time is checked only after the rank window passes, and both the raid-time and
				// the event-time check must succeed for a true result.
				if(CacheManager.RaidQuestMasterData[id.ToString()][difficulty.ToString()].required_minrank == 0
				   &&  CacheManager.RaidQuestMasterData[id.ToString()][difficulty.ToString()].required_maxrank == 0)
				{
					if(EventTimeManager.CheckRaidEventTime(id, eventType))
					{
						if(EventTimeManager.CheckEventTime(id, eventType))
						{
							return true;
						}
						else
						{
							return false;
						}
					}
					else
					{
						return false;
					}
				}
				else if(CacheManager.RaidQuestMasterData[id.ToString()][difficulty.ToString()].required_minrank == 0)
				{
					if(CacheManager.RaidQuestMasterData[id.ToString()][difficulty.ToString()].required_maxrank < Singleton<UserDataController>.Instance.MultiRankId)
					{
						return false;
					}
					else
					{
						if(EventTimeManager.CheckRaidEventTime(id, eventType))
						{
							if(EventTimeManager.CheckEventTime(id, eventType))
							{
								return true;
							}
							else
							{
								return false;
							}
						}
						else
						{
							return false;
						}
					}
				}
				else if(CacheManager.RaidQuestMasterData[id.ToString()][difficulty.ToString()].required_maxrank == 0)
				{
					if(CacheManager.RaidQuestMasterData[id.ToString()][difficulty.ToString()].required_minrank > Singleton<UserDataController>.Instance.MultiRankId)
					{
						return false;
					}
					else
					{
						if(EventTimeManager.CheckRaidEventTime(id, eventType))
						{
							if(EventTimeManager.CheckEventTime(id, eventType))
							{
								return true;
							}
							else
							{
								return false;
							}
						}
						else
						{
							return false;
						}
					}
				}
				else if(CacheManager.RaidQuestMasterData[id.ToString()][difficulty.ToString()].required_minrank > Singleton<UserDataController>.Instance.MultiRankId || 
				        CacheManager.RaidQuestMasterData[id.ToString()][difficulty.ToString()].required_maxrank < Singleton<UserDataController>.Instance.MultiRankId)
				{
					return false;
				}
				else
				{
					if(EventTimeManager.CheckRaidEventTime(id, eventType))
					{
						if(EventTimeManager.CheckEventTime(id, eventType))
						{
							return true;
						}
						else
						{
							return false;
						}
					}
					else
					{
						return false;
					}
				}
			case GameDataManager.EventType.SmallRaid:
				// An unlock_quest_id of 0 means no prerequisite. Otherwise the quest is open if
				// the player has a record for this quest's own ID, or if the prerequisite's record
				// has status of at least 1 and the rank reaches required_lv.
				EventMultiQuestDataModel data = CacheManager.EventMultiQuestMasterData[id.ToString()][difficulty.ToString()];
				if(data.unlock_quest_id == 0)
				{
					if(EventTimeManager.CheckRaidEventTime(id, eventType))
					{
						if(EventTimeManager.CheckEventTime(id, eventType))
						{
							return true;
						}
						else
						{
							return false;
						}
					}
					else
					{
						return false;
					}
				}
				else
				{
					//クリアしたら
					if(Singleton<GameDataManager>.Instance.userEventMultiQuestData.Data.ContainsKey(data.id.ToString()))
					{
						if(EventTimeManager.CheckRaidEventTime(id, eventType))
						{
							if(EventTimeManager.CheckEventTime(id, eventType))
							{
								return true;
							}
							else
							{
								return false;
							}
						}
						else
						{
							return false;
						}
					}
					//条件を満たしたら
					else if(Singleton<GameDataManager>.Instance.userEventMultiQuestData.Data.ContainsKey(data.unlock_quest_id.ToString())
						&& Singleton<GameDataManager>.Instance.userEventMultiQuestData.Data[data.unlock_quest_id.ToString()].status >= 1
						&& Singleton<UserDataController>.Instance.MultiRankId >= CacheManager.EventMultiQuestMasterData[id.ToString()][difficulty.ToString()].required_lv)
					{
						if(EventTimeManager.CheckRaidEventTime(id, eventType))
						{
							if(EventTimeManager.CheckEventTime(id, eventType))
							{
								return true;
							}
							else
							{
								return false;
							}
						}
						else
						{
							return false;
						}
					}
					else
					{
						return false;
					}
				}
			
			// Leaves the switch, so the non-event MultiQuestMasterData checks below decide the
			// result.
			case GameDataManager.EventType.GuildRaid:
				break;
			default:
				// Same unlock rule as SmallRaid, but only the event-time check applies.
				EventMultiQuestDataModel eventdata = CacheManager.EventMultiQuestMasterData[id.ToString()][difficulty.ToString()];
				if(eventdata.unlock_quest_id == 0)
				{
					if(EventTimeManager.CheckEventTime(id, eventType))
					{
						return true;
					}
					else
					{
						return false;
					}

				}
				else
				{
					//クリアしたら
					if(Singleton<GameDataManager>.Instance.userEventMultiQuestData.Data.ContainsKey(eventdata.id.ToString()))
					{
						if(EventTimeManager.CheckEventTime(id, eventType))
						{
							return true;
						}
						else
						{
							return false;
						}
					}
					//条件を満たしたら
					else if(Singleton<GameDataManager>.Instance.userEventMultiQuestData.Data.ContainsKey(eventdata.unlock_quest_id.ToString())
						&& Singleton<GameDataManager>.Instance.userEventMultiQuestData.Data[eventdata.unlock_quest_id.ToString()].status >= 1
						&& Singleton<UserDataController>.Instance.MultiRankId >= CacheManager.EventMultiQuestMasterData[id.ToString()][difficulty.ToString()].required_lv)
					{

						if(EventTimeManager.CheckEventTime(id, eventType))
						{
							return true;
						}
						else
						{
							return false;
						}
					}
					else
					{
						return false;
					}
				}
			}

		}

		//次のクエストを持っていた場合
		if(CacheManager.MultiQuestMasterData[difficulty.ToString()][id.ToString()].unlock_quest == 0)
		{
			return true;
		}
		else if(CacheManager.MultiQuestMasterData[difficulty.ToString()][id.ToString()].unlock_quest == -1)
		{
			//開始地点のクエストを持っていたら
			if(Singleton<GameDataManager>.Instance.userMultiQuestData.Data.ContainsKey(id.ToString()))
			{
				return true;
			}
			//マックスのランクを持っていて
			else if(Singleton<UserDataController>.Instance.MultiRankId == CacheManager.MultiRankCateoryMasterData[difficulty.ToString()].limit_lv
				&& Singleton<UserDataController>.Instance.Multi_rank_point == CacheManager.MultiRankMasterData[CacheManager.MultiRankCateoryMasterData[difficulty.ToString()].limit_lv.ToString()].point)
			{
				return true;
			}
			else
			{
				return false;
			}
		}
		//クエストが無かった場合
		else
		{
			//クリアしたら
			if(Singleton<GameDataManager>.Instance.userMultiQuestData.Data.ContainsKey(id.ToString()))
			{
				return true;
			}
			else if(Singleton<GameDataManager>.Instance.userMultiQuestData.Data.ContainsKey(CacheManager.MultiQuestMasterData[difficulty.ToString()][id.ToString()].unlock_quest.ToString())
				&& Singleton<GameDataManager>.Instance.userMultiQuestData.Data[CacheManager.MultiQuestMasterData[difficulty.ToString()][id.ToString()].unlock_quest.ToString()].status >= 1
				&& Singleton<UserDataController>.Instance.MultiRankId >= CacheManager.MultiQuestMasterData[difficulty.ToString()][id.ToString()].required_lv)
			{
				return true;
			}
			else
			{
				return false;
			}
		}
	}

	/// <summary>
	/// 部屋の条件が入っていない部屋が残ってしまった事へのエラー対策
	/// </summary>
	/// <returns><c>true</c>, if required hash was checked, <c>false</c> otherwise.</returns>
	/// <param name="hash">Hash.</param>
	private bool CheckRequiredHash(Hashtable hash)
	{
		//入っているか確認していく
		if(hash.ContainsKey(lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.DIFFICULTY_ID)) && 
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
		   hash.ContainsKey(lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.FEVER_TIME))
	  )
		{
			// True only when all fifteen listed keys are present. It checks presence only; the
			// types the callers later cast to are not checked.
			return true;
		}
		else
		{
			return false;
		}
	}


	/// <summary>
	/// ルームをランダムで並び替えてくれる
	/// </summary>
	/// <returns>The shuffle.</returns>
	/// <param name="deck">Deck.</param>
	private RoomInfo[] Shuffle(RoomInfo[] deck)
	{
		// Shuffles in place and returns the same array, so the caller's array is reordered too. An
		// empty array is returned unchanged.
		for(int i = 0; i < deck.Length; i++)
		{
			RoomInfo temp = deck[i];
			// The integer overload excludes its upper bound, so the index stays within
			// 0..Length-1.
			int randomIndex = UnityEngine.Random.Range(0, deck.Length);
			deck[i] = deck[randomIndex];
			deck[randomIndex] = temp;
		}
		return deck;
	}

	/// <summary>
	/// くりっく対応用の事前のイベントタイプをセットする時の場所
	/// </summary>
	public void SetEventType(GameDataManager.EventType type)
	{
		// Changes the event type used by the filters, CheckInRoom and InitPlayer without calling
		// Init.
		MyEventType = type;
	}

	/// <summary>
	/// 入れるルームが無かったエラー
	/// </summary>
	private void NotMatchRoomPop()
	{
		// The no-room popup's only choice is a refresh in normal mode, reconnecting with the
		// stored target.
		GameObject pop = Singleton<MypageMultiDataManager>.Instance.MakeNotRoomPopup();
		PopupObjects com = pop.GetComponent<PopupObjects>();

		//ポジティブボタンが押された時
		com.positiveBtn.OnClickAsObservable().First().TakeUntilDestroy(com).Subscribe(_ =>
			{

				Singleton<BackButtonManager>.Instance.SetEneble(false);
				Singleton<BackButtonManager>.Instance.DeleteLastEvent();
				isPassward = false;
				IsUpdateList = true;

				// IsUpdateList routes the reconnect to UpdateRoom, so the stored target is not
				// joined.
				ConnectPhoton(ConnectRoomName,NowRoomInfo,NowPass);
				com.closeAnim.WaitBooleanEndEvent("PopupFlag",false,()=>{
					Singleton<BackButtonManager>.Instance.SetEneble(true);
					Destroy(pop);
				});
			});

		//ズルの防止
		Singleton<BackButtonManager>.Instance.SetEvent(this, ()=>{
			// The back key does the same as the button, so the popup cannot be closed without
			// refreshing.
			Singleton<BackButtonManager>.Instance.SetEneble(false);
			isPassward = false;
			IsUpdateList = true;
			
			ConnectPhoton(ConnectRoomName,NowRoomInfo,NowPass);
			com.closeAnim.WaitBooleanEndEvent("PopupFlag",false,()=>{
				Singleton<BackButtonManager>.Instance.SetEneble(true);
				Destroy(pop);
			});
		}, SE_NAME.OK_SMALL, null);

	}
	/// <summary>
	/// 条件を満たせない場合のエラー
	/// </summary>
	private void MatchRetrySearchRoom()
	{
		// Offered after a failed join in normal mode. Search looks for another room with the same
		// conditions; cancel refreshes the list.
		GameObject pop = Singleton<MypageMultiDataManager>.Instance.MakeRetrySearchPopup();
		PopupObjects com = pop.GetComponent<PopupObjects>();

		//ポジティブボタンが押された時
		com.positiveBtn.OnClickAsObservable().First().TakeUntil(com.negativeBtn.OnClickAsObservable()).TakeUntilDestroy(com).Subscribe(_ =>
			{

				Singleton<BackButtonManager>.Instance.SetEneble(false);
				Singleton<BackButtonManager>.Instance.DeleteLastEvent();

				isPassward = false;
				// IsTermsSame sends the next lobby join to TermsSameRoom; that route is taken only
				// while IsUpdateList is false.
				IsTermsSame = true;

				ConnectPhoton(string.Empty,null,string.Empty);

				com.closeAnim.WaitBooleanEndEvent("PopupFlag",false,()=>{
					Singleton<BackButtonManager>.Instance.SetEneble(true);
					Destroy(pop);
				});
			});

		//ネガティブボタンが押された時
		com.negativeBtn.OnClickAsObservable().First().TakeUntil(com.positiveBtn.OnClickAsObservable()).TakeUntilDestroy(com).Subscribe(_ =>
			{

				Singleton<BackButtonManager>.Instance.SetEneble(false);
				Singleton<BackButtonManager>.Instance.DeleteLastEvent();

				isPassward = false;
				IsUpdateList = true;

				// Cancel refreshes the list in normal mode with the stored target.
				ConnectPhoton(ConnectRoomName,NowRoomInfo,NowPass);
				com.closeAnim.WaitBooleanEndEvent("PopupFlag",false, ()=>{
					Singleton<BackButtonManager>.Instance.SetEneble(true);
					Destroy(pop);
				});
			});

		//ズルの防止
		Singleton<BackButtonManager>.Instance.SetEvent(this, ()=>{
			// The back key refreshes, as cancel does.
			Singleton<BackButtonManager>.Instance.SetEneble(false);
			isPassward = false;
			IsUpdateList = true;

			ConnectPhoton(ConnectRoomName,NowRoomInfo,NowPass);
			com.closeAnim.WaitBooleanEndEvent("PopupFlag",false,()=>{
				Singleton<BackButtonManager>.Instance.SetEneble(true);
				Destroy(pop);
			});
		},()=>{

		});


	}

	/// <summary>
	/// ルームが満員になってしまった時のエラー
	/// </summary>
	private void MatchMaxRoom()
	{
		
		// Shown for failures in password mode. Its button and the back key both refresh the list
		// in normal mode, leaving the password search.
		GameObject pop = Singleton<MypageMultiDataManager>.Instance.MakeMaxRoomPopup();
		PopupObjects com = pop.GetComponent<PopupObjects>();
		
		//ポジティブボタンが押された時
		com.positiveBtn.OnClickAsObservable().First().TakeUntilDestroy(com).Subscribe(_ =>
			{

				Singleton<BackButtonManager>.Instance.DeleteLastEvent();
				Singleton<BackButtonManager>.Instance.SetEneble(false);

				isPassward = false;
				IsUpdateList = true;
				
				// IsUpdateList makes the reconnect rebuild the list rather than retry the join.
				ConnectPhoton(ConnectRoomName,NowRoomInfo,NowPass);
				com.closeAnim.WaitBooleanEndEvent("PopupFlag",false,()=>{
					Singleton<BackButtonManager>.Instance.SetEneble(true);
					Destroy(pop);
				});
			});

		//ズルの防止
		Singleton<BackButtonManager>.Instance.SetEvent(this, ()=>{
			Singleton<BackButtonManager>.Instance.SetEneble(false);
			isPassward = false;
			IsUpdateList = true;
			
			ConnectPhoton(ConnectRoomName,NowRoomInfo,NowPass);
			com.closeAnim.WaitBooleanEndEvent("PopupFlag",false,()=>{
				Singleton<BackButtonManager>.Instance.SetEneble(true);
				Destroy(pop);
			});
		}, SE_NAME.OK_SMALL, null);
	}

	/// <summary>
	/// 存在した場合のエラー
	/// </summary>
	private void MatchDisRoom()
	{
		// Shown in password mode when the room no longer exists. It refreshes in normal mode like
		// MatchMaxRoom, and its button also releases the button lock after closing.
		GameObject pop = Singleton<MypageMultiDataManager>.Instance.MakeDisRoomPopup();
		PopupObjects com = pop.GetComponent<PopupObjects>();
		
		//ポジティブボタンが押された時
		com.positiveBtn.OnClickAsObservable().First().TakeUntilDestroy(com).Subscribe(_ =>
			{

				Singleton<BackButtonManager>.Instance.DeleteLastEvent();
				Singleton<BackButtonManager>.Instance.SetEneble(false);

				isPassward = false;
				IsUpdateList = true;
				
				ConnectPhoton(ConnectRoomName,NowRoomInfo,NowPass);
				com.closeAnim.WaitBooleanEndEvent("PopupFlag",false,()=>{
					Singleton<BackButtonManager>.Instance.SetEneble(true);
					Singleton<MypageMultiButtonManager>.Instance.isDown = false;
					Destroy(pop);
				});
			});

		//ズルの防止
		Singleton<BackButtonManager>.Instance.SetEvent(this, ()=>{
			Singleton<BackButtonManager>.Instance.SetEneble(false);
			isPassward = false;
			IsUpdateList = true;
			
			// The back key refreshes as well, but the button lock is not released on this path.
			ConnectPhoton(ConnectRoomName,NowRoomInfo,NowPass);
			com.closeAnim.WaitBooleanEndEvent("PopupFlag",false,()=>{
				Singleton<BackButtonManager>.Instance.SetEneble(true);
				Destroy(pop);
			});
		}, SE_NAME.OK_SMALL, null);
	}
}
