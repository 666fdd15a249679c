/*
 * Runs the multiplayer lobby scene. On entry, Start drops any live Photon connection and waits for
 * the scene change to finish. It then loads backgrounds, battle-tower assets, event data and voice
 * clips behind loading windows, and picks the first screen from PlayerPrefs flags and the previous
 * scene. Screens are built through MakeSceneObject, which keeps one screen in
 * LobbyObject.nowObject, while popups are built from shared prefabs on the main canvas. Most
 * popups close the same way: input is locked through LobbyButtonManager.isDown and the back
 * button, the close animation runs, then the locks are released and the popup destroyed. The
 * selected-quest fields feed SetUnitSelect, which prepares the unit list with quest gimmicks and
 * light-bonus data.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using UnityEngine.UI;
using UniRx;

/// <summary>
/// Singleton, so other lobby scripts reach it through LobbyManager.Instance; its own methods also
/// go through Instance for isDisconnect.
/// </summary>
public class LobbyManager : Singleton<LobbyManager>
{
	/// <summary>URL：イベントマスタ取得</summary>
	private const string eventUrl = "api/event/list";
	/// <summary>
	/// Relative path that ReleaseEventLock appends to the server program path. It is a public
	/// field, so a value serialized in the scene replaces this initializer.
	/// </summary>
	public string releaseEventUrl = "api/user/release_event/set";
    /// <summary>検証(スタンドアロン)の場合のUI表示.</summary>
	public bool isDebug = false;
	/// <summary> 途中で抜けた時のフラグ.</summary>
	public bool isDisconnect = false;
	/// <summary>
	/// Only the close and retry paths of the failed-room and disconnect popups in this class touch
	/// it, and they clear it to false.
	/// </summary>
	public bool IsFailedConnect = false;
	/// <summary>基準となるゲージ量（１ライン分）.</summary>
	public long RaidBossHealthPer1Gauge = 100000;
	/// <summary>ピピの本気演出で投げられるランの数.</summary>
	public int LoranCnt = 0;
	/// <summary>ピピの本気演出でばらまかれるピピの数.</summary>
	public int PipiCnt = 0;
	/// <summary>ピピが倒されているかどうか.</summary>
	public bool PipiDeath = false;
	/// <summary>ピピ撃破して、クリア演出に続くためのフラグ.</summary>
	public bool PipiStageClear = false;
	/// <summary>
	/// LoadBattleTower stops its nowPlayBack, so this reference must be assigned before that
	/// coroutine runs.
	/// </summary>
	public PiPiSpeechController pipiSpeechController;
	/// <summary>ロビーで生成中かどうか.</summary>
	public bool IsRoomCreate;
	/// <summary>ロビーでサーバーからリスト更新が有ったか.</summary>
	public bool IsReceivedRoomListUpdate = false;
	/// <summary>
	/// Created in Awake; Init reads the kick flag from the local player's custom properties through
	/// it, so Init must not run before Awake.
	/// </summary>
	private LobbyString lobbyStr;
	public int soloMultiQuestId;
	public GameDataManager.QuestType soloMultiQuestType;
	public GameDataManager.EventType soloMultiEventType;
	/// <summary>ロビーのクエストの準備の画面.</summary>
	public GameObject LobbyQuestDetail;
	/// <summary>ロビーで選択中のクエストのID.</summary>
	public int nowQestID;
	/// <summary>ロビーで選択中の難易度.</summary>
	public int nowDifficultyID;
	/// <summary>ロビーで選択中のクエストタイプ.</summary>
	public GameDataManager.QuestType nowQuestType;
	/// <summary>
	/// Together with nowQestID, nowDifficultyID and nowQuestType, this decides which master tables
	/// SetUnitSelect reads, so all four must be set before it is started.
	/// </summary>
	public GameDataManager.EventType nowEventType;
	/// <summary>
	/// Set only when the tower prefab download finishes without a timeout. Start spins on it, so
	/// after a timeout Start keeps waiting until a retry from the timeout popup succeeds.
	/// </summary>
	private bool isBattleTowerPrefabLoad;
	/// <summary>
	/// Background counterpart of isBattleTowerPrefabLoad, set by LoadBattleTowerBackGround and
	/// waited on by Start in the same way.
	/// </summary>
	private bool isBattleTowerBackGround;

	void Awake()
	{
		this.lobbyStr = new LobbyString();
	}

    /// <summary>
    /// Scene entry routine; each yield return 0 waits one frame. Every route below builds its
    /// screen through MakeSceneObject, then falls through to the shared fade, input-block and hint
    /// code at the end.
    /// </summary>
    IEnumerator Start()
    {
		// Local flag, set only on the plain return-to-lobby route; together with the user's own
		// tutorial flag it gates the hint popup at the end.
		bool isMultiTuto = false;
		Singleton<BackButtonManager>.Instance.UIBackButtonOnOff(true);
		// A connection left over from the previous scene is dropped first. isDisconnect stays true
		// only while the loop waits for the state to leave Connected.
		if (PhotonNetwork.connectionState == ConnectionState.Connected) {
            LobbyManager.Instance.isDisconnect = true;
			PhotonNetwork.Disconnect();
			while (PhotonNetwork.connectionState == ConnectionState.Connected) {
				yield return 0;
			}
            LobbyManager.Instance.isDisconnect = false;
        }

		// Waits until GameSceneManager finishes moving into this scene before any UI is built.
		while (GameSceneManager.Instance.isChanging) {
			yield return 0;
		}

		// If multiplayer is not open for the user, the player is sent to My Page and the coroutine
		// ends, so nothing below runs.
		if (!UserDataController.Instance.isMultiOpening) {
			GameSceneManager.Instance.ChangeScene(SCENE_NAME.Mypage);
			yield break;
		}

		// A Load-type window covers the asset downloads; it is swapped for a Connect-type window
		// before the voices load.
		GameUIManager.Instance.ctrlLoading.MakeSmallLoadingWindow(LoadingController.LoadType.Load);

        yield return StartCoroutine(LoadBackGround("/Image/Ui_bg/bu0004_tex"));
		yield return StartCoroutine(LoadUnitBackGround("/Image/Ui_bg/bu0002_tex"));

		// The tower prefab and background are only downloaded here, not instantiated. After a
		// timeout the loader returns with its flag still false, so the extra while loops hold
		// Start until a retry from the popup sets the flag.
		yield return StartCoroutine(LoadBattleTowerPrefab("/Tower/tw0001_pre"));
		while (!isBattleTowerPrefabLoad) {
			yield return 0;
		}
		yield return StartCoroutine(LoadBattleTowerBackGround("/Tower/Bg/tw0001_bg_pre"));
		while (!isBattleTowerBackGround) {
			yield return 0;
		}

		yield return StartCoroutine(LoadEventData());

		GameUIManager.Instance.ctrlLoading.DestroyLoadingWindow();
        GameUIManager.Instance.ctrlLoading.MakeSmallLoadingWindow(LoadingController.LoadType.Connect);

		// レイド・マルチボイス(仮)
		bool isDone = false;
		// InstallAndBindUnitVoice reports completion through its callback, so isDone is polled as
		// well as yielding on the coroutine itself.
		yield return StartCoroutine(CriSoundLoader.Instance.InstallAndBindUnitVoice(143, () =>
		{
			isDone = true;
		}));
		while (!isDone) { yield return 0; }

		// 戦闘ボイス
		CriSoundLoader.Instance.LoadUnitVoice(143, UnitVoiceType.Battle, "uv0143_bt_01");
		CriSoundLoader.Instance.LoadUnitVoice(143, UnitVoiceType.Battle, "uv0143_bt_02");
		CriSoundLoader.Instance.LoadUnitVoice(143, UnitVoiceType.Battle, "uv0143_bt_16");
		CriSoundLoader.Instance.LoadUnitVoice(143, UnitVoiceType.Battle, "uv0143_bt_07");
		CriSoundLoader.Instance.LoadUnitVoice(143, UnitVoiceType.Battle, "uv0143_bt_08");
		CriSoundLoader.Instance.LoadUnitVoice(143, UnitVoiceType.Battle, "uv0143_bt_11");
		yield return 0;

		CriSoundLoader.Instance.LoadUnitVoice(143, UnitVoiceType.Battle, "uv0143_bt_17");
		CriSoundLoader.Instance.LoadUnitVoice(143, UnitVoiceType.Battle, "uv0143_bt_18");
		CriSoundLoader.Instance.LoadUnitVoice(143, UnitVoiceType.Battle, "uv0143_bt_19");
		CriSoundLoader.Instance.LoadUnitVoice(143, UnitVoiceType.Battle, "uv0143_bt_20");
		CriSoundLoader.Instance.LoadUnitVoice(143, UnitVoiceType.Battle, "uv0143_bt_21");
		CriSoundLoader.Instance.LoadUnitVoice(143, UnitVoiceType.Battle, "uv0143_bt_22");
		CriSoundLoader.Instance.LoadUnitVoice(143, UnitVoiceType.Battle, "uv0143_bt_23");
		CriSoundLoader.Instance.LoadUnitVoice(143, UnitVoiceType.Battle, "uv0143_bt_24");
		yield return 0;

		CriSoundLoader.Instance.LoadUnitVoice(143, UnitVoiceType.Battle, "uv0143_bt_25");
		CriSoundLoader.Instance.LoadUnitVoice(143, UnitVoiceType.Battle, "uv0143_bt_26");

		// その他ボイス
		CriSoundLoader.Instance.LoadUnitEtcVoice(143, CriSoundModel.EtcVoice.StartupMorning);
		CriSoundLoader.Instance.LoadUnitEtcVoice(143, CriSoundModel.EtcVoice.StartupNoon);
		CriSoundLoader.Instance.LoadUnitEtcVoice(143, CriSoundModel.EtcVoice.StartupNight);
		CriSoundLoader.Instance.LoadUnitEtcVoice(143, CriSoundModel.EtcVoice.StartupMidNight);
		yield return 0;

		CriSoundLoader.Instance.LoadUnitEtcVoice(143, CriSoundModel.EtcVoice.RaidAnnounce);
		CriSoundLoader.Instance.LoadUnitEtcVoice(143, CriSoundModel.EtcVoice.RaidAppear);
		CriSoundLoader.Instance.LoadUnitEtcVoice(143, CriSoundModel.EtcVoice.Greeting1);
		CriSoundLoader.Instance.LoadUnitEtcVoice(143, CriSoundModel.EtcVoice.Greeting2);
		CriSoundLoader.Instance.LoadUnitEtcVoice(143, CriSoundModel.EtcVoice.Greeting1);

		GameUIManager.Instance.ctrlLoading.DestroyLoadingWindow();

		// Start itself never turns the back button back on after this point.
		Singleton<BackButtonManager>.Instance.SetEneble(false);
		// マルチ出撃からシーン遷移した場合
		if (GameSceneManager.Instance.preSceneName == SCENE_NAME.Adventure) {

			// イベント情報取得（一応残しておく.）
			long userId = UserDataController.Instance.Id;
			// The event type and id are stored in PlayerPrefs under keys prefixed with the user
			// id; for user 42 the keys are "42EventType" and "42EventID". A missing key reads as
			// 0.
			GameDataManager.EventType type = (GameDataManager.EventType)PlayerPrefs.GetInt(userId.ToString() + "EventType");
			userId = UserDataController.Instance.Id;
			int eventID = PlayerPrefs.GetInt(userId.ToString() + "EventID");
			// Raid and SmallRaid must pass both the raid time check and the general event time
			// check; every other type needs only the general check. Passing opens quest selection
			// for the event with the third Init argument true. Failing shows the matching end
			// popup and falls back to the lobby top.
			switch (type) {
				case GameDataManager.EventType.Raid:
					if (EventTimeManager.CheckRaidEventTime(eventID, type) && EventTimeManager.CheckEventTime(eventID, type)) {
						GameObject pre = MakeSceneObject(LobbyObject.Instance.SelectQuestV2);
						LobbySelectQuestControllerV2 raidScript = pre.GetComponent<LobbySelectQuestControllerV2>();
						raidScript.Init(eventID, type, true);

						GameSceneManager.Instance.PlayIOAnim(true);
					} else {
						MakeRaidEventEndPopup(null);
						GameObject pre = MakeSceneObject(LobbyObject.Instance.LobbyTopV2);
						LobbyTopControllerV2 topScript = pre.GetComponent<LobbyTopControllerV2>();
						topScript.Init(false, false, false);

						GameSceneManager.Instance.PlayIOAnim(true);
					}
					break;

				case GameDataManager.EventType.SmallRaid:
					if (EventTimeManager.CheckRaidEventTime(eventID, type) && EventTimeManager.CheckEventTime(eventID, type)) {
						GameObject pre = MakeSceneObject(LobbyObject.Instance.SelectQuestV2);
						LobbySelectQuestControllerV2 raidScript = pre.GetComponent<LobbySelectQuestControllerV2>();
						raidScript.Init(eventID, type, true);

						GameSceneManager.Instance.PlayIOAnim(true);
					} else {
						MakeSmallRaidEventEndPopup(null);
						GameObject pre = MakeSceneObject(LobbyObject.Instance.LobbyTopV2);
						LobbyTopControllerV2 topScript = pre.GetComponent<LobbyTopControllerV2>();
						topScript.Init(false, false, false);

						GameSceneManager.Instance.PlayIOAnim(true);
					}
					break;

				default:
					if (EventTimeManager.CheckEventTime(eventID, type)) {
						GameObject pre = MakeSceneObject(LobbyObject.Instance.SelectQuestV2);
						LobbySelectQuestControllerV2 eventScript = pre.GetComponent<LobbySelectQuestControllerV2>();
						eventScript.Init(eventID, type, true);

						GameSceneManager.Instance.PlayIOAnim(true);
					} else {
						MakeEventEndPopup(null);
						GameObject pre = MakeSceneObject(LobbyObject.Instance.LobbyTopV2);
						LobbyTopControllerV2 topScript = pre.GetComponent<LobbyTopControllerV2>();
						topScript.Init(false, false, false);

						GameSceneManager.Instance.PlayIOAnim(true);
					}
					break;
			}
		}
		// マルチ以外に帰ってきた場合
		else {
			// ロビヘ遷移
			int trasition = 0;
			// A stored webview_event of 1 selects the jump route below, unless the user is in the
			// multi tutorial; a missing key counts as 0.
			if (PlayerPrefs.HasKey("webview_event")) { trasition = PlayerPrefs.GetInt("webview_event"); }
			// クエ詳細/ロビへ
			if (trasition == 1 && !Singleton<UserDataController>.Instance.isMultiTuto) {
				// 移動
				PlayerPrefs.SetInt("webview_event", 0);
				// マルチ準備or新規ルーム生成
				int roomNumber = PlayerPrefs.GetInt("webview_createRoom");
				// Both flags are reset to 0 as soon as they are read, so the jump happens only
				// once. A roomNumber of 1 opens quest selection with false as the third Init
				// argument; any other value opens the lobby top with true as its first Init
				// argument.
				PlayerPrefs.SetInt("webview_createRoom", 0);
				// レイド以外
				if (PlayerPrefs.GetInt("webview_isRaid") == 0) {
					// The id must still be a key of collectEventData; otherwise the event is
					// treated as ended and the lobby top is shown.
					int id = PlayerPrefs.GetInt("webview_event_id");
					if (!GameDataManager.Instance.eventData.collectEventData.ContainsKey(id)) {
						MakeEventEndPopup(null);
						GameObject pre = MakeSceneObject(LobbyObject.Instance.LobbyTopV2);
						LobbyTopControllerV2 top_script = pre.GetComponent<LobbyTopControllerV2>();
						top_script.Init(false, false, false);

						GameSceneManager.Instance.PlayIOAnim(true);
					} else {
						int eventID = PlayerPrefs.GetInt("webview_event_id");
						// The type comes from the event master entry for this id. SmallRaid also
						// needs the raid time check, and every other type, Raid included, goes to
						// default with only the general check.
						GameDataManager.EventType type = (GameDataManager.EventType)CacheManager.EventMasterData[eventID.ToString()].event_type;
						switch (type) {
							case GameDataManager.EventType.SmallRaid:
								if (EventTimeManager.CheckRaidEventTime(eventID, type) && EventTimeManager.CheckEventTime(eventID, type)) {
									if (roomNumber == 1) {
										GameObject raid = MakeSceneObject(LobbyObject.Instance.SelectQuestV2);
										LobbySelectQuestControllerV2 raidScript = raid.GetComponent<LobbySelectQuestControllerV2>();
										raidScript.Init(eventID, type, false);
										GameSceneManager.Instance.PlayIOAnim(true);
									} else {
										GameObject pre = MakeSceneObject(LobbyObject.Instance.LobbyTopV2);
										LobbyTopControllerV2 top_script = pre.GetComponent<LobbyTopControllerV2>();
										top_script.Init(true, false, false);
									}
								} else {
									MakeEventEndPopup(null);
									GameObject pre = MakeSceneObject(LobbyObject.Instance.LobbyTopV2);
									LobbyTopControllerV2 top_script = pre.GetComponent<LobbyTopControllerV2>();
									top_script.Init(false, false, false);

									GameSceneManager.Instance.PlayIOAnim(true);
								}
								break;
							default:
								if (EventTimeManager.CheckEventTime(eventID, type)) {
									if (roomNumber == 1) {
										GameObject ev = MakeSceneObject(LobbyObject.Instance.SelectQuestV2);
										LobbySelectQuestControllerV2 eventScript = ev.GetComponent<LobbySelectQuestControllerV2>();
										eventScript.Init(eventID, type, false);
										GameSceneManager.Instance.PlayIOAnim(true);

									} else {
										GameObject pre = MakeSceneObject(LobbyObject.Instance.LobbyTopV2);
										LobbyTopControllerV2 top_script = pre.GetComponent<LobbyTopControllerV2>();
										top_script.Init(true, false, false);
									}

								} else {
									MakeEventEndPopup(null);
									GameObject pre = MakeSceneObject(LobbyObject.Instance.LobbyTopV2);
									LobbyTopControllerV2 top_script = pre.GetComponent<LobbyTopControllerV2>();
									top_script.Init(false, false, false);

									GameSceneManager.Instance.PlayIOAnim(true);
								}
								break;
						}
					}
				}
				// レイドリダしたとき
				else {
					// Raid route: the id must be a key of raidEventData and the type is fixed to
					// Raid. Only the general time check applies here, unlike the Adventure route
					// above.
					int id = PlayerPrefs.GetInt("webview_event_id");
					if (!GameDataManager.Instance.eventData.raidEventData.ContainsKey(id)) {
						MakeRaidEventEndPopup(null);
						GameObject pre = MakeSceneObject(LobbyObject.Instance.LobbyTopV2);
						LobbyTopControllerV2 top_script = pre.GetComponent<LobbyTopControllerV2>();
						top_script.Init(false, false, false);

						GameSceneManager.Instance.PlayIOAnim(true);
					} else {
						int eventID = PlayerPrefs.GetInt("webview_event_id");
						GameDataManager.EventType type = GameDataManager.EventType.Raid;
						if (EventTimeManager.CheckEventTime(eventID, type)) {
							if (roomNumber == 1) {
								GameObject ev = MakeSceneObject(LobbyObject.Instance.SelectQuestV2);
								LobbySelectQuestControllerV2 eventScript = ev.GetComponent<LobbySelectQuestControllerV2>();
								eventScript.Init(eventID, type, false);

								GameSceneManager.Instance.PlayIOAnim(true);
							} else {
								GameObject pre = MakeSceneObject(LobbyObject.Instance.LobbyTopV2);
								LobbyTopControllerV2 top_script = pre.GetComponent<LobbyTopControllerV2>();
								top_script.Init(true, false, false);
							}

						} else {
							MakeRaidEventEndPopup(null);

							GameObject pre = MakeSceneObject(LobbyObject.Instance.LobbyTopV2);
							LobbyTopControllerV2 top_script = pre.GetComponent<LobbyTopControllerV2>();
							top_script.Init(false, false, false);

							GameSceneManager.Instance.PlayIOAnim(true);
						}
					}
				}
			} else {
				// ロビヘ遷移

				bool isTower = false;
				// Runs only after a battle with a non-zero BattleTowerFlag, which holds the tower
				// event id. For example, a flag of 7 still within TrialTower time rebuilds the
				// tower list for event 7 and resets the flag to 0, while an expired event only
				// resets the flag.
				if (GameSceneManager.Instance.preSceneName == SCENE_NAME.Battle && PlayerPrefs.HasKey("BattleTowerFlag") && PlayerPrefs.GetInt("BattleTowerFlag") != 0) {
					if (EventTimeManager.CheckEventTime(PlayerPrefs.GetInt("BattleTowerFlag"), GameDataManager.EventType.TrialTower)) {
						// The tower list is built before the lobby top: a fresh tower prefab and
						// background are instantiated into it, then Set receives the event id half
						// a second later.
						GameObject pre = Instantiate(LobbyObject.Instance.BattleTowerQuestListPrefab);
						GameUIManager.Instance.InitRectTransform(pre, Vector3.one);
						yield return StartCoroutine(LoadInstanceBattleTowerPrefab("/Tower/tw0001_pre", pre));
						yield return StartCoroutine(LoadInstanceBattleTowerBackGround("/Tower/Bg/tw0001_bg_pre", pre));
						yield return new WaitForSeconds(0.5f);
						pre.GetComponent<BattleTower.BattleTowerManager>().Set(PlayerPrefs.GetInt("BattleTowerFlag"));
						PlayerPrefs.SetInt("BattleTowerFlag", 0);
						isTower = true;
					} else {
						PlayerPrefs.SetInt("BattleTowerFlag", 0);
					}
				}

				// The tower list was not made through MakeSceneObject, so building the top here
				// does not destroy it; isTower tells the top whether the list is up.
				GameObject top = MakeSceneObject(LobbyObject.Instance.LobbyTopV2);
				LobbyTopControllerV2 script = top.GetComponent<LobbyTopControllerV2>();
				script.Init(false, false, isTower);
				isMultiTuto = true;
				yield return 0;
			}
		}

		// ここまで画面が触れない状態にする.
		GameObject obj = Instantiate(LobbyObject.Instance.ScreenColliderPre);
		obj.transform.SetParent(GameUIManager.Instance.Canvas.transform);
		GameUIManager.Instance.InitRectTransform(obj, Vector3.one);

		// Every route reaches this call, including the routes that already called PlayIOAnim(true)
		// above.
		GameSceneManager.Instance.PlayIOAnim(true);

		while (GameUIManager.Instance.isSceneFadeing) {
			yield return 0;
		}

		MonoBehaviourCustom.Destroy(obj);

		GameObject hintObj = null;
		// The hint popup appears only on the plain lobby route and only while the user is still in
		// the multi tutorial.
		if (isMultiTuto && UserDataController.Instance.isMultiTuto) {
			hintObj = Instantiate(LobbyObject.Instance.HintPopupPre);
			hintObj.transform.SetParent(GameUIManager.Instance.Canvas.transform);
			GameUIManager.Instance.InitRectTransform(hintObj, Vector3.one);
		}

		// The guild effect plays when the guild is released but its effect has not yet been shown.
		// It first waits for the hint popup to go; Unity's overloaded null check becomes true once
		// that object is destroyed. With no hint popup, hintObj is null from the start and the
		// effect plays at once.
		if (GameDataManager.Instance.userData.isReleaseGuild && !GameDataManager.Instance.userData.isReleaseGuildEffect) {
			while (hintObj != null) {
				yield return 0;
			}
			FooderController.Instance.GuildProd();
		}
    }

	/// <summary>Loads the background.</summary>
	/// <returns>The background.</returns>
	/// <param name="url">URL.</param>
    IEnumerator LoadBackGround(string url)
    {
		// The NetworkResponse is disposed when the using block ends, so its result is used inside
		// it. A null AssetBundle skips creating the background.
		using (NetworkManager.NetworkResponse nr = NetworkManager.Instance.LoadAssetBundle(url)) {
			while (!nr.IsDone) {
				yield return 0;
			}
			if (nr.AssetBundle != null) {
                GameObject obj = MakeBackGround();
                // The loaded object is cast to Texture2D; an object of any other type would throw
                // InvalidCastException here.
                obj.GetComponent<RawImage>().texture = (Texture2D)nr.AssetBundle;
			}
		}
    }

	/// <summary>Loads the unit background.</summary>
	/// <returns>The unit background.</returns>
	/// <param name="url">URL.</param>
	IEnumerator LoadUnitBackGround(string url)
	{
		using (NetworkManager.NetworkResponse nr = NetworkManager.Instance.LoadAssetBundle(url)) {
			while (!nr.IsDone) {
				yield return 0;
			}
			if (nr.AssetBundle != null) {
				Texture2D tex = (Texture2D)nr.AssetBundle;
				// The sprite covers the whole texture with a centred pivot; a 1024x512 texture
				// gives Rect(0, 0, 1024, 512) and pivot (0.5, 0.5). It is stored on LobbyObject
				// rather than shown here.
				LobbyObject.Instance.UnitBgSprite = Sprite.Create(tex, new Rect(0f, 0f, tex.width, tex.height), new Vector2( 0.5f, 0.5f ) );
			}
		}
	}


	IEnumerator LoadBattleTowerPrefab(string url)
	{
		using (NetworkManager.NetworkResponse nr = NetworkManager.Instance.LoadAssetBundle(url)) {
			while (!nr.IsDone) {
				yield return 0;
			}

			// On a timeout the popup offers a retry, which restarts this coroutine with the same
			// url, and its other action goes back to the logo through GoBackLogo. Any result that
			// is not a timeout, even a null asset, sets the flag Start waits on.
			if (nr.isTimeout) {
				GameUIManager.Instance.ctrlPopup.MakeTimeoutPopup("タイトルへ", () => { StartCoroutine(LoadBattleTowerPrefab(url)); }, GoBackLogo);
			} else {
				isBattleTowerPrefabLoad = true;
			}
		}
	}

	/// <summary>
	/// Downloads the tower prefab and instantiates it inside the given tower list; a null asset
	/// leaves the list without a tower.
	/// </summary>
	IEnumerator LoadInstanceBattleTowerPrefab(string url, GameObject parent)
	{
		using (NetworkManager.NetworkResponse nr = NetworkManager.Instance.LoadAssetBundle(url)) {
			while (!nr.IsDone) {
				yield return 0;
			}

			if (nr.AssetBundle != null) {
				// The instantiated copy replaces the reference in LobbyObject.BattleTowerPrefab
				// and is placed under the manager's TowerPreParent, so parent must carry a
				// BattleTowerManager.
				LobbyObject.Instance.BattleTowerPrefab = Instantiate(nr.AssetBundle) as GameObject;
				LobbyObject.Instance.BattleTowerPrefab.transform.SetParent(parent.GetComponent<BattleTower.BattleTowerManager>().TowerPreParent.transform);
				GameUIManager.Instance.InitRectTransform(LobbyObject.Instance.BattleTowerPrefab, Vector3.one);
			} 
		}
	}

	/// <summary>
	/// Background counterpart of LoadBattleTowerPrefab: it uses the same timeout retry and sets its
	/// own flag.
	/// </summary>
	IEnumerator LoadBattleTowerBackGround(string url)
	{
		using (NetworkManager.NetworkResponse nr = NetworkManager.Instance.LoadAssetBundle(url)) {
			while (!nr.IsDone) {
				yield return 0;
			}

			if (nr.isTimeout) {
				GameUIManager.Instance.ctrlPopup.MakeTimeoutPopup("タイトルへ", () => { StartCoroutine(LoadBattleTowerBackGround(url)); }, GoBackLogo);
			} else {
				isBattleTowerBackGround = true;
			}
		}
	}

	IEnumerator LoadInstanceBattleTowerBackGround(string url, GameObject pre)
	{
		using (NetworkManager.NetworkResponse nr = NetworkManager.Instance.LoadAssetBundle(url)) {
			while (!nr.IsDone) {
				yield return 0;
			}

			// Unlike the prefab loader, a null asset ends the coroutine early and leaves
			// BattleTowerBackGround unchanged.
			if (nr.AssetBundle == null) { yield break; }
			LobbyObject.Instance.BattleTowerBackGround = Instantiate(nr.AssetBundle) as GameObject;
			LobbyObject.Instance.BattleTowerBackGround.transform.SetParent(pre.GetComponent<BattleTower.BattleTowerManager>().BGPreParent.transform);

			// SetParent keeps the world position by default. So one frame later the local x and y
			// are zeroed, z is kept and the scale is reset to 1, which places the background at
			// the parent's origin.
			yield return 0;
			RectTransform rt = LobbyObject.Instance.BattleTowerBackGround.GetComponent<RectTransform>();
			rt.localPosition = new Vector3(0, 0, rt.localPosition.z);
			rt.localScale = Vector3.one;
		}
	}

	/// <summary>
	/// Opens the tower from an existing screen; pre must carry a BattleTowerManager. The back
	/// button is locked and the out animation gets half a second. The assets then load,
	/// Set(event_id) fills the tower, and after the in animation the back button and lobby buttons
	/// are unlocked.
	/// </summary>
	public IEnumerator LoadBattleTower(int event_id, GameObject pre)
	{
		Singleton<BackButtonManager>.Instance.SetEneble(false);

		GameSceneManager.Instance.PlayIOAnim(false);

		yield return new WaitForSeconds(0.5f);

		// Stops the speech playing at that moment; both pipiSpeechController and its nowPlayBack
		// must be set.
		pipiSpeechController.nowPlayBack.Stop();

		GameUIManager.Instance.ctrlLoading.MakeSmallLoadingWindow(LoadingController.LoadType.Load);

		yield return StartCoroutine(LoadInstanceBattleTowerPrefab("/Tower/tw0001_pre", pre));
		yield return StartCoroutine(LoadInstanceBattleTowerBackGround("/Tower/Bg/tw0001_bg_pre", pre));

		pre.GetComponent<BattleTower.BattleTowerManager>().Set(event_id);

		yield return new WaitForSeconds(0.5f);


		GameUIManager.Instance.ctrlLoading.DestroyLoadingWindow();

		GameSceneManager.Instance.PlayIOAnim(true);

		Singleton<BackButtonManager>.Instance.SetEneble(true);
		// Clears the shared lobby-button lock at the end so lobby buttons respond again.
		Singleton<LobbyButtonManager>.Instance.isDown = false;
	}

	/// <summary>Backs to logo.</summary>
	private void GoBackLogo()
	{
		// Runs GameSceneManager's return coroutine on this component; it is the second action of
		// both timeout popups.
		StartCoroutine(GameSceneManager.Instance.GoBackLogo());
	}

    #region プレイヤーの設定
    public void Init()
    {
		// PeerCreated means no connection exists yet, so a connect window is shown and connecting
		// starts. Otherwise Photon's message queue is resumed so incoming messages are dispatched
		// again, the loading window is removed, and the kick flag is checked.
		if (PhotonNetwork.connectionStateDetailed == PeerState.PeerCreated) {
            GameUIManager.Instance.ctrlLoading.MakeSmallLoadingWindow(LoadingController.LoadType.Connect);
            PhotonSingleton<PhotonManager>.Instance.Connect();
        } else {
            PhotonNetwork.isMessageQueueRunning = true;
            GameUIManager.Instance.ctrlLoading.DestroyLoadingWindow();

            // A kick flag of 1 in the local player's custom properties, read through LobbyString,
            // opens the kick popup.
            if (lobbyStr.GetPlayerKick(PhotonNetwork.player.customProperties) == 1)
            {
                MakeKickPopup();
            }
        }
    }

	// GameDataManager.GetEventMaster を読み込む前に実行しておく.
	public IEnumerator LoadEventData()
	{
		// The coroutine ends only once the download is done; the response body is not read in this
		// method.
		using (NetworkManager.NetworkResponse nr = NetworkManager.Instance.Download(GameDataManager.Instance.GetServerProgramPath() + eventUrl)) {
			while (!nr.IsDone) {
				yield return 0;
			}
		}
	}

	/// <summary>クリアして解放した魔法陣EXを解除する.</summary>
	/// <returns>The release event lock.</returns>
	/// <param name="val">Value.</param>
	private IEnumerator ReleaseEventLock(string val)
	{
		// Sends val as the single query parameter to releaseEventUrl under a connect window. The
		// window is removed once the request is done, whatever its result.
		GameUIManager.Instance.ctrlLoading.MakeSmallLoadingWindow(LoadingController.LoadType.Connect);
		Dictionary<string, string> QueryParams = new Dictionary<string, string>();
		QueryParams.Add("val", val);

		using (NetworkManager.NetworkResponse nr = NetworkManager.Instance.Download(GameDataManager.Instance.GetServerProgramPath() + releaseEventUrl, QueryParams)) {
			while (!nr.IsDone) {
				yield return 0;
			}

			GameUIManager.Instance.ctrlLoading.DestroyLoadingWindow();
		}
	}

	/// <summary>プレイヤーに必要な情報をPhotonにセット.</summary>
	/// <param name="id">ID.</param>
	public void InitPlayer(long id, GameDataManager.EventType eventType)
	{
        // The player name is set even when id is 0; only the unit properties are skipped then.
        PhotonNetwork.playerName = UserDataController.Instance.UserName;

		if (id == 0) {
			return;
		}

		// GuildRaid publishes the unit through the dimension property set and every other type
		// through the leader-unit set. The id must be a key of userUnitData.Data.
		if (eventType == GameDataManager.EventType.GuildRaid) {
			PhotonNetwork.SetPlayerCustomProperties(MultiPropertyManager.Instance.SetDimensionPlayerHash(GameDataManager.Instance.userUnitData.Data[id]));
		} else {
			PhotonNetwork.SetPlayerCustomProperties(MultiPropertyManager.Instance.SetSelectLeaderUnitPlayerHash(GameDataManager.Instance.userUnitData.Data[id]));
		}
	}

	#endregion

	#region オブジェクトの生成
	/// <summary>
	/// Replaces the current lobby screen. It destroys the one held in LobbyObject.nowObject,
	/// instantiates the new prefab under CanvasUIRoot, centres it at scale 1 with a zero sizeDelta
	/// so it exactly fills its anchor area, and records it as nowObject.
	/// </summary>
	public GameObject MakeSceneObject(GameObject SceneObject)
	{
        if (LobbyObject.Instance.nowObject != null)
        {
            MonoBehaviourCustom.Destroy(LobbyObject.Instance.nowObject.gameObject);
        }

		GameObject obj = Instantiate(SceneObject);
		RectTransform canvas = obj.GetComponent<RectTransform>();
		canvas.SetParent(LobbyObject.Instance.CanvasUIRoot.transform);
		canvas.localPosition = Vector3.zero;
		canvas.localScale = Vector3.one;
		canvas.sizeDelta = Vector2.zero;

        LobbyObject.Instance.nowObject = obj;

		return obj;
	}

	/// <summary>マルチベースの作成.</summary>
	/// <returns>The base.</returns>
	public GameObject MakeBase()
	{
		// Same placement as MakeSceneObject, but nowObject is left alone. The base therefore lives
		// alongside the current screen, and the caller controls its lifetime.
		GameObject obj = Instantiate(LobbyObject.Instance.MultiBase);
		RectTransform canvas = obj.GetComponent<RectTransform>();
		canvas.SetParent(LobbyObject.Instance.CanvasUIRoot.transform);
		canvas.localScale = Vector3.one;
		canvas.localPosition = Vector3.zero;
		canvas.sizeDelta = Vector2.zero;
		return obj;
	}

	/// <summary>ルームへの入場をパスワード入力で失敗した時のポップアップを表示.</summary>
	/// <returns>The passward error popup.</returns>
	public GameObject MakePasswardErrorPopup()
	{
		// Popups go on GameUIManager's canvas, not CanvasUIRoot, so MakeSceneObject replacing the
		// screen does not remove them.
		GameObject popup = Instantiate(LobbyObject.Instance.Popup01Mid);
		RectTransform rect = popup.GetComponent<RectTransform>();
		rect.SetParent(GameUIManager.Instance.Canvas.transform);
		rect.localScale = Vector3.one;
		rect.localPosition = Vector3.zero;
		rect.sizeDelta = Vector2.zero;

		PopupObjects popup_script = popup.GetComponent<PopupObjects>();
		popup_script.titleText.text = "確認";
		popup_script.detailText.text = "４桁の数字を入力してください。";

        // First accepts one click; TakeUntilDestroy ends the stream with this manager and AddTo
        // ends it with the popup. The click locks lobby buttons and the back button and drops the
        // last back-button event, which is the one registered below unless another came after it.
        // Once closeAnim reports PopupFlag false, it unlocks and destroys the popup.
        popup_script.positiveBtn.OnClickAsObservable()
        .TakeUntilDestroy(this)
        .First()
        .Subscribe(_ =>
            {
                Singleton<LobbyButtonManager>.Instance.isDown = true;
                Singleton<BackButtonManager>.Instance.DeleteLastEvent();
                Singleton<BackButtonManager>.Instance.SetEneble(false);
                popup_script.closeAnim.
                    WaitBooleanEndEvent("PopupFlag", false, () =>
                        {
                            Singleton<BackButtonManager>.Instance.SetEneble(true);
                            Singleton<LobbyButtonManager>.Instance.isDown = false;
                            MonoBehaviourCustom.Destroy(popup);
                        });
            }).AddTo(popup);
        // The back button closes the popup the same way, but it deletes no back event; it is
        // registered with SE_NAME.OK_SMALL.
        Singleton<BackButtonManager>.Instance.SetEvent(this, () =>
            {
                Singleton<LobbyButtonManager>.Instance.isDown = true;
                Singleton<BackButtonManager>.Instance.SetEneble(false);
                popup_script.closeAnim.
                    WaitBooleanEndEvent("PopupFlag", false, () =>
                        {
                            Singleton<BackButtonManager>.Instance.SetEneble(true);
                            Singleton<LobbyButtonManager>.Instance.isDown = false;
                            MonoBehaviourCustom.Destroy(popup);
                        });
            }, SE_NAME.OK_SMALL);

		return popup;
	}

	/// <summary>部屋主にキックされたときのポップアップ.</summary>
	/// <returns>The kick popup.</returns>
	public GameObject MakeKickPopup()
	{
		GameObject popup = Instantiate(LobbyObject.Instance.Popup01Mid);
		RectTransform rect = popup.GetComponent<RectTransform>();
		rect.SetParent(GameUIManager.Instance.Canvas.transform);
		rect.localScale = Vector3.one;
		rect.localPosition = Vector3.zero;
		rect.sizeDelta = Vector2.zero;

		PopupObjects popup_script = popup.GetComponent<PopupObjects>();
		popup_script.titleText.text = "確認";
		popup_script.detailText.text = "部屋主にキックされました。";

        // Closing works exactly as in MakePasswardErrorPopup; only the message differs.
        popup_script.positiveBtn.OnClickAsObservable()
        .TakeUntilDestroy(this)
        .First()
        .Subscribe(_ =>
            {
                Singleton<LobbyButtonManager>.Instance.isDown = true;
                Singleton<BackButtonManager>.Instance.DeleteLastEvent();
                Singleton<BackButtonManager>.Instance.SetEneble(false);
                popup_script.closeAnim.
                    WaitBooleanEndEvent("PopupFlag", false, () =>
                        {
                            Singleton<BackButtonManager>.Instance.SetEneble(true);
                            Singleton<LobbyButtonManager>.Instance.isDown = false;
                            MonoBehaviourCustom.Destroy(popup);
                        });
            }).AddTo(popup);
        Singleton<BackButtonManager>.Instance.SetEvent(this, () =>
            {
                Singleton<LobbyButtonManager>.Instance.isDown = true;
                Singleton<BackButtonManager>.Instance.SetEneble(false);
                popup_script.closeAnim.
                    WaitBooleanEndEvent("PopupFlag", false, () =>
                        {
                            Singleton<BackButtonManager>.Instance.SetEneble(true);
                            Singleton<LobbyButtonManager>.Instance.isDown = false;
                            MonoBehaviourCustom.Destroy(popup);
                        });
            }, SE_NAME.OK_SMALL);

		return popup;
	}

	// 課金誘導を表示
	public GameObject MakePoorStaminaPopup(Action action, int stamina = 0)
	{
		// The action and stamina are handed to QuestStaminaPopupManager, with stamina 0 when
		// omitted. The popup sits on the main canvas, and this method wires no close handling.
		GameObject obj = Instantiate(LobbyObject.Instance.StaminaEmptyPop);
		RectTransform rt = obj.GetComponent<RectTransform>();
		rt.SetParent(GameUIManager.Instance.Canvas.transform);
		rt.localPosition = Vector2.zero;
		rt.localScale = Vector3.one;
		rt.sizeDelta = Vector2.zero;

		QuestStaminaPopupManager script = obj.GetComponent<QuestStaminaPopupManager>();
		script.NextAction = action;
		script.Stamina = stamina;
        return obj;
	}

	/// <summary>条件に合うルームが無かったときのポップアップ.</summary>
	/// <returns>The not found room list.</returns>
	public GameObject MakeNotRoomPopup()
	{
		// Only the texts are set; the caller wires the buttons and back-button handling on the
		// returned popup.
		GameObject popup = Instantiate(LobbyObject.Instance.Popup01Mid);
		RectTransform rect = popup.GetComponent<RectTransform>();
		rect.SetParent(GameUIManager.Instance.Canvas.transform);
		rect.localPosition = Vector3.zero;
		rect.localScale = Vector3.one;
		rect.sizeDelta = Vector2.zero;

		PopupObjects popup_script = popup.GetComponent<PopupObjects>();
		popup_script.titleText.text = "確認";
		popup_script.detailText.text = "条件に該当するルームを\n見つけることができませんでした。";

		return popup;
	}

	/// <summary>ルームが満員でJOINできなかった時のポップアップ.</summary>
	/// <returns>The max room list.</returns>
	public GameObject MakeMaxRoomPopup()
	{
		// Like MakeNotRoomPopup, only the texts are set and the caller wires the buttons.
		GameObject popup = Instantiate(LobbyObject.Instance.Popup01Mid);
		RectTransform rect = popup.GetComponent<RectTransform>();
		rect.SetParent(GameUIManager.Instance.Canvas.transform);
		rect.localPosition = Vector3.zero;
		rect.localScale = Vector3.one;
		rect.sizeDelta = Vector2.zero;

		PopupObjects popup_script = popup.GetComponent<PopupObjects>();
		popup_script.titleText.text = "確認";
		popup_script.detailText.text = "選択したルームは満員で\n入ることができませんでした。";

		return popup;
	}

	/// <summary>指定したルームが解散しておりJOINできなかった時のポップアップ.</summary>
	/// <returns>The dis room list.</returns>
	public GameObject MakeDisRoomPopup()
	{
		// Like MakeNotRoomPopup, only the texts are set and the caller wires the buttons.
		GameObject popup = Instantiate(LobbyObject.Instance.Popup01Mid);
		RectTransform rect = popup.GetComponent<RectTransform>();
		rect.SetParent(GameUIManager.Instance.Canvas.transform);
		rect.localPosition = Vector3.zero;
		rect.localScale = Vector3.one;
		rect.sizeDelta = Vector2.zero;

		PopupObjects popup_script = popup.GetComponent<PopupObjects>();
		popup_script.titleText.text = "確認";
		popup_script.detailText.text = "選択したルームは解散されているため\n入ることができませんでした。";

		return popup;
	}

	/// <summary>指定したルームに入れなかったときに他のルームを検索するポップアップを作成.</summary>
	/// <returns>The retry search popup.</returns>
	public GameObject MakeRetrySearchPopup()
	{
		// Uses the two-button prefab; as with the other room popups, the caller wires both
		// buttons.
		GameObject popup = Instantiate(LobbyObject.Instance.Popup02Mid);
		RectTransform rect = popup.GetComponent<RectTransform>();
		rect.SetParent(GameUIManager.Instance.Canvas.transform);
		rect.localPosition = Vector3.zero;
		rect.localScale = Vector3.one;
		rect.sizeDelta = Vector2.zero;

		PopupObjects popup_script = popup.GetComponent<PopupObjects>();
		popup_script.titleText.text = "確認";
		popup_script.detailText.text = "選択したルームに入ることができませんでした。\n同じ条件で再検索しルームに入りますか？";
		// Relabels the positive button's child named Text; FindChild returns null if that child is
		// missing, which would throw here.
		popup_script.positiveBtn.transform.FindChild("Text").GetComponent<Text>().text = "再検索";

		return popup;
	}

	/// <summary>ルーム作成のルーム設定のポップアップ.</summary>
	/// <returns>The room setting popup.</returns>
	public GameObject MakeRoomSettingPopup()
	{
		GameObject popup = Instantiate(LobbyObject.Instance.RoomSettingPop);
		RectTransform rect = popup.GetComponent<RectTransform>();
		rect.SetParent(GameUIManager.Instance.Canvas.transform);
		rect.localPosition = Vector3.zero;
		rect.localScale = Vector3.one;
		rect.sizeDelta = Vector2.zero;

		// Placed on the main canvas like the other popups; the settings prefab handles its own
		// contents.
		return popup;
	}

	/// <summary>ルーム生成に失敗した時のポップアップ.</summary>
	/// <returns>The field create room.</returns>
	public GameObject MakeFieldCreateRoom()
	{
		// IsRoomCreate is cleared at once, so the creating state ends as soon as the failure popup
		// appears.
		IsRoomCreate = false;
		GameObject popup = Instantiate(LobbyObject.Instance.Popup01Mid);
		RectTransform rect = popup.GetComponent<RectTransform>();
		rect.SetParent(GameUIManager.Instance.Canvas.transform);
		rect.localPosition = Vector3.zero;
		rect.localScale = Vector3.one;
		rect.sizeDelta = Vector2.zero;

		PopupObjects popup_script = popup.GetComponent<PopupObjects>();
		popup_script.titleText.text = "確認";
		popup_script.detailText.text = "ルームを作成することができませんでした。\n通信状況の良い場所で再度作成してください。";

		// Clicks are ignored while the shared isDown lock is set. The first accepted click locks
		// input, clears IsFailedConnect and closes the popup.
		popup_script.positiveBtn.OnClickAsObservable()
		.Where(x => !Singleton<LobbyButtonManager>.Instance.isDown)
		.First()
		.Subscribe(_ =>
			{
				Singleton<BackButtonManager>.Instance.SetEneble(false);
				Singleton<BackButtonManager>.Instance.DeleteLastEvent();
				Singleton<LobbyButtonManager>.Instance.isDown = true;
				IsFailedConnect = false;
				popup_script.closeAnim.
					WaitBooleanEndEvent("PopupFlag", false, () =>
						{
							Singleton<BackButtonManager>.Instance.SetEneble(true);
							Singleton<LobbyButtonManager>.Instance.isDown = false;
							MonoBehaviourCustom.Destroy(popup);
						});
			});
		Singleton<BackButtonManager>.Instance.SetEvent(this, () =>
			{
				Singleton<BackButtonManager>.Instance.SetEneble(false);
				Singleton<LobbyButtonManager>.Instance.isDown = true;
				IsFailedConnect = false;
				popup_script.closeAnim.
					WaitBooleanEndEvent("PopupFlag", false, () =>
						{
							Singleton<BackButtonManager>.Instance.SetEneble(true);
							Singleton<LobbyButtonManager>.Instance.isDown = false;
							MonoBehaviourCustom.Destroy(popup);
						});
			}, SE_NAME.OK_SMALL);

		return popup;
	}

	/// <summary>途中で切断されたポップアップ.</summary>
	/// <returns>The disconnected photon.</returns>
	public GameObject MakeDisconnectedPhoton()
	{
		// isDown is cleared first so the Where filters below let the first click through even if a
		// lock was left set.
		Singleton<LobbyButtonManager>.Instance.isDown = false;
		GameObject popup = Instantiate(LobbyObject.Instance.Popup02Mid);
		RectTransform rect = popup.GetComponent<RectTransform>();
		rect.SetParent(GameUIManager.Instance.Canvas.transform);
		rect.localPosition = Vector3.zero;
		rect.localScale = Vector3.one;
		rect.sizeDelta = Vector2.zero;

		PopupObjects popup_script = popup.GetComponent<PopupObjects>();
		popup_script.titleText.text = "確認";
		popup_script.detailText.text = "接続が切断されました。";
		popup_script.positiveBtn.transform.FindChild("Text").GetComponent<Text>().text = "再接続";
		popup_script.negativeBtn.transform.FindChild("Text").GetComponent<Text>().text = "ホームへ";

		// Reconnect path: clears IsFailedConnect and calls Init, which either starts a new Photon
		// connection or resumes the existing one, then closes the popup.
		popup_script.positiveBtn.OnClickAsObservable()
        .Where(x => !Singleton<LobbyButtonManager>.Instance.isDown)
        .First()
        .Subscribe(_ =>
			{
				Singleton<BackButtonManager>.Instance.SetEneble(false);
				Singleton<BackButtonManager>.Instance.DeleteLastEvent();
                Singleton<LobbyButtonManager>.Instance.isDown = true;
				IsFailedConnect = false;
				Init();
                popup_script.closeAnim.
                    WaitBooleanEndEvent("PopupFlag", false, () =>
                        {
                            Singleton<BackButtonManager>.Instance.SetEneble(true);
                            Singleton<LobbyButtonManager>.Instance.isDown = false;
                            MonoBehaviourCustom.Destroy(popup);
                        });
            });
        // Home path: clears the whole back-button list, waits for the close animation, then
        // changes the scene to My Page and destroys the popup.
        popup_script.negativeBtn.OnClickAsObservable()
        .Where(x => !Singleton<LobbyButtonManager>.Instance.isDown)
        .First()
        .Subscribe(_ =>
            {
                Singleton<LobbyButtonManager>.Instance.isDown = true;
                Singleton<BackButtonManager>.Instance.SetEneble(false);
                Singleton<BackButtonManager>.Instance.ButtonListClear();
                popup_script.closeAnim.
                    WaitBooleanEndEvent("PopupFlag", false, () =>
                        {
                            GameSceneManager.Instance.ChangeScene(SCENE_NAME.Mypage);
                            Singleton<BackButtonManager>.Instance.SetEneble(true);
                            MonoBehaviourCustom.Destroy(popup);
                        });
            });
        // The back button takes the home path; an empty action is passed as the second argument
        // here instead of a sound name.
        Singleton<BackButtonManager>.Instance.SetEvent(this, () =>
            {
                Singleton<LobbyButtonManager>.Instance.isDown = true;
                Singleton<BackButtonManager>.Instance.SetEneble(false);
                Singleton<BackButtonManager>.Instance.ButtonListClear();
                popup_script.closeAnim.
                    WaitBooleanEndEvent("PopupFlag", false, () =>
                        {
                            GameSceneManager.Instance.ChangeScene(SCENE_NAME.Mypage);
                            Singleton<BackButtonManager>.Instance.SetEneble(true);
                            MonoBehaviourCustom.Destroy(popup);
                        });
            }, () => { });

        return popup;
	}

    /// <summary>
    /// Builds the same reconnect/home popup as MakeDisconnectedPhoton, with identical text and
    /// handlers.
    /// </summary>
    public GameObject MakeFaildConnectLobby()
    {
        Singleton<LobbyButtonManager>.Instance.isDown = false;
        GameObject popup = Instantiate(LobbyObject.Instance.Popup02Mid);
        RectTransform rect = popup.GetComponent<RectTransform>();
        rect.SetParent(GameUIManager.Instance.Canvas.transform);
        rect.localPosition = Vector3.zero;
        rect.localScale = Vector3.one;
        rect.sizeDelta = Vector2.zero;

        PopupObjects popup_script = popup.GetComponent<PopupObjects>();
        popup_script.titleText.text = "確認";
		popup_script.detailText.text = "接続が切断されました。";
        popup_script.positiveBtn.transform.FindChild("Text").GetComponent<Text>().text = "再接続";
        popup_script.negativeBtn.transform.FindChild("Text").GetComponent<Text>().text = "ホームへ";

        popup_script.positiveBtn.OnClickAsObservable()
        .Where(x => !Singleton<LobbyButtonManager>.Instance.isDown)
        .First()
        .Subscribe(_ =>
		    {
				Singleton<BackButtonManager>.Instance.SetEneble(false);
				Singleton<BackButtonManager>.Instance.DeleteLastEvent();
		        Singleton<LobbyButtonManager>.Instance.isDown = true;
                IsFailedConnect = false;
                Init();
                popup_script.closeAnim.WaitBooleanEndEvent("PopupFlag", false, () =>
                    {
						Singleton<BackButtonManager>.Instance.SetEneble(true);
                        Singleton<LobbyButtonManager>.Instance.isDown = false;
                        MonoBehaviourCustom.Destroy(popup);
				    });
            });
        popup_script.negativeBtn.OnClickAsObservable()
        .Where(x => !Singleton<LobbyButtonManager>.Instance.isDown)
        .First()
        .Subscribe(_ =>
		    {
                Singleton<LobbyButtonManager>.Instance.isDown = true;
				Singleton<BackButtonManager>.Instance.SetEneble(false);
                Singleton<BackButtonManager>.Instance.ButtonListClear();
                popup_script.closeAnim.WaitBooleanEndEvent("PopupFlag", false, () =>
                    {
                        GameSceneManager.Instance.ChangeScene(SCENE_NAME.Mypage);
						Singleton<BackButtonManager>.Instance.SetEneble(true);
                        MonoBehaviourCustom.Destroy(popup);
                    });
            });
        Singleton<BackButtonManager>.Instance.SetEvent(this, () =>
		    {
                Singleton<LobbyButtonManager>.Instance.isDown = true;
                Singleton<BackButtonManager>.Instance.SetEneble(false);
                Singleton<BackButtonManager>.Instance.ButtonListClear();
                popup_script.closeAnim.WaitBooleanEndEvent("PopupFlag", false, () =>
                    {
                        GameSceneManager.Instance.ChangeScene(SCENE_NAME.Mypage);
						Singleton<BackButtonManager>.Instance.SetEneble(true);
                        MonoBehaviourCustom.Destroy(popup);
                    });
            }, () => { });

        return popup;
    }

	/// <summary>クエスト/イベントクエストの準備の画面を作成.</summary>
	/// <returns>The preparation quest.</returns>
	/// <param name="questId">Quest identifier.</param>
	/// <param name="questDifficulty">Quest difficulty.</param>
	/// <param name="qType">Q type.</param>
	/// <param name="eType">E type.</param>
	public GameObject MakePreparationQuest(int questId, int questDifficulty, GameDataManager.QuestType qType, GameDataManager.EventType eType, Action action)
	{
		// Instantiated without a parent; PreparationController.Init receives the quest,
		// difficulty, both types and the action.
		GameObject obj = Instantiate(LobbyObject.Instance.PreparationCanvasPre);
		PreparationController script = obj.GetComponent<PreparationController>();
		script.Init(questId, questDifficulty, qType, eType, action);
		return obj;
	}

	/// <summary>背景画像を生成.</summary>
	/// <returns>The back ground.</returns>
	public GameObject MakeBackGround()
	{
		GameObject obj = Instantiate(LobbyObject.Instance.BackImage);
		RectTransform rt = obj.GetComponent<RectTransform>();
		rt.SetParent(LobbyObject.Instance.CanvasUIRoot.transform);
		// Sibling index 0 puts the background first under CanvasUIRoot, so it draws behind every
		// later sibling.
		rt.SetSiblingIndex(0);
		rt.localPosition = Vector3.zero;
		rt.localScale = Vector3.one;
		return obj;
	}

	/// <summary>
	/// Closes like the password popup, but a non-null action runs after the close animation and
	/// before the popup is destroyed. Start passes null.
	/// </summary>
	public void MakeEventEndPopup(Action action = null)
	{
		GameObject popup = Instantiate(LobbyObject.Instance.Popup01Mid);
		RectTransform rect = popup.GetComponent<RectTransform>();
		rect.SetParent(GameUIManager.Instance.Canvas.transform);
		rect.localScale = Vector3.one;
		rect.localPosition = Vector3.zero;
		rect.sizeDelta = Vector2.zero;

		PopupObjects popup_script = popup.GetComponent<PopupObjects>();
		popup_script.titleText.text = "確認";
		popup_script.detailText.text = "イベントが終了しました。";

		popup_script.positiveBtn.OnClickAsObservable()
		.TakeUntilDestroy(this)
		.First()
		.Subscribe(_ =>
			{
				Singleton<LobbyButtonManager>.Instance.isDown = true;
				Singleton<BackButtonManager>.Instance.DeleteLastEvent();
				Singleton<BackButtonManager>.Instance.SetEneble(false);
				popup_script.closeAnim.
					WaitBooleanEndEvent("PopupFlag", false, () =>
						{
							Singleton<BackButtonManager>.Instance.SetEneble(true);
							Singleton<LobbyButtonManager>.Instance.isDown = false;
							if (action != null) {
								action();
							}
							MonoBehaviourCustom.Destroy(popup);
						});
			}).AddTo(popup);
		Singleton<BackButtonManager>.Instance.SetEvent(this, () =>
			{
				Singleton<LobbyButtonManager>.Instance.isDown = true;
				Singleton<BackButtonManager>.Instance.SetEneble(false);
				popup_script.closeAnim.
					WaitBooleanEndEvent("PopupFlag", false, () =>
						{
							Singleton<BackButtonManager>.Instance.SetEneble(true);
							Singleton<LobbyButtonManager>.Instance.isDown = false;
							if (action != null) {
								action();
							}
							MonoBehaviourCustom.Destroy(popup);
						});
			}, SE_NAME.OK_SMALL);
	}

	/// <summary>
	/// Raid variant of MakeEventEndPopup; only the message differs.
	/// </summary>
	public void MakeRaidEventEndPopup(Action action = null)
	{
		GameObject popup = Instantiate(LobbyObject.Instance.Popup01Mid);
		RectTransform rect = popup.GetComponent<RectTransform>();
		rect.SetParent(GameUIManager.Instance.Canvas.transform);
		rect.localScale = Vector3.one;
		rect.localPosition = Vector3.zero;
		rect.sizeDelta = Vector2.zero;

		PopupObjects popup_script = popup.GetComponent<PopupObjects>();
		popup_script.titleText.text = "確認";
		popup_script.detailText.text = "現在レイドボスは出現しておりません。";

		popup_script.positiveBtn.OnClickAsObservable()
		.TakeUntilDestroy(this)
		.First()
		.Subscribe(_ =>
			{
				Singleton<LobbyButtonManager>.Instance.isDown = true;
				Singleton<BackButtonManager>.Instance.DeleteLastEvent();
				Singleton<BackButtonManager>.Instance.SetEneble(false);
				popup_script.closeAnim.
					WaitBooleanEndEvent("PopupFlag", false, () =>
						{
							Singleton<BackButtonManager>.Instance.SetEneble(true);
							Singleton<LobbyButtonManager>.Instance.isDown = false;
							if (action != null) {
								action();
							}
							MonoBehaviourCustom.Destroy(popup);
						});
			}).AddTo(popup);
		Singleton<BackButtonManager>.Instance.SetEvent(this, () =>
			{
				Singleton<LobbyButtonManager>.Instance.isDown = true;
				Singleton<BackButtonManager>.Instance.SetEneble(false);
				popup_script.closeAnim.
					WaitBooleanEndEvent("PopupFlag", false, () =>
						{
							Singleton<BackButtonManager>.Instance.SetEneble(true);
							Singleton<LobbyButtonManager>.Instance.isDown = false;
							if (action != null) {
								action();
							}
							MonoBehaviourCustom.Destroy(popup);
						});
			}, SE_NAME.OK_SMALL);
	}

	/// <summary>
	/// SmallRaid variant of MakeEventEndPopup; only the message differs.
	/// </summary>
	public void MakeSmallRaidEventEndPopup(Action action = null)
	{
		GameObject popup = Instantiate(LobbyObject.Instance.Popup01Mid);
		RectTransform rect = popup.GetComponent<RectTransform>();
		rect.SetParent(GameUIManager.Instance.Canvas.transform);
		rect.localScale = Vector3.one;
		rect.localPosition = Vector3.zero;
		rect.sizeDelta = Vector2.zero;

		PopupObjects popup_script = popup.GetComponent<PopupObjects>();
		popup_script.titleText.text = "確認";
		popup_script.detailText.text = "現在レイドは出現しておりません。";

		popup_script.positiveBtn.OnClickAsObservable()
		.TakeUntilDestroy(this)
		.First()
		.Subscribe(_ =>
			{
				Singleton<LobbyButtonManager>.Instance.isDown = true;
				Singleton<BackButtonManager>.Instance.DeleteLastEvent();
				Singleton<BackButtonManager>.Instance.SetEneble(false);
				popup_script.closeAnim.
					WaitBooleanEndEvent("PopupFlag", false, () =>
					{
						Singleton<BackButtonManager>.Instance.SetEneble(true);
						Singleton<LobbyButtonManager>.Instance.isDown = false;
						if (action != null) {
							action();
						}
						MonoBehaviourCustom.Destroy(popup);
					});
			}).AddTo(popup);
		Singleton<BackButtonManager>.Instance.SetEvent(this, () =>
			{
				Singleton<LobbyButtonManager>.Instance.isDown = true;
				Singleton<BackButtonManager>.Instance.SetEneble(false);
				popup_script.closeAnim.
					WaitBooleanEndEvent("PopupFlag", false, () =>
					{
						Singleton<BackButtonManager>.Instance.SetEneble(true);
						Singleton<LobbyButtonManager>.Instance.isDown = false;
						if (action != null) {
							action();
						}
						MonoBehaviourCustom.Destroy(popup);
					});
			}, SE_NAME.OK_SMALL);
	}

	/// <summary>
	/// Unlike the other end popups, it sizes the rect through InitRectTransform and never touches
	/// LobbyButtonManager.isDown, so lobby buttons stay unlocked while it closes.
	/// </summary>
	public void InstanceEventEndPopup(Action action = null)
	{
		GameObject popup = Instantiate(LobbyObject.Instance.Popup01Mid);
		RectTransform rect = popup.GetComponent<RectTransform>();
		rect.SetParent(GameUIManager.Instance.Canvas.transform);
		GameUIManager.Instance.InitRectTransform(popup, Vector3.one);

		PopupObjects popup_script = popup.GetComponent<PopupObjects>();
		popup_script.titleText.text = "確認";
		popup_script.detailText.text = "イベントが終了しました。";

		popup_script.positiveBtn.OnClickAsObservable()
		.TakeUntilDestroy(this)
		.First()
		.Subscribe(_ =>
			{
				Singleton<BackButtonManager>.Instance.DeleteLastEvent();
				Singleton<BackButtonManager>.Instance.SetEneble(false);
				popup_script.closeAnim.
					WaitBooleanEndEvent("PopupFlag", false, () =>
						{
							Singleton<BackButtonManager>.Instance.SetEneble(true);
							if (action != null) {
								action();
							}
							MonoBehaviourCustom.Destroy(popup);
						});
			}).AddTo(popup);
		Singleton<BackButtonManager>.Instance.SetEvent(this, () =>
			{
				Singleton<BackButtonManager>.Instance.SetEneble(false);
				popup_script.closeAnim.
					WaitBooleanEndEvent("PopupFlag", false, () =>
						{
							Singleton<BackButtonManager>.Instance.SetEneble(true);
							if (action != null) {
								action();
							}
							MonoBehaviourCustom.Destroy(popup);
						});
			}, SE_NAME.OK_SMALL);
	}

	/// <summary>
	/// Opens the unit list for sortie selection for the quest held in the now* fields. A collider
	/// blocks touches while the list, quest gimmicks and light-bonus data are prepared, and act
	/// becomes the list's sortie callback. After 0.3 seconds the back button and touches are
	/// released.
	/// </summary>
	public IEnumerator SetUnitSelect(Action<long> act)
	{
		Singleton<BackButtonManager>.Instance.SetEneble(false);
		GameObject collider = InstanceCollider();
		GameObject unitList = InstanceUnitList();
		// The request pairs all user units with the current party; GetPartyNum turns
		// CurrentPartyId into the party index.
		UnitListControllerV2.Request request = new UnitListControllerV2.Request(GameDataManager.Instance.userUnitData.Data, GameDataManager.Instance.partyData.Data[GameDataManager.Instance.partyData.GetPartyNum(GameDataManager.Instance.userData.CurrentPartyId)]);
		// Both the change and remove callbacks end the list; remove also clears
		// UnitMainV2Data.isUnitInit.
		request.ChangeCallback += (UnitListControllerV2.Response response) =>
		{
			UnitListControllerV2.Instance.UnitListEndAction();
		};
		request.RemoveCallback += (UnitListControllerV2.Response response) =>
		{
			UnitMainV2Data.Instance.isUnitInit = false;
			UnitListControllerV2.Instance.UnitListEndAction();
		};

		// Gimmicks come from a table chosen by type: multi quests by quest id, guild raids by
		// quest id in the dimension table, and other event quests by difficulty id. Raid adds
		// none, and each row appends one QuestGimmickClass with its id and level.
		switch (nowQuestType){
			case GameDataManager.QuestType.MULTIQUEST:
				if (CacheManager.MultiQuestGimmickMasterData.ContainsKey(nowQestID.ToString())) {
					foreach (KeyValuePair<string, MultiQuestGimmickDataModel> gim in CacheManager.MultiQuestGimmickMasterData[nowQestID.ToString()]) {
						QuestGimmickClass gimData = new QuestGimmickClass();
						gimData.id = gim.Value.gimmick_id;
						gimData.level = gim.Value.gimmick_lv;
						UnitListDataV2.Instance.QuestGimmickList.Add(gimData);
					}
				}
				break;
			case GameDataManager.QuestType.EVENTMULTIQUEST:
				switch (nowEventType) {
				  case GameDataManager.EventType.Raid:
					break;
					case GameDataManager.EventType.GuildRaid:
						if (CacheManager.DimensionGimmickMasterData.ContainsKey(nowQestID.ToString())) {
							foreach (KeyValuePair<string, DimensionGimmickDataModel> gim in CacheManager.DimensionGimmickMasterData[nowQestID.ToString()]) {
							QuestGimmickClass gimData = new QuestGimmickClass();
							gimData.id = gim.Value.gimmick_id;
							gimData.level = gim.Value.gimmick_lv;
							UnitListDataV2.Instance.QuestGimmickList.Add(gimData);
							}
						}
						break;
					default:
						if (CacheManager.EventQuestGimmickMasterData.ContainsKey(nowDifficultyID.ToString())) {
							foreach (KeyValuePair<string, EventQuestGimmickDataModel> gim in CacheManager.EventQuestGimmickMasterData[nowDifficultyID.ToString()]) {
								QuestGimmickClass gimData = new QuestGimmickClass();
								gimData.id = gim.Value.gimmick_id;
								gimData.level = gim.Value.gimmick_lv;
								UnitListDataV2.Instance.QuestGimmickList.Add(gimData);
							}
						}
						break;
				}
				break;
		}
		UnitListDataV2.Instance.QuestComprehensionData = null;
		// Fresh comprehension data; its fields keep their defaults for Raid and for any quest type
		// not listed below.
		UnitListDataV2.Instance.QuestComprehensionData = new QuestComprehensionClass();
		switch (nowQuestType) {
			case GameDataManager.QuestType.MULTIQUEST:
				// Multi-quest rows are keyed by difficulty id first, then quest id.
				MultiQuestDataModel mulltiData = CacheManager.MultiQuestMasterData[nowDifficultyID.ToString()][nowQestID.ToString()];
				if (mulltiData != null) {
					// The element bonus is filled only when light_element_bonus is non-zero. For
					// example, a bonus of 30 with element ids 2 and 5 gives element_ids [2, 5] and
					// bonus_value 30, while a bonus of 0 leaves both unset.
					if (mulltiData.light_element_bonus != 0) {
						UnitListDataV2.Instance.QuestComprehensionData.element_ids = new List<int>();
						UnitListDataV2.Instance.QuestComprehensionData.element_ids.Add(mulltiData.bonus_element_id1);
						UnitListDataV2.Instance.QuestComprehensionData.element_ids.Add(mulltiData.bonus_element_id2);
						UnitListDataV2.Instance.QuestComprehensionData.bonus_value = mulltiData.light_element_bonus;
					}
					UnitListDataV2.Instance.QuestComprehensionData.required_light = mulltiData.required_light;
					UnitListDataV2.Instance.QuestComprehensionData.minnimum_light = mulltiData.minnimum_light;
					UnitListDataV2.Instance.QuestComprehensionData.light_curve_coefficient = mulltiData.light_curve_coefficient;
					UnitListDataV2.Instance.QuestComprehensionData.light_base_coefficient = mulltiData.light_base_coefficient;
					UnitListDataV2.Instance.QuestComprehensionData.light_atk_enchant_value = mulltiData.light_atk_enchant_value;
					UnitListDataV2.Instance.QuestComprehensionData.light_def_enchant_value = mulltiData.light_def_enchant_value;
					// Here enchant_value_2 holds the difficulty id and enchant_value_3 the quest
					// id.
					UnitListDataV2.Instance.QuestComprehensionData.enchant_value_2 = nowDifficultyID;
					UnitListDataV2.Instance.QuestComprehensionData.enchant_value_3 = nowQestID;
					UnitListDataV2.Instance.QuestComprehensionData.quest_type = nowQuestType;
					UnitListDataV2.Instance.QuestComprehensionData.event_type = nowEventType;
				}
				break;
			case GameDataManager.QuestType.EVENTMULTIQUEST:
				switch (nowEventType) {
					case GameDataManager.EventType.Raid:
						break;
					case GameDataManager.EventType.GuildRaid:
						// Dimension rows use the same key order as multi quests: difficulty id
						// first, then quest id.
						DimensionQuestDataModel guildData = CacheManager.DimensionQuestMasterData[nowDifficultyID.ToString()][nowQestID.ToString()];
						if (guildData != null) {
							if (guildData.light_element_bonus != 0) {
							    UnitListDataV2.Instance.QuestComprehensionData.element_ids = new List<int>();
							    UnitListDataV2.Instance.QuestComprehensionData.element_ids.Add(guildData.bonus_element_id1);
						    	UnitListDataV2.Instance.QuestComprehensionData.element_ids.Add(guildData.bonus_element_id2);
						    	UnitListDataV2.Instance.QuestComprehensionData.bonus_value = guildData.light_element_bonus;
							}
							UnitListDataV2.Instance.QuestComprehensionData.required_light = guildData.required_light;
							UnitListDataV2.Instance.QuestComprehensionData.minnimum_light = guildData.minnimum_light;
							UnitListDataV2.Instance.QuestComprehensionData.light_curve_coefficient = guildData.light_curve_coefficient;
							UnitListDataV2.Instance.QuestComprehensionData.light_base_coefficient = guildData.light_base_coefficient;
							UnitListDataV2.Instance.QuestComprehensionData.light_atk_enchant_value = guildData.light_atk_enchant_value;
							UnitListDataV2.Instance.QuestComprehensionData.light_def_enchant_value = guildData.light_def_enchant_value;
							UnitListDataV2.Instance.QuestComprehensionData.enchant_value_2 = nowDifficultyID;
							UnitListDataV2.Instance.QuestComprehensionData.enchant_value_3 = nowQestID;
							UnitListDataV2.Instance.QuestComprehensionData.quest_type = nowQuestType;
							UnitListDataV2.Instance.QuestComprehensionData.event_type = nowEventType;
						}
						break;
					default:
						// Event multi-quest rows are keyed by quest id first, then difficulty.
						// Below, enchant_value_2 gets the quest id and enchant_value_3 the
						// difficulty, the reverse of the other two branches.
						EventMultiQuestDataModel eventData = CacheManager.EventMultiQuestMasterData[nowQestID.ToString()][nowDifficultyID.ToString()];
						if (eventData != null) {
							if (eventData.light_element_bonus != 0) {
								UnitListDataV2.Instance.QuestComprehensionData.element_ids = new List<int>();
								UnitListDataV2.Instance.QuestComprehensionData.element_ids.Add(eventData.bonus_element_id1);
								UnitListDataV2.Instance.QuestComprehensionData.element_ids.Add(eventData.bonus_element_id2);
								UnitListDataV2.Instance.QuestComprehensionData.bonus_value = eventData.light_element_bonus;
							}
							UnitListDataV2.Instance.QuestComprehensionData.required_light = eventData.required_light;
							UnitListDataV2.Instance.QuestComprehensionData.minnimum_light = eventData.minnimum_light;
							UnitListDataV2.Instance.QuestComprehensionData.light_curve_coefficient = eventData.light_curve_coefficient;
							UnitListDataV2.Instance.QuestComprehensionData.light_base_coefficient = eventData.light_base_coefficient;
							UnitListDataV2.Instance.QuestComprehensionData.light_atk_enchant_value = eventData.light_atk_enchant_value;
							UnitListDataV2.Instance.QuestComprehensionData.light_def_enchant_value = eventData.light_def_enchant_value;
							UnitListDataV2.Instance.QuestComprehensionData.enchant_value_2 = nowQestID;
							UnitListDataV2.Instance.QuestComprehensionData.enchant_value_3 = nowDifficultyID;
							UnitListDataV2.Instance.QuestComprehensionData.quest_type = nowQuestType;
							UnitListDataV2.Instance.QuestComprehensionData.event_type = nowEventType;
						}
						break;
				}
				break;
		}

		// Marks the list as opened from the lobby, clears the earlier comprehension sort state,
		// and puts the list in SORTIE mode before handing it the request.
		UnitListDataV2.Instance.isSelectUnitLobby = true;
		UnitSortV2.DeleteQuestComprehensionClass();
		UnitListControllerV2.Instance.type = UnitListControllerV2.ListType.SORTIE;
		UnitListControllerV2.Instance.SetUserUnitData(request);
		UnitListControllerV2.Instance.SetUnitList(true);
		// The end action and sortie callback are the guild-raid ones for every quest type here.
		UnitListControllerV2.Instance.EndAction = UnitListControllerV2.Instance.LobbyGuildRaidUnitListEndAction;
		UnitListControllerV2.Instance.SortieGuildRaid = act;

		// The party the list edits is the same current party used to build the request above.
		UnitListDataV2.Instance.CurrentPartyData = GameDataManager.Instance.partyData.Data[GameDataManager.Instance.partyData.GetPartyNum(GameDataManager.Instance.userData.CurrentPartyId)];

		yield return new WaitForSeconds(0.3f);

		Singleton<BackButtonManager>.Instance.SetEneble(true);

		DestroyCollider();

	}

	/// <summary>
	/// Keeps at most one collider: any tracked collider is destroyed first, and the new one is
	/// recorded in LobbyObject.Collider.
	/// </summary>
	public GameObject InstanceCollider()
	{
		DestroyCollider();
		GameObject obj = Instantiate(LobbyObject.Instance.ColliderPre);
		obj.transform.SetParent(GameUIManager.Instance.Canvas.transform);
		GameUIManager.Instance.InitRectTransform(obj, Vector3.one);
		LobbyObject.Instance.Collider = obj;
		return obj;
	}

	public void DestroyCollider()
	{
		// Does nothing when no collider is tracked; the reference is cleared after destroying, so
		// a second call returns early.
		if (LobbyObject.Instance.Collider == null) {
			return;
		}
		MonoBehaviourCustom.Destroy(LobbyObject.Instance.Collider);
		LobbyObject.Instance.Collider = null;
	}

	/// <summary>
	/// Same single-instance handling for the unit list, which goes under CanvasUIRoot rather than
	/// the main canvas; SetSortName runs once the new list exists.
	/// </summary>
	public GameObject InstanceUnitList()
	{
		DestroyUnitList();
		GameObject obj = Instantiate(LobbyObject.Instance.UnitListPre);
		obj.transform.SetParent(LobbyObject.Instance.CanvasUIRoot.transform);
		GameUIManager.Instance.InitRectTransform(obj, Vector3.one);

		UnitListControllerV2.Instance.SetSortName();
		LobbyObject.Instance.UnitList = obj;
		return obj;
	}

	public void DestroyUnitList()
	{
		if (LobbyObject.Instance.UnitList == null) {
			return;
		}
		MonoBehaviourCustom.Destroy(LobbyObject.Instance.UnitList);
		LobbyObject.Instance.UnitList = null;
	}

	/// <summary>
	/// Leaves Photon under a loading window and waits until the state is no longer Connected, then
	/// replaces the current screen with the lobby top. isDisconnect is true only during that span.
	/// </summary>
	public IEnumerator DisconnectPhoton()
	{
        GameUIManager.Instance.ctrlLoading.MakeSmallLoadingWindow(LoadingController.LoadType.Load);
        LobbyManager.Instance.isDisconnect = true;
        PhotonNetwork.Disconnect();

		while (PhotonNetwork.connectionState == ConnectionState.Connected) {
			yield return 0;
		}

		GameObject obj = MakeSceneObject(LobbyObject.Instance.LobbyTopV2);
		LobbyTopControllerV2 script = obj.GetComponent<LobbyTopControllerV2>();
		script.Init(false, false, false);
        LobbyManager.Instance.isDisconnect = false;
        GameUIManager.Instance.ctrlLoading.DestroyLoadingWindow();
	}
	#endregion
}
