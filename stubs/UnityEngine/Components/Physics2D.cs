// Stand-in for Unity (UnityEngine): 2D colliders, Rigidbody2D and Physics2D queries (no simulation: bodies hold their values).
using System.Collections.Generic;

namespace UnityEngine
{
	public enum ForceMode2D { Force, Impulse }
	public enum RigidbodySleepMode2D { NeverSleep, StartAwake, StartAsleep }

	public class Collider2D : Behaviour
	{
		public bool isTrigger { get; set; }
		public Vector2 offset { get; set; }
		internal Vector2 Center => transform.TransformPoint(offset);
		public virtual bool OverlapPoint(Vector2 point) => false;
	}

	public sealed class BoxCollider2D : Collider2D
	{
		public Vector2 size { get; set; } = Vector2.one;
		public override bool OverlapPoint(Vector2 point)
		{
			var s = transform.lossyScale;
			var d = (Vector2)(Quaternion.Inverse(transform.rotation) * (point - Center));
			return Mathf.Abs(d.x) <= Mathf.Abs(size.x * s.x) / 2f && Mathf.Abs(d.y) <= Mathf.Abs(size.y * s.y) / 2f;
		}
	}

	public sealed class CircleCollider2D : Collider2D
	{
		public float radius { get; set; } = 0.5f;
		public override bool OverlapPoint(Vector2 point)
		{
			var s = transform.lossyScale;
			return (point - Center).magnitude <= radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Abs(s.y));
		}
	}

	public sealed class Rigidbody2D : Component
	{
		public Vector2 velocity { get; set; }
		public Vector2 position { get { return transform.position; } set { transform.position = new Vector3(value.x, value.y, transform.position.z); } }
		public float rotation { get; set; }
		public float gravityScale { get; set; } = 1f;
		public float drag { get; set; }
		public float angularDrag { get; set; } = 0.05f;
		public float mass { get; set; } = 1f;
		public bool isKinematic { get; set; }
		public RigidbodySleepMode2D sleepMode { get; set; } = RigidbodySleepMode2D.StartAwake;
		public void AddForce(Vector2 force, ForceMode2D mode = ForceMode2D.Force)
		{
			// Velocity changes at once here, where in Unity a Force-mode push only shows in
			// velocity after the next physics step.
			velocity += mode == ForceMode2D.Impulse ? force / mass : force * (Time.fixedDeltaTime / mass);
		}
		public void WakeUp() { }
		public void Sleep() { velocity = Vector2.zero; }
	}

	public class Collision2D
	{
		public Collider2D collider { get; internal set; }
		public GameObject gameObject => collider?.gameObject;
		public Transform transform => collider?.transform;
	}

	public static class Physics2D
	{
		static readonly HashSet<int> ignored = new HashSet<int>();
		static int Key(int a, int b) => a < b ? a * 32 + b : b * 32 + a;
		public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore = true) { if (ignore) ignored.Add(Key(layer1, layer2)); else ignored.Remove(Key(layer1, layer2)); }
		public static bool GetIgnoreLayerCollision(int layer1, int layer2) => ignored.Contains(Key(layer1, layer2));
		public static Collider2D OverlapPoint(Vector2 point)
		{
			foreach (var c in Object.FindObjectsOfType<Collider2D>()) if (c.enabled && c.OverlapPoint(point)) return c;
			return null;
		}
	}
}
