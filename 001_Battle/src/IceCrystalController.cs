/*
 * Plays the ice crystal's clips by their position in a list that Init must fill first (0 intro, 1
 * loop, 2 hit, 3 break). PlayAnima routes each request to a starter that stops the other two
 * coroutines before starting its own, so only one sequence runs at a time.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Events; 

public class IceCrystalController : MonoBehaviour
{
    public enum AnimaType
    {
        IN,
        LOOP,
        HIT,
        BREAK
    }

    Animation myAnimation; 
    /// <summary>
    /// Clip names in the order the Animation enumerates them; the coroutines read indices up to 3,
    /// so four clips are needed.
    /// </summary>
    List<string> animationName = new List<string>(); 
    
    void OnDestroy()
    {
        animationName.Clear(); 
        myAnimation = null; 
    } 

    public void Init()
    {
        myAnimation = null; 

        // Takes the first direct child that has an Animation and skips children without one.
        foreach (var child in this.transform)
        {
            myAnimation = (child as Transform).GetComponent<Animation>(); 
            if(myAnimation != null)
                break; 
        }

        if (myAnimation == null)
            return; 

        foreach(var v in myAnimation)
        {
            this.animationName.Add((v as AnimationState).name);
        }
    }

    public void PlayAnima(AnimaType animatype, UnityAction endAction = null)
    {
        switch (animatype)
        {
            case AnimaType.IN:
                PlayInAnimation();
                break; 
            case AnimaType.LOOP:
                // LOOP has no handler; the loop clip plays only after intro or hit ends.
                break; 
            case AnimaType.HIT:
                PlayHitAnimation(); 
                break; 
            case AnimaType.BREAK:
                PlayBreakAnimation(endAction);
                break; 
        }
    }

    void PlayInAnimation()
    {
        // Unity cannot start coroutines on an inactive object, so the request is dropped.
        if (!this.gameObject.GetActive())
            return; 

        StopCoroutine("HitAnimation");
        StopCoroutine("BreakAnimation");
        // Started by name so the name-based StopCoroutine calls in the other starters can halt it.
        StartCoroutine("InAnimation"); 
    }

    void PlayHitAnimation()
    {
        if (!this.gameObject.GetActive())
            return;

        StopCoroutine("InAnimation");
        StopCoroutine("BreakAnimation");
        StartCoroutine("HitAnimation");
    }
    void PlayBreakAnimation(UnityAction endAction)
    {
        if (!this.gameObject.GetActive())
            return;

        StopCoroutine("InAnimation");
        StopCoroutine("HitAnimation");
        StartCoroutine("BreakAnimation", endAction);
    }

    IEnumerator InAnimation()
    {
        // Rewinds so a replay starts from the beginning.
        myAnimation[animationName[0]].time = 0;
        myAnimation.Play(animationName[0]);

        while (myAnimation.IsPlaying(animationName[0]))
            yield return Waits.Wait;

        myAnimation.Play(animationName[1]);

    }
    IEnumerator HitAnimation()
    {
        myAnimation[animationName[2]].time = 0;
        myAnimation.Play(animationName[2]);

        while (myAnimation.IsPlaying(animationName[2]))
            yield return Waits.Wait;

        myAnimation.Play(animationName[1]);
    }
    IEnumerator BreakAnimation(UnityAction endAction)
    {
        myAnimation[animationName[3]].time = 0;
        myAnimation.Play(animationName[3]);

        while (myAnimation.IsPlaying(animationName[3]))
            yield return Waits.Wait;

        // Runs only if the break clip finishes without being stopped.
        if (endAction != null)
            endAction.Invoke();

    }
}
