/*
 * Runs the battle result screen as a Photon-aware singleton. Init sets up the canvas, music and
 * unit cut-ins, then registers NextResult as the skip callback, which later spawns the mission
 * item panel. WaitBackBattleLobby chains an optional event-release popup and a first-contact bonus
 * popup before ChangeScene. ChangeScene picks the next scene from the quest data, and for some
 * solo quests it first rejoins a Photon room through ReturnSoloBattleManager. The two Photon
 * failure callbacks only react while that rejoin runs, and they offer a retry that restarts the
 * join coroutine.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UniRx;
using UnityEngine.UI;

namespace Battle
{
	public class BattleResultManager : PhotonSingleton<BattleResultManager>
	{
		public RawImage LeaderUnitImage;

		public Material LeaderUnitMat;

		public Animator unitCutInAnimator;

		public GameObject NextTap;

		/// <summary>
		/// Holds four slots; SetBaseUnitObject fills them by index, so ubDataList must not hold
		/// more than four entries.
		/// </summary>
		public BattleResultBaseUnitObject[] unitBaseObject = new BattleResultBaseUnitObject[4];

		public GameObject SceneObject;

		LobbyString lobbyStr;

		/// <summary>
		/// Mission item panel, created at most once by the skip paths; the null check on it
		/// prevents duplicates.
		/// </summary>
		GameObject missionItem;

		public bool IsTutorial;

		/// <summary>
		/// Set while a connection-failure popup is open, so a second failure callback does not
		/// stack another popup; cleared when the user picks retry.
		/// </summary>
		bool connectPhotonFail = false;

		/// <summary>
		/// Becomes true only once ChangeScene starts the solo-room rejoin; until then both failure
		/// callbacks ignore disconnects.
		/// </summary>
		bool IsConnectPhoton = false;

		/// <summary>
		/// The running JoinRoom coroutine, kept so a retry can stop it before starting a fresh one.
		/// </summary>
		IEnumerator Coroutine;

		public void Init()
		{
			// For quests whose eventType is 2000 the result canvas is bound to the main camera at
			// a fixed distance instead of its default setup.
			if (Singleton<BattleResultDataManager>.Instance.QuestData.eventType == 2000)
			{
				Singleton<BattleResultObject>.Instance.ResultCanvas.worldCamera = Camera.main;
				Singleton<BattleResultObject>.Instance.ResultCanvas.planeDistance = 11f;
				Singleton<BattleResultObject>.Instance.ResultCanvas.sortingOrder = 0;
			}

			Singleton<CriSoundManager>.Instance.PlayBGM(CriSoundModel.BGMName[8]);

			lobbyStr = new LobbyString ();

			// Gives this object's PhotonView a fixed ID before any RPC such as ChangeSceneRPC is
			// sent to it.
			photonView.viewID = 999;

			// The player and unit lists are prepared first, then the unit slots are built and the
			// production starts.
			Singleton<BattleResultDataManager>.Instance.SetPlayerList ();
			Singleton<BattleResultDataManager>.Instance.SetUnitList ();

			SetBaseUnitObject ();

			Production ();
		}

		void Production()
		{
			Singleton<CriSoundManager>.Instance.PlaySystemSE(CriSoundModel.BattleSystemSE.VerticalChara);

			// Registers NextResult as the action run when the skip control is used.
			Singleton<BattleResultSkipManager>.Instance.SetSkip(NextResult);

			VoiceProcess();
		}

		void NextResult()
		{
			// Started by name, which is the form that a matching StopCoroutine by string can stop.
			StartCoroutine("NextResultCoroutine");
		}

		void ProductionSkip()
		{
			StopCoroutine("Production");

			unitCutInAnimator.SetBool("TapSkipFlag", true);

			// Creates the panel only if neither this path nor NextResultCoroutine has made one
			// yet; the prefab depends on eventType 2000.
			if (missionItem == null) {
				if (Singleton<BattleResultDataManager>.Instance.QuestData.eventType == 2000) {
					missionItem = MakeObject (Singleton<BattleResultObject>.Instance.DimensionMissionItem);
				} else {
					missionItem = MakeObject (Singleton<BattleResultObject>.Instance.MissionItem_v4);
				}
			}
		}

		/// <summary>
		/// Advances the cut-in animator, hides the skip button so it can't fire twice, and waits
		/// 0.3 seconds before the sound and the mission item panel.
		/// </summary>
		IEnumerator NextResultCoroutine()
		{
			Singleton<BattleResultObject>.Instance.CutinPanel.GetComponent<Animator>().SetBool("NextTapFlag", true);
			Singleton<BattleResultSkipManager>.Instance.Skip.gameObject.SetActive(false);
			yield return new WaitForSeconds(0.3f);
			Singleton<CriSoundManager>.Instance.PlaySystemSE(CriSoundModel.BattleSystemSE.HorizonalChara);
			if (missionItem == null) {
				if (Singleton<BattleResultDataManager>.Instance.QuestData.eventType == 2000) {
					missionItem = MakeObject (Singleton<BattleResultObject>.Instance.DimensionMissionItem);
				} else {
					missionItem = MakeObject (Singleton<BattleResultObject>.Instance.MissionItem_v4);
				}
			}
		}

		public void SetBaseUnitObject()
		{
			// The animator receives the unit count, so its state matches the number of slots
			// initialised below.
			unitCutInAnimator.SetInteger("UnitNumFlag",Singleton<BattleResultDataController>.Instance.ubDataList.Count);

			for (int i = 0; i < Singleton<BattleResultDataController>.Instance.ubDataList.Count; i++)
			{
				unitBaseObject[i].Init(i);
			}
		}

		public void VoiceProcess()
		{
			PhotonSingleton<BattleSyncDataManager>.Instance.PlayStageClearVoice ();
		}

		/// <summary>
		/// Finishes cache clearing and shader warm-up first, then writes the local player's result
		/// into Photon custom properties.
		/// </summary>
		public IEnumerator UpdatePlayerHash()
		{
			yield return StartCoroutine (Singleton<NetworkManager>.Instance.ClearCache ());
			yield return StartCoroutine (Singleton<GameMasterManager>.Instance.WarmupShader ());

			// Edits the player's current property table and sends it back whole with
			// SetCustomProperties at the end.
			ExitGames.Client.Photon.Hashtable hash = PhotonNetwork.player.customProperties;

			Singleton<MultiPropertyManager>.Instance.UpdateUnitHash(hash, BattleLobby.PartyType.LeaderUnit, lobbyStr.GetPlayerUnitUniqueID(PhotonNetwork.player.customProperties));

			// Each NPC unit is written only if its unique ID is nonzero, so empty NPC slots leave
			// the table unchanged.
			if (lobbyStr.GetPlayerNPCUnitUniqueID(hash,BattleLobby.PartyType.NPC_A) != 0)
			{
				Singleton<MultiPropertyManager>.Instance.UpdateUnitHash(hash, BattleLobby.PartyType.NPC_A, lobbyStr.GetPlayerNPCUnitUniqueID(PhotonNetwork.player.customProperties,BattleLobby.PartyType.NPC_A));
			}
			if (lobbyStr.GetPlayerNPCUnitUniqueID(hash,BattleLobby.PartyType.NPC_B) != 0)
			{
				Singleton<MultiPropertyManager>.Instance.UpdateUnitHash(hash, BattleLobby.PartyType.NPC_B, lobbyStr.GetPlayerNPCUnitUniqueID(PhotonNetwork.player.customProperties,BattleLobby.PartyType.NPC_B));
			}
			if (lobbyStr.GetPlayerNPCUnitUniqueID(hash,BattleLobby.PartyType.NPC_C) != 0)
			{
				Singleton<MultiPropertyManager>.Instance.UpdateUnitHash(hash, BattleLobby.PartyType.NPC_C, lobbyStr.GetPlayerNPCUnitUniqueID(PhotonNetwork.player.customProperties,BattleLobby.PartyType.NPC_C));
			}

			hash [lobbyStr.GetPlayerPropaty (LobbyString.PLAYER_PROPATY.MULTI_RANK)] = Singleton<GameDataManager>.Instance.userData.MultiRankId;

			// Marks the result as finished for this player; other clients can read this flag
			// through the player's properties.
			hash [lobbyStr.GetPlayerPropaty (LobbyString.PLAYER_PROPATY.RESULT_END)] = "1";
			PhotonNetwork.player.SetCustomProperties (hash);
		}

		/// <summary>
		/// Hides the battle UI and shows a popup that sends the player to the home page, used when
		/// no Photon room exists after the result.
		/// </summary>
		public void MakeForcedBackMypage()
		{
			PhotonSingleton<BattleManager>.Instance.BattleUI.SetActive(false);
			Singleton<GameUIManager>.Instance.Canvas.SetActive(true);

			GameObject popObj = (GameObject)Instantiate(Resources.Load("Popup01Medium"));
			RectTransform popRect = popObj.GetComponent<RectTransform>();
			popRect.SetParent(gameObject.transform);
			popRect.localPosition = Vector3.zero;
			popRect.localScale = Vector3.one;
			popRect.sizeDelta = Vector2.zero;

			PopupObjects popObjs = popObj.GetComponent<PopupObjects>();
			popObjs.titleText.text = "確認";
			popObjs.detailText.text = "部屋への接続が切断されました。";

			Button button = popObjs.positiveBtn;

			button.transform.FindChild("Text").GetComponent<Text>().text = "ホームへ";

			if (button != null)
			{
				// First() makes the click handler run once, and the back button is routed to the
				// same close-then-change-scene sequence.
				button.OnClickAsObservable().First().Subscribe(_=>
					{
						Singleton<BackButtonManager>.Instance.SetEneble(false);
						Singleton<BackButtonManager>.Instance.ButtonListClear();
						// The scene change waits until the popup's close animation reports
						// PopupFlag false, so the popup finishes closing first.
						popObjs.closeAnim.WaitBooleanEndEvent("PopupFlag", false, () =>
							{
								Singleton<GameSceneManager>.Instance.DeleteSceneObjInCanvas(false);
								Singleton<BackButtonManager>.Instance.SetEneble(true);
								Singleton<GameSceneManager>.Instance.ChangeScene(SCENE_NAME.Mypage);
							});
					});
				Singleton<BackButtonManager>.Instance.SetEvent (this, () => {
					Singleton<BackButtonManager>.Instance.SetEneble(false);
					Singleton<BackButtonManager>.Instance.ButtonListClear();
					popObjs.closeAnim.WaitBooleanEndEvent("PopupFlag", false, () =>
						{
							Singleton<GameSceneManager>.Instance.DeleteSceneObjInCanvas(false);
							Singleton<BackButtonManager>.Instance.SetEneble(true);
							Singleton<GameSceneManager>.Instance.ChangeScene(SCENE_NAME.Mypage);
						});
				}, SE_NAME.OK_BIG, null);
			}
		}

		/// <summary>
		/// Waits one frame, then runs the optional release popup and the first-contact bonus in
		/// order. ChangeScene is started but not awaited, so this coroutine ends while the scene
		/// change is still running.
		/// </summary>
		public IEnumerator WaitBackBattleLobby (bool isReleaseMultiEventQuest)
		{
			yield return 0;

			if (isReleaseMultiEventQuest) {
				yield return StartCoroutine (WaitReleaseMultiEventQuestProduct ());
			}
			yield return StartCoroutine (FirstContactBonus ());
			StartCoroutine (ChangeScene ());
		}

		/// <summary>
		/// Lets another client start this object's scene change over Photon.
		/// </summary>
		[PunRPC]
		void ChangeSceneRPC()
		{
			StartCoroutine (ChangeScene ());
		}

		/// <summary>
		/// Clears result data, fades to black over 1.5 seconds, then clears the cache and warms
		/// shaders before deciding where to go.
		/// </summary>
		IEnumerator ChangeScene()
		{
			Singleton<BattleResultDataController> .Instance.Clear ();

			yield return StartCoroutine(Singleton<GameUIManager>.Instance.FadeIO(true,Singleton<BattleResultObject>.Instance.BlackFade,Color.black, 1.5f));

			yield return StartCoroutine (Singleton<NetworkManager>.Instance.ClearCache ());
			yield return StartCoroutine (Singleton<GameMasterManager>.Instance.WarmupShader ());

			// Rejoins the solo-battle room only for solo battles whose questType is not 1, 2, 5 or
			// 99, whose eventType is not 5, and whose single_multi is 0.
			if (PhotonSingleton<BattleManager>.Instance.IsSoloBattle
				&& PhotonSingleton<BattleManager>.Instance.CurrentQuestData.questType != 1
				&& PhotonSingleton<BattleManager>.Instance.CurrentQuestData.questType != 2
				&& PhotonSingleton<BattleManager>.Instance.CurrentQuestData.questType != 99
				&& PhotonSingleton<BattleManager>.Instance.CurrentQuestData.eventType != 5
				&& PhotonSingleton<BattleManager>.Instance.CurrentQuestData.questType != 5
				&& PhotonSingleton<BattleManager>.Instance.CurrentQuestData.single_multi == 0)
			{
				// Turns the message queue on so the join can be processed, and enables the failure
				// callbacks by setting IsConnectPhoton.
				PhotonNetwork.isMessageQueueRunning = true;

				IsConnectPhoton = true;
				connectPhotonFail = false;

				Coroutine = Singleton<ReturnSoloBattleManager>.Instance.JoinRoom (PhotonSingleton<BattleManager>.Instance.ReturnSoloBattleData);
				Singleton<GameUIManager>.Instance.ctrlLoading.MakeDesignationParentSmallLoadingWindow (gameObject, LoadingController.LoadType.Load);
				StartCoroutine (Coroutine);
			}

			// Same condition as above, so this wait runs only when a join was started; it blocks
			// until the client is in a room and then pauses message handling again.
			if (PhotonSingleton<BattleManager>.Instance.IsSoloBattle
				&& PhotonSingleton<BattleManager>.Instance.CurrentQuestData.questType != 1
				&& PhotonSingleton<BattleManager>.Instance.CurrentQuestData.questType != 2
				&& PhotonSingleton<BattleManager>.Instance.CurrentQuestData.questType != 99
				&& PhotonSingleton<BattleManager>.Instance.CurrentQuestData.eventType != 5
				&& PhotonSingleton<BattleManager>.Instance.CurrentQuestData.questType != 5
				&& PhotonSingleton<BattleManager>.Instance.CurrentQuestData.single_multi == 0)
			{
				// If the join fails, this loop keeps waiting while the failure popup offers a
				// retry, which restarts the join, or a move to the home page.
				while (!PhotonNetwork.inRoom) {
					yield return 0;
				}

				PhotonNetwork.isMessageQueueRunning = false;
			}

			// Uses the result data's quest, not BattleManager's. For single_multi 0 it goes to the
			// battle lobby when a room exists and otherwise to the forced home popup. For other
			// values, mypage_flag 0 leads to the multi lobby, and any other value disconnects and
			// opens the home page.
			if (Singleton<BattleResultDataManager>.Instance.QuestData.single_multi == 0)
			{
				if (PhotonNetwork.room != null) {
					Singleton<GameSceneManager>.Instance.ChangeScene (SCENE_NAME.BattleLobby);
				} else {
					MakeForcedBackMypage ();
				}
			}
			else
			{
				if (Singleton<BattleResultDataManager>.Instance.QuestData.mypage_flag == 0) {
					Singleton<GameSceneManager>.Instance.ChangeScene(SCENE_NAME.MultiLoby);
				}
				else
				{
					PhotonNetwork.Disconnect();
					Singleton<GameSceneManager>.Instance.ChangeScene(SCENE_NAME.Mypage);
				}
			}
		}

		/// <summary>
		/// Photon connection-failure callback. It shows one retry/home popup at a time and only
		/// during the solo rejoin.
		/// </summary>
		void OnConnectionFail(DisconnectCause cause){
			if (connectPhotonFail == true) {
				return;
			}
			if (IsConnectPhoton == false) {
				return;
			}
			Singleton<GameUIManager>.Instance.ctrlLoading.DestroyLoadingWindow ();
			connectPhotonFail = true;

			GameObject pop = MakePopup (Singleton<BattleResultObject>.Instance.MidPop02);
			PopupObjects PO = pop.GetComponent<PopupObjects> ();

			PO.titleText.text = "確認";
			PO.detailText.text = "ルームへの接続に失敗しました。\n再接続しますか？";

			PO.positiveText.text = "再接続";
			PO.negativeText.text = "ホームへ";

			// Shared by both buttons and the back handler, so only the first choice made acts;
			// AddTo ties the subscriptions to the popup's lifetime.
			bool isDown = false;
			PO.positiveBtn.OnClickAsObservable().Where(x=> !isDown).First().Subscribe(_=>{
				isDown = true;
				Singleton<BackButtonManager>.Instance.ButtonListClear();
				PO.closeAnim.WaitBooleanEndEvent("PopupFlag",false,()=>{
					// Retry clears the failure flag so a later failure can show the popup again,
					// then replaces the stopped join coroutine with a new one under a fresh
					// loading window.
					connectPhotonFail = false;
					StopCoroutine(Coroutine);
					Coroutine = Singleton<ReturnSoloBattleManager>.Instance.JoinRoom (PhotonSingleton<BattleManager>.Instance.ReturnSoloBattleData);
					Singleton<GameUIManager>.Instance.ctrlLoading.MakeDesignationParentSmallLoadingWindow (gameObject, LoadingController.LoadType.Load);
					StartCoroutine (Coroutine);
				});
			}).AddTo(pop);

			PO.negativeBtn.OnClickAsObservable().Where(x=> !isDown).First().Subscribe(_=>{
				isDown = true;
				Singleton<BackButtonManager>.Instance.ButtonListClear();
				PO.closeAnim.WaitBooleanEndEvent("PopupFlag",false,()=>{
					Singleton<GameSceneManager>.Instance.ChangeScene(SCENE_NAME.Mypage);
				});
			}).AddTo(pop);

			// The back button behaves like the home button but does not clear the button list.
			Singleton<BackButtonManager>.Instance.SetEvent (this, () => {
				isDown = true;
				PO.closeAnim.WaitBooleanEndEvent("PopupFlag",false,()=>{
					Singleton<GameSceneManager>.Instance.ChangeScene(SCENE_NAME.Mypage);
				});
			});
		}

		/// <summary>
		/// Handles the failure to connect at all the same way as OnConnectionFail. The button
		/// labels are written through each button's child Text object instead of the popup's text
		/// fields.
		/// </summary>
		void OnFailedToConnectToPhoton(DisconnectCause cause){
			if (connectPhotonFail == true) {
				return;
			}
			if (IsConnectPhoton == false) {
				return;
			}
			Singleton<GameUIManager>.Instance.ctrlLoading.DestroyLoadingWindow ();
			connectPhotonFail = true;

			GameObject pop = MakePopup (Singleton<BattleResultObject>.Instance.MidPop02);
			PopupObjects PO = pop.GetComponent<PopupObjects> ();

			PO.titleText.text = "確認";
			PO.detailText.text = "ルームへの接続に失敗しました。\n再接続しますか？";

			PO.positiveBtn.transform.FindChild ("Text").GetComponent<Text> ().text = "再接続";
			PO.negativeBtn.transform.FindChild ("Text").GetComponent<Text> ().text = "ホームへ";

			bool isDown = false;
			PO.positiveBtn.OnClickAsObservable().Where(x=> !isDown).First().Subscribe(_=>{
				isDown = true;
				Singleton<BackButtonManager>.Instance.ButtonListClear();
				PO.closeAnim.WaitBooleanEndEvent("PopupFlag",false,()=>{
					connectPhotonFail = false;
					StopCoroutine(Coroutine);
					Coroutine = Singleton<ReturnSoloBattleManager>.Instance.JoinRoom (PhotonSingleton<BattleManager>.Instance.ReturnSoloBattleData);
					Singleton<GameUIManager>.Instance.ctrlLoading.MakeDesignationParentSmallLoadingWindow (gameObject, LoadingController.LoadType.Load);
					StartCoroutine (Coroutine);
				});
			}).AddTo(pop);

			PO.negativeBtn.OnClickAsObservable().Where(x=> !isDown).First().Subscribe(_=>{
				isDown = true;
				Singleton<BackButtonManager>.Instance.ButtonListClear();
				PO.closeAnim.WaitBooleanEndEvent("PopupFlag",false,()=>{
					Singleton<GameSceneManager>.Instance.ChangeScene(SCENE_NAME.Mypage);
				});
			}).AddTo(pop);

			Singleton<BackButtonManager>.Instance.SetEvent (this, () => {
				isDown = true;
				PO.closeAnim.WaitBooleanEndEvent("PopupFlag",false,()=>{
					Singleton<GameSceneManager>.Instance.ChangeScene(SCENE_NAME.Mypage);
				});
			});
		}

		/// <summary>
		/// If CheckReleaseMultiEventQuest is true, shows the release popup under ResultBase and
		/// waits until its Init coroutine calls back; otherwise it returns at once.
		/// </summary>
		IEnumerator WaitReleaseMultiEventQuestProduct()
		{
			if (Singleton<BattleResultDataManager>.Instance.CheckReleaseMultiEventQuest ()) {
				bool isWait = true;
				GameObject pop = Instantiate (Singleton<BattleResultObject>.Instance.ReleaseMultiEventQuest);
				RectTransform rt = pop.GetComponent<RectTransform> ();
				rt.SetParent (Singleton<BattleResultObject>.Instance.ResultBase.transform);
				rt.localPosition = Vector3.zero;
				rt.localScale = Vector3.one;
				rt.sizeDelta = Vector3.zero;

				BattleResultReleaseMultiEventObjects com = pop.GetComponent<BattleResultReleaseMultiEventObjects> ();
				StartCoroutine (com.Init (() => {
					isWait = false;
				}));

				while (isWait) {
					yield return 0;
				}
			}
		}

		IEnumerator FirstContactBonus()
		{
			// Skips the bonus when matchingList is null or empty.
			if (Singleton<BattleResultDataController>.Instance.matchingList == null || (Singleton<BattleResultDataController>.Instance.matchingList != null && Singleton<BattleResultDataController>.Instance.matchingList.Count <= 0)) {
				yield break;
			}

			bool isEnd = false;
			GameObject obj = PhotonSingleton<BattleResultManager>.Instance.MakeObject(Singleton<BattleResultObject>.Instance.FirstIntroductionBonusPopup);

			var PlayBack = Singleton<CriSoundManager>.Instance.PlaySystemSE (CriSoundModel.BattleSystemSE.FirstContactCutin);

			BattleResultFirstContactManager com = obj.GetComponent<BattleResultFirstContactManager> ();

			// The cut-in sound starts at once, while the popup's Init runs only after one second.
			yield return new WaitForSeconds (1f);

			com.Init (() => {
				isEnd = true;
			});

			while (!isEnd) {
				yield return 0;
			}

			// Stops the cut-in sound only after the popup reports completion.
			PlayBack.Stop ();

			yield return 0;
		}

		/// <summary>
		/// Instantiates a prefab under SceneObject and resets scale and position. A zero sizeDelta
		/// sizes it from its anchors within the new parent.
		/// </summary>
		public GameObject MakeObject(GameObject sceneObj)
		{
			GameObject target = Instantiate(sceneObj);
			RectTransform rt = target.GetComponent<RectTransform>();
			rt.SetParent(SceneObject.transform);
			rt.localScale = Vector3.one;
			rt.localPosition = Vector3.zero;
			rt.sizeDelta = Vector2.zero;
			return target;
		}

		/// <summary>
		/// Same as MakeObject, but the object is parented to this manager's own transform instead
		/// of SceneObject.
		/// </summary>
		public GameObject MakePopup(GameObject sceneObj)
		{
			GameObject target = Instantiate(sceneObj);
			RectTransform rt = target.GetComponent<RectTransform>();
			rt.SetParent(gameObject.transform);
			rt.localScale = Vector3.one;
			rt.localPosition = Vector3.zero;
			rt.sizeDelta = Vector2.zero;
			return target;
		}
	}
}
