/*
 * Fills a unit detail screen from the data in CtrlDetail.CtrlData: name, stats, rarity stars, job
 * and element icons, experience gauge, ability buttons, equipment icons, equipment bonuses and a
 * 3D model loaded under a separate root object. Init shows a unit that has user data, and
 * InitNoOwnUnit shows one known only from master data; both wire the buttons first and start the
 * model load last. Most buttons start a coroutine that plays a scene animation through
 * SetSceneAnimation, spawns a sub-screen through CtrlDetail.CtrlInstance and disables the
 * BackButtonManager while the transition runs. Popups register a close action with
 * BackButtonManager, so the device back key and the on-screen buttons close them the same way.
 * InitFromBreakLimit refreshes the level-dependent parts after a limit break, and OnDestroy
 * removes the model root.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System;
using System.Collections;
using System.Collections.Generic;
using UniRx;
using Battle;

/// <summary>
/// Fields are assigned in the Inspector; the code null-checks only some of them before use:
/// UnitModelParent, GachaDetailAnim, AccessoryView01/02 and the entries of the weapon icon arrays.
/// </summary>
public class OtherUnitDetailMainController : MonoBehaviour {

	//UI情報コントローラー
	public OtherUnitDetailController CtrlDetail;

	//ボタン
	public Button ImageZoomButton;
	public Button BackStoryButton;
	public Button VoiceButton;
	public Button AccessoryButton01;
	public Button AccessoryButton02;
	public Button WeaponButton01;
	public Button WeaponButton02;
	public Button SkillButton;
	public Button LvUpButton;
	public Button LimitOverButton;
	public Button AbilityButton01;
	public Button AbilityButton02;
	public Button AbilityButton03;
	public Button AbilityButton04;
	public Button ChangeUnitButton;
	public Button RemoveUnitButton;
	public Button AddUnitButton;
	public Button EquipButton;
	public Button ActiveStatusListButton;
	public Button SkinButton;
	/// <summary>
	/// Uses its own OnClick event rather than a Button; clicking plays a tap sound and opens the
	/// stack ability list.
	/// </summary>
	public LimitingDistanceClick StackAbility;

	/// <summary>
	/// The toggle's new value is never read; any change opens one of three confirmation popups,
	/// chosen by comparing the user's current favorite unit id with this unit.
	/// </summary>
	public Toggle FavoriteUnitToggle;

	//テキスト
	public Text UnitNameText;
	public Text UnitLvText;
	public Text UnitMaxLvText;
	public Text HpValueText;
	/// <summary>
	/// Shows the equipment bonus as the computed parameter minus the unit's own value, e.g. 1200
	/// total HP against 1000 base shows 200; the Atk and Agi bonus texts work the same way.
	/// </summary>
	public Text HpAcceText;
	public Text AtkValueText;
	public Text AtkAcceText;
	public Text AgiValueText;
	public Text AgiAcceText;
	public Text PropertyText01;
	public Text PropertyText02;
	public Text PropertyText03;
	/// <summary>
	/// Experience still needed to reach the next level, or "0" once the unit is at its max level.
	/// </summary>
	public Text ExpValueText;
	public Text AbilityText01;
	public Text AbilityText02;
	public Text AbilityText03;
	public Text AbilityText04;
	/// <summary>
	/// Shows the number of skills that can be upgraded right now, as counted by
	/// SetSkillUpGradeBaloon.
	/// </summary>
	public Text InfoBaloonText;
	public Text CvText;
	/// <summary>
	/// Total point value from ComprehensiveExtensions.GetPoint over the unit and all its equipment
	/// arrays.
	/// </summary>
	public Text SynthesisValueText;
	/// <summary>
	/// Written only for a normal awakening; a super awakening shows AwakeIcon02 without a number.
	/// </summary>
	public Text AwakeLvText;

	//画像
	public RawImage UnitImage;
	public Image JobIcon;
	public Image JobNameImage;
	/// <summary>
	/// Its sprite comes straight from the Element list indexed by UnitData.use_element, so the list
	/// needs an entry for every element value a unit can have.
	/// </summary>
	public Image ElementTypeIconImage;

	//場合分け用
	public GameObject[] Rarity = new GameObject[4];
	/// <summary>
	/// Indexed by accessory slot, so entry 0 shows AccessoryData[0] and entry 1 shows
	/// AccessoryData[1].
	/// </summary>
	public UIAssetLoadController[] EquipIcon = new UIAssetLoadController[2];
	/// <summary>
	/// SetEquipItemData loops over the length of MainWeaponData and indexes this array with the
	/// same counter, so the data array must not be longer than this one; SubWeaponIcon follows the
	/// same rule with SubWeaponData.
	/// </summary>
	public WeaponIconController[] MainWeaponIcon = new WeaponIconController[1];
	public WeaponIconController[] SubWeaponIcon = new WeaponIconController[2];
	/// <summary>
	/// Lock overlays for the four ability slots; this class only ever hides them, when the matching
	/// ability has been reached by an owned unit.
	/// </summary>
	public GameObject AbilityLock01;
	public GameObject AbilityLock02;
	public GameObject AbilityLock03;
	public GameObject AbilityLock04;
	public GameObject MultiButton;
	/// <summary>
	/// Shown at max level when no further limit break is possible; LimitOverButton is shown in its
	/// place while breaks remain.
	/// </summary>
	public GameObject LvMaxBase;
	/// <summary>
	/// Speech balloon over the skill button; SetSkillUpGradeBaloon shows it only when at least one
	/// skill can be upgraded.
	/// </summary>
	public GameObject InfoBaloon;
	/// <summary>
	/// Favorite marker, recomputed after the favorite request finishes so it matches the user data.
	/// </summary>
	public GameObject FavoriteImage;
	/// <summary>
	/// Activated together with hiding UserUnitObject when the screen is opened from chat.
	/// </summary>
	public GameObject MultiUnitObject;
	public GameObject UserUnitObject;
	/// <summary>
	/// Position source for LateUpdate; InstanceUnitModelCoroutine keeps the loaded model in a local
	/// variable of the same name, not in this field.
	/// </summary>
	public GameObject UnitModel;
	/// <summary>
	/// Root created by InstanceUnitModelCoroutine for the loaded model; it is not parented under
	/// this object, so DestroyModel has to remove it on its own.
	/// </summary>
	public GameObject UnitModelParent;
	/// <summary>
	/// Shown instead of the balloon when CtrlData.isSkillMax reports every skill at its maximum.
	/// </summary>
	public GameObject CompleteObject;
	/// <summary>
	/// Shadow prefab cloned under the model's "shadow" child after the model has loaded.
	/// </summary>
	public GameObject UnitShadowPre;
	/// <summary>
	/// Parent of the stack icons; SetGimmickBrakeIcon clears and refills it on every call.
	/// </summary>
	public GameObject StackContent;
	/// <summary>
	/// AwakeIcon01 is the numbered normal-awakening icon and AwakeIcon02 the super-awakening icon;
	/// SetText shows at most one of them.
	/// </summary>
	public GameObject AwakeIcon01;
	public GameObject AwakeIcon02;

	//その他変数
	private float AnimTime = 0.3f;

	//ゲージ
	public Slider ExpGauge;

	//武器名
	public AccessoryViewV2 AccessoryView01;
	/// <summary>
	/// Accessory views are filled only by SetAccessory, and only for another user's unit opened
	/// from chat.
	/// </summary>
	public AccessoryViewV2 AccessoryView02;
	/// <summary>
	/// Prefab cloned by SetNotOwnUnitDetail to hold the buttons of the gacha detail layout.
	/// </summary>
	public GameObject GachaDetailButton;
	/// <summary>
	/// May be null; SetSceneAnimation drives it in step with SceneAnim only when it is set.
	/// </summary>
	public Animator GachaDetailAnim;
	/// <summary>
	/// Its integer parameter DetailSceneFlag selects the screen transition; this class sets the
	/// values 2, 3, 5 and 6.
	/// </summary>
	public Animator SceneAnim;

	//属性
	public List<Sprite> Element = new List<Sprite>();
	
	//覚醒画像
	public Sprite AwakeningAbility;

	/// <summary>
	/// The model root lives outside this object's hierarchy, so it is destroyed here or it would
	/// stay in the scene after the screen is gone.
	/// </summary>
	void OnDestroy() {
		DestroyModel();
	}

	//UnitParentの座標を常にUnitNodeObjと同じにする
	void LateUpdate() {
		// The root exists only once a model load has started, and DestroyModel clears it, so
		// nothing is moved before or after that.
		if (UnitModelParent != null) {
			// LateUpdate runs after every Update of the frame, so the copied position includes any
			// movement made during that frame.
			UnitModelParent.transform.position = UnitModel.transform.position;
		}
	}

	//共通情報のセット
	public void Init() {
		// SetButton runs first so the back action and the button handlers are in place before
		// anything else; the later setters fill the display.
		SetButton();
		SetText();
		// The portrait finishes loading frames later as a coroutine, while the other setters
		// complete before Init returns.
		StartCoroutine(SetRawImage());
		SetImage();
		SetOtherData();
		SetAccessoryStatus();
		SetAccessory();
		SetEquipItemData();
		// Only starts the model coroutine, so the model appears some frames after Init has
		// returned.
		InstanceUnitModel();
	}

	//未所持ユニット用
	public void InitNoOwnUnit() {
		// Same order as Init, but the text, gauge and bonus setters read master values from
		// UnitData instead of the user's unit data.
		SetButton();
		SetTextNotOwnUnit();
		StartCoroutine(SetRawImage());
		SetImage();
		// Shows the rarity stars and an empty gauge; the favorite marker is matched by master unit
		// id because a unit that is not owned has no user unit id of its own.
		SetOtherDataNotOwnUnit();
		SetAccessoryStatusNotOwnUnit();
		// SetAccessory and SetEquipItemData return at once unless IsChat, so for a unit that is
		// not owned they normally do nothing.
		SetAccessory();
		SetEquipItemData();
		InstanceUnitModel();
	}

	//各ボタンのセット
	private void SetButton() {

		//戻るボタンにイベントをセット
		CtrlDetail.CtrlData.BackButtonAction = CtrlDetail.SetBackButton;

		//確認画面呼び出しのイベント
		ImageZoomButton.OnClickAsObservable()
			.Where(_ => Input.touchCount < 2)
			.Where(_ => !Input.GetKey (KeyCode.Escape))
			.First()
			.Repeat()
			.Subscribe(_ => {
				// Every handler here filters clicks with two or more touches or while Escape is
				// held; First followed by Repeat takes one click and resubscribes, so each
				// accepted click runs the handler once.
				CtrlDetail.CtrlInstance.InstanceSightUnit();
				// The viewer's destroy call becomes the current back-key event, so the device back
				// key closes it.
				Singleton<BackButtonManager>.Instance.SetEvent(this, CtrlDetail.CtrlInstance.DestroySightUnit);
				SightUnitObjectsV2 CtrlInScene = CtrlDetail.CtrlObject.SightUnit.GetComponent<SightUnitObjectsV2>();
				CtrlInScene.SetOtherInit();
				// The skin id is passed so the viewer shows the same skin as the detail screen.
				CtrlInScene.SetImage(CtrlDetail.CtrlData.UnitData.id, CtrlDetail.CtrlData.Data.skin_id);
				// The viewer's own back button only presses the shared back key, so both ways of
				// closing go through the event registered above.
				CtrlInScene.BackButton.OnClickAsObservable()
					.Subscribe(x=>
						Singleton<BackButtonManager>.Instance.PushBackButton()
				);
			});

		//確認画面呼び出しのイベント
		BackStoryButton.OnClickAsObservable()
			.Where(_ => Input.touchCount < 2)
			.Where(_ => !Input.GetKey (KeyCode.Escape))
			.First()
			.Repeat()
			.Subscribe(_ => {
				// Spawns the back story screen before its controller is fetched from
				// CtrlDetail.CtrlObject.BackStory below.
				CtrlDetail.CtrlInstance.InstanceBackStory();
				// While the story is open, BackButtonAction closes it and then puts back the
				// default action, so a second back press leaves the detail screen as usual.
				CtrlDetail.CtrlData.BackButtonAction = ()=>{
					CtrlDetail.CtrlInstance.DestroyBackStory();
					CtrlDetail.CtrlData.BackButtonAction = CtrlDetail.SetBackButton;
				};
				// The back key runs whatever BackButtonAction is current and then resets it to the
				// default.
				Singleton<BackButtonManager>.Instance.SetEvent(this, () =>{
					CtrlDetail.CtrlData.BackButtonAction();
					CtrlDetail.CtrlData.BackButtonAction = CtrlDetail.SetBackButton;
				});
				BackStoryControllerV2 CtrlInScene = CtrlDetail.CtrlObject.BackStory.GetComponent<BackStoryControllerV2>();
				// The story is chosen by master unit id, not by the user's unit data.
				CtrlInScene.SetBackStory(CtrlDetail.CtrlData.UnitData.id);

				CtrlInScene.BackButton.OnClickAsObservable()
					.Subscribe(x=>
						Singleton<BackButtonManager>.Instance.PushBackButton()
				);
			});

		//音声品質のイベント呼び出し
		VoiceButton.OnClickAsObservable()
			.Where(_ => Input.touchCount < 2)
			.Where(_ => !Input.GetKey (KeyCode.Escape))
			.First()
			.Repeat()
			.Subscribe(_ => {
				// The coroutine is started by name, so the string must match the method name;
				// renaming the method is not caught by the compiler.
				StartCoroutine("VoiceButtotnCoroutine");
			});
		// Only the player's own units can open the voice list.
		VoiceButton.interactable = CtrlDetail.CtrlData.IsMyUnit;
		// When voice loading is off, the button is greyed and its transition turned off, but it
		// stays clickable so VoiceButtotnCoroutine can show the voice-off popup.
		if (!Singleton<CriSoundManager>.Instance.GetIsLoadVoice()) {
			VoiceButton.transition = Selectable.Transition.None;
			VoiceButton.animator.enabled = false;
			VoiceButton.image.color = Color.gray;
		}

		//装備品ロングタッチのイベント呼び出し
		AccessoryButton01.GetComponent<EventTrigger>().triggers[0].callback.AsObservable().Subscribe(_ =>
			DownNoMyunitAccessoryData(1)
		);
		// Uses the first entry of the button's EventTrigger, whatever event type it has in the
		// Inspector; slot 2 maps to AccessoryData[1] inside DownNoMyunitAccessoryData.
		AccessoryButton02.GetComponent<EventTrigger>().triggers[0].callback.AsObservable().Subscribe(_ =>
			DownNoMyunitAccessoryData(2)
		);

		//武器ロングタッチのイベント呼び出し
		WeaponButton01.OnClickAsObservable()
			.Where(_ => Input.touchCount < 2)
			.Where(_ => !Input.GetKey (KeyCode.Escape))
			.First()
			.Repeat()
			.Subscribe(_ => {
				// Slot 1 with isMain true reads MainWeaponData[0].
				DownNoMyunitWeaponData(1, true);
			});
		WeaponButton02.OnClickAsObservable()
			.Where(_ => Input.touchCount < 2)
			.Where(_ => !Input.GetKey (KeyCode.Escape))
			.First()
			.Repeat()
			.Subscribe(_ => {
				// Slot 1 with isMain false reads SubWeaponData[0] and opens the popup in
				// sub-weapon mode.
				DownNoMyunitWeaponData(1, false);
			});

		//スキル強化呼び出し
		SkillButton.OnClickAsObservable()
			.Where(_ => Input.touchCount < 2)
			.Where(_ => !Input.GetKey (KeyCode.Escape))
			.First()
			.Repeat()
			.Subscribe(_ => {
				// Opens the skill upgrade screen through SkillButtotnCoroutine.
				StartCoroutine("SkillButtotnCoroutine");
			});

		//ユニットLV上げイベント呼び出し
		LvUpButton.OnClickAsObservable()
			.Where(_ => Input.touchCount < 2)
			.Where(_ => !Input.GetKey (KeyCode.Escape))
			.First()
			.Repeat()
			.Subscribe(_ => {
				// Opens the level-up screen through LvUpButtotnCoroutine.
				StartCoroutine("LvUpButtotnCoroutine");
			});

		//限界突破イベント呼び出し
		LimitOverButton.OnClickAsObservable()
			.Where(_ => Input.touchCount < 2)
			.Where(_ => !Input.GetKey (KeyCode.Escape))
			.First()
			.Repeat()
			.Subscribe(_ => {

				// In multiplay, the click is ignored whenever the lobby's CheckPlayerReady returns
				// true.
				if(CtrlDetail.CtrlData.IsMulti)
				{
					LobbyString lobby_string = new LobbyString();
					if(lobby_string.CheckPlayerReady())
						return;
				}

				// The screen is spawned first and its singleton is then given the type and unit
				// data; Init runs last, so it sees both values.
				CtrlDetail.CtrlInstance.InstanceBreakLimit();
				Singleton<BreakLimitControllerV2>.Instance.Type = BreakLimitControllerV2.LimitBreakType.UNIT_DETAIL;
				Singleton<BreakLimitControllerV2>.Instance.UnitData = CtrlDetail.CtrlData.Data;
				Singleton<BreakLimitControllerV2>.Instance.Init();
			});

		//レベルマックスであればレベルアップボタンは操作を禁止、レベルマックスから限界突破可能であれば限界突破ボタン表示
		if (CtrlDetail.CtrlData.isNotOwnUnit) {
			// A unit that is not owned can never be levelled from here.
			LvUpButton.interactable = false;
		} else if (CtrlDetail.CtrlData.Data.level >= CtrlDetail.CtrlData.Data.max_lv) {
			LvUpButton.interactable = false;
			// At max level the rarity's limit_break_value is compared with the breaks already
			// done: with 4 allowed and 4 done, LvMaxBase is shown; with 3 done, the limit break
			// button is offered instead. Both appear only for the player's own unit.
			if( CacheManager.RarityMasterData[CtrlDetail.CtrlData.UnitData.rarity.ToString()].limit_break_value <= CtrlDetail.CtrlData.Data.limit_over_num  ) {
				LvMaxBase.SetActive(CtrlDetail.CtrlData.IsMyUnit);
			} else {
				LimitOverButton.gameObject.SetActive(CtrlDetail.CtrlData.IsMyUnit);
			}
		} else {
			// Below max level, levelling is allowed only for the player's own unit.
			LvUpButton.interactable = CtrlDetail.CtrlData.IsMyUnit;
		}

		//アビリティボタン用出し分け&呼び出しイベント
		int UnlockId;
		// Slots with ability id 0 are hidden. The popup strings are read now and captured by the
		// click handler, so they stay as they are until SetButton runs again.
		if (CtrlDetail.CtrlData.UnitData.ability01 != 0) {
			// GetUnitUnlockId returns an unlock lv, which is then used as the key into the
			// rarity's unlock table; a result of 0 (no match) looks up the key "0".
			UnlockId  = GetUnitUnlockId(1);
			UnitUnlockDataModel unit_unlock_dm = CacheManager.UnitUnlockMasterData[CtrlDetail.CtrlData.UnitData.rarity.ToString()][UnlockId.ToString()];
			string popUp_Detail = CacheManager.AbilityMasterData[CtrlDetail.CtrlData.UnitData.ability01.ToString()].comment;
			string popUp_title = CacheManager.AbilityMasterData[CtrlDetail.CtrlData.UnitData.ability01.ToString()].name;
			string popUp_lv = unit_unlock_dm.lv.ToString();
			// Starts as the unlocked label and is changed to the locked label in the else branch.
			string popUp_state = "開放済み";
			// The name is shown only for an owned unit at or above the unlock level; e.g. unlock
			// lv 30 with unit level 29 keeps the lock and empty text.
			if (!CtrlDetail.CtrlData.isNotOwnUnit && CtrlDetail.CtrlData.Data.level >= unit_unlock_dm.lv) {
				AbilityLock01.SetActive(false);
				AbilityText01.gameObject.SetActive(true);
				AbilityText01.text = CacheManager.AbilityMasterData[CtrlDetail.CtrlData.UnitData.ability01.ToString()].name;
				// Three nested checks: the unit has awakening data, there is an entry for its
				// current awake value, and that entry's ability01 is non-zero; only then does the
				// awakened ability replace name, description and title.
				if(CacheManager.UnitAwakeningMasterData.ContainsKey(CtrlDetail.CtrlData.UnitData.id.ToString()))
					if(CacheManager.UnitAwakeningMasterData[CtrlDetail.CtrlData.UnitData.id.ToString()].ContainsKey(CtrlDetail.CtrlData.Data.awake.ToString()))
						if(CacheManager.UnitAwakeningMasterData[CtrlDetail.CtrlData.UnitData.id.ToString()][CtrlDetail.CtrlData.Data.awake.ToString()].ability01 != 0)
						{
							AbilityText01.text = CacheManager.AbilityMasterData[CacheManager.UnitAwakeningMasterData[CtrlDetail.CtrlData.UnitData.id.ToString()][CtrlDetail.CtrlData.Data.awake.ToString()].ability01.ToString()].name;
							popUp_Detail = CacheManager.AbilityMasterData[CacheManager.UnitAwakeningMasterData[CtrlDetail.CtrlData.UnitData.id.ToString()][CtrlDetail.CtrlData.Data.awake.ToString()].ability01.ToString()].comment;
							popUp_title = CacheManager.AbilityMasterData[CacheManager.UnitAwakeningMasterData[CtrlDetail.CtrlData.UnitData.id.ToString()][CtrlDetail.CtrlData.Data.awake.ToString()].ability01.ToString()].name;
							// The awakening sprite marks the button whose ability was replaced.
							AbilityButton01.GetComponent<Image>().sprite = AwakeningAbility;
						}
			} else {
				// A locked or unowned slot shows no name, but the popup still gives the ability's
				// title, description and unlock level.
				AbilityText01.text = string.Empty;
				popUp_state = "未開放";
			}
			AbilityButton01.gameObject.SetActive(true);
			// Click opens the ability popup with the strings captured above.
			AbilityButton01.OnClickAsObservable()
				.Where(_ => Input.touchCount < 2)
				.Where(_ => !Input.GetKey (KeyCode.Escape))
				.First()
				.Repeat()
				.Subscribe(_ => {
					SetAbilityPopup(popUp_title, popUp_Detail, popUp_lv, popUp_state);
				});
		} else {
			AbilityButton01.gameObject.SetActive(false);
		}

		//アビリティボタン用出し分け&呼び出しイベント
		if (CtrlDetail.CtrlData.UnitData.ability02 != 0) {
			// Same steps as slot 1, using ability02 and AbilityButton02.
			UnlockId  = GetUnitUnlockId(2);
			UnitUnlockDataModel unit_unlock_dm = CacheManager.UnitUnlockMasterData[CtrlDetail.CtrlData.UnitData.rarity.ToString()][UnlockId.ToString()];
			string popUp_Detail = CacheManager.AbilityMasterData[CtrlDetail.CtrlData.UnitData.ability02.ToString()].comment;
			string popUp_title = CacheManager.AbilityMasterData[CtrlDetail.CtrlData.UnitData.ability02.ToString()].name;
			string popUp_lv = unit_unlock_dm.lv.ToString();
			string popUp_state = "開放済み";
			if (!CtrlDetail.CtrlData.isNotOwnUnit && CtrlDetail.CtrlData.Data.level >= unit_unlock_dm.lv) {
				AbilityLock02.SetActive(false);
				AbilityText02.gameObject.SetActive(true);
				AbilityText02.text = CacheManager.AbilityMasterData[CtrlDetail.CtrlData.UnitData.ability02.ToString()].name;
				if(CacheManager.UnitAwakeningMasterData.ContainsKey(CtrlDetail.CtrlData.UnitData.id.ToString()))
					if(CacheManager.UnitAwakeningMasterData[CtrlDetail.CtrlData.UnitData.id.ToString()].ContainsKey(CtrlDetail.CtrlData.Data.awake.ToString()))
						if(CacheManager.UnitAwakeningMasterData[CtrlDetail.CtrlData.UnitData.id.ToString()][CtrlDetail.CtrlData.Data.awake.ToString()].ability02 != 0)
						{
							AbilityText02.text = CacheManager.AbilityMasterData[CacheManager.UnitAwakeningMasterData[CtrlDetail.CtrlData.UnitData.id.ToString()][CtrlDetail.CtrlData.Data.awake.ToString()].ability02.ToString()].name;
							popUp_Detail = CacheManager.AbilityMasterData[CacheManager.UnitAwakeningMasterData[CtrlDetail.CtrlData.UnitData.id.ToString()][CtrlDetail.CtrlData.Data.awake.ToString()].ability02.ToString()].comment;
							popUp_title = CacheManager.AbilityMasterData[CacheManager.UnitAwakeningMasterData[CtrlDetail.CtrlData.UnitData.id.ToString()][CtrlDetail.CtrlData.Data.awake.ToString()].ability02.ToString()].name;
							AbilityButton02.GetComponent<Image>().sprite = AwakeningAbility;
						}
			} else {
				AbilityText02.text = string.Empty;
				popUp_state = "未開放";
			}
			AbilityButton02.gameObject.SetActive(true);
			AbilityButton02.OnClickAsObservable()
				.Where(_ => Input.touchCount < 2)
				.Where(_ => !Input.GetKey (KeyCode.Escape))
				.First()
				.Repeat()
				.Subscribe(_ => {
					SetAbilityPopup(popUp_title, popUp_Detail, popUp_lv, popUp_state);
				});
		} else {
			AbilityButton02.gameObject.SetActive(false);
		}

		//アビリティボタン用出し分け&呼び出しイベント
		if (CtrlDetail.CtrlData.UnitData.ability03 != 0) {
			// Same steps as slot 1, using ability03 and AbilityButton03.
			UnlockId  = GetUnitUnlockId(3);
			UnitUnlockDataModel unit_unlock_dm = CacheManager.UnitUnlockMasterData[CtrlDetail.CtrlData.UnitData.rarity.ToString()][UnlockId.ToString()];
			string popUp_Detail = CacheManager.AbilityMasterData[CtrlDetail.CtrlData.UnitData.ability03.ToString()].comment;
			string popUp_title = CacheManager.AbilityMasterData[CtrlDetail.CtrlData.UnitData.ability03.ToString()].name;
			string popUp_lv = unit_unlock_dm.lv.ToString();
			string popUp_state = "開放済み";
			if (!CtrlDetail.CtrlData.isNotOwnUnit && CtrlDetail.CtrlData.Data.level >= unit_unlock_dm.lv) {
				AbilityLock03.SetActive(false);
				AbilityText03.gameObject.SetActive(true);
				AbilityText03.text = CacheManager.AbilityMasterData[CtrlDetail.CtrlData.UnitData.ability03.ToString()].name;
				if(CacheManager.UnitAwakeningMasterData.ContainsKey(CtrlDetail.CtrlData.UnitData.id.ToString()))
					if(CacheManager.UnitAwakeningMasterData[CtrlDetail.CtrlData.UnitData.id.ToString()].ContainsKey(CtrlDetail.CtrlData.Data.awake.ToString()))
						if(CacheManager.UnitAwakeningMasterData[CtrlDetail.CtrlData.UnitData.id.ToString()][CtrlDetail.CtrlData.Data.awake.ToString()].ability03 != 0)
						{
							AbilityText03.text = CacheManager.AbilityMasterData[CacheManager.UnitAwakeningMasterData[CtrlDetail.CtrlData.UnitData.id.ToString()][CtrlDetail.CtrlData.Data.awake.ToString()].ability03.ToString()].name;
							popUp_Detail = CacheManager.AbilityMasterData[CacheManager.UnitAwakeningMasterData[CtrlDetail.CtrlData.UnitData.id.ToString()][CtrlDetail.CtrlData.Data.awake.ToString()].ability03.ToString()].comment;
							popUp_title = CacheManager.AbilityMasterData[CacheManager.UnitAwakeningMasterData[CtrlDetail.CtrlData.UnitData.id.ToString()][CtrlDetail.CtrlData.Data.awake.ToString()].ability03.ToString()].name;
							AbilityButton03.GetComponent<Image>().sprite = AwakeningAbility;
						}
			} else {
				AbilityText03.text = string.Empty;
				popUp_state = "未開放";
			}
			AbilityButton03.gameObject.SetActive(true);
			AbilityButton03.OnClickAsObservable()
				.Where(_ => Input.touchCount < 2)
				.Where(_ => !Input.GetKey (KeyCode.Escape))
				.First()
				.Repeat()
				.Subscribe(_ => {
					SetAbilityPopup(popUp_title, popUp_Detail, popUp_lv, popUp_state);
				});
		} else {
			AbilityButton03.gameObject.SetActive(false);
		}

		//アビリティボタン用出し分け&呼び出しイベント
		if (CtrlDetail.CtrlData.UnitData.ability04 != 0) {
			// Same steps as slot 1, using ability04 and AbilityButton04.
			UnlockId  = GetUnitUnlockId(4);
			UnitUnlockDataModel unit_unlock_dm = CacheManager.UnitUnlockMasterData[CtrlDetail.CtrlData.UnitData.rarity.ToString()][UnlockId.ToString()];
			string popUp_Detail = CacheManager.AbilityMasterData[CtrlDetail.CtrlData.UnitData.ability04.ToString()].comment;
			string popUp_title = CacheManager.AbilityMasterData[CtrlDetail.CtrlData.UnitData.ability04.ToString()].name;
			string popUp_lv = unit_unlock_dm.lv.ToString();
			string popUp_state = "開放済み";
			if (!CtrlDetail.CtrlData.isNotOwnUnit && CtrlDetail.CtrlData.Data.level >= unit_unlock_dm.lv) {
				AbilityLock04.SetActive(false);
				AbilityText04.gameObject.SetActive(true);
				AbilityText04.text = CacheManager.AbilityMasterData[CtrlDetail.CtrlData.UnitData.ability04.ToString()].name;
				if(CacheManager.UnitAwakeningMasterData.ContainsKey(CtrlDetail.CtrlData.UnitData.id.ToString()))
					if(CacheManager.UnitAwakeningMasterData[CtrlDetail.CtrlData.UnitData.id.ToString()].ContainsKey(CtrlDetail.CtrlData.Data.awake.ToString()))
						if(CacheManager.UnitAwakeningMasterData[CtrlDetail.CtrlData.UnitData.id.ToString()][CtrlDetail.CtrlData.Data.awake.ToString()].ability04 != 0)
						{
							AbilityText04.text = CacheManager.AbilityMasterData[CacheManager.UnitAwakeningMasterData[CtrlDetail.CtrlData.UnitData.id.ToString()][CtrlDetail.CtrlData.Data.awake.ToString()].ability04.ToString()].name;
							popUp_Detail = CacheManager.AbilityMasterData[CacheManager.UnitAwakeningMasterData[CtrlDetail.CtrlData.UnitData.id.ToString()][CtrlDetail.CtrlData.Data.awake.ToString()].ability04.ToString()].comment;
							popUp_title = CacheManager.AbilityMasterData[CacheManager.UnitAwakeningMasterData[CtrlDetail.CtrlData.UnitData.id.ToString()][CtrlDetail.CtrlData.Data.awake.ToString()].ability04.ToString()].name;
							AbilityButton04.GetComponent<Image>().sprite = AwakeningAbility;
						}
			} else {
				AbilityText04.text = string.Empty;
				popUp_state = "未開放";
			}
			AbilityButton04.gameObject.SetActive(true);
			AbilityButton04.OnClickAsObservable()
				.Where(_ => Input.touchCount < 2)
				.Where(_ => !Input.GetKey (KeyCode.Escape))
				.First()
				.Repeat()
				.Subscribe(_ => {
					SetAbilityPopup(popUp_title, popUp_Detail, popUp_lv, popUp_state);
				});
		} else {
			AbilityButton04.gameObject.SetActive(false);
		}
		
		// お気に入りユニット登録 for FavoriteUnitToggle
		FavoriteUnitToggle.onValueChanged.AddListener((_) => {
			// This unit is already the favorite, so the release popup is shown and, on
			// confirmation, id 0 is sent.
			if(Singleton<GameDataManager>.Instance.userData.FavoriteUnitId == CtrlDetail.CtrlData.Data.id) {
				InstanceReleaseFavoriteUnitPopup(() => {
					StartCoroutine(ConnectFavoriteUnit(0));
				});
            } else if (Singleton<GameDataManager>.Instance.userData.FavoriteUnitId == 0) {
				// No favorite is set yet (id 0), so the plain registration popup is used.
				InstanceSetFavoriteUnitPopup(() => {
					StartCoroutine(ConnectFavoriteUnit(CtrlDetail.CtrlData.Data.id));
				});
            }
            else {
				// Another unit is the favorite, so the change popup, which also shows the current
				// favorite's data, is used.
				InstanceChangeFavoriteUnitPopup(() => {
					StartCoroutine(ConnectFavoriteUnit(CtrlDetail.CtrlData.Data.id));
				});
            }
		});
		// Hidden for other players' units and inside the Gacha scene.
		FavoriteUnitToggle.gameObject.SetActive(CtrlDetail.CtrlData.IsMyUnit && Singleton<GameSceneManager>.Instance.nowSceneName != SCENE_NAME.Gacha);

		//装備画面呼び出しイベント
		EquipButton.OnClickAsObservable()
			.Where(_ => Input.touchCount < 2)
			.Where(_ => !Input.GetKey (KeyCode.Escape))
			.First()
			.Repeat()
			.Subscribe(_ => {
				// SetUnitEquip switches the back key off for the transition and on again
				// afterwards.
				StartCoroutine(SetUnitEquip());
			});

		//効果一覧ボタンのイベント呼び出し
		ActiveStatusListButton.OnClickAsObservable()
			.Where(_ => Input.touchCount < 2)
			.Where(_ => !Input.GetKey (KeyCode.Escape))
			.First()
			.Repeat()
			.Subscribe(_ => {
				// Started by name like the other list coroutines; the string must match the method
				// name.
				StartCoroutine("EffectListButtotnCoroutine");
			});

		//他ユーザーユニット説明文
		if (CtrlDetail.CtrlData.IsChat) {
			// From chat, the description block for another user's unit replaces the one for the
			// player's own unit.
			UserUnitObject.SetActive(false);
			MultiUnitObject.SetActive(true);
		}

		//スキンボタン
		SkinButton.interactable = CtrlDetail.CtrlData.IsMyUnit;

		//スタックアビリティボタンのイベント呼び出し
		StackAbility.OnClick.AsObservable()
			.Where(_ => Input.touchCount < 2)
			.Where(_ => !Input.GetKey (KeyCode.Escape))
			.First()
			.Repeat()
			.Subscribe(_ => {
				// Only this handler plays a tap sound itself before starting its coroutine.
				Singleton<CriSoundManager>.Instance.PlaySystemSE("TapSoundSE", CriSoundModel.buttonNameDic[SE_NAME.OK_SMALL]);
				StartCoroutine("StackListButtotnCoroutine");
			});

	}

	//ユニット強化画面呼び出し
	private IEnumerator SetUnitEquip() {

		//戻るボタンにイベントをセット
		Singleton<BackButtonManager>.Instance.SetEneble(false);

		//アニメーション
        SetSceneAnimation(2);
        // Flag 2 starts the transition; the equip screen is instantiated only after the 0.3 s wait
        // below.
        CtrlDetail.CtrlInstance.InstanceUnitDetailCollider();

		//ウェイト
		yield return new WaitForSeconds(0.3f);

        // IsDetail is set before Init so the equip screen starts in detail mode for this unit's
        // data.
        GameObject EquipBase = (GameObject)Instantiate(CtrlDetail.CtrlObject.UnitEquipPre);
        EquipBase.transform.GetComponent<EquipTopController>().IsDetail = true;
        EquipBase.transform.GetComponent<EquipTopController>().Init(CtrlDetail.CtrlData.Data);

		//戻るボタンにイベントをセット
		Singleton<BackButtonManager>.Instance.SetEneble(true);
	}

	//ユニット詳細シーンのアニメーション
	public void SetSceneAnimation(int AnimId) {

		//アニメーション
		SceneAnim.SetInteger("DetailSceneFlag", AnimId);
		// Keeps the gacha detail button's animator in step with the scene animator when one
		// exists.
		if(GachaDetailAnim != null) {
			GachaDetailAnim.SetInteger("DetailSceneFlag", AnimId);
		}
	}
	
	//CV品質ボタンのための処理
	private IEnumerator VoiceButtotnCoroutine() {

		// ボイスがOFFならポップアップを出して終了
		if (!Singleton<CriSoundManager>.Instance.GetIsLoadVoice()) {
			// Returns before the collider or the back-key lock are touched, so there is nothing to
			// undo.
			MakeVoiceOffPopup();
			yield break;
		}

		// Back-key input stays off from here until both half-waits have passed.
		CtrlDetail.CtrlInstance.InstanceUnitDetailCollider();
		Singleton<BackButtonManager>.Instance.SetEneble(false);

		//アニメーション
        SetSceneAnimation(3);

		//ウェイト
		yield return new WaitForSeconds(AnimTime / 2);

		//音声リスト呼び出し
		CtrlDetail.CtrlInstance.InstanceVoiceList();
		// Init runs after InstanceVoiceList has created the voice screen whose singleton it uses.
		Singleton<UnitDetailVoiceController>.Instance.Init();

		//ウェイト
		yield return new WaitForSeconds(AnimTime / 2);
		// Cleanup happens only after the second half of AnimTime, so the whole 0.3 s transition is
		// covered.
		CtrlDetail.CtrlInstance.DestroyUnitDetailCollider();
		Singleton<BackButtonManager>.Instance.SetEneble(true);
	}

	//レベルアップボタンのための処理
	private IEnumerator LvUpButtotnCoroutine() {

		// Same pattern as the voice flow: lock, animate, spawn halfway, then clean up.
		CtrlDetail.CtrlInstance.InstanceUnitDetailCollider();
		Singleton<BackButtonManager>.Instance.SetEneble(false);

		//アニメーション
        SetSceneAnimation(5);

		//ウェイト
		yield return new WaitForSeconds(AnimTime / 2);

		//ユニットレベルアップ呼び出し
		CtrlDetail.CtrlInstance.InstanceUnitLvUp();
		// isDetail, UnitData and the extra camera are set before Init so the level-up screen
		// starts from this unit and knows the detail camera.
		Singleton<UnitLvUpControllerV2>.Instance.isDetail = true;
		Singleton<UnitLvUpControllerV2>.Instance.UnitData = CtrlDetail.CtrlData.Data;
		Singleton<UnitLvUpControllerV2>.Instance.CameraList.Add(CtrlDetail.CtrlObject.UnitDetailCamera.GetComponent<Camera>());
		Singleton<UnitLvUpControllerV2>.Instance.Init();

		//ウェイト
		yield return new WaitForSeconds(AnimTime / 2);
		// The detail screen itself is destroyed once the level-up screen is up, unlike the voice
		// flow, which keeps it.
		CtrlDetail.CtrlInstance.DestroyUnitDetailMain();
		CtrlDetail.CtrlInstance.DestroyUnitDetailCollider();
		Singleton<BackButtonManager>.Instance.SetEneble(true);
	}

	//スキル強化ボタンのための処理
	private IEnumerator SkillButtotnCoroutine() {

		// In the two gacha scenes, the UI back button is switched on before the skill screen
		// opens.
		if( (Singleton<GameSceneManager>.Instance.nowSceneName ==  SCENE_NAME.Gacha) || (Singleton<GameSceneManager>.Instance.nowSceneName ==  SCENE_NAME.GachaItem)) {
			Singleton<BackButtonManager>.Instance.UIBackButtonOnOff(true);
		}

		CtrlDetail.CtrlInstance.InstanceUnitDetailCollider();
		Singleton<BackButtonManager>.Instance.SetEneble(false);

		//アニメーション
        SetSceneAnimation(5);

		//ウェイト
		yield return new WaitForSeconds(AnimTime / 2);

		//スキル強化呼び出し
		CtrlDetail.CtrlInstance.InstanceSkillDetail();
		// UnitData and isDetail are set before GetSkillData, so the skill data is built for this
		// unit.
		Singleton<SkillUpGradeControllerV3>.Instance.CtrlData.UnitData = CtrlDetail.CtrlData.Data;
		Singleton<SkillUpGradeControllerV3>.Instance.CtrlData.isDetail = true;
		Singleton<SkillUpGradeControllerV3>.Instance.CtrlData.GetSkillData();
		// The detail camera is added to the skill screen's camera list, as the level-up flow does
		// with its own list.
		Singleton<SkillUpGradeControllerV3>.Instance.CtrlObj.OtherCameraList.Add(CtrlDetail.CtrlObject.UnitDetailCamera.GetComponent<Camera>());

		// When the skill screen ends, the balloon is recounted for the player's own units and flag
		// 6 plays the return animation.
		Singleton<SkillUpGradeControllerV3>.Instance.EndAction = ()=>{

			if(CtrlDetail.CtrlData.IsMyUnit) {
				SetSkillUpGradeBaloon();
			}

			SetSceneAnimation(6);
		};

		// Init is itself a coroutine and is only started, so the cleanup below runs on its own
		// timing.
		StartCoroutine(Singleton<SkillUpGradeControllerV3>.Instance.Init());

		//ウェイト
		yield return new WaitForSeconds(AnimTime / 2);
		CtrlDetail.CtrlInstance.DestroyUnitDetailCollider();
		Singleton<BackButtonManager>.Instance.SetEneble(true);
	}

	//スキル強化の吹き出しのセット
	private void SetSkillUpGradeBaloon() {
		
		//フルマックスであればCompleteObject表示でreturn
		if(CtrlDetail.CtrlData.isSkillMax) {
			// With every skill at maximum, the complete marker replaces the balloon and no
			// counting is done.
			CompleteObject.SetActive(true);
			InfoBaloon.SetActive(false);
			return;
		}

		//上げられるスキルがあるかどうか
		int UpgradeCount = 0;
		// Normal attack skills are grouped by key; each inner entry is one skill checked below.
		foreach(KeyValuePair<int,Dictionary<int,Skill>> skillList in CtrlDetail.CtrlData.AttackCommand) {
			foreach(KeyValuePair<int,Skill> Skill in skillList.Value) {

				// Rank 0 or below means the skill is not in use and is never counted.
				bool isEquipNone    = (Skill.Value.SkillRank <= 0);
				// レベルが足りなかったとき
				bool isNeedLevel = CtrlDetail.CtrlData.GetNeedLevel(Skill.Value.Index, Skill.Value.SkillRank) > CtrlDetail.CtrlData.Data.level;
				// 最大までレベル上げていたとき
				bool isLevelMax  = Singleton<UnitDetailControllerV2>.Instance.GetSkillMaxRank(Skill.Value.Index) <= Skill.Value.SkillRank;
				// 強化素材が十分にないとき
				bool canUpgrade  = !isLevelMax && CtrlDetail.CtrlData.isUpgradeEnable(CacheManager.SkillMasterData[Skill.Value.SkillID.ToString()].base_id, Skill.Value.SkillRank);
				// 個別の吹き出しフラグ
				bool canBaloon = Singleton<GameDataManager>.Instance.prefsData.BalloonPrefs.isUnitSkill;
				// チェックINEして数える
				if( canUpgrade && !isEquipNone && !isNeedLevel && !isLevelMax && canBaloon ) {
					// A skill counts only when all five conditions hold; e.g. rank 2 of max 5,
					// needed level 20 against unit level 25, enough materials and the balloon
					// preference on adds 1.
					UpgradeCount ++; 
				}

			}
		}

		// Special attack skills are checked with the same five conditions and added to the same
		// count.
		foreach(KeyValuePair<int,Dictionary<int,Skill>> skillList in CtrlDetail.CtrlData.SpAttackCommand) {
			foreach(KeyValuePair<int,Skill> Skill in skillList.Value) {

				bool isEquipNone = (Skill.Value.SkillRank <= 0);
				// レベルが足りなかったとき
				bool isNeedLevel = CtrlDetail.CtrlData.GetNeedLevel(Skill.Value.Index, Skill.Value.SkillRank) > CtrlDetail.CtrlData.Data.level;
				// 最大までレベル上げていたとき
				bool isLevelMax  = Singleton<UnitDetailControllerV2>.Instance.GetSkillMaxRank(Skill.Value.Index) <= Skill.Value.SkillRank;
				// 強化素材が十分にないとき
				bool canUpgrade  = !isLevelMax && CtrlDetail.CtrlData.isUpgradeEnable(CacheManager.SkillMasterData[Skill.Value.SkillID.ToString()].base_id, Skill.Value.SkillRank);
				// 個別の吹き出しフラグ
				bool canBaloon = Singleton<GameDataManager>.Instance.prefsData.BalloonPrefs.isUnitSkill;
				// チェックINEして数える
				if( canUpgrade && !isEquipNone && !isNeedLevel && !isLevelMax && canBaloon ) {
					UpgradeCount ++;
				}
			}
		}

		//吹き出しを表示するか否か
		if( (UpgradeCount != 0) ) {
			// The balloon shows the total count, e.g. two normal skills and one special skill show
			// "3".
			InfoBaloon.SetActive(true);
			InfoBaloonText.text = UpgradeCount.ToString();
		} else {
			InfoBaloon.SetActive(false);
		}
	}
	
	//効果一覧ボタンのための処理
	private IEnumerator EffectListButtotnCoroutine() {

		// Back-key input stays off until the full AnimTime has passed.
		CtrlDetail.CtrlInstance.InstanceUnitDetailCollider();
		Singleton<BackButtonManager>.Instance.SetEneble(false);

		//アニメーション
        SetSceneAnimation(5);

		//リスト呼び出し
		EffectListController CtrlList = CtrlDetail.CtrlInstance.InstanceEffectList().GetComponent<EffectListController>();
		// The list gets the detail controller so it can work with this screen's data.
		CtrlList.SetOtherControllDetail(CtrlDetail);

		//ウェイト
		yield return new WaitForSeconds(AnimTime);
		// The detail screen is destroyed before the list is filled; the list then gets its enchant
		// data and Init last.
		CtrlDetail.CtrlInstance.DestroyUnitDetailMain();
		CtrlDetail.CtrlInstance.DestroyUnitDetailCollider();
		Singleton<BackButtonManager>.Instance.SetEneble(true);

		//エンチャントデータ作成
		if (CtrlDetail.CtrlData.isNotOwnUnit) {
			// A unit that is not owned has no equipment, so the list is empty.
			CtrlList.EnchantData = new List<UnitEnchantDetail>();
		} else if (CtrlDetail.CtrlData.IsChat && !CtrlDetail.CtrlData.IsChatMyUnit) {
			// Another user's unit seen from chat uses the equipment arrays that came with it, with
			// the last flag true.
			CtrlList.EnchantData = EnchantExtensions.GetUnitEnchantList(CtrlDetail.CtrlData.Data, CtrlDetail.CtrlData.AccessoryData, CtrlDetail.CtrlData.MainWeaponData, CtrlDetail.CtrlData.SubWeaponData, true);
		} else if (CtrlDetail.CtrlData.IsMulti && !CtrlDetail.CtrlData.IsMyUnit) {
			// Another player's unit in multiplay uses its sent equipment, with the last flag
			// false.
			CtrlList.EnchantData = EnchantExtensions.GetUnitEnchantList(CtrlDetail.CtrlData.Data, CtrlDetail.CtrlData.AccessoryData, CtrlDetail.CtrlData.MainWeaponData, CtrlDetail.CtrlData.SubWeaponData, false);
		} else {
			// For the player's own unit, no equipment arrays are passed, only the unit data.
			CtrlList.EnchantData = EnchantExtensions.GetUnitEnchantList(CtrlDetail.CtrlData.Data, null, null, null, false);
		}
		// Init comes after EnchantData is assigned so the list is built from it.
		CtrlList.Init();
	}

	//ステータスアップリスト用の処理
	private IEnumerator StackListButtotnCoroutine() {

		// Same timing as the effect list: full AnimTime, then the detail screen is destroyed
		// before the list is filled.
		CtrlDetail.CtrlInstance.InstanceUnitDetailCollider();
		Singleton<BackButtonManager>.Instance.SetEneble(false);

		//アニメーション
        SetSceneAnimation(5);

		//リスト呼び出し
		StackListController CtrlList = CtrlDetail.CtrlInstance.InstanceStackList().GetComponent<StackListController>();
		CtrlList.SetOtherControllDetail(CtrlDetail);

		//ウェイト
		yield return new WaitForSeconds(AnimTime);
		CtrlDetail.CtrlInstance.DestroyUnitDetailMain();
		CtrlDetail.CtrlInstance.DestroyUnitDetailCollider();
		Singleton<BackButtonManager>.Instance.SetEneble(true);

		//スタックアビリティ作成
		Dictionary<int, ComboExtensions.StackAbility> stack_data = ComboExtensions.GetStackAbilityAll(CtrlDetail.CtrlData.Data, CtrlDetail.CtrlData.AccessoryData, CtrlDetail.CtrlData.MainWeaponData, CtrlDetail.CtrlData.SubWeaponData).GetData();
		// Stack abilities are combined from the unit and all equipment arrays and passed to Init.
		CtrlList.Init(stack_data);
	}

	//テキストのセット
	private void SetText() {
		// Nickname and name are joined with no separator.
		UnitNameText.text = CtrlDetail.CtrlData.UnitData.nickname + CtrlDetail.CtrlData.UnitData.name;
		UnitLvText.text = CtrlDetail.CtrlData.Data.level.ToString();
		UnitMaxLvText.text = CtrlDetail.CtrlData.Data.max_lv.ToString();
		HpValueText.text = CtrlDetail.CtrlData.Data.hp.ToString();
		AtkValueText.text = CtrlDetail.CtrlData.Data.atk.ToString();
		AgiValueText.text = CtrlDetail.CtrlData.Data.agi.ToString();
		// At or above max level the remaining experience is "0"; otherwise it is the level's
		// threshold minus current exp, e.g. threshold 500 and exp 320 gives 180.
		if(CtrlDetail.CtrlData.Data.level >= CtrlDetail.CtrlData.Data.max_lv)
			ExpValueText.text = "0";
		else
			ExpValueText.text = (CacheManager.UnitExpMasterData[CtrlDetail.CtrlData.Data.level.ToString()].exp - CtrlDetail.CtrlData.Data.exp).ToString();
		// The three characteristic texts come from the unit master by unit id, not from the user
		// data.
		PropertyText01.text = CacheManager.UnitMasterData[CtrlDetail.CtrlData.UnitData.id.ToString()].Characteristic1;
		PropertyText02.text = CacheManager.UnitMasterData[CtrlDetail.CtrlData.UnitData.id.ToString()].Characteristic2;
		PropertyText03.text = CacheManager.UnitMasterData[CtrlDetail.CtrlData.UnitData.id.ToString()].Characteristic3;
		// The CV label is prefixed to the master value.
		CvText.text = "CV:" + CtrlDetail.CtrlData.UnitData.cv;
		// The total point uses every equipment array, whoever owns the unit.
		SynthesisValueText.text = ComprehensiveExtensions.GetPoint(CtrlDetail.CtrlData.Data, CtrlDetail.CtrlData.AccessoryData, CtrlDetail.CtrlData.MainWeaponData, CtrlDetail.CtrlData.SubWeaponData,ComprehensiveExtensions.PointOption.ALL).ToString();
		// Awake 0 hides both icons; otherwise super_awakening_flag 1 shows the super icon, and any
		// other value shows the normal icon with the awake level.
		if (CtrlDetail.CtrlData.Data.awake != 0) {
			if (CtrlDetail.CtrlData.Data.AwakeDM.super_awakening_flag == 1) {
				AwakeIcon01.SetActive(false);
				AwakeIcon02.SetActive(true);
			} else {
				AwakeIcon01.SetActive(true);
				AwakeIcon02.SetActive(false);
				AwakeLvText.text = CtrlDetail.CtrlData.Data.awake.ToString();
			}
		} else {
			AwakeIcon01.SetActive(false);
			AwakeIcon02.SetActive(false);
		}
	}

	//画像のセット
	private IEnumerator SetRawImage() {
		// The material is copied so changes made for this image do not affect other images that
		// share it.
		Material mat = new Material(UnitImage.material);
		UnitImage.material = mat;
		UIAssetLoadController UnitLoader = UnitImage.GetComponent<UIAssetLoadController>();
		// 数値からユニットのIDを4桁に整形して取得
		string unit_id = ((LitJson.JsonData)CtrlDetail.CtrlData.UnitData.id).ToInt32().Complete(4);
		// The load size setting is changed before LoadWithAlpha.
		UnitLoader.LoadUIsize = LoadingController.LOAD_UI_SIZE.L64x64;
		UnitAssetPath unitAsset = new UnitAssetPath(CtrlDetail.CtrlData.UnitData.id, CtrlDetail.CtrlData.Data.skin_id);
    	// Color and alpha textures of the upper body are loaded together for this unit and skin.
    	UnitLoader.LoadWithAlpha( GMSingleton<GameManager>.Instance.IconLoader.GetUnitUpperBodyAssetPath(unitAsset), GMSingleton<GameManager>.Instance.IconLoader.GetAlfaUnitUpperBodyAssetPath(unitAsset) );
		// The first child of the loader is taken as the loading placeholder; the image stays
		// hidden until Unity reports it destroyed, which makes the reference compare equal to
		// null.
		Transform LoadTest = UnitLoader.transform.GetChild(0);
		UnitImage.enabled = false;
		while (LoadTest!=null) {
			yield return 0;
		}
		// Shown only after the placeholder is gone, so half-loaded art is never visible.
		UnitImage.enabled = true;
	}

	//属性アイコンなどのセット、どこのシーンからもOKにすべき
	private void SetImage() {

		//ジョブのアイコン
		string MatTex = CtrlDetail.CtrlData.UnitData.job_id.Complete(4);
		// The job icon and job name plate both use the job id, formatted with Complete(4) as the
		// unit id is.
		UIAssetLoadController jobAssetLoadCtrl = JobIcon.GetComponent<UIAssetLoadController>();
		jobAssetLoadCtrl.LoadUIsize = LoadingController.LOAD_UI_SIZE.L48x48;
		// Any previous loader object is removed before the new load starts.
		jobAssetLoadCtrl.DestroyAssetLoadParentObj();
		jobAssetLoadCtrl.Load("/Image/icon/job_mini/jo" + MatTex + "_mini_tex", false, true);

		//ネームプレートのload
		JobNameImage.material = new Material(JobNameImage.material);
		UIAssetLoadController NameAssetCtrl = JobNameImage.GetComponent<UIAssetLoadController>();
		NameAssetCtrl.LoadUIsize = LoadingController.LOAD_UI_SIZE.L48x48;
		NameAssetCtrl.DestroyAssetLoadParentObj();
		NameAssetCtrl.Load("/Image/icon/job_logo/jo" + MatTex + "_logo_tex", false, true);

		//属性アイコンのセット
		ElementTypeIconImage.sprite = Element[CtrlDetail.CtrlData.UnitData.use_element];
	}

	//その他の情報をセットするスクリプト
	private void SetOtherData() {

		//レアリティ画像
		for (int i = 0; i < 4; i++) {
			// Star i is shown when rarity exceeds i, e.g. rarity 3 shows stars 0 to 2 and hides
			// star 3; the loop always touches all four.
			if (CtrlDetail.CtrlData.UnitData.rarity > i) {
				Rarity[i].SetActive(true);
			} else {
				Rarity[i].SetActive(false);
			}
		}

		//レベルゲージ
		ExpGauge.GetComponent<Slider>().value = CtrlDetail.CtrlData.Data.level >= CtrlDetail.CtrlData.Data.max_lv ? 1f :
			   						(float)CtrlDetail.CtrlData.Data.exp / (float)CacheManager.UnitExpMasterData[CtrlDetail.CtrlData.Data.level.ToString()].exp;

		//お気に入りユニットの情報をセット
		FavoriteImage.SetActive(CtrlDetail.CtrlData.IsMyUnit && Singleton<GameDataManager>.Instance.userData.FavoriteUnitId == CtrlDetail.CtrlData.Data.id);
	}

	//一部リロードスクリプト
	public void InitFromBreakLimit() {
		// Reloads the unit by its user id from GameDataManager, since a limit break changes level
		// cap and stats, then redraws the texts.
		CtrlDetail.CtrlData.Data = Singleton<GameDataManager>.Instance.userUnitData.GetData(CtrlDetail.CtrlData.Data.id);
		SetText();

		//レベルゲージ
		ExpGauge.GetComponent<Slider>().value = CtrlDetail.CtrlData.Data.level >= CtrlDetail.CtrlData.Data.max_lv ? 1f :
			   						(float)CtrlDetail.CtrlData.Data.exp / (float)CacheManager.UnitExpMasterData[CtrlDetail.CtrlData.Data.level.ToString()].exp;

		//レベルマックスであればレベルアップボタンは操作を禁止、レベルマックスから限界突破可能であれば限界突破ボタン表示
		if (CtrlDetail.CtrlData.Data.level >= CtrlDetail.CtrlData.Data.max_lv) {
			// The same max-level rule as SetButton, applied to the fresh data.
			LvUpButton.interactable = false;
			// limit_break_value reached: LvMaxBase; otherwise LimitOverButton stays available for
			// another break.
			if( CacheManager.RarityMasterData[CtrlDetail.CtrlData.UnitData.rarity.ToString()].limit_break_value <= CtrlDetail.CtrlData.Data.limit_over_num  ) {
				LvMaxBase.SetActive(CtrlDetail.CtrlData.IsMyUnit);
			} else {
				LimitOverButton.gameObject.SetActive(CtrlDetail.CtrlData.IsMyUnit);
			}
		} else {
			// Below max level the limit break button is hidden again, which SetButton never does.
			LimitOverButton.gameObject.SetActive(false);
			LvUpButton.interactable = CtrlDetail.CtrlData.IsMyUnit;
		}
	}

	//アビリティアンロックマスターの対象ユニット解放IDを取得
	public int GetUnitUnlockId(int ability_num){

		//アンロックマスターの対象LVを取得
		foreach(KeyValuePair<string, UnitUnlockDataModel> Unit_unlock in CacheManager.UnitUnlockMasterData[CtrlDetail.CtrlData.UnitData.rarity.ToString()]) {
			// Returns the lv of the first entry, in the table's enumeration order, whose flag for
			// the given slot equals 1; slot numbers outside 1 to 4 match nothing.
			if(ability_num == 1) {
				if(Unit_unlock.Value.ability01 == 1)
					return Unit_unlock.Value.lv;
			} else if(ability_num == 2) {
				if(Unit_unlock.Value.ability02 == 1)
					return Unit_unlock.Value.lv;
			} else if(ability_num == 3) {
				if(Unit_unlock.Value.ability03 == 1)
					return Unit_unlock.Value.lv;
			} else if (ability_num == 4) {
				if(Unit_unlock.Value.ability04 == 1)
					return Unit_unlock.Value.lv;
			}
		}

		//どれも当てはまらなければ0を返す
		return 0;
	}

	//各ボタンのポップアップをセットする処理
	private void SetAbilityPopup(string title, string detail, string limitLv, string limitState) {

		//各種ポップアップ開く、引数セット
		CtrlDetail.CtrlInstance.InstanceAbilityPopup();
		// The controller is taken from the popup that InstanceAbilityPopup stored in
		// CtrlDetail.CtrlObject.
		AbilityPopupV2 CtrlScene = CtrlDetail.CtrlObject.AbilityPopup.GetComponent<AbilityPopupV2>();
		// No Repeat, so the close button acts once per popup.
		CtrlScene.CloseButton.OnClickAsObservable()
			.Where(_ => Input.touchCount < 2)
			.Where(_ => !Input.GetKey (KeyCode.Escape))
			.First()
			.Subscribe(__ =>
			{
				//戻るボタンにイベントをセット
				Singleton<BackButtonManager>.Instance.SetEneble(false);
				// After the close animation sets PopupFlag to false, the button path removes the
				// back-key event registered below, turns the back key on again and destroys the
				// popup.
				CtrlScene.CloseAnim.WaitBooleanEndEvent("PopupFlag", false, ()=>{
					Singleton<BackButtonManager>.Instance.DeleteLastEvent();
					//戻るボタンにイベントをセット
					Singleton<BackButtonManager>.Instance.SetEneble(true);
					Destroy(CtrlDetail.CtrlObject.AbilityPopup);
					// The reference is cleared so CtrlObject no longer points at the destroyed
					// popup.
					CtrlDetail.CtrlObject.AbilityPopup = null;
				});
			});
		// The back-key path closes the popup the same way but does not call DeleteLastEvent
		// itself.
		Singleton<BackButtonManager>.Instance.SetEvent(this, () =>{
			//戻るボタンにイベントをセット
			Singleton<BackButtonManager>.Instance.SetEneble(false);
			CtrlScene.CloseAnim.WaitBooleanEndEvent("PopupFlag", false, ()=>{
				//戻るボタンにイベントをセット
				Singleton<BackButtonManager>.Instance.SetEneble(true);
				Destroy(CtrlDetail.CtrlObject.AbilityPopup);
				CtrlDetail.CtrlObject.AbilityPopup = null;
			});
		});
		// Line breaks are removed from the title so it shows on one line; the description keeps
		// them.
		CtrlScene.TitleText.text = title.Replace("\n", string.Empty);
		CtrlScene.DetailText.text = detail;
		CtrlScene.LimitLvText.text = limitLv;
		CtrlScene.LimitStateText.text = limitState;
	}

	//他所持ユニット用アクセサリボタンスクリプト
	public void DownNoMyunitAccessoryData(int slotType) {
		// slotType is 1-based, so slot 1 reads AccessoryData[0]; an empty slot opens nothing.
		if (CtrlDetail.CtrlData.AccessoryData[slotType - 1] != null) {
			CreateAcceMultiPopup(CtrlDetail.CtrlData.AccessoryData[slotType - 1]);
		}
	}

	//他所持ユニット用アクセサリボタンスクリプト
	public void DownNoMyunitWeaponData(int slotType, bool isMain) {

		//メイン武器をセットするかサブ武器をセットするかを切り分ける
		UserWeaponData wpnData = null;
		if (isMain) {
			// A null weapon array gives no data rather than an index error.
			wpnData = CtrlDetail.CtrlData.MainWeaponData == null ? null : CtrlDetail.CtrlData.MainWeaponData[slotType - 1];
		} else {
			wpnData = CtrlDetail.CtrlData.SubWeaponData == null ? null : CtrlDetail.CtrlData.SubWeaponData[slotType - 1];
		}
		//武器データが入っていなかったら実装しない
		if (wpnData != null) {
			// isSub is the inverse of isMain, so the popup knows which kind of weapon it shows.
			StartCoroutine(CreateWeaponMultiPopup(wpnData, !isMain));
		}
	}

	//アクセサリポップアップ生成する関数
	public void CreateAcceMultiPopup(UserAccessoryData data) {
		// Each accessory press creates a new popup under this object.
		GameObject AcceMultiPopup = (GameObject)Instantiate(CtrlDetail.CtrlObject.AcceMultPopV2Pre, Vector3.zero, Quaternion.identity);
		AcceMultiPopup.transform.SetParent(transform);
		// InitRectTransform is applied after the parent has changed.
		Singleton<GameUIManager>.Instance.InitRectTransform(AcceMultiPopup, Vector3.one);
		AccessoryMultiPopV2 CtrlPopup = AcceMultiPopup.GetComponent<AccessoryMultiPopV2>();
		CtrlPopup.gameObject.SetActive(true);
		CtrlPopup.SetPop(data);
	}

	// 武器ポップアップを作成する関数
	public IEnumerator CreateWeaponMultiPopup(UserWeaponData data, bool isSub) {
		// The weapon popup is parented to this object as the accessory popup is.
		GameObject WPNMultPopup = (GameObject)Instantiate(CtrlDetail.CtrlObject.MultiWeaponDetailPre, Vector3.zero, Quaternion.identity);
		WPNMultPopup.transform.SetParent(transform);
		Singleton<GameUIManager>.Instance.InitRectTransform(WPNMultPopup, Vector3.one);
		WeaponDetailPopupController CtrlPopup = WPNMultPopup.GetComponent<WeaponDetailPopupController>();
		CtrlPopup.InitUserWeapon(data, isSub);

		// While the popup exists, the back action ends it through its End coroutine.
		CtrlDetail.CtrlData.BackButtonAction = () => {
			StartCoroutine(CtrlPopup.End());
		};

		// Waits until the popup object is destroyed, then puts back the default back action.
		while(WPNMultPopup != null)
			yield return 0;

		CtrlDetail.CtrlData.BackButtonAction = CtrlDetail.SetBackButton;
	}

	//所持アクセサリのセット (スタック用)
	private void SetAccessory() {
		// Accessory views are filled only when the screen came from chat.
		if (!CtrlDetail.CtrlData.IsChat) {
			return;
		}

		//アクセサリスロット1はロックを開放しているかどうか
		if (AccessoryView01 != null) {
			// Slot 1 is filled only for another user's unit with a non-null accessory and a
			// non-zero accessory_id; every other case shows the empty view.
			if (!CtrlDetail.CtrlData.IsMyUnit && CtrlDetail.CtrlData.AccessoryData[0] != null && CtrlDetail.CtrlData.AccessoryData[0].accessory_id != 0) {
				AccessoryView01.Set(CtrlDetail.CtrlData.AccessoryData[0]);
				AccessoryView01.Observe();
			} else {
				AccessoryView01.SetNull();
			}
		}

		//アクセサリスロット2はロックを開放しているかどうか
		if (AccessoryView02 != null) {
			// Slot 2 follows the same rule using AccessoryData[1].
			if (!CtrlDetail.CtrlData.IsMyUnit && CtrlDetail.CtrlData.AccessoryData[1] != null && CtrlDetail.CtrlData.AccessoryData[1].accessory_id != 0) {
				AccessoryView02.Set(CtrlDetail.CtrlData.AccessoryData[1]);
				AccessoryView02.Observe();
			} else {
				AccessoryView02.SetNull();
			}
		}
	}

	//所持アクセサリ・武器のセット (アイコン用)
	private void SetEquipItemData() {
		// Equipment icons, like SetAccessory, are filled only for screens opened from chat.
		if (!CtrlDetail.CtrlData.IsChat) {
			return;
		}

		//アクセサリ
		for (int i = 0; i < 2; i++) {
			// An icon shows when its slot has data with a non-zero accessory_id; otherwise it is
			// hidden.
			if (EquipIcon[i] != null && CtrlDetail.CtrlData.AccessoryData[i] != null && CtrlDetail.CtrlData.AccessoryData[i].accessory_id != 0) {
				EquipIcon[i].gameObject.SetActive(true);
				// The icon id comes from the accessory upgrade master for the accessory and its
				// rank, so the picture follows the rank.
				string EquipMatTex = CacheManager.AccessoryUpgradeMasterData[CtrlDetail.CtrlData.AccessoryData[i].accessoryDM.id.ToString()][CtrlDetail.CtrlData.AccessoryData[i].rank.ToString()].id.Complete(4);
				EquipIcon[i].Load("/Image/icon/Equip/eq" + EquipMatTex + "_tex", false, true);
			} else {
				EquipIcon[i].gameObject.SetActive(false);
			}
		}

		//武器
		int mainWeaponNum = CtrlDetail.CtrlData.MainWeaponData == null ? 0 : CtrlDetail.CtrlData.MainWeaponData.Length;
		// A null array counts as length 0, so its loop does nothing.
		int subWeaponNum = CtrlDetail.CtrlData.SubWeaponData == null ? 0 : CtrlDetail.CtrlData.SubWeaponData.Length;
		for (int i = 0; i < mainWeaponNum; i++) {
			UserWeaponData WMData = CtrlDetail.CtrlData.MainWeaponData[i];
			// Weapon id 0 or null data hides the icon; a null icon entry is skipped.
			if (MainWeaponIcon[i] != null && WMData != null && WMData.weapon_id != 0) {
				MainWeaponIcon[i].gameObject.SetActive(true);
				MainWeaponIcon[i].SetIcon(CacheManager.WeaponMasterData[WMData.weapon_id.ToString()]);
				// The awake count is drawn from the user weapon data.
				MainWeaponIcon[i].SetAwakeNum(WMData);
			} else if (MainWeaponIcon[i] != null) {
				MainWeaponIcon[i].gameObject.SetActive(false);
			}
		}

		// Sub-weapons use the same rules as main weapons.
		for (int i = 0; i < subWeaponNum; i++) {
			UserWeaponData WPNData = CtrlDetail.CtrlData.SubWeaponData[i];
			if (SubWeaponIcon[i] != null && WPNData != null && WPNData.weapon_id != 0) {
				SubWeaponIcon[i].gameObject.SetActive(true);
				SubWeaponIcon[i].SetIcon(CacheManager.WeaponMasterData[WPNData.weapon_id.ToString()]);
				SubWeaponIcon[i].SetAwakeNum(WPNData);
			} else if (SubWeaponIcon[i] != null) {
				SubWeaponIcon[i].gameObject.SetActive(false);
			}
		}
	}
	//ギミックブレイクの管理
	private void SetGimmickBrakeIcon() {
		//消す
		foreach (Transform child in StackContent.transform) {
			// Destroy takes effect at the end of the frame, so the old icons still exist while the
			// new ones are added.
			Destroy(child.gameObject);
		}

		//生成
		var StackData = ComboExtensions.GetStackAbilityAll(CtrlDetail.CtrlData.Data, CtrlDetail.CtrlData.AccessoryData, CtrlDetail.CtrlData.MainWeaponData, CtrlDetail.CtrlData.SubWeaponData).GetData();
		// Entries without abilityDM go to the effect list, all others to the ability list.
		List<ComboExtensions.StackAbility> StackDataAbility = new List<ComboExtensions.StackAbility>();
		List<ComboExtensions.StackAbility> StackDataEffect = new List<ComboExtensions.StackAbility>();
		foreach(var Data in StackData)
		{
			if(Data.Value.abilityDM == null)
				StackDataEffect.Add(Data.Value);
			else
				StackDataAbility.Add(Data.Value);
		}
		// Both lists are sorted with CompareStack before effects are appended after abilities,
		// e.g. abilities A, B and effect X give A, B, X.
		StackDataAbility.Sort(ComboExtensions.CompareStack);
		StackDataEffect.Sort(ComboExtensions.CompareStack);
		foreach(var Data in StackDataEffect)
		{
			StackDataAbility.Add(Data);
		}

		foreach(var Data in StackDataAbility)
		{
			// One icon per entry under StackContent, in the combined order.
			var StackInstance = CtrlDetail.CtrlInstance.InstanceStackIcon(StackContent.transform).GetComponent<StackIconController>();
			StackInstance.StackAbility = Data;
			StackInstance.Init();
		}
	}
	

	//ステータスアップアイコンの管理
	public void SetAccessoryStatus() {
		UnitParameter unit_param;
		// Another player's unit in multiplay or chat is computed from the equipment and skin ids
		// that came with it; the player's own unit is computed from its unit_id.
		if ((CtrlDetail.CtrlData.IsMulti && !CtrlDetail.CtrlData.IsMyUnit) || (CtrlDetail.CtrlData.IsChat && !CtrlDetail.CtrlData.IsChatMyUnit)) {
			unit_param = ComboExtensions.GetUnitParameter(CtrlDetail.CtrlData.Data, CtrlDetail.CtrlData.AccessoryData, CtrlDetail.CtrlData.MainWeaponData, CtrlDetail.CtrlData.SubWeaponData, CtrlDetail.CtrlData.UnitSkinIds);
		}else {
			unit_param = ComboExtensions.GetUnitParameter((int)CtrlDetail.CtrlData.Data.unit_id);
		}

		// The bonus texts are the computed total minus the unit's own stats.
		HpAcceText.text = (unit_param.HP - CtrlDetail.CtrlData.Data.hp).ToString();
		AtkAcceText.text = (unit_param.Atk - CtrlDetail.CtrlData.Data.atk).ToString();
		AgiAcceText.text = (unit_param.Agi - CtrlDetail.CtrlData.Data.agi).ToString();

		// The stack icons are rebuilt each time the bonuses are set.
		SetGimmickBrakeIcon();
	}
	
	private void InstanceSetFavoriteUnitPopup(Action endAction){
		// Loaded from Resources by name each time the popup opens.
		GameObject SetFavoriteUnitPopup = (GameObject)Instantiate(Resources.Load("Popup02Medium"));
		SetFavoriteUnitPopup.transform.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
		Singleton<GameUIManager>.Instance.InitRectTransform(SetFavoriteUnitPopup, Vector3.one);
		PopupObjects popObj = SetFavoriteUnitPopup.GetComponent<PopupObjects> ();
		popObj.titleText.text = "確認";
		popObj.detailText.text = "お気に入り登録すると\nホーム画面のユニットと\nプロフィールに表示されるユニットが\nお気に入りユニットに固定されます。\nお気に入り登録しますか？";
		// Confirmation: after the close animation, the back key is re-enabled and the back event
		// removed, then endAction runs before the popup is destroyed.
		popObj.positiveBtn.OnClickAsObservable()
			.Where(x => Input.touchCount < 2)
			.Where(x => !Input.GetKey (KeyCode.Escape))
			.First()
			.Subscribe(_ => {

				//戻るボタンにイベントをセット
				Singleton<BackButtonManager>.Instance.SetEneble(false);
				//アニメーション
				popObj.closeAnim.WaitBooleanEndEvent("PopupFlag", false, ()=>{

					Singleton<BackButtonManager>.Instance.SetEneble(true);

        			Singleton<BackButtonManager>.Instance.DeleteLastEvent();

					endAction();

					//ポップアップオブジェクトの削除
					Destroy(SetFavoriteUnitPopup);
					// Clears the captured local so the lambdas no longer refer to the destroyed
					// popup.
					SetFavoriteUnitPopup = null;
				});
							
			});

		// Cancel closes the same way but never calls endAction.
		popObj.negativeBtn.OnClickAsObservable()
			.Where(x => Input.touchCount < 2)
			.Where(x => !Input.GetKey (KeyCode.Escape))
			.First()
			.Subscribe(_ => {

				//戻るボタンにイベントをセット
				Singleton<BackButtonManager>.Instance.SetEneble(false);
				//アニメーション
				popObj.closeAnim.WaitBooleanEndEvent("PopupFlag", false, ()=>{

					Singleton<BackButtonManager>.Instance.SetEneble(true);

        			Singleton<BackButtonManager>.Instance.DeleteLastEvent();

					//ポップアップオブジェクトの削除
					Destroy(SetFavoriteUnitPopup);
					SetFavoriteUnitPopup = null;
				});
							
			});

		// The back key acts like cancel: it closes without endAction; the third argument is an
		// empty action.
		Singleton<BackButtonManager>.Instance.SetEvent(this, () =>{
			//戻るボタンにイベントをセット
			Singleton<BackButtonManager>.Instance.SetEneble(false);
			popObj.closeAnim.WaitBooleanEndEvent("PopupFlag", false, ()=>{
				//戻るボタンにイベントをセット
				Singleton<BackButtonManager>.Instance.SetEneble(true);
				Destroy(SetFavoriteUnitPopup);
				SetFavoriteUnitPopup = null;
			});
		}, ()=>{});
	}

	/// <summary>
	/// Same structure as the registration popup, with release text; endAction sends id 0.
	/// </summary>
	private void InstanceReleaseFavoriteUnitPopup(Action endAction){
		GameObject ReleaseFavoriteUnitPopup = (GameObject)Instantiate(Resources.Load("Popup02Medium"));
		ReleaseFavoriteUnitPopup.transform.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
		Singleton<GameUIManager>.Instance.InitRectTransform(ReleaseFavoriteUnitPopup, Vector3.one);
		PopupObjects popObj = ReleaseFavoriteUnitPopup.GetComponent<PopupObjects> ();
		popObj.titleText.text = "確認";
		popObj.detailText.text = "お気に入りから解除しますか？";
		popObj.positiveBtn.OnClickAsObservable()
			.Where(x => Input.touchCount < 2)
			.Where(x => !Input.GetKey (KeyCode.Escape))
			.First()
			.Subscribe(_ => {
				//戻るボタンにイベントをセット
				Singleton<BackButtonManager>.Instance.SetEneble(false);
				//アニメーション
				popObj.closeAnim.WaitBooleanEndEvent("PopupFlag", false, ()=>{
					Singleton<BackButtonManager>.Instance.SetEneble(true);
					Singleton<BackButtonManager>.Instance.DeleteLastEvent();

					// endAction runs only on the positive button.
					endAction();

					//ポップアップオブジェクトの削除
					Destroy(ReleaseFavoriteUnitPopup);
					ReleaseFavoriteUnitPopup = null;
				});
							
			});

		popObj.negativeBtn.OnClickAsObservable()
			.Where(x => Input.touchCount < 2)
			.Where(x => !Input.GetKey (KeyCode.Escape))
			.First()
			.Subscribe(_ => {
				//戻るボタンにイベントをセット
				Singleton<BackButtonManager>.Instance.SetEneble(false);
				//アニメーション
				popObj.closeAnim.WaitBooleanEndEvent("PopupFlag", false, ()=>{
					Singleton<BackButtonManager>.Instance.SetEneble(true);
					Singleton<BackButtonManager>.Instance.DeleteLastEvent();
					//ポップアップオブジェクトの削除
					Destroy(ReleaseFavoriteUnitPopup);
					ReleaseFavoriteUnitPopup = null;
				});
							
			});

		// The back key again closes without endAction.
		Singleton<BackButtonManager>.Instance.SetEvent(this, () =>{
			//戻るボタンにイベントをセット
			Singleton<BackButtonManager>.Instance.SetEneble(false);
			popObj.closeAnim.WaitBooleanEndEvent("PopupFlag", false, ()=>{
				//戻るボタンにイベントをセット
				Singleton<BackButtonManager>.Instance.SetEneble(true);
				Destroy(ReleaseFavoriteUnitPopup);
				ReleaseFavoriteUnitPopup = null;
			});
		}, ()=>{});
	}

	/// <summary>
	/// Uses a dedicated alert prefab instead of the Resources popup.
	/// </summary>
	private void InstanceChangeFavoriteUnitPopup(Action endAction){
		GameObject ChangeFavoriteUnitPopup = (GameObject)Instantiate(CtrlDetail.CtrlObject.FavoriteUnitEquipAlertPopupPre);
		ChangeFavoriteUnitPopup.transform.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
		Singleton<GameUIManager>.Instance.InitRectTransform(ChangeFavoriteUnitPopup, Vector3.one);
		PopupObjects popObj = ChangeFavoriteUnitPopup.GetComponent<PopupObjects> ();
		AccessoryEquipAlertController equipAlertCtrl = ChangeFavoriteUnitPopup.GetComponent<AccessoryEquipAlertController> ();
		// The alert is given the user unit data of the current favorite, looked up by
		// FavoriteUnitId.
		equipAlertCtrl.SetData(Singleton<GameDataManager>.Instance.userUnitData.Data[Singleton<GameDataManager>.Instance.userData.FavoriteUnitId]);
		popObj.positiveBtn.OnClickAsObservable()
			.Where(x => Input.touchCount < 2)
			.Where(x => !Input.GetKey (KeyCode.Escape))
			.First()
			.Subscribe(_ => {
				//戻るボタンにイベントをセット
				Singleton<BackButtonManager>.Instance.SetEneble(false);
				//アニメーション
				popObj.closeAnim.WaitBooleanEndEvent("PopupFlag", false, ()=>{
					Singleton<BackButtonManager>.Instance.SetEneble(true);
					Singleton<BackButtonManager>.Instance.DeleteLastEvent();

					// endAction sends this unit's id, which replaces the current favorite.
					endAction();

					//ポップアップオブジェクトの削除
					Destroy(ChangeFavoriteUnitPopup);
					ChangeFavoriteUnitPopup = null;
				});
							
			});

		popObj.negativeBtn.OnClickAsObservable()
			.Where(x => Input.touchCount < 2)
			.Where(x => !Input.GetKey (KeyCode.Escape))
			.First()
			.Subscribe(_ => {
				//戻るボタンにイベントをセット
				Singleton<BackButtonManager>.Instance.SetEneble(false);
				//アニメーション
				popObj.closeAnim.WaitBooleanEndEvent("PopupFlag", false, ()=>{
					Singleton<BackButtonManager>.Instance.SetEneble(true);
					Singleton<BackButtonManager>.Instance.DeleteLastEvent();
					//ポップアップオブジェクトの削除
					Destroy(ChangeFavoriteUnitPopup);
					ChangeFavoriteUnitPopup = null;
				});
							
			});

		// The back key closes without changing the favorite.
		Singleton<BackButtonManager>.Instance.SetEvent(this, () =>{
			//戻るボタンにイベントをセット
			Singleton<BackButtonManager>.Instance.SetEneble(false);
			popObj.closeAnim.WaitBooleanEndEvent("PopupFlag", false, ()=>{
				//戻るボタンにイベントをセット
				Singleton<BackButtonManager>.Instance.SetEneble(true);
				Destroy(ChangeFavoriteUnitPopup);
				ChangeFavoriteUnitPopup = null;
			});
		}, ()=>{});
	}

	/// <summary>
	/// Sends the favorite setting; id 0 clears it, any other value makes that user unit the
	/// favorite.
	/// </summary>
	private IEnumerator ConnectFavoriteUnit(long id) {
		// 戻るボタンにイベントをセット
		Singleton<BackButtonManager>.Instance.SetEneble(false);

		// パラメータセット
		Dictionary<string, string> QueryParams = new Dictionary<string, string> ();
		// The id is sent as the unit_id query parameter.
		QueryParams.Add ("unit_id", id.ToString ());

		// 通信中の処理
		Singleton<GameDataManager>.Instance.isConnect = true;
		// A small loading window is shown while the request runs.
		Singleton<GameUIManager>.Instance.ctrlLoading.MakeSmallLoadingWindow(LoadingController.LoadType.Connect);

		// 通信開始
		using (var data = Singleton<NetworkManager>.Instance.Download (Singleton<GameDataManager>.Instance.GetServerProgramPath () + "api/user/favorite/unit/set", QueryParams, true, true)) {

			// 通信完了まで待つ
			while (!data.IsDone) {
				// Polls once per frame until the download reports done.
				yield return 0;
			}

			// エラー出て無かったら実行
			if (data.Error == null) {
				// On success, the connect flag and loading window are cleared and the favorite
				// marker is recomputed from userData.FavoriteUnitId, which this method does not
				// assign.
				Singleton<GameDataManager>.Instance.isConnect = false;
				Singleton<GameUIManager>.Instance.ctrlLoading.DestroyLoadingWindow();
				FavoriteImage.SetActive(CtrlDetail.CtrlData.IsMyUnit && Singleton<GameDataManager>.Instance.userData.FavoriteUnitId == CtrlDetail.CtrlData.Data.id);
			}
		}

		// 戻るボタンにイベントをセット
		Singleton<BackButtonManager>.Instance.SetEneble(true);
	}

	/*
		クリア済みの未所持ユニットを見る為の処理
	*/

	//各テキストのセット
	private void SetTextNotOwnUnit() {
		// A unit that is not owned is shown at level 1, with the max level from the rarity master
		// and base stats from UnitData.
		UnitNameText.text = CtrlDetail.CtrlData.UnitData.nickname + CtrlDetail.CtrlData.UnitData.name;
		UnitLvText.text = "1";
		UnitMaxLvText.text = CacheManager.RarityMasterData[CtrlDetail.CtrlData.UnitData.rarity.ToString()].max_lv.ToString();
		HpValueText.text = CtrlDetail.CtrlData.UnitData.hp.ToString();
		AtkValueText.text = CtrlDetail.CtrlData.UnitData.atk.ToString();
		AgiValueText.text = CtrlDetail.CtrlData.UnitData.agi.ToString();
		// Experience to next level is the level 1 threshold.
		ExpValueText.text = CacheManager.UnitExpMasterData["1"].exp.ToString();
		PropertyText01.text = CacheManager.UnitMasterData[CtrlDetail.CtrlData.UnitData.id.ToString()].Characteristic1;
		PropertyText02.text = CacheManager.UnitMasterData[CtrlDetail.CtrlData.UnitData.id.ToString()].Characteristic2;
		PropertyText03.text = CacheManager.UnitMasterData[CtrlDetail.CtrlData.UnitData.id.ToString()].Characteristic3;
		CvText.text = "CV:" + CtrlDetail.CtrlData.UnitData.cv;
	}

	//各ゲージやアイコンなどのセット
	private void SetOtherDataNotOwnUnit() {

		//レアリティ画像
		for (int i = 0; i < 4; i++) {
			// Same star rule as SetOtherData.
			if (CtrlDetail.CtrlData.UnitData.rarity > i) {
				Rarity[i].SetActive(true);
			} else {
				Rarity[i].SetActive(false);
			}
		}

		//レベルゲージ
		ExpGauge.GetComponent<Slider>().value = 0f;

		//お気に入りユニットの画像表示
		FavoriteImage.SetActive(Singleton<GameDataManager>.Instance.userData.FavoriteUnitId != 0 && Singleton<GameDataManager>.Instance.userUnitData.Data[Singleton<GameDataManager>.Instance.userData.FavoriteUnitId].unitDM.id == CtrlDetail.CtrlData.UnitData.id);
	}

	//未所持ユニットのステータスアップ表示
	public void SetAccessoryStatusNotOwnUnit() {
		// The bonus is computed from master data only and shown as the difference from the base
		// stats.
		UnitParameter unit_param = ComboExtensions.GetUnitParameter(CtrlDetail.CtrlData.UnitData);
		HpAcceText.text = (unit_param.HP - CtrlDetail.CtrlData.UnitData.hp).ToString();
		AtkAcceText.text = (unit_param.Atk - CtrlDetail.CtrlData.UnitData.atk).ToString();
		AgiAcceText.text = (unit_param.Agi - CtrlDetail.CtrlData.UnitData.agi).ToString();
	}

	//未所持ユニットのボタン管理
	private IEnumerator SetNotOwnUnitDetail() {

		// Disables every action that needs an owned unit.
		VoiceButton.interactable = false;
		LvUpButton.interactable = false;
		LimitOverButton.interactable = false;
		EquipButton.interactable = false;
		SkillButton.interactable = false;
		SkinButton.interactable = false;

		//ガチャ詳細用ボタン
		GameObject GachaDetailButtonInstance = Instantiate(GachaDetailButton);
		// The cloned button is parented to this object; its animator is kept in GachaDetailAnim so
		// SetSceneAnimation drives it too.
		GachaDetailButtonInstance.transform.SetParent(transform);
		//アニメーションを最初から適用
		GachaDetailAnim = GachaDetailButtonInstance.GetComponent<Animator>();
		// Flag 1 is set at once so the clone starts in the right animation state.
		GachaDetailAnim.SetInteger("DetailSceneFlag", 1);
		GachaDetailButtonInstance.GetComponent<Button>().interactable = false;

		//ウェイトする
		yield return null;
		// After one frame, the RectTransform is initialised and the layout children are looked up
		// by path; those paths must exist in the prefab.
		Singleton<GameUIManager>.Instance.InitRectTransform(GachaDetailButtonInstance, Vector3.one);
		Transform sub = GachaDetailButtonInstance.transform.FindChild("UnitInfo/SubMenuBtn");
		Transform status = GachaDetailButtonInstance.transform.FindChild("Status/StatusBase");
		Transform ability = status.FindChild("Ability");
		// The zoom, back story, effect list and ability buttons are moved into the clone's layout.
		ImageZoomButton.transform.SetParent(sub);
		BackStoryButton.transform.SetParent(sub);
		ActiveStatusListButton.transform.SetParent(status);
		AbilityButton01.transform.SetParent(ability);
		AbilityButton02.transform.SetParent(ability);
		AbilityButton03.transform.SetParent(ability);
		AbilityButton04.transform.SetParent(ability);
	}

	/*
		UnitModel

		・UnitDetailの一部とGacha詳細で共通
	*/
	
	public void InstanceUnitModel() {
		// Stopping by name first means a second call restarts the load instead of running two
		// loads at once.
		StopCoroutine("InstanceUnitModelCoroutine");
		StartCoroutine("InstanceUnitModelCoroutine");
	}

	//ユニットモデル召喚
	private IEnumerator InstanceUnitModelCoroutine() {

		//ロード
		UnitModelParent = new GameObject();
		// The root is created at the scene root, not under this object.
		UnitModelParent.name = "ModelParent";
		UIAssetLoadController load = UnitModelParent.AddComponent<UIAssetLoadController>();
		load.LoadUIsize = LoadingController.LOAD_UI_SIZE.L48x48BC;
		// A loading placeholder is placed at the root's origin while the model loads.
		GameObject Loader = load.MakeAssetLoadingObj(load.LoadUIsize, UnitModelParent.transform);
		Loader.transform.localPosition = Vector3.zero;

		//ロード起点の武器IDを取得（通常と他ユーザーとで分岐する）
		int weaponID = 0;
		// Weapon shown with the model: none for a unit that is not owned, the first main weapon
		// from user weapon data for the player's own unit, and MainWeaponData[0] for another
		// user's unit; a missing weapon gives 0.
		if (CtrlDetail.CtrlData.isNotOwnUnit) {
			weaponID = 0;
		} else if (CtrlDetail.CtrlData.IsMyUnit) {
			// main_weapon_ids[0] of 0 means no weapon is equipped, so no lookup is made.
			weaponID = CtrlDetail.CtrlData.Data.main_weapon_ids [0] == 0 ? 0 : Singleton<GameDataManager>.Instance.userWeaponData.Data [CtrlDetail.CtrlData.Data.main_weapon_ids [0]].weapon_id;
		} else {
			// A null array or a null first entry both give 0.
			weaponID = CtrlDetail.CtrlData.MainWeaponData == null ? 0 : (CtrlDetail.CtrlData.MainWeaponData [0] == null ? 0 : CtrlDetail.CtrlData.MainWeaponData [0].weapon_id);
		}

		//Load
		UnitAssetPath unitAsset = new UnitAssetPath(CtrlDetail.CtrlData.UnitData.id, CtrlDetail.CtrlData.Data.skin_id);
		// The model is loaded with the chosen weapon under UnitModelParent.
		UnitAndWeapon Unit = Singleton<UnitLoader>.Instance.LoadUnitSpecificAnimAndWeapon(unitAsset, weaponID, null, true, true, UnitModelParent);
		// Layer 13 is applied to everything under the root now, including the placeholder.
		Transform[] childTransforms = UnitModelParent.GetComponentsInChildren<Transform>(true);
		foreach (Transform child in childTransforms) {
			child.gameObject.layer = 13;
		}
		// Polls once per frame until the loader reports done.
		while(!Unit.IsDone)
			yield return 0;

		//Unitを取得して座標を調整
		if (Unit.IsTimeout) {
			// On timeout the coroutine ends here, leaving the placeholder in place.
			yield break;
		}
		// Attached under the placeholder object.
		GameObject UnitModel = Unit.UnitObj;
		UnitModel.transform.parent = Loader.transform;
	    // The model sits at (100, 100) for one frame and is moved to the origin after the yield
	    // below.
	    UnitModel.transform.localPosition = new Vector3( 100f, 100f, 0f );
		UnitModel.transform.localRotation = Quaternion.Euler( 0f, 180f, 0f );
	    // Scaled by 1.13 with x forced positive, e.g. scale (-1, 1, 1) becomes (1.13, 1.13, 1).
	    UnitModel.transform.localScale = new Vector3( Math.Abs( UnitModel.transform.localScale.x * 1.13f ), UnitModel.transform.localScale.y * 1.13f, 1f );
		Animation UnitAnimation = UnitModel.GetComponent<Animation>();
		Animator Anim = UnitModel.GetComponent<Animator>();
		if( Anim != null )
		{
			// WorldSpaceEffect is switched off only when the model has an Animator.
			Anim.SetBool( "WorldSpaceEffect", false );
		}
		// A second layer pass covers the model's objects attached after the first pass.
		Transform[] childTransforms2 = UnitModelParent.GetComponentsInChildren<Transform>(true);
		foreach (Transform child in childTransforms2) {
			child.gameObject.layer = 13;
		}

		// One frame passes before the model is moved to the origin.
		yield return 0;

		// Moved to the loader's origin after that frame.
		UnitModel.transform.localPosition = new Vector3( 0, 0, 0 );

		//ローダーの削除
		load.DestroyAssetLoadObj();

		//影Obj生成
		GameObject ShadowInstance = (GameObject)Instantiate(UnitShadowPre);
		// The shadow goes under the model's child named "shadow".
		ShadowInstance.transform.SetParent(UnitModel.transform.FindChild("shadow"));
		ShadowInstance.transform.localPosition = new Vector3(0, 0, -1);
		ShadowInstance.transform.localScale = Vector3.one;
		// The shadow is made after both layer passes, so its layer is set here.
		ShadowInstance.layer = 13;
	}

	public void DestroyModel() {
		// Safe to call twice: the null check and the reset make the second call do nothing.
		if (UnitModelParent != null) {
			Destroy(UnitModelParent);
			UnitModelParent = null;
		}
	}

	//ボイスOFF案内ポップアップを表示する
	public void MakeVoiceOffPopup( ) {
		// Loaded from Resources each time the voice-off message is needed.
		var popUp = (GameObject)Instantiate(Resources.Load("Popup01Medium"));
		RectTransform popUpRect = popUp.GetComponent<RectTransform>();
		popUpRect.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
		popUpRect.localPosition = Vector3.zero;
		popUpRect.localScale = Vector3.one;
		// Zero sizeDelta with unit scale puts the popup at the canvas origin.
		popUpRect.sizeDelta = Vector2.zero;
		PopupObjects popObj = popUp.GetComponent<PopupObjects>();
		popObj.titleText.text = "エラー";
		popObj.detailText.text = "ボイスのロードがOFFになっています。\nその他メニュー→オプション内のVOICEロードより\n設定をONにしてください。";
		Button YesButton = popObj.positiveBtn;
		// The positive button's label is set to "OK".
		YesButton.transform.FindChild("Text").GetComponent<Text>().text = "OK";
		if (YesButton != null){
			YesButton.OnClickAsObservable()
				.First()
				.Subscribe(_ => {
					// OK removes the back-key event before the close animation, then destroys the
					// popup once PopupFlag is false.
					Singleton<BackButtonManager>.Instance.DeleteLastEvent();
					popObj.closeAnim.WaitBooleanEndEvent("PopupFlag", false, () => {
						// 念の為オブジェクトを削除しておく
						Destroy(popUp);
					});
				});
		}

		// 端末の戻るボタンを押した時の処理
		Singleton<BackButtonManager>.Instance.SetEvent(this, ()=>{
			// The back key closes the popup the same way, with the OK_SMALL sound.
			popObj.closeAnim.WaitBooleanEndEvent("PopupFlag", false, ()=>{
				// 念の為オブジェクトを削除しておく
				Destroy(popUp);
			});
		}, SE_NAME.OK_SMALL);
	}
}
