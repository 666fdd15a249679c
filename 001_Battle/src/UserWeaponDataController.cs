/*
 * Keeps the player's owned weapons in Data, keyed by weapon id, and builds filtered collections
 * from them for choosing, strengthening, awakening and exchanging. SetData replaces the whole
 * collection from a JSON array. Two fixed tables turn a weapon job code into either one job id or
 * one job category id; UserWeaponData.IsEquip and IsActiveJob both read them. Most list builders
 * return a new dictionary holding the same UserWeaponData objects as Data, so edits to an entry
 * show in both.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using LitJson;

public class UserWeaponDataController : SuperDataController
{
    /// <summary>
    /// Weapon job code to job id: a weapon with code 6 can only be equipped by job 3.
    /// </summary>
    public readonly IDictionary<int, int> WeaponJobData = new Dictionary<int, int>()
    {
        {2, 1},  //狩人
        {3, 2},  //魔法使い
        {5, 4},  //牧師
        {6, 3},  //騎士
        {8, 5},  //傭兵
        {9, 6},  //イリュージョン
        {11, 7},  //戦士
        {12, 8},  //アサシン
        {14, 9},   //精霊使い
        {15, 10},   //錬金術師
    };

    /// <summary>
    /// Weapon job code to job category id: code 7 allows every job whose job_category_id is 3.
    /// </summary>
    public readonly IDictionary<int, int> WeaponJobCategoryData = new Dictionary<int, int>()
    {
        {1, 1},  //汎用
        {4, 2},  //弓
        {7, 3},  //魔法
        {10, 4},  //職
        {13, 5}   //希望の武器
    };

    /// <summary>
    /// データ一覧
    /// </summary>
    public Dictionary<long, UserWeaponData> Data { get; private set; }    

    /// <summary>
    /// インスタンス生成直後処理
    /// </summary>
    private void Awake()
    {
        //インスタンスを生成
        Data = new Dictionary<long, UserWeaponData>();        
    }

    /// <summary>
    /// id指定でデータを取得
    /// </summary>
    /// <param name="id"></param>
    /// <returns></returns>
    public UserWeaponData GetData(long id)
    {
        // A linear scan over values instead of a key lookup; since SetData keys entries by id,
        // both find the same record. Null when none matches.
        foreach(var elem in Data)
        {
            if(elem.Value.id == id)
            {
                return elem.Value;
            }
        }

        return null;
    }

    public override void SetData(JsonData json)
    {
        // A null argument or a non-array leaves the current Data untouched; only a valid array
        // clears it.
        if (json == null) return;
        // Concurrent SetData calls on one controller run one at a time. Data is null until Awake
        // has run, and locking null throws.
        lock(Data)
        {
            if (!json.IsArray) return;

            Data.Clear();
            for (int i = 0; i < json.Count; i++)
            {
                UserWeaponData userWeaponData = new UserWeaponData();
                userWeaponData.Set(json[i]);

                // Add throws on a repeated id, and entries added before it stay in Data.
                Data.Add(userWeaponData.id, userWeaponData);
            }                        
        }
    }

    public bool IsActiveJob(int job_id)
    {
        // job_id here is a weapon job code, as ExchangeHopeWeaponDataList passes it. -1 and codes
        // in neither table fall through to false.
        if(job_id == 0)
        {
          return true;
        }
        else if(WeaponJobData.ContainsKey(job_id))
        {
            if(CacheManager.JobMasterData[WeaponJobData[job_id].ToString()].active == 1)
            {
                return true;
            }
        }
        else if(WeaponJobCategoryData.ContainsKey(job_id))
        {
            // For a category code one active job in the category is enough: code 10 maps to
            // category 4, true if any job with job_category_id 4 has active 1.
            List<JobDataModel> jobList = new List<JobDataModel>();
            foreach(var jobDM in CacheManager.JobMasterData)
            {
                if(jobDM.Value.job_category_id == WeaponJobCategoryData[job_id])
                {
                    jobList.Add(jobDM.Value);
                }
            }

            foreach(var jobDM in jobList)
            {
                if(jobDM.active == 1)
                {
                    return true;
                }
            }
        }

        return false;
    }

    public Dictionary<long, UserWeaponData> ExceptMyWeaponDataList(UserWeaponData uwData)
    {
        Dictionary<long , UserWeaponData> exceptWeaponDic = new Dictionary<long, UserWeaponData>();
        foreach(var pair in Data)
        {
            // Matches on id, not object identity, so a separate object with the same id is also
            // left out.
            if(uwData.id == pair.Value.id)
            {
                continue;
            }

            exceptWeaponDic.Add(pair.Key , pair.Value);
        }

        return exceptWeaponDic;
    }


    public Dictionary<long, UserWeaponData> EquipWeaponDataList(UserUnitData uuData, EquipWeaponType type)
    {
        Dictionary<long, UserWeaponData> uwDic = new Dictionary<long, UserWeaponData>();

        foreach(var pair in Data)
        {
            // Jobs that cannot use the weapon are dropped first; then the weapon in the chosen
            // slot is dropped, while the one in the other slot stays listed. Any other type
            // applies only the job filter.
            if( ! pair.Value.IsEquip(uuData.unitDM.job_id))
            {
                continue;
            }

            if(type == EquipWeaponType.MAIN_WEAPON)
            {
                if(pair.Value.id == uuData.main_weapon_ids[0])
                {
                    continue;
                }
            }
            else if(type == EquipWeaponType.SUB_WEAPON)
            {
                if(pair.Value.id == uuData.sub_weapon_ids[0])
                {
                    continue;
                }
            }

            uwDic.Add(pair.Key, pair.Value);
        }

        return uwDic;
    }

    public Dictionary<long, UserWeaponData> AwakeWeaponDataList(long weapon_unique_id)
    {
        Dictionary<long, UserWeaponData> uwDic = new Dictionary<long, UserWeaponData>();

        foreach(var pair in Data)
        {
            if(pair.Value.id == weapon_unique_id)
            {
                continue;
            }

            uwDic.Add(pair.Key, pair.Value);
        }

        return uwDic;
    }

    public Dictionary<long , UserWeaponData> NonEquipWeaponDataList()
    {
        Dictionary<long , UserWeaponData> uwDic = new Dictionary<long, UserWeaponData>();

        foreach(var pair in Data)
        {
            bool isEquipped = false;
            // Every unit is scanned for each weapon; only the first main and sub slots count as
            // equipped.
            foreach(var unitPair in Singleton<GameDataManager>.Instance.userUnitData.Data)
            {
                if(unitPair.Value.main_weapon_ids[0] == pair.Value.id ||
                    unitPair.Value.sub_weapon_ids[0] == pair.Value.id)
                {
                    isEquipped = true;
                    break;
                }
            }

            if(isEquipped)
            {
                continue;
            }

            uwDic.Add(pair.Key , pair.Value);
        }

        return uwDic;
    }

    public List<WeaponDataModel> ExchangeHopeWeaponDataList()
    {
        List<WeaponDataModel> dmList = new List<WeaponDataModel>();

        foreach(var pair in CacheManager.WeaponMasterData)
        {
            // Reads the master cache, not owned weapons: entries with exchange_flag 1 whose job
            // code passes IsActiveJob.
            if(pair.Value.exchange_flag == 1 &&
                IsActiveJob(pair.Value.job))
                dmList.Add(pair.Value);
        }

        return dmList;
    }

    //入荷（交換）できる武器一覧
    public Dictionary<long, UserWeaponData> ExchangeWeaponDataList(WeaponDataModel dataModel)
    {
        Dictionary<long, UserWeaponData> uwDic = new Dictionary<long, UserWeaponData>();

        foreach(var pair in Data)
        {
            // Keeps owned weapons of the wanted rarity whose master entry does not have event_ 1.
            // Equipped weapons are not removed here.
            if(CacheManager.WeaponMasterData[pair.Value.weapon_id.ToString()].rarity != dataModel.rarity ||
                CacheManager.WeaponMasterData[pair.Value.weapon_id.ToString()].event_ == 1)
            {
                continue;
            }

            uwDic.Add(pair.Key, pair.Value);
        }

        return uwDic;
    }

    public Dictionary<long, UserWeaponData> StrengBaseWeaponDataList()
    {
        Dictionary<long , UserWeaponData> uwDic = new Dictionary<long , UserWeaponData>();

        Dictionary<long , UserWeaponData> maxRankUwDic = new Dictionary<long, UserWeaponData>();

        foreach(var pair in Data)
        {
            // Weapons with job code -1 are never offered as strengthening bases.
            if(CacheManager.WeaponMasterData[pair.Value.weapon_id.ToString()].job == -1)
            {
                continue;
            }

            // Both conditions are needed to go last: awakening 4 at the rarity's maxlv moves back,
            // while awakening 3 at maxlv, or awakening 4 below it, keeps its place.
            if(pair.Value.awakening >= 4)
            {
                if(pair.Value.level >= CacheManager.WeaponRarityMasterData[CacheManager.WeaponMasterData[pair.Value.weapon_id.ToString()].rarity.ToString()].maxlv)
                {
                    maxRankUwDic.Add(pair.Key , pair.Value);
                    continue;
                }
            }

            uwDic.Add(pair.Key , pair.Value);

        }


        //最大ランクの最大レベルの武器を後ろに連結するように追加
        foreach(var pair in maxRankUwDic)
        {
            uwDic.Add(pair.Key , pair.Value);
        }


        return uwDic;
    }
    public List<Dictionary<long , UserWeaponData>> test()
    {
        List<Dictionary<long , UserWeaponData>> uwList = new List<Dictionary<long, UserWeaponData>>();

        Dictionary<long , UserWeaponData> maxRankUwDic = new Dictionary<long, UserWeaponData>();

        foreach(var pair in Data)
        {
            Dictionary<long , UserWeaponData> uwDic = new Dictionary<long, UserWeaponData>();

            if (CacheManager.WeaponMasterData[pair.Value.weapon_id.ToString()].job == -1)
            {
                continue;
            }

            if(pair.Value.awakening >= 4)
            {
                if(pair.Value.level >= CacheManager.WeaponRarityMasterData[CacheManager.WeaponMasterData[pair.Value.weapon_id.ToString()].rarity.ToString()].maxlv)
                {
                    maxRankUwDic.Add(pair.Key , pair.Value);
                    continue;
                }
            }

            uwDic.Add(pair.Key , pair.Value);
            uwList.Add(uwDic);


        }

        //最大ランクの最大レベルの武器を後ろに連結するように追加
        foreach(var pair in maxRankUwDic)
        {
            Dictionary<long , UserWeaponData> uwDic = new Dictionary<long, UserWeaponData>();
            uwDic.Add(pair.Key , pair.Value);
            uwList.Add(uwDic);
        }

        return uwList;
    }

    //引き当て演出テスト用武器作成
    public UserWeaponData CreateOtherData(int weapon_id, int level, int awakening) {
      // The new record is not added to Data, so GetData and the list builders never return it.
      return UserWeaponData.SetOtherWeaponData(weapon_id, level, awakening);
    }
}
