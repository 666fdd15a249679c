/*
 * Fills one log-feed entry with its message and a relative time label that is refreshed every
 * frame from the entry's elapsed seconds. General entries hide their join and deny buttons.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using UniRx.Triggers;

public class LogfeedBaseController : MonoBehaviourCustom {

    [SerializeField]
    Text MessageText = null;

    [SerializeField]
    Text ElapsedTimeText = null;

    [SerializeField]
    Button JoinButton = null;

    [SerializeField]
    Button DenyButton = null;
    
    public void Init(LogfeedData data)
    {
        MessageText.text = data.message;
        // Starting label, kept until at least 60 seconds have passed, because CheckElapsedTime
        // leaves the text as it is below 60.
        ElapsedTimeText.text = "たった今";
        CheckType(data);
        this.UpdateAsObservable()
            .Subscribe(_ =>
            {
                CheckElapsedTime(data.GetElapsedTime());
            })
            .AddTo(this);
    }

    /// <summary>
    /// Picks the largest whole unit: 150 seconds gives 2 minutes, 7200 gives 2 hours, and 86400 or
    /// more gives whole days.
    /// </summary>
    void CheckElapsedTime(float subTime)
    {
        if(60 <= subTime && subTime < 3600)
        {
            int min = (int)(subTime / 60);
            ElapsedTimeText.text = min.ToString() + "分前";
        }
        else if(3600 <= subTime && subTime < 24*3600)
        {
            int hourr = (int)(subTime / 3600);
            ElapsedTimeText.text = hourr.ToString() + "時間前";
        }
        else if (24*3600 <= subTime)
        {
            int day = (int)(subTime / 86400);
            ElapsedTimeText.text = day.ToString() + "日前";
        }
    }

    void CheckType(LogfeedData data)
    {
        // Only the general type is handled; any other type keeps the buttons as set up in the
        // object.
        switch (data.type)
        {
            case LOGFEED_TYPE.GENERAL:
                JoinButton.gameObject.SetActive(false);
                DenyButton.gameObject.SetActive(false);
                break;
        }
    }
}
