// Stand-in for Unity (UnityEngine): blank asset types (Texture, Texture2D, RenderTexture, Sprite, AudioClip, TextAsset).

namespace UnityEngine
{
	public class Texture : Object
	{
		protected int m_Width, m_Height;
		public virtual int width { get { return m_Width; } set { m_Width = value; } }
		public virtual int height { get { return m_Height; } set { m_Height = value; } }
	}

	public sealed class Texture2D : Texture
	{
		internal Texture2D() : this(2, 2) { }
		public Texture2D(int width, int height) { m_Width = width; m_Height = height; }
		/// <summary>
		/// Only reads the PNG or JPEG size; Unity decodes the pixels.
		/// </summary>
		public bool LoadImage(byte[] bytes)
		{
			if (bytes == null || bytes.Length < 24) return false;
			if (bytes[0] == 0x89 && bytes[1] == 'P' && bytes[2] == 'N' && bytes[3] == 'G') { m_Width = BE(bytes, 16, 4); m_Height = BE(bytes, 20, 4); }
			else if (bytes[0] == 0xFF && bytes[1] == 0xD8)
			{
				int i = 2;
				while (i + 9 < bytes.Length && bytes[i] == 0xFF)
				{
					var m = bytes[i + 1];
					if (m >= 0xC0 && m <= 0xCF && m != 0xC4 && m != 0xC8 && m != 0xCC) { m_Height = BE(bytes, i + 5, 2); m_Width = BE(bytes, i + 7, 2); break; }
					i += 2 + BE(bytes, i + 2, 2);
				}
			}
			else return false;
			return true;
		}
		static int BE(byte[] b, int o, int n) { int v = 0; for (int i = 0; i < n; i++) v = v << 8 | b[o + i]; return v; }
	}

	public class RenderTexture : Texture
	{
		public int depth { get; set; }
		public bool enableRandomWrite { get; set; }
		public static RenderTexture active { get; set; }
		public RenderTexture(int width, int height, int depth) { m_Width = width; m_Height = height; this.depth = depth; }
		public static RenderTexture GetTemporary(int width, int height, int depthBuffer = 0) => new RenderTexture(width, height, depthBuffer);
		public static void ReleaseTemporary(RenderTexture temp) { }
		public void Release() { }
	}

	public sealed class Sprite : Object
	{
		public Texture2D texture { get; private set; }
		public Rect rect { get; private set; }
		public Vector2 pivot { get; private set; }
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f)
		{
			if (texture == null) return null;
			return new Sprite { texture = texture, rect = rect, pivot = Vector2.Scale(pivot, rect.size), name = texture.name };
		}
	}

	public sealed class AudioClip : Object
	{
		/// <summary>
		/// Fixed values here; Unity reports the clip's real length, samples and frequency.
		/// </summary>
		public float length => 0f;
		public int samples => 0;
		public int frequency => 44100;
	}

	public class TextAsset : Object
	{
		readonly string content = "";
		public TextAsset() { }
		public TextAsset(string text) { content = text; }
		public string text => content;
		public byte[] bytes => System.Text.Encoding.UTF8.GetBytes(content);
	}
}
