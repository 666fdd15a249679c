/*
 * Reacts to Photon connection loss by stopping the loot playback and showing a reconnect popup.
 * Each failure callback returns early when the battle was joined from chat. It also returns early
 * when GuildManager already reports a disconnect, a scene change is under way, or IsFailedConnect
 * is set. Otherwise it sets IsFailedConnect so later callbacks are ignored, removes the loading
 * window and starts a coroutine. The disconnect coroutine waits for charging and data connections
 * to end before building the popup, and the popup's reconnect button clears the flag and calls
 * Init.
 */
using UnityEngine;
using System.Collections;
using Guild;
using UniRx;

//==================================================================================
//　役　割：ロビールームでエラーが起きた時に動作するフィルター
//==================================================================================

public class QuestRoomErrorPhotonManager : MonoBehaviour
{
	//フラグ管理
	private void OnConnectionFail(DisconnectCause cause)
	{
		//チャットから参加している場合何もしない
		if (Singleton<GameChatManager>.Instance.IsBattleJoinFromChat) {
			return;
		}

		if(Singleton<GameSceneManager>.Instance.isChanging){ //シーン遷移中だったら呼ばないようにする
			return;
		}
		//戦利品画面を止める。
		Singleton<GuildObjects>.Instance.Playback.Stop();

		if(Singleton<GuildManager>.Instance.isDisconnect || Singleton<GameSceneManager>.Instance.isChanging || Singleton<GuildManager>.Instance.IsFailedConnect)
		{return;}
		// Setting the flag here makes the guard above drop every further failure callback until
		// the reconnect button clears it.
		Singleton<GuildManager>.Instance.IsFailedConnect = true;
		
		Singleton<GameUIManager>.Instance.ctrlLoading.DestroyLoadingWindow();
		StartCoroutine("DisconnectCoroutine");
	}

	// 課金処理中は外さないように一旦待つ
	IEnumerator DisconnectCoroutine()
	{
		// Polled once per frame; yield return 0 resumes on the next frame, so the popup appears
		// only after both isRunningCharge and isConnect are false.
		while (GMSingleton<GameManager>.Instance.isRunningCharge || Singleton<GameDataManager>.Instance.isConnect) {
			yield return 0;
		}
		// The loading window is removed again after the wait, not only before the coroutine
		// started.
		Singleton<GameUIManager>.Instance.ctrlLoading.DestroyLoadingWindow();
		MakeDisconnectedPhoton();
	}

	private void OnDisconnectedFromPhoton(){
		//チャットから参加している場合何もしない
		if (Singleton<GameChatManager>.Instance.IsBattleJoinFromChat) {
			return;
		}

		//戦利品画面を止める。
		Singleton<GuildObjects>.Instance.Playback.Stop();
		if(Singleton<GuildManager>.Instance.isDisconnect || Singleton<GameSceneManager>.Instance.isChanging ||Singleton<GuildManager>.Instance.IsFailedConnect)
		{return;}
		Singleton<GuildManager>.Instance.IsFailedConnect = true;
		Singleton<GameUIManager>.Instance.ctrlLoading.DestroyLoadingWindow();
		StartCoroutine(DisconnectCoroutine());
	}
	private void OnFailedToConnectToPhoton(DisconnectCause cause){
		//チャットから参加している場合何もしない
		if (Singleton<GameChatManager>.Instance.IsBattleJoinFromChat) {
			return;
		}

		//戦利品画面を止める。
		Singleton<GuildObjects>.Instance.Playback.Stop();
		if(Singleton<GuildManager>.Instance.isDisconnect || Singleton<GameSceneManager>.Instance.isChanging ||Singleton<GuildManager>.Instance.IsFailedConnect)
		{return;}
		Singleton<GuildManager>.Instance.IsFailedConnect = true;
		Singleton<GameUIManager>.Instance.ctrlLoading.DestroyLoadingWindow();
		StartCoroutine("FaildConnectCoroutine");
	}

	void OnApplicationQuit(){
		//チャットから参加している場合何もしない
		if (Singleton<GameChatManager>.Instance.IsBattleJoinFromChat) {
			return;
		}

		//戦利品画面を止める。
		Singleton<GuildObjects>.Instance.Playback.Stop();
		// On quit, Disconnect is called only while the client is connected and ready.
		if(!PhotonNetwork.connectedAndReady)
		{return;}
		PhotonNetwork.Disconnect();
	}

	public GameObject MakeDisconnectedPhoton(){
		// The popup prefab is loaded by name from Resources, parented to the UI canvas and reset
		// to the canvas origin, unit scale and a zero sizeDelta.
		GameObject pop = Instantiate(Resources.Load("Popup02Medium")) as GameObject;
		RectTransform rect = pop.GetComponent<RectTransform>();
		rect.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
		rect.localPosition = Vector3.zero;
		rect.localScale = Vector3.one;
		rect.sizeDelta = Vector2.zero;
		PopupObjects ctrl = pop.GetComponent<PopupObjects>();
		ctrl.titleText.text = "確認";
		ctrl.detailText.text = "接続が切断されました。";
		ctrl.positiveBtn.transform.FindChild("Text").GetComponent<UnityEngine.UI.Text>().text = "再接続";
		ctrl.negativeBtn.transform.FindChild("Text").GetComponent<UnityEngine.UI.Text>().text = "キャンセル";

		// Clicks made with two or more touches or while Escape is held are filtered out, and First
		// takes a single accepted click, so this handler runs at most once per popup.
		ctrl.positiveBtn.OnClickAsObservable()
			.Where(x => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape))
				.First()
				.Subscribe(_ =>
				{
					Singleton<BackButtonManager>.Instance.SetEneble(false);
					Singleton<BackButtonManager>.Instance.DeleteLastEvent();
					// Clearing the flag before Init lets a later failure show a fresh popup.
					Singleton<GuildManager>.Instance.IsFailedConnect = false;

					Init();
					// The popup is destroyed and the back button re-enabled only after the close
					// animation reports PopupFlag as false.
					ctrl.closeAnim.WaitBooleanEndEvent("PopupFlag", false, ()=>{
						Singleton<BackButtonManager>.Instance.SetEneble(true);
						Destroy (pop);
					});
				});

		ctrl.negativeBtn.OnClickAsObservable()
			.Where(x => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape))
			.First()
				.Subscribe(_ =>
				{
					Singleton<BackButtonManager>.Instance.SetEneble(false);
					Singleton<BackButtonManager>.Instance.DeleteLastEvent();

					ctrl.closeAnim.WaitBooleanEndEvent("PopupFlag", false, ()=>{
						Singleton<BackButtonManager>.Instance.SetEneble(true);
						Destroy (pop);
					});
				});
		// The back button does not reconnect; it closes the popup and changes the scene to Mypage.
		Singleton<BackButtonManager>.Instance.SetEvent(this, ()=>
		{ 
			Singleton<BackButtonManager>.Instance.SetEneble(false);
			ctrl.closeAnim.WaitBooleanEndEvent("PopupFlag", false, ()=>{
				Singleton<GameSceneManager>.Instance.ChangeScene(SCENE_NAME.Mypage);
				Singleton<BackButtonManager>.Instance.SetEneble(true);
				Destroy (pop);
							});
		},()=>{});
		
		return pop;
	}

	public void Init(){
		// A connection is started only in the PeerCreated state; in any other state the reconnect
		// button just closes the popup.
		if(PhotonNetwork.connectionStateDetailed == PeerState.PeerCreated)
		{
			Singleton<GameUIManager>.Instance.ctrlLoading.MakeSmallLoadingWindow(LoadingController.LoadType.Connect);
			PhotonSingleton<PhotonManager>.Instance.Connect();
		}
	}

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
