/*
 * Builds the quest preparation screen shown before a battle. It fills a quest panel from cached
 * master data: name, stamina, waves, time limit, location, missions, boss targets, recommended
 * drops and gimmick icons. It then instantiates the party-formation UI under this object and hands
 * it callbacks and quest parameters through the UnitMainV2Data singleton. Start saves the header
 * and picks one of four setup coroutines by the current scene; that coroutine runs a quest-type
 * init method, waits one frame and calls the matching CreateParty method, which publishes
 * _QuestComprehensionData, _QuestGimmickList and GimmickIconList. Exit coroutines, wired to the
 * back button and to the party UI's time-up action, wait for a pending party save, restore header
 * and footer, and destroy this object. OnDestroy then re-enables the cameras that Start turned
 * off.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.UI;
using UniRx;
using Solo;

/// <summary>
/// ソロ募集枠のクエスト選択画面UI制御
/// </summary>
public class SoloPreparationQuestController : MonoBehaviour
{
    /// <summary>
    /// Text targets filled by the init methods. QuestName comes from the quest row, except in
    /// InitQuest, which reads it from QuestMasterData keyed by story id and quest id.
    /// </summary>
    [SerializeField]
    public Text QuestName;

    /// <summary>
    /// Holds the stamina cost as text. InitTower does not write it and hides StaminaBase instead.
    /// </summary>
    [SerializeField]
    public Text StaminaValue;

    /// <summary>
    /// Shows the number of entries in the matching wave master list; a quest whose wave list has 4
    /// entries shows "4". The two raid init methods write the constant 1 instead of counting a
    /// list.
    /// </summary>
    [SerializeField]
    public Text WaveValue;

    /// <summary>
    /// TargetText0 and TargetIcon0 make up the single-boss layout under TargetObj01. TargetText1/2
    /// and TargetIcon1/2 make up the two-boss layout under TargetObj02.
    /// </summary>
    [SerializeField]
    public Text TargetText0;

    [SerializeField]
    public Text TargetText1;

    [SerializeField]
    public Text TargetText2;

    /// <summary>
    /// Tower counterparts of the target texts. InitTower writes these inside TowerTarget and does
    /// not touch the regular Target group.
    /// </summary>
    [SerializeField]
    public Text TowerTargetText0;

    [SerializeField]
    public Text TowerTargetText1;

    [SerializeField]
    public Text TowerTargetText2;

    /// <summary>
    /// Page indicator for the two-page quest panel. The tap handlers in Start write "2" when
    /// leaving the first page and "1" when returning to it.
    /// </summary>
    [SerializeField]
    public Text PageValueText;

    [SerializeField]
    public Text LocationName;

    /// <summary>
    /// Shown in place of MissionPanel when the quest's mission master list is empty. Raid and
    /// battle step quests show it without checking a list.
    /// </summary>
    [SerializeField]
    public Text EmptyMissionText;

    /// <summary>
    /// Shown, with Target hidden, when neither boss id of the quest resolves in MonsterMasterData.
    /// </summary>
    [SerializeField]
    public Text EmptyTarget;

    [SerializeField]
    public Text TowerEmptyTarget;

    [SerializeField]
    public RawImage TargetIcon0;

    [SerializeField]
    public RawImage TargetIcon1;

    [SerializeField]
    public RawImage TargetIcon2;


    [SerializeField]
    public RawImage TowerTargetIcon0;

    [SerializeField]
    public RawImage TowerTargetIcon1;

    [SerializeField]
    public RawImage TowerTargetIcon2;

    /// <summary>
    /// Filled through ZalviNixExtensions.GetDigitalTime from the quest's time limit, or from the
    /// raid event's time limit for raids.
    /// </summary>
    [SerializeField]
    public Text LimitTimeText;

    [SerializeField]
    public Text ItemNameText;

    /// <summary>
    /// Shows required_light, or "-" when it is 0; for example 12 shows "12". InitSoloExp writes "-"
    /// without reading a light value.
    /// </summary>
    [SerializeField]
    public Text SynthesisValueText;

    /// <summary>
    /// Filled by position from the mission master entries, in dictionary enumeration order. The
    /// loops index this array with no bound, so a quest's mission list must not be longer than the
    /// array.
    /// </summary>
    [SerializeField]
    public Text[] MissionText = new Text[3];

    /// <summary>
    /// Completion marks matched to MissionText by index. A value of 1 at position i in the user's
    /// mission progress list activates MissionIcon[i].
    /// </summary>
    [SerializeField]
    public GameObject[] MissionIcon = new GameObject[3];

    /// <summary>
    /// AddItemPanel and QuestInfo are toggled together by EnableObject and DisableObject. The party
    /// UI calls those through OpenSoloAction and CloseSoloAction.
    /// </summary>
    [SerializeField]
    public GameObject AddItemPanel;

    [SerializeField]
    public GameObject QuestInfo;

    /// <summary>
    /// Page1 and Page2 are two halves of the quest panel that swap on tap. InitTower hides both and
    /// shows the tower page pair instead.
    /// </summary>
    [SerializeField]
    public GameObject Page1;

    [SerializeField]
    public GameObject Page2;

    /// <summary>
    /// Start wires the tap handlers of the tower pages only when both references are assigned.
    /// InitTower activates them directly, so tower quests need both in the scene.
    /// </summary>
    [SerializeField]
    public GameObject TowerPage01;

    [SerializeField]
    public GameObject TowerPage02;

    /// <summary>
    /// TargetObj01 holds the single-boss layout and TargetObj02 the two-boss layout. The init
    /// methods activate one and deactivate the other.
    /// </summary>
    [SerializeField]
    public GameObject TargetObj01;

    [SerializeField]
    public GameObject TargetObj02;


    [SerializeField]
    public GameObject TowerTargetObj01;

    [SerializeField]
    public GameObject TowerTargetObj02;

    /// <summary>
    /// Quest type badges as the init methods use them: 01 story, 02 story of type 2, 03 battle
    /// step, 04 event multi, solo event and solo experience, 05 multi, 06 small raid and raid, 07
    /// trial tower.
    /// </summary>
    [SerializeField]
    public GameObject QuestTypeIcon01;

    [SerializeField]
    public GameObject QuestTypeIcon02;

    [SerializeField]
    public GameObject QuestTypeIcon03;

    [SerializeField]
    public GameObject QuestTypeIcon04;

    [SerializeField]
    public GameObject QuestTypeIcon05;

    [SerializeField]
    public GameObject QuestTypeIcon06;

    [SerializeField]
    public GameObject QuestTypeIcon07;

    /// <summary>
    /// Hidden when the quest has no missions or is a raid or battle step; EmptyMissionText is shown
    /// in its place.
    /// </summary>
    [SerializeField]
    public GameObject MissionPanel;

    [SerializeField]
    public GameObject Target;

    [SerializeField]
    public GameObject TowerTarget;

    /// <summary>
    /// Rare markers paired with DropIcon by index 0 to 2. The index matches the slot argument
    /// passed to the QuestRecommendDropController calls.
    /// </summary>
    [SerializeField]
    public GameObject[] DropRare = new GameObject[3];

    /// <summary>
    /// Parent of the stamina display, hidden by InitTower.
    /// </summary>
    [SerializeField]
    public GameObject StaminaBase;

    [SerializeField]
    public GameObject RecButtonObject;

    /// <summary>
    /// Activated by InitTower. Other init paths leave it in its scene state.
    /// </summary>
    [SerializeField]
    public GameObject ContinueObject;

    /// <summary>
    /// Check mark that InitTower shows when the quest's first-clear record has status 2 or higher.
    /// </summary>
    [SerializeField]
    public GameObject GetIconObject;

    /// <summary>
    /// Parent slots for gimmick icons, used in order by the gimmick loops. A quest listing more
    /// gimmicks than there are slots would index past the array.
    /// </summary>
    [SerializeField]
    public GameObject[] GimmickObj = new GameObject[4];

    /// <summary>
    /// Icon prefab cloned once per quest gimmick. It must carry a GimmickIconController.
    /// </summary>
    [SerializeField]
    public GameObject GimmickIconPre;

    /// <summary>
    /// Targets for the three recommended-drop textures. DropItem01/02/03Coroutine each write one
    /// fixed index and expect a UIAssetLoadController to already be on the object.
    /// </summary>
    [SerializeField]
    public RawImage[] DropIcon = new RawImage[3];

    [SerializeField]
    public RawImage ItemIcon;

    /// <summary>
    /// Background image. Its sprite comes from LobbyObject, MypageObject, SoloData or the guild
    /// raid data, depending on the entry path.
    /// </summary>
    [SerializeField]
    public Image Bg;

    /// <summary>
    /// Optional. When assigned, the CreateParty methods, except the guild raid one, subscribe it to
    /// open the gimmick info popup.
    /// </summary>
    [SerializeField]
    public Button GimmickButton;

    [SerializeField]
    public GameObject EmptyDropObj;

    /// <summary>
    /// Popup prefab opened by InitQuestGimmickInfoPopup. It must carry a
    /// QuestGimmickInfoPopupController.
    /// </summary>
    [SerializeField]
    public GameObject QuestGimmickInfoPopupPre;

    /// <summary>
    /// カメラのリスト
    /// </summary>
    public List<Camera> CameraList = new List<Camera>();

    /// <summary>
    /// Tips取得フラグ
    /// </summary>
    private bool isTips = false;

    /// <summary>
    /// TipsID
    /// </summary>
    private int tipsId = 0;

    /// <summary>
    /// クエストID
    /// </summary>
    public int questId;

    /// <summary>
    /// 難易度
    /// </summary>
    public int questDifficulty;

    /// <summary>
    /// Drives the panel fill in the lobby and my page paths. MULTIQUEST goes to the multi init;
    /// EVENTMULTIQUEST goes to the tower, raid or event init depending on eType. Any other value
    /// fills nothing, but the party UI is still created. This field, eType, questId and
    /// questDifficulty must be set before Start's coroutine runs.
    /// </summary>
    public GameDataManager.QuestType qType;

    /// <summary>
    /// Selects among TrialTower, Raid and other events within EVENTMULTIQUEST, chooses the header
    /// on the lobby back exit, and is passed to the party UI and drop lookups.
    /// </summary>
    public GameDataManager.EventType eType;

    /// <summary>
    /// Handed to the party UI as UnitMainV2Data.QuestAction in the lobby, my page and guild raid
    /// paths. The solo path passes SoloData.ctrlButton.BattleReady instead.
    /// </summary>
    public Action QuestAction;

    /// <summary>
    /// Destroyed in OnDestroy, so its lifetime ends with this screen.
    /// </summary>
    public GameObject PreparationCanvas;

    /// <summary>
    /// Header text captured in Start before it is replaced. The TrialTower back exit and both guild
    /// raid exits restore it with SetHeaderName.
    /// </summary>
    private string PrevHeaderText;

    public GameObject TelopBasePre;

    /// <summary>
    /// Warning banner created by InstanceTelopBase. It stays null when the ranking warning
    /// condition is not met. It is handed to UnitMainV2Object.TelopBaseSolo and destroyed in
    /// OnDestroy.
    /// </summary>
    public GameObject TelopBase;

    /// <summary>
    /// Quest parameters for the party UI. They are built at the end of the multi, event, tower,
    /// battle step, solo event and story init methods. The raid, solo experience and InitGuildRaid
    /// methods do not assign it, so it stays null on those paths.
    /// </summary>
    private QuestComprehensionClass _QuestComprehensionData;

    /// <summary>
    /// One QuestGimmickClass per quest gimmick. The same list instance is assigned to
    /// UnitMainV2Data.QuestGimmickList, so the gimmick button's Count check and the info popup see
    /// what the init methods added.
    /// </summary>
    private List<QuestGimmickClass> _QuestGimmickList = new List<QuestGimmickClass>();

    /// <summary>
    /// Gimmick icon controllers keyed by gimmick_id. Dictionary.Add throws if one quest lists the
    /// same gimmick id twice. The dictionary is shared by reference with
    /// UnitMainV2Data.GimmickIconList.
    /// </summary>
    public Dictionary<int, GimmickIconController> GimmickIconList = new Dictionary<int, GimmickIconController>();

    /// <summary>
    /// Runs when the screen is torn down, including after the exit coroutines destroy this object.
    /// It undoes Start's camera change and destroys objects this screen owns that live outside its
    /// hierarchy.
    /// </summary>
    void OnDestroy()
    {
        // The canvas reference is cleared after Destroy so later code that checks it sees null.
        if (this.PreparationCanvas != null)
        {
            GameObject.Destroy(this.PreparationCanvas);
            this.PreparationCanvas = null;
        }

        // Destroyed cameras compare equal to null in Unity and are skipped. The rest get back the
        // rendering that Start turned off.
        foreach (var cam in CameraList)
        {
            if (cam != null)
            {
                cam.enabled = true;
            }
        }

        // The banner is parented to the shared canvas content layer, not under this object, so
        // destroying this object would not remove it.
        if(TelopBase != null)
        {
            GameObject.Destroy(TelopBase);
        }
    }

    /// <summary>
    /// Declared as IEnumerator so Unity runs it as a coroutine. Its own work finishes in the first
    /// frame, and the real setup continues in the coroutine started at the end.
    /// </summary>
    IEnumerator Start()
    {
        // 各カメラのレンダリングをしない
        foreach (var cam in CameraList)
        {
            // Rendering is turned off for the listed cameras while this screen is open; OnDestroy
            // turns it back on.
            cam.enabled = false;
        }

        #region ヘッダ変更
        // The current header is read before ChangeHeaderName replaces it, so the tower and guild
        // raid exits can restore it.
        this.PrevHeaderText = Singleton<GameSceneManager>.Instance.GetHeaderName();
        Singleton<GameSceneManager>.Instance.ChangeHeaderName(HEADER_NAME.Battle_Preparation);
        #endregion


        #region ページ
        this.Page1.SetActive(true);
        this.Page2.SetActive(false);
        // A tap on page 1 flips to page 2. The Where filter drops taps made with two or more
        // touches or while Escape is held. First().Repeat() takes one click, completes, then
        // subscribes again, so the handler runs once per accepted click.
        this.Page1.GetComponent<Button>().OnClickAsObservable()
            .Where(_ => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)).First().Repeat().Subscribe(_ =>
            {
                this.PageValueText.text = "2";

                this.Page1.SetActive(false);
                this.Page2.SetActive(true);
            });

        // Mirror of the handler above: a tap on page 2 returns to page 1 and writes "1".
        this.Page2.GetComponent<Button>().OnClickAsObservable()
            .Where(_ => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)).First().Repeat().Subscribe(_ =>
            {
                this.PageValueText.text = "1";

                this.Page1.SetActive(true);
                this.Page2.SetActive(false);
            });
        // Tower pages get the same tap pattern. Scenes without both tower page objects skip this
        // block entirely.
        if (this.TowerPage01 != null && this.TowerPage02 != null)
        {
            this.TowerPage01.GetComponent<Button>().OnClickAsObservable()
                .Where(_ => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)).First().Repeat().Subscribe(_ =>
                {
                    this.PageValueText.text = "2";

                    this.TowerPage01.SetActive(false);
                    this.TowerPage02.SetActive(true);
                });

            this.TowerPage02.GetComponent<Button>().OnClickAsObservable()
                .Where(_ => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)).First().Repeat().Subscribe(_ =>
                {
                    this.PageValueText.text = "1";

                    this.TowerPage01.SetActive(true);
                    this.TowerPage02.SetActive(false);
                });
        }
        #endregion
        #region 編成選択

        // マルチのマルチクエストからは編成画面は別動作
        if (Singleton<GameSceneManager>.Instance.nowSceneName == SCENE_NAME.MultiLoby)
        {
            // The current scene decides the setup: MultiLoby, Mypage and GuildRaid each have their
            // own coroutine, and any other scene falls through to InitSolo. Coroutines here are
            // started by method-name string, so renaming one of these methods breaks the start at
            // run time without a compile error.
            StartCoroutine("InitSoloMulti");
        }
        // マルチのマイページからは編成画面は別動作
        else if (Singleton<GameSceneManager>.Instance.nowSceneName == SCENE_NAME.Mypage)
        {
            StartCoroutine("InitSoloMultiMypage");
        }
        else if (Singleton<GameSceneManager>.Instance.nowSceneName == SCENE_NAME.GuildRaid)
        {
            StartCoroutine("InitSoloGuildRaid");
        }
        else
        {
            StartCoroutine("InitSolo");
        }
        #endregion

        yield break;
    }

    #region マルチ
    /// <summary>
    /// Lobby setup. The back button is disabled while the panel and party UI are built, so a press
    /// cannot start an exit coroutine against a half-built screen. It is re-enabled after
    /// CreatePartySoloMulti.
    /// </summary>
    IEnumerator InitSoloMulti()
    {
        Singleton<BackButtonManager>.Instance.SetEneble(false);
        Bg.sprite = Singleton<LobbyObject>.Instance.UnitBgSprite;

        // MULTIQUEST reads the multi master tables, and EVENTMULTIQUEST splits three ways by
        // eType. Other qType values leave the panel as laid out in the scene.
        if (qType == GameDataManager.QuestType.MULTIQUEST)
        {
            InitMulti();
        } else if (qType == GameDataManager.QuestType.EVENTMULTIQUEST)
        {
            if (eType == GameDataManager.EventType.TrialTower)
            {
                InitTower();
            }
            else if (eType == GameDataManager.EventType.Raid)
            {
                InitRaid();
            }
            else
            {
                InitMultiEvent();
            }
        }

        // Yields one frame between filling the panel and instantiating the party UI, so objects
        // created by the init method exist for a frame before the party prefab is added on top.
        yield return 0;

        CreatePartySoloMulti();
        Singleton<BackButtonManager>.Instance.SetEneble(true);
    }


    /// <summary>
    /// Instantiates the lobby party-formation prefab as the last child of this object, so it draws
    /// above the quest panel. It passes this screen's callbacks and quest data through
    /// UnitMainV2Data, initialises the controller, and wires the exit paths and the gimmick button.
    /// </summary>
    private void CreatePartySoloMulti()
    {
        GameObject obj = GameObject.Instantiate(Singleton<LobbyObject>.Instance.UnityPartyV2Pre);
        obj.transform.SetParent(this.gameObject.transform);
        obj.transform.SetAsLastSibling();
        Singleton<GameUIManager>.Instance.InitRectTransform(obj, Vector3.one);

        // The data assignments come before UnitMainV2Controller.Init below; moving Init above them
        // would run it before these values are in place.
        Singleton<UnitMainV2Data>.Instance.QuestAction = this.QuestAction;
        Singleton<UnitMainV2Data>.Instance.OpenSoloAction = this.EnableObject;
        Singleton<UnitMainV2Data>.Instance.CloseSoloAction = this.DisableObject;
        Singleton<UnitMainV2Data>.Instance.BgSprite = Singleton<LobbyObject>.Instance.UnitBgSprite;
        Singleton<UnitMainV2Data>.Instance.isSoloMulti = true;
        Singleton<UnitMainV2Data>.Instance.EventType = this.eType;
        // The second assignment replaces the fresh instance with _QuestComprehensionData. The
        // party UI therefore holds the object this screen built, or null when InitRaid ran.
        Singleton<UnitMainV2Data>.Instance.QuestComprehensionData = new QuestComprehensionClass();
        Singleton<UnitMainV2Data>.Instance.QuestComprehensionData = _QuestComprehensionData;
        // The list and dictionary are shared by reference, not copied, so both sides see the same
        // gimmick entries.
        Singleton<UnitMainV2Data>.Instance.QuestGimmickList = _QuestGimmickList;
        Singleton<UnitMainV2Data>.Instance.GimmickIconList = this.GimmickIconList;
        
        Singleton<UnitMainV2Controller>.Instance.Init(obj);

        // Set after Init. It is null when no ranking warning banner was created.
        Singleton<UnitMainV2Object>.Instance.TelopBaseSolo = this.TelopBase;

        // The controller is captured once so both exit lambdas pass the same instance to their
        // coroutines. SoloMultiAction runs the time-up exit and the back button runs the normal
        // exit.
        UnitMainV2Controller CtrlUnitMain = Singleton<UnitMainV2Controller>.Instance;
        Singleton<UnitMainV2Data>.Instance.SoloMultiAction = () => { StartCoroutine("CheckChangePartyTimeUp", CtrlUnitMain); };
        Singleton<BackButtonManager>.Instance.SetEvent(this, () => { StartCoroutine("CheckChangeParty", CtrlUnitMain); });

        if (this.GimmickButton != null)
        {
            // Besides the usual multi-touch and Escape filter, taps are ignored when
            // UnitMainV2Data.QuestGimmickList is empty. That list is _QuestGimmickList, so quests
            // without gimmicks open no popup and play no sound.
            this.GimmickButton.GetComponent<Button>().OnClickAsObservable()
                .Where(_ => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape) && Singleton<UnitMainV2Data>.Instance.QuestGimmickList.Count != 0).First().Repeat().Subscribe(_ =>
                {
                    Singleton<CriSoundManager>.Instance.PlaySystemSE("TapSoundSE", CriSoundModel.buttonNameDic[SE_NAME.OK_SMALL]);
                    InitQuestGimmickInfoPopup();
                });


        }
    }

    /// <summary>
    /// Back-button exit for the lobby path. If the party was edited, it starts the save and waits
    /// frame by frame until GetChangeFlag clears. It then removes the fever-time info, sets the
    /// header, rebuilds the footer, and destroys the unit model root and this object, which runs
    /// OnDestroy.
    /// </summary>
    IEnumerator CheckChangeParty(UnitMainV2Controller main)
    {
        if (main != null && main.IsPartyChange())
        {
            // The save runs as its own coroutine on this component. The loop below is what makes
            // the teardown wait until it reports completion.
            StartCoroutine(main.StorySaveParty());

            while (main.GetChangeFlag())
            {
                yield return 0;
            }
        }

        Singleton<UnitMainV2Instance>.Instance.DestroyFeverTimeInfo();

        // TrialTower restores the header saved in Start. Other event types switch to the multi
        // lobby header.
        if (this.eType == GameDataManager.EventType.TrialTower)
        {
            Singleton<GameSceneManager>.Instance.SetHeaderName(this.PrevHeaderText);
        }
        else
        {
            Singleton<GameSceneManager>.Instance.ChangeHeaderName(HEADER_NAME.MultiLobby);
        }
        // The footer is cleared and initialised again so it matches the screen being returned to.
        FooderController.Instance.Clear();
        FooderController.Instance.Init();
        GameObject.Destroy(Singleton<UnitChangeV2Object>.Instance.UnitModelRoot);
        GameObject.Destroy(this.gameObject);
    }

    /// <summary>
    /// Exit used when the party UI signals time-up through SoloMultiAction. After the same save
    /// wait, it sets the multi lobby header, rebuilds the lobby top screen, and removes the lobby
    /// quest detail object when one exists.
    /// </summary>
    IEnumerator CheckChangePartyTimeUp(UnitMainV2Controller main)
    {
        if (main != null && main.IsPartyChange())
        {
            StartCoroutine(main.StorySaveParty());

            while (main.GetChangeFlag())
            {
                yield return 0;
            }
        }

        Singleton<GameSceneManager>.Instance.ChangeHeaderName(HEADER_NAME.MultiLobby);
        FooderController.Instance.Clear();
        FooderController.Instance.Init();
        GameObject.Destroy(Singleton<UnitChangeV2Object>.Instance.UnitModelRoot);

        // The lobby top is recreated from its prefab through LobbyManager and initialised with all
        // three flags false.
        GameObject objTop = Singleton<LobbyManager>.Instance.MakeSceneObject(Singleton<LobbyObject>.Instance.LobbyTopV2);
        LobbyTopControllerV2 comTop = objTop.GetComponent<LobbyTopControllerV2>();
        comTop.Init(false, false, false);

        if (Singleton<LobbyManager>.Instance.LobbyQuestDetail != null)
        {
            GameObject.Destroy(Singleton<LobbyManager>.Instance.LobbyQuestDetail);
        }
        GameObject.Destroy(this.gameObject);
    }

    /// <summary>
    /// Fills the quest panel for a multi quest and collects its gimmicks and comprehension data.
    /// The row is looked up difficulty first, then quest id, both as strings. A missing key throws
    /// KeyNotFoundException and stops the setup coroutine.
    /// </summary>
    private void InitMulti()
    {
        this.QuestTypeIcon05.SetActive(true);

        MultiQuestDataModel data = CacheManager.MultiQuestMasterData[this.questDifficulty.ToString()][this.questId.ToString()];
        // Assist-item lock flag for this quest. It falls back to 0 when the user has no stored
        // flag for the quest id.
        Singleton<QuestAssistItemController>.Instance.SetLockItemFlag((Singleton<GameDataManager>.Instance.lockItemFlagData.lockItemFlagMultiData.ContainsKey(data.id)) ? Singleton<GameDataManager>.Instance.lockItemFlagData.lockItemFlagMultiData[data.id] : 0);
        QuestName.text = data.name;
        StaminaValue.text = data.stamina.ToString();
        // The wave list is keyed by questId rather than by the row's id.
        WaveValue.text = CacheManager.MultiQuestWaveMasterData[this.questId.ToString()].Count.ToString();
        LimitTimeText.text = ZalviNixExtensions.GetDigitalTime(data.timelimit);
        LocationName.text = CacheManager.BgLocationMasterData[data.bg_id.ToString()].name;
        //光の元素Lv
        string synVal = data.required_light == 0 ? "-" : data.required_light.ToString();
        // A required_light of 0 displays "-"; any other value displays the number.
        SynthesisValueText.text = synVal;

        // count walks the mission master entries and ends as the number of missions, which decides
        // below whether the panel is shown.
        int count = 0;
        foreach (var input in CacheManager.MultiQuestMissionMasterData[data.id.ToString()])
        {
            this.MissionText[count].text = input.Value.summery;
            count++;
        }
        // Zero missions hide the panel. Otherwise the user's progress list marks completed
        // missions: with [1, 0, 1], icons 0 and 2 turn on and icon 1 keeps its scene state.
        if(count == 0)
        {
            this.MissionPanel.SetActive(false);
            this.EmptyMissionText.gameObject.SetActive(true);
        } else
        {
            List<int> missionDataList = Singleton<GameDataManager>.Instance.userMultiQuestMissionData.GetData(data.id);
            // A null progress list, as for a user with no saved progress, leaves the icons
            // unchanged.
            if (missionDataList != null)
            {
                count = 0;
                foreach (int mission in missionDataList)
                {
                    if (mission == 1)
                    {
                        this.MissionIcon[count].SetActive(true);
                    }
                    count++;
                }
            }
        }

        // Boss layout rule. A resolvable boss02_id selects the two-boss layout, and boss01_id is
        // then looked up without a check, so it must also resolve. Otherwise a resolvable
        // boss01_id selects the single layout, and if neither resolves the empty text is shown.
        if (!CacheManager.MonsterMasterData.ContainsKey(data.boss02_id.ToString()))
        {
            if (!CacheManager.MonsterMasterData.ContainsKey(data.boss01_id.ToString()))
            {
                this.EmptyTarget.gameObject.SetActive(true);
                this.Target.SetActive(false);
            } else
            {
                this.TargetObj01.SetActive(true);
                this.TargetObj02.SetActive(false);
                // Names and icon ids come from the base monster row that MonsterMasterData's
                // base_id points to. This is a two-step lookup, and both steps must find their
                // key.
                this.TargetText0.text = CacheManager.MonsterBaseMasterData[CacheManager.MonsterMasterData[data.boss01_id.ToString()].base_id.ToString()].name;
                // The icon load is delegated to a LoadUnitIconController added at run time and
                // given the base monster id.
                this.TargetIcon0.gameObject.AddComponent<LoadUnitIconController>().id = CacheManager.MonsterBaseMasterData[CacheManager.MonsterMasterData[data.boss01_id.ToString()].base_id.ToString()].id;
            }
        }
        else
        {
            this.TargetObj01.SetActive(false);
            this.TargetObj02.SetActive(true);
            this.TargetText1.text = CacheManager.MonsterBaseMasterData[CacheManager.MonsterMasterData[data.boss01_id.ToString()].base_id.ToString()].name;
            this.TargetText2.text = CacheManager.MonsterBaseMasterData[CacheManager.MonsterMasterData[data.boss02_id.ToString()].base_id.ToString()].name;
            this.TargetIcon1.gameObject.AddComponent<LoadUnitIconController>().id = CacheManager.MonsterBaseMasterData[CacheManager.MonsterMasterData[data.boss01_id.ToString()].base_id.ToString()].id;
            this.TargetIcon2.gameObject.AddComponent<LoadUnitIconController>().id = CacheManager.MonsterBaseMasterData[CacheManager.MonsterMasterData[data.boss02_id.ToString()].base_id.ToString()].id;
        }

        // Recommended drop, slot 0. GetRecommendDropItemID returns an array whose first two values
        // go to GetLoadRawImagePath, which produces the path for DropIcon[0]. An empty path makes
        // DropItem01Coroutine return without loading. The multi path passes event id 0 and
        // EventType.None to the id lookup.
        int[] dropArray01 = QuestRecommendDropController.GetRecommendDropItemID(0, data.id, this.qType, 0, GameDataManager.EventType.None);
        StartCoroutine(DropItem01Coroutine(GameManager.Instance.IconLoader.GetLoadRawImagePath(this.DropIcon[0], dropArray01[0], dropArray01[1])));
        DropRare[0].SetActive(QuestRecommendDropController.CheckRareDrop(0, data.id, this.qType, 0, this.eType));

        int[] dropArray02 = QuestRecommendDropController.GetRecommendDropItemID(1, data.id, this.qType, 0, GameDataManager.EventType.None);
        StartCoroutine(DropItem02Coroutine(GameManager.Instance.IconLoader.GetLoadRawImagePath(this.DropIcon[1], dropArray02[0], dropArray02[1])));
        DropRare[1].SetActive(QuestRecommendDropController.CheckRareDrop(1, data.id, this.qType, 0, this.eType));

        int[] dropArray03 = QuestRecommendDropController.GetRecommendDropItemID(2, data.id, this.qType, 0, GameDataManager.EventType.None);
        StartCoroutine(DropItem03Coroutine(GameManager.Instance.IconLoader.GetLoadRawImagePath(this.DropIcon[2], dropArray03[0], dropArray03[1])));
        DropRare[2].SetActive(QuestRecommendDropController.CheckRareDrop(2, data.id, this.qType, 0, this.eType));

        // Gimmicks are optional for a quest. Each master entry adds one QuestGimmickClass, one
        // icon under the next GimmickObj slot, and one GimmickIconList entry. With two entries,
        // the icons go under GimmickObj[0] and GimmickObj[1].
        if (CacheManager.MultiQuestGimmickMasterData.ContainsKey(data.id.ToString()))
        {
            int gimmickSlot = 0;
            foreach (var input in CacheManager.MultiQuestGimmickMasterData[data.id.ToString()])
            {
                QuestGimmickClass qg = new QuestGimmickClass();
                qg.id = input.Value.gimmick_id;
                qg.level = input.Value.gimmick_lv;
                _QuestGimmickList.Add(qg);

                GameObject obj = GameObject.Instantiate(GimmickIconPre);
                obj.transform.SetParent(GimmickObj[gimmickSlot].transform);
                Singleton<GameUIManager>.Instance.InitRectTransform(obj, Vector3.one);

                GimmickIconController giCont = obj.GetComponent<GimmickIconController>();
                giCont.GimmickLv = input.Value.gimmick_lv;
                giCont.GimmickId = input.Value.gimmick_id;
                // Id and level are assigned before Init and ActiveQuestStatus are called on the
                // icon.
                giCont.Init();
                giCont.ActiveQuestStatus();

                this.GimmickIconList.Add(input.Value.gimmick_id, giCont);
                gimmickSlot++;

            }
        }
        // A new object is built each time, replacing any earlier one. Bonus element ids and bonus
        // value are filled only when light_element_bonus is nonzero; otherwise element_ids keeps
        // its constructed value.
        _QuestComprehensionData = new QuestComprehensionClass();
        //　光元素
        if (data.light_element_bonus != 0)
        {
            _QuestComprehensionData.element_ids = new List<int>();
            _QuestComprehensionData.element_ids.Add(data.bonus_element_id1);
            _QuestComprehensionData.element_ids.Add(data.bonus_element_id2);
            _QuestComprehensionData.bonus_value = data.light_element_bonus;
        }
        // 光の元素
        _QuestComprehensionData.required_light = data.required_light;
        _QuestComprehensionData.minnimum_light = data.minnimum_light;
        _QuestComprehensionData.light_curve_coefficient = data.light_curve_coefficient;
        _QuestComprehensionData.light_base_coefficient = data.light_base_coefficient;
        _QuestComprehensionData.light_atk_enchant_value = data.light_atk_enchant_value;
        _QuestComprehensionData.light_def_enchant_value = data.light_def_enchant_value;
        // 変更の必要なし
        _QuestComprehensionData.enchant_value_2 = this.questDifficulty;
        // With the line above, enchant_value_2 and enchant_value_3 carry the outer and inner keys
        // of this method's row lookup: difficulty, then quest id. The event init methods store
        // questId, then questDifficulty, which matches their own lookup order.
        _QuestComprehensionData.enchant_value_3 = this.questId;
        _QuestComprehensionData.quest_type = this.qType;
        _QuestComprehensionData.event_type = this.eType;
    }

    /// <summary>
    /// Event multi variant of InitMulti, also used by InitSoloGuildRaid. The row is keyed questId
    /// first and questDifficulty second, the reverse of the multi table. The wave, mission and
    /// gimmick tables are keyed by the row's own id.
    /// </summary>
    private void InitMultiEvent()
    {
        // SmallRaid events show badge 06; other events show badge 04.
        if (eType == GameDataManager.EventType.SmallRaid)
        {
            this.QuestTypeIcon06.SetActive(true);
        }
        else
        {
            this.QuestTypeIcon04.SetActive(true);
        }

        EventMultiQuestDataModel data = CacheManager.EventMultiQuestMasterData[this.questId.ToString()][this.questDifficulty.ToString()];
        int eventType = (Singleton<GameDataManager>.Instance.lockItemFlagData.lockItemFlagEventData.ContainsKey(data.id)) ? Singleton<GameDataManager>.Instance.lockItemFlagData.lockItemFlagEventData[data.id] : 0;
        Singleton<QuestAssistItemController>.Instance.SetLockItemFlag(eventType);
        QuestName.text = data.name;
        StaminaValue.text = data.stamina.ToString();
        // The wave count uses the row's id here, while InitMulti keys its wave list by questId.
        WaveValue.text = CacheManager.EventQuestWaveMasterData[data.id.ToString()].Count.ToString();
        LimitTimeText.text = ZalviNixExtensions.GetDigitalTime(data.time_limit);
        LocationName.text = CacheManager.BgLocationMasterData[data.bg_id.ToString()].name;
        //光の元素Lv
        string synVal = data.required_light == 0 ? "-" : data.required_light.ToString();
        SynthesisValueText.text = synVal;

        int count = 0;
        foreach (var input in CacheManager.EventQuestMissionMasterData[data.id.ToString()])
        {
            this.MissionText[count].text = input.Value.summery;
            count++;
        }

        if (count == 0)
        {
            this.MissionPanel.SetActive(false);
            this.EmptyMissionText.gameObject.SetActive(true);
        }
        else
        {
            // Event mission progress comes from the event multi progress store, keyed by the row's
            // id.
            List<int> missionDataList = Singleton<GameDataManager>.Instance.userEventMultiQuestMissionData.GetData(data.id);
            if (missionDataList != null)
            {
                count = 0;
                foreach (int mission in missionDataList)
                {
                    if (mission == 1)
                    {
                        this.MissionIcon[count].SetActive(true);
                    }
                    count++;
                }
            }
        }

        if (!CacheManager.MonsterMasterData.ContainsKey(data.boss02_id.ToString()))
        {
            if (!CacheManager.MonsterMasterData.ContainsKey(data.boss01_id.ToString()))
            {
                this.EmptyTarget.gameObject.SetActive(true);
                this.Target.SetActive(false);
            }
            else
            {
                this.TargetObj01.SetActive(true);
                this.TargetObj02.SetActive(false);
                this.TargetText0.text = CacheManager.MonsterBaseMasterData[CacheManager.MonsterMasterData[data.boss01_id.ToString()].base_id.ToString()].name;
                this.TargetIcon0.gameObject.AddComponent<LoadUnitIconController>().id = CacheManager.MonsterBaseMasterData[CacheManager.MonsterMasterData[data.boss01_id.ToString()].base_id.ToString()].id;
            }
        }
        else
        {
            this.TargetObj01.SetActive(false);
            this.TargetObj02.SetActive(true);
            this.TargetText1.text = CacheManager.MonsterBaseMasterData[CacheManager.MonsterMasterData[data.boss01_id.ToString()].base_id.ToString()].name;
            this.TargetText2.text = CacheManager.MonsterBaseMasterData[CacheManager.MonsterMasterData[data.boss02_id.ToString()].base_id.ToString()].name;
            this.TargetIcon1.gameObject.AddComponent<LoadUnitIconController>().id = CacheManager.MonsterBaseMasterData[CacheManager.MonsterMasterData[data.boss01_id.ToString()].base_id.ToString()].id;
            this.TargetIcon2.gameObject.AddComponent<LoadUnitIconController>().id = CacheManager.MonsterBaseMasterData[CacheManager.MonsterMasterData[data.boss02_id.ToString()].base_id.ToString()].id;

        }

        // Event drops pass the row's event_id and this.eType to both the id lookup and the rare
        // check.
        int[] dropArray01 = QuestRecommendDropController.GetRecommendDropItemID(0, data.id, this.qType, data.event_id, this.eType);
        StartCoroutine(DropItem01Coroutine(GameManager.Instance.IconLoader.GetLoadRawImagePath(this.DropIcon[0], dropArray01[0], dropArray01[1])));
        DropRare[0].SetActive(QuestRecommendDropController.CheckRareDrop(0, data.id, this.qType, data.event_id, this.eType));

        int[] dropArray02 = QuestRecommendDropController.GetRecommendDropItemID(1, data.id, this.qType, data.event_id, this.eType);
        StartCoroutine(DropItem02Coroutine(GameManager.Instance.IconLoader.GetLoadRawImagePath(this.DropIcon[1], dropArray02[0], dropArray02[1])));
        DropRare[1].SetActive(QuestRecommendDropController.CheckRareDrop(1, data.id, this.qType, data.event_id, this.eType));

        int[] dropArray03 = QuestRecommendDropController.GetRecommendDropItemID(2, data.id, this.qType, data.event_id, this.eType);
        StartCoroutine(DropItem03Coroutine(GameManager.Instance.IconLoader.GetLoadRawImagePath(this.DropIcon[2], dropArray03[0], dropArray03[1])));
        DropRare[2].SetActive(QuestRecommendDropController.CheckRareDrop(2, data.id, this.qType, data.event_id, this.eType));

        // Ranking warning banner. It applies when the user's Warning value is 1 and the event has
        // a positive ranking_flag. ranking_flag is a 1-based position among the event's quests
        // sorted by ascending priority, and the banner appears when this quest sits at that
        // position. With ranking_flag 2 and priorities 10, 20 and 30, the quest with priority 20
        // gets the banner.
        if (Singleton<GameDataManager>.Instance.userData.Warning == 1 &&
            Singleton<GameDataManager>.Instance.eventData.collectEventData.ContainsKey(data.event_id) &&
            Singleton<GameDataManager>.Instance.eventData.collectEventData[data.event_id].ranking_flag > 0)
        {
            List<EventMultiQuestDataModel> eventQuests = new List<EventMultiQuestDataModel>();
            // The event's quests are read with data.event_id as the outer key of the same table
            // the row came from.
            foreach (var input in CacheManager.EventMultiQuestMasterData[data.event_id.ToString()])
            {
                eventQuests.Add(input.Value);
            }
            eventQuests.Sort(SortPriorityEventMultiQuest);

            // The Count check keeps ranking_flag - 1 inside the list. A flag larger than the
            // number of event quests shows no banner.
            if (eventQuests.Count >= Singleton<GameDataManager>.Instance.eventData.collectEventData[data.event_id].ranking_flag &&
                eventQuests[Singleton<GameDataManager>.Instance.eventData.collectEventData[data.event_id].ranking_flag - 1].id == data.id)
            {
                this.InstanceTelopBase();
            }
        }

        // Same gimmick loop as InitMulti, reading EventQuestGimmickMasterData.
        if (CacheManager.EventQuestGimmickMasterData.ContainsKey(data.id.ToString()))
        {
            int gimmickSlot = 0;
            foreach (var input in CacheManager.EventQuestGimmickMasterData[data.id.ToString()])
            {
                QuestGimmickClass qg = new QuestGimmickClass();
                qg.id = input.Value.gimmick_id;
                qg.level = input.Value.gimmick_lv;
                _QuestGimmickList.Add(qg);

                GameObject obj = GameObject.Instantiate(GimmickIconPre);
                obj.transform.SetParent(GimmickObj[gimmickSlot].transform);
                Singleton<GameUIManager>.Instance.InitRectTransform(obj, Vector3.one);

                GimmickIconController giCont = obj.GetComponent<GimmickIconController>();
                giCont.GimmickLv = input.Value.gimmick_lv;
                giCont.GimmickId = input.Value.gimmick_id;
                giCont.Init();
                giCont.ActiveQuestStatus();

                this.GimmickIconList.Add(input.Value.gimmick_id, giCont);
                gimmickSlot++;

            }
        }

        // Built as in InitMulti, except that enchant_value_2 and enchant_value_3 take questId,
        // then questDifficulty.
        _QuestComprehensionData = new QuestComprehensionClass();
        //　光元素
        if (data.light_element_bonus != 0)
        {
            _QuestComprehensionData.element_ids = new List<int>();
            _QuestComprehensionData.element_ids.Add(data.bonus_element_id1);
            _QuestComprehensionData.element_ids.Add(data.bonus_element_id2);
            _QuestComprehensionData.bonus_value = data.light_element_bonus;
        }
        // 光の元素
        _QuestComprehensionData.required_light = data.required_light;
        _QuestComprehensionData.minnimum_light = data.minnimum_light;
        _QuestComprehensionData.light_curve_coefficient = data.light_curve_coefficient;
        _QuestComprehensionData.light_base_coefficient = data.light_base_coefficient;
        _QuestComprehensionData.light_atk_enchant_value = data.light_atk_enchant_value;
        _QuestComprehensionData.light_def_enchant_value = data.light_def_enchant_value;
        // 変更の必要なし
        _QuestComprehensionData.enchant_value_2 = this.questId;
        _QuestComprehensionData.enchant_value_3 = this.questDifficulty;
        _QuestComprehensionData.quest_type = this.qType;
        _QuestComprehensionData.event_type = this.eType;
    }


    /// <summary>
    /// Raid panel: one wave, no missions, and a single raid boss target. The time limit comes from
    /// the raid event record rather than the quest row. Neither gimmicks nor
    /// _QuestComprehensionData are built here.
    /// </summary>
    private void InitRaid()
    {
        // Raids share badge 06 with small raid events.
        this.QuestTypeIcon06.SetActive(true);

        RaidQuestDataModel data = CacheManager.RaidQuestMasterData[this.questId.ToString()][this.questDifficulty.ToString()];
        int eventType = (Singleton<GameDataManager>.Instance.lockItemFlagData.lockItemFlagRaidData.ContainsKey(data.id)) ? Singleton<GameDataManager>.Instance.lockItemFlagData.lockItemFlagRaidData[data.id] : 0;
        Singleton<QuestAssistItemController>.Instance.SetLockItemFlag(eventType);
        QuestName.text = data.name;
        StaminaValue.text = data.stamina.ToString();
        WaveValue.text = 1.ToString();
        // raidEventData is indexed directly by event_id, so that raid event must already be loaded
        // in GameDataManager.
        LimitTimeText.text = ZalviNixExtensions.GetDigitalTime(Singleton<GameDataManager>.Instance.eventData.raidEventData[data.event_id].time_limit);
        LocationName.text = CacheManager.BgLocationMasterData[data.bg_id.ToString()].name;

        this.MissionPanel.SetActive(false);
        this.EmptyMissionText.gameObject.SetActive(true);

        // A raid has one boss, so only the single-boss layout or the empty text can appear.
        if (!CacheManager.MonsterMasterData.ContainsKey(data.raidboss_id.ToString()))
        {
            this.EmptyTarget.gameObject.SetActive(true);
            this.Target.SetActive(false);
        }
        else
        {
            this.TargetObj01.SetActive(true);
            this.TargetObj02.SetActive(false);
            this.TargetText0.text = CacheManager.MonsterBaseMasterData[CacheManager.MonsterMasterData[data.raidboss_id.ToString()].base_id.ToString()].name;
            this.TargetIcon0.gameObject.AddComponent<LoadUnitIconController>().id = CacheManager.MonsterBaseMasterData[CacheManager.MonsterMasterData[data.raidboss_id.ToString()].base_id.ToString()].id;
        }

        // Raid drops pass event_id and this.eType, as the event quest drops do.
        int[] dropArray01 = QuestRecommendDropController.GetRecommendDropItemID(0, data.id, this.qType, data.event_id, this.eType);
        StartCoroutine(DropItem01Coroutine(GameManager.Instance.IconLoader.GetLoadRawImagePath(this.DropIcon[0], dropArray01[0], dropArray01[1])));
        DropRare[0].SetActive(QuestRecommendDropController.CheckRareDrop(0, data.id, this.qType, data.event_id, this.eType));

        int[] dropArray02 = QuestRecommendDropController.GetRecommendDropItemID(1, data.id, this.qType, data.event_id, this.eType);
        StartCoroutine(DropItem02Coroutine(GameManager.Instance.IconLoader.GetLoadRawImagePath(this.DropIcon[1], dropArray02[0], dropArray02[1])));
        DropRare[1].SetActive(QuestRecommendDropController.CheckRareDrop(1, data.id, this.qType, data.event_id, this.eType));

        int[] dropArray03 = QuestRecommendDropController.GetRecommendDropItemID(2, data.id, this.qType, data.event_id, this.eType);
        StartCoroutine(DropItem03Coroutine(GameManager.Instance.IconLoader.GetLoadRawImagePath(this.DropIcon[2], dropArray03[0], dropArray03[1])));
        DropRare[2].SetActive(QuestRecommendDropController.CheckRareDrop(2, data.id, this.qType, data.event_id, this.eType));
    }


    /// <summary>
    /// Trial tower panel. It switches to the tower page pair and tower target group, hides stamina,
    /// shows the continue object, and adds a mission bonus item with its first-clear mark. The row,
    /// gimmicks and comprehension data come from the event multi tables, as in InitMultiEvent.
    /// </summary>
    private void InitTower()
    {
        // Both regular pages are hidden and the tower pages take over, starting on the first. The
        // tap handlers wired in Start then flip between them.
        this.Page1.SetActive(false);
        this.Page2.SetActive(false);
        TowerPage01.SetActive(true);
        TowerPage02.SetActive(false);

        this.QuestTypeIcon07.SetActive(true);

        this.ContinueObject.SetActive(true);


        EventMultiQuestDataModel data = CacheManager.EventMultiQuestMasterData[this.questId.ToString()][this.questDifficulty.ToString()];
        int eventType = (Singleton<GameDataManager>.Instance.lockItemFlagData.lockItemFlagEventData.ContainsKey(data.id)) ? Singleton<GameDataManager>.Instance.lockItemFlagData.lockItemFlagEventData[data.id] : 0;
        Singleton<QuestAssistItemController>.Instance.SetLockItemFlag(eventType);
        QuestName.text = data.name;
        this.StaminaBase.SetActive(false);
        WaveValue.text = CacheManager.EventQuestWaveMasterData[data.id.ToString()].Count.ToString();
        LimitTimeText.text = ZalviNixExtensions.GetDigitalTime(data.time_limit);
        LocationName.text = CacheManager.BgLocationMasterData[data.bg_id.ToString()].name;
        //光の元素Lv
        string synVal = data.required_light == 0 ? "-" : data.required_light.ToString();
        SynthesisValueText.text = synVal;

        // Same boss rule as the other init methods, applied to the Tower objects. In the two-boss
        // case both tower target groups are set active.
        if (!CacheManager.MonsterMasterData.ContainsKey(data.boss02_id.ToString()))
        {
            if (!CacheManager.MonsterMasterData.ContainsKey(data.boss01_id.ToString()))
            {
                this.TowerEmptyTarget.gameObject.SetActive(true);
                this.TowerTarget.SetActive(false);
            }
            else
            {
                this.TowerTargetObj01.SetActive(true);
                this.TowerTargetObj02.SetActive(false);
                this.TowerTargetText0.text = CacheManager.MonsterBaseMasterData[CacheManager.MonsterMasterData[data.boss01_id.ToString()].base_id.ToString()].name;
                this.TowerTargetIcon0.gameObject.AddComponent<LoadUnitIconController>().id = CacheManager.MonsterBaseMasterData[CacheManager.MonsterMasterData[data.boss01_id.ToString()].base_id.ToString()].id;
            }
        }
        else
        {
            this.TowerTargetObj01.SetActive(true);
            this.TowerTargetObj02.SetActive(true);
            this.TowerTargetText1.text = CacheManager.MonsterBaseMasterData[CacheManager.MonsterMasterData[data.boss01_id.ToString()].base_id.ToString()].name;
            this.TowerTargetText2.text = CacheManager.MonsterBaseMasterData[CacheManager.MonsterMasterData[data.boss02_id.ToString()].base_id.ToString()].name;
            this.TowerTargetIcon1.gameObject.AddComponent<LoadUnitIconController>().id = CacheManager.MonsterBaseMasterData[CacheManager.MonsterMasterData[data.boss01_id.ToString()].base_id.ToString()].id;
            this.TowerTargetIcon2.gameObject.AddComponent<LoadUnitIconController>().id = CacheManager.MonsterBaseMasterData[CacheManager.MonsterMasterData[data.boss02_id.ToString()].base_id.ToString()].id;
        }

        // The bonus icon path is computed before the type branches. The branches adjust the icon's
        // material or texture, and the coroutine below loads a texture when the path is not empty.
        string imagePath = GameManager.Instance.IconLoader.GetLoadRawImagePath(this.ItemIcon, data.mission_bonus_type, data.mission_bonus_id);
        // For this bonus type the icon gets its own copy of UnitIconMaterial. new Material(source)
        // copies the material, so clearing _MainTex and keeping the _AlphaTex texture does not
        // change the shared material other unit icons use.
        if (data.mission_bonus_type == 7)
        {
            var tex = Singleton<GameUIManager>.Instance.UnitIconMaterial.GetTexture("_AlphaTex");
            this.ItemIcon.material = new Material(Singleton<GameUIManager>.Instance.UnitIconMaterial);
            this.ItemIcon.material.SetTexture("_MainTex", null);
            this.ItemIcon.material.SetTexture("_AlphaTex", tex);
        }
        else if (data.mission_bonus_type == 8)
        {
            // For this bonus type the icon loader downloads the image straight into ItemIcon.
            GameManager.Instance.IconLoader.DownLoadRawImage(ItemIcon, data.mission_bonus_type, data.mission_bonus_id, false);
        }
        else if (data.mission_bonus_type == 10)
        {
            // Clearing the material makes the RawImage use the default UI material.
            this.ItemIcon.material = null;
        }
        else if (data.mission_bonus_type == 11)
        {
            // For this bonus type the icon uses the half-texture material with the shared raid
            // icon texture.
            this.ItemIcon.material = Singleton<GameUIManager>.Instance.halfTexMaterial;
            this.ItemIcon.texture = Singleton<GameUIManager>.Instance.RaidIconTex;
        }
        if (imagePath != string.Empty)
        {
            StartCoroutine(BounusItemCoroutine(imagePath));
        }

        // Name and amount joined by "×"; a bonus value of 5 appends "×5" to the asset name.
        this.ItemNameText.text = AssetString.GetAssetName((ASSET_TYPE)data.mission_bonus_type, data.mission_bonus_id, 1, false) + "×" + data.mission_bonus_value.ToString();

        //　初回クリア報酬取得済みかどうかでチェックマーク表示変更
        if (Singleton<GameDataManager>.Instance.userEventFirstClearData.Data.ContainsKey(data.id.ToString()) &&
            Singleton<GameDataManager>.Instance.userEventFirstClearData.Data[data.id.ToString()].status >= 2)
        {
            // A missing first-clear record hides the mark in the same way as a status below 2.
            GetIconObject.SetActive(true);
        }
        else
        {
            GetIconObject.SetActive(false);
        }

        // Same ranking-position banner rule as InitMultiEvent, read from collectEventData.
        if (Singleton<GameDataManager>.Instance.userData.Warning == 1 &&
            Singleton<GameDataManager>.Instance.eventData.collectEventData.ContainsKey(data.event_id) &&
            Singleton<GameDataManager>.Instance.eventData.collectEventData[data.event_id].ranking_flag > 0)
        {
            List<EventMultiQuestDataModel> eventQuests = new List<EventMultiQuestDataModel>();
            foreach (var input in CacheManager.EventMultiQuestMasterData[data.event_id.ToString()])
            {
                eventQuests.Add(input.Value);
            }
            eventQuests.Sort(SortPriorityEventMultiQuest);

            if (eventQuests.Count >= Singleton<GameDataManager>.Instance.eventData.collectEventData[data.event_id].ranking_flag &&
                eventQuests[Singleton<GameDataManager>.Instance.eventData.collectEventData[data.event_id].ranking_flag - 1].id == data.id)
            {
                this.InstanceTelopBase();
            }
        }

        // Same gimmick loop as InitMultiEvent.
        if (CacheManager.EventQuestGimmickMasterData.ContainsKey(data.id.ToString()))
        {
            int gimmickSlot = 0;
            foreach (var input in CacheManager.EventQuestGimmickMasterData[data.id.ToString()])
            {
                QuestGimmickClass qg = new QuestGimmickClass();
                qg.id = input.Value.gimmick_id;
                qg.level = input.Value.gimmick_lv;
                _QuestGimmickList.Add(qg);

                GameObject obj = GameObject.Instantiate(GimmickIconPre);
                obj.transform.SetParent(GimmickObj[gimmickSlot].transform);
                Singleton<GameUIManager>.Instance.InitRectTransform(obj, Vector3.one);

                GimmickIconController giCont = obj.GetComponent<GimmickIconController>();
                giCont.GimmickLv = input.Value.gimmick_lv;
                giCont.GimmickId = input.Value.gimmick_id;
                giCont.Init();
                giCont.ActiveQuestStatus();

                this.GimmickIconList.Add(input.Value.gimmick_id, giCont);
                gimmickSlot++;

            }
        }

        // Comprehension data follows the event ordering: enchant_value_2 is questId and
        // enchant_value_3 is questDifficulty.
        _QuestComprehensionData = new QuestComprehensionClass();
        //　光元素
        if (data.light_element_bonus != 0)
        {
            _QuestComprehensionData.element_ids = new List<int>();
            _QuestComprehensionData.element_ids.Add(data.bonus_element_id1);
            _QuestComprehensionData.element_ids.Add(data.bonus_element_id2);
            _QuestComprehensionData.bonus_value = data.light_element_bonus;
        }
        // 光の元素
        _QuestComprehensionData.required_light = data.required_light;
        _QuestComprehensionData.minnimum_light = data.minnimum_light;
        _QuestComprehensionData.light_curve_coefficient = data.light_curve_coefficient;
        _QuestComprehensionData.light_base_coefficient = data.light_base_coefficient;
        _QuestComprehensionData.light_atk_enchant_value = data.light_atk_enchant_value;
        _QuestComprehensionData.light_def_enchant_value = data.light_def_enchant_value;
        // 変更の必要なし
        _QuestComprehensionData.enchant_value_2 = this.questId;
        _QuestComprehensionData.enchant_value_3 = this.questDifficulty;
        _QuestComprehensionData.quest_type = this.qType;
        _QuestComprehensionData.event_type = this.eType;
    }




    /// <summary>
    /// Comparison for List.Sort that orders by ascending priority. List.Sort is not stable, so
    /// quests with equal priority come out in an unspecified relative order, and that order can
    /// change which quest a ranking_flag position points to.
    /// </summary>
    private int SortPriorityEventMultiQuest(EventMultiQuestDataModel key1, EventMultiQuestDataModel key2)
    {
        return key1.priority - key2.priority;
    }

    /// <summary>
    /// Creates the warning banner on the canvas content layer with the solo warning string from the
    /// server config in red, stores it in TelopBase, and returns it.
    /// </summary>
    private GameObject InstanceTelopBase()
    {
        this.TelopBase = GameObject.Instantiate(this.TelopBasePre);
        // Parented to the shared content layer rather than this object, which is why OnDestroy
        // destroys TelopBase explicitly.
        this.TelopBase.transform.SetParent(Singleton<GameUIManager>.Instance.Canvas.GetComponent<UIController>().contentLayer.transform);

        // The first child of the banner prefab must carry the Text component.
        Text text = this.TelopBase.transform.GetChild(0).GetComponent<Text>();
        text.text = Singleton<Config>.Instance.serverConfig.warningStrSolo;
        text.color = Color.red;

        Singleton<GameUIManager>.Instance.InitRectTransform(this.TelopBase, Vector3.one);
        RectTransform rectTransform = this.TelopBase.GetComponent<RectTransform>();
        // The anchored position is written after InitRectTransform, so this fixed offset is the
        // last value set on the transform.
        rectTransform.anchoredPosition = new Vector2(480f, 494f);

        return this.TelopBase;
    }

    #endregion
    #region マルチ　マイページ

    /// <summary>
    /// My page counterpart of InitSoloMulti, with the background taken from MypageObject.
    /// EVENTMULTIQUEST branches only between raid and other events here, so a TrialTower quest goes
    /// through InitMultiEventMypage and not InitTower.
    /// </summary>
    IEnumerator InitSoloMultiMypage()
    {
        Singleton<BackButtonManager>.Instance.SetEneble(false);
        Bg.sprite = SingletonMonoBehaviour<MypageObject>.Instance.UnitBgSprite;

        if (qType == GameDataManager.QuestType.MULTIQUEST)
        {
            InitMultiMypage();
        }
        else if (qType == GameDataManager.QuestType.EVENTMULTIQUEST)
        {
            if (eType == GameDataManager.EventType.Raid)
            {
                InitRaidMypage();
            }
            else
            {
                InitMultiEventMypage();
            }

        }

        // One-frame yield between filling the panel and creating the party UI, as in the lobby
        // path.
        yield return 0;

        CreatePartySoloMultiMypage();
        Singleton<BackButtonManager>.Instance.SetEneble(true);
    }

    /// <summary>
    /// Same hand-off as CreatePartySoloMulti, but with the my page prefab and background, and the
    /// exits go to the Mypage variants of the party check coroutines.
    /// </summary>
    private void CreatePartySoloMultiMypage()
    {
        GameObject obj = GameObject.Instantiate(SingletonMonoBehaviour<MypageObject>.Instance.UnityPartyV2Pre);
        obj.transform.SetParent(this.gameObject.transform);
        obj.transform.SetAsLastSibling();
        Singleton<GameUIManager>.Instance.InitRectTransform(obj, Vector3.one);

        Singleton<UnitMainV2Data>.Instance.QuestAction = this.QuestAction;
        Singleton<UnitMainV2Data>.Instance.OpenSoloAction = this.EnableObject;
        Singleton<UnitMainV2Data>.Instance.CloseSoloAction = this.DisableObject;
        Singleton<UnitMainV2Data>.Instance.BgSprite = SingletonMonoBehaviour<MypageObject>.Instance.UnitBgSprite;
        Singleton<UnitMainV2Data>.Instance.isSoloMulti = true;
        Singleton<UnitMainV2Data>.Instance.EventType = this.eType;
        Singleton<UnitMainV2Data>.Instance.QuestComprehensionData = new QuestComprehensionClass();
        Singleton<UnitMainV2Data>.Instance.QuestComprehensionData = _QuestComprehensionData;
        Singleton<UnitMainV2Data>.Instance.QuestGimmickList = _QuestGimmickList;
        Singleton<UnitMainV2Data>.Instance.GimmickIconList = this.GimmickIconList;

        Singleton<UnitMainV2Object>.Instance.TelopBaseSolo = this.TelopBase;

        // The controller singleton is captured here before Init, whereas the lobby path captures
        // it after Init.
        UnitMainV2Controller CtrlUnitMain = Singleton<UnitMainV2Controller>.Instance;
        Singleton<UnitMainV2Controller>.Instance.Init(obj);

        // Time-up and back-button exits are wired to the Mypage coroutines, which restore the my
        // page header instead of the lobby one.
        Singleton<UnitMainV2Data>.Instance.SoloMultiAction = () => { StartCoroutine("CheckChangePartyTimeUpMypage", CtrlUnitMain); };
        Singleton<BackButtonManager>.Instance.SetEvent(this, () => { StartCoroutine("CheckChangePartyMypage", CtrlUnitMain); });

        if (this.GimmickButton != null)
        {
            this.GimmickButton.GetComponent<Button>().OnClickAsObservable()
                .Where(_ => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape) && Singleton<UnitMainV2Data>.Instance.QuestGimmickList.Count != 0).First().Repeat().Subscribe(_ =>
                {
                    Singleton<CriSoundManager>.Instance.PlaySystemSE("TapSoundSE", CriSoundModel.buttonNameDic[SE_NAME.OK_SMALL]);
                    InitQuestGimmickInfoPopup();
                });


        }
    }


    /// <summary>
    /// Back-button exit to my page. It waits for a pending party save as CheckChangeParty does,
    /// then removes the fever-time info, sets the Mypage header, rebuilds the footer, and destroys
    /// the model root and this screen.
    /// </summary>
    IEnumerator CheckChangePartyMypage(UnitMainV2Controller main)
    {
        if (main != null && main.IsPartyChange())
        {
            StartCoroutine(main.StorySaveParty());

            while (main.GetChangeFlag())
            {
                yield return 0;
            }
        }
        Singleton<UnitMainV2Instance>.Instance.DestroyFeverTimeInfo();
        Singleton<GameSceneManager>.Instance.ChangeHeaderName(HEADER_NAME.Mypage);
        FooderController.Instance.Clear();
        FooderController.Instance.Init();
        GameObject.Destroy(Singleton<UnitChangeV2Object>.Instance.UnitModelRoot);
        GameObject.Destroy(this.gameObject);
    }

    /// <summary>
    /// Time-up exit to my page. It does the same save wait, sets the header and rebuilds the
    /// footer, and also destroys the my page quest detail object.
    /// </summary>
    IEnumerator CheckChangePartyTimeUpMypage(UnitMainV2Controller main)
    {
        if (main != null && main.IsPartyChange())
        {
            StartCoroutine(main.StorySaveParty());

            while (main.GetChangeFlag())
            {
                yield return 0;
            }
        }

        Singleton<GameSceneManager>.Instance.ChangeHeaderName(HEADER_NAME.Mypage);
        FooderController.Instance.Clear();
        FooderController.Instance.Init();
        GameObject.Destroy(Singleton<UnitChangeV2Object>.Instance.UnitModelRoot);
        GameObject.Destroy(SingletonMonoBehaviour<MypageData>.Instance.LobbyQuestDetail);
        GameObject.Destroy(this.gameObject);
    }

    /// <summary>
    /// Same panel fill as InitMulti: the multi table is keyed difficulty, then quest id, and the
    /// comprehension data stores the keys in that order.
    /// </summary>
    private void InitMultiMypage()
    {
        this.QuestTypeIcon05.SetActive(true);

        MultiQuestDataModel data = CacheManager.MultiQuestMasterData[this.questDifficulty.ToString()][this.questId.ToString()];
        Singleton<QuestAssistItemController>.Instance.SetLockItemFlag((Singleton<GameDataManager>.Instance.lockItemFlagData.lockItemFlagMultiData.ContainsKey(data.id)) ? Singleton<GameDataManager>.Instance.lockItemFlagData.lockItemFlagMultiData[data.id] : 0);
        QuestName.text = data.name;
        StaminaValue.text = data.stamina.ToString();
        WaveValue.text = CacheManager.MultiQuestWaveMasterData[this.questId.ToString()].Count.ToString();
        LimitTimeText.text = ZalviNixExtensions.GetDigitalTime(data.timelimit);
        LocationName.text = CacheManager.BgLocationMasterData[data.bg_id.ToString()].name;
        //光の元素Lv
        string synVal = data.required_light == 0 ? "-" : data.required_light.ToString();
        SynthesisValueText.text = synVal;

        int count = 0;
        foreach (var input in CacheManager.MultiQuestMissionMasterData[data.id.ToString()])
        {
            this.MissionText[count].text = input.Value.summery;
            count++;
        }
        if (count == 0)
        {
            this.MissionPanel.SetActive(false);
            this.EmptyMissionText.gameObject.SetActive(true);
        }
        else
        {
            List<int> missionDataList = Singleton<GameDataManager>.Instance.userMultiQuestMissionData.GetData(data.id);
            if (missionDataList != null)
            {
                count = 0;
                foreach (int mission in missionDataList)
                {
                    if (mission == 1)
                    {
                        this.MissionIcon[count].SetActive(true);
                    }
                    count++;
                }
            }
        }

        if (!CacheManager.MonsterMasterData.ContainsKey(data.boss02_id.ToString()))
        {
            if (!CacheManager.MonsterMasterData.ContainsKey(data.boss01_id.ToString()))
            {
                this.EmptyTarget.gameObject.SetActive(true);
                this.Target.SetActive(false);
            }
            else
            {
                this.TargetObj01.SetActive(true);
                this.TargetObj02.SetActive(false);
                this.TargetText0.text = CacheManager.MonsterBaseMasterData[CacheManager.MonsterMasterData[data.boss01_id.ToString()].base_id.ToString()].name;
                this.TargetIcon0.gameObject.AddComponent<LoadUnitIconController>().id = CacheManager.MonsterBaseMasterData[CacheManager.MonsterMasterData[data.boss01_id.ToString()].base_id.ToString()].id;
            }
        }
        else
        {
            this.TargetObj01.SetActive(false);
            this.TargetObj02.SetActive(true);
            this.TargetText1.text = CacheManager.MonsterBaseMasterData[CacheManager.MonsterMasterData[data.boss01_id.ToString()].base_id.ToString()].name;
            this.TargetText2.text = CacheManager.MonsterBaseMasterData[CacheManager.MonsterMasterData[data.boss02_id.ToString()].base_id.ToString()].name;
            this.TargetIcon1.gameObject.AddComponent<LoadUnitIconController>().id = CacheManager.MonsterBaseMasterData[CacheManager.MonsterMasterData[data.boss01_id.ToString()].base_id.ToString()].id;
            this.TargetIcon2.gameObject.AddComponent<LoadUnitIconController>().id = CacheManager.MonsterBaseMasterData[CacheManager.MonsterMasterData[data.boss02_id.ToString()].base_id.ToString()].id;
        }

        int[] dropArray01 = QuestRecommendDropController.GetRecommendDropItemID(0, data.id, this.qType, 0, GameDataManager.EventType.None);
        StartCoroutine(DropItem01Coroutine(GameManager.Instance.IconLoader.GetLoadRawImagePath(this.DropIcon[0], dropArray01[0], dropArray01[1])));
        DropRare[0].SetActive(QuestRecommendDropController.CheckRareDrop(0, data.id, this.qType, 0, this.eType));

        int[] dropArray02 = QuestRecommendDropController.GetRecommendDropItemID(1, data.id, this.qType, 0, GameDataManager.EventType.None);
        StartCoroutine(DropItem02Coroutine(GameManager.Instance.IconLoader.GetLoadRawImagePath(this.DropIcon[1], dropArray02[0], dropArray02[1])));
        DropRare[1].SetActive(QuestRecommendDropController.CheckRareDrop(1, data.id, this.qType, 0, this.eType));

        int[] dropArray03 = QuestRecommendDropController.GetRecommendDropItemID(2, data.id, this.qType, 0, GameDataManager.EventType.None);
        StartCoroutine(DropItem03Coroutine(GameManager.Instance.IconLoader.GetLoadRawImagePath(this.DropIcon[2], dropArray03[0], dropArray03[1])));
        DropRare[2].SetActive(QuestRecommendDropController.CheckRareDrop(2, data.id, this.qType, 0, this.eType));

        if (CacheManager.MultiQuestGimmickMasterData.ContainsKey(data.id.ToString()))
        {
            int gimmickSlot = 0;
            foreach (var input in CacheManager.MultiQuestGimmickMasterData[data.id.ToString()])
            {
                QuestGimmickClass qg = new QuestGimmickClass();
                qg.id = input.Value.gimmick_id;
                qg.level = input.Value.gimmick_lv;
                _QuestGimmickList.Add(qg);

                GameObject obj = GameObject.Instantiate(GimmickIconPre);
                obj.transform.SetParent(GimmickObj[gimmickSlot].transform);
                Singleton<GameUIManager>.Instance.InitRectTransform(obj, Vector3.one);

                var giCont = obj.GetComponent<GimmickIconController>();
                giCont.GimmickLv = input.Value.gimmick_lv;
                giCont.GimmickId = input.Value.gimmick_id;
                giCont.Init();
                giCont.ActiveQuestStatus();

                this.GimmickIconList.Add(input.Value.gimmick_id, giCont);
                gimmickSlot++;

            }
        }
        _QuestComprehensionData = new QuestComprehensionClass();
        //　光元素
        if (data.light_element_bonus != 0)
        {
            _QuestComprehensionData.element_ids = new List<int>();
            _QuestComprehensionData.element_ids.Add(data.bonus_element_id1);
            _QuestComprehensionData.element_ids.Add(data.bonus_element_id2);
            _QuestComprehensionData.bonus_value = data.light_element_bonus;
        }
        // 光の元素
        _QuestComprehensionData.required_light = data.required_light;
        _QuestComprehensionData.minnimum_light = data.minnimum_light;
        _QuestComprehensionData.light_curve_coefficient = data.light_curve_coefficient;
        _QuestComprehensionData.light_base_coefficient = data.light_base_coefficient;
        _QuestComprehensionData.light_atk_enchant_value = data.light_atk_enchant_value;
        _QuestComprehensionData.light_def_enchant_value = data.light_def_enchant_value;
        // 変更の必要なし
        _QuestComprehensionData.enchant_value_2 = this.questDifficulty;
        _QuestComprehensionData.enchant_value_3 = this.questId;
        _QuestComprehensionData.quest_type = this.qType;
        _QuestComprehensionData.event_type = this.eType;
    }
    /// <summary>
    /// Same panel fill as InitMultiEvent, including the ranking banner and event gimmicks, on the
    /// my page path.
    /// </summary>
    private void InitMultiEventMypage()
    {
        if (eType == GameDataManager.EventType.SmallRaid)
        {
            this.QuestTypeIcon06.SetActive(true);
        }
        else
        {
            this.QuestTypeIcon04.SetActive(true);
        }

        EventMultiQuestDataModel data = CacheManager.EventMultiQuestMasterData[this.questId.ToString()][this.questDifficulty.ToString()];
        int eventType = (Singleton<GameDataManager>.Instance.lockItemFlagData.lockItemFlagEventData.ContainsKey(data.id)) ? Singleton<GameDataManager>.Instance.lockItemFlagData.lockItemFlagEventData[data.id] : 0;
        Singleton<QuestAssistItemController>.Instance.SetLockItemFlag(eventType);
        QuestName.text = data.name;
        StaminaValue.text = data.stamina.ToString();
        WaveValue.text = CacheManager.EventQuestWaveMasterData[data.id.ToString()].Count.ToString();
        LimitTimeText.text = ZalviNixExtensions.GetDigitalTime(data.time_limit);
        LocationName.text = CacheManager.BgLocationMasterData[data.bg_id.ToString()].name;
        //光の元素Lv
        string synVal = data.required_light == 0 ? "-" : data.required_light.ToString();
        SynthesisValueText.text = synVal;

        int count = 0;
        foreach (var input in CacheManager.EventQuestMissionMasterData[data.id.ToString()])
        {
            this.MissionText[count].text = input.Value.summery;
            count++;
        }

        if (count == 0)
        {
            this.MissionPanel.SetActive(false);
            this.EmptyMissionText.gameObject.SetActive(true);
        }
        else
        {
            List<int> missionDataList = Singleton<GameDataManager>.Instance.userEventMultiQuestMissionData.GetData(data.id);
            if (missionDataList != null)
            {
                count = 0;
                foreach (int mission in missionDataList)
                {
                    if (mission == 1)
                    {
                        this.MissionIcon[count].SetActive(true);
                    }
                    count++;
                }
            }
        }

        if (!CacheManager.MonsterMasterData.ContainsKey(data.boss02_id.ToString()))
        {
            if (!CacheManager.MonsterMasterData.ContainsKey(data.boss01_id.ToString()))
            {
                this.EmptyTarget.gameObject.SetActive(true);
                this.Target.SetActive(false);
            }
            else
            {
                this.TargetObj01.SetActive(true);
                this.TargetObj02.SetActive(false);
                this.TargetText0.text = CacheManager.MonsterBaseMasterData[CacheManager.MonsterMasterData[data.boss01_id.ToString()].base_id.ToString()].name;
                this.TargetIcon0.gameObject.AddComponent<LoadUnitIconController>().id = CacheManager.MonsterBaseMasterData[CacheManager.MonsterMasterData[data.boss01_id.ToString()].base_id.ToString()].id;
            }
        }
        else
        {
            this.TargetObj01.SetActive(false);
            this.TargetObj02.SetActive(true);
            this.TargetText1.text = CacheManager.MonsterBaseMasterData[CacheManager.MonsterMasterData[data.boss01_id.ToString()].base_id.ToString()].name;
            this.TargetText2.text = CacheManager.MonsterBaseMasterData[CacheManager.MonsterMasterData[data.boss02_id.ToString()].base_id.ToString()].name;
            this.TargetIcon1.gameObject.AddComponent<LoadUnitIconController>().id = CacheManager.MonsterBaseMasterData[CacheManager.MonsterMasterData[data.boss01_id.ToString()].base_id.ToString()].id;
            this.TargetIcon2.gameObject.AddComponent<LoadUnitIconController>().id = CacheManager.MonsterBaseMasterData[CacheManager.MonsterMasterData[data.boss02_id.ToString()].base_id.ToString()].id;

        }

        int[] dropArray01 = QuestRecommendDropController.GetRecommendDropItemID(0, data.id, this.qType, data.event_id, this.eType);
        StartCoroutine(DropItem01Coroutine(GameManager.Instance.IconLoader.GetLoadRawImagePath(this.DropIcon[0], dropArray01[0], dropArray01[1])));
        DropRare[0].SetActive(QuestRecommendDropController.CheckRareDrop(0, data.id, this.qType, data.event_id, this.eType));

        int[] dropArray02 = QuestRecommendDropController.GetRecommendDropItemID(1, data.id, this.qType, data.event_id, this.eType);
        StartCoroutine(DropItem02Coroutine(GameManager.Instance.IconLoader.GetLoadRawImagePath(this.DropIcon[1], dropArray02[0], dropArray02[1])));
        DropRare[1].SetActive(QuestRecommendDropController.CheckRareDrop(1, data.id, this.qType, data.event_id, this.eType));

        int[] dropArray03 = QuestRecommendDropController.GetRecommendDropItemID(2, data.id, this.qType, data.event_id, this.eType);
        StartCoroutine(DropItem03Coroutine(GameManager.Instance.IconLoader.GetLoadRawImagePath(this.DropIcon[2], dropArray03[0], dropArray03[1])));
        DropRare[2].SetActive(QuestRecommendDropController.CheckRareDrop(2, data.id, this.qType, data.event_id, this.eType));

        if (Singleton<GameDataManager>.Instance.userData.Warning == 1 &&
            Singleton<GameDataManager>.Instance.eventData.collectEventData.ContainsKey(data.event_id) &&
            Singleton<GameDataManager>.Instance.eventData.collectEventData[data.event_id].ranking_flag > 0)
        {
            List<EventMultiQuestDataModel> eventQuests = new List<EventMultiQuestDataModel>();
            foreach (var input in CacheManager.EventMultiQuestMasterData[data.event_id.ToString()])
            {
                eventQuests.Add(input.Value);
            }
            eventQuests.Sort(SortPriorityEventMultiQuest);

            if (eventQuests.Count >= Singleton<GameDataManager>.Instance.eventData.collectEventData[data.event_id].ranking_flag &&
                eventQuests[Singleton<GameDataManager>.Instance.eventData.collectEventData[data.event_id].ranking_flag - 1].id == data.id)
            {
                this.InstanceTelopBase();
            }
        }

        if (CacheManager.EventQuestGimmickMasterData.ContainsKey(data.id.ToString()))
        {
            int gimmickSlot = 0;
            foreach (var input in CacheManager.EventQuestGimmickMasterData[data.id.ToString()])
            {
                QuestGimmickClass qg = new QuestGimmickClass();
                qg.id = input.Value.gimmick_id;
                qg.level = input.Value.gimmick_lv;
                _QuestGimmickList.Add(qg);

                GameObject obj = GameObject.Instantiate(GimmickIconPre);
                obj.transform.SetParent(GimmickObj[gimmickSlot].transform);
                Singleton<GameUIManager>.Instance.InitRectTransform(obj, Vector3.one);

                GimmickIconController giCont = obj.GetComponent<GimmickIconController>();
                giCont.GimmickLv = input.Value.gimmick_lv;
                giCont.GimmickId = input.Value.gimmick_id;
                giCont.Init();
                giCont.ActiveQuestStatus();

                this.GimmickIconList.Add(input.Value.gimmick_id, giCont);
                gimmickSlot++;

            }
        }

        _QuestComprehensionData = new QuestComprehensionClass();
        //　光元素
        if (data.light_element_bonus != 0)
        {
            _QuestComprehensionData.element_ids = new List<int>();
            _QuestComprehensionData.element_ids.Add(data.bonus_element_id1);
            _QuestComprehensionData.element_ids.Add(data.bonus_element_id2);
            _QuestComprehensionData.bonus_value = data.light_element_bonus;
        }
        // 光の元素
        _QuestComprehensionData.required_light = data.required_light;
        _QuestComprehensionData.minnimum_light = data.minnimum_light;
        _QuestComprehensionData.light_curve_coefficient = data.light_curve_coefficient;
        _QuestComprehensionData.light_base_coefficient = data.light_base_coefficient;
        _QuestComprehensionData.light_atk_enchant_value = data.light_atk_enchant_value;
        _QuestComprehensionData.light_def_enchant_value = data.light_def_enchant_value;
        // 変更の必要なし
        _QuestComprehensionData.enchant_value_2 = this.questId;
        _QuestComprehensionData.enchant_value_3 = this.questDifficulty;
        _QuestComprehensionData.quest_type = this.qType;
        _QuestComprehensionData.event_type = this.eType;
    }

    /// <summary>
    /// Same raid panel as InitRaid. Gimmicks and comprehension data are not built, so the party UI
    /// receives a null comprehension object.
    /// </summary>
    private void InitRaidMypage()
    {
        this.QuestTypeIcon06.SetActive(true);

        RaidQuestDataModel data = CacheManager.RaidQuestMasterData[this.questId.ToString()][this.questDifficulty.ToString()];
        int eventType = (Singleton<GameDataManager>.Instance.lockItemFlagData.lockItemFlagRaidData.ContainsKey(data.id)) ? Singleton<GameDataManager>.Instance.lockItemFlagData.lockItemFlagRaidData[data.id] : 0;
        Singleton<QuestAssistItemController>.Instance.SetLockItemFlag(eventType);
        QuestName.text = data.name;
        StaminaValue.text = data.stamina.ToString();
        WaveValue.text = 1.ToString();
        LimitTimeText.text = ZalviNixExtensions.GetDigitalTime(Singleton<GameDataManager>.Instance.eventData.raidEventData[data.event_id].time_limit);
        LocationName.text = CacheManager.BgLocationMasterData[data.bg_id.ToString()].name;

        this.MissionPanel.SetActive(false);
        this.EmptyMissionText.gameObject.SetActive(true);

        if (!CacheManager.MonsterMasterData.ContainsKey(data.raidboss_id.ToString()))
        {
            this.EmptyTarget.gameObject.SetActive(true);
            this.Target.SetActive(false);
        }
        else
        {
            this.TargetObj01.SetActive(true);
            this.TargetObj02.SetActive(false);
            this.TargetText0.text = CacheManager.MonsterBaseMasterData[CacheManager.MonsterMasterData[data.raidboss_id.ToString()].base_id.ToString()].name;
            this.TargetIcon0.gameObject.AddComponent<LoadUnitIconController>().id = CacheManager.MonsterBaseMasterData[CacheManager.MonsterMasterData[data.raidboss_id.ToString()].base_id.ToString()].id;
        }

        int[] dropArray01 = QuestRecommendDropController.GetRecommendDropItemID(0, data.id, this.qType, data.event_id, this.eType);
        StartCoroutine(DropItem01Coroutine(GameManager.Instance.IconLoader.GetLoadRawImagePath(this.DropIcon[0], dropArray01[0], dropArray01[1])));
        DropRare[0].SetActive(QuestRecommendDropController.CheckRareDrop(0, data.id, this.qType, data.event_id, this.eType));

        int[] dropArray02 = QuestRecommendDropController.GetRecommendDropItemID(1, data.id, this.qType, data.event_id, this.eType);
        StartCoroutine(DropItem02Coroutine(GameManager.Instance.IconLoader.GetLoadRawImagePath(this.DropIcon[1], dropArray02[0], dropArray02[1])));
        DropRare[1].SetActive(QuestRecommendDropController.CheckRareDrop(1, data.id, this.qType, data.event_id, this.eType));

        int[] dropArray03 = QuestRecommendDropController.GetRecommendDropItemID(2, data.id, this.qType, data.event_id, this.eType);
        StartCoroutine(DropItem03Coroutine(GameManager.Instance.IconLoader.GetLoadRawImagePath(this.DropIcon[2], dropArray03[0], dropArray03[1])));
        DropRare[2].SetActive(QuestRecommendDropController.CheckRareDrop(2, data.id, this.qType, data.event_id, this.eType));
    }

    #endregion
    #region ソロ

    /// <summary>
    /// Solo setup. A collider is created at the start and removed near the end, covering the setup.
    /// The panel fill is chosen in this order: battle step mode, then solo event, then solo
    /// experience, and story or event quests last. After one frame the party UI is created, the
    /// back button is wired, and the tutorial popup and any pending tips popup are shown.
    /// </summary>
    private IEnumerator InitSolo()
    {
        // おすすめで選んだ編成を使用ボタン非表示
        if (Singleton<Config>.Instance.IsAppleAPP)
        {
            RecButtonObject.SetActive(false);
        }

        Singleton<SoloManager>.Instance.CreateCollider();

        Bg.sprite = Singleton<SoloData>.Instance.UnitBgSprite;


        // This screen is registered as the current solo UI, and the global back button objects are
        // attached to the back-button manager.
        Singleton<SoloObject>.Instance.CurrentUI = this.gameObject;
        Singleton<BackButtonManager>.Instance.SetUIBackButton(GlobalMenuController.Instance.uiBackButton, GlobalMenuController.Instance.BackButtonObj);


        // バトルステップ
        if (Singleton<SoloData>.Instance.mode == SoloData.MODE.BATTLE_STEP)
        {
            InitBattleStep();
        }
        // ソロイベント
        else if (Singleton<SoloData>.Instance.isSoloEvent)
        {
            InitSoloEvent();
        }
        else if (Singleton<SoloData>.Instance.isSoloExp)
        {
            //初期化
            InitSoloExp();
        }
        // ストーリー、イベント
        else
        {
            InitQuest();
        }


        // Tutorial canvases are created before the party UI. The back-button enabling further down
        // is skipped while the tutorial is active.
        if (Singleton<SoloManager>.Instance.IsTutorial())
        {
            Singleton<SoloInstance>.Instance.InstanceTutoQuestCanvas();
            Singleton<SoloTutorialController>.Instance.Init();
        }

        yield return 0;

        // The party UI is created only if this object still exists after the one-frame wait.
        if (this.gameObject != null)
        {
            CreateParty();
        }

        if (!Singleton<SoloManager>.Instance.IsTutorial())
        {
            Singleton<BackButtonManager>.Instance.SetEneble(true);
        }

        // SetEvent receives the previous CurrentAction before the next line replaces it with
        // DestoryCurrentUI. Swapping the two lines would pass the new action instead of the old
        // one.
        Singleton<BackButtonManager>.Instance.SetEvent(Singleton<SoloData>.Instance.ctrlButton, Singleton<SoloData>.Instance.ctrlButton.DestoryCurrentUI, Singleton<SoloData>.Instance.CurrentAction);
        Singleton<SoloData>.Instance.CurrentAction = Singleton<SoloData>.Instance.ctrlButton.DestoryCurrentUI;

        Singleton<SoloManager>.Instance.DestroyCollider();

        // Called after the back-button setup. It returns at once unless the user's tutorial step
        // matches its check.
        TutorialPlayerChangePopup();

        // isTips and tipsId were set by the init method that ran earlier in this coroutine, so the
        // tips popup opens on top of the finished screen.
        if (this.isTips)
        {
            InitTips();
        }
    }

    /// <summary>
    /// Battle step panel. The difficulty row is keyed by SoloData.QuestDifficulty cast to int and
    /// by CurrentQuestId, the waves come from CurrentZoneId, and missions are hidden. Drops are
    /// looked up with type BATTLESTEP through the battle_step_difficulty_id of the step's drop
    /// record.
    /// </summary>
    private void InitBattleStep()
    {
        BattleStepDifficultyDataModel data = CacheManager.BattleStepDifficultyMasterData[((int)Singleton<SoloData>.Instance.QuestDifficulty).ToString()][Singleton<SoloData>.Instance.CurrentQuestId.ToString()];
        int eventType = (Singleton<GameDataManager>.Instance.lockItemFlagData.lockItemFlagBattleStepData.ContainsKey(data.id)) ? Singleton<GameDataManager>.Instance.lockItemFlagData.lockItemFlagBattleStepData[data.id] : 0;
        Singleton<QuestAssistItemController>.Instance.SetLockItemFlag(eventType);

        QuestName.text = data.name;
        StaminaValue.text = data.stamina.ToString();
        WaveValue.text = CacheManager.BattleStepWaveMasterData[Singleton<SoloData>.Instance.CurrentZoneId.ToString()].Count.ToString();
        LimitTimeText.text = ZalviNixExtensions.GetDigitalTime(data.timelimit);
        LocationName.text = CacheManager.BgLocationMasterData[data.bg_id.ToString()].name;
        //光の元素Lv
        string synVal = data.required_light == 0 ? "-" : data.required_light.ToString();
        SynthesisValueText.text = synVal;

        // ミッションは無し
        this.MissionPanel.SetActive(false);
        this.EmptyMissionText.gameObject.SetActive(true);

        if (!CacheManager.MonsterMasterData.ContainsKey(data.boss02_id.ToString()))
        {
            if (!CacheManager.MonsterMasterData.ContainsKey(data.boss01_id.ToString()))
            {
                this.EmptyTarget.gameObject.SetActive(true);
                this.Target.SetActive(false);
            }
            else
            {
                this.TargetObj01.SetActive(true);
                this.TargetObj02.SetActive(false);
                this.TargetText0.text = CacheManager.MonsterBaseMasterData[CacheManager.MonsterMasterData[data.boss01_id.ToString()].base_id.ToString()].name;
                this.TargetIcon0.gameObject.AddComponent<LoadUnitIconController>().id = CacheManager.MonsterBaseMasterData[CacheManager.MonsterMasterData[data.boss01_id.ToString()].base_id.ToString()].id;
            }
        }
        else
        {
            this.TargetObj01.SetActive(false);
            this.TargetObj02.SetActive(true);
            this.TargetText1.text = CacheManager.MonsterBaseMasterData[CacheManager.MonsterMasterData[data.boss01_id.ToString()].base_id.ToString()].name;
            this.TargetText2.text = CacheManager.MonsterBaseMasterData[CacheManager.MonsterMasterData[data.boss02_id.ToString()].base_id.ToString()].name;
            this.TargetIcon1.gameObject.AddComponent<LoadUnitIconController>().id = CacheManager.MonsterBaseMasterData[CacheManager.MonsterMasterData[data.boss01_id.ToString()].base_id.ToString()].id;
            this.TargetIcon2.gameObject.AddComponent<LoadUnitIconController>().id = CacheManager.MonsterBaseMasterData[CacheManager.MonsterMasterData[data.boss02_id.ToString()].base_id.ToString()].id;
        }
        this.QuestTypeIcon03.SetActive(true);
        // The drop record is keyed by the difficulty row's id, and its battle_step_difficulty_id
        // is what the recommendation calls receive.
        BattleStepDropDataModel bsDropData = CacheManager.BattleStepDropMasterData[data.id.ToString()];
        int[] dropArray01 = QuestRecommendDropController.GetRecommendDropItemID(0, bsDropData.battle_step_difficulty_id, GameDataManager.QuestType.BATTLESTEP, 0, GameDataManager.EventType.None);
        StartCoroutine(DropItem01Coroutine(GameManager.Instance.IconLoader.GetLoadRawImagePath(this.DropIcon[0], dropArray01[0], dropArray01[1])));
        DropRare[0].SetActive(QuestRecommendDropController.CheckRareDrop(0, bsDropData.battle_step_difficulty_id, GameDataManager.QuestType.BATTLESTEP, 0, GameDataManager.EventType.None));

        int[] dropArray02 = QuestRecommendDropController.GetRecommendDropItemID(1, bsDropData.battle_step_difficulty_id, GameDataManager.QuestType.BATTLESTEP, 0, GameDataManager.EventType.None);
        StartCoroutine(DropItem02Coroutine(GameManager.Instance.IconLoader.GetLoadRawImagePath(this.DropIcon[1], dropArray02[0], dropArray02[1])));
        DropRare[1].SetActive(QuestRecommendDropController.CheckRareDrop(1, bsDropData.battle_step_difficulty_id, GameDataManager.QuestType.BATTLESTEP, 0, GameDataManager.EventType.None));

        int[] dropArray03 = QuestRecommendDropController.GetRecommendDropItemID(2, bsDropData.battle_step_difficulty_id, GameDataManager.QuestType.BATTLESTEP, 0, GameDataManager.EventType.None);
        StartCoroutine(DropItem03Coroutine(GameManager.Instance.IconLoader.GetLoadRawImagePath(this.DropIcon[2], dropArray03[0], dropArray03[1])));
        DropRare[2].SetActive(QuestRecommendDropController.CheckRareDrop(2, bsDropData.battle_step_difficulty_id, GameDataManager.QuestType.BATTLESTEP, 0, GameDataManager.EventType.None));

        // チュートリアル以外の時
        if (!Singleton<SoloManager>.Instance.IsTutorial())
        {
            // ヒントが存在するとき
            if (data.tips_id != 0)
            {
                // 既に参照しているか
                if (!Singleton<SoloData>.Instance.BattleHintData.ContainsKey(data.id) || Singleton<SoloData>.Instance.BattleHintData[data.id] != data.tips_id)
                {
                    // A tip shows once per quest and tip id. A stored entry equal to data.tips_id
                    // skips it; a missing or different entry sets isTips, records the new id and
                    // saves. With a stored 5 and tips_id 7, tip 7 shows and 7 is stored; the next
                    // visit finds 7 and shows nothing.
                    this.isTips = true;
                    this.tipsId = data.tips_id;

                    // 未参照のとき登録
                    if (!Singleton<SoloData>.Instance.BattleHintData.ContainsKey(data.id))
                    {
                        Singleton<SoloData>.Instance.BattleHintData.Add(data.id, data.tips_id);
                    }
                    // 参照しているがIDが違う場合更新
                    else
                    {
                        Singleton<SoloData>.Instance.BattleHintData[data.id] = data.tips_id;
                    }
                    // Saving happens inside the branch, so visits that change nothing do not
                    // rewrite the stored hint data.
                    Singleton<SoloData>.Instance.SaveBattleHintData();
                }
            }
        }

        // Battle step gimmicks come from BattleStepGimmickMasterData, keyed by the difficulty
        // row's id, and fill the slots as in InitMulti.
        if (CacheManager.BattleStepGimmickMasterData.ContainsKey(data.id.ToString()))
        {
            int gimmickSlot = 0;
            foreach (var input in CacheManager.BattleStepGimmickMasterData[data.id.ToString()])
            {
                QuestGimmickClass qg = new QuestGimmickClass();
                qg.id = input.Value.gimmick_id;
                qg.level = input.Value.gimmick_lv;
                _QuestGimmickList.Add(qg);

                GameObject obj = GameObject.Instantiate(GimmickIconPre);
                obj.transform.SetParent(GimmickObj[gimmickSlot].transform);
                Singleton<GameUIManager>.Instance.InitRectTransform(obj, Vector3.one);

                GimmickIconController giCont = obj.GetComponent<GimmickIconController>();
                giCont.GimmickLv = input.Value.gimmick_lv;
                giCont.GimmickId = input.Value.gimmick_id;
                giCont.Init();
                giCont.ActiveQuestStatus();

                this.GimmickIconList.Add(input.Value.gimmick_id, giCont);
                gimmickSlot++;

            }
        }

        _QuestComprehensionData = new QuestComprehensionClass();
        //　光元素
        if (data.light_element_bonus != 0)
        {
            _QuestComprehensionData.element_ids = new List<int>();
            _QuestComprehensionData.element_ids.Add(data.bonus_element_id1);
            _QuestComprehensionData.element_ids.Add(data.bonus_element_id2);
            _QuestComprehensionData.bonus_value = data.light_element_bonus;
        }
        // 光の元素
        _QuestComprehensionData.required_light = data.required_light;
        _QuestComprehensionData.minnimum_light = data.minnimum_light;
        _QuestComprehensionData.light_curve_coefficient = data.light_curve_coefficient;
        _QuestComprehensionData.light_base_coefficient = data.light_base_coefficient;
        _QuestComprehensionData.light_atk_enchant_value = data.light_atk_enchant_value;
        _QuestComprehensionData.light_def_enchant_value = data.light_def_enchant_value;
        // 敵元素ボーナスをつける
        _QuestComprehensionData.enchant_value_2 = 0; // battle_step_difficultyでは不明なので0
        _QuestComprehensionData.enchant_value_3 = data.id; // バトステのquest_idにはbattle_step_difficultyのIDを利用する
        _QuestComprehensionData.quest_type = GameDataManager.QuestType.BATTLESTEP;
        _QuestComprehensionData.event_type = GameDataManager.EventType.None;
    }

    /// <summary>
    /// Solo event panel from the event multi tables, keyed CurrentStoryId then CurrentQuestId; the
    /// wave count uses CurrentZoneId. Drops, the ranking banner and the comprehension data use
    /// fixed EVENTMULTIQUEST and SoloEvent values rather than qType and eType.
    /// </summary>
    private void InitSoloEvent()
    {
        this.QuestTypeIcon04.SetActive(true);

        // The outer key here is SoloData's current story id, which plays the role questId plays in
        // InitMultiEvent.
        EventMultiQuestDataModel data = CacheManager.EventMultiQuestMasterData[Singleton<SoloData>.Instance.CurrentStoryId.ToString()][Singleton<SoloData>.Instance.CurrentQuestId.ToString()];
        int eventType = (Singleton<GameDataManager>.Instance.lockItemFlagData.lockItemFlagEventData.ContainsKey(data.id)) ? Singleton<GameDataManager>.Instance.lockItemFlagData.lockItemFlagEventData[data.id] : 0;
        Singleton<QuestAssistItemController>.Instance.SetLockItemFlag(eventType);
        QuestName.text = data.name;
        StaminaValue.text = data.stamina.ToString();
        WaveValue.text = CacheManager.EventQuestWaveMasterData[Singleton<SoloData>.Instance.CurrentZoneId.ToString()].Count.ToString();
        LimitTimeText.text = ZalviNixExtensions.GetDigitalTime(data.time_limit);
        LocationName.text = CacheManager.BgLocationMasterData[data.bg_id.ToString()].name;
        //光の元素Lv
        string synVal = data.required_light == 0 ? "-" : data.required_light.ToString();
        SynthesisValueText.text = synVal;

        int count = 0;
        foreach (var input in CacheManager.EventQuestMissionMasterData[data.id.ToString()])
        {
            this.MissionText[count].text = input.Value.summery;
            count++;
        }

        if (count == 0)
        {
            this.MissionPanel.SetActive(false);
            this.EmptyMissionText.gameObject.SetActive(true);
        }
        else
        {
            List<int> missionDataList = Singleton<GameDataManager>.Instance.userEventMultiQuestMissionData.GetData(data.id);
            if (missionDataList != null)
            {
                count = 0;
                foreach (int mission in missionDataList)
                {
                    if (mission == 1)
                    {
                        this.MissionIcon[count].SetActive(true);
                    }
                    count++;
                }
            }
        }

        if (!CacheManager.MonsterMasterData.ContainsKey(data.boss02_id.ToString()))
        {
            if (!CacheManager.MonsterMasterData.ContainsKey(data.boss01_id.ToString()))
            {
                this.EmptyTarget.gameObject.SetActive(true);
                this.Target.SetActive(false);
            }
            else
            {
                this.TargetObj01.SetActive(true);
                this.TargetObj02.SetActive(false);
                this.TargetText0.text = CacheManager.MonsterBaseMasterData[CacheManager.MonsterMasterData[data.boss01_id.ToString()].base_id.ToString()].name;
                this.TargetIcon0.gameObject.AddComponent<LoadUnitIconController>().id = CacheManager.MonsterBaseMasterData[CacheManager.MonsterMasterData[data.boss01_id.ToString()].base_id.ToString()].id;
            }
        }
        else
        {
            this.TargetObj01.SetActive(false);
            this.TargetObj02.SetActive(true);
            this.TargetText1.text = CacheManager.MonsterBaseMasterData[CacheManager.MonsterMasterData[data.boss01_id.ToString()].base_id.ToString()].name;
            this.TargetText2.text = CacheManager.MonsterBaseMasterData[CacheManager.MonsterMasterData[data.boss02_id.ToString()].base_id.ToString()].name;
            this.TargetIcon1.gameObject.AddComponent<LoadUnitIconController>().id = CacheManager.MonsterBaseMasterData[CacheManager.MonsterMasterData[data.boss01_id.ToString()].base_id.ToString()].id;
            this.TargetIcon2.gameObject.AddComponent<LoadUnitIconController>().id = CacheManager.MonsterBaseMasterData[CacheManager.MonsterMasterData[data.boss02_id.ToString()].base_id.ToString()].id;

        }

        int[] dropArray01 = QuestRecommendDropController.GetRecommendDropItemID(0, data.id, GameDataManager.QuestType.EVENTMULTIQUEST, data.event_id, GameDataManager.EventType.SoloEvent);
        StartCoroutine(DropItem01Coroutine(GameManager.Instance.IconLoader.GetLoadRawImagePath(this.DropIcon[0], dropArray01[0], dropArray01[1])));
        DropRare[0].SetActive(QuestRecommendDropController.CheckRareDrop(0, data.id, GameDataManager.QuestType.EVENTMULTIQUEST, data.event_id, GameDataManager.EventType.SoloEvent));

        int[] dropArray02 = QuestRecommendDropController.GetRecommendDropItemID(1, data.id, GameDataManager.QuestType.EVENTMULTIQUEST, data.event_id, GameDataManager.EventType.SoloEvent);
        StartCoroutine(DropItem02Coroutine(GameManager.Instance.IconLoader.GetLoadRawImagePath(this.DropIcon[1], dropArray02[0], dropArray02[1])));
        DropRare[1].SetActive(QuestRecommendDropController.CheckRareDrop(1, data.id, GameDataManager.QuestType.EVENTMULTIQUEST, data.event_id, GameDataManager.EventType.SoloEvent));

        int[] dropArray03 = QuestRecommendDropController.GetRecommendDropItemID(2, data.id, GameDataManager.QuestType.EVENTMULTIQUEST, data.event_id, GameDataManager.EventType.SoloEvent);
        StartCoroutine(DropItem03Coroutine(GameManager.Instance.IconLoader.GetLoadRawImagePath(this.DropIcon[2], dropArray03[0], dropArray03[1])));
        DropRare[2].SetActive(QuestRecommendDropController.CheckRareDrop(2, data.id, GameDataManager.QuestType.EVENTMULTIQUEST, data.event_id, GameDataManager.EventType.SoloEvent));

        // Same ranking-position banner rule as InitMultiEvent, read from the solo event collection
        // data instead of collectEventData.
        if (Singleton<GameDataManager>.Instance.userData.Warning == 1 &&
            Singleton<GameDataManager>.Instance.eventData.collectSoloEventData.ContainsKey(data.event_id) &&
            Singleton<GameDataManager>.Instance.eventData.collectSoloEventData[data.event_id].ranking_flag > 0)
        {
            List<EventMultiQuestDataModel> eventQuests = new List<EventMultiQuestDataModel>();
            foreach (var input in CacheManager.EventMultiQuestMasterData[data.event_id.ToString()])
            {
                eventQuests.Add(input.Value);
            }
            eventQuests.Sort(SortPriorityEventMultiQuest);

            if (eventQuests.Count >= Singleton<GameDataManager>.Instance.eventData.collectSoloEventData[data.event_id].ranking_flag &&
                eventQuests[Singleton<GameDataManager>.Instance.eventData.collectSoloEventData[data.event_id].ranking_flag - 1].id == data.id)
            {
                this.InstanceTelopBase();
            }
        }

        if (CacheManager.EventQuestGimmickMasterData.ContainsKey(data.id.ToString()))
        {
            int gimmickSlot = 0;
            foreach (var input in CacheManager.EventQuestGimmickMasterData[data.id.ToString()])
            {
                QuestGimmickClass qg = new QuestGimmickClass();
                qg.id = input.Value.gimmick_id;
                qg.level = input.Value.gimmick_lv;
                _QuestGimmickList.Add(qg);

                GameObject obj = GameObject.Instantiate(GimmickIconPre);
                obj.transform.SetParent(GimmickObj[gimmickSlot].transform);
                Singleton<GameUIManager>.Instance.InitRectTransform(obj, Vector3.one);

                GimmickIconController giCont = obj.GetComponent<GimmickIconController>();
                giCont.GimmickLv = input.Value.gimmick_lv;
                giCont.GimmickId = input.Value.gimmick_id;
                giCont.Init();
                giCont.ActiveQuestStatus();

                this.GimmickIconList.Add(input.Value.gimmick_id, giCont);
                gimmickSlot++;

            }
        }
        _QuestComprehensionData = new QuestComprehensionClass();
        //　光元素
        if (data.light_element_bonus != 0)
        {
            _QuestComprehensionData.element_ids = new List<int>();
            _QuestComprehensionData.element_ids.Add(data.bonus_element_id1);
            _QuestComprehensionData.element_ids.Add(data.bonus_element_id2);
            _QuestComprehensionData.bonus_value = data.light_element_bonus;
        }
        // 光の元素
        _QuestComprehensionData.required_light = data.required_light;
        _QuestComprehensionData.minnimum_light = data.minnimum_light;
        _QuestComprehensionData.light_curve_coefficient = data.light_curve_coefficient;
        _QuestComprehensionData.light_base_coefficient = data.light_base_coefficient;
        _QuestComprehensionData.light_atk_enchant_value = data.light_atk_enchant_value;
        _QuestComprehensionData.light_def_enchant_value = data.light_def_enchant_value;
        // 敵元素ボーナスをつける
        _QuestComprehensionData.enchant_value_2 = Singleton<SoloData>.Instance.CurrentStoryId;
        _QuestComprehensionData.enchant_value_3 = Singleton<SoloData>.Instance.CurrentQuestId;
        _QuestComprehensionData.quest_type = GameDataManager.QuestType.EVENTMULTIQUEST;
        _QuestComprehensionData.event_type = GameDataManager.EventType.SoloEvent;
    }

    /// <summary>
    /// Solo experience panel from ExperienceZoneMasterData, keyed by CurrentQuestId. Missions,
    /// bosses, drops and tips are handled as in the story quest, and the light level shows "-". It
    /// builds neither gimmicks nor _QuestComprehensionData, so CreateParty passes null on this
    /// path.
    /// </summary>
    private void InitSoloExp()
    {
        this.QuestTypeIcon04.SetActive(true);

        ExperienceZoneDataModel data = CacheManager.ExperienceZoneMasterData[Singleton<SoloData>.Instance.CurrentQuestId.ToString()];
        int eventType = (Singleton<GameDataManager>.Instance.lockItemFlagData.lockItemFlagExpData.ContainsKey(data.id)) ? Singleton<GameDataManager>.Instance.lockItemFlagData.lockItemFlagExpData[data.id] : 0;
        Singleton<QuestAssistItemController>.Instance.SetLockItemFlag(eventType);
        QuestName.text = data.name;
        StaminaValue.text = data.stamina.ToString();
        WaveValue.text = CacheManager.ExperienceZoneWaveMasterData[Singleton<SoloData>.Instance.CurrentZoneId.ToString()].Count.ToString();
        LimitTimeText.text = ZalviNixExtensions.GetDigitalTime(data.timelimit);
        LocationName.text = CacheManager.BgLocationMasterData[data.bg_id.ToString()].name;

        int count = 0;
        foreach (var input in CacheManager.ExperienceZoneMissionMasterData[data.id.ToString()])
        {
            this.MissionText[count].text = input.Value.summery;
            count++;
        }

        if (count == 0)
        {
            this.MissionPanel.SetActive(false);
            this.EmptyMissionText.gameObject.SetActive(true);
        }
        else
        {
            // Experience mission progress is keyed by the zone id converted to a string, while the
            // multi progress stores take the int id.
            List<int> missionDataList = Singleton<GameDataManager>.Instance.userExperienceZoneMissionData.GetData(data.id.ToString());
            if (missionDataList != null)
            {
                count = 0;
                foreach (int mission in missionDataList)
                {
                    if (mission == 1)
                    {
                        this.MissionIcon[count].SetActive(true);
                    }
                    count++;
                }
            }
        }

        if (!CacheManager.MonsterMasterData.ContainsKey(data.boss02_id.ToString()))
        {
            if (!CacheManager.MonsterMasterData.ContainsKey(data.boss01_id.ToString()))
            {
                this.EmptyTarget.gameObject.SetActive(true);
                this.Target.SetActive(false);
            }
            else
            {
                this.TargetObj01.SetActive(true);
                this.TargetObj02.SetActive(false);
                this.TargetText0.text = CacheManager.MonsterBaseMasterData[CacheManager.MonsterMasterData[data.boss01_id.ToString()].base_id.ToString()].name;
                this.TargetIcon0.gameObject.AddComponent<LoadUnitIconController>().id = CacheManager.MonsterBaseMasterData[CacheManager.MonsterMasterData[data.boss01_id.ToString()].base_id.ToString()].id;
            }
        }
        else
        {
            this.TargetObj01.SetActive(false);
            this.TargetObj02.SetActive(true);
            this.TargetText1.text = CacheManager.MonsterBaseMasterData[CacheManager.MonsterMasterData[data.boss01_id.ToString()].base_id.ToString()].name;
            this.TargetText2.text = CacheManager.MonsterBaseMasterData[CacheManager.MonsterMasterData[data.boss02_id.ToString()].base_id.ToString()].name;

            this.TargetIcon1.gameObject.AddComponent<LoadUnitIconController>().id = CacheManager.MonsterBaseMasterData[CacheManager.MonsterMasterData[data.boss01_id.ToString()].base_id.ToString()].id;
            this.TargetIcon2.gameObject.AddComponent<LoadUnitIconController>().id = CacheManager.MonsterBaseMasterData[CacheManager.MonsterMasterData[data.boss02_id.ToString()].base_id.ToString()].id;

        }

        // The zone id is passed both as the quest id and in the event-id argument of the drop
        // lookups.
        int[] dropArray01 = QuestRecommendDropController.GetRecommendDropItemID(0, data.id, GameDataManager.QuestType.SOLOEXPERIENCEQUEST, data.id, GameDataManager.EventType.None);
        StartCoroutine(DropItem01Coroutine(GameManager.Instance.IconLoader.GetLoadRawImagePath(this.DropIcon[0], dropArray01[0], dropArray01[1])));
        DropRare[0].SetActive(QuestRecommendDropController.CheckRareDrop(0, data.id, GameDataManager.QuestType.SOLOEXPERIENCEQUEST, data.id, GameDataManager.EventType.None));

        int[] dropArray02 = QuestRecommendDropController.GetRecommendDropItemID(1, data.id, GameDataManager.QuestType.SOLOEXPERIENCEQUEST, data.id, GameDataManager.EventType.None);
        StartCoroutine(DropItem02Coroutine(GameManager.Instance.IconLoader.GetLoadRawImagePath(this.DropIcon[1], dropArray02[0], dropArray02[1])));
        DropRare[1].SetActive(QuestRecommendDropController.CheckRareDrop(1, data.id, GameDataManager.QuestType.SOLOEXPERIENCEQUEST, data.id, GameDataManager.EventType.None));

        int[] dropArray03 = QuestRecommendDropController.GetRecommendDropItemID(2, data.id, GameDataManager.QuestType.SOLOEXPERIENCEQUEST, data.id, GameDataManager.EventType.None);
        StartCoroutine(DropItem03Coroutine(GameManager.Instance.IconLoader.GetLoadRawImagePath(this.DropIcon[2], dropArray03[0], dropArray03[1])));
        DropRare[2].SetActive(QuestRecommendDropController.CheckRareDrop(2, data.id, GameDataManager.QuestType.SOLOEXPERIENCEQUEST, data.id, GameDataManager.EventType.None));


        SynthesisValueText.text = "-";


        // チュートリアル以外の時
        if (!Singleton<SoloManager>.Instance.IsTutorial())
        {
            // ヒントが存在するとき
            if (data.tips_id != 0)
            {
                // 既に参照しているか
                if (!Singleton<SoloData>.Instance.ExpHintData.ContainsKey(data.id) || Singleton<SoloData>.Instance.ExpHintData[data.id] != data.tips_id)
                {
                    // Same once-per-tip rule as the battle step, recorded in ExpHintData and saved
                    // with SaveExpHintData.
                    this.isTips = true;
                    this.tipsId = data.tips_id;

                    // 未参照のとき登録
                    if (!Singleton<SoloData>.Instance.ExpHintData.ContainsKey(data.id))
                    {
                        Singleton<SoloData>.Instance.ExpHintData.Add(data.id, data.tips_id);
                    }
                    // 参照しているがIDが違う場合更新
                    else
                    {
                        Singleton<SoloData>.Instance.ExpHintData[data.id] = data.tips_id;
                    }
                    Singleton<SoloData>.Instance.SaveExpHintData();
                }
            }
        }

    }

    /// <summary>
    /// Story or event quest panel. The zone row is keyed by difficulty and CurrentQuestId, the name
    /// comes from QuestMasterData by story and quest, and the location comes from
    /// FacilityMasterData by area and facility rather than from a background id.
    /// </summary>
    private void InitQuest()
    {
        ZoneDataModel data = CacheManager.ZoneMasterData[((int)Singleton<SoloData>.Instance.QuestDifficulty).ToString()][Singleton<SoloData>.Instance.CurrentQuestId.ToString()];
        int eventType = (Singleton<GameDataManager>.Instance.lockItemFlagData.lockItemFlagSoloData.ContainsKey(data.id)) ? Singleton<GameDataManager>.Instance.lockItemFlagData.lockItemFlagSoloData[data.id] : 0;
        Singleton<QuestAssistItemController>.Instance.SetLockItemFlag(eventType);
        QuestName.text = CacheManager.QuestMasterData[Singleton<SoloData>.Instance.CurrentStoryId.ToString()][Singleton<SoloData>.Instance.CurrentQuestId.ToString()].name;
        StaminaValue.text = data.stamina.ToString();
        WaveValue.text = CacheManager.ZoneWaveMasterData[Singleton<SoloData>.Instance.CurrentZoneId.ToString()].Count.ToString();
        LimitTimeText.text = ZalviNixExtensions.GetDigitalTime(data.timelimit);
        LocationName.text = CacheManager.FacilityMasterData[Singleton<SoloData>.Instance.CurrentAreaId.ToString()][Singleton<SoloData>.Instance.CurrentFacilityId.ToString()].name;
        //光の元素Lv
        string synVal = data.required_light == 0 ? "-" : data.required_light.ToString();
        SynthesisValueText.text = synVal;

        int count = 0;
        foreach (var input in CacheManager.ZoneMissionMasterData[data.id.ToString()])
        {
            this.MissionText[count].text = input.Value.summery;
            count++;
        }

        if (count == 0)
        {
            this.MissionPanel.SetActive(false);
            this.EmptyMissionText.gameObject.SetActive(true);
        }
        else
        {
            // Zone mission progress is keyed by the zone id as a string.
            List<int> missionDataList = Singleton<GameDataManager>.Instance.userZoneMissionData.GetData(data.id.ToString());
            if (missionDataList != null)
            {
                count = 0;
                foreach (int mission in missionDataList)
                {
                    if (mission == 1)
                    {
                        this.MissionIcon[count].SetActive(true);
                    }
                    count++;
                }
            }
        }

        if (!CacheManager.MonsterMasterData.ContainsKey(data.boss02_id.ToString()))
        {
            if (!CacheManager.MonsterMasterData.ContainsKey(data.boss01_id.ToString()))
            {
                this.EmptyTarget.gameObject.SetActive(true);
                this.Target.SetActive(false);
            }
            else
            {
                this.TargetObj01.SetActive(true);
                this.TargetObj02.SetActive(false);
                this.TargetText0.text = CacheManager.MonsterBaseMasterData[CacheManager.MonsterMasterData[data.boss01_id.ToString()].base_id.ToString()].name;
                this.TargetIcon0.gameObject.AddComponent<LoadUnitIconController>().id = CacheManager.MonsterBaseMasterData[CacheManager.MonsterMasterData[data.boss01_id.ToString()].base_id.ToString()].id;
            }
        }
        else
        {
            this.TargetObj01.SetActive(false);
            this.TargetObj02.SetActive(true);
            this.TargetText1.text = CacheManager.MonsterBaseMasterData[CacheManager.MonsterMasterData[data.boss01_id.ToString()].base_id.ToString()].name;
            this.TargetText2.text = CacheManager.MonsterBaseMasterData[CacheManager.MonsterMasterData[data.boss02_id.ToString()].base_id.ToString()].name;
            this.TargetIcon1.gameObject.AddComponent<LoadUnitIconController>().id = CacheManager.MonsterBaseMasterData[CacheManager.MonsterMasterData[data.boss01_id.ToString()].base_id.ToString()].id;
            this.TargetIcon2.gameObject.AddComponent<LoadUnitIconController>().id = CacheManager.MonsterBaseMasterData[CacheManager.MonsterMasterData[data.boss02_id.ToString()].base_id.ToString()].id;

        }

        // The story row is keyed by facility id, then story id. Type 2 selects badge 02; other
        // types select badge 01.
        if (CacheManager.StoryMasterData[Singleton<SoloData>.Instance.CurrentFacilityId.ToString()][Singleton<SoloData>.Instance.CurrentStoryId.ToString()].type == 2)
        {
            this.QuestTypeIcon02.SetActive(true);
        }
        else
        {
            this.QuestTypeIcon01.SetActive(true);
        }

        // Story drops use QuestType.QUEST with no event id.
        int[] dropArray01 = QuestRecommendDropController.GetRecommendDropItemID(0, data.id, GameDataManager.QuestType.QUEST, 0, GameDataManager.EventType.None);
        StartCoroutine(DropItem01Coroutine(GameManager.Instance.IconLoader.GetLoadRawImagePath(this.DropIcon[0], dropArray01[0], dropArray01[1])));
        DropRare[0].SetActive(QuestRecommendDropController.CheckRareDrop(0, data.id, GameDataManager.QuestType.QUEST, 0, GameDataManager.EventType.None));

        int[] dropArray02 = QuestRecommendDropController.GetRecommendDropItemID(1, data.id, GameDataManager.QuestType.QUEST, 0, GameDataManager.EventType.None);
        StartCoroutine(DropItem02Coroutine(GameManager.Instance.IconLoader.GetLoadRawImagePath(this.DropIcon[1], dropArray02[0], dropArray02[1])));
        DropRare[1].SetActive(QuestRecommendDropController.CheckRareDrop(1, data.id, GameDataManager.QuestType.QUEST, 0, GameDataManager.EventType.None));

        int[] dropArray03 = QuestRecommendDropController.GetRecommendDropItemID(2, data.id, GameDataManager.QuestType.QUEST, 0, GameDataManager.EventType.None);
        StartCoroutine(DropItem03Coroutine(GameManager.Instance.IconLoader.GetLoadRawImagePath(this.DropIcon[2], dropArray03[0], dropArray03[1])));
        DropRare[2].SetActive(QuestRecommendDropController.CheckRareDrop(2, data.id, GameDataManager.QuestType.QUEST, 0, GameDataManager.EventType.None));

        // チュートリアル以外のとき
        if (!Singleton<SoloManager>.Instance.IsTutorial())
        {
            // ヒントが存在するとき
            if (data.tips_id != 0)
            {
                // 既に参照しているか
                if (!Singleton<SoloData>.Instance.QuestHintData.ContainsKey(data.id) || Singleton<SoloData>.Instance.QuestHintData[data.id] != data.tips_id)
                {
                    // Same once-per-tip rule as the battle step, recorded in QuestHintData and
                    // saved with SaveHintData.
                    this.isTips = true;
                    this.tipsId = data.tips_id;

                    // 未参照のとき登録
                    if (!Singleton<SoloData>.Instance.QuestHintData.ContainsKey(data.id))
                    {
                        Singleton<SoloData>.Instance.QuestHintData.Add(data.id, data.tips_id);
                    }
                    // 参照しているがIDが違う場合更新
                    else
                    {
                        Singleton<SoloData>.Instance.QuestHintData[data.id] = data.tips_id;
                    }
                    Singleton<SoloData>.Instance.SaveHintData();
                }
            }
        }

        // Story gimmicks come from ZoneGimmickMasterData, keyed by the zone id.
        if (CacheManager.ZoneGimmickMasterData.ContainsKey(data.id.ToString()))
        {
            int gimmickSlot = 0;
            foreach (var input in CacheManager.ZoneGimmickMasterData[data.id.ToString()])
            {
                QuestGimmickClass qg = new QuestGimmickClass();
                qg.id = input.Value.gimmick_id;
                qg.level = input.Value.gimmick_lv;
                _QuestGimmickList.Add(qg);

                GameObject obj = GameObject.Instantiate(GimmickIconPre);
                obj.transform.SetParent(GimmickObj[gimmickSlot].transform);
                Singleton<GameUIManager>.Instance.InitRectTransform(obj, Vector3.one);

                GimmickIconController giCont = obj.GetComponent<GimmickIconController>();
                giCont.GimmickLv = input.Value.gimmick_lv;
                giCont.GimmickId = input.Value.gimmick_id;
                giCont.Init();
                giCont.ActiveQuestStatus();

                this.GimmickIconList.Add(input.Value.gimmick_id, giCont);
                gimmickSlot++;

            }
        }

        // Story quests store the zone id in enchant_value_2 and 0 in enchant_value_3, with type
        // QUEST and no event.
        _QuestComprehensionData = new QuestComprehensionClass();
        // 光元素
        if (data.light_element_bonus != 0)
        {
            _QuestComprehensionData.element_ids = new List<int>();
            _QuestComprehensionData.element_ids.Add(data.bonus_element_id1);
            _QuestComprehensionData.element_ids.Add(data.bonus_element_id2);
            _QuestComprehensionData.bonus_value = data.light_element_bonus;
        }
        // 光の元素
        _QuestComprehensionData.required_light = data.required_light;
        _QuestComprehensionData.minnimum_light = data.minnimum_light;
        _QuestComprehensionData.light_curve_coefficient = data.light_curve_coefficient;
        _QuestComprehensionData.light_base_coefficient = data.light_base_coefficient;
        _QuestComprehensionData.light_atk_enchant_value = data.light_atk_enchant_value;
        _QuestComprehensionData.light_def_enchant_value = data.light_def_enchant_value;
        // 敵元素ボーナスをつける
        _QuestComprehensionData.enchant_value_2 = data.id;
        _QuestComprehensionData.enchant_value_3 = 0;
        _QuestComprehensionData.quest_type = GameDataManager.QuestType.QUEST;
        _QuestComprehensionData.event_type = GameDataManager.EventType.None;
    }

    /// <summary>
    /// Solo counterpart of CreatePartySoloMulti. It uses the SoloObject prefab, sets QuestAction to
    /// ctrlButton.BattleReady, records the controller in SoloData.CtrlUnitChange, and leaves
    /// back-button wiring to InitSolo. It does not write isSoloMulti or EventType.
    /// </summary>
    private void CreateParty()
    {
        GameObject obj = GameObject.Instantiate(Singleton<SoloObject>.Instance.UnityPartyPre);
        obj.transform.SetParent(this.gameObject.transform);
        obj.transform.SetAsLastSibling();
        Singleton<GameUIManager>.Instance.InitRectTransform(obj, Vector3.one);
        
        Singleton<UnitMainV2Data>.Instance.QuestAction = Singleton<SoloData>.Instance.ctrlButton.BattleReady;
        Singleton<UnitMainV2Data>.Instance.OpenSoloAction = this.EnableObject;
        Singleton<UnitMainV2Data>.Instance.CloseSoloAction = this.DisableObject;
        Singleton<UnitMainV2Data>.Instance.BgSprite = Singleton<SoloData>.Instance.UnitBgSprite;
        Singleton<UnitMainV2Data>.Instance.QuestComprehensionData = new QuestComprehensionClass();
        Singleton<UnitMainV2Data>.Instance.QuestComprehensionData = _QuestComprehensionData;
        Singleton<UnitMainV2Data>.Instance.QuestGimmickList = _QuestGimmickList;
        Singleton<UnitMainV2Data>.Instance.GimmickIconList = this.GimmickIconList;
        // The controller is stored in SoloData before Init, so solo code holds the reference once
        // the party UI starts.
        Singleton<SoloData>.Instance.CtrlUnitChange = Singleton<UnitMainV2Controller>.Instance;
        Singleton<UnitMainV2Controller>.Instance.Init(obj);

        if (this.GimmickButton != null)
        {
            // Same gimmick button rule as the lobby path: taps are ignored while the shared
            // gimmick list is empty.
            this.GimmickButton.GetComponent<Button>().OnClickAsObservable()
                .Where(_ => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape) && Singleton<UnitMainV2Data>.Instance.QuestGimmickList.Count != 0).First().Repeat().Subscribe(_ =>
                {
                    Singleton<CriSoundManager>.Instance.PlaySystemSE("TapSoundSE", CriSoundModel.buttonNameDic[SE_NAME.OK_SMALL]);
                    InitQuestGimmickInfoPopup();
                });


        }

    }

    /// <summary>
    /// Guild raid setup reuses InitMultiEvent for the panel, so questId and questDifficulty must
    /// address an event multi quest row.
    /// </summary>
    private IEnumerator InitSoloGuildRaid()
    {
        Singleton<BackButtonManager>.Instance.SetEneble(false);

        Bg.sprite = Singleton<GuildRaidController>.Instance.CtrlData.UnitBGSprite;

        InitMultiEvent();

        yield return 0;

        CreatePartySoloGuildRaid();
        Singleton<BackButtonManager>.Instance.SetEneble(true);
    }

    /// <summary>
    /// Unlike the other party methods, this one builds fresh comprehension data from
    /// DimensionQuestMasterData, keyed by guild raid id and guild raid quest id, instead of passing
    /// _QuestComprehensionData. The enchant values, quest type and event type stay as constructed.
    /// It does not assign the gimmick list or icon dictionary or subscribe the gimmick button.
    /// </summary>
    private void CreatePartySoloGuildRaid()
    {
        GameObject obj = GameObject.Instantiate(Singleton<GuildRaidController>.Instance.CtrlObj.UnityMainV2Pre);
        obj.transform.SetParent(this.gameObject.transform);
        obj.transform.SetAsLastSibling();
        Singleton<GameUIManager>.Instance.InitRectTransform(obj, Vector3.one);

        Singleton<UnitMainV2Data>.Instance.QuestAction = this.QuestAction;
        Singleton<UnitMainV2Data>.Instance.OpenSoloAction = this.EnableObject;
        Singleton<UnitMainV2Data>.Instance.CloseSoloAction = this.DisableObject;
        Singleton<UnitMainV2Data>.Instance.BgSprite = Singleton<GuildRaidController>.Instance.CtrlData.UnitBGSprite;
        Singleton<UnitMainV2Data>.Instance.isSoloMulti = true;
        Singleton<UnitMainV2Data>.Instance.EventType = this.eType;
        Singleton<UnitMainV2Data>.Instance.QuestComprehensionData = null;
        Singleton<UnitMainV2Data>.Instance.QuestComprehensionData = new QuestComprehensionClass();
        DimensionQuestDataModel dimensionData = CacheManager.DimensionQuestMasterData[Singleton<GuildRaidController>.Instance.CtrlData.GuildRaidId.ToString()][Singleton<GuildRaidController>.Instance.CtrlData.GuildRaidQuestId.ToString()];
        // Bonus elements are added only when the dimension row has a nonzero light_element_bonus,
        // mirroring the other init methods.
        if (dimensionData.light_element_bonus != 0)
        {
            Singleton<UnitMainV2Data>.Instance.QuestComprehensionData.element_ids = new List<int>();
            Singleton<UnitMainV2Data>.Instance.QuestComprehensionData.element_ids.Add(dimensionData.bonus_element_id1);
            Singleton<UnitMainV2Data>.Instance.QuestComprehensionData.element_ids.Add(dimensionData.bonus_element_id2);
            Singleton<UnitMainV2Data>.Instance.QuestComprehensionData.bonus_value = dimensionData.light_element_bonus;
        }
        Singleton<UnitMainV2Data>.Instance.QuestComprehensionData.required_light = dimensionData.required_light;
        Singleton<UnitMainV2Data>.Instance.QuestComprehensionData.minnimum_light = dimensionData.minnimum_light;
        Singleton<UnitMainV2Data>.Instance.QuestComprehensionData.light_curve_coefficient = dimensionData.light_curve_coefficient;
        Singleton<UnitMainV2Data>.Instance.QuestComprehensionData.light_base_coefficient = dimensionData.light_base_coefficient;
        Singleton<UnitMainV2Data>.Instance.QuestComprehensionData.light_atk_enchant_value = dimensionData.light_atk_enchant_value;
        Singleton<UnitMainV2Data>.Instance.QuestComprehensionData.light_def_enchant_value = dimensionData.light_def_enchant_value;

        // Init runs after the comprehension data has been filled in.
        Singleton<UnitMainV2Controller>.Instance.Init(obj);

        Singleton<UnitMainV2Object>.Instance.TelopBaseSolo = this.TelopBase;

        UnitMainV2Controller CtrlUnitMain = Singleton<UnitMainV2Controller>.Instance;
        // The time-up action is CheckChangePartyTimeUpGuildRaid, which puts back the header saved
        // in Start.
        Singleton<UnitMainV2Data>.Instance.SoloMultiAction = () => { StartCoroutine("CheckChangePartyTimeUpGuildRaid", CtrlUnitMain); };
        // The back button runs the guild raid exit, which restores the saved header instead of
        // setting a fixed one.
        Singleton<BackButtonManager>.Instance.SetEvent(this, () => { StartCoroutine("CheckChangePartyGuildRaid", CtrlUnitMain); });
    }

    /// <summary>
    /// Back-button exit for the guild raid path. It waits for a pending party save, removes the
    /// fever-time info, restores the header saved in Start, rebuilds the footer, and destroys the
    /// model root and this screen.
    /// </summary>
    IEnumerator CheckChangePartyGuildRaid(UnitMainV2Controller main)
    {
        if (main != null && main.IsPartyChange())
        {
            StartCoroutine(main.StorySaveParty());

            while (main.GetChangeFlag())
            {
                yield return 0;
            }
        }

        Singleton<UnitMainV2Instance>.Instance.DestroyFeverTimeInfo();
        Singleton<GameSceneManager>.Instance.SetHeaderName(this.PrevHeaderText);
        FooderController.Instance.Clear();
        FooderController.Instance.Init();
        GameObject.Destroy(Singleton<UnitChangeV2Object>.Instance.UnitModelRoot);
        GameObject.Destroy(this.gameObject);
    }

    /// <summary>
    /// Time-up exit for the guild raid path. It does the same save wait and header restore without
    /// removing the fever-time info.
    /// </summary>
    IEnumerator CheckChangePartyTimeUpGuildRaid(UnitMainV2Controller main)
    {
        if (main != null && main.IsPartyChange())
        {
            StartCoroutine(main.StorySaveParty());

            while (main.GetChangeFlag())
            {
                yield return 0;
            }
        }

        Singleton<GameSceneManager>.Instance.SetHeaderName(this.PrevHeaderText);
        FooderController.Instance.Clear();
        FooderController.Instance.Init();
        GameObject.Destroy(Singleton<UnitChangeV2Object>.Instance.UnitModelRoot);
        GameObject.Destroy(this.gameObject);
    }

    /// <summary>
    /// Fills the panel from the multi tables as InitMulti does, without the light level, gimmicks
    /// or comprehension data.
    /// </summary>
    private void InitGuildRaid()
    {
        this.QuestTypeIcon05.SetActive(true);

        MultiQuestDataModel data = CacheManager.MultiQuestMasterData[this.questDifficulty.ToString()][this.questId.ToString()];
        Singleton<QuestAssistItemController>.Instance.SetLockItemFlag((Singleton<GameDataManager>.Instance.lockItemFlagData.lockItemFlagMultiData.ContainsKey(data.id)) ? Singleton<GameDataManager>.Instance.lockItemFlagData.lockItemFlagMultiData[data.id] : 0);
        QuestName.text = data.name;
        StaminaValue.text = data.stamina.ToString();
        WaveValue.text = CacheManager.MultiQuestWaveMasterData[this.questId.ToString()].Count.ToString();
        LimitTimeText.text = ZalviNixExtensions.GetDigitalTime(data.timelimit);
        LocationName.text = CacheManager.BgLocationMasterData[data.bg_id.ToString()].name;

        int count = 0;
        foreach (var input in CacheManager.MultiQuestMissionMasterData[data.id.ToString()])
        {
            this.MissionText[count].text = input.Value.summery;
            count++;
        }
        if (count == 0)
        {
            this.MissionPanel.SetActive(false);
            this.EmptyMissionText.gameObject.SetActive(true);
        }
        else
        {
            List<int> missionDataList = Singleton<GameDataManager>.Instance.userMultiQuestMissionData.GetData(data.id);
            if (missionDataList != null)
            {
                count = 0;
                foreach (int mission in missionDataList)
                {
                    if (mission == 1)
                    {
                        this.MissionIcon[count].SetActive(true);
                    }
                    count++;
                }
            }
        }

        if (!CacheManager.MonsterMasterData.ContainsKey(data.boss02_id.ToString()))
        {
            if (!CacheManager.MonsterMasterData.ContainsKey(data.boss01_id.ToString()))
            {
                this.EmptyTarget.gameObject.SetActive(true);
                this.Target.SetActive(false);
            }
            else
            {
                this.TargetObj01.SetActive(true);
                this.TargetObj02.SetActive(false);
                this.TargetText0.text = CacheManager.MonsterBaseMasterData[CacheManager.MonsterMasterData[data.boss01_id.ToString()].base_id.ToString()].name;
                this.TargetIcon0.gameObject.AddComponent<LoadUnitIconController>().id = CacheManager.MonsterBaseMasterData[CacheManager.MonsterMasterData[data.boss01_id.ToString()].base_id.ToString()].id;
            }
        }
        else
        {
            this.TargetObj01.SetActive(false);
            this.TargetObj02.SetActive(true);
            this.TargetText1.text = CacheManager.MonsterBaseMasterData[CacheManager.MonsterMasterData[data.boss01_id.ToString()].base_id.ToString()].name;
            this.TargetText2.text = CacheManager.MonsterBaseMasterData[CacheManager.MonsterMasterData[data.boss02_id.ToString()].base_id.ToString()].name;
            this.TargetIcon1.gameObject.AddComponent<LoadUnitIconController>().id = CacheManager.MonsterBaseMasterData[CacheManager.MonsterMasterData[data.boss01_id.ToString()].base_id.ToString()].id;
            this.TargetIcon2.gameObject.AddComponent<LoadUnitIconController>().id = CacheManager.MonsterBaseMasterData[CacheManager.MonsterMasterData[data.boss02_id.ToString()].base_id.ToString()].id;
        }

        int[] dropArray01 = QuestRecommendDropController.GetRecommendDropItemID(0, data.id, this.qType, 0, GameDataManager.EventType.None);
        StartCoroutine(DropItem01Coroutine(GameManager.Instance.IconLoader.GetLoadRawImagePath(this.DropIcon[0], dropArray01[0], dropArray01[1])));
        DropRare[0].SetActive(QuestRecommendDropController.CheckRareDrop(0, data.id, this.qType, 0, this.eType));

        int[] dropArray02 = QuestRecommendDropController.GetRecommendDropItemID(1, data.id, this.qType, 0, GameDataManager.EventType.None);
        StartCoroutine(DropItem02Coroutine(GameManager.Instance.IconLoader.GetLoadRawImagePath(this.DropIcon[1], dropArray02[0], dropArray02[1])));
        DropRare[1].SetActive(QuestRecommendDropController.CheckRareDrop(1, data.id, this.qType, 0, this.eType));

        int[] dropArray03 = QuestRecommendDropController.GetRecommendDropItemID(2, data.id, this.qType, 0, GameDataManager.EventType.None);
        StartCoroutine(DropItem03Coroutine(GameManager.Instance.IconLoader.GetLoadRawImagePath(this.DropIcon[2], dropArray03[0], dropArray03[1])));
        DropRare[2].SetActive(QuestRecommendDropController.CheckRareDrop(2, data.id, this.qType, 0, this.eType));
    }
    #endregion

    /// <summary>
    /// Passed to the party UI as OpenSoloAction; it shows the add-item panel and the quest info
    /// again.
    /// </summary>
    public void EnableObject()
    {
        this.AddItemPanel.SetActive(true);
        this.QuestInfo.SetActive(true);
    }

    /// <summary>
    /// Passed as CloseSoloAction; it hides the same two objects so the party UI can use the space.
    /// </summary>
    public void DisableObject()
    {
        this.AddItemPanel.SetActive(false);
        this.QuestInfo.SetActive(false);
    }

    /// <summary>
    /// Loads the recommended drop texture for slot 0. An empty path ends it before any loading
    /// indicator appears. Otherwise the indicator is shown, the asset bundle request is polled once
    /// per frame, and the result is assigned on success; the indicator is removed whether or not
    /// the load failed.
    /// </summary>
    private IEnumerator DropItem01Coroutine(string path)
    {
        if (path == string.Empty)
        {
            yield break;
        }

        this.DropIcon[0].GetComponent<UIAssetLoadController>().MakeAssetLoadingObjDontDestroyAtNotActive(LoadingController.LOAD_UI_SIZE.L48x48, this.DropIcon[0].transform);

        // using disposes the request when the block ends, after the texture has been read from it.
        using (var response = Singleton<NetworkManager>.Instance.LoadAssetBundle(path, true))
        {
            while (!response.IsDone)
            {
                yield return null;
            }

            if (response.Error == null)
            {
                var tex = this.DropIcon[0];
                if (tex != null)
                {
                    // as Texture2D gives null when the loaded asset is not a texture, which leaves
                    // the icon without a texture.
                    tex.texture = response.AssetBundle as Texture2D;
                }
            }
        }

        this.DropIcon[0].GetComponent<UIAssetLoadController>().DestroyAssetLoadParentObj();
    }

    /// <summary>
    /// Slot 1 copy of DropItem01Coroutine, writing DropIcon[1].
    /// </summary>
    private IEnumerator DropItem02Coroutine(string path)
    {
        if (path == string.Empty)
        {
            yield break;
        }

        this.DropIcon[1].GetComponent<UIAssetLoadController>().MakeAssetLoadingObjDontDestroyAtNotActive(LoadingController.LOAD_UI_SIZE.L48x48, this.DropIcon[1].transform);

        using (var response = Singleton<NetworkManager>.Instance.LoadAssetBundle(path, true))
        {
            while (!response.IsDone)
            {
                yield return null;
            }

            if (response.Error == null)
            {
                var tex = this.DropIcon[1];
                if (tex != null)
                {
                    tex.texture = response.AssetBundle as Texture2D;
                }
            }
        }

        this.DropIcon[1].GetComponent<UIAssetLoadController>().DestroyAssetLoadParentObj();
    }

    /// <summary>
    /// Slot 2 copy of DropItem01Coroutine, writing DropIcon[2].
    /// </summary>
    private IEnumerator DropItem03Coroutine(string path)
    {
        if (path == string.Empty)
        {
            yield break;
        }

        this.DropIcon[2].GetComponent<UIAssetLoadController>().MakeAssetLoadingObjDontDestroyAtNotActive(LoadingController.LOAD_UI_SIZE.L48x48, this.DropIcon[2].transform);

        using (var response = Singleton<NetworkManager>.Instance.LoadAssetBundle(path, true))
        {
            while (!response.IsDone)
            {
                yield return null;
            }

            if (response.Error == null)
            {
                var tex = this.DropIcon[2];
                if (tex != null)
                {
                    tex.texture = response.AssetBundle as Texture2D;
                }
            }
        }

        this.DropIcon[2].GetComponent<UIAssetLoadController>().DestroyAssetLoadParentObj();
    }

    /// <summary>
    /// Same load pattern for the tower bonus item icon. It adds a UIAssetLoadController when the
    /// icon has none, whereas the drop coroutines expect one to be present.
    /// </summary>
    private IEnumerator BounusItemCoroutine(string path)
    {
        if (path == string.Empty)
        {
            yield break;
        }

        UIAssetLoadController loader = ItemIcon.GetComponent<UIAssetLoadController>();
        if(loader == null)
        {
            loader = ItemIcon.gameObject.AddComponent<UIAssetLoadController>();
        }

        loader.MakeAssetLoadingObjDontDestroyAtNotActive(LoadingController.LOAD_UI_SIZE.L48x48, this.ItemIcon.transform);

        using (var response = Singleton<NetworkManager>.Instance.LoadAssetBundle(path, true))
        {
            while (!response.IsDone)
            {
                yield return null;
            }

            if (response.Error == null)
            {
                var tex = ItemIcon;
                if (tex != null)
                {
                    tex.texture = response.AssetBundle as Texture2D;
                }
            }
        }

        this.ItemIcon.GetComponent<UIAssetLoadController>().DestroyAssetLoadParentObj();
    }

    /// <summary>
    /// Opens the gimmick info popup on the main canvas with the shared gimmick list and the party
    /// UI's GimmickBreakList.
    /// </summary>
    private void InitQuestGimmickInfoPopup()
    {
        GameObject obj = GameObject.Instantiate(this.QuestGimmickInfoPopupPre);
        obj.transform.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
        Singleton<GameUIManager>.Instance.InitRectTransform(obj, Vector3.one);

        QuestGimmickInfoPopupController ctrl_popup = obj.GetComponent<QuestGimmickInfoPopupController>();
        ctrl_popup.Init(Singleton<UnitMainV2Data>.Instance.QuestGimmickList, Singleton<UnitMainV2Data>.Instance.GimmickBreakList);
    }

    /// <summary>
    /// チュートリアル　Tips表示
    /// </summary>
    private void InitTips()
    {
        // Tips popup on the main canvas. Its image path is built from the tipsId recorded by the
        // init methods.
        GameObject obj = GameObject.Instantiate(Singleton<SoloObject>.Instance.TipsPopupPre);
        obj.transform.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
        Singleton<GameUIManager>.Instance.InitRectTransform(obj, Vector3.one);
        PopupObjects com = obj.GetComponent<PopupObjects>();

        // OK is taken once through First(). The back button is disabled during the close
        // animation; afterwards the popup is destroyed, the back-button event registered below is
        // removed, and the button is re-enabled.
        com.positiveBtn.OnClickAsObservable().First().Subscribe(_ =>
        {
            Singleton<BackButtonManager>.Instance.SetEneble(false);
            com.closeAnim.WaitBooleanEndEvent("PopupFlag", false, () =>
            {
                GameObject.Destroy(obj);
                obj = null;
                Singleton<BackButtonManager>.Instance.DeleteLastEvent();
                Singleton<BackButtonManager>.Instance.SetEneble(true);
            });
        });

        // The back button plays the same close animation and re-enables itself, but this path does
        // not call DeleteLastEvent.
        Singleton<BackButtonManager>.Instance.SetEvent(this, () =>
        {
            Singleton<BackButtonManager>.Instance.SetEneble(false);
            com.closeAnim.WaitBooleanEndEvent("PopupFlag", false, () =>
            {
                Singleton<BackButtonManager>.Instance.SetEneble(true);
                GameObject.Destroy(obj);
                obj = null;
            });
        });

        obj.GetComponent<GetRawImageIcon>().LoadImageIcon("/Image/QuestTips/tq" + ZalviNixExtensions.Complete(tipsId, 4) + "_tex", LoadingController.LOAD_UI_SIZE.L128x128);
    }

    /// <summary>
    /// チュートリアル　フェイスの追加による演出
    /// </summary>
    private void TutorialPlayerChangePopup()
    {
        // Returns unless the user's tutorial step equals this value, so the popup appears at one
        // tutorial step.
        if (Singleton<GameDataManager>.Instance.userData.Tutorial != 26)
        {
            return;
        }

        GameObject obj = GameObject.Instantiate(Singleton<SoloObject>.Instance.TutorialPopupPre);
        obj.transform.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
        Singleton<GameUIManager>.Instance.InitRectTransform(obj, Vector3.one);

        // The back button is enabled here so the popup's back-button event can fire during the
        // tutorial.
        Singleton<BackButtonManager>.Instance.SetEneble(true);

        PopupObjects com = obj.GetComponent<PopupObjects>();
        com.detailText.text = "セシルとノエルが仲間に加わりました。\nパーティに入れてみましょう。";

        // OK
        com.positiveBtn.OnClickAsObservable().First().Subscribe(_ =>
        {
            // OK disables the back button, waits for the close animation, then removes the
            // back-button event and destroys the popup.
            Singleton<BackButtonManager>.Instance.SetEneble(false);
            com.closeAnim.WaitBooleanEndEvent("PopupFlag", false, () =>
            {
                Singleton<BackButtonManager>.Instance.DeleteLastEvent();
                GameObject.Destroy(obj);
                obj = null;
            });
        });

        // The back-button path runs the same close animation and destroys the popup.
        Singleton<BackButtonManager>.Instance.SetEvent(this, () =>
        {
            Singleton<BackButtonManager>.Instance.SetEneble(false);
            com.closeAnim.WaitBooleanEndEvent("PopupFlag", false, () =>
            {
                GameObject.Destroy(obj);
                obj = null;
            });
        });
    }
}
