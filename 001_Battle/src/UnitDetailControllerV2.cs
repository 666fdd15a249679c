/*
 * Runs the unit detail screen through four public entry points: another player's or your own unit,
 * a master-data unit from a non-standard gacha, the skill-level view, and an artifact tutorial.
 * Each entry point writes the unit and its mode flags into the shared UnitDetailDataV2 singleton.
 * It then creates a camera whose depth depends on the current scene, registers a back-button
 * coroutine and starts an open coroutine by its string name. The open coroutines show a loading
 * window, start the voice and background loads, and poll until LoadCompCount catches up with
 * LoadingCount before they build the screen and play the open animation. The back coroutines undo
 * this: they re-enable the other cameras, run the caller's EndAction, restore the saved header,
 * play the close animation and destroy the detail canvas.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;
using UnityEngine.Events;
using LitJson;

/// <summary>
/// Shared as a singleton, so its fields carry over from one opening of the screen to the next.
/// </summary>
public class UnitDetailControllerV2 : Singleton<UnitDetailControllerV2> {


    /// <summary>
    /// Read from GameSceneManager in every entry point before the screen opens, and written back by
    /// SetBackButton or SetSkillBackButton on close.
    /// </summary>
    private string PrevHeaderName;
    /// <summary>
    /// Seconds to wait after starting the open or close animation before the next step runs.
    /// SetSrtifactTutorialDetail sets it to 0 when tutoArtifact is 3 and restores 0.3 later in that
    /// same branch.
    /// </summary>
    private float AnimationTime = 0.3f;
    /// <summary>
    /// Set by the caller, and null when no action was passed. It is invoked at most once per close,
    /// before the header is restored.
    /// </summary>
    private UnityEngine.Events.UnityAction EndAction;

    /// <summary>
    /// Incremented once before each asynchronous load starts. Neither counter is reset, so the open
    /// coroutines wait on the two being equal rather than on a fixed total.
    /// </summary>
    private int LoadingCount = 0;
    /// <summary>
    /// Incremented from each load's completion path. If a started load never reaches its increment,
    /// the wait loops keep yielding forever.
    /// </summary>
    private int LoadCompCount = 0;

    //*********************************************************
    //　ユニットチェック
    //*********************************************************

    /// <summary>
    /// 他人のユニットチェック
    /// </summary>
    /// <param name="data">ユニットデータ</param>
    /// <param name="BackAction">戻るアクセスアクション</param>
    public void Init(UserUnitData data, UnityEngine.Events.UnityAction BackAction = null, UserAccessoryData[] Accessory = null, UnityEngine.Events.UnityAction<long> AccessoryAction = null, UserWeaponData[] mainWeapon = null, UserWeaponData[] subWeapon = null)
    {
        // Created here and destroyed only after the open animation, so it spans the whole
        // load-and-animate sequence, together with the disabled back button.
        Singleton<UnitDetailInstanceV2>.Instance.InstanceUnitDetailCollider();
        Singleton<BackButtonManager>.Instance.SetEneble(false);

        //カメラの表示深度
        float depth = 0;
        //ヘッダー名取得
        PrevHeaderName = Singleton<GameSceneManager>.Instance.GetHeaderName();
        //終了アクションセット
        EndAction = BackAction;
        //カメラ表示深度取得

        if (Singleton<GameSceneManager>.Instance.nowSceneName == SCENE_NAME.Gacha)
        {
            // Scene-to-depth table: Gacha -4, UnitV2 5, GuildRaid 45, any other scene 75. A camera
            // with a higher depth renders over cameras with a lower depth.
            depth = -4;
        }
        else if (Singleton<GameSceneManager>.Instance.nowSceneName == SCENE_NAME.UnitV2)
        {
            depth = 5;
        }
        else if (Singleton<GameSceneManager>.Instance.nowSceneName == SCENE_NAME.GuildRaid)
        {
            depth = 45;
        }
        else
        {
            // Any scene not listed above, for example BattleLobby, takes this depth.
            depth = 75;
        }

        //ユニットデータ取得
        Singleton<UnitDetailDataV2>.Instance.Data = data;
        //ユニットデータ取得
        Singleton<UnitDetailDataV2>.Instance.UnitData = CacheManager.UnitMasterData[ ZalviNixExtensions.ToInt32(Singleton<UnitDetailDataV2>.Instance.Data.unit_id).ToString()];
        //自ユニットチェック
        Singleton<UnitDetailDataV2>.Instance.IsMyUnit = Singleton<GameDataManager>.Instance.userUnitData.Data.ContainsKey(data.id);
        //マルチチェック
        Singleton<UnitDetailDataV2>.Instance.IsMulti = (Singleton<UnitDetailDataV2>.Instance.IsMulti) ? true : false;
        //自ユニットじゃ無い時に青いボタン押したアクション受け取り
        Singleton<UnitDetailDataV2>.Instance.AccessoryAction = AccessoryAction;

        // A fresh detail camera is created for each opening. Its depth is applied here, and the
        // same camera is assigned to the detail canvas below.
        UnityEngine.Camera camera = Singleton<UnitDetailInstanceV2>.Instance.InstanceUnitDetailCamera().GetComponent<UnityEngine.Camera>();
        camera.depth = depth;
        float aspect = (float)UnityEngine.Screen.width / (float)UnityEngine.Screen.height;
        // The size equals 4.5 + 3.3783 × (16/9 − aspect). At 16:9 the size is 4.5. At 4:3 it is
        // 4.5 + 3.3783 × 0.4444 ≈ 6.00. At an aspect of 2.0 it is 4.5 − 0.7507 ≈ 3.75. A narrower
        // screen therefore gets a taller visible area.
        camera.orthographicSize = 4.5f - (16f / 9f - aspect) * -3.3783f;

        // Only another player's unit takes its equipment from the arguments. For your own unit,
        // these fields keep whatever values they already held.
        if (!Singleton<UnitDetailDataV2>.Instance.IsMyUnit)
        {
            //装飾データ
            Singleton<UnitDetailDataV2>.Instance.AccessoryData = Accessory;
            //武器データ
            Singleton<UnitDetailDataV2>.Instance.MainWeaponData = mainWeapon;
            //サブ武器データ
            Singleton<UnitDetailDataV2>.Instance.SubWeaponData = subWeapon;
        }

        //スキルレベルアップ対応
        Singleton<UnitDetailDataV2>.Instance.GetSkillData();

        //戻るボタンセット
        Singleton<BackButtonManager>.Instance.SetEvent(this, () => StartCoroutine("SetBackButton"));
        //カウントセット
        Singleton<UnitDetailDataV2>.Instance.BackButtonCount++;

        //UnitDetailCanvasにカメラセット
        Singleton<UnitDetailObjectV2>.Instance.UnitDetailCanvas.GetComponent<UnityEngine.Canvas>().worldCamera = camera;

        //ユニット詳細メイン
        StartCoroutine("SetUnitDetailMain");
    }
    /// <summary>
    /// ガチャ画面から通常ガチャではないガチャのユニット詳細
    /// </summary>
    public void Init(UnitDataModel data, UnityEngine.Events.UnityAction BackAction = null)
    {
        // This overload uses master data only. Data is set to null, IsMyUnit is forced to true,
        // and isNotOwnUnit is set to true, so SetUnitDetailMain calls InitNoOwnUnit. LoadUnitVoice
        // also loads voices, because IsMyUnit is true.
        Singleton<UnitDetailInstanceV2>.Instance.InstanceUnitDetailCollider();
        Singleton<BackButtonManager>.Instance.SetEneble(false);

        //カメラの表示深度
        float depth = 0;
        //ヘッダー名取得
        PrevHeaderName = Singleton<GameSceneManager>.Instance.GetHeaderName();
        //終了アクションセット
        EndAction = BackAction;
        //カメラ表示深度取得

        if (Singleton<GameSceneManager>.Instance.nowSceneName == SCENE_NAME.Gacha)
        {
            // Same scene-to-depth table as the UserUnitData overload.
            depth = -4;
        }
        else if (Singleton<GameSceneManager>.Instance.nowSceneName == SCENE_NAME.UnitV2)
        {
            depth = 5;
        }
        else if (Singleton<GameSceneManager>.Instance.nowSceneName == SCENE_NAME.GuildRaid)
        {
            depth = 45;
        }
        else
        {
            depth = 75;
        }

        //ユニットデータ取得
        Singleton<UnitDetailDataV2>.Instance.Data = null;
        //ユニットデータ取得
        Singleton<UnitDetailDataV2>.Instance.UnitData = data;
        //自ユニットチェック
        Singleton<UnitDetailDataV2>.Instance.IsMyUnit = true;
        //マルチチェック
        Singleton<UnitDetailDataV2>.Instance.IsMulti = (Singleton<UnitDetailDataV2>.Instance.IsMulti) ? true : false;
        //所有ユニット以外
        Singleton<UnitDetailDataV2>.Instance.isNotOwnUnit = true;
        // This is the same camera and aspect setup as in the other Init overload. Unlike that
        // overload, it does not increment BackButtonCount.
        UnityEngine.Camera camera = Singleton<UnitDetailInstanceV2>.Instance.InstanceUnitDetailCamera().GetComponent<UnityEngine.Camera>();
        camera.depth = depth;
        float aspect = (float)UnityEngine.Screen.width / (float)UnityEngine.Screen.height;
        camera.orthographicSize = 4.5f - (16f / 9f - aspect) * -3.3783f;

        //戻るボタンセット
        Singleton<BackButtonManager>.Instance.SetEvent(this, () => StartCoroutine("SetBackButton"));

        //UnitDetailCanvasにカメラセット
        Singleton<UnitDetailObjectV2>.Instance.UnitDetailCanvas.GetComponent<UnityEngine.Canvas>().worldCamera = camera;

        //ユニット詳細メイン
        StartCoroutine("SetUnitDetailMain");
    }
    /// <summary>
    /// Close sequence. It blocks input, removes voice sheets, runs EndAction, restores the header
    /// and starts the close animation. It waits AnimationTime, then re-enables the back button and
    /// destroys the canvas last, so the animation can play on the canvas first.
    /// </summary>
    private IEnumerator SetBackButton()
    {
        // A new collider is created here for the close animation; DestroyUnitDetailCollider at the
        // end of this coroutine removes it.
        Singleton<UnitDetailInstanceV2>.Instance.InstanceUnitDetailCollider();
        Singleton<BackButtonManager>.Instance.SetEneble(false);

        //ユニットボイス破棄
        Singleton<CriSoundLoader>.Instance.AllRemoveUnitVoiceSheet();

        //終了アクション処理
        if (EndAction != null) EndAction();
        //ヘッダー付与
        Singleton<GameSceneManager>.Instance.SetHeaderName(PrevHeaderName);

        //カメラを見えるようにする
        for (int i = 0; i < Singleton<UnitDetailDataV2>.Instance.OtherCameraList.Count; i++)
        {
            // These cameras were disabled at the end of SetUnitDetailMain. They are turned back on
            // before the close animation.
            Singleton<UnitDetailDataV2>.Instance.OtherCameraList[i].enabled = true;
        }
        // The background animator bool and SetSceneAnimation(2) start the close animation. The
        // wait below gives it AnimationTime seconds before the canvas is destroyed.
        transform.parent.GetComponent<Animator>().SetBool("UnitDetailBgFlag", false);
        Singleton<UnitDetailMainControllerV2>.Instance.SetSceneAnimation(2);
        yield return new WaitForSeconds(AnimationTime);

        //ソロマルチ→トップに戻る際の処理
        if (Singleton<UnitDetailDataV2>.Instance.isSoloMulti && EventTimeManager.CheckRareMonsterEventTime() && Singleton<GameDataManager>.Instance.userMultiFeverTimeNum != 0 &&
            EventTimeManager.CheckRareMonsterBonusFlag() && Singleton<UnitMainV2Data>.Instance.EventType != GameDataManager.EventType.Raid)
        {   //フィーバー時間の抽選をまだしていない場合
            // This shows the fever-time info only when all of these hold: the screen was opened
            // from solo-multi, the rare-monster event time and bonus flag are active,
            // userMultiFeverTimeNum is non-zero, and the event type is not Raid.
            Singleton<UnitMainV2Instance>.Instance.SetActiveFeverTimeInfo(true);
        }
        if (Singleton<UnitDetailDataV2>.Instance.isSoloMulti && Singleton<UnitMainV2Object>.Instance.TelopBaseSolo != null)
        {
            // The solo telop is re-shown only if its object still exists.
            Singleton<UnitMainV2Object>.Instance.TelopBaseSolo.SetActive(true);
        }

        // The back button and input are restored before the canvas is destroyed, in the same
        // frame.
        Singleton<BackButtonManager>.Instance.SetEneble(true);
        Singleton<UnitDetailInstanceV2>.Instance.DestroyUnitDetailCollider();

        // Destroying the canvas ends the screen. Any detail objects under this canvas go with it.
        Destroy(Singleton<UnitDetailObjectV2>.Instance.UnitDetailCanvas);
    }

    /// <summary>
    /// ユニット詳細メイン
    /// </summary>
    private IEnumerator SetUnitDetailMain() {

        // Yields one frame, so the rest of the coroutine runs after Init has returned.
        yield return 0;

        //通信中状態にするフラグ（他人のユニット詳細から）
        Singleton<GameDataManager>.Instance.isConnect = true;
        // The loading window and isConnect stay set for the whole load wait and are cleared
        // together below.
        Singleton<GameUIManager>.Instance.ctrlLoading.MakeSmallLoadingWindow();

        //ユニットボイス取得
        LoadUnitVoice();

        //背景画像取得
        StartCoroutine(SetBackGroundImage());

        // For your own unit, the counters must cover three loads: two voice loads plus the
        // background. For another player's unit, only the background load counts. StartCoroutine
        // runs SetBackGroundImage up to its first yield immediately, so its LoadingCount increment
        // is already counted when this loop starts.
        while (LoadCompCount != LoadingCount)
        {
            yield return 0;
        }

        //通信中状態外すフラグ（他人のユニット詳細から）
        Singleton<GameDataManager>.Instance.isConnect = false;
        // The back button is disabled again right after the loading window closes, and it stays
        // disabled until the open animation has finished.
        Singleton<GameUIManager>.Instance.ctrlLoading.DestroyLoadingWindow();

        Singleton<BackButtonManager>.Instance.SetEneble(false);

        // The main detail object is created only after the loads finish. The branch below then
        // picks the setup for a master-data unit or for a user unit.
        Singleton<UnitDetailInstanceV2>.Instance.InstanceUnitDetailMain();

        if (Singleton<UnitDetailDataV2>.Instance.isNotOwnUnit)
        {
            // Taken only for the UnitDataModel overload of Init, which is the only path shown here
            // that sets isNotOwnUnit.
            Singleton<UnitDetailMainControllerV2>.Instance.InitNoOwnUnit();
        }
        else
        {
            Singleton<UnitDetailMainControllerV2>.Instance.Init();
        }
        

        // The open animation is the background flag set to true plus scene animation 1. It mirrors
        // the false flag and scene animation 2 in SetBackButton.
        transform.parent.GetComponent<Animator>().SetBool("UnitDetailBgFlag", true);
        Singleton<UnitDetailMainControllerV2>.Instance.SetSceneAnimation(1);

        // BgTex stays null when the bundle failed and the fallback loader was used instead. In
        // that case this step is skipped, and the loader sets the sprite itself.
        if (Singleton<UnitDetailDataV2>.Instance.BgTex!=null)
        {
            Rect rect = new Rect(0f, 0f, (float)Singleton<UnitDetailDataV2>.Instance.BgTex.width, (float)Singleton<UnitDetailDataV2>.Instance.BgTex.height);
            // Pivot at the center, one pixel per world unit. A 1136×1136 texture therefore gives a
            // sprite 1136 units wide, drawn by the camera sized above.
            Singleton<UnitDetailDataV2>.Instance.BackGroundSprite.sprite = Sprite.Create(Singleton<UnitDetailDataV2>.Instance.BgTex, rect, Vector2.one * 0.5f, 1f);

        }
        yield return new WaitForSeconds(AnimationTime);
        // Input and the back button come back only after the open animation has had AnimationTime
        // seconds.
        Singleton<UnitDetailInstanceV2>.Instance.DestroyUnitDetailCollider();
        Singleton<BackButtonManager>.Instance.SetEneble(true);

        //装備所持数↓メモリが足りなくなる時の処理バトルロビーでは表示しない
        if(Singleton<GameSceneManager>.Instance.nowSceneName == SCENE_NAME.BattleLobby && !PhotonSingleton<BattleLobby.BattleLobbyManager>.Instance.isUnitDetailInstance)
        {
            // Leaving here also skips the voice and the camera disabling below, so the other
            // cameras stay enabled.
            yield break;
        }

        // Only your own units play the select voice. For another player's unit, no voice was
        // loaded in LoadUnitVoice.
        if(Singleton<UnitDetailDataV2>.Instance.IsMyUnit)
        {
            //チュートリアル
            if (Singleton<UnitDetailDataV2>.Instance.IsMyUnit && Singleton<GameSceneManager>.Instance.nowSceneName != SCENE_NAME.Gacha
                && Singleton<GameSceneManager>.Instance.nowSceneName != SCENE_NAME.GachaItem && Singleton<GameDataManager>.Instance.userData.isUnitDetailTuto)
            {
                //編成が戻るタイミングでチュートリアルガイド生成または装備チュートリアル中
                GameObject tutSkill = Singleton<UnitDetailInstanceV2>.Instance.InstanceTutorialGuide();

                // This branch requires the isUnitDetailTuto flag and a scene other than Gacha or
                // GachaItem. The voice waits until the guide object is destroyed.
                tutSkill.GetComponent<TutorialGuideController>().Init(TutorialGuideController.GuideType.UNIT_DETAIL, null);
                StartCoroutine(WaitUnitVoice(tutSkill));
            }
            else
            {
                // The playing voice is stored in UnitVoice, which other code can read to control
                // it.
                Singleton<UnitDetailDataV2>.Instance.UnitVoice = Singleton<CriSoundManager>.Instance.PlayEtcVoice(Singleton<UnitDetailDataV2>.Instance.UnitData.id, CriSoundModel.EtcVoice.CharaSelect);
            }
        }

        // Other cameras are turned off once the detail screen is fully shown. SetBackButton turns
        // them back on.
        for (int i = 0; i < Singleton<UnitDetailDataV2>.Instance.OtherCameraList.Count; i++)
        {
            Singleton<UnitDetailDataV2>.Instance.OtherCameraList[i].enabled = false;
        }
    }
    /// <summary>
    /// ユニットボイスロード
    /// </summary>
    private void LoadUnitVoice()
    {
        //ユニットボイスロード
        if (Singleton<UnitDetailDataV2>.Instance.IsMyUnit)
        {
            // Each counter increment happens before its coroutine starts. The matching
            // LoadCompCount increment runs only in the callback, after binding finishes.
            LoadingCount++;
            //シーウーム
            StartCoroutine(Singleton<CriSoundInstaller>.Instance.BindEmotionSE("ue0001", () => {
                // The same sound-effect name is bound first and then loaded inside the callback,
                // so loading comes after binding.
                Singleton<CriSoundLoader>.Instance.LoadEmotionSE("ue0001");
                // Counts this load as done only after LoadEmotionSE has been called.
                LoadCompCount++;
            }
            ));

            //ユニットボイス
            LoadingCount++;
            // Installs and binds this unit's voice. The callback then loads the select voice that
            // SetUnitDetailMain and WaitUnitVoice later play.
            StartCoroutine(Singleton<CriSoundLoader>.Instance.InstallAndBindUnitVoice(Singleton<UnitDetailDataV2>.Instance.UnitData.id, () => {
                //ユニットボイスロード
                Singleton<CriSoundLoader>.Instance.LoadUnitEtcVoice(Singleton<UnitDetailDataV2>.Instance.UnitData.id, CriSoundModel.EtcVoice.CharaSelect);
                // The second voice-related completion. Together with the background load, it
                // brings an own-unit open to a count of three.
                LoadCompCount++;
            }));
        }
    }

    /// <summary>
    /// Polls once per frame. A destroyed Unity object compares equal to null, so the loop ends in
    /// the frame after the guide object is destroyed.
    /// </summary>
    private IEnumerator WaitUnitVoice(GameObject obj)
    {
        while (obj != null)
        {
            yield return 0;
        }
        // Plays the same select voice as the non-tutorial branch, just later.
        Singleton<UnitDetailDataV2>.Instance.UnitVoice = Singleton<CriSoundManager>.Instance.PlayEtcVoice(Singleton<UnitDetailDataV2>.Instance.UnitData.id, CriSoundModel.EtcVoice.CharaSelect);
    }
    /// <summary>
    /// 背景画像取得
    /// </summary>
    private IEnumerator SetBackGroundImage()
    {
        // Incremented before the first yield, so the caller's wait loop already counts this load.
        LoadingCount++;
        // The using block disposes the response when the coroutine leaves the block, including
        // through the early yield break.
        using (NetworkManager.NetworkResponse nm = Singleton<NetworkManager>.Instance.LoadAssetBundle("/Image/Ui_bg/bu0003_tex"))
        {
            // Polls the request once per frame until it finishes, whether it succeeds or fails.
            while (!nm.IsDone)
            {
                yield return 0;
            }
            // Counted as done before the result is checked, so a failed bundle does not stall the
            // wait loops.
            LoadCompCount++;
            // On failure, the background falls back to a UIAssetLoadController on the sprite
            // object. The component is added only when it is missing, so repeated failures reuse
            // one loader.
            if (nm == null || nm.AssetBundle == null)
            {
                UIAssetLoadController loader = Singleton<UnitDetailDataV2>.Instance.BackGroundSprite.GetComponent<UIAssetLoadController>();

                if (loader == null)
                {
                    loader = Singleton<UnitDetailDataV2>.Instance.BackGroundSprite.gameObject.AddComponent<UIAssetLoadController>();
                }

                // The loader needs a size setting before Load is called.
                loader.LoadUIsize = LoadingController.LOAD_UI_SIZE.L128x128B1136x1136;
                loader.Load("/Image/Ui_bg/bu0003_tex", false, true);
                // BgTex is left unchanged here, so the open coroutines skip creating the sprite
                // themselves.
                yield break;
            }
            // Stored in the shared data, so the open coroutine can build the background sprite
            // after the wait loop ends.
            Singleton<UnitDetailDataV2>.Instance.BgTex = nm.AssetBundle as Texture2D;
        }
    }

    //*********************************************************
    //　ユニット詳細メイン
    //*********************************************************

    /// <summary>
    /// ユニットスキル取得
    /// </summary>
    public int GetSkillMaxRank(int commandIndex)
    {
        // Stays 0 when the unlock table is empty or commandIndex is outside 0–6.
        int skillId = 0;

		// Unlock data is looked up by the unit's rarity, converted to a string key.
		var masterData = CacheManager.UnitUnlockMasterData[Singleton<UnitDetailDataV2>.Instance.UnitData.rarity.ToString()];
		// Copies the table's values into a list so the entry enumerated last can be indexed. That
		// last entry supplies the result.
		var data = new List<UnitUnlockDataModel>(masterData.Values);
		if (data.Count > 0) {
			// commandIndex 0–6 maps to command01–command07. For example, commandIndex 2 returns
			// command03 of the last entry.
			switch(commandIndex)
			{
			case 0:
				skillId = data[data.Count - 1].command01;
				break;
			case 1:
				skillId = data[data.Count - 1].command02;
				break;
			case 2:
				skillId = data[data.Count - 1].command03;
				break;
			case 3:
				skillId = data[data.Count - 1].command04;
				break;
			case 4:
				skillId = data[data.Count - 1].command05;
				break;
			case 5:
				skillId = data[data.Count - 1].command06;
				break;
			case 6:
				skillId = data[data.Count - 1].command07;
				break;
			}
		}
        // Despite the name, the returned value is the command field value read from the unlock
        // table.
        return skillId;
    }
    /// <summary>
    /// ユーザーユニットデータ再取得
    /// </summary>
    public void SetUserUnitData()
    {
        // Re-reads the user unit by the current Data.id. This requires Data to have been set by
        // one of the UserUnitData entry points.
        Singleton<UnitDetailDataV2>.Instance.Data = Singleton<GameDataManager>.Instance.userUnitData.GetData(Singleton<UnitDetailDataV2>.Instance.Data.id);
        //ユニットデータ取得
        Singleton<UnitDetailDataV2>.Instance.UnitData = Singleton<UnitDetailDataV2>.Instance.Data.unitDM;
        //スキルレベル表示等の更新
        Singleton<UnitDetailDataV2>.Instance.GetSkillData();
        //リスト側からの場合、リストのデータも更新
        if (Singleton<UnitDetailDataV2>.Instance.isUnitList)
        {
            // Refreshes the list's skill data only when the screen was opened through
            // InitUnitSkill, which sets isUnitList.
            Singleton<UnitListDataV2>.Instance.GetSkillData();
        }
    }
    /// <summary>
    /// マルチ用
    /// </summary>
    public void SetMaltiDetail(Action action)
    {
        // The UserUnitData Init keeps IsMulti as it finds it, so calling this first makes that
        // Init open in multi mode. InitUnitSkill and InitArtifactTutorial reset IsMulti to false.
        Singleton<UnitDetailDataV2>.Instance.IsMulti = true;
        // Stores the callback in the shared data for other code to invoke. This controller does
        // not call it.
        Singleton<UnitDetailDataV2>.Instance.MaltiUnitUpdata = action;
    }


    //***********************************************************************************
    //　スキルレベル詳細
    //***********************************************************************************

    /// <param name="data">ユニットデータ</param>
    /// <param name="BackAction">戻るアクセスアクション</param>
    public void InitUnitSkill(UserUnitData data, UnityEngine.Events.UnityAction BackAction = null)
    {
        // Skill-level variant. It uses a two-way depth table and skips the orthographic resize. It
        // opens the skill detail view through SetSkillUpGrade and closes with SetSkillBackButton.
        Singleton<UnitDetailInstanceV2>.Instance.InstanceUnitDetailCollider();
        Singleton<BackButtonManager>.Instance.SetEneble(false);

        //カメラの表示深度
        float depth = 0;
        //ヘッダー名取得
        PrevHeaderName = Singleton<GameSceneManager>.Instance.GetHeaderName();
        //終了アクションセット
        EndAction = BackAction;
        //カメラ表示深度取得
        if (Singleton<GameSceneManager>.Instance.nowSceneName == SCENE_NAME.UnitV2 || Singleton<GameSceneManager>.Instance.nowSceneName == SCENE_NAME.Gacha)
        {
            // Both UnitV2 and Gacha get -4 here, whereas the general Init gives UnitV2 a depth of
            // 5.
            depth = -4;
        }
        else
        {
            // Every other scene takes 75, GuildRaid included.
            depth = 75;
        }

        //ユニットデータ取得
        Singleton<UnitDetailDataV2>.Instance.Data = data;
        //ユニットデータ取得
        Singleton<UnitDetailDataV2>.Instance.UnitData = CacheManager.UnitMasterData[ZalviNixExtensions.ToInt32(Singleton<UnitDetailDataV2>.Instance.Data.unit_id).ToString()];
        //自ユニットチェック
        Singleton<UnitDetailDataV2>.Instance.IsMyUnit = Singleton<GameDataManager>.Instance.userUnitData.Data.ContainsKey(data.id);
        //マルチチェック
        Singleton<UnitDetailDataV2>.Instance.IsMulti = false;

        // Set so that SetUserUnitData also refreshes UnitListDataV2 after a skill change.
        Singleton<UnitDetailDataV2>.Instance.isUnitList = true;

        // No orthographicSize adjustment is made on this path, so the camera keeps the size it was
        // created with.
        UnityEngine.Camera camera = Singleton<UnitDetailInstanceV2>.Instance.InstanceUnitDetailCamera().GetComponent<UnityEngine.Camera>();
        camera.depth = depth;

        // Skill data must be filled in before SetSkillUpGrade builds the skill detail view.
        Singleton<UnitDetailDataV2>.Instance.GetSkillData();

        //戻るボタンセット
        Singleton<BackButtonManager>.Instance.SetEvent(this, () => StartCoroutine("SetSkillBackButton"));

        //UnitDetailCanvasにカメラセット
        Singleton<UnitDetailObjectV2>.Instance.UnitDetailCanvas.GetComponent<UnityEngine.Canvas>().worldCamera = camera;

        // Started by string name, so Unity finds the method by its name at runtime. Renaming the
        // coroutine breaks this call without a compile error.
        StartCoroutine("SetSkillUpGrade");
    }

    /// <summary>
    /// Unlike SetBackButton, this coroutine re-enables the cameras before EndAction runs. It does
    /// not remove voice sheets, and it plays the skill list's own close animation.
    /// </summary>
    private IEnumerator SetSkillBackButton()
    {
        Singleton<UnitDetailInstanceV2>.Instance.InstanceUnitDetailCollider();
        Singleton<BackButtonManager>.Instance.SetEneble(false);

        //カメラを見えるようにする
        for (int i = 0; i < Singleton<UnitDetailDataV2>.Instance.OtherCameraList.Count; i++)
        {
            Singleton<UnitDetailDataV2>.Instance.OtherCameraList[i].enabled = true;
        }

        //終了アクション処理
        if (EndAction != null) EndAction();
        //ヘッダー付与
        Singleton<GameSceneManager>.Instance.SetHeaderName(PrevHeaderName);
        transform.parent.GetComponent<Animator>().SetBool("UnitDetailBgFlag", false);
        // Scene flag 2 on the skill list animator starts its close animation.
        Singleton<SkillDetailMainController>.Instance.SkillDetailList.GetComponent<SkillDetailListController>().SceneAnime.SetInteger("DetailSceneFlag", 2);
        
        // The back button and input are restored only after the close animation has had
        // AnimationTime seconds.
        yield return new WaitForSeconds(AnimationTime);

        Singleton<BackButtonManager>.Instance.SetEneble(true);
        Singleton<UnitDetailInstanceV2>.Instance.DestroyUnitDetailCollider();
        // The canvas is destroyed last, after the close animation has played.
        Destroy(Singleton<UnitDetailObjectV2>.Instance.UnitDetailCanvas);
        
    }

    /// <summary>
    /// Same load-and-wait flow as SetUnitDetailMain, but it builds the skill detail view. It then
    /// runs the skill-upgrade tutorial check after the open animation.
    /// </summary>
    private IEnumerator SetSkillUpGrade()
    {
        yield return 0;

        //通信中状態にするフラグ（他人のユニット詳細から）
        Singleton<GameDataManager>.Instance.isConnect = true;
        Singleton<GameUIManager>.Instance.ctrlLoading.MakeSmallLoadingWindow();

        //ユニットボイス取得
        LoadUnitVoice();

        //背景画像取得
        StartCoroutine(SetBackGroundImage());

        // Same counter wait as SetUnitDetailMain.
        while (LoadCompCount != LoadingCount)
        {
            yield return 0;
        }

        //通信中状態外すフラグ（他人のユニット詳細から）
        Singleton<GameDataManager>.Instance.isConnect = false;
        Singleton<GameUIManager>.Instance.ctrlLoading.DestroyLoadingWindow();

        Singleton<BackButtonManager>.Instance.SetEneble(false);

        // The skill detail object must exist before its controller is initialised on the next
        // line.
        Singleton<UnitDetailInstanceV2>.Instance.InstanceSkillDetail();
        Singleton<SkillDetailMainController>.Instance.InitNotBackButton();

        // Only the background flag is set here. The skill detail view is not sent a scene
        // animation.
        transform.parent.GetComponent<Animator>().SetBool("UnitDetailBgFlag", true);
        
        if (Singleton<UnitDetailDataV2>.Instance.BgTex != null)
        {
            Rect rect = new Rect(0f, 0f, (float)Singleton<UnitDetailDataV2>.Instance.BgTex.width, (float)Singleton<UnitDetailDataV2>.Instance.BgTex.height);
            Singleton<UnitDetailDataV2>.Instance.BackGroundSprite.sprite = Sprite.Create(Singleton<UnitDetailDataV2>.Instance.BgTex, rect, Vector2.one * 0.5f, 1f);
        }

        // The tutorial check runs after the animation wait, so any guide appears on a fully shown
        // view.
        yield return new WaitForSeconds(AnimationTime);

        // Does nothing unless isSkillUpGradeTuto is set.
        InitSkillUpDateTutorial();

        //カメラを見えなくする
        for (int i = 0; i < Singleton<UnitDetailDataV2>.Instance.OtherCameraList.Count; i++)
        {
            // Same camera hiding as SetUnitDetailMain. SetSkillBackButton turns these cameras back
            // on.
            Singleton<UnitDetailDataV2>.Instance.OtherCameraList[i].enabled = false;
        }
        Singleton<UnitDetailInstanceV2>.Instance.DestroyUnitDetailCollider();
        // Input returns only after the collider is removed, at the very end.
        Singleton<BackButtonManager>.Instance.SetEneble(true);
    }

    /// <summary>
    ///  タイミングが違う装飾タップ
    /// </summary>
    public void InitArtifactTutorial(UserUnitData data, UnityEngine.Events.UnityAction BackAction = null)
    {
        // Tutorial variant of the UserUnitData Init. It drops AccessoryAction and clears the
        // equipment of units you do not own. It sets isUnitTop and hands control to
        // SetSrtifactTutorialDetail, which branches on tutoArtifact.
        Singleton<UnitDetailInstanceV2>.Instance.InstanceUnitDetailCollider();
        Singleton<BackButtonManager>.Instance.SetEneble(false);

        //カメラの表示深度
        float depth = 0;
        //ヘッダー名取得
        PrevHeaderName = Singleton<GameSceneManager>.Instance.GetHeaderName();
        //終了アクションセット
        EndAction = BackAction;
        //カメラ表示深度取得
        if (Singleton<GameSceneManager>.Instance.nowSceneName == SCENE_NAME.UnitV2 || Singleton<GameSceneManager>.Instance.nowSceneName == SCENE_NAME.Gacha)
        {
            // Same two-way depth table as InitUnitSkill.
            depth = -4;
        }
        else
        {
            depth = 75;
        }

        //ユニットデータ取得
        Singleton<UnitDetailDataV2>.Instance.Data = data;
        //ユニットデータ取得
        Singleton<UnitDetailDataV2>.Instance.UnitData = CacheManager.UnitMasterData[ZalviNixExtensions.ToInt32(Singleton<UnitDetailDataV2>.Instance.Data.unit_id).ToString()];
        //自ユニットチェック
        Singleton<UnitDetailDataV2>.Instance.IsMyUnit = Singleton<GameDataManager>.Instance.userUnitData.Data.ContainsKey(data.id);
        //マルチチェック
        Singleton<UnitDetailDataV2>.Instance.IsMulti = false;
        //自ユニットじゃ無い時に青いボタン押したアクション受け取らない
        Singleton<UnitDetailDataV2>.Instance.AccessoryAction = null;

        // Marks the screen as opened from the unit top screen.
        Singleton<UnitDetailDataV2>.Instance.isUnitTop = true;

        // As in InitUnitSkill, only the depth is set here, with no orthographic resize.
        UnityEngine.Camera camera = Singleton<UnitDetailInstanceV2>.Instance.InstanceUnitDetailCamera().GetComponent<UnityEngine.Camera>();
        camera.depth = depth;

        if (!Singleton<UnitDetailDataV2>.Instance.IsMyUnit)
        {
            // For a unit you do not own, any equipment left from an earlier opening is cleared
            // instead of being taken from arguments.
            Singleton<UnitDetailDataV2>.Instance.AccessoryData = null;
            //武器データ
            Singleton<UnitDetailDataV2>.Instance.MainWeaponData = null;
            //サブ武器データ
            Singleton<UnitDetailDataV2>.Instance.SubWeaponData = null;
        }

        //スキルレベルアップ対応
        Singleton<UnitDetailDataV2>.Instance.GetSkillData();

        //戻るボタンセット
        Singleton<BackButtonManager>.Instance.SetEvent(this, () => StartCoroutine("SetBackButton"));

        //UnitDetailCanvasにカメラセット
        Singleton<UnitDetailObjectV2>.Instance.UnitDetailCanvas.GetComponent<UnityEngine.Canvas>().worldCamera = camera;

        // The string must match the coroutine's name exactly, including its spelling.
        StartCoroutine("SetSrtifactTutorialDetail");
    }
    private IEnumerator SetSrtifactTutorialDetail()
    {
        // One-frame deferral, as in the other open coroutines.
        yield return 0;

        if (Singleton<GameDataManager>.Instance.userData.tutoArtifact == 3)
        {
            // With 0, the animation waits below finish at once. The tutoArtifact == 3 branch
            // restores 0.3 before it starts the accessory coroutine.
            AnimationTime = 0;
        }

        //通信中状態にするフラグ（他人のユニット詳細から）
        Singleton<GameDataManager>.Instance.isConnect = true;
        Singleton<GameUIManager>.Instance.ctrlLoading.MakeSmallLoadingWindow();

        // Called before the loads start. SetPrevData is called after the wait, so the two calls
        // bracket it.
        Singleton<BackButtonManager>.Instance.SetCloneDate();

        //ユニットボイス取得
        LoadUnitVoice();

        //背景画像取得
        StartCoroutine(SetBackGroundImage());

        // Same counter wait as SetUnitDetailMain.
        while (LoadCompCount != LoadingCount)
        {
            yield return 0;
        }

        //通信中状態外すフラグ（他人のユニット詳細から）
        Singleton<GameDataManager>.Instance.isConnect = false;

        // When tutoArtifact is 3, this coroutine leaves the loading window open.
        if (Singleton<GameDataManager>.Instance.userData.tutoArtifact != 3)
            Singleton<GameUIManager>.Instance.ctrlLoading.DestroyLoadingWindow();

        Singleton<BackButtonManager>.Instance.SetEneble(false);

        // Matches the SetCloneDate call made before the loads.
        Singleton<BackButtonManager>.Instance.SetPrevData();

        Singleton<UnitDetailInstanceV2>.Instance.InstanceUnitDetailMain();
        // Always the user-unit setup. This path never takes the InitNoOwnUnit branch.
        Singleton<UnitDetailMainControllerV2>.Instance.Init();

        transform.parent.GetComponent<Animator>().SetBool("UnitDetailBgFlag", true);
        // Same open animation as SetUnitDetailMain.
        Singleton<UnitDetailMainControllerV2>.Instance.SetSceneAnimation(1);

        if (Singleton<UnitDetailDataV2>.Instance.BgTex != null)
        {
            Rect rect = new Rect(0f, 0f, (float)Singleton<UnitDetailDataV2>.Instance.BgTex.width, (float)Singleton<UnitDetailDataV2>.Instance.BgTex.height);
            Singleton<UnitDetailDataV2>.Instance.BackGroundSprite.sprite = Sprite.Create(Singleton<UnitDetailDataV2>.Instance.BgTex, rect, Vector2.one * 0.5f, 1f);

        }
        yield return new WaitForSeconds(AnimationTime);
        // The tutorial cursor is removed only after the open wait has finished.
        Singleton<UnitDetailInstanceV2>.Instance.DestroyUnitDetailCollider();

        Singleton<UnitMainV2Instance>.Instance.DestroyTutorialCursol();

        if (Singleton<GameDataManager>.Instance.userData.tutoArtifact == 2)
        {
            // The guide is kept in UnitDetailObjectV2.TutorialGuide so other code can reach it.
            Singleton<UnitDetailObjectV2>.Instance.TutorialGuide = Singleton<UnitDetailInstanceV2>.Instance.InstanceTutorialGuide();
            Singleton<UnitDetailObjectV2>.Instance.TutorialGuide.GetComponent<TutorialGuideController>().Init(TutorialGuideController.GuideType.ARTIFACT_2, null);
        }
        else if (Singleton<GameDataManager>.Instance.userData.tutoArtifact == 3)
        {
            // The accessory screen is created before the detail main is destroyed, so the detail
            // view is replaced by the accessory view.
            Singleton<UnitDetailInstanceV2>.Instance.InstanceAccessoryMain();
            Singleton<UnitDetailInstanceV2>.Instance.DestroyUnitDetailMain();

            // Init(1, unit id, AccessoryAction): the action here is always null, because
            // InitArtifactTutorial cleared it.
            AccessoryControllerV2.Instance.Init(1, Singleton<UnitDetailDataV2>.Instance.Data.id, Singleton<UnitDetailDataV2>.Instance.AccessoryAction);
            AccessoryControllerV2.Instance.SetDetailBackButtonEvent();

            // Picks the first accessory in enumeration order whose upgrade entry for its current
            // rank has id 207. If none matches, PrevItemAcceData is left as it was.
            foreach (KeyValuePair<long, UserAccessoryData> pair in Singleton<GameDataManager>.Instance.userAccessoryData.Data)
            {
                if (CacheManager.AccessoryUpgradeMasterData[pair.Value.accessoryDM.id.ToString()][pair.Value.rank.ToString()].id == 207)
                {
                    AccessoryControllerV2.Instance.PrevItemAcceData = pair.Value; break;
                }
            }

            // Restored before the accessory tutorial coroutine starts, so later waits use the
            // normal timing.
            AnimationTime = 0.3f;
            StartCoroutine(AccessoryControllerV2.Instance.CtrlList.AccessoryDetail.TutorialCoroutineSetAccessory());
        }
        else if (Singleton<GameDataManager>.Instance.userData.tutoArtifact == 4)
        {
            // The fixed half-second waits sequence these steps: the IO animation, the black window
            // and loading window removal, and the back-button lock.
            yield return new WaitForSeconds(0.5f);

            Singleton<GameSceneManager>.Instance.PlayIOAnim(true);

            Singleton<UnitV2Instance>.Instance.DestroyBlackWindow();
            Singleton<GameUIManager>.Instance.ctrlLoading.DestroyLoadingWindow();
            // The back button stays disabled here. This coroutine does not re-enable it after the
            // wait.
            Singleton<BackButtonManager>.Instance.SetEneble(false);

            yield return new WaitForSeconds(0.5f);

            //クエスト選択シーン操作可に
            Singleton<AdventureController>.Instance.ctrlData.isTutoWait = false;

            //クエスト選択シーンの演出が終わり次第WAVE選択チュートリアル開始
            Singleton<AdventureController>.Instance.ctrlData.PlayAction = EndArtifactTutorial;
        }
    }

    /// <summary>
    /// Called by AdventureController through its PlayAction field. It shows the final artifact
    /// guide and stores it in UnitDetailObjectV2.TutorialGuide.
    /// </summary>
    private void EndArtifactTutorial()
    {
        Singleton<UnitDetailObjectV2>.Instance.TutorialGuide = Singleton<UnitDetailInstanceV2>.Instance.InstanceTutorialGuide();
        Singleton<UnitDetailObjectV2>.Instance.TutorialGuide.GetComponent<TutorialGuideController>().Init(TutorialGuideController.GuideType.ARTIFACT_END, null);
    }

    /// <summary>
    /// Called only from SetSkillUpGrade, after the open animation.
    /// </summary>
    private void InitSkillUpDateTutorial()
    {
        // Leaves the screen as it is unless the skill-upgrade tutorial flag is set.
        if (!Singleton<UnitDetailDataV2>.Instance.isSkillUpGradeTuto)
        {
            return;
        }

        // Uses the guide held by UnitMainV2Object, not the one in UnitDetailObjectV2. That object
        // must already exist when the flag is set.
        Singleton<UnitMainV2Object>.Instance.TutorialGuide.GetComponent<TutorialGuideController>().Init(TutorialGuideController.GuideType.SKILL_UPGRADE_SELECT, null);
    }
}
