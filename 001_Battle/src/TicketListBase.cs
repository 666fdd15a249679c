/*
 * Fills one ticket row. The name and comment come from the item master for masterId, and the count
 * is shown as "x" plus the number. The item icon is loaded into iconObj through a
 * UIAssetLoadController, which is added when missing.
 */
using System;
using UnityEngine.UI;
using UnityEngine;
using UniRx;
using Object = UnityEngine.Object;

public class TicketListBase : MonoBehaviourCustom
{
    [SerializeField]
    private Text ticketNameText;
    [SerializeField]
    private Text commentText;
    [SerializeField]
    private Text numText;
    [SerializeField]
    private GameObject iconObj;

    public void Init(int masterId, int num)
    {
        var master = Singleton<GameDataManager>.Instance.itemData.itemData[masterId];
        ticketNameText.text = master.name;
        commentText.text = master.comment;
        numText.text = "x" + num.ToString();
        // PadLeft does the zero padding: id 7 becomes "0007", giving /Image/icon/Item/ci0007_tex.
        string assetPath = string.Format("/Image/icon/Item/ci{0:D4}_tex", masterId.ToString().PadLeft(4, '0'));

        var uiAssetLoadController = iconObj.GetComponent<UIAssetLoadController>();
        if (uiAssetLoadController == null) uiAssetLoadController = iconObj.AddComponent<UIAssetLoadController>();
        uiAssetLoadController.LoadUIsize = LoadingController.LOAD_UI_SIZE.L48x48;
        uiAssetLoadController.DestroyAssetLoadParentObj();
        uiAssetLoadController.Load(assetPath, false, true);
    }
}
