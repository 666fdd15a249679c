/*
 * Loads the stack icon for a stack id into its image, and does nothing when no image is assigned.
 */
using UnityEngine;
using UnityEngine.UI;

public class AwakeStackIconController : MonoBehaviour
{
	public RawImage IconImage;

	public void Init(int stackId)
	{
		if (IconImage != null)
		{
			GMSingleton<GameManager>.Instance.IconLoader.DownLoadStackImage(IconImage, stackId);
		}
	}
}
