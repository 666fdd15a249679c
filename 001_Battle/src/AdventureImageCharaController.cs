/*
 * Controls one character image on a UI canvas. It fades the image in or out through its
 * CanvasGroup, mirrors it to face the direction stored in SaveChara, and eases its position and
 * scale with coroutines. Move and scale keep their running coroutine so that a new request
 * replaces the old one. Each coroutine clears a flag on the set, delete or move controller when it
 * finishes, but only if that flag was set when it began. A fade-out first removes any feeling
 * effect under the same id, then either hides the object for reuse or destroys it and removes it
 * from SetChara.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class AdventureImageCharaController : MonoBehaviourCustom
{

    public UnityEngine.UI.Image image;
    public GameObject CharaImage;
    /// <summary>
    /// Key into SetChara, SaveChara and SetFeelingEffect in ctrlData.
    /// </summary>
    public int id;
    public int chara_id;
    public AdventureSetController CtrlSet;
    public AdventureDeleteController CtrlDel;
    public AdventureMoveController CtrlMove;
    /// <summary>
    /// Running coroutines, kept so the matching Set method can stop the previous one.
    /// </summary>
    private IEnumerator oldMove;
    private IEnumerator oldScale;
    /// <summary>
    /// Fade-in effect of Image Charcter.
    /// </summary>
    public IEnumerator FadeInSetCharaImage(float time)
    {
        bool isWait = CtrlSet.isCharaImage;

        // Needs a CanvasGroup on this object. Alpha starts at 0 and time is in ms, so 300 ms at 60
        // gives a step of about 0.056 and full opacity after 18 ticks.
        CanvasGroup group = gameObject.GetComponent<CanvasGroup>();
    
        time = time / 1000.0f;
        float alpha = 1.0f / time / Application.targetFrameRate;
        group.alpha = 0;

        float currentAlpha = 0;

        while(true)
        {
            // A destroyed component compares equal to null in Unity, so if the character is
            // removed mid-fade the coroutine exits without touching alpha or the flag.
            if(group == null)
                break;

            currentAlpha += alpha;
            if(currentAlpha >= 1)
                break;

            group.alpha = currentAlpha;
            yield return new WaitForFixedUpdate();
        }

        if(group == null)
            yield break;
            
        // Pinned to exactly 1 rather than left at the last step.
        group.alpha = 1;
        if(isWait)
            CtrlSet.isCharaImage = false;
    }
    /// <summary>
    /// Fade-out effect of Image Charcter.
    /// </summary>
    public IEnumerator FadeOutSetCharaImage(float time,int delFlg)
    {
        bool isWait = CtrlDel.isCharaImage;

        CanvasGroup group = gameObject.GetComponent<CanvasGroup>();

        time = time / 1000.0f;
        float alpha = 1.0f / time / Application.targetFrameRate;

        float currentAlpha = 1;
        while(true)
        {
            if(group == null)
                break;

            currentAlpha -= alpha;
            if(currentAlpha <= 0)
                break;

            group.alpha = currentAlpha;
            yield return new WaitForFixedUpdate();
        }

        if(group == null)
            yield break;

        // Cleared before the feeling effect and the character itself are removed.
        if(isWait)
            CtrlDel.isCharaImage = false;

        if(AdventureController.Instance.ctrlData.SetFeelingEffect.ContainsKey(id))
        {
            Destroy(AdventureController.Instance.ctrlData.SetFeelingEffect[id]);
            AdventureController.Instance.ctrlData.SetFeelingEffect.Remove(id);
        }
            
        // delFlg 0 hides the object and restores alpha 1 so it is visible when reactivated; any
        // other value destroys it and drops its SetChara entry.
        if(delFlg == 0)
        {
            gameObject.SetActive(false);
            group.alpha = 1;
        }
        else
        {
            Destroy(gameObject);   
            AdventureController.Instance.ctrlData.SetChara.Remove(id);
        }
    }
    /// <summary>
    /// Image Charactor scale state -> Right or Left
    /// </summary>
    public void ChangeDir()
    {
        // The sign of localScale.x encodes facing: dir 0 wants it positive and dir 1 negative. x
        // is negated only on a mismatch, so its magnitude is kept and repeated calls change
        // nothing; other dir values, or an x of 0, leave the scale as it is.
        RectTransform tr = gameObject.GetComponent<RectTransform>();
        float vardir = tr.localScale.x;
        if(AdventureController.Instance.ctrlData.SaveChara[id].dir == 0 && vardir < 0)
        {
            tr.localScale = new Vector3(-tr.localScale.x,tr.localScale.y,tr.localScale.z);
        }
        else if(AdventureController.Instance.ctrlData.SaveChara[id].dir == 1 && vardir > 0)
        {
            tr.localScale = new Vector3(-tr.localScale.x,tr.localScale.y,tr.localScale.z);
        }
    }
    /// <summary>
    /// Move Image Charactor to Right or Left by easing value.
    /// </summary>
    public void SetMove(UnityEngine.Vector3 toPos, float end_time, int ease, bool isWait)
    {
        if(oldMove != null)
            StopCoroutine(oldMove);

        // The coroutine is stored before it starts so the next SetMove can stop it.
        oldMove = MoveImageChara(toPos,end_time, ease,isWait);
            
        StartCoroutine(oldMove);
    }
    /// <summary>
    /// Move Image Charactor to Right or Left by easing value.
    /// </summary>
    IEnumerator MoveImageChara(Vector3 toPos, float end_time, int ease, bool isWait)
    {
        // Elapsed Time.deltaTime is summed over fixed-update ticks and eased by
        // GetVecInterpolation, then the position snaps to toPos; isMoveImageChara is cleared only
        // for a waited move.
        bool isMove = isWait;

        RectTransform tr = gameObject.GetComponent<RectTransform>();
    
        end_time = end_time / 1000.0f;
        float time = 0;

        Vector3 CurrentPos = tr.localPosition;

        while(true)
        {
            time += Time.deltaTime;

            if(time < end_time)
            {
                tr.localPosition = AdventureController.Instance.GetVecInterpolation(time,end_time, CurrentPos, toPos, ease);
                yield return new WaitForFixedUpdate();
            }
            else
            {
                tr.localPosition = new Vector3(toPos.x, toPos.y ,toPos.z);
                break;
            }
        }
        
        if(isMove)
            CtrlMove.isMoveImageChara = false;
    }
    /// <summary>
    /// Scale Image Charactor to humer value with easing.
    /// </summary>
    public void SetScale(float x, float y, int ease, float time)
    {
        if(oldScale != null)
            StopCoroutine(oldScale);

        IEnumerator coroutine = ScaleChara(x,y,ease,time);
        StartCoroutine(coroutine);
        
        oldScale = coroutine;
    }
    /// <summary>
    /// Scale Image Charactor to humer value with easing.
    /// </summary>
    IEnumerator ScaleChara(float x, float y, int ease, float end_time)
    {
        // The completion flag is read from CtrlMove when scaling starts.
        bool isScale = CtrlMove.isScaleCharaTex;

        RectTransform tr = gameObject.GetComponent<RectTransform>();

        // x and y are percentages of the current scale, so a mirrored (-1,1,1) with x 120 and y
        // 100 targets (-1.2, 1, 1) and keeps its facing sign.
        Vector3 Scale = new Vector3(tr.localScale.x * (x/100.0f),tr.localScale.y * (y/100.0f), tr.localScale.z);
    
        end_time = end_time / 1000.0f;
        float time = 0;

        Vector3 CurrentScl = tr.localScale;

        while(true)
        {
            time += Time.deltaTime;

            if(time < end_time)
            {
                tr.localScale =  AdventureController.Instance.GetVecInterpolation(time,end_time, CurrentScl, Scale, ease);
                yield return new WaitForFixedUpdate();
            }
            else
            {
                // Snap to the exact target scale, which also covers an end_time of 0.
                tr.localScale = Scale;
                break;
            }
        }
        
        if(isScale)
            CtrlMove.isScaleCharaTex = false;
    }
}
