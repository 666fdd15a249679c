/*
 * Gives an enemy a hit counter. Each hit raises HitCount on all clients, and at 100 hits the enemy
 * uses its first special skill instead of a random one. The flag set at that point makes the next
 * cycle's EnableHitCounter zero the count everywhere; otherwise that hook shows the counter effect
 * created in Setup.
 */
using UnityEngine;
using System.Collections.Generic;
using Battle;

namespace Battle
{
    public class LightDefenserAI : EnemyActorAI
    {
        /// <summary>
        /// Counter effect object created by Setup, so Setup must run before any RPC below touches
        /// it.
        /// </summary>
        GameObject hitCounter;

        public override void Setup(int unitID)
        {
            base.Setup(unitID);
            this.hitCounter = Singleton<BattleEffectManager>.Instance.PlayLightDefenseMonsterCount(this.actor);
        }

        bool isCountReset = false;

        protected override Skill GetSkill()
        {
            // At 100 or more hits, the first special skill is returned; if no special skill
            // exists, selection falls back to the random rule below.
            if (100 <= HitCount)
            {
                List<int> spSkillIDs = actorSkill.GetSpSkillIDs();
                if (0 < spSkillIDs.Count)
                {
                    this.photonView.RPC("SyncCountResetFlagRPC", PhotonTargets.All, true);
                    return Singleton<BattleMasterDataManager>.Instance.EnemySkillDictionary[spSkillIDs[0]];
                }
            }

            List<int> list = this.actorSkill.GetCanCastSkillIDs(Role.None);
            if (list.Count == 0)
            {
                return null;
            }

            int skillID = list[UnityEngine.Random.Range(0, list.Count)];
            return Singleton<BattleMasterDataManager>.Instance.EnemySkillDictionary[skillID];
        }

        public override void Hit()
        {
            HitCount++;
            // The local count is sent as a short, and every client, this one included, overwrites
            // its own count with it.
            this.photonView.RPC("DefenserHitRPC", PhotonTargets.All, (short)HitCount);
        }

        [PunRPC]
        protected override void DefenserHitRPC(short defenseHitCount)
        {
            HitCount = defenseHitCount;
        }

        public override void ResetHitCount()
        {
            this.photonView.RPC("ResetDefenderHitCountRPC", PhotonTargets.All);
        }

        [PunRPC]
        void ResetDefenderHitCountRPC()
        {
            HitCount = 0;
            // A reset also hides the counter; EnableHitCounter shows it again on a later cycle.
            this.hitCounter.SetActive(false);
        }

        protected override void EnableHitCounter()
        {
            // The flag is set when the special skill is chosen, so this branch runs on the
            // following cycle: it clears the flag and zeroes the count on every client.
            if (this.isCountReset)
            {
                this.photonView.RPC("SyncCountResetFlagRPC", PhotonTargets.All, false);
                this.photonView.RPC("DefenserHitRPC", PhotonTargets.All, (short)0);
            }
            else
            {
                this.photonView.RPC("EnableDefenderHitCounterRPC", PhotonTargets.All);
            }
        }

        [PunRPC]
        void EnableDefenderHitCounterRPC()
        {
            if (!this.hitCounter.activeSelf)
            {
                this.hitCounter.SetActive(true);
            }
        }

        [PunRPC]
        void SyncCountResetFlagRPC(bool flag)
        {
            this.isCountReset = flag;
        }
    }
}
