/*
 * Holds the scene references and private state for a lobby quest detail panel: buttons for
 * ordering, cancelling, room settings and solo or multi play, plus text and icon slots for quest,
 * mission, drop, boss, gimmick and bonus data. Quest identity is kept in private fields (event
 * flag, QuestId, DifficultyID, EventType, select_unit_id). Awake sets up the two private helpers,
 * a LobbyString and a RoomSetting, so both are non-null once the component has woken.
 */
using UnityEngine;
using UnityEngine.UI;
using UniRx;

public partial class LobbyQuestDetailController : MonoBehaviourCustom {
	public Button OrderBtn;
	public Button CancelBtn;
	public Button roomSettingBtn;
	public Text questNameText;
	public Text staminaText;
	public Text waveText;
	public RawImage AchievementIcon;
	public GameObject AchievementObj;
	public OnEventWaitAnimator closeAnim;
	/// <summary>
	/// The initializers give mission checks, mission names and drop images a default length of
	/// three each.
	/// </summary>
	public GameObject[] MissionCheck = new GameObject[3];
	public Text[] missionNameText = new Text[3];
	public RawImage[] DropItemImage = new RawImage[3];
	private LobbyString lobbyStr;
	public GameObject[] QuestTypeIcon;
	private bool IsEvent;
	private int QuestId;
	private int DifficultyID;
	public Text LocationNameText;
	public Text LimitTimeText;
	public Animator PageChangeAnim;
	public Button RoomCreateBtn;
	public LobbyRoomSettingController roomSettingController;
	public Button CallBBSBtn;
	public Slider HpValue;
	public GameObject MissionObj;
	public GameObject RaidObj;
	public Text HaveValuePointText;
	public GameObject EmptyTargetTextObj;
	public GameObject MissionInObj;
	public GameObject EmptyMissionObj;
	public Text RequiredLvText;
	public Text GCCount;

	public Text ContinueLimitValueText;
	public Text FirstClearBonusMRExpValueText;
	public GameObject FirstClearBonusMRExpObj;
	public GameObject FirstClearIconObj;

	private Color DefColor;
	public GameObject GetRaidMiniEventObj;
	public Text GetRaidMiniEventPointText;
	public Button SoloBtn;
	public Button MultiBtn;
	public GameObject PossibleAutoObj;
	public GameObject ImPossibleAutoObj;

	public Text Target01BossNameText;
	public RawImage Target01BossIcon;
	/// <summary>
	/// Each boss group (Target01 and both Target02 sets) defaults to two slots per icon kind:
	/// element, debuff, WeekElement and WeekDebuff.
	/// </summary>
	public Image[] Target01BossElementIcon = new Image[2];
	public RawImage[] Target01BossDebuffIcon = new RawImage[2];
	public Image[] Target01BossWeekElementIcon = new Image[2];
	public RawImage[] Target01BossWeekDebuffIcon = new RawImage[2];

	public Text Target02BossNameText_1;
	public RawImage Target02BossIcon_1;
	public Image[] Target02BossElementIcon_1 = new Image[2];
	public RawImage[] Target02BossDebuffIcon_1 = new RawImage[2];
	public Image[] Target02BossWeekElemetIcon_1 = new Image[2];
	public RawImage[] Target02BossWeekDebuffIcon_1 = new RawImage[2];

	public Text Target02BossNameText_2;
	public RawImage Target02BossIcon_2;
	public Image[] Target02BossElementIcon_2 = new Image[2];
	public RawImage[] Target02BossDebuffIcon_2 = new RawImage[2];
	public Image[] Target02BossWeekElemetIcon_2 = new Image[2];
	public RawImage[] Target02BossWeekDebuffIcon_2 = new RawImage[2];
	public GameObject[] TargetBossObj = new GameObject[2];
	public GameObject[] DropRareIcon = new GameObject[3];

	/// <summary>
	/// Stays GameDataManager.EventType.None until something assigns an event type.
	/// </summary>
	private GameDataManager.EventType EventType = GameDataManager.EventType.None;

	public GameObject MultiInfoBalloon;
	/// <summary>
	/// This instance is replaced in Awake.
	/// </summary>
	private LobbyQuestDetailController.RoomSetting roomSetting = new LobbyQuestDetailController.RoomSetting();
	public Text MRText;
	private bool IsInit;

	private long select_unit_id;

	public GameObject GimmickIconPre;

	public GameObject[] GimmickObj;
	public Text LightLvText;
	public Text SynthesisAddDmgText;
	public Text SynthesisMinusDmgText;
	public GameObject EmptyLightLvObj;
	public Text MissionRewardValueText;
	public Image[] ElementBonusIcon = new Image[2];

	/// <summary>
	/// Relative API paths with no leading slash; the three differ only in the multi, event/raid or
	/// event/multi segment before host/start.
	/// </summary>
	private const string startMultiHostUrl = "api/quest/multi/host/start";
	private const string startRaidEventHostUrl = "api/quest/event/raid/host/start";
	private const string startEventHostUrl = "api/quest/event/multi/host/start";

	void Awake()
	{
		this.lobbyStr = new LobbyString();

		// Swaps in a new RoomSetting, discarding the one made by the field initializer.
		this.roomSetting = new LobbyQuestDetailController.RoomSetting();
	}
}
