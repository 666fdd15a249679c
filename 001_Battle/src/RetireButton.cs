
/// <summary>
/// リタイアボタン
/// バトルから抜けてマイページへ戻る
/// </summary>
public class RetireButton : UnityEngine.MonoBehaviour
{
    /// <summary>
    /// The master client first destroys all networked objects; then message handling pauses, the
    /// client disconnects from Photon, and the Mypage scene loads.
    /// </summary>
    public void Retire()
    {
        if(PhotonNetwork.player.isMasterClient) { PhotonNetwork.DestroyAll(); }
        PhotonNetwork.isMessageQueueRunning = false;
        PhotonNetwork.Disconnect();
        GMSingleton<GameManager>.Instance.GameScene.ChangeScene(SCENE_NAME.Mypage);
    }
}
