/*
 * Builds a popup listing the user's gacha and weapon gacha tickets. MakeList joins both categories
 * from the user's item data and creates a TicketListBase row for each ticket with a nonzero count.
 * Empty text is shown when neither category exists or all counts add up to zero. The close button
 * plays the exit animation and then destroys the popup.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UniRx;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public class TicketListPopupController : MonoBehaviourCustom
{
    [SerializeField]
    private Button closeButton;
    [SerializeField]
    private GameObject content;
    [SerializeField]
    private GameObject listBasePre;
    [SerializeField]
    private GameObject EmptyTextObj;
    [SerializeField]
    private Animator anim;

    public void Init()
    {
        MakeList();
        CtrlButton();
    }

    private void MakeList()
    {
        // Hidden first; only the two empty cases below show it.
        EmptyTextObj.SetActive(false);
        // With neither category present, the empty text shows and no rows are built.
        if(!Singleton<GameDataManager>.Instance.userItemData.Data.ContainsKey(ItemCategory.GachaTicket) && !Singleton<GameDataManager>.Instance.userItemData.Data.ContainsKey(ItemCategory.WeaponGachaTicket))
        {
            EmptyTextObj.SetActive(true);
            return;
        }

        List<UserItemData> allTickets = new List<UserItemData>();
        if(Singleton<GameDataManager>.Instance.userItemData.Data.ContainsKey(ItemCategory.GachaTicket))
        {
            allTickets.AddRange(Singleton<GameDataManager>.Instance.userItemData.Data[ItemCategory.GachaTicket]);
        }

        if(Singleton<GameDataManager>.Instance.userItemData.Data.ContainsKey(ItemCategory.WeaponGachaTicket))
        {
            allTickets.AddRange(Singleton<GameDataManager>.Instance.userItemData.Data[ItemCategory.WeaponGachaTicket]);
        }

        // Example: two tickets with counts 0 and 0 give totalNum 0, so the empty text shows even
        // though a category exists.
        var totalNum = 0;
        for(int i = 0; i < allTickets.Count; i++)
        {
            totalNum += allTickets[i].num;
        }

        for(int i = 0; i < allTickets.Count; i++)
        {
            // Every entry is passed on, and MakeBase skips zero counts.
            MakeBase(allTickets[i]);
        }

        if (totalNum == 0)
        {
            EmptyTextObj.SetActive(true);
        }
    }

    private void MakeBase(UserItemData data)
    {
        if(data.num == 0)
        {
            return;
        }

        var obj = Object.Instantiate(listBasePre);
        obj.transform.SetParent(content.transform);
        Singleton<GameUIManager>.Instance.InitRectTransform(obj);

        TicketListBase listBase = obj.GetComponent<TicketListBase>();
        // The row uses the ticket's itemId as the master id for name, comment and icon.
        listBase.Init(data.itemId, data.num);
    }

    private void CtrlButton()
    {
        closeButton
           .OnClickAsObservable()
           .First()
           .Subscribe(_ =>
           {
               Close();
           }).AddTo(this);
    }

    public void Close()
    {
        Singleton<GameUIManager>.Instance.ctrlPopup.DeletePopupAfterAnim(anim, () =>
        {
            Destroy(this.gameObject);
        });
    }
}
