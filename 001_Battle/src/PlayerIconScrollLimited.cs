/*
 * Scroll list of player icons shown RowCount per row; the base class reuses row objects and
 * refills each through updateItem.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// プレイヤーアイコンリストのスクロールスクリプト
/// </summary>
public class PlayerIconScrollLimited : BaseScrollItemLimited {

    /// <summary>行数</summary>
    public int RowCount;

    /// <summary>アイコンの外見データ</summary>
    public List<PlayerIconItem.Request> IconList;


    /// <summary>
    /// Awake
    /// </summary>
    protected override void Awake()
    {
        base.Awake();

        // The base class calls this to fill a row object with the row at the given index.
        OnUpdateAction = updateItem;
    }


    /// <summary>
    /// リストの生成
    /// </summary>
    public void Create(List<PlayerIconItem.Request> iconList)
    {
        IconList = iconList;

        // The row count rounds up: 25 icons at RowCount 4 give 25 / 4 + 1 = 7 rows.
        MaxContains = IconList.Count % RowCount == 0 ? 
            IconList.Count / RowCount : IconList.Count / RowCount + 1;

        ScrollSetup();

        scroll.InitPosition();
    }


    /// <summary>
    /// データ更新
    /// </summary>
    public void Set(List<PlayerIconItem.Request> iconList)
    {
        // The row count from Create is kept, so a list of another length would need Create again.
        IconList = iconList;
        scroll.InitPosition();
    }


    #region コールバック関数
    /// <summary>
    /// 一行分のスクロール要素生成
    /// </summary>
    void updateItem(int itemCount, GameObject target)
    {
        PlayerIconColumn column = target.GetComponent<PlayerIconColumn>();
        // A full row is taken when its last index is in range, otherwise what remains; with 25
        // icons and RowCount 4, row 6 checks 27 < 25, which is false, and takes 1 icon from index
        // 24.
        List<PlayerIconItem.Request> tmpIconList = itemCount * RowCount + RowCount - 1 < IconList.Count ?
            IconList.GetRange(itemCount * RowCount, RowCount) :
            IconList.GetRange(itemCount * RowCount, IconList.Count - itemCount * RowCount);

        if (column == null) {
            return;
        }
        
        column.Set (tmpIconList);
        column.Observe ();
    }
    #endregion

}
