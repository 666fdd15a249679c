/*
 * Moves its RectTransform 50 units per frame along x for 60 frames, 3000 in total, in the negative
 * direction when isUp is set, then destroys its GameObject.
 */
using System.Collections;
using UnityEngine;

public class PopupBaseSlideController : MonoBehaviourCustom {
	public bool isUp;

	private float dlt = 50f;
	private float maxX = 1875f;

	private IEnumerator Start() {
		dlt *= isUp ? -1 : 1;
		maxX *= isUp ? -1 : 1;

		var rect = GetComponent<RectTransform>();

		var count = 0; 
		while(count < 60) {
			yield return 0;
			var pos = (Vector3)rect.anchoredPosition;
			pos.x += dlt;
			rect.anchoredPosition = pos;
			count ++;
		}

		Destroy(gameObject);
	}
}
