/*
 * Runs a timed buff on an actor. Begin caches the actor and its status, then runs the BeginReflect
 * and ChangeColor hooks. It queues an entry effect and starts a countdown that calls Reflect once
 * per tick (one tick per Waits.Wait) and finally Clear. Overwrite refreshes an active buff's value
 * and time, and replays the entry effect only when the new value is stronger. The entry effect
 * shows a number built from buffValue and then gives way to a looping effect, which the countdown
 * hides while InBattle is false or InUlt is true. Clear undoes the status entry, colour and
 * effects, then destroys the component itself.
 */
using System.Collections;
using UnityEngine;

namespace Battle
{
    public class BaseStatusChange : MonoBehaviourCustom
    {
        protected Actor actor;

        /// <summary>
        /// Copied from actor.Status in Begin and used by Clear to remove the status entry.
        /// </summary>
        protected ActorStatus status;

        protected StatusChanges statusChangeType;

        /// <summary>
        /// Looping effect that is spawned once the entry effect ends and is hidden while the
        /// countdown is paused.
        /// </summary>
        protected GameObject effect;

        /// <summary>
        /// Entry effect, also stored in BuffInEffectQueue under the actor.
        /// </summary>
        protected GameObject inEffect;

        [SerializeField]
        protected int buffValue;

        [SerializeField]
        protected int remainBuffTime;

        /// <summary>
        /// Non-null only while the countdown runs. Begin and Overwrite check it so that a second
        /// countdown is never started.
        /// </summary>
        private IEnumerator beginStatusChangeCoroutine;

        public int AbilityBuffEnchantID;

        public void Begin(Actor actor, StatusChanges statusChangeType, int time, int buffValue)
        {
            this.actor = actor;
            status = actor.Status;
            this.statusChangeType = statusChangeType;
            this.buffValue = buffValue;
            BeginReflect();
            ChangeColor();
            // Non-ally actors get no entry effect for Shield or Rage; every other combination gets
            // one.
            if (actor.Status.ActorType == ActorType.Ally || statusChangeType != StatusChanges.Shield && statusChangeType != StatusChanges.Rage)
            {
                Singleton<BattleEffectManager>.Instance.BuffInAnimaQueue.Add(this.actor, InstantiateEffect());
            }
            // Sound plays only for durations over 3 ticks, so time 3 is silent.
            if (3 < time)
            {
                Singleton<CriSoundManager>.Instance.PlayBuffSE(statusChangeType, base.gameObject);
            }
            // If a countdown is already running, time is ignored here and remainBuffTime keeps its
            // current value.
            if (beginStatusChangeCoroutine == null)
            {
                beginStatusChangeCoroutine = BeginStatusChangeCoroutine(time);
                StartCoroutine(beginStatusChangeCoroutine);
            }
        }

        protected virtual void BeginReflect()
        {
        }

        protected virtual void ChangeColor()
        {
        }

        protected IEnumerator InstantiateEffect()
        {
            // Unity null check that stops if this component was destroyed before the queued
            // coroutine ran.
            if (this != null)
            {
                // Keeps one entry effect per actor. Any earlier one, including one from another
                // buff on the same actor, is destroyed and replaced.
                if (Singleton<BattleEffectManager>.Instance.BuffInEffectQueue.ContainsKey(actor))
                {
                    if (Singleton<BattleEffectManager>.Instance.BuffInEffectQueue[actor] != null)
                    {
                        Destroy(Singleton<BattleEffectManager>.Instance.BuffInEffectQueue[actor]);
                    }
                    inEffect = Singleton<BattleEffectManager>.Instance.PlayBuffInEffect(statusChangeType, actor);
                    Singleton<BattleEffectManager>.Instance.BuffInEffectQueue[actor] = inEffect;
                }
                else
                {
                    inEffect = Singleton<BattleEffectManager>.Instance.PlayBuffInEffect(statusChangeType, actor);
                    Singleton<BattleEffectManager>.Instance.BuffInEffectQueue.Add(actor, inEffect);
                }
                // Must follow the queue update, because SetDigits reads the effect back from
                // BuffInEffectQueue.
                SetDigits();
                yield return new WaitForSeconds(1f);
                // Checked again because Clear may have destroyed this component during the
                // one-second wait.
                if (this != null)
                {
                    if (inEffect != null)
                    {
                        Destroy(inEffect);
                    }
                    if (effect != null)
                    {
                        Destroy(effect);
                    }
                    // Any previous loop effect of this instance is destroyed first, so at most one
                    // exists per buff.
                    effect = Singleton<BattleEffectManager>.Instance.PlayBuffLoopEffect(statusChangeType, actor);
                }
            }
        }

        /// <summary>
        /// Writes up to two digit sprites into the master/digit_01 and master/digit_02 children of
        /// the actor's entry effect. Effects without a master child are left untouched.
        /// </summary>
        private void SetDigits()
        {
            if (Singleton<BattleEffectManager>.Instance.BuffInEffectQueue[actor] == null)
            {
                return;
            }
            if (Singleton<BattleEffectManager>.Instance.BuffInEffectQueue[actor].transform.Find("master") != null)
            {
                Transform onesDigit = Singleton<BattleEffectManager>.Instance.BuffInEffectQueue[actor].transform.Find("master/digit_01");
                if (onesDigit == null)
                {
                    return;
                }
                string onesText;
                // Haste and CutDamage display 100 - buffValue, so buffValue 80 is read from the
                // string "20".
                if (statusChangeType == StatusChanges.Haste || statusChangeType == StatusChanges.CutDamage)
                {
                    onesText = (100 - buffValue).ToString().End();
                }
                else
                {
                    onesText = buffValue.ToString().End();
                }
                int onesValue = 0;
                // A failed parse leaves that digit unchanged; a parsed value is used as the index
                // into BuffDigits.
                if (int.TryParse(onesText, out onesValue))
                {
                    onesDigit.GetComponent<SpriteRenderer>().sprite = Singleton<BattleEffectManager>.Instance.BuffDigits[onesValue];
                    onesDigit.GetComponent<Renderer>().material.SetTexture("_MainTex", Singleton<BattleEffectManager>.Instance.BuffDigitsColor);
                    onesDigit.GetComponent<Renderer>().material.SetTexture("_AlphaTex", Singleton<BattleEffectManager>.Instance.BuffDigitsAlpha);
                }
                string leadingText;
                if (statusChangeType == StatusChanges.Haste || statusChangeType == StatusChanges.CutDamage)
                {
                    leadingText = (100 - buffValue).ToString().First();
                }
                else if (100 <= buffValue)
                {
                    leadingText = (buffValue - 100).ToString().First();
                }
                else
                {
                    leadingText = buffValue.ToString().First();
                }
                int leadingValue = 0;
                if (int.TryParse(leadingText, out leadingValue))
                {
                    Transform leadingDigit = Singleton<BattleEffectManager>.Instance.BuffInEffectQueue[actor].transform.Find("master/digit_02");
                    leadingDigit.GetComponent<SpriteRenderer>().sprite = Singleton<BattleEffectManager>.Instance.BuffDigits[leadingValue];
                    leadingDigit.GetComponent<Renderer>().material.SetTexture("_MainTex", Singleton<BattleEffectManager>.Instance.BuffDigitsColor);
                    leadingDigit.GetComponent<Renderer>().material.SetTexture("_AlphaTex", Singleton<BattleEffectManager>.Instance.BuffDigitsAlpha);
                }
            }
        }

        /// <summary>
        /// Refreshes an active buff. Here "larger" means stronger, and for Haste, CutDamage and
        /// CastBoost the smaller number is the stronger one.
        /// </summary>
        public void Overwrite(int time, int buffValue)
        {
            bool isBuffValueLarged;
            if (statusChangeType == StatusChanges.Haste || statusChangeType == StatusChanges.CutDamage || statusChangeType == StatusChanges.CastBoost)
            {
                isBuffValueLarged = buffValue < this.buffValue;
            }
            else
            {
                isBuffValueLarged = this.buffValue < buffValue;
            }
            // Rage always keeps the longer of the remaining and new time. Other types keep it only
            // when the value is unchanged: with 300 remaining and a new time of 200, the same
            // value gives 300 and a different value gives 200.
            if (statusChangeType == StatusChanges.Rage && GetRemainBuffTime() > time)
            {
                time = GetRemainBuffTime();
            }
            else if (statusChangeType != StatusChanges.Rage && buffValue == this.buffValue && GetRemainBuffTime() > time)
            {
                time = GetRemainBuffTime();
            }
            // Stored even when weaker, so a weaker overwrite lowers the buff without replaying the
            // effect.
            this.buffValue = buffValue;
            if (isBuffValueLarged)
            {
                Singleton<BattleEffectManager>.Instance.BuffInAnimaQueue.Add(actor, InstantiateEffect());
                // Unlike in Begin, this sound plays whatever the time is.
                Singleton<CriSoundManager>.Instance.PlayBuffSE(statusChangeType, base.gameObject);
            }
            if (beginStatusChangeCoroutine == null)
            {
                beginStatusChangeCoroutine = BeginStatusChangeCoroutine(time);
                StartCoroutine(beginStatusChangeCoroutine);
            }
            else
            {
                // The running loop reads remainBuffTime on its next pass, so assigning it here
                // resets the countdown in place.
                remainBuffTime = time;
            }
        }

        /// <summary>
        /// Reflect runs once per counted tick, so time 3 calls it three times. A time of 0 or less
        /// skips straight to Clear.
        /// </summary>
        protected IEnumerator BeginStatusChangeCoroutine(int time)
        {
            remainBuffTime = time;
            while (remainBuffTime > 0)
            {
                // While InBattle is false or InUlt is true, no ticks are counted and the loop
                // effect is hidden.
                while (!PhotonSingleton<BattleManager>.Instance.InBattle || PhotonSingleton<BattleManager>.Instance.InUlt)
                {
                    if (effect != null && effect.GetActive())
                    {
                        effect.SetActive(false);
                    }
                    yield return Waits.Wait;
                }
                if (effect != null && !effect.GetActive())
                {
                    effect.SetActive(true);
                }
                yield return Waits.Wait;
                Reflect();
                remainBuffTime--;
            }
            // Reset before Clear so the field never refers to a finished countdown.
            beginStatusChangeCoroutine = null;
            Clear(true);
        }

        protected virtual void Reflect()
        {
        }

        /// <summary>
        /// Passing false skips ClearStatusChange, so only the colour, the effects and this
        /// component are removed.
        /// </summary>
        public virtual void Clear(bool isTimeOver = true)
        {
            // Stops the countdown and every other coroutine running on this component.
            StopAllCoroutines();
            if (isTimeOver)
            {
                status.ClearStatusChange(statusChangeType, false);
            }
            actor.Effects.ResetColor();
            if (inEffect != null)
            {
                Destroy(inEffect);
            }
            if (effect != null)
            {
                Destroy(effect);
            }
            // Destroys only this component; its GameObject remains.
            Destroy(this);
        }

        /// <summary>
        /// Subclasses override these checks to block actions.
        /// </summary>
        public virtual bool CanMove()
        {
            return true;
        }

        public virtual bool CanAttack()
        {
            return true;
        }

        public StatusChanges GetStatusChanges()
        {
            return statusChangeType;
        }

        public int GetBuffValue()
        {
            return buffValue;
        }

        public int GetRemainBuffTime()
        {
            return remainBuffTime;
        }
    }
}
