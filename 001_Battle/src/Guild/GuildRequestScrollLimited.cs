/*
 * Feeds a list of GuildData into the recycling scroll from BaseScrollItemLimited. Create and
 * SetCreate store the list, set MaxContains to its count and run ScrollSetup; Set only swaps the
 * list and repositions. The base class calls updateItem, registered in Awake, for each visible
 * row, and updateItem passes that row's entry and ctrlPopup to its GuildRequestListBaseController.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

namespace Guild
{
	public class GuildRequestScrollLimited : BaseScrollItemLimited
	{
		public List<GuildData> DataList;
		public GuildRequestPopupController ctrlPopup;

		protected override void Awake()
		{
			base.Awake();

            OnUpdateAction = updateItem;
		}

		public void Create(List<GuildData> dataList)
		{
			DataList = dataList;
			MaxContains = DataList.Count;
			ScrollSetup();
			scroll.InitPosition();
        }

        public void Set(List<GuildData> dataList)
        {
            Set(dataList, 0);
        }

        public void Set(List<GuildData> dataList, int scrollValue)
        {
            DataList = dataList;
            MaxContains = DataList.Count;
            scroll.InitPosition();
            RectTransform rect = GetComponent<RectTransform>();
            // The y position is scrollValue rows of ItemScale minus 320. For example, scrollValue
            // 3 with ItemScale 100 gives 300 - 320 = -20. SetCreate uses the same product without
            // the subtraction.
            rect.anchoredPosition = new Vector2(rect.anchoredPosition.x, scrollValue * scroll.ItemScale - 320);
        }

        public void SetCreate(List<GuildData> dataList, int scrollValue)
        {
            DataList = dataList;
            MaxContains = DataList.Count;
            ScrollSetup();
            scroll.InitPosition();
            RectTransform rect = GetComponent<RectTransform>();
            rect.anchoredPosition = new Vector2(rect.anchoredPosition.x, scrollValue * scroll.ItemScale);
        }

        private void updateItem(int itemCount, GameObject target)
        {
            GuildRequestListBaseController ctrl = target.GetComponent<GuildRequestListBaseController>();
            // An index at or past the end gives null, so extra recycled rows are left as they are
            // and nothing throws.
            GuildData data = itemCount < DataList.Count ? DataList[itemCount] : null;

            if (ctrl == null
                || data == null)
            {
                return;
            }

            ctrl.Init(ctrlPopup, DataList[itemCount], null, ctrl.MyType);
        }

        public void SetActiveObjects(bool isActive)
        {
            scroll.m_itemList.ForEach(x => x.gameObject.SetActive(isActive));
        }
    }
}
