/*
 * Runs the in-game tutorial guides. Init picks a GuideType and starts a chain of alert popups,
 * guide windows, pointing arrows and copied buttons that walks the player through one screen, and
 * each step advances on a tap or a back-button press. A typical step builds its UI from the prefab
 * fields, registers one tap handler and one BackButtonManager event, and removes its own objects
 * before calling the next step, which often reuses the same PopupObjects window and only rewrites
 * its texts. Some chains end by reporting completion through GuideEndConnect or SaveEachTutorial,
 * others by handing a callback to another controller, and many end by destroying this controller's
 * GameObject. The BlackWindow, TargetArrow and CtrlEquip fields carry state between steps, and
 * SetEquipController must run before the ARTIFACT_2 chain places its cursor.
 */
using System;
using UnityEngine;
using UniRx;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class TutorialGuideController : MonoBehaviourCustom {
	/// <summary>
	/// Selects which chain Init starts. GuideEndConnect also uses MULTI, UNIT and UNIT_DETAIL to
	/// choose its server endpoint, and every other value gets the default endpoint there.
	/// SELECT_AREA_1 and SELECT_AREA_2 have no case in Init, so passing them shows nothing.
	/// </summary>
	public enum GuideType{
		MULTI,
		UNIT,
		UNIT_DETAIL,
		FRIEND_CHAT,
		SOUL_CRYSTAL_1,
		SOUL_CRYSTAL_2,
		LV_UP,
		ROOT_STEP,
		ARTIFACT_1,
		ARTIFACT_2,
		ARTIFACT_3,
		ARTIFACT_STR,
		MAGIA,
		ARTIFACT_EQUIP,
		ARTIFACT_END,
		SKILL_RESULT_GENERATION,
		SKILL_LV_UP_GENERATION,
		SKILL_INCOMPLETE,
		SKILL_UPGRADE,
		SKILL_UNIT_SELECT,
		SKILL_UPGRADE_SELECT,
		SKILL_UPGRADE_START,
		SKILL_UPGRADE_END,
		RESULT_MAGIA,
		NEW_AREA,
		SELECT_AREA_1,
		SELECT_AREA_2,
	}

	/// <summary>
	/// Prefabs instantiated for each step: the alert, the guide window, the arrow whose animation
	/// is picked by an integer, the full-size tap button and the dimming overlay.
	/// </summary>
	public GameObject TutorialAlertPre;
	public GameObject TutorialWindowPre;
	public GameObject TutorialArrowPre;
	public GameObject TutorialGuideButtonPre;
	public GameObject TutorialBlackWindowPre;

	/// <summary>
	/// The second window variant is used only by the ROOT_STEP chain, and the magia window only by
	/// CreateResultMagiaPop.
	/// </summary>
	public GameObject TutorialWindow2Pre;
	public GameObject TutorialMagiaWindowPre;

	/// <summary>
	/// Alerts, windows and overlays are parented here. Copied buttons and their arrows go under
	/// PopupRoot's parent instead: they are added there later as siblings, so they draw above
	/// whatever PopupRoot holds, including the overlay.
	/// </summary>
	public GameObject PopupRoot;

	public GameObject Sortie;
	public GameObject FooterHome;
	public GameObject FooterGacha;
	public GameObject FooterMulti;

	// Multi Guide
	public GameObject JobCraft;
	/// <summary>
	/// Scene objects switched on while the matching multiplayer step is shown and switched off when
	/// it ends. The step's arrow is parented to the object's parent and placed from its local
	/// position.
	/// </summary>
	public GameObject RoomCraft;
	public GameObject Multi;
	public GameObject Event;
	public GameObject RoomSarch;

	// Online
	public GameObject OnLineLobby;

	// Unit Guide
	public GameObject PlayerCnange;
	public GameObject UnitStatus;
	public GameObject UnitAcce;

	// Friend
	public GameObject ChatTimeLine;
	/// <summary>
	/// ChatTimeLine, ChatInvite and ChatFriend are each shown during one friend-guide step and
	/// hidden by the step that follows, except ChatFriend, which nothing here hides.
	/// </summary>
	public GameObject ChatInvite;
	public GameObject ChatFriend;

	/// <summary>
	/// FocusDetail shows Acce01 and Acce02 one after the other and then leaves ArtifactUpGrade
	/// visible.
	/// </summary>
	public GameObject Acce01;
	public GameObject Acce02;
	public GameObject ArtifactUpGrade;

	// Unit Detail
	public GameObject SkillUpGradeDetail;
	/// <summary>
	/// NEW_AREA shows WorldName for the first window, then hides it and shows LatestStory for the
	/// second.
	/// </summary>
	public GameObject LatestStory;
	public GameObject WorldName;

	/// <summary>
	/// Holds only the most recent overlay from InstanceBlackWindow. DestroyBlackWindow removes only
	/// this one, so an overlay created before another is still alive can no longer be reached
	/// through this field.
	/// </summary>
	GameObject BlackWindow;

	/// <summary>
	/// Set by SetEquipController. ArtifactStrCursol reads CtrlEquip.ArtifactBtn, so this must be
	/// assigned before the ARTIFACT_2 guide window is closed, or that call throws.
	/// </summary>
	EquipTopController CtrlEquip;

	/// <summary>
	/// Shared between the ROOT_STEP steps because each arrow outlives the step that creates it. The
	/// battle-step arrow is made in SetBattleStepGuide01 and destroyed in SetBattleStepGuide02, and
	/// the treasure arrow is made in SetTresureStepGuide01 and destroyed in SetTresureStepGuide02.
	/// </summary>
	GameObject TargetArrow;

	/// <summary>
	/// Most cases first show a CtrlAlert whose close callback runs the rest of the chain, so
	/// nothing after the alert happens until the player dismisses it. ROOT_STEP and the SKILL_*
	/// window cases skip the alert. An unmatched value falls to default and leaves this object
	/// alive with nothing on screen.
	/// </summary>
	public void Init (GuideType type, Action endAction = null) {
		switch (type){
		case GuideType.MULTI:
			CtrlAlert("マルチプレイについて", () => {
				MultiGuideRoom();
			});
			break;

		case GuideType.UNIT:
			CtrlAlert("ユニットについて", () => {
				UnitGuideUnitDetail();
			});
			break;

		case GuideType.UNIT_DETAIL:
			CtrlAlert("ユニット強化について", () => {
				UnitDetailGuideStr();
			});
			break;

		case GuideType.FRIEND_CHAT:
			CtrlAlert("フレンドについて", () => {
				FriendChatGuideScreen();
			});
			break;

		case GuideType.SOUL_CRYSTAL_1:
			CtrlAlert("ソウルクリスタルについて①", () => {
				SoulCrystalGuide();
			});
			break;

		case GuideType.SOUL_CRYSTAL_2:
			CtrlAlert("ソウルクリスタルについて②", () => {
				UseSoulCrystalGuide();
			});
			break;

		case GuideType.LV_UP:
			CtrlAlert("レベルアップについて", () => {
				LvUp01Guide();
			});
			break;

		case GuideType.ROOT_STEP:
			SetBattleStepGuide01();
			break;

		case GuideType.ARTIFACT_1:
			CtrlAlert("アーティファクトについて①", () => {
				// After the alert, a guide window with its button at y −100 appears. Its close
				// spotlights a copy of the real equip button above a dark overlay, so the copy is
				// the only thing left to tap.
				CtrlGuideWindow(string.Empty, "アーティファクトの能力を引き出すために\n強化をしてみましょう。", new Vector3(0f, -100f, 0f), () => {
					InstanceBlackWindow();

					// A new GameObject has a plain Transform. The null check and AddComponent give
					// it a RectTransform (Unity replaces the Transform), so that sizeDelta and UI
					// positioning apply. The holder then sits at local (411, 0) under PopupRoot's
					// parent.
					GameObject Parent = new GameObject();
					Parent.transform.SetParent(PopupRoot.transform.parent);
					RectTransform ParentTrans = Parent.GetComponent<RectTransform>();
					if(ParentTrans == null){
						ParentTrans = Parent.AddComponent<RectTransform>();
					}
					ParentTrans.localPosition = new Vector3(411f, 0f, 0f);
					ParentTrans.localScale = Vector3.one;
					ParentTrans.sizeDelta = new Vector2(100f, 100f);

					// Copying anchoredPosition puts the copy at the same offset inside the holder
					// that the original has inside its own parent.
					GameObject ArtifactBtn = (GameObject)Instantiate(Singleton<UnitV2Object>.Instance.EquipBtn.gameObject);
					ArtifactBtn.transform.SetParent(Parent.transform);
					ArtifactBtn.GetComponent<RectTransform>().anchoredPosition = Singleton<UnitV2Object>.Instance.EquipBtn.GetComponent<RectTransform>().anchoredPosition;
					ArtifactBtn.transform.localScale = Vector3.one;

					// The world position is copied first, then 85 is added to local y so the arrow
					// sits above the button. Scale is reset after reparenting because SetParent
					// keeps world scale by default.
					GameObject Arrow = InstanceArrow(2);
					Arrow.transform.SetParent(PopupRoot.transform.parent);
					Arrow.transform.position = ArtifactBtn.transform.position;
					RectTransform Rt = Arrow.GetComponent<RectTransform>();
					Rt.localPosition = new Vector3(Rt.localPosition.x, Rt.localPosition.y + 85f, 0f);
					Arrow.transform.localScale = Vector3.one;

					Button ButCom = ArtifactBtn.GetComponent<Button>();
					// First() makes the copy respond to one tap, and the filter ignores taps made
					// with two or more touches or while Escape is held. The handler removes the
					// copy, the arrow and the overlay, opens the equip screen through
					// UnitV2Controller, and destroys this controller.
					ButCom.GetComponent<Button>().OnClickAsObservable().Where(_ => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)).First().Subscribe(_=>{
						Destroy(ButCom.gameObject);
						Destroy(Arrow);
						DestroyBlackWindow();
						Singleton<UnitV2Controller>.Instance.SetUnitEquip();
						Destroy(gameObject);
					});
				});
			});
			break;

		case GuideType.ARTIFACT_2:
			CtrlAlert("アーティファクトについて②", () => {
				CtrlGuideWindow(string.Empty, "アーティファクトには【リング】と【タリスマン】の２種類があります。\n１ユニットにつき、１つずつ装備することができます。", new Vector3(0f, -100f, 0f), () => {
					// The back button is disabled before the cursor goes onto
					// CtrlEquip.ArtifactBtn's parent, and nothing in this case enables it again.
					Singleton<BackButtonManager>.Instance.SetEneble(false);
					ArtifactStrCursol();
				});
			});
			break;

		case GuideType.ARTIFACT_STR:
			CtrlAlert("アーティファクト強化", () => {
				CtrlGuideWindow(string.Empty, "強化するアーティファクトを選択してみましょう。", new Vector3(0f, -100f, 0f), () => {
					// The cursor is placed only when AccessoryControllerV2 exposes a tutorial
					// artifact: it is offset (65, −65) from it and rotated 225°.
					// DestroyTutorialGuide runs either way.
					if(AccessoryControllerV2.Instance.TutorialArtifactObj != null){
						SetArtifactArrow(AccessoryControllerV2.Instance.TutorialArtifactObj.transform, new Vector3(65f, -65f, 0f), new Vector3(0f, 0f, 225f));
					}
					Singleton<BackButtonManager>.Instance.SetEneble(false);
					Singleton<UnitDetailInstanceV2>.Instance.DestroyTutorialGuide();
				});
			});
			break;

		case GuideType.ARTIFACT_3:
			CtrlAlert("アーティファクトについて③", () => {
				CtrlGuideWindow(string.Empty, "アーティファクトは強化ごとに一段階ずつ能力が開放されていきます。", new Vector3(0f, -100f, 0f), () => {
					Singleton<BackButtonManager>.Instance.SetEneble(false);
					// The coroutine is started by name, so the string must match the FocusDetail
					// method; renaming one without the other leaves nothing to start.
					StartCoroutine("FocusDetail");
				});
			});
			break;

		case GuideType.ARTIFACT_EQUIP:
			// A null endAction is allowed: CtrlAlert checks it, so this alert just closes and the
			// controller stays alive.
			CtrlAlert("強化したアーティファクトを装備してみましょう。", null);
			break;

		case GuideType.ARTIFACT_END:
			CtrlAlert("アーティファクトを入手したら\n積極的に強化しましょう。", () => {
				// Saves progress value 5 for ARTIFACT. The back button, the unit buttons and the
				// unit-change buttons are re-enabled, and the next branch is chosen, only inside
				// the save callback.
				Singleton<GameDataManager>.Instance.userData.SaveEachTutorial(TutorialController.EachTutorialType.ARTIFACT, 5,
					new UnityEngine.Events.UnityAction(() => {
						SingletonMonoBehaviour<GlobalMenuController>.Instance.uiBackButton.interactable = true;
						Singleton<UnitV2Manager>.Instance.EnableButton(true);
						Singleton<UnitChangeControllerV2>.Instance.EnableButton(true);
						// The multi production runs only when multi is opening, the server config
						// unlocks it and FooderController.isProductFlg is false. SetMultiProd then
						// destroys both controllers itself; otherwise they are destroyed here.
						if(Singleton<GameDataManager>.Instance.userData.isMultiOpening && Singleton<Config>.Instance.serverConfig.unlockMultiFlg && !SingletonMonoBehaviour<FooderController>.Instance.isProductFlg){
							SetMultiProd();
						}else{
							Destroy(Singleton<TutorialController>.Instance.gameObject);
							Destroy(gameObject);
						}
					})
				);
			});
			break;

		case GuideType.MAGIA:
			CtrlAlert("マギアについて", () => {
				CtrlGuideWindow(string.Empty, "アーティファクトの強化に使用するマギアは\nクエストの報酬で獲得できます。", new Vector3(0f, -100f, 0f), () => {
					// Clears isTutoWait and stores SetEquipArtifactWindow as AdventureController's
					// PlayAction, so the next part runs when that controller invokes it, not here.
					// This object must stay alive until then, and SetEquipArtifactWindow is what
					// destroys it.
					Singleton<AdventureController>.Instance.ctrlData.isTutoWait = false;
					Singleton<AdventureController>.Instance.ctrlData.PlayAction = new Action(SetEquipArtifactWindow);
					Singleton<BackButtonManager>.Instance.SetEneble(false);
				});
			});
			break;

		case GuideType.SKILL_LV_UP_GENERATION:
			// The window's button sits at the origin. Closing the window ends this guide by
			// destroying only this controller.
			CtrlGuideWindow(string.Empty, "スキルアップグレードが可能になりました。\nユニット画面へ戻り、スキルアップグレードを行ってみましょう。", new Vector3(0f, 0f, 0f), () => {
				Destroy(gameObject);
			});
			break;

		case GuideType.SKILL_RESULT_GENERATION:
			CtrlGuideWindow(string.Empty, "スキルアップグレードが可能になりました。\nユニット画面からスキルアップグレードを行ってみましょう。", new Vector3(0f, 0f, 0f), () => {
				// Destroys the parent GameObject, which takes this controller with it, so this
				// case needs the controller to have a parent.
				Destroy(gameObject.transform.parent.gameObject);
			});
			break;

		case GuideType.SKILL_INCOMPLETE:
			CtrlGuideWindow(string.Empty, "無償でスキルアップグレードが行えます。\nユニット画面へ戻り、スキルアップグレードを行ってみましょう。", new Vector3(0f, 0f, 0f), () => {
				Destroy(gameObject);
			});
			break;

		case GuideType.SKILL_UPGRADE:
			CtrlAlert("スキルアップグレードについて", () => {
				CtrlGuideWindow(string.Empty, "ユニットはLvが上がることで、それぞれの「攻撃」「必殺」をマギアを使って\nスキルアップグレードできるようになります。", new Vector3(0f, 0f, 0f), () => {
					// The second window is created only inside the first window's close callback,
					// so the two never show together. The copied skill button appears after the
					// second one.
					CtrlGuideWindow(string.Empty, "スキルアップグレードを行うユニットを選択しましょう。", new Vector3(0f, 0f, 0f), () => {
						Singleton<BackButtonManager>.Instance.SetEneble(false);
						SkillUpGradeTap();
					});
				});
			});
			break;

		case GuideType.SKILL_UNIT_SELECT:
			CtrlGuideWindow(string.Empty, "スキルアップグレードを行うユニットを選択しましょう。", new Vector3(0f, 0f, 0f), () => {
				// SetEnableAllow runs only after the window is dismissed, and the back button is
				// then left disabled.
				Singleton<UnitListControllerV2>.Instance.SetEnableAllow();
				Singleton<BackButtonManager>.Instance.SetEneble(false);
			});
			break;

		case GuideType.SKILL_UPGRADE_SELECT:
			CtrlGuideWindow(string.Empty, "スキルアップグレードを行うスキルを選択しましょう。", new Vector3(0f, 0f, 0f), () => {
				Singleton<BackButtonManager>.Instance.SetEneble(false);
			});
			break;

		case GuideType.SKILL_UPGRADE_START:
			CtrlGuideWindow(string.Empty, "強化後のスキル性能、強化に必要なマギアが確認できます。", new Vector3(0f, 0f, 0f), () => {
				CtrlGuideWindow(string.Empty, "「アップグレード」をTAPしましょう。\n今回はマギアを消費しません。", new Vector3(0f, 0f, 0f), () => {
					Singleton<BackButtonManager>.Instance.SetEneble(false);
					// The returned cursor's RectTransform is set to anchored (0, 85) with local z
					// zeroed and size 200×88, all relative to whatever parent
					// InstanceTutorialCursol gave it.
					RectTransform rt = Singleton<UnitMainV2Instance>.Instance.InstanceTutorialCursol(Singleton<SkillUpGradeControllerV3>.Instance.CtrlUI.UpGradeButton.transform, 2).GetComponent<RectTransform>();
					rt.anchoredPosition = new Vector3(0f, 85f, 0f);
					rt.localPosition = new Vector3(rt.localPosition.x, rt.localPosition.y, 0f);
					rt.localScale = Vector3.one;
					rt.sizeDelta = new Vector2(200f, 88f);
				});
			});
			break;

		case GuideType.SKILL_UPGRADE_END:
			CtrlGuideWindow(string.Empty, "ユニットはスキルアップグレードを行うことで大きく成長します。\nマギアを集めて積極的に強化させていきましょう。", new Vector3(0f, 0f, 0f), () => {
				// Undoes the disabling done by SkillUpGradeTap's tap handler: footer buttons, unit
				// buttons and the skill tutorial button come back before this controller is
				// destroyed.
				SingletonMonoBehaviour<FooderController>.Instance.EnableButtons();
				Singleton<UnitV2Manager>.Instance.EnableButton(true);
				Singleton<SkillUpGradeControllerV3>.Instance.SetTutorialButton(true);
				Destroy(gameObject);
			});
			break;

		case GuideType.RESULT_MAGIA:
			// DestroyBlackWindow here removes the overlay made by FocusDropMagia, so that call is
			// expected to have happened before this alert closes; if not, it does nothing.
			CtrlResultMagiaAlert("マギアについて", () => {
				DestroyBlackWindow();
				CreateResultMagiaPop();
			});
			break;

		case GuideType.NEW_AREA:
			CtrlAlert("新章が解放されました", () => {
				// The first arrow sits 220 right of and 60 below WorldName, rotated 235°, and
				// shares WorldName's parent.
				WorldName.SetActive(true);
				GameObject Arrow = InstanceArrow(1);
				Arrow.transform.SetParent(WorldName.transform.parent);
				RectTransform rt = Arrow.GetComponent<RectTransform>();
				RectTransform terget = WorldName.GetComponent<RectTransform>();
				rt.localScale = Vector3.one;
				rt.localPosition = new Vector3(terget.localPosition.x + 220f, terget.localPosition.y - 60f, 0f);
				rt.localEulerAngles = new Vector3(0f, 0f, 235f);
				CtrlGuideWindow("【エリアを選択】", "エリア表示の矢印ボタンをTAPすることで\nMAPの切り替えが行えます。", new Vector3(0f, -100f, 0f), () => {
					// Arrow and rt are captured variables. Reassigning Arrow to the new instance
					// makes the innermost callback's Destroy(Arrow) remove the LatestStory arrow
					// rather than the one already destroyed here.
					Destroy(Arrow);
					Arrow = null;
					rt = null;
					WorldName.SetActive(false);
					LatestStory.SetActive(true);
					Arrow = InstanceArrow(1);
					Arrow.transform.SetParent(LatestStory.transform.parent);
					rt = Arrow.GetComponent<RectTransform>();
					rt.localScale = Vector3.one;
					rt.localPosition = new Vector3(LatestStory.transform.localPosition.x, LatestStory.transform.localPosition.y + 120, 0f);

					CtrlGuideWindow("【エリアを選択】", "「最新話へ」ボタンはエリアを越えて\n直接、最新クエストへ進む事ができます。", new Vector3(0f, -100f, 0f), () => {
						Destroy(Arrow);
						Destroy(gameObject);
					});
				});
			});
			break;

		default:
			break;
		}
	}

	//=======================
	// Multi 関連ガイド
	//=======================
	void MultiGuideRoom () {
		// Opens the window shared by all four multi steps and points at both the Multi and Event
		// entries. The Multi arrow outlives this step and is removed by the endAction handed to
		// MultiGuideMulti; the Event arrow and RoomCraft go away when this step ends.
		GameObject Window = InstanceWindow();
		PopupObjects Com = Window.GetComponent<PopupObjects>();
		Com.titleText.text = "【ルームを建てる】";
		Com.detailText.text = "ルームを建てることで、フレンドや他のプレイヤーと\n一緒にマルチプレイを楽しむことが出来ます。";

		RoomCraft.SetActive(true);
		GameObject Arrow = InstanceArrow(1);
		Arrow.transform.SetParent(Multi.transform.parent);
		RectTransform rt = Arrow.GetComponent<RectTransform>();
		rt.localScale = Vector3.one;
		rt.localPosition = new Vector3(Multi.transform.localPosition.x, Multi.transform.localPosition.y + 120f, 0f);

		GameObject Arrow2 = InstanceArrow(1);
		Arrow2.transform.SetParent(Event.transform.parent);
		RectTransform rt2 = Arrow2.GetComponent<RectTransform>();
		rt2.localScale = Vector3.one;
		rt2.localPosition = new Vector3(Event.transform.localPosition.x, Event.transform.localPosition.y + 120f, 0f);

		// The window's button moves to y −170 for the first three steps; MultiGuideRoomSarch moves
		// it to y 100.
		Com.positiveBtn.transform.localPosition = new Vector3(0f, -170f, 0f);
		GameObject Button = InstanceButton();
		// The button fires once (First), ignores taps with two or more touches or with Escape
		// held, and AddTo disposes the subscription when the button is destroyed. The tap path
		// calls DeleteLastEvent to drop the back-button event registered below for this step.
		Button.GetComponent<Button>()
			.OnClickAsObservable()
			.Where(_ => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape))
			.First()
		 	.Subscribe(_ =>{
				Singleton<CriSoundManager>.Instance.PlaySystemSE("TapSoundSE", CriSoundModel.buttonNameDic[SE_NAME.OK_SMALL]);
				Destroy(Arrow2);
				Arrow2 = null;
				RoomCraft.SetActive(false);
				Destroy(Button);
				Singleton<BackButtonManager>.Instance.DeleteLastEvent();
				MultiGuideMulti(Com, () => {Destroy(Arrow);Arrow = null;});
			}).AddTo(Button);
		// The back-button path does the same work as the tap, so pressing back advances the guide.
		// Whichever path fires first removes the button, so the step advances once.
		Singleton<BackButtonManager>.Instance.SetEvent (this, () => {
			Destroy(Arrow2);
			Arrow2 = null;
			RoomCraft.SetActive(false);
			Destroy(Button);
			MultiGuideMulti(Com, () => {Destroy(Arrow);Arrow = null;});
		},SE_NAME.OK_SMALL);
	}

	/// <summary>
	/// endAction runs before the next step starts; it is the caller's cleanup for the arrow that
	/// stayed on the Multi entry.
	/// </summary>
	void MultiGuideMulti (PopupObjects Com, Action endAction) {
		Multi.SetActive(true);
		Com.titleText.text = "【MULTI】";
		Com.detailText.text = "MULTIではマルチ専用クエストがプレイ出来ます。";
		GameObject Button = InstanceButton();
		Button.GetComponent<Button>()
			.OnClickAsObservable()
			.Where(_ => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape))
			.First()
		 	.Subscribe(_ =>{
				Singleton<CriSoundManager>.Instance.PlaySystemSE("TapSoundSE", CriSoundModel.buttonNameDic[SE_NAME.OK_SMALL]);
				endAction();
				Multi.SetActive(false);
				Singleton<BackButtonManager>.Instance.DeleteLastEvent();
				Destroy(Button);
				MultiGuideEvent(Com);
			}).AddTo(Button);
		Singleton<BackButtonManager>.Instance.SetEvent (this, () => {
			endAction();
			Multi.SetActive(false);
			Destroy(Button);
			MultiGuideEvent(Com);
		},SE_NAME.OK_SMALL);
	}

	/// <summary>
	/// A fresh arrow goes 120 above Event, the same spot the first step used, because that step's
	/// Event arrow was already destroyed.
	/// </summary>
	void MultiGuideEvent (PopupObjects Com) {
		Event.SetActive(true);
		GameObject Arrow = InstanceArrow(1);
		Arrow.transform.SetParent(Event.transform.parent);
		RectTransform rt = Arrow.GetComponent<RectTransform>();
		rt.localScale = Vector3.one;
		rt.localPosition = new Vector3(Event.transform.localPosition.x, Event.transform.localPosition.y + 120f, 0f);
		Com.titleText.text = "【EVENT】";
		Com.detailText.text = "EVENTでは現在開催中のイベント専用クエストがプレイ出来ます。";
		GameObject Button = InstanceButton();
		Button.GetComponent<Button>()
			.OnClickAsObservable()
			.Where(_ => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape))
			.First()
		 	.Subscribe(_ =>{
				Singleton<CriSoundManager>.Instance.PlaySystemSE("TapSoundSE", CriSoundModel.buttonNameDic[SE_NAME.OK_SMALL]);
				Destroy(Arrow);
				Arrow = null;
				Event.SetActive(false);
				Singleton<BackButtonManager>.Instance.DeleteLastEvent();
				Destroy(Button);
				MultiGuideRoomSarch(Com);
			}).AddTo(Button);
		Singleton<BackButtonManager>.Instance.SetEvent (this, () => {
			Destroy(Arrow);
			Arrow = null;
			Event.SetActive(false);
			Destroy(Button);
			MultiGuideRoomSarch(Com);
		},SE_NAME.OK_SMALL);
	}

	/// <summary>
	/// The last multi step. A tap or back press reports completion through GuideEndConnect. Only
	/// after that request and the window's close animation (TutoWindowFlag false) finish are the
	/// arrow, OnLineLobby and this controller removed, and the back button is disabled while the
	/// animation plays.
	/// </summary>
	void MultiGuideRoomSarch (PopupObjects Com) {
		RoomSarch.SetActive(true);
		GameObject Arrow = InstanceArrow(1);
		Arrow.transform.SetParent(RoomSarch.transform.parent);
		RectTransform rt = Arrow.GetComponent<RectTransform>();
		rt.localScale = Vector3.one;
		// The arrow sits 75 above RoomSarch, less than the 120 used for the other multi entries.
		rt.localPosition = new Vector3(RoomSarch.transform.localPosition.x, RoomSarch.transform.localPosition.y + 75f, 0f);
		Com.titleText.text = "【ルームを探す】";
		Com.detailText.text = "プレイヤーを募集しているルームを検索できます。\nフレンドとパスワードを使用した専用ルームの検索も可能です。";
		Com.positiveBtn.transform.localPosition = new Vector3(0f, 100f, 0f);
		GameObject Button = InstanceButton();
		Button.GetComponent<Button>()
			.OnClickAsObservable()
			.Where(_ => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape))
			.First()
		 	.Subscribe(_ =>{
				Singleton<CriSoundManager>.Instance.PlaySystemSE("TapSoundSE", CriSoundModel.buttonNameDic[SE_NAME.OK_SMALL]);
				StartCoroutine(GuideEndConnect (TutorialGuideController.GuideType.MULTI, () => {
					Singleton<BackButtonManager>.Instance.SetEneble(false);
					Com.closeAnim.WaitBooleanEndEvent("TutoWindowFlag", false,
						new UnityEngine.Events.UnityAction( () => {
							Singleton<BackButtonManager>.Instance.SetEneble(true);
							Destroy(Arrow);
							Arrow = null;
							OnLineLobby.SetActive(false);
							Singleton<BackButtonManager>.Instance.DeleteLastEvent();
							Destroy(gameObject);
						})
					);
				}));
			}).AddTo(Button);
		Singleton<BackButtonManager>.Instance.SetEvent (this, () => {
			StartCoroutine(GuideEndConnect (TutorialGuideController.GuideType.MULTI, () => {
				Singleton<BackButtonManager>.Instance.SetEneble(false);
				Com.closeAnim.WaitBooleanEndEvent("TutoWindowFlag", false,
					new UnityEngine.Events.UnityAction( () => {
						Singleton<BackButtonManager>.Instance.SetEneble(true);
						Destroy(Arrow);
						Arrow = null;
						OnLineLobby.SetActive(false);
						Destroy(gameObject);
					})
				);
			}));
		},SE_NAME.OK_SMALL);
	}

	//=======================
	// ユニット関連ガイド
	//=======================
	void UnitGuideUnitDetail () {
		// The first unit step. Its arrow is parented directly to UnitDetailBtn, so the (−60, 60)
		// offset and 45° tilt are relative to that button.
		GameObject Window = InstanceWindow();
		PopupObjects Com = Window.GetComponent<PopupObjects>();
		Com.titleText.text = "【ユニット詳細】";
		Com.detailText.text = "ユニット詳細ボタンをタップすることで詳細画面を開くことが出来ます。\nユニット詳細画面ではアーティファクトの装備やスキルの強化が出来ます。";

		GameObject Arrow = InstanceArrow(1);
		RectTransform rt = Arrow.GetComponent<RectTransform>();
		Arrow.transform.SetParent(Singleton<UnitV2Object>.Instance.UnitDetailBtn.transform);
		rt.localScale = Vector3.one;
		rt.localEulerAngles = new Vector3(0f, 0f, 45f);
		rt.localPosition = new Vector3(-60f, 60f, 0f);
		Com.positiveBtn.transform.localPosition = new Vector3(0f, 100f, 0f);
		GameObject Button = InstanceButton();
		Button.GetComponent<Button>()
			.OnClickAsObservable()
			.Where(_ => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape))
			.First()
		 	.Subscribe(_ =>{
				Singleton<CriSoundManager>.Instance.PlaySystemSE("TapSoundSE", CriSoundModel.buttonNameDic[SE_NAME.OK_SMALL]);
				Singleton<BackButtonManager>.Instance.DeleteLastEvent();

				Destroy(Arrow);
				Destroy(Button);
				Arrow = null;
				UnitGuidePlayerChange(Com);
			}).AddTo(Button);
		Singleton<BackButtonManager>.Instance.SetEvent (this, () => {
			Destroy(Arrow);
			Destroy(Button);
			Arrow = null;
			UnitGuidePlayerChange(Com);
		},SE_NAME.OK_SMALL);
	}

	/// <summary>
	/// The last unit step. It also points at the leader button, then reports UNIT completion
	/// through GuideEndConnect and waits for the close animation before destroying itself.
	/// </summary>
	void UnitGuidePlayerChange (PopupObjects Com) {
		GameObject Arrow = InstanceArrow(1);
		Arrow.transform.SetParent(Singleton<UnitV2Object>.Instance.LeaderBtn.transform);
		RectTransform rt = Arrow.GetComponent<RectTransform>();
		rt.localScale = Vector3.one;
		rt.localEulerAngles = new Vector3(0f, 0f, 45f);
		rt.localPosition = new Vector3(-60f, 60f, 0f);
		Com.titleText.text = "【リーダー選択】";
		Com.detailText.text = "操作ユニットはリーダー選択ボタンから変更することが出来ます。";
		Com.positiveBtn.transform.localPosition = new Vector3(0f, 100f, 0f);
		GameObject Button = InstanceButton();
		Button.GetComponent<Button>()
			.OnClickAsObservable()
			.Where(_ => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape))
			.First()
		 	.Subscribe(_ =>{
				Singleton<CriSoundManager>.Instance.PlaySystemSE("TapSoundSE", CriSoundModel.buttonNameDic[SE_NAME.OK_SMALL]);
				StartCoroutine(GuideEndConnect (TutorialGuideController.GuideType.UNIT, () => {
					Singleton<BackButtonManager>.Instance.SetEneble(false);
					Com.closeAnim.WaitBooleanEndEvent("TutoWindowFlag", false,
						new UnityEngine.Events.UnityAction( () => {
							Singleton<BackButtonManager>.Instance.SetEneble(true);
							Destroy(Arrow);
							Arrow = null;
							Singleton<BackButtonManager>.Instance.DeleteLastEvent();
							Destroy(gameObject);
						})
					);
				}));
			}).AddTo(Button);
		Singleton<BackButtonManager>.Instance.SetEvent (this, () => {
			StartCoroutine(GuideEndConnect (TutorialGuideController.GuideType.UNIT, () => {
				Singleton<BackButtonManager>.Instance.SetEneble(false);
				Com.closeAnim.WaitBooleanEndEvent("TutoWindowFlag", false,
					new UnityEngine.Events.UnityAction( () => {
						Singleton<BackButtonManager>.Instance.SetEneble(true);
						Destroy(Arrow);
						Arrow = null;
						Destroy(gameObject);
					})
				);
			}));
		},SE_NAME.OK_SMALL);
	}

	/// <summary>
	/// The first unit-detail step only sets the window texts; the arrows come in the following
	/// steps, which reuse this window.
	/// </summary>
	void UnitDetailGuideStr () {
		GameObject Window = InstanceWindow();
		PopupObjects Com = Window.GetComponent<PopupObjects>();
		Com.titleText.text = "【ユニット強化】";
		Com.detailText.text = "ユニットは強化することで、ステータスが上昇し、\nアビリティやスキルの開放が出来ます。";
		Com.positiveBtn.transform.localPosition = new Vector3(0f, -200f, 0f);
		GameObject Button = InstanceButton();
		Button.GetComponent<Button>()
			.OnClickAsObservable()
			.Where(_ => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape))
			.First()
		 	.Subscribe(_ =>{
				Singleton<CriSoundManager>.Instance.PlaySystemSE("TapSoundSE", CriSoundModel.buttonNameDic[SE_NAME.OK_SMALL]);
				Singleton<BackButtonManager>.Instance.DeleteLastEvent();
				Destroy(Button);
				UnitDetailGuideSkill(Com);
			}).AddTo(Button);
		Singleton<BackButtonManager>.Instance.SetEvent (this, () => {
			Destroy(Button);
			UnitDetailGuideSkill(Com);
		},SE_NAME.OK_SMALL);
	}

	/// <summary>
	/// The arrow is a child of the detail screen's skill button, 75 above its pivot.
	/// </summary>
	void UnitDetailGuideSkill (PopupObjects Com) {
		GameObject Arrow = InstanceArrow(1);
		Arrow.transform.SetParent(Singleton<UnitDetailMainControllerV2>.Instance.SkillButton.transform);
		RectTransform rt = Arrow.GetComponent<RectTransform>();
		rt.localPosition = new Vector3(0f, 75f, 0f);
		rt.localScale = Vector3.one;
		Com.titleText.text = "【スキルアップグレード】";
		Com.detailText.text = "『マギア』を使って各攻撃方法の強化や\nコンボ方法の確認が出来ます。";
		GameObject Button = InstanceButton();
		Button.GetComponent<Button>()
			.OnClickAsObservable()
			.Where(_ => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape))
			.First()
		 	.Subscribe(_ =>{
				Singleton<CriSoundManager>.Instance.PlaySystemSE("TapSoundSE", CriSoundModel.buttonNameDic[SE_NAME.OK_SMALL]);
				Destroy(Arrow);
				Destroy(Button);
				Arrow = null;
				Singleton<BackButtonManager>.Instance.DeleteLastEvent();
				UnitDetailGuideLvUp(Com);
			}).AddTo(Button);
		Singleton<BackButtonManager>.Instance.SetEvent (this, () => {
			Destroy(Arrow);
			Destroy(Button);
			Arrow = null;
			UnitDetailGuideLvUp(Com);
		},SE_NAME.OK_SMALL);
	}

	/// <summary>
	/// Two arrows appear at once: 75 above the level-up button and 100 above the first ability
	/// button. Both are removed together when the step ends.
	/// </summary>
	void UnitDetailGuideLvUp (PopupObjects Com) {
		GameObject Arrow = InstanceArrow(1);
		Arrow.transform.SetParent(Singleton<UnitDetailMainControllerV2>.Instance.LvUpButton.transform);
		RectTransform rt = Arrow.GetComponent<RectTransform>();
		rt.localPosition = new Vector3(0f, 75f, 0f);
		rt.localScale = Vector3.one;

		GameObject Arrow2 = InstanceArrow(1);
		Arrow2.transform.SetParent(Singleton<UnitDetailMainControllerV2>.Instance.AbilityButton01.transform);
		RectTransform rt2 = Arrow2.GetComponent<RectTransform>();
		rt2.localPosition = new Vector3(0f, 100f, 0f);
		rt2.localScale = Vector3.one;
			Com.titleText.text = "【LvUP】";
			Com.detailText.text = "『ソウルクリスタル』を使ってLvを上げます。\nLv上昇でスキルLv上限、アビリティの開放が行われます。";
		GameObject Button = InstanceButton();
		Button.GetComponent<Button>()
			.OnClickAsObservable()
			.Where(_ => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape))
			.First()
		 	.Subscribe(_ =>{
				Singleton<CriSoundManager>.Instance.PlaySystemSE("TapSoundSE", CriSoundModel.buttonNameDic[SE_NAME.OK_SMALL]);
				Destroy(Arrow);
				Arrow = null;
				Destroy(Arrow2);
				Arrow2 = null;
				Destroy(Button);
				Singleton<BackButtonManager>.Instance.DeleteLastEvent();
				UnitDetailGuideLimitBreak(Com);
			}).AddTo(Button);
		Singleton<BackButtonManager>.Instance.SetEvent (this, () => {
			Destroy(Arrow);
			Arrow = null;
			Destroy(Arrow2);
			Arrow2 = null;
			Destroy(Button);
			UnitDetailGuideLimitBreak(Com);
		},SE_NAME.OK_SMALL);
	}

	/// <summary>
	/// Points at the same level-up button as the previous step, with a new arrow, because that step
	/// destroyed its own.
	/// </summary>
	void UnitDetailGuideLimitBreak (PopupObjects Com) {
		GameObject Arrow = InstanceArrow(1);
		Arrow.transform.SetParent(Singleton<UnitDetailMainControllerV2>.Instance.LvUpButton.transform);
		RectTransform rt = Arrow.GetComponent<RectTransform>();
		rt.localPosition = new Vector3(0f, 75f, 0f);
		rt.localScale = Vector3.one;
			Com.titleText.text = "【限界突破】";
			Com.detailText.text = "LvUp画面内で、『妖精の涙』を使ってユニットの最大Lvを上げます。\n（ユニットのレアリティに応じて限界突破回数が異なります。）";
		GameObject Button = InstanceButton();
		Button.GetComponent<Button>()
			.OnClickAsObservable()
			.Where(_ => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape))
			.First()
		 	.Subscribe(_ =>{
				Singleton<CriSoundManager>.Instance.PlaySystemSE("TapSoundSE", CriSoundModel.buttonNameDic[SE_NAME.OK_SMALL]);
				Destroy(Arrow);
				Arrow = null;
				Destroy(Button);
				Singleton<BackButtonManager>.Instance.DeleteLastEvent();
				UnitDetailGuideAcce(Com);
			}).AddTo(Button);
		Singleton<BackButtonManager>.Instance.SetEvent (this, () => {
			Destroy(Arrow);
			Arrow = null;
			Destroy(Button);
			UnitDetailGuideAcce(Com);
		},SE_NAME.OK_SMALL);
	}

	/// <summary>
	/// The last unit-detail step reports UNIT_DETAIL completion. Its button sits at y −200, as in
	/// the first step.
	/// </summary>
	void UnitDetailGuideAcce (PopupObjects Com) {
		GameObject Arrow = InstanceArrow(1);
		Arrow.transform.SetParent(Singleton<UnitDetailMainControllerV2>.Instance.EquipButton.transform);
		RectTransform rt = Arrow.GetComponent<RectTransform>();
		rt.localScale = Vector3.one;
		rt.localPosition = new Vector3(0f, 75f, 0f);
			Com.titleText.text = "【装備】";
			Com.detailText.text = "ユニットは様々な効果を持つ『アーティファクト』や『武器』を\n装備することができます。";
		Com.positiveBtn.transform.localPosition = new Vector3(0f, -200f, 0f);
		GameObject Button = InstanceButton();
		Button.GetComponent<Button>()
			.OnClickAsObservable()
			.Where(_ => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape))
			.First()
		 	.Subscribe(_ =>{
				Singleton<CriSoundManager>.Instance.PlaySystemSE("TapSoundSE", CriSoundModel.buttonNameDic[SE_NAME.OK_SMALL]);
			StartCoroutine(GuideEndConnect (TutorialGuideController.GuideType.UNIT_DETAIL, () => {
				Singleton<BackButtonManager>.Instance.SetEneble(false);
				Com.closeAnim.WaitBooleanEndEvent("TutoWindowFlag", false,
					new UnityEngine.Events.UnityAction( () => {
						Singleton<BackButtonManager>.Instance.SetEneble(true);
						Destroy(Arrow);
						Arrow = null;
						Singleton<BackButtonManager>.Instance.DeleteLastEvent();
						Destroy(gameObject);
					})
				);
			}));
			}).AddTo(Button);
		Singleton<BackButtonManager>.Instance.SetEvent (this, () => {
			StartCoroutine(GuideEndConnect (TutorialGuideController.GuideType.UNIT_DETAIL, () => {
				Singleton<BackButtonManager>.Instance.SetEneble(false);
				Com.closeAnim.WaitBooleanEndEvent("TutoWindowFlag", false,
					new UnityEngine.Events.UnityAction( () => {
						Singleton<BackButtonManager>.Instance.SetEneble(true);
						Destroy(Arrow);
						Arrow = null;
						Destroy(gameObject);
					})
				);
			}));
		},SE_NAME.OK_SMALL);
	}

	/// <summary>
	/// The first friend step is text only, with the button at y −200. The next three steps each
	/// show one chat section.
	/// </summary>
	void FriendChatGuideScreen () {
		GameObject Window = InstanceWindow();
		PopupObjects Com = Window.GetComponent<PopupObjects>();
		Com.titleText.text = "【フレンド画面】";
		Com.detailText.text = "タイムラインの確認やマルチへの招待、\nフレンドの管理やグループの管理が出来ます。";
		Com.positiveBtn.transform.localPosition = new Vector3(0f, -200f, 0f);
		GameObject Button = InstanceButton();
		Button.GetComponent<Button>()
			.OnClickAsObservable()
			.Where(_ => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape))
			.First()
		 	.Subscribe(_ =>{
				Singleton<CriSoundManager>.Instance.PlaySystemSE("TapSoundSE", CriSoundModel.buttonNameDic[SE_NAME.OK_SMALL]);
				Singleton<BackButtonManager>.Instance.DeleteLastEvent();
				Destroy(Button);
				FriendChatGuideTimeLine(Com);
			}).AddTo(Button);
		Singleton<BackButtonManager>.Instance.SetEvent (this, () => {
			Destroy(Button);
			FriendChatGuideTimeLine(Com);
		},SE_NAME.OK_SMALL);
	}

	void FriendChatGuideTimeLine (PopupObjects Com) {
		ChatTimeLine.SetActive(true);
		GameObject Arrow = InstanceArrow(1);
		Arrow.transform.SetParent(ChatTimeLine.transform.parent);
		RectTransform rt = Arrow.GetComponent<RectTransform>();
		// The arrow sits 110 below the timeline section and is rotated 180°. The invite step
		// reuses the same offset and angle.
		rt.localPosition = new Vector3(ChatTimeLine.transform.localPosition.x, ChatTimeLine.transform.localPosition.y - 110f, 0f);
		rt.localEulerAngles = new Vector3(0f, 0f, 180f);
		rt.localScale = Vector3.one;
		Com.titleText.text = "【タイムライン】";
		Com.detailText.text = "お得な情報やお知らせ、フレンドの動向などの\n確認ができます。";
		GameObject Button = InstanceButton();
		Button.GetComponent<Button>()
			.OnClickAsObservable()
			.Where(_ => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape))
			.First()
		 	.Subscribe(_ =>{
				Singleton<CriSoundManager>.Instance.PlaySystemSE("TapSoundSE", CriSoundModel.buttonNameDic[SE_NAME.OK_SMALL]);
				ChatTimeLine.SetActive(false);
				Destroy(Arrow);
				Destroy(Button);
				Arrow = null;
				Singleton<BackButtonManager>.Instance.DeleteLastEvent();
				FriendChatGuideInvite(Com);
			}).AddTo(Button);
		Singleton<BackButtonManager>.Instance.SetEvent (this, () => {
			ChatTimeLine.SetActive(false);
			Destroy(Arrow);
			Destroy(Button);
			Arrow = null;
			FriendChatGuideInvite(Com);
		},SE_NAME.OK_SMALL);
	}

	void FriendChatGuideInvite (PopupObjects Com) {
		ChatInvite.SetActive(true);
		GameObject Arrow = InstanceArrow(1);
		Arrow.transform.SetParent(ChatInvite.transform.parent);
		RectTransform rt = Arrow.GetComponent<RectTransform>();
		rt.localPosition = new Vector3(ChatInvite.transform.localPosition.x, ChatInvite.transform.localPosition.y - 110f, 0f);
		rt.localEulerAngles = new Vector3(0f, 0f, 180f);
		rt.localScale = Vector3.one;
		Com.titleText.text = "【招待・申請】";
		Com.detailText.text = "マルチ、グループへの招待やフレンド申請の\n確認などが出来ます。";
		GameObject Button = InstanceButton();
		Button.GetComponent<Button>()
			.OnClickAsObservable()
			.Where(_ => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape))
			.First()
		 	.Subscribe(_ =>{
				Singleton<CriSoundManager>.Instance.PlaySystemSE("TapSoundSE", CriSoundModel.buttonNameDic[SE_NAME.OK_SMALL]);
				ChatInvite.SetActive(false);
				Destroy(Arrow);
				Destroy(Button);
				Arrow = null;
				Singleton<BackButtonManager>.Instance.DeleteLastEvent();
				FriendChatGuideFriendGroup(Com);
			}).AddTo(Button);
		Singleton<BackButtonManager>.Instance.SetEvent (this, () => {
			ChatInvite.SetActive(false);
			Destroy(Arrow);
			Destroy(Button);
			Arrow = null;
			FriendChatGuideFriendGroup(Com);
		},SE_NAME.OK_SMALL);
	}

	void FriendChatGuideFriendGroup (PopupObjects Com) {
		ChatFriend.SetActive(true);
		GameObject Arrow = InstanceArrow(1);
		Arrow.transform.SetParent(ChatFriend.transform.parent);
		RectTransform rt = Arrow.GetComponent<RectTransform>();
		// The x coordinate comes from ChatFriend, but y comes from its first child's local
		// position plus 88, so ChatFriend must have at least one child.
		rt.localPosition = new Vector3(ChatFriend.transform.localPosition.x, ChatFriend.transform.GetChild(0).localPosition.y + 88f, 0f);
		rt.localScale = Vector3.one;
		Com.titleText.text = "【フレンド、グループの一覧・追加】";
		Com.detailText.text = "フレンドや参加しているグループの確認。\nまた、フレンド追加やグループへのフレンド追加が出来ます。";
		// Only the button's y is set to 0; x and z stay as they were.
		Com.positiveBtn.transform.localPosition = new Vector3(Com.positiveBtn.transform.localPosition.x, 0, Com.positiveBtn.transform.localPosition.z);
		GameObject Button = InstanceButton();
		Button.GetComponent<Button>()
			.OnClickAsObservable()
			.Where(_ => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape))
			.First()
		 	.Subscribe(_ =>{
				Singleton<CriSoundManager>.Instance.PlaySystemSE("TapSoundSE", CriSoundModel.buttonNameDic[SE_NAME.OK_SMALL]);
				// The last friend step reports FRIEND_CHAT completion through GuideEndConnect,
				// which uses the default endpoint for this type.
				StartCoroutine(GuideEndConnect (TutorialGuideController.GuideType.FRIEND_CHAT, () => {
					Singleton<BackButtonManager>.Instance.SetEneble(false);
					Com.closeAnim.WaitBooleanEndEvent("TutoWindowFlag", false,
						new UnityEngine.Events.UnityAction( () => {
							Singleton<BackButtonManager>.Instance.SetEneble(true);
							Destroy(Arrow);
							Arrow = null;
							Singleton<BackButtonManager>.Instance.DeleteLastEvent();
							Destroy(gameObject);
						})
					);
				}));
			}).AddTo(Button);
		Singleton<BackButtonManager>.Instance.SetEvent (this, () => {
			StartCoroutine(GuideEndConnect (TutorialGuideController.GuideType.FRIEND_CHAT, () => {
				Singleton<BackButtonManager>.Instance.SetEneble(false);
				Com.closeAnim.WaitBooleanEndEvent("TutoWindowFlag", false,
					new UnityEngine.Events.UnityAction( () => {
						Singleton<BackButtonManager>.Instance.SetEneble(true);
						Destroy(Arrow);
						Arrow = null;
						Destroy(gameObject);
					})
				);
			}));
		},SE_NAME.OK_SMALL);
	}



	/// <summary>
	/// Unlike the chained windows above, this window is destroyed only after its close animation
	/// ends. UnitLvUpTap then takes over with a copied button.
	/// </summary>
	void SoulCrystalGuide () {
		GameObject Window = InstanceWindow();
		PopupObjects Com = Window.GetComponent<PopupObjects>();
		Com.titleText.text = string.Empty;
		Com.detailText.text = "手に入れたソウルクリスタルを使って\nユニットのLvを上げましょう。";
		Com.positiveBtn.transform.localPosition = new Vector3(Com.positiveBtn.transform.localPosition.x, 0, Com.positiveBtn.transform.localPosition.z);
		GameObject Button = InstanceButton();
		Button.GetComponent<Button>()
			.OnClickAsObservable()
			.Where(_ => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape))
			.First()
			.Subscribe(_ => {
				Singleton<CriSoundManager>.Instance.PlaySystemSE("TapSoundSE", CriSoundModel.buttonNameDic[SE_NAME.OK_SMALL]);
				Singleton<BackButtonManager>.Instance.SetEneble(false);
				Com.closeAnim.WaitBooleanEndEvent("TutoWindowFlag", false, () => {
					Destroy(Window);
					Destroy(Button);
					Singleton<BackButtonManager>.Instance.DeleteLastEvent();
					UnitLvUpTap();
				});
			}).AddTo(Button);
		Singleton<BackButtonManager>.Instance.SetEvent (this, () => {
			Singleton<BackButtonManager>.Instance.SetEneble(false);
			Com.closeAnim.WaitBooleanEndEvent("TutoWindowFlag", false,
				new UnityEngine.Events.UnityAction( () => {
					Destroy(Window);
					Destroy(Button);
					UnitLvUpTap();
				})
			);
		},SE_NAME.OK_SMALL);
	}

	/// <summary>
	/// Uses the same copied-button spotlight as ARTIFACT_1, but copies UnitV2Object's level-up
	/// button. The copy's tap opens the level-up screen through SetUnitLvUp.
	/// </summary>
	void UnitLvUpTap () {
		InstanceBlackWindow();

		GameObject Parent = new GameObject();
		Parent.transform.SetParent(PopupRoot.transform.parent);
		RectTransform ParentTrans = Parent.GetComponent<RectTransform>();
		if(ParentTrans == null){
			ParentTrans = Parent.AddComponent<RectTransform>();
		}
		ParentTrans.localPosition = new Vector3(411f, 0f, 0f);
		ParentTrans.localScale = Vector3.one;
		ParentTrans.sizeDelta = new Vector2(100f, 100f);

		GameObject LvUpButton = (GameObject)Instantiate(Singleton<UnitV2Object>.Instance.LvUpBtn.gameObject);
		LvUpButton.transform.SetParent(Parent.transform);
		LvUpButton.GetComponent<RectTransform>().anchoredPosition = Singleton<UnitV2Object>.Instance.LvUpBtn.GetComponent<RectTransform>().anchoredPosition;
		LvUpButton.transform.localScale = Vector3.one;

		GameObject Arrow = InstanceArrow(2);
		Arrow.transform.SetParent(PopupRoot.transform.parent);
		Arrow.transform.position = LvUpButton.transform.position;
		RectTransform Rt = Arrow.GetComponent<RectTransform>();
		Rt.localPosition = new Vector3(Rt.localPosition.x, Rt.localPosition.y + 85f, 0f);
		Arrow.transform.localScale = Vector3.one;

		Button ButCom = LvUpButton.GetComponent<Button>();
		ButCom.GetComponent<Button>().OnClickAsObservable().Where(_ => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)).First().Subscribe(_ =>{
			Destroy(ButCom.gameObject);
			Destroy(Arrow);
			DestroyBlackWindow();
			Singleton<UnitV2Controller>.Instance.SetUnitLvUp();
			Destroy(gameObject);
		});
	}

	/// <summary>
	/// Mirrors SoulCrystalGuide, but hands over to UnitLvUpLongTap, which spotlights the
	/// hold-to-use level-up button.
	/// </summary>
	void UseSoulCrystalGuide () {
		GameObject Window = InstanceWindow();
		PopupObjects Com = Window.GetComponent<PopupObjects>();
		Com.titleText.text = string.Empty;
		Com.detailText.text = "ボタンを押してる間ソウルクリスタルを使用します。\nユニットのLvが上がるまで長押ししてみましょう。";
		Com.positiveBtn.transform.localPosition = new Vector3(Com.positiveBtn.transform.localPosition.x, 0, Com.positiveBtn.transform.localPosition.z);
		GameObject Button = InstanceButton();
		Button.GetComponent<Button>()
			.OnClickAsObservable()
			.Where(_ => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape))
			.First()
			.Subscribe(_ => {
				Singleton<CriSoundManager>.Instance.PlaySystemSE("TapSoundSE", CriSoundModel.buttonNameDic[SE_NAME.OK_SMALL]);
				Singleton<BackButtonManager>.Instance.SetEneble(false);
				Com.closeAnim.WaitBooleanEndEvent("TutoWindowFlag", false, () => {
					Destroy(Window);
					Destroy(Button);
					Singleton<BackButtonManager>.Instance.DeleteLastEvent();
					UnitLvUpLongTap();
				});
			}).AddTo(Button);
		Singleton<BackButtonManager>.Instance.SetEvent (this, () => {
			Singleton<BackButtonManager>.Instance.SetEneble(false);
			Com.closeAnim.WaitBooleanEndEvent("TutoWindowFlag", false,
				new UnityEngine.Events.UnityAction( () => {
					Destroy(Window);
					Destroy(Button);
					UnitLvUpLongTap();
				})
			);
		},SE_NAME.OK_SMALL);
	}

	void UnitLvUpLongTap () {
		InstanceBlackWindow();

		UnitLvUpMainControllerV2 ldmc = Singleton<UnitLvUpControllerV2>.Instance.UnitLvUpMain.GetComponent<UnitLvUpMainControllerV2>();

		// A copy is left in the original spot so the layout keeps its shape. The real LvUpButton
		// is moved under PopupRoot after the overlay, so it draws above it and keeps its own
		// press-and-hold behaviour.
		GameObject LvUpButton = (GameObject)Instantiate(ldmc.LvUpButton.gameObject);
		LvUpButton.transform.SetParent(ldmc.LvUpButton.transform.parent);
		RectTransform LvUpRt = LvUpButton.GetComponent<RectTransform>();
		LvUpRt.anchoredPosition = ldmc.LvUpButton.GetComponent<RectTransform>().anchoredPosition;
		LvUpRt.localPosition = new Vector3(LvUpRt.localPosition.x, LvUpRt.localPosition.y, 0f);
		LvUpButton.transform.localScale = Vector3.one;

		ldmc.LvUpButton.transform.SetParent(PopupRoot.transform);
		RectTransform ldmcTrans = ldmc.LvUpButton.GetComponent<RectTransform>();
		// The real button takes the copy's anchoredPosition and has its z zeroed, so it lines up
		// with where it stood before the move.
		ldmcTrans.anchoredPosition = LvUpButton.GetComponent<RectTransform>().anchoredPosition;
		ldmcTrans.localPosition = new Vector3(ldmcTrans.localPosition.x, ldmcTrans.localPosition.y, 0f);
		ldmcTrans.localScale = Vector3.one;

		// Arrow style 3 is placed 100 above the real button. No handler is attached here, so this
		// method never removes the overlay, the copy or the arrow.
		GameObject Arrow = InstanceArrow(3);
		Arrow.transform.SetParent(PopupRoot.transform.parent);
		Arrow.transform.position = ldmc.LvUpButton.transform.position;
		RectTransform Rt = Arrow.GetComponent<RectTransform>();
		Rt.localPosition = new Vector3(Rt.localPosition.x, Rt.localPosition.y + 100f, 0f);
		Arrow.transform.localScale = Vector3.one;
	}

	/// <summary>
	/// The first level-up step is text only, and LvUp02Guide reuses its window.
	/// </summary>
	void LvUp01Guide () {
		GameObject Window = InstanceWindow();
		PopupObjects Com = Window.GetComponent<PopupObjects>();
		Com.titleText.text = string.Empty;
		Com.detailText.text = "Lvが上がるとユニットが強くなる事はもちろん、\n新しいスキルを覚える事もあります。";
		Com.positiveBtn.transform.localPosition = new Vector3(Com.positiveBtn.transform.localPosition.x, 0, Com.positiveBtn.transform.localPosition.z);
		GameObject Button = InstanceButton();
		Button.GetComponent<Button>()
			.OnClickAsObservable()
			.Where(_ => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape))
			.First()
			.Subscribe(_ => {
				Singleton<CriSoundManager>.Instance.PlaySystemSE("TapSoundSE", CriSoundModel.buttonNameDic[SE_NAME.OK_SMALL]);
				Destroy(Button);
				Singleton<BackButtonManager>.Instance.DeleteLastEvent();
				LvUp02Guide(Com);
			}).AddTo(Button);
		Singleton<BackButtonManager>.Instance.SetEvent (this, () => {
			Destroy(Button);
			LvUp02Guide(Com);
		},SE_NAME.OK_SMALL);
	}

	void LvUp02Guide (PopupObjects Com) {
		Com.titleText.text = string.Empty;
		Com.detailText.text = "ソウルクリスタルが溜まったら\nお気に入りのユニットを強化しましょう。";
		Com.positiveBtn.transform.localPosition = new Vector3(Com.positiveBtn.transform.localPosition.x, 0, Com.positiveBtn.transform.localPosition.z);
		GameObject Button = InstanceButton();
		Button.GetComponent<Button>()
			.OnClickAsObservable()
			.Where(_ => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape))
			.First()
			.Subscribe(_ => {
				Singleton<CriSoundManager>.Instance.PlaySystemSE("TapSoundSE", CriSoundModel.buttonNameDic[SE_NAME.OK_SMALL]);
				Singleton<BackButtonManager>.Instance.SetEneble(false);
				Com.closeAnim.WaitBooleanEndEvent("TutoWindowFlag", false, () => {
					Singleton<BackButtonManager>.Instance.SetEneble(true);
					Singleton<BackButtonManager>.Instance.DeleteLastEvent();
					Singleton<AdventureController>.Instance.ctrlData.isTutoWait = false;
					// The delegate is bound to the UnitLvUpMainControllerV2 component fetched at
					// this moment, so it targets that instance even if UnitLvUpMain changes before
					// AdventureController runs it.
					Singleton<AdventureController>.Instance.ctrlData.PlayAction = new Action(Singleton<UnitLvUpControllerV2>.Instance.UnitLvUpMain.GetComponent<UnitLvUpMainControllerV2>().EndLvUpTutorial);
					// Destroying Com.gameObject removes the shared window, which this chain never
					// destroyed earlier.
					Destroy(Com.gameObject);
					Destroy(Button);
					Destroy(gameObject);
				});
			}).AddTo(Button);
		Singleton<BackButtonManager>.Instance.SetEvent (this, () => {
			Singleton<BackButtonManager>.Instance.SetEneble(false);
			Com.closeAnim.WaitBooleanEndEvent("TutoWindowFlag", false,
				new UnityEngine.Events.UnityAction( () => {
					Singleton<BackButtonManager>.Instance.SetEneble(true);
					Singleton<AdventureController>.Instance.ctrlData.isTutoWait = false;
					Singleton<AdventureController>.Instance.ctrlData.PlayAction = new Action(Singleton<UnitLvUpControllerV2>.Instance.UnitLvUpMain.GetComponent<UnitLvUpMainControllerV2>().EndLvUpTutorial);
					Destroy(Com.gameObject);
					Destroy(Button);
					Destroy(gameObject);
				})
			);
		},SE_NAME.OK_SMALL);
	}

	//=======================
	// ROOT ロットルートステップ
	//=======================
	void SetBattleStepGuide01 () {
		// The battle-step chain uses the second window prefab. The arrow is created, 125 above the
		// step, only when SoloObject exposes a tutorial battle step.
		GameObject PopupObj = InstanceWindow2 ();
		PopupObjects Com = PopupObj.GetComponent<PopupObjects>();
		if(Singleton<SoloObject>.Instance.TutorialBattleStep != null){
			TargetArrow = InstanceArrow(1);
			TargetArrow.transform.SetParent(Singleton<SoloObject>.Instance.TutorialBattleStep.transform);
			Singleton<GameUIManager>.Instance.InitRectTransform(TargetArrow, Vector3.one);
			RectTransform rt = TargetArrow.GetComponent<RectTransform>();
			rt.localPosition = new Vector3 (rt.localPosition.x, rt.localPosition.y + 125f, rt.localPosition.z);
		}
		Com.titleText.text = "【バトルステップ】";
		Com.detailText.text = "新しい街やダンジョンが解放されると\nバトルステップが出現します。";
		GameObject button = InstanceButton ();
		button.GetComponent<Button> ()
			.OnClickAsObservable ()
			.Where (_ => Input.touchCount < 2 && !Input.GetKey (KeyCode.Escape))
			.First ()
			.Subscribe (_ => {
				Singleton<CriSoundManager>.Instance.PlaySystemSE("TapSoundSE", CriSoundModel.buttonNameDic[SE_NAME.OK_SMALL]);
				Destroy (button);
				Singleton<BackButtonManager>.Instance.DeleteLastEvent();
				SetBattleStepGuide02 (Com);
			}).AddTo (button);
		Singleton<BackButtonManager>.Instance.SetEvent (this, () => {
			Destroy (button);
			SetBattleStepGuide02 (Com);
		},SE_NAME.OK_SMALL);
	}

	void SetBattleStepGuide02 (PopupObjects Com) {
		Com.titleText.text = "【バトルステップ】";
		Com.detailText.text = "バトルステップにはミッションはなく、クリアだけを目指しましょう！";
		GameObject button = InstanceButton ();
		button.GetComponent<Button> ()
			.OnClickAsObservable ()
			.Where (_ => Input.touchCount < 2 && !Input.GetKey (KeyCode.Escape))
			.First ()
			.Subscribe (_ => {
				Singleton<CriSoundManager>.Instance.PlaySystemSE("TapSoundSE", CriSoundModel.buttonNameDic[SE_NAME.OK_SMALL]);
				Destroy (button);
				// Removes the battle-step arrow from the previous step before the treasure step
				// may assign a new one to the same field.
				Destroy(TargetArrow);
				Singleton<BackButtonManager>.Instance.DeleteLastEvent();
				SetTresureStepGuide01 (Com);
			}).AddTo (button);
		Singleton<BackButtonManager>.Instance.SetEvent (this, () => {
			Destroy (button);
			Destroy(TargetArrow);
			SetTresureStepGuide01 (Com);
		},SE_NAME.OK_SMALL);
	}

	void SetTresureStepGuide01 (PopupObjects Com) {
		Com.titleText.text = "【宝箱ステップ】";
		Com.detailText.text = "連なるステップの中には\n宝箱ステップが配置されていることがあります。";
		// The treasure arrow is 105 above the step and, like the battle-step arrow, is created
		// only when the step object exists.
		if(Singleton<SoloObject>.Instance.TutorialTresureStep != null){
			TargetArrow = InstanceArrow(1);
			TargetArrow.transform.SetParent(Singleton<SoloObject>.Instance.TutorialTresureStep.transform);
			Singleton<GameUIManager>.Instance.InitRectTransform(TargetArrow, Vector3.one);
			RectTransform rt = TargetArrow.GetComponent<RectTransform>();
			rt.localPosition = new Vector3 (rt.localPosition.x, rt.localPosition.y + 105f, rt.localPosition.z);
		}
		GameObject button = InstanceButton ();
		button.GetComponent<Button> ()
			.OnClickAsObservable ()
			.Where (_ => Input.touchCount < 2 && !Input.GetKey (KeyCode.Escape))
			.First ()
			.Subscribe (_ => {
				Singleton<CriSoundManager>.Instance.PlaySystemSE("TapSoundSE", CriSoundModel.buttonNameDic[SE_NAME.OK_SMALL]);
				Destroy (button);
				Singleton<BackButtonManager>.Instance.DeleteLastEvent();
				SetTresureStepGuide02 (Com);
			}).AddTo (button);
		Singleton<BackButtonManager>.Instance.SetEvent (this, () => {
			Destroy (button);
			SetTresureStepGuide02 (Com);
		},SE_NAME.OK_SMALL);
	}

	void SetTresureStepGuide02 (PopupObjects Com) {
		Com.titleText.text = "【宝箱ステップ】";
		Com.detailText.text = "宝箱ステップは到達することでジェムを得ることができます。";
		GameObject button = InstanceButton ();
		button.GetComponent<Button> ()
			.OnClickAsObservable ()
			.Where (_ => Input.touchCount < 2 && !Input.GetKey (KeyCode.Escape))
			.First ()
			.Subscribe (_ => {
				Singleton<CriSoundManager>.Instance.PlaySystemSE("TapSoundSE", CriSoundModel.buttonNameDic[SE_NAME.OK_SMALL]);
				Destroy (button);
				Destroy(TargetArrow);
				Singleton<BackButtonManager>.Instance.DeleteLastEvent();

					// The window is destroyed before the save. Starting the world, re-enabling
					// menu buttons and destroying both controllers happen only in the save
					// callback, after progress value 2 for ROOT is stored.
					Destroy (Com.gameObject);
					Singleton<GameDataManager>.Instance.userData.SaveEachTutorial(TutorialController.EachTutorialType.ROOT, 2, 
						new UnityEngine.Events.UnityAction (() => {
							Singleton<Solo.SoloData>.Instance.ctrlWorld.SetStart ();
							SingletonMonoBehaviour<GlobalMenuController>.Instance.SetButtonInteractable(true);
							Destroy(Singleton<TutorialController>.Instance.gameObject);
							Destroy (gameObject);
						})
					);
			}).AddTo (button);
		Singleton<BackButtonManager>.Instance.SetEvent (this, () => {
			Destroy (button);
			Destroy(TargetArrow);

				Destroy (Com.gameObject);
				Singleton<GameDataManager>.Instance.userData.SaveEachTutorial(TutorialController.EachTutorialType.ROOT, 2,
					new UnityEngine.Events.UnityAction (() => {
						Singleton<Solo.SoloData>.Instance.ctrlWorld.SetStart ();
						SingletonMonoBehaviour<GlobalMenuController>.Instance.SetButtonInteractable(true);
						Destroy(Singleton<TutorialController>.Instance.gameObject);
						Destroy (gameObject);
					})
				);
		},SE_NAME.OK_SMALL);
	}

	/// <summary>
	/// Must be called before the ARTIFACT_2 window is dismissed, because ArtifactStrCursol reads
	/// this controller.
	/// </summary>
	public void SetEquipController (EquipTopController ctrl) {
		CtrlEquip = ctrl;
	}

	void ArtifactStrCursol () {
		// The cursor is placed 115 above the artifact button inside the button's parent, with no
		// rotation.
		SetArtifactArrow (CtrlEquip.ArtifactBtn.transform.parent, new Vector3(0f, 115f, 0f), new Vector3(0f, 0f, 0f));
	}

	/// <summary>
	/// The arrow is stored on UnitMainV2Object.TutorialCursol, replacing any earlier reference, so
	/// code outside this controller can reach it after this object is gone. pos is an
	/// anchoredPosition relative to parent.
	/// </summary>
	void SetArtifactArrow (Transform parent, Vector3 pos, Vector3 rot) {
		Singleton<UnitMainV2Object>.Instance.TutorialCursol = InstanceArrow(2);
		Singleton<UnitMainV2Object>.Instance.TutorialCursol.transform.SetParent(parent);
		RectTransform cursol = Singleton<UnitMainV2Object>.Instance.TutorialCursol.GetComponent<RectTransform>();
		cursol.localScale = Vector3.one;
		cursol.anchoredPosition = pos;
		cursol.localEulerAngles = rot;
	}

	/// <summary>
	/// Shows Acce01 and then Acce02 for 2 seconds each, 4 seconds in all, between
	/// InstanceUnitDetailCollider and DestroyUnitDetailCollider. It then leaves ArtifactUpGrade
	/// visible and opens a window whose close puts the cursor 76 above the upgrade button.
	/// </summary>
	IEnumerator FocusDetail () {
		Singleton<UnitDetailInstanceV2>.Instance.InstanceUnitDetailCollider();

		Acce01.SetActive(true);
		yield return new WaitForSeconds(2f);
		Acce01.SetActive(false);
		Acce02.SetActive(true);
		yield return new WaitForSeconds(2f);
		Acce02.SetActive(false);
		ArtifactUpGrade.SetActive(true);

		Singleton<UnitDetailInstanceV2>.Instance.DestroyUnitDetailCollider();

		CtrlGuideWindow(string.Empty, "アーティファクトの強化には【マギア】が必要になります。\n強化に必要なマギアは、アーティファクトによって異なります。", new Vector3(0f, -100f, 0f), () => {
			Singleton<UnitDetailInstanceV2>.Instance.DestroyTutorialGuide();
			SetArtifactArrow(AccessoryControllerV2.Instance.CtrlUpGrade.UpGrade.transform, new Vector3(0f, 76f, 0f), Vector3.zero);
		});
	}

	/// <summary>
	/// Runs as AdventureController's PlayAction. The cursor on the global back button is kept on
	/// AccessoryControllerV2 because this object is destroyed right after creating it; the cursor
	/// is offset (78, −65) and rotated 225°.
	/// </summary>
	void SetEquipArtifactWindow () {
		CtrlAlert("強化したアーティファクトを装備してみましょう。", () => {
			SingletonMonoBehaviour<GlobalMenuController>.Instance.uiBackButton.interactable = true;
			AccessoryControllerV2.Instance.TutorialArtifactCursol = InstanceArrow(2);
			AccessoryControllerV2.Instance.TutorialArtifactCursol.transform.SetParent(SingletonMonoBehaviour<GlobalMenuController>.Instance.uiBackButton.transform);
			RectTransform Rt = AccessoryControllerV2.Instance.TutorialArtifactCursol.GetComponent<RectTransform>();
			Rt.localScale = Vector3.one;
			Rt.localPosition = new Vector3 (78f, -65f, 0f);
			Rt.localEulerAngles = new Vector3 (0f, 0f, 225f);
			Destroy (gameObject);
		});
	}

	//=====================================
	// スキルレベルアップチュートリアル
	//=====================================
	void SkillUpGradeTap () {
		// The same copied-button spotlight as ARTIFACT_1, with the unit screen's balloon copied
		// into the same holder. Destroying the holder on tap therefore removes the balloon as
		// well.
		InstanceBlackWindow();

		GameObject Parent = new GameObject();
		Parent.transform.SetParent(PopupRoot.transform.parent);
		RectTransform ParentTrans = Parent.AddComponent<RectTransform>();
		ParentTrans.localPosition = new Vector3(411f, 0f, 0f);
		ParentTrans.localScale = Vector3.one;
		ParentTrans.sizeDelta = new Vector2(100f, 100f);

		GameObject SkillButton = (GameObject)Instantiate(Singleton<UnitV2Object>.Instance.SkillBtn.gameObject);
		SkillButton.transform.SetParent(Parent.transform);
		SkillButton.GetComponent<RectTransform>().anchoredPosition = Singleton<UnitV2Object>.Instance.SkillBtn.GetComponent<RectTransform>().anchoredPosition;
		SkillButton.transform.localScale = Vector3.one;

		GameObject Balloon = (GameObject)Instantiate(Singleton<UnitV2Object>.Instance.Balloon);
		Balloon.transform.SetParent(Parent.transform);
		Balloon.GetComponent<RectTransform>().anchoredPosition = Singleton<UnitV2Object>.Instance.Balloon.GetComponent<RectTransform>().anchoredPosition;
		Balloon.transform.localScale = Vector3.one;

		GameObject Arrow = InstanceArrow(2);
		Arrow.transform.SetParent(PopupRoot.transform.parent);
		Arrow.transform.position = SkillButton.transform.position;
		RectTransform Rt = Arrow.GetComponent<RectTransform>();
		Rt.localPosition = new Vector3(Rt.localPosition.x, Rt.localPosition.y + 85f, 0f);
		Arrow.transform.localScale = Vector3.one;

		Button ButCom = SkillButton.GetComponent<Button>();
		ButCom.GetComponent<Button>().OnClickAsObservable().Where(_ => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)).First().Subscribe(_ =>{
			Destroy(ButCom.gameObject);
			Destroy(Arrow);
			Destroy(Parent);
			DestroyBlackWindow();
			// The coroutine runs on this controller, so destroying this object stops it. Footer
			// and unit buttons stay disabled until SKILL_UPGRADE_END re-enables them.
			StartCoroutine(Singleton<UnitV2Controller>.Instance.SetSkillUpGrade());
			SingletonMonoBehaviour<FooderController>.Instance.DisableButtons();
			Singleton<UnitV2Manager>.Instance.EnableButton(false);
		});
	}

	/// <summary>
	/// The back button is disabled while SkillUpGradeDetail shows for 1.5 seconds, then enabled for
	/// the window, and disabled again when the window closes.
	/// </summary>
	IEnumerator FocusSkillUpGradeDetail () {
		Singleton<BackButtonManager>.Instance.SetEneble(false);
		SkillUpGradeDetail.SetActive(true);
		yield return new WaitForSeconds(1.5f);
		Singleton<BackButtonManager>.Instance.SetEneble(true);

		CtrlGuideWindow(string.Empty, "「アップグレード」をTAPしましょう。\n今回はマギアを消費しません。", new Vector3(0f, 0f, 0f), () => {
			Singleton<BackButtonManager>.Instance.SetEneble(false);
			SkillUpGradeDetail.SetActive(false);
			InstanceBlackWindow();
			GameObject Parent = new GameObject();
			Parent.transform.SetParent(PopupRoot.transform);
			RectTransform ParentTrans = Parent.AddComponent<RectTransform>();
			ParentTrans.localScale = Vector3.one;
			// The holder goes under PopupRoot at the local position of the real button's parent,
			// and the copy keeps the real button's local x and y, so the copy lines up with the
			// original when both parents share a layout.
			ParentTrans.localPosition = Singleton<SkillDetailMainController>.Instance.SkillUpGradeButton.transform.parent.GetComponent<RectTransform>().localPosition;

			GameObject Button = (GameObject)Instantiate(Singleton<SkillDetailMainController>.Instance.SkillUpGradeButton);
			RectTransform ButtonRt = Button.GetComponent<RectTransform>();
			Button.transform.SetParent(Parent.transform);
			ButtonRt.localScale = Vector3.one;
			ButtonRt.localPosition = new Vector3(Singleton<SkillDetailMainController>.Instance.SkillUpGradeButton.transform.localPosition.x,
												 Singleton<SkillDetailMainController>.Instance.SkillUpGradeButton.transform.localPosition.y, 0f);

			GameObject Arrow = InstanceArrow(2);
			Arrow.transform.SetParent(Button.transform);
			RectTransform ArrowTrans = Arrow.GetComponent<RectTransform>();
			ArrowTrans.localScale = Vector3.one;
			ArrowTrans.localPosition = new Vector3(0f, 90f, 0f);

			// This subscription has no First() and no filter, so every tap runs it. Destroying
			// Parent also destroys the copy and the arrow, since both are its children.
			Button.GetComponent<Button>().OnClickAsObservable().Subscribe(_ => {
				DestroyBlackWindow();
				Singleton<SkillDetailMainController>.Instance.TutoAction();
				Destroy(Parent);
				Parent = null;
			});
		});
	}

	//=====================================
	// リザルトシーン ドロップマギアチュートリアル
	//=====================================
	void CtrlResultMagiaAlert (string detail, Action endAction) {
		// Works like CtrlAlert, but the alert and button are placed on TutorialController's canvas
		// on the AvdentureUI layer. The button is built inline because InstanceButton would parent
		// it under this controller.
		GameObject Alert = (GameObject)Instantiate(TutorialAlertPre);
		Alert.transform.SetParent(Singleton<TutorialController>.Instance.TutorialCanvas.transform);
		Singleton<GameUIManager>.Instance.InitRectTransform(Alert, Vector3.one);
		Alert.layer = LayerMask.NameToLayer("AvdentureUI");
		PopupObjects Com = Alert.GetComponent<PopupObjects>();
		Com.detailText.text = detail;
		Singleton<BackButtonManager>.Instance.SetEneble(false);
		Com.closeAnim.WaitBooleanEndEvent("AlertFlag", true,
			new UnityEngine.Events.UnityAction( () => {
				Singleton<BackButtonManager>.Instance.SetEneble(true);
				GameObject Button = (GameObject)Instantiate(TutorialGuideButtonPre);
				Button.transform.SetParent(Singleton<TutorialController>.Instance.TutorialCanvas.transform);
				RectTransform rt = Button.GetComponent<RectTransform>();
				rt.sizeDelta = Vector2.zero;
				rt.localPosition = Vector3.zero;
				rt.localScale = Vector3.one;
				Button.GetComponent<Button>()
					.OnClickAsObservable()
					.Where(_ => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape))
					.First()
				 	.Subscribe(_ =>{
						Singleton<CriSoundManager>.Instance.PlaySystemSE("TapSoundSE", CriSoundModel.buttonNameDic[SE_NAME.OK_SMALL]);
						Singleton<BackButtonManager>.Instance.SetEneble(false);
						Com.closeAnim.WaitBooleanEndEvent("AlertFlag", false,
							new UnityEngine.Events.UnityAction( () => {
								Singleton<BackButtonManager>.Instance.SetEneble(true);
								Singleton<BackButtonManager>.Instance.DeleteLastEvent();
								Destroy(Alert);
								Destroy(Button);
								Alert = null;
								if(endAction != null){
									endAction();
								}
							})
						);
				}).AddTo(Button);
				Singleton<BackButtonManager>.Instance.SetEvent (this, () => {
					Singleton<BackButtonManager>.Instance.SetEneble(false);
					Com.closeAnim.WaitBooleanEndEvent("AlertFlag", false,
						new UnityEngine.Events.UnityAction( () => {
							Singleton<BackButtonManager>.Instance.SetEneble(true);
							Destroy(Alert);
							Destroy(Button);
							Alert = null;
							if(endAction != null){
								endAction();
							}
						})
					);
				},SE_NAME.OK_SMALL);
			})
		);
	}

	/// <summary>
	/// Dims the screen and lays a copy of originObj over it at the same world position and
	/// rotation, with an arrow beside it. The overlay is stored in BlackWindow so that
	/// RESULT_MAGIA's alert can remove it.
	/// </summary>
	public void FocusDropMagia (GameObject originObj, Canvas canvas) {
		GameObject obj = InstanceBlackWindow();

		GameObject copyObj = (GameObject)Instantiate(originObj);
		copyObj.transform.SetParent(obj.transform);
		Singleton<GameUIManager>.Instance.InitRectTransform(copyObj, Vector3.one);
		copyObj.transform.position = originObj.transform.position;
		RectTransform copyRt = copyObj.GetComponent<RectTransform>();
		copyRt.rotation = originObj.GetComponent<RectTransform>().rotation;
		copyObj.layer = LayerMask.NameToLayer("AvdentureUI");

		GameObject arrow = InstanceArrow(1);
		arrow.transform.SetParent(obj.transform);
		Singleton<GameUIManager>.Instance.InitRectTransform(arrow, Vector3.one);
		arrow.transform.position = copyObj.transform.position;
		RectTransform arrowRt = arrow.GetComponent<RectTransform>();

		Vector2 originSize = originObj.GetComponent<RectTransform>().sizeDelta;

		// The arrow is moved by the original's width to the right and its height downward, then
		// rotated 225°. For a 100×100 icon it ends 100 right and 100 below the copy's centre.
		arrowRt.localPosition += new Vector3(originSize.x, -originSize.y, 0f);
		arrow.GetComponent<RectTransform>().localEulerAngles = new Vector3(0f, 0f, 225f);
		copyObj.layer = LayerMask.NameToLayer("AvdentureUI");
		// The overlay is reparented to the tutorial canvas only after its children are placed, and
		// InitRectTransform then runs on it again.
		obj.transform.SetParent(Singleton<TutorialController>.Instance.TutorialCanvas.transform);
		Singleton<GameUIManager>.Instance.InitRectTransform(obj, Vector3.one);
		obj.layer = LayerMask.NameToLayer("AvdentureUI");
	}

	/// <summary>
	/// The popup's positive button closes it through the PopupFlag animation and then destroys the
	/// popup and this controller. The back event is registered with the popup as its owner and no
	/// sound.
	/// </summary>
	void CreateResultMagiaPop () {
		GameObject Popup = (GameObject)Instantiate(TutorialMagiaWindowPre);
		Popup.transform.SetParent(Singleton<TutorialController>.Instance.TutorialCanvas.transform);
		Singleton<GameUIManager>.Instance.InitRectTransform(Popup, Vector3.one);
		Popup.layer = LayerMask.NameToLayer("AvdentureUI");
		PopupObjects PopupObject = Popup.GetComponent<PopupObjects>();
		PopupObject.positiveBtn
			.OnClickAsObservable()
			.Where(_ => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape))
			.First()
		 	.Subscribe(_ =>{
				Singleton<BackButtonManager>.Instance.SetEneble(false);
				PopupObject.closeAnim.WaitBooleanEndEvent("PopupFlag", false,
					new UnityEngine.Events.UnityAction( () => {
						Singleton<BackButtonManager>.Instance.SetEneble(true);
						Singleton<BackButtonManager>.Instance.DeleteLastEvent();
						Destroy(Popup);
						Destroy(gameObject);
					})
				);
			});
		Singleton<BackButtonManager>.Instance.SetEvent(PopupObject, () => {
			Singleton<BackButtonManager>.Instance.SetEneble(false);
			PopupObject.closeAnim.WaitBooleanEndEvent("PopupFlag", false,
				new UnityEngine.Events.UnityAction( () => {
					Singleton<BackButtonManager>.Instance.SetEneble(true);
					Destroy(Popup);
					Destroy(gameObject);
				})
			);
		}, null);

		// The icon is loaded after the handlers are set, so the popup can be dismissed before the
		// image arrives.
		Popup.GetComponent<GetRawImageIcon>().LoadImageIcon("/Image/QuestTips/tq0007_tex", LoadingController.LOAD_UI_SIZE.L128x128);
	}













	/// <summary>
	/// Used by CtrlAlert and CtrlAlertDontDestroy. The alert goes under PopupRoot; RESULT_MAGIA
	/// uses its own canvas version.
	/// </summary>
	GameObject InstanceAlert () {
		GameObject Alert = (GameObject)Instantiate(TutorialAlertPre);
		Alert.transform.SetParent(PopupRoot.transform);
		Singleton<GameUIManager>.Instance.InitRectTransform(Alert, Vector3.one);
		return Alert;
	}

	GameObject InstanceWindow () {
		GameObject Window = (GameObject)Instantiate(TutorialWindowPre);
		Window.transform.SetParent(PopupRoot.transform);
		Singleton<GameUIManager>.Instance.InitRectTransform(Window, Vector3.one);
		return Window;
	}

	GameObject InstanceWindow2 () {
		GameObject Window = (GameObject)Instantiate(TutorialWindow2Pre);
		Window.transform.SetParent(PopupRoot.transform);
		Singleton<GameUIManager>.Instance.InitRectTransform(Window, Vector3.one);
		return Window;
	}

	/// <summary>
	/// The arrow is not parented. Each caller parents it, then resets its scale and position,
	/// because SetParent keeps world values. id goes into the animator's TutorialArrowFlag integer;
	/// the code here uses 1, 2 and 3.
	/// </summary>
	public GameObject InstanceArrow (int id) {
		GameObject Obj = (GameObject)Instantiate(TutorialArrowPre);
		Obj.GetComponent<Animator>().SetInteger("TutorialArrowFlag", id);
		return Obj;
	}

	/// <summary>
	/// The button is parented to this controller, so destroying this controller removes any button
	/// still alive. With sizeDelta zero, the rect equals its anchor area, so the prefab's anchors
	/// decide how much of the screen it covers.
	/// </summary>
	GameObject InstanceButton () {
		GameObject Button = (GameObject)Instantiate(TutorialGuideButtonPre);
		Button.transform.SetParent(this.transform);
		RectTransform rt = Button.GetComponent<RectTransform>();
		rt.sizeDelta = Vector2.zero;
		rt.localPosition = Vector3.zero;
		rt.localScale = Vector3.one;
		return Button;
	}

	/// <summary>
	/// Every overlay made here replaces the previous one in BlackWindow.
	/// </summary>
	GameObject InstanceBlackWindow () {
		GameObject Window = (GameObject)Instantiate(TutorialBlackWindowPre);
		Window.transform.SetParent(PopupRoot.transform);
		Singleton<GameUIManager>.Instance.InitRectTransform(Window, Vector3.one);
		BlackWindow = Window;
		return Window;
	}

	/// <summary>
	/// Safe to call when no overlay is tracked; the field is cleared so a second call does nothing.
	/// </summary>
	void DestroyBlackWindow () {
		if(BlackWindow == null){
			return;
		}
		Destroy(BlackWindow);
		BlackWindow = null;
	}

	/// <summary>
	/// The back button is disabled while the open animation runs (AlertFlag true), and the tap
	/// button appears only once that animation ends. A tap or back press then disables back again,
	/// plays the close animation, and finally destroys the alert and button and runs endAction,
	/// which may be null.
	/// </summary>
	public void CtrlAlert (string detail, Action endAction) {
		GameObject Alert = InstanceAlert();
		PopupObjects Com = Alert.GetComponent<PopupObjects>();
		Com.detailText.text = detail;
		Singleton<BackButtonManager>.Instance.SetEneble(false);
		Com.closeAnim.WaitBooleanEndEvent("AlertFlag", true,
			new UnityEngine.Events.UnityAction( () => {
				Singleton<BackButtonManager>.Instance.SetEneble(true);
				GameObject Button = InstanceButton();
				Button.GetComponent<Button>()
					.OnClickAsObservable()
					.Where(_ => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape))
					.First()
				 	.Subscribe(_ => {
						Singleton<CriSoundManager>.Instance.PlaySystemSE("TapSoundSE", CriSoundModel.buttonNameDic[SE_NAME.OK_SMALL]);
						Singleton<BackButtonManager>.Instance.SetEneble(false);
						Com.closeAnim.WaitBooleanEndEvent("AlertFlag", false,
							new UnityEngine.Events.UnityAction( () => {
								Singleton<BackButtonManager>.Instance.SetEneble(true);
								Singleton<BackButtonManager>.Instance.DeleteLastEvent();
								Destroy(Alert);
								Destroy(Button);
								Alert = null;
								if(endAction != null){
									endAction();
								}
							})
						);
					}).AddTo(Button);
				Singleton<BackButtonManager>.Instance.SetEvent (this, () => {
					Singleton<BackButtonManager>.Instance.SetEneble(false);
					Com.closeAnim.WaitBooleanEndEvent("AlertFlag", false,
						new UnityEngine.Events.UnityAction( () => {
							Singleton<BackButtonManager>.Instance.SetEneble(true);
							Destroy(Alert);
							Destroy(Button);
							Alert = null;
							if(endAction != null){
								endAction();
							}
						})
					);
				},SE_NAME.OK_SMALL);
			})
		);
	}

	/// <summary>
	/// Unlike CtrlAlert, no animation is awaited: the first tap or back press destroys the window
	/// and button at once and then runs endAction. The returned window is already destroyed after
	/// that first input.
	/// </summary>
	public GameObject CtrlGuideWindow (string title, string detail, Vector3 pos, Action endAction) {
		GameObject Window = (GameObject)Instantiate(TutorialWindowPre);
		Window.transform.SetParent(PopupRoot.transform);
		Singleton<GameUIManager>.Instance.InitRectTransform(Window, Vector3.one);
		PopupObjects Com = Window.GetComponent<PopupObjects>();
		Com.titleText.text = title;
		Com.detailText.text = detail;
		Com.positiveBtn.transform.localPosition = pos;
		GameObject Button = InstanceButton();
		Button.GetComponent<Button>()
			.OnClickAsObservable()
			.Where(_ => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape))
			.First()
		 	.Subscribe(_ =>{
				Singleton<CriSoundManager>.Instance.PlaySystemSE("TapSoundSE", CriSoundModel.buttonNameDic[SE_NAME.OK_SMALL]);
				Singleton<BackButtonManager>.Instance.DeleteLastEvent();
				Destroy(Button);
				Destroy(Window);
				if(endAction != null){
					endAction();
				}
			}).AddTo(Button);
		Singleton<BackButtonManager>.Instance.SetEvent (this, () => {
			Destroy(Button);
			Destroy(Window);
			if(endAction != null){
				endAction();
			}
		},SE_NAME.OK_SMALL);
		return Window;
	}

	/// <summary>
	/// Holds the back button off for 0.3 seconds before wiring the same tap and back handlers as
	/// CtrlGuideWindow. It has to be run with StartCoroutine to take effect.
	/// </summary>
	IEnumerator WaitGuideButton (GameObject popup, GameObject button, Action endAction) {
		Singleton<BackButtonManager>.Instance.SetEneble(false);
		yield return new WaitForSeconds(0.3f);
		Singleton<BackButtonManager>.Instance.SetEneble(true);
		button.GetComponent<Button>()
			.OnClickAsObservable()
			.Where(_ => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape))
			.First()
			.Subscribe(_ => {
				Singleton<CriSoundManager>.Instance.PlaySystemSE("TapSoundSE", CriSoundModel.buttonNameDic[SE_NAME.OK_SMALL]);
				Singleton<BackButtonManager>.Instance.DeleteLastEvent();
				Destroy(button);
				Destroy(popup);
				if(endAction != null){
					endAction();
				}
			}).AddTo(button);
		Singleton<BackButtonManager>.Instance.SetEvent (this, () => {
			Destroy(button);
			Destroy(popup);
			if(endAction != null){
				endAction();
			}
		},SE_NAME.OK_SMALL);
	}

	/// <summary>
	/// Same sequence as CtrlAlert, except the alert object is never destroyed; only the button is.
	/// Setting Alert to null clears the captured local, while the alert stays under PopupRoot.
	/// </summary>
	public void CtrlAlertDontDestroy (string detail, Action endAction) {
		GameObject Alert = InstanceAlert();
		PopupObjects Com = Alert.GetComponent<PopupObjects>();
		Com.detailText.text = detail;
		Singleton<BackButtonManager>.Instance.SetEneble(false);
		Com.closeAnim.WaitBooleanEndEvent("AlertFlag", true,
			new UnityEngine.Events.UnityAction( () => {
				Singleton<BackButtonManager>.Instance.SetEneble(true);
				GameObject Button = InstanceButton();
				Button.GetComponent<Button>()
					.OnClickAsObservable()
					.Where(_ => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape))
					.First()
				 	.Subscribe(_ => {
						Singleton<CriSoundManager>.Instance.PlaySystemSE("TapSoundSE", CriSoundModel.buttonNameDic[SE_NAME.OK_SMALL]);
						Singleton<BackButtonManager>.Instance.SetEneble(false);
						Com.closeAnim.WaitBooleanEndEvent("AlertFlag", false,
							new UnityEngine.Events.UnityAction( () => {
								Singleton<BackButtonManager>.Instance.SetEneble(true);
								Singleton<BackButtonManager>.Instance.DeleteLastEvent();
								Destroy(Button);
								Alert = null;
								if(endAction != null){
									endAction();
								}
							})
						);
					}).AddTo(Button);
				Singleton<BackButtonManager>.Instance.SetEvent (this, () => {
					Singleton<BackButtonManager>.Instance.SetEneble(false);
					Com.closeAnim.WaitBooleanEndEvent("AlertFlag", false,
						new UnityEngine.Events.UnityAction( () => {
							Singleton<BackButtonManager>.Instance.SetEneble(true);
							Destroy(Button);
							Alert = null;
							if(endAction != null){
								endAction();
							}
						})
					);
				},SE_NAME.OK_SMALL);
			})
		);
	}

	/// <summary>
	/// Returns true when the guide window may close; false keeps it waiting for another tap or back
	/// press.
	/// </summary>
	public delegate bool myDelegate();

	/// <summary>
	/// The button has no First(), so each tap calls endAction again. The button and the back event
	/// are removed only when endAction returns true. With a null endAction, taps only play the
	/// sound. The window itself is never destroyed here and is returned to the caller.
	/// </summary>
	public GameObject CtrlGuideWindowDontDestroy (string title, string detail, Vector3 pos, myDelegate endAction) {
		GameObject Window = (GameObject)Instantiate(TutorialWindowPre);
		Window.transform.SetParent(PopupRoot.transform);
		Singleton<GameUIManager>.Instance.InitRectTransform(Window, Vector3.one);
		PopupObjects Com = Window.GetComponent<PopupObjects>();
		Com.titleText.text = title;
		Com.detailText.text = detail;
		Com.positiveBtn.transform.localPosition = pos;
		GameObject Button = InstanceButton();
		Button.GetComponent<Button>()
			.OnClickAsObservable()
			.Where(_ => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape))
			.Subscribe(_ => {
				Singleton<CriSoundManager>.Instance.PlaySystemSE("TapSoundSE", CriSoundModel.buttonNameDic[SE_NAME.OK_SMALL]);
				if(endAction != null){
					if(endAction()){
						Singleton<BackButtonManager>.Instance.DeleteLastEvent();
						Destroy(Button);
					}
				}
			}).AddTo(Button);
		Singleton<BackButtonManager>.Instance.SetEvent (this, () => {
			BackButtonEvent(Button, endAction);
		},SE_NAME.OK_SMALL);
		return Window;
	}

	/// <summary>
	/// On false it registers itself again as the back event, so the next back press asks endAction
	/// once more. On true only the button is destroyed.
	/// </summary>
	void BackButtonEvent (GameObject button, myDelegate endAction) {
		if(endAction != null){
			if(endAction()){
				Destroy(button);
			}else{
				Singleton<BackButtonManager>.Instance.SetEvent (this, () => {
					BackButtonEvent(button, endAction);
				},SE_NAME.OK_SMALL);
			}
		}
	}

	void SetMultiProd () {
		StartCoroutine(SetMultiProdCoroutine());
	}

	/// <summary>
	/// Both controllers' cleanup happens inside this coroutine. This object is destroyed only after
	/// MultiProdAction finishes, because destroying it earlier would stop the coroutine running on
	/// it.
	/// </summary>
	IEnumerator SetMultiProdCoroutine () {
		Destroy(Singleton<TutorialController>.Instance.gameObject);
		Singleton<BackButtonManager>.Instance.ButtonListClear();
		yield return StartCoroutine(SingletonMonoBehaviour<FooderController>.Instance.MultiProdAction());

		Destroy(gameObject);
	}

	/// <summary>
	/// Posts the completion flag for the given guide, then restores input before calling endAction.
	/// FRIEND_CHAT and any type not tested below use the default endpoint.
	/// </summary>
	IEnumerator GuideEndConnect (GuideType type, Action endAction) {
		string Path = Singleton<GameDataManager>.Instance.GetServerProgramPath() + "api/user/tutorial_chat/set";
		if(type == GuideType.MULTI){
			Path = Singleton<GameDataManager>.Instance.GetServerProgramPath() + "api/user/tutorial_multi/set";
		}else if(type == GuideType.UNIT){
			Path = Singleton<GameDataManager>.Instance.GetServerProgramPath() + "api/user/tutorial_unit/set";
		}else if(type == GuideType.UNIT_DETAIL){
			Path = Singleton<GameDataManager>.Instance.GetServerProgramPath() + "api/user/tutorial_unit_detail/set";
		}
		// The only parameter sent is val=1.
		var paramSeed = new Dictionary<string, string>();
		paramSeed.Add("val", "1");

		Singleton<GameUIManager>.Instance.ctrlLoading.MakeSmallLoadingWindow(LoadingController.LoadType.Connect);
		// The loop yields one frame at a time until IsDone. Only IsDone is read before the using
		// block disposes the request.
		using (var www = Singleton<NetworkManager>.Instance.Download(Path, paramSeed, true, true, null, true)) {
			while (!www.IsDone) {
				yield return null;
			}
		}
		// For MULTI only, FoxPlugin.sendLtvWithParameter is called with fixed arguments after the
		// request.
		if(type == GuideType.MULTI){
			FoxPlugin.sendLtvWithParameter(7650, 7645, string.Empty, string.Empty);
		}
		Singleton<GameUIManager>.Instance.ctrlLoading.DestroyLoadingWindow();

		// yield return 0 waits one frame per check, so the chain pauses until an EventSystem
		// exists before enabling it.
		EventSystem es = EventSystem.current;
		while(es == null){
			yield return 0;
			es = EventSystem.current;
		}
		Singleton<GameSceneManager>.Instance.SetEventSystemEneble(true);
		// One more frame passes between enabling the event system and making the global menu
		// buttons interactable, and endAction runs last.
		yield return 0;
		SingletonMonoBehaviour<GlobalMenuController>.Instance.SetButtonInteractable(true);
		if(endAction != null){
			endAction();
		}
	}
}
