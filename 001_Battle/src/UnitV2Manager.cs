/*
 * Drives the unit screen's startup. Start waits for any scene change and runs the skill-upgrade
 * tutorial check. It then wires the back button to Mypage, shows a loading window, builds the
 * focus layer, controller and main panel, and loads the background. Only once that load reports
 * back does InitCoroutine remove the loading window and pick one of three setups from the user's
 * tutorial progress. EnableButton locks or unlocks the header and footer buttons during tutorials.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;


using UnitV2;


public class UnitV2Manager : Singleton<UnitV2Manager>
{
    /// <summary>
    /// When true, Start first runs GameManager.DebugStart and records UnitV2 as the current scene
    /// name itself.
    /// </summary>
    public bool isStart = false;

    // Use this for initialization
    IEnumerator Start ()
    {
        if(isStart){
            yield return StartCoroutine (GMSingleton<GameManager>.Instance.DebugStart ());
            Singleton<GameSceneManager>.Instance.nowSceneName = SCENE_NAME.UnitV2;
        }

        while (Singleton<GameSceneManager>.Instance.isChanging) yield return null;

        // Yielding the started coroutine holds the rest of the setup until the server check has
        // finished or returned early.
        yield return StartCoroutine("CheckSkillUpGradeTutorialCoroutine");

        Singleton<BackButtonManager>.Instance.UIBackButtonOnOff (true);
        // A back press reuses the main controller's scene change with the footer home button,
        // leading to Mypage.
        Singleton<BackButtonManager>.Instance.SetEvent (this, () => {
            IEnumerator enume = Singleton<UnitMainV2Controller>.Instance.ChangeSceneAction (SingletonMonoBehaviour<FooderController>.Instance.homeButton, SCENE_NAME.Mypage);
            StartCoroutine (enume);
        });

        Singleton<GameUIManager>.Instance.ctrlLoading.MakeSmallLoadingWindow (LoadingController.LoadType.Load);

        Singleton<UnitV2Instance>.Instance.InstanceUnitFocusFront ();
        Singleton<UnitV2Controller>.Instance.Init ();
        Singleton<UnitV2Instance>.Instance.InstanceUnitMain ();
        // InitCoroutine hands UnitV2Object.UnitMain to UnitMainV2Controller, so it is started only
        // from the background callback, after InstanceUnitMain above has created that panel.
        StartCoroutine (Singleton<UnitV2LoadAsset>.Instance.AssetLoadBg(()=>{
            StartCoroutine("InitCoroutine");
        }));
    }

    IEnumerator InitCoroutine()
    {
        // ローディングオブジェクト削除
        Singleton<GameUIManager>.Instance.ctrlLoading.DestroyLoadingWindow ();

        // Tutorial 24 or 25, or tutoArtifact 2 to 4, gets the tutorial canvas and locked buttons
        // once the adventure data has loaded; for example tutoArtifact 2 or Tutorial 24 then falls
        // through to the normal setup in the else branch below.
        if ( Singleton<GameDataManager>.Instance.userData.Tutorial == 24 || Singleton<GameDataManager>.Instance.userData.Tutorial == 25 ||
        	(Singleton<GameDataManager>.Instance.userData.tutoArtifact >= 2 && Singleton<GameDataManager>.Instance.userData.tutoArtifact <= 4)) {
            Singleton<UnitV2Instance> .Instance.InstanceTutorialCanvas ();
            Singleton<TutorialController> .Instance.Init ();

            // アドベンチャーのロード待ち
            while (!Singleton<AdventureController> .Instance.ctrlAdvLoad.LoadComplete) {
                yield return 0;
            }

            EnableButton (false); // ボタンを押せないようにする
        }

        // 強化アイテムのチュートリアル
        if ( Singleton<GameDataManager> .Instance.userData.tutoArtifact == 3 || Singleton<GameDataManager> .Instance.userData.tutoArtifact== 4 ) {
            SingletonMonoBehaviour<GlobalMenuController> .Instance.uiBackButton.interactable = false;

            // InstanceBlackWindow does not track its window, so it is stored here where
            // DestroyBlackWindow can find it.
            Singleton<UnitV2Object>.Instance.BlackWindow = Singleton<UnitV2Instance>.Instance.InstanceBlackWindow ();

            Singleton<UnitMainV2Controller>.Instance.Init (Singleton<UnitV2Object>.Instance.UnitMain);

            Singleton<UnitMainV2Data>.Instance.BgSprite = Singleton<UnitV2Data>.Instance.BackGround.sprite;

            PartyViewControllerV2 PartyView = Singleton<UnitChangeV2Object>.Instance.CurrentPartyObject.GetComponent<PartyViewControllerV2> ();
            // Walks exactly four unit slots, so the current party view must have at least four.
            for ( int i = 0; i < 4; i++ ) {
                PartyView.Unit[i] .SkipArtifactTutorialUnitDetail ();
            }

            Singleton<UnitV2Controller> .Instance.SetUnitEquip ();

           // A loading window is opened again here and is not closed within this method.
           Singleton<GameUIManager>.Instance.ctrlLoading.MakeSmallLoadingWindow (LoadingController.LoadType.Load);
        } else if (Singleton<GameDataManager>.Instance.userData.Tutorial == 25) {
            Singleton<UnitV2Object>.Instance.UnitFrontAnim.gameObject.SetActive (false);

            Singleton<UnitV2Instance>.Instance.InstanceTutorialLvUp ();
            GameObject wnd = Singleton<UnitLvUpControllerV2>.Instance.InstanceBlackWindow ();
            wnd.GetComponent<Image>().color = new Color (1, 1, 1, 1);

            // GetUserUnitData returns null if no owned unit has master id 131.
            Singleton<UnitLvUpControllerV2>.Instance.UnitData = GetUserUnitData (131);
            Singleton<UnitLvUpControllerV2>.Instance.EndAction = null;
            Singleton<UnitLvUpControllerV2>.Instance.CameraList.Add (Singleton<UnitV2Object> .Instance.UnitUICamera);
            Singleton<UnitLvUpControllerV2>.Instance.Init ();
        } else {
            Singleton<GameSceneManager>.Instance.PlayIOAnim (true);
            Singleton<UnitMainV2Controller>.Instance.Init (Singleton<UnitV2Object>.Instance.UnitMain);

            Singleton<UnitMainV2Data>.Instance.BgSprite = Singleton<UnitV2Data> .Instance.BackGround.sprite;
        }
    }

    /// <summary>
    /// Linear scan over owned units, returning the first whose master data id matches in dictionary
    /// enumeration order, or null if none does.
    /// </summary>
    private UserUnitData GetUserUnitData(int id)
    {
        foreach (KeyValuePair<long, UserUnitData> pair in Singleton<GameDataManager>.Instance.userUnitData.Data) {
            if (pair.Value.unitDM.id == id) {
                return pair.Value;
            }
        }

        return null;
    }

    /// <summary>
    /// Sets one interactable flag on the back button, every listed header and footer button, and
    /// the chat friend button.
    /// </summary>
    public void EnableButton(bool isEnable)
    {
        SingletonMonoBehaviour<GlobalMenuController> .Instance.uiBackButton.interactable = isEnable;
        SingletonMonoBehaviour<FooderController> .Instance.homeButton.interactable = isEnable;
        SingletonMonoBehaviour<FooderController> .Instance.storyButton.interactable = isEnable;
        SingletonMonoBehaviour<FooderController> .Instance.multiButton.interactable = isEnable;
        SingletonMonoBehaviour<FooderController> .Instance.unitButton.interactable = isEnable;
        SingletonMonoBehaviour<FooderController> .Instance.gachaButton.interactable = isEnable;
        SingletonMonoBehaviour<FooderController> .Instance.otherButton.interactable = isEnable;
        SingletonMonoBehaviour<HeaderController> .Instance.chargeButton.interactable = isEnable;
        SingletonMonoBehaviour<HeaderController> .Instance.staminaButton.interactable = isEnable;
        SingletonMonoBehaviour<HeaderController> .Instance.userIconButton.interactable = isEnable;
        SingletonMonoBehaviour<HeaderChatController> .Instance.GetFriendButton().interactable = isEnable;
    }

	/// <summary>
	/// スキル強化チュートリアル開始チェック
	/// </summary>
	/// <returns>The skill up grade tutorial coroutine.</returns>
	private IEnumerator CheckSkillUpGradeTutorialCoroutine()
	{
		//フラグの確認
		if (!Singleton<GameDataManager>.Instance.userData.isSkillUpGradeTuto) {
			yield break;
		}

		//通信中の処理
		Singleton<GameUIManager>.Instance.ctrlLoading.MakeSmallLoadingWindow(LoadingController.LoadType.Connect);

		bool isLoad = false;

		//チュートリアルを開始するかどうか確認
		string url = Singleton<GameDataManager>.Instance.GetServerProgramPath() + "api/unit/skill/upgrade/check";
		using (NetworkManager.NetworkResponse response = Singleton<NetworkManager>.Instance.Download(url, null, true, true, null))
		{
			while (!response.IsDone)
			{
				yield return null;
			}
			//通信エラー？
			if (response.Error != null)
			{
				yield break;
			}

			isLoad = true;

			if (response.JsonData["data"].KeyExists("tutorial_start_flag"))
			{
				// Only the string "1" turns the tutorial on; any other value sets it false, and a
				// missing key keeps the earlier value.
				Singleton<UnitV2Data>.Instance.isSkillUpGradeTutorial = (response.JsonData["data"]["tutorial_start_flag"].ToString() == "1") ? true : false;
			}
		}
		while(!isLoad){
			yield return 0;
		}

		Singleton<GameUIManager>.Instance.ctrlLoading.DestroyLoadingWindow();

		yield break;
	}
}
