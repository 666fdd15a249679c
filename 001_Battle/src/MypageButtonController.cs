/*
 * Drives the buttons on the my-page screen: it decides which event, gacha and feature buttons are
 * visible, wires their clicks through UniRx, and runs the one-time job-craft unlock sequence. Init
 * caches the managers and calls InitObj, which clears the earlier gift, mission and job-craft
 * subscriptions and works out the button layout again from server config, user data and event
 * data. Four event checks run in a fixed order, and each later one can override the visibility and
 * buttonType set by an earlier one. Update watches the shown herald event and asks MypageManager
 * to reconnect once that event's time window closes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UniRx;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class MypageButtonController : MonoBehaviour
{
	/// <summary>
	/// Which kind of button Update watches: only MiniTwitter and Twitter make Update check whether
	/// the herald time for shownTwitterEventId has ended.
	/// </summary>
	private enum ButtonType
	{
		Normal,
		MiniTwitter,
		Twitter
	}

	private delegate void InitButtonDel(Button button);

	[SerializeField]
	private Button giftButton;

	[SerializeField]
	private Button missionButton;

	[SerializeField]
	private Button jobcraftButton;

	[SerializeField]
	private GameObject smileBoxButton;

	[SerializeField]
	private GameObject closeJobcraftButton;

	[SerializeField]
	private GameObject jobcraftOpenParticle;

	/// <summary>
	/// Each image gets a sprite from MemoryCleanManager's list chosen by its index in Awake, plus
	/// its own material.
	/// </summary>
	public List<Image> PipiImageList = new List<Image>();

	[SerializeField]
	private Button recButton;

	[SerializeField]
	private Button appointButton;

	[SerializeField]
	private Button recordingButton;

	[SerializeField]
	private GameObject widgetButton;

	[SerializeField]
	private GameObject twitterButton;

	[SerializeField]
	private GameObject miniRaidButton;

	[SerializeField]
	private GameObject raidButton;

	[SerializeField]
	private GameObject StepGachaButton;

	[SerializeField]
	private Button NoahTestBtn;

	[SerializeField]
	private GameObject NohTestBtnObj;

	private MypagePopupController ctrlPopup;

	private MypageManager mypageManager;

	private GameDataManager gameDataManager;

	private GameSceneManager gameSceneManager;

	private GameUIManager gameUIManager;

	private HeaderChatController ctrlHeaderChat;

	private HeaderController ctrlHeader;

	/// <summary>
	/// Stays false while Init runs, so Update does nothing until every reference is cached and the
	/// layout is built.
	/// </summary>
	private bool isInitEnd;

	private int nowEventId = -1;

	/// <summary>
	/// The event whose herald button is shown, or -1; Update compares it against
	/// EventTimeManager.IsTwitterOnTime.
	/// </summary>
	private int shownTwitterEventId = -1;

	private ButtonType buttonType;

	/// <summary>
	/// Set when Update starts a reconnect and cleared by the StartConnect callback, so a closed
	/// time window triggers only one reconnect.
	/// </summary>
	private bool isRefreshEnd;

	/// <summary>
	/// Pending herald-click state: the twitter click handler sets isRaidTwitter, nowEventId,
	/// TwitterTimeIndex and twitterRaidFlg, and HeraldButtonAction reads them and then clears
	/// isRaidTwitter.
	/// </summary>
	private bool isRaidTwitter;

	private int TwitterTimeIndex = -1;

	private int twitterRaidFlg;

	/// <summary>
	/// The one live click subscription on twitterButton; each herald setup disposes the previous
	/// one, so only the last event's handler responds.
	/// </summary>
	private IDisposable twitterDis;

	/// <summary>
	/// Holds the gift, mission and job-craft click subscriptions; InitObj clears it so that running
	/// Init again does not stack a second handler on those buttons.
	/// </summary>
	private CompositeDisposable buttonDis = new CompositeDisposable();

	private IDisposable widgetDis;

	private void Awake()
	{
		// The sprite index depends on the position in the list. For example, positions 1 and 7
		// both get sprite 2 and positions 4 and 9 both get sprite 1, while positions from 16 up
		// get no sprite but still get a material.
		for (int i = 0; i < PipiImageList.Count; i++)
		{
			if (i == 0)
			{
				PipiImageList[i].sprite = SingletonMonoBehaviour<MemoryCleanManager>.Instance.PipiPartsSpriteList[0];
			}
			else if (i == 1 || i == 7)
			{
				PipiImageList[i].sprite = SingletonMonoBehaviour<MemoryCleanManager>.Instance.PipiPartsSpriteList[2];
			}
			else if (i == 2)
			{
				PipiImageList[i].sprite = SingletonMonoBehaviour<MemoryCleanManager>.Instance.PipiPartsSpriteList[13];
			}
			else if (i == 3)
			{
				PipiImageList[i].sprite = SingletonMonoBehaviour<MemoryCleanManager>.Instance.PipiPartsSpriteList[12];
			}
			else if (i == 4 || i == 9)
			{
				PipiImageList[i].sprite = SingletonMonoBehaviour<MemoryCleanManager>.Instance.PipiPartsSpriteList[1];
			}
			else if (i == 5)
			{
				PipiImageList[i].sprite = SingletonMonoBehaviour<MemoryCleanManager>.Instance.PipiPartsSpriteList[11];
			}
			else if (i == 6)
			{
				PipiImageList[i].sprite = SingletonMonoBehaviour<MemoryCleanManager>.Instance.PipiPartsSpriteList[10];
			}
			else if (i == 8)
			{
				PipiImageList[i].sprite = SingletonMonoBehaviour<MemoryCleanManager>.Instance.PipiPartsSpriteList[9];
			}
			else if (i == 10)
			{
				PipiImageList[i].sprite = SingletonMonoBehaviour<MemoryCleanManager>.Instance.PipiPartsSpriteList[8];
			}
			else if (i == 11)
			{
				PipiImageList[i].sprite = SingletonMonoBehaviour<MemoryCleanManager>.Instance.PipiPartsSpriteList[7];
			}
			else if (i == 12)
			{
				PipiImageList[i].sprite = SingletonMonoBehaviour<MemoryCleanManager>.Instance.PipiPartsSpriteList[3];
			}
			else if (i == 13)
			{
				PipiImageList[i].sprite = SingletonMonoBehaviour<MemoryCleanManager>.Instance.PipiPartsSpriteList[4];
			}
			else if (i == 14)
			{
				PipiImageList[i].sprite = SingletonMonoBehaviour<MemoryCleanManager>.Instance.PipiPartsSpriteList[5];
			}
			else if (i == 15)
			{
				PipiImageList[i].sprite = SingletonMonoBehaviour<MemoryCleanManager>.Instance.PipiPartsSpriteList[6];
			}
			// A new Material per image, so setting the main and alpha textures on one image does
			// not change the shared PipiMat asset.
			PipiImageList[i].material = new Material(SingletonMonoBehaviour<MemoryCleanManager>.Instance.PipiMat);
			PipiImageList[i].material.SetTexture("_MainTex", SingletonMonoBehaviour<MemoryCleanManager>.Instance.PipiTex);
			PipiImageList[i].material.SetTexture("_AlphaTex", SingletonMonoBehaviour<MemoryCleanManager>.Instance.PipiTexA);
		}
	}

	public void Init()
	{
		isInitEnd = false;
		// The ?? operators resolve each reference only on the first Init and reuse the cached one
		// after that.
		mypageManager = mypageManager ?? SingletonMonoBehaviour<MypageObject>.Instance.gameObject.GetComponent<MypageManager>();
		gameDataManager = gameDataManager ?? Singleton<GameDataManager>.Instance;
		gameSceneManager = gameSceneManager ?? Singleton<GameSceneManager>.Instance;
		gameUIManager = gameUIManager ?? Singleton<GameUIManager>.Instance;
		ctrlHeaderChat = ctrlHeaderChat ?? SingletonMonoBehaviour<HeaderChatController>.Instance;
		ctrlHeader = ctrlHeader ?? SingletonMonoBehaviour<HeaderController>.Instance;
		// Smile-box visibility follows the server flag; CheckSmileBox uses the same flag to decide
		// whether to initialise it.
		if (Singleton<Config>.Instance.serverConfig.smile_box_flag == 0)
		{
			smileBoxButton.SetActive(false);
		}
		else
		{
			smileBoxButton.SetActive(true);
		}
		if (Singleton<Config>.Instance.isNoahTest && NoahUnity.Noah.Instance.GetNoahID() != null)
		{
			NohTestBtnObj.SetActive(true);
			NoahTestBtn.OnClickAsObservable().Subscribe(delegate
			{
				NoahUnity.Noah.Instance.Offer(Singleton<UserDataController>.Instance.Id.ToString());
			}).AddTo(this);
		}
		ctrlPopup = SingletonMonoBehaviour<MypageObject>.Instance.gameObject.GetComponent<MypagePopupController>();
		InitObj();
		isInitEnd = true;
	}

	private void InitObj()
	{
		// When the rec button is hidden, the four event buttons move to x = -320, keeping their y.
		if (!recButton.IsActive())
		{
			Vector2 stepGachaPos = StepGachaButton.GetComponent<RectTransform>().anchoredPosition;
			Vector2 raidPos = raidButton.GetComponent<RectTransform>().anchoredPosition;
			Vector2 miniRaidPos = miniRaidButton.GetComponent<RectTransform>().anchoredPosition;
			Vector2 twitterPos = twitterButton.GetComponent<RectTransform>().anchoredPosition;
			stepGachaPos.x = -320f;
			raidPos.x = -320f;
			miniRaidPos.x = -320f;
			twitterPos.x = -320f;
			StepGachaButton.GetComponent<RectTransform>().anchoredPosition = stepGachaPos;
			raidButton.GetComponent<RectTransform>().anchoredPosition = raidPos;
			miniRaidButton.GetComponent<RectTransform>().anchoredPosition = miniRaidPos;
			twitterButton.GetComponent<RectTransform>().anchoredPosition = twitterPos;
		}
		// Disposes the earlier gift, mission and job-craft subscriptions before InitButton adds
		// them again.
		buttonDis.Clear();
		InitButton(giftButton, CtrlGiftButton);
		InitButton(missionButton, CtrlMissionButton);
		InitButton(jobcraftButton, CheckJobcraftButton);
		CheckSmileBox();
		// Hides every event button and resets buttonType first, so only the checks below can show
		// one again.
		miniRaidButton.SetActive(false);
		raidButton.SetActive(false);
		twitterButton.SetActive(false);
		StepGachaButton.SetActive(false);
		shownTwitterEventId = -1;
		bool isMiniTwitterShown = false;
		bool isMiniRaidShown = false;
		bool isTwitterShown = false;
		bool isRaidShown = false;
		buttonType = ButtonType.Normal;
		// Event buttons are considered only when the user's multi rank reaches the server's
		// EventMRLimit.
		if (Singleton<UserDataController>.Instance.MultiRankId >= Singleton<Config>.Instance.serverConfig.EventMRLimit)
		{
			// The order matters: later checks override earlier ones. With a small-raid herald and
			// an active raid, for example, buttonType goes MiniTwitter, then Twitter if a raid
			// herald exists, then Normal with only raidButton visible once CtrlReidButton finds
			// the active raid.
			isMiniTwitterShown = CtrlMiniTwitterButton();
			isMiniRaidShown = CtrlMiniRaidButton();
			isTwitterShown = CtrlTwitterButton();
			isRaidShown = CtrlReidButton();
		}
		// The step-up gacha button takes the slot only when no event check showed anything.
		if (!isMiniTwitterShown && !isMiniRaidShown && !isTwitterShown && !isRaidShown)
		{
			CheckStepupGacha();
		}
		CtrlWidgetButton();
	}

	/// <summary>
	/// Turning buttons off also marks the smile-box controller as not interactable and greys it;
	/// turning them on sets only the Button's interactable and leaves that flag and colour as they
	/// are.
	/// </summary>
	public void SetButtonInteractable(bool isOn)
	{
		recButton.interactable = isOn;
		giftButton.interactable = isOn;
		missionButton.interactable = isOn;
		jobcraftButton.interactable = isOn;
		smileBoxButton.GetComponentInChildren<Button>().interactable = isOn;
		if (!isOn)
		{
			smileBoxButton.GetComponent<SmileBoxButtonController>().isBtnInteract = false;
			smileBoxButton.GetComponent<SmileBoxButtonController>().SetBtnColor(new Color(0.5f, 0.5f, 0.5f, 1f));
		}
		miniRaidButton.GetComponent<Button>().interactable = isOn;
		twitterButton.GetComponent<Button>().interactable = isOn;
		raidButton.GetComponent<Button>().interactable = isOn;
		StepGachaButton.GetComponent<Button>().interactable = isOn;
	}

	private void InitButton(Button button, InitButtonDel _action)
	{
		_action(button);
	}

	private void CtrlStoryButton(Button button)
	{
		// Where drops clicks that gameUIManager rejects, First completes after one accepted click,
		// and Repeat subscribes again, so every accepted click runs the handler once.
		button.OnClickAsObservable().Where((Unit _) => gameUIManager.IsButtonPushOk()).First()
			.Repeat()
			.Subscribe(delegate
			{
				// The new-story flag is set before the scene change so the Solo scene can read it.
				gameSceneManager.IsNewStoryFlg = true;
				gameSceneManager.ChangeScene(SCENE_NAME.Solo);
			})
			.AddTo(base.gameObject);
	}

	private void CtrlMultiButton(Button button)
	{
		button.OnClickAsObservable().Where((Unit _) => gameUIManager.IsButtonPushOk()).First()
			.Repeat()
			.Subscribe(delegate
			{
				gameSceneManager.ChangeScene(SCENE_NAME.MultiLoby);
			})
			.AddTo(base.gameObject);
	}

	public void CtrlGiftButton(Button button)
	{
		// Added to buttonDis as well as the GameObject, so InitObj can dispose it without
		// destroying the object.
		button.OnClickAsObservable().Where((Unit _) => gameUIManager.IsButtonPushOk()).First()
			.Repeat()
			.Subscribe(delegate
			{
				ctrlPopup.MakeGiftPopup();
			})
			.AddTo(buttonDis)
			.AddTo(base.gameObject);
	}

	public void CtrlInfoButton(Button button)
	{
		button.OnClickAsObservable().Where((Unit _) => gameUIManager.IsButtonPushOk()).First()
			.Repeat()
			.Subscribe(delegate
			{
				ctrlPopup.MakeInfoPopup(gameDataManager.InfoURL, null);
			})
			.AddTo(base.gameObject);
	}

	public void CtrlMissionButton(Button button)
	{
		button.OnClickAsObservable().Where((Unit _) => gameUIManager.IsButtonPushOk()).First()
			.Repeat()
			.Subscribe(delegate
			{
				ctrlPopup.MakeMissionPopup();
			})
			.AddTo(buttonDis)
			.AddTo(base.gameObject);
	}

	/// <summary>
	/// Three outcomes: job craft not open shows the closed placeholder with no click handler; open
	/// with no open flag and no gacha movie ids plays the unlock sequence, which wires the click at
	/// its end; in every other case the button is shown and wired at once.
	/// </summary>
	public void CheckJobcraftButton(Button button)
	{
		bool isJobcraftOpen = Singleton<UserDataController>.Instance.isJobcraftOpen;
		if (!isJobcraftOpen)
		{
			button.interactable = false;
			button.gameObject.SetActive(false);
			closeJobcraftButton.SetActive(true);
			return;
		}
		JobcraftFlgData.OpenFlgType openFlgType = gameDataManager.jobcraftData.GetOpenFlgType();
		if (openFlgType == JobcraftFlgData.OpenFlgType.NoFlg && Singleton<GameDataManager>.Instance.userMovieData.GachaMovieIds.Count == 0)
		{
			button.gameObject.SetActive(false);
			closeJobcraftButton.SetActive(true);
			StartCoroutine(JobButtonProduct(button));
		}
		else
		{
			button.gameObject.SetActive(true);
			closeJobcraftButton.SetActive(false);
			CtrlJobcraftButton(button);
		}
	}

	/// <summary>
	/// One-time unlock sequence. isJobcraftOpenProduct pauses Update and IsTutoProduct marks a
	/// tutorial as running until the end, where SetProductFlg records the sequence as played.
	/// </summary>
	public IEnumerator JobButtonProduct(Button button)
	{
		SingletonMonoBehaviour<MypageData>.Instance.isJobcraftOpenProduct = true;
		gameUIManager.IsTutoProduct = true;
		// Waits one frame at a time until MypageData reports the info step finished, so the
		// sequence does not overlap it.
		while (!SingletonMonoBehaviour<MypageData>.Instance.isInfoEnd)
		{
			yield return 0;
		}
		// Input is blocked through the event system, the UI flag and the header and chat buttons
		// while the focus and particle animation play.
		Singleton<GameSceneManager>.Instance.SetEventSystemEneble(false);
		gameUIManager.IsButtonOn = false;
		ctrlHeader.ButtonOnOff(false);
		ctrlHeaderChat.ButtonOnOff(false);
		gameUIManager.ctrlPopup.MakeTutoFocus(TutorialFocusController.TYPE.Jobcraft);
		yield return new WaitForSeconds(1f);
		button.gameObject.SetActive(true);
		closeJobcraftButton.SetActive(false);
		Singleton<CriSoundManager>.Instance.PlaySystemSE(CriSoundModel.SystemSE.JobMapUnlock);
		jobcraftOpenParticle.SetActive(true);
		Animation anim = jobcraftOpenParticle.GetComponent<Animation>();
		while (anim.isPlaying)
		{
			yield return 0;
		}
		yield return new WaitForSeconds(1f);
		gameUIManager.ctrlPopup.DeleteTutoFocus();
		gameUIManager.IsButtonOn = false;
		gameUIManager.ctrlPopup.MakeTutoAlert("ジョブクラフトが開放されました");
		// First waits for any held press to be released, then for a new press, so the press that
		// was already down cannot dismiss the alert at once.
		while (Input.GetMouseButton(0))
		{
			yield return 0;
		}
		while (!Input.GetMouseButtonDown(0))
		{
			yield return 0;
		}
		gameUIManager.ctrlPopup.DeleteTutoAlert();
		yield return new WaitForSeconds(0.3f);
		Singleton<GameSceneManager>.Instance.SetEventSystemEneble(true);
		// After the event system is enabled again, waits until EventSystem.current exists plus one
		// more frame before turning the header, footer and chat buttons back on.
		while (EventSystem.current == null)
		{
			yield return 0;
		}
		yield return 0;
		ctrlHeader.ButtonOnOff(true);
		SingletonMonoBehaviour<FooderController>.Instance.SetButtonInteractable(true);
		ctrlHeaderChat.ButtonOnOff(true);
		// Global button input comes back only if the footer is not running its own sequence.
		if (!SingletonMonoBehaviour<FooderController>.Instance.isProducting)
		{
			gameUIManager.IsButtonOn = true;
		}
		CtrlJobcraftButton(button);
		gameUIManager.IsTutoProduct = false;
		SingletonMonoBehaviour<MypageData>.Instance.isJobcraftOpenProduct = false;
		gameDataManager.jobcraftData.SetProductFlg();
	}

	public void CtrlJobcraftButton(Button button)
	{
		button.OnClickAsObservable().Where((Unit _) => gameUIManager.IsButtonPushOk()).First()
			.Repeat()
			.Subscribe(delegate
			{
				gameSceneManager.ChangeScene(SCENE_NAME.JobCraft);
			})
			.AddTo(buttonDis)
			.AddTo(base.gameObject);
	}

	private void CheckSmileBox()
	{
		if (Singleton<Config>.Instance.serverConfig.smile_box_flag != 0)
		{
			smileBoxButton.GetComponent<SmileBoxButtonController>().Init();
		}
	}

	private void Update()
	{
		// Skipped during the job-craft unlock sequence and before Init finishes.
		if (SingletonMonoBehaviour<MypageData>.Instance.isJobcraftOpenProduct || !isInitEnd)
		{
			return;
		}
		if (buttonType == ButtonType.MiniTwitter)
		{
			// When the herald window for the shown event closes, buttonType goes to Normal and a
			// reconnect starts; isRefreshEnd blocks repeats until the callback runs. The Twitter
			// branch below does the same.
			if (!isRefreshEnd && shownTwitterEventId != -1 && !EventTimeManager.IsTwitterOnTime(shownTwitterEventId) && mypageManager != null)
			{
				isRefreshEnd = true;
				buttonType = ButtonType.Normal;
				mypageManager.StartConnect(delegate
				{
					isRefreshEnd = false;
				}, false);
			}
		}
		else if (buttonType == ButtonType.Twitter && !isRefreshEnd && shownTwitterEventId != -1 && !EventTimeManager.IsTwitterOnTime(shownTwitterEventId) && mypageManager != null)
		{
			isRefreshEnd = true;
			buttonType = ButtonType.Normal;
			mypageManager.StartConnect(delegate
			{
				isRefreshEnd = false;
			}, false);
		}
	}

	/// <summary>
	/// Shows the herald button for the first event in indicateData whose herald type is SmallRaid.
	/// It returns true if one was found and false if none was found or multi play is locked.
	/// </summary>
	private bool CtrlMiniTwitterButton()
	{
		// Clears any pending herald action before deciding again.
		isRaidTwitter = false;
		nowEventId = -1;
		TwitterTimeIndex = -1;
		if (!Singleton<Config>.Instance.serverConfig.unlockMultiFlg || !Singleton<UserDataController>.Instance.isMultiOpening)
		{
			return false;
		}
		bool result = false;
		Dictionary<int, IndicateData> indicateData = gameDataManager.eventData.indicateData;
		foreach (int key in indicateData.Keys)
		{
			GameDataManager.EventType haraldEventType = EventTimeManager.GetHaraldEventType(key);
			if (haraldEventType != GameDataManager.EventType.SmallRaid)
			{
				continue;
			}
			if (twitterDis != null)
			{
				twitterDis.Dispose();
			}
			twitterDis = null;
			shownTwitterEventId = key;
			buttonType = ButtonType.MiniTwitter;
			miniRaidButton.SetActive(false);
			raidButton.SetActive(false);
			twitterButton.SetActive(true);
			twitterDis = twitterButton.GetComponent<Button>().OnClickAsObservable().Where((Unit _) => gameUIManager.IsButtonPushOk()).Subscribe(delegate
			{
				// If the small raid itself is now inside both its raid and event time, the click
				// swaps the herald button for the mini-raid button. Otherwise it stores the event,
				// time index and flag 0 for HeraldButtonAction.
				if (EventTimeManager.CheckRaidEventTime(key, GameDataManager.EventType.SmallRaid) && EventTimeManager.CheckEventTime(key, GameDataManager.EventType.SmallRaid))
				{
					twitterButton.SetActive(false);
					CtrlMiniRaidButton();
				}
				else
				{
					isRaidTwitter = true;
					nowEventId = key;
					TwitterTimeIndex = EventTimeManager.GetTimeIndex(key);
					twitterRaidFlg = 0;
					HeraldButtonAction();
				}
			}).AddTo(this);
			result = true;
			break;
		}
		return result;
	}

	/// <summary>
	/// Same as CtrlMiniTwitterButton but for Raid-type heralds, and it stores flag 1 on click
	/// instead of 0.
	/// </summary>
	private bool CtrlTwitterButton()
	{
		isRaidTwitter = false;
		nowEventId = -1;
		TwitterTimeIndex = -1;
		if (!Singleton<Config>.Instance.serverConfig.unlockMultiFlg || !Singleton<UserDataController>.Instance.isMultiOpening)
		{
			return false;
		}
		bool result = false;
		Dictionary<int, IndicateData> indicateData = gameDataManager.eventData.indicateData;
		foreach (int key in indicateData.Keys)
		{
			GameDataManager.EventType haraldEventType = EventTimeManager.GetHaraldEventType(key);
			if (haraldEventType != GameDataManager.EventType.Raid)
			{
				continue;
			}
			if (twitterDis != null)
			{
				twitterDis.Dispose();
			}
			twitterDis = null;
			shownTwitterEventId = key;
			buttonType = ButtonType.Twitter;
			miniRaidButton.SetActive(false);
			raidButton.SetActive(false);
			twitterButton.SetActive(true);
			twitterDis = twitterButton.GetComponent<Button>().OnClickAsObservable().Where((Unit _) => gameUIManager.IsButtonPushOk()).Subscribe(delegate
			{
				if (EventTimeManager.CheckRaidEventTime(key, GameDataManager.EventType.Raid) && EventTimeManager.CheckEventTime(key, GameDataManager.EventType.Raid))
				{
					twitterButton.SetActive(false);
					CtrlReidButton();
				}
				else
				{
					isRaidTwitter = true;
					nowEventId = key;
					TwitterTimeIndex = EventTimeManager.GetTimeIndex(key);
					twitterRaidFlg = 1;
					HeraldButtonAction();
				}
			}).AddTo(this);
			result = true;
			break;
		}
		return result;
	}

	/// <summary>
	/// Shows the mini-raid button for the first collect event, in dictionary order, whose
	/// event_type is SmallRaid and which is inside both time checks. That button's controller gets
	/// the event id.
	/// </summary>
	private bool CtrlMiniRaidButton()
	{
		if (!Singleton<Config>.Instance.serverConfig.unlockMultiFlg || !Singleton<UserDataController>.Instance.isMultiOpening)
		{
			return false;
		}
		bool result = false;
		Dictionary<int, CollectEventData> collectEventData = gameDataManager.eventData.collectEventData;
		foreach (int key in collectEventData.Keys)
		{
			if (collectEventData[key].event_type == (int)GameDataManager.EventType.SmallRaid && EventTimeManager.CheckRaidEventTime(key, GameDataManager.EventType.SmallRaid) && EventTimeManager.CheckEventTime(key, GameDataManager.EventType.SmallRaid))
			{
				buttonType = ButtonType.Normal;
				twitterButton.SetActive(false);
				miniRaidButton.SetActive(true);
				raidButton.SetActive(false);
				miniRaidButton.GetComponent<MiniRaidButtonController>().Init(key);
				result = true;
				break;
			}
		}
		return result;
	}

	/// <summary>
	/// Shows the raid button for the first raid event, in dictionary order, that is inside both
	/// time checks, and hides the herald and mini-raid buttons.
	/// </summary>
	private bool CtrlReidButton()
	{
		if (!Singleton<Config>.Instance.serverConfig.unlockMultiFlg || !Singleton<UserDataController>.Instance.isMultiOpening)
		{
			return false;
		}
		bool result = false;
		Dictionary<int, RaidEventData> raidEventData = gameDataManager.eventData.raidEventData;
		foreach (int key in raidEventData.Keys)
		{
			if (EventTimeManager.CheckRaidEventTime(key, GameDataManager.EventType.Raid) && EventTimeManager.CheckEventTime(key, GameDataManager.EventType.Raid))
			{
				buttonType = ButtonType.Normal;
				miniRaidButton.SetActive(false);
				twitterButton.SetActive(false);
				raidButton.SetActive(true);
				raidButton.GetComponent<RaidButtonController>().Init(key);
				result = true;
				break;
			}
		}
		return result;
	}

	private void CheckStepupGacha()
	{
		// Shown only when MypageData returns gacha data; otherwise the button stays hidden from
		// InitObj.
		MypageData.GachaData gachaData = SingletonMonoBehaviour<MypageData>.Instance.HaveStepGacha();
		if (gachaData != null)
		{
			StepGachaButton.SetActive(true);
			StepGachaButton.GetComponent<StepGachaButtonController>().Init(gachaData);
		}
	}

	public void CtrlRecButton()
	{
		// Apple builds hide the button; other builds subscribe to its filtered clicks.
		if (Singleton<Config>.Instance.IsAppleAPP)
		{
			recButton.gameObject.SetActive(false);
		}
		else
		{
			recButton.OnClickAsObservable().Where((Unit _) => gameUIManager.IsButtonPushOk()).Subscribe(delegate
			{
			})
				.AddTo(this);
		}
	}

	public void CtrlRecodingButton()
	{
		if (Singleton<Config>.Instance.IsAppleAPP)
		{
			recordingButton.gameObject.SetActive(false);
		}
		else
		{
			recordingButton.OnClickAsObservable().Where((Unit _) => gameUIManager.IsButtonPushOk()).Subscribe(delegate
			{
			})
				.AddTo(this);
		}
	}

	public void CtrlAppointButton()
	{
		if (Singleton<Config>.Instance.IsAppleAPP)
		{
			appointButton.gameObject.SetActive(false);
		}
		else
		{
			appointButton.OnClickAsObservable().Where((Unit _) => gameUIManager.IsButtonPushOk()).Subscribe(delegate
			{
			})
				.AddTo(this);
		}
	}

	/// <summary>
	/// Visibility follows the server widgetFlg. Disposing widgetDis first keeps one subscription at
	/// most across repeated calls.
	/// </summary>
	public void CtrlWidgetButton()
	{
		bool widgetFlg = Singleton<Config>.Instance.serverConfig.widgetFlg;
		widgetButton.SetActive(widgetFlg);
		if (widgetDis != null)
		{
			widgetDis.Dispose();
		}
		widgetDis = null;
		if (widgetFlg)
		{
			widgetDis = widgetButton.GetComponent<Button>().OnClickAsObservable().Where((Unit _) => gameUIManager.IsButtonPushOk())
				.First()
				.Repeat()
				.Subscribe(delegate
				{
					// Passes the user id as a string, the landscape orientation and WidgetCallBack
					// to the Noah widget call.
					NoahUnity.Noah.Instance.Widget(Singleton<UserDataController>.Instance.Id.ToString(), NoahUnity.Noah.Orientation.LANDSCAPE, WidgetCallBack);
				})
				.AddTo(base.gameObject);
		}
	}

	private void WidgetCallBack(Hashtable hashTable)
	{
		if (hashTable != null)
		{
			// The result entry is converted to a string and parsed as an int before being mapped
			// to a ResultState.
			string s = hashTable["result"].ToString();
			switch (NoahUnity.Noah.ConvertResultState(int.Parse(s)))
			{
			case NoahUnity.Noah.ResultState.INTERNAL_ERROR:
				break;
			case NoahUnity.Noah.ResultState.NETWORK_ERROR:
				break;
			case NoahUnity.Noah.ResultState.QUIT_WIDGET_PAGE:
				break;
			}
		}
	}

	private void OnApplicationPause(bool pauseStatus)
	{
	}

	/// <summary>
	/// Checks run in this order: herald time over shows a popup that returns to the Mypage scene; a
	/// recovery already recorded for this time index with the same raid flag shows a notice; full
	/// stamina shows a notice; only in the remaining case does the server request start.
	/// </summary>
	private void HeraldButtonAction()
	{
		if (isRaidTwitter)
		{
			if (!EventTimeManager.IsTwitterOnTime(nowEventId))
			{
				gameUIManager.ctrlPopup.MakeOneButtonPopup("予兆時間外", "予兆の時間が過ぎています。", delegate
				{
					Singleton<GameSceneManager>.Instance.ChangeScene(SCENE_NAME.Mypage);
				});
			}
			else if (gameDataManager.userRaidTwitterData.Data.ContainsKey(TwitterTimeIndex) && gameDataManager.userRaidTwitterData.Data[TwitterTimeIndex].raidFlg == twitterRaidFlg)
			{
				gameUIManager.ctrlPopup.MakeOneButtonPopup("スタミナ回復済み", "今回の予兆では\nすでにスタミナ回復をしています。");
			}
			else if (Singleton<UserDataController>.Instance.Stamina >= Singleton<UserDataController>.Instance.StaminaMax)
			{
				gameUIManager.ctrlPopup.MakeOneButtonPopup("スタミナ最大", "スタミナが最大です。\nスタミナが減った状態でツイートすると\nスタミナを回復できます。");
			}
			else
			{
				StartCoroutine(RaidTwitterConnect(nowEventId, TwitterTimeIndex, twitterRaidFlg));
			}
			// Cleared after each call, so one click triggers at most one action.
			isRaidTwitter = false;
		}
	}

	/// <summary>
	/// Disables the back button and shows a loading window for the whole request, and restores both
	/// at the end whether or not the request failed.
	/// </summary>
	private IEnumerator RaidTwitterConnect(int eventId, int timeIndex, int raidFlg)
	{
		Singleton<BackButtonManager>.Instance.SetEneble(false);
		gameUIManager.ctrlLoading.MakeSmallLoadingWindow(LoadingController.LoadType.Connect);
		Dictionary<string, string> queryParams = new Dictionary<string, string>();
		queryParams.Add("event_id", eventId.ToString());
		queryParams.Add("time_index", timeIndex.ToString());
		queryParams.Add("raid_flag", raidFlg.ToString());
		// The URL is looked up from the nowEventId field, which matches eventId when
		// HeraldButtonAction starts this coroutine; an empty URL opens nothing.
		string twitterURL = EventTimeManager.GetTwitterURL(nowEventId);
		if (!string.IsNullOrEmpty(twitterURL))
		{
			Application.OpenURL(twitterURL);
		}
		// Polls IsDone once per frame. The success popup appears only when Error is null, and the
		// using block disposes the response before the loading window is removed.
		using (NetworkManager.NetworkResponse data = Singleton<NetworkManager>.Instance.Download(gameDataManager.GetServerProgramPath() + "api/event/raid/twitter", queryParams))
		{
			while (!data.IsDone)
			{
				yield return 0;
			}
			if (data.Error == null)
			{
				gameUIManager.ctrlPopup.MakeOneButtonPopup("スタミナ回復", "スタミナを全快しました。");
			}
		}
		gameUIManager.ctrlLoading.DestroyLoadingWindow();
		Singleton<BackButtonManager>.Instance.SetEneble(true);
	}
}
