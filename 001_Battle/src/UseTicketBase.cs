/*
 * Shows one selectable ticket with its name from the item master and the user's count, or 0 when
 * the user has no entry. Its icon loads through a UIAssetLoadController. A LimitingDistanceClick
 * button passes the user's item data to the caller's selectAction. With no entry or a zero count,
 * the button is disabled and a dark panel covers it. MakeCantUsePopup builds a confirmation popup
 * saying the ticket can't be used in this scout, closable by its button or the back key.
 */
using System;
using UnityEngine;
using UniRx;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public class UseTicketBase : MonoBehaviour
{
    [SerializeField]
    private Text ticketNameText;
    [SerializeField]
    private Text numText;
    [SerializeField]
    private LimitingDistanceClick button;
    [SerializeField]
    private Text buttonText;
    [SerializeField]
    private GameObject BlackPanel;
    [SerializeField]
    private GameObject iconObj;

    /// <summary>
    /// Disposed on each Init so a reused row never keeps handlers bound to older data.
    /// </summary>
    private IDisposable clickSubscription;

    public void Init(int ticketId, ItemCategory itemCategory, Action<UserItemData> selectAction)
    {
        var master = Singleton<GameDataManager>.Instance.itemData.itemData[ticketId];
        ticketNameText.text = master.name;

        UserItemData data = Singleton<GameDataManager>.Instance.userItemData.GetUserItemData(itemCategory, ticketId);
        if(data != null)
        {
            numText.text = (data.num).ToString();
        }
        else
        {
            numText.text = "0";
        }

        // Same icon path as the ticket list row, e.g. id 12 gives ci0012_tex.
        string assetPath = string.Format("/Image/icon/Item/ci{0:D4}_tex", ticketId.ToString().PadLeft(4, '0'));
        var uiAssetLoadController = iconObj.GetComponent<UIAssetLoadController>();
        if (uiAssetLoadController == null) uiAssetLoadController = iconObj.AddComponent<UIAssetLoadController>();
        uiAssetLoadController.LoadUIsize = LoadingController.LOAD_UI_SIZE.L48x48;
        uiAssetLoadController.DestroyAssetLoadParentObj();
        uiAssetLoadController.Load(assetPath, false, true);

        CtrlButton(data, selectAction);
    }

    private void CtrlButton(UserItemData data, Action<UserItemData> selectAction)
    {
        // Reset to the enabled state first, so a row reused after a disabled one starts enabled.
        BlackPanel.SetActive(false);
        button.Interactible = true;
        if (clickSubscription != null)
        {
            clickSubscription.Dispose();
            clickSubscription = null;
        }

        // A missing entry and a zero count both disable the button and show the panel.
        if (data == null)
        {
            BlackPanel.SetActive(true);
            button.Interactible = false;
            return;
        }

        if(data.num == 0)
        {
            BlackPanel.SetActive(true);
            button.Interactible = false;
            return;
        }

        // A LimitClick is created when absent so AsObservable has a source to subscribe to.
        if(button.OnClick == null)
        {
            button.OnClick = new LimitingDistanceClick.LimitClick();
        }

        clickSubscription = button.OnClick
            .AsObservable()
            .Subscribe(_ =>
            {
                // data is captured at Init time; later count changes show only after Init runs
                // again.
                selectAction.Invoke(data);
            })
            .AddTo(this);
    }

    private void MakeCantUsePopup()
    {
        // The popup is built from GachaObject's popup01small prefab under the UI canvas.
        var popup = Object.Instantiate(SingletonMonoBehaviour<GachaObject>.Instance.popup01small);
        popup.transform.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
        Singleton<GameUIManager>.Instance.InitRectTransform(popup);

        var backButtonTarget = popup.AddComponent<BackButtonTarget>();
        // anim is filled when the "Root" child is visited, and the close handlers read it only
        // when they run, so child order does not matter for it.
        Animator anim = null;
        var childTransforms = popup.GetComponentsInChildren<Transform>();

        foreach (var childTransform in childTransforms)
        {
            switch (childTransform.name)
            {
                case "TitleText":
                    childTransform.GetComponent<Text>().text = "確認";
                    break;
                case "Text":
                    // Only a "Text" whose parent is "Content" gets the message; other Text
                    // children are left alone.
                    if (childTransform.parent.name == "Content")
                    {
                        childTransform.GetComponent<Text>().text = "このスカウトでは\n使用できないチケットです。";
                    }
                    break;
                case "BtnRoot":
                    var btn = childTransform.GetComponent<Button>();

                    btn.OnClickAsObservable().First().Subscribe(_ =>
                    {
                        Singleton<GameUIManager>.Instance.ctrlPopup.DeletePopupAfterAnim(anim, () =>
                        {
                            // Clearing popup after Destroy makes the null check stop the other
                            // close path, button or back key, from destroying it again.
                            if (popup != null) Destroy(popup);
                            popup = null;
                        });
                    }).AddTo(this);

                    break;
                case "Root":
                    anim = childTransform.GetComponent<Animator>();
                    break;
                default:
                    break;
            }
        }

        // The back key closes the popup the same way as BtnRoot.
        Singleton<BackButtonManager>.Instance.SetEvent(backButtonTarget, () =>
        {
            Singleton<GameUIManager>.Instance.ctrlPopup.DeletePopupAfterAnim(anim, () =>
            {
                if (popup != null) Destroy(popup);
                popup = null;
            });
        });
    }
}
