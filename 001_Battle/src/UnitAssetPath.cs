using UnityEngine;

/// <summary>
/// ユニットのロードに必要なIDを持たせておくクラス
/// </summary>
public class UnitAssetPath
{
    /// <summary>
    /// Holds only the two IDs needed to load a unit; nothing here checks that they exist in master
    /// data.
    /// </summary>
    public int unit_id;
    public int skin_id;

    /// <summary>
    /// constructor
    /// </summary>
    /// <param name="uId">ユニットID</param>
    public UnitAssetPath(int uId, int sId = 0)
    {
        this.unit_id = uId;
        this.skin_id = sId;
    }
}
