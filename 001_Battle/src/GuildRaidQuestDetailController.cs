/*
 * Shows the detail panel for one guild raid quest and starts multiplayer play from it. Init
 * records the raid and quest ids and fills the panel from cached master data through SetGuildRaid.
 * Two frames later, ChangeRoomSetting wires the room-setting page (a three-digit rank limit, the
 * room name and a numeric password), and Init registers the search, settings and room-create
 * buttons. Search and create both store a RaidRoomStatus on the shared GuildRaidController and
 * connect to Photon; once the lobby is joined, OnJoinedLobby either opens the room search screen
 * or builds RoomOptions from roomSetting and creates a hidden, closed four-player room.
 * OnCreatedRoom then moves to the battle lobby scene, while OnPhotonCreateRoomFailed shows a
 * failure popup.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UniRx;

/// <summary>
/// Works from UI references assigned in the Inspector. Init must be called once after Awake before
/// the buttons or the Photon callbacks do anything, because the callbacks return early while IsInit
/// is false.
/// </summary>
public class GuildRaidQuestDetailController : MonoBehaviour
{
	public Text questNameText;
	public Text staminaText;
	public Text waveText;
	public RawImage AchievementIcon;
	public GameObject AchievementObj;
	public GameObject MissionItem;

	/// <summary>
	/// Created in Awake. OnJoinedLobby uses it to look up the job, id, leader unit, skin and
	/// awakening keys in the local Photon player's custom properties.
	/// </summary>
	private LobbyString lobbyStr;

	/// <summary>
	/// Set by Init from questID and written into the room properties in OnJoinedLobby.
	/// </summary>
	private int QuestId;
	/// <summary>
	/// Holds the raidId passed to Init. Both the EventTimeManager checks and the room hash receive
	/// it.
	/// </summary>
	private int DifficultyID;

	public Text LocationNameText;
	public Text LimitTimeText;
	/// <summary>
	/// Its SkipPageFlag bool switches between the detail page and the room-setting page. MultiBtn
	/// sets it true, and the back handler registered at that point sets it false again.
	/// </summary>
	public Animator PageChangeAnim;

	public Button RoomCreateBtn;

	/// <summary>
	/// Owns the room name and password input fields and the three rank-limit digit counters
	/// (ColNum) with their up and down buttons. This class reads and writes them but does not
	/// create them.
	/// </summary>
	public LobbyRoomSettingController roomSettingController;

	public Button GetItemListBtn;

	public Button CallBBSBtn;

	public GameObject MissionObj;
	public GameObject EmptyTargetTextObj;

	public GameObject MissionInObj;
	public GameObject EmptyMissionObj;

	public Text RequiredLvText;
	public Text MissionItemValueText;
	public Text ContinueLimitValueText;

	/// <summary>
	/// Matched by index against the user's cleared-mission list in SetGuildRaid; slot i is shown
	/// when entry i equals 1.
	/// </summary>
	public GameObject[] MissionCheck = new GameObject[3];

	/// <summary>
	/// Filled with each mission's summary, in the order the mission dictionary enumerates.
	/// </summary>
	public Text[] missionNameText = new Text[3];
	public RawImage[] DropItemImage = new RawImage[3];

	/// <summary>
	/// Placeholder colour captured in Init, so the red warning colour can be reset when editing
	/// ends.
	/// </summary>
	Color DefColor;

	/// <summary>
	/// Staging area for the room options. It is filled from the setting page on back or on create,
	/// and read by OnJoinedLobby when the room is built.
	/// </summary>
	RoomSetting roomSetting = new RoomSetting();

	/// <summary>
	/// Guard for the Photon callbacks, which PUN delivers by method name to this component; they do
	/// nothing until Init has run.
	/// </summary>
	bool IsInit = false;

	/// <summary>
	/// Set to GuildRaid in Init and passed to InitPlayer and to the room properties.
	/// </summary>
	GameDataManager.EventType EventType = GameDataManager.EventType.None;

	public Button SarchBtn;
	public Button MultiBtn;

	public GameObject PossibleAutoObj;
	public GameObject ImPossibleAutoObj;

	public Text boss01TargetText;
	public RawImage boss01BossIcon;
	public GameObject boss01TargetObj;
	public GameObject boss02TargetObj;

	public GameObject ReleaseCondition;
	public Text ReleaseConditionText;

	/// <summary>
	/// Prefab instantiated once per gimmick entry of the quest, each copy parented under the next
	/// GimmickObj slot.
	/// </summary>
	public GameObject GimmickIconPre;

	public Text SynthesisValueText;
	public Text SynthesisAddDmgText;
	public Text SynthesisMinusDmgText;

	public Image ElementIcon01;
	public Image ElementIcon02;

	public GameObject[] DropRareIcon = new GameObject[3];

	public Image[] boss01EnemyTypeInfoElementIconTarget1 = new Image[2];
	public RawImage[] boss01EnemyTypeInfoDebuffIconTarget1 = new RawImage[2];

	public Image[] boss01EnemyWeekTypeElementInfoIconTarget1 = new Image[2];
	public RawImage[] boss01EnemyWeekTypeDebuffInfoIconTarget1 = new RawImage[2];

	public Text[] boss02TargetText = new Text[2];
	public RawImage[] boss02BossIcon =  new RawImage[2];

	public Image[] boss02EnemyTypeInfoElementIconTarget1 = new Image[2];
	public RawImage[] boss02EnemyTypeInfoDebuffIconTarget1 = new RawImage[2];
	public Image[] boss02EnemyTypeInfoElementIconTarget2 = new Image[2];
	public RawImage[] boss02EnemyTypeInfoDebuffIconTarget2 = new RawImage[2];

	public Image[] boss02EnemyWeekTypeElementInfoIconTarget1 = new Image[2];
	public RawImage[] boss02EnemyWeekTypeDebuffInfoIconTarget1 = new RawImage[2];
	public Image[] boss02EnemyWeekTypeElementInfoIconTarget2 = new Image[2];
	public RawImage[] boss02EnemyWeekTypeDebuffInfoIconTarget2 = new RawImage[2];

	/// <summary>
	/// Slots for gimmick icons; the i-th gimmick entry goes under GimmickObj[i].
	/// </summary>
	public GameObject[] GimmickObj = new GameObject[4];

	public GameObject GuildRaidItemListPopupPre;

	void Awake()
	{
		// Runs before Init, so roomSetting and lobbyStr exist by the time the button handlers and
		// Photon callbacks read them. roomSetting is replaced here with a fresh instance.
		lobbyStr = new LobbyString ();
		roomSetting = new RoomSetting ();
	}

	/// <summary>
	/// raidId picks the master table and is kept as DifficultyID, while questID selects the quest
	/// within that table. Order matters: SetGuildRaid fills the panel first, the saved rank limit
	/// is loaded next, and the coroutine that pushes roomSetting into the inputs only writes them
	/// two frames later.
	/// </summary>
	public void Init(int raidId,int questID)
	{
		EventType = GameDataManager.EventType.GuildRaid;
        // Keeps an already assigned controller and falls back to the singleton only when the field
        // is still null.
        CtrlGuild = CtrlGuild ?? Singleton<GuildRaidController>.Instance;
		IsInit = true;
		// The default room name is the user name followed by a fixed suffix; ChangeRoomSetting
		// later copies it into the name field.
		roomSetting.roomName =  Singleton<UserDataController>.Instance.UserName + "の部屋";
		QuestId = questID;
		DifficultyID = raidId;
		
		// Must be read before any handler can turn the placeholder red; otherwise the later reset
		// would restore red.
		DefColor = roomSettingController.roomNameInputField_Fix.placeholder.color;
		// limitMin becomes the default rank limit when nothing is saved; ChangeRoomSetting formats
		// 1 as "001".
		int limitMin = 1;
		int limitMax = 999;

		SetGuildRaid(raidId, questID);

		// The saved rank limit is keyed by login id plus the LimitRankDef suffix, so different
		// accounts on one device keep separate values.
		if(PlayerPrefs.HasKey(Singleton<GameDataManager>.Instance.GetLoginId().ToString() + "LimitRankDef"))
		{
			roomSetting.limitRank = PlayerPrefs.GetString (Singleton<GameDataManager>.Instance.GetLoginId ().ToString () + "LimitRankDef").ToInt32();
		}

		// Started after SetGuildRaid. The two yields inside delay writing the inputs until the
		// setting controller has finished its own setup.
		StartCoroutine(ChangeRoomSetting(limitMin, limitMax));

		// MultiBtn opens the room-setting page. The back handler registered here copies the three
		// digits, the room name and the password into roomSetting, so edits made on that page
		// survive leaving it without creating a room.
		Singleton<GuildRaidButtonManager>.Instance.SetButton (this, MultiBtn, () => {
			PageChangeAnim.SetBool("SkipPageFlag",true);

			Singleton<BackButtonManager>.Instance.SetEvent(this , () => {
				Singleton<GuildRaidButtonManager>.Instance.isDown = true;
				Singleton<BackButtonManager>.Instance.SetEneble(false);
				string tempStr = string.Empty;
				// Concatenates the three digits: 0, 4 and 5 give "045", which Convert.ToInt32
				// turns into 45.
				for (int i = 0 ; i < 3;i++)
				{
					tempStr = tempStr + roomSettingController.ColNum[i].Value.ToString();
				}
				roomSetting.limitRank = Convert.ToInt32(tempStr);
				roomSetting.roomName = roomSettingController.roomNameInputField_Fix.text;
				roomSetting.passward = roomSettingController.passwardInputField_Fix.text;

				PageChangeAnim.SetBool("SkipPageFlag",false);

				Singleton<BackButtonManager>.Instance.SetEneble(true);
				Singleton<GuildRaidButtonManager>.Instance.isDown = false;
			}, () => {
			}
			);

			// Clears the button manager's busy flag so the next button press is accepted.
			Singleton<GuildRaidButtonManager>.Instance.isDown = false;
		});

		// SarchBtn records the quest, the quest type and the event type on the shared controller
		// data and marks the status SEARCH. OnJoinedLobby reads that status once Connect reaches
		// the lobby.
		Singleton<GuildRaidButtonManager>.Instance.SetButton (this, SarchBtn, () => {
			Singleton<GuildRaidController>.Instance.CtrlData.GuildRaidQuestId = questID;
			Singleton<GuildRaidController>.Instance.CtrlData.QuestType = GameDataManager.QuestType.EVENTMULTIQUEST;
			Singleton<GuildRaidController>.Instance.CtrlData.EventType = EventType;
			CtrlGuild.raidRoomStatus = GuildRaidController.RaidRoomStatus.SEARCH;

			// The back button stays disabled and a loading window is shown while connecting;
			// OnJoinedLobby re-enables the back button in the search case.
			Singleton<BackButtonManager>.Instance.SetEneble(false);
			Singleton<GameUIManager>.Instance.ctrlLoading.MakeSmallLoadingWindow(LoadingController.LoadType.Load);
			PhotonSingleton<PhotonManager>.Instance.Connect();

			Singleton<GuildRaidButtonManager>.Instance.isDown = false;
		});

		// RoomCreateBtn validates the name and lets the player pick a unit through SetUnitSelect.
		// Its callback then stores the settings and connects with status CREATE.
		Singleton<GuildRaidButtonManager>.Instance.SetButton (this, RoomCreateBtn, () => {
			// ルーム名を反映
			roomSettingController.roomNameInputField_Fix.text = roomSettingController.roomNameInputField_Fix.text.Trim ();
			
			// An empty name after trimming stops the click here: the placeholder turns red and
			// nothing else happens until a name is entered.
			if (roomSettingController.roomNameInputField_Fix.text == string.Empty) {
				// 未入力ならプレースホルダーを赤くする
				roomSettingController.roomNameInputField_Fix.placeholder.color = (roomSettingController.roomNameInputField_Fix.text == string.Empty) ? Color.red : DefColor;
				Singleton<GuildRaidButtonManager>.Instance.isDown = false;
				return;
			}
			
			// Called by SetUnitSelect with the chosen unit id; the id is kept in select_unit_id
			// for InitPlayer in OnJoinedLobby.
			Action<long> call = (id) => 
			{
				// There are two time checks. If the raid event window has closed, the end popup
				// sends the player back to the Guild scene. If only the event time check fails,
				// the popup is shown with no follow-up action. In both cases no connection is
				// made.
				if(!EventTimeManager.CheckRaidEventTime(DifficultyID,GameDataManager.EventType.GuildRaid))
				{
					CtrlGuild.CtrlInstance.InstanceEventEndPopup(()=>{
						Singleton<GameSceneManager>.Instance.ChangeScene(SCENE_NAME.Guild);
					});
					return;
				}
				if(!EventTimeManager.CheckEventTime(DifficultyID,GameDataManager.EventType.GuildRaid))
				{
					//クエスト終了
					CtrlGuild.CtrlInstance.InstanceEventEndPopup(null);
					return;
				}

				select_unit_id = id;
				// The name is checked again because the field may have changed while unit
				// selection was open.
				if (roomSettingController.roomNameInputField_Fix.text == string.Empty)
				{
					// 未入力ならプレースホルダーを赤くする
					roomSettingController.roomNameInputField_Fix.placeholder.color = (roomSettingController.roomNameInputField_Fix.text == string.Empty) ? Color.red : DefColor;
					Singleton<GuildRaidButtonManager>.Instance.isDown = false;
					return;
				}

				// OnJoinedLobby looks for CREATE to build the room. The transition sound started
				// below is kept in Playback so that both room-creation callbacks can stop it.
				CtrlGuild.raidRoomStatus = GuildRaidController.RaidRoomStatus.CREATE;
				
				// MakeFieldCreateRoom resets this flag to false when creation fails.
				RoomSetingStatus.IsRoomCreate = true;
				
				// 画面遷移エフェクトサウンド再生
				CtrlGuild.CtrlObj.Playback = Singleton<CriSoundManager>.Instance.PlaySystemSE(CriSoundModel.SystemSE.MultiTransition);
				
				Singleton<BackButtonManager>.Instance.SetEneble(false);
				// 通信中のローディング画面を出す
				Singleton<GameUIManager>.Instance.ctrlLoading.MakeSmallLoadingWindow(LoadingController.LoadType.Load);
				
				string tempStr = string.Empty;
				for (int i = 0 ; i < 3;i++)
				{
					tempStr = tempStr + roomSettingController.ColNum[i].Value.ToString();
				}
				roomSetting.limitRank = Convert.ToInt32(tempStr);
				
				
				// Saved as three digits (7 becomes "007"), so ChangeRoomSetting can later split
				// the saved string back into one value per digit counter.
				PlayerPrefs.SetString(Singleton<GameDataManager>.Instance.GetLoginId().ToString() + "LimitRankDef", string.Format("{0:D3}", roomSetting.limitRank));
				
				roomSetting.roomName = roomSettingController.roomNameInputField_Fix.text;
				roomSetting.passward = roomSettingController.passwardInputField_Fix.text;
				
				// The room itself is created later, in OnJoinedLobby, once the connection has
				// joined the lobby.
				PhotonSingleton<PhotonManager>.Instance.Connect ();
			};

			// isDown is cleared as soon as the unit-selection coroutine starts, not when it
			// completes.
			StartCoroutine(CtrlGuild.SetUnitSelect(call));
			Singleton<GuildRaidButtonManager>.Instance.isDown = false;
		});

		// Back on the detail page destroys this panel. The back button is disabled and re-enabled
		// within the same call, so it is usable again right away.
		Singleton<BackButtonManager>.Instance.SetEvent(this , () => {
			Singleton<GuildRaidButtonManager>.Instance.isDown = true;
			Singleton<BackButtonManager>.Instance.SetEneble(false);
			
			Singleton<BackButtonManager>.Instance.SetEneble(true);
			Singleton<GuildRaidButtonManager>.Instance.isDown = false;
			Destroy(this.gameObject);
		}, () => {
		}
		);


		//掲示板表示のイベント
		CallBBSBtn.OnClickAsObservable().Where (x => Input.touchCount < 2 && !Input.GetKey (KeyCode.Escape)).First().Repeat().Subscribe (_ =>
		                                                                                                                                  {
			// Each click that passes the filter (fewer than two touches, Escape not held) opens
			// the board for this quest; First().Repeat() takes one click and then resubscribes.
			CreateBBS (questID,GameDataManager.QuestType.EVENTMULTIQUEST, CtrlGuild.CtrlData.GuildRaidId,GameDataManager.EventType.GuildRaid);
		});
	}

	/// <summary>
	/// Reads the quest record from DimensionQuestMasterData by raid id, then by quest id (both as
	/// strings). It then fills every part of the detail panel from that record and from the
	/// monster, wave, mission, gimmick and location tables.
	/// </summary>
	void	SetGuildRaid(int raidId, int questID)
	{
		DimensionQuestDataModel data = CacheManager.DimensionQuestMasterData [raidId.ToString ()] [questID.ToString ()];

		// The item list popup is bound to this quest's record, captured in data.
		GetItemListBtn.OnClickAsObservable().Where (x => Input.touchCount < 2 && !Input.GetKey (KeyCode.Escape)).First().Repeat().Subscribe (_ =>
		                                                                                                                                       {
			InstanceGuildRaidItemListPopup(data);
		});

		// Kept so the room search screen can receive it as refine_id in OnJoinedLobby.
		refine_id = data.id;

		MissionObj.SetActive (true);
		
		// continue_limit 0 shows a not-allowed label, -1 shows an unlimited label, and any other
		// value shows its number (3 shows "3").
		if (data.continue_limit == 0)
		{
			ContinueLimitValueText.text = "不可";
		}
		else if (data.continue_limit == -1)
		{
			ContinueLimitValueText.text = "無制限";
		}
		else
		{
			ContinueLimitValueText.text = data.continue_limit.ToString();
		}
		
		questNameText.text = data.name;
		staminaText.text = data.stamina.ToString ();

		// Cleared first because the boss name is appended with += below.
		boss01TargetText.text = string.Empty;
		
		RequiredLvText.text = data.required_lv.ToString ();
		// The location name comes from BgLocationMasterData, keyed by the quest's bg_id.
		LocationNameText.text = CacheManager.BgLocationMasterData [data.bg_id.ToString ()].name;
		LimitTimeText.text = ZalviNixExtensions.GetDigitalTime (data.time_limit);
		
		// A required_light of 0 is shown as "-".
		string synthesisValue = data.required_light == 0 ? "-" : data.required_light.ToString();
		SynthesisValueText.text = synthesisValue;
		
		// Index 0 of the returned array feeds SynthesisAddDmgText and index 1 feeds
		// SynthesisMinusDmgText; both pass through ToRoundDownF(1) before display.
		float[] synthesisBuff = data.required_light.GetBuff (data, 0);
		
		float synthesisUp = synthesisBuff [0].ToRoundDownF (1);
		float synthesisDown = synthesisBuff [1].ToRoundDownF (1);
		
		// Positive values get an explicit plus sign, negative ones keep their own minus, and zero
		// shows "-%": 12.5 gives "+12.5%" and -3 gives "-3%".
		if (synthesisUp > 0)
		{
			SynthesisAddDmgText.text = "+" + synthesisUp.ToString () + "%";
		}
		else if (synthesisUp < 0)
		{
			SynthesisAddDmgText.text = synthesisUp.ToString () + "%";
		}
		else
		{
			SynthesisAddDmgText.text = "-%";
		}
		
		// Same sign rule as above, applied to the second value.
		if (synthesisDown > 0)
		{
			SynthesisMinusDmgText.text = "+" + synthesisDown.ToString () + "%";
		}
		else if (synthesisDown < 0)
		{
			SynthesisMinusDmgText.text = synthesisDown.ToString () + "%";
		}
		else
		{
			SynthesisMinusDmgText.text = "-%";
		}

		// The target layout depends on the boss ids. boss01_id 0 shows the empty-target object;
		// boss01 alone uses the single-boss panel; with both set, the two-boss panel shows boss01
		// on the first row and boss02 on the second.
		if (data.boss01_id != 0)
		{
			if(data.boss02_id == 0)
			{
				boss01TargetObj.SetActive (true);
				boss02TargetObj.SetActive (false);

				// The name comes through two tables: MonsterMasterData gives base_id, and
				// MonsterBaseMasterData gives the name plus the id used for the icon path.
				boss01TargetText.text += CacheManager.MonsterBaseMasterData [CacheManager.MonsterMasterData [data.boss01_id.ToString ()].base_id.ToString ()].name;
				
				// The icon path puts the ConvertID result between a fixed prefix and suffix. The
				// sprite is loaded by a coroutine into boss01BossIcon.
				StartCoroutine(Singleton<LobbyAssetBundleController>.Instance.GetSpriteAssetBundle("/Image/icon/Monster/mm" + Singleton<LobbyAssetBundleController>.Instance.ConvertID(CacheManager.MonsterBaseMasterData [CacheManager.MonsterMasterData [data.boss01_id.ToString ()].base_id.ToString ()].id) + "_tex"
				                                                                                   , boss01BossIcon));
				// The first element icon is always set from use_element1; the second is activated
				// only when both use_element1 and use_element2 are above 0.
				GMSingleton<GameManager>.Instance.IconLoader.SetElementIcon (boss01EnemyTypeInfoElementIconTarget1 [0], CacheManager.MonsterMasterData [data.boss01_id.ToString ()].use_element1);
				
				if(CacheManager.MonsterMasterData [data.boss01_id.ToString ()].use_element1 > 0 && CacheManager.MonsterMasterData [data.boss01_id.ToString ()].use_element2 > 0 )
				{
					boss01EnemyTypeInfoElementIconTarget1 [1].gameObject.SetActive (true);
					GMSingleton<GameManager>.Instance.IconLoader.SetElementIcon (boss01EnemyTypeInfoElementIconTarget1 [1], CacheManager.MonsterMasterData [data.boss01_id.ToString ()].use_element2);
				}
				
				// Each debuff, weak-element and weak-debuff icon is activated only for a value
				// above 0; a 0 leaves that slot as the prefab had it.
				if(CacheManager.MonsterMasterData [data.boss01_id.ToString ()].use_debuff1 > 0 )
				{
					boss01EnemyTypeInfoDebuffIconTarget1 [0].gameObject.SetActive (true);
					
					GMSingleton<GameManager>.Instance.IconLoader.LoadDebuffIcon (boss01EnemyTypeInfoDebuffIconTarget1 [0], CacheManager.MonsterMasterData [data.boss01_id.ToString ()].use_debuff1);
				}
				
				if(CacheManager.MonsterMasterData [data.boss01_id.ToString ()].use_debuff2 > 0 )
				{
					boss01EnemyTypeInfoDebuffIconTarget1 [1].gameObject.SetActive (true);
					
					GMSingleton<GameManager>.Instance.IconLoader.LoadDebuffIcon (boss01EnemyTypeInfoDebuffIconTarget1 [1], CacheManager.MonsterMasterData [data.boss01_id.ToString ()].use_debuff2);
				}
				
				if(CacheManager.MonsterMasterData [data.boss01_id.ToString ()].weak_element1 > 0 )
				{
					boss01EnemyWeekTypeElementInfoIconTarget1 [0].gameObject.SetActive (true);
					GMSingleton<GameManager>.Instance.IconLoader.SetElementIcon (boss01EnemyWeekTypeElementInfoIconTarget1 [0], CacheManager.MonsterMasterData [data.boss01_id.ToString ()].weak_element1);
				}
				
				if(CacheManager.MonsterMasterData [data.boss01_id.ToString ()].weak_element2 > 0 )
				{
					boss01EnemyWeekTypeElementInfoIconTarget1 [1].gameObject.SetActive (true);
					GMSingleton<GameManager>.Instance.IconLoader.SetElementIcon (boss01EnemyWeekTypeElementInfoIconTarget1 [1], CacheManager.MonsterMasterData [data.boss01_id.ToString ()].weak_element2);
				}
				
				if(CacheManager.MonsterMasterData [data.boss01_id.ToString ()].weak_debuff1 > 0 )
				{
					boss01EnemyWeekTypeDebuffInfoIconTarget1 [0].gameObject.SetActive (true);
					
					GMSingleton<GameManager>.Instance.IconLoader.LoadDebuffIcon (boss01EnemyWeekTypeDebuffInfoIconTarget1[0], CacheManager.MonsterMasterData [data.boss01_id.ToString ()].weak_debuff1);
				}
				
				if(CacheManager.MonsterMasterData [data.boss01_id.ToString ()].weak_debuff2 > 0 )
				{
					boss01EnemyWeekTypeDebuffInfoIconTarget1 [1].gameObject.SetActive (true);
					
					GMSingleton<GameManager>.Instance.IconLoader.LoadDebuffIcon (boss01EnemyWeekTypeDebuffInfoIconTarget1[1], CacheManager.MonsterMasterData [data.boss01_id.ToString ()].weak_debuff2);
				}
			}
			else
			{
				boss01TargetObj.SetActive (false);
				boss02TargetObj.SetActive (true);
				
				// The two-boss panel repeats the single-boss steps per row, using the Target1
				// arrays for boss01 and the Target2 arrays for boss02.
				boss02TargetText[0].gameObject.SetActive (true);
				boss02BossIcon[0].gameObject.SetActive (true);
				
				boss02TargetText[0].text += CacheManager.MonsterBaseMasterData [CacheManager.MonsterMasterData [data.boss01_id.ToString ()].base_id.ToString ()].name;
				
				StartCoroutine(Singleton<LobbyAssetBundleController>.Instance.GetSpriteAssetBundle("/Image/icon/Monster/mm" + Singleton<LobbyAssetBundleController>.Instance.ConvertID(CacheManager.MonsterBaseMasterData [CacheManager.MonsterMasterData [data.boss01_id.ToString ()].base_id.ToString ()].id) + "_tex"
				                                                                                   , boss02BossIcon[0]));
				
				GMSingleton<GameManager>.Instance.IconLoader.SetElementIcon (boss02EnemyTypeInfoElementIconTarget1 [0], CacheManager.MonsterMasterData [data.boss01_id.ToString ()].use_element1);
				
				if(CacheManager.MonsterMasterData [data.boss01_id.ToString ()].use_element1 > 0 && CacheManager.MonsterMasterData [data.boss01_id.ToString ()].use_element2 > 0 )
				{
					boss02EnemyTypeInfoElementIconTarget1 [1].gameObject.SetActive (true);
					GMSingleton<GameManager>.Instance.IconLoader.SetElementIcon (boss02EnemyTypeInfoElementIconTarget1 [1], CacheManager.MonsterMasterData [data.boss01_id.ToString ()].use_element2);
				}
				
				if(CacheManager.MonsterMasterData [data.boss01_id.ToString ()].use_debuff1 > 0 )
				{
					boss02EnemyTypeInfoDebuffIconTarget1 [0].gameObject.SetActive (true);
					
					GMSingleton<GameManager>.Instance.IconLoader.LoadDebuffIcon (boss02EnemyTypeInfoDebuffIconTarget1 [0], CacheManager.MonsterMasterData [data.boss01_id.ToString ()].use_debuff1);
				}
				
				if(CacheManager.MonsterMasterData [data.boss01_id.ToString ()].use_debuff2 > 0 )
				{
					boss02EnemyTypeInfoDebuffIconTarget1 [1].gameObject.SetActive (true);
					
					GMSingleton<GameManager>.Instance.IconLoader.LoadDebuffIcon (boss02EnemyTypeInfoDebuffIconTarget1 [1], CacheManager.MonsterMasterData [data.boss01_id.ToString ()].use_debuff2);
				}
				
				if(CacheManager.MonsterMasterData [data.boss01_id.ToString ()].weak_element1 > 0 )
				{
					boss02EnemyWeekTypeElementInfoIconTarget1 [0].gameObject.SetActive (true);
					GMSingleton<GameManager>.Instance.IconLoader.SetElementIcon (boss02EnemyWeekTypeElementInfoIconTarget1 [0], CacheManager.MonsterMasterData [data.boss01_id.ToString ()].weak_element1);
				}
				
				if(CacheManager.MonsterMasterData [data.boss01_id.ToString ()].weak_element2 > 0 )
				{
					boss02EnemyWeekTypeElementInfoIconTarget1 [1].gameObject.SetActive (true);
					GMSingleton<GameManager>.Instance.IconLoader.SetElementIcon (boss02EnemyWeekTypeElementInfoIconTarget1 [1], CacheManager.MonsterMasterData [data.boss01_id.ToString ()].weak_element2);
				}
				
				if(CacheManager.MonsterMasterData [data.boss01_id.ToString ()].weak_debuff1 > 0 )
				{
					boss02EnemyWeekTypeDebuffInfoIconTarget1 [0].gameObject.SetActive (true);
					
					GMSingleton<GameManager>.Instance.IconLoader.LoadDebuffIcon (boss02EnemyWeekTypeDebuffInfoIconTarget1[0], CacheManager.MonsterMasterData [data.boss01_id.ToString ()].weak_debuff1);
				}
				
				if(CacheManager.MonsterMasterData [data.boss01_id.ToString ()].weak_debuff2 > 0 )
				{
					boss02EnemyWeekTypeDebuffInfoIconTarget1 [1].gameObject.SetActive (true);
					
					GMSingleton<GameManager>.Instance.IconLoader.LoadDebuffIcon (boss02EnemyWeekTypeDebuffInfoIconTarget1[1], CacheManager.MonsterMasterData [data.boss01_id.ToString ()].weak_debuff2);
				}
				
				boss02TargetText[1].gameObject.SetActive (true);
				boss02BossIcon[1].gameObject.SetActive (true);
				
				// Second row: the same lookups, keyed by boss02_id.
				boss02TargetText [1].text += CacheManager.MonsterBaseMasterData [CacheManager.MonsterMasterData [data.boss02_id.ToString ()].base_id.ToString ()].name;
				
				StartCoroutine(Singleton<LobbyAssetBundleController>.Instance.GetSpriteAssetBundle("/Image/icon/Monster/mm" + Singleton<LobbyAssetBundleController>.Instance.ConvertID(CacheManager.MonsterBaseMasterData [CacheManager.MonsterMasterData [data.boss02_id.ToString ()].base_id.ToString ()].id) + "_tex"
				                                                                                   , boss02BossIcon[1]));
				GMSingleton<GameManager>.Instance.IconLoader.SetElementIcon (boss02EnemyTypeInfoElementIconTarget2 [0], CacheManager.MonsterMasterData [data.boss02_id.ToString ()].use_element1);
				
				if(CacheManager.MonsterMasterData [data.boss02_id.ToString ()].use_element1 > 0 && CacheManager.MonsterMasterData [data.boss02_id.ToString ()].use_element2 > 0 )
				{
					boss02EnemyTypeInfoElementIconTarget2 [1].gameObject.SetActive (true);
					GMSingleton<GameManager>.Instance.IconLoader.SetElementIcon (boss02EnemyTypeInfoElementIconTarget2 [1], CacheManager.MonsterMasterData [data.boss02_id.ToString ()].use_element2);
				}
				
				if(CacheManager.MonsterMasterData [data.boss02_id.ToString ()].use_debuff1 > 0 )
				{
					boss02EnemyTypeInfoDebuffIconTarget2 [0].gameObject.SetActive (true);
					
					GMSingleton<GameManager>.Instance.IconLoader.LoadDebuffIcon (boss02EnemyTypeInfoDebuffIconTarget2 [0], CacheManager.MonsterMasterData [data.boss02_id.ToString ()].use_debuff1);
				}
				
				if(CacheManager.MonsterMasterData [data.boss02_id.ToString ()].use_debuff2 > 0 )
				{
					boss02EnemyTypeInfoDebuffIconTarget2 [1].gameObject.SetActive (true);
					
					GMSingleton<GameManager>.Instance.IconLoader.LoadDebuffIcon (boss02EnemyTypeInfoDebuffIconTarget2 [1], CacheManager.MonsterMasterData [data.boss02_id.ToString ()].use_debuff2);
				}
				
				if(CacheManager.MonsterMasterData [data.boss02_id.ToString ()].weak_element1 > 0 )
				{
					boss02EnemyWeekTypeElementInfoIconTarget2 [0].gameObject.SetActive (true);
					GMSingleton<GameManager>.Instance.IconLoader.SetElementIcon (boss02EnemyWeekTypeElementInfoIconTarget2 [0], CacheManager.MonsterMasterData [data.boss02_id.ToString ()].weak_element1);
				}
				
				if(CacheManager.MonsterMasterData [data.boss02_id.ToString ()].weak_element2 > 0 )
				{
					boss02EnemyWeekTypeElementInfoIconTarget2 [1].gameObject.SetActive (true);
					GMSingleton<GameManager>.Instance.IconLoader.SetElementIcon (boss02EnemyWeekTypeElementInfoIconTarget2 [1], CacheManager.MonsterMasterData [data.boss02_id.ToString ()].weak_element2);
				}
				
				if(CacheManager.MonsterMasterData [data.boss02_id.ToString ()].weak_debuff1 > 0 )
				{
					boss02EnemyWeekTypeDebuffInfoIconTarget2 [0].gameObject.SetActive (true);
					
					GMSingleton<GameManager>.Instance.IconLoader.LoadDebuffIcon (boss02EnemyWeekTypeDebuffInfoIconTarget2[0], CacheManager.MonsterMasterData [data.boss02_id.ToString ()].weak_debuff1);
				}
				
				if(CacheManager.MonsterMasterData [data.boss02_id.ToString ()].weak_debuff2 > 0 )
				{
					boss02EnemyWeekTypeDebuffInfoIconTarget2 [1].gameObject.SetActive (true);
					
					GMSingleton<GameManager>.Instance.IconLoader.LoadDebuffIcon (boss02EnemyWeekTypeDebuffInfoIconTarget2[1], CacheManager.MonsterMasterData [data.boss02_id.ToString ()].weak_debuff2);
				}
			}
		}
		else
		{
			// With no boss id, only the empty-target text is shown.
			EmptyTargetTextObj.SetActive (true);
			boss01TargetObj.SetActive (false);
			boss02TargetObj.SetActive (false);
		}

		// The wave count is the number of wave entries stored for this quest id.
		waveText.text = CacheManager.DimensionWaveMasterData [questID.ToString()].Count.ToString();

		// missionCnt ends as the number of missions listed for this quest, or 0 when there are
		// none. It decides whether the reward box is created and whether it opens.
		int missionCnt = 0;
		if(CacheManager.DimensionMissionMasterData.ContainsKey(questID.ToString()))
		{
			foreach(KeyValuePair<string,DimensionMissionDataModel> kvp in CacheManager.DimensionMissionMasterData[questID.ToString()])
			{
				missionNameText[missionCnt].text = kvp.Value.summery;
				missionCnt++;
			}
		}else
		{
			MissionInObj.SetActive (false);
			EmptyMissionObj.SetActive (true);
		}

		
		GameObject Item = null;
		// A reward box is created only when the quest has missions and a non-zero
		// mission_treasure_id.
		if (missionCnt != 0 && data.mission_treasure_id != 0) {
			Item = Instantiate<GameObject> (Singleton<GuildRaidController>.Instance.CtrlObj.MissionReward);
			Item.transform.SetParent (MissionItem.transform);
			Singleton<GameUIManager>.Instance.InitRectTransform (Item, Vector3.one);
		}
		int missionCheck = 0;
		// Per-quest mission results from user data, where a value of 1 at index i marks mission i
		// as cleared. A null list leaves all checks hidden.
		List<int> questClearMissionList = Singleton<GameDataManager>.Instance.userGuildRaidMissionData.GetData(questID);
		
		if (questClearMissionList != null)
		{
			for (int i = 0; i < questClearMissionList.Count; i++)
			{
				if (questClearMissionList[i] == 1)
				{
					MissionCheck[i].SetActive (true);
					missionCheck ++;
				}
			}
		}
		
		if (Item != null) {
			// The box opens when at least as many missions are cleared as exist. 3 of 3 opens it,
			// while a list of 1, 0, 1 against three missions counts 2 and keeps it closed.
			if (missionCheck >= missionCnt) {
				Item.GetComponent<Animator> ().SetBool ("OpenFlag", true);
			} else {
				Item.GetComponent<Animator> ().SetBool ("OpenFlag", false);
			}
		}

		// 表示ギミック設定
		if (CacheManager.DimensionGimmickMasterData.ContainsKey (questID.ToString ()))
		{
			// i walks the GimmickObj slots in step with the gimmick entries.
			int i = 0;
			foreach (KeyValuePair<string, DimensionGimmickDataModel> kvp in CacheManager.DimensionGimmickMasterData[questID.ToString()])
			{
				// ギミックアイコン設定
				GameObject obj = Instantiate(GimmickIconPre);
				obj.transform.SetParent (GimmickObj [i].transform);
				Singleton<GameUIManager>.Instance.InitRectTransform (obj, Vector3.one);
				GimmickIconController ctrl = obj.GetComponent<GimmickIconController>();
				ctrl.GimmickLv = kvp.Value.gimmick_lv;
				ctrl.GimmickId = kvp.Value.gimmick_id;
				ctrl.Init();
				
				i++;
			}
		}

		//解放条件
		string rlesCnd = Singleton<GameDataManager>.Instance.userGuildRaidQuestData.RequiredConditions (raidId,questID);
		// A non-empty requirement string means the quest is still locked. The search and settings
		// buttons are hidden and the requirement text is shown instead; RoomCreateBtn is left as
		// it is.
		if (rlesCnd != string.Empty)
		{
			SarchBtn.gameObject.SetActive (false);
			MultiBtn.gameObject.SetActive (false);

			ReleaseCondition.SetActive (true);
			ReleaseConditionText.text = rlesCnd;
		}
		// -1 means no bonus element. Any other id indexes the IconLoader.Element sprite array
		// directly.
		if(data.bonus_element_id1 != -1)
		{
			ElementIcon01.gameObject.SetActive(true);
			ElementIcon01.sprite = GMSingleton<GameManager>.Instance.IconLoader.Element [data.bonus_element_id1];
		}
		else
		{
			ElementIcon01.gameObject.SetActive(false);
		}
		
		if(data.bonus_element_id2 != -1)
		{
			ElementIcon02.gameObject.SetActive(true);
			ElementIcon02.sprite = GMSingleton<GameManager>.Instance.IconLoader.Element [data.bonus_element_id2];
		}
		else
		{
			ElementIcon02.gameObject.SetActive(false);
		}
		
		// Shown as "x" followed by the amount, so 5 gives "x5".
		MissionItemValueText.text = "x" + data.mission_treasure_value.ToString ();
	}

	/// <summary>
	/// Pushes roomSetting into the setting page and attaches its input handlers. Subscriptions
	/// added with AddTo(this) end when this panel is destroyed.
	/// </summary>
	IEnumerator ChangeRoomSetting(int minLv, int maxLv)
	{
		yield return null;    // フレームを跨がないと値が初期化されている
		
		yield return null;
		
		roomSettingController.roomNameInputField_Fix.text = roomSetting.roomName;
		roomSettingController.passwardInputField_Fix.text = roomSetting.passward;
		// Ending an edit trims the name and restores the placeholder colour that RoomCreateBtn may
		// have turned red.
		roomSettingController.roomNameInputField_Fix.OnEndEditAsObservable().TakeUntilDestroy(this).Subscribe(_ => 
		{
			roomSettingController.roomNameInputField_Fix.text = roomSettingController.roomNameInputField_Fix.text.Trim();
			roomSettingController.roomNameInputField_Fix.placeholder.color = DefColor;
		}).AddTo(this);

		roomSettingController.LimitRankSwitch.isOn = roomSetting.limitRankSwitch;
		
		string getStr = string.Empty;
		
		// The saved three-digit string is preferred; otherwise minLv is formatted to three digits,
		// so 1 becomes "001".
		if(PlayerPrefs.HasKey(Singleton<GameDataManager>.Instance.GetLoginId().ToString() + "LimitRankDef"))
		{
			getStr = PlayerPrefs.GetString (Singleton<GameDataManager>.Instance.GetLoginId().ToString() + "LimitRankDef");
		}
		else
		{
			getStr = string.Format("{0:D3}", minLv);
		}
		
		// limitNum receives the integer value, while the loop below sets each digit counter.
		roomSetting.limitRank = Convert.ToInt32(getStr);
		roomSettingController.limitNum.Value = roomSetting.limitRank;
		
		// Each character becomes one digit counter, so "045" sets ColNum to 0, 4 and 5. Each
		// counter is bound to its text so later changes are displayed.
		for (int i = 0; i < getStr.ToString().Length; i++)
		{
			var style = getStr.ToString()[i];
			roomSettingController.ColNum[i].SubscribeToText(roomSettingController.ColNumText[i]).AddTo(this);
			roomSettingController.ColNum[i].Value = style.ToInt32();
		}
		
		// Up buttons add one to their digit and wrap 9 back to 0.
		roomSettingController.ColNumUpBtn[0].OnClickAsObservable().Subscribe(_ => 
		{
			roomSettingController.ColNum[0].Value++;
			if (roomSettingController.ColNum[0].Value > 9) {
				roomSettingController.ColNum [0].Value = 0;
			}
			
			// If all three digits end at 0, the last digit is forced to 1, so the rank limit read
			// back later is never below 1. For example, pressing down on the last digit of 0,0,1
			// gives 0,0,0, which is reset to 0,0,1.
			if (roomSettingController.ColNum[0].Value == 0 && roomSettingController.ColNum[1].Value == 0 && roomSettingController.ColNum[2].Value == 0) {
				
				roomSettingController.ColNum[2].Value = 1;
				
			}
		}).AddTo(this);
		
		roomSettingController.ColNumUpBtn[1].OnClickAsObservable().Subscribe(_ => 
		{
			roomSettingController.ColNum[1].Value++;
			if(roomSettingController.ColNum[1].Value > 9)
			{
				roomSettingController.ColNum[1].Value = 0;
			}
			
			if (roomSettingController.ColNum[0].Value == 0 && roomSettingController.ColNum[1].Value == 0 && roomSettingController.ColNum[2].Value == 0) {
				
				roomSettingController.ColNum[2].Value = 1;
				
			}
		}).AddTo(this);
		
		roomSettingController.ColNumUpBtn[2].OnClickAsObservable().Subscribe(_ => 
		{
			roomSettingController.ColNum[2].Value++;
			
			if(roomSettingController.ColNum[2].Value > 9)
			{
				roomSettingController.ColNum[2].Value = 0;
			}
			
			if (roomSettingController.ColNum[0].Value == 0 && roomSettingController.ColNum[1].Value == 0 && roomSettingController.ColNum[2].Value == 0) {
				
				roomSettingController.ColNum[2].Value = 1;
				
			}
		}).AddTo(this);
		
		// Down buttons mirror the up buttons, subtracting one and wrapping 0 to 9, with the same
		// all-zero rule.
		roomSettingController.ColNumDownBtn[0].OnClickAsObservable().Subscribe(_ => 
		{
			roomSettingController.ColNum[0].Value--;
			
			if(roomSettingController.ColNum[0].Value < 0)
			{
				roomSettingController.ColNum[0].Value = 9;
			}
			
			if (roomSettingController.ColNum[0].Value == 0 && roomSettingController.ColNum[1].Value == 0 && roomSettingController.ColNum[2].Value == 0) {
				
				roomSettingController.ColNum[2].Value = 1;
				
			}
		}).AddTo(this);
		
		roomSettingController.ColNumDownBtn[1].OnClickAsObservable().Subscribe(_ => 
		{
			roomSettingController.ColNum[1].Value--;
			if(roomSettingController.ColNum[1].Value < 0)
			{
				roomSettingController.ColNum[1].Value = 9;
			}
			
			if (roomSettingController.ColNum[0].Value == 0 && roomSettingController.ColNum[1].Value == 0 && roomSettingController.ColNum[2].Value == 0) {
				
				roomSettingController.ColNum[2].Value = 1;
				
			}
		}).AddTo(this);
		
		roomSettingController.ColNumDownBtn[2].OnClickAsObservable().Subscribe(_ => 
		{
			roomSettingController.ColNum[2].Value--;
			if(roomSettingController.ColNum[2].Value < 0)
			{
				roomSettingController.ColNum[2].Value = 9;
			}
			
			if (roomSettingController.ColNum[0].Value == 0 && roomSettingController.ColNum[1].Value == 0 && roomSettingController.ColNum[2].Value == 0) {
				
				roomSettingController.ColNum[2].Value = 1;
				
			}
		}).AddTo(this);

		// The switch value is stored in roomSetting and drives the switch animation; OnJoinedLobby
		// passes it into the room properties.
		roomSettingController.LimitRankSwitch.OnValueChangedAsObservable().Subscribe(value => 
			{
				roomSetting.limitRankSwitch = value;
				roomSettingController.SwitchAnim.SetBool("SwitchFlag", value);
			}
		).AddTo (this);
		
		
		// パスワードの制限
		roomSettingController.passwardInputField_Fix.OnEndEditAsObservable().TakeUntilDestroy(roomSettingController).Subscribe (pass => {
			
			// The password is accepted as typed when it has at least 4 characters and int.TryParse
			// succeeds on each character alone, as with "0123" or "12345".
			bool IsNum = true;
			int tryNum;
			
			for(int i = 0; i < pass.Length; i++)
			{
				
				if(!int.TryParse(pass[i].ToString(), out tryNum))
				{
					IsNum = false;
					break;
				}
			}
			
			if(pass.Length < 4 || !IsNum)
			{
				// An empty entry is allowed and simply leaves the field empty.
				if(pass.Length < 1)
				{
					roomSettingController.passwardInputField_Fix.text = string.Empty;
				}
				else
				{
					// Other rejected input is converted with ConvertToHankaku and checked again by
					// the same rules. If it still fails, the error popup opens and the field is
					// cleared; otherwise the converted text replaces the entry.
					string px = pass.ConvertToHankaku();
					
					IsNum = true;
					
					for(int i = 0; i < px.Length; i++)
					{
						
						if(!int.TryParse(px[i].ToString(), out tryNum))
						{
							IsNum = false;
							break;
						}
					}
					
					if(px.Length < 4 || !IsNum)
					{
						MakePasswardErrorPopup();
						roomSettingController.passwardInputField_Fix.text = string.Empty;
					}
					else
					{
						roomSettingController.passwardInputField_Fix.text = px.ToString();
					}
				}
			}
			else
			{
				roomSettingController.passwardInputField_Fix.text = pass.ToString();
			}
		}).AddTo(this);
		
	}
	
	
	
	// ルームを作る
	public void CreateRoom(string roomName, RoomOptions roomOptions)
	{
		// 通信中のローディング画面を出す
		Singleton<GameUIManager>.Instance.ctrlLoading.MakeSmallLoadingWindow(LoadingController.LoadType.Load);
		
		// PUN reports the outcome through OnCreatedRoom or OnPhotonCreateRoomFailed on this
		// component.
		PhotonNetwork.CreateRoom(roomName, roomOptions, TypedLobby.Default);
	}
	
	//今作ったルームに入れた時
	void OnCreatedRoom()
	{
		// Ignored until Init has run, and also while GameChatManager reports a battle join from
		// chat.
		if(!IsInit)
			return;
		
		if(Singleton<GameChatManager>.Instance.IsBattleJoinFromChat)
			return;
		
		// Stops the transition sound started in the create callback.
		CtrlGuild.CtrlObj.Playback.Stop ();
		
		// Pausing the message queue keeps incoming Photon messages waiting during the scene change
		// instead of handling them in this scene.
		PhotonNetwork.isMessageQueueRunning = false;
		
		// Back handlers are cleared because this panel is about to be destroyed along with the
		// scene change.
		Singleton<BackButtonManager>.Instance.ButtonListClear();
		
		Singleton<BackButtonManager>.Instance.SetEneble(true);
		
		// Recorded so the battle lobby knows the player came from the guild raid scene.
		Singleton<GameDataManager>.Instance.lobby_prev_scene_name = SCENE_NAME.GuildRaid;
		
		Singleton<GameSceneManager>.Instance.ChangeScene(SCENE_NAME.BattleLobby);
		
		Destroy(this.gameObject);
		Singleton<GameUIManager>.Instance.ctrlLoading.DestroyLoadingWindow();
	}
	
	//ルームを作成できなかった時
	void OnPhotonCreateRoomFailed()
	{
		// Same guards as OnCreatedRoom.
		if(!IsInit)
			return;

		if(Singleton<GameChatManager>.Instance.IsBattleJoinFromChat)
			return;
		
		CtrlGuild.CtrlObj.Playback.Stop ();
		
		Singleton<GuildRaidButtonManager>.Instance.isDown = false;
		Singleton<GameUIManager>.Instance.ctrlLoading.DestroyLoadingWindow();
		// The loading window is removed before the failure popup opens, and the back button is
		// re-enabled so the popup's own back handler can be used.
		MakeFieldCreateRoom ();
		Singleton<BackButtonManager>.Instance.SetEneble(true);
	}
	
	/// <summary>
	/// Resets the create flag and shows a one-button popup saying the room could not be created.
	/// Both the OK click and the back button close it after its close animation and then destroy
	/// it.
	/// </summary>
	public GameObject MakeFieldCreateRoom ()
	{
		RoomSetingStatus.IsRoomCreate = false;

		GameObject pop = (GameObject)Instantiate (Resources.Load ("Popup01Medium"));
		RectTransform popRect = pop.GetComponent<RectTransform> ();
		popRect.SetParent (Singleton<GameUIManager>.Instance.Canvas.transform);
		popRect.localPosition = Vector3.zero;
		popRect.localScale = Vector3.one;
		popRect.sizeDelta = Vector2.zero;
		
		PopupObjects popupObj = pop.GetComponent<PopupObjects> ();
		popupObj.titleText.text = "確認";
		popupObj.detailText.text = "ルームを作成することができませんでした。\n通信状況の良い場所で再度作成してください。";

		// The OK click is taken once (First) and only while isDown is false. isDown is held true
		// during the close animation so no other button reacts.
		popupObj.positiveBtn.OnClickAsObservable().Where (x => Singleton<GuildRaidButtonManager>.Instance.isDown == false).First().Subscribe (_ =>  {
			Singleton<BackButtonManager>.Instance.SetEneble(false);
			// Removes the back handler this popup registered below, so a later back press does not
			// target the destroyed popup.
			Singleton<BackButtonManager>.Instance.DeleteLastEvent();
			Singleton<GuildRaidButtonManager>.Instance.isDown = true;
			popupObj.closeAnim.WaitBooleanEndEvent ("PopupFlag", false, () => {
				Singleton<BackButtonManager>.Instance.SetEneble(true);
				Singleton<GuildRaidButtonManager>.Instance.isDown = false;
				Destroy (pop);
			});
		});

		Singleton<BackButtonManager>.Instance.SetEvent(this, () => {
			Singleton<BackButtonManager>.Instance.SetEneble(false);
			Singleton<GuildRaidButtonManager>.Instance.isDown = true;
			popupObj.closeAnim.WaitBooleanEndEvent ("PopupFlag", false, () => {
				Singleton<BackButtonManager>.Instance.SetEneble(true);
				Singleton<GuildRaidButtonManager>.Instance.isDown = false;
				Destroy (pop);
			});
		}, SE_NAME.OK_SMALL );

		return pop;
	}
	
	/// <summary>
	/// Photon callback after Connect reaches the lobby; it acts on the RaidRoomStatus set by the
	/// create or search button.
	/// </summary>
	void OnJoinedLobby()
	{
		if(!IsInit)
			return;
		
		if(Singleton<GameChatManager>.Instance.IsBattleJoinFromChat)
			return;
		
		// CREATE: resume the message queue, initialise the player with the selected unit, collect
		// the player's properties and build the room.
		if (CtrlGuild != null && CtrlGuild.raidRoomStatus == GuildRaidController.RaidRoomStatus.CREATE) {
			
			PhotonNetwork.isMessageQueueRunning = true;
			PhotonNetwork.autoCleanUpPlayerObjects = false;
			
			PhotonNetwork.automaticallySyncScene = false;
			
			
			
			Singleton<GuildRaidController>.Instance.CtrlTop.InitPlayer(select_unit_id,EventType);
			
			string password = roomSetting.passward;
			int limitRankNum = roomSetting.limitRank;
			// The job property is read both as a number and as its string form, and both go into
			// the room hash.
			int Job = Convert.ToInt32(PhotonNetwork.player.customProperties[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.JOB)]);
			string JobName = PhotonNetwork.player.customProperties[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.JOB)].ToString();
			
			string roomNameInput = roomSetting.roomName;
			string userName = Singleton<UserDataController>.Instance.UserName;
			
			string playerID = PhotonNetwork.player.customProperties [lobbyStr.GetPlayerPropaty (LobbyString.PLAYER_PROPATY.ID)].ToString ();
			string iconID = Singleton<UserDataController>.Instance.IconId.ToString ();

			GameDataManager.QuestType type = GameDataManager.QuestType.EVENTMULTIQUEST;
			
			int leaderUnitID = (int)lobbyStr.GetPlayerLeaderUnit(PhotonNetwork.player.customProperties);
			int leaderUnitSkinId = lobbyStr.GetPlayerUnitSkinID(PhotonNetwork.player.customProperties);

			int leaderUnitAwakening = lobbyStr.GetPlayerUnitAwakening(PhotonNetwork.player.customProperties);
			
			RoomOptions roomOptions = new RoomOptions();
			// The room starts hidden, closed to joiners and limited to four players.
			roomOptions.isVisible = false;
			
			//最初は入れないように
			roomOptions.isOpen = false;
			
			roomOptions.maxPlayers = 4;
			// The settings and leader unit details are packed into the room's custom properties;
			// SetRoomString supplies which of them the lobby can see.
			roomOptions.customRoomProperties = Singleton<MultiPropertyManager>.Instance.SetRoomHash (password,QuestId, DifficultyID, limitRankNum,  roomSetting.limitRankSwitch, leaderUnitID, Job, JobName, roomNameInput, userName, type ,EventType, Singleton<GameDataManager>.Instance.userMultiFeverTimeNum,playerID,iconID,leaderUnitSkinId,leaderUnitAwakening);
			roomOptions.customRoomPropertiesForLobby = Singleton<MultiPropertyManager>.Instance.SetRoomString ();
			
			long CurrentUnixTime = Singleton<GameDataManager>.Instance.GetCurrentUnixTime();
			
			// The room name is the user id followed by the current Unix time as text, so id 123
			// and time 4567 give "1234567".
			CreateRoom (Singleton<UserDataController>.Instance.Id.ToString() + CurrentUnixTime.ToString(), roomOptions);
		}
		else if (CtrlGuild != null && CtrlGuild.raidRoomStatus == GuildRaidController.RaidRoomStatus.SEARCH) {

			// SEARCH: nothing happens when a room select screen already exists, so a second lobby
			// join does not open another one.
			if(Singleton<GuildRaidController>.Instance.CtrlObj.RoomSelect != null)
				return;

			PhotonNetwork.isMessageQueueRunning = true;
			PhotonNetwork.autoCleanUpPlayerObjects = false;
			
			PhotonNetwork.automaticallySyncScene = false;
			// For searching, the player is initialised with unit id 0, unlike CREATE, which uses
			// the selected unit.
			Singleton<GuildRaidController>.Instance.CtrlTop.InitPlayer(0,EventType);

			GuildRaidRoomSearchController ctr = CtrlGuild.CtrlInstance.InstanceRoomSelect (CtrlGuild.CtrlObj.UIRoot.transform).GetComponent<GuildRaidRoomSearchController> ();
			// The search screen receives the quest record id stored in SetGuildRaid.
			ctr.refine_id = refine_id;
			ctr.Init (false);

			Singleton<BackButtonManager>.Instance.SetEneble(true);
		}
	}

	/// <summary>
	/// Passes fixed trailing arguments 0 and false. The BBS button supplies the quest id, the multi
	/// quest type, the controller's GuildRaidId and the GuildRaid event type.
	/// </summary>
	public void CreateBBS(int quest_id, GameDataManager.QuestType quest_type,  int difficultyID, GameDataManager.EventType event_type)
	{
		Singleton<BBSInstance>.Instance.CreateBBSMain (quest_id, quest_type, difficultyID, event_type, 0, false);
	}

	/// <summary>
	/// Creates the item list popup under the canvas and hands it this quest's record.
	/// </summary>
	void InstanceGuildRaidItemListPopup (DimensionQuestDataModel data)
	{
		GameObject Pop = Instantiate<GameObject> (GuildRaidItemListPopupPre);
		Pop.transform.SetParent (Singleton<GameUIManager>.Instance.Canvas.transform);
		Singleton<GameUIManager>.Instance.InitRectTransform (Pop, Vector3.one);
		Pop.GetComponent<GuildRaidRewardAwakeItemListController>().Init(data);
	}

	//イベントの終了時間になりました
	public void MakeEventEndPopup (Action action)
	{
		// Popup saying the event has ended. action may be null; otherwise it runs after the close
		// animation, whether OK or back closed the popup, and before the popup is destroyed.
		GameObject pop = (GameObject)Instantiate (Resources.Load ("Popup01Medium"));
		RectTransform popRect = pop.GetComponent<RectTransform> ();
		popRect.SetParent (Singleton<GameUIManager>.Instance.Canvas.transform);
		popRect.localScale = Vector3.one;
		popRect.localPosition = Vector3.zero;
		popRect.sizeDelta = Vector2.zero;
		
		PopupObjects popupObj = pop.GetComponent<PopupObjects> ();
		popupObj.titleText.text = "確認";
		popupObj.detailText.text = "イベントが終了しました。";

		// The OK subscription ends with the popup through AddTo(pop), and also ends if this panel
		// is destroyed first.
		popupObj.positiveBtn.OnClickAsObservable().First().TakeUntilDestroy(this).Subscribe(_ => 
		{
			Singleton<GuildRaidButtonManager>.Instance.isDown = true;
			Singleton<BackButtonManager>.Instance.DeleteLastEvent();
			Singleton<BackButtonManager>.Instance.SetEneble(false);

			popupObj.closeAnim.WaitBooleanEndEvent ("PopupFlag", false, () => {
				Singleton<BackButtonManager>.Instance.SetEneble(true);
				Singleton<GuildRaidButtonManager>.Instance.isDown = false;
				if(action != null)
					action();
				Destroy (pop);
			});

		}).AddTo(pop);

		Singleton<BackButtonManager>.Instance.SetEvent(this, () => {
			Singleton<GuildRaidButtonManager>.Instance.isDown = true;
			Singleton<BackButtonManager>.Instance.SetEneble(false);
			
			popupObj.closeAnim.WaitBooleanEndEvent ("PopupFlag", false, () => {
				Singleton<BackButtonManager>.Instance.SetEneble(true);
				Singleton<GuildRaidButtonManager>.Instance.isDown = false;
				if(action != null)
					action();
				Destroy (pop);
			});
		}, SE_NAME.OK_SMALL );
	}
	
	//レイドボスがない
	public void MakeRaidEventEndPopup (Action action)
	{
		// Same structure as MakeEventEndPopup, with a message that no raid boss is currently
		// present.
		GameObject pop = (GameObject)Instantiate (Resources.Load ("Popup01Medium"));
		RectTransform popRect = pop.GetComponent<RectTransform> ();
		popRect.SetParent (Singleton<GameUIManager>.Instance.Canvas.transform);
		popRect.localScale = Vector3.one;
		popRect.localPosition = Vector3.zero;
		popRect.sizeDelta = Vector2.zero;
		
		PopupObjects popupObj = pop.GetComponent<PopupObjects> ();
		popupObj.titleText.text = "確認";
		popupObj.detailText.text = "現在レイドボスは出現しておりません。";

		popupObj.positiveBtn.OnClickAsObservable().First().TakeUntilDestroy(this).Subscribe(_ => 
		{
			Singleton<GuildRaidButtonManager>.Instance.isDown = true;
			Singleton<BackButtonManager>.Instance.DeleteLastEvent();
			Singleton<BackButtonManager>.Instance.SetEneble(false);
			
			popupObj.closeAnim.WaitBooleanEndEvent ("PopupFlag", false, () => {
				Singleton<BackButtonManager>.Instance.SetEneble(true);
				Singleton<GuildRaidButtonManager>.Instance.isDown = false;
				if(action != null)
					action();
				Destroy (pop);
			});

		}).AddTo(pop);
		
		Singleton<BackButtonManager>.Instance.SetEvent(this, () => {
			Singleton<GuildRaidButtonManager>.Instance.isDown = true;
			Singleton<BackButtonManager>.Instance.SetEneble(false);
			
			popupObj.closeAnim.WaitBooleanEndEvent ("PopupFlag", false, () => {
				Singleton<BackButtonManager>.Instance.SetEneble(true);
				Singleton<GuildRaidButtonManager>.Instance.isDown = false;
				if(action != null)
					action();
				Destroy (pop);
			});
		}, SE_NAME.OK_SMALL );
	}
	
	/// <summary>
	/// Popup asking for a four-digit number, opened by the password check in ChangeRoomSetting; it
	/// carries no follow-up action.
	/// </summary>
	public GameObject MakePasswardErrorPopup ()
	{
		GameObject pop = (GameObject)Instantiate (Resources.Load ("Popup01Medium"));
		RectTransform popRect = pop.GetComponent<RectTransform> ();
		popRect.SetParent (Singleton<GameUIManager>.Instance.Canvas.transform);
		popRect.localScale = Vector3.one;
		popRect.localPosition = Vector3.zero;
		popRect.sizeDelta = Vector2.zero;
		
		PopupObjects popupObj = pop.GetComponent<PopupObjects> ();
		popupObj.titleText.text = "確認";
		popupObj.detailText.text = "４桁の数字を入力してください。";
		
		popupObj.positiveBtn.OnClickAsObservable().First().TakeUntilDestroy(this).Subscribe(_ => 
		{
			Singleton<GuildRaidButtonManager>.Instance.isDown = true;
			Singleton<BackButtonManager>.Instance.DeleteLastEvent();
			Singleton<BackButtonManager>.Instance.SetEneble(false);
			
			popupObj.closeAnim.WaitBooleanEndEvent ("PopupFlag", false, () => {
				Singleton<BackButtonManager>.Instance.SetEneble(true);
				Singleton<GuildRaidButtonManager>.Instance.isDown = false;
				Destroy (pop);
			});
			
		}).AddTo(pop);
		
		Singleton<BackButtonManager>.Instance.SetEvent(this, () => {
			Singleton<GuildRaidButtonManager>.Instance.isDown = true;
			Singleton<BackButtonManager>.Instance.SetEneble(false);
			
			popupObj.closeAnim.WaitBooleanEndEvent ("PopupFlag", false, () => {
				Singleton<BackButtonManager>.Instance.SetEneble(true);
				Singleton<GuildRaidButtonManager>.Instance.isDown = false;
				Destroy (pop);
			});
		}, SE_NAME.OK_SMALL );
		
		return pop;
	}

	/// <summary>
	/// Plain holder for the values entered on the setting page. It keeps empty strings, 0 and false
	/// until Init and the setting page fill it.
	/// </summary>
	class RoomSetting
	{
		public string roomName = string.Empty;
		public string passward = string.Empty;
		public int limitRank = 0;
		public bool limitRankSwitch = false;		
	}
	
	/// <summary>
	/// Set by the unit-select callback of RoomCreateBtn and used by OnJoinedLobby for InitPlayer.
	/// </summary>
	private long select_unit_id;
	/// <summary>
	/// Quest record id from SetGuildRaid, handed to the room search controller.
	/// </summary>
	private int refine_id;

	/// <summary>
	/// Cached in Init. Its raidRoomStatus carries the chosen flow from the buttons to
	/// OnJoinedLobby.
	/// </summary>
	private GuildRaidController CtrlGuild;
}
