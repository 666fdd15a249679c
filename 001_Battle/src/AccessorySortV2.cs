/*
 * Sorts and filters a player's accessory list for several screens and stores the chosen sort and
 * filter settings in PlayerPrefs. The filtering Sort overloads and SortFromUnitDetail first move
 * accessories whose category or job filter is off out of the working list into a separate list.
 * They then sort the kept part and the moved-out part separately with the same comparer or
 * equipped-first rule. The moved-out entries are flagged with isLimit and appended after the kept
 * ones. The equipped-first ordering reads every unit's accessory slots from GameDataManager.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

public static class AccessorySortV2
{
    /// <summary>
    /// レア度高い順比較関数
    /// </summary>
    public static int RarityUpper(UserAccessoryData a, UserAccessoryData b)
    {
        if (a.accessoryDM.rarity == b.accessoryDM.rarity)
        {
            if (a.rank == b.rank)
            {
                return a.accessory_id - b.accessory_id;
            }

            return b.rank - a.rank;
        }

        return b.accessoryDM.rarity - a.accessoryDM.rarity;
    }

    /// <summary>
    /// レベル高い順比較関数
    /// </summary>
    public static int LevelUpper(UserAccessoryData a, UserAccessoryData b)
    {
        if (a.rank == b.rank)
        {
            if (a.accessoryDM.rarity == b.accessoryDM.rarity)
            {
                return a.accessory_id - b.accessory_id;
            }

            return b.accessoryDM.rarity - a.accessoryDM.rarity;
        }

        return b.rank - a.rank;
    }

    /// <summary>
    /// 入手順比較関数
    /// </summary>
    public static int GetUpper(UserAccessoryData a, UserAccessoryData b)
    {
        return (int)(b.id - a.id);
    }

    //装備中比較関数
    public static void EquipUpper(List<UserAccessoryData> userAccessory)
    {
        // A zero in a slot means nothing is fitted, so those slots are skipped; ids from the first
        // slot of every unit are collected.
        List<long> equipUnitDic = GameDataManager.Instance.userUnitData.Data
            .Where(x => x.Value.accessories_id != 0)
            .Select(x => x.Value.accessories_id).ToList();

        // Second-slot ids are added only when not already collected from a first slot.
        equipUnitDic.AddRange(GameDataManager.Instance.userUnitData.Data
            .Where(x => x.Value.accessories_id_2 != 0)
            .Where(x => !equipUnitDic.Contains(x.Value.accessories_id_2))
            .Select(x => x.Value.accessories_id_2).ToList());

        // FindAll builds new lists, so clearing the caller's list afterwards does not lose these
        // elements.
        List<UserAccessoryData> _equipList = userAccessory.FindAll(x => equipUnitDic.Contains(x.id));
        List<UserAccessoryData> _unequipList = userAccessory.FindAll(x => equipUnitDic.Contains(x.id) == false);

        _equipList.Sort(RarityUpper);
        _unequipList.Sort(RarityUpper);

        // The caller's list object is reused, so anyone holding a reference sees the new order.
        userAccessory.Clear();
        userAccessory.AddRange(_equipList);
        userAccessory.AddRange(_unequipList);
    }

    public static void SaveSortDefaultType(AccessorySortType sortType)
    {
        // The enum is stored as its integer value; LoadSortDefaultType returns 0 when the key has
        // never been set.
        PlayerPrefs.SetInt("AccessorySortDefault", (int)sortType);
    }

    public static int LoadSortDefaultType()
    {
        return PlayerPrefs.GetInt("AccessorySortDefault", 0);
    }

    public static void DeleteSortDefaultType()
    {
        PlayerPrefs.DeleteKey("AccessorySortDefault");
    }

    //職業条件を保存する関数
    public static void SaveJobSort(Dictionary<AccessoryJob, bool> jobSortDic)
    {
        // Writes the flag values only, without keys, as comma-separated "True"/"False" text in the
        // dictionary's enumeration order, for example "True,False,True". A reader must rebuild the
        // keys in that same order. An empty dictionary stores an empty string.
        string saveString = string.Empty;
        foreach (bool item in jobSortDic.Values)
        {
            if (saveString == string.Empty)
            {
                saveString = item.ToString();
            }
            else
            {
                saveString += "," + item.ToString();
            }
        }

        PlayerPrefs.SetString("AccessoryJobSort", saveString);
    }

    //職業条件を読み込む関数
    public static string LoadJobSort()
    {
        // Returns the raw stored text; an empty string means nothing was saved, and splitting it
        // back into flags is left to the caller.
        if (PlayerPrefs.HasKey("AccessoryJobSort"))
        {
            return PlayerPrefs.GetString("AccessoryJobSort");
        }
        return string.Empty;
    }

    public static void DeleteJobSort()
    {
        if (PlayerPrefs.HasKey("AccessoryJobSort"))
        {
            PlayerPrefs.DeleteKey("AccessoryJobSort");
        }
    }

    /// <summary>
    /// アクセサリーのカテゴリー条件情報を保存する関数
    /// </summary>
    /// <param name="CategorySortDic">カテゴリー情報</param>
    public static void SaveAcceCategorySort(Dictionary<AccessoryCategory, bool> CategorySortDic)
    {
        // Same encoding as SaveJobSort: values only, comma-joined in enumeration order, under a
        // separate key.
        string saveString = string.Empty;
        foreach (bool item in CategorySortDic.Values)
        {
            if (saveString == string.Empty)
            {
                saveString = item.ToString();
            }
            else
            {
                saveString += "," + item.ToString();
            }
        }

        PlayerPrefs.SetString("AcceCategorySort", saveString);
    }

    /// <summary>
    /// アクセサリーのカテゴリー条件情報を読み込む関数
    /// </summary>
    /// <returns></returns>
    public static string LoadAcceCategorySort()
    {
        if (PlayerPrefs.HasKey("AcceCategorySort"))
        {
            return PlayerPrefs.GetString("AcceCategorySort");
        }
        return string.Empty;
    }

    /// <summary>
    /// アクセサリーのカテゴリー条件情報を削除する関数
    /// </summary>
    public static void DeleteAcceCategorySort()
    {
        if (PlayerPrefs.HasKey("AcceCategorySort"))
        {
            PlayerPrefs.DeleteKey("AcceCategorySort");
        }
    }

    /// <summary>
    /// Sorts in place by screen type; a sortType outside 0 to 3 leaves the list order unchanged.
    /// </summary>
    public static void Sort(int sortType, List<UserAccessoryData> userAccessory)
    {
        switch (sortType)
        {
            // 0: アクセサリー強化画面

            case 0:
                userAccessory.Sort(RarityUpper);
                break;

            // 1: ユーザーユニット情報

            case 1:
                userAccessory.Sort(LevelUpper);
                break;

            // 2: ユニットメイン画面

            case 2:
                EquipUpper(userAccessory);
                break;

            // 3: アクセサリメイン画面

            case 3:
                userAccessory.Sort(GetUpper);
                break;
        }
    }
    /// <summary>
    /// 職業条件で並び変え
    /// </summary>
    /// <param name="jobSortDic"></param>
    /// <param name="result"></param>
    /// <param name="outJobList"></param>
    public static void JobSort(Dictionary<AccessoryJob, bool> jobSortDic, ref List<Result> result, ref List<Result> outJobList)
    {
        // Each group flag is recomputed as the OR of its two member jobs. For example, Swordman
        // off and Thief off make LightWarrior off, so group-tagged accessories are filtered out
        // too.
        jobSortDic[AccessoryJob.LightWarrior] = jobSortDic[AccessoryJob.Swordman] || jobSortDic[AccessoryJob.Thief];
        jobSortDic[AccessoryJob.HeavyWarrior] = jobSortDic[AccessoryJob.Warrior] || jobSortDic[AccessoryJob.Berserker];
        jobSortDic[AccessoryJob.Shield] = jobSortDic[AccessoryJob.Shielder] || jobSortDic[AccessoryJob.Tanker];
        jobSortDic[AccessoryJob.Ranged] = jobSortDic[AccessoryJob.Archer] || jobSortDic[AccessoryJob.Ranger];
        jobSortDic[AccessoryJob.Magicians] = jobSortDic[AccessoryJob.Magician] || jobSortDic[AccessoryJob.Healer];
        // Accessories tagged All are never moved out, whatever the individual flags say.
        jobSortDic[AccessoryJob.All] = true;

        foreach (var buf in jobSortDic)
        {
            if (!buf.Value)
            {
                // Matches compare the key's integer value with accessoryDM.job. Matching items are
                // copied to the out list before being removed from result, so each item ends up in
                // exactly one of the two lists.
                outJobList.AddRange(new List<Result>(result.FindAll(x => (int)buf.Key == x.accessoryDM.job)));
                result.RemoveAll(x => (int)buf.Key == x.accessoryDM.job);
            }
        }
    }

    /// <summary>
    /// カテゴリー条件で並び変え
    /// </summary>
    /// <param name="CategorySortDic"></param>
    /// <param name="result"></param>
    /// <param name="outCategoryList"></param>
    public static void CategorySort(Dictionary<AccessoryCategory, bool> CategorySortDic, ref List<Result> result, ref List<Result> outCategoryList)
    {
        // Unlike JobSort, the flags are used as given, with no group recomputation.
        foreach (var item in CategorySortDic)
        {
            if (!item.Value)
            {
                outCategoryList.AddRange(new List<Result>(result.FindAll(x => (int)item.Key == x.accessoryDM.category)));
                result.RemoveAll(x => (int)item.Key == x.accessoryDM.category);
            }
        }
    }

    /// <summary>
    /// カテゴリー条件と職業条件で絞り込んだリストを結合してListを作る
    /// </summary>
    /// <param name="categoryOutList"></param>
    /// <param name="outJobList"></param>
    /// <param name="outList"></param>
    public static void OutListCombination(ref List<Result> categoryOutList, ref List<Result> outJobList, ref List<Result> outList)
    {
        // Category-filtered items come before job-filtered ones in the combined list.
        outList.AddRange(categoryOutList);
        outList.AddRange(outJobList);
    }

    /// <summary>
    /// Returns the reordered list and also reassigns the caller's result variable to that same new
    /// list. Kept items come first and filtered-out items follow, each part sorted separately by
    /// sortType.
    /// </summary>
    public static List<Result> Sort(int sortType, Dictionary<AccessoryJob, bool> jobSortDic, ref List<Result> result)
    {
        List<Result> outList = new List<Result>();
        // Filtering runs before sorting, so only the kept items are sorted in this first pass.
        JobSort(jobSortDic, ref result, ref outList);

        // The elements are Result instances, so the cast back to Result afterwards succeeds; only
        // the list type changes for the comparers.
        List<UserAccessoryData> _userAccessory = result.ConvertAll(x => (UserAccessoryData)x);

        switch (sortType)
        {
            // 0: アクセサリー強化画面

            case 0:
                _userAccessory.Sort(RarityUpper);
                break;

            // 1: ユーザーユニット情報

            case 1:
                _userAccessory.Sort(LevelUpper);
                break;

            // 2: ユニットメイン画面

            case 2:
                EquipUpper(_userAccessory);
                break;

            // 3: アクセサリメイン画面

            case 3:
                _userAccessory.Sort(GetUpper);
                break;
        }

        result = _userAccessory.ConvertAll(x => (Result)x);

        // Every filtered-out item is flagged before being sorted, so the flag travels with it into
        // the tail of the returned list.
        outList.ForEach(x => x.isLimit = true);

        // The out list gets the same sortType ordering as the kept part. For case 2, EquipUpper's
        // equipped-first split applies within this tail only.
        _userAccessory = outList.ConvertAll(x => (UserAccessoryData)x);

        switch (sortType)
        {
            // 0: アクセサリー強化画面

            case 0:
                _userAccessory.Sort(RarityUpper);
                break;

            // 1: ユーザーユニット情報

            case 1:
                _userAccessory.Sort(LevelUpper);
                break;

            // 2: ユニットメイン画面

            case 2:
                EquipUpper(_userAccessory);
                break;

            // 3: アクセサリメイン画面

            case 3:
                _userAccessory.Sort(GetUpper);
                break;
        }

        outList = _userAccessory.ConvertAll(x => (Result)x);
        result.AddRange(outList);

        return result;
    }

    /// <summary>
    /// Category filtering runs first and job filtering then sees only the remaining items, so an
    /// item excluded by both lands in the out list once. Everything after the filtering matches the
    /// job-only overload.
    /// </summary>
    public static List<Result> Sort(int sortType, Dictionary<AccessoryJob, bool> jobSortDic, Dictionary<AccessoryCategory, bool> categorySortDic, ref List<Result> result)
    {
        List<Result> outList = new List<Result>();
        CategorySort(categorySortDic, ref result, ref outList);
        JobSort(jobSortDic, ref result, ref outList);

        List<UserAccessoryData> _userAccessory = result.ConvertAll(x => (UserAccessoryData)x);

        switch (sortType)
        {
            // 0: アクセサリー強化画面
            case 0:
                _userAccessory.Sort(RarityUpper);
                break;

            // 1: ユーザーユニット情報
            case 1:
                _userAccessory.Sort(LevelUpper);
                break;

            // 2: ユニットメイン画面
            case 2:
                EquipUpper(_userAccessory);
                break;

            // 3: アクセサリメイン画面
            case 3:
                _userAccessory.Sort(GetUpper);
                break;
        }

        result = _userAccessory.ConvertAll(x => (Result)x);

        outList.ForEach(x => x.isLimit = true);

        _userAccessory = outList.ConvertAll(x => (UserAccessoryData)x);

        switch (sortType)
        {
            // 0: アクセサリー強化画面

            case 0:
                _userAccessory.Sort(RarityUpper);
                break;

            // 1: ユーザーユニット情報

            case 1:
                _userAccessory.Sort(LevelUpper);
                break;

            // 2: ユニットメイン画面

            case 2:
                EquipUpper(_userAccessory);
                break;

            // 3: アクセサリメイン画面

            case 3:
                _userAccessory.Sort(GetUpper);
                break;
        }

        outList = _userAccessory.ConvertAll(x => (Result)x);
        result.AddRange(outList);

        return result;
    }

    /// <summary>
    /// Performs the same steps as the job-only Sort overload: job filter, separate sorts of kept
    /// and filtered items, isLimit flag, and kept items first.
    /// </summary>
    public static List<Result> SortFromUnitDetail(int sortType, Dictionary<AccessoryJob, bool> jobSortDic, ref List<Result> result)
    {
        List<Result> outList = new List<Result>();
        JobSort(jobSortDic, ref result, ref outList);

        List<UserAccessoryData> _userAccessory = result.ConvertAll(x => (UserAccessoryData)x);

        switch (sortType)
        {
            // 0: アクセサリー強化画面
            case 0:
                _userAccessory.Sort(RarityUpper);
                break;

            // 1: ユーザーユニット情報
            case 1:
                _userAccessory.Sort(LevelUpper);
                break;

            // 2: ユニットメイン画面
            case 2:
                EquipUpper(_userAccessory);
                break;

            // 3: アクセサリメイン画面
            case 3:
                _userAccessory.Sort(GetUpper);
                break;
        }

        result = _userAccessory.ConvertAll(x => (Result)x);

        outList.ForEach(x => x.isLimit = true);

        _userAccessory = outList.ConvertAll(x => (UserAccessoryData)x);

        switch (sortType)
        {
            // 0: アクセサリー強化画面

            case 0:
                _userAccessory.Sort(RarityUpper);
                break;

            // 1: ユーザーユニット情報

            case 1:
                _userAccessory.Sort(LevelUpper);
                break;

            // 2: ユニットメイン画面

            case 2:
                EquipUpper(_userAccessory);
                break;

            // 3: アクセサリメイン画面

            case 3:
                _userAccessory.Sort(GetUpper);
                break;
        }

        outList = _userAccessory.ConvertAll(x => (Result)x);
        result.AddRange(outList);

        return result;
    }

    /// <summary>
    /// Maps the ten individual jobs to their AccessoryJob counterparts. Any other id, including
    /// ones not defined in Job, yields AccessoryJob.All.
    /// </summary>
    public static AccessoryJob GetAccessoryJob(int job_id)
    {
        Job job = (Job)job_id;
        AccessoryJob _result = AccessoryJob.All;

        switch (job)
        {
            case Job.Swordman:
                _result = AccessoryJob.Swordman;
                break;

            case Job.Thief:
                _result = AccessoryJob.Thief;
                break;

            case Job.Warrior:
                _result = AccessoryJob.Warrior;
                break;

            case Job.Berserker:
                _result = AccessoryJob.Berserker;
                break;

            case Job.Tanker:
                _result = AccessoryJob.Tanker;
                break;

            case Job.Shielder:
                _result = AccessoryJob.Shielder;
                break;

            case Job.Archer:
                _result = AccessoryJob.Archer;
                break;

            case Job.Ranger:
                _result = AccessoryJob.Ranger;
                break;

            case Job.Magician:
                _result = AccessoryJob.Magician;
                break;

            case Job.Healer:
                _result = AccessoryJob.Healer;
                break;
        }

        return _result;
    }


    /// <summary>
    /// Reverse of GetAccessoryJob for the ten individual jobs. Group keys such as LightWarrior and
    /// All have no single job and yield Job.None.
    /// </summary>
    public static Job GetJob(AccessoryJob aj)
    {
        var _job = Job.None;
        switch (aj)
        {

            case AccessoryJob.Swordman:
                _job = Job.Swordman;
                break;

            case AccessoryJob.Thief:
                _job = Job.Thief;
                break;

            case AccessoryJob.Warrior:
                _job = Job.Warrior;
                break;

            case AccessoryJob.Berserker:
                _job = Job.Berserker;
                break;

            case AccessoryJob.Tanker:
                _job = Job.Tanker;
                break;

            case AccessoryJob.Shielder:
                _job = Job.Shielder;
                break;

            case AccessoryJob.Archer:
                _job = Job.Archer;
                break;

            case AccessoryJob.Ranger:
                _job = Job.Ranger;
                break;

            case AccessoryJob.Magician:
                _job = Job.Magician;
                break;

            case AccessoryJob.Healer:
                _job = Job.Healer;
                break;
        }
        return _job;
    }

    public static string GetSortName(int sortType)
    {
        // Returns the display label for the sort type; a value that matches none of the four cases
        // returns an empty string.
        string _sortName = string.Empty;

        switch ((AccessorySortType)sortType)
        {
            case AccessorySortType.Rarity:
                _sortName = "レア度";
                break;

            case AccessorySortType.Level:
                _sortName = "レベル";
                break;

            case AccessorySortType.Equip:
                _sortName = "装備中";
                break;

            case AccessorySortType.Get:
                _sortName = "入手順";
                break;
        }
        return _sortName;
    }

    public static bool IsActiveJob(int job)
    {
        // The master data is keyed by the job number's decimal text. A job counts as active only
        // when its active field equals 1.
        return CacheManager.JobMasterData[job.ToString()].active == 1;
    }

    /// <summary>
    /// Wraps a copied UserAccessoryData so filter state can be attached without changing the shared
    /// accessory data. isLimit is set to true by the Sort overloads for entries moved out by a
    /// filter.
    /// </summary>
    public class Result : UserAccessoryData
    {
        public bool isLimit = false;
        public bool isNotRemove = false;
        public Result(UserAccessoryData data)
        {
            // Copy fills this instance from data; isLimit is then reset, so every new Result
            // starts as not filtered.
            this.Copy(data);
            this.isLimit = false;
        }
    }
}
