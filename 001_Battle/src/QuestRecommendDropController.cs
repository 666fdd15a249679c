/*
 * Works out which item a quest screen should show as a recommended drop, and whether that
 * recommendation is marked rare, from per-quest drop rows held in CacheManager tables.
 * GetRecommendDropItemID first picks a table from the quest type, and for event multi quests also
 * from the event type. It then picks one of three recommendation slots by recNum and uses that
 * slot's group code and item number to choose a type/id field pair, which it returns as a new
 * two-element int array. CheckRareDrop makes the same table and slot choice but reads only the
 * slot's rarity flag. Both methods are static and keep no state, so they can be called in any
 * order.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The class has no fields and both public methods are static. Callers reach them through the class
/// name, and neither method needs an instance of this component to exist.
/// </summary>
public class QuestRecommendDropController : MonoBehaviourCustom
{
    /// <summary>
    /// Group codes compared with the recommend_drop_type1..3 columns of the zone, experience,
    /// battle-step, multi and non-raid event tables. They are private and are cast to int only to
    /// serve as case labels. A stored column value must be exactly 1, 2 or 3 to reach a named
    /// group; any other value goes to the fallback group of its block.
    /// </summary>
    private enum DropType
    {
        /// <summary>
        /// Group 1 reads zako_dropitem pairs: two pairs in most tables, and four in the event
        /// table, which adds the 1b and 2b pairs.
        /// </summary>
        Zako = 1,
        /// <summary>
        /// Group 2 reads mid_dropitem1 or mid_dropitem2; no table gives this code a third mid pair
        /// to read.
        /// </summary>
        MidBoss = 2,
        /// <summary>
        /// Group 3 reads bossdropitem1..3. The fallback for unknown group codes reads these same
        /// boss columns, but it returns zeros for unknown item numbers.
        /// </summary>
        Boss = 3,
    }

    /// <summary>
    /// Group codes used only for the Raid table, which has its own three families of item columns.
    /// Normal reads dropitemN, Death reads death_dropitemN and Destruction reads parts_dropitemN,
    /// where N is 1, 2 or 3. A stored group outside 1..3 reads the same dropitemN columns as
    /// Normal, but returns zeros instead of dropitem1 when the item number is also outside 1..3.
    /// </summary>
    private enum RaidDropType
    {
        /// <summary>
        /// Normal reads the plain dropitem1..3 columns, which are also the columns the raid
        /// fallback group reads.
        /// </summary>
        Normal = 1,
        /// <summary>
        /// Death reads the death_dropitem1..3 type and id columns.
        /// </summary>
        Death = 2,
        /// <summary>
        /// Destruction reads the parts_dropitem1..3 columns; no column is named after this enum
        /// member.
        /// </summary>
        Destruction = 3,
    }

    /// <summary>
    /// Returns {type, id} for recommendation slot recNum of the drop row keyed by id. Slots are 0,
    /// 1 and 2, and any other recNum reads the columns of slot 0. eventType is read only when
    /// questType is EVENTMULTIQUEST. eventID is read only for event multi quests that are not
    /// raids, where it picks the outer table. Every path fills the same fresh array and returns at
    /// once, so no branch runs into another and the caller owns the result.
    /// </summary>
    public static int[] GetRecommendDropItemID(int recNum, int id, GameDataManager.QuestType questType, int eventID = 0, GameDataManager.EventType eventType = GameDataManager.EventType.None)
    {
        // Index 0 receives the item type column and index 1 the matching item id column. The array
        // is created anew on each call, so a caller can keep or change it without affecting later
        // calls. Both entries start at 0, and every branch below writes both before it returns.
        int[] DropItemTypeID = new int[2];

        // Five quest types are handled, each with its own drop table. QUEST reads
        // ZoneDropMasterData, SOLOEXPERIENCEQUEST reads ExperienceZoneDropMasterData, BATTLESTEP
        // reads BattleStepDropMasterData and MULTIQUEST reads MultiQuestDropMasterData.
        // EVENTMULTIQUEST reads RaidDropMasterData or EventQuestDropMasterData. Any quest type not
        // named in these cases skips every table and gets {1, 1} from the last default.
        switch (questType)
        {
            // Zone rows are looked up with id.ToString() as the key, so id 1203 reads
            // ZoneDropMasterData["1203"]. Each field read in this block repeats that lookup with
            // the same key.
            case GameDataManager.QuestType.QUEST:
                // recNum decides which of the row's three chooser column pairs drives the choice.
                // 0 reads recommend_drop_type1/id1, 1 reads type2/id2 and 2 reads type3/id3.
                // Negative or larger values reach the default below, which repeats slot 1.
                switch (recNum)
                {
                    // Slot 1. The group column picks which family of item fields is read, and
                    // recommend_drop_id1 then picks the numbered pair inside that family.
                    case 0:
                        // Worked case: recommend_drop_type1 = 3 (Boss) with recommend_drop_id1 = 2
                        // returns {bossdropitem2_type, bossdropitem2_id}.
                        switch (CacheManager.ZoneDropMasterData[id.ToString()].recommend_drop_type1)
                        {
                            // The zako family has two pairs here. Item numbers 1 and 2 map
                            // directly, and every other number, including 0 and 3, falls back to
                            // the first pair instead of to zeros.
                            case (int)DropType.Zako:
                                // The default of this inner switch returns, which makes the end of
                                // the outer case unreachable, as C# requires. Removing that
                                // default would make the method fail to compile.
                                switch (CacheManager.ZoneDropMasterData[id.ToString()].recommend_drop_id1)
                                {
                                    // Worked case: recommend_drop_id1 = 1 returns
                                    // {zako_dropitem1_type, zako_dropitem1_id}.
                                    case 1:
                                        DropItemTypeID[0] = CacheManager.ZoneDropMasterData[id.ToString()].zako_dropitem1_type;
                                        DropItemTypeID[1] = CacheManager.ZoneDropMasterData[id.ToString()].zako_dropitem1_id;
                                        return DropItemTypeID;
                                    // Only the number 2 reaches the second zako pair.
                                    case 2:
                                        DropItemTypeID[0] = CacheManager.ZoneDropMasterData[id.ToString()].zako_dropitem2_type;
                                        DropItemTypeID[1] = CacheManager.ZoneDropMasterData[id.ToString()].zako_dropitem2_id;
                                        return DropItemTypeID;
                                    // Numbers such as 0 or 5 give the same result as number 1, so
                                    // a row with an unexpected item number still yields the first
                                    // zako pair.
                                    default:
                                        DropItemTypeID[0] = CacheManager.ZoneDropMasterData[id.ToString()].zako_dropitem1_type;
                                        DropItemTypeID[1] = CacheManager.ZoneDropMasterData[id.ToString()].zako_dropitem1_id;
                                        return DropItemTypeID;
                                }
                            // MidBoss follows the Zako rules. Numbers 1 and 2 map to mid_dropitem1
                            // and mid_dropitem2, and anything else returns the first mid pair.
                            case (int)DropType.MidBoss:
                                switch (CacheManager.ZoneDropMasterData[id.ToString()].recommend_drop_id1)
                                {
                                    case 1:
                                        DropItemTypeID[0] = CacheManager.ZoneDropMasterData[id.ToString()].mid_dropitem1_type;
                                        DropItemTypeID[1] = CacheManager.ZoneDropMasterData[id.ToString()].mid_dropitem1_id;
                                        return DropItemTypeID;
                                    case 2:
                                        DropItemTypeID[0] = CacheManager.ZoneDropMasterData[id.ToString()].mid_dropitem2_type;
                                        DropItemTypeID[1] = CacheManager.ZoneDropMasterData[id.ToString()].mid_dropitem2_id;
                                        return DropItemTypeID;
                                    // Worked case: recommend_drop_id1 = 3 names no mid pair, so
                                    // the result is {mid_dropitem1_type, mid_dropitem1_id}.
                                    default:
                                        DropItemTypeID[0] = CacheManager.ZoneDropMasterData[id.ToString()].mid_dropitem1_type;
                                        DropItemTypeID[1] = CacheManager.ZoneDropMasterData[id.ToString()].mid_dropitem1_id;
                                        return DropItemTypeID;
                                }
                            // Boss is the only group in this table with a third pair, so numbers
                            // 1, 2 and 3 each map to their own bossdropitem fields.
                            case (int)DropType.Boss:
                                switch (CacheManager.ZoneDropMasterData[id.ToString()].recommend_drop_id1)
                                {
                                    case 1:
                                        DropItemTypeID[0] = CacheManager.ZoneDropMasterData[id.ToString()].bossdropitem1_type;
                                        DropItemTypeID[1] = CacheManager.ZoneDropMasterData[id.ToString()].bossdropitem1_id;
                                        return DropItemTypeID;
                                    case 2:
                                        DropItemTypeID[0] = CacheManager.ZoneDropMasterData[id.ToString()].bossdropitem2_type;
                                        DropItemTypeID[1] = CacheManager.ZoneDropMasterData[id.ToString()].bossdropitem2_id;
                                        return DropItemTypeID;
                                    // Number 3 reaches bossdropitem3 here; in the Zako and MidBoss
                                    // groups above, the same number falls back to pair 1.
                                    case 3:
                                        DropItemTypeID[0] = CacheManager.ZoneDropMasterData[id.ToString()].bossdropitem3_type;
                                        DropItemTypeID[1] = CacheManager.ZoneDropMasterData[id.ToString()].bossdropitem3_id;
                                        return DropItemTypeID;
                                    // The group is known, so a number outside 1..3 falls back to
                                    // the first boss pair, never to zeros.
                                    default:
                                        DropItemTypeID[0] = CacheManager.ZoneDropMasterData[id.ToString()].bossdropitem1_type;
                                        DropItemTypeID[1] = CacheManager.ZoneDropMasterData[id.ToString()].bossdropitem1_id;
                                        return DropItemTypeID;
                                }
                            // Reached when the stored group is not 1, 2 or 3, for example 0. The
                            // item number is still matched against the boss fields, but unlike the
                            // Boss case, an unmatched number here gives zeros.
                            default:
                                switch (CacheManager.ZoneDropMasterData[id.ToString()].recommend_drop_id1)
                                {
                                    case 1:
                                        DropItemTypeID[0] = CacheManager.ZoneDropMasterData[id.ToString()].bossdropitem1_type;
                                        DropItemTypeID[1] = CacheManager.ZoneDropMasterData[id.ToString()].bossdropitem1_id;
                                        return DropItemTypeID;
                                    case 2:
                                        DropItemTypeID[0] = CacheManager.ZoneDropMasterData[id.ToString()].bossdropitem2_type;
                                        DropItemTypeID[1] = CacheManager.ZoneDropMasterData[id.ToString()].bossdropitem2_id;
                                        return DropItemTypeID;
                                    case 3:
                                        DropItemTypeID[0] = CacheManager.ZoneDropMasterData[id.ToString()].bossdropitem3_type;
                                        DropItemTypeID[1] = CacheManager.ZoneDropMasterData[id.ToString()].bossdropitem3_id;
                                        return DropItemTypeID;
                                    // This branch writes zeros itself. Every other branch copies
                                    // whatever the row's fields hold, and those fields may also be
                                    // zero. Worked case: type1 = 0 and id1 = 0 returns {0, 0}.
                                    default:
                                        DropItemTypeID[0] = 0;
                                        DropItemTypeID[1] = 0;
                                        return DropItemTypeID;
                                }
                        }
                    // Slot 2 applies the slot 1 rules but reads recommend_drop_type2 and
                    // recommend_drop_id2. Worked case: recNum 1 with type2 = 2 and id2 = 2 returns
                    // {mid_dropitem2_type, mid_dropitem2_id}.
                    case 1:
                        // Only the chooser columns change with the slot. The item columns read
                        // below are the same zako, mid and boss fields that all three slots pick
                        // from, so two slots can return the same pair.
                        switch (CacheManager.ZoneDropMasterData[id.ToString()].recommend_drop_type2)
                        {
                            // Worked case: type2 = 1 with id2 = 0 reaches this group's default and
                            // returns the first zako pair.
                            case (int)DropType.Zako:
                                switch (CacheManager.ZoneDropMasterData[id.ToString()].recommend_drop_id2)
                                {
                                    case 1:
                                        DropItemTypeID[0] = CacheManager.ZoneDropMasterData[id.ToString()].zako_dropitem1_type;
                                        DropItemTypeID[1] = CacheManager.ZoneDropMasterData[id.ToString()].zako_dropitem1_id;
                                        return DropItemTypeID;
                                    case 2:
                                        DropItemTypeID[0] = CacheManager.ZoneDropMasterData[id.ToString()].zako_dropitem2_type;
                                        DropItemTypeID[1] = CacheManager.ZoneDropMasterData[id.ToString()].zako_dropitem2_id;
                                        return DropItemTypeID;
                                    default:
                                        DropItemTypeID[0] = CacheManager.ZoneDropMasterData[id.ToString()].zako_dropitem1_type;
                                        DropItemTypeID[1] = CacheManager.ZoneDropMasterData[id.ToString()].zako_dropitem1_id;
                                        return DropItemTypeID;
                                }
                            // MidBoss for slot 2 reads id2. A value of 2 returns the second mid
                            // pair, and any other value returns the first.
                            case (int)DropType.MidBoss:
                                switch (CacheManager.ZoneDropMasterData[id.ToString()].recommend_drop_id2)
                                {
                                    case 1:
                                        DropItemTypeID[0] = CacheManager.ZoneDropMasterData[id.ToString()].mid_dropitem1_type;
                                        DropItemTypeID[1] = CacheManager.ZoneDropMasterData[id.ToString()].mid_dropitem1_id;
                                        return DropItemTypeID;
                                    case 2:
                                        DropItemTypeID[0] = CacheManager.ZoneDropMasterData[id.ToString()].mid_dropitem2_type;
                                        DropItemTypeID[1] = CacheManager.ZoneDropMasterData[id.ToString()].mid_dropitem2_id;
                                        return DropItemTypeID;
                                    default:
                                        DropItemTypeID[0] = CacheManager.ZoneDropMasterData[id.ToString()].mid_dropitem1_type;
                                        DropItemTypeID[1] = CacheManager.ZoneDropMasterData[id.ToString()].mid_dropitem1_id;
                                        return DropItemTypeID;
                                }
                            // Boss for slot 2: id2 = 3 returns bossdropitem3, and id2 = 7 returns
                            // bossdropitem1.
                            case (int)DropType.Boss:
                                switch (CacheManager.ZoneDropMasterData[id.ToString()].recommend_drop_id2)
                                {
                                    case 1:
                                        DropItemTypeID[0] = CacheManager.ZoneDropMasterData[id.ToString()].bossdropitem1_type;
                                        DropItemTypeID[1] = CacheManager.ZoneDropMasterData[id.ToString()].bossdropitem1_id;
                                        return DropItemTypeID;
                                    case 2:
                                        DropItemTypeID[0] = CacheManager.ZoneDropMasterData[id.ToString()].bossdropitem2_type;
                                        DropItemTypeID[1] = CacheManager.ZoneDropMasterData[id.ToString()].bossdropitem2_id;
                                        return DropItemTypeID;
                                    case 3:
                                        DropItemTypeID[0] = CacheManager.ZoneDropMasterData[id.ToString()].bossdropitem3_type;
                                        DropItemTypeID[1] = CacheManager.ZoneDropMasterData[id.ToString()].bossdropitem3_id;
                                        return DropItemTypeID;
                                    // An id2 outside 1..3 in the Boss group returns boss pair 1,
                                    // not zeros.
                                    default:
                                        DropItemTypeID[0] = CacheManager.ZoneDropMasterData[id.ToString()].bossdropitem1_type;
                                        DropItemTypeID[1] = CacheManager.ZoneDropMasterData[id.ToString()].bossdropitem1_id;
                                        return DropItemTypeID;
                                }
                            // Unknown group for slot 2. For example, type2 = 0 with id2 = 1 still
                            // returns {bossdropitem1_type, bossdropitem1_id}; only an id2 outside
                            // 1..3 gives zeros.
                            default:
                                switch (CacheManager.ZoneDropMasterData[id.ToString()].recommend_drop_id2)
                                {
                                    case 1:
                                        DropItemTypeID[0] = CacheManager.ZoneDropMasterData[id.ToString()].bossdropitem1_type;
                                        DropItemTypeID[1] = CacheManager.ZoneDropMasterData[id.ToString()].bossdropitem1_id;
                                        return DropItemTypeID;
                                    case 2:
                                        DropItemTypeID[0] = CacheManager.ZoneDropMasterData[id.ToString()].bossdropitem2_type;
                                        DropItemTypeID[1] = CacheManager.ZoneDropMasterData[id.ToString()].bossdropitem2_id;
                                        return DropItemTypeID;
                                    case 3:
                                        DropItemTypeID[0] = CacheManager.ZoneDropMasterData[id.ToString()].bossdropitem3_type;
                                        DropItemTypeID[1] = CacheManager.ZoneDropMasterData[id.ToString()].bossdropitem3_id;
                                        return DropItemTypeID;
                                    // Worked case: type2 = 4 and id2 = 0 returns {0, 0}.
                                    default:
                                        DropItemTypeID[0] = 0;
                                        DropItemTypeID[1] = 0;
                                        return DropItemTypeID;
                                }
                        }
                    // Slot 3 reads recommend_drop_type3 and recommend_drop_id3 and matches them
                    // against the shared item fields.
                    case 2:
                        // The group for slot 3 can differ from those of slots 1 and 2. A row might
                        // recommend a zako pair in slot 1 and a boss pair in slot 3.
                        switch (CacheManager.ZoneDropMasterData[id.ToString()].recommend_drop_type3)
                        {
                            // Worked case: recNum 2 with type3 = 1 and id3 = 2 returns
                            // {zako_dropitem2_type, zako_dropitem2_id}.
                            case (int)DropType.Zako:
                                switch (CacheManager.ZoneDropMasterData[id.ToString()].recommend_drop_id3)
                                {
                                    case 1:
                                        DropItemTypeID[0] = CacheManager.ZoneDropMasterData[id.ToString()].zako_dropitem1_type;
                                        DropItemTypeID[1] = CacheManager.ZoneDropMasterData[id.ToString()].zako_dropitem1_id;
                                        return DropItemTypeID;
                                    case 2:
                                        DropItemTypeID[0] = CacheManager.ZoneDropMasterData[id.ToString()].zako_dropitem2_type;
                                        DropItemTypeID[1] = CacheManager.ZoneDropMasterData[id.ToString()].zako_dropitem2_id;
                                        return DropItemTypeID;
                                    default:
                                        DropItemTypeID[0] = CacheManager.ZoneDropMasterData[id.ToString()].zako_dropitem1_type;
                                        DropItemTypeID[1] = CacheManager.ZoneDropMasterData[id.ToString()].zako_dropitem1_id;
                                        return DropItemTypeID;
                                }
                            // MidBoss for slot 3: id3 = 1 or any number other than 2 gives the
                            // first mid pair.
                            case (int)DropType.MidBoss:
                                switch (CacheManager.ZoneDropMasterData[id.ToString()].recommend_drop_id3)
                                {
                                    case 1:
                                        DropItemTypeID[0] = CacheManager.ZoneDropMasterData[id.ToString()].mid_dropitem1_type;
                                        DropItemTypeID[1] = CacheManager.ZoneDropMasterData[id.ToString()].mid_dropitem1_id;
                                        return DropItemTypeID;
                                    case 2:
                                        DropItemTypeID[0] = CacheManager.ZoneDropMasterData[id.ToString()].mid_dropitem2_type;
                                        DropItemTypeID[1] = CacheManager.ZoneDropMasterData[id.ToString()].mid_dropitem2_id;
                                        return DropItemTypeID;
                                    default:
                                        DropItemTypeID[0] = CacheManager.ZoneDropMasterData[id.ToString()].mid_dropitem1_type;
                                        DropItemTypeID[1] = CacheManager.ZoneDropMasterData[id.ToString()].mid_dropitem1_id;
                                        return DropItemTypeID;
                                }
                            // Worked case: recNum 2 with type3 = 3 and id3 = 1 returns
                            // {bossdropitem1_type, bossdropitem1_id}.
                            case (int)DropType.Boss:
                                switch (CacheManager.ZoneDropMasterData[id.ToString()].recommend_drop_id3)
                                {
                                    case 1:
                                        DropItemTypeID[0] = CacheManager.ZoneDropMasterData[id.ToString()].bossdropitem1_type;
                                        DropItemTypeID[1] = CacheManager.ZoneDropMasterData[id.ToString()].bossdropitem1_id;
                                        return DropItemTypeID;
                                    case 2:
                                        DropItemTypeID[0] = CacheManager.ZoneDropMasterData[id.ToString()].bossdropitem2_type;
                                        DropItemTypeID[1] = CacheManager.ZoneDropMasterData[id.ToString()].bossdropitem2_id;
                                        return DropItemTypeID;
                                    // id3 = 3 is the only way slot 3 reaches bossdropitem3 in a
                                    // known group.
                                    case 3:
                                        DropItemTypeID[0] = CacheManager.ZoneDropMasterData[id.ToString()].bossdropitem3_type;
                                        DropItemTypeID[1] = CacheManager.ZoneDropMasterData[id.ToString()].bossdropitem3_id;
                                        return DropItemTypeID;
                                    default:
                                        DropItemTypeID[0] = CacheManager.ZoneDropMasterData[id.ToString()].bossdropitem1_type;
                                        DropItemTypeID[1] = CacheManager.ZoneDropMasterData[id.ToString()].bossdropitem1_id;
                                        return DropItemTypeID;
                                }
                            // Unknown group for slot 3. Boss pairs are still read for id3 values 1
                            // to 3.
                            default:
                                switch (CacheManager.ZoneDropMasterData[id.ToString()].recommend_drop_id3)
                                {
                                    case 1:
                                        DropItemTypeID[0] = CacheManager.ZoneDropMasterData[id.ToString()].bossdropitem1_type;
                                        DropItemTypeID[1] = CacheManager.ZoneDropMasterData[id.ToString()].bossdropitem1_id;
                                        return DropItemTypeID;
                                    case 2:
                                        DropItemTypeID[0] = CacheManager.ZoneDropMasterData[id.ToString()].bossdropitem2_type;
                                        DropItemTypeID[1] = CacheManager.ZoneDropMasterData[id.ToString()].bossdropitem2_id;
                                        return DropItemTypeID;
                                    case 3:
                                        DropItemTypeID[0] = CacheManager.ZoneDropMasterData[id.ToString()].bossdropitem3_type;
                                        DropItemTypeID[1] = CacheManager.ZoneDropMasterData[id.ToString()].bossdropitem3_id;
                                        return DropItemTypeID;
                                    // Zeros are returned here only when both type3 and id3 match
                                    // nothing.
                                    default:
                                        DropItemTypeID[0] = 0;
                                        DropItemTypeID[1] = 0;
                                        return DropItemTypeID;
                                }
                        }
                    // Any recNum other than 0, 1 or 2, such as -1 or 3, is treated as slot 1. This
                    // block reads recommend_drop_type1 and recommend_drop_id1 and applies the
                    // mapping of case 0, so a caller that steps past the third slot gets slot 1's
                    // item again instead of an empty result.
                    default:
                        // Same chooser columns as case 0, so an out-of-range recNum and recNum 0
                        // always give equal arrays for the same row.
                        switch (CacheManager.ZoneDropMasterData[id.ToString()].recommend_drop_type1)
                        {
                            case (int)DropType.Zako:
                                switch (CacheManager.ZoneDropMasterData[id.ToString()].recommend_drop_id1)
                                {
                                    case 1:
                                        DropItemTypeID[0] = CacheManager.ZoneDropMasterData[id.ToString()].zako_dropitem1_type;
                                        DropItemTypeID[1] = CacheManager.ZoneDropMasterData[id.ToString()].zako_dropitem1_id;
                                        return DropItemTypeID;
                                    case 2:
                                        DropItemTypeID[0] = CacheManager.ZoneDropMasterData[id.ToString()].zako_dropitem2_type;
                                        DropItemTypeID[1] = CacheManager.ZoneDropMasterData[id.ToString()].zako_dropitem2_id;
                                        return DropItemTypeID;
                                    default:
                                        DropItemTypeID[0] = CacheManager.ZoneDropMasterData[id.ToString()].zako_dropitem1_type;
                                        DropItemTypeID[1] = CacheManager.ZoneDropMasterData[id.ToString()].zako_dropitem1_id;
                                        return DropItemTypeID;
                                }
                            case (int)DropType.MidBoss:
                                switch (CacheManager.ZoneDropMasterData[id.ToString()].recommend_drop_id1)
                                {
                                    case 1:
                                        DropItemTypeID[0] = CacheManager.ZoneDropMasterData[id.ToString()].mid_dropitem1_type;
                                        DropItemTypeID[1] = CacheManager.ZoneDropMasterData[id.ToString()].mid_dropitem1_id;
                                        return DropItemTypeID;
                                    case 2:
                                        DropItemTypeID[0] = CacheManager.ZoneDropMasterData[id.ToString()].mid_dropitem2_type;
                                        DropItemTypeID[1] = CacheManager.ZoneDropMasterData[id.ToString()].mid_dropitem2_id;
                                        return DropItemTypeID;
                                    default:
                                        DropItemTypeID[0] = CacheManager.ZoneDropMasterData[id.ToString()].mid_dropitem1_type;
                                        DropItemTypeID[1] = CacheManager.ZoneDropMasterData[id.ToString()].mid_dropitem1_id;
                                        return DropItemTypeID;
                                }
                            // Worked case: recNum 9 with type1 = 3 and id1 = 2 returns
                            // {bossdropitem2_type, bossdropitem2_id}, as recNum 0 would.
                            case (int)DropType.Boss:
                                switch (CacheManager.ZoneDropMasterData[id.ToString()].recommend_drop_id1)
                                {
                                    case 1:
                                        DropItemTypeID[0] = CacheManager.ZoneDropMasterData[id.ToString()].bossdropitem1_type;
                                        DropItemTypeID[1] = CacheManager.ZoneDropMasterData[id.ToString()].bossdropitem1_id;
                                        return DropItemTypeID;
                                    case 2:
                                        DropItemTypeID[0] = CacheManager.ZoneDropMasterData[id.ToString()].bossdropitem2_type;
                                        DropItemTypeID[1] = CacheManager.ZoneDropMasterData[id.ToString()].bossdropitem2_id;
                                        return DropItemTypeID;
                                    case 3:
                                        DropItemTypeID[0] = CacheManager.ZoneDropMasterData[id.ToString()].bossdropitem3_type;
                                        DropItemTypeID[1] = CacheManager.ZoneDropMasterData[id.ToString()].bossdropitem3_id;
                                        return DropItemTypeID;
                                    default:
                                        DropItemTypeID[0] = CacheManager.ZoneDropMasterData[id.ToString()].bossdropitem1_type;
                                        DropItemTypeID[1] = CacheManager.ZoneDropMasterData[id.ToString()].bossdropitem1_id;
                                        return DropItemTypeID;
                                }
                            // The unknown-group rules match case 0: boss pairs for numbers 1 to 3.
                            default:
                                switch (CacheManager.ZoneDropMasterData[id.ToString()].recommend_drop_id1)
                                {
                                    case 1:
                                        DropItemTypeID[0] = CacheManager.ZoneDropMasterData[id.ToString()].bossdropitem1_type;
                                        DropItemTypeID[1] = CacheManager.ZoneDropMasterData[id.ToString()].bossdropitem1_id;
                                        return DropItemTypeID;
                                    case 2:
                                        DropItemTypeID[0] = CacheManager.ZoneDropMasterData[id.ToString()].bossdropitem2_type;
                                        DropItemTypeID[1] = CacheManager.ZoneDropMasterData[id.ToString()].bossdropitem2_id;
                                        return DropItemTypeID;
                                    case 3:
                                        DropItemTypeID[0] = CacheManager.ZoneDropMasterData[id.ToString()].bossdropitem3_type;
                                        DropItemTypeID[1] = CacheManager.ZoneDropMasterData[id.ToString()].bossdropitem3_id;
                                        return DropItemTypeID;
                                    // Unmatched group and number give {0, 0} here too.
                                    default:
                                        DropItemTypeID[0] = 0;
                                        DropItemTypeID[1] = 0;
                                        return DropItemTypeID;
                                }
                        }
                }
            // Experience-zone quests read ExperienceZoneDropMasterData with id.ToString() as the
            // key. They use the same slot, group and number rules as QUEST. Each quest-type block
            // has its own copy of the mapping, so a change to the mapping must be made in every
            // block that should follow it.
            case GameDataManager.QuestType.SOLOEXPERIENCEQUEST:
                // recNum chooses the slot exactly as it does for QUEST: 0, 1 and 2 map to chooser
                // columns 1, 2 and 3, and anything else maps to 1.
                switch (recNum)
                {
                    // Slot 1 of the experience row.
                    case 0:
                        // Worked case: id 88 with recommend_drop_type1 = 2 and recommend_drop_id1
                        // = 2 reads ExperienceZoneDropMasterData["88"] and returns
                        // {mid_dropitem2_type, mid_dropitem2_id}.
                        switch (CacheManager.ExperienceZoneDropMasterData[id.ToString()].recommend_drop_type1)
                        {
                            // Two zako pairs; numbers other than 2 read the first pair.
                            case (int)DropType.Zako:
                                switch (CacheManager.ExperienceZoneDropMasterData[id.ToString()].recommend_drop_id1)
                                {
                                    case 1:
                                        DropItemTypeID[0] = CacheManager.ExperienceZoneDropMasterData[id.ToString()].zako_dropitem1_type;
                                        DropItemTypeID[1] = CacheManager.ExperienceZoneDropMasterData[id.ToString()].zako_dropitem1_id;
                                        return DropItemTypeID;
                                    case 2:
                                        DropItemTypeID[0] = CacheManager.ExperienceZoneDropMasterData[id.ToString()].zako_dropitem2_type;
                                        DropItemTypeID[1] = CacheManager.ExperienceZoneDropMasterData[id.ToString()].zako_dropitem2_id;
                                        return DropItemTypeID;
                                    default:
                                        DropItemTypeID[0] = CacheManager.ExperienceZoneDropMasterData[id.ToString()].zako_dropitem1_type;
                                        DropItemTypeID[1] = CacheManager.ExperienceZoneDropMasterData[id.ToString()].zako_dropitem1_id;
                                        return DropItemTypeID;
                                }
                            // MidBoss: two pairs, with the first pair as the fallback.
                            case (int)DropType.MidBoss:
                                switch (CacheManager.ExperienceZoneDropMasterData[id.ToString()].recommend_drop_id1)
                                {
                                    case 1:
                                        DropItemTypeID[0] = CacheManager.ExperienceZoneDropMasterData[id.ToString()].mid_dropitem1_type;
                                        DropItemTypeID[1] = CacheManager.ExperienceZoneDropMasterData[id.ToString()].mid_dropitem1_id;
                                        return DropItemTypeID;
                                    case 2:
                                        DropItemTypeID[0] = CacheManager.ExperienceZoneDropMasterData[id.ToString()].mid_dropitem2_type;
                                        DropItemTypeID[1] = CacheManager.ExperienceZoneDropMasterData[id.ToString()].mid_dropitem2_id;
                                        return DropItemTypeID;
                                    default:
                                        DropItemTypeID[0] = CacheManager.ExperienceZoneDropMasterData[id.ToString()].mid_dropitem1_type;
                                        DropItemTypeID[1] = CacheManager.ExperienceZoneDropMasterData[id.ToString()].mid_dropitem1_id;
                                        return DropItemTypeID;
                                }
                            // Boss: numbers 1 to 3 each select a pair, and other numbers select
                            // pair 1.
                            case (int)DropType.Boss:
                                switch (CacheManager.ExperienceZoneDropMasterData[id.ToString()].recommend_drop_id1)
                                {
                                    case 1:
                                        DropItemTypeID[0] = CacheManager.ExperienceZoneDropMasterData[id.ToString()].bossdropitem1_type;
                                        DropItemTypeID[1] = CacheManager.ExperienceZoneDropMasterData[id.ToString()].bossdropitem1_id;
                                        return DropItemTypeID;
                                    case 2:
                                        DropItemTypeID[0] = CacheManager.ExperienceZoneDropMasterData[id.ToString()].bossdropitem2_type;
                                        DropItemTypeID[1] = CacheManager.ExperienceZoneDropMasterData[id.ToString()].bossdropitem2_id;
                                        return DropItemTypeID;
                                    // Number 3 reaches bossdropitem3 only in the Boss group and
                                    // the unknown-group branch below.
                                    case 3:
                                        DropItemTypeID[0] = CacheManager.ExperienceZoneDropMasterData[id.ToString()].bossdropitem3_type;
                                        DropItemTypeID[1] = CacheManager.ExperienceZoneDropMasterData[id.ToString()].bossdropitem3_id;
                                        return DropItemTypeID;
                                    default:
                                        DropItemTypeID[0] = CacheManager.ExperienceZoneDropMasterData[id.ToString()].bossdropitem1_type;
                                        DropItemTypeID[1] = CacheManager.ExperienceZoneDropMasterData[id.ToString()].bossdropitem1_id;
                                        return DropItemTypeID;
                                }
                            // A group code outside 1..3 still reads boss pairs for numbers 1 to 3.
                            default:
                                switch (CacheManager.ExperienceZoneDropMasterData[id.ToString()].recommend_drop_id1)
                                {
                                    case 1:
                                        DropItemTypeID[0] = CacheManager.ExperienceZoneDropMasterData[id.ToString()].bossdropitem1_type;
                                        DropItemTypeID[1] = CacheManager.ExperienceZoneDropMasterData[id.ToString()].bossdropitem1_id;
                                        return DropItemTypeID;
                                    case 2:
                                        DropItemTypeID[0] = CacheManager.ExperienceZoneDropMasterData[id.ToString()].bossdropitem2_type;
                                        DropItemTypeID[1] = CacheManager.ExperienceZoneDropMasterData[id.ToString()].bossdropitem2_id;
                                        return DropItemTypeID;
                                    case 3:
                                        DropItemTypeID[0] = CacheManager.ExperienceZoneDropMasterData[id.ToString()].bossdropitem3_type;
                                        DropItemTypeID[1] = CacheManager.ExperienceZoneDropMasterData[id.ToString()].bossdropitem3_id;
                                        return DropItemTypeID;
                                    // Both unmatched: {0, 0}.
                                    default:
                                        DropItemTypeID[0] = 0;
                                        DropItemTypeID[1] = 0;
                                        return DropItemTypeID;
                                }
                        }
                    // Slot 2 of the experience row reads recommend_drop_type2 and
                    // recommend_drop_id2.
                    case 1:
                        // Worked case: type2 = 1 and id2 = 2 returns {zako_dropitem2_type,
                        // zako_dropitem2_id}.
                        switch (CacheManager.ExperienceZoneDropMasterData[id.ToString()].recommend_drop_type2)
                        {
                            // The zako mapping is the same as in slot 1, only driven by id2.
                            case (int)DropType.Zako:
                                switch (CacheManager.ExperienceZoneDropMasterData[id.ToString()].recommend_drop_id2)
                                {
                                    case 1:
                                        DropItemTypeID[0] = CacheManager.ExperienceZoneDropMasterData[id.ToString()].zako_dropitem1_type;
                                        DropItemTypeID[1] = CacheManager.ExperienceZoneDropMasterData[id.ToString()].zako_dropitem1_id;
                                        return DropItemTypeID;
                                    case 2:
                                        DropItemTypeID[0] = CacheManager.ExperienceZoneDropMasterData[id.ToString()].zako_dropitem2_type;
                                        DropItemTypeID[1] = CacheManager.ExperienceZoneDropMasterData[id.ToString()].zako_dropitem2_id;
                                        return DropItemTypeID;
                                    default:
                                        DropItemTypeID[0] = CacheManager.ExperienceZoneDropMasterData[id.ToString()].zako_dropitem1_type;
                                        DropItemTypeID[1] = CacheManager.ExperienceZoneDropMasterData[id.ToString()].zako_dropitem1_id;
                                        return DropItemTypeID;
                                }
                            // MidBoss for slot 2 falls back to mid pair 1 when id2 is anything but
                            // 2.
                            case (int)DropType.MidBoss:
                                switch (CacheManager.ExperienceZoneDropMasterData[id.ToString()].recommend_drop_id2)
                                {
                                    case 1:
                                        DropItemTypeID[0] = CacheManager.ExperienceZoneDropMasterData[id.ToString()].mid_dropitem1_type;
                                        DropItemTypeID[1] = CacheManager.ExperienceZoneDropMasterData[id.ToString()].mid_dropitem1_id;
                                        return DropItemTypeID;
                                    case 2:
                                        DropItemTypeID[0] = CacheManager.ExperienceZoneDropMasterData[id.ToString()].mid_dropitem2_type;
                                        DropItemTypeID[1] = CacheManager.ExperienceZoneDropMasterData[id.ToString()].mid_dropitem2_id;
                                        return DropItemTypeID;
                                    default:
                                        DropItemTypeID[0] = CacheManager.ExperienceZoneDropMasterData[id.ToString()].mid_dropitem1_type;
                                        DropItemTypeID[1] = CacheManager.ExperienceZoneDropMasterData[id.ToString()].mid_dropitem1_id;
                                        return DropItemTypeID;
                                }
                            // Boss for slot 2 maps id2 values 1, 2 and 3 to the three boss pairs.
                            case (int)DropType.Boss:
                                switch (CacheManager.ExperienceZoneDropMasterData[id.ToString()].recommend_drop_id2)
                                {
                                    case 1:
                                        DropItemTypeID[0] = CacheManager.ExperienceZoneDropMasterData[id.ToString()].bossdropitem1_type;
                                        DropItemTypeID[1] = CacheManager.ExperienceZoneDropMasterData[id.ToString()].bossdropitem1_id;
                                        return DropItemTypeID;
                                    case 2:
                                        DropItemTypeID[0] = CacheManager.ExperienceZoneDropMasterData[id.ToString()].bossdropitem2_type;
                                        DropItemTypeID[1] = CacheManager.ExperienceZoneDropMasterData[id.ToString()].bossdropitem2_id;
                                        return DropItemTypeID;
                                    case 3:
                                        DropItemTypeID[0] = CacheManager.ExperienceZoneDropMasterData[id.ToString()].bossdropitem3_type;
                                        DropItemTypeID[1] = CacheManager.ExperienceZoneDropMasterData[id.ToString()].bossdropitem3_id;
                                        return DropItemTypeID;
                                    default:
                                        DropItemTypeID[0] = CacheManager.ExperienceZoneDropMasterData[id.ToString()].bossdropitem1_type;
                                        DropItemTypeID[1] = CacheManager.ExperienceZoneDropMasterData[id.ToString()].bossdropitem1_id;
                                        return DropItemTypeID;
                                }
                            // Unknown group for slot 2 uses the boss pairs by id2.
                            default:
                                switch (CacheManager.ExperienceZoneDropMasterData[id.ToString()].recommend_drop_id2)
                                {
                                    case 1:
                                        DropItemTypeID[0] = CacheManager.ExperienceZoneDropMasterData[id.ToString()].bossdropitem1_type;
                                        DropItemTypeID[1] = CacheManager.ExperienceZoneDropMasterData[id.ToString()].bossdropitem1_id;
                                        return DropItemTypeID;
                                    case 2:
                                        DropItemTypeID[0] = CacheManager.ExperienceZoneDropMasterData[id.ToString()].bossdropitem2_type;
                                        DropItemTypeID[1] = CacheManager.ExperienceZoneDropMasterData[id.ToString()].bossdropitem2_id;
                                        return DropItemTypeID;
                                    case 3:
                                        DropItemTypeID[0] = CacheManager.ExperienceZoneDropMasterData[id.ToString()].bossdropitem3_type;
                                        DropItemTypeID[1] = CacheManager.ExperienceZoneDropMasterData[id.ToString()].bossdropitem3_id;
                                        return DropItemTypeID;
                                    // Worked case: type2 = 0 and id2 = 4 returns {0, 0}.
                                    default:
                                        DropItemTypeID[0] = 0;
                                        DropItemTypeID[1] = 0;
                                        return DropItemTypeID;
                                }
                        }
                    // Slot 3 of the experience row reads recommend_drop_type3 and
                    // recommend_drop_id3.
                    case 2:
                        switch (CacheManager.ExperienceZoneDropMasterData[id.ToString()].recommend_drop_type3)
                        {
                            // Worked case: type3 = 1 and id3 = 9 falls to this group's default and
                            // returns the first zako pair.
                            case (int)DropType.Zako:
                                switch (CacheManager.ExperienceZoneDropMasterData[id.ToString()].recommend_drop_id3)
                                {
                                    case 1:
                                        DropItemTypeID[0] = CacheManager.ExperienceZoneDropMasterData[id.ToString()].zako_dropitem1_type;
                                        DropItemTypeID[1] = CacheManager.ExperienceZoneDropMasterData[id.ToString()].zako_dropitem1_id;
                                        return DropItemTypeID;
                                    case 2:
                                        DropItemTypeID[0] = CacheManager.ExperienceZoneDropMasterData[id.ToString()].zako_dropitem2_type;
                                        DropItemTypeID[1] = CacheManager.ExperienceZoneDropMasterData[id.ToString()].zako_dropitem2_id;
                                        return DropItemTypeID;
                                    default:
                                        DropItemTypeID[0] = CacheManager.ExperienceZoneDropMasterData[id.ToString()].zako_dropitem1_type;
                                        DropItemTypeID[1] = CacheManager.ExperienceZoneDropMasterData[id.ToString()].zako_dropitem1_id;
                                        return DropItemTypeID;
                                }
                            // MidBoss for slot 3: only id3 = 2 selects the second mid pair.
                            case (int)DropType.MidBoss:
                                switch (CacheManager.ExperienceZoneDropMasterData[id.ToString()].recommend_drop_id3)
                                {
                                    case 1:
                                        DropItemTypeID[0] = CacheManager.ExperienceZoneDropMasterData[id.ToString()].mid_dropitem1_type;
                                        DropItemTypeID[1] = CacheManager.ExperienceZoneDropMasterData[id.ToString()].mid_dropitem1_id;
                                        return DropItemTypeID;
                                    case 2:
                                        DropItemTypeID[0] = CacheManager.ExperienceZoneDropMasterData[id.ToString()].mid_dropitem2_type;
                                        DropItemTypeID[1] = CacheManager.ExperienceZoneDropMasterData[id.ToString()].mid_dropitem2_id;
                                        return DropItemTypeID;
                                    default:
                                        DropItemTypeID[0] = CacheManager.ExperienceZoneDropMasterData[id.ToString()].mid_dropitem1_type;
                                        DropItemTypeID[1] = CacheManager.ExperienceZoneDropMasterData[id.ToString()].mid_dropitem1_id;
                                        return DropItemTypeID;
                                }
                            // Boss for slot 3: id3 = 2 returns {bossdropitem2_type,
                            // bossdropitem2_id}.
                            case (int)DropType.Boss:
                                switch (CacheManager.ExperienceZoneDropMasterData[id.ToString()].recommend_drop_id3)
                                {
                                    case 1:
                                        DropItemTypeID[0] = CacheManager.ExperienceZoneDropMasterData[id.ToString()].bossdropitem1_type;
                                        DropItemTypeID[1] = CacheManager.ExperienceZoneDropMasterData[id.ToString()].bossdropitem1_id;
                                        return DropItemTypeID;
                                    case 2:
                                        DropItemTypeID[0] = CacheManager.ExperienceZoneDropMasterData[id.ToString()].bossdropitem2_type;
                                        DropItemTypeID[1] = CacheManager.ExperienceZoneDropMasterData[id.ToString()].bossdropitem2_id;
                                        return DropItemTypeID;
                                    case 3:
                                        DropItemTypeID[0] = CacheManager.ExperienceZoneDropMasterData[id.ToString()].bossdropitem3_type;
                                        DropItemTypeID[1] = CacheManager.ExperienceZoneDropMasterData[id.ToString()].bossdropitem3_id;
                                        return DropItemTypeID;
                                    default:
                                        DropItemTypeID[0] = CacheManager.ExperienceZoneDropMasterData[id.ToString()].bossdropitem1_type;
                                        DropItemTypeID[1] = CacheManager.ExperienceZoneDropMasterData[id.ToString()].bossdropitem1_id;
                                        return DropItemTypeID;
                                }
                            // Unknown group for slot 3 still reaches boss pairs for id3 values 1
                            // to 3.
                            default:
                                switch (CacheManager.ExperienceZoneDropMasterData[id.ToString()].recommend_drop_id3)
                                {
                                    case 1:
                                        DropItemTypeID[0] = CacheManager.ExperienceZoneDropMasterData[id.ToString()].bossdropitem1_type;
                                        DropItemTypeID[1] = CacheManager.ExperienceZoneDropMasterData[id.ToString()].bossdropitem1_id;
                                        return DropItemTypeID;
                                    case 2:
                                        DropItemTypeID[0] = CacheManager.ExperienceZoneDropMasterData[id.ToString()].bossdropitem2_type;
                                        DropItemTypeID[1] = CacheManager.ExperienceZoneDropMasterData[id.ToString()].bossdropitem2_id;
                                        return DropItemTypeID;
                                    case 3:
                                        DropItemTypeID[0] = CacheManager.ExperienceZoneDropMasterData[id.ToString()].bossdropitem3_type;
                                        DropItemTypeID[1] = CacheManager.ExperienceZoneDropMasterData[id.ToString()].bossdropitem3_id;
                                        return DropItemTypeID;
                                    // Zeros only when both type3 and id3 are unmatched.
                                    default:
                                        DropItemTypeID[0] = 0;
                                        DropItemTypeID[1] = 0;
                                        return DropItemTypeID;
                                }
                        }
                    // recNum outside 0..2 reuses the slot 1 chooser columns of the experience row.
                    default:
                        // So recNum 5 and recNum 0 give the same pair for the same row.
                        switch (CacheManager.ExperienceZoneDropMasterData[id.ToString()].recommend_drop_type1)
                        {
                            case (int)DropType.Zako:
                                switch (CacheManager.ExperienceZoneDropMasterData[id.ToString()].recommend_drop_id1)
                                {
                                    case 1:
                                        DropItemTypeID[0] = CacheManager.ExperienceZoneDropMasterData[id.ToString()].zako_dropitem1_type;
                                        DropItemTypeID[1] = CacheManager.ExperienceZoneDropMasterData[id.ToString()].zako_dropitem1_id;
                                        return DropItemTypeID;
                                    case 2:
                                        DropItemTypeID[0] = CacheManager.ExperienceZoneDropMasterData[id.ToString()].zako_dropitem2_type;
                                        DropItemTypeID[1] = CacheManager.ExperienceZoneDropMasterData[id.ToString()].zako_dropitem2_id;
                                        return DropItemTypeID;
                                    default:
                                        DropItemTypeID[0] = CacheManager.ExperienceZoneDropMasterData[id.ToString()].zako_dropitem1_type;
                                        DropItemTypeID[1] = CacheManager.ExperienceZoneDropMasterData[id.ToString()].zako_dropitem1_id;
                                        return DropItemTypeID;
                                }
                            case (int)DropType.MidBoss:
                                switch (CacheManager.ExperienceZoneDropMasterData[id.ToString()].recommend_drop_id1)
                                {
                                    case 1:
                                        DropItemTypeID[0] = CacheManager.ExperienceZoneDropMasterData[id.ToString()].mid_dropitem1_type;
                                        DropItemTypeID[1] = CacheManager.ExperienceZoneDropMasterData[id.ToString()].mid_dropitem1_id;
                                        return DropItemTypeID;
                                    case 2:
                                        DropItemTypeID[0] = CacheManager.ExperienceZoneDropMasterData[id.ToString()].mid_dropitem2_type;
                                        DropItemTypeID[1] = CacheManager.ExperienceZoneDropMasterData[id.ToString()].mid_dropitem2_id;
                                        return DropItemTypeID;
                                    default:
                                        DropItemTypeID[0] = CacheManager.ExperienceZoneDropMasterData[id.ToString()].mid_dropitem1_type;
                                        DropItemTypeID[1] = CacheManager.ExperienceZoneDropMasterData[id.ToString()].mid_dropitem1_id;
                                        return DropItemTypeID;
                                }
                            // Worked case: type1 = 3 with id1 = 0 returns boss pair 1, because the
                            // group is known.
                            case (int)DropType.Boss:
                                switch (CacheManager.ExperienceZoneDropMasterData[id.ToString()].recommend_drop_id1)
                                {
                                    case 1:
                                        DropItemTypeID[0] = CacheManager.ExperienceZoneDropMasterData[id.ToString()].bossdropitem1_type;
                                        DropItemTypeID[1] = CacheManager.ExperienceZoneDropMasterData[id.ToString()].bossdropitem1_id;
                                        return DropItemTypeID;
                                    case 2:
                                        DropItemTypeID[0] = CacheManager.ExperienceZoneDropMasterData[id.ToString()].bossdropitem2_type;
                                        DropItemTypeID[1] = CacheManager.ExperienceZoneDropMasterData[id.ToString()].bossdropitem2_id;
                                        return DropItemTypeID;
                                    case 3:
                                        DropItemTypeID[0] = CacheManager.ExperienceZoneDropMasterData[id.ToString()].bossdropitem3_type;
                                        DropItemTypeID[1] = CacheManager.ExperienceZoneDropMasterData[id.ToString()].bossdropitem3_id;
                                        return DropItemTypeID;
                                    default:
                                        DropItemTypeID[0] = CacheManager.ExperienceZoneDropMasterData[id.ToString()].bossdropitem1_type;
                                        DropItemTypeID[1] = CacheManager.ExperienceZoneDropMasterData[id.ToString()].bossdropitem1_id;
                                        return DropItemTypeID;
                                }
                            // Unknown group: numbers 1 to 3 map to boss pairs.
                            default:
                                switch (CacheManager.ExperienceZoneDropMasterData[id.ToString()].recommend_drop_id1)
                                {
                                    case 1:
                                        DropItemTypeID[0] = CacheManager.ExperienceZoneDropMasterData[id.ToString()].bossdropitem1_type;
                                        DropItemTypeID[1] = CacheManager.ExperienceZoneDropMasterData[id.ToString()].bossdropitem1_id;
                                        return DropItemTypeID;
                                    case 2:
                                        DropItemTypeID[0] = CacheManager.ExperienceZoneDropMasterData[id.ToString()].bossdropitem2_type;
                                        DropItemTypeID[1] = CacheManager.ExperienceZoneDropMasterData[id.ToString()].bossdropitem2_id;
                                        return DropItemTypeID;
                                    case 3:
                                        DropItemTypeID[0] = CacheManager.ExperienceZoneDropMasterData[id.ToString()].bossdropitem3_type;
                                        DropItemTypeID[1] = CacheManager.ExperienceZoneDropMasterData[id.ToString()].bossdropitem3_id;
                                        return DropItemTypeID;
                                    // Both unmatched: {0, 0}.
                                    default:
                                        DropItemTypeID[0] = 0;
                                        DropItemTypeID[1] = 0;
                                        return DropItemTypeID;
                                }
                        }
                }
            // Battle-step rows read BattleStepDropMasterData. Each named group reads only its
            // first pair: the if tests whether the item number is 1, but for Zako, MidBoss and
            // Boss both branches copy the same dropitem1 fields. The number changes the result
            // only in the unknown-group branch, where 1 gives the first boss pair and any other
            // number gives {0, 0}.
            case GameDataManager.QuestType.BATTLESTEP:
                // recNum maps to the slots as in the other quest types. Values outside 0..2 read
                // slot 1.
                switch (recNum)
                {
                    // Slot 1 of the battle-step row.
                    case 0:
                        // Worked case: id 40 with recommend_drop_type1 = 2 reads
                        // BattleStepDropMasterData["40"] and returns {mid_dropitem1_type,
                        // mid_dropitem1_id} whatever recommend_drop_id1 holds.
                        switch (CacheManager.BattleStepDropMasterData[id.ToString()].recommend_drop_type1)
                        {
                            // Each case here returns from both arms of its if, so the end of the
                            // case is unreachable and no break is needed.
                            case (int)DropType.Zako:
                                // Worked case: recommend_drop_id1 = 2 takes the else arm and still
                                // returns {zako_dropitem1_type, zako_dropitem1_id}.
                                if (CacheManager.BattleStepDropMasterData[id.ToString()].recommend_drop_id1 == 1)
                                {
                                    DropItemTypeID[0] = CacheManager.BattleStepDropMasterData[id.ToString()].zako_dropitem1_type;
                                    DropItemTypeID[1] = CacheManager.BattleStepDropMasterData[id.ToString()].zako_dropitem1_id;
                                    return DropItemTypeID;
                                }
                                else
                                {
                                    // The else arm covers every number except 1 and copies the
                                    // same first zako pair.
                                    DropItemTypeID[0] = CacheManager.BattleStepDropMasterData[id.ToString()].zako_dropitem1_type;
                                    DropItemTypeID[1] = CacheManager.BattleStepDropMasterData[id.ToString()].zako_dropitem1_id;
                                    return DropItemTypeID;
                                }

                            // MidBoss returns mid_dropitem1 for any item number.
                            case (int)DropType.MidBoss:
                                if (CacheManager.BattleStepDropMasterData[id.ToString()].recommend_drop_id1 == 1)
                                {
                                    DropItemTypeID[0] = CacheManager.BattleStepDropMasterData[id.ToString()].mid_dropitem1_type;
                                    DropItemTypeID[1] = CacheManager.BattleStepDropMasterData[id.ToString()].mid_dropitem1_id;
                                    return DropItemTypeID;
                                }
                                else
                                {
                                    // Numbers other than 1 read mid_dropitem1 as well.
                                    DropItemTypeID[0] = CacheManager.BattleStepDropMasterData[id.ToString()].mid_dropitem1_type;
                                    DropItemTypeID[1] = CacheManager.BattleStepDropMasterData[id.ToString()].mid_dropitem1_id;
                                    return DropItemTypeID;
                                }
                            // Boss returns bossdropitem1 whatever the number. This block never
                            // reads bossdropitem2 or bossdropitem3.
                            case (int)DropType.Boss:
                                if (CacheManager.BattleStepDropMasterData[id.ToString()].recommend_drop_id1 == 1)
                                {
                                    DropItemTypeID[0] = CacheManager.BattleStepDropMasterData[id.ToString()].bossdropitem1_type;
                                    DropItemTypeID[1] = CacheManager.BattleStepDropMasterData[id.ToString()].bossdropitem1_id;
                                    return DropItemTypeID;
                                }
                                else
                                {
                                    // For example, recommend_drop_id1 = 3 still gives boss pair 1.
                                    DropItemTypeID[0] = CacheManager.BattleStepDropMasterData[id.ToString()].bossdropitem1_type;
                                    DropItemTypeID[1] = CacheManager.BattleStepDropMasterData[id.ToString()].bossdropitem1_id;
                                    return DropItemTypeID;
                                }
                            // Unknown group: only item number 1 yields an item, the first boss
                            // pair.
                            default:
                                if (CacheManager.BattleStepDropMasterData[id.ToString()].recommend_drop_id1 == 1)
                                {
                                    DropItemTypeID[0] = CacheManager.BattleStepDropMasterData[id.ToString()].bossdropitem1_type;
                                    DropItemTypeID[1] = CacheManager.BattleStepDropMasterData[id.ToString()].bossdropitem1_id;
                                    return DropItemTypeID;
                                }
                                else
                                {
                                    // Any number other than 1 here, such as 2 or 3, returns {0,
                                    // 0}, even though QUEST would map those numbers to boss pairs
                                    // 2 and 3.
                                    DropItemTypeID[0] = 0;
                                    DropItemTypeID[1] = 0;
                                    return DropItemTypeID;
                                }
                        }

                    // Slot 2 of the battle-step row reads recommend_drop_type2 and
                    // recommend_drop_id2 under the same first-pair rules.
                    case 1:
                        // Worked case: recNum 1 with type2 = 3 returns {bossdropitem1_type,
                        // bossdropitem1_id} for any id2.
                        switch (CacheManager.BattleStepDropMasterData[id.ToString()].recommend_drop_type2)
                        {
                            // Zako gives zako pair 1 in both arms.
                            case (int)DropType.Zako:
                                if (CacheManager.BattleStepDropMasterData[id.ToString()].recommend_drop_id2 == 1)
                                {
                                    DropItemTypeID[0] = CacheManager.BattleStepDropMasterData[id.ToString()].zako_dropitem1_type;
                                    DropItemTypeID[1] = CacheManager.BattleStepDropMasterData[id.ToString()].zako_dropitem1_id;
                                    return DropItemTypeID;
                                }
                                else
                                {
                                    // id2 values other than 1 land here with the same result.
                                    DropItemTypeID[0] = CacheManager.BattleStepDropMasterData[id.ToString()].zako_dropitem1_type;
                                    DropItemTypeID[1] = CacheManager.BattleStepDropMasterData[id.ToString()].zako_dropitem1_id;
                                    return DropItemTypeID;
                                }
                            // MidBoss gives mid pair 1 in both arms.
                            case (int)DropType.MidBoss:
                                if (CacheManager.BattleStepDropMasterData[id.ToString()].recommend_drop_id2 == 1)
                                {
                                    DropItemTypeID[0] = CacheManager.BattleStepDropMasterData[id.ToString()].mid_dropitem1_type;
                                    DropItemTypeID[1] = CacheManager.BattleStepDropMasterData[id.ToString()].mid_dropitem1_id;
                                    return DropItemTypeID;
                                }
                                else
                                {
                                    DropItemTypeID[0] = CacheManager.BattleStepDropMasterData[id.ToString()].mid_dropitem1_type;
                                    DropItemTypeID[1] = CacheManager.BattleStepDropMasterData[id.ToString()].mid_dropitem1_id;
                                    return DropItemTypeID;
                                }
                            // Boss gives boss pair 1 in both arms.
                            case (int)DropType.Boss:
                                if (CacheManager.BattleStepDropMasterData[id.ToString()].recommend_drop_id2 == 1)
                                {
                                    DropItemTypeID[0] = CacheManager.BattleStepDropMasterData[id.ToString()].bossdropitem1_type;
                                    DropItemTypeID[1] = CacheManager.BattleStepDropMasterData[id.ToString()].bossdropitem1_id;
                                    return DropItemTypeID;
                                }
                                else
                                {
                                    DropItemTypeID[0] = CacheManager.BattleStepDropMasterData[id.ToString()].bossdropitem1_type;
                                    DropItemTypeID[1] = CacheManager.BattleStepDropMasterData[id.ToString()].bossdropitem1_id;
                                    return DropItemTypeID;
                                }
                            // Unknown group for slot 2: only id2 = 1 yields boss pair 1.
                            default:
                                if (CacheManager.BattleStepDropMasterData[id.ToString()].recommend_drop_id2 == 1)
                                {
                                    DropItemTypeID[0] = CacheManager.BattleStepDropMasterData[id.ToString()].bossdropitem1_type;
                                    DropItemTypeID[1] = CacheManager.BattleStepDropMasterData[id.ToString()].bossdropitem1_id;
                                    return DropItemTypeID;
                                }
                                else
                                {
                                    // Worked case: type2 = 0 and id2 = 2 returns {0, 0}.
                                    DropItemTypeID[0] = 0;
                                    DropItemTypeID[1] = 0;
                                    return DropItemTypeID;
                                }
                        }

                    // Slot 3 of the battle-step row reads recommend_drop_type3 and
                    // recommend_drop_id3.
                    case 2:
                        switch (CacheManager.BattleStepDropMasterData[id.ToString()].recommend_drop_type3)
                        {
                            // Worked case: type3 = 1 with id3 = 1 or id3 = 2 returns
                            // {zako_dropitem1_type, zako_dropitem1_id}.
                            case (int)DropType.Zako:
                                if (CacheManager.BattleStepDropMasterData[id.ToString()].recommend_drop_id3 == 1)
                                {
                                    DropItemTypeID[0] = CacheManager.BattleStepDropMasterData[id.ToString()].zako_dropitem1_type;
                                    DropItemTypeID[1] = CacheManager.BattleStepDropMasterData[id.ToString()].zako_dropitem1_id;
                                    return DropItemTypeID;
                                }
                                else
                                {
                                    DropItemTypeID[0] = CacheManager.BattleStepDropMasterData[id.ToString()].zako_dropitem1_type;
                                    DropItemTypeID[1] = CacheManager.BattleStepDropMasterData[id.ToString()].zako_dropitem1_id;
                                    return DropItemTypeID;
                                }
                            // MidBoss for slot 3: mid pair 1 for any id3.
                            case (int)DropType.MidBoss:
                                if (CacheManager.BattleStepDropMasterData[id.ToString()].recommend_drop_id3 == 1)
                                {
                                    DropItemTypeID[0] = CacheManager.BattleStepDropMasterData[id.ToString()].mid_dropitem1_type;
                                    DropItemTypeID[1] = CacheManager.BattleStepDropMasterData[id.ToString()].mid_dropitem1_id;
                                    return DropItemTypeID;
                                }
                                else
                                {
                                    DropItemTypeID[0] = CacheManager.BattleStepDropMasterData[id.ToString()].mid_dropitem1_type;
                                    DropItemTypeID[1] = CacheManager.BattleStepDropMasterData[id.ToString()].mid_dropitem1_id;
                                    return DropItemTypeID;
                                }
                            // Boss for slot 3: boss pair 1 for any id3.
                            case (int)DropType.Boss:
                                if (CacheManager.BattleStepDropMasterData[id.ToString()].recommend_drop_id3 == 1)
                                {
                                    DropItemTypeID[0] = CacheManager.BattleStepDropMasterData[id.ToString()].bossdropitem1_type;
                                    DropItemTypeID[1] = CacheManager.BattleStepDropMasterData[id.ToString()].bossdropitem1_id;
                                    return DropItemTypeID;
                                }
                                else
                                {
                                    DropItemTypeID[0] = CacheManager.BattleStepDropMasterData[id.ToString()].bossdropitem1_type;
                                    DropItemTypeID[1] = CacheManager.BattleStepDropMasterData[id.ToString()].bossdropitem1_id;
                                    return DropItemTypeID;
                                }
                            // Unknown group for slot 3: id3 must be exactly 1 to yield an item.
                            default:
                                if (CacheManager.BattleStepDropMasterData[id.ToString()].recommend_drop_id3 == 1)
                                {
                                    DropItemTypeID[0] = CacheManager.BattleStepDropMasterData[id.ToString()].bossdropitem1_type;
                                    DropItemTypeID[1] = CacheManager.BattleStepDropMasterData[id.ToString()].bossdropitem1_id;
                                    return DropItemTypeID;
                                }
                                else
                                {
                                    // Any other id3 gives {0, 0}.
                                    DropItemTypeID[0] = 0;
                                    DropItemTypeID[1] = 0;
                                    return DropItemTypeID;
                                }
                        }

                    // recNum outside 0..2 reads slot 1 of the battle-step row with the same
                    // first-pair rules.
                    default:
                        // Worked case: recNum -1 with type1 = 2 returns {mid_dropitem1_type,
                        // mid_dropitem1_id}.
                        switch (CacheManager.BattleStepDropMasterData[id.ToString()].recommend_drop_type1)
                        {
                            case (int)DropType.Zako:
                                if (CacheManager.BattleStepDropMasterData[id.ToString()].recommend_drop_id1 == 1)
                                {
                                    DropItemTypeID[0] = CacheManager.BattleStepDropMasterData[id.ToString()].zako_dropitem1_type;
                                    DropItemTypeID[1] = CacheManager.BattleStepDropMasterData[id.ToString()].zako_dropitem1_id;
                                    return DropItemTypeID;
                                }
                                else
                                {
                                    DropItemTypeID[0] = CacheManager.BattleStepDropMasterData[id.ToString()].zako_dropitem1_type;
                                    DropItemTypeID[1] = CacheManager.BattleStepDropMasterData[id.ToString()].zako_dropitem1_id;
                                    return DropItemTypeID;
                                }
                            case (int)DropType.MidBoss:
                                if (CacheManager.BattleStepDropMasterData[id.ToString()].recommend_drop_id1 == 1)
                                {
                                    DropItemTypeID[0] = CacheManager.BattleStepDropMasterData[id.ToString()].mid_dropitem1_type;
                                    DropItemTypeID[1] = CacheManager.BattleStepDropMasterData[id.ToString()].mid_dropitem1_id;
                                    return DropItemTypeID;
                                }
                                else
                                {
                                    DropItemTypeID[0] = CacheManager.BattleStepDropMasterData[id.ToString()].mid_dropitem1_type;
                                    DropItemTypeID[1] = CacheManager.BattleStepDropMasterData[id.ToString()].mid_dropitem1_id;
                                    return DropItemTypeID;
                                }
                            // Boss again reads pair 1 only.
                            case (int)DropType.Boss:
                                if (CacheManager.BattleStepDropMasterData[id.ToString()].recommend_drop_id1 == 1)
                                {
                                    DropItemTypeID[0] = CacheManager.BattleStepDropMasterData[id.ToString()].bossdropitem1_type;
                                    DropItemTypeID[1] = CacheManager.BattleStepDropMasterData[id.ToString()].bossdropitem1_id;
                                    return DropItemTypeID;
                                }
                                else
                                {
                                    DropItemTypeID[0] = CacheManager.BattleStepDropMasterData[id.ToString()].bossdropitem1_type;
                                    DropItemTypeID[1] = CacheManager.BattleStepDropMasterData[id.ToString()].bossdropitem1_id;
                                    return DropItemTypeID;
                                }
                            // Unknown group: number 1 gives boss pair 1.
                            default:
                                if (CacheManager.BattleStepDropMasterData[id.ToString()].recommend_drop_id1 == 1)
                                {
                                    DropItemTypeID[0] = CacheManager.BattleStepDropMasterData[id.ToString()].bossdropitem1_type;
                                    DropItemTypeID[1] = CacheManager.BattleStepDropMasterData[id.ToString()].bossdropitem1_id;
                                    return DropItemTypeID;
                                }
                                else
                                {
                                    // Other numbers give {0, 0}.
                                    DropItemTypeID[0] = 0;
                                    DropItemTypeID[1] = 0;
                                    return DropItemTypeID;
                                }
                        }
                }
            // Multi quests read MultiQuestDropMasterData with id.ToString() as the key. The slot,
            // group and number rules are those of QUEST: two zako pairs, two mid pairs and three
            // boss pairs.
            case GameDataManager.QuestType.MULTIQUEST:
                // recNum 0, 1 and 2 choose chooser column pairs 1, 2 and 3; other values read pair
                // 1.
                switch (recNum)
                {
                    // Slot 1 of the multi row.
                    case 0:
                        // Worked case: id 512 with type1 = 1 and id1 = 2 reads
                        // MultiQuestDropMasterData["512"] and returns {zako_dropitem2_type,
                        // zako_dropitem2_id}.
                        switch (CacheManager.MultiQuestDropMasterData[id.ToString()].recommend_drop_type1)
                        {
                            // Zako: only number 2 selects the second pair.
                            case (int)DropType.Zako:
                                switch (CacheManager.MultiQuestDropMasterData[id.ToString()].recommend_drop_id1)
                                {
                                    case 1:
                                        DropItemTypeID[0] = CacheManager.MultiQuestDropMasterData[id.ToString()].zako_dropitem1_type;
                                        DropItemTypeID[1] = CacheManager.MultiQuestDropMasterData[id.ToString()].zako_dropitem1_id;
                                        return DropItemTypeID;
                                    case 2:
                                        DropItemTypeID[0] = CacheManager.MultiQuestDropMasterData[id.ToString()].zako_dropitem2_type;
                                        DropItemTypeID[1] = CacheManager.MultiQuestDropMasterData[id.ToString()].zako_dropitem2_id;
                                        return DropItemTypeID;
                                    default:
                                        DropItemTypeID[0] = CacheManager.MultiQuestDropMasterData[id.ToString()].zako_dropitem1_type;
                                        DropItemTypeID[1] = CacheManager.MultiQuestDropMasterData[id.ToString()].zako_dropitem1_id;
                                        return DropItemTypeID;
                                }
                            // MidBoss: only number 2 selects the second pair.
                            case (int)DropType.MidBoss:
                                switch (CacheManager.MultiQuestDropMasterData[id.ToString()].recommend_drop_id1)
                                {
                                    case 1:
                                        DropItemTypeID[0] = CacheManager.MultiQuestDropMasterData[id.ToString()].mid_dropitem1_type;
                                        DropItemTypeID[1] = CacheManager.MultiQuestDropMasterData[id.ToString()].mid_dropitem1_id;
                                        return DropItemTypeID;
                                    case 2:
                                        DropItemTypeID[0] = CacheManager.MultiQuestDropMasterData[id.ToString()].mid_dropitem2_type;
                                        DropItemTypeID[1] = CacheManager.MultiQuestDropMasterData[id.ToString()].mid_dropitem2_id;
                                        return DropItemTypeID;
                                    default:
                                        DropItemTypeID[0] = CacheManager.MultiQuestDropMasterData[id.ToString()].mid_dropitem1_type;
                                        DropItemTypeID[1] = CacheManager.MultiQuestDropMasterData[id.ToString()].mid_dropitem1_id;
                                        return DropItemTypeID;
                                }
                            // Boss: numbers 1 to 3 select their own pair, and others select pair
                            // 1.
                            case (int)DropType.Boss:
                                switch (CacheManager.MultiQuestDropMasterData[id.ToString()].recommend_drop_id1)
                                {
                                    case 1:
                                        DropItemTypeID[0] = CacheManager.MultiQuestDropMasterData[id.ToString()].bossdropitem1_type;
                                        DropItemTypeID[1] = CacheManager.MultiQuestDropMasterData[id.ToString()].bossdropitem1_id;
                                        return DropItemTypeID;
                                    case 2:
                                        DropItemTypeID[0] = CacheManager.MultiQuestDropMasterData[id.ToString()].bossdropitem2_type;
                                        DropItemTypeID[1] = CacheManager.MultiQuestDropMasterData[id.ToString()].bossdropitem2_id;
                                        return DropItemTypeID;
                                    // Number 3 reads bossdropitem3.
                                    case 3:
                                        DropItemTypeID[0] = CacheManager.MultiQuestDropMasterData[id.ToString()].bossdropitem3_type;
                                        DropItemTypeID[1] = CacheManager.MultiQuestDropMasterData[id.ToString()].bossdropitem3_id;
                                        return DropItemTypeID;
                                    default:
                                        DropItemTypeID[0] = CacheManager.MultiQuestDropMasterData[id.ToString()].bossdropitem1_type;
                                        DropItemTypeID[1] = CacheManager.MultiQuestDropMasterData[id.ToString()].bossdropitem1_id;
                                        return DropItemTypeID;
                                }
                            // Unknown group: boss pairs by number, with zeros for unmatched
                            // numbers.
                            default:
                                switch (CacheManager.MultiQuestDropMasterData[id.ToString()].recommend_drop_id1)
                                {
                                    case 1:
                                        DropItemTypeID[0] = CacheManager.MultiQuestDropMasterData[id.ToString()].bossdropitem1_type;
                                        DropItemTypeID[1] = CacheManager.MultiQuestDropMasterData[id.ToString()].bossdropitem1_id;
                                        return DropItemTypeID;
                                    case 2:
                                        DropItemTypeID[0] = CacheManager.MultiQuestDropMasterData[id.ToString()].bossdropitem2_type;
                                        DropItemTypeID[1] = CacheManager.MultiQuestDropMasterData[id.ToString()].bossdropitem2_id;
                                        return DropItemTypeID;
                                    case 3:
                                        DropItemTypeID[0] = CacheManager.MultiQuestDropMasterData[id.ToString()].bossdropitem3_type;
                                        DropItemTypeID[1] = CacheManager.MultiQuestDropMasterData[id.ToString()].bossdropitem3_id;
                                        return DropItemTypeID;
                                    // Worked case: type1 = 5 and id1 = 0 returns {0, 0}.
                                    default:
                                        DropItemTypeID[0] = 0;
                                        DropItemTypeID[1] = 0;
                                        return DropItemTypeID;
                                }
                        }
                    // Slot 2 of the multi row, driven by recommend_drop_type2 and
                    // recommend_drop_id2.
                    case 1:
                        switch (CacheManager.MultiQuestDropMasterData[id.ToString()].recommend_drop_type2)
                        {
                            // Worked case: type2 = 1 and id2 = 3 falls to this default and returns
                            // zako pair 1.
                            case (int)DropType.Zako:
                                switch (CacheManager.MultiQuestDropMasterData[id.ToString()].recommend_drop_id2)
                                {
                                    case 1:
                                        DropItemTypeID[0] = CacheManager.MultiQuestDropMasterData[id.ToString()].zako_dropitem1_type;
                                        DropItemTypeID[1] = CacheManager.MultiQuestDropMasterData[id.ToString()].zako_dropitem1_id;
                                        return DropItemTypeID;
                                    case 2:
                                        DropItemTypeID[0] = CacheManager.MultiQuestDropMasterData[id.ToString()].zako_dropitem2_type;
                                        DropItemTypeID[1] = CacheManager.MultiQuestDropMasterData[id.ToString()].zako_dropitem2_id;
                                        return DropItemTypeID;
                                    default:
                                        DropItemTypeID[0] = CacheManager.MultiQuestDropMasterData[id.ToString()].zako_dropitem1_type;
                                        DropItemTypeID[1] = CacheManager.MultiQuestDropMasterData[id.ToString()].zako_dropitem1_id;
                                        return DropItemTypeID;
                                }
                            // MidBoss for slot 2: id2 = 2 gives mid pair 2, and anything else
                            // gives pair 1.
                            case (int)DropType.MidBoss:
                                switch (CacheManager.MultiQuestDropMasterData[id.ToString()].recommend_drop_id2)
                                {
                                    case 1:
                                        DropItemTypeID[0] = CacheManager.MultiQuestDropMasterData[id.ToString()].mid_dropitem1_type;
                                        DropItemTypeID[1] = CacheManager.MultiQuestDropMasterData[id.ToString()].mid_dropitem1_id;
                                        return DropItemTypeID;
                                    case 2:
                                        DropItemTypeID[0] = CacheManager.MultiQuestDropMasterData[id.ToString()].mid_dropitem2_type;
                                        DropItemTypeID[1] = CacheManager.MultiQuestDropMasterData[id.ToString()].mid_dropitem2_id;
                                        return DropItemTypeID;
                                    default:
                                        DropItemTypeID[0] = CacheManager.MultiQuestDropMasterData[id.ToString()].mid_dropitem1_type;
                                        DropItemTypeID[1] = CacheManager.MultiQuestDropMasterData[id.ToString()].mid_dropitem1_id;
                                        return DropItemTypeID;
                                }
                            // Boss for slot 2: id2 = 3 gives boss pair 3, and id2 = 0 gives pair
                            // 1.
                            case (int)DropType.Boss:
                                switch (CacheManager.MultiQuestDropMasterData[id.ToString()].recommend_drop_id2)
                                {
                                    case 1:
                                        DropItemTypeID[0] = CacheManager.MultiQuestDropMasterData[id.ToString()].bossdropitem1_type;
                                        DropItemTypeID[1] = CacheManager.MultiQuestDropMasterData[id.ToString()].bossdropitem1_id;
                                        return DropItemTypeID;
                                    case 2:
                                        DropItemTypeID[0] = CacheManager.MultiQuestDropMasterData[id.ToString()].bossdropitem2_type;
                                        DropItemTypeID[1] = CacheManager.MultiQuestDropMasterData[id.ToString()].bossdropitem2_id;
                                        return DropItemTypeID;
                                    case 3:
                                        DropItemTypeID[0] = CacheManager.MultiQuestDropMasterData[id.ToString()].bossdropitem3_type;
                                        DropItemTypeID[1] = CacheManager.MultiQuestDropMasterData[id.ToString()].bossdropitem3_id;
                                        return DropItemTypeID;
                                    default:
                                        DropItemTypeID[0] = CacheManager.MultiQuestDropMasterData[id.ToString()].bossdropitem1_type;
                                        DropItemTypeID[1] = CacheManager.MultiQuestDropMasterData[id.ToString()].bossdropitem1_id;
                                        return DropItemTypeID;
                                }
                            // Unknown group for slot 2 still reads boss pairs by id2.
                            default:
                                switch (CacheManager.MultiQuestDropMasterData[id.ToString()].recommend_drop_id2)
                                {
                                    case 1:
                                        DropItemTypeID[0] = CacheManager.MultiQuestDropMasterData[id.ToString()].bossdropitem1_type;
                                        DropItemTypeID[1] = CacheManager.MultiQuestDropMasterData[id.ToString()].bossdropitem1_id;
                                        return DropItemTypeID;
                                    case 2:
                                        DropItemTypeID[0] = CacheManager.MultiQuestDropMasterData[id.ToString()].bossdropitem2_type;
                                        DropItemTypeID[1] = CacheManager.MultiQuestDropMasterData[id.ToString()].bossdropitem2_id;
                                        return DropItemTypeID;
                                    case 3:
                                        DropItemTypeID[0] = CacheManager.MultiQuestDropMasterData[id.ToString()].bossdropitem3_type;
                                        DropItemTypeID[1] = CacheManager.MultiQuestDropMasterData[id.ToString()].bossdropitem3_id;
                                        return DropItemTypeID;
                                    // Both unmatched: {0, 0}.
                                    default:
                                        DropItemTypeID[0] = 0;
                                        DropItemTypeID[1] = 0;
                                        return DropItemTypeID;
                                }
                        }
                    // Slot 3 of the multi row, driven by recommend_drop_type3 and
                    // recommend_drop_id3.
                    case 2:
                        switch (CacheManager.MultiQuestDropMasterData[id.ToString()].recommend_drop_type3)
                        {
                            // Zako for slot 3: id3 = 2 gives zako pair 2, and other values give
                            // pair 1.
                            case (int)DropType.Zako:
                                switch (CacheManager.MultiQuestDropMasterData[id.ToString()].recommend_drop_id3)
                                {
                                    case 1:
                                        DropItemTypeID[0] = CacheManager.MultiQuestDropMasterData[id.ToString()].zako_dropitem1_type;
                                        DropItemTypeID[1] = CacheManager.MultiQuestDropMasterData[id.ToString()].zako_dropitem1_id;
                                        return DropItemTypeID;
                                    case 2:
                                        DropItemTypeID[0] = CacheManager.MultiQuestDropMasterData[id.ToString()].zako_dropitem2_type;
                                        DropItemTypeID[1] = CacheManager.MultiQuestDropMasterData[id.ToString()].zako_dropitem2_id;
                                        return DropItemTypeID;
                                    default:
                                        DropItemTypeID[0] = CacheManager.MultiQuestDropMasterData[id.ToString()].zako_dropitem1_type;
                                        DropItemTypeID[1] = CacheManager.MultiQuestDropMasterData[id.ToString()].zako_dropitem1_id;
                                        return DropItemTypeID;
                                }
                            // MidBoss for slot 3 follows the same two-pair rule.
                            case (int)DropType.MidBoss:
                                switch (CacheManager.MultiQuestDropMasterData[id.ToString()].recommend_drop_id3)
                                {
                                    case 1:
                                        DropItemTypeID[0] = CacheManager.MultiQuestDropMasterData[id.ToString()].mid_dropitem1_type;
                                        DropItemTypeID[1] = CacheManager.MultiQuestDropMasterData[id.ToString()].mid_dropitem1_id;
                                        return DropItemTypeID;
                                    case 2:
                                        DropItemTypeID[0] = CacheManager.MultiQuestDropMasterData[id.ToString()].mid_dropitem2_type;
                                        DropItemTypeID[1] = CacheManager.MultiQuestDropMasterData[id.ToString()].mid_dropitem2_id;
                                        return DropItemTypeID;
                                    default:
                                        DropItemTypeID[0] = CacheManager.MultiQuestDropMasterData[id.ToString()].mid_dropitem1_type;
                                        DropItemTypeID[1] = CacheManager.MultiQuestDropMasterData[id.ToString()].mid_dropitem1_id;
                                        return DropItemTypeID;
                                }
                            // Worked case: type3 = 3 and id3 = 3 returns {bossdropitem3_type,
                            // bossdropitem3_id}.
                            case (int)DropType.Boss:
                                switch (CacheManager.MultiQuestDropMasterData[id.ToString()].recommend_drop_id3)
                                {
                                    case 1:
                                        DropItemTypeID[0] = CacheManager.MultiQuestDropMasterData[id.ToString()].bossdropitem1_type;
                                        DropItemTypeID[1] = CacheManager.MultiQuestDropMasterData[id.ToString()].bossdropitem1_id;
                                        return DropItemTypeID;
                                    case 2:
                                        DropItemTypeID[0] = CacheManager.MultiQuestDropMasterData[id.ToString()].bossdropitem2_type;
                                        DropItemTypeID[1] = CacheManager.MultiQuestDropMasterData[id.ToString()].bossdropitem2_id;
                                        return DropItemTypeID;
                                    case 3:
                                        DropItemTypeID[0] = CacheManager.MultiQuestDropMasterData[id.ToString()].bossdropitem3_type;
                                        DropItemTypeID[1] = CacheManager.MultiQuestDropMasterData[id.ToString()].bossdropitem3_id;
                                        return DropItemTypeID;
                                    default:
                                        DropItemTypeID[0] = CacheManager.MultiQuestDropMasterData[id.ToString()].bossdropitem1_type;
                                        DropItemTypeID[1] = CacheManager.MultiQuestDropMasterData[id.ToString()].bossdropitem1_id;
                                        return DropItemTypeID;
                                }
                            // Unknown group for slot 3: boss pairs for id3 values 1 to 3.
                            default:
                                switch (CacheManager.MultiQuestDropMasterData[id.ToString()].recommend_drop_id3)
                                {
                                    case 1:
                                        DropItemTypeID[0] = CacheManager.MultiQuestDropMasterData[id.ToString()].bossdropitem1_type;
                                        DropItemTypeID[1] = CacheManager.MultiQuestDropMasterData[id.ToString()].bossdropitem1_id;
                                        return DropItemTypeID;
                                    case 2:
                                        DropItemTypeID[0] = CacheManager.MultiQuestDropMasterData[id.ToString()].bossdropitem2_type;
                                        DropItemTypeID[1] = CacheManager.MultiQuestDropMasterData[id.ToString()].bossdropitem2_id;
                                        return DropItemTypeID;
                                    case 3:
                                        DropItemTypeID[0] = CacheManager.MultiQuestDropMasterData[id.ToString()].bossdropitem3_type;
                                        DropItemTypeID[1] = CacheManager.MultiQuestDropMasterData[id.ToString()].bossdropitem3_id;
                                        return DropItemTypeID;
                                    // Zeros only when type3 and id3 both match nothing.
                                    default:
                                        DropItemTypeID[0] = 0;
                                        DropItemTypeID[1] = 0;
                                        return DropItemTypeID;
                                }
                        }
                    // recNum outside 0..2 reads the slot 1 chooser columns of the multi row.
                    default:
                        // As a result, recNum 3 and recNum 0 always return equal arrays for the
                        // same multi row.
                        switch (CacheManager.MultiQuestDropMasterData[id.ToString()].recommend_drop_type1)
                        {
                            case (int)DropType.Zako:
                                switch (CacheManager.MultiQuestDropMasterData[id.ToString()].recommend_drop_id1)
                                {
                                    case 1:
                                        DropItemTypeID[0] = CacheManager.MultiQuestDropMasterData[id.ToString()].zako_dropitem1_type;
                                        DropItemTypeID[1] = CacheManager.MultiQuestDropMasterData[id.ToString()].zako_dropitem1_id;
                                        return DropItemTypeID;
                                    case 2:
                                        DropItemTypeID[0] = CacheManager.MultiQuestDropMasterData[id.ToString()].zako_dropitem2_type;
                                        DropItemTypeID[1] = CacheManager.MultiQuestDropMasterData[id.ToString()].zako_dropitem2_id;
                                        return DropItemTypeID;
                                    default:
                                        DropItemTypeID[0] = CacheManager.MultiQuestDropMasterData[id.ToString()].zako_dropitem1_type;
                                        DropItemTypeID[1] = CacheManager.MultiQuestDropMasterData[id.ToString()].zako_dropitem1_id;
                                        return DropItemTypeID;
                                }
                            case (int)DropType.MidBoss:
                                switch (CacheManager.MultiQuestDropMasterData[id.ToString()].recommend_drop_id1)
                                {
                                    case 1:
                                        DropItemTypeID[0] = CacheManager.MultiQuestDropMasterData[id.ToString()].mid_dropitem1_type;
                                        DropItemTypeID[1] = CacheManager.MultiQuestDropMasterData[id.ToString()].mid_dropitem1_id;
                                        return DropItemTypeID;
                                    case 2:
                                        DropItemTypeID[0] = CacheManager.MultiQuestDropMasterData[id.ToString()].mid_dropitem2_type;
                                        DropItemTypeID[1] = CacheManager.MultiQuestDropMasterData[id.ToString()].mid_dropitem2_id;
                                        return DropItemTypeID;
                                    default:
                                        DropItemTypeID[0] = CacheManager.MultiQuestDropMasterData[id.ToString()].mid_dropitem1_type;
                                        DropItemTypeID[1] = CacheManager.MultiQuestDropMasterData[id.ToString()].mid_dropitem1_id;
                                        return DropItemTypeID;
                                }
                            // Boss for the fallback slot: numbers 1 to 3 map directly, and other
                            // numbers map to pair 1.
                            case (int)DropType.Boss:
                                switch (CacheManager.MultiQuestDropMasterData[id.ToString()].recommend_drop_id1)
                                {
                                    case 1:
                                        DropItemTypeID[0] = CacheManager.MultiQuestDropMasterData[id.ToString()].bossdropitem1_type;
                                        DropItemTypeID[1] = CacheManager.MultiQuestDropMasterData[id.ToString()].bossdropitem1_id;
                                        return DropItemTypeID;
                                    case 2:
                                        DropItemTypeID[0] = CacheManager.MultiQuestDropMasterData[id.ToString()].bossdropitem2_type;
                                        DropItemTypeID[1] = CacheManager.MultiQuestDropMasterData[id.ToString()].bossdropitem2_id;
                                        return DropItemTypeID;
                                    case 3:
                                        DropItemTypeID[0] = CacheManager.MultiQuestDropMasterData[id.ToString()].bossdropitem3_type;
                                        DropItemTypeID[1] = CacheManager.MultiQuestDropMasterData[id.ToString()].bossdropitem3_id;
                                        return DropItemTypeID;
                                    default:
                                        DropItemTypeID[0] = CacheManager.MultiQuestDropMasterData[id.ToString()].bossdropitem1_type;
                                        DropItemTypeID[1] = CacheManager.MultiQuestDropMasterData[id.ToString()].bossdropitem1_id;
                                        return DropItemTypeID;
                                }
                            // Unknown group: boss pairs by number.
                            default:
                                switch (CacheManager.MultiQuestDropMasterData[id.ToString()].recommend_drop_id1)
                                {
                                    case 1:
                                        DropItemTypeID[0] = CacheManager.MultiQuestDropMasterData[id.ToString()].bossdropitem1_type;
                                        DropItemTypeID[1] = CacheManager.MultiQuestDropMasterData[id.ToString()].bossdropitem1_id;
                                        return DropItemTypeID;
                                    case 2:
                                        DropItemTypeID[0] = CacheManager.MultiQuestDropMasterData[id.ToString()].bossdropitem2_type;
                                        DropItemTypeID[1] = CacheManager.MultiQuestDropMasterData[id.ToString()].bossdropitem2_id;
                                        return DropItemTypeID;
                                    case 3:
                                        DropItemTypeID[0] = CacheManager.MultiQuestDropMasterData[id.ToString()].bossdropitem3_type;
                                        DropItemTypeID[1] = CacheManager.MultiQuestDropMasterData[id.ToString()].bossdropitem3_id;
                                        return DropItemTypeID;
                                    // Both unmatched: {0, 0}.
                                    default:
                                        DropItemTypeID[0] = 0;
                                        DropItemTypeID[1] = 0;
                                        return DropItemTypeID;
                                }
                        }
                }
            // Event multi quests split on eventType. Raid reads RaidDropMasterData keyed by id
            // alone. Every other event type, including the default None, reads
            // EventQuestDropMasterData, which is indexed first by eventID.ToString() and then by
            // id.ToString().
            case GameDataManager.QuestType.EVENTMULTIQUEST:
                // eventType is an optional parameter that defaults to None, so a caller that
                // leaves it out takes the non-raid branch and must then supply eventID.
                switch (eventType) {
                    // Raid rows never read eventID. Their group column is compared with
                    // RaidDropType instead of DropType, and every raid group offers three numbered
                    // pairs.
                    case GameDataManager.EventType.Raid:
                        // recNum chooses the raid slot as elsewhere; values outside 0..2 read slot
                        // 1.
                        switch (recNum)
                        {
                            // Slot 1 of the raid row.
                            case 0:
                                // Worked case: id 9 with recommend_drop_type1 = 2 and
                                // recommend_drop_id1 = 3 reads RaidDropMasterData["9"] and returns
                                // {death_dropitem3_type, death_dropitem3_id}.
                                switch (CacheManager.RaidDropMasterData[id.ToString()].recommend_drop_type1)
                                {
                                    case (int)RaidDropType.Normal:
                                        // For slot 1, the Normal group maps recommend_drop_id1
                                        // values 1, 2 and 3. Any other value reads dropitem1.
                                        // Example: Normal with number 3 gives the dropitem3 pair
                                        // here.
                                        switch (CacheManager.RaidDropMasterData[id.ToString()].recommend_drop_id1)
                                        {
                                            case 1:
                                                DropItemTypeID[0] = CacheManager.RaidDropMasterData[id.ToString()].dropitem1_type;
                                                DropItemTypeID[1] = CacheManager.RaidDropMasterData[id.ToString()].dropitem1_id;
                                                return DropItemTypeID;
                                            case 2:
                                                DropItemTypeID[0] = CacheManager.RaidDropMasterData[id.ToString()].dropitem2_type;
                                                DropItemTypeID[1] = CacheManager.RaidDropMasterData[id.ToString()].dropitem2_id;
                                                return DropItemTypeID;
                                            case 3:
                                                DropItemTypeID[0] = CacheManager.RaidDropMasterData[id.ToString()].dropitem3_type;
                                                DropItemTypeID[1] = CacheManager.RaidDropMasterData[id.ToString()].dropitem3_id;
                                                return DropItemTypeID;
                                            default:
                                                DropItemTypeID[0] = CacheManager.RaidDropMasterData[id.ToString()].dropitem1_type;
                                                DropItemTypeID[1] = CacheManager.RaidDropMasterData[id.ToString()].dropitem1_id;
                                                return DropItemTypeID;
                                        }
                                    // Death group: numbers 1 to 3 read death_dropitem1..3, and any
                                    // other number reads death_dropitem1.
                                    case (int)RaidDropType.Death:
                                        switch (CacheManager.RaidDropMasterData[id.ToString()].recommend_drop_id1)
                                        {
                                            case 1:
                                                DropItemTypeID[0] = CacheManager.RaidDropMasterData[id.ToString()].death_dropitem1_type;
                                                DropItemTypeID[1] = CacheManager.RaidDropMasterData[id.ToString()].death_dropitem1_id;
                                                return DropItemTypeID;
                                            case 2:
                                                DropItemTypeID[0] = CacheManager.RaidDropMasterData[id.ToString()].death_dropitem2_type;
                                                DropItemTypeID[1] = CacheManager.RaidDropMasterData[id.ToString()].death_dropitem2_id;
                                                return DropItemTypeID;
                                            // Number 3 reads the third death pair.
                                            case 3:
                                                DropItemTypeID[0] = CacheManager.RaidDropMasterData[id.ToString()].death_dropitem3_type;
                                                DropItemTypeID[1] = CacheManager.RaidDropMasterData[id.ToString()].death_dropitem3_id;
                                                return DropItemTypeID;
                                            default:
                                                DropItemTypeID[0] = CacheManager.RaidDropMasterData[id.ToString()].death_dropitem1_type;
                                                DropItemTypeID[1] = CacheManager.RaidDropMasterData[id.ToString()].death_dropitem1_id;
                                                return DropItemTypeID;
                                        }
                                    // Destruction reads the parts_dropitem columns. Worked case:
                                    // recommend_drop_id1 = 2 returns {parts_dropitem2_type,
                                    // parts_dropitem2_id}.
                                    case (int)RaidDropType.Destruction:
                                        switch (CacheManager.RaidDropMasterData[id.ToString()].recommend_drop_id1)
                                        {
                                            case 1:
                                                DropItemTypeID[0] = CacheManager.RaidDropMasterData[id.ToString()].parts_dropitem1_type;
                                                DropItemTypeID[1] = CacheManager.RaidDropMasterData[id.ToString()].parts_dropitem1_id;
                                                return DropItemTypeID;
                                            case 2:
                                                DropItemTypeID[0] = CacheManager.RaidDropMasterData[id.ToString()].parts_dropitem2_type;
                                                DropItemTypeID[1] = CacheManager.RaidDropMasterData[id.ToString()].parts_dropitem2_id;
                                                return DropItemTypeID;
                                            // Number 3 reads the third parts pair.
                                            case 3:
                                                DropItemTypeID[0] = CacheManager.RaidDropMasterData[id.ToString()].parts_dropitem3_type;
                                                DropItemTypeID[1] = CacheManager.RaidDropMasterData[id.ToString()].parts_dropitem3_id;
                                                return DropItemTypeID;
                                            default:
                                                DropItemTypeID[0] = CacheManager.RaidDropMasterData[id.ToString()].parts_dropitem1_type;
                                                DropItemTypeID[1] = CacheManager.RaidDropMasterData[id.ToString()].parts_dropitem1_id;
                                                return DropItemTypeID;
                                        }
                                    // Unknown raid group, for example 0 or 4. Numbers 1 to 3 read
                                    // the plain dropitem pairs that Normal reads, and any other
                                    // number returns {0, 0}.
                                    default:
                                        switch (CacheManager.RaidDropMasterData[id.ToString()].recommend_drop_id1)
                                        {
                                            case 1:
                                                DropItemTypeID[0] = CacheManager.RaidDropMasterData[id.ToString()].dropitem1_type;
                                                DropItemTypeID[1] = CacheManager.RaidDropMasterData[id.ToString()].dropitem1_id;
                                                return DropItemTypeID;
                                            case 2:
                                                DropItemTypeID[0] = CacheManager.RaidDropMasterData[id.ToString()].dropitem2_type;
                                                DropItemTypeID[1] = CacheManager.RaidDropMasterData[id.ToString()].dropitem2_id;
                                                return DropItemTypeID;
                                            case 3:
                                                DropItemTypeID[0] = CacheManager.RaidDropMasterData[id.ToString()].dropitem3_type;
                                                DropItemTypeID[1] = CacheManager.RaidDropMasterData[id.ToString()].dropitem3_id;
                                                return DropItemTypeID;
                                            // Worked case: type1 = 0 and id1 = 0 returns {0, 0}.
                                            default:
                                                DropItemTypeID[0] = 0;
                                                DropItemTypeID[1] = 0;
                                                return DropItemTypeID;
                                        }
                                }
                            // Slot 2 of the raid row reads recommend_drop_type2 and
                            // recommend_drop_id2.
                            case 1:
                                // Worked case: type2 = 3 and id2 = 1 returns
                                // {parts_dropitem1_type, parts_dropitem1_id}.
                                switch (CacheManager.RaidDropMasterData[id.ToString()].recommend_drop_type2)
                                {
                                    // Normal for slot 2: id2 values 1 to 3 map to dropitem1..3,
                                    // and others map to dropitem1.
                                    case (int)RaidDropType.Normal:
                                        switch (CacheManager.RaidDropMasterData[id.ToString()].recommend_drop_id2)
                                        {
                                            case 1:
                                                DropItemTypeID[0] = CacheManager.RaidDropMasterData[id.ToString()].dropitem1_type;
                                                DropItemTypeID[1] = CacheManager.RaidDropMasterData[id.ToString()].dropitem1_id;
                                                return DropItemTypeID;
                                            case 2:
                                                DropItemTypeID[0] = CacheManager.RaidDropMasterData[id.ToString()].dropitem2_type;
                                                DropItemTypeID[1] = CacheManager.RaidDropMasterData[id.ToString()].dropitem2_id;
                                                return DropItemTypeID;
                                            case 3:
                                                DropItemTypeID[0] = CacheManager.RaidDropMasterData[id.ToString()].dropitem3_type;
                                                DropItemTypeID[1] = CacheManager.RaidDropMasterData[id.ToString()].dropitem3_id;
                                                return DropItemTypeID;
                                            default:
                                                DropItemTypeID[0] = CacheManager.RaidDropMasterData[id.ToString()].dropitem1_type;
                                                DropItemTypeID[1] = CacheManager.RaidDropMasterData[id.ToString()].dropitem1_id;
                                                return DropItemTypeID;
                                        }
                                    // Death for slot 2: id2 outside 1..3 falls back to the first
                                    // death pair.
                                    case (int)RaidDropType.Death:
                                        switch (CacheManager.RaidDropMasterData[id.ToString()].recommend_drop_id2)
                                        {
                                            case 1:
                                                DropItemTypeID[0] = CacheManager.RaidDropMasterData[id.ToString()].death_dropitem1_type;
                                                DropItemTypeID[1] = CacheManager.RaidDropMasterData[id.ToString()].death_dropitem1_id;
                                                return DropItemTypeID;
                                            case 2:
                                                DropItemTypeID[0] = CacheManager.RaidDropMasterData[id.ToString()].death_dropitem2_type;
                                                DropItemTypeID[1] = CacheManager.RaidDropMasterData[id.ToString()].death_dropitem2_id;
                                                return DropItemTypeID;
                                            case 3:
                                                DropItemTypeID[0] = CacheManager.RaidDropMasterData[id.ToString()].death_dropitem3_type;
                                                DropItemTypeID[1] = CacheManager.RaidDropMasterData[id.ToString()].death_dropitem3_id;
                                                return DropItemTypeID;
                                            default:
                                                DropItemTypeID[0] = CacheManager.RaidDropMasterData[id.ToString()].death_dropitem1_type;
                                                DropItemTypeID[1] = CacheManager.RaidDropMasterData[id.ToString()].death_dropitem1_id;
                                                return DropItemTypeID;
                                        }
                                    // Destruction for slot 2: id2 outside 1..3 falls back to the
                                    // first parts pair.
                                    case (int)RaidDropType.Destruction:
                                        switch (CacheManager.RaidDropMasterData[id.ToString()].recommend_drop_id2)
                                        {
                                            case 1:
                                                DropItemTypeID[0] = CacheManager.RaidDropMasterData[id.ToString()].parts_dropitem1_type;
                                                DropItemTypeID[1] = CacheManager.RaidDropMasterData[id.ToString()].parts_dropitem1_id;
                                                return DropItemTypeID;
                                            case 2:
                                                DropItemTypeID[0] = CacheManager.RaidDropMasterData[id.ToString()].parts_dropitem2_type;
                                                DropItemTypeID[1] = CacheManager.RaidDropMasterData[id.ToString()].parts_dropitem2_id;
                                                return DropItemTypeID;
                                            case 3:
                                                DropItemTypeID[0] = CacheManager.RaidDropMasterData[id.ToString()].parts_dropitem3_type;
                                                DropItemTypeID[1] = CacheManager.RaidDropMasterData[id.ToString()].parts_dropitem3_id;
                                                return DropItemTypeID;
                                            default:
                                                DropItemTypeID[0] = CacheManager.RaidDropMasterData[id.ToString()].parts_dropitem1_type;
                                                DropItemTypeID[1] = CacheManager.RaidDropMasterData[id.ToString()].parts_dropitem1_id;
                                                return DropItemTypeID;
                                        }
                                    // Unknown group for slot 2 reads the plain dropitem pairs by
                                    // id2.
                                    default:
                                        switch (CacheManager.RaidDropMasterData[id.ToString()].recommend_drop_id2)
                                        {
                                            case 1:
                                                DropItemTypeID[0] = CacheManager.RaidDropMasterData[id.ToString()].dropitem1_type;
                                                DropItemTypeID[1] = CacheManager.RaidDropMasterData[id.ToString()].dropitem1_id;
                                                return DropItemTypeID;
                                            case 2:
                                                DropItemTypeID[0] = CacheManager.RaidDropMasterData[id.ToString()].dropitem2_type;
                                                DropItemTypeID[1] = CacheManager.RaidDropMasterData[id.ToString()].dropitem2_id;
                                                return DropItemTypeID;
                                            case 3:
                                                DropItemTypeID[0] = CacheManager.RaidDropMasterData[id.ToString()].dropitem3_type;
                                                DropItemTypeID[1] = CacheManager.RaidDropMasterData[id.ToString()].dropitem3_id;
                                                return DropItemTypeID;
                                            // Both unmatched: {0, 0}.
                                            default:
                                                DropItemTypeID[0] = 0;
                                                DropItemTypeID[1] = 0;
                                                return DropItemTypeID;
                                        }
                                }
                            // Slot 3 of the raid row reads recommend_drop_type3 and
                            // recommend_drop_id3.
                            case 2:
                                // Worked case: type3 = 1 and id3 = 2 returns {dropitem2_type,
                                // dropitem2_id}.
                                switch (CacheManager.RaidDropMasterData[id.ToString()].recommend_drop_type3)
                                {
                                    // Normal for slot 3 maps id3 values 1 to 3 directly.
                                    case (int)RaidDropType.Normal:
                                        switch (CacheManager.RaidDropMasterData[id.ToString()].recommend_drop_id3)
                                        {
                                            case 1:
                                                DropItemTypeID[0] = CacheManager.RaidDropMasterData[id.ToString()].dropitem1_type;
                                                DropItemTypeID[1] = CacheManager.RaidDropMasterData[id.ToString()].dropitem1_id;
                                                return DropItemTypeID;
                                            case 2:
                                                DropItemTypeID[0] = CacheManager.RaidDropMasterData[id.ToString()].dropitem2_type;
                                                DropItemTypeID[1] = CacheManager.RaidDropMasterData[id.ToString()].dropitem2_id;
                                                return DropItemTypeID;
                                            case 3:
                                                DropItemTypeID[0] = CacheManager.RaidDropMasterData[id.ToString()].dropitem3_type;
                                                DropItemTypeID[1] = CacheManager.RaidDropMasterData[id.ToString()].dropitem3_id;
                                                return DropItemTypeID;
                                            default:
                                                DropItemTypeID[0] = CacheManager.RaidDropMasterData[id.ToString()].dropitem1_type;
                                                DropItemTypeID[1] = CacheManager.RaidDropMasterData[id.ToString()].dropitem1_id;
                                                return DropItemTypeID;
                                        }
                                    // Death for slot 3: id3 = 0 gives death pair 1.
                                    case (int)RaidDropType.Death:
                                        switch (CacheManager.RaidDropMasterData[id.ToString()].recommend_drop_id3)
                                        {
                                            case 1:
                                                DropItemTypeID[0] = CacheManager.RaidDropMasterData[id.ToString()].death_dropitem1_type;
                                                DropItemTypeID[1] = CacheManager.RaidDropMasterData[id.ToString()].death_dropitem1_id;
                                                return DropItemTypeID;
                                            case 2:
                                                DropItemTypeID[0] = CacheManager.RaidDropMasterData[id.ToString()].death_dropitem2_type;
                                                DropItemTypeID[1] = CacheManager.RaidDropMasterData[id.ToString()].death_dropitem2_id;
                                                return DropItemTypeID;
                                            case 3:
                                                DropItemTypeID[0] = CacheManager.RaidDropMasterData[id.ToString()].death_dropitem3_type;
                                                DropItemTypeID[1] = CacheManager.RaidDropMasterData[id.ToString()].death_dropitem3_id;
                                                return DropItemTypeID;
                                            default:
                                                DropItemTypeID[0] = CacheManager.RaidDropMasterData[id.ToString()].death_dropitem1_type;
                                                DropItemTypeID[1] = CacheManager.RaidDropMasterData[id.ToString()].death_dropitem1_id;
                                                return DropItemTypeID;
                                        }
                                    // Destruction for slot 3: id3 = 3 gives parts pair 3.
                                    case (int)RaidDropType.Destruction:
                                        switch (CacheManager.RaidDropMasterData[id.ToString()].recommend_drop_id3)
                                        {
                                            case 1:
                                                DropItemTypeID[0] = CacheManager.RaidDropMasterData[id.ToString()].parts_dropitem1_type;
                                                DropItemTypeID[1] = CacheManager.RaidDropMasterData[id.ToString()].parts_dropitem1_id;
                                                return DropItemTypeID;
                                            case 2:
                                                DropItemTypeID[0] = CacheManager.RaidDropMasterData[id.ToString()].parts_dropitem2_type;
                                                DropItemTypeID[1] = CacheManager.RaidDropMasterData[id.ToString()].parts_dropitem2_id;
                                                return DropItemTypeID;
                                            case 3:
                                                DropItemTypeID[0] = CacheManager.RaidDropMasterData[id.ToString()].parts_dropitem3_type;
                                                DropItemTypeID[1] = CacheManager.RaidDropMasterData[id.ToString()].parts_dropitem3_id;
                                                return DropItemTypeID;
                                            default:
                                                DropItemTypeID[0] = CacheManager.RaidDropMasterData[id.ToString()].parts_dropitem1_type;
                                                DropItemTypeID[1] = CacheManager.RaidDropMasterData[id.ToString()].parts_dropitem1_id;
                                                return DropItemTypeID;
                                        }
                                    // Unknown group for slot 3: plain dropitem pairs for id3
                                    // values 1 to 3.
                                    default:
                                        switch (CacheManager.RaidDropMasterData[id.ToString()].recommend_drop_id3)
                                        {
                                            case 1:
                                                DropItemTypeID[0] = CacheManager.RaidDropMasterData[id.ToString()].dropitem1_type;
                                                DropItemTypeID[1] = CacheManager.RaidDropMasterData[id.ToString()].dropitem1_id;
                                                return DropItemTypeID;
                                            case 2:
                                                DropItemTypeID[0] = CacheManager.RaidDropMasterData[id.ToString()].dropitem2_type;
                                                DropItemTypeID[1] = CacheManager.RaidDropMasterData[id.ToString()].dropitem2_id;
                                                return DropItemTypeID;
                                            case 3:
                                                DropItemTypeID[0] = CacheManager.RaidDropMasterData[id.ToString()].dropitem3_type;
                                                DropItemTypeID[1] = CacheManager.RaidDropMasterData[id.ToString()].dropitem3_id;
                                                return DropItemTypeID;
                                            // Zeros only when both type3 and id3 match nothing.
                                            default:
                                                DropItemTypeID[0] = 0;
                                                DropItemTypeID[1] = 0;
                                                return DropItemTypeID;
                                        }
                                }
                            // Reached for recNum values such as -1 or 3.
                            default:
                                switch (CacheManager.RaidDropMasterData[id.ToString()].recommend_drop_type1)
                                {
                                    case (int)RaidDropType.Normal:
                                        // An out-of-range recNum reads slot 1 exactly as case 0
                                        // does, including mapping 1, 2 and 3 for the Normal
                                        // group.
                                        switch (CacheManager.RaidDropMasterData[id.ToString()].recommend_drop_id1)
                                        {
                                            case 1:
                                                DropItemTypeID[0] = CacheManager.RaidDropMasterData[id.ToString()].dropitem1_type;
                                                DropItemTypeID[1] = CacheManager.RaidDropMasterData[id.ToString()].dropitem1_id;
                                                return DropItemTypeID;
                                            case 2:
                                                DropItemTypeID[0] = CacheManager.RaidDropMasterData[id.ToString()].dropitem2_type;
                                                DropItemTypeID[1] = CacheManager.RaidDropMasterData[id.ToString()].dropitem2_id;
                                                return DropItemTypeID;
                                            case 3:
                                                DropItemTypeID[0] = CacheManager.RaidDropMasterData[id.ToString()].dropitem3_type;
                                                DropItemTypeID[1] = CacheManager.RaidDropMasterData[id.ToString()].dropitem3_id;
                                                return DropItemTypeID;
                                            default:
                                                DropItemTypeID[0] = CacheManager.RaidDropMasterData[id.ToString()].dropitem1_type;
                                                DropItemTypeID[1] = CacheManager.RaidDropMasterData[id.ToString()].dropitem1_id;
                                                return DropItemTypeID;
                                        }
                                    // Death for the fallback slot reads recommend_drop_id1;
                                    // numbers outside 1..3 give death pair 1.
                                    case (int)RaidDropType.Death:
                                        switch (CacheManager.RaidDropMasterData[id.ToString()].recommend_drop_id1)
                                        {
                                            case 1:
                                                DropItemTypeID[0] = CacheManager.RaidDropMasterData[id.ToString()].death_dropitem1_type;
                                                DropItemTypeID[1] = CacheManager.RaidDropMasterData[id.ToString()].death_dropitem1_id;
                                                return DropItemTypeID;
                                            case 2:
                                                DropItemTypeID[0] = CacheManager.RaidDropMasterData[id.ToString()].death_dropitem2_type;
                                                DropItemTypeID[1] = CacheManager.RaidDropMasterData[id.ToString()].death_dropitem2_id;
                                                return DropItemTypeID;
                                            case 3:
                                                DropItemTypeID[0] = CacheManager.RaidDropMasterData[id.ToString()].death_dropitem3_type;
                                                DropItemTypeID[1] = CacheManager.RaidDropMasterData[id.ToString()].death_dropitem3_id;
                                                return DropItemTypeID;
                                            default:
                                                DropItemTypeID[0] = CacheManager.RaidDropMasterData[id.ToString()].death_dropitem1_type;
                                                DropItemTypeID[1] = CacheManager.RaidDropMasterData[id.ToString()].death_dropitem1_id;
                                                return DropItemTypeID;
                                        }
                                    // Destruction for the fallback slot: parts pairs by number,
                                    // with pair 1 as the fallback.
                                    case (int)RaidDropType.Destruction:
                                        switch (CacheManager.RaidDropMasterData[id.ToString()].recommend_drop_id1)
                                        {
                                            case 1:
                                                DropItemTypeID[0] = CacheManager.RaidDropMasterData[id.ToString()].parts_dropitem1_type;
                                                DropItemTypeID[1] = CacheManager.RaidDropMasterData[id.ToString()].parts_dropitem1_id;
                                                return DropItemTypeID;
                                            case 2:
                                                DropItemTypeID[0] = CacheManager.RaidDropMasterData[id.ToString()].parts_dropitem2_type;
                                                DropItemTypeID[1] = CacheManager.RaidDropMasterData[id.ToString()].parts_dropitem2_id;
                                                return DropItemTypeID;
                                            case 3:
                                                DropItemTypeID[0] = CacheManager.RaidDropMasterData[id.ToString()].parts_dropitem3_type;
                                                DropItemTypeID[1] = CacheManager.RaidDropMasterData[id.ToString()].parts_dropitem3_id;
                                                return DropItemTypeID;
                                            default:
                                                DropItemTypeID[0] = CacheManager.RaidDropMasterData[id.ToString()].parts_dropitem1_type;
                                                DropItemTypeID[1] = CacheManager.RaidDropMasterData[id.ToString()].parts_dropitem1_id;
                                                return DropItemTypeID;
                                        }
                                    // Unknown group for the fallback slot: plain dropitem pairs by
                                    // number.
                                    default:
                                        switch (CacheManager.RaidDropMasterData[id.ToString()].recommend_drop_id1)
                                        {
                                            case 1:
                                                DropItemTypeID[0] = CacheManager.RaidDropMasterData[id.ToString()].dropitem1_type;
                                                DropItemTypeID[1] = CacheManager.RaidDropMasterData[id.ToString()].dropitem1_id;
                                                return DropItemTypeID;
                                            case 2:
                                                DropItemTypeID[0] = CacheManager.RaidDropMasterData[id.ToString()].dropitem2_type;
                                                DropItemTypeID[1] = CacheManager.RaidDropMasterData[id.ToString()].dropitem2_id;
                                                return DropItemTypeID;
                                            case 3:
                                                DropItemTypeID[0] = CacheManager.RaidDropMasterData[id.ToString()].dropitem3_type;
                                                DropItemTypeID[1] = CacheManager.RaidDropMasterData[id.ToString()].dropitem3_id;
                                                return DropItemTypeID;
                                            // Worked case: recNum 4 with type1 = 9 and id1 = 6
                                            // returns {0, 0}.
                                            default:
                                                DropItemTypeID[0] = 0;
                                                DropItemTypeID[1] = 0;
                                                return DropItemTypeID;
                                        }
                                }
                        }
                    // Non-raid event quests. The outer key is eventID.ToString() and the inner key
                    // is id.ToString(). Worked case: eventID 12 with id 305 reads
                    // EventQuestDropMasterData["12"]["305"].
                    default:
                        // recNum 0, 1 and 2 choose chooser column pairs 1, 2 and 3; anything else
                        // reads pair 1.
                        switch (recNum)
                        {
                            // Slot 1 of the event row.
                            case 0:
                                // Each field read repeats both lookups with the same two keys.
                                switch (CacheManager.EventQuestDropMasterData[eventID.ToString()][id.ToString()].recommend_drop_type1)
                                {
                                    // The event zako family has four pairs. Numbers 3 and 4 read
                                    // zako_dropitem1b and zako_dropitem2b, which no other table is
                                    // read for in this code. Other numbers fall back to
                                    // zako_dropitem1.
                                    case (int)DropType.Zako:
                                        switch (CacheManager.EventQuestDropMasterData[eventID.ToString()][id.ToString()].recommend_drop_id1)
                                        {
                                            case 1:
                                                DropItemTypeID[0] = CacheManager.EventQuestDropMasterData[eventID.ToString()][id.ToString()].zako_dropitem1_type;
                                                DropItemTypeID[1] = CacheManager.EventQuestDropMasterData[eventID.ToString()][id.ToString()].zako_dropitem1_id;
                                                return DropItemTypeID;
                                            case 2:
                                                DropItemTypeID[0] = CacheManager.EventQuestDropMasterData[eventID.ToString()][id.ToString()].zako_dropitem2_type;
                                                DropItemTypeID[1] = CacheManager.EventQuestDropMasterData[eventID.ToString()][id.ToString()].zako_dropitem2_id;
                                                return DropItemTypeID;
                                            // Worked case: recommend_drop_id1 = 3 returns
                                            // {zako_dropitem1b_type, zako_dropitem1b_id}.
                                            case 3:
                                                DropItemTypeID[0] = CacheManager.EventQuestDropMasterData[eventID.ToString()][id.ToString()].zako_dropitem1b_type;
                                                DropItemTypeID[1] = CacheManager.EventQuestDropMasterData[eventID.ToString()][id.ToString()].zako_dropitem1b_id;
                                                return DropItemTypeID;
                                            // Number 4 reaches the second b pair. In every other
                                            // table, number 4 in the zako group falls back to pair
                                            // 1.
                                            case 4:
                                                DropItemTypeID[0] = CacheManager.EventQuestDropMasterData[eventID.ToString()][id.ToString()].zako_dropitem2b_type;
                                                DropItemTypeID[1] = CacheManager.EventQuestDropMasterData[eventID.ToString()][id.ToString()].zako_dropitem2b_id;
                                                return DropItemTypeID;
                                            // Numbers 0, 5 and above reach this default and reuse
                                            // the first zako pair.
                                            default:
                                                DropItemTypeID[0] = CacheManager.EventQuestDropMasterData[eventID.ToString()][id.ToString()].zako_dropitem1_type;
                                                DropItemTypeID[1] = CacheManager.EventQuestDropMasterData[eventID.ToString()][id.ToString()].zako_dropitem1_id;
                                                return DropItemTypeID;
                                        }
                                    // MidBoss in event rows still has two pairs only; no b
                                    // variants are read for it.
                                    case (int)DropType.MidBoss:
                                        switch (CacheManager.EventQuestDropMasterData[eventID.ToString()][id.ToString()].recommend_drop_id1)
                                        {
                                            case 1:
                                                DropItemTypeID[0] = CacheManager.EventQuestDropMasterData[eventID.ToString()][id.ToString()].mid_dropitem1_type;
                                                DropItemTypeID[1] = CacheManager.EventQuestDropMasterData[eventID.ToString()][id.ToString()].mid_dropitem1_id;
                                                return DropItemTypeID;
                                            case 2:
                                                DropItemTypeID[0] = CacheManager.EventQuestDropMasterData[eventID.ToString()][id.ToString()].mid_dropitem2_type;
                                                DropItemTypeID[1] = CacheManager.EventQuestDropMasterData[eventID.ToString()][id.ToString()].mid_dropitem2_id;
                                                return DropItemTypeID;
                                            default:
                                                DropItemTypeID[0] = CacheManager.EventQuestDropMasterData[eventID.ToString()][id.ToString()].mid_dropitem1_type;
                                                DropItemTypeID[1] = CacheManager.EventQuestDropMasterData[eventID.ToString()][id.ToString()].mid_dropitem1_id;
                                                return DropItemTypeID;
                                        }
                                    // Boss in event rows: numbers 1 to 3 select their pair, and
                                    // others select pair 1.
                                    case (int)DropType.Boss:
                                        switch (CacheManager.EventQuestDropMasterData[eventID.ToString()][id.ToString()].recommend_drop_id1)
                                        {
                                            case 1:
                                                DropItemTypeID[0] = CacheManager.EventQuestDropMasterData[eventID.ToString()][id.ToString()].bossdropitem1_type;
                                                DropItemTypeID[1] = CacheManager.EventQuestDropMasterData[eventID.ToString()][id.ToString()].bossdropitem1_id;
                                                return DropItemTypeID;
                                            case 2:
                                                DropItemTypeID[0] = CacheManager.EventQuestDropMasterData[eventID.ToString()][id.ToString()].bossdropitem2_type;
                                                DropItemTypeID[1] = CacheManager.EventQuestDropMasterData[eventID.ToString()][id.ToString()].bossdropitem2_id;
                                                return DropItemTypeID;
                                            case 3:
                                                DropItemTypeID[0] = CacheManager.EventQuestDropMasterData[eventID.ToString()][id.ToString()].bossdropitem3_type;
                                                DropItemTypeID[1] = CacheManager.EventQuestDropMasterData[eventID.ToString()][id.ToString()].bossdropitem3_id;
                                                return DropItemTypeID;
                                            default:
                                                DropItemTypeID[0] = CacheManager.EventQuestDropMasterData[eventID.ToString()][id.ToString()].bossdropitem1_type;
                                                DropItemTypeID[1] = CacheManager.EventQuestDropMasterData[eventID.ToString()][id.ToString()].bossdropitem1_id;
                                                return DropItemTypeID;
                                        }
                                    // Unknown group: boss pairs by number. Zako b pairs are never
                                    // reached from here, even with numbers 3 or 4.
                                    default:
                                        switch (CacheManager.EventQuestDropMasterData[eventID.ToString()][id.ToString()].recommend_drop_id1)
                                        {
                                            case 1:
                                                DropItemTypeID[0] = CacheManager.EventQuestDropMasterData[eventID.ToString()][id.ToString()].bossdropitem1_type;
                                                DropItemTypeID[1] = CacheManager.EventQuestDropMasterData[eventID.ToString()][id.ToString()].bossdropitem1_id;
                                                return DropItemTypeID;
                                            case 2:
                                                DropItemTypeID[0] = CacheManager.EventQuestDropMasterData[eventID.ToString()][id.ToString()].bossdropitem2_type;
                                                DropItemTypeID[1] = CacheManager.EventQuestDropMasterData[eventID.ToString()][id.ToString()].bossdropitem2_id;
                                                return DropItemTypeID;
                                            case 3:
                                                DropItemTypeID[0] = CacheManager.EventQuestDropMasterData[eventID.ToString()][id.ToString()].bossdropitem3_type;
                                                DropItemTypeID[1] = CacheManager.EventQuestDropMasterData[eventID.ToString()][id.ToString()].bossdropitem3_id;
                                                return DropItemTypeID;
                                            // Both unmatched: {0, 0}.
                                            default:
                                                DropItemTypeID[0] = 0;
                                                DropItemTypeID[1] = 0;
                                                return DropItemTypeID;
                                        }
                                }
                            // Slot 2 of the event row reads recommend_drop_type2 and
                            // recommend_drop_id2 under the same four-pair zako rule.
                            case 1:
                                // Worked case: type2 = 1 and id2 = 4 returns
                                // {zako_dropitem2b_type, zako_dropitem2b_id}.
                                switch (CacheManager.EventQuestDropMasterData[eventID.ToString()][id.ToString()].recommend_drop_type2)
                                {
                                    // The zako mapping for slot 2 covers numbers 1 to 4.
                                    case (int)DropType.Zako:
                                        switch (CacheManager.EventQuestDropMasterData[eventID.ToString()][id.ToString()].recommend_drop_id2)
                                        {
                                            case 1:
                                                DropItemTypeID[0] = CacheManager.EventQuestDropMasterData[eventID.ToString()][id.ToString()].zako_dropitem1_type;
                                                DropItemTypeID[1] = CacheManager.EventQuestDropMasterData[eventID.ToString()][id.ToString()].zako_dropitem1_id;
                                                return DropItemTypeID;
                                            case 2:
                                                DropItemTypeID[0] = CacheManager.EventQuestDropMasterData[eventID.ToString()][id.ToString()].zako_dropitem2_type;
                                                DropItemTypeID[1] = CacheManager.EventQuestDropMasterData[eventID.ToString()][id.ToString()].zako_dropitem2_id;
                                                return DropItemTypeID;
                                            case 3:
                                                DropItemTypeID[0] = CacheManager.EventQuestDropMasterData[eventID.ToString()][id.ToString()].zako_dropitem1b_type;
                                                DropItemTypeID[1] = CacheManager.EventQuestDropMasterData[eventID.ToString()][id.ToString()].zako_dropitem1b_id;
                                                return DropItemTypeID;
                                            // Number 4 reads the second b pair for slot 2.
                                            case 4:
                                                DropItemTypeID[0] = CacheManager.EventQuestDropMasterData[eventID.ToString()][id.ToString()].zako_dropitem2b_type;
                                                DropItemTypeID[1] = CacheManager.EventQuestDropMasterData[eventID.ToString()][id.ToString()].zako_dropitem2b_id;
                                                return DropItemTypeID;
                                            default:
                                                DropItemTypeID[0] = CacheManager.EventQuestDropMasterData[eventID.ToString()][id.ToString()].zako_dropitem1_type;
                                                DropItemTypeID[1] = CacheManager.EventQuestDropMasterData[eventID.ToString()][id.ToString()].zako_dropitem1_id;
                                                return DropItemTypeID;
                                        }
                                    // MidBoss for slot 2: id2 = 2 gives mid pair 2, and others
                                    // give mid pair 1.
                                    case (int)DropType.MidBoss:
                                        switch (CacheManager.EventQuestDropMasterData[eventID.ToString()][id.ToString()].recommend_drop_id2)
                                        {
                                            case 1:
                                                DropItemTypeID[0] = CacheManager.EventQuestDropMasterData[eventID.ToString()][id.ToString()].mid_dropitem1_type;
                                                DropItemTypeID[1] = CacheManager.EventQuestDropMasterData[eventID.ToString()][id.ToString()].mid_dropitem1_id;
                                                return DropItemTypeID;
                                            case 2:
                                                DropItemTypeID[0] = CacheManager.EventQuestDropMasterData[eventID.ToString()][id.ToString()].mid_dropitem2_type;
                                                DropItemTypeID[1] = CacheManager.EventQuestDropMasterData[eventID.ToString()][id.ToString()].mid_dropitem2_id;
                                                return DropItemTypeID;
                                            default:
                                                DropItemTypeID[0] = CacheManager.EventQuestDropMasterData[eventID.ToString()][id.ToString()].mid_dropitem1_type;
                                                DropItemTypeID[1] = CacheManager.EventQuestDropMasterData[eventID.ToString()][id.ToString()].mid_dropitem1_id;
                                                return DropItemTypeID;
                                        }
                                    // Boss for slot 2: id2 values 1 to 3 map directly.
                                    case (int)DropType.Boss:
                                        switch (CacheManager.EventQuestDropMasterData[eventID.ToString()][id.ToString()].recommend_drop_id2)
                                        {
                                            case 1:
                                                DropItemTypeID[0] = CacheManager.EventQuestDropMasterData[eventID.ToString()][id.ToString()].bossdropitem1_type;
                                                DropItemTypeID[1] = CacheManager.EventQuestDropMasterData[eventID.ToString()][id.ToString()].bossdropitem1_id;
                                                return DropItemTypeID;
                                            case 2:
                                                DropItemTypeID[0] = CacheManager.EventQuestDropMasterData[eventID.ToString()][id.ToString()].bossdropitem2_type;
                                                DropItemTypeID[1] = CacheManager.EventQuestDropMasterData[eventID.ToString()][id.ToString()].bossdropitem2_id;
                                                return DropItemTypeID;
                                            case 3:
                                                DropItemTypeID[0] = CacheManager.EventQuestDropMasterData[eventID.ToString()][id.ToString()].bossdropitem3_type;
                                                DropItemTypeID[1] = CacheManager.EventQuestDropMasterData[eventID.ToString()][id.ToString()].bossdropitem3_id;
                                                return DropItemTypeID;
                                            default:
                                                DropItemTypeID[0] = CacheManager.EventQuestDropMasterData[eventID.ToString()][id.ToString()].bossdropitem1_type;
                                                DropItemTypeID[1] = CacheManager.EventQuestDropMasterData[eventID.ToString()][id.ToString()].bossdropitem1_id;
                                                return DropItemTypeID;
                                        }
                                    // Unknown group for slot 2: an id2 of 4 gives zeros here, even
                                    // though it selects a b pair in the Zako group.
                                    default:
                                        switch (CacheManager.EventQuestDropMasterData[eventID.ToString()][id.ToString()].recommend_drop_id2)
                                        {
                                            case 1:
                                                DropItemTypeID[0] = CacheManager.EventQuestDropMasterData[eventID.ToString()][id.ToString()].bossdropitem1_type;
                                                DropItemTypeID[1] = CacheManager.EventQuestDropMasterData[eventID.ToString()][id.ToString()].bossdropitem1_id;
                                                return DropItemTypeID;
                                            case 2:
                                                DropItemTypeID[0] = CacheManager.EventQuestDropMasterData[eventID.ToString()][id.ToString()].bossdropitem2_type;
                                                DropItemTypeID[1] = CacheManager.EventQuestDropMasterData[eventID.ToString()][id.ToString()].bossdropitem2_id;
                                                return DropItemTypeID;
                                            case 3:
                                                DropItemTypeID[0] = CacheManager.EventQuestDropMasterData[eventID.ToString()][id.ToString()].bossdropitem3_type;
                                                DropItemTypeID[1] = CacheManager.EventQuestDropMasterData[eventID.ToString()][id.ToString()].bossdropitem3_id;
                                                return DropItemTypeID;
                                            // Both unmatched: {0, 0}.
                                            default:
                                                DropItemTypeID[0] = 0;
                                                DropItemTypeID[1] = 0;
                                                return DropItemTypeID;
                                        }
                                }
                            // Slot 3 of the event row reads recommend_drop_type3 and
                            // recommend_drop_id3.
                            case 2:
                                // Worked case: type3 = 2 with id3 = 4 returns {mid_dropitem1_type,
                                // mid_dropitem1_id}, because 4 is not a mid pair number.
                                switch (CacheManager.EventQuestDropMasterData[eventID.ToString()][id.ToString()].recommend_drop_type3)
                                {
                                    // Zako for slot 3 maps id3 values 1 to 4.
                                    case (int)DropType.Zako:
                                        switch (CacheManager.EventQuestDropMasterData[eventID.ToString()][id.ToString()].recommend_drop_id3)
                                        {
                                            case 1:
                                                DropItemTypeID[0] = CacheManager.EventQuestDropMasterData[eventID.ToString()][id.ToString()].zako_dropitem1_type;
                                                DropItemTypeID[1] = CacheManager.EventQuestDropMasterData[eventID.ToString()][id.ToString()].zako_dropitem1_id;
                                                return DropItemTypeID;
                                            case 2:
                                                DropItemTypeID[0] = CacheManager.EventQuestDropMasterData[eventID.ToString()][id.ToString()].zako_dropitem2_type;
                                                DropItemTypeID[1] = CacheManager.EventQuestDropMasterData[eventID.ToString()][id.ToString()].zako_dropitem2_id;
                                                return DropItemTypeID;
                                            case 3:
                                                DropItemTypeID[0] = CacheManager.EventQuestDropMasterData[eventID.ToString()][id.ToString()].zako_dropitem1b_type;
                                                DropItemTypeID[1] = CacheManager.EventQuestDropMasterData[eventID.ToString()][id.ToString()].zako_dropitem1b_id;
                                                return DropItemTypeID;
                                            // Number 4 reads the second b pair for slot 3.
                                            case 4:
                                                DropItemTypeID[0] = CacheManager.EventQuestDropMasterData[eventID.ToString()][id.ToString()].zako_dropitem2b_type;
                                                DropItemTypeID[1] = CacheManager.EventQuestDropMasterData[eventID.ToString()][id.ToString()].zako_dropitem2b_id;
                                                return DropItemTypeID;
                                            default:
                                                DropItemTypeID[0] = CacheManager.EventQuestDropMasterData[eventID.ToString()][id.ToString()].zako_dropitem1_type;
                                                DropItemTypeID[1] = CacheManager.EventQuestDropMasterData[eventID.ToString()][id.ToString()].zako_dropitem1_id;
                                                return DropItemTypeID;
                                        }
                                    // MidBoss for slot 3 follows the two-pair rule.
                                    case (int)DropType.MidBoss:
                                        switch (CacheManager.EventQuestDropMasterData[eventID.ToString()][id.ToString()].recommend_drop_id3)
                                        {
                                            case 1:
                                                DropItemTypeID[0] = CacheManager.EventQuestDropMasterData[eventID.ToString()][id.ToString()].mid_dropitem1_type;
                                                DropItemTypeID[1] = CacheManager.EventQuestDropMasterData[eventID.ToString()][id.ToString()].mid_dropitem1_id;
                                                return DropItemTypeID;
                                            case 2:
                                                DropItemTypeID[0] = CacheManager.EventQuestDropMasterData[eventID.ToString()][id.ToString()].mid_dropitem2_type;
                                                DropItemTypeID[1] = CacheManager.EventQuestDropMasterData[eventID.ToString()][id.ToString()].mid_dropitem2_id;
                                                return DropItemTypeID;
                                            default:
                                                DropItemTypeID[0] = CacheManager.EventQuestDropMasterData[eventID.ToString()][id.ToString()].mid_dropitem1_type;
                                                DropItemTypeID[1] = CacheManager.EventQuestDropMasterData[eventID.ToString()][id.ToString()].mid_dropitem1_id;
                                                return DropItemTypeID;
                                        }
                                    // Boss for slot 3: id3 = 3 gives boss pair 3.
                                    case (int)DropType.Boss:
                                        switch (CacheManager.EventQuestDropMasterData[eventID.ToString()][id.ToString()].recommend_drop_id3)
                                        {
                                            case 1:
                                                DropItemTypeID[0] = CacheManager.EventQuestDropMasterData[eventID.ToString()][id.ToString()].bossdropitem1_type;
                                                DropItemTypeID[1] = CacheManager.EventQuestDropMasterData[eventID.ToString()][id.ToString()].bossdropitem1_id;
                                                return DropItemTypeID;
                                            case 2:
                                                DropItemTypeID[0] = CacheManager.EventQuestDropMasterData[eventID.ToString()][id.ToString()].bossdropitem2_type;
                                                DropItemTypeID[1] = CacheManager.EventQuestDropMasterData[eventID.ToString()][id.ToString()].bossdropitem2_id;
                                                return DropItemTypeID;
                                            case 3:
                                                DropItemTypeID[0] = CacheManager.EventQuestDropMasterData[eventID.ToString()][id.ToString()].bossdropitem3_type;
                                                DropItemTypeID[1] = CacheManager.EventQuestDropMasterData[eventID.ToString()][id.ToString()].bossdropitem3_id;
                                                return DropItemTypeID;
                                            default:
                                                DropItemTypeID[0] = CacheManager.EventQuestDropMasterData[eventID.ToString()][id.ToString()].bossdropitem1_type;
                                                DropItemTypeID[1] = CacheManager.EventQuestDropMasterData[eventID.ToString()][id.ToString()].bossdropitem1_id;
                                                return DropItemTypeID;
                                        }
                                    // Unknown group for slot 3: boss pairs for id3 values 1 to 3.
                                    default:
                                        switch (CacheManager.EventQuestDropMasterData[eventID.ToString()][id.ToString()].recommend_drop_id3)
                                        {
                                            case 1:
                                                DropItemTypeID[0] = CacheManager.EventQuestDropMasterData[eventID.ToString()][id.ToString()].bossdropitem1_type;
                                                DropItemTypeID[1] = CacheManager.EventQuestDropMasterData[eventID.ToString()][id.ToString()].bossdropitem1_id;
                                                return DropItemTypeID;
                                            case 2:
                                                DropItemTypeID[0] = CacheManager.EventQuestDropMasterData[eventID.ToString()][id.ToString()].bossdropitem2_type;
                                                DropItemTypeID[1] = CacheManager.EventQuestDropMasterData[eventID.ToString()][id.ToString()].bossdropitem2_id;
                                                return DropItemTypeID;
                                            case 3:
                                                DropItemTypeID[0] = CacheManager.EventQuestDropMasterData[eventID.ToString()][id.ToString()].bossdropitem3_type;
                                                DropItemTypeID[1] = CacheManager.EventQuestDropMasterData[eventID.ToString()][id.ToString()].bossdropitem3_id;
                                                return DropItemTypeID;
                                            // Both unmatched: {0, 0}.
                                            default:
                                                DropItemTypeID[0] = 0;
                                                DropItemTypeID[1] = 0;
                                                return DropItemTypeID;
                                        }
                                }
                            // recNum outside 0..2 reads slot 1 of the event row, with zako b pairs
                            // reachable by numbers 3 and 4 as in case 0.
                            default:
                                // Worked case: recNum 7 with type1 = 1 and id1 = 3 returns
                                // {zako_dropitem1b_type, zako_dropitem1b_id}.
                                switch (CacheManager.EventQuestDropMasterData[eventID.ToString()][id.ToString()].recommend_drop_type1)
                                {
                                    // Same four-pair zako mapping as case 0.
                                    case (int)DropType.Zako:
                                        switch (CacheManager.EventQuestDropMasterData[eventID.ToString()][id.ToString()].recommend_drop_id1)
                                        {
                                            case 1:
                                                DropItemTypeID[0] = CacheManager.EventQuestDropMasterData[eventID.ToString()][id.ToString()].zako_dropitem1_type;
                                                DropItemTypeID[1] = CacheManager.EventQuestDropMasterData[eventID.ToString()][id.ToString()].zako_dropitem1_id;
                                                return DropItemTypeID;
                                            case 2:
                                                DropItemTypeID[0] = CacheManager.EventQuestDropMasterData[eventID.ToString()][id.ToString()].zako_dropitem2_type;
                                                DropItemTypeID[1] = CacheManager.EventQuestDropMasterData[eventID.ToString()][id.ToString()].zako_dropitem2_id;
                                                return DropItemTypeID;
                                            case 3:
                                                DropItemTypeID[0] = CacheManager.EventQuestDropMasterData[eventID.ToString()][id.ToString()].zako_dropitem1b_type;
                                                DropItemTypeID[1] = CacheManager.EventQuestDropMasterData[eventID.ToString()][id.ToString()].zako_dropitem1b_id;
                                                return DropItemTypeID;
                                            // Number 4 reads the second b pair.
                                            case 4:
                                                DropItemTypeID[0] = CacheManager.EventQuestDropMasterData[eventID.ToString()][id.ToString()].zako_dropitem2b_type;
                                                DropItemTypeID[1] = CacheManager.EventQuestDropMasterData[eventID.ToString()][id.ToString()].zako_dropitem2b_id;
                                                return DropItemTypeID;
                                            default:
                                                DropItemTypeID[0] = CacheManager.EventQuestDropMasterData[eventID.ToString()][id.ToString()].zako_dropitem1_type;
                                                DropItemTypeID[1] = CacheManager.EventQuestDropMasterData[eventID.ToString()][id.ToString()].zako_dropitem1_id;
                                                return DropItemTypeID;
                                        }
                                    // MidBoss: number 2 gives mid pair 2, and others give mid pair
                                    // 1.
                                    case (int)DropType.MidBoss:
                                        switch (CacheManager.EventQuestDropMasterData[eventID.ToString()][id.ToString()].recommend_drop_id1)
                                        {
                                            case 1:
                                                DropItemTypeID[0] = CacheManager.EventQuestDropMasterData[eventID.ToString()][id.ToString()].mid_dropitem1_type;
                                                DropItemTypeID[1] = CacheManager.EventQuestDropMasterData[eventID.ToString()][id.ToString()].mid_dropitem1_id;
                                                return DropItemTypeID;
                                            case 2:
                                                DropItemTypeID[0] = CacheManager.EventQuestDropMasterData[eventID.ToString()][id.ToString()].mid_dropitem2_type;
                                                DropItemTypeID[1] = CacheManager.EventQuestDropMasterData[eventID.ToString()][id.ToString()].mid_dropitem2_id;
                                                return DropItemTypeID;
                                            default:
                                                DropItemTypeID[0] = CacheManager.EventQuestDropMasterData[eventID.ToString()][id.ToString()].mid_dropitem1_type;
                                                DropItemTypeID[1] = CacheManager.EventQuestDropMasterData[eventID.ToString()][id.ToString()].mid_dropitem1_id;
                                                return DropItemTypeID;
                                        }
                                    // Boss: numbers 1 to 3 map directly.
                                    case (int)DropType.Boss:
                                        switch (CacheManager.EventQuestDropMasterData[eventID.ToString()][id.ToString()].recommend_drop_id1)
                                        {
                                            case 1:
                                                DropItemTypeID[0] = CacheManager.EventQuestDropMasterData[eventID.ToString()][id.ToString()].bossdropitem1_type;
                                                DropItemTypeID[1] = CacheManager.EventQuestDropMasterData[eventID.ToString()][id.ToString()].bossdropitem1_id;
                                                return DropItemTypeID;
                                            case 2:
                                                DropItemTypeID[0] = CacheManager.EventQuestDropMasterData[eventID.ToString()][id.ToString()].bossdropitem2_type;
                                                DropItemTypeID[1] = CacheManager.EventQuestDropMasterData[eventID.ToString()][id.ToString()].bossdropitem2_id;
                                                return DropItemTypeID;
                                            case 3:
                                                DropItemTypeID[0] = CacheManager.EventQuestDropMasterData[eventID.ToString()][id.ToString()].bossdropitem3_type;
                                                DropItemTypeID[1] = CacheManager.EventQuestDropMasterData[eventID.ToString()][id.ToString()].bossdropitem3_id;
                                                return DropItemTypeID;
                                            default:
                                                DropItemTypeID[0] = CacheManager.EventQuestDropMasterData[eventID.ToString()][id.ToString()].bossdropitem1_type;
                                                DropItemTypeID[1] = CacheManager.EventQuestDropMasterData[eventID.ToString()][id.ToString()].bossdropitem1_id;
                                                return DropItemTypeID;
                                        }
                                    // Unknown group: boss pairs by number.
                                    default:
                                        switch (CacheManager.EventQuestDropMasterData[eventID.ToString()][id.ToString()].recommend_drop_id1)
                                        {
                                            case 1:
                                                DropItemTypeID[0] = CacheManager.EventQuestDropMasterData[eventID.ToString()][id.ToString()].bossdropitem1_type;
                                                DropItemTypeID[1] = CacheManager.EventQuestDropMasterData[eventID.ToString()][id.ToString()].bossdropitem1_id;
                                                return DropItemTypeID;
                                            case 2:
                                                DropItemTypeID[0] = CacheManager.EventQuestDropMasterData[eventID.ToString()][id.ToString()].bossdropitem2_type;
                                                DropItemTypeID[1] = CacheManager.EventQuestDropMasterData[eventID.ToString()][id.ToString()].bossdropitem2_id;
                                                return DropItemTypeID;
                                            case 3:
                                                DropItemTypeID[0] = CacheManager.EventQuestDropMasterData[eventID.ToString()][id.ToString()].bossdropitem3_type;
                                                DropItemTypeID[1] = CacheManager.EventQuestDropMasterData[eventID.ToString()][id.ToString()].bossdropitem3_id;
                                                return DropItemTypeID;
                                            // Both unmatched: {0, 0}.
                                            default:
                                                DropItemTypeID[0] = 0;
                                                DropItemTypeID[1] = 0;
                                                return DropItemTypeID;
                                        }
                                }
                        }
                }
            // Quest types outside the five cases above return {1, 1} without reading any table,
            // while CheckRareDrop returns false for the same types. This default is also what
            // makes the end of the method unreachable, so no return statement follows the switch.
            default:
                DropItemTypeID[0] = 1;
                DropItemTypeID[1] = 1;
                return DropItemTypeID;

        }
    }

    /// <summary>
    /// True only when the rarity flag of slot recNum equals exactly 1. A stored 0, 2 or any other
    /// value gives false. The flags are recommend_drop_rare1, 2 and 3 for recNum 0, 1 and 2. Each
    /// quest type reads the same table GetRecommendDropItemID reads, with questID in place of id.
    /// Unlike GetRecommendDropItemID, a recNum outside 0..2 returns false instead of reading slot 1. Example: QUEST, questID 1203, recNum
    /// 2, with recommend_drop_rare3 = 1 in ZoneDropMasterData["1203"], returns true.
    /// </summary>
    public static bool CheckRareDrop(int recNum, int questID, GameDataManager.QuestType questType, int eventID = 0, GameDataManager.EventType eventType = GameDataManager.EventType.None)
    {
        // The quest types are tested in a different order from GetRecommendDropItemID, but each
        // case is distinct, so the order does not change any result. Only the rare flag is read,
        // not the group or number columns, so a slot whose item lookup gives {0, 0} can still
        // report true when its flag is 1.
        switch (questType)
        {
            // Experience-zone rows, keyed by questID.ToString().
            case GameDataManager.QuestType.SOLOEXPERIENCEQUEST:
                // Worked case: questID 77 with recNum 1 reads recommend_drop_rare2 of
                // ExperienceZoneDropMasterData["77"].
                switch (recNum)
                {
                    // Slot 1 flag.
                    case 0:
                        if (CacheManager.ExperienceZoneDropMasterData[questID.ToString()].recommend_drop_rare1 == 1)
                            return true;

                        else
                            return false;
                    // Slot 2 flag.
                    case 1:
                        if (CacheManager.ExperienceZoneDropMasterData[questID.ToString()].recommend_drop_rare2 == 1)
                            return true;

                        else
                            return false;
                    // Slot 3 flag.
                    case 2:
                        if (CacheManager.ExperienceZoneDropMasterData[questID.ToString()].recommend_drop_rare3 == 1)
                            return true;

                        else
                            return false;
                    // Out-of-range recNum values such as 3 or -1 return false without any table
                    // lookup.
                    default:
                        return false;
                }
            // Battle-step rows have a rare flag for every slot. A flag can be 1 even where
            // GetRecommendDropItemID returns only first-pair items.
            case GameDataManager.QuestType.BATTLESTEP:
                switch (recNum)
                {
                    // Worked case: recNum 0 with recommend_drop_rare1 = 1 in
                    // BattleStepDropMasterData["40"] returns true.
                    case 0:
                        if (CacheManager.BattleStepDropMasterData[questID.ToString()].recommend_drop_rare1 == 1)
                            return true;

                        else
                            return false;
                    case 1:
                        if (CacheManager.BattleStepDropMasterData[questID.ToString()].recommend_drop_rare2 == 1)
                            return true;

                        else
                            return false;
                    case 2:
                        if (CacheManager.BattleStepDropMasterData[questID.ToString()].recommend_drop_rare3 == 1)
                            return true;

                        else
                            return false;
                    // No lookup for recNum outside 0..2.
                    default:
                        return false;
                }
            // Zone rows, the same table QUEST reads in GetRecommendDropItemID.
            case GameDataManager.QuestType.QUEST:
                switch (recNum)
                {
                    // Slot 1 flag of the zone row.
                    case 0:
                        if (CacheManager.ZoneDropMasterData[questID.ToString()].recommend_drop_rare1 == 1)
                            return true;

                        else
                            return false;
                    case 1:
                        if (CacheManager.ZoneDropMasterData[questID.ToString()].recommend_drop_rare2 == 1)
                            return true;

                        else
                            return false;
                    // Slot 3 flag of the zone row.
                    case 2:
                        if (CacheManager.ZoneDropMasterData[questID.ToString()].recommend_drop_rare3 == 1)
                            return true;

                        else
                            return false;
                    // recNum outside 0..2 returns false with no lookup.
                    default:
                        return false;
                }
            // Multi-quest rows keyed by questID.ToString().
            case GameDataManager.QuestType.MULTIQUEST:
                switch (recNum)
                {
                    // Worked case: recNum 0 with recommend_drop_rare1 = 0 returns false.
                    case 0:
                        if (CacheManager.MultiQuestDropMasterData[questID.ToString()].recommend_drop_rare1 == 1)
                            return true;

                        else
                            return false;
                    case 1:
                        if (CacheManager.MultiQuestDropMasterData[questID.ToString()].recommend_drop_rare2 == 1)
                            return true;

                        else
                            return false;
                    case 2:
                        if (CacheManager.MultiQuestDropMasterData[questID.ToString()].recommend_drop_rare3 == 1)
                            return true;

                        else
                            return false;
                    // No lookup for recNum outside 0..2.
                    default:
                        return false;
                }
            // Event multi quests split on eventType exactly as GetRecommendDropItemID does, so the
            // flag comes from the same row as the item.
            case GameDataManager.QuestType.EVENTMULTIQUEST:
                // eventType defaults to None, which leads to the non-raid event table below.
                switch (eventType) {
                    // Raid flags are keyed by questID alone; eventID is not read.
                    case GameDataManager.EventType.Raid:
                        switch (recNum)
                        {
                            case 0:
                                // Worked case: questID 9 with recNum 0 reads recommend_drop_rare1
                                // of RaidDropMasterData["9"].
                                if (CacheManager.RaidDropMasterData[questID.ToString()].recommend_drop_rare1 == 1)
                                    return true;

                                else
                                    return false;
                            case 1:
                                if (CacheManager.RaidDropMasterData[questID.ToString()].recommend_drop_rare2 == 1)
                                    return true;

                                else
                                    return false;
                            case 2:
                                if (CacheManager.RaidDropMasterData[questID.ToString()].recommend_drop_rare3 == 1)
                                    return true;

                                else
                                    return false;
                            // Raid rows with recNum outside 0..2 give false with no lookup.
                            default:
                                return false;
                        }
                    // Non-raid event flags use two keys, eventID.ToString() outside and
                    // questID.ToString() inside.
                    default:
                        switch (recNum)
                        {
                            case 0:
                                // Worked case: eventID 12, questID 305 and recNum 0 read
                                // EventQuestDropMasterData["12"]["305"].recommend_drop_rare1.
                                if (CacheManager.EventQuestDropMasterData[eventID.ToString()][questID.ToString()].recommend_drop_rare1 == 1)
                                    return true;

                                else
                                    return false;
                            case 1:
                                if (CacheManager.EventQuestDropMasterData[eventID.ToString()][questID.ToString()].recommend_drop_rare2 == 1)
                                    return true;

                                else
                                    return false;
                            case 2:
                                if (CacheManager.EventQuestDropMasterData[eventID.ToString()][questID.ToString()].recommend_drop_rare3 == 1)
                                    return true;

                                else
                                    return false;
                            // No lookup for recNum outside 0..2.
                            default:
                                return false;
                        }
                }
            // Quest types outside the five handled ones return false, matching the {1, 1} that
            // GetRecommendDropItemID returns for them without reading a table.
            default:
                return false;

        }
    }
}
