/*
 * Holds one loaded weapon aura asset with its IDs and two load counters. IsDone turns true once at
 * least one load has finished and the loaded count equals the started count, and InstantiateModel
 * clones the asset as a GameObject, ignoring its isUnit argument.
 */
using UnityEngine;

/// <summary>
/// 武器オーラアセットバンドルクラス
/// </summary>
public class WeaponAuraBundle
{
	public int WeaponAuraID;                  // 武器アウラID
	public int WeaponAuraBaseID;              // 武器アウラ基本ID
	public bool IsTimeout;                    // タイムアウトフラグ
	public Object WeaponAuraAsset;            // 武器アセット
	public int loadedCount = 0;               // ロード完了したアセット数
	public int loadingCount = 0;              // ロードしたアセット数

    /// <summary>
    /// ロード完了を確認
    /// </summary>
    public bool IsDone
    {
        get
        {
            return this.loadedCount != 0 && this.loadedCount == this.loadingCount;
        }
    }

    /// <summary>
    /// 武器生成
    /// </summary>
    /// <returns></returns>
	public GameObject InstantiateModel(bool isUnit = true)
    {
		GameObject weaponAura = (GameObject)Object.Instantiate(this.WeaponAuraAsset);
		return weaponAura;
	}	
}
