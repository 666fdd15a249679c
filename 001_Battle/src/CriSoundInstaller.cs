/*
 * Binds sound archives (.cpk files) kept under the persistent data path's "/Sound/" folder, and
 * remembers which binds it made so that later requests can skip work and scene changes can release
 * them. Each Bind method builds the full path, usually checks with FileExists that the file is
 * present, and returns early if an equal path is already recorded. Otherwise it either enqueues a
 * request on CriBindQueue or waits on BindManager.Bind or ForceBind, and stores the successful
 * BindResponse. Results go into BindSoundList, which only AllUnbindSound releases, or
 * SceneBindList, which AllUnbindSceneSound releases. Unit voices, enemy voices and emotion sounds
 * are tracked in dictionaries where a null value marks a bind that is still pending. Awake must
 * run before any other member, because it creates every collection.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System;
using UnityEngine.Events;

/// <summary>
/// A singleton that holds bind bookkeeping for the whole game; BindManager does the actual binding
/// and unbinding.
/// </summary>
public class CriSoundInstaller : Singleton<CriSoundInstaller>
{
    /// <summary>
    /// Holds binds meant to outlive a scene: the group hit-effect, debuff and buff archives, plus
    /// the skill-SE and enemy-voice roots. Only AllUnbindSound releases them.
    /// </summary>
    public List<BindManager.BindResponse> BindSoundList;
    /// <summary>
    /// Holds binds tied to the current scene: BGM, gacha, skill, status, gimmick and single-id
    /// sounds. AllUnbindSceneSound unbinds and empties this list.
    /// </summary>
    public List<BindManager.BindResponse> SceneBindList;

    /// <summary>
    /// Unit voice binds keyed by unit id. A null value is a reservation for a queued bind that has
    /// not answered yet; other callers for the same unit wait on it.
    /// </summary>
    public Dictionary<int, BindManager.BindResponse> BindUnitDic { get; private set; }
    /// <summary>
    /// Enemy voice binds keyed by monster base id, using the same null-means-pending rule as
    /// BindUnitDic.
    /// </summary>
    public Dictionary<int, BindManager.BindResponse> BindEnemyDic { get; private set; }
    /// <summary>
    /// Creates every collection. The dictionaries only get a value here, so a call that reaches
    /// this class before Awake would find them null.
    /// </summary>
    void Awake()
    {
        BindUnitDic = new Dictionary<int, BindManager.BindResponse>();
        BindSoundList = new List<BindManager.BindResponse>();
        SceneBindList = new List<BindManager.BindResponse>();
        BindEmotionDic = new Dictionary<string, BindManager.BindResponse>();
        BindEnemyDic = new Dictionary<int, BindManager.BindResponse>();
    }

    // sceneの遷移先バインドをすべて切ってから遷移する
    public void AllUnbindSceneSound()
    {
        //名前系Cue削除
        Singleton<CriSoundLoader>.Instance.AllRemoveUnitVoiceSheet();
        //ユニットボイスarl削除
        AllUnbindUnitVoice();
        //敵ボイス全削除
        AllUnbindMonsterVoice();
        // シーン毎バインド削除
        if (SceneBindList != null)
        {
            // Each scene bind is released through BindManager by its id.
            foreach (var data in SceneBindList)
            {
                Singleton<BindManager>.Instance.UnBind(data.BindId);
                // The same response can also sit in BindSoundList, so it is taken out there too.
                // This keeps AllUnbindSound from holding an entry whose bind was just released.
                if (BindSoundList.Contains(data))
                    BindSoundList.Remove(data);
            }
            // The list is cleared after the loop, not inside it, because changing a List while a
            // foreach walks it throws.
            SceneBindList.Clear();
        }
        // Emotion SE data is unloaded first, and only then are the emotion archives it came from
        // unbound below.
        Singleton<CriSoundLoader>.Instance.UnLoadEmotionSE();
        // キャラクターのSEがバインドされていたら削除する
        if (BindEmotionDic != null)
        {
            // シーン毎バインド削除
            foreach (var data in BindEmotionDic)
            {
                // A null value is a pending reservation that has no bind id yet, so there is
                // nothing to unbind. Clearing the dictionary afterwards also ends any
                // BindUnitEmotion wait on that name.
                if (data.Value != null)
                {
                    // Releases the emotion archive bound for this file name.
                    Singleton<BindManager>.Instance.UnBind(data.Value.BindId);
                }
            }
            BindEmotionDic.Clear();
        }
    }

    /// <summary>
    /// Drops the cached unit and enemy entries without calling UnBind. The next BindAndLoad or
    /// MonsterBindAndLoad then binds again instead of trusting an id that may already be gone.
    /// </summary>
    public void ClearBindCache()
    {
        // キャッシュしているバインド情報の削除 次回必ずバインドし直す、もしくはすでに遷移前のバインド情報が消えてる可能性がある
        BindUnitDic.Clear();
        // Enemy entries are forgotten the same way, with no UnBind call.
        BindEnemyDic.Clear();
    }

    /// <summary>
    /// Returns a format string, not a path; the unit id fills {0:D4}. For example, unit 12 gives
    /// "0012CharacterVoice.cpk".
    /// </summary>
    private string getUnitVoiceDataPath()
    {
        return "{0:D4}CharacterVoice.cpk";
    }

    /// <summary>
    /// Downloads one unit's voice archive into the sound install area. The coroutine waits for the
    /// download to finish, and progress reports go to progressCallback.
    /// </summary>
    public IEnumerator DownloadUnitVoice(int unitId, UnityAction<CriInstallQueue.Response> progressCallback = null)
    {
        // With voice downloads switched off in Config, the method does nothing.
        if (Singleton<Config>.Instance.isSkipDownloadVoice)
            yield break;
        // Fills the id into the file name, e.g. unit 7 gives "0007CharacterVoice.cpk".
        string filePath = string.Format(getUnitVoiceDataPath(), unitId);
        // DownloadFile is run as a child coroutine and awaited, so the caller resumes only when
        // the download ends.
        yield return StartCoroutine(Singleton<CriInstallManager>.Instance.DownloadFile(filePath, CriInstallManager.InstallType.Sound, null, progressCallback));
    }

    /// <summary>
    /// Binds a unit's voice archive once and reports through callback: string.Empty when voice is
    /// skipped or not loaded, an error text when the file is missing or the bind fails, and null
    /// when the archive is bound. Repeat calls for the same unit reuse the cached bind.
    /// </summary>
    public IEnumerator BindAndLoad(int unitId, UnityAction<string> callback)
    {
        // Skipping happens when downloads are turned off or CriSoundManager reports that voices
        // are not loaded.
        if (Singleton<Config>.Instance.isSkipDownloadVoice || !Singleton<CriSoundManager>.Instance.GetIsLoadVoice())
        {
            // An empty string, unlike null, tells the caller that nothing was bound.
            callback(string.Empty);
            yield break;
        }
        // The whole concatenated string is formatted, so the id lands in the file-name part. For
        // example: persistent path + "/Sound/0012CharacterVoice.cpk".
        var path = string.Format(Singleton<GameDataManager>.Instance.GetPersistentDataPath() + "/Sound/" + getUnitVoiceDataPath(), unitId);
        // FileExists takes the name relative to the Sound folder and adds the prefix itself.
        if (!FileExists(string.Format(getUnitVoiceDataPath(), unitId)))
        {
            callback("error file not exists : " + path);
            yield break;
        }
        // An entry here means another call has already bound this unit or is binding it.
        if (BindUnitDic.ContainsKey(unitId))
        {
            // Waits frame by frame while the value is still the null reservation of a queued bind.
            while (BindUnitDic.ContainsKey(unitId) && BindUnitDic[unitId] == null)
            {
                yield return null;
            }
            // The entry may have been removed while waiting (by AllUnbindUnitVoice on a scene
            // change, or because the pending bind failed), so the key is checked again before
            // reading it; with no entry left this call binds the archive itself below.
            if (BindUnitDic.ContainsKey(unitId) && Singleton<BindManager>.Instance.ContainsBindIds(BindUnitDic[unitId].BindId))
            {
                // Reports success only when BindManager still knows the cached bind id.
                if (callback != null)
                {
                    callback(null);
                    yield break;
                }
            }
            else if (BindUnitDic.ContainsKey(unitId))
            {
                // The cached id is no longer known to BindManager, so the entry is dropped and
                // this call returns; a later call will bind afresh.
                BindUnitDic.Remove(unitId);
                yield break;
            }
        }
        // The null reservation goes in before the request is enqueued. Concurrent callers for the
        // same unit then wait at the loop above instead of queueing a second bind.
        BindUnitDic.Add(unitId, null);
        // The coroutine ends right after enqueueing. A caller that yields on it does not wait for
        // the bind; the result arrives only through the lambda when the queue processes the
        // request.
        Singleton<CriBindQueue>.Instance.Enqueue(new CriBindQueue.Request(path, (response) =>
        {
            if (response.bindResponse.IsError)
            {
                // The reservation goes with the failed bind, so a later call binds again.
                BindUnitDic.Remove(unitId);
                callback(response.bindResponse.ErrorMessage);
                return;
            }
            // Replaces the reservation with the real response, which ends any waits on this unit.
            BindUnitDic[unitId] = response.bindResponse;
            if (callback != null)
            {
                callback(null);
                return;
            }
            return;
        }));
    }

    // ロード
    public IEnumerator TempBind(int unitId, UnityAction<string, BindManager.BindResponse> callback)
    {
        // Binds a unit voice for a single use. Nothing is recorded in this class, so whoever
        // receives the response must unbind it. On a skip, the callback gets a reason text and a
        // null response.
        if (Singleton<Config>.Instance.isSkipDownloadVoice)
        {
            callback("skip file sound", null);
            yield break;
        }
        if (!Singleton<CriSoundManager>.Instance.GetIsLoadVoice())
        {
            callback("skip load", null);
            yield break;
        }
        // Builds the same path as BindAndLoad, e.g. ".../Sound/0012CharacterVoice.cpk".
        var path = string.Format(Singleton<GameDataManager>.Instance.GetPersistentDataPath() + "/Sound/" + getUnitVoiceDataPath(), unitId);
        if (!FileExists(string.Format(getUnitVoiceDataPath(), unitId)))
        {
            callback("error file not exists : " + path, null);
            yield break;
        }
        // Uses ForceBind without the queue and without yielding, so this coroutine returns before
        // the bind completes. On an error the failed response is still passed along with its
        // message.
        StartCoroutine(Singleton<BindManager>.Instance.ForceBind(new BindManager.BindRequest(path, (response) =>
        {
            if (response.IsError)
            {
                callback(response.ErrorMessage, response);
                return;
            }
            if (callback != null)
            {
                callback(null, response);
                return;
            }
            return;
        })));
    }

    //一時的にバインドしてコールバック呼んだらアンバインドする処理

    public void PlayBattleTransitionVoice(int unitId)
    {
        // Starts a temporary bind for the unit and plays the transition voice only when the bind
        // succeeds. A failed or skipped bind is silently ignored.
        StartCoroutine(Singleton<CriSoundInstaller>.Instance.TempBind(unitId, (error, response) =>
        {
            if (error != null)
            {
                return;
            }
            // The BindResponse is passed on so that playTempEtcVoice can unbind exactly this bind
            // once playback ends.
            StartCoroutine(playTempEtcVoice(unitId, response));
        }));
    }

    /// <summary>
    /// Plays one etc-voice cue from a temporarily bound archive, then cleans up. It registers the
    /// cue sheet, plays, waits for the length reported for the cue, removes the sheet, and only
    /// then unbinds the archive that holds the sheet's .acb/.awb files.
    /// </summary>
    private IEnumerator playTempEtcVoice(int unitId, BindManager.BindResponse response)
    {
        // The cue name is "uv", the four-digit unit id, "_etc_", then the BattleTransition enum
        // value in two digits; unit 12 gives "uv0012_etc_" plus that value. The same name serves
        // as both cue sheet and cue.
        string cue = string.Format("uv{0:D4}_etc_{1:D2}", unitId, (int)CriSoundModel.EtcVoice.BattleTransition);
        // キュー登録
        Singleton<CriSoundLoader>.Instance.AddCueSheet(cue, Singleton<CriSoundLoader>.Instance.GetUnitCpkFilePath(unitId) + cue + ".acb",Singleton<CriSoundLoader>.Instance.GetUnitCpkFilePath(unitId)+ cue + ".awb");
        Singleton<CriSoundManager>.Instance.PlayEtcVoice(unitId, CriSoundModel.EtcVoice.BattleTransition);

        // The wait comes from CriSoundManager for this sheet and cue, so cleanup does not cut the
        // voice short.
        float wait = Singleton<CriSoundManager>.Instance.getSoundWaitForSeconds(cue, cue);
        yield return new WaitForSeconds(wait);

        // The sheet is removed before the unbind, while its source archive is still bound.
        Singleton<CriSoundLoader>.Instance.RemoveCueSheet(cue);
        Singleton<BindManager>.Instance.UnBind(response.BindId);
    }

    /// <summary>
    /// Emotion sound binds keyed by file name. A null value marks a bind still in progress, and
    /// AllUnbindSceneSound unbinds and empties the dictionary.
    /// </summary>
    public Dictionary<string, BindManager.BindResponse> BindEmotionDic { get; private set; }

    /// <summary>
    /// Monster base id 7 gives "mv0007.cpk"; unlike the unit voice pattern, this returns the
    /// finished name.
    /// </summary>
    private string getEnemyVoiceDataPath(int monsterBaseId)
    {
        return string.Format("mv{0:D4}.cpk", monsterBaseId);
    }

    /// <summary>
    /// Downloads one monster's voice archive and waits for it. Nothing happens when voice downloads
    /// are turned off.
    /// </summary>
    public IEnumerator DownloadMonsterVoice(int monsterBaseId)
    {
        if (Singleton<Config>.Instance.isSkipDownloadVoice)
            yield break;
        string filePath = getEnemyVoiceDataPath(monsterBaseId);
        // Awaited as a child coroutine, so the caller resumes after the download.
        yield return StartCoroutine(Singleton<CriInstallManager>.Instance.DownloadFile (filePath, CriInstallManager.InstallType.Sound));
    }

    /// <summary>
    /// ステージやイベントクエストなどの背景モンスターボイスをバインドする
    /// </summary>
    /// <param name="monsterBaseId"></param>
    /// <param name="callback"></param>
    /// <returns></returns>
    public IEnumerator MonsterBindAndLoad(int monsterBaseId, UnityAction<string> callback)
    {
        // Unlike BindAndLoad, this method does not check whether voices are loaded. A skip reports
        // the text "skip file sound" instead of an empty string.
        if (Singleton<Config>.Instance.isSkipDownloadVoice)
        {
            callback("skip file sound");
            yield break;
        }
        // No format is applied to the whole path here, because getEnemyVoiceDataPath already
        // returns the finished name.
        var path = Singleton<GameDataManager>.Instance.GetPersistentDataPath() + "/Sound/" + getEnemyVoiceDataPath(monsterBaseId);
        if (!FileExists(getEnemyVoiceDataPath(monsterBaseId)))
        {
            callback("error file not exists : " + path);
            yield break;
        }
        if (BindEnemyDic.ContainsKey(monsterBaseId))
        {
            // Same pending-bind wait as for unit voices: a null value means another caller's
            // queued bind has not completed yet, and a removed entry means it failed or was
            // unbound, so this call binds the archive itself below.
            while (BindEnemyDic.ContainsKey(monsterBaseId) && BindEnemyDic[monsterBaseId] == null)
            {
                yield return null;
            }
            // Success is reported only if BindManager still holds the cached id.
            if (BindEnemyDic.ContainsKey(monsterBaseId) && Singleton<BindManager>.Instance.ContainsBindIds(BindEnemyDic[monsterBaseId].BindId))
            {
                if (callback != null)
                {
                    callback(null);
                    yield break;
                }
            }
            else if (BindEnemyDic.ContainsKey(monsterBaseId))
            {
                // A stale cached id is dropped and the call returns; the next call binds again.
                BindEnemyDic.Remove(monsterBaseId);
                yield break;
            }
        }
        // The reservation is added before enqueueing, for the same reason as in BindAndLoad.
        BindEnemyDic.Add(monsterBaseId, null);
        // The coroutine returns once the request is queued, and the outcome arrives through
        // callback.
        Singleton<CriBindQueue>.Instance.Enqueue(new CriBindQueue.Request(path, (response) =>
        {
            if (response.bindResponse.IsError)
            {
                // The reservation goes with the failed bind, so a later call binds again.
                BindEnemyDic.Remove(monsterBaseId);
                callback(response.bindResponse.ErrorMessage);
                return;
            }
            BindEnemyDic[monsterBaseId] = response.bindResponse;
            if (callback != null)
            {
                callback(null);
                return;
            }
            return;
        }));
    }


    /// <summary>
    /// 敵ボイスを全アンバインド
    /// </summary>
    /// <returns></returns>
    public void AllUnbindMonsterVoice()
    {
        // Guards against a call made before Awake has created the dictionary.
        if (BindEnemyDic == null)
        {
            return;
        }
        foreach (var data in BindEnemyDic)
        {
            // Pending reservations have no bind id yet and are only removed by the Clear below.
            if (data.Value != null)
            {
                Singleton<BindManager>.Instance.UnBind(data.Value.BindId);
            }
        }
        BindEnemyDic.Clear();
    }

    /// <summary>
    /// ユニットボイスのバインド削除
    /// </summary>
    public void AllUnbindUnitVoice()
    {
        // Walks the unit voice cache; there is no null guard on the dictionary here, unlike
        // AllUnbindMonsterVoice.
        foreach (var data in BindUnitDic)
        {
            if (data.Value != null)
            {
                Singleton<BindManager>.Instance.UnBind(data.Value.BindId);
            }
        }
        // Clearing also ends any BindAndLoad wait on a pending unit, which then binds anew.
        BindUnitDic.Clear();
    }

    /// <summary>
    /// バインドして追加する
    ///　古いものは削除するように設計されていない
    /// </summary>
    /// <param name="bgm_id"></param>
    /// <param name="callback"></param>
    /// <returns></returns>
    public IEnumerator BindBGM(int bgm_id, UnityAction callback)
    {
        // Set to false by the queue callback whatever the result, so the wait loop below can end.
        bool isLoad = true;

        // The id is padded to two digits, e.g. bgm 5 gives ".../Sound/05_BGM"; ".cpk" is added at
        // each use.
        string fileName = Singleton<GameDataManager>.Instance.GetPersistentDataPath() + "/Sound/" + string.Format("{0:D2}_BGM", bgm_id);

        // ロード済みであれば何もしない
        if (SceneBindList.Find(x => x.request.Path == (fileName + ".cpk")) != null)
        {
            // An already bound BGM returns at once without invoking callback.
            yield break;
        }

        Singleton<CriBindQueue>.Instance.Enqueue(new CriBindQueue.Request(fileName + ".cpk", response =>
        {
            // The flag is cleared before the error check, so a failed bind also ends the wait.
            isLoad = false;
            // バインドに失敗
            if (response.bindResponse.IsError)
            {
                return;
            }

            // sceneバインドリストに追加
            if (!SceneBindList.Contains(response.bindResponse))
                SceneBindList.Add(response.bindResponse);
        }));
        // Polls once per frame until the queue answers.
        while (isLoad)
        {
            yield return 0;
        }

        // Runs after the queue answers, whether or not the bind succeeded.
        if (callback != null)
        {
            callback();
        }

        // 古い参照を消して、新しいやつを返す
        callback = null;
    }

    /// <summary>
    /// ガチャのSEをバインドしてロードする
    /// ガチャ演出画面
    /// </summary>
    /// <returns>The gacha1 o.</returns>
    public IEnumerator BindGachaSE(UnityAction callback)
    {
        // Both gacha archives are bound one after the other, each awaited through BindManager.Bind
        // rather than the queue. A failed bind is left out of SceneBindList without any report.
        string[] path = { "Gacha1", "Gacha10" };

        foreach (var buf in path)
        {
            string fileName = Singleton<GameDataManager>.Instance.GetPersistentDataPath() + "/Sound/" + buf + ".cpk";
            // This method does not check FileExists before binding.
            yield return StartCoroutine(Singleton<BindManager>.Instance.Bind(new BindManager.BindRequest(fileName, response =>
            {
                if (!response.IsError && !SceneBindList.Contains(response))
                    SceneBindList.Add(response);
            })));
        }
        //コールバック
        if (callback != null)
        {
            // Runs once both binds have answered.
            callback();
        }
    }

    /// <summary>
    /// 武器ガチャSEをバインド
    /// </summary>
    /// <returns>The weapon gacha S e.</returns>
    /// <param name="callback">Callback.</param>
    public IEnumerator BindWeaponGachaSE(UnityAction callback)
    {
        // A single archive is bound and awaited directly; only a successful response goes into
        // SceneBindList.
        string fileName = Singleton<GameDataManager>.Instance.GetPersistentDataPath() + "/Sound/" + "GachaW.cpk";
        yield return StartCoroutine(Singleton<BindManager>.Instance.Bind(new BindManager.BindRequest(fileName, response =>
        {
            if (!response.IsError && !SceneBindList.Contains(response))
                SceneBindList.Add(response);
        })));
        //コールバック
        if (callback != null)
        {
            // Called after the bind answers, success or not.
            callback();
        }
    }
    //ヒットエフェクト系

    public IEnumerator BindHitEffectSE(UnityAction callback)
    {
        // 20プレイありうるわ・・・
        int loadCount = 30;
        // Counts answered or already-bound archives. The wait below ends when the count reaches
        // loadCount, which is fixed at the loop bound of 30.
        int loadCompCount = 0;
        // Covers he0001 through he0030. There is no FileExists check, so every archive not yet
        // bound is queued.
        for (var i = 0; i < 30; i++)
        {
            // i is shifted by one, so i = 0 gives "he0001" and i = 29 gives "he0030".
            string fileName = Singleton<GameDataManager>.Instance.GetPersistentDataPath() + "/Sound/" + string.Format("he{0:D4}", i + 1);

            // ロード済みであれば何もしない
            if (BindSoundList.Find(x => x.request.Path == (fileName + ".cpk")) != null)
            {
                //ロード完了カウント
                loadCompCount++;
                // An archive already in BindSoundList counts as complete without being queued
                // again.
                continue;
            }
            Singleton<CriBindQueue>.Instance.Enqueue(new CriBindQueue.Request(fileName + ".cpk", response =>
            {
                // Counting comes first, so failed binds also count towards the 30 and the wait
                // still ends.
                loadCompCount++;
                // バインドに失敗
                if (response.bindResponse.IsError) { return; }

                // Successful group hit-effect binds go to the list that lasts across scenes.
                if (!BindSoundList.Contains(response.bindResponse))
                    BindSoundList.Add(response.bindResponse);
            }));
        }

        // 全てのロードが完了してからコールバック
        while (loadCount > loadCompCount)
        {
            yield return 0;
        }

        if (callback != null)
        {
            callback();
        }
    }

    /// <summary>
    /// ヒットSEの2004番台に対応する
    /// </summary>
    /// <param name="bindHitEffectId"></param>
    /// <returns></returns>
    public IEnumerator BindHitEffectSE(int bindHitEffectId)
    {
        // Set to false by the queue callback, success or failure.
        bool isLoad = true;
        // A single hit effect id such as 2004 gives ".../Sound/he2004". This variant records its
        // bind in SceneBindList, unlike the group load.
        string fileName = Singleton<GameDataManager>.Instance.GetPersistentDataPath() + "/Sound/" + string.Format("he{0:D4}", bindHitEffectId);

        // ロード済みであれば何もしない
        if (SceneBindList.Find(x => x.request.Path == (fileName + ".cpk")) != null)
        {
            // Already bound for this scene, so there is nothing to wait for.
            yield break;
        }

        Singleton<CriBindQueue>.Instance.Enqueue(new CriBindQueue.Request(fileName + ".cpk", response =>
        {
            isLoad = false;
            // バインドに失敗
            if (response.bindResponse.IsError)
            {
                return;
            }

            if (!SceneBindList.Contains(response.bindResponse))
                SceneBindList.Add(response.bindResponse);
        }));
        // Polls each frame until the queued bind answers.
        while (isLoad)
        {
            yield return 0;
        }
    }

    /// <summary>
    /// 敵召喚SEをバインド
    /// </summary>
    /// <returns></returns>
    public IEnumerator BindSummonEnemySE()
    {
        // Cleared by the callback whatever the result.
        bool isLoad = true;
        // A fixed archive name, with ".cpk" added where it is compared and enqueued.
        string fileName = Singleton<GameDataManager>.Instance.GetPersistentDataPath() + "/Sound/" + "SummonEnemy";

        // ロード済みであれば何もしない
        if (SceneBindList.Find(x => x.request.Path == (fileName + ".cpk")) != null)
        {
            // An existing scene bind of the same path is reused.
            yield break;
        }

        Singleton<CriBindQueue>.Instance.Enqueue(new CriBindQueue.Request(fileName + ".cpk", response =>
        {
            isLoad = false;
            // バインドに失敗
            if (response.bindResponse.IsError) { return; }

            if (!SceneBindList.Contains(response.bindResponse))
                SceneBindList.Add(response.bindResponse);
        }));
        // Waits for the queue to answer before the coroutine finishes.
        while (isLoad)
        {
            yield return 0;
        }
    }


    //スキル系

    /// <summary>
    /// アビリティのSEをバインド
    /// </summary>
    /// <param name="skillId"></param>
    /// <returns></returns>
    public IEnumerator BindAllySkillSE(int skillId, UnityAction callback)
    {
        // Skill id 31 gives ".../Sound/ua0031_se". In every outcome (missing file, already bound,
        // failed bind or success) callback is invoked once, but after a queued bind it comes only
        // when the queue answers; the coroutine itself returns right after enqueueing.
        string fileName = Singleton<GameDataManager>.Instance.GetPersistentDataPath() + "/Sound/" + string.Format("ua{0:D4}_se", skillId);

        // The existence check uses the relative name with its extension, e.g. "ua0031_se.cpk".
        if (!FileExists(string.Format("ua{0:D4}_se.cpk", skillId)))
        {
            callback();
            yield break;
        }

        // ロード済みであれば何もしない
        if (SceneBindList.Find(x => x.request.Path == (fileName + ".cpk")) != null)
        {
            callback();
            yield break;
        }

        Singleton<CriBindQueue>.Instance.Enqueue(new CriBindQueue.Request(fileName + ".cpk", response =>
        {
            // バインドに失敗
            if (response.bindResponse.IsError) { callback(); return; }

            if (!SceneBindList.Contains(response.bindResponse))
                SceneBindList.Add(response.bindResponse);
            if (callback != null)
            {
                callback();
            }
        }));

    }

    /// <summary>
    /// 敵アビリティのSEをバインド
    /// </summary>
    /// <param name="skillId"></param>
    /// <returns></returns>
    public IEnumerator BindEnemySkillSE(int skillId, UnityAction callback)
    {
        // The same flow as BindAllySkillSE with the "ma" prefix, e.g. skill 31 gives "ma0031_se".
        string fileName = Singleton<GameDataManager>.Instance.GetPersistentDataPath() + "/Sound/" + string.Format("ma{0:D4}_se", skillId);

        if (!FileExists(string.Format("ma{0:D4}_se.cpk", skillId)))
        {
            callback();
            yield break;
        }

        // ロード済みであれば何もしない
        if (SceneBindList.Find(x => x.request.Path == (fileName + ".cpk")) != null)
        {
            callback();
            yield break;
        }

        Singleton<CriBindQueue>.Instance.Enqueue(new CriBindQueue.Request(fileName + ".cpk", response =>
        {
            // バインドに失敗
            if (response.bindResponse.IsError) { callback(); return; }

            if (!SceneBindList.Contains(response.bindResponse))
                SceneBindList.Add(response.bindResponse);
            if (callback != null)
            {
                callback();
            }
        }));
    }

    /// <summary>
    /// 必殺技のSEをバインド
    /// </summary>
    /// <param name="ultId"></param>
    /// <returns></returns>
    public IEnumerator BindUltSE(int ultId, UnityAction callback)
    {
        // The same flow with the "uu" prefix, e.g. ultimate 5 gives "uu0005_se".
        string fileName = Singleton<GameDataManager>.Instance.GetPersistentDataPath() + "/Sound/" + string.Format("uu{0:D4}_se", ultId);

        if (!FileExists(string.Format("uu{0:D4}_se.cpk", ultId)))
        {
            callback();
            yield break;
        }

        // ロード済みであれば何もしない
        if (SceneBindList.Find(x => x.request.Path == (fileName + ".cpk")) != null)
        {
            callback();
            yield break;
        }

        Singleton<CriBindQueue>.Instance.Enqueue(new CriBindQueue.Request(fileName + ".cpk", response =>
        {
            // バインドに失敗
            if (response.bindResponse.IsError) { callback(); return; }

            if (!SceneBindList.Contains(response.bindResponse))
                SceneBindList.Add(response.bindResponse);
            if (callback != null)
            {
                callback();
            }
        }));
    }

    /// <summary>
    /// ジョブアビリティのSEをバインド
    /// </summary>
    /// <param name="job"></param>
    /// <returns></returns>
    public IEnumerator BindJobSkillSE(Job job, UnityAction callback)
    {
        // The job's enum value plus 10000 is padded to five digits. For example, a job whose value
        // is 3 gives "ua10003_se", so it shares the ua prefix with ally skills but not their
        // four-digit range.
        string fileName = Singleton<GameDataManager>.Instance.GetPersistentDataPath() + "/Sound/" + string.Format("ua{0:D5}_se", (int)job + 10000);

        // The file check uses the same five-digit name plus ".cpk".
        if (!FileExists(string.Format("ua{0:D5}_se.cpk", (int)job + 10000)))
        {
            callback();
            yield break;
        }

        // ロード済みであれば何もしない
        if (SceneBindList.Find(x => x.request.Path == (fileName + ".cpk")) != null)
        {
            callback();
            yield break;
        }

        Singleton<CriBindQueue>.Instance.Enqueue(new CriBindQueue.Request(fileName + ".cpk", response =>
        {
            // バインドに失敗
            if (response.bindResponse.IsError) { callback(); return; }

            if (!SceneBindList.Contains(response.bindResponse))
                SceneBindList.Add(response.bindResponse);
            if (callback != null)
            {
                callback();
            }
        }));
    }

    /// <summary>
    /// 武器スキルのSEをバインド
    /// </summary>
    /// <param name="skillId"></param>
    /// <returns></returns>
    public IEnumerator BindWeaponSkillSE(int skillId, UnityAction callback)
    {
        // The same flow with the "wa" prefix, e.g. skill 12 gives "wa0012_se".
        string fileName = Singleton<GameDataManager>.Instance.GetPersistentDataPath() + "/Sound/" + string.Format("wa{0:D4}_se", skillId);

        if (!FileExists(string.Format("wa{0:D4}_se.cpk", skillId)))
        {
            callback();
            yield break;
        }

        // ロード済みであれば何もしない
        if (SceneBindList.Find(x => x.request.Path == (fileName + ".cpk")) != null)
        {
            callback();
            yield break;
        }

        Singleton<CriBindQueue>.Instance.Enqueue(new CriBindQueue.Request(fileName + ".cpk", response =>
        {
            // バインドに失敗
            if (response.bindResponse.IsError) { callback(); return; }

            if (!SceneBindList.Contains(response.bindResponse))
                SceneBindList.Add(response.bindResponse);
            if (callback != null)
            {
                callback();
            }
        }));
    }

    /// <summary>
    /// バトルスキルのSEルートをバインド
    /// </summary>
    /// <returns></returns>
    public IEnumerator BindSkillSERoot(UnityAction callback)
    {
        // Binds the shared skill SE root into BindSoundList, so it survives AllUnbindSceneSound.
        // Callback is invoked in every outcome.
        string fileName = Singleton<GameDataManager>.Instance.GetPersistentDataPath() + "/Sound/" + "Skill_SE_Root";

        if (!FileExists("Skill_SE_Root.cpk"))
        {
            // Only this early path checks callback for null.
            if (callback != null)
            {
                callback();
            }
            yield break;
        }

        // ロード済みであれば何もしない
        if (BindSoundList.Find(x => x.request.Path == (fileName + ".cpk")) != null)
        {
            // Already bound, so only the completion is reported.
            callback();
            yield break;
        }

        Singleton<CriBindQueue>.Instance.Enqueue(new CriBindQueue.Request(fileName + ".cpk", response =>
        {
            // バインドに失敗
            if (response.bindResponse.IsError)
            {
                callback();
                return;
            }

            // Successful root binds go into the list that lasts across scenes.
            if (!BindSoundList.Contains(response.bindResponse))
                BindSoundList.Add(response.bindResponse);
            if (callback != null)
            {
                callback();
            }
        }));


    }

    /// <summary>
    /// バトルスキルのSEルートをバインド
    /// </summary>
    /// <returns></returns>
    public IEnumerator BindSkillSERoot(UnityAction<string> callback)
    {
        // The same root bind, reporting through a string: string.Empty when the file is missing,
        // already bound or bound now, and the queue response's error message when the bind fails.
        string fileName = Singleton<GameDataManager>.Instance.GetPersistentDataPath() + "/Sound/" + "Skill_SE_Root";

        if (!FileExists("Skill_SE_Root.cpk"))
        {
            if (callback != null)
            {
                callback(string.Empty);
            }
            yield break;
        }

        // ロード済みであれば何もしない
        if (BindSoundList.Find(x => x.request.Path == (fileName + ".cpk")) != null)
        {
            callback(string.Empty);
            yield break;
        }

        Singleton<CriBindQueue>.Instance.Enqueue(new CriBindQueue.Request(fileName + ".cpk", response =>
        {
            // バインドに失敗
            if (response.bindResponse.IsError)
            {
                // The message is taken from the queue response itself, not from its bindResponse.
                callback(response.ErrorMessage);
                return;
            }

            if (!BindSoundList.Contains(response.bindResponse))
                BindSoundList.Add(response.bindResponse);
            if (callback != null)
            {
                callback(string.Empty);
            }
        }));
    }

    /// <summary>
    /// 敵ボイスのルートをバインド
    /// </summary>
    /// <returns></returns>
    public IEnumerator BindEnemyVoiceRoot(UnityAction callback)
    {
        // Binds the enemy voice root into BindSoundList, with the same callback rules as the
        // parameterless BindSkillSERoot.
        string fileName = Singleton<GameDataManager>.Instance.GetPersistentDataPath() + "/Sound/" + "Enemy_Voice_Root";

        if (!FileExists("Enemy_Voice_Root.cpk"))
        {
            if (callback != null)
            {
                callback();
            }
            yield break;
        }

        // ロード済みであれば何もしない
        if (BindSoundList.Find(x => x.request.Path == (fileName + ".cpk")) != null)
        {
            // Already bound, so this counts as done.
            callback();
            yield break;
        }

        Singleton<CriBindQueue>.Instance.Enqueue(new CriBindQueue.Request(fileName + ".cpk", response =>
        {
            // バインドに失敗
            if (response.bindResponse.IsError)
            {
                callback();
                return;
            }

            // Kept in BindSoundList, so scene changes do not release it.
            if (!BindSoundList.Contains(response.bindResponse))
                BindSoundList.Add(response.bindResponse);
            if (callback != null)
            {
                callback();
            }
        }));
    }

    /// <summary>
    /// 敵ボイスのルートを同期バインドする
    /// </summary>
    /// <returns></returns>
    public IEnumerator BindEnemyVoiceRoot(UnityAction<string> callback)
    {
        // The string-reporting variant: string.Empty for no error, the response error message on
        // failure. The coroutine still returns as soon as the request is queued.
        string fileName = Singleton<GameDataManager>.Instance.GetPersistentDataPath() + "/Sound/" + "Enemy_Voice_Root";

        if (!FileExists("Enemy_Voice_Root.cpk"))
        {
            if (callback != null)
            {
                callback(string.Empty);
            }
            yield break;
        }

        // ロード済みであれば何もしない
        if (BindSoundList.Find(x => x.request.Path == (fileName + ".cpk")) != null)
        {
            callback(string.Empty);
            yield break;
        }

        Singleton<CriBindQueue>.Instance.Enqueue(new CriBindQueue.Request(fileName + ".cpk", response =>
        {
            // バインドに失敗
            if (response.bindResponse.IsError)
            {
                // The failure text comes from the queue response's ErrorMessage.
                callback(response.ErrorMessage);
                return;
            }

            if (!BindSoundList.Contains(response.bindResponse))
                BindSoundList.Add(response.bindResponse);
            if (callback != null)
            {
                callback(string.Empty);
            }
        }));
    }

    /// <summary>
    /// バトルその他のSEをバインド
    /// </summary>
    /// <returns></returns>
    public IEnumerator BindBattleOtherSE(UnityAction callback)
    {
        // Binds bs0001 to bs0004 one after another, each awaited through BindManager. A missing
        // file stops the loop and invokes callback at once, so later numbers are not bound; for
        // example, if bs0002 is missing, only bs0001 gets bound.
        for (int i = 1; i <= 4; i++)
        {
            string fileName = Singleton<GameDataManager>.Instance.GetPersistentDataPath() + "/Sound/" + string.Format("bs{0:D4}", i);

            if (!FileExists(string.Format("bs{0:D4}.cpk", i)))
            {
                callback();
                yield break;
            }

            // ロード済みであれば何もしない
            if (SceneBindList.Find(x => x.request.Path == (fileName + ".cpk")) != null)
            {
                // Already bound numbers are skipped, but the loop goes on.
                continue;
            }

            // Yielding on Bind keeps the binds in order and finishes them before the final
            // callback.
            yield return StartCoroutine(Singleton<BindManager>.Instance.Bind(new BindManager.BindRequest(fileName + ".cpk", response =>
            {
                // バインドに失敗
                if (response.IsError)
                {
                    return;
                }

                if (!SceneBindList.Contains(response))
                    SceneBindList.Add(response);
            })));
        }
        // Reached after all four archives answered or were already bound.
        if (callback != null)
        {
            callback();
        }
    }

    /// <summary>
    /// P0915-4816
    /// ギミックSEをバインド
    /// </summary>
    /// <returns></returns>
    public IEnumerator BindGimmickSE(System.IObserver<CriBindQueue.Response> observer)
    {
        // Reports through an observer: OnNext(null) with no OnCompleted when the file is missing
        // or already bound. Otherwise, after the queued bind answers, OnNext gets the queue
        // response (failed or not) followed by OnCompleted.
        string fileName = Singleton<GameDataManager>.Instance.GetPersistentDataPath() + "/Sound/" + "GimmickEffectSE";

        if (!FileExists("GimmickEffectSE.cpk"))
        {
            // A null value here means nothing was bound by this call.
            observer.OnNext(null);
            yield break;
        }

        // ロード済みであれば何もしない
        if (SceneBindList.Find(x => x.request.Path == (fileName + ".cpk")) != null)
        {
            observer.OnNext(null);
            yield break;
        }
        // These two locals are written by the queue callback and read after the wait.
        bool isLoad = true;
        CriBindQueue.Response response = null;
        Singleton<CriBindQueue>.Instance.Enqueue(new CriBindQueue.Request(fileName + ".cpk", res =>
        {
            // The flag is cleared at once, so the WaitWhile below also ends on failure.
            isLoad = false;
            // The raw response is kept so the observer can inspect the error itself.
            response = res;
            // バインドに失敗
            if (res.bindResponse.IsError)
            {
                isLoad = false;
                return;
            }

            if (!SceneBindList.Contains(res.bindResponse))
                SceneBindList.Add(res.bindResponse);
            isLoad = false;
        }));
        // WaitWhile checks isLoad once per frame until the callback clears it.
        yield return new WaitWhile(() =>
        {
            return isLoad;
        });
        // Sends the response, which may hold an error, before completing the sequence.
        observer.OnNext(response);
        observer.OnCompleted();
    }

    /// <summary>
    /// ユニットの喜怒哀楽用SEをバインド
    /// </summary>
    /// <returns></returns>
    public IEnumerator BindUnitEmotion(int emotionId, string fileName, UnityAction<string, int, string> callback)
    {
        // ファイルのパスは Application.persistentDataPath + "/AssetBundle/Sound/" + fileName
        var path = Singleton<GameDataManager>.Instance.GetPersistentDataPath() + "/Sound/" + fileName;

        // The file name comes without an extension, so ".cpk" is added both here and to the bind
        // path.
        if (!FileExists(fileName + ".cpk"))
        {
            // The error callback carries the emotion id and file name back, so the caller can tell
            // which request failed.
            callback("file not exist : " + path, emotionId, fileName);
            yield break;
        }

        // ロード済みであれば何もしない
        if (BindEmotionDic.ContainsKey(fileName))
        {
            // Wait while another caller's bind of this file is still pending (value null); an entry
            // removed meanwhile (a failed bind, or AllUnbindSceneSound) ends the wait.
            while (BindEmotionDic.ContainsKey(fileName) && BindEmotionDic[fileName] == null)
            {
                // Waits frame by frame while another call's bind of the same file is still
                // pending.
                yield return null;
            }
        }
        // An entry that is still present after the wait means the file is bound, so success is
        // reported without binding again.
        if (BindEmotionDic.ContainsKey(fileName) && callback != null)
        {
            callback(null, emotionId, fileName);
            yield break;
        }

        // テンポラリデータを保存する
        BindEmotionDic.Add(fileName, null);
        // The reservation was added just above. This bind goes straight through BindManager and is
        // awaited, so the coroutine ends only after the response is handled.
        yield return StartCoroutine(Singleton<BindManager>.Instance.Bind(new BindManager.BindRequest(path + ".cpk", (response) =>
        {
            if (response.IsError)
            {
                // The reservation goes with the failed bind, so a later call binds again.
                BindEmotionDic.Remove(fileName);
                // The error text joins the BindManager message and the full path.
                callback("emotion se bind error : " + response.ErrorMessage + "  path : " + path, emotionId, fileName);
            }
            else
            {
                // The entry can be gone if AllUnbindSceneSound cleared the dictionary during the
                // bind; in that case the response is not stored.
                if (BindEmotionDic.ContainsKey(fileName))
                {
                    BindEmotionDic[fileName] = response;
                }
                if (callback != null)
                {
                    callback(null, emotionId, fileName);
                }
            }
        })));
    }

    /// <summary>
    /// 喜怒哀楽SEをバインド
    /// </summary>
    /// <returns></returns>
    public IEnumerator BindEmotionSE(UnityAction callback)
    {
        // The file names come from CriSoundModel.EmotionSEName. These binds go into SceneBindList,
        // not BindEmotionDic.
        string[] names = CriSoundModel.EmotionSEName;

        // Counts only the archives that were actually queued, so missing files do not hold up the
        // wait.
        int loadCount = 0;
        int loadCompCount = 0;

        foreach (var buf in names)
        {
            string fileName = Singleton<GameDataManager>.Instance.GetPersistentDataPath() + "/Sound/" + buf;

            // Missing archives are skipped without any report.
            if (!FileExists(buf + ".cpk"))
            {
                continue;
            }

            ++loadCount;
            Singleton<CriBindQueue>.Instance.Enqueue(new CriBindQueue.Request(fileName + ".cpk", response =>
            {
                // Counted before the error check, so a failed bind still lets the wait finish.
                loadCompCount++;
                if (response.IsError)
                {
                    return;
                }

                if (!SceneBindList.Contains(response.bindResponse))
                    SceneBindList.Add(response.bindResponse);
            }));
        }

        // 全てのロードが完了してからコールバック
        while (loadCount > loadCompCount)
        {
            // With no archive queued both counts stay 0, and the callback runs on the first pass.
            yield return 0;
        }

        if (callback != null)
        {
            callback();
        }
    }

    /// <summary>
    /// 喜怒哀楽SEを単一でバインド
    /// </summary>
    /// <param name="fileName"></param>
    /// <param name="callback"></param>
    /// <returns></returns>
    public IEnumerator BindEmotionSE(string fileName, UnityAction callback)
    {
        // ファイルのパスは Application.persistentDataPath + "/AssetBundle/Sound/" + fileName
        var path = Singleton<GameDataManager>.Instance.GetPersistentDataPath() + "/Sound/" + fileName;
        // Binds one emotion archive into SceneBindList. There is no check for an existing bind, so
        // each call queues a request when the file exists.
        if (!FileExists(fileName + ".cpk"))
        {
            // The callback is also the completion signal when there is nothing to bind.
            callback(); // ファイルが無い場合完了コールバック呼ぶ
            yield break;
        }

        Singleton<CriBindQueue>.Instance.Enqueue(new CriBindQueue.Request(path + ".cpk", response =>
        {
            // The bind response is stored only on success and only once.
            if (!response.IsError && !SceneBindList.Contains(response.bindResponse))
            {
                SceneBindList.Add(response.bindResponse);
            }
            // The completion callback runs whatever the result.
            callback();
        }));
    }

    /// <summary>
    /// デバフのSEをバインド
    /// </summary>
    /// <returns></returns>
    public IEnumerator BindDebuffSE(UnityAction callback)
    {
        // 40プレイありうるわ・・・
        int loadCount = 0;
        // Counts answered queue requests; loadCount counts only those queued, so skipped numbers
        // are not waited for.
        int loadCompCount = 0;
        // Covers sd0001 through sd0011, e.g. i = 3 gives "sd0003".
        for (var i = 1; i <= 11; i++)
        {
            string fileName = Singleton<GameDataManager>.Instance.GetPersistentDataPath() + "/Sound/" + string.Format("sd{0:D4}", i);

            // Missing numbers are skipped without being counted.
            if (!FileExists(string.Format("sd{0:D4}", i) + ".cpk"))
            {
                continue;
            }

            // ロード済みであれば何もしない
            if (BindSoundList.Find(x => x.request.Path == (fileName + ".cpk")) != null)
            {
                // Already in BindSoundList, so neither queued nor counted.
                continue;
            }

            loadCount++;
            Singleton<CriBindQueue>.Instance.Enqueue(new CriBindQueue.Request(fileName + ".cpk", response =>
            {
                // Counted first, so an error still lets the wait end.
                loadCompCount++;
                if (response.IsError) { return; }

                if (!BindSoundList.Contains(response.bindResponse))
                    BindSoundList.Add(response.bindResponse);
            }));
        }
        // Polls each frame until every queued debuff bind has answered.
        while (loadCount > loadCompCount)
        {
            yield return 0;
        }
        if (callback != null)
        {
            callback();
        }
    }

    /// <summary>
    /// ユニットデバフのみ
    /// </summary>
    /// <param name="bindDebuffId"></param>
    /// <returns></returns>
    public IEnumerator BindDebuffSE(int bindDebuffId)
    {
        // Cleared by the callback, success or not.
        bool isLoad = true;
        // A single debuff id such as 5 gives "sd0005". This bind is kept in SceneBindList, while
        // the group load uses BindSoundList.
        string fileName = Singleton<GameDataManager>.Instance.GetPersistentDataPath() + "/Sound/" + string.Format("sd{0:D4}", bindDebuffId);

        if (!FileExists(string.Format("sd{0:D4}", bindDebuffId) + ".cpk"))
        {
            // Missing files end the coroutine without binding.
            yield break;
        }

        // ロード済みであれば何もしない
        if (SceneBindList.Find(x => x.request.Path == (fileName + ".cpk")) != null)
        {
            // An existing scene bind is reused.
            yield break;
        }

        Singleton<CriBindQueue>.Instance.Enqueue(new CriBindQueue.Request(fileName + ".cpk", response =>
        {
            isLoad = false;
            // バインドに失敗
            if (response.IsError)
            {
                return;
            }

            if (!SceneBindList.Contains(response.bindResponse))
                SceneBindList.Add(response.bindResponse);
        }));
        // Waits for the queued bind to answer.
        while (isLoad)
        {
            yield return 0;
        }
    }

    /// <summary>
    /// バフのSEをバインド
    /// </summary>
    /// <returns></returns>
    public IEnumerator BindBuffSE(UnityAction callback)
    {
        // 42プレイありうるわ・・・
        int loadCount = 0;
        // Answered requests are counted against loadCount, which only grows for queued archives.
        int loadCompCount = 0;
        // Covers sb0001 through sb0022, e.g. i = 10 gives "sb0010".
        for (var i = 1; i <= 22; i++)
        {
            string fileName = Singleton<GameDataManager>.Instance.GetPersistentDataPath() + "/Sound/" + string.Format("sb{0:D4}", i);

            // Missing buff archives are skipped and not counted.
            if (!FileExists(string.Format("sb{0:D4}", i) + ".cpk"))
            {
                continue;
            }

            // ロード済みであれば何もしない
            if (BindSoundList.Find(x => x.request.Path == (fileName + ".cpk")) != null)
            {
                // Already bound across scenes, so not queued again.
                continue;
            }
            loadCount++;
            Singleton<CriBindQueue>.Instance.Enqueue(new CriBindQueue.Request(fileName + ".cpk", response =>
            {
                // Counted before the error check, so a failure still ends the wait.
                loadCompCount++;
                if (response.IsError) { return; }

                if (!BindSoundList.Contains(response.bindResponse))
                    BindSoundList.Add(response.bindResponse);
            }));
        }
        // Waits until every queued buff bind has answered.
        while (loadCount > loadCompCount)
        {
            yield return 0;
        }
        if (callback != null)
        {
            callback();
        }
    }

    /// <summary>
    /// ユニットバフのみ
    /// </summary>
    /// <param name="bindBuffId"></param>
    /// <returns></returns>
    public IEnumerator BindBuffSE(int bindBuffId)
    {
        // Cleared by the queue callback whatever the result.
        bool isLoad = true;
        // A single buff id such as 8 gives "sb0008", and its bind goes to SceneBindList.
        string fileName = Singleton<GameDataManager>.Instance.GetPersistentDataPath() + "/Sound/" + string.Format("sb{0:D4}", bindBuffId);

        // Without the archive there is nothing to do.
        if (!FileExists(string.Format("sb{0:D4}", bindBuffId) + ".cpk"))
        {
            yield break;
        }

        // ロード済みであれば何もしない
        if (SceneBindList.Find(x => x.request.Path == (fileName + ".cpk")) != null)
        {
            // An existing scene bind is reused.
            yield break;
        }

        Singleton<CriBindQueue>.Instance.Enqueue(new CriBindQueue.Request(fileName + ".cpk", response =>
        {
            isLoad = false;
            // バインドに失敗
            if (response.IsError)
            {
                return;
            }

            if (!SceneBindList.Contains(response.bindResponse))
                SceneBindList.Add(response.bindResponse);
        }));
        // Holds the coroutine until the bind answers.
        while (isLoad)
        {
            yield return 0;
        }
    }

    /// <summary>
    /// バトル状態異常SEをロード
    /// </summary>
    /// <returns></returns>
    public IEnumerator BindStatusSE()
    {
        // Cleared by the callback, success or failure.
        bool isLoad = true;
        // A fixed archive name; ".cpk" is added where it is compared and enqueued.
        string fileName = Singleton<GameDataManager>.Instance.GetPersistentDataPath() + "/Sound/" + "BattleStatusSE";

        // The file check needs the name with its extension.
        if (!FileExists(string.Format("BattleStatusSE.cpk")))
        {
            yield break;
        }

        // ロード済みであれば何もしない
        if (SceneBindList.Find(x => x.request.Path == (fileName + ".cpk")) != null)
        {
            // Already bound for this scene.
            yield break;
        }

        Singleton<CriBindQueue>.Instance.Enqueue(new CriBindQueue.Request(fileName + ".cpk", response =>
        {
            isLoad = false;
            // バインドに失敗
            if (response.IsError)
            {
                return;
            }

            if (!SceneBindList.Contains(response.bindResponse))
                SceneBindList.Add(response.bindResponse);
        }));
        // Polls each frame until the queue answers.
        while (isLoad)
        {
            yield return 0;
        }
    }

    /// <summary>
    /// 任意SEをバインド
    /// </summary>
    /// <param name="fileName"></param>
    /// <param name="callback"></param>
    /// <returns></returns>
    public void BindSceneSE(string fileName, UnityAction callback)
    {
        // ファイルのパスは Application.persistentDataPath + "/AssetBundle/Sound/" + fileName
        var path = Singleton<GameDataManager>.Instance.GetPersistentDataPath() + "/Sound/" + fileName;
        // This method is not a coroutine: it returns at once, and a queued bind reports only
        // through callback. The file name is given without an extension.
        if (!FileExists(fileName + ".cpk"))
        {
            callback(); // ファイルが無い場合完了コールバック呼ぶ
            return;
        }

        // ロード済みであれば何もしない
        if (SceneBindList.Find(x => x.request.Path == (path + ".cpk")) != null)
        {
            // The comparison uses the full path plus ".cpk", matching how the request is enqueued.
            callback();
            return;
        }

        Singleton<CriBindQueue>.Instance.Enqueue(new CriBindQueue.Request(path + ".cpk", response =>
        {
            if (response.bindResponse.IsError)
            {
                // A failed bind is still reported as done.
                callback();
                return;
            }

            // Successful binds are kept until AllUnbindSceneSound runs.
            if (!SceneBindList.Contains(response.bindResponse))
                SceneBindList.Add(response.bindResponse);
            if (callback != null)
            {
                callback();
            }
        }));
    }

    /// <summary>
    /// 全てのSEをアンバインド
    /// </summary>
    /// <returns></returns>
    public void AllUnbindSound()
    {
        // このクラスのみがキャッシュしている物を削除
        AllUnbindUnitVoice();

        // SEのアンバインド(BindManagerは対象を限定していないため別クラスが持つバインドを削除してはいけない 2重Unbindは大丈夫な仕様になっている)
        foreach (var data in BindSoundList)
        {
            // Releases every bind kept across scenes. SceneBindList, enemy voices and emotion
            // entries are left untouched here.
            Singleton<BindManager>.Instance.UnBind(data.BindId);
        }
        // Emptied after the loop, because the list cannot change while it is being enumerated.
        BindSoundList.Clear();

    }

    /// <summary>
    /// Checks a name relative to the Sound folder, e.g. "bs0001.cpk" becomes persistent path +
    /// "/Sound/bs0001.cpk", which is the same folder every bind path uses.
    /// </summary>
    public bool FileExists(string filePath)
    {
        return File.Exists(Singleton<GameDataManager>.Instance.GetPersistentDataPath() + "/Sound/" + filePath);
    }

    public void LogAllSoundVersion()
    {
        foreach (var data in CacheManager.SoundVersionData)
        {
        }
    }
}
