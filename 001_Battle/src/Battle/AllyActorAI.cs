/*
 * Runs the AI loop for ally units owned by this client. AIBehavior checks CanAIBehave on each pass
 * and first tries a weapon skill through IsUseUlt. Otherwise it asks the subclass's
 * DecideTargetAndSkill. Move then brings the actor into the skill's range, and Action chains
 * normal attacks before the chosen skill. The IsBehave* checks, GetBosses, GetRandomSkill and the
 * other protected helpers are the building blocks that subclasses combine to choose a target and
 * skill. Move overwrites minRange and maxRange on every cycle, and weaponAuxiliarySkillTime
 * carries a start time across cycles until the AI is blocked.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace Battle
{
    public class AllyActorAI : ActorAI
    {
        /// <summary>
        /// Cleared at the start of each cycle. While it is true, Move aims for a 500–1000 distance
        /// and Action idles instead of attacking.
        /// </summary>
        private bool isBehavedRetreat;
        /// <summary>
        /// Time.time when the auxiliary weapon-skill countdown began. A value of 0 means not
        /// started, and it is reset to 0 whenever CanAIBehave fails.
        /// </summary>
        private float weaponAuxiliarySkillTime;
        /// <summary>
        /// Weapon skill looked up once and cached for the CanSkillAction check.
        /// </summary>
        private Skill weapon;

        protected override bool CanAIBehave()
        {
            // After all enemies are dead, the AI stops 1.5 seconds after the last control input.
            // With LastControlTime at 10.0, it stops from 11.5 on.
            if (PhotonSingleton<BattleSyncDataManager>.Instance.IsAllEnemyDied() && 1.5f <= Time.time - PhotonSingleton<BattleManager>.Instance.LastControlTime)
                return false;
            // In training, only owned NPCs act, and only while ally AI is enabled, the battle is
            // running, no ult is playing and the battle is not lost.
            if (PhotonSingleton<BattleManager>.Instance.IsTrainingMode)
                return this.actor.IsNPC && this.photonView.isMine && Singleton<TrainingManager>.Instance.ActiveAllyAI && (PhotonSingleton<BattleManager>.Instance.InBattle && !PhotonSingleton<BattleManager>.Instance.InUlt) && !PhotonSingleton<BattleManager>.Instance.InLose;
            else
                return (this.actor.IsNPC || !this.actor.IsNPC && PhotonSingleton<BattleManager>.Instance.IsAutoMode) && (this.photonView.isMine && PhotonSingleton<BattleManager>.Instance.InBattle && (!Singleton<BattleTutorialManager>.Instance.IsBattle3JobSkillTutorial && !Singleton<BattleTutorialManager>.Instance.IsBattle3UltTutorial) && !PhotonSingleton<BattleManager>.Instance.InUlt) && !PhotonSingleton<BattleManager>.Instance.InLose;
        }

        protected override IEnumerator AIBehavior()
        {
            Skill skill = (Skill)null;
            // Every branch yields at least one Waits.Wait, so the loop never spins without
            // yielding.
            while (this.actor.Status.IsAlive)
            {
                if (!this.CanAIBehave())
                {
                    this.weaponAuxiliarySkillTime = 0.0f;
                    yield return Waits.Wait;
                }
                else if (!this.actor.IsNPC && PhotonSingleton<BattleManager>.Instance.IsAutoMode && !this.actor.CanAction())
                {
                    yield return Waits.Wait;
                }
                else
                {
                    yield return Waits.Wait;
                    // This config switch ends the coroutine entirely, and only another StartAI
                    // resumes it.
                    if (Singleton<BattleConfig>.Instance.DisableFriendAI)
                        yield break;
                    // Paralysed actors are not forced back to idle.
                    if (!this.actor.Status.HasStatusAilment(StatusAilment.Paralysis))
                        this.actor.Idle(true);
                    this.isBehavedRetreat = false;
                    Actor target;
                    // A weapon skill takes priority. IsUseUlt sets the focus itself, so
                    // SetFocusingViewID is called here only for the regular choice.
                    if (!this.IsUseUlt(out target, out skill))
                    {
                        this.DecideTargetAndSkill(out target, out skill);
                        this.SetFocusingViewID(target);
                    }
                    // With no skill, or a special action not tied to the healer role, the actor
                    // pauses one second before moving.
                    if (skill == null || skill.ActionType == UnitAnimName.SpecialAction && skill.SubRole != Role.Healer)
                        yield return new WaitForSeconds(1f);
                    // An aiming actor with its target behind it (facing left with the target to
                    // the right, or the reverse) first fires its job skill if the target lies
                    // strictly between MinLength and MaxLength. This branch reads those limits
                    // through a cast to ArcherActorAI.
                    if (this.actor.IsAiming && target != null && target.transform != null && (this.actor.IsFacingLeft() && this.actor.transform.position.x < target.transform.position.x || !this.actor.IsFacingLeft() && target.transform.position.x < this.actor.transform.position.x))
                    {
                        float distance = Mathf.Abs(this.transform.position.x - target.transform.position.x);
                        if (distance > ((ArcherActorAI)this).MinLength && ((ArcherActorAI)this).MaxLength > distance)
                            yield return this.StartCoroutine(this.Action(this.GetJobSkill()));
                    }
                    // Move and then Action each run to completion before the command history is
                    // cleared and the next cycle starts.
                    yield return this.StartCoroutine(this.Move(target, skill));
                    yield return this.StartCoroutine(this.Action(skill));
                    this.actorSkill.ResetCommandHistory(false);
                }
            }
        }

        protected override void SetFocusingViewID(Actor target)
        {
            // With no target, an NPC clears both focus ids. Allies and enemies are tracked
            // separately, and the battle UI is updated only for a player unit in auto mode.
            if (target == null)
            {
                if (this.actor.IsNPC)
                    this.actor.FocusingAllyViewID = 0;
                if (this.actor.IsNPC)
                    this.actor.FocusingEnemyViewID = 0;
            }
            else if (target.Status.ActorType == ActorType.Ally)
            {
                if (!this.actor.IsNPC && PhotonSingleton<BattleManager>.Instance.IsAutoMode)
                    Singleton<BattleUIController>.Instance.SetUnitTargetID(target.photonView.viewID);
                if (this.actor.IsNPC)
                    this.actor.FocusingEnemyViewID = 0;
                this.actor.FocusingAllyViewID = target.photonView.viewID;
            }
            else
            {
                // An NPC that focuses an enemy marks itself as its focused ally.
                if (this.actor.IsNPC)
                    this.actor.FocusingAllyViewID = this.actor.photonView.viewID;
                this.actor.FocusingEnemyViewID = target.photonView.viewID;
                if (!this.actor.IsNPC && PhotonSingleton<BattleManager>.Instance.IsAutoMode)
                    Singleton<BattleUIController>.Instance.SetEnemyTargetIcon(target);
            }
        }

        protected override IEnumerator Move(Actor target, Skill skill)
        {
            if (target == null)
                yield break;
            // The range comes from the skill if there is one. Otherwise a retreat uses 500–1000,
            // ranged jobs use two to four times BattleConfig.MinRange, and other jobs use one to
            // two times it. With MinRange 1.5, an archer with no skill aims for 3–6.
            if (skill != null)
            {
                this.minRange = skill.Root.MinRange;
                this.maxRange = skill.Root.MaxRange;
            }
            else if (this.isBehavedRetreat)
            {
                this.minRange = 500f;
                this.maxRange = 1000f;
            }
            else if (this.actor.Status.Job == Job.Archer || this.actor.Status.Job == Job.Ranger || (this.actor.Status.Job == Job.Magician || this.actor.Status.Job == Job.Healer))
            {
                this.minRange = Singleton<BattleConfig>.Instance.MinRange * 2f;
                this.maxRange = Singleton<BattleConfig>.Instance.MinRange * 4f;
            }
            else
            {
                this.minRange = Singleton<BattleConfig>.Instance.MinRange;
                this.maxRange = Singleton<BattleConfig>.Instance.MinRange * 2f;
            }
            // When both limits are zero, no movement is needed.
            if ((double)this.minRange == 0.0 && (double)this.maxRange == 0.0)
                yield break;
            // Both limits are adjusted for unit size through BattleModulus.GetSkillRange.
            this.minRange = BattleModulus.GetSkillRange(this.minRange, this.actor.UnitSize);
            this.maxRange = BattleModulus.GetSkillRange(this.maxRange, this.actor.UnitSize);
            // Skill 10008, used while the ranger's trap is in the Put state, overrides the range
            // to 0–100, so the actor moves only if it is over 100 away.
            if (skill != null && skill.SkillID == 10008 && this.actor.Skill.RangerStatus == ActorSkill.RangerJobStatus.Put)
            {
                this.minRange = 0.0f;
                this.maxRange = 100f;
            }
            Transform targetTransform = target.transform;
            int moveTime = 0;
            float targetX = targetTransform.position.x;
            float selfX = this.transform.position.x;
            float distance = Mathf.Abs(targetX - selfX);
            // isMinUnder means the actor is too close and isMaxOver means it is too far; while
            // minRange <= maxRange, at most one of them is true.
            bool isMinUnder = (double)distance < (double)this.minRange;
            bool isMaxOver = (double)this.maxRange < (double)distance;
            int roomrunTime = 0;
            float oldPosX = 0.0f;
            // A walled actor that is too close skips the movement loop and only turns to face the
            // target afterwards.
            if (!this.actor.IsWalled || !isMinUnder)
            {
                // Turns the actor away from a target it is too close to, and toward one it is too
                // far from, before running.
                if (isMinUnder && (targetTransform.position.x < this.transform.position.x && this.actor.IsFacingLeft() || this.transform.position.x < targetTransform.position.x && !this.actor.IsFacingLeft()) || !isMinUnder && (targetTransform.position.x < this.transform.position.x && !this.actor.IsFacingLeft() || this.transform.position.x < targetTransform.position.x && this.actor.IsFacingLeft()))
                    this.actor.Flip(true);
                while (isMinUnder || isMaxOver)
                {
                    // The loop stops when the actor cannot move, the target is gone, or it is too
                    // close while pressed against a wall or an overlapping actor.
                    if (this.actor.CanMove() && !(targetTransform == null) && !((this.actor.IsWalled || this.actor.Slider.IsWalledOverlappingActor) && isMinUnder))
                    {
                        this.actor.Run();
                        int previousMoveTime = moveTime;
                        moveTime = previousMoveTime + 1;
                        // The check uses the count before incrementing, so with AllyMaxMoveTime 3
                        // the loop breaks on the fourth pass, after four Run calls. This limit is
                        // lifted during the third tutorial's job-skill lesson.
                        if (BattleModulus.AllyMaxMoveTime <= previousMoveTime && !Singleton<BattleTutorialManager>.Instance.IsBattle3JobSkillTutorial)
                            break;
                        // Counts passes on which x did not change since the last pass, consecutive
                        // or not; the first pass compares against 0. The loop gives up on the
                        // eleventh such pass.
                        if ((double)oldPosX == (double)this.transform.position.x)
                        {
                            int previousRoomrunTime = roomrunTime;
                            roomrunTime = previousRoomrunTime + 1;
                            if (10 <= previousRoomrunTime)
                                break;
                        }
                        oldPosX = this.transform.position.x;
                        distance = Mathf.Abs(targetTransform.position.x - this.transform.position.x);
                        // Each flag is re-evaluated only while it is set, so the loop ends once
                        // both have cleared.
                        if (isMinUnder)
                            isMinUnder = (double)distance < (double)this.minRange;
                        if (isMaxOver)
                            isMaxOver = (double)this.maxRange < (double)distance;
                        yield return Waits.Wait;
                    }
                    else
                        break;
                }
            }
            // Finally turns the actor toward the target before Action starts.
            if (targetTransform != null && ((double)targetTransform.position.x < (double)this.transform.position.x && !this.actor.IsFacingLeft() || (double)this.transform.position.x < (double)targetTransform.position.x && this.actor.IsFacingLeft()))
                this.actor.Flip(true);
        }

        protected override IEnumerator Action(Skill skill)
        {
            // The actor idles instead of attacking when retreating, when its ult is on standby in
            // the UI, when it is a player unit outside auto mode, after the all-enemies-dead grace
            // period, or in training with ally AI off.
            if (this.isBehavedRetreat || Singleton<BattleUIController>.Instance.GetUltStandby(this.photonView.viewID) || !PhotonSingleton<BattleManager>.Instance.IsAutoMode && !this.actor.IsNPC || (PhotonSingleton<BattleSyncDataManager>.Instance.IsAllEnemyDied() && 1.5f <= Time.time - PhotonSingleton<BattleManager>.Instance.LastControlTime || PhotonSingleton<BattleManager>.Instance.IsTrainingMode && !Singleton<TrainingManager>.Instance.ActiveAllyAI))
            {
                this.actor.Idle(false);
            }
            else
            {
                // Sets the number of normal attacks before the skill. No skill or index 6 gives 3;
                // index 3 or any job skill gives 0; index 4 gives 1; index 5 gives 2; any other
                // index gives 0.
                int normalAtkCount = 0;
                if (skill == null || skill.Index == 6)
                    normalAtkCount = 3;
                else if (skill.Index == 3 || BattleModulus.JobSkillID <= skill.SkillID)
                    normalAtkCount = 0;
                else if (skill.Index == 4)
                    normalAtkCount = 1;
                else if (skill.Index == 5)
                    normalAtkCount = 2;
                while (!this.actor.CanAction())
                    yield return Waits.Wait;
                for (int i = 0; i < normalAtkCount; ++i)
                {
                    // Before each normal attack, the idle conditions are checked again (except
                    // retreat), so switching off auto or readying an ult cuts the combo short.
                    if (Singleton<BattleUIController>.Instance.GetUltStandby(this.photonView.viewID) || !PhotonSingleton<BattleManager>.Instance.IsAutoMode && !this.actor.IsNPC || (PhotonSingleton<BattleSyncDataManager>.Instance.IsAllEnemyDied() && 1.5f <= Time.time - PhotonSingleton<BattleManager>.Instance.LastControlTime || PhotonSingleton<BattleManager>.Instance.IsTrainingMode && !Singleton<TrainingManager>.Instance.ActiveAllyAI))
                    {
                        this.actor.Idle(false);
                        yield break;
                    }
                    else
                    {
                        this.actor.Action(Command.Attack);
                        while (!this.actor.CanAction())
                            yield return Waits.Wait;
                    }
                }
                // Maps the skill's action type to a command. Anything other than an ult, a job
                // action or a weapon skill is issued as a special attack.
                if (skill != null)
                {
                    if (skill.ActionType == UnitAnimName.Ult)
                        this.actor.Action(Command.Ult);
                    else if (skill.ActionType == UnitAnimName.JobAction)
                        this.actor.Action(Command.JobAction);
                    else if (skill.ActionType == UnitAnimName.WeaponSkill)
                        this.actor.Action(Command.WeaponSkill);
                    else
                        this.actor.Action(Command.SpecialAttack);
                    // Waits out any aim switch, then waits until the actor can act again if it is
                    // aiming, or can move again if not, so the next cycle does not start
                    // mid-action.
                    while (this.actor.IsSwitchingAiming)
                        yield return Waits.Wait;
                    if (this.actor.IsAiming)
                    {
                        while (!this.actor.CanAction())
                            yield return Waits.Wait;
                    }
                    else
                    {
                        while (!this.actor.CanMove())
                            yield return Waits.Wait;
                    }
                }
            }
        }

        /// <summary>
        /// Returns true, with the focus already set, when WeaponSkillAction yields a skill.
        /// </summary>
        protected bool IsUseUlt(out Actor target, out Skill skill)
        {
            target = (Actor)null;
            skill = this.WeaponSkillAction(out target);
            if (skill == null)
                return false;
            this.SetFocusingViewID(target);
            return true;
        }

        /// <summary>
        /// Subclasses override this. The base leaves both outputs null, which makes Move return at
        /// once and Action perform three normal attacks.
        /// </summary>
        protected virtual void DecideTargetAndSkill(out Actor target, out Skill skill)
        {
            target = (Actor)null;
            skill = (Skill)null;
        }

        protected List<Actor> GetBosses()
        {
            // Bosses come sorted by distance from this actor's x, so index 0 is the nearest.
            return PhotonSingleton<BattleSyncDataManager>.Instance.GetBossesInOrderOfDistance(this.transform.position.x);
        }

        protected bool CanCastJobSkill(List<int> skillIDs)
        {
            // A job's skill id is BattleModulus.JobSkillID plus the job's enum value.
            return skillIDs.Contains(BattleModulus.JobSkillID + (int)this.actor.Status.Job);
        }

        protected Skill GetJobSkill()
        {
            // Rangers get their skill from the ranger dictionary keyed by trap id; all other jobs
            // use the job-skill dictionary.
            return this.actor.Status.Job != Job.Ranger ? Singleton<BattleMasterDataManager>.Instance.JobSkillDictionary[BattleModulus.JobSkillID + (int)this.actor.Status.Job] : Singleton<BattleMasterDataManager>.Instance.RangerJobSkillDictionary[this.actor.Status.TrapID];
        }

        protected Skill GetHealSkill()
        {
            List<int> skillIds = this.actorSkill.GetCanCastSkillIDs(Role.Healer);
            if (skillIds.Count == 0)
                return (Skill)null;
            else
                return this.GetSkill(skillIds[Random.Range(0, skillIds.Count)]);
        }

        protected Skill GetSkill(int skillID)
        {
            return Singleton<BattleMasterDataManager>.Instance.AllySkillDictionary[this.actor.UserID][this.actor.Status.UnitID][skillID];
        }

        protected Skill GetRandomSkill(List<int> skillIDs)
        {
            // Works on a copy, so the caller's list is untouched. Only the first id at or above
            // JobSkillID is removed: [3, 5, JobSkillID+2] picks between 3 and 5.
            List<int> intList = new List<int>((IEnumerable<int>)skillIDs);
            int jobSkillID = 0;
            int index;
            for (index = 0; index < intList.Count; ++index)
            {
                if (BattleModulus.JobSkillID <= intList[index])
                {
                    jobSkillID = intList[index];
                    break;
                }
            }
            if (0 < jobSkillID)
                intList.Remove(jobSkillID);
            // Returns null when nothing is left, for example when the list held only the job
            // skill.
            if (intList.Count == 0)
                return (Skill)null;
            else
                return Singleton<BattleMasterDataManager>.Instance.AllySkillDictionary[this.actor.UserID][this.actor.Status.UnitID][intList[Random.Range(0, intList.Count)]];
        }

        protected List<Actor> GetBreakingBosses(List<Actor> bosses)
        {
            List<Actor> actorList = new List<Actor>();
            for (int index = 0; index < bosses.Count; ++index)
            {
                // Keeps the bosses in Break condition, preserving the distance order.
                if (bosses[index].Status.Condition == Condition.Break)
                    actorList.Add(bosses[index]);
            }
            return actorList;
        }

        protected bool IsEnemyHugeAttack(List<Actor> bosses)
        {
            for (int index = 0; index < bosses.Count; ++index)
            {
                if (bosses[index].InHugeAttack)
                    return true;
            }
            return false;
        }

        protected bool IsBehaveDefender(List<Actor> bosses, out Actor target, out Skill skill)
        {
            target = (Actor)null;
            skill = (Skill)null;
            List<int> canCastSkillIDs = this.actorSkill.GetCanCastSkillIDs(Role.Defender);
            if (canCastSkillIDs.Count == 0)
                return false;
            // A defender skill is chosen only while some boss is in a huge attack, and it targets
            // the nearest ally.
            if (this.IsEnemyHugeAttack(bosses))
            {
                target = PhotonSingleton<BattleSyncDataManager>.Instance.GetAllyActorNearest(this.transform.position.x);
                skill = this.GetSkill(canCastSkillIDs[Random.Range(0, canCastSkillIDs.Count)]);
                return true;
            }
            else
                return false;
        }

        protected bool IsBehaveHateController(List<int> skillIDs, out Actor target, out Skill skill)
        {
            target = (Actor)null;
            skill = (Skill)null;
            // For each castable hate-control skill, looks for the nearest enemy whose top-hate
            // actor is neither this actor nor a tanker.
            if (((AllyActorSkill)this.actorSkill).SubRollSkillIDs[Role.HateController].Count == 0)
                return false;
            foreach (int hateSkillID in ((AllyActorSkill)this.actorSkill).SubRollSkillIDs[Role.HateController])
            {
                if (!skillIDs.Contains(hateSkillID))
                    continue;
                foreach (Actor enemy in PhotonSingleton<BattleSyncDataManager>.Instance.GetEnemiesInOrderOfDistance(this.transform.position.x))
                {
                    Actor hateTop = PhotonSingleton<BattleSyncDataManager>.Instance.GetHateTop(enemy.photonView.viewID);
                    if (this.actor != hateTop && hateTop.Status.Job != Job.Tanker)
                    {
                        target = enemy;
                        skill = this.GetSkill(hateSkillID);
                        return true;
                    }
                }
            }
            return false;
        }

        protected bool IsBehaveBuffer(out Actor target, out Skill skill)
        {
            target = (Actor)null;
            skill = (Skill)null;
            List<int> canCastSkillIDs = this.actorSkill.GetCanCastSkillIDs(Role.Buffer);
            if (canCastSkillIDs.Count == 0)
                return false;
            // Under GradeUpBlind, the buffer targets only itself; otherwise it picks a random
            // ally.
            target = this.actor.Status.HasStatusAilment(StatusAilment.GradeUpBlind) ? this.actor : PhotonSingleton<BattleSyncDataManager>.Instance.GetRandomAllyActor();
            skill = this.GetSkill(canCastSkillIDs[Random.Range(0, canCastSkillIDs.Count)]);
            return true;
        }

        protected bool IsBehaveHealer(out Actor target, out Skill skill)
        {
            target = (Actor)null;
            skill = (Skill)null;
            List<int> canCastSkillIDs = this.actorSkill.GetCanCastSkillIDs(Role.Healer);
            if (canCastSkillIDs.Count == 0)
                return false;
            // The actor heals itself first when its HpRatio is 50 or below. Otherwise, unless it
            // is under GradeUpBlind, it picks the first living ally at 50 or below in
            // GetAllyActors order.
            if ((double)this.actor.Status.HpRatio <= 50.0)
            {
                target = this.actor;
                skill = this.GetSkill(canCastSkillIDs[Random.Range(0, canCastSkillIDs.Count)]);
                return true;
            }
            else if (this.actor.Status.HasStatusAilment(StatusAilment.GradeUpBlind))
            {
                return false;
            }
            foreach (Actor ally in (IEnumerable<Actor>)PhotonSingleton<BattleSyncDataManager>.Instance.GetAllyActors())
            {
                if (ally.Status.IsAlive && (double)ally.Status.HpRatio <= 50.0)
                {
                    target = ally;
                    skill = this.GetSkill(canCastSkillIDs[Random.Range(0, canCastSkillIDs.Count)]);
                    return true;
                }
            }
            return false;
        }

        protected bool IsBehaveRetreat(List<Actor> bosses, out Actor target)
        {
            // Always reports no retreat and a null target.
            target = (Actor)null;
            return false;
        }

        protected void TargetNearestEnemy(List<int> skillIDs, out Actor target, out Skill skill)
        {
            // Targets the nearest enemy with a random skill that is not a job skill.
            target = PhotonSingleton<BattleSyncDataManager>.Instance.GetEnemyActorNearest(this.transform.position.x);
            skill = this.GetRandomSkill(skillIDs);
        }

        protected Skill WeaponSkillAction(out Actor target)
        {
            target = (Actor)null;
            // No remaining uses, or type 0, means no weapon skill.
            if ((int)this.actor.Status.CanWeaponSkillNum == 0)
                return (Skill)null;
            if ((int)this.actor.Status.WeaponSkillType == 0)
                return (Skill)null;
            int playerNum = Singleton<BattleUIController>.Instance.GetPlayerNum(this.actor.photonView.viewID);
            if (this.weapon == null)
                this.weapon = Singleton<BattleMasterDataManager>.Instance.WeaponSkillDictionary[this.actor.UserID][this.actor.Status.UnitID][(int)this.actor.Status.WeaponSkillID];
            // Returns null when CanSkillAction is true for the weapon; the type checks below run
            // only when it is false.
            if (this.actor.Skill.CanSkillAction(this.weapon))
                return (Skill)null;
            // Type 1 strikes a breaking boss, type 2 fires on itself once the auxiliary timer
            // expires, and type 3 heals the lowest-health ally; any other type yields null.
            switch ((int)this.actor.Status.WeaponSkillType)
            {
                case 1:
                    if (this.AttackWeaponSkill(out target))
                        return Singleton<BattleMasterDataManager>.Instance.WeaponSkillDictionary[this.actor.UserID][this.actor.Status.UnitID][(int)this.actor.Status.WeaponSkillID];
                    break;
                case 2:
                    if (this.AuxiliaryWeaponSkill(playerNum))
                    {
                        target = this.actor;
                        return Singleton<BattleMasterDataManager>.Instance.WeaponSkillDictionary[this.actor.UserID][this.actor.Status.UnitID][(int)this.actor.Status.WeaponSkillID];
                    }
                    break;
                case 3:
                    if (this.HealWeaponSkill(out target, playerNum))
                        return Singleton<BattleMasterDataManager>.Instance.WeaponSkillDictionary[this.actor.UserID][this.actor.Status.UnitID][(int)this.actor.Status.WeaponSkillID];
                    break;
                default:
                    return (Skill)null;
            }
            return (Skill)null;
        }

        protected bool AttackWeaponSkill(out Actor target)
        {
            // Takes the nearest boss whose ActorType is Boss and whose condition is Break.
            List<Actor> bosses = this.GetBosses();
            target = (Actor)null;
            for (int index = 0; index < bosses.Count; ++index)
            {
                if (bosses[index].Status.ActorType == ActorType.Boss && bosses[index].Status.Condition == Condition.Break)
                {
                    target = bosses[index];
                    return true;
                }
            }
            return false;
        }

        protected bool AuxiliaryWeaponSkill(int playerNum)
        {
            // Works only in the final wave, when the wave count equals CurrentWave (for example 3
            // waves with CurrentWave 3).
            if (Singleton<BattleMasterDataManager>.Instance.Wave.Waves.Count != PhotonSingleton<BattleManager>.Instance.CurrentWave)
                return false;
            // The timer starts on the first check. NPCs fire after GetAuxiliaryTime(playerNum)
            // seconds and player units after 20. For an NPC that starts at 100 with playerNum 1,
            // the skill fires after time 130.
            if ((double)this.weaponAuxiliarySkillTime == 0.0)
                this.weaponAuxiliarySkillTime = Time.time;
            if (this.actor.IsNPC)
            {
                if ((double)Time.time > (double)this.weaponAuxiliarySkillTime + (double)this.GetAuxiliaryTime(playerNum))
                    return true;
            }
            else if ((double)Time.time > (double)this.weaponAuxiliarySkillTime + 20.0)
                return true;
            return false;
        }

        protected bool HealWeaponSkill(out Actor target, int num)
        {
            target = (Actor)null;
            Actor lowestHpActor = (Actor)null;
            // This is a shared cooldown of 10 whole seconds after LastHealWeaponSkillTime, with
            // Time.time truncated. With the last heal at 95, time 104.9 truncates to 104 and still
            // waits.
            if ((int)Time.time < PhotonSingleton<BattleManager>.Instance.LastHealWeaponSkillTime + 10)
                return false;
            ICollection<Actor> actors = PhotonSingleton<BattleSyncDataManager>.Instance.GetAllyActors();
            bool found = false;
            foreach (Actor ally in (IEnumerable<Actor>)actors)
            {
                // Under GradeUpBlind, only this actor itself is considered.
                if (this.actor.Status.HasStatusAilment(StatusAilment.GradeUpBlind) && ally != this.actor)
                    continue;
                if (!ally.Status.IsAlive)
                    continue;
                // If a living ally that is owned here, AI-driven, holds a usable heal weapon and
                // has a lower player number, and CanSkillAction is false for its weapon, the whole
                // check fails.
                if ((int)ally.Status.WeaponSkillType == 3 && (int)ally.Status.CanWeaponSkillNum > 0 && ally.photonView.isMine && (PhotonSingleton<BattleManager>.Instance.IsAutoMode || ally.IsNPC) && num > Singleton<BattleUIController>.Instance.GetPlayerNum(ally.photonView.viewID))
                {
                    Skill allyWeapon = Singleton<BattleMasterDataManager>.Instance.WeaponSkillDictionary[ally.UserID][ally.Status.UnitID][(int)ally.Status.WeaponSkillID];
                    if (!ally.Skill.CanSkillAction(allyWeapon))
                        return false;
                }
                // Picks the lowest HpRatio at or below 40; on a tie, the earlier ally is kept.
                if ((double)ally.Status.HpRatio <= 40.0)
                {
                    found = true;
                    if (lowestHpActor == null)
                        lowestHpActor = ally;
                    else if ((double)ally.Status.HpRatio < (double)lowestHpActor.Status.HpRatio)
                        lowestHpActor = ally;
                }
            }
            if (found)
            {
                target = lowestHpActor;
                return true;
            }
            else
                return false;
        }

        protected int GetAuxiliaryTime(int num)
        {
            // Wait in seconds by player number: 0 gives 10, 1 gives 30, 2 gives 50, 3 gives 70,
            // and any other value gives 0, which fires as soon as time passes the start.
            switch (num)
            {
                case 0:
                    return 10;
                case 1:
                    return 30;
                case 2:
                    return 50;
                case 3:
                    return 70;
                default:
                    return 0;
            }
        }

        /// <summary>
        /// Names for the weapon-skill type numbers that WeaponSkillAction switches on.
        /// </summary>
        private enum WeaponSkillType
        {
            Attack = 1,
            Auxiliary = 2,
            Heal = 3,
        }
    }
}
