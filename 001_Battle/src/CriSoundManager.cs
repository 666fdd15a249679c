/*
 * Central sound service for the game, built on CRI ADX's CriAtom API, for BGM, system and battle
 * SE, 2D and 3D voices, ADV scene voices and per-character battle chatter. At Start it registers
 * the ACF and the default and title cue sheets through CriSoundLoader. Playback sources come from
 * SoundPrefab instances parented under SoundContainer, either one-shot or long-lived lazily
 * created singletons. Battle voices need a speaker bound by SetSpeaker first; each request passes
 * a priority gate, stops that speaker's current line, is recorded in a per-view-id map, and a
 * coroutine clears the record once the playback reaches Removed. Category volumes are stored in a
 * SoundData record under the "SoundData" storage key, and some voice plays also send an unlock
 * request to the server and record it in the user voice cache.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using System.IO;
using UniRx;

/// <summary>
/// サウンド関係まとめクラス
/// </summary>
public class CriSoundManager : Singleton<CriSoundManager>
{
    // Source&Prefab
    public CriAtomSource BgmSource;
    /// <summary>
    /// Like BgmSource, SystemSeSource and Voice2DSource, this is created on first use through
    /// createSource when the inspector leaves it empty, and the pause, stop and volume helpers skip
    /// it while it is null.
    /// </summary>
    public CriAtomSource BattleSystemSeSource;
    /// <summary>
    /// Shared by every 2D voice. PlayVoice2D rebinds its cueSheet on each call and then plays the
    /// cue by name.
    /// </summary>
    public CriAtomSource Voice2DSource;
    /// <summary>
    /// Left out of SetAllVolume. PlaySystemSE fixes its volume at 1.0 when it creates it, and only
    /// PauseAllFocus changes it afterwards.
    /// </summary>
    public CriAtomSource SystemSeSource;

    /// <summary>
    /// Must carry a CriAtomSource component, because create and createSource return
    /// GetComponent&lt;CriAtomSource&gt;() of each new instance.
    /// </summary>
    public GameObject SoundPrefab;
    /// <summary>
    /// Parent for every instantiated sound object. CreateBGMSource is the only caller that detaches
    /// its object again.
    /// </summary>
    public GameObject SoundContainer;

    /// <summary>
    /// 全ての音声のデフォルト音量
    /// </summary>
    [SerializeField, Tooltip("全ての音声のデフォルト音量")]
    public float AllSoundBaseVolume;

    // 音量キャッシュ
    float prevCacheVolume;

    // UserSetting.Load用
    [SerializeField] float seVolume;
    /// <summary>
    /// Mirrors the BGM category volume set through SetBgmVolume. seVolume and voiceVolume are also
    /// written directly onto single sources by PlaySE, PlayVoice, AdvPlayVoice and the ADV 3D
    /// helpers, on top of the category volume.
    /// </summary>
    [SerializeField] float bgmVolume;
    [SerializeField] float voiceVolume;
    /// <summary>
    /// Only stored by SetIsLoadVoice and returned by GetIsLoadVoice in this class.
    /// </summary>
    [SerializeField] bool isLoadVoice;

    /// <summary>
    /// Bundles a cue sheet, a cue name and an optional callback so they can be passed to play2D as
    /// one argument.
    /// </summary>
    public class PlayRequest
    {
        public string cueSheet;
        public string cueName;
        public UnityAction playCallback;

        /// <summary>
        /// Chains to the three-argument constructor with a null callback.
        /// </summary>
        public PlayRequest(string cueSheet, string cueName) : this(cueSheet, cueName, null) { }
        public PlayRequest(string cueSheet, string cueName, UnityAction playCallback)
        {
            this.cueSheet = cueSheet;
            this.cueName = cueName;
            this.playCallback = playCallback;
        }
    }

    public class PlayResponse
    {
        public PlayRequest request;
        public float waitForSeconds;
    }

    /// <summary>
    /// Holds the 3D sources started by play3D. Each is added before Play and removed after its
    /// wait, so PauseSE, StopAllSE, SetAllVolume and StopAllVoice reach sounds that are still in
    /// flight.
    /// </summary>
    private List<CriAtomSource> playingList = new List<CriAtomSource>();
    /// <summary>
    /// Maps a view id to the CriAtomSource bound by SetSpeaker. The first binding for an id wins.
    /// PlayMonsterVoice removes an entry on Dead, and RemoveAllSpeaker clears every entry.
    /// </summary>
    private Dictionary<int, CriAtomSource> SpeakerList = new Dictionary<int, CriAtomSource>();

    // 戦闘中の会話情報
    private Dictionary<int, Dictionary<CriSoundModel.BattleVoice, CriAtomExPlayback>> unitPlayingDic = new Dictionary<int, Dictionary<CriSoundModel.BattleVoice, CriAtomExPlayback>>();
    /// <summary>
    /// Together with unitPlayingDic, records per view id which voice types count as playing and
    /// their playback handles. isPlayingVoice and isPlayingEnemyVoice test only key presence here,
    /// and the waitAndUnRegister coroutines remove a key once its playback reaches Removed.
    /// </summary>
    private Dictionary<int, Dictionary<CriSoundModel.EnemyVoice, CriAtomExPlayback>> enemyPlayingDic = new Dictionary<int, Dictionary<CriSoundModel.EnemyVoice, CriAtomExPlayback>>();

    /// <summary>
    /// Inspector-serialized pair of a scene name and the BGM enum that PlaySceneBGM starts for it.
    /// </summary>
    [System.Serializable]
    public class SceneBGMSetting
    {
        public string SceneName;
        public CriSoundModel.BGM Bgm;

        public SceneBGMSetting() { }
        /// <summary>
        /// This overload sets only the name and leaves Bgm at its enum default.
        /// </summary>
        public SceneBGMSetting(string sceneName)
        {
            SceneName = sceneName;
        }
    }
    /// <summary>
    /// PlaySceneBGM searches this list with Find, so if two entries share a scene name the earlier
    /// one is used.
    /// </summary>
    public List<SceneBGMSetting> BgmSettings;

    public static class Cue
    {
        public const string TapSoundSE = "TapSoundSE";
    }

    /// <summary>
    /// Holds the unsuffixed name of the last BGM started by the one-argument PlayBGM. It is empty
    /// until then, so no fade-out time is set on the first play.
    /// </summary>
    string currentBGM = string.Empty;

    /// <summary>
    /// Holds the handle of the SoundLess system SE started by FadeBGM. Until then it is the default
    /// struct, and FadeBGM and FadeBGMPlay only compare its status with Playing.
    /// </summary>
    CriAtomExPlayback fadeCue;
    
    /// <summary>
    /// Persisted sound settings, written as a bool, three doubles and a bool. save and load must
    /// keep the same order and types, or every later field is read from the wrong bytes.
    /// </summary>
    public sealed class SoundData : IStorageBaseClass
	{
		public bool isNotFirstTime;
		public float seVolume;
		public float bgmVolume;
		public float voiceVolume;
		public bool isLoadVoice;
		
		/// <summary>
		/// 書き出し
		/// </summary>
		/// <param name="writer"></param>
		public void save(BinaryWriter writer)
		{
			// Always writes true, so any record saved once reads back with isNotFirstTime set.
			// This is how Init tells a first run from a later one.
			writer.Write(true);
			// The float volumes are widened to double on disk and narrowed back to float in load,
			// so a value such as 0.5f round-trips exactly.
			writer.Write((double)seVolume);
			writer.Write((double)bgmVolume);
            writer.Write((double)voiceVolume);
            writer.Write(isLoadVoice);
		}
		
		/// <summary>
		/// 読み込み
		/// </summary>
		/// <param name="reader"></param>
		public void load(BinaryReader reader)
		{
			// Reads in exactly the order save writes: the flag, the SE, BGM and voice volumes,
			// then isLoadVoice.
			isNotFirstTime = reader.ReadBoolean();		
			seVolume = (float)reader.ReadDouble();		
			bgmVolume = (float)reader.ReadDouble();
            voiceVolume = (float)reader.ReadDouble();
            isLoadVoice = reader.ReadBoolean();
        }
	}

    /// <summary>
    /// Resets both volume caches to 1.0, then registers audio data. InitRegister runs first, then
    /// the ACF from the streaming assets folder, then the default cue sheets, then the title
    /// sheets. The title sheets load in a coroutine, so Start returns before they are available.
    /// </summary>
    void Start()
    {
        prevCacheVolume = 1.0f;
        AllSoundBaseVolume = 1.0f;

        CriSoundLoader.Instance.InitRegister();
        var folderPath = CriWare.Common.streamingAssetsPath;
        // A "/" separator is appended on every platform except Android, where the base path is
        // used as is.
        folderPath += Application.platform == RuntimePlatform.Android ? string.Empty : "/";
        CriSoundLoader.Instance.RegisterAcf(folderPath + "Sound/LogoDummy.acf");
        CriSoundLoader.Instance.AddDefaultCueSheet();
        StartCoroutine(CriSoundLoader.Instance.AddTitleCueSheet());
        
    }

    /// <summary>
    /// Mutes or restores on focus change. On loss it caches AllSoundBaseVolume and then mutes
    /// through SetAllVolume(0), which also sets AllSoundBaseVolume to 0. On gain it restores the
    /// cached value. For example, at 0.8 a focus loss caches 0.8 and a regain restores 0.8. Two
    /// losses in a row cache 0.0 the second time, and the next gain then restores 0.0.
    /// </summary>
    private void PauseAllFocus(bool isFocus)
    {
        if(isFocus)
        {
            AllSoundBaseVolume = prevCacheVolume;
            SetAllVolume(prevCacheVolume);

            // SystemSeSource is handled here by hand because SetAllVolume does not touch it.
            if(SystemSeSource != null)
            {
                SystemSeSource.volume = prevCacheVolume;
            }
        }
        else
        {
            prevCacheVolume = AllSoundBaseVolume;
            SetAllVolume(0.0f);

            if (SystemSeSource != null)
            {
                SystemSeSource.volume = 0.0f;
            }
        }
    }

    #region private
    /// <summary>
    /// CriAtomSourceで音声再生
    /// </summary>
    private CriAtomSource play(string cueSheet, string cueName)
    {
        // Starts playback at once on a new instance from playReady. The caller owns the returned
        // object: PlayVoice and PlaySE schedule its destruction, and AdvPlayVoice hands it back.
        var atomSource = playReady(cueSheet, cueName);
        atomSource.Play();
        return atomSource;
    }

    /// <summary>
    /// CriAtomSourceで音声再生
    /// </summary>
    private CriAtomSource playReady(string cueSheet, string cueName)
    {
        // Each call instantiates a new prefab copy; nothing here reuses earlier instances.
        var atomSource = create();
        atomSource.cueSheet = cueSheet;
        atomSource.cueName = cueName;
        return atomSource;
    }

    /// <summary>
    /// CriAtomSource生成
    /// </summary>
    private CriAtomSource create()
    {
        // The instance stays under SoundContainer and keeps the prefab's other settings, including
        // loop and 3D positioning.
        var soundObject = GameObject.Instantiate(SoundPrefab) as GameObject;
        soundObject.transform.SetParent(SoundContainer.transform);
        return soundObject.GetComponent<CriAtomSource>();
    }

    /// <summary>
    /// CriAtomSource生成
    /// </summary>
    public CriAtomSource createSource(string cueSheet)
    {
        // Unlike create, this forces loop off, presets the cue sheet and marks the object
        // DontDestroyOnLoad. The long-lived BGM, system SE, battle system SE and 2D voice sources
        // are made here.
        var soundObject = GameObject.Instantiate(SoundPrefab) as GameObject;
        soundObject.transform.SetParent(SoundContainer.transform);
        var source = soundObject.GetComponent<CriAtomSource>();
        source.loop = false;
        source.cueSheet = cueSheet;
        GameObject.DontDestroyOnLoad(soundObject);
        return source;
    }

    /// <summary>
    /// CriAtomCueSheetから音声の秒数を取得
    /// </summary>
    public float getSoundWaitForSeconds(string cueSheet, string cueName)
    {

        // Returns 0 when the sheet is not registered, its acb is not loaded, or the cue is not
        // found. Otherwise it returns the cue length converted from milliseconds, so a cue of 2350
        // ms yields 2.35 seconds. play3D uses this value as its wait, so an unknown cue ends its
        // wait the next frame.
        var cueSheetData = CriAtom.GetCueSheet(cueSheet);
        if (cueSheetData == null)
        {
            return 0;
        }
        CriAtomEx.CueInfo cueInfo;
        cueInfo = new CriAtomEx.CueInfo();

        if (cueSheetData.acb == null)
        {
            return 0;
        }

        var ret = cueSheetData.acb.GetCueInfo(cueName, out cueInfo);

        return ret ? cueInfo.length / 1000.0f : 0;
    }
    /// <summary>
    /// キューシートにキューが読み込まれているかを返す
    /// </summary>
    public bool isLoadCueSheet(string cueSheet, string cueName)
    {

        // Returns true only when the sheet is registered, its acb is loaded and the acb contains
        // the named cue. Most play paths call this first and return an empty playback or null
        // instead of playing.
        var cueSheetData = CriAtom.GetCueSheet(cueSheet);
        if (cueSheetData == null)
        {
            return false;
        }
        if (cueSheetData.acb == null)
        {
            return false;
        }

        var ret = cueSheetData.acb.Exists(cueName);

        return ret;
    }

    /// <summary>
    /// 会話書き込み
    /// </summary>
    public void SetSpeaker(int viewId, GameObject speakerObj)
    {
        // A view id that is already bound is ignored, so rebinding needs RemoveAllSpeaker first.
        // The speaker reuses an existing CriAtomSource on the object or adds one. It takes the
        // AllSoundBaseVolume current at binding time and always uses 3D positioning.
        if (SpeakerList.ContainsKey(viewId)) { return; }

        var atomSource = speakerObj.GetComponent<CriAtomSource>();
        if (atomSource == null)
        {
            atomSource = speakerObj.AddComponent<CriAtomSource>();
        }
        atomSource.volume = AllSoundBaseVolume;
        atomSource.use3dPositioning = true;
        SpeakerList.Add(viewId, atomSource);
    }
    /// <summary>
    /// 会話破棄
    /// </summary>
    public void RemoveAllSpeaker()
    {
        // Drops all speaker bindings and both playing-voice maps, but does not stop any sound.
        // Waiting coroutines then find their keys gone and end without removing anything.
        SpeakerList.Clear();
        foreach (var playback in unitPlayingDic)
        {
            playback.Value.Clear();
        }
        unitPlayingDic.Clear();

        foreach (var playback in enemyPlayingDic)
        {
            playback.Value.Clear();
        }
        enemyPlayingDic.Clear();
    }

    /// <summary>
    /// 登録済みの話者から音声を再生
    /// </summary>
    private CriAtomExPlayback playSpeakerVoice(int viewId, string cueSheet, string cueName)
    {
        // Returns a default CriAtomExPlayback when the view id is unbound, the cue is not loaded,
        // or the bound source has been destroyed. Otherwise it stops the speaker's current sound,
        // so one speaker voices one line at a time, then rebinds the sheet and cue and plays.
        if (!SpeakerList.ContainsKey(viewId))
        {
            return new CriAtomExPlayback();
        }
        if (!isLoadCueSheet(cueSheet, cueName))
        {
            return new CriAtomExPlayback();
        }
        // This is Unity's overloaded == null, which is also true for a component whose object has
        // been destroyed.
        if (SpeakerList[viewId] == null)
        {
            return new CriAtomExPlayback();
        }

        SpeakerList[viewId].StopSound();
        SpeakerList[viewId].cueSheet = cueSheet;
        SpeakerList[viewId].cueName = cueName;

        return SpeakerList[viewId].Play(); 
    }

    /// <summary>
    /// 待ち時間を登録(時間以外で再生されるなら使わない)
    /// </summary>
    private IEnumerator registerVoiceSeconds(int viewId, string cueSheet, string cueName, CriAtomExPlayback playback, CriSoundModel.BattleVoice type)
    {
        // A time-based variant of the playing-voice record. It registers the playback, then
        // removes the entry after the cue's length instead of polling the playback status.
        if (!unitPlayingDic.ContainsKey(viewId))
        {
            unitPlayingDic.Add(viewId, new Dictionary<CriSoundModel.BattleVoice, CriAtomExPlayback>());
        }

        if (!unitPlayingDic[viewId].ContainsKey(type))
        {
            unitPlayingDic[viewId].Add(type, playback);
        }

        // When the cue length is unknown the wait is 0, so the entry lasts only until the next
        // frame.
        yield return new WaitForSeconds(getSoundWaitForSeconds(cueSheet, cueName));

        if (unitPlayingDic.ContainsKey(viewId))
        {
            if (unitPlayingDic[viewId].ContainsKey(type))
            {
                unitPlayingDic[viewId].Remove(type);
            }
        }
    }

    /// <summary>
    /// 再生中かどうか調べる
    /// </summary>
    public bool isPlayingVoice(int viewId, CriSoundModel.BattleVoice type)
    {
        // Tests only whether an entry exists. An entry lasts from registerPlayingVoice until
        // waitAndUnRegisterVoice sees its playback Removed, or until a reset clears the map.
        if (!unitPlayingDic.ContainsKey(viewId))
        {
            return false;
        }
        return unitPlayingDic[viewId].ContainsKey(type);
    }

    /// <summary>
    /// 再生中かどうか調べる
    /// </summary>
    public bool isPlayingEnemyVoice(int viewId, CriSoundModel.EnemyVoice type)
    {
        if (!enemyPlayingDic.ContainsKey(viewId))
        {
            return false;
        }
        return enemyPlayingDic[viewId].ContainsKey(type);
    }

    /// <summary>
    /// 再生中ボイス情報登録
    /// </summary>
    private void registerPlayingVoice(int viewId, CriAtomExPlayback playback, CriSoundModel.BattleVoice type)
    {
        // If an entry for this type already exists, the older playback stays stored and the new
        // one is not recorded. A waiter started afterwards therefore polls the older playback.
        if (!unitPlayingDic.ContainsKey(viewId))
        {
            unitPlayingDic.Add(viewId, new Dictionary<CriSoundModel.BattleVoice, CriAtomExPlayback>());
        }
        if (!unitPlayingDic[viewId].ContainsKey(type))
        {
            unitPlayingDic[viewId].Add(type, playback);
        }
    }

    /// <summary>
    /// 再生中ボイス情報登録
    /// </summary>
    private void registerPlayingEnemyVoice(int viewId, CriAtomExPlayback playback, CriSoundModel.EnemyVoice type)
    {
        // Enemy counterpart of registerPlayingVoice, with the same rule that the first entry for a
        // type is kept.
        if (!enemyPlayingDic.ContainsKey(viewId))
        {
            enemyPlayingDic.Add(viewId, new Dictionary<CriSoundModel.EnemyVoice, CriAtomExPlayback>());
        }
        if (!enemyPlayingDic[viewId].ContainsKey(type))
        {
            enemyPlayingDic[viewId].Add(type, playback);
        }
    }

    /// <summary>
    /// ボイスが終わるまで待って、完了したら登録を解除する
    /// </summary>
    private IEnumerator waitAndUnRegisterVoice(int viewId, string cueSheet, string cueName, CriSoundModel.BattleVoice type)
    {
        // Ends at once when nothing is registered for the view id and type. Otherwise it captures
        // the stored playback and polls its status once per frame until the CRI player reports
        // Removed.
        if (!unitPlayingDic.ContainsKey(viewId)) { yield break;}
        if (!unitPlayingDic[viewId].ContainsKey(type)) { yield break; }

        var playback = unitPlayingDic[viewId][type];
        while(playback.status != CriAtomExPlayback.Status.Removed)
        {
            yield return null;
        }

        // Checks again because RemoveAllSpeaker or ResetTrainingUnitVoice may have cleared the map
        // during the wait. Removing a key that is already gone is avoided this way.
        if (unitPlayingDic.ContainsKey(viewId))
        {
            if (unitPlayingDic[viewId].ContainsKey(type))
            {
                unitPlayingDic[viewId].Remove(type);
            }
        }
    }

    /// <summary>
    /// ボイスが終わるまで待って、完了したら登録を解除する
    /// </summary>
    private IEnumerator waitAndUnRegisterEnemyVoice(int viewId, CriSoundModel.EnemyVoice type)
    {
        // Enemy counterpart of waitAndUnRegisterVoice: it polls the stored playback until Removed,
        // then drops the type's entry if it is still present.
        if (!enemyPlayingDic.ContainsKey(viewId)) { yield break; }
        if (!enemyPlayingDic[viewId].ContainsKey(type)) { yield break; }

        var playback = enemyPlayingDic[viewId][type];
        while (playback.status != CriAtomExPlayback.Status.Removed)
        {
            yield return null;
        }

        if (enemyPlayingDic.ContainsKey(viewId))
        {
            if (enemyPlayingDic[viewId].ContainsKey(type))
            {
                enemyPlayingDic[viewId].Remove(type);
            }
        }
    }

    /// <summary>
    /// Stops each unit playback whose status is still Playing, then empties each inner map while
    /// keeping the view-id keys. Enemy records are not touched.
    /// </summary>
    public void ResetTrainingUnitVoice()
    {
        foreach (var dic in unitPlayingDic)
        {
            foreach (var playback in dic.Value)
            {
                if (playback.Value.status == CriAtomExPlayback.Status.Playing)
                {
                    playback.Value.Stop();
                }
            }
            dic.Value.Clear();
        }
    }

    /// <summary>
    /// Returns true when a new playType must be suppressed because of what is already recorded for
    /// this view id. Rules are checked in order and the first match wins; Ult and Dead pass most
    /// rules. For example, with Break recorded, DamageSmall is blocked and Ult goes on to the later
    /// checks. With Dead recorded, only GameOver passes. With Ult recorded, every request is
    /// blocked, including another Ult.
    /// </summary>
    public bool isPlayingLimit(int viewId, CriSoundModel.BattleVoice playType)
    {
        if (isPlayingVoice(viewId, CriSoundModel.BattleVoice.TimeUpOneMinute) &&
            playType != CriSoundModel.BattleVoice.Ult &&
            playType != CriSoundModel.BattleVoice.Dead &&
            playType != CriSoundModel.BattleVoice.GameOver)
        {
            return true;
        }
        if (isPlayingVoice(viewId, CriSoundModel.BattleVoice.Break) &&
            playType != CriSoundModel.BattleVoice.TimeUpOneMinute &&
            playType != CriSoundModel.BattleVoice.Ult &&
            playType != CriSoundModel.BattleVoice.Dead &&
            playType != CriSoundModel.BattleVoice.GameOver)
        {
            return true;
        }
        if (isPlayingVoice(viewId, CriSoundModel.BattleVoice.PartsBreak) &&
            playType != CriSoundModel.BattleVoice.TimeUpOneMinute &&
            playType != CriSoundModel.BattleVoice.Ult &&
            playType != CriSoundModel.BattleVoice.Dead &&
            playType != CriSoundModel.BattleVoice.GameOver)
        {
            return true; 
        }
        if (isPlayingVoice(viewId, CriSoundModel.BattleVoice.DamageLarge) &&
            playType == CriSoundModel.BattleVoice.DamageSmall)
        {
            return true; 
        }
        if (isPlayingVoice(viewId, CriSoundModel.BattleVoice.Dead) &&
            playType != CriSoundModel.BattleVoice.GameOver)
        {
            return true; 
        }
        if (isPlayingVoice(viewId, CriSoundModel.BattleVoice.UltGaugeMax) &&
            playType != CriSoundModel.BattleVoice.Ult &&
            playType != CriSoundModel.BattleVoice.Dead)
        {
            return true; 
        }
        if (isPlayingVoice(viewId, CriSoundModel.BattleVoice.Ult))
        {
            return true; 
        }
        if (isPlayingVoice(viewId, CriSoundModel.BattleVoice.BattleStart)&&
            playType != CriSoundModel.BattleVoice.Ult &&
            playType != CriSoundModel.BattleVoice.Dead)
        {
            return true; 
        }
        if (isPlayingVoice(viewId, CriSoundModel.BattleVoice.LifeCaution) &&
            playType != CriSoundModel.BattleVoice.Ult  &&
            playType != CriSoundModel.BattleVoice.Dead &&
            playType != CriSoundModel.BattleVoice.GameOver)
        {
            return true; 
        }
        if (isPlayingVoice(viewId, CriSoundModel.BattleVoice.DeadPartner) &&
            playType != CriSoundModel.BattleVoice.Ult &&
            playType != CriSoundModel.BattleVoice.Dead)
        {
            return true; 
        }
        if (isPlayingVoice(viewId, CriSoundModel.BattleVoice.LifeCautionPartner) &&
            playType != CriSoundModel.BattleVoice.Ult &&
            playType != CriSoundModel.BattleVoice.Dead &&
            playType != CriSoundModel.BattleVoice.DeadPartner)
        {
            return true; 
        }

        // アルティメットのトーク再生は、他のボイスの入る隙を与えない
        foreach (var dic in unitPlayingDic)
        {
            // Unlike the rules above, this loop scans every recorded view id, so one unit's Ult
            // blocks non-Ult voices from all units.
            if (dic.Value.ContainsKey(CriSoundModel.BattleVoice.Ult)
                && playType != CriSoundModel.BattleVoice.Ult)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Enemy gate, checked in order. Dead blocks everything. Break lets only Dead through. A
    /// recorded DamageSmall or DamageLarge blocks a new DamageSmall. Appear lets only Dead and
    /// Break through. Attack lets only Attack, Break and Dead through.
    /// </summary>
    public bool isPlayingEnemyLimit(int viewId, CriSoundModel.EnemyVoice playType)
    {
        if (isPlayingEnemyVoice(viewId, CriSoundModel.EnemyVoice.Dead))
        {
            return true;
        }
        if (isPlayingEnemyVoice(viewId, CriSoundModel.EnemyVoice.Break) &&
            playType != CriSoundModel.EnemyVoice.Dead)
        {
            return true;
        }
        if (isPlayingEnemyVoice(viewId, CriSoundModel.EnemyVoice.DamageSmall) &&
            playType == CriSoundModel.EnemyVoice.DamageSmall)
        {
            return true;
        }
        if (isPlayingEnemyVoice(viewId, CriSoundModel.EnemyVoice.DamageLarge) &&
            playType == CriSoundModel.EnemyVoice.DamageSmall)
        {
            return true;
        }
        if (isPlayingEnemyVoice(viewId, CriSoundModel.EnemyVoice.Appear) &&
            playType != CriSoundModel.EnemyVoice.Dead &&
            playType != CriSoundModel.EnemyVoice.Break)
        {
            return true;
        }
        if (isPlayingEnemyVoice(viewId, CriSoundModel.EnemyVoice.Attack) &&
            playType != CriSoundModel.EnemyVoice.Attack &&
            playType != CriSoundModel.EnemyVoice.Break &&
            playType != CriSoundModel.EnemyVoice.Dead)
        {
            return true; 
        }
        return false;
    }
    #endregion

    /// <summary>
    /// 2D音声リクエストを再生して、CRIAtomExPlaybackを返す
    /// </summary>
    private CriAtomExPlayback play2D(PlayRequest request, CriAtomSource source)
    {
        // Plays the request's cue by name on the given source without changing the source's
        // cueName. It returns an empty playback when the cue is not loaded.
        if (!isLoadCueSheet(request.cueSheet, request.cueName))
        {
            return new CriAtomExPlayback();
        }

        return source.Play(request.cueName);
    }

    /// <summary>
    /// 3D音声リクエストを再生して完了後コールバックさせる
    /// </summary>
    private IEnumerator play3D(string cueSheet, string cueName, Vector3 position, UnityAction callback = null)
    {
        // Makes a new instance per call and tracks it in playingList while it sounds. After
        // waiting the cue length it destroys the object and then runs the callback. When the cue
        // is not loaded the coroutine ends at once and the callback never runs.
        if (!isLoadCueSheet(cueSheet, cueName))
        {
            yield break;
        }

        //生成
        var source = playReady(cueSheet, cueName);
        source.gameObject.name = "3DSound";
        playingList.Add(source);

        //座標を再生地点へ移動
        source.volume = AllSoundBaseVolume;
        // The z component is dropped, so only the x and y of the requested position affect
        // placement.
        source.transform.position = new Vector3(position.x, position.y, 0f);
        source.use3dPositioning = true;
        source.Play();

        //再生が完了するのを待つ
        var wait = getSoundWaitForSeconds(cueSheet, cueName);
        yield return new WaitForSeconds(wait);
        // The source is removed from playingList before its object is destroyed, so the pause,
        // stop and volume loops never see a destroyed instance from this path.
        playingList.Remove(source);

        //破棄
        Destroy(source.gameObject);

        //コールバック
        if (callback != null)
        {
            callback();
        }
    }

    /// <summary>
    /// 3D音声リクエストを再生して完了後コールバックさせる
    /// </summary>
    private IEnumerator play3D(string cueSheet, string cueName, GameObject targetGameObject, UnityAction callback = null)
    {
        // Reuses the target object's CriAtomSource, adding one if needed, and never destroys it.
        // The wait is 0.05 s shorter than the cue, so a 1.2 s cue calls back after 1.15 s. A
        // zero-length result gives a negative wait, which WaitForSeconds treats as already
        // elapsed.
        if (!isLoadCueSheet(cueSheet, cueName))
        {
            yield break;
        }

        var source = targetGameObject.GetComponent<CriAtomSource>();
        if (source == null)
        {
            source = targetGameObject.AddComponent<CriAtomSource>();
        }
        playingList.Add(source);

        source.volume = AllSoundBaseVolume;
        source.use3dPositioning = true;
        source.cueSheet = cueSheet;
        source.cueName = cueName;
        source.Play();

        //再生が完了するのを待つ
        var wait = getSoundWaitForSeconds(cueSheet, cueName);
        yield return new WaitForSeconds(wait - 0.05f);

        // The target may have been destroyed with its object during the wait. Unity's null check
        // is true in that case, and the removal is skipped.
        if (source != null)
        {
            playingList.Remove(source);
        }

        //コールバック
        if (callback != null)
        {
            callback();
        }
    }

    //==================================================================
    // 各再生関数はこれらの関数を使って再生させる
    //==================================================================

    /// <summary>
    /// 3Dボイスを再生
    /// 同時再生時の会話被り防止
    /// </summary>
    public void PlayVoice(string cueName, Vector3 position)
    {
        // Plays from the "VOICE" sheet on a new instance at the voice volume. The instance is
        // destroyed after the cue length, or at once when the cue info lookup fails. It is not put
        // in playingList, so the pause and stop helpers do not reach it.
        var atomSource = play("VOICE", cueName);
        atomSource.volume = voiceVolume;
        atomSource.transform.position = position;
        var cueSheet = CriAtom.GetCueSheet("VOICE");
        CriAtomEx.CueInfo cueInfo;
        cueInfo = new CriAtomEx.CueInfo();
        var ret = cueSheet.acb.GetCueInfo(cueName, out cueInfo);

        var tiks = ret ? cueInfo.length / 1000.0f : 0;
        GameObject.Destroy(atomSource.gameObject, tiks);
    }

    /// <summary>
    /// 2Dボイスを再生
    /// </summary>
    public CriAtomExPlayback PlayVoice2D(string cueSheet, string cueName, UnityAction callback = null)
    {
        // On first use this creates the shared 2D voice source, bound to the caller's sheet and
        // the current base volume, with 3D positioning off.
        if (Voice2DSource == null)
        {
            Voice2DSource = createSource(cueSheet);
            Voice2DSource.volume = AllSoundBaseVolume;
            Voice2DSource.use3dPositioning = false;
            Voice2DSource.gameObject.name = "VOICE2D";
        }

        var request = new PlayRequest(cueSheet, cueName, callback);
        // The source is rebound to this call's sheet before play2D plays the cue by name.
        Voice2DSource.cueSheet = cueSheet;
        return play2D(request, Voice2DSource);
    }

    /// <summary>
    /// 3Dボイスを再生
    /// 再生時の会話被り防止
    /// </summary>
    public void PlayVoice3D(string cueSheet, string cueName, Vector3 position, UnityAction callback = null)
    {
        // Fire-and-forget: returns immediately, and the optional callback runs after the cue's
        // length once play3D finishes.
        StartCoroutine(play3D(cueSheet, cueName, position, callback));
    }

    /// <summary>
    /// 3Dボイスを再生
    /// ADV専用
    /// </summary>
    public CriAtomSource PlayVoiceAdv3D(string cueSheet, string cueName, Vector3 position, bool isLoop = false)
    {
        // Returns null when the cue is not loaded. Otherwise the caller owns the returned source:
        // it is not tracked in playingList, not destroyed automatically, and with isLoop true it
        // plays until stopped.
        return playAdv3D(cueSheet, cueName, position, isLoop);
    }

    /// <summary>
    /// 3Dボイスを再生
    /// ADV専用
    /// </summary>
    private CriAtomSource playAdv3D(string cueSheet, string cueName, Vector3 position, bool isLoop)
    {
        // Same placement as play3D, with z forced to 0, but the source takes the voice volume
        // instead of AllSoundBaseVolume and honours isLoop.
        if (!isLoadCueSheet(cueSheet, cueName))
        {
            return null;
        }

        //生成
        var source = playReady(cueSheet, cueName);
        source.gameObject.name = "3DSound";

        //座標を再生地点へ移動
        source.volume = GetVoiceVolume();
        source.transform.position = new Vector3(position.x, position.y, 0f);
        source.use3dPositioning = true;
        source.loop = isLoop;
        source.Play();

        return source;
    }

    /// <summary>
    /// 3DSEを再生
    /// ADV専用
    /// </summary>
    public CriAtomSource PlaySeAdv3D(string cueSheet, string cueName, Vector3 position, bool isLoop = false)
    {
        return playAdvSe3D(cueSheet, cueName, position, isLoop);
    }

    /// <summary>
    /// 3DSEを再生
    /// ADV専用
    /// </summary>
    private CriAtomSource playAdvSe3D(string cueSheet, string cueName, Vector3 position, bool isLoop)
    {
        // Same as playAdv3D, except the source takes the SE volume.
        if (!isLoadCueSheet(cueSheet, cueName))
        {
            return null;
        }

        //生成
        var source = playReady(cueSheet, cueName);
        source.gameObject.name = "3DSound";

        //座標を再生地点へ移動
        source.volume = GetSeVolume();
        source.transform.position = new Vector3(position.x, position.y, 0f);
        source.use3dPositioning = true;
        source.loop = isLoop;
        source.Play();

        return source;
    }

    /// <summary>
    /// バトル専用3Dボイスを再生
    /// wavなので時間経過で自動消去
    /// </summary>
    public void PlayBattleVoice(int unitId, CriSoundModel.BattleVoice type, Vector3 position)
    {
        // Returns without playing when voice download is skipped. Sheet and cue names come from
        // CriSoundModel, and no speaker binding or priority gate is involved.
        if (Config.Instance.isSkipDownloadVoice) { return; }

        var cueSheet = CriSoundModel.GetBattleCueSheet(unitId, type);
        var cueName = CriSoundModel.GetBattleCueName(unitId, type);

        StartCoroutine(play3D(cueSheet, cueName, position));
    }

    /// <summary>
    /// Picks a stage-clear cue number for unitId from the party's base ids. For base ids 131 to
    /// 136, matching three-member sets fill the target tier, pairs fill the second tier and single
    /// members the third. Base ids 138 to 140 only fill the second tier. Any other base id returns
    /// the StageClear value, negated when its partner is in the party. PlayBattleResultVoice turns
    /// the result into a cue name.
    /// </summary>
    public int GetStageClearVoiceCueNumber(int unitId, List<int> unitIds)
    {
        // The dictionary indexer throws KeyNotFoundException when any party id, or unitId itself,
        // is missing from UnitMasterData.
        var playerBaseIds = unitIds.ConvertAll(x => CacheManager.UnitMasterData[x.ToString()].base_id);

        var unitBaseId = CacheManager.UnitMasterData[unitId.ToString()].base_id;

        // Each flag is true when any party member has that base id.
        bool isFighter  = playerBaseIds.Contains(131);
        bool isAssassin = playerBaseIds.Contains(136);
        bool isMonk     = playerBaseIds.Contains(135);
        bool isMagician = playerBaseIds.Contains(134);
        bool isWizard   = playerBaseIds.Contains(133);
        bool isKnight   = playerBaseIds.Contains(139);
        bool isRogue    = playerBaseIds.Contains(140);
        bool isThief    = playerBaseIds.Contains(138);

        var result = CriSoundModel.BattleVoice.StageClear;

        var targetNumberList = new List<int>();
        var secondRankNumberList = new List<int>();
        var thirdRankNumberList = new List<int>();

        if (unitBaseId == 131)
        {
            if (isWizard && isAssassin && isMagician)
            {
                targetNumberList.Add(26);
            }
            if (isWizard && isMonk)
            {
                secondRankNumberList.Add(25);
            }
            if (isMonk && isMagician)
            {
                secondRankNumberList.Add(24);
            }
            if (isMonk && isAssassin)
            {
                secondRankNumberList.Add(23);
            }
            if (isMagician)
            {
                thirdRankNumberList.Add(22);
            }
            if (isMonk)
            {
                thirdRankNumberList.Add(21);
            }
            if (isAssassin)
            {
                thirdRankNumberList.Add(20);
            }
            if (isWizard)
            {
                thirdRankNumberList.Add(19);
            }
        }
        else if (unitBaseId == 133)
        {
            if (isAssassin && isMonk && isMagician)
            {
                targetNumberList.Add(26);
            }
            if (isFighter && isAssassin && isMagician)
            {
                targetNumberList.Add(25);
            }
            if (isAssassin && isMagician)
            {
                secondRankNumberList.Add(24);
            }
            if (isFighter && isMonk)
            {
                secondRankNumberList.Add(23);
            }
            if (isMagician)
            {
                thirdRankNumberList.Add(22);
            }
            if (isMonk)
            {
                thirdRankNumberList.Add(21);
            }
            if (isAssassin)
            {
                thirdRankNumberList.Add(20);
            }
            if (isFighter)
            {
                thirdRankNumberList.Add(19);
            }
        }
        else if (unitBaseId == 134)
        {
            if (isAssassin && isMonk && isWizard)
            {
                targetNumberList.Add(26);
            }
            if (isWizard && isAssassin && isFighter)
            {
                targetNumberList.Add(25);
            }
            if (isMonk && isFighter)
            {
                secondRankNumberList.Add(24);
            }
            if (isWizard && isAssassin)
            {
                secondRankNumberList.Add(23);
            }
            if (isAssassin)
            {
                thirdRankNumberList.Add(22);
            }
            if (isFighter)
            {
                thirdRankNumberList.Add(21);
            }
            if (isMonk)
            {
                thirdRankNumberList.Add(20);
            }
            if (isWizard)
            {
                thirdRankNumberList.Add(19);
            }
        }
        else if (unitBaseId == 135)
        {
            if (isMagician && isWizard && isAssassin)
            {
                targetNumberList.Add(26);
            }
            if (isAssassin && isFighter)
            {
                secondRankNumberList.Add(25);
            }
            if (isFighter && isMagician)
            {
                secondRankNumberList.Add(24);
            }
            if (isFighter && isWizard)
            {
                secondRankNumberList.Add(23);
            }
            if (isMagician)
            {
                thirdRankNumberList.Add(22);
            }
            if (isWizard)
            {
                thirdRankNumberList.Add(21);
            }
            if (isAssassin)
            {
                thirdRankNumberList.Add(20);
            }
            if (isFighter)
            {
                thirdRankNumberList.Add(19);
            }
        }
        else if (unitBaseId == 136)
        {
            if (isMagician && isWizard && isMonk)
            {
                targetNumberList.Add(26);
            }
            if (isWizard && isMagician && isFighter)
            {
                targetNumberList.Add(24);
            }
            if (isWizard && isMagician)
            {
                secondRankNumberList.Add(25);
            }
            if (isFighter && isMonk)
            {
                secondRankNumberList.Add(23);
            }
            if (isMagician)
            {
                thirdRankNumberList.Add(22);
            }
            if (isMonk)
            {
                thirdRankNumberList.Add(21);
            }
            if (isFighter)
            {
                thirdRankNumberList.Add(20);
            }
            if (isWizard)
            {
                thirdRankNumberList.Add(19);
            }
        }
        else if (unitBaseId == 138)
        {
            if (isKnight && isRogue)
            {
                secondRankNumberList.Add(19);
            }
        }
        else if (unitBaseId == 139)
        {
            if (isThief && isRogue)
            {
                secondRankNumberList.Add(19);
            }
        }
        else if (unitBaseId == 140)
        {
            if (isThief && isKnight)
            {
                secondRankNumberList.Add(19);
            }
        }
        else
        {
            // Base ids without a branch above fall through here. A partner counts only when the
            // unit's base row has a positive partner_id that matches some party member's base id.
            var isPartner = false;
            if (CacheManager.UnitBaseMasterData.ContainsKey(
                    CacheManager.UnitMasterData[unitId.ToString()].base_id.ToString()))
            {
                var partnerBaseId =
                    CacheManager.UnitBaseMasterData[CacheManager.UnitMasterData[unitId.ToString()].base_id.ToString()]
                        .partner_id;

                unitIds.ForEach(x =>
                {
                    if (CacheManager.UnitMasterData[x.ToString()].base_id == partnerBaseId && partnerBaseId > 0)
                        isPartner = true;
                });
            }

            if (isPartner)
            {
                // The negative result marks the partner variant. PlayBattleResultVoice recognises
                // -18 and appends the "_p" form for it.
                return -(int)result;
            }
            else
            {
                return (int)result;
            }
        }

        // Reached when a branch matched no combination, for example base id 138 without both flag
        // partners. That case yields 18.
        if (thirdRankNumberList.Count == 0 && secondRankNumberList.Count == 0 && targetNumberList.Count == 0)
        {
            return 18;
        }

        // The Unity int overload of Random.Range excludes its maximum, so rand is uniform over 1
        // to 99.
        var rand = UnityEngine.Random.Range(1, 100);

        if (targetNumberList.Count > 0)
        {
            // For base ids 131 to 136, every target or second-tier condition also sets some single
            // flag, so the third tier is never empty on these paths.
            if (secondRankNumberList.Count > 0)
            {
                // With target and second tiers present, rand 1 to 15 picks the third tier (15 of
                // 99), 16 to 40 the second (25 of 99), and 41 to 99 the target (59 of 99).
                if (rand <= 15)
                {
                    // Each tier then picks uniformly, because Random.Range(0, Count) returns a
                    // valid index from 0 to Count - 1.
                    return thirdRankNumberList[UnityEngine.Random.Range(0, thirdRankNumberList.Count)];
                }
                else if (rand <= 40)
                {
                    return secondRankNumberList[UnityEngine.Random.Range(0, secondRankNumberList.Count)];
                }
                else
                {
                    return targetNumberList[UnityEngine.Random.Range(0, targetNumberList.Count)];
                }
            }
            else
            {
                // With no second tier, rand 1 to 27 picks the third tier and 28 to 99 the target.
                if (rand <= 27)
                {
                    return thirdRankNumberList[UnityEngine.Random.Range(0, thirdRankNumberList.Count)];
                }
                else
                {
                    return targetNumberList[UnityEngine.Random.Range(0, targetNumberList.Count)];
                }
            }
        }
        else if (secondRankNumberList.Count > 0)
        {
            // Example: base id 131 with wizard and monk members gives second [25] and third [21,
            // 19], so rand 1 to 30 picks 21 or 19 and 31 to 99 returns 25.
            if (thirdRankNumberList.Count > 0)
            {
                if (rand <= 30)
                {
                    return thirdRankNumberList[UnityEngine.Random.Range(0, thirdRankNumberList.Count)];
                }
                else
                {
                    return secondRankNumberList[UnityEngine.Random.Range(0, secondRankNumberList.Count)];
                }
            }
            else
            {
                // Base ids 138 to 140 land here, because they never fill the third tier.
                return secondRankNumberList[UnityEngine.Random.Range(0, secondRankNumberList.Count)];
            }
        }
        else
        {
            // Only single-member matches were found, so one of them is picked uniformly.
            return thirdRankNumberList[UnityEngine.Random.Range(0, thirdRankNumberList.Count)];
        }
    }
    /// <summary>
    /// Builds the cue name as "uv" + unitId padded to four digits + "_bt_" + number; for example,
    /// unitId 1203 with 21 gives "uv1203_bt_21". Story characters, whose base id is defined in
    /// StoryChara, use the number as is. Other units turn -18 into "18_p". The sheet shares the
    /// cue's name, and the voice plays at the origin.
    /// </summary>
    public void PlayBattleResultVoice(int unitId, int cueNumber, List<int> partyIds)
    {
        var unitId_ = CacheManager.UnitMasterData[unitId.ToString()].base_id;
        var isStory = System.Enum.IsDefined(typeof(CriSoundModel.StoryChara), unitId_);
        var cueName = string.Format("uv{0:D4}_bt_", unitId);
        if (isStory)
        {
            cueName += cueNumber;
        }
        else
        {
            if(cueNumber == -18)
            {
                cueName += (-cueNumber) + "_p";
            }
            else
            {
                cueName += cueNumber;
            }
        }

        // When the cue is missing, the loader is asked to load it. play3D checks again as soon as
        // it starts, so the voice plays only if it is available by then.
        if (!isLoadCueSheet(cueName, cueName))
        {
            CriSoundLoader.Instance.LoadUnitVoice(unitId, UnitVoiceType.Battle, cueName);
        }

        StartCoroutine(play3D(cueName, cueName, Vector3.zero));

        // The unlock step finds the voice master row whose cue_name equals this cue. Without such
        // a row, or without the user owning the unit, only playback happens.
        var works = new List<UnitVoiceListDataModel>(CacheManager.UnitVoiceListMasterData[unitId.ToString()].Values);
        var master = works.Find(x => x.cue_name == cueName);
        if (master == null) { return; }

        var data = Singleton<GameDataManager>.Instance.userUnitData.GetUnitData(unitId);
        if (data == null) { return; }

        var dataList = Singleton<GameDataManager>.Instance.userUnitVoiceData.Data;
        // A request goes out unless the local cache already lists this unlock_type for the unit.
        // After sending, registerUserUnlockVoice records it so later plays skip the request.
        var isApi = true;
        if (dataList.ContainsKey(unitId.ToString()))
        {
            if (dataList[unitId.ToString()].Contains(master.unlock_type))
            {
                isApi = false;
            }
        }

        var path = string.Empty;
        Dictionary<string, string> parameters = null;
        if (isApi)
        {
            path = Singleton<GameDataManager>.Instance.GetServerProgramPath() + "api/voice/release";
            parameters = new Dictionary<string, string>()
            {
                {"unit_id"   , unitId.ToString()},
                {"unlock_type",  master.unlock_type.ToString()}
            };
            StartCoroutine(NetworkManager.Instance.UdpSend(path, parameters));

            registerUserUnlockVoice(unitId, master.unlock_type);
        }

        //ストーリー語りの場合、パーティーメンバーに対してもボイスの解放リクエストを出す
        if (isStory)
        {
            // For story characters, the same unlock_type is granted to the other party members.
            // Members are skipped when they are the speaker, have no voice list, have no row with
            // that unlock_type, or already list it locally.
            foreach (var vmemID in partyIds)
            {
                if (vmemID == unitId) { continue; }

                if (!CacheManager.UnitVoiceListMasterData.ContainsKey(vmemID.ToString())) { continue; }
                works =
                    new List<UnitVoiceListDataModel>(CacheManager.UnitVoiceListMasterData[vmemID.ToString()].Values);
                var submaster = works.Find(x => x.unlock_type == master.unlock_type);
                if (submaster == null) { continue; }

                isApi = true;
                if (dataList.ContainsKey(vmemID.ToString()))
                {
                    if (dataList[vmemID.ToString()].Contains(master.unlock_type))
                    {
                        isApi = false;
                    }
                }

                if (!isApi) { continue; }

                path = Singleton<GameDataManager>.Instance.GetServerProgramPath() + "api/voice/release";
                parameters = new Dictionary<string, string>()
                {
                    {"unit_id"   , vmemID.ToString()},
                    {"unlock_type",  master.unlock_type.ToString()}
                };
                StartCoroutine(NetworkManager.Instance.UdpSend(path, parameters));

                registerUserUnlockVoice(vmemID, master.unlock_type);
            }
        }
    }

    /// <summary>
    /// Plays at the given position and sends an unlock request for the master row whose cue_name
    /// equals cueSheet. Nothing is sent when the row is missing or the local cache already lists
    /// its unlock_type.
    /// </summary>
    private void loadPlay(int unitId, string cueSheet, string cueName, Vector3 position)
    {
        StartCoroutine(play3D(cueSheet, cueName, position));

        var works = new List<UnitVoiceListDataModel>(CacheManager.UnitVoiceListMasterData[unitId.ToString()].Values);
        var master = works.Find(x => x.cue_name == cueSheet);
        if (master == null) { return; }

        var dataList = Singleton<GameDataManager>.Instance.userUnitVoiceData.Data;
        if (dataList.ContainsKey(unitId.ToString()))
        {
            if (dataList[unitId.ToString()].Contains(master.unlock_type))
            {
                return;
            }
        }

        var path = Singleton<GameDataManager>.Instance.GetServerProgramPath() + "api/voice/release";
        Dictionary<string, string> parameters = new Dictionary<string, string>()
        {
            {"unit_id"   , unitId.ToString()},
            {"unlock_type",  master.unlock_type.ToString()}
        };
        StartCoroutine(NetworkManager.Instance.UdpSend(path, parameters));
    }

    /// <summary>
    /// バトル専用3Dボイスを再生
    /// poolから探して再利用させます
    /// </summary>
    public void PlayBattleVoice(int viewId, int unitId, CriSoundModel.BattleVoice type)
    {
        // This is the gated speaker path: skip flag, priority gate, playSpeakerVoice, record, then
        // start the waiter. The view id must already be bound by SetSpeaker, or the playback is
        // empty.
        if (Singleton<Config>.Instance.isSkipDownloadVoice) { return; }

        var cueSheet = CriSoundModel.GetBattleCueSheet(unitId, type);
        var cueName = CriSoundModel.GetBattleCueName(unitId, type);

        if (isPlayingLimit(viewId, type))
        {
            return;
        }

        var playback = playSpeakerVoice(viewId, cueSheet, cueName);

        if (isPlayingVoice(viewId, type))
        {
            StopCoroutine(waitAndUnRegisterVoice(viewId, cueSheet, cueName, type));
        }
        // When an entry of the same type already exists, the earlier playback stays recorded.
        registerPlayingVoice(viewId, playback, type);
        StartCoroutine(waitAndUnRegisterVoice(viewId, cueSheet, cueName, type));
    }

    /// <summary>
    /// キャラボイスとモンスターボイスの再生に同期性を持たせる
    /// </summary>
    public void PlayBattleVoiceAndMonsterVoice(int viewId, int unitId, CriSoundModel.BattleVoice type, int monsterViewId, int monsterId, CriSoundModel.EnemyVoice monsterVoice)
    {
        // The unit voice skips the priority gate and is not recorded. The monster voice follows it
        // through playUniqueMonsterVoice.
        if (Singleton<Config>.Instance.isSkipDownloadVoice) { return; }

        var cueSheet = CriSoundModel.GetBattleCueSheet(unitId, type);
        var cueName = CriSoundModel.GetBattleCueName(unitId, type);
        var playback = playSpeakerVoice(viewId, cueSheet, cueName);

        StartCoroutine(playUniqueMonsterVoice(monsterViewId, monsterId, monsterVoice, playback));
    }

    /// <summary>
    /// 来たタック戦闘時、敵が暗闇から出てくるタイミングをキャラボイスと被せたい
    /// という要望からできたメソッド
    /// </summary>
    private IEnumerator playUniqueMonsterVoice(int monsterViewId, int monsterId, CriSoundModel.EnemyVoice monsterVoice,
        CriAtomExPlayback unitPlayback)
    {
        // Only Appear is chained to the unit voice; other monster voice types are dropped without
        // playing.
        if (monsterVoice != CriSoundModel.EnemyVoice.Appear)
        {
            yield break;
        }

        // Polls once per frame until the unit's playback is Removed, then plays the monster voice
        // through the normal gated path.
        while (unitPlayback.status != CriAtomExPlayback.Status.Removed)
        {
            yield return 0;
        }

        PlayMonsterVoice(monsterViewId, monsterId, monsterVoice);
    }

    /// <summary>
    /// バトル専用3Dボイスを再生
    /// wavなので時間経過で自動消去
    /// </summary>
    public CriAtomExPlayback PlayBattleVoice(int viewId, int unitId, CriSoundModel.BattleVoice type, List<int> unitIds)
    {
        // Returns an empty playback when skipping. Partner detection needs a positive partner_id
        // on the unit's base row that matches some party member's base id. Both master lookups
        // throw when a key is missing.
        if (Singleton<Config>.Instance.isSkipDownloadVoice) { return new CriAtomExPlayback(); }

        //自分がパートナー付きキャラかどうか
        var isPartner = false;

        var unitModel = CacheManager.UnitMasterData[unitId.ToString()];
        var partnerId = CacheManager.UnitBaseMasterData[unitModel.base_id.ToString()].partner_id;
        if (partnerId > 0)
        {
            unitIds.ForEach(x =>
            {
                if (CacheManager.UnitMasterData[x.ToString()].base_id == partnerId) { isPartner = true; }
            });
        }

        var cueSheet = CriSoundModel.GetBattleCueSheet(unitId, type);
        var cueName = CriSoundModel.GetBattleCueName(unitId, type);

        // The gate runs before any playback, so a blocked request changes nothing and returns an
        // empty playback.
        if (isPlayingLimit(viewId, type))
        {
            return new CriAtomExPlayback();
        }

        var playback = new CriAtomExPlayback();

        if (isPartner)
        {
            // Partner variants play from the sheet name plus "_p". SpecialAction3 and
            // SpecialAction4 share the 15 line with a "_1" or "_2" suffix, so unitId 1203 with
            // SpecialAction4 uses cue "uv1203_bt_15_p_2". Other types add "_p" to the cue.
            if(type == CriSoundModel.BattleVoice.SpecialAction3 || type == CriSoundModel.BattleVoice.SpecialAction4)
            {
                cueName = string.Format("uv{0:D4}_bt_{1:D2}_p", unitId, 15);
                cueName += type == CriSoundModel.BattleVoice.SpecialAction3 ? "_1" : "_2";
            }
            else
            {
                cueName += "_p";
            }
            playback = playSpeakerVoice(viewId, cueSheet + "_p", cueName);
        }
        else
        {
            playback = playSpeakerVoice(viewId, cueSheet, cueName);
        }
        

        if (isPlayingVoice(viewId, type))
        {
            StopCoroutine(waitAndUnRegisterVoice(viewId, cueSheet, cueName, type));
        }
        registerPlayingVoice(viewId, playback, type);
        StartCoroutine(waitAndUnRegisterVoice(viewId, cueSheet, cueName, type));
        return playback;
    }

    /// <summary>
    /// バトル専用3Dボイスを再生
    /// wavなので時間経過で自動消去
    /// </summary>
    public void PlayBattleVoice(int viewId, int unitId, CriSoundModel.BattleVoice type, Dictionary<int, int> unitIds)
    {
        // The dictionary keys are unit ids and the values are the view ids their speakers are
        // bound to, as playUniqueBattleVoice reads them. Only LifeCaution has a partner variant
        // here.
        if (Singleton<Config>.Instance.isSkipDownloadVoice) { return; }

        var cueSheet = CriSoundModel.GetBattleCueSheet(unitId, type);
        var cueName = CriSoundModel.GetBattleCueName(unitId, type);

        var unitBaseId = CacheManager.UnitMasterData[unitId.ToString()].base_id;
        var partnerId = CacheManager.UnitBaseMasterData[unitBaseId.ToString()].partner_id;

        //自分がパートナー付きキャラかどうか
        var isPartner = false;
        foreach (var partnerUnitID in unitIds)
        {
            if (CacheManager.UnitMasterData[partnerUnitID.Key.ToString()].base_id == partnerId && partnerId > 0)
            {
                isPartner = true;
            }
        }

        var playback = new CriAtomExPlayback();

        //ピンチ時ボイス仕様書情報を加味して調整
        if (type == CriSoundModel.BattleVoice.LifeCaution && isPartner)
        {
            // Partner LifeCaution uses the sheet plus "_p" and the cue plus "_p_1".
            // playUniqueBattleVoice then plays the "_2" reply from the partner.
            cueSheet += "_p";
            cueName += "_p_1";
        }

        // A blocked request records nothing and starts no partner reaction.
        if (!isPlayingLimit(viewId, type))
        {
            playback = playSpeakerVoice(viewId, cueSheet, cueName);

            if (isPlayingVoice(viewId, type))
            {
                StopCoroutine(waitAndUnRegisterVoice(viewId, cueSheet, cueName, type));
            }
            registerPlayingVoice(viewId, playback, type);
            StartCoroutine(waitAndUnRegisterVoice(viewId, cueSheet, cueName, type));

            // Starts the partner reaction, which runs only after this unit's line has finished.
            StartCoroutine(playUniqueBattleVoice(viewId, unitId, type, unitIds, playback));
        }
    }

    /// <summary>
    /// 戦闘系特殊リアクションボイスの再生(同じ部隊にパートナーユニットがいること)
    /// </summary>
    private IEnumerator playUniqueBattleVoice(
        int viewId,
        int unitId,
        CriSoundModel.BattleVoice type,
        Dictionary<int,int> unitIds,
        CriAtomExPlayback playback)
    {
        // Finds the first party entry whose base id equals this unit's partner_id. Find returns a
        // default (0, 0) pair when there is none, and the check below then exits.
        var unitBaseId = CacheManager.UnitMasterData[unitId.ToString()].base_id;
        var partnerUnitId = CacheManager.UnitBaseMasterData[unitBaseId.ToString()].partner_id;
        var searchList = new List<KeyValuePair<int, int>>(unitIds);
        var targetSpeaker = searchList.Find(x => CacheManager.UnitMasterData[x.Key.ToString()].base_id == partnerUnitId);

        if (targetSpeaker.Key <= 0 || targetSpeaker.Value <= 0)
        {
            yield break;
        }
        // Only Dead and LifeCaution trigger a partner reaction.
        if (type != CriSoundModel.BattleVoice.Dead &&
            type != CriSoundModel.BattleVoice.LifeCaution)
        {
            yield break;
        }

        // The reply waits until this unit's playback has been Removed, so the two lines do not
        // overlap.
        while (playback.status != CriAtomExPlayback.Status.Removed)
        {
            yield return 0;
        }

        if (type == CriSoundModel.BattleVoice.Dead)
        {
            // Goes through the gated unit-id and view-id overload, so the partner's own recorded
            // voices can still suppress DeadPartner.
            PlayBattleVoice(targetSpeaker.Value, targetSpeaker.Key, CriSoundModel.BattleVoice.DeadPartner);
        }

        //ピンチ時ボイス仕様書情報を加味して調整
        if (type == CriSoundModel.BattleVoice.LifeCaution)
        {
            // The loader's battle base name is a format string, filled with the partner's unit id
            // and 17. The "_p" sheet then plays the "_2" cue on the partner's speaker.
            var cue = CriSoundLoader.Instance.GetCueSheetBaseName(UnitVoiceType.Battle);
            cue = string.Format(cue, targetSpeaker.Key, 17) + "_p";
            var cautionPlayback = new CriAtomExPlayback();

            if (!isPlayingLimit(targetSpeaker.Value, CriSoundModel.BattleVoice.LifeCautionPartner))
            {
                cautionPlayback = playSpeakerVoice(targetSpeaker.Value, cue, cue + "_2");
            }

            if (isPlayingVoice(targetSpeaker.Value, CriSoundModel.BattleVoice.LifeCautionPartner))
            {
                StopCoroutine(waitAndUnRegisterVoice(targetSpeaker.Value, cue, cue + "_2", CriSoundModel.BattleVoice.LifeCautionPartner));
            }
            registerPlayingVoice(targetSpeaker.Value, cautionPlayback, CriSoundModel.BattleVoice.LifeCautionPartner);
            StartCoroutine(waitAndUnRegisterVoice(targetSpeaker.Value, cue, cue + "_2", CriSoundModel.BattleVoice.LifeCautionPartner));
        }
    }

    /// <summary>
    /// バトル以外専用ボイスを再生
    /// wavなので時間経過で自動消去
    /// </summary>
    public CriAtomExPlayback PlayEtcVoice(int unitId, CriSoundModel.EtcVoice type)
    {
        // Returns an empty playback when skipping. The sheet is "uv" + unitId padded to four
        // digits + "_etc_" + the type number padded to two. The three greetings share sheet 05 and
        // differ by cue suffix: unit 42 with Greeting2 plays sheet "uv0042_etc_05", cue
        // "uv0042_etc_05_B". The unlock request is sent before playback.
        if (Singleton<Config>.Instance.isSkipDownloadVoice) { return new CriAtomExPlayback(); }

        var cueSheet = string.Format("uv{0:D4}_etc_{1:D2}", unitId, (int)type);
        sendUnlockVoice(unitId, type);

        string callNum = string.Empty;

        if (type == CriSoundModel.EtcVoice.Greeting1)
        {
            callNum += "_A";
            cueSheet = string.Format("uv{0:D4}_etc_{1:D2}", unitId, 5);
        }
        if (type == CriSoundModel.EtcVoice.Greeting2)
        {
            callNum += "_B";
            cueSheet = string.Format("uv{0:D4}_etc_{1:D2}", unitId, 5);
        }
        if (type == CriSoundModel.EtcVoice.Greeting3)
        {
            callNum += "_C";
            cueSheet = string.Format("uv{0:D4}_etc_{1:D2}", unitId, 5);
        }

        return PlayVoice2D(cueSheet, cueSheet+callNum);
    }

    /// <summary>
    /// Repeats PlayEtcVoice's naming to look up the cue length, so the two must stay in step. It
    /// returns 0 when skipping or when the cue is unknown.
    /// </summary>
    public float GetEtcVoiceSeconds(int unitId, CriSoundModel.EtcVoice type)
    {
        if (Singleton<Config>.Instance.isSkipDownloadVoice) return 0f;

        var cueSheet = string.Format("uv{0:D4}_etc_{1:D2}", unitId, (int)type);
        var callNum = string.Empty;

        if (type == CriSoundModel.EtcVoice.Greeting1)
        {
            callNum += "_A";
            cueSheet = string.Format("uv{0:D4}_etc_{1:D2}", unitId, 5);
        }
        if (type == CriSoundModel.EtcVoice.Greeting2)
        {
            callNum += "_B";
            cueSheet = string.Format("uv{0:D4}_etc_{1:D2}", unitId, 5);
        }
        if (type == CriSoundModel.EtcVoice.Greeting3)
        {
            callNum += "_C";
            cueSheet = string.Format("uv{0:D4}_etc_{1:D2}", unitId, 5);
        }

        return getSoundWaitForSeconds(cueSheet, cueSheet + callNum);
    }

    /// <summary>
    /// バトルボイスを2D再生
    /// </summary>
    public CriAtomExPlayback PlayBattleVoice(int unitId, CriSoundModel.BattleVoice type)
    {
        // 2D battle voice whose sheet and cue share the name "uv" + unitId + "_bt_" + type number.
        // It has no gate and no record.
        if (Singleton<Config>.Instance.isSkipDownloadVoice) { return new CriAtomExPlayback(); }

        var cueSheet = string.Format("uv{0:D4}_bt_{1:D2}", unitId, (int)type);

        return PlayVoice2D(cueSheet, cueSheet);
    }

    /// <summary>
    /// ボイスの開放リクエストを送信する
    /// </summary>
    private void sendUnlockVoice(int unitId, CriSoundModel.EtcVoice type)
    {
        // DuplicateGet and NewGet never send an unlock request.
        if(type == CriSoundModel.EtcVoice.DuplicateGet || type == CriSoundModel.EtcVoice.NewGet)
        {
            return;
        }

        var cueSheet = CriSoundLoader.Instance.GetCueSheetBaseName(UnitVoiceType.Etc);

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

        // The indexer throws when the unit has no voice list entry. After that the steps match the
        // other unlock paths: find the master row by cue name, skip if already cached, send,
        // record.
        var works = new List<UnitVoiceListDataModel>(CacheManager.UnitVoiceListMasterData[unitId.ToString()].Values);
        var master = works.Find(x => x.cue_name == cueSheet);
        if (master == null) { return; }

        var dataList = Singleton<GameDataManager>.Instance.userUnitVoiceData.Data;
        if (dataList.ContainsKey(unitId.ToString()))
        {
            if (dataList[unitId.ToString()].Contains(master.unlock_type))
            {
                return;
            }
        }

        var path = Singleton<GameDataManager>.Instance.GetServerProgramPath() + "api/voice/release";
        Dictionary<string, string> parameters = new Dictionary<string, string>()
        {
            {"unit_id"   , unitId.ToString()},
            {"unlock_type",  master.unlock_type.ToString()}
        };
        StartCoroutine(NetworkManager.Instance.UdpSend(path, parameters));

        registerUserUnlockVoice(unitId, master.unlock_type);
    }

    /// <summary>
    /// ローカルキャッシュにボイス解放情報を書く
    /// </summary>
    private void registerUserUnlockVoice(int unitId, int unlockType)
    {
        // Creates the unit's list on its first unlock and ignores unlock types that are already
        // listed, so repeated calls leave one entry per type.
        var dataList = Singleton<GameDataManager>.Instance.userUnitVoiceData.Data;
        if (!dataList.ContainsKey(unitId.ToString()))
        {
            dataList.Add(unitId.ToString(), new List<int>());
        }
        if (!dataList[unitId.ToString()].Contains(unlockType))
        {
            dataList[unitId.ToString()].Add(unlockType);
        }
    }

    /// <summary>
    /// モンスター専用3Dボイスを再生
    /// poolから探して再利用させます
    /// </summary>
    public void PlayMonsterVoice(int viewId, int monsterId, CriSoundModel.EnemyVoice type)
    {
        // The sheet is "mv" + base id padded to four digits, and the cue name fills the
        // EnemyVoiceName pattern at the enum's index with the base id. The indexer throws for an
        // unknown monsterId.
        var baseID = CacheManager.MonsterMasterData[monsterId.ToString()].base_id;

        var cueSheet = string.Format("mv{0:D4}", baseID);
        var cueName = string.Format(CriSoundModel.EnemyVoiceName[(int)type], baseID);

        if (isPlayingEnemyLimit(viewId, type))
        {
            return;
        }

        var playback = new CriAtomExPlayback();
        // Dead plays on the shared 2D voice source, so it does not depend on the speaker's
        // position. Every other type plays on the bound speaker.
        if (type == CriSoundModel.EnemyVoice.Dead)
        {
            playback = PlayVoice2D(cueSheet, cueName);
        }
        else
        {
            playback = playSpeakerVoice(viewId, cueSheet, cueName);
        }

        if (isPlayingEnemyVoice(viewId, type))
        {
            StopCoroutine(waitAndUnRegisterEnemyVoice(viewId, type));
        }
        registerPlayingEnemyVoice(viewId, playback, type);
        StartCoroutine(waitAndUnRegisterEnemyVoice(viewId, type));

        // After Dead the speaker binding is dropped, so later speaker plays for this view id
        // return an empty playback. The Dead record stays until its waiter sees Removed, and it
        // blocks every later enemy voice for this id.
        if (type == CriSoundModel.EnemyVoice.Dead)
        {
            if (SpeakerList.ContainsKey(viewId))
            {
                SpeakerList.Remove(viewId);
            }
        }

    }

    /// <summary>
    /// モンスターのスキル詠唱ボイスを再生
    /// </summary>
    public void PlayMonsterVoice(int viewId, int monsterId, int monsterSkillId)
    {
        // Skill casting voice with cue "mv" + base id + "_sp" + skill id, each padded to four
        // digits; base 12 with skill 305 gives "mv0012_sp0305". It is gated and recorded as
        // Attack.
        var baseID = CacheManager.MonsterMasterData[monsterId.ToString()].base_id;
        
        var cueSheet = string.Format("mv{0:D4}", baseID);
        var cueName = string.Format("mv{0:D4}_sp{1:D4}", baseID, monsterSkillId);

        if (isPlayingEnemyLimit(viewId, CriSoundModel.EnemyVoice.Attack))
        {
            return;
        }

        var playback = playSpeakerVoice(viewId, cueSheet, cueName);
        if (isPlayingEnemyVoice(viewId, CriSoundModel.EnemyVoice.Attack))
        {
            StopCoroutine(waitAndUnRegisterEnemyVoice(viewId, CriSoundModel.EnemyVoice.Attack));
        }
        registerPlayingEnemyVoice(viewId, playback, CriSoundModel.EnemyVoice.Attack);
        StartCoroutine(waitAndUnRegisterEnemyVoice(viewId, CriSoundModel.EnemyVoice.Attack));

    }

    /// <summary>
    /// Plays from the "VOICE" sheet at the voice volume with no loaded-cue check. The caller owns
    /// the returned instance, which is never destroyed here. The default position is the zero
    /// vector.
    /// </summary>
    public CriAtomSource AdvPlayVoice(string cueName, Vector3 position = new Vector3())
    {
        var atomSource = play("VOICE", cueName);
        atomSource.volume = voiceVolume;
        atomSource.transform.position = position;
        return atomSource;
    }

    /// <summary>
    /// 3DSEを再生
    /// 同時再生時の会話被り防止
    /// </summary>
    public void PlaySE(string cueName, Vector3 position)
    {
        // Same pattern as PlayVoice, using the "SE" sheet and the SE volume: new instance,
        // destroyed after the cue length, not tracked in playingList.
        var atomSource = play("SE", cueName);
        atomSource.volume = seVolume;
        atomSource.transform.position = position;
        var cueSheet = CriAtom.GetCueSheet("SE");
        CriAtomEx.CueInfo cueInfo;
        cueInfo = new CriAtomEx.CueInfo();
        var ret = cueSheet.acb.GetCueInfo(cueName, out cueInfo);

        var tiks = ret ? cueInfo.length / 1000.0f : 0;
        GameObject.Destroy(atomSource.gameObject, tiks);
    }
    /// <summary>
    /// BGMを再生
    /// </summary>
    public CriAtomExPlayback PlayBGM(string cueName)
    {
        // Returns an empty playback when BGM download is skipped. On first use it creates the BGM
        // source with a fader attached. Asking for the cue the source already holds returns early
        // without restarting it.
        if (Singleton<Config>.Instance.isSkipDownloadBGM)
        {
            return new CriAtomExPlayback();
        }

        if (BgmSource == null)
        {
            BgmSource = createSource("BGM");
            BgmSource.gameObject.name = "BGM";
            BgmSource.use3dPositioning = false;
            BgmSource.player.AttachFader();
        }

        //とりあえず再生ずみ
        if (BgmSource.cueName == cueName)
        {
            return new CriAtomExPlayback();
        }

        // Fade times are set before the load check, so they stay on the player even when this call
        // then returns without playing. The fade-out comes from the outgoing track's name.
        BgmSource.player.SetFadeInTime(getFadeInTime(cueName));

        // On the first BGM currentBGM is empty, so no fade-out time is set.
        if (currentBGM != string.Empty)
        {
            BgmSource.player.SetFadeOutTime(getFadeOutTime(currentBGM));
        }

        if (!isLoadCueSheet(cueName, cueName))
        {
            return new CriAtomExPlayback();
        }

        // とりあえずタイトルのBGMを変えてます
        BgmSource.cueSheet = cueName;
        // Sheet and cue share the BGM name.
        BgmSource.cueName = cueName;
        if (cueName == CriSoundModel.BGMName[0] && Config.Instance.IsChangeTitleBGM)
        {
            BgmSource.cueName += "2";
        }
        // The unsuffixed name is stored, so the fade-out lookup on the next change still matches
        // the BGMName table.
        currentBGM = cueName;
        return BgmSource.Play();
    }

    /// <summary>
    /// BGM開始と終了でフェードアウトを変更
    /// </summary>
    public CriAtomExPlayback PlayBGM(string cueName, int fadeInTime, int fadeOutTime)
    {
        // Uses the caller's fade times in milliseconds and does not update currentBGM. The next
        // one-argument call therefore fades out by the last name that call stored.
        if (Singleton<Config>.Instance.isSkipDownloadBGM)
        {
            return new CriAtomExPlayback();
        }
        if (BgmSource == null)
        {
            BgmSource = createSource("BGM");
            BgmSource.gameObject.name = "BGM";
            BgmSource.use3dPositioning = false;
            BgmSource.player.AttachFader();
        }

        //とりあえず再生ずみ
        if (BgmSource.cueName == cueName)
        {
            return new CriAtomExPlayback();
        }

        BgmSource.player.SetFadeInTime(fadeInTime);
        BgmSource.player.SetFadeOutTime(fadeOutTime);

        if (!isLoadCueSheet(cueName, cueName))
        {
            return new CriAtomExPlayback();
        }

        BgmSource.cueSheet = cueName;
        BgmSource.cueName = cueName;
        return BgmSource.Play();
    }

    /// <summary>
    /// BGMをループさせる
    /// </summary>
    public CriAtomExPlayback PlayBGMSequence(string cueName)
    {
        // Has no same-cue check and no loaded-cue check. loop is set to true only when the source
        // is created here. A source created earlier by PlayBGM keeps the loop off that
        // createSource set, and one created here has no fader attached.
        if (Singleton<Config>.Instance.isSkipDownloadBGM)
        {
            return new CriAtomExPlayback();
        }

        if (BgmSource == null)
        {
            BgmSource = createSource("BGM");
            BgmSource.gameObject.name = "BGM";
            BgmSource.loop = true;
            BgmSource.use3dPositioning = false;
        }

        BgmSource.cueSheet = cueName;
        BgmSource.cueName = cueName;

        return BgmSource.Play();
    }

    /// <summary>
    /// BGMを再生(2個同時に流したい時に使用)
    /// </summary>
    public CriAtomSource CreateBGMSource(string cueName)
    {
        // Returns null when BGM download is skipped. The new "BGM"-sheet instance is moved to the
        // scene root and is not started or tracked, so the caller must play, stop and destroy it.
        // SetAllVolume and the pause helpers do not reach it.
        if (Singleton<Config>.Instance.isSkipDownloadBGM)
        {
            return null;
        }
        var BgmSource = playReady("BGM", cueName);
        BgmSource.transform.SetParent(null);
        BgmSource.loop = false;
        BgmSource.use3dPositioning = false;

        return BgmSource;
    }

    /// <summary>
    /// ミュートフェードのループSE
    /// </summary>
    public void FadeBGM(bool isFade)
    {
        // Toggles the SoundLess system SE. Turning it on while it is already playing does nothing,
        // and turning it off while it is not playing does nothing. Otherwise the playback handle
        // is stored or stopped.
        if (isFade)
        {
            if (fadeCue.status == CriAtomExPlayback.Status.Playing)
            {
                return;
            }
            else
            {
                fadeCue = PlaySystemSE(CriSoundModel.SystemSE.SoundLess);
            }
        }
        else
        {
            if (fadeCue.status != CriAtomExPlayback.Status.Playing)
            {
                return;
            }
            else
            {
                fadeCue.Stop();
            }
        }
    }

    /// <summary>
    /// フェード中
    /// </summary>
    public bool FadeBGMPlay()
    {
        // True only while the stored SoundLess playback reports Playing.
        return fadeCue.status == CriAtomExPlayback.Status.Playing;
    }

    /// <summary>
    /// システムSEを再生
    /// </summary>
    public CriAtomExPlayback PlaySystemSE(string cueSheet, string cueName)
    {
        // On first use this creates the system SE source at a fixed volume of 1.0. Each call
        // rebinds its sheet and plays the cue by name, or returns an empty playback when the cue
        // is not loaded.
        if (SystemSeSource == null)
        {
            SystemSeSource = createSource("System_SE");
            SystemSeSource.gameObject.name = "SystemSE";
            SystemSeSource.volume = 1.0f;
            SystemSeSource.use3dPositioning = false;
        }

        if (!isLoadCueSheet(cueSheet, cueName))
        {
            return new CriAtomExPlayback();
        }

        SystemSeSource.cueSheet = cueSheet;
        return SystemSeSource.Play(cueName);
    }

    /// <summary>
    /// Battle counterpart of PlaySystemSE, on its own lazily created source, which SetAllVolume
    /// does include.
    /// </summary>
    private CriAtomExPlayback playBattleSystemSE(string cueSheet, string cueName)
    {
        if (BattleSystemSeSource == null)
        {
            BattleSystemSeSource = createSource("BattleSystemSE");
            BattleSystemSeSource.gameObject.name = "BattleSystemSE";
            BattleSystemSeSource.volume = 1.0f;
            BattleSystemSeSource.use3dPositioning = false;
        }

        if (!isLoadCueSheet(cueSheet, cueName))
        {
            return new CriAtomExPlayback();
        }

        BattleSystemSeSource.cueSheet = cueSheet;
        return BattleSystemSeSource.Play(cueName);
    }

    public CriAtomExPlayback PlaySystemSE(CriSoundModel.SystemSE type)
    {
        // The cue name is "se" plus the enum value padded to four digits, so a value of 7 plays
        // "se0007" from the "SystemSE" sheet.
        var cueName = string.Format("se{0:D4}", (int)type);

        return PlaySystemSE("SystemSE", cueName);
    }

    public CriAtomExPlayback PlaySystemSE(CriSoundModel.BattleSystemSE type)
    {
        // Battle system SE use "be" plus the padded enum value on the "BattleSystemSE" sheet.
        var cueName = string.Format("be{0:D4}", (int)type);

        return playBattleSystemSE("BattleSystemSE", cueName);
    }

    public CriAtomExPlayback PlayGachaSE(CriSoundModel.GachaSE type)
    {
        // Gacha1 and Gacha1Result come from the "Gacha1" sheet; every other value uses "Gacha10".
        var cueSheetName = type == CriSoundModel.GachaSE.Gacha1 || type == CriSoundModel.GachaSE.Gacha1Result ? "Gacha1" : "Gacha10";
        var cueName      = string.Format("ga{0:D4}", (int)type);

        return PlaySystemSE(cueSheetName, cueName);
    }

    public CriAtomExPlayback PlayGachaSE(CriSoundModel.GachaSe type)
    {
        // The six values ga0001 to ga0006 use the "Gacha1" sheet; every other value uses
        // "Gacha10".
        var cueSheetName = type == CriSoundModel.GachaSe.ga0001 ||
                           type == CriSoundModel.GachaSe.ga0002 ||
                           type == CriSoundModel.GachaSe.ga0003 ||
                           type == CriSoundModel.GachaSe.ga0004 ||
                           type == CriSoundModel.GachaSe.ga0005 ||
                           type == CriSoundModel.GachaSe.ga0006
            ? "Gacha1"
            : "Gacha10";
        var cueName = string.Format("ga{0:D4}", (int)type);

        return PlaySystemSE(cueSheetName, cueName);
    }

    /// <summary>
    /// Wガチャ再生
    /// </summary>
    public CriAtomExPlayback PlayGachaSE(CriSoundModel.WGachaSE type)
    {
        // Every WGachaSE value plays "gw" plus the padded value from the "GachaW" sheet.
        var cueSheetName = "GachaW";
        var cueName      = string.Format("gw{0:D4}", (int)type);

        return PlaySystemSE(cueSheetName, cueName);
    }

    public void PlayHitEffectSE(GameObject HitEffectGameObject, Battle.HitEffectID hitEffectID)
    {
        // Sheet and cue share the name "he" plus the padded hit effect id, played on the effect
        // object's own source.
        var cueName = string.Format("he{0:D4}", (int)hitEffectID);

        StartCoroutine(play3D(cueName, cueName, HitEffectGameObject));
    }

    public void PlayAllySkillSE(int allySkillId, GameObject AllySkillEffectObject)
    {
        // Plays sheet and cue "ua" plus the padded id on the effect object.
        // GetAllySkillCueSheetName builds names with an "_se" suffix instead.
        var cueName = string.Format("ua{0:D4}", allySkillId);

        StartCoroutine(play3D(cueName, cueName, AllySkillEffectObject));
    }

    public void PlaySummonEnemySE(GameObject summonEffectGameObject, int summonEffectID)
    {
        var cueName = string.Format("me{0:D4}", summonEffectID);

        // Plays "me" plus the padded id from the shared "SummonEnemy" sheet.
        StartCoroutine(play3D("SummonEnemy", cueName, summonEffectGameObject));
    }
    /// <summary>
    /// フィールドギミックSEを再生
    /// </summary>
    public void PlayGimmickSE(GameObject gimmickObject, int gimmickId)
    {
        var cueName = string.Format("ga{0:D4}", gimmickId);

        // Runs play3D through UniRx rather than this component's StartCoroutine. The subscription
        // is not kept, so nothing here can cancel it.
        Observable.FromCoroutine(() => play3D("GimmickEffectSE", cueName, gimmickObject))
            .Subscribe();
    }

    /// <summary>
    /// アリースキルIDからcueSheet名を取得する
    /// </summary>
    public string GetAllySkillCueSheetName(int allySkillId)
    {
        // Listed skill ids are mapped onto shared sheets. The million check must come before the
        // 100000 check, because every id above a million also passes the second test. For example,
        // 1000005 gives "ua1000005_se", 100123 gives "wa0123_se" and 10107 gives "ua10007_se". D4
        // only pads, so longer numbers print in full.
        if (allySkillId == 10107 || allySkillId == 10108 || allySkillId == 10109)
        {
            return string.Format("ua{0:D4}_se", 10007);
        }

        if (allySkillId == 10203 || allySkillId == 10204 || allySkillId == 10205)
        {
            return string.Format("ua{0:D4}_se", 10003);
        }

        if (allySkillId == 10302 || allySkillId == 10304 || allySkillId == 10303)
        {
            return string.Format("ua{0:D4}_se", 10002);

        }

        if (allySkillId == 10406 || allySkillId == 10407)
        {
            return string.Format("ua{0:D4}_se", 10006);
        }

        if (allySkillId > 1000000)
        {
            return string.Format("ua{0:D4}_se", allySkillId);
        }

        if (allySkillId > 100000)
        {
            return string.Format("wa{0:D4}_se", allySkillId - 100000);
        }

        return string.Format("ua{0:D4}_se", allySkillId);
    }


    /// <summary>
    /// 必殺技SEを再生
    /// </summary>
    public void PlayUltSE(int ultId, GameObject UltEffectObject)
    {
        // Plays sheet and cue "uu" plus the padded id. GetUltCueSheetName returns the same stem
        // with "_se" appended.
        var cueName = string.Format("uu{0:D4}", ultId);

        StartCoroutine(play3D(cueName, cueName, UltEffectObject));
    }

    public string GetUltCueSheetName(int ultId)
    {
        return string.Format("uu{0:D4}_se", ultId);
    }

    /// <summary>
    /// 敵のスキルSEを再生
    /// </summary>
    public void PlayEnemySkillSE(int enemySkillId, GameObject EnemySkillEffectObject)
    {
        // Plays sheet and cue "ma" plus the padded id. GetEnemySkillCueSheetName returns the same
        // stem with "_se".
        var cueName = string.Format("ma{0:D4}", enemySkillId);

        StartCoroutine(play3D(cueName, cueName, EnemySkillEffectObject));
    }

    public string GetEnemySkillCueSheetName(int enemySkillId)
    {
        return string.Format("ma{0:D4}_se", enemySkillId);
    }

    public void PlayWeaponSkillSE(int weaponSkillId, GameObject WeaponSkillEffectObject)
    {
        // Sheet and cue are both "wa" + id + "_se", the same string GetWeaponSkillCueSheetName
        // returns.
        var cueName = string.Format("wa{0:D4}_se", weaponSkillId);

        StartCoroutine(play3D(cueName, cueName, WeaponSkillEffectObject));
    }

    public string GetWeaponSkillCueSheetName(int weaponSkillId)
    {
        return string.Format("wa{0:D4}_se", weaponSkillId);
    }

    /// <summary>
    /// バフSE再生
    /// </summary>
    public void PlayBuffSE(StatusChanges status, GameObject BuffObject)
    {
        // Buff cues are "sb" plus the StatusChanges value padded to four digits, on the shared
        // "Buff" sheet.
        string cueName = string.Format("sb{0:D4}",(int)status);

        StartCoroutine(play3D("Buff", cueName, BuffObject));
    }

    /// <summary>
    /// デバフSE再生
    /// </summary>
    public void PlayDebuffSE(StatusAilment status, GameObject DebuffObject)
    {
        // Debuff cues are "sd" plus the StatusAilment value, on the shared "DeBuff" sheet.
        string cueName = string.Format("sd{0:D4}", (int)status);

        StartCoroutine(play3D("DeBuff", cueName, DebuffObject));
    }

    /// <summary>
    /// その他の戦闘サウンド再生
    /// </summary>
    public void PlayBattleOtherSE(CriSoundModel.BattleOtherSE type, GameObject SpeakerObject)
    {
        // ChargeIn and ChargeOut share the bs0003 sheet with cue suffixes "_1" and "_2", so
        // ChargeOut plays cue "bs0003_2". MagicCast uses bs0004 as both sheet and cue. Other types
        // use their own number for both.
        var cueName = string.Format("bs{0:D4}", (int)type);
        var extension = string.Empty;
        if(type == CriSoundModel.BattleOtherSE.ChargeIn)
        {
            cueName = string.Format("bs{0:D4}", 3);
            extension = "_1";
        }
        if (type == CriSoundModel.BattleOtherSE.ChargeOut)
        {
            cueName = string.Format("bs{0:D4}", 3);
            extension = "_2";
        }
        if (type == CriSoundModel.BattleOtherSE.MagicCast)
        {
            cueName = string.Format("bs{0:D4}", 4);
        }
        StartCoroutine(play3D(cueName, cueName+ extension, SpeakerObject));
    }

    /// <summary>
    /// 職業ごとのジョブ系スキルのSEを再生
    /// ジョブ専用SEはcueNameが該当ジョブで統一されるため引数を１つ減らしている
    /// </summary>
    public void PlayJobSkillSE(Job job, GameObject JobSkillEffectObject)
    {
        //No job.
        if (job == Job.Thief || job == Job.Archer)
            return;

        // Thief and Archer return before this. Every other job plays cue "01" from its own "jo" +
        // padded job + "_se" sheet.
        var cueSheet = string.Format("jo{0:D4}_se", (int)job);

        StartCoroutine(play3D(cueSheet, "01", JobSkillEffectObject));
    }

    /// <summary>
    /// エモーションSE再生
    /// </summary>
    public void PlayEmotionSE(string cueName, GameObject SpeakerObject)
    {
        // Stops whatever the object's source is playing, because play3D reuses that same source
        // for the emotion cue.
        CriAtomSource source = SpeakerObject.GetComponent<CriAtomSource>();

        if(source != null)
        {
            source.StopSound();
        }
        StartCoroutine(play3D(cueName, cueName, SpeakerObject));
    }

    /// <summary>
    /// BGMを止める
    /// </summary>
    public void StopBGM()
    {
        // Stops only the BGM source; SE, voices and the fade SE keep playing.
        if (BgmSource != null)
        {
            BgmSource.StopSound();
        }
    }

    /// <summary>
    /// Pauses or resumes the battle system SE, the 2D voice, tracked 3D sources and bound speakers.
    /// BGM and system SE are not touched.
    /// </summary>
    public void PauseSE(bool sw)
    {
        if (BattleSystemSeSource != null)
        {
            BattleSystemSeSource.Pause(sw);
        }
        if (Voice2DSource != null)
        {
            Voice2DSource.Pause(sw);
        }
        foreach (var source in playingList)
        {
            if (source.player != null)
            {
                source.Pause(sw);
            }
        }
        foreach (var source in SpeakerList)
        {
            if (source.Value.player != null)
            {
                source.Value.Pause(sw);
            }
        }
    }

    /// <summary>
    /// 戦闘中以外のSEを停止(ブロックノイズが発生するため戦闘中は停止させないでください)
    /// </summary>
    public void PauseBGM_Voice(bool sw)
    {
        // Affects the BGM, the 2D voice and the battle system SE. Tracked 3D sources and bound
        // speakers are left alone.
        if (BgmSource != null)
        {
            BgmSource.Pause(sw);
        }
        if (Voice2DSource != null)
        {
            Voice2DSource.Pause(sw);
        }
        if (BattleSystemSeSource != null)
        {
            BattleSystemSeSource.Pause(sw);
        }
        
    }

    /// <summary>
    /// 全SEを止める
    /// </summary>
    public void StopAllSE()
    {
        // Besides the SE sources, this also stops every bound speaker, which cuts off battle
        // voices.
        if (BattleSystemSeSource != null)
        {
            BattleSystemSeSource.StopSound();
        }

        if (SystemSeSource != null)
        {
            SystemSeSource.StopSound();
        }

        foreach (var source in playingList)
        {
            if (source.player != null)
            {
                source.StopSound();
            }
        }

        foreach (var source in SpeakerList)
        {
            if (source.Value.player != null)
            {
                source.Value.StopSound();
            }
        }
    }

    /// <summary>
    /// 全サウンドを一時停止する
    /// </summary>
    public void PauseAll(bool sw)
    {
        // PauseSE covers everything else except one-shot PlayVoice, PlaySE and ADV instances,
        // which are not tracked.
        if (BgmSource != null)
        {
            BgmSource.Pause(sw);
        }
        if (SystemSeSource != null)
        {
            SystemSeSource.Pause(sw);
        }

        PauseSE(sw);
    }

    /// <summary>
    /// 全てのサウンドを一括で音量変更
    /// </summary>
    public void SetAllVolume(float volume)
    {
        // Sets the shared base volume and pushes it to the BGM, battle system SE and 2D voice
        // sources, every tracked 3D source and every bound speaker. SystemSeSource is excluded.
        // Sources created later read AllSoundBaseVolume only where code asks for it, such as
        // SetSpeaker, play3D and the 2D voice source's creation.
        AllSoundBaseVolume = volume;

        if (BgmSource != null)
        {
            BgmSource.volume = volume;
        }

        if (BattleSystemSeSource != null)
        {
            BattleSystemSeSource.volume = volume;
        }

        if (Voice2DSource != null)
        {
            Voice2DSource.volume = volume;
        }

        foreach (var source in playingList)
        {
            source.volume = volume;
        }

        foreach (var source in SpeakerList)
        {
            source.Value.volume = volume;
        }

    }

    /// <summary>
    /// 全音声を止める
    /// </summary>
    public void StopAllVoice()
    {
        // Stops tracked 3D sources and bound speakers. The 2D voice source is not stopped here;
        // StopAll covers it.
        foreach (var source in playingList)
        {
            if (source != null)
            {
                source.StopSound();
            }
        }

        foreach (var source in SpeakerList)
        {
            if (source.Value != null)
            {
                source.Value.StopSound();
            }
        }
    }

    /// <summary>
    /// 全音声全SEを止める
    /// </summary>
    public void StopAll()
    {
        // Stops every long-lived source, then the tracked 3D sources and speakers through
        // StopAllVoice.
        if (BgmSource != null)
        {
            BgmSource.StopSound();
        }
        if (BattleSystemSeSource != null)
        {
            BattleSystemSeSource.StopSound();
        }
        if (Voice2DSource != null)
        {
            Voice2DSource.StopSound();
        }
        if (SystemSeSource != null)
        {
            SystemSeSource.StopSound();
        }

        StopAllVoice();
    }

    #region Scene

    /// <summary>
    /// Does nothing when no setting matches the scene or its Bgm is None. Otherwise the enum value
    /// indexes BGMName and the name goes through the one-argument PlayBGM with its fade rules.
    /// </summary>
    public void PlaySceneBGM(string SceneName)
    {
        var setting = BgmSettings.Find(x => x.SceneName == SceneName);
        if (setting == null)
        {
            return;
        }

        if (setting.Bgm == CriSoundModel.BGM.None)
        {
            return;
        }

        PlayBGM(CriSoundModel.BGMName[(int)setting.Bgm]);
    }

    /// <summary>
    /// フェードインタイム設定
    /// </summary>
    private int getFadeInTime(string bgmName)
    {
        // Values are in milliseconds. Only BGMName entries 1 to 4 fade in over 1000 ms; every
        // other name, listed or not, starts at full volume.
        if (bgmName == CriSoundModel.BGMName[0]  ||   //タイトル
            bgmName == CriSoundModel.BGMName[5]  ||
            bgmName == CriSoundModel.BGMName[6]  ||
            bgmName == CriSoundModel.BGMName[7]  ||
            bgmName == CriSoundModel.BGMName[8]  ||
            bgmName == CriSoundModel.BGMName[9]  ||
            bgmName == CriSoundModel.BGMName[10] ||
            bgmName == CriSoundModel.BGMName[11] ||
            bgmName == CriSoundModel.BGMName[12] ||
            bgmName == CriSoundModel.BGMName[13]
            )
        {
            return 0;
        }

        if (bgmName == CriSoundModel.BGMName[1]  ||
            bgmName == CriSoundModel.BGMName[2]  ||
            bgmName == CriSoundModel.BGMName[3]  ||
            bgmName == CriSoundModel.BGMName[4]
            )
        {
            return 1000;
        }

        return 0;
    }

    /// <summary>
    /// フェードアウトタイム設定
    /// </summary>
    private int getFadeOutTime(string bgmName)
    {
        // Applied to the track being replaced. Listed names fade out over 1000 ms, entries 6 and 7
        // over 300 ms and entry 8 over 3000 ms. Any other name returns 0.
        if (bgmName == CriSoundModel.BGMName[0]  ||  // フェードアウトあり
            bgmName == CriSoundModel.BGMName[1]  ||  // フェードアウトあり
            bgmName == CriSoundModel.BGMName[2]  ||  // フェードアウトあり
            bgmName == CriSoundModel.BGMName[3]  ||  // フェードアウトあり
            bgmName == CriSoundModel.BGMName[4]  ||  // フェードアウトあり
            bgmName == CriSoundModel.BGMName[5]  ||  // フェードアウトあり
            bgmName == CriSoundModel.BGMName[9]  ||  // フェードアウトあり
            bgmName == CriSoundModel.BGMName[10] ||  // フェードアウトあり
            bgmName == CriSoundModel.BGMName[11] ||  // フェードアウトあり
            bgmName == CriSoundModel.BGMName[12] ||  // フェードアウトあり
            bgmName == CriSoundModel.BGMName[13]     // フェードアウトあり
            )
        {
            return 1000;
        }

        if (bgmName == CriSoundModel.BGMName[6]  ||  // フェードアウトあり (短め)
            bgmName == CriSoundModel.BGMName[7]      // フェードアウトあり (短め)
            )
        {
            return 300;
        }

        if (bgmName == CriSoundModel.BGMName[8]      // フェードアウトあり (長め)
            )
        {
            return 3000;
        }
        return 0;
    }

    
    #endregion

    
    
    #region UserSetting.Load互換用プログラム

    /// <summary>
    /// 初期化
    /// </summary>
    public void Init()
    {
        // Each setter below loads and saves the record again, so the stored file ends up matching
        // the applied values. On a first run the defaults of 1.0 and true are written through four
        // such save cycles.
        var soundData = new SoundData();
        Storage.Load(soundData, "SoundData");
        // A new SoundData starts with isNotFirstTime false, and any record written by save reads
        // back true. This flag picks between applying the saved values and applying the defaults.
        if (soundData.isNotFirstTime)
        {
            SetSeVolume(soundData.seVolume);
            SetBgmVolume(soundData.bgmVolume);
            SetVoiceVolume(soundData.voiceVolume);
            SetIsLoadVoice(soundData.isLoadVoice);
        }
        else
        {
            seVolume = 1.0f;
            bgmVolume = 1.0f;
            voiceVolume = 1.0f;
            isLoadVoice = true;
            soundData.seVolume = seVolume;
            soundData.bgmVolume = bgmVolume;
            soundData.voiceVolume = voiceVolume;
            soundData.isLoadVoice = isLoadVoice;
            SetSeVolume(soundData.seVolume);
            SetBgmVolume(soundData.bgmVolume);
            SetVoiceVolume(soundData.voiceVolume);
            SetIsLoadVoice(soundData.isLoadVoice);
        }
    }

    /// <summary>
    /// SEの音量を設定する
    /// </summary>
    public void SetSeVolume(float volume)
    {
        // Updates the field and the CRI "SE" category volume, then rewrites the record. The load
        // before the change keeps the other stored fields as they were.
        seVolume = volume;
        CriAtom.SetCategoryVolume("SE", seVolume);

        var soundData = new SoundData();
        Storage.Load(soundData, "SoundData");
        soundData.seVolume = volume;
        Storage.Save(soundData, "SoundData");
    }

    /// <summary>
    /// BGMの音量を設定する
    /// </summary>
    public void SetBgmVolume(float volume)
    {
        // Same read-modify-write as SetSeVolume, for the "BGM" category and the stored BGM volume.
        bgmVolume = volume;
        CriAtom.SetCategoryVolume("BGM", bgmVolume);

        var soundData = new SoundData();
        Storage.Load(soundData, "SoundData");
        soundData.bgmVolume = volume;
        Storage.Save(soundData, "SoundData");
    }

    /// <summary>
    /// 音声の音量を設定する
    /// </summary>
    public void SetVoiceVolume(float volume)
    {
        // Same read-modify-write as SetSeVolume, for the "VOICE" category and the stored voice
        // volume.
        voiceVolume = volume;
        CriAtom.SetCategoryVolume("VOICE", voiceVolume);

        var soundData = new SoundData();
        Storage.Load(soundData, "SoundData");
        soundData.voiceVolume = volume;
        Storage.Save(soundData, "SoundData");
    }

    /// <summary>
    /// 音声を読み込むかを設定する
    /// </summary>
    public void SetIsLoadVoice(bool isLoadVoice)
    {
        // Stores only the flag; no CRI setting changes here.
        this.isLoadVoice = isLoadVoice;

        var soundData = new SoundData();
        Storage.Load(soundData, "SoundData");
        soundData.isLoadVoice = this.isLoadVoice;
        Storage.Save(soundData, "SoundData");
    }

    /// <summary>
    /// SEの音量を返す
    /// </summary>
    public float GetSeVolume()
    {
        return seVolume;
    }

    /// <summary>
    /// BGMの音量を返す
    /// </summary>
    public float GetBgmVolume()
    {
        return bgmVolume;
    }

    /// <summary>
    /// 音声の音量を返す
    /// </summary>
    public float GetVoiceVolume()
    {
        return voiceVolume;
    }

    /// <summary>
    /// 音声を読み込むかを返す
    /// </summary>
    public bool GetIsLoadVoice()
    {
        return isLoadVoice;
    }

    #endregion
}
