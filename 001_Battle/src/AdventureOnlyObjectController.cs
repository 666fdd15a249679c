using UnityEngine;

/// <summary>
/// Holds assets set in the inspector; nothing in this class loads or checks them.
/// </summary>
public class AdventureOnlyObjectController : MonoBehaviourCustom
{
	public Sprite Black01;
	public Sprite Black02;
	public Material GradMat;
	public Material GizaMat;
	public Material UserNameMat;
	public GameObject UserNamePopupPre;
}
