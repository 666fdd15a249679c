/*
 * Picks the scene the player is sent to from the stored tutorial step, debug settings and artifact
 * tutorial progress, and switches scenes through a coroutine that first waits for master data to
 * finish loading. Most routes save a new tutorial step and then change scene from the save
 * callback, so CheckTutorialFlg returns before the scene actually changes. The class also shows a
 * tutorial movie overlay, keeps one integer through Storage, and tracks a skill upgrade tutorial
 * state in PlayerPrefs under a key built from the user id.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using CriMana;
using UnityEngine;
using UnityEngine.UI;

public class TutorialManager : Singleton<TutorialManager> {

   public bool isBattleConnect;


   /// <summary>
   /// Prefab instantiated by MakeMovieObj; it must carry OpMoviePlayer and RectTransform
   /// components, because both GetComponent results are used without a null check.
   /// </summary>
   public GameObject TutoMoviePre;

    /// <summary>
    /// Holds only the overlay most recently created by MakeMovieObj; DestroyOpening destroys that
    /// one and clears the field.
    /// </summary>
    private GameObject TutoMovie;



    /// <summary>
    /// Record saved by Storage under the key "TutoData"; save and load must write and read the same
    /// single Int32 so the stored bytes line up.
    /// </summary>
    public sealed class TutoData : IStorageBaseClass
    {
        public int number;
        
        public void save(BinaryWriter writer)
        {
            writer.Write(number);
        }

        public void load(BinaryReader reder)
        {
            number = reder.ReadInt32();
        }
    }
    public enum ErrorProductionType
    {
        ARTIFACT_TUTORIAL_2,
    }

    //ここからステータスデータ保存　一時的な場所がここ

    public void SetNum(int num)
    {
        // Each call overwrites the whole stored record with the new value.
        TutoData data = new TutoData();
        data.number = num;
        Storage.Save(data, "TutoData");
    }
    public int GetNum()
    {
        // Before Storage.Load runs, the fresh object's number is the int default of 0.
        TutoData data = new TutoData();
        Storage.Load(data, "TutoData");
        return data.number;
    }

    public TutorialController.TutorialType GetTutoType () {
        // Casts the stored int straight to the enum, so a value with no named member still casts
        // and reaches the default branch of the switch in CheckTutorialFlg, which returns false.
        return (TutorialController.TutorialType)Singleton<GameDataManager>.Instance.userData.Tutorial;
    }

    //遷移後のチュートリアル進行
    public bool CheckTutorialFlg () {

        //デバッグ用の指定〜

        if(Singleton<Config>.Instance.TutoType != TutorialController.TutorialType.NONE)
        {

            //デバッグ用の指定後に、指定したTutorialTypeを入れて、指定の画面に遷移する
            Singleton<GameDataManager>.Instance.userData.SaveUserTutorialData(Singleton<Config>.Instance.TutoType,()=>{
                // Runs only after the debug-configured type has been saved, and CheckTutorialFlg
                // has already returned true by then, so the scene change happens later than the
                // return.
                switch(Singleton<Config>.Instance.TutoType)
                {
                    case TutorialController.TutorialType.BATTLE_1:
                    case TutorialController.TutorialType.BATTLE_2:
                    case TutorialController.TutorialType.BATTLE_3:
                        ChangeTutoScene(SCENE_NAME.Battle);
                        break;
                    case TutorialController.TutorialType.SCENARIO_1_A:
                    case TutorialController.TutorialType.SCENARIO_1_B:
                    case TutorialController.TutorialType.SCENARIO_1_C:
                    case TutorialController.TutorialType.TUTO_SCENARIO_1:
                    case TutorialController.TutorialType.USER_NAME:
                    case TutorialController.TutorialType.TUTO_SCENARIO_2:
                        ChangeTutoScene(SCENE_NAME.Adventure);
                        break;
                    case TutorialController.TutorialType.WORLD_1:
                    case TutorialController.TutorialType.WORLD_2:
                    case TutorialController.TutorialType.WORLD_3:
                    case TutorialController.TutorialType.LVUP_START:
                        ChangeTutoScene(SCENE_NAME.Solo);
                        break;
                    case TutorialController.TutorialType.LVUP:
                    case TutorialController.TutorialType.LVUP_END:
                        ChangeTutoScene(SCENE_NAME.UnitV2);
                        break;
                    case TutorialController.TutorialType.MYPAGE_1:
                    case TutorialController.TutorialType.MYPAGE_2:
                        // Both footer lock texts are set before every route to Mypage, here and in
                        // the stored-step switch below.
                        SingletonMonoBehaviour<FooderController>.Instance.SetMultiLockText();
                        SingletonMonoBehaviour<FooderController>.Instance.SetGuildLockText();
                        ChangeTutoScene(SCENE_NAME.Mypage);
                        break;
                    case TutorialController.TutorialType.GACHA:
                        ChangeTutoScene(SCENE_NAME.Gacha);
                        break;
                    case TutorialController.TutorialType.OPENING:
                        ChangeTutoScene(SCENE_NAME.Opening);
                        break;
                    // Debug types not listed here, such as DOWNLOAD or END, are still saved but
                    // cause no scene change, even though the method returned true.
                    default:
                        break;
                }
            });
            // A true result only means a transition was started. The scene switch itself waits for
            // the save callback and for master data to load.
            return true;
        }

        // The checks run in a fixed order: debug type, adventure mode, skip tutorial, the
        // non-tutorial artifact flow, then the stored step. Each one returns, so an earlier check
        // hides every later one.
        if(Singleton<Config>.Instance.isAdvMode)
        {
            ChangeTutoScene(SCENE_NAME.Adventure);
            return true;
        }

        if(Singleton<Config>.Instance.isSkipTutorial)
        {
            // When skipping and Tutorial is already 99, nothing is saved and no scene change is
            // requested.
            if(Singleton<GameDataManager>.Instance.userData.Tutorial == 99)
            {
                return false;
            }
            // Otherwise END is stored first, and only then does the scene change to Mypage.
            Singleton<GameDataManager>.Instance.userData.SaveUserTutorialData(TutorialController.TutorialType.END,()=>{
                ChangeTutoScene(SCENE_NAME.Mypage);
            });
            return true;
        }

        // There are two paths here. When Tutorial is 99, tutoArtifact is routed at once and the
        // result can be false. For any other value, END is saved first and the same routing runs
        // inside the callback, with Mypage as the fallback instead of false.
        if(!Singleton<GameDataManager>.Instance.userData.isTutorial)
        {
            if(Singleton<GameDataManager>.Instance.userData.Tutorial == 99)
            {
                // tutoArtifact 1 goes straight to Solo.
                if(Singleton<GameDataManager>.Instance.userData.tutoArtifact == 1)
                {
                    SingletonMonoBehaviour<FooderController>.Instance.SetMultiLockText();
                    SingletonMonoBehaviour<FooderController>.Instance.SetGuildLockText();
                    ChangeTutoScene(SCENE_NAME.Solo);
                    return true;
                }
                // tutoArtifact 2 through 4, inclusive. The loop takes the first owned accessory
                // whose upgrade master id is 207 or 206. When several match, the dictionary's
                // enumeration order decides which one is used.
                if(Singleton<GameDataManager>.Instance.userData.tutoArtifact >= 2 && Singleton<GameDataManager>.Instance.userData.tutoArtifact <= 4)
                {
                    UserAccessoryData accessory = null;
                    foreach(var uad in Singleton<GameDataManager>.Instance.userAccessoryData.Data)
                    {
                        // The upgrade master data is indexed by the accessory master id, then by
                        // the rank, both as strings.
                        int upgradeId = CacheManager.AccessoryUpgradeMasterData[uad.Value.accessoryDM.id.ToString()][uad.Value.rank.ToString()].id;
                        if(upgradeId == 207 || upgradeId == 206)
                        {
                            accessory = uad.Value;
                            break;
                        }
                    }
                    // With no matching accessory, this path returns false without saving anything
                    // or changing scene.
                    if(accessory == null)
                    {
                        return false;
                    }
                    SingletonMonoBehaviour<FooderController>.Instance.SetGuildLockText();
                    SingletonMonoBehaviour<FooderController>.Instance.SetMultiLockText();
                    // Step 4 needs no further checks and goes to UnitV2.
                    if(Singleton<GameDataManager>.Instance.userData.tutoArtifact == 4)
                    {
                        ChangeTutoScene(SCENE_NAME.UnitV2);
                    }
                    else if(Singleton<GameDataManager>.Instance.userData.tutoArtifact == 2)
                    {
                        // The upgrade id is read again for the chosen accessory; only 206 or 207
                        // can occur, because the loop picks nothing else. For example, step 2 with
                        // id 207 first advances the ARTIFACT tutorial to 3 and then opens UnitV2,
                        // while id 206 opens UnitV2 with the step unchanged.
                        int upgradeId = CacheManager.AccessoryUpgradeMasterData[accessory.accessoryDM.id.ToString()][accessory.rank.ToString()].id;
                        if(upgradeId == 206)
                        {
                            ChangeTutoScene(SCENE_NAME.UnitV2);
                        }
                        else if(upgradeId == 207)
                        {
                            Singleton<GameDataManager>.Instance.userData.SaveEachTutorial(TutorialController.EachTutorialType.ARTIFACT, 3,()=>{
                                ChangeTutoScene(SCENE_NAME.UnitV2);
                            });
                        }
                    }
                    else
                    {
                        // Step 3 finds the leader of the current party. leaderIndex 1 to 4 selects
                        // unit01_id to unit04_id; for example, leaderIndex 2 reads unit02_id. Any
                        // other index leaves leaderUnitId at 0.
                        PartyData party = Singleton<GameDataManager>.Instance.partyData.GetData(Singleton<GameDataManager>.Instance.userData.CurrentPartyId);
                        int leaderIndex = party.leaderIndex;
                        long leaderUnitId = 0;
                        if(leaderIndex == 1)
                        {
                            leaderUnitId = party.unit01_id;
                        }
                        else if(leaderIndex == 2)
                        {
                            leaderUnitId = party.unit02_id;
                        }
                        else if(leaderIndex == 3)
                        {
                            leaderUnitId = party.unit03_id;
                        }
                        else if(leaderIndex == 4)
                        {
                            leaderUnitId = party.unit04_id;
                        }
                        // If the leader has the chosen accessory equipped, the ARTIFACT tutorial
                        // advances to 4 before UnitV2 opens; otherwise UnitV2 opens and the step
                        // stays at 3.
                        if(Singleton<GameDataManager>.Instance.userUnitData.GetData(leaderUnitId).accessories_id == accessory.id)
                        {
                            Singleton<GameDataManager>.Instance.userData.SaveEachTutorial(TutorialController.EachTutorialType.ARTIFACT, 4,()=>{
                                ChangeTutoScene(SCENE_NAME.UnitV2);
                            });
                        }
                        else
                        {
                            ChangeTutoScene(SCENE_NAME.UnitV2);
                        }
                    }
                    // Every step from 2 to 4 reports true here, even when the scene change waits
                    // on a save callback.
                    return true;
                }
                // Tutorial 99 with tutoArtifact outside 1 to 4 requests nothing.
                return false;
            }

            // Same routing as above, but it runs after END has been saved, and inside a callback
            // that cannot return a bool.
            Singleton<GameDataManager>.Instance.userData.SaveUserTutorialData(TutorialController.TutorialType.END,()=>{
                if(Singleton<GameDataManager>.Instance.userData.tutoArtifact == 1)
                {
                    ChangeTutoScene(SCENE_NAME.Solo);
                }
                else if(Singleton<GameDataManager>.Instance.userData.tutoArtifact >= 2 && Singleton<GameDataManager>.Instance.userData.tutoArtifact <= 4)
                {
                    UserAccessoryData accessory = null;
                    foreach(var uad in Singleton<GameDataManager>.Instance.userAccessoryData.Data)
                    {
                        int upgradeId = CacheManager.AccessoryUpgradeMasterData[uad.Value.accessoryDM.id.ToString()][uad.Value.rank.ToString()].id;
                        if(upgradeId == 207 || upgradeId == 206)
                        {
                            accessory = uad.Value;
                            break;
                        }
                    }
                    if(accessory == null)
                    {
                        // A missing accessory falls back to Mypage here, and this return leaves
                        // only the lambda.
                        ChangeTutoScene(SCENE_NAME.Mypage);
                        return;
                    }
                    SingletonMonoBehaviour<FooderController>.Instance.SetGuildLockText();
                    SingletonMonoBehaviour<FooderController>.Instance.SetMultiLockText();
                    if(Singleton<GameDataManager>.Instance.userData.tutoArtifact == 4)
                    {
                        ChangeTutoScene(SCENE_NAME.UnitV2);
                    }
                    else if(Singleton<GameDataManager>.Instance.userData.tutoArtifact == 2)
                    {
                        int upgradeId = CacheManager.AccessoryUpgradeMasterData[accessory.accessoryDM.id.ToString()][accessory.rank.ToString()].id;
                        if(upgradeId == 206)
                        {
                            ChangeTutoScene(SCENE_NAME.UnitV2);
                        }
                        else if(upgradeId == 207)
                        {
                            Singleton<GameDataManager>.Instance.userData.SaveEachTutorial(TutorialController.EachTutorialType.ARTIFACT, 3,()=>{
                                ChangeTutoScene(SCENE_NAME.UnitV2);
                            });
                        }
                    }
                    else
                    {
                        // This leader lookup mirrors the synchronous branch above, including
                        // leaderUnitId staying 0 for an index outside 1 to 4.
                        PartyData party = Singleton<GameDataManager>.Instance.partyData.GetData(Singleton<GameDataManager>.Instance.userData.CurrentPartyId);
                        int leaderIndex = party.leaderIndex;
                        long leaderUnitId = 0;
                        if(leaderIndex == 1)
                        {
                            leaderUnitId = party.unit01_id;
                        }
                        else if(leaderIndex == 2)
                        {
                            leaderUnitId = party.unit02_id;
                        }
                        else if(leaderIndex == 3)
                        {
                            leaderUnitId = party.unit03_id;
                        }
                        else if(leaderIndex == 4)
                        {
                            leaderUnitId = party.unit04_id;
                        }
                        if(Singleton<GameDataManager>.Instance.userUnitData.GetData(leaderUnitId).accessories_id == accessory.id)
                        {
                            Singleton<GameDataManager>.Instance.userData.SaveEachTutorial(TutorialController.EachTutorialType.ARTIFACT, 4,()=>{
                                ChangeTutoScene(SCENE_NAME.UnitV2);
                            });
                        }
                        else
                        {
                            ChangeTutoScene(SCENE_NAME.UnitV2);
                        }
                    }
                }
                else
                {
                    // tutoArtifact outside 1 to 4 ends the tutorial flow on Mypage.
                    ChangeTutoScene(SCENE_NAME.Mypage);
                }
            });
            return true;
        }
        // 遷移先シーンの取得！
        

    
        switch(GetTutoType())
        {
            // DOWNLOAD moves on to TUTO_SCENARIO_1, sends the tutorial "1" event, then opens
            // Adventure; the event and the scene change happen only after the save has completed.
            case TutorialController.TutorialType.DOWNLOAD:
                Singleton<GameDataManager>.Instance.userData.SaveUserTutorialData(TutorialController.TutorialType.TUTO_SCENARIO_1,()=>{
                    FoxPlugin.sendLtvWithParameter(6864, 6862, "tutorial", "1");
                    ChangeTutoScene(SCENE_NAME.Adventure);
                });
                return true;
            // Scenario steps reopen Adventure without saving; the step is expected to change
            // within that scene.
            case TutorialController.TutorialType.SCENARIO_1_A:
            case TutorialController.TutorialType.SCENARIO_1_B:
            case TutorialController.TutorialType.SCENARIO_1_C:
            case TutorialController.TutorialType.TUTO_SCENARIO_1:
            case TutorialController.TutorialType.USER_NAME:
            case TutorialController.TutorialType.TUTO_SCENARIO_2:
                ChangeTutoScene(SCENE_NAME.Adventure);
                return true;
            case TutorialController.TutorialType.BATTLE_1:
                ChangeTutoScene(SCENE_NAME.Battle);
                return true;
            // BATTLE_2 moves on only when a record for quest ("1", "1") exists. Otherwise the
            // battle is opened again with the step unchanged.
            case TutorialController.TutorialType.BATTLE_2:
                //１章の０がクリアされているか
               if(Singleton<GameDataManager>.Instance.userQuestData.GetData("1", "1") == null)
                {
                    ChangeTutoScene(SCENE_NAME.Battle);
                    return true;
                }
                Singleton<GameDataManager>.Instance.userData.SaveUserTutorialData(TutorialController.TutorialType.LVUP_START,()=>{
                    ChangeTutoScene(SCENE_NAME.Solo);
                });
                return true;
            case TutorialController.TutorialType.BATTLE_3:
                // BATTLE_3 works the same way with quest ("2", "1"), but advances to WORLD_3,
                // which the case below maps to Solo on later calls.
                if(Singleton<GameDataManager>.Instance.userQuestData.GetData("2", "1") == null)
                {
                    ChangeTutoScene(SCENE_NAME.Battle);
                    return true;
                }
                Singleton<GameDataManager>.Instance.userData.SaveUserTutorialData(TutorialController.TutorialType.WORLD_3,()=>{
                    FoxPlugin.sendLtvWithParameter(6864, 6862, "tutorial", "15");
                    ChangeTutoScene(SCENE_NAME.Solo);
                });
                
                return true;
            case TutorialController.TutorialType.LVUP_START:
            case TutorialController.TutorialType.WORLD_3:
            case TutorialController.TutorialType.WORLD_1:
                ChangeTutoScene(SCENE_NAME.Solo);
                return true;
            case TutorialController.TutorialType.WORLD_2:
                //　デッキの２、３が入っていなかったら
                if(Singleton<GameDataManager>.Instance.partyData.Data[0].unit02_id == 0 || Singleton<GameDataManager>.Instance.partyData.Data[0].unit03_id == 0)
                {
                    ChangeTutoScene(SCENE_NAME.Solo);
                }
                else
                {
                    Singleton<GameDataManager>.Instance.userData.SaveUserTutorialData(TutorialController.TutorialType.SCENARIO_1_B,()=>{
                        ChangeTutoScene(SCENE_NAME.Adventure);
                    });
                }
                return true;
                
            case TutorialController.TutorialType.MYPAGE_1:
            case TutorialController.TutorialType.MYPAGE_2:
                SingletonMonoBehaviour<FooderController>.Instance.SetMultiLockText();
                SingletonMonoBehaviour<FooderController>.Instance.SetGuildLockText();
                ChangeTutoScene(SCENE_NAME.Mypage);
                return true;

            case TutorialController.TutorialType.OPENING:
                // The opening scene plays only when IsAppleAPP is false and isOpMovie is true.
                // Otherwise the step jumps to WORLD_1 and Solo opens; the unbraced else covers
                // just that one save call.
                if (!Singleton<Config>.Instance.IsAppleAPP && Singleton<Config>.Instance.isOpMovie)
                    ChangeTutoScene(SCENE_NAME.Opening);
                else
                    Singleton<GameDataManager>.Instance.userData.SaveUserTutorialData(TutorialController.TutorialType.WORLD_1,()=>{
                    ChangeTutoScene(SCENE_NAME.Solo);
                });
                return true;
            case TutorialController.TutorialType.LVUP:

                // Uses the slot 1 unit of the first party. It advances when GetNum() is 25 or that
                // unit's level is at least 5. For example, level 4 with a stored number of 10
                // reopens UnitV2 unsaved, while level 5 saves LVUP_END and sends event "10".
                UserUnitData unit = Singleton<GameDataManager>.Instance.userUnitData.GetData(Singleton<GameDataManager>.Instance.partyData.Data [0].unit01_id);
                if (Singleton<TutorialManager>.Instance.GetNum () == 25 || (unit != null && unit.level >= 5)) {
                    Singleton<GameDataManager>.Instance.userData.SaveUserTutorialData (TutorialController.TutorialType.LVUP_END, () => {
                        FoxPlugin.sendLtvWithParameter (6864, 6862, "tutorial", "10");
                        ChangeTutoScene (SCENE_NAME.UnitV2);
                    });
                } else {
                    ChangeTutoScene (SCENE_NAME.UnitV2);
                }
                return true;
            case TutorialController.TutorialType.LVUP_END:
                ChangeTutoScene(SCENE_NAME.UnitV2);
                return true;

            case TutorialController.TutorialType.GACHA:
                ChangeTutoScene(SCENE_NAME.Gacha);
                return true;
            // END and any stored value without a case fall here, so no tutorial scene is
            // requested.
            default:
                return false;
        }

    }


    /// <summary>
    /// The coroutine is started by its name as a string, so renaming ChangeTutoSceneCoroutine
    /// breaks this call only at run time.
    /// </summary>
    public void ChangeTutoScene (SCENE_NAME name) {
        StartCoroutine ("ChangeTutoSceneCoroutine", name);
    }

    IEnumerator ChangeTutoSceneCoroutine (SCENE_NAME name) {

        // The loading window is shown only when master data is still missing. The loop then polls
        // once per frame until everything has loaded, and removes the window before the switch.
        if(!CacheManager.IsAllMasterLoaded())
        {
            Singleton<GameUIManager>.Instance.ctrlLoading.MakeSmallLoadingWindow(LoadingController.LoadType.Load);
            while(!CacheManager.IsAllMasterLoaded())
            {
                yield return 0;
            }
            Singleton<GameUIManager>.Instance.ctrlLoading.DestroyLoadingWindow();
        }
        Singleton<GameSceneManager>.Instance.ChangeScene (name);
    }

    /// <summary>
    /// Passing null makes a tap on the skip area fire the "TapFlag" animator trigger instead of
    /// calling a custom handler.
    /// </summary>
    public IEnumerator MakeMovieObj(UnityEngine.Events.UnityAction action)
    {
        yield return StartCoroutine(MakeMovieObj(action,null));
    }

    public IEnumerator MakeMovieObj(UnityEngine.Events.UnityAction action, UnityEngine.Events.UnityAction<OpMoviePlayer> tapAreaAction)
    {
        // The overlay is parented to the UI canvas, its RectTransform is reset through
        // InitRectTransform, and it is mirrored vertically by the -1 y scale.
        TutoMovie = Instantiate(TutoMoviePre);
        TutoMovie.transform.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
        Singleton<GameUIManager>.Instance.InitRectTransform(TutoMovie);
        TutoMovie.GetComponent<RectTransform>().localScale = new Vector3(1f,-1f,1f);
        var op = TutoMovie.GetComponent<OpMoviePlayer>();

        var rawImage = op.TargetTexture;
        // The movie image stays hidden until the player's status reaches Playing.
        rawImage.enabled = false;
        yield return StartCoroutine(op.Load());
        // EndCallback is assigned after Load completes but before Play starts.
        op.EndCallback = action;

        // A custom tap handler receives the player itself, so it can act on that player.
        if (tapAreaAction != null)
            op.SkipTapArea.onClick.AddListener(() => { tapAreaAction(op); });
        else
            op.SkipTapArea.onClick.AddListener(() => { op.SkipAnimator.SetTrigger("TapFlag");});
        // Play is started without waiting for it to finish; the loop below polls the status once
        // per frame.
        StartCoroutine(op.Play());
        while (op.status != CriManaPlayer.Status.Playing)
        {
            // A movie in error has already ended through EndCallback.
            if (op.status == CriManaPlayer.Status.Error) yield break;
            yield return 0;
        }
        rawImage.enabled = true;
        // The UV rect takes the absolute texture scale, dropping any negative sign. For example, a
        // mainTextureScale of (0.9375, -0.5625) gives a uvRect from (0, 0) of size (0.9375,
        // 0.5625).
        var size = new Vector2(
            Mathf.Abs(op.moviePlayer.movieMaterial.mainTextureScale.x),
            Mathf.Abs(op.moviePlayer.movieMaterial.mainTextureScale.y));

        op.TargetTexture.uvRect = new Rect(Vector2.zero, size);
    }

    /// <summary>
    /// When no overlay exists, this only sets the field to null.
    /// </summary>
    public void DestroyOpening () {

            if(TutoMovie != null)
            {
        MonoBehaviourCustom.Destroy(TutoMovie);
            }
            TutoMovie = null;
    }

    //スキル解放の流れ
    //　1.userdataのSkillUpGradeTutoを見る　1の場合はスキル解放のtutorialへ
    //　2.セーブデータのSkillUpGradeをみる　1の場合スキル解放のチュートリアルへ
    //          もし何も入っていないか、０ 1-1
    //          スキル解放できるクエストをやっていない場合２　　
    //           スキル解放できるキャラクターを持っていない場合２

    //            0 を登録する　１を０を参照する場所、アプリスタート時
    //            SkillUpGradeTutoチュートリアルの開始スタート値
    //          セーブデータのSkillUpGradeチュートリアル開始の状態の定義


    public void SetSkillUpGradeData(int id)
    {
        // The key is the user id joined to "SkillUpGradeTuto", so each account on a device keeps
        // its own value; an Id of 1234 gives "1234SkillUpGradeTuto".
        PlayerPrefs.SetInt(Singleton<GameDataManager>.Instance.userData.Id + "SkillUpGradeTuto", id);
    }

    public int GetSkillUpGradeData()
    {
        // PlayerPrefs.GetInt returns 0 for a missing key, so callers use HasKey to tell an unset
        // value from a stored 0.
        return PlayerPrefs.GetInt(Singleton<GameDataManager>.Instance.userData.Id + "SkillUpGradeTuto");
    }


    //    スキル開放できる状態か
    public bool IsSkillUpGradeFlg()
    {
        // Runs only when the user flag is on and the stored value is unset or at most 0. Any unit
        // with a command rank of 2 or more stores 2 and returns false; otherwise 1 is stored and
        // true is returned. Because both outcomes store a positive value, later calls return
        // false.
        if(Singleton<GameDataManager>.Instance.userData.isSkillUpGradeTuto && (!PlayerPrefs.HasKey(Singleton<GameDataManager>.Instance.userData.Id + "SkillUpGradeTuto") || GetSkillUpGradeData() <= 0))
        {
            foreach(var uud in Singleton<GameDataManager>.Instance.userUnitData.Data)
            {
                for(int i = 0; i < uud.Value.commandList.Count; i++)
                {
                    if(uud.Value.commandList[i] >= 2)
                    {
                        SetSkillUpGradeData(2);
                        return false;
                    }
                }
            }
            SetSkillUpGradeData(1);
            return true;
        }
        return false;
    }
    //    スキル開放チュートリアルを入れる
    public bool GetTutoSkillUpGrade()
    {
        // Returns false when the user flag is off or a stored value exists that is not 1. A stored
        // 1 returns true straight away (below) without rescanning units.
        if(!Singleton<GameDataManager>.Instance.userData.isSkillUpGradeTuto || (PlayerPrefs.HasKey(Singleton<GameDataManager>.Instance.userData.Id + "SkillUpGradeTuto") && GetSkillUpGradeData() != 1))
        {
            return false;
        }
        if(!PlayerPrefs.HasKey(Singleton<GameDataManager>.Instance.userData.Id + "SkillUpGradeTuto"))
        {
            // With no stored value, the highest GetTutoSkillData result over all units is kept.
            // Only exactly 1 stores 1 and returns true. A result of 0 or 2 is stored and returns
            // false, and since it is not 1, every later call here also returns false, while
            // IsSkillUpGradeFlg still treats a stored 0 as unset.
            int skillCount = 0;
            foreach(var uud in Singleton<GameDataManager>.Instance.userUnitData.Data)
            {
                skillCount = skillCount < GetTutoSkillData(uud.Value) ? GetTutoSkillData(uud.Value) : skillCount;
            }
            if(skillCount == 1)
            {
                SetSkillUpGradeData(1);
                return true;
            }
            else
            {
                SetSkillUpGradeData(skillCount);
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Returns 2 as soon as any skill's command rank is 2 or more. Otherwise it returns 1 if some
    /// skill's needed level is at or below the unit's level, and 0 if none is.
    /// </summary>
    private int GetTutoSkillData(UserUnitData uud)
    {
        var idDic =  uud.GetSkillIDDic();
        var rankDic = uud.GetSkillRankDic();
        Dictionary<int, Dictionary<int, Battle.Skill>> skills = ComboExtensions.GetSkills(uud.unitDM.id, idDic, rankDic);
        bool canUpgrade = false;

        foreach (var sd in skills)
		{
			foreach (var skill in sd.Value)
			{
                //スキル研究を必要としているレベルになったなら
                if(uud.commandList[skill.Value.Index] >= 2)
                {
                    // This early return makes 2 win over 1, even when 1 was already possible for
                    // an earlier skill.
                    return 2;
                }
                // GetNeedLevel returns 0 when no unlock row matches, and 0 is at or below any
                // level of 0 or more, so an unmatched skill counts as upgradable.
                var neededtLEvel = GetNeedLevel(skill.Value.Index,uud.commandList[skill.Value.Index], uud.unitDM.rarity);
                if(neededtLEvel <= uud.level)
                {
                    canUpgrade = true;
                }
                
            }
        }
        if(canUpgrade)
        {
            return 1;
        }

        return 0;
    }


    //スキルランクから読み取る
    public int GetNeedLevel(int commandIndex, int rank, int rarity)
    {
        // Looks at the unlock rows for the rarity in the order Values enumerates them, and takes
        // the first row whose command column for commandIndex is greater than rank. For example,
        // with commandIndex 1 and rank 1, rows with command02 values 1, 2, 3 at levels 1, 10, 20
        // give level 10. A commandIndex outside 0 to 6 never matches, so the method returns 0.
        var UnitUnlockMasterData = CacheManager.UnitUnlockMasterData[rarity.ToString()];
        UnitUnlockDataModel data = null;
        foreach(var uumd in UnitUnlockMasterData.Values)
        {
            bool flg = false;
            switch(commandIndex)
            {
                case 0:
                    if(uumd.command01 > rank)
                    {
                        flg = true;
                    }
                    break;
                case 1:
                    if(uumd.command02 > rank)
                    {
                        flg = true;
                    }
                    break;
                case 2:
                    if(uumd.command03 > rank)
                    {
                        flg = true;
                    }
                    break;
                case 3:
                    if(uumd.command04 > rank)
                    {
                        flg = true;
                    }
                    break;
                case 4:
                    if(uumd.command05 > rank)
                    {
                        flg = true;
                    }
                    break;
                case 5:
                    if(uumd.command06 > rank)
                    {
                        flg = true;
                    }
                    break;
                case 6:
                    if(uumd.command07 > rank)
                    {
                        flg = true;
                    }
                    break;
            }
            if(flg)
            {
                data = uumd;
                break;
            }
        }
        if(data == null)
        {
            return 0;
        }
        return data.lv;
    }


}
