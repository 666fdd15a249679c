/*
 * Holds one owned accessory read from server JSON, with its master row looked up each time
 * accessory_id is assigned. Set parses a JSON row, Copy clones the fields, GetUpgrade returns a
 * copy one rank higher, and SetNoUserAccessory fills only the type and rank. The job methods turn
 * the master job code into the unit jobs that may equip the accessory.
 */
using System;
using System.Collections.Generic;

using LitJson;

public class UserAccessoryData : BaseGameData
{
    public long id { get; private set; }
    public int user_id { get; private set; }
    public int accessory_id 
    {
        get
        {
            return this._accessory_id;
        }

        // The master lookup runs on every assignment and throws KeyNotFoundException for an
        // unknown id.
        private set
        {
            this._accessory_id = value;
            this.accessoryDM = CacheManager.AccessoryMasterData[value.ToString()];
        }
    }
    public int rank { get; private set; }
    public int favorite { get; private set; }
    public string createdTime { get; private set; }
    public string updatedTime { get; private set; }

    public int upgradeNum
    {
        get
        {
            // Rank minus one, floored at 0: rank 3 gives 2, and rank 0 gives 0.
            return this.rank-1 < 0 ? 0 : this.rank-1;
        }
    }

    private int _accessory_id;
    
    /// <summary>
    /// Stays null until accessory_id is assigned, which is why GetMagic checks it.
    /// </summary>
    public AccessoryDataModel accessoryDM { get; private set; } // 装備の元となる基礎データ

    public void Set(JsonData json)
    {
        // Each field is parsed from its string form; Convert throws FormatException on non-numeric
        // text.
        this.id = Convert.ToInt64(json["id"].ToString());
        this.user_id = Convert.ToInt32(json["user_id"].ToString());
        this.accessory_id = Convert.ToInt32(json["accessory_id"].ToString());
        this.rank = Convert.ToInt32(json["rank"].ToString());
        this.favorite = Convert.ToInt32(json["favorite"].ToString());
        // Times are kept as raw strings; AccessorySort.GetUpper parses them with DateTime.Parse.
        this.createdTime = json["created_time"].ToString();
        this.updatedTime = json["updated_time"].ToString();
    }

    public void Copy(UserAccessoryData origin)
    {
        this.id = origin.id;
        this.user_id = origin.user_id;
        // Going through the setter resolves accessoryDM for the copy.
        this.accessory_id = origin.accessory_id;
        this.rank = origin.rank;
        this.favorite = origin.favorite;
        this.createdTime = origin.createdTime;
        this.updatedTime = origin.updatedTime;
    }

    public UserAccessoryData GetUpgrade()
    {
        // A new instance leaves this one unchanged; rank 2 becomes 3 on the copy only.
        var upgradeData = new UserAccessoryData();
        upgradeData.Copy(this);
        upgradeData.rank += 1;

        return upgradeData;
    }

    public void SetNoUserAccessory(int acceID, int acceRank)
    {
        // id, user_id and favorite stay 0, and the time strings stay null.
        this.accessory_id = acceID;
        this.rank = acceRank;
    }

    /// <summary>
    /// Indexes 1 to 5 map to magic1 to magic5; any other index, or no master row, gives 0.
    /// </summary>
    public int GetMagic(int magicIndex)
    {
        if (this.accessoryDM == null)
        {
            return 0;
        }
        
        if(magicIndex == 1)
        {
            return this.accessoryDM.magic1;
        }

        if (magicIndex == 2)
        {
            return this.accessoryDM.magic2;
        }

        if (magicIndex == 3)
        {
            return this.accessoryDM.magic3;
        }

        if (magicIndex == 4)
        {
            return this.accessoryDM.magic4;
        }

        if (magicIndex == 5)
        {
            return this.accessoryDM.magic5;
        }

        return 0;
    }

    /// <summary>
    /// 指定のユニットが装備可能かどうか
    /// </summary>
    public bool isEnableEquipJob(UserUnitData unit)
    {
        // Comon accessories fit every unit.
        if (this.accessoryDM.job == (int)AccessoryJob.Comon)
        {
            return true;
        }

        // Group codes accept two unit jobs, single-job codes accept one, and any other code
        // returns false.
        if (this.accessoryDM.job == (int)AccessoryJob.LightWarrior)
        {
            return unit.unitDM.job_id == (int)Job.Swordman || unit.unitDM.job_id == (int)Job.Thief;
        }
        else if (this.accessoryDM.job == (int)AccessoryJob.HeavyWarrior)
        {
            return unit.unitDM.job_id == (int)Job.Warrior || unit.unitDM.job_id == (int)Job.Berserker;
        }
        else if (this.accessoryDM.job == (int)AccessoryJob.Shield)
        {
            return unit.unitDM.job_id == (int)Job.Shielder || unit.unitDM.job_id == (int)Job.Tanker;
        }
        else if (this.accessoryDM.job == (int)AccessoryJob.Ranged)
        {
            return unit.unitDM.job_id == (int)Job.Archer || unit.unitDM.job_id == (int)Job.Ranger;
        }
        else if(this.accessoryDM.job == (int)AccessoryJob.Magicians)
        {
            return unit.unitDM.job_id == (int)Job.Healer || unit.unitDM.job_id == (int)Job.Magician;
        }
        else if (this.accessoryDM.job == (int)AccessoryJob.Swordman)
        {
            return unit.unitDM.job_id == (int)Job.Swordman;
        }
        else if (this.accessoryDM.job == (int)AccessoryJob.Thief)
        {
            return unit.unitDM.job_id == (int)Job.Thief;
        }
        else if (this.accessoryDM.job == (int)AccessoryJob.Warrior)
        {
            return unit.unitDM.job_id == (int)Job.Warrior;
        }
        else if (this.accessoryDM.job == (int)AccessoryJob.Berserker)
        {
            return unit.unitDM.job_id == (int)Job.Berserker;
        }
        else if (this.accessoryDM.job == (int)AccessoryJob.Tanker)
        {
            return unit.unitDM.job_id == (int)Job.Tanker;
        }
        else if (this.accessoryDM.job == (int)AccessoryJob.Shielder)
        {
            return unit.unitDM.job_id == (int)Job.Shielder;
        }
        else if (this.accessoryDM.job == (int)AccessoryJob.Archer)
        {
            return unit.unitDM.job_id == (int)Job.Archer;
        }
        else if (this.accessoryDM.job == (int)AccessoryJob.Ranger)
        {
            return unit.unitDM.job_id == (int)Job.Ranger;
        }
        else if (this.accessoryDM.job == (int)AccessoryJob.Magician)
        {
            return unit.unitDM.job_id == (int)Job.Magician;
        }
        else if (this.accessoryDM.job == (int)AccessoryJob.Healer)
        {
            return unit.unitDM.job_id == (int)Job.Healer;
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// Returns a new list each call; Comon and any unlisted code return null, whereas
    /// isEnableEquipJob returns true for Comon.
    /// </summary>
    public List<Job> GetEquipJob()
    {
        if (this.accessoryDM.job == (int)AccessoryJob.LightWarrior)
        {
            return new List<Job>() { Job.Swordman, Job.Thief };
        }
        else if (this.accessoryDM.job == (int)AccessoryJob.HeavyWarrior)
        {
            return new List<Job>() { Job.Warrior, Job.Berserker };
        }
        else if (this.accessoryDM.job == (int)AccessoryJob.Shield)
        {
            return new List<Job>() { Job.Shielder, Job.Tanker };
        }
        else if (this.accessoryDM.job == (int)AccessoryJob.Ranged)
        {
            return new List<Job>() { Job.Archer, Job.Ranger };
        }
        else if (this.accessoryDM.job == (int)AccessoryJob.Magicians)
        {
            return new List<Job>() { Job.Healer, Job.Magician };
        }
        else if (this.accessoryDM.job == (int)AccessoryJob.Swordman)
        {
            return new List<Job> { Job.Swordman };
        }
        else if (this.accessoryDM.job == (int)AccessoryJob.Thief)
        {
            return new List<Job> { Job.Thief };
        }
        else if (this.accessoryDM.job == (int)AccessoryJob.Warrior)
        {
            return new List<Job> { Job.Warrior };
        }
        else if (this.accessoryDM.job == (int)AccessoryJob.Berserker)
        {
            return new List<Job> { Job.Berserker };
        }
        else if (this.accessoryDM.job == (int)AccessoryJob.Tanker)
        {
            return new List<Job> { Job.Tanker };
        }
        else if (this.accessoryDM.job == (int)AccessoryJob.Shielder)
        {
            return new List<Job> { Job.Shielder };
        }
        else if (this.accessoryDM.job == (int)AccessoryJob.Archer)
        {
            return new List<Job> { Job.Archer };
        }
        else if (this.accessoryDM.job == (int)AccessoryJob.Ranger)
        {
            return new List<Job> { Job.Ranger };
        }
        else if (this.accessoryDM.job == (int)AccessoryJob.Magician)
        {
            return new List<Job> { Job.Magician };
        }
        else if (this.accessoryDM.job == (int)AccessoryJob.Healer)
        {
            return new List<Job> { Job.Healer };
        }
        else
        {
            return null;
        }
    }
}
