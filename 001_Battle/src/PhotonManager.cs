using System.Collections;
using ExitGames.Client.Photon;
using UnityEngine;

public class PhotonManager : PhotonSingleton<PhotonManager> {
	public const string OfflineRoomName = "OfflineRoom";
	public static System.Threading.Timer SuspendDisconnectTimer = null;

	public void Connect() {
		PhotonNetwork.sendRate = 30;
		PhotonNetwork.sendRateOnSerialize = 30;
		PhotonNetwork.ConnectUsingSettings(Singleton<GameMasterManager>.Instance.GetMasterVersion().ToString());
	}

	public void ConnectOfflineMode() {
		PhotonNetwork.offlineMode = true;
		PhotonNetwork.CreateRoom(OfflineRoomName);
		// ロビーに入らずRoomを自力で作成
	}

	public IEnumerator Disconnect() {
		if (PhotonNetwork.player.isMasterClient) {
			PhotonNetwork.DestroyAll();
		}
		PhotonNetwork.isMessageQueueRunning = false;
		PhotonNetwork.Disconnect();
		while (PhotonNetwork.connectedAndReady) {
			yield return 0;
		}
	}

	/// <summary>
	/// Suspendから復帰した際に接続が切れていた場合、通信関連を強制シャットダウン
	/// </summary>
	public void StartSuspendTimer() {
		SuspendDisconnectTimer = new System.Threading.Timer(new System.Threading.TimerCallback(DisconnectSuspended));
		SuspendDisconnectTimer.Change(3000, 0);
	}
	public void StopSuspendTimer() {
		if (SuspendDisconnectTimer != null) {
			SuspendDisconnectTimer.Dispose();
			SuspendDisconnectTimer = null;
		}
	}
	private void DisconnectSuspended(System.Object state) {
		PhotonHandler.StopFallbackSendAckThread();
		System.Threading.Timer timer = (System.Threading.Timer) state;
		timer.Dispose();
		SuspendDisconnectTimer = null;
	}

	void OnFailedToConnectToPhoton(DisconnectCause cause) {
#if DEBUG_STAGE
		Debug.Log(cause);
#endif
		if (cause == DisconnectCause.TimeoutDisconnect) {
			Debug.Log("通信プロトコルをTcpに切り換えます。");
			PhotonNetwork.SwitchToProtocol(ConnectionProtocol.Tcp);
		}
	}
}
