/*
 * Holds one battle actor's enchant traits and turns them into numbers and effects for the rest of
 * the battle code. SetActor must come first; SetTraits or SetJobTraits then build Trait objects
 * from master data and sort them into three maps: passive modifiers by type, triggered effects by
 * trigger, and the comprehensive bonuses read by ComprehensiveUP. Most Get* methods sum matching
 * passive traits into a delta that callers add to a base value, while the Can* methods read cancel
 * traits to decide whether the current animation, charge or cast may be interrupted. Event methods
 * such as CheckWaveStart, Hit, Cast and KillEnemy, and the coroutines started by
 * InitializeIntervalTraits, look up triggered traits and route them through Activate to the actor
 * itself, its allies, its enemies or a hit actor. Trait.IsActivating is the shared latch that
 * keeps a triggered trait's coroutine or one-shot effect from starting twice.
 */
namespace Battle
{
    using System.Collections;
    using System.Collections.Generic;
    using UnityEngine;

    public class ActorTraits : MonoBehaviourCustom
    {
        /// <summary>
        /// The owning actor. Status reads, animation checks and every Activate call go through it,
        /// so SetActor must run before SetTraits, SetJobTraits or any trigger method.
        /// </summary>
        private Actor actor;
        /// <summary>
        /// Passive modifiers keyed by TraitType. It holds Always-trigger traits that are not one of
        /// the five activation types, not GimmickKiller, not in the comprehensive range and not
        /// StackUP. Several traits of one type sit side by side, and every getter sums them.
        /// </summary>
        private Dictionary<TraitType, List<Trait>> traitDictionary = new Dictionary<TraitType, List<Trait>>();
        /// <summary>
        /// Triggered traits keyed by their TraitTrigger, plus Always traits of the five activation
        /// types. The event methods and coroutines walk these lists, and each Trait carries its own
        /// IsActivating latch.
        /// </summary>
        private Dictionary<TraitTrigger, List<Trait>> triggerTraitDictionary = new Dictionary<TraitTrigger, List<Trait>>();
        /// <summary>
        /// Comprehensive bonus traits keyed by type, filled through SetComprehensiveTraitsAbility
        /// and read only by ComprehensiveUP. Nothing in this class clears it, so entries from every
        /// SetTraitIDs call accumulate.
        /// </summary>
        private Dictionary<TraitType, List<Trait>> ComprehensiveDictionary = new Dictionary<TraitType, List<Trait>>();
        /// <summary>
        /// Latch for the one-time cancel of a special attack into a plain attack. It is set when
        /// that cancel is used up and cleared only by ResetCanCancelSpecialAtkAtAtkOnce.
        /// </summary>
        private bool wasCancelSpecialAtkAtAtkOnce;

        public void SetActor(Actor actor)
        {
            this.actor = actor;
        }

        public void SetTraits(int unitID)
        {
            // Only the passive and trigger maps are emptied, so a repeat call replaces those
            // traits instead of adding to them. Coroutines that still hold earlier Trait objects
            // keep running until they are stopped.
            this.traitDictionary.Clear();
            this.triggerTraitDictionary.Clear();

            List<int> traitIDs;
            // The local player's own actor, or any actor in training mode, reads its IDs through
            // GetTraitIDs(true). Every other actor's IDs come from its UserID and the party member
            // JSON held by BattleConnectData.
            if (this.actor == PhotonSingleton<BattleManager>.Instance.MyActor || PhotonSingleton<BattleManager>.Instance.IsTrainingMode)
            {
                traitIDs = unitID.GetTraitIDs(true);
            }
            else
            {
                traitIDs = unitID.GetTraitIDs(this.actor.UserID,Singleton<BattleConnectData>.Instance.PartyMemberJson);
            }
            this.SetTraitIDs(traitIDs);
        }

        //抜けてたジョブスキル適用用
        public void SetJobTraits()
        { 
            // The job is looked up by the integer value of actor.Status.Job, used as a string key.
            // Each of the four ability slots above zero adds its three ability IDs, and
            // SetTraitIDs drops any that are zero. Unlike SetTraits, nothing is cleared first, so
            // these traits are appended to whatever SetTraits loaded.
            JobDataModel jobData = CacheManager.JobMasterData[((int)actor.Status.Job).ToString()];
            List<int> traitIDs = new List<int>();
            if (0 < jobData.ability01)
            {
                AbilityDataModel ability = CacheManager.AbilityMasterData[jobData.ability01.ToString()];
                traitIDs.Add(ability.ability1);
                traitIDs.Add(ability.ability2);
                traitIDs.Add(ability.ability3);
            }
            if (0 < jobData.ability02)
            {
                AbilityDataModel ability = CacheManager.AbilityMasterData[jobData.ability02.ToString()];
                traitIDs.Add(ability.ability1);
                traitIDs.Add(ability.ability2);
                traitIDs.Add(ability.ability3);
            }
            if (0 < jobData.ability03)
            {
                AbilityDataModel ability = CacheManager.AbilityMasterData[jobData.ability03.ToString()];
                traitIDs.Add(ability.ability1);
                traitIDs.Add(ability.ability2);
                traitIDs.Add(ability.ability3);
            }
            if (0 < jobData.ability04)
            {
                AbilityDataModel ability = CacheManager.AbilityMasterData[jobData.ability04.ToString()];
                traitIDs.Add(ability.ability1);
                traitIDs.Add(ability.ability2);
                traitIDs.Add(ability.ability3);
            }
            this.SetTraitIDs(traitIDs);
        }

        private void SetTraitIDs(List<int> traitIDs)
        {
            // Null input does nothing, and IDs of zero or below are skipped, which is how empty
            // ability slots fall out. An ID listed twice produces two Trait objects, and the
            // summing getters count both.
            if (traitIDs == null) return;
            for (int i = 0; i < traitIDs.Count; ++i)
            {
                if (0 < traitIDs[i])
                {
                    // Each Trait is built fresh from the enchant master entry keyed by the ID's
                    // string form, so every load gets its own Trait objects and IsActivating
                    // latches.
                    Trait trait = new Trait(CacheManager.EnchantMasterData[traitIDs[i].ToString()]);
                    // Always-on traits are read as passive modifiers, except the five activation
                    // types, which go to the trigger map because they need an Activate call.
                    if (trait.Trigger == TraitTrigger.Always &&
                        trait.Type != TraitType.Gain &&
                        trait.Type != TraitType.UltCharge &&
                        trait.Type != TraitType.CooldownReduced &&
                        trait.Type != TraitType.GetBuff &&
                        trait.Type != TraitType.GetDebuff)
                    {
                        // GimmickKiller traits are not stored here. They are passed straight to
                        // the stage gimmick manager with an Allies-target flag, Value1 as the
                        // gimmick ability, Value2, Value3 and the unit's UserunitID.
                        if (trait.Type == TraitType.GimmickKiller)
                        {
                            PhotonSingleton<BattleManager>.Instance.stageGimmickManager.SetGimmickBreakAbility(trait.Target == TraitTarget.Allies, (MonsterGimmickAbility)trait.Value1, trait.Value2, trait.Value3, (long)this.actor.Status.UserunitID);
                        }
                        else if (trait.Type >= TraitType.ComprehensiveUPElement && trait.Type <= TraitType.ComprehensiveUpdimension)
                        {
                            // This range test depends on every comprehensive type lying between
                            // ComprehensiveUPElement and ComprehensiveUpdimension in the enum's
                            // order. Any type declared inside that span is routed here too.
                            SetComprehensiveTraitsAbility(trait);
                        }
                        else
                        {
                            // StackUP traits are dropped and go into neither map.
                            if (trait.Type == TraitType.StackUP)
                            {
                                continue;
                            }
                            if (!this.traitDictionary.ContainsKey(trait.Type))
                            {
                                this.traitDictionary.Add(trait.Type, new List<Trait>());
                            }
                            this.traitDictionary[trait.Type].Add(trait);
                        }
                    }
                    else
                    {
                        // Traits with a real trigger, plus Always traits of the activation types,
                        // are grouped by trigger. Each list keeps the order of the IDs.
                        if (!this.triggerTraitDictionary.ContainsKey(trait.Trigger))
                        {
                            this.triggerTraitDictionary.Add(trait.Trigger, new List<Trait>());
                        }
                        this.triggerTraitDictionary[trait.Trigger].Add(trait);
                    }
                }
            }
        }

        /// <summary>
        /// Returns an amount to add to status, not the final value. Only the four Affecting stat
        /// types have a case; any other type adds nothing and returns 0. Value1 0 adds Value2 flat,
        /// and Value1 1 reads Value2 as a percentage, so Value2 120 on status 1000 adds about 200.
        /// The float total is truncated toward zero by the int cast.
        /// </summary>
        public int GetTraitsStatus(TraitType traitType, int status)
        {
            if (!this.traitDictionary.ContainsKey(traitType))
            {
                return 0;
            }

            float status_value = 0f;
            foreach (Trait trait in this.traitDictionary[traitType])
            {
                switch (traitType)
                {
                    case TraitType.AffectingAtk:
                    case TraitType.AffectingHp:
                    case TraitType.AffectingAgi:
                    case TraitType.AffectingKnockbackResist:
                        if (trait.Value1 == 0)
                        {
                            status_value += trait.Value2;
                        }
                        else if (trait.Value1 == 1)
                        {
                            // Percent traits add independently against the same base. On status
                            // 1000, traits of 120 and 110 give about 200 + 100 rather than a
                            // compounded 1.2 × 1.1.
                            status_value += status * ((trait.Value2 * 0.01f) - 1f);
                        }
                        break;
                }
                
            }
            return (int) status_value;
        }

        /// <summary>
        /// Sums AffectingStatusAilmentResist traits whose Value1 equals the ailment. Value2 picks
        /// the mode: 0 adds Value3 flat, and 1 adds resist scaled by Value3 percent minus one,
        /// rounded up. For example, resist 123 with Value3 90 adds ceil(-12.3) = -12. A trait with
        /// any other Value2 contributes nothing.
        /// </summary>
        public int GetDebuffResist(StatusAilment statusAilment, int resist)
        {
            if (!this.traitDictionary.ContainsKey(TraitType.AffectingStatusAilmentResist))
            {
                return 0;
            }

            int status = 0;
            foreach (Trait trait in this.traitDictionary[TraitType.AffectingStatusAilmentResist])
            {
                if (trait.Value1 == (int)statusAilment && trait.Value2 == 0)
                {
                    status += trait.Value3;
                }
                else if (trait.Value1 == (int)statusAilment && trait.Value2 == 1)
                {
                    status += Mathf.CeilToInt(resist * ((trait.Value3 * 0.01f) - 1f));
                }
            }
            return status;
        }

        /// <summary>
        /// Uses the same selection as the resist getters, but on AffectingElementAtk and kept as an
        /// unrounded float, so dmg 123 with Value3 120 adds about 24.6. With no such trait it
        /// returns 0, which leaves the base unchanged after addition.
        /// </summary>
        public float GetElementAtk(Element element, float dmg)
        {
            if (!this.traitDictionary.ContainsKey(TraitType.AffectingElementAtk))
            {
                return 0f;
            }

            var status = 0f;
            foreach (Trait trait in this.traitDictionary[TraitType.AffectingElementAtk])
            {
                if (trait.Value1 == (int)element && trait.Value2 == 0)
                {
                    status += trait.Value3;
                }
                else if (trait.Value1 == (int)element && trait.Value2 == 1)
                {
                    status += dmg * ((trait.Value3 * 0.01f) - 1f);
                }
            }
            return status;
        }

        /// <summary>
        /// Integer counterpart of GetElementAtk for AffectingElementResist. The percent branch
        /// rounds up with CeilToInt, so resist 123 with Value3 120 adds 25.
        /// </summary>
        public int GetElementResist(Element element, int resist)
        {
            if (!this.traitDictionary.ContainsKey(TraitType.AffectingElementResist))
            {
                return 0;
            }

            int status = 0;
            foreach (Trait trait in this.traitDictionary[TraitType.AffectingElementResist])
            {
                if (trait.Value1 == (int)element && trait.Value2 == 0)
                {
                    status += trait.Value3;
                }
                else if (trait.Value1 == (int)element && trait.Value2 == 1)
                {
                    status += Mathf.CeilToInt(resist * ((trait.Value3 * 0.01f) - 1f));
                }
            }
            return status;
        }

        /// <summary>
        /// Here Value1 is a command selector checked by IsMatchCommand rather than an element, so
        /// one trait can cover a single command index or a whole group. Value2 picks flat (0) or
        /// percent (1) for Value3.
        /// </summary>
        public int GetBreak(int commandIndex, int breakValue)
        {
            if (!this.traitDictionary.ContainsKey(TraitType.AffectingBreakValue))
            {
                return 0;
            }

            int status = 0;
            foreach (Trait trait in this.traitDictionary[TraitType.AffectingBreakValue])
            {
                if (this.IsMatchCommand(trait.Value1, commandIndex) && trait.Value2 == 0)
                {
                    status += trait.Value3;
                }
                else if (this.IsMatchCommand(trait.Value1, commandIndex) && trait.Value2 == 1)
                {
                    status += Mathf.CeilToInt(breakValue * ((trait.Value3 * 0.01f) - 1f));
                }
            }
            return status;
        }

        /// <summary>
        /// Works like GetBreak but for AffectingRecast, and returns an unrounded float so
        /// fractional recast changes are kept.
        /// </summary>
        public float GetRecast(int commandIndex, int recastTime)
        {
            if (!this.traitDictionary.ContainsKey(TraitType.AffectingRecast))
            {
                return 0f;
            }

            var status = 0f;
            foreach (Trait trait in this.traitDictionary[TraitType.AffectingRecast])
            {
                if (this.IsMatchCommand(trait.Value1, commandIndex) && trait.Value2 == 0)
                {
                    status += trait.Value3;
                }
                else if (this.IsMatchCommand(trait.Value1, commandIndex) && trait.Value2 == 1)
                {
                    status += recastTime * ((trait.Value3 * 0.01f) - 1f);
                }
            }
            return status;
        }

        /// <summary>
        /// isCast chooses AffectingCastTime over AffectingChargeTime. The flat branch adds Value3.
        /// The percent branch adds castTime scaled by (100 − Value3) percent, rounded up, instead
        /// of the percent-minus-one delta the other getters use. For example, castTime 123 with
        /// Value3 25 adds ceil(92.25) = 93.
        /// </summary>
        public int GetCastTime(int commandIndex, int castTime,bool isCast)
        {
            TraitType traitType = isCast ? TraitType.AffectingCastTime : TraitType.AffectingChargeTime;
            if (!this.traitDictionary.ContainsKey(traitType))
            {
                return 0;
            }

            int status = 0;
            foreach (Trait trait in this.traitDictionary[traitType])
            {
                if (this.IsMatchCommand(trait.Value1, commandIndex) && trait.Value2 == 0)
                {
                    status += trait.Value3;
                }
                else if (this.IsMatchCommand(trait.Value1, commandIndex) && trait.Value2 == 1)
                {
                    status += Mathf.CeilToInt(castTime * (100 - trait.Value3) * 0.01f);
                }
            }
            return status;
        }

        /// <summary>
        /// Percent only, with the percentage in Value1 and no filter. Heal 123 with Value1 120 adds
        /// 25, and each further trait adds its own delta on the same base.
        /// </summary>
        public int GetHeal(int heal)
        {
            if (!this.traitDictionary.ContainsKey(TraitType.AffectingHeal))
            {
                return 0;
            }

            int status = 0;
            foreach (Trait trait in this.traitDictionary[TraitType.AffectingHeal])
            {
                status += Mathf.CeilToInt(heal * ((trait.Value1 * 0.01f) - 1f));
            }
            return status;
        }

        /// <summary>
        /// Value1 selects commands through IsMatchCommand and Value2 is the percentage; there is no
        /// flat mode. The GetBuff overload that takes a source actor calls this on the source to
        /// enlarge the buffs it hands out.
        /// </summary>
        public int GetBuffValue(int commandIndex, int buffValue)
        {
            if (!this.traitDictionary.ContainsKey(TraitType.AffectingBuffValue))
            {
                return 0;
            }

            int status = 0;
            foreach (Trait trait in this.traitDictionary[TraitType.AffectingBuffValue])
            {
                if (this.IsMatchCommand(trait.Value1, commandIndex))
                {
                    status += Mathf.CeilToInt(buffValue * ((trait.Value2 * 0.01f) - 1f));
                }
            }
            return status;
        }

        /// <summary>
        /// Same shape as GetBuffValue but for the buff's duration. The sourced GetBuff also reads
        /// it to lengthen what it applies.
        /// </summary>
        public int GetBuffTime(int commandIndex, int buffTime)
        {
            if (!this.traitDictionary.ContainsKey(TraitType.AffectingBuffTime))
            {
                return 0;
            }

            int status = 0;
            foreach (Trait trait in this.traitDictionary[TraitType.AffectingBuffTime])
            {
                if (this.IsMatchCommand(trait.Value1, commandIndex))
                {
                    status += Mathf.CeilToInt(buffTime * ((trait.Value2 * 0.01f) - 1f));
                }
            }
            return status;
        }

        /// <summary>
        /// Hate counterpart of GetBuffValue: a matching command, Value2 as the percentage, rounded
        /// up for each trait.
        /// </summary>
        public int GetHate(int commandIndex, int hate)
        {
            if (!this.traitDictionary.ContainsKey(TraitType.AffectingHateValue))
            {
                return 0;
            }

            int status = 0;
            foreach (Trait trait in this.traitDictionary[TraitType.AffectingHateValue])
            {
                if (this.IsMatchCommand(trait.Value1, commandIndex))
                {
                    status += Mathf.CeilToInt(hate * ((trait.Value2 * 0.01f) - 1f));
                }
            }
            return status;
        }

        /// <summary>
        /// Value1 must equal the ailment's integer value and Value2 is the percentage, so stack 123
        /// with Value2 90 adds -12.
        /// </summary>
        public int GetStatusAilmentStack(StatusAilment statusAilment, int stack)
        {
            if (!this.traitDictionary.ContainsKey(TraitType.AffectingStatusAilmentStack))
            {
                return 0;
            }

            int status = 0;
            foreach (Trait trait in this.traitDictionary[TraitType.AffectingStatusAilmentStack])
            {
                if (trait.Value1 == (int)statusAilment)
                {
                    status += Mathf.CeilToInt(stack * ((trait.Value2 * 0.01f) - 1f));
                }
            }
            return status;
        }

        /// <summary>
        /// Reads AffectingUltGauge traits with Value1 as the percentage and no filter. The result
        /// is a delta on recastTime.
        /// </summary>
        public int GetUltRecast(int recastTime)
        {
            if (!this.traitDictionary.ContainsKey(TraitType.AffectingUltGauge))
            {
                return 0;
            }
            int status = 0;
            foreach (Trait trait in this.traitDictionary[TraitType.AffectingUltGauge])
            {
                status += Mathf.CeilToInt(recastTime * ((trait.Value1 * 0.01f) - 1f));
            }
            return status;
        }

        /// <summary>
        /// Same arithmetic as GetHeal, applied to AffectingHpRestore traits.
        /// </summary>
        public int GetHpRestore(int heal)
        {
            if (!this.traitDictionary.ContainsKey(TraitType.AffectingHpRestore))
            {
                return 0;
            }

            int status = 0;
            foreach (Trait trait in this.traitDictionary[TraitType.AffectingHpRestore])
            {
                status += Mathf.CeilToInt(heal * ((trait.Value1 * 0.01f) - 1f));
            }
            return status;
        }

        /// <summary>
        /// Maps the command to a cancel category. Any command outside the four listed stays None,
        /// and CanCancel answers false for None.
        /// </summary>
        public bool CanAction(Command command)
        {
            CancelTraitType nextAction = CancelTraitType.None;
            if (command == Command.Attack)
            {
                nextAction = CancelTraitType.Action;
            }
            else if (command == Command.SpecialAttack)
            {
                nextAction = CancelTraitType.SpecialAction;
            }
            else if (command == Command.JobAction)
            {
                nextAction = CancelTraitType.JobAction;
            }
            else if (command == Command.Ult)
            {
                nextAction = CancelTraitType.Ult;
            }
            return this.CanCancel(nextAction);
        }

        public bool CanMove()
        {
            // Movement is allowed only when a cancel trait for the current state grants Move or
            // All, or the battle config enables all cancels.
            return this.CanCancel(CancelTraitType.Move);
        }

        public bool CanStep(bool isStep)
        {
            // True asks about Step and false about Backstep. A trait granting Steps or All covers
            // both.
            if (isStep)
            {
                return this.CanCancel(CancelTraitType.Step);
            }
            return this.CanCancel(CancelTraitType.Backstep);
        }

        /// <summary>
        /// Decides whether the actor may break out of its current state into nextAction. The flip
        /// check runs first for the three attack kinds, so facing can change even when the cancel
        /// is refused. While charging, Ult is always allowed and every other request goes to the
        /// charge rules; otherwise the current animation picks the trait family. In each listed
        /// animation an Ult request is accepted outright, a Step animation accepts nothing else,
        /// and any unlisted animation yields false.
        /// </summary>
        private bool CanCancel(CancelTraitType nextAction)
        {
            if (nextAction == CancelTraitType.None) return false;
            if(nextAction == CancelTraitType.Action || nextAction == CancelTraitType.SpecialAction|| nextAction == CancelTraitType.JobAction)
            {
                CheckFlipAction(nextAction);
            }
            if (this.actor.IsCharging)
            {
                if (nextAction == CancelTraitType.Ult) return true;
                return this.CanCancelCharge(nextAction);
            }
            switch (actor.GetCurrentAnimName())
            {
                case UnitAnimName.Action:
                    if (nextAction == CancelTraitType.Ult) return true;
                    return this.CanCancelAction(nextAction);
                case UnitAnimName.SpecialAction:
                    if (nextAction == CancelTraitType.Ult) return true;
                    // Cancelling a special attack into another special attack also clears the
                    // command history, with false, before returning.
                    bool canceled = this.CanCancelSpecialAction(nextAction);
                    if (canceled && nextAction == CancelTraitType.SpecialAction)
                    {
                        this.actor.Skill.ResetCommandHistory(false);
                    }
                    // If the CancelSpecialAtk traits refuse a plain Action, the one-time
                    // CancelSpecialAtkAtAtkOnce trait gets a chance.
                    if (!canceled && nextAction == CancelTraitType.Action)
                    {
                        canceled = CanCancelSpecialAtkAtAtkOnce();
                    }
                    return canceled;
                case UnitAnimName.JobAction:
                    if (nextAction == CancelTraitType.Ult) return true;
                    return this.CanCancelJobAction(nextAction);
                case UnitAnimName.Backstep:
                    if (nextAction == CancelTraitType.Ult) return true;
                    return this.CanCancelBackstep(nextAction);
                case UnitAnimName.CastIn:
                case UnitAnimName.CastLoop:
                    if (nextAction == CancelTraitType.Ult) return true;
                    return this.CanCancelCast(nextAction);
                case UnitAnimName.Step:
                    if (nextAction == CancelTraitType.Ult) return true;
                    return false;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Requires the Action animation plus either a cancellable skill window or an active
        /// charge. Only then are the CancelAtk traits consulted.
        /// </summary>
        private bool CanCancelAction(CancelTraitType cancelType)
        {
            if (actor.GetCurrentAnimName() != UnitAnimName.Action || (!actor.IsSkillCanCancel && !actor.IsCharging)) return false;
            return this.CheckCancels(TraitType.CancelAtk, cancelType);
        }

        /// <summary>
        /// Uses the same gate as CanCancelAction, checked against CancelSpecialAtk traits.
        /// </summary>
        private bool CanCancelSpecialAction(CancelTraitType cancelType)
        {
            if (actor.GetCurrentAnimName() != UnitAnimName.SpecialAction ||(!actor.IsSkillCanCancel && !actor.IsCharging)) return false;
            return this.CheckCancels(TraitType.CancelSpecialAtk, cancelType);
        }

        /// <summary>
        /// Uses the same gate, checked against CancelJobSkill traits.
        /// </summary>
        private bool CanCancelJobAction(CancelTraitType cancelType)
        {
            if (actor.GetCurrentAnimName() != UnitAnimName.JobAction||(!actor.IsSkillCanCancel && !actor.IsCharging))  return false;
            return this.CheckCancels(TraitType.CancelJobSkill, cancelType);
        }

        /// <summary>
        /// Uses the same gate, checked against CancelBackstep traits.
        /// </summary>
        private bool CanCancelBackstep(CancelTraitType cancelType)
        {
            if (actor.GetCurrentAnimName() != UnitAnimName.Backstep||( !actor.IsSkillCanCancel && !actor.IsCharging)) return false;
            return this.CheckCancels(TraitType.CancelBackstep, cancelType);
        }

        /// <summary>
        /// Unlike the other animation checks there is no IsSkillCanCancel window; being in CastIn
        /// or CastLoop is enough. A permitted cancel has side effects here: the command history is
        /// reset and the actor is returned to idle. Movement-type requests and All also call
        /// CancelChargeOrCast, while attack and Ult requests do not.
        /// </summary>
        private bool CanCancelCast(CancelTraitType cancelType)
        {
            if (actor.GetCurrentAnimName() != UnitAnimName.CastIn && actor.GetCurrentAnimName() != UnitAnimName.CastLoop) return false;
            bool result = this.CheckCancels(TraitType.CancelCast, cancelType);
            if (result)
            {
                this.actor.Skill.ResetCommandHistory(false);
                this.actor.Idle(true);

                if (cancelType == CancelTraitType.Move ||
                    cancelType == CancelTraitType.Step ||
                    cancelType == CancelTraitType.Backstep ||
                    cancelType == CancelTraitType.Steps ||
                    cancelType == CancelTraitType.All)
                {
                    this.actor.CancelChargeOrCast();
                }
            }
            return result;
        }
		
        /// <summary>
        /// Mirrors CanCancelCast for the charging state but never calls Idle. Only movement-type
        /// requests and All also call CancelChargeOrCast. CanCancel has already handled Ult before
        /// this point.
        /// </summary>
        private bool CanCancelCharge(CancelTraitType cancelType)
        {
            if (!actor.IsCharging) return false;
            bool result = this.CheckCancels(TraitType.CancelCharge, cancelType);
            if (result)
            {
                this.actor.Skill.ResetCommandHistory(false);

                if (cancelType == CancelTraitType.Move ||
                    cancelType == CancelTraitType.Step ||
                    cancelType == CancelTraitType.Backstep ||
                    cancelType == CancelTraitType.Steps ||
                    cancelType == CancelTraitType.All)
                {
                    this.actor.CancelChargeOrCast();
                }
            }
            return result;
        }
		
        /// <summary>
        /// NPCs never flip. When a FlipAction trait covers the requested attack kind, the actor
        /// turns toward the direction currently held on the mobile movement input. Any direction
        /// other than Left or Right leaves facing unchanged.
        /// </summary>
        public void CheckFlipAction(CancelTraitType cancelType)
        {
            if (actor.IsNPC) return;
            if (this.CheckCancels(TraitType.FlipAction, cancelType))
            {
                Command command = PhotonSingleton<BattleManager>.Instance.MobileMovementInput.CurrentDirectionCommand;
                if (command == Command.Right)
                {
                    this.actor.FaceRight(true);
                }
                else if (command == Command.Left)
                {
                    this.actor.FaceLeft(true);
                }
            }
        }
        /// <summary>
        /// The battle config's EnableAllCancels switch overrides every trait. Otherwise each
        /// trait's Value1 is read as the cancel category it grants, and the first trait that covers
        /// the request wins. All covers anything, ASJ covers the three attack kinds, ASJU covers
        /// those and Ult, and Steps covers Step and Backstep. A request of Steps or All itself
        /// matches only a trait granting All.
        /// </summary>
        private bool CheckCancels(TraitType traitType, CancelTraitType cancelType)
        {
            if (Singleton<BattleConfig>.Instance.EnableAllCancels) return true;
            if (cancelType == CancelTraitType.None || !this.traitDictionary.ContainsKey(traitType)) return false;

            foreach (Trait trait in this.traitDictionary[traitType])
            {
                CancelTraitType trueCancelType = (CancelTraitType)trait.Value1;
                if (trueCancelType == CancelTraitType.All) return true;

                switch (cancelType)
                {
                    case CancelTraitType.Move:
                        if (trueCancelType == CancelTraitType.Move) return true;
                        break;
                    case CancelTraitType.Action:
                        if (trueCancelType == CancelTraitType.Action ||
                            trueCancelType == CancelTraitType.ASJ ||
                            trueCancelType == CancelTraitType.ASJU)
                        {
                            return true;
                        }
                        break;
                    case CancelTraitType.SpecialAction:
                        if (trueCancelType == CancelTraitType.SpecialAction ||
                            trueCancelType == CancelTraitType.ASJ ||
                            trueCancelType == CancelTraitType.ASJU)
                        {
                            return true;
                        }
                        break;
                    case CancelTraitType.JobAction:
                        if (trueCancelType == CancelTraitType.JobAction ||
                            trueCancelType == CancelTraitType.ASJ ||
                            trueCancelType == CancelTraitType.ASJU)
                        {
                            return true;
                        }
                        break;
                    case CancelTraitType.Step:
                        if (trueCancelType == CancelTraitType.Step || trueCancelType == CancelTraitType.Steps) return true;
                        break;
                    case CancelTraitType.Backstep:
                        if (trueCancelType == CancelTraitType.Backstep || trueCancelType == CancelTraitType.Steps) return true;
                        break;
                    case CancelTraitType.Ult:
                        if (trueCancelType == CancelTraitType.Ult || trueCancelType == CancelTraitType.ASJU) return true;
                        break;
                    default:
                        break;
                }
            }
            return false;
        }

        /// <summary>
        /// Refuses when the trait is absent or the latch is already set. When Skill.CanAction
        /// holds, it resets the command history with true and sets the latch, so later calls refuse
        /// until the reset method runs. When CanAction is false it still returns true but leaves
        /// the latch clear, so the allowance is not used up.
        /// </summary>
        private bool CanCancelSpecialAtkAtAtkOnce()
        {
            if (!this.traitDictionary.ContainsKey(TraitType.CancelSpecialAtkAtAtkOnce) || this.wasCancelSpecialAtkAtAtkOnce) return false;
            if (this.actor.Skill.CanAction)
            {
                this.actor.Skill.ResetCommandHistory(true);
                this.wasCancelSpecialAtkAtAtkOnce = true;
            }
            return true;
        }

        public void ResetCanCancelSpecialAtkAtAtkOnce()
        {
            // Clears the latch so the special-attack-into-attack cancel can be granted once more.
            this.wasCancelSpecialAtkAtAtkOnce = false;
        }

        /////////////////////////////////////////////////////// JobSkillTraits
        public int Kiriage(int powerY)
        {
            // The int job skill helpers return a delta to add to the given value, and the float
            // ones return a multiplier that is 1 with no traits. Each reads its own trait type
            // with Value1 as the percentage.
            return this.GetJobSkillTrait(TraitType.Kiriage, powerY);
        }

        public int Dodge(int recastTime)
        {
            return this.GetJobSkillTrait(TraitType.Dodge, recastTime);
        }

        public int Tornado(int powerX)
        {
            return this.GetJobSkillTrait(TraitType.Tornado, powerX);
        }

        public float Berserk()
        {
            return this.GetJobSkillTrait(TraitType.Berserk);
        }

        /// <summary>
        /// Returns a summed percentage offset, not a scaled value. Traits with Value1 130 and 110
        /// give 30 + 10 = 40, and no trait gives 0.
        /// </summary>
        public int AreaShield()
        {
            if (!this.traitDictionary.ContainsKey(TraitType.AreaShield))
            {
                return 0;
            }

            int status = 0;
            foreach (Trait trait in this.traitDictionary[TraitType.AreaShield])
            {
                status += trait.Value1 - 100;
            }

            return status;
        }

        public int Taunt(int hate)
        {
            return this.GetJobSkillTrait(TraitType.Taunt, hate);
        }

        public float Snipe()
        {
            return this.GetJobSkillTrait(TraitType.Snipe);
        }

        public int FootholdTrap(int lifespanTime)
        {
            return this.GetJobSkillTrait(TraitType.FootholdTrap, lifespanTime);
        }

        public float Concentrate()
        {
            return this.GetJobSkillTrait(TraitType.Concentrate);
        }

        public float TargetHeal()
        {
            return this.GetJobSkillTrait(TraitType.TargetHeal);
        }

        /// <summary>
        /// Adds one rounded-up delta per trait against the same base. Value 123 with Value1 120 and
        /// 110 gives 25 + 13 = 38.
        /// </summary>
        private int GetJobSkillTrait(TraitType traitType, int value)
        {
            if (!this.traitDictionary.ContainsKey(traitType))
            {
                return 0;
            }

            int status = 0;
            foreach (Trait trait in this.traitDictionary[traitType])
            {
                status += Mathf.CeilToInt(value * ((trait.Value1 * 0.01f) - 1f));
            }

            return status;
        }

        /// <summary>
        /// Starts from 1 and adds each trait's percent minus one. Traits of 120 and 110 give about
        /// 1.3, an additive stack rather than 1.2 × 1.1, and no trait gives exactly 1.
        /// </summary>
        private float GetJobSkillTrait(TraitType traitType)
        {
            if (!this.traitDictionary.ContainsKey(traitType))
            {
                return 1f;
            }

            float status = 1f;
            foreach (Trait trait in this.traitDictionary[traitType])
            {
                status += (trait.Value1 * 0.01f) - 1f;
            }

            return status;
        }
        /////////////////////////////////////////////////////// JobSkillTraits

        public int GetExpBonus(int exp)
        {
            // Unlike the stat getters, Value1 here is the bonus percentage itself, not a
            // percentage around 100. Exp 123 with Value1 10 adds ceil(12.3) = 13.
            if (!this.traitDictionary.ContainsKey(TraitType.ExpBonus))
            {
                return 0;
            }

            int status = 0;
            foreach (Trait trait in this.traitDictionary[TraitType.ExpBonus])
            {
                status += Mathf.CeilToInt(exp * (trait.Value1 * 0.01f));
            }
            return status;
        }

        public void InitializeIntervalTraits()
        {
            // Restarts the interval coroutines from a clean state. StopAllCoroutines ends every
            // coroutine this component owns, and then each triggered trait's IsActivating latch is
            // cleared. The coroutines exit at once when the latch is set, so without this reset
            // the restart below would start nothing. The one-time combo latches are cleared as
            // well.
            this.StopAllCoroutines();

            foreach (List<Trait> traitList in this.triggerTraitDictionary.Values)
            {
                if (traitList == null) continue;
                for (int i = 0; i < traitList.Count; ++i)
                {
                    traitList[i].IsActivating = false;
                }
            }

            // Always, HP and snipe triggers are the only coroutine-driven ones; combo, wave and
            // event triggers fire through direct calls.
            this.CheckAlwaysTraits();
            this.CheckHpTraits();
            this.CheckActivatingSnipe();
        }

        public void CheckHpTraits()
        {
            // Can be called repeatedly. The continuous HP watchers start only if they are not
            // already running, and the one-time variants start only when their condition holds now
            // and the actor is alive.
            this.CheckHpOver();
            this.CheckHpFewer();
            this.CheckHpOverOneTime();
            this.CheckHpFewerOneTime();
        }

        public void CheckComboTraits()
        {
            // Nothing here is timed. Each call reads the current HitsCounter value, and the combo
            // triggers without a one-time latch fire again on every call whose hit count
            // qualifies.
            this.CheckComboOver();
            this.CheckComboFewer();
            this.CheckComboOverOneTime();
            this.CheckComboFewerOneTime();
        }

        private void CheckAlwaysTraits()
        {
            // Starts one endless coroutine for each Always trait in the trigger map. That list
            // holds only the five activation types.
            if (!this.triggerTraitDictionary.ContainsKey(TraitTrigger.Always))
            {
                return;
            }

            foreach (Trait trait in this.triggerTraitDictionary[TraitTrigger.Always])
            {
                this.StartCoroutine(this.ActivateIntervalTrait(trait));
            }
        }

        private void CheckHpOver()
        {
            // The coroutine re-tests IsHpOver on every tick itself, so it is started whatever the
            // current HP is.
            if (!this.triggerTraitDictionary.ContainsKey(TraitTrigger.HpOver))
            {
                return;
            }
            foreach (Trait trait in this.triggerTraitDictionary[TraitTrigger.HpOver])
            {
                if (!trait.IsActivating)
                {
                    this.StartCoroutine(this.ActivateIntervalTrait(trait, this.IsHpOver));
                }
            }
        }

        private bool IsHpOver(Trait trait)
        {
            // TriggerValue1 0 compares TriggerValue2 with RemainHP in absolute points, and any
            // other TriggerValue1 compares it with Status.HpRatio. The test is inclusive, so a
            // threshold of 500 holds at exactly 500 HP.
            if (trait.TriggerValue1 == 0)
            {
                if (trait.TriggerValue2 <= (int)this.actor.Status.RemainHP)
                {
                    return true;
                }
            }
            else if (trait.TriggerValue2 <= this.actor.Status.HpRatio)
            {
                return true;
            }
            return false;
        }

        private void CheckHpFewer()
        {
            if (!this.triggerTraitDictionary.ContainsKey(TraitTrigger.HpFewer))
            {
                return;
            }

            foreach (Trait trait in this.triggerTraitDictionary[TraitTrigger.HpFewer])
            {
                if (!trait.IsActivating)
                {
                    this.StartCoroutine(this.ActivateIntervalTrait(trait, this.IsHpFewer));
                }
            }
        }

        private bool IsHpFewer(Trait trait)
        {
            // Inclusive mirror of IsHpOver: a threshold of 500 holds at 500 HP and below.
            if (trait.TriggerValue1 == 0)
            {
                if ((int)this.actor.Status.RemainHP <= trait.TriggerValue2)
                {
                    return true;
                }
            }
            else if (this.actor.Status.HpRatio <= trait.TriggerValue2)
            {
                return true;
            }
            return false;
        }

        private void CheckComboOver()
        {
            // There is no latch, so every call fires the matching traits again.
            if (!this.triggerTraitDictionary.ContainsKey(TraitTrigger.ComboOver))
            {
                return;
            }
            foreach (Trait trait in this.triggerTraitDictionary[TraitTrigger.ComboOver])
            {
                if (this.IsComboOver(trait))
                {
                    this.TraitsTargetActivate(trait);
                }
            }
        }

        private bool IsComboOver(Trait trait)
        {
            // A hit count of zero never qualifies, so even a zero or negative TriggerValue1 needs
            // at least one hit.
            if (PhotonSingleton<HitsCounter>.Instance.Hits == 0)
            {
                return false;
            }

            if (trait.TriggerValue1 <= PhotonSingleton<HitsCounter>.Instance.Hits)
            {
                return true;
            }

            return false;
        }

        private void CheckComboFewer()
        {
            if (!this.triggerTraitDictionary.ContainsKey(TraitTrigger.ComboFewer))
            {
                return;
            }

            foreach (Trait trait in this.triggerTraitDictionary[TraitTrigger.ComboFewer])
            {
                if (this.IsComboFewer(trait))
                {
                    this.TraitsTargetActivate(trait);
                }
            }
        }

        private bool IsComboFewer(Trait trait)
        {
            // Qualifies for hit counts from 1 up to TriggerValue1 inclusive; zero hits are
            // excluded explicitly.
            if (PhotonSingleton<HitsCounter>.Instance.Hits == 0)
            {
                return false;
            }

            if (PhotonSingleton<HitsCounter>.Instance.Hits <= trait.TriggerValue1)
            {
                return true;
            }

            return false;
        }
		
        public void SpecificTrait(Actor enemyActor, SpecificData specific,bool playerDamage = false)
        {
            // Fills specific with the bonuses this actor's traits grant against enemyActor. Init
            // runs first, so even the early return leaves the data initialised. With playerDamage
            // false, only Ally actors continue and only Damage, Break and Hate traits count; with
            // playerDamage true, every actor continues and only DamageCut traits count.
            // enemyActor.Status must be an EnemyActorStatus, or the casts below throw
            // InvalidCastException. All nine checks run, so several matching conditions add
            // together.
            specific.Init();
            if (!playerDamage && this.actor.Status.ActorType != ActorType.Ally)
            {
                return;
            }

            this.SpecificMonster(enemyActor.Status.UnitID, specific, playerDamage);
            this.SpecificMonsterType((int)enemyActor.Status.Race, specific, playerDamage);
            this.SpecificUseElement((int)((EnemyActorStatus)enemyActor.Status).UseElement1,
                                    (int)((EnemyActorStatus)enemyActor.Status).UseElement2,
                                    specific,playerDamage);
            this.SpecificUseDebuff((int)((EnemyActorStatus)enemyActor.Status).UseDebuff1,
                                   (int)((EnemyActorStatus)enemyActor.Status).UseDebuff2,
                                   specific,playerDamage);
            this.SpecificWeakElement((int)((EnemyActorStatus)enemyActor.Status).WeakElement1,
                                     (int)((EnemyActorStatus)enemyActor.Status).WeakElement2,
                                     specific,playerDamage);
            this.SpecificDebuff(enemyActor,specific,playerDamage);
            this.SpecificRageEnemy(enemyActor,specific,playerDamage);
            this.SpecificBreakBoss(enemyActor,specific,playerDamage);
            this.SpecificNotBreakBoss(enemyActor, specific, playerDamage);
        }

        public void SpecificMonster(int monsterId, SpecificData specific ,bool playerDamage)
        {
            // Matches TriggerValue1 against the enemy's unit ID and routes the trait by type into
            // the matching Specific field. Types outside the four are ignored.
            if (!this.triggerTraitDictionary.ContainsKey(TraitTrigger.SpecificMonster))
            {
                return;
            }

            foreach (Trait trait in this.triggerTraitDictionary[TraitTrigger.SpecificMonster])
            {
                if (trait.TriggerValue1 == monsterId)
                {
                    switch (trait.Type)
                    {
                        case TraitType.SpecificAffectingDamage:
                            if(!playerDamage) this.GetSpecificValue(trait,specific.Damage);
                            break;
                        case TraitType.SpecificAffectingBreak:
                            if(!playerDamage) this.GetSpecificValue(trait,specific.Break);
                            break;
                        case TraitType.SpecificAffectingHate:
                            if (!playerDamage) this.GetSpecificValue(trait, specific.Hate);
                            break;
                        case TraitType.SpecificAffectingDamageCut:
                            if (playerDamage) this.GetSpecificValue(trait, specific.DamageCut);
                            break;
                    }
                }
            }
        }

        public void SpecificMonsterType(int monsterType, SpecificData specific,bool playerDamage)
        {
            // Uses the same routing, matched on the enemy's race value.
            if (!this.triggerTraitDictionary.ContainsKey(TraitTrigger.SpecificMonsterType))
            {
                return;
            }

            foreach (Trait trait in this.triggerTraitDictionary[TraitTrigger.SpecificMonsterType])
            {
                if (trait.TriggerValue1 == monsterType)
                {
                    switch (trait.Type)
                    {
                        case TraitType.SpecificAffectingDamage:
                            if (!playerDamage) this.GetSpecificValue(trait, specific.Damage);
                            break;
                        case TraitType.SpecificAffectingBreak:
                            if (!playerDamage) this.GetSpecificValue(trait, specific.Break);
                            break;
                        case TraitType.SpecificAffectingHate:
                            if (!playerDamage) this.GetSpecificValue(trait, specific.Hate);
                            break;
                        case TraitType.SpecificAffectingDamageCut:
                            if (playerDamage) this.GetSpecificValue(trait, specific.DamageCut);
                            break;
                    }
                }
            }
        }
        public void SpecificUseElement(int ElementType1, int ElementType2, SpecificData specific,bool playerDamage)
        {
            // Matches when TriggerValue1 equals either of the two values passed.
            if (!this.triggerTraitDictionary.ContainsKey(TraitTrigger.SpecificUseElement))
            {
                return;
            }

            foreach (Trait trait in this.triggerTraitDictionary[TraitTrigger.SpecificUseElement])
            {
                if (trait.TriggerValue1 == ElementType1 || trait.TriggerValue1 == ElementType2)
                {
                    switch (trait.Type)
                    {
                        case TraitType.SpecificAffectingDamage:
                            if (!playerDamage) this.GetSpecificValue(trait, specific.Damage);
                            break;
                        case TraitType.SpecificAffectingBreak:
                            if (!playerDamage) this.GetSpecificValue(trait, specific.Break);
                            break;
                        case TraitType.SpecificAffectingHate:
                            if (!playerDamage) this.GetSpecificValue(trait, specific.Hate);
                            break;
                        case TraitType.SpecificAffectingDamageCut:
                            if (playerDamage) this.GetSpecificValue(trait, specific.DamageCut);
                            break;
                    }
                }
            }
        }
        public void SpecificUseDebuff(int ElementType1, int ElementType2, SpecificData specific, bool playerDamage)
        {
            // Uses the same two-value match as SpecificUseElement; SpecificTrait feeds it the
            // enemy's two UseDebuff values.
            if (!this.triggerTraitDictionary.ContainsKey(TraitTrigger.SpecificUseDebuff))
            {
                return;
            }

            foreach (Trait trait in this.triggerTraitDictionary[TraitTrigger.SpecificUseDebuff])
            {
                if (trait.TriggerValue1 == ElementType1 || trait.TriggerValue1 == ElementType2)
                {
                    switch (trait.Type)
                    {
                        case TraitType.SpecificAffectingDamage:
                            if (!playerDamage) this.GetSpecificValue(trait, specific.Damage);
                            break;
                        case TraitType.SpecificAffectingBreak:
                            if (!playerDamage) this.GetSpecificValue(trait, specific.Break);
                            break;
                        case TraitType.SpecificAffectingHate:
                            if (!playerDamage) this.GetSpecificValue(trait, specific.Hate);
                            break;
                        case TraitType.SpecificAffectingDamageCut:
                            if (playerDamage) this.GetSpecificValue(trait, specific.DamageCut);
                            break;
                    }
                }
            }
        }
        public void SpecificWeakElement(int ElementType1, int ElementType2,SpecificData specific,bool playerDamage)
        {
            // Uses the two-value match, fed with the enemy's weak elements.
            if (!this.triggerTraitDictionary.ContainsKey(TraitTrigger.SpecificWeakElement))
            {
                return;
            }

            foreach (Trait trait in this.triggerTraitDictionary[TraitTrigger.SpecificWeakElement])
            {
                if (trait.TriggerValue1 == ElementType1 || trait.TriggerValue1 == ElementType2)
                {
                    switch (trait.Type)
                    {
                        case TraitType.SpecificAffectingDamage:
                            if (!playerDamage) this.GetSpecificValue(trait, specific.Damage);
                            break;
                        case TraitType.SpecificAffectingBreak:
                            if (!playerDamage) this.GetSpecificValue(trait, specific.Break);
                            break;
                        case TraitType.SpecificAffectingHate:
                            if (!playerDamage) this.GetSpecificValue(trait, specific.Hate);
                            break;
                        case TraitType.SpecificAffectingDamageCut:
                            if (playerDamage) this.GetSpecificValue(trait, specific.DamageCut);
                            break;
                    }
                }
            }
        }

        public void SpecificDebuff(Actor enemyActor, SpecificData specific,bool playerDamage)
        {
            // Matches when the enemy currently has the ailment whose value is TriggerValue1.
            if (!this.triggerTraitDictionary.ContainsKey(TraitTrigger.SpecificDebuff))
            {
                return;
            }

            foreach (Trait trait in this.triggerTraitDictionary[TraitTrigger.SpecificDebuff])
            {
                if (enemyActor.Status.HasStatusAilment((StatusAilment)trait.TriggerValue1))
                {
                    switch (trait.Type)
                    {
                        case TraitType.SpecificAffectingDamage:
                            if (!playerDamage) this.GetSpecificValue(trait, specific.Damage);
                            break;
                        case TraitType.SpecificAffectingBreak:
                            if (!playerDamage) this.GetSpecificValue(trait, specific.Break);
                            break;
                        case TraitType.SpecificAffectingHate:
                            if (!playerDamage) this.GetSpecificValue(trait, specific.Hate);
                            break;
                        case TraitType.SpecificAffectingDamageCut:
                            if (playerDamage) this.GetSpecificValue(trait, specific.DamageCut);
                            break;
                    }
                }
            }
        }
        public void SpecificRageEnemy(Actor enemyActor,SpecificData specific, bool playerDamage)
        {
            // Trigger values are ignored: every such trait applies while the enemy has the Rage
            // status change.
            if (!this.triggerTraitDictionary.ContainsKey(TraitTrigger.SpecificRageEnemy))
            {
                return;
            }

            foreach (Trait trait in this.triggerTraitDictionary[TraitTrigger.SpecificRageEnemy])
            {
                if (enemyActor.Status.HasStatusChange(StatusChanges.Rage))
                {
                    switch (trait.Type)
                    {
                        case TraitType.SpecificAffectingDamage:
                            if (!playerDamage) this.GetSpecificValue(trait, specific.Damage);
                            break;
                        case TraitType.SpecificAffectingBreak:
                            if (!playerDamage) this.GetSpecificValue(trait, specific.Break);
                            break;
                        case TraitType.SpecificAffectingHate:
                            if (!playerDamage) this.GetSpecificValue(trait, specific.Hate);
                            break;
                        case TraitType.SpecificAffectingDamageCut:
                            if (playerDamage) this.GetSpecificValue(trait, specific.DamageCut);
                            break;
                    }
                }
            }
        }

        public void SpecificBreakBoss(Actor enemyActor,SpecificData specific, bool playerDamage)
        {
            // Only actors whose ActorType is MidBoss or later in the enum are considered. Traits
            // then apply while the target's Condition is Break.
            if(enemyActor.Status.ActorType < ActorType.MidBoss){
                return;
            }
            if (!this.triggerTraitDictionary.ContainsKey(TraitTrigger.SpecificBreakBoss))
            {
                return;
            }

            foreach (Trait trait in this.triggerTraitDictionary[TraitTrigger.SpecificBreakBoss])
            {
                if (enemyActor.Status.Condition == Condition.Break)
                {
                    switch (trait.Type)
                    {
                        case TraitType.SpecificAffectingDamage:
                            if (!playerDamage) this.GetSpecificValue(trait, specific.Damage);
                            break;
                        case TraitType.SpecificAffectingBreak:
                            if (!playerDamage) this.GetSpecificValue(trait, specific.Break);
                            break;
                        case TraitType.SpecificAffectingHate:
                            if (!playerDamage) this.GetSpecificValue(trait, specific.Hate);
                            break;
                        case TraitType.SpecificAffectingDamageCut:
                            if (playerDamage) this.GetSpecificValue(trait, specific.DamageCut);
                            break;
                    }
                }
            }
        }

        public void SpecificNotBreakBoss(Actor hitactor, SpecificData specific,bool playerDamage)
        {
            // Uses the same boss filter as SpecificBreakBoss, but traits apply while the target's
            // Condition is SuperArmor.
            if (hitactor.Status.ActorType < ActorType.MidBoss)
            {
                return;
            }
            if (!this.triggerTraitDictionary.ContainsKey(TraitTrigger.SpecificNotBreakBoss))
            {
                return;
            }

            foreach (Trait trait in this.triggerTraitDictionary[TraitTrigger.SpecificNotBreakBoss])
            {
                if (hitactor.Status.Condition == Condition.SuperArmor)
                {
                    switch (trait.Type)
                    {
                        case TraitType.SpecificAffectingDamage:
                            if (!playerDamage) this.GetSpecificValue(trait, specific.Damage);
                            break;
                        case TraitType.SpecificAffectingBreak:
                            if (!playerDamage) this.GetSpecificValue(trait, specific.Break);
                            break;
                        case TraitType.SpecificAffectingHate:
                            if (!playerDamage) this.GetSpecificValue(trait, specific.Hate);
                            break;
                        case TraitType.SpecificAffectingDamageCut:
                            if (playerDamage) this.GetSpecificValue(trait, specific.DamageCut);
                            break;
                    }
                }
            }
        }

        public void GetSpecificValue(Trait trait, Specific specific)
        {
            // Value1 0 adds Value2 to the flat Integer part, and any other Value1 adds Value2 −
            // 100 to percent. Percent traits add rather than multiply, so 130 and 120 give percent
            // +50.
            if (trait.Value1 == 0) 
            {
                specific.Integer += trait.Value2;
            }
            else
			{
                specific.percent += trait.Value2 - 100;
            }
        }

        private void CheckComboOverOneTime()
        {
            if (!this.triggerTraitDictionary.ContainsKey(TraitTrigger.ComboOverJustOnce))
            {
                return;
            }
            foreach (Trait trait in this.triggerTraitDictionary[TraitTrigger.ComboOverJustOnce])
            {
                if (this.IsComboOverOneTime(trait))
                {
                    this.TraitsTargetActivate(trait);
                }
            }
        }

        private bool IsComboOverOneTime(Trait trait)
        {
            // This is the latched variant: firing sets IsActivating, and only a return of the hit
            // count to zero clears it. With TriggerValue1 10, 9 hits do nothing, 10 hits fire, 11
            // and above are blocked, and after the counter drops to 0 the next climb to 10 fires
            // again.
            if (PhotonSingleton<HitsCounter>.Instance.Hits == 0 || trait.IsActivating)
            {
                if (PhotonSingleton<HitsCounter>.Instance.Hits == 0)
                {
                    trait.IsActivating = false;
                }
                return false;
            }

            if (trait.TriggerValue1 <= PhotonSingleton<HitsCounter>.Instance.Hits)
            {
                trait.IsActivating = true;
                return true;
            }
            return false;
        }

        private void CheckComboFewerOneTime()
        {
            if (!this.triggerTraitDictionary.ContainsKey(TraitTrigger.ComboFewerJustOnce))
            {
                return;
            }

            foreach (Trait trait in this.triggerTraitDictionary[TraitTrigger.ComboFewerJustOnce])
            {
                if (this.IsComboFewerOneTime(trait))
                {
                    this.TraitsTargetActivate(trait);
                }
            }
        }

        private bool IsComboFewerOneTime(Trait trait)
        {
            // Fires on the first call with 1 to TriggerValue1 hits, then stays latched until the
            // hit count reads 0.
            if (PhotonSingleton<HitsCounter>.Instance.Hits == 0 || trait.IsActivating)
            {
                if (PhotonSingleton<HitsCounter>.Instance.Hits == 0)
                {
                    trait.IsActivating = false;
                }
                return false;
            }

            if (PhotonSingleton<HitsCounter>.Instance.Hits <= trait.TriggerValue1)
            {
                trait.IsActivating = true;
                return true;
            }
            return false;
        }

        private void CheckHpOverOneTime()
        {
            // Started only when the condition already holds, the actor is alive and no earlier run
            // is waiting. The coroutine itself clears the latch once the condition stops holding.
            if (!this.triggerTraitDictionary.ContainsKey(TraitTrigger.HpOverJustOnce))
            {
                return;
            }
            foreach (Trait trait in this.triggerTraitDictionary[TraitTrigger.HpOverJustOnce])
            {
                if (!trait.IsActivating && this.IsHpOver(trait) && this.actor.Status.IsAlive)
                {
                    this.StartCoroutine(this.ActivateIntervalTraitOneTime(trait, this.IsHpOver));
                }
            }
        }

        private void CheckHpFewerOneTime()
        {
            // Mirror of CheckHpOverOneTime for the lower-HP one-time trigger.
            if (!this.triggerTraitDictionary.ContainsKey(TraitTrigger.HpFewerJustOnce))
            {
                return;
            }
            foreach (Trait trait in this.triggerTraitDictionary[TraitTrigger.HpFewerJustOnce])
            {
                if (!trait.IsActivating && this.IsHpFewer(trait) && this.actor.Status.IsAlive)
                {
                    this.StartCoroutine(this.ActivateIntervalTraitOneTime(trait, this.IsHpFewer));
                }
            }
        }

        private void CheckActivatingSnipe()
        {
            // Snipe traits are applied on every tick while IsActivatingSnipe reports that the
            // actor is aiming.
            if (!this.triggerTraitDictionary.ContainsKey(TraitTrigger.ActivatingSnipe))
            {
                return;
            }

            foreach (Trait trait in this.triggerTraitDictionary[TraitTrigger.ActivatingSnipe])
            {
                if (!trait.IsActivating)
                {
                    this.StartCoroutine(this.ActivateIntervalTrait(trait, this.IsActivatingSnipe));
                }
            }
        }
//各ウェーブ開始時
        public void CheckWaveStart(int wave,bool isboss)
        {
            // On a first wave that is also a boss wave, WaveFirst traits fire before BossWave
            // traits, and WaveStart traits fire on every call after both.
            if (wave == 1 )//初回
            {
                this.FirstWave();
            }
            if (isboss)//ボスウェーブの時（ウェーブ途中にボス出現時は適用外）
            {
                this.BossWave();
            }
            this.WaveStart();
        }

        private void FirstWave()
        {
            if (!this.triggerTraitDictionary.ContainsKey(TraitTrigger.WaveFirst))
            {
                return;
            }

            foreach (Trait trait in this.triggerTraitDictionary[TraitTrigger.WaveFirst])
            {
                this.TraitsTargetActivate(trait);
            }
        }

        private void WaveStart()
        {
            if (!this.triggerTraitDictionary.ContainsKey(TraitTrigger.WaveStart))
            {
                return;
            }

            foreach (Trait trait in this.triggerTraitDictionary[TraitTrigger.WaveStart])
            {
                this.TraitsTargetActivate(trait);
            }
        }

        private void BossWave()
        {
            if (!this.triggerTraitDictionary.ContainsKey(TraitTrigger.BossWave))
            {
                return;
            }

            foreach (Trait trait in this.triggerTraitDictionary[TraitTrigger.BossWave])
            {
                this.TraitsTargetActivate(trait);
            }
        }

        private bool IsActivatingSnipe(Trait trait)
        {
            // A missing or dead actor answers false, so the snipe coroutine idles instead of
            // applying.
            if (this.actor == null || !this.actor.Status.IsAlive)
            {
                return false;
            }

            return this.actor.IsAiming;
        }

//持続時間があるパッシブ系バフ類
        private IEnumerator ActivateIntervalTrait(Trait trait)//持続時間無し
        {
            // Hit-targeted traits have no target here and are never looped. The latch is set
            // before the first wait, so a second CheckAlwaysTraits call cannot start a duplicate.
            // Once running, the trait is reapplied every Waits.Wait for as long as the coroutine
            // lives, pausing while CanActivateState is false. Targets other than Me, Allies and
            // Enemies do nothing in the loop.
            if (trait.IsActivating || trait.Target == TraitTarget.Hit)
            {
                yield break;
            }
            trait.IsActivating = true;
            while (!this.CanActivateState())
            {
                yield return Waits.Wait;
            }
            while (true)
            {
                switch (trait.Target)
                {
                    case TraitTarget.Me:
                        // GetBuff and GetDebuff go through the local setters on every client
                        // running this loop. The other activation types run only where this
                        // actor's PhotonView is locally owned.
                        if (trait.Type == TraitType.GetBuff || trait.Type == TraitType.GetDebuff)
                        {
                            this.ActivateLocal(trait);
                        }
                        else if (this.actor.photonView.isMine)
                        {
                            this.Activate(trait);
                        }
                        break;
                    case TraitTarget.Allies:
                        // The ownership test is on this actor, the trait's source, not on each
                        // ally that receives it.
                        foreach (Actor ally in PhotonSingleton<BattleSyncDataManager>.Instance.GetAllyActors())
                        {
                            if (trait.Type == TraitType.GetBuff || trait.Type == TraitType.GetDebuff)
                            {
                                ally.Traits.ActivateLocal(trait);
                            }
                            else if (this.actor.photonView.isMine)
                            {
                                ally.Traits.Activate(trait);
                            }
                        }
                        break;
                    case TraitTarget.Enemies:
                        foreach (Actor enemy in PhotonSingleton<BattleSyncDataManager>.Instance.GetEnemyActors())
                        {
                            if (trait.Type == TraitType.GetBuff || trait.Type == TraitType.GetDebuff)
                            {
                                enemy.Traits.ActivateLocal(trait);
                            }
                            else if (this.actor.photonView.isMine)
                            {
                                enemy.Traits.Activate(trait);
                            }
                        }
                        break;
                }

                yield return Waits.Wait;
                while (!this.CanActivateState())
                {
                    yield return Waits.Wait;
                }
            }

        }
//シールド範囲に人が入ってる時だけ
        public void CheckShieldTraits(Actor shieldedActor)
        {
            // Applies this actor's Always traits aimed at area-shield targets to shieldedActor.
            // Ally actors receive AlliesInAreaShield traits, and every other actor type receives
            // EnemyInAreaShield traits. GetBuff takes the local path for these targets. There is
            // no latch or loop, so each call applies once.
            if (!this.triggerTraitDictionary.ContainsKey(TraitTrigger.Always))
            {
                return;
            }

            foreach (Trait trait in this.triggerTraitDictionary[TraitTrigger.Always])
            {
                if(trait.Target == TraitTarget.AlliesInAreaShield &&
                   shieldedActor.Status.ActorType == ActorType.Ally)
                {
                    shieldedActor.Traits.Activate(trait);
                }
                else if(trait.Target == TraitTarget.EnemyInAreaShield &&
                        shieldedActor.Status.ActorType != ActorType.Ally)
                {
                    shieldedActor.Traits.Activate(trait);
                }
            }
        }

        private void ActivateTriggerTrait(Trait trait, System.Func<Trait, bool> predicate)
        {
            // Immediate, non-coroutine form. It is skipped while the trait's latch is set or the
            // battle state blocks activation. Otherwise it applies the trait when predicate holds
            // and removes the buff or debuff when it does not. It never sets the latch.
            if (trait.IsActivating || !this.CanActivateState()) return;
            if (predicate.Invoke(trait))
            {
                this.Activate(trait);
            }
            else
            {
                this.Inactivate(trait);
            }
        }

        private IEnumerator ActivateIntervalTrait(Trait trait, System.Func<Trait, bool> predicate)
        {
            // Sets the latch and then loops on every tick: it waits out blocked states, then
            // applies the trait only on ticks where predicate holds. Nothing is undone when
            // predicate turns false, and the loop ends only when the coroutine is stopped.
            if (trait.IsActivating)
            {
                yield break;
            }
            trait.IsActivating = true;
            while (true)
            {
                while (!this.CanActivateState())
                {
                    yield return Waits.Wait;
                }

                if (predicate.Invoke(trait))
                {
                    switch (trait.Target)
                    {
                        case TraitTarget.Me:
                            if (trait.Type == TraitType.GetBuff || trait.Type == TraitType.GetDebuff)
                            {
                                this.ActivateLocal(trait);
                            }
                            else if (this.actor.photonView.isMine)
                            {
                                this.Activate(trait);
                            }
                            break;
                        case TraitTarget.Allies:
                            foreach (Actor ally in PhotonSingleton<BattleSyncDataManager>.Instance.GetAllyActors())
                            {
                                if (trait.Type == TraitType.GetBuff || trait.Type == TraitType.GetDebuff)
                                {
                                    ally.Traits.ActivateLocal(trait);
                                }
                                else if (this.actor.photonView.isMine)
                                {
                                    ally.Traits.Activate(trait);
                                }
                            }
                            break;
                        case TraitTarget.Enemies:
                            foreach (Actor enemy in PhotonSingleton<BattleSyncDataManager>.Instance.GetEnemyActors())
                            {
                                if (trait.Type == TraitType.GetBuff || trait.Type == TraitType.GetDebuff)
                                {
                                    enemy.Traits.ActivateLocal(trait);
                                }
                                else if (this.actor.photonView.isMine)
                                {
                                    enemy.Traits.Activate(trait);
                                }
                            }
                            break;
                    }
                }
                yield return Waits.Wait;
            }
        }

        private IEnumerator ActivateIntervalTraitOneTime(Trait trait, System.Func<Trait, bool> predicate)
        {
            // Applies the trait once, then holds the latch while predicate stays true and clears
            // it once predicate turns false. With a HpFewerJustOnce threshold, dropping below it
            // fires once and staying below fires nothing more. Recovering above it and dropping
            // again fires again at the next CheckHpTraits call.
            if (trait.IsActivating)
            {
                yield break;
            }
            trait.IsActivating = true;
            while (!this.CanActivateState())
            {
                yield return Waits.Wait;
            }
            switch (trait.Target)
            {
                // Unlike the looping coroutines, every target here goes through Activate on the
                // owning client only, including GetBuff and GetDebuff.
                case TraitTarget.Me:
                    if (this.actor.photonView.isMine)
                    {
                        this.Activate(trait);
                    }
                    break;
                case TraitTarget.Allies:
                    foreach (Actor ally in PhotonSingleton<BattleSyncDataManager>.Instance.GetAllyActors())
                    {
                        if (this.actor.photonView.isMine)
                        {
                            ally.Traits.Activate(trait);
                        }
                    }
                    break;
                case TraitTarget.Enemies:
                    foreach (Actor enemy in PhotonSingleton<BattleSyncDataManager>.Instance.GetEnemyActors())
                    {
                        if (this.actor.photonView.isMine)
                        {
                            enemy.Traits.Activate(trait);
                        }
                    }
                    break;
            }

            while (predicate.Invoke(trait))
            {
                yield return Waits.Wait;
            }
            trait.IsActivating = false;
        }

        private void ActivateLocal(Trait trait)
        {
            // Applies only GetBuff or GetDebuff, through their local setters; any other type is
            // ignored.
            if (trait.Type == TraitType.GetBuff)
            {
                this.GetBuff(trait, true);
            }
            else if (trait.Type == TraitType.GetDebuff)
            {
                this.GetDebuff(trait, true);
            }
        }

        private bool CanActivateState()
        {
            // Activation needs the battle running, the lose state not reached, and this actor
            // alive.
            return PhotonSingleton<BattleManager>.Instance.InBattle && !PhotonSingleton<BattleManager>.Instance.InLose && this.actor.Status.IsAlive;
        }

        public void BossBreak()
        {
            // Fires BossBreak traits through the overload without a hit actor, so Hit-targeted
            // traits are ignored.
            this.ActivateNonParamsTraits(TraitTrigger.BossBreak);
        }

//ジョブスキル
        public void Cast(int skillID)
        {
            // Each listed skill ID fires its own cast trigger, and unlisted IDs do nothing. Skill
            // 10008 fires only while the ranger status is Throw.
            switch (skillID)
            {
                case 10001:
                    this.ActivateNonParamsTraits(TraitTrigger.CastKiriage);
                    break;
                case 10002:
                    this.ActivateNonParamsTraits(TraitTrigger.CastDodge);
                    break;
                case 10003:
                    this.ActivateNonParamsTraits(TraitTrigger.CastTornado);
                    break;
                case 10004:
                    this.ActivateNonParamsTraits(TraitTrigger.CastBerserk);
                    break;
                case 10006:
                    this.ActivateNonParamsTraits(TraitTrigger.CastAreaShield);
                    break;
                case 10005:
                    this.ActivateNonParamsTraits(TraitTrigger.CastTaunt);
                    break;
                case 10008:
                    if (this.actor.Skill.RangerStatus == ActorSkill.RangerJobStatus.Throw)
                    {
                        this.ActivateNonParamsTraits(TraitTrigger.CastFootholdTrap);
                    }
                    break;
                case 10009:
                    this.ActivateNonParamsTraits(TraitTrigger.CastConcentrate);
                    break;
                case 10010:
                    this.ActivateNonParamsTraits(TraitTrigger.CastTargetHeal);
                    break;
            }
        }

        public void SuccessDodge()
        {
            this.ActivateNonParamsTraits(TraitTrigger.SuccessDodge);
        }
//敵撃破時
        public void KillEnemy()
        {
            this.ActivateNonParamsTraits(TraitTrigger.KillEnemy);
        }

        public void Hit(int skillID, Actor hitActor, int commandIndex)
        {
            // Passes the hit actor and command index along, so Hit-targeted traits reach that
            // actor and GetBuff can be scaled by this actor's buff modifiers. Skill 10003 is an
            // explicit no-op, and unlisted IDs do nothing.
            switch (skillID)
            {
                case 10008:
                    this.ActivateNonParamsTraits(TraitTrigger.HitFootholdTrap, hitActor, commandIndex);
                    break;
                case 10010:
                    this.ActivateNonParamsTraits(TraitTrigger.HitTargetHeal, hitActor, commandIndex);
                    break;
                case 10003:
                    break;
                case 10005:
                    this.ActivateNonParamsTraits(TraitTrigger.HitTaunt, hitActor, commandIndex);
                    break;

            }
        }
//狙撃発射時
        public void CastSnipe()
        {
            // Fires CastSnipe traits without a hit actor; CancelSnipe below does the same for its
            // own trigger.
            this.ActivateNonParamsTraits(TraitTrigger.CastSnipe);
        }
//狙撃キャンセル時
        public void CancelSnipe()
        {
            this.ActivateNonParamsTraits(TraitTrigger.CancelSnipe);
        }

        private void ActivateNonParamsTraits(TraitTrigger traitTrigger, Actor hitActor, int hitIndex)
        {
            // This actor is passed as the source for every target, itself included, so GetBuff
            // reads this actor's buff value and time modifiers for hitIndex. A Hit target with no
            // hit actor is skipped. No ownership check is made here.
            if (!this.triggerTraitDictionary.ContainsKey(traitTrigger))
            {
                return;
            }

            foreach (Trait trait in this.triggerTraitDictionary[traitTrigger])
            {
                switch (trait.Target)
                {
                    case TraitTarget.Me:
                        this.Activate(trait, this.actor, hitIndex);
                        break;
                    case TraitTarget.Hit:
                        if (hitActor != null)
                        {
                            hitActor.Traits.Activate(trait, this.actor, hitIndex);
                        }
                        break;
                    case TraitTarget.Allies:
                        foreach (Actor ally in PhotonSingleton<BattleSyncDataManager>.Instance.GetAllyActors())
                        {
                            ally.Traits.Activate(trait, this.actor, hitIndex);
                        }
                        break;
                    case TraitTarget.Enemies:
                        foreach (Actor enemy in PhotonSingleton<BattleSyncDataManager>.Instance.GetEnemyActors())
                        {
                            enemy.Traits.Activate(trait, this.actor, hitIndex);
                        }
                        break;
                    default:
                        break;
                }
            }
        }

        private void ActivateNonParamsTraits(TraitTrigger traitTrigger)
        {
            // Overload without a hit actor: Hit-targeted traits fall to default, and GetBuff is
            // applied without source scaling.
            if (!this.triggerTraitDictionary.ContainsKey(traitTrigger))
            {
                return;
            }

            foreach (Trait trait in this.triggerTraitDictionary[traitTrigger])
            {
                switch (trait.Target)
                {
					case TraitTarget.Me:
                        this.Activate(trait);
                        break;
                    case TraitTarget.Allies:
                        foreach (Actor ally in PhotonSingleton<BattleSyncDataManager>.Instance.GetAllyActors())
                        {
                            ally.Traits.Activate(trait);
                        }
                        break;
                    case TraitTarget.Enemies:
                        foreach (Actor enemy in PhotonSingleton<BattleSyncDataManager>.Instance.GetEnemyActors())
                        {
                            enemy.Traits.Activate(trait);
                        }
                        break;
                    default:
                        break;
                }
            }
        }

        private void TraitsTargetActivate(Trait trait)
        {
            // Used by the combo and wave triggers. Hit targets are ignored since no hit actor is
            // passed, and no ownership check is made.
            switch (trait.Target)
            {
                case TraitTarget.Me:
                    this.Activate(trait);
                    break;
                case TraitTarget.Hit:
                    break;
                case TraitTarget.Allies:
                    foreach (Actor ally in PhotonSingleton<BattleSyncDataManager>.Instance.GetAllyActors())
                    {
                        ally.Traits.Activate(trait);
                    }
                    break;
                case TraitTarget.Enemies:
                    foreach (Actor enemy in PhotonSingleton<BattleSyncDataManager>.Instance.GetEnemyActors())
                    {
                        enemy.Traits.Activate(trait);
                    }
                    break;
                default:
                    break;
            }
        }

        private void Activate(Trait trait)
        {
            // A dead target ignores activation. Only the five activation types do anything; any
            // other type routed here is ignored.
            if (!this.actor.Status.IsAlive) return;
            switch (trait.Type)
            {
                case TraitType.Gain:
                    this.Gain(trait);
                    break;
                case TraitType.UltCharge:
                    this.UltCharge(trait);
                    break;
                case TraitType.CooldownReduced:
                    this.CooldownReduced(trait);
                    break;
                case TraitType.GetBuff:
                    this.GetBuff(trait);
                    break;
                case TraitType.GetDebuff:
                    this.GetDebuff(trait);
                    break;
                default:
                    break;
            }
        }

        private void Activate(Trait trait, Actor from, int hitIndex)
        {
            // Uses the same dispatch, but GetBuff is scaled by the source actor's buff traits for
            // hitIndex.
            if (!this.actor.Status.IsAlive) return;
            switch (trait.Type)
            {
                case TraitType.Gain:
                    this.Gain(trait);
                    break;
                case TraitType.UltCharge:
                    this.UltCharge(trait);
                    break;
                case TraitType.CooldownReduced:
                    this.CooldownReduced(trait);
                    break;
                case TraitType.GetBuff:
                    this.GetBuff(trait, from, hitIndex);
                    break;
                case TraitType.GetDebuff:
                    this.GetDebuff(trait);
                    break;
                default:
                    break;
            }
        }

        private void Inactivate(Trait trait)
        {
            // Reverses only buffs and debuffs. Gain, UltCharge and CooldownReduced are not
            // reversed.
            if (!this.actor.Status.IsAlive) return;
            switch (trait.Type)
            {
                case TraitType.GetBuff:
                    this.StopGetBuff(trait);
                    break;
                case TraitType.GetDebuff:
                    this.StopGetDebuff(trait);
                    break;
                default:
                    break;
            }
        }

        private void Gain(Trait trait)
        {
            // Value1 picks the amount. Value1 0 is Value2 flat, and 1 is a percent-minus-one delta
            // of Status.HP rounded up, so HP 1234 with Value2 105 gains 62. Value1 2 is the same
            // delta of RemainHP, truncated toward zero. Any other Value1 still calls Gain, with 0.
            int gainValue = 0;
            if (trait.Value1 == 0)
            {
                gainValue = trait.Value2;
            }
            else if (trait.Value1 == 1)
            {
                gainValue = Mathf.CeilToInt((int)this.actor.Status.HP * ((trait.Value2 * 0.01f) - 1f));
            }
            else if (trait.Value1 == 2)
            {
                gainValue = (int)((int)this.actor.Status.RemainHP * ((trait.Value2 * 0.01f) - 1f));
            }
            this.actor.Status.Gain(gainValue);
        }

        private void UltCharge(Trait trait)
        {
            // Only Ally actors charge, and the cast to AllyActor depends on that check. Value1 0
            // charges Value2 flat, and 1 charges a percent-minus-one delta of UltRecastTime. Other
            // Value1 values charge 0.
            if (this.actor.Status.ActorType != ActorType.Ally) return;

            int chargeValue = 0;
            if (trait.Value1 == 0)
            {
                chargeValue = trait.Value2;
            }
            else if (trait.Value1 == 1)
            {
                chargeValue = Mathf.CeilToInt(this.actor.UltRecastTime * ((trait.Value2 * 0.01f) - 1f));
            }
            ((AllyActor)this.actor).ChargeUlt(chargeValue);
        }

        private void CooldownReduced(Trait trait)
        {
            // Value1 0 or 1 selects the third argument to HiddenRecast, and Value2 and Value3 are
            // passed through. Other Value1 values do nothing.
            if (trait.Value1 == 0)
            {
                this.actor.Skill.HiddenRecast(trait.Value2, trait.Value3, true);
            }
            else if (trait.Value1 == 1)
            {
                this.actor.Skill.HiddenRecast(trait.Value2, trait.Value3, false);
            }
        }

        private void GetBuff(Trait trait, bool isLocal = false)
        {
            // Value1 is the status change, and Value2 and Value3 are the next two arguments, in
            // the same order on both paths. Local calls and area-shield targets use the local
            // setter. Otherwise the networked setter receives the trait's EnchantID, which
            // StopGetBuff passes back when clearing.
            if (isLocal||  trait.Target == TraitTarget.AlliesInAreaShield ||
                trait.Target == TraitTarget.EnemyInAreaShield)
            {
                this.actor.Status.SetStatusChangeLocal((StatusChanges)trait.Value1, trait.Value2, trait.Value3);
            }
            else
            {
                this.actor.Status.SetStatusChange((StatusChanges)trait.Value1, trait.Value2, trait.Value3, true, trait.EnchantID);
            }
        }

        private void GetBuff(Trait trait, Actor from, int commandIndex)
        {
            // Value2 is the duration and Value3 the amount. Each is raised by the source's own
            // modifiers for commandIndex before it is set, so Value3 20 with a matching 150%
            // AffectingBuffValue trait on the source becomes 30.
            if (trait.Target == TraitTarget.AlliesInAreaShield || trait.Target == TraitTarget.EnemyInAreaShield)
            {
                this.actor.Status.SetStatusChangeLocal((StatusChanges)trait.Value1, trait.Value2, trait.Value3);
            }
            else
            {
                int value = trait.Value3;
                int time = trait.Value2;
                value += from.Traits.GetBuffValue(commandIndex, value);
                time += from.Traits.GetBuffTime(commandIndex, time);
                this.actor.Status.SetStatusChange((StatusChanges)trait.Value1, time, value, true, trait.EnchantID);
            }
        }

        private void StopGetBuff(Trait trait)
        {
            this.actor.Status.ClearAbilityStatusChange((StatusChanges)trait.Value1, trait.EnchantID);
        }

        private void GetDebuff(Trait trait, bool isLocal = false)
        {
            // Value1 is the ailment and Value2 its second argument; isLocal selects the local
            // setter.
            if (isLocal)
            {
                this.actor.Status.SetStatusAilmentLocal((StatusAilment)trait.Value1, trait.Value2);
            }
            else
            {
                this.actor.Status.SetStatusAilment((StatusAilment)trait.Value1, trait.Value2);
            }
        }

        private void StopGetDebuff(Trait trait)
        {
            this.actor.Status.ClearStatusAilment((StatusAilment)trait.Value1, true);
        }

        private bool IsMatchCommand(int traitCommand, int commandIndex)
        {
            // Negative selectors name groups, and any other value must equal commandIndex. For
            // example, -3 matches 5 but not 2, -4 matches only 100, and 2 matches only 2.
            switch (traitCommand)
            {
                case -1:
                    //All
                    return true;
                case -2:
                    //Normal
                    if (0 <= commandIndex && commandIndex <= 2)
                    {
                        return true;
                    }
                    break;
                case -3:
                    //SP
                    if (3 <= commandIndex && commandIndex <= 6)
                    {
                        return true;
                    }
                    break;
                case -4:
                    //Ult
                    if (commandIndex == 100)
                    {
                        return true;
                    }
                    break;
                default:
                    if (traitCommand == commandIndex)
                    {
                        return true;
                    }
                    break;
            }
            return false;
        }
#region 総合補正
        /// <summary>
        /// どんなコンテンツでも確率アップの型
        /// </summary>
        public int ComprehensiveUP(GameDataManager.QuestType questType ,GameDataManager.EventType eventType ,int questID ,int EventIDorDifficulty)
        {
            // Returns the summed Value1 of every comprehensive trait that fits the current
            // content. Element traits count for all content, and then at most one content family
            // is added by quest type. With an element trait of Value1 5 and Value2 0 and a story
            // trait of Value1 10 and Value2 -1, a QUEST returns 15. Unlisted quest types add
            // nothing beyond the element part.
            int result = 0;
			
            if (ComprehensiveDictionary.ContainsKey(TraitType.ComprehensiveUPElement))
			{
                foreach (Trait trait in ComprehensiveDictionary[TraitType.ComprehensiveUPElement])
                {
                    // Value2 0 applies to any element. Otherwise the trait applies when Value2
                    // equals the actor's UseElement1, or when the actor's UseElement1 is 0.
                    if (trait.Value2 == 0)
                    {
                        result += trait.Value1;
                    }
					else if (trait.Value2 == (int)actor.Status.UseElement1 || (int)actor.Status.UseElement1 == 0)
					{
						result += trait.Value1;
					}
                }
            }
            switch (questType)
            {
                //ストーリー（2）
                case GameDataManager.QuestType.QUEST:
                    if (ComprehensiveDictionary.ContainsKey(TraitType.ComprehensiveUpStory))
                    {
                        foreach (Trait trait in ComprehensiveDictionary[TraitType.ComprehensiveUpStory])
                        {
                            if (trait.Value2 == -1)
                            {
                                result += trait.Value1;
                            }
                            else if (questID == trait.Value2)
                            {
                                result += trait.Value1;
                            }
                        }
                    }
                    break;
                case GameDataManager.QuestType.BATTLESTEP:
                    // BATTLESTEP reads the same story traits but matches on Value3 instead of
                    // Value2, with -1 as the wildcard.
                    if (ComprehensiveDictionary.ContainsKey(TraitType.ComprehensiveUpStory))
                    {
                        foreach (Trait trait in ComprehensiveDictionary[TraitType.ComprehensiveUpStory])
                        {
                            if (trait.Value3 == -1)
                            {
                                result += trait.Value1;
                            }
                            else if (questID == trait.Value3)
                            {
                                result += trait.Value1;
                            }
                        }
                    }
                    break;
                //マルチLV（3）
                case GameDataManager.QuestType.MULTIQUEST:
                    // The category lookup runs even when no multi trait is present.
                    int multiCategoryID = CacheManager.MultiQuestMasterData[EventIDorDifficulty.ToString()][questID.ToString()].mrcate_id;
                    if (ComprehensiveDictionary.ContainsKey(TraitType.ComprehensiveUpMulti))
                    {
                        foreach (Trait trait in ComprehensiveDictionary[TraitType.ComprehensiveUpMulti])
                        {
                            // There are three match levels. Value2 -1 covers everything; Value2
                            // equal to the category with Value3 -1 covers that category; Value2
                            // and Value3 equal to the category and quest cover one quest. A trait
                            // can match only one branch, so it adds its Value1 once.
                            if (trait.Value2 == -1)
                            {
                                result += trait.Value1;
                            }
                            else if (trait.Value2 == multiCategoryID && trait.Value3 == -1)
                            {
                                result += trait.Value1;
                            }
                            else if (trait.Value2 == multiCategoryID && trait.Value3 == questID)
                            {
                                result += trait.Value1;
                            }
                        }
                    }
                    break;
                //イベントフィールド（7）
                case GameDataManager.QuestType.EVENTMULTIQUEST:
                    switch (eventType)
                    {
                        // These event types share the ComprehensiveUpEvent traits, matched on
                        // EventIDorDifficulty and then questID with the same -1 wildcards as the
                        // multi branch.
                        case GameDataManager.EventType.Normal:
                        case GameDataManager.EventType.CollectionChange:
                        case GameDataManager.EventType.CollectionAchievement:
                        case GameDataManager.EventType.Challenge:
                        case GameDataManager.EventType.SmallRaid:
                        case GameDataManager.EventType.SoloEvent:
                        case GameDataManager.EventType.GlobalCollectionChange:
                        case GameDataManager.EventType.GlobalCollectionAchievement:
                            if (ComprehensiveDictionary.ContainsKey(TraitType.ComprehensiveUpEvent))
                            {
                                foreach (Trait trait in ComprehensiveDictionary[TraitType.ComprehensiveUpEvent])
                                {
                                    if (trait.Value2 == -1)
                                    {
                                        result += trait.Value1;
                                    }
                                    else if (trait.Value2 == EventIDorDifficulty && trait.Value3 == -1)
                                    {
                                        result += trait.Value1;
                                    }
                                    else if (trait.Value2 == EventIDorDifficulty && trait.Value3 == questID)
                                    {
                                        result += trait.Value1;
                                    }
                                }
                            }
                            break;
                        // TrialTower and GuildRaid use their own trait types with the same
                        // matching. Other event types add nothing.
                        case GameDataManager.EventType.TrialTower:
                            if (ComprehensiveDictionary.ContainsKey(TraitType.ComprehensiveUpTower))
                            {
                                foreach (Trait trait in ComprehensiveDictionary[TraitType.ComprehensiveUpTower])
                                {
                                    if (trait.Value2 == -1)
                                    {
                                        result += trait.Value1;
                                    }
                                    else if (trait.Value2 == EventIDorDifficulty && trait.Value3 == -1)
                                    {
                                        result += trait.Value1;
                                    }
                                    else if (trait.Value2 == EventIDorDifficulty && trait.Value3 == questID)
                                    {
                                        result += trait.Value1;
                                    }
                                }
                            }
                            break;
                        case GameDataManager.EventType.GuildRaid:
                            if (ComprehensiveDictionary.ContainsKey(TraitType.ComprehensiveUpdimension))
                            {
                                foreach (Trait trait in ComprehensiveDictionary[TraitType.ComprehensiveUpdimension])
                                {
                                    if (trait.Value2 == -1)
                                    {
                                        result += trait.Value1;
                                    }
                                    else if (trait.Value2 == EventIDorDifficulty && trait.Value3 == -1)
                                    {
                                        result += trait.Value1;
                                    }
                                    else if (trait.Value2 == EventIDorDifficulty && trait.Value3 == questID)
                                    {
                                        result += trait.Value1;
                                    }
                                }
                            }
                            break;  
                    }
                    break;
            }

            return result;
        }

        public void SetComprehensiveTraitsAbility(Trait trait)
        {

            // Appends without deduplication, so a trait loaded twice is counted twice by
            // ComprehensiveUP.
            if (!this.ComprehensiveDictionary.ContainsKey(trait.Type))
            {
                this.ComprehensiveDictionary.Add(trait.Type, new List<Trait>());
            }

            this.ComprehensiveDictionary[trait.Type].Add(trait);
        }

#endregion
    }
}
