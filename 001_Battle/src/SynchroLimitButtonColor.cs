/*
 * Every frame, mirrors the NowColor of the parent's LimitingDistanceClick onto this object's
 * Image. Update does nothing until Start has found both components.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class SynchroLimitButtonColor : MonoBehaviourCustom
{
    private bool isStarted = false;
    private Image img;
    private LimitingDistanceClick button;

    private IEnumerator Start()
    {
        img = GetComponent<Image> ();
        button = transform.parent.GetComponent<LimitingDistanceClick> ();

        // Both components are looked up only once, so if either is missing this loop waits forever
        // and the colour is never copied.
        while (img == null || button == null) 
        {
            yield return 0;
        }

        isStarted = true;
    }

    void Update()
    {
        if (!isStarted)
        {
            return;
        }

        img.color = button.NowColor;
    }
}
