/*
 * Drives a network-owned enemy through a repeating cycle: idle, choose a target and a skill, walk
 * into the skill's range, cast, then wait out a cooldown. Setup must run first, because it loads
 * the three per-state AI records that GetTarget and GetInterval read through the actor's current
 * State. AIBehavior is the loop, and it calls GetTarget, GetSkill, Move and GetInterval in that
 * order, each of which a subclass may override. Hate toward the chosen target is lowered through
 * the shared BattleSyncDataManager after each cast and when a walk times out. EnableHitCounter and
 * SendAITargetViewIDRPC are empty hooks for subclasses.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Battle;

namespace Battle
{
    public class EnemyActorAI : ActorAI
    {
        /// <summary>
        /// Per-state AI records keyed by the actor's State; only Setup fills it, with Normal, Dying
        /// and Rage entries.
        /// </summary>
        protected Dictionary<State, MonsterAIDataModel> AI = new Dictionary<State, MonsterAIDataModel>();

        /// <summary>
        /// The indexer throws KeyNotFoundException for a State without an entry, or if Setup has
        /// not run yet.
        /// </summary>
        public MonsterAIDataModel CurrentAI
        {
            get { return this.AI[this.actor.Status.State]; }
        }

        public override void Setup(int unitID)
        {
            base.Setup(unitID);
            // Chained master lookups: the unit ID gives the monster record, its monster_ai_id
            // gives the base AI, and the base AI's three IDs pick the per-state records below.
            // Every key is the ID as a string, and a missing key throws.
            this.BaseAI = CacheManager.MonsterAiBaseMasterData[CacheManager.MonsterMasterData[unitID.ToString()].monster_ai_id.ToString()];
            // Dictionary.Add throws on a duplicate key, so Setup can succeed only once per
            // instance.
            this.AI.Add(State.Normal, CacheManager.MonsterAIMasterData[this.BaseAI.normal_ai_id.ToString()]);
            this.AI.Add(State.Dying, CacheManager.MonsterAIMasterData[this.BaseAI.dying_ai_id.ToString()]);
            this.AI.Add(State.Rage, CacheManager.MonsterAIMasterData[this.BaseAI.rage_ai_id.ToString()]);
        }

        protected override bool CanAIBehave()
        {
            if (PhotonSingleton<BattleManager>.Instance.InLose)
            {
                return false;
            }
            if (Singleton<BattleTutorialManager>.Instance.IsTutorialBattle1())
            {
                return false;
            }
            // Only the Photon owner of this enemy runs the AI, and only while in battle, outside
            // the two Battle 3 tutorial steps and outside an ultimate.
            return this.photonView.isMine
                && PhotonSingleton<BattleManager>.Instance.InBattle
                && !Singleton<BattleTutorialManager>.Instance.IsBattle3JobSkillTutorial
                && !Singleton<BattleTutorialManager>.Instance.IsBattle3UltTutorial
                && !PhotonSingleton<BattleManager>.Instance.InUlt
                && !PhotonSingleton<BattleManager>.Instance.InLose;
        }

        protected override IEnumerator AIBehavior()
        {
            // Runs until the actor dies. Every path back to the top has already passed at least
            // one Waits.Wait, so a failed target or skill lookup retries on a later step instead
            // of spinning.
            while (this.actor.Status.IsAlive)
            {
                if (!this.CanAIBehave())
                {
                    yield return Waits.Wait;
                    continue;
                }
                // Clears any decoy target before this cycle; Move reads IsDecoyTarget to decide
                // which point to walk toward.
                this.ResetDecoyTarget();
                yield return Waits.Wait;

                if (Singleton<BattleConfig>.Instance.DisableEnemyAI)
                {
                    // yield break ends the coroutine for good, not just this cycle.
                    yield break;
                }

                // Idle
                if (!this.actor.Status.HasStatusAilment(StatusAilment.Paralysis))
                {
                    // Idle is skipped while paralysed, but the wait below still blocks until the
                    // animation is Idle.
                    this.actor.Idle(true);

                    if (PhotonSingleton<BattleManager>.Instance.IsRaidBattle)
                    {
                        this.actor.AnimationEventController.EnemyHugeAttackEnd();
                    }
                }

                // Blocks until the current animation is Idle, so an animation still playing from
                // the previous cycle finishes first.
                while (this.actor.GetCurrentAnimName() != UnitAnimName.Idle)
                {
                    yield return Waits.Wait;
                }

                // Subclass hook, called once per cycle after reaching idle and before the skill is
                // chosen; LightDefenserAI uses it to reset or show its counter.
                this.EnableHitCounter();

                Actor target = this.GetTarget();
                if (target == null)
                {
                    continue;
                }
                Skill skill = this.GetSkill();
                if (skill == null)
                {
                    continue;
                }

                if (this.actor.Status.HasStatusAilment(StatusAilment.Bind) && skill.Root.Unmove_flag == 1)
                {	// NOTE 拘束状態であるのに移動しないスキルしか打てない場合にAIを"未達"扱いとする
                    // The next cycle picks a new target and skill.
                    continue;
                }
                // Overwrites the focus ID that GetTarget just set; see SetFocusingViewID.
                this.SetFocusingViewID(target);

                PhotonSingleton<BattleSyncDataManager>.Instance.SetHateIcon(this.photonView.viewID, target.photonView.viewID);
                // Waits for the whole approach and cast; Move can also return without casting.
                yield return this.StartCoroutine(this.Move(target, skill));
                while (!this.actor.CanAction())
                {
                    yield return Waits.Wait;
                }

                // Lowers hate on the target rather than raising it: AddHatePercent negates its
                // argument, so 10 is sent as -10.
                this.AddHatePercent(target, 10);

                // The cooldown length comes from the current state's record. The loop yields once
                // per unit, so an interval of 30 means 30 Waits.Wait yields.
                int interval = this.GetInterval();
                for (int i = 0; i < interval; i++)
                {
                    yield return Waits.Wait;
                }
            }
        }

        protected override Actor GetTarget()
        {
            Actor target = null;
            // The record's target field picks the rule: 0 is the top of this enemy's hate list, 1
            // the ally nearest on the x axis, 2 a random ally. Any other value leaves target null,
            // and AIBehavior retries on the next cycle.
            switch (this.AI[this.actor.Status.State].target)
            {
                case 0:
                    target = PhotonSingleton<BattleSyncDataManager>.Instance.GetHateTop(this.photonView.viewID);
                    if (target != null)
                    {
                        this.actor.FocusingEnemyViewID = target.photonView.viewID;
                    }
                    break;
                case 1:
                    target = PhotonSingleton<BattleSyncDataManager>.Instance.GetAllyActorNearest(this.transform.position.x);
                    if (target != null)
                    {
                        this.actor.FocusingEnemyViewID = target.photonView.viewID;
                    }
                    break;
                case 2:
                    target = PhotonSingleton<BattleSyncDataManager>.Instance.GetRandomAllyActor();
                    if (target != null)
                    {
                        this.actor.FocusingEnemyViewID = target.photonView.viewID;
                    }
                    break;
            }
            // 敵キャラが攻撃するターゲットを決める
            return target;
        }

        protected virtual Skill GetSkill()
        {
            // IDs of the skills that can be cast now; an empty list makes the caller skip this
            // cycle.
            List<int> list = this.actorSkill.GetCanCastSkillIDs(Role.None);
            if (list.Count == 0)
            {
                return null;
            }

            // During the RolanAttack step of the Battle 3 tutorial only skill 1 may be used. If it
            // is not castable, no skill is returned and the enemy waits.
            if (Singleton<BattleTutorialManager>.Instance.IsTutorialBattle3() && Singleton<BattleTutorialManager>.Instance.Battle3State == BattleTutorialManager.TutorialBattle3State.RolanAttack)
            {
                if (!list.Contains(1))
                {
                    return null;
                }
                return Singleton<BattleMasterDataManager>.Instance.EnemySkillDictionary[1];
            }
            else
            {
                // Random.Range with ints excludes the upper bound, so for a list of three IDs the
                // index is 0, 1 or 2, each equally likely.
                int skillID = list[UnityEngine.Random.Range(0, list.Count)];
                return Singleton<BattleMasterDataManager>.Instance.EnemySkillDictionary[skillID];
            }
        }

        /// <summary>
        /// A null target clears both focus IDs. Otherwise the target's view ID goes into exactly
        /// one field, FocusingEnemyViewID for an Ally-type target and FocusingAllyViewID for any
        /// other type, and the other field is zeroed.
        /// </summary>
        protected override void SetFocusingViewID(Actor target)
        {
            if (target == null)
            {
                this.actor.FocusingAllyViewID = 0;
                this.actor.FocusingEnemyViewID = 0;
                return;
            }
            if (target.Status.ActorType != ActorType.Ally)
            {
                this.actor.FocusingAllyViewID = target.photonView.viewID;
                this.actor.FocusingEnemyViewID = 0;
                return;
            }
            this.actor.FocusingAllyViewID = 0;
            this.actor.FocusingEnemyViewID = target.photonView.viewID;
        }

        protected override IEnumerator Move(Actor target, Skill skill)
        {
            // Both range limits come from the skill and are passed through
            // BattleModulus.GetSkillRange with the actor's unit size.
            this.minRange = skill.Root.MinRange;
            this.maxRange = skill.Root.MaxRange;
            this.minRange = BattleModulus.GetSkillRange(this.minRange, this.actor.UnitSize);
            this.maxRange = BattleModulus.GetSkillRange(this.maxRange, this.actor.UnitSize);

            Transform targetTransform = target.transform;
            int moveTime = 0;

            // Distance is measured on the x axis only: to the decoy point when one is set,
            // otherwise to the target.
            float distance = this.actor.IsDecoyTarget
                ? Mathf.Abs(this.actor.DecoyTarget.x - this.transform.position.x)
                : Mathf.Abs(targetTransform.position.x - this.transform.position.x);
            // Example: with ranges 100 to 300, a distance of 50 sets isMinUnder (back off), 350
            // sets isMaxOver (close in), and 200 sets neither, so no walking happens.
            bool isMinUnder = distance < this.minRange;
            bool isMaxOver = this.maxRange < distance;

            int roomrunTime = 0;
            float oldPosX = 0;
            // A walled actor that is too close has nowhere to back off to, so it skips all turning
            // and walking and only faces the point below.
            if (!this.actor.IsWalled || !isMinUnder)
            {
                if (this.actor.IsDecoyTarget)
                {
                    // When too close, the actor turns if it is facing toward the point, so running
                    // moves it away. When not too close, it turns if it is facing away, so running
                    // moves it toward the point.
                    if (isMinUnder &&
                            ((this.actor.DecoyTarget.x < this.transform.position.x && this.actor.IsFacingLeft()) ||
                            (this.transform.position.x < this.actor.DecoyTarget.x && !this.actor.IsFacingLeft())))
                    {
                        this.actor.Flip(true);
                    }

                    if (!isMinUnder &&
                            ((this.actor.DecoyTarget.x < this.transform.position.x && !this.actor.IsFacingLeft()) ||
                            (this.transform.position.x < this.actor.DecoyTarget.x && this.actor.IsFacingLeft())))
                    {
                        this.actor.Flip(true);
                    }
                }
                else
                {
                    if (isMinUnder &&
                            ((targetTransform.position.x < this.transform.position.x && this.actor.IsFacingLeft()) ||
                            (this.transform.position.x < targetTransform.position.x && !this.actor.IsFacingLeft())))
                    {
                        this.actor.Flip(true);
                    }

                    if (!isMinUnder &&
                            ((targetTransform.position.x < this.transform.position.x && !this.actor.IsFacingLeft()) ||
                            (this.transform.position.x < targetTransform.position.x && this.actor.IsFacingLeft())))
                    {
                        this.actor.Flip(true);
                    }
                }
                // Inside the loop each flag is only ever cleared, never set again, so the walk
                // ends once the actor crosses into range from the side it started on, or when a
                // break fires.
                while (isMinUnder || isMaxOver)
                {
                    if (!this.actor.CanMove() || targetTransform == null)
                    {
                        break;
                    }
                    // Backing off stops when the actor is walled or the slider reports a walled
                    // overlap.
                    if ((this.actor.IsWalled || this.actor.Slider.IsWalledOverlappingActor) && isMinUnder)
                    {
                        break;
                    }

                    this.actor.Run();
                    yield return Waits.Wait;

                    const int MOVE_TIME_LIMIT = 150;

                    const int PER_TEN = 10;
                    moveTime++;
                    // After 150 steps the enemy gives up: hate on the target drops by 20 and the
                    // coroutine ends without casting.
                    if (moveTime > MOVE_TIME_LIMIT)
                    {
                        this.AddHatePercent(target, 20);
                        yield break;
                    }

                    // Counts steps where x did not change since the previous step. The count is
                    // never reset, so the eleventh such step in total ends the walk, and the code
                    // then falls through to facing and casting.
                    if (oldPosX == transform.position.x)
                    {
                        roomrunTime++;

                        if (roomrunTime > PER_TEN)
                        {
                            break;
                        }
                    }
                    oldPosX = transform.position.x;

                    if (targetTransform == null)
                    {
                        break;
                    }
                    // Only the decoy path re-checks facing while walking; with a real target, the
                    // direction chosen before the loop is kept.
                    if (this.actor.IsDecoyTarget)
                    {
                        distance = Mathf.Abs(this.actor.DecoyTarget.x - this.transform.position.x);

                        if ((isMinUnder &&
                                ((this.actor.DecoyTarget.x < this.transform.position.x && this.actor.IsFacingLeft()) ||
                                (this.transform.position.x < this.actor.DecoyTarget.x && !this.actor.IsFacingLeft()))) ||
                            (!isMinUnder &&
                                ((this.actor.DecoyTarget.x < this.transform.position.x && !this.actor.IsFacingLeft()) ||
                                (this.transform.position.x < this.actor.DecoyTarget.x && this.actor.IsFacingLeft()))))
                        {
                            this.actor.Flip(true);
                        }
                    }
                    else
                    {
                        distance = Mathf.Abs(targetTransform.position.x - this.transform.position.x);
                    }

                    if (isMinUnder)
                    {
                        isMinUnder = distance < this.minRange;
                    }
                    if (isMaxOver)
                    {
                        isMaxOver = this.maxRange < distance;
                    }
                }
            }

            // Before casting, the actor faces the point, however the walk ended.
            if (this.actor.IsDecoyTarget)
            {
                if ((this.actor.DecoyTarget.x < this.transform.position.x && !this.actor.IsFacingLeft()) ||
                    (this.transform.position.x < this.actor.DecoyTarget.x && this.actor.IsFacingLeft()))
                {
                    this.actor.Flip(true);
                }
            }
            else if (targetTransform != null)
            {
                if ((targetTransform.position.x < this.transform.position.x && !this.actor.IsFacingLeft()) ||
                    (this.transform.position.x < targetTransform.position.x && this.actor.IsFacingLeft()))
                {
                    this.actor.Flip(true);
                }
            }

            // If the actor cannot act now, the skill is dropped; AIBehavior then waits for
            // CanAction itself.
            if (!this.actor.CanAction())
            {
                yield break;
            }

            setDecoy = false;
            this.actor.Action(skill);
        }

        protected void AddHatePercent(Actor target, int percent)
        {
            if (target == null)
            {
                return;
            }
            // The percent is negated before it is sent, so callers pass positive amounts to lower
            // the value for this enemy and target pair.
            PhotonSingleton<BattleSyncDataManager>.Instance.AddHatePercent(this.photonView.viewID, target.photonView.viewID, percent * -1);
        }

        protected override int GetInterval()
        {
            // Copies the current state's min and max attack frame values into the base fields, so
            // the base computes the interval from the Normal, Dying or Rage settings.
            this.minActionInterval = this.CurrentAI.min_atkflame;
            this.maxActionInterval = this.CurrentAI.max_atkflame;
            return base.GetInterval();
        }

        protected void SendAITargetViewID(int viewID)
        {
            // PhotonTargets.All delivers the call to every client, this one included.
            this.photonView.RPC("SendAITargetViewIDRPC", PhotonTargets.All, new object[]{
                viewID
            });
        }

        [PunRPC]
        protected virtual void SendAITargetViewIDRPC(int viewID)
        {
        }

        protected virtual void EnableHitCounter()
        {
        }
    }
}
