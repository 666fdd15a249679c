/*
 * Drives a unit image view with its own camera. Awake raises the camera's draw order, SetOtherInit
 * moves the whole hierarchy onto one layer and limits the camera to that layer, and SetImage loads
 * a unit's image with a separate alpha asset.
 */
using UnityEngine;
using UnityEngine.UI;
using UniRx;

public class SightUnitObjectsV2 : MonoBehaviour {
	
	public RawImage UnitColorImage;public Button BackButton;
	public UIAssetLoadController AssetLoad;
	public Camera SightUnitCamera;

	public void Awake()
	{
		if (SightUnitCamera == null)
		{
			return;
		}
		// Depth 110 makes this camera render after any camera with a lower depth, so its output is
		// drawn on top.
		SightUnitCamera.depth = 110;
	}

	public void SetOtherInit()
	{
		Transform[] ts = transform.GetComponentsInChildren<Transform>(true);
		foreach (Transform t in ts)
		{
			// The true argument includes inactive children, so objects enabled later are already
			// on layer 14.
			t.gameObject.layer = 14;
		}
		if (SightUnitCamera == null)
		{
			return;
		}
		// The mask keeps only layer 14, the layer just assigned, so this camera draws this
		// hierarchy and nothing else.
		SightUnitCamera.cullingMask = 1 << 14;
	}

	public void SetImage(int Unit_id, int Skin_id)
	{

		//動的にmaterialを作成
		UnitColorImage.material = new Material(UnitColorImage.material);

        // The size is set before LoadWithAlpha, which receives the color and alpha paths built
        // from the same unit and skin ids.
        AssetLoad.LoadUIsize = LoadingController.LOAD_UI_SIZE.L128x128;
        UnitAssetPath assetPath = new UnitAssetPath(Unit_id, Skin_id);
        AssetLoad.LoadWithAlpha(GMSingleton<GameManager>.Instance.IconLoader.GetUnitFullAssetPath(assetPath),
            GMSingleton<GameManager>.Instance.IconLoader.GetAlfaUnitFullAssetPath(assetPath));
	}
}
