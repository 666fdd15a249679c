using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace BattleLobby {

	/// <summary>
	///     アニメーション時に何か起こったときのイベント
	/// </summary>
	public class AnimationEventController : Photon.MonoBehaviour {

		/// <summary>
		///     イージングの挙動を変更するための透過処理
		/// </summary>
		private Ease ease;

		/// <summary>
		///     Actor
		/// </summary>
		private Actor actor;

		/// <summary>
		///     ActorのTransform
		/// </summary>
		private Transform actorTransform;

		/// <summary>
		///     Rigidbody2D
		/// </summary>
		private Rigidbody2D myRigidBody2D;

		/// <summary>
		///     指定秒数ごとの移動を実現するためのコレクション
		/// </summary>
		private List<IEnumerator> moveHorizontalCoroutines = new List<IEnumerator>();

		/// <summary>
		///     指定秒数ごとのY軸移動を実現するためのコレクション
		/// </summary>
		private List<IEnumerator> moveAxisCoroutines = new List<IEnumerator>();

		/// <summary>
		///     指定座標への移動を実現するためのコレクション
		/// </summary>
		private List<IEnumerator> movePointXCoroutines = new List<IEnumerator>();

		/// <summary>
		///     指定座標への移動を実現するためのコレクション
		/// </summary>
		private List<IEnumerator> movePointYCoroutines = new List<IEnumerator>();

		/// <summary>
		///     空中の高さを維持するためのコレクション
		/// </summary>
		private List<IEnumerator> airCoroutines = new List<IEnumerator>();

		/// <summary>
		///     イージング関数のデリゲート
		/// </summary>
		/// <param name="t">Time.</param>
		/// <param name="b">Begin value.</param>
		/// <param name="c">Change in value.</param>
		/// <param name="d">Duration.</param>
		private delegate double Ease(double t, double b, double c, double d);

		#region MonoBehaviour

		/// <summary>
		/// Start this instance.
		/// </summary>
		void Start() {
			// The actor, its transform and its body are all taken from the parent, so this
			// component must sit on a child of the Actor object.
			actorTransform = transform.parent;
			actor = actorTransform.GetComponent<Actor>();
			myRigidBody2D = transform.parent.GetComponent<Rigidbody2D>();
			CheckWorldSpaceEffectChangeFlag();
		}
		#endregion

		/// \~ja
		/// @brief 地上で水平方向に移動
		/// このイベント発生時は入力禁止にする。
		/// また入力可能になったタイミングでStop()を呼び出す。
		/// @param args
		/// @code{csharp} "進む距離(px or cm)/秒数"
		/// @brief Move horizontal in ground
		/// When the event occurs, disable the input.
		/// Call stop () when input becomes available.
		/// @param args
		/// @code{csharp} "distance (px or cm) / seconds"
		public void MoveHorizontal_Linear(string args) {
			ease = new Ease(Easing.Linear);
			StartCoroutine(MoveHorizontal(args, ease));
		}

		/// \~ja
		/// @brief 地上で水平方向に移動
		/// このイベント発生時は入力禁止にする。
		/// また入力可能になったタイミングでStop()を呼び出す。
		/// @param"関数型""秒数"
		/// @param args
		/// @code{csharp} "進む距離(px or cm)/秒数"
		/// @brief Move horizontal in ground
		/// When the event occurs, disable the input.
		/// Call stop () when input becomes available.
		/// @param"function_type""seconds"
		/// @param args
		/// @code{csharp} "distance (px or cm) / seconds"
		public void MoveHorizontal_EaseIn(string args) {
			ease = new Ease(Easing.CircEaseIn);
			StartCoroutine(MoveHorizontal(args, ease));
		}

		/// \~ja
		/// @brief 地上で水平方向に移動
		/// このイベント発生時は入力禁止にする。
		/// また入力可能になったタイミングでStop()を呼び出す。
		/// @param"関数型""秒数"
		/// @param args
		/// @code{csharp} "進む距離(px or cm)/秒数"
		/// @brief Move horizontal in ground
		/// When the event occurs, disable the input.
		/// Call stop () when input becomes available.
		/// @param"function_type""seconds"
		/// @param args
		/// @code{csharp} "distance (px or cm) / seconds"
		public void MoveHorizontal_EaseOut(string args) {
			ease = new Ease(Easing.CircEaseOut);
			StartCoroutine(MoveHorizontal(args, ease));
		}

		/// <summary>
		///     ステップ
		/// </summary>
		public void Step(string args) {
			ease = new Ease(Easing.Linear);
			StartCoroutine(MoveHorizontal(args, ease, true));
		}

		/// <summary>
		///     水平方向の移動
		/// </summary>
		/// <param name="args">Arguments.</param>
		/// <param name="ease">Ease.</param>
		/// <param name="isStep">If set to <c>true</c> is step.</param>
		private IEnumerator MoveHorizontal(string args, Ease ease, bool isStep = false) {
			// The inner enumerator is registered before it runs so that Stop() can find it and
			// halt it part-way.
			IEnumerator c = isStep ? StepCoroutine(args, ease) : MoveHorizontalCoroutine(args, ease);

			moveHorizontalCoroutines.Add(c);
			yield return StartCoroutine(c);

			// Stop() may already have cleared the list, hence the membership check before
			// removing.
			if (moveHorizontalCoroutines.Contains(c)) {
				moveHorizontalCoroutines.Remove(c);
			}
		}

		/// <summary>
		///     水平方向の移動
		/// </summary>
		/// <returns>The horizontal coroutine.</returns>
		/// <param name="args">Arguments.</param>
		/// <param name="ease">Ease.</param>
		private IEnumerator MoveHorizontalCoroutine(string args, Ease ease) {
			// Args are "distance/frames"; the distance is scaled by 0.01, so an arg of 150 over 30
			// frames moves 1.5 units across 30 fixed steps.
			string[] argsArray = args.GetArgs();
			float distance = argsArray[0].ToSingle() * 0.01f;
			float frame = argsArray[1].ToSingle();

			// The sign is fixed when the move starts, so turning mid-move does not reverse it.
			if (IsFacingLeft()) {
				distance *= -1;
			}

			// Each step adds only the change in the eased value since the last step, so other
			// forces on the position during the move are kept rather than overwritten.
			float prevDiff = 0;
			float diff = 0;
			for (float t = 0; t < frame; t++) {
				// During hit-stop the move is paused with the position held; t does not advance,
				// so the full distance is still covered afterwards.
				while (actor.IsHitstopping) {
					yield return StartCoroutine(StopMovement());
				}

				yield return new WaitForFixedUpdate();
				var position = actorTransform.position;
				// The loop stops at t = frame - 1, so the eased value never reaches its end and
				// the last step of the distance is not applied.
				diff = (float)ease(t, 0, distance, frame);
				position.x += diff - prevDiff;
				position.z = transform.parent.position.z;
				prevDiff = diff;
				actorTransform.position = position;
			}
		}

		/// <summary>
		///     ステップコルーチン
		/// </summary>
		/// <returns>The coroutine.</returns>
		/// <param name="args">Arguments.</param>
		/// <param name="ease">Ease.</param>
		private IEnumerator StepCoroutine(string args, Ease ease) {
			string[] argsArray = args.GetArgs();
			// Distance scales with agility relative to 600: Agi 300 halves the step, Agi 1200
			// doubles it.
			float baseAgi = 600f;
			float distance = (argsArray[0].ToSingle() * 0.01f) * (actor.Status.Agi / baseAgi);
			float frame = argsArray[1].ToSingle();

			if (IsFacingLeft()) {
				distance *= -1;
			}

			float prevDiff = 0;
			float diff = 0;
			// Unlike the other moves, a step has no hit-stop pause and keeps moving during
			// hit-stop.
			for (float t = 0; t < frame; t++) {
				yield return new WaitForFixedUpdate();
				var position = actorTransform.position;
				diff = (float)ease(t, 0, distance, frame);
				position.x += diff - prevDiff;
				prevDiff = diff;
				actorTransform.position = position;
			}
		}

		/// <summary>
		///     Y軸への移動（線形移動）
		/// </summary>
		/// <param name="args">Arguments.</param>
		public void MoveAxis_Linear(string args) {
			ease = new Ease(Easing.Linear);
			StartCoroutine(MoveAxis(args, ease));
		}

		/// <summary>
		///     Y軸への移動（加速移動）
		/// </summary>
		/// <param name="args">Arguments.</param>
		public void MoveAxis_EaseIn(string args) {
			ease = new Ease(Easing.CircEaseIn);
			StartCoroutine(MoveAxis(args, ease));
		}

		/// <summary>
		///     Y軸への移動（減速移動）
		/// </summary>
		/// <param name="args">Arguments.</param>
		public void MoveAxis_EaseOut(string args) {
			ease = new Ease(Easing.CircEaseOut);
			StartCoroutine(MoveAxis(args, ease));
		}

		/// <summary>
		///     Y軸への移動（汎用）
		/// </summary>
		/// <param name="args">Arguments.</param>
		/// <param name="ease">Ease.</param>
		private IEnumerator MoveAxis(string args, Ease ease) {
			IEnumerator c = MoveAxisCoroutine(args, ease);

			moveAxisCoroutines.Add(c);
			yield return StartCoroutine(c);

			if (moveAxisCoroutines.Contains(c)) {
				moveAxisCoroutines.Remove(c);
			}
		}

		/// <summary>
		///     Y軸への移動（コルーチン）
		/// </summary>
		/// <returns>The move coroutine.</returns>
		/// <param name="args">Arguments.</param>
		/// <param name="ease">Ease.</param>
		private IEnumerator MoveAxisCoroutine(string args, Ease ease) {
			string[] argsArray = args.GetArgs();
			float distance = argsArray[0].ToSingle() * 0.01f;
			float frame = argsArray[1].ToSingle();
			float prevDiff = 0;
			float diff = 0;
			// The bound is t <= frame, so the eased curve reaches its full value and runs one more
			// fixed step than the horizontal move.
			for (float t = 0; t <= frame; t++) {
				while (actor.IsHitstopping) {
					yield return StartCoroutine(StopMovement());
				}

				yield return new WaitForFixedUpdate();
				Vector2 position = actorTransform.position;
				diff = (float)ease(t, 0, distance, frame);
				position.y += diff - prevDiff;
				prevDiff = diff;
				actorTransform.position = position;
			}
		}

		/// <summary>
		///     X座標位置への移動（線形移動）
		/// </summary>
		/// <param name="args">Arguments.</param>
		public void MovePointX_Linear(string args) {
			ease = new Ease(Easing.Linear);
			StartCoroutine(MovePointX(args, ease));
		}

		/// <summary>
		///     X座標位置への移動（加速移動）
		/// </summary>
		/// <param name="args">Arguments.</param>
		public void MovePointX_EaseIn(string args) {
			ease = new Ease(Easing.CircEaseIn);
			StartCoroutine(MovePointX(args, ease));
		}

		/// <summary>
		///     X座標位置への移動（減速移動）
		/// </summary>
		/// <param name="args">Arguments.</param>
		public void MovePointX_EaseOut(string args) {
			ease = new Ease(Easing.CircEaseOut);
			StartCoroutine(MovePointX(args, ease));
		}

		/// <summary>
		///     X座標位置への移動（汎用）
		/// </summary>
		/// <param name="args">Arguments.</param>
		/// <param name="ease">Ease.</param>
		private IEnumerator MovePointX(string args, Ease ease) {
			IEnumerator c = MovePointXCoroutine(args, ease);

			movePointXCoroutines.Add(c);
			yield return StartCoroutine(c);

			if (movePointXCoroutines.Contains(c)) {
				movePointXCoroutines.Remove(c);
			}
		}

		/// <summary>
		///     X座標位置への移動（コルーチン）
		/// </summary>
		/// <returns>The move coroutine.</returns>
		/// <param name="args">Arguments.</param>
		/// <param name="ease">Ease.</param>
		private IEnumerator MovePointXCoroutine(string args, Ease ease) {
			string[] argsArray = args.GetArgs();
			// The goal is turned into an offset from the position at the start; a goal of 200 from
			// x = 0.5 gives an offset of 1.5.
			float goalX = (argsArray[0].ToSingle() * 0.01f) - actorTransform.position.x;
			float frame = argsArray[1].ToSingle();

			float prevDiff = 0;
			float diff = 0;
			for (float t = 0; t <= frame; t++) {
				while (actor.IsHitstopping) {
					yield return StartCoroutine(StopMovement());
				}

				yield return new WaitForFixedUpdate();
				Vector2 position = actorTransform.position;
				diff = (float)ease(t, 0, goalX, frame);
				position.x += diff - prevDiff;
				prevDiff = diff;
				actorTransform.position = position;
			}
		}

		/// <summary>
		///     Y座標位置への移動（線形移動）
		/// </summary>
		/// <param name="args">Arguments.</param>
		public void MovePointY_EaseLinear(string args) {
			ease = new Ease(Easing.Linear);
			StartCoroutine(MovePointY(args, ease));
		}

		/// <summary>
		///     Y座標位置への移動（加速移動）
		/// </summary>
		/// <param name="args">Arguments.</param>
		public void MovePointY_EaseIn(string args) {
			ease = new Ease(Easing.CircEaseIn);
			StartCoroutine(MovePointY(args, ease));
		}

		/// <summary>
		///     Y座標位置への移動（減速移動）
		/// </summary>
		/// <param name="args">Arguments.</param>
		public void MovePointY_EaseOut(string args) {
			ease = new Ease(Easing.CircEaseOut);
			StartCoroutine(MovePointY(args, ease));
		}

		/// <summary>
		///     Y座標位置への移動
		/// </summary>
		/// <param name="args">Arguments.</param>
		/// <param name="ease">Ease.</param>
		private IEnumerator MovePointY(string args, Ease ease) {
			IEnumerator c = MovePointYCoroutine(args, ease);

			movePointYCoroutines.Add(c);
			yield return StartCoroutine(c);

			if (movePointYCoroutines.Contains(c)) {
				movePointYCoroutines.Remove(c);
			}
		}

		/// <summary>
		///     Y座標位置への移動
		/// </summary>
		/// <returns>The move coroutine.</returns>
		/// <param name="args">Arguments.</param>
		/// <param name="ease">Ease.</param>
		private IEnumerator MovePointYCoroutine(string args, Ease ease) {
			string[] argsArray = args.GetArgs();
			float goalY = (argsArray[0].ToSingle() * 0.01f) - actorTransform.position.y;
			float frame = argsArray[1].ToSingle();

			float prevDiff = 0;
			float diff = 0;
			for (float t = 0; t <= frame; t++) {
				while (actor.IsHitstopping) {
					yield return StartCoroutine(StopMovement());
				}

				yield return new WaitForFixedUpdate();
				Vector2 position = actorTransform.position;
				diff = (float)ease(t, 0, goalY, frame);
				position.y += diff - prevDiff;
				prevDiff = diff;
				actorTransform.position = position;
			}
		}

		/// <summary>
		///     動作停止
		/// </summary>
		/// <returns>The movement.</returns>
		private IEnumerator StopMovement() {
			// 動作停止
			Vector3 position = actor.transform.position;
			// Velocity is captured before the freeze and put back after it, so motion resumes at
			// the same speed.
			Vector2 velocity = actor.GetComponent<Rigidbody2D>().velocity;

			while (actor.IsHitstopping) {
				yield return new WaitForFixedUpdate();
				// The position is re-pinned every fixed step, so any motion during hit-stop is
				// undone.
				actor.transform.position = position;
			}

			actor.GetComponent<Rigidbody2D>().velocity = velocity;
		}

		/// <summary>
		///     テレポート
		/// </summary>
		/// <param name="args">Arguments.</param>
		public void Teleport(string args) {
			string[] argsArray = args.GetArgs();
			// Teleport args are used as they are, without the 0.01 scale used by the Move events.
			var targetPosX = argsArray[0].ToSingle();
			// Only X is mirrored when facing left; Y is taken as given.
			if (IsFacingLeft()) {
				targetPosX *= -1;
			}
			var position = new Vector3(targetPosX,
				argsArray[1].ToSingle(),
				actorTransform.position.z);
			actorTransform.position = position;
		}

		/// <summary>
		///     X座標のみテレポート
		/// </summary>
		/// <param name="x">The x coordinate.</param>
		public void Teleport_X(float x) {
			if (IsFacingLeft()) {
				x *= -1;
			}

			Vector3 position = new Vector3(x, actorTransform.position.y, actorTransform.position.z);
			actorTransform.position = position;
		}

		/// <summary>
		///     Y座標のみテレポート
		/// </summary>
		/// <param name="y">The y coordinate.</param>
		public void Teleport_Y(float y) {
			Vector3 position = new Vector3(actorTransform.position.x, y, actorTransform.position.z);
			actorTransform.position = position;
		}

		/// <summary>
		///     空中の高さを維持する
		/// </summary>
		/// <param name="y">The y coordinate.</param>
		public void Air(float y) {
			StartCoroutine(AirCoroutine(y));
		}

		/// <summary>
		///     空中の高さを維持するコルーチン
		///     ※高さを維持するコルーチンがあるまた同じ処理は行わない
		/// </summary>
		/// <returns>The coroutine.</returns>
		/// <param name="y">The y coordinate.</param>
		private IEnumerator AirCoroutine(float y) {
			// Only one hold is kept at a time; a second Air call while one runs is ignored, even
			// with a different height.
			if (0 < airCoroutines.Count)
				yield break;

			IEnumerator c = AirActual(y);

			airCoroutines.Add(c);
			yield return StartCoroutine(c);

			if (airCoroutines.Contains(c)) {
				airCoroutines.Remove(c);
			}
		}

		/// <summary>
		///     空中の高さを維持するための実動作
		/// </summary>
		/// <returns>The actual.</returns>
		/// <param name="stayPoint">Stay point.</param>
		private IEnumerator AirActual(float stayPoint) {
			// This loops until StopAir stops it; Stop() does not end it.
			while (true) {
				yield return new WaitForFixedUpdate();
				// Within 0.1 of the target no correction is made, which avoids jitter around the
				// hold height.
				if (Mathf.Abs(stayPoint - actorTransform.position.y) < 0.1f)
					continue;

				// Each fixed step moves by Agi × 0.01, at most the remaining distance; Agi 20 gives
				// 0.2 per step toward the target.
				float speed = Mathf.Min(actor.Status.Agi * 0.01f, Mathf.Abs(stayPoint - actorTransform.position.y));
				if (stayPoint < actorTransform.position.y) {
					speed *= -1f;
				}

				Vector2 position = actorTransform.position;
				position.y += speed;
				// 維持する高さに近づいた時の処理
				if (Mathf.Abs(stayPoint - position.y) < 0.1f) {
					position.y = stayPoint;
				}

				actorTransform.position = position;
			}
		}

		/// <summary>
		///     ジャンプ
		/// </summary>
		/// <param name="args">Arguments.</param>
		public void Jump(string args) {
			string[] argsArray = args.GetArgs();
			float force_x = argsArray[0].ToSingle();
			float force_y = argsArray[1].ToSingle();

			if (IsFacingLeft()) {
				force_x *= -1.0f;
			}

			myRigidBody2D.AddForce(new Vector2(force_x, force_y));
		}

		/// <summary>
		///     ホバリング
		/// </summary>
		/// <param name="args">Arguments.</param>
		public void Hover(string args) {
		}

		/// <summary>
		///     空中操作から通常操作
		/// </summary>
		public void Stop() {
			// 指定秒数ごとの移動
			moveHorizontalCoroutines.ForEach(c => {
				StopCoroutine(c);
			});
			moveHorizontalCoroutines.Clear();

			// 指定秒数ごとのY軸移動
			moveAxisCoroutines.ForEach(c => {
				StopCoroutine(c);
			});
			moveAxisCoroutines.Clear();

			// 指定座標への移動
			movePointXCoroutines.ForEach(c => {
				StopCoroutine(c);
			});
			movePointXCoroutines.Clear();

			// 指定座標への移動
			movePointYCoroutines.ForEach(c => {
				StopCoroutine(c);
			});
			movePointYCoroutines.Clear();
			// Clearing velocity as well as stopping the coroutines also halts any Jump force still
			// acting.
			myRigidBody2D.velocity = Vector2.zero;
		}

		/// <summary>
		///     オブジェクトの向きを反転させる
		/// </summary>
		public void Flip() {
			if (actor == null) return;
			Quaternion rotate = Quaternion.identity;
			// Facing is stored both as Y rotation and as Z scale sign; IsFacingLeft reads only the
			// rotation.
			Vector3 scale = new Vector3(actor.UnitSize, actor.UnitSize, 1f);
			if (IsFacingLeft()) {
				rotate = Quaternion.Euler(new Vector3(0, -180, 0));
			} else {
				scale = new Vector3(actor.UnitSize, actor.UnitSize, -1f);
			}

			transform.localRotation = rotate;
			transform.localScale = scale;
		}

		/// <summary>
		///     左を向かせる
		/// </summary>
		public void FaceLeft() {
			if (actor == null) return;
			transform.localRotation = Quaternion.identity;
			transform.localScale = new Vector3(actor.UnitSize, actor.UnitSize, -1f);
		}

		/// <summary>
		///     右を向かせる
		/// </summary>
		public void FaceRight() {
			if (actor == null) return;
			transform.localRotation = Quaternion.Euler(new Vector3(0, -180, 0));
			transform.localScale = new Vector3(actor.UnitSize, actor.UnitSize, 1f);
		}

		/// <summary>
		///     ステップ移動エフェクト
		/// </summary>
		public void StepEffect() {
			BattleLobbyManager battleLobbyManager = PhotonSingleton<BattleLobbyManager>.Instance;
			battleLobbyManager.PlayStepEffect(actorTransform.position, IsFacingLeft());
		}

		/// <summary>
		///     飛ぶ攻撃を開始した場合
		/// </summary>
		public void LeapStart() {
		}

		/// <summary>
		///     飛ぶ攻撃を終了した場合
		/// </summary>
		public void LeapEnd() {
		}

		/// <summary>
		///     特定の此岸を超えて移動し始めた場合
		/// </summary>
		public void ThroughStart() {
		}

		/// <summary>
		///     特定の此岸を超えて移動し終わった場合
		/// </summary>
		public void ThroughEnd() {
		}

		/// <summary>
		///     空中の高さ維持の停止
		/// </summary>
		public void StopAir() {
			airCoroutines.ForEach(c => {
				StopCoroutine(c);
			});

			airCoroutines.Clear();
		}

		/// <summary>
		///     左を向いているかどうか
		/// </summary>
		/// <returns>
		///     <c>true</c>, if facing left was ised, <c>false</c> otherwise.
		/// </returns>
		public bool IsFacingLeft() {
			// Facing left means zero Y rotation; FaceRight sets -180, which reads back as 180.
			return transform.localRotation.eulerAngles.y == 0;
		}

		/// <summary>
		///     アニメーションの停止処理
		/// </summary>
		/// <param name="anim">Animation</param>
		/// <returns>The animation.</returns>
		private IEnumerator StopAnimation(Animation anim) {
			// Does nothing unless hit-stop is already active when this is started.
			if (!actor.IsHitstopping)
				yield break;

			// ヒットストップに入った時の処理
			if (anim != null) {
				anim[anim.clip.name].speed = 0;
			}

			while (actor.IsHitstopping) {
				yield return new WaitForFixedUpdate();
			}

			// ヒットストップから脱した時の処理
			if (anim != null) {
				anim[anim.clip.name].speed = 1;
			}
		}

		private void CheckWorldSpaceEffectChangeFlag() {
			// The WorldSpaceEffect flag is set only when an Animator sits on this same object.
			if (gameObject.GetComponent<Animator>()) {
				gameObject.GetComponent<Animator>().SetBool("WorldSpaceEffect", true);
			}
		}
	}
}
