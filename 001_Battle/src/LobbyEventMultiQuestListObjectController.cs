/*
 * Fills one row of the lobby's event multi-quest list from cached master data and wires what
 * happens when the row or its drop icons are pressed. Init and Init_2 choose the raid setup for
 * Raid events and the default setup for every other event type, SmallRaid included. The two
 * families differ only in the list controller they receive and in whether the quest detail opens
 * through Init or Init_2. Each setup writes the texts, starts boss icon loads as coroutines on
 * this component, loads three recommended drop icons and registers the row button. On press, the
 * handler checks event time, then stamina, and shows an end popup, the quest detail, or a
 * low-stamina popup that leads to the detail.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UniRx;

/// <summary>
/// The public fields are references assigned in the Unity inspector. The setup methods only write
/// into them, so every field used by the chosen path must be wired in the prefab or the first
/// access throws.
/// </summary>
public class LobbyEventMultiQuestListObjectController : MonoBehaviourCustom
{
    /// <summary>
    /// The row's own button. It is handed to LobbyButtonManager.SetButton, whose callback runs the
    /// event-time and stamina checks described in the setup methods.
    /// </summary>
    public Button thisBtn;

    public Text nameText;

    public Text staminaText;

    public Text waveText;

    /// <summary>
    /// Raid rows show a rank range built from required_minrank and required_maxrank. Other rows
    /// show required_lv as a plain number.
    /// </summary>
    public Text RequiredLvText;

    /// <summary>
    /// Slot 0 is filled for every quest. Slot 1 is switched on and filled only on the default path,
    /// and only when boss02_id is nonzero.
    /// </summary>
    public RawImage[] bossIcon;

    /// <summary>
    /// Indexed by recommended-drop slot 0, 1 and 2, so it needs at least three entries. Each
    /// entry's GameObject must also carry a Button, because the code calls
    /// GetComponent&lt;Button&gt;() on it to either subscribe to clicks or disable it.
    /// </summary>
    public RawImage[] dropIcon;

    /// <summary>
    /// Entry i receives the check mark for mission flag i. A serialized array from the inspector
    /// replaces this three-element initializer, so the inspector decides the real length.
    /// </summary>
    public GameObject[] missionCheckObj = new GameObject[3];

    public GameObject NewQuestObj;

    public GameObject ClearQuestObj;

    public GameObject CompleteMissionObj;

    public GameObject Cover;

    public Text CoverText;

    public int Priority;

    public GameObject EventIcon;

    public GameObject RaidIcon;

    public GameObject MissionObj;

    public GameObject RaidObj;

    /// <summary>
    /// Shows how full the current gauge is, from 0 to 1, computed from the remainder of the boss's
    /// remaining HP after dividing by the HP per gauge.
    /// </summary>
    public Slider HpValue;

    /// <summary>
    /// Shows the count of whole gauges left beyond the one HpValue is drawing. It is formatted with
    /// group separators.
    /// </summary>
    public Text GCCount;

    public Text MRText;

    /// <summary>
    /// Prefab cloned once per gimmick entry of the quest. Each clone must carry a
    /// GimmickIconController.
    /// </summary>
    public GameObject GimmickIconPre;

    /// <summary>
    /// Parent slots for the gimmick icon clones, used in order. There must be at least as many
    /// slots as the quest has gimmick entries, otherwise the index runs past the end.
    /// </summary>
    public GameObject[] GimmickObj;

    /// <summary>
    /// One badge per drop slot. The code only ever switches a badge on, so a badge stays hidden
    /// unless its prefab starts it active.
    /// </summary>
    public GameObject[] DropRareIcon = new GameObject[3];

    /// <summary>
    /// Raid rows always show "-" here. Default rows show "-" when required_light is below 1, and
    /// the number otherwise.
    /// </summary>
    public Text LightLvText;

    private enum OrbKind
    {
        Large = 0,
        Middle = 1,
        Small = 2
    }
    /// <summary>
    /// Entry point for rows owned by a LobbySelectQuestControllerV2. Only EventType.Raid goes to
    /// SetRaidEvent. SmallRaid and all other types go to SetDefaultEvent, which then picks
    /// SmallRaid's icons and checks by itself.
    /// </summary>
    public void Init(int questID, int eventID, LobbySelectQuestControllerV2 controller, GameDataManager.EventType eventType)
    {
        switch (eventType)
        {
            case GameDataManager.EventType.Raid:
                SetRaidEvent(questID, eventID, controller, eventType);
                break;
            default:
                SetDefaultEvent(questID, eventID, controller, eventType);
                break;
        }

    }
    /// <summary>
    /// Entry point for rows owned by a LobbySelectQuestController. It uses the same dispatch as
    /// Init, but the quest detail opens through LobbyQuestDetailController.Init_2. The end-of-event
    /// popups still rebuild LobbyTopV2.
    /// </summary>
    public void Init_2(int questID, int eventID, LobbySelectQuestController controller, GameDataManager.EventType eventType)
    {
        switch (eventType)
        {
            case GameDataManager.EventType.Raid:
                SetRaidEvent_2(questID, eventID, controller, eventType);
                break;
            default:
                SetDefaultEvent_2(questID, eventID, controller, eventType);
                break;
        }

    }

    /// <summary>
    /// Raid setup. It reads everything from RaidQuestMasterData keyed by the event id string and
    /// then the quest id string, shows the remaining boss HP as a gauge plus a count of gauges, and
    /// binds the row button.
    /// </summary>
    private void SetRaidEvent(int questID, int eventID, LobbySelectQuestControllerV2 controller, GameDataManager.EventType eventType)
    {
        // Raid rows swap the event icon for the raid icon and show the HP gauge block in place of
        // the mission check block.
        EventIcon.SetActive(false);
        RaidIcon.SetActive(true);
        RaidObj.SetActive(true);
        MissionObj.SetActive(false);

        // Raid quests have no light requirement to show.
        LightLvText.text = "-";

        // Every raid field is fetched by indexing the same two-level lookup again. If the event or
        // quest key is missing from the cache, setup fails on this first access.
        nameText.text = CacheManager.RaidQuestMasterData[eventID.ToString()][questID.ToString()].name;
        staminaText.text = CacheManager.RaidQuestMasterData[eventID.ToString()][questID.ToString()].stamina.ToString();

        // The wave count for raids is fixed at "1", not counted from the wave master data as on
        // the default path.
        waveText.text = "1";

        MRText.text = CacheManager.RaidQuestMasterData[eventID.ToString()][questID.ToString()].multi_exp.ToString();

        // Builds the rank text from the two bounds, where zero means that bound is absent.
        // Examples: min 0 and max 0 give "0"; min 0 and max 50 give "50"; min 30 and max 0 give
        // "30"; min 10 and max 30 give "10～30".
        string lv = string.Empty;
        if (CacheManager.RaidQuestMasterData[eventID.ToString()][questID.ToString()].required_minrank == 0 &&
            CacheManager.RaidQuestMasterData[eventID.ToString()][questID.ToString()].required_maxrank == 0)
        {
            // Neither bound is set, so the text is "0".
            lv = "0";
        }
        else if (CacheManager.RaidQuestMasterData[eventID.ToString()][questID.ToString()].required_minrank == 0)
        {
            // Only the upper bound is set, so only that number is shown.
            lv = CacheManager.RaidQuestMasterData[eventID.ToString()][questID.ToString()].required_maxrank.ToString();
        }
        else if (CacheManager.RaidQuestMasterData[eventID.ToString()][questID.ToString()].required_maxrank == 0)
        {
            // Only the lower bound is set, so only that number is shown.
            lv = CacheManager.RaidQuestMasterData[eventID.ToString()][questID.ToString()].required_minrank.ToString();
        }
        else
        {
            // Both bounds are set and are joined with a full-width tilde.
            lv = CacheManager.RaidQuestMasterData[eventID.ToString()][questID.ToString()].required_minrank.ToString() + "～" + CacheManager.RaidQuestMasterData[eventID.ToString()][questID.ToString()].required_maxrank.ToString();
        }

        RequiredLvText.text = lv;
        // Resolves the boss icon in three steps: the quest's raidboss_id keys MonsterMasterData,
        // that entry's base_id keys MonsterBaseMasterData, and that entry's id goes through
        // ConvertID. The result forms the path "/Image/icon/Monster/mm" + converted id + "_tex".
        // The load runs as a coroutine on this component, so it stops if this object is destroyed
        // first.
        StartCoroutine(Singleton<LobbyAssetBundleController>.Instance.GetSpriteAssetBundle("/Image/icon/Monster/mm" + Singleton<LobbyAssetBundleController>.Instance.ConvertID(CacheManager.MonsterBaseMasterData[CacheManager.MonsterMasterData[CacheManager.RaidQuestMasterData[eventID.ToString()][questID.ToString()].raidboss_id.ToString()].base_id.ToString()].id) + "_tex", bossIcon[0]));

        //ドロップアイコン
        int[] drop1 = QuestRecommendDropController.GetRecommendDropItemID(0, questID, GameDataManager.QuestType.EVENTMULTIQUEST, eventID, eventType);
        // GetRecommendDropItemID returns a pair for slot 0. Element 0 selects the kind of item and
        // element 1 its id, and both go to the icon loader. The array is captured by the click
        // closure below, so it is read again at click time.
        GMSingleton<GameManager>.Instance.IconLoader.DownLoadRawImage(dropIcon[0], drop1[0], drop1[1]);
        // Only kinds 3, 4 and 9 get a tap handler. Any other kind has its Button disabled, so the
        // icon is still shown but pressing it does nothing.
        if (drop1[0] == 3 || drop1[0] == 4 || drop1[0] == 9)
        {
            // Clicks are dropped while Escape is held and while two or more fingers touch the
            // screen. AddTo(this) disposes the subscription when this row's GameObject is
            // destroyed, so the handler cannot outlive the row.
            dropIcon[0].GetComponent<Button>().OnClickAsObservable().Where(x => !Input.GetKey(KeyCode.Escape) && Input.touchCount < 2).Subscribe(_ =>
            {
                switch (drop1[0])
                {
                    case 3:
                        // Kind 3 opens the rune popup under the UI canvas for the item id in
                        // element 1.
                        Singleton<LobbyObject>.Instance.RunePopup.OpenRunePopup(Singleton<GameUIManager>.Instance.Canvas.transform , drop1[1]);
                        break;
                    case 4:
                        // Kind 4 opens AccePopup under the UI canvas for the item id in element 1.
                        Singleton<LobbyObject>.Instance.AccePopup.OpenAccePop(Singleton<GameUIManager>.Instance.Canvas.transform, drop1[1]);
                        break;
                    case 9:
                        // Kind 9 opens the shared event item popup. The item id is not passed, so
                        // every kind-9 slot opens the same popup.
                        Singleton<GameUIManager>.Instance.ctrlPopup.OpenEventItemPop(Singleton<LobbyObject>.Instance.EventItemPopup, Singleton<GameUIManager>.Instance.Canvas.transform);
                        break;
                    default:
                        break;
                }
            }).AddTo(this);
        }
        else
        {
            // Disabling only the Button component keeps the RawImage visible while stopping click
            // handling.
            dropIcon[0].GetComponent<Button>().enabled=false;
        }

        // Slot 1 follows the same steps as slot 0 with its own captured pair, so each icon's
        // handler uses its own kind and id.
        int[] drop2 = QuestRecommendDropController.GetRecommendDropItemID(1, questID, GameDataManager.QuestType.EVENTMULTIQUEST, eventID, eventType);
        GMSingleton<GameManager>.Instance.IconLoader.DownLoadRawImage(dropIcon[1], drop2[0], drop2[1]);
        if (drop2[0] == 3 || drop2[0] == 4 || drop2[0] == 9)
        {
            dropIcon[1].GetComponent<Button>().OnClickAsObservable().Where(x => !Input.GetKey(KeyCode.Escape) && Input.touchCount < 2).Subscribe(_ =>
            {
                switch (drop2[0])
                {
                    case 3:
                        Singleton<LobbyObject>.Instance.RunePopup.OpenRunePopup(Singleton<GameUIManager>.Instance.Canvas.transform, drop2[1]);
                        break;
                    case 4:
                        Singleton<LobbyObject>.Instance.AccePopup.OpenAccePop(Singleton<GameUIManager>.Instance.Canvas.transform, drop2[1]);
                        break;
                    case 9:
                        Singleton<GameUIManager>.Instance.ctrlPopup.OpenEventItemPop(Singleton<LobbyObject>.Instance.EventItemPopup, Singleton<GameUIManager>.Instance.Canvas.transform);
                        break;
                    default:
                        break;
                }
            }).AddTo(this);
        }
        else
        {
            dropIcon[1].GetComponent<Button>().enabled = false;
        }
        // Slot 2 is handled the same way. A fourth recommendation would need another block and a
        // fourth dropIcon entry.
        int[] drop3 = QuestRecommendDropController.GetRecommendDropItemID(2, questID, GameDataManager.QuestType.EVENTMULTIQUEST, eventID, eventType);
        GMSingleton<GameManager>.Instance.IconLoader.DownLoadRawImage(dropIcon[2], drop3[0], drop3[1]);
        if (drop3[0] == 3 || drop3[0] == 4 || drop3[0] == 9)
        {
            dropIcon[2].GetComponent<Button>().OnClickAsObservable().Where(x => !Input.GetKey(KeyCode.Escape) && Input.touchCount < 2).Subscribe(_ =>
            {
                switch (drop3[0])
                {
                    case 3:
                        Singleton<LobbyObject>.Instance.RunePopup.OpenRunePopup(Singleton<GameUIManager>.Instance.Canvas.transform, drop3[1]);
                        break;
                    case 4:
                        Singleton<LobbyObject>.Instance.AccePopup.OpenAccePop(Singleton<GameUIManager>.Instance.Canvas.transform, drop3[1]);
                        break;
                    case 9:
                        Singleton<GameUIManager>.Instance.ctrlPopup.OpenEventItemPop(Singleton<LobbyObject>.Instance.EventItemPopup, Singleton<GameUIManager>.Instance.Canvas.transform);
                        break;
                    default:
                        break;
                }
            }).AddTo(this);
        }
        else
        {
            dropIcon[2].GetComponent<Button>().enabled = false;
        }
        // Each rare check is made on its own per slot and only turns the matching badge on. Slots
        // whose check fails keep whatever state the badge already had.
        if (QuestRecommendDropController.CheckRareDrop(0, questID, GameDataManager.QuestType.EVENTMULTIQUEST, eventID, eventType))
        {
            DropRareIcon[0].SetActive(true);
        }
        if (QuestRecommendDropController.CheckRareDrop(1, questID, GameDataManager.QuestType.EVENTMULTIQUEST, eventID, eventType))
        {
            DropRareIcon[1].SetActive(true);
        }
        if (QuestRecommendDropController.CheckRareDrop(2, questID, GameDataManager.QuestType.EVENTMULTIQUEST, eventID, eventType))
        {
            DropRareIcon[2].SetActive(true);
        }
        //GCゲージ
        long Damage = 0;
        // Remaining HP can only be read when this event has raid data and its raid_instance holds
        // a "parts" key. Otherwise Damage stays 0, which shows an empty gauge and a count of "0".
        if (Singleton<GameDataManager>.Instance.eventData.raidEventData.ContainsKey(eventID) && Singleton<GameDataManager>.Instance.eventData.raidEventData[eventID].raid_instance.KeyExists("parts"))
        {
            // Despite its name, Damage holds the remaining HP: part "1"'s hp minus its damage. For
            // example, hp 5000 and damage 1500 give 3500.
            Damage = Singleton<GameDataManager>.Instance.eventData.raidEventData[eventID].raid_instance["parts"]["1"]["hp"].ToInt64() - Singleton<GameDataManager>.Instance.eventData.raidEventData[eventID].raid_instance["parts"]["1"]["damage"].ToInt64();
        }
        // Splits the remaining HP into whole gauges and a remainder. With 1000 HP per gauge, 3500
        // gives GC 3 and remainder 500. The per-gauge value must be nonzero, or the long division
        // throws.
        long GC = Damage / Singleton<LobbyManager>.Instance.RaidBossHealthPer1Gauge;
        Damage = Damage % Singleton<LobbyManager>.Instance.RaidBossHealthPer1Gauge;
        // An exact multiple would show an empty bar next to the count. With 3000 remaining, GC 3
        // and remainder 0 become remainder 1000 and GC 2, so a full bar is drawn with "2" beside
        // it. When remaining HP is 0, GC is 0 and nothing changes.
        if (Damage == 0 && GC != 0)
        {
            Damage = Singleton<LobbyManager>.Instance.RaidBossHealthPer1Gauge;
            GC -= 1;
        }
        // Float division gives the bar fill. A remainder of 500 out of 1000 gives 0.5, and the
        // full-bar case gives 1.0.
        HpValue.value = (float)Damage / (float)Singleton<LobbyManager>.Instance.RaidBossHealthPer1Gauge;
        // "{0:#,0}" prints the count with the current culture's group separator, for example 12345
        // as "12,345", and 0 as "0".
        GCCount.text = string.Format("{0:#,0}", GC);


        // Registers the row's click handler. Event ids, quest ids and the controller are captured
        // by value at setup, so a click always acts on the quest this row was built for.
        Singleton<LobbyButtonManager>.Instance.SetButton(this, thisBtn, delegate ()
        {
            // Checks run in a fixed order: the raid window first, then the general event window,
            // then stamina. Only the first failing check shows its popup.
            if (EventTimeManager.CheckRaidEventTime(eventID, eventType) == false)
            {
                // The popup's callback closes the quest selection screen and returns to a freshly
                // built lobby top.
                Singleton<LobbyManager>.Instance.MakeEventEndPopup(delegate ()
                {
                    // Unity's Destroy takes effect at the end of the frame, so the old screen and
                    // the new lobby top briefly exist together.
                    Destroy(controller.gameObject);
                    var lobbyTop = Singleton<LobbyManager>.Instance.MakeSceneObject(Singleton<LobbyObject>.Instance.LobbyTopV2);
                    var lobbyTopController = lobbyTop.GetComponent<LobbyTopControllerV2>();
                    // The new lobby top is initialised here, right after it is created from the
                    // LobbyTopV2 prefab.
                    lobbyTopController.Init();
                });
            }
            else if (EventTimeManager.CheckEventTime(eventID, eventType) == false)
            {
                // Reached when the raid window is still open but the general event window has
                // closed. It uses the raid-specific end popup, and its callback leads to the same
                // lobby top as above.
                Singleton<LobbyManager>.Instance.MakeRaidEventEndPopup(delegate ()
                {
                    Destroy(controller.gameObject);
                    var lobbyTop = Singleton<LobbyManager>.Instance.MakeSceneObject(Singleton<LobbyObject>.Instance.LobbyTopV2);
                    var lobbyTopController = lobbyTop.GetComponent<LobbyTopControllerV2>();
                    lobbyTopController.Init();
                });
            }
            else if (StaminaEmpty(questID, eventID, GameDataManager.EventType.Raid) == false)
            {
                // Stamina covers the cost, so the quest detail opens at once without a popup.
                GameObject questDetail = Instantiate(Singleton<LobbyObject>.Instance.QuestDetail) as GameObject;
                RectTransform questDetailRect = questDetail.GetComponent<RectTransform>();
                // Parenting under CanvasUIRoot and then resetting position and scale places the
                // detail at the canvas centre at its own size.
                questDetailRect.SetParent(Singleton<LobbyObject>.Instance.CanvasUIRoot.transform);
                questDetailRect.localPosition = Vector3.zero;
                questDetailRect.localScale = Vector3.one;
                // A sizeDelta of zero makes the panel match its parent only when the prefab's
                // anchors stretch. With point anchors it would size the panel to zero.
                questDetailRect.sizeDelta = Vector2.zero;
                LobbyQuestDetailController questDetailController = questDetail.GetComponent<LobbyQuestDetailController>();
                // The detail takes the event id before the quest id, the reverse of this class's
                // parameter order. The true argument and the controller are passed through
                // unchanged.
                questDetailController.Init(eventID, questID, true, controller, eventType);
            }
            else
            {
                // Low stamina still allows entry: the popup receives the quest's stamina cost, and
                // its callback builds the same quest detail as the branch above.
                Singleton<LobbyManager>.Instance.MakePoorStaminaPopup(delegate ()
                {
                    GameObject questDetail = Instantiate(Singleton<LobbyObject>.Instance.QuestDetail) as GameObject;
                    RectTransform questDetailRect = questDetail.GetComponent<RectTransform>();
                    questDetailRect.SetParent(Singleton<LobbyObject>.Instance.CanvasUIRoot.transform);
                    questDetailRect.localPosition = Vector3.zero;
                    questDetailRect.localScale = Vector3.one;
                    questDetailRect.sizeDelta = Vector2.zero;
                    LobbyQuestDetailController questDetailController = questDetail.GetComponent<LobbyQuestDetailController>();
                    questDetailController.Init(eventID, questID, true, controller, eventType);
                }, CacheManager.RaidQuestMasterData[eventID.ToString()][questID.ToString()].stamina);
            }

            // Clears the button manager's shared isDown flag after every branch. The popup
            // branches reach this line before their callbacks run.
            Singleton<LobbyButtonManager>.Instance.isDown = false;
        });
    }
    /// <summary>
    /// Raid setup for rows owned by a LobbySelectQuestController. The display and gauge logic match
    /// SetRaidEvent; the only change is that the quest detail opens through Init_2.
    /// </summary>
    private void SetRaidEvent_2(int questID, int eventID, LobbySelectQuestController controller, GameDataManager.EventType eventType)
    {
        EventIcon.SetActive(false);
        RaidIcon.SetActive(true);
        RaidObj.SetActive(true);
        MissionObj.SetActive(false);

        LightLvText.text = "-";

        nameText.text = CacheManager.RaidQuestMasterData[eventID.ToString()][questID.ToString()].name;
        staminaText.text = CacheManager.RaidQuestMasterData[eventID.ToString()][questID.ToString()].stamina.ToString();

        // Raids always report one wave here.
        waveText.text = "1";

        MRText.text = CacheManager.RaidQuestMasterData[eventID.ToString()][questID.ToString()].multi_exp.ToString();

        // Same zero-means-absent rule as in SetRaidEvent: min 0 and max 40 give "40", and min 5
        // and max 20 give "5～20".
        string lv = string.Empty;
        if (CacheManager.RaidQuestMasterData[eventID.ToString()][questID.ToString()].required_minrank == 0 &&
            CacheManager.RaidQuestMasterData[eventID.ToString()][questID.ToString()].required_maxrank == 0)
        {
            lv = "0";
        }
        else if (CacheManager.RaidQuestMasterData[eventID.ToString()][questID.ToString()].required_minrank == 0)
        {
            lv = CacheManager.RaidQuestMasterData[eventID.ToString()][questID.ToString()].required_maxrank.ToString();
        }
        else if (CacheManager.RaidQuestMasterData[eventID.ToString()][questID.ToString()].required_maxrank == 0)
        {
            lv = CacheManager.RaidQuestMasterData[eventID.ToString()][questID.ToString()].required_minrank.ToString();
        }
        else
        {
            lv = CacheManager.RaidQuestMasterData[eventID.ToString()][questID.ToString()].required_minrank.ToString() + "～" + CacheManager.RaidQuestMasterData[eventID.ToString()][questID.ToString()].required_maxrank.ToString();
        }

        RequiredLvText.text = lv;
        // The boss icon lookup chain is the same as the Init path. Only bossIcon[0] is used for
        // raids.
        StartCoroutine(Singleton<LobbyAssetBundleController>.Instance.GetSpriteAssetBundle("/Image/icon/Monster/mm" + Singleton<LobbyAssetBundleController>.Instance.ConvertID(CacheManager.MonsterBaseMasterData[CacheManager.MonsterMasterData[CacheManager.RaidQuestMasterData[eventID.ToString()][questID.ToString()].raidboss_id.ToString()].base_id.ToString()].id) + "_tex", bossIcon[0]));

        //ドロップアイコン
        int[] drop1 = QuestRecommendDropController.GetRecommendDropItemID(0, questID, GameDataManager.QuestType.EVENTMULTIQUEST, eventID, eventType);
        // Drop slot 0: the pair from GetRecommendDropItemID supplies the kind and id for loading
        // the icon and for the tap handler.
        GMSingleton<GameManager>.Instance.IconLoader.DownLoadRawImage(dropIcon[0], drop1[0], drop1[1]);
        if (drop1[0] == 3 || drop1[0] == 4 || drop1[0] == 9)
        {
            // The filter and AddTo lifetime are the same as in SetRaidEvent, so a tap only counts
            // with no Escape key held and fewer than two touches.
            dropIcon[0].GetComponent<Button>().OnClickAsObservable().Where(x => !Input.GetKey(KeyCode.Escape) && Input.touchCount < 2).Subscribe(_ =>
            {
                switch (drop1[0])
                {
                    case 3:
                        Singleton<LobbyObject>.Instance.RunePopup.OpenRunePopup(Singleton<GameUIManager>.Instance.Canvas.transform, drop1[1]);
                        break;
                    case 4:
                        Singleton<LobbyObject>.Instance.AccePopup.OpenAccePop(Singleton<GameUIManager>.Instance.Canvas.transform, drop1[1]);
                        break;
                    case 9:
                        Singleton<GameUIManager>.Instance.ctrlPopup.OpenEventItemPop(Singleton<LobbyObject>.Instance.EventItemPopup, Singleton<GameUIManager>.Instance.Canvas.transform);
                        break;
                    default:
                        break;
                }
            }).AddTo(this);
        }
        else
        {
            // Kinds other than 3, 4 and 9 keep the icon but get no tap behaviour.
            dropIcon[0].GetComponent<Button>().enabled = false;
        }

        // Drop slot 1 uses its own captured pair.
        int[] drop2 = QuestRecommendDropController.GetRecommendDropItemID(1, questID, GameDataManager.QuestType.EVENTMULTIQUEST, eventID, eventType);
        GMSingleton<GameManager>.Instance.IconLoader.DownLoadRawImage(dropIcon[1], drop2[0], drop2[1]);
        if (drop2[0] == 3 || drop2[0] == 4 || drop2[0] == 9)
        {
            dropIcon[1].GetComponent<Button>().OnClickAsObservable().Where(x => !Input.GetKey(KeyCode.Escape) && Input.touchCount < 2).Subscribe(_ =>
            {
                switch (drop2[0])
                {
                    case 3:
                        Singleton<LobbyObject>.Instance.RunePopup.OpenRunePopup(Singleton<GameUIManager>.Instance.Canvas.transform, drop2[1]);
                        break;
                    case 4:
                        Singleton<LobbyObject>.Instance.AccePopup.OpenAccePop(Singleton<GameUIManager>.Instance.Canvas.transform, drop2[1]);
                        break;
                    case 9:
                        Singleton<GameUIManager>.Instance.ctrlPopup.OpenEventItemPop(Singleton<LobbyObject>.Instance.EventItemPopup, Singleton<GameUIManager>.Instance.Canvas.transform);
                        break;
                    default:
                        break;
                }
            }).AddTo(this);
        }
        else
        {
            dropIcon[1].GetComponent<Button>().enabled = false;
        }
        // Drop slot 2 uses its own captured pair.
        int[] drop3 = QuestRecommendDropController.GetRecommendDropItemID(2, questID, GameDataManager.QuestType.EVENTMULTIQUEST, eventID, eventType);
        GMSingleton<GameManager>.Instance.IconLoader.DownLoadRawImage(dropIcon[2], drop3[0], drop3[1]);
        if (drop3[0] == 3 || drop3[0] == 4 || drop3[0] == 9)
        {
            dropIcon[2].GetComponent<Button>().OnClickAsObservable().Where(x => !Input.GetKey(KeyCode.Escape) && Input.touchCount < 2).Subscribe(_ =>
            {
                switch (drop3[0])
                {
                    case 3:
                        Singleton<LobbyObject>.Instance.RunePopup.OpenRunePopup(Singleton<GameUIManager>.Instance.Canvas.transform, drop3[1]);
                        break;
                    case 4:
                        Singleton<LobbyObject>.Instance.AccePopup.OpenAccePop(Singleton<GameUIManager>.Instance.Canvas.transform, drop3[1]);
                        break;
                    case 9:
                        Singleton<GameUIManager>.Instance.ctrlPopup.OpenEventItemPop(Singleton<LobbyObject>.Instance.EventItemPopup, Singleton<GameUIManager>.Instance.Canvas.transform);
                        break;
                    default:
                        break;
                }
            }).AddTo(this);
        }
        else
        {
            dropIcon[2].GetComponent<Button>().enabled = false;
        }

        // The rare badges are turned on per slot. A failed check leaves the badge untouched.
        if (QuestRecommendDropController.CheckRareDrop(0, questID, GameDataManager.QuestType.EVENTMULTIQUEST, eventID, eventType))
        {
            DropRareIcon[0].SetActive(true);
        }
        if (QuestRecommendDropController.CheckRareDrop(1, questID, GameDataManager.QuestType.EVENTMULTIQUEST, eventID, eventType))
        {
            DropRareIcon[1].SetActive(true);
        }
        if (QuestRecommendDropController.CheckRareDrop(2, questID, GameDataManager.QuestType.EVENTMULTIQUEST, eventID, eventType))
        {
            DropRareIcon[2].SetActive(true);
        }

        //GCゲージ
        long Damage = 0;
        // Without raid data or a "parts" entry, remaining HP stays 0, and both the gauge and the
        // count show zero.
        if (Singleton<GameDataManager>.Instance.eventData.raidEventData.ContainsKey(eventID) && Singleton<GameDataManager>.Instance.eventData.raidEventData[eventID].raid_instance.KeyExists("parts"))
        {
            Damage = Singleton<GameDataManager>.Instance.eventData.raidEventData[eventID].raid_instance["parts"]["1"]["hp"].ToInt64() - Singleton<GameDataManager>.Instance.eventData.raidEventData[eventID].raid_instance["parts"]["1"]["damage"].ToInt64();
        }
        // GC counts whole gauges and the remainder feeds the bar. For example, 2000 remaining at
        // 1000 per gauge first gives GC 2 and remainder 0.
        long GC = Damage / Singleton<LobbyManager>.Instance.RaidBossHealthPer1Gauge;
        Damage = Damage % Singleton<LobbyManager>.Instance.RaidBossHealthPer1Gauge;
        // The 2000 case then becomes a full bar and GC 1. The visible bar is counted as one of the
        // gauges, not added to GCCount.
        if (Damage == 0 && GC != 0)
        {
            Damage = Singleton<LobbyManager>.Instance.RaidBossHealthPer1Gauge;
            GC -= 1;
        }
        HpValue.value = (float)Damage / (float)Singleton<LobbyManager>.Instance.RaidBossHealthPer1Gauge;
        GCCount.text = string.Format("{0:#,0}", GC);


        // The click handler has the same check order as SetRaidEvent. Its branches differ only in
        // how the detail controller is initialised.
        Singleton<LobbyButtonManager>.Instance.SetButton(this, thisBtn, delegate ()
        {
            if (EventTimeManager.CheckRaidEventTime(eventID, eventType) == false)
            {
                Singleton<LobbyManager>.Instance.MakeEventEndPopup(delegate ()
                {
                    // Even on this path the end popup rebuilds LobbyTopV2 and not some other top
                    // screen.
                    Destroy(controller.gameObject);
                    var lobbyTop = Singleton<LobbyManager>.Instance.MakeSceneObject(Singleton<LobbyObject>.Instance.LobbyTopV2);
                    var lobbyTopController = lobbyTop.GetComponent<LobbyTopControllerV2>();
                    lobbyTopController.Init();
                });
            }
            else if (EventTimeManager.CheckEventTime(eventID, eventType) == false)
            {
                Singleton<LobbyManager>.Instance.MakeRaidEventEndPopup(delegate ()
                {
                    Destroy(controller.gameObject);
                    var lobbyTop = Singleton<LobbyManager>.Instance.MakeSceneObject(Singleton<LobbyObject>.Instance.LobbyTopV2);
                    var lobbyTopController = lobbyTop.GetComponent<LobbyTopControllerV2>();
                    lobbyTopController.Init();
                });
            }
            else if (StaminaEmpty(questID, eventID, GameDataManager.EventType.Raid) == false)
            {
                GameObject questDetail = Instantiate(Singleton<LobbyObject>.Instance.QuestDetail) as GameObject;
                RectTransform questDetailRect = questDetail.GetComponent<RectTransform>();
                questDetailRect.SetParent(Singleton<LobbyObject>.Instance.CanvasUIRoot.transform);
                questDetailRect.localPosition = Vector3.zero;
                questDetailRect.localScale = Vector3.one;
                questDetailRect.sizeDelta = Vector2.zero;
                LobbyQuestDetailController questDetailController = questDetail.GetComponent<LobbyQuestDetailController>();
                // Init_2 receives the same arguments as Init, with the event id first.
                questDetailController.Init_2(eventID, questID, true, controller, eventType);
            }
            else
            {
                Singleton<LobbyManager>.Instance.MakePoorStaminaPopup(delegate ()
                {
                    GameObject questDetail = Instantiate(Singleton<LobbyObject>.Instance.QuestDetail) as GameObject;
                    RectTransform questDetailRect = questDetail.GetComponent<RectTransform>();
                    questDetailRect.SetParent(Singleton<LobbyObject>.Instance.CanvasUIRoot.transform);
                    questDetailRect.localPosition = Vector3.zero;
                    questDetailRect.localScale = Vector3.one;
                    questDetailRect.sizeDelta = Vector2.zero;
                    LobbyQuestDetailController questDetailController = questDetail.GetComponent<LobbyQuestDetailController>();
                    // The low-stamina popup's callback also opens the detail through Init_2,
                    // passing the quest's stamina cost to the popup.
                    questDetailController.Init_2(eventID, questID, true, controller, eventType);
                }, CacheManager.RaidQuestMasterData[eventID.ToString()][questID.ToString()].stamina);
            }

            // Resets the shared flag so the next press on any managed button is accepted.
            Singleton<LobbyButtonManager>.Instance.isDown = false;
        });
    }
    /// <summary>
    /// Setup for every non-raid event type. It reads EventMultiQuestMasterData,
    /// EventQuestWaveMasterData and EventQuestGimmickMasterData, adds gimmick icons, up to two boss
    /// icons and mission check marks, and binds a click handler whose checks depend on whether the
    /// event is a SmallRaid.
    /// </summary>
    private void SetDefaultEvent(int questID, int eventID, LobbySelectQuestControllerV2 controller, GameDataManager.EventType eventType)
    {
        // A SmallRaid row shows the raid icon, yet keeps the mission block and hides the HP gauge
        // block. Every other type shows the event icon.
        if (eventType == GameDataManager.EventType.SmallRaid)
        {
            EventIcon.SetActive(false);
            RaidIcon.SetActive(true);
            RaidObj.SetActive(false);
            MissionObj.SetActive(true);
        }
        else
        {
            EventIcon.SetActive(true);
            RaidIcon.SetActive(false);
            RaidObj.SetActive(false);
            MissionObj.SetActive(true);
        }

        // Quests with no gimmick entry skip this block, and the gimmick slots stay empty.
        if (CacheManager.EventQuestGimmickMasterData.ContainsKey(questID.ToString()))
        {
            // i walks GimmickObj in step with the dictionary's enumeration. The slot order
            // therefore follows that order, not the gimmick ids.
            int i = 0;
            foreach (KeyValuePair<string, EventQuestGimmickDataModel> pair in CacheManager.EventQuestGimmickMasterData[questID.ToString()])
            {
                // One fresh icon is created per gimmick entry. Nothing here removes icons that are
                // already under a slot.
                var originIconObj = Instantiate(GimmickIconPre);
                originIconObj.transform.SetParent(GimmickObj[i].transform);
                // After reparenting, the rect is reset with scale one so the icon fits its slot
                // and does not keep the prefab's world placement.
                Singleton<GameUIManager>.Instance.InitRectTransform(originIconObj.gameObject, Vector3.one);
                GimmickIconController IconCtrl = originIconObj.GetComponent<GimmickIconController>();
                IconCtrl.ActiveGimmickIcon();
                // The level and id are assigned after ActiveGimmickIcon and before Init. This
                // keeps the icon's own setup last, once its data is in place.
                IconCtrl.GimmickLv = pair.Value.gimmick_lv;
                IconCtrl.GimmickId = pair.Value.gimmick_id;
                IconCtrl.Init();
                i++;
            }
        }

        // The name, stamina, required level and multi_exp all come from one master entry, keyed by
        // the event id string and then the quest id string.
        nameText.text = CacheManager.EventMultiQuestMasterData[eventID.ToString()][questID.ToString()].name;
        staminaText.text = CacheManager.EventMultiQuestMasterData[eventID.ToString()][questID.ToString()].stamina.ToString();
        // The wave count is the number of wave entries stored for this quest. For example, three
        // entries show "3".
        waveText.text = CacheManager.EventQuestWaveMasterData[questID.ToString()].Count.ToString();
        RequiredLvText.text = CacheManager.EventMultiQuestMasterData[eventID.ToString()][questID.ToString()].required_lv.ToString();

        MRText.text = CacheManager.EventMultiQuestMasterData[eventID.ToString()][questID.ToString()].multi_exp.ToString();

        // A required_light of 0 or below shows "-". For example, 0 gives "-" and 2 gives "2".
        if (CacheManager.EventMultiQuestMasterData[eventID.ToString()][questID.ToString()].required_light < 1)
        {
            LightLvText.text = "-";
        }
        else
        {
            LightLvText.text = CacheManager.EventMultiQuestMasterData[eventID.ToString()][questID.ToString()].required_light.ToString();
        }

        //ドロップアイコン
        int[] drop1 = QuestRecommendDropController.GetRecommendDropItemID(0, questID, GameDataManager.QuestType.EVENTMULTIQUEST, eventID, eventType);
        // Drop slot 0 is loaded and bound exactly as on the raid path, with the same item kinds
        // and popups.
        GMSingleton<GameManager>.Instance.IconLoader.DownLoadRawImage(dropIcon[0], drop1[0], drop1[1]);
        if (drop1[0] == 3 || drop1[0] == 4 || drop1[0] == 9)
        {
            dropIcon[0].GetComponent<Button>().OnClickAsObservable().Where(x => !Input.GetKey(KeyCode.Escape) && Input.touchCount < 2).Subscribe(_ =>
            {
                switch (drop1[0])
                {
                    case 3:
                        Singleton<LobbyObject>.Instance.RunePopup.OpenRunePopup(Singleton<GameUIManager>.Instance.Canvas.transform, drop1[1]);
                        break;
                    case 4:
                        Singleton<LobbyObject>.Instance.AccePopup.OpenAccePop(Singleton<GameUIManager>.Instance.Canvas.transform, drop1[1]);
                        break;
                    case 9:
                        Singleton<GameUIManager>.Instance.ctrlPopup.OpenEventItemPop(Singleton<LobbyObject>.Instance.EventItemPopup, Singleton<GameUIManager>.Instance.Canvas.transform);
                        break;
                    default:
                        break;
                }
            }).AddTo(this);
        }
        else
        {
            dropIcon[0].GetComponent<Button>().enabled = false;
        }

        // Drop slot 1 is handled the same way.
        int[] drop2 = QuestRecommendDropController.GetRecommendDropItemID(1, questID, GameDataManager.QuestType.EVENTMULTIQUEST, eventID, eventType);
        GMSingleton<GameManager>.Instance.IconLoader.DownLoadRawImage(dropIcon[1], drop2[0], drop2[1]);
        if (drop2[0] == 3 || drop2[0] == 4 || drop2[0] == 9)
        {
            dropIcon[1].GetComponent<Button>().OnClickAsObservable().Where(x => !Input.GetKey(KeyCode.Escape) && Input.touchCount < 2).Subscribe(_ =>
            {
                switch (drop2[0])
                {
                    case 3:
                        Singleton<LobbyObject>.Instance.RunePopup.OpenRunePopup(Singleton<GameUIManager>.Instance.Canvas.transform, drop2[1]);
                        break;
                    case 4:
                        Singleton<LobbyObject>.Instance.AccePopup.OpenAccePop(Singleton<GameUIManager>.Instance.Canvas.transform, drop2[1]);
                        break;
                    case 9:
                        Singleton<GameUIManager>.Instance.ctrlPopup.OpenEventItemPop(Singleton<LobbyObject>.Instance.EventItemPopup, Singleton<GameUIManager>.Instance.Canvas.transform);
                        break;
                    default:
                        break;
                }
            }).AddTo(this);
        }
        else
        {
            dropIcon[1].GetComponent<Button>().enabled = false;
        }
        // Drop slot 2 is handled the same way.
        int[] drop3 = QuestRecommendDropController.GetRecommendDropItemID(2, questID, GameDataManager.QuestType.EVENTMULTIQUEST, eventID, eventType);
        GMSingleton<GameManager>.Instance.IconLoader.DownLoadRawImage(dropIcon[2], drop3[0], drop3[1]);
        if (drop3[0] == 3 || drop3[0] == 4 || drop3[0] == 9)
        {
            dropIcon[2].GetComponent<Button>().OnClickAsObservable().Where(x => !Input.GetKey(KeyCode.Escape) && Input.touchCount < 2).Subscribe(_ =>
            {
                switch (drop3[0])
                {
                    case 3:
                        Singleton<LobbyObject>.Instance.RunePopup.OpenRunePopup(Singleton<GameUIManager>.Instance.Canvas.transform, drop3[1]);
                        break;
                    case 4:
                        Singleton<LobbyObject>.Instance.AccePopup.OpenAccePop(Singleton<GameUIManager>.Instance.Canvas.transform, drop3[1]);
                        break;
                    case 9:
                        Singleton<GameUIManager>.Instance.ctrlPopup.OpenEventItemPop(Singleton<LobbyObject>.Instance.EventItemPopup, Singleton<GameUIManager>.Instance.Canvas.transform);
                        break;
                    default:
                        break;
                }
            }).AddTo(this);
        }
        else
        {
            dropIcon[2].GetComponent<Button>().enabled = false;
        }
        // Rare badges are only switched on when their slot's check passes.
        if (QuestRecommendDropController.CheckRareDrop(0, questID, GameDataManager.QuestType.EVENTMULTIQUEST, eventID, eventType))
        {
            DropRareIcon[0].SetActive(true);
        }
        if (QuestRecommendDropController.CheckRareDrop(1, questID, GameDataManager.QuestType.EVENTMULTIQUEST, eventID, eventType))
        {
            DropRareIcon[1].SetActive(true);
        }
        if (QuestRecommendDropController.CheckRareDrop(2, questID, GameDataManager.QuestType.EVENTMULTIQUEST, eventID, eventType))
        {
            DropRareIcon[2].SetActive(true);
        }

        // The first boss's icon goes into slot 0 by the same lookup chain as the raid boss,
        // starting from boss01_id.
        StartCoroutine(Singleton<LobbyAssetBundleController>.Instance.GetSpriteAssetBundle("/Image/icon/Monster/mm" + Singleton<LobbyAssetBundleController>.Instance.ConvertID(CacheManager.MonsterBaseMasterData[CacheManager.MonsterMasterData[CacheManager.EventMultiQuestMasterData[eventID.ToString()][questID.ToString()].boss01_id.ToString()].base_id.ToString()].id) + "_tex", bossIcon[0]));

        // A boss02_id of 0 means there is no second boss. Its icon slot is then left in whatever
        // state the prefab has.
        if (CacheManager.EventMultiQuestMasterData[eventID.ToString()][questID.ToString()].boss02_id != 0)
        {
            bossIcon[1].gameObject.SetActive(true);
            StartCoroutine(Singleton<LobbyAssetBundleController>.Instance.GetSpriteAssetBundle("/Image/icon/Monster/mm" + Singleton<LobbyAssetBundleController>.Instance.ConvertID(CacheManager.MonsterBaseMasterData[CacheManager.MonsterMasterData[CacheManager.EventMultiQuestMasterData[eventID.ToString()][questID.ToString()].boss02_id.ToString()].base_id.ToString()].id) + "_tex", bossIcon[1]));
        }

        // Fetches this quest's mission flags for the user. A null result leaves every check mark
        // hidden.
        List<int> missionData = Singleton<GameDataManager>.Instance.userEventMultiQuestMissionData.GetData(questID);
        if (missionData != null)
        {
            // Each index in the flag list maps to the same index in missionCheckObj. A list longer
            // than that array would run past its end.
            for (int i = 0; i < missionData.Count; i++)
            {

                // Only a flag equal to 1 shows the check mark. Any other value leaves the mark as
                // it was.
                if (missionData[i] == 1)
                {
                    missionCheckObj[i].SetActive(true);
                }
            }
        }

        // Registers the row button. The eventType captured here decides which checks run on each
        // press.
        Singleton<LobbyButtonManager>.Instance.SetButton(this, thisBtn, delegate ()
        {
            switch (eventType)
            {
                // SmallRaid is checked like a raid: first the raid window, then the general
                // window, then stamina.
                case GameDataManager.EventType.SmallRaid:
                    if (EventTimeManager.CheckRaidEventTime(eventID, eventType) == false)
                    {
                        Singleton<LobbyManager>.Instance.MakeEventEndPopup(delegate ()
                        {
                            Destroy(controller.gameObject);
                            var lobbyTop = Singleton<LobbyManager>.Instance.MakeSceneObject(Singleton<LobbyObject>.Instance.LobbyTopV2);
                            var lobbyTopController = lobbyTop.GetComponent<LobbyTopControllerV2>();
                            lobbyTopController.Init();
                        });
                    }
                    else if (EventTimeManager.CheckEventTime(eventID, eventType) == false)
                    {
                        // The raid window is open but the general window has closed. This shows
                        // the SmallRaid-specific end popup, which returns to the lobby top.
                        Singleton<LobbyManager>.Instance.MakeSmallRaidEventEndPopup(delegate ()
                        {
                            Destroy(controller.gameObject);
                            var lobbyTop = Singleton<LobbyManager>.Instance.MakeSceneObject(Singleton<LobbyObject>.Instance.LobbyTopV2);
                            var lobbyTopController = lobbyTop.GetComponent<LobbyTopControllerV2>();
                            lobbyTopController.Init();
                        });
                    }
                    else if (StaminaEmpty(questID, eventID, GameDataManager.EventType.SmallRaid) == false)
                    {
                        GameObject questDetail = Instantiate(Singleton<LobbyObject>.Instance.QuestDetail) as GameObject;
                        RectTransform questDetailRect = questDetail.GetComponent<RectTransform>();
                        questDetailRect.SetParent(Singleton<LobbyObject>.Instance.CanvasUIRoot.transform);
                        questDetailRect.localPosition = Vector3.zero;
                        questDetailRect.localScale = Vector3.one;
                        questDetailRect.sizeDelta = Vector2.zero;
                        LobbyQuestDetailController questDetailController = questDetail.GetComponent<LobbyQuestDetailController>();
                        // Enough stamina, so the detail opens at once. Its stamina cost for the
                        // check comes from EventMultiQuestMasterData, because StaminaEmpty treats
                        // SmallRaid like any non-Raid type.
                        questDetailController.Init(eventID, questID, true, controller, eventType);
                    }
                    else
                    {
                        // Not enough stamina: the popup shows the quest's cost, and its callback
                        // opens the detail anyway.
                        Singleton<LobbyManager>.Instance.MakePoorStaminaPopup(delegate ()
                        {
                            GameObject questDetail = Instantiate(Singleton<LobbyObject>.Instance.QuestDetail) as GameObject;
                            RectTransform questDetailRect = questDetail.GetComponent<RectTransform>();
                            questDetailRect.SetParent(Singleton<LobbyObject>.Instance.CanvasUIRoot.transform);
                            questDetailRect.localPosition = Vector3.zero;
                            questDetailRect.localScale = Vector3.one;
                            questDetailRect.sizeDelta = Vector2.zero;
                            LobbyQuestDetailController questDetailController = questDetail.GetComponent<LobbyQuestDetailController>();
                            questDetailController.Init(eventID, questID, true, controller, eventType);
                        }, CacheManager.EventMultiQuestMasterData[eventID.ToString()][questID.ToString()].stamina);
                    }
                    break;
                default:
                    // Ordinary events have no raid window, so only the general event window is
                    // checked before stamina.
                    if (EventTimeManager.CheckEventTime(eventID, eventType) == false)
                    {
                        Singleton<LobbyManager>.Instance.MakeEventEndPopup(delegate ()
                        {
                            Destroy(controller.gameObject);
                            var lobbyTop = Singleton<LobbyManager>.Instance.MakeSceneObject(Singleton<LobbyObject>.Instance.LobbyTopV2);
                            var lobbyTopController = lobbyTop.GetComponent<LobbyTopControllerV2>();
                            lobbyTopController.Init();
                        });
                    }
                    else if (StaminaEmpty(questID, eventID, eventType) == false)
                    {
                        // The detail is built and placed the same way as in the other branches,
                        // then initialised with the event id first.
                        GameObject questDetail = Instantiate(Singleton<LobbyObject>.Instance.QuestDetail) as GameObject;
                        RectTransform questDetailRect = questDetail.GetComponent<RectTransform>();
                        questDetailRect.SetParent(Singleton<LobbyObject>.Instance.CanvasUIRoot.transform);
                        questDetailRect.localPosition = Vector3.zero;
                        questDetailRect.localScale = Vector3.one;
                        questDetailRect.sizeDelta = Vector2.zero;
                        LobbyQuestDetailController questDetailController = questDetail.GetComponent<LobbyQuestDetailController>();
                        questDetailController.Init(eventID, questID, true, controller, eventType);
                    }
                    else
                    {
                        // Even with low stamina the detail stays reachable, after the popup is
                        // dismissed through its callback.
                        Singleton<LobbyManager>.Instance.MakePoorStaminaPopup(delegate ()
                        {
                            GameObject questDetail = Instantiate(Singleton<LobbyObject>.Instance.QuestDetail) as GameObject;
                            RectTransform questDetailRect = questDetail.GetComponent<RectTransform>();
                            questDetailRect.SetParent(Singleton<LobbyObject>.Instance.CanvasUIRoot.transform);
                            questDetailRect.localPosition = Vector3.zero;
                            questDetailRect.localScale = Vector3.one;
                            questDetailRect.sizeDelta = Vector2.zero;
                            LobbyQuestDetailController questDetailController = questDetail.GetComponent<LobbyQuestDetailController>();
                            questDetailController.Init(eventID, questID, true, controller, eventType);
                        }, CacheManager.EventMultiQuestMasterData[eventID.ToString()][questID.ToString()].stamina);
                    }
                    break;
            }
            // Runs after either switch branch, so the shared isDown flag is cleared for every
            // event type.
            Singleton<LobbyButtonManager>.Instance.isDown = false;
        });
    }
    /// <summary>
    /// Default setup for rows owned by a LobbySelectQuestController. It matches SetDefaultEvent
    /// except that the texts are written before the gimmick icons, and the quest detail opens
    /// through Init_2.
    /// </summary>
    private void SetDefaultEvent_2(int questID, int eventID, LobbySelectQuestController controller, GameDataManager.EventType eventType)
    {
        // SmallRaid rows again pair the raid icon with the mission block. Other types show the
        // event icon.
        if (eventType == GameDataManager.EventType.SmallRaid)
        {
            EventIcon.SetActive(false);
            RaidIcon.SetActive(true);
            RaidObj.SetActive(false);
            MissionObj.SetActive(true);
        }
        else
        {
            EventIcon.SetActive(true);
            RaidIcon.SetActive(false);
            RaidObj.SetActive(false);
            MissionObj.SetActive(true);
        }

        nameText.text = CacheManager.EventMultiQuestMasterData[eventID.ToString()][questID.ToString()].name;
        staminaText.text = CacheManager.EventMultiQuestMasterData[eventID.ToString()][questID.ToString()].stamina.ToString();
        // The wave count equals the number of wave entries stored for the quest.
        waveText.text = CacheManager.EventQuestWaveMasterData[questID.ToString()].Count.ToString();
        RequiredLvText.text = CacheManager.EventMultiQuestMasterData[eventID.ToString()][questID.ToString()].required_lv.ToString();

        MRText.text = CacheManager.EventMultiQuestMasterData[eventID.ToString()][questID.ToString()].multi_exp.ToString();

        // A light requirement below 1 is shown as "-".
        if (CacheManager.EventMultiQuestMasterData[eventID.ToString()][questID.ToString()].required_light < 1)
        {
            LightLvText.text = "-";
        }
        else
        {
            LightLvText.text = CacheManager.EventMultiQuestMasterData[eventID.ToString()][questID.ToString()].required_light.ToString();
        }

        // A quest without gimmick data adds no icons. Otherwise each entry fills the next
        // GimmickObj slot in enumeration order.
        if (CacheManager.EventQuestGimmickMasterData.ContainsKey(questID.ToString()))
        {
            int i = 0;
            foreach (KeyValuePair<string, EventQuestGimmickDataModel> pair in CacheManager.EventQuestGimmickMasterData[questID.ToString()])
            {
                var originIconObj = Instantiate(GimmickIconPre);
                // The slot index must stay below GimmickObj's length, so the prefab needs as many
                // slots as the largest gimmick list.
                originIconObj.transform.SetParent(GimmickObj[i].transform);
                Singleton<GameUIManager>.Instance.InitRectTransform(originIconObj.gameObject, Vector3.one);
                GimmickIconController IconCtrl = originIconObj.GetComponent<GimmickIconController>();
                IconCtrl.ActiveGimmickIcon();
                IconCtrl.GimmickLv = pair.Value.gimmick_lv;
                IconCtrl.GimmickId = pair.Value.gimmick_id;
                IconCtrl.Init();
                i++;
            }
        }
        //ドロップアイコン
        int[] drop1 = QuestRecommendDropController.GetRecommendDropItemID(0, questID, GameDataManager.QuestType.EVENTMULTIQUEST, eventID, eventType);
        // Drop slot 0: an icon load plus a tap handler for kinds 3, 4 and 9, or a disabled Button
        // for any other kind.
        GMSingleton<GameManager>.Instance.IconLoader.DownLoadRawImage(dropIcon[0], drop1[0], drop1[1]);
        if (drop1[0] == 3 || drop1[0] == 4 || drop1[0] == 9)
        {
            dropIcon[0].GetComponent<Button>().OnClickAsObservable().Where(x => !Input.GetKey(KeyCode.Escape) && Input.touchCount < 2).Subscribe(_ =>
            {
                switch (drop1[0])
                {
                    case 3:
                        Singleton<LobbyObject>.Instance.RunePopup.OpenRunePopup(Singleton<GameUIManager>.Instance.Canvas.transform, drop1[1]);
                        break;
                    case 4:
                        Singleton<LobbyObject>.Instance.AccePopup.OpenAccePop(Singleton<GameUIManager>.Instance.Canvas.transform, drop1[1]);
                        break;
                    case 9:
                        Singleton<GameUIManager>.Instance.ctrlPopup.OpenEventItemPop(Singleton<LobbyObject>.Instance.EventItemPopup, Singleton<GameUIManager>.Instance.Canvas.transform);
                        break;
                    default:
                        break;
                }
            }).AddTo(this);
        }
        else
        {
            dropIcon[0].GetComponent<Button>().enabled = false;
        }

        // Drop slot 1 is handled the same way.
        int[] drop2 = QuestRecommendDropController.GetRecommendDropItemID(1, questID, GameDataManager.QuestType.EVENTMULTIQUEST, eventID, eventType);
        GMSingleton<GameManager>.Instance.IconLoader.DownLoadRawImage(dropIcon[1], drop2[0], drop2[1]);
        if (drop2[0] == 3 || drop2[0] == 4 || drop2[0] == 9)
        {
            dropIcon[1].GetComponent<Button>().OnClickAsObservable().Where(x => !Input.GetKey(KeyCode.Escape) && Input.touchCount < 2).Subscribe(_ =>
            {
                switch (drop2[0])
                {
                    case 3:
                        Singleton<LobbyObject>.Instance.RunePopup.OpenRunePopup(Singleton<GameUIManager>.Instance.Canvas.transform, drop2[1]);
                        break;
                    case 4:
                        Singleton<LobbyObject>.Instance.AccePopup.OpenAccePop(Singleton<GameUIManager>.Instance.Canvas.transform, drop2[1]);
                        break;
                    case 9:
                        Singleton<GameUIManager>.Instance.ctrlPopup.OpenEventItemPop(Singleton<LobbyObject>.Instance.EventItemPopup, Singleton<GameUIManager>.Instance.Canvas.transform);
                        break;
                    default:
                        break;
                }
            }).AddTo(this);
        }
        else
        {
            dropIcon[1].GetComponent<Button>().enabled = false;
        }
        // Drop slot 2 is handled the same way.
        int[] drop3 = QuestRecommendDropController.GetRecommendDropItemID(2, questID, GameDataManager.QuestType.EVENTMULTIQUEST, eventID, eventType);
        GMSingleton<GameManager>.Instance.IconLoader.DownLoadRawImage(dropIcon[2], drop3[0], drop3[1]);
        if (drop3[0] == 3 || drop3[0] == 4 || drop3[0] == 9)
        {
            dropIcon[2].GetComponent<Button>().OnClickAsObservable().Where(x => !Input.GetKey(KeyCode.Escape) && Input.touchCount < 2).Subscribe(_ =>
            {
                switch (drop3[0])
                {
                    case 3:
                        Singleton<LobbyObject>.Instance.RunePopup.OpenRunePopup(Singleton<GameUIManager>.Instance.Canvas.transform, drop3[1]);
                        break;
                    case 4:
                        Singleton<LobbyObject>.Instance.AccePopup.OpenAccePop(Singleton<GameUIManager>.Instance.Canvas.transform, drop3[1]);
                        break;
                    case 9:
                        Singleton<GameUIManager>.Instance.ctrlPopup.OpenEventItemPop(Singleton<LobbyObject>.Instance.EventItemPopup, Singleton<GameUIManager>.Instance.Canvas.transform);
                        break;
                    default:
                        break;
                }
            }).AddTo(this);
        }
        else
        {
            dropIcon[2].GetComponent<Button>().enabled = false;
        }
        // Rare badges, slots 0 to 2.
        if (QuestRecommendDropController.CheckRareDrop(0, questID, GameDataManager.QuestType.EVENTMULTIQUEST, eventID, eventType))
        {
            DropRareIcon[0].SetActive(true);
        }
        if (QuestRecommendDropController.CheckRareDrop(1, questID, GameDataManager.QuestType.EVENTMULTIQUEST, eventID, eventType))
        {
            DropRareIcon[1].SetActive(true);
        }
        if (QuestRecommendDropController.CheckRareDrop(2, questID, GameDataManager.QuestType.EVENTMULTIQUEST, eventID, eventType))
        {
            DropRareIcon[2].SetActive(true);
        }

        // Boss 1's icon is always requested for default quests.
        StartCoroutine(Singleton<LobbyAssetBundleController>.Instance.GetSpriteAssetBundle("/Image/icon/Monster/mm" + Singleton<LobbyAssetBundleController>.Instance.ConvertID(CacheManager.MonsterBaseMasterData[CacheManager.MonsterMasterData[CacheManager.EventMultiQuestMasterData[eventID.ToString()][questID.ToString()].boss01_id.ToString()].base_id.ToString()].id) + "_tex", bossIcon[0]));

        // The second boss slot is shown and filled only when boss02_id is nonzero.
        if (CacheManager.EventMultiQuestMasterData[eventID.ToString()][questID.ToString()].boss02_id != 0)
        {
            bossIcon[1].gameObject.SetActive(true);
            StartCoroutine(Singleton<LobbyAssetBundleController>.Instance.GetSpriteAssetBundle("/Image/icon/Monster/mm" + Singleton<LobbyAssetBundleController>.Instance.ConvertID(CacheManager.MonsterBaseMasterData[CacheManager.MonsterMasterData[CacheManager.EventMultiQuestMasterData[eventID.ToString()][questID.ToString()].boss02_id.ToString()].base_id.ToString()].id) + "_tex", bossIcon[1]));
        }

        // Per-mission flags for this quest. A value of 1 marks that mission's check object at the
        // same index.
        List<int> missionData = Singleton<GameDataManager>.Instance.userEventMultiQuestMissionData.GetData(questID);
        if (missionData != null)
        {
            for (int i = 0; i < missionData.Count; i++)
            {

                if (missionData[i] == 1)
                {
                    missionCheckObj[i].SetActive(true);
                }
            }
        }

        // The click handler mirrors SetDefaultEvent's; every detail it opens goes through Init_2.
        Singleton<LobbyButtonManager>.Instance.SetButton(this, thisBtn, delegate ()
        {
            switch (eventType)
            {
                case GameDataManager.EventType.SmallRaid:
                    if (EventTimeManager.CheckRaidEventTime(eventID, eventType) == false)
                    {
                        Singleton<LobbyManager>.Instance.MakeEventEndPopup(delegate ()
                        {
                            Destroy(controller.gameObject);
                            var lobbyTop = Singleton<LobbyManager>.Instance.MakeSceneObject(Singleton<LobbyObject>.Instance.LobbyTopV2);
                            var lobbyTopController = lobbyTop.GetComponent<LobbyTopControllerV2>();
                            lobbyTopController.Init();
                        });
                    }
                    else if (EventTimeManager.CheckEventTime(eventID, eventType) == false)
                    {
                        // SmallRaid's own end popup, shown when the raid window passes but the
                        // general event window fails.
                        Singleton<LobbyManager>.Instance.MakeSmallRaidEventEndPopup(delegate ()
                        {
                            Destroy(controller.gameObject);
                            var lobbyTop = Singleton<LobbyManager>.Instance.MakeSceneObject(Singleton<LobbyObject>.Instance.LobbyTopV2);
                            var lobbyTopController = lobbyTop.GetComponent<LobbyTopControllerV2>();
                            lobbyTopController.Init();
                        });
                    }
                    else if (StaminaEmpty(questID, eventID, GameDataManager.EventType.SmallRaid) == false)
                    {
                        GameObject questDetail = Instantiate(Singleton<LobbyObject>.Instance.QuestDetail) as GameObject;
                        RectTransform questDetailRect = questDetail.GetComponent<RectTransform>();
                        questDetailRect.SetParent(Singleton<LobbyObject>.Instance.CanvasUIRoot.transform);
                        questDetailRect.localPosition = Vector3.zero;
                        questDetailRect.localScale = Vector3.one;
                        questDetailRect.sizeDelta = Vector2.zero;
                        LobbyQuestDetailController questDetailController = questDetail.GetComponent<LobbyQuestDetailController>();
                        // Opens the detail through Init_2 with the event id before the quest id.
                        questDetailController.Init_2(eventID, questID, true, controller, eventType);
                    }
                    else
                    {
                        Singleton<LobbyManager>.Instance.MakePoorStaminaPopup(delegate ()
                        {
                            GameObject questDetail = Instantiate(Singleton<LobbyObject>.Instance.QuestDetail) as GameObject;
                            RectTransform questDetailRect = questDetail.GetComponent<RectTransform>();
                            questDetailRect.SetParent(Singleton<LobbyObject>.Instance.CanvasUIRoot.transform);
                            questDetailRect.localPosition = Vector3.zero;
                            questDetailRect.localScale = Vector3.one;
                            questDetailRect.sizeDelta = Vector2.zero;
                            LobbyQuestDetailController questDetailController = questDetail.GetComponent<LobbyQuestDetailController>();
                            // Low stamina still leads to the detail through the popup's callback.
                            questDetailController.Init_2(eventID, questID, true, controller, eventType);
                        }, CacheManager.EventMultiQuestMasterData[eventID.ToString()][questID.ToString()].stamina);
                    }
                    break;
                default:
                    // Non-SmallRaid events check only the general event window before stamina.
                    if (EventTimeManager.CheckEventTime(eventID, eventType) == false)
                    {
                        Singleton<LobbyManager>.Instance.MakeEventEndPopup(delegate ()
                        {
                            Destroy(controller.gameObject);
                            var lobbyTop = Singleton<LobbyManager>.Instance.MakeSceneObject(Singleton<LobbyObject>.Instance.LobbyTopV2);
                            var lobbyTopController = lobbyTop.GetComponent<LobbyTopControllerV2>();
                            lobbyTopController.Init();
                        });
                    }
                    else if (StaminaEmpty(questID, eventID, eventType) == false)
                    {
                        GameObject questDetail = Instantiate(Singleton<LobbyObject>.Instance.QuestDetail) as GameObject;
                        RectTransform questDetailRect = questDetail.GetComponent<RectTransform>();
                        questDetailRect.SetParent(Singleton<LobbyObject>.Instance.CanvasUIRoot.transform);
                        questDetailRect.localPosition = Vector3.zero;
                        questDetailRect.localScale = Vector3.one;
                        questDetailRect.sizeDelta = Vector2.zero;
                        LobbyQuestDetailController questDetailController = questDetail.GetComponent<LobbyQuestDetailController>();
                        // Enough stamina, so the detail opens straight away through Init_2.
                        questDetailController.Init_2(eventID, questID, true, controller, eventType);
                    }
                    else
                    {
                        Singleton<LobbyManager>.Instance.MakePoorStaminaPopup(delegate ()
                        {
                            GameObject questDetail = Instantiate(Singleton<LobbyObject>.Instance.QuestDetail) as GameObject;
                            RectTransform questDetailRect = questDetail.GetComponent<RectTransform>();
                            questDetailRect.SetParent(Singleton<LobbyObject>.Instance.CanvasUIRoot.transform);
                            questDetailRect.localPosition = Vector3.zero;
                            questDetailRect.localScale = Vector3.one;
                            questDetailRect.sizeDelta = Vector2.zero;
                            LobbyQuestDetailController questDetailController = questDetail.GetComponent<LobbyQuestDetailController>();
                            questDetailController.Init_2(eventID, questID, true, controller, eventType);
                        }, CacheManager.EventMultiQuestMasterData[eventID.ToString()][questID.ToString()].stamina);
                    }
                    break;
            }
            // Clears the shared isDown flag once the chosen branch has run.
            Singleton<LobbyButtonManager>.Instance.isDown = false;
        });
    }

    /// <summary>
    /// Returns true when the user cannot pay the quest's stamina cost. The setup methods use it to
    /// choose between opening the detail directly and showing the low-stamina popup first.
    /// </summary>
    private bool StaminaEmpty(int questID, int eventID, GameDataManager.EventType eventType)
    {
        int stamina = 0;
        // Only Raid reads its cost from RaidQuestMasterData. SmallRaid and every other type read
        // EventMultiQuestMasterData, so the quest must exist in the table that matches its type.
        switch (eventType)
        {
            case GameDataManager.EventType.Raid:
                stamina = CacheManager.RaidQuestMasterData[eventID.ToString()][questID.ToString()].stamina;
                break;
            default:
                stamina = CacheManager.EventMultiQuestMasterData[eventID.ToString()][questID.ToString()].stamina;
                break;
        }
        // The comparison is strict, so exactly enough stamina counts as enough. With a cost of 20,
        // stamina 20 returns false and stamina 19 returns true.
        if (Singleton<UserDataController>.Instance.Stamina < stamina)
        {
            return true;
        }
        return false;
    }
}
