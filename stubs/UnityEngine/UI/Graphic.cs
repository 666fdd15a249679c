// Stand-in for Unity (UnityEngine.UI): uGUI graphics (Text, Image, RawImage), masks and mesh effects; they hold their values, nothing is drawn.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	[RequireComponent(typeof(RectTransform))]
	public abstract class Graphic : UIBehaviour
	{
		static Material s_Default;
		static Material defaultGraphicMaterial => s_Default ?? (s_Default = new Material(Shader.Find("UI/Default")));
		[SerializeField] protected Material m_Material;
		[SerializeField] protected Color m_Color = Color.white;
		public virtual Color color { get { return m_Color; } set { m_Color = value; } }
		public virtual Material material { get { return m_Material != null ? m_Material : defaultGraphicMaterial; } set { m_Material = value; } }
		public virtual Texture mainTexture => null;
		public RectTransform rectTransform => transform as RectTransform;
		public Canvas canvas => GetComponentInParent<Canvas>();
		public virtual void SetNativeSize() { }
		protected void SetSize(float w, float h) { if (rectTransform != null) rectTransform.sizeDelta = new Vector2(w, h); }
	}

	public abstract class MaskableGraphic : Graphic { }

	public class Text : MaskableGraphic
	{
		[SerializeField] protected string m_Text = "";
		public virtual string text { get { return m_Text; } set { m_Text = value ?? ""; } }
		public Font font { get; set; }
		public int fontSize { get; set; } = 14;
		public TextAnchor alignment { get; set; }
		public bool supportRichText { get; set; } = true;
		public bool resizeTextForBestFit { get; set; }
		public int resizeTextMinSize { get; set; } = 10;
		public int resizeTextMaxSize { get; set; } = 40;
		public TextGenerationSettings GetGenerationSettings(Vector2 extents) => new TextGenerationSettings
		{
			font = font, fontSize = fontSize, lineSpacing = 1f, scaleFactor = canvas != null ? canvas.scaleFactor : 1f, resizeTextForBestFit = resizeTextForBestFit,
			resizeTextMinSize = resizeTextMinSize, resizeTextMaxSize = resizeTextMaxSize, generationExtents = extents
		};
	}

	public class Image : MaskableGraphic
	{
		float m_FillAmount = 1f;
		public Sprite sprite { get; set; }
		public float fillAmount { get { return m_FillAmount; } set { m_FillAmount = Mathf.Clamp01(value); } }
		public override Texture mainTexture => sprite != null ? sprite.texture : null;
		public override void SetNativeSize() { if (sprite != null) SetSize(sprite.rect.width, sprite.rect.height); }
	}

	public class RawImage : MaskableGraphic
	{
		public Texture texture { get; set; }
		public Rect uvRect { get; set; } = new Rect(0, 0, 1, 1);
		public override Texture mainTexture => texture;
		public override void SetNativeSize() { if (texture != null) SetSize(texture.width * uvRect.width, texture.height * uvRect.height); }
	}

	public class Mask : UIBehaviour { }

	public abstract class BaseMeshEffect : UIBehaviour { }

	public class Shadow : BaseMeshEffect
	{
		public Color effectColor { get; set; } = new Color(0f, 0f, 0f, 0.5f);
	}

	public class Outline : Shadow { }
}
