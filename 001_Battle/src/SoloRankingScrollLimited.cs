/*
 * Feeds a list of solo ranking rows into the base limited scroller, which calls updateItem to fill
 * a row object by index. Create must run first, since only it runs ScrollSetup; Set later swaps
 * the list, resets the position and jumps to a row.
 */
using UnityEngine;
using System.Collections.Generic;

public class SoloRankingScrollLimited : BaseScrollItemLimited
{
    public List<SoloRankingUserView.Data> DataList;

    protected override void Awake()
    {
        base.Awake();
        this.OnUpdateAction = this.updateItem;
    }

    public void Create(List<SoloRankingUserView.Data> dataList)
    {
        DataList = dataList;
        MaxContains = DataList.Count;
        ScrollSetup();
        scroll.InitPosition();
    }

    public void Set(List<SoloRankingUserView.Data> dataList)
    {
        Set(dataList, 0);
    }

    public void Set(List<SoloRankingUserView.Data> dataList, int scrollValue)
    {
        DataList = dataList;
        MaxContains = DataList.Count;
        scroll.InitPosition();

        RectTransform scrollerRect = this.GetComponent<RectTransform>();
        // Jumps to row scrollValue by offsetting the content by whole rows: row 5 with an
        // ItemScale of 100 sets y to 500.
        scrollerRect.anchoredPosition = new Vector2(scrollerRect.anchoredPosition.x,scrollValue * scroll.ItemScale);
    }

    void updateItem(int itemCount, GameObject target)
    {
        var view = target.GetComponent<SoloRankingUserView>();
        // Indexes past the list, or objects without a row view, are left as they were.
        var data = (itemCount < DataList.Count) ? DataList[itemCount] : null;

        if (view == null || data == null)
        {
            return;
        }
        view.Set(data);
        view.Observe();
    }

    public void SetActiveObjects(bool isActive)
    {
        scroll.m_itemList.ForEach(x => { x.gameObject.SetActive(isActive); });
    }
}
