// Stand-in for Unity (UnityEngine.Rendering): how a renderer casts shadows.
namespace UnityEngine.Rendering
{
	public enum ShadowCastingMode { Off, On, TwoSided, ShadowsOnly }
}
