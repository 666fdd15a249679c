/*
 * Drives the guild mission window. Setup prepares the tab and close buttons, finds the
 * GuildMissionUIController on the same GameObject, has it fill the list, and registers the back
 * key. It then sets a flag that lets a per-frame update keep the completed-count balloon current.
 * UpdateUI refills the list only while the guild type is selected.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UniRx;
using UniRx.Triggers;

namespace Guild
{
public class GuildMissionUI : MonoBehaviourCustom
{
    private const int MaxListCount = 50;
    private int nowPage = 1;
    private int maxPageCount = 1;

    public Button closeButton;

    public MISSION_TYPE nowType = MISSION_TYPE.GUILD;
    public Button GuildTagOnObj;
    public Button GuildTagOffObj;

    public GameObject GuildBalloonObj;
    public Text GuildBalloonText;

    public Scrollbar scroll_bar;

    public Animator anim;

    /// <summary>
    /// Stays false until Setup finishes, so the per-frame balloon check does not run before setup.
    /// </summary>
    private bool isSetUpEnd = false;
    private bool isCompView = false;
    private bool isSetRewarded = false;

    private IDisposable rightButtonDis;
    private IDisposable leftButtonDis;

    private GuildMissionUIController ctrlGuildMissionUI;

    private void Start()
    {
        // After setup, refreshes the balloon every frame from the shared mission data, so count
        // changes made elsewhere show without another Setup call.
        this.UpdateAsObservable()
            .Where(_ => isSetUpEnd == true)
            .Subscribe(_ =>
            {
                CheckBalloon();
            })
            .AddTo(this);
    }

    /// <summary>
    /// Formats seconds as the single largest unit that fits and drops any remainder: 90061 gives
    /// "1日", 3700 gives "1時間", 125 gives "2分" and 45 gives "45秒". With a uint input, only zero
    /// reaches the "0秒" branch.
    /// </summary>
    private string GetLimitTimeStr(uint timeSpan)
    {
        var DaySpan = 60 * 60 * 24;
        var HourSpan = 60 * 60;

        var days = timeSpan / DaySpan;
        var hours = (timeSpan - (days * DaySpan)) / HourSpan;
        var minute = (timeSpan - (days * DaySpan) - (hours * HourSpan)) / 60;
        var sec = timeSpan - (days * DaySpan) - (hours * HourSpan) - (minute * 60);

        if (timeSpan > DaySpan)
        {
            return days.ToString() + "日";
        }
        else if (timeSpan < 60)
        {
            if (timeSpan <= 0)
            {
                return "0秒";
            }
            return sec.ToString() + "秒";
        }
        else if (timeSpan < HourSpan)
        {
            return minute.ToString() + "分";
        }
        else
        {
            return hours.ToString() + "時間";
        }
    }

    public void Setup()
    {
        // Cleared first so the per-frame balloon check pauses while the window is rebuilt.
        isSetUpEnd = false;
        if (Singleton<GameSceneManager>.Instance.nowSceneName == SCENE_NAME.Guild)
        {
            // In the Guild scene, both tab buttons are made non-interactable.
            if (GuildTagOnObj != null)
            {
                GuildTagOnObj.interactable = false;
            }
            if (GuildTagOffObj != null)
            {
                GuildTagOffObj.interactable = false;
            }
        }
        CtrlCloseButton();

        // The controller is looked up once and reused on later Setup or UpdateUI calls.
        ctrlGuildMissionUI = ctrlGuildMissionUI ?? this.gameObject.GetComponent<GuildMissionUIController>();

        CheckBalloon();

        ctrlGuildMissionUI.Init(this);

        Singleton<BackButtonManager>.Instance.SetEvent(this,
            () =>
            {
                ClosePopup();
            });

        isSetUpEnd = true;
    }

    public void UpdateUI()
    {
        if (nowType == MISSION_TYPE.GUILD)
        {
            ctrlGuildMissionUI = ctrlGuildMissionUI ?? this.gameObject.GetComponent<GuildMissionUIController>();

            ctrlGuildMissionUI.Init(this);
        }
    }

    public void CheckBalloon()
    {
        // Shows the guild completed count when it is above zero, and hides the balloon otherwise.
        if (Singleton<GameDataManager>.Instance.missionData.guildCompCount > 0)
        {
            GuildBalloonText.text = Singleton<GameDataManager>.Instance.missionData.guildCompCount.ToString();
            GuildBalloonObj.SetActive(true);
        }
        else
        {
            GuildBalloonObj.SetActive(false);
        }
    }

    /// <summary>
    /// 閉じるボタンを追加
    /// </summary>
    private void CtrlCloseButton()
    {
        // Only the first accepted click closes the window; multi-touch clicks and clicks while
        // Escape is held are ignored.
        closeButton
            .OnClickAsObservable()
            .Where(_ => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape))
            .First()
            .Subscribe(
                _ =>
                {
                    ClosePopup();
                })
            .AddTo(this);
    }

    public void ClosePopup()
    {
        // Back key off during the closing animation, then on again when the callback destroys the
        // window.
        Singleton<BackButtonManager>.Instance.SetEneble(false);
        Singleton<GameUIManager>.Instance.ctrlPopup.DeletePopupAfterAnim(
            anim,
            () =>
            {
                Singleton<BackButtonManager>.Instance.SetEneble(true);
                Destroy(this.gameObject);
            });
    }

    /// <summary>
    /// Linear search by mission id; returns false for an empty list.
    /// </summary>
    private bool IsHaveList(int id, List<MissionUIData> list)
    {
        for (int i = 0; i < list.Count; i++)
        {
            if (list[i].id == id)
            {
                return true;
            }
        }
        return false;
    }
}
}
