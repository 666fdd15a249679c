/*
 * Shows up to ViewList.Count selected accessories in a fixed set of views. Set copies each item
 * into the view at the same index, and Observe then shows only the views that received an item and
 * starts observation on them.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UniRx;

public class AccessoryExchangeList : MonoBehaviourCustom
{
    public List<AccessoryView> ViewList;
    private List<UserAccessoryData> selectAcceList;

    void Awake()
    {
        selectAcceList = new List<UserAccessoryData>();
    }
    public void Set( List<UserAccessoryData> selectList )
    {
        selectAcceList = selectList;
        for(int i = 0 ; i < ViewList.Count; i++ )
        {
            if( selectAcceList.Count > i )
            {
                ViewList[i].Set( selectList[i] );
            }
        }
    }

    public void Observe(  )
    {
        for(int i = 0 ; i < ViewList.Count; i++ )
        {
            ViewList[i].gameObject.SetActive( selectAcceList.Count >  i );
            if( selectAcceList.Count >  i )
            {
                ViewList[i].Observe();
            }
        }
    }
}
