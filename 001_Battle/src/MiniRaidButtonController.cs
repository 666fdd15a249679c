/*
 * Drives the small-raid event button. Init hides the time-over marker and subscribes clicks: they
 * open the multiplayer top screen when both event-time checks still pass and show an ended popup
 * otherwise. It then shows the remaining seconds and records the current time. Update subtracts
 * the time elapsed since Init from those seconds each frame and redraws the label; at zero it asks
 * MypageManager to reconnect once, shows the marker and stops counting. Update relies on Init
 * having set startTime and mypageManager.
 */
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using System;

public class MiniRaidButtonController : MonoBehaviour {

    [SerializeField]
    Text remainingTimeText;

    int remainingTime;

    [SerializeField]
    GameObject limitOverObj;

    DateTime startTime;

    MypageManager mypageManager;

    bool isEnd = false;

    public void Init(int key) {

        limitOverObj.SetActive(false);
        isEnd = false;

        if(mypageManager == null) {
            mypageManager = SingletonMonoBehaviour<MypageObject>.Instance.gameObject.GetComponent<MypageManager>();
        }
        Button btn = this.gameObject.GetComponent<Button>();
        // Clicks are ignored whenever GameUIManager reports buttons as not pushable, and the
        // subscription lasts until this component is destroyed.
        btn.OnClickAsObservable().Where(_ => Singleton<GameUIManager>.Instance.IsButtonPushOk())
            .Subscribe(_ => {
                if (EventTimeManager.CheckRaidEventTime(key, GameDataManager.EventType.SmallRaid) && EventTimeManager.CheckEventTime(key, GameDataManager.EventType.SmallRaid))
                {
                    var raidObj = UnityEngine.Object.Instantiate(Singleton<MypageMultiObject>.Instance.MypageMultiTop);
                    RectTransform rect = raidObj.GetComponent<RectTransform>();
                    rect.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
                    rect.localPosition = Vector3.zero;
                    rect.localScale = Vector3.one;
                    rect.sizeDelta = Vector2.zero;
                    MypageMultiTopManager ctrl = raidObj.GetComponent<MypageMultiTopManager>();
                    ctrl.Init(key, GameDataManager.EventType.SmallRaid);
                }
                else {
                    Singleton<GameUIManager>.Instance.ctrlPopup.MakeOneButtonPopup("イベントクエスト終了", "このイベントクエストは終了しました。");
                }
            }).AddTo(this);

        remainingTime = EventTimeManager.GetRaidRemainingTime(key, GameDataManager.EventType.SmallRaid);

        //--------------------------------------------------------------------
        int hour = remainingTime / (60 * 60);
        // Example: 754 seconds gives hour 0, min 12, s 34 and the label "12:34"; 5400 gives "1時間";
        // 90000 gives hour 25 and "1日".
        int min = (remainingTime - hour * 3600) / 60;
        int s = remainingTime % 60;
        if (hour >= 24)
        {
            remainingTimeText.text = (hour / 24) + "日";
        }
        else if (hour != 0)
        {
            remainingTimeText.text = hour + "時間";
        }
        else
        {
            remainingTimeText.text = min.ToString().PadLeft(2, '0') + ":" + s.ToString().PadLeft(2, '0');
        }
        //--------------------------------------------------------------------


        startTime = Singleton<GameDataManager>.Instance.GetCurrentDateTime();
    }

    void Update()
    {
        if (isEnd)
        {
            return;
        }

        // Both ends of the span come from GetCurrentDateTime, so the countdown follows that clock
        // rather than frame time.
        double span = (Singleton<GameDataManager>.Instance.GetCurrentDateTime() - startTime).TotalSeconds;

        double resultTime = remainingTime - span;

        //残り時間0なら通信し残り時間を更新させる
        if (resultTime <= 0)
        {
            mypageManager.StartConnect((() => { }));

            limitOverObj.SetActive(true);
            // Clamping to zero makes the final label "00:00", and isEnd stops later frames from
            // requesting another reconnect.
            resultTime = 0;
            isEnd = true;
        }

        //--------------------------------------------------------------------
        int hour = Mathf.FloorToInt((float)(resultTime / (60 * 60)));
        int min = Mathf.FloorToInt((float)((resultTime - hour * 3600) / 60));
        int s = Mathf.FloorToInt((float)(resultTime % 60));

        if (hour >= 24)
        {
            remainingTimeText.text = (hour / 24) + "日";
        }
        else if (hour != 0)
        {
            remainingTimeText.text = hour + "時間";
        }
        else
        {
            remainingTimeText.text = min.ToString().PadLeft(2, '0') + ":" + s.ToString().PadLeft(2, '0');
        }
        //--------------------------------------------------------------------
    }

}
