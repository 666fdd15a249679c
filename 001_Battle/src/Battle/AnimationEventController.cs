/*
 * Drives one battle actor from event handlers on a child model object. Each handler receives
 * either a number or a comma-separated argument string split by GetArgs. The handlers move the
 * parent actor's transform through per-frame coroutines, toggle invincibility, layers, gravity and
 * color, and spawn skill effects found as named children of the actor's current skill effect
 * object. The eased movement coroutines add the change in an eased cumulative offset each frame,
 * wait out hitstop or charging through StopMovement, and register themselves so Stop can cancel
 * them. Effect events run through Sync or Point, then a parameter parser, then the derive-effect
 * gate, then SyncEffect or PointEffect, which pick a target, detach and orient the effect, and
 * attach collider data. Hit records which hits landed, and that unlocks derive effects and branch
 * animations.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
#pragma warning disable 612

namespace Battle
{
	public class AnimationEventController : MonoBehaviourCustom
	{
		/// <summary>
		/// Set by MutekiStart and by FlipPositionCoroutine. Cleared by MutekiEnd and Damage.
		/// IsInvincible also reports true while isWarping is set.
		/// </summary>
		private bool isInvincible;
		/// <summary>
		/// True only while WarpCoroutine or WarpCoroutineXY is running. Warp, WarpXY and Damage
		/// clear it, and it also makes IsInvincible return true.
		/// </summary>
		private bool isWarping;
		/// <summary>
		/// Set by EnemyLeapStart. Cleared by EnemyLeapEnd and by Damage.
		/// </summary>
		public bool IsEnemyLeaping;
		/// <summary>
		/// Arguments are (current frame, start value, total change, total frames). Every caller
		/// passes 0 as the start value and treats the result as the cumulative offset reached so
		/// far.
		/// </summary>
		private delegate double Ease(double t, double b, double c, double d);
		/// <summary>
		/// Selects the axes MoveTargetCoroutine moves on. Normal and NoneFlip move on X and Y, X
		/// and XNoneFlip move only on X, and Y moves only on Y. The NoneFlip variants never turn
		/// the actor.
		/// </summary>
		private enum MoveTargetType
		{
			Normal,
			NoneFlip,
			X,
			XNoneFlip,
			Y,
		}
		/// <summary>
		/// Each public move entry overwrites this field, but the coroutine is handed the delegate
		/// as a parameter. A later overwrite therefore never changes a move that is already
		/// running.
		/// </summary>
		private Ease ease;
		private Actor actor;
		private bool isAlly;
		private ActorSkill actorSkill;
		private Transform actorTransform;
		private Animator myAnimator;
		/// <summary>
		/// At most one hover coroutine is tracked. Air and AirOnTime replace it. StopAir nulls it,
		/// and AirCoroutine nulls it itself when knockback ends the hover.
		/// </summary>
		private IEnumerator airCoroutine;
		/// <summary>
		/// The height most recently requested from Air or AirOnTime. A repeated request for the
		/// same height while a hover is running is ignored instead of restarting it.
		/// </summary>
		private float oldStayPoint;
		/// <summary>
		/// Ensures LeapEnd starts only one destroy coroutine for the current leap effect. LeapStart
		/// resets it whenever a new leap effect is made.
		/// </summary>
		private bool isDestroyingLeapEffect;
		/// <summary>
		/// Holds the single pending arbitrary branch. ArbitraryBranchAnimation_Yoyaku fills it, and
		/// InitArbitraryBranchAnimation zeroes every field again.
		/// </summary>
		public BranchAnim ArbitraryBranchAnimaData = new BranchAnim();
		private int nextSeed;
		private GameObject leapEffect;
		/// <summary>
		/// Created at most once by CountdownRetreat, which returns early while it exists. Damage
		/// destroys it.
		/// </summary>
		private GameObject countdownEffect;
		private GameObject defenseCountEffect;
		public int DefenseCountStack;
		/// <summary>
		/// Only one MoveTarget movement runs at a time. Each MoveTarget entry stops the previous
		/// enumerator by reference, and Stop and Damage cancel it too.
		/// </summary>
		private IEnumerator moveTargetCoroutine;
		/// <summary>
		/// The neutral grey that ResetColor, StopChangeColor and the ult resets fade back to.
		/// CurrentColor starts at the same value, so a reset before any color change produces no
		/// visible fade.
		/// </summary>
		private Color defaultColor = new Color(0.5f, 0.5f, 0.5f, 1.0f);
		/// <summary>
		/// The last color pushed to actor.Effects. Each fade starts from this value, so a new fade
		/// continues from wherever an interrupted one stopped.
		/// </summary>
		public Color CurrentColor = new Color(0.5f, 0.5f, 0.5f, 1.0f);
		private IEnumerator changeColorCoroutine;
		/// <summary>
		/// Branch reservations for the current action. Action and Damage clear the list, and it is
		/// also cleared when a branch fires in BranchAnimation or in Hit.
		/// </summary>
		private List<BranchAnim> branchAnims = new List<BranchAnim>();
		/// <summary>
		/// Non-remaining effects, keyed by the skill effect root they were taken from. ClearEffect
		/// uses it to destroy every effect spawned by one skill, or by all skills, in one call.
		/// </summary>
		public Dictionary<GameObject, List<GameObject>> SkillEffects = new Dictionary<GameObject, List<GameObject>>();
		/// <summary>
		/// Keyed by skill ID. Each entry names an effect that CanPlayEffect blocks until Hit
		/// reports the entry's hit index for that skill.
		/// </summary>
		private Dictionary<int, List<DeriveEffect>> deriveEffects = new Dictionary<int, List<DeriveEffect>>();
		private List<GameObject> firstActionEffects = new List<GameObject>();
		/// <summary>
		/// The child looked up under the current skill effect and shown by ChargeCoroutine while
		/// the actor is charging.
		/// </summary>
		private readonly string chargingEffectName = "holding";
		/// <summary>
		/// Running move enumerators, kept per move kind so Stop can stop each one by reference. The
		/// wrapper coroutines remove an entry when its move finishes.
		/// </summary>
		private List<IEnumerator> moveHorizontalCoroutines = new List<IEnumerator>();
		private List<IEnumerator> moveAxisCoroutines = new List<IEnumerator>();
		private List<IEnumerator> movePointXCoroutines = new List<IEnumerator>();
		private List<IEnumerator> movePointYCoroutines = new List<IEnumerator>();

		public bool IsInvincible()
		{
			return isWarping || isInvincible;
		}

		public bool IsWarping()
		{
			return isWarping;
		}

		/// <summary>
		/// This object must sit under the actor: Actor and ActorSkill are read from the parent, and
		/// the Animator is read from this object. A SoundEventController is added here if none
		/// exists and is bound to the actor.
		/// </summary>
		void Awake()
		{
			actorTransform = transform.parent;
			actor = actorTransform.GetComponent<Actor>();
			isAlly = actor.Status.ActorType == ActorType.Ally;
			actorSkill = actorTransform.GetComponent<ActorSkill>();
			myAnimator = GetComponent<Animator>();

			var se = GetComponent<SoundEventController>();
			if (se == null)
			{
				se = gameObject.AddComponent<SoundEventController>();
			}

			se.SetActor(actor);
		}

		void Update()
		{
			// The actor's Y position is clamped to ground level every frame. Any move that drives
			// it below 0, such as a negative MoveAxis, is pulled back to 0 on the next Update.
			if (actorTransform.position.y < 0)
			{
				var p = actorTransform.position;
				p.y = 0;
				actorTransform.position = p;
			}
		}

		/// <summary>
		/// The call is skipped when there is no Animator on this object, so actors without one
		/// accept the event without error.
		/// </summary>
		public void SetWorldSpaceEffect(bool flag)
		{
			if (myAnimator != null)
			{
				myAnimator.SetBool("WorldSpaceEffect", flag);
			}
		}

		#region Move
		/// <summary>
		/// The three MoveHorizontal entries differ only in their easing curve. The distance is
		/// forward-relative: it is negated when the actor faces left.
		/// </summary>
		public void MoveHorizontal_Linear(string args)
		{
			ease = Easing.Linear;
			StartCoroutine(MoveHorizontal(args, ease));
		}

		public void MoveHorizontal_EaseIn(string args)
		{
			ease = Easing.CircEaseIn;
			StartCoroutine(MoveHorizontal(args, ease));
		}

		public void MoveHorizontal_EaseOut(string args)
		{
			ease = Easing.CircEaseOut;
			StartCoroutine(MoveHorizontal(args, ease));
		}

		/// <summary>
		/// Same argument format as MoveHorizontal, but StepCoroutine scales the distance by Agi and
		/// uses GetFrame instead of GetMoveFrame for the duration.
		/// </summary>
		public void Step(string args)
		{
			ease = Easing.Linear;
			StartCoroutine(MoveHorizontal(args, ease, true));
		}

		/// <summary>
		/// Wraps the move so its enumerator sits in moveHorizontalCoroutines while it runs. A move
		/// stopped by Stop never reaches the removal below, which is why Stop clears the list
		/// itself.
		/// </summary>
		IEnumerator MoveHorizontal(string args, Ease ease, bool isStep = false)
		{
			IEnumerator c = null;
			if (isStep)
			{
				c = StepCoroutine(args, ease);
			}
			else
			{
				c = MoveHorizontalCoroutine(args, ease);
			}
			moveHorizontalCoroutines.Add(c);
			yield return StartCoroutine(c);
			if (moveHorizontalCoroutines.Contains(c))
			{
				moveHorizontalCoroutines.Remove(c);
			}
		}


		/// <summary>
		/// Takes arguments "distance,frames", with the distance in hundredths of a unit, so 150
		/// means 1.5. GetMoveFrame adjusts the duration for Rage, move speed boost or Freeze. Each
		/// frame adds the difference between consecutive eased offsets, so several moves running
		/// together add up. Because t runs from 0 to frames-1, the first frame moves nothing. A
		/// linear move of 1.5 over 10 frames ends at the offset for t=9, which is 1.35.
		/// </summary>
		IEnumerator MoveHorizontalCoroutine(string args, Ease ease)
		{
			var argsArray = args.GetArgs();
			var distance = GetDistance(argsArray[0].ToSingle() * 0.01f);
			var frame = GetMoveFrame(argsArray[1].ToSingle());
			if (IsFacingLeft())
			{
				distance *= -1;
			}

			float prevDiff = 0;
			float diff = 0;

			float t = 0;

			while (t < frame)
			{
				// Bind ends the move at once, and the remaining distance is dropped rather than
				// resumed.
				if (actor.Status.HasStatusAilment(StatusAilment.Bind))
				{
					break;
				}
				// t is not advanced while StopMovement holds the actor, so the move resumes at the
				// same point of its curve once hitstop and charging end.
				while (actor.IsHitstopping || actor.IsCharging)
				{
					yield return StartCoroutine(StopMovement());
				}
				yield return Waits.Wait;
				var position = actorTransform.position;
				diff = (float)ease(t, 0, distance, frame);
				position.x += diff - prevDiff;
				prevDiff = diff;
				actorTransform.position = position;
				t++;
			}
		}

		IEnumerator StepCoroutine(string args, Ease ease)
		{
			var argsArray = args.GetArgs();
			// The distance is scaled by Agi truncated to int and divided by 600. For example, an
			// argument of 200 with Agi 300 gives 2 × 0.5 = 1.0 unit forward.
			var distance = GetDistance(argsArray[0].ToSingle() * 0.01f * ((int)actor.Status.Agi / 600f));
			var frame = GetFrame(argsArray[1].ToSingle());
			if (IsFacingLeft())
			{
				distance *= -1;
			}

			float prevDiff = 0;
			float diff = 0;

			float t = 0;

			while (t < frame)
			{
				if (actor.Status.HasStatusAilment(StatusAilment.Bind))
				{
					break;
				}
				while (actor.IsHitstopping || actor.IsCharging)
				{
					yield return StartCoroutine(StopMovement());
				}
				yield return Waits.Wait;
				var position = actorTransform.position;
				diff = (float)ease(t, 0, distance, frame);
				position.x += diff - prevDiff;
				prevDiff = diff;
				actorTransform.position = position;
				t++;
			}
		}

		public void MoveAxis_Linear(string args)
		{
			ease = Easing.Linear;
			StartCoroutine(MoveAxis(args, ease));
		}

		public void MoveAxis_EaseIn(string args)
		{
			ease = Easing.CircEaseIn;
			StartCoroutine(MoveAxis(args, ease));
		}

		public void MoveAxis_EaseOut(string args)
		{
			ease = Easing.CircEaseOut;
			StartCoroutine(MoveAxis(args, ease));
		}

		/// <summary>
		/// Same registration pattern as MoveHorizontal, using moveAxisCoroutines.
		/// </summary>
		IEnumerator MoveAxis(string args, Ease ease)
		{
			var c = MoveAxisCoroutine(args, ease);
			moveAxisCoroutines.Add(c);
			yield return StartCoroutine(c);
			if (moveAxisCoroutines.Contains(c))
			{
				moveAxisCoroutines.Remove(c);
			}
		}

		/// <summary>
		/// Moves vertically by "distance,frames" (hundredths of a unit). There is no facing flip
		/// and no Bind check. The loop runs while t &lt;= frames, so a linear 1.0 over 10 frames
		/// takes 11 iterations and ends exactly at ease(10) = 1.0. Update clamps any result below
		/// 0.
		/// </summary>
		IEnumerator MoveAxisCoroutine(string args, Ease ease)
		{
			var argsArray = args.GetArgs();
			var distance = GetDistance(argsArray[0].ToSingle() * 0.01f);
			var frame = GetFrame(argsArray[1].ToSingle());

			float prevDiff = 0;
			float diff = 0;

			float t = 0;

			while (t <= frame)
			{
				while (actor.IsHitstopping || actor.IsCharging)
				{
					yield return StartCoroutine(StopMovement());
				}

				yield return Waits.Wait;

				var position = actorTransform.position;
				diff = (float)ease(t, 0, distance, frame);
				position.y += diff - prevDiff;
				prevDiff = diff;
				actorTransform.position = position;

				t++;
			}
		}

		public void MovePointX_Linear(string args)
		{
			ease = Easing.Linear;
			StartCoroutine(MovePointX(args, ease));
		}

		public void MovePointX_EaseIn(string args)
		{
			ease = Easing.CircEaseIn;
			StartCoroutine(MovePointX(args, ease));
		}

		public void MovePointX_EaseOut(string args)
		{
			ease = Easing.CircEaseOut;
			StartCoroutine(MovePointX(args, ease));
		}

		IEnumerator MovePointX(string args, Ease ease)
		{
			var c = MovePointXCoroutine(args, ease);
			movePointXCoroutines.Add(c);
			yield return StartCoroutine(c);
			if (movePointXCoroutines.Contains(c))
			{
				movePointXCoroutines.Remove(c);
			}
		}

		/// <summary>
		/// The first argument is an absolute world X in hundredths. It is converted once into an
		/// offset from the start position, and that offset is then eased in like the relative
		/// moves. For example, an argument of 300 starting at x=1 gives goalX=2.
		/// </summary>
		IEnumerator MovePointXCoroutine(string args, Ease ease)
		{
			var argsArray = args.GetArgs();
			var goalX = argsArray[0].ToSingle() * 0.01f - actorTransform.position.x;
			var frame = GetFrame(argsArray[1].ToSingle());

			float prevDiff = 0;
			float diff = 0;

			float t = 0;

			while (t <= frame)
			{
				// 強制移動中止.
				if (actor.Status.HasStatusAilment(StatusAilment.Bind))
				{
					break;
				}
				while (actor.IsHitstopping || actor.IsCharging)
				{
					yield return StartCoroutine(StopMovement());
				}

				yield return Waits.Wait;

				var position = actorTransform.position;
				diff = (float)ease(t, 0, goalX, frame);
				position.x += diff - prevDiff;
				prevDiff = diff;
				actorTransform.position = position;

				t++;
			}
		}

		public void MovePointXReverse_Linear(string args)
		{
			ease = Easing.Linear;
			StartCoroutine(MovePointXReverse(args, ease));
		}

		public void MovePointXReverse_EaseIn(string args)
		{
			ease = Easing.CircEaseIn;
			StartCoroutine(MovePointXReverse(args, ease));
		}

		public void MovePointXReverse_EaseOut(string args)
		{
			ease = Easing.CircEaseOut;
			StartCoroutine(MovePointXReverse(args, ease));
		}

		IEnumerator MovePointXReverse(string args, Ease ease)
		{
			var c = MovePointXReverseCoroutine(args, ease);
			// This move is tracked in movePointXCoroutines together with MovePointX, so Stop
			// cancels both kinds.
			movePointXCoroutines.Add(c);
			yield return StartCoroutine(c);
			if (movePointXCoroutines.Contains(c))
			{
				movePointXCoroutines.Remove(c);
			}
		}

		/// <summary>
		/// The first argument is an absolute X measured on the forward side: it is mirrored when
		/// facing left, then turned into an offset from the start. For example, facing left with an
		/// argument of 300 at x=-1 gives -3 - (-1) = -2, so the actor ends at x=-3. Only hitstop
		/// pauses this move, not charging.
		/// </summary>
		IEnumerator MovePointXReverseCoroutine(string args, Ease ease)
		{
			var argsArray = args.GetArgs();
			var goalX = GetDistance(argsArray[0].ToSingle() * 0.01f);
			var frame = GetFrame(argsArray[1].ToSingle());
			if (IsFacingLeft())
			{
				goalX *= -1;
			}

			float prevDiff = 0;
			float diff = 0;

			// 移動先を前進方向にする.
			goalX -= actorTransform.position.x;

			float t = 0;

			while (t <= frame)
			{
				if (actor.Status.HasStatusAilment(StatusAilment.Bind))
				{
					break;
				}
				while (actor.IsHitstopping)
				{
					yield return StartCoroutine(StopMovement());
				}

				yield return Waits.Wait;

				var position = actorTransform.position;
				diff = (float)ease(t, 0, goalX, frame);
				position.x += diff - prevDiff;
				prevDiff = diff;
				actorTransform.position = position;

				t++;
			}
		}

		public void MovePointY_Linear(string args)
		{
			ease = Easing.Linear;
			StartCoroutine(MovePointY(args, ease));
		}

		public void MovePointY_EaseIn(string args)
		{
			ease = Easing.CircEaseIn;
			StartCoroutine(MovePointY(args, ease));
		}

		public void MovePointY_EaseOut(string args)
		{
			ease = Easing.CircEaseOut;
			StartCoroutine(MovePointY(args, ease));
		}

		IEnumerator MovePointY(string args, Ease ease)
		{
			var c = MovePointYCoroutine(args, ease);
			movePointYCoroutines.Add(c);
			yield return StartCoroutine(c);
			if (movePointYCoroutines.Contains(c))
			{
				movePointYCoroutines.Remove(c);
			}
		}

		/// <summary>
		/// The first argument is an absolute world Y in hundredths, converted to an offset from the
		/// start height. Unlike the X version, Bind does not interrupt it.
		/// </summary>
		IEnumerator MovePointYCoroutine(string args, Ease ease)
		{
			var argsArray = args.GetArgs();
			var goalY = argsArray[0].ToSingle() * 0.01f - actorTransform.position.y;
			var frame = GetFrame(argsArray[1].ToSingle());

			float prevDiff = 0;
			float diff = 0;

			float t = 0;

			while (t <= frame)
			{
				while (actor.IsHitstopping || actor.IsCharging)
				{
					yield return StartCoroutine(StopMovement());
				}

				yield return Waits.Wait;

				var position = actorTransform.position;
				diff = (float)ease(t, 0, goalY, frame);
				position.y += diff - prevDiff;
				prevDiff = diff;
				actorTransform.position = position;

				t++;
			}
		}

		/// <summary>
		/// Snapshots the position and the Rigidbody2D velocity, then pins the actor to that
		/// position every frame while hitstop or charging lasts. Velocity is restored afterwards
		/// only if the actor is not in its damage state, so knockback velocity applied meanwhile is
		/// kept.
		/// </summary>
		IEnumerator StopMovement()
		{
			var p = actor.transform.position;
			var velocity = actor.GetComponent<Rigidbody2D>().velocity;
			while (actor.IsHitstopping || actor.IsCharging)
			{
				yield return Waits.Wait;
				actor.transform.position = p;
			}
			if (!actor.IsDamaging())
			{
				actor.GetComponent<Rigidbody2D>().velocity = velocity;
			}
		}

		/// <summary>
		/// Arguments "x,y" are absolute world units, not hundredths. x is mirrored when facing
		/// left, so "3,0" puts a left-facing actor at (-3, 0).
		/// </summary>
		public void Teleport(string args)
		{
			var argsArray = args.GetArgs();
			var x = argsArray[0].ToSingle();
			// 前進移動
			if (IsFacingLeft())
			{
				x *= -1;
			}
			var y = argsArray[1].ToSingle();

			actorTransform.position
				= new Vector3(x
					, y
					, actorTransform.position.z);
		}

		/// <summary>
		/// Same mirroring as Teleport: x is measured on the forward side and negated when facing
		/// left, while y and z are kept.
		/// </summary>
		public void Teleport_X(float x)
		{
			// 前進移動
			if (IsFacingLeft())
			{
				x *= -1;
			}
			actorTransform.position
				= new Vector3(x
					, actorTransform.position.y
					, actorTransform.position.z);
		}

		public void Teleport_Y(float y)
		{
			actorTransform.position
				= new Vector3(actorTransform.position.x
					, y
					, actorTransform.position.z);
		}

		/// <summary>
		/// Started by method name so that each new call stops a running teleport before starting
		/// another.
		/// </summary>
		public void TeleportToTarget(string args)
		{
			StopCoroutine("TeleportToTargetCoroutine");
			StartCoroutine("TeleportToTargetCoroutine", args);
		}

		/// <summary>
		/// Takes six arguments: type, offsetX, offsetY, moveType, moveTime and moveDistance. Type 0
		/// snaps next to the focused opponent. Type 1 snaps next to the focused same-side actor,
		/// but only when that actor is not this one. If no target is found, or the type does not
		/// apply, the actor instead makes an eased forward move of moveDistance over moveTime
		/// frames.
		/// </summary>
		IEnumerator TeleportToTargetCoroutine(string args)
		{
			var argsArray = args.GetArgs();
			var teleportType = argsArray[0].ToInt32();
			var offsetX = argsArray[1].ToInt32();
			var offsetY = argsArray[2].ToInt32();
			var moveType = argsArray[3].ToInt32();
			var moveTime = argsArray[4].ToInt32();
			var moveDistance = argsArray[5].ToSingle();

			if (teleportType == 1 && actor.FocusingAllyViewID != actor.photonView.viewID || teleportType == 0)
			{
				Actor targetActor = null;
				if (teleportType == 0)
				{
					if (isAlly)
					{
						targetActor = PhotonSingleton<BattleSyncDataManager>.Instance.GetEnemyActor(actor.FocusingEnemyViewID);
					}
					else
					{
						targetActor = PhotonSingleton<BattleSyncDataManager>.Instance.GetAllyActor(actor.FocusingEnemyViewID);
					}
				}
				else
				{
					if (isAlly)
					{
						targetActor = PhotonSingleton<BattleSyncDataManager>.Instance.GetAllyActor(actor.FocusingAllyViewID);
					}
					else
					{
						targetActor = PhotonSingleton<BattleSyncDataManager>.Instance.GetEnemyActor(actor.FocusingAllyViewID);
					}
				}
				if (targetActor != null)
				{
					var targetPosition = targetActor.transform.position;
					// The decoy position replaces the opponent's position only for type 0, so ally
					// teleports always use the ally's real position.
					if (actor.IsDecoyTarget && teleportType == 0)
					{
						targetPosition = actor.DecoyTarget;
					}
					targetPosition.z = actorTransform.position.z;

					// ターゲットに向かって移動する
					if (actorTransform.position.x < targetPosition.x)
					{
						targetPosition.x -= offsetX;
					}
					else
					{
						targetPosition.x += offsetX;
					}

					targetPosition.y += offsetY;
					actorTransform.position = targetPosition;
					yield break;
				}
			}

			Ease ease;
			// moveType 1 selects ease-in, 2 selects ease-out, and any other value is linear. The
			// fallback loop does not pause for hitstop and ignores Bind.
			switch (moveType)
			{
				case 1:
					ease = Easing.CircEaseIn;
					break;
				case 2:
					ease = Easing.CircEaseOut;
					break;
				default:
					ease = Easing.Linear;
					break;
			}
			// 前進移動.
			if (IsFacingLeft())
			{
				moveDistance *= -1;
			}
			float prevDistance = 0;
			for (int i = 0 ; i < moveTime ; i++)
			{
				var nextPosition = actorTransform.position;
				var oneDistance = (float)ease(i, 0, moveDistance, moveTime);
				nextPosition.x += oneDistance - prevDistance;
				prevDistance = oneDistance;
				actorTransform.position = nextPosition;
				yield return Waits.Wait;
			}
		}

		/// <summary>
		/// Any running flip is cancelled and invincibility is cleared first, which also clears the
		/// thief skill flag. A time of 0 therefore only cancels.
		/// </summary>
		public void FlipPosition(int time)
		{
			StopCoroutine("FlipPositionCoroutine");

			MutekiEnd();

			if (time == 0)
			{
				return;
			}

			StartCoroutine("FlipPositionCoroutine", time);
		}

		/// <summary>
		/// Mirrors the actor across x=0 over `time` frames while invincible. The step is |2x|/time,
		/// toward the right when starting left of 0. For example, x=-3 with time 6 moves 1 unit per
		/// frame and ends at x=3. Bind breaks the loop early, but MutekiEnd still runs after it.
		/// </summary>
		IEnumerator FlipPositionCoroutine(int time)
		{
			MutekiStart();

			var targetPosition = actor.transform.position;
			var isDirectRight = targetPosition.x < 0;
			targetPosition.x *= -1;

			var nextPosition = actorTransform.position;
			var oneDistance = Mathf.Abs(targetPosition.x * 2) / time;

			for (int i = 0 ; i < time ; i++)
			{
				if (actor.Status.HasStatusAilment(StatusAilment.Bind))
				{
					break;
				}

				if (isDirectRight)
				{
					nextPosition.x += oneDistance;
				}
				else
				{
					nextPosition.x -= oneDistance;
				}
				actorTransform.position = nextPosition;
				yield return Waits.Wait;
			}

			MutekiEnd();
		}

		/// <summary>
		/// Both warp coroutines are stopped and isWarping is cleared before anything else. That way
		/// a call with time 0 cancels a warp together with its invincibility.
		/// </summary>
		public void Warp(int time)
		{
			StopCoroutine("WarpCoroutine");
			StopCoroutine("WarpCoroutineXY");
			isWarping = false;

			if (time == 0)
			{
				return;
			}

			StartCoroutine("WarpCoroutine", time);
		}

		IEnumerator WarpCoroutine(int time)
		{

			isWarping = true;

			// This local shadows the actor field. It holds the target, while this.actor is the
			// warping actor whose focus and decoy are read.
			Actor actor = null;
			if (isAlly)
			{
				actor = PhotonSingleton<BattleSyncDataManager>.Instance.GetEnemyActor(this.actor.FocusingEnemyViewID);
				if (actor == null)
				{
					actor = PhotonSingleton<BattleSyncDataManager>.Instance.GetEnemyActorNearest(transform.position.x);
				}
			}
			else
			{
				actor = PhotonSingleton<BattleSyncDataManager>.Instance.GetAllyActor(this.actor.FocusingEnemyViewID);
				if (actor == null)
				{
					actor = PhotonSingleton<BattleSyncDataManager>.Instance.GetAllyActorNearest(transform.position.x);
				}
			}

			// ターゲットがいない場合は何もしない.
			if (actor == null)
			{
				isWarping = false;
				yield break;
			}

			var targetPosition = (Vector2)actor.transform.position;
			if (this.actor.IsDecoyTarget)
			{
				targetPosition = (Vector2)this.actor.DecoyTarget;
			}

			// The actor turns toward the target before moving, so the facing-based step direction
			// below always heads at the target.
			if ((targetPosition.x < actorTransform.position.x && !IsFacingLeft()) || (actorTransform.position.x < targetPosition.x && IsFacingLeft()))
			{
				Flip();
			}

			var nextPosition = actorTransform.position;
			// Equal steps reach the target's x in exactly `time` frames. For example, going from 0
			// to 4 in 8 frames moves 0.5 per frame. Hitstop and Bind are not checked during the
			// warp.
			var oneDistance = Mathf.Abs(targetPosition.x - actorTransform.position.x) / time;

			for (int i = 0 ; i < time ; i++)
			{
				if (IsFacingLeft())
				{
					nextPosition.x -= oneDistance;
				}
				else
				{
					nextPosition.x += oneDistance;
				}
				actorTransform.position = nextPosition;
				yield return Waits.Wait;
			}

			isWarping = false;


		}
		public void WarpXY(int time)
		{
			StopCoroutine("WarpCoroutine");
			StopCoroutine("WarpCoroutineXY");
			isWarping = false;

			if (time == 0)
			{
				return;
			}

			StartCoroutine("WarpCoroutineXY", time);
		}

		IEnumerator WarpCoroutineXY(int time)
		{

			isWarping = true;

			Actor actor = null;

			if (isAlly)
			{
				actor = PhotonSingleton<BattleSyncDataManager>.Instance.GetEnemyActor(this.actor.FocusingEnemyViewID);
				if (actor == null)
				{
					actor = PhotonSingleton<BattleSyncDataManager>.Instance.GetEnemyActorNearest(transform.position.x);
				}
			}
			else
			{
				actor = PhotonSingleton<BattleSyncDataManager>.Instance.GetAllyActor(this.actor.FocusingEnemyViewID);
				if (actor == null)
				{
					actor = PhotonSingleton<BattleSyncDataManager>.Instance.GetAllyActorNearest(transform.position.x);
				}
			}

			// ターゲットがいない場合は何もしない.
			if (actor == null)
			{
				isWarping = false;
				yield break;
			}

			var targetPosition = (Vector2)actor.transform.position;
			if (this.actor.IsDecoyTarget)
			{
				targetPosition = (Vector2)this.actor.DecoyTarget;
			}

			if ((targetPosition.x < actorTransform.position.x && !IsFacingLeft()) || (actorTransform.position.x < targetPosition.x && IsFacingLeft()))
			{
				Flip();
			}

			var nextPosition = actorTransform.position;
			var oneDistanceX = Mathf.Abs(targetPosition.x - actorTransform.position.x) / time;
			// The Y step is signed toward the target. For example, going from y=2 to 0 in 4 frames
			// moves -0.5 per frame.
			var oneDistanceY = Mathf.Abs(targetPosition.y - actorTransform.position.y) / time;
			if (targetPosition.y < actorTransform.position.y)
			{
				oneDistanceY *= -1;
			}

			for (int i = 0 ; i < time ; i++)
			{
				if (IsFacingLeft())
				{
					nextPosition.x -= oneDistanceX;
				}
				else
				{
					nextPosition.x += oneDistanceX;
				}

				nextPosition.y += oneDistanceY;
				actorTransform.position = nextPosition;
				yield return Waits.Wait;
			}

			isWarping = false;


		}

		/// <summary>
		/// Each MoveTarget entry stops the previous MoveTarget movement before starting its own
		/// variant, so only the latest one moves the actor.
		/// </summary>
		public void MoveTarget(string args)
		{
			if (moveTargetCoroutine != null)
			{
				StopCoroutine(moveTargetCoroutine);
				moveTargetCoroutine = null;
			}
			moveTargetCoroutine = MoveTargetCoroutine(args, MoveTargetType.Normal);
			StartCoroutine(moveTargetCoroutine);
		}

		public void MoveTargetNoneFlip(string args)
		{
			if (moveTargetCoroutine != null)
			{
				StopCoroutine(moveTargetCoroutine);
				moveTargetCoroutine = null;
			}
			moveTargetCoroutine = MoveTargetCoroutine(args, MoveTargetType.NoneFlip);
			StartCoroutine(moveTargetCoroutine);
		}

		public void MoveTargetX(string args)
		{
			if (moveTargetCoroutine != null)
			{
				StopCoroutine(moveTargetCoroutine);
				moveTargetCoroutine = null;
			}
			moveTargetCoroutine = MoveTargetCoroutine(args, MoveTargetType.X);
			StartCoroutine(moveTargetCoroutine);
		}

		public void MoveTargetXNoneFlip(string args)
		{
			if (moveTargetCoroutine != null)
			{
				StopCoroutine(moveTargetCoroutine);
				moveTargetCoroutine = null;
			}
			moveTargetCoroutine = MoveTargetCoroutine(args, MoveTargetType.XNoneFlip);
			StartCoroutine(moveTargetCoroutine);
		}

		public void MoveTargetY(string args)
		{
			if (moveTargetCoroutine != null)
			{
				StopCoroutine(moveTargetCoroutine);
				moveTargetCoroutine = null;
			}
			moveTargetCoroutine = MoveTargetCoroutine(args, MoveTargetType.Y);
			StartCoroutine(moveTargetCoroutine);
		}

		/// <summary>
		/// The first argument is the duration in frames, adjusted by GetFrame. Offsets then follow
		/// according to the type, then optional `duration` and `durationFaceChange` values. After
		/// the approach, durationFaceChange &gt; 0 turns the actor toward the target once, and
		/// duration &gt; 0 keeps it glued to the target at the same offset for that many frames.
		/// </summary>
		IEnumerator MoveTargetCoroutine(string args, MoveTargetType moveTargetType)
		{
			var argsArray = args.GetArgs();
			var time = GetFrame(argsArray[0].ToInt32());
			var offsetX = 0f;
			var offsetY = 0f;
			var duration = 0f;
			var durationFaceChange = 0f;

			switch (moveTargetType)
			{
				case MoveTargetType.Normal:
				case MoveTargetType.NoneFlip:
					offsetX = argsArray[1].ToSingle();
					offsetY = argsArray[2].ToSingle();
					duration = argsArray.Length > 3 ? argsArray[3].ToSingle() : 0;
					durationFaceChange = argsArray.Length > 4 ? argsArray[4].ToSingle() : 0;
					break;
				case MoveTargetType.X:
				case MoveTargetType.XNoneFlip:
					offsetX = argsArray[1].ToSingle();
					duration = argsArray.Length > 2 ? argsArray[2].ToSingle() : 0;
					durationFaceChange = argsArray.Length > 3 ? argsArray[3].ToSingle() : 0;
					break;
				case MoveTargetType.Y:
					offsetY = argsArray[1].ToSingle();
					duration = argsArray.Length > 2 ? argsArray[2].ToSingle() : 0;
					durationFaceChange = argsArray.Length > 3 ? argsArray[3].ToSingle() : 0;
					break;
			}

			// The focused opponent is used, or the nearest opponent by x when no opponent is
			// focused.
			Actor targetActor = null;
			if (isAlly)
			{
				targetActor = PhotonSingleton<BattleSyncDataManager>.Instance.GetEnemyActor(this.actor.FocusingEnemyViewID);
				if (targetActor == null)
				{
					targetActor = PhotonSingleton<BattleSyncDataManager>.Instance.GetEnemyActorNearest(transform.position.x);
				}
			}
			else
			{
				targetActor = PhotonSingleton<BattleSyncDataManager>.Instance.GetAllyActor(this.actor.FocusingEnemyViewID);
				if (targetActor == null)
				{
					targetActor = PhotonSingleton<BattleSyncDataManager>.Instance.GetAllyActorNearest(transform.position.x);
				}
			}

			Vector2 targetPosition;
			if (targetActor != null)
			{
				targetPosition = targetActor.transform.position;
				if (this.actor.IsDecoyTarget)
				{
					targetPosition = this.actor.DecoyTarget;
				}
				// When the actor flips here, the current skill effect's z scale is negated as
				// well, so a projectile group stays oriented with the actor.
				if (moveTargetType != MoveTargetType.NoneFlip && moveTargetType != MoveTargetType.XNoneFlip)
				{
					if ((targetPosition.x < actorTransform.position.x && !IsFacingLeft()) || (actorTransform.position.x < targetPosition.x && IsFacingLeft()))
					{
						Flip();
						if (actor.Skill.CurrentSkillEffect != null)
						{
							// ファイアボールなど飛翔スキルの場合はグループ内のZも反転する.
							var scl = actor.Skill.CurrentSkillEffect.transform.localScale;
							scl.z *= -1;
							actor.Skill.CurrentSkillEffect.transform.localScale = scl;
						}
					}
				}
			}
			else
			{
				// With no target, the actor aims at its own position, so only the offsets produce
				// movement.
				targetPosition = actorTransform.position;
			}

			var isMoveLeft = false;
			var durationPosition = 0f;
			// The actor stops offsetX short of the target on its current side. durationPosition
			// keeps that signed offset for the follow phase. For example, actor x=0, target x=5,
			// offsetX 1 gives a goal of 4 with isMoveLeft false.
			if (moveTargetType != MoveTargetType.Y)
			{
				if (actorTransform.position.x < targetPosition.x)
				{
					targetPosition.x -= offsetX;
					durationPosition -= offsetX;
					if (actorTransform.position.x < targetPosition.x)
					{
						isMoveLeft = false;
					}
					else
					{
						isMoveLeft = true;
					}
				}
				else
				{
					targetPosition.x += offsetX;
					durationPosition += offsetX;
					if (actorTransform.position.x < targetPosition.x)
					{
						isMoveLeft = false;
					}
					else
					{
						isMoveLeft = true;
					}
				}
			}
			if (moveTargetType != MoveTargetType.X && moveTargetType != MoveTargetType.XNoneFlip)
			{
				// 高さは反転無し
				targetPosition.y += offsetY;
			}

			var nextPosition = actorTransform.position;
			float oneDistanceX = 0;
			float oneDistanceY = 0;
			if (moveTargetType != MoveTargetType.Y)
			{
				// Equal per-frame steps make the move arrive at the goal after `time` frames. For
				// example, a distance of 4 over 10 frames moves 0.4 per frame.
				oneDistanceX = Mathf.Abs(targetPosition.x - actorTransform.position.x) / time;
			}

			if (moveTargetType != MoveTargetType.X && moveTargetType != MoveTargetType.XNoneFlip)
			{
				oneDistanceY = Mathf.Abs(targetPosition.y - actorTransform.position.y) / time;
				if (targetPosition.y < actorTransform.position.y)
				{
					oneDistanceY *= -1;
				}
			}

			for (int i = 0 ; i < time ; i++)
			{
				if (moveTargetType != MoveTargetType.Y)
				{
					if (isMoveLeft)
					{
						nextPosition.x -= oneDistanceX;
					}
					else
					{
						nextPosition.x += oneDistanceX;
					}

					// While approaching, the actor is turned to face its direction of travel each
					// frame, except for the NoneFlip variants.
					if (moveTargetType != MoveTargetType.NoneFlip && moveTargetType != MoveTargetType.XNoneFlip)
					{
						// 距離に関係なく反転している時は向きを元に戻す
						if (actorTransform.position.x < nextPosition.x && IsFacingLeft())
						{
							// 左向きで画面の右側に移動した場合
							actor.FaceRight();
						}
						else if (actorTransform.position.x > nextPosition.x && !IsFacingLeft())
						{
							// 右向きで画面の左側に移動した場合
							actor.FaceLeft();
						}
					}
				}

				if (moveTargetType != MoveTargetType.X && moveTargetType != MoveTargetType.XNoneFlip)
				{
					nextPosition.y += oneDistanceY;
				}

				// Bind keeps the current x but still lets the vertical part of the move apply.
				if (actor.Status.HasStatusAilment(StatusAilment.Bind))
				{
					nextPosition.x = actorTransform.position.x;
				}

				actorTransform.position = nextPosition;
				yield return Waits.Wait;
			}

			if (durationFaceChange > 0)
			{
				if (actor.IsDecoyTarget)
				{
					if ((actorTransform.position.x < actor.DecoyTarget.x && IsFacingLeft()))
					{
						// 左向きで画面の右側に移動した場合
						actor.FaceRight();
					}
					else if ((actorTransform.position.x > actor.DecoyTarget.x && !IsFacingLeft()))
					{
						// 右向きで画面の左側に移動した場合
						actor.FaceLeft();
					}
				}
				else if (targetActor != null)
				{
					if ((actorTransform.position.x < targetActor.transform.position.x && IsFacingLeft()))
					{
						// 左向きで画面の右側に移動した場合
						actor.FaceRight();
					}
					else if ((actorTransform.position.x > targetActor.transform.position.x && !IsFacingLeft()))
					{
						// 右向きで画面の左側に移動した場合
						actor.FaceLeft();
					}
				}
			}

			if (duration > 0)
			{
				// Each frame of the follow phase re-reads the target or decoy position, so the
				// actor tracks a moving target at the same offset.
				for (int i = 0 ; i < duration ; i++)
				{
					if (actor.IsDecoyTarget)
					{
						nextPosition.x = actor.DecoyTarget.x + durationPosition;
						if (moveTargetType != MoveTargetType.X && moveTargetType != MoveTargetType.XNoneFlip)
						{
							nextPosition.y = actor.DecoyTarget.y + offsetY;
						}
					}
					else if (targetActor != null)
					{
						nextPosition.x = targetActor.transform.position.x + durationPosition;
						if (moveTargetType != MoveTargetType.X && moveTargetType != MoveTargetType.XNoneFlip)
						{
							nextPosition.y = targetActor.transform.position.y + offsetY;
						}
					}
					if (actor.Status.HasStatusAilment(StatusAilment.Bind))
					{
						nextPosition.x = actorTransform.position.x;
					}
					actorTransform.position = nextPosition;
					yield return Waits.Wait;
				}
			}
		}

		public void ChangeTargetPriority(int time)
		{
			actor.ChangeTargetPriority(time);
		}
		#endregion

		#region Air
		/// <summary>
		/// A repeated request for the same height while hovering is ignored. A different height
		/// stops the old hover and starts a new one; gravity is not restored in between because the
		/// new coroutine zeroes it again.
		/// </summary>
		public void Air(float y)
		{
			if (airCoroutine != null)
			{
				if (oldStayPoint == y)
				{
					return;
				}
				StopCoroutine(airCoroutine);
				airCoroutine = null;
			}

			oldStayPoint = y;

			airCoroutine = AirCoroutine(y);
			StartCoroutine(airCoroutine);
		}

		/// <summary>
		/// Turns gravity off and eases toward stayPoint at Agi × 0.0003 per frame, snapping to it
		/// once within one step or within 0.1. For example, Agi 500 gives 0.15 per frame, so rising
		/// from 0 to 1.5 takes 10 frames. It runs until replaced or stopped, or until damage ends
		/// it.
		/// </summary>
		IEnumerator AirCoroutine(float stayPoint)
		{
			actor.MyRigidBody2D.gravityScale = 0;

			while (true)
			{
				yield return Waits.Wait;

				// ノックバックで滞空終了.
				if (actor.IsDamaging())
				{
					// Damage ends the hover. The field is nulled first so StopAir and Air treat
					// the hover as over, and gravity is restored through ActorMovement.
					airCoroutine = null;
					actor.GetComponent<ActorMovement>().SetGravity();
					yield break;
				}

				// Inside the 0.1 band nothing moves, so small drifts caused by other moves are not
				// corrected.
				if (Mathf.Abs(stayPoint - actorTransform.position.y) < 0.1f)
				{
					continue;
				}
				float speed = ((int)actor.Status.Agi) * 0.0003f;

				Vector3 position;
				if (Mathf.Abs(stayPoint - actorTransform.position.y) < speed)
				{
					position = actorTransform.position;
					position.y = stayPoint;
				}
				else
				{
					if (stayPoint < actorTransform.position.y)
					{
						speed *= -1;
					}

					position = actorTransform.position;
					position.y += speed;
					if (Mathf.Abs(stayPoint - position.y) < 0.1f)
					{
						position.y = stayPoint;
					}
				}
				actorTransform.position = position;
			}
		}

		/// <summary>
		/// Arguments are "height,frames". A request for the same height while a hover is active is
		/// ignored. Otherwise StopAir restores gravity before the new hover zeroes it again.
		/// </summary>
		public void AirOnTime(string args)
		{
			var argsArray = args.GetArgs();
			var stayPoint = argsArray[0].ToSingle();
			var time = argsArray[1].ToInt32();
			if (airCoroutine != null && oldStayPoint == stayPoint)
			{
				// 値が変わってなければ止めない
				return;
			}

			oldStayPoint = stayPoint;
			StopAir();
			airCoroutine = AirOnTimeCoroutine(stayPoint, time);
			StartCoroutine(airCoroutine);
		}

		/// <summary>
		/// Each frame moves by the remaining gap, measured from this object's y, divided by `time`.
		/// For example, time 4 with a gap of 2 gives a first step of 0.5, and the steps shrink as
		/// the gap closes. The coroutine never ends by itself.
		/// </summary>
		IEnumerator AirOnTimeCoroutine(float stayPoint, int time)
		{
			actor.MyRigidBody2D.gravityScale = 0;

			while (true)
			{
				yield return Waits.Wait;

				var speed = ((stayPoint - transform.position.y) / time);
				var position = actorTransform.position;
				position.y += speed;
				actorTransform.position = position;
			}
		}

		public void DisableGravity()
		{
			// Both gravity toggles do nothing when the actor or its Rigidbody2D is missing.
			// EnableGravity always sets the scale to 1, whatever the unit type.
			if (actor != null)
			{
				if (actor.MyRigidBody2D != null)
				{
					actor.MyRigidBody2D.gravityScale = 0;
				}
			}
		}

		public void EnableGravity()
		{
			if (actor != null)
			{
				if (actor.MyRigidBody2D != null)
				{
					actor.MyRigidBody2D.gravityScale = 1;
				}
			}
		}

		public void IgnoreBackgroundStart()
		{
			actorTransform.gameObject.layer = 20;
		}

		public void IgnoreBackgroundEnd()
		{
			// The layer is reset only if it is still 20, so a layer set by another event in
			// between is not undone.
			if (actorTransform.gameObject.layer == 20)
			{
				actor.Status.ResetLayer();
			}
		}

		public void CameraOverallStart()
		{
			PhotonSingleton<CameraManager>.Instance.IsCameraOverall = true;
		}

		public void CameraOverallEnd()
		{
			PhotonSingleton<CameraManager>.Instance.IsCameraOverall = false;
		}

		public void Jump(string args)
		{
			var argsArray = args.GetArgs();
			var x = argsArray[0].ToSingle();
			var y = argsArray[1].ToSingle();
			// 前進移動
			if (IsFacingLeft())
			{
				x *= -1;
			}

			// x is mirrored so that positive means forward. The force goes through AddForce's
			// default force mode.
			actor.MyRigidBody2D.AddForce(new Vector2(x, y));
		}

		public void Hover(string args)
		{
		}
		#endregion

		/// <summary>
		/// This cancels only the eased moves and MoveTarget, then zeroes velocity. Hover, warp,
		/// flip and teleport coroutines keep running.
		/// </summary>
		public void Stop()
		{
			StopCoroutine("MoveHorizontal");
			StopCoroutine("MovePointY");
			StopCoroutine("MovePointX");
			StopCoroutine("MoveTargetCoroutine");
			StopCoroutine("MoveAxis");
			foreach (var c in moveHorizontalCoroutines)
			{
				StopCoroutine(c);
			}
			moveHorizontalCoroutines.Clear();
			foreach (var c in moveAxisCoroutines)
			{
				StopCoroutine(c);
			}
			moveAxisCoroutines.Clear();
			foreach (var c in movePointXCoroutines)
			{
				StopCoroutine(c);
			}
			movePointXCoroutines.Clear();
			foreach (var c in movePointYCoroutines)
			{
				StopCoroutine(c);
			}
			movePointYCoroutines.Clear();

			// ターゲットの座標に移動する挙動を無効化するように変更
			if (moveTargetCoroutine != null)
			{
				StopCoroutine(moveTargetCoroutine);
				moveTargetCoroutine = null;
			}

			actor.MyRigidBody2D.velocity = Vector2.zero;
		}

		public void Flip()
		{
			if (IsFacingLeft())
			{
				FaceRight();
			}
			else
			{
				FaceLeft();
			}
		}

		public void FlipOnFirstAction()
		{
			Flip();
		}

		/// <summary>
		/// FaceLeft sets the identity rotation, which is the only state where IsFacingLeft's
		/// local-yaw test equals 0. The negative z scale mirrors the model.
		/// </summary>
		public void FaceLeft()
		{
			transform.localRotation = Quaternion.identity;
			transform.localScale = new Vector3(1, 1, -1);
		}

		public void FaceRight()
		{
			// A local yaw of -180 reads back as 180 in eulerAngles, so IsFacingLeft reports false
			// after this call.
			transform.localRotation = Quaternion.Euler(new Vector3(0, -180.0f, 0));
			transform.localScale = Vector3.one;
		}

		/// <summary>
		/// Turns toward the focused opponent, or the nearest one, or the decoy point when one is
		/// set. Nothing happens without a target or when the actor already faces it.
		/// </summary>
		public void LookAtTarget()
		{
			Actor targetActor = null;
			if (isAlly)
			{
				targetActor = PhotonSingleton<BattleSyncDataManager>.Instance.GetEnemyActor(actor.FocusingEnemyViewID);
				if (targetActor == null)
				{
					targetActor = PhotonSingleton<BattleSyncDataManager>.Instance.GetEnemyActorNearest(transform.position.x);
				}
			}
			else
			{
				targetActor = PhotonSingleton<BattleSyncDataManager>.Instance.GetAllyActor(actor.FocusingEnemyViewID);
				if (targetActor == null)
				{
					targetActor = PhotonSingleton<BattleSyncDataManager>.Instance.GetAllyActorNearest(transform.position.x);
				}
			}

			if (targetActor == null)
			{
				return;
			}
			var targetPosition = (Vector2)targetActor.transform.position;
			if (actor.IsDecoyTarget)
			{
				targetPosition = (Vector2)actor.DecoyTarget;
			}

			if ((targetPosition.x < actorTransform.position.x && !IsFacingLeft()) || (actorTransform.position.x < targetPosition.x && IsFacingLeft()))
			{
				Flip();
			}
		}

		public void LookAtReverseTarget()
		{
			Actor targetActor = null;
			if (isAlly)
			{
				targetActor = PhotonSingleton<BattleSyncDataManager>.Instance.GetEnemyActor(actor.FocusingEnemyViewID);
				if (targetActor == null)
				{
					targetActor = PhotonSingleton<BattleSyncDataManager>.Instance.GetEnemyActorNearest(transform.position.x);
				}
			}
			else
			{
				targetActor = PhotonSingleton<BattleSyncDataManager>.Instance.GetAllyActor(actor.FocusingEnemyViewID);
				if (targetActor == null)
				{
					targetActor = PhotonSingleton<BattleSyncDataManager>.Instance.GetAllyActorNearest(transform.position.x);
				}
			}

			if (targetActor == null)
			{
				return;
			}
			var targetPosition = (Vector2)targetActor.transform.position;
			if (actor.IsDecoyTarget)
			{
				targetPosition = (Vector2)actor.DecoyTarget;
			}

			// The flip happens whenever the turn-toward test fails, so the actor ends up facing
			// away. For example, facing right with the target on the right, it flips to face left.
			// At an exactly equal x it also flips.
			if (!(targetPosition.x < actorTransform.position.x && !IsFacingLeft()) && !(actorTransform.position.x < targetPosition.x && IsFacingLeft()))
			{
				Flip();
			}
		}

		public void RotateAimMode(string args)
		{
			StopCoroutine("RotateAimModeCoroutine");
			StartCoroutine("RotateAimModeCoroutine", args);
		}

		/// <summary>
		/// Runs only for the local player's actor. The target icon rotates from -55 degrees by
		/// `angle` over `time` frames, then is set exactly to angle - 55. For example, time 5 and
		/// angle 50 gives -45, -35, -25, -15 and -5.
		/// </summary>
		IEnumerator RotateAimModeCoroutine(string args)
		{
			if (PhotonSingleton<BattleManager>.Instance.MyActor != actor)
			{
				yield break;
			}

			var argsArray = args.GetArgs();
			var time = argsArray[0].ToInt32();
			var angle = argsArray[1].ToSingle();
			var oneAngle = angle / time;
			var rot = -55f;
			for (int i = 0 ; i < time ; i++)
			{
				rot += oneAngle;
				Singleton<BattleUIController>.Instance.SetTargetIconRotation(rot);
				yield return Waits.Wait;
			}
			Singleton<BattleUIController>.Instance.SetTargetIconRotation(angle - 55f);

		}

		public void MutekiStart()
		{
			isInvincible = true;
		}

		public void MutekiEnd()
		{
			// Ending invincibility also clears the thief skill flag that ThiefMutekiStart sets.
			isInvincible = false;
			actor.IsUsingThiefJobSkill = false;
		}

		public void ThiefMutekiStart()
		{
			actor.IsUsingThiefJobSkill = true;
		}

		/// <summary>
		/// Resets the background-ignore layer and the leap state before the full Damage reset.
		/// Damage itself does not touch layers.
		/// </summary>
		public void Dodge()
		{
			IgnoreBackgroundEnd();
			LeapEnd();
			Damage();
		}

		public void Action()
		{
			branchAnims.Clear();
		}

		/// <summary>
		/// Clears per-action state when the actor is hit. Warp coroutines are not stopped; only the
		/// isWarping flag is cleared.
		/// </summary>
		public void Damage()
		{
			if (moveTargetCoroutine != null)
			{
				StopCoroutine(moveTargetCoroutine);
				moveTargetCoroutine = null;
			}

			branchAnims.Clear();

			isInvincible = false;

			isWarping = false;

			actor.IsUsingThiefJobSkill = false;

			IsEnemyLeaping = false;

			// The huge-attack end runs only when the data manager reports a darkness skill for
			// this actor, so the background effect is released on interruption.
			if (PhotonSingleton<BattleSyncDataManager>.Instance.GetDarknessSkill(actor))
			{
				EnemyHugeAttackEnd();
			}
			if (countdownEffect != null)
			{
				Destroy(countdownEffect);
			}

			DefenseEnd();
		}

		public void Cancel()
		{
			actorSkill.CancelAction();
		}

		public void CancelImpossibleStart()
		{
			actorSkill.CancelImpossibleStart();
		}

		public void CancelImpossibleEnd()
		{
			actorSkill.CancelImpossibleEnd();
		}

		public void Hold(int maxHoldTime)
		{
			actor.Charge(maxHoldTime);
		}

		public void Charge()
		{
			StopCoroutine("ChargeCoroutine");
			StartCoroutine("ChargeCoroutine");
		}

		/// <summary>
		/// Runs only while charging and only if the current skill effect has the charging child.
		/// That child is moved under the actor root at its origin, so it survives independently of
		/// the skill effect. It is destroyed two frames after charging ends.
		/// </summary>
		IEnumerator ChargeCoroutine()
		{
			if (!actor.IsCharging)
			{
				yield break;
			}

			if (actorSkill.CurrentSkillEffect == null)
			{
				yield break;
			}

			// ホールドタイムの長さに応じたエフェクトを表示させる
			var chargingEffect = actorSkill.CurrentSkillEffect.transform.Find(chargingEffectName);
			if (chargingEffect == null)
			{
				yield break;
			}

			chargingEffect.gameObject.SetActive(true);
			chargingEffect.transform.parent = actorTransform;
			chargingEffect.transform.localPosition = Vector2.zero;
			var se = chargingEffect.gameObject.AddComponent<SoundEventController>();
			se.SetActor(actor, false);

			// Mirrors the moved child for a left-facing actor, because it no longer inherits the
			// model's rotation.
			if (this.actor.IsFacingLeft())
			{
				chargingEffect.transform.localRotation = Quaternion.Euler(new Vector3(0, 180.0f, 0));
				chargingEffect.transform.localScale = new Vector3(chargingEffect.transform.localScale.x, chargingEffect.transform.localScale.y, -1);
			}

			while (actor.IsCharging)
			{
				yield return Waits.Wait;
			}

			yield return Waits.Wait;
			yield return Waits.Wait;

			if (chargingEffect != null)
			{
				Destroy(chargingEffect.gameObject);
			}
		}

		public void LeapStart()
		{
			// #425対応
			if (leapEffect != null)
			{
				// Any earlier leap effect is destroyed at once, so a new leap never leaves the
				// previous effect behind.
				Destroy(leapEffect);
			}

			// 以前のエフェクトは常に削除
			isDestroyingLeapEffect = false;
			// Layer 13 is the value LeapEnd tests for, before it calls ResetLayer.
			actorTransform.gameObject.layer = 13;
			leapEffect = Singleton<BattleEffectManager>.Instance.PlayLeapEffect(actorTransform, IsFacingLeft());
		}

		public void LeapEnd()
		{
			// The layer is reset only if it is still 13. The destroy coroutine is started at most
			// once per leap effect through isDestroyingLeapEffect.
			if (actorTransform.gameObject.layer == 13)
			{
				actor.Status.ResetLayer();
			}

			if (leapEffect == null || isDestroyingLeapEffect)
			{
				return;
			}

			isDestroyingLeapEffect = true;
			StartCoroutine(Singleton<BattleEffectManager>.Instance.DestroyLeapEffect(leapEffect));
		}

		// 浮遊エフェクトを再生しないスキップ無敵
		public void LeapNoneEffectStart()
		{
			// Sets the same layer as LeapStart but plays no effect. LeapNoneEffectEnd resets the
			// layer unconditionally, unlike LeapEnd.
			actorTransform.gameObject.layer = 13;
		}

		public void LeapNoneEffectEnd()
		{
			actor.Status.ResetLayer();
		}

		public void EnemyLeapStart()
		{
			IsEnemyLeaping = true;
		}

		public void EnemyLeapEnd()
		{
			IsEnemyLeaping = false;
		}

		public void ThroughStart()
		{
			// ThroughEnd resets the layer unconditionally, whatever layer is current at that
			// moment.
			actorTransform.gameObject.layer = 14;
		}

		public void ThroughEnd()
		{
			actor.Status.ResetLayer();
		}

		public void StepEffect()
		{
			Singleton<BattleEffectManager>.Instance.PlayStepEffect(actorTransform.position, IsFacingLeft());
		}

		public void BackstepEffect()
		{
			Singleton<BattleEffectManager>.Instance.PlayBackstepEffect(actorTransform.position, IsFacingLeft());
		}

		public void DownEffect()
		{
			Singleton<BattleEffectManager>.Instance.PlayDownEffect(actorTransform.position, IsFacingLeft());
		}

		public void BoundEffect()
		{
			Singleton<BattleEffectManager>.Instance.PlayBoundEffect(actorTransform.position, IsFacingLeft());
		}

		public void StopAir()
		{
			if (airCoroutine == null)
			{
				return;
			}
			StopCoroutine(airCoroutine);
			airCoroutine = null;
			// Restores gravity when a hover is running: floating units keep gravity 0 with drag 1,
			// and others get gravity 1. Without a running hover it does nothing.
			if (actor.Status.IsFloatingUnit)
			{
				actor.GetComponent<Rigidbody2D>().gravityScale = 0;
				actor.GetComponent<Rigidbody2D>().drag = 1;
			}
			else
			{
				actor.GetComponent<Rigidbody2D>().gravityScale = 1;
			}
		}

		IEnumerator StopAirCoroutine()
		{
			if (actor.Status.ActorType == ActorType.Ally && actor.IsNPC)
			{
				while (actor.IsCharging)
				{
					yield return Waits.Wait;
				}
			}
			StopCoroutine(airCoroutine);
			airCoroutine = null;
			if (actor.Status.IsFloatingUnit)
			{
				actor.MyRigidBody2D.gravityScale = 0;
				actor.MyRigidBody2D.drag = 1;
			}
			else
			{
				actor.MyRigidBody2D.gravityScale = 1;
			}
		}

		public bool IsFacingLeft()
		{
			// This is an exact float comparison with 0, so it relies on FaceLeft's identity
			// rotation. Any other yaw, including FaceRight's, counts as facing right.
			return transform.localRotation.eulerAngles.y == 0;
		}

		public void DefenseStart(int stack)
		{
			// Stores the stack, zeroes the hit counter, and replaces any existing count effect
			// with a new one.
			actor.IsDefensing = true;
			DefenseCountStack = stack;
			actor.HitCountInDefence = 0;
			if (defenseCountEffect != null)
			{
				Destroy(defenseCountEffect);
			}
			defenseCountEffect = Singleton<BattleEffectManager>.Instance.PlayDefenseMonsterCount(actor);
		}

		public void DefecnseCountStop()
		{
			// Clears only the defending flag. The hit counter and the count effect stay until
			// DefenseEnd.
			actor.IsDefensing = false;
		}

		public void DefenseEnd()
		{
			actor.IsDefensing = false;
			actor.HitCountInDefence = 0;
			if (defenseCountEffect != null)
			{
				Destroy(defenseCountEffect);
			}
		}

		public void DisableHitCount()
		{
			actor.AI.ResetHitCount();
		}

		public void ShakeCamera(string args)
		{
			var argsArray = args.GetArgs();
			// The first argument is passed as a float and the second as an int to
			// CameraManager.Shake.
			PhotonSingleton<CameraManager>.Instance.Shake(argsArray[0].ToSingle(), argsArray[1].ToInt32());
		}

		public void SetTimeScale(float timeScale)
		{
			// Time.timeScale is global, so this slows or speeds every scaled-time system until
			// ResetTimeScale.
			Time.timeScale = timeScale;
		}

		public void ResetTimeScale()
		{
			Time.timeScale = 1f;
		}

		public void EnemyHugeAttackMock()
		{
			// Same as EnemyHugeAttack except that InHugeAttack is not set. Only non-ally actors
			// register as darkness-skill actors.
			if (actor.Status.ActorType != ActorType.Ally)
			{
				PhotonSingleton<BattleSyncDataManager>.Instance.SetDarknessSkill(actor);
			}
			Singleton<BattleEffectManager>.Instance.PlayHugeAttackBackgroundEffect();
		}

		public void EnemyHugeAttack()
		{
			actor.InHugeAttack = true;
			if (actor.Status.ActorType != ActorType.Ally)
			{
				PhotonSingleton<BattleSyncDataManager>.Instance.SetDarknessSkill(actor);
			}
			Singleton<BattleEffectManager>.Instance.PlayHugeAttackBackgroundEffect();
		}

		public void EnemyHugeAttackEnd()
		{
			actor.InHugeAttack = false;

			if (actor.Status.ActorType != ActorType.Ally)
			{
				PhotonSingleton<BattleSyncDataManager>.Instance.RemoveDarknessSkill(actor);
			}
			// The background effect is reset only outside an ult and once no darkness-skill actor
			// remains. Overlapping huge attacks therefore keep the background until the last one
			// ends.
			if (!PhotonSingleton<BattleManager>.Instance.InUlt && PhotonSingleton<BattleSyncDataManager>.Instance.GetDarknessSkillActorCount() == 0)
			{
				Singleton<BattleEffectManager>.Instance.ResetBackgroundEffect();
			}
		}

		public void CountdownRetreat()
		{
			if (countdownEffect != null)
			{
				return;
			}

			countdownEffect = Singleton<BattleEffectManager>.Instance.PlayCountdownEffect(actor);
		}

		public void Summon()
		{
			var skill = GetSkill();
			if (skill == null)
			{
				return;
			}
			actor.Skill.Summon(skill);
		}

		public void ChangeColor(string args)
		{
			var argsArray = args.GetArgs();
			// Arguments are "r,g,b,a,frames". Each channel goes through Convert.ToByte, so values
			// must be integers from 0 to 255, or the call throws.
			var col = new Color32(Convert.ToByte(argsArray[0]), Convert.ToByte(argsArray[1]), Convert.ToByte(argsArray[2]), Convert.ToByte(argsArray[3]));
			var time = argsArray[4].ToInt32();
			changeColorCoroutine = ChangeColorCoroutine(col, time);
			StartCoroutine(changeColorCoroutine);
		}

		public void ChangeColorv2(Color color, int time)
		{
			// A direct-value entry used by the ult color events to fade another actor's
			// controller.
			changeColorCoroutine = ChangeColorCoroutine(color, time);
			StartCoroutine(changeColorCoroutine);
		}

		/// <summary>
		/// アライのうっとりカラー
		/// </summary>
		public void ChangeColorUltAlly(string args)
		{
			var argsArray = args.GetArgs();
			var col = new Color32(Convert.ToByte(argsArray[0]), Convert.ToByte(argsArray[1]), Convert.ToByte(argsArray[2]), Convert.ToByte(argsArray[3]));
			var time = argsArray[4].ToInt32();
			// The sixth argument is the ult hero index. The fade runs on that actor's own
			// controller, and nothing happens if UltManager returns null.
			var ultHeroIndex = argsArray[5].ToInt32();
			var actor = PhotonSingleton<UltManager>.Instance.GetAllyUltActor(ultHeroIndex);
			if (actor != null)
			{
				actor.AnimationEventController.ChangeColorv2(col, time);
			}
		}

		/// <summary>
		/// エネミーのうっとりカラー
		/// </summary>
		public void ChangeColorUltEnemy(string args)
		{
			var argsArray = args.GetArgs();
			var col = new Color32(Convert.ToByte(argsArray[0]), Convert.ToByte(argsArray[1]), Convert.ToByte(argsArray[2]), Convert.ToByte(argsArray[3]));
			var time = argsArray[4].ToInt32();
			var ultHeroIndex = argsArray[5].ToInt32();
			var actor = PhotonSingleton<UltManager>.Instance.GetEnemyUltActor(ultHeroIndex);
			if (actor != null)
			{
				actor.AnimationEventController.ChangeColorv2(col, time);
			}
		}

		/// <summary>
		/// エネミー全体のうっとりカラー
		/// </summary>
		public void ChangeColorUltAllEnemy(string args)
		{
			var argsArray = args.GetArgs();
			var col = new Color32(Convert.ToByte(argsArray[0]), Convert.ToByte(argsArray[1]), Convert.ToByte(argsArray[2]), Convert.ToByte(argsArray[3]));
			var time = argsArray[4].ToInt32();
			foreach (var actor in PhotonSingleton<BattleSyncDataManager>.Instance.GetEnemyActors())
			{
				if (actor != null)
				{
					actor.AnimationEventController.ChangeColorv2(col, time);
				}
			}
		}

		public void ResetColor(int time)
		{
			// The running fade is stopped before fading back to default over `time` frames.
			// Damage-color suppression is also set back to 0.
			if (changeColorCoroutine != null)
			{
				StopCoroutine(changeColorCoroutine);
			}
			changeColorCoroutine = ChangeColorCoroutine(defaultColor, time);
			StartCoroutine(changeColorCoroutine);
			actor.Effects.SetNoChangeDamageColor(0);
		}

		/// <summary>
		/// アライのうっとりカラー解除
		/// </summary>
		public void ResetColorUltAlly()
		{
			// This actor snaps to default immediately (time 0), and so does every ally, including
			// this actor again if it is listed among them.
			ChangeColorv2(defaultColor, 0);
			foreach (var actor in PhotonSingleton<BattleSyncDataManager>.Instance.GetAllyActors())
			{
				actor.AnimationEventController.ChangeColorv2(defaultColor, 0);
				actor.Effects.SetNoChangeDamageColor(0);
			}
		}

		/// <summary>
		/// エネミーのうっとりカラー解除
		/// </summary>
		public void ResetColorUltEnemy()
		{
			foreach (var actor in PhotonSingleton<BattleSyncDataManager>.Instance.GetEnemyActors())
			{
				actor.AnimationEventController.ChangeColorv2(defaultColor, 0);
				actor.Effects.SetNoChangeDamageColor(0);
			}
		}

		/// <summary>
		/// アライのうっとりカラー変更
		/// </summary>
		public void SetNoChangeDamageColorUltAlly(int num)
		{
			foreach (var actor in PhotonSingleton<BattleSyncDataManager>.Instance.GetAllyActors())
			{
				actor.Effects.SetNoChangeDamageColor(num);
			}
		}

		/// <summary>
		/// エネミーのうっとりカラー変更
		/// </summary>
		public void SetNoChangeDamageColorUltEnemy(int num)
		{
			foreach (var actor in PhotonSingleton<BattleSyncDataManager>.Instance.GetEnemyActors())
			{
				actor.Effects.SetNoChangeDamageColor(num);
			}
		}

		IEnumerator ChangeColorCoroutine(Color c, int time)
		{
			// Blends linearly from CurrentColor toward c in steps of i/time. For example, time 4
			// gives 25%, 50%, 75% and 100%. With time 0 the loop is skipped and the color is set
			// without any yield, so the change completes inside StartCoroutine.
			var t = time > 0 ? 1f / time : 1;
			var startColor = CurrentColor;
			for (int i = 1 ; i <= time ; i++)
			{
				CurrentColor = Color.Lerp(startColor, c, t * i);
				actor.Effects.SetAnimaEventColor(CurrentColor);
				yield return Waits.Wait;
			}

			CurrentColor = c;
			actor.Effects.SetAnimaEventColor(CurrentColor);
		}

		public void StopChangeColor()
		{
			if (changeColorCoroutine != null)
			{
				StopCoroutine(changeColorCoroutine);
			}
			// With time 0 the snap to default completes inside StartCoroutine, during this call.
			changeColorCoroutine = ChangeColorCoroutine(defaultColor, 0);
			StartCoroutine(changeColorCoroutine);
		}

		#region 分岐モーション
		public void BranchAnimation_Yoyaku(string args)
		{
			// Arguments are "branchID,hitIndex". The reservation becomes usable once Hit reports
			// that hit index for the current skill; BranchAnimation then fires it.
			var argsArray = args.GetArgs();
			branchAnims.Add(
				new BranchAnim()
				{
					BranchID = argsArray[0].ToInt32(),
					HitTriggerNum = argsArray[1].ToInt32()
				});
		}

		/// <summary>
		/// debugメニューのOtherから分岐発生率を変更を0～10にしても意味をなさなくなるので
		/// こちらにしかないものは分岐発生率の条件を外す の為に使用
		/// </summary>
		/// <param name="args"></param>
		public void SuddenBranchAnimation_Yoyaku(string args)
		{
			// Sudden reservations fire directly from Hit when their hit index lands, and
			// BranchAnimation skips them.
			var argsArray = args.GetArgs();
			branchAnims.Add(
				new BranchAnim()
				{
					BranchID = argsArray[0].ToInt32(),
					HitTriggerNum = argsArray[1].ToInt32(),
					IsSuddenBranch = true
				});
		}

		public void ArbitraryBranchAnimation_Yoyaku(string args)
		{
			var argsArray = args.GetArgs();
			// Fills the single pending branch. The second argument, defaulting to 30, is the
			// chance used below.
			ArbitraryBranchAnimaData.BranchID = argsArray[0].ToInt32();
			if (argsArray.Length > 1)
			{
				ArbitraryBranchAnimaData.HitTriggerNum = argsArray[1].ToInt32();
			}
			else
			{
				ArbitraryBranchAnimaData.HitTriggerNum = 30;
			}
			ArbitraryBranchAnimaData.IsSuddenBranch = false;

			//ゲーム中のみ
			if (actor.photonView.isMine)
			{
				// CPU味方と敵はBreakTimingを使わないので、ここで分岐発生率を参照する
				if (actor.IsNPC || (!actor.IsNPC && PhotonSingleton<BattleManager>.Instance.IsAutoMode))
				{
					//分岐確率
					var branchP = UnityEngine.Random.Range(0, 100);

					// Random.Range(0, 100) yields 0 to 99, so a value of 30 fires the special
					// attack 30% of the time. This roll happens only on the owning client, and
					// only for NPCs or a player in auto mode.
					if (branchP < ArbitraryBranchAnimaData.HitTriggerNum)
					{
						actor.Action(Command.SpecialAttack);
					}
				}
			}

			if (actor == PhotonSingleton<BattleManager>.Instance.MyActor)
			{
				Singleton<BattleUIController>.Instance.SetWaitButtonImage(false, true, actor.CurrentSkillID);
			}
		}

		public void InitArbitraryBranchAnimation(int branchID)
		{
			// 念の為、条件を満たしていなくても、分岐攻撃した場合はプレイヤーのクールタイムだけここで発生させる
			if (ArbitraryBranchAnimaData.BranchID != 0 && branchID != 0)
			{
				// The branch fires only when both the pending ID and the given ID are non-zero.
				// All pending fields are then cleared either way.
				actor.BranchAnimation(branchID);
			}

			ArbitraryBranchAnimaData.BranchID = 0;
			ArbitraryBranchAnimaData.HitTriggerNum = 0;
			ArbitraryBranchAnimaData.IsSuddenBranch = false;

			if (actor == PhotonSingleton<BattleManager>.Instance.MyActor)
			{
				Singleton<BattleUIController>.Instance.SetWaitButtonImage(false);
			}
		}

		public void WaitButtonImageActive()
		{
			if (actor == PhotonSingleton<BattleManager>.Instance.MyActor)
			{
				Singleton<BattleUIController>.Instance.SetWaitButtonImage(true, false, actor.CurrentSkillID);
			}
		}

		public void PlayBranchFireball()
		{
			actor.PlayBranchFireball(actor.BranchID);
		}

		public void BranchAnimation(int branchID)
		{
			// Fires the first non-sudden reservation with this ID whose hit has landed, then drops
			// every reservation. If none qualifies, nothing changes.
			for (int i = 0 ; i < branchAnims.Count ; i++)
			{
				if (branchAnims[i].IsSuddenBranch)
				{
					continue;
				}
				if (branchAnims[i].BranchID == branchID && branchAnims[i].IsHit)
				{
					actor.BranchAnimation(branchID);
					branchAnims.Clear();
					return;
				}
			}
		}
		#endregion

		#region 追従
		/// <summary>
		/// Each Effect_Tsuiju handler maps its event to a following effect type. Effect_Tsuiju_Bone
		/// uses the same type as Effect_Tsuiju.
		/// </summary>
		public void Effect_Tsuiju(string args)
		{
			Sync(args, SkillEffectType.Sync);
		}

		public void Effect_Tsuiju_Shashutsu(string args)
		{
			Sync(args, SkillEffectType.SyncFireball);
		}

		public void Effect_Tsuiju_X(string args)
		{
			Sync(args, SkillEffectType.Sync_X);
		}

		public void Effect_Tsuiju_Shashutsu_X(string args)
		{
			Sync(args, SkillEffectType.SyncFireball_X);
		}

		public void Effect_Tsuiju_Entire(string args)
		{
			Sync(args, SkillEffectType.SyncEntire);
		}

		public void Effect_Tsuiju_Bone(string args)
		{
			Sync(args, SkillEffectType.Sync);
		}

		public void Effect_Tsuiju_Sizing(string args)
		{
			Sync(args, SkillEffectType.Sizing);
		}

		public void Effect_Tsuiju_RandomTarget(string args)
		{
			Sync(args, SkillEffectType.RandomTarget);
		}

		public void Effect_Aura(string args)
		{
			Sync(args, SkillEffectType.Aura);
		}

		void Sync(string args, SkillEffectType syncType)
		{
			SkillEffectParams effectParams;
			// Chooses the argument parser by type. For RandomTarget the type is replaced by the
			// parsed skillType before the branches below are chosen.
			if (syncType == SkillEffectType.Sizing)
			{
				effectParams = GetSizingSkillEffectParams(args);
			}
			else if (syncType == SkillEffectType.RandomTarget)
			{
				effectParams = GetRandomTargetSkillEffectParams(args);
				syncType = effectParams.skillType;
			}
			else if (syncType == SkillEffectType.Aura)
			{
				effectParams = GetAuraSkillEffectParams(args);
			}
			else
			{
				effectParams = GetSkillEffectParams(args);
			}
			// An effect registered as a derive effect is held back until its triggering hit lands.
			if (!CanPlayEffect(effectParams.effectName))
			{
				return;
			}
			var derivedEffect = GetDeriveEffect(effectParams.effectName);
			if (derivedEffect != null)
			{
				// An entire derive effect plays once on every actor the trigger hit. Otherwise the
				// focused enemy is preferred if it was hit.
				if (derivedEffect.IsEntire)
				{
					for (int i = 0 ; i < derivedEffect.hitActorViewIDs.Count ; i++)
					{
						SyncEffect(effectParams, syncType, derivedEffect.hitActorViewIDs[i]);
					}
				}
				else
				{
					if (derivedEffect.hitActorViewIDs.Count > 0)
					{
						if (derivedEffect.hitActorViewIDs.Contains(actor.FocusingEnemyViewID))
						{
							SyncEffect(effectParams, syncType, actor.FocusingEnemyViewID);
						}
						else
						{
							Actor targetableActor = null;
							for (int i = 0 ; i < derivedEffect.hitActorViewIDs.Count ; i++)
							{
								var targetableCheckActor = PhotonSingleton<BattleSyncDataManager>.Instance.GetActor(derivedEffect.hitActorViewIDs[i]);
								if (targetableCheckActor == null)
								{
									continue;
								}
								// Without the focused enemy among the hits, the actor with the
								// highest ActorType wins, and ties go to the higher view ID. For
								// example, two hit actors of the top type with IDs 1001 and 2001
								// select 2001.
								if (targetableActor == null)
								{
									targetableActor = targetableCheckActor;
								}
								// ターゲット対象のActorTypeがまだ未設定で、現在チェックしているアクターのActorTypeの方が強ければ更新
								else if (targetableActor.Status.ActorType < targetableCheckActor.Status.ActorType)
								{
									targetableActor = targetableCheckActor;
								}
								// スキルを使ったアクターのターゲットしているアクターと、ターゲット対象ActorTypeが現在チェックしているアクターのActorTypeが等しい時、ViewIDが大きい方に更新
								else if (targetableActor.Status.ActorType == targetableCheckActor.Status.ActorType &&
									targetableActor.photonView.viewID < targetableCheckActor.photonView.viewID)
								{
									targetableActor = targetableCheckActor;
								}
							}
							//	直接ターゲットに対して当たっていないか、ターゲットが見つからない場合は何もしない
							if (targetableActor != null)
							{
								//	スキルを使ったアクターのターゲットが撃たれた場合はそちらを優先的に表示させる
								SyncEffect(effectParams, syncType, targetableActor.photonView.viewID);
							}
						}
					}
				}
			}
			else if (syncType == SkillEffectType.SyncEntire)
			{
				// Place 0 plays on every ally, and any other place plays on every enemy. Each play
				// is a PointEntire effect with that actor's view ID.
				if (effectParams.place == 0)
				{
					foreach (var ally in PhotonSingleton<BattleSyncDataManager>.Instance.GetAllyActors())
					{
						SyncEffect(effectParams, SkillEffectType.PointEntire, ally.photonView.viewID);
					}
				}
				else
				{
					foreach (var enemy in PhotonSingleton<BattleSyncDataManager>.Instance.GetEnemyActors())
					{
						SyncEffect(effectParams, SkillEffectType.PointEntire, enemy.photonView.viewID);
					}
				}
			}
			else if (syncType == SkillEffectType.RandomTarget || syncType == SkillEffectType.RandomTarget_X)
			{
				// An effect count of 0 is treated as 1, so a random event always spawns at least
				// one copy.
				if (effectParams.effectNum == 0)
				{
					effectParams.effectNum = 1;
				}
				for (int i = 0 ; i < effectParams.effectNum ; i++)
				{
					SyncEffect(effectParams, syncType);
				}
			}
			else
			{
				SyncEffect(effectParams, syncType);
			}
		}

		void SyncEffect(SkillEffectParams effectParams
			, SkillEffectType syncType
			, int targetViewID = 0)
		{
			// Random types get a fresh clone. Other types get the named child itself, or a copy of
			// it when a target view ID is given. The effect is then oriented, detached, sized and
			// bound to a target. A place-0 effect with a parent name present on this model follows
			// that child; other effects follow the target or are handed to the actor as random
			// effects.
			GameObject effect;
			if (syncType == SkillEffectType.RandomTarget || syncType == SkillEffectType.RandomTarget_X)
			{
				effect = GetEffectClone(effectParams.effectName);
			}
			else
			{
				effect = GetEffect(effectParams.effectName, targetViewID);
			}
			if (effect == null)
			{
				return;
			}

			if (actor != null)
			{
				if (actor.Status.ActorType == ActorType.Ally)
				{
					// Ally effects are registered with the manager as placed effects, and all
					// other actors' effects as alive effects.
					Singleton<BattleEffectManager>.Instance.AddSettiEffect(effect);
				}
				else
				{
					Singleton<BattleEffectManager>.Instance.AddAliveEffect(effect);
				}
			}

			SetEffectAnimationSpeed(effect);

			// エフェクトが回転するものは常に正面へ
			if (!effectParams.effectName.HasString("_r"))
			{
				// SetEffectRotation runs before detaching, and its mirrored local x is what the
				// offset captured next reads.
				SetEffectRotation(effect);
			}

			// サイズリファレンス対応のスキルタイプ or 強制サイズリファレンス.
			var isSizing = syncType == SkillEffectType.Sizing;
			if (isSizing)
			{
				var scl = effect.transform.localScale;
				// Sizing scales the effect's x and y by the actor's UnitSize. The type is then
				// replaced by the parsed skillType for the rest of the method.
				scl.x = actor.UnitSize;
				scl.y = actor.UnitSize;
				effect.transform.localScale = scl;
				syncType = effectParams.skillType;
			}

			// Randomスキルは他の処理を加えてはいけない.
			var isRsndom = false;
			if (syncType == SkillEffectType.RandomTarget || syncType == SkillEffectType.RandomTarget_X)
			{
				isRsndom = true;
				syncType = effectParams.skillType;
			}

			// Place it in the skill effect root obj transform 
			var localPosition = effect.transform.localPosition;
			// Maintain rotation
			var rotation = effect.transform.rotation.eulerAngles;
			// Detaching keeps the world position. The world rotation captured just before is
			// re-applied so the effect does not inherit a change.
			effect.transform.SetParent(null, true);
			// Maintain position
			effect.transform.rotation = Quaternion.Euler(rotation);
			// Names without "_s" keep their x and y scale and take a z of -1 when facing left,
			// unless they contain "_p" or "_r". Names with "_s" are reset to unit scale with only
			// the z sign set.
			if (!effect.name.HasString("_s"))
			{
				// Flip
				var lsc = effect.transform.localScale;
				if (IsFacingLeft() && !effect.name.HasString("_p") && !effect.name.HasString("_r"))
				{
					lsc = new Vector3(lsc.x, lsc.y, -1);
				}
				else
				{
					lsc = new Vector3(lsc.x, lsc.y, 1);
				}
				effect.transform.localScale = lsc;
			}
			else
			{
				// Flip
				var lsc = effect.transform.localScale;
				if (IsFacingLeft())
				{
					lsc = new Vector3(1, 1, -1);
				}
				else
				{
					lsc = new Vector3(1, 1, 1);
				}
				effect.transform.localScale = lsc;
			}

			Actor target = null;
			if (targetViewID != 0)
			{
				// An explicit view ID is looked up among enemies first, then among allies.
				target = PhotonSingleton<BattleSyncDataManager>.Instance.GetEnemyActor(targetViewID);
				if (target == null)
				{
					target = PhotonSingleton<BattleSyncDataManager>.Instance.GetAllyActor(targetViewID);
				}
			}
			else
			{
				if (isAlly)
				{
					if (isRsndom)
					{
						// A random target is chosen only among living actors. Place 1 means the
						// opposing side and place 2 the actor's own side.
						var actors = new List<Actor>();
						if (effectParams.place == 1)
						{
							foreach (var a in PhotonSingleton<BattleSyncDataManager>.Instance.GetEnemyActors())
							{
								// 対象は生存チェック.
								if (a.Status.IsAlive)
								{
									actors.Add(a);
								}
							}
						}
						else if (effectParams.place == 2)
						{
							foreach (var a in PhotonSingleton<BattleSyncDataManager>.Instance.GetAllyActors())
							{
								if (a.Status.IsAlive)
								{
									actors.Add(a);
								}
							}
						}

						if (actors.Count != 0)
						{
							target = actors[UnityEngine.Random.Range(0, actors.Count)];
						}
					}
					else
					{
						// Place 1 uses the focused opponent and falls back to the nearest one.
						// Place 2 uses the focused same-side actor only when one is set.
						if (effectParams.place == 1)
						{
							// 自分がターゲットしているユニットの情報を取得する
							target = PhotonSingleton<BattleSyncDataManager>.Instance.GetEnemyActor(actor.FocusingEnemyViewID);
							if (target == null)
							{
								target = PhotonSingleton<BattleSyncDataManager>.Instance.GetEnemyActorNearest(transform.position.x);
							}
						}
						else if (effectParams.place == 2
							&& actor.FocusingAllyViewID != 0)
						{
							target = PhotonSingleton<BattleSyncDataManager>.Instance.GetAllyActor(actor.FocusingAllyViewID);
						}
					}
				}
				else
				{
					if (isRsndom)
					{
						var actors = new List<Actor>();
						if (effectParams.place == 1)
						{
							foreach (var a in PhotonSingleton<BattleSyncDataManager>.Instance.GetAllyActors())
							{
								// 対象は生存チェック.
								if (a.Status.IsAlive)
								{
									actors.Add(a);
								}
							}
						}
						else if (effectParams.place == 2)
						{
							foreach (var a in PhotonSingleton<BattleSyncDataManager>.Instance.GetEnemyActors())
							{
								if (a.Status.IsAlive)
								{
									actors.Add(a);
								}
							}
						}
						if (actors.Count != 0)
						{
							target = actors[UnityEngine.Random.Range(0, actors.Count)];
						}
					}
					else
					{
						if (effectParams.place == 1)
						{
							target = PhotonSingleton<BattleSyncDataManager>.Instance.GetAllyActor(actor.FocusingEnemyViewID);
							if (target == null)
							{
								target = PhotonSingleton<BattleSyncDataManager>.Instance.GetAllyActorNearest(transform.position.x);
							}
						}
						else if (effectParams.place == 2
							&& actor.FocusingAllyViewID != 0)
						{
							target = PhotonSingleton<BattleSyncDataManager>.Instance.GetEnemyActor(actor.FocusingAllyViewID);
						}
					}
				}
				// 自分に対してエフェクトを表示させる
				if (effectParams.place == 0)
				{
					// Place 0 always targets the actor itself, whatever the branches above chose.
					target = actor;
				}
			}

			var isDecoy = false;
			if (effectParams.place == 1)
			{
				isDecoy = actor.IsDecoyTarget;
			}

			// ターゲットが見つからない場合はエフェクトを削除する.
			if (target == null)
			{
				// Without a target the effect is destroyed, so its colliders never register.
				Destroy(effect);
				return;
			}

			var isRealEnemyScl = actor.Status.ActorType != ActorType.Ally && !effectParams.effectName.HasString("_s");

			// サイズ考慮.
			if (!isRsndom)
			{
				// The local offset is scaled by UnitSize for sizing effects and for non-ally
				// effects without "_s". Random effects are never scaled here.
				if (isSizing || isRealEnemyScl)
				{
					// 追尾の場合は相手のスケールに合わせたもの.
					localPosition.x *= actor.UnitSize;
					localPosition.y *= actor.UnitSize;
				}
			}

			// X軸だけ追従する場合は高さも同じにする。
			var isSyncX = syncType == SkillEffectType.Sync_X || syncType == SkillEffectType.SyncFireball_X;
			if (isSyncX)
			{
				// X-only following drops the effect to ground height once here. TrackTarget then
				// keeps it there.
				effect.transform.position = new Vector3(effect.transform.position.x, 0, effect.transform.position.z);
			}

			// ターゲットが見ている方向にエフェクトを表示させる
			if (effectParams.place == 0
				&& effectParams.parentName != null
				&& transform.Find(effectParams.parentName) != null)
			{
				// ターゲットにスキルエフェクトの親Effectリソースの指定の子Effectリソースが存在する場合はアタッチ
				StartCoroutine(TrackTarget(effect.transform, transform.Find(effectParams.parentName), localPosition, isSyncX, isDecoy));
			}
			else
			{
				// ランダムスキルは多数のエフェクトが生まれる可能性があるため,担当アクターのTrackEffectにリスト登録.
				if (isRsndom)
				{
					// Random effects are passed to the actor's TrackEffect, which receives the
					// target view ID and the X-only flag.
					actor.TrackEffect(effect, target.photonView.viewID, localPosition, syncType == SkillEffectType.RandomTarget_X);
				}
				else
				{
					StartCoroutine(TrackTarget(effect.transform, target.transform, localPosition, isSyncX, isDecoy));
				}
			}

			// ターゲット変更対象スキルの場合は、ターゲット対象を変更しない
			if (targetViewID == 0)
			{
				// When target priority is being changed and the target is not an ally, the
				// collider is bound to the actor's focused enemy instead of using the default
				// focus.
				if (actor.IsChangeTargetPriority && target.Status.ActorType != ActorType.Ally)
				{
					targetViewID = actor.FocusingEnemyViewID;
				}
			}

			AttachColliderParams(effect, syncType, effectParams.isRemain, targetViewID);

			if (effectParams.isStopWhenCharging == 1)
			{
				StartCoroutine(StopEffectWhenCharging(effect));
			}

			if (syncType == SkillEffectType.Aura)
			{
				StartCoroutine(Aura(effect, effectParams.interval, effectParams.auraCount, effectParams.colliderName, isRealEnemyScl));
			}

			StartCoroutine(DestroyEffect(effect));
		}

		IEnumerator TrackTarget(Transform effectTransform, Transform targetTransform, Vector3 origin, bool isSyncX, bool isDecoy)
		{
			while (effectTransform != null && targetTransform != null)
			{
				// Follows the target, or the decoy point when isDecoy is set, plus the offset
				// every frame. It ends once either transform is destroyed.
				var nextPosition = isDecoy ? actor.DecoyTarget : targetTransform.position;
				nextPosition += origin;
				if (isSyncX)
				{
					// 高さをyは常に0で表示する
					nextPosition.y = 0;
				}

				effectTransform.position = nextPosition;
				// During an ult the effect is moved to 9999 every frame.
				if (PhotonSingleton<BattleManager>.Instance.InUlt)
				{
					effectTransform.position = new Vector3(9999, 9999);
				}
				yield return Waits.Wait;
			}
		}

		IEnumerator Aura(GameObject effect, int interval, int auraCount, string colName, bool isSizing)
		{
			// Does nothing when the interval is 0 or less, when the collider name is null, or when
			// the effect lacks that child.
			if (interval <= 0 || colName == null)
			{
				yield break;
			}

			if (effect.transform.Find(colName) == null)
			{
				yield break;
			}
			// 敵の能力で変化
			if (isSizing)
			{
				var scl = effect.transform.localScale;
				scl = new Vector3(actor.UnitSize, actor.UnitSize, scl.z);
				effect.transform.localScale = scl;
			}
			// Every `interval` frames the collider child is replaced by a fresh copy with the same
			// parent and transform, and the old one is destroyed.
			var currentCollider = effect.transform.Find(colName).gameObject;
			currentCollider.SetActive(true);
			// The initial activation counts as the first pulse. For example, auraCount 3 becomes
			// 2, so two replacements follow, then one more interval passes and the last collider
			// is destroyed. An auraCount of 0 becomes -1, so pulses continue until the effect is
			// gone.
			auraCount--;
			var i = 0;
			var count = 0;
			while (effect != null)
			{
				i = 0;
				while (i < interval)
				{
					yield return Waits.Wait;
					i++;
				}

				if (effect == null)
				{
					break;
				}

				var oldCol = currentCollider;
				currentCollider = (GameObject)Instantiate(oldCol);
				currentCollider.transform.parent = oldCol.transform.parent;
				currentCollider.transform.localPosition = oldCol.transform.localPosition;
				currentCollider.transform.rotation = oldCol.transform.rotation;
				currentCollider.transform.localScale = oldCol.transform.localScale;

				Destroy(oldCol);

				count++;
				if (0 <= auraCount && auraCount <= count)
				{
					i = 0;
					while (i < interval)
					{
						yield return Waits.Wait;
						i++;
					}

					if (currentCollider != null)
					{
						Destroy(currentCollider);
					}
					break;
				}
			}
		}
		#endregion

		#region 設置
		/// <summary>
		/// Each Effect_Setti handler maps its event to a placement type. Placed effects are
		/// positioned once and do not follow their target.
		/// </summary>
		public void Effect_Setti(string args)
		{
			Point(args, SkillEffectType.Point);
		}

		public void Effect_Setti_Shashutsu(string args)
		{
			Point(args, SkillEffectType.PointFireball);
		}

		public void Effect_Setti_X(string args)
		{
			Point(args, SkillEffectType.Point_X);
		}

		public void Effect_Setti_Shashutsu_X(string args)
		{
			Point(args, SkillEffectType.PointFireball_X);
		}

		public void Effect_Setti_Entire(string args)
		{
			Point(args, SkillEffectType.PointEntire);
		}

		public void Effect_Setti_Sizing(string args)
		{
			Point(args, SkillEffectType.Sizing);
		}

		public void Effect_Setti_RandomTarget(string args)
		{
			// スキルごとに役割の違うPointスキルに変更
			Point(args, SkillEffectType.RandomTarget);
		}

		public void Effect_RandomPoint(string args)
		{
			Point(args, SkillEffectType.RandomPoint);
		}

		public void Effect_CenterField(string args)
		{
			Point(args, SkillEffectType.CenterField);
		}

		public void Effect_Setti_RangerJobSkill()
		{
			// Uses the actor's current position and facing. Effect_Shashutsu_RangerJobSkill passes
			// them in from elsewhere.
			EffectRangerJob(actor.transform.position, actor.IsFacingLeft());
		}

		// スキルエフェクトイベントに渡す用
		public void Effect_Shashutsu_RangerJobSkill(Vector3 position, bool isFacingLeft)
		{
			EffectRangerJob(position, isFacingLeft);
		}

		void Point(string args, SkillEffectType pointType)
		{
			SkillEffectParams effectParams;
			// Same flow as Sync, except that RandomPoint has its own parser and is repeated
			// effectNum times like the random-target types.
			if (pointType == SkillEffectType.Sizing)
			{
				effectParams = GetSizingSkillEffectParams(args);
			}
			else if (pointType == SkillEffectType.RandomTarget)
			{
				effectParams = GetRandomTargetSkillEffectParams(args);
				pointType = effectParams.skillType;
			}
			else if (pointType == SkillEffectType.RandomPoint)
			{
				effectParams = GetRandomPointSkillEffectParams(args);
			}
			else
			{
				effectParams = GetSkillEffectParams(args);
			}
			if (!CanPlayEffect(effectParams.effectName))
			{
				return;
			}
			var derivedEffect = GetDeriveEffect(effectParams.effectName);
			if (derivedEffect != null)
			{
				if (derivedEffect.IsEntire)
				{
					for (int i = 0 ; i < derivedEffect.hitActorViewIDs.Count ; i++)
					{
						PointEffect(effectParams, pointType, derivedEffect.hitActorViewIDs[i]);
					}
				}
				else
				{
					if (derivedEffect.hitActorViewIDs.Count > 0)
					{
						if (derivedEffect.hitActorViewIDs.Contains(actor.FocusingEnemyViewID))
						{
							PointEffect(effectParams, pointType, actor.FocusingEnemyViewID);
						}
						else
						{
							Actor targetableActor = null;
							for (int i = 0 ; i < derivedEffect.hitActorViewIDs.Count ; i++)
							{
								var targetableCheckActor = PhotonSingleton<BattleSyncDataManager>.Instance.GetActor(derivedEffect.hitActorViewIDs[i]);
								if (targetableCheckActor == null)
								{
									continue;
								}
								if (targetableActor == null)
								{
									targetableActor = targetableCheckActor;
								}
								// ターゲット対象のActorTypeがまだ未設定で、現在チェックしているアクターのActorTypeの方が強ければ更新
								else if (targetableActor.Status.ActorType < targetableCheckActor.Status.ActorType)
								{
									targetableActor = targetableCheckActor;
								}
								// スキルを使ったアクターのターゲットしているアクターと、ターゲット対象ActorTypeが現在チェックしているアクターのActorTypeが等しい時、ViewIDが大きい方に更新
								else if (targetableActor.Status.ActorType == targetableCheckActor.Status.ActorType &&
									targetableActor.photonView.viewID < targetableCheckActor.photonView.viewID)
								{
									targetableActor = targetableCheckActor;
								}
							}
							//	直接ターゲットに対して当たっていないか、ターゲットが見つからない場合は何もしない
							if (targetableActor != null)
							{
								//	スキルを使ったアクターのターゲットが撃たれた場合はそちらを優先的に表示させる
								PointEffect(effectParams, pointType, targetableActor.photonView.viewID);
							}
						}
					}
				}
			}
			else if (pointType == SkillEffectType.PointEntire)
			{
				if (effectParams.place == 0)
				{
					foreach (var ally in PhotonSingleton<BattleSyncDataManager>.Instance.GetAllyActors())
					{
						PointEffect(effectParams, SkillEffectType.PointEntire, ally.photonView.viewID);
					}
				}
				else
				{
					foreach (var enemy in PhotonSingleton<BattleSyncDataManager>.Instance.GetEnemyActors())
					{
						PointEffect(effectParams, SkillEffectType.PointEntire, enemy.photonView.viewID);
					}
				}
			}
			else if (pointType == SkillEffectType.RandomPoint || pointType == SkillEffectType.RandomTarget || pointType == SkillEffectType.RandomTarget_X)
			{
				if (effectParams.effectNum == 0)
				{
					effectParams.effectNum = 1;
				}
				for (int i = 0 ; i < effectParams.effectNum ; i++)
				{
					PointEffect(effectParams, pointType);
				}
			}
			else
			{
				PointEffect(effectParams, pointType);
			}
		}

		void PointEffect(SkillEffectParams effectParams
			, SkillEffectType pointType
			, int targetViewID = 0)
		{
			// Works like SyncEffect but places the effect once. RandomPoint effects are offset
			// randomly around the actor or its target and then handed to
			// actor.SetRandomEffectPosition.
			GameObject effect;

			if (pointType == SkillEffectType.RandomPoint || pointType == SkillEffectType.RandomTarget || pointType == SkillEffectType.RandomTarget_X)
			{
				effect = GetEffectClone(effectParams.effectName);
			}
			else
			{
				effect = GetEffect(effectParams.effectName, targetViewID);
			}

			if (effect == null)
			{
				return;
			}

			if (actor != null)
			{
				if (actor.Status.ActorType == ActorType.Ally)
				{
					Singleton<BattleEffectManager>.Instance.AddSettiEffect(effect);
				}
				else
				{
					Singleton<BattleEffectManager>.Instance.AddAliveEffect(effect);
				}
			}

			SetEffectAnimationSpeed(effect);

			// エフェクトが回転するものは常に正面へ
			if (!effectParams.effectName.HasString("_r"))
			{
				SetEffectRotation(effect);
			}

			// サイズリファレンス対応のスキルタイプ or 強制サイズリファレンス.
			var isSizing = pointType == SkillEffectType.Sizing;
			if (isSizing)
			{
				var scl = effect.transform.localScale;
				scl.x = actor.UnitSize;
				scl.y = actor.UnitSize;
				effect.transform.localScale = scl;
				pointType = effectParams.skillType;
			}

			// Randomスキルは他の処理を加えてはいけない.
			var isRsndom = false;
			if (pointType == SkillEffectType.RandomTarget || pointType == SkillEffectType.RandomTarget_X)
			{
				isRsndom = true;
				pointType = effectParams.skillType;
			}

			// Place it in the skill effect root obj transform 
			var position = effect.transform.localPosition;
			// Maintain rotation
			var rotation = effect.transform.rotation.eulerAngles;
			effect.transform.SetParent(null, true);
			// Maintain position
			effect.transform.rotation = Quaternion.Euler(rotation);
			if (!effect.name.HasString("_s"))
			{
				// Flip
				var lsc = effect.transform.localScale;
				if (IsFacingLeft() && !effect.name.HasString("_p") && !effect.name.HasString("_r"))
				{
					lsc = new Vector3(lsc.x, lsc.y, -1);
				}
				else
				{
					lsc = new Vector3(lsc.x, lsc.y, 1);
				}
				effect.transform.localScale = lsc;
			}
			else
			{
				// Flip
				var lsc = effect.transform.localScale;
				if (IsFacingLeft())
				{
					lsc = new Vector3(1, 1, -1);
				}
				else
				{
					lsc = new Vector3(1, 1, 1);
				}
				effect.transform.localScale = lsc;
			}

			Actor target = null;
			if (targetViewID != 0)
			{
				target = PhotonSingleton<BattleSyncDataManager>.Instance.GetEnemyActor(targetViewID);
				if (target == null)
				{
					target = PhotonSingleton<BattleSyncDataManager>.Instance.GetAllyActor(targetViewID);
				}
			}
			else if (pointType == SkillEffectType.RandomPoint)
			{
				if (effectParams.place == 0)
				{
					// For place 0 the random point is based on the actor. For place 1 it is based
					// on the focused or nearest opponent, if one is found.
					position += actorTransform.localPosition;
					target = actor;
				}
				else if (effectParams.place == 1)
				{
					if (isAlly)
					{
						target = PhotonSingleton<BattleSyncDataManager>.Instance.GetEnemyActor(actor.FocusingEnemyViewID);
						if (target == null)
						{
							target = PhotonSingleton<BattleSyncDataManager>.Instance.GetEnemyActorNearest(transform.position.x);
						}
					}
					else
					{
						target = PhotonSingleton<BattleSyncDataManager>.Instance.GetAllyActor(actor.FocusingEnemyViewID);
						if (target == null)
						{
							target = PhotonSingleton<BattleSyncDataManager>.Instance.GetAllyActorNearest(transform.position.x);
						}
					}
					if (target != null)
					{
						position += target.transform.localPosition;
					}
				}
				// Random.Range on floats includes both bounds. The X offset is applied in the
				// facing direction.
				if (IsFacingLeft())
				{
					position.x -= UnityEngine.Random.Range(effectParams.randomMin, effectParams.randomMax);
				}
				else
				{
					position.x += UnityEngine.Random.Range(effectParams.randomMin, effectParams.randomMax);
				}
				if (effectParams.randomGround == 0)
				{
					position.y = 0;
				}
				// A vertical random offset is added only when either Y bound is non-zero.
				if (effectParams.randomMin_y != 0 || effectParams.randomMax_y != 0)
				{
					position.y += UnityEngine.Random.Range(effectParams.randomMin_y, effectParams.randomMax_y);
				}

				// Move the effect outside to prevent it from hitting when the randomspwan object is activated
				effect.transform.localPosition = new Vector3(9999, position.y, position.z);
				// The effect is parked at x 9999, and the computed point is passed to the actor,
				// which takes over the final positioning.
				actor.SetRandomEffectPosition(effect, position.x, position.y);
			}
			else
			{
				if (isAlly)
				{
					if (isRsndom)
					{
						var actors = new List<Actor>();
						if (effectParams.place == 1)
						{
							foreach (var a in PhotonSingleton<BattleSyncDataManager>.Instance.GetEnemyActors())
							{
								// 対象は生存チェック.
								if (a.Status.IsAlive)
								{
									actors.Add(a);
								}
							}
						}
						else if (effectParams.place == 2)
						{
							foreach (var a in PhotonSingleton<BattleSyncDataManager>.Instance.GetAllyActors())
							{
								if (a.Status.IsAlive)
								{
									actors.Add(a);
								}
							}
						}
						if (actors.Count != 0)
						{
							target = actors[UnityEngine.Random.Range(0, actors.Count)];
							// 配置を初期化し、ターゲットの位置を足した位置に配置
							effect.transform.localPosition = new Vector3(9999, position.y, position.z);
							// For an ally actor the random target's own local position is used.
							// The enemy branch below uses the decoy point instead when one is set.
							position += target.transform.localPosition;
							if (pointType == SkillEffectType.RandomTarget_X)
							{
								position.y = 0;
							}
							actor.SetRandomEffectPosition(effect, position.x, position.y);
						}
					}
					else
					{
						if (effectParams.place == 1)
						{
							target = PhotonSingleton<BattleSyncDataManager>.Instance.GetEnemyActor(actor.FocusingEnemyViewID);
							// つかもうとする年号対策
							if (target == null)
							{
								target = PhotonSingleton<BattleSyncDataManager>.Instance.GetEnemyActorNearest(transform.position.x);
							}
						}
						else if (effectParams.place == 2)
						{
							// Unlike SyncEffect, place 2 here falls back to the nearest same-side
							// actor when none is focused.
							target = PhotonSingleton<BattleSyncDataManager>.Instance.GetAllyActor(actor.FocusingAllyViewID);
							if (target == null)
							{
								target = PhotonSingleton<BattleSyncDataManager>.Instance.GetAllyActorNearest(transform.position.x);
							}
						}
					}
				}
				else
				{
					if (isRsndom)
					{
						var actors = new List<Actor>();
						if (effectParams.place == 1)
						{
							foreach (var a in PhotonSingleton<BattleSyncDataManager>.Instance.GetAllyActors())
							{
								// 対象は生存チェック.
								if (a.Status.IsAlive)
								{
									actors.Add(a);
								}
							}
						}
						else if (effectParams.place == 2)
						{
							foreach (var a in PhotonSingleton<BattleSyncDataManager>.Instance.GetEnemyActors())
							{
								if (a.Status.IsAlive)
								{
									actors.Add(a);
								}
							}
						}
						if (actors.Count != 0)
						{
							target = actors[UnityEngine.Random.Range(0, actors.Count)];
							// 配置を初期化し、ターゲットの位置を足した位置に配置
							effect.transform.localPosition = new Vector3(9999, position.y, position.z);
							position += actor.IsDecoyTarget ? actor.DecoyTarget : target.transform.localPosition;
							if (pointType == SkillEffectType.RandomTarget_X)
							{
								position.y = 0;
							}
							actor.SetRandomEffectPosition(effect, position.x, position.y);
						}
					}
					else
					{
						if (effectParams.place == 1)
						{
							target = PhotonSingleton<BattleSyncDataManager>.Instance.GetAllyActor(actor.FocusingEnemyViewID);
							// つかもうとする年号対策
							if (target == null)
							{
								target = PhotonSingleton<BattleSyncDataManager>.Instance.GetAllyActorNearest(transform.position.x);
							}
						}
						else if (effectParams.place == 2)
						{
							target = PhotonSingleton<BattleSyncDataManager>.Instance.GetEnemyActor(actor.FocusingAllyViewID);
							// つかもうとする年号対策
							if (target == null)
							{
								target = PhotonSingleton<BattleSyncDataManager>.Instance.GetEnemyActorNearest(transform.position.x);
							}
						}
					}
				}
				// 自分に対してエフェクトを表示させる
				if (effectParams.place == 0)
				{
					target = actor;
				}
			}

			// ターゲットが見つからない場合はエフェクトを削除する.
			if (target == null
				&& pointType != SkillEffectType.RandomPoint)
			{
				// RandomPoint effects survive without a target, because their position does not
				// depend on one.
				Destroy(effect);
				return;
			}

			// サイズ考慮.
			if (!isRsndom)
			{
				// Position scaling follows the same rule as SyncEffect: sizing, or a non-ally
				// effect without "_s".
				if (isSizing || (actor.Status.ActorType != ActorType.Ally && !effectParams.effectName.HasString("_s")))
				{
					// アライ以外のエフェクトは誰かけたほうがいいだろう
					position.x *= actor.UnitSize;
					position.y *= actor.UnitSize;
				}
			}

			var isDecoy = false;
			if (effectParams.place == 1)
			{
				isDecoy = actor.IsDecoyTarget;
			}

			// A player-side Archer's place-1 shot goes to its aiming position.
			if (isAlly && actor.Status.Job == Job.Archer && effectParams.place == 1 && pointType != SkillEffectType.RandomPoint && !isRsndom)
			{
				var ally = (AllyActor)actor;
				position = new Vector3(ally.AimingPosition.x, ally.AimingPosition.y, position.z);

				// 一人モードは妥協のエイムに変更.
				if (actor.IsNPC)
				{
					// For an NPC the aim is a fixed point 5 units forward and 1.5 up. For example,
					// an NPC at (2,0) facing left aims at (-3, 1.5).
					var force = new Vector2((actor.IsFacingLeft() ? -5 : 5), 1.5f);
					force += new Vector2(actor.transform.position.x, actor.transform.position.y);
					position = new Vector3(force.x, force.y, position.z);
				}
			}
			else if (target != null && pointType != SkillEffectType.RandomPoint && !isRsndom)
			{
				position += isDecoy ? actor.DecoyTarget : target.transform.localPosition;
			}

			if (pointType != SkillEffectType.RandomPoint)
			{
				// The effect has no parent after detaching, so this local position is also its
				// world position.
				effect.transform.localPosition = position;
			}

			// X軸だけで当たり判定を行う場合は高さも同じにする
			if (pointType == SkillEffectType.Point_X || pointType == SkillEffectType.PointFireball_X || pointType == SkillEffectType.PointEntire)
			{
				// X-only and entire placements sit at ground height.
				effect.transform.position = new Vector3(effect.transform.position.x, 0, effect.transform.position.z);
			}

			if (pointType == SkillEffectType.RandomPoint)
			{
				effect.transform.position = new Vector3(effect.transform.position.x, effect.transform.position.y, effect.transform.position.z);
			}

			if (pointType == SkillEffectType.CenterField)
			{
				// CenterField ignores the target and places the effect at the world origin in x
				// and y, keeping the actor's z.
				var pos = actorTransform.position;
				pos.x = 0;
				pos.y = 0;
				effect.transform.position = pos;
			}

			// ターゲット変更対象スキルの場合は、ターゲット対象を変更しない
			if (targetViewID == 0)
			{
				if (actor.IsChangeTargetPriority && target != null && target.Status.ActorType != ActorType.Ally)
				{
					targetViewID = actor.FocusingEnemyViewID;
				}
			}

			AttachColliderParams(effect, pointType, effectParams.isRemain, targetViewID);

			if (effectParams.isStopWhenCharging == 1)
			{
				StartCoroutine(StopEffectWhenCharging(effect));
			}

			StartCoroutine(DestroyEffect(effect));
		}

		#region ランチャーレンジャー
		/// <summary>
		/// Builds the ranger projectile from master data and takes its trap child as the placed
		/// effect. The trap is oriented like other effects and set at ground height at the given x.
		/// Then the projectile itself is destroyed.
		/// </summary>
		public void EffectRangerJob(Vector3 position, bool isLeft)
		{
			// ターゲット認証用
			if (actor == null)
			{
				return;
			}

			// 射出用のエフェクト取得.
			var turretSkillObj = GetTurretSkillObj(true);
			// Returns without effect while reconnecting, when the trap ID has no master entry, or
			// when the projectile lacks a trap child.
			if (turretSkillObj == null)
			{
				return;
			}

			// 設置用のトラップエフェクト取得
			var effect = GetTrapEffect(turretSkillObj);
			if (effect == null)
			{
				return;
			}

			if (actor != null)
			{
				if (actor.Status.ActorType == ActorType.Ally)
				{
					Singleton<BattleEffectManager>.Instance.AddSettiEffect(effect);
				}
				else
				{
					Singleton<BattleEffectManager>.Instance.AddAliveEffect(effect);
				}
			}

			SetEffectAnimationSpeed(effect);

			// エフェクトが回転するものは常に正面へ
			if (!effect.name.HasString("_r"))
			{
				SetEffectRotation(effect);
			}

			var isSizing = false;

			// Place it in the skill effect root obj transform 
			var localPosition = effect.transform.localPosition;
			// Maintain rotation
			var rotation = effect.transform.rotation.eulerAngles;
			effect.transform.SetParent(null, true);
			// Maintain position
			effect.transform.rotation = Quaternion.Euler(rotation);
			if (!effect.name.HasString("_s"))
			{
				// Flip
				var lsc = effect.transform.localScale;
				if (IsFacingLeft() && !effect.name.HasString("_p") && !effect.name.HasString("_r"))
				{
					lsc = new Vector3(lsc.x, lsc.y, -1);
				}
				else
				{
					lsc = new Vector3(lsc.x, lsc.y, 1);
				}
				effect.transform.localScale = lsc;
			}
			else
			{
				// Flip
				var lsc = effect.transform.localScale;
				if (IsFacingLeft())
				{
					lsc = new Vector3(1, 1, -1);
				}
				else
				{
					lsc = new Vector3(1, 1, 1);
				}
				effect.transform.localScale = lsc;
			}
			if (isSizing || (actor.Status.ActorType != ActorType.Ally && !effect.name.HasString("_s")))
			{
				// アライ以外のエフェクトは誰かけたほうがいいだろう
				localPosition.x *= actor.UnitSize;
				localPosition.y *= actor.UnitSize;
			}
			// ランチャーレンジャー用調整.
			effect.transform.localPosition = localPosition;
			// 位置設定.
			position.y = 0;
			effect.transform.position = position;
			// The trap was detached from the projectile above. Destroying the projectile at the
			// end therefore does not destroy the placed trap.
			actor.SetRandomEffectPosition(effect, position.x, position.y);

			// 当たり判定と状態をアタッチする.
			SetTrapSkillData(effect, SkillEffectType.Point_X, 0, turretSkillObj);

			// 射出オブジェクト破棄.
			Destroy(turretSkillObj);

		}

		/// <summary>
		/// ランチャーレンジャーのスキルの射出オブジェクト生成.
		/// </summary>
		/// <returns>The turret skill object.</returns>
		private GameObject GetTurretSkillObj(bool jobSkill = false)
		{
			// BATTLE END 後(リザルト結果状態)のスキルエフェクト再生を抑制する.
			if (PhotonSingleton<BattleManager>.Instance.IsReconnecting)
			{
				return null;
			}

			// スキルのトラップIDからマスターを取得する.
			if (!Singleton<BattleMasterDataManager>.Instance.RangerJobSkillDictionary.ContainsKey(actor.Status.TrapID))
			{
				return null;
			}

			// The projectile is instantiated and parked at 9999, and all its children are
			// deactivated. It is parented under the model transform, and its SkillParams are
			// filled from the ranger skill so the trap can copy them.
			var effect = (GameObject)Instantiate(Singleton<BattleMasterDataManager>.Instance.RangerJobSkillDictionary[actor.Status.TrapID].EffectAsset
				, Vector3.zero
				, Quaternion.identity); // スキルは全部回転しない
			if (effect == null)
			{
				return null;
			}

			// 生成場所を見えないところに固定.
			effect.transform.position = new Vector3(9999, 9999, 9999);

			// スキルマスタを参考に当たり判定もパラメータも操作する
			// 子どもを既に配置しているのでエネミーステージしか動かないだろう
			foreach (Transform t in effect.transform)
			{
				t.gameObject.SetActive(false);
			}

			// アクター直下に集約.
			effect.transform.parent = actor.ModelTransform;

			// スキルのパラメータがユニットに必要ならデータを流し込む.
			// スキル情報を流し込む.
			var skill = actor.Skill.GetRangerSkill(actor.Status.TrapID + BattleModulus.TrapSkillID); // 1,000,000足してるのは先読みで使われているIDに合わせるための措置
			// 既にスキルパラメータが入っているならそれをそのまま使う.
			var skillParams = effect.GetComponent<SkillParams>();
			if (skillParams == null)
			{
				skillParams = effect.AddComponent<SkillParams>();
			}
			skillParams.Skill = skill;
			skillParams.Attacker = actor;
			skillParams.TotalDmg = actor.Status.GetTotalDamage(skill);
			skillParams.FocusingAllyViewID = actor.FocusingAllyViewID;
			skillParams.FocusingEnemyViewID = actor.FocusingEnemyViewID;
			skillParams.Setup();

			return effect;
		}

		/// <summary>
		/// 生成されたランチャーレンジャーのスキルの射出オブジェクトからトラップ用の生成物を手配する.
		/// </summary>
		/// <param name="Effect">Effect.</param>
		private GameObject GetTrapEffect(GameObject Effect)
		{
			// Activates the trap child and marks the ranger state as placed. It returns null when
			// the projectile has no child named "trap".
			var FootholdTrap = Effect.transform.FindChild("trap");
			if (FootholdTrap == null)
			{
				return null;
			}

			FootholdTrap.gameObject.SetActive(true);
			actor.Skill.SetRangerStatus(ActorSkill.RangerJobStatus.Put);
			return FootholdTrap.gameObject;
		}

		/// <summary>
		/// 発射されたスキルオブジェクトに画面上に設置するスキル用のパラメータを付与する
		/// </summary>
		/// <param name="effect">Effect.</param>
		/// <param name="skillType">Skill type.</param>
		/// <param name="targetViewID">Target view I.</param>
		private void SetTrapSkillData(GameObject effect, SkillEffectType skillType, int targetViewID, GameObject parenteffect)
		{
			// Binds sound and registers the turret with the effect manager. The turret's collider
			// damages the turret on hit.
			var se = effect.GetComponent<SoundEventController>();
			if (se != null)
			{
				se.SetActor(actor, false);
				se.SetSkillID(Singleton<BattleMasterDataManager>.Instance.RangerJobSkillDictionary[actor.Status.TrapID].Root.ID);
			}

			// スキルエフェクトの状態
			var turret = effect.GetComponent<TurretObjController>();
			Singleton<BattleEffectManager>.Instance.SetTurretObj(actor.photonView.viewID, turret);

			//当たり判定が無いスキルはいらない処理.
			var colleder = effect.GetComponentInChildren<TurretCollider>(true);

			var effectParams = parenteffect.GetComponent<SkillParams>();
			var skillColliderParams = effect.GetComponent<SkillColliderParams>();

			if (colleder != null)
			{
				colleder.SetData(actor.Status.ActorType);
				colleder.SetHitAction(() => { actor.DamagaTurret(turret.GetTurretID(), colleder.HitElement); });
			}

			// ターゲットできないものはこのやり方でEnemyが表示できている
			GameObject outside = null;
			// Only the local player's actor gets the arrow marker, which is parented to the trap
			// with a reset transform.
			if (PhotonSingleton<BattleManager>.Instance.MyActor == actor)
			{
				outside = Singleton<BattleEffectManager>.Instance.GetRangerJobArrow();
				outside.transform.SetParent(effect.transform);
				outside.transform.localPosition = Vector3.zero;
				outside.transform.localScale = Vector3.one;
				outside.transform.localRotation = Quaternion.identity;

				Singleton<BattleEffectManager>.Instance.RangerjobArrow = outside;
			}

			// タレットオブジェクトの初期セット
			turret.lifespan = 900 + actor.Traits.FootholdTrap(900);
			// The turret becomes a trap when it has a collider and a decoy otherwise. The first
			// callback recasts and returns the ranger to the throw state.
			turret.Init(actor.photonView.viewID,
				actor.Status.ActorType,
				TurretActionType.Remote,
				colleder != null ? TurretType.Trap : TurretType.Decoy,
				delegate()
				{
					actor.Skill.RangerJobSkillRecast();
					actor.Skill.SetRangerStatus(ActorSkill.RangerJobStatus.Throw);
				},
				delegate()
				{
					// ユニットの存在無し(回線切断後も含めて）
					if (actor == null)
					{
						// The removal callback does nothing if the actor is gone or the battle has
						// ended.
						return;
					}

					// バトル終了時は存在を消す.
					if (PhotonSingleton<BattleManager>.Instance.IsBattleEnd)
					{
						return;
					}

					// If the trap is still placed and neither acting nor already destroyed after
					// invocation, the ranger goes back to throwing. A recast is added only during
					// battle.
					if ((actor.Skill.RangerStatus == ActorSkill.RangerJobStatus.Put)
						&& (turret.Status != TurretStatus.Action
							&& turret.Status != TurretStatus.AfterInvocationDestruction))
					{
						// バトル中
						if (PhotonSingleton<BattleManager>.Instance.InBattle)
						{
							actor.Skill.SetRangerStatus(ActorSkill.RangerJobStatus.Throw);
							actor.Skill.RangerJobSkillRecast();
						}
						else
						{
							// バトル前半 or バトル後半.
							actor.Skill.SetRangerStatus(ActorSkill.RangerJobStatus.Throw);
						}
					}

					// The turret and its effect are always unregistered when the removal callback
					// gets this far.
					Singleton<BattleEffectManager>.Instance.RemoveTurretObj(actor.photonView.viewID, turret);
					Singleton<BattleEffectManager>.Instance.RemoveSettiEffect(effect);
				});

			actor.CreateTurret();

			// 囮設置可能.
			if (turret.Type == TurretType.Decoy)
			{
				// A decoy takes its HP from the projectile's skill.
				turret.SetHP(effectParams.Skill.TurretHP);
			}

			// スキルエフェクトパラメータをスキル当たり判定パラメータにセットする
			if (effectParams == null || skillColliderParams == null)
			{
				// The collider copies the projectile's skill parameters and is always marked as
				// remaining.
				return;
			}
			skillColliderParams.CopySkillParams(effectParams);
			skillColliderParams.SkillType = skillType;
			skillColliderParams.IsRemain = true;

			if (targetViewID != 0)
			{
				skillColliderParams.FocusingAllyViewID = targetViewID;
				skillColliderParams.FocusingEnemyViewID = targetViewID;
			}
			else
			{
				skillColliderParams.FocusingAllyViewID = effectParams.FocusingAllyViewID;
				skillColliderParams.FocusingEnemyViewID = effectParams.FocusingEnemyViewID;
			}
		}

		#endregion

		void Effect_Derive(string args)
		{
			var argsArray = args.GetArgs();
			// Arguments are "effectName,hitIndex,isEntire". Only "1" counts as entire.
			var derivedEffect = new DeriveEffect()
			{
				effectName = argsArray[0],
				HitTriggerNum = argsArray[1].ToInt32(),
				IsEntire = argsArray[2] == "1",
				IsHit = false
			};
			// Earlier entries with the same name under the current skill are removed.
			// Re-registering therefore resets IsHit and clears the list of hit actors.
			if (deriveEffects.ContainsKey(actor.CurrentSkillID))
			{
				for (int i = deriveEffects[actor.CurrentSkillID].Count - 1 ; i >= 0 ; i--)
				{
					if (deriveEffects[actor.CurrentSkillID][i].effectName == derivedEffect.effectName)
					{
						deriveEffects[actor.CurrentSkillID].RemoveAt(i);
					}
				}
			}
			else
			{
				deriveEffects.Add(actor.CurrentSkillID, new List<DeriveEffect>());
			}
			deriveEffects[actor.CurrentSkillID].Add(derivedEffect);
		}

		public void Hit(int hitIndex, int hitViewID, int skillID)
		{
			// Derive entries are matched by the skill ID passed in, not the current one. Each hit
			// actor is recorded once.
			if (deriveEffects.ContainsKey(skillID))
			{
				foreach (var deriveEffect in deriveEffects[skillID])
				{
					if (deriveEffect.HitTriggerNum == hitIndex)
					{
						// Derivedエフェクトが当たったときの挙動
						deriveEffect.IsHit = true;
						if (!deriveEffect.hitActorViewIDs.Contains(hitViewID))
						{
							deriveEffect.hitActorViewIDs.Add(hitViewID);
						}
					}
				}
			}

			if (skillID == actor.CurrentSkillID)
			{
				foreach (var branchAnim in branchAnims)
				{
					// Only the first branch reservation with a matching hit index is marked. A
					// sudden one fires immediately and clears them all.
					if (branchAnim.HitTriggerNum == hitIndex)
					{
						branchAnim.IsHit = true;
						if (branchAnim.IsSuddenBranch)
						{
							actor.BranchAnimation(branchAnim.BranchID);
							branchAnims.Clear();
						}
						return;
					}
				}
			}
		}

		/// <summary>
		/// このエフェクトが今の時点で再生できる状態ならtrueを返す
		/// 派生効果があるエフェクトだった場合、親を再生した後でないと再生してはいけない
		/// このメソッドは、エフェクトを再生したい時点で呼び出して、再生可否の判定を行う
		/// </summary>
		/// <returns><c>true</c>, if play effect was caned, <c>false</c> otherwise.</returns>
		/// <param name="effectName">Effect name.</param>
		private bool CanPlayEffect(string effectName)
		{
			// Only entries registered under the current skill ID block playback. Skills with no
			// entries always play.
			if (!deriveEffects.ContainsKey(actor.CurrentSkillID))
			{
				return true;
			}
			foreach (var derivedEffect in deriveEffects[actor.CurrentSkillID])
			{
				// このエフェクトが派生先のエフェクトで、かつ親エフェクトがまだヒットしていなかった
				if (!derivedEffect.IsHit && derivedEffect.effectName == effectName)
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// 派生エフェクトをこの時点で再生する必要があるかどうかを取得する
		/// </summary>
		/// <returns>派生エフェクトとしてエフェクトを再生する必要がある場合はそのデータ</returns>
		private DeriveEffect GetDeriveEffect(string effectName)
		{
			// Returns the first entry for the current skill that matches the name and has been
			// hit. That entry's recorded hit actors decide where the effect plays.
			if (!deriveEffects.ContainsKey(actor.CurrentSkillID))
			{
				return null;
			}

			foreach (var derivedEffect in deriveEffects[actor.CurrentSkillID])
			{
				// 派生エフェクトが当たっていて、かつ今のタイミングで再生しようとしているエフェクトと同じであれば返す
				if (derivedEffect.IsHit && derivedEffect.effectName == effectName)
				{
					return derivedEffect;
				}
			}
			return null;
		}

		private void SetEffectRotation(GameObject effect)
		{
			// When facing left, the local x offset is mirrored, the yaw is set to -180, and the z
			// scale to -1.
			var rotation = effect.transform.rotation.eulerAngles;
			Vector3 lsc;
			var isLeft = IsFacingLeft();
			if (isLeft)
			{
				rotation.y = -180;
				lsc = Vector3.one;
				var lcl = effect.transform.localPosition;
				lcl.x *= -1;
				effect.transform.localPosition = lcl;
				lsc = new Vector3(1, 1, -1);
			}
			else
			{
				rotation.y = 0;
				lsc = Vector3.one;
			}

			// エフェクトが回転するものはthis.skillEffectsには追加しない
			if (effect.name.HasString("_p") || effect.name.HasString("_r"))
			{
				// "_p" and "_r" effects get unit scale and identity local rotation, and are not
				// watched for later turns.
				effect.transform.localScale = Vector3.one;
				effect.transform.localRotation = Quaternion.identity;
				return;
			}
			else
			{
				effect.transform.rotation = Quaternion.Euler(rotation);
				effect.transform.localScale = lsc;
			}

			// 常に左右反転しない場合はここでコルーチンを呼ばない
			StartCoroutine(FlipSkillEffect(effect, isLeft));
		}

		void AttachColliderParams(GameObject effect, SkillEffectType skillType, int isRemain, int targetViewID)
		{
			// Effects with isRemain 0 are grouped under the current skill effect root so that
			// ClearEffect can remove them with that skill.
			if (isRemain == 0)
			{
				if (!SkillEffects.ContainsKey(actorSkill.CurrentSkillEffect))
				{
					SkillEffects.Add(actorSkill.CurrentSkillEffect, new List<GameObject>());
				}
				SkillEffects[actorSkill.CurrentSkillEffect].Add(effect);
			}

			var effectParams = actorSkill.CurrentSkillEffect.GetComponent<SkillParams>();
			var skillColliderParams = effect.GetComponent<SkillColliderParams>();

			if (effectParams == null || skillColliderParams == null)
			{
				return;
			}
			skillColliderParams.CopySkillParams(effectParams);
			skillColliderParams.SkillType = skillType;
			skillColliderParams.IsRemain = isRemain == 1;

			// An explicit target view ID overrides both the ally and the enemy focus. Otherwise
			// both are copied from the skill's parameters.
			if (targetViewID != 0)
			{
				skillColliderParams.FocusingAllyViewID = targetViewID;
				skillColliderParams.FocusingEnemyViewID = targetViewID;
			}
			else
			{
				skillColliderParams.FocusingAllyViewID = effectParams.FocusingAllyViewID;
				skillColliderParams.FocusingEnemyViewID = effectParams.FocusingEnemyViewID;
			}

			if (skillType == SkillEffectType.SyncFireball
				|| skillType == SkillEffectType.PointFireball
				|| skillType == SkillEffectType.SyncFireball_X
				|| skillType == SkillEffectType.PointFireball_X)
			{
				// ファイアボールイベント監視
				var fireballEvent = effect.AddComponent<EffectEventController>();
				// Fireball-type effects receive an EffectEventController bound to the actor and
				// the current skill effect.
				fireballEvent.SetAssets(actor, actorSkill.CurrentSkillEffect);
			}

			// 守護の盾
			if (actor.CurrentSkillID == 10406)
			{
				// For skill ID 10406, only the latest effect is kept as the actor's ShieldEffect;
				// the previous one is destroyed.
				if (actor.ShieldEffect != null)
				{
					Destroy(actor.ShieldEffect);
				}
				actor.ShieldEffect = effect;
			}
		}

		private Skill GetSkill()
		{
			if (actorSkill.CurrentSkillEffect == null || actorSkill.CurrentSkillEffect.GetComponent<SkillParams>() == null)
			{
				return null;
			}

			return actorSkill.CurrentSkillEffect.GetComponent<SkillParams>().Skill;
		}

		IEnumerator FlipSkillEffect(GameObject effect, bool isFacingLeft)
		{
			// For the configured number of frames after spawning, the effect is re-oriented
			// whenever the actor turns.
			for (int i = 0 ; i < Singleton<BattleConfig>.Instance.FlipOnFirstAttackFrame ; i++)
			{
				yield return Waits.Wait;
				if (effect == null)
				{
					yield break;
				}

				if (isFacingLeft != IsFacingLeft())
				{
					isFacingLeft = IsFacingLeft();
					if (isFacingLeft)
					{
						effect.transform.rotation = Quaternion.Euler(new Vector3(0, 180.0f, 0));
						effect.transform.localScale = new Vector3(1, 1, -1);
					}
					else
					{
						effect.transform.rotation = Quaternion.identity;
						effect.transform.localScale = Vector3.one;
					}
				}
			}
		}

		IEnumerator StopEffectWhenCharging(GameObject effect)
		{
			// Effects without an Animation are left alone. Otherwise the clip speed is frozen
			// while charging and restored afterwards.
			var anim = effect.GetComponent<Animation>();
			if (anim == null)
			{
				yield break;
			}

			var oldSpeed = 1f;
			while (effect != null)
			{
				if (actor.IsCharging)
				{
					oldSpeed = anim[anim.clip.name].speed;
					anim[anim.clip.name].speed = 0f;

					while (effect != null && actor.IsCharging)
					{
						yield return Waits.Wait;
					}

					if (effect != null)
					{
						anim[anim.clip.name].speed = oldSpeed;
					}
				}
				yield return Waits.Wait;
			}
		}

		private SkillEffectParams GetSkillEffectParams(string args)
		{
			// Arguments are "name,place,stopWhenCharging,remain" plus an optional parent name,
			// read only when exactly 5 values are given. A completed charge appends "_c", and
			// GetEffect falls back to the plain name.
			var argsArray = args.GetArgs();
			var effectParams = new SkillEffectParams()
			{
				effectName = argsArray[0],
				place = argsArray[1].ToInt32(),
				isStopWhenCharging = argsArray[2].ToInt32(),
				isRemain = argsArray[3].ToInt32()
			};
			if (actor.IsChargeComplete)
			{
				effectParams.effectName += "_c";
			}

			if (argsArray.Length == 5)
			{
				effectParams.parentName = argsArray[4];
			}
			return effectParams;
		}

		private SkillEffectParams GetSizingSkillEffectParams(string args)
		{
			// The fifth argument is the type used after sizing. The parent name is read only when
			// exactly 6 values are given.
			var argsArray = args.GetArgs();
			var effectParams = new SkillEffectParams()
			{
				effectName = argsArray[0],
				place = argsArray[1].ToInt32(),
				isStopWhenCharging = argsArray[2].ToInt32(),
				isRemain = argsArray[3].ToInt32(),
				skillType = (SkillEffectType)argsArray[4].ToInt32()
			};
			if (actor.IsChargeComplete)
			{
				effectParams.effectName += "_c";
			}

			if (argsArray.Length == 6)
			{
				effectParams.parentName = argsArray[5];
			}
			return effectParams;
		}

		private SkillEffectParams GetAuraSkillEffectParams(string args)
		{
			// Arguments add the interval, the pulse count and the collider child name. There is no
			// parent name.
			var argsArray = args.GetArgs();
			var effectParams = new SkillEffectParams()
			{
				effectName = argsArray[0],
				place = argsArray[1].ToInt32(),
				isStopWhenCharging = argsArray[2].ToInt32(),
				isRemain = argsArray[3].ToInt32(),
				interval = argsArray[4].ToInt32(),
				auraCount = argsArray[5].ToInt32(),
				colliderName = argsArray[6]
			};
			if (actor.IsChargeComplete)
			{
				effectParams.effectName += "_c";
			}

			return effectParams;
		}

		// ランダムポイントなど、全指定とも違うエフェクト用の指定 設置の再生3番とワンセット
		private SkillEffectParams GetRandomPointSkillEffectParams(string args)
		{
			// Arguments are "name,place,count,remain,minX,maxX", with an optional minY and maxY.
			var argsArray = args.GetArgs();
			var effectParams = new SkillEffectParams()
			{
				effectName = argsArray[0],
				place = argsArray[1].ToInt32(),
				effectNum = argsArray[2].ToInt32(),
				isRemain = argsArray[3].ToInt32(),
				randomMin = argsArray[4].ToSingle(),
				randomMax = argsArray[5].ToSingle()
			};
			if (argsArray.Length > 6)
			{
				effectParams.randomMin_y = argsArray[6].ToSingle();
			}
			if (argsArray.Length > 7)
			{
				effectParams.randomMax_y = argsArray[7].ToSingle();
			}
			if (actor.IsChargeComplete)
			{
				effectParams.effectName += "_c";
			}

			return effectParams;
		}

		private SkillEffectParams GetRandomTargetSkillEffectParams(string args)
		{
			var argsArray = args.GetArgs();
			// Arguments are "name,typeIndex,place,remain,stopWhenCharging,count", with an optional
			// parent name. The type is typeIndex + 14, and a place of 0 becomes 1.
			var effectParams = new SkillEffectParams()
			{
				effectName = argsArray[0],
				// RandomTargetの値はSkillEffectTypeの偶数番目に対応
				skillType = (SkillEffectType)(argsArray[1].ToInt32() + 14),
				// randomMin_y の代用, Tsuiju-1.0を元に52はplace:1, 53はplace:2
				place = argsArray[2].ToInt32() == 0 ? 1 : argsArray[2].ToInt32(),
				isRemain = argsArray[3].ToInt32(),
				isStopWhenCharging = argsArray[4].ToInt32(),
				effectNum = argsArray[5].ToInt32()
			};
			if (actor.IsChargeComplete)
			{
				effectParams.effectName += "_c";
			}

			if (argsArray.Length == 7)
			{
				effectParams.parentName = argsArray[6];
			}
			return effectParams;
		}

		private GameObject GetEffect(string effectName, int targetViewID)
		{
			if (actorSkill.CurrentSkillEffect == null)
			{
				return null;
			}

			// Only direct children of the current skill effect are searched. The "_c" fallback
			// uses Replace, which removes every "_c" in the name, not just the suffix.
			var effectTransform = actorSkill.CurrentSkillEffect.transform.FindChild(effectName);
			if (effectTransform == null)
			{
				if (effectName.Right(2) == "_c")
				{
					//_cが指定されているが、子に指定されたエフェクトが存在しない場合は_cを消して再度取得する
					return GetEffect(effectName.Replace("_c", string.Empty), targetViewID);
				}
				return null;
			}
			if (targetViewID != 0)
			{
				// With a target view ID, an activated copy is returned, so several targets each
				// get their own copy. Without one, the child itself is returned. Once that child
				// is detached, a later lookup by the same name no longer finds it.
				var copiedEffect = (GameObject)Instantiate(effectTransform.gameObject);
				copiedEffect.transform.parent = effectTransform.transform.parent;
				copiedEffect.transform.position = effectTransform.transform.position;
				copiedEffect.transform.localScale = effectTransform.gameObject.transform.localScale;
				copiedEffect.SetActive(true);

				var se = copiedEffect.GetComponent<SoundEventController>();
				if (se != null)
				{
					se.SetActor(actor, false);
				}

				return copiedEffect;
			}
			else
			{
				effectTransform.gameObject.SetActive(true);

				var se = effectTransform.gameObject.GetComponent<SoundEventController>();
				if (se != null)
				{
					se.SetActor(actor, false);
				}

				return effectTransform.gameObject;
			}
		}

		private GameObject GetEffectClone(string effectName)
		{
			if (actorSkill.CurrentSkillEffect == null)
			{
				return null;
			}

			var effectTransform = actorSkill.CurrentSkillEffect.transform.FindChild(effectName);
			if (effectTransform == null)
			{
				if (effectName.Right(2) == "_c")
				{
					//_cが指定されているが、子に指定されたエフェクトが存在しない場合は_cを消して再度取得する
					return GetEffectClone(effectName.Replace("_c", string.Empty));
				}
				return null;
			}

			// A clone is always made and placed under the root with the original's local
			// transform, so the original child stays available for later lookups.
			var copiedEffect = (GameObject)Instantiate(effectTransform.gameObject, effectTransform.position, effectTransform.rotation);
			copiedEffect.SetActive(true);
			copiedEffect.transform.parent = actorSkill.CurrentSkillEffect.transform;
			copiedEffect.transform.localScale = effectTransform.gameObject.transform.localScale;
			copiedEffect.transform.localPosition = effectTransform.gameObject.transform.localPosition;

			var se = copiedEffect.GetComponent<SoundEventController>();
			if (se != null)
			{
				se.SetActor(actor, false);
			}

			return copiedEffect;
		}

		public void ClearEffect(GameObject effect = null)
		{
			// A null argument destroys every tracked effect from every skill. Otherwise only the
			// effects of that root are destroyed.
			if (effect == null)
			{
				foreach (var list in SkillEffects.Values)
				{
					for (int i = 0 ; i < list.Count ; i++)
					{
						if (list[i] != null)
						{
							Destroy(list[i]);
						}
					}
				}
				SkillEffects.Clear();
			}
			else if (SkillEffects.ContainsKey(effect))
			{
				foreach (var skillEffect in SkillEffects[effect])
				{
					if (skillEffect != null)
					{
						Destroy(skillEffect);
					}
				}
				SkillEffects[effect].Clear();
				SkillEffects.Remove(effect);
			}
		}

		private IEnumerator DestroyEffect(GameObject effect)
		{
			// An effect without an Animation is destroyed at once. Otherwise it lives while its
			// clip plays.
			var anim = effect.GetComponent<Animation>();
			if (anim == null)
			{
				// アニメーションが無い場合はそのまま消す.
				Destroy(effect);
				yield break;
			}
			while (effect != null && anim.isPlaying)
			{
				// Enters StopAnimation whenever hitstop or charging is active. StopAnimation
				// returns at once unless hitstop is on and charging is off.
				if (actor.IsHitstopping || actor.IsCharging)
				{
					// ヒットストップだったら特別処理.
					yield return StartCoroutine(StopAnimation(anim));
				}

				// ウルトゲージ吸収移動中などはスキルエフェクトの破棄を待機する
				while (Singleton<BattleEffectManager>.Instance.IsStopSettiEffect(effect) && PhotonSingleton<BattleManager>.Instance.InUlt)
				{
					// During an ult, effects the manager marks as stopped are kept alive until the
					// ult ends.
					yield return Waits.Wait;
				}

				yield return Waits.Wait;
			}
			// The effect is unregistered from the manager before it is destroyed.
			Singleton<BattleEffectManager>.Instance.RemoveSettiEffect(effect);
			Destroy(effect);
		}

		// 通常のスキルエフェクト処理に変更
		float GetDistance(float distance)
		{
			// Returns its input unchanged.
			return distance;
		}

		float GetMoveFrame(float frame)
		{
			// Rage or move speed boost is checked before Freeze, so it wins when both apply. For
			// example, 31 frames become 20 under Rage and 60 under Freeze.
			if (actor.Status.State == State.Rage || actor.Status.HasStatusChange(StatusChanges.MoveSpeedBoost))
			{
				return (frame - 1) / 1.5f;
			}
			if (actor.Status.HasStatusAilment(StatusAilment.Freeze))
			{
				return (frame - 1) / 0.5f;
			}
			return frame;
		}

		float GetFrame(float frame)
		{
			// Same speed rules as GetMoveFrame without the minus one. For example, 30 frames
			// become 20 under Rage or move speed boost and 60 under Freeze.
			if (actor.Status.State == State.Rage || actor.Status.HasStatusChange(StatusChanges.MoveSpeedBoost))
			{
				return frame / 1.5f;
			}
			if (actor.Status.HasStatusAilment(StatusAilment.Freeze))
			{
				return frame / 0.5f;
			}
			return frame;
		}

		void SetEffectAnimationSpeed(GameObject effect)
		{
			// Animation speed changes only under Rage, Freeze or move speed boost. Every clip
			// state gets 1.5 or 0.5, with Rage or boost taking priority.
			if (actor.Status.State != State.Rage && !actor.Status.HasStatusAilment(StatusAilment.Freeze) && !actor.Status.HasStatusChange(StatusChanges.MoveSpeedBoost))
			{
				return;
			}

			var anim = effect.GetComponent<Animation>();
			if (anim == null)
			{
				return;
			}

			foreach (AnimationState state in anim)
			{
				if (actor.Status.State == State.Rage || actor.Status.HasStatusChange(StatusChanges.MoveSpeedBoost))
				{
					state.speed = 1.5f;
				}
				else if (actor.Status.HasStatusAilment(StatusAilment.Freeze))
				{
					state.speed = 0.5f;
				}
			}
		}

		// 未使用
		private IEnumerator DestroyEffect(GameObject effect, int time)
		{
			for (int i = 0 ; i < time ; i++)
			{
				yield return Waits.Wait;
			}
			Destroy(effect);
		}

		// ヒットストップ処理コルーチン.
		private IEnumerator StopAnimation(Animation anim)
		{
			// Freezes the clip while hitstop or charging lasts. Afterwards it restores the speed
			// that matches the actor's current status: 1.5, 0.5 or 1.
			if (!actor.IsHitstopping || actor.IsCharging)
			{
				yield break;
			}

			if (anim != null)
			{
				anim[anim.clip.name].speed = 0f;
			}
			while (actor.IsHitstopping || actor.IsCharging)
			{
				yield return Waits.Wait;
			}
			if (anim != null)
			{
				if (actor.Status.State == State.Rage || actor.Status.HasStatusChange(StatusChanges.MoveSpeedBoost))
				{
					anim[anim.clip.name].speed = 1.5f;
				}
				else if (actor.Status.HasStatusAilment(StatusAilment.Freeze))
				{
					anim[anim.clip.name].speed = 0.5f;
				}
				else
				{
					anim[anim.clip.name].speed = 1f;
				}
			}

		}
		#endregion
	}
}
