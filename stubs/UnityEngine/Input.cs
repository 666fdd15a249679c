// Stand-in for Unity (UnityEngine): Input with no device attached (no keys, no touches, mouse at the origin).
namespace UnityEngine
{
	public enum KeyCode { None = 0, Escape = 27, A = 97, D = 100, S = 115, W = 119 }
	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public struct Touch
	{
		public int fingerId { get; set; }
		public Vector2 position { get; set; }
		public TouchPhase phase { get; set; }
	}

	public static class Input
	{
		public static bool GetKey(KeyCode key) => false;
		public static bool GetKeyDown(KeyCode key) => false;
		public static bool GetKeyUp(KeyCode key) => false;
		public static bool GetMouseButton(int button) => false;
		public static bool GetMouseButtonDown(int button) => false;
		public static bool GetMouseButtonUp(int button) => false;
		public static Vector3 mousePosition => Vector3.zero;
		public static int touchCount => 0;
		public static Touch[] touches => new Touch[0];
		public static Touch GetTouch(int index) => throw new System.ArgumentException("Index out of bounds.");
	}
}
