/*
 * After the base setup, shows LockText when the model is a locked GuildIconPopupModel. Any other
 * model leaves LockText as it was.
 */
using UnityEngine.UI;

public class GuildIconPopupController : PlayerIconPopup
{
    public Text LockText;

    public override void Set(PopupModel model)
    {
        base.Set(model);
        var tmpModel = model as GuildIconPopupModel;
        if (tmpModel == null)
        {
            return;
        }
        LockText.gameObject.SetActive(!tmpModel.isUnlock);
    }
}
