/*
 * Returns a unit's spoken line for a given situation from the cached comment master data, keyed by
 * the unit id as a string.
 */
using UnityEngine;

public class UnitWordsDataController : MonoBehaviourCustom
{
    public string GetComment(int unitId, UnitWordsType commentType)
    {
        string str = string.Empty;                
        
        // A unit with no comment row gets an empty string instead of an exception.
        if (!CacheManager.UnitCommentMasterData.ContainsKey(unitId.ToString()))
        {
            return str;
        }

        // Each situation reads one numbered field, in order from Morning as comment1 through
        // AddGet as comment11; any other type falls through and returns the empty string.
        switch (commentType)
        {
            case UnitWordsType.Morning:
                str = CacheManager.UnitCommentMasterData[unitId.ToString()].comment1;
                break;
            case UnitWordsType.Noon:
                str = CacheManager.UnitCommentMasterData[unitId.ToString()].comment2;
                break;
            case UnitWordsType.Night:
                str = CacheManager.UnitCommentMasterData[unitId.ToString()].comment3;
                break;
            case UnitWordsType.MidNight:
                str = CacheManager.UnitCommentMasterData[unitId.ToString()].comment4;
                break;
            case UnitWordsType.Tap1:
                str = CacheManager.UnitCommentMasterData[unitId.ToString()].comment5;
                break;
            case UnitWordsType.Tap2:
                str = CacheManager.UnitCommentMasterData[unitId.ToString()].comment6;
                break;
            case UnitWordsType.Tap3:
                str = CacheManager.UnitCommentMasterData[unitId.ToString()].comment7;
                break;
            case UnitWordsType.RaidBefore:
                str = CacheManager.UnitCommentMasterData[unitId.ToString()].comment8;
                break;
            case UnitWordsType.Raid:
                str = CacheManager.UnitCommentMasterData[unitId.ToString()].comment9;
                break;
            case UnitWordsType.NewGet:
                str = CacheManager.UnitCommentMasterData[unitId.ToString()].comment10;
                break;
            case UnitWordsType.AddGet:
                str = CacheManager.UnitCommentMasterData[unitId.ToString()].comment11;
                break;
        }

        return str;
    }
}
