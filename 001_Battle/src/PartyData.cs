/*
 * Holds one party: an id, a name, four unit ids in slots 1 to 4 and a 1-based leaderIndex that
 * points at one of those slots. Instances are filled from server JSON by Set and are then
 * duplicated with Clone, overwritten in place with Copy, or changed slot by slot. A unit id of 0
 * is treated as an empty slot by EmptyCount and GetleaderId.
 */
using LitJson;
using System;

public class PartyData : BaseGameData
{
    // leaderIndex values: unit01 to unit04
    public enum LEADER_UNIT { A = 1, B, C, D }

    public long id { get; private set; }

    public string partyName { get; private set; }

    public int leaderIndex { get; private set; }//(括弧内は代表参照) : 0：空     1：unit01 (runneru01ID)     2：unit02(runneru02ID)     3：unit03(runneru03ID)     4：unit04(runneru04ID)

    public long unit01_id { get; private set; }

    public long unit02_id { get; private set; }

    public long unit03_id { get; private set; }

    public long unit04_id { get; private set; }

    /// <summary>
    /// Ids go through ToString and then Convert.ToInt64, so numeric and string JSON values both
    /// parse, while non-numeric text makes Convert throw FormatException.
    /// </summary>
    public void Set(JsonData json)
    {
        this.id = Convert.ToInt64(json["id"].ToString());
        this.partyName = json["name"].ToString();
        this.leaderIndex = json["leader_index"].ToInt32();
        this.unit01_id = Convert.ToInt64(json["unit01_id"].ToString());
        this.unit02_id = Convert.ToInt64(json["unit02_id"].ToString());
        this.unit03_id = Convert.ToInt64(json["unit03_id"].ToString());
        this.unit04_id = Convert.ToInt64(json["unit04_id"].ToString());
        
    }

    /// <summary>
    /// Works because the private setters are reachable inside the class; the result shares no state
    /// with this instance.
    /// </summary>
    public PartyData Clone()
    {
        return new PartyData()
        {
            id = this.id,
            partyName = this.partyName,
            leaderIndex = this.leaderIndex,
            unit01_id = this.unit01_id,
            unit02_id = this.unit02_id,
            unit03_id = this.unit03_id,
            unit04_id = this.unit04_id,
        };
    }
    /// <summary>
    /// Overwrites this object's fields in place, so every other holder of this reference sees the
    /// new values, unlike Clone.
    /// </summary>
    public void Copy(PartyData data)
    {
        this.id = data.id;
        this.partyName = data.partyName;
        this.leaderIndex = data.leaderIndex;
        this.unit01_id = data.unit01_id;
        this.unit02_id = data.unit02_id;
        this.unit03_id = data.unit03_id;
        this.unit04_id = data.unit04_id;
    }
    /// <summary>
    /// num is the 1-based slot; any value outside 1 to 4 leaves the party unchanged.
    /// </summary>
    public void SetUnitID(int num, long id)
    {
        switch (num)
        {
            case 1:
                this.unit01_id = id;
                break;

            case 2:
                this.unit02_id = id;
                break;

            case 3:
                this.unit03_id = id;
                break;

            case 4:
                this.unit04_id = id;
                break;
        }
    }

    /// <summary>
    /// The checks run from slot 1 to slot 4 with no else, so if the id sits in several slots the
    /// highest slot wins, and if no slot matches leaderIndex keeps its old value. E.g. unit02_id =
    /// unit04_id = 7 gives 4.
    /// </summary>
    public void SetleaderIndex(long id)
    {
        if (unit01_id == id)
        {
            leaderIndex = 1;
        }
        if (unit02_id == id)
        {
            leaderIndex = 2;
        }
        if (unit03_id == id)
        {
            leaderIndex = 3;
        }
        if (unit04_id == id)
        {
            leaderIndex = 4;
        }
    }

    public void SetLeaderIndex(int index)
    {
        this.leaderIndex = index;
    }

    /// <summary>
    /// This is the reverse of SetleaderIndex: 1 to 4 return that slot's id, and any other index,
    /// including 0 for no leader, returns 0.
    /// </summary>
    public long GetleaderId(int leaderIndex)
    {
        switch (leaderIndex)
        {
            case 1:
                return unit01_id;

            case 2:
                return unit02_id;

            case 3:
                return unit03_id;

            case 4:
                return unit04_id;
        }

        return 0;
    }

    /// <summary>
    /// Counts the slots whose id is 0, so the result is between 0 and 4.
    /// </summary>
    public int EmptyCount()
    {
        int count = 0;
        if (unit01_id == 0)
        {
            count++; ;
        }
        if (unit02_id == 0)
        {
            count++; ;
        }
        if (unit03_id == 0)
        {
            count++; ;
        }
        if (unit04_id == 0)
        {
            count++; ;
        }
        return count;
    }

    public void SetPartyName(string name)
    {
        this.partyName = name;
    }

    /// <summary>
    /// Ignores this instance and returns a new PartyData built only from the arguments.
    /// </summary>
    public PartyData SetPhotonPartyData(long currendID, string partyName, int leaderIndex,
        long unit01ID, long unit02ID, long unit03ID, long unit04ID)
    {
        return new PartyData()
        {
            id = currendID,
            partyName = partyName,
            leaderIndex = leaderIndex,
            unit01_id = unit01ID,
            unit02_id = unit02ID,
            unit03_id = unit03ID,
            unit04_id = unit04ID
        };
    }

    /// <summary>
    /// Because empty slots hold 0, passing 0 returns true whenever any slot is empty.
    /// </summary>
    public bool isPartyUnit(long userUnitId)
    {
        return userUnitId == unit01_id || userUnitId == unit02_id || userUnitId == unit03_id || userUnitId == unit04_id;
    }
}
