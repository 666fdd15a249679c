// Stand-in for Unity (UnityEngine.UI): selectable uGUI controls (Button, Toggle, Slider, Scrollbar, InputField) holding their values and raising their UnityEvents.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	[Serializable]
	public struct ColorBlock
	{
		public Color normalColor { get; set; }
		public Color highlightedColor { get; set; }
		public Color pressedColor { get; set; }
		public Color disabledColor { get; set; }
		public static ColorBlock defaultColorBlock => new ColorBlock { normalColor = Color.white, highlightedColor = new Color(0.96f, 0.96f, 0.96f), pressedColor = new Color(0.78f, 0.78f, 0.78f), disabledColor = new Color(0.78f, 0.78f, 0.78f, 0.5f) };
	}

	public class Selectable : UIBehaviour, IPointerDownHandler
	{
		public enum Transition { None, ColorTint, SpriteSwap, Animation }
		public bool interactable { get; set; } = true;
		public Transition transition { get; set; } = Transition.ColorTint;
		[SerializeField] Graphic m_TargetGraphic;
		public Graphic targetGraphic { get { if (m_TargetGraphic == null) m_TargetGraphic = GetComponent<Graphic>(); return m_TargetGraphic; } set { m_TargetGraphic = value; } }
		public ColorBlock colors { get; set; } = ColorBlock.defaultColorBlock;
		public Image image { get { return targetGraphic as Image; } set { targetGraphic = value; } }
		public Animator animator => GetComponent<Animator>();
		protected bool Clickable
		{
			get
			{
				if (!IsActive() || !interactable) return false;
				foreach (var g in GetComponentsInParent<CanvasGroup>()) if (!g.interactable) return false;
				return true;
			}
		}
		public virtual void Select() { EventSystem.current.SetSelectedGameObject(gameObject); }
		/// <summary>
		/// eventData is ignored, so any pointer button counts here and in the clicks below; Unity
		/// reacts to the left button only.
		/// </summary>
		public virtual void OnPointerDown(PointerEventData eventData) { if (Clickable) Select(); }
	}

	public class Button : Selectable, IPointerClickHandler
	{
		[Serializable] public class ButtonClickedEvent : UnityEvent { }
		public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();
		public virtual void OnPointerClick(PointerEventData eventData) { if (Clickable) onClick.Invoke(); }
	}

	public class Toggle : Selectable, IPointerClickHandler
	{
		[Serializable] public class ToggleEvent : UnityEvent<bool> { }
		bool m_IsOn;
		public ToggleEvent onValueChanged = new ToggleEvent();
		public bool isOn { get { return m_IsOn; } set { if (m_IsOn == value) return; m_IsOn = value; onValueChanged.Invoke(value); } }
		public virtual void OnPointerClick(PointerEventData eventData) { if (Clickable) isOn = !isOn; }
	}

	public class Slider : Selectable
	{
		[Serializable] public class SliderEvent : UnityEvent<float> { }
		float m_Value, m_MinValue, m_MaxValue = 1f;
		public SliderEvent onValueChanged { get; set; } = new SliderEvent();
		public RectTransform fillRect { get; set; }
		public float value { get { return m_Value; } set { var v = Mathf.Clamp(value, m_MinValue, m_MaxValue); if (v == m_Value) return; m_Value = v; onValueChanged.Invoke(v); } }
	}

	public class Scrollbar : Selectable
	{
		float m_Value, m_Size = 0.2f;
		/// <summary>
		/// Unlike Unity's Scrollbar, setting value here raises no event, as this stub has no
		/// onValueChanged.
		/// </summary>
		public float value { get { return m_Value; } set { m_Value = Mathf.Clamp01(value); } }
		public float size { get { return m_Size; } set { m_Size = Mathf.Clamp01(value); } }
	}

	public class InputField : Selectable
	{
		public delegate char OnValidateInput(string text, int charIndex, char addedChar);
		[Serializable] public class SubmitEvent : UnityEvent<string> { }
		[Serializable] public class OnChangeEvent : UnityEvent<string> { }
		string m_Text = "";
		public int characterLimit { get; set; }
		public SubmitEvent onEndEdit { get; set; } = new SubmitEvent();
		public OnChangeEvent onValueChanged { get; set; } = new OnChangeEvent();
		public OnChangeEvent onValueChange { get { return onValueChanged; } set { onValueChanged = value; } }
		public OnValidateInput onValidateInput { get; set; }
		public Graphic placeholder { get; set; }
		public Text textComponent { get; set; }
		public string text
		{
			get { return m_Text; }
			set
			{
				var v = value ?? "";
				if (characterLimit > 0 && v.Length > characterLimit) v = v.Substring(0, characterLimit);
				if (m_Text == v) return;
				m_Text = v;
				if (textComponent != null) textComponent.text = v;
				onValueChanged.Invoke(v);
			}
		}
	}
}
