/*
 * Holds one owned weapon record and answers equip questions about it against shared game state.
 * Set fills it from a LitJson object, and SetOtherWeaponData builds a bare record from three
 * values. The IsEquip overloads compare the weapon's master job code with a job, using the two
 * tables on GameDataManager's userWeaponData. GetNowEquipValue and GetEquipUnitUniqueID scan
 * GameDataManager's owned units for one whose first main or sub weapon id equals this id.
 */
using UnityEngine;
using LitJson;

public class UserWeaponData : BaseGameData
{
    public bool refine_disabled;

    /// <summary>
    /// 一連番号
    /// </summary>
    public long id { get; private set; }

    /// <summary>
    /// ユーザ
    /// </summary>
    public int user_id { get; private set; }

    /// <summary>
    /// 武器
    /// </summary>
    public int weapon_id { get; private set; }

    /// <summary>
    /// レベル
    /// </summary>
    public int level { get; private set; }

    /// <summary>
    /// 経験地
    /// </summary>
    public int exp { get; private set; }

    /// <summary>
    /// お気に入り
    /// </summary>
    public int favorite { get; private set; }

    /// <summary>
    /// 覚醒(段階解放)
    /// </summary>
    public int awakening { get; private set; }

    /// <summary>
    /// 段階解放
    /// </summary>
    public int upgrade_rank{
        get{
            // Rank counts from one while awakening counts from zero: awakening 0 gives rank 1,
            // awakening 4 gives rank 5.
            return awakening + 1;
        }
    }

    /// <summary>
    /// 作成日
    /// </summary>
    public string created_time { get; private set; }

    /// <summary>
    /// 更新日
    /// </summary>
    public string updated_time { get; private set; }

    /// <summary>
    /// セット
    /// </summary>
    /// <param name="json"></param>
    public void Set(LitJson.JsonData json)
    {
        // Each value goes through ToString before conversion, so a JSON number and a numeric
        // string both parse, and a non-numeric value makes Convert throw. created_time,
        // updated_time and refine_disabled are not set here.
        this.id = System.Convert.ToInt64(json["id"].ToString());
        this.user_id = System.Convert.ToInt32(json["user_id"].ToString());
        this.weapon_id = System.Convert.ToInt32(json["weapon_id"].ToString());
        this.level = System.Convert.ToInt32(json["level"].ToString());
        this.exp = System.Convert.ToInt32(json["exp"].ToString());
        this.favorite = System.Convert.ToInt32(json["favorite"].ToString());
        this.awakening = System.Convert.ToInt32(json["awakening"].ToString());
    }

    public static UserWeaponData SetOtherWeaponData(int weapon_id, int level, int awakening){
      // Nothing is read from JSON here: id and user_id stay 0 and only the three given fields are
      // filled.
      var weaponDM = new UserWeaponData();
      weaponDM.weapon_id = weapon_id;
      weaponDM.level = level;
      weaponDM.awakening = awakening;
      return weaponDM;
    }

    public bool IsEquip(UnitDataModel unit)
    {
        // The job code decides who may equip: -1 means no job, 0 means any job, and other codes go
        // through the controller tables below. A weapon_id missing from the master cache makes
        // this indexer throw.
        WeaponDataModel dataModel = CacheManager.WeaponMasterData[weapon_id.ToString()];

        if (dataModel.job == -1)
        {
            return false;
        }
        else if (dataModel.job == 0)
        {
            return true;
        }

        // The category table and the job table share no keys, so at most one branch matches.
        // Example: code 4 maps to category 2, so any unit whose job has job_category_id 2 passes;
        // code 6 maps to job 3, so only job_id 3 passes.
        if(Singleton<GameDataManager>.Instance.userWeaponData.WeaponJobCategoryData.ContainsKey(dataModel.job))
        {
            if(Singleton<GameDataManager>.Instance.userWeaponData.WeaponJobCategoryData[dataModel.job] == CacheManager.JobMasterData[unit.job_id.ToString()].job_category_id)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        else if(Singleton<GameDataManager>.Instance.userWeaponData.WeaponJobData.ContainsKey(dataModel.job))
        {
            if(Singleton<GameDataManager>.Instance.userWeaponData.WeaponJobData[dataModel.job] == unit.job_id)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        else
        {
            return false;
        }
    }

    public bool IsEquip(int job_id)
    {
        // Same rules as the unit overload, taking the job id directly.
        WeaponDataModel dataModel = CacheManager.WeaponMasterData[weapon_id.ToString()];

        if (dataModel.job == -1)
        {
            return false;
        }
        else if (dataModel.job == 0)
        {
            return true;
        }

        if (Singleton<GameDataManager>.Instance.userWeaponData.WeaponJobCategoryData.ContainsKey(dataModel.job))
        {
            if (Singleton<GameDataManager>.Instance.userWeaponData.WeaponJobCategoryData[dataModel.job] == CacheManager.JobMasterData[job_id.ToString()].job_category_id)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        else if (Singleton<GameDataManager>.Instance.userWeaponData.WeaponJobData.ContainsKey(dataModel.job))
        {
            if (Singleton<GameDataManager>.Instance.userWeaponData.WeaponJobData[dataModel.job] == job_id)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        else
        {
            return false;
        }
    }


    public EquipWeaponType GetNowEquipValue()
    {
        // Only the first slot of each unit's main and sub arrays is compared, main before sub, and
        // the first matching unit in enumeration order decides.
        foreach(var pair in Singleton<GameDataManager>.Instance.userUnitData.Data)
        {
            if(pair.Value.main_weapon_ids[0] == id)
            {
                return EquipWeaponType.MAIN_WEAPON;
            }
            else if(pair.Value.sub_weapon_ids[0] == id)
            {
                return EquipWeaponType.SUB_WEAPON;
            }
        }

        // 0 cast to EquipWeaponType is returned when no unit holds this weapon in a first slot.
        return 0;
    }

    public long GetEquipUnitUniqueID()
    {
        foreach(var pair in Singleton<GameDataManager>.Instance.userUnitData.Data)
        {
            if(pair.Value.main_weapon_ids[0] == id ||
                pair.Value.sub_weapon_ids[0] == id)
            {
                return pair.Value.id;
            }
        }

        // 0 stands for no holder; the match rule is the one in GetNowEquipValue.
        return 0;
    }

}
