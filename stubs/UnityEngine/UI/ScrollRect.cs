// Stand-in for Unity (UnityEngine.UI): ScrollRect (drags move its content), layout components, CanvasScaler and GraphicRaycaster; layout values are held, not computed.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class ScrollRect : UIBehaviour, IInitializePotentialDragHandler, IBeginDragHandler, IDragHandler, IEndDragHandler
	{
		public enum MovementType { Unrestricted, Elastic, Clamped }
		[Serializable] public class ScrollRectEvent : UnityEvent<Vector2> { }
		Vector2 m_Normalized;
		public RectTransform content { get; set; }
		public bool horizontal { get; set; } = true;
		public bool vertical { get; set; } = true;
		public MovementType movementType { get; set; } = MovementType.Elastic;
		public bool inertia { get; set; } = true;
		public Vector2 velocity { get; set; }
		public Scrollbar verticalScrollbar { get; set; }
		public ScrollRectEvent onValueChanged { get; set; } = new ScrollRectEvent();
		public Vector2 normalizedPosition
		{
			get { return m_Normalized; }
			set
			{
				if (m_Normalized == value) return;
				m_Normalized = value;
				if (verticalScrollbar != null) verticalScrollbar.value = value.y;
				onValueChanged.Invoke(value);
			}
		}
		public float verticalNormalizedPosition { get { return m_Normalized.y; } set { normalizedPosition = new Vector2(m_Normalized.x, value); } }
		public void StopMovement() { velocity = Vector2.zero; }
		public virtual void OnInitializePotentialDrag(PointerEventData eventData) { velocity = Vector2.zero; }
		public virtual void OnBeginDrag(PointerEventData eventData) { }
		/// <summary>
		/// Moves content by the raw delta with no clamping or elasticity, and onValueChanged gets
		/// the unchanged stored position; Unity bounds the move by movementType.
		/// </summary>
		public virtual void OnDrag(PointerEventData eventData)
		{
			if (!IsActive() || content == null) return;
			var d = eventData.delta;
			if (!horizontal) d.x = 0f;
			if (!vertical) d.y = 0f;
			content.anchoredPosition += d;
			onValueChanged.Invoke(m_Normalized);
		}
		public virtual void OnEndDrag(PointerEventData eventData) { }
	}

	public abstract class LayoutGroup : UIBehaviour
	{
		public RectOffset padding { get; set; } = new RectOffset();
	}

	public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup
	{
		public float spacing { get; set; }
	}

	public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup { }
	public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup { }

	public class GridLayoutGroup : LayoutGroup
	{
		public Vector2 spacing { get; set; }
		public int constraintCount { get; set; } = 2;
	}

	public class LayoutElement : UIBehaviour
	{
		public bool ignoreLayout { get; set; }
		public float preferredWidth { get; set; } = -1f;
		public float preferredHeight { get; set; } = -1f;
	}

	public static class LayoutRebuilder
	{
		public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot) { }
	}

	public class CanvasScaler : UIBehaviour
	{
		public Vector2 referenceResolution { get; set; } = new Vector2(800, 600);
	}

	public class GraphicRaycaster : BaseRaycaster { }
}
