/// <summary>
/// 基底Wave
/// </summary>
using System.Collections.Generic;

namespace Battle
{
    /// <summary>
    /// Holds one battle wave's enemy lineup as three lists of WaveUnitInfo, for minions, mid-bosses
    /// and bosses. Each data-model constructor fills the lists from one wave row. A slot field in
    /// the row is an index into the matching ID array, and the ID found there is stored together
    /// with that slot's position. After any of these constructors the lists hold 10, 3 and 2
    /// entries in slot order, so list index 0 is slot 1.
    /// </summary>
    public class Wave
    {
        /// <summary>
        /// Leaves all three lists empty, RaidBossDetail null and the rare-enemy fields at false and
        /// 0.
        /// </summary>
        public Wave() { }
        /// <summary>
        /// Builds the lineup from a zone wave row. Every slot is added, whatever value the row
        /// holds for it. An index outside its ID array makes the constructor throw
        /// IndexOutOfRangeException, and no wave is returned. The same index in two slots gives two
        /// entries with the same UnitID.
        /// </summary>
        public Wave(int[] minionIDs, int[] midBossIDs, int[] bossIDs, ZoneWaveDataModel waveDM)
        {
            //雑魚基本情報(モンスターマスターID, 位置情報1～10)
            MinionWaveDetails.Add(new WaveUnitInfo { UnitID = minionIDs[waveDM.zako1], Position = waveDM.zako1_pos });
            // Example: with minionIDs {100, 200, 300}, zako2 = 0 and zako2_pos = 5, this entry
            // gets UnitID 100 and Position 5.
            MinionWaveDetails.Add(new WaveUnitInfo { UnitID = minionIDs[waveDM.zako2], Position = waveDM.zako2_pos });
            MinionWaveDetails.Add(new WaveUnitInfo { UnitID = minionIDs[waveDM.zako3], Position = waveDM.zako3_pos });
            MinionWaveDetails.Add(new WaveUnitInfo { UnitID = minionIDs[waveDM.zako4], Position = waveDM.zako4_pos });
            MinionWaveDetails.Add(new WaveUnitInfo { UnitID = minionIDs[waveDM.zako5], Position = waveDM.zako5_pos });
            MinionWaveDetails.Add(new WaveUnitInfo { UnitID = minionIDs[waveDM.zako6], Position = waveDM.zako6_pos });
            MinionWaveDetails.Add(new WaveUnitInfo { UnitID = minionIDs[waveDM.zako7], Position = waveDM.zako7_pos });
            MinionWaveDetails.Add(new WaveUnitInfo { UnitID = minionIDs[waveDM.zako8], Position = waveDM.zako8_pos });
            MinionWaveDetails.Add(new WaveUnitInfo { UnitID = minionIDs[waveDM.zako9], Position = waveDM.zako9_pos });
            // This is the last minion slot, so the minion list now holds exactly 10 entries, with
            // index 9 being slot 10.
            MinionWaveDetails.Add(new WaveUnitInfo { UnitID = minionIDs[waveDM.zako10], Position = waveDM.zako10_pos });

            //中ボス基本情報(モンスターマスターID, 位置情報1～3)
            MidBossWaveDetails.Add(new WaveUnitInfo { UnitID = midBossIDs[waveDM.midboss1], Position = waveDM.midboss1_pos });
            // Mid-boss slots index midBossIDs, not minionIDs, so each index must fit that array's
            // length.
            MidBossWaveDetails.Add(new WaveUnitInfo { UnitID = midBossIDs[waveDM.midboss2], Position = waveDM.midboss2_pos });
            // Third and last mid-boss; the list now has 3 entries.
            MidBossWaveDetails.Add(new WaveUnitInfo { UnitID = midBossIDs[waveDM.midboss3], Position = waveDM.midboss3_pos });

            //ボス基本情報(モンスターマスターID, 位置情報1～2)
            BossWaveDetails.Add(new WaveUnitInfo { UnitID = bossIDs[waveDM.boss1], Position = waveDM.boss1_pos });
            // Second boss slot. The two boss entries keep slot order, with boss1 at index 0.
            BossWaveDetails.Add(new WaveUnitInfo { UnitID = bossIDs[waveDM.boss2], Position = waveDM.boss2_pos });
        }
        /// <summary>
        /// Builds the lineup from a battle-step wave row, mapped exactly as in the zone
        /// constructor; only the row type differs. The seven data-model constructors copy the same
        /// 15 slots by hand, so any change to slot count or order has to be made in each of them.
        /// </summary>
        public Wave(int[] minionIDs, int[] midBossIDs, int[] bossIDs, BattleStepWaveDataModel waveDM)
        {
            //雑魚基本情報(モンスターマスターID, 位置情報1～10)
            MinionWaveDetails.Add(new WaveUnitInfo { UnitID = minionIDs[waveDM.zako1], Position = waveDM.zako1_pos });
            // Position is copied straight from the row and is not checked or converted here.
            MinionWaveDetails.Add(new WaveUnitInfo { UnitID = minionIDs[waveDM.zako2], Position = waveDM.zako2_pos });
            MinionWaveDetails.Add(new WaveUnitInfo { UnitID = minionIDs[waveDM.zako3], Position = waveDM.zako3_pos });
            MinionWaveDetails.Add(new WaveUnitInfo { UnitID = minionIDs[waveDM.zako4], Position = waveDM.zako4_pos });
            MinionWaveDetails.Add(new WaveUnitInfo { UnitID = minionIDs[waveDM.zako5], Position = waveDM.zako5_pos });
            MinionWaveDetails.Add(new WaveUnitInfo { UnitID = minionIDs[waveDM.zako6], Position = waveDM.zako6_pos });
            MinionWaveDetails.Add(new WaveUnitInfo { UnitID = minionIDs[waveDM.zako7], Position = waveDM.zako7_pos });
            MinionWaveDetails.Add(new WaveUnitInfo { UnitID = minionIDs[waveDM.zako8], Position = waveDM.zako8_pos });
            MinionWaveDetails.Add(new WaveUnitInfo { UnitID = minionIDs[waveDM.zako9], Position = waveDM.zako9_pos });
            // An index here that is valid for the row but too large for minionIDs throws, after
            // nine entries have already been added to a wave that is never returned.
            MinionWaveDetails.Add(new WaveUnitInfo { UnitID = minionIDs[waveDM.zako10], Position = waveDM.zako10_pos });

            //中ボス基本情報(モンスターマスターID, 位置情報1～3)
            MidBossWaveDetails.Add(new WaveUnitInfo { UnitID = midBossIDs[waveDM.midboss1], Position = waveDM.midboss1_pos });
            // If midboss1 and midboss2 hold the same index, both entries get the same mid-boss ID.
            MidBossWaveDetails.Add(new WaveUnitInfo { UnitID = midBossIDs[waveDM.midboss2], Position = waveDM.midboss2_pos });
            MidBossWaveDetails.Add(new WaveUnitInfo { UnitID = midBossIDs[waveDM.midboss3], Position = waveDM.midboss3_pos });

            //ボス基本情報(モンスターマスターID, 位置情報1～2)
            BossWaveDetails.Add(new WaveUnitInfo { UnitID = bossIDs[waveDM.boss1], Position = waveDM.boss1_pos });
            // A bossIDs array with fewer entries than boss2 requires makes this Add throw.
            BossWaveDetails.Add(new WaveUnitInfo { UnitID = bossIDs[waveDM.boss2], Position = waveDM.boss2_pos });
        }
        /// <summary>
        /// Builds the lineup from an event-quest wave row, with the same slot mapping: 10 minion, 3
        /// mid-boss and 2 boss entries.
        /// </summary>
        public Wave(int[] minionIDs, int[] midBossIDs, int[] bossIDs, EventQuestWaveDataModel waveDM)
        {
            //雑魚基本情報(モンスターマスターID, 位置情報1～10)
            MinionWaveDetails.Add(new WaveUnitInfo { UnitID = minionIDs[waveDM.zako1], Position = waveDM.zako1_pos });
            // Each Add creates a new WaveUnitInfo, so entries never share an object, even when
            // their IDs match.
            MinionWaveDetails.Add(new WaveUnitInfo { UnitID = minionIDs[waveDM.zako2], Position = waveDM.zako2_pos });
            MinionWaveDetails.Add(new WaveUnitInfo { UnitID = minionIDs[waveDM.zako3], Position = waveDM.zako3_pos });
            MinionWaveDetails.Add(new WaveUnitInfo { UnitID = minionIDs[waveDM.zako4], Position = waveDM.zako4_pos });
            MinionWaveDetails.Add(new WaveUnitInfo { UnitID = minionIDs[waveDM.zako5], Position = waveDM.zako5_pos });
            MinionWaveDetails.Add(new WaveUnitInfo { UnitID = minionIDs[waveDM.zako6], Position = waveDM.zako6_pos });
            MinionWaveDetails.Add(new WaveUnitInfo { UnitID = minionIDs[waveDM.zako7], Position = waveDM.zako7_pos });
            MinionWaveDetails.Add(new WaveUnitInfo { UnitID = minionIDs[waveDM.zako8], Position = waveDM.zako8_pos });
            MinionWaveDetails.Add(new WaveUnitInfo { UnitID = minionIDs[waveDM.zako9], Position = waveDM.zako9_pos });
            // Minion list complete with 10 entries.
            MinionWaveDetails.Add(new WaveUnitInfo { UnitID = minionIDs[waveDM.zako10], Position = waveDM.zako10_pos });

            //中ボス基本情報(モンスターマスターID, 位置情報1～3)
            MidBossWaveDetails.Add(new WaveUnitInfo { UnitID = midBossIDs[waveDM.midboss1], Position = waveDM.midboss1_pos });
            // Mid-boss entries keep slot order, so midboss2 is always at list index 1.
            MidBossWaveDetails.Add(new WaveUnitInfo { UnitID = midBossIDs[waveDM.midboss2], Position = waveDM.midboss2_pos });
            MidBossWaveDetails.Add(new WaveUnitInfo { UnitID = midBossIDs[waveDM.midboss3], Position = waveDM.midboss3_pos });

            //ボス基本情報(モンスターマスターID, 位置情報1～2)
            BossWaveDetails.Add(new WaveUnitInfo { UnitID = bossIDs[waveDM.boss1], Position = waveDM.boss1_pos });
            // Boss list complete with 2 entries; DropInfoKey and IsRareEnemy on every entry are
            // still 0 and false.
            BossWaveDetails.Add(new WaveUnitInfo { UnitID = bossIDs[waveDM.boss2], Position = waveDM.boss2_pos });
        }
        /// <summary>
        /// Builds the lineup from a multi-quest wave row. The three ID arrays are only read here
        /// and never changed.
        /// </summary>
        public Wave(int[] minionIDs, int[] midBossIDs, int[] bossIDs, MultiQuestWaveDataModel waveDM)
        {
            //雑魚基本情報(モンスターマスターID, 位置情報1～10)
            MinionWaveDetails.Add(new WaveUnitInfo { UnitID = minionIDs[waveDM.zako1], Position = waveDM.zako1_pos });
            // Example: with minionIDs {7, 8}, zako2 = 1 and zako2_pos = 3, this entry gets UnitID
            // 8 and Position 3.
            MinionWaveDetails.Add(new WaveUnitInfo { UnitID = minionIDs[waveDM.zako2], Position = waveDM.zako2_pos });
            MinionWaveDetails.Add(new WaveUnitInfo { UnitID = minionIDs[waveDM.zako3], Position = waveDM.zako3_pos });
            MinionWaveDetails.Add(new WaveUnitInfo { UnitID = minionIDs[waveDM.zako4], Position = waveDM.zako4_pos });
            MinionWaveDetails.Add(new WaveUnitInfo { UnitID = minionIDs[waveDM.zako5], Position = waveDM.zako5_pos });
            MinionWaveDetails.Add(new WaveUnitInfo { UnitID = minionIDs[waveDM.zako6], Position = waveDM.zako6_pos });
            MinionWaveDetails.Add(new WaveUnitInfo { UnitID = minionIDs[waveDM.zako7], Position = waveDM.zako7_pos });
            MinionWaveDetails.Add(new WaveUnitInfo { UnitID = minionIDs[waveDM.zako8], Position = waveDM.zako8_pos });
            MinionWaveDetails.Add(new WaveUnitInfo { UnitID = minionIDs[waveDM.zako9], Position = waveDM.zako9_pos });
            // An empty minionIDs array makes the first minion Add throw, whatever index the row
            // holds.
            MinionWaveDetails.Add(new WaveUnitInfo { UnitID = minionIDs[waveDM.zako10], Position = waveDM.zako10_pos });

            //中ボス基本情報(モンスターマスターID, 位置情報1～3)
            MidBossWaveDetails.Add(new WaveUnitInfo { UnitID = midBossIDs[waveDM.midboss1], Position = waveDM.midboss1_pos });
            // Mid-boss slot 2 maps through midBossIDs in the same way as the minion slots.
            MidBossWaveDetails.Add(new WaveUnitInfo { UnitID = midBossIDs[waveDM.midboss2], Position = waveDM.midboss2_pos });
            MidBossWaveDetails.Add(new WaveUnitInfo { UnitID = midBossIDs[waveDM.midboss3], Position = waveDM.midboss3_pos });

            //ボス基本情報(モンスターマスターID, 位置情報1～2)
            BossWaveDetails.Add(new WaveUnitInfo { UnitID = bossIDs[waveDM.boss1], Position = waveDM.boss1_pos });
            // Boss list complete; RaidBossDetail is still null.
            BossWaveDetails.Add(new WaveUnitInfo { UnitID = bossIDs[waveDM.boss2], Position = waveDM.boss2_pos });
        }
        /// <summary>
        /// Builds the lineup from a tutorial-zone wave row, with the same mapping and the same
        /// exception when an index falls outside an ID array.
        /// </summary>
        public Wave(int[] minionIDs, int[] midBossIDs, int[] bossIDs, TutorialZoneWaveDataModel waveDM)
        {
            //雑魚基本情報(モンスターマスターID, 位置情報1～10)
            MinionWaveDetails.Add(new WaveUnitInfo { UnitID = minionIDs[waveDM.zako1], Position = waveDM.zako1_pos });
            // Minion slots are read in order from zako1 to zako10, so list index matches slot
            // number minus one.
            MinionWaveDetails.Add(new WaveUnitInfo { UnitID = minionIDs[waveDM.zako2], Position = waveDM.zako2_pos });
            MinionWaveDetails.Add(new WaveUnitInfo { UnitID = minionIDs[waveDM.zako3], Position = waveDM.zako3_pos });
            MinionWaveDetails.Add(new WaveUnitInfo { UnitID = minionIDs[waveDM.zako4], Position = waveDM.zako4_pos });
            MinionWaveDetails.Add(new WaveUnitInfo { UnitID = minionIDs[waveDM.zako5], Position = waveDM.zako5_pos });
            MinionWaveDetails.Add(new WaveUnitInfo { UnitID = minionIDs[waveDM.zako6], Position = waveDM.zako6_pos });
            MinionWaveDetails.Add(new WaveUnitInfo { UnitID = minionIDs[waveDM.zako7], Position = waveDM.zako7_pos });
            MinionWaveDetails.Add(new WaveUnitInfo { UnitID = minionIDs[waveDM.zako8], Position = waveDM.zako8_pos });
            MinionWaveDetails.Add(new WaveUnitInfo { UnitID = minionIDs[waveDM.zako9], Position = waveDM.zako9_pos });
            // Minion list complete with 10 entries.
            MinionWaveDetails.Add(new WaveUnitInfo { UnitID = minionIDs[waveDM.zako10], Position = waveDM.zako10_pos });

            //中ボス基本情報(モンスターマスターID, 位置情報1～3)
            MidBossWaveDetails.Add(new WaveUnitInfo { UnitID = midBossIDs[waveDM.midboss1], Position = waveDM.midboss1_pos });
            // Second mid-boss, stored at list index 1.
            MidBossWaveDetails.Add(new WaveUnitInfo { UnitID = midBossIDs[waveDM.midboss2], Position = waveDM.midboss2_pos });
            MidBossWaveDetails.Add(new WaveUnitInfo { UnitID = midBossIDs[waveDM.midboss3], Position = waveDM.midboss3_pos });

            //ボス基本情報(モンスターマスターID, 位置情報1～2)
            BossWaveDetails.Add(new WaveUnitInfo { UnitID = bossIDs[waveDM.boss1], Position = waveDM.boss1_pos });
            // Boss list complete with 2 entries.
            BossWaveDetails.Add(new WaveUnitInfo { UnitID = bossIDs[waveDM.boss2], Position = waveDM.boss2_pos });
        }
        /// <summary>
        /// Builds the lineup from a training-zone wave row, with the same 10, 3 and 2 slot mapping
        /// as the other data-model constructors.
        /// </summary>
        public Wave(int[] minionIDs, int[] midBossIDs, int[] bossIDs, TrainingZoneWaveDataModel waveDM)
        {
            //雑魚基本情報(モンスターマスターID, 位置情報1～10)
            MinionWaveDetails.Add(new WaveUnitInfo { UnitID = minionIDs[waveDM.zako1], Position = waveDM.zako1_pos });
            // Second minion, stored at list index 1.
            MinionWaveDetails.Add(new WaveUnitInfo { UnitID = minionIDs[waveDM.zako2], Position = waveDM.zako2_pos });
            MinionWaveDetails.Add(new WaveUnitInfo { UnitID = minionIDs[waveDM.zako3], Position = waveDM.zako3_pos });
            MinionWaveDetails.Add(new WaveUnitInfo { UnitID = minionIDs[waveDM.zako4], Position = waveDM.zako4_pos });
            MinionWaveDetails.Add(new WaveUnitInfo { UnitID = minionIDs[waveDM.zako5], Position = waveDM.zako5_pos });
            MinionWaveDetails.Add(new WaveUnitInfo { UnitID = minionIDs[waveDM.zako6], Position = waveDM.zako6_pos });
            MinionWaveDetails.Add(new WaveUnitInfo { UnitID = minionIDs[waveDM.zako7], Position = waveDM.zako7_pos });
            MinionWaveDetails.Add(new WaveUnitInfo { UnitID = minionIDs[waveDM.zako8], Position = waveDM.zako8_pos });
            MinionWaveDetails.Add(new WaveUnitInfo { UnitID = minionIDs[waveDM.zako9], Position = waveDM.zako9_pos });
            // Minion list complete with 10 entries.
            MinionWaveDetails.Add(new WaveUnitInfo { UnitID = minionIDs[waveDM.zako10], Position = waveDM.zako10_pos });

            //中ボス基本情報(モンスターマスターID, 位置情報1～3)
            MidBossWaveDetails.Add(new WaveUnitInfo { UnitID = midBossIDs[waveDM.midboss1], Position = waveDM.midboss1_pos });
            MidBossWaveDetails.Add(new WaveUnitInfo { UnitID = midBossIDs[waveDM.midboss2], Position = waveDM.midboss2_pos });
            // Mid-boss list complete with 3 entries.
            MidBossWaveDetails.Add(new WaveUnitInfo { UnitID = midBossIDs[waveDM.midboss3], Position = waveDM.midboss3_pos });

            //ボス基本情報(モンスターマスターID, 位置情報1～2)
            BossWaveDetails.Add(new WaveUnitInfo { UnitID = bossIDs[waveDM.boss1], Position = waveDM.boss1_pos });
            // Boss list complete with 2 entries.
            BossWaveDetails.Add(new WaveUnitInfo { UnitID = bossIDs[waveDM.boss2], Position = waveDM.boss2_pos });
        }
        /// <summary>
        /// Builds the lineup from an experience-zone wave row, with the same slot mapping.
        /// </summary>
        public Wave(int[] minionIDs, int[] midBossIDs, int[] bossIDs, ExperienceZoneWaveDataModel waveDM)
        {
            //雑魚基本情報(モンスターマスターID, 位置情報1～10)
            MinionWaveDetails.Add(new WaveUnitInfo { UnitID = minionIDs[waveDM.zako1], Position = waveDM.zako1_pos });
            // Second minion, stored at list index 1.
            MinionWaveDetails.Add(new WaveUnitInfo { UnitID = minionIDs[waveDM.zako2], Position = waveDM.zako2_pos });
            MinionWaveDetails.Add(new WaveUnitInfo { UnitID = minionIDs[waveDM.zako3], Position = waveDM.zako3_pos });
            MinionWaveDetails.Add(new WaveUnitInfo { UnitID = minionIDs[waveDM.zako4], Position = waveDM.zako4_pos });
            MinionWaveDetails.Add(new WaveUnitInfo { UnitID = minionIDs[waveDM.zako5], Position = waveDM.zako5_pos });
            MinionWaveDetails.Add(new WaveUnitInfo { UnitID = minionIDs[waveDM.zako6], Position = waveDM.zako6_pos });
            MinionWaveDetails.Add(new WaveUnitInfo { UnitID = minionIDs[waveDM.zako7], Position = waveDM.zako7_pos });
            MinionWaveDetails.Add(new WaveUnitInfo { UnitID = minionIDs[waveDM.zako8], Position = waveDM.zako8_pos });
            MinionWaveDetails.Add(new WaveUnitInfo { UnitID = minionIDs[waveDM.zako9], Position = waveDM.zako9_pos });
            // Minion list complete with 10 entries.
            MinionWaveDetails.Add(new WaveUnitInfo { UnitID = minionIDs[waveDM.zako10], Position = waveDM.zako10_pos });

            //中ボス基本情報(モンスターマスターID, 位置情報1～3)
            MidBossWaveDetails.Add(new WaveUnitInfo { UnitID = midBossIDs[waveDM.midboss1], Position = waveDM.midboss1_pos });
            MidBossWaveDetails.Add(new WaveUnitInfo { UnitID = midBossIDs[waveDM.midboss2], Position = waveDM.midboss2_pos });
            // Mid-boss list complete with 3 entries.
            MidBossWaveDetails.Add(new WaveUnitInfo { UnitID = midBossIDs[waveDM.midboss3], Position = waveDM.midboss3_pos });

            //ボス基本情報(モンスターマスターID, 位置情報1～2)
            BossWaveDetails.Add(new WaveUnitInfo { UnitID = bossIDs[waveDM.boss1], Position = waveDM.boss1_pos });
            // Boss list complete with 2 entries.
            BossWaveDetails.Add(new WaveUnitInfo { UnitID = bossIDs[waveDM.boss2], Position = waveDM.boss2_pos });
        }

        /// <summary>
        /// Builds the lineup from a dimension wave row, with the same slot mapping and the same
        /// exception when an index falls outside an ID array.
        /// </summary>
        public Wave(int[] minionIDs, int[] midBossIDs, int[] bossIDs, DimensionWaveDataModel waveDM)
        {
            //雑魚基本情報(モンスターマスターID, 位置情報1～10)
            MinionWaveDetails.Add(new WaveUnitInfo { UnitID = minionIDs[waveDM.zako1], Position = waveDM.zako1_pos });
            // Second minion, stored at list index 1.
            MinionWaveDetails.Add(new WaveUnitInfo { UnitID = minionIDs[waveDM.zako2], Position = waveDM.zako2_pos });
            MinionWaveDetails.Add(new WaveUnitInfo { UnitID = minionIDs[waveDM.zako3], Position = waveDM.zako3_pos });
            MinionWaveDetails.Add(new WaveUnitInfo { UnitID = minionIDs[waveDM.zako4], Position = waveDM.zako4_pos });
            MinionWaveDetails.Add(new WaveUnitInfo { UnitID = minionIDs[waveDM.zako5], Position = waveDM.zako5_pos });
            MinionWaveDetails.Add(new WaveUnitInfo { UnitID = minionIDs[waveDM.zako6], Position = waveDM.zako6_pos });
            MinionWaveDetails.Add(new WaveUnitInfo { UnitID = minionIDs[waveDM.zako7], Position = waveDM.zako7_pos });
            MinionWaveDetails.Add(new WaveUnitInfo { UnitID = minionIDs[waveDM.zako8], Position = waveDM.zako8_pos });
            MinionWaveDetails.Add(new WaveUnitInfo { UnitID = minionIDs[waveDM.zako9], Position = waveDM.zako9_pos });
            // Minion list complete with 10 entries.
            MinionWaveDetails.Add(new WaveUnitInfo { UnitID = minionIDs[waveDM.zako10], Position = waveDM.zako10_pos });

            //中ボス基本情報(モンスターマスターID, 位置情報1～3)
            MidBossWaveDetails.Add(new WaveUnitInfo { UnitID = midBossIDs[waveDM.midboss1], Position = waveDM.midboss1_pos });
            MidBossWaveDetails.Add(new WaveUnitInfo { UnitID = midBossIDs[waveDM.midboss2], Position = waveDM.midboss2_pos });
            // Mid-boss list complete with 3 entries.
            MidBossWaveDetails.Add(new WaveUnitInfo { UnitID = midBossIDs[waveDM.midboss3], Position = waveDM.midboss3_pos });

            //ボス基本情報(モンスターマスターID, 位置情報1～2)
            BossWaveDetails.Add(new WaveUnitInfo { UnitID = bossIDs[waveDM.boss1], Position = waveDM.boss1_pos });
            // Boss list complete; RaidBossDetail and the rare-enemy fields are left untouched.
            BossWaveDetails.Add(new WaveUnitInfo { UnitID = bossIDs[waveDM.boss2], Position = waveDM.boss2_pos });
        }
        /// <summary>
        /// No constructor here sets it, so it stays null unless it is assigned from outside.
        /// </summary>
        public WaveUnitInfo RaidBossDetail;
        /// <summary>
        /// Field initializers run before any constructor body, so all three lists exist when the
        /// constructors call Add.
        /// </summary>
        public List<WaveUnitInfo> MinionWaveDetails = new List<WaveUnitInfo>();
        /// <summary>
        /// Gets 3 entries from each data-model constructor.
        /// </summary>
        public List<WaveUnitInfo> MidBossWaveDetails = new List<WaveUnitInfo>();
        /// <summary>
        /// Gets 2 entries from each data-model constructor.
        /// </summary>
        public List<WaveUnitInfo> BossWaveDetails = new List<WaveUnitInfo>();
        /// <summary>
        /// Stays false; no constructor here sets it.
        /// </summary>
        public bool IsRareEnemySpawn;
        /// <summary>
        /// Stays 0; no constructor here sets it.
        /// </summary>
        public int RareGrade;
    }

    //ドロップ情報格納用構造体
    public class WaveUnitInfo
    {
        /// <summary>
        /// Holds the ID read from an ID array, not the slot index taken from the wave row.
        /// </summary>
        public int UnitID;      //モンスターマスターID
        /// <summary>
        /// Copied unchanged from the row's matching position field.
        /// </summary>
        public int Position;    //配置
        /// <summary>
        /// Stays 0 after any Wave constructor, since none of them sets it.
        /// </summary>
        public int DropInfoKey;              //ドロップ情報のキー
        /// <summary>
        /// Stays false after any Wave constructor, since none of them sets it.
        /// </summary>
        public bool IsRareEnemy;            //レアエネミー判定（ドロップ抽選時と表示時に使用する）
    }
    /// <summary>
    /// Has four integer fields and no constructor, so each field starts at 0 until assigned.
    /// </summary>
    public class DropInfo
    {
        public int DropRarity;  //レアリティ
        public int DropTypeID;  //InventoryManager.InventoryType と共通
        public int DropMasterID;  //Item.cs 内の各DataMaster と共通
        public int DropCount;   //ドロップ数
    }

    /// <summary>
    /// Holds only a boss name, which is null until assigned.
    /// </summary>
    public class PartsBreakInfo
    {
        public string BossName;    //ボスの名前を表示
    }
}
