/*
 * Builds the quest detail panel in a battle lobby and keeps its quest-change button in step with
 * the player's room role. On Awake it creates its string and room-setting helpers and turns on the
 * global header image and the UI back button. It then subscribes to a per-frame update that shows
 * the change-quest button only while the local client is the Photon master client, and it hides
 * the empty-drop and empty-synthesis placeholders.
 */
using System;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using UnityEngine.UI;

namespace BattleLobby
{
    public partial class BattleLobbyQuestDetailController : MonoBehaviour
    {
        public Text QuestNameText;
        public Text StaminaText;
        public Text WaveText;
        public RawImage MissionRewardIcon;
        public GameObject MissionAchievementObj;
        public GameObject[] QuestTypeIcon;
        public Button BBSBtn;
        public Button RoomSettingBtn;
        public Button ChangeQuestBtn;
        public Button CloseBtn;
        public OnEventWaitAnimator closeAnim;
        /// <summary>
        /// Created fresh in Awake, so it is null for any code that runs before Awake.
        /// </summary>
        LobbyString lobbyStr;

        /// <summary>
        /// Also created in Awake; no inspector value is used for it.
        /// </summary>
        RoomSetting roomSetting;
        public Text LocationNameText;
        public Text LimitTimeText;

        /// <summary>
        /// These lengths are only defaults, because Unity overwrites serialized public fields with
        /// the values set in the inspector when the component loads.
        /// </summary>
        public RawImage[] DropIcon = new RawImage[3];
        public GameObject[] MissionCheck = new GameObject[3];
        public Text[] MissionNameText = new Text[3];
        public Button CallBBSBtn;
        public Slider HpValue;
        public Text GCCount;
        public GameObject MissionObj;
        public GameObject RaidObj;
        public Text HaveValuePointText;
        public GameObject EmptyTargetTextObj;
        public GameObject MissionInObj;
        public GameObject EmptyMissionObj;
        public Text RequiredLvText;
        public Text ContinueLimitValueText;
        public Text FirstClearBonusMRExpValueText;
        public GameObject FirstClearBonusObj;
        public GameObject FirstClearIconObj;
        public GameObject GetMiniRaidPointObj;
        public Text GetMiniRaidPointValueText;
        public GameObject PossibleAutoObj;
        public GameObject ImPossibleAutoObj;

        /// <summary>
        /// The same default-length rule applies to every array initializer in this class.
        /// </summary>
        public GameObject[] TargetBossObj = new GameObject[2];
        public Text Target01BossNameText;
        public Image[] Target01BossElementIcon = new Image[2];
        public RawImage[] Target01BossDebuffIcon = new RawImage[2];
        public Image[] Target01BossWeekElementIcon = new Image[2];
        public RawImage[] Target01BossWeekDebuffIcon = new RawImage[2];
        public RawImage Target01BossIcon;

        public Text Target02BossNameText_1;
        public Image[] Target02BossElementIcon_1 = new Image[2];
        public RawImage[] Target02BossDebuffIcon_1 = new RawImage[2];
        public Image[] Target02BossWeekElemetIcon_1 = new Image[2];
        public RawImage[] Target02BossWeekDebuffIcon_1 = new RawImage[2];
        public RawImage Target02BossIcon_1;

        public Text Target02BossNameText_2;
        public Image[] Target02BossElementIcon_2 = new Image[2];
        public RawImage[] Target02BossDebuffIcon_2 = new RawImage[2];
        public Image[] Target02BossWeekElemetIcon_2 = new Image[2];
        public RawImage[] Target02BossWeekDebuffIcon_2 = new RawImage[2];
        public RawImage Target02BossIcon_2;
        public Text MRText;

        public GameObject EmptyDropObj;
        public GameObject[] DropRareIcon = new GameObject[3];
        public Text SynthesisValueText;
        public Text SynthesisAddDmgText;
        public Text SynthesisMinusDmgText;

        public GameObject[] GimmickObj = new GameObject[4];
        public Image[] ElementBonusIcon = new Image[2];
        public GameObject MissionItem;
        public GameObject EmptySynthesisObj;
        public Button DimensionRewardBtn;
        public GameObject DropItemBase;

        public GameObject GetMRExpObj;
        public GameObject multiRankObj;
        public GameObject RequiredLevelObj;
        public Text RequiredLevelText;
        public Text MissionItemValueText;

        private void Awake()
        {
            lobbyStr = new LobbyString();
            roomSetting = new RoomSetting();

            // The global menu singleton may not exist in every scene, so the header is switched on
            // only when an instance is present.
            if (SingletonMonoBehaviour<GlobalMenuController>.Instance != null)
            {
                SingletonMonoBehaviour<GlobalMenuController>.Instance.HeaderBaseImageOnOff(true);
            }

            Singleton<BackButtonManager>.Instance.UIBackButtonOnOff(true);

            // The check runs every frame, so a change of master client during the session updates
            // the button. For example, if the current master leaves and Photon promotes this
            // client, the button appears on the next frame. AddTo(this) ends the subscription when
            // this component's GameObject is destroyed.
            this.UpdateAsObservable().Subscribe(_ =>
            {
                if (PhotonNetwork.isMasterClient)
                {
                    ChangeQuestBtn.gameObject.SetActive(true);
                }
                else
                {
                    ChangeQuestBtn.gameObject.SetActive(false);
                }
            }).AddTo(this);

            // Both placeholders start hidden, so they are not shown by default while the panel
            // opens.
            EmptyDropObj.SetActive(false);
            EmptySynthesisObj.SetActive(false);
        }
    }
}
