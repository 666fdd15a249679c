/*
 * Tracks the CRI voice sources kept in AdventureController's shared ctrlData and tidies them up
 * with coroutines. One watcher waits for the unit voice, or the enemy voice if there is no unit
 * voice, to reach PlayEnd, then destroys both sources and unloads their sheets. Two fade routines
 * raise a unit or enemy voice from zero to the configured voice volume. A further watcher waits
 * for every source in MultipleCurrentCriAtom to finish, then destroys and unloads them together.
 * The unit and enemy fades share one field, so starting either one cancels whichever fade was
 * running.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// AdventureSoundController.
/// </summary>
public class AdventureSoundController : MonoBehaviourCustom
{
    /// <summary>
    /// フェードボイスコルーチン.
    /// </summary>
    private IEnumerator fadeVoice;

    /// <summary>
    /// 再生終了後の音声削除を開始
    /// </summary>
    public void SetDestroyVoice()
    {
        // Stopping by name first keeps at most one DestroyVoice watcher alive. The string overload
        // of StopCoroutine only affects coroutines that were started by name, which is why the
        // next line also starts it by name.
        base.StopCoroutine("DestroyVoice");
        base.StartCoroutine("DestroyVoice");
    }

    /// <summary>
    /// 再生が終わったら音声を削除します
    /// </summary>
    /// <returns>The voice.</returns>
    private IEnumerator DestroyVoice()
    {
        // When both voices exist, only the unit voice's end is awaited. Once it ends, the enemy
        // voice is destroyed as well, whatever its own status. With neither voice set, there is
        // nothing to wait for.
        CriAtomSource source = Singleton<AdventureController>.Instance.ctrlData.CurrentCriAtom != null ? Singleton<AdventureController>.Instance.ctrlData.CurrentCriAtom : Singleton<AdventureController>.Instance.ctrlData.CurrentCriAtomEnemy;
        if (source == null)
        {
            yield break;
        }
        // Polls once per frame. Unity's overloaded null comparison becomes true once the source's
        // object is destroyed, and that ends the coroutine without running the cleanup below.
        while (true)
        {
            // nullチェック
            if (source == null)
            {
                // 処理を抜ける
                yield break;
            }
            // 停止していたら終了
            if (
                source != null
                 && source.status == CriAtomSource.Status.PlayEnd
            )
            {
                break;
            }
            yield return 0;
        }
        // Each slot is handled on its own: destroy the GameObject, then null the reference so the
        // fades and watchers see the voice as gone, then release its sheet.
        if (Singleton<AdventureController>.Instance.ctrlData.CurrentCriAtom != null)
        {
            Destroy(Singleton<AdventureController>.Instance.ctrlData.CurrentCriAtom.gameObject);
            Singleton<AdventureController>.Instance.ctrlData.CurrentCriAtom = null;
            Singleton<AdventureController>.Instance.UnLoadUnitVoice();        // シート開放.
        }
        if (Singleton<AdventureController>.Instance.ctrlData.CurrentCriAtomEnemy != null)
        {
            Destroy(Singleton<AdventureController>.Instance.ctrlData.CurrentCriAtomEnemy.gameObject);
            Singleton<AdventureController>.Instance.ctrlData.CurrentCriAtomEnemy = null;
            Singleton<AdventureController>.Instance.UnLoadEnemyVoice();       // シート開放.
        }
    }

    /// <summary>
    /// Fades in the voice volume over the given milliseconds.
    /// </summary>
    public void SetFadeVoice(float time)
    {
        // Cancelling first stops a new fade from racing an old one. If the old fade was cut short,
        // the volume stays wherever it had reached. A time of 0 only cancels and leaves the volume
        // untouched.
        if (fadeVoice != null)
        {
            base.StopCoroutine(fadeVoice);
            fadeVoice = null;
        }

        if (time == 0f)
        {
            return;
        }
        fadeVoice = FadeVoice(time);

        base.StartCoroutine(fadeVoice);
    }

    /// <summary>
    /// フェード.
    /// </summary>
    /// <returns>The voice.</returns>
    /// <param name="time">Time.</param>
    private IEnumerator FadeVoice(float time)
    {
        if (Singleton<AdventureController>.Instance.ctrlData.CurrentCriAtom == null)
        {
            yield break;
        }
        time = time / 1000f;           // ms to seconds.
        float maxVol = Singleton<CriSoundManager>.Instance.GetVoiceVolume();
        // Example: 500 ms becomes 0.5 s; with a voice volume of 1 and targetFrameRate 60, difVol =
        // 1 / 0.5 / 60 ≈ 0.033, so about 30 steps. Steps are taken per physics step
        // (WaitForFixedUpdate), so the real duration follows the fixed timestep, not the frame
        // rate.
        float difVol = maxVol / time / Application.targetFrameRate;

        Singleton<AdventureController>.Instance.ctrlData.CurrentCriAtom.volume = 0f;

        while (true)
        {
            // The source can be destroyed mid-fade, for example by DestroyVoice once playback
            // ends, so it is checked again on every step.
            if (Singleton<AdventureController>.Instance.ctrlData.CurrentCriAtom == null)
            {
                break;
            }
            Singleton<AdventureController>.Instance.ctrlData.CurrentCriAtom.volume += difVol;
            if (Singleton<AdventureController>.Instance.ctrlData.CurrentCriAtom.volume >= maxVol)
            {
                break;
            }
         
            yield return new WaitForFixedUpdate();
        }

        if (Singleton<AdventureController>.Instance.ctrlData.CurrentCriAtom == null)
        {
            yield break;
        }
        // The last step can overshoot maxVol, so the volume is set to exactly the configured
        // level.
        Singleton<AdventureController>.Instance.ctrlData.CurrentCriAtom.volume = maxVol;
    }

    /// <summary>
    /// Fades in the enemy voice volume over the given milliseconds.
    /// </summary>
    public void SetFadeEnemyVoice(float time)
    {
        // Shares fadeVoice with SetFadeVoice, so an enemy fade cancels a running unit fade and the
        // other way round.
        if (fadeVoice != null)
        {
            base.StopCoroutine(fadeVoice);
            fadeVoice = null;
        }

        if (time == 0f)
        {
            return;
        }
        fadeVoice = FadeEnemyVoice(time);

        base.StartCoroutine(fadeVoice);
    }

    /// <summary>
    /// フェード.
    /// </summary>
    /// <returns>The voice.</returns>
    /// <param name="time">Time.</param>
    private IEnumerator FadeEnemyVoice(float time)
    {
        // Uses the same stepping as FadeVoice, applied to CurrentCriAtomEnemy.
        if (Singleton<AdventureController>.Instance.ctrlData.CurrentCriAtomEnemy == null)
        {
            yield break;
        }
        time = time / 1000f;           // ms to seconds.
        float maxVol = Singleton<CriSoundManager>.Instance.GetVoiceVolume();
        float difVol = maxVol / time / Application.targetFrameRate;

        Singleton<AdventureController>.Instance.ctrlData.CurrentCriAtomEnemy.volume = 0f;

        while (true)
        {
            if (Singleton<AdventureController>.Instance.ctrlData.CurrentCriAtomEnemy == null)
            {
                break;
            }
            Singleton<AdventureController>.Instance.ctrlData.CurrentCriAtomEnemy.volume += difVol;
            if (Singleton<AdventureController>.Instance.ctrlData.CurrentCriAtomEnemy.volume >= maxVol)
            {
                break;
            }

            yield return new WaitForFixedUpdate();
        }

        if (Singleton<AdventureController>.Instance.ctrlData.CurrentCriAtomEnemy == null)
        {
            yield break;
        }
        Singleton<AdventureController>.Instance.ctrlData.CurrentCriAtomEnemy.volume = maxVol;
    }

    /// <summary>
    /// 再生終了後の複数音声削除を開始
    /// </summary>
    public void SetDestroyMultipleVoice()
    {
        // Restarting stops any earlier watcher, so only one instance ever clears the two
        // dictionaries.
        StopDestroyMultipleVoice();
        base.StartCoroutine("DestroyMultipleVoice");
    }

    /// <summary>
    /// 複数音声の削除処理を停止
    /// </summary>
    public void StopDestroyMultipleVoice()
    {
        base.StopCoroutine("DestroyMultipleVoice");
    }

    /// <summary>
    /// 再生が終わったら音声を削除します
    /// </summary>
    /// <returns>The voice.</returns>
    private IEnumerator DestroyMultipleVoice()
    {
        // Waits, checking once per frame, until no source in MultipleCurrentCriAtom is still
        // playing. An empty dictionary passes on the first check, and both collections are simply
        // cleared.
        while (true)
        {
            bool isPlay = false;
            foreach (KeyValuePair<int, CriAtomSource> kvp in Singleton<AdventureController>.Instance.ctrlData.MultipleCurrentCriAtom)
            {
                // A single source that has not reached PlayEnd keeps the whole group alive, so the
                // group is freed together.
                if (kvp.Value.status != CriAtomSource.Status.PlayEnd)
                {
                    isPlay = true;
                    break;
                }
            }
            if (!isPlay)
            {
                break;
            }
            yield return 0;
        }

        foreach (KeyValuePair<int, CriAtomSource> kvp in Singleton<AdventureController>.Instance.ctrlData.MultipleCurrentCriAtom)
        {
            // MultipleVoiceData must hold every key found in MultipleCurrentCriAtom. Its voice_id,
            // voice_type and cue_name pick the sheet to release, and a missing key throws
            // KeyNotFoundException.
            Destroy(Singleton<AdventureController>.Instance.ctrlData.MultipleCurrentCriAtom[kvp.Key].gameObject);
            Singleton<AdventureController>.Instance.OneUnLoadUnitVoice(
                Singleton<AdventureController>.Instance.ctrlData.MultipleVoiceData[kvp.Key].voice_id ,
                Singleton<AdventureController>.Instance.ctrlData.MultipleVoiceData[kvp.Key].voice_type,
                Singleton<AdventureController>.Instance.ctrlData.MultipleVoiceData[kvp.Key].cue_name
            );        // シート開放.
        }
        // Both collections are cleared after the loop, not inside it, because changing a
        // Dictionary while enumerating it throws.
        Singleton<AdventureController>.Instance.ctrlData.MultipleVoiceData.Clear();
        Singleton<AdventureController>.Instance.ctrlData.MultipleCurrentCriAtom.Clear();
    }
}
