/*
 * Turns network loss, connection failure, room-creation failure and app quit into popups for the
 * guild raid scene. Each failure callback exits early when the battle was joined from chat or
 * teardown is already under way, and sets the static RoomSetingStatus.IsFailedConnect latch so
 * only the first failure is handled. It then waits for charge and data requests to finish and
 * picks a popup from RoomSetingStatus.IsRoomCreate. The popup's buttons and the back button clear
 * the latch and call Init to reconnect, close the popup, or change to the Mypage scene.
 */
using System.Collections;
using System.Collections.Generic;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

public class GuildRaidPhotonErrorManager : MonoBehaviour
{
	private RoomSetingStatus roomSettingStatus;
    /// <summary>
    /// Set in Awake and read by every callback except OnCustomAuthenticationFailed to stop
    /// CtrlObj.Playback, so those callbacks assume Awake has already run.
    /// </summary>
    private GuildRaidController CtrlGuild;

    private void Awake() {
        CtrlGuild = Singleton<GuildRaidController>.Instance;

		// Runs on every Awake, before any callback reads the static RoomSetingStatus flags.
		RoomSetingStatus.Init();
	}

	//----------------------フォトンが切断する場合実行---------------------
	private void OnConnectionFail(DisconnectCause cause)
	{
        if (Singleton<GameChatManager>.Instance.IsBattleJoinFromChat)
        {
            return;
        }

        // This check comes before Playback.Stop, so during a scene change playback keeps running
        // here, unlike in the other callbacks.
        if (Singleton<GameSceneManager>.Instance.isChanging)
        {
            return;
        }

        CtrlGuild.CtrlObj.Playback.Stop();

        // IsFailedConnect acts as a latch: after the first failure sets it, later callbacks return
        // here until a popup button clears it.
        if (RoomSetingStatus.isDisconnect || Singleton<GameSceneManager>.Instance.isChanging || RoomSetingStatus.IsFailedConnect)
		{

			return;
		}

		RoomSetingStatus.IsFailedConnect = true;

		Singleton<GameUIManager>.Instance.ctrlLoading.DestroyLoadingWindow();
		// Started by its method name as a string, so renaming DisconnectCoroutine breaks this call
		// with no compile error.
		StartCoroutine("DisconnectCoroutine");
	}

	/// <summary>
	/// Polls once a frame (yield return 0) until neither a charge nor a data request is running,
	/// then shows the disconnect popup, or the room-creation popup if a room was being created.
	/// </summary>
	private IEnumerator DisconnectCoroutine()
	{
		//実行中であれば待機する
		while (GMSingleton<GameManager>.Instance.isRunningCharge || Singleton<GameDataManager>.Instance.isConnect)
		{
			yield return 0;
		}

		// Called again after the wait because a loading window may have been opened while the
		// coroutine was polling.
		Singleton<GameUIManager>.Instance.ctrlLoading.DestroyLoadingWindow();

		if (!RoomSetingStatus.IsRoomCreate)
		{
			MakeDisconnectedPhoton();
		}
		else
		{
			MakeFieldCreateRoom();
		}
	}

	private void OnDisconnectedFromPhoton()
	{
        if (Singleton<GameChatManager>.Instance.IsBattleJoinFromChat)
        {
            return;
        }

        CtrlGuild.CtrlObj.Playback.Stop();
		if (RoomSetingStatus.isDisconnect || Singleton<GameSceneManager>.Instance.isChanging || RoomSetingStatus.IsFailedConnect)
		{
			return;
		}

		RoomSetingStatus.IsFailedConnect = true;

		Singleton<GameUIManager>.Instance.ctrlLoading.DestroyLoadingWindow();

		StartCoroutine(DisconnectCoroutine());
	}

	//---------------------フォトンとの接続に失敗した場合実行--------------------
	private void OnFailedToConnectToPhoton(DisconnectCause cause)
	{
        if (Singleton<GameChatManager>.Instance.IsBattleJoinFromChat)
        {
            return;
        }

        CtrlGuild.CtrlObj.Playback.Stop();

        if (RoomSetingStatus.isDisconnect || Singleton<GameSceneManager>.Instance.isChanging || RoomSetingStatus.IsFailedConnect)
		{
			return;
		}

		RoomSetingStatus.IsFailedConnect = true;

		Singleton<GameUIManager>.Instance.ctrlLoading.DestroyLoadingWindow();

		StartCoroutine("FaildConnectCoroutine");
	}

	/// <summary>
	/// Same wait-then-choose flow as DisconnectCoroutine, but the non-room case shows the lobby
	/// failure popup.
	/// </summary>
	private IEnumerator FaildConnectCoroutine()
	{
		//実行中であれば待機する
		while (GMSingleton<GameManager>.Instance.isRunningCharge || Singleton<GameDataManager>.Instance.isConnect)
		{
			yield return 0;
		}

		Singleton<GameUIManager>.Instance.ctrlLoading.DestroyLoadingWindow();

		if (!RoomSetingStatus.IsRoomCreate)
		{
			MakeFaildConnectLobby();
		}
		else
		{
			MakeFieldCreateRoom();
		}
	}

	//--------------------アクセス人数限界時に実行---------------------------
	private void OnPhotonMaxCccuReached()
	{
        if (Singleton<GameChatManager>.Instance.IsBattleJoinFromChat)
        {
            return;
        }

        CtrlGuild.CtrlObj.Playback.Stop();

        if (RoomSetingStatus.isDisconnect || Singleton<GameSceneManager>.Instance.isChanging || RoomSetingStatus.IsFailedConnect)
		{
			return;
		}

		RoomSetingStatus.IsFailedConnect = true;

		Singleton<GameUIManager>.Instance.ctrlLoading.DestroyLoadingWindow();

		// Shows the popup at once, with no wait for running requests and no IsRoomCreate check.
		MakeDisconnectedPhoton();
	}

	//---------------------カスタマイズ認証時に失敗した場合実行--------------------
	private void OnCustomAuthenticationFailed(string error)
	{
        if (Singleton<GameChatManager>.Instance.IsBattleJoinFromChat)
        {
            return;
        }
    }

	private void OnApplicationQuit()
	{
        if (Singleton<GameChatManager>.Instance.IsBattleJoinFromChat)
        {
            return;
        }

        CtrlGuild.CtrlObj.Playback.Stop();

        // Disconnects only when the client is fully connected and ready; otherwise quitting makes
        // no network call.
        if (!PhotonNetwork.connectedAndReady)
		{
			return;
		}
		PhotonNetwork.Disconnect();

		return;
	}

	/// <summary>
	/// Builds a two-button popup that offers reconnect or cancel and returns it; the caller does
	/// not need to destroy it, because every path destroys it when its close animation ends.
	/// </summary>
	public GameObject MakeDisconnectedPhoton()
	{
		// Cleared first so the Where filters below accept the first click.
		Singleton<GuildRaidButtonManager>.Instance.isDown = false;

		//------------------作成--------------------
		GameObject pop = (GameObject)Instantiate(Resources.Load("Popup02Medium"));
		RectTransform rectTrans = pop.GetComponent<RectTransform>();
		rectTrans.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
		rectTrans.localPosition = Vector3.zero;
		rectTrans.localScale = Vector3.one;
		// With a zero sizeDelta the rect spans exactly its anchors on the canvas.
		rectTrans.sizeDelta = Vector2.zero;

		PopupObjects POP = pop.GetComponent<PopupObjects>();
		POP.titleText.text = "確認";
		POP.detailText.text = "接続が切断されました。";
		POP.positiveBtn.transform.FindChild("Text").GetComponent<Text>().text = "再接続";
		POP.negativeBtn.transform.FindChild("Text").GetComponent<Text>().text = "キャンセル";


		// Where drops clicks while another popup action is running (isDown true), and First makes
		// the handler run once and then end the subscription.
		POP.positiveBtn.OnClickAsObservable()
			.Where(x => Singleton<GuildRaidButtonManager>.Instance.isDown == false)
			.First()
			.Subscribe
				(_ =>
					{
						Singleton<BackButtonManager>.Instance.SetEneble(false);
						// Removes the back-button event registered at the end of this method so it
						// cannot fire after the popup starts closing.
						Singleton<BackButtonManager>.Instance.DeleteLastEvent();
						Singleton<GuildRaidButtonManager>.Instance.isDown = true;

						// Clearing the latch before Init lets a failure during the new connect
						// attempt open a fresh popup.
						RoomSetingStatus.IsFailedConnect = false;
						Init();

						// The popup is destroyed and input re-enabled only after the "PopupFlag"
						// animator bool is false.
						POP.closeAnim.WaitBooleanEndEvent("PopupFlag", false, delegate ()
						{
							Singleton<BackButtonManager>.Instance.SetEneble(true);
							Singleton<GuildRaidButtonManager>.Instance.isDown = false;
							Object.Destroy(pop);
						});
					}
				);

		POP.negativeBtn.OnClickAsObservable()
			.Where(x => Singleton<GuildRaidButtonManager>.Instance.isDown == false)
			.First()
			.Subscribe
				(_ =>
					{
						Singleton<GuildRaidButtonManager>.Instance.isDown = true;
						Singleton<BackButtonManager>.Instance.SetEneble(false);
						Singleton<BackButtonManager>.Instance.DeleteLastEvent();

						POP.closeAnim.WaitBooleanEndEvent("PopupFlag", false, delegate ()
						{
							Singleton<GameSceneManager>.Instance.ChangeScene(SCENE_NAME.Mypage);
							Singleton<BackButtonManager>.Instance.SetEneble(true);
							Object.Destroy(pop);
						});
					}
				);

		// The back button acts like Cancel and goes to Mypage; the second, empty delegate is
		// passed as-is.
		Singleton<BackButtonManager>.Instance.SetEvent(this,delegate
		{
			Singleton<GuildRaidButtonManager>.Instance.isDown = true;
			Singleton<BackButtonManager>.Instance.SetEneble(false);
			POP.closeAnim.WaitBooleanEndEvent("PopupFlag", false, delegate ()
			{
				Singleton<GameSceneManager>.Instance.ChangeScene(SCENE_NAME.Mypage);
				Singleton<BackButtonManager>.Instance.SetEneble(true);
				Object.Destroy(pop);
			});
		}, delegate
		{
		});

		return pop;
	}

	/// <summary>
	/// Same layout and reconnect path as MakeDisconnectedPhoton, but Cancel only closes the popup
	/// and stays in the scene. The back button still goes to Mypage.
	/// </summary>
	public GameObject MakeFaildConnectLobby()
	{
		Singleton<GuildRaidButtonManager>.Instance.isDown = false;

		//------------------作成--------------------
		GameObject pop = (GameObject)Instantiate(Resources.Load("Popup02Medium"));
		RectTransform rectTrans = pop.GetComponent<RectTransform>();
		rectTrans.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
		rectTrans.localPosition = Vector3.zero;
		rectTrans.localScale = Vector3.one;
		rectTrans.sizeDelta = Vector2.zero;

		PopupObjects POP = pop.GetComponent<PopupObjects>();
		POP.titleText.text = "確認";
		POP.detailText.text = "接続が切断されました。";
		POP.positiveBtn.transform.FindChild("Text").GetComponent<Text>().text = "再接続";
		POP.negativeBtn.transform.FindChild("Text").GetComponent<Text>().text = "キャンセル";


		POP.positiveBtn.OnClickAsObservable()
			.Where(x => Singleton<GuildRaidButtonManager>.Instance.isDown == false)
			.First()
			.Subscribe
				(_ =>
					{
						Singleton<BackButtonManager>.Instance.SetEneble(false);
						Singleton<BackButtonManager>.Instance.DeleteLastEvent();

						Singleton<GuildRaidButtonManager>.Instance.isDown = true;
						RoomSetingStatus.IsFailedConnect = false;
						Init();

						POP.closeAnim.WaitBooleanEndEvent("PopupFlag", false, delegate ()
						{
							Singleton<BackButtonManager>.Instance.SetEneble(true);
							Singleton<GuildRaidButtonManager>.Instance.isDown = false;
							Object.Destroy(pop);
						});
					}
				);

		POP.negativeBtn.OnClickAsObservable()
			.Where(x => Singleton<GuildRaidButtonManager>.Instance.isDown == false)
			.First()
			.Subscribe
				(_ =>
					{
						Singleton<GuildRaidButtonManager>.Instance.isDown = true;
						Singleton<BackButtonManager>.Instance.SetEneble(false);
						Singleton<BackButtonManager>.Instance.DeleteLastEvent();
						POP.closeAnim.WaitBooleanEndEvent("PopupFlag", false, delegate ()
						{
							Singleton<BackButtonManager>.Instance.SetEneble(true);
							Singleton<GuildRaidButtonManager>.Instance.isDown = false;
							Object.Destroy(pop);
						});
					}
				);

		Singleton<BackButtonManager>.Instance.SetEvent(this, delegate
		{
			Singleton<GuildRaidButtonManager>.Instance.isDown = true;
			Singleton<BackButtonManager>.Instance.SetEneble(false);
			POP.closeAnim.WaitBooleanEndEvent("PopupFlag", false, delegate ()
			{
				Singleton<GameSceneManager>.Instance.ChangeScene(SCENE_NAME.Mypage);
				Singleton<BackButtonManager>.Instance.SetEneble(true);
				Object.Destroy(pop);
			});
		}, delegate
		{
		});

		return pop;
	}

	public GameObject MakeFieldCreateRoom()
	{
		// Cleared so the next failure takes the disconnect or lobby popup instead of this one.
		RoomSetingStatus.IsRoomCreate = false;

		//------------------作成--------------------
		GameObject pop = (GameObject)Instantiate(Resources.Load("Popup01Medium"));
		RectTransform rectTrans = pop.GetComponent<RectTransform>();
		rectTrans.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
		rectTrans.localPosition = Vector3.zero;
		rectTrans.localScale = Vector3.one;
		rectTrans.sizeDelta = Vector2.zero;

		PopupObjects POP = pop.GetComponent<PopupObjects>();
		POP.titleText.text = "確認";
		POP.detailText.text = "ルームを作成することができませんでした。\n通信状況の良い場所で再度作成してください。";

		POP.positiveBtn.OnClickAsObservable()
		.Where(x => Singleton<GuildRaidButtonManager>.Instance.isDown == false)
		.First()
		.Subscribe
			(_ =>
				{
					Singleton<BackButtonManager>.Instance.SetEneble(false);
					Singleton<BackButtonManager>.Instance.DeleteLastEvent();
					Singleton<GuildRaidButtonManager>.Instance.isDown = true;
					// OK clears the latch but does not call Init, so no reconnect is tried from
					// this popup.
					RoomSetingStatus.IsFailedConnect = false;

					POP.closeAnim.WaitBooleanEndEvent("PopupFlag", false, delegate ()
					{
						Singleton<BackButtonManager>.Instance.SetEneble(true);
						Singleton<GuildRaidButtonManager>.Instance.isDown = false;
						Object.Destroy(pop);
					});
				}
			);

		Singleton<BackButtonManager>.Instance.SetEvent(this, delegate
		{
			Singleton<BackButtonManager>.Instance.SetEneble(false);
			Singleton<GuildRaidButtonManager>.Instance.isDown = true;
			RoomSetingStatus.IsFailedConnect = false;
			POP.closeAnim.WaitBooleanEndEvent("PopupFlag", false, delegate ()
			{
				Singleton<BackButtonManager>.Instance.SetEneble(true);
				Singleton<GuildRaidButtonManager>.Instance.isDown = false;
				Object.Destroy(pop);
			});
		}, SE_NAME.OK_SMALL, null);

		return pop;
	}

	public void Init()
    {
        // Connects only when the peer state is PeerCreated; in any other state Init does nothing,
        // and no loading window is shown.
        if (PhotonNetwork.connectionStateDetailed == PeerState.PeerCreated)
        {
			Singleton<GameUIManager>.Instance.ctrlLoading.MakeSmallLoadingWindow(LoadingController.LoadType.Connect);
			PhotonSingleton<PhotonManager>.Instance.Connect();
		}
	}
}
