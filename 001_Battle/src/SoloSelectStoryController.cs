/*
 * Fills the solo story selection list. For a facility it shows each unlocked story with a progress
 * badge and any rare-monster rate, and in event mode it shows one panel per collected solo event,
 * highest priority first. Start registers the screen with SoloData and the back button the same
 * way as the quest screen, then picks the builder from isSoloEvent. Unlocking and badges both read
 * the player's per-difficulty quest records through GameDataManager.userQuestData.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using Solo;

public class SoloSelectStoryController : MonoBehaviourCustom
{
    public GameObject StoryList;
    public Text text;
    public Image image;

    /// <summary>
    /// Badge for a story: NONE shows nothing, while NEW, CLEAR and COMPLETE switch on the row's
    /// New, Clear or Complete object.
    /// </summary>
    enum ClearStatus
    {
        NONE,NEW,CLEAR,COMPLETE
    }

    void Start()
    {
        // The facility name header is filled only outside event mode; in event mode its parent is
        // hidden below.
        text.text = (!Singleton<SoloData>.Instance.isSoloEvent)?
            CacheManager.FacilityMasterData[Singleton<SoloData>.Instance.CurrentAreaId.ToString()][Singleton<SoloData>.Instance.CurrentFacilityId.ToString()].name : string.Empty;
        Singleton<SoloObject>.Instance.CurrentUI = this.gameObject;
        Singleton<SoloData>.Instance.CurrentAnim = this.GetComponent<Animator>();
        Singleton<BackButtonManager>.Instance.SetUIBackButton(SingletonMonoBehaviour<GlobalMenuController>.Instance.uiBackButton, SingletonMonoBehaviour<GlobalMenuController>.Instance.BackButtonObj);
        // CurrentAction is passed as it was before this screen and only then replaced, so the
        // handover to SetEvent depends on this order.
        Singleton<BackButtonManager>.Instance.SetEvent(Singleton<SoloData>.Instance.ctrlButton, 
            Singleton<SoloData>.Instance.ctrlButton.DestoryCurrentUI, Singleton<SoloData>.Instance.CurrentAction);
        Singleton<SoloData>.Instance.CurrentAction = Singleton<SoloData>.Instance.ctrlButton.DestoryCurrentUI;
        if (!Singleton<SoloData>.Instance.isSoloEvent)
        {
            CreateStory();
        }
        else
        {
            text.transform.parent.gameObject.SetActive(false);
            CreateEventStory();
        }
    }

    /// <summary>
    /// Creates a row for each unlocked story of the current facility, orders the rows in two
    /// groups, and sets a badge and rare-monster rate on each.
    /// </summary>
    private void CreateStory()
    {
        List<int> storyFreeIds = new List<int>();
        List<int> storyIds = new List<int>();
        Dictionary<int, GameObject> storyObjectList = new Dictionary<int, GameObject>();

        foreach (KeyValuePair<string, StoryDataModel> data in CacheManager.StoryMasterData[Singleton<SoloData>.Instance.CurrentFacilityId.ToString()])
        {
            string own_id = data.Value.unlock_quest_id.ToString();
            string difficulty_id = ((int)Singleton<SoloData>.Instance.Difficulty).ToString();
            // A story is unlocked when unlock_quest_id is 0 or the player's record of that quest
            // at the current difficulty has status 1 or higher. The record is null-checked through
            // GetData(quest, difficulty), then read through Data[difficulty][quest].
            if ((data.Value.unlock_quest_id == 0) ||
               ((Singleton<GameDataManager>.Instance.userQuestData.GetData(own_id, difficulty_id) != null) &&
                (Singleton<GameDataManager>.Instance.userQuestData.Data[difficulty_id][own_id].status >= 1)))
            {
                GameObject storyObject = (GameObject)Instantiate(Singleton<SoloObject>.Instance.StoryNameBasePre);
                storyObject.transform.SetParent(StoryList.transform);
                storyObject.transform.localScale = Vector3.one;
                storyObject.transform.localPosition = Vector3.zero;
                storyObject.name = data.Value.id.ToString();
                storyObject.GetComponent<SoloStoryButton>().init(data.Value.id);
                // Type 1 stories go to storyFreeIds and are placed first; all others go to
                // storyIds.
                if (data.Value.type == 1)
                {
                    storyFreeIds.Add(data.Value.id);
                }
                else
                {
                    storyIds.Add(data.Value.id);
                }

                storyObjectList.Add(data.Value.id, storyObject);
            }
        }
        // Reversing here and then appending each row with SetAsLastSibling leaves these rows in
        // reverse of collection order. Example: type-1 ids 5, 6 and others 1, 2, 3 finish as 6, 5,
        // 3, 2, 1.
        storyIds.Reverse();

        foreach (int data in storyFreeIds)
        {
            // Moving each type-1 row to the front leaves the last collected one on top.
            storyObjectList[data].transform.SetAsFirstSibling();
            SoloStoryButton SS = storyObjectList[data].GetComponent<SoloStoryButton>();
            // The badge starts at COMPLETE and is lowered by the quest scan; beforeStatus -1 means
            // no quest has been read yet.
            ClearStatus clearStatus = ClearStatus.COMPLETE;
            int beforeStatus = -1;
            bool isRareMonster = false;
            foreach (KeyValuePair<string, QuestDataModel> questData in CacheManager.QuestMasterData[data.ToString()])
            {
                // Only the first quest found in rareMonsterData sets the shown rate, and quests
                // after the first unplayed one are never checked because the scan breaks there.
                if (!isRareMonster)
                {
                    if (Singleton<GameDataManager>.Instance.eventData.rareMonsterData.ContainsKey(questData.Value.id))
                    {
                        isRareMonster = true;
                        SS.RareMonsterInfo.SetActive(true);
                        SS.RateNumText.text = "<b>" + Singleton<GameDataManager>.Instance.eventData.rareMonsterData[questData.Value.id].raremonster_rate + "</b>";
                    }
                }
                // The first quest without a record ends the scan: NONE if the quest before it has
                // status 0, otherwise NEW, which includes a story whose first quest has no record
                // (beforeStatus -1).
                if (Singleton<GameDataManager>.Instance.userQuestData.GetData(questData.Value.id.ToString(), ((int)Singleton<SoloData>.Instance.Difficulty).ToString()) == null)
                {
                    if (beforeStatus == 0)
                    {
                        clearStatus = ClearStatus.NONE;
                    }
                    else
                    {
                        clearStatus = ClearStatus.NEW;
                    }
                    break;
                }

                // Status 1 lowers COMPLETE to CLEAR; any other nonzero status keeps it.
                if (clearStatus == ClearStatus.COMPLETE)
                {
                    if (Singleton<GameDataManager>.Instance.userQuestData.GetData(questData.Value.id.ToString(), ((int)Singleton<SoloData>.Instance.Difficulty).ToString()).status == 1)
                    {
                        clearStatus = ClearStatus.CLEAR;
                    }
                }
                // Status 0 lowers the badge to NONE. Example: statuses 2, 1 followed by a quest
                // with no record give COMPLETE, then CLEAR, then NEW; statuses 2, 2 with records
                // for every quest stay COMPLETE.
                if (clearStatus != ClearStatus.NONE)
                {
                    if (Singleton<GameDataManager>.Instance.userQuestData.GetData(questData.Value.id.ToString(), ((int)Singleton<SoloData>.Instance.Difficulty).ToString()).status == 0)
                    {
                        clearStatus = ClearStatus.NONE;
                    }
                }

                beforeStatus = Singleton<GameDataManager>.Instance.userQuestData.GetData(questData.Value.id.ToString(), ((int)Singleton<SoloData>.Instance.Difficulty).ToString()).status;
            }

            // NONE switches on none of the badge objects.
            if (clearStatus == ClearStatus.COMPLETE)
            {
                SS.Complete.SetActive(true);
            }
            else if (clearStatus == ClearStatus.CLEAR)
            {
                SS.Clear.SetActive(true);
            }
            else if (clearStatus == ClearStatus.NEW)
            {
                SS.New.SetActive(true);
            }
        }

        foreach (int data in storyIds)
        {
            // Appended after the type-1 rows, in the reversed order set above.
            storyObjectList[data].transform.SetAsLastSibling();
            SoloStoryButton SS = storyObjectList[data].GetComponent<SoloStoryButton>();
            // Same badge and rare-monster rules as the loop for type-1 stories.
            ClearStatus clearStatus = ClearStatus.COMPLETE;
            int beforeStatus = -1;
            bool isRareMonster = false;
            foreach (KeyValuePair<string, QuestDataModel> questData in CacheManager.QuestMasterData[data.ToString()])
            {
                if (!isRareMonster)
                {
                    if (Singleton<GameDataManager>.Instance.eventData.rareMonsterData.ContainsKey(questData.Value.id))
                    {
                        isRareMonster = true;
                        SS.RareMonsterInfo.SetActive(true);
                        SS.RateNumText.text = "<b>" + Singleton<GameDataManager>.Instance.eventData.rareMonsterData[questData.Value.id].raremonster_rate + "</b>";
                    }
                }

                if (Singleton<GameDataManager>.Instance.userQuestData.GetData(questData.Value.id.ToString(), ((int)Singleton<SoloData>.Instance.Difficulty).ToString()) == null)
                {
                    if (beforeStatus == 0)
                    {
                        clearStatus = ClearStatus.NONE;
                    }
                    else
                    {
                        clearStatus = ClearStatus.NEW;
                    }
                    break;
                }
                
                if (clearStatus == ClearStatus.COMPLETE)
                {
                    if (Singleton<GameDataManager>.Instance.userQuestData.GetData(questData.Value.id.ToString(), ((int)Singleton<SoloData>.Instance.Difficulty).ToString()).status == 1)
                    {
                        clearStatus = ClearStatus.CLEAR;
                    }
                }
                if (clearStatus != ClearStatus.NONE)
                {
                    if (Singleton<GameDataManager>.Instance.userQuestData.GetData(questData.Value.id.ToString(), ((int)Singleton<SoloData>.Instance.Difficulty).ToString()).status == 0)
                    {
                        clearStatus = ClearStatus.NONE;
                    }
                }
                
                beforeStatus = Singleton<GameDataManager>.Instance.userQuestData.GetData(questData.Value.id.ToString(), ((int)Singleton<SoloData>.Instance.Difficulty).ToString()).status;
            }
            
            if (clearStatus == ClearStatus.COMPLETE)
            {
                SS.Complete.SetActive(true);
            }
            else if (clearStatus == ClearStatus.CLEAR)
            {
                SS.Clear.SetActive(true);
            }
            else if (clearStatus == ClearStatus.NEW)
            {
                SS.New.SetActive(true);
            }
        }
    }

    /// <summary>
    /// In event mode, creates one panel per collected solo event, highest priority first, each
    /// named after and initialised with its event id.
    /// </summary>
    private void CreateEventStory()
    {
	    List<KeyValuePair<int, CollectEventData>> panelList = new List<KeyValuePair<int, CollectEventData>>();
		foreach(KeyValuePair<int,CollectEventData> item in Singleton<GameDataManager>.Instance.eventData.collectSoloEventData)
		{
			panelList.Add(item);
		}

		panelList.Sort(PrioritySort);

		foreach(KeyValuePair<int,CollectEventData> data in panelList)
        {
            GameObject storyObject = (GameObject)Instantiate(Singleton<SoloObject>.Instance.EventQuestBasePre);
            storyObject.transform.SetParent(StoryList.transform);
            storyObject.transform.localScale = Vector3.one;
            storyObject.transform.localPosition = Vector3.zero;
            storyObject.name = data.Value.event_id.ToString();
			SoloEventBaseController ctrl = storyObject.GetComponent<SoloEventBaseController>();
			ctrl.Init(data.Value.event_id, GameDataManager.EventType.SoloEvent);
            
            ClearStatus clearStatus = ClearStatus.COMPLETE;
            int beforeStatus = -1;

            foreach (KeyValuePair<string, EventMultiQuestDataModel> multiQuestData in CacheManager.EventMultiQuestMasterData[data.Value.event_id.ToString()])
            {
                if (Singleton<GameDataManager>.Instance.userEventMultiQuestData.GetData(multiQuestData.Value.id) == null)
                {
                    if (beforeStatus == 0)
                    {
                        clearStatus = ClearStatus.NONE;
                    }
                    else
                    {
                        clearStatus = ClearStatus.NEW;
                    }
                    break;
                }
                
                if (clearStatus == ClearStatus.COMPLETE)
                {
                    if (Singleton<GameDataManager>.Instance.userEventMultiQuestData.GetData(multiQuestData.Value.id).status == 1)
                    {
                        clearStatus = ClearStatus.CLEAR;
                    }
                }
                if (clearStatus != ClearStatus.NONE)
                {
                    if (Singleton<GameDataManager>.Instance.userEventMultiQuestData.GetData(multiQuestData.Value.id).status == 0)
                    {
                        clearStatus = ClearStatus.NONE;
                    }
                }
                
                beforeStatus = Singleton<GameDataManager>.Instance.userEventMultiQuestData.GetData(multiQuestData.Value.id).status;
            }
        }
    }
    /// <summary>
    /// Reversed comparison, so higher priority comes first. Example: priorities 1 and 3 give 2, so
    /// the event with priority 3 is placed before the one with priority 1.
    /// </summary>
    private int PrioritySort(KeyValuePair<int, CollectEventData> key1, KeyValuePair<int, CollectEventData> key2)
    {
        if (key1.Value.priority == key2.Value.priority)
        {
            return 0;
        }
        
        return key2.Value.priority - key1.Value.priority;
    }
}
