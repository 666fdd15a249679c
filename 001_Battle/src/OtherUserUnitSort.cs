/// <summary>
/// Comparison functions for List.Sort over UserUnitData, where a negative result puts a first. Each
/// method orders by one key and falls back to further keys on ties. Rarity, level and stats sort
/// high to low, names sort alphabetically one way or the other, and the last fallback is job id
/// then the unit master id, both low to high.
/// </summary>
public static class OtherUserUnitSort
{
    public static int NameUpper(UserUnitData a, UserUnitData b)
    {
        if (a.unitDM.name == b.unitDM.name)
        {
            if (a.unitDM.rarity == b.unitDM.rarity)
            {
                if (a.level == b.level)
                {
                    // Last tie-breaker puts the lower master id first, so equal name, rarity and
                    // level still give a fixed order.
                    return a.unitDM.id - b.unitDM.id;
                }
                // Higher level first: a at 50 and b at 30 gives 30 - 50 = -20, so a comes before
                // b.
                return b.level - a.level;
            }
            return b.unitDM.rarity - a.unitDM.rarity;
        }
        // Names are compared only when they differ by ==, so equal names always fall through to
        // the rarity and level keys above.
        return string.Compare(a.unitDM.name, b.unitDM.name);
    }

    public static int NameDown(UserUnitData a, UserUnitData b)
    {
        if (a.unitDM.name == b.unitDM.name)
        {
            if (a.unitDM.rarity == b.unitDM.rarity)
            {
                if (a.level == b.level)
                {
                    return a.unitDM.id - b.unitDM.id;
                }
                return b.level - a.level;
            }
            return b.unitDM.rarity - a.unitDM.rarity;
        }
        // Same tie-breakers as NameUpper, so only the name order is reversed.
        return string.Compare(b.unitDM.name, a.unitDM.name);
    }

    public static int RarityUpper(UserUnitData a, UserUnitData b)
    {
        if (a.unitDM.rarity == b.unitDM.rarity)
        {
            if (a.level == b.level)
            {
                // Ties in rarity and level are settled by JobUpper, which ends on the master id.
                return JobUpper(a, b);
            }
            return b.level - a.level;
        }
        return b.unitDM.rarity - a.unitDM.rarity;
    }

    private static int JobUpper(UserUnitData a, UserUnitData b)
    {
        if (a.unitDM.job_id == b.unitDM.job_id)
        {
            return a.unitDM.id - b.unitDM.id;
        }
        // Lower job id first, unlike the other keys in this class.
        return a.unitDM.job_id - b.unitDM.job_id;
    }
    public static int LevelUpper(UserUnitData a, UserUnitData b)
    {
        if (a.level == b.level)
        {
            if (a.unitDM.rarity == b.unitDM.rarity)
            {
                return JobUpper(a, b);
            }
            return b.unitDM.rarity - a.unitDM.rarity;
        }
        return b.level - a.level;
    }

    public static int HpUpper(UserUnitData a, UserUnitData b)
    {
        if (a.hp == b.hp)
        {
            // Equal HP falls back to the full rarity, level, job and id chain.
            return RarityUpper(a, b);
        }
        return b.hp - a.hp;
    }

    public static int ATKUpper(UserUnitData a, UserUnitData b)
    {
        if (a.atk == b.atk)
        {
            return RarityUpper(a, b);
        }
        return b.atk - a.atk;
    }

    public static int AGLUpper(UserUnitData a, UserUnitData b)
    {
        if (a.agi == b.agi)
        {
            return RarityUpper(a, b);
        }
        return b.agi - a.agi;
    }

    public static int GetUpper(UserUnitData a, UserUnitData b)
    {
        // Higher UserUnitData.id first; the long difference is cast to int.
        return (int)(b.id - a.id);
    }
}
