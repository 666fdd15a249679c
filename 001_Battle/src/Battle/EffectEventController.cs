/*
 * Turns string-argument animation events into spawned projectile effects, plus a few battle-wide
 * reactions such as camera shake and huge-attack state. Each firing handler returns at once until
 * SetAssets supplies an effect. It then parses its argument string with one of the Get...Params
 * methods, which may add a "_c" suffix for charged shots. GetEffect finds or instantiates the
 * named child of the current effect, the handler places and orients it, and Fire copies collider
 * data from this object, registers the projectile and starts its movement. Ease entries queued by
 * the BulletSpeed handlers are stored per effect name and applied to each later projectile with
 * that name.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Action = UnityEngine.Events.UnityAction;

namespace Battle
{
    /// <summary>
    /// Handles events from Animation, that control effect
    /// </summary>
    public class EffectEventController : MonoBehaviour
    {
        /// <summary>
        /// Name of the child holder where spare copies of projectile effects are cached; GetEffect
        /// looks here first and creates the holder under the skill's effect asset when missing.
        /// </summary>
        public static readonly string FireballCopyName = "fireballs";

        /// <summary>
        /// Owning actor; supplies facing, charge state and unit size, and holds the SkillEffects
        /// map that short-lived projectiles are registered in.
        /// </summary>
        private Actor actor;
        /// <summary>
        /// Effect whose children act as projectile templates; while it is null every firing handler
        /// returns without doing anything.
        /// </summary>
        private GameObject currentEffect;
        /// <summary>
        /// Keyed by the name exactly as written in the event args, while Fire looks entries up by
        /// the projectile's name after any "_c" suffix was added, so a charged projectile only
        /// picks up entries registered under its suffixed name.
        /// </summary>
        private Dictionary<string, List<BulletSpeedParams>> easeInDict = new Dictionary<string, List<BulletSpeedParams>>();
        private Dictionary<string, List<BulletSpeedParams>> easeOutDict = new Dictionary<string, List<BulletSpeedParams>>();
        /// <summary>
        /// Sound id handed to each projectile's SoundEventController; 0 leaves the controller's own
        /// id untouched.
        /// </summary>
        private int skilSEID;

        /// <summary>
        /// Must run before any firing handler, because the firing handlers depend on currentEffect
        /// and Fire and the parsers depend on actor.
        /// </summary>
        public void SetAssets(Actor actor, GameObject currentEffect)
        {
            this.actor = actor;
            this.currentEffect = currentEffect;
        }

        public void SetSkillSEID(int skillID)
        {
            this.skilSEID = skillID;
        }

        /// <summary>
        /// Uses the 14-field layout read by GetFireballParams.
        /// </summary>
        public void Shashutsu(string args)
        {
            if (currentEffect == null) { return; }

            ShashutsuActual(GetFireballParams(args));
        }

        /// <summary>
        /// Uses the cluster layout of 17 to 19 fields read by GetClusterParams.
        /// </summary>
        public void ShashutsuCluster(string args)
        {
            if (currentEffect == null) { return; }

            ShashutsuActual(GetClusterParams(args));
        }

        /// <summary>
        /// Reads the cluster layout but sets IsSimpleTarget, so it needs at least 17 fields.
        /// </summary>
        public void Shashutsu_SimpleTarget(string args)
        {
            if (currentEffect == null) { return; }
            FireballParams fireballParams = GetClusterParams(args);
            fireballParams.IsSimpleTarget = true;
            ShashutsuActual(fireballParams);
        }

        public void Shashutsu_Homing(string args)
        {
            if (currentEffect == null) { return; }
            FireballParams fireballParams = GetFireballParams(args);
            fireballParams.IsHoming = true;
            ShashutsuActual(fireballParams);
        }

        public void ShashutsuCluster_Homing(string args)
        {
            if (currentEffect == null) { return; }
            FireballParams fireballParams = GetClusterParams(args);
            fireballParams.IsHoming = true;
            ShashutsuActual(fireballParams);
        }

        public void Shashutsu_SimpleTarget_Homing(string args)
        {
            if (currentEffect == null) { return; }
            FireballParams fireballParams = GetClusterParams(args);
            fireballParams.IsSimpleTarget = true;
            fireballParams.IsHoming = true;
            ShashutsuActual(fireballParams);
        }

        /// <summary>
        /// Uses the shorter 6-field layout read by GetFireballTsuijuParams.
        /// </summary>
        public void Shashutsu_Tsuiju(string args)
        {
            if (currentEffect == null) { return; }

            ShashutsuActual(GetFireballTsuijuParams(args));
        }

        /// <summary>
        /// Shared tail of the plain handlers: spawn at this object's position with no offset,
        /// orient to the actor, then fire; a missing template ends the call silently.
        /// </summary>
        private void ShashutsuActual(FireballParams p)
        {
            GameObject effect = GetEffect(p.effectName);

            if (effect == null) { return; }

            effect.SetActive(true);
            effect.transform.position = transform.position;
            SetEffectRotation(effect);
            Fire(effect, p);
        }

        /// <summary>
        /// Like ShashutsuActual but shifts the spawn point by offsets given in tenths of a unit,
        /// e.g. xPosOffset 5 and yPosOffset -2 move it 0.5 forward and 0.2 down.
        /// </summary>
        public void ShashutsuPositionOffset(string args)
        {
            if (currentEffect == null) { return; }
            FireballParams fireballParams = GetPosOffsetFireballParams(args);
            // Checked after parsing, so a short argument string still fails before the battle-end
            // test is reached.
            if (PhotonSingleton<BattleManager>.Instance.IsBattleEnd) { return; }

            GameObject effect = GetEffect(fireballParams.effectName);
            if (effect == null) { return; }

            effect.SetActive(true);
            var fireballPos = transform.position;

            // Without an actor the horizontal offset is skipped entirely, while the vertical one
            // below still applies.
            if (actor != null)
            {
                // Facing left mirrors the horizontal offset so it always points forward.
                if (actor.IsFacingLeft())
                {
                    fireballPos.x -= fireballParams.xPosOffset * 0.1f;
                }
                else
                {
                    fireballPos.x += fireballParams.xPosOffset * 0.1f;
                }
            }

            fireballPos.y += fireballParams.yPosOffset * 0.1f;

            effect.transform.position = fireballPos;
            SetEffectRotation(effect);
            Fire(effect, fireballParams);
        }

        /// <summary>
        /// Same steps as ShashutsuPositionOffset with homing turned on before spawning.
        /// </summary>
        public void ShashutsuPositionOffset_Homing(string args)
        {
            if (currentEffect == null) { return; }
            FireballParams fireballParams = GetPosOffsetFireballParams(args);
            fireballParams.IsHoming = true;
            if (PhotonSingleton<BattleManager>.Instance.IsBattleEnd) { return; }

            GameObject effect = GetEffect(fireballParams.effectName);
            if (effect == null) { return; }

            effect.SetActive(true);
            var fireballPos = transform.position;

            if (actor != null)
            {
                if (actor.IsFacingLeft())
                {
                    fireballPos.x -= fireballParams.xPosOffset * 0.1f;
                }
                else
                {
                    fireballPos.x += fireballParams.xPosOffset * 0.1f;
                }
            }

            fireballPos.y += fireballParams.yPosOffset * 0.1f;

            effect.transform.position = fireballPos;
            SetEffectRotation(effect);
            Fire(effect, fireballParams);
        }

        /// <summary>
        /// Normal 14-field layout with the turret flag set.
        /// </summary>
        public void Shashutsu_RangerJobEffect(string args)
        {
            if (currentEffect == null) { return; }

            var param = GetFireballParams(args);
            param.IsTurret = true;
            ShashutsuActual(param);
        }

        /// <summary>
        /// Args are name, speed, start and time; repeated events for one name stack, and Fire
        /// applies them in the order they arrived.
        /// </summary>
        public void BulletSpeed_EaseIn(string args)
        {
            BulletSpeedParams param = GetBulletSpeedParams(args);
            if (!easeInDict.ContainsKey(param.effectName))
            {
                easeInDict.Add(param.effectName, new List<BulletSpeedParams>());
            }
            easeInDict[param.effectName].Add(param);
        }

        public void BulletSpeed_EaseOut(string args)
        {
            BulletSpeedParams param = GetBulletSpeedParams(args);
            if (!easeOutDict.ContainsKey(param.effectName))
            {
                easeOutDict.Add(param.effectName, new List<BulletSpeedParams>());
            }
            easeOutDict[param.effectName].Add(param);
        }

        /// <summary>
        /// First arg is read as a float and second as an integer before both go to the camera
        /// manager.
        /// </summary>
        public void ShakeCamera(string args)
        {
            string[] parameters = args.GetArgs();
            PhotonSingleton<CameraManager>.Instance.Shake(parameters[0].ToSingle(), parameters[1].ToInt32());
        }

        /// <summary>
        /// Marks the actor as mid huge attack; only non-ally actors are registered with the sync
        /// manager, but the background effect plays for every actor.
        /// </summary>
        public void EnemyHugeAttack()
        {
            this.actor.InHugeAttack = true;

            if (this.actor.Status.ActorType != ActorType.Ally)
            {
                PhotonSingleton<BattleSyncDataManager>.Instance.SetDarknessSkill(this.actor);
            }

            Singleton<BattleEffectManager>.Instance.PlayHugeAttackBackgroundEffect();
        }

        /// <summary>
        /// Undoes EnemyHugeAttack in the same order: flag, sync registration for non-allies, then
        /// background reset.
        /// </summary>
        public void EnemyHugeAttackEnd()
        {
            this.actor.InHugeAttack = false;

            if (this.actor.Status.ActorType != ActorType.Ally)
            {
                PhotonSingleton<BattleSyncDataManager>.Instance.RemoveDarknessSkill(this.actor);
            }

            Singleton<BattleEffectManager>.Instance.ResetBackgroundEffect();
        }

        /// <summary>
        /// Lookup order is a cached copy under the holder, then a direct child of currentEffect,
        /// then a retry with "_c" removed, else null.
        /// </summary>
        private GameObject GetEffect(string effectName)
        {
            Transform copy;

            // copied effects
            Transform _fireballCopyHolder = currentEffect.transform.Find(FireballCopyName);
            // A cached copy is detached and handed out, so each cached copy is returned only once.
            if (_fireballCopyHolder != null && _fireballCopyHolder.Find(effectName) != null)
            {
                copy = _fireballCopyHolder.Find(effectName);
                // Unparenting removes it from the holder so the next Find returns a different copy
                // or falls through to instantiation.
                copy.parent = null;

                return copy.gameObject;
            }

            copy = currentEffect.transform.Find(effectName);
            if (copy == null)
            {
                // Lets charged names fall back to the plain template, e.g. a missing "fire_c" is
                // retried as "fire"; Replace strips every "_c" in the name, not only the last.
                if (effectName.Right(2) == "_c")
                {
                    return GetEffect(effectName.Replace("_c", string.Empty));
                }
                else
                {
                    return null;
                }
            }

            // When this object carries SkillParams, a spare copy is stored for the next call
            // before the one being returned is instantiated.
            if (GetComponent<SkillParams>() != null)
            {
                Skill skill = GetComponent<SkillParams>().Skill;

                // The holder lives under the skill's effect asset rather than under currentEffect,
                // which is where the first branch looks for it.
                _fireballCopyHolder = skill.EffectAsset.transform.Find(FireballCopyName);
                if (_fireballCopyHolder == null)
                {
                    _fireballCopyHolder = new GameObject(FireballCopyName)
                    {
                        transform =
                        {
                            parent = skill.EffectAsset.transform,
                        }
                    }.transform;
                }

                // Named after effectName so the cached-copy Find above matches it on a later call.
                GameObject gameObject = Instantiate(copy.gameObject);
                if (gameObject != null)
                {
                    gameObject.name = effectName;
                    gameObject.transform.parent = _fireballCopyHolder;
                }
            }

            // Always a new instance, leaving the template itself under currentEffect for later
            // calls.
            return Instantiate(copy.gameObject);
        }

        /// <summary>
        /// Sound setup happens even when collider data is missing; in that case the method returns
        /// before movement is started.
        /// </summary>
        private void Fire(GameObject fireball, FireballParams fireballParams)
        {
            SoundEventController soundEventController = fireball.GetComponent<SoundEventController>();
            if (soundEventController != null)
            {
                soundEventController.SetActor(actor, false);

                if (skilSEID != 0)
                {
                    soundEventController.SetSkillID(skilSEID);
                }
            }

            SkillColliderParams skillColliderParams = GetComponent<SkillColliderParams>();
            SkillColliderParams bulletSkillCollider = fireball.GetComponent<SkillColliderParams>();

            if (skillColliderParams == null || bulletSkillCollider == null)
            {
                return;
            }

            // The bullet keeps its own SkillParams object, and the launcher's values are then
            // copied into it.
            bulletSkillCollider.SkillParams = fireball.GetComponent<SkillParams>();
            bulletSkillCollider.CopySkillParams(skillColliderParams.SkillParams);
            bulletSkillCollider.SkillType = skillColliderParams.SkillType;
            // Only the value 1 makes the projectile remain; any other value, including 2, counts
            // as not remaining.
            bulletSkillCollider.IsRemain = fireballParams.isRemain == 1;
            bulletSkillCollider.HitNum = fireballParams.hitNum;
            bulletSkillCollider.FocusingAllyViewID = skillColliderParams.FocusingAllyViewID;
            // In simple-target mode with a recorded hit actor, the bullet locks onto that actor,
            // and the params are marked so the movement also uses it.
            if (skillColliderParams.IsSimpleTarget && skillColliderParams.HitActorViewID != 0)
            {
                bulletSkillCollider.FocusingEnemyViewID = skillColliderParams.HitActorViewID;
                fireballParams.IsSimpleTarget = true;
                fireballParams.HitActorViewID = skillColliderParams.HitActorViewID;
            }
            else
            {
                bulletSkillCollider.FocusingEnemyViewID = skillColliderParams.FocusingEnemyViewID;
            }

            // Projectiles that do not remain are listed under currentEffect in the actor's
            // SkillEffects map, created on first use; remaining ones go to BattleEffectManager
            // instead.
            if (!bulletSkillCollider.IsRemain)
            {
                if (!actor.AnimationEventController.SkillEffects.ContainsKey(currentEffect))
                {
                    actor.AnimationEventController.SkillEffects.Add(currentEffect, new List<GameObject>());
                }

                actor.AnimationEventController.SkillEffects[currentEffect].Add(fireball);
            }
            else
            {
                Singleton<BattleEffectManager>.Instance.AddAliveEffect(fireball);
            }

            // Ease entries are applied before Fire so they are in place when movement begins.
            FireballMovement fireballMovement = fireball.GetComponent<FireballMovement>();
            if (easeInDict.ContainsKey(fireballParams.effectName))
            {
                foreach (var param in easeInDict[fireballParams.effectName])
                {
                    fireballMovement.EaseIn(param);
                }
            }
            if (easeOutDict.ContainsKey(fireballParams.effectName))
            {
                foreach (var param in easeOutDict[fireballParams.effectName])
                {
                    fireballMovement.EaseOut(param);
                }
            }

            fireballMovement.Fire(fireballParams, bulletSkillCollider, transform);
        }

        /// <summary>
        /// Layout: name, float speed, integer start, integer time; fewer than four fields throws on
        /// indexing.
        /// </summary>
        private BulletSpeedParams GetBulletSpeedParams(string args)
        {
            string[] parameters = args.GetArgs();

            BulletSpeedParams param = new BulletSpeedParams();
            param.effectName = parameters[0];
            param.speed = parameters[1].ToSingle();
            param.startAt = parameters[2].ToInt32();
            param.time = parameters[3].ToInt32();

            return param;
        }

        /// <summary>
        /// Keeps the launcher's x and z local rotation and sets only y; allies use unit scale,
        /// others scale x and y by UnitSize. For UnitSize 1.5 facing left the result is rotation y
        /// -180 and scale (1.5, 1.5, -1).
        /// </summary>
        private void SetEffectRotation(GameObject effect)
        {
            Vector3 effectRotation = transform.localRotation.eulerAngles;
            Vector3 effectScale;

            if (actor.Status.ActorType == ActorType.Ally)
            {
                effectScale = Vector3.one;
            }
            else
            {
                effectScale = new Vector3(actor.UnitSize, actor.UnitSize, 1.0f);
            }

            if (actor != null)
            {
                if (actor.IsFacingLeft())
                {
                    effectRotation.y = -180.0f;
                    effectScale.z = -1.0f;
                }
                else
                {
                    effectRotation.y = 0.0f;
                }
            }

            effect.transform.localRotation = Quaternion.Euler(effectRotation);
            effect.transform.localScale = effectScale;
        }

        /// <summary>
        /// Fixed 14-field layout from index 0 (name) to 13 (groundHit); movement fields are floats,
        /// flags and counts are integers.
        /// </summary>
        private FireballParams GetFireballParams(string args)
        {
            string[] parameters = args.GetArgs();

            FireballParams fireballParams = new FireballParams();
            fireballParams.effectName = parameters[0];
            fireballParams.speed = parameters[1].ToSingle();
            fireballParams.angleModulus = parameters[2].ToSingle();
            fireballParams.gravityScale = parameters[3].ToInt32();
            fireballParams.faceTarget = parameters[4].ToInt32();
            fireballParams.startAt = parameters[5].ToInt32();
            fireballParams.endAt = parameters[6].ToInt32();
            fireballParams.time = parameters[7].ToInt32();
            fireballParams.turnRate = parameters[8].ToInt32();
            fireballParams.canRepel = parameters[9].ToInt32();
            fireballParams.isRemain = parameters[10].ToInt32();
            fireballParams.isPenetrative = parameters[11].ToInt32();
            fireballParams.hitNum = parameters[12].ToInt32();
            fireballParams.groundHit = parameters[13].ToInt32();

            // A completed charge or a charged current effect adds "_c", and GetEffect falls back
            // to the plain name when no charged template exists.
            if (actor.IsChargeComplete || currentEffect.name.HasString("_c"))
            {
                fireballParams.effectName += "_c";
            }

            return fireballParams;
        }

        /// <summary>
        /// Same first 14 fields as GetFireballParams, then cluster name, timing and point at 14 to
        /// 16, which are required.
        /// </summary>
        private FireballParams GetClusterParams(string args)
        {
            string[] parameters = args.GetArgs();

            FireballParams fireballParams = new FireballParams();
            fireballParams.effectName = parameters[0];
            fireballParams.speed = parameters[1].ToSingle();
            fireballParams.angleModulus = parameters[2].ToSingle();
            fireballParams.gravityScale = parameters[3].ToInt32();
            fireballParams.faceTarget = parameters[4].ToInt32();
            fireballParams.startAt = parameters[5].ToInt32();
            fireballParams.endAt = parameters[6].ToInt32();
            fireballParams.time = parameters[7].ToInt32();
            fireballParams.turnRate = parameters[8].ToInt32();
            fireballParams.canRepel = parameters[9].ToInt32();
            fireballParams.isRemain = parameters[10].ToInt32();
            fireballParams.isPenetrative = parameters[11].ToInt32();
            fireballParams.hitNum = parameters[12].ToInt32();
            fireballParams.groundHit = parameters[13].ToInt32();

            fireballParams.clusterName = parameters[14];
            fireballParams.clusterTiming = parameters[15].ToInt32();
            fireballParams.clusterPoint = parameters[16].ToInt32();

            // Optional trailing fields: with 17 args clusterHitNum becomes 1 and BranchNum 0; with
            // 19 args both are read from the string.
            if (18 <= parameters.Length)
            {
                fireballParams.clusterHitNum = parameters[17].ToInt32();
            }
            else
            {
                fireballParams.clusterHitNum = 1;
            }

            if (19 <= parameters.Length)
            {
                fireballParams.BranchNum = parameters[18].ToInt32();
            }
            else
            {
                fireballParams.BranchNum = 0;
            }

            // Both names get the suffix, so the cluster part also switches to its charged variant.
            if (actor.IsChargeComplete || currentEffect.name.HasString("_c"))
            {
                fireballParams.effectName += "_c";
                fireballParams.clusterName += "_c";
            }

            return fireballParams;
        }

        /// <summary>
        /// Different field order from the other layouts: time at 1, canRepel at 2, isPenetrative at
        /// 3, isRemain at 4, hitNum at 5; speed, angle and similar fields keep their defaults.
        /// </summary>
        private FireballParams GetFireballTsuijuParams(string args)
        {
            string[] parameters = args.GetArgs();

            FireballParams fireballParams = new FireballParams();
            fireballParams.effectName = parameters[0];
            fireballParams.time = parameters[1].ToInt32();
            fireballParams.canRepel = parameters[2].ToInt32();
            fireballParams.isPenetrative = parameters[3].ToInt32();
            fireballParams.isRemain = parameters[4].ToInt32();
            fireballParams.hitNum = parameters[5].ToInt32();

            if (actor.IsChargeComplete || currentEffect.name.HasString("_c"))
            {
                fireballParams.effectName += "_c";
            }

            fireballParams.IsTsuiju = true;

            return fireballParams;
        }

        /// <summary>
        /// Standard 14 fields plus float x and y offsets at 14 and 15, measured in tenths of a unit
        /// by ShashutsuPositionOffset.
        /// </summary>
        private FireballParams GetPosOffsetFireballParams(string args)
        {
            string[] parameters = args.GetArgs();

            FireballParams fireballParams = new FireballParams();
            fireballParams.effectName = parameters[0];
            fireballParams.speed = parameters[1].ToSingle();
            fireballParams.angleModulus = parameters[2].ToSingle();
            fireballParams.gravityScale = parameters[3].ToInt32();
            fireballParams.faceTarget = parameters[4].ToInt32();
            fireballParams.startAt = parameters[5].ToInt32();
            fireballParams.endAt = parameters[6].ToInt32();
            fireballParams.time = parameters[7].ToInt32();
            fireballParams.turnRate = parameters[8].ToInt32();
            fireballParams.canRepel = parameters[9].ToInt32();
            fireballParams.isRemain = parameters[10].ToInt32();
            fireballParams.isPenetrative = parameters[11].ToInt32();
            fireballParams.hitNum = parameters[12].ToInt32();
            fireballParams.groundHit = parameters[13].ToInt32();
            fireballParams.xPosOffset = parameters[14].ToSingle();
            fireballParams.yPosOffset = parameters[15].ToSingle();

            if (actor.IsChargeComplete || currentEffect.name.HasString("_c"))
            {
                fireballParams.effectName += "_c";
            }

            return fireballParams;
        }

        /// <summary>
        /// Picks a random point near this object: the integer Range excludes its upper bound, so an
        /// arg of 20 gives 0 to 19 hundredths, and an arg of 0 gives 0.
        /// </summary>
        public void SetRandomShot(string args)
        {
            string[] parameters = args.GetArgs();

            int xPosOffset = 0;
            int yPosOffset = 0;
            int RPosOffset = 0;

            xPosOffset = UnityEngine.Random.Range(0, parameters[0].ToInt32());
            yPosOffset = UnityEngine.Random.Range(0, parameters[1].ToInt32());
            // Rotation magnitude uses integer halving, e.g. 30 gives 0 to 14; the sign is negative
            // for draws 25 to 49, which is 25 of the 49 possible values.
            if (parameters[2].ToInt32() != 0)
            {
                RPosOffset = UnityEngine.Random.Range(0, parameters[2].ToInt32() / 2);
                RPosOffset = (UnityEngine.Random.Range(1, 50) >= 25 ? -RPosOffset : RPosOffset);
            }

            if (actor != null)
            {
                if (actor.IsFacingLeft())
                {
                    // Only the x offset is mirrored for a left-facing actor; y and rotation are
                    // unchanged.
                    xPosOffset = -xPosOffset;
                }
                actor.SetRandomEffectShot(gameObject, gameObject.transform.position.x + xPosOffset * 0.01f, gameObject.transform.position.y + yPosOffset * 0.01f, RPosOffset);
            }
        }

        /// <summary>
        /// Unlike SetRandomShot, the result is an absolute position rather than an offset from this
        /// object, and x is scaled by the wall position. With wall 10 and args 100 and 50, x is
        /// drawn from -10 to 5.
        /// </summary>
        public void SetWorldRandomShot(string args)
        {
            string[] parameters = args.GetArgs();

            float xPosOffset = 0.0f;
            float yPosOffset = 0.0f;
            int RPosOffset = 0;

            xPosOffset = UnityEngine.Random.Range(PhotonSingleton<BattleManager>.Instance.BackgroundGenerator.GetxWallPosition() * parameters[0].ToSingle() * 0.01f * -1.0f, PhotonSingleton<BattleManager>.Instance.BackgroundGenerator.GetxWallPosition() * parameters[1].ToSingle() * 0.01f);
            // Float Range includes both ends, so y lies between the third and fourth args in
            // hundredths.
            yPosOffset = UnityEngine.Random.Range(parameters[2].ToSingle() * 0.01f, parameters[3].ToSingle() * 0.01f);
            if (parameters[4].ToInt32() != 0)
            {
                RPosOffset = UnityEngine.Random.Range(0, parameters[4].ToInt32() / 2);
                RPosOffset = (UnityEngine.Random.Range(1, 50) >= 25 ? -RPosOffset : RPosOffset);
            }

            if (actor != null)
            {
                if (actor.IsFacingLeft())
                {
                    // Mirroring negates the world x itself, so a left-facing actor flips the point
                    // across x = 0.
                    xPosOffset = -xPosOffset;
                }
                actor.SetRandomEffectShot(gameObject, xPosOffset, yPosOffset, RPosOffset);
            }
        }
    }
}
