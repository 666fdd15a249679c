// Stand-in for Unity (UnityEngine): the immediate-mode GUI (nothing is drawn or clicked), and LayerMask.
using System.Collections.Generic;

namespace UnityEngine
{
	public static class GUI
	{
		public static bool Button(Rect position, string text) => false;
		public static string TextField(Rect position, string text) => text;
	}

	public struct LayerMask
	{
		static readonly List<string> names = new List<string> { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "" };
		int m_Mask;
		public int value { get { return m_Mask; } set { m_Mask = value; } }
		public static implicit operator int(LayerMask m) => m.m_Mask;
		public static implicit operator LayerMask(int i) => new LayerMask { m_Mask = i };
		public static int NameToLayer(string layerName)
		{
			if (string.IsNullOrEmpty(layerName)) return -1;
			var i = names.IndexOf(layerName);
			if (i < 0 && names.Count < 32) { names.Add(layerName); i = names.Count - 1; }
			return i;
		}
	}
}
