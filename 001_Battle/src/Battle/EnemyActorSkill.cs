/*
 * Builds and maintains the castable skill set for an enemy actor from enemy master data. SetSkills
 * sorts the unit's skills by their flags and holds back the conditional ones: rage, special,
 * HP-rate, burst and replacement skills. GetCanCastSkillIDs then adds them back into canCastList
 * as the actor's status allows. PartsBreak swaps or drops skills tied to a broken part, and
 * RemoveSkill carries any running recast over to the replacement. SummonCoroutine spawns minions
 * or mid-bosses in timed steps.
 */
namespace Battle
{
    using System;
    using System.Collections;
    using System.Collections.Generic;

    /// <summary>
    /// Enemy用アクタースキルコントローラー.
    /// </summary>
    public class EnemyActorSkill : ActorSkill
    {
        /// <summary>
        /// Skills with RageFlag 1. They are castable only while the actor's State is Rage, and
        /// leaving Rage clears their recast and castable entries.
        /// </summary>
        private List<int> rageSkillIDs = new List<int>();

        /// <summary>
        /// Skills with RageFlag 2. They are never put into canCastList here and are exposed only
        /// through GetSpSkillIDs.
        /// </summary>
        private List<int> spSkillIDs = new List<int>();

        /// <summary>
        /// Maps a skill ID to its HpRateFlag. The skill becomes castable once Status.HpRatio is at
        /// or below that value.
        /// </summary>
        private Dictionary<int, int> hprateSkillIDs = new Dictionary<int, int>();

        /// <summary>
        /// Maps a skill ID to its positive Burstflag. The skill becomes castable once
        /// Status.BurstNum reaches that value.
        /// </summary>
        private Dictionary<int, int> burstSkillIDs = new Dictionary<int, int>();

        /// <summary>
        /// スキルを設定.
        /// </summary>
        /// <param name="unitID">ユニットID.</param>
        public override void SetSkills(int unitID)
        {
            // Only commandList is replaced here. canCastList and the four condition collections
            // keep their old entries, and the Dictionary.Add calls below throw if a skill ID is
            // already a key.
            this.commandList = new List<SkillCommand>();
            var changeSkillIDs = new List<int>();

            // Every skill first enters commandList and canCastList. The removal passes after the
            // loop strip out the ones that need a condition, so the first loop only has to
            // classify them.
            var skillIndexList = this.GetSkillIDs(unitID);
            for (var i = 0; i < skillIndexList.Count; ++i)
            {
                var skill = this.GetSkill(skillIndexList[i]);
                this.commandList.Add(new SkillCommand { SkillID = skillIndexList[i], Command = this.GetCommand(skillIndexList[i]), BreakParts = skill.Root.BreakParts, ChangeSkillID = skill.Root.ChangeSkillID });
                this.canCastList.Add(skillIndexList[i]);

                // チェンジスキル編集
                if (0 < skill.Root.ChangeSkillID)
                {
                    // A positive ChangeSkillID names the skill that replaces this one when its
                    // part breaks. That target is collected so it starts out unavailable.
                    changeSkillIDs.Add(skill.Root.ChangeSkillID);
                }

                // レイジスキル
                if (skill.RageFlag == 1)
                {
                    rageSkillIDs.Add(skill.SkillID);
                }
                else if (skill.RageFlag == 2)
                {
                    spSkillIDs.Add(skill.SkillID);
                }

                // HPレートスキル
                if (0 < skill.HpRateFlag)
                {
                    this.hprateSkillIDs.Add(skill.SkillID, skill.HpRateFlag);
                }

                // バースト
                if (0 < skill.Burstflag)
                {
                    this.burstSkillIDs.Add(skill.SkillID, skill.Burstflag);
                }

                // バーストID
                if (skill.Burstflag == -1)
                {
                    // Burstflag -1 marks the ground burst and -2 the air burst. Only the last
                    // skill seen with each flag is kept.
                    this.burstIDGround = skill.SkillID;
                }

                if (skill.Burstflag == -2)
                {
                    this.burstIDAir = skill.SkillID;
                }
            }

            // 差し替えスキルを削除
            for (var i = 0; i < changeSkillIDs.Count; ++i)
            {
                // The lambda reads changeSkillIDs[i] while RemoveAll runs, so it sees the current
                // index.
                this.commandList.RemoveAll(c => c.SkillID == changeSkillIDs[i]);
                this.canCastList.RemoveAll(c => c == changeSkillIDs[i]);
            }

            // レイジースキルを削除
            for (var i = 0; i < this.rageSkillIDs.Count; ++i)
            {
                this.commandList.RemoveAll(c => c.SkillID == this.rageSkillIDs[i]);
                this.canCastList.RemoveAll(c => c == this.rageSkillIDs[i]);
            }

            for (var i = 0; i < this.spSkillIDs.Count; ++i)
            {
                this.commandList.RemoveAll(c => c.SkillID == this.spSkillIDs[i]);
                this.canCastList.RemoveAll(c => c == this.spSkillIDs[i]);
            }

            foreach (var hprateSkillID in this.hprateSkillIDs.Keys)
            {
                this.commandList.RemoveAll(c => c.SkillID == hprateSkillID);
                this.canCastList.RemoveAll(c => c == hprateSkillID);
            }

            foreach (var burstSkillID in this.burstSkillIDs.Keys)
            {
                this.commandList.RemoveAll(c => c.SkillID == burstSkillID);
                this.canCastList.RemoveAll(c => c == burstSkillID);
            }

            // A burst ID of 0 means none was set. Burst skills are reached through GetBurstSkill
            // instead of canCastList.
            if (this.burstIDGround != 0)
            {
                this.commandList.RemoveAll(c => c.SkillID == this.burstIDGround);
                this.canCastList.RemoveAll(c => c == this.burstIDGround);
            }

            if (this.burstIDAir != 0)
            {
                this.commandList.RemoveAll(c => c.SkillID == this.burstIDAir);
                this.canCastList.RemoveAll(c => c == this.burstIDAir);
            }
        }

        /// <summary>
        /// 使用可能スキルリストを返す.
        /// </summary>
        /// <returns>使用可能スキルリスト.</returns>
        public override List<int> GetCanCastSkillIDs(Role role = Role.None)
        {
            // The checks below only add skills and skip any whose recast is still running. HP-rate
            // and burst skills stay castable after their condition stops holding, until a cast or
            // recast removes them. For example, HpRateFlag 50 with HpRatio 40 adds the skill.
            if (0 < this.hprateSkillIDs.Count)
            {
                foreach (var pair in this.hprateSkillIDs)
                {
                    if (this.actor.Status.HpRatio <= pair.Value && !this.recastDictionary.ContainsKey(pair.Key) && !this.canCastList.Contains(pair.Key))
                    {
                        this.canCastList.Add(pair.Key);
                    }
                }
            }

            if (0 < this.burstSkillIDs.Count)
            {
                foreach (var pair in this.burstSkillIDs)
                {
                    if (this.actor.Status.BurstNum >= pair.Value && !this.recastDictionary.ContainsKey(pair.Key) && !this.canCastList.Contains(pair.Key))
                    {
                        this.canCastList.Add(pair.Key);
                    }
                }
            }

            if (0 < this.rageSkillIDs.Count)
            {
                // Outside Rage, rage skills lose both a pending recast and castable status. A
                // later return to Rage makes them available at once.
                if (this.actor.Status.State == State.Rage)
                {
                    for (var i = 0; i < this.rageSkillIDs.Count; ++i)
                    {
                        if (!this.recastDictionary.ContainsKey(this.rageSkillIDs[i]) && !this.canCastList.Contains(this.rageSkillIDs[i]))
                        {
                            this.canCastList.Add(this.rageSkillIDs[i]);
                        }
                    }
                }
                else
                {
                    for (var i = 0; i < this.rageSkillIDs.Count; ++i)
                    {
                        if (this.recastDictionary.ContainsKey(this.rageSkillIDs[i]))
                        {
                            this.recastDictionary.Remove(this.rageSkillIDs[i]);
                        }

                        if (this.canCastList.Contains(this.rageSkillIDs[i]))
                        {
                            this.canCastList.Remove(this.rageSkillIDs[i]);
                        }
                    }
                }
            }

            // The base class builds the final list from the canCastList prepared here.
            return base.GetCanCastSkillIDs(role);
        }

        /// <summary>
        /// スキルを差し替え
        /// </summary>
        /// <param name="skillID">スキルID.</param>
        public override void SetSkill(int skillID)
        {
            var skill = this.GetSkill(skillID);
            // The skill is added to both lists with no condition checks. A caller that needs the
            // skill to wait, as RemoveSkill does, must undo the canCastList entry itself.
            this.commandList.Add(new SkillCommand { SkillID = skillID, Command = this.GetCommand(skillID), BreakParts = skill.Root.BreakParts, ChangeSkillID = skill.Root.ChangeSkillID });
            lock (this.canCastList)
            {
                this.canCastList.Add(skillID);
            }
        }

        /// <summary>
        /// スキルを削除.
        /// </summary>
        /// <param name="skillID">スキルID.</param>
        /// <param name="changeSkillID">差し替えスキルID.</param>
        protected void RemoveSkill(int skillID, int changeSkillID = 0)
        {
            // The recast is checked after the list removals, so the recast of a skill being
            // replaced is handed on and not simply lost.
            this.commandList.RemoveAll(c => c.SkillID == skillID);
            if (this.canCastList.Contains(skillID))
            {
                this.canCastList.Remove(skillID);
            }

            if (this.recastDictionary.ContainsKey(skillID))
            {
                if (0 < changeSkillID)
                {
                    // The same recast model is moved to the replacement. StartRecast restarts it
                    // on the old RecastTime, and CurrentRecastTime is then put back, so the
                    // replacement waits out only what the old skill had left.
                    var recastModel = this.recastDictionary[skillID];
                    this.StopCoroutine(recastModel.RecastCoroutine);
                    var currentRecastTime = recastModel.CurrentRecastTime;
                    var recastCoroutine = this.RecastCoroutine(changeSkillID, recastModel);
                    recastModel.StartRecast(recastModel.RecastTime, recastCoroutine);
                    recastModel.CurrentRecastTime = currentRecastTime;
                    this.StartCoroutine(recastCoroutine);
                    // Dictionary.Add throws if changeSkillID already has a recast entry.
                    this.recastDictionary.Add(changeSkillID, recastModel);
                    // SetSkill has just made changeSkillID castable. Removing it here keeps the
                    // replacement unusable until the carried-over recast ends.
                    this.canCastList.Remove(changeSkillID);
                }

                this.recastDictionary.Remove(skillID);
            }
        }

        /// <summary>
        /// パーツ破壊イベント.
        /// </summary>
        /// <param name="partsID">パーツID.</param>
        public override void PartsBreak(int partsID)
        {
            // Replacements are only collected in this loop and applied after it. That way
            // SetSkill's additions to commandList cannot be visited by the same scan.
            List<ChangeSkill> changeSkillIDList = new List<ChangeSkill>();
            for (var i = 0; i < this.commandList.Count; i++)
            {
                // A BreakParts of 0 or less never matches, so skills not tied to a part are never
                // touched by a break.
                if (0 < this.commandList[i].BreakParts && this.commandList[i].BreakParts == partsID)
                {
                    if (0 < this.commandList[i].ChangeSkillID)
                    {
                        ChangeSkill changeSkill;
                        changeSkill = new ChangeSkill();
                        changeSkill.SkillID = this.commandList[i].SkillID;
                        changeSkill.ChangeSkillID = this.commandList[i].ChangeSkillID;
                        changeSkillIDList.Add(changeSkill);
                    }
                    else if (0 > this.commandList[i].ChangeSkillID)
                    {
                        // A negative ChangeSkillID removes the skill on break without a
                        // replacement. This call shrinks commandList while the loop is still
                        // indexing it, so the index is stepped back to check the next entry.
                        this.RemoveSkill(this.commandList[i].SkillID, 0);
                        i--;
                    }
                    // With no change ID the skill stays; its ChangeDamage is applied to this actor
                    // alone by EnemyActorStatus.GetBaseTotalDamage, not to the shared master record.
                }
            }

            // 差し替えスキル
            for (var i = 0; i < changeSkillIDList.Count; ++i)
            {
                // SetSkill must run before RemoveSkill: RemoveSkill then removes the castable
                // entry SetSkill added while a recast is being carried over.
                this.SetSkill(changeSkillIDList[i].ChangeSkillID);
                this.RemoveSkill(changeSkillIDList[i].SkillID, changeSkillIDList[i].ChangeSkillID);
            }
        }

        /// <summary>
        ///  特殊技のリストを送る.
        /// </summary>
        /// <returns>SPスキルリスト.</returns>
        public override List<int> GetSpSkillIDs()
        {
            // Returns the stored list itself, so changes made by the caller alter this
            // controller's special-skill set.
            return this.spSkillIDs;
        }

        protected override IEnumerator SummonCoroutine(Skill skill)
        {
            // Up to four summon groups run in order, with a 0.5 second wait after each spawn. A
            // full enemy count ends the whole coroutine. A full mid-boss count only ends the
            // current group, and the next group still runs.
            for (var i = 0; i < skill.Root.summonValue1; ++i)
            {
                if (PhotonSingleton<BattleSyncDataManager>.Instance.IsEnemyCountFull())
                {
                    yield break;
                }

                // IDs above 5 select a mid-boss by ID minus 5; a summonID1 of 7 calls
                // GetMidBossID(2). IDs of 5 or less go to GetMinionID unchanged.
                if (5 < skill.Root.summonID1)
                {
                    if (PhotonSingleton<BattleSyncDataManager>.Instance.IsMidBossCountFull())
                    {
                        break;
                    }

                    PhotonSingleton<BattleManager>.Instance.SpawnMidBoss(Singleton<BattleMasterDataManager>.Instance.Wave.GetMidBossID(skill.Root.summonID1 - 5));
                }
                else
                {
                    PhotonSingleton<BattleManager>.Instance.SpawnMinion(Singleton<BattleMasterDataManager>.Instance.Wave.GetMinionID(skill.Root.summonID1));
                }

                yield return new UnityEngine.WaitForSeconds(0.5f);
            }

            for (var i = 0; i < skill.Root.summonValue2; ++i)
            {
                if (PhotonSingleton<BattleSyncDataManager>.Instance.IsEnemyCountFull())
                {
                    yield break;
                }

                if (5 < skill.Root.summonID2)
                {
                    if (PhotonSingleton<BattleSyncDataManager>.Instance.IsMidBossCountFull())
                    {
                        break;
                    }

                    PhotonSingleton<BattleManager>.Instance.SpawnMidBoss(Singleton<BattleMasterDataManager>.Instance.Wave.GetMidBossID(skill.Root.summonID2 - 5));
                }
                else
                {
                    PhotonSingleton<BattleManager>.Instance.SpawnMinion(Singleton<BattleMasterDataManager>.Instance.Wave.GetMinionID(skill.Root.summonID2));
                }

                yield return new UnityEngine.WaitForSeconds(0.5f);
            }

            for (var i = 0; i < skill.Root.summonValue3; ++i)
            {
                if (PhotonSingleton<BattleSyncDataManager>.Instance.IsEnemyCountFull())
                {
                    yield break;
                }

                if (5 < skill.Root.summonID3)
                {
                    if (PhotonSingleton<BattleSyncDataManager>.Instance.IsMidBossCountFull())
                    {
                        break;
                    }

                    PhotonSingleton<BattleManager>.Instance.SpawnMidBoss(Singleton<BattleMasterDataManager>.Instance.Wave.GetMidBossID(skill.Root.summonID3 - 5));
                }
                else
                {
                    PhotonSingleton<BattleManager>.Instance.SpawnMinion(Singleton<BattleMasterDataManager>.Instance.Wave.GetMinionID(skill.Root.summonID3));
                }

                yield return new UnityEngine.WaitForSeconds(0.5f);
            }

            for (var i = 0; i < skill.Root.summonValue4; ++i)
            {
                if (PhotonSingleton<BattleSyncDataManager>.Instance.IsEnemyCountFull())
                {
                    yield break;
                }

                if (5 < skill.Root.summonID4)
                {
                    if (PhotonSingleton<BattleSyncDataManager>.Instance.IsMidBossCountFull())
                    {
                        break;
                    }

                    PhotonSingleton<BattleManager>.Instance.SpawnMidBoss(Singleton<BattleMasterDataManager>.Instance.Wave.GetMidBossID(skill.Root.summonID4 - 5));
                }
                else
                {
                    PhotonSingleton<BattleManager>.Instance.SpawnMinion(Singleton<BattleMasterDataManager>.Instance.Wave.GetMinionID(skill.Root.summonID4));
                }

                yield return new UnityEngine.WaitForSeconds(0.5f);
            }
        }

        /// <summary>
        /// The dictionary indexer throws KeyNotFoundException for an unknown skill ID.
        /// </summary>
        protected override Skill GetSkill(int skillID)
        {
            // The dictionary indexer throws KeyNotFoundException for an unknown skill ID.
            return Singleton<BattleMasterDataManager>.Instance.EnemySkillDictionary[skillID];
        }

        protected override void PlayActionEffect(Skill skill)
        {
        }

        protected override IList<int> GetSkillIDs(int unitID)
        {
            // Indexes the per-unit skill ID table directly, so an unknown unitID throws rather
            // than giving an empty list.
            return Singleton<BattleMasterDataManager>.Instance.EnemySkillIDs[unitID];
        }

        /// <summary>
        /// Burst skills never start a recast. Their availability comes from GetBurstSkill and not
        /// from the recast table.
        /// </summary>
        public override void Recast(Skill skill)
        {
            //// バーストはリキャストしない
            if (skill.SkillID == this.burstIDGround)
            {
                return;
            }

            if (skill.SkillID == this.burstIDAir)
            {
                return;
            }

            base.Recast(skill);
        }

        public override Skill GetBurstSkill()
        {
            // Picks the ground or air burst ID by IsGrounded. If that ID is not in the enemy skill
            // dictionary, for example because no burst was set, the lookup throws.
            return Singleton<BattleMasterDataManager>.Instance.EnemySkillDictionary[this.GetBurstSkillID(this.actor.IsGrounded)];
        }

        /// <summary>
        /// Pairs a skill whose part broke with its replacement, so PartsBreak can apply the swaps
        /// after its scan.
        /// </summary>
        private struct ChangeSkill
        {
            public int SkillID;
            public int ChangeSkillID;
        }
    }
}
