/*
 * Runs the mission screen with four tabs: daily, weekly, reward and guild. Each tab is backed by a
 * sub-controller component on the same GameObject. Setup must run first: it caches those
 * components, refreshes end times and badges, opens the requested tab, wires the tab and close
 * buttons, and registers the back key. Switching tabs toggles the panels, destroys the other tabs'
 * lists and rebuilds the chosen one, then records it in nowType so UpdateUI can rebuild the same
 * tab later. Once setup has ended, the badge counts refresh every frame from the shared mission
 * data.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using UnityEngine.UI;
using UniRx;
using UniRx.Triggers;
using System.Linq;
using Guild;

public class MissionUIController : MonoBehaviourCustom {
	private const int MaxListCount = 50;

	/// <summary>
	/// Kept false while Setup runs, so the per-frame badge refresh in Start waits until the
	/// components and panels are ready.
	/// </summary>
	private bool isSetUpEnd;

	public Button closeButton;

	public GameObject dailyObj;

	public GameObject weeklyObj;

	public GameObject rewardObj;

	public GameObject GuildObj;

	public GameObject DailyBalloonObj;

	public Text DailyBalloonText;

	public GameObject WeeklyBalloonObj;

	public Text WeeklyBalloonText;

	public GameObject RewardBalloonObj;

	public Text RewardBalloonText;

	public GameObject GuildBalloonObj;

	public Text GuildBalloonText;

	public GameObject DailyTagOnObj;

	public GameObject WeeklyTagOnObj;

	public GameObject RewardTagOnObj;

	public GameObject GuildTagOnObj;

	public Button DailyTagOffButton;

	public Button WeeklyTagOffButton;

	public Button RewardTagOffButton;

	public Button GuildTagOffButton;

	private int nowPage = 1;

	private int maxPageCount = 1;

	public GameObject GuildBase;

	public GameObject GuildBlackPanel;

	public GameObject GuildLimit;

	public Scrollbar rewardScrollbar;

	public Animator anim;

	private double dailyTime;
    private double weeklyTime;

	private bool isCompView;

	private bool isSetRewarded;

	public MISSION_TYPE nowType = MISSION_TYPE.DAILY;

	private IDisposable rightButtonDis;

	private IDisposable leftButtonDis;

	private DailyMissionUIController ctrlDailyMissionUI;

	private WeeklyMissionUIController ctrlWeeklyMissionUI;

	private RewardMissionUIController ctrlRewardMissionUI;

	private GuildMissionUIController ctrlGuildMissionUI;

	private void Start()
	{
		this.UpdateAsObservable().Where((UniRx.Unit _) => this.isSetUpEnd == true).Subscribe(delegate
		{
			this.CheckBalloon();
		})
			.AddTo(this);
	}

	/// <summary>
	/// Formats a span of seconds as one whole unit, largest first: over a day gives days, under a
	/// minute seconds, under an hour minutes, otherwise hours. For 90061 s, days is 1 and the span
	/// exceeds 86400, so the result is 1 with the day suffix; for 3700 s, hours is 1 and minutes 1,
	/// so the result is 1 with the hour suffix. Exactly 86400 is not greater than a day, so it
	/// reaches the hour branch with hours 0.
	/// </summary>
	private string GetLimitTimeStr(uint timeSpan)
	{
		uint secondsPerDay = 86400u;
		uint secondsPerHour = 3600u;
		uint days = timeSpan / secondsPerDay;
		uint hours = (timeSpan - days * secondsPerDay) / secondsPerHour;
		uint minutes = (timeSpan - (days * secondsPerDay + hours * secondsPerHour)) / 60u;
		uint seconds = timeSpan - (days * secondsPerDay + hours * secondsPerHour + minutes * 60u);
		if (timeSpan > secondsPerDay)
		{
			return days + "日";
		}
		if (timeSpan < 60)
		{
			// timeSpan is unsigned, so this matches only zero.
			if (timeSpan <= 0)
			{
				return "0秒";
			}
			return seconds + "秒";
		}
		if (timeSpan < secondsPerHour)
		{
			return minutes + "分";
		}
		return hours + "時間";
	}

	public void Setup(MISSION_TYPE type)
	{
		isSetUpEnd = false;
		// The guild tab is usable only when guilds are released for the user and the user belongs
		// to a guild (nonzero id); otherwise a blocking panel covers it.
		if (Singleton<GameDataManager>.Instance.userData.isReleaseGuild && Singleton<GameDataManager>.Instance.userGuildData.Data.id != 0L)
		{
			GuildBlackPanel.SetActive(false);
			GuildLimit.SetActive(true);
		}
		else
		{
			GuildBlackPanel.SetActive(true);
			GuildLimit.SetActive(false);
		}
		CtrlCloseButton();
		// Each sub-controller is looked up once and then kept; all four must exist on this
		// GameObject before the Open calls below, which use them.
		ctrlDailyMissionUI = ctrlDailyMissionUI ?? base.gameObject.GetComponent<DailyMissionUIController>();
		ctrlWeeklyMissionUI = ctrlWeeklyMissionUI ?? base.gameObject.GetComponent<WeeklyMissionUIController>();
		ctrlRewardMissionUI = ctrlRewardMissionUI ?? base.gameObject.GetComponent<RewardMissionUIController>();
		ctrlGuildMissionUI = ctrlGuildMissionUI ?? base.gameObject.GetComponent<GuildMissionUIController>();
		ctrlDailyMissionUI.SetEndTime();
		ctrlWeeklyMissionUI.SetEndTime();
		ctrlGuildMissionUI.SetEndTime();
		CheckBalloon();
		Singleton<BackButtonManager>.Instance.SetEvent(this, ClosePopup);
		// An unrecognised type opens no tab, which leaves the panels as they were and nowType
		// unchanged.
		if (type == MISSION_TYPE.DAILY)
		{
			OpenDaily();
		}
		else if (type == MISSION_TYPE.WEEKLY)
		{
			OpenWeekly();
		}
		else if (type == MISSION_TYPE.REWARD)
		{
			OpenReward();
		}
		else if (type == MISSION_TYPE.GUILD)
		{
			OpenGuild();
		}
		CtrlTagButton();
		isSetUpEnd = true;
	}

	/// <summary>
	/// Refreshes end times and rebuilds only the list of the tab held in nowType; the other tabs'
	/// lists stay destroyed.
	/// </summary>
	public void UpdateUI()
	{
		ctrlDailyMissionUI.SetEndTime();
		ctrlWeeklyMissionUI.SetEndTime();
		ctrlGuildMissionUI.SetEndTime();
		if (nowType == MISSION_TYPE.DAILY)
		{
			ctrlDailyMissionUI.Init(this);
		}
		if (nowType == MISSION_TYPE.WEEKLY)
		{
			ctrlWeeklyMissionUI.Init(this);
		}
		if (nowType == MISSION_TYPE.REWARD)
		{
			ctrlRewardMissionUI.Init(this);
		}
		if (nowType == MISSION_TYPE.GUILD)
		{
			ctrlGuildMissionUI.Init(base.GetComponent<GuildMissionUI>());
		}
	}

	public void OpenDaily()
	{
		// Every Open method keeps this order: switch panels, destroy the three other lists, build
		// this one, then record the tab.
		ChangeUIType(MISSION_TYPE.DAILY);
		ctrlRewardMissionUI.DestroyList();
		ctrlWeeklyMissionUI.DestroyList();
		ctrlGuildMissionUI.DestroyList();
		ctrlDailyMissionUI.Init(this);
		nowType = MISSION_TYPE.DAILY;
	}

	public void OpenWeekly()
	{
		ChangeUIType(MISSION_TYPE.WEEKLY);
		ctrlDailyMissionUI.DestroyList();
		ctrlRewardMissionUI.DestroyList();
		ctrlGuildMissionUI.DestroyList();
		ctrlWeeklyMissionUI.Init(this);
		nowType = MISSION_TYPE.WEEKLY;
	}

	public void OpenReward()
	{
		ChangeUIType(MISSION_TYPE.REWARD);
		ctrlDailyMissionUI.DestroyList();
		ctrlWeeklyMissionUI.DestroyList();
		ctrlGuildMissionUI.DestroyList();
		ctrlRewardMissionUI.Init(this);
		nowType = MISSION_TYPE.REWARD;
	}

	public void OpenGuild()
	{
		ChangeUIType(MISSION_TYPE.GUILD);
		ctrlDailyMissionUI.DestroyList();
		ctrlWeeklyMissionUI.DestroyList();
		ctrlRewardMissionUI.DestroyList();
		// The guild list is built from the GuildMissionUI component on this object, not from this
		// controller.
		ctrlGuildMissionUI.Init(base.GetComponent<GuildMissionUI>());
		nowType = MISSION_TYPE.GUILD;
	}

	/// <summary>
	/// Hides every panel, every tab highlight and the guild base first, then shows only the pair
	/// for the given type; the guild base appears only on the guild tab.
	/// </summary>
	private void ChangeUIType(MISSION_TYPE type)
	{
		dailyObj.SetActive(false);
		weeklyObj.SetActive(false);
		rewardObj.SetActive(false);
		GuildObj.SetActive(false);
		DailyTagOnObj.SetActive(false);
		WeeklyTagOnObj.SetActive(false);
		RewardTagOnObj.SetActive(false);
		GuildTagOnObj.SetActive(false);
		GuildBase.SetActive(false);
		if (type == MISSION_TYPE.DAILY)
		{
			dailyObj.SetActive(true);
			DailyTagOnObj.SetActive(true);
		}
		else if (type == MISSION_TYPE.WEEKLY)
		{
			weeklyObj.SetActive(true);
			WeeklyTagOnObj.SetActive(true);
		}
		else if (type == MISSION_TYPE.REWARD)
		{
			rewardObj.SetActive(true);
			RewardTagOnObj.SetActive(true);
		}
		else if (type == MISSION_TYPE.GUILD)
		{
			GuildObj.SetActive(true);
			GuildTagOnObj.SetActive(true);
			GuildBase.SetActive(true);
		}
	}

	public void CheckBalloon()
	{
		// Each badge shows its completed count only when that count is above zero.
		if (Singleton<GameDataManager>.Instance.missionData.dailyCompCount > 0)
		{
			DailyBalloonText.text = Singleton<GameDataManager>.Instance.missionData.dailyCompCount.ToString();
			DailyBalloonObj.SetActive(true);
		}
		else
		{
			DailyBalloonObj.SetActive(false);
		}
		if (Singleton<GameDataManager>.Instance.missionData.weeklyCompCount > 0)
		{
			WeeklyBalloonText.text = Singleton<GameDataManager>.Instance.missionData.weeklyCompCount.ToString();
			WeeklyBalloonObj.SetActive(true);
		}
		else
		{
			WeeklyBalloonObj.SetActive(false);
		}
		if (Singleton<GameDataManager>.Instance.missionData.rewardCompCount > 0)
		{
			RewardBalloonText.text = Singleton<GameDataManager>.Instance.missionData.rewardCompCount.ToString();
			RewardBalloonObj.SetActive(true);
		}
		else
		{
			RewardBalloonObj.SetActive(false);
		}
		// The guild badge also requires guild membership, so it stays hidden for a user without a
		// guild even when the count is positive.
		if (Singleton<GameDataManager>.Instance.userGuildData.Data.id != 0L && Singleton<GameDataManager>.Instance.missionData.guildCompCount > 0)
		{
			GuildBalloonText.text = Singleton<GameDataManager>.Instance.missionData.guildCompCount.ToString();
			GuildBalloonObj.SetActive(true);
		}
		else
		{
			GuildBalloonObj.SetActive(false);
		}
	}

	private void CtrlTagButton()
	{
		// Unlike the close button, the tab buttons stay subscribed for the object's lifetime and
		// open their tab whenever the global button gate allows it.
		DailyTagOffButton.OnClickAsObservable().Where((UniRx.Unit _) => Singleton<GameUIManager>.Instance.IsButtonPushOk()).Subscribe(delegate
		{
			OpenDaily();
		})
			.AddTo(this);
		WeeklyTagOffButton.OnClickAsObservable().Where((UniRx.Unit _) => Singleton<GameUIManager>.Instance.IsButtonPushOk()).Subscribe(delegate
		{
			OpenWeekly();
		})
			.AddTo(this);
		RewardTagOffButton.OnClickAsObservable().Where((UniRx.Unit _) => Singleton<GameUIManager>.Instance.IsButtonPushOk()).Subscribe(delegate
		{
			OpenReward();
		})
			.AddTo(this);
		GuildTagOffButton.OnClickAsObservable().Where((UniRx.Unit _) => Singleton<GameUIManager>.Instance.IsButtonPushOk()).Subscribe(delegate
		{
			OpenGuild();
		})
			.AddTo(this);
	}

	private void CtrlCloseButton()
	{
		// Only the first qualifying click closes the screen; multi-touch and a held Escape are
		// ignored here.
		closeButton.OnClickAsObservable().Where((UniRx.Unit _) => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)).First()
			.Subscribe(delegate
			{
				ClosePopup();
			})
			.AddTo(this);
	}

	public void ClosePopup()
	{
		Singleton<GameUIManager>.Instance.ctrlPopup.DeletePopupAfterAnim(anim, delegate
		{
			// Reward storage is saved only after the close animation ends, just before the object
			// is destroyed.
			if (ctrlRewardMissionUI != null)
			{
				ctrlRewardMissionUI.SaveStorage();
			}
			MonoBehaviourCustom.Destroy(base.gameObject);
		});
	}

	/// <summary>
	/// Linear search by mission id; an empty list gives false.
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
