/*
 * Turns a mouse press, drag and release into movement commands for the assigned actor.
 * OnPointerDown records the start point and press time, OnDrag updates the end point, and while
 * the pointer is held each Update writes a speed fraction to BattleLobbyManager and sends
 * actor.Run the direction from start to end. On release, a press shorter than
 * BattleLobbyManager.FlickTime becomes actor.Step in that direction, and a longer one becomes
 * actor.Idle. MouseControl draws the stick each frame: the base (Mouse) sits at the press point
 * and the knob (Pointer) is offset by the drag, clamped to maxRadius.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace BattleLobby {
	public class UserMovementEditorInput : MonoBehaviour, IDragHandler, IPointerDownHandler, IPointerUpHandler {
		// 最大移動量
		const float maxRadius = 36f;
		/// <summary>
		/// Vertical drift under 80 px still counts as plain Left or Right in GetCommand.
		/// </summary>
		const float margin = 80f;

		public Actor actor;
		Vector3 tempPosition = Vector3.zero;
		public GameObject Mouse;
		public Transform Pointer;
		public float PointerWidthPosition;
		public float PointerheightPosition;

		/// <summary>
		/// Time.time at press; OnPointerUp compares it with FlickTime to choose Step or Idle.
		/// </summary>
		float touchTime = 0;
		Vector2 startAt;
		Vector2 endAt;
		public bool onPressing = false;

		void IDragHandler.OnDrag (PointerEventData eventData) {
			if (!enabled || actor == null ||
               (actor != null && !actor.IsInit)) {
				return;
			}
			endAt = Input.mousePosition;
		}

		void Awake () {
			// Starts disabled, and every handler returns while disabled or while the actor is
			// missing or not initialized, so it must be enabled and given an actor first.
			enabled = false;
		}

		public void SetActor (Actor actor) {
			this.actor = actor;
		}

		public void OnPointerDown (PointerEventData eventData) {
			if (!enabled || actor == null ||
               (actor != null && !actor.IsInit)) {
				return;
			}
			startAt = Input.mousePosition;
			endAt = Input.mousePosition;
			touchTime = Time.time;
			onPressing = true;
		}

		public void OnPointerUp (PointerEventData eventData) {
			if (!enabled || actor == null ||
               (actor != null && !actor.IsInit)) {
				return;
			}

			if (Time.time - touchTime < BattleLobbyManager.FlickTime) {
				// ステップ
				actor.Step(GetCommand());
			} else {
				// 移動モーション移動の場合はアイドルへ
				actor.Idle(false);
			}
			// Release puts both speed factors back to 1, replacing the fractions GetSpeed wrote
			// while pressed.
			PhotonSingleton<BattleLobbyManager>.Instance.moveSpeedX = 1;
			PhotonSingleton<BattleLobbyManager>.Instance.moveSpeedY = 1;
			onPressing = false;
		}

		void Update () {
			// タッチ関連
			MouseControl();
			if (!onPressing) {
				return;
			}
			GetSpeed();

			if (actor != null) {
				// 移動モーション移動
				actor.Run(GetCommand());
			}
		}

		/// <summary>
		/// キー入力用メソッド
		/// </summary>
		/// <param name="dis"></param>
		private void InputKey (Vector2 dis) {
			// Treats dis as a drag from the origin; the flick timer is restarted only when the
			// actor is not already stepping.
			startAt = new Vector2(0, 0);
			endAt = dis;
			if (actor.GetAnimType() != UnitAnimName.Step &&
				actor.GetAnimType() != UnitAnimName.Backstep) {
				touchTime = Time.time;
			}
			onPressing = true;
		}

		public void GetSpeed () {
			Vector3 position = new Vector3(startAt.x, startAt.y, 100);
			tempPosition = new Vector3(endAt.x, endAt.y, 100);
			// Drag (30, -40) has length 50 and is clamped to length 36, giving (21.6, -28.8); the
			// absolute values over 36 give speeds 0.6 and 0.8.
			float moveSpeedX = Vector3.ClampMagnitude(tempPosition - position, maxRadius).x;
			float moveSpeedY = Vector3.ClampMagnitude(tempPosition - position, maxRadius).y;

			if (moveSpeedX < 0) {
				moveSpeedX *= -1;
			}
			if (moveSpeedY < 0) {
				moveSpeedY *= -1;
			}
			PhotonSingleton<BattleLobbyManager>.Instance.moveSpeedX = moveSpeedX / maxRadius;
			PhotonSingleton<BattleLobbyManager>.Instance.moveSpeedY = moveSpeedY / maxRadius;
		}

		Command GetCommand () {
			// dy is made positive only below -1, and any value under margin selects Right or Left.
			// From (100,100): end (200,150) gives dy 50, so Right; end (200,300) gives dy 200, so
			// UpRight. Up and Down need exactly equal x.
			var dy = startAt.y - endAt.y;
			if (dy < -1) {
				// dyが負の場合は絶対値に
				dy *= -1;
			}

			// 横方向への移動力の方が大きい場合 || 移動方向が上下左右どちらかに限られている場合 || 移動方向が右or左
			if ((startAt.x < endAt.x && dy < margin)) {
				return Command.Right;
			} 
			else if ((startAt.x > endAt.x && dy < margin)) {
				return Command.Left;
			} 
			// 右上方向 -> 移動力が同じ or 縦方向へ移動中
			else if (startAt.x < endAt.x && startAt.y < endAt.y) {
				return Command.UpRight;
			} 
			// 左上方向 -> 移動力が同じ or 縦方向へ移動中
			else if (startAt.x > endAt.x && startAt.y < endAt.y) {
				return Command.UpLeft;
			} 
			// 右下方向 -> 移動力が同じ or 縦方向へ移動中
			else if (startAt.x < endAt.x && startAt.y > endAt.y) {
				return Command.DownRight;
			} 
			// 左下方向 -> 移動力が同じ or 縦方向へ移動中
			else if (startAt.x > endAt.x && startAt.y > endAt.y) {
				return Command.DownLeft;
			} 
			else if (startAt.x == endAt.x && startAt.y < endAt.y) {
				return Command.Up;
			} 
			else if (startAt.x == endAt.x && startAt.y > endAt.y) {
				return Command.Down;
			} 
			else {
				return Command.None;
			}
		}

		/// <summary>
		/// マウスを取得して、カーソルを作るメソッド
		/// </summary>
		private void MouseControl () {
			// マウスの位置から円を作るメソッド
			if (onPressing) {
				tempPosition = new Vector3(startAt.x, startAt.y, 100);
				tempPosition.z = 0;
				Battle.LocatorController locator = gameObject.GetComponent<Battle.LocatorController>();
				// The stick base follows the press point and is moved only when the locator
				// position differs.
				if (Mouse.transform.position != locator.getLocatorPosition(startAt)) {
					Mouse.transform.position = locator.getLocatorPosition(startAt);
				}
				Vector3 position = new Vector3(startAt.x, startAt.y, 100);
				tempPosition = new Vector3(endAt.x, endAt.y, 100);
				tempPosition.z = 0;
				Pointer.position = Mouse.transform.position + Vector3.ClampMagnitude(tempPosition - position, maxRadius);
				Mouse.SetActive(true);
			} else {
				Mouse.SetActive(false);
				Battle.LocatorController locator = gameObject.GetComponent<Battle.LocatorController>();
				// At rest the stick is hidden and parked at fractions of the screen size; for
				// example, 0.1 of a 1920 px width gives x 192.
				Mouse.transform.position = locator.getLocatorPosition(new Vector2(Screen.width * PointerWidthPosition, Screen.height * PointerheightPosition));
				Pointer.position = Mouse.transform.position;
			}
		}
	}
}
