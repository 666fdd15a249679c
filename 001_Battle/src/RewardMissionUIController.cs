/*
 * Builds the list of mission reward rows. Init stores the parent mission UI and starts a coroutine
 * that disables the back button, waits 0.2 seconds, runs SetReward and re-enables the back button.
 * SetReward destroys the old rows, gathers entries from mission master and player data through
 * VisibleFlgCheck, and orders them with SortList. It then instantiates one row per entry under
 * rewardContent and saves the gathered ids. The ids saved on the previous run decide which rows
 * are marked new, and baseObjDic maps each mission id to its row for CheckIconImage and
 * DestroyList.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class RewardMissionUIController : MonoBehaviourCustom {

	/// <summary>
	/// Maps a mission id to its row; only the first row built for an id is stored here.
	/// </summary>
	private Dictionary<long, GameObject> baseObjDic = new Dictionary<long, GameObject>();

	private bool isSetUpEnd;
    private bool isSetRewarded;
	public GameObject rewardContent;

	private List<MissionUIData> rewardDataList = new List<MissionUIData>();
	private MissionUIController ctrlMissionUI;

	private int balloonNum;

	public void Init ( MissionUIController _ctrlMissionUI ) {
		ctrlMissionUI = _ctrlMissionUI;
		balloonNum = Singleton<GameDataManager>.Instance.missionData.rewardCompCount;
		StartCoroutine( SetupCoroutine() );
    }

	/*
	 * ミッション内のリストを削除する
	 */
	public void DestroyList() {
		foreach( GameObject item in baseObjDic.Values) {
			Destroy(item);
		}
		baseObjDic.Clear();
	}

    //処理の終わりを待つ
    IEnumerator SetupCoroutine()
    {
        // Back navigation is re-enabled only after SetReward returns, which also happens when
        // SetReward stops early because rewardContent is gone.
        Singleton<BackButtonManager>.Instance.SetEneble(false);

        yield return new WaitForSeconds(0.2f);

        //リストを獲得
        yield return StartCoroutine( SetReward() );

        isSetUpEnd = true;
        Singleton<BackButtonManager>.Instance.SetEneble(true);
    }

    /*
     * スタンプイメージの反転チェック
     */
    private void CheckIconImage( MissionUIData data ) {
		// Throws KeyNotFoundException when no row exists for data.id, so this only works after
		// SetReward has built that row.
		MissionBaseUIController baseCtrl = baseObjDic[data.id].GetComponent<MissionBaseUIController>();
		baseCtrl.SetIcon(data);
	}

    /*
     * 「状態が報酬終了」のリスト（報酬獲得済みリスト）を獲得
     */
    public IEnumerator SetReward()
    {
        // Stays false if the loop below stops early, since it is set only after saving.
        isSetRewarded = false;
        foreach (GameObject item in baseObjDic.Values)
        {
            Destroy(item);
        }
        baseObjDic.Clear();
        rewardDataList.Clear();

        // 保存されたリワードデータの取得
        RewardStorage rewardSto = new RewardStorage();
        // These ids from the last save mark rows as new; SaveStorage overwrites them once this
        // run's rows are built.
        Storage.Load( rewardSto, "RewardStorage");
        rewardSto.CheckMaster();

		// Collects missions flagged -1 first and then those flagged 0, so their entries sit in
		// that order in rewardDataList before sorting.
		VisibleFlgCheck(-1, rewardDataList);
		VisibleFlgCheck(0, rewardDataList);

        List<MissionUIData> drawList = SortList(rewardDataList, rewardSto);

        List<MissionUIData> allList = drawList;

        int i = 0;
		foreach(MissionUIData data in allList) {

            // A destroyed rewardContent ends the coroutine here, and nothing is saved.
            if (!rewardContent)
            {
                yield break;
            }
            MissionUIData missionUIData = data;

            GameObject obj = Instantiate(SingletonMonoBehaviour<MypageObject>.Instance.MissionBasePopup) as GameObject;
            obj.name = baseObjDic.Count.ToString();
            obj.transform.SetParent(rewardContent.transform);
            obj.transform.localScale = Vector3.one;
            obj.transform.localPosition = Vector3.zero;
            if (!baseObjDic.ContainsKey(missionUIData.id))
            {
                baseObjDic.Add(missionUIData.id, obj);
            }

            MissionBaseUIController ctrlBase = obj.GetComponent<MissionBaseUIController>();

            bool isNew = !rewardSto.idList.Contains(data.id);

            ctrlBase.Setup(ctrlMissionUI, data, isNew);
            // i starts at 0, so rows 0, 5, 10 and so on each end a frame, which spreads a long
            // list over several frames.
            if (i % 5 == 0)
            {
                yield return null;
            }
            i++;
		}
		SaveStorage();
        yield return null;
        isSetRewarded = true;
    }

    /// <summary>
    /// ミッションマスターの並び順と現在の達成度の順で並び替える
    /// </summary>
    private List<MissionUIData> SortList( List<MissionUIData> list, RewardStorage rewardStrage ) {
		// Drops entries with id 0 and orders the rest by ascending id; where later keys tie, this
		// order survives, because OrderByDescending is stable.
		List<MissionUIData> sortAchievAllList = list.Where(x => x.id != 0 ).Select(d => new { d }).OrderBy(x => x.d.id).Select(x => x.d).ToList();
		List<MissionUIData> sortProgresList = sortAchievAllList.Where( x => x.status != 2 ).Select(d => new { d }).OrderByDescending(x => {
			// The progress key is the raw num for missions with no target or of the TWITTER and
			// tutorial types, 0.99 for ACHIEVEMENT_END, and num / maxNum otherwise. For example,
			// "3" of "4" gives 0.75, which sorts after an ended mission at 0.99. A non-numeric
			// string makes Convert.ToSingle throw FormatException.
			if (string.IsNullOrEmpty(x.d.maxNum) || x.d.maxNum == "0" || x.d.AchievementType == (int)ACHIEVEMENT_TYPE.TWITTER || x.d.AchievementType == (int)ACHIEVEMENT_TYPE.TUTORIAL2BTN || x.d.AchievementType == (int)ACHIEVEMENT_TYPE.TUTORIAL)
			{
				return Convert.ToSingle(x.d.num);
			}
			else if (x.d.status == (int)MISSION_STATUS.ACHIEVEMENT_END)
			{
				return 0.99f;
			}
			else if (x.d.maxNum != "0")
			{
				return Convert.ToSingle(x.d.num) / Convert.ToSingle(x.d.maxNum);
			}
			return 1f;
		}
		).Select(x => x.d).ToList();
		// REWARD entries go to receiveDataList, displayOrder -1 goes to B, and a zero or empty num
		// goes to C unless the type is SUZUKI_TALK; the rest go to A. A and C are then each split
		// by displayOrder 0 versus any other value.
		List<MissionUIData> lockDataSortA = new List<MissionUIData>();
		List<MissionUIData> lockDataSortC = new List<MissionUIData>();
		List<MissionUIData> lockDataSortB = new List<MissionUIData>();
		List<MissionUIData> receiveDataList = new List<MissionUIData>();
		foreach ( MissionUIData item in sortProgresList )
		{
            if ( item.status == (int)MISSION_STATUS.REWARD)
            {
                receiveDataList.Add(item);
            }
            else if (item.displayOrder == -1)
            {
                lockDataSortB.Add(item);
            }
            else 
			{
                if ( string.IsNullOrEmpty(item.num) || item.num == "0" )
                {
                    if (item.AchievementType != (int)ACHIEVEMENT_TYPE.SUZUKI_TALK)
                    {
                        lockDataSortC.Add(item);
                        continue;
                    }
                }
				lockDataSortA.Add(item);
			}
		}
		List<MissionUIData> lockDataSort1A = new List<MissionUIData>();
		List<MissionUIData> lockDataSort2A = new List<MissionUIData>();
		foreach (MissionUIData item in lockDataSortA)
		{
			if ( item.displayOrder == 0)
			{
				lockDataSort1A.Add(item);
			}
			else
			{
				lockDataSort2A.Add(item);
			}
		}
		List<MissionUIData> lockDataSort1C = new List<MissionUIData>();
		List<MissionUIData> lockDataSort2C = new List<MissionUIData>();
		foreach (MissionUIData item in lockDataSortC)
		{
			if (item.displayOrder == 0)
			{
				lockDataSort1C.Add(item);
			}
			else
			{
				lockDataSort2C.Add(item);
			}
		}
		// Final order is REWARD, then displayOrder -1, A non-zero, A zero, C non-zero and C zero,
		// with each bucket keeping the progress order.
		List<MissionUIData> returnList = new List<MissionUIData>();
		for (int i = 0; i < receiveDataList.Count; i++)
		{
			returnList.Add(receiveDataList[i]);
		}
		for (int i = 0; i < lockDataSortB.Count; i++)
		{
			returnList.Add(lockDataSortB[i]);
		}
		for (int i = 0; i < lockDataSort2A.Count; i++)
		{
			returnList.Add(lockDataSort2A[i]);
		}
		for (int i = 0; i < lockDataSort1A.Count; i++)
		{
			returnList.Add(lockDataSort1A[i]);
		}
		for (int i = 0; i < lockDataSort2C.Count; i++)
		{
			returnList.Add(lockDataSort2C[i]);
		}
		for (int i = 0; i < lockDataSort1C.Count; i++)
		{
			returnList.Add(lockDataSort1C[i]);
		}
		return returnList;
	}
    /*
     * 保存
     */
    public void SaveStorage()
    {
        // The saved object holds only the ids of the current rewardDataList, built fresh here.
        RewardStorage rewardSto = new RewardStorage();
		foreach ( MissionUIData data in rewardDataList)
		{
			rewardSto.idList.Add(data.id);
		}
        Storage.Save( rewardSto, "RewardStorage" );
    }
	/*
	 * ミッションが
	 * 	常時 VISIBLE_FLAG = 0
	 * 	一時 VISIBLE_FLAG = FLAG ID
	 */
	void VisibleFlgCheck(long id, List<MissionUIData> list) {
		bool status = false;
		foreach (string key in CacheManager.MissionMasterData.Keys)
		{
			status = false;
			if (CacheManager.MissionMasterData[key].visible_flag != id) continue;
			// status records whether the player data has this master entry's mission.
			foreach (MissionData data in Singleton<GameDataManager>.Instance.missionData.Data.Value)
			{
				if (CacheManager.MissionMasterData[key].id != data.id) continue;
				if ( data.status == (int)MISSION_STATUS.REWARD || data.status == (int)MISSION_STATUS.ACHIEVEMENT_END )
				{
					list.Add(GetMissionData( data.id, data.num, MISSION_TYPE.REWARD, (MISSION_STATUS)data.status ));
					// Each listed reward or ended mission recurses on the missions whose
					// visible_flag is its id, and appends them right after it.
					VisibleFlgCheck(data.id, list);
				}
				else if (data.status == (int)MISSION_STATUS.NOT_ACHIEVEMENT && id != -1)
				{
					// Unachieved missions are added only when id is not -1.
					list.Add(GetMissionData(data.id, data.num, MISSION_TYPE.REWARD, (MISSION_STATUS)data.status));
				}
				status = true;
			}
			if (status)
			{
				continue;
			}
			else if (id != -1)
			{
				// A mission with no player record is added as unachieved with progress 0, again
				// not under -1.
				list.Add(GetMissionData(CacheManager.MissionMasterData[key].id, 0, MISSION_TYPE.REWARD, MISSION_STATUS.NOT_ACHIEVEMENT ));
			}
		}
	}

    /*
     * ミッションデータの獲得
     */
    private MissionUIData GetMissionData(int id, int num, MISSION_TYPE type, MISSION_STATUS status)
    {
        // Negative statuses return null instead of an entry.
        if ((int)status < 0)
        {
            return null;
        }

        // Each master lookup keys on id.ToString() and throws KeyNotFoundException for an id
        // missing from the master.
        MissionUIData missionUIdata = new MissionUIData
        {
            MissionType = (int)type,
            id = id,
            missionName = CacheManager.MissionMasterData[id.ToString()].title,
            missionDescription = CacheManager.MissionMasterData[id.ToString()].comment,
            displayOrder = CacheManager.MissionMasterData[id.ToString()].display_order,
            status = (int)status,
            AchievementType = CacheManager.MissionMasterData[id.ToString()].type,
            num = num.ToString(),
            maxNum = CacheManager.MissionMasterData[id.ToString()].value2,
            schemeStr = CacheManager.MissionMasterData[id.ToString()].value3
        };
        return missionUIdata;
    }
}
