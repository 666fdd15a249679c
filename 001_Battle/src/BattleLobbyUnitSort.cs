/*
 * Comparison functions for List.Sort over user units, each returning a negative number when a
 * should come first. The stat orders put larger values first and fall back to RarityUpper on ties.
 * RarityUpper in turn falls back to JobUpper, which ends on the unit id.
 */
using System;

public class BattleLobbyUnitSort
{

    public BattleLobbyUnitSort()
    {
    }

    /// <summary>
    /// Higher rarity comes first; at equal rarity the lower level leads, e.g. levels 10 and 20 give
    /// -10, so the level 10 unit comes first.
    /// </summary>
    static public int RarityUpper(UserUnitData a, UserUnitData b)
    {
        if (a.unitDM.rarity == b.unitDM.rarity)
        {

            if (a.level == b.level)
            {
                return JobUpper(a, b);
            }
            else
            {
                return a.level - b.level;
            }

        }


        return b.unitDM.rarity - a.unitDM.rarity;
    }

    /// <summary>
    /// Orders by ascending job id, then by ascending unit id.
    /// </summary>
    static int JobUpper(UserUnitData a, UserUnitData b)
    {
        if (a.unitDM.job_id == b.unitDM.job_id)
        {
            return a.unitDM.id - b.unitDM.id;
        }
        else
        {
            return a.unitDM.job_id - b.unitDM.job_id;
        }
    }

    /// <summary>
    /// Higher level comes first, then higher rarity, then job and id.
    /// </summary>
    static public int LevelUpper(UserUnitData a, UserUnitData b)
    {
        if (a.level == b.level)
        {
            
            if (a.unitDM.rarity == b.unitDM.rarity)
            {
                return JobUpper(a, b);
            }
            else
            {
                return b.unitDM.rarity - a.unitDM.rarity;
            }
        }


        return b.level - a.level;
    }

    static public int HpUpper(UserUnitData a, UserUnitData b)
    {
        if (a.hp == b.hp)
        {
            return RarityUpper(a, b);
        }
        return b.hp - a.hp;

    }

    static public int ATKUpper(UserUnitData a, UserUnitData b)
    {
        if (a.atk == b.atk)
        {
            return RarityUpper(a, b);
        }
        return b.atk - a.atk;
    }

    static public int AGLUpper(UserUnitData a, UserUnitData b)
    {
        if (a.agi == b.agi)
        {
            return RarityUpper(a, b);
        }
        return b.agi - a.agi;
    }

    /// <summary>
    /// The earlier created_time comes first; the difference in seconds is truncated to int.
    /// </summary>
    static public int GetUpper(UserUnitData a, UserUnitData b)
    {
        DateTime atime = DateTime.Parse(a.created_time);
        DateTime btime = DateTime.Parse(b.created_time);
        
        return (int)(atime - btime).TotalSeconds;
    }
}
