// Stand-in for Unity (UnityEngine): Font and text layout, measured with fixed glyph widths (half a font size for ASCII, a full one otherwise).
namespace UnityEngine
{
	public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }

	public class Font : Object
	{
		public Font() { }
		public Font(string name) { this.name = name; }
	}

	public struct TextGenerationSettings
	{
		public Font font;
		public int fontSize;
		public float lineSpacing, scaleFactor;
		public bool resizeTextForBestFit;
		public int resizeTextMinSize, resizeTextMaxSize;
		public Vector2 generationExtents;
	}

	public sealed class TextGenerator
	{
		public int fontSizeUsedForBestFit { get; private set; }

		public bool Populate(string str, TextGenerationSettings settings)
		{
			float sf = settings.scaleFactor > 0f ? settings.scaleFactor : 1f, ls = settings.lineSpacing > 0f ? settings.lineSpacing : 1f;
			var ext = settings.generationExtents * sf;
			int size = Mathf.RoundToInt(settings.fontSize * sf);
			if (settings.resizeTextForBestFit)
			{
				int min = Mathf.RoundToInt(settings.resizeTextMinSize * sf);
				for (size = Mathf.RoundToInt(settings.resizeTextMaxSize * sf); size > min; size--)
				{
					var m = Measure(str, size, ls, ext.x);
					if (m.x <= ext.x && m.y <= ext.y) break;
				}
			}
			fontSizeUsedForBestFit = size;
			return true;
		}

		internal static Vector2 Measure(string str, float size, float lineSpacing, float wrapWidth)
		{
			float w = 0f, line = 0f;
			int lines = 1;
			foreach (var ch in str ?? "")
			{
				if (ch == '\n') { lines++; line = 0f; continue; }
				float cw = ch < 0x80 ? size * 0.5f : size;
				if (wrapWidth > 0f && line + cw > wrapWidth && line > 0f) { lines++; line = 0f; }
				line += cw;
				if (line > w) w = line;
			}
			return new Vector2(w, lines * size * lineSpacing);
		}
	}
}
