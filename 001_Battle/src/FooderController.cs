/*
 * Drives the footer navigation bar that stays on screen across scenes. Each of the seven buttons
 * is wired to a scene change, the current scene's button is disabled and marked with its "stay"
 * image, and every frame shared game data is polled to toggle the notification balloons, a
 * fever-time banner and an experience-quest icon. Init subscribes the buttons and Clear disposes
 * those subscriptions, so the two are called as a pair when the bar is rebuilt. Coroutines check
 * whether the multi and guild buttons are locked and, on first unlock, play a sequence that blocks
 * input, animates the button and waits for the player to press it. The fields isProducting,
 * isGuildProduct and isMultiButtonPushed coordinate those sequences with the button subscriptions.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using System.Collections;
using System.Collections.Generic;
using UniRx;
using System;
using UnityEngine.SceneManagement;
/// <summary>
/// Reached elsewhere through SingletonMonoBehaviour&lt;FooderController&gt;.Instance, which the
/// overlay-button builders below also use to find the live buttons.
/// </summary>
public class FooderController : SingletonMonoBehaviour<FooderController>
{
	/// <summary>
	/// Root object of the bar; SetFooterActive null-checks it before toggling.
	/// </summary>
	public GameObject Footer;
	/// <summary>
	/// Shown by Update only while an experience-quest time window is open.
	/// </summary>
	public GameObject SoloExpIcon;
	/// <summary>
	/// Shown by Update only while every fever-time condition holds, and hidden otherwise.
	/// </summary>
	public GameObject FeverTimeInfo;
	/// <summary>
	/// Dark overlay prefab that the overlay-button builders spawn behind a cloned button.
	/// </summary>
	public GameObject BlackWindowPre;

	/// <summary>
	/// The seven navigation buttons. Most methods below set all seven in turn, so adding a button
	/// means extending each of those lists.
	/// </summary>
	public UnityEngine.UI.Button homeButton;
	public UnityEngine.UI.Button storyButton;
	public UnityEngine.UI.Button multiButton;
	public UnityEngine.UI.Button unitButton;
	public UnityEngine.UI.Button gachaButton;
	public UnityEngine.UI.Button otherButton;
	public UnityEngine.UI.Button guildButton;

	/// <summary>
	/// The stay images mark the current scene; ChangeButtonImage hides all of them and then shows
	/// at most one.
	/// </summary>
	[SerializeField]
	GameObject homeStayImg;
	[SerializeField]
	GameObject storyStayImg;
	[SerializeField]
	GameObject multiStayImg;
	[SerializeField]
	GameObject unitStayImg;
	[SerializeField]
	GameObject gachaStayImg;
	[SerializeField]
	GameObject otherStayImg;

	/// <summary>
	/// Lock overlay, timing text and unlock particle for the multi button, all driven by
	/// CheckMultiLockCoroutine and the multi unlock sequences.
	/// </summary>
	[SerializeField]
	GameObject multiLockImg;
	[SerializeField]
	UnityEngine.UI.Text multiLockText;
	[SerializeField]
	GameObject multiOpenParticle;

	/// <summary>
	/// Shown by Update when missions are pending or a VIP reward is unclaimed.
	/// </summary>
	[SerializeField]
	GameObject missionBalloon;
	[SerializeField]
	GameObject guildBalloon;

	/// <summary>
	/// Guild counterparts of the multi lock objects, driven by CheckGuildLockCoroutine and
	/// GuildProdAction.
	/// </summary>
	[SerializeField]
	GameObject guildStayImg;
	[SerializeField]
	GameObject guildLockImg;
	[SerializeField]
	UnityEngine.UI.Text guildLockText;
	[SerializeField]
	GameObject guildOpenParticle;

	/// <summary>
	/// In-memory copy of the persisted multi unlock flag. Init reloads it from Storage, and
	/// SetProductFlg writes it.
	/// </summary>
	public bool isProductFlg = false;

	public Animator anim;

	/// <summary>
	/// Cached in Start; Update checks it for null before reading serverConfig.
	/// </summary>
	Config configInastance;

	/// <summary>
	/// True while the guild unlock sequence is pending or running. It stops CheckGuildLockCoroutine
	/// and GuildProd from starting a second one, and GuildProdAction clears it when it aborts or
	/// finishes.
	/// </summary>
	bool isGuildProduct;
	/// <summary>
	/// Set while an unlock sequence is playing. GuildProdAction and CheckJobCraftProdact both exit
	/// early when it is already set, so only one of those runs at a time.
	/// </summary>
	public bool isProducting;
	/// <summary>
	/// Reset to false by the unlock sequences and set to true by every footer-driven scene change.
	/// The sequences wait on it, and CtrlButton uses it to ignore further taps during a tutorial
	/// production.
	/// </summary>
	bool isMultiButtonPushed;
	/*プロパティ*/
	public IDisposable homeDispose
	{
		private get;
		set;
	}

	public IDisposable storyDispose
	{
		private get;
		set;
	}

	public IDisposable multiDispose
	{
		private get;
		set;
	}
	
	public IDisposable unitDispose
	{
		private get;
		set;
	}

	public IDisposable gachaDispose
	{
		private get;
		set;
	}

	public IDisposable otherDispose
	{
		private get;
		set;
	}
	public IDisposable guildDispose
	{
		private get;
		set;
	}
	/*プロパティ終了*/
	void Start()
	{
		// Update tolerates a null value here, so a frame that runs before Start has set it skips
		// the config-dependent branches.
		this.configInastance = Singleton<Config>.Instance;

		// Starts hidden; from the next frame Update decides whether to show it.
		this.missionBalloon.SetActive(false);
	}

	void Update()
	{
		// When footer balloons are off in prefs, both balloons are forced hidden below. The VIP
		// check further down can still turn the mission balloon back on in the same frame.
		if (Singleton<GameDataManager>.Instance.prefsData.BalloonPrefs.isFooter)
		{
			if(Singleton<GameDataManager>.Instance.missionData.cnt > 0)
			{
				// Reading activeInHierarchy first means SetActive is called only when the visible
				// state differs.
				if(!missionBalloon.activeInHierarchy)
				{
					missionBalloon.SetActive(true);
				}
			}
			else
			{
				if (missionBalloon.activeInHierarchy)
				{
					missionBalloon.SetActive(false);
				}
			}

			// A user who has unlocked guilds and holds a non-zero guild id sees the balloon on a
			// ticket log, completed guild missions or pending join requests. Otherwise the raid
			// data decides, and when that is null the balloon keeps its previous state.
			if (Singleton<GameDataManager>.Instance.userData.isReleaseGuild && Singleton<GameDataManager>.Instance.userGuildData.Data.id != 0)
			{
				if (Singleton<GameDataManager>.Instance.user_guild_ticket_log || Singleton<GameDataManager>.Instance.missionData.guildCompCount > 0 || Singleton<GameDataManager>.Instance.user_guild_join_request_count > 0)
				{
					guildBalloon.SetActive(true);
				}
				else if(Singleton<GameDataManager>.Instance.guildRaidData != null)
				{
					guildBalloon.SetActive(Singleton<GameDataManager>.Instance.guildRaidData.IsFooterBalloon());
				}
			}
			else if(Singleton<GameDataManager>.Instance.guildRaidData != null)
			{
				guildBalloon.SetActive(Singleton<GameDataManager>.Instance.guildRaidData.IsFooterBalloon());
			}
		}
		else
		{
			if (missionBalloon.activeInHierarchy)
            {
                missionBalloon.SetActive(false);
            }
			if (guildBalloon.activeInHierarchy)
			{
				guildBalloon.SetActive(false);
			}
		}
		// All seven conditions must hold, including isProductFlg, so the banner stays hidden until
		// the multi unlock sequence has run. This check is evaluated every frame regardless of
		// balloon prefs.
		if (EventTimeManager.CheckRareMonsterEventTime() && Singleton<GameDataManager>.Instance.userMultiFeverTimeNum != 0 && EventTimeManager.CheckRareMonsterBonusFlag()
			&& Singleton<GameDataManager>.Instance.userData.isMultiOpening && this.configInastance != null && configInastance.serverConfig.unlockMultiFlg && isProductFlg)
		{
			FeverTimeInfo.SetActive(true);
		}
		else
		{
			FeverTimeInfo.SetActive(false);
		}

		// Runs after the mission logic, so an unclaimed VIP reward shows the mission balloon even
		// with a mission count of 0 or balloon prefs turned off.
		if(Singleton<GameDataManager>.Instance.userVipData.Data != null)
		{
			if (Singleton<GameDataManager>.Instance.userVipData.IsVip() && !Singleton<GameDataManager>.Instance.userVipData.IsTodayRecieved())
			{
				missionBalloon.SetActive(true);
			}
		}
		// This early return leaves SoloExpIcon in whatever state it last had during the tutorial,
		// before experience quests are released, or without config.
		if (Singleton<GameDataManager>.Instance.userData.isTutorial || !Singleton<GameDataManager>.Instance.userData.isReleaseExperience || configInastance == null || !configInastance.serverConfig.isExperienceFlag)
			return;
		// Either the ticket window or the default window is enough to show the icon.
		if (EventTimeManager.CheckExperienceQuestTicketTime() || EventTimeManager.CheckExperienceQuestDefaultTime())
		{
			SoloExpIcon.SetActive(true);
		}
		else
		{
			SoloExpIcon.SetActive(false);
		}
	}

	/// <summary>
	/// フッターのアクティブ切り替え(タイトルシーン用)
	/// </summary>
	/// <param name="isActive"></param>
	public void SetFooterActive(bool isActive)
	{
		// Used by the title scene, where the bar object may not be assigned.
		if (Footer != null)
			Footer.SetActive(isActive);
	}

	/// <summary>
	/// 初期化
	/// </summary>
	public void Init()
	{
		// Reloaded from Storage on every Init, so the value follows whatever SetProductFlg last
		// persisted.
		isProductFlg = GetProductFlg();

		// ボタン処理
		this.homeDispose = CtrlButton(this.homeButton, SCENE_NAME.Mypage);
		this.storyDispose = CtrlButton(this.storyButton, SCENE_NAME.Solo);
		this.multiDispose = CtrlButton(this.multiButton, SCENE_NAME.MultiLoby);
		this.unitDispose = CtrlButton(this.unitButton, SCENE_NAME.UnitV2);
		this.gachaDispose = CtrlButton(this.gachaButton, SCENE_NAME.Gacha);
		this.otherDispose = CtrlButton(this.otherButton, SCENE_NAME.Other);
		this.guildDispose = CtrlButton(this.guildButton,SCENE_NAME.Guild);
		// Every footer rebuild resets the shared unit-change flag.
		Singleton<GameDataManager>.Instance.isChangeUnit = false;
	}

	public void Clear()
	{
		// Each handle is disposed only if assigned; the handles are not nulled afterwards.
		if (homeDispose != null)
			homeDispose.Dispose();
		if (storyDispose != null)
			storyDispose.Dispose();
		if (multiDispose != null)
			multiDispose.Dispose();
		if (unitDispose != null)
			unitDispose.Dispose();
		if (gachaDispose != null)
			gachaDispose.Dispose();
		if (otherDispose != null)
			otherDispose.Dispose();
		if (guildDispose != null)
			guildDispose.Dispose();
	}

	/// <summary>
	/// Toggles the Button component itself rather than interactable, so the interactable state the
	/// other methods manage is left as is.
	/// </summary>
	public void SetButtonEnable(bool isEnable)
	{
		this.homeButton.enabled = isEnable;
		this.storyButton.enabled = isEnable;
		this.multiButton.enabled = isEnable;
		this.unitButton.enabled = isEnable;
		this.gachaButton.enabled = isEnable;
		this.otherButton.enabled = isEnable;
		this.guildButton.enabled = isEnable;
	}

	public void SetButtonInteractable(bool isOn)
    {
		// Does nothing while there is no EventSystem or it is disabled. That is the case during
		// the unlock sequences, so their button states are not overwritten mid-animation.
		EventSystem currentEvents = EventSystem.current;
		if (currentEvents == null || (currentEvents != null && !currentEvents.enabled))
			return;
        this.homeButton.interactable = isOn;
        this.storyButton.interactable = isOn;
        this.multiButton.interactable = isOn;
        this.unitButton.interactable = isOn;
        this.gachaButton.interactable = isOn;
        this.otherButton.interactable = isOn;
        this.guildButton.interactable = isOn;
		
		// After enabling all seven, the current scene's button is disabled again so it cannot
		// reload its own scene.
		if (isOn)
		{
			SetSceneButtonInteractable(Singleton<GameSceneManager>.Instance.nowSceneName);
		}
    }

	/// <summary>
	/// Leaves only home and story reachable.
	/// </summary>
	void TrialROMFooter()
	{
		this.homeButton.interactable = true;
		this.storyButton.interactable = true;
		this.multiButton.interactable = false;
		this.unitButton.interactable = false;
		this.gachaButton.interactable = false;
		this.otherButton.interactable = false;
		this.guildButton.interactable = false;
	}

    /// <summary>
    /// フッターボタンを現在のシーン以外側に戻す
    /// </summary>
    /// <param name="scene">現在のシーンの名前</param>
    void SetSceneButtonInteractable(SCENE_NAME scene)
    {
        // Unit and UnitV2 both map to the unit button. Scenes not listed here leave all seven
        // buttons interactable.
        switch (scene)
        {
            case SCENE_NAME.Mypage:
				this.homeButton.interactable = false;
                break;
            case SCENE_NAME.Solo:
				this.storyButton.interactable = false;
                break;
            case SCENE_NAME.MultiLoby:
				this.multiButton.interactable = false;
                break;
            case SCENE_NAME.Unit:
				this.unitButton.interactable = false;
                break;
            case SCENE_NAME.UnitV2:
				this.unitButton.interactable = false;
                break;
            case SCENE_NAME.Gacha:
				this.gachaButton.interactable = false;
                break;
            case SCENE_NAME.Other:
				this.otherButton.interactable = false;
				break;
			case SCENE_NAME.Guild:
				this.guildButton.interactable = false;
				break;
        }
    }
    /// <summary>
    /// The order matters: enabling all first undoes the previous scene's disabled button, then the
    /// new scene's button is disabled and its stay image shown.
    /// </summary>
    public void ChangeScene(SCENE_NAME scene)
    {
        this.homeButton.interactable = true;
        this.storyButton.interactable = true;
        this.multiButton.interactable = true;
        this.unitButton.interactable = true;
        this.gachaButton.interactable = true;
        this.otherButton.interactable = true;
        this.guildButton.interactable = true;
        this.SetSceneButtonInteractable(scene);
        this.ChangeButtonImage(scene);
        // Also hides the UI back button on every footer scene change.
        Singleton<BackButtonManager>.Instance.UIBackButtonOnOff(false);
    }
	/// <summary>
	/// Hiding all seven first guarantees at most one stay image is visible.
	/// </summary>
	public void ChangeButtonImage(SCENE_NAME scene)
	{
		homeStayImg.SetActive(false);
		storyStayImg.SetActive(false);
		multiStayImg.SetActive(false);
		unitStayImg.SetActive(false);
		gachaStayImg.SetActive(false);
		otherStayImg.SetActive(false);
		guildStayImg.SetActive(false);
		switch (scene)
		{
			case SCENE_NAME.Mypage:
				homeStayImg.SetActive(true);
				break;
			case SCENE_NAME.Solo:
				storyStayImg.SetActive(true);
				break;
			case SCENE_NAME.MultiLoby:
				multiStayImg.SetActive(true);
				break;
			case SCENE_NAME.Unit:
				unitStayImg.SetActive(true);
				break;
			case SCENE_NAME.UnitV2:
				unitStayImg.SetActive(true);
				break;
			case SCENE_NAME.Gacha:
				gachaStayImg.SetActive(true);
				break;
			case SCENE_NAME.Other:
				otherStayImg.SetActive(true);
				break;
			case SCENE_NAME.Guild:
				guildStayImg.SetActive(true);
				break;
		}
	}
	/// <summary>
	/// フラグ設定
	/// </summary>
	/// <param name="flg"></param>
	public void SetProductFlg(bool flg)
	{
		// The in-memory flag takes flg as given, but the stored flag only goes from false to true.
		// For example, calling SetProductFlg(false) after a stored true sets isProductFlg to false
		// while Storage keeps true, so the next Init sets it back to true.
		isProductFlg = flg;
		MultiFlgData data = new MultiFlgData();
		Storage.Load(data, "MultiProductFlgData");
		if(!data.isProducted) {
			data.isProducted = flg;
		}
		Storage.Save(data, "MultiProductFlgData");
	}
	/// <summary>
	/// フラグ取得
	/// </summary>
	/// <returns></returns>
	public bool GetProductFlg()
	{
		// Load fills the new instance from the MultiProductFlgData key, and its isProducted value
		// is returned unchanged.
		MultiFlgData data = new MultiFlgData();
		Storage.Load(data, "MultiProductFlgData");
		return data.isProducted;
	}

	public void CheckGuildLock()
	{
		// Started by name, so stopping it would need StopCoroutine with the same string.
		StartCoroutine("CheckGuildLockCoroutine");
	}
	
	IEnumerator CheckGuildLockCoroutine()
	{
		// Hides any particle left over from an earlier run before the lock state is worked out.
		guildOpenParticle.SetActive(false);

		// Waits for a scene change to finish, so the scene name and user data read below are
		// current.
		while (Singleton<GameSceneManager>.Instance.isChanging)
		{
			yield return 0;
		}
		// This first pass only sets the lock overlay; interactable is decided in the second pass.
		if (Singleton<GameDataManager>.Instance.userData.isReleaseGuild && Singleton<GameDataManager>.Instance.userData.isReleaseGuildEffect)
		{
			guildLockImg.SetActive(false);
			guildLockText.gameObject.SetActive(false);
		}
		else
		{
			guildLockText.text = Singleton<Config>.Instance.serverConfig.guild_open_timing;
			guildLockImg.SetActive(true);
			guildLockText.gameObject.SetActive(true);
		}

		// Waits until other code, such as ChangeScene or SetButtonInteractable, makes the button
		// interactable. In the Guild scene SetSceneButtonInteractable keeps it disabled, so the
		// coroutine keeps waiting.
		while (!guildButton.interactable)
		{
			yield return 0;
		}

		// Defers the guild sequence while the multi unlock is due but has not yet played, so the
		// two sequences do not overlap.
		if (Singleton<Config>.Instance.serverConfig.unlockMultiFlg && (!this.isProductFlg && (Singleton<UserDataController>.Instance.isMultiOpening)))
			yield break;

		if (isGuildProduct)
			yield break;

		// Guild released but its effect not yet shown. Outside Mypage the button is only locked.
		// On Mypage it is locked, isGuildProduct is set, and execution falls through to start the
		// sequence.
		if (Singleton<GameDataManager>.Instance.userData.isReleaseGuild && Singleton<GameDataManager>.Instance.userData.isReleaseGuildEffect == false)
		{
			if(Singleton<GameSceneManager>.Instance.nowSceneName != SCENE_NAME.Mypage)
			{
				guildLockText.text = Singleton<Config>.Instance.serverConfig.guild_open_timing;
				guildLockImg.SetActive(true);
				guildLockText.gameObject.SetActive(true);
				guildButton.interactable = false;
				yield break;
			}
			guildLockText.text = Singleton<Config>.Instance.serverConfig.guild_open_timing;
			guildLockImg.SetActive(true);
			guildLockText.gameObject.SetActive(true);
			guildButton.interactable = false;
			isGuildProduct = true;
		}
		else if (Singleton<GameDataManager>.Instance.userData.isReleaseGuild && Singleton<GameDataManager>.Instance.userData.isReleaseGuildEffect)
		{
			guildLockImg.SetActive(false);
			guildLockText.gameObject.SetActive(false);
			guildButton.interactable = true;
			yield break;
		}
		else
		{
			guildLockText.text = Singleton<Config>.Instance.serverConfig.guild_open_timing;
			guildLockImg.SetActive(true);
			guildLockText.gameObject.SetActive(true);
			guildButton.interactable = false;
			yield break;
		}

		// Reached only from the Mypage branch above, since every other branch ends with yield
		// break.
		StartCoroutine("GuildProdAction");
	}
	
	/// <summary>
	/// An entry point that skips the scene and multi checks of CheckGuildLockCoroutine. It locks
	/// the button and starts the sequence directly when the guild is released but its effect is
	/// unseen.
	/// </summary>
	public void GuildProd()
	{
		if (Singleton<GameDataManager>.Instance.userData.isReleaseGuild && Singleton<GameDataManager>.Instance.userData.isReleaseGuildEffect == false)
		{
			guildLockText.text = Singleton<Config>.Instance.serverConfig.guild_open_timing;
			guildLockImg.SetActive(true);
			guildLockText.gameObject.SetActive(true);
			guildButton.interactable = false;
			isGuildProduct = true;
			StartCoroutine("GuildProdAction");
		}
	}

	public IEnumerator GuildProdAction()
	{
		// Exits when another sequence is running, or on Mypage while gacha movies are queued. It
		// clears isGuildProduct so a later check can try again.
		if (isProducting || (Singleton<GameSceneManager>.Instance.nowSceneName == SCENE_NAME.Mypage && Singleton<GameDataManager>.Instance.userMovieData.GachaMovieIds.Count != 0)) { isGuildProduct = false; yield break; }
		isProducting = true;

		// On Mypage, waits for the info display and any job-craft unlock production to finish, so
		// the focus does not overlap them.
		if(Singleton<GameSceneManager>.Instance.nowSceneName == SCENE_NAME.Mypage) {
			while (!MypageData.Instance.isInfoEnd)
			{
				yield return 0;
			}

			if (Singleton<UserDataController>.Instance.isJobcraftOpen)
			{
				while (MypageData.Instance.isJobcraftOpenProduct)
				{
					yield return 0;
				}
			}
		}

		// The back button and the whole EventSystem are disabled so no input reaches the UI during
		// the animation.
		Singleton<BackButtonManager>.Instance.SetEneble(false);

		EventSystem currentEvent = EventSystem.current;
		if (currentEvent != null)
			currentEvent.enabled = false;

		Singleton<GameUIManager>.Instance.IsTutoProduct = true;

		// Timeline: 0.3 s pause, focus on the guild button, 1 s, unlock with sound and particle,
		// wait for the particle's Animation to stop, then 1 s more.
		yield return new WaitForSeconds(0.3f);

		Singleton<GameUIManager>.Instance.IsButtonOn = false;

		Singleton<GameUIManager>.Instance.ctrlPopup.MakeTutoFocus(TutorialFocusController.TYPE.FooterGuild);

		yield return new WaitForSeconds(1f);

		this.guildButton.interactable = true;
		this.guildLockImg.SetActive(false);
		Singleton<CriSoundManager>.Instance.PlaySystemSE(CriSoundModel.SystemSE.JobMapUnlock);
		guildOpenParticle.SetActive(true);

		// Assumes the particle object carries an Animation component and that it starts playing on
		// activation.
		var anim = guildOpenParticle.GetComponent<Animation>();
		while (anim.isPlaying)
		{
			yield return 0;
		}

		yield return new WaitForSeconds(1);

		guildOpenParticle.SetActive(false);

		Singleton<GameUIManager>.Instance.ctrlPopup.DeleteTutoFocus();

		if (currentEvent != null)
			currentEvent.enabled = true;

		// The hint prefab comes from MypageObject on Mypage and from LobbyObject in any other
		// scene. The popup is parented to the main canvas and reset to unit scale.
		GameObject popupTips = GameObject.Instantiate(Singleton<GameSceneManager>.Instance.nowSceneName == SCENE_NAME.Mypage?SingletonMonoBehaviour<MypageObject>.Instance.HintPopupPre:Singleton<LobbyObject>.Instance.HintPopupPre) as GameObject;
		popupTips.transform.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
		Singleton<GameUIManager>.Instance.InitRectTransform(popupTips, Vector3.one);
		HintController ctrlHint = popupTips.GetComponent<HintController>();
		ctrlHint.GroupId = 10000;

		// Unity's overloaded null check makes this loop end once the popup object is destroyed.
		while (popupTips != null)
		{
			yield return 0;
		}

		// Input is blocked again while the alert is removed and the 0.3 s pause runs, then
		// restored.
		if (currentEvent != null)
			currentEvent.enabled = false;
		Singleton<GameUIManager>.Instance.ctrlPopup.DeleteTutoAlert();

		yield return new WaitForSeconds(0.3f);

		Singleton<GameUIManager>.Instance.IsButtonOn = true;

		if (currentEvent != null)
			currentEvent.enabled = true;


		// Places a clone of the guild button over a dark overlay for the player to press.
		GuildButtonProdAction();

		Singleton<BackButtonManager>.Instance.SetEneble(false);

		// Reset here so the loop below waits for a fresh press of the overlay button.
		isMultiButtonPushed = false;
		// フォーカス
		Vector3 pos = guildButton.transform.position / Singleton<GameUIManager>.Instance.Canvas.transform.localScale.x;
		Singleton<GameUIManager>.Instance.ctrlPopup.MakeTutoArrow(new Vector3(pos.x, pos.y, 0));
		SettingGuildOpenButton();
		// Cleared before waiting for the press, so from here other sequences are not blocked by
		// this one.
		isProducting = false;

		while (!isMultiButtonPushed)
		{
			yield return 0;
		}

		// The server call records that the guild effect was shown. The bar is then torn down and
		// rebuilt so the button subscriptions start fresh.
		yield return StartCoroutine("UpdateEffectGuild");

		Singleton<GameUIManager>.Instance.ctrlPopup.DeleteTutoArrow();
		Singleton<GameUIManager>.Instance.IsTutoProduct = false;
		isGuildProduct = false;
		Clear();
		Init();
	}

	IEnumerator UpdateEffectGuild()
	{
		//通信してみます
		string url = Singleton<GameDataManager>.Instance.GetServerProgramPath() + "api/user/release_guild_effect/set";
		// The single parameter val=1 is sent with the request.
		Dictionary<string, string> param = new Dictionary<string, string>();
		param.Add("val", "1");

		Singleton<GameUIManager>.Instance.ctrlLoading.MakeSmallLoadingWindow(LoadingController.LoadType.Connect);

		// The using block disposes the response on every exit path, including the early break on
		// error.
		using (var response = Singleton<NetworkManager>.Instance.Download(url, param, true, true, null, true))
		{
			// Wait for finish
			while (!response.IsDone)
			{
				yield return null;
			}

			if (response.Error != null)
			{
				yield break;
			}
			// The loading window opened above is destroyed only after a response without an error.
			Singleton<GameUIManager>.Instance.ctrlLoading.DestroyLoadingWindow();
		}
	}

	/// <summary>
	/// The clone is parented to the overlay and moved to the real button's world position, so it
	/// appears in place above the darkening. All of its child images are reset to opaque white so
	/// the clone is not drawn greyed out.
	/// </summary>
	void GuildButtonProdAction()
	{
		GameObject blackWindow = GameObject.Instantiate(BlackWindowPre) as GameObject;
		blackWindow.transform.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);

		Singleton<GameUIManager>.Instance.InitRectTransform(blackWindow, Vector3.one);

		GameObject prodButton = GameObject.Instantiate(SingletonMonoBehaviour<FooderController>.Instance.guildButton.gameObject) as GameObject;
		prodButton.transform.SetParent(blackWindow.transform);
		RectTransform prodButtonRect = prodButton.GetComponent<RectTransform>();
		prodButtonRect.position = SingletonMonoBehaviour<FooderController>.Instance.guildButton.GetComponent<RectTransform>().position;
		prodButtonRect.localScale = Vector3.one;
		Transform[] childImages = prodButton.GetComponentsInChildren<Transform>();
		foreach (Transform item in childImages)
		{
			UnityEngine.UI.Image image = item.GetComponent<UnityEngine.UI.Image>();
			if (image != null)
				image.color = new Color(1,1,1,1);
		}
		UnityEngine.UI.Button prodButtonCom = prodButton.GetComponent<UnityEngine.UI.Button>();
		prodButtonCom.interactable = true;

		var currentWindowRule = blackWindow;
		// First().Repeat() re-subscribes after each click. The handler goes through
		// ChangeScene(Action), so the gacha movie teardown still runs when leaving Gacha.
		prodButtonCom.OnClickAsObservable().First().Repeat().Subscribe(_ =>
		{
			ChangeScene(() =>
			{
				// The footer tint is restored only on the first press, before isMultiButtonPushed
				// becomes true.
				if (!isMultiButtonPushed)
					SetEnebleColor();
				Singleton<GameSceneManager>.Instance.ChangeScene(SCENE_NAME.Guild);
				isMultiButtonPushed = true;
				// 閉じる
				MonoBehaviourCustom.Destroy(currentWindowRule);
				currentWindowRule = null;
			});
		});
	}

	/// <summary>
	/// Leaves only the guild button interactable and dims the child images of the buttons in the
	/// lists below to half grey. SetEnebleColor restores them to white.
	/// </summary>
	void SettingGuildOpenButton()
	{
		multiLockText.text = Singleton<Config>.Instance.serverConfig.multiOpenTimingStr;

		this.homeButton.interactable = false;
		this.storyButton.interactable = false;
		this.multiButton.interactable = false;
		this.unitButton.interactable = false;
		this.gachaButton.interactable = false;
		this.otherButton.interactable = false;
		guildButton.interactable = true;
		Transform[] homeButtonBlock = homeButton.GetComponentsInChildren<Transform>(true);
		Transform[] storyButtonBlock = storyButton.GetComponentsInChildren<Transform>(true);
		Transform[] unitButtonBlock = unitButton.GetComponentsInChildren<Transform>(true);
		Transform[] gachaButtonBlock = gachaButton.GetComponentsInChildren<Transform>(true);
		Transform[] otherButtonBlock = otherButton.GetComponentsInChildren<Transform>(true);
		Transform[] guildButtonBlock = multiButton.GetComponentsInChildren<Transform>(true);

		foreach (Transform item in homeButtonBlock)
		{
			UnityEngine.UI.Image image = item.GetComponent<UnityEngine.UI.Image>();
			if (image != null)
				image.color = new Color(0.5f, 0.5f, 0.5f);
		}
		foreach (Transform item in storyButtonBlock)
		{
			UnityEngine.UI.Image image = item.GetComponent<UnityEngine.UI.Image>();
			if (image != null)
				image.color = new Color(0.5f, 0.5f, 0.5f);
		}
		foreach (Transform item in unitButtonBlock)
		{
			UnityEngine.UI.Image image = item.GetComponent<UnityEngine.UI.Image>();
			if (image != null)
				image.color = new Color(0.5f, 0.5f, 0.5f);
		}
		foreach (Transform item in gachaButtonBlock)
		{
			UnityEngine.UI.Image image = item.GetComponent<UnityEngine.UI.Image>();
			if (image != null)
				image.color = new Color(0.5f, 0.5f, 0.5f);
		}
		foreach (Transform item in otherButtonBlock)
		{
			UnityEngine.UI.Image image = item.GetComponent<UnityEngine.UI.Image>();
			if (image != null)
				image.color = new Color(0.5f, 0.5f, 0.5f);
		}
		foreach (Transform item in guildButtonBlock)
		{
			UnityEngine.UI.Image image = item.GetComponent<UnityEngine.UI.Image>();
			if (image != null)
				image.color = new Color(0.5f, 0.5f, 0.5f);
		}
	}
	/// <summary>
	/// マルチ解放チェック
	/// </summary>
	public void CheckMultiLock()
	{
		// Started from an IEnumerator instance rather than by name.
		StartCoroutine(CheckMultiLockCoroutine());
	}

	IEnumerator CheckMultiLockCoroutine()
	{
		// Hides any leftover unlock particle before the lock state is worked out.
		multiOpenParticle.SetActive(false);

		while (Singleton<GameSceneManager>.Instance.isChanging)
		{
			yield return 0;
		}

		// Three lock cases. Multi disabled on the server shows the lock without text. A user not
		// yet eligible, or an unlock not yet played, shows the lock with the server's timing text.
		if (!Singleton<Config>.Instance.serverConfig.unlockMultiFlg)
		{
			multiLockImg.SetActive(true);
			multiLockText.gameObject.SetActive(false);
		}
		else if (!Singleton<UserDataController>.Instance.isMultiOpening)
		{
			multiLockImg.SetActive(true);
			multiLockText.gameObject.SetActive(true);
			multiLockText.text = Singleton<Config>.Instance.serverConfig.multiOpenTimingStr;
		}
		else if (!this.isProductFlg)
		{
			multiLockText.text = Singleton<Config>.Instance.serverConfig.multiOpenTimingStr;
			multiLockImg.SetActive(true);
			multiLockText.gameObject.SetActive(true);
		}
		else
		{
			multiLockImg.SetActive(false);
			multiLockText.gameObject.SetActive(false);
		}

		// Same wait as the guild check: continues only once other code makes the multi button
		// interactable.
		while (!multiButton.interactable)
		{
			yield return 0;
		}

		// The second pass repeats the cases but also forces interactable and may start the unlock
		// sequence.
		if (!Singleton<Config>.Instance.serverConfig.unlockMultiFlg)
		{
			multiButton.interactable = false;
			multiLockImg.SetActive(true);
			multiLockText.gameObject.SetActive(false);
		}
		else if (!Singleton<UserDataController>.Instance.isMultiOpening)
		{
			multiButton.interactable = false;
			multiLockImg.SetActive(true);
			multiLockText.gameObject.SetActive(true);
			multiLockText.text = Singleton<Config>.Instance.serverConfig.multiOpenTimingStr;
			// A user who is no longer eligible has the in-memory flag cleared; the stored flag
			// stays true, as SetProductFlg never writes false to Storage.
			if (this.isProductFlg)
				SetProductFlg(false);
		}
		else if (!this.isProductFlg)
		{
			multiLockText.text = Singleton<Config>.Instance.serverConfig.multiOpenTimingStr;
			if (Singleton<GameSceneManager>.Instance.nowSceneName != SCENE_NAME.Mypage)
			{
				multiButton.interactable = false;
				multiLockImg.SetActive(true);
				multiLockText.gameObject.SetActive(true);
				yield break;
			}
			StartCoroutine(CheckJobCraftProdact());
		}
		else
		{
			// Already played and eligible: the button is unlocked.
			multiButton.interactable = true;
			multiLockImg.SetActive(false);
			multiLockText.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// The multi unlock sequence used from Mypage. It exits when gacha movies are queued or another
	/// sequence is running, without changing any flag.
	/// </summary>
	IEnumerator CheckJobCraftProdact()
	{
		if (Singleton<GameDataManager>.Instance.userMovieData.GachaMovieIds.Count != 0) { yield break;	}

		if (isProducting)
			yield break;

		isProducting = true;

		if (Singleton<GameSceneManager>.Instance.nowSceneName == SCENE_NAME.Mypage) {
			while (!MypageData.Instance.isInfoEnd)
			{
				yield return 0;
			}

			if (Singleton<UserDataController>.Instance.isJobcraftOpen)
			{
				while (MypageData.Instance.isJobcraftOpenProduct)
				{
					yield return 0;
				}
			}
		}

		//セリフ表示の間だけ戻るボタンを無反応にする処理
		Singleton<BackButtonManager>.Instance.SetEneble(false);

		// The EventSystem is captured once, so the same instance is re-enabled later even if
		// EventSystem.current changes meanwhile.
		EventSystem currentEvent = EventSystem.current;
		if(currentEvent != null)
			currentEvent.enabled = false;

		Singleton<GameUIManager>.Instance.IsTutoProduct = true;

		yield return new WaitForSeconds(0.3f);

		Singleton<GameUIManager>.Instance.IsButtonOn = false;

		multiOpenParticle.SetActive(false);

		Singleton<GameUIManager>.Instance.ctrlPopup.MakeTutoFocus(TutorialFocusController.TYPE.FooterMulti);

		yield return new WaitForSeconds(1f);
		// The flag is persisted before the animation, so a sequence interrupted after this point
		// is not replayed on the next check.
		SetProductFlg(true);
		multiButton.interactable = true;
		multiLockImg.SetActive(false);
		Singleton<CriSoundManager>.Instance.PlaySystemSE(CriSoundModel.SystemSE.JobMapUnlock);
		multiOpenParticle.SetActive(true);

		var anim = multiOpenParticle.GetComponent<Animation>();
		while (anim.isPlaying) {
			yield return 0;
		}

		yield return new WaitForSeconds(1);

		multiOpenParticle.SetActive(false);

		Singleton<GameUIManager>.Instance.ctrlPopup.DeleteTutoFocus();
		Singleton<GameUIManager>.Instance.ctrlPopup.MakeTutoAlert("イベントが開放されました");

		// First waits for any held press to be released, then for a new press. A touch carried
		// over from earlier therefore cannot dismiss the alert at once.
		while (Input.GetMouseButton(0))
		{
			yield return 0;
		}
		while (!Input.GetMouseButtonDown(0))
		{
			yield return 0;
		}

		Singleton<GameUIManager>.Instance.ctrlPopup.DeleteTutoAlert();

		yield return new WaitForSeconds(0.3f);

		Singleton<GameUIManager>.Instance.IsButtonOn = true;

		if (currentEvent != null)
			currentEvent.enabled = true;

		// The arrow step runs only on Mypage. The header, chat and Mypage buttons are disabled so
		// only the multi button can be pressed.
		if (Singleton<GameSceneManager>.Instance.nowSceneName == SCENE_NAME.Mypage) {
			Singleton<BackButtonManager>.Instance.SetEneble(false);

			isMultiButtonPushed = false;
			// フォーカス
			Vector3 pos = multiButton.transform.position / Singleton<GameUIManager>.Instance.Canvas.transform.localScale.x;
			Singleton<GameUIManager>.Instance.ctrlPopup.MakeTutoArrow(new Vector3(pos.x, pos.y, 0));
			SingletonMonoBehaviour<HeaderController>.Instance.SetButtonInteractable(false);
			SingletonMonoBehaviour<HeaderChatController>.Instance.SetButtonInteractable(false);
			MypageButtonController ctrlMypageButton = SingletonMonoBehaviour<MypageObject>.Instance.SceneUIObj.GetComponent<MypageButtonController>();
			ctrlMypageButton.SetButtonInteractable(false);
			// Here the player presses the real multi button. Its CtrlButton filter passes while
			// isMultiButtonPushed is false, and the handler then sets it to true.
			SettingMultiOpenButton();

			while (!isMultiButtonPushed)
			{
				yield return 0;
			}

			yield return new WaitForSeconds(0.5f);

			Singleton<GameUIManager>.Instance.ctrlPopup.DeleteTutoArrow();
		}

		// Unlike MultiProdAction, this sequence ends without rebuilding the footer subscriptions.
		Singleton<GameUIManager>.Instance.IsTutoProduct = false;
		isProducting = false;
	}

	/// <summary>
	/// A public variant with no gacha or isProducting guard and no Mypage wait. It always adds the
	/// overlay button and ends by rebuilding the subscriptions through Clear and Init.
	/// </summary>
	public IEnumerator MultiProdAction()
	{
		EventSystem currentEvent = EventSystem.current;
		if (currentEvent != null)
			currentEvent.enabled = false;

		Singleton<GameUIManager>.Instance.IsTutoProduct = true;

		yield return new WaitForSeconds(0.3f);

		Singleton<GameUIManager>.Instance.IsButtonOn = false;

		multiOpenParticle.SetActive(false);

		Singleton<GameUIManager>.Instance.ctrlPopup.MakeTutoFocus(TutorialFocusController.TYPE.FooterMulti);

		yield return new WaitForSeconds(1f);
		SetProductFlg(true);
		multiButton.interactable = true;
		multiLockImg.SetActive(false);
		Singleton<CriSoundManager>.Instance.PlaySystemSE(CriSoundModel.SystemSE.JobMapUnlock);
		multiOpenParticle.SetActive(true);

		var anim = multiOpenParticle.GetComponent<Animation>();
		while (anim.isPlaying)
		{
			yield return 0;
		}

		yield return new WaitForSeconds(1);

		multiOpenParticle.SetActive(false);

		Singleton<GameUIManager>.Instance.ctrlPopup.DeleteTutoFocus();
		Singleton<GameUIManager>.Instance.ctrlPopup.MakeTutoAlert("イベントが開放されました");

		while (Input.GetMouseButton(0))
		{
			yield return 0;
		}
		while (!Input.GetMouseButtonDown(0))
		{
			yield return 0;
		}

		Singleton<GameUIManager>.Instance.ctrlPopup.DeleteTutoAlert();

		yield return new WaitForSeconds(0.3f);

		Singleton<GameUIManager>.Instance.IsButtonOn = true;

		if (currentEvent != null)
			currentEvent.enabled = true;

		MultiButtonProdAction();

		Singleton<BackButtonManager>.Instance.SetEneble(false);

		isMultiButtonPushed = false;
		// フォーカス
		Vector3 pos = multiButton.transform.position / Singleton<GameUIManager>.Instance.Canvas.transform.localScale.x;
		Singleton<GameUIManager>.Instance.ctrlPopup.MakeTutoArrow(new Vector3(pos.x, pos.y, 0));
		SettingMultiOpenButton();

		while (!isMultiButtonPushed)
		{
			yield return 0;
		}

		yield return new WaitForSeconds(0.5f);

		Singleton<GameUIManager>.Instance.ctrlPopup.DeleteTutoArrow();
		Singleton<GameUIManager>.Instance.IsTutoProduct = false;
		
		// Cleared here although this coroutine never sets it.
		isProducting = false;
		Clear();
		Init();
	}
	
	/// <summary>
	/// Same construction as GuildButtonProdAction, but the clone leads to MultiLoby and clears
	/// IsNewStoryFlg first.
	/// </summary>
	void MultiButtonProdAction()
	{
		GameObject blackWindow = GameObject.Instantiate(BlackWindowPre) as GameObject;
		blackWindow.transform.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
		
		Singleton<GameUIManager>.Instance.InitRectTransform(blackWindow, Vector3.one);
		
		GameObject prodButton = GameObject.Instantiate(SingletonMonoBehaviour<FooderController>.Instance.multiButton.gameObject) as GameObject;
		prodButton.transform.SetParent(blackWindow.transform);
		RectTransform prodButtonRect = prodButton.GetComponent<RectTransform>();
		prodButtonRect.position = SingletonMonoBehaviour<FooderController>.Instance.multiButton.GetComponent<RectTransform>().position;
		prodButtonRect.localScale = Vector3.one;
		Transform[] childImages = prodButton.GetComponentsInChildren<Transform>();
		foreach (Transform item in childImages)
		{
			UnityEngine.UI.Image image = item.GetComponent<UnityEngine.UI.Image>();
			if (image != null)
				image.color = new Color(1,1,1,1);
		}
		UnityEngine.UI.Button prodButtonCom = prodButton.GetComponent<UnityEngine.UI.Button>();
		prodButtonCom.interactable = true;
		
		var currentWindowRule = blackWindow;
		prodButtonCom.OnClickAsObservable().First().Repeat().Subscribe(_ =>
		{
			ChangeScene(() =>
			{
				Singleton<GameSceneManager>.Instance.IsNewStoryFlg = false;
				if (!isMultiButtonPushed)					
					SetEnebleColor();
				Singleton<GameSceneManager>.Instance.ChangeScene(SCENE_NAME.MultiLoby);
				isMultiButtonPushed = true;
				// 閉じる
				MonoBehaviourCustom.Destroy(currentWindowRule);
				currentWindowRule = null;
			});
		});
	}

	/// <summary>
	/// Opens the multi-open tips popup, waits until it is destroyed, then pauses 0.5 s.
	/// </summary>
	IEnumerator MakeTipsPopup()
	{
		GameObject popupTips = GameObject.Instantiate(SingletonMonoBehaviour<MypageObject>.Instance.MultiOpenTipsPopupPre) as GameObject;
		popupTips.transform.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
		Singleton<GameUIManager>.Instance.InitRectTransform(popupTips, Vector3.one);
		MultiOpenTipsController ctrlPopup = popupTips.GetComponent<MultiOpenTipsController>();
		ctrlPopup.Init();

		while (popupTips != null)
		{
			yield return 0;
		}
		yield return new WaitForSeconds(0.5f);
	}

	/// <summary>
	/// The Where filter drops three kinds of tap. It ignores taps during a tutorial production
	/// after the target was already pressed, taps while GameUIManager refuses presses, and taps on
	/// the current scene's own button. First().Repeat() re-subscribes after each accepted tap.
	/// </summary>
	IDisposable CtrlButton(UnityEngine.UI.Button button, SCENE_NAME sceneName)
	{
		// 同じものを何回も押しても反応しないように
		return button.OnClickAsObservable().Where(_ => !(Singleton<GameUIManager>.Instance.IsTutoProduct && isMultiButtonPushed)
			&& Singleton<GameUIManager>.Instance.IsButtonPushOk()
			&& !(Singleton<GameSceneManager>.Instance.nowSceneName == sceneName))
			.First().Repeat().Subscribe(_ =>
		{
			ChangeScene(() =>
			{
				Singleton<GameSceneManager>.Instance.IsNewStoryFlg = false;
				if(!isMultiButtonPushed)
					SetEnebleColor();
				Singleton<GameSceneManager>.Instance.ChangeScene(sceneName);
				isMultiButtonPushed = true;
			});
		});
	}
	/// <summary>
	/// The optional action runs just before the scene change, after any gacha movie teardown.
	/// </summary>
	public void ChangeScene(UnityEngine.UI.Button button, SCENE_NAME sceneName, Action beforeChangeAction = null)
	{
		ChangeScene(() =>
		{
			if (beforeChangeAction != null)
				beforeChangeAction();
			Singleton<GameSceneManager>.Instance.ChangeScene(sceneName);
		});
	}

	void ChangeScene(Action _action)
	{
		StartCoroutine(ChangeSceneCoroutine(_action));
	}
	/// <summary>
	/// When leaving Gacha, the movie objects are destroyed first and the action waits for that. The
	/// action then runs, and the coroutine yields one frame.
	/// </summary>
	IEnumerator ChangeSceneCoroutine(Action _action)
	{
		if (Singleton<GameSceneManager>.Instance.nowSceneName == SCENE_NAME.Gacha)
		{
			yield return StartCoroutine(SingletonMonoBehaviour<GachaObject>.Instance.DestroyMovieObj());
		}

		_action();
		yield return 0;
	}
	/// <summary>
	/// Clears Unity's download cache on any press that GameUIManager allows.
	/// </summary>
	IDisposable CtrlButtonCacheClear(UnityEngine.UI.Button button)
	{
		return button.OnClickAsObservable().Where(_ => Singleton<GameUIManager>.Instance.IsButtonPushOk()).First().Repeat().Subscribe(_ =>
		{
			Caching.CleanCache();
		});
	}

	/// <summary>
	/// Leaves only the multi button interactable and dims all six others to half grey.
	/// </summary>
	void SettingMultiOpenButton()
	{
		multiLockText.text = Singleton<Config>.Instance.serverConfig.multiOpenTimingStr;

		this.homeButton.interactable = false;
		this.storyButton.interactable = false;
		this.multiButton.interactable = true;
		this.unitButton.interactable = false;
		this.gachaButton.interactable = false;
		this.otherButton.interactable = false;
		this.guildButton.interactable = false;
		Transform[] homeButtonBlock = homeButton.GetComponentsInChildren<Transform>(true);
		Transform[] storyButtonBlock = storyButton.GetComponentsInChildren<Transform>(true);
		Transform[] unitButtonBlock = unitButton.GetComponentsInChildren<Transform>(true);
		Transform[] gachaButtonBlock = gachaButton.GetComponentsInChildren<Transform>(true);
		Transform[] otherButtonBlock = otherButton.GetComponentsInChildren<Transform>(true);
		Transform[] guildButtonBlock = guildButton.GetComponentsInChildren<Transform>(true);

		foreach (Transform item in homeButtonBlock)
		{
			UnityEngine.UI.Image image = item.GetComponent<UnityEngine.UI.Image>();
			if (image != null)
				image.color = new Color(0.5f, 0.5f, 0.5f);
		}
		foreach (Transform item in storyButtonBlock)
		{
			UnityEngine.UI.Image image = item.GetComponent<UnityEngine.UI.Image>();
			if (image != null)
				image.color = new Color(0.5f, 0.5f, 0.5f);
		}
		foreach (Transform item in unitButtonBlock)
		{
			UnityEngine.UI.Image image = item.GetComponent<UnityEngine.UI.Image>();
			if (image != null)
				image.color = new Color(0.5f, 0.5f, 0.5f);
		}
		foreach (Transform item in gachaButtonBlock)
		{
			UnityEngine.UI.Image image = item.GetComponent<UnityEngine.UI.Image>();
			if (image != null)
				image.color = new Color(0.5f, 0.5f, 0.5f);
		}
		foreach (Transform item in otherButtonBlock)
		{
			UnityEngine.UI.Image image = item.GetComponent<UnityEngine.UI.Image>();
			if (image != null)
				image.color = new Color(0.5f, 0.5f, 0.5f);
		}
		foreach (Transform item in guildButtonBlock)
		{
			UnityEngine.UI.Image image = item.GetComponent<UnityEngine.UI.Image>();
			if (image != null)
				image.color = new Color(0.5f, 0.5f, 0.5f);
		}
	}
	/// <summary>
	/// Restores full white on every image under each of the seven buttons, undoing the grey from
	/// the setting methods.
	/// </summary>
	void SetEnebleColor()
	{
		Transform[] homeButtonBlock = homeButton.GetComponentsInChildren<Transform>(true);
		Transform[] storyButtonBlock = storyButton.GetComponentsInChildren<Transform>(true);
		Transform[] multiButtonnBlock = multiButton.GetComponentsInChildren<Transform>(true);
		Transform[] unitButtonBlock = unitButton.GetComponentsInChildren<Transform>(true);
		Transform[] gachaButtonBlock = gachaButton.GetComponentsInChildren<Transform>(true);
		Transform[] otherButtonBlock = otherButton.GetComponentsInChildren<Transform>(true);
		Transform[] guildButtonBlock = guildButton.GetComponentsInChildren<Transform>(true);
		foreach (Transform item in homeButtonBlock)
		{
			UnityEngine.UI.Image image = item.GetComponent<UnityEngine.UI.Image>();
			if (image != null)
				image.color = new Color(1, 1, 1);
		}
		foreach (Transform item in storyButtonBlock)
		{
			UnityEngine.UI.Image image = item.GetComponent<UnityEngine.UI.Image>();
			if (image != null)
				image.color = new Color(1, 1, 1);
		}
		foreach (Transform item in multiButtonnBlock)
		{
			UnityEngine.UI.Image image = item.GetComponent<UnityEngine.UI.Image>();
			if (image != null)
				image.color = new Color(1, 1, 1);
		}
		foreach (Transform item in unitButtonBlock)
		{
			UnityEngine.UI.Image image = item.GetComponent<UnityEngine.UI.Image>();
			if (image != null)
				image.color = new Color(1, 1, 1);
		}
		foreach (Transform item in gachaButtonBlock)
		{
			UnityEngine.UI.Image image = item.GetComponent<UnityEngine.UI.Image>();
			if (image != null)
				image.color = new Color(1, 1, 1);
		}
		foreach (Transform item in otherButtonBlock)
		{
			UnityEngine.UI.Image image = item.GetComponent<UnityEngine.UI.Image>();
			if (image != null)
				image.color = new Color(1, 1, 1);
		}
		foreach (Transform item in guildButtonBlock)
		{
			UnityEngine.UI.Image image = item.GetComponent<UnityEngine.UI.Image>();
			if (image != null)
				image.color = new Color(1, 1, 1);
		}
	}

	/// <summary>
	/// Disables and greys all seven buttons, and also refreshes the multi lock text.
	/// </summary>
	public void DisableButtons()
	{
		multiLockText.text = Singleton<Config>.Instance.serverConfig.multiOpenTimingStr;

		this.homeButton.interactable = false;
		this.storyButton.interactable = false;
		this.multiButton.interactable = false;
		this.unitButton.interactable = false;
		this.gachaButton.interactable = false;
		this.otherButton.interactable = false;
		this.guildButton.interactable = false;
		Transform[] homeButtonBlock = homeButton.GetComponentsInChildren<Transform>(true);
		Transform[] storyButtonBlock = storyButton.GetComponentsInChildren<Transform>(true);
		Transform[] multiButtonBlock = multiButton.GetComponentsInChildren<Transform>(true);
		Transform[] unitButtonBlock = unitButton.GetComponentsInChildren<Transform>(true);
		Transform[] gachaButtonBlock = gachaButton.GetComponentsInChildren<Transform>(true);
		Transform[] otherButtonBlock = otherButton.GetComponentsInChildren<Transform>(true);
		Transform[] guildButtonBlock = guildButton.GetComponentsInChildren<Transform>(true);

		foreach (Transform item in homeButtonBlock)
		{
			UnityEngine.UI.Image image = item.GetComponent<UnityEngine.UI.Image>();
			if (image != null)
				image.color = new Color(0.5f, 0.5f, 0.5f);
		}
		foreach (Transform item in storyButtonBlock)
		{
			UnityEngine.UI.Image image = item.GetComponent<UnityEngine.UI.Image>();
			if (image != null)
				image.color = new Color(0.5f, 0.5f, 0.5f);
		}
		foreach (Transform item in multiButtonBlock)
		{
			UnityEngine.UI.Image image = item.GetComponent<UnityEngine.UI.Image>();
			if (image != null)
				image.color = new Color(0.5f, 0.5f, 0.5f);
		}
		foreach (Transform item in unitButtonBlock)
		{
			UnityEngine.UI.Image image = item.GetComponent<UnityEngine.UI.Image>();
			if (image != null)
				image.color = new Color(0.5f, 0.5f, 0.5f);
		}
		foreach (Transform item in gachaButtonBlock)
		{
			UnityEngine.UI.Image image = item.GetComponent<UnityEngine.UI.Image>();
			if (image != null)
				image.color = new Color(0.5f, 0.5f, 0.5f);
		}
		foreach (Transform item in otherButtonBlock)
		{
			UnityEngine.UI.Image image = item.GetComponent<UnityEngine.UI.Image>();
			if (image != null)
				image.color = new Color(0.5f, 0.5f, 0.5f);
		}
		foreach (Transform item in guildButtonBlock)
		{
			UnityEngine.UI.Image image = item.GetComponent<UnityEngine.UI.Image>();
			if (image != null)
				image.color = new Color(0.5f, 0.5f, 0.5f);
		}
	}

	/// <summary>
	/// Re-enables every button, including the current scene's. ChangeScene or
	/// SetButtonInteractable(true) is needed to disable that one again.
	/// </summary>
	public void EnableButtons()
	{
		multiLockText.text = Singleton<Config>.Instance.serverConfig.multiOpenTimingStr;

		this.homeButton.interactable = true;
		this.storyButton.interactable = true;
		this.multiButton.interactable = true;
		this.unitButton.interactable = true;
		this.gachaButton.interactable = true;
		this.otherButton.interactable = true;
		this.guildButton.interactable = true;
		Transform[] homeButtonBlock = homeButton.GetComponentsInChildren<Transform>(true);
		Transform[] storyButtonBlock = storyButton.GetComponentsInChildren<Transform>(true);
		Transform[] multiButtonBlock = multiButton.GetComponentsInChildren<Transform>(true);
		Transform[] unitButtonBlock = unitButton.GetComponentsInChildren<Transform>(true);
		Transform[] gachaButtonBlock = gachaButton.GetComponentsInChildren<Transform>(true);
		Transform[] otherButtonBlock = otherButton.GetComponentsInChildren<Transform>(true);
		Transform[] guildButtonBlock = guildButton.GetComponentsInChildren<Transform>(true);

		foreach (Transform item in homeButtonBlock)
		{
			UnityEngine.UI.Image image = item.GetComponent<UnityEngine.UI.Image>();
			if (image != null)
				image.color = new Color(1f, 1f, 1f);
		}
		foreach (Transform item in storyButtonBlock)
		{
			UnityEngine.UI.Image image = item.GetComponent<UnityEngine.UI.Image>();
			if (image != null)
				image.color = new Color(1f, 1f, 1f);
		}
		foreach (Transform item in multiButtonBlock)
		{
			UnityEngine.UI.Image image = item.GetComponent<UnityEngine.UI.Image>();
			if (image != null)
				image.color = new Color(1f, 1f, 1f);
		}
		foreach (Transform item in unitButtonBlock)
		{
			UnityEngine.UI.Image image = item.GetComponent<UnityEngine.UI.Image>();
			if (image != null)
				image.color = new Color(1f, 1f, 1f);
		}
		foreach (Transform item in gachaButtonBlock)
		{
			UnityEngine.UI.Image image = item.GetComponent<UnityEngine.UI.Image>();
			if (image != null)
				image.color = new Color(1f, 1f, 1f);
		}
		foreach (Transform item in otherButtonBlock)
		{
			UnityEngine.UI.Image image = item.GetComponent<UnityEngine.UI.Image>();
			if (image != null)
				image.color = new Color(1f, 1f, 1f);
		}
		foreach (Transform item in guildButtonBlock)
		{
			UnityEngine.UI.Image image = item.GetComponent<UnityEngine.UI.Image>();
			if (image != null)
				image.color = new Color(1f, 1f, 1f);
		}
	}
	/// <summary>
	/// Refreshes the lock label from server config without changing any lock state.
	/// </summary>
	public void SetMultiLockText()
	{
		multiLockText.text = Singleton<Config>.Instance.serverConfig.multiOpenTimingStr;
	}
	public void SetGuildLockText()
	{
		guildLockText.text = Singleton<Config>.Instance.serverConfig.guild_open_timing;
	}
}
