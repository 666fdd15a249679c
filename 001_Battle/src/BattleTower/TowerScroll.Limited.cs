/*
 * Feeds a list of multi-quest entries to a recycling scroll view held by the base class. Awake
 * registers updateItem as the callback that fills one row. Create and SetCreate run ScrollSetup,
 * while Set only swaps the data on a view that is already set up. MaxContains is reset to the list
 * length on each call.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace BattleTower {
  public class TowerScrollLimited : BaseTowerScrollItemLimited {
    public List<EventMultiQuestDataModel> DataList;

    protected override void Awake() {
      base.Awake();

      OnUpdateAction = updateItem;
    }

    public void Create(List<EventMultiQuestDataModel> dataList) {
      DataList = dataList;
      MaxContains = DataList.Count;
      ScrollSetup();

      scroll.InitPosition();
    }

    public void Set(List<EventMultiQuestDataModel> dataList) {
      this.Set(dataList, 0);
    }

    /// <summary>
    /// The Y offset is -320 plus one ItemScale per scrollValue; for example, with ItemScale 100 and
    /// scrollValue 2, Y becomes -120.
    /// </summary>
    public void Set(List<EventMultiQuestDataModel> dataList, int scrollValue) {

      DataList = dataList;

      MaxContains = DataList.Count;

      scroll.InitPosition();

      RectTransform rect = GetComponent<RectTransform>();
      rect.anchoredPosition = new Vector2(rect.anchoredPosition.x, (scrollValue * scroll.ItemScale) - 320.0f);
    }

    public void SetCreate(List<EventMultiQuestDataModel> dataList, int scrollValue) {

      DataList = dataList;

      MaxContains = DataList.Count;

      ScrollSetup();

      scroll.InitPosition();

      // Lists of three or fewer entries are placed by their length instead and ignore scrollValue;
      // with ItemScale 100 and three entries, Y becomes -580 + 300 = -280.
      if (dataList.Count > 3) {

        RectTransform rect = GetComponent<RectTransform>();
        rect.anchoredPosition = new Vector2(rect.anchoredPosition.x, (scrollValue * scroll.ItemScale) - 320.0f);
      }

      else{
        RectTransform rect = GetComponent<RectTransform>();
        rect.anchoredPosition = new Vector2(rect.anchoredPosition.x, -580.0f + dataList.Count * scroll.ItemScale);
      }
    }

    void updateItem(int itemCount, GameObject target) {

      BattleTowerQuestListObjectController controller = target.GetComponent<BattleTowerQuestListObjectController>();

      // Row indices past the end of DataList give null and leave the row untouched, as does a
      // target that has no controller.
      EventMultiQuestDataModel data = itemCount < DataList.Count ? DataList[itemCount] : null;

      if (controller == null || data == null)
        return;

      controller.Init(DataList[itemCount].event_id,DataList[itemCount].id);

    }

    public void SetActiveObjects(bool isActive) {
      scroll.m_itemList.ForEach(x => x.gameObject.SetActive(isActive));
    }
  }
}
