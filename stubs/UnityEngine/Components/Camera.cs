// Stand-in for Unity (UnityEngine): Camera (projection maths over the Screen size), Canvas, CanvasGroup and RectTransformUtility.
using System;

namespace UnityEngine
{
	public enum CameraClearFlags { Skybox = 1, Color = 2, SolidColor = 2, Depth = 3, Nothing = 4 }
	public enum RenderMode { ScreenSpaceOverlay, ScreenSpaceCamera, WorldSpace }

	public sealed class Camera : Behaviour
	{
		public static Camera[] allCameras => Array.FindAll(FindObjectsOfType<Camera>(), c => c.isActiveAndEnabled);
		public static Camera main
		{
			get
			{
				Camera first = null;
				foreach (var c in FindObjectsOfType<Camera>())
				{
					if (!c.isActiveAndEnabled) continue;
					if (c.CompareTag("MainCamera")) return c;
					// With no camera tagged MainCamera this falls back to the first active camera,
					// unlike Unity, which returns null then.
					if (first == null) first = c;
				}
				return first;
			}
		}
		public bool orthographic { get; set; }
		public float orthographicSize { get; set; } = 5f;
		public float fieldOfView { get; set; } = 60f;
		public float depth { get; set; }
		public int cullingMask { get; set; } = -1;
		public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
		public RenderTexture targetTexture { get; set; }
		public Rect rect { get; set; } = new Rect(0, 0, 1, 1);
		Rect pixelRect => targetTexture != null ? new Rect(0, 0, targetTexture.width, targetTexture.height) : new Rect(rect.x * Screen.width, rect.y * Screen.height, rect.width * Screen.width, rect.height * Screen.height);
		public float aspect => pixelRect.height > 0 ? pixelRect.width / pixelRect.height : 1f;
		float HalfHeight(float z) => orthographic ? orthographicSize : Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad) * z;

		public Vector3 WorldToViewportPoint(Vector3 position)
		{
			var p = Quaternion.Inverse(transform.rotation) * (position - transform.position);
			float h = HalfHeight(p.z);
			if (h == 0f) h = 1e-6f;
			return new Vector3(p.x / (2f * h * aspect) + 0.5f, p.y / (2f * h) + 0.5f, p.z);
		}
		public Vector3 ViewportToWorldPoint(Vector3 position)
		{
			float h = HalfHeight(position.z);
			var p = new Vector3((position.x - 0.5f) * 2f * h * aspect, (position.y - 0.5f) * 2f * h, position.z);
			return transform.position + transform.rotation * p;
		}
		public Vector3 ScreenToViewportPoint(Vector3 position)
		{
			var r = pixelRect;
			return new Vector3((position.x - r.x) / r.width, (position.y - r.y) / r.height, position.z);
		}
		public Vector3 ViewportToScreenPoint(Vector3 position)
		{
			var r = pixelRect;
			return new Vector3(r.x + position.x * r.width, r.y + position.y * r.height, position.z);
		}
		public Vector3 WorldToScreenPoint(Vector3 position) => ViewportToScreenPoint(WorldToViewportPoint(position));
		public Vector3 ScreenToWorldPoint(Vector3 position) => ViewportToWorldPoint(ScreenToViewportPoint(position));
	}

	public sealed class Canvas : Behaviour
	{
		public RenderMode renderMode { get; set; }
		public Camera worldCamera { get; set; }
		public float planeDistance { get; set; } = 100f;
		public int sortingOrder { get; set; }
		public int sortingLayerID { get; set; }
		public bool overrideSorting { get; set; }
		public float scaleFactor { get; set; } = 1f;
	}

	public sealed class CanvasGroup : Behaviour
	{
		public float alpha { get; set; } = 1f;
		public bool interactable { get; set; } = true;
		public bool blocksRaycasts { get; set; } = true;
	}

	[Serializable]
	public class RectOffset
	{
		public int left, right, top, bottom;
		public RectOffset() { }
		public RectOffset(int left, int right, int top, int bottom) { this.left = left; this.right = right; this.top = top; this.bottom = bottom; }
	}

	public static class RectTransformUtility
	{
		public static bool ScreenPointToWorldPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector3 worldPoint)
		{
			var origin = (Vector3)screenPoint;
			var dir = Vector3.forward;
			if (cam != null)
			{
				origin = cam.ScreenToWorldPoint(new Vector3(screenPoint.x, screenPoint.y, 1f));
				dir = cam.ScreenToWorldPoint(new Vector3(screenPoint.x, screenPoint.y, 2f)) - origin;
			}
			var normal = rect.rotation * Vector3.back;
			float d = Vector3.Dot(dir, normal);
			if (Mathf.Abs(d) < 1e-6f) { worldPoint = Vector3.zero; return false; }
			worldPoint = origin + dir * (Vector3.Dot(rect.position - origin, normal) / d);
			return true;
		}
		public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
		{
			localPoint = Vector2.zero;
			if (!ScreenPointToWorldPointInRectangle(rect, screenPoint, cam, out var w)) return false;
			localPoint = rect.InverseTransformPoint(w);
			return true;
		}
	}
}
