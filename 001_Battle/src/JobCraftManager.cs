/*
 * Starts the job-craft scene in steps. It waits for the game manager and any scene change, loads
 * the background, then starts JobcraftInitConnect with Init as the callback. Init checks the
 * tutorial flag and has the board maker build the board. The board maker's callback creates the
 * scene UI, which starts the tutorial script when one is due. IsStarted on the data manager is set
 * only at the end of this chain.
 */
using UnityEngine;
using System.Collections;

public class JobcraftManager : MonoBehaviourCustom
{
	public bool isStart=false;

	JobcraftConnectController ctrlConnect;
	JobcraftBoardMaker boardMaker;

	public bool isUIDebug = false;//>>デバッグ用フラグ

	IEnumerator Start ()
	{
		// make game manager
		while (isUIDebug) {
			yield return 0;
		}

		// When isStart is set, the game manager's debug start runs first.
		if (isStart) {
			yield return StartCoroutine(GMSingleton<GameManager>.Instance.DebugStart());
		}

		GMSingleton<GameManager>.Instantiate ();
		while (!GMSingleton<GameManager>.Instance.IsStarted) {
			yield return 0;
		}

		while (Singleton<GameSceneManager>.Instance.isChanging) {
			yield return 0;
		}

		//----JobCraft固有処理開始


		//----asset loader

		yield return StartCoroutine(SingletonMonoBehaviour<JobcraftAssetLoader>.Instance.LoadBGCoroutine());

		// Swiping is allowed before the board data is loaded.
		SingletonMonoBehaviour<JobcraftDataManager>.Instance.isCanSwipe = true;//スワイプ可能に

		//----ジョブクラフト全体を動かすコントローラー
		ctrlConnect= this.gameObject.GetComponent<JobcraftConnectController> ();
		StartCoroutine (ctrlConnect.JobcraftInitConnect (Init));

		//----ここからはInit待ち:待ち処理
		var fadeTrans = Singleton<GameUIManager>.Instance.Canvas.transform.Find("SceneFade(Clone)");
		while(fadeTrans != null){
			yield return 0;
		}

		Singleton<BackButtonManager>.Instance.SetEvent (this, ChangeSceneToMypage);//アンドロイド戻る用
	}

	void Init(){

		// Runs before JobcraftInitConnect checks isTutorial, so during the tutorial the back
		// button stays disabled.
		CheckTutoFlg ();

		Singleton<GameDataManager>.Instance.jobcraftData.SetBalloonFlg (false); // ふきだし非表示

		boardMaker = SingletonMonoBehaviour<JobcraftObject>.Instance.Controller.GetComponent<JobcraftBoardMaker> ();

		// Everything in this callback waits until the board maker has finished.
		boardMaker.Init (()=>{

			MakeSceneUI ();//サーバー用意できてから描画

			Singleton<GameSceneManager>.Instance.PlayIOAnim(true);//Jobcraftにアニメーションを追加する場合は
			//falseにして好きなタイミングでアニメーションする
			Singleton<BackButtonManager>.Instance.UIBackButtonOnOff(true);

			SingletonMonoBehaviour<JobcraftDataManager>.Instance.IsStarted = true;//Update起動
		});
	}
		void CheckTutoFlg(){
			if (Singleton<UserDataController>.Instance.isJobcraftTuto) {//jc_tutorial
				SingletonMonoBehaviour<JobcraftDataManager>.Instance.tutoData.isTutorial = true;
				Singleton<GameUIManager>.Instance.IsButtonOn = false;
				Singleton<BackButtonManager>.Instance.SetEneble (false);
			}
		}
	void MakeSceneUI(){//ボードのひな形をつくるよ
		//----sceneObj
		//>>ジョブクラフトオブジェクトからボードのひな形を取得
		var tmpObj = (GameObject)Instantiate (SingletonMonoBehaviour<JobcraftObject>.Instance.scenePref);//ボードのひな形
		tmpObj.transform.SetParent (Singleton<GameUIManager>.Instance.Canvas.GetComponent<UIController> ().contentLayer.transform);
		Singleton<GameUIManager>.Instance.InitRectTransform (tmpObj, Vector3.one);
		// ChangeBoardSwipe.Start reads this root to find its JCButtonController.
		SingletonMonoBehaviour<JobcraftObject>.Instance.SceneObjRoot = tmpObj;//取得したボードのひな形(オブジェクト)を待避

		StartCoroutine (TutorialStart ());
	}
		IEnumerator TutorialStart(){
			if (!SingletonMonoBehaviour<JobcraftDataManager>.Instance.tutoData.isTutorial) {
				yield break;
			}
			Singleton<BackButtonManager>.Instance.SetEneble (false);
			SingletonMonoBehaviour<GlobalMenuController>.Instance.uiBackButton.interactable = false;//グローバルメイン

			Singleton<GameUIManager>.Instance.ctrlPopup.MakeTutoAlert ("ジョブクラフトについて");

			// Each prompt first waits for the button to be released, then for a new press, so the
			// tap that raised the prompt does not close it.
			while(Input.GetMouseButton (0)){
				yield return 0;
			}
			while (!Input.GetMouseButtonDown (0)) {
				// Re-applied every frame while the alert is shown, which keeps the global menu and
				// back button off.
				SingletonMonoBehaviour<GlobalMenuController>.Instance.SetButtonInteractable (false);//グローバルメイン
				Singleton<BackButtonManager>.Instance.SetEneble (false);
				yield return 0;
			}
			Singleton<GameUIManager>.Instance.ctrlPopup.DeleteTutoAlert ();

			// The tutorial step advances once for each dismissed prompt.
			SingletonMonoBehaviour<JobcraftDataManager>.Instance.tutoData.Next ();
			SingletonMonoBehaviour<GlobalMenuController>.Instance.SetButtonInteractable (false);//グローバルメイン
			Singleton<GameUIManager>.Instance.ctrlPopup.MakeTutoWindow ("【ジョブクラフト】", 
				"ジョブクラフトではJPを使ってスタミナの最大値UPや\n各ジョブの強化ができます。",
				new Vector3(0,-200,0));
			
			while(Input.GetMouseButton (0)){
				yield return 0;
			}
			while (!Input.GetMouseButtonDown (0)) {
				yield return 0;
			}
			Singleton<GameUIManager>.Instance.ctrlPopup.DeleteTutoWindow ();
			// Short pause before the arrow and the icon-selection window appear.
			yield return new WaitForSeconds (0.3f);

			SingletonMonoBehaviour<JobcraftDataManager>.Instance.tutoData.Next ();

			Singleton<GameUIManager>.Instance.ctrlPopup.MakeTutoArrow (new Vector3(0,100,0));
			Singleton<GameUIManager>.Instance.ctrlPopup.MakeTutoWindow ("【アイコン選択】", 
				"光っている部分をタップしてみましょう。\n今回はJPを消費しません。",
				new Vector3(0,-200,0),true);
		}
	void ChangeSceneToMypage(){
		Singleton<GameSceneManager>.Instance.ChangeScene (SCENE_NAME.Mypage);
	}
}
