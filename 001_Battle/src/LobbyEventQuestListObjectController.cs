using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Lobbyのイベント用リストCV
/// </summary>
public class LobbyEventQuestListObjectController : MonoBehaviourCustom {
    //ます
    public Button thisBtn;
    //時間
    public Text timeText;
    //表示用画像
    public Image eventImage;
    //カバー
    public GameObject Cover;
}
