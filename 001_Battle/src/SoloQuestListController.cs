/*
 * Builds and tears down the paged quest list for the current area on the solo screen.
 * OpenQuestList blocks input and fixes the search difficulty, which is forced to normal unless
 * hard is both available and allowed by the server config. It then registers CloseQuestList as the
 * back action and starts CreateQuestList. On init, CreateQuestList rebuilds the shared
 * SoloData.QuestListDic through GetQuestListData, then filters it by story type, clear state and a
 * ten-level band, sorts it and creates the first page of buttons. ChangeQuestListDegree switches
 * difficulty from the drum roll choice and rebuilds the list, while CloseQuestList animates the
 * panel out and returns the back button to MypageBackButton.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SoloQuestListController : Singleton<SoloQuestListController>
{
    /// <summary>
    /// Maps each ten-level band key (0 to 10) to the first recommended level seen in it.
    /// SetQuestListLv uses it only as a seen-set, so each band enters QuestLvList once per
    /// GetQuestListData pass, which clears it first.
    /// </summary>
    Dictionary<int, int> QuestLvDic = new Dictionary<int, int>();

    /// <summary>
    /// Input is blocked by disabling the back button and creating a collider until the 0.5 second
    /// open animation ends. CreateQuestList is started, not awaited, so the list fills while the
    /// panel animates.
    /// </summary>
    public IEnumerator OpenQuestList()
    {
        BackButtonManager.Instance.SetEneble(false);
        SoloManager.Instance.CreateCollider();
        
        Solo.SoloData.Instance.ctrlButton.isButton = true;

        // Hard stays selectable only when SoloManager reports it and the server flag allows it.
        // Otherwise the label is reset and the search falls back to NORMAL, so the list never
        // opens on a difficulty that cannot be chosen.
        if (SoloManager.Instance.GetDegree() && Config.Instance.serverConfig.isUnlockHardFlag)
        {
            Solo.SoloData.Instance.ctrlButton.QuestListDegreeButton.interactable = true;
        }
        else
        {
            Solo.SoloData.Instance.ctrlButton.DegreeText.text = "ノーマル";
            Solo.SoloData.Instance.SarchDifficulty = Solo.SoloData.DIFFICULTY.NORMAL;
            Solo.SoloData.Instance.ctrlButton.QuestListDegreeButton.interactable = false;
        }
        // QuestDifficulty follows the search choice, so it matches the difficulty the list is
        // built for.
        Solo.SoloData.Instance.QuestDifficulty = Solo.SoloData.Instance.SarchDifficulty;

        SoloObject.Instance.QuestListTabBackButton.SetActive(true);

        Solo.SoloData.Instance.mode = Solo.SoloData.MODE.SELECT_QUEST_LIST;
        Solo.SoloData.Instance.StepType = Solo.SoloData.STEP_TYPE.AREA;
        StartCoroutine(CreateQuestList(true, false));

        Solo.SoloData.Instance.isList = true;
        Solo.SoloData.Instance.ctrlButton.isButton = false;

        // The current action is handed to SetEvent before CurrentAction is replaced with
        // CloseQuestList. Swapping these two lines would pass CloseQuestList itself as the
        // previous action.
        BackButtonManager.Instance.SetEvent(this, CloseQuestList, SE_NAME.LIST_TAB_CLOSE, Solo.SoloData.Instance.CurrentAction);
        Solo.SoloData.Instance.CurrentAction = CloseQuestList;

        // One frame passes before the open animation flag is set. The following 0.5 second wait
        // matches the close delay in WaitCloseQuestList before input is restored.
        yield return 0;
        Solo.SoloData.Instance.ctrlButton.QuickListAnim.SetBool("ListAnimFlag", true);
        yield return new WaitForSeconds(0.5f);

        BackButtonManager.Instance.SetEneble(true);
        SoloManager.Instance.DestroyCollider();
    }

    /// <summary>
    /// Rebuilds the first page. isInit re-reads quest data from the master and user caches for the
    /// current search difficulty. isReLoad adds a one-frame wait after the old buttons are
    /// destroyed, which lets Unity's deferred Destroy calls finish before new buttons are added.
    /// </summary>
    public IEnumerator CreateQuestList(bool isInit, bool isReLoad)
    {
        foreach (Transform tr in SoloObject.Instance.QuestListContent.transform)
        {
            GameObject.Destroy(tr.gameObject);
        }
        SoloObject.Instance.SarchErrorObject.SetActive(false);

        if (isInit)
        {
            GetQuestListData();
        }
        
        if (isReLoad)
        {
            yield return 0;
        }

        bool isRecommendLv = false;
        int minLv = 0;
        int maxLv = 0;

        // SarchLv 0 means no level filter. Otherwise it selects a band of ten levels: SarchLv 3
        // gives 21 to 30, and SarchLv 11 gives a minimum of 101 and, through the check below, no
        // maximum.
        if (Solo.SoloData.Instance.SarchLv != 0)
        {
            isRecommendLv = true;
            minLv = Solo.SoloData.Instance.SarchLv * 10 - 9;
            maxLv = Solo.SoloData.Instance.SarchLv * 10;
        }

        Dictionary<int, Solo.SoloData.QuestListData> QuestListDic = new Dictionary<int, Solo.SoloData.QuestListData>();

        foreach (KeyValuePair<int, Solo.SoloData.QuestListData> dic in Solo.SoloData.Instance.QuestListDic)
        {
            // Story search drops event quests and free search drops normal quests; any other
            // SarchStory value keeps both. Because && binds tighter than ||, each search/type pair
            // is tested as one condition.
            if ( Solo.SoloData.Instance.SarchStory == Solo.SoloData.SARCH_STORY.STORY && dic.Value.questType == (int)Solo.SoloData.CONTENTS.EVENT 
                    || Solo.SoloData.Instance.SarchStory == Solo.SoloData.SARCH_STORY.FREE && dic.Value.questType == (int)Solo.SoloData.CONTENTS.NORMAL)
            {
                continue;
            }
            // NOT_COMPLETE search drops quests that GetQuestListData marked NOT_COMPLETE, which
            // happens when three or more zone missions are complete. NOT_CLEAR search drops any
            // quest whose clearType is at or above CLEAR.
            if ( Solo.SoloData.Instance.SarchClear == Solo.SoloData.SARCH_CLEAR.NOT_COMPLETE && dic.Value.clearType == (int)Solo.SoloData.CLEAR_TYPE.NOT_COMPLETE
                    || Solo.SoloData.Instance.SarchClear == Solo.SoloData.SARCH_CLEAR.NOT_CLEAR && dic.Value.clearType >= (int)Solo.SoloData.CLEAR_TYPE.CLEAR)
            {
                continue;
            }
            if (isRecommendLv)
            {
                if (dic.Value.lv < minLv ) continue;
                if (dic.Value.lv > maxLv && Solo.SoloData.Instance.SarchLv != 11 ) continue;
            }

            QuestListDic.Add(dic.Key, dic.Value);
        }

        // SortQuestData is replaced by a new list built from the filtered dictionary. Sorting puts
        // higher recommended levels first and, within a level, higher ids first.
        Solo.SoloData.Instance.SortQuestData.Clear();
        Solo.SoloData.Instance.SortQuestData = new List<KeyValuePair<int, Solo.SoloData.QuestListData>>(QuestListDic);
        Solo.SoloData.Instance.SortQuestData.Sort(sortQuestList);

        // Ceiling division: with MaxListCount 10, 25 quests give 3 pages and 20 give 2. An empty
        // result gives 0, which is raised to 1 below along with showing the no-results object.
        // MaxListCount must be non-zero.
        Solo.SoloData.Instance.MaxQuestListPage = Solo.SoloData.Instance.SortQuestData.Count % Solo.SoloData.Instance.MaxListCount == 0 ? Solo.SoloData.Instance.SortQuestData.Count / Solo.SoloData.Instance.MaxListCount : Solo.SoloData.Instance.SortQuestData.Count / Solo.SoloData.Instance.MaxListCount + 1;
        Solo.SoloData.Instance.CurrentQuestListPage = 1;
        
        // The page was just reset to 1, so idx is 0 and the loop fills at most MaxListCount
        // buttons from the front of the sorted list.
        int idx = (Solo.SoloData.Instance.CurrentQuestListPage - 1) * Solo.SoloData.Instance.MaxListCount;
        
        for( int i = idx ; i < idx + Solo.SoloData.Instance.MaxListCount ; i++ )
        {
            if ( i >= Solo.SoloData.Instance.SortQuestData.Count ) break;
            GameObject obj = Instantiate(SoloObject.Instance.QuestNameBasePre) as GameObject;
            obj.transform.SetParent(SoloObject.Instance.QuestListContent.transform);
            obj.transform.localScale = Vector3.one;
            obj.transform.localPosition = Vector3.zero;
            SoloQuestButton questButton = obj.GetComponent<SoloQuestButton>();
            // SortQuestData entries come from QuestListDic, and GetQuestListData keys each entry
            // by questData.id. Looking up by Value.id therefore returns that same entry.
            questButton.id = QuestListDic[Solo.SoloData.Instance.SortQuestData[i].Value.id].id;
            questButton.FacilityId = QuestListDic[Solo.SoloData.Instance.SortQuestData[i].Value.id].facilityId;
            questButton.StoryId = QuestListDic[Solo.SoloData.Instance.SortQuestData[i].Value.id].storyId;
            obj.name = QuestListDic[Solo.SoloData.Instance.SortQuestData[i].Value.id].questName;
            // Init runs after id, FacilityId and StoryId are assigned, so the button starts with
            // its quest fields set.
            questButton.Init();
        }

        Solo.SoloData.Instance.ctrlButton.QuestListLeftButton.gameObject.SetActive(true);
        Solo.SoloData.Instance.ctrlButton.QuestListRightButton.gameObject.SetActive(true);
        
        // The paging arrows are always shown but enabled only when the filtered quests overflow
        // one page. With 10 per page, exactly 10 quests leaves them disabled.
        if( Solo.SoloData.Instance.MaxListCount < QuestListDic.Count )
        {
            Solo.SoloData.Instance.ctrlButton.QuestListRightButton.interactable = true;
            Solo.SoloData.Instance.ctrlButton.QuestListLeftButton.interactable = true;
        }
        else
        {
            Solo.SoloData.Instance.ctrlButton.QuestListLeftButton.interactable = false;
            Solo.SoloData.Instance.ctrlButton.QuestListRightButton.interactable = false;
        }
        if (Solo.SoloData.Instance.MaxQuestListPage == 0)
        {
            Solo.SoloData.Instance.MaxQuestListPage = 1;
            SoloObject.Instance.SarchErrorObject.SetActive(true);
        }

        // The page label reads as current/max, for example 1/3.
        SoloContentObject content = SoloObject.Instance.Root.GetComponent<SoloContentObject>();
        content.Page.text = Solo.SoloData.Instance.CurrentQuestListPage + "/" + Solo.SoloData.Instance.MaxQuestListPage;
    }

    /// <summary>
    /// Comparison for List.Sort that returns a positive value when kvp1 should follow kvp2. This
    /// gives descending lv, then descending id: level 30 sorts before 20, and at equal level id 205
    /// comes before 201.
    /// </summary>
    int sortQuestList(KeyValuePair<int, Solo.SoloData.QuestListData> kvp1, KeyValuePair<int, Solo.SoloData.QuestListData> kvp2)
    {
        if (kvp1.Value.lv == kvp2.Value.lv)
        {
            if (kvp1.Value.id == kvp2.Value.id) return 0;

            return kvp2.Value.id - kvp1.Value.id;
        }

        return kvp2.Value.lv - kvp1.Value.lv;
    }

    /// <summary>
    /// Rebuilds SoloData.QuestListDic and QuestLvList for the current area and search difficulty.
    /// Only facility map entries are used, and only when the user's stored rootNo on that route is
    /// at least the entry's root_no. Each story of such a facility contributes quests when it has
    /// no unlock quest, or when its unlock quest has a record whose status is not NONE.
    /// </summary>
    void GetQuestListData()
    {
        Solo.SoloData.Instance.QuestListDic.Clear();
        Solo.SoloData.Instance.QuestLvList.Clear();
        QuestLvDic.Clear();

        foreach (KeyValuePair<string, MapDataModel> map in CacheManager.MapMasterData[Solo.SoloData.Instance.CurrentAreaId.ToString()])
        {
            if (map.Value.type != (int)Solo.SoloData.UNLOCK_STORY_TYPE.FACILITY) continue;
            
            UserMapRoot userRoot = GameDataManager.Instance.userMapRootData.GetData(Solo.SoloData.Instance.CurrentAreaId.ToString(), ((int)Solo.SoloData.Instance.SarchDifficulty).ToString(), map.Value.root_id.ToString());
            // A missing route record on this difficulty means the facility contributes nothing.
            if(userRoot == null || userRoot.rootNo < map.Value.root_no) continue;

            foreach ( KeyValuePair<string, StoryDataModel> story in CacheManager.StoryMasterData[map.Value.type_id.ToString()])
            {
                UserQuestData unlockQuest = GameDataManager.Instance.userQuestData.GetData(story.Value.unlock_quest_id.ToString(), ((int)Solo.SoloData.Instance.SarchDifficulty).ToString());
                int preQuestId = 0;

                // With unlock_quest_id 0 the story is listed without any unlock check. The else-if
                // branch requires the unlock quest record to exist with a status other than NONE.
                // Both branches build entries the same way.
                if(story.Value.unlock_quest_id == 0)
                {

                    foreach ( KeyValuePair<string, QuestDataModel> quest in CacheManager.QuestMasterData[story.Key.ToString()])
                    {
                        // preQuestId holds the key of the last quest added from this story, and a
                        // quest is skipped when that predecessor has no record or status NONE.
                        // Since a skip leaves preQuestId unchanged, listing stops after the first
                        // quest without progress. For example, with A cleared and B untouched, A
                        // and B are listed while C and every later quest are not. The first quest
                        // (preQuestId 0) is never skipped.
                        UserQuestData preQuest = GameDataManager.Instance.userQuestData.GetData(preQuestId.ToString(), ((int)Solo.SoloData.Instance.SarchDifficulty).ToString());
                        if(preQuestId != 0 && (preQuest == null || preQuest.status == PlayConstant.QUEST_STATUS_NONE)) continue;
                        
                        Solo.SoloData.QuestListData questData = new Solo.SoloData.QuestListData();

                        // Completed zone missions are counted from the zone master entry for this
                        // difficulty and quest id. Three or more COMPLETE entries mark the quest
                        // NOT_COMPLETE regardless of clear status. Otherwise the user quest record
                        // decides, and a missing record counts as NOT_CLEAR.
                        List<int> zoneMissions = GameDataManager.Instance.userZoneMissionData.GetData(CacheManager.ZoneMasterData[((int)Solo.SoloData.Instance.SarchDifficulty).ToString()][quest.Value.id.ToString()].id.ToString());
                        int completeCnt = 0;
                        if (zoneMissions != null)
                        {
                            foreach (int mission in zoneMissions)
                            {
                                if(mission == (int)Solo.SoloData.ZONE_MISSION_STATUS.COMPLETE) completeCnt++;
                            }
                        }

                        if(completeCnt < 3)
                        {
                            UserQuestData UserQuestData = GameDataManager.Instance.userQuestData.GetData(quest.Value.id.ToString(), ((int)Solo.SoloData.Instance.SarchDifficulty).ToString());
                            if (UserQuestData != null && UserQuestData.status >= (int)Solo.SoloData.QUEST_STAUTS.CLEAR)
                            {
                                questData.clearType = (int)Solo.SoloData.CLEAR_TYPE.CLEAR;
                            }
                            else
                            {
                                questData.clearType = (int)Solo.SoloData.CLEAR_TYPE.NOT_CLEAR;
                            }
                        }
                        else
                        {
                            questData.clearType = (int)Solo.SoloData.CLEAR_TYPE.NOT_COMPLETE;
                        }

                        questData.id = quest.Value.id;
                        questData.facilityId = map.Value.type_id;
                        questData.storyId = quest.Value.story_id;
                        questData.questName = quest.Key;
                        questData.questType = story.Value.type;
                        // The recommended level comes from the zone master entry for this
                        // difficulty and quest, and its ten-level band is registered for the level
                        // filter.
                        questData.lv = CacheManager.ZoneMasterData[((int)Solo.SoloData.Instance.SarchDifficulty).ToString()][questData.id.ToString()].Recom_lv;
                        SetQuestListLv(questData.lv);

                        // Dictionary.Add throws if the same quest id is reached twice during one
                        // rebuild.
                        Solo.SoloData.Instance.QuestListDic.Add(questData.id, questData);
                        // Int32.Parse requires quest keys to be numeric strings; a non-numeric key
                        // throws and aborts the rebuild.
                        preQuestId = System.Int32.Parse(quest.Key);
                    }

                }
                else if (unlockQuest != null && unlockQuest.status != PlayConstant.QUEST_STATUS_NONE)
                {
                
                    foreach ( KeyValuePair<string, QuestDataModel> quest in CacheManager.QuestMasterData[story.Key.ToString()])
                    {
                        UserQuestData preQuest = GameDataManager.Instance.userQuestData.GetData(preQuestId.ToString(), ((int)Solo.SoloData.Instance.SarchDifficulty).ToString());
                        if(preQuestId != 0 && (preQuest == null || preQuest.status == PlayConstant.QUEST_STATUS_NONE)) continue;
                        
                        Solo.SoloData.QuestListData questData = new Solo.SoloData.QuestListData();
                        
                        List<int> zoneMissions = GameDataManager.Instance.userZoneMissionData.GetData(CacheManager.ZoneMasterData[((int)Solo.SoloData.Instance.SarchDifficulty).ToString()][quest.Value.id.ToString()].id.ToString());
                        int completeCnt = 0;
                        if (zoneMissions != null)
                        {
                            foreach (int mission in zoneMissions)
                            {
                                if(mission == (int)Solo.SoloData.ZONE_MISSION_STATUS.COMPLETE) completeCnt++;
                            }
                        }

                        if(completeCnt < 3)
                        {
                            UserQuestData UserQuestData = GameDataManager.Instance.userQuestData.GetData(quest.Value.id.ToString(), ((int)Solo.SoloData.Instance.SarchDifficulty).ToString());
                            if (UserQuestData != null && UserQuestData.status >= (int)Solo.SoloData.QUEST_STAUTS.CLEAR)
                            {
                                questData.clearType = (int)Solo.SoloData.CLEAR_TYPE.CLEAR;
                            }
                            else
                            {
                                questData.clearType = (int)Solo.SoloData.CLEAR_TYPE.NOT_CLEAR;
                            }
                        }
                        else
                        {
                            questData.clearType = (int)Solo.SoloData.CLEAR_TYPE.NOT_COMPLETE;
                        }

                        questData.id = quest.Value.id;
                        questData.facilityId = map.Value.type_id;
                        questData.storyId = quest.Value.story_id;
                        questData.questName = quest.Key;
                        questData.questType = story.Value.type;
                        questData.lv = CacheManager.ZoneMasterData[((int)Solo.SoloData.Instance.SarchDifficulty).ToString()][questData.id.ToString()].Recom_lv;
                        SetQuestListLv(questData.lv);

                        Solo.SoloData.Instance.QuestListDic.Add(questData.id, questData);
                        preQuestId = System.Int32.Parse(quest.Key);

                    }


                }
            }


        }

        // Bands are added in the order they are found, so sorting leaves QuestLvList ascending,
        // for example 0, 2, 5.
        Solo.SoloData.Instance.QuestLvList.Sort();
    }

    /// <summary>
    /// Maps a level to a band key: 1 to 10 gives 0, 11 to 20 gives 1, up through 91 to 100 giving
    /// 9, and anything above 100 gives 10. Zero and negative levels also fall in band 0. Band key k
    /// covers the same levels as SarchLv k + 1 in CreateQuestList.
    /// </summary>
    void SetQuestListLv(int lv)
    {
        int key = 0;

        if (lv <= 10) key = 0;
        else if (lv <= 20) key = 1;
        else if (lv <= 30) key = 2;
        else if (lv <= 40) key = 3;
        else if (lv <= 50) key = 4;
        else if (lv <= 60) key = 5;
        else if (lv <= 70) key = 6;
        else if (lv <= 80) key = 7;
        else if (lv <= 90) key = 8;
        else if (lv <= 100) key = 9;
        else key = 10;

        // A band already seen keeps its first level and is not added to QuestLvList again.
        if(QuestLvDic.ContainsKey(key))
        {
            return;
        }

        QuestLvDic.Add(key, lv);
        Solo.SoloData.Instance.QuestLvList.Add(key);
    }
    /// <summary>
    /// Copies the label from the first child Text of the drum roll's nearest object, then destroys
    /// the drum roll. The list is rebuilt only when the label names the difficulty other than the
    /// current SarchDifficulty; choosing the current one returns without a rebuild.
    /// </summary>
    public void ChangeQuestListDegree(ScrollDramRollController CtrlDramRoll)
    {
        Solo.SoloData.Instance.ctrlButton.DegreeText.text = CtrlDramRoll.GetNearObject().transform.GetChild(0).GetComponent<Text>().text;
        MonoBehaviourCustom.Destroy(SoloObject.Instance.DramRoll);
        SoloObject.Instance.DramRoll = null;

        // The comparison uses the same label strings as OpenQuestList. Any other label text leaves
        // the difficulty unchanged.
        if (Solo.SoloData.Instance.ctrlButton.DegreeText.text == "ノーマル" && Solo.SoloData.Instance.SarchDifficulty == Solo.SoloData.DIFFICULTY.HARD)
        {
            Solo.SoloData.Instance.SarchDifficulty = Solo.SoloData.DIFFICULTY.NORMAL;
        }
        else if (Solo.SoloData.Instance.ctrlButton.DegreeText.text == "ハード" && Solo.SoloData.Instance.SarchDifficulty == Solo.SoloData.DIFFICULTY.NORMAL)
        {
            Solo.SoloData.Instance.SarchDifficulty = Solo.SoloData.DIFFICULTY.HARD;
        }
        else
        {
            return;
        }
        Solo.SoloData.Instance.QuestDifficulty = Solo.SoloData.Instance.SarchDifficulty;

        StartCoroutine("SetyQuestListCoroutine");
    }

    /// <summary>
    /// StartCoroutine runs CreateQuestList up to its first yield at once, so data is reloaded and
    /// old buttons are destroyed before the collider and back-button lock go up. Both are released
    /// after one frame.
    /// </summary>
    IEnumerator SetyQuestListCoroutine()
    {
        StartCoroutine(CreateQuestList(true, true));
        SoloManager.Instance.CreateCollider();
        BackButtonManager.Instance.SetEneble(false);
        yield return 0;
        SoloManager.Instance.DestroyCollider();
        BackButtonManager.Instance.SetEneble(true);
    }

    /// <summary>
    /// Ignored while a popup is open. An open drum roll is destroyed first so it does not remain
    /// after the list closes.
    /// </summary>
    public void CloseQuestList()
    {
        if (Solo.SoloData.Instance.ctrlButton.isPopup) return;
        if (SoloObject.Instance.DramRoll != null)
        {
            MonoBehaviourCustom.Destroy(SoloObject.Instance.DramRoll);
            SoloObject.Instance.DramRoll = null;
        }
        StartCoroutine("WaitCloseQuestList");
    }
    
    /// <summary>
    /// Input stays locked while the list animates out for 0.5 seconds. The buttons are then
    /// destroyed, isList is cleared, and the back button returns to MypageBackButton, again passing
    /// the previous CurrentAction before it is replaced.
    /// </summary>
    IEnumerator WaitCloseQuestList()
    {
        Solo.SoloData.Instance.ctrlButton.isButton = true;
        Solo.SoloData.Instance.mode = Solo.SoloData.MODE.TOP;
        Solo.SoloData.Instance.ctrlButton.QuickListAnim.SetBool("ListAnimFlag", false);
        SoloManager.Instance.CreateCollider();

        yield return new WaitForSeconds(0.5f);
        
        SoloObject.Instance.QuestListTabBackButton.SetActive(false);
        SoloManager.Instance.DestroyCollider();
        
        foreach (Transform obj in SoloObject.Instance.QuestListContent.transform)
        {
            GameObject.Destroy(obj.gameObject);
        }
        Solo.SoloData.Instance.isList = false;

        BackButtonManager.Instance.SetEvent(this, Solo.SoloData.Instance.ctrlButton.MypageBackButton, Solo.SoloData.Instance.CurrentAction);
        Solo.SoloData.Instance.CurrentAction = Solo.SoloData.Instance.ctrlButton.MypageBackButton;
        Solo.SoloData.Instance.ctrlButton.isButton = false;
    }

}
