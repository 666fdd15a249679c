/*
 * Fades a UI Text in when the component starts and can fade it out on request, changing only the
 * color's alpha on each fixed-update tick. Both fades take their durations in seconds, unlike the
 * millisecond arguments of the other adventure controllers, and each ends by forcing the exact
 * final alpha.
 */
using Adventure;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Text Mode -> FadeIn / FadeOut Behavior.
/// </summary>
public class AdventureFontAlpha : MonoBehaviourCustom
{
    /// <summary>
    /// Text Component includes GameObject
    /// </summary>
    public Text text;
    /// <summary>
    /// Fade-in Time
    /// </summary>
    public float time = 0.2f;
    /// <summary>
    /// Unity runs a coroutine Start automatically. The step is 1 / time / targetFrameRate, so the
    /// default 0.2 s at 60 gives about 0.083 and full opacity after 12 ticks.
    /// </summary>
    IEnumerator Start()
    {
        text.color = new Color(text.color.r,text.color.g,text.color.b,0);
        float alpha = 0;
        float delAlpha = 1.0f / time / Application.targetFrameRate;

        // While ctrlData.isCut is set, the fade is skipped or cut short, and the line after the
        // loop shows the text at full alpha at once.
        while(!AdventureController.Instance.ctrlData.isCut)
        {
            alpha += delAlpha;
            
            text.color = new Color(text.color.r,text.color.g,text.color.b,alpha);
            if(alpha > 1)
                break;

            yield return new WaitForFixedUpdate();
        }
        text.color = new Color(text.color.r,text.color.g,text.color.b,1);
    }
    /// <summary>
    /// StartCoroutine(FontFadeOut())
    /// </summary>
    public void StartFontFadeOut(float fade_out_time)
    {
        StartCoroutine(FontFadeOut(fade_out_time));
    }
    /// <summary>
    /// FadeOut Oneway
    /// </summary>
    IEnumerator FontFadeOut(float fade_out_time)
    {
        text.color = new Color(text.color.r,text.color.g,text.color.b,1);
        float alpha = 1;
        // Same step formula as the fade-in; the loop runs until alpha drops below zero and then
        // pins it at 0.
        float delAlpha = 1.0f / fade_out_time / Application.targetFrameRate;

        while(true)
        {
            alpha -= delAlpha;
            
            text.color = new Color(text.color.r,text.color.g,text.color.b,alpha);
            if(alpha < 0)
                break;

            yield return new WaitForFixedUpdate();
        }
        text.color = new Color(text.color.r,text.color.g,text.color.b,0);
    }
}
