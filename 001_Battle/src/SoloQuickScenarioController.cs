/*
 * Moves the solo map to the player's furthest reached point on normal difficulty, or to the event
 * marker. SetQuickSenario first reloads the world when hard is selected or the shown area is not
 * LastAreaId, polling isStartLoad until loading ends. It then indexes the area's map entries by
 * route id and route number and picks the highest reached facility and route position. Finally it
 * starts a zoom-up whose callback opens the quest selection, battle or treasure step for that
 * entry. SetEventScenario zooms to the marker named "000", switching to area 1 first when the
 * marker is missing.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SoloQuickScenarioController : Singleton<SoloQuickScenarioController>
{
    public IEnumerator SetQuickSenario()
    {
        string dif = "1";
        
        string sAreaId = Solo.SoloData.Instance.CurrentAreaId.ToString();
        
        // fId and sId start at 1 and change only through strict greater-than checks, so they stay
        // 1 unless a higher id qualifies. rId 0 and rNo OPEN are the position used when no reached
        // facility raises fId.
        int fId = 1;
        int sId = 1;
        int rId = 0;
        int rNo = (int)Solo.SoloData.ROOT_NO.OPEN;
        int maxRootNo = 0;
        
        Solo.SoloData.Instance.QuestDifficulty = Solo.SoloData.DIFFICULTY.NORMAL;
        
        // PlayIOAnim(false) and the 0.3 second wait cover the transition. isStartLoad is reset
        // here, and the loop below waits until the world load sets it back to true.
        if (Solo.SoloData.Instance.Difficulty != Solo.SoloData.DIFFICULTY.NORMAL || Solo.SoloData.Instance.CurrentAreaId != Solo.SoloData.Instance.LastAreaId)
        {
            Solo.SoloData.Instance.isStartLoad = false;
            GameSceneManager.Instance.PlayIOAnim(false);

            yield return new WaitForSeconds(0.3f);
            
            Solo.SoloData.Instance.ctrlButton.DegreeNormal.SetActive(true);
            Solo.SoloData.Instance.ctrlButton.DegreeHard.SetActive(false);
            Solo.SoloData.Instance.Difficulty = Solo.SoloData.DIFFICULTY.NORMAL;

            Solo.SoloData.Instance.CurrentAreaId = Solo.SoloData.Instance.LastAreaId;
            SetQuickWorld();

            while (!Solo.SoloData.Instance.isStartLoad)
            {
                yield return 0;
            }
            // sAreaId is refreshed because CurrentAreaId was switched to LastAreaId above.
            sAreaId = Solo.SoloData.Instance.LastAreaId.ToString();
            Solo.SoloData.Instance.ctrlButton.WorldNameText.text = CacheManager.AreaMasterData[Solo.SoloData.Instance.CurrentAreaId.ToString()].name;
        }

        // typeDic indexes every map entry of the area by root_id, then root_no, keeping the first
        // entry per pair. fMapData keeps, for each facility type_id, the route position of its
        // first qualifying map entry.
        Dictionary<int, Dictionary<int, Solo.SoloData.MapTypeData>> typeDic = new Dictionary<int, Dictionary<int, Solo.SoloData.MapTypeData>>();
        Dictionary<int, Solo.SoloData.FacilityMapData> fMapData = new Dictionary<int, Solo.SoloData.FacilityMapData>();

        foreach (KeyValuePair<string, MapDataModel> map in CacheManager.MapMasterData[sAreaId])
        {
            Solo.SoloData.MapTypeData TypeData = new Solo.SoloData.MapTypeData();
            TypeData.type = map.Value.type;
            TypeData.type_id = map.Value.type_id;
            TypeData.id = map.Value.id;
            if(typeDic.ContainsKey(map.Value.root_id))
            {
                if(!typeDic[map.Value.root_id].ContainsKey(map.Value.root_no))
                {
                    typeDic[map.Value.root_id].Add(map.Value.root_no, TypeData);
                }
            }
            else
            {
                Dictionary<int, Solo.SoloData.MapTypeData> dic = new Dictionary<int, Solo.SoloData.MapTypeData>();
                dic.Add(map.Value.root_no, TypeData);
                typeDic.Add(map.Value.root_id, dic);
            }

            // Only facility entries whose unlock quest has a user record and whose route has a
            // user record can become the target.
            if (map.Value.type != (int)Solo.SoloData.UNLOCK_STORY_TYPE.FACILITY) continue;
            
            if (GameDataManager.Instance.userQuestData.GetData(map.Value.unlock_quest_id.ToString(), dif) == null) continue;
                        
            UserMapRoot root = GameDataManager.Instance.userMapRootData.GetData(sAreaId, dif, map.Value.root_id.ToString());
            if(root == null) continue;
            
            if (!fMapData.ContainsKey(map.Value.type_id))
            {
                Solo.SoloData.FacilityMapData fData = new Solo.SoloData.FacilityMapData();
                fData.rootId = map.Value.root_id;
                fData.rootNo = map.Value.root_no;
                fMapData.Add(map.Value.type_id, fData);
            }
            // The facility with the highest type_id wins. rNo is the user's current position on
            // that route, and maxRootNo is the facility's own slot on it.
            if(fId < map.Value.type_id)
            {
                fId = map.Value.type_id;
                rId = map.Value.root_id;
                rNo = System.Convert.ToInt32(root.rootNo);
                maxRootNo = map.Value.root_no;
            }
        }
        
        // Falls back to the facility's own slot when the user's position has no map entry. For
        // example, facility 4 at root_no 5 on route 2 with the user at rootNo 7 gives rNo 7, or 5
        // if route 2 has no entry 7.
        if(!typeDic[rId].ContainsKey(rNo)) rNo = maxRootNo;

        // At a facility position, the latest unlocked facility story takes over. Only stories of
        // facility type count, and only when their unlock quest record has a status other than
        // NONE and their facility is in fMapData. The highest such story id sets sId, fId and the
        // route position.
        if(typeDic[rId][rNo].type == (int)Solo.SoloData.UNLOCK_STORY_TYPE.FACILITY)
        {
            foreach (KeyValuePair<string, FacilityDataModel> facility in CacheManager.FacilityMasterData[sAreaId])
            {
                foreach ( KeyValuePair<string, StoryDataModel> story in CacheManager.StoryMasterData[facility.Key])
                {
                    if(story.Value.type == (int)Solo.SoloData.UNLOCK_STORY_TYPE.FACILITY)
                    {
                        if (GameDataManager.Instance.userQuestData.GetData(story.Value.unlock_quest_id.ToString(), dif) == null) continue;        
                        if (sId < story.Value.id && fMapData.ContainsKey(story.Value.facility_id) && GameDataManager.Instance.userQuestData.GetData(story.Value.unlock_quest_id.ToString(), dif).status != (int)Solo.SoloData.QUEST_STAUTS.NONE)
                        {
                            sId = story.Value.id;
                            fId = story.Value.facility_id;
                            rId = fMapData[fId].rootId;
                            rNo = fMapData[fId].rootNo;
                        }
                    }
                }
            }

            // When present, the player unit is placed on the first child of the target node and
            // its shadow is updated.
            if( SoloObject.Instance.PlayerUnit != null)
            {
                SoloObject.Instance.PlayerUnit.transform.position = SoloObject.Instance.PositionRoot.FindChild(ZalviNixExtensions.Complete(typeDic[rId][rNo].id, 3)).GetChild(0).position;
                SoloInstance.Instance.SetPlayerShadow();
            }

            // WaitZoomUp receives the target node and a callback for the step to open: quest
            // selection here, or the battle or treasure step in the branches below.
            StartCoroutine(Solo.SoloData.Instance.ctrlButton.WaitZoomUp(SoloObject.Instance.PositionRoot.FindChild(ZalviNixExtensions.Complete(typeDic[rId][rNo].id, 3)).gameObject, SoloInstance.Instance.SetSelectQuest));
            Solo.SoloData.Instance.StepType = Solo.SoloData.STEP_TYPE.AREA;
        }
        else if(typeDic[rId][rNo].type == (int)Solo.SoloData.UNLOCK_STORY_TYPE.BATTLE)
        {
            // Stamina cost and zone id come from the battle difficulty master under key "1" for
            // this node's type_id. The quest id is the type_id itself.
            Solo.SoloData.Instance.CostStamina = CacheManager.BattleStepDifficultyMasterData[dif][typeDic[rId][rNo].type_id.ToString()].stamina;
            Solo.SoloData.Instance.CurrentZoneId = CacheManager.BattleStepDifficultyMasterData[dif][typeDic[rId][rNo].type_id.ToString()].id;
            Solo.SoloData.Instance.CurrentQuestId = typeDic[rId][rNo].type_id;
            StartCoroutine(Solo.SoloData.Instance.ctrlButton.WaitZoomUp(SoloObject.Instance.PositionRoot.FindChild(ZalviNixExtensions.Complete(typeDic[rId][rNo].id, 3)).gameObject, Solo.SoloData.Instance.ctrlButton.SetBattleStep));
        }
        else if(typeDic[rId][rNo].type == (int)Solo.SoloData.UNLOCK_STORY_TYPE.TREASURE)
        {
            // The map entry id is used as the zone id, and the animator and GetItemImage object of
            // the node's first child are cached for the treasure step.
            Solo.SoloData.Instance.CurrentZoneId = typeDic[rId][rNo].id;

            GameObject Parent = SoloObject.Instance.PositionRoot.FindChild(ZalviNixExtensions.Complete(typeDic[rId][rNo].id, 3)).gameObject;
            Solo.SoloData.Instance.TresureAnimator = Parent.transform.GetChild(0).GetComponent<Animator>();
            SoloObject.Instance.GetTresureItem = Parent.transform.GetChild(0).FindChild("GetItemImage").gameObject;

            StartCoroutine(Solo.SoloData.Instance.ctrlButton.WaitZoomUp(Parent, Solo.SoloData.Instance.ctrlButton.SetTresureStep));
        }

        // Only the facility branch updates sId, so for battle and treasure positions sId stays 1
        // and fId stays at the highest reached facility.
        Solo.SoloData.Instance.CurrentFacilityId = fId;
        Solo.SoloData.Instance.CurrentStoryId = sId;
    }

    /// <summary>
    /// The right arrow is hidden when CurrentAreaId equals LastAreaId and the left arrow when it is
    /// area 1, before SoloManager.SetWorld is called.
    /// </summary>
    void SetQuickWorld()
    {
        if (Solo.SoloData.Instance.CurrentAreaId == Solo.SoloData.Instance.LastAreaId)
        {
            Solo.SoloData.Instance.ctrlButton.RightButton.gameObject.SetActive(false);
        }
        else
        {
            Solo.SoloData.Instance.ctrlButton.RightButton.gameObject.SetActive(true);
        }

        if (Solo.SoloData.Instance.CurrentAreaId == 1)
        {
            Solo.SoloData.Instance.ctrlButton.LeftButton.gameObject.SetActive(false);
        }
        else
        {
            Solo.SoloData.Instance.ctrlButton.LeftButton.gameObject.SetActive(true);
        }
        SoloManager.Instance.SetWorld();
    }

    public void SetEventScenario(int event_id)
    {
        StartCoroutine(SetEventScenarioCoroutine(event_id));
    }

    /// <summary>
    /// If the marker is missing and the area is not 1, the world is switched to area 1 with the
    /// same transition and isStartLoad polling as SetQuickSenario. The coroutine then restarts
    /// itself to look for the marker again. If the marker is still missing in area 1, it ends
    /// without action.
    /// </summary>
    IEnumerator SetEventScenarioCoroutine(int event_id)
    {
        Transform eventTr = SoloObject.Instance.PositionRoot.FindChild("000");
        
        if( eventTr == null)
        {
            if (Solo.SoloData.Instance.CurrentAreaId != 1)
            {
                Solo.SoloData.Instance.CurrentAreaId = 1;
                Solo.SoloData.Instance.QuestDifficulty = Solo.SoloData.DIFFICULTY.NORMAL;
                Solo.SoloData.Instance.isStartLoad = false;
                GameSceneManager.Instance.PlayIOAnim(false);

                yield return new WaitForSeconds(0.3f);
                
                Solo.SoloData.Instance.Difficulty = Solo.SoloData.DIFFICULTY.NORMAL;
                SetQuickWorld();

                while (!Solo.SoloData.Instance.isStartLoad)
                {
                    yield return 0;
                }
                Solo.SoloData.Instance.ctrlButton.WorldNameText.text = CacheManager.AreaMasterData[Solo.SoloData.Instance.CurrentAreaId.ToString()].name;
                StartCoroutine(SetEventScenarioCoroutine(event_id)); 
            }
            yield break;
        }
        
        if( SoloObject.Instance.PlayerUnit != null)
        {
            SoloObject.Instance.PlayerUnit.transform.position = eventTr.GetChild(0).position;
            SoloInstance.Instance.SetPlayerShadow();
        }

        // Facility id 0 and isSoloEvent set the selection up as an event, with event_id as the
        // story id, before SetSelectQuest runs as the zoom callback.
        Solo.SoloData.Instance.CurrentFacilityId = 0;
        Solo.SoloData.Instance.CurrentStoryId = event_id;
        Solo.SoloData.Instance.isSoloEvent = true;

        StartCoroutine(Solo.SoloData.Instance.ctrlButton.WaitZoomUp(eventTr.gameObject, SoloInstance.Instance.SetSelectQuest));
        Solo.SoloData.Instance.StepType = Solo.SoloData.STEP_TYPE.AREA;
    }
}
