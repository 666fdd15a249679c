/*
 * Handles Photon connection failure callbacks. Each handler stops lobby playback and ends the
 * lobby state. A handler does nothing when the battle was joined from chat, when a scene change is
 * in progress, when a disconnect is already running, or when IsFailedConnect is already set. The
 * first handler to pass these checks sets IsFailedConnect, which blocks the others. For a lost or
 * failed connection, a coroutine waits until no charge or data connection is running. It then
 * shows either a lobby message or the field room-creation flow, depending on whether a room was
 * created.
 */
using System.Collections;
using System.Collections.Generic;


public class PhotonErrorManager : MonoBehaviourCustom {
	#region Connection Error

	private void OnConnectionFail(DisconnectCause cause) {
		if (Singleton<GameChatManager>.Instance.IsBattleJoinFromChat) {
			return;
		}
		// Unlike the other handlers, this one returns during a scene change before stopping
		// playback.
		if (Singleton<GameSceneManager>.Instance.isChanging == true) {
			return;
		}

		Singleton<LobbyObject>.Instance.Playback.Stop();

		if (Singleton<LobbyManager>.Instance.isDisconnect == true || Singleton<GameSceneManager>.Instance.isChanging == true || 
			Singleton<LobbyManager>.Instance.IsFailedConnect == true) {
			return;
		}

		// This flag makes later connection callbacks return early, so only one recovery flow
		// starts.
		Singleton<LobbyManager>.Instance.IsFailedConnect = true;
		Singleton<GameUIManager>.Instance.ctrlLoading.DestroyLoadingWindow();
		StartCoroutine ("DisconnectCoroutine");
	}

	IEnumerator DisconnectCoroutine() {
		// The check runs once per frame. Recovery waits for a running charge or data request to
		// finish first.
		while (GMSingleton<GameManager>.Instance.isRunningCharge == true 
			|| Singleton<GameDataManager>.Instance.isConnect == true) {
			yield return 0;
		}

		// The loading window is removed again after the wait, just before the next screen is
		// chosen.
		Singleton<GameUIManager>.Instance.ctrlLoading.DestroyLoadingWindow();

		// Without a created room the disconnected lobby is shown; with one, the field
		// room-creation flow runs instead.
		if (!Singleton<LobbyManager>.Instance.IsRoomCreate) {
			Singleton<LobbyManager>.Instance.MakeDisconnectedPhoton ();
		} else {
			Singleton<LobbyManager>.Instance.MakeFieldCreateRoom ();
		}
	}

	private void OnDisconnectedFromPhoton() {
		if (Singleton<GameChatManager>.Instance.IsBattleJoinFromChat) {
			return;
		}
		Singleton<LobbyObject>.Instance.Playback.Stop();

		if (Singleton<LobbyManager>.Instance.isDisconnect == true ||  Singleton<GameSceneManager>.Instance.isChanging == true ||  
			Singleton<LobbyManager>.Instance.IsFailedConnect == true ) {			return;
		}

		Singleton<LobbyManager>.Instance.IsFailedConnect = true;
		Singleton<GameUIManager>.Instance.ctrlLoading.DestroyLoadingWindow();
		StartCoroutine (DisconnectCoroutine ());
	}

	private void OnFailedToConnectToPhoton(DisconnectCause cause) {
		if (Singleton<GameChatManager>.Instance.IsBattleJoinFromChat) {
			return;
		}
		Singleton<LobbyObject>.Instance.Playback.Stop();

		if (Singleton<LobbyManager>.Instance.isDisconnect == true || Singleton<GameSceneManager>.Instance.isChanging == true || 
			Singleton<LobbyManager>.Instance.IsFailedConnect == true ) {
			return;
		}

		Singleton<LobbyManager>.Instance.IsFailedConnect = true;
		Singleton<GameUIManager>.Instance.ctrlLoading.DestroyLoadingWindow();
		StartCoroutine ("FaildConnectCoroutine");
	}

	IEnumerator FaildConnectCoroutine() {
		while (GMSingleton<GameManager>.Instance.isRunningCharge == true 
			|| Singleton<GameDataManager>.Instance.isConnect == true) {
			yield return 0;
		}

		Singleton<GameUIManager>.Instance.ctrlLoading.DestroyLoadingWindow();

		if (!Singleton<LobbyManager>.Instance.IsRoomCreate) {
			// The same as DisconnectCoroutine, except that the no-room case shows the
			// failed-connect lobby.
			Singleton<LobbyManager>.Instance.MakeFaildConnectLobby ();
		} else {
			Singleton<LobbyManager>.Instance.MakeFieldCreateRoom ();
		}
	}

	private void OnPhotonMaxCccuReached() {
		if (Singleton<GameChatManager>.Instance.IsBattleJoinFromChat) {
			return;
		}
		Singleton<LobbyObject>.Instance.Playback.Stop();

		if (Singleton<LobbyManager>.Instance.isDisconnect == true || Singleton<GameSceneManager>.Instance.isChanging == true || 
			Singleton<LobbyManager>.Instance.IsFailedConnect == true ) {
			return;
		}

		Singleton<LobbyManager>.Instance.IsFailedConnect = true;
		Singleton<GameUIManager>.Instance.ctrlLoading.DestroyLoadingWindow();

		// Reaching the concurrent user limit goes straight to the disconnected lobby, without
		// waiting for a charge or data request.
		Singleton<LobbyManager>.Instance.MakeDisconnectedPhoton();
	}

	private void OnCustomAuthenticationFailed(string error) {
		if (Singleton<GameChatManager>.Instance.IsBattleJoinFromChat) {
			return;
		}
	}

	void OnApplicationQuit () {
		if (Singleton<GameChatManager>.Instance.IsBattleJoinFromChat) {
			return;
		}

		Singleton<LobbyObject>.Instance.Playback.Stop();
		// Disconnects on quit only when the client is connected and ready.
		if (!PhotonNetwork.connectedAndReady) {
			return;
		}

		PhotonNetwork.Disconnect();
	}
	#endregion
}
