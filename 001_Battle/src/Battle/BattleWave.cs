/*
 * Builds a battle's enemy wave table from quest master data. Each constructor copies a quest's
 * enemy ID columns into three slot arrays and turns every wave row into a Wave keyed by its wave
 * number. Once the table is filled, SetRareEnemy may overwrite one minion slot with rare-enemy
 * data from the battle connection. SetExistsBoss then records whether any wave places a boss. The
 * seven data-model constructors share these steps and differ only in the types they read. Callers
 * read IDs by slot through the getters, where slot 0 yields 0 unless a returned array is changed.
 */
using LitJson;
using System.Collections.Generic;

namespace Battle
{
    public class BattleWave
    {
        /// <summary>
        /// Six slots: slot 0 is fixed at 0 and slots 1 to 5 take zako01_id to zako05_id, so slot n
        /// matches column n.
        /// </summary>
        private int[] minionIDs = new int[6];
        /// <summary>
        /// Five slots: slot 0 is 0 and slots 1 to 4 hold mid01_id to mid04_id.
        /// </summary>
        private int[] midBossIDs = new int[5];
        /// <summary>
        /// Three slots: slot 0 is 0 and slots 1 and 2 hold boss01_id and boss02_id.
        /// </summary>
        private int[] bossIDs = new int[3];
        /// <summary>
        /// Set only by SetExistsBoss. It stays false with the parameterless constructor and when no
        /// wave has a boss with a nonzero UnitID.
        /// </summary>
        public bool ExistsBoss = false;

        /// <summary>
        /// Keyed by each row's wave field, not by the string keys of the master dictionary.
        /// </summary>
        public Dictionary<int, Wave> Waves = new Dictionary<int, Wave>();

        /// <summary>
        /// Leaves Waves empty and all ID slots at 0. Neither SetRareEnemy nor SetExistsBoss runs,
        /// so ExistsBoss stays false.
        /// </summary>
        public BattleWave()
        {
        }

        /// <summary>
        /// Zone quest version. Waves must be filled before SetRareEnemy runs, because that method
        /// indexes Waves by the rare wave number.
        /// </summary>
        public BattleWave(ZoneDataModel questDM, Dictionary<string, ZoneWaveDataModel> masterWaves)
        {
            minionIDs[0] = 0;
            minionIDs[1] = questDM.zako01_id;
            minionIDs[2] = questDM.zako02_id;
            minionIDs[3] = questDM.zako03_id;
            minionIDs[4] = questDM.zako04_id;
            minionIDs[5] = questDM.zako05_id;

            midBossIDs[0] = 0;
            midBossIDs[1] = questDM.mid01_id;
            midBossIDs[2] = questDM.mid02_id;
            midBossIDs[3] = questDM.mid03_id;
            midBossIDs[4] = questDM.mid04_id;

            bossIDs[0] = 0;
            bossIDs[1] = questDM.boss01_id;
            bossIDs[2] = questDM.boss02_id;

            foreach (ZoneWaveDataModel waveDM in masterWaves.Values)
            {
                // Dictionary.Add throws ArgumentException if two rows share a wave number. Every
                // Wave receives the same three array instances.
                Waves.Add(waveDM.wave, new Wave(minionIDs, midBossIDs, bossIDs, waveDM));
            }

            SetRareEnemy();

            SetExistsBoss();
        }

        /// <summary>
        /// Same steps as the zone constructor, reading BattleStepDifficultyDataModel and its wave
        /// rows.
        /// </summary>
        public BattleWave(BattleStepDifficultyDataModel questDM, Dictionary<string, BattleStepWaveDataModel> masterWaves)
        {
            minionIDs[0] = 0;
            minionIDs[1] = questDM.zako01_id;
            minionIDs[2] = questDM.zako02_id;
            minionIDs[3] = questDM.zako03_id;
            minionIDs[4] = questDM.zako04_id;
            minionIDs[5] = questDM.zako05_id;

            midBossIDs[0] = 0;
            midBossIDs[1] = questDM.mid01_id;
            midBossIDs[2] = questDM.mid02_id;
            midBossIDs[3] = questDM.mid03_id;
            midBossIDs[4] = questDM.mid04_id;

            bossIDs[0] = 0;
            bossIDs[1] = questDM.boss01_id;
            bossIDs[2] = questDM.boss02_id;

            foreach (BattleStepWaveDataModel waveDM in masterWaves.Values)
            {
                Waves.Add(waveDM.wave, new Wave(minionIDs, midBossIDs, bossIDs, waveDM));
            }

            SetRareEnemy();

            SetExistsBoss();
        }

        /// <summary>
        /// Same steps, reading EventMultiQuestDataModel and EventQuestWaveDataModel rows.
        /// </summary>
        public BattleWave(EventMultiQuestDataModel questDM, Dictionary<string, EventQuestWaveDataModel> masterWaves)
        {
            minionIDs[0] = 0;
            minionIDs[1] = questDM.zako01_id;
            minionIDs[2] = questDM.zako02_id;
            minionIDs[3] = questDM.zako03_id;
            minionIDs[4] = questDM.zako04_id;
            minionIDs[5] = questDM.zako05_id;

            midBossIDs[0] = 0;
            midBossIDs[1] = questDM.mid01_id;
            midBossIDs[2] = questDM.mid02_id;
            midBossIDs[3] = questDM.mid03_id;
            midBossIDs[4] = questDM.mid04_id;

            bossIDs[0] = 0;
            bossIDs[1] = questDM.boss01_id;
            bossIDs[2] = questDM.boss02_id;

            foreach (EventQuestWaveDataModel waveDM in masterWaves.Values)
            {
                Waves.Add(waveDM.wave, new Wave(minionIDs, midBossIDs, bossIDs, waveDM));
            }

            SetRareEnemy();

            SetExistsBoss();
        }

        /// <summary>
        /// Same steps, reading MultiQuestDataModel and MultiQuestWaveDataModel rows.
        /// </summary>
        public BattleWave(MultiQuestDataModel questDM, Dictionary<string, MultiQuestWaveDataModel> masterWaves)
        {
            minionIDs[0] = 0;
            minionIDs[1] = questDM.zako01_id;
            minionIDs[2] = questDM.zako02_id;
            minionIDs[3] = questDM.zako03_id;
            minionIDs[4] = questDM.zako04_id;
            minionIDs[5] = questDM.zako05_id;

            midBossIDs[0] = 0;
            midBossIDs[1] = questDM.mid01_id;
            midBossIDs[2] = questDM.mid02_id;
            midBossIDs[3] = questDM.mid03_id;
            midBossIDs[4] = questDM.mid04_id;

            bossIDs[0] = 0;
            bossIDs[1] = questDM.boss01_id;
            bossIDs[2] = questDM.boss02_id;

            foreach (MultiQuestWaveDataModel waveDM in masterWaves.Values)
            {
                Waves.Add(waveDM.wave, new Wave(minionIDs, midBossIDs, bossIDs, waveDM));
            }

            SetRareEnemy();

            SetExistsBoss();
        }

        /// <summary>
        /// Same steps, reading TutorialZoneDataModel and TutorialZoneWaveDataModel rows.
        /// </summary>
        public BattleWave(TutorialZoneDataModel questDM, Dictionary<string, TutorialZoneWaveDataModel> masterWaves)
        {
            minionIDs[0] = 0;
            minionIDs[1] = questDM.zako01_id;
            minionIDs[2] = questDM.zako02_id;
            minionIDs[3] = questDM.zako03_id;
            minionIDs[4] = questDM.zako04_id;
            minionIDs[5] = questDM.zako05_id;

            midBossIDs[0] = 0;
            midBossIDs[1] = questDM.mid01_id;
            midBossIDs[2] = questDM.mid02_id;
            midBossIDs[3] = questDM.mid03_id;
            midBossIDs[4] = questDM.mid04_id;

            bossIDs[0] = 0;
            bossIDs[1] = questDM.boss01_id;
            bossIDs[2] = questDM.boss02_id;

            foreach (TutorialZoneWaveDataModel waveDM in masterWaves.Values)
            {
                Waves.Add(waveDM.wave, new Wave(minionIDs, midBossIDs, bossIDs, waveDM));
            }

            SetRareEnemy();

            SetExistsBoss();
        }

        /// <summary>
        /// Same steps, reading TrainingZoneDataModel and TrainingZoneWaveDataModel rows.
        /// </summary>
        public BattleWave(TrainingZoneDataModel questDM, Dictionary<string, TrainingZoneWaveDataModel> masterWaves)
        {
            minionIDs[0] = 0;
            minionIDs[1] = questDM.zako01_id;
            minionIDs[2] = questDM.zako02_id;
            minionIDs[3] = questDM.zako03_id;
            minionIDs[4] = questDM.zako04_id;
            minionIDs[5] = questDM.zako05_id;

            midBossIDs[0] = 0;
            midBossIDs[1] = questDM.mid01_id;
            midBossIDs[2] = questDM.mid02_id;
            midBossIDs[3] = questDM.mid03_id;
            midBossIDs[4] = questDM.mid04_id;

            bossIDs[0] = 0;
            bossIDs[1] = questDM.boss01_id;
            bossIDs[2] = questDM.boss02_id;

            foreach (TrainingZoneWaveDataModel waveDM in masterWaves.Values)
            {
                Waves.Add(waveDM.wave, new Wave(minionIDs, midBossIDs, bossIDs, waveDM));
            }

            SetRareEnemy();

            SetExistsBoss();
        }

        /// <summary>
        /// Same steps, reading ExperienceZoneDataModel and ExperienceZoneWaveDataModel rows.
        /// </summary>
        public BattleWave(ExperienceZoneDataModel questDM, Dictionary<string, ExperienceZoneWaveDataModel> masterWaves)
        {
            minionIDs[0] = 0;
            minionIDs[1] = questDM.zako01_id;
            minionIDs[2] = questDM.zako02_id;
            minionIDs[3] = questDM.zako03_id;
            minionIDs[4] = questDM.zako04_id;
            minionIDs[5] = questDM.zako05_id;

            midBossIDs[0] = 0;
            midBossIDs[1] = questDM.mid01_id;
            midBossIDs[2] = questDM.mid02_id;
            midBossIDs[3] = questDM.mid03_id;
            midBossIDs[4] = questDM.mid04_id;

            bossIDs[0] = 0;
            bossIDs[1] = questDM.boss01_id;
            bossIDs[2] = questDM.boss02_id;

            foreach (ExperienceZoneWaveDataModel waveDM in masterWaves.Values)
            {
                Waves.Add(waveDM.wave, new Wave(minionIDs, midBossIDs, bossIDs, waveDM));
            }

            SetRareEnemy();

            SetExistsBoss();
        }

        /// <summary>
        /// Same steps, reading DimensionQuestDataModel and DimensionWaveDataModel rows.
        /// </summary>
        public BattleWave(DimensionQuestDataModel questDM, Dictionary<string, DimensionWaveDataModel> masterWaves)
        {
            minionIDs[0] = 0;
            minionIDs[1] = questDM.zako01_id;
            minionIDs[2] = questDM.zako02_id;
            minionIDs[3] = questDM.zako03_id;
            minionIDs[4] = questDM.zako04_id;
            minionIDs[5] = questDM.zako05_id;

            midBossIDs[0] = 0;
            midBossIDs[1] = questDM.mid01_id;
            midBossIDs[2] = questDM.mid02_id;
            midBossIDs[3] = questDM.mid03_id;
            midBossIDs[4] = questDM.mid04_id;

            bossIDs[0] = 0;
            bossIDs[1] = questDM.boss01_id;
            bossIDs[2] = questDM.boss02_id;

            foreach (DimensionWaveDataModel waveDM in masterWaves.Values)
            {
                Waves.Add(waveDM.wave, new Wave(minionIDs, midBossIDs, bossIDs, waveDM));
            }

            SetRareEnemy();

            SetExistsBoss();
        }

        /// <summary>
        /// Returns the private array itself, not a copy, so a caller's writes change the IDs that
        /// GetMinionID returns later; the other two array getters behave the same way.
        /// </summary>
        public int[] GetMinionIDs()
        {
            return minionIDs;
        }
        public int[] GetMidBossIDs()
        {
            return midBossIDs;
        }
        public int[] GetBossIDs()
        {
            return bossIDs;
        }

        private void SetRareEnemy()
        {
            //玩家遭遇稀有波次后 将当前稀有怪传给Waves
            JsonData rare = Singleton<BattleConnectData>.Instance.RareEnemyJson;
            // Applies only when RareEnemyJson is a JSON object and the battle is not in training
            // mode; otherwise Waves stays as built.
            if (rare != null && rare.IsObject && !PhotonSingleton<BattleManager>.Instance.IsTrainingMode)
            {
                // A wave number missing from Waves makes the lookups below throw
                // KeyNotFoundException.
                int rareWave = rare["wave"].ToInt32();
                // The JSON index is one-based: an index of 3 selects MinionWaveDetails[2], and an
                // index of 0 gives -1, which fails the access.
                int index = rare["index"].ToInt32() - 1;
                // Only UnitID and IsRareEnemy change in the chosen slot; the slot's other details
                // stay as the wave row set them.
                Waves[rareWave].MinionWaveDetails[index].UnitID = rare["monster_id"].ToInt32();
                Waves[rareWave].MinionWaveDetails[index].IsRareEnemy = true;
                Waves[rareWave].IsRareEnemySpawn = true;
                // rare_index is stored as the wave's RareGrade.
                Waves[rareWave].RareGrade = rare["rare_index"].ToInt32();
            }
        }

        /// <summary>
        /// Scans waves in dictionary order and returns at the first boss detail with a nonzero
        /// UnitID; an empty Waves leaves the flag false.
        /// </summary>
        private void SetExistsBoss()
        {
            // Reset first so the result depends only on the current Waves.
            ExistsBoss = false;

            foreach (Wave wave in Waves.Values)
            {
                for (int i = 0; i < wave.BossWaveDetails.Count; i++)
                {
                    if (wave.BossWaveDetails[i].UnitID != 0)
                    {
                        ExistsBoss = true;
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// The argument is a slot number, not an ID. Valid values are 0 to 5, and 0 returns 0. For
        /// example, GetMinionID(2) returns the copied zako02_id, and 6 throws
        /// IndexOutOfRangeException.
        /// </summary>
        public int GetMinionID(int minionID)
        {
            return minionIDs[minionID];
        }
        /// <summary>
        /// Slot 0 to 4: GetMidBossID(4) returns mid04_id, and 5 or more throws
        /// IndexOutOfRangeException.
        /// </summary>
        public int GetMidBossID(int midBossID)
        {
            return midBossIDs[midBossID];
        }
    }
}
