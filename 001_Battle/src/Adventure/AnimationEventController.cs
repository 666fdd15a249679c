/*
 * Moves, turns, tints and spawns skill effects for the character object that is this object's
 * parent, through public entry points that each take at most one string, integer or float
 * argument. String arguments are split with GetArgs and read by position. Awake sets CtrlChara
 * from the parent, and almost every path reads it. Movement work runs in coroutines that advance
 * the parent's transform once per Waits.Wait and pause while CtrlChara.isCharge is set; most
 * position writes sit between GetPrevShadowPos and SetShadowPos unless isFixingShadow is set.
 * Effect entry points look up a named child template, activate or copy it and detach it. They then
 * orient it by this object's facing, pick a target from the scene's mini-character and enemy
 * dictionaries, and pass it to tracking, collider and destroy coroutines. Spawned effects are
 * recorded in SkillEffects, and derive rules are kept in deriveEffects.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

using Battle;

namespace Adventure {
	/// <summary>
	/// Sits on a child of the character object. Facing is read from and written to this child's
	/// local rotation and scale, not the parent's, while positions are written to the parent
	/// through CtrlChara.
	/// </summary>
	public class AnimationEventController : MonoBehaviourCustom {
		/// <summary>
		/// Easing signature. Every caller passes the step index, a start of 0, the total change and
		/// the total step count, and treats the result as the total offset reached so far, not as a
		/// per-step increment.
		/// </summary>
		private delegate Double Ease (Double t, Double b, Double c, Double d);

		/// <summary>
		/// Controller found on the parent in Awake. It stays null when the parent has none, and the
		/// public move, teleport and air entry points then return without doing anything.
		/// </summary>
		private AdventureMiniCharaController CtrlChara = null;
		/// <summary>
		/// Easing chosen by the most recent public move call. Each coroutine receives it as a
		/// parameter, so a later call that replaces this field does not change the curve of a move
		/// that is already running.
		/// </summary>
		private Ease ease = null;
		/// <summary>
		/// Currently tracked height-hold coroutine from Air or AirOnTime. Only one is tracked at a
		/// time, and StopAir and the Air entry points stop it through this reference.
		/// </summary>
		private IEnumerator airCoroutine = null;
		/// <summary>
		/// Height argument of the latest Air or AirOnTime call. A call that repeats this value
		/// while a hold is still tracked returns early, so animations can fire the same event every
		/// cycle without restarting the hold.
		/// </summary>
		private float oldStayPoint = 0.0f;

		/// <summary>
		/// True from the moment a warp coroutine finds a target until its last step. It is set back
		/// to false when there is no target.
		/// </summary>
		private bool isWarping = false;

		/// <summary>
		/// The one MoveTarget* coroutine allowed to run. Every MoveTarget* entry stops it before
		/// starting a replacement, so target approaches never overlap.
		/// </summary>
		private IEnumerator moveTargetCoroutine = null;
		/// <summary>
		/// Picks the axes MoveTargetCoroutine moves on and whether it turns. The NoneFlip variants
		/// skip the turn at the start and the per-step turning. Y moves only vertically and does no
		/// per-step turning, but it can still turn at the start.
		/// </summary>
		private enum MoveTargetType {
			Normal = 0,
			NoneFlip,
			X,
			XNoneFlip,
			Y,
		}

		/// <summary>
		/// Latest fade started by ChangeColor or ResetColor.
		/// </summary>
		private IEnumerator changeColorCoroutine = null;

		/// <summary>
		/// Turret component of the trap placed most recently by EffectRangerJob. TrapStartUp,
		/// GetTrapPosition and ChangeDecoyAnimation act on it, and they do nothing or return
		/// Vector3.zero while it is null.
		/// </summary>
		private TurretObjController CtrlTurret = null;

		/// <summary>
		/// Each of the four lists holds the inner move coroutines that are currently running for
		/// one kind of move. The wrapper coroutine adds an entry before it starts the move and
		/// removes that entry when the move ends.
		/// </summary>
		private List<IEnumerator> moveHorizontalCoroutines = new List<IEnumerator>();
		private List<IEnumerator> moveAxisCoroutines = new List<IEnumerator>();
		/// <summary>
		/// MovePointX and MovePointXReverse both record their moves in this one list.
		/// </summary>
		private List<IEnumerator> movePointXCoroutines = new List<IEnumerator>();
		private List<IEnumerator> movePointYCoroutines = new List<IEnumerator>();

		/// <summary>
		/// Pending arbitrary branch request. ArbitraryBranchAnimation_Yoyaku sets its BranchID, and
		/// InitArbitraryBranchAnimation branches only while that BranchID is non-zero, then resets
		/// it.
		/// </summary>
		public BranchAnim ArbitraryBranchAnimaData = new BranchAnim();

		/// <summary>
		/// Spawned effects grouped by the CtrlChara.CurrentSkillEffect that was current when they
		/// were spawned. Only effects whose isRemain is 0 are added, which lets ClearEffect destroy
		/// them early, either one group at a time or all at once.
		/// </summary>
		public Dictionary<GameObject, List<GameObject>> SkillEffects = new Dictionary<GameObject, List<GameObject>>();

		/// <summary>
		/// Mid-grey target used by ResetColor. CurrentColor starts at the same value, so the first
		/// fade begins from this color.
		/// </summary>
		private Color defaultColor = new Color(0.5f, 0.5f, 0.5f, 1.0f);
		/// <summary>
		/// Color most recently passed to CtrlChara.SetAnimaEventColor. Each fade starts from this
		/// value, so a fade that follows an interrupted one continues from the partly blended color
		/// and does not jump.
		/// </summary>
		public Color CurrentColor = new Color(0.5f, 0.5f, 0.5f, 1.0f);

		/// <summary>
		/// Derive-effect rules keyed by skill id and filled by Effect_Derive. When GetDeriveEffect
		/// returns a rule for the current skill, Sync and Point spread the effect over the ally or
		/// enemy list in place of their usual placement.
		/// </summary>
		private Dictionary<int, List<DeriveEffect>> deriveEffects = new Dictionary<int, List<DeriveEffect>> ();

		private void Awake() {
			// transform.parent is dereferenced here, so this object must have a parent.
			CtrlChara = this.transform.parent.GetComponent<AdventureMiniCharaController>();

			// Makes sure this object carries a SoundEventController. When CtrlChara is null,
			// GetEffect reads the skill id from this component.
			var SoundComponent = this.GetComponent<SoundEventController>();
			if (SoundComponent == null) {
				SoundComponent = this.gameObject.AddComponent<SoundEventController>();
			}
		}

		#region 移動・位置
		// キャラ位置を水平に移動する(移動距離, 直線移動)
		public void MoveHorizontal_Linear(string args) {
			this._DebugMove("MoveHorizontal_Linear");

			// The Linear, EaseIn and EaseOut variants differ only in the easing function they
			// store and pass on.
			this.ease = new Ease(Easing.Linear);
			// The wrapper records the inner coroutine in moveHorizontalCoroutines for as long as
			// it runs.
			this.StartCoroutine(this.MoveHorizontal(args, this.ease));
		}

		// キャラ位置を水平に移動する(移動距離, 緩急移動)
		public void MoveHorizontal_EaseIn(string args) {
			this._DebugMove("MoveHorizontal_EaseIn");

			this.ease = new Ease(Easing.CircEaseIn);
			this.StartCoroutine(this.MoveHorizontal(args, this.ease));
		}

		// キャラ位置を水平に移動する(移動距離, 緩急移動)
		public void MoveHorizontal_EaseOut(string args) {
			this._DebugMove("MoveHorizontal_EaseOut");

			this.ease = new Ease(Easing.CircEaseOut);
			this.StartCoroutine(this.MoveHorizontal(args, this.ease));
		}

		// キャラ位置を水平に移動する(移動距離)
		public void Step(string args) {
			this._DebugMove("Step");

			this.ease = new Ease(Easing.Linear);
			// The step flag makes the wrapper run StepCoroutine. That coroutine scales the
			// distance by agility and takes its step count from GetFrame, not GetMoveFrame.
			this.StartCoroutine(this.MoveHorizontal(args, this.ease, true));
		}

		// キャラ位置を水平に移動する
		private IEnumerator MoveHorizontal(string args, Ease ease, bool isStep = false) {
			IEnumerator moveHorizontalCoroutine;
			if (isStep) {
				moveHorizontalCoroutine = this.StepCoroutine(args, ease);
			} else {
				moveHorizontalCoroutine = this.MoveHorizontalCoroutine(args, ease);
			}

			this.moveHorizontalCoroutines.Add(moveHorizontalCoroutine);

			// Yielding the started coroutine makes the wrapper resume only after the inner move
			// has finished, so the removal below follows the end of the move.
			yield return this.StartCoroutine(moveHorizontalCoroutine);

			if (this.moveHorizontalCoroutines.Contains(moveHorizontalCoroutine) == true) {
				this.moveHorizontalCoroutines.Remove(moveHorizontalCoroutine);
			}
		}

		/// <summary>
		/// キャラ位置を水平に移動する
		/// </summary>
		/// <param name="args">[0]:移動距離 [1]:移動時間</param>
		/// <returns></returns>
		private IEnumerator MoveHorizontalCoroutine(String args, Ease ease) {
			// Nothing moves unless the character exists and its isMoveAnimKey flag is set.
			if (CtrlChara == null || !CtrlChara.isMoveAnimKey) {
				yield break;
			}

			var slicedArgs = args.GetArgs();

			// The first argument is scaled by 0.01, so an argument of 150 becomes 1.5 world units.
			// GetDistance returns its input unchanged.
			float distance = this.GetDistance(slicedArgs[0].ToSingle() * 0.01f);
			// GetMoveFrame adjusts the step count for rage and freeze. An argument of 31 becomes
			// (31 - 1) / 1.5 = 20 steps under rage and (31 - 1) / 0.5 = 60 steps under freeze.
			float frame = this.GetMoveFrame(slicedArgs[1].ToSingle());

			// Distances are written for a character facing right, so facing left mirrors them.
			if (this.IsFacingLeft()) {
				distance *= -1;
			}

			// prevDiff holds the offset already applied, and each step adds only diff minus
			// prevDiff. If the ease returns 0.2 and then 0.5, the character moves 0.2 and then
			// 0.3, and any movement made by other code between steps is kept.
			float prevDiff = 0.0f;
			float diff = 0.0f;

			var t = 0.0f;
			// Steps run for t = 0 up to frame - 1. A fractional count such as 20.5 gives 21 steps,
			// and a count of zero or less gives none.
			while (t < frame) {

				// While charging, StopMovement pins the character in place and t does not advance,
				// so the move resumes at the same point on the curve once isCharge clears.
				while (CtrlChara.isCharge) {
					yield return StartCoroutine(this.StopMovement());
				}

				// The wait comes before the move, so the first offset is applied one wait after
				// the event fires.
				yield return Waits.Wait;

				var pos = CtrlChara.transform.position;
				diff = ((float)ease(t, 0.0, distance, frame));

				pos.x += diff - prevDiff;
				prevDiff = diff;

				// The shadow calls wrap the position write unless isFixingShadow is set; in that
				// case only the transform changes.
				if (CtrlChara.isFixingShadow == false) {
					CtrlChara.GetPrevShadowPos();
					CtrlChara.transform.position = pos;
					CtrlChara.SetShadowPos();
				} else {
					CtrlChara.transform.position = pos;
				}

				t++;
			}
		}

		/// <summary>
		/// キャラ位置を水平に移動する
		/// </summary>
		/// <param name="args">[0]:移動距離 [1]:移動時間</param>
		/// <returns></returns>
		private IEnumerator StepCoroutine(String args, Ease ease) {
			if (CtrlChara == null || !CtrlChara.isMoveAnimKey) {
				yield break;
			}

			var slicedArgs = args.GetArgs();

			// The distance scales with agility relative to 600. At agility 900, an argument of 100
			// gives 100 * 0.01 * 1.5 = 1.5 units, and agility 300 halves the authored step.
			float distance = this.GetDistance(slicedArgs[0].ToSingle() * 0.01f * (CtrlChara.GetAgi() / 600.0f));
			// GetFrame divides without subtracting 1, so 30 steps become 20 under rage and 60
			// under freeze.
			float frame = this.GetFrame(slicedArgs[1].ToSingle());

			if (this.IsFacingLeft()) {
				distance *= -1;
			}

			float prevDiff = 0.0f;
			float diff = 0.0f;

			var t = 0.0f;
			while (t < frame) {

				while (CtrlChara.isCharge) {
					yield return StartCoroutine(this.StopMovement());
				}
				yield return Waits.Wait;

				var pos = CtrlChara.transform.position;
				diff = ((float)ease(t, 0.0, distance, frame));

				pos.x += diff - prevDiff;
				prevDiff = diff;
				// This write is not wrapped in GetPrevShadowPos and SetShadowPos, whatever
				// isFixingShadow holds.
				CtrlChara.transform.position = pos;
				t++;
			}
		}

		/// <summary>
		/// Captures the position once on entry, then writes it back after every wait while isCharge
		/// stays set, which cancels any movement applied to the character during the charge. If
		/// isCharge is already clear, the coroutine ends without waiting.
		/// </summary>
		private IEnumerator StopMovement() {
			// 現在位置固定
			var nowPos = CtrlChara.transform.position;

			while (CtrlChara.isCharge) {
				yield return Waits.Wait;

				// 移動をキャンセル
				if (CtrlChara.isFixingShadow == false) {
					CtrlChara.GetPrevShadowPos();
					CtrlChara.transform.position = nowPos;
					CtrlChara.SetShadowPos();
				} else {
					CtrlChara.transform.position = nowPos;
				}
			}
		}

		// キャラ位置を垂直に移動する(移動距離, 直線移動)
		public void MoveAxis_Linear(string args) {
			this._DebugMove("MoveAxis_Linear");

			this.ease = new Ease(Easing.Linear);
			this.StartCoroutine(this.MoveAxis(args, this.ease));
		}

		// キャラ位置を垂直に移動する(移動距離, 緩急移動)
		public void MoveAxis_EaseIn(string args) {
			this._DebugMove("MoveAxis_EaseIn");

			this.ease = new Ease(Easing.CircEaseIn);
			this.StartCoroutine(this.MoveAxis(args, this.ease));
		}

		// キャラ位置を垂直に移動する(移動距離, 緩急移動)
		public void MoveAxis_EaseOut(string args) {
			this._DebugMove("MoveAxis_EaseOut");

			this.ease = new Ease(Easing.CircEaseOut);
			this.StartCoroutine(this.MoveAxis(args, this.ease));
		}

		// キャラ位置を垂直に移動する
		private IEnumerator MoveAxis(string args, Ease ease) {
			IEnumerator moveAxisCoroutine = this.MoveAxisCoroutine(args, ease);

			this.moveAxisCoroutines.Add(moveAxisCoroutine);

			yield return this.StartCoroutine(moveAxisCoroutine);

			if (this.moveAxisCoroutines.Contains(moveAxisCoroutine) == true) {
				this.moveAxisCoroutines.Remove(moveAxisCoroutine);
			}
		}

		/// <summary>
		/// キャラ位置を垂直に移動する
		/// </summary>
		/// <param name="args">[0]:移動距離 [1]:移動時間</param>
		/// <returns></returns>
		private IEnumerator MoveAxisCoroutine(String args, Ease ease) {
			// Vertical counterpart of the horizontal move. Facing does not mirror it, so a
			// positive argument always raises the character.
			if (CtrlChara == null || !CtrlChara.isMoveAnimKey) {
				yield break;
			}

			var slicedArgs = args.GetArgs();

			float distance = this.GetDistance(slicedArgs[0].ToSingle() * 0.01f);
			// GetFrame, not GetMoveFrame, sets the step count here.
			float frame = this.GetFrame(slicedArgs[1].ToSingle());

			float prevDiff = 0.0f;
			float diff = 0.0f;

			var t = 0.0f;
			// The condition uses <=, so this runs frame + 1 steps, and its last step evaluates the
			// ease at t = frame. The move comes before the wait, so the first write happens during
			// the event call itself.
			while (t <= frame) {
				while (CtrlChara.isCharge) {
					yield return StartCoroutine(this.StopMovement());
				}

				var pos = CtrlChara.transform.position;
				diff = ((float)ease(t, 0.0, distance, frame));

				pos.y += diff - prevDiff;
				prevDiff = diff;
				if (CtrlChara.isFixingShadow == false) {
					CtrlChara.GetPrevShadowPos();
					CtrlChara.transform.position = pos;
					CtrlChara.SetShadowPos();
				} else {
					CtrlChara.transform.position = pos;
				}
				yield return Waits.Wait;
				t++;
			}
		}

		// キャラ座標を指定値まで移動する(移動時間, 直線移動)
		public void MovePointX_Linear(string args) {
			this._DebugMove("MovePointX_Linear");

			this.ease = new Ease(Easing.Linear);
			this.StartCoroutine(this.MovePointX(args, this.ease));
		}

		// キャラ座標を指定値まで移動する(移動時間, 緩急移動)
		public void MovePointX_EaseIn(string args) {
			this._DebugMove("MovePointX_EaseIn");

			this.ease = new Ease(Easing.CircEaseIn);
			this.StartCoroutine(this.MovePointX(args, this.ease));
		}

		// キャラ座標を指定値まで移動する(移動時間, 緩急移動)
		public void MovePointX_EaseOut(string args) {
			this._DebugMove("MovePointX_EaseOut");

			this.ease = new Ease(Easing.CircEaseOut);
			this.StartCoroutine(this.MovePointX(args, this.ease));
		}

		// キャラ座標を指定値まで移動する
		private IEnumerator MovePointX(string args, Ease ease) {
			IEnumerator movePointXCoroutine = this.MovePointXCoroutine(args, ease);

			this.movePointXCoroutines.Add(movePointXCoroutine);

			yield return this.StartCoroutine(movePointXCoroutine);

			if (this.movePointXCoroutines.Contains(movePointXCoroutine) == true) {
				this.movePointXCoroutines.Remove(movePointXCoroutine);
			}
		}

		/// <summary>
		/// キャラ座標を指定値まで移動する
		/// </summary>
		/// <param name="args">[0] : 指定x座標 [1]:移動時間</param>
		/// <returns></returns>
		private IEnumerator MovePointXCoroutine(String args, Ease ease) {
			if (CtrlChara == null || !CtrlChara.isMoveAnimKey) {
				yield break;
			}

			var slicedArgs = args.GetArgs();

			// The goal is CtrlChara.MovePointX, read once at the start in local coordinates. The
			// second argument sets the step count.
			float goalX = CtrlChara.MovePointX;
			float startX = CtrlChara.transform.localPosition.x;
			float frame = this.GetFrame(slicedArgs[1].ToSingle());

			float prevDiff = 0.0f;
			float diff = 0.0f;

			var t = 0.0f;
			// Runs frame + 1 steps and pauses on charge like the other moves, with one wait before
			// each step.
			while (t <= frame) {
				while (CtrlChara.isCharge) {
					yield return StartCoroutine(this.StopMovement());
				}

				yield return Waits.Wait;

				var pos = CtrlChara.transform.localPosition;
				// The ease goes from 0 to the gap between the start x and goalX, applied on top of
				// the current local x. The snap after the loop then forces the exact local x of goalX.
				diff = ((float)ease(t, 0.0, goalX - startX, frame));

				pos.x += diff - prevDiff;
				prevDiff = diff;
				if (CtrlChara.isFixingShadow == false) {
					CtrlChara.GetPrevShadowPos();
					CtrlChara.transform.localPosition = pos;
					CtrlChara.SetShadowPos();
				} else {
					CtrlChara.transform.localPosition = pos;
				}
				t++;
			}

			// The snap also runs when the loop made no steps, for example with a negative step
			// count, so the character still ends exactly at goalX.
			if (CtrlChara.isFixingShadow == false) {
				CtrlChara.GetPrevShadowPos();
				CtrlChara.transform.localPosition = new Vector3(goalX, CtrlChara.transform.localPosition.y, CtrlChara.transform.localPosition.z);
				CtrlChara.SetShadowPos();
			} else {
				CtrlChara.transform.localPosition = new Vector3(goalX, CtrlChara.transform.localPosition.y, CtrlChara.transform.localPosition.z);
			}
		}

		// キャラ座標を指定値まで移動する - 向きを考慮して逆移動(移動時間, 直線移動)
		public void MovePointXReverse_Linear(string args) {
			this._DebugMove("MovePointXReverse_Linear");

			this.ease = new Ease(Easing.Linear);
			this.StartCoroutine(this.MovePointXReverse(args, this.ease));
		}

		// キャラ座標を指定値まで移動する - 向きを考慮して逆移動(移動時間, 緩急移動)
		public void MovePointXReverse_EaseIn(string args) {
			this._DebugMove("MovePointXReverse_EaseIn");

			this.ease = new Ease(Easing.CircEaseIn);
			this.StartCoroutine(this.MovePointXReverse(args, this.ease));
		}

		// キャラ座標を指定値まで移動する - 向きを考慮して逆移動(移動時間, 緩急移動)
		public void MovePointXReverse_EaseOut(string args) {
			this._DebugMove("MovePointXReverse_EaseOut");

			this.ease = new Ease(Easing.CircEaseOut);
			this.StartCoroutine(this.MovePointXReverse(args, this.ease));
		}

		// キャラ座標を指定値まで移動する - 向きを考慮して逆移動
		private IEnumerator MovePointXReverse(string args, Ease ease) {
			IEnumerator movePointXReverseCoroutine = this.MovePointXReverseCoroutine(args, ease);

			this.movePointXCoroutines.Add(movePointXReverseCoroutine);

			yield return this.StartCoroutine(movePointXReverseCoroutine);

			if (this.movePointXCoroutines.Contains(movePointXReverseCoroutine) == true) {
				this.movePointXCoroutines.Remove(movePointXReverseCoroutine);
			}
		}

		/// <summary>
		/// キャラ座標を指定値まで移動する - 向きを考慮して逆移動
		/// </summary>
		/// <param name="args">[0] : 指定x座標 [1] : 移動時間</param>
		/// <returns></returns>
		private IEnumerator MovePointXReverseCoroutine(String args, Ease ease) {
			if (CtrlChara == null || !CtrlChara.isMoveAnimKey) {
				yield break;
			}

			var slicedArgs = args.GetArgs();

			// Here MovePointX acts as a distance relative to the current local x, not as an
			// absolute goal. It is mirrored when the character faces left.
			float goalX = CtrlChara.MovePointX;
			float frame = this.GetFrame(slicedArgs[1].ToSingle());

			if (this.IsFacingLeft()) {
				goalX *= -1;
			}

			float prevDiff = 0.0f;
			float diff = 0.0f;

			var t = 0.0f;
			// Unlike the other MovePoint moves, this loop does not pause for charging, and no snap
			// follows it.
			while (t <= frame) {
				yield return Waits.Wait;

				var pos = CtrlChara.transform.localPosition;
				diff = ((float)ease(t, 0.0, goalX, frame));

				pos.x += diff - prevDiff;
				prevDiff = diff;
				if (CtrlChara.isFixingShadow == false) {
					CtrlChara.GetPrevShadowPos();
					CtrlChara.transform.localPosition = pos;
					CtrlChara.SetShadowPos();
				} else {
					CtrlChara.transform.localPosition = pos;
				}
				t++;
			}
		}

		// キャラ座標を指定値まで移動する(移動時間, 直線移動)
		public void MovePointY_Linear(string args) {
			this._DebugMove("MovePointY_Linear");

			this.ease = new Ease(Easing.Linear);
			this.StartCoroutine(this.MovePointY(args, this.ease));
		}

		// キャラ座標を指定値まで移動する(移動時間, 緩急移動)
		public void MovePointY_EaseIn(string args) {
			this._DebugMove("MovePointY_EaseIn");

			this.ease = new Ease(Easing.CircEaseIn);
			this.StartCoroutine(this.MovePointY(args, this.ease));
		}

		// キャラ座標を指定値まで移動する(移動時間, 緩急移動)
		public void MovePointY_EaseOut(string args) {
			this._DebugMove("MovePointY_EaseOut");

			this.ease = new Ease(Easing.CircEaseOut);
			this.StartCoroutine(this.MovePointY(args, this.ease));
		}

		// キャラ座標を指定値まで移動する
		private IEnumerator MovePointY(string args, Ease ease) {
			IEnumerator movePointYCoroutine = this.MovePointYCoroutine(args, ease);

			this.movePointYCoroutines.Add(movePointYCoroutine);

			yield return this.StartCoroutine(movePointYCoroutine);

			if (this.movePointYCoroutines.Contains(movePointYCoroutine) == true) {
				this.movePointYCoroutines.Remove(movePointYCoroutine);
			}
		}

		/// <summary>
		/// キャラ座標を指定値まで移動する
		/// </summary>
		/// <param name="args">[0] : 指定x座標 [1]:移動時間</param>
		/// <returns></returns>
		private IEnumerator MovePointYCoroutine(String args, Ease ease) {
			if (CtrlChara == null || !CtrlChara.isMoveAnimKey) {
				yield break;
			}

			// 原点の座標を計測
			var orgPos = CtrlChara.transform.localPosition;
			var changeOriginPos = new Vector3(CtrlChara.transform.localPosition.x, CtrlChara.MovePointY, CtrlChara.transform.localPosition.z);
			CtrlChara.transform.localPosition = changeOriginPos;
			float originY = CtrlChara.transform.position.y;
			CtrlChara.transform.localPosition = orgPos;

			var slicedArgs = args.GetArgs();
			// goalY is the world gap from the current height up to the origin height, plus args[0]
			// * 0.01. With an origin world y of 2.0, a current world y of 1.5 and an argument of
			// 50, goalY is 0.5 + 2.0 - 1.5 = 1.0, and that amount is eased onto local y.
			float goalY = slicedArgs[0].ToSingle() * 0.01f + originY - CtrlChara.transform.position.y;
			float frame = this.GetFrame(slicedArgs[1].ToSingle());
			// Value written to local y by the final snap: args[0] * 0.01 added to the origin's
			// world height.
			float movePointY = slicedArgs[0].ToSingle() * 0.01f + originY;

			float prevDiff = 0.0f;
			float diff = 0.0f;

			var t = 0.0f;
			while (t <= frame) {
				while (CtrlChara.isCharge) {
					yield return StartCoroutine(this.StopMovement());
				}
				yield return Waits.Wait;

				var pos = CtrlChara.transform.localPosition;
				diff = ((float)ease(t, 0.0, goalY, frame));

				pos.y += diff - prevDiff;
				prevDiff = diff;
				if (CtrlChara.isFixingShadow == false) {
					CtrlChara.GetPrevShadowPos();
					CtrlChara.transform.localPosition = pos;
					CtrlChara.SetShadowPos();
				} else {
					CtrlChara.transform.localPosition = pos;
				}
				t++;
			}

			if (CtrlChara.isFixingShadow == false) {
				CtrlChara.GetPrevShadowPos();
				CtrlChara.transform.localPosition = new Vector3(CtrlChara.transform.localPosition.x, movePointY, CtrlChara.transform.localPosition.z);
				CtrlChara.SetShadowPos();
			} else {
				CtrlChara.transform.localPosition = new Vector3(CtrlChara.transform.localPosition.x, movePointY, CtrlChara.transform.localPosition.z);
			}
		}

		// テレポートする
		public void Teleport(String args) {
			this._DebugMove("Teleport");

			if (CtrlChara == null || !CtrlChara.isMoveAnimKey) {
				return;
			}

			var slicedArgs = args.GetArgs();

			float distance = slicedArgs[0].ToSingle();
			if (this.IsFacingLeft()) {
				distance *= -1;
			}

			// Jumps at once to CtrlChara.TeleportX and TeleportY in local space and keeps local z.
			if (CtrlChara.isFixingShadow == false) {
				CtrlChara.GetPrevShadowPos();
				CtrlChara.transform.localPosition = new Vector3(CtrlChara.TeleportX, CtrlChara.TeleportY, CtrlChara.transform.localPosition.z);
				CtrlChara.SetShadowPos();
			} else {
				CtrlChara.transform.localPosition = new Vector3(CtrlChara.TeleportX, CtrlChara.TeleportY, CtrlChara.transform.localPosition.z);
			}
		}

		// テレポートする(テレポート先X位置)
		public void Teleport_X(float x) {
			this._DebugMove("Teleport_X");

			if (CtrlChara == null || !CtrlChara.isMoveAnimKey) {
				return;
			}

			if (this.IsFacingLeft()) {
				x *= -1;
			}

			// Only local x changes, to CtrlChara.TeleportX; local y and z are kept.
			if (CtrlChara.isFixingShadow == false) {
				CtrlChara.GetPrevShadowPos();
				CtrlChara.transform.localPosition = new Vector3(CtrlChara.TeleportX, CtrlChara.transform.localPosition.y, CtrlChara.transform.localPosition.z);
				CtrlChara.SetShadowPos();
			} else {
				CtrlChara.transform.localPosition = new Vector3(CtrlChara.TeleportX, CtrlChara.transform.localPosition.y, CtrlChara.transform.localPosition.z);
			}
		}

		// テレポートする(テレポート先Y位置)
		public void Teleport_Y(float y) {
			this._DebugMove("Teleport_Y");

			if (CtrlChara == null || !CtrlChara.isMoveAnimKey) {
				return;
			}

			// Only local y changes, to CtrlChara.TeleportY.
			if (CtrlChara.isFixingShadow == false) {
				CtrlChara.GetPrevShadowPos();
				CtrlChara.transform.localPosition = new Vector3(CtrlChara.transform.localPosition.x, CtrlChara.TeleportY, CtrlChara.transform.localPosition.z);
				CtrlChara.SetShadowPos();
			} else {
				CtrlChara.transform.localPosition = new Vector3(CtrlChara.transform.localPosition.x, CtrlChara.TeleportY, CtrlChara.transform.localPosition.z);
			}
		}

		// ターゲットの位置にテレポートする
		public void TeleportToTarget(string args) {
			this._DebugMove("TeleportToTarget");

			if (CtrlChara == null || !CtrlChara.isMoveAnimKey) {
				return;
			}

			// The coroutine is started by name, so a StopCoroutine call with the same name can
			// cancel an earlier run first. A coroutine started by name takes one argument, which
			// is why the whole argument string is passed.
			StopCoroutine("TeleportToTargetCoroutine");
			StartCoroutine("TeleportToTargetCoroutine", args);
		}

		private IEnumerator TeleportToTargetCoroutine(String args) {
			if (CtrlChara == null || !CtrlChara.isMoveAnimKey) {
				yield break;
			}

			// Six arguments are required: teleport type, x offset, y offset, move type, move time
			// in steps, and slide distance.
			var slicedArgs = args.GetArgs();
			var teleportType = slicedArgs[0].ToInt32();
			var offsetX = slicedArgs[1].ToInt32();
			var offsetY = slicedArgs[2].ToInt32();
			var moveType = slicedArgs[3].ToInt32();
			var moveTime = slicedArgs[4].ToInt32();
			var moveDistance = slicedArgs[5].ToSingle();

			// フェンリルなど一部のキャラは、ターゲット位置の取得ができないため、個別で記載
			if ((teleportType == 1 && CtrlChara.id != CtrlChara.TargetId && CtrlChara.TargetType != AdventureData.LoadType.ENEMY_CHARA) ||
				(teleportType == 0 && CtrlChara.id != CtrlChara.TargetId && CtrlChara.TargetType != AdventureData.LoadType.MINI_CHARA)) {

				GameObject targetActor = null;
				if (teleportType == 0) {
					// Type 0 tries the enemy dictionary first for a mini character, and type 1
					// tries the mini-character dictionary first. Otherwise the other dictionary is
					// tried. The ContainsKey checks leave targetActor null when the id is missing,
					// so the lookup does not throw.
					if (CtrlChara.chara_type == AdventureData.LoadType.MINI_CHARA && AdventureController.Instance.ctrlData.SetEnemy.ContainsKey(CtrlChara.TargetId)) {
						targetActor = AdventureController.Instance.ctrlData.SetEnemy[CtrlChara.TargetId];
					} else if (AdventureController.Instance.ctrlData.SetMiniChara.ContainsKey(CtrlChara.TargetId)) {
						targetActor = AdventureController.Instance.ctrlData.SetMiniChara[CtrlChara.TargetId];
					}
				} else {
					if (CtrlChara.chara_type == AdventureData.LoadType.MINI_CHARA && AdventureController.Instance.ctrlData.SetMiniChara.ContainsKey(CtrlChara.TargetId)) {
						targetActor = AdventureController.Instance.ctrlData.SetMiniChara[CtrlChara.TargetId];
					} else if (AdventureController.Instance.ctrlData.SetEnemy.ContainsKey(CtrlChara.TargetId)) {
						targetActor = AdventureController.Instance.ctrlData.SetEnemy[CtrlChara.TargetId];
					}
				}

				if (targetActor != null) {
					var targetPosition = new Vector3(targetActor.transform.position.x, targetActor.transform.position.y, targetActor.transform.position.z);

					// デコイ設置中なら、強制的にデコイ対象にする
					if (CtrlChara.isTagetDecoy && teleportType == 0) {
						targetPosition = CtrlChara.DecoyPosition;
					}

					// z is kept from the character, so only x and y change.
					targetPosition.z = CtrlChara.transform.position.z;

					#region 距離
					// The x offset is applied on the character's side of the target. With the
					// character at 0, the target at 5 and an offset of 2, the character lands at
					// 3; coming from x 8 instead, it lands at 7.
					if (CtrlChara.transform.position.x < targetPosition.x) {
						targetPosition.x -= offsetX;
					} else {
						targetPosition.x += offsetX;
					}

					targetPosition.y += offsetY;
					if (CtrlChara.isFixingShadow == false) {
						CtrlChara.GetPrevShadowPos();
						CtrlChara.transform.position = targetPosition;
						CtrlChara.SetShadowPos();
					} else {
						CtrlChara.transform.position = targetPosition;
					}

					// After a snap the slide below is skipped.
					yield break;
					#endregion
				}
			}

			Ease ease;
			// Move type 1 uses CircEaseIn, 2 uses CircEaseOut, and any other value uses Linear.
			switch (moveType) {
				case 1:
					ease = new Ease(Easing.CircEaseIn);
					break;

				case 2:
					ease = new Ease(Easing.CircEaseOut);
					break;

				default:
					ease = new Ease(Easing.Linear);
					break;
			}

			// テレポート移動距離をキャラの向き(左右)に合わせて変更
			if (this.IsFacingLeft()) {
				moveDistance *= -1;
			}

			// Slides moveDistance world units over moveTime steps, mirrored when facing left,
			// moving first and then waiting. A moveTime of 0 or less moves nothing, and the shadow
			// calls are not made here.
			float prevDistance = 0;
			var i = 0;
			while (i < moveTime) {
				var nextPosition = new Vector3(CtrlChara.transform.position.x, CtrlChara.transform.position.y, CtrlChara.transform.position.z);

				float oneDistance = ((float)ease(i, 0.0, moveDistance, moveTime));
				nextPosition.x += oneDistance - prevDistance;
				prevDistance = oneDistance;

				CtrlChara.transform.position = nextPosition;

				yield return Waits.Wait;

				i++;
			}
		}

		// 関数が呼ばれた時の座標とキャラの左右軸方向を対称点として移動させる
		public void FlipPosition(int time) {
			this._Debug("FlipPosition");

			// Any running flip is cancelled and MutekiEnd is called before time is checked, so a
			// time of 0 only cancels.
			StopCoroutine("FlipPositionCoroutine");
			this.MutekiEnd();
			if (time == 0) {
				return;
			}

			StartCoroutine("FlipPositionCoroutine", time);
		}

		/// <summary>
		/// Mirrors the character's world x about 0 over time steps. Starting at x = -3 with time 6,
		/// the step is |3 * 2| / 6 = 1, and the character moves right six times to end at 3. At x =
		/// 0 the step is zero.
		/// </summary>
		private IEnumerator FlipPositionCoroutine(int time) {
			this.MutekiStart();

			Vector3 targetPosition = this.CtrlChara.transform.position;
			// Direction is fixed from the sign of x at the start and is not checked again.
			bool isDirectRight = targetPosition.x < 0;

			// 対称位置にするため * -1
			targetPosition.x *= -1;

			var nextPosition = this.CtrlChara.transform.position;
			float oneDistance = Mathf.Abs(targetPosition.x * 2) / time;

			int i = 0;
			while (i < time) {
				#region 位置
				if (isDirectRight) {
					nextPosition.x += oneDistance;
				} else {
					nextPosition.x -= oneDistance;
				}

				this.CtrlChara.transform.position = nextPosition;
				#endregion

				yield return Waits.Wait;
				i++;
			}

			this.MutekiEnd();
		}

		// ワープする
		public void Warp(int time) {
			this._DebugMove("Warp");

			if (CtrlChara == null || !CtrlChara.isMoveAnimKey) {
				return;
			}

			// Both warp coroutines are stopped whichever one is about to start, so Warp and WarpXY
			// cancel each other. A time of 0 only cancels.
			StopCoroutine("WarpCoroutine");
			StopCoroutine("WarpCoroutineXY");

			if (time == 0) {
				return;
			}

			StartCoroutine("WarpCoroutine", time);
		}

		// ワープ
		private IEnumerator WarpCoroutine(int time) {
			// A TargetId of 0 means there is no target, so the warp ends at once.
			if (CtrlChara.TargetId == 0) {
				this.isWarping = false;
				yield break;
			}

			this.isWarping = true;

			Vector2 targetPosition;
			// No ContainsKey check is made here, so TargetId must be present in the dictionary
			// chosen by TargetType.
			if (CtrlChara.TargetType == AdventureData.LoadType.MINI_CHARA) {
				targetPosition = AdventureController.Instance.ctrlData.SetMiniChara[CtrlChara.TargetId].transform.position;
			} else {
				targetPosition = AdventureController.Instance.ctrlData.SetEnemy[CtrlChara.TargetId].transform.position;
			}

			// デコイ設置中なら、強制的にデコイ対象にする
			if (CtrlChara.isTagetDecoy) {
				targetPosition = CtrlChara.DecoyPosition;
			}

			// Turns toward the target when it is behind the character. Flip turns only when
			// CtrlChara.isFlip is set.
			if ((targetPosition.x < this.CtrlChara.transform.position.x && IsFacingLeft() == false) ||
				(this.CtrlChara.transform.position.x < targetPosition.x && IsFacingLeft() == true)) {

				this.Flip();
			}

			var nextPosition = this.CtrlChara.transform.position;
			// Covers the x gap in equal steps: a gap of 4 with time 8 moves 0.5 per step. The gap
			// is measured once, so a target that moves is not followed, and the direction of each
			// step comes from the current facing.
			float oneDistance = Mathf.Abs(targetPosition.x - this.CtrlChara.transform.position.x) / time;

			int i = 0;
			while (i < time) {
				if (this.IsFacingLeft()) {
					nextPosition.x -= oneDistance;
				} else {
					nextPosition.x += oneDistance;
				}

				if (CtrlChara.isFixingShadow == false) {
					CtrlChara.GetPrevShadowPos();
					this.CtrlChara.transform.position = nextPosition;
					CtrlChara.SetShadowPos();
				} else {
					this.CtrlChara.transform.position = nextPosition;
				}

				yield return Waits.Wait;
				i++;
			}

			this.isWarping = false;
		}

		// xy位置をワープする
		public void WarpXY(int time) {
			this._DebugMove("WarpXY");

			if (CtrlChara == null || !CtrlChara.isMoveAnimKey) {
				return;
			}

			StopCoroutine("WarpCoroutine");
			StopCoroutine("WarpCoroutineXY");

			if (time == 0) {
				return;
			}

			StartCoroutine("WarpCoroutineXY", time);
		}

		// XY座標ワープ
		private IEnumerator WarpCoroutineXY(int time) {
			if (CtrlChara.TargetId == 0) {
				this.isWarping = false;
				yield break;
			}

			this.isWarping = true;

			Vector2 targetPosition;
			if (CtrlChara.TargetType == AdventureData.LoadType.MINI_CHARA) {
				targetPosition = AdventureController.Instance.ctrlData.SetMiniChara[CtrlChara.TargetId].transform.position;
			} else {
				targetPosition = AdventureController.Instance.ctrlData.SetEnemy[CtrlChara.TargetId].transform.position;
			}

			// デコイ設置中なら、強制的にデコイ対象にする
			if (CtrlChara.isTagetDecoy) {
				targetPosition = CtrlChara.DecoyPosition;
			}

			if ((targetPosition.x < this.CtrlChara.transform.position.x && IsFacingLeft() == false) ||
				(this.CtrlChara.transform.position.x < targetPosition.x && IsFacingLeft() == true)) {

				this.Flip();
			}

			var nextPosition = this.CtrlChara.transform.position;
			// x and y steps are both fixed at the start. y takes its sign from the height
			// comparison, while x direction comes from facing on each step.
			float oneDistanceX = Mathf.Abs(targetPosition.x - this.CtrlChara.transform.position.x) / time;
			float oneDistanceY = Mathf.Abs(targetPosition.y - this.CtrlChara.transform.position.y) / time;
			if (targetPosition.y < this.CtrlChara.transform.position.y) {
				oneDistanceY *= -1;
			}

			int i = 0;
			while (i < time) {
				#region 位置
				if (this.IsFacingLeft()) {
					nextPosition.x -= oneDistanceX;
				} else {
					nextPosition.x += oneDistanceX;
				}

				nextPosition.y += oneDistanceY;

				if (CtrlChara.isFixingShadow == false) {
					CtrlChara.GetPrevShadowPos();
					this.CtrlChara.transform.position = nextPosition;
					CtrlChara.SetShadowPos();
				} else {
					this.CtrlChara.transform.position = nextPosition;
				}
				#endregion

				yield return Waits.Wait;
				i++;
			}

			this.isWarping = false;
		}

		// ターゲットに移動する
		public void MoveTarget(string args) {
			this._DebugMove("MoveTarget");

			if (CtrlChara == null || !CtrlChara.isMoveAnimKey) {
				return;
			}

			if (this.moveTargetCoroutine != null) {
				this.StopCoroutine(moveTargetCoroutine);
				this.moveTargetCoroutine = null;
			}

			this.moveTargetCoroutine = this.MoveTargetCoroutine(args, MoveTargetType.Normal);
			this.StartCoroutine(this.moveTargetCoroutine);
		}

		// ターゲットに移動する - フリップなし
		public void MoveTargetNoneFlip(string args) {
			this._DebugMove("MoveTargetNoneFlip");

			if (CtrlChara == null || !CtrlChara.isMoveAnimKey) {
				return;
			}

			if (this.moveTargetCoroutine != null) {
				this.StopCoroutine(moveTargetCoroutine);
				this.moveTargetCoroutine = null;
			}

			this.moveTargetCoroutine = this.MoveTargetCoroutine(args, MoveTargetType.NoneFlip);
			this.StartCoroutine(this.moveTargetCoroutine);
		}

		// ターゲットのx座標に移動する
		public void MoveTargetX(string args) {
			this._DebugMove("MoveTargetX");

			if (CtrlChara == null || !CtrlChara.isMoveAnimKey) {
				return;
			}

			if (this.moveTargetCoroutine != null) {
				this.StopCoroutine(moveTargetCoroutine);
				this.moveTargetCoroutine = null;
			}

			this.moveTargetCoroutine = this.MoveTargetCoroutine(args, MoveTargetType.X);
			this.StartCoroutine(this.moveTargetCoroutine);
		}

		// ターゲットのx座標に移動する - フリップなし
		public void MoveTargetXNoneFlip(string args) {
			this._DebugMove("MoveTargetXNoneFlip");

			if (CtrlChara == null || !CtrlChara.isMoveAnimKey) {
				return;
			}

			if (this.moveTargetCoroutine != null) {
				this.StopCoroutine(moveTargetCoroutine);
				this.moveTargetCoroutine = null;
			}

			this.moveTargetCoroutine = this.MoveTargetCoroutine(args, MoveTargetType.XNoneFlip);
			this.StartCoroutine(this.moveTargetCoroutine);
		}

		// ターゲットのy座標に移動する
		public void MoveTargetY(string args) {
			this._DebugMove("MoveTargetY");

			if (CtrlChara == null || !CtrlChara.isMoveAnimKey) {
				return;
			}

			if (this.moveTargetCoroutine != null) {
				this.StopCoroutine(moveTargetCoroutine);
				this.moveTargetCoroutine = null;
			}

			this.moveTargetCoroutine = this.MoveTargetCoroutine(args, MoveTargetType.Y);
			this.StartCoroutine(this.moveTargetCoroutine);
		}

		private IEnumerator MoveTargetCoroutine(String args, MoveTargetType moveTargetType) {
			var slicedArgs = args.GetArgs();

			// The first argument is the step count, adjusted by GetFrame. The rest of the layout
			// depends on the type: Normal and NoneFlip read x offset, y offset, then an optional
			// duration and face-change value; the X types read x offset and then the options; Y
			// reads y offset and then the options.
			float time = this.GetFrame(slicedArgs[0].ToInt32());
			float offsetX = 0f;
			float offsetY = 0f;
			float duration = 0f;
			float durationFaceChange = 0f;

			switch (moveTargetType) {
                case MoveTargetType.Normal:
                case MoveTargetType.NoneFlip:
                    offsetX = slicedArgs[1].ToSingle();
                    offsetY = slicedArgs[2].ToSingle();
                    duration = slicedArgs.Length > 3 ? slicedArgs[3].ToSingle() : 0f;
                    durationFaceChange = slicedArgs.Length > 4 ? slicedArgs[4].ToSingle() : 0f;
                    break;

                case MoveTargetType.X:
                case MoveTargetType.XNoneFlip:
                    offsetX = slicedArgs[1].ToSingle();
                    duration = slicedArgs.Length > 2 ? slicedArgs[2].ToSingle() : 0f;
                    durationFaceChange = slicedArgs.Length > 3 ? slicedArgs[3].ToSingle() : 0f;
                    break;

                case MoveTargetType.Y:
                    offsetY = slicedArgs[1].ToSingle();
                    duration = slicedArgs.Length > 2 ? slicedArgs[2].ToSingle() : 0f;
                    durationFaceChange = slicedArgs.Length > 3 ? slicedArgs[3].ToSingle() : 0f;
                    break;
            }

            // Real target position, kept even when a decoy replaces targetPosition. It is used for
            // turning to face the target after arrival and for the follow phase.
            var targetFixedPosition = Vector2.zero;
			Vector2 targetPosition;
			// With no target, the character aims at its own position, so it moves only by the
			// offsets.
			if (CtrlChara.TargetId != 0) {
				if (CtrlChara.TargetType == AdventureData.LoadType.MINI_CHARA) {
					targetFixedPosition = AdventureController.Instance.ctrlData.SetMiniChara[CtrlChara.TargetId].transform.position;
					targetPosition = AdventureController.Instance.ctrlData.SetMiniChara[CtrlChara.TargetId].transform.position;
				} else {
					targetFixedPosition = AdventureController.Instance.ctrlData.SetEnemy[CtrlChara.TargetId].transform.position;
					targetPosition = AdventureController.Instance.ctrlData.SetEnemy[CtrlChara.TargetId].transform.position;
				}

				// デコイ設置中なら、強制的にデコイ対象にする
				if (CtrlChara.isTagetDecoy) {
					targetPosition = CtrlChara.DecoyPosition;
				}

				if (moveTargetType != MoveTargetType.NoneFlip && moveTargetType != MoveTargetType.XNoneFlip) {
					if ((targetPosition.x < this.CtrlChara.transform.position.x && IsFacingLeft() == false) ||
						(this.CtrlChara.transform.position.x < targetPosition.x && IsFacingLeft() == true)) {

						this.Flip();

						// ユニット向き補正に連動してエフェクト向きも変化させる
						if (this.CtrlChara.CurrentSkillEffect != null) {
							var scl = this.CtrlChara.CurrentSkillEffect.transform.localScale;
							scl.z *= -1;
							this.CtrlChara.CurrentSkillEffect.transform.localScale = scl;
						}
					}
				}
			} else {
				targetPosition = this.CtrlChara.transform.position;
			}

			var isMoveLeft = false;
			var durationPosition = 0f;
			if (moveTargetType != MoveTargetType.Y) {
				// The offset keeps the character on its own side of the target. With the character
				// at 0, the target at 5 and an x offset of 2, the goal is 3, durationPosition
				// becomes -2 and the move goes right. Direction is decided from the adjusted goal,
				// so an offset wider than the gap makes the character back away.
				if (this.CtrlChara.transform.position.x < targetPosition.x) {
					targetPosition.x -= offsetX;
					durationPosition -= offsetX;
					if (this.CtrlChara.transform.position.x < targetPosition.x) {
						isMoveLeft = false;
					} else {
						isMoveLeft = true;
					}
				} else {
					targetPosition.x += offsetX;
					durationPosition += offsetX;
					if (this.CtrlChara.transform.position.x < targetPosition.x) {
						isMoveLeft = false;
					} else {
						isMoveLeft = true;
					}
				}
			}

			// The X types ignore y entirely, so their height does not change.
			if (moveTargetType != MoveTargetType.X && moveTargetType != MoveTargetType.XNoneFlip) {
				targetPosition.y += offsetY;
			}

			var nextPosition = this.CtrlChara.transform.position;

			float oneDistanceX = 0;
			float oneDistanceY = 0;
			// Step sizes are fixed at the start. x uses the absolute gap with isMoveLeft giving
			// the sign, and y carries its own sign.
			if (moveTargetType != MoveTargetType.Y) {
				oneDistanceX = Mathf.Abs(targetPosition.x - this.CtrlChara.transform.position.x) / time;
			}

			if (moveTargetType != MoveTargetType.X && moveTargetType != MoveTargetType.XNoneFlip) {
				oneDistanceY = Mathf.Abs(targetPosition.y - this.CtrlChara.transform.position.y) / time;
				if (targetPosition.y < this.CtrlChara.transform.position.y) {
					oneDistanceY *= -1;
				}
			}

			int i = 0;
			while (i < time) {
				if (moveTargetType != MoveTargetType.Y) {
					if (isMoveLeft) {
						nextPosition.x -= oneDistanceX;
					} else {
						nextPosition.x += oneDistanceX;
					}

					// Before each write, non-NoneFlip types turn the character toward the side it
					// is about to move to.
					if (moveTargetType != MoveTargetType.NoneFlip && moveTargetType != MoveTargetType.XNoneFlip) {
						// フレーム毎に視線監視
						if (this.CtrlChara.transform.position.x < nextPosition.x && IsFacingLeft() == true) {
							this.FaceRight();
						} else if (CtrlChara.transform.position.x > nextPosition.x && IsFacingLeft() == false) {
							this.FaceLeft();
						}
					}
				}

				if (moveTargetType != MoveTargetType.X && moveTargetType != MoveTargetType.XNoneFlip) {
					nextPosition.y += oneDistanceY;
				}

				// These shadow calls are made whatever isFixingShadow holds.
				CtrlChara.GetPrevShadowPos();
				CtrlChara.transform.position = nextPosition;
				CtrlChara.SetShadowPos();

				yield return Waits.Wait;
				i++;
			}

			// A positive face-change value turns the character toward the decoy, or else toward
			// the real target, once it has arrived.
			if (0.0f < durationFaceChange) {
				if (this.CtrlChara.isTagetDecoy) {
					if (this.CtrlChara.transform.position.x < CtrlChara.DecoyPosition.x && IsFacingLeft() == true) {
						this.FaceRight();
					} else if (this.CtrlChara.transform.position.x > CtrlChara.DecoyPosition.x && IsFacingLeft() == false) {
						this.FaceLeft();
					}
				} else if (CtrlChara.TargetId != 0) {
					if (this.CtrlChara.transform.position.x < targetFixedPosition.x && IsFacingLeft() == true) {
						this.FaceRight();
					} else if (this.CtrlChara.transform.position.x > targetFixedPosition.x && IsFacingLeft() == false) {
						this.FaceLeft();
					}
				}
			}

			// Follow phase: for duration steps, the position is set to the decoy (re-read each
			// step) or to the starting target position, plus the stored offsets. With neither, the
			// character stays where it arrived.
			if (0f < duration) {
				int frame = 0;
				while (frame < duration) {
					// 自分の座標にターゲットを追従させる
					if (this.CtrlChara.isTagetDecoy) {
						nextPosition.x = CtrlChara.DecoyPosition.x + durationPosition;
						if (moveTargetType != MoveTargetType.X && moveTargetType != MoveTargetType.XNoneFlip) {
							nextPosition.y = CtrlChara.DecoyPosition.y + offsetY;
						}
					} else if (CtrlChara.TargetId != 0) {
						nextPosition.x = targetFixedPosition.x + durationPosition;
						if (moveTargetType != MoveTargetType.X && moveTargetType != MoveTargetType.XNoneFlip) {
							nextPosition.y = targetFixedPosition.y + offsetY;
						}
					}

					CtrlChara.GetPrevShadowPos();
					CtrlChara.transform.position = nextPosition;
					CtrlChara.SetShadowPos();

					yield return Waits.Wait;
					frame++;
				}
			}
		}

		// ターゲット優先度変更
		public void ChangeTargetPriority(int time) {
		}
		#endregion

		#region 空中固定
		// 空中に固定(高さ)
		public void Air(float y) {
			this._DebugAir("Air");
			// Height holds require the character to exist and its isAirAnimKey flag to be set.
			if (CtrlChara == null || !CtrlChara.isAirAnimKey) {
				return;
			}

			// Calling again with the same height while a hold is tracked does nothing; a new
			// height stops the old hold before the new one starts.
			if (this.airCoroutine != null) {
				if (this.oldStayPoint == y) {
					return;
				}

				this.StopCoroutine(this.airCoroutine);
				this.airCoroutine = null;
			}

			this.oldStayPoint = y;
			this.airCoroutine = this.AirCoroutine(y);
			this.StartCoroutine(this.airCoroutine);
		}

		// 空中に固定 (指定高さ)
		private IEnumerator AirCoroutine(float stayPoint) {
			// Runs until stopped. Each step it moves toward stayPoint by agility * 0.0003 and
			// snaps once within 0.1. At agility 500 the step is 0.15, so from 0 to 0.6 it takes
			// four steps. Nothing is written while already within 0.1.
			while (true) {
				yield return Waits.Wait;

				if (Mathf.Abs(stayPoint - CtrlChara.transform.position.y) < 0.1f) {
					continue;
				}

				float speed = CtrlChara.GetAgi() * 0.0003f;
				if (stayPoint < CtrlChara.transform.position.y) {
					speed *= -1;
				}

				var pos = CtrlChara.transform.position;
				pos.y += speed;

				if (Mathf.Abs(stayPoint - pos.y) < 0.1f) {
					pos.y = stayPoint;
				}

				if (CtrlChara.isFixingShadow == false) {
					CtrlChara.GetPrevShadowPos();
					CtrlChara.transform.position = pos;
					CtrlChara.SetShadowPos();
				} else {
					CtrlChara.transform.position = pos;
				}
			}
		}

		// 空中に固定(現高さからの差分, フレーム数)
		public void AirOnTime(string args) {
			// Arguments are parsed before any checks: [0] is the height and [1] is the step
			// divisor.
			var slicedArgs = args.GetArgs();

			var diffHeight = slicedArgs[0].ToSingle();
			var time = slicedArgs[1].ToInt32();

			this._DebugAir("AirOnTime");

			if (CtrlChara == null || !CtrlChara.isAirAnimKey) {
				return;
			}

			// As in Air, a different height stops the old coroutine here before the new one starts.
			if (this.airCoroutine != null) {
				if (this.oldStayPoint == diffHeight) {
					return;
				}

				this.StopCoroutine(this.airCoroutine);
				this.airCoroutine = null;
			}

			this.oldStayPoint = diffHeight;
			this.StopAir();
			this.airCoroutine = this.AirOnTimeCoroutine(diffHeight, time);
			this.StartCoroutine(this.airCoroutine);
		}

		/// <summary>
		/// Each step closes 1/time of the gap remaining between stayPoint and this object's world
		/// y, so the approach keeps slowing. With time 4 and a gap of 1.0, the steps are 0.25 and
		/// then 0.1875. The loop runs until it is stopped from outside.
		/// </summary>
		private IEnumerator AirOnTimeCoroutine(float stayPoint, int time) {
			while (true) {
				yield return Waits.Wait;

				float speed = (stayPoint - this.transform.position.y) / time;

				var pos = CtrlChara.transform.position;
				pos.y += speed;

				if (CtrlChara.isFixingShadow == false) {
					CtrlChara.GetPrevShadowPos();
					CtrlChara.transform.position = pos;
					CtrlChara.SetShadowPos();
				} else {
					CtrlChara.transform.position = pos;
				}
			}
		}
		#endregion

		#region その他意味なし
		public void DisableGravity() {
		}
		public void EnableGravity() {
		}
		public void IgnoreBackgroundStart() {
		}

		public void IgnoreBackgroundEnd() {
		}

		public void CameraOverallStart() {
		}

		public void CameraOverallEnd() {
		}

		public void PlaySE(String args) {
		}

		public void Jump(String args) {
		}

		public void Hover(String args) {
		}

		public void Stop() {
		}

		// キャラの向きを反転する
		public void Flip() {
			// Does nothing unless CtrlChara.isFlip is set; otherwise switches between FaceLeft and
			// FaceRight.
			if (CtrlChara.isFlip) {
				if (this.IsFacingLeft()) {
					this.FaceRight();
				} else {
					this.FaceLeft();
				}
			}
		}

		// アニメーション再生時、first-actionの向きを対象にしてキャラをフリップして再設定する
		public void FlipOnFirstAction() {
		}

		/// <summary>
		/// Left is the identity local rotation with a z scale of -1. IsFacingLeft recognises left
		/// by the resulting y angle of 0.
		/// </summary>
		public void FaceLeft() {
			this.transform.localRotation = Quaternion.identity;
			this.transform.localScale = new Vector3(1f, 1f, -1f);
		}

		/// <summary>
		/// Right is a -180 degree turn about y with unit scale, which reads back as a y angle other
		/// than 0.
		/// </summary>
		public void FaceRight() {
			this.transform.localRotation = Quaternion.Euler(new Vector3(0.0f, -180.0f, 0.0f));
			this.transform.localScale = Vector3.one;
		}

		public void LookAtTarget() {
			AdventureMiniCharaController Target;
			// The target is looked up without ContainsKey, so TargetId must be present in the
			// dictionary chosen by TargetType.
			if (CtrlChara.TargetType == AdventureData.LoadType.MINI_CHARA) {
				Target = AdventureController.Instance.ctrlData.SetMiniChara[CtrlChara.TargetId].GetComponent<AdventureMiniCharaController>();
			} else {
				Target = AdventureController.Instance.ctrlData.SetEnemy[CtrlChara.TargetId].GetComponent<AdventureMiniCharaController>();
			}

			if (Target == null) {
				return;
			}

			Vector2 targetPosition = Target.transform.position;

			// デコイ設置中なら、強制的にデコイ対象にする
			if (CtrlChara.isTagetDecoy) {
				targetPosition = CtrlChara.DecoyPosition;
			}

			// Turns only when the decoy, or else the target, lies on the side the character is
			// facing away from.
			if ((targetPosition.x < CtrlChara.transform.position.x && IsFacingLeft() == false) ||
				(CtrlChara.transform.position.x < targetPosition.x && IsFacingLeft() == true)) {

				this.Flip();
			}
		}

		public void LookAtReverseTarget() {
			AdventureMiniCharaController Target;
			if (CtrlChara.TargetType == AdventureData.LoadType.MINI_CHARA) {
				Target = AdventureController.Instance.ctrlData.SetMiniChara[CtrlChara.TargetId].GetComponent<AdventureMiniCharaController>();
			} else {
				Target = AdventureController.Instance.ctrlData.SetEnemy[CtrlChara.TargetId].GetComponent<AdventureMiniCharaController>();
			}

			if (Target == null) {
				return;
			}

			Vector2 targetPosition = Target.transform.position;

			// デコイ設置中なら、強制的にデコイ対象にする
			if (CtrlChara.isTagetDecoy) {
				targetPosition = CtrlChara.DecoyPosition;
			}

			// Negated test: the character turns when it already faces the target or stands level
			// with it, so it ends up facing away.
			if (!((targetPosition.x < CtrlChara.transform.position.x && IsFacingLeft() == false) ||
				(CtrlChara.transform.position.x < targetPosition.x && IsFacingLeft() == true))) {

				this.Flip();
			}
		}

		public void RotateAimMode(String args) {
		}

		public void MutekiStart() {
		}

		public void MutekiEnd() {
		}

		public void ThiefMutekiStart() {
		}

		public void Dodge() {
		}

		public void Damage() {
		}

		public void Cancel() {
		}

		public void CancelImpossibleStart() {
		}

		public void CancelImpossibleEnd() {

		}

		public void Hold(int maxHoldTime) {
		}

		public void LeapStart() {
		}

		public void LeapEnd() {
		}

		public void EnemyLeapStart() {
		}

		public void EnemyLeapEnd() {
		}

		public void LeapNoneEffectStart() {
		}

		public void LeapNoneEffectEnd() {
		}

		public void ThroughStart() {
		}

		public void ThroughEnd() {
		}

		public void StepEffect() {
		}

		public void BackstepEffect() {
		}

		public void DownEffect() {
		}

		public void BoundEffect() {
		}
		#endregion

		#region 空中固定に関わるメソッド
		/// <summary>
		/// Returns at once when no hold is tracked. Otherwise the hold is stopped only after any
		/// current charge ends.
		/// </summary>
		public void StopAir() {
			if (this.airCoroutine == null) {
				return;
			}

			this.StartCoroutine(StopAirCoroutine());
		}

		private IEnumerator StopAirCoroutine() {
			// 今いる移動フレーム終了
			while (CtrlChara.isCharge) {
				yield return Waits.Wait;
			}

			// Stops whichever hold airCoroutine refers to when the charge ends.
			this.StopCoroutine(this.airCoroutine);
			this.airCoroutine = null;
		}
		#endregion

		// 現在の向きが左方向か？
		public bool IsFacingLeft() {
			// Exact comparison on the y Euler angle. Only a y angle of exactly 0, as FaceLeft
			// sets, counts as left; any other angle counts as right.
			if (this.transform.localRotation.eulerAngles.y == 0.0f) {
				return true;
			}
			return false;
		}

		#region 防御姿勢中
		public void DefenseStart(int stack) {
		}

		public void DefecnseCountStop() {
		}

		public void DefenseEnd() {
		}
		#endregion

		#region 振り向き無効化
		public void DisableHitCount() {
		}
		#endregion

		// カメラをシェイクさせる
		public void ShakeCamera(String args) {
			var slicedArgs = args.GetArgs();
		}

		// タイムスケールを強制的に変更する
		public void SetTimeScale(float timeScale) {
		}

		// タイムスケールを初期化する
		public void ResetTimeScale() {
		}

		#region エネミー大技用
		public void EnemyHugeAttackMock() {
		}

		public void EnemyHugeAttack() {
		}

		public void EnemyHugeAttackEnd() {
		}
		#endregion

		#region 奇襲
		// エネミーカウントダウン帰還
		public void CountdownRetreat() {
		}
		#endregion

		#region 召喚
		public void Summon() {
		}
		#endregion

		// 色を変化させる
		public void ChangeColor(string args) {
			this._Debug("ChangeColor");

			// 変更色
			var slicedArgs = args.GetArgs();

			// Arguments [0] to [3] are red, green, blue and alpha as 0 to 255 strings, turned into
			// 0 to 1 floats through Color32. Convert.ToByte throws on values outside that range.
			// Argument [4] is the step count.
			var c = (Color)new Color32(Convert.ToByte(slicedArgs[0]), Convert.ToByte(slicedArgs[1]), Convert.ToByte(slicedArgs[2]), Convert.ToByte(slicedArgs[3]));
			var time = slicedArgs[4].ToInt32();

			this.changeColorCoroutine = ChangeColorCoroutine(c, time);
			this.StartCoroutine(this.changeColorCoroutine);
		}

		// 通常色に戻す
		public void ResetColor(int time) {
			this._Debug("ResetColor");

			// Fades back to the mid-grey default over time steps, starting from the current color.
			this.changeColorCoroutine = ChangeColorCoroutine(defaultColor, time);
			this.StartCoroutine(this.changeColorCoroutine);
		}

		public void ChangeColorUltAlly(string args) {

		}

		public void ChangeColorUltEnemy(string args) {

		}

		public void ChangeColorUltAllEnemy(string args) {

		}

		public void ResetColorUltAlly() {

		}

		public void ResetColorUltEnemy() {

		}

		public void SetNoChangeDamageColorUltAlly(int num) {

		}

		public void SetNoChangeDamageColorUltEnemy(int num) {

		}

		// 色変化を実行
		private IEnumerator ChangeColorCoroutine(Color c, int time) {
			// 1フレーム辺りの変化割合
			var rateOfChange = time > 0 ? 1.0f / time : 1.0f;

			var startColor = CurrentColor;
			// With time 4, the loop pushes blends of 25%, 50%, 75% and 100% from startColor, one
			// per wait. A time of zero or less skips the loop.
			for (var i = 1; i <= time; i++) {
				CurrentColor = Color.Lerp(startColor, c, rateOfChange * i);
				CtrlChara.SetAnimaEventColor(CurrentColor);

				yield return Waits.Wait;
			}
			// The closing assignment sets the exact target color even when the loop ran no steps.
			CurrentColor = c;
			CtrlChara.SetAnimaEventColor(CurrentColor);
		}

		public void BranchAnimation_Yoyaku(string args) {
			if (CtrlChara == null || !CtrlChara.isBranch) {
				return;
			}

			// Restarts the wait, so the branch fires BranchAnimationFrame waits after the latest
			// call, using the CtrlChara.BranchId read when the wait ends.
			this.StopCoroutine("BranchAnimationu_Coroutine");
			this.StartCoroutine("BranchAnimationu_Coroutine");
		}

		public void SuddenBranchAnimation_Yoyaku(string args) {
			if (CtrlChara == null || !CtrlChara.isBranch) {
				return;
			}

			// Behaves exactly like BranchAnimation_Yoyaku.
			this.StopCoroutine("BranchAnimationu_Coroutine");
			this.StartCoroutine("BranchAnimationu_Coroutine");
		}

		public void ArbitraryBranchAnimation_Yoyaku(string args) {
			var slicedArgs = args.GetArgs();

			// The id is recorded before the queues are checked. The method returns without
			// scheduling anything when either of the character's branch queues is empty.
			ArbitraryBranchAnimaData.BranchID = slicedArgs[0].ToInt32();
			ArbitraryBranchAnimaData.IsSuddenBranch = false;

			if (CtrlChara.ArbitraryBranchFrame.Count == 0 || CtrlChara.ArbitraryBranchId.Count == 0) {
				return;
			}

			// Started by name without stopping earlier runs, so each call adds its own wait. Each
			// run takes one frame entry and one id entry from the queues.
			StartCoroutine("ArbitraryFrameCoroutine");
		}

		private IEnumerator ArbitraryFrameCoroutine() {
			// The head of the frame queue is taken now and the head of the id queue after the
			// wait. The two lists are paired by position.
			var waitFrame = CtrlChara.ArbitraryBranchFrame[0];
			CtrlChara.ArbitraryBranchFrame.RemoveAt(0);

			var i = 0;
			while (i < waitFrame) {
				yield return Waits.Wait;
				i++;
			}

			var id = CtrlChara.ArbitraryBranchId[0];
			CtrlChara.ArbitraryBranchId.RemoveAt(0);

			this.InitArbitraryBranchAnimation(id);
		}

		public void InitArbitraryBranchAnimation(int branchID) {
			// Branches only when a request is pending and the id is non-zero. The pending data is
			// reset either way, so a later call without a new request does nothing.
			if (ArbitraryBranchAnimaData.BranchID != 0 && branchID != 0) {
				CtrlChara.BranchAnimation(branchID);
			}

			ArbitraryBranchAnimaData.BranchID = 0;
			ArbitraryBranchAnimaData.HitTriggerNum = 0;
			ArbitraryBranchAnimaData.IsSuddenBranch = false;
		}

		public void WaitButtonImageActive() {

		}

		public void PlayBranchFireball() {
			CtrlChara.PlayBranchFireball(CtrlChara.BranchId);
		}

		#region アニメーション分岐待機
		private IEnumerator BranchAnimationu_Coroutine() {
			var i = 0;
			// BranchAnimationFrame is re-read on every step, so changing it during the wait
			// changes how long the wait lasts.
			while (i < CtrlChara.BranchAnimationFrame) {
				yield return Waits.Wait;
				i++;
			}

			CtrlChara.BranchAnimation(CtrlChara.BranchId);
		}
		#endregion

		public void BranchAnimation(int branchID) {
		}

		#region 追従エフェクト
		public void Tsuiju(string args) {
		}

		public void Effect_Tsuiju(string args) {
			this._Debug("Effect_Tsuiju");

			// Each Effect_* entry only selects the SkillEffectType passed to Sync.
			// Effect_Tsuiju_Bone passes the same type as Effect_Tsuiju.
			this.Sync(args, SkillEffectType.Sync);
		}
		public void Effect_Tsuiju_Shashutsu(string args) {
			this._Debug("Effect_Tsuiju_Shashutsu");

			this.Sync(args, SkillEffectType.SyncFireball);
		}
		public void Effect_Tsuiju_X(string args) {
			this._Debug("Effect_Tsuiju_X");

			this.Sync(args, SkillEffectType.Sync_X);
		}
		public void Effect_Tsuiju_Shashutsu_X(string args) {
			this._Debug("Effect_Tsuiju_Shashutsu_X");

			this.Sync(args, SkillEffectType.SyncFireball_X);
		}
		public void Effect_Tsuiju_Entire(string args) {
			this._Debug("Effect_Tsuiju_Entire");

			this.Sync(args, SkillEffectType.SyncEntire);
		}
		public void Effect_Tsuiju_Bone(string args) {
			this._Debug("Effect_Tsuiju_Bone");

			this.Sync(args, SkillEffectType.Sync);
		}
		public void Effect_Tsuiju_Sizing(string args) {
			this._Debug("Effect_Tsuiju_Sizing");

			this.Sync(args, SkillEffectType.Sizing);
		}
		public void Effect_Tsuiju_RandomTarget(string args) {
			this._Debug("Effect_Tsuiju_RandomTarget");

			this.Sync(args, SkillEffectType.RandomTarget);
		}
		public void Effect_Aura(string args) {
			this._Debug("Effect_Aura");

			this.Sync(args, SkillEffectType.Aura);
		}

		// 追従
		private void Sync(string args, SkillEffectType syncType) {
			// Parsing depends on the type. For RandomTarget, the actual type comes from the
			// arguments and replaces syncType.
			SkillEffectParams effectParams;
			if (syncType == SkillEffectType.Sizing) {
				effectParams = this.GetSizingSkillEffectParams(args);
			} else if (syncType == SkillEffectType.RandomTarget) {
				effectParams = this.GetRandomTargetSkillEffectParams(args);
				syncType = effectParams.skillType;
			} else if (syncType == SkillEffectType.Aura) {
				effectParams = this.GetAuraSkillEffectParams(args);
			} else {
				effectParams = this.GetSkillEffectParams(args);
			}

			// When a derive rule applies, one copy goes to the first ally (if TargetType is
			// MINI_CHARA) or to the first enemy, or one to every member of that list when IsEntire
			// is set.
			var deriveEffect = this.GetDeriveEffect(effectParams.effectName);
			if (deriveEffect != null) {
				if (CtrlChara.TargetType == AdventureData.LoadType.MINI_CHARA) {
					foreach (var targetId in CtrlChara.AllyList) {
						this.SyncEffect(effectParams, syncType, AdventureController.Instance.ctrlData.SetMiniChara[targetId]);

						if (!deriveEffect.IsEntire) {
							break;
						}
					}
				} else {
					foreach (var targetId in CtrlChara.EnemyList) {
						this.SyncEffect(effectParams, syncType, AdventureController.Instance.ctrlData.SetEnemy[targetId]);

						if (!deriveEffect.IsEntire) {
							break;
						}
					}
				}
			} else {
				// Whole-side sync: place 0 spawns a copy on each ally and any other place a copy
				// on each enemy, all handled as PointEntire.
				if (syncType == SkillEffectType.SyncEntire) {
					// 全体設置
					if (effectParams.place == 0) {
						foreach (int targetId in CtrlChara.AllyList) {
							this.SyncEffect(effectParams, SkillEffectType.PointEntire, AdventureController.Instance.ctrlData.SetMiniChara[targetId]);
						}
					} else {
						foreach (var targetId in CtrlChara.EnemyList) {
							this.SyncEffect(effectParams, SkillEffectType.PointEntire, AdventureController.Instance.ctrlData.SetEnemy[targetId]);
						}
					}
				} else {
					if (syncType == SkillEffectType.RandomTarget || syncType == SkillEffectType.RandomTarget_X) {
						// An effectNum of 0 is treated as 1; larger values spawn that many copies,
						// each rolling its own target.
						if (effectParams.effectNum == 0) {
							effectParams.effectNum = 1;
						}

						// ランダムターゲットは分裂呼出できるようにする
						for (var i = 0; i < effectParams.effectNum; i++) {
							this.SyncEffect(effectParams, syncType);
						}
					} else {
						this.SyncEffect(effectParams, syncType);
					}
				}
			}
		}

		// エフェクト追従
		private void SyncEffect(SkillEffectParams effectParams, SkillEffectType syncType, GameObject target = null) {
			GameObject effect;
			// Random types clone the template so that several copies can exist together. Other
			// types go through GetEffect, which copies the template for an explicit target and
			// otherwise activates the template itself.
			if (syncType == SkillEffectType.RandomTarget || syncType == SkillEffectType.RandomTarget_X) {
				effect = this.GetEffectClone(effectParams.effectName);
			} else {
				effect = this.GetEffect(effectParams.effectName, target);
			}

			if (effect == null) {
				return;
			}

			this.SetEffectAnimationSpeed(effect);

			// Names containing _r keep their authored rotation, but only when there is a
			// character; without one, every effect is rotated.
			if (this.CtrlChara == null || effectParams.effectName.HasString("_r") == false) {
				this.SetEffectRotation(effect);
			}

			var isSizing = syncType == SkillEffectType.Sizing;
			// Sizing copies the character's x and y scale onto the effect, then carries on with
			// the type taken from the arguments.
			if (isSizing) {
				var tempScl = effect.transform.localScale;
				tempScl.x = this.CtrlChara.transform.localScale.x;
				tempScl.y = this.CtrlChara.transform.localScale.y;
				effect.transform.localScale = tempScl;
				syncType = effectParams.skillType;
			}

			var isRandomTarget = false;
			if (syncType == SkillEffectType.RandomTarget || syncType == SkillEffectType.RandomTarget_X) {
				isRandomTarget = true;
				syncType = effectParams.skillType;
			}

			// The local offset and world angle are captured before detaching. SetParent with true
			// keeps the world position, and the world angle is then set again.
			var oldOffset = effect.transform.localPosition;
			var oldangle = effect.transform.rotation.eulerAngles;

			effect.transform.SetParent(null, true);
			effect.transform.rotation = Quaternion.Euler(oldangle);

			#region エフェクトの位置補正
			// The z scale carries the facing: -1 when facing left, unless the name contains _p or
			// _r. Effects named with _s, or spawned without a character, get unit x and y scale.
			if (this.CtrlChara != null && effect.name.HasString("_s") == false) {
				// エフェクト拡散を行うスキルは、左向きのベクトルのまま
				var oldScale = effect.transform.localScale;
				if (this.IsFacingLeft() && effect.name.HasString("_p") == false && effect.name.HasString("_r") == false) {
					oldScale = new Vector3(oldScale.x, oldScale.y, -1);
				} else {
					oldScale = new Vector3(oldScale.x, oldScale.y, 1);
				}
				effect.transform.localScale = oldScale;
			} else {
				// エフェクト拡散を行うスキルは、左向きのベクトルのまま
				var oldScale = effect.transform.localScale;
				if (this.IsFacingLeft()) {
					oldScale = new Vector3(1, 1, -1);
				} else {
					oldScale = new Vector3(1, 1, 1);
				}
				effect.transform.localScale = oldScale;
			}
			#endregion

			// An explicit target wins. Otherwise place 1 means the opposing side and place 2 the
			// character's own side: a random member for random types, else TargetId, with place 2
			// falling back to the character itself when TargetId is not on its side. Place 0
			// always means the character itself.
			GameObject targetActor = null;
			if (target != null) {
				targetActor = target;
			} else if (CtrlChara != null) {
				if (CtrlChara.chara_type == AdventureData.LoadType.MINI_CHARA) {
					if (isRandomTarget) {
						if (effectParams.place == 1) {
							var targetId = this.CtrlChara.EnemyList[UnityEngine.Random.Range(0, this.CtrlChara.EnemyList.Count)];
							targetActor = AdventureController.Instance.ctrlData.SetEnemy[targetId];
						} else if (effectParams.place == 2) {
							var targetId = this.CtrlChara.AllyList[UnityEngine.Random.Range(0, this.CtrlChara.AllyList.Count)];
							targetActor = AdventureController.Instance.ctrlData.SetMiniChara[targetId];
						}
					} else {
						if (effectParams.place == 1) {
							targetActor = AdventureController.Instance.ctrlData.SetEnemy[CtrlChara.TargetId];
						} else if (effectParams.place == 2) {
							if (!AdventureController.Instance.ctrlData.SetMiniChara.ContainsKey(CtrlChara.TargetId)) {
								targetActor = AdventureController.Instance.ctrlData.SetMiniChara[CtrlChara.id];
							} else {
								targetActor = AdventureController.Instance.ctrlData.SetMiniChara[CtrlChara.TargetId];
							}
						}
					}
				} else {
					if (isRandomTarget) {
						if (effectParams.place == 1) {
							var targetId = this.CtrlChara.AllyList[UnityEngine.Random.Range(0, this.CtrlChara.AllyList.Count)];
							targetActor = AdventureController.Instance.ctrlData.SetMiniChara[targetId];
						} else if (effectParams.place == 2) {
							var targetId = this.CtrlChara.EnemyList[UnityEngine.Random.Range(0, this.CtrlChara.EnemyList.Count)];
							targetActor = AdventureController.Instance.ctrlData.SetEnemy[targetId];
						}
					} else {
						if (effectParams.place == 1) {
							targetActor = AdventureController.Instance.ctrlData.SetMiniChara[CtrlChara.TargetId];
						} else if (effectParams.place == 2) {
							if (!AdventureController.Instance.ctrlData.SetEnemy.ContainsKey(CtrlChara.TargetId)) {
								targetActor = AdventureController.Instance.ctrlData.SetEnemy[CtrlChara.id];
							} else {
								targetActor = AdventureController.Instance.ctrlData.SetEnemy[CtrlChara.TargetId];
							}
						}
					}
				}

				if (effectParams.place == 0) {
					targetActor = this.CtrlChara.gameObject;
				}
			}

			// Decoy following applies only to place 1 effects.
			bool isDecoy = false;
			if (effectParams.place == 1) {
				isDecoy = CtrlChara.isTagetDecoy;
			}

			// When there is a character but no target actor, the effect is destroyed and no
			// tracking, collider or timer is set up for it.
			if (CtrlChara != null && targetActor == null) {
				MonoBehaviourCustom.Destroy(effect);
				return;
			}

			// True for characters that are not mini characters, on effects without _s. Like
			// Sizing, it multiplies the captured offset by the character's x and y scale, so a
			// scale of 2 doubles the offset.
			var isRotRole = CtrlChara != null && CtrlChara.chara_type != AdventureData.LoadType.MINI_CHARA && effectParams.effectName.HasString("_s") == false;

			if (isRandomTarget == false) {
				if (isSizing || isRotRole) {
					oldOffset.x *= this.CtrlChara.transform.localScale.x;
					oldOffset.y *= this.CtrlChara.transform.localScale.y;
				}
			}

			// The _X types pin y to the ground height from GetZeroPos, both here and on every
			// tracking step.
			var syncX = syncType == SkillEffectType.Sync_X || syncType == SkillEffectType.SyncFireball_X;
			if (syncX) {
				// 地面固定
				effect.transform.position = new Vector3(effect.transform.position.x, CtrlChara == null ? 0f : CtrlChara.GetZeroPos(), effect.transform.position.z);
			}

			// Choice of what to follow: place 0 with an existing named child follows that child;
			// random types are handed to CtrlChara.TrackEffect; with no actor the effect follows
			// this object; otherwise it follows the target actor.
			if (effectParams.place == 0 && effectParams.parentName != null && this.transform.Find(effectParams.parentName) != null) {
				// ターゲットの座標にエフェクトを追従させる、右側向き対象とする
				StartCoroutine(TrackNotTarget(effect.transform, this.transform.Find(effectParams.parentName), oldOffset, syncX, isDecoy));
			} else if (isRandomTarget) {
				CtrlChara.TrackEffect(effect, targetActor.transform, oldOffset, syncX);
			} else if (targetActor == null) {
				StartCoroutine(TrackNotTarget(effect.transform, this.transform, oldOffset, syncX, isDecoy));
			} else {
				StartCoroutine(TrackTarget(effect.transform, targetActor.transform, oldOffset, syncX, isDecoy));
			}

			// Every effect that gets this far is given colliders and a destroy timer; charge
			// pausing and aura collider cycling are added when their parameters ask for them.
			this.AttachColliderParams(effect, syncType, effectParams.isRemain);

			if (effectParams.isStopWhenCharging == 1) {
				this.StartCoroutine(this.StopEffectWhenCharging(effect));
			}

			if (syncType == SkillEffectType.Aura) {
				this.StartCoroutine(this.Aura(effect, effectParams.interval, effectParams.auraCount, effectParams.colliderName, isRotRole));
			}

			StartCoroutine(DestroyEffect(effect));
		}
		#endregion

		#region 設置エフェクト
		public void Effect_Setti(String args) {
			this._Debug("Effect_Setti");

			this.Point(args, SkillEffectType.Point);
		}

		public void Effect_Setti_Shashutsu(String args) {
			this._Debug("Effect_Setti_Shashutsu");

			this.Point(args, SkillEffectType.PointFireball);
		}

		public void Effect_Setti_X(String args) {
			this._Debug("Effect_Setti_X");

			this.Point(args, SkillEffectType.Point_X);
		}

		public void Effect_Setti_Shashutsu_X(string args) {
			this._Debug("Effect_Setti_Shashutsu_X");

			this.Point(args, SkillEffectType.PointFireball_X);
		}
		public void Effect_Setti_Entire(String args) {
			this._Debug("Effect_Setti_Entire");

			this.Point(args, SkillEffectType.PointEntire);
		}

		public void Effect_Setti_Sizing(String args) {
			this._Debug("Effect_Setti_Sizing");

			this.Point(args, SkillEffectType.Sizing);
		}

		public void Effect_Setti_RandomTarget(String args) {
			this._Debug("Effect_Setti_RandomTarget");

			this.Point(args, SkillEffectType.RandomTarget);
		}
		public void Effect_RandomPoint(String args) {
			this._Debug("Effect_RandomPoint");

			this.Point(args, SkillEffectType.RandomPoint);
		}
		public void Effect_CenterField(String args) {
			this._Debug("Effect_CenterField");

			this.Point(args, SkillEffectType.CenterField);
		}
		public void Effect_Setti_RangerJobSkill() {
			this._Debug("Effect_Setti_RangerJobSkill");
			this.EffectRangerJob(this.CtrlChara.transform.position, this.CtrlChara.CtrlAnimEvent.IsFacingLeft());
		}

		public void Effect_Shashutsu_RangerJobSkill(Vector3 position) {
			this._Debug("Effect_Shashutsu_RangerJobSkill");
			this.EffectRangerJob(position, this.CtrlChara.CtrlAnimEvent.IsFacingLeft());
		}

		// 設置
		private void Point(String args, SkillEffectType pointType) {
			SkillEffectParams effectParams;
			// Parsing depends on the type. For RandomTarget, the actual type comes from the
			// arguments and replaces pointType.
			if (pointType == SkillEffectType.Sizing) {
				effectParams = this.GetSizingSkillEffectParams(args);
			} else if (pointType == SkillEffectType.RandomTarget) {
				effectParams = this.GetRandomTargetSkillEffectParams(args);
				pointType = effectParams.skillType;
			} else if (pointType == SkillEffectType.RandomPoint) {
				effectParams = this.GetRandomPointSkillEffectParams(args);
			} else {
				effectParams = this.GetSkillEffectParams(args);
			}

			// A derive rule places the effect on the first ally or enemy, or on all of them when
			// IsEntire is set, as in Sync.
			var deriveEffect = this.GetDeriveEffect(effectParams.effectName);
			if (deriveEffect != null) {
				if (CtrlChara.TargetType == AdventureData.LoadType.MINI_CHARA) {
					foreach (var targetId in CtrlChara.AllyList) {
						this.PointEffect(effectParams, pointType, AdventureController.Instance.ctrlData.SetMiniChara[targetId]);

						if (!deriveEffect.IsEntire) {
							break;
						}
					}
				} else {
					foreach (var targetId in CtrlChara.EnemyList) {
						this.PointEffect(effectParams, pointType, AdventureController.Instance.ctrlData.SetEnemy[targetId]);

						if (!deriveEffect.IsEntire) {
							break;
						}
					}
				}
			} else {
				// Whole-side placement: place 0 puts a copy on each ally and any other place a
				// copy on each enemy.
				if (pointType == SkillEffectType.PointEntire) {
					// 全体設置
					if (effectParams.place == 0) {
						foreach (int targetId in CtrlChara.AllyList) {
							this.PointEffect(effectParams, SkillEffectType.PointEntire, AdventureController.Instance.ctrlData.SetMiniChara[targetId]);
						}
					} else {
						foreach (var targetId in CtrlChara.EnemyList) {
							this.PointEffect(effectParams, SkillEffectType.PointEntire, AdventureController.Instance.ctrlData.SetEnemy[targetId]);
						}
					}
				} else {
					// RandomPoint and the random-target types spawn effectNum copies, treating 0
					// as 1; each copy rolls its own position or target.
					if (pointType == SkillEffectType.RandomPoint || pointType == SkillEffectType.RandomTarget || pointType == SkillEffectType.RandomTarget_X) {
						if (effectParams.effectNum == 0) {
							effectParams.effectNum = 1;
						}

						// ランダムターゲット分裂呼出
						for (var i = 0; i < effectParams.effectNum; i++) {
							this.PointEffect(effectParams, pointType);
						}
					} else {
						this.PointEffect(effectParams, pointType);
					}
				}
			}
		}

		// エフェクト設置
		private void PointEffect(SkillEffectParams effectParams, SkillEffectType pointType, GameObject target = null) {
			GameObject effect;
			// Random types clone the template; other types use GetEffect.
			if (pointType == SkillEffectType.RandomPoint || pointType == SkillEffectType.RandomTarget || pointType == SkillEffectType.RandomTarget_X) {
				effect = this.GetEffectClone(effectParams.effectName);
			} else {
				effect = this.GetEffect(effectParams.effectName, target);
			}

			if (effect == null) {
				return;
			}

			this.SetEffectAnimationSpeed(effect);

			// Names containing _r keep their authored rotation.
			if (effectParams.effectName.HasString("_r") == false) {
				this.SetEffectRotation(effect);
			}

			var isSizing = pointType == SkillEffectType.Sizing;
			if (isSizing) {
				var tempScl = effect.transform.localScale;
				tempScl.x = this.CtrlChara.transform.localScale.x;
				tempScl.y = this.CtrlChara.transform.localScale.y;
				effect.transform.localScale = tempScl;
				pointType = effectParams.skillType;
			}

			var isRandomTarget = false;
			if (pointType == SkillEffectType.RandomTarget || pointType == SkillEffectType.RandomTarget_X) {
				isRandomTarget = true;
				pointType = effectParams.skillType;
			}

			var oldOffset = effect.transform.localPosition;
			var oldangle = effect.transform.rotation.eulerAngles;

			effect.transform.SetParent(null, true);
			effect.transform.rotation = Quaternion.Euler(oldangle);

			#region エフェクトの位置補正
			// Same facing scale rules as in SyncEffect: z scale -1 when facing left unless the
			// name contains _p or _r, and _s effects reset to unit x and y.
			if (effect.name.HasString("_s") == false) {
				// エフェクト拡散を行うスキルは、左向きのベクトルのまま
				var oldScale = effect.transform.localScale;
				if (this.IsFacingLeft() && effect.name.HasString("_p") == false && effect.name.HasString("_r") == false) {
					oldScale = new Vector3(oldScale.x, oldScale.y, -1);
				} else {
					oldScale = new Vector3(oldScale.x, oldScale.y, 1);
				}
				effect.transform.localScale = oldScale;
			} else {
				// エフェクト拡散を行うスキルは、左向きのベクトルのまま
				var oldScale = effect.transform.localScale;
				if (this.IsFacingLeft()) {
					oldScale = new Vector3(1, 1, -1);
				} else {
					oldScale = new Vector3(1, 1, 1);
				}
				effect.transform.localScale = oldScale;
			}
			#endregion

			GameObject targetActor = null;
			if (target != null) {
				targetActor = target;
			} else if (CtrlChara != null) {
				// RandomPoint: the base is the character's local position for place 0, or the
				// target's for place 1. A random x from [randomMin, randomMax] is added in the
				// facing direction, and a random y is added only when either y bound is non-zero.
				if (pointType == SkillEffectType.RandomPoint) {
					if (effectParams.place == 0) {
						oldOffset += CtrlChara.GetLocalPosition();
						targetActor = this.CtrlChara.gameObject;
					} else if (effectParams.place == 1) {
						if (CtrlChara.chara_type == AdventureData.LoadType.MINI_CHARA) {
							targetActor = AdventureController.Instance.ctrlData.SetEnemy[CtrlChara.TargetId];
						} else {
							targetActor = AdventureController.Instance.ctrlData.SetMiniChara[CtrlChara.TargetId];
						}
						if (targetActor != null) {
							oldOffset += targetActor.GetComponent<AdventureMiniCharaController>().GetLocalPosition();
						}
					}

					if (IsFacingLeft()) {
						oldOffset.x -= UnityEngine.Random.Range(effectParams.randomMin, effectParams.randomMax);
					} else {
						oldOffset.x += UnityEngine.Random.Range(effectParams.randomMin, effectParams.randomMax);
					}


					if (effectParams.randomMin_y != 0f || effectParams.randomMax_y != 0f) {
						oldOffset.y += UnityEngine.Random.Range(effectParams.randomMin_y, effectParams.randomMax_y);
					}

					// Local x is first set to 9999, then the effect is passed to
					// CtrlChara.SetRandomEffectPosition with the computed x and y.
					effect.transform.localPosition = new Vector3(9999, oldOffset.y, oldOffset.z);
					CtrlChara.SetRandomEffectPosition(effect, oldOffset.x, oldOffset.y);

				} else {
					if (CtrlChara.chara_type == AdventureData.LoadType.MINI_CHARA) {
						if (isRandomTarget) {
							if (effectParams.place == 1) {
								var targetId = this.CtrlChara.EnemyList[UnityEngine.Random.Range(0, this.CtrlChara.EnemyList.Count)];
								targetActor = AdventureController.Instance.ctrlData.SetEnemy[targetId];
							} else if (effectParams.place == 2) {
								var targetId = this.CtrlChara.AllyList[UnityEngine.Random.Range(0, this.CtrlChara.AllyList.Count)];
								targetActor = AdventureController.Instance.ctrlData.SetMiniChara[targetId];
							}

							// The offset is added to the chosen actor's local position, and y is
							// set to 0 for RandomTarget_X before the position is passed on.
							if (targetActor != null) {
								effect.transform.localPosition = new Vector3(9999, oldOffset.y, oldOffset.z);
								oldOffset += targetActor.transform.localPosition;
								if (pointType == SkillEffectType.RandomTarget_X) {
									oldOffset.y = 0f;
								}
								CtrlChara.SetRandomEffectPosition(effect, oldOffset.x, oldOffset.y);
							}
						} else {
							if (effectParams.place == 1) {
								if (AdventureController.Instance.ctrlData.SetEnemy.ContainsKey(CtrlChara.TargetId)) {
									targetActor = AdventureController.Instance.ctrlData.SetEnemy[CtrlChara.TargetId];
								}
							} else if (effectParams.place == 2) {
								// Place 2 falls back to the character itself when it targets
								// itself or when TargetId is missing from the dictionary for its
								// side.
								if (CtrlChara.TargetId != CtrlChara.id && AdventureController.Instance.ctrlData.SetMiniChara.ContainsKey(CtrlChara.TargetId)) {
									targetActor = AdventureController.Instance.ctrlData.SetMiniChara[CtrlChara.TargetId];
								} else {
									targetActor = this.CtrlChara.gameObject;
								}
							}
						}
					} else {
						if (isRandomTarget) {
							if (effectParams.place == 1) {
								var targetId = this.CtrlChara.AllyList[UnityEngine.Random.Range(0, this.CtrlChara.AllyList.Count)];
								targetActor = AdventureController.Instance.ctrlData.SetMiniChara[targetId];
							} else if (effectParams.place == 2) {
								var targetId = this.CtrlChara.EnemyList[UnityEngine.Random.Range(0, this.CtrlChara.EnemyList.Count)];
								targetActor = AdventureController.Instance.ctrlData.SetEnemy[targetId];
							}

							if (targetActor != null) {
								effect.transform.localPosition = new Vector3(9999, oldOffset.y, oldOffset.z);
								// For characters that are not mini characters, a set decoy
								// replaces the actor's position as the base.
								oldOffset += CtrlChara.isTagetDecoy ? CtrlChara.DecoyPosition : targetActor.transform.localPosition;
								if (pointType == SkillEffectType.RandomTarget_X) {
									oldOffset.y = 0f;
								}
								CtrlChara.SetRandomEffectPosition(effect, oldOffset.x, oldOffset.y);
							}
						} else {
							if (effectParams.place == 1) {
								if (AdventureController.Instance.ctrlData.SetMiniChara.ContainsKey(CtrlChara.TargetId)) {
									targetActor = AdventureController.Instance.ctrlData.SetMiniChara[CtrlChara.TargetId];
								}
							} else if (effectParams.place == 2) {
								if (CtrlChara.TargetId != CtrlChara.id && AdventureController.Instance.ctrlData.SetEnemy.ContainsKey(CtrlChara.TargetId)) {
									targetActor = AdventureController.Instance.ctrlData.SetEnemy[CtrlChara.TargetId];
								} else {
									targetActor = this.CtrlChara.gameObject;
								}
							}
						}
					}

					if (effectParams.place == 0) {
						targetActor = this.CtrlChara.gameObject;
					}
				}
			}

			// RandomPoint effects are kept without a target actor; other types are destroyed when
			// none was found.
			if (CtrlChara != null && targetActor == null && pointType != SkillEffectType.RandomPoint) {
				MonoBehaviourCustom.Destroy(effect);
				return;
			}

			if (isRandomTarget == false) {
				// The offset is scaled by the character's scale for Sizing, or when the
				// character's type differs from its target type and the name lacks _s.
				if (isSizing || (CtrlChara != null && CtrlChara.chara_type != CtrlChara.TargetType && effectParams.effectName.HasString("_s") == false)) {
					oldOffset.x *= this.CtrlChara.transform.localScale.x;
					oldOffset.y *= this.CtrlChara.transform.localScale.y;
				}
			}

			bool isDecoy = false;
			if (effectParams.place == 1) {
				isDecoy = CtrlChara.isTagetDecoy;
			}

			// Ordinary placements are set at the target's local position, or the decoy's for place
			// 1, plus the offset.
			if (targetActor != null && pointType != SkillEffectType.RandomPoint && isRandomTarget == false) {
				oldOffset += isDecoy ? CtrlChara.DecoyPosition : targetActor.GetComponent<AdventureMiniCharaController>().GetLocalPosition();
			}

			if (pointType != SkillEffectType.RandomPoint) {
				effect.transform.localPosition = oldOffset;
			}

			// Ground types take y from the explicit target's ground height, else from the chosen
			// actor's, else from the character's.
			if (pointType == SkillEffectType.Point_X ||
				pointType == SkillEffectType.PointFireball_X ||
				pointType == SkillEffectType.PointEntire) {

				// 位置をz軸の影の位置とする
				AdventureMiniCharaController charaCtrl = null;
				if (target != null) {
					charaCtrl = target.GetComponent<AdventureMiniCharaController>();
				}

				if (charaCtrl != null) {
					effect.transform.position = new Vector3(effect.transform.position.x, charaCtrl.GetZeroPos(), effect.transform.position.z);
				} else {
					var targetCharaCtrl = targetActor.GetComponent<AdventureMiniCharaController>();
					if (targetCharaCtrl != null) {
						effect.transform.position = new Vector3(effect.transform.position.x, targetCharaCtrl.GetZeroPos(), effect.transform.position.z);
					} else {
						effect.transform.position = new Vector3(effect.transform.position.x, CtrlChara == null ? 0f : CtrlChara.GetZeroPos(), effect.transform.position.z);
					}
				}
			}

			if (pointType == SkillEffectType.RandomPoint) {
				effect.transform.position = new Vector3(effect.transform.position.x, effect.transform.position.y, effect.transform.position.z);
			}

			// CenterField puts the effect at world x 0 and y 0, keeping the character's z.
			if (pointType == SkillEffectType.CenterField) {
				// フィールド中心に設置
				var pos = CtrlChara == null ? Vector3.zero : CtrlChara.transform.position;
				pos.x = 0.0f;
				pos.y = 0.0f;
				effect.transform.position = pos;
			}

			this.AttachColliderParams(effect, pointType, effectParams.isRemain);

			if (effectParams.isStopWhenCharging == 1) {
				this.StartCoroutine(this.StopEffectWhenCharging(effect));
			}

			StartCoroutine(DestroyEffect(effect));
		}

		public void EffectRangerJob(Vector3 position, bool isLeft) {
			if (CtrlChara == null) {
				return;
			}

			// Places a ranger trap: gets or creates the job skill object, activates its trap
			// child, orients and positions it, sets up the trap, and then destroys the container
			// object.
			var effect = GetTurretSkillObj(true);
			var trapEffect = GetTrapEffect(effect);
			if (trapEffect == null) {
				return;
			}

			this.SetEffectAnimationSpeed(trapEffect);

			if (trapEffect.name.HasString("_r") == false) {
				this.SetEffectRotation(trapEffect);
			}

			var isSizing = false;

			var oldOffset = trapEffect.transform.localPosition;
			var oldangle = trapEffect.transform.rotation.eulerAngles;

			// Detaching the trap here keeps it alive when its container is destroyed at the end of
			// this method.
			trapEffect.transform.SetParent(null, true);
			trapEffect.transform.rotation = Quaternion.Euler(oldangle);

			#region エフェクトの位置補正
			if (trapEffect.name.HasString("_s") == false) {
				// エフェクト拡散を行うスキルは、左向きのベクトルのまま
				var oldScale = trapEffect.transform.localScale;
				if (this.IsFacingLeft() && trapEffect.name.HasString("_p") == false && trapEffect.name.HasString("_r") == false) {
					oldScale = new Vector3(oldScale.x, oldScale.y, -1);
				} else {
					oldScale = new Vector3(oldScale.x, oldScale.y, 1);
				}
				trapEffect.transform.localScale = oldScale;
			} else {
				// エフェクト拡散を行うスキルは、左向きのベクトルのまま
				var oldScale = trapEffect.transform.localScale;
				if (this.IsFacingLeft()) {
					oldScale = new Vector3(1, 1, -1);
				} else {
					oldScale = new Vector3(1, 1, 1);
				}
				trapEffect.transform.localScale = oldScale;
			}
			#endregion

			if (isSizing || (CtrlChara.chara_type != AdventureData.LoadType.MINI_CHARA && trapEffect.name.HasString("_s") == false)) {
				oldOffset.x *= this.CtrlChara.transform.localScale.x;
				oldOffset.y *= this.CtrlChara.transform.localScale.y;
			}

			trapEffect.transform.localPosition = oldOffset;

			// World y is set to 0, then local y is set to CtrlChara.HitEffectY. After detaching,
			// local and world coordinates are the same.
			position.y = 0f;
			trapEffect.transform.position = position;
			trapEffect.transform.localPosition = new Vector3(trapEffect.transform.localPosition.x, CtrlChara.HitEffectY, trapEffect.transform.localPosition.z);
			CtrlChara.SetRandomEffectPosition(trapEffect, trapEffect.transform.localPosition.x, trapEffect.transform.localPosition.y);

			SetTrapSkillData(trapEffect, SkillEffectType.Point_X, 0, effect);
			MonoBehaviourCustom.Destroy(effect);
		}

		private GameObject GetTurretSkillObj(bool jobSkill = false) {
			// Reuses CurrentJobSkillEffect when it is set. Otherwise it instantiates the loaded
			// TRAP_EFFECT prefab for CurrentTrapId, deactivates its children, parents it under the
			// unit model and stores it as both the job skill effect and the current skill effect.
			if (this.CtrlChara.CurrentJobSkillEffect != null) {
				return this.CtrlChara.CurrentJobSkillEffect;
			} else {
				var clone = (GameObject)UnityEngine.Object.Instantiate(AdventureController.Instance.ctrlData.AllLoadObjDic[(int)AdventureData.LoadType.TRAP_EFFECT][this.CtrlChara.CurrentTrapId.ToString()], Vector3.zero, Quaternion.identity);
				if (clone == null) {
					return null;
				}

				// ロード位置のまま影響が出ないようにする
				clone.transform.position = new Vector3(9999, 9999, 9999);

				foreach (Transform child in clone.transform) {
					child.gameObject.SetActive(false);
				}

				clone.transform.parent = this.CtrlChara.UnitModel.transform;

				this.CtrlChara.CurrentJobSkillEffect = clone;
				this.CtrlChara.CurrentSkillEffect = this.CtrlChara.CurrentJobSkillEffect;

				return clone;
			}
		}

		private GameObject GetTrapEffect(GameObject Effect) {
			// Returns null unless there is a direct child named trap. It adds any missing turret
			// and sound components, and records the trap's world position as the character's
			// DecoyPosition.
			var Trap = Effect.transform.FindChild("trap");
			if (Trap == null) {
				return null;
			}

			Trap.gameObject.SetActive(true);
			if (Trap.GetComponent<TurretObjController>() == null) {
				Trap.gameObject.AddComponent<TurretObjController>();
			}

			var SoundComponent = Trap.GetComponent<SoundEventController>();
			if (SoundComponent == null) {
				SoundComponent = Trap.gameObject.AddComponent<SoundEventController>();
			}

			SoundComponent.SetType(this.CtrlChara);
			SoundComponent.SetSkillId(this.CtrlChara.CurrentSkillId, this.CtrlChara.chara_type == AdventureData.LoadType.ENEMY_CHARA);

			this.CtrlChara.DecoyPosition = Trap.transform.position;

			return Trap.gameObject;
		}

		// トラップ仕掛け処理 - ランガー
		private void SetTrapSkillData(GameObject effect, SkillEffectType skillType, int targetViewID, GameObject parenteffect) {
			var SoundComponent = effect.GetComponent<SoundEventController>();
			if (SoundComponent == null) {
				SoundComponent = effect.AddComponent<SoundEventController>();
			}

			SoundComponent.SetType(this.CtrlChara);
			SoundComponent.SetSkillId(this.CtrlChara.CurrentSkillId, this.CtrlChara.chara_type == AdventureData.LoadType.ENEMY_CHARA);

			var trap = effect.GetComponent<TurretObjController>();
			if (trap == null) {
				trap = effect.AddComponent<TurretObjController>();
			}

			TurretType turretType = TurretType.Trap;
			// Trap ids 0 to 4, and any id other than 5, keep the Trap type; id 5 makes a Decoy.
			switch (this.CtrlChara.GetTrapId()) {
				case 0:
					// デフォルト
					break;

				case 1:
				case 2:
				case 3:
				case 4:
					turretType = TurretType.Trap;
					break;

				case 5:
					turretType = TurretType.Decoy;
					break;
			}

			// Both callbacks destroy the character's job skill object and clear the reference; the
			// second one checks for null first.
			trap.Init(0, ActorType.None, TurretActionType.Remote, turretType, () => {
				MonoBehaviourCustom.Destroy(this.CtrlChara.CurrentJobSkillEffect);
				this.CtrlChara.CurrentJobSkillEffect = null;
			}, () => {
				if (CtrlChara.CurrentJobSkillEffect != null) {
					MonoBehaviourCustom.Destroy(this.CtrlChara.CurrentJobSkillEffect);
					this.CtrlChara.CurrentJobSkillEffect = null;
				}
			});
			// The trap starts disabled, and TrapStartUpCoroutine later calls Action on it.
			trap.SetEnable(false);

			this.CtrlTurret = trap;
			base.StartCoroutine(TrapStartUpCoroutine());
		}

		private IEnumerator TrapStartUpCoroutine() {
			if (this.CtrlTurret == null) {
				yield break;
			}

			// A negative frame means no automatic start. Otherwise the coroutine waits frame + 1
			// times (a frame of 2 gives three waits), then plays the character's startup animation
			// and calls Action on the turret.
			var frame = this.CtrlChara.TrapStartUpFrame;
			if (frame < 0) {
				yield break;
			}

			float t = 0.0f;
			while (t <= frame) {
				yield return Waits.Wait;
				t++;
			}

			base.StartCoroutine(this.CtrlChara.RangerTrapStartUpAnimation());

			this.CtrlTurret.Action();
		}

		public Vector3 GetTrapPosition() {
			if (this.CtrlTurret == null) {
				return Vector3.zero;
			}

			return this.CtrlTurret.transform.position;
		}

		/// <summary>
		/// Manual start: does the same as the end of TrapStartUpCoroutine, without waiting.
		/// </summary>
		public void TrapStartUp() {
			if (this.CtrlTurret == null) {
				return;
			}

			base.StartCoroutine(this.CtrlChara.RangerTrapStartUpAnimation());

			this.CtrlTurret.Action();
		}

		/// <summary>
		/// 影武者の停止アニメーションを切り替える
		/// </summary>
		/// <param name="anim_type"></param>
		public void ChangeDecoyAnimation(int anim_type) {
			if (this.CtrlTurret == null) {
				return;
			}

			// anim_type is cast directly to TurretAnimation.
			this.CtrlTurret.DeathAndDamageAnimation((TurretAnimation)anim_type);
		}
		#endregion


		private void Effect_Derive(string args) {
			if (this.CtrlChara == null) {
				return;
			}

			// Arguments: [0] effect name, [1] hit trigger number, [2] the string 1 to cover the
			// whole side.
			var slicedArgs = args.GetArgs();

			DeriveEffect deriveEffect = new DeriveEffect() {
				effectName = slicedArgs[0],
				HitTriggerNum = slicedArgs[1].ToInt32(),
				IsEntire = slicedArgs[2] == "1",
				IsHit = false,
			};

			// A rule with the same effect name for the current skill is dropped before the new one
			// is added. The first rule for a skill creates its list.
			if (deriveEffects.ContainsKey(CtrlChara.CurrentSkillId)) {
				for (var i = 0; i < deriveEffects[CtrlChara.CurrentSkillId].Count; i++) {
					if (deriveEffects[CtrlChara.CurrentSkillId][i].effectName == deriveEffect.effectName) {
						deriveEffects[CtrlChara.CurrentSkillId].RemoveAt(i);
					}
				}
			} else {
				deriveEffects.Add(CtrlChara.CurrentSkillId, new List<DeriveEffect>());
			}

			deriveEffects[CtrlChara.CurrentSkillId].Add(deriveEffect);
		}

		// Params取得
		private SkillEffectParams GetSkillEffectParams(String args) {
			// Base layout: effect name, place, stop-while-charging flag and remain flag, all four
			// required.
			var slicedArgs = args.GetArgs();

			var effectParams = new SkillEffectParams() {
				effectName = slicedArgs[0],
				place = slicedArgs[1].ToInt32(),
				isStopWhenCharging = slicedArgs[2].ToInt32(),
				isRemain = slicedArgs[3].ToInt32(),
			};

			return effectParams;
		}

		private SkillEffectParams GetSizingSkillEffectParams(String args) {
			var slicedArgs = args.GetArgs();

			// [4] is the effect type to continue with, and an optional parent child name is read
			// only when there are exactly six arguments.
			var effectParams = new SkillEffectParams() {
				effectName = slicedArgs[0],
				place = slicedArgs[1].ToInt32(),
				isStopWhenCharging = slicedArgs[2].ToInt32(),
				isRemain = slicedArgs[3].ToInt32(),
				skillType = (SkillEffectType)slicedArgs[4].ToInt32(),
			};

			// After a completed charge, _c is added to the name. GetEffect falls back to the name
			// without it when no such child exists.
			if (CtrlChara.isChargeComplete) {
				effectParams.effectName += "_c";
			}

			if (slicedArgs.Length == 6) {
				effectParams.parentName = slicedArgs[5];
			}

			return effectParams;
		}

		private SkillEffectParams GetAuraSkillEffectParams(String args) {
			var slicedArgs = args.GetArgs();

			// [4] is the collider refresh interval in steps, [5] the refresh count passed to Aura,
			// and [6] the collider child's name.
			var effectParams = new SkillEffectParams() {
				effectName = slicedArgs[0],
				place = slicedArgs[1].ToInt32(),
				isStopWhenCharging = slicedArgs[2].ToInt32(),
				isRemain = slicedArgs[3].ToInt32(),

				interval = slicedArgs[4].ToInt32(),
				auraCount = slicedArgs[5].ToInt32(),
				colliderName = slicedArgs[6]
			};

			if (CtrlChara.isChargeComplete) {
				effectParams.effectName += "_c";
			}

			return effectParams;
		}


		private SkillEffectParams GetRandomPointSkillEffectParams(String args) {
			var slicedArgs = args.GetArgs();

			// Here [2] is the copy count. The y range and the ground value are optional and
			// default to 0.
			var effectParams = new SkillEffectParams() {
				effectName = slicedArgs[0],
				place = slicedArgs[1].ToInt32(),
				effectNum = slicedArgs[2].ToInt32(),
				isRemain = slicedArgs[3].ToInt32(),
				randomMin = slicedArgs[4].ToSingle(),
				randomMax = slicedArgs[5].ToSingle(),
			};

			if (slicedArgs.Length > 6) {
				effectParams.randomMin_y = slicedArgs[6].ToSingle();
			}

			if (slicedArgs.Length > 7) {
				effectParams.randomMax_y = slicedArgs[7].ToSingle();
			}

			if (slicedArgs.Length > 8) {
				effectParams.randomGround = slicedArgs[8].ToSingle();
			} else {
				effectParams.randomGround = 0;
			}

			if (CtrlChara.isChargeComplete) {
				effectParams.effectName += "_c";
			}

			return effectParams;
		}

		private SkillEffectParams GetRandomTargetSkillEffectParams(String args) {
			var slicedArgs = args.GetArgs();

			// [1] is offset by 14 and cast to SkillEffectType. A place of 0 becomes 1, so random
			// targets default to the opposing side. An optional parent child name is read only
			// with exactly seven arguments.
			var effectParams = new SkillEffectParams() {
				effectName = slicedArgs[0],
				skillType = (SkillEffectType)(slicedArgs[1].ToInt32() + 14),
				place = (slicedArgs[2].ToInt32() == 0) ? 1 : slicedArgs[2].ToInt32(),
				isRemain = slicedArgs[3].ToInt32(),
				isStopWhenCharging = slicedArgs[4].ToInt32(),
				effectNum = slicedArgs[5].ToInt32(),
			};

			if (CtrlChara.isChargeComplete) {
				effectParams.effectName += "_c";
			}

			if (slicedArgs.Length == 7) {
				effectParams.parentName = slicedArgs[6];
			}

			return effectParams;
		}

		/// <summary>
		/// エフェクトのオブジェクトを取得する
		/// </summary>
		/// <param name="effectName"></param>
		/// <returns></returns>
		private GameObject GetEffect(String effectName, GameObject Target) {
			// While the scene is skipping, no effect is returned, so no effect is spawned.
			if (AdventureController.Instance.ctrlData.isSkip) {
				return null;
			}

			// Searches the current skill effect's children, or this object's when there is no
			// current skill effect.
			GameObject _effect = this.gameObject;
			if (this.CtrlChara != null && this.CtrlChara.CurrentSkillEffect != null) {
				_effect = this.CtrlChara.CurrentSkillEffect;
			}

			var effect = _effect.transform.FindChild(effectName);
			if (effect == null) {
				// _cがとれないときは、_cを排除して取得し直す
				if (effectName.Right(2) == "_c") {
					return this.GetEffect(effectName.Replace("_c", string.Empty), Target);
				}

				return null;
			}

			GameObject obj = null;
			// With an explicit target, a copy is made under the same parent at the template's
			// local position, so one template can serve several targets. Without one, the template
			// itself is activated and returned.
			if (Target != null) {
				obj = UnityEngine.Object.Instantiate<GameObject>(effect.gameObject);

				obj.transform.SetParent(_effect.transform);
				obj.transform.localPosition = effect.localPosition;
				obj.gameObject.SetActive(true);
			} else {
				obj = effect.gameObject;
				obj.SetActive(true);
			}

			var SoundComponent = obj.GetComponent<SoundEventController>();
			if (SoundComponent == null) {
				SoundComponent = obj.AddComponent<SoundEventController>();
			}

			// サウンド情報セット
			if (this.CtrlChara != null) {
				SoundComponent.SetType(this.CtrlChara);
				if (this.CtrlChara.CurrentSkillId != 0) {
					SoundComponent.SetSkillId(this.CtrlChara.CurrentSkillId, this.CtrlChara.chara_type == AdventureData.LoadType.ENEMY_CHARA);
				}
			} else {
				var charaCtrl = this.GetComponent<SoundEventController>();
				if (charaCtrl != null) {
					SoundComponent.SetSkillId(charaCtrl.CurrentSkillId, charaCtrl.isEnemy);
				}
			}

			// セットされたマテリアルをクローンし直す
			var orgMaterials = new List<Material>();
			// Each renderer of the returned object gets a new Material built from the template
			// renderer at the same index, so the two hierarchies must list their renderers in the
			// same order.
			foreach (var renderer in effect.gameObject.GetComponentsInChildren<Renderer>(true)) {
				orgMaterials.Add(renderer.material);
			}

			var renderObjs = obj.GetComponentsInChildren<Renderer>(true);
			var counter = 0;
			foreach (var renderObj in renderObjs) {
				renderObj.material = new Material(orgMaterials[counter]);
				counter++;
			}

			// Each returned effect is added to the scene's AnimEffectList.
			AdventureController.Instance.ctrlData.AnimEffectList.Add(obj);

			return obj;
		}

		/// <summary>
		/// 派生SkillIDだったエフェクトの取得
		/// </summary>
		/// <returns>The derive effect.</returns>
		/// <param name="effectName">Effect name.</param>
		private DeriveEffect GetDeriveEffect(string effectName) {
			// A rule is returned only when derive effects are on, the current skill has rules,
			// DeriveEffectCount equals DeriveEffectCompCount and the name matches. A match resets
			// the count; any other call that gets past the first check raises it. With a CompCount
			// of 2, the third call returns the rule.
			if (this.CtrlChara == null || !this.CtrlChara.isDeriveEffect || !this.deriveEffects.ContainsKey(this.CtrlChara.CurrentSkillId)) {
				return null;
			}

			foreach (var deriveEffect in this.deriveEffects[CtrlChara.CurrentSkillId]) {
				if (this.CtrlChara.DeriveEffectCompCount == this.CtrlChara.DeriveEffectCount && deriveEffect.effectName == effectName) {
					CtrlChara.DeriveEffectCount = 0;
					return deriveEffect;
				}
			}

			CtrlChara.DeriveEffectCount++;

			return null;
		}

		// エフェクトが再生できる状態かどうかを取得する
		private bool CanPlayEffect(string effectName) {
			// False while a rule with this name for the current skill has not yet hit; true when
			// the skill has no rules.
			if (!this.deriveEffects.ContainsKey(CtrlChara.CurrentSkillId)) {
				return true;
			}

			foreach (var deriveEffect in this.deriveEffects[CtrlChara.CurrentSkillId]) {
				if (deriveEffect.IsHit == false && deriveEffect.effectName == effectName) {
					return false;
				}
			}

			return true;
		}

		// 移動系パターン分け
		private void AttachColliderParams(GameObject effect, SkillEffectType skillType, int isRemain) {
			// An isRemain of 0 records the effect under the current skill effect, so that
			// ClearEffect can remove it before its animation ends.
			if (isRemain == 0) {
				if (!SkillEffects.ContainsKey(this.CtrlChara.CurrentSkillEffect)) {
					SkillEffects.Add(this.CtrlChara.CurrentSkillEffect, new List<GameObject>());
				}

				SkillEffects[this.CtrlChara.CurrentSkillEffect].Add(effect);
			}

			// ファイアーボール系ならファイアーボールスクリプトを追加する
			if (skillType == SkillEffectType.SyncFireball ||
				skillType == SkillEffectType.PointFireball ||
				skillType == SkillEffectType.SyncFireball_X ||
				skillType == SkillEffectType.PointFireball_X) {

				// Fireball types reuse or add an EffectEventController and give it the character
				// and the skill effect container.
				var attachedScript = effect.GetComponent<EffectEventController>();
				if (attachedScript == null) {
					attachedScript = effect.AddComponent<EffectEventController>();
				}

				attachedScript.SetAssets(CtrlChara, this.CtrlChara != null ? this.CtrlChara.CurrentSkillEffect : this.gameObject);
			}

			// Every effect passed in gets a DummySkillCollider.
			effect.AddComponent<DummySkillCollider>();
		}

		/// <summary>
		/// targetTransformにeffectTransformを追従させる
		/// </summary>
		/// <returns>The target.</returns>
		/// <param name="effectTransform">エフェクトのTransform</param>
		/// <param name="targetTransform">ターゲットのTransform</param>
		/// <param name="origin">目標座標からの距離</param>
		/// <param name="isSyncX">x方向に無関係化させる</param>
		/// <param name="isDecoy">デコイ設置中か</param>
		private IEnumerator TrackTarget(Transform effectTransform, Transform targetTransform, Vector3 origin, bool isSyncX, bool isDecoy) {
			// The target must carry AdventureMiniCharaController. Its ground height is read once,
			// and on each fixed update the effect is moved to the target's x and z and its unit
			// model's y plus the offset, or to the decoy position plus the offset. The loop ends
			// once either transform is destroyed.
			var modelTr = targetTransform.GetComponent<AdventureMiniCharaController>().UnitModel.transform;
			float FixingPos = targetTransform.GetComponent<AdventureMiniCharaController>().GetZeroPos();

			while (effectTransform != null && targetTransform != null) {
				var nextPosition = isDecoy ? CtrlChara.DecoyPosition : new Vector3(targetTransform.position.x, modelTr.position.y, targetTransform.position.z);
				nextPosition += origin;

				if (isSyncX) {
					nextPosition.y = FixingPos;
				}

				effectTransform.position = nextPosition;

				yield return new WaitForFixedUpdate();
			}
		}

		// maxhp分追従できないターゲットが対象のsyncを追従させる
		private IEnumerator TrackNotTarget(Transform effectTransform, Transform targetTransform, Vector3 origin, bool isSyncX, bool isDecoy) {
			// Same loop for a transform that may have no character controller; in that case the
			// ground height used for _X effects is 0.
			var moveUnit = targetTransform.GetComponent<AdventureMiniCharaController>();
			float FixingPos = 0f;
			if (moveUnit != null) {
				FixingPos = moveUnit.GetZeroPos();
			}

			while (effectTransform != null && targetTransform != null) {
				var nextPosition = isDecoy ? CtrlChara.DecoyPosition : targetTransform.position;
				nextPosition += origin;

				if (isSyncX) {
					nextPosition.y = FixingPos;
				}

				effectTransform.position = nextPosition;

				yield return new WaitForFixedUpdate();
			}
		}

		/// <summary>
		/// Nothing happens unless interval is positive, a collider name is given and that child
		/// exists.
		/// </summary>
		private IEnumerator Aura(GameObject effect, int interval, int auraCount, string colName, bool isSizing) {
			if (interval <= 0 || colName == null) {
				yield break;
			}

			// エフェクトの中に当たり判定のオブジェクトが存在しない場合は除外
			if (effect.transform.Find(colName) == null) {
				yield break;
			}

			// When the flag is set, the effect takes the character's x and y scale before the
			// collider is enabled.
			if (isSizing) {
				var scale = effect.transform.localScale;
				scale = new Vector3(this.CtrlChara.transform.localScale.x, this.CtrlChara.transform.localScale.y, scale.z);
				effect.transform.localScale = scale;
			}


			// 現行の自分の当たり判定
			var currentCollider = effect.transform.Find(colName).gameObject;
			currentCollider.SetActive(true);

			// interval間隔で新たな当たり判定を作り、過去のものを削除(Stay判定を)
			auraCount--;
			var i = 0;
			var count = 0;
			while (effect != null) {
				i = 0;
				while (i < interval) {
					yield return Waits.Wait;
					i++;
				}

				if (effect == null) {
					break;
				}

				// 前の当たり判定の情報から生成
				var oldCol = currentCollider;
				// The copy takes the old collider's parent and pose, and the old collider is
				// destroyed, so a new collider takes the old one's place every interval.
				currentCollider = UnityEngine.Object.Instantiate(oldCol) as GameObject;
				currentCollider.transform.parent = oldCol.transform.parent;
				currentCollider.transform.localPosition = oldCol.transform.localPosition;
				currentCollider.transform.rotation = oldCol.transform.rotation;
				currentCollider.transform.localScale = oldCol.transform.localScale;

				MonoBehaviourCustom.Destroy(oldCol);

				count++;
				if (0 <= auraCount && auraCount <= count) {
					i = 0;
					while (i < interval) {
						yield return Waits.Wait;
						i++;
					}

					// 当たり判定削除
					if (currentCollider != null) {
						MonoBehaviourCustom.Destroy(currentCollider);
					}

					break;
				}
			}
		}

		public void ClearEffect(GameObject effect = null) {
			// With no argument, every recorded effect is destroyed and the map is emptied.
			// Otherwise only the group recorded under that skill effect container is destroyed.
			if (effect == null) {
				// エフェクト削除
				foreach (var effects in this.SkillEffects.Values) {
					for (var i = 0; i < effects.Count; i++) {
						if (effects[i] != null) {
							MonoBehaviourCustom.Destroy(effects[i]);
						}
					}
				}
				this.SkillEffects.Clear();
			} else {
				// 指定エフェクト削除
				if (this.SkillEffects.ContainsKey(effect)) {
					foreach (var eff in this.SkillEffects[effect]) {
						if (eff != null) {
							MonoBehaviourCustom.Destroy(eff);
						}
					}
					this.SkillEffects[effect].Clear();
					this.SkillEffects.Remove(effect);
				}
			}
		}

		// アニメーション終了時、オブジェクトを削除する
		private IEnumerator DestroyEffect(GameObject effect) {
			// アニメーションを持っているオブジェクトか判定し、無ければ削除する
			var anim = effect.GetComponent<Animation>();
			// Effects with no Animation component are destroyed at once. Animated ones are
			// destroyed once isPlaying turns false, checked on each fixed update.
			if (anim == null) {
				MonoBehaviourCustom.Destroy(effect);
				yield break;
			}

			//　アニメーションの再生が終わるまで削除しない
			while (effect != null && anim.isPlaying) {
				yield return new WaitForFixedUpdate();
			}

			MonoBehaviourCustom.Destroy(effect);
		}

		// エフェクトの回転方法を修正する
		private void SetEffectRotation(GameObject effect) {
			var rotation = effect.transform.rotation.eulerAngles;
			var localScale = this.CtrlChara != null ? this.CtrlChara.transform.localScale : this.transform.localScale;
			var isFacingLeft = IsFacingLeft();
			// Facing left sets the y angle to -180, mirrors local x and sets z scale to -1. Facing
			// right sets y to 0 and unit scale.
			if (isFacingLeft) {
				rotation.y = -180.0f;
				var localPosition = effect.transform.localPosition;
				localPosition.x *= -1;
				effect.transform.localPosition = localPosition;

				localScale = new Vector3(1, 1, -1);
			} else {
				rotation.y = 0.0f;
				localScale = Vector3.one;
			}

			// Effects named with _p or _r get identity local rotation and unit scale, and no
			// follow-up flip check.
			if (effect.name.HasString("_p") || effect.name.HasString("_r")) {
				effect.transform.localScale = Vector3.one;
				effect.transform.localRotation = Quaternion.identity;
			} else {
				effect.transform.rotation = Quaternion.Euler(rotation);
				effect.transform.localScale = localScale;

				// _s19 ~ の世界樹の効果範囲が再生中に反転する問題の解決
				StartCoroutine(FlipSkillEffect(effect, isFacingLeft));
			}
		}

		// 生成時に向きの影響を受けず、一定時間動作する(生成の向きが動的エフェクトまで影響しない向きなら0)
		private IEnumerator FlipSkillEffect(GameObject effect, bool isFacingLeft) {

			// For three fixed updates after spawning, the effect is re-oriented whenever the
			// character's facing differs from the facing last applied.
			int i = 0;
			while (i < 3) {
				yield return new WaitForFixedUpdate();

				if (effect == null) {
					yield break;
				}

				if (isFacingLeft != IsFacingLeft()) {
					isFacingLeft = IsFacingLeft();

					if (isFacingLeft) {
						effect.transform.rotation = Quaternion.Euler(new Vector3(0.0f, 180.0f, 0.0f));
						effect.transform.localScale = new Vector3(1, 1, -1);
					} else {
						effect.transform.rotation = Quaternion.identity;
						effect.transform.localScale = Vector3.one;
					}
				}

				i++;
			}
		}

		// 移動系はヒットストップと上昇力補正がかかるため、距離を補正する
		private float GetDistance(float distance) {
			return distance;
		}

		// 移動系はヒットストップと上昇力補正がかかるため、移動時間を補正する
		private float GetMoveFrame(float frame) {
			if(CtrlChara == null) {
				return frame;
			}

			// Rage shortens the step count and freeze lengthens it; rage takes priority when both
			// are set. Subtracting 1 first makes 31 steps become 20 under rage.
			if (CtrlChara.isRage) {
				return (frame - 1.0f) / 1.5f;
			} else if (CtrlChara.isFreez) {
				return (frame - 1.0f) / 0.5f;
			}

			return frame;
		}

		// 移動系はヒットストップと上昇力補正がかかるため、移動時間を補正する
		private float GetFrame(float frame) {
			if (CtrlChara == null) {
				return frame;
			}

			// Same scaling without the subtraction: 30 steps become 20 under rage and 60 under
			// freeze.
			if (CtrlChara.isRage) {
				return frame / 1.5f;
			} else if (CtrlChara.isFreez) {
				return frame / 0.5f;
			}

			return frame;
		}

		// キャラの上昇力によってエフェクトのアニメーションを拡張する
		private void SetEffectAnimationSpeed(GameObject effect) {
			if (CtrlChara == null || (!CtrlChara.isRage && !CtrlChara.isFreez)) {
				return;
			}

			var anim = effect.GetComponent<Animation>();
			if (anim == null) {
				return;
			}

			// Every animation state plays at 1.5 under rage or 0.5 under freeze, matching the step
			// scaling used for movement.
			foreach (AnimationState state in anim) {
				if (CtrlChara.isRage) {
					state.speed = 1.5f;
				} else if (CtrlChara.isFreez) {
					state.speed = 0.5f;
				}
			}
		}

		// エフェクトをチャージ中停止する
		private IEnumerator StopEffectWhenCharging(GameObject effect) {
			// Effects without an Animation component are left alone. The others need a default
			// clip, since its state is looked up by clip name.
			var anim = effect.GetComponent<Animation>();
			if (anim == null) {
				yield break;
			}

			var oldSpeed = 1.0f;

			// Checks once per wait. When charging starts, the clip's speed is saved and set to 0,
			// then restored once charging ends, provided the effect still exists.
			while (effect != null) {
				if (this.CtrlChara.isCharge) {
					oldSpeed = anim[anim.clip.name].speed;
					anim[anim.clip.name].speed = 0.0f;

					while (effect != null && this.CtrlChara.isCharge) {
						yield return Waits.Wait;
					}

					// ダメージから復帰した
					if (effect != null) {
						anim[anim.clip.name].speed = oldSpeed;
					}
				}

				yield return Waits.Wait;
			}
		}

		/// <summary>
		/// エフェクトのオブジェクトを取得する
		/// </summary>
		/// <param name="effectName"></param>
		/// <returns></returns>
		private GameObject GetEffectClone(String effectName) {
			// Always searches CtrlChara.CurrentSkillEffect, so both must be set. It uses the same
			// _c fallback as GetEffect.
			var effect = this.CtrlChara.CurrentSkillEffect.transform.FindChild(effectName);
			if (effect == null) {
				if (effectName.Right(2) == "_c") {
					return this.GetEffectClone(effectName.Replace("_c", string.Empty));
				}

				return null;
			}

			// The copy is created at the template's world position and rotation, activated, and
			// parented under the skill effect container.
			var obj = (GameObject)GameObject.Instantiate(effect.gameObject, effect.position, effect.rotation);
			obj.SetActive(true);
			obj.transform.parent = this.CtrlChara.CurrentSkillEffect.transform;

			var SoundComponent = obj.GetComponent<SoundEventController>();
			if (SoundComponent == null) {
				SoundComponent = obj.AddComponent<SoundEventController>();
			}

			// サウンド情報セット
			if (SoundComponent != null) {
				SoundComponent.SetType(this.CtrlChara);
				if (this.CtrlChara.CurrentSkillId != 0) {
					SoundComponent.SetSkillId(this.CtrlChara.CurrentSkillId, this.CtrlChara.chara_type == AdventureData.LoadType.ENEMY_CHARA);
				}
			} else {
				var charaCtrl = this.GetComponent<SoundEventController>();
				if (charaCtrl != null) {
					SoundComponent.SetSkillId(charaCtrl.CurrentSkillId, charaCtrl.isEnemy);
				}
			}

			// セットされたマテリアルをクローンし直す
			var orgMaterials = new List<Material>();
			foreach (var renderer in obj.gameObject.GetComponentsInChildren<Renderer>(true)) {
				orgMaterials.Add(renderer.material);
			}

			var renderObjs = effect.GetComponentsInChildren<Renderer>(true);
			
			var counter = 0;
			foreach (var renderObj in renderObjs) {
				renderObj.material = new Material(orgMaterials[counter]);
				counter++;
			}

			return obj;
		}

		private void _Debug(string key) {
			if (this.CtrlChara == null) {
				return;
			}
		}

		private void _DebugMove(string key) {
			if (this.CtrlChara == null) {
				return;
			}
		}

		private void _DebugAir(string key) {
			if (this.CtrlChara == null) {
				return;
			}
		}
	}
}
