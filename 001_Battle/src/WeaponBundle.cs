using UnityEngine;

/// <summary>
/// 武器アセットバンドルクラス
/// </summary>
public class WeaponBundle
{
	public int WeaponID;                  // 武器ID
	public int WeaponBaseID;
	public bool IsTimeout;                // タイムアウトフラグ
	public Object WeaponAsset;            // 武器アセット
	public int loadedCount = 0;           // ロード完了したアセット数
	public int loadingCount = 0;          // ロードしたアセット数

    /// <summary>
    /// ロード完了を確認
    /// </summary>
    public bool IsDone
    {
        get
        {
            // Zero loaded counts as not done, so an empty bundle never reports completion.
            return this.loadedCount != 0 && this.loadedCount == this.loadingCount;
        }
    }

    /// <summary>
    /// 武器生成
    /// </summary>
    /// <returns></returns>
	public GameObject InstantiateModel(bool isUnit = true)
    {
        // The isUnit argument is ignored; WeaponAsset must be a GameObject or the cast throws.
        GameObject weapon = (GameObject)Object.Instantiate(this.WeaponAsset);
        return weapon;
    }	
}
