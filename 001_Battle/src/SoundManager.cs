/*
 * Keeps the user's sound effect and music volumes, applies them to a sound controller and persists
 * them through Storage under the key "SoundData". Init must run first: it takes the
 * UnitySoundController on the given object, passes it the 0.4 base volume, and restores the saved
 * volumes or sets both to 1 when nothing has been saved yet. Play and stop calls are passed
 * straight through to the controller.
 */
using UnityEngine;
using System;

/// <summary>
/// ゲーム用サウンドマネージャ
/// </summary>
public class GameSoundManager : Singleton<GameSoundManager>
{
    public float seVolume;
    public float bgmVolume;

    private ISoundController ctrlSound;

    private float defVolume = 0.4f;

    public void Init(GameObject GameSoundData)
    {
        this.ctrlSound = GameSoundData.GetComponent<UnitySoundController>();
        this.ctrlSound.Init(this.defVolume);

        var load_data = new SoundData();
        Storage.Load(load_data, "SoundData");

        // isNotFirstTime is set only by load, and save always writes true, so once any volume has
        // been saved this branch is taken on later runs.
        if (load_data.isNotFirstTime)
        {
            this.SetSeVolume(load_data.seVolume);
            this.SetBgmVolume(load_data.bgmVolume);
        }
        else
        {
            this.seVolume = 1f;
            this.bgmVolume = 1f;

            load_data.seVolume = this.seVolume;
            load_data.bgmVolume = this.bgmVolume;

            this.SetSeVolume(load_data.seVolume);
            this.SetBgmVolume(load_data.bgmVolume);
        }
    }

    public void PlayBGM(AudioClip audio1, AudioClip audio2 = null)
    {
        ctrlSound.PlayBGM(audio1, audio2);
    }

    public void StopBGM()
    {
        ctrlSound.StopBGM();
    }

    /// <summary>
    /// SEを再生する
    /// </summary>
    public void PlaySe(AudioClip seClip, Action endAction = null)
    {
        ctrlSound.PlaySe(seClip, endAction);
    }

    /// <summary>
    /// 直前に再生中のSEと同じSEは再生させない
    /// </summary>
    public void PlaySeOnly(AudioClip seClip, Action endAction = null)
    {
        ctrlSound.PlaySeOnly(seClip, endAction);
    }

    public void SetSeVolume(float volume)
    {
        this.seVolume = volume;
        ctrlSound.SetSeVolume(volume);

        // The stored record is loaded first so that saving one volume keeps the other one.
        var load_data = new SoundData();
        Storage.Load(load_data, "SoundData");
        load_data.seVolume = volume;
        Storage.Save(load_data, "SoundData");
    }

    public void SetBgmVolume(float volume)
    {
        this.bgmVolume = volume;
        ctrlSound.SetBgmVolume(volume);

        var load_data = new SoundData();
        Storage.Load(load_data, "SoundData");
        load_data.bgmVolume = volume;
        Storage.Save(load_data, "SoundData");
    }

    public float GetSeVolume()
    {
        // This reads the stored value, not the seVolume field.
        var load_data = new SoundData();
        Storage.Load(load_data, "SoundData");

        return load_data.seVolume;
    }

    public float GetBgmVolume()
    {
        var load_data = new SoundData();
        Storage.Load(load_data, "SoundData");

        return load_data.bgmVolume;
    }

    public sealed class SoundData : IStorageBaseClass
    {
        public bool isNotFirstTime;
        public float seVolume;
        public float bgmVolume;

        #region SAVE_LOAD

        /// <summary>
        /// The layout is a bool followed by two doubles, and load must read them in the same order.
        /// </summary>
        public void save(System.IO.BinaryWriter writer)
        {
            writer.Write(true);
            writer.Write((double)this.seVolume);
            writer.Write((double)this.bgmVolume);
        }

        public void load(System.IO.BinaryReader reader)
        {
            this.isNotFirstTime = reader.ReadBoolean();
            this.seVolume = (float)reader.ReadDouble();
            this.bgmVolume = (float)reader.ReadDouble();
        }

        #endregion
    }
}

/// <summary>
/// Holds the decision and cancel clips as fields for other code to read.
/// </summary>
public class GameSoundObject : SingletonMonoBehaviour<GameSoundObject>
{
    //決定SE
    public AudioClip Decision;

    //キャンセルSE
    public AudioClip Cancel;
}
