/*
 * Shows one solo ranking row, adding a user id and icon id to the base row data and loading the
 * icon after the base view has drawn the row; empty records and other data types get no icon.
 */
using UnityEngine;
using UnityEngine.UI;

public class SoloRankingUserView : BaseRankingView
{
    public class Data : BaseData
    {
        public int userId;
        public int iconId;
    }

    public RawImage UserIconImage;
    public CommonAssetLoader UserIconLoader;

    public override void Observe()
    {
        base.Observe();

        var dataSolo = data as SoloRankingUserView.Data;
        if (dataSolo == null)
        {
            return;
        }
        if (dataSolo.isEmptyRecord)
        {
            return;
        }
        setSoloItem(dataSolo);
    }

    private void setSoloItem(Data data)
    {
        // The id is zero-padded to four digits, so icon 12 loads /Image/icon/User2/pe0012_tex; ids
        // of zero or below skip the load and hide the image.
        string icon_asset = string.Format("/Image/icon/User2/pe{0:D4}_tex", data.iconId);
        if (UserIconImage != null)
        {
            if (data.iconId > 0)
            {
                StartCoroutine(UserIconLoader.LoadImage(icon_asset, UserIconImage));
            }
            UserIconImage.enabled = (data.iconId > 0);
        }
    }
}
