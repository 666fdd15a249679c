/*
 * Runs a confirmation popup for exchanging accessories. SetExchangePop stores the items and the
 * Yes action and wires Yes, No and the back button. Each of the three waits for the "PopupFlag"
 * close animation before running its callback. It then places one non-clickable icon per item into
 * the child slots of ExchangeAcceIcon, sets the message text, and shows a caution if any item is
 * rare or ranked up.
 */
using UnityEngine.UI;
using System.Collections.Generic;
using UniRx;
using UnityEngine;
using UnityEngine.Events;


public class AccessoryExchngePopV2 : MonoBehaviourCustom 
{
    private List<UserAccessoryData> Item = new List<UserAccessoryData>();
    public Text text;
    public Button YesButton;
    public Button NoButton;
    public GameObject ExchangeAcceIcon;
    public Text cautionText;
    public OnEventWaitAnimator AnimWait;

    UnityAction Action;
    UnityAction NoAction;

    List<Transform> Icon = new List<Transform>();

    public void SetExchangePop(List<UserAccessoryData>item, string change, UnityAction action, UnityAction noaction)
    {
        Item = item;
        Action = action;

        YesButton.OnClickAsObservable().Subscribe(_ => 
        {
            // Back-button input stays off while the close animation plays and is turned back on in
            // the completion callback.
            Singleton<BackButtonManager>.Instance.SetEneble(false);
            
            AnimWait.WaitBooleanEndEvent("PopupFlag", false, () => {
                Singleton<BackButtonManager>.Instance.SetEneble(true);
                Action.Invoke();
                // Yes runs its action before removing the last back-button event, while No removes
                // it first.
                Singleton<BackButtonManager>.Instance.DeleteLastEvent();
            });
        });
        NoButton.OnClickAsObservable().Subscribe(_ => 
        {
            Singleton<BackButtonManager>.Instance.SetEneble(false);

            AnimWait.WaitBooleanEndEvent("PopupFlag", false,
            () => {
                Singleton<BackButtonManager>.Instance.SetEneble(true);
                Singleton<BackButtonManager>.Instance.DeleteLastEvent();
                noaction.Invoke();
            });
            
        });


        // The hardware back button mirrors No but does not call DeleteLastEvent.
        Singleton<BackButtonManager>.Instance.SetEvent(this, () =>
        {
            Singleton<BackButtonManager>.Instance.SetEneble(false);
            AnimWait.WaitBooleanEndEvent("PopupFlag", false,
            () => {
                Singleton<BackButtonManager>.Instance.SetEneble(true);
                noaction.Invoke();
            });
            
        });

        // Each direct child becomes a slot in hierarchy order, and Item[i] goes into Icon[i].
        // There must be at least as many children as items.
        foreach (Transform child in ExchangeAcceIcon.transform)
        {
            Icon.Add(child);
        }

        for (int i = 0; i < Item.Count; i++)
        {
            GameObject ListObj = GameObject.Instantiate(AccessoryControllerV2.Instance.AcceListIconV2Pre, Vector3.zero, Quaternion.identity) as GameObject;

            var script = ListObj.GetComponent<AccessoryListV2>();
            // Icons are display only: clicks are turned off, and LimitingDistanceClick is disabled
            // when present.
            script.SetNoClick();
            script.Set(new AccessorySortV2.Result(Item[i]), false);

            LimitingDistanceClick ExceptionClick = ListObj.GetComponent<LimitingDistanceClick>();
            if (ExceptionClick != null)
            {
                ExceptionClick.enabled = false;
            }

            ListObj.transform.SetParent(Icon[i]);

            RectTransform rt = ListObj.GetComponent<RectTransform>();
            // Each icon sits at an offset of (-50, 50) inside its slot.
            rt.localPosition = new Vector3(-50, 50, 0);
            rt.localScale = Vector3.one;
           
        }

        text.text = change;

        // The caution shows when any item has rarity 3 or more or rank above 1. For example,
        // rarity 2 at rank 1 alone keeps it hidden, while rarity 3 shows it.
        UserAccessoryData highAcce = item.Find(x => x.accessoryDM.rarity >= 3);

        UserAccessoryData rankAcce = item.Find(x => x.rank > 1);

        cautionText.gameObject.SetActive(highAcce != null || rankAcce != null);
        
    }
}
