/*
 * Fills one row of the multi-quest list from cached master data keyed first by difficulty ID and
 * then by quest ID, both as strings. Init sets the texts and loads one or two boss icons. It also
 * adds gimmick icons and three recommended drop icons, marks rare drops and ticks cleared
 * missions. Some drop icons open detail popups from LobbyObject when tapped. Last, Init registers
 * the row's button with LobbyButtonManager. A tap opens the quest detail view, first through the
 * low-stamina popup when the user's stamina is below the quest cost.
 */
using UnityEngine;
using UnityEngine.UI;
using UniRx;

public class LobbyMultiQuestListObjectController : MonoBehaviourCustom
{
    public Button thisBtn;
    public Text nameText;
    public Text staminaText;
    public Text waveText;
    public Text RequiredLvText;
    /// <summary>
    /// Index 0 is always loaded. Index 1 is shown and loaded only when the quest has a second boss.
    /// </summary>
    public RawImage[] bossIcon;
    public RawImage[] dropIcon;
    /// <summary>
    /// One check mark per mission, indexed the same way as the flag list read from
    /// userMultiQuestMissionData.
    /// </summary>
    public GameObject[] missionCheckObj = new GameObject[3];
    public GameObject NewQuestObj;
    public GameObject ClearQuestObj;
    public GameObject CompleteMissionObj;
    public GameObject RankUpObj;
    public GameObject Cover;
    public Text CoverText;
    public Sprite RankUpSprite;
    public Text MRText;
    public GameObject GimmickIconPre;
    public GameObject[] GimmickObj;
    public Text LightLvText;

    /// <summary>
    /// Rare-drop markers for the three drop slots. Each is turned on only when CheckRareDrop
    /// reports its slot; none is turned off here.
    /// </summary>
    public GameObject[] DropRareIcon = new GameObject[3];

    /// <summary>
    /// questID and difficultyID are turned into strings and used as dictionary keys, so both must
    /// exist in MultiQuestMasterData, or the lookup throws.
    /// </summary>
    public void Init(int questID, int difficultyID)
    {
        nameText.text = CacheManager.MultiQuestMasterData[difficultyID.ToString()][questID.ToString()].name;
        staminaText.text = CacheManager.MultiQuestMasterData[difficultyID.ToString()][questID.ToString()].stamina.ToString();
        // The wave count shown is the number of entries stored for this quest in
        // MultiQuestWaveMasterData.
        waveText.text = CacheManager.MultiQuestWaveMasterData[questID.ToString()].Count.ToString();
        RequiredLvText.text = CacheManager.MultiQuestMasterData[difficultyID.ToString()][questID.ToString()].required_lv.ToString();
        // Follows boss01_id to its monster record, then to its base record, and builds the sprite
        // path from that base id through ConvertID. The asset-bundle load runs as a coroutine on
        // this component, so it stops if the row is destroyed first.
        StartCoroutine(Singleton<LobbyAssetBundleController>.Instance.GetSpriteAssetBundle("/Image/icon/Monster/mm" + Singleton<LobbyAssetBundleController>.Instance.ConvertID(CacheManager.MonsterBaseMasterData[CacheManager.MonsterMasterData[CacheManager.MultiQuestMasterData[difficultyID.ToString()][questID.ToString()].boss01_id.ToString()].base_id.ToString()].id) + "_tex", bossIcon[0]));

        MRText.text = CacheManager.MultiQuestMasterData[difficultyID.ToString()][questID.ToString()].multi_exp.ToString();

        // Any required_light below 1, such as 0, is shown as "-" instead of a number.
        if (CacheManager.MultiQuestMasterData[difficultyID.ToString()][questID.ToString()].required_light < 1)
        {
            LightLvText.text = "-";
        }
        else
        {
            LightLvText.text = CacheManager.MultiQuestMasterData[difficultyID.ToString()][questID.ToString()].required_light.ToString();
        }

        // Gimmick icons are parented to GimmickObj slots in the order the dictionary enumerates
        // them. A quest with more gimmick entries than GimmickObj slots would index past the
        // array.
        if (CacheManager.MultiQuestGimmickMasterData.ContainsKey(questID.ToString()))
        {
            var count = 0;
            foreach (var item in CacheManager.MultiQuestGimmickMasterData[questID.ToString()])
            {
                var gimmickIcon = Instantiate(GimmickIconPre) as GameObject;
                gimmickIcon.transform.SetParent(GimmickObj[count].transform);
                Singleton<GameUIManager>.Instance.InitRectTransform(gimmickIcon, Vector3.one);

                var gimmickIconController = gimmickIcon.GetComponent<GimmickIconController>();
                gimmickIconController.ActiveGimmickIcon();
                gimmickIconController.GimmickLv = item.Value.gimmick_lv;
                gimmickIconController.GimmickId = item.Value.gimmick_id;
                gimmickIconController.Init();

                ++count;
            }
        }

        //ドロップ品アイコン
        int[] dropArray1 = QuestRecommendDropController.GetRecommendDropItemID(0, questID, GameDataManager.QuestType.MULTIQUEST);
        GMSingleton<GameManager>.Instance.IconLoader.DownLoadRawImage(dropIcon[0], dropArray1[0], dropArray1[1]);
        if (dropArray1[0] == 3
            || dropArray1[0] == 4
            || dropArray1[0] == 9)
        {
            ((dropIcon[0]).GetComponent<Button>()).OnClickAsObservable()
                .Where(x => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape))
                .Subscribe(_ =>
                {
                    if (dropArray1[0] == 3)
                    {
                        Singleton<LobbyObject>.Instance.RunePopup.OpenRunePopup(Singleton<GameUIManager>.Instance.Canvas.transform, dropArray1[1]);
                    }
                    else if (dropArray1[0] == 4)
                    {
                        Singleton<LobbyObject>.Instance.AccePopup.OpenAccePop(Singleton<GameUIManager>.Instance.Canvas.transform, dropArray1[1]);
                    }
                    else if (dropArray1[0] == 9)
                    {
                        Singleton<GameUIManager>.Instance.ctrlPopup.OpenEventItemPop(
                            Singleton<LobbyObject>.Instance.EventItemPopup,
                            Singleton<GameUIManager>.Instance.Canvas.transform);
                    }
                }).AddTo(this);
        }
        else
        {
            ((dropIcon[0]).GetComponent<Button>()).enabled = false;
        }

        // Same handling as slot 0 for the second recommended drop.
        int[] dropArray2 = QuestRecommendDropController.GetRecommendDropItemID(1, questID, GameDataManager.QuestType.MULTIQUEST);
        GMSingleton<GameManager>.Instance.IconLoader.DownLoadRawImage(dropIcon[1], dropArray2[0], dropArray2[1]);
        if (dropArray2[0] == 3
            || dropArray2[0] == 4
            || dropArray2[0] == 9)
        {
            ((dropIcon[1]).GetComponent<Button>()).OnClickAsObservable()
                .Where(x => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape))
                .Subscribe(_ =>
                {
                    if (dropArray2[0] == 3)
                    {
                        Singleton<LobbyObject>.Instance.RunePopup.OpenRunePopup(Singleton<GameUIManager>.Instance.Canvas.transform, dropArray2[1]);
                    }
                    else if (dropArray2[0] == 4)
                    {
                        Singleton<LobbyObject>.Instance.AccePopup.OpenAccePop(Singleton<GameUIManager>.Instance.Canvas.transform, dropArray2[1]);
                    }
                    else if (dropArray2[0] == 9)
                    {
                        Singleton<GameUIManager>.Instance.ctrlPopup.OpenEventItemPop(
                            Singleton<LobbyObject>.Instance.EventItemPopup,
                            Singleton<GameUIManager>.Instance.Canvas.transform);
                    }
                }).AddTo(this);
        }
        else
        {
            ((dropIcon[1]).GetComponent<Button>()).enabled = false;
        }

        // Same handling as slot 0 for the third recommended drop.
        int[] dropArray3 = QuestRecommendDropController.GetRecommendDropItemID(2, questID, GameDataManager.QuestType.MULTIQUEST);
        GMSingleton<GameManager>.Instance.IconLoader.DownLoadRawImage(dropIcon[2], dropArray3[0], dropArray3[1]);
        if (dropArray3[0] == 3
            || dropArray3[0] == 4
            || dropArray3[0] == 9)
        {
            ((dropIcon[2]).GetComponent<Button>()).OnClickAsObservable()
                .Where(x => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape))
                .Subscribe(_ =>
                {
                    if (dropArray3[0] == 3)
                    {
                        Singleton<LobbyObject>.Instance.RunePopup.OpenRunePopup(Singleton<GameUIManager>.Instance.Canvas.transform, dropArray3[1]);
                    }
                    else if (dropArray3[0] == 4)
                    {
                        Singleton<LobbyObject>.Instance.AccePopup.OpenAccePop(Singleton<GameUIManager>.Instance.Canvas.transform, dropArray3[1]);
                    }
                    else if (dropArray3[0] == 9)
                    {
                        Singleton<GameUIManager>.Instance.ctrlPopup.OpenEventItemPop(
                            Singleton<LobbyObject>.Instance.EventItemPopup,
                            Singleton<GameUIManager>.Instance.Canvas.transform);
                    }
                }).AddTo(this);
        }
        else
        {
            ((dropIcon[2]).GetComponent<Button>()).enabled = false;
        }

        if (QuestRecommendDropController.CheckRareDrop(0, questID, GameDataManager.QuestType.MULTIQUEST))
        {
            DropRareIcon[0].SetActive(true);
        }
        if (QuestRecommendDropController.CheckRareDrop(1, questID, GameDataManager.QuestType.MULTIQUEST))
        {
            DropRareIcon[1].SetActive(true);
        }
        if (QuestRecommendDropController.CheckRareDrop(2, questID, GameDataManager.QuestType.MULTIQUEST))
        {
            DropRareIcon[2].SetActive(true);
        }

        //2体目
        if (CacheManager.MultiQuestMasterData[difficultyID.ToString()][questID.ToString()].boss02_id != 0)
        {
            bossIcon[1].gameObject.SetActive(true);
            StartCoroutine(Singleton<LobbyAssetBundleController>.Instance.GetSpriteAssetBundle("/Image/icon/Monster/mm" + Singleton<LobbyAssetBundleController>.Instance.ConvertID(CacheManager.MonsterBaseMasterData[CacheManager.MonsterMasterData[CacheManager.MultiQuestMasterData[difficultyID.ToString()][questID.ToString()].boss02_id.ToString()].base_id.ToString()].id) + "_tex", bossIcon[1]));
        }

        //ミッション
        var missionClearFlag = Singleton<GameDataManager>.Instance.userMultiQuestMissionData.GetData(questID);
        // A null result skips the ticks. A flag of 1 ticks that mission; any other value leaves it
        // unchanged. More than three flags would index past missionCheckObj.
        if (missionClearFlag != null)
        {
            for(int i = 0;i < missionClearFlag.Count;i++)
            {
                if(missionClearFlag[i] == 1)
                {
                    missionCheckObj[i].SetActive(true);
                }
            }
        }

        Singleton<LobbyButtonManager>.Instance.SetButton(this, thisBtn, () =>
        {
            // Both branches build the same detail view. When stamina is short, the build is passed
            // as the callback of MakePoorStaminaPopup along with the quest's stamina cost, and
            // runs only when that popup calls it.
            if(!StaminaEmpty(questID, difficultyID))
            {
                GameObject obj_toViewSelectQuest = Instantiate(Singleton<LobbyObject>.Instance.QuestDetail) as GameObject;
                RectTransform viewSelectQuestRect = obj_toViewSelectQuest.GetComponent<RectTransform>();
                // Parents the view to CanvasUIRoot, then resets its position and scale. A zero
                // sizeDelta leaves the rect exactly the size its anchors give it inside the
                // parent.
                viewSelectQuestRect.SetParent(Singleton<LobbyObject>.Instance.CanvasUIRoot.transform);
                viewSelectQuestRect.localPosition = Vector3.zero;
                viewSelectQuestRect.localScale = Vector3.one;
                viewSelectQuestRect.sizeDelta = Vector2.zero;

                LobbyQuestDetailController obj_toViewSelectQuestController = obj_toViewSelectQuest.GetComponent<LobbyQuestDetailController>();
                obj_toViewSelectQuestController.Init_2(questID, difficultyID, false, null);
            }
            else
            {
                Singleton<LobbyManager>.Instance.MakePoorStaminaPopup(() => {
                    GameObject obj_toViewSelectQuest = Instantiate(Singleton<LobbyObject>.Instance.QuestDetail) as GameObject;
                    RectTransform viewSelectQuestRect = obj_toViewSelectQuest.GetComponent<RectTransform>();
                    viewSelectQuestRect.SetParent(Singleton<LobbyObject>.Instance.CanvasUIRoot.transform);
                    viewSelectQuestRect.localPosition = Vector3.zero;
                    viewSelectQuestRect.localScale = Vector3.one;
                    viewSelectQuestRect.sizeDelta = Vector2.zero;

                    LobbyQuestDetailController obj_toViewSelectQuestController = obj_toViewSelectQuest.GetComponent<LobbyQuestDetailController>();
                    obj_toViewSelectQuestController.Init_2(questID, difficultyID, false, null);
                }, CacheManager.MultiQuestMasterData[difficultyID.ToString()][questID.ToString()].stamina);
            }
            // Clears LobbyButtonManager's isDown after the handler, whichever branch ran.
            Singleton<LobbyButtonManager>.Instance.isDown = false;
        });
    }

    /// <summary>
    /// rank is used as the difficulty key. Returns true only when stamina is strictly below the
    /// quest cost. For example, a cost of 10 with 9 stamina gives true, and 10 stamina gives false.
    /// </summary>
    private bool StaminaEmpty(int questID, int rank)
    {
        //スタミナ確認
        int questStamina = 0;
        questStamina = CacheManager.MultiQuestMasterData[rank.ToString()][questID.ToString()].stamina;
        if (Singleton<UserDataController>.Instance.Stamina < questStamina)
        {
            return true;
        }
        return false;
    }

}
