/*
 * Drives a spawned projectile effect from launch to removal. Fire reads its FireballParams and the
 * attacker's skill state, wires up the child touch and "CT" trap colliders and the Bullet
 * component, and picks a launch target. It then starts one motion coroutine chosen by angleModulus
 * and faceTarget: a physics throw, following the attacker, or straight flight with optional
 * steering. The intro animation and a lifetime countdown run alongside it. HitAnim,
 * BranchAnimation and DestroyEffectOnHitGround end the flight; the first to set the shared
 * isDestroyed flag may spawn a cluster child effect, plays an end animation and destroys the
 * object, while EaseIn and EaseOut reshape bulletSpeed, which the homing loop reads every tick.
 */
using System;
using System.Collections;
using UnityEngine;
namespace Battle
{
	/// <summary>
	/// Coroutines are started and stopped by their string names, so renaming any of these methods
	/// silently breaks the matching StartCoroutine and StopCoroutine calls.
	/// </summary>
	public class FireballMovement : MonoBehaviour
	{
		/// <summary>
		/// Fire overwrites this with turnRate * 0.1 on the homing paths, so a turnRate of 50 adds 5
		/// per second to the turnRate field.
		/// </summary>
		private float turnRateAcceleration = 10f;
		/// <summary>
		/// Farthest distance an auto-aimed archer target may sit from the battery or archer; a
		/// farther point is pulled in along the same direction, e.g. 10 units away along (0.6, 0.8)
		/// becomes (5.25, 7) from the origin point.
		/// </summary>
		private float LengthMax = 8.75f;
		public int isPenetrative
		{
			get
			{
				// Reports 0 until Fire has assigned the params.
				return (this.fireballParams == null) ? 0 : this.fireballParams.isPenetrative;
			}
			set
			{
			}
		}
		private void Awake()
		{
			// Cached for Fire and the coroutines, which read and write the rotation every tick.
			this.myTransform = base.transform;
		}
		private void Start()
		{
			// HitAnim reports hits through this controller, so it must be found before the first
			// hit arrives.
			this.shashutsuEventController = base.gameObject.GetComponent<ShashutsuEventController>();
		}
		/// <summary>
		/// Expects sc.SkillParams.Attacker to be set. allyActor is assigned only for Ally attackers
		/// and stays null otherwise, which is why most archer branches below test it first.
		/// </summary>
		public void Fire(FireballParams fireballParams, SkillColliderParams sc, Transform batteryTrans)
		{
			if (sc.SkillParams.Attacker.Status.ActorType == ActorType.Ally)
			{
				this.allyActor = (AllyActor)sc.SkillParams.Attacker;
			}
			this.fireballParams = fireballParams;
			this.bulletSpeed = fireballParams.speed;
			this.skillID = sc.SkillParams.Attacker.CurrentSkillID;
			this.decoyTarget = sc.SkillParams.Attacker.IsDecoyTarget;
			this.decoyPostion = sc.SkillParams.Attacker.DecoyTarget;
			this.mybatteryTrans = batteryTrans;
			this.attackerTransform = sc.SkillParams.Attacker.transform;
			this.attacker = sc.SkillParams.Attacker;
			if (fireballParams.BranchNum > 0)
			{
				// Registers with the attacker so a later branch trigger can reach BranchAnimation.
				sc.SkillParams.Attacker.SetBrancFireballObj(this);
			}
			// Counterpart of the RemoveAliveEffect calls made just before the object is destroyed.
			Singleton<BattleEffectManager>.Instance.AddAliveEffect(base.gameObject);
			Transform touchTrans = base.transform.Find(FireballMovement.TouchColliderName);
			// Turrets get no touch collider; the trigger flag is false for ally shots and true for
			// all others.
			if (touchTrans != null && !fireballParams.IsTurret)
			{
				TouchSkillEffect touchSkillEffect = touchTrans.gameObject.GetComponent<TouchSkillEffect>();
				if (touchSkillEffect == null)
				{
					touchSkillEffect = touchTrans.gameObject.AddComponent<TouchSkillEffect>();
				}
				touchSkillEffect.IsEnable = true;
				if (sc.SkillParams.Attacker.Status.ActorType == ActorType.Ally)
				{
					touchSkillEffect.SetTrigger(false, this);
				}
				else
				{
					touchSkillEffect.SetTrigger(true, this);
				}
			}
			// The "CT" child is expected to carry a TrapCollider; its callback routes into the
			// ground-hit teardown.
			Transform trapTrans = base.transform.Find("CT");
			if (trapTrans != null)
			{
				TrapCollider trapCollider = trapTrans.gameObject.GetComponent<TrapCollider>();
				if (sc.SkillParams.Attacker.Status.ActorType == ActorType.Ally)
				{
					trapCollider.SetTrigger(true, base.GetComponent<Rigidbody2D>(), delegate
					{
						this.DestroyEffectOnHitGround();
					});
				}
				else
				{
					trapCollider.SetTrigger(false, base.GetComponent<Rigidbody2D>(), delegate
					{
						this.DestroyEffectOnHitGround();
					});
				}
			}
			// Facing is captured once at launch and reused by Throw, Homing and cluster placement,
			// even if the attacker turns later.
			this.isFacingLeft = sc.SkillParams.Attacker.IsFacingLeft();
			// The Bullet component is enabled only when ground hits or repelling are wanted, and
			// gravity is zeroed so only the movement code moves the body.
			if (fireballParams.groundHit == 1 || fireballParams.canRepel == 1)
			{
				Rigidbody2D rb = base.GetComponent<Rigidbody2D>();
				rb.WakeUp();
				rb.gravityScale = 0f;
				Bullet bullet = base.GetComponent<Bullet>();
				bullet.IsEnable = true;
				bullet.fireballMovement = this;
				bullet.IsGroundHit = (fireballParams.groundHit == 1);
				bullet.CanRepel = (fireballParams.canRepel == 1);
				if (this.allyActor != null)
				{
					bullet.IsAllySkill = true;
				}
			}
			bool isManualAim = false;
			if (this.allyActor != null)
			{
				// Manual aim means a player-controlled ally that is not in auto mode.
				isManualAim = (!this.allyActor.IsNPC && !PhotonSingleton<BattleManager>.Instance.IsAutoMode);
			}
			if (isManualAim && this.allyActor.Status.Job == Job.Archer && fireballParams.faceTarget == 1)
			{
				Vector2 aimPosition = this.allyActor.AimingPosition;
				Vector2 aimDir = aimPosition - new Vector2(batteryTrans.localPosition.x, batteryTrans.localPosition.y);
				// Atan2 gives radians and 57.29578 converts to degrees, so an aim vector of (1, 1)
				// gives 45°. The second factor carries the current Y euler angle into X so a
				// mirrored shot stays mirrored.
				Quaternion aimRotation = Quaternion.Euler(new Vector3(0f, 0f, Mathf.Atan2(aimDir.y, aimDir.x) * 57.29578f)) * Quaternion.Euler(new Vector3(base.transform.rotation.eulerAngles.y, 0f, 0f));
				this.myTransform.rotation = aimRotation;
			}
			bool canHome = true;
			// angleModulus 1 or 2 selects a physics throw; otherwise IsTsuiju follows the
			// attacker, and every other launch flies along local X with optional steering.
			if (fireballParams.angleModulus == 1f || fireballParams.angleModulus == 2f)
			{
				this.Throw(sc, batteryTrans);
			}
			else if (fireballParams.IsTsuiju)
			{
				base.StartCoroutine("Tsuiju");
			}
			else
			{
				if (fireballParams.angleModulus == 3f)
				{
					base.StartCoroutine("FreezeRotation");
				}
				// A manual archer shot with no simple target and no fixed hit actor aims at the
				// player's aiming point instead of the focused enemy.
				if (isManualAim && this.allyActor.Status.Job == Job.Archer && !fireballParams.IsSimpleTarget && fireballParams.HitActorViewID == 0)
				{
					this.targetPosition = this.allyActor.AimingPosition;
				}
				else
				{
					Actor target = PhotonSingleton<BattleSyncDataManager>.Instance.GetActor(sc.FocusingEnemyViewID);
					if (target != null)
					{
						// A decoy is aimed at with a fixed 1-unit lift, and a real target with its
						// own hit-effect height.
						Vector3 heightOffset = new Vector3(0f, this.decoyTarget ? 1f : target.AdditionalHitEffectHeight, 0f);
						this.targetPosition = ((!this.decoyTarget) ? target.transform.position : this.decoyPostion);
						this.targetPosition += heightOffset;
						this.targetTransform = target.transform;
					}
					else
					{
						// Without a focused enemy, steering is disabled and the target collapses
						// to the battery position.
						canHome = false;
						this.targetPosition = batteryTrans.position;
					}
					bool isAutoAim = false;
					if (this.allyActor != null)
					{
						// Reduces to "NPC or auto mode", the opposite of manual aim above.
						isAutoAim = (this.allyActor.IsNPC || (!this.allyActor.IsNPC && PhotonSingleton<BattleManager>.Instance.IsAutoMode));
					}
					if (this.allyActor != null && isAutoAim && this.allyActor.Status.Job == Job.Archer && fireballParams.faceTarget == 1)
					{
						Vector2 targetPos = this.targetPosition;
						Vector2 dirVec = Vector2.zero;
						if (batteryTrans != null)
						{
							// The distance is measured from the battery's local position but
							// compared as if in the same space as the target point.
							dirVec = targetPos - new Vector2(batteryTrans.localPosition.x, batteryTrans.localPosition.y);
							if (dirVec.magnitude > this.LengthMax)
							{
								Vector2 newPosition = dirVec.normalized * this.LengthMax;
								this.targetPosition = new Vector3(batteryTrans.localPosition.x + newPosition.x, batteryTrans.localPosition.y + newPosition.y, this.targetPosition.z);
							}
						}
						else
						{
							dirVec = targetPos - new Vector2(this.allyActor.transform.position.x, this.allyActor.transform.position.y);
							if (dirVec.magnitude > this.LengthMax)
							{
								Vector2 newPosition = dirVec.normalized * this.LengthMax;
								this.targetPosition = new Vector3(this.allyActor.transform.position.x + newPosition.x, this.allyActor.transform.position.y + newPosition.y, this.targetPosition.z);
							}
						}
						// The rotation uses the unclamped direction, which points the same way as
						// the clamped one.
						Quaternion aimRotation = Quaternion.Euler(new Vector3(0f, 0f, Mathf.Atan2(dirVec.y, dirVec.x) * 57.29578f)) * Quaternion.Euler(new Vector3(base.transform.rotation.eulerAngles.y, 0f, 0f));
						this.myTransform.rotation = aimRotation;
					}
				}
				this.turnRateAcceleration = fireballParams.turnRate * 0.1f;
				// angleModulus 5 archer shots appear directly at the (clamped or aimed) target
				// point with rotation reset, instead of travelling there.
				if (fireballParams.angleModulus == 5f && this.allyActor != null && this.allyActor.Status.Job == Job.Archer)
				{
					if (this.allyActor.IsNPC || PhotonSingleton<BattleManager>.Instance.IsAutoMode)
					{
						Vector2 targetPos = this.targetPosition;
						Vector2 dirVec = targetPos - new Vector2(batteryTrans.localPosition.x, batteryTrans.localPosition.y);
						if (dirVec.magnitude > this.LengthMax)
						{
							Vector2 newPosition = dirVec.normalized * this.LengthMax;
							this.targetPosition = new Vector3(batteryTrans.localPosition.x + newPosition.x, batteryTrans.localPosition.y + newPosition.y, this.targetPosition.z);
						}
					}
					else
					{
						this.targetPosition = this.allyActor.AimingPosition;
					}
					this.myTransform.position = new Vector3(this.targetPosition.x, this.targetPosition.y, this.myTransform.position.z);
					this.myTransform.localRotation = Quaternion.identity;
				}
				// faceTarget 1 and 2 add a one-time aiming step before Homing; every other value
				// goes straight to Homing.
				if (fireballParams.faceTarget == 1)
				{
					base.StartCoroutine("FaceTargetHoming", canHome);
				}
				else if (fireballParams.faceTarget == 2)
				{
					base.StartCoroutine("FaceTargetHoming2", canHome);
				}
				else
				{
					base.StartCoroutine("Homing", canHome);
				}
			}
			// Both run for every launch path; the countdown lasts fireballParams.time ticks.
			base.StartCoroutine("FireballAnim");
			base.StartCoroutine("DestroyEffect", fireballParams.time);
		}
		private IEnumerator Tsuiju()
		{
			// Pins the projectile to the attacker for fireballParams.time ticks; if the attacker's
			// transform is gone, ticks keep counting without moving.
			int time = 0;
			while (time < this.fireballParams.time)
			{
				if (this.attackerTransform != null)
				{
					base.transform.position = this.attackerTransform.position;
				}
				yield return Waits.Wait;
				time++;
			}
			yield break;
		}
		private IEnumerator FreezeRotation()
		{
			// The child list is captured once, inactive children included; inactive ones are
			// skipped on each tick until DestroyEffect stops this loop.
			Transform[] childrenList = base.GetComponentsInChildren<Transform>(true);
			for (;;)
			{
				for (int i = 0; i < childrenList.Length; i++)
				{
					if (!(childrenList[i] == null) && !(childrenList[i] == base.transform) && childrenList[i].gameObject.activeSelf)
					{
						Quaternion rot;
						Vector3 localScale;
						// Headings from 0 to 90° or 270 to 360° count as facing right and get
						// identity rotation with z scale 1; anything else gets z scale -1.
						if ((0f <= base.transform.rotation.eulerAngles.z && base.transform.rotation.eulerAngles.z <= 90f) || (270f <= base.transform.rotation.eulerAngles.z && base.transform.rotation.eulerAngles.z <= 360f))
						{
							rot = Quaternion.identity;
							localScale = childrenList[i].localScale;
							localScale.z = 1f;
						}
						else
						{
							rot = childrenList[i].rotation;
							rot.y = -180f;
							localScale = childrenList[i].localScale;
							localScale.z = -1f;
						}
						childrenList[i].localScale = localScale;
						childrenList[i].rotation = rot;
					}
				}
				yield return Waits.Wait;
			}
		}
		private void Throw(SkillColliderParams sc, Transform batteryTrans)
		{
			Rigidbody2D rigidbody2D = base.GetComponent<Rigidbody2D>();
			if (rigidbody2D == null)
			{
				rigidbody2D = base.gameObject.AddComponent<Rigidbody2D>();
			}
			// Params store gravity in percent with 0 meaning 100, so a stored 50 yields 0.5 and a
			// stored 0 yields 1.
			rigidbody2D.gravityScale = (float)((this.fireballParams.gravityScale == 0) ? 100 : this.fireballParams.gravityScale) * 0.01f;
			Vector2 force = base.transform.right;
			Actor target = PhotonSingleton<BattleSyncDataManager>.Instance.GetActor(sc.FocusingEnemyViewID);
			bool isAutoAim = false;
			if (this.allyActor != null)
			{
				isAutoAim = (this.allyActor.IsNPC || (!this.allyActor.IsNPC && PhotonSingleton<BattleManager>.Instance.IsAutoMode));
			}
			// An auto-aiming archer that is aiming throws toward the target, 0.5 above it. If that
			// direction points behind the archer's facing side, it falls back to transform.right.
			// Force is speed * 10 applied once.
			if (target != null && isAutoAim && this.allyActor.Status.Job == Job.Archer && this.allyActor.IsAiming)
			{
				Vector2 aimPos = this.decoyTarget ? this.decoyPostion : target.transform.position;
				aimPos.y += 0.5f;
				Vector2 aimDir = (aimPos - new Vector2(batteryTrans.localPosition.x, batteryTrans.localPosition.y)).normalized;
				if ((this.allyActor.IsFacingLeft() && aimDir.x > 0f) || (!this.allyActor.IsFacingLeft() && aimDir.x < 0f))
				{
					force = new Vector2(base.transform.right.x * (this.bulletSpeed * 10f), base.transform.right.y * (this.bulletSpeed * 10f));
				}
				else
				{
					force = new Vector2(aimDir.x * (this.bulletSpeed * 10f), aimDir.y * (this.bulletSpeed * 10f));
				}
			}
			else
			{
				force = new Vector2(base.transform.right.x * (this.fireballParams.speed * 10f), base.transform.right.y * (this.fireballParams.speed * 10f));
			}
			rigidbody2D.AddForce(force);
			base.StartCoroutine("ThrowAngleCoroutine");
		}
		private IEnumerator ThrowAngleCoroutine()
		{
			// Per tick: a left-facing throw is rebuilt from the body angle and flipped 180° around
			// X. Mode 2 turns the body along its velocity from the second tick on.
			int time = 0;
			while (time < this.fireballParams.time)
			{
				if (this.isFacingLeft)
				{
					base.gameObject.transform.rotation = Quaternion.Euler(0f, 0f, base.GetComponent<Rigidbody2D>().rotation) * Quaternion.Euler(180f, 0f, 0f);
				}
				if (this.fireballParams.angleModulus == 2f && time != 0)
				{
					base.GetComponent<Rigidbody2D>().rotation = Mathf.Atan2(base.GetComponent<Rigidbody2D>().velocity.y, base.GetComponent<Rigidbody2D>().velocity.x) * 57.29578f;
				}
				// Gravity acts only inside the startAt/endAt window, with endAt 0 meaning no end;
				// startAt 5 and endAt 20 give gravity on ticks 6 through 19.
				if (this.fireballParams.startAt < time && (this.fireballParams.endAt == 0 || time < this.fireballParams.endAt))
				{
					base.GetComponent<Rigidbody2D>().gravityScale = (float)((this.fireballParams.gravityScale == 0) ? 100 : this.fireballParams.gravityScale) * 0.01f;
				}
				else
				{
					base.GetComponent<Rigidbody2D>().gravityScale = 0f;
				}
				yield return Waits.Wait;
				time++;
			}
			yield break;
		}
		/// <summary>
		/// Moves along local X at bulletSpeed per second. While steering is active, it lerps the
		/// rotation toward targetPosition, re-reading a moving target and re-clamping archer
		/// targets each tick.
		/// </summary>
		private IEnumerator Homing(bool homing)
		{
			// angleModulus 4 tilts the launch heading by gravityScale degrees, mirrored when
			// facing left.
			if (this.fireballParams.angleModulus == 4f)
			{
				Quaternion rotation;
				if (this.isFacingLeft)
				{
					rotation = Quaternion.Euler(0f, 0f, (float)(this.fireballParams.gravityScale * -1)) * this.myTransform.rotation;
				}
				else
				{
					rotation = Quaternion.Euler(0f, 0f, (float)this.fireballParams.gravityScale) * this.myTransform.rotation;
				}
				this.myTransform.rotation = rotation;
			}
			int rot = 0;
			// A Y euler angle above 50 marks a mirrored projectile, and the extra 180° X rotation
			// keeps the steered rotation mirrored.
			if (50f < this.myTransform.eulerAngles.y)
			{
				rot = 180;
			}
			Vector3 dir = this.targetPosition - this.myTransform.position;
			dir.z = 0f;
			float angle = Mathf.Atan2(dir.y, dir.x) * 57.29578f;
			Quaternion rotation2 = Quaternion.Euler(0f, 0f, angle) * Quaternion.Euler((float)rot, 0f, 0f);
			bool isHoming = homing;
			// For faceTarget 3 the end of each tick overwrites rotation with a fixed left/right
			// pose, so the steered rotation is saved here and restored before the next steering
			// step.
			Quaternion prevRotation = this.myTransform.rotation;
			bool isleft = this.isFacingLeft;
			int time = 0;
			while (time < this.fireballParams.time)
			{
				yield return Waits.Wait;
				if (base.gameObject == null)
				{
					break;
				}
				if (this.fireballParams.faceTarget == 3)
				{
					this.myTransform.rotation = prevRotation;
				}
				// Steering shares the startAt/endAt window with the throw gravity; isHoming drops
				// permanently once within 1 unit of the target when groundHit is 0 or 1.
				if (this.fireballParams.startAt < time && (this.fireballParams.endAt == 0 || time < this.fireballParams.endAt) && isHoming)
				{
					if (this.fireballParams.IsHoming && this.targetTransform != null)
					{
						this.targetPosition = this.targetTransform.position;
					}
					if (this.fireballParams.IsHoming && this.allyActor != null && this.allyActor.Status.Job == Job.Archer)
					{
						if (this.allyActor.IsNPC || PhotonSingleton<BattleManager>.Instance.IsAutoMode)
						{
							Vector2 targetPos = this.targetPosition;
							if (this.mybatteryTrans != null)
							{
								Vector2 dirVec = targetPos - new Vector2(this.mybatteryTrans.localPosition.x, this.mybatteryTrans.localPosition.y);
								if (dirVec.magnitude > this.LengthMax)
								{
									Vector2 newPosition = dirVec.normalized * this.LengthMax;
									this.targetPosition = new Vector3(this.mybatteryTrans.localPosition.x + newPosition.x, this.mybatteryTrans.localPosition.y + newPosition.y, this.targetPosition.z);
								}
							}
							else
							{
								Vector2 dirVec = targetPos - new Vector2(this.allyActor.transform.position.x, this.allyActor.transform.position.y);
								if (dirVec.magnitude > this.LengthMax)
								{
									Vector2 newPosition = dirVec.normalized * this.LengthMax;
									this.targetPosition = new Vector3(this.allyActor.transform.position.x + newPosition.x, this.allyActor.transform.position.y + newPosition.y, this.targetPosition.z);
								}
							}
						}
						else
						{
							this.targetPosition = this.allyActor.AimingPosition;
						}
					}
					dir = this.targetPosition - this.myTransform.position;
					dir.z = 0f;
					angle = Mathf.Atan2(dir.y, dir.x) * 57.29578f;
					rotation2 = Quaternion.Euler(0f, 0f, angle) * Quaternion.Euler((float)rot, 0f, 0f);
					// turnRate starts at 0 and grows by turnRateAcceleration per second, so
					// turning begins loose and tightens; at 5 per second, after 1 s at 60 fps the
					// lerp factor is about 0.083 per frame.
					this.myTransform.rotation = Quaternion.Lerp(this.myTransform.rotation, rotation2, this.turnRate * Time.deltaTime);
					this.turnRate += this.turnRateAcceleration * Time.deltaTime;
					if (this.fireballParams.groundHit <= 1 && Vector2.Distance(this.targetPosition, this.myTransform.position) < 1f)
					{
						isHoming = false;
					}
				}
				// A groundHit above 1 is a stopping distance in hundredths: 150 halts forward
				// motion within 1.5 units. Here dir holds the last computed offset, which is the
				// launch offset if steering never ran.
				if (this.fireballParams.groundHit <= 1 || dir.magnitude > (float)this.fireballParams.groundHit / 100f)
				{
					base.transform.Translate(new Vector3(this.bulletSpeed * Time.deltaTime, 0f, 0f));
				}
				if (this.fireballParams.faceTarget == 3)
				{
					prevRotation = this.myTransform.rotation;
				}
				// faceTarget 3 shows a plain left or right pose chosen by the sign of dir.x; the
				// side only changes while still advancing.
				if (this.fireballParams.faceTarget == 3)
				{
					if (this.fireballParams.groundHit <= 1 || dir.magnitude > (float)this.fireballParams.groundHit / 100f)
					{
						if (dir.x > 0f)
						{
							isleft = false;
						}
						else
						{
							isleft = true;
						}
					}
					if (!isleft)
					{
						base.transform.rotation = Quaternion.Euler(0f, 0f, 0f);
						base.transform.localScale = Vector3.one;
					}
					else
					{
						base.transform.rotation = Quaternion.Euler(0f, 180f, 0f);
						base.transform.localScale = new Vector3(1f, 1f, -1f);
					}
				}
				time++;
			}
			yield break;
		}
		private IEnumerator FaceTargetHoming(bool homing)
		{
			// The flag is true for a manual player; for a non-archer or a non-manual shooter, the
			// projectile first snaps to face the target. A manual archer was already rotated
			// toward the aim point in Fire.
			bool auto = false;
			if (this.allyActor != null)
			{
				auto = (!this.allyActor.IsNPC && !PhotonSingleton<BattleManager>.Instance.IsAutoMode);
			}
			if (!auto || this.allyActor.Status.Job != Job.Archer)
			{
				Vector3 dir = this.targetPosition - this.myTransform.position;
				dir.z = 0f;
				float angle = Mathf.Atan2(dir.y, dir.x) * 57.29578f;
				int rot = 0;
				if (50f < this.myTransform.eulerAngles.y)
				{
					rot = 180;
				}
				Quaternion rotation = Quaternion.Euler(0f, 0f, angle) * Quaternion.Euler((float)rot, 0f, 0f);
				this.myTransform.rotation = rotation;
			}
			// Homing runs nested under its own name, so StopCoroutine("Homing") also halts the
			// movement started from here.
			yield return base.StartCoroutine("Homing", homing);
			yield break;
		}
		/// <summary>
		/// Unlike FaceTargetHoming, this adds the target angle to the existing rotation instead of
		/// replacing it.
		/// </summary>
		private IEnumerator FaceTargetHoming2(bool homing)
		{
			Vector3 dir = this.targetPosition - this.myTransform.position;
			dir.z = 0f;
			float angle = Mathf.Atan2(dir.y, dir.x) * 57.29578f;
			Quaternion rotation = Quaternion.Euler(0f, 0f, angle);
			rotation *= this.myTransform.rotation;
			this.myTransform.rotation = rotation;
			yield return base.StartCoroutine("Homing", homing);
			yield break;
		}
		private IEnumerator FireballAnim()
		{
			Singleton<BattleEffectManager>.Instance.PlayFireballAnimation(base.gameObject, SkillAnimationType.In);
			// Plays the In clip to its end, then switches to Loop; it needs an Animation component
			// on the object.
			while (base.gameObject != null && base.GetComponent<Animation>().isPlaying)
			{
				yield return Waits.Wait;
			}
			Singleton<BattleEffectManager>.Instance.PlayFireballAnimation(base.gameObject, SkillAnimationType.Loop);
			yield break;
		}
		public void HitAnim(Transform target, Transform partsTarget, Actor hitActor = null, TouchSkillEffect touch = null)
		{
			// Mode 1 always passes through: each hit is reported and the projectile keeps flying.
			if (this.fireballParams.isPenetrative == 1)
			{
				if (target != null)
				{
					this.shashutsuEventController.HitPenetrate(target, partsTarget);
				}
				return;
			}
			// Mode 2 passes through any actor except the attacker's focused enemy. With focused id
			// 12, hitting actor 7 penetrates, while hitting actor 12 falls through to destruction.
			if (this.fireballParams.isPenetrative == 2)
			{
				if ((target == null && touch == null) || hitActor == null || this.attacker == null)
				{
					return;
				}
				if (target != null && this.attacker.FocusingEnemyViewID != hitActor.photonView.viewID)
				{
					this.shashutsuEventController.HitPenetrate(target, partsTarget);
					return;
				}
			}
			// Only the first ending path proceeds; later hits, branch triggers or ground contact
			// are ignored.
			if (this.isDestroyed)
			{
				return;
			}
			this.isDestroyed = true;
			if (touch != null)
			{
				touch.ActiveTouchFlag();
			}
			if (target != null)
			{
				this.shashutsuEventController.SetHitTargetTrans(target, partsTarget);
			}
			// Clusters on hit unless timing is 3; Cluster itself also rejects timing 1 on hits.
			if (this.fireballParams.clusterTiming != 3)
			{
				this.Cluster(true, hitActor);
			}
			// The countdown exits on its own once isDestroyed is set, so it is restarted with 0
			// ticks to reach teardown and play the Hit clip.
			base.StopCoroutine("DestroyEffect");
			base.StartCoroutine("DestroyEffect", 0);
		}
		public void BranchAnimation(int BranchAnimationNum)
		{
			// Only the projectile whose BranchNum matches reacts; it ends like an expiry, with a
			// non-hit cluster.
			if (this.fireballParams.BranchNum != BranchAnimationNum)
			{
				return;
			}
			if (this.isDestroyed)
			{
				return;
			}
			this.isDestroyed = true;
			this.Cluster(false, null);
			base.StopCoroutine("DestroyEffect");
			base.StartCoroutine("DestroyEffect", 0);
		}
		private void Cluster(bool isHitAnim, Actor hitActor = null)
		{
			// Timing 0 clusters only on hits and timing 1 only on non-hit endings; any other value
			// reaching here clusters on both, and callers filter out 3.
			if (this.fireballParams.clusterName == null)
			{
				return;
			}
			if ((isHitAnim && this.fireballParams.clusterTiming == 1) || (!isHitAnim && this.fireballParams.clusterTiming == 0))
			{
				return;
			}
			// The cluster is a prebuilt child that is activated, mirrored and detached, so it
			// outlives the projectile's destruction.
			GameObject effect = this.GetEffect(this.fireballParams.clusterName);
			if (effect == null)
			{
				return;
			}
			this.SetEffectRotation(effect);
			Singleton<BattleEffectManager>.Instance.AddAliveEffect(effect);
			// The child inherits the skill data, targets and hit count so it deals damage as the
			// same skill.
			SkillColliderParams sourceParams = base.GetComponent<SkillColliderParams>();
			SkillColliderParams skillColliderParams = effect.GetComponent<SkillColliderParams>();
			skillColliderParams.SkillParams = effect.GetComponent<SkillParams>();
			skillColliderParams.CopySkillParams(sourceParams.SkillParams);
			skillColliderParams.SkillType = sourceParams.SkillType;
			skillColliderParams.IsRemain = (this.fireballParams.isRemain == 1);
			skillColliderParams.HitNum = this.fireballParams.clusterHitNum;
			skillColliderParams.FocusingAllyViewID = sourceParams.FocusingAllyViewID;
			skillColliderParams.FocusingEnemyViewID = sourceParams.FocusingEnemyViewID;
			if (this.fireballParams.IsSimpleTarget)
			{
				skillColliderParams.IsSimpleTarget = true;
				if (hitActor != null)
				{
					skillColliderParams.HitActorViewID = hitActor.photonView.viewID;
				}
			}
			effect.transform.parent = null;
			if (this.isFacingLeft)
			{
				Vector3 localScale = effect.transform.localScale;
				localScale.z *= -1f;
				effect.transform.localScale = localScale;
			}
			EffectEventController effectEventController = effect.AddComponent<EffectEventController>();
			effectEventController.SetAssets(this.allyActor, effect);
			effectEventController.SetSkillSEID(this.skillID);
			SoundEventController soundEventController = effect.GetComponent<SoundEventController>();
			if (soundEventController != null && this.allyActor != null)
			{
				soundEventController.SetActor(this.allyActor, false);
				soundEventController.SetSkillID(this.skillID);
			}
			effect.AddComponent<EffectRemover>();
			// clusterPoint 1 drops the effect to y = 0; 2 keeps the position but flattens the X
			// and Z angles; 3 does both; any other value only copies the position.
			if (this.fireballParams.clusterPoint == 1)
			{
				Vector3 position = base.transform.position;
				position.y = 0f;
				effect.transform.position = position;
			}
			else if (this.fireballParams.clusterPoint == 2)
			{
				effect.transform.position = base.transform.position;
				Vector3 eulerAngles = effect.transform.rotation.eulerAngles;
				eulerAngles.x = 0f;
				eulerAngles.z = 0f;
				effect.transform.rotation = Quaternion.Euler(eulerAngles);
			}
			else if (this.fireballParams.clusterPoint == 3)
			{
				Vector3 position2 = base.transform.position;
				position2.y = 0f;
				effect.transform.position = position2;
				Vector3 eulerAngles2 = effect.transform.rotation.eulerAngles;
				eulerAngles2.x = 0f;
				eulerAngles2.z = 0f;
				effect.transform.rotation = Quaternion.Euler(eulerAngles2);
			}
			else
			{
				effect.transform.position = base.transform.position;
			}
		}
		private GameObject GetEffect(string effectName)
		{
			// A missing name whose Right(2) is "_c" is retried with every "_c" removed; otherwise
			// null is returned and Cluster does nothing.
			Transform effectTrans = base.transform.FindChild(effectName);
			if (effectTrans == null)
			{
				if (effectName.Right(2) == "_c")
				{
					return this.GetEffect(effectName.Replace("_c", string.Empty));
				}
				return null;
			}
			else
			{
				effectTrans.gameObject.SetActive(true);
				return effectTrans.gameObject;
			}
		}
		/// <summary>
		/// Must run while the effect is still parented, since the X mirror flips its local position
		/// relative to the projectile before Cluster detaches it.
		/// </summary>
		private void SetEffectRotation(GameObject effect)
		{
			Vector3 eulerAngles = effect.transform.rotation.eulerAngles;
			Vector3 scale;
			if (this.isFacingLeft)
			{
				eulerAngles.y = -180f;
				scale = Vector3.one;
				Vector3 localPosition = effect.transform.localPosition;
				localPosition.x *= -1f;
				effect.transform.localPosition = localPosition;
				scale = new Vector3(1f, 1f, -1f);
			}
			else
			{
				eulerAngles.y = 0f;
				scale = Vector3.one;
			}
			effect.transform.rotation = Quaternion.Euler(eulerAngles);
			effect.transform.localScale = scale;
		}
		private IEnumerator DestroyEffect(int time)
		{
			// Counts down `time` ticks and gives up if another ending path sets isDestroyed first.
			int cnt = 0;
			while (cnt < time)
			{
				yield return Waits.Wait;
				if (base.gameObject == null || this.isDestroyed)
				{
					yield break;
				}
				cnt++;
			}
			base.StopCoroutine("FreezeRotation");
			base.StopCoroutine("FaceTargetHoming");
			base.StopCoroutine("FaceTargetHoming2");
			base.StopCoroutine("Homing");
			base.StopCoroutine("FireballAnim");
			base.StopCoroutine("ThrowAngleCoroutine");
			base.StopCoroutine("Tsuiju");
			Rigidbody2D rb = base.GetComponent<Rigidbody2D>();
			if (rb != null)
			{
				rb.gravityScale = 0f;
				rb.velocity = Vector2.zero;
			}
			// A count of 0 comes only from the hit path, which plays the Hit clip and has already
			// clustered. Any other count is natural expiry, which plays Destroy and clusters as a
			// non-hit.
			if (time == 0)
			{
				Singleton<BattleEffectManager>.Instance.PlayFireballAnimation(base.gameObject, SkillAnimationType.Hit);
			}
			else
			{
				Singleton<BattleEffectManager>.Instance.PlayFireballAnimation(base.gameObject, SkillAnimationType.Destroy);
				if (this.fireballParams.clusterTiming != 3)
				{
					this.Cluster(false, null);
				}
			}
			// Removal waits for the end clip to finish before leaving the alive list and
			// destroying the object.
			while (base.gameObject != null && base.GetComponent<Animation>().isPlaying)
			{
				yield return Waits.Wait;
			}
			Singleton<BattleEffectManager>.Instance.RemoveAliveEffect(base.gameObject);
			if (base.gameObject != null)
			{
				UnityEngine.Object.Destroy(base.gameObject);
			}
			yield break;
		}
		public void DestroyEffectOnHitGround()
		{
			// Ground contact runs teardown at most once and skips any ending that has already
			// started.
			if (this.isDestroyed)
			{
				return;
			}
			this.isDestroyed = true;
			base.StartCoroutine(this.DestroyEffectOnHitGroundCoroutine());
		}
		private IEnumerator DestroyEffectOnHitGroundCoroutine()
		{
			base.StopCoroutine("FaceTargetHoming");
			base.StopCoroutine("Homing");
			base.StopCoroutine("FireballAnim");
			base.StopCoroutine("ThrowAngleCoroutine");
			base.StopCoroutine("Tsuiju");
			Rigidbody2D rb = base.GetComponent<Rigidbody2D>();
			if (rb != null)
			{
				rb.gravityScale = 0f;
				rb.velocity = Vector2.zero;
			}
			if (this.fireballParams.IsTurret && this.allyActor != null)
			{
				// Turret shots fired by an ally spawn a ranger effect at the impact point,
				// mirrored when the local Y rotation is nonzero.
				this.allyActor.AnimationEventController.Effect_Shashutsu_RangerJobSkill(base.transform.position, base.transform.localRotation.eulerAngles.y != 0f);
			}
			Singleton<BattleEffectManager>.Instance.PlayFireballAnimation(base.gameObject, SkillAnimationType.Destroy);
			if (this.fireballParams.clusterTiming != 3)
			{
				this.Cluster(false, null);
			}
			while (base.gameObject != null && base.GetComponent<Animation>().isPlaying)
			{
				yield return Waits.Wait;
			}
			Singleton<BattleEffectManager>.Instance.RemoveAliveEffect(base.gameObject);
			if (base.gameObject != null)
			{
				UnityEngine.Object.Destroy(base.gameObject);
			}
			yield break;
		}
		public void EaseIn(BulletSpeedParams bulletSpeedParams)
		{
			// Easing takes the elapsed tick, start value, change and duration; CircEaseIn starts
			// slow and speeds up.
			base.StartCoroutine(this.EaseCoroutine(bulletSpeedParams, new FireballMovement.Ease(Easing.CircEaseIn)));
		}
		public void EaseOut(BulletSpeedParams bulletSpeedParams)
		{
			base.StartCoroutine(this.EaseCoroutine(bulletSpeedParams, new FireballMovement.Ease(Easing.CircEaseOut)));
		}
		private IEnumerator EaseCoroutine(BulletSpeedParams bulletSpeedParams, FireballMovement.Ease ease)
		{
			// Waits startAt ticks, then moves bulletSpeed from its current value to the target
			// over `time` ticks, starting at tick 1 so the first frame already changes. Equal
			// speeds leave it untouched.
			int cnt = 0;
			while (cnt < bulletSpeedParams.startAt)
			{
				yield return Waits.Wait;
				cnt++;
			}
			float baseSpeed = this.bulletSpeed;
			if (baseSpeed < (float)bulletSpeedParams.speed)
			{
				int time = 1;
				while (time <= bulletSpeedParams.time)
				{
					this.bulletSpeed = (float)ease((double)((float)time), (double)baseSpeed, (double)((float)bulletSpeedParams.speed - baseSpeed), (double)((float)bulletSpeedParams.time));
					yield return Waits.Wait;
					time++;
				}
			}
			else if ((float)bulletSpeedParams.speed < baseSpeed)
			{
				// A slowdown eases the amount removed from 0 to diff and subtracts it. From 10 to
				// 4 over 10 ticks, diff is 6 and the last tick yields 10 − 6 = 4.
				float diff = baseSpeed - (float)bulletSpeedParams.speed;
				float easingDiff = 0f;
				int time = 1;
				while (time <= bulletSpeedParams.time)
				{
					easingDiff = (float)ease((double)((float)time), 0.0, (double)diff, (double)((float)bulletSpeedParams.time));
					this.bulletSpeed = baseSpeed - easingDiff;
					yield return Waits.Wait;
					time++;
				}
			}
			yield break;
		}
		/// <summary>
		/// Name of the child object that carries the touch collider.
		/// </summary>
		public static readonly string TouchColliderName = "touch";
		private AllyActor allyActor;
		private Transform myTransform;
		private Transform targetTransform;
		private Transform attackerTransform;
		private FireballParams fireballParams;
		private Transform mybatteryTrans;
		private ShashutsuEventController shashutsuEventController;
		private Actor attacker;
		/// <summary>
		/// Aim point for steering, set in Fire and refreshed each steering tick in Homing.
		/// </summary>
		private Vector3 targetPosition;
		private bool isFacingLeft;
		/// <summary>
		/// Starts at 0 and only grows during steering, which makes turns tighter over time.
		/// </summary>
		private float turnRate;
		/// <summary>
		/// Seeded from params in Fire; the easing coroutines rewrite it and Homing reads it every
		/// tick.
		/// </summary>
		private float bulletSpeed;
		/// <summary>
		/// Shared by every ending path so teardown and clustering happen at most once.
		/// </summary>
		private bool isDestroyed;
		private int skillID;
		private bool decoyTarget;
		private Vector3 decoyPostion;
		/// <summary>
		/// Matches the easing functions' arguments: elapsed time, start value, total change and
		/// duration.
		/// </summary>
		private delegate double Ease(double t, double b, double c, double d);
	}
}
