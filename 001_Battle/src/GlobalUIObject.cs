using UnityEngine;

public class GlobalUIObject : SingletonMonoBehaviour<GlobalUIObject>
{
	/// <summary>
	/// Header sprites assigned in the inspector.
	/// </summary>
	public Sprite[] headerSprite;
}
