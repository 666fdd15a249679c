using UnityEngine;

/// <summary>
///  各次元の攻略情報を参照して、アイコンをアクティブにする表示のみのスクリプト
/// </summary>
public class GuildMenberDimensionStatusIconController : MonoBehaviour
{
    // 攻略できてたらオンにするアイコン
    public GameObject ClearIcon;
    // 完全攻略したらオンにするアイコン
    public GameObject CompleteIcon;
}
