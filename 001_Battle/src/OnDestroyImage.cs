using UnityEngine;
using UnityEngine.UI;

public class OnDestroyImage : MonoBehaviour
{
	private void OnDestroy()
	{
		RawImage rawImage = GetComponent<RawImage>();
		if (rawImage == null || rawImage.texture == null) return;
		// The texture is destroyed with this object, including one assigned from elsewhere.
		Destroy(rawImage.texture);
		rawImage.texture = null;
	}
}
