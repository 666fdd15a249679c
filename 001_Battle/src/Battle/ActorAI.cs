/*
 * Base battle AI for a networked actor. StartAI restarts the AIBehavior coroutine, which
 * subclasses override along with CanAIBehave, GetTarget, Move and Action; the base versions return
 * nothing useful or yield once. SetActor must run before Hit, OverwriteTarget or ResetDecoyTarget,
 * because they use the stored actor. Defence hit counts and the decoy-target flag are sent to all
 * clients through Photon RPCs, so every copy of the actor gets the sender's values.
 */
using System.Collections;
using UnityEngine;

namespace Battle
{
	public class ActorAI : Photon.MonoBehaviour
    {
        protected Actor actor;
        protected ActorSkill actorSkill;
        protected int minActionInterval;
        protected int maxActionInterval;
        protected float minRange;
        protected float maxRange;
        protected bool isDecoyTarget;
        protected bool setDecoy;
        protected int decoyInstanceID;
        protected int decoyID;
        /// <summary>
        /// Backing field for HitCount, which its setter keeps between 0 and 100.
        /// </summary>
        private int hitCount;
        private TurretObjController turret;

        public int HitCount
        {
            get
            {
                return this.hitCount;
            }
            set
            {
                this.hitCount = value;
                // Clamps the stored value: setting 150 stores 100, and setting -5 stores 0.
                if (100 < this.hitCount)
                    this.hitCount = 100;
                else if (this.hitCount < 0)
                    this.hitCount = 0;
            }
        }

        public MonsterAiBaseDataModel BaseAI { get; protected set; }

        public void SetActor(Actor actor)
        {
            this.actor = actor;
        }

        public virtual void Setup(int unitID)
        {
            this.actorSkill = this.GetComponent<ActorSkill>();
        }

        public void StartAI()
        {
            // Unity's overloaded equality makes this true for a destroyed component, so a late
            // call does nothing.
            if (this == null)
                return;
            // Stopping first means repeated StartAI calls leave at most one AIBehavior running.
            this.StopAI();
            // During the second tutorial battle, the AI stays stopped until the tutorial reaches
            // its free-battle state.
            if (Singleton<BattleTutorialManager>.Instance.IsTutorialBattle2() && Singleton<BattleTutorialManager>.Instance.Battle2State != BattleTutorialManager.TutorialBattle2State.FreeBattle)
                return;
            if (this.gameObject.GetActive())
                this.StartCoroutine("AIBehavior");
        }

        public void StopAI()
        {
            this.StopAllCoroutines();
        }

        protected virtual bool CanAIBehave()
        {
            return false;
        }

        protected virtual IEnumerator AIBehavior()
        {
            yield return 0;
        }

        protected virtual Actor GetTarget()
        {
            return (Actor)null;
        }

        protected virtual void SetFocusingViewID(Actor target)
        {
        }

        protected virtual IEnumerator Move(Actor target, Skill skill)
        {
            yield return 0;
        }

        protected virtual int GetInterval()
        {
            // Integer Random.Range excludes the upper bound, so limits of 2 and 5 give 2, 3 or 4.
            return Random.Range(this.minActionInterval, this.maxActionInterval);
        }

        protected virtual IEnumerator Action(Skill skill)
        {
            yield return 0;
        }

        public virtual void Hit()
        {
            // Only hits taken while defending are counted.
            if (!this.actor.IsDefensing)
                return;
            // Adds the current defence stack to the running total and sends the total to every
            // client, including this one, as a short.
            this.actor.HitCountInDefence += this.actor.AnimationEventController.DefenseCountStack;
            this.photonView.RPC("DefenserHitRPC", PhotonTargets.All, (short)this.actor.HitCountInDefence);
        }

        [PunRPC]
        protected virtual void DefenserHitRPC(short defenseHitCount)
        {
            // Ignores the RPC while no actor has been set.
            if (this.actor == null)
                return;
            this.actor.HitCountInDefence = (int)defenseHitCount;
        }

        public virtual void OverwriteTarget(Transform target)
        {
            // Accepts only a non-null target while setDecoy is on, and only if it carries a
            // TurretObjController and is not already the current decoy object.
            if (!(target != null) || !this.setDecoy || (this.decoyInstanceID == target.gameObject.GetInstanceID() || target.gameObject.GetComponent<TurretObjController>() == null))
                return;
            this.turret = target.gameObject.GetComponent<TurretObjController>();
            // Once a decoy is held, a turret with a lower id does not replace it. With a current
            // decoyID of 5, a turret with id 3 is ignored and one with id 7 takes over.
            if (this.decoyID != 0 && this.turret.GetTottleTurretID() < this.decoyID)
                return;
            // The position goes to the actor and to its synchronizer, so the decoy point is
            // shared.
            this.actor.DecoyTarget = target.transform.position;
            this.actor.Synchronizer.SetDecoyPosition(this.actor.DecoyTarget);
            this.decoyInstanceID = target.gameObject.GetInstanceID();
            this.decoyID = this.turret.GetTottleTurretID();
            // The RPC is sent only when the actor first switches into decoy mode. Later turret
            // changes only move the decoy position.
            if (this.isDecoyTarget)
                return;
            this.isDecoyTarget = true;
            this.photonView.RPC("SetDecoyTargetRPC", PhotonTargets.All, this.isDecoyTarget);
        }

        public virtual void ResetDecoyTarget()
        {
            // Runs only while setDecoy is false and then sets it, so back-to-back calls reset
            // once. It clears the stored ids so the next OverwriteTarget accepts any turret.
            if (this.setDecoy)
                return;
            this.setDecoy = true;
            this.isDecoyTarget = false;
            this.actor.IsDecoyTarget = false;
            this.decoyInstanceID = 0;
            this.decoyID = 0;
            this.photonView.RPC("SetDecoyTargetRPC", PhotonTargets.All, this.isDecoyTarget);
        }

        public virtual void ResetHitCount()
        {
        }

        [PunRPC]
        protected void SetDecoyTargetRPC(bool isTarget)
        {
            this.actor.IsDecoyTarget = isTarget;
        }
	}
}
