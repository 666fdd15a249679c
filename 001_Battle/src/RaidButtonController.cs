/*
 * Drives the raid event button. Init wires clicks to open the multiplayer top screen while the
 * raid is still running and to show an ended popup otherwise. It also turns the raid's remaining
 * HP into a gauge count and a slider fill, shows the participant count when present, and shows the
 * remaining time. Update counts that time down from the moment Init ran; at zero it triggers one
 * MypageManager reconnect, shows the time-over object and stops. Update relies on Init having set
 * startTime and mypageManager.
 */
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using System;

public class RaidButtonController : MonoBehaviour
{

    [SerializeField]
    Text RaidJoinNumText;       //参加人数Text

    [SerializeField]
    Text GCText;                //GCText

    [SerializeField]
    Text remainingTimeText;     //残り時間Text

    [SerializeField]
    Slider raidHpSlider;        //レイドHp用Slider　Valueは0～1で指定

    int remainingTime;      //残り時間

    [SerializeField]
    GameObject limitOverObj;    //残り時間0表示

    DateTime startTime;     //開始時間(端末の時間を基準とする)

    MypageManager mypageManager;         //MypageManager参照用

    bool isEnd = false; //タイマー終了フラグ


    /// <summary>
    /// 初期化処理
    /// </summary>
    /// <param name="key">イベントKey</param>
    public void Init(int key) {

        limitOverObj.SetActive(false);
        isEnd = false;

        if (mypageManager == null)
        {
            mypageManager = SingletonMonoBehaviour<MypageObject>.Instance.gameObject.GetComponent<MypageManager>();
        }
        Button btn = this.gameObject.GetComponent<Button>();
        // Clicks count only when GameUIManager allows button presses, and AddTo(this) disposes the
        // subscription together with this component.
        btn.OnClickAsObservable().Where(_ => Singleton<GameUIManager>.Instance.IsButtonPushOk())
            .Subscribe(_ => {
                // Both checks must pass for the screen to open; if either fails, the ended popup
                // is shown.
                if (EventTimeManager.CheckRaidEventTime(key, GameDataManager.EventType.Raid) && EventTimeManager.CheckEventTime(key, GameDataManager.EventType.Raid))
                {
                    var raidObj = UnityEngine.Object.Instantiate(Singleton<MypageMultiObject>.Instance.MypageMultiTop);
                    RectTransform rect = raidObj.GetComponent<RectTransform>();
                    rect.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
                    rect.localPosition = Vector3.zero;
                    rect.localScale = Vector3.one;
                    rect.sizeDelta = Vector2.zero;
                    MypageMultiTopManager ctrl = raidObj.GetComponent<MypageMultiTopManager>();
                    ctrl.Init(key, GameDataManager.EventType.Raid);
                }
                else {
                    Singleton<GameUIManager>.Instance.ctrlPopup.MakeOneButtonPopup("レイドクエスト終了", "レイドクエストは終了しました。");
                }
            }).AddTo(this);

        // HP held by one gauge: gc counts whole gauges, and amari is what fills the slider.
        long hpConst = 100000;
        // remainingHp stays 0 unless raid_instance and parts exist; it is read inside the check below.
        long remainingHp = 0;
        
        if (Singleton<GameDataManager>.Instance.eventData.raidEventData[key].raid_instance != null && Singleton<GameDataManager>.Instance.eventData.raidEventData[key].raid_instance.KeyExists("parts"))
        {            
            // Only part "1" of raid_instance is read.
            remainingHp = ZalviNixExtensions.ToInt64(Singleton<GameDataManager>.Instance.eventData.raidEventData[key].raid_instance["parts"]["1"]["hp"]);
            long damage = System.Convert.ToInt64(Singleton<GameDataManager>.Instance.eventData.raidEventData[key].raid_instance["parts"]["1"]["damage"].ToString());
            //最大Hp - Hp(端末で計算)
            remainingHp -= damage;
        }
        //最大HP - ダメージ
        long beforHp = remainingHp;
        //残りGC = 最大Hpで割る
        long gc = beforHp / hpConst;
        //余ったHPを取得
        long amari = remainingHp % hpConst;

        //0ではないがGC数が少ない場合    帳尻を合わせる為0のところは最大Hp分に変更する
        if(amari == 0 && gc != 0) {
            // Example: 250000 HP gives gc 2 and amari 50000, a half slider. 300000 gives gc 3 and
            // amari 0, which becomes gc 2 with a full slider. 0 HP stays at gc 0 with an empty
            // slider.
            amari = hpConst;
            gc = gc - 1;
        }

        //3桁区切りでテキスト変換
        string gcText = gc.ToString().InsertStrRight(",", 3, ' ');
        GCText.text = gcText;       //GCText
        // Casting both values to float keeps the division fractional: 50000 / 100000 gives 0.5.
        raidHpSlider.value = (float)amari / (float)hpConst;        //raid Hp Slider


        //参加人数があったら表示する
        if (Singleton<GameDataManager>.Instance.eventData.raidEventData[key].raid_instance.KeyExists("join_num"))
        {
            // Without a join_num key, the text keeps whatever it showed before.
            RaidJoinNumText.text = Singleton<GameDataManager>.Instance.eventData.raidEventData[key].raid_instance["join_num"].ToString();     //参加人数
        }

        remainingTime = EventTimeManager.GetRaidRemainingTime(key, GameDataManager.EventType.Raid);     //残り時間取得

        //--------------------------------------------------------------------
        int hour = remainingTime / (60 * 60);
        // Example: 3725 seconds gives hour 1 and "1時間"; 125 gives hour 0, min 2, s 5 and "02:05";
        // 172800 gives hour 48 and "2日".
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


        startTime = Singleton<GameDataManager>.Instance.GetCurrentDateTime();   //開始時の時間を取得
    }

    /// <summary>
    /// 残り時間を減らしてTextを更新していく
    /// </summary>
    void Update()
    {
        if(isEnd) {
            return;
        }

        // Both ends of the span come from GetCurrentDateTime, so the countdown follows that clock,
        // not frame time.
        double span = (Singleton<GameDataManager>.Instance.GetCurrentDateTime() - startTime).TotalSeconds;

        double resultTime = remainingTime - span;

        //残り時間0なら通信し残り時間を更新させる
        if (resultTime <= 0)
        {
            // isEnd is set in the same branch, so the reconnect is requested only once per Init.
            mypageManager.StartConnect((() => { }));
            
            limitOverObj.SetActive(true);
            // Clamped to zero so that the label ends at "00:00" rather than showing negative
            // digits.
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
