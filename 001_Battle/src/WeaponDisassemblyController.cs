using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Keeps the weapons marked for dismantling and totals the soul they return.
/// </summary>
public class WeaponDisassemblyController : MonoBehaviour {

    /// <summary>
	/// 作業用武器ソウル（表示）
	/// </summary>
	public Text TotalText;
    /// <summary>
    /// 分解ボタン
    /// </summary>
    public Button DisassemblyBtn;
    /// <summary>
    /// 武器リストのコンテンツ
    /// </summary>
    public GameObject Content;

    /// <summary>
    /// 分解する武器リスト
    /// </summary>
    public List<UserWeaponData> DisassemblyList = new List<UserWeaponData>();

    public void Init()
    {
    }

    /// <summary>
    /// 合計ソウル取得
    /// </summary>
    /// <returns>The soul.</returns>
    int TotalSoul()
    {
        // An empty list gives 0.
        int sale = 0;
        foreach (UserWeaponData data in DisassemblyList)
        {
            // Each weapon looks up its master data, then the sale_soul of that rarity; a missing
            // id throws.
            sale += CacheManager.WeaponRarityMasterData[CacheManager.WeaponMasterData[data.weapon_id.ToString()].rarity.ToString()].sale_soul;
        }
        return sale;
    }
}
