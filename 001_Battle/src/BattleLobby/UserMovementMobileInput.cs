/*
 * Drives the actor from a touch stick. OnPointerDown takes the finger id of the newest touch and
 * ignores further presses until release, so one finger controls the stick. Each Update looks up
 * that finger's touch and sets the start and end points from its phase. While the finger is Began,
 * Moved or Stationary, Update writes speed fractions to BattleLobbyManager and sends actor.Run a
 * direction command. OnPointerUp chooses Step or Idle from the press duration, then InitPosition
 * parks both points at a sentinel and resets the speeds to 1. Nothing runs, and the stick is
 * hidden, unless the component is enabled, has an actor and the lobby manager reports InRoom.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Battle;

namespace BattleLobby {
	/// <summary>
	/// 自身の移動を取得するStick入力
	/// </summary>
	public class UserMovementMobileInput : MonoBehaviour, IPointerDownHandler, IPointerUpHandler {
		// 最大移動量
		const float maxRadius = 62f;
		const float margin = 80f;

		// キャラを参照
		public Actor actor;
		// カーソルの位置情報
		Vector3 controlPosition;
		Vector3 debugP;
		public GameObject Mouse;
		public bool onPressing = false;
		public Transform Pointer;
		public float PointerWidthPosition;
		public float PointerheightPosition;
		/// <summary>
		/// Sentinel meaning "no start yet"; OnMoved and OnStationary replace it with the first
		/// touch position they see.
		/// </summary>
		readonly Vector2 initPosition = new Vector2(9999, 9999);

		// タッチ関連
		TouchPhase phase;
		/// <summary>
		/// Id of the finger that opened the stick; GetMyTouch uses it to pick the touch out of
		/// Input.touches.
		/// </summary>
		int myFingerId;
		Vector2 startAt = Vector2.zero;
		Vector2 endAt = Vector2.zero;
		float touchTime = 0;
		Vector3 tempPosition = Vector3.zero;


		/// <summary>
		/// Awake
		/// </summary>
		void Awake () {
		}

		public void SetActor (Actor actor) {
			this.actor = actor;
		}

		/// <summary>
		/// タッチ開始（OnPointerUp / OnPointerUpには画面範囲指定がない）
		/// </summary>
		/// <param name="eventData">Event data.</param>
		public void OnPointerDown (PointerEventData eventData) {
			if (!enabled || actor == null ||
               (actor != null && !actor.IsInit) || onPressing) {
				return;
			}
			// Takes the last entry of Input.touches as the pressing finger.
			myFingerId = Input.touches[Input.touches.Length - 1].fingerId;
			touchTime = Time.time;
			onPressing = true;
		}

		/// <summary>
		/// タッチ終了（OnPointerUp / OnPointerUpには画面範囲指定がない）
		/// </summary>
		/// <param name="eventData">Event data.</param>
		public void OnPointerUp (PointerEventData eventData) {
			if (!enabled || actor == null ||
               (actor != null && !actor.IsInit)) {
				return;
			}

			// A release within FlickTime of the press becomes a Step in the drag direction; a
			// longer hold returns to Idle.
			if (Time.time - touchTime < BattleLobbyManager.FlickTime) {
				// ステップ
				actor.Step(GetCommand());
			} else {
				// 移動モーション移動の場合はアイドルへ
				actor.Idle(false);
			}
			InitPosition();
			onPressing = false;
		}

		/// <summary>
		/// Update
		/// </summary>
		void Update () {
			if (!enabled || (actor == null) || !PhotonSingleton<BattleLobbyManager>.Instance.InRoom) {
				Mouse.SetActive(false);
				return;
			}

			// タッチ関連
			MouseControl();
			if (!onPressing) {
				return;
			}

			Touch touch = GetMyTouch();

			// Ended, Canceled and any other phase return before GetSpeed and Run, so no Run is
			// sent that frame; OnPointerUp handles the release.
			switch (touch.phase) {
				case TouchPhase.Began:
					OnBegan(touch);
					break;
				case TouchPhase.Moved:
					OnMoved(touch);
					break;
				case TouchPhase.Stationary:
					OnStationary(touch);
					break;
				case TouchPhase.Ended:
					return;
				case TouchPhase.Canceled:
					return;
				default:
					return;
			}
			GetSpeed();

			// 移動モーション移動
			actor.Run(GetCommand());
		}

		/// <summary>
		/// Same as the editor stick but with radius 62: a drag of (31, 0) gives moveSpeedX 0.5, and
		/// any drag of 62 px or more on an axis gives 1.
		/// </summary>
		public void GetSpeed () {
			Vector3 position = new Vector3(startAt.x, startAt.y, 100);
			tempPosition = new Vector3(endAt.x, endAt.y, 100);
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

		/// <summary>
		/// タッチの開始地点を記録
		/// </summary>
		/// <param name="touch">Touch.</param>
		private void OnBegan (Touch touch) {
			startAt = touch.position;
			endAt = touch.position;
		}

		/// <summary>
		/// タッチの現在地を記録
		/// </summary>
		/// <param name="touch">Touch.</param>
		private void OnMoved (Touch touch) {
			// If Began was missed, or after a reset, the first moved position becomes the start,
			// so the stick centres where the finger is first seen.
			if (startAt == new Vector2(0, 0) || startAt == initPosition) {
				startAt = touch.position;
			}
			endAt = touch.position;
			Mouse.SetActive(true);
		}

		/// <summary>
		/// タッチを静止した時
		/// </summary>
		/// <param name="touch">Touch.</param>
		private void OnStationary (Touch touch) {
			if (startAt == new Vector2(0, 0) || startAt == initPosition) {
				startAt = touch.position;
			}
			endAt = touch.position;
		}

		/// <summary>
		/// タッチ放された時
		/// </summary>
		/// <param name="touch">Touch.</param>
		private void OnEnded (Touch touch) {
			endAt = touch.position;
		}

		/// <summary>
		/// 移動方向のコマンドを取得
		/// </summary>
		/// <returns>The command.</returns>
		private Command GetCommand () {
			// A vertical difference under 80 px gives Right or Left whenever x differs. Start
			// (100,100) and end (100,300) reaches Up, because x is equal and y grows.
			var dy = startAt.y - endAt.y;
			if (dy < -1) {
				// dyが負の場合は絶対値に
				dy *= -1;
			}

			// 横方向への移動力の方が大きい場合 || 移動方向が上下左右どちらかに限られている場合 || 移動方向が右or左
			if ((startAt.x < endAt.x && dy < margin)) {
				return Command.Right;
			} else if ((startAt.x > endAt.x && dy < margin)) {
				return Command.Left;
			} else if (startAt.x < endAt.x && startAt.y < endAt.y) {
				// 右上方向 -> 移動力が同じ or 縦方向へ移動中
				return Command.UpRight;
			} else if (startAt.x > endAt.x && startAt.y < endAt.y) {
				// 左上方向 -> 移動力が同じ or 縦方向へ移動中
				return Command.UpLeft;
			} else if (startAt.x < endAt.x && startAt.y > endAt.y) {
				// 右下方向 -> 移動力が同じ or 縦方向へ移動中
				return Command.DownRight;
			} else if (startAt.x > endAt.x && startAt.y > endAt.y) {
				// 左下方向 -> 移動力が同じ or 縦方向へ移動中
				return Command.DownLeft;
			} else if (startAt.x == endAt.x && startAt.y < endAt.y) {
				return Command.Up;
			} else if (startAt.x == endAt.x && startAt.y > endAt.y) {
				return Command.Down;
			} else {
				return Command.None;
			}
		}

		/// <summary>
		/// Gets my touch.
		/// </summary>
		private Touch GetMyTouch () {
			// 自身で操作していたタッチを取得する
			foreach (var touch in Input.touches) {
				if (touch.fingerId == myFingerId) {
					return touch;
				}
			}
			// If the recorded finger is not found, the newest touch is used instead.
			return Input.touches[Input.touches.Length - 1];
		}

		/// <summary>
		/// マウスを取得して、カーソルを作る
		/// </summary>
		private void MouseControl () {
			// マウスの位置から円を作るメソッド
			if (onPressing) {
				controlPosition = new Vector3(startAt.x, startAt.y, 100);
				controlPosition.z = 0;
				Battle.LocatorController locator = gameObject.GetComponent<Battle.LocatorController>();
				if (Mouse.transform.position != locator.getLocatorPosition(startAt)) {
					Mouse.transform.position = locator.getLocatorPosition(startAt);
				}

				// Let's 1136 : 640 setting.
				Vector2 keepScr = new Vector2(1136f / Screen.width, 640f / Screen.height);
				// Scales both points to a 1136×640 reference before clamping. On a 2272×1280
				// screen the factor is 0.5, so a 124 px drag becomes 62 and reaches the clamp.
				Vector3 position = new Vector3(startAt.x * keepScr.x, startAt.y * keepScr.y, 100);
				controlPosition = new Vector3(endAt.x * keepScr.x, endAt.y * keepScr.y, 100);
				controlPosition.z = 0;
				Pointer.position = Mouse.transform.position + Vector3.ClampMagnitude(controlPosition - position, maxRadius);
			} else {
				Mouse.SetActive(false);
				Battle.LocatorController locator = gameObject.GetComponent<Battle.LocatorController>();
				// At rest the stick is parked at fractions of the screen width and height.
				Mouse.transform.position = locator.getLocatorPosition(new Vector2(Screen.width * PointerWidthPosition, Screen.height * PointerheightPosition));
				Pointer.position = Mouse.transform.position;
			}
		}
		private void InitPosition () {
			// Both points become the sentinel so the next touch adopts a fresh start, and the
			// speeds go back to 1.
			startAt = initPosition;
			endAt = initPosition;
			PhotonSingleton<BattleLobbyManager>.Instance.moveSpeedX = 1;
			PhotonSingleton<BattleLobbyManager>.Instance.moveSpeedY = 1;
		}
	}
}
