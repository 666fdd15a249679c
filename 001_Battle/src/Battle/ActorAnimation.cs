/*
 * Plays a battle actor's legacy Animation clips and keeps them matched across Photon clients.
 * Public entry points choose an animation and send it as an RPC. The RPC handlers then update the
 * current animation state, play voices, sounds and effects, and start the clip through PlayActual.
 * Knock-down and get-up go through the Raise RPC sent to the master client, whose RaiseCoroutine
 * waits out airborne, ult and Haritsuke states before it broadcasts the get-up animation or calls
 * the actor's Die. Job skills, aiming and casting run as coroutines, many started and stopped by
 * name, so StopAllCoroutines in Action, Ult, Cast and on damage cancels any of them in flight.
 */
using System.Collections;
using UnityEngine;

namespace Battle
{
    public class ActorAnimation : Photon.MonoBehaviour
    {
        /// <summary>
        /// Supplies status, skill, movement and effect state. SetActor must run before SetAnimation
        /// and before any other member, because nearly every method reads it without a null check.
        /// </summary>
        private Actor actor;

        /// <summary>
        /// Taken from the actor's model by SetAnimation. The RPC handlers return early while it is
        /// null, but PlayActual, Ult and the coroutines index it directly.
        /// </summary>
        private Animation myAnimation;

        /// <summary>
        /// SerializeField shows it in the Inspector. It is written by the RPC handlers and Ult, and
        /// read by Play to skip repeats and by RaiseCoroutine to choose between get-up animations.
        /// </summary>
        [SerializeField]
        private UnitAnimName currentAnimName;

        /// <summary>
        /// Holds the clip name for skill, branch and cast animations. PlayRPC clears it to empty.
        /// Charge, SetAnimSpeed and HaritsukeAnimCoroutine use it instead of the enum name while an
        /// Action is current.
        /// </summary>
        [SerializeField]
        private string currentSkillAnimName;

        /// <summary>
        /// Speed that GetAnimationSpeed returned at the last PlayActual. WaitForStops sets the clip
        /// back to this value after a hitstop or charge freeze.
        /// </summary>
        private float currentAnimationSpeed;

        /// <summary>
        /// Effect object for the cast in, loop or out phase. Each phase unregisters and destroys
        /// the previous object before it stores the new one.
        /// </summary>
        private GameObject castEffect;

        /// <summary>
        /// Counted by ActiveCastEffect and removed by CancelCastRPC together with castEffect.
        /// </summary>
        public GameObject UniqueCastEffect;

        /// <summary>
        /// Front tornado effect. It is replaced at the Warrior in and out clips and removed during
        /// the loop clip.
        /// </summary>
        private GameObject tornadoEffect;

        /// <summary>
        /// Back tornado effect. It is created at the Warrior in clip and removed only by
        /// DestroyTornadoEffect.
        /// </summary>
        private GameObject tornadoBackEffect;

        /// <summary>
        /// Counts downs of non-ally actors on the owning client. GetDownFrames multiplies the
        /// gravity term by it, so each further down before a get-up shortens the next down time.
        /// GroundPassive and GroundDamageOut reset it to zero, and for allies it stays zero.
        /// </summary>
        private int downCount;

        /// <summary>
        /// Number of consecutive checks in CheckRideOnUnitCoroutine during which an airborne ally's
        /// height did not change.
        /// </summary>
        private int rideTime;

        /// <summary>
        /// Number of wait steps the shield button was held in PlayShieldCoroutine, capped at 150.
        /// RecastShield turns it into a recast time.
        /// </summary>
        private int shieldTime;

        /// <summary>
        /// Shield skill whose recast has not been applied yet. RecastShield clears it, so only the
        /// first of several calls applies a recast.
        /// </summary>
        private Skill shieldSkill;

        public UnitAnimName CurrentAnimName
        {
            get { return this.currentAnimName; }
        }

        /// <summary>
        /// Only PlayRPC updates this. It holds the animation that was current before the last
        /// enum-based play, not before skill or cast plays.
        /// </summary>
        public UnitAnimName OldCurrentAnimName { get; private set; }

        public string CurrentSkillAnimName
        {
            get { return this.currentSkillAnimName; }
        }

        /// <summary>
        /// Set by PlayAction. PlayBranchAnimation sends it so that every client builds the same
        /// branch clip name.
        /// </summary>
        public int CurrentSkillID { get; private set; }

        /// <summary>
        /// Set on all clients by StartAimingRPC and cleared by CancelAimingRPC. While it is set,
        /// Idle plays the aiming loop instead of the idle clip, and job-action voices are skipped.
        /// </summary>
        public bool IsAiming { get; private set; }

        /// <summary>
        /// True while the aiming in or out clip plays. ActionCoroutine waits for it to clear before
        /// it returns the actor to idle.
        /// </summary>
        public bool IsSwitchingAiming { get; private set; }

        public void SetActor(Actor actor)
        {
            this.actor = actor;
        }

        public void SetAnimation()
        {
            // Requires SetActor to have run first, because it reads the actor's model transform.
            this.myAnimation = this.actor.ModelTransform.GetComponent<Animation>();
        }
        #region Play Animation
        /// <summary>
        /// Routes each kind of animation to its own RPC so that all clients play it. Skill and cast
        /// IDs travel as shorts. The action RPCs also carry the command history count, which picks
        /// the voice.
        /// </summary>
        private void Play(UnitAnimName animName, int anyAnimID = 0)
        {

            if (animName == UnitAnimName.Action)
            {
                this.photonView.RPC("PlayActionRPC", PhotonTargets.All, (short)anyAnimID, (short)this.actor.Skill.GetCommandHistoryCount());
            }
            else if (animName == UnitAnimName.SpecialAction)
            {
                this.photonView.RPC("PlaySpecialActionRPC", PhotonTargets.All, (short)anyAnimID, (short)this.actor.Skill.GetCommandHistoryCount());
            }
            else if (animName == UnitAnimName.JobAction)
            {
                this.photonView.RPC("PlayJobActionRPC", PhotonTargets.All, (short)anyAnimID);
            }
            else if (animName == UnitAnimName.WeaponSkill)
            {
                // The WeaponSkillID offset is removed before the short cast and added back in
                // PlayWeaponSkillRPC. For a skill ID of WeaponSkillID + 3, the value 3 is sent,
                // and the receiver rebuilds WeaponSkillID + 3.
                this.photonView.RPC("PlayWeaponSkillRPC", PhotonTargets.All, (short)(anyAnimID - BattleModulus.WeaponSkillID));
            }
            else if (animName == UnitAnimName.CastIn)
            {
                this.photonView.RPC("PlayCastInRPC", PhotonTargets.All, (short)anyAnimID);
            }
            else if (animName == UnitAnimName.CastLoop)
            {
                this.photonView.RPC("PlayCastLoopRPC", PhotonTargets.All, (short)anyAnimID);
            }
            else
            {
                // A plain animation that is already current is not sent again, so repeated Run or
                // Idle calls do not restart the clip. GroundDamageIn and Fall are exempt, so a new
                // hit or death replays them from the start.
                if (animName != UnitAnimName.GroundDamageIn && animName != UnitAnimName.Fall && this.CurrentAnimName == animName)
                {
                    return;
                }

                // BurstNum travels with the request so that receivers can drop plays issued under
                // an older burst count.
                this.photonView.RPC("PlayRPC", PhotonTargets.All, (short)animName, this.actor.Status.BurstNum);
            }
        }

        /// <summary>
        /// Applies a plain animation on a receiving client. It drops stale or redundant requests,
        /// updates the down count and height for down and get-up clips, records the old and new
        /// names, clears the skill clip name, plays the damage voice and step sounds, and starts
        /// the clip.
        /// </summary>
        [PunRPC]
        private void PlayRPC(short sAnimName, int BurstNum)
        {
            if (this.myAnimation == null)
            {
                return;
            }

            // A request carrying a lower BurstNum than the receiver's is ignored. For example, a
            // play sent at burst 2 that arrives after the actor reached burst 3 does nothing.
            if (BurstNum < this.actor.Status.BurstNum)
            {
                return;
            }

            string animName = ((UnitAnimName) sAnimName).ToString();

            // Ult resets mass, branch index and branch state before its clip plays, in the same
            // way PlayAction does for skills.
            if (sAnimName == (int) UnitAnimName.Ult)
            {
                this.actor.GetMoveClass().SetMass();

                this.actor.BranchID = 0;
                this.actor.ResetBrancFireballObj();
                this.actor.AnimationEventController.InitArbitraryBranchAnimation(0);
            }

            if (sAnimName == (int) UnitAnimName.Down)
            {
                // A living actor that is not in a damage state ignores a Down request. Dead or
                // damaged actors go on.
                if (this.actor.Status.IsAlive && !this.actor.IsDamaging())
                {
                    return;
                }

                // Only the owning client counts downs, and only for non-ally actors. The count
                // that GetDownFrames reads therefore lives on the owner.
                if (this.actor.photonView.isMine && this.actor.Status.ActorType != ActorType.Ally)
                {
                    this.downCount++;
                }

                // Puts the actor at ground height before the down effect is placed at its
                // position.
                this.transform.position = new Vector3(this.transform.position.x, 0, this.transform.position.z);

                Singleton<BattleEffectManager>.Instance.PlayDownEffect(this.transform.position,
                    this.actor.IsFacingLeft());
            }
            else if (sAnimName == (int) UnitAnimName.GroundPassive)
            {
                // A repeated GroundPassive request is dropped here as well as in Play, because
                // UltIdle and ReconnenctAnimation reach PlayRPC without going through Play's
                // check.
                if (this.CurrentAnimName == UnitAnimName.GroundPassive)
                {
                    return;
                }

                this.downCount = 0;

                this.transform.position = new Vector3(this.transform.position.x, 0, this.transform.position.z);
            }
            else if (sAnimName == (int) UnitAnimName.GroundDamageOut)
            {
                if (this.CurrentAnimName == UnitAnimName.GroundDamageOut)
                {
                    return;
                }

                this.downCount = 0;
            }

            // The previous name is saved before the new one is written. The skill clip name is
            // cleared so that Charge and the Action-aware speed setters stop targeting a skill
            // clip.
            this.OldCurrentAnimName = this.CurrentAnimName;
            this.currentAnimName = (UnitAnimName) sAnimName;
            this.currentSkillAnimName = string.Empty;

            // Runs after the name change, because PlayDamageVoice reads the new CurrentAnimName.
            this.PlayDamageVoice();

            if (this.CurrentAnimName == UnitAnimName.Step)
            {
                Singleton<CriSoundManager>.Instance.PlayBattleOtherSE(CriSoundModel.BattleOtherSE.Dash, this.gameObject);
            }
            else if (this.CurrentAnimName == UnitAnimName.Backstep)
            {
                Singleton<CriSoundManager>.Instance.PlayBattleOtherSE(CriSoundModel.BattleOtherSE.BackStep, this.gameObject);
            }

            this.PlayActual(animName);
        }

        /// <summary>
        /// Allies get a voice chosen from the sender's command count, and other actors get a
        /// monster voice keyed by skill ID. PlayActionVoiceRPC is called directly, so the voice
        /// plays as part of this RPC on each receiver without a second network message.
        /// </summary>
        [PunRPC]
        private void PlayActionRPC(short skillID, short commandCount)
        {
            if (this.myAnimation == null)
            {
                return;
            }

            if (this.actor.Status.ActorType == ActorType.Ally)
            {
                this.PlayActionVoiceRPC(commandCount);
            }
            else
            {
                Singleton<CriSoundManager>.Instance.PlayMonsterVoice(this.photonView.viewID, this.actor.Status.UnitID, (int)skillID);
            }

            this.currentAnimName = UnitAnimName.Action;
            this.PlayAction(skillID);
        }

        /// <summary>
        /// Only allies voice special actions; enemies play the clip without a voice.
        /// </summary>
        [PunRPC]
        private void PlaySpecialActionRPC(short skillID, short commandCount)
        {
            if (this.myAnimation == null)
            {
                return;
            }

            if (this.actor.Status.ActorType == ActorType.Ally)
            {
                this.PlaySpecialActionVoiceRPC(commandCount);
            }

            this.currentAnimName = UnitAnimName.SpecialAction;
            this.PlayAction(skillID);
        }

        /// <summary>
        /// Plays a job clip and its effect on a receiving client. The job voice follows only for
        /// allies in battle, outside an ult and not aiming. It is never played for the Warrior loop
        /// or out, Shielder out or Ranger invoke IDs.
        /// </summary>
        [PunRPC]
        private void PlayJobActionRPC(short skillID)
        {
            if (this.myAnimation == null)
            {
                return;
            }

            this.currentAnimName = UnitAnimName.JobAction;
            this.PlayAction(skillID);

            this.PlayUniqueEffect(skillID);

            // PlayUniqueEffect has already run when this exit is taken, so effects still appear
            // outside battle while the voice does not.
            if (!PhotonSingleton<BattleManager>.Instance.InBattle)
            {
                return;
            }

            if (this.actor.Status.ActorType != ActorType.Ally || PhotonSingleton<BattleManager>.Instance.InUlt || this.IsAiming ||
                skillID == BattleModulus.WarriorJobSkillLoopAnimID || skillID == BattleModulus.WarriorJobSkillOutAnimID || skillID == BattleModulus.ShielderJobSkillOutAnimID || skillID == BattleModulus.RangerJobSkillInvokeAnimID)
            {
                return;
            }

            Singleton<CriSoundManager>.Instance.PlayBattleVoice(this.photonView.viewID, this.actor.Status.UnitID,
                CriSoundModel.BattleVoice.JobAction);
        }

        [PunRPC]
        private void PlayWeaponSkillRPC(short skillID)
        {
            if (this.myAnimation == null)
            {
                return;
            }

            // Rebuilds the full weapon skill ID from the offset that Play sent.
            int animNameID = skillID + BattleModulus.WeaponSkillID;
            this.currentAnimName = UnitAnimName.WeaponSkill;
            this.PlayAction(animNameID);

            this.PlayUniqueEffect(animNameID);

            Singleton<CriSoundManager>.Instance.PlayBattleVoice(this.photonView.viewID, this.actor.Status.UnitID, CriSoundModel.BattleVoice.WeaponAction);
        }

        /// <summary>
        /// Shared by the action, special, job and weapon RPCs. It clears branch state so a new
        /// skill starts at branch 0, resolves the clip through GetSkillAnimName, records the clip
        /// and ID, plays the clip, and starts WaitForStops to freeze it during hitstop or charge.
        /// </summary>
        private void PlayAction(int skillID)
        {
            if (this.myAnimation == null)
            {
                return;
            }

            this.actor.BranchID = 0;
            this.actor.ResetBrancFireballObj();
            this.actor.AnimationEventController.InitArbitraryBranchAnimation(0);

            string skillAnimName = skillID.GetSkillAnimName();
            this.currentSkillAnimName = skillAnimName;

            this.CurrentSkillID = skillID;

            this.PlayActual(skillAnimName);

            // Unity cannot start a coroutine on an inactive GameObject, so the freeze watcher is
            // skipped while the object is inactive.
            if (this.gameObject.activeSelf)
            {
                this.StartCoroutine(this.WaitForStops(skillAnimName));
            }
        }

        [PunRPC]
        private void PlayCastInRPC(short castAnimID)
        {
            if (this.myAnimation == null)
            {
                return;
            }

            // Cast clips are named from the cast animation ID rather than from UnitAnimName, so
            // the name is kept in currentSkillAnimName for the speed setters.
            string animName = ComboExtensions.GetCastInAnimName(castAnimID);
            this.currentAnimName = UnitAnimName.CastIn;
            this.currentSkillAnimName = animName;

            Singleton<CriSoundManager>.Instance.PlayBattleOtherSE(CriSoundModel.BattleOtherSE.MagicCast, this.gameObject);

            this.PlayActual(animName);
        }

        [PunRPC]
        private void PlayCastLoopRPC(short castAnimID)
        {
            if (this.myAnimation == null)
            {
                return;
            }

            string animName = ComboExtensions.GetCastLoopAnimName(castAnimID);
            this.currentAnimName = UnitAnimName.CastLoop;
            this.currentSkillAnimName = animName;

            this.PlayActual(animName);
        }

        /// <summary>
        /// Every play first calls MutekiEnd. Rewinding to time 0 makes a repeated play restart the
        /// clip. The speed from GetAnimationSpeed is stored so that WaitForStops can restore it.
        /// </summary>
        private void PlayActual(string animName)
        {
            this.actor.AnimationEventController.MutekiEnd();

            this.myAnimation[animName].time = 0;
            this.currentAnimationSpeed = this.GetAnimationSpeed();
            this.myAnimation[animName].speed = this.currentAnimationSpeed;
            this.myAnimation.Play(animName);
        }

        /// <summary>
        /// Polls once per wait step for as long as the clip plays. While the actor is in hitstop or
        /// charging, the clip speed is held at 0. When both clear, the speed goes back to
        /// currentAnimationSpeed. The second check freezes the clip again within the same step if
        /// either state has returned.
        /// </summary>
        private IEnumerator WaitForStops(string animName)
        {
            while (this.myAnimation.IsPlaying(animName))
            {
                while (this.actor.IsHitstopping || this.actor.IsCharging)
                {
                    this.myAnimation[animName].speed = 0;

                    yield return Waits.Wait;
                }

                this.myAnimation[animName].speed = this.currentAnimationSpeed;

                if (this.actor.IsHitstopping || this.actor.IsCharging)
                {
                    this.myAnimation[animName].speed = 0;
                }

                yield return Waits.Wait;
            }
        }
        #endregion

        #region Play AnimName
        /// <summary>
        /// Plays the pose, then returns to idle when the clip ends unless the actor has Paralysis.
        /// </summary>
        public void GutsPose()
        {
            this.Play(UnitAnimName.GutsPose);
            this.StartCoroutine(this.PlayIdleAfterAnimationFinished());
        }

        public void Idle()
        {
            // Going idle ends a Warrior's tornado on all clients first.
            if (this.actor.Status.Job == Job.Warrior)
            {
                this.StopTornado();
            }

            // An aiming actor's idle is the aiming loop clip.
            if (this.IsAiming)
            {
                this.Play(UnitAnimName.JobAction, BattleModulus.ArcherJobSkillLoopAnimID);
            }
            else
            {
                this.Play(UnitAnimName.Idle);
            }
        }

        /// <summary>
        /// Calls the RPC handlers directly, so this plays only on the local client. It skips Play's
        /// repeat check and sends nothing over the network.
        /// </summary>
        public void UltIdle()
        {
            this.IsSwitchingAiming = false;

            if (this.IsAiming)
            {
                this.PlayJobActionRPC(BattleModulus.ArcherJobSkillLoopAnimID);
            }
            else
            {
                this.PlayRPC((int) UnitAnimName.Ult, this.actor.Status.BurstNum);
            }
        }

        public void Run()
        {
            this.Play(UnitAnimName.Run);
        }

        public void Step()
        {
            this.Play(UnitAnimName.Step);
            this.StartCoroutine(this.PlayIdleAfterAnimationFinished());
        }

        public void Backstep()
        {
            this.Play(UnitAnimName.Backstep);
            this.StartCoroutine(this.PlayIdleAfterAnimationFinished());
        }

        /// <summary>
        /// All running coroutines are stopped first, so a new skill cancels any cast, aiming, job,
        /// get-up or idle-return coroutine still in flight on this client.
        /// </summary>
        public void Action(Skill skill)
        {
            this.StopAllCoroutines();
            this.StartCoroutine(this.ActionCoroutine(skill));
        }

        /// <summary>
        /// The cast-out effect is sent only when the skill has a positive cast animation ID, cast
        /// effect ID and current cast time, and the actor lacks Concentrate. Warrior, Shielder and
        /// Thief job actions hand off to their own routines and end here. Ranger and every other
        /// skill wait for the skill clip and any aiming switch to finish, then go idle.
        /// </summary>
        private IEnumerator ActionCoroutine(Skill skill)
        {
            // キャストエフェクト有りのスキルの場合
            if (0 < skill.Root.CastAnimID && 0 < skill.Root.CastEffectID && 0 < this.actor.CurrentCastTime
                && !this.actor.Status.HasStatusChange(StatusChanges.Concentrate))
            {
                // キャストエフェクトを削除
                this.photonView.RPC("PlayCastOutEffectRPC", PhotonTargets.All, skill.Root.CastEffectID);
            }

            if (skill.ActionType == UnitAnimName.JobAction && skill.Job == Job.Warrior)
            {
                this.PlayTornado();
                yield break;
            }

            if (skill.ActionType == UnitAnimName.JobAction && skill.Job == Job.Shielder)
            {
                this.PlayShield(skill);
                yield break;
            }

            if (skill.ActionType == UnitAnimName.JobAction && skill.Job == Job.Ranger)
            {
                this.PlayRanger();
            }
            else if (skill.ActionType == UnitAnimName.JobAction && skill.Job == Job.Thief)
            {
                this.Dodge();
                yield break;
            }
            else
            {
                this.Play(skill.ActionType, skill.SkillID);
            }

            while (this.myAnimation.IsPlaying(this.CurrentSkillAnimName))
            {
                yield return Waits.Wait;
            }

            // Idle is held back until an aiming in or out clip finishes, so the actor does not go
            // idle in the middle of a switch.
            while (this.IsSwitchingAiming)
            {
                yield return Waits.Wait;
            }

            this.actor.Idle(true);
        }

        /// <summary>
        /// Plays the Ult clip only on this client, at speed 1 whatever GetAnimationSpeed returns,
        /// after stopping every coroutine. Unlike PlayRPC, it leaves mass, branch state and
        /// OldCurrentAnimName untouched.
        /// </summary>
        public void Ult()
        {
            this.StopAllCoroutines();

            string animName = UnitAnimName.Ult.ToString();
            this.currentAnimName = UnitAnimName.Ult;
            this.myAnimation[animName].time = 0;
            this.myAnimation[animName].speed = 1;

            this.myAnimation.Play(animName);
        }
        #endregion

        #region Play BranchAnimation
        /// <summary>
        /// Sends the current skill ID with the branch, so every receiver builds the clip from the
        /// sender's skill even if its own CurrentSkillID differs.
        /// </summary>
        public void PlayBranchAnimation(int branchID)
        {
            this.photonView.RPC("PlayBranchAnimationRPC", PhotonTargets.All, this.CurrentSkillID, (short)branchID);
        }

        /// <summary>
        /// Builds the branch clip name as the skill clip name, an underscore and the branch index;
        /// for example, branch 2 of clip A plays A_2. If GetSkillAnimName returns null, the handler
        /// stops after setting BranchID and leaves currentSkillAnimName null.
        /// </summary>
        [PunRPC]
        private void PlayBranchAnimationRPC(int currentSkillID, short sBranchID)
        {
            // 段数取得
            this.actor.BranchID = sBranchID;
            this.actor.AnimationEventController.InitArbitraryBranchAnimation(0);
            // アクション名
            this.currentSkillAnimName = currentSkillID.GetSkillAnimName();

            if (this.currentSkillAnimName == null)
            {
                return;
            }

            this.currentSkillAnimName = this.CurrentSkillAnimName + "_" + sBranchID;

            this.myAnimation[this.CurrentSkillAnimName].time = 0;
            // Branch clips start at speed 1. After a freeze, WaitForStops sets them to
            // currentAnimationSpeed from the last PlayActual.
            this.myAnimation[this.CurrentSkillAnimName].speed = 1;

            // 段数違うと、Stopする前にエフェクトがオブジェクトプールに保存されないようにする
            this.actor.AnimationEventController.ClearEffect(this.actor.Skill.CurrentSkillEffect);

            // アニメーションを再生
            this.myAnimation.Play(this.CurrentSkillAnimName);

            if (this.gameObject.activeSelf)
            {
                this.StopCoroutine("WaitForStops");
                this.StartCoroutine(this.WaitForStops(this.CurrentSkillAnimName));
            }

            // Started by name so that BranchAnimaChange runs as a separate one-step window.
            this.StartCoroutine("BranchAnimaChange");
        }

        /// <summary>
        /// Start and End bracket a single wait step, during which branch cancelling is reported as
        /// impossible.
        /// </summary>
        private IEnumerator BranchAnimaChange()
        {
            this.actor.Skill.BranchCancelImpossibleStart();

            yield return Waits.Wait;

            this.actor.Skill.BranchCancelImpossibleEnd();
        }
        #endregion

        #region Other Play AnimName
        /// <summary>
        /// Ignored for dead actors. Restarting by name means a second paralysis restarts the wait
        /// instead of running two watchers.
        /// </summary>
        public void Paralysis()
        {
            if (!this.actor.Status.IsAlive)
            {
                return;
            }

            this.StopCoroutine("ParalysisCoroutine");
            this.StartCoroutine("ParalysisCoroutine");
        }

        /// <summary>
        /// Cancels aiming. Unless the actor is Haritsuke, it then starts the airborne damage
        /// sequence locally and asks the master client to schedule the get-up.
        /// </summary>
        public void GradeUpFeather()
        {
            this.StopAiming();

            if (this.actor.IsHaritsuke)
            {
                return;
            }

            this.StartCoroutine("Air");
            this.photonView.RPC("Raise", PhotonTargets.MasterClient);
        }

        /// <summary>
        /// Stops air handling and plays the paralysis clip, then waits until neither Paralysis nor
        /// GradeUpParalysis remains. A dead actor is left as is. A living actor loses its aiming
        /// state if it is an ally, has its Ranger job status reset, goes idle and restarts its AI.
        /// </summary>
        private IEnumerator ParalysisCoroutine()
        {
            this.actor.AnimationEventController.StopAir();
            this.Play(UnitAnimName.Paralysis);

            while (this.actor.Status.HasStatusAilment(StatusAilment.Paralysis) || this.actor.Status.HasStatusAilment(StatusAilment.GradeUpParalysis))
            {
                yield return Waits.Wait;
            }

            if (!this.actor.Status.IsAlive)
            {
                yield break;
            }

            if (this.actor.Status.ActorType == ActorType.Ally)
            {
                this.IsAiming = false;
                this.IsSwitchingAiming = false;
            }

            this.actor.Skill.ResetRangerJobStatus(true);

            this.actor.Idle(true);
            this.actor.AI.StartAI();
        }

        /// <summary>
        /// Chooses the reaction to a hit. During an ult, ult hits show a ground knockback and the
        /// hit is replayed after the ult. A Haritsuke actor either takes the hit through
        /// actor.Haritsuke or replays it once Haritsuke ends. Other hits choose bound, Kirimomi,
        /// Daisharin, airborne or ground knockback, then ask the master client to schedule the
        /// get-up.
        /// </summary>
        public void Hit(HitParams hitParams)
        {
            this.StopAiming();

            if (hitParams.IsUltSkill && PhotonSingleton<BattleManager>.Instance.InUlt)
            {
                this.Knockback(true);
                this.StopCoroutine("WaitForUltHit");
                this.StartCoroutine("WaitForUltHit", hitParams);
                return;
            }

            if (this.actor.IsHaritsuke)
            {
                if (!this.actor.Haritsuke(hitParams))
                {
                    this.Haritsuke(hitParams);
                }

                return;
            }

            // An ult hit that is not the skill's final detail plays its reaction clip directly,
            // without the falling coroutines. Details must be non-empty, because the hit's Detail
            // is compared with the list's last entry.
            if (hitParams.IsUltSkill && hitParams.Detail != hitParams.SkillParams.Skill.Details[hitParams.SkillParams.Skill.Details.Count - 1])
            {
                if (hitParams.Detail.IsDaisharinAtk)
                {
                    this.Play(UnitAnimName.Daisharin);
                }
                else if (hitParams.Detail.IsKirimomiAtk)
                {
                    this.Play(UnitAnimName.Kirimomi);
                }
                else if (hitParams.Detail.IsBoundAtk)
                {
                    this.Play(UnitAnimName.Bound);
                }
                else
                {
                    this.Play(UnitAnimName.GroundDamageIn);
                }

                this.photonView.RPC("Raise", PhotonTargets.MasterClient);

                return;
            }

            SkillParams skillParams = hitParams.SkillParams;
            BattleSkillDetail detail = hitParams.Detail;
            int attackerViewID = skillParams.Attacker.photonView.viewID;
            // Bound, Kirimomi and Daisharin apply only when the attacker's view ID is not already
            // in the actor's matching list. Skills with IDs above WeaponSkillID use the weapon
            // lists. When the attacker is already listed, the hit falls through to the airborne or
            // knockback choice.
            if (detail.IsBoundAtk &&
                (hitParams.SkillParams.Skill.SkillID > BattleModulus.WeaponSkillID ? !this.actor.WeaponGroundBoundAttackerIDs.Contains(attackerViewID) : !this.actor.GroundBoundAttackerIDs.Contains(attackerViewID)))
            {
                this.StartCoroutine("GroundBound");
            }
            else if (detail.IsKirimomiAtk &&
                (hitParams.SkillParams.Skill.SkillID > BattleModulus.WeaponSkillID ? !this.actor.WeaponSpinAttackerIDs.Contains(attackerViewID) : !this.actor.SpinAttackerIDs.Contains(attackerViewID)))
            {
                this.StartCoroutine("Kirimomi");
            }
            else if (detail.IsDaisharinAtk &&
                (hitParams.SkillParams.Skill.SkillID > BattleModulus.WeaponSkillID ? !this.actor.WeaponSpinAttackerIDs.Contains(attackerViewID) : !this.actor.SpinAttackerIDs.Contains(attackerViewID)))
            {
                this.StartCoroutine("Daisharin");
            }
            else if (detail.IsAirAtk || !this.actor.IsGrounded || hitParams.IsUltSkill
                || this.CurrentAnimName == UnitAnimName.AirDamageIn
                || this.CurrentAnimName == UnitAnimName.AirDamageJoint
                || this.CurrentAnimName == UnitAnimName.AirDamageOut
                || this.CurrentAnimName == UnitAnimName.Bound
                || this.CurrentAnimName == UnitAnimName.Daisharin
                || this.CurrentAnimName == UnitAnimName.Kirimomi
                || this.CurrentAnimName == UnitAnimName.Down
                || this.CurrentAnimName == UnitAnimName.Fall)
            {
                // An air attack, being off the ground, an ult hit, or a current clip that is
                // already airborne, down or falling all keep the actor in the airborne sequence.
                // Only a plain hit on a grounded actor gets a ground knockback.
                this.StartCoroutine("Air");
            }
            else
            {
                this.Knockback();
            }

            this.photonView.RPC("Raise", PhotonTargets.MasterClient);

            // Runs for every hit that reaches this point, after the reaction has started. Its
            // return value is not used on this path.
            this.actor.Haritsuke(hitParams);
        }

        /// <summary>
        /// Every fall ends here. A Haritsuke actor gets a knockback instead of lying down.
        /// </summary>
        private void Down()
        {
            if (this.actor.IsHaritsuke)
            {
                this.Knockback();
            }
            else
            {
                this.Play(UnitAnimName.Down);
            }
        }

        public void ReconnectDown()
        {
            this.Play(UnitAnimName.Down);
        }

        public void UltRaise()
        {
            this.photonView.RPC("Raise", PhotonTargets.MasterClient);
        }

        /// <summary>
        /// Every caller sends this to the master client, which times the get-up. Requests that
        /// arrive while the actor is already getting up are ignored. Otherwise any pending get-up
        /// wait restarts from the beginning, so each new hit resets the timer.
        /// </summary>
        [PunRPC]
        private void Raise()
        {
            if (this.CurrentAnimName == UnitAnimName.GroundPassive ||
                this.CurrentAnimName == UnitAnimName.GroundDamageOut)
            {
                return;
            }

            this.StopCoroutine("RaiseCoroutine");
            this.StartCoroutine("RaiseCoroutine");
        }

        /// <summary>
        /// Waits out airborne states, then the down time, then the ult, Haritsuke and battle-end
        /// holds, and finally broadcasts the get-up animation or kills the actor. The down time
        /// comes from GetKnockbackFrames after a ground knockback and from GetDownFrames otherwise.
        /// </summary>
        private IEnumerator RaiseCoroutine()
        {
            int downFrames;
            if (this.CurrentAnimName == UnitAnimName.GroundDamageIn)
            {
                downFrames = this.GetKnockbackFrames();
            }
            else
            {
                downFrames = this.GetDownFrames();
            }

            if (PhotonSingleton<BattleManager>.Instance.IsGachaItemScene && this.actor.IsGrounded)
            {
                // In the gacha item scene, the wait is fixed at 20 steps when the actor is on the
                // ground.
                downFrames = 20;
            }

            bool isDamaging = this.CurrentAnimName == UnitAnimName.AirDamageIn ||
                              this.CurrentAnimName == UnitAnimName.AirDamageJoint ||
                              this.CurrentAnimName == UnitAnimName.AirDamageOut ||
                              this.CurrentAnimName == UnitAnimName.Kirimomi ||
                              this.CurrentAnimName == UnitAnimName.Daisharin ||
                              this.CurrentAnimName == UnitAnimName.Bound;

            // 地面に数フレームいて判定ないか確認
            int onGroundCount = 0;
            // The loop ends once no ult runs, UltManager's count is zero, and the actor is
            // grounded, not Haritsuke and no longer in an air-damage clip. A grounded actor stuck
            // in such a clip breaks out on its 32nd grounded check, because onGroundCount is
            // compared before it increments and must exceed 30. The counter is never reset during
            // the loop.
            while (PhotonSingleton<BattleManager>.Instance.InUlt ||
                   PhotonSingleton<UltManager>.Instance.GetCount() > 0 ||
                   !this.actor.IsGrounded ||
                   this.actor.IsHaritsuke ||
                   isDamaging)
            {
                if (this.actor.IsGrounded && isDamaging)
                {
                    if (30 < onGroundCount++)
                    {
                        break;
                    }
                }

                yield return Waits.Wait;

                // The damage state is read again after each wait, because the airborne coroutines
                // change the clip while this one waits.
                isDamaging = this.CurrentAnimName == UnitAnimName.AirDamageIn ||
                             this.CurrentAnimName == UnitAnimName.AirDamageJoint ||
                             this.CurrentAnimName == UnitAnimName.AirDamageOut ||
                             this.CurrentAnimName == UnitAnimName.Kirimomi ||
                             this.CurrentAnimName == UnitAnimName.Daisharin ||
                             this.CurrentAnimName == UnitAnimName.Bound;
            }

            // Each counted step also waits out any ult, so ult time does not use up the down time.
            for (int i = 0; i < downFrames; i++)
            {
                yield return Waits.Wait;

                while (PhotonSingleton<BattleManager>.Instance.InUlt || PhotonSingleton<UltManager>.Instance.GetCount() > 0)
                {
                    yield return Waits.Wait;
                }
            }

            // In tutorial battle 3, a living enemy waits 0.3 seconds more before rising. During
            // the job skill or ult lessons it waits forever, so the enemy stays down until this
            // coroutine is stopped or restarted.
            if (Singleton<BattleTutorialManager>.Instance.IsTutorialBattle3() && this.actor.Status.ActorType != ActorType.Ally && this.actor.Status.IsAlive)
            {
                if (Singleton<BattleTutorialManager>.Instance.Battle3State == BattleTutorialManager.TutorialBattle3State.JobSkill ||
                    Singleton<BattleTutorialManager>.Instance.IsBattle3JobSkillTutorial ||
                    Singleton<BattleTutorialManager>.Instance.IsBattle3UltTutorial
                    )
                {
                    while (true)
                    {
                        yield return Waits.Wait;
                    }
                }

                yield return new WaitForSeconds(0.3f);
            }

            // 拘束中と覚醒中は起き上がらないように
            while (PhotonSingleton<BattleManager>.Instance.InUlt || PhotonSingleton<UltManager>.Instance.GetCount() > 0 ||
                   this.actor.IsHaritsuke || PhotonSingleton<BattleManager>.Instance.IsBattleEnd)
            {
                yield return Waits.Wait;
            }

            if (this.actor.Status.IsAlive)
            {
                // A Down clip leads to GroundPassive, and any other clip leads to GroundDamageOut.
                // actor.Raise runs right after the play. When the clip ends, the actor either goes
                // back into paralysis or goes idle.
                UnitAnimName animName = this.CurrentAnimName == UnitAnimName.Down ? UnitAnimName.GroundPassive : UnitAnimName.GroundDamageOut;
                this.Play(animName);
                this.actor.Raise();

                yield return this.StartCoroutine(this.WaitAnimEnd());

                if (this.actor.Status.HasStatusAilment(StatusAilment.Paralysis) || this.actor.Status.HasStatusAilment(StatusAilment.GradeUpParalysis))
                {
                    this.Paralysis();
                }
                else
                {
                    this.actor.Idle(true);
                }
            }
            else
            {
                // A dead ally at battle end is left without Die. Otherwise a Fall clip is allowed
                // to finish, except in the gacha item scene, before Die runs.
                if (this.actor.Status.ActorType == ActorType.Ally && PhotonSingleton<BattleManager>.Instance.IsBattleEnd)
                {
                    yield break;
                }

                if (!PhotonSingleton<BattleManager>.Instance.IsGachaItemScene && this.CurrentAnimName == UnitAnimName.Fall)
                {
                    yield return this.StartCoroutine(this.WaitAnimEnd());
                }

                this.actor.Die();
            }
        }

        /// <summary>
        /// An airborne actor runs the air sequence, which ends in Down, and a grounded one plays
        /// Fall. The master's RaiseCoroutine then finds the actor dead and calls actor.Die.
        /// </summary>
        public void Die()
        {
            if (!this.actor.IsGrounded)
            {
                this.StartCoroutine("Air");
            }
            else
            {
                this.Play(UnitAnimName.Fall);
            }

            this.photonView.RPC("Raise", PhotonTargets.MasterClient);
        }

        public void Revive()
        {
            this.StartCoroutine(this.ReviveCorotune());
        }

        /// <summary>
        /// Plays GroundPassive, which also resets downCount on receivers, and goes idle when the
        /// clip ends.
        /// </summary>
        private IEnumerator ReviveCorotune()
        {
            this.Play(UnitAnimName.GroundPassive);
            this.actor.Raise();

            yield return this.StartCoroutine(this.WaitAnimEnd());

            this.actor.Idle(true);
        }

        public void Lose()
        {
            this.Play(UnitAnimName.Fall);
        }
        #endregion

        #region FixImplement
        /// <summary>
        /// Replays the current enum animation to a single rejoining player with the current
        /// BurstNum. Only CurrentAnimName is sent, not the skill or cast clip name, and nothing is
        /// sent while it is None.
        /// </summary>
        public void ReconnenctAnimation(PhotonPlayer player)
        {
            if (this.CurrentAnimName != UnitAnimName.None)
            {
                this.photonView.RPC("PlayRPC", player, (short)this.CurrentAnimName, this.actor.Status.BurstNum);
            }
        }

        /// <summary>
        /// Checks in priority order: Haritsuke gives 0, then Rage or MoveSpeedBoost gives 1.5, then
        /// Freeze gives 0.5, and anything else gives 1. A frozen actor in Rage therefore plays at
        /// 1.5.
        /// </summary>
        public float GetAnimationSpeed()
        {
            if (this.actor.IsHaritsuke)
            {
                return 0;
            }

            if (this.actor.Status.State == State.Rage || this.actor.Status.HasStatusChange(StatusChanges.MoveSpeedBoost))
            {
                return 1.5f;
            }

            if (this.actor.Status.HasStatusAilment(StatusAilment.Freeze))
            {
                return 0.5f;
            }

            return 1f;
        }

        /// <summary>
        /// Called on damage. The shield recast, cast cancel and tornado stop handlers are called
        /// directly, so they act only on this client. A dead grounded actor in AirDamageJoint keeps
        /// its coroutines, and so does one in a special aerial state or already getting up.
        /// Otherwise all coroutines stop, and a Haritsuke actor asks the master for a new get-up.
        /// </summary>
        public void StopAllCoroutinesOnDamage()
        {
            this.RecastShield();
            this.CancelCastRPC();
            this.StopTornadoRPC();

            if (!this.actor.Status.IsAlive && this.actor.IsGrounded && this.CurrentAnimName == UnitAnimName.AirDamageJoint)
            {
                return;
            }

            if (!this.actor.IsSpecialAerial && this.CurrentAnimName != UnitAnimName.GroundPassive && this.CurrentAnimName != UnitAnimName.GroundDamageOut)
            {
                this.StopAllCoroutines();

                if (this.actor.IsHaritsuke)
                {
                    this.photonView.RPC("Raise", PhotonTargets.MasterClient);
                }
            }
        }
        #endregion

        #region Damage
        /// <summary>
        /// A dead actor falls instead, except on ult hits, which always use GroundDamageIn even
        /// when the actor is dead.
        /// </summary>
        private void Knockback(bool isUltSkill = false)
        {
            if (!this.actor.Status.IsAlive && !isUltSkill)
            {
                this.Play(UnitAnimName.Fall);
            }
            else
            {
                this.Play(UnitAnimName.GroundDamageIn);
            }
        }

        /// <summary>
        /// Plays AirDamageIn until the actor stops rising, then AirDamageJoint until that clip ends
        /// or the actor lands, checking every 0.1 seconds. During an ult, both phases keep waiting.
        /// If the actor is still airborne, AirDamageOut plays until it lands. The sequence always
        /// ends in Down.
        /// </summary>
        private IEnumerator Air()
        {
            this.Play(UnitAnimName.AirDamageIn);

            // float.MinValue guarantees the first pass. The loop ends on the first step whose
            // height is not above the previous step's height.
            float prevY = float.MinValue;
            while (prevY < this.transform.position.y || PhotonSingleton<BattleManager>.Instance.InUlt)
            {
                prevY = this.transform.position.y;
                yield return Waits.Wait;
            }

            this.Play(UnitAnimName.AirDamageJoint);

            string animName = this.CurrentAnimName.ToString();
            while (this.myAnimation.IsPlaying(animName) || PhotonSingleton<BattleManager>.Instance.InUlt)
            {
                yield return new WaitForSeconds(0.1f);

                if (this.actor.IsGrounded)
                {
                    break;
                }
            }

            if (!this.actor.IsGrounded)
            {
                this.Play(UnitAnimName.AirDamageOut);

                this.CheckRideOnUnit();

                while (!this.actor.IsGrounded)
                {
                    yield return Waits.Wait;
                }
            }

            this.Down();
        }

        /// <summary>
        /// Lets the Bound clip finish, waits for landing, then lies the actor down.
        /// </summary>
        private IEnumerator GroundBound()
        {
            this.Play(UnitAnimName.Bound);
            

            yield return this.StartCoroutine(this.WaitAnimEnd());

            while (!this.actor.IsGrounded)
            {
                yield return Waits.Wait;
            }

            this.Down();
        }

        /// <summary>
        /// Waits 0.1 seconds, then waits until the height stops increasing, starts the ally
        /// stuck-height watcher, and lies the actor down once it lands.
        /// </summary>
        private IEnumerator Kirimomi()
        {
            this.Play(UnitAnimName.Kirimomi);
            yield return new WaitForSeconds(0.1f);

            float prevY = float.MinValue;
            while (prevY < this.transform.position.y)
            {
                prevY = this.transform.position.y;
                yield return Waits.Wait;
            }

            this.CheckRideOnUnit();

            while (!this.actor.IsGrounded)
            {
                yield return Waits.Wait;
            }

            this.Down();
        }

        /// <summary>
        /// Same sequence as Kirimomi, using the Daisharin clip.
        /// </summary>
        private IEnumerator Daisharin()
        {
            this.Play(UnitAnimName.Daisharin);

            yield return new WaitForSeconds(0.1f);

            float prevY = float.MinValue;
            while (prevY < this.transform.position.y)
            {
                prevY = this.transform.position.y;
                yield return Waits.Wait;
            }

            this.CheckRideOnUnit();

            while (!this.actor.IsGrounded)
            {
                yield return Waits.Wait;
            }

            this.Down();
        }

        /// <summary>
        /// Applies to allies only. It restarts the watcher with a fresh count.
        /// </summary>
        private void CheckRideOnUnit()
        {
            if (this.actor.Status.ActorType != ActorType.Ally)
            {
                return;
            }

            this.StopCoroutine("CheckRideOnUnitCoroutine");

            this.rideTime = 0;
            this.StartCoroutine("CheckRideOnUnitCoroutine");
        }

        /// <summary>
        /// While the ally is airborne, counts steps whose height equals the previous one and resets
        /// on any change. On the 31st such step in a row, the actor is moved to y = 0 and the
        /// watcher ends. During an ult or Haritsuke, each pass takes one extra wait step.
        /// </summary>
        private IEnumerator CheckRideOnUnitCoroutine()
        {
            float oldHeight = this.transform.position.y;

            while (!this.actor.IsGrounded)
            {
                yield return Waits.Wait;

                if (PhotonSingleton<BattleManager>.Instance.InUlt || this.actor.IsHaritsuke)
                {
                    yield return Waits.Wait;
                }

                if (oldHeight == this.transform.position.y)
                {
                    this.rideTime++;
                }
                else
                {
                    this.rideTime = 0;
                }

                if (30 < this.rideTime)
                {
                    Vector3 pos = this.transform.position;
                    pos.y = 0;
                    this.transform.position = pos;
                    yield break;
                }

                oldHeight = this.transform.position.y;
            }
        }
        #endregion

        #region Aiming
        public void StartAiming()
        {
            this.StartCoroutine("StartAimingCoroutine");
        }

        /// <summary>
        /// Plays the aiming in clip while IsSwitchingAiming is set. Once the clip ends, it sets
        /// IsAiming on all clients and plays the aiming loop.
        /// </summary>
        private IEnumerator StartAimingCoroutine()
        {
            this.IsSwitchingAiming = true;

            Play(UnitAnimName.JobAction, BattleModulus.ArcherJobSkillInAnimID);

            while (this.myAnimation.IsPlaying(this.CurrentSkillAnimName))
            {
                yield return Waits.Wait;
            }

            this.IsSwitchingAiming = false;

            this.photonView.RPC("StartAimingRPC", PhotonTargets.All);

            Play(UnitAnimName.JobAction, BattleModulus.ArcherJobSkillLoopAnimID);
        }

        public void CancelAiming()
        {
            this.StartCoroutine("CancelAimingCoroutine");
        }

        /// <summary>
        /// Plays the aiming out clip while IsSwitchingAiming is set, then clears IsAiming on all
        /// clients and returns the actor to idle.
        /// </summary>
        private IEnumerator CancelAimingCoroutine()
        {
            this.IsSwitchingAiming = true;

            this.Play(UnitAnimName.JobAction, BattleModulus.ArcherJobSkillOutAnimID);

            while (this.myAnimation.IsPlaying(this.CurrentSkillAnimName))
            {
                yield return Waits.Wait;
            }

            this.IsSwitchingAiming = false;

            this.photonView.RPC("CancelAimingRPC", PhotonTargets.All);

            this.actor.Idle(true);
        }

        /// <summary>
        /// Stops both switch coroutines by name, and clears IsAiming on all clients only if it was
        /// set. Hit and GradeUpFeather call it.
        /// </summary>
        private void StopAiming()
        {
            this.IsSwitchingAiming = false;

            this.StopCoroutine("StartAimingCoroutine");
            this.StopCoroutine("CancelAimingCoroutine");

            if (this.IsAiming)
            {
                this.photonView.RPC("CancelAimingRPC", PhotonTargets.All);
            }
        }

        /// <summary>
        /// Each client also puts the actor's skill state into idle when aiming starts.
        /// </summary>
        [PunRPC]
        private void StartAimingRPC()
        {
            this.IsAiming = true;
            this.actor.Skill.Idle();
        }

        [PunRPC]
        private void CancelAimingRPC()
        {
            this.IsAiming = false;
        }

        /// <summary>
        /// Clears both flags on this client only, without an RPC.
        /// </summary>
        public void ResetAiming()
        {
            this.IsAiming = false;
            this.IsSwitchingAiming = false;
        }
        #endregion

        #region JobAction

        private void PlayTornado()
        {
            this.StartCoroutine("PlayTornadoCoroutine");
        }

        /// <summary>
        /// Warrior job: plays the in clip, then the loop clip, then the out clip. It stops the
        /// tornado on all clients before the out clip and returns to idle when that clip ends.
        /// </summary>
        private IEnumerator PlayTornadoCoroutine()
        {
            Play(UnitAnimName.JobAction, BattleModulus.WarriorJobSkillInAnimID);

            while (this.myAnimation.IsPlaying(this.CurrentSkillAnimName))
            {
                yield return Waits.Wait;
            }

            Play(UnitAnimName.JobAction, BattleModulus.WarriorJobSkillLoopAnimID);

            // The condition reduces to IsNPC or IsAutoMode. Either one holds the loop for 5
            // seconds; a player holds it while the charge button stays down.
            if (this.actor.IsNPC ||
                (!this.actor.IsNPC && PhotonSingleton<BattleManager>.Instance.IsAutoMode))
            {
                // NPCはチャージスキル使わないので、
                // 適度な時間待つ
                yield return new WaitForSeconds(5);
            }
            else
            {
                while (this.actor.IsChargingButton)
                {
                    yield return Waits.Wait;
                }
            }

            this.StopTornado();

            Play(UnitAnimName.JobAction, BattleModulus.WarriorJobSkillOutAnimID);

            this.StartCoroutine(this.PlayIdleAfterSkillAnimationFinished());
        }

        private void PlayShield(Skill skill)
        {
            this.StartCoroutine("PlayShieldCoroutine", skill);
        }

        /// <summary>
        /// Plays the shield in clip and waits one second, then holds the shield. NPCs and auto mode
        /// use the maximum hold time and wait 5 seconds, while players hold as long as the button
        /// is down, counting steps. RecastShield then sets the cooldown before the out clip plays,
        /// and the actor goes idle after it.
        /// </summary>
        private IEnumerator PlayShieldCoroutine(Skill skill)
        {
            this.shieldTime = 0;
            this.shieldSkill = skill;

            Play(UnitAnimName.JobAction, BattleModulus.ShielderJobSkillInAnimID);

            yield return new WaitForSeconds(1);

            if (this.actor.IsNPC || (!this.actor.IsNPC && PhotonSingleton<BattleManager>.Instance.IsAutoMode))
            {
                this.shieldTime = BattleModulus.ShieldMaxHoldTime;
                yield return new WaitForSeconds(5);
            }
            else
            {
                while (this.actor.IsChargingButton)
                {
                    this.shieldTime++;

                    // Counting stops at 150 steps even if the button is still held.
                    if (150 <= this.shieldTime)
                    {
                        break;
                    }

                    yield return Waits.Wait;
                }
            }

            this.RecastShield();

            Play(UnitAnimName.JobAction, BattleModulus.ShielderJobSkillOutAnimID);

            while (this.myAnimation.IsPlaying(this.CurrentSkillAnimName))
            {
                yield return Waits.Wait;
            }

            this.actor.Idle(true);
        }

        /// <summary>
        /// Acts only for a Shielder with a pending shield skill. Hold times below ShieldMinHoldTime
        /// use the minimum recast, and times at or above ShieldMaxHoldTime use the maximum.
        /// </summary>
        private void RecastShield()
        {
            if (this.actor.Status.Job != Job.Shielder)
            {
                return;
            }

            if (this.shieldSkill == null)
            {
                return;
            }

            // 秒数に応じてクールタイム伸ばす
            if (this.shieldTime < BattleModulus.ShieldMinHoldTime)
            {
                // 0 ~ 0.5秒
                this.shieldSkill.Root.RecastTime = BattleModulus.ShieldMinRecastTime;
            }
            else if (BattleModulus.ShieldMaxHoldTime <= this.shieldTime)
            {
                // 3秒以上
                this.shieldSkill.Root.RecastTime = BattleModulus.ShieldMaxRecastTime;
            }
            else
            {
                // Between the limits, each held step adds 4; 60 steps give ShieldMinRecastTime +
                // 240, truncated to int.
                this.shieldSkill.Root.RecastTime = (int)(BattleModulus.ShieldMinRecastTime + 4 * this.shieldTime);
            }

            // With IgnoreRecast set, no recast is applied, but the temporary RecastTime below is
            // still cleared.
            if (!Singleton<BattleConfig>.Instance.IgnoreRecast)
            {
                this.actor.Skill.Recast(this.shieldSkill);
            }

            // RecastTime holds the computed value only for the Recast call. Clearing shieldSkill
            // makes later calls, such as the one from StopAllCoroutinesOnDamage, return early.
            this.shieldSkill.Root.RecastTime = 0;
            this.shieldSkill = null;
        }
        #endregion

        #region JobAction
        public void PlayRanger()
        {
            this.StopCoroutine("PlayRangerCoroutine");
            this.StartCoroutine("PlayRangerCoroutine");
        }

        /// <summary>
        /// Acts on the skill's Ranger status. From the default status it moves to PutBefore and
        /// plays one of three clips: step-throw after a Step, throw for horizontal input, NPCs or
        /// auto mode, and put otherwise. From Action it moves to Throw and plays the invoke clip.
        /// Any other status does nothing. Both paths go idle when the clip ends.
        /// </summary>
        private IEnumerator PlayRangerCoroutine()
        {
            if (this.actor.Skill.RangerStatus == default(ActorSkill.RangerJobStatus))
            {
                this.actor.Skill.SetRangerStatus(ActorSkill.RangerJobStatus.PutBefore);

                if (this.CurrentAnimName == UnitAnimName.Step)
                {
                    Play(UnitAnimName.JobAction, BattleModulus.RangerJobSkillStepThrowAnimID);
                }
                else if (this.actor.InputtingDirection == Command.Right || this.actor.InputtingDirection == Command.Left || this.actor.IsNPC || 
                    (!this.actor.IsNPC && PhotonSingleton<BattleManager>.Instance.IsAutoMode))
                {
                    Play(UnitAnimName.JobAction, BattleModulus.RangerJobSkillThrowAnimID);
                }
                else
                {
                    Play(UnitAnimName.JobAction, BattleModulus.RangerJobSkillPutAnimID);
                }

                while (this.myAnimation.IsPlaying(this.CurrentSkillAnimName))
                {
                    yield return Waits.Wait;
                }

                this.actor.Idle(true);
            }
            else if (this.actor.Skill.RangerStatus == ActorSkill.RangerJobStatus.Action)
            {
                this.actor.Skill.SetRangerStatus(ActorSkill.RangerJobStatus.Throw);

                Play(UnitAnimName.JobAction, BattleModulus.RangerJobSkillInvokeAnimID);

                while (this.myAnimation.IsPlaying(this.CurrentSkillAnimName))
                {
                    yield return Waits.Wait;
                }

                this.actor.Idle(true);
            }
        }

        /// <summary>
        /// Takes the skill clip name when it starts, and goes idle once that clip stops. A later
        /// play under a different name does not extend the wait.
        /// </summary>
        private IEnumerator PlayIdleAfterSkillAnimationFinished()
        {
            string animName = this.CurrentSkillAnimName.ToString();
            while (this.myAnimation.IsPlaying(animName))
            {
                yield return Waits.Wait;
            }

            this.actor.Idle(true);
        }

        /// <summary>
        /// Runs on each client that receives a job or weapon-skill play, and chooses by animation
        /// ID. IDs not listed play no effect.
        /// </summary>
        private void PlayUniqueEffect(int animID)
        {
            switch (animID)
            {
                #region warrior
                // The in clip replaces both tornado effects.
                case BattleModulus.WarriorJobSkillInAnimID:
                    this.DestroyTornadoEffect();

                    // エフェクト
                    this.tornadoBackEffect = Singleton<BattleEffectManager>.Instance.PlayTornadoBackEffect(this.transform);
                    this.tornadoEffect = Singleton<BattleEffectManager>.Instance.PlayTornadoInEffect(this.transform, this.actor.IsFacingLeft());
                    break;
                // During the loop, only the front effect is removed; the back effect stays until
                // DestroyTornadoEffect.
                case BattleModulus.WarriorJobSkillLoopAnimID:
                    //旋風中
                    // とりあえずエフェクトを消す
                    if (this.tornadoEffect != null)
                    {
                        Destroy(this.tornadoEffect);
                    }
                    break;
                case BattleModulus.WarriorJobSkillOutAnimID:
                    if (this.tornadoEffect != null)
                    {
                        Destroy(this.tornadoEffect);
                    }

                    // エフェクト
                    this.tornadoEffect = Singleton<BattleEffectManager>.Instance.PlayTornadoOutEffect(this.transform, this.actor.IsFacingLeft());
                    break;
                #endregion

                #region shielder
                // Removes the actor's shield effect before the shield out effect plays.
                case BattleModulus.ShielderJobSkillOutAnimID:
                    if (this.actor.ShieldEffect != null)
                    {
                        Destroy(this.actor.ShieldEffect);
                    }
                    // エフェクト
                    Singleton<BattleEffectManager>.Instance.PlayShieldOutEffect(this.transform, this.actor.IsFacingLeft());
                    break;
                #endregion

                #region thief
                // Dodge effect variants: 0 for neutral, 1 for step and 2 for back, matching the
                // clip that Dodge chose.
                case BattleModulus.ThiefJobSkillAnimID:
                    Singleton<BattleEffectManager>.Instance.PlayDodgeEffect(this.actor, 0);
                    break;
                case BattleModulus.ThiefJobSkillStepAnimID:
                    Singleton<BattleEffectManager>.Instance.PlayDodgeEffect(this.actor, 1);
                    break;
                case BattleModulus.ThiefJobSkillBackAnimID:
                    Singleton<BattleEffectManager>.Instance.PlayDodgeEffect(this.actor, 2);
                    break;
                    #endregion
            }
        }

        /// <summary>
        /// Sent to all clients. Each one ends the tornado coroutine, destroys both effects and
        /// stops the skill's tornado.
        /// </summary>
        public void StopTornado()
        {
            this.photonView.RPC("StopTornadoRPC", PhotonTargets.All);
        }

        [PunRPC]
        private void StopTornadoRPC()
        {
            this.StopCoroutine("PlayTornadoCoroutine");

            this.DestroyTornadoEffect();
            this.actor.Skill.StopTornado();
        }

        private void DestroyTornadoEffect()
        {
            if (this.tornadoEffect != null)
            {
                Destroy(this.tornadoEffect);
            }

            if (this.tornadoBackEffect != null)
            {
                Destroy(this.tornadoBackEffect);
            }
        }

        /// <summary>
        /// Picks the Thief clip from input and facing. Input toward the facing direction plays the
        /// step clip, input away from it plays the back clip, and no horizontal input plays the
        /// neutral clip. For example, Left input while facing right plays the back clip.
        /// </summary>
        private void Dodge()
        {
            if (this.actor.InputtingDirection == Command.Left)
            {
                if (this.actor.IsFacingLeft())
                {
                    Play(UnitAnimName.JobAction, BattleModulus.ThiefJobSkillStepAnimID);
                }
                else
                {
                    Play(UnitAnimName.JobAction, BattleModulus.ThiefJobSkillBackAnimID);
                }
            }
            else if (this.actor.InputtingDirection == Command.Right)
            {
                if (this.actor.IsFacingLeft())
                {
                    Play(UnitAnimName.JobAction, BattleModulus.ThiefJobSkillBackAnimID);
                }
                else
                {
                    Play(UnitAnimName.JobAction, BattleModulus.ThiefJobSkillStepAnimID);
                }
            }
            else
            {
                Play(UnitAnimName.JobAction, BattleModulus.ThiefJobSkillAnimID);
            }

            this.StartCoroutine(this.PlayIdleAfterSkillAnimationFinished());
        }
        #endregion

        #region Charge
        /// <summary>
        /// Freezes the current skill clip at speed 0 unless the client is reconnecting or no skill
        /// clip is set. If WaitForStops is running, it restores the speed once IsCharging clears.
        /// </summary>
        public void Charge()
        {
            if (!PhotonSingleton<BattleManager>.Instance.IsReconnecting && this.currentSkillAnimName != string.Empty)
            {
                this.myAnimation[this.currentSkillAnimName].speed = 0;
            }
        }
        #endregion

        #region Cast

        /// <summary>
        /// Stops all coroutines and starts the cast clip sequence locally; that sequence sends
        /// CastIn and CastLoop through Play. It also sends the cast effect to all clients and lets
        /// the actor play its unique cast effect.
        /// </summary>
        public void Cast(int castAnimID, int castEffectID, int uniqueCastEffectID)
        {
            this.StopAllCoroutines();
            this.StartCoroutine("PlayCastAnimCoroutine", castAnimID);

            this.photonView.RPC("PlayCastEffectRPC", PhotonTargets.All, (short)castEffectID);

            this.actor.PlayUniqueCastEffect(uniqueCastEffectID);
        }

        /// <summary>
        /// True while either cast effect reference is non-null under Unity's null comparison.
        /// </summary>
        public bool ActiveCastEffect()
        {
            return this.castEffect != null || this.UniqueCastEffect != null;
        }

        public void CancelCast()
        {
            this.photonView.RPC("CancelCastRPC", PhotonTargets.All);
        }

        /// <summary>
        /// Ends both cast coroutines, and unregisters both cast effects from the alive-effect list
        /// before destroying them.
        /// </summary>
        [PunRPC]
        private void CancelCastRPC()
        {
            this.StopCoroutine("PlayCastAnimCoroutine");
            this.StopCoroutine("PlayCastEffectCoroutine");

            if (this.castEffect != null)
            {
                Singleton<BattleEffectManager>.Instance.RemoveAliveEffect(this.castEffect);
                Destroy(this.castEffect);
            }

            if (this.UniqueCastEffect != null)
            {
                Singleton<BattleEffectManager>.Instance.RemoveAliveEffect(this.UniqueCastEffect);
                Destroy(this.UniqueCastEffect);
            }
        }

        /// <summary>
        /// Plays CastIn for 8 wait steps, then CastLoop, and stays alive for the rest of
        /// CurrentCastTime. Nothing plays when it ends.
        /// </summary>
        private IEnumerator PlayCastAnimCoroutine(int castAnimID)
        {
            Play(UnitAnimName.CastIn, castAnimID);

            for (int i = 0; i < 8; i++)
            {
                yield return Waits.Wait;
            }

            Play(UnitAnimName.CastLoop, castAnimID);

            // A cast time of 20 waits 12 more steps; a cast time of 8 or less waits none.
            int loopTime = this.actor.CurrentCastTime - 8;
            if (0 < loopTime)
            {
                for (int i = 0; i < loopTime; i++)
                {
                    yield return Waits.Wait;
                }
            }
        }

        [PunRPC]
        private void PlayCastEffectRPC(short sCastEffectID)
        {
            this.StartCoroutine("PlayCastEffectCoroutine", sCastEffectID);
        }

        /// <summary>
        /// Replaces any previous cast effect with the in effect. After 8 steps, which match the
        /// CastIn clip, it swaps to the loop effect. Each effect is registered as alive when
        /// created and unregistered before it is destroyed.
        /// </summary>
        private IEnumerator PlayCastEffectCoroutine(short sCastEffectID)
        {
            int castEffectID = sCastEffectID;
            if (this.castEffect != null)
            {
                Singleton<BattleEffectManager>.Instance.RemoveAliveEffect(this.castEffect);
                Destroy(this.castEffect);
            }

            this.castEffect = Singleton<BattleEffectManager>.Instance.PlayCastInEffect(castEffectID, this.transform);
            Singleton<BattleEffectManager>.Instance.AddAliveEffect(this.castEffect);

            for (int i = 0; i < 8; i++)
            {
                yield return Waits.Wait;
            }

            if (this.castEffect != null)
            {
                Singleton<BattleEffectManager>.Instance.RemoveAliveEffect(this.castEffect);
                Destroy(this.castEffect);
            }

            this.castEffect = Singleton<BattleEffectManager>.Instance.PlayCastLoopEffect(castEffectID, this.transform);
            Singleton<BattleEffectManager>.Instance.AddAliveEffect(this.castEffect);
        }

        /// <summary>
        /// Replaces the cast effect with the out effect. It waits for each of the effect's
        /// Animation components in turn, then each ParticleSystem, including inactive children, and
        /// destroys the effect when all have finished. Each wait also ends if the field becomes
        /// null.
        /// </summary>
        [PunRPC]
        private IEnumerator PlayCastOutEffectRPC(int castEffectID)
        {
            if (this.castEffect != null)
            {
                Singleton<BattleEffectManager>.Instance.RemoveAliveEffect(this.castEffect);
                Destroy(this.castEffect);
            }

            this.castEffect = Singleton<BattleEffectManager>.Instance.PlayCastOutEffect(castEffectID, this.transform);
            Singleton<BattleEffectManager>.Instance.AddAliveEffect(this.castEffect);

            Animation[] animations = this.castEffect.GetComponentsInChildren<Animation>(true);
            ParticleSystem[] particles = this.castEffect.GetComponentsInChildren<ParticleSystem>(true);

            if (animations != null)
            {
                for (int i = 0; i < animations.Length; i++)
                {
                    while (this.castEffect != null && animations[i] != null && animations[i].isPlaying)
                    {
                        yield return Waits.Wait;
                    }
                }
            }

            if (particles != null)
            {
                for (int i = 0; i < particles.Length; i++)
                {
                    while (this.castEffect != null && particles[i] != null && particles[i].IsAlive())
                    {
                        yield return Waits.Wait;
                    }
                }
            }

            if (this.castEffect != null)
            {
                Singleton<BattleEffectManager>.Instance.RemoveAliveEffect(this.castEffect);
                Destroy(this.castEffect);
            }
        }

        #endregion

        #region Utility
        /// <summary>
        /// Gives the get-up delay after a knockback, in wait steps. Allies start at 30 and others
        /// at 50, minus GravityStack squared over KnockbackTimeModulus. For non-allies that term is
        /// also scaled by Status.Gravity as a percentage. With GravityStack 0 the results are 30
        /// and 50, and any result below 1 becomes 1.
        /// </summary>
        private int GetKnockbackFrames()
        {
            int knockbackFrames;

            if (this.actor.Status.ActorType == ActorType.Ally)
            {
                knockbackFrames = Mathf.CeilToInt(30 - this.actor.GravityStack * this.actor.GravityStack / BattleModulus.KnockbackTimeModulus);
            }
            else
            {
                knockbackFrames = Mathf.CeilToInt(50 - this.actor.GravityStack * this.actor.GravityStack / BattleModulus.KnockbackTimeModulus * (int)this.actor.Status.Gravity / 100f);
            }

            if (knockbackFrames < 1)
            {
                knockbackFrames = 1;
            }

            return knockbackFrames;
        }

        /// <summary>
        /// Gives the down delay: the initial friend or enemy time minus the gravity term times
        /// downCount. With downCount 0, the full initial time is used whatever the stack. Results
        /// below 1, and every result in the gacha item scene, become 1.
        /// </summary>
        private int GetDownFrames()
        {
            int downFrames;

            if (this.actor.Status.ActorType == ActorType.Ally)
            {
                downFrames = Mathf.CeilToInt(BattleModulus.InitialFriendDownTime - this.actor.GravityStack * this.actor.GravityStack / BattleModulus.DownTimeModulus * this.downCount);
            }
            else
            {
                downFrames = Mathf.CeilToInt(BattleModulus.InitialEnemyDownTime - (this.actor.GravityStack * this.actor.GravityStack / BattleModulus.DownTimeModulus * (int)this.actor.Status.Gravity / 100f) * this.downCount);
            }
            

            if (downFrames < 1 || PhotonSingleton<BattleManager>.Instance.IsGachaItemScene)
            {
                return 1;
            }

            return downFrames;
        }

        /// <summary>
        /// Waits on the enum clip name that is current when it starts, so skill and cast clips are
        /// not covered.
        /// </summary>
        private IEnumerator WaitAnimEnd()
        {
            string animName = this.CurrentAnimName.ToString();

            while (this.myAnimation.IsPlaying(animName))
            {
                yield return Waits.Wait;
            }
        }

        /// <summary>
        /// Goes idle after the clip unless the actor has Paralysis.
        /// </summary>
        private IEnumerator PlayIdleAfterAnimationFinished()
        {
            yield return this.StartCoroutine(this.WaitAnimEnd());

            if (!this.actor.Status.HasStatusAilment(StatusAilment.Paralysis))
            {
                this.actor.Idle(true);
            }
        }

        /// <summary>
        /// Replays the hit through Hit once the ult ends. Hit restarts this by name, so only one
        /// replay is pending at a time.
        /// </summary>
        private IEnumerator WaitForUltHit(HitParams hitParams)
        {
            while (PhotonSingleton<BattleManager>.Instance.InUlt)
            {
                yield return Waits.Wait;
            }

            this.Hit(hitParams);
        }

        private void Haritsuke(HitParams hitParams)
        {
            this.StopCoroutine("HaritsukeCoroutine");
            this.StartCoroutine("HaritsukeCoroutine", hitParams);
        }

        /// <summary>
        /// Replays the hit through Hit once Haritsuke ends.
        /// </summary>
        private IEnumerator HaritsukeCoroutine(HitParams hitParams)
        {
            while (this.actor.IsHaritsuke)
            {
                yield return Waits.Wait;
            }

            this.Hit(hitParams);
        }

        /// <summary>
        /// On each receiving client, freezes the current clip until Haritsuke ends, then sets its
        /// speed to 1. Action uses the skill clip name; other states use the enum name.
        /// </summary>
        [PunRPC]
        private void HaritsukeAnimRPC()
        {
            this.StopCoroutine("HaritsukeAnimCoroutine");
            this.StartCoroutine("HaritsukeAnimCoroutine");
        }

        private IEnumerator HaritsukeAnimCoroutine()
        {
            if (this.CurrentAnimName == UnitAnimName.Action)
            {
                this.myAnimation[this.CurrentSkillAnimName].speed = 0;
            }
            else
            {
                this.myAnimation[this.CurrentAnimName.ToString()].speed = 0;
            }

            while (this.actor.IsHaritsuke)
            {
                yield return Waits.Wait;
            }

            if (this.CurrentAnimName == UnitAnimName.Action)
            {
                this.myAnimation[this.CurrentSkillAnimName].speed = 1;
            }
            else
            {
                this.myAnimation[this.CurrentAnimName.ToString()].speed = 1;
            }
        }
        #endregion

        #region Fixes dog drag bug
        /// <summary>
        /// Applies GetAnimationSpeed again to the current clip, using the skill clip name for
        /// Action and the enum name otherwise.
        /// </summary>
        public void SetAnimSpeed()
        {
            if (this.myAnimation == null)
            {
                return;
            }

            if (this.CurrentAnimName == UnitAnimName.Action)
            {
                this.myAnimation[this.CurrentSkillAnimName].speed = this.GetAnimationSpeed();
            }
            else
            {
                this.myAnimation[this.CurrentAnimName.ToString()].speed = this.GetAnimationSpeed();
            }
        }
        #endregion Fixes dog drag bug

        #region Summoned
        /// <summary>
        /// Sends the Summoned play. The coroutine then stops the AI, plays Summoned through Play
        /// again, waits for the return to idle, and restarts the AI.
        /// </summary>
        public void PlaySummonedAnim()
        {
            this.Play(UnitAnimName.Summoned);
            this.StartCoroutine(this.PlaySummonedAnimCoroutine());
        }

        private IEnumerator PlaySummonedAnimCoroutine()
        {
            this.actor.AI.StopAI();

            this.Play(UnitAnimName.Summoned);

            yield return this.StartCoroutine(this.PlayIdleAfterAnimationFinished());

            this.actor.AI.StartAI();
        }
        #endregion

        #region Voice
        /// <summary>
        /// Allies only: sends the voice for the current command count to all clients.
        /// </summary>
        private void PlayActionVoice()
        {
            if (this.actor.Status.ActorType != ActorType.Ally)
            {
                return;
            }

            this.photonView.RPC("PlayActionVoiceRPC", PhotonTargets.All, (short)this.actor.Skill.GetCommandHistoryCount());
        }

        /// <summary>
        /// Command counts 1 to 3 pick NormalAttack1 to NormalAttack3. Any other count, such as 0 or
        /// 5, uses NormalAttack1.
        /// </summary>
        [PunRPC]
        private void PlayActionVoiceRPC(short commandCount)
        {
            CriSoundModel.BattleVoice battleVoice;
            switch (commandCount)
            {
                case 1:
                    battleVoice = CriSoundModel.BattleVoice.NormalAttack1;
                    break;
                case 2:
                    battleVoice = CriSoundModel.BattleVoice.NormalAttack2;
                    break;
                case 3:
                    battleVoice = CriSoundModel.BattleVoice.NormalAttack3;
                    break;
                default:
                    battleVoice = CriSoundModel.BattleVoice.NormalAttack1;
                    break;
            }

            Singleton<CriSoundManager>.Instance.PlayBattleVoice(this.photonView.viewID, this.actor.Status.UnitID, battleVoice);
        }

        private void PlaySpecialActionVoice()
        {
            if (this.actor.Status.ActorType != ActorType.Ally)
            {
                return;
            }

            this.photonView.RPC("PlaySpecialActionVoiceRPC", PhotonTargets.All, (short)this.actor.Skill.GetCommandHistoryCount());
        }

        /// <summary>
        /// Counts 1 to 4 pick SpecialAction1 to SpecialAction4, and any other count uses
        /// SpecialAction1.
        /// </summary>
        [PunRPC]
        private void PlaySpecialActionVoiceRPC(short commandCount)
        {
            CriSoundModel.BattleVoice battleVoice;
            switch (commandCount)
            {
                case 1:
                    battleVoice = CriSoundModel.BattleVoice.SpecialAction1;
                    break;
                case 2:
                    battleVoice = CriSoundModel.BattleVoice.SpecialAction2;
                    break;
                case 3:
                    battleVoice = CriSoundModel.BattleVoice.SpecialAction3;
                    break;
                case 4:
                    battleVoice = CriSoundModel.BattleVoice.SpecialAction4;
                    break;
                default:
                    battleVoice = CriSoundModel.BattleVoice.SpecialAction1;
                    break;
            }

            // The third and fourth special voices also pass the ally unit ID list to the sound
            // manager.
            if (battleVoice == CriSoundModel.BattleVoice.SpecialAction3 ||
                battleVoice == CriSoundModel.BattleVoice.SpecialAction4)
            {
                Singleton<CriSoundManager>.Instance.PlayBattleVoice(
                    this.photonView.viewID,
                    this.actor.Status.UnitID,
                    battleVoice,
                    Singleton<BattleMasterDataManager>.Instance.AllyUnitIDList);
            }
            else
            {
                Singleton<CriSoundManager>.Instance.PlayBattleVoice(this.photonView.viewID, this.actor.Status.UnitID, battleVoice);
            }
        }

        /// <summary>
        /// Reads the animation PlayRPC has just set. GroundDamageIn, or AirDamageIn while airborne,
        /// plays the small damage voice. AirDamageIn on the ground, Kirimomi, Daisharin and Bound
        /// play the large one. Other animations play no voice.
        /// </summary>
        private void PlayDamageVoice()
        {
            if (this.CurrentAnimName == UnitAnimName.GroundDamageIn ||
                (this.CurrentAnimName == UnitAnimName.AirDamageIn && !this.actor.IsGrounded))
            {
                this.PlayDamageSmallVoice();
            }
            else if ((this.CurrentAnimName == UnitAnimName.AirDamageIn && this.actor.IsGrounded) ||
                     (this.CurrentAnimName == UnitAnimName.Kirimomi ||
                      this.CurrentAnimName == UnitAnimName.Daisharin ||
                      this.CurrentAnimName == UnitAnimName.Bound))
            {
                this.PlayDamageLargeVoice();
            }
        }

        /// <summary>
        /// Allies use the battle voice and other actors use the monster voice, for both damage
        /// sizes.
        /// </summary>
        private void PlayDamageSmallVoice()
        {
            if (this.actor.Status.ActorType == ActorType.Ally)
            {
                Singleton<CriSoundManager>.Instance.PlayBattleVoice(this.photonView.viewID, this.actor.Status.UnitID, CriSoundModel.BattleVoice.DamageSmall);
            }
            else
            {
                Singleton<CriSoundManager>.Instance.PlayMonsterVoice(this.photonView.viewID, this.actor.Status.UnitID, CriSoundModel.EnemyVoice.DamageSmall);
            }
        }

        private void PlayDamageLargeVoice()
        {
            if (this.actor.Status.ActorType == ActorType.Ally)
            {
                Singleton<CriSoundManager>.Instance.PlayBattleVoice(this.photonView.viewID, this.actor.Status.UnitID, CriSoundModel.BattleVoice.DamageLarge);
            }
            else
            {
                Singleton<CriSoundManager>.Instance.PlayMonsterVoice(this.photonView.viewID, this.actor.Status.UnitID, CriSoundModel.EnemyVoice.DamageLarge);
            }
        }
        #endregion

        #region Utility
        /// <summary>
        /// True only for the two enum cast states that the cast RPCs set.
        /// </summary>
        public bool IsCasting()
        {
            return this.CurrentAnimName == UnitAnimName.CastIn || this.CurrentAnimName == UnitAnimName.CastLoop;
        }

        public void SetIsAiming(bool isAim)
        {
            this.IsAiming = isAim;
        }
        #endregion Utility

        #region Fix Bugs
        /// <summary>
        /// PUN sends this when the master client changes. Get-up waits run on the master in
        /// RaiseCoroutine, so a damaged actor is put down and a new Raise goes to the new master,
        /// while an actor in GroundPassive is sent to idle.
        /// </summary>
        private void OnMasterClientSwitched(PhotonPlayer newMasterClient)
        {
            if (this.actor == null)
            {
                return;
            }

            if (this.actor.IsDamaging())
            {
                this.Down();
                this.photonView.RPC("Raise", PhotonTargets.MasterClient);
            }
            else if (this.CurrentAnimName == UnitAnimName.GroundPassive)
            {
                this.actor.Idle(true);
            }
        }
        #endregion
    }
}
