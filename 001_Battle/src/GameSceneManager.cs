/*
 * Drives scene transitions for the app as a singleton component. ChangeScene starts a coroutine
 * that blocks input and the back button, sets the chat state, fades the UI out, releases audio,
 * asset bundle and network state, and clears old UI and root objects through DeleteSceneObj. It
 * then loads the target scene asynchronously and turns input back on. The isChanging flag is
 * shared by the forward and back coroutines, so a request made while one of them runs is dropped.
 * nowSceneName changes only after the load finishes, so fade, footer and BGM choices compare the
 * target with the scene being left. GoBackLogo and GotoLogo release sound data, set isLogOut and
 * load the logo scene, and OnLevelWasLoaded then destroys this object.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Holds the current scene, the previous scene and the transition lock. Every transition coroutine
/// is started on this component with StartCoroutine, so they all run on its GameObject.
/// </summary>
public class GameSceneManager :Singleton<GameSceneManager> {

	// アプリ終了時、スルーするように
	bool	isLogOut			= false;

	// インダクションで「戻る」を一度のみ無効にする
	private bool isNewStoryFlg = false;
	/// <summary>
	/// Reading the getter clears the flag. After it is set to true, the first read returns true and
	/// every later read returns false until it is set again.
	/// </summary>
	public bool IsNewStoryFlg 
	{
		get { bool flag = isNewStoryFlg; isNewStoryFlg = false; return flag; }
		set { isNewStoryFlg = value; } 
	}

	/// <summary>
	/// Set to true near the start of ChangeSceneCoroutine and BackSceneCoroutine, and back to false
	/// as their last step. While it is true, a new request leaves at its first check instead of
	/// waiting.
	/// </summary>
	public bool isChanging { get; private set; }

	[HideInInspector]
	public SCENE_NAME nowSceneName;

	private SCENE_NAME pPreSceneName;
	/// <summary>
	/// Written only by ChangeSceneCoroutine, just before the new scene activates, while
	/// nowSceneName still holds the scene being left. BackScene uses it as its target, and
	/// BackSceneCoroutine does not change it.
	/// </summary>
	public SCENE_NAME preSceneName {
		get { return pPreSceneName; }
		private set { pPreSceneName = value; }
	}

	public bool IsRecorded { get; set; }
	public bool IsGoBackLogo{ get; set; }
	// -------------------

	private UnityEngine.Object eventSystem;
	/// <summary>
	/// Header label given through SetSceneNameText. The transition coroutines skip it while it is
	/// null, but GetHeaderName and SetHeaderName read it directly, so it must be set before either
	/// is called.
	/// </summary>
	private Text text;
	private Image sceneImage;

	// キャッシュ用
	private	GameUIManager	gameUIManager;
	private	Config			config;

	// -------------------

	// Use this for initialization
	void Awake()
	{
		// Cached once at Awake. OnLevelWasLoaded and GotoLogo use these references instead of
		// looking up the singletons again.
		gameUIManager	= Singleton<GameUIManager>.Instance;
		config			= Singleton<Config>.Instance;
	}

	/// <summary>
	/// The argument is not read. The only effect is to make sure an EventSystem object exists; see
	/// AddEventSystem.
	/// </summary>
	public void Init( GameObject GameDataObj) {
		AddEventSystem();
	}

	public void SetSceneNameText(Text _text)
	{
		text = _text;
	}

	/// <summary>
	/// Entering Battle sets the chat user status, closes chat and empties the cached message
	/// dictionary. Quest type 99 gets Training and every other type gets InBattle. Any other target
	/// connects chat, except None, Title and Loading. None is the step used by
	/// ChangeSameSceneCoroutine, so that step leaves chat alone.
	/// </summary>
	private void CheckChatConnect(SCENE_NAME scene) {
		if( scene == SCENE_NAME.Battle ) {
			GameDataManager.QuestData questData = Singleton<GameDataManager>.Instance.GetQuestData();
			if( questData.questType == 99 ) {
				// トレーニングクエストの場合は、search_status が training になる(GOT-3729)
				Singleton<GameChatManager>.Instance.SetUserStatus(FRIEND_STATUS.Training);
			}else{
				Singleton<GameChatManager>.Instance.SetUserStatus(FRIEND_STATUS.InBattle);
			}

			Singleton<GameChatManager>.Instance.Close();
			Singleton<ChatDataBase>.Instance.messageDic.Clear();
		}else if( scene != SCENE_NAME.None &&
			scene != SCENE_NAME.Title &&
			scene != SCENE_NAME.Loading )
		{
			Singleton<GameChatManager>.Instance.Connect();
		}
	}

	/// <summary>
	/// The coroutines are started by name, which allows one argument. Asking for the current scene
	/// goes through the same-scene path, so the scene is really reloaded and not skipped.
	/// </summary>
	public void ChangeScene( SCENE_NAME scene )
	{
		if (nowSceneName == scene)
		{
			StartCoroutine("ChangeSameSceneCoroutine", scene);
		}
		else
		{
			StartCoroutine("ChangeSceneCoroutine", scene);
		}

	}
	/// <summary>
    /// シーンが同じだったとき用のコルーチン
    /// </summary>
    /// <param name="scene"></param>
    /// <returns></returns>
    private IEnumerator ChangeSameSceneCoroutine(SCENE_NAME scene)
    {
        // Waits for a full transition to None, which ends with isChanging back to false. The
        // second transition is therefore not rejected by the lock; it is started without being
        // awaited.
        yield return StartCoroutine("ChangeSceneCoroutine", SCENE_NAME.None);
        StartCoroutine("ChangeSceneCoroutine", scene);
    }

	/// <summary>
	/// フッダーのアニメーションを制御してはいけないシーンか判断
	/// </summary>
	/// <param name="scene"></param>
	/// <returns></returns>
	private bool IsFooterScene(SCENE_NAME scene)
	{
		// True means the footer handles its own animation for this move, so ChangeSceneCoroutine
		// skips the general out-animation. For example, Mypage to Solo gives true, while Battle to
		// Solo or Adventure to Solo gives false and the out-animation plays.
		bool isFooterScene = false;
		switch (scene)
		{
			case SCENE_NAME.Mypage:
            case SCENE_NAME.UnitV2:
            case SCENE_NAME.Gacha:
            case SCENE_NAME.JobCraft:
            case SCENE_NAME.Other:
            case SCENE_NAME.Guild:
			// The guard below covers every case in this group that falls through. It is false only
			// for the move from BattleLobby to GuildRaid.
			case SCENE_NAME.GuildRaid:
				//Guild_Raidはバトルロビー中に遷移されるものだけ
				if( (nowSceneName == SCENE_NAME.BattleLobby && scene == SCENE_NAME.GuildRaid) == false )
                isFooterScene = true;
                break;
            case SCENE_NAME.Solo:
                if (nowSceneName != SCENE_NAME.Battle && nowSceneName != SCENE_NAME.Adventure)
                    isFooterScene = true;
                break;
            case SCENE_NAME.MultiLoby:
                if (nowSceneName != SCENE_NAME.BattleLobby)
                    isFooterScene = true;
                break;
		}
		return isFooterScene;
	}

	/// <summary>
	/// シーンごとに画面をフェードアウトさせるかどうかを制御
	/// </summary>
	/// <param name="scene"></param>
	private void IsFadeUnder(SCENE_NAME scene)
	{
		// Writes GameUIManager.isFadeUnder before the fade starts in ChangeSceneCoroutine. It is
		// false when the move enters or leaves Battle, and for moves inside the lobby group. For
		// example, Mypage to Adventure gives true and Solo to Adventure gives false. For targets
		// not listed, it is false only when leaving Battle.
		switch (scene)
		{
			case SCENE_NAME.Battle:
				Singleton<GameUIManager>.Instance.isFadeUnder = false;
				break;
            case SCENE_NAME.Adventure:
                switch (nowSceneName)
                {
                    case SCENE_NAME.Solo:
                    case SCENE_NAME.MultiLoby:
                    case SCENE_NAME.Battle:
                        Singleton<GameUIManager>.Instance.isFadeUnder = false;
                        break;
                    default:
                        Singleton<GameUIManager>.Instance.isFadeUnder = true;
                        break;
                }
                break;
            case SCENE_NAME.Solo:
                switch (nowSceneName)
                {
                    case SCENE_NAME.Battle:
                        Singleton<GameUIManager>.Instance.isFadeUnder = false;
                        break;
                    default:
                        Singleton<GameUIManager>.Instance.isFadeUnder = true;
                        break;
                }
                break;
			case SCENE_NAME.BattleLobby:
				switch (nowSceneName)
				{
					case SCENE_NAME.Battle:
					case SCENE_NAME.MultiLoby:
						Singleton<GameUIManager>.Instance.isFadeUnder = false;
						break;
					default:
						Singleton<GameUIManager>.Instance.isFadeUnder = true;
						break;
				}
				break;
			case SCENE_NAME.MultiLoby:
				switch (nowSceneName)
				{
					case SCENE_NAME.Battle:
					case SCENE_NAME.BattleLobby:
						Singleton<GameUIManager>.Instance.isFadeUnder = false;
						break;
					default:
						Singleton<GameUIManager>.Instance.isFadeUnder = true;
						break;
				}
				break;
				
			default:
				if (nowSceneName == SCENE_NAME.Battle)
				{
					Singleton<GameUIManager>.Instance.isFadeUnder = false;
				}
				else
				{
					Singleton<GameUIManager>.Instance.isFadeUnder = true;
				}
				break;
		}
	}

	/// <summary>
	/// The forward transition. Its steps run in order: block input, set chat and fade state, fade
	/// out, release resources, delete scene objects, load, play BGM, restore input, clear the
	/// cache, and finally release the lock.
	/// </summary>
	private IEnumerator ChangeSceneCoroutine( SCENE_NAME scene ) {

		// A second request made during a transition is dropped, not queued.
		if( isChanging ) {
			yield break;
		}

		// When leaving Mypage before all master data has loaded, a small loading window stays up
		// and the check is repeated every frame until loading finishes.
		if( nowSceneName == SCENE_NAME.Mypage && !CacheManager.IsAllMasterLoaded() ) {

			// ローディングスキップで非同期ロード中の時だけローディングを表示して遷移完了を待ち合わせる。
			Singleton<GameUIManager>.Instance.ctrlLoading.MakeSmallLoadingWindow( LoadingController.LoadType.Load );

			while( !CacheManager.IsAllMasterLoaded() ) {
				yield return 0;
			}

			Singleton<GameUIManager>.Instance.ctrlLoading.DestroyLoadingWindow();

		}

		// The back button and the input modules are turned off first, so no UI action can start
		// another transition or act on objects about to be destroyed.
		Singleton<BackButtonManager>.Instance.SetEneble(false);
		SetEventSystemEneble(false);

		isChanging	= true;

		// チャット接続
		CheckChatConnect(scene);

		IsFadeUnder(scene);

		FooderController ctrlFooder = SingletonMonoBehaviour<FooderController>.Instance;
		ctrlFooder.ChangeScene(scene);

		// The fade is started and not awaited. The 0.35 second wait below gives it time to run.
		StartCoroutine( Singleton<GameUIManager>.Instance.SceneFadeIO( false ) );

		if( !IsFooterScene(scene) )
		{
			PlayIOAnim(false);
		}

		yield return new WaitForSeconds(0.35f);

		// シーン遷移後に行いたいイベントリセット
		Singleton<AndroidCallBackObj>.Instance.BattleLobbyCallBack	= null;
		Singleton<AndroidCallBackObj>.Instance.BattleCallBack		= null;

        // Photon is disconnected only when it is connected but not inside a room, so a room
        // connection survives the transition.
        if(!PhotonNetwork.inRoom && PhotonNetwork.connectionState == ConnectionState.Connected)
            yield return StartCoroutine(DisconnectPhoton());

        // These list filter and sort keys are deleted on every transition, so the saved values
        // last only until the next scene change.
        if (PlayerPrefs.HasKey("UnitPriorityJobFlags"))
        {
            PlayerPrefs.DeleteKey("UnitPriorityJobFlags");
        }

        if (PlayerPrefs.HasKey("UnitPriorityElementFlags"))
        {
            PlayerPrefs.DeleteKey("UnitPriorityElementFlags");
        }

        if (PlayerPrefs.HasKey("AccessoryJobSort"))
        {
            PlayerPrefs.DeleteKey("AccessoryJobSort");
        }

        if (PlayerPrefs.HasKey("AcceCategorySort"))
        {
            PlayerPrefs.DeleteKey("AcceCategorySort");
        }

        Singleton<BBSInstance>.Instance.DestoryBBSMain();

		// Only the Battle target closes the header chat; other targets keep it open.
		if( scene == SCENE_NAME.Battle )
			{SingletonMonoBehaviour<HeaderChatController>.Instance.CloseChat();}

        CriSoundManager soundMng = Singleton<CriSoundManager>.Instance;

		// Battle and GachaItem assets are released only when leaving those scenes, which
		// nowSceneName still names at this point.
		if( nowSceneName == SCENE_NAME.Battle )
        {
            // バトルパーティクルのカットインからSEが再生されるので、Awakeで予約していたBGMキューの予約取り消しより先に行う
            Battle.BattleMasterDataManager battleMasterDataManager = Singleton<Battle.BattleMasterDataManager>.Instance;
            soundMng.RemoveAllSpeaker();	// SE、ボイスのスピーカーを全解放
            battleMasterDataManager.UnloadBattleAssets();
        }else if( nowSceneName == SCENE_NAME.GachaItem ){
            GachaItem.GachaItemManager gachaMng = Singleton<GachaItem.GachaItemManager>.Instance;
            soundMng.RemoveAllSpeaker();	// SE、ボイスのスピーカーを全解放
            gachaMng.Unload();
        }

        // UIがアンロードされたときだけUnbindできないので、ここで端折る

		Singleton<CriSoundInstaller>.Instance.AllUnbindSceneSound();
        // Pending asset bundle loads are cancelled and the check list is emptied, so loads started
        // by the old scene do not finish into the new one.
        Singleton<AssetBundleManager>.Instance.CancelLoad();
        Singleton<AssetBundleManager>.Instance.AssetBundlesListCheck.Clear();
        Singleton<GameUIManager>.Instance.SetGlobalMenuActive(true);

        // GetComponentsInChildren skips inactive objects by default. Running the out-animation
        // again after the global menu has been activated reaches animators that were inactive on
        // the first call.
        if (!IsFooterScene(scene))
		{
			PlayIOAnim(false);
		}

		yield return new WaitForSeconds(0.3f);

		// An open popup is destroyed before the scene objects are cleared.
		if (Singleton<GameUIManager>.Instance.ctrlPopup.NowPopup != null)
		{
			MonoBehaviourCustom.Destroy(Singleton<GameUIManager>.Instance.ctrlPopup.NowPopup);
		}

		// Old UI and root objects are fully removed, one per frame, before the load begins.
		yield return StartCoroutine( DeleteSceneObj() );
		AsyncOperation async	= UnityEngine.SceneManagement.SceneManager.LoadSceneAsync(SceneNameExt.GetSceneName(scene));
		async.allowSceneActivation = false;

		// Recorded here, while nowSceneName still holds the scene being left.
		preSceneName = nowSceneName;
		async.allowSceneActivation = true;	// シーン読み込み開始(遅らせなくすとなぜか読み込めないことがあるので一旦遅延)

		// Waits for the async load to finish and the new scene to activate.
		yield return async;

		// Runs before nowSceneName is updated, so PlayBGM can compare the target with the previous
		// scene.
		PlayBGM(scene);

		// The time scale is reset so that a scene left paused or sped up does not affect the next
		// one.
		Time.timeScale = 1.0f;

		Singleton<GameDataManager>.Instance.isConnect = false;

		Singleton<BackButtonManager>.Instance.ButtonListClear();

		if (text != null) {
			text.text = SceneNameExt.GetUISceneName(scene);
		}

		if (sceneImage != null) {
			// The enum's integer value is used as the sprite index, and only values up to 14 get
			// one. A scene with value 3 uses headerSprite[3]; values above 14 clear the sprite.
			sceneImage.sprite = ((int)scene <= 14) ? SingletonMonoBehaviour<GlobalUIObject>.Instance.headerSprite[(int)scene] : null;
		}

        // nowSceneName is updated only here, after the load. Every check earlier in this coroutine
        // saw the old scene.
        nowSceneName = scene;
        Singleton<GameUIManager>.Instance.SetCanvasCamera();
		Singleton<GameUIManager>.Instance.IsButtonOn = true;
		// Input modules are turned back on. AddEventSystem then creates an EventSystem if the
		// loaded scene did not bring one.
		SetEventSystemEneble( true );
		AddEventSystem();

		// チャットでの参加リクエスト情報リセット
		Singleton<GameChatManager>.Instance.IsBattleJoinFromChat = false;

		Singleton<BackButtonManager>.Instance.SetEneble(true);

		// 即時キャッシュクリア
		yield return StartCoroutine( Singleton<NetworkManager>.Instance.ClearCache() );

		// The lock is released only after the cache clear has finished, so a new transition cannot
		// start during it.
		isChanging	= false;
	}

	#region openrec

	/// <summary>
	/// OPENRECを使用したシェアボタンを切り替えるときに、OPENRECの情報を調べて置く
	/// </summary>
	/// <returns>The open rec record process.</returns>
	/// <param name="scene">Scene.</param>
	private IEnumerator WaitOPENRECRecordProcess(SCENE_NAME scene) {
		// The key is the login id followed by a fixed suffix, so each account has its own
		// reservation value. The coroutine ends when the key is missing or holds 0.
		if (PlayerPrefs.HasKey(Singleton<GameDataManager>.Instance.GetLoginId() + "OPENRECRecordReservation")) {
			if (PlayerPrefs.GetInt(Singleton<GameDataManager>.Instance.GetLoginId() + "OPENRECRecordReservation") == 0) {
				yield break;
			}
		} else {
			yield break;
		}
	}

	#endregion

	/// <summary>
	/// シーンに紐づいたBGMを流す(変更時のみ)
	/// </summary>
	private void PlayBGM(SCENE_NAME scene)
	{
		// Runs while nowSceneName is still the scene being left. A scene BGM is skipped when
		// moving inside a group that shares music. For example, Mypage to Other makes no BGM call,
		// but Title to Other does. Several targets use PlayBGM with BGMName[14] instead of the
		// scene-specific PlaySceneBGM.
		switch (scene)
		{
			case SCENE_NAME.Title:
				Singleton<CriSoundManager>.Instance.PlayBGM(CriSoundModel.BGMName[14]);
				break;
			case SCENE_NAME.Loading:
				// トランザクションの取得で特別にローディングだけ遷移するため、なにも鳴らさない
				break;


			case SCENE_NAME.MultiLoby:
				if (nowSceneName != SCENE_NAME.BattleLobby)
				{
					Singleton<CriSoundManager>.Instance.PlaySceneBGM(SceneNameExt.GetSceneName(scene));
				}
				break;
			case SCENE_NAME.Mypage:
				if( nowSceneName != SCENE_NAME.UnitV2 && nowSceneName != SCENE_NAME.Other && nowSceneName != SCENE_NAME.JobCraft )
				{
					Singleton<CriSoundManager>.Instance.PlaySceneBGM(SceneNameExt.GetSceneName(scene));
				}
				break;
			case SCENE_NAME.BattleLobby:
				if( nowSceneName != SCENE_NAME.MultiLoby )
				{
					Singleton<CriSoundManager>.Instance.PlaySceneBGM(SceneNameExt.GetSceneName(scene));
				}
				break;
			case SCENE_NAME.Gacha:
				Singleton<CriSoundManager>.Instance.PlaySceneBGM(SceneNameExt.GetSceneName(scene));
				break;
			case SCENE_NAME.Solo:
				Singleton<CriSoundManager>.Instance.PlaySceneBGM(SceneNameExt.GetSceneName(scene));
				break;

            case SCENE_NAME.Other:
				if( nowSceneName != SCENE_NAME.UnitV2 && nowSceneName != SCENE_NAME.Mypage && nowSceneName != SCENE_NAME.JobCraft )
				{
					Singleton<CriSoundManager>.Instance.PlaySceneBGM( SceneNameExt.GetSceneName(scene) );
				}
				break;

			case SCENE_NAME.JobCraft:
				if( nowSceneName != SCENE_NAME.UnitV2 && nowSceneName != SCENE_NAME.Mypage && nowSceneName != SCENE_NAME.Other )
				{
					Singleton<CriSoundManager>.Instance.PlaySceneBGM( SceneNameExt.GetSceneName(scene) );
				}
				break;

			case SCENE_NAME.UnitV2:
				if( nowSceneName != SCENE_NAME.JobCraft && nowSceneName != SCENE_NAME.Mypage && nowSceneName != SCENE_NAME.Other )
				{
					Singleton<CriSoundManager>.Instance.PlaySceneBGM( SceneNameExt.GetSceneName(scene) );
				}
				break;

			case SCENE_NAME.Battle:
				Singleton<CriSoundManager>.Instance.PlayBGM(CriSoundModel.BGMName[14]);
				break;
			case SCENE_NAME.Adventure: 
				Singleton<CriSoundManager>.Instance.PlaySceneBGM(SceneNameExt.GetSceneName(scene));
				break;
			case SCENE_NAME.TrialRomEndScene:
				Singleton<CriSoundManager>.Instance.PlayBGM(CriSoundModel.BGMName[14]);
				break;
			case SCENE_NAME.Opening:
				Singleton<CriSoundManager>.Instance.PlayBGM(CriSoundModel.BGMName[14]);
				break;
			case SCENE_NAME.Movie:
				Singleton<CriSoundManager>.Instance.PlayBGM(CriSoundModel.BGMName[14]);
				break;
			
			case SCENE_NAME.GachaItem:
				Singleton<CriSoundManager>.Instance.PlayBGM(CriSoundModel.BGMName[14]);
				break;
			//--------------------
			case SCENE_NAME.Guild :
				if( nowSceneName != SCENE_NAME.JobCraft && nowSceneName != SCENE_NAME.Mypage && nowSceneName != SCENE_NAME.Other )
				{
					Singleton<CriSoundManager>.Instance.PlaySceneBGM( SceneNameExt.GetSceneName( scene ) );
				}
				break;
			// GuildRaid plays the BGM named for Mypage, except when the move comes from Guild.
			case SCENE_NAME.GuildRaid :
				if(nowSceneName != SCENE_NAME.Guild)
					Singleton<CriSoundManager>.Instance.PlaySceneBGM( SceneNameExt.GetSceneName( SCENE_NAME.Mypage ) );
				break;
		}
	}

	/// <summary>
	/// Unity calls this after each scene load. When isLogOut has been set by GoBackLogo or
	/// GotoLogo, logOut destroys the global menu and this object. Otherwise the loading window is
	/// closed through the cached GameUIManager, if it and its loading controller exist.
	/// </summary>
	private void OnLevelWasLoaded()  {
		IsGoBackLogo = false;
		//シーン遷移完了後にアプリ終了
		if (isLogOut) logOut();

		if( gameUIManager == null ) return;
		if( gameUIManager.ctrlLoading == null ) return;

		gameUIManager.ctrlLoading.DestroyLoadingWindow();
	}

	// GameManagerを削除してアプリを落とす
	private void logOut() {
		// DestroyImmediate removes the global menu UI and this manager at once, not at the end of
		// the frame.
		Singleton<BackButtonManager>.Instance.ButtonListClear();
		if (SingletonMonoBehaviour<GlobalMenuController>.Instance.ctrlUI.gameObject != null)
		{
			DestroyImmediate(SingletonMonoBehaviour<GlobalMenuController>.Instance.ctrlUI.gameObject);
		}
		DestroyImmediate(gameObject);
	}

	//================================================================================
	// 戻るボタンから来たとき
	//================================================================================
	public void BackScene() {
		// The target is preSceneName, as recorded by the last forward transition.
		StartCoroutine("BackSceneCoroutine", preSceneName);
	}

	/// <summary>
	/// A shorter version of ChangeSceneCoroutine that shares the isChanging lock. It leaves out
	/// chat, fade choice, audio release, BGM, the time scale reset and preSceneName, but it does
	/// update the header text and nowSceneName.
	/// </summary>
	private IEnumerator BackSceneCoroutine(SCENE_NAME scene)
	{
		if(isChanging) {
			yield break;
		}

		isChanging	= true;

		Singleton<GameUIManager>.Instance.SetGlobalMenuActive(true);

		Singleton<BackButtonManager>.Instance.SetEneble(false);

		PlayIOAnim(false);
		yield return new WaitForSeconds(0.3f);		// インアウトの時間は正確に取得できないので適当に待つ
		yield return StartCoroutine( DeleteSceneObj() );

		AsyncOperation async	= UnityEngine.SceneManagement.SceneManager.LoadSceneAsync(SceneNameExt.GetSceneName(scene));
		async.allowSceneActivation = false;
		async.allowSceneActivation = true;	// シーン読み込み開始(遅らせなくすとなぜか読み込めないことがあるので一旦遅延)

		yield return async;

		if (text != null) {
			text.text = SceneNameExt.GetUISceneName(scene);
		}

		if (sceneImage != null) {
			sceneImage.sprite = SingletonMonoBehaviour<GlobalUIObject>.Instance.headerSprite[(int)scene];
		}

		nowSceneName = scene;

		Singleton<GameUIManager>.Instance.SetCanvasCamera();

		AddEventSystem();

		Singleton<BackButtonManager>.Instance.SetEneble(true);

		isChanging	= false;
	}
	//================================================================================

	// --------------------------------------------------

	public IEnumerator GoBackLogo()
	{
		// Disconnects Photon whenever it is connected, even inside a room. It then sets isLogOut
		// so that OnLevelWasLoaded tears this object down once the logo scene has loaded.
		IsGoBackLogo = true;
		// 退出時はLogOut
		if (PhotonNetwork.connectionState == ConnectionState.Connected) {
			yield return StartCoroutine(DisconnectPhoton());
		}
		isLogOut = true;
        Singleton<CriSoundManager>.Instance.PlayBGM(CriSoundModel.BGMName[14], 0, 300);

        PlayIOAnim(false);
        yield return new WaitForSeconds(0.3f);

		Singleton<BackButtonManager>.Instance.ButtonListClear();

		// The Config object reached through GameManager is destroyed before the sound data is
		// released.
		MonoBehaviourCustom.Destroy(GMSingleton<GameManager>.Instance.Config.gameObject);

        // 捨てる、Atom.TerminateのあとにBindが残ってると、AllBindClear内のUnBindが失敗し、AttachResourceがNULLになってクラッシュする
        // Cacheははクリアするが、Dataはクリアしないことにした

        Singleton<AssetBundleManager>.Instance.ShaderClearCache();
        Singleton<CriSoundLoader>.Instance.ClearAllSoundQueue();	// キューのロードとキューにアタッチされたキューシートアタッチを解放
        Singleton<CriSoundLoader>.Instance.RemoveDefaultCueSheet();	// Atom Initialzeでアタッチしたキューシートを解放
        Singleton<CriSoundLoader>.Instance.RemoveTitleCueSheet();	// C#側でロードしたキューシートを解放
        Singleton<CriSoundLoader>.Instance.ClearAllRegister();		// キューシートで登録されている波形データ音声を解放
        Singleton<BindManager>.Instance.AllClear();				// ローダーで登録した波形データ音声を解放

		if (nowSceneName == SCENE_NAME.Battle)
		{
			CriSoundManager soundMng = Singleton<CriSoundManager>.Instance;
			Battle.BattleMasterDataManager battleMasterDataManager = Singleton<Battle.BattleMasterDataManager>.Instance;
            soundMng.RemoveAllSpeaker();	// SE、ボイスのスピーカーを全解放
			battleMasterDataManager.UnloadBattleAssets();
		}else if( nowSceneName == SCENE_NAME.GachaItem ){
			CriSoundManager soundMng = Singleton<CriSoundManager>.Instance;
			GachaItem.GachaItemManager gachaMng = Singleton<GachaItem.GachaItemManager>.Instance;
            soundMng.RemoveAllSpeaker();	// SE、ボイスのスピーカーを全解放
			gachaMng.Unload();
		}

		yield return StartCoroutine( DeleteSceneObj() );
		// Loads the logo scene synchronously, after the scene objects have been deleted.
		UnityEngine.SceneManagement.SceneManager.LoadScene(SceneNameExt.GetSceneName(SCENE_NAME.Logo));
	}

	/// <summary>
	/// 切断してからバトルをリロードする
	/// </summary>
	public	IEnumerator GoReloadBattle() {

		// Any Photon connection is fully closed before the ReloadBattle transition is requested
		// through GameManager.
		if (PhotonNetwork.connectionState == ConnectionState.Connected) {
			yield return StartCoroutine(DisconnectPhoton());
		}

		GMSingleton<GameManager>.Instance.GameScene.ChangeScene(SCENE_NAME.ReloadBattle);
	}

	/// <summary>
	/// データを削除してロゴに戻る
	/// </summary>
	public	IEnumerator GotoLogo() {
		// Unlike GoBackLogo, this does not disconnect Photon or unload battle or gacha assets. It
		// destroys the cached config immediately instead.
		isLogOut = true;

		Singleton<CriSoundManager>.Instance.PlayBGM(CriSoundModel.BGMName[14], 0, 300);

		PlayIOAnim(false);
		yield return new WaitForSeconds(0.3f);

		// see GoBackLogo
		Singleton<AssetBundleManager>.Instance.ShaderClearCache();
		Singleton<CriSoundLoader>.Instance.ClearAllSoundQueue();	// キューのロードとキューにアタッチされたキューシートアタッチを解放
		Singleton<CriSoundLoader>.Instance.RemoveDefaultCueSheet();	// Atom Initialzeでアタッチしたキューシートを解放
		Singleton<CriSoundLoader>.Instance.RemoveTitleCueSheet();	// C#側でロードしたキューシートを解放
		Singleton<CriSoundLoader>.Instance.ClearAllRegister();		// キューシートで登録されている波形データ音声を解放
		Singleton<BindManager>.Instance.AllClear();				// ローダーで登録した波形データ音声を解放

		DestroyImmediate(config.gameObject);

		yield return StartCoroutine( DeleteSceneObj() );
		UnityEngine.SceneManagement.SceneManager.LoadScene(SceneNameExt.GetSceneName(SCENE_NAME.Logo));
	}

	/// <summary>
	/// インアウトのアニメーションをする
	/// インがtrue
	/// </summary>
	public void PlayIOAnim(bool isIn)
	{
		// Does nothing when the canvas is missing. Otherwise it starts the fade and sets
		// SceneAnimFlag to isIn on each active animator under the canvas. It skips animators on
		// objects with a Button component, and animators whose object name HasString matches one
		// of the listed words.
		if (Singleton<GameUIManager>.Instance.Canvas == null) return;

		StartCoroutine( Singleton<GameUIManager>.Instance.SceneFadeIO( isIn ) );

		if (SingletonMonoBehaviour<GlobalMenuController>.Instance != null)
		{
			SingletonMonoBehaviour<GlobalMenuController>.Instance.HeaderBaseImageOnOff(true);
		}

		Animator[] anims = Singleton<GameUIManager>.Instance.Canvas.GetComponentsInChildren<Animator>();

		foreach (Animator anim in anims)
		{
			if (anim == null) continue;

			if (anim.transform.name.HasString("Load")) continue;       // ローディングも読み込むと進まない為回避
			if (anim.transform.name.HasString("Root")) continue;       // 各シーン内に外してあります
			if (anim.transform.name.HasString("CommentBalloon")) continue;      // コメントバルーン(戦闘中)
			if (anim.transform.name.HasString("FairyBalloon")) continue;        // コメントバルーン(戦闘中)

            if (anim.gameObject.GetComponent<Button>() != null) continue;

			anim.SetBool("SceneAnimFlag", isIn);
        }
    }

	/// <summary>
	/// ガチャ専用のインアウトのアニメーションをする
	/// インがtrue
	/// </summary>
	public void GachaPlayIOAnim(bool isIn)
	{
		// Uses the same animator filter as PlayIOAnim but starts no fade. It also makes the global
		// menu buttons interactable only when isIn is true.
		if (Singleton<GameUIManager>.Instance.Canvas == null) return;

        if (SingletonMonoBehaviour<GlobalMenuController>.Instance != null)
		{
			SingletonMonoBehaviour<GlobalMenuController>.Instance.HeaderBaseImageOnOff(true);
		}

        Animator[] anims = Singleton<GameUIManager>.Instance.Canvas.GetComponentsInChildren<Animator>();

		foreach (Animator anim in anims)
		{
			if (anim == null) continue;

			if (anim.transform.name.HasString("Load")) continue;        // ローディングも読み込むと進まない為回避
			if (anim.transform.name.HasString("Root")) continue;        // 各シーン内に外してあります
			if (anim.transform.name.HasString("CommentBalloon")) continue;       // コメントバルーン(戦闘中)
			if (anim.transform.name.HasString("FairyBalloon")) continue;         // コメントバルーン(戦闘中)

            if (anim.gameObject.GetComponent<Button>() != null) continue;

			anim.SetBool("SceneAnimFlag", isIn);
		}
        SingletonMonoBehaviour<GlobalMenuController>.Instance.SetButtonInteractable(isIn);
    }
	/// <summary>
	/// インアウトのアニメーションをする
	/// インがtrue
	/// ヘッダー系だけ動かす
	/// </summary>
	public void OnlyPlayIOHeaderAnim(bool isIn)
	{
		// Starts the fade and turns the header base image off. SceneAnimFlag is then set only on
		// animators whose object is named exactly Header or Chat.
		StartCoroutine( Singleton<GameUIManager>.Instance.SceneFadeIO( isIn ) );

		if (SingletonMonoBehaviour<GlobalMenuController>.Instance != null)
		{
			SingletonMonoBehaviour<GlobalMenuController>.Instance.HeaderBaseImageOnOff(false);
		}

		Transform[] anims = Singleton<GameUIManager>.Instance.Canvas.GetComponentsInChildren<Transform>();

		for( int i=0; i<anims.Length; i++ )
		{
			// The condition below groups as (anim not null and Header) or (anim not null and
			// Chat), because && binds tighter than ||.
			Animator anim = anims[i].GetComponent<Animator>();

			//ヘッダとチャットのアニメーションを切り替える

			if( anim != null && anims[i].name == "Header" ||
                anim != null && anims[i].name == "Chat" )
			{
				anim.SetBool("SceneAnimFlag", isIn);
			}
		}
	}


	// --------------------------------------------------


	/// <summary>
	/// イベントシステム追加
	/// </summary>
	private void AddEventSystem() {

		// Looks for an object named exactly EventSystem. The prefab is loaded from Resources once
		// and cached by the null-coalescing assignment. The instance is renamed so that the next
		// Find locates it and no duplicate is made.
		if (GameObject.Find("EventSystem") != null) return;

		eventSystem = eventSystem ?? Resources.Load("EventSystem");
		GameObject eventSystem_go =  Instantiate(eventSystem) as GameObject;
		eventSystem_go.name = "EventSystem";
	}


	// --------------------------------------------------

	// シーン遷移するとき削除するやつら
	private IEnumerator DeleteSceneObj() {
		// Runs in three phases, destroying one object per frame. First the direct children of the
		// content layer, then canvas children that have PopupObjects, then every root object not
		// named in GetRootName. A missing canvas skips all three phases.
		if(Singleton<GameUIManager>.Instance.Canvas == null) yield break;

		// コンテンツの削除
		UIController ctrlUI	= Singleton<GameUIManager>.Instance.Canvas.GetComponent<UIController>();

		List<GameObject> objList = new List<GameObject>();
		// GetComponentInChildren checks the object itself first, so this returns the content
		// layer's own Transform. Iterating over it gives only its direct children.
		var children = ctrlUI.contentLayer.GetComponentInChildren<Transform>() ;
		if( children != null ) {
			foreach( Transform child in children.GetComponentInChildren<Transform>() ) {
				objList.Add(child.gameObject) ;
			}

			var index_ = objList.Count-1 ;
			while( index_ >= 0 ) {
				if( objList[index_] != null )
					MonoBehaviourCustom.Destroy(objList[index_]) ;
				objList[index_]	= null;
				
				yield return 0 ;
				--index_ ;
			}
		}
		objList.Clear() ;

		// 子パネルの削除
		foreach( Transform child in Singleton<GameUIManager>.Instance.Canvas.transform) {
			if(child.gameObject.GetComponent<PopupObjects>() != null) {

				objList.Add(child.gameObject);
			}
		}
		for(int i = objList.Count - 1; i >= 0; i--) {
			if( objList[i] != null )
				MonoBehaviourCustom.Destroy(objList[i]);

			objList[i] = null;
			yield return 0;
		}
		objList.Clear();

		children = null ;
		objList = null ;
		ctrlUI = null ;

		//これ前のシーンまでの削除抜けで消されたローダが残ってしまうので消しておく
		//UI以外のシーンオブジェクトを削除（GOT-6634 対応）
		List<string> rootName = GetRootName();

		// Deactivated objects are skipped by FindObjectsOfType in later lookups. Setting each one
		// inactive also stops it from running while it waits for its frame to be destroyed.
		GameObject[] rootObj = FindRootObject(transform);
		List<GameObject> rootList = new List<GameObject>();
		foreach (GameObject root in rootObj)
		{
			if (rootName.Contains(root.name))
			{
				continue;
			}
			//現バージョンでは現象発生しないけど、Destroyキャンセルに備えておく
			root.SetActive(false);//Destroyされないときのためにローダ類は最低限の処理にしておきたい
			rootList.Add(root);
		}


		yield return null;
		for(int i=(rootList.Count - 1); i >= 0; i--) {
			if( rootList[i] != null )
				MonoBehaviourCustom.Destroy(rootList[i]);
			rootList[i]	= null;
			yield return 0 ;
		}

		yield return null;
	}

	/// <summary>
	/// 残すべきルートオブジェクトをList<string>で返す
	/// </summary>
	/// <returns></returns>
	private List<string> GetRootName()
	{
		// Root objects are matched against these names exactly. Any root object with another name
		// is destroyed on every transition, so a new object meant to persist across scenes has to
		// be listed here.
		List<string> rootName = new List<string>()
		{
			"CriWareErrorHandler",
			"Config",
			"AndroidCallBackObj",
			"GameManager",
			"Atom",
			"Noah",//IAPラッパ
			"CRIAtom",//ローダが登録される
			"CriWareLibraryInitializer",//音
			"CRIWARE",//音
			"Canvas(Clone)",//UI
			"MainThreadDispatcher",//何かしらのマルチスレッド
			"TapController(Clone)",//UI
			"PhotonMono",//通信
			"Main Camera", //シーンに常駐
			"SceneManager",//GDM
			"ComboIAB",//IAPラッパ
			"prime[31]",
            "PlayGames_QueueRunner"//GPGS
		};

		return rootName;
	}

	public GameObject[] FindRootObject(Transform transform)
	{
		// FindObjectsOfType returns only active objects, so only active root objects are
		// collected.
		return Array.FindAll(FindObjectsOfType<GameObject>(), item => item.transform.parent == null);
	}



	/// <summary>
	/// キャンバス内のGameObjectを削除する
	/// インスタンス化されたパネルが残るのでこっちを使う
	/// </summary>
	/// <param name="isBackButtonDelete">If set to <c>true</c> is back button delete.</param>
	public void DeleteSceneObjInCanvas(bool isBackButtonDelete = false) {

		// Runs synchronously in one frame. It deletes the direct children of Canvas(Clone) except
		// ContentsLayer and GlobalMenu. If a ChatMain(Clone) is found anywhere under the canvas,
		// the other camera is turned back on. Resources.UnloadUnusedAssets runs at the end.
		List<GameObject> deleteList = new List<GameObject>();

		var children = Singleton<GameUIManager>.Instance.Canvas.GetComponentsInChildren<Transform>() ;
		foreach( Transform c in children ) {
			if( c != null && c.name != "ContentsLayer" && c.name != "GlobalMenu"  && c.name != "Canvas(Clone)" && c.parent != null && c.parent.name == "Canvas(Clone)" ) {
				deleteList.Add( c.gameObject ) ;
			}

			if( c.name == "ChatMain(Clone)" ) {
				SingletonMonoBehaviour<HeaderChatController>.Instance.EnableOtherCamera() ;
			}

		}
		for( int index = 0  ;index < deleteList.Count  ;++ index ) {
			// ローディングを除外
			if( isBackButtonDelete && deleteList[index].name != "LoadingSmall(Clone)" ) {
				// One back-button event is removed for each deleted object except the small
				// loading window, so the back stack stays in step with the panels removed.
				Singleton<BackButtonManager>.Instance.DeleteLastEvent();
			}

			MonoBehaviourCustom.Destroy( deleteList[index] );
			deleteList[index] = null ;
		}

		deleteList.Clear() ;

		Resources.UnloadUnusedAssets ();
	}



	// Disconnection Photon
	public IEnumerator DisconnectPhoton()
	{

		// Polls every frame until the state is no longer Connected, so callers can yield on it and
		// continue once the disconnect has finished.
		PhotonNetwork.Disconnect ();
		while (PhotonNetwork.connectionState == ConnectionState.Connected)
		{
			yield return 0;
		}
	}

	/// <summary>
	/// ヘッダー名を変更する
	/// </summary>

	public void ChangeHeaderName(HEADER_NAME type) {
		// Does nothing until SetSceneNameText has provided a label.
		if (text != null) {
			text.text = SceneNameExt.GetHeaderName(type);
			}
		}

	/// <summary>
	/// ヘッダー名を取得する
	/// </summary>
	/// <returns>The header name.</returns>
	public string GetHeaderName (){
		return text.text;
	}

	/// <summary>
	/// Returns the value that was assigned, the same as the text now shown.
	/// </summary>
	public string SetHeaderName(string name){
		return text.text = name;
	}

	/// <summary>
	/// イベントシステムを切り替える
	/// </summary>
	/// <param name="flag">If set to <c>true</c> flag.</param>
	public void SetEventSystemEneble(bool flag) {
		// Does nothing when there is no current EventSystem. Otherwise it turns every input module
		// on or off and refreshes the module list. Disabling ends with the EventSystem component
		// switched off and on again, so it finishes enabled and only the modules stay off.
		EventSystem es = EventSystem.current;

		List<BaseInputModule> bim = new List<BaseInputModule>();

		if (flag) {
			if (es != null) {
				es.gameObject.GetComponents<BaseInputModule>(bim);
				foreach (BaseInputModule b in bim) {
					b.enabled = true;
				}

				es.UpdateModules();
			}
		} else {
			if (es != null) {
				es.gameObject.GetComponents<BaseInputModule>(bim);
				foreach (BaseInputModule b in bim) {
					b.enabled = false;
				}


				EventSystem.current.UpdateModules();
				EventSystem.current.enabled = false;
				es.enabled = true;
			}
		}
	}
}
