/*
 * Runs frame-stepped fade coroutines for the UI. ScreenFadeIO sweeps a shader _Cutoff on a
 * temporary overlay under the canvas, while ObjectFadeIO gathers the Graphics under a GameObject
 * and sweeps their alpha through AlphaFadeIO. Each loop advances one step per yielded frame by
 * 1/(30·time), snaps to the end value once the range is left, and keeps no state between calls.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class FadeController : MonoBehaviourCustom
{
    /// <summary>
    /// スクリーンにフェードをかます
    /// </summary>
    /// <returns>The fade.</returns>
    /// <param name="isIn">入るならtrue 出るならfalse</param>
    /// <param name="time">フェード時間 1=1秒</param>
    public IEnumerator ScreenFadeIO(bool isIn, float time, Sprite sprite)
    {
        GameObject fadeTex = (GameObject)Object.Instantiate(Resources.Load("FadeTex"));
        fadeTex.transform.parent = Singleton<GameUIManager>.Instance.Canvas.transform;
        Vector3 pos = Vector3.zero;
        pos.z = -10;

        fadeTex.transform.localPosition = pos;
        fadeTex.transform.localScale = Vector3.one;

        Image image = fadeTex.GetComponent<Image>();
        // The material is cloned so _Cutoff changes affect only this overlay; the clone is
        // destroyed with it at the end.
        Material mat = new Material(image.material);
        image.material = mat;
        if (sprite != null)
        {
            mat.SetTexture("_MaskTex", sprite.texture);
        }

        // Per-frame step across the -1..1 cutoff span. A time of 1 gives 1/30, so about 60 frames
        // pass before the loop ends. A time of 0 gives an infinite step, and the loop exits after
        // one frame.
        float dlt = 1f / (30f * time);
        dlt *= isIn ? 1 : -1;

        float catout = isIn ? -1 : 1;

        mat.SetFloat("_Cutoff", catout);

        while (true)
        {
            yield return 0;
            catout += dlt;

            if (catout <= -1 || catout >= 1)
                break;

            mat.SetFloat("_Cutoff", catout);

        }
        // Snaps to the exact endpoint, because the step that leaves the range is never written.
        catout = isIn ? 1 : -1;
        mat.SetFloat("_Cutoff", catout);

        Destroy(fadeTex);
        fadeTex = null;
        Destroy(mat);
    }

    /// <summary>
    /// オブジェクトにフェードをかます。オブジェが子に複数の場合全てにフェードがかかる。
    /// </summary>
    /// <returns>The fade.</returns>
    /// <param name="isIn">If set to <c>true</c> is in.</param>
    /// <param name="obj">Object.</param>
    /// <param name="time">Time.</param>
    public IEnumerator ObjectFadeIO(bool isIn, GameObject obj, float time, Color color)
    {
        // Only activeSelf is checked. The object is switched on so that it and its children are
        // found and shown.
        if (!obj.activeSelf)
            obj.SetActive(true);

        List<Graphic> graList = GetGraphicList(obj);

        yield return StartCoroutine(AlphaFadeIO(isIn, time, graList, color));

    }

    /// <summary>
    /// オブジェ以下のGraphic調べて返す
    /// </summary>
    /// <returns>The graphic list.</returns>
    /// <param name="obj">Object.</param>
    private List<Graphic> GetGraphicList(GameObject obj)
    {
        List<Graphic> graList = new List<Graphic>();
        // Includes obj itself but skips inactive children, so graphics under disabled objects are
        // not faded.
        Transform[] trans = obj.GetComponentsInChildren<Transform>();

        foreach (var tran in trans)
        {
            if (tran.GetComponent<Graphic>() == null)
                continue;

            graList.Add(tran.GetComponent<Graphic>());
        }

        return graList;
    }

    private void SetGraphicColor(List<Graphic> graList, Color col)
    {
        for (int i = 0; i < graList.Count; ++i)
        {
            // Null entries, such as graphics destroyed mid-fade, are skipped.
            if (graList[i] != null)
                graList[i].color = col;
        }
    }

    private IEnumerator AlphaFadeIO(bool isIn, float time, List<Graphic> graList, Color color)
    {
        float dlt = 1f / (30f * time);
        dlt *= isIn ? 1 : -1;
        Color col = color;
        // RGB always comes from color, so the fade also recolours each graphic. Alpha runs over
        // 0..1, which takes 30 frames when time is 1.
        col.a = isIn ? 0 : 1;

        SetGraphicColor(graList, col);

        while (true)
        {
            yield return 0;
            col.a += dlt;

            if (col.a <= 0 || col.a >= 1)
                break;

            SetGraphicColor(graList, col);
        }
        col.a = isIn ? 1 : 0;
        SetGraphicColor(graList, col);
    }
}
