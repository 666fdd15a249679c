/*
 * Fills one awakening-item cell by loading the item's icon, showing its owned count and keeping
 * its id. A tap on the cell then opens a detail popup for that item. Init must run before any tap,
 * because the tap handler reads the stored id. Each accepted tap plays a sound and creates a new
 * popup.
 */
using UnityEngine;
using UnityEngine.UI;
using UniRx;

public class AwakeItemIconController : MonoBehaviour
{
    [System.NonSerialized]
    public Transform Parent;
    public RawImage ItemIcon;
    public Text NumText;
    public LimitingDistanceClick LimitClick;

    public GameObject AwakeItemPopupPre;
    string itemName;
    string detailText;
    int itemId;

    public void Init(UserAwakeItemData data)
    {
        GMSingleton<GameManager>.Instance.IconLoader.DownLoadRawImage(ItemIcon, (int)AssetIconLoader.ASSET_TYPE.AWAKENING_ITEM, data.itemId, false);

        // Counts of 10000 or more are capped in the label. For example, 12000 shows ×9999+, while
        // 9999 shows ×9999.
        NumText.text = (data.num < 10000) ? "×" + data.num.ToString() : "×9999+";
        itemId = data.itemId;

        if (LimitClick != null)
        {
            // Creates the click event when none is assigned, so that the subscription below has
            // something to observe.
            if (LimitClick.OnClick == null)
            {
                LimitClick.OnClick = new LimitingDistanceClick.LimitClick();
            }
            // First followed by Repeat completes after each accepted click and then subscribes
            // again. Taps made with two or more fingers, or while Escape is held, are dropped.
            LimitClick.OnClick.AsObservable().
                Where(_ => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)).
                First().
                Repeat().
                Subscribe(_ => {
                    Singleton<CriSoundManager>.Instance.PlaySystemSE("TapSoundSE", CriSoundModel.buttonNameDic[SE_NAME.OK_SMALL]);
                    SetAwakeItemPopup();
                }
                );

        }

    }

    void SetAwakeItemPopup()
    {
        GameObject go1 = UnityEngine.Object.Instantiate(AwakeItemPopupPre) as GameObject;
        go1.transform.SetParent(SingletonMonoBehaviour<HeaderController>.Instance.gameObject.transform.parent);
        RectTransform rt1 = go1.GetComponent<RectTransform>();
        rt1.localPosition = Vector3.zero;
        rt1.localScale = Vector3.one;
        rt1.sizeDelta = Vector2.zero;

        AwakeItemPopup api = go1.GetComponent<AwakeItemPopup>();
        api.SetData(itemId);
    }
}
