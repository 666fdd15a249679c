/*
 * Shows the result popup after a mission reward has been received, filling three texts from the
 * mission data and the server's receive text. InitGuild stores the data and the guild list
 * controller, then arms a one-shot click handler and a back-key event. Both handlers branch on the
 * mission type, refresh or open the matching list, and close the popup.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UniRx;

namespace Guild
{
public class GuildMissionGetPopupController : MonoBehaviourCustom
{
    [SerializeField] Text titleText;
    [SerializeField] Text detailText;
    [SerializeField] Text resultText;

    [SerializeField] Button button;

    [SerializeField] Animator anim;

    private MissionUIData data;
    private MissionUIController ctrlUI;
    private EventMissionUIController ctrlEventUI;
    private GuildMissionUIController ctrlGuildUI;

    /// <summary>
    /// Data is stored before the click handler and the back-key event are set up, because both read
    /// data.MissionType when they fire.
    /// </summary>
    public void InitGuild(GuildMissionUIController _ctrlUI, MissionUIData _data, string receiveText)
    {
        data = _data;

        ctrlGuildUI = _ctrlUI;

        titleText.text = data.missionName;
        detailText.text = data.missionDescription;
        resultText.text = receiveText;

        CtrlButton();

        // The back key runs DataUpdate, which takes the same type branch as the button.
        Singleton<BackButtonManager>.Instance.SetEvent(this,
            () =>
            {
                DataUpdate();
            });
    }

    private void CtrlButton()
    {
        // Clicks are ignored during a scene change, during multi-touch, or while Escape is held.
        // First ends the subscription after the first accepted click, and AddTo ties it to this
        // object's lifetime.
        button
            .OnClickAsObservable()
            .Where(_ => !Singleton<GameSceneManager>.Instance.isChanging)
            .Where(_ => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape))
            .First()
            .Subscribe(
                _ =>
                {
                    // SP variants share their base type's branch here. Each branch calls its list
                    // controller only when that reference is set, then closes.
                    if (data.MissionType == (int)MISSION_TYPE.REWARD)
                    {
                        StartCoroutine(SetReward());
                    }
                    else if (data.MissionType == (int)MISSION_TYPE.DAILY ||
                             data.MissionType == (int)MISSION_TYPE.DAILY_SP)
                    {
                        if (ctrlUI != null)
                        {
                            ctrlUI.OpenDaily();
                        }
                        Close();
                    }
                    else if (data.MissionType == (int)MISSION_TYPE.WEEKLY ||
                             data.MissionType == (int)MISSION_TYPE.WEEKLY_SP)
                    {
                        if (ctrlUI != null)
                        {
                            ctrlUI.OpenWeekly();
                        }
                        Close();
                    }
                    else if (data.MissionType == (int)MISSION_TYPE.EVENT)
                    {
                        if (ctrlEventUI != null)
                        {
                            ctrlEventUI.InitList();
                        }
                        Close();
                    }
                    else if (data.MissionType == (int)MISSION_TYPE.GUILD ||
                             data.MissionType == (int)MISSION_TYPE.GUILD_SP)
                    {
                        if (ctrlGuildUI != null)
                        {
                            // Rebuilds the guild list from the GuildMissionUI component on the
                            // controller's own GameObject.
                            ctrlGuildUI.Init(ctrlGuildUI.GetComponent<GuildMissionUI>());
                        }
                        Close();
                    }
                })
            .AddTo(this);
    }

    /// <summary>
    /// Waits one frame between opening the reward list and starting the close.
    /// </summary>
    private IEnumerator SetReward()
    {
        if (ctrlUI != null)
        {
            ctrlUI.OpenReward();
        }
        yield return 0;

        Close();
        yield break;
    }

    /// <summary>
    /// Back-key counterpart of the click handler, registered in InitGuild. It compares only the
    /// base mission types.
    /// </summary>
    private void DataUpdate()
    {
        if (data.MissionType == (int)MISSION_TYPE.REWARD)
        {
            StartCoroutine(SetReward());
        }
        else if (data.MissionType == (int)MISSION_TYPE.DAILY)
        {
            if (ctrlUI != null)
            {
                ctrlUI.OpenDaily();
            }
            Close();
        }
        else if (data.MissionType == (int)MISSION_TYPE.WEEKLY)
        {
            if (ctrlUI != null)
            {
                ctrlUI.OpenWeekly();
            }
            Close();
        }
        else if (data.MissionType == (int)MISSION_TYPE.EVENT)
        {
            if (ctrlEventUI != null)
            {
                ctrlEventUI.InitList();
            }
            Close();
        }
        else if (data.MissionType == (int)MISSION_TYPE.GUILD)
        {
            if (ctrlGuildUI != null)
            {
                ctrlGuildUI.Init(ctrlGuildUI.GetComponent<GuildMissionUI>());
            }
            Close();
        }

        return;
    }


    /// <summary>
    /// The back key stays off from the start of the closing animation until its callback, which
    /// turns it on again and destroys the popup. Without this, a back press during the animation
    /// would run DataUpdate and a second close.
    /// </summary>
    private void Close()
    {
        Singleton<BackButtonManager>.Instance.SetEneble(false);
        Singleton<GameUIManager>.Instance.ctrlPopup.DeletePopupAfterAnim(
            anim,
            () =>
            {
                Singleton<BackButtonManager>.Instance.SetEneble(true);
                Destroy(this.gameObject);
            });
    }
}
}
