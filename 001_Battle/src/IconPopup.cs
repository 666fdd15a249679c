/*
 * Popup that adds an icon image and a one-button layout to PopupObjects. Awake gives the icon's
 * RawImage or Image its own copy of its material. Set fills the base popup, loads the rune asset
 * when the model is an IconPopupModel, and hides the negative button when no negative action
 * exists.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class IconPopup : PopupObjects
{
    public UIAssetLoadController iconLoader;

    private void Awake()
    {
        if (iconLoader == null)
        {
            return;
        }

        var raw = iconLoader.GetComponent<RawImage>();
        if (raw != null)
        {
            // Giving this icon its own material copy keeps material changes from reaching other
            // graphics that share the original. When a RawImage exists, any Image is left
            // untouched.
            raw.material = new Material(raw.material);
            return;
        }

        var image = iconLoader.GetComponent<Image>();
        if (image != null)
        {
            image.material = new Material(image.material);
        }        
    }

    public override void Set(PopupModel model)
    {
        base.Set(model);

        var iconModel = model as IconPopupModel;
        if (iconModel != null)
        {
            imageLoad(iconModel);
        }

        if (model.negativeAction == null) 
        {
            negativeBtn.gameObject.SetActive(false);

            var posiTr = positiveBtn.transform.parent;
            // Only x is zeroed, which centres the positive button's parent horizontally and keeps
            // its height.
            posiTr.localPosition = new Vector3(0, posiTr.localPosition.y, 0);
        }
    }

    protected virtual void imageLoad(IconPopupModel model)
    {
        iconLoader.Load(model.runeAssetPath, false, true);
    }
}

public class IconPopupModel : PopupModel
{
    public string runeAssetPath;

    public void Set(string title, string detail, string runeAssetPath, string positiveLabel, string negativeLabel, UnityAction positiveAction, UnityAction negativeAction)
    {
        this.title = title;
        this.detail = detail;
        this.runeAssetPath = runeAssetPath;
        this.positiveLabel = positiveLabel;
        this.negativeLabel = negativeLabel;
        this.positiveAction = positiveAction;
        this.negativeAction = negativeAction;
    }
}
