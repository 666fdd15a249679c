/*
 * Runs a rare enemy that sleeps until an ally comes near, then alternates at random between
 * attacking and running away. Setup fixes the surprise and retreat skills from the castable list.
 * CheckDistance wakes the enemy and casts the surprise skill, and the view-ID RPC re-rolls the
 * state and shares the ally to flee from on every client. Once Retreat starts, the enemy keeps
 * running and turning at walls, while Countdown casts the retreat skill and calls Escape after 10
 * seconds.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Battle;

namespace Battle
{
    public class RareEnemyAI : EnemyActorAI
    {
        protected enum AIState
        {
            Sleep,
            Attack,
            Retreat,
        }

        /// <summary>
        /// Starts as Sleep, the enum's default value.
        /// </summary>
        protected RareEnemyAI.AIState state;
        protected Actor retreatTarget;

        /// <summary>
        /// Wake-up distance on the x axis, passed through GetSkillRange with unit size 1.
        /// </summary>
        static protected float awakeDistance = 600;
        int surpriseSkillID;    //びっくり
        int retreatSkillID;     //逃げスキル

        /// <summary>
        /// True until the first awake cycle, so the state chosen on waking is used once before any
        /// re-roll.
        /// </summary>
        bool isFirstAction = true;

        /// <summary>
        /// Set to false for one second after a turn at a wall; see WaitWallCheck.
        /// </summary>
        bool canWallCheck = true;

        public override void Setup(int unitID)
        {
            base.Setup(unitID);
            // Positions 0 and 2 of the castable list are taken, so at least three skills must be
            // castable at Setup, or the index throws.
            this.surpriseSkillID = actorSkill.GetCanCastSkillIDs(Role.None)[0];
            this.retreatSkillID = actorSkill.GetCanCastSkillIDs(Role.None)[2];
        }

        protected override IEnumerator AIBehavior()
        {
            while (this.actor.Status.IsAlive)
            {
                if (!this.CanAIBehave())
                {
                    yield return Waits.Wait;
                    continue;
                }
                yield return Waits.Wait;

                if (Singleton<BattleConfig>.Instance.DisableEnemyAI)
                {
                    yield break;
                }

                // Idle
                this.actor.Idle(true);

                // Does something only while asleep: a nearby ally wakes the enemy.
                this.CheckDistance();

                if (this.state == RareEnemyAI.AIState.Sleep)
                {
                    continue;
                }
                else
                {
                    if (!this.isFirstAction)
                    {
                        this.ChangeState();
                    }
                    this.isFirstAction = false;
                }

                if (this.state == RareEnemyAI.AIState.Retreat)
                {
                    // Retreat has no exit condition, so once it is entered the loop stays here.
                    yield return this.StartCoroutine(this.Retreat());
                }

                if (this.state == RareEnemyAI.AIState.Attack)
                {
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
                    this.SetFocusingViewID(target);

                    yield return this.StartCoroutine(this.Move(target, skill));
                    while (!this.actor.CanAction())
                    {
                        yield return Waits.Wait;
                    }

                    int interval = this.GetInterval();
                    for (int i = 0; i < interval; i++)
                    {
                        yield return Waits.Wait;
                    }
                }
            }
        }

        protected void CheckDistance()
        {
            //起きてないなら他の味方との距離を取る
            if (this.state != RareEnemyAI.AIState.Sleep)
            {
                return;
            }

            Actor actor = PhotonSingleton<BattleSyncDataManager>.Instance.GetAllyActorNearest(this.transform.position.x);
            if (actor == null)
            {
                return;
            }

            float distance = Mathf.Abs(actor.transform.position.x - this.transform.position.x);
            // The enemy wakes when the ally nearest on x is closer than the scaled awake distance,
            // and it casts the surprise skill at once.
            if (distance < BattleModulus.GetSkillRange(awakeDistance, 1))
            {
                this.state = RareEnemyAI.AIState.Retreat;
                this.retreatTarget = actor;
                this.SendAITargetViewID(this.retreatTarget.photonView.viewID);
                this.actor.Action(Singleton<BattleMasterDataManager>.Instance.EnemySkillDictionary[surpriseSkillID]);
            }
        }

        [PunRPC]
        protected override void SendAITargetViewIDRPC(int viewID)
        {
            // Runs on every client: re-rolls the state 50/50 and resolves the ally to flee from by
            // its view ID.
            this.ChangeState();
            this.retreatTarget = PhotonSingleton<BattleSyncDataManager>.Instance.GetAllyActor(viewID);
        }

        protected IEnumerator Retreat()
        {
            while (!this.actor.CanAction())
            {
                yield return Waits.Wait;
            }

            this.StartCoroutine(Countdown());
            // The enemy runs away from the target, so when it is left of the target it runs left.
            // Example: own x of 100 and target x of 400 give isRunLeft true.
            bool isRunLeft = this.transform.position.x < retreatTarget.transform.position.x;
            this.canWallCheck = true;
            while (true)
            {
                if (isRunLeft) { this.actor.FaceLeft(true); }
                else { this.actor.FaceRight(true); }

                this.actor.Run();

                yield return Waits.Wait;

                // Turning at a wall starts a one-second lockout, so the enemy, still touching the
                // wall right after turning, does not flip back on the next step.
                if (this.actor.IsWalled && this.canWallCheck)
                {
                    this.StartCoroutine(WaitWallCheck());
                    isRunLeft = !isRunLeft;
                }
            }
        }
        
        protected IEnumerator WaitWallCheck()
        {
            //一回反転したら、一定時間は次の反転を起こさないように
            this.canWallCheck = false;
            yield return new WaitForSeconds(1);
            this.canWallCheck = true;
        }

        protected IEnumerator Countdown()
        {
            this.actor.AnimationEventController.CountdownRetreat();

            // WaitForSeconds uses scaled game time.
            yield return new WaitForSeconds(10);

            this.Escape();

            // The escape skill is cast first; Escape on the actor runs once the actor can act
            // again.
            while (!this.actor.CanAction())
            {
                yield return Waits.Wait;
            }

            this.actor.Escape();
        }

        protected void Escape()
        {
            actor.Action(Singleton<BattleMasterDataManager>.Instance.EnemySkillDictionary[retreatSkillID]);
        }

        protected void ChangeState()
        {
            // Random.value lies in [0, 1], so Attack and Retreat each come up about half the time.
            this.state = (UnityEngine.Random.value < 0.5f) ? AIState.Attack : AIState.Retreat;
        }

        protected override Skill GetSkill()
        {
            List<int> ids = this.actorSkill.GetCanCastSkillIDs(Role.None);
            // List.Remove drops the first matching entry and does nothing when the ID is absent;
            // these two calls take the surprise and retreat IDs out of the pool for the random
            // pick.
            ids.Remove(surpriseSkillID);
            ids.Remove(retreatSkillID);

            if (ids.Count == 0)
            {
                return null;
            }

            int skillID = ids[UnityEngine.Random.Range(0, ids.Count)];
            return Singleton<BattleMasterDataManager>.Instance.EnemySkillDictionary[skillID];
        }
    }
}
