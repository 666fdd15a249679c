/*
 * Keeps one persistent object that fixes the screen orientation and sleep mode, then a frame later
 * fetches the other manager singletons, initialises them with the "Data" and "UIController" child
 * objects, and sets IsStarted. Coroutines drive the startup network flow. DebugStart waits for
 * IsStarted, resolves server paths, logs in, imports master data and fetches user data. Login and
 * CheckFlg check the version, bind sound, fetch user data, configure the push plugin and then
 * route to a return popup or Mypage. Several cache-clear coroutines delete different sets of local
 * data. Update restarts a long timed cycle of ComboComposite calls whenever the previous cycle has
 * ended.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using UnityEngine;
using UniRx;
using Adventure;

public class GameManager : GMSingleton<GameManager>
{
	/// <summary>
	/// Relative path appended to GetServerProgramPath(); both DebugStart and CheckFlg use it to
	/// fetch user data.
	/// </summary>
	private const string getUserDataUrl = "api/user/getdata";

	/// <summary>
	/// Becomes true only after GameDataSet has finished inside Start; DebugStart polls it before
	/// doing anything.
	/// </summary>
	public bool IsStarted { get; private set; }

	public GameSceneManager GameScene { get; private set; }
	public GameDataManager GameData { get; private set; }
	public GameUIManager GameUI { get; private set; }
	public GameMasterManager GameMaster { get; private set; }
	public NetworkManager Network { get; private set; }
	public TutorialManager Tutorial { get; private set; }
	public AssetIconLoader IconLoader { get; private set; }
	public BackButtonManager BackButton { get; private set; }
	public Config Config { get; private set; }
	public CriSoundManager CriGameSound { get; private set; }

	/// <summary>
	/// If these are not assigned in the inspector, GameDataSet looks up children named "Data" and
	/// "UIController".
	/// </summary>
	[SerializeField] GameObject GameDataObj;
	[SerializeField] GameObject GameUIControllerObj;

	/// <summary>
	/// When left unassigned, GameDataSet falls back to a scene object named "Atom".
	/// </summary>
	public GameObject Atom;

	public bool isRunningCharge = false;
	public bool isBigLoad = false;

	/// <summary>
	/// CheckFlg uses the dev triple when Config.isPnoteDev is true and the prod triple otherwise.
	/// </summary>
	private string pnoteDevAppId = "YOUR_PNOTE_DEV_APP_ID";
	private string pnoteDevSenderId = "YOUR_PNOTE_DEV_SENDER_ID";
	private string pnoteDevSecretKey = "YOUR_PNOTE_DEV_SECRET_KEY";
	private string pnoteProdAppId = "YOUR_PNOTE_PROD_APP_ID";
	private string pnoteProdSenderId = "YOUR_PNOTE_PROD_SENDER_ID";
	private string pnoteProdSecretKey = "YOUR_PNOTE_PROD_SECRET_KEY";

	void Awake()
	{
		//シーン移動等でリセットされないように
		DontDestroyOnLoad( gameObject );

	}

	/// <summary>
	/// Orientation and sleep are applied at once, but yield return 0 delays GameDataSet by one
	/// frame, so IsStarted stays false at least until the second frame.
	/// </summary>
	IEnumerator Start()
	{
		SetScreenRot();
		SetEnableSleep();
        yield return 0;
		GameDataSet();

		IsStarted = true;

	}

	/// <summary>
	/// If a fallback lookup finds nothing, the chained .gameObject access throws, and Start never
	/// reaches the line that sets IsStarted.
	/// </summary>
	private void GameDataSet()
	{
		if( this.Atom == null )
		{
			this.Atom = GameObject.Find( "Atom" ).gameObject;
		}

		if( GameDataObj == null )
		{
			GameDataObj = gameObject.transform.FindChild( "Data" ).gameObject;
		}

		if( GameUIControllerObj == null )
		{
			GameUIControllerObj = gameObject.transform.FindChild( "UIController" ).gameObject;
		}

		Application.targetFrameRate = 30;

      



      // Caches the singletons first, because the Init calls below go through these properties.
      GameScene = GameSceneManager.Instance;
		GameData = GameDataManager.Instance;
		GameUI = GameUIManager.Instance;
		GameMaster = GameMasterManager.Instance;
		CriGameSound = CriSoundManager.Instance;
		Tutorial = TutorialManager.Instance;
		Network = NetworkManager.Instance;
		IconLoader = GetComponent<AssetIconLoader>();

		Config = Config.Instance;

		// GameScene and GameData receive the same "Data" object, while GameUI receives
		// "UIController".
		GameScene.Init( GameDataObj );
		GameData.Init( GameDataObj );
		GameUI.Init( GameUIControllerObj );
		GameMaster.Init();
		CriGameSound.Init();
	}

	public IEnumerator DebugStart()
	{
		//初期化待ち
		while( !IsStarted )
		{
			yield return 0;
		}

		// The URL is the development server path, then "api/check/app?appv=", then the app
		// version.
		string url = Singleton<GameDataManager>.Instance.GetDevelopmentServerPath() + "api/check/app?appv=" + Singleton<GameDataManager>.Instance.appData.GetVersion();

		using( NetworkManager.NetworkResponse nr = Singleton<NetworkManager>.Instance.Download( url, true, false ) )
		{
			while( !nr.IsDone )
			{
				yield return 0;
			}

			// Applies outside production only, and only when a server number was saved earlier.
			// For example, a saved 1 and a response data.mode of 2 run DevelopmentCacheClear to
			// completion before the server paths are stored.
			if(!Singleton<Config>.Instance.ProductionEnvironment && PlayerPrefs.HasKey("LastServerNum"))
            {
                if (PlayerPrefs.GetInt("LastServerNum") != nr.JsonData["data"]["mode"].ToInt32() )
                {
                    // サーバ変わったらセーブデータ消そう
                    yield return StartCoroutine(GMSingleton<GameManager>.Instance.DevelopmentCacheClear());
                }
            }

			// Runs before the login request, which builds its URL from GetServerProgramPath.
			Singleton<GameDataManager>.Instance.SetServerPath( nr.JsonData );
		}

		using( NetworkManager.NetworkResponse nr = Singleton<NetworkManager>.Instance.Download( Singleton<GameDataManager>.Instance.GetServerProgramPath() + "api/user/login", null, true, false, null ) )
		{
			while( !nr.IsDone )
			{
				yield return 0;
			}
		}

		yield return StartCoroutine( Singleton<GameMasterManager>.Instance.DebugMasterImport() );

        // Master import is followed by a wait on CacheManager.IsDone before user data is
        // requested.
        while( !CacheManager.IsDone )
        {
            yield return 0;
        }

        // The "flag"="1" query is sent only on this path; CheckFlg sends null parameters.
        var QueryParams = new Dictionary<string, string>();
		QueryParams.Add( "flag", "1" );

		using( NetworkManager.NetworkResponse nr = Network.Download( GameData.GetServerProgramPath() + getUserDataUrl, QueryParams, true, true ) )
		{
			while( !nr.IsDone )
			{
				yield return 0;
			}
		}
		// The header is initialised only after the user data request has completed.
		SingletonMonoBehaviour<HeaderController>.Instance.Init();
	}

	/// <summary>
	/// Fire-and-forget entry point; the caller cannot wait for the login to finish.
	/// </summary>
	public void TakeOverLogin()
	{
		StartCoroutine( Login() );
	}

	public IEnumerator Login()
	{
		yield return 0;

		GameUI.ctrlLoading.MakeSmallLoadingWindow( LoadingController.LoadType.Connect );

		// The key is the login id joined with "CheckTitleFirstLogin", so a login id of "42" stores
		// "42CheckTitleFirstLogin" = 1.
		PlayerPrefs.SetInt( GameData.GetLoginId() + "CheckTitleFirstLogin", 1 );

		yield return StartCoroutine( GameMaster.CheckVersion() );
	}

	/// <summary>
	/// Swaps the current loading window for a small connect window, waits for BindSound, then
	/// fetches user data before doing the steps below.
	/// </summary>
	public IEnumerator CheckFlg()
	{
		GameUI.ctrlLoading.DestroyLoadingWindow();
		GameUI.ctrlLoading.MakeSmallLoadingWindow( LoadingController.LoadType.Connect );
		yield return StartCoroutine( GameMaster.BindSound() );


		using( NetworkManager.NetworkResponse nr = Network.Download( GameData.GetServerProgramPath() + getUserDataUrl, null, true, true, null ) )
		{
			while( !nr.IsDone )
			{
				yield return 0;
			}

			// Runs after the user data response, so the GUID comes from the newly loaded user Id.
			PnotePlugin.Pnote.Instance.SetGUID( Singleton<UserDataController>.Instance.Id.ToString() );

			if( NoahUnity.Noah.Instance.GetNoahID() != null )
			{
				PnotePlugin.Pnote.Instance.SetNoahID( NoahUnity.Noah.Instance.GetNoahID() );
			}
			// The credentials must be assigned before Initaillize and RegistDevice, which are
			// called next.
			if (Singleton<Config>.Instance.isPnoteDev) {
				PnotePlugin.Pnote.Instance.app_id = this.pnoteDevAppId;
				PnotePlugin.Pnote.Instance.secret_key = this.pnoteDevSecretKey;
				PnotePlugin.Pnote.Instance.sender_id = this.pnoteDevSenderId;
			} else {
				PnotePlugin.Pnote.Instance.app_id = this.pnoteProdAppId;
				PnotePlugin.Pnote.Instance.secret_key = this.pnoteProdSecretKey;
				PnotePlugin.Pnote.Instance.sender_id = this.pnoteProdSenderId;
			}
			PnotePlugin.Pnote.Instance.Initaillize();
			PnotePlugin.Pnote.Instance.RegistDevice();

			// An exception from Noah SetGUID is swallowed, so the ComboNoahHandler on the "Noah"
			// object still receives the GUID.
			if( Singleton<Config>.Instance.UseNoah )
			{
				try
				{
					NoahUnity.Noah.Instance.SetGUID(Singleton<UserDataController>.Instance.Id.ToString(), null);
				}
				catch (System.Exception e)
				{
					
				}
				GameObject.Find("Noah").GetComponent<ComboNoahHandler>().SetGuid( Singleton<UserDataController>.Instance.Id.ToString() );

			}

			// Routing priority: a pending tutorial ends here without a scene change, then the
			// adventure return popup, then the battle return popup (a last multi room or a solo
			// return), and otherwise Mypage.
			if( Tutorial.CheckTutorialFlg() )
			{
				yield break;
			}

            if ( AdventureReturnController.Instance.GetData() )
            {
                Singleton<GameUIManager>.Instance.ctrlPopup.MakeAdvReturnPopup(  );

                yield break;
            }
            else
			if( (PhotonSingleton<ReturnMultiBattleManager>.Instance.ExistsLastRoom() || Singleton<Battle.ReturnSoloBattleManager>.Instance.IsReturnBattle()) )
			{

				Singleton<GameUIManager>.Instance.ctrlPopup.MakeBattleReturnPopup(  );
				yield break;
			}
			else
			{
				Singleton<GameSceneManager>.Instance.ChangeScene( SCENE_NAME.Mypage );
			}
		}
    }



	/// <summary>
	/// Removes the first master-download marker, shows the popup with OK disabled, and clears the
	/// Unity and network caches. It then enables OK and updates the text before deleting sounds,
	/// movies, asset bundles, JSON and storage, and finally resets the local version data.
	/// </summary>
	public IEnumerator TitleCacheClear()
	{
		if( PlayerPrefs.HasKey( "FirstDownLoadMasterVer" ) ) PlayerPrefs.DeleteKey( "FirstDownLoadMasterVer" );
		GameObject obj = MakeCachClearingPopup();
		PopupObjects com = obj.GetComponent<PopupObjects>();
		Animator anim = null;
		// The "Root" Animator is captured for the back-button handler, which plays the close
		// animation before the popup is destroyed.
		Transform[] children = obj.GetComponentsInChildren<Transform>();
		foreach (Transform child in children)
		{
			if (child.name == "Root")
			{
				anim = child.GetComponent<Animator>();
				break;
			}
		}


		// The clear starts half a second after the popup is created.
		yield return new WaitForSeconds( 0.5f );
		Caching.CleanCache();
		yield return StartCoroutine( Singleton<NetworkManager>.Instance.ClearCache() );
		com.positiveBtn.interactable = true;
		com.detailText.text = "キャッシュのクリアが完了しました。";
		// The back button follows the same close path as the OK button but invokes no callback.
		BackButtonManager.Instance.SetEvent(com, () =>
		{
			GameUIManager.Instance.ctrlPopup.DeletePopupAfterAnim( anim, () =>
			{
				MonoBehaviourCustom.Destroy( obj );
				obj = null;

				GameDataManager.Instance.isConnect = false;
			} );
		}, SE_NAME.OK_SMALL);

		Singleton<CriInstallManager>.Instance.DeleteAllSoundFile();
		Singleton<CriInstallManager>.Instance.DeleteAllMovieFile();
		Singleton<AssetBundleManager>.Instance.DeleteAllAssetBundle();
		GameData.DeleteLocalJsonData();
		GameMaster.StorageClear();
		// Only this overload resets the local version data.
		Singleton<GameMasterManager>.Instance.SetLocalVersionData();
	}
	/// <summary>
	/// Same clear as the overload above, except that the callback runs when OK closes the popup,
	/// the file deletions finish before OK is enabled, and version data is not reset.
	/// </summary>
	public IEnumerator TitleCacheClear(UnityEngine.Events.UnityAction callback)
	{
		if (PlayerPrefs.HasKey("FirstDownLoadMasterVer")) PlayerPrefs.DeleteKey("FirstDownLoadMasterVer");
		GameObject obj = MakeCachClearingPopup(callback);
		PopupObjects com = obj.GetComponent<PopupObjects>();
		Animator anim = null;
		Transform[] children = obj.GetComponentsInChildren<Transform>();
		foreach (Transform child in children)
		{
			if (child.name == "Root")
			{
				anim = child.GetComponent<Animator>();
				break;
			}
		}
		yield return new WaitForSeconds(0.5f);
		Caching.CleanCache();
		yield return StartCoroutine(Singleton<NetworkManager>.Instance.ClearCache());
		Singleton<CriInstallManager>.Instance.DeleteAllSoundFile();
		Singleton<CriInstallManager>.Instance.DeleteAllMovieFile();
		Singleton<AssetBundleManager>.Instance.DeleteAllAssetBundle();
		GameData.DeleteLocalJsonData();
		GameMaster.StorageClear();
		com.positiveBtn.interactable = true;
		com.detailText.text = "キャッシュのクリアが完了しました。";
		BackButtonManager.Instance.SetEvent(com, () =>
		{
			GameUIManager.Instance.ctrlPopup.DeletePopupAfterAnim(anim, () =>
			{
				MonoBehaviourCustom.Destroy(obj);
				obj = null;

				GameDataManager.Instance.isConnect = false;
			});
		}, SE_NAME.OK_SMALL);
	}

	/// <summary>
	/// Builds the clearing popup with its OK button disabled and labelled "OK". First() limits the
	/// button to one click, which plays the Root close animation, invokes the callback if there is
	/// one, destroys the popup and resets isConnect.
	/// </summary>
	GameObject MakeCachClearingPopup( UnityEngine.Events.UnityAction callback = null)
	{
		GameObject obj = GameUIManager.Instance.ctrlPopup.MakeCacheClearingPopup("確認", "キャッシュのクリアを実行中です。\nしばらくお待ちください。", null, true);
		PopupObjects com = obj.GetComponent<PopupObjects>();
		Animator anim = null;
		Transform[] children = obj.GetComponentsInChildren<Transform>();
		foreach (Transform child in children)
		{
			if (child.name == "Root")
			{
				anim = child.GetComponent<Animator>();
				break;
			}
		}
		UnityEngine.UI.Button okBtn = com.positiveBtn;
		okBtn.interactable = false;
		okBtn.transform.FindChild("Text").GetComponent<UnityEngine.UI.Text>().text = "OK";
		if ( okBtn != null )
		{
			okBtn.OnClickAsObservable().First().Subscribe( _ =>
			{
				GameUIManager.Instance.ctrlPopup.DeletePopupAfterAnim( anim, () => { if (callback != null) { callback.Invoke(); }MonoBehaviourCustom.Destroy( obj ); obj = null; GameDataManager.Instance.isConnect = false; } );
			} );
		}
		return obj;
	}

    /// <summary>
    /// Lighter clear that touches only the master-download marker, the local JSON and master
    /// storage.
    /// </summary>
    public void DeleteJsonData()
    {
        if (PlayerPrefs.HasKey("FirstDownLoadMasterVer")) PlayerPrefs.DeleteKey("FirstDownLoadMasterVer");
        GameData.DeleteLocalJsonData();
        GameMaster.StorageClear();
    }

	/// <summary>
	/// DebugStart calls this when the server mode changes. Unlike the title clears, it also deletes
	/// trial-ROM JSON and leaves Unity Caching and asset bundles alone.
	/// </summary>
	public IEnumerator DevelopmentCacheClear()
	{
		yield return StartCoroutine( Singleton<NetworkManager>.Instance.ClearCache() );
		Singleton<CriInstallManager>.Instance.DeleteAllSoundFile();
		Singleton<CriInstallManager>.Instance.DeleteAllMovieFile();
		GameData.DeleteLocalJsonData();
		GameData.DeleteLocalTrialRomJsonData();
		GameMaster.StorageClear();
	}

	/// <summary>
	/// Clears the Unity and network caches, then waits for WarmupShader.
	/// </summary>
	public IEnumerator CacheClear()
	{
		Caching.CleanCache();
		yield return StartCoroutine( Singleton<NetworkManager>.Instance.ClearCache() );
		yield return StartCoroutine( Singleton<GameMasterManager>.Instance.WarmupShader() );
	}

	//初回起動時のみキャッシュおよびMasterデータの削除
	public IEnumerator FirstStartingCacheClear()
	{
		// GetInt returns -1 when the key is absent. The key is set only after TitleCacheClear
		// completes, so an interrupted first clear runs again at the next launch.
		const string key = "FirstStarting";
		int firstStarting = PlayerPrefs.GetInt( key, -1 );
		if( firstStarting < 0 )
		{
			yield return StartCoroutine( TitleCacheClear() );
			PlayerPrefs.SetInt( key, 1 );
		}
	}

	//スクリーンの回転
	void SetScreenRot()
	{
		// Auto-rotation is limited to the two landscape orientations.
		Screen.orientation = ScreenOrientation.AutoRotation;
		Screen.autorotateToPortrait = false;
		Screen.autorotateToPortraitUpsideDown = false;
		Screen.autorotateToLandscapeLeft = true;
		Screen.autorotateToLandscapeRight = true;
	}

	void SetEnableSleep()
	{
		// Keeps the screen from dimming or sleeping while the app runs.
		Screen.sleepTimeout = SleepTimeout.NeverSleep;
	}

    /// <summary>
    /// Guard flag that lets only one cycle run at a time. The coroutine sets it true immediately
    /// and clears it only at the very end.
    /// </summary>
    bool isComboComposite = false;
    void Update()
    {
        if(isComboComposite == false){
            StartCoroutine(ComboCompositeCoroutine());
        }
    }
    /// <summary>
    /// One cycle waits 1 s, then makes 22 ComboComposite calls with 0.5 s between them, then waits
    /// 50 s, for a total of 1 + 21×0.5 + 50 = 61.5 s before Update can start the next cycle.
    /// </summary>
    IEnumerator ComboCompositeCoroutine(){
        isComboComposite = true;
        yield return new WaitForSeconds(1);
        ComboComposite.ComboComposite.FuncDebuggerDetection1();
        yield return new WaitForSeconds(0.5f);
        ComboComposite.ComboComposite.FuncDebuggerDetection2();
        yield return new WaitForSeconds(0.5f);
        ComboComposite.ComboComposite.FuncDebuggerDetection3();
        yield return new WaitForSeconds(0.5f);
        ComboComposite.ComboComposite.CheckSumGetCompositeWrapper();
        yield return new WaitForSeconds(0.5f);
        ComboComposite.ComboComposite.CheckSumGetComposite();
        yield return new WaitForSeconds(0.5f);
        ComboComposite.ComboComposite.CheckSumBitcode();
        yield return new WaitForSeconds(0.5f);
        ComboComposite.ComboComposite.DetectHook();
        yield return new WaitForSeconds(0.5f);
        ComboComposite.ComboComposite.DetectUnfairDevice1();
        yield return new WaitForSeconds(0.5f);
        ComboComposite.ComboComposite.DetectUnfairDevice2();
        yield return new WaitForSeconds(0.5f);
        ComboComposite.ComboComposite.DetectUnfairDevice3();
        yield return new WaitForSeconds(0.5f);
        ComboComposite.ComboComposite.Invocation21();
        yield return new WaitForSeconds(0.5f);
        ComboComposite.ComboComposite.Invocation22();
        yield return new WaitForSeconds(0.5f);
        ComboComposite.ComboComposite.Invocation23();
        yield return new WaitForSeconds(0.5f);
        ComboComposite.ComboComposite.Invocation24();
        yield return new WaitForSeconds(0.5f);
        ComboComposite.ComboComposite.Invocation25();
        yield return new WaitForSeconds(0.5f);
        ComboComposite.ComboComposite.Invocation26();
        yield return new WaitForSeconds(0.5f);
        ComboComposite.ComboComposite.Invocation27();
        yield return new WaitForSeconds(0.5f);
        ComboComposite.ComboComposite.Invocation28();
        yield return new WaitForSeconds(0.5f);
        ComboComposite.ComboComposite.Invocation31();
        yield return new WaitForSeconds(0.5f);
        ComboComposite.ComboComposite.Invocation32();
        yield return new WaitForSeconds(0.5f);
        ComboComposite.ComboComposite.Invocation33();
        yield return new WaitForSeconds(0.5f);
        ComboComposite.ComboComposite.Invocation41();
        yield return new WaitForSeconds(50f);
        isComboComposite = false;
    }
}
