/*
 * Drives the unit voice gallery. Init starts a coroutine that downloads and binds the unit's voice
 * archive, records any voices the unit's progress has newly earned, then builds one request per
 * active master row and shows the counts. Buttons appear afterwards, one per frame, as each cue
 * sheet is added, and pressing one goes through PlayVoice, which keeps one highlighted button and
 * one icon timer. Unlock state lives in GameDataManager's userUnitVoiceData, keyed by the unit id
 * string and holding unlock_type ints. The lock checks read it and registerUserUnlockVoice writes
 * it. Destroying the object cancels queued sheets, unloads the voices and destroys the buttons.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class UnitDetailVoiceController : Singleton<UnitDetailVoiceController>
{
    public Text UnitName;
    public Text ReleaseNum;
    public Text LimitNum;
    public RawImage UnitImage;
    public RawImage JobIcon;
    public GameObject VoiceButtonPrefab;
    public GameObject Grid;
    public Animator SceneAnim;

    /// <summary>
    /// Full back-transition length in seconds; BackButtonCoroutine waits half of it (0.15 s) before
    /// switching the scene animation and half after.
    /// </summary>
    float AnimTime = 0.3f;

    /// <summary>
    /// Built once in init and read by index in step with the buttons loadUnitVoice creates, so
    /// request i is shown on the button numbered i + 1.
    /// </summary>
    List<UnitVoiceButtonV2.Request> requestList;
    List<GameObject> buttonList;

    int unitId;
    CriSheetQueue sheetQueue;
    CriSoundLoader soundLoader;
    CriSoundManager soundManager;
    // CRI版ボイス
    UnitVoiceButtonV2 currentPlayButton;
    Coroutine currentCoroutine;

    public void Init()
    {
        // Created here so that loadUnitVoice and OnDestroy have a list even when the unit has no
        // voice data.
        buttonList = new List<GameObject>();
        StartCoroutine(init());
        // These cached references are what unloadVoice uses during OnDestroy, where each one is
        // null-checked.
        sheetQueue = Singleton<CriSheetQueue>.Instance;
        soundLoader = Singleton<CriSoundLoader>.Instance;
        soundManager = Singleton<CriSoundManager>.Instance;
    }

    IEnumerator BackButtonCoroutine()
    {
        // The back button is re-enabled only after both halves of the 0.3 s exit have passed and
        // the collider is gone.
        Singleton<UnitDetailInstanceV2>.Instance.InstanceUnitDetailCollider();
        Singleton<BackButtonManager>.Instance.SetEneble(false);
        SceneAnim.SetBool("SceneAnimFlag", false);
        yield return new WaitForSeconds(AnimTime / 2);
        Singleton<UnitDetailMainControllerV2>.Instance.SetSceneAnimation(4);
        yield return new WaitForSeconds(AnimTime / 2);
        Singleton<UnitDetailInstanceV2>.Instance.DestroyUnitDetailCollider();
        Singleton<BackButtonManager>.Instance.SetEneble(true);
        Singleton<UnitDetailInstanceV2>.Instance.DestroyVoiceList();
    }

    IEnumerator init()
    {

        // Two copies of the same id: the local is passed down the coroutine chain, while the field
        // unitId is what updateUnlockUnitVoice, getUnlockType and OnDestroy read.
        var unit_id = Singleton<UnitDetailDataV2>.Instance.Data.unitDM.id;
        unitId = Singleton<UnitDetailDataV2>.Instance.Data.unitDM.id;

        // isConnect stays true from here until one of the two exits below clears it, including
        // while retry popups are up.
        Singleton<GameUIManager>.Instance.ctrlLoading.MakeSmallLoadingWindow(LoadingController.LoadType.Connect);
        Singleton<GameDataManager>.Instance.isConnect = true;
        // A unit with no voice master data leaves an empty gallery. This path also registers the
        // back button and clears isConnect.
        if (!CacheManager.UnitVoiceListMasterData.ContainsKey(unit_id.ToString()))
        {
            Singleton<GameUIManager>.Instance.ctrlLoading.DestroyLoadingWindow();
            Singleton<BackButtonManager>.Instance.SetEvent(this, () =>
            {
                StartCoroutine("BackButtonCoroutine");
            });
            Singleton<GameDataManager>.Instance.isConnect = false;
            yield break;
        }

        // Each stage waits on a flag that its callback clears. InstallCheck and BindCheck call
        // back only on success, so after a failure this loop keeps polling while the retry popup
        // is shown, and the retried coroutine's success clears the same flag.
        var isLoad = true;
        StartCoroutine(InstallCheck(unit_id, () =>
        {
            isLoad = false;
        }));
        while (isLoad)
        {
            yield return null;
        }

        isLoad = true;
        StartCoroutine(BindCheck(unit_id, () =>
        {
            isLoad = false;
        }));
        while (isLoad)
        {
            yield return null;
        }

        // Order matters: updateUnlockUnitVoice records newly earned unlocks locally before
        // loadUnitVoiceAllSheet reads the lock state, so those voices already show as unlocked.
        updateUnlockUnitVoice();
        requestList = loadUnitVoiceAllSheet(unit_id);
        // Not awaited: the counts and the back button are set up at once while buttons keep
        // arriving one per frame.
        StartCoroutine(loadUnitVoice(unit_id));
        setVoiceButton();

        Singleton<GameUIManager>.Instance.ctrlLoading.DestroyLoadingWindow();

        Singleton<BackButtonManager>.Instance.SetEvent(this, () =>
        {
            StartCoroutine("BackButtonCoroutine");
        });
        Singleton<GameDataManager>.Instance.isConnect = false;
    }

    IEnumerator InstallCheck(int unit_id, UnityAction callback)
    {
        // D4 pads the id to four digits, so unit 12 gives 0012CharacterVoice.cpk.
        var path = string.Format("{0:D4}CharacterVoice.cpk", unit_id);
        var isLoad = true;
        var isError = false;
        string errorMessage = string.Empty;

        yield return StartCoroutine(Singleton<CriInstallManager>.Instance.DownloadFile(path, CriInstallManager.InstallType.Sound, (string error) =>
        {
            // Both null and an empty string count as success.
            if (error != string.Empty && error != null)
            {
                isError = true;
                errorMessage = error;
            }
            isLoad = false;
        }));

        // The yield above already waits for DownloadFile; this loop also covers a callback that
        // arrives later.
        while (isLoad)
        {
            yield return null;
        }

        if (isError)
        {
            // A timeout offers a retry or a return to the logo scene, and any other error offers
            // only a retry. Both retries restart this coroutine with the same callback, so init's
            // waiting flag is cleared by whichever attempt succeeds.
            if (errorMessage == "timeout")
            {
                Singleton<GameUIManager>.Instance.ctrlPopup.MakeTimeoutPopup("いいえ", () =>
                {
                    StartCoroutine(InstallCheck(unit_id, callback));
                }, () =>
                {
                    StartCoroutine(Singleton<GameSceneManager>.Instance.GotoLogo());
                });
            }
            else
            {
                Singleton<GameUIManager>.Instance.ctrlPopup.MakePostRetryPopup(null, null, (x, y) =>
                {
                    StartCoroutine(InstallCheck(unit_id, callback));
                });
            }
            yield break;
        }
        callback();
    }

    IEnumerator BindCheck(int unit_id, UnityAction callback)
    {
        var isLoad = true;
        var isError = false;
        // Same flag-and-retry shape as InstallCheck, but the error text is not kept and every
        // failure gets the asset retry popup.
        yield return StartCoroutine(Singleton<CriSoundInstaller>.Instance.BindAndLoad(unit_id, (string error) =>
        {
            if (error != string.Empty && error != null)
            {
                isError = true;
            }
            isLoad = false;
        }));

        while (isLoad)
        {
            yield return null;
        }

        if (isError)
        {
            Singleton<GameUIManager>.Instance.ctrlPopup.MakeAssetRetryPopup(null, (request) =>
            {
                StartCoroutine(BindCheck(unit_id, callback));
            });
            yield break;
        }
        callback();
    }

    void SetUI()
    {
        UnitName.text = Singleton<UnitDetailDataV2>.Instance.Data.unitDM.name;
        string jobImagePath = Singleton<UnitDetailDataV2>.Instance.UnitData.job_id.Complete(4);
        // Both RawImages reuse a UIAssetLoadController, adding one on first use, and call
        // DestroyAssetLoadParentObj before each load.
        UIAssetLoadController assetLoadController = JobIcon.GetComponent<UIAssetLoadController>();
        if (assetLoadController == null)
        {
            assetLoadController = JobIcon.gameObject.AddComponent<UIAssetLoadController>();
        }
        assetLoadController.LoadUIsize = LoadingController.LOAD_UI_SIZE.L48x48;
        assetLoadController.DestroyAssetLoadParentObj();
        assetLoadController.Load("/Image/icon/job_mini/jo" + jobImagePath + "_mini_tex", false, true);

        UIAssetLoadController controller = UnitImage.GetComponent<UIAssetLoadController>();
        if (controller == null)
        {
            controller = UnitImage.gameObject.AddComponent<UIAssetLoadController>();
        }
        controller.LoadUIsize = LoadingController.LOAD_UI_SIZE.L64x64;
        controller.DestroyAssetLoadParentObj();
        UnitAssetPath data = new UnitAssetPath(Singleton<UnitDetailDataV2>.Instance.UnitData.id);
        string unit_id = Singleton<UnitDetailDataV2>.Instance.UnitData.id.Complete(4);
        // The upper-body texture and its separate alpha texture are loaded together, from paths
        // the GameManager icon loader builds from the unit id.
        controller.LoadWithAlpha(
            GMSingleton<GameManager>.Instance.IconLoader.GetUnitUpperBodyAssetPath(data),
            GMSingleton<GameManager>.Instance.IconLoader.GetAlfaUnitUpperBodyAssetPath(data));
    }

    void setVoiceCountUI(List<UnitVoiceButtonV2.Request> requestList)
    {
        // LimitNum shows the number of active voices and ReleaseNum the unlocked ones: 10 requests
        // with 3 locked show 10 and 7.
        LimitNum.text = requestList.Count.ToString();
        int releaseNum = 0;
        foreach (var request in requestList)
        {
            if (!request.isLock)
            {
                releaseNum++;
            }
        }
        ReleaseNum.text = releaseNum.ToString();
    }
    void setVoiceButton()
    {
        setVoiceCountUI(requestList);
    }

    /// <summary>
    /// ユニットのボイスを全て取得して配列に詰めて返す
    /// </summary>
    List<UnitVoiceButtonV2.Request> loadUnitVoiceAllSheet(int unitId)
    {
        List<UnitVoiceButtonV2.Request> retList = new List<UnitVoiceButtonV2.Request>();
        // init only reaches this call after confirming that the unit id key exists.
        var data = CacheManager.UnitVoiceListMasterData[unitId.ToString()];
        foreach (var item in data)
        {
            // Rows with active 0 are skipped here and in loadUnitVoice alike. Both loops must
            // filter the same way and walk the dictionary in the same order, or requestList[index]
            // would pair a button with the wrong cue.
            if(item.Value.active == 0)
            {
                continue;
            }
            UnitVoiceButtonV2.Request req = new UnitVoiceButtonV2.Request();
            req.userUnit = Singleton<UnitDetailDataV2>.Instance.Data;
            req.cueSheet = item.Value.cuesheet_name;
            req.cueName = item.Value.cue_name;
            // isLock is true for a voice this user has not unlocked.
            req.isLock = checkLock(Singleton<UnitDetailDataV2>.Instance.Data.unitDM.id, item.Value.unlock_type);
            req.controller = this;
            retList.Add(req);
        }
        return retList;
    }

    /// <summary>
    /// アンロック判定が反転しているためtrueで条件解禁かを判定
    /// </summary>
    bool checkLock(int unit_id, int unlock_type)
    {
        // Example: with user data mapping "12" to [1, 3], unlock_type 3 gives false (playable) and
        // 2 gives true; a unit with no entry is locked for every type.
        var unlockVoice = Singleton<GameDataManager>.Instance.userUnitVoiceData.Data;
        if (!unlockVoice.ContainsKey(unit_id.ToString()))
        {
            return true;
        }
        return !unlockVoice[unit_id.ToString()].Contains(unlock_type);
    }

    /// <summary>
    /// ユニットのボイスを読み込む
    /// </summary>
    IEnumerator loadUnitVoice(int unit_id)
    {
        Dictionary<string, UnitVoiceListDataModel> UnitVoice = CacheManager.UnitVoiceListMasterData[unit_id.ToString()];
        string cpkFilePath = Singleton<CriSoundLoader>.Instance.GetUnitCpkFilePath(unit_id);

        int index = 0;
        foreach (var buf in UnitVoice)
        {
            if(buf.Value.active == 0)
            {
                continue;
            }
            // Stops adding buttons once the unit's voice set is no longer bound, leaving the
            // gallery partly filled.
            if(!Singleton<CriSoundInstaller>.Instance.BindUnitDic.ContainsKey(unit_id))
            {
                break;
            }
            // The .acb and .awb files are both named after the cue sheet and sit under the unit's
            // cpk path.
            Singleton<CriSoundLoader>.Instance.AddCueSheet(buf.Value.cuesheet_name
                , cpkFilePath + buf.Value.cuesheet_name + ".acb", cpkFilePath + buf.Value.cuesheet_name + ".awb");
            // One sheet per frame spreads the loading out, so the screen can be closed before this
            // loop ends.
            yield return null;

            // Unity's == null is true once Grid has been destroyed, so leaving mid-load cancels
            // the remaining queued sheets and ends the loop.
            if (Grid == null)
            {
                // 画面を抜けたので
                Singleton<CriSheetQueue>.Instance.CancelAll();
                break;
            }
            UnitVoiceButtonV2.Request request = requestList[index];
            GameObject obj = Instantiate(VoiceButtonPrefab);
            obj.transform.SetParent(Grid.transform);
            Singleton<GameUIManager>.Instance.InitRectTransform(obj, Vector3.one);
            UnitVoiceButtonV2 controller = obj.GetComponent<UnitVoiceButtonV2>();
            // Buttons are numbered from 1 in display order.
            request.num = index + 1;
            controller.Set(request);
            index++;
            buttonList.Add(obj);
        }
    }

    void unloadVoice(int unit_id)
    {
        if (sheetQueue != null)
        {
            // Sheets still queued from loadUnitVoice are cancelled before unloading starts.
            sheetQueue.CancelAll();
        }
        if (soundLoader != null)
        {
            // Started on soundLoader rather than here, because coroutines run by this component
            // stop when it is destroyed, and this runs from OnDestroy.
            soundLoader.StartCoroutine(soundLoader.UnloadVoiceList(unit_id, soundManager));
        }
    }

    public void PlayVoice(UnitVoiceButtonV2 button)
    {
        if (currentPlayButton != null)
        {
            // 一つ前に選択してた奴のアニメーションを元に戻す
            currentPlayButton.OnIcon.gameObject.SetActive(false);
        }
        // A running timer must be stopped, or it would later hide the newly selected button's icon
        // early.
        if (currentCoroutine != null)
        {
            StopCoroutine(currentCoroutine);
        }
        currentPlayButton = button;

        currentPlayButton.OnIcon.gameObject.SetActive(true);
        // Any voice still playing is cut off before the new cue starts.
        Singleton<CriSoundManager>.Instance.Voice2DSource.StopSound();
        Singleton<CriSoundManager>.Instance.PlayVoice2D(button.request.cueSheet, button.request.cueName);
        currentCoroutine = StartCoroutine(OnIconButton(currentPlayButton));
    }

    IEnumerator OnIconButton(UnitVoiceButtonV2 button)
    {
        // The wait equals the cue length reported by CriSoundManager, so the highlight lasts while
        // the voice plays.
        float time = Singleton<CriSoundManager>.Instance.getSoundWaitForSeconds(button.request.cueSheet, button.request.cueName);

        yield return new WaitForSeconds(time);

        // currentPlayButton still equals button here, because PlayVoice stops this coroutine
        // before switching buttons.
        currentPlayButton.OnIcon.gameObject.SetActive(false);
    }

    protected override void OnDestroy()
    {
        // unitId is already set, because init assigns it before its first yield, which
        // StartCoroutine reaches inside Init.
        unloadVoice(unitId);
        foreach (var item in buttonList)
        {
            if (item != null)
            {
                // DestroyImmediate removes the buttons within this call rather than at the end of
                // the frame.
                DestroyImmediate(item);
            }
        }

        base.OnDestroy();
    }

    /// <summary>
    /// ボイスのアンロック判断を行う
    /// </summary>
    void updateUnlockUnitVoice()
    {
        // Checks six progress milestones in turn. Each one unlocks only if its master row exists,
        // is active and is still locked for this user.
        UserUnitData data = Singleton<UnitDetailDataV2>.Instance.Data;

        List<UnitVoiceListDataModel> unitVoiceList = new List<UnitVoiceListDataModel>(CacheManager.UnitVoiceListMasterData[unitId.ToString()].Values);
        //レベルアップ
        string cueSheet = getCueName(unitId, CriSoundModel.EtcVoice.LevelUp);
        // Here the row is matched on cuesheet_name, while unlockUnitVoice matches the same
        // generated string against cue_name.
        UnitVoiceListDataModel dbacueSheet = unitVoiceList.Find(x => x.cuesheet_name == cueSheet);
        if (dbacueSheet != null
            && data.level > 1
            && isLockVoice(unitId, dbacueSheet.unlock_type)
            && dbacueSheet.active == 1)
        {
            unlockUnitVoice(unitId, CriSoundModel.EtcVoice.LevelUp);
        }
        //Lv最大
        cueSheet = getCueName(unitId, CriSoundModel.EtcVoice.LevelMax);
        dbacueSheet = unitVoiceList.Find(x => x.cuesheet_name == cueSheet);
        if (dbacueSheet != null
            && data.level == data.max_lv
            && isLockVoice(unitId, dbacueSheet.unlock_type)
            && dbacueSheet.active == 1)
        {
            unlockUnitVoice(unitId, CriSoundModel.EtcVoice.LevelMax);
        }
        //限界突破
        cueSheet = getCueName(unitId, CriSoundModel.EtcVoice.BreakLimit);
        dbacueSheet = unitVoiceList.Find(x => x.cuesheet_name == cueSheet);
        if (dbacueSheet != null
            && data.limit_over_num > 0
            && isLockVoice(unitId, dbacueSheet.unlock_type)
            && dbacueSheet.active == 1)
        {
            unlockUnitVoice(unitId, CriSoundModel.EtcVoice.BreakLimit);
        }
        //能力解放
        cueSheet = getCueName(unitId, CriSoundModel.EtcVoice.AbilityRelease);
        dbacueSheet = unitVoiceList.Find(x => x.cuesheet_name == cueSheet);
        if (dbacueSheet != null)
        {
            UnitUnlockDataModel unitUnlockDM = data.GetUnitUnlock();
            // Any one of the four ability flags set to 1 is enough.
            var abilityFlag = unitUnlockDM.ability01 == 1 || unitUnlockDM.ability02 == 1 || unitUnlockDM.ability03 == 1 || unitUnlockDM.ability04 == 1;
            if (abilityFlag
                && isLockVoice(unitId, dbacueSheet.unlock_type)
                && dbacueSheet.active == 1)
            {
                unlockUnitVoice(unitId, CriSoundModel.EtcVoice.AbilityRelease);
            }
        }
        //コマンドスキル強化
        cueSheet = getCueName(unitId, CriSoundModel.EtcVoice.SkillUpgrade);
        dbacueSheet = unitVoiceList.Find(x => x.cuesheet_name == cueSheet);
        if (dbacueSheet != null)
        {
            // True if any command skill level is above 1, for example [1, 2, 1].
            bool limitSkillUpgradeFlag = data.commandList.Exists(x => x > 1);
            if (limitSkillUpgradeFlag
                && isLockVoice(unitId, dbacueSheet.unlock_type)
                && dbacueSheet.active == 1)
            {
                unlockUnitVoice(unitId, CriSoundModel.EtcVoice.SkillUpgrade);
            }
        }
        //コマンドスキル解放
        cueSheet = getCueName(unitId, CriSoundModel.EtcVoice.SkillRelease);
        dbacueSheet = unitVoiceList.Find(x => x.cuesheet_name == cueSheet);
        if (dbacueSheet != null)
        {
            UnitUnlockDataModel unitUnlockDM = data.GetUnitUnlock();
            // Only command03 and command07 are checked for release.
            var limitSkillFlag = unitUnlockDM.command03 > 0 || unitUnlockDM.command07 > 0;
            if (limitSkillFlag
                && isLockVoice(unitId, dbacueSheet.unlock_type)
                && dbacueSheet.active == 1)
            {
                unlockUnitVoice(unitId, CriSoundModel.EtcVoice.SkillRelease);
            }
        }
    }

    void unlockUnitVoice(int unitId, CriSoundModel.EtcVoice type)
    {
        // DuplicateGet and NewGet are never unlocked through this path.
        if (type == CriSoundModel.EtcVoice.DuplicateGet || type == CriSoundModel.EtcVoice.NewGet)
        {
            return;
        }

        string cueSheet = getCueName(unitId, type);
        List<UnitVoiceListDataModel> unitVoiceList = new List<UnitVoiceListDataModel>(CacheManager.UnitVoiceListMasterData[unitId.ToString()].Values);
        UnitVoiceListDataModel dbacueSheet = unitVoiceList.Find(x => x.cue_name == cueSheet);
        if (dbacueSheet == null)
        {
            return;
        }

        var unlockVoice = Singleton<GameDataManager>.Instance.userUnitVoiceData.Data;
        // Already-unlocked types return without contacting the server, so repeat visits send
        // nothing.
        if (unlockVoice.ContainsKey(unitId.ToString()) && unlockVoice[unitId.ToString()].Contains(dbacueSheet.unlock_type))
        {
            //アンロック済み
            return;
        }

        //アンロック
        var path = Singleton<GameDataManager>.Instance.GetServerProgramPath() + "api/voice/release";
        var dic_data = new Dictionary<string, string>()
        {
            { "unit_id", unitId.ToString()},
            { "unlock_type", dbacueSheet.unlock_type.ToString()}
        };
        // The request is not awaited. The unlock is recorded locally at once, whatever the server
        // replies, and the lock checks read that record.
        StartCoroutine(Singleton<NetworkManager>.Instance.UdpSend(path, dic_data));
        registerUserUnlockVoice(unitId, dbacueSheet.unlock_type);
    }

    string getCueName(int unitId, CriSoundModel.EtcVoice type)
    {
        // The base name is a format string filled by string.Format below; the six milestone types
        // are formatted with the unit id and the enum's integer value.
        string cueSheet = Singleton<CriSoundLoader>.Instance.GetCueSheetBaseName(UnitVoiceType.Etc);
        if (type == CriSoundModel.EtcVoice.Greeting1)
        {
            cueSheet = string.Format(cueSheet, unitId, 5) + "_A";
        }
        if (type == CriSoundModel.EtcVoice.Greeting2)
        {
            cueSheet = string.Format(cueSheet, unitId, 5) + "_B";
        }
        if (type == CriSoundModel.EtcVoice.Greeting3)
        {
            cueSheet = string.Format(cueSheet, unitId, 5) + "_C";
        }
        else
        {
            cueSheet = string.Format(cueSheet, unitId, (int)type);
        }
        return cueSheet;
    }

    void registerUserUnlockVoice(int unitId, int unlockType)
    {
        // Creates the unit's list on the first unlock and never adds the same type twice, so
        // repeated calls leave it unchanged.
        var userVoice = Singleton<GameDataManager>.Instance.userUnitVoiceData.Data;
        if (!userVoice.ContainsKey(unitId.ToString()))
        {
            userVoice.Add(unitId.ToString(), new List<int>());
        }
        if (!userVoice[unitId.ToString()].Contains(unlockType))
        {
            userVoice[unitId.ToString()].Add(unlockType);
        }
    }

    int getUnlockType(string cueSheetName)
    {
        // Looks up by cue_name among the current unit's rows and returns -1 when no row matches.
        List<UnitVoiceListDataModel> unitVoiceList = new List<UnitVoiceListDataModel>(CacheManager.UnitVoiceListMasterData[unitId.ToString()].Values);
        UnitVoiceListDataModel dbacueSheet = unitVoiceList.Find(x => x.cue_name == cueSheetName);
        if (dbacueSheet == null)
        {
            return -1;
        }
        return dbacueSheet.unlock_type;
    }

    /// <summary>
    /// アンロック判定が反転しているためtrueで条件解禁かを判定
    /// </summary>
    bool isLockVoice(int unitId, int unlockType)
    {
        // Same rule as checkLock: true means still locked.
        var unlockVoice = Singleton<GameDataManager>.Instance.userUnitVoiceData.Data;
        if (!unlockVoice.ContainsKey(unitId.ToString()))
        {
            return true;
        }
        return !unlockVoice[unitId.ToString()].Contains(unlockType);
    }
}
