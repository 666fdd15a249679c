/*
 * Prepares the adventure (story) scene when it starts. It instantiates the controller prefab under
 * this object and passes the scene's canvases, camera, parent objects and buttons to the
 * AdventureController singleton. From event and past-story flags and a per-user saved scenario
 * type, it decides whether to send an adventure status to the server first, and waits for that
 * request to finish. It then hides the UI canvas, shows a loading window, resets the controller's
 * flags and starts its main adventure coroutine.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Photon;
using UnityEngine.Events;
using UnityEngine.UI;
using eventSystems = UnityEngine.EventSystems;
using photonHashtable = ExitGames.Client.Photon.Hashtable;

/// <summary>
/// 冒険パートの管理クラス
/// </summary>
public class AdventureManager : Singleton<AdventureManager>
{
	/// <summary>コントローラーのプリハブ</summary>
	public GameObject ControllerPre;

	/// <summary>UIのキャンバス</summary>
	public GameObject UICanvas;
	
	/// <summary>UIのエフェクト用キャンバス</summary>
	public GameObject UIEffectCanvas;

	/// <summary>ミニキャラ管理用</summary>
	public GameObject UIMiniCharaManager;
	
	/// <summary>アドベンチャーのコンテンツ</summary>
	public GameObject AdventureContent;

	/// <summary>UI用のスクリーン</summary>
	public GameObject UIScreen;

	/// <summary>メインカメラ</summary>
	public Camera MainCamera;

	/// <summary>キャラの親</summary>
	public GameObject CharaParent;

	/// <summary>敵キャラの親</summary>
	public GameObject EnemyCharaParent;

	/// <summary>キャラの画像のコンテンツ</summary>
	public GameObject CharaImageContent;

	/// <summary>会話フキダシのコンテンツ</summary>
	public GameObject ConversationContent;

	/// <summary>タップ</summary>
	public Button Tap;

	/// <summary>スキップ</summary>
	public Button Skip;

	/// <summary>早送り</summary>
	public Button FastForward;

	/// <summary>オンリーオブジェクトのコントローラー</summary>
	public AdventureOnlyObjectController ctrlOnlyObject;

	/// <summary>
	/// 初期化
	/// </summary>
	/// <returns>コルーチン</returns>
	IEnumerator Start()
	{
		// Falls back to a component on this same GameObject when none was assigned in the
		// inspector.
		if (ctrlOnlyObject == null)
		{
			ctrlOnlyObject = GetComponent<AdventureOnlyObjectController>();
		}

		// コントローラーのインスタンス化
		GameObject Ctrlobj = Instantiate(ControllerPre);
		// SetParent keeps the world transform by default, so the local position and scale are
		// reset after it to put the controller at this object's origin at unit scale.
		Ctrlobj.transform.SetParent(transform);
		Ctrlobj.transform.localPosition = Vector3.zero;
		Ctrlobj.transform.localScale    = Vector3.one;

		// コントローラーのオブジェクトの初期化
		Singleton<AdventureController>.Instance.ctrlObj.UICanvas = UICanvas;
		// These references are all set before the button Init call and before MainAdventure starts
		// at the end of Start.
		Singleton<AdventureController>.Instance.ctrlObj.UIEffectCanvas = UIEffectCanvas;
		Singleton<AdventureController>.Instance.ctrlObj.UIMiniCharaManager = UIMiniCharaManager;
		Singleton<AdventureController>.Instance.ctrlObj.AdventureContent = AdventureContent;
		Singleton<AdventureController>.Instance.ctrlObj.UIScreen = UIScreen;
		Singleton<AdventureController>.Instance.ctrlObj.DynamicCamera = MainCamera;
		Singleton<AdventureController>.Instance.ctrlObj.CharaParent = CharaParent;
		Singleton<AdventureController>.Instance.ctrlObj.EnemyCharaParent = EnemyCharaParent;
		Singleton<AdventureController>.Instance.ctrlObj.CharaImageContent = CharaImageContent;
		Singleton<AdventureController>.Instance.ctrlObj.ConversationContent = ConversationContent;

		//コントローラーのボタンの初期化
		Singleton<AdventureController>.Instance.ctrlButton.TapButton = Tap;
		Singleton<AdventureController>.Instance.ctrlButton.SkipButton = Skip;
		Singleton<AdventureController>.Instance.ctrlButton.FastForwardButton = FastForward;
		// Init is called only after all three buttons have been assigned.
		Singleton<AdventureController>.Instance.ctrlButton.Init();

		// The key is the user's Id string plus "ScenarioType", so each user has a separate value;
		// a missing key gives 0.
		int saveId = (PlayerPrefs.HasKey(Singleton<UserDataController>.Instance.Id.ToString() + "ScenarioType"))
			? PlayerPrefs.GetInt(Singleton<UserDataController>.Instance.Id.ToString() + "ScenarioType")
			: 0;
		
		// The status request is needed when an event story is flagged, when a past story is
		// flagged with a nonzero type, or when the saved type is anything other than 0 or 1. For
		// example, with no flags and saveId 2, the branch runs and uses the saved ScenarioId.
		if (Singleton<GameDataManager>.Instance.EventStoryData.isPastStory ||
		    (Singleton<GameDataManager>.Instance.PastStoryData.isPastStory &&
		     Singleton<GameDataManager>.Instance.PastStoryType != 0) || (!(saveId == 0 || saveId == 1)))
		{
			// The id is chosen in priority order: the event story's first id, then the past
			// story's first id, then the saved per-user ScenarioId. Either list must be non-empty
			// when its flag is chosen.
			int id = Singleton<GameDataManager>.Instance.EventStoryData.isPastStory
				? Singleton<GameDataManager>.Instance.EventStoryData.IdsList[0]
				: (Singleton<GameDataManager>.Instance.PastStoryData.isPastStory && Singleton<GameDataManager>.Instance.PastStoryType != 0)?Singleton<GameDataManager>.Instance.PastStoryData.IdsList[0]:PlayerPrefs.GetInt(Singleton<UserDataController>.Instance.Id.ToString() + "ScenarioId");
			
			// The coroutine is started by its name string, so that string must match the method
			// name; the yield makes Start wait until the coroutine finishes.
			yield return StartCoroutine("SetEventDataCoroutine", id);
		}

		// The canvas is hidden through the reference that was handed to the controller above.
		Singleton<AdventureController>.Instance.ctrlObj.UICanvas.SetActive(false);

		//通信用ローディング表示
		Singleton<GameUIManager>.Instance.ctrlLoading.MakeMidlleLoadingWindow();

		// The end flag is cleared before the flags are initialized and the main loop begins.
		Singleton<AdventureController>.Instance.ctrlData.isScenarioEnd = false;
		Singleton<AdventureController>.Instance.AdventureFlagInit();
		StartCoroutine(Singleton<AdventureController>.Instance.MainAdventure());
	}

	/// <summary>
	/// 冒険のステータス設定
	/// </summary>
	/// <param name="id">取得ID</param>
	/// <returns>コルーチン</returns>
	private IEnumerator SetEventDataCoroutine(int id)
	{
		// A connect-type loading window stays open for the duration of the request.
		Singleton<GameUIManager>.Instance.ctrlLoading.MakeSmallLoadingWindow(LoadingController.LoadType.Connect);

		//取得完了かどうかのフラグ
		bool isLoad = false;

		string url = Singleton<GameDataManager>.Instance.GetServerProgramPath() + "api/event/adventure/status/set";

		Dictionary<string, string> param = new Dictionary<string, string>();
		// The server receives the adventure id as "aid" together with the fixed status "1".
		param.Add("aid", id.ToString());
		param.Add("status", "1");

		// The using block disposes of the response when control leaves it, including through the
		// yield break below.
		using(NetworkManager.NetworkResponse response =  Singleton<NetworkManager>.Instance.Download(url, param, true, true, null, true))
		{
			while (!response.IsDone)
			{
				yield return null;
			}

			// When there is an error, the coroutine ends here and Start resumes immediately after.
			if (response.Error != null)
			{
				yield break;
			}

			//取得完了
			isLoad = true;
		}

		//取得終了まで待機
		while (!isLoad)
		{
			yield return 0;
		}

		//ローディング終了
		Singleton<GameUIManager>.Instance.ctrlLoading.DestroyLoadingWindow();
	}
};
