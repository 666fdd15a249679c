/*
 * Drives an orthographic battle camera once per physics step. While a target is set and no focus
 * routine or ult is active, it gathers a span from the target, its focused enemy, its focused ally
 * and its turret, centres on that span, and eases the orthographic size toward a value derived
 * from the span. A separate gacha-item mode pans between the target and a chosen actor instead.
 * Shake requests set a power that FixedUpdate turns into random offsets that decay. Focus,
 * gimmick-focus and boss-kill coroutines set IsFocusing, which suspends the normal tracking until
 * they end or StopKillBossEffect clears it.
 */
namespace Battle
{
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using UnityEngine;

	public class CameraManager : PhotonSingleton<CameraManager>
	{
		/// <summary>
		/// Shake power lost per second in ShakeCamera, so a power of 0.3 runs out about 0.1 s after
		/// ShakeCoroutine stops refreshing it.
		/// </summary>
		private const float decreaseFactor = 3.0f;
		/// <summary>
		/// Every Shake power is scaled by this, so Shake(1, n) allows a random offset of up to 0.3
		/// units in radius.
		/// </summary>
		private const float shakePowerFactor = 0.3f;
		/// <summary>
		/// Z written into the positions built by the tracking, teleport, reset and gimmick-focus
		/// code.
		/// </summary>
		private const float cameraZPosition = -100.0f;
		/// <summary>
		/// Lower bound for the size outside combos, multiplied by enemySize before it is applied.
		/// </summary>
		private const float minSize = 3.0f;
		private const float minSizeInConbo = 3.0f;
		private const float maxSize3Targets = 11.0f;
		private const float maxSize2Targets = 8.0f;
		private const float uraMagicNum = 15.0f;

		/// <summary>
		/// Sizes are multiplied by criteriaAspect divided by the screen aspect, so a computed size
		/// of 6 becomes about 8.0 on a 4:3 screen and shows the same width as on 16:9.
		/// </summary>
		private const float criteriaAspect = 1775f / 1000f;  // (16:9 基準) 4:3で1.33、16:9で1.775
		/// <summary>
		/// Turns the larger of the x span and the y span into an orthographic size; a 12-unit span
		/// gives 6.6.
		/// </summary>
		private const float sizeModules = 0.55f;

		public float Haight = 1.2f;
		/// <summary>
		/// Horizontal offset from the target used by CalculatePosition and TeleportCameraPosition;
		/// its sign is negated each time a facing change is confirmed.
		/// </summary>
		public float Range = 3.8f;
		/// <summary>
		/// Share of the orthographic size used as the camera's Y, so size 6 gives Y 2.7.
		/// </summary>
		public float CameraHaight = 0.45f;
		public float SlowValue = 0.3f;
		public float CameraMoveSpeed = 7.0f;
		public float CameraSizeSpeed = 3.0f;
		/// <summary>
		/// Seconds DelayFlip waits before it accepts a facing change.
		/// </summary>
		public float DelayFlipTime = 0.2f;
		/// <summary>
		/// Length in seconds of the eased pan in both focus coroutines, which turn it into
		/// FocusTime * 30 steps, so 1.5 gives 45 steps.
		/// </summary>
		public float FocusTime = 1.5f;
		public float FocusStopTime = 3.0f;
		public float FocusStopRareEnemyTime = 1.5f;
		/// <summary>
		/// Time.timeScale applied while KillBossEffectCoroutine runs.
		/// </summary>
		public float FocusTimeScale = 0.2f;
		/// <summary>
		/// Number of yielded frames FocusKillBoss takes to reach the boss; 5 advances t by 0.2 per
		/// frame.
		/// </summary>
		public int KillBossFocusTime = 5;
		/// <summary>
		/// Rightward offset from the target used as the far edge when there is no gacha target
		/// actor.
		/// </summary>
		public float GachaItemXDiff = 3;
		public float GachaCameraMoveSpeed = 3;

		/// <summary>
		/// Multiplier on the minimum-size floors: a UnitSize up to 1 gives 1, and a UnitSize of 3
		/// gives 1 + 3 * 0.2 = 1.6.
		/// </summary>
		private float enemySize = 1.0f;
		public Actor Target;
		private float shakePower = 0.0f;
		public bool IsCameraOverall = false;
		public bool IsFocusing = false;
		private GameObject focusEffect;
		private Transform targetTransform;
		private Transform myTransform;
		/// <summary>
		/// Non-null while a DelayFlip is pending, which stops a second one from starting.
		/// </summary>
		private Coroutine delayCoroutine;
		private bool oldFacingLeft;
		private Vector3 nextPosition;
		private Vector3 lerpedPosition;
		private Actor focusingEnemy;
		/// <summary>
		/// Cached view id, so the enemy lookup only runs when the target's focus changes.
		/// </summary>
		private int oldFocusingEnemyViewID;
		private Actor focusingAlly;
		private int oldFocusingAllyViewID;
		/// <summary>
		/// Left and right extremes of the span, filled by SetFocusTargets and read by the position
		/// and size code.
		/// </summary>
		private Vector2 leftPosition;
		private Vector2 rightPosition;
		private float xDistance;
		private float yDistance;
		private float nextSize;
		/// <summary>
		/// Highest Y among the focused actors and the turret; it starts at 0, so a negative Y never
		/// raises it.
		/// </summary>
		private float highest;
		/// <summary>
		/// Holds only the latest shake, which is the one StopShake can stop.
		/// </summary>
		private IEnumerator shakeCoroutine;
		private Coroutine focusCoroutine;

		public Actor GachaItemTargetActor;
		public bool IsGachaItemEnd = false;

		/// <summary>
		/// Binds the tracked actor, caches its transform and its current facing as the baseline for
		/// flip detection, then runs one CalculatePosition step. FixedUpdate skips normal tracking
		/// until a target is set.
		/// </summary>
		public void SetActor(Actor actor)
		{
			this.Target = actor;
			this.targetTransform = actor.transform;
			this.oldFacingLeft = actor.IsFacingLeft();
			this.CalculatePosition();
		}

		// Use this for initialization
		void Awake()
		{
			// Initialize sets myTransform, which every position method reads.
			this.Initialize();

			//もしかしたら需要ないかもしれないですが、objectが入らない時間を差し込まなくて済むので入れました
			this.GetComponent<Camera>().orthographicSize = BattleModulus.DefaultCameraOrthographicSize;
		}

		protected override void OnDestroy()
		{
			Target = null;
			this.focusEffect = null;
			this.targetTransform = null;
			this.myTransform = null;
			this.delayCoroutine = null;
			this.focusingEnemy = null;
			this.focusingAlly = null;
			this.GachaItemTargetActor = null;
			base.OnDestroy();
		}

		/// <summary>
		/// Gacha-item mode takes over completely and goes idle once IsGachaItemEnd is set.
		/// Otherwise tracking runs only with a target, with no focus routine, and outside ults.
		/// Shake is applied afterwards, so its offset sits on top of the position just computed.
		/// </summary>
		void FixedUpdate()
		{
			if (PhotonSingleton<BattleManager>.Instance.IsGachaItemScene)
			{
				if (IsGachaItemEnd)
				{
					return;
				}
				this.GachaItemCameraMovement();
			}
			else
			{
				if (this.Target != null)
				{
					if (!this.IsFocusing && !PhotonSingleton<BattleManager>.Instance.InUlt)
					{
						this.CalculateCameraBeta();
					}
				}
			}
			if (0.0f < this.shakePower)
			{
				this.ShakeCamera();
			}
			else
			{
				// Resets a power that decayed below zero back to exactly zero.
				this.shakePower = 0.0f;
			}
		}

		/// <summary>
		/// SetFocusTargets must run first because both later calls read the span it fills.
		/// yDistance is three times the highest Y, so an enemy at Y 4 asks for a span of 12, which
		/// competes with the horizontal span.
		/// </summary>
		private void CalculateCameraBeta()
		{
			this.SetFocusTargets();

			this.xDistance = Mathf.Abs(this.leftPosition.x - this.rightPosition.x);
			this.yDistance = this.highest * 3f;

			this.CalculateCameraPosition();
			this.CalculateCameraSize();
		}

		/// <summary>
		/// A dead ally is dropped to null, but its id stays cached, so it is not looked up again
		/// until the target's ally id changes.
		/// </summary>
		private void SetFocusTargets()
		{
			this.highest = 0f;
			// With no focused enemy only the ally, turret and player define the span.
			if (this.Target.FocusingEnemyViewID == 0)
			{
				this.oldFocusingEnemyViewID = 0;
				this.focusingEnemy = null;
			}
			else
			{
				// The enemy is looked up again when the cached reference is null or the id has
				// changed, so a lookup that failed is retried on each step.
				if (this.focusingEnemy == null || this.oldFocusingEnemyViewID != this.Target.FocusingEnemyViewID)
				{
					this.oldFocusingEnemyViewID = this.Target.FocusingEnemyViewID;
					this.focusingEnemy = PhotonSingleton<BattleSyncDataManager>.Instance.GetEnemyActor(this.Target.FocusingEnemyViewID);
				}
			}

			if (this.Target.FocusingAllyViewID == 0)
			{
				this.oldFocusingAllyViewID = 0;
				this.focusingAlly = null;
			}
			else
			{
				if (this.oldFocusingAllyViewID != this.Target.FocusingAllyViewID)
				{
					this.oldFocusingAllyViewID = this.Target.FocusingAllyViewID;
					this.focusingAlly = PhotonSingleton<BattleSyncDataManager>.Instance.GetAllyActor(this.Target.FocusingAllyViewID);
					if (!this.focusingAlly.Status.IsAlive)
					{
						this.focusingAlly = null;
					}
				}
			}

			// Calc Camera Position and Size
			this.leftPosition = targetTransform.position;
			this.rightPosition = targetTransform.position;

			if (this.Target.IsAiming)
			{
				if (this.Target.IsFacingLeft())
				{
					this.leftPosition.x -= 10.0f;
				}
				else
				{
					this.rightPosition.x += 10.0f;
				}
			}

			// Each extra actor widens the span only when it lies outside it; the whole position is
			// copied, so the Y of that extreme comes along too.
			if (this.focusingEnemy != null)
			{
				if (this.focusingEnemy.transform.position.x < this.leftPosition.x)
				{
					this.leftPosition = this.focusingEnemy.transform.position;
				}

				if (this.rightPosition.x < this.focusingEnemy.transform.position.x)
				{
					this.rightPosition = this.focusingEnemy.transform.position;
				}

				if (this.highest < this.focusingEnemy.transform.position.y)
				{
					this.highest = this.focusingEnemy.transform.position.y;
				}
			}

			if (this.focusingAlly != null)
			{
				if (this.focusingAlly.transform.position.x < this.leftPosition.x)
				{
					this.leftPosition = this.focusingAlly.transform.position;
				}

				if (this.rightPosition.x < this.focusingAlly.transform.position.x)
				{
					this.rightPosition = this.focusingAlly.transform.position;
				}

				if (this.highest < this.focusingAlly.transform.position.y)
				{
					this.highest = this.focusingAlly.transform.position.y;
				}
			}

			// The turret is found through the target's photon view id.
			if (Singleton<BattleEffectManager>.Instance.GetTurretObj(this.Target.photonView.viewID) != null)
			{
				GameObject o = Singleton<BattleEffectManager>.Instance.GetTurretObj(this.Target.photonView.viewID).gameObject;
				if (o.transform.position.x < this.leftPosition.x)
				{
					this.leftPosition = o.transform.position;
				}

				if (this.rightPosition.x < o.transform.position.x)
				{
					this.rightPosition = o.transform.position;
				}

				if (this.highest < o.transform.position.y)
				{
					this.highest = o.transform.position.y;
				}
			}
		}

		/// <summary>
		/// Centres on the span midpoint. In overall mode the centre is kept within 8 units of the
		/// target, so a target at 0 with a midpoint at 12 gives 8. The result is then eased from
		/// the current X.
		/// </summary>
		private void CalculateCameraPosition()
		{
			this.nextPosition.x = Mathf.Lerp(this.leftPosition.x, this.rightPosition.x, 0.5f);

			if (this.IsCameraOverall)
			{
				if (8f < Mathf.Abs(this.targetTransform.position.x - this.nextPosition.x))
				{
					if (this.targetTransform.position.x < this.nextPosition.x)
					{
						this.nextPosition.x = this.targetTransform.position.x + 8f;
					}
					else
					{
						this.nextPosition.x = this.targetTransform.position.x - 8f;
					}
				}
			}

			if (this.myTransform.position.x != this.nextPosition.x)
			{
				// A 0.02 s step with CameraMoveSpeed 7 moves 14% of the remaining gap per step.
				this.nextPosition.x = Mathf.Lerp(this.myTransform.position.x, this.nextPosition.x, Time.deltaTime * this.CameraMoveSpeed);
			}

			// Y depends only on the current size, e.g. size 6 gives 6 * 0.45 = 2.7.
			this.nextPosition.y = this.GetComponent<Camera>().orthographicSize * this.CameraHaight;

			// While the target is damaging at or above Y 3, the camera is raised by the excess, so
			// a target at Y 5 adds 2.
			if (this.Target.IsDamaging())
			{
				if (3.0f <= this.targetTransform.position.y)
				{
					this.nextPosition.y += this.targetTransform.position.y - 3.0f;
				}
			}

			this.nextPosition.z = cameraZPosition;

			this.myTransform.position = this.nextPosition;
		}

		/// <summary>
		/// Worked example: xDistance 20 and yDistance 6 give 11; a target at Y 2 adds 1 for 12; the
		/// span is wider than uraMagicNum, so the cap is 11; aiming makes it 11.5; a 16:9 screen
		/// leaves about 11.48. The floor then applies, and the size eases toward the result.
		/// </summary>
		private void CalculateCameraSize()
		{
			this.nextSize = (this.xDistance < this.yDistance ? this.yDistance : this.xDistance) * sizeModules;

			if (1.0f < this.Target.transform.position.y)
			{
				this.nextSize += this.Target.transform.position.y - 1.0f;
			}

			if (this.focusingEnemy != null)
			{
				this.enemySize = this.focusingEnemy.UnitSize;
			}
			else
			{
				this.enemySize = 1.0f;
			}

			if (this.enemySize < 1.0f)
			{
				this.enemySize = 1.0f;
			}

			if (1.0f < this.enemySize)
			{
				this.enemySize *= 0.2f;
				this.enemySize++;
			}

			// Above 8, a span wider than uraMagicNum is capped at maxSize3Targets, while a
			// narrower span is set straight to maxSize2Targets.
			if (8f < this.nextSize)
			{
				if (uraMagicNum < this.xDistance)
				{
					if (maxSize3Targets < this.nextSize)
					{
						this.nextSize = maxSize3Targets;
					}
				}
				else
				{
					this.nextSize = maxSize2Targets;
				}
			}

			// The aiming bonus is added after the caps, so the size can exceed them by 0.5.
			if (this.Target.IsAiming || this.Target.IsSwitchingAiming)
			{
				this.nextSize += 0.5f;
			}

			float aspect = (float)Screen.width / (float)Screen.height;
			this.nextSize *= criteriaAspect / aspect;

			// Both branches floor the size at a multiple of enemySize, then ease toward it at full
			// CameraSizeSpeed when growing and at 70% of that speed when shrinking.
			if (PhotonSingleton<BattleManager>.Instance.IsCombo)
			{
				if (this.GetComponent<Camera>().orthographicSize < this.nextSize)
				{
					if (this.nextSize < minSizeInConbo * this.enemySize)
					{
						this.nextSize = minSizeInConbo * this.enemySize;
					}
					this.GetComponent<Camera>().orthographicSize = Mathf.Lerp(this.GetComponent<Camera>().orthographicSize, this.nextSize, Time.deltaTime * this.CameraSizeSpeed);
				}
				else
				{
					if (this.nextSize < minSizeInConbo * this.enemySize)
					{
						this.nextSize = minSizeInConbo * this.enemySize;
					}
					this.GetComponent<Camera>().orthographicSize = Mathf.Lerp(this.GetComponent<Camera>().orthographicSize, this.nextSize, Time.deltaTime * this.CameraSizeSpeed * 0.7f);
				}
			}
			else
			{
				if (this.nextSize < minSize * this.enemySize)
				{
					this.nextSize = minSize * this.enemySize;
				}

				if (this.GetComponent<Camera>().orthographicSize < this.nextSize)
				{
					this.GetComponent<Camera>().orthographicSize = Mathf.Lerp(this.GetComponent<Camera>().orthographicSize, this.nextSize, Time.deltaTime * this.CameraSizeSpeed);
				}
				else
				{
					this.GetComponent<Camera>().orthographicSize = Mathf.Lerp(this.GetComponent<Camera>().orthographicSize, this.nextSize, Time.deltaTime * this.CameraSizeSpeed * 0.7f);
				}
			}
		}

		/// <summary>
		/// A facing change starts DelayFlip only when none is pending. The target point is offset
		/// by Range, by another half Range while aiming, and by Haight. Vector2.Lerp drops Z, which
		/// is why Z is set afterwards.
		/// </summary>
		private void CalculatePosition()
		{
			if (this.delayCoroutine == null)
			{
				if (this.oldFacingLeft != this.Target.IsFacingLeft())
				{
					this.delayCoroutine = this.StartCoroutine(this.DelayFlip());
				}
			}

			this.lerpedPosition = this.targetTransform.position;
			this.lerpedPosition.x += this.Range;
			if (this.Target.IsAiming)
			{
				this.lerpedPosition.x += this.Range * 0.5f;
			}
			this.lerpedPosition.y += this.Haight;

			this.nextPosition = Vector2.Lerp(this.myTransform.position, this.lerpedPosition, Time.deltaTime * this.CameraSizeSpeed);
			this.nextPosition.z = cameraZPosition;
			this.myTransform.position = this.nextPosition;
		}

		/// <summary>
		/// Unlike DelayFlip, a facing change is applied at once here, and the camera snaps to the
		/// offset point without easing and without the aiming offset.
		/// </summary>
		public void TeleportCameraPosition()
		{
			if (this.Target == null)
			{
				return;
			}

			if (this.oldFacingLeft != this.Target.IsFacingLeft())
			{
				this.oldFacingLeft = Target.IsFacingLeft();
				this.Range *= -1;
			}

			this.lerpedPosition = this.targetTransform.position;
			this.lerpedPosition.x += this.Range;
			this.lerpedPosition.y += this.Haight;

			this.nextPosition = this.lerpedPosition;
			this.nextPosition.z = cameraZPosition;
			this.myTransform.position = this.nextPosition;
		}

		/// <summary>
		/// トレーニング終了時にカメラのポジションを戻します
		/// </summary>
		public void TrainingCameraResetPosition()
		{
			// Runs the same span and size steps as CalculateCameraSize, but every branch assigns
			// the size directly instead of easing. The camera then snaps to the span midpoint
			// without the overall clamp, so the view settles in one call.
			this.SetFocusTargets();

			this.xDistance = Mathf.Abs(this.leftPosition.x - this.rightPosition.x);
			this.yDistance = this.highest * 3f;

			// パフォーマンスを上げようとして、コードが複製された…反省

			this.nextSize = (this.xDistance < this.yDistance ? this.yDistance : this.xDistance) * sizeModules;

			if (1.0f < this.Target.transform.position.y)
			{
				this.nextSize += this.Target.transform.position.y - 1.0f;
			}

			if (this.focusingEnemy != null)
			{
				this.enemySize = this.focusingEnemy.UnitSize;
			}
			else
			{
				this.enemySize = 1.0f;
			}

			if (this.enemySize < 1.0f)
			{
				this.enemySize = 1.0f;
			}

			if (1.0f < this.enemySize)
			{
				this.enemySize *= 0.2f;
				this.enemySize++;
			}

			if (8f < this.nextSize)
			{
				if (uraMagicNum < this.xDistance)
				{
					if (maxSize3Targets < this.nextSize)
					{
						this.nextSize = maxSize3Targets;
					}
				}
				else
				{
					this.nextSize = maxSize2Targets;
				}
			}

			if (this.Target.IsAiming || this.Target.IsSwitchingAiming)
			{
				this.nextSize += 0.5f;
			}

			if (PhotonSingleton<BattleManager>.Instance.IsCombo)
			{
				if (this.GetComponent<Camera>().orthographicSize < this.nextSize)
				{
					if (this.nextSize < minSizeInConbo * this.enemySize)
					{
						this.nextSize = minSizeInConbo * this.enemySize;
					}
					this.GetComponent<Camera>().orthographicSize = this.nextSize;
				}
				else
				{
					if (this.nextSize < minSizeInConbo * this.enemySize)
					{
						this.nextSize = minSizeInConbo * this.enemySize;
					}
					this.GetComponent<Camera>().orthographicSize = this.nextSize;
				}
			}
			else
			{
				if (this.nextSize < minSize * this.enemySize)
				{
					this.nextSize = minSize * this.enemySize;
				}

				if (this.GetComponent<Camera>().orthographicSize < this.nextSize)
				{
					this.GetComponent<Camera>().orthographicSize = this.nextSize;
				}
				else
				{
					this.GetComponent<Camera>().orthographicSize = this.nextSize;
				}
			}

			// camera position

			this.lerpedPosition.x = Mathf.Lerp(this.leftPosition.x, this.rightPosition.x, 0.5f);

			this.lerpedPosition.y = this.GetComponent<Camera>().orthographicSize * this.CameraHaight;

			this.nextPosition = this.lerpedPosition;
			this.nextPosition.z = cameraZPosition;
			this.myTransform.position = this.nextPosition;
		}

		/// <summary>
		/// Facing is checked again after the wait, so a turn that is reversed within DelayFlipTime
		/// leaves Range unchanged. Clearing the handle lets the next flip start.
		/// </summary>
		private IEnumerator DelayFlip()
		{
			yield return new WaitForSeconds(this.DelayFlipTime);
			if (this.oldFacingLeft != this.Target.IsFacingLeft())
			{
				this.oldFacingLeft = Target.IsFacingLeft();
				this.Range *= -1;
			}
			this.delayCoroutine = null;
		}

		/// <summary>
		/// カメラを揺らす
		/// </summary>
		/// <param name="power">
		/// カメラを揺らす力 default = 1.
		/// </param>
		/// <param name="time">
		/// カメラを揺らす時間(フレーム) default = 1
		/// </param>
		public void Shake(float power, int time)
		{
			if (power == 0)
			{
				power = 1;
			}

			if (time == 0)
			{
				time = 1;
			}

			// Each call replaces shakeCoroutine; an earlier shake that is still running keeps
			// refreshing shakePower until its count runs out.
			power *= shakePowerFactor;

			this.shakeCoroutine = this.ShakeCoroutine(power, time);
			this.StartCoroutine(this.shakeCoroutine);
		}

		/// <summary>
		/// カメラを揺らすCoroutine
		/// </summary>
		/// <param name="power">
		/// カメラを揺らす力
		/// </param>
		/// <param name="time">
		/// カメラを揺らす時間
		/// </param>
		/// <returns></returns>
		private IEnumerator ShakeCoroutine(float power, int time)
		{
			// Power is set again on every wait for the given count, so the decay in ShakeCamera
			// only wins after the last one; time 5 holds the power for five waits.
			for (int i = 0; i < time; i++)
			{
				this.shakePower = power;
				yield return Waits.Wait;
			}
		}

		/// <summary>
		/// Moves the camera to a random point inside a circle of radius shakePower, then decays the
		/// power: 0.3 drops to 0.24 after a 0.02 s step.
		/// </summary>
		private void ShakeCamera()
		{
			Vector2 randomVec = UnityEngine.Random.insideUnitCircle * this.shakePower;
			Vector3 position = this.myTransform.position;
			position.x += randomVec.x;
			position.y += randomVec.y;
			myTransform.position = position;
			this.shakePower -= Time.deltaTime * decreaseFactor;
		}

		public void StopShake()
		{
			if (this.shakeCoroutine != null)
			{
				this.StopCoroutine(this.shakeCoroutine);
			}

			this.shakePower = 0.0f;
		}

		public void Focus(float focusPositionX, bool isBoss = true)
		{
			// The running focus routine is stopped through its handle.
			if (this.IsFocusing == true && this.focusCoroutine != null)
			{
				this.StopCoroutine(this.focusCoroutine);
			}
			// Focus and Gimmickfocus share this one handle, so the latest call replaces any
			// routine stopped above.
			this.focusCoroutine = this.StartCoroutine(this.FocusCoroutine(focusPositionX, isBoss));
		}

		/// <summary>
		/// For a boss, X eases from the current X to focusPositionX over FocusTime * 30 steps. For
		/// other targets the camera jumps there with size 1.5 and Y 0.675. It then holds for the
		/// matching stop time times 30 steps, writing the position again each step so other writers
		/// cannot move it.
		/// </summary>
		IEnumerator FocusCoroutine(float focusPositionX, bool isBoss)
		{
			this.IsFocusing = true;
			Vector3 startAt = myTransform.position;
			Vector3 position = startAt;
			float frame = this.FocusTime * 30;

			if (isBoss)
			{
				for (float f = 0; f < frame; f++)
				{
					position.x = SetFocusPosition(f, frame, startAt.x, focusPositionX - startAt.x);
					myTransform.position = position;
					yield return Waits.Wait;
				}
			}
			else
			{
				position.x = focusPositionX;
                this.GetComponent<Camera>().orthographicSize = 1.5f;
                position.y = GetComponent<Camera>().orthographicSize * this.CameraHaight;
			}
			float time = isBoss ? this.FocusStopTime : this.FocusStopRareEnemyTime;
			frame = time * 30;
			for (float f = 0; f < frame; f++)
			{
				this.myTransform.position = position;
				yield return Waits.Wait;
			}
			this.IsFocusing = false;
		}
		/// <summary>
		/// Same pattern as Focus, using the shared focusCoroutine handle.
		/// </summary>
		public void Gimmickfocus(float focusPositionX, bool isBoss, List<Actor> GimmickBossPosition, float sizeXMax, float sizeXMin, int gimmickCount)
		{
			if (this.IsFocusing == true && this.focusCoroutine != null)
			{
				this.StopCoroutine(this.focusCoroutine);
			}
			this.focusCoroutine = this.StartCoroutine(this.GimmickfocusCoroutine(focusPositionX, isBoss, GimmickBossPosition, sizeXMax, sizeXMin, gimmickCount));
		}
		/// <summary>
		/// With an empty list or a zero count, it only sets and clears IsFocusing. Otherwise X
		/// eases to the midpoint of sizeXMin and sizeXMax while Camera.main's size eases to xDis *
		/// 0.55. Here the floor from the largest UnitSize is applied before the aspect scaling.
		/// </summary>
		IEnumerator GimmickfocusCoroutine(float focusPositionX, bool isBoss, List<Actor> GimmickBossPosition, float sizeXMax, float sizeXMin, int gimmickCount)
		{
			this.IsFocusing = true;
			Vector3 startAt = myTransform.position;
			Vector3 position = startAt;
			float frame = this.FocusTime * 30;

			if (GimmickBossPosition.Count > 0 && gimmickCount > 0)
			{
				float size = 1.0f;
				for (int i = 0; i < GimmickBossPosition.Count; i++)
				{
					if (size < GimmickBossPosition[i].UnitSize)
					{
						size = GimmickBossPosition[i].UnitSize;
					}
				}
				if (size > 1f)
				{
					size *= 0.2f;
					size++;
				}

				startAt = myTransform.position;
				var xDis = Mathf.Abs(sizeXMax - sizeXMin);
				var posix = Mathf.Lerp(sizeXMax, sizeXMin, 0.5f);
				var camerasize = xDis * sizeModules;
				float aspect = (float)Screen.width / (float)Screen.height;
				var startsize = Camera.main.orthographicSize;
				if (camerasize < minSize * size)
				{
					camerasize = minSize * size;
				}


				camerasize *= criteriaAspect / aspect;


				frame = this.FocusTime * 30;
				for (float f = 0; f < frame; f++)
				{
					position.x = SetFocusPosition(f, frame, startAt.x, posix - startAt.x);

					position.y = Camera.main.orthographicSize * this.CameraHaight;
					position.z = cameraZPosition;
					Camera.main.orthographicSize = SetFocusPosition(f, frame, startsize, camerasize - startsize);
					myTransform.position = position;
					yield return Waits.Wait;
				}

				// The hold lasts at least FocusStopTime seconds, growing 1.8 s per gimmick, so 3
				// gimmicks give 6.4 s, which is 192 steps.
				var time = 1.8f * gimmickCount + 1 > FocusStopTime ? 1.8f * gimmickCount + 1 : FocusStopTime;
				frame = time * 30;

				for (float f = 0; f < frame; f++)
				{
					myTransform.position = position;
					yield return Waits.Wait;
				}
			}

			this.IsFocusing = false;
		}

		/// <summary>
		/// Skipped while reconnecting or during an ult. Any previous run is stopped first. The two
		/// coroutines are started by name, and StopKillBossEffect stops them by those same names,
		/// so the names must stay in step.
		/// </summary>
		public void KillBossEffect(Actor bossActor)
		{
			if (PhotonSingleton<BattleManager>.Instance.IsReconnecting)
			{
				return;
			}

			if (PhotonSingleton<BattleManager>.Instance.InUlt)
			{
				return;
			}

			StopKillBossEffect();

			this.StartCoroutine("KillBossEffectCoroutine");
			this.StartCoroutine("FocusKillBoss", bossActor);
		}

		/// <summary>
		/// Besides stopping both named coroutines, this restores Time.timeScale to 1 and clears
		/// IsFocusing.
		/// </summary>
		public void StopKillBossEffect()
		{
			if (this.focusEffect != null)
			{
				GameObject.Destroy(this.focusEffect);
			}

			this.StopCoroutine("KillBossEffectCoroutine");
			this.StopCoroutine("FocusKillBoss");
			this.IsFocusing = false;

			Time.timeScale = 1f;
		}

		/// <summary>
		/// Moves toward a point raised by the boss's UnitSize and a size of UnitSize * 1.5. With 5
		/// steps, t goes 0, 0.2, up to 0.8 before the final snap. An ult starting mid-move cancels
		/// the whole effect.
		/// </summary>
		IEnumerator FocusKillBoss(Actor bossActor)
		{
			Vector3 toPosition = bossActor.transform.position;
			toPosition.y += bossActor.UnitSize;
			toPosition.z = myTransform.position.z;
			Vector3 startAtPosition = myTransform.position;

			float startAtScale = this.GetComponent<Camera>().orthographicSize;
			float toScale = bossActor.UnitSize * 1.5f;

			// FocusKillBoss
			float diffTime = 1f / KillBossFocusTime;
			float t = 0f;

			for (int i = 0; i < KillBossFocusTime; ++i)
			{
				myTransform.position = Vector3.Lerp(startAtPosition, toPosition, t);
				this.GetComponent<Camera>().orthographicSize = Mathf.Lerp(startAtScale, toScale, t);
				t += diffTime;
				yield return 0;

				if (PhotonSingleton<BattleManager>.Instance.InUlt)
				{
					StopKillBossEffect();
					yield break;
				}
			}

			myTransform.position = toPosition;
			this.GetComponent<Camera>().orthographicSize = bossActor.UnitSize * 1.5f;
		}

		/// <summary>
		/// Slows time to FocusTimeScale for 60 frames. While Time.timeScale is 0, the effect's
		/// animator is frozen and its speed is restored afterwards. The effect's first child must
		/// carry an Animator.
		/// </summary>
		IEnumerator KillBossEffectCoroutine()
		{
			this.IsFocusing = true;
			Time.timeScale = this.FocusTimeScale;
			this.focusEffect = Singleton<BattleEffectManager>.Instance.PlayFinishFocus();
			Animator anim = this.focusEffect.transform.GetChild(0).GetComponent<Animator>();

			for (int i = 0; i < 60; ++i)
			{
				yield return 0;

				float prevSpeed = anim.speed;
				while (Time.timeScale == 0.0f)
				{
					anim.speed = 0.0f;
					yield return 0;
				}
				anim.speed = prevSpeed;
			}

			Time.timeScale = 1.0f;

			if (this.focusEffect != null)
			{
				GameObject.Destroy(this.focusEffect);
			}

			this.IsFocusing = false;
		}

		/// <summary>
		/// Smoothstep easing, 3t² - 2t³ with t = NowTime / OverTime, added to StartPosi; a quarter
		/// of the way, it gives 0.15625 of TargetPosi, so 1.5625 for a change of 10.
		/// </summary>
		float SetFocusPosition(float NowTime, float OverTime, float StartPosi, float TargetPosi)
		{
			return ((3 * ((NowTime / OverTime) * (NowTime / OverTime)) - 2 * ((NowTime / OverTime) * (NowTime / OverTime) * (NowTime / OverTime)))) * (TargetPosi) + StartPosi;
		}
		/// <summary>
		/// Caches the camera's own transform; the target stays null until SetActor is called.
		/// </summary>
		private void Initialize()
		{
			this.Target = null;
			this.targetTransform = null;
			this.myTransform = this.transform;
			this.delayCoroutine = null;
		}


		private void GachaItemCameraMovement()
		{
			// Does nothing until SetActor has supplied a target transform.
			if (this.targetTransform == null)
			{
				return;
			}

			this.leftPosition = this.targetTransform.position;
			if (this.GachaItemTargetActor != null)
			{
				this.rightPosition = this.GachaItemTargetActor.transform.position;
				// Setting focusingEnemy makes the size floor in CalculateCameraSize follow the
				// gacha actor's UnitSize.
				this.focusingEnemy = this.GachaItemTargetActor;
			}
			else
			{
				this.rightPosition = this.targetTransform.position;
				this.rightPosition.x = this.rightPosition.x + this.GachaItemXDiff;
			}
			this.nextPosition.x = Mathf.Lerp(this.leftPosition.x, this.rightPosition.x, 0.5f);

			if (this.myTransform.position.x != this.nextPosition.x)
			{
				// The pan speed doubles while the target plays its run animation.
				if (this.Target.GetCurrentAnimName() == UnitAnimName.Run)
				{
					this.nextPosition.x = Mathf.Lerp(this.myTransform.position.x, this.nextPosition.x, Time.deltaTime * this.GachaCameraMoveSpeed * 2f);
				}
				else
				{
					this.nextPosition.x = Mathf.Lerp(this.myTransform.position.x, this.nextPosition.x, Time.deltaTime * this.GachaCameraMoveSpeed);
				}
			}

			this.nextPosition.y = this.GetComponent<Camera>().orthographicSize * this.CameraHaight;

			if (this.Target.IsDamaging())
			{
				if (3.0f <= this.targetTransform.position.y)
				{
					this.nextPosition.y += this.targetTransform.position.y - 3.0f;
				}
			}

			this.nextPosition.z = cameraZPosition;

			this.myTransform.position = this.nextPosition;


			this.CalculateCameraSize();
		}
	}
}
