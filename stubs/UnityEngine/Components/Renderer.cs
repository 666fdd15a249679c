// Stand-in for Unity (UnityEngine): materials, shaders, renderers, Graphics and GL, holding their values (nothing is drawn).
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class Shader : Object
	{
		static readonly Dictionary<string, Shader> shaders = new Dictionary<string, Shader>();
		public static Shader Find(string name)
		{
			if (string.IsNullOrEmpty(name)) return null;
			// Any non-empty name yields a shader here, unlike Unity, which returns null for a
			// shader it cannot find.
			if (!shaders.TryGetValue(name, out var s)) shaders[name] = s = new Shader { name = name };
			return s;
		}
		public static void WarmupAllShaders() { }
	}

	public class Material : Object
	{
		readonly Dictionary<string, object> props = new Dictionary<string, object>();
		Material() : this((Shader)null) { }
		public Material(Shader shader) { this.shader = shader; name = shader?.name ?? ""; }
		public Material(Material source) { shader = source.shader; name = source.name; foreach (var p in source.props) props[p.Key] = p.Value; }
		public Shader shader { get; set; }
		T Get<T>(string n, T d) => props.TryGetValue(n, out var v) && v is T t ? t : d;
		/// <summary>
		/// _Color and _MainTex always count as present here, where Unity answers from the shader's
		/// properties.
		/// </summary>
		public bool HasProperty(string n) => props.ContainsKey(n) || n == "_Color" || n == "_MainTex";
		public void SetColor(string n, Color c) { props[n] = c; }
		public void SetFloat(string n, float v) { props[n] = v; }
		public float GetFloat(string n) => Get(n, 0f);
		public void SetTexture(string n, Texture t) { props[n] = t; }
		public Texture GetTexture(string n) => Get<Texture>(n, null);
		public void SetTextureScale(string n, Vector2 s) { props[n + "_ST.s"] = s; }
		public Color color { get { return Get("_Color", Color.white); } set { SetColor("_Color", value); } }
		public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
		public Vector2 mainTextureOffset { get { return Get("_MainTex_ST.o", Vector2.zero); } set { props["_MainTex_ST.o"] = value; } }
		public Vector2 mainTextureScale { get { return Get("_MainTex_ST.s", Vector2.one); } set { SetTextureScale("_MainTex", value); } }
	}

	public class Renderer : Component
	{
		Material[] m_Shared = new Material[1];
		bool instanced;
		public bool enabled { get; set; } = true;
		public bool isVisible => enabled && gameObject.activeInHierarchy;
		public int sortingOrder { get; set; }
		public int sortingLayerID { get; set; }
		public Material sharedMaterial { get { return m_Shared.Length > 0 ? m_Shared[0] : null; } set { if (m_Shared.Length == 0) m_Shared = new Material[1]; m_Shared[0] = value; } }
		public Material material { get { return materials.Length > 0 ? m_Shared[0] : null; } set { sharedMaterial = value; } }
		public Material[] materials
		{
			get
			{
				if (!instanced)
				{
					instanced = true;
					for (int i = 0; i < m_Shared.Length; i++) m_Shared[i] = m_Shared[i] != null ? new Material(m_Shared[i]) { name = m_Shared[i].name + " (Instance)" } : new Material(Shader.Find("Standard"));
				}
				return (Material[])m_Shared.Clone();
			}
			set { m_Shared = (Material[])value.Clone(); instanced = true; }
		}
	}

	public static class Graphics
	{
		public static void SetRenderTarget(RenderTexture rt) { RenderTexture.active = rt; }
		public static void Blit(Texture source, RenderTexture dest, Material mat = null, int pass = -1) { mat?.SetTexture("_MainTex", source); }
	}

	public static class GL
	{
		public static void Clear(bool clearDepth, bool clearColor, Color backgroundColor) { }
	}

	public class MeshRenderer : Renderer { }
	public class SkinnedMeshRenderer : Renderer { }
	public class ParticleSystemRenderer : Renderer { }

	public sealed class SpriteRenderer : Renderer
	{
		public Sprite sprite { get; set; }
		public Color color { get; set; } = Color.white;
	}
}
