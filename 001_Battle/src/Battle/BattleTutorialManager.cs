/*
 * Runs three scripted tutorial battles on top of the regular battle systems, picking the active
 * one from the user's stored tutorial progress value. Each battle has a state enum that its
 * Progress method moves one step per call. Each step sets the four permission flags that battle
 * code reads through CanMoveAllies and its siblings, switches battle buttons on or off, and spawns
 * arrows, guide windows and popups. Control alternates with the adventure controller: a coroutine
 * stores a callback in ctrlData.PlayAction, clears isTutoWait, and polls every frame until some
 * callback clears isWaitingTutorialAdventure. Several guide windows freeze the game with
 * Time.timeScale = 0 until a window callback restores it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine.UI;


namespace Battle
{
	/// <summary>
	/// Singleton that holds the prefab and UI references used by the first battle's command strip
	/// and the third battle's unit status panel, plus the shared wait flags and the current arrow
	/// and guide window.
	/// </summary>
	public class BattleTutorialManager : Singleton<BattleTutorialManager>
	{
		/// <summary>
		/// ProgressTutorialBattle1 moves through these values in declaration order. FreeBattle has
		/// no case there, so a later call only destroys the back window.
		/// </summary>
		public enum TutorialBattle1State
		{
			BattleStart,
			Move,
			Attack,
			SpecialAttack1,
			SpecialAttack2,
			SpecialAttack3,
			FreeBattle
		}

		/// <summary>
		/// ProgressTutorialBattle2 advances one value per call. FreeBattle has no case, so further
		/// calls do nothing.
		/// </summary>
		public enum TutorialBattle2State
		{
			BattleStart,
			EnemyAction,
			NoelAction,
			CecilAction,
			FreeBattle
		}

		/// <summary>
		/// ProgressTutorialBattle3 advances one value per call. Only the first three transitions
		/// and CecilUltReady do more than change the enum. CecilUlt has no case.
		/// </summary>
		public enum TutorialBattle3State
		{
			BattleStart,
			RolanAttack,
			DodgeEnemyAttack,
			Break,
			JobSkill,
			RolanUlt,
			CecilUltStandBy,
			CecilUltReady,
			CecilUlt
		}

		/// <summary>
		/// The command templates are never shown themselves. DisplayCommand instantiates one per
		/// step and reuses the template's own localPosition as the copy's position under
		/// Battle1CommandParent.
		/// </summary>
		public Transform Battle1CommandParent;
		public GameObject Battle1Command1;
		public GameObject Battle1Command2;
		public GameObject Battle1Command3;
		public GameObject Battle1Command4;
		public GameObject Battle1CommandSuccess;
		/// <summary>
		/// Moved under BattleUI with its own overriding Canvas by Battle3CecilUltCharge, and put
		/// back under the header area by CecilUlt.
		/// </summary>
		public GameObject Battle3CecilUnitStatus;

		/// <summary>
		/// These permission flags only matter while IsTutorialBattle is true. Outside the tutorial
		/// battles the Can* getters return true whatever the flags hold.
		/// </summary>
		bool canMoveAllies;
		bool canMoveEnemies;
		bool canActionAllies;
		bool canActionEnemies;
		/// <summary>
		/// Set to true by every wait loop in this class. It is cleared by ProgressTutorial,
		/// EndAdventure, and the specific Progress steps that end a wait.
		/// </summary>
		bool isWaitingTutorialAdventure;

		/// <summary>
		/// The one tracked pointer arrow. SetArrow destroys the previous arrow before creating a
		/// new one, so at most one tracked arrow exists at a time.
		/// </summary>
		GameObject arrowObj;

		public TutorialBattle1State Battle1State;
		public TutorialBattle2State Battle2State;
		public bool IsBattle3JobSkillTutorial;
		public bool IsBattle3UltTutorial;
		public TutorialBattle3State Battle3State;
		public GameObject UltArrowObj;

		GameObject ultArrow;
		GameObject ultGauge;

		GameObject commandObj;
		Animator commandAnimator;
		/// <summary>
		/// True for the two seconds the success effect plays. While set, ResetBattle1Command leaves
		/// the command animator alone.
		/// </summary>
		public bool IsSuccessCommand;

		TutorialGuideController tutorialGuideController;
		GameObject systemWindow;

		/// <summary>
		/// DodgeEnemyAttack polls this flag. Only CloseSystemWindowAndResetTimeScale clears it.
		/// </summary>
		bool isWaitSystemWindow;

		/// <summary>
		/// True for the first 60 frames after the first break-gauge message opens. During that time
		/// Battle3SystemMessage2 refuses to advance.
		/// </summary>
		bool isWaitBattle3SystemMessage1;

		/// <summary>
		/// Set by SetTutorialQuestData when the start request returns an error. This happens for
		/// any of the three battles, not only the first.
		/// </summary>
		public bool IsFailedGetTutorial1Data = false;

		protected override void OnDestroy()
		{
			Battle1CommandParent = null;
			Battle1Command1 = null;
			Battle1Command2 = null;
			Battle1Command3 = null;
			Battle1Command4 = null;
			Battle1CommandSuccess = null;
			Battle3CecilUnitStatus = null;

			arrowObj = null;
			UltArrowObj = null;
			ultArrow = null;
			ultGauge = null;

			commandObj = null;
			commandAnimator = null;

			systemWindow = null;

			base.OnDestroy();
		}

		/// <summary>
		/// Outside a tutorial battle this always returns true. Inside one it returns the flag set
		/// by the current tutorial step.
		/// </summary>
		public bool CanMoveAllies()
		{
			if (!IsTutorialBattle())
				return true;

			return canMoveAllies;
		}

		public bool CanMoveEnemies()
		{
			if (!IsTutorialBattle())
				return true;

			return canMoveEnemies;
		}

		public bool CanActionAllies()
		{
			if (!IsTutorialBattle())
				return true;

			return canActionAllies;
		}

		public bool CanActionEnemies()
		{
			if (!IsTutorialBattle())
				return true;

			return canActionEnemies;
		}

		/// <summary>
		/// Steps often call this and then clear individual flags right after, so the order of those
		/// lines matters.
		/// </summary>
		public void EnableAnyControlls()
		{
			canMoveAllies = true;
			canActionAllies = true;
			canMoveEnemies = true;
			canActionEnemies = true;
		}

		public void DisableAnyControlls()
		{
			canMoveAllies = false;
			canActionAllies = false;
			canMoveEnemies = false;
			canActionEnemies = false;
		}

		/// <summary>
		/// Exactly one of the three checks can match, because each compares the same progress value
		/// against a different constant.
		/// </summary>
		public bool IsTutorialBattle()
	  {
			return IsTutorialBattle1() || IsTutorialBattle2() || IsTutorialBattle3();
	  }

		public bool IsTutorialBattle1()
		{
			return Singleton<GameDataManager>.Instance.userData.Tutorial == 4;
		}

		public bool IsTutorialBattle2()
		{
			return Singleton<GameDataManager>.Instance.userData.Tutorial == 20;
		}
		public bool IsTutorialBattle3()
		{
			return Singleton<GameDataManager>.Instance.userData.Tutorial == 29;
		}

		/// <summary>
		/// Releases any coroutine currently polling isWaitingTutorialAdventure.
		/// </summary>
		public void ProgressTutorial()
		{
			isWaitingTutorialAdventure = false;
		}

		/// <summary>
		/// Order matters here. The arrow is removed and every permission is frozen first, then the
		/// command animator moves one step. The coroutine then plays the success effect and
		/// advances the battle state only after the player's actor is idle.
		/// </summary>
		public void SuccessCommand()
		{
			DestroyArrow();
			DisableAnyControlls();
			ProgressBattle1Command();
			StartCoroutine(SuccessCommandCoroutine());
		}

		IEnumerator SuccessCommandCoroutine()
		{
			yield return StartCoroutine(PlaySuccessEffect());

			// Polls once per frame, so the next step's guidance starts only after the player's
			// actor has returned to its Idle animation.
			while (PhotonSingleton<BattleManager>.Instance.MyActor.GetCurrentAnimName() != UnitAnimName.Idle)
				yield return 0;
			
			ProgressTutorialBattle1();
		}

		/// <summary>
		/// Places the success effect under the command parent at the template's local position and
		/// holds it for two seconds. It then removes both the current command strip and the effect.
		/// </summary>
		IEnumerator PlaySuccessEffect()
		{
			IsSuccessCommand = true;
			GameObject successEffect = Instantiate(Battle1CommandSuccess);
			successEffect.transform.SetParent(Battle1CommandParent);
			successEffect.transform.localPosition = Battle1CommandSuccess.transform.localPosition;
			successEffect.transform.localScale = Vector3.one;

			// WaitForSeconds runs on scaled time, so this wait would stall while Time.timeScale is
			// 0.
			yield return new WaitForSeconds(2f);

			if (commandObj != null)
				Destroy(commandObj);

			Destroy(successEffect);
			IsSuccessCommand = false;
		}

		/// <summary>
		/// Each call destroys the back window and moves exactly one state forward. BattleStart to
		/// Move lets allies move but not act. The following steps open a guide message, rebuild the
		/// command strip, re-enable controls and point the arrow at the relevant button. In the
		/// special-attack steps every special button is first disabled, then only the one at index
		/// 0, 1 or 2 is enabled for that step.
		/// </summary>
		public void ProgressTutorialBattle1()
		{
			Singleton<TutorialController>.Instance.DestroyBackWindow();

			switch (Battle1State)
			{
				case TutorialBattle1State.BattleStart:
				{
					isWaitingTutorialAdventure = false;	// 一旦ここで設定する

					Battle1State = TutorialBattle1State.Move;
					canMoveAllies = true;
					canActionAllies = false;
					// SetSiblingIndex(0) makes the job skill button's parent the first child of
					// its own parent, so UGUI draws it behind its siblings.
					PhotonSingleton<BattleManager>.Instance.JobSkillButton.transform.parent.SetSiblingIndex(0);
				}
				break;
				case TutorialBattle1State.Move:
				{
					Battle1State = TutorialBattle1State.Attack;

					// The guide popup is created only in this transition. Every later
					// Battle1SystemMessage call goes through tutorialGuideController, so they
					// depend on this step having run.
					GameObject guide = Instantiate(PhotonSingleton<BattleManager>.Instance.TutorialGuidePopup);
					guide.transform.SetParent(PhotonSingleton<BattleManager>.Instance.BattleUI.transform);
					Singleton<GameUIManager>.Instance.InitRectTransform(guide, Vector3.one);
					tutorialGuideController = guide.GetComponent<TutorialGuideController>();

					Battle1SystemMessage1();
					DisplayCommand();

					EnableAnyControlls();
					SetInteractableAction(true);
					SetArrow(PhotonSingleton<BattleManager>.Instance.AttackButton.transform);
				}
				break;
				case TutorialBattle1State.Attack:
				{
					Battle1State = TutorialBattle1State.SpecialAttack1;

					Battle1SystemMessage2();
					DisplayCommand();

					EnableAnyControlls();
					// The Attack step's own single attack is blocked, and disabling all special
					// buttons before enabling index 0 leaves only the first special attack usable.
					SetInteractableAction(false);
					SetInteractableSpecialAction(false);

					SetInteractableSpecialAction(true, 0);
					IsSuccessCommand = false;
					SetArrow(PhotonSingleton<BattleManager>.Instance.SpecialAttackButtonTrans);
				}
				break;
				case TutorialBattle1State.SpecialAttack1:
				{
					Battle1State = TutorialBattle1State.SpecialAttack2;

					Battle1SystemMessage3();
					DisplayCommand();

					EnableAnyControlls();
					SetInteractableAction(true);
					// ジョブスキルのCTも戻しておく
					PhotonSingleton<BattleManager>.Instance.MyActor.Skill.RecastAll();
					// ジョブスキルボタンのCTも戻す
					SetInteractableJobSkill(false);
					// 一旦必殺技ボタンを消しておく
					SetInteractableSpecialAction(false);

					// Same reset pattern as before, now enabling the special button at index 1.
					// Normal attack stays enabled because this command starts with an attack.
					SetInteractableSpecialAction(true, 1);
					IsSuccessCommand = false;
					SetArrow(PhotonSingleton<BattleManager>.Instance.AttackButton.transform);
				}
				break;
				case TutorialBattle1State.SpecialAttack2:
				{
					Battle1State = TutorialBattle1State.SpecialAttack3;

					Battle1SystemMessage4();
					DisplayCommand();

					EnableAnyControlls();
					// ジョブスキルのCTも戻しておく
					PhotonSingleton<BattleManager>.Instance.MyActor.Skill.RecastAll();
					// ジョブスキルボタンのCTも戻す
					SetInteractableJobSkill(false);
					// 一旦必殺技ボタンを消しておく
					SetInteractableSpecialAction(false);

					SetInteractableSpecialAction(true, 2);
					IsSuccessCommand = false;
					SetArrow(PhotonSingleton<BattleManager>.Instance.AttackButton.transform);
				}
				break;
				// Final step. All special buttons come back, the arrow goes, and two popups are
				// chained: closing the COOL_DOWN popup removes the back window and opens the
				// FREE_BATTLE popup.
				case TutorialBattle1State.SpecialAttack3:
				{
					Battle1State = TutorialBattle1State.FreeBattle;
					EnableAnyControlls();
					SetInteractableSpecialAction(true);
					DestroyArrow();

					Singleton<TutorialController>.Instance.InstanseBackWindow();
					Singleton<TutorialController>.Instance.InstanceTutorialPopup(
						TutorialController.PopupType.COOL_DOWN,
						Singleton<BattleMasterDataManager>.Instance.TutorialPopupImages[TutorialController.PopupType.COOL_DOWN],
						delegate {
							Singleton<TutorialController>.Instance.DestroyBackWindow();
							Singleton<TutorialController>.Instance.InstanceTutorialPopup(
								TutorialController.PopupType.FREE_BATTLE, null, null);
						});
				}
				break;
			}
		}

		/// <summary>
		/// Chooses the template from Battle1State after the caller has already advanced it. For
		/// example, entering Attack shows Battle1Command1. BattleStart, Move and FreeBattle have no
		/// case, leaving pos at zero and instantiating nothing.
		/// </summary>
		void DisplayCommand()
		{
			if (commandObj != null)
				Destroy(commandObj);

			Vector3 pos = Vector3.zero;

			switch (Battle1State)
			{
				case TutorialBattle1State.Attack:
					commandObj = Instantiate(Battle1Command1);
					pos = Battle1Command1.transform.localPosition;
					break;
				case TutorialBattle1State.SpecialAttack1:
					commandObj = Instantiate(Battle1Command2);
					pos = Battle1Command2.transform.localPosition;
					break;
				case TutorialBattle1State.SpecialAttack2:
					commandObj = Instantiate(Battle1Command3);
					pos = Battle1Command3.transform.localPosition;
					break;
				case TutorialBattle1State.SpecialAttack3:
					commandObj = Instantiate(Battle1Command4);
					pos = Battle1Command4.transform.localPosition;
					break;
			}

			if (commandObj != null)
			{
				commandAnimator = commandObj.GetComponent<Animator>();
				// SetParent keeps the world position, but the next line overwrites localPosition
				// with the template's offset. The copy therefore ends up where the template sits
				// relative to the same parent.
				commandObj.transform.SetParent(Battle1CommandParent, true);
				commandObj.transform.localPosition = pos;
				commandObj.transform.localScale = Vector3.one;
			}
		}

		/// <summary>
		/// Adds one to the animator's CmndFlag integer, for example 1 becomes 2, stepping the
		/// command strip's animation forward. Does nothing before any command strip exists.
		/// </summary>
		public void ProgressBattle1Command()
		{
			if (commandAnimator == null)
			{
				return;
			}
			int commandStep = commandAnimator.GetInteger("CmndFlag");
			commandStep++;
			commandAnimator.SetInteger("CmndFlag", commandStep);
		}

		/// <summary>
		/// Returns CmndFlag to 0 unless no animator exists or the success effect is playing, so a
		/// completed command is not rolled back during its two-second effect.
		/// </summary>
		public void ResetBattle1Command()
		{
			if (commandAnimator == null || IsSuccessCommand)
			{
				return;
			}
			commandAnimator.SetInteger("CmndFlag", 0);
		}

		/// <summary>
		/// Each Battle1SystemMessage method stores a new guide window with a fixed text and no
		/// callback in systemWindow, replacing the reference CloseSystemWindow would destroy.
		/// </summary>
		public void Battle1SystemMessage1()
		{
			systemWindow = tutorialGuideController.CtrlGuideWindow(string.Empty, "攻撃→攻撃のコンボを\n敵に当ててみましょう", Vector3.zero, null);
		}

		public void Battle1SystemMessage2()
		{
			systemWindow = tutorialGuideController.CtrlGuideWindow(string.Empty, "必殺を敵に当ててみましょう", Vector3.zero, null);
		}

		public void Battle1SystemMessage3()
		{
			systemWindow = tutorialGuideController.CtrlGuideWindow(string.Empty, "次は攻撃→必殺を敵に当ててみましょう", Vector3.zero, null);
		}

		public void Battle1SystemMessage4()
		{
			systemWindow = tutorialGuideController.CtrlGuideWindow(string.Empty, "次は攻撃→攻撃→必殺を\n敵に当ててみましょう", Vector3.zero, null);
		}

		/// <summary>
		/// BattleStart to EnemyAction marks the battle in progress, turns every AI off and lets
		/// only enemies move and act, then starts the nearest enemy's scripted approach. The next
		/// two steps each hand a scripted ally action to the adventure controller through
		/// PlayAction. CecilAction to FreeBattle turns the AIs back on, restores every control and
		/// ends WaitTutorial's wait.
		/// </summary>
		public void ProgressTutorialBattle2()
		{
			switch (Battle2State)
			{
				case TutorialBattle2State.BattleStart:
				{
					Battle2State = TutorialBattle2State.EnemyAction;

						PhotonSingleton<BattleManager>.Instance.InBattle = true;
						canMoveEnemies = true;
						canActionEnemies = true;
						PhotonSingleton<BattleSyncDataManager>.Instance.SetAllAIs(false);
						StartCoroutine(Battle2Approach());

					}
					break;
				case TutorialBattle2State.EnemyAction:
				{
					Battle2State = TutorialBattle2State.NoelAction;
					Singleton<AdventureController>.Instance.ctrlData.isTutoWait = false;
					Singleton<AdventureController>.Instance.ctrlData.PlayAction = NoelAction;
				}
				break;
				case TutorialBattle2State.NoelAction:
				{
					Battle2State = TutorialBattle2State.CecilAction;
					Singleton<AdventureController>.Instance.ctrlData.isTutoWait = false;
					Singleton<AdventureController>.Instance.ctrlData.PlayAction = CecilAction;
				}
				break;
				case TutorialBattle2State.CecilAction:
				{
					Battle2State = TutorialBattle2State.FreeBattle;

					PhotonSingleton<BattleManager>.Instance.InBattle = false;
					PhotonSingleton<BattleSyncDataManager>.Instance.SetAllAIs(true);

					EnableAnyControlls();
					Singleton<TutorialController>.Instance.DestroyBackWindow();

					isWaitingTutorialAdventure = false;
				}
				break;
			}
		}

		/// <summary>
		/// Picks the enemy nearest to the player's actor along x and runs its scripted approach,
		/// casting it to EnemyActor.
		/// </summary>
		IEnumerator Battle2Approach()
		{
			var target = PhotonSingleton<BattleSyncDataManager>.Instance.GetEnemyActorNearest(PhotonSingleton<BattleManager>.Instance.MyActor.transform.position.x);
			yield return StartCoroutine((target as EnemyActor).Battle2Approach());
		}

		public void NoelAction()
		{
			StartCoroutine(NoelActionCoroutine());
		}

		/// <summary>
		/// After 0.7 seconds, picks the first ally whose job is Healer, points its ally focus at
		/// the player's actor and fires its job action. After three more seconds it advances battle
		/// 2, which queues CecilAction with the adventure controller.
		/// </summary>
		IEnumerator NoelActionCoroutine()
		{
			yield return new WaitForSeconds(0.7f);

			Actor actor = null;
			foreach (var ally in PhotonSingleton<BattleSyncDataManager>.Instance.GetAllyActors())
			{
				if (ally.Status.Job == Job.Healer)
				{
					actor = ally;
					break;
				}
			}

			actor.FocusingAllyViewID = PhotonSingleton<BattleManager>.Instance.MyActor.photonView.viewID;
			// ジョブスキルを使うため、一時的にタップアクションを有効にする
			canActionAllies = true;

			actor.Action(Command.JobAction);
			// ジョブスキルを使った後にアクションを無効にさせる
			canActionAllies = false;
			yield return new WaitForSeconds(3f);

			ProgressTutorialBattle2();
		}

		public void CecilAction()
		{
			StartCoroutine(CecilActionCoroutine());
		}

		/// <summary>
		/// After 0.7 seconds, picks the first Archer ally, focuses it on the enemy nearest to it
		/// along x, and fires skill 471 looked up by the ally's user ID and unit ID. Action
		/// permission is opened only around that call. After 3.5 seconds the first popup is queued
		/// with the adventure controller.
		/// </summary>
		IEnumerator CecilActionCoroutine()
		{
			yield return new WaitForSeconds(0.7f);

			Actor actor = null;
			foreach (var ally in PhotonSingleton<BattleSyncDataManager>.Instance.GetAllyActors())
			{
				if (ally.Status.Job == Job.Archer)
				{
					actor = ally;
					break;
				}
			}

			actor.FocusingEnemyViewID = PhotonSingleton<BattleSyncDataManager>.Instance.GetEnemyActorNearest(actor.transform.position.x).photonView.viewID;

			Skill skill = Singleton<BattleMasterDataManager>.Instance.AllySkillDictionary[actor.UserID][actor.Status.UnitID][471];

			canActionAllies = true;
			actor.Action(skill);
			canActionAllies = false;
			yield return new WaitForSeconds(3.5f);

			Singleton<AdventureController>.Instance.ctrlData.isTutoWait = false;
			Singleton<AdventureController>.Instance.ctrlData.PlayAction = Battle2Popup1;
		}

		/// <summary>
		/// Opens the CLERIC popup over a back window. Closing it opens the ARCHER popup, whose
		/// callback advances battle 2 from CecilAction to FreeBattle.
		/// </summary>
		void Battle2Popup1()
		{
			Singleton<TutorialController>.Instance.InstanceTutorialPopup(
				TutorialController.PopupType.CLERIC,
				Singleton<BattleMasterDataManager>.Instance.TutorialPopupImages[TutorialController.PopupType.CLERIC],
				Battle2Popup2);
			Singleton<TutorialController>.Instance.InstanseBackWindow();
		}

		void Battle2Popup2()
		{
			Singleton<TutorialController>.Instance.InstanceTutorialPopup(
				TutorialController.PopupType.ARCHER,
				Singleton<BattleMasterDataManager>.Instance.TutorialPopupImages[TutorialController.PopupType.ARCHER],
				ProgressTutorialBattle2);
		}

		/// <summary>
		/// BattleStart to RolanAttack clears the adventure wait and allows everything except enemy
		/// movement. RolanAttack to DodgeEnemyAttack blocks enemy actions and starts the scripted
		/// dodge sequence. DodgeEnemyAttack to Break restores all controls, restarts every ally AI
		/// and resets timeScale.
		/// </summary>
		public void ProgressTutorialBattle3()
		{
			switch (Battle3State)
			{
				case TutorialBattle3State.BattleStart:
				{
					Battle3State = TutorialBattle3State.RolanAttack;

					isWaitingTutorialAdventure = false;	// 一旦ここで設定する
					EnableAnyControlls();
					canMoveEnemies = false;
				}
				break;
				case TutorialBattle3State.RolanAttack:
				{
					Battle3State = TutorialBattle3State.DodgeEnemyAttack;

					canActionEnemies = false;
					StartCoroutine(DodgeEnemyAttack());
				}
				break;
				case TutorialBattle3State.DodgeEnemyAttack:
				{
					Battle3State = TutorialBattle3State.Break;

					EnableAnyControlls();
					foreach (var ally in PhotonSingleton<BattleSyncDataManager>.Instance.GetAllyActors())
					{
						ally.AI.StartAI();
					}

					Time.timeScale = 1f;
				}
				break;
				case TutorialBattle3State.Break:
				{
					Battle3State = TutorialBattle3State.JobSkill;
					// Resets timeScale because Battle3SystemMessage5 freezes time and uses this
					// method as its close callback.
					Time.timeScale = 1f;
				}
				break;
				case TutorialBattle3State.JobSkill:
				{
					Battle3State = TutorialBattle3State.RolanUlt;

				}
				break;

				case TutorialBattle3State.RolanUlt:
				{
					Battle3State = TutorialBattle3State.CecilUltStandBy;

				}
				break;

				case TutorialBattle3State.CecilUltStandBy:
				{
					Battle3State = TutorialBattle3State.CecilUltReady;

				}
				break;

				case TutorialBattle3State.CecilUltReady:
				{
					Battle3State = TutorialBattle3State.CecilUlt;
					// Reaching CecilUlt returns the unit status panel to the header area.
					CecilUlt();
				}
				break;
			}
		}

		/// <summary>
		/// Does nothing outside battle 3. Otherwise it queues ProgressTutorialBattle3 with the
		/// adventure controller and waits, and that method's BattleStart case clears the flag.
		/// </summary>
		public IEnumerator WaitTutorial3()
		{
			if (!IsTutorialBattle3())
				yield break;
			
			Singleton<AdventureController>.Instance.ctrlData.isTutoWait = false;
			Singleton<AdventureController>.Instance.ctrlData.PlayAction = ProgressTutorialBattle3;
			isWaitingTutorialAdventure = true;
			while (isWaitingTutorialAdventure)
			{
				yield return 0;
			}
		}

		/// <summary>
		/// Scripted break-gauge lesson. Allies are frozen and the Swordman is moved next to the
		/// boss. The break gauge is explained while time is frozen, then NPC allies retreat. Two
		/// adventure segments follow, separated by the boss's charge beam, and the sequence ends
		/// with the dodge hint and the fire beam.
		/// </summary>
		IEnumerator DodgeEnemyAttack()
		{
			// 味方を全員無効にする
			foreach (var ally in PhotonSingleton<BattleSyncDataManager>.Instance.GetAllyActors())
			{
				ally.AI.StopAI();
				ally.Idle(true);
				ally.AnimationEventController.Stop();

				// 剣士はボスの側に寄せる
				if (ally.Status.Job == Job.Swordman)
				{
					// The enemy nearest to x = 0 is treated as the boss. Its x is clamped to the
					// range -12 to 12, so a boss at x = 15 is moved to 12.
					Actor boss = PhotonSingleton<BattleSyncDataManager>.Instance.GetEnemyActorNearest(0f);
					var pos = boss.transform.position;

					if (pos.x > 12f)
						pos.x = 12f;
					else if (pos.x < -12f)
						pos.x = -12f;
					boss.transform.position = pos;

					// ボスとの位置関係で場所を変える
					if (ally.transform.position.x <= boss.transform.position.x)
					{
						pos.x -= 2.5f;
						pos.y = 0;
						pos.z = ally.transform.position.z;
						ally.transform.position = pos;
						ally.FaceRight(true);
					}
					else
					{
						pos.x += 2.5f;
						pos.y = 0;
						pos.z = ally.transform.position.z;
						ally.transform.position = pos;
						ally.FaceLeft(true);
					}
				}
			}

			// プレイヤーの行動を無効にする
			canMoveAllies = false;
			canActionAllies = false;

			Singleton<TutorialController>.Instance.InstanseBackWindow();

			// 説明文を出す
			// BREAKゲージを囲う
			PhotonSingleton<BattleManager>.Instance.BossBreakGaugeClone = Instantiate(PhotonSingleton<BattleManager>.Instance.BossBreakGauge);
			PhotonSingleton<BattleManager>.Instance.BossBreakGaugeClone.transform.SetParent(PhotonSingleton<BattleManager>.Instance.BattleUI.transform);
			PhotonSingleton<BattleManager>.Instance.BossBreakGaugeClone.transform.localScale = Vector3.one;
			PhotonSingleton<BattleManager>.Instance.BossBreakGaugeClone.transform.position = PhotonSingleton<BattleManager>.Instance.BossBreakGauge.transform.position;

			SetArrow(PhotonSingleton<BattleManager>.Instance.BossBreakGaugeClone.transform, true);

			GameObject guide = Instantiate(PhotonSingleton<BattleManager>.Instance.TutorialGuidePopup);
			guide.transform.SetParent(PhotonSingleton<BattleManager>.Instance.BattleUI.transform);
			Singleton<GameUIManager>.Instance.InitRectTransform(guide, Vector3.one);
			tutorialGuideController = guide.GetComponent<TutorialGuideController>();

			Battle3SystemMessage1();

			// Battle3SystemMessage1 sets timeScale to 0, but yield return 0 still resumes every
			// frame. This loop therefore keeps polling until the third message's callback clears
			// isWaitSystemWindow and restores time.
			isWaitSystemWindow = true;
			while (isWaitSystemWindow)
			{
				yield return 0;
			}

			Destroy(PhotonSingleton<BattleManager>.Instance.BossBreakGaugeClone);
			DestroyArrow();

			Singleton<TutorialController>.Instance.DestroyBackWindow();

			// リサが戻って行く
			foreach (var ally in PhotonSingleton<BattleSyncDataManager>.Instance.GetAllyActors())
			{
				// Only actors flagged as NPC are sent back, via the AllyActor-specific retreat.
				if (ally.IsNPC)
				{
					(ally as AllyActor).TutorialBattle3Retreat();
				}
			}

			// Both adventure segments use EndAdventure as their action, and it clears the flag
			// this loop polls.
			Singleton<AdventureController>.Instance.ctrlData.isTutoWait = false;
			Singleton<AdventureController>.Instance.ctrlData.PlayAction = EndAdventure;

			isWaitingTutorialAdventure = true;
			while (isWaitingTutorialAdventure)
			{
				yield return 0;
			}

			// These waits use scaled time, which CloseSystemWindowAndResetTimeScale has already
			// set back to 1.
			yield return new WaitForSeconds(0.2f);
			PhotonSingleton<BattleSyncDataManager>.Instance.GetEnemyActorNearest(0).PlayChargeBeam();

			yield return new WaitForSeconds(1.5f);

			Singleton<AdventureController>.Instance.ctrlData.isTutoWait = false;
			Singleton<AdventureController>.Instance.ctrlData.PlayAction = EndAdventure;

			isWaitingTutorialAdventure = true;
			while (isWaitingTutorialAdventure)
			{
				yield return 0;
			}

			// The dodge hint freezes time again. Ally movement and the fire beam are both set up
			// in the same frame, so they take effect once closing the hint restores timeScale.
			Battle3SystemMessage4();

			canMoveAllies = true;
			PhotonSingleton<BattleSyncDataManager>.Instance.GetEnemyActorNearest(0).PlayFireBeam();
		}

		/// <summary>
		/// Freezes time and starts the 60-frame guard before opening a window of the DontDestroy
		/// variant. That window's callback is Battle3SystemMessage2.
		/// </summary>
		public void Battle3SystemMessage1()
		{
			Time.timeScale = 0;
			StartCoroutine(WaitBattle3SystemMessage1());
			systemWindow = tutorialGuideController.CtrlGuideWindowDontDestroy(string.Empty, "ボスにはBREAKゲージが存在します", Vector3.zero, Battle3SystemMessage2);
		}

		IEnumerator WaitBattle3SystemMessage1()
		{
			isWaitBattle3SystemMessage1 = true;
			// Counts frames with yield return 0, which keeps running under timeScale 0, so the
			// guard ends after 60 frames even while the game is frozen.
			for (int i = 0; i < 60; i++)
				yield return 0;
			isWaitBattle3SystemMessage1 = false;
		}

		/// <summary>
		/// During the guard this returns false and changes nothing. Otherwise it replaces message 1
		/// with message 2, whose callback opens message 3.
		/// </summary>
		public bool Battle3SystemMessage2()
		{
			if (isWaitBattle3SystemMessage1)
				return false;
			
			CloseSystemWindow();
			systemWindow = tutorialGuideController.CtrlGuideWindow(string.Empty, "BREAKゲージがある時は、攻撃しても打ち上がったり\nひるむ事はありません", Vector3.zero, Battle3SystemMessage3);
			return true;
		}

		public void Battle3SystemMessage3()
		{
			CloseSystemWindow();
			// Closing this third message ends DodgeEnemyAttack's window wait and restores
			// timeScale.
			systemWindow = tutorialGuideController.CtrlGuideWindow(string.Empty, "敵の行動を良く観察して、\n隙を見つけて攻撃しましょう", Vector3.zero, CloseSystemWindowAndResetTimeScale);
		}

		public void Battle3SystemMessage4()
		{
			Time.timeScale = 0f;
			systemWindow = tutorialGuideController.CtrlGuideWindow(string.Empty, "ボスの後ろに回りこんで攻撃を回避しましょう", Vector3.zero, CloseSystemWindowAndResetTimeScale);
		}

		/// <summary>
		/// Freezes time. Unlike the other messages, closing it calls ProgressTutorialBattle3, and
		/// the DodgeEnemyAttack and Break cases there are what set timeScale back to 1.
		/// </summary>
		public void Battle3SystemMessage5()
		{
			Time.timeScale = 0f;
			systemWindow = tutorialGuideController.CtrlGuideWindow(string.Empty, "ブレイクまでは敵の攻撃を避けながら戦いましょう", Vector3.zero, ProgressTutorialBattle3);
		}

		/// <summary>
		/// Enables the job skill button and places a copy at the same world position under
		/// BattleUI, with the tracked arrow attached to the copy.
		/// </summary>
		public void Battle3JobSkill()
		{
			SetInteractableJobSkill(true);
			PhotonSingleton<BattleManager>.Instance.JobSkillButtonClone = Instantiate(PhotonSingleton<BattleManager>.Instance.JobSkillButton);
			PhotonSingleton<BattleManager>.Instance.JobSkillButtonClone.transform.SetParent(PhotonSingleton<BattleManager>.Instance.BattleUI.transform);
			PhotonSingleton<BattleManager>.Instance.JobSkillButtonClone.transform.position = PhotonSingleton<BattleManager>.Instance.JobSkillButton.transform.position;
			SetArrow(PhotonSingleton<BattleManager>.Instance.JobSkillButtonClone.transform);
		}

		/// <summary>
		/// Resets the ultimate cooldown of the player's actor and of every Archer ally. It copies
		/// the ult button under BattleUI and advances battle 3 one step.
		/// </summary>
		public void Battle3Ult()
		{
			(PhotonSingleton<BattleManager>.Instance.MyActor as AllyActor).RecastUlt();
			foreach (var ally in PhotonSingleton<BattleSyncDataManager>.Instance.GetAllyActors())
			{
				if (ally.Status.Job == Job.Archer)
				{
					(ally as AllyActor).RecastUlt();
				}
			}
			PhotonSingleton<BattleManager>.Instance.UltButtonClone = Instantiate(PhotonSingleton<BattleManager>.Instance.UltButton);
			PhotonSingleton<BattleManager>.Instance.UltButtonClone.transform.SetParent(PhotonSingleton<BattleManager>.Instance.BattleUI.transform);
			PhotonSingleton<BattleManager>.Instance.UltButtonClone.transform.position = PhotonSingleton<BattleManager>.Instance.UltButton.transform.position;

			// This arrow is parented to the button copy instead of being stored in arrowObj, so
			// DestroyArrow does not remove it.
			var arrow = Singleton<TutorialController>.Instance.InstanceTutorialArrow(2);
			arrow.transform.SetParent(PhotonSingleton<BattleManager>.Instance.UltButtonClone.transform);
			arrow.transform.localPosition = new Vector3(0, 100, 0);

			ProgressTutorialBattle3();
		}

		public void Battle3UltChain()
		{
			StartCoroutine(Battle3SystemMessage6());
		}

		/// <summary>
		/// Waits 7.8 seconds of scaled time, then freezes the game, adds a back window and explains
		/// ultimate chaining. Closing the message leads to Battle3SystemMessage7.
		/// </summary>
		IEnumerator Battle3SystemMessage6()
		{
			yield return new WaitForSeconds(7.8f);

			Time.timeScale = 0f;
			GameObject bg = Singleton<TutorialController>.Instance.InstanseBackWindow();
			bg.transform.SetSiblingIndex(bg.transform.childCount);

			systemWindow = tutorialGuideController.CtrlGuideWindow(string.Empty, "NPCの奥義を発動させ\n奥義コンボをしてみよう", Vector3.zero, Battle3SystemMessage7);
		}

		/// <summary>
		/// Copies the StatusSmall/Ult gauge of the unit status at the original's world position,
		/// sets the copy's slider value to 0.91 and attaches the tracked arrow to it. Closing the
		/// message calls Battle3CecilUltCharge.
		/// </summary>
		public void Battle3SystemMessage7()
		{
			CloseSystemWindow();

			ultGauge = Instantiate(Battle3CecilUnitStatus.transform.Find("StatusSmall/Ult").gameObject);
			ultGauge.transform.SetParent(PhotonSingleton<BattleManager>.Instance.BattleUI.transform);
			ultGauge.transform.position = Battle3CecilUnitStatus.transform.Find("StatusSmall/Ult").transform.position;
			ultGauge.transform.localScale = Vector3.one;
			ultGauge.GetComponent<Slider>().value = 0.91f;

			arrowObj = Singleton<TutorialController>.Instance.InstanceTutorialArrow(2);
			arrowObj.transform.SetParent(ultGauge.transform);
			arrowObj.transform.localPosition = new Vector3(20f, 65, 0f);
			arrowObj.transform.localScale = Vector3.one;

			systemWindow = tutorialGuideController.CtrlGuideWindow(string.Empty, "NPCユニットも奥義ゲージがMAXになると\n奥義を発動することが出来ます", Vector3.zero, Battle3CecilUltCharge);
		}

		/// <summary>
		/// Advances battle 3 and removes the arrow and gauge copy. It then adds the UltArrowObj
		/// instance to the unit status, sets its animator flag to 4 and hides the nested UltBase
		/// object. The status is moved under BattleUI with an added Canvas that overrides sorting
		/// and a GraphicRaycaster, so it draws on its own layer and still receives clicks.
		/// </summary>
		public void Battle3CecilUltCharge()
		{
			ProgressTutorialBattle3();
			DestroyArrow();
			Destroy(ultGauge);

			ultArrow = Instantiate(UltArrowObj);
			ultArrow.transform.SetParent(Battle3CecilUnitStatus.transform);
			ultArrow.transform.localPosition = Vector3.zero;
			ultArrow.transform.localScale = Vector3.one;
			Battle3CecilUnitStatus.transform.Find("StatusSmall/UltBase/UltBase").gameObject.SetActive(false);
			Animator anim = ultArrow.GetComponent<Animator>();
			anim.SetInteger("TutorialArrowFlag", 4);

			Battle3CecilUnitStatus.transform.SetParent(PhotonSingleton<BattleManager>.Instance.BattleUI.transform);
			Canvas unitCanvas = Battle3CecilUnitStatus.AddComponent<Canvas>();
			unitCanvas.overrideSorting = true;
			unitCanvas.sortingLayerID = 1;
			Battle3CecilUnitStatus.AddComponent<GraphicRaycaster>();
		}

		/// <summary>
		/// Advances battle 3, removes the ult arrow, and swaps the current window for the standby
		/// explanation, which ends in Battle3SystemMessageEnd.
		/// </summary>
		public void Battle3SystemMessage8()
		{
			ProgressTutorialBattle3();
			Destroy(ultArrow);

			CloseSystemWindow();
			systemWindow = tutorialGuideController.CtrlGuideWindow(string.Empty, "奥義の発動中に他ユニットで奥義を\n発動させるとSTANDBY状態になり\n奥義を続けて発動させる事ができます", Vector3.zero, Battle3SystemMessageEnd);
		}

		public void Battle3SystemMessageEnd()
		{
			DestroyArrow();
			Singleton<TutorialController>.Instance.DestroyBackWindow();
			CloseSystemWindowAndResetTimeScale();
		}

		/// <summary>
		/// Moves the unit status back under CanvasLayer/HeaderArea. The world position is saved and
		/// restored around the reparent and scale is reset to one. The Canvas added by
		/// Battle3CecilUltCharge stays but no longer overrides sorting.
		/// </summary>
		void CecilUlt()
		{
			var pos = Battle3CecilUnitStatus.transform.position;
			Battle3CecilUnitStatus.transform.SetParent(PhotonSingleton<BattleManager>.Instance.BattleUI.transform.Find("CanvasLayer/HeaderArea"));
			Battle3CecilUnitStatus.transform.position = pos;
			Battle3CecilUnitStatus.transform.localScale = Vector3.one;
			Canvas unitCanvas = Battle3CecilUnitStatus.GetComponent<Canvas>();
			unitCanvas.overrideSorting = false;
		}

		/// <summary>
		/// Job skill and ult are always disabled here. The first battle additionally disables
		/// attack and special attack.
		/// </summary>
		public void SetupTutorialBattle()
		{
			SetInteractableJobSkill(false);
			SetInteractableUlt(false);

			if (IsTutorialBattle1())
			{
				SetInteractableAction(false);
				SetInteractableSpecialAction(false);
			}
			else if (IsTutorialBattle2())
			{
				SetInteractableJobSkill(false);
			}
		}

		/// <summary>
		/// Does nothing outside the tutorial battles. Local quest data is prepared unless this is
		/// battle 2 arriving with isBattleConnect set. The start request is sent for battle 1
		/// always, and for battles 2 and 3 unless the previous scene was Adventure with
		/// isBattleConnect set.
		/// </summary>
		public IEnumerator SetTutorialQuestData()
		{
			if (!IsTutorialBattle())
				yield break;

			if (!Singleton<TutorialManager>.Instance.isBattleConnect || !Singleton<BattleTutorialManager>.Instance.IsTutorialBattle2())
			{
				Singleton<GameDataManager>.Instance.userData.SetTutoQuestData();
			}

			if (IsTutorialBattle1() ||
				((IsTutorialBattle2() || IsTutorialBattle3()) &&
				!(Singleton<GameSceneManager>.Instance.preSceneName == SCENE_NAME.Adventure && Singleton<TutorialManager>.Instance.isBattleConnect)))
			{
				var parameters = new Dictionary<string, string>();
				var questData = Singleton<GameDataManager>.Instance.GetQuestData();
				parameters.Add("zid", questData.zoneId.ToString());

				string currentSelectId;
				// Battle 1 sends the party number that partyData derives from the current party
				// ID, while the other battles send the ID itself.
				if (IsTutorialBattle1())
				{
					currentSelectId = Singleton<GameDataManager>.Instance.partyData.GetPartyNum(
						Singleton<GameDataManager>.Instance.userData.CurrentPartyId).ToString();
				}
				else
				{
					currentSelectId = Singleton<GameDataManager>.Instance.userData.CurrentPartyId.ToString();
				}
				parameters.Add("current_id",currentSelectId);

				int loopIndex = 0;
				foreach (var data in Singleton<GameDataManager>.Instance.partyData.Data)
				{
					// Keys follow the form parties[i][field], with i counting up from 0 per party.
					// For example, the second party's name goes under "parties[1][name]", which
					// keeps every key unique.
					parameters.Add("parties[" + loopIndex + "][id]", data.id.ToString());
					parameters.Add("parties[" + loopIndex + "][name]", data.partyName);
					parameters.Add("parties[" + loopIndex + "][leader_index]", data.leaderIndex.ToString());
					parameters.Add("parties[" + loopIndex + "][unit01_id]", data.unit01_id.ToString());
					parameters.Add("parties[" + loopIndex + "][unit02_id]", data.unit02_id.ToString());
					parameters.Add("parties[" + loopIndex + "][unit03_id]", data.unit03_id.ToString());
					parameters.Add("parties[" + loopIndex + "][unit04_id]", data.unit04_id.ToString());
					loopIndex++;
				}

				parameters.Add("effect1", "0");
				parameters.Add("effect2", "0");
				parameters.Add("effect3", "0");
				
				// チュートリアルバトル１か２かでAPIを切り替える
				bool hasError = false;
				if (IsTutorialBattle1())
				{
					// LoadFromServer is awaited inside this coroutine. The callback only records
					// whether the response carried an error.
					yield return StartCoroutine(Singleton<BattleConnectData>.Instance.LoadFromServer("api/tutorial/battle/start", parameters, true, 
						(NetworkManager.NetworkResponse res)=>{
							if (res.Error != null)
								hasError = true;
						}));
				}

				else
				{
					yield return StartCoroutine(Singleton<BattleConnectData>.Instance.LoadFromServer("api/quest/story/start", parameters, true, 
						(NetworkManager.NetworkResponse res)=>{
							if (res.Error != null)
								hasError = true;
						}));
				}

				// On error the coroutine ends here, so isBattleConnect is left unchanged.
				if (hasError)
				{
					IsFailedGetTutorial1Data = true;
					yield break;
				}

				// チュートリアルの２戦目専用処理(配置を変更する)
				if (IsTutorialBattle2())
				{
					int[] unitIds = new int[4];
					long[] userIds = new long[4];
					// Reads four party slots. A slot that is not a JSON object becomes unit 0 and
					// user 0. The user ID is read as a long.
					for (int j = 0; j < unitIds.Length; j++)
					{
						if (Singleton<BattleConnectData>.Instance.PartyMemberJson[j].IsObject)
						{
							unitIds[j] = Singleton<BattleConnectData>.Instance.PartyMemberJson[j]["unit_id"].ToInt32();
							userIds[j] = Singleton<BattleConnectData>.Instance.PartyMemberJson[j]["user_id"].ToInt64();
						}
						else
						{
							unitIds[j] = 0;
							userIds[j] = 0;
						}
					}
					// Slots are passed in their original order, so slot j of the response becomes
					// slot j of the rebuilt quest data.
					Singleton<GameDataManager>.Instance.SetQuestDataTutorialBattle2(unitIds, userIds);
				}
			}

			// Cleared at the end, so a later call no longer treats the battle as entered from the
			// adventure scene.
			if (Singleton<TutorialManager>.Instance.isBattleConnect)
			{
				Singleton<TutorialManager>.Instance.isBattleConnect = false;
			}
		
		}

		/// <summary>
		/// Queues the matching Progress method with the adventure controller and waits. For battle
		/// 1 the BattleStart case clears the flag. For battle 2 only the CecilAction case does, so
		/// the wait covers the whole scripted sequence and is followed by 0.7 seconds more. Battle
		/// 3 uses WaitTutorial3 instead.
		/// </summary>
		public IEnumerator WaitTutorial()
		{
			if (IsTutorialBattle1())
			{
				Singleton<AdventureController>.Instance.ctrlData.isTutoWait = false;
				Singleton<AdventureController>.Instance.ctrlData.PlayAction = ProgressTutorialBattle1;

				isWaitingTutorialAdventure = true;
				while (isWaitingTutorialAdventure)
				{
					yield return 0;
				}
			}
		
			else if (IsTutorialBattle2())
			{
				Singleton<AdventureController>.Instance.ctrlData.isTutoWait = false;
				Singleton<AdventureController>.Instance.ctrlData.PlayAction = ProgressTutorialBattle2;

				isWaitingTutorialAdventure = true;
				while (isWaitingTutorialAdventure)
				{
					yield return 0;
				}

				yield return new WaitForSeconds(0.7f);
			}
				
		}

		/// <summary>
		/// Both raycast blocking on the canvas group and the Button's interactable state are
		/// switched, so the button neither reacts nor looks active when disabled.
		/// </summary>
		public void SetInteractableAction(bool interactable)
		{
			PhotonSingleton<BattleManager>.Instance.ActionButtonCanvasGroup.blocksRaycasts = interactable;
			PhotonSingleton<BattleManager>.Instance.AttackButton.interactable = interactable;
		}

		/// <summary>
		/// The index is forwarded unchanged to BattleUIController. Battle 1 passes 0, 1 or 2, and
		/// other callers use the default -1.
		/// </summary>
		public void SetInteractableSpecialAction(bool interactable, int index = -1)
		{
			PhotonSingleton<BattleManager>.Instance.SpecialActionButtonCanvasGroup.blocksRaycasts = interactable;
			Singleton<BattleUIController>.Instance.SetInteractableSpecialAttack(interactable, index);
		}

		/// <summary>
		/// When present, the CoolTime overlay image is also filled to 0 when enabling and to 1 when
		/// disabling.
		/// </summary>
		public void SetInteractableJobSkill(bool interactable)
		{
			PhotonSingleton<BattleManager>.Instance.JobActionButtonCanvasGroup.blocksRaycasts = interactable;
			PhotonSingleton<BattleManager>.Instance.JobSkillButton.GetComponent<Button>().interactable = interactable;
			if (PhotonSingleton<BattleManager>.Instance.JobSkillButton.transform.Find("CoolTime") != null)
				PhotonSingleton<BattleManager>.Instance.JobSkillButton.transform.Find("CoolTime").GetComponent<Image>().fillAmount = interactable ? 0 : 1;
		}

		public void SetInteractableUlt(bool interactable)
		{
			PhotonSingleton<BattleManager>.Instance.UltButtonCanvasGroup.blocksRaycasts = interactable;
			PhotonSingleton<BattleManager>.Instance.UltButton.GetComponent<Button>().interactable = interactable;
}

		/// <summary>
		/// Replaces the tracked arrow. The break-gauge variant is rotated 180 degrees about z and
		/// offset by (165, -60). Otherwise the arrow sits 100 units above the target's origin.
		/// </summary>
		public void SetArrow(Transform parentTrans, bool isBossBreakGauge = false)
		{
			DestroyArrow();
			arrowObj = Singleton<TutorialController>.Instance.InstanceTutorialArrow(2);
			arrowObj.transform.SetParent(parentTrans);
			if (isBossBreakGauge)
			{
				arrowObj.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, 180));
				arrowObj.transform.localPosition = new Vector3(165f, -60, 0);

			}
			else
			{
				arrowObj.transform.localPosition = new Vector3(0, 100, 0);
			}
			arrowObj.transform.localScale = Vector3.one;
		}

		/// <summary>
		/// The reference is not cleared, but Unity's null check treats a destroyed object as null,
		/// so repeated calls are harmless.
		/// </summary>
		public void DestroyArrow()
		{
			if (arrowObj != null)
				Destroy(arrowObj);
		}

		public void EndAdventure()
		{
			isWaitingTutorialAdventure = false;
		}

		public void CloseSystemWindow()
		{
			if (systemWindow != null)
				Destroy(systemWindow);
		}

		/// <summary>
		/// Besides closing the window, this releases DodgeEnemyAttack's window wait and restores
		/// normal time, so it is the close callback for windows that froze the game.
		/// </summary>
		public void CloseSystemWindowAndResetTimeScale()
		{
			isWaitSystemWindow = false;
			Time.timeScale = 1f;

			if (systemWindow != null)
				Destroy(systemWindow);
		}

		/// <summary>
		/// Returns false when no window is tracked or it has been destroyed. Otherwise it reports
		/// the window's active state.
		/// </summary>
		public bool IsActiveSystemWindow()
		{
			if (systemWindow == null)
				return false;
			return systemWindow.GetActive();
		}
	}
}
