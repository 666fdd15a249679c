using System;
using System.Collections.Generic;

public class PageList<T>
{
	private List<T> list;
	private int pageSize;

	public int PageIndex { get; private set; }
	/// <summary>
	/// Ceiling division with a minimum of 1. 10 items at 4 per page gives 3 pages, and an empty
	/// list gives 1.
	/// </summary>
	public int MaxPage { get { return Math.Max(1, (list.Count + pageSize - 1) / pageSize); } }
	public bool IsFirstPage { get { return PageIndex == 0; } }
	public bool IsEndPage { get { return PageIndex >= MaxPage - 1; } }

	public PageList(List<T> list, int pageSize)
	{
		this.list = list ?? new List<T>();
		this.pageSize = Math.Max(1, pageSize);
	}

	public List<T> GetCurrentPage()
	{
		int start = PageIndex * pageSize;
		// The count is clamped at 0, so an empty list returns an empty page, not an exception.
		return list.GetRange(start, Math.Min(pageSize, Math.Max(0, list.Count - start)));
	}

	public List<T> GetSelectPage(int index)
	{
		// Clamped, so Next on the last page or Prev on the first stays put.
		PageIndex = Math.Max(0, Math.Min(index, MaxPage - 1));
		return GetCurrentPage();
	}

	public List<T> GetNextPage()
	{
		return GetSelectPage(PageIndex + 1);
	}

	public List<T> GetPrevPage()
	{
		return GetSelectPage(PageIndex - 1);
	}
}
