/*
 * Fades the SpriteRenderer on this GameObject from a start color to an end color over a time given
 * in milliseconds, then optionally clears the isCoverBg flag on AdventureController's ctrlUI and
 * destroys the GameObject. FadeCoverBg applies the start color and either finishes at once when
 * the time is zero or starts FadeCoverBgCoroutine, which steps every channel toward the end color.
 */
using UnityEngine;
using System.Collections;

public class AdventureCoverBg : MonoBehaviourCustom {

    /// <summary>
    /// FadeCoverBg assigns this before it starts the coroutine, and the coroutine relies on that
    /// order.
    /// </summary>
    SpriteRenderer sr;

    /// <summary>
    /// カバーBGフェード
    /// </summary>
    /// <param name="start">開始時のalpha値</param>
    /// <param name="end">終了時のalpha値</param>
    /// <param name="time">カバーBGが消えるまでの時間</param>
    /// <param name="isWait">カバーBGが消えたらウェイトを終了させる</param>
    /// <param name="isDel">カバーBGが消えたらインスタンスを削除する</param>
    public void FadeCoverBg(Color start, Color end, float time, bool isWait, bool isDel)
    {
        sr = GetComponent<SpriteRenderer>();
        sr.color = start;
        // When time is zero the sprite keeps the start color, end is never applied, and the wait
        // flag and deletion are handled immediately.
        if (time == 0)
        {
            if (isWait == true) Singleton<AdventureController>.Instance.ctrlUI.isCoverBg = false;
            if (isDel == true) Destroy(gameObject);
            return;
        }

        // (start - end)変動値を１フレームずれで変動させる
        IEnumerator coroutine = FadeCoverBgCoroutine(start, end, time, isWait, isDel);
        StartCoroutine(coroutine);
    }

    IEnumerator FadeCoverBgCoroutine(Color start, Color end, float time, bool isWait, bool isDel)
    {
        time = time / 1000;
        // Each step adds difference / seconds / targetFrameRate. For example, alpha going from 0
        // to 1 over 500 ms at 60 gives 1 / 0.5 / 60 ≈ 0.0333 per step, which is about 30 steps.
        float r = (end.r - start.r) / time / Application.targetFrameRate;
        float g = (end.g - start.g) / time / Application.targetFrameRate;
        float b = (end.b - start.b) / time / Application.targetFrameRate;
        float a = (end.a - start.a) / time / Application.targetFrameRate;

        bool isR = false;
        bool isB = false;
        bool isG = false;
        bool isA = false;

        while (true)
        {
            sr.color = new Color(sr.color.r + r, sr.color.g + g, sr.color.b + b, sr.color.a + a);
            // A channel counts as done once it reaches or passes its end value and is then clamped
            // to it; a channel whose start equals its end is done on the first pass.
            if ((start.r >= end.r && sr.color.r <= end.r) || (start.r <= end.r && sr.color.r >= end.r))
            {
                sr.color = new Color(end.r, sr.color.g, sr.color.b, sr.color.a);
                isR = true;
            }
            if ((start.g >= end.g && sr.color.g <= end.g) || (start.g <= end.g && sr.color.g >= end.g))
            {
                sr.color = new Color(sr.color.r, end.g, sr.color.b, sr.color.a);
                isG = true;
            }
            if ((start.b >= end.b && sr.color.b <= end.b) || (start.b <= end.b && sr.color.b >= end.b))
            {
                sr.color = new Color(sr.color.r, sr.color.g, end.b, sr.color.a);
                isB = true;
            }
            if ((start.a >= end.a && sr.color.a <= end.a) || (start.a <= end.a && sr.color.a >= end.a))
            {
                sr.color = new Color(sr.color.r, sr.color.g, sr.color.b, end.a);
                isA = true;
            }

            if (isR == true && isG == true && isB == true && isA == true) break;

            // Steps are paced by WaitForFixedUpdate, so there is one step per fixed update rather
            // than one per rendered frame.
            yield return new WaitForFixedUpdate();
        }

        sr.color = end;
        if (isWait == true) Singleton<AdventureController>.Instance.ctrlUI.isCoverBg = false;
        if (isDel == true) Destroy(gameObject);
    }
}
