using UnityEngine;
using UnityEngine.UI;

public class GradientColor : BaseMeshEffect
{
	/// <summary>
	/// All four edge colours default to white.
	/// </summary>
	public Color colorTop = Color.white;
	public Color colorBottom = Color.white;
	public Color colorLeft = Color.white;
	public Color colorRight = Color.white;
}
