/*
 * Sorts lists of owned accessories in place by rarity, rank, creation time or equip status, and
 * stores the chosen sort type in PlayerPrefs. Sort(int, List) picks one comparer, or EquipUpper,
 * from the stored int. The job-filtered Sort overload first has JobSort move entries whose job
 * flag is false into a second list. It then sorts both lists with the same type, marks the moved
 * entries isLimit and appends them after the kept ones. JobSort writes derived group flags back
 * into the caller's dictionary, so the dictionary is changed by the call.
 */
using System;
using System.Linq;
using System.Collections.Generic;

public static class AccessorySort {

    /// <summary>
    /// Copy of an accessory with display flags; isLimit is set true by the filtered Sort for
    /// entries moved out by JobSort.
    /// </summary>
    public class Result : UserAccessoryData
    {
        public bool isLimit;
        public bool isNotRemove;

        public Result(UserAccessoryData data)
        {
            // Copy assigns accessory_id through its setter, so accessoryDM is resolved here as
            // well.
            this.Copy(data);
            this.isLimit = false;
        }
    }

    /// <summary>
    /// Higher rarity first, then higher rank, then ascending accessory_id; rarity 5 vs 3 gives 3 -
    /// 5 = -2, so a comes first.
    /// </summary>
    public static int RarityUpper(UserAccessoryData a, UserAccessoryData b)
    {
        if (a.accessoryDM.rarity == b.accessoryDM.rarity)
        {
            if (a.rank == b.rank)
            {
                return a.accessory_id - b.accessory_id;
            }
            else
            {
                return b.rank - a.rank;
            }
        }
        else
        {
            return b.accessoryDM.rarity - a.accessoryDM.rarity;
        }
    }

    /// <summary>
    /// Same keys as RarityUpper with rank checked before rarity.
    /// </summary>
    public static int LevelUpper(UserAccessoryData a, UserAccessoryData b)
    {
        if (a.rank == b.rank)
        {
            if (a.accessoryDM.rarity == b.accessoryDM.rarity)
            {
                return a.accessory_id - b.accessory_id;
            }
            else
            {
                return b.accessoryDM.rarity - a.accessoryDM.rarity;
            }
        }
        else
        {
            return b.rank - a.rank;
        }
    }
    /// <summary>
    /// Orders by creation time, oldest first. Equal times return 0.
    /// </summary>
    public static int GetUpper(UserAccessoryData a, UserAccessoryData b)
    {
        DateTime a_created_time = DateTime.Parse(a.createdTime);
        DateTime b_created_time = DateTime.Parse(b.createdTime);

        if(a_created_time == b_created_time)
        {
            return 0;
        }
        else
        {
            // The seconds value is truncated to int, so two times less than one second apart give
            // 0 and count as equal.
            return (int)(a_created_time - b_created_time).TotalSeconds;
        }
    }

    /// <summary>
    /// 装着状況でソート
    /// </summary>
    public static void EquipUpper(List<UserAccessoryData> userAccessory)
    {
        
        // Ids in a unit's first accessory slot, where 0 means the slot is empty; these are
        // compared with the owned accessory id, not accessory_id.
        var equipUnitDic = Singleton<GameDataManager>.Instance.userUnitData.Data.Where(x => x.Value.accessories_id != 0).Select(x => x.Value.accessories_id).ToList();

        // Second-slot ids are added unless the first-slot list already holds them.
        equipUnitDic.AddRange(Singleton<GameDataManager>.Instance.userUnitData.Data.Where(x => x.Value.accessories_id_2 != 0 && !equipUnitDic.Contains(x.Value.accessories_id_2)).Select(x => x.Value.accessories_id_2).ToList());


        // Splits the list into equipped and unequipped entries, each sorted by RarityUpper, so
        // equipped ones come first.
        var equipAccessoryDatas = userAccessory.FindAll(x => equipUnitDic.Contains(x.id));

        var noEquipAccessoryDatas = userAccessory.FindAll(x => !equipUnitDic.Contains(x.id));

        equipAccessoryDatas.Sort(RarityUpper);
        noEquipAccessoryDatas.Sort(RarityUpper);

        // Refills the caller's list so the new order is seen through the same reference.
        userAccessory.Clear();
        userAccessory.AddRange(equipAccessoryDatas);
        userAccessory.AddRange(noEquipAccessoryDatas);
    }

    /// <summary>
    /// ソートのデフォルトタイプを保存
    /// </summary>
    public static void SaveSortDefaultType(AccessorySortType sortType)
    {
        UnityEngine.PlayerPrefs.SetInt("AccessorySortDefault", (int)sortType);
    }

    /// <summary>
    /// ソートのデフォルトタイプを取得
    /// </summary>
    public static int LoadSortDefaultType()
    {
        // Returns 0 when no value has been saved.
        return UnityEngine.PlayerPrefs.GetInt("AccessorySortDefault", 0);
    }

    public static void DeleteSortDefaultType()
    {
        UnityEngine.PlayerPrefs.DeleteKey("AccessorySortDefault");
    }


    /// <summary>
    /// ソートタイプで並べ替える
    /// </summary>
    public static void Sort(int sortType, List<UserAccessoryData> userAccessory)
    {
        // A sortType matching none of the four cases leaves the list unchanged.
        if (sortType == (int)AccessorySortType.RarityUp)
        {
            userAccessory.Sort(RarityUpper);
        }
        else if(sortType == (int)AccessorySortType.LevelUp)
        {
            userAccessory.Sort(LevelUpper);
        }
        else if(sortType == (int)AccessorySortType.EquipUp)
        {
            EquipUpper(userAccessory);
        }
        else if(sortType == (int)AccessorySortType.GetUp)
        {
            userAccessory.Sort(GetUpper);
        }
    }

    /// <summary>
    /// 絞り込みを行った状態でソートする
    /// </summary>
    public static void JobSort(Dictionary<AccessoryJob, bool> jobSortDic, ref List<Result> result, ref List<Result> outJobList)
    {
        // Each group flag is overwritten with the OR of its two member jobs, so groups follow
        // their members; a missing member key throws KeyNotFoundException.
        jobSortDic[AccessoryJob.LightWarrior] = jobSortDic[AccessoryJob.Swordman] || jobSortDic[AccessoryJob.Thief];
        jobSortDic[AccessoryJob.HeavyWarrior] = jobSortDic[AccessoryJob.Warrior] || jobSortDic[AccessoryJob.Berserker];
        jobSortDic[AccessoryJob.Shield] = jobSortDic[AccessoryJob.Shielder] || jobSortDic[AccessoryJob.Tanker];
        jobSortDic[AccessoryJob.Ranged] = jobSortDic[AccessoryJob.Archer] || jobSortDic[AccessoryJob.Ranger];
        jobSortDic[AccessoryJob.Magicians] = jobSortDic[AccessoryJob.Magician] || jobSortDic[AccessoryJob.Healer];

        foreach (var buf in jobSortDic)
        {
            // Every entry whose job code equals a false key moves from result to outJobList,
            // including Comon if that key is present and false.
            if (!buf.Value)
            {
                outJobList.AddRange(new List<Result>(result.FindAll(x => ((int)buf.Key == x.accessoryDM.job))));
                result.RemoveAll(x => ((int)buf.Key == x.accessoryDM.job));
            }
        }
    }

    public static List<Result> Sort(int sortType, Dictionary<AccessoryJob, bool> jobSortDic, ref List<Result> result)
    {
        var outJobList = new List<Result>();

        JobSort(jobSortDic, ref result, ref outJobList);

        // Upcast so the base-type Sort can be reused; the sorts only reorder the same objects, so
        // the later cast back to Result succeeds.
        var buf = result.ConvertAll(x => x as UserAccessoryData);
        Sort(sortType, buf);
        result = buf.ConvertAll(x => (Result)x);

        outJobList.ForEach( x => x.isLimit = true);
        buf = outJobList.ConvertAll(x => x as UserAccessoryData);
        Sort(sortType, buf);
        outJobList = buf.ConvertAll(x => (Result)x);

        // Filtered-out entries end up after all allowed entries, each group in its own sorted
        // order.
        result.AddRange(outJobList);

        return result;

    }
}
