using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

/// <summary>
/// Reuses a fixed pool of item copies while scrolling vertically. Item index i is placed at y =
/// -ItemScale * i.
/// </summary>
public class InfiniteScroll : UIBehaviour
{
	public class OnItemPositionChange : UnityEvent<int, GameObject> {}

	public RectTransform itemBase;
	public int instantiateItemCount = 9;
	public OnItemPositionChange onUpdateItem = new OnItemPositionChange();
	public List<RectTransform> m_itemList = new List<RectTransform>();

	private List<int> itemIndex = new List<int>();
	public int m_currentItemNo;

	public float ItemScale { get { return itemBase != null ? itemBase.sizeDelta.y : 0f; } }

	public void Setup()
	{
		if (m_itemList.Count == 0 && itemBase != null)
		{
			itemBase.gameObject.SetActive(false);
			for (int i = 0; i < instantiateItemCount; i++)
			{
				RectTransform item = Instantiate(itemBase);
				item.SetParent(transform, false);
				item.name = i.ToString();
				item.gameObject.SetActive(true);
				m_itemList.Add(item);
				// int.MinValue marks a slot that holds no index yet, so no real index matches it.
				itemIndex.Add(int.MinValue);
			}
		}
		foreach (IInfiniteScrollSetup setup in GetComponents<IInfiniteScrollSetup>())
		{
			setup.OnPostSetupItems();
		}
		Refresh(true);
	}

	public void InitPosition()
	{
		RectTransform rect = (RectTransform)transform;
		rect.anchoredPosition = new Vector2(rect.anchoredPosition.x, 0f);
		Refresh(true);
	}

	private void Update()
	{
		Refresh(false);
	}

	private void Refresh(bool force)
	{
		int count = m_itemList.Count;
		if (count == 0 || ItemScale <= 0f) return;
		// Example: anchored y 250 with ItemScale 100 gives first = 2. A negative y floors
		// downward, so -50 gives -1.
		int first = Mathf.FloorToInt(((RectTransform)transform).anchoredPosition.y / ItemScale);
		if (!force && first == m_currentItemNo) return;
		m_currentItemNo = first;
		for (int index = first; index < first + count; index++)
		{
			// Keeps the slot within 0..count-1 even for a negative index. Example: index -1 with
			// count 9 gives slot 8.
			int slot = ((index % count) + count) % count;
			if (!force && itemIndex[slot] == index) continue;
			itemIndex[slot] = index;
			m_itemList[slot].anchoredPosition = new Vector2(m_itemList[slot].anchoredPosition.x, -ItemScale * index);
			onUpdateItem.Invoke(index, m_itemList[slot].gameObject);
		}
	}
}
