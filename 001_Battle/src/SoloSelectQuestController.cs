/*
 * Builds the scrollable quest list of the solo screen, picking one of three builders in Start from
 * SoloData flags: event quests, experience-zone quests, or the quests of one facility story. Start
 * first registers this object and its Animator as the current solo UI and hooks the back button to
 * destroy it. Each builder reads master tables from CacheManager and filters entries by the
 * player's saved progress in GameDataManager. It then instantiates QuestNameBasePre rows under
 * QuestList and initialises each SoloQuestButton. The event and experience builders order rows by
 * priority, and the event path can restore a saved scroll offset one frame later through a
 * coroutine.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using Solo;

public class SoloSelectQuestController : MonoBehaviourCustom
{
    public GameObject QuestList;
    public Text StoryName;
    public Text TownName;
    public Text RemainTimeText;
    public Text DateText;
    /// <summary>
    /// Story whose quests are listed; in event mode it is the event id used for the event master
    /// lookups and banner paths. Zero is replaced in Start by SoloData.CurrentStoryId.
    /// </summary>
    public int storyId;

    public GameObject StoryObject;
    public GameObject FreeObject;

    public GameObject StoryNameObj;
    public GameObject TownNameBase;

    public GameObject EventBanner;
    public Image BannerImage;
    public Image LogoImage;

    /// <summary>
    /// Working record for one unlocked event quest: its quest id and the master level handed to the
    /// row as its recommended level.
    /// </summary>
    class SoloEventStory
    {
        public int id;
        public int recommend_level;
    }

    void Start()
    {
		Singleton<BackButtonManager>.Instance.SetUIBackButton(SingletonMonoBehaviour<GlobalMenuController>.Instance.uiBackButton, SingletonMonoBehaviour<GlobalMenuController>.Instance.BackButtonObj);
        Singleton<SoloObject>.Instance.CurrentUI = this.gameObject;
        Singleton<SoloData>.Instance.CurrentAnim = this.GetComponent<Animator>();
        // SetEvent receives CurrentAction as it was before this screen, and the next statement
        // then replaces it, so this call must come first for the prior action to be handed over.
        Singleton<BackButtonManager>.Instance.SetEvent(Singleton<SoloData>.Instance.ctrlButton,
            Singleton<SoloData>.Instance.ctrlButton.DestoryCurrentUI, Singleton<SoloData>.Instance.CurrentAction);

        Singleton<SoloData>.Instance.CurrentAction = Singleton<SoloData>.Instance.ctrlButton.DestoryCurrentUI;
        // A zero storyId falls back to the story held in SoloData.
        if (storyId == 0)
            storyId = Singleton<SoloData>.Instance.CurrentStoryId;

        // Event mode takes precedence over experience mode if both flags are set; the plain story
        // list is the fallback.
        if(Singleton<SoloData>.Instance.isSoloEvent)
        {
            CreateEventQuest();
            // Started by name, so the string must match the coroutine's method name.
            StartCoroutine("ResetSoloEventList");
        }
        else if (Singleton<SoloData>.Instance.isSoloExp)
        {
            CreateExpQuest();
        }
        else
        {
            CreateQuest();
        }
    }

    /// <summary>
    /// Restores the event list's scroll offset saved in SoloEventData, only when isSoloEventAdv is
    /// set; clearing the flag makes the restore happen once.
    /// </summary>
    IEnumerator ResetSoloEventList()
    {
        if(!Singleton<GameDataManager>.Instance.SoloEventData.isSoloEventAdv)
            yield break;

        // Waits one frame, so the offset is applied after Start has finished adding the rows.
        yield return 0;
        Singleton<GameDataManager>.Instance.SoloEventData.isSoloEventAdv = false;

        var rt = QuestList.GetComponent<RectTransform>();
        // Only y is replaced; x keeps its current value.
        rt.anchoredPosition = new Vector2(rt.anchoredPosition.x,Singleton<GameDataManager>.Instance.SoloEventData.currentEventPosY);
    }

    /// <summary>
    /// Lists the quests of storyId for the current facility, adding rows only for quests the player
    /// can reach at the current difficulty.
    /// </summary>
    private void CreateQuest()
    {
        TownName.text = CacheManager.FacilityMasterData[Singleton<SoloData>.Instance.CurrentAreaId.ToString()][Singleton<SoloData>.Instance.CurrentFacilityId.ToString()].name;
        StoryName.text = CacheManager.StoryMasterData[Singleton<SoloData>.Instance.CurrentFacilityId.ToString()][storyId.ToString()].name;
        // Type 1 shows StoryObject; any other type shows FreeObject.
        if (CacheManager.StoryMasterData[Singleton<SoloData>.Instance.CurrentFacilityId.ToString()][storyId.ToString()].type == 1)
        {
            StoryObject.SetActive(true);
            FreeObject.SetActive(false);
        }
        else
        {
            StoryObject.SetActive(false);
            FreeObject.SetActive(true);
        }

        // flg marks that the first pair has been handled; that quest is listed whatever the saved
        // progress.
        bool flg = false;
        foreach (KeyValuePair<string,QuestDataModel> data in CacheManager.QuestMasterData[storyId.ToString()])
        {

            // Difficulty is copied into QuestDifficulty before the lookups, which use it as the
            // difficulty key.
            Singleton<SoloData>.Instance.QuestDifficulty = Singleton<SoloData>.Instance.Difficulty;
            UserQuestData getData = Singleton<GameDataManager>.Instance.userQuestData.GetData((data.Key).ToString(), ((int)Singleton<SoloData>.Instance.QuestDifficulty).ToString());
            // The previous quest is found by subtracting 1 from the numeric key, so keys must
            // parse as ints. Example: keys 101, 102, 103 with a saved record only for 101 at
            // status 1 list 101 (first), list 102 (101 has status 1 or more) and skip 103 (no
            // record for 103 or 102).
            UserQuestData beforeData = Singleton<GameDataManager>.Instance.userQuestData.GetData((int.Parse(data.Key) - 1).ToString(), ((int)Singleton<SoloData>.Instance.QuestDifficulty).ToString());

            if (!flg)
            {
                flg = true;
                GameObject go = (GameObject)Instantiate(Singleton<SoloObject>.Instance.QuestNameBasePre);
                go.transform.SetParent(QuestList.transform);
                go.transform.localScale = Vector3.one;
                go.transform.localPosition = Vector3.zero;
                SoloQuestButton SQ = go.GetComponent<SoloQuestButton>();
                SQ.id = data.Value.id;
                // Each row moves to the top, so rows show in reverse of iteration order; in the
                // example 102 sits above 101.
                go.transform.SetAsFirstSibling();
                SQ.Init();
                continue;
            }
            // Any saved record for this quest at this difficulty lists it, whatever its status.
            if (getData != null)
            {
                GameObject go = (GameObject)Instantiate(Singleton<SoloObject>.Instance.QuestNameBasePre);
                go.transform.SetParent(QuestList.transform);
                go.transform.localScale = Vector3.one;
                go.transform.localPosition = Vector3.zero;
                SoloQuestButton SQ = go.GetComponent<SoloQuestButton>();
                SQ.id = data.Value.id;
                go.transform.SetAsFirstSibling();
                SQ.Init();
                continue;
            }

            // Otherwise the quest is listed only when the quest before it has status 1 or higher.
            if (beforeData != null && beforeData.status >= 1)
            {
                GameObject go = (GameObject)Instantiate(Singleton<SoloObject>.Instance.QuestNameBasePre);
                go.transform.SetParent(QuestList.transform);
                go.transform.localScale = Vector3.one;
                go.transform.localPosition = Vector3.zero;
                SoloQuestButton SQ = go.GetComponent<SoloQuestButton>();
                SQ.id = data.Value.id;
                go.transform.SetAsFirstSibling();
                SQ.Init();
                continue;
            }
        }
    }

    /// <summary>
    /// Builds the event quest list from quests whose unlock quest is unset or has a nonzero saved
    /// status, gathers their adventure entries, then creates rows in ascending priority with
    /// adventure rows around each quest row.
    /// </summary>
    private void CreateEventQuest()
    {
        TownNameBase.SetActive(false);
        StoryNameObj.SetActive(false);
        EventBanner.SetActive(true);

        // Each image gets its own copy of its material, so later changes stay on this image and do
        // not reach the shared material asset.
        BannerImage.material = new Material(BannerImage.material);
        LogoImage.material = new Material(LogoImage.material);
        UIAssetLoadController bannerImageLoadController = BannerImage.GetComponent<UIAssetLoadController>();
        UIAssetLoadController logoImageLoadController = LogoImage.GetComponent<UIAssetLoadController>();
        // Asset paths are built from storyId formatted by Complete(4).
        bannerImageLoadController.Load("/Image/Banner/be" + storyId.Complete(4) + "_mini_tex");
        logoImageLoadController.Load("/Image/Banner/be" + storyId.Complete(4) + "_logo2_tex");
        EventTimeManager.SetTimeEventList(storyId, GameDataManager.EventType.SoloEvent, this.gameObject, RemainTimeText, DateText);
        Singleton<SoloData>.Instance.QuestDifficulty = Singleton<SoloData>.Instance.Difficulty;
        StoryName.text = CacheManager.EventMasterData[storyId.ToString()].name;
        Dictionary<int, SoloEventStory> soloEventStoryList = new Dictionary<int, SoloEventStory>();
        Dictionary<int, Dictionary<int, int>> eventAdvNameList = new Dictionary<int, Dictionary<int, int>>();
        foreach (KeyValuePair<string, EventMultiQuestDataModel> data in CacheManager.EventMultiQuestMasterData[storyId.ToString()])
        {
            // An unlock_quest_id of 0 needs no other quest; otherwise that quest needs a saved
            // record with nonzero status.
            if (data.Value.unlock_quest_id == 0 ||
                ((Singleton<GameDataManager>.Instance.userEventMultiQuestData.GetData(data.Value.unlock_quest_id) != null) &&
                Singleton<GameDataManager>.Instance.userEventMultiQuestData.GetData(data.Value.unlock_quest_id).status != 0))
            {
                SoloEventStory soloEventStory = new SoloEventStory();
                soloEventStory.id = data.Value.id;
                soloEventStory.recommend_level = data.Value.level;
                // Keyed by priority, so two unlocked quests with the same priority make Add throw.
                soloEventStoryList.Add(data.Value.priority, soloEventStory);

                if (!CacheManager.EventAdventureMasterData.ContainsKey(data.Value.id.ToString()))
                    continue;

                foreach (KeyValuePair<string, EventAdventureDataModel> data2 in CacheManager.EventAdventureMasterData[data.Value.id.ToString()])
                {
                    // Entries with bef_aft 1 are kept only once this quest itself has a saved
                    // record with nonzero status; other entries are always kept.
                    if (data2.Value.bef_aft == 1 &&
                        (Singleton<GameDataManager>.Instance.userEventMultiQuestData.GetData(data.Value.id) == null ||
                        Singleton<GameDataManager>.Instance.userEventMultiQuestData.GetData(data.Value.id).status == 0))
                    {
                        continue;
                    }

                    // Nested map from event_quest_id to bef_aft to adventure id. A second entry
                    // with the same pair makes Add throw. Rows are later looked up by the quest's
                    // own id, so an entry shows only if its event_quest_id equals that id.
                    if (!eventAdvNameList.ContainsKey(data2.Value.event_quest_id))
                    {
                        Dictionary<int, int> temp = new Dictionary<int, int>();
                        temp.Add(data2.Value.bef_aft, data2.Value.id);
                        eventAdvNameList.Add(data2.Value.event_quest_id, temp);
                    }
                    else
                    {
                        eventAdvNameList[data2.Value.event_quest_id].Add(data2.Value.bef_aft, data2.Value.id);
                    }
                }
            }
        }

        List<KeyValuePair<int, SoloEventStory>> panelList = new List<KeyValuePair<int, SoloEventStory>>();
        foreach (KeyValuePair<int, SoloEventStory> item in soloEventStoryList)
        {
            panelList.Add(item);
        }
        // PrioritySort orders by the priority key, lowest first.
        panelList.Sort(PrioritySort);

        foreach (KeyValuePair<int, SoloEventStory> data in panelList)
        {
            // The bef_aft 1 entry is created before the quest row and the bef_aft 0 entry after
            // it, all under QuestList.
            if (eventAdvNameList.ContainsKey(data.Value.id) && eventAdvNameList[data.Value.id].ContainsKey(1))
            {
                Singleton<SoloInstance>.Instance.InstanceEventAdvName(
                    eventAdvNameList[data.Value.id][1],
                    CacheManager.EventAdventureMasterData[data.Value.id.ToString()][eventAdvNameList[data.Value.id][1].ToString()].name,
                    QuestList.transform);
            }

            GameObject go = (GameObject)Instantiate(Singleton<SoloObject>.Instance.QuestNameBasePre);
            go.transform.SetParent(QuestList.transform);
            // Rows here are appended rather than moved to the top, so they keep the sorted order.
            Singleton<GameUIManager>.Instance.InitRectTransform(go, Vector3.one);
            SoloQuestButton SQ = go.GetComponent<SoloQuestButton>();
            SQ.id = data.Value.id;
            SQ.level = data.Value.recommend_level;
            SQ.SoloEventInit();

            if (eventAdvNameList.ContainsKey(data.Value.id) && eventAdvNameList[data.Value.id].ContainsKey(0))
            {
                Singleton<SoloInstance>.Instance.InstanceEventAdvName(
                   eventAdvNameList[data.Value.id][0],
                   CacheManager.EventAdventureMasterData[data.Value.id.ToString()][eventAdvNameList[data.Value.id][0].ToString()].name,
                   QuestList.transform);
            }
        }
    }

    /// <summary>
    /// Lists each experience zone whose unlock_quest is 0 or has a saved experience-quest record
    /// with nonzero status, one row per zone in ascending priority.
    /// </summary>
    private void CreateExpQuest()
    {
        Singleton<SoloData>.Instance.QuestDifficulty = Singleton<SoloData>.Instance.Difficulty;

        Dictionary<int,ExperienceZoneDataModel> soloExpStoryList = new Dictionary<int, ExperienceZoneDataModel>();

        foreach (KeyValuePair<string, ExperienceZoneDataModel> data in CacheManager.ExperienceZoneMasterData)
        {
            if (data.Value.unlock_quest == 0 ||
                ((Singleton<GameDataManager>.Instance.userExperienceQuestDataController.GetData(data.Value.unlock_quest) != null) &&
                Singleton<GameDataManager>.Instance.userExperienceQuestDataController.GetData(data.Value.unlock_quest).status != 0))
            {
                ExperienceZoneDataModel soloEventStory = new ExperienceZoneDataModel();
                soloEventStory = data.Value;
                // Keyed by priority; a duplicate priority among unlocked zones makes Add throw.
                soloExpStoryList.Add(soloEventStory.priority, soloEventStory);
            }
        }

        List<KeyValuePair<int, ExperienceZoneDataModel>> panelList = new List<KeyValuePair<int, ExperienceZoneDataModel>>();
        foreach (KeyValuePair<int, ExperienceZoneDataModel> item in soloExpStoryList)
        {
            panelList.Add(item);
        }
        // Sorting by Value.priority gives the same order as sorting by key, since the key is that
        // priority.
        panelList.Sort(PriorityExpSort);

        foreach (KeyValuePair<int, ExperienceZoneDataModel> data in panelList)
        {
            GameObject go = (GameObject)Instantiate(Singleton<SoloObject>.Instance.QuestNameBasePre);
            go.transform.SetParent(QuestList.transform);
            Singleton<GameUIManager>.Instance.InitRectTransform(go, Vector3.one);
            SoloQuestButton SQ = go.GetComponent<SoloQuestButton>();
            SQ.id = data.Value.id;
            SQ.SoloExpInit();
        }
    }
    /// <summary>
    /// Comparison for List.Sort, where a negative result puts key1 first. Example: keys 1 and 4
    /// give -3, so priority 1 comes first.
    /// </summary>
    private int PrioritySort(KeyValuePair<int, SoloEventStory> key1, KeyValuePair<int, SoloEventStory> key2)
    {
        if (key1.Key == key2.Key)
        {
            return 0;
        }
        
        return key1.Key - key2.Key;
    }

    /// <summary>
    /// Same ascending order, read from the model's priority field.
    /// </summary>
    private int PriorityExpSort(KeyValuePair<int, ExperienceZoneDataModel> key1, KeyValuePair<int, ExperienceZoneDataModel> key2)
    {
        if (key1.Value.priority == key2.Value.priority)
        {
            return 0;
        }

        return key1.Value.priority - key2.Value.priority;
    }
}
