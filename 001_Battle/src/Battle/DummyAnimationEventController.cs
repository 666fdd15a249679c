/*
 * Supplies public methods whose bodies are all empty, grouped under comments for timed movement,
 * teleporting, jumping, facing, cancelling, holding, leap toggles and effects, so a call to any of
 * them by name returns without changing anything.
 */
using UnityEngine;
namespace Battle {
	/// <summary>
	/// Being a MonoBehaviour, it only receives such calls once attached to a GameObject.
	/// </summary>
	public class DummyAnimationEventController : MonoBehaviour {

		//指定した時間でアニメーションをする
		public void MoveHorizontal_Linear(string args) {}
		public void MoveHorizontal_EaseIn(string args) {}
		public void MoveHorizontal_EaseOut(string args) {}
		public void MoveAxis_Linear(string args) {}
		public void MoveAxis_EaseIn(string args) {}
		public void MoveAxis_EaseOut(string args) {}
		public void MovePointX_Linear(string args) {}
		public void MovePointX_EaseIn(string args) {}
		public void MovePointX_EaseOut(string args) {}
		public void MovePointY_Linear(string args) {}
		public void MovePointY_EaseIn(string args) {}
		public void MovePointY_EaseOut(string args) {}

		//瞬間移動する
		public void Teleport(string args) {}
		/// <summary>
		/// These take a float rather than the string args of Teleport, so a caller has to pass a
		/// number to match the signature.
		/// </summary>
		public void Teleport_X(float x) {}
		public void Teleport_Y(float y) {}

		//ジャンプ、停止
		public void Air(float y) {}
		public void StopAir() {}
		public void Jump(string args) {}
		public void Hover(string args) {}
		public void Stop() {}

		//向きを反転させる
		public void Flip() {}
		public void FaceLeft() {}
		public void FaceRight() {}

		//ローリングをキャンセル
		public void Cancel() {}

		//溜めを実施
		public void Hold(int maxHoldTime) {}

		//発進溜めのオン・オフ
		public void LeapStart() {}
		public void LeapEnd() {}
		public void ThroughStart() {}
		public void ThroughEnd() {}

		//エフェクトを出す
		public void StepEffect() {}
		public void BackstepEffect() {}
		public void DownEffect() {}
		public void BoundEffect() {}
		public void EnemyHugeAttack() {}
		public void EnemyHugeAttackEnd() {}

		public void Effect_Tsuiju(string args) { }
		public void Effect_Tsuiju_Shashutsu(string args) { }

		public void Effect_Setti(string args) { }
		public void Effect_Setti_Shashutsu(string args) { }

		/// <summary>
		/// Like every parameter in the class, args is accepted and never read.
		/// </summary>
		public void Effect_JoujiHatsudou(string args) { }
	}
}
