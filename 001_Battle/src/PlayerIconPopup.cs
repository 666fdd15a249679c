/*
 * Icon popup for player icons: it loads the image from the model's asset path and, on Start,
 * clears the material of the loader's Graphic when there is one.
 */
using UnityEngine;
using UnityEngine.UI;

public class PlayerIconPopup : IconPopup {

    Graphic UserIcon;
    bool isNewMaterial;

    void Start()
    {
        UserIcon = iconLoader.GetComponent<Graphic>();
        if (UserIcon != null)
        {
            UserIcon.material = null;
        }
    }

    void OnDetroy()
    {
        if (UserIcon != null && UserIcon.material != null && isNewMaterial)
        {
            DestroyImmediate(UserIcon.material);
        }
    }

    protected override void imageLoad(IconPopupModel model)
    {
        iconLoader.Load(model.runeAssetPath, false, true);
    }
}
