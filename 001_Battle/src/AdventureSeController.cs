/*
 * Plays one sound effect for an adventure scene and cleans it up when it ends. Init starts SetSe,
 * which either plays the source at once or starts FadeSe to ramp the volume up over Time
 * milliseconds. SetSe then waits the cue's length before destroying this effect's SeDic entry,
 * keyed by Id.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AdventureSeController : MonoBehaviourCustom
{
    public int Id;
    public string CueSheet;
    public string CueName;
    public float Time;
    public bool isLoop;
    public bool isWait;
    public AdventureSetController CtrlSet;
    public CriAtomSource Source;

    public void Init()
    {
        StartCoroutine("SetSe");
    }

    IEnumerator SetSe()
    {
        var end_time = Singleton<CriSoundManager>.Instance.getSoundWaitForSeconds(CueSheet, CueName);

        if (Time != 0)
        {
            StartCoroutine("FadeSe");
        }
        else
        {
            Source.Play();
        }

        // Looping effects release CtrlSet.isSe immediately, whatever isWait is, and skip the timed
        // cleanup below.
        if (isLoop)
        {
            CtrlSet.isSe = false;
            yield break;
        }

        yield return new WaitForSeconds(end_time);

        if (Singleton<AdventureController>.Instance.ctrlData.SeDic.ContainsKey(Id))
        {
            Destroy(Singleton<AdventureController>.Instance.ctrlData.SeDic[Id]);
            Singleton<AdventureController>.Instance.ctrlData.SeDic.Remove(Id);
        }
        
        if (isWait)
		{
			CtrlSet.isSe = false;
		}

    }

    IEnumerator FadeSe()
    {
        if (!Singleton<AdventureController>.Instance.ctrlData.SeDic.ContainsKey(Id))
        {
            yield break;
        }
		
		// Converts the field itself to seconds; e.g. 1000 ms with maxVol 1 at 60 gives a step of
		// 1/1/60 ≈ 0.017 per fixed update.
		Time = Time / 1000;
		
		float maxVol = Singleton<CriSoundManager>.Instance.GetSeVolume();
		float difVol = maxVol / Time / Application.targetFrameRate;
        Source.volume = 0;

        Source.Play();

        while (true)
        {

            // Stops ramping once SetSe has removed the entry.
            if (!Singleton<AdventureController>.Instance.ctrlData.SeDic.ContainsKey(Id))
            {
                break;
            }

            Source.volume += difVol;

            if (Source.volume >= maxVol)
            {
                break;
            }


            yield return new WaitForFixedUpdate();
        }

        if (!Singleton<AdventureController>.Instance.ctrlData.SeDic.ContainsKey(Id))
        {
            yield break;
        }
        Source.volume = maxVol;
    }
}
