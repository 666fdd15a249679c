/*
 * Plays music through three AudioSources and sound effects through spawned prefab instances. Music
 * volume is the user volume times the base volume from Init, e.g. 0.5 × 0.4 = 0.2. A music clip
 * pair plays as a lead-in on source 0, followed by a body that sources 1 and 2 take turns playing,
 * each starting half a second before the other ends.
 */
using UnityEngine;
using System;
using System.Collections;

public class UnitySoundController : MonoBehaviour, ISoundController {

    /// <summary>
    /// Needs three assigned sources: index 0 plays the first clip, and indexes 1 and 2 both receive
    /// the second clip.
    /// </summary>
    [SerializeField]
    public AudioSource[] audios = new AudioSource[3];
    UnityEngine.Object SePrefab;
    AudioClip preClip;
    Coroutine bgmCoroutine;

    float bgmVolume;
    float seVolume;
    float defVolume;

    public void Init(float _defVolume)
    {
        defVolume = _defVolume;
    }

    public void PlayBGM(AudioClip audio1, AudioClip audio2)
    {
        // Stops the earlier music coroutine, if any, before the new one starts.
        var audioControl = PlayBgmCoroutine(audio1, audio2);
        if (bgmCoroutine != null)
            StopCoroutine(bgmCoroutine);
        bgmCoroutine = StartCoroutine(audioControl);
    }

    IEnumerator PlayBgmCoroutine(AudioClip audio1, AudioClip audio2)
    {
        if (audios[0] == null || audios[1] == null)
            yield break;

        audios[0].clip = audio1;
        audios[1].clip = audio2;
        audios[2].clip = audio2;

        audios[0].Stop();
        audios[1].Stop();
        audios[2].Stop();
        // Source 0 loops only when no second clip is given.
        audios[0].loop = audios[1].clip == null ? true : false;
        audios[1].loop = false;
        audios[2].loop = false;
        audios[0].volume = bgmVolume * defVolume;
        audios[1].volume = bgmVolume * defVolume;
        audios[2].volume = bgmVolume * defVolume;
        audios[0].Play();

        // Uses the clip's own sample rate; the next part starts half a second before the end of this one.
        // For example, 441000 samples at 22050 Hz give 19.5 s.
        float delayedTime = audios[0].clip.samples / (float)audios[0].clip.frequency - 0.5f;

        //ループになっていないと再生時間を取得できない
        while (audios[0].time <= delayedTime)
        {
            yield return 0;
        }

        if (audios[1].clip != null)
            delayedTime = audios[1].clip.samples / (float)audios[1].clip.frequency - 0.5f;

        // Sources 1 and 2 keep alternating with half-second overlaps until a new PlayBGM stops
        // this coroutine; both use the delay computed from the second clip.
        while (audios[1].clip != null && audios[2].clip != null)
        {
            audios[1].Play();

            //ループになっていないと再生時間を取得できない
            while (audios[1].time <= delayedTime)
            {
                yield return 0;
            }

            audios[2].Play();

            //ループになっていないと再生時間を取得できない
            while (audios[2].time <= delayedTime)
            {
                yield return 0;
            }
        }
    }

    public void StopBGM()
    {
        if (audios[0] != null)
            audios[0].Stop();

        if (audios[1] != null)
            audios[1].Stop();

        if (audios[2] != null)
            audios[2].Stop();
    }

    public void PlaySe(AudioClip seClip, Action endAction = null)
    {
        StartCoroutine(PlaySeCoroutine(seClip, false, endAction));
    }

    public void PlaySeOnly(AudioClip seClip, Action endAction = null)
    {
        StartCoroutine(PlaySeCoroutine(seClip, true, endAction));
    }

    IEnumerator PlaySeCoroutine(AudioClip seClip, bool isOnly, Action endAction = null)
    {
        if (seClip == null ||
            (preClip == seClip && isOnly))
            yield break;

        preClip = seClip;
        // The appended handler runs after any action the caller passed and clears preClip, so
        // PlaySeOnly blocks a repeat of a clip only until its end action runs.
        endAction += () =>
        {
            preClip = null;
        };

        // The "SE" resource is loaded once and reused on later calls.
        this.SePrefab = this.SePrefab ?? Resources.Load("SE");

        var seObj = (GameObject)Instantiate(this.SePrefab);

        var playSe = seObj.AddComponent<PlaySe>();
        // Sound effects get seVolume alone, without defVolume.
        playSe.Play(this.seVolume, seClip, endAction);
    }

    public void SetSeVolume(float volume)
    {
        this.seVolume = volume;
    }

    public void SetBgmVolume(float volume)
    {
        this.bgmVolume = volume;

        // Music that is already playing changes at once only when all three sources exist; the new
        // value is kept either way for the next PlayBGM.
        if (audios[0] != null && audios[1] != null && audios[2] != null)
        {
            audios[0].volume = volume * defVolume;
            audios[1].volume = volume * defVolume;
            audios[2].volume = volume * defVolume;
        }
    }
}
