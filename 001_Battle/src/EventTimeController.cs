/*
 * Runs a countdown from setTime seconds and shows the remaining time in a UI Text, updating it
 * every frame through a UniRx Update subscription. Each of the three init methods records a start
 * timestamp, draws the first value at once, and then subscribes a per-frame handler that repeats
 * the same calculation. The unit shown is days, hours, minutes or seconds, chosen by how much time
 * is left. When the count reaches zero, the covers are activated and the button is disabled.
 */
using UnityEngine;
using UnityEngine.UI;
using UniRx.Triggers;
using UniRx;
using System;

public class EventTimeController : MonoBehaviourCustom {


    /// <summary>
    /// Shown when the countdown reaches zero. In Init and InitExpEvent it is hidden again whenever
    /// ExCangeCover is set.
    /// </summary>
    public GameObject Cover;
    public GameObject ExCangeCover;
    public Button button;
    /// <summary>
    /// Countdown length in seconds, copied into time by each init method.
    /// </summary>
    public int setTime;
    public Text timeText;
    public bool isEnd;

    /// <summary>
    /// Last computed remaining seconds. It is written before clamping, so it can hold zero or a
    /// negative value after expiry.
    /// </summary>
    public float saveTime;

    private float time;        
    private float start;
    public Text DateText;

    /// <summary>
    /// Once set, the per-frame handlers of Init and InitExpEvent return early, so the display stays
    /// frozen at 0.
    /// </summary>
    private bool isTimeOut;



    /// <summary>
    /// timeText must be assigned before this is called, because the first value is written without
    /// a null check. Each call adds another per-frame subscription, tied to this component by
    /// AddTo.
    /// </summary>
    public void Init()
    {        
        time = setTime;
        isEnd = false;
        start = Time.realtimeSinceStartup;//スタートの時間を記録する
        isTimeOut = false;
        // Both timestamps are taken back to back, so elapsed is about zero and remaining starts as
        // setTime.
        float elapsed = Time.realtimeSinceStartup - start;
        int remaining = (int)time - (int)elapsed;
        saveTime = remaining;

        // Thresholds run from largest to smallest. For example, 90000 shows "1日", 7200 shows
        // "2時間", 150 shows "2分" and 45 shows "45秒", each by integer division.
        if(remaining < (24 * 3600))
        {
            if (remaining < 3600)
            {
                int minutes = remaining / 60;
                timeText.text = minutes.ToString() + "分";
                // Below a minute, the minutes text written just above is replaced by a seconds
                // text.
                if (remaining < 60)
                {
                    if (remaining <= 0)
                    {
                        if(Cover != null)
                        {
                            Cover.SetActive(true);
                        }                        
                        if(button != null)
                        {
                            button.interactable = false;
                        }
                        // When ExCangeCover is present it takes the place of Cover, which is
                        // switched back off.
                        if(ExCangeCover != null)
                        {
                            if (Cover != null) Cover.SetActive(false);
                            ExCangeCover.SetActive(true);
                        }
                        remaining = 0;
                        isTimeOut = true;
                    }
                    timeText.text = remaining.ToString() + "秒";
                }

            }
            else
            {
                int i = (int)(remaining / 3600);
                timeText.text = i.ToString() + "時間";
            }
        }
        else
        {
            int i = remaining / (24 * 3600);
            timeText.text = i.ToString() + "日";
        }
        
        // The Where filter relies on Unity's null comparison, so frames where the Text has been
        // destroyed are skipped.
        this.UpdateAsObservable()
          .Where(x => timeText != null)
          .Subscribe(_ => {
              if (isTimeOut)
              {
                  return;
              }
              // Both values are truncated separately. With time 100 and t 0.9 this gives 100 - 0 =
              // 100, so each displayed second lasts one full real second.
              float t = Time.realtimeSinceStartup - start;
              int setTime = (int)time - (int)t;
              // Stored before the clamp below, so on the expiry frame saveTime keeps the negative
              // or zero value.
              saveTime = setTime;
              if (setTime < (24 * 3600))
              {
                  if (setTime < 3600)
                  {
                      int minutes = setTime / 60;
                      timeText.text = minutes.ToString() + "分";
                      if (setTime < 60)
                      {
                          if (setTime <= 0)
                          {
                                if (Cover != null)
                              {
                                  Cover.SetActive(true);
                              }
                              if (button != null)
                              {
                                  button.interactable = false;
                              }
                              if (ExCangeCover != null)
                              {
                                  if (Cover != null) Cover.SetActive(false);
                                  ExCangeCover.SetActive(true);
                              }
                              setTime = 0;
                              isTimeOut = true;
                          }
                          timeText.text = setTime.ToString() + "秒";
                      }
                  }
                  else
                  {
                      int i = (int)(setTime / 3600); 
                      timeText.text = i.ToString() + "時間";
                  }
              }
              else
              {
                  int i = setTime / (24 * 3600);
                  timeText.text = i.ToString() + "日";
              }
          }).AddTo(this);

        
        // The text object is shown only after its first value has been written.
        timeText.gameObject.SetActive(true);
    }

    /// <summary>
    /// Same countdown, but the number goes to timeText and the unit to DateText, so DateText must
    /// also be assigned. isTimeOut is never set here, so the handler keeps running after expiry.
    /// </summary>
    public void InitEventList()
    {        
        time = setTime;
        isEnd = false;
        start = Time.realtimeSinceStartup;//スタートの時間を記録する
        float elapsed = Time.realtimeSinceStartup - start;
        int remaining = (int)time - (int)elapsed;
        saveTime = remaining;
        if (remaining < (24 * 3600))
        {
            if (remaining < 3600)
            {
                int minutes = remaining / 60;
                timeText.text = minutes.ToString();
                DateText.text = "分";
                if (remaining < 60)
                {
                    if (remaining <= 0)
                    {
                        if (Cover != null)
                        {
                            Cover.SetActive(true);
                        }
                        // Unlike Init, both covers stay active together here.
                        if (ExCangeCover != null)
                        {
                            ExCangeCover.SetActive(true);
                        }
                        if (button != null)
                        {
                            button.interactable = false;
                        }
                        remaining = 0;
                    }
                    timeText.text = remaining.ToString();
                    DateText.text = "秒";
                }

            }
            else
            {
                int i = (int)(remaining / 3600);
                timeText.text = i.ToString();
                DateText.text = "時間";
            }
        }
        else
        {
            int i = remaining / (24 * 3600);
            timeText.text = i.ToString();
            DateText.text = "日";
        }

        this.UpdateAsObservable()
          .Where(x => timeText != null)
          .Subscribe(_ => {
              // With no isTimeOut guard, every frame after expiry re-activates the covers,
              // disables the button and rewrites 0 with "秒".
              float t = Time.realtimeSinceStartup - start;
              int setTime = (int)time - (int)t;
              saveTime = setTime;
              if (setTime < (24 * 3600))
              {
                  if (setTime < 3600)
                  {
                      int minutes = setTime / 60;
                      timeText.text = minutes.ToString();
                      DateText.text = "分";
                      if (setTime < 60)
                      {
                          if (setTime <= 0)
                          {
                              if (Cover != null)
                              {
                                  Cover.SetActive(true);
                              }
                              if(ExCangeCover != null)
                              {
                                  ExCangeCover.SetActive(true);
                              }
                              if (button != null)
                              {
                                  button.interactable = false;
                              }
                              setTime = 0;
                          }
                          timeText.text = setTime.ToString();
                          DateText.text = "秒";
                      }

                  }
                  else
                  {
                      int i = (int)(setTime / 3600);
                      timeText.text = i.ToString();
                      DateText.text = "時間";
                  }
              }
              else
              {
                  int i = setTime / (24 * 3600);
                  timeText.text = i.ToString();
                  DateText.text = "日";
              }
          })
          .AddTo(this);


        timeText.gameObject.SetActive(true);
    }

    /// <summary>
    /// Shows the countdown as clock text, MM:SS below one hour and HH:MM:SS below one day, with
    /// each part passed through Complete(2) before being joined by colons. At one day or more it
    /// falls back to whole days with "日".
    /// </summary>
    public void InitExpEvent()
    {
        time = setTime;
        isTimeOut = false;
        isEnd = false;
        start = Time.realtimeSinceStartup;//スタートの時間を記録する
        float elapsed = Time.realtimeSinceStartup - start;
        int remaining = (int)time - (int)elapsed;
        saveTime = remaining;

        if (remaining < (24 * 3600))
        {
            if (remaining < 3600)
            {
                int minutes = remaining / 60;
                int second = remaining % 60;
                // Example: 150 seconds gives minutes 2 and second 30.
                timeText.text =　minutes.Complete(2).ToString() + ":" + second.Complete(2).ToString();
                if (remaining < 60)
                {
                    if (remaining <= 0)
                    {
                        if (Cover != null)
                        {
                            Cover.SetActive(true);
                        }
                        if (button != null)
                        {
                            button.interactable = false;
                        }
                        if (ExCangeCover != null)
                        {
                            if (Cover != null) Cover.SetActive(false);
                            ExCangeCover.SetActive(true);
                        }
                        remaining = 0;
                        isTimeOut = true;
                    }
                    // Below a minute the MM:SS text is replaced by "00:" and the seconds, which
                    // are clamped to 0 on expiry.
                    timeText.text = "00:" + remaining.Complete(2).ToString();
                }

            }
            else
            {
                // Example: 3725 gives hour 1, minutes 125 / 60 = 2 and second 125 % 60 = 5.
                var hour = (int)(remaining / 3600);
                var minutes = (remaining % 3600) / 60;
                var second = (remaining % 3600) % 60;
                timeText.text = hour.Complete(2).ToString() +":"+ minutes.Complete(2).ToString()+":" + second.Complete(2).ToString();
            }
        }
        else
        {
            // Days keep the plain unit text and are not in clock form.
            int i = remaining / (24 * 3600);
            timeText.text = i.ToString() + "日";
        }

        this.UpdateAsObservable()
          .Where(x => timeText != null)
          .Subscribe(_ => {
              // Stops per-frame work after expiry, so the covers and button are set only once.
              if (isTimeOut)
              {
                  return;
              }
              float t = Time.realtimeSinceStartup - start;
              int setTime = (int)time - (int)t;
              saveTime = setTime;
              if (setTime < (24 * 3600))
              {
                  if (setTime < 3600)
                  {
                      var minutes = setTime / 60;
                      var second = setTime % 60;
                      timeText.text = minutes.Complete(2).ToString() + ":" + second.Complete(2).ToString();
                      if (setTime < 60)
                      {
                          if (setTime <= 0)
                          {
                              if (Cover != null)
                              {
                                  Cover.SetActive(true);
                              }
                              if (button != null)
                              {
                                  button.interactable = false;
                              }
                              if (ExCangeCover != null)
                              {
                                  if (Cover != null) Cover.SetActive(false);
                                  ExCangeCover.SetActive(true);
                              }
                              setTime = 0;
                              isTimeOut = true;
                          }
                          timeText.text = "00:" + setTime.Complete(2).ToString();
                      }

                  }
                  else
                  {
                      int i = (int)(setTime / 3600);
                      var minutes = (setTime%3600)/60;
                      var second = (setTime%3600)%60;
                      timeText.text = i.Complete(2).ToString()+":"+ minutes.Complete(2).ToString() + ":" + second.Complete(2).ToString();
                  }
              }
              else
              {
                  int i = setTime / (24 * 3600);
                  timeText.text = i.ToString() + "日";
              }
          }).AddTo(this);


        // Same as in Init, the text becomes visible only after the initial clock value is in
        // place.
        timeText.gameObject.SetActive(true);
    }
}
