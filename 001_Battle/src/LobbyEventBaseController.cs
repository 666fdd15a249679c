using UnityEngine;

/// <summary>
/// イベント関連ベースのコントローラー
/// </summary>
public class LobbyEventBaseController : MonoBehaviourCustom
{
}
