/*
 * Opens an accessory popup from a prefab under a parent. It routes both its close button and the
 * back button through one BackButtonManager handler, fills the view from an upgrade id, and
 * returns the popup.
 */
using UnityEngine;
using UniRx;

public static class AccessoryExtension
{
    public static GameObject OpenAccePop(this GameObject popupPrefab, Transform parent, int acce_upgrade_id)
    {
        var popup = Object.Instantiate(popupPrefab);

        popup.transform.SetParent(parent);

        Singleton<GameUIManager>.Instance.InitRectTransform(popup, (Vector3.one));
        var popupObj = popup.GetComponent<PopupObjects>();
        var view = popup.GetComponent<AccessoryViewV2>();
        // Only the first click counts, and only with fewer than two touches and Escape not held.
        // It pushes the back button so closing runs the handler registered below.
        popupObj.negativeBtn.OnClickAsObservable()
            .Where(_ => Input.touchCount < 2 && Input.GetKey(KeyCode.Escape) == false)
            .First()
            .Subscribe(_ =>
            {
                
                Singleton<BackButtonManager>.Instance.PushBackButton();
            });

        Singleton<BackButtonManager>.Instance.SetEvent(popupObj, () =>
        {
            Singleton<BackButtonManager>.Instance.SetEneble(false);
            // The popup is destroyed only after PopupFlag turns false, and back-button input is
            // re-enabled first.
            popupObj.closeAnim.WaitBooleanEndEvent("PopupFlag", false, () =>
            {
                Singleton<BackButtonManager>.Instance.SetEneble(true);
                Object.Destroy(popup);
            });
        });

        view.Set(acce_upgrade_id);
        return popup;
    }
}
