/*
 * Collects battle statistics for result missions and writes them into a request query as string
 * pairs. Hit and SetHits add up damage and combo figures during the fight, and SetBossData
 * registers boss view IDs. Debuffs go into local lists in solo play; otherwise they are stored on
 * AllyActor objects, and SetMultiMissionData points the local lists back at this client's actor.
 * SyncMissionData overwrites the counters from an int array. SetQuery reads all of this and fills
 * empty debuff lists with StatusAilment.None.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Battle
{
    public class BattleMissionDataManager : Singleton<BattleMissionDataManager>
    {
        public int TotalComboCount;
        public int TotalDamage;
        public int MaxComboCount;
        public int MaxComboDamage;
        public int ClearTime;
        public bool IsBossDownByUlt;
        public int BreakCount;
        public int UltCount;

        public int BossDamage1;
        public int BossDamage2;
        public int MaxDamage;
        public long MaxDamageUnit;

        public List<StatusAilment> MyDebuffs = new List<StatusAilment>();
        public List<StatusAilment> BossDebuffs = new List<StatusAilment>();
        public bool IsResultMissionDataReceived = false;

        private Dictionary<int, int> BossDamage = new Dictionary<int, int>();

        public void SetHits(int hits, int totalDmg)
        {
            // Once the result data has arrived, later combo reports are ignored so they cannot
            // change the received values; Hit has no such check.
            if (IsResultMissionDataReceived)
                return;

            TotalComboCount += hits;
            // The maximum hit count and maximum combo damage are tracked separately. A 10-hit
            // combo for 500 followed by a 5-hit combo for 900 leaves 10 and 900.
            if (MaxComboCount < hits)
                MaxComboCount = hits;
            if (MaxComboDamage < totalDmg)
                MaxComboDamage = totalDmg;
        }

        public void SetBossData(int viewID)
        {
            if (!BossDamage.ContainsKey(viewID)) { 
                BossDamage.Add(viewID, 0);
                // The stored value is the registration order: the first new view ID gets 1 and the
                // second gets 2. A repeated ID keeps its number.
                BossDamage[viewID] = BossDamage.Count;
            }
        }

        public void SetBossDamageData()
        {
            // BossDamage1 gets the first value in the dictionary, and BossDamage2 ends up with the
            // last of the remaining values.
            var list = new List<int>(BossDamage.Values);
            for (var i = 0; i < list.Count; i++)
            {
                if(i == 0)
                {
                    BossDamage1 = list[i];
                }else
                    BossDamage2 = list[i];
            }
        }

        public void Hit(int dmg, int viewID, long userunitID = 0)
        {
            TotalDamage += dmg;
            // A userunitID of 0 adds to TotalDamage but never counts toward MaxDamage or
            // MaxDamageUnit.
            if (userunitID != 0 && MaxDamage < dmg)
            {
                MaxDamage = dmg;
                MaxDamageUnit = userunitID;
            }

            // Only view IDs registered through SetBossData are split per boss, using the actor's
            // BossIndex. An index other than 1 or 2 adds nothing.
            if (BossDamage.ContainsKey(viewID))
            {
                var boss = PhotonSingleton<BattleSyncDataManager>.Instance.GetEnemyActor(viewID);
                if (boss != null)
                {
                    switch (PhotonSingleton<BattleSyncDataManager>.Instance.GetEnemyActor(viewID).Status.BossIndex)
                    {
                        case 1:
                            BossDamage1 += dmg;
                            break;
                        case 2:
                            BossDamage2 += dmg;
                            break;
                    }
                }
            }
        }

        public void SetMyDebuff(StatusAilment statusAilment)
        {
            if (PhotonSingleton<BattleManager>.Instance.IsSoloBattle)
            {
                if (!MyDebuffs.Contains(statusAilment))
                {
                    MyDebuffs.Add(statusAilment);
                }
            }
            else
            {
                ((AllyActor)PhotonSingleton<BattleManager>.Instance.MyActor).AddMyDebuff(statusAilment);
            }
        }

        public void SetBossDebuff(StatusAilment statusAilment)
        {
            if (PhotonSingleton<BattleManager>.Instance.IsSoloBattle)
            {
                if (!BossDebuffs.Contains(statusAilment))
                {
                    BossDebuffs.Add(statusAilment);
                }
            }
            else if (PhotonNetwork.isMasterClient)
            {
                // In multiplayer only the master client sends boss debuffs to every ally actor;
                // other clients record nothing here.
                var allyActors = PhotonSingleton<BattleSyncDataManager>.Instance.GetAllyActors();
                foreach (var actor in allyActors)
                {
                    ((AllyActor)actor).AddBossDebuff(statusAilment);
                }
            }
        }

        public void SetMultiMissionData()
        {
            // These are reference assignments, so the actor's lists and these fields become the
            // same objects. Padding in SetQuery then adds to the actor's lists too.
            MyDebuffs = ((AllyActor) PhotonSingleton<BattleManager>.Instance.MyActor).MyDebuffs;
            BossDebuffs = ((AllyActor) PhotonSingleton<BattleManager>.Instance.MyActor).BossDebuffs;
        }

        public void SyncMissionData(int[] missionData, long maxdamageUnit, bool isBossDownByUlt)
        {
            // The array must have at least nine entries, in this fixed order. ClearTime is not set
            // here.
            TotalComboCount = missionData[0];
            TotalDamage= missionData[1];
            MaxComboCount= missionData[2];
            MaxComboDamage= missionData[3];
            BreakCount= missionData[4];
            UltCount= missionData[5];
            BossDamage1= missionData[6];
            BossDamage2= missionData[7];
            MaxDamage= missionData[8];
            MaxDamageUnit = maxdamageUnit;
            IsBossDownByUlt = isBossDownByUlt;
        }

        public void SetQuery(Dictionary<string, string> query)
        {
            query.Add("total_combo", TotalComboCount.ToString());
            query.Add("total_dmg", TotalDamage.ToString());
            query.Add("max_combo", MaxComboCount.ToString());
            query.Add("max_dmg", MaxComboDamage.ToString());
            // The count time is truncated, not rounded, to two decimals: 83.456 becomes 8345.6,
            // floors to 8345, and is written as "83.45".
            query.Add("clear_time", String.Format("{0:0.00}",(Mathf.Floor(Singleton<BattleUIController>.Instance.GetCountTime()*100)/100)));
            query.Add("ult_finish", IsBossDownByUlt ? "1" : "0");
            query.Add("boss_dmg1", BossDamage1.ToString());
            query.Add("boss_dmg2", BossDamage2.ToString());
            query.Add("auto_mode", PhotonSingleton<BattleManager>.Instance.IsAutoMode ? "1" : "0");
            query.Add("hit_max_dmg", MaxDamage.ToString());
            query.Add("max_dmg_unit", MaxDamageUnit.ToString());

            // An empty list still sends one entry, my_debuffs[0], holding the integer value of
            // None. This also changes the list itself.
            if (MyDebuffs.Count == 0)
                MyDebuffs.Add(StatusAilment.None);
            for (var i = 0; i < MyDebuffs.Count; i++)
            {
                // Each entry gets an indexed key such as my_debuffs[0] or my_debuffs[1], with the
                // ailment sent as its integer value.
                query.Add("my_debuffs[" + i + "]", ((int)MyDebuffs[i]).ToString());
            }
            if (BossDebuffs.Count == 0)
                BossDebuffs.Add(StatusAilment.None);
            for (var i = 0; i < BossDebuffs.Count; i++)
            {
                query.Add("boss_debuffs[" + i + "]", ((int)BossDebuffs[i]).ToString());
            }
            query.Add("break_count", BreakCount.ToString());
            query.Add("ult_count", UltCount.ToString());
        }
    }
}
