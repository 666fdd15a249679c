/*
 * Builds the event mission list popup for one raid flag and event id. Init stores that filter,
 * wires the close button, builds the rows and registers the back button handler. InitList destroys
 * any existing rows and selects the master entries that match the filter. VisibleFlgCheck then
 * decides from the saved event mission data which entries the player can see, Sort orders them,
 * and one EventMissionUIBase row per entry is created under content. objDic holds the created rows
 * so the next InitList can destroy them.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.UI;
using UniRx;

public class EventMissionUIController : MonoBehaviourCustom
{
    [SerializeField]
    GameObject content;
    [SerializeField]
    GameObject missionBasePref;
    [SerializeField]
    Button CloseButton;
    [SerializeField]
    Animator anim;

    int raidFlg;
    int eventId;

    List<GameObject> objDic = new List<GameObject>();

    public void Init(int _raidFlg, int _eventId)
    {
        raidFlg = _raidFlg;
        eventId = _eventId;

        ctrlCloseButton();
		InitList();

        Singleton<BackButtonManager>.Instance.SetEvent (this, CloseAction);
    }

    public void InitList()
    {
        // Old rows are cleared before the empty check, so an empty master table leaves the list
        // empty.
        ClearObjList();
        var eventMissionMasterDic = CacheManager.EventMissionMasterData;

        if (eventMissionMasterDic.Count == 0)
            return;

		var dataList = GetEventMissionDic (raidFlg, eventId, eventMissionMasterDic);
		var sortData = Sort (dataList);
		for (int i = 0; i < sortData.Count; i++)
        {
            MakeMissionBase(sortData[i]);
        }
    }

    List<MissionUIData> Sort(List<MissionUIData> dataList)
    {
        // 0は進捗で未達→達成→完了の順
        List<MissionUIData> dataList2 = dataList.Select(d => new { d }).OrderByDescending(x =>
            {
                // This is a descending key. Missions with no countable progress sort by num
                // itself. Status 1 gets 2 and sorts above any ratio below 2, and status 2 gets -1
                // and sorts last. Others sort by num/maxNum, so "3"/"10" gives 0.3.
                // OrderByDescending is stable, so equal keys keep the order built by
                // VisibleFlgCheck.
                if (string.IsNullOrEmpty(x.d.maxNum) || x.d.maxNum == "0"
                    || x.d.AchievementType == GlobalDefine.AchievementMissionType.ADDICT_FRIENT
                    || x.d.AchievementType == GlobalDefine.AchievementMissionType.SEARCH_FRIENT
                    || x.d.AchievementType == GlobalDefine.AchievementMissionType.LINEGIFT_EVENT)
                {
                    return System.Convert.ToSingle(x.d.num);
                }
                else if (x.d.status == 2)
                {
                    return -1;
                }
                else if (x.d.status == 1)
                {
                    return 2;
                }
                else if (x.d.maxNum != "0")
                {
                    return System.Convert.ToSingle(x.d.num) / System.Convert.ToSingle(x.d.maxNum);
                }
                return 1;
            }
        ).Select(x => x.d).ToList();

        return dataList2;
    }

    void MakeMissionBase(MissionUIData data)
    {
		var obj = Instantiate (missionBasePref);
        obj.transform.SetParent (content.transform);
		Singleton<GameUIManager>.Instance.InitRectTransform(obj);
        // Each row is named by its mission id.
        obj.name = data.id.ToString();

        var ctrl = obj.GetComponent<EventMissionUIBase> ();
        ctrl.Init (this, data);

        // Tracked so ClearObjList can destroy the row on the next rebuild.
        objDic.Add(obj);
    }

    void ClearObjList()
    {
        for (int i = 0; i < objDic.Count; i++)
        {
            Destroy(objDic[i]);
            objDic[i] = null;
        }

        objDic.Clear();
    }

    List<MissionUIData> GetEventMissionDic(int raidFlg, int eventId, Dictionary<string, EventMissionDataModel> dic)
    {
        // Keeps only the entries that match both raid_flag and event_id.
        var targetDic = dic.Where(x =>
        {
            if (x.Value.raid_flag == raidFlg && x.Value.event_id == eventId)
                return true;
            return false;
        }
        ).Select(x => x.Value).ToList();

        List < MissionUIData > list = new List<MissionUIData> ();
        // Roots with visible_flag -1 go first, each followed by the missions it reveals; entries
        // with visible_flag 0 come after and are always listed.
        VisibleFlgCheck (-1, raidFlg, eventId, list, targetDic);
        VisibleFlgCheck (0, raidFlg, eventId, list, targetDic);

        return list;
    }

    /// <summary>
    /// visible_flag links a mission to the mission that reveals it. For each master entry whose
    /// visible_flag equals id, the saved record with the same id decides the outcome. ACHIEVEMENT
    /// or RECEIVED adds the entry and recurses with its id to reveal its followers. NOT_ACHIEVEMENT
    /// adds it only when id is not -1. Without a saved record, the entry is added as
    /// NOT_ACHIEVEMENT with count 0, again only when id is not -1. For example, if root A (-1) is
    /// achieved and B has visible_flag A with no record, A is added, then B with 0.
    /// </summary>
    void VisibleFlgCheck(long id, int raidFlg, int eventId, List<MissionUIData> list, List<EventMissionDataModel> masterList)
    {
        var flg = false;
        foreach (var m in masterList)
        {
            flg = false;
            if (m.visible_flag != id)
                continue;

            foreach (var d in Singleton<GameDataManager>.Instance.missionData.eventData.Values)
            {
                if (m.id != d.id)
                    continue;

                if (d.status == (int)MISSION_STATUS.ACHIEVEMENT || d.status == (int)MISSION_STATUS.RECEIVED)
                {
                    list.Add(GetMissionData(d.id, d.num, MISSION_TYPE.EVENT, (MISSION_STATUS)d.status));
                    VisibleFlgCheck(d.id, raidFlg, eventId, list, masterList);
                }
                else if(d.status == (int)MISSION_STATUS.NOT_ACHIEVEMENT && id != -1)
                {
                    list.Add(GetMissionData(d.id, d.num, MISSION_TYPE.EVENT, (MISSION_STATUS)d.status));
                }

                // Set for any matching record, even one that was not added, so no placeholder is
                // created for that entry.
                flg = true;
            }

            if (flg)
                continue;

            if(id != -1)
                list.Add(GetMissionData(m.id, 0, MISSION_TYPE.EVENT, MISSION_STATUS.NOT_ACHIEVEMENT));
        }
    }

    MissionUIData GetMissionData(int id, int num, MISSION_TYPE type, MISSION_STATUS status)
    {
        // A negative status yields null, which EventMissionUIBase.Init ignores.
        if ((int)status < 0)
            return null;

        // Every text and type field comes from the master entry, so a missing id throws here; num
        // is the only value taken from the saved data.
        var data = new MissionUIData()
        {
            MissionType = (int)type,
            id = id,
            missionName = CacheManager.EventMissionMasterData[id.ToString()].title,
            missionDescription = CacheManager.EventMissionMasterData[id.ToString()].comment,
            status = (int)status,
            AchievementType = CacheManager.EventMissionMasterData[id.ToString()].type,
            num = num.ToString(),
            maxNum = CacheManager.EventMissionMasterData[id.ToString()].value2,
            schemeStr = CacheManager.EventMissionMasterData[id.ToString()].value3,
            index = CacheManager.EventMissionMasterData[id.ToString()].index
        };

        return data;
    }

    void ctrlCloseButton()
	{
		// Unlike the close buttons of the row popups, this subscription has no First(), and clicks
		// pass only when IsButtonPushOk allows them.
		CloseButton.OnClickAsObservable().Where(_=>Singleton<GameUIManager>.Instance.IsButtonPushOk()).Subscribe(_=>
		{
			CloseAction();
        }).AddTo(this);
    }

    void CloseAction()
    {
        // The popup is destroyed in the callback after its close animation.
        Singleton<GameUIManager>.Instance.ctrlPopup.DeletePopupAfterAnim(anim, ()=>
		{
            Destroy(gameObject);
		});
	}
}
