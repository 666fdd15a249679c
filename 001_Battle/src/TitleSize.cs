/*
 * Scales the object by screen aspect divided by 1.775, never below 0.75; for example, 4:3 gives
 * 1.333 / 1.775 ≈ 0.751.
 */
using UnityEngine;

public class TitleSize : MonoBehaviour {
	private const float minSize = 0.75f;
	private const float DefaultAspect = 1.775f;
	void Awake() {

		float size = this.GetAspect() / DefaultAspect;

		if( size < minSize ) size = minSize;


		this.gameObject.transform.localScale = new Vector3(size,size,1.0f);
	}

	private float GetAspect()
	{
		return (float)Screen.width / (float)Screen.height;
	}
}
