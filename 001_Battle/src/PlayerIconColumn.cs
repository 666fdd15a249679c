/*
 * One row of player icon cells: Set gives each cell its request, or null for cells past the list's
 * end, and Observe then refreshes them all, which hides the null ones.
 */
using System.Collections.Generic;

/// <summary>
/// プレイヤーアイコン一列のスクリプト
/// </summary>
public class PlayerIconColumn : MonoBehaviourCustom {

    /// <summary>要素数</summary>
    public List<PlayerIconItem> iconObjList;

    /// <summary>
    /// 初期化
    /// </summary>
    public void Set (List<PlayerIconItem.Request> iconList) {

        for (int i = 0; i < iconObjList.Count; i++) {

            if (i < iconList.Count) {
                iconObjList[i].Set (iconList[i]);

            } else {
                iconObjList[i].Set (null);
            }

        }
    }


    /// <summary>
    /// 状態だけ更新
    /// </summary>
    public void Observe () {
        foreach (var buf in iconObjList) {
            buf.Observe ();
        }
    }
}
