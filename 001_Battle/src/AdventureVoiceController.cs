/*
 * Plays one entry of the shared multiple-voice table, chosen by id, through its sound source.
 * SetVoiceCoroutine can delay the start, runs a fade-in alongside playback, then polls each frame
 * until the source reports PlayEnd. In multiple-voice mode it marks the entry ended and clears the
 * mode flag once every entry has ended. SetAdventureSetController must be called before playback
 * ends, because that last step reads CtrlSet.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using Adventure;

public class AdventureVoiceController : MonoBehaviour
{
    public int id;
    private AdventureSetController CtrlSet;

    public void SetAdventureSetController(AdventureSetController _CtrlSet)
    {
        this.CtrlSet = _CtrlSet;
    }

    public IEnumerator SetVoiceCoroutine()
    {
        if (Singleton<AdventureController>.Instance.ctrlData.MultipleVoiceData[id].source == null) yield break;

        // A zero start_time means no delay; otherwise the source is stopped and played again after
        // the delay.
        if (Singleton<AdventureController>.Instance.ctrlData.MultipleVoiceData[id].start_time != 0f)
        {
            yield return this.StartCoroutine(WaitPlayVoice(Singleton<AdventureController>.Instance.ctrlData.MultipleVoiceData[id].source, Singleton<AdventureController>.Instance.ctrlData.MultipleVoiceData[id].start_time));
        }
        // The fade is started but not awaited, so it runs while the loop below waits for the end
        // of playback.
        this.StartCoroutine(FadeVoice(Singleton<AdventureController>.Instance.ctrlData.MultipleVoiceData[id].source, Singleton<AdventureController>.Instance.ctrlData.MultipleVoiceData[id].fade_time));

        while (true)
        {
            if (Singleton<AdventureController>.Instance.ctrlData.MultipleVoiceData.ContainsKey(id))
            {
                if (Singleton<AdventureController>.Instance.ctrlData.MultipleVoiceData[id].source.status == CriAtomSource.Status.PlayEnd)
                {
                    break;
                }
            }
            yield return null;
        }

        if (CtrlSet.isMultipleVoice)
        {
            if (!Singleton<AdventureController>.Instance.ctrlData.MultipleVoiceData.ContainsKey(id)) yield break;
            Singleton<AdventureController>.Instance.ctrlData.MultipleVoiceData[id].is_end = true;
            foreach (var data in Singleton<AdventureController>.Instance.ctrlData.MultipleVoiceData)
            {
                // Any entry that has not ended leaves the flag set, so the last voice to finish
                // clears it.
                if (data.Value.is_end == false) yield break;
            }

            CtrlSet.isMultipleVoice = false;
        }
    }

    private IEnumerator WaitPlayVoice(CriAtomSource source, float start_time)
    {
        // Times are in milliseconds, so 1500 becomes 1.5 seconds.
        start_time /= 1000f;
        source.StopSound();
        yield return new WaitForSeconds(start_time);
        source.Play();
    }

    private IEnumerator FadeVoice(CriAtomSource source, float fade_time)
    {
        if (fade_time == 0) yield break;
        fade_time /= 1000f;

        float maxVol = Singleton<CriSoundManager>.Instance.GetVoiceVolume();
        // For example, maxVol 1, a 500 ms fade and a target rate of 60 give 1 / 0.5 / 60 ≈ 0.033
        // per step, or about 30 steps.
        float difVol = maxVol / fade_time / Application.targetFrameRate;
        source.volume = 0;

        while (true)
        {
            if (source == null)
            {
                break;
            }

            source.volume += difVol;

            if (source.volume >= maxVol)
            {
                break;
            }

            yield return new WaitForFixedUpdate();
        }
        if (source == null)
        {
            yield break;
        }
        // The last step may overshoot, so the volume is set back to exactly maxVol.
        source.volume = maxVol;
    }
}
