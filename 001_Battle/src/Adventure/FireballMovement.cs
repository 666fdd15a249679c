/*
 * Drives one spawned skill projectile from launch until it destroys itself. Fire copies the
 * attacking character's target, decoy and facing state, then starts one movement mode: a
 * Rigidbody2D throw (angleModulus 1 or 2), pinning to the attacker (IsTsuiju), or frame-stepped
 * straight or homing flight, with the FaceTargetHoming variants aiming first. In every mode,
 * coroutines also play the intro and loop clips, count down fireballParams.time frames, and
 * consume one queued impact frame from the character. HitAnim and BranchAnimation set isDestroyed
 * and restart DestroyEffect with zero frames, while a ground hit plays the destroy clip; each can
 * spawn a detached cluster effect. Most coroutines are started and stopped by string name, so a
 * renamed coroutine must be renamed in every StopCoroutine call too.
 */
using System.Collections;
using Battle;
using UnityEngine;

namespace Adventure {
  public class FireballMovement : MonoBehaviour {
    /// <summary>
    /// Easing curve signature (time, begin, change, duration) that EaseCoroutine uses to reshape
    /// bulletSpeed.
    /// </summary>
    private delegate double Ease(double t, double b, double c, double d);

    private AdventureMiniCharaController CtrlChara;
    private Transform myTransform;
    private Transform targetTransform;
    private Transform attackerTransform;
    private FireballParams fireballParams;
    private Transform mybatteryTrans;
    private ShashutsuEventController shashutsuEventController;
    private Vector3 targetPosition;
    private bool isFacingLeft;
    /// <summary>
    /// Current Lerp factor for homing turns. It starts at zero and grows by turnRateAcceleration
    /// per second, so a homing shot turns slowly at first and more sharply later.
    /// </summary>
    private float turnRate;
    private float bulletSpeed;
    /// <summary>
    /// Per-second growth of turnRate. Fire replaces this default with fireballParams.turnRate * 0.1
    /// on the non-throw path.
    /// </summary>
    private float turnRateAcceleration = 10f;
    /// <summary>
    /// Largest distance, in world units, from the launch point at which an archer's aimed shot
    /// (faceTarget 1) may place its target point.
    /// </summary>
    private float LengthMax = 8.75f;
    /// <summary>
    /// Set once the projectile commits to a hit or branch ending. It stops HitAnim and
    /// BranchAnimation from running twice and lets a running DestroyEffect timer quit early.
    /// </summary>
    private bool isDestroyed;

    // 自身のスキルIDの保存用
    private int skillID;

    // デコイ判定追加
    private bool decoyTarget;
    private Vector3 decoyPostion;

    private void Awake() {
      myTransform = transform;
    }

    /// <summary>
    /// Makes sure a ShashutsuEventController exists, because HitAnim forwards hit targets to it.
    /// </summary>
    private void Start() {
      shashutsuEventController = gameObject.GetComponent<ShashutsuEventController>();
      if (shashutsuEventController == null) {
        shashutsuEventController = gameObject.AddComponent<ShashutsuEventController>();
      }
    }

    /// <summary>
    /// Entry point called after spawning. Skill id, decoy flag and position, and facing are copied
    /// at launch, so later changes to those values on the character do not affect this projectile.
    /// It then starts one movement mode plus the animation, lifetime and impact-frame coroutines.
    /// </summary>
    public void Fire(FireballParams fireballParams, AdventureMiniCharaController ctrlChara, Transform batteryTrans) {
      CtrlChara = ctrlChara;
      this.fireballParams = fireballParams;
      bulletSpeed = fireballParams.speed;
      skillID = ctrlChara.CurrentSkillId;

      // デコイ判定追加
      decoyTarget = CtrlChara.isTagetDecoy;
      decoyPostion = ctrlChara.DecoyPosition;

      mybatteryTrans = batteryTrans;
      attackerTransform = ctrlChara.transform;
      // Only projectiles with a positive BranchNum are handed to the character, and
      // BranchAnimation ignores any call whose number differs from BranchNum.
      if (fireballParams.BranchNum > 0)
        ctrlChara.SetBrancFireballObj(this);

      isFacingLeft = ctrlChara.CtrlAnimEvent.IsFacingLeft();
      // Cleared when the target slot is empty. Homing then never steers.
      var isTargeted = true;

      // angleModulus 1 and 2 hand motion to Rigidbody2D physics. Every other mode moves the
      // transform directly each frame.
      if (fireballParams.angleModulus == 1f || fireballParams.angleModulus == 2f) {
        Throw(ctrlChara, batteryTrans);
      }
      else if (fireballParams.IsTsuiju) {
        StartCoroutine("Tsuiju");
      }
      else {
        if (fireballParams.angleModulus == 3f) {
          StartCoroutine("FreezeRotation");
        }

        // 弓遠距離スキルの立ち位置調整
        if (ctrlChara.GetJob() == Job.Archer && !fireballParams.IsSimpleTarget && fireballParams.HitActorViewID == 0) {
          targetPosition = Vector3.zero;
        }
        else {
          // TargetId indexes the mini-character table or the enemy table, depending on TargetType.
          var targetObject = ctrlChara.TargetType == AdventureData.LoadType.MINI_CHARA
            ? Singleton<AdventureController>.Instance.ctrlData.SetMiniChara[ctrlChara.TargetId]
            : Singleton<AdventureController>.Instance.ctrlData.SetEnemy[ctrlChara.TargetId];
          if (targetObject != null) {
            // A decoy target aims at the stored decoy position lifted 1 unit, and a real target
            // aims 0.5 unit above its pivot. targetTransform is stored in both cases, so IsHoming
            // later follows that object's transform.
            targetPosition = decoyTarget ? decoyPostion : targetObject.transform.position;
            targetPosition.y += decoyTarget ? 1f : 0.5f;
            targetTransform = targetObject.transform;
          }
          else {
            isTargeted = false;
            // With no target object, the aim point becomes the launch point.
            targetPosition = batteryTrans.position;
          }

          // Archer aimed shots clamp the target to LengthMax from the launch point and rotate
          // along the aim line. Example: launch at (0,0) and target at (10,0) give magnitude 10 >
          // 8.75, so the target moves to (8.75,0).
          if (ctrlChara.GetJob() == Job.Archer && fireballParams.faceTarget == 1) {
            var endPos = (Vector2) targetPosition;
            var diff = Vector2.zero;
            // 弓兵の弾用距離調整
            if (batteryTrans != null) {
              diff = endPos - new Vector2(batteryTrans.localPosition.x, batteryTrans.localPosition.y);
              if (diff.magnitude > LengthMax) {
                var nor = diff.normalized * LengthMax;
                targetPosition = new Vector3(batteryTrans.localPosition.x + nor.x, batteryTrans.localPosition.y + nor.y, targetPosition.z);
              }
            }
            else {
              // Without a battery transform, the character's x and its UnitModel's y are used as
              // the launch point.
              diff = endPos - new Vector2(ctrlChara.transform.position.x, ctrlChara.UnitModel.transform.position.y);
              if (diff.magnitude > LengthMax) {
                var nor = diff.normalized * LengthMax;
                targetPosition = new Vector3(ctrlChara.transform.position.x + nor.x, ctrlChara.UnitModel.transform.position.y + nor.y, targetPosition.z);
              }
            }

            // 弾の角度変形
            var rot = Quaternion.Euler(new Vector3(0f, 0f, Mathf.Atan2(diff.y, diff.x) * Mathf.Rad2Deg))
                      * Quaternion.Euler(new Vector3(transform.rotation.eulerAngles.y, 0, 0));
            myTransform.rotation = rot;
          }
        }

        // Example: turnRate 50 gives an acceleration of 5, so after one second of steering the
        // Lerp factor has reached 5.
        turnRateAcceleration = fireballParams.turnRate * 0.1f;

        // With angleModulus 5, archers move the projectile to x and y zero (keeping its z) and
        // clear its local rotation.
        if (fireballParams.angleModulus == 5f && ctrlChara != null && ctrlChara.GetJob() == Job.Archer) {
          var pos = myTransform.position;
          targetPosition = Vector3.zero;
          myTransform.position = new Vector3(targetPosition.x, targetPosition.y, myTransform.position.z);
          myTransform.localRotation = Quaternion.identity;
        }

        // faceTarget 1 and 2 aim first and then run Homing. Other values go straight to Homing,
        // where faceTarget 3 also keeps the sprite level and facing its direction of travel.
        if (fireballParams.faceTarget == 1) {
          StartCoroutine("FaceTargetHoming", isTargeted);
        }
        else if (fireballParams.faceTarget == 2) {
          StartCoroutine("FaceTargetHoming2", isTargeted);
        }
        else {
          StartCoroutine("Homing", isTargeted);
        }
      }

      StartCoroutine("FireballAnim");
      StartCoroutine("DestroyEffect", fireballParams.time);
      StartCoroutine("DestroyEffectCoroutine");
    }

    /// <summary>
    /// Launches a physics projectile: it sets gravity from fireballParams, then applies a single
    /// force toward the target or straight ahead.
    /// </summary>
    private void Throw(AdventureMiniCharaController sc, Transform batteryTrans) {
      var rb = GetComponent<Rigidbody2D>();
      if (rb == null) {
        rb = gameObject.AddComponent<Rigidbody2D>();
      }
      // gravityScale is a percentage, and 0 means the default: 0 gives 1.0 and 50 gives 0.5.
      rb.gravityScale = (fireballParams.gravityScale == 0 ? 100 : fireballParams.gravityScale) * 0.01f;

      var power = (Vector2) transform.right;
      var targetId = CtrlChara.TargetId;
      // TargetId 0 means there is no target, so the shot goes along transform.right.
      if (targetId != 0) {
        var targetPos = (Vector2) (decoyTarget
          ? decoyPostion
          : (sc.TargetType == AdventureData.LoadType.MINI_CHARA
            ? Singleton<AdventureController>.Instance.ctrlData.SetMiniChara[sc.TargetId].transform.position
            : Singleton<AdventureController>.Instance.ctrlData.SetEnemy[sc.TargetId].transform.position));
        targetPos.y += 0.5f;
        var diff = targetPos - new Vector2(batteryTrans.localPosition.x, batteryTrans.localPosition.y);
        diff = diff.normalized;
        // If the target lies behind the facing direction, the throw keeps its own forward
        // direction. Otherwise it follows the normalized line to the target. The force magnitude
        // is speed * 10, so speed 3 gives 30.
        if (sc.CtrlAnimEvent.IsFacingLeft() && diff.x > 0f || !sc.CtrlAnimEvent.IsFacingLeft() && diff.x < 0f) {
          power = new Vector2(transform.right.x * (bulletSpeed * 10f), transform.right.y * (bulletSpeed * 10f));
        }
        else {
          power = new Vector2(diff.x * (bulletSpeed * 10f), diff.y * (bulletSpeed * 10f));
        }
      }
      else {
        power = new Vector2(transform.right.x * (fireballParams.speed * 10f), transform.right.y * (fireballParams.speed * 10f));
      }

      rb.AddForce(power);
      power = new Vector2(transform.right.x * (fireballParams.speed * 10f), transform.right.y * (fireballParams.speed * 10f));
      StartCoroutine("ThrowAngleCoroutine");
    }

    /// <summary>
    /// For fireballParams.time physics frames, this mirrors the sprite for left facing, can align
    /// rotation to velocity, and applies gravity only inside the startAt/endAt window.
    /// </summary>
    private IEnumerator ThrowAngleCoroutine() {
      var rot = transform.rotation.z;
      var rb = GetComponent<Rigidbody2D>();
      int i = 0;
      while (i < fireballParams.time) {
        // DestroyEffectCoroutine can destroy the Rigidbody2D, which ends this loop.
        if (rb == null) {
          break;
        }

        if (isFacingLeft) {
          gameObject.transform.rotation = Quaternion.Euler(0f, 0f, rb.rotation) * Quaternion.Euler(180f, 0f, 0f);
        }

        // angleModulus 2 turns the body toward its velocity heading. The first frame is skipped,
        // when velocity may still be zero.
        if (fireballParams.angleModulus == 2f && i != 0) {
          rb.rotation = Mathf.Atan2(rb.velocity.y, rb.velocity.x) * Mathf.Rad2Deg;
        }

        // Gravity applies only while startAt < i and (endAt is 0 or i < endAt). Example: startAt 5
        // and endAt 20 apply gravity on frames 6 to 19, and endAt 0 keeps it on from frame 6 to
        // the end.
        if (fireballParams.startAt < i && (fireballParams.endAt == 0 || i < fireballParams.endAt)) {
          rb.gravityScale = (fireballParams.gravityScale == 0 ? 100 : fireballParams.gravityScale) * 0.01f;
        }
        else {
          rb.gravityScale = 0f;
        }

        yield return Waits.Wait;
        i++;
      }
    }

    /// <summary>
    /// Holds the projectile on the attacker's position for fireballParams.time frames. If the
    /// attacker is gone, the projectile stays where it is.
    /// </summary>
    private IEnumerator Tsuiju() {
      int i = 0;
      while (i < fireballParams.time) {
        if (attackerTransform != null) {
          transform.position = attackerTransform.position;
        }

        yield return Waits.Wait;
        i++;
      }
    }

    /// <summary>
    /// Runs until stopped by name. When the projectile points into the right half (z from 270
    /// through 0 to 90 degrees), active children get identity rotation and z scale 1. Otherwise
    /// they get z scale -1, so they follow only the left or right direction, not the full angle.
    /// </summary>
    private IEnumerator FreezeRotation() {
      var children = GetComponentsInChildren<Transform>(true);
      while (true) {
        for (int i = 0; i < children.Length; i++) {
          // Skips destroyed entries, the root itself and inactive children. The child list is
          // gathered once, so children added later are not handled.
          if (children[i] == null || children[i] == transform || !children[i].gameObject.activeSelf) {
            continue;
          }

          Quaternion rot;
          Vector3 scale;
          if (0f <= transform.rotation.eulerAngles.z && transform.rotation.eulerAngles.z <= 90f ||
              270f <= transform.rotation.eulerAngles.z && transform.rotation.eulerAngles.z <= 360f) {
            rot = Quaternion.identity;
            scale = children[i].localScale;
            scale.z = 1f;
          }
          else {
            rot = children[i].rotation;
            rot.y = -180f;
            scale = children[i].localScale;
            scale.z = -1f;
          }

          children[i].localScale = scale;
          children[i].rotation = rot;
        }

        yield return Waits.Wait;
      }
    }

    /// <summary>
    /// Frame-stepped flight for fireballParams.time frames. Inside the startAt/endAt window it
    /// steers toward targetPosition while homing is on. It always moves forward along its local x
    /// axis at bulletSpeed, so EaseCoroutine speed changes apply at once.
    /// </summary>
    private IEnumerator Homing(bool homing) {
      // angleModulus 4 tilts the launch angle by gravityScale degrees, mirrored for left facing.
      if (fireballParams.angleModulus == 4f) {
        Quaternion r;
        if (isFacingLeft) {
          r = Quaternion.Euler(0, 0, -fireballParams.gravityScale) * myTransform.rotation;
        }
        else {
          r = Quaternion.Euler(0, 0, fireballParams.gravityScale) * myTransform.rotation;
        }

        myTransform.rotation = r;
      }

      int rot = 0;
      // A y euler angle above 50 marks a projectile yawed to face left. The 180-degree x flip
      // keeps steering rotations in that orientation.
      if (50 < myTransform.eulerAngles.y) {
        rot = 180;
      }

      var dir = targetPosition - myTransform.position;
      dir.z = 0;
      var angle = Mathf.Atan2(dir.y, dir.x) * Mathf.Rad2Deg;
      var rotation = Quaternion.Euler(0, 0, angle) * Quaternion.Euler(rot, 0, 0);

      var isHoming = homing;
      var prevRotation = myTransform.rotation;
      var isleft = isFacingLeft;
      var i = 0;
      while (i < fireballParams.time) {
        yield return Waits.Wait;
        if (gameObject == null) {
          yield break;
        }

        // For faceTarget 3, the flight rotation is saved in prevRotation and restored here,
        // because the end of each frame overwrites the transform with a level display rotation.
        if (fireballParams.faceTarget == 3) {
          myTransform.rotation = prevRotation;
        }

        if (fireballParams.startAt < i && (fireballParams.endAt == 0 || i < fireballParams.endAt) && isHoming) {
          // With IsHoming, the projectile follows the target's current position. Without it, the
          // point fixed at launch is used.
          if (fireballParams.IsHoming && targetTransform != null) {
            targetPosition = targetTransform.position;
          }

          if (fireballParams.IsHoming && CtrlChara != null && CtrlChara.GetJob() == Job.Archer) {
            targetPosition = Vector3.zero;
          }

          dir = targetPosition - myTransform.position;
          dir.z = 0f;
          angle = Mathf.Atan2(dir.y, dir.x) * Mathf.Rad2Deg;
          rotation = Quaternion.Euler(0f, 0f, angle) * Quaternion.Euler(rot, 0f, 0f);

          myTransform.rotation = Quaternion.Lerp(myTransform.rotation, rotation, turnRate * Time.deltaTime);
          turnRate += turnRateAcceleration * Time.deltaTime;

          // When groundHit is 0 or 1, steering switches off for good once the projectile is within
          // 1 unit of the target point.
          if (fireballParams.groundHit <= 1 && Vector2.Distance(targetPosition, myTransform.position) < 1f) {
            isHoming = false;
          }
        }

        // With groundHit above 1, forward motion stops once the last measured distance falls to
        // groundHit/100 units; for example, 150 stops 1.5 units short. dir is only refreshed
        // inside the steering window, so outside it this test uses the last value.
        if (fireballParams.groundHit <= 1 || dir.magnitude > fireballParams.groundHit / 100f) {
          transform.Translate(new Vector3(bulletSpeed * Time.deltaTime, 0f, 0f));
        }

        if (fireballParams.faceTarget == 3) {
          prevRotation = myTransform.rotation;
        }

        if (fireballParams.faceTarget == 3) {
          if (fireballParams.groundHit <= 1 || dir.magnitude > fireballParams.groundHit / 100f) {
            // Facing follows the horizontal sign of dir and stays fixed once the projectile has
            // stopped short.
            if (dir.x > 0f) {
              isleft = false;
            }
            else {
              isleft = true;
            }
          }

          if (!isleft) {
            transform.rotation = Quaternion.Euler(0f, 0f, 0f);
            transform.localScale = Vector3.one;
          }
          else {
            transform.rotation = Quaternion.Euler(0f, 180f, 0f);
            transform.localScale = new Vector3(1f, 1f, -1f);
          }
        }

        i++;
      }
    }

    /// <summary>
    /// For non-archers, snaps the rotation straight at targetPosition before handing over to
    /// Homing. Archer aimed shots were already rotated in Fire.
    /// </summary>
    private IEnumerator FaceTargetHoming(bool homing) {
      if (CtrlChara.GetJob() != Job.Archer) {
        var dir = targetPosition - myTransform.position;
        dir.z = 0;
        var angle = Mathf.Atan2(dir.y, dir.x) * Mathf.Rad2Deg;
        int rot = 0;
        if (50 < myTransform.eulerAngles.y) {
          rot = 180;
        }

        var rotation = Quaternion.Euler(0, 0, angle) * Quaternion.Euler(rot, 0, 0);
        myTransform.rotation = rotation;
      }

      // Yielding the nested coroutine keeps this one running until Homing ends.
      yield return StartCoroutine("Homing", homing);
    }

    /// <summary>
    /// Adds the target angle to the current rotation instead of replacing it, so any launch tilt is
    /// kept, then runs Homing.
    /// </summary>
    private IEnumerator FaceTargetHoming2(bool homing) {
      var dir = targetPosition - myTransform.position;
      dir.z = 0f;
      var angle = Mathf.Atan2(dir.y, dir.x) * Mathf.Rad2Deg;
      var rotation = Quaternion.Euler(0, 0, angle);
      rotation = rotation * myTransform.rotation;
      myTransform.rotation = rotation;
      yield return StartCoroutine("Homing", homing);
    }

    /// <summary>
    /// Plays the In clip (A), waits for it to finish, then switches to the Loop clip (B).
    /// </summary>
    private IEnumerator FireballAnim() {
      PlayFireballAnimation(gameObject, SkillAnimationType.In);
      while (gameObject != null && GetComponent<Animation>().isPlaying) {
        yield return Waits.Wait;
      }

      PlayFireballAnimation(gameObject, SkillAnimationType.Loop);
    }

    /// <summary>
    /// Lifetime countdown in frames. A nonzero time waits, and returns early if the object is gone
    /// or isDestroyed is set. A time of 0 skips the loop, which is how HitAnim and BranchAnimation
    /// play the hit ending at once even though isDestroyed is already true.
    /// </summary>
    private IEnumerator DestroyEffect(int time) {
      int i = 0;
      while (i < time) {
        yield return Waits.Wait;
        if (gameObject == null || isDestroyed) {
          yield break;
        }

        i++;
      }

      // Stops the motion and animation coroutines and freezes any Rigidbody2D, so the ending clip
      // plays in place.
      StopCoroutine("FreezeRotation");
      StopCoroutine("FaceTargetHoming");
      StopCoroutine("FaceTargetHoming2");
      StopCoroutine("Homing");
      StopCoroutine("FireballAnim");
      StopCoroutine("ThrowAngleCoroutine");
      StopCoroutine("Tsuiju");
      var rb = GetComponent<Rigidbody2D>();
      if (rb != null) {
        rb.gravityScale = 0f;
        rb.velocity = Vector2.zero;
      }

      // Zero means a hit ending (clip C). A flight that ran out of time plays clip D.
      if (time == 0) {
        PlayFireballAnimation(gameObject, SkillAnimationType.Hit);
      }
      else {
        PlayFireballAnimation(gameObject, SkillAnimationType.Destroy);
      }

      while (gameObject != null && GetComponent<Animation>().isPlaying) {
        yield return Waits.Wait;
      }

      if (gameObject != null) {
        Destroy(gameObject);
      }
    }

    /// <summary>
    /// Picks the first clip on the Animation whose name's End() value matches the type: A for In, B
    /// for Loop, C for Hit, D for Destroy. With no Animation or no matching clip, nothing changes.
    /// </summary>
    public void PlayFireballAnimation(GameObject effect, SkillAnimationType animType) {
      var anim = effect.GetComponent<Animation>();
      if (anim == null) {
        return;
      }

      AnimationClip clip = null;
      foreach (AnimationState item in anim) {
        var last = item.clip.name.End();
        if (animType == SkillAnimationType.In && last == "A" ||
            animType == SkillAnimationType.Loop && last == "B" ||
            animType == SkillAnimationType.Hit && last == "C" ||
            animType == SkillAnimationType.Destroy && last == "D") {
          clip = item.clip;
          break;
        }
      }

      if (clip == null) {
        return;
      }

      anim.clip = clip;
      anim.Play(clip.name);
    }

    public void EaseIn(BulletSpeedParams bulletSpeedParams) {
      StartCoroutine(EaseCoroutine(bulletSpeedParams, Easing.CircEaseIn));
    }

    public void EaseOut(BulletSpeedParams bulletSpeedParams) {
      StartCoroutine(EaseCoroutine(bulletSpeedParams, Easing.CircEaseOut));
    }

    /// <summary>
    /// Waits startAt frames, then over time frames moves bulletSpeed from its current value toward
    /// bulletSpeedParams.speed. A rising speed passes through the curve directly. A falling speed
    /// eases the size of the drop and subtracts it, so both directions share one curve shape.
    /// Example: going from 2 to 6 over 10 frames calls ease(i, 2, 4, 10) for i from 1 to 10. Equal
    /// speeds leave bulletSpeed unchanged.
    /// </summary>
    private IEnumerator EaseCoroutine(BulletSpeedParams bulletSpeedParams, Ease ease) {
      for (int i = 0; i < bulletSpeedParams.startAt; i++) {
        yield return Waits.Wait;
      }

      float baseSpeed = bulletSpeed;
      if (baseSpeed < bulletSpeedParams.speed) {
        for (int i = 1; i <= bulletSpeedParams.time; i++) {
          bulletSpeed = (float) ease(i, baseSpeed, bulletSpeedParams.speed - baseSpeed, bulletSpeedParams.time);
          yield return Waits.Wait;
        }
      }
      else if (bulletSpeedParams.speed < baseSpeed) {
        var diff = baseSpeed - bulletSpeedParams.speed;
        var easingDiff = 0f;
        for (int i = 1; i <= bulletSpeedParams.time; i++) {
          easingDiff = (float) ease(i, 0, diff, bulletSpeedParams.time);
          bulletSpeed = baseSpeed - easingDiff;
          yield return Waits.Wait;
        }
      }
    }

    /// <summary>
    /// Called on impact. Penetrative shots (isPenetrative 1) only report the target and keep
    /// flying. Otherwise only the first call has an effect: it sets isDestroyed, passes the target
    /// to ShashutsuEventController, spawns the on-hit cluster and replaces the lifetime timer with
    /// an immediate hit ending.
    /// </summary>
    public void HitAnim(Transform target, Transform partsTarget, AdventureMiniCharaController hitActor = null) {
      if (fireballParams.isPenetrative == 1) {
        if (target != null) {
          shashutsuEventController.HitPenetrate(target, partsTarget);
        }

        return;
      }

      if (isDestroyed) {
        return;
      }

      isDestroyed = true;
      if (target != null) {
        shashutsuEventController.SetAdventureCharaData(CtrlChara);
        shashutsuEventController.SetHitTargetTrans(target, partsTarget);
      }

      Cluster(true, hitActor);
      StopCoroutine("DestroyEffect");
      StartCoroutine("DestroyEffect", 0);
    }

    /// <summary>
    /// Ends the projectile when its branch number is triggered. It uses the same guard and ending
    /// as HitAnim, but with the non-hit cluster timing.
    /// </summary>
    public void BranchAnimation(int BranchAnimationNum) {
      if (fireballParams.BranchNum != BranchAnimationNum)
        return;
      if (isDestroyed)
        return;
      isDestroyed = true;

      Cluster(false);
      StopCoroutine("DestroyEffect");
      StartCoroutine("DestroyEffect", 0);
    }

    /// <summary>
    /// Spawns the optional cluster child effect. clusterTiming 1 suppresses it on hits, 0
    /// suppresses it on branch and ground endings, and any other value allows both. The effect is
    /// unparented, so the later Destroy(gameObject) of the projectile does not take it along.
    /// </summary>
    private void Cluster(bool isHitAnim, AdventureMiniCharaController hitActor = null) {
      if (fireballParams.clusterName == null) {
        return;
      }

      if (isHitAnim && fireballParams.clusterTiming == 1 || !isHitAnim && fireballParams.clusterTiming == 0) {
        return;
      }

      var clusterEffect = GetEffect(fireballParams.clusterName);
      if (clusterEffect == null) {
        return;
      }

      SetEffectRotation(clusterEffect);
      clusterEffect.transform.parent = null;
      if (isFacingLeft) {
        var scale = clusterEffect.transform.localScale;
        scale.z *= -1f;
        clusterEffect.transform.localScale = scale;
      }

      // Gives the effect its own event and remover components, tagged with the skill id copied at
      // launch.
      var effectController = clusterEffect.AddComponent<EffectEventController>();
      effectController.SetAssets(CtrlChara, clusterEffect);
      effectController.SetSkillSEID(skillID);
      var soundEventController = clusterEffect.GetComponent<SoundEventController>();
      if (soundEventController != null && CtrlChara != null) {
        soundEventController.SetSkillId(skillID, CtrlChara.chara_type != AdventureData.LoadType.MINI_CHARA);
      }

      clusterEffect.AddComponent<EffectRemover>();

      // clusterPoint 1 places the effect at ground height, then sets its y to HitEffectY (with no
      // parent, local y equals world y). 2 places it at the projectile and keeps only yaw, 3
      // combines both, and any other value uses the projectile position.
      if (fireballParams.clusterPoint == 1) {
        var vector = transform.position;
        vector.y = 0;
        clusterEffect.transform.position = vector;
        clusterEffect.transform.localPosition = new Vector3(clusterEffect.transform.localPosition.x, CtrlChara.HitEffectY, clusterEffect.transform.localPosition.z);
      }
      else if (fireballParams.clusterPoint == 2) {
        clusterEffect.transform.position = transform.position;
        var euler = clusterEffect.transform.rotation.eulerAngles;
        euler.x = 0;
        euler.z = 0;
        clusterEffect.transform.rotation = Quaternion.Euler(euler);
      }
      else if (fireballParams.clusterPoint == 3) {
        var vector = transform.position;
        vector.y = 0;
        clusterEffect.transform.position = vector;
        clusterEffect.transform.localPosition = new Vector3(clusterEffect.transform.localPosition.x, CtrlChara.HitEffectY, clusterEffect.transform.localPosition.z);
        var euler = clusterEffect.transform.rotation.eulerAngles;
        euler.x = 0;
        euler.z = 0;
        clusterEffect.transform.rotation = Quaternion.Euler(euler);
      }
      else {
        clusterEffect.transform.position = transform.position;
      }
    }

    /// <summary>
    /// Finds a direct child by name. If none is found and the name ends in "_c", it retries with
    /// "_c" removed, so "fire_c" falls back to "fire". The found child is activated, given a
    /// SoundEventController bound to the character, and added to the shared AnimEffectList.
    /// </summary>
    private GameObject GetEffect(string effectName) {
      var effect = transform.FindChild(effectName);
      if (effect == null) {
        if (effectName.Right(2) == "_c") {
          return GetEffect(effectName.Replace("_c", string.Empty));
        }

        return null;
      }

      effect.gameObject.SetActive(true);
      var soundController = effect.GetComponent<SoundEventController>();
      if (soundController == null) {
        soundController = effect.gameObject.AddComponent<SoundEventController>();
      }

      soundController.SetType(CtrlChara);
      if (CtrlChara.CurrentSkillId != 0) {
        soundController.SetSkillId(CtrlChara.CurrentSkillId, CtrlChara.chara_type == AdventureData.LoadType.ENEMY_CHARA);
      }

      Singleton<AdventureController>.Instance.ctrlData.AnimEffectList.Add(effect.gameObject);
      return effect.gameObject;
    }

    /// <summary>
    /// For left facing, sets yaw to -180, mirrors the local x offset and uses a -1 z scale.
    /// Otherwise it sets yaw 0 and unit scale. Pitch and roll are kept.
    /// </summary>
    private void SetEffectRotation(GameObject effect) {
      var rot = effect.transform.rotation.eulerAngles;
      Vector3 scale;
      if (isFacingLeft) {
        rot.y = -180;
        scale = Vector3.one;
        var vector = effect.transform.localPosition;
        vector.x *= -1f;
        effect.transform.localPosition = vector;
        scale = new Vector3(1f, 1f, -1f);
      }
      else {
        rot.y = 0f;
        scale = Vector3.one;
      }

      effect.transform.rotation = Quaternion.Euler(rot);
      effect.transform.localScale = scale;
    }

    /// <summary>
    /// Ground-impact ending: stops the motion coroutines and fires the turret effect at the impact
    /// point when IsTurret is set. It then plays clip D, spawns the non-hit cluster and destroys
    /// the object after the clip.
    /// </summary>
    private IEnumerator DestroyEffectOnHitGroundCoroutine() {
      StopCoroutine("FaceTargetHoming");
      StopCoroutine("Homing");
      StopCoroutine("FireballAnim");
      StopCoroutine("ThrowAngleCoroutine");
      StopCoroutine("Tsuiju");
      if (fireballParams.IsTurret) {
        CtrlChara.CtrlAnimEvent.Effect_Shashutsu_RangerJobSkill(transform.position);
      }

      PlayFireballAnimation(gameObject, SkillAnimationType.Destroy);
      Cluster(false);
      while (gameObject != null && GetComponent<Animation>().isPlaying) {
        yield return Waits.Wait;
      }

      if (gameObject != null) {
        Destroy(gameObject);
      }
    }

    /// <summary>
    /// Takes the next entry from the character's InjectionEffectFrame list, one per fired
    /// projectile. The coroutine runs synchronously up to its first yield, so entries are consumed
    /// in firing order. An empty list or a 0 entry leaves the projectile to its lifetime timer or
    /// to an outside HitAnim call.
    /// </summary>
    private IEnumerator DestroyEffectCoroutine() {
      if (CtrlChara == null) {
        yield break;
      }

      if (CtrlChara.InjectionEffectFrame.Count == 0) {
        yield break;
      }

      if (CtrlChara.InjectionEffectFrame[0] == 0) {
        CtrlChara.InjectionEffectFrame.RemoveAt(0);
        yield break;
      }

      var waitFrame = CtrlChara.InjectionEffectFrame[0];
      CtrlChara.InjectionEffectFrame.RemoveAt(0);
      for (int i = 0; i < waitFrame; i++) {
        yield return Waits.Wait;
      }

      // Destroying the Rigidbody2D stops physics motion and ends ThrowAngleCoroutine.
      var rb = GetComponent<Rigidbody2D>();
      if (rb != null) {
        DestroyImmediate(rb);
      }

      // groundHit 0 or isTargetHitAnim resolves the current target actor and calls HitAnim, and
      // groundHit 1 plays the ground ending. Any other value only removes the physics body.
      if (fireballParams.groundHit == 0 || CtrlChara.isTargetHitAnim) {
        var actor = CtrlChara.TargetType == AdventureData.LoadType.MINI_CHARA
          ? Singleton<AdventureController>.Instance.ctrlData.SetMiniChara[CtrlChara.TargetId].transform
          : Singleton<AdventureController>.Instance.ctrlData.SetEnemy[CtrlChara.TargetId].transform;
        HitAnim(actor, null, actor.GetComponent<AdventureMiniCharaController>());
      }
      else if (fireballParams.groundHit == 1) {
        StartCoroutine(DestroyEffectOnHitGroundCoroutine());
      }
    }
  }
}
