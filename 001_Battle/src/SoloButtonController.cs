/*
 * Runs the solo map screen's buttons and the steps that lead from a map tap to a battle. Each
 * handler is a UniRx click stream whose filter checks shared flags, mainly isButton, before it
 * acts. A tap on a map node stores ids in the SoloData singleton, zooms the camera onto the node
 * with WaitZoomUp, and then runs the next screen's setup (story select, battle step, treasure,
 * experience quest). Quest buttons lead through the detail and preparation screens to BattleReady,
 * which sends the matching start request and then calls SetSortie to fill GameDataManager's quest
 * data before the scene changes. Back-button handling pushes events onto BackButtonManager and
 * keeps SoloData.CurrentAction as the action that is active at the moment, and
 * InitButtonController must run before any of the other bindings are used.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using UniRx;
using Solo;

public class SoloButtonController : MonoBehaviour
{

	/// <summary>
	/// Sent as the "clear" value by both result requests, LoadBattleEnd and LoadBattleStepEnd. It
	/// is kept as a string because it goes straight into the query dictionary.
	/// </summary>
	public string ClearNum = "2";
	/// <summary>
	/// Busy flag shared by most click filters: while it is true those clicks are dropped.
	/// Coroutines set it for the length of a camera move or transition and clear it when they
	/// finish. MypageBackButton sets it and never clears it, because the scene changes.
	/// </summary>
	public bool isButton = false;
	/// <summary>
	/// Set while the search popup is open. It blocks quest and decision buttons, and it makes
	/// DestoryCurrentUI return early in SELECT_QUEST. InitButtonController and CreateStaminaPopup
	/// reset it to false.
	/// </summary>
	public bool isPopup = false;

	public Button QuickScenarioButton;
	public Button QuickListButton;
	public Button DegreeButton;
	public Button RightButton;
	public Button LeftButton;
	public Button SarchButton;
	public Button QuestListDegreeButton;
	public Button QuestListLeftButton;
	public Button QuestListRightButton;

	public GameObject DegreeNormal;
	public GameObject DegreeHard;
	public GameObject HardReleaseObject;
	public GameObject StoryReleaseEff;

	public GameObject NormalObject;
	public GameObject HardObject;

	public Text WorldNameText;
	public Text DegreeText;

	public Animator QuickListAnim;

	/// <summary>
	/// Raised by ConfirmationStepStamina before it shows the stamina popup, and cleared by EndWait,
	/// which is that popup's next action. If it is still true once the popup is gone, the next
	/// action did not run.
	/// </summary>
	private bool isWait = false;
	/// <summary>
	/// Set when the stamina loop ends without the popup's next action running.
	/// CheckStaminaBattleStep polls it to abandon the battle step, and CloseEndAction resets it.
	/// </summary>
	private bool isStepEnd = false;
	/// <summary>
	/// Sets the back action first, then binds the close, quick, list, world and search buttons,
	/// then the difficulty toggle. Every call adds new subscriptions and none are disposed here, so
	/// a second call on the same buttons adds a second handler to each.
	/// </summary>
	public void InitButtonController()
	{
		isPopup = false;

		// Baseline back action. Later SetEvent calls pass the current value as the previous action
		// and then replace it.
		Singleton<SoloData>.Instance.CurrentAction = MypageBackButton;

		this.CtrlCloseQuestListButton(Singleton<SoloObject>.Instance.QuestListTabBackButton.GetComponent<Button>());

		// These two bindings go through SoloData.ctrlButton rather than through this, so they land
		// on whichever controller that field holds.
		Singleton<SoloData>.Instance.ctrlButton.CtrlQuickButton(this.QuickScenarioButton);
		Singleton<SoloData>.Instance.ctrlButton.CtrlQuestListButton(this.QuickListButton);
		this.SetWorldButton();
		this.SetSarchButton();

		// Both branches need isHardProduct false and the server unlock flag true. If either
		// condition fails, neither difficulty object is touched and both keep their scene state.
		if (Singleton<SoloData>.Instance.Difficulty == SoloData.DIFFICULTY.NORMAL && !Singleton<SoloData>.Instance.isHardProduct && Singleton<Config>.Instance.serverConfig.isUnlockHardFlag)
        {
			DegreeNormal.SetActive(true);
			DegreeHard.SetActive(false);
        }
		else if(Singleton<SoloData>.Instance.Difficulty == SoloData.DIFFICULTY.HARD && !Singleton<SoloData>.Instance.isHardProduct && Singleton<Config>.Instance.serverConfig.isUnlockHardFlag)
        {
			DegreeNormal.SetActive(false);
			DegreeHard.SetActive(true);
		}

		// Any value other than NORMAL is treated as HARD here, both for the label and for the
		// difficulty the quest list searches with.
		if (Singleton<SoloData>.Instance.Difficulty == SoloData.DIFFICULTY.NORMAL)
        {
			DegreeText.text = "ノーマル";
			Singleton<SoloData>.Instance.SarchDifficulty = SoloData.DIFFICULTY.NORMAL;
		}
        else { 
			DegreeText.text = "ハード";
			Singleton<SoloData>.Instance.SarchDifficulty = SoloData.DIFFICULTY.HARD;
		}

		// The difficulty toggle is bound last, after the label and search difficulty already match
		// Difficulty.
		this.CtrlDiffulty();
	}

	private void EndWait()
	{
		this.isWait = false;
	}

	#region Button
	/// <summary>
	/// Shows the area name and decides whether the left and right arrows can be used. On NORMAL,
	/// the right arrow hides at LastAreaId, when LastAreaId - 1 equals AreaMax, or during
	/// isAreaProduction. On HARD it hides one area earlier. Example: LastAreaId 5 and CurrentAreaId
	/// 4 hides the arrow on HARD but shows it on NORMAL.
	/// </summary>
	private void SetWorldButton()
	{
		//Map Name
		this.WorldNameText.text = CacheManager.AreaMasterData[Singleton<SoloData>.Instance.CurrentAreaId.ToString()].name;

		if (Singleton<SoloData>.Instance.Difficulty == SoloData.DIFFICULTY.NORMAL)
		{
			if (Singleton<SoloData>.Instance.CurrentAreaId == Singleton<SoloData>.Instance.LastAreaId ||
				Singleton<SoloData>.Instance.LastAreaId - 1 == Singleton<SoloData>.Instance.AreaMax ||
				Singleton<SoloData>.Instance.isAreaProduction)
			{
				this.RightButton.gameObject.SetActive(false);
			}
			else {
				this.RightButton.gameObject.SetActive(true);
			}
		}
		else
		{
			if (Singleton<SoloData>.Instance.CurrentAreaId + 1 == Singleton<SoloData>.Instance.LastAreaId ||
				Singleton<SoloData>.Instance.LastAreaId - 1 == Singleton<SoloData>.Instance.AreaMax)
			{
				this.RightButton.gameObject.SetActive(false);
			}
			else {
				this.RightButton.gameObject.SetActive(true);
			}
		}

		// The left arrow is only switched on here, never off. For area 1 its starting state comes
		// from the scene.
		if (Singleton<SoloData>.Instance.CurrentAreaId > 1)
		{
			this.LeftButton.gameObject.SetActive(true);
		}
		//Right Button
		this.RightButton.OnClickAsObservable().Where(_ => !isButton && Singleton<GameUIManager>.Instance.IsButtonPushOk()).First().Repeat().Subscribe(_ => {
			this.StartCoroutine(this.WorldRightButton());
		});

		//Left Button
		this.LeftButton.OnClickAsObservable().Where(_ => !isButton && Singleton<GameUIManager>.Instance.IsButtonPushOk()).First().Repeat().Subscribe(_ => {
			this.StartCoroutine(this.WorldLeftButton());
		});
	}

	/// <summary>
	/// Plays the out animation and marks a world change, then waits 0.3 seconds before switching
	/// the area. This lets the animation cover the change.
	/// </summary>
	private IEnumerator WorldRightButton()
	{
		Singleton<GameSceneManager>.Instance.PlayIOAnim(false);
		Singleton<SoloData>.Instance.isChangeWorld = true;
		Singleton<SoloManager>.Instance.CreateCollider();
		yield return new WaitForSeconds(0.3f);

		// Moving right always leaves an area to the left, so the left arrow is shown without a
		// check. The right arrow is only ever hidden in this method, never re-shown, because
		// moving right can only bring it closer to its limit. Unlike SetWorldButton, this check
		// ignores isAreaProduction.
		Singleton<SoloData>.Instance.CurrentAreaId++;
		this.WorldNameText.text = CacheManager.AreaMasterData[Singleton<SoloData>.Instance.CurrentAreaId.ToString()].name;
		this.LeftButton.gameObject.SetActive(true);

		if (Singleton<SoloData>.Instance.Difficulty == SoloData.DIFFICULTY.NORMAL)
		{
			if (Singleton<SoloData>.Instance.CurrentAreaId == Singleton<SoloData>.Instance.LastAreaId ||
				Singleton<SoloData>.Instance.LastAreaId - 1 == Singleton<SoloData>.Instance.AreaMax)
			{
				this.RightButton.gameObject.SetActive(false);
			}
		}
		else
		{
			if (Singleton<SoloData>.Instance.CurrentAreaId + 1 == Singleton<SoloData>.Instance.LastAreaId ||
				Singleton<SoloData>.Instance.LastAreaId - 1 == Singleton<SoloData>.Instance.AreaMax)
			{
				this.RightButton.gameObject.SetActive(false);
			}
		}

		Singleton<SoloManager>.Instance.SetWorld();
	}

	/// <summary>
	/// Mirror of WorldRightButton. After stepping left there is always an area to the right, so the
	/// right arrow is shown. The left arrow hides once area 1 is reached.
	/// </summary>
	private IEnumerator WorldLeftButton()
	{
		Singleton<GameSceneManager>.Instance.PlayIOAnim(false);
		Singleton<SoloManager>.Instance.CreateCollider();
		Singleton<SoloData>.Instance.isChangeWorld = true;
		yield return new WaitForSeconds(0.3f);

		Singleton<SoloData>.Instance.CurrentAreaId--;
		this.WorldNameText.text = CacheManager.AreaMasterData[Singleton<SoloData>.Instance.CurrentAreaId.ToString()].name;
		this.RightButton.gameObject.SetActive(true);

		if (Singleton<SoloData>.Instance.CurrentAreaId == 1)
		{
			this.LeftButton.gameObject.SetActive(false);
		}

		Singleton<SoloManager>.Instance.SetWorld();
	}

	/// <summary>
	/// Guards against repeated back presses, so the Mypage scene change is requested only once.
	/// isButton stays true because this screen is being left.
	/// </summary>
	public void MypageBackButton()
	{
		if (this.isButton)
		{
			return;
		}

		this.isButton = true;
		Singleton<GameSceneManager>.Instance.ChangeScene(SCENE_NAME.Mypage);
	}

	/// <summary>
	/// Back-step handler that returns to the previous screen according to SoloData.mode. Two cases
	/// first defer to a coroutine that calls this method again once it is done: a changed party is
	/// saved first, and an open list animation in story or quest selection is closed first.
	/// DestroyUI always runs at the end, except in SELECT_QUEST while isPopup is set.
	/// </summary>
	public void DestoryCurrentUI()
	{
		//ユニット編成情報の保存
		if (Singleton<SoloData>.Instance.CtrlUnitChange != null && Singleton<SoloData>.Instance.CtrlUnitChange.IsPartyChange())
		{
			// Started by method name, so the name string must match WaitChangeParty exactly. The
			// false argument makes the coroutine call DestoryCurrentUI again, not DestroyEventUI.
			this.StartCoroutine("WaitChangeParty", false);
			return;
		}
		else if (Singleton<SoloData>.Instance.CtrlUnitChange != null)
		{
			Singleton<SoloInstance>.Instance.CreatePlayerIcon(null, null, false, Singleton<SoloObject>.Instance.PlayerUnit.transform.position);
			Singleton<GameSceneManager>.Instance.ChangeHeaderName(HEADER_NAME.Solo);
			SingletonMonoBehaviour<FooderController>.Instance.Clear();
			SingletonMonoBehaviour<FooderController>.Instance.Init();
			Singleton<SoloData>.Instance.CtrlUnitChange = null;
			Destroy(Singleton<UnitChangeV2Object>.Instance.UnitModelRoot);
		}

		// WaitAnimator clears CurrentAnim before calling back, so the second pass skips this block
		// and reaches the switch.
		if (Singleton<SoloData>.Instance.CurrentAnim != null)
		{
			if (Singleton<SoloData>.Instance.mode == SoloData.MODE.SELECT_STORY ||
				Singleton<SoloData>.Instance.mode == SoloData.MODE.SELECT_QUEST)
			{
				this.StartCoroutine("WaitAnimator", false);
				return;
			}
		}
		switch (Singleton<SoloData>.Instance.mode)
		{
			case SoloData.MODE.PREPARATION_QUEST:
				Singleton<SoloData>.Instance.BgCamera.enabled = true;
				Singleton<SoloData>.Instance.PlayerCamera.enabled = true;
				this.SetDetailQuest();
				break;
			case SoloData.MODE.SELECT_QUEST:
				// This early return also skips the DestroyUI call after the switch, so the screen
				// stays as it is while the search popup is open.
				if(isPopup){ return; }
				//冒険経験値
				if (Singleton<SoloData>.Instance.isSoloExp)
				{
					Singleton<BackButtonManager>.Instance.SetEvent(Singleton<SoloData>.Instance.ctrlButton, MypageBackButton, Singleton<SoloData>.Instance.CurrentAction);
					Singleton<SoloData>.Instance.CurrentAction = MypageBackButton;
					Singleton<SoloData>.Instance.isSoloExp = false;
					RectTransform rt = Singleton<SoloObject>.Instance.World.GetComponent<RectTransform>();
					rt.localPosition = new Vector3(rt.localPosition.x, rt.localPosition.y, 0);
					rt.localScale = Vector3.one;
                    Singleton<BackButtonManager>.Instance.SetEneble(false);
                    this.SetReturnCamera(CloseEndAction);
				}
				else
				{
					Singleton<SoloInstance>.Instance.SetSelectStory();
				}
				break;
			case SoloData.MODE.BATTLE_STEP:
                Singleton<SoloData>.Instance.BgCamera.enabled = true;
				Singleton<SoloData>.Instance.PlayerCamera.enabled = true;
				Singleton<SoloInstance>.Instance.DestroyCurrentPopup();
                Singleton<SoloInstance>.Instance.CreateBattleStepPopup();
				break;
			case SoloData.MODE.SELECT_STORY:
				// Same reset as the experience branch, but for story selection it also clears
				// isSoloEvent, so the next facility tap starts out as a non-event selection.
				Singleton<BackButtonManager>.Instance.SetEvent(Singleton<SoloData>.Instance.ctrlButton, MypageBackButton, Singleton<SoloData>.Instance.CurrentAction);
				Singleton<SoloData>.Instance.CurrentAction = MypageBackButton;
				Singleton<SoloData>.Instance.isSoloEvent = false;
				RectTransform rt2 = Singleton<SoloObject>.Instance.World.GetComponent<RectTransform>();
				rt2.localPosition = new Vector3(rt2.localPosition.x, rt2.localPosition.y, 0);
				rt2.localScale = Vector3.one;
				if (Singleton<SoloData>.Instance.mode == SoloData.MODE.BATTLE_STEP)
				{
                    Singleton<SoloData>.Instance.BgCamera.enabled = true;
					Singleton<SoloData>.Instance.PlayerCamera.enabled = true;
					Singleton<SoloInstance>.Instance.DestroyCurrentPopup();
				}
                Singleton<BackButtonManager>.Instance.SetEneble(false);
                this.SetReturnCamera(CloseEndAction);
				break;
			case SoloData.MODE.PREPARATION_QUEST_ISLIST:
				Singleton<SoloData>.Instance.BgCamera.enabled = true;
				Singleton<SoloData>.Instance.PlayerCamera.enabled = true;
				this.SetDetailQuest();
				break;
			case SoloData.MODE.DETAIL_QUEST:
				if (Singleton<SoloData>.Instance.isSoloExp)
				{
					Singleton<SoloInstance>.Instance.SetSelectExpQuest();
				}
				else
				{
					Singleton<SoloInstance>.Instance.SetSelectQuest();
				}
				break;
			// From a quest detail opened out of the list, go back to the list state and make the
			// back button close the list.
			case SoloData.MODE.DETAIL_QUEST_LIST:
				Singleton<SoloData>.Instance.mode = SoloData.MODE.SELECT_QUEST_LIST;
				Singleton<BackButtonManager>.Instance.SetEvent(this, Singleton<SoloQuestListController>.Instance.CloseQuestList, SE_NAME.LIST_TAB_CLOSE, Singleton<SoloData>.Instance.CurrentAction);
				Singleton<SoloData>.Instance.CurrentAction = Singleton<SoloQuestListController>.Instance.CloseQuestList;
				break;
		}

		Singleton<SoloInstance>.Instance.DestroyUI();
	}

	/// <summary>
	/// Event-side counterpart of DestoryCurrentUI. It is also the callback for the event-ended
	/// popup. It has the same party-save and animation pre-steps, then drops the last back event
	/// and always returns to story selection.
	/// </summary>
	public void DestroyEventUI()
	{
		//ユニット編成情報の保存
		if (Singleton<SoloData>.Instance.CtrlUnitChange != null && Singleton<SoloData>.Instance.CtrlUnitChange.IsPartyChange())
		{
			this.StartCoroutine("WaitChangeParty", true);
			return;
		}
		else if (Singleton<SoloData>.Instance.CtrlUnitChange != null)
		{
			Singleton<SoloInstance>.Instance.CreatePlayerIcon(null, null, false, Singleton<SoloObject>.Instance.PlayerUnit.transform.position);
			Singleton<GameSceneManager>.Instance.ChangeHeaderName(HEADER_NAME.Solo);
			SingletonMonoBehaviour<FooderController>.Instance.Clear();
			SingletonMonoBehaviour<FooderController>.Instance.Init();
			Singleton<SoloData>.Instance.CtrlUnitChange = null;
			Destroy(Singleton<UnitChangeV2Object>.Instance.UnitModelRoot);
		}

		if (Singleton<SoloData>.Instance.CurrentAnim != null)
		{
			if (Singleton<SoloData>.Instance.mode == SoloData.MODE.SELECT_STORY ||
				Singleton<SoloData>.Instance.mode == SoloData.MODE.SELECT_QUEST)
			{
				this.StartCoroutine("WaitAnimator", true);
				return;
			}
		}
        // The top back event is removed before the mode switch, so the event screen's back handler
        // does not stay on the stack.
        Singleton<BackButtonManager>.Instance.DeleteLastEvent();

		// Only PREPARATION_QUEST needs work here, turning both cameras back on. The other listed
		// modes fall through to the shared story-select call.
		switch (Singleton<SoloData>.Instance.mode)
		{
			case SoloData.MODE.PREPARATION_QUEST:
				Singleton<SoloData>.Instance.BgCamera.enabled = true;
				Singleton<SoloData>.Instance.PlayerCamera.enabled = true;
				break;
			case SoloData.MODE.SELECT_QUEST:
			case SoloData.MODE.DETAIL_QUEST:
				break;
		}

		Singleton<SoloInstance>.Instance.SetSelectStory();
		Singleton<SoloInstance>.Instance.DestroyUI();
	}

	/// <summary>
	/// Locks the back button and starts the party save on this MonoBehaviour. It then polls
	/// GetChangeFlag each frame until the save reports done. After that it re-runs the caller
	/// chosen by isEvent, and it unlocks back only outside the tutorial.
	/// </summary>
	private IEnumerator WaitChangeParty(bool isEvent)
	{
		Singleton<BackButtonManager>.Instance.SetEneble(false);
		this.StartCoroutine(Singleton<SoloData>.Instance.CtrlUnitChange.StorySaveParty());
		while (Singleton<SoloData>.Instance.CtrlUnitChange.GetChangeFlag())
		{
			yield return 0;
		}

		long key = Singleton<UserDataController>.Instance.CurrentPartyId;
		PartyData tData = Singleton<GameDataManager>.Instance.partyData.GetData(key);
		long tmp = tData.GetleaderId(tData.leaderIndex);
		if (!isEvent)
		{
			this.DestoryCurrentUI();
		}
		else
		{
			this.DestroyEventUI();
		}
        if(!Singleton<SoloManager>.Instance.IsTutorial())
        {
			Singleton<BackButtonManager>.Instance.SetEneble(true);
		}
	}

	/// <summary>
	/// Closes the list by clearing ListFlag, then holds isButton for a fixed number of frames so
	/// taps cannot land mid-animation. CurrentAnim is cleared before the re-entry, so the caller
	/// does not start this coroutine again.
	/// </summary>
	private IEnumerator WaitAnimator(bool isEvent)
	{
		Singleton<BackButtonManager>.Instance.SetEneble(false);
		Singleton<SoloData>.Instance.CurrentAnim.SetBool("ListFlag", false);
		isButton = true;
		int count = 0;
		Singleton<SoloManager>.Instance.CreateCollider();
		// count runs from 1 to 10, so the loop yields 10 frames before the collider is removed.
		while (count <= 9)
		{
			count++;
			yield return 0;
		}
		Singleton<SoloManager>.Instance.DestroyCollider();
		isButton = false;
		Singleton<SoloData>.Instance.CurrentAnim = null;
		if (!isEvent)
		{
			this.DestoryCurrentUI();
		}
		else
		{
			this.DestroyEventUI();
		}
        if(!Singleton<SoloManager>.Instance.IsTutorial())
        {
			Singleton<BackButtonManager>.Instance.SetEneble(true);
		}
	}

	/// <summary>
	/// Binds a plain button straight to the Mypage scene change, using the same one-click-at-a-time
	/// pattern as the other buttons.
	/// </summary>
	private void CtrlMypageBackButton(Button button)
	{
		button.OnClickAsObservable().Where(_ => !isButton && Singleton<GameUIManager>.Instance.IsButtonPushOk()).First().Repeat().Subscribe(_ => {
			isButton = true;
			Singleton<GameSceneManager>.Instance.ChangeScene(SCENE_NAME.Mypage);
		});
	}

	/// <summary>
	/// Battle-step node tap. Unlike the other node binds, it uses ldc.OnClick as it is, without
	/// creating it when null. It fixes QuestDifficulty from the current Difficulty, resolves the
	/// zone id, stores the quest and its stamina cost, and zooms to the node before SetBattleStep.
	/// </summary>
	public void CtrlBattleButton(LimitingDistanceClick ldc, int id, int stamina)
	{
		ldc.OnClick.AsObservable().Where(_ => !isButton && Singleton<GameUIManager>.Instance.IsButtonPushOk()).First().Repeat().Subscribe(_ =>
		{
			Singleton<CriSoundManager>.Instance.PlaySystemSE("TapSoundSE", CriSoundModel.buttonNameDic[SE_NAME.OK_SMALL]);
			Singleton<SoloData>.Instance.QuestDifficulty = Singleton<SoloData>.Instance.Difficulty;
			// Two-level lookup: difficulty as an int string, then the step id as a string. The id
			// stored is the master row's id.
			Singleton<SoloData>.Instance.CurrentZoneId = CacheManager.BattleStepDifficultyMasterData[((int)Singleton<SoloData>.Instance.QuestDifficulty).ToString()][id.ToString()].id;
			Singleton<SoloData>.Instance.CurrentQuestId = id;
			isButton = true;
			Singleton<SoloData>.Instance.CostStamina = stamina;
			// The zoom target is the tapped icon's grandparent. WaitZoomUp centres on its local
			// position.
			this.StartCoroutine(WaitZoomUp(ldc.transform.parent.parent.gameObject, SetBattleStep));
		});
	}

	/// <summary>
	/// Treasure node tap. It creates OnClick if needed, moves the player marker onto the chest,
	/// stores the chest's Animator and item image for LoadTresure, locks back, and zooms before
	/// SetTresureStep.
	/// </summary>
	public void CtrlTreasureButton(LimitingDistanceClick ldc, int id)
	{
		if(ldc.OnClick == null)
		{
			ldc.OnClick = new LimitingDistanceClick.LimitClick();
		}
		ldc.OnClick.AsObservable().Where(_ => !isButton && Singleton<GameUIManager>.Instance.IsButtonPushOk()).First().Repeat().Subscribe(_ =>
		{
			Singleton<SoloData>.Instance.ctrlWorld.StopSoloExpProductAction();
			if (Singleton<SoloObject>.Instance.PlayerUnit != null)
			{
				RectTransform rt = ldc.GetComponent<RectTransform>();
                float adX = 50f;
                float adY = 25f;
				// The icon is shifted by (-50, -25) only while the player is placed, then shifted
				// back. The player ends up offset from the chest and the chest does not move.
				rt.localPosition = new Vector3(rt.localPosition.x - adX, rt.localPosition.y - adY, rt.localPosition.z);
				Singleton<SoloObject>.Instance.PlayerUnit.transform.position = ldc.gameObject.transform.position;
				Singleton<SoloInstance>.Instance.SetPlayerShadow();
                rt.localPosition = new Vector3(rt.localPosition.x + adX, rt.localPosition.y + adY, rt.localPosition.z);
			}
			Singleton<CriSoundManager>.Instance.PlaySystemSE("TapSoundSE", CriSoundModel.buttonNameDic[SE_NAME.OK_SMALL]);
			Singleton<BackButtonManager>.Instance.SetEneble(false);
			Singleton<SoloData>.Instance.CurrentZoneId = id;
			Singleton<SoloData>.Instance.TresureAnimator = ldc.gameObject.transform.parent.GetComponent<Animator>();
			Singleton<SoloObject>.Instance.GetTresureItem = ldc.transform.parent.FindChild("GetItemImage").gameObject;
			this.StartCoroutine(this.WaitZoomUp(ldc.transform.parent.parent.gameObject, SetTresureStep));
		});
	}

	/// <summary>
	/// Town node tap. It moves the player marker, records the facility, clears the event flag, and
	/// zooms before story selection.
	/// </summary>
	public void CtrlTownButton(int areaId, LimitingDistanceClick ldc)
	{
		if(ldc.OnClick == null)
		{
			ldc.OnClick = new LimitingDistanceClick.LimitClick();
		}
		ldc.OnClick.AsObservable().Where(_ => !isButton && Singleton<GameUIManager>.Instance.IsButtonPushOk()).First().Repeat().Subscribe(_ =>
		{
			Singleton<SoloData>.Instance.ctrlWorld.StopSoloExpProductAction();
			Singleton<CriSoundManager>.Instance.PlaySystemSE("TapSoundSE", CriSoundModel.buttonNameDic[SE_NAME.OK_SMALL]);
			if (Singleton<SoloObject>.Instance.PlayerUnit != null)
			{
				Singleton<SoloObject>.Instance.PlayerUnit.transform.position = ldc.gameObject.transform.position;
				Singleton<SoloInstance>.Instance.SetPlayerShadow();
			}
			isButton = true;
			Singleton<SoloData>.Instance.CurrentFacilityId = areaId;
			Singleton<SoloData>.Instance.isSoloEvent = false;
			this.StartCoroutine(this.WaitZoomUp(ldc.transform.parent.parent.gameObject, SoloInstance.Instance.SetSelectStory));
		});
	}

	/// <summary>
	/// Same as CtrlTownButton, except that isSoloEvent is set. That flag later routes BattleReady
	/// and SetSortie to the event path and makes quest taps check the event period.
	/// </summary>
	public void CtrlEventButton(int areaId, LimitingDistanceClick ldc)
	{
		if (ldc.OnClick == null)
		{
			ldc.OnClick = new LimitingDistanceClick.LimitClick();
		}
		ldc.OnClick.AsObservable().Where(_ => !isButton && Singleton<GameUIManager>.Instance.IsButtonPushOk()).First().Repeat().Subscribe(_ =>
		{
			Singleton<SoloData>.Instance.ctrlWorld.StopSoloExpProductAction();
			Singleton<CriSoundManager>.Instance.PlaySystemSE("TapSoundSE", CriSoundModel.buttonNameDic[SE_NAME.OK_SMALL]);
			if (Singleton<SoloObject>.Instance.PlayerUnit != null)
			{
				Singleton<SoloObject>.Instance.PlayerUnit.transform.position = ldc.gameObject.transform.position;
				Singleton<SoloInstance>.Instance.SetPlayerShadow();
			}
			isButton = true;
			Singleton<SoloData>.Instance.CurrentFacilityId = areaId;
			Singleton<SoloData>.Instance.isSoloEvent = true;
			this.StartCoroutine(this.WaitZoomUp(ldc.transform.parent.parent.gameObject, SoloInstance.Instance.SetSelectStory));
		});
	}


	/// <summary>
	/// Experience node tap. Inside the time window allowed by CheckExperienceQuestTime, it marks
	/// isSoloExp and opens experience quest selection. Outside it, it still zooms, then only shows
	/// the notice popup and sets no flags.
	/// </summary>
	public void CtrlExpButton(int areaId, LimitingDistanceClick ldc)
	{
		if (ldc.OnClick == null)
		{
			ldc.OnClick = new LimitingDistanceClick.LimitClick();
		}
		ldc.OnClick.AsObservable().Where(_ => !isButton && Singleton<GameUIManager>.Instance.IsButtonPushOk()).First().Repeat().Subscribe(_ =>
		{
			Singleton<CriSoundManager>.Instance.PlaySystemSE("TapSoundSE", CriSoundModel.buttonNameDic[SE_NAME.OK_SMALL]);
			Singleton<SoloData>.Instance.ctrlWorld.StopSoloExpProductAction();
			//受付けちゃう時刻...
			if (EventTimeManager.CheckExperienceQuestTime())
			{
				if (Singleton<SoloObject>.Instance.PlayerUnit != null)
				{
					Singleton<SoloObject>.Instance.PlayerUnit.transform.position = ldc.gameObject.transform.position;
					Singleton<SoloInstance>.Instance.SetPlayerShadow();
				}
				isButton = true;
				Singleton<SoloData>.Instance.CurrentFacilityId = areaId;
				Singleton<SoloData>.Instance.isSoloExp = true;
				this.StartCoroutine(this.WaitZoomUp(ldc.transform.parent.parent.gameObject, SoloInstance.Instance.SetSelectExpQuest));
			}
			else//お知らせ
			{
				this.StartCoroutine(this.WaitZoomUp(ldc.transform.parent.parent.gameObject, delegate
				{ 
					SoloInstance.Instance.InstanceSoloExpPopup(); 
				}));
			}
		});
	}

	/// <summary>
	/// Besides the busy checks, the quick scenario only starts on the TOP map, with fewer than two
	/// touches, and while Escape is not held. This keeps pinch gestures and back presses from
	/// triggering it.
	/// </summary>
	public void CtrlQuickButton(Button button)
	{
		button.OnClickAsObservable().Where(_ => !isButton && Singleton<GameUIManager>.Instance.IsButtonPushOk() && 
		Singleton<SoloData>.Instance.mode == SoloData.MODE.TOP &&
		Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)).First().Repeat().Subscribe(_ => 
		{
			Singleton<SoloData>.Instance.ctrlWorld.StopSoloExpProductAction();
			this.StartCoroutine(Singleton<SoloQuickScenarioController>.Instance.SetQuickSenario());
		});
	}
	
	/// <summary>
	/// The toggle does not check isButton. GetDegree is the gate, and SetDegree itself raises
	/// isButton while it runs.
	/// </summary>
	private void CtrlDiffulty()
	{
		this.DegreeButton.onClick.AsObservable().Where(_ => Singleton<GameUIManager>.Instance.IsButtonPushOk() && Singleton<SoloManager>.Instance.GetDegree()).First().Repeat().Subscribe(_ =>
		{
			Singleton<SoloData>.Instance.ctrlWorld.StopSoloExpProductAction();
			this.StartCoroutine(this.SetDegree());
		});
	}

	/// <summary>
	/// The list button toggles the list open or closed. The difficulty button inside the list opens
	/// the drum-roll picker.
	/// </summary>
	public void CtrlQuestListButton(Button button)
	{
		// クエスト一覧
		button.OnClickAsObservable().Where(_ => !isButton && Singleton<GameUIManager>.Instance.IsButtonPushOk()).First().Repeat().Subscribe(_ =>
		{
			Singleton<SoloData>.Instance.ctrlWorld.StopSoloExpProductAction();
			this.SetQuestList();
		});

		// ノーマル ハード変更
		this.QuestListDegreeButton.onClick.AsObservable().Where(_ => Singleton<GameUIManager>.Instance.IsButtonPushOk() && Singleton<SoloManager>.Instance.GetDegree()).First().Repeat().Subscribe(_ =>
		{
			Singleton<SoloData>.Instance.ctrlWorld.StopSoloExpProductAction();
			this.CreateDegreeDramRoll();
		});
	}

	/// <summary>
	/// Builds the Normal/Hard picker. Any earlier picker is destroyed first, so only one exists.
	/// The first two children of Content become NormalObject and HardObject, which replaces
	/// whatever the inspector assigned. Content starts at one of two preset positions chosen by
	/// SarchDifficulty.
	/// </summary>
	private void CreateDegreeDramRoll()
	{
		if(Singleton<SoloObject>.Instance.DramRoll != null)
		{
			Destroy(Singleton<SoloObject>.Instance.DramRoll);
			Singleton<SoloObject>.Instance.DramRoll = null;
		}

		GameObject obj = GameObject.Instantiate(Singleton<SoloObject>.Instance.DegreeDramRollPre);
		obj.transform.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
		Singleton<GameUIManager>.Instance.InitRectTransform(obj, Vector3.one);

		Singleton<SoloObject>.Instance.DramRoll = obj;
		ScrollDramRollController CtrlDramRoll = obj.GetComponent<ScrollDramRollController>();
		CtrlDramRoll.Init(20f, 0.175f);

		NormalObject = CtrlDramRoll.Content.transform.GetChild(0).gameObject;
		HardObject = CtrlDramRoll.Content.transform.GetChild(1).gameObject;
		CtrlDramRoll.ContentsList.Add(NormalObject);
		CtrlDramRoll.ContentsList.Add(HardObject);
		CtrlDramRoll.Content.transform.localPosition = Singleton<SoloData>.Instance.SarchDifficulty == SoloData.DIFFICULTY.NORMAL ? new Vector3(-100, 130, 0) : new Vector3(-100, 190, 0);

		LimitingDistanceClick ctrlLild = NormalObject.GetComponent<LimitingDistanceClick>();
		if (ctrlLild.OnClick == null)
		{
			ctrlLild.OnClick = new LimitingDistanceClick.LimitClick();
		}
		// Tapping the entry that is already nearest confirms it: the back event is popped and the
		// list difficulty changes. Tapping the other entry only scrolls to it. The Hard handler
		// below follows the same rule.
		ctrlLild.OnClick.AsObservable().Where(_ => Singleton<GameUIManager>.Instance.IsButtonPushOk() && CtrlDramRoll.IsCanClick()).First().Repeat().Subscribe(_ =>
		{
			if(CtrlDramRoll.GetNearObject() == NormalObject)
			{
				Singleton<CriSoundManager>.Instance.PlaySystemSE("TapSoundSE", CriSoundModel.buttonNameDic[SE_NAME.OK_SMALL]);
				Singleton<BackButtonManager>.Instance.DeleteLastEvent();
				Singleton<SoloQuestListController>.Instance.ChangeQuestListDegree(CtrlDramRoll);
			}
			else
			{
				Singleton<CriSoundManager>.Instance.PlaySystemSE("TapSoundSE", CriSoundModel.buttonNameDic[SE_NAME.SELECT]);
				CtrlDramRoll.MoveTargetObject(NormalObject);
			}
		});

		LimitingDistanceClick ctrlLild2 = HardObject.GetComponent<LimitingDistanceClick>();
		if (ctrlLild2.OnClick == null)
		{
			ctrlLild2.OnClick = new LimitingDistanceClick.LimitClick();
		}
		ctrlLild2.OnClick.AsObservable().Where(_ => Singleton<GameUIManager>.Instance.IsButtonPushOk() && CtrlDramRoll.IsCanClick()).First().Repeat().Subscribe(_ =>
		{
			if (CtrlDramRoll.GetNearObject() == HardObject)
			{
				Singleton<CriSoundManager>.Instance.PlaySystemSE("TapSoundSE", CriSoundModel.buttonNameDic[SE_NAME.OK_SMALL]);
				Singleton<BackButtonManager>.Instance.DeleteLastEvent();
				Singleton<SoloQuestListController>.Instance.ChangeQuestListDegree(CtrlDramRoll);
			}
			else
			{
				Singleton<CriSoundManager>.Instance.PlaySystemSE("TapSoundSE", CriSoundModel.buttonNameDic[SE_NAME.SELECT]);
				CtrlDramRoll.MoveTargetObject(HardObject);
			}
		});
	}

	/// <summary>
	/// Closes the quest list. It is guarded by isButton, like the list toggle.
	/// </summary>
	public void CtrlCloseQuestListButton(Button button)
	{
		// クエスト一覧を閉じる
		button.OnClickAsObservable().Where(_ => !isButton && Singleton<GameUIManager>.Instance.IsButtonPushOk()).First().Repeat().Subscribe(_ =>
		{
			Singleton<SoloQuestListController>.Instance.CloseQuestList();
		});
	}

    // Story選択ボタン機能
	public void CtrlStoryButton(LimitingDistanceClick ldc, int storyId, MonoBehaviour mono)
	{
		// The subscription is tied to mono, so handlers stop when that item is destroyed. The
		// sound plays only for event stories.
		ldc.OnClick.AsObservable().Where(_ => !isButton && Singleton<GameUIManager>.Instance.IsButtonPushOk()).First().Repeat()
			.TakeUntilDestroy(mono).Subscribe(_ =>
		{ 
			if (Singleton<SoloData>.Instance.isSoloEvent)
			{
				Singleton<CriSoundManager>.Instance.PlaySystemSE("TapSoundSE", CriSoundModel.buttonNameDic[SE_NAME.OK_SMALL]);
			}
            this.StartCoroutine("WaitSetSelectQuest", storyId);
		});
	}

	/// <summary>
	/// Shared close-list-then-continue step. It needs SoloData.CurrentAnim to be set, since there
	/// is no null check. With a storyId it stores that id and opens quest selection. With the
	/// default -1 it opens the quest detail instead, which is how SetDetailQuest uses it.
	/// </summary>
	private IEnumerator WaitSetSelectQuest(int storyId = -1)
	{
		isButton = true;

		Singleton<BackButtonManager>.Instance.SetEneble(false);

		Singleton<SoloData>.Instance.CurrentAnim.SetBool("ListFlag", false);
		Singleton<SoloManager>.Instance.CreateCollider();
		int count = 0;
		// Same ten-frame hold as WaitAnimator: the collider and isButton stay up while the list
		// closes.
		while (count <= 9)
		{
			count++;
			yield return 0;
		}
		Singleton<SoloManager>.Instance.DestroyCollider();
		Singleton<SoloData>.Instance.CurrentAnim = null;

		isButton = false;
        
        if(!Singleton<SoloManager>.Instance.IsTutorial())
        {
			Singleton<BackButtonManager>.Instance.SetEneble(true);
		}
		Singleton<SoloInstance>.Instance.DestroyUI();
		if (storyId != -1)
		{
			Singleton<SoloData>.Instance.CurrentStoryId = storyId;
			Singleton<SoloInstance>.Instance.SetSelectQuest();
		}
		else
		{
			Singleton<SoloInstance>.Instance.CreateDetailQuest();
		}
	}

    // Quest選択ボタン機能
	public void CtrlQuestButton(LimitingDistanceClick ldc, int questId, int storyId, int facilityId, int stamina, MonoBehaviour mono)
	{
		ldc.OnClick.AsObservable().Where(_ => !isButton && !isPopup && Singleton<GameUIManager>.Instance.IsButtonPushOk()).First().Repeat()
			.TakeUntilDestroy(mono).Subscribe(_ =>
		{
			if(Singleton<SoloData>.Instance.isSoloEvent && !EventTimeManager.CheckEventTime(storyId, GameDataManager.EventType.SoloEvent))
			{
				Singleton<SoloInstance>.Instance.MakeEventEndPopup(Singleton<SoloData>.Instance.ctrlButton.DestroyEventUI);
			}
			else
			{
				Singleton<SoloData>.Instance.CurrentQuestId = questId;
				Singleton<SoloData>.Instance.CurrentStoryId = storyId;
				Singleton<SoloData>.Instance.CurrentFacilityId = facilityId;
				Singleton<SoloData>.Instance.CostStamina = stamina;
				this.ConfirmationQuestStamina();
			}
		});
	}

	/// <summary>
	/// The popup appears only when stamina is strictly below the cost. Example: stamina 10 and cost
	/// 10 goes straight to the detail, while cost 11 shows the popup with SetDetailQuest as its
	/// next action.
	/// </summary>
	private void ConfirmationQuestStamina()
	{
		if (Singleton<UserDataController>.Instance.Stamina < Singleton<SoloData>.Instance.CostStamina)
		{
			this.CreateStaminaPopup(this.SetDetailQuest);
		}
		else {
			this.SetDetailQuest();
		}
	}

	/// <summary>
	/// Decision on the detail screen. It re-checks the event period, this time with the stored
	/// CurrentStoryId, and on success records the zone and moves to preparation.
	/// </summary>
	public void CtrlQuestDetailDecisionButton(Button button, int zoneId, MonoBehaviour mono)
	{
		button.OnClickAsObservable().Where(_ => !isButton && !isPopup && Singleton<GameUIManager>.Instance.IsButtonPushOk()).First().Repeat()
			.TakeUntilDestroy(mono).Subscribe(_ =>
		{
			if(Singleton<SoloData>.Instance.isSoloEvent && !EventTimeManager.CheckEventTime(Singleton<SoloData>.Instance.CurrentStoryId, GameDataManager.EventType.SoloEvent))
			{
				Singleton<SoloInstance>.Instance.MakeEventEndPopup(Singleton<SoloData>.Instance.ctrlButton.DestroyEventUI);
			}
			else
			{
				Singleton<SoloData>.Instance.CurrentZoneId = zoneId;
				this.QuestDetailDecision();
			}
		});
	}

	public void CtrlSortieButton(Button button, MonoBehaviour mono)
	{
		// As in the other binds, TakeUntilDestroy sits after Repeat, so the subscription ends
		// when the owner is destroyed.
		button.OnClickAsObservable().Where(_ => !isButton && Singleton<GameUIManager>.Instance.IsButtonPushOk()).First().Repeat()
			.TakeUntilDestroy(mono).Subscribe(_ =>
		{
			// Both isButton and the back list are set before BattleReady, so no second tap or back
			// press can run during the start request.
			this.isButton = true;
			Singleton<BackButtonManager>.Instance.ButtonListClear();
			this.BattleReady();
		});
	}

	/// <summary>
	/// Plays the leader's transition voice, then picks the start path by priority: event, then
	/// experience, then area quest, then battle step. If none matches, no request is sent while
	/// isButton stays true and the back list stays cleared.
	/// </summary>
	public void BattleReady()
	{
		playBattleTransitionVoice();
		isButton = true;
		Singleton<BackButtonManager>.Instance.ButtonListClear();
		if (Singleton<SoloData>.Instance.isSoloEvent)
		{
			this.SoloEventStart();
		}
		else if (Singleton<SoloData>.Instance.isSoloExp)
		{
			this.SoloExpStart();
		}
		else if (Singleton<SoloData>.Instance.StepType == SoloData.STEP_TYPE.AREA)
		{
			this.BattleStart();
		}
		else if (Singleton<SoloData>.Instance.StepType == SoloData.STEP_TYPE.BATTLE)
		{
			this.BattleStepStart();
		}
	}

	/// <summary>
	/// The leader comes from the cloned party at CurrentPartyNum, not from UserDataController's
	/// current party. The leader's user-unit id is turned into the master unit id for the voice.
	/// </summary>
	private void playBattleTransitionVoice()
	{
		PartyData i_data = Singleton<UnitMainV2Data>.Instance.CloneData[Singleton<UnitMainV2Data>.Instance.CurrentPartyNum];
		long tmp_id = i_data.GetleaderId(i_data.leaderIndex);
		int id = Singleton<GameDataManager>.Instance.userUnitData.Data[tmp_id].unitDM.id;
		Singleton<CriSoundInstaller>.Instance.PlayBattleTransitionVoice(id);
	}

	/// <summary>
	/// Waits until the popup is gone, then reads the result. isWait still true means the next
	/// action did not run, so the step ends. Otherwise, if stamina is still short, it opens another
	/// popup. Example: cost 15 and stamina 10 after the popup repeats the prompt, while stamina 20
	/// lets the caller go on.
	/// </summary>
	private IEnumerator ConfirmationStepStamina()
	{
		this.isWait = true;
		this.CreateStaminaPopup(EndWait);
		while(Singleton<SoloObject>.Instance.CurrentPopUp != null)
		{
			yield return 0;
		}

		if (this.isWait)
		{
			this.isStepEnd = true;
		}
		else if (Singleton<SoloData>.Instance.CostStamina > Singleton<UserDataController>.Instance.Stamina)
		{
			this.StartCoroutine(this.ConfirmationStepStamina());
		}
	}

	/// <summary>
	/// Flips NORMAL and HARD and swaps the two indicator objects. It then reapplies the right-arrow
	/// rule after the 0.3 second transition and reloads the world. isButton covers the whole run,
	/// because the toggle's filter does not.
	/// </summary>
	private IEnumerator SetDegree()
	{
		isButton = true;
		Singleton<SoloData>.Instance.isChangeDifficulty = true;
		if (Singleton<SoloData>.Instance.Difficulty == SoloData.DIFFICULTY.NORMAL)
		{
			Singleton<SoloData>.Instance.Difficulty = SoloData.DIFFICULTY.HARD;
			this.DegreeHard.SetActive(true);
			this.DegreeNormal.SetActive(false);
		}
		else if (Singleton<SoloData>.Instance.Difficulty == SoloData.DIFFICULTY.HARD)
		{
			Singleton<SoloData>.Instance.Difficulty = SoloData.DIFFICULTY.NORMAL;
			this.DegreeHard.SetActive(false);
			this.DegreeNormal.SetActive(true);
		}
		Singleton<SoloManager>.Instance.CreateCollider();
		Singleton<GameSceneManager>.Instance.PlayIOAnim(false);
		yield return new WaitForSeconds(0.3f);
		if (Singleton<SoloData>.Instance.Difficulty == SoloData.DIFFICULTY.NORMAL)
		{
			// Same right-arrow rule as SetWorldButton, without the isAreaProduction check. The
			// HARD limit is one area earlier.
			if (Singleton<SoloData>.Instance.CurrentAreaId == Singleton<SoloData>.Instance.LastAreaId || Singleton<SoloData>.Instance.LastAreaId - 1 == Singleton<SoloData>.Instance.AreaMax)
			{
				this.RightButton.gameObject.SetActive(false);
			}
			else {
				this.RightButton.gameObject.SetActive(true);
			}
		}
		else
		{
			if (Singleton<SoloData>.Instance.CurrentAreaId + 1 == Singleton<SoloData>.Instance.LastAreaId || Singleton<SoloData>.Instance.LastAreaId - 1 == Singleton<SoloData>.Instance.AreaMax)
			{
				this.RightButton.gameObject.SetActive(false);
			}
			else {
				this.RightButton.gameObject.SetActive(true);
			}
		}
		Singleton<SoloManager>.Instance.SetWorld();
		isButton = false;
	}

	/// <summary>
	/// The list animator's ListAnimFlag serves as the open state, so the toggle follows what the
	/// animation last showed.
	/// </summary>
	private void SetQuestList()
	{
		bool isListOpen = QuickListAnim.GetBool("ListAnimFlag");
		if (isListOpen)
		{
			Singleton<SoloQuestListController>.Instance.CloseQuestList();
		}
		else
		{
			this.StartCoroutine(Singleton<SoloQuestListController>.Instance.OpenQuestList());
		}
	}

	/// <summary>
	/// Pans the World so the tapped node is centred and zooms the camera to size 2.5 in about
	/// moveTime seconds, then runs action. The size before zooming is clamped into
	/// [MaxCameraInSize, MaxCameraOutSize] and kept in CurrentCameraSize. Swipe coroutines are
	/// stopped first, so they cannot fight the pan.
	/// </summary>
	public IEnumerator WaitZoomUp(GameObject button, System.Action action)
	{
        Singleton<SoloManager>.Instance.CreateCollider();
        Singleton<SoloData>.Instance.CurrentCameraSize = Singleton<SoloData>.Instance.BgCamera.orthographicSize;
        if (Singleton<SoloData>.Instance.BgCamera.orthographicSize > Singleton<SoloData>.Instance.MaxCameraOutSize)
        {
			Singleton<SoloData>.Instance.CurrentCameraSize = Singleton<SoloData>.Instance.MaxCameraOutSize;
        }
        else if (Singleton<SoloData>.Instance.BgCamera.orthographicSize < Singleton<SoloData>.Instance.MaxCameraInSize)
        {
			Singleton<SoloData>.Instance.CurrentCameraSize = Singleton<SoloData>.Instance.MaxCameraInSize;
        }

		SoloSwipeMap ctrlSwipe = Singleton<SoloObject>.Instance.World.GetComponent<SoloSwipeMap>();
		ctrlSwipe.StopBoundCoroutine();
		ctrlSwipe.StopFixCoroutine();
		Singleton<SoloData>.Instance.isSlip = false;
		float moveTime = 0.25f;
		float zoom = 2.5f;
		isButton = true;

		// Pan limits at the target zoom. Example: MapWidth 2000, DispWidth 720 and zoom 2.5 give
		// 1000 - 720 * 2.5 / 5 / 2 = 820. The vertical limit uses a fixed 640 in place of the
		// display width.
		float width = Singleton<SoloData>.Instance.MapWidth / 2 - Singleton<SoloData>.Instance.DispWidth * zoom / 5 / 2;
		float height = Singleton<SoloData>.Instance.MapHeight / 2 - 640f * zoom / 5 / 2;
        Vector3 mPos = Singleton<SoloObject>.Instance.World.GetComponent<RectTransform>().localPosition;
		// The World moves opposite to the node's offset. A node at local x 300 needs the World at
		// x -300, then clamped to ±width.
		Vector3 currentPos = -button.GetComponent<RectTransform>().localPosition;
        if (currentPos.x >= width)
        {
			currentPos = new Vector3(width, currentPos.y, 0);
        }
		else if (currentPos.x <= -width)
		{
			currentPos = new Vector3(-width, currentPos.y, 0);
		}
		if (currentPos.y >= height)
		{
			currentPos = new Vector3(currentPos.x, height, 0);
		}
		else if (currentPos.y <= -height)
		{
			currentPos = new Vector3(currentPos.x, -height, 0);
		}
        Vector3 disPos = currentPos - mPos;
		// Per-step speed is distance / targetFrameRate / moveTime, sent through an "F" string
		// round trip, which rounds to the culture's default decimal places. Example: 300 units at
		// 60 fps over 0.25 s gives 20 per step, about 15 steps.
		float xSpd = (disPos.x / UnityEngine.Application.targetFrameRate / moveTime).ToString("F").ToSingle();
		float ySpd = (disPos.y / UnityEngine.Application.targetFrameRate / moveTime).ToString("F").ToSingle();
        float zSpd = ((Singleton<SoloData>.Instance.CurrentCameraSize - zoom) / UnityEngine.Application.targetFrameRate / moveTime).ToString("F").ToSingle();

        RectTransform rt = Singleton<SoloObject>.Instance.World.GetComponent<RectTransform>();
		// An axis with zero speed counts as finished from the start. The final snap after the loop
		// still puts it exactly on the target.
		bool isX = xSpd == 0 ? true : false;
		bool isY = ySpd == 0 ? true : false;
		bool isZ = zSpd == 0 ? true : false;
		// Each fixed step adds the speeds and shrinks the camera. An axis finishes when it passes
		// its target in the direction of travel, and the camera finishes at 2.5. The loop ends
		// only when all three are finished.
		while (true)
		{
			rt.localPosition = new Vector3(rt.localPosition.x + xSpd, rt.localPosition.y + ySpd, 0);
			Singleton<SoloData>.Instance.BgCamera.orthographicSize -= zSpd;
			if(Singleton<SoloData>.Instance.BgCamera.orthographicSize < zoom)
			{
				Singleton<SoloData>.Instance.BgCamera.orthographicSize = zoom;
				isZ = true;
			}

			if (rt.localPosition.x > currentPos.x && disPos.x > 0)
			{
				rt.localPosition = new Vector3(currentPos.x, rt.localPosition.y, 0);
				isX = true;
			}
			else if (rt.localPosition.x < currentPos.x && disPos.x < 0)
			{
				rt.localPosition = new Vector3(currentPos.x, rt.localPosition.y, 0);
				isX = true;
			}

			if (rt.localPosition.y > currentPos.y && disPos.y > 0)
			{
				rt.localPosition = new Vector3(rt.localPosition.x, currentPos.y, 0);
				isY = true;
			}
			else if (rt.localPosition.y < currentPos.y && disPos.y < 0)
			{
				rt.localPosition = new Vector3(rt.localPosition.x, currentPos.y, 0);
				isY = true;
			}

			if (isX && isY && isZ)
			{
				break;
			}
			yield return new WaitForFixedUpdate();
		}
        // Snaps to the exact target and size and waits one frame before removing the collider.
        // action then runs while isButton is still true, and isButton is cleared after it returns,
        // so a value the action sets synchronously is overwritten.
        Singleton<SoloObject>.Instance.World.GetComponent<RectTransform>().localPosition = new Vector3(currentPos.x, currentPos.y, 0);
        Singleton<SoloData>.Instance.BgCamera.orthographicSize = zoom;
		yield return 0;
		Singleton<SoloManager>.Instance.DestroyCollider();
		action();
		isButton = false;
	}
	#endregion

	#region SoloBattle
	/// <summary>
	/// Mode is set to BATTLE_STEP before the stamina check, so DestoryCurrentUI treats the screen
	/// as a battle step from this point on.
	/// </summary>
	public void SetBattleStep()
	{
		Singleton<SoloData>.Instance.mode = SoloData.MODE.BATTLE_STEP;
		this.StartCoroutine(CheckStaminaBattleStep());
	}

	/// <summary>
	/// If stamina is short, it runs the popup loop and waits until both the popup is gone and the
	/// stamina suffices, or until isStepEnd is raised. On isStepEnd it pans back and resets through
	/// CloseEndAction. Otherwise it drops the last back event and opens the battle-step popup.
	/// </summary>
	private IEnumerator CheckStaminaBattleStep()
	{
		if (Singleton<SoloData>.Instance.CostStamina > Singleton<UserDataController>.Instance.Stamina)
		{
			this.StartCoroutine(this.ConfirmationStepStamina());
			while (Singleton<SoloObject>.Instance.CurrentPopUp != null || Singleton<SoloData>.Instance.CostStamina > Singleton<UserDataController>.Instance.Stamina)
			{
				if (this.isStepEnd)
				{
					break;
				}
				yield return 0;
			}
			if (this.isStepEnd)
			{
				this.SetReturnCamera(this.CloseEndAction);
				yield break;
			}
		}
        Singleton<BackButtonManager>.Instance.DeleteLastEvent();
		Singleton<SoloInstance>.Instance.CreateBattleStepPopup();
	}

	/// <summary>
	/// Shared reset after a pan back: TOP mode, back button unlocked, and all three wait flags
	/// cleared, so later taps pass their filters again.
	/// </summary>
	public void CloseEndAction()
	{
		Singleton<SoloData>.Instance.mode = SoloData.MODE.TOP;
		Singleton<BackButtonManager>.Instance.SetEneble(true);
        this.isStepEnd = false;
        this.isButton = false;
        this.isWait = false;
    }
	#endregion

	#region SoloQuest


    // 選択したクエストの詳細画面をCreateする機能
    private void SetDetailQuest()
	{
		if (Singleton<SoloData>.Instance.CurrentAnim != null)
		{
			this.StartCoroutine("WaitSetSelectQuest", -1);
		}
		else
		{
			Singleton<SoloInstance>.Instance.CreateDetailQuest();
		}
	}

	/// <summary>
	/// Removes the detail UI before building the preparation screen, so the two screens never
	/// overlap.
	/// </summary>
	private void QuestDetailDecision()
	{
		Singleton<SoloInstance>.Instance.DestroyUI();
		Singleton<SoloInstance>.Instance.SetPreparationQuest();
	}

    //クエストに戦闘活性化
	private void SetSortie()
	{
		Singleton<SoloManager>.Instance.CreateCollider();
		Singleton<GameUIManager>.Instance.ctrlLoading.DestroyLoadingWindow();
		GameDataManager.QuestType tType;
		GameDataManager.EventType tet = GameDataManager.EventType.None;
		int bgId;
		// dif starts as the quest difficulty. The event branch replaces it with the event quest
		// row's id before SetQuestData.
		int dif = (int)Singleton<SoloData>.Instance.QuestDifficulty;
		int qid, zid, stime;
		int multiFlag = 0;
		int multiRoomId = 0;
		int current_shard_index = 0;
        int auto_disable = 0;
		string eventStoryName = string.Empty;
		string locationName = string.Empty;
		if (Singleton<SoloData>.Instance.StepType == SoloData.STEP_TYPE.BATTLE)
		{
			BattleStepDifficultyDataModel data = CacheManager.BattleStepDifficultyMasterData[dif.ToString()][Singleton<SoloData>.Instance.CurrentQuestId.ToString()];
			tType = GameDataManager.QuestType.BATTLESTEP;
			bgId = data.bg_id;
			qid = Singleton<SoloData>.Instance.CurrentQuestId;
			stime = data.timelimit;
            // auto_disable is inverted when copied: a master value of 0 sends 1, and any other
            // value sends 0. The other branches do the same.
            auto_disable = data.auto_disable == 0 ? 1 : 0;
			zid = 0;
		}
		else if (Singleton<SoloData>.Instance.isSoloEvent)
		{
			EventMultiQuestDataModel tQMD = CacheManager.EventMultiQuestMasterData[Singleton<SoloData>.Instance.CurrentStoryId.ToString()][Singleton<SoloData>.Instance.CurrentQuestId.ToString()];
			tType = GameDataManager.QuestType.EVENTMULTIQUEST;
			tet = GameDataManager.EventType.SoloEvent;
			qid = tQMD.event_id;
			bgId = tQMD.bg_id;
			eventStoryName = tQMD.name;
			stime = tQMD.time_limit;
			// For events and experience quests, the zone slot carries the difficulty as an int,
			// not a zone id.
			zid = (int)Singleton<SoloData>.Instance.QuestDifficulty;
			locationName = CacheManager.BgLocationMasterData[bgId.ToString()].name;
			dif = tQMD.id;

			// Only the event branch sets the multi flag and takes the room id and shard index from
			// BattleConnectData, after the event start request has run.
			multiFlag = 3;
            multiRoomId = Singleton<BattleConnectData>.Instance.roomId;
            current_shard_index = Singleton<BattleConnectData>.Instance.Shard_Index;
            auto_disable = tQMD.auto_disable == 0 ? 1 : 0;
		}
		else if (Singleton<SoloData>.Instance.isSoloExp)
		{
			ExperienceZoneDataModel tECD = CacheManager.ExperienceZoneMasterData[Singleton<SoloData>.Instance.CurrentQuestId.ToString()];
			tType = GameDataManager.QuestType.SOLOEXPERIENCEQUEST;
			tet = GameDataManager.EventType.None;
			qid = tECD.id;
			bgId = tECD.bg_id;
			eventStoryName = tECD.name;
			stime = tECD.timelimit;
			zid = (int)Singleton<SoloData>.Instance.QuestDifficulty;
			locationName = CacheManager.BgLocationMasterData[bgId.ToString()].name;
            auto_disable = tECD.auto_disable == 0 ? 1 : 0;
		}
		else
		{
			ZoneDataModel tZD = CacheManager.ZoneMasterData[dif.ToString()][Singleton<SoloData>.Instance.CurrentQuestId.ToString()];
			tType = GameDataManager.QuestType.QUEST;
			qid = Singleton<SoloData>.Instance.CurrentQuestId;
			bgId = tZD.bg_id;
			eventStoryName = CacheManager.QuestMasterData[Singleton<SoloData>.Instance.CurrentStoryId.ToString()][Singleton<SoloData>.Instance.CurrentQuestId.ToString()].name;
			stime = tZD.timelimit;
			zid = Singleton<SoloData>.Instance.CurrentZoneId;
			locationName = CacheManager.FacilityMasterData[Singleton<SoloData>.Instance.CurrentAreaId.ToString()][Singleton<SoloData>.Instance.CurrentFacilityId.ToString()].name;
            auto_disable = tZD.auto_disable == 0 ? 1 : 0;
		}

		// All four arrays are sized by PARTY_UNIT, and slots 0 to 3 are written directly below.
		long[] pmID = new long[(int)GameDataManager.GAMEDATA.PARTY_UNIT];
		int[] pmU = new int[(int)GameDataManager.GAMEDATA.PARTY_UNIT];
		long[] pid = new long[(int)GameDataManager.GAMEDATA.PARTY_UNIT];
		long[] pmPID = new long[(int)GameDataManager.GAMEDATA.PARTY_UNIT];
		//INT型最大オーバーフロー対策
		string partyId = Singleton<UserDataController>.Instance.CurrentPartyId.ToString();
		PartyData pData = Singleton<GameDataManager>.Instance.partyData.GetData(Singleton<UserDataController>.Instance.CurrentPartyId);
		pid[0] = pData.unit01_id;
		pid[1] = pData.unit02_id;
		pid[2] = pData.unit03_id;
		pid[3] = pData.unit04_id;
		// leaderIndex is 1-based, so leaderIndex 2 writes the user id into pmID[1]. Every other
		// slot stays 0.
		pmID[pData.leaderIndex - 1] = Singleton<GameDataManager>.Instance.userData.Id;
		// A zero unit id is an empty slot and leaves pmU at 0. Filled slots get the master unit id
		// through a string round trip.
		if (pid[0] != 0)
		{
			pmU[0] = Singleton<GameDataManager>.Instance.userUnitData.Data[pid[0]].unit_id.ToString().ToInt32();
		}
		if (pid[1] != 0)
		{
			pmU[1] = Singleton<GameDataManager>.Instance.userUnitData.Data[pid[1]].unit_id.ToString().ToInt32();
		}
		if (pid[2] != 0)
		{
			pmU[2] = Singleton<GameDataManager>.Instance.userUnitData.Data[pid[2]].unit_id.ToString().ToInt32();
		}
		if (pid[3] != 0)
		{
			pmU[3] = Singleton<GameDataManager>.Instance.userUnitData.Data[pid[3]].unit_id.ToString().ToInt32();
		}
		// pmPID gets the player's id only for slots that have a unit, so empty slots stay 0 in
		// every array.
		for (int i = 0; i < pmPID.Length; i++)
		{
			if (pmU[i] != 0)
			{
				pmPID[i] = Singleton<GameDataManager>.Instance.userData.Id;
			}
		}
		int[] pEffect = new int[(int)GameDataManager.EFFECT_COUNT];
		// One flag per effect. Effect keys are 1-based strings, so pEffect[0] reflects key "1". A
		// present entry gives 1 and a missing one gives 0.
		for (int i = 0; i < (int)GameDataManager.EFFECT_COUNT; i++)
		{
			if (Singleton<GameDataManager>.Instance.userEffectData.GetData((i + 1).ToString()) != null)
			{
				pEffect[i] = 1;
			}
			else
			{
				pEffect[i] = 0;
			}
		}
		#region クエストデータ設定

		// Arguments are positional, and their order must match SetQuestData. The five trailing
		// zeros and the null fill the slots this flow does not use.
		Singleton<GameDataManager>.Instance.SetQuestData(zid, qid, dif, (int)tType, bgId,
	eventStoryName, pmID, pmU, pid, 0, multiRoomId, pData.leaderIndex, pmPID, stime, tet, pEffect, locationName,
	multiFlag, current_shard_index, null, 
    auto_disable, Singleton<SoloData>.Instance.CurrentAreaId,
    0, 0, 0, 0, 0
    );

		// When the tutorial value is 18, the party members from BattleConnectData's JSON are
		// copied in. Entries that are not JSON objects become 0 in both arrays.
		if (Singleton<GameDataManager>.Instance.userData.Tutorial == 18)
		{
			// チュートリアル後半
			int[] u_uid = new int[(int)GameDataManager.GAMEDATA.PARTY_UNIT];
			long[] u_userid = new long[(int)GameDataManager.GAMEDATA.PARTY_UNIT];
			for (int i = 0; i < u_uid.Length; i++)
			{
				if (Singleton<BattleConnectData>.Instance.PartyMemberJson[i].IsObject)
				{
					u_uid[i] = Singleton<BattleConnectData>.Instance.PartyMemberJson[i]["unit_id"].ToInt32();
					// user_id is read as a long, so large ids keep every digit.
					u_userid[i] = Singleton<BattleConnectData>.Instance.PartyMemberJson[i]["user_id"].ToInt64();
				}
				else
				{
					u_uid[i] = 0;
					u_userid[i] = 0;
				}
			}
			Singleton<GameDataManager>.Instance.SetQuestDataTutorialBattle2(u_uid, u_userid);
		}

		#endregion

        // With the skip flag, quest data is still set, but the player is sent to Mypage and no
        // battle is started.
        if (Singleton<Config>.Instance.isSkipSoloBattle)
        {
			Singleton<GameSceneManager>.Instance.ChangeScene(SCENE_NAME.Mypage);
			return;
        }

        // Outside story mode, a pre-battle scenario plays only for NORMAL area quests that are not
        // events and have no user quest record yet. In story mode, the record is not checked. In
        // both cases the first entry with bef_aft 0 wins, and its id and type are saved under keys
        // prefixed with the user id.
        bool isEvent = Singleton<SoloData>.Instance.isSoloEvent || Singleton<SoloData>.Instance.isSoloExp;
        if (!Singleton<SoloManager>.Instance.isStory)
		{
			if (Singleton<SoloData>.Instance.QuestDifficulty == SoloData.DIFFICULTY.NORMAL && 
				Singleton<SoloData>.Instance.StepType == SoloData.STEP_TYPE.AREA && !isEvent && 
				CacheManager.AdventureMasterData.ContainsKey(Singleton<SoloData>.Instance.CurrentQuestId.ToString()))
			{
				if (Singleton<GameDataManager>.Instance.userQuestData.GetData(Singleton<SoloData>.Instance.CurrentQuestId.ToString(), ((int)Singleton<SoloData>.Instance.QuestDifficulty).ToString()) == null)
				{
					foreach (KeyValuePair<string, AdventureDataModel> data in CacheManager.AdventureMasterData[Singleton<SoloData>.Instance.CurrentQuestId.ToString()])
					{
						//冒険前シナリオ
						if (data.Value.bef_aft == 0)
						{
							PlayerPrefs.SetInt(Singleton<UserDataController>.Instance.Id.ToString() + "ScenarioId", data.Value.id);
							PlayerPrefs.SetInt(Singleton<UserDataController>.Instance.Id.ToString() + "ScenarioType", (int)tType);
							// In the non-story branch, the return data is set and the battle is
							// marked started before the switch to the Adventure scene. The story
							// branch only switches scene.
							Adventure.AdventureReturnController.Instance.SetData(data.Value.id, (int)tType);
							Battle.ReturnSoloBattleManager.Instance.StartBattle(true);
							GMSingleton<GameManager>.Instance.GameScene.ChangeScene(SCENE_NAME.Adventure);
							return;
						}
					}
				}
			}
		}
        else
        {
			if (Singleton<SoloData>.Instance.QuestDifficulty == SoloData.DIFFICULTY.NORMAL &&
				Singleton<SoloData>.Instance.StepType == SoloData.STEP_TYPE.AREA &&
				CacheManager.AdventureMasterData.ContainsKey(Singleton<SoloData>.Instance.CurrentQuestId.ToString()))
			{
				foreach (KeyValuePair<string, AdventureDataModel> data in CacheManager.AdventureMasterData[Singleton<SoloData>.Instance.CurrentQuestId.ToString()])
				{
					//冒険前シナリオ
					if (data.Value.bef_aft == 0)
					{
						PlayerPrefs.SetInt(Singleton<UserDataController>.Instance.Id.ToString() + "ScenarioId", data.Value.id);
						PlayerPrefs.SetInt(Singleton<UserDataController>.Instance.Id.ToString() + "ScenarioType", (int)tType);
						GMSingleton<GameManager>.Instance.GameScene.ChangeScene(SCENE_NAME.Adventure);
						return;
					}
				}
			}
		}
		// Reached when no pre-battle scenario applies: the battle is marked started and the Battle
		// scene loads.
		Battle.ReturnSoloBattleManager.Instance.StartBattle(true);
		GMSingleton<GameManager>.Instance.GameScene.ChangeScene(SCENE_NAME.Battle);
	}

	/// <summary>
	/// Opens the stamina popup on top of the canvas. It hands over the current back action, this
	/// controller, the continuation action and the cost. The popup is stored as CurrentPopUp, which
	/// the stamina loops poll to know when it has closed.
	/// </summary>
	private void CreateStaminaPopup(System.Action action)
	{
		isPopup = false;
		GameObject popUp = Instantiate(Singleton<SoloObject>.Instance.QuestPopupStaminaEmrtyPre);
		popUp.transform.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
		Singleton<GameUIManager>.Instance.InitRectTransform(popUp, Vector3.one);
		popUp.transform.SetAsLastSibling();
		QuestStaminaPopupManager popupManager = popUp.GetComponent<QuestStaminaPopupManager>();
		popupManager.LastAction = Singleton<SoloData>.Instance.CurrentAction;
		popupManager.LastMono = this;
		popupManager.NextAction = action;
		popupManager.Stamina = Singleton<SoloData>.Instance.CostStamina;
		Singleton<SoloObject>.Instance.CurrentPopUp = popUp;
	}
	#endregion

	#region Sarch
	private void SetSarchButton()
	{
		// クエスト一覧の検索ボタン
		this.SarchButton.OnClickAsObservable().Where(__ => Singleton<GameUIManager>.Instance.IsButtonPushOk()
			&& this.QuickListAnim.GetBool("ListAnimFlag")).First().Repeat().Subscribe(_ =>
		{
			isPopup = true;
			GameObject sararchQuestPopup = Instantiate(Singleton<SoloObject>.Instance.RefineQuestPopupPre);
			sararchQuestPopup.transform.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
			Singleton<GameUIManager>.Instance.InitRectTransform(sararchQuestPopup, Vector3.one);
			sararchQuestPopup.transform.SetAsLastSibling();
			Singleton<SoloObject>.Instance.CurrentPopUp = sararchQuestPopup;
		});

		// クエスト一覧送り
		this.QuestListLeftButton.OnClickAsObservable().Where(__ => Singleton<GameUIManager>.Instance.IsButtonPushOk()
			&& this.QuickListAnim.GetBool("ListAnimFlag")).First().Repeat().Subscribe(_ =>
		{
			// Paging wraps around. With MaxQuestListPage 3, going left from page 1 gives page 3
			// and going right from page 3 gives page 1.
			Singleton<SoloData>.Instance.CurrentQuestListPage--;
			if (Singleton<SoloData>.Instance.CurrentQuestListPage <= 0)
			{
				Singleton<SoloData>.Instance.CurrentQuestListPage = Singleton<SoloData>.Instance.MaxQuestListPage;
			}
			this.StartCoroutine(this.ChangeQuestListPage());
		});

		// クエスト一覧戻し
		this.QuestListRightButton.OnClickAsObservable().Where(__ => Singleton<GameUIManager>.Instance.IsButtonPushOk()
			&& this.QuickListAnim.GetBool("ListAnimFlag")).First().Repeat().Subscribe(_ =>
		{
			Singleton<SoloData>.Instance.CurrentQuestListPage++;
			if (Singleton<SoloData>.Instance.CurrentQuestListPage > Singleton<SoloData>.Instance.MaxQuestListPage)
			{
				Singleton<SoloData>.Instance.CurrentQuestListPage = 1;
			}
			this.StartCoroutine(this.ChangeQuestListPage());
		});
	}

	/// <summary>
	/// Rebuilds the visible page. Old rows are destroyed, scrolling is stopped, and the scrollbar
	/// is reset to 1. Rows are then created for the indexes (page - 1) * MaxListCount up to
	/// MaxListCount further, stopping at SortQuestData.Count. Example: page 2, MaxListCount 10 and
	/// 15 quests give indexes 10 to 14.
	/// </summary>
	private IEnumerator ChangeQuestListPage()
	{
		Singleton<SoloManager>.Instance.CreateCollider();
		Singleton<BackButtonManager>.Instance.SetEneble(false);
		foreach (Transform obj in Singleton<SoloObject>.Instance.QuestListContent.transform)
		{
			Destroy(obj.gameObject);
		}


		Singleton<SoloObject>.Instance.QuestListContent.transform.parent.GetComponent<ScrollRect>().StopMovement();
		Singleton<SoloObject>.Instance.QuestListContent.transform.parent.parent.FindChild("ScrollBar").GetComponent<Scrollbar>().value = 1f;
		int idx = (Singleton<SoloData>.Instance.CurrentQuestListPage - 1) * Singleton<SoloData>.Instance.MaxListCount;
		for (int i = idx; i < idx + Singleton<SoloData>.Instance.MaxListCount; ++i)
		{
			if (i >= Singleton<SoloData>.Instance.SortQuestData.Count)
			{
				break;
			}
			GameObject obj = Instantiate(Singleton<SoloObject>.Instance.QuestNameBasePre);
			obj.transform.SetParent(Singleton<SoloObject>.Instance.QuestListContent.transform);
			obj.transform.localScale = Vector3.one;
			obj.transform.localPosition = Vector3.zero;
			SoloQuestButton questButton = obj.GetComponent<SoloQuestButton>();
			// Each row's id, facility, story and name come from QuestListDic, keyed by the id of
			// the sorted entry.
			questButton.id = Singleton<SoloData>.Instance.QuestListDic[Singleton<SoloData>.Instance.SortQuestData[i].Value.id].id;
			questButton.FacilityId = Singleton<SoloData>.Instance.QuestListDic[Singleton<SoloData>.Instance.SortQuestData[i].Value.id].facilityId;
			questButton.StoryId = Singleton<SoloData>.Instance.QuestListDic[Singleton<SoloData>.Instance.SortQuestData[i].Value.id].storyId;
			obj.name = Singleton<SoloData>.Instance.QuestListDic[Singleton<SoloData>.Instance.SortQuestData[i].Value.id].questName;
			questButton.Init();
		}

		SoloContentObject content = Singleton<SoloObject>.Instance.Root.GetComponent<SoloContentObject>();
		// The page label reads, for example, "2/3".
		content.Page.text = Singleton<SoloData>.Instance.CurrentQuestListPage + "/" + Singleton<SoloData>.Instance.MaxQuestListPage;
		yield return 0;
		Singleton<SoloManager>.Instance.DestroyCollider();
		Singleton<BackButtonManager>.Instance.SetEneble(true);
	}
	#endregion

	#region 戻るボタンの設定
	/// <summary>
	/// Pushes the back event that fits the current screen and makes it the new CurrentAction. The
	/// previous action goes in as the fallback.
	/// </summary>
	public void SetBackButtonEvent()
	{
		if (Singleton<SoloData>.Instance.isList)
		{
			//一覧のときの戻るボタン設定
			Singleton<BackButtonManager>.Instance.SetEvent(this, Singleton<SoloQuestListController>.Instance.CloseQuestList, SE_NAME.LIST_TAB_CLOSE, Singleton<SoloData>.Instance.CurrentAction);
			Singleton<SoloData>.Instance.CurrentAction = Singleton<SoloQuestListController>.Instance.CloseQuestList;
		}
		else {
			//一覧じゃないときの戻るボタン設定
			Singleton<BackButtonManager>.Instance.SetEvent(this, DestoryCurrentUI, Singleton<SoloData>.Instance.CurrentAction);
			Singleton<SoloData>.Instance.CurrentAction = DestoryCurrentUI;
		}
	}
	#endregion

	#region カメラ制限
	/// <summary>
	/// Applies CurrentCameraSize and recomputes the pan limits for that size, using the same
	/// formula as WaitZoomUp. It then clamps the World inside those limits on each axis.
	/// </summary>
	private void SetCameraPosition()
	{
		RectTransform rt = Singleton<SoloObject>.Instance.World.GetComponent<RectTransform>();
		Singleton<SoloData>.Instance.BgCamera.orthographicSize = Singleton<SoloData>.Instance.CurrentCameraSize;
		Singleton<SoloData>.Instance.widthLimit = Singleton<SoloData>.Instance.MapWidth / 2 - Singleton<SoloData>.Instance.DispWidth * Singleton<SoloData>.Instance.BgCamera.orthographicSize / 5 / 2;
		Singleton<SoloData>.Instance.heightLimit = Singleton<SoloData>.Instance.MapHeight / 2 - 640f * Singleton<SoloData>.Instance.BgCamera.orthographicSize / 5 / 2;
		if (rt.localPosition.x >= Singleton<SoloData>.Instance.widthLimit)
		{
			rt.localPosition = new Vector3(Singleton<SoloData>.Instance.widthLimit, rt.localPosition.y, 0);
		}
		else if (rt.localPosition.x <= -Singleton<SoloData>.Instance.widthLimit)
		{
			rt.localPosition = new Vector3(-Singleton<SoloData>.Instance.widthLimit, rt.localPosition.y, 0);
		}

		if (rt.localPosition.y >= Singleton<SoloData>.Instance.heightLimit)
		{
			rt.localPosition = new Vector3(rt.localPosition.x, Singleton<SoloData>.Instance.heightLimit, 0);
		}
		else if (rt.localPosition.y <= -Singleton<SoloData>.Instance.heightLimit)
		{
			rt.localPosition = new Vector3(rt.localPosition.x, -Singleton<SoloData>.Instance.heightLimit, 0);
		}
	}

	/// <summary>
	/// Zooms back to MaxCameraInSize, with the target position clamped to the limits for that size.
	/// The limits are also stored on SoloData. The loop runs a fixed number of fixed steps, not
	/// until the target is reached. Example: 0.25 s at 60 fps ends when count reaches 16, after 16
	/// increments, and the exact values are then snapped.
	/// </summary>
	private IEnumerator ReturnCameraPosition(System.Action endAction)
	{
		Singleton<SoloManager>.Instance.CreateCollider();
		RectTransform rt = Singleton<SoloObject>.Instance.World.GetComponent<RectTransform>();
        float ToCameraSize = Singleton<SoloData>.Instance.MaxCameraInSize;
		Singleton<SoloData>.Instance.widthLimit = Singleton<SoloData>.Instance.MapWidth / 2 - Singleton<SoloData>.Instance.DispWidth * ToCameraSize / 5 / 2;
		Singleton<SoloData>.Instance.heightLimit = Singleton<SoloData>.Instance.MapHeight / 2 - 640f * ToCameraSize / 5 / 2;
		float ToX = rt.localPosition.x;
		float ToY = rt.localPosition.y;
		if (rt.localPosition.x >= Singleton<SoloData>.Instance.widthLimit)
		{
			ToX = Singleton<SoloData>.Instance.widthLimit;
		}
		else if (rt.localPosition.x <= -Singleton<SoloData>.Instance.widthLimit)
		{
			ToX = -Singleton<SoloData>.Instance.widthLimit;
		}

		if (rt.localPosition.y >= Singleton<SoloData>.Instance.heightLimit)
		{
			ToY = Singleton<SoloData>.Instance.heightLimit;
		}
		else if (rt.localPosition.y <= -Singleton<SoloData>.Instance.heightLimit)
		{
			ToY = -Singleton<SoloData>.Instance.heightLimit;
		}

		float time = 0.25f;
		float valX = (ToX - rt.localPosition.x) / time / Application.targetFrameRate;
		float valY = (ToY - rt.localPosition.y) / time / Application.targetFrameRate;
		float valS = (ToCameraSize - Singleton<SoloData>.Instance.BgCamera.orthographicSize) / time / Application.targetFrameRate;

		int count = 0;
		while (true)
		{
			rt.localPosition = new Vector3(rt.localPosition.x + valX, rt.localPosition.y + valY, rt.localPosition.z);
			Singleton<SoloData>.Instance.BgCamera.orthographicSize += valS;
			count++;
			if (count > time * Application.targetFrameRate)
			{
				break;
			}
			yield return new WaitForFixedUpdate();
		}
		Singleton<SoloData>.Instance.BgCamera.orthographicSize = ToCameraSize;
		rt.localPosition = new Vector3(ToX, ToY, rt.localPosition.z);
		yield return 0;
		Singleton<SoloManager>.Instance.DestroyCollider();
		// endAction is optional. SetReturnCamera passes null by default.
		if(endAction != null){ endAction(); }
	}

	public void SetReturnCamera(System.Action endAction = null)
	{
		this.StartCoroutine(this.ReturnCameraPosition(endAction));
	}
	#endregion

	#region Quest
	/// <summary>
	/// Used only when battles are skipped: it posts a result and then runs SetSortie.
	/// </summary>
	private void BattleEnd()
	{
		this.StartCoroutine(this.LoadBattleEnd(SetSortie));
	}
	/// <summary>
	/// With the skip flag, the start request is followed by a posted result instead of going
	/// straight to SetSortie.
	/// </summary>
	private void BattleStart()
	{
		if (!Singleton<Config>.Instance.isSkipSoloBattle)
		{
			this.StartCoroutine(this.LoadBattleStart(SetSortie));
		}
		else
        {
			this.StartCoroutine(this.LoadBattleStart(BattleEnd));
		}
	}

	/// <summary>
	/// Sends the area quest start with the zone, party changes and the three assist item ids.
	/// CtrlUnitChange must be set, because its return value replaces the query dictionary. For the
	/// tutorial values 13 and 26, endAction runs only after the tutorial progress save completes.
	/// </summary>
	public IEnumerator LoadBattleStart(System.Action endAction)
	{
		Singleton<GameUIManager>.Instance.ctrlLoading.MakeSmallLoadingWindow(LoadingController.LoadType.Connect);
		Dictionary<string, string> QueryParams = new Dictionary<string, string>();
		QueryParams.Add("zid", Singleton<SoloData>.Instance.CurrentZoneId.ToString());
		QueryParams = Singleton<SoloData>.Instance.CtrlUnitChange.SetQuestPartyChange(QueryParams);
		QueryParams.Add("effect1", Singleton<QuestAssistItemController>.Instance.AutoBattleItemId.ToString());
		QueryParams.Add("effect2", Singleton<QuestAssistItemController>.Instance.DropItemItemId.ToString());
		QueryParams.Add("effect3", Singleton<QuestAssistItemController>.Instance.SoulDropItemId.ToString());
		yield return this.StartCoroutine(Singleton<BattleConnectData>.Instance.LoadFromServer("api/quest/story/start", QueryParams, true, null, false));
		//チュートリアル1-A
		if (Singleton<GameDataManager>.Instance.userData.Tutorial == 13)
		{
			Singleton<TutorialManager>.Instance.isBattleConnect = true;
			Singleton<GameDataManager>.Instance.userData.SaveUserTutorialData(TutorialController.TutorialType.SCENARIO_1_A, () =>
			{
                FoxPlugin.sendLtvWithParameter(6864,6862,"tutorial","6");
                endAction();
			});
		}
		//チュートリアル1-B
		else if (Singleton<GameDataManager>.Instance.userData.Tutorial == 26)
		{
			Singleton<TutorialManager>.Instance.isBattleConnect = true;
			Singleton<GameDataManager>.Instance.userData.SaveUserTutorialData(TutorialController.TutorialType.SCENARIO_1_B, () =>
			{
                FoxPlugin.sendLtvWithParameter(6864,6862,"tutorial","12");
				endAction();
			});
		}
		else {
			endAction();
		}
	}

	/// <summary>
	/// Posts a fixed result: only slot 0 holds the first party unit and the user id, clear comes
	/// from ClearNum, soul is 200, and all other stats are 0. It waits for the download and then
	/// for Error to be null, and calls endAction after the response is disposed.
	/// </summary>
	public IEnumerator LoadBattleEnd(System.Action endAction)
	{
		Singleton<GameUIManager>.Instance.ctrlLoading.MakeSmallLoadingWindow(LoadingController.LoadType.Connect);
		Dictionary<string, string> QueryParams = new Dictionary<string, string>();
		long currentPartyId = Singleton<UserDataController>.Instance.CurrentPartyId;
		PartyData u_data = Singleton<GameDataManager>.Instance.partyData.GetData(currentPartyId);
		QueryParams.Add("members[0][id]", u_data.unit01_id.ToString());
		QueryParams.Add("members[0][user_id]", Singleton<GameDataManager>.Instance.userData.Id.ToString());
		QueryParams.Add("members[1][id]", "0");
		QueryParams.Add("members[1][user_id]", "0");
		QueryParams.Add("members[2][id]", "0");
		QueryParams.Add("members[2][user_id]", "0");
		QueryParams.Add("members[3][id]", "0");
		QueryParams.Add("members[3][user_id]", "0");
		QueryParams.Add("zid", Singleton<SoloData>.Instance.CurrentZoneId.ToString());
		QueryParams.Add("clear", ClearNum);
		QueryParams.Add("die", "0");
		QueryParams.Add("soul", "200");
		QueryParams.Add("broken_parts", "0");
		QueryParams.Add("rare_monster_num", "0");
		QueryParams.Add("total_combo", "0");
		QueryParams.Add("max_combo", "0");
		QueryParams.Add("max_dmg", "0");
		QueryParams.Add("clear_time", "0");
		QueryParams.Add("ult_finish", "0");
		QueryParams.Add("my_debuffs[0]", "0");
		QueryParams.Add("boss_debuffs[0]", "0");
		using (NetworkManager.NetworkResponse data = Singleton<NetworkManager>.Instance.Download(Singleton<GameDataManager>.Instance.GetServerProgramPath() + "api/quest/story/result", QueryParams, true, true))
		{
			while (!data.IsDone)
			{
				yield return 0;
			}
			while (data.Error != null)
			{
				yield return 0;
			}
			if (data.Error == null)
			{
			}
		}
		endAction();
	}
	#endregion

	#region SoloEvent
	/// <summary>
	/// Event battles always go through SetSortie. There is no skip branch here.
	/// </summary>
	private void SoloEventStart()
	{
		this.StartCoroutine(this.LoadSoloEventStart(SetSortie));
	}

	/// <summary>
	/// Event start: the quest id, the event id (taken from CurrentStoryId), event party changes,
	/// assist items, the area, and Difficulty rather than QuestDifficulty.
	/// </summary>
	public IEnumerator LoadSoloEventStart(System.Action endAction)
	{
		Singleton<GameUIManager>.Instance.ctrlLoading.MakeSmallLoadingWindow(LoadingController.LoadType.Connect);
		Dictionary<string, string> QueryParams = new Dictionary<string, string>();
		QueryParams.Add("qid", Singleton<SoloData>.Instance.CurrentQuestId.ToString());
		QueryParams.Add("eid", Singleton<SoloData>.Instance.CurrentStoryId.ToString());
		QueryParams = Singleton<SoloData>.Instance.CtrlUnitChange.SetSoloEventChange(QueryParams);
		QueryParams.Add("effect1", Singleton<QuestAssistItemController>.Instance.AutoBattleItemId.ToString());
		QueryParams.Add("effect2", Singleton<QuestAssistItemController>.Instance.DropItemItemId.ToString());
		QueryParams.Add("effect3", Singleton<QuestAssistItemController>.Instance.SoulDropItemId.ToString());
		QueryParams.Add("area_id", Singleton<SoloData>.Instance.CurrentAreaId.ToString());
		QueryParams.Add("difficulty", ((int)Singleton<SoloData>.Instance.Difficulty).ToString());
		yield return this.StartCoroutine(Singleton<BattleConnectData>.Instance.LoadFromServer("api/quest/event/multi/host/start", QueryParams, true, null, false));

		endAction();
	}
	#endregion

	#region SoloExp
	/// <summary>
	/// Experience battles always continue with SetSortie.
	/// </summary>
	private void SoloExpStart()
    {
		this.StartCoroutine(this.LoadSoloExpStart(SetSortie));
	}
	public IEnumerator LoadSoloExpStart(System.Action endAction)
	{
		Singleton<GameUIManager>.Instance.ctrlLoading.MakeSmallLoadingWindow(LoadingController.LoadType.Connect);
		Dictionary<string, string> QueryParams = new Dictionary<string, string>();
		// For experience quests, the zid parameter carries CurrentQuestId.
		QueryParams.Add("zid", Singleton<SoloData>.Instance.CurrentQuestId.ToString());
		QueryParams = Singleton<SoloData>.Instance.CtrlUnitChange.SetQuestPartyChange(QueryParams);
		QueryParams.Add("effect1", Singleton<QuestAssistItemController>.Instance.AutoBattleItemId.ToString());
		QueryParams.Add("effect2", Singleton<QuestAssistItemController>.Instance.DropItemItemId.ToString());
		QueryParams.Add("effect3", Singleton<QuestAssistItemController>.Instance.SoulDropItemId.ToString());
		QueryParams.Add("area_id", Singleton<SoloData>.Instance.CurrentAreaId.ToString());
		QueryParams.Add("difficulty", ((int)Singleton<SoloData>.Instance.Difficulty).ToString());
		yield return this.StartCoroutine(Singleton<BattleConnectData>.Instance.LoadFromServer("api/quest/experience/start", QueryParams, true, null, false));

		endAction();
	}
	#endregion

	#region BattleStep
	/// <summary>
	/// Skip path for battle steps: it posts the step result and then runs SetSortie.
	/// </summary>
	private void BattleStepEnd()
	{
		this.StartCoroutine(this.LoadBattleStepEnd(SetSortie));
	}

	/// <summary>
	/// Mirrors BattleStart, choosing between the direct sortie and the posted result by the skip
	/// flag.
	/// </summary>
	private void BattleStepStart()
	{
		if (!Singleton<Config>.Instance.isSkipSoloBattle)
		{
			this.StartCoroutine(this.LoadBattleStepStart(SetSortie));
		}
		else
		{
			this.StartCoroutine(this.LoadBattleStepStart(BattleStepEnd));
		}
	}

	/// <summary>
	/// Step start: difficulty and step id from the quest fields, plus party changes and assist
	/// items.
	/// </summary>
	public IEnumerator LoadBattleStepStart(System.Action endAction)
	{
		Singleton<GameUIManager>.Instance.ctrlLoading.MakeSmallLoadingWindow(LoadingController.LoadType.Connect);
		Dictionary<string, string> QueryParams = new Dictionary<string, string>();
		QueryParams.Add("dif", ((int)Singleton<SoloData>.Instance.QuestDifficulty).ToString());
		QueryParams.Add("sid", Singleton<SoloData>.Instance.CurrentQuestId.ToString());
		QueryParams = Singleton<SoloData>.Instance.CtrlUnitChange.SetQuestPartyChange(QueryParams);
		QueryParams.Add("effect1", Singleton<QuestAssistItemController>.Instance.AutoBattleItemId.ToString());
		QueryParams.Add("effect2", Singleton<QuestAssistItemController>.Instance.DropItemItemId.ToString());
		QueryParams.Add("effect3", Singleton<QuestAssistItemController>.Instance.SoulDropItemId.ToString());
		yield return this.StartCoroutine(Singleton<BattleConnectData>.Instance.LoadFromServer("api/step/battle/start", QueryParams, true, null, false));
		endAction();
	}

	/// <summary>
	/// Same fixed payload as LoadBattleEnd, keyed by dif and sid. This one waits only for IsDone
	/// before calling endAction.
	/// </summary>
	public IEnumerator LoadBattleStepEnd(System.Action endAction)
    {
		Singleton<GameUIManager>.Instance.ctrlLoading.MakeSmallLoadingWindow(LoadingController.LoadType.Connect);
		Dictionary<string, string> QueryParams = new Dictionary<string, string>();
		long currentPartyId = Singleton<UserDataController>.Instance.CurrentPartyId;
		PartyData u_data = Singleton<GameDataManager>.Instance.partyData.GetData(currentPartyId);
		QueryParams.Add("members[0][id]", u_data.unit01_id.ToString());
		QueryParams.Add("members[0][user_id]", Singleton<GameDataManager>.Instance.userData.Id.ToString());
		QueryParams.Add("members[1][id]", "0");
		QueryParams.Add("members[1][user_id]", "0");
		QueryParams.Add("members[2][id]", "0");
		QueryParams.Add("members[2][user_id]", "0");
		QueryParams.Add("members[3][id]", "0");
		QueryParams.Add("members[3][user_id]", "0");
		QueryParams.Add("dif", ((int)Singleton<SoloData>.Instance.QuestDifficulty).ToString());
		QueryParams.Add("sid", Singleton<SoloData>.Instance.CurrentQuestId.ToString());
		QueryParams.Add("clear", ClearNum);
		QueryParams.Add("die", "0");
		QueryParams.Add("soul", "200");
		QueryParams.Add("broken_parts", "0");
		QueryParams.Add("rare_monster_num", "0");
		QueryParams.Add("total_combo", "0");
		QueryParams.Add("max_combo", "0");
		QueryParams.Add("max_dmg", "0");
		QueryParams.Add("clear_time", "0");
		QueryParams.Add("ult_finish", "0");
		QueryParams.Add("my_debuffs[0]", "0");
		QueryParams.Add("boss_debuffs[0]", "0");
		using (NetworkManager.NetworkResponse data = Singleton<NetworkManager>.Instance.Download(Singleton<GameDataManager>.Instance.GetServerProgramPath() + "api/step/battle/result", QueryParams, true, true))
		{
			while (!data.IsDone)
			{
				yield return 0;
            }
            if (data.Error == null)
			{
			}
		}
		endAction();
	}
	#endregion

	#region Tresure
	/// <summary>
	/// Fixes QuestDifficulty from the current Difficulty, then opens the chest and rebuilds the map
	/// nodes through CreateGotTresureStep.
	/// </summary>
	public void SetTresureStep()
	{
		Singleton<SoloData>.Instance.QuestDifficulty = Singleton<SoloData>.Instance.Difficulty;
		this.StartCoroutine(this.LoadTresure(this.CreateGotTresureStep));
	}

	/// <summary>
	/// Claims the chest and plays the open sequence. The step id is the map row's type_id for the
	/// current area and zone. After the request, the reward is read from
	/// TreasureStepDifficultyMasterData by the same dif and sid strings.
	/// </summary>
	public IEnumerator LoadTresure(System.Action endAction)
	{
		isButton = true;
		Singleton<GameUIManager>.Instance.isCanSwipe = false;
		Singleton<GameUIManager>.Instance.ctrlLoading.MakeSmallLoadingWindow(LoadingController.LoadType.Connect);
		Dictionary<string, string> QueryParams = new Dictionary<string, string>();
		string dif = ((int)Singleton<SoloData>.Instance.QuestDifficulty).ToString();
		string sid = CacheManager.MapMasterData[Singleton<SoloData>.Instance.CurrentAreaId.ToString()][Singleton<SoloData>.Instance.CurrentZoneId.ToString()].type_id.ToString();
		QueryParams.Add("dif", dif);
		QueryParams.Add("sid", sid);

		using (NetworkManager.NetworkResponse data = Singleton<NetworkManager>.Instance.Download(Singleton<GameDataManager>.Instance.GetServerProgramPath() + "api/step/treasure", QueryParams, true, true))
		{
			while (!data.IsDone)
			{
				yield return 0;
			}
			while (data.Error != null)
			{
				yield return 0;
			}
			if (data.Error == null)
			{
				TreasureStepDifficultyDataModel tre = CacheManager.TreasureStepDifficultyMasterData[dif][sid];
				Singleton<SoloData>.Instance.TresureData = new SoloData.GetTresureData();
				Singleton<SoloData>.Instance.TresureData.type_id = tre.mission_bonus_type;
				Singleton<SoloData>.Instance.TresureData.id = tre.mission_bonus_id;
				Singleton<SoloData>.Instance.TresureData.count = tre.mission_bonus_value;

				//現在のジェム・コインを減らす
				if (Singleton<SoloData>.Instance.TresureData.type_id == 1)
				{
					SingletonMonoBehaviour<HeaderController>.Instance.moneyText.text = (SingletonMonoBehaviour<HeaderController>.Instance.moneyText.text.ToUInt32() - Singleton<SoloData>.Instance.TresureData.count).ToString();
				}
			}
		}

		Singleton<GameUIManager>.Instance.ctrlLoading.DestroyLoadingWindow();
		Singleton<SoloManager>.Instance.CreateCollider();
		// Starts the icon load for the reward and sets the chest animator's StepFlag to 3 at the
		// same time.
		this.StartCoroutine(this.TresureCoroutine(GMSingleton<GameManager>.Instance.IconLoader.GetLoadRawImagePath(Singleton<SoloObject>.Instance.GetTresureItem.GetComponent<RawImage>(), Singleton<SoloData>.Instance.TresureData.type_id, Singleton<SoloData>.Instance.TresureData.id)));
		Singleton<SoloData>.Instance.TresureAnimator.SetInteger("StepFlag", 3);
		Singleton<BackButtonManager>.Instance.SetEneble(false);

		//箱開く＆宝物取得演出
		yield return new WaitForSeconds(0.2f);
		Singleton<CriSoundManager>.Instance.PlaySystemSE(CriSoundModel.SystemSE.MapItemOpen);
		yield return new WaitForSeconds(0.9f);
		Singleton<CriSoundManager>.Instance.PlaySystemSE(CriSoundModel.SystemSE.MapItemGet);
		yield return new WaitForSeconds(1.9f);
		Singleton<BackButtonManager>.Instance.SetEneble(true);

		if (Singleton<SoloData>.Instance.TresureData.type_id == 1)
		{
			SingletonMonoBehaviour<HeaderController>.Instance.moneyText.text = ((Singleton<GameDataManager>.Instance.userData.PurchaseFree + Singleton<GameDataManager>.Instance.userData.PurchasePaid)).ToString();
		}
		GameObject popup = (GameObject)Instantiate(Resources.Load("Popup01Medium"));
		RectTransform rt = popup.GetComponent<RectTransform>();
		//ポップアップの位置合わせ
		rt.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
		rt.localPosition = Vector3.zero;
		rt.localScale = Vector3.one;
		rt.sizeDelta = Vector2.zero;
		PopupObjects com = popup.GetComponent<PopupObjects>();
		com.titleText.text = "宝箱";
		if (Singleton<SoloData>.Instance.TresureData != null)
		{
			string type = string.Empty;
			string countText = string.Empty;
			type = GMSingleton<GameManager>.Instance.IconLoader.GetItemName(Singleton<SoloData>.Instance.TresureData.type_id, Singleton<SoloData>.Instance.TresureData.id);
			countText = Singleton<SoloData>.Instance.TresureData.count.ToString();
			// The detail text joins the item name, the particle を, the count, and the fixed ending
			// 個取得しました。.
			com.detailText.text = type + "を" + countText + "個取得しました。";
        }

		Button button = com.positiveBtn;
		// First without Repeat, so the OK button closes the popup once. The back event below
		// closes it the same way, but that path does not call DeleteLastEvent.
		button.OnClickAsObservable().Where(__ => Singleton<GameUIManager>.Instance.IsButtonPushOk()).First().Subscribe
		(_ =>
		{
			Singleton<BackButtonManager>.Instance.SetEneble(false);
			com.closeAnim.WaitBooleanEndEvent("PopupFlag", false, delegate
			{
				Singleton<BackButtonManager>.Instance.DeleteLastEvent();
				Destroy(popup);
				popup = null;
			});
		}, () => {});
		Singleton<BackButtonManager>.Instance.SetEvent(this, () =>
		{
			Singleton<BackButtonManager>.Instance.SetEneble(false);
			com.closeAnim.WaitBooleanEndEvent("PopupFlag", false, delegate
			{
				Destroy(popup);
				popup = null;
			});
		}, () => {});


		// popup is the local captured by both close callbacks. They set it to null after
		// destroying it, which ends this wait.
		while (popup != null)
		{
			yield return 0;
		}
		isButton = false;
		Singleton<GameUIManager>.Instance.isCanSwipe = true;
        SetReturnCamera(endAction);
	}

	/// <summary>
	/// Loads the reward icon into GetTresureItem's RawImage. An empty path skips everything. The
	/// loading indicator is removed whether or not the load succeeded.
	/// </summary>
	IEnumerator TresureCoroutine(string path)
	{
		if (path == string.Empty)
		{
			yield break;
		}
		Singleton<SoloObject>.Instance.GetTresureItem.AddComponent<UIAssetLoadController>().MakeAssetLoadingObjDontDestroyAtNotActive(LoadingController.LOAD_UI_SIZE.L48x48, Singleton<SoloObject>.Instance.GetTresureItem.transform);
		using (NetworkManager.NetworkResponse response = Singleton<NetworkManager>.Instance.LoadAssetBundle(path, true))
		{
			while (!response.IsDone)
			{
				yield return null;
			}
			if (response.Error == null)
			{
				RawImage tex = Singleton<SoloObject>.Instance.GetTresureItem.GetComponent<RawImage>();
				if(tex != null)
				{
					tex.texture = response.AssetBundle as Texture2D;
				}
			}
		}
		Singleton<SoloObject>.Instance.GetTresureItem.GetComponent<UIAssetLoadController>().DestroyAssetLoadParentObj();
	}

	/// <summary>
	/// Replaces the chest node with a cleared step and unlocks the next node on the same route, the
	/// one with root_no one higher. Children of PositionRoot are named by zone id: the names are
	/// parsed as ints and turned back into strings, so "07" matches key "7". Names that are not
	/// numbers make int.Parse throw.
	/// </summary>
	private void CreateGotTresureStep()
	{
		int areaId = CacheManager.MapMasterData[Singleton<SoloData>.Instance.CurrentAreaId.ToString()][Singleton<SoloData>.Instance.CurrentZoneId.ToString()].root_id;
		int rootNo = CacheManager.MapMasterData[Singleton<SoloData>.Instance.CurrentAreaId.ToString()][Singleton<SoloData>.Instance.CurrentZoneId.ToString()].root_no;
		GameObject treasureImage = null;
		foreach (Transform obj in Singleton<SoloObject>.Instance.PositionRoot)
		{
			if (!CacheManager.MapMasterData[Singleton<SoloData>.Instance.CurrentAreaId.ToString()].ContainsKey(int.Parse(obj.name).ToString()))
			{
				continue;
			}
			MapDataModel data = CacheManager.MapMasterData[Singleton<SoloData>.Instance.CurrentAreaId.ToString()][int.Parse(obj.name).ToString()];
			if (int.Parse(obj.name) == Singleton<SoloData>.Instance.CurrentZoneId)
			{
				foreach (Transform s in obj)
				{
					Destroy(s.gameObject);
				}
				SoloInstance.Instance.CreateStep(Singleton<SoloObject>.Instance.StepClearedPre, obj);
				treasureImage = obj.FindChild("StepTreasure(Clone)/TreasureImage").gameObject;
			}
			else if (data.root_id == areaId && data.root_no == rootNo + 1)
			{
				foreach (Transform s in obj)
				{
					Destroy(s.gameObject);
				}
				if (data.type == (int)SoloData.UNLOCK_STORY_TYPE.FACILITY)
				{
					GameObject mapTown = obj.GetChild(0).gameObject;
					Singleton<SoloData>.Instance.AreaDic.Add(data.type_id, mapTown);
					GameObject iconImage = mapTown.transform.FindChild("IconImage").gameObject;
					SoloTownButton stb = mapTown.AddComponent<SoloTownButton>();
					stb.id = data.type_id;
					stb.ldc = iconImage.AddComponent<LimitingDistanceClick>();

					GameObject locationName = (GameObject)Instantiate(Singleton<SoloObject>.Instance.LocationNamePre);
					locationName.GetComponent<Animator>().SetInteger("StepFlag", 3);
					locationName.transform.SetParent(mapTown.transform.GetChild(0));
					RectTransform namertr = locationName.GetComponent<RectTransform>();
					namertr.localPosition = new Vector3(0f, -60f, 0f);
					namertr.localScale = Vector3.one;
					stb.text = locationName.transform.GetChild(0).GetComponent<Text>();
					iconImage.GetComponent<Image>().color = new Color(1f, 1f, 1f, 1f);
                }
				else if (data.type == (int)SoloData.UNLOCK_STORY_TYPE.BATTLE)
				{
					SoloInstance.Instance.CreateStep(Singleton<SoloObject>.Instance.StepBattlePre, obj, SoloData.STEP_TYPE.BATTLE, data).GetComponent<Animator>().SetInteger("StepFlag", 1);
				}
				else if (data.type == (int)SoloData.UNLOCK_STORY_TYPE.TREASURE)
				{
					SoloInstance.Instance.CreateStep(Singleton<SoloObject>.Instance.StepBattlePre, obj, SoloData.STEP_TYPE.TRESURE, data).GetComponent<Animator>().SetInteger("StepFlag", 2);
				}
			}
		}
		// The player moves onto the cleared chest's image. That image is found only if the current
		// zone exists among PositionRoot's children.
		if (Singleton<SoloObject>.Instance.PlayerUnit != null)
		{
			Singleton<SoloObject>.Instance.PlayerUnit.transform.position = treasureImage.transform.position;
			SoloInstance.Instance.SetPlayerShadow();
		}
		Singleton<SoloManager>.Instance.DestroyCollider();
		Singleton<BackButtonManager>.Instance.SetEneble(true);
	}


    #endregion
}
