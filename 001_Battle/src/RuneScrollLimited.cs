/*
 * Shows rune requests in a scroll of rows, each a RuneColumn of RowCount items; Create must run
 * first to size the scroll.
 */
using System.Collections.Generic;
using UnityEngine;



/// <summary>
/// ルーンのスクロール基底クラス
/// </summary>
public class RuneScrollLimited : BaseScrollItemLimited
{
	/// <summary>
	/// 列数
	/// </summary>
	public int RowCount;
	protected List<RuneItem.Request> RuneList;

	protected override void Awake()
	{
		base.Awake();
		OnUpdateAction += delegate(int itemCount, GameObject obj) {
			var Cregate	= obj.GetComponent<RuneColumn>();
			// With RowCount 4 and 10 runes, row 1 takes 4 from index 4, and row 2, where 11 < 10
			// fails, takes the last 2 from index 8.
			var tmp		= (itemCount * RowCount + RowCount - 1) < RuneList.Count
						? RuneList.GetRange(itemCount * RowCount, RowCount)
						: RuneList.GetRange(itemCount * RowCount, RuneList.Count  - (itemCount * RowCount));
			Cregate.Set(tmp);
		};
	}

	public void Set(List<RuneItem.Request> runeList)
	{
		RuneList = runeList;
		scroll.InitPosition();
	}

	public void Create(List<RuneItem.Request> runeList)
	{
		RuneList = runeList;
		// Rounds up, so 10 runes in rows of 4 give 3 rows.
		MaxContains = RuneList.Count % RowCount == 0
					? RuneList.Count / RowCount
					: RuneList.Count / RowCount + 1;
		ScrollSetup();
	}

	public void InitPosition()
	{
		scroll.InitPosition();
		scroll.m_currentItemNo = 0;
	}
}
