/*
 * Fills a fixed set of accessory view slots from a selection list. Set gives each view the
 * accessory at the same index and leaves extra views alone. Observe then hides views past the list
 * length and observes the visible ones.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class AccessoryExchangeListV2 : MonoBehaviourCustom
{
    public List<AccessoryViewV2> ViewList;
    List<UserAccessoryData> selectAcceList;

    void Awake()
    {
        selectAcceList = new List<UserAccessoryData>();
    }

    public void Set(List<UserAccessoryData> selectList)
    {
        // The caller's list is kept by reference, not copied.
        selectAcceList = selectList;
        for (int i = 0; i < ViewList.Count; i++)
        {
            if (selectAcceList.Count > i)
            {
                ViewList[i].Set(selectList[i]);
            }
        }
    }

    public void Observe()
    {
        for (int i = 0; i < ViewList.Count; i++)
        {
            // With 2 selected and 4 views, views 0 and 1 stay active and views 2 and 3 are hidden.
            ViewList[i].gameObject.SetActive(selectAcceList.Count > i);
            if (selectAcceList.Count > i)
            {
                ViewList[i].Observe();
            }
        }
    }

}
