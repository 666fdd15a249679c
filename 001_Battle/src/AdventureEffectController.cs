/*
 * Drives one spawned effect object in the adventure scene. It finds the effect's Animation and
 * particle systems, collects its materials, and runs per-object coroutines for once or looping
 * playback, fade-out, move, shake, scale and rotation. Move, shake, scale and rotation each keep
 * their running coroutine in a field, so a new request of the same kind stops the previous one
 * instead of two coroutines fighting over the transform. Flags on the set, delete and move
 * controllers are read when a coroutine starts and cleared on completion only if they were set
 * then. SetMaterialData must run before FadeOutEffect, which ends by destroying the effect and
 * removing its id from SetEffect.
 */
using System;
using Adventure;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
/// <summary>
/// Event command "ShowParticle"'s effect behavior.
/// One Prefab attached to.
/// </summary>
public class AdventureEffectController : MonoBehaviourCustom
{
    /// <summary>
    /// Materials of the effect, used for fading.
    /// </summary>
    private List<Material> mats = new List<Material>();
    /// <summary>
    /// Key of this effect in ctrlData.SetEffect; FadeOutEffect destroys and removes the entry
    /// stored under it.
    /// </summary>
    public int id;
    /// <summary>
    /// Filled by GetAnimation; it stays null when neither this object nor its first child has an
    /// Animation, and then the playback coroutines end at once.
    /// </summary>
    public Animation anim;
    public ParticleSystem ps;
    /// <summary>
    /// Running coroutines, kept so the matching Set method can stop the previous one before
    /// starting a new one.
    /// </summary>
    private IEnumerator oldRot;
    private IEnumerator oldMove;
    private IEnumerator oldScale;
    private IEnumerator oldShake;
    public AdventureSetController CtrlSet;
    public AdventureDeleteController CtrlDel;
    public AdventureMoveController CtrlMove;
    /// <summary>
    /// Rest position, saved when a shake starts and restored when the shake ends or is cancelled
    /// with zero power and time.
    /// </summary>
    private Vector3 PrevPos;

    /// <summary>
    /// Get material of effet prefab and stock.
    /// </summary>
    public void SetMaterialData()
    {
        // For Transform, the first match is this object's own transform, and enumerating a
        // Transform visits only its direct children, so every direct child gets a
        // SoundEventController if it lacks one.
        var cmp = GetComponentInChildren<Transform>(true);
        foreach(Transform ob in cmp)
        {
            var sec = ob.gameObject.GetComponent<SoundEventController>();
            if(sec == null)
                sec = ob.gameObject.AddComponent<SoundEventController>();
        }
        
        // This second pass covers this object and all its descendants, inactive ones too, so every
        // renderer's material in the hierarchy is collected for FadeOutEffect.
        var stComps = GetComponentsInChildren<Transform>(true);
        foreach(Transform cmps in stComps)
        {
            if(cmps.GetComponent<Renderer>() != null)
            {
                if(cmps.GetComponent<Renderer>().material != null)
                {
                    mats.Add(cmps.GetComponent<Renderer>().material);
                }
            }
        }
    }
    /// <summary>
    /// Get Animation component.
    /// </summary>
    public void GetAnimation()
    {
        // Falls back to the first child only; deeper children are not searched.
        anim = gameObject.GetComponent<Animation>();
        if(anim == null)
        {
            if(gameObject.transform.childCount != 0)
            {
                anim = gameObject.transform.GetChild(0).GetComponent<Animation>();
            }
        }
        // Only the root's ParticleSystem is stored here, while the loop-setting coroutines touch
        // every particle system below it.
        ps = gameObject.GetComponent<ParticleSystem>();
    }
    public void SetLoopAnimation()
    {
    }
    /// <summary>
    /// Default Particle Animation Status.
    /// Particle Animation don't stop after end.
    /// </summary>
    IEnumerator LoopAnimation()
    {
        // Set every particle system in the hierarchy to loop so they keep emitting.
        var children = gameObject.GetComponentsInChildren<Transform>(true);
        foreach(Transform child in children)
        {
            ParticleSystem ps = child.GetComponent<ParticleSystem>();
            if(ps != null)
            {
                ps.loop = true;
            }
        }

        if (anim == null)
            yield break;

        string name = anim.clip.name;

        // Restarts the default clip whenever it stops, checking once per frame, and runs until the
        // coroutine is stopped, for example by SetOnceAnimation.
        while (true)
        {
            if(!anim.IsPlaying(name))
            {
                anim.Play(name);
            }
            yield return 0;
        }
    }
    /// <summary>
    /// For call StartCoroutine(OnceAnimation())
    /// </summary>
    public void SetOnceAnimation()
    {
        // StopCoroutine with a string only stops coroutines started with the same string, so
        // starting these coroutines by name is what lets a later call stop them.
        StopCoroutine("LoopAnimation");
        StopCoroutine("OnceAnimation");
        StartCoroutine("OnceAnimation");
    }
    /// <summary>
    /// Stop Particle Animation after ended.
    /// </summary>
    IEnumerator OnceAnimation()
    {
        // With looping off, each particle system finishes its current cycle and then stops.
        var children = gameObject.GetComponentsInChildren<Transform>(true);
        foreach(Transform child in children)
        {
            ParticleSystem ps = child.GetComponent<ParticleSystem>();
            if(ps != null)
            {
                ps.loop = false;
            }
        }

        if (anim == null)
            yield break;

        string name = anim.clip.name;

        while (true)
        {
            // A destroyed Animation compares equal to null in Unity, so the wait ends if the
            // effect is removed mid-playback.
            if(anim == null)
            {
                break;
            }

            // Once the clip reaches its end, a speed of 0 and a time pinned to the clip length
            // hold it on its last frame instead of letting it wrap or reset.
            if(anim[name].time >= anim[name].length)
            {
                anim[name].speed = 0;
                anim[name].time = anim[name].length;
                anim[name].time = anim[name].length;
                anim[name].time = anim[name].length;
                break;
            }
            yield return 0;
        }
    }
    /// <summary>
    /// Wait until effect aniamtion was stopped.
    /// </summary>
    public IEnumerator WaitEffectAnim()
    {
        // The flag is read before waiting and cleared afterwards only if it was set at the start,
        // so a wait begun with the flag already false leaves it alone.
        bool isWait = CtrlSet.isEffect;
        if(anim != null)
        {
            string name = anim.clip.name;
            while(anim.IsPlaying(name))
            {
                yield return 0;
            }
        }
        else if(ps != null)
        {

        }
        if(isWait)
            CtrlSet.isEffect = false;
    }
    /// <summary>
    /// Effect -> Clear -> FadeOutEffect Animation.
    /// </summary>
    public IEnumerator FadeOutEffect(float time)
    {
        bool isWait = CtrlDel.isEffect;

        // time arrives in milliseconds, and the per-tick step is 1 / seconds / targetFrameRate.
        // For example, 500 ms at 60 gives 1/0.5/60 ≈ 0.033, so alpha reaches zero after about 30
        // ticks. A time of 0 makes the step infinite, and the loop ends on its first pass.
        time = time / 1000.0f;
        float alpha = 1.0f / time / Application.targetFrameRate;
        float currentAlpha = 1.0f;
        
        // Force full opacity first while keeping each material's own RGB.
        foreach(var mat in mats)
        {
            Color clr = new Color(mat.color.r,mat.color.g,mat.color.b,currentAlpha);
            mat.color = clr;
        }
        while(true)
        {
            currentAlpha -= alpha;
            if(currentAlpha <= 0)
                break;

            foreach(var mat in mats)
            {
                Color clr = new Color(mat.color.r,mat.color.g,mat.color.b,currentAlpha);
                mat.color = clr;
            }
            // Ticks are fixed-update steps, so the fade length is a count of steps rather than
            // measured time.
            yield return new WaitForFixedUpdate();
        }
        
        if(isWait)
            CtrlDel.isEffect = false;

        // Destroys the object stored under id and drops the entry; the effect is expected to be
        // registered in SetEffect under id.
        Destroy(AdventureController.Instance.ctrlData.SetEffect[id]);
        AdventureController.Instance.ctrlData.SetEffect.Remove(id);
    }
    /// <summary>
    /// Effect -> Move
    /// </summary>
    public void SetMove(Vector3 toPos, float end_time, int ease, bool isWait)
    {
        // Stop the earlier move so only one coroutine writes localPosition.
        if(oldMove != null)
            StopCoroutine(oldMove);

        IEnumerator coroutine = MoveEffect(toPos, end_time, ease, isWait);
        StartCoroutine(coroutine);

        oldMove = coroutine;
    }
    /// <summary>
    /// Effect -> MoveAnimation
    /// </summary>
    IEnumerator MoveEffect(Vector3 toPos, float end_time, int ease, bool isWait)
    {
        // isWait is copied so that the completion flag is cleared only for a waited move; a move
        // stopped by a newer SetMove never reaches that step.
        bool isMove = isWait;

        Transform tr = gameObject.transform;
    
        end_time = end_time / 1000.0f;
        float time = 0;

        Vector3 CurrentPos = tr.localPosition;

        while(true)
        {
            // Elapsed time sums Time.deltaTime while yielding on fixed updates, and
            // GetVecInterpolation picks the easing curve from ease.
            time += Time.deltaTime;

            if(time < end_time)
            {
                tr.localPosition = AdventureController.Instance.GetVecInterpolation(time,end_time, CurrentPos, toPos, ease);
                yield return new WaitForFixedUpdate();
            }
            else
            {
                // Snap to the exact target so the last interpolated step cannot leave the object
                // short; an end_time of 0 lands here on the first pass.
                tr.localPosition = new Vector3(toPos.x, toPos.y ,toPos.z);
                break;
            }
        }
        
        if(isMove)
            CtrlMove.isMoveEffect = false;
    }
    /// <summary>
    /// Effect -> Shake
    /// </summary>
    public void SetShake(float power, float time, float max_time)
    {
        IEnumerator coroutine = ShakeEffect(power, time, max_time);
        if(oldShake != null)
            StopCoroutine(oldShake);
        StartCoroutine(coroutine);
        oldShake = coroutine;
    }
    /// <summary>
    /// Effect -> ShakeAnimation.
    /// </summary>
    IEnumerator ShakeEffect(float power, float time, float max_time)
    {
        Transform tr = gameObject.transform;

        // Zero power with zero time acts as a stop request: SetShake has already stopped the
        // running shake, and this puts the object back at its saved rest position.
        if(time == 0 && power == 0)
        {
            tr.localPosition = PrevPos;
            yield break;
        }

        PrevPos = tr.localPosition;
        // power 100 gives a multiplier of 1, so offsets range from -5 to 4 units. maxTimeCount
        // turns ms into ticks, so 1000 ms at 60 is 60 ticks. A time of 0 leaves it at 0, and the
        // shake then runs until another SetShake.
        float mainPower = 0.01f * power;
        float timeCount = 0;
        float maxTimeCount = (time / 1000.0f) * Application.targetFrameRate;
        float rate = mainPower;
        float maxPower = mainPower;
        // With max_time set, the shake ramps up: mainPower starts at maxPower divided by the ramp
        // ticks and grows by that much each tick until it reaches maxPower. For example, power 100
        // with max_time 500 at 60 gives a step of 1/30 and full strength after about 30 ticks.
        if(max_time != 0)
        {
            mainPower = mainPower/(max_time/1000.0f)/Application.targetFrameRate;
            rate = mainPower;
        }
        
        // A fresh System.Random per tick with consecutive seeds from 10 to 10000 makes the jitter
        // repeat identically for every shake. Next(-5,5) yields -5 through 4, and applying the
        // same offset to x and y moves the object along a diagonal.
        int seed = 10;
        while(true)
        {
            System.Random ra = new System.Random(seed++);
            float shakePower = ra.Next(-5,5) * mainPower;
            tr.localPosition = new Vector3(PrevPos.x + shakePower, PrevPos.y + shakePower, PrevPos.z);

            // Checked after the tick's offset is placed, so a finite shake places maxTimeCount + 1
            // offsets.
            if(maxTimeCount != 0 && timeCount >= maxTimeCount)
                break;

            timeCount++;
            if(seed > 10000)
                seed = 10;

            if(mainPower < maxPower)
                mainPower += rate;
            yield return new WaitForFixedUpdate();
        }

        // Restore the rest position and clear oldShake to mark that no shake is running.
        tr.localPosition = PrevPos;
        oldShake = null;
    }
    /// <summary>
    /// Effect -> Scale
    /// </summary>
    public void SetScale(float x, float y, int ease, float time)
    {
        if(oldScale != null)
            StopCoroutine(oldScale);

        IEnumerator coroutine = ScaleEffect(x,y,ease,time);
        StartCoroutine(coroutine);
        
        oldScale = coroutine;
    }
    /// <summary>
    /// Effect -> Scale
    /// </summary>
    IEnumerator ScaleEffect(float x, float y, int ease, float end_time)
    {
        // Unlike MoveEffect, the completion flag is read from CtrlMove at start instead of being
        // passed in.
        bool isScale = CtrlMove.isScaleEffect;

        Transform tr = gameObject.transform;

        // x and y are percentages of the current scale and z is kept, so a scale of (1,1,1) with x
        // 150 and y 50 targets (1.5, 0.5, 1).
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
            CtrlMove.isScaleEffect = false;
    }
    /// <summary>
    /// Effect -> Roration
    /// </summary>
    public void SetRotation(float speed, int ease, float time, bool isLoop)
    {
        if(oldRot != null)
            StopCoroutine(oldRot);

        IEnumerator coroutine = RotationEffect(speed,ease,time,isLoop);
        StartCoroutine(coroutine);
        
        oldRot = coroutine;
    }
    /// <summary>
    /// Effect -> RotAnimation
    /// </summary>
    IEnumerator RotationEffect(float speed, int ease, float end_time, bool isLoop)
    {
        bool isRot = CtrlMove.isRotEffect;

        Transform tr = gameObject.transform;
        // With no time and no loop, the z angle is set directly to speed as an absolute angle, and
        // isRotEffect is cleared whatever its starting value.
        if(end_time == 0 && isLoop == false)
        {
            tr.localEulerAngles = new Vector3(tr.localEulerAngles.x,tr.localEulerAngles.y,speed);
            CtrlMove.isRotEffect = false;
            yield break;
        }

        end_time = end_time / 1000.0f;
        float varS = speed;
        // endCount is the number of ticks, and rate is the per-tick change of the per-tick angle
        // step; with no time, rate is 0.
        float endCount = end_time * Application.targetFrameRate;
        int count = 0;
        float rate = 1.0f;
        
        if(end_time != 0)
            rate = speed / end_time / Application.targetFrameRate;
        else
            rate = 0;

        // ease 1 starts at speed and slows toward zero, ease 2 starts at zero and speeds up toward
        // speed, and ease 0 turns by speed every tick. Any other value starts at speed and keeps
        // accelerating. For example, speed 6 over 1000 ms at 60 gives 60 ticks and a rate of 0.1;
        // with ease 1 the steps fall from 6 to 0.1, about 183 degrees in total.
        if(ease == 1)
        {
            rate = rate*(-1.0f);
        }
        else if(ease == 2)
        {
            varS = 0;
        }
        else if(ease == 0)
        {
            rate = 0;
        }

        if(!isLoop)
        {
            while(end_time != 0)
            {
                if(endCount <= count)
                    break;

                tr.localEulerAngles = new Vector3(tr.localEulerAngles.x,tr.localEulerAngles.y,tr.localEulerAngles.z + varS);
                varS += rate;
                count++;
                yield return new WaitForFixedUpdate();
            }
        }
        else
        {
            // The looping branch never ends on its own and so never reaches the flag clearing;
            // SetRotation stops it when a new rotation is requested.
            while(true)
            {
                tr.localEulerAngles = new Vector3(tr.localEulerAngles.x,tr.localEulerAngles.y,tr.localEulerAngles.z + varS);
                varS += rate;

                yield return new WaitForFixedUpdate();
            }
        }
        // Cleared only if the flag was set when the rotation began.
        if(isRot)
            CtrlMove.isRotEffect = false;
    }
}
