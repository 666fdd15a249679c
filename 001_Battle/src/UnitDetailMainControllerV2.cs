/*
 * Drives the main panel of the unit detail screen. Init, or InitNoOwnUnit for a unit the player
 * does not have, fills texts, icons, rarity marks, the experience gauge, ability slots and a 3D
 * model from the shared UnitDetailDataV2 singleton. That singleton holds the user record Data, the
 * master record UnitData and the flags IsMyUnit, IsMulti and isNotOwnUnit. SetButton then wires
 * each control through UniRx. Most controls start a coroutine that adds a blocking collider,
 * disables the back button, drives SceneAnim, waits part of AnimTime, builds a sub-screen through
 * UnitDetailInstanceV2, and often destroys this panel. Popups and sub-screens register close
 * handlers with BackButtonManager and move BackButtonCount up and down in pairs. When the unit
 * belongs to another player in multi-play, equipment comes from the AccessoryData, MainWeaponData
 * and SubWeaponData arrays instead of the local inventory.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using BestHTTP;
using LitJson;
using UniRx;
using UniRx.Triggers;

/// <summary>
/// ユニット詳細シーンのメインコントローラー
/// </summary>
/// <remarks>
///  ユニット詳細シーンの概要について
///    ユニット詳細シーンでは現在表示している3D空間と違い、2D空間でのカメラが設置されているので
///    空間ごとにオブジェクトを配置している。各ボタンの空間移動の際、前のシーン用のゲームオブジェクトのDestroyを行っている
///    外部シーンからの呼び出しのカテゴリがステータスの場合はスキル、武器切り替え問わずガジェット・アビリティまで開くようになる
///    その際カメラの位置が異なるので、初期化前に再度カメラの位置調整を行っている
///  当コントローラの概要について
///    コントローラ内では基本的にユニットデータ(ユーザーデータ含む)はUnitDetailDataV2から取得する
///    また各コントローラの初期化にシーンで利用する全ての情報を入れておく。
///    そのためにシーンが呼び出されるにあたり、呼出し側のデータ構造をなるべく変更してはいけない
///    現在は外部シーン呼出し時にリクエストのみだが、今後外部シーンによって取得データを変更する場合は
///    外部シーンごとに取得データを調整しなければならないので、極力各コントローラそれぞれがデータを取得できるように
///    データ構造の変更を行ってはならない
///
/// </remarks>
public class UnitDetailMainControllerV2 : Singleton<UnitDetailMainControllerV2> {

  /*──　インスタンスメンバー　──*/

  #region ●インスタンスメンバー
  //ボタン
  public Button ImageZoomButton;
  /// <summary>
  /// Each click instantiates the back-story screen, registers a back event and raises
  /// BackButtonCount. The back event lowers the count again and destroys the screen, so the two
  /// steps stay paired.
  /// </summary>
  public Button BackStoryButton;
  /// <summary>
  /// Interactable only for the player's own units. When voice loading is off it is greyed and its
  /// transition and animator are turned off, but it still reacts to clicks and shows the voice-off
  /// popup.
  /// </summary>
  public Button VoiceButton;
  /// <summary>
  /// The accessory buttons listen to the first entry of their EventTrigger, not to onClick. They
  /// only act for another player's unit in multi-play, where they open a read-only accessory popup
  /// for slot 1 or 2.
  /// </summary>
  public Button AccessoryButton01;
  public Button AccessoryButton02;
  /// <summary>
  /// WeaponButton01 asks for main weapon slot 1 and WeaponButton02 asks for sub weapon slot 1,
  /// since both pass slot 1 and differ only in the isMain flag.
  /// </summary>
  public Button WeaponButton01;
  public Button WeaponButton02;
  public Button SkillButton;
  /// <summary>
  /// Disabled for a unit the player does not own and at max level. Otherwise it is interactable
  /// only when IsMyUnit is true.
  /// </summary>
  public Button LvUpButton;
  /// <summary>
  /// May be left unassigned, which is why SetButton checks it for null. Its interactable state and
  /// the max or lock overlays are chosen by the awakening cascade in SetButton.
  /// </summary>
  public Button AwakeButton;
  /// <summary>
  /// Shown only when the unit has reached max_lv while limit_over_num is still below the rarity's
  /// limit_break_value. Once that limit is reached, LvMaxBase is shown instead.
  /// </summary>
  public Button LimitOverButton;
  /// <summary>
  /// The four ability buttons are shown only when the master unit has a nonzero id in the matching
  /// ability slot. Each click opens an ability popup with the title, detail, unlock level and state
  /// captured when SetButton ran.
  /// </summary>
  public Button AbilityButton01;
  public Button AbilityButton02;
  public Button AbilityButton03;
  public Button AbilityButton04;
  public Button AwakeAbilityButton01;
  public Button AwakeAbilityButton02;
  /// <summary>
  /// Change, Remove and Add are wired only for the player's own unit in multi-play. isMultiChange
  /// shows Change and isMultiAdd shows Add. When neither flag is set, all three are hidden.
  /// </summary>
  public Button ChangeUnitButton;
  /// <summary>
  /// Made non-interactable when the shown unit is the current party's leader. Removing it would
  /// otherwise make UnitRemove hand the leader role to another slot.
  /// </summary>
  public Button RemoveUnitButton;
  public Button AddUnitButton;
  /// <summary>
  /// Opens the equipment screen through SetUnitEquip.
  /// </summary>
  public Button EquipButton;
  /// <summary>
  /// Opens the enchant (gadget and ability) list through EffectListButtotnCoroutine, which also
  /// fills its data.
  /// </summary>
  public Button ActiveStatusListButton;
  /// <summary>
  /// Wired only when the unit is the player's own and userSkinData has an entry for the master unit
  /// id. Otherwise it is made non-interactable.
  /// </summary>
  public Button SkinButton;
  /// <summary>
  /// A LimitingDistanceClick rather than a Button. Its OnClick is filtered like the buttons, it
  /// plays a tap sound before opening the stack list, and it is turned off for units the player
  /// does not own.
  /// </summary>
  public LimitingDistanceClick StackAbility;
  /// <summary>
  /// Any value change, on or off, opens one of three confirmation popups chosen by the stored
  /// favorite id. The toggle itself is shown only for the player's own units outside the gacha
  /// scene.
  /// </summary>
  public Toggle FavoriteUnitToggle;

  // テキスト
  public Text UnitNameText;
  public Text UnitLvText;
  public Text UnitMaxLvText;
  /// <summary>
  /// The plain stat texts show the stored hp, atk and agi. The matching Acce texts show how far the
  /// computed parameter differs from those stored values.
  /// </summary>
  public Text HpValueText;
  public Text HpAcceText;
  public Text AtkValueText;
  public Text AtkAcceText;
  public Text AgiValueText;
  public Text AgiAcceText;
  /// <summary>
  /// The three property texts show Characteristic1 to 3 from the UnitMasterData record keyed by the
  /// master unit id.
  /// </summary>
  public Text PropertyText01;
  public Text PropertyText02;
  public Text PropertyText03;
  /// <summary>
  /// Shows the experience still needed for the next level: the level's threshold from
  /// UnitExpMasterData minus the current exp, or 0 at max level.
  /// </summary>
  public Text ExpValueText;
  public Text AbilityText01;
  public Text AbilityText02;
  public Text AbilityText03;
  public Text AbilityText04;
  /// <summary>
  /// Shows how many skills can be upgraded right now, as counted by SetSkillUpGradeBaloon.
  /// </summary>
  public Text InfoBaloonText;
  public Text CvText;
  /// <summary>
  /// Shows the comprehensive value from SetComprehensivePower. For a unit the player does not own
  /// it is fixed to 0.
  /// </summary>
  public Text SynthesisValueText;
  /// <summary>
  /// Optional. When assigned and an event comprehension bonus applies, it shows the enchant bonus
  /// in parentheses.
  /// </summary>
  public Text BonusValueText;
  /// <summary>
  /// These two texts show the attack and defense percentages derived from the light threshold, or
  /// "-%" when a value rounds to zero.
  /// </summary>
  public Text AtkBonusValueText;
  public Text DefBonusValueText;
  /// <summary>
  /// Written only when the unit has a non-super awakening. AwakeIcon01 then shows this level.
  /// </summary>
  public Text AwakeLvText;

  //RawImage
  public RawImage UnitImage;

  //Image
  public Image JobIcon;
  public Image JobNameImage;
  /// <summary>
  /// Filled from the Element sprite list, indexed by the master unit's use_element. The list must
  /// therefore have an entry for every element value in use.
  /// </summary>
  public Image ElementTypeIconImage;

  ///背景ロック用オブジェクト
  public GameObject AbilityLock01;
  public GameObject AbilityLock02;
  public GameObject AbilityLock03;
  public GameObject AbilityLock04;

  ///戻り・進むメニューボタン
  public GameObject MultiButton;

  /// レア度アイコン
  public GameObject[] Rarity = new GameObject[4];
  /// ポジションアイコン
  public UIAssetLoadController[] EquipIcon = new UIAssetLoadController[2];
  /// メインウエポンアイコン
  public WeaponIconController[] MainWeaponIcon = new WeaponIconController[1];
  /// サブウェポンアイコン
  public WeaponIconController[] SubWeaponIcon = new WeaponIconController[2];
  /// レベルマックスのベースオブジェクト
  public GameObject LvMaxBase;
  /// レベルマックスのベースオブジェクト
  public GameObject AwakeMaxBase;
  /// 覚醒ロックのベースオブジェクト
  public GameObject LockAwakeBase;
  /// 覚醒ロックのテキスト
  public Text LockAwakeText;

  /// スキル強化可能状態のベースオブジェクト
  public GameObject InfoBaloon;
  /// お気に入り
  public GameObject FavoriteImage;
  /// マルチ
  public GameObject MultiUnitObject;
  /// ユーザー
  public GameObject UserUnitObject;

  /// UnitModel
  public GameObject UnitModel;
  /// <summary>
  /// Root object made by InstanceUnitModelCoroutine at the scene root, not under this panel. It is
  /// destroyed on reload, in DestroyModel and in OnDestroy.
  /// </summary>
  public GameObject UnitModelParent;

  /// スキル完了
  public GameObject CompleteObject;

  /// 覚醒クラス
  public GameObject AwakeIcon01;
  /// <summary>
  /// Shown instead of AwakeIcon01 when the awakening master record of the unit has
  /// super_awakening_flag equal to 1.
  /// </summary>
  public GameObject AwakeIcon02;

  /// [>=覚醒1]
  public Sprite AwakeningAbility;
  /// 覚醒不可ロック
  public GameObject LockAwakeObject;

  /// 評価値ボーナス
  public GameObject AtkBonus;
  /// <summary>
  /// Turned on together with AtkBonus only when the light buff gives a nonzero attack or defense
  /// value.
  /// </summary>
  public GameObject DefBonus;

  /// スタック系
  public GameObject StackContent;

  /// 経験値ゲージ
  public Slider ExpGauge;

  /// モデルの影
  public GameObject UnitShadowPre;

  /// 編成のアクセサリー
  public AccessoryViewV2 AccessoryView01;
  /// <summary>
  /// Accessory views are filled only for another player's unit in multi-play. An empty slot or an
  /// accessory_id of 0 calls SetNull.
  /// </summary>
  public AccessoryViewV2 AccessoryView02;
  /// <summary>
  /// Overlay prefab instantiated under this panel for gacha views and for units the player does not
  /// own. Several buttons are moved into it afterwards.
  /// </summary>
  public GameObject GachaDetailButton;
  /// <summary>
  /// Null until an overlay is created. SetSceneAnimation then mirrors every DetailSceneFlag value
  /// into it as well as into SceneAnim.
  /// </summary>
  public Animator GachaDetailAnim;
  #endregion

  /*──　メソッド（UnityMessage）　──*/
  #region ●メソッド（UnityMessage）
  protected override void OnDestroy() {
    // The model root was created at the scene root, so it is not destroyed with this panel. It has
    // to be removed here before the base singleton cleanup.
    DestroyModel();
    base.OnDestroy();
  }
  /// <summary>
  /// Runs after all Update calls each frame and copies UnitModel's world position into the model
  /// root, so the root follows UnitModel. UnitModel must be assigned whenever a root exists.
  /// </summary>
  private void LateUpdate () {
    if (UnitModelParent != null) {
      UnitModelParent.transform.position = UnitModel.transform.position;
    }
	}
  #endregion
  
  /*──　メソッド（パブリック）　──*/
  #region ●メソッド（パブリック）
  public Animator SceneAnim;
  /// <summary>
  /// Total length of one panel transition. Most button coroutines wait half of it (0.15s) before
  /// building the next screen and half again before cleaning up.
  /// </summary>
  private float AnimTime = 0.3f;

  /// <summary>
  /// 初期化
  /// </summary>
  public void Init() {

    // Order matters. SetOtherData fills UnitSkinIds before SetAccessoryStatus passes them to the
    // parameter calculation, and SetText computes the comprehensive value before the model is
    // loaded last.
    Singleton<GameSceneManager>.Instance.ChangeHeaderName(HEADER_NAME.Unit_Detail);

    SetButton();
    SetText();
    SetRawImage();
    SetImage();
    SetOtherData();
    SetAccessoryStatus();
    SetAccessory();
    SetEquipItemData();
    InstanceUnitModel();

    return;
  }
  /// <summary>
  /// Same sequence as Init, but the text, other-data and status steps read the master record at
  /// level 1 instead of a user record. SetAccessory and SetEquipItemData return at once because
  /// isNotOwnUnit is set.
  /// </summary>
  public void InitNoOwnUnit() {

    Singleton<GameSceneManager>.Instance.ChangeHeaderName(HEADER_NAME.Unit_Detail);

    SetButton();
    SetTextNotOwnUnit();
    SetRawImage();
    SetImage();
    SetOtherDataNotOwnUnit();
    SetAccessoryStatusNotOwnUnit();
    SetAccessory();
    SetEquipItemData();
    InstanceUnitModel();

    return;
  }

  /// <summary>
  /// ボタンの設定
  /// </summary>
  private void SetButton() {

    #region ●画像クリックイベントのセット
    // The First(filter).Repeat() chain used on every button takes only a click made with fewer
    // than two touches and with Escape not held, then completes and subscribes again. Clicks
    // during multi-touch or while Escape is down are dropped.
    ImageZoomButton.OnClickAsObservable()
      .First(x => Input.touchCount < 2 && !(Input.GetKey(KeyCode.Escape)))
      .Repeat()
      .Subscribe(_ => {
        // The zoom view is registered with BackButtonManager so the hardware back action destroys
        // it again.
        Singleton<UnitDetailInstanceV2>.Instance.InstanceSightUnit();
        Singleton<BackButtonManager>.Instance.SetEvent(
          this,
          Singleton<UnitDetailInstanceV2>.Instance.DestroySightUnit
        );
        /// モデル表示
        SightUnitObjectsV2 ctrl = Singleton<UnitDetailObjectV2>.Instance.SightUnit.GetComponent<SightUnitObjectsV2>();
        // A unit the player does not own has no user record, so skin 0 is used instead of
        // Data.skin_id.
        ctrl.SetImage(Singleton<UnitDetailDataV2>.Instance.UnitData.id, (Singleton<UnitDetailDataV2>.Instance.isNotOwnUnit) ? 0 : Singleton<UnitDetailDataV2>.Instance.Data.skin_id);
        /// 戻る
        ctrl.BackButton.OnClickAsObservable().Subscribe(x => {
          Singleton<BackButtonManager>.Instance.PushBackButton();
        });
      });
    #endregion
    #region ●戻るイベント
    BackStoryButton.OnClickAsObservable()
      .First(x => Input.touchCount < 2 && !(Input.GetKey(KeyCode.Escape)))
      .Repeat()
      .Subscribe(_ => {
        Singleton<UnitDetailInstanceV2>.Instance.InstanceBackStory();
        Singleton<BackButtonManager>.Instance.SetEvent(
        this,
        () => {
          Singleton<UnitDetailDataV2>.Instance.BackButtonCount--;
          Singleton<UnitDetailInstanceV2>.Instance.DestroyBackStory();
        }
      );
        // Raised after the back event is registered. The registered lambda lowers the count again
        // when the story is closed.
        Singleton<UnitDetailDataV2>.Instance.BackButtonCount++;
        BackStoryControllerV2 ctrl = Singleton<UnitDetailObjectV2>.Instance.BackStory.GetComponent<BackStoryControllerV2>();
        /// モデル表示
        ctrl.SetBackStory(Singleton<UnitDetailDataV2>.Instance.UnitData.id);
        /// 戻る
        ctrl.BackButton.OnClickAsObservable().Subscribe(x => {
          Singleton<BackButtonManager>.Instance.PushBackButton();
        });
      });
    #endregion
    #region ●ボイスシーンへ移動するイベント
    VoiceButton.OnClickAsObservable()
      .First(x => Input.touchCount < 2 && !(Input.GetKey(KeyCode.Escape)))
      .Repeat()
      .Subscribe(_ => {
        // Started by name, so the coroutine runs even when voice loading is off, and can then show
        // the voice-off popup.
        StartCoroutine("VoiceButtotnCoroutine");
      });
    // These lines set the button's look once, at SetButton time, from the current voice-loading
    // setting.
    VoiceButton.interactable = Singleton<UnitDetailDataV2>.Instance.IsMyUnit;
    if(!Singleton<CriSoundManager>.Instance.GetIsLoadVoice()) {
      VoiceButton.transition = Selectable.Transition.None;
      VoiceButton.animator.enabled = false;
      VoiceButton.image.color = Color.gray;
    }
    #endregion
    #region ●アクセサリー装備変更シーンへ移動するイベント
    // triggers[0] assumes the EventTrigger on each accessory button has at least one entry
    // configured.
    AccessoryButton01.GetComponent<EventTrigger>().triggers[0].callback.AsObservable().Subscribe(_ => {
      DownNoMyunitAccessoryData(1);
    });

    AccessoryButton02.GetComponent<EventTrigger>().triggers[0].callback.AsObservable().Subscribe(_ => {
      DownNoMyunitAccessoryData(2);
    });
    #endregion
    #region ●ウェポン強化シーンへ移動するイベント
    WeaponButton01.OnClickAsObservable()
      .First(x => Input.touchCount < 2 && !(Input.GetKey(KeyCode.Escape)))
      .Repeat()
      .Subscribe(_ => {
        // The slot number is 1-based. DownNoMyunitWeaponData subtracts one to index the weapon
        // arrays.
        DownNoMyunitWeaponData(1, true);
      });

    WeaponButton02.OnClickAsObservable()
      .First(x => Input.touchCount < 2 && !(Input.GetKey(KeyCode.Escape)))
      .Repeat()
      .Subscribe(_ => {
        DownNoMyunitWeaponData(1, false);
      });
    #endregion
    #region ●スキル強化シーンへ移動するイベント
    SkillButton.OnClickAsObservable()
      .First(x => Input.touchCount < 2 && !(Input.GetKey(KeyCode.Escape)))
      .Repeat()
      .Subscribe(_ => {
        // The skill screen keeps this panel alive. Its EndAction refreshes the balloon and plays
        // the return animation.
        StartCoroutine("SkillButtotnCoroutine");
      });
    #endregion
    #region ●ユニットレベル強化シーンに移動するイベント
    LvUpButton.OnClickAsObservable()
      .First(x => Input.touchCount < 2 && !(Input.GetKey(KeyCode.Escape)))
      .Repeat()
      .Subscribe(_ => {
        StartCoroutine("LvUpButtotnCoroutine");
      });
    #endregion
    #region ●限界突破
    LimitOverButton.OnClickAsObservable()
      .First(x => Input.touchCount < 2 && !(Input.GetKey(KeyCode.Escape)))
      .Repeat()
      .Subscribe(_ => {
        // In multi-play, CheckPlayerReady returning true blocks the limit break, as it does for
        // the change and remove buttons.
        if (Singleton<UnitDetailDataV2>.Instance.IsMulti) {
          if (new LobbyString().CheckPlayerReady()) { return; }
        }
        Singleton<UnitDetailInstanceV2>.Instance.InstanceBreakLimit();
        // Type must be set before Init so the limit-break controller knows it was opened from this
        // screen.
        Singleton<BreakLimitControllerV3>.Instance.Type = BreakLimitControllerV3.LimitBreakType.UNIT_DETAIL;
        Singleton<BreakLimitControllerV3>.Instance.Init(Singleton<UnitDetailDataV2>.Instance.Data);
      });
    #endregion
    #region ●変更ボタン有効無効判定
    // Example: level 80, max_lv 80, limit_break_value 3 for the rarity, limit_over_num 1. The LvUp
    // button is disabled and the LimitOver button is shown for the player's own unit. With
    // limit_over_num 3 the LvMaxBase overlay is shown instead.
    if(Singleton<UnitDetailDataV2>.Instance.isNotOwnUnit) {
      LvUpButton.interactable = false;
    }
    else if (Singleton<UnitDetailDataV2>.Instance.Data.level >=
      Singleton<UnitDetailDataV2>.Instance.Data.max_lv
    ) {
      LvUpButton.interactable = false;
      if (CacheManager.RarityMasterData[Singleton<UnitDetailDataV2>.Instance.UnitData.rarity.ToString()].limit_break_value <= Singleton<UnitDetailDataV2>.Instance.Data.limit_over_num){
        LvMaxBase.SetActive(Singleton<UnitDetailDataV2>.Instance.IsMyUnit);
      } else {
        LimitOverButton.gameObject.SetActive(Singleton<UnitDetailDataV2>.Instance.IsMyUnit);
      }
    }
    else {
      LvUpButton.interactable = Singleton<UnitDetailDataV2>.Instance.IsMyUnit;
    }
    #endregion

    ///能力ボタンタッチ時のイベントセット

    int ability01UnitUnlockId;
    UnitUnlockDataModel ability01UnitUnlockDataM;
    AbilityDataModel ability01DataM;
    // Slot 1 of four identical blocks. GetUnitUnlockId gives the unlock level for this ability
    // slot, and that level is used as the key into the same rarity's unlock table. The ability
    // counts as unlocked only for an owned unit whose level has reached it.
    if (Singleton<UnitDetailDataV2>.Instance.UnitData.ability01 != 0) {
      ability01UnitUnlockId = GetUnitUnlockId(1);

      // Throws if the rarity table has no entry for the returned key. This includes the key "0"
      // that GetUnitUnlockId returns when no entry flags this slot.
      ability01UnitUnlockDataM =
        CacheManager.UnitUnlockMasterData[
          Singleton<UnitDetailDataV2>.Instance.UnitData.rarity.ToString()][ability01UnitUnlockId.ToString()];

      // The default title and detail come from the master ability. The awakening branch below may
      // replace them so the popup matches the ability shown.
      string Ability01Detail = CacheManager.AbilityMasterData[Singleton<UnitDetailDataV2>.Instance.UnitData.ability01.ToString()].comment;
      string Ability01Title = CacheManager.AbilityMasterData[Singleton<UnitDetailDataV2>.Instance.UnitData.ability01.ToString()].name;
      string Ability01Lv = ability01UnitUnlockDataM.lv.ToString();
      // Starts as "開放済み" and becomes "未開放" in the locked branch. The popup shows this value as the
      // unlock state.
      string Ability01State = "開放済み";

      // Unlocked case: the lock cover is hidden and the name is shown.
      if (!Singleton<UnitDetailDataV2>.Instance.isNotOwnUnit &&
        Singleton<UnitDetailDataV2>.Instance.Data.level >= ability01UnitUnlockDataM.lv
      ) {
        AbilityLock01.SetActive(false);
        AbilityText01.gameObject.SetActive(true);
        AbilityText01.text = CacheManager.AbilityMasterData[Singleton<UnitDetailDataV2>.Instance.UnitData.ability01.ToString()].name;
        #region 覚醒によるアビリティ追加
        // Awakening override: if UnitAwakeningMasterData has an entry for this unit at its current
        // awake level with a nonzero ability01, that ability's name and comment replace the
        // defaults and the button gets the AwakeningAbility sprite.
        if (CacheManager.UnitAwakeningMasterData.ContainsKey(Singleton<UnitDetailDataV2>.Instance.Data.unit_id.ToString())) {
          if (CacheManager.UnitAwakeningMasterData[Singleton<UnitDetailDataV2>.Instance.Data.unit_id.ToString()].ContainsKey(Singleton<UnitDetailDataV2>.Instance.Data.awake.ToString())) {
            if (CacheManager.UnitAwakeningMasterData[Singleton<UnitDetailDataV2>.Instance.Data.unit_id.ToString()][Singleton<UnitDetailDataV2>.Instance.Data.awake.ToString()].ability01 != 0) {
              ability01DataM = CacheManager.AbilityMasterData[CacheManager.UnitAwakeningMasterData[Singleton<UnitDetailDataV2>.Instance.Data.unit_id.ToString()][Singleton<UnitDetailDataV2>.Instance.Data.awake.ToString()].ability01.ToString()];
              AbilityText01.text = ability01DataM.name;
              Ability01Detail = ability01DataM.comment;
              Ability01Title = ability01DataM.name;
              AbilityButton01.GetComponent<Image>().sprite = AwakeningAbility;
            }
          }
        }
        #endregion

      }
      else {
        // Locked or not-owned slots show an empty name, but the button stays clickable so the
        // unlock level can still be read.
        AbilityText01.text = string.Empty;
        Ability01State = "未開放";
      }
      AbilityButton01.gameObject.SetActive(true);
      // The handler captures the local strings, so the popup shows the values as they were when
      // SetButton ran, not values after a later level-up.
      AbilityButton01.OnClickAsObservable()
        .First(x => Input.touchCount < 2 && !(Input.GetKey(KeyCode.Escape)))
        .Repeat()
        .Subscribe(_ => {
          SetAbilityPopup(Ability01Title, Ability01Detail, Ability01Lv, Ability01State);
        });
    }
    else {
      // A master ability id of 0 means the slot is empty, so the button is hidden entirely.
      AbilityButton01.gameObject.SetActive(false);
    }

    int ability02UnitUnlockId;
    UnitUnlockDataModel ability02UnitUnlockDataM;
    AbilityDataModel ability02DataM;
    // Same steps as slot 1, for ability02, AbilityLock02 and AbilityText02.
    if (Singleton<UnitDetailDataV2>.Instance.UnitData.ability02 != 0) {
      ability02UnitUnlockId = GetUnitUnlockId(2);
      ability02UnitUnlockDataM =
        CacheManager.UnitUnlockMasterData[
          Singleton<UnitDetailDataV2>.Instance.UnitData.rarity.ToString()][ability02UnitUnlockId.ToString()];

      string Ability02Detail = CacheManager.AbilityMasterData[Singleton<UnitDetailDataV2>.Instance.UnitData.ability02.ToString()].comment;
      string Ability02Title = CacheManager.AbilityMasterData[Singleton<UnitDetailDataV2>.Instance.UnitData.ability02.ToString()].name;
      string Ability02Lv = ability02UnitUnlockDataM.lv.ToString();
      string Ability02State = "開放済み";

      if (!Singleton<UnitDetailDataV2>.Instance.isNotOwnUnit &&
        Singleton<UnitDetailDataV2>.Instance.Data.level >= ability02UnitUnlockDataM.lv
      ) {
        AbilityLock02.SetActive(false);
        AbilityText02.gameObject.SetActive(true);
        AbilityText02.text = CacheManager.AbilityMasterData[Singleton<UnitDetailDataV2>.Instance.UnitData.ability02.ToString()].name;
        #region 覚醒によるアビリティ追加
        if (CacheManager.UnitAwakeningMasterData.ContainsKey(Singleton<UnitDetailDataV2>.Instance.Data.unit_id.ToString())) {
          if (CacheManager.UnitAwakeningMasterData[Singleton<UnitDetailDataV2>.Instance.Data.unit_id.ToString()].ContainsKey(Singleton<UnitDetailDataV2>.Instance.Data.awake.ToString())) {
            if (CacheManager.UnitAwakeningMasterData[Singleton<UnitDetailDataV2>.Instance.Data.unit_id.ToString()][Singleton<UnitDetailDataV2>.Instance.Data.awake.ToString()].ability02 != 0) {
              ability02DataM = CacheManager.AbilityMasterData[CacheManager.UnitAwakeningMasterData[Singleton<UnitDetailDataV2>.Instance.Data.unit_id.ToString()][Singleton<UnitDetailDataV2>.Instance.Data.awake.ToString()].ability02.ToString()];
              AbilityText02.text = ability02DataM.name;
              Ability02Detail = ability02DataM.comment;
              Ability02Title = ability02DataM.name;
              AbilityButton02.GetComponent<Image>().sprite = AwakeningAbility;
            }
          }
        }
        #endregion
      }
      else {
        AbilityText02.text = string.Empty;
        Ability02State = "未開放";
      }
      AbilityButton02.gameObject.SetActive(true);
      AbilityButton02.OnClickAsObservable()
        .First(x => Input.touchCount < 2 && !(Input.GetKey(KeyCode.Escape)))
        .Repeat()
        .Subscribe(_ => {
          SetAbilityPopup(Ability02Title, Ability02Detail, Ability02Lv, Ability02State);
        });
    }
    else {
      AbilityButton02.gameObject.SetActive(false);
    }

    int ability03UnitUnlockId;
    UnitUnlockDataModel ability03UnitUnlockDataM;
    AbilityDataModel ability03DataM;
    // Same steps as slot 1, for ability03.
    if (Singleton<UnitDetailDataV2>.Instance.UnitData.ability03 != 0) {
      ability03UnitUnlockId = GetUnitUnlockId(3);
      ability03UnitUnlockDataM =
        CacheManager.UnitUnlockMasterData[
          Singleton<UnitDetailDataV2>.Instance.UnitData.rarity.ToString()][ability03UnitUnlockId.ToString()];

      string Ability03Detail = CacheManager.AbilityMasterData[Singleton<UnitDetailDataV2>.Instance.UnitData.ability03.ToString()].comment;
      string Ability03Title = CacheManager.AbilityMasterData[Singleton<UnitDetailDataV2>.Instance.UnitData.ability03.ToString()].name;
      string Ability03Lv = ability03UnitUnlockDataM.lv.ToString();
      string Ability03State = "開放済み";

      if (!Singleton<UnitDetailDataV2>.Instance.isNotOwnUnit &&
        Singleton<UnitDetailDataV2>.Instance.Data.level >= ability03UnitUnlockDataM.lv
      ) {
        AbilityLock03.SetActive(false);
        AbilityText03.gameObject.SetActive(true);
        AbilityText03.text = CacheManager.AbilityMasterData[Singleton<UnitDetailDataV2>.Instance.UnitData.ability03.ToString()].name;
        #region 覚醒によるアビリティ追加
        if (CacheManager.UnitAwakeningMasterData.ContainsKey(Singleton<UnitDetailDataV2>.Instance.Data.unit_id.ToString())) {
          if (CacheManager.UnitAwakeningMasterData[Singleton<UnitDetailDataV2>.Instance.Data.unit_id.ToString()].ContainsKey(Singleton<UnitDetailDataV2>.Instance.Data.awake.ToString())) {
            if (CacheManager.UnitAwakeningMasterData[Singleton<UnitDetailDataV2>.Instance.Data.unit_id.ToString()][Singleton<UnitDetailDataV2>.Instance.Data.awake.ToString()].ability03 != 0) {
              ability03DataM = CacheManager.AbilityMasterData[CacheManager.UnitAwakeningMasterData[Singleton<UnitDetailDataV2>.Instance.Data.unit_id.ToString()][Singleton<UnitDetailDataV2>.Instance.Data.awake.ToString()].ability03.ToString()];
              AbilityText03.text = ability03DataM.name;
              Ability03Detail = ability03DataM.comment;
              Ability03Title = ability03DataM.name;
              AbilityButton03.GetComponent<Image>().sprite = AwakeningAbility;
            }
          }
        }
        #endregion
      }
      else {
        AbilityText03.text = string.Empty;
        Ability03State = "未開放";
      }
      AbilityButton03.gameObject.SetActive(true);
      AbilityButton03.OnClickAsObservable()
        .First(x => Input.touchCount < 2 && !(Input.GetKey(KeyCode.Escape)))
        .Repeat()
        .Subscribe(_ => {
          SetAbilityPopup(Ability03Title, Ability03Detail, Ability03Lv, Ability03State);
        });
    }
    else {
      AbilityButton03.gameObject.SetActive(false);
    }

    int ability04UnitUnlockId;
    UnitUnlockDataModel ability04UnitUnlockDataM;
    AbilityDataModel ability04DataM;
    // Same steps as slot 1, for ability04.
    if (Singleton<UnitDetailDataV2>.Instance.UnitData.ability04 != 0) {
      ability04UnitUnlockId = GetUnitUnlockId(4);
      ability04UnitUnlockDataM =
        CacheManager.UnitUnlockMasterData[
          Singleton<UnitDetailDataV2>.Instance.UnitData.rarity.ToString()][ability04UnitUnlockId.ToString()];

      string Ability04Detail = CacheManager.AbilityMasterData[Singleton<UnitDetailDataV2>.Instance.UnitData.ability04.ToString()].comment;
      string Ability04Title = CacheManager.AbilityMasterData[Singleton<UnitDetailDataV2>.Instance.UnitData.ability04.ToString()].name;
      string Ability04Lv = ability04UnitUnlockDataM.lv.ToString();
      string Ability04State = "開放済み";

      if (!Singleton<UnitDetailDataV2>.Instance.isNotOwnUnit &&
        Singleton<UnitDetailDataV2>.Instance.Data.level >= ability04UnitUnlockDataM.lv
      ) {
        AbilityLock04.SetActive(false);
        AbilityText04.gameObject.SetActive(true);
        AbilityText04.text = CacheManager.AbilityMasterData[Singleton<UnitDetailDataV2>.Instance.UnitData.ability04.ToString()].name;
        #region 覚醒によるアビリティ追加
        if (CacheManager.UnitAwakeningMasterData.ContainsKey(Singleton<UnitDetailDataV2>.Instance.Data.unit_id.ToString())) {
          if (CacheManager.UnitAwakeningMasterData[Singleton<UnitDetailDataV2>.Instance.Data.unit_id.ToString()].ContainsKey(Singleton<UnitDetailDataV2>.Instance.Data.awake.ToString())) {
            if (CacheManager.UnitAwakeningMasterData[Singleton<UnitDetailDataV2>.Instance.Data.unit_id.ToString()][Singleton<UnitDetailDataV2>.Instance.Data.awake.ToString()].ability04 != 0) {
              ability04DataM = CacheManager.AbilityMasterData[CacheManager.UnitAwakeningMasterData[Singleton<UnitDetailDataV2>.Instance.Data.unit_id.ToString()][Singleton<UnitDetailDataV2>.Instance.Data.awake.ToString()].ability04.ToString()];
              AbilityText04.text = ability04DataM.name;
              Ability04Detail = ability04DataM.comment;
              Ability04Title = ability04DataM.name;
              AbilityButton04.GetComponent<Image>().sprite = AwakeningAbility;
            }
          }
        }
        #endregion

      }
      else {
        AbilityText04.text = string.Empty;
        Ability04State = "未開放";
      }
      AbilityButton04.gameObject.SetActive(true);
      AbilityButton04.OnClickAsObservable()
        .First(x => Input.touchCount < 2 && !(Input.GetKey(KeyCode.Escape)))
        .Repeat()
        .Subscribe(_ => {
          SetAbilityPopup(Ability04Title, Ability04Detail, Ability04Lv, Ability04State);
        });
    }
    else {
      AbilityButton04.gameObject.SetActive(false);
    }
    #region 覚醒アビリティボタンイベントセット
    if (AwakeAbilityButton01 != null) {
      AwakeAbilityButton01.OnClickAsObservable()
        .First(x => Input.touchCount < 2 && !(Input.GetKey(KeyCode.Escape)))
        .Repeat()
        .Subscribe(_ => {
        });
    }
    if (AwakeAbilityButton02 != null) {
      AwakeAbilityButton02.OnClickAsObservable()
        .First(x => Input.touchCount < 2 && !(Input.GetKey(KeyCode.Escape)))
        .Repeat()
        .Subscribe(_ => {
        });
    }
    #endregion
    #region 覚醒ボタンイベントセット
    // Cascade order for owned units. If awakening_flag is 0 or there is no master entry, the
    // button is locked ("覚醒不可"). If there is no entry for awake+1, the max overlay is shown. If
    // the next step is not super, the button is enabled. If it is super, it is enabled only when
    // the unit allows super awakening, and otherwise shows max.
    if(AwakeButton != null) {
      AwakeButton.OnClickAsObservable()
        .First(x => Input.touchCount < 2 && !(Input.GetKey(KeyCode.Escape)))
        .Repeat()
        .Subscribe(_ => {
          StartCoroutine("AwakeButtotnCoroutine");
        });
      // For a unit the player does not own, the lock overlay depends only on whether awakening
      // data exists. The button's interactable state is set later by SetNotOwnUnitDetail.
      if (Singleton<UnitDetailDataV2>.Instance.isNotOwnUnit) {
        if (CacheManager.UnitAwakeningMasterData.ContainsKey(Singleton<UnitDetailDataV2>.Instance.UnitData.id.ToString())) {
          LockAwakeBase.SetActive(false);
        }
        else {
          AwakeMaxBase.SetActive(false);
          LockAwakeBase.SetActive(true);
          LockAwakeText.text = "覚醒不可";
        }
      }
      else if (Singleton<UnitDetailDataV2>.Instance.UnitData.awakening_flag == 0 || !CacheManager.UnitAwakeningMasterData.ContainsKey(Singleton<UnitDetailDataV2>.Instance.UnitData.id.ToString())) {
        AwakeButton.interactable = false;
        AwakeMaxBase.SetActive(false);
        LockAwakeBase.SetActive(true);
        LockAwakeText.text = "覚醒不可";
      }
      else if (!CacheManager.UnitAwakeningMasterData[Singleton<UnitDetailDataV2>.Instance.Data.unit_id.ToString()].ContainsKey((Singleton<UnitDetailDataV2>.Instance.Data.awake + 1).ToString())) {
        AwakeButton.interactable = false;
        AwakeMaxBase.SetActive(true);
        LockAwakeBase.SetActive(false);
      }
      else if (CacheManager.UnitAwakeningMasterData[Singleton<UnitDetailDataV2>.Instance.Data.unit_id.ToString()][(Singleton<UnitDetailDataV2>.Instance.Data.awake + 1).ToString()].super_awakening_flag == 0) {
        AwakeButton.interactable = true;
        AwakeMaxBase.SetActive(false);
        LockAwakeBase.SetActive(false);
      }
      else if (Singleton<UnitDetailDataV2>.Instance.UnitData.super_awakening_flag != 0) {
        AwakeButton.interactable = true;
        AwakeMaxBase.SetActive(false);
        LockAwakeBase.SetActive(false);
      }
      else {
        // Reached when the next step is a super awakening and the master unit's
        // super_awakening_flag is 0. The unit is treated as fully awakened.
        AwakeButton.interactable = false;
        AwakeMaxBase.SetActive(true);
        LockAwakeBase.SetActive(false);
      }
    }
    #endregion
    #region めいん固定ボタン
    // The id comparison picks the popup. Matching the stored favorite offers release (sends 0), no
    // favorite offers registration, and any other favorite offers a change. Both of the latter
    // send this unit's id.
    FavoriteUnitToggle.onValueChanged.AddListener(_ => {
      //固定解除
      if (Singleton<GameDataManager>.Instance.userData.FavoriteUnitId == Singleton<UnitDetailDataV2>.Instance.Data.id) {
        InstanceReleaseFavoriteUnitPopup(
          () => {
            StartCoroutine(ConnectFavoriteUnit(0));
          }
        );
      }
      //新規に固定
      else if (Singleton<GameDataManager>.Instance.userData.FavoriteUnitId == 0) {
        InstanceSetFavoriteUnitPopup(
          () => {
            StartCoroutine(ConnectFavoriteUnit(Singleton<UnitDetailDataV2>.Instance.Data.id));
          }
        );
      }
      //変更
      else {
        InstanceChangeFavoriteUnitPopup(
          () => {
            StartCoroutine(ConnectFavoriteUnit(Singleton<UnitDetailDataV2>.Instance.Data.id));
          }
        );
      }
    });
    // The gacha scene never shows the toggle, even for owned units.
    FavoriteUnitToggle.gameObject.SetActive(
      Singleton<UnitDetailDataV2>.Instance.IsMyUnit &&
      Singleton<GameSceneManager>.Instance.nowSceneName != SCENE_NAME.Gacha
    );
    #endregion
    #region 装備変更イベント設定

    // Multi-play party editing for the player's own unit. A unit the player does not own never
    // reaches this branch.
    if (!Singleton<UnitDetailDataV2>.Instance.isNotOwnUnit && Singleton<UnitDetailDataV2>.Instance.IsMulti && Singleton<UnitDetailDataV2>.Instance.IsMyUnit) {
      MultiButton.SetActive(true);
      /// 変更
      ChangeUnitButton.OnClickAsObservable()
        .First(x => Input.touchCount < 2 && !(Input.GetKey(KeyCode.Escape)))
        .Repeat()
        .Subscribe(_ => {
          // CheckPlayerReady returning true cancels the action, as in the limit-break handler.
          if (new LobbyString().CheckPlayerReady())
            return;
          StartCoroutine("ChangeButtotnCoroutine");
        });
      /// 解除
      RemoveUnitButton.OnClickAsObservable()
        .First(x => Input.touchCount < 2 && !(Input.GetKey(KeyCode.Escape)))
        .Repeat()
        .Subscribe(_ => {
          if (new LobbyString().CheckPlayerReady())
            return;

          StartCoroutine("RemoveButtotnCoroutine");
        });
      /// 追加
      AddUnitButton.OnClickAsObservable()
        .First(x => Input.touchCount < 2 && !(Input.GetKey(KeyCode.Escape)))
        .Repeat()
        .Subscribe(_ => {
          if (new LobbyString().CheckPlayerReady())
            return;
        });
      // Compares against the id returned for the party's current leader index, so the leader
      // cannot be removed here.
      if (Singleton<UnitDetailDataV2>.Instance.CurrentPartyData != null && Singleton<UnitDetailDataV2>.Instance.Data.id ==
        Singleton<UnitDetailDataV2>.Instance.CurrentPartyData.GetleaderId(Singleton<UnitDetailDataV2>.Instance.CurrentPartyData.leaderIndex)
      ) {
        RemoveUnitButton.interactable = false;
      }
      if (Singleton<UnitDetailDataV2>.Instance.isMultiChange) {
        ChangeUnitButton.gameObject.SetActive(true);
        AddUnitButton.gameObject.SetActive(false);
      }
      else if (Singleton<UnitDetailDataV2>.Instance.isMultiAdd) {
        ChangeUnitButton.gameObject.SetActive(false);
        AddUnitButton.gameObject.SetActive(true);
      }
      else {
        ChangeUnitButton.gameObject.SetActive(false);
        AddUnitButton.gameObject.SetActive(false);
        RemoveUnitButton.gameObject.SetActive(false);
      }
    }
    else if (Singleton<UnitDetailDataV2>.Instance.IsMulti && !Singleton<UnitDetailDataV2>.Instance.IsMyUnit) {
      // Another player's unit swaps the user-side objects for the multi-play layout.
      UserUnitObject.SetActive(false);
      MultiUnitObject.SetActive(true);
    }
    #endregion
    /// 装備変更
    EquipButton.OnClickAsObservable()
      .First(x => Input.touchCount < 2 && !(Input.GetKey(KeyCode.Escape)))
      .Repeat()
      .Subscribe(_ => {
        StartCoroutine(SetUnitEquip());
      });
    /// ガジェット / アビリティ ボタン押した時の演出
    ActiveStatusListButton.OnClickAsObservable()
      .First(x => Input.touchCount < 2 && !(Input.GetKey(KeyCode.Escape)))
      .Repeat()
      .Subscribe(_ => {
        StartCoroutine("EffectListButtotnCoroutine");
      });

    /// スタック解放条件ボタンのイベント
    StackAbility.OnClick.AsObservable()
      .First(x => Input.touchCount < 2 && !(Input.GetKey(KeyCode.Escape)))
      .Repeat()
      .Subscribe(_ => {
        // The tap sound is played here because the stack control is not a Button with its own
        // click sound setup.
        Singleton<CriSoundManager>.Instance.PlaySystemSE(
          "TapSoundSE",
          CriSoundModel.buttonNameDic[SE_NAME.OK_SMALL]
        );
        StartCoroutine("StackListButtotnCoroutine");
      });
    /// スキン
    if(
      Singleton<UnitDetailDataV2>.Instance.IsMyUnit &&
      Singleton<GameDataManager>.Instance.userSkinData.Data.ContainsKey(Singleton<UnitDetailDataV2>.Instance.Data.unitDM.id)
    ) {
      SkinButton.OnClickAsObservable()
        .First(x => Input.touchCount < 2 && !(Input.GetKey(KeyCode.Escape)))
        .Repeat()
        .Subscribe(_ =>
        {
          StartCoroutine("SkinButtotnCoroutine");
        });
    }
    else {
      SkinButton.interactable = false;
    }

    //requestの呼出し情報で不要な操作ボタンを使用不可に変更する
    if (Singleton<GameSceneManager>.Instance.nowSceneName == SCENE_NAME.Gacha ||
      Singleton<GameSceneManager>.Instance.nowSceneName == SCENE_NAME.GachaItem
    ) {
      // Gacha scenes take priority over the not-owned check. Both coroutines disable editing
      // buttons and move some buttons into an overlay; only the gacha version keeps the overlay
      // clickable as a back button.
      StartCoroutine(SetGachaDetail());
    }
    else if (Singleton<UnitDetailDataV2>.Instance.isNotOwnUnit) {
      // Unit not owned outside gacha: editing is disabled and the overlay is added. Owned units
      // get the skill balloon instead.
      StartCoroutine(SetNotOwnUnitDetail());
    }
    else if (Singleton<UnitDetailDataV2>.Instance.IsMyUnit){
      // ユニットレベルアップボタンにスキルレベルアップ可能の吹き出しをセット
      SetSkillUpGradeBaloon();
    }
  }

  /// <summary>
  /// Unlike most button coroutines, this one waits a fixed 0.3s (the full AnimTime value) and does
  /// not destroy this panel or the collider. IsDetail is set before Init so the equip screen starts
  /// in detail mode.
  /// </summary>
  private IEnumerator SetUnitEquip ()
  {
    Singleton<BackButtonManager>.Instance.SetEneble(false);
    SetSceneAnimation(2);
    Singleton<UnitDetailInstanceV2>.Instance.InstanceUnitDetailCollider();
    yield return new WaitForSeconds(0.3f);

    GameObject instance = Instantiate(Singleton<UnitDetailObjectV2>.Instance.UnitEquipPre);
    instance.transform.GetComponent<EquipTopController>().IsDetail = true;
    instance.transform.GetComponent<EquipTopController>().Init(Singleton<UnitDetailDataV2>.Instance.Data);
    
    Singleton<BackButtonManager>.Instance.SetEneble(true);
  }

  /// <summary>
  /// The same integer is sent to both animators, so the gacha overlay transitions in step with the
  /// main panel.
  /// </summary>
  public void SetSceneAnimation (int AnimId) {
    SceneAnim.SetInteger("DetailSceneFlag",AnimId);
    if (GachaDetailAnim != null) { GachaDetailAnim.SetInteger("DetailSceneFlag",AnimId); }
  }
     
  #region ボタンコルーチン

  /// <summary>
  /// Accessory screen transition: it uses half waits around AccessoryControllerV2.Init, which
  /// receives the slot, the user unit id and the shared AccessoryAction callback, then destroys
  /// this panel.
  /// </summary>
  private IEnumerator AcceButtonCoroutine(int slotType) {
    Singleton<UnitDetailInstanceV2>.Instance.InstanceUnitDetailCollider();
    Singleton<BackButtonManager>.Instance.SetEneble(false);
    SetSceneAnimation(2);
    yield return new WaitForSeconds(AnimTime / 2);
    /// アクセサリ初期化
    AccessoryControllerV2.Instance.Init(slotType,
      Singleton<UnitDetailDataV2>.Instance.Data.id,
      Singleton<UnitDetailDataV2>.Instance.AccessoryAction);

    AccessoryControllerV2.Instance.SetDetailBackButtonEvent();

    yield return new WaitForSeconds(AnimTime / 2);

    Singleton<UnitDetailInstanceV2>.Instance.DestroyUnitDetailMain();
    Singleton<UnitDetailInstanceV2>.Instance.DestroyUnitDetailCollider();
    // tutoArtifact values 2 and 3 open a tutorial guide of a different type. The back button is
    // then left disabled, so the guide decides when back is allowed again.
    if (Singleton<GameDataManager>.Instance.userData.tutoArtifact == 2) {
      Singleton<UnitDetailObjectV2>.Instance.TutorialGuide = Singleton<UnitDetailInstanceV2>.Instance.InstanceTutorialGuide();
      Singleton<UnitDetailObjectV2>.Instance.TutorialGuide.GetComponent<TutorialGuideController>().Init(TutorialGuideController.GuideType.ARTIFACT_STR);
    } else if (Singleton<GameDataManager>.Instance.userData.tutoArtifact == 3) { 
      Singleton<UnitDetailObjectV2>.Instance.TutorialGuide = Singleton<UnitDetailInstanceV2>.Instance.InstanceTutorialGuide();
      Singleton<UnitDetailObjectV2>.Instance.TutorialGuide.GetComponent<TutorialGuideController>().Init(TutorialGuideController.GuideType.ARTIFACT_2);
    } else {
      Singleton<BackButtonManager>.Instance.SetEneble(true);
    }
  }

  /// <summary>
  /// With voice loading off, only the popup is shown and no transition starts.
  /// </summary>
  private IEnumerator VoiceButtotnCoroutine() {
    if (!Singleton<CriSoundManager>.Instance.GetIsLoadVoice()) {
      //ボイスOFFの表示
      MakeVoiceOffPopup();
      yield break;
    }
    // The collider is placed before the animation so input is blocked for the whole transition.
    // The voice list is built at the half point and this panel is kept.
    Singleton<UnitDetailInstanceV2>.Instance.InstanceUnitDetailCollider();
    Singleton<BackButtonManager>.Instance.SetEneble(false);
    SetSceneAnimation(3);
    yield return new WaitForSeconds(AnimTime / 2);
    Singleton<UnitDetailInstanceV2>.Instance.InstanceVoiceList();
    Singleton<UnitDetailVoiceController>.Instance.Init();
    yield return new WaitForSeconds(AnimTime / 2);
    Singleton<UnitDetailInstanceV2>.Instance.DestroyUnitDetailCollider();
    Singleton<BackButtonManager>.Instance.SetEneble(true);
  }

  /// <summary>
  /// The level-up controller gets isDetail, the user record and this screen's camera before Init,
  /// since Init uses them.
  /// </summary>
  private IEnumerator LvUpButtotnCoroutine() {
    Singleton<UnitDetailInstanceV2>.Instance.InstanceUnitDetailCollider();
    Singleton<BackButtonManager>.Instance.SetEneble(false);
    SetSceneAnimation(5);
    yield return new WaitForSeconds(AnimTime / 2);
    Singleton<UnitDetailInstanceV2>.Instance.InstanceUnitLvUp();
    Singleton<UnitLvUpControllerV2>.Instance.isDetail = true;
    Singleton<UnitLvUpControllerV2>.Instance.UnitData = Singleton<UnitDetailDataV2>.Instance.Data;
    Singleton<UnitLvUpControllerV2>.Instance.CameraList.Add(Singleton<UnitDetailObjectV2>.Instance.UnitDetailCamera.GetComponent<Camera>());
    Singleton<UnitLvUpControllerV2>.Instance.Init();
    yield return new WaitForSeconds(AnimTime / 2);
    Singleton<UnitDetailInstanceV2>.Instance.DestroyUnitDetailMain();
    Singleton<UnitDetailInstanceV2>.Instance.DestroyUnitDetailCollider();
    Singleton<BackButtonManager>.Instance.SetEneble(true);
  }
  /// <summary>
  /// Same pattern as the level-up transition, for the awakening controller.
  /// </summary>
  private IEnumerator AwakeButtotnCoroutine() {
    Singleton<UnitDetailInstanceV2>.Instance.InstanceUnitDetailCollider();
    Singleton<BackButtonManager>.Instance.SetEneble(false);
    SetSceneAnimation(5);
    yield return new WaitForSeconds(AnimTime / 2);
    /// 覚醒のロジック
    Singleton<UnitDetailInstanceV2>.Instance.InstanceUnitAwake();
    Singleton<UnitAwakeController>.Instance.isDetail = true;
    Singleton<UnitAwakeController>.Instance.UnitData = Singleton<UnitDetailDataV2>.Instance.Data;
    Singleton<UnitAwakeController>.Instance.CameraList.Add(Singleton<UnitDetailObjectV2>.Instance.UnitDetailCamera.GetComponent<Camera>());
    Singleton<UnitAwakeController>.Instance.Init();
    yield return new WaitForSeconds(AnimTime / 2);
    Singleton<UnitDetailInstanceV2>.Instance.DestroyUnitDetailMain();
    Singleton<UnitDetailInstanceV2>.Instance.DestroyUnitDetailCollider();
    Singleton<BackButtonManager>.Instance.SetEneble(true);
  }
  private IEnumerator SkillButtotnCoroutine() {
    // In the gacha scenes the UI back button is turned on before the skill screen opens.
    if (Singleton<GameSceneManager>.Instance.nowSceneName == SCENE_NAME.Gacha  ||
      Singleton<GameSceneManager>.Instance.nowSceneName == SCENE_NAME.GachaItem
    ) {
      Singleton<BackButtonManager>.Instance.UIBackButtonOnOff(true);
    }
    Singleton<UnitDetailInstanceV2>.Instance.InstanceUnitDetailCollider();
    Singleton<BackButtonManager>.Instance.SetEneble(false);
    SetSceneAnimation(5);
    yield return new WaitForSeconds(AnimTime / 2);

    /// スキル強化シーン初期化処理
    Singleton<UnitDetailInstanceV2>.Instance.InstanceSkillDetail();
    Singleton<SkillUpGradeControllerV3>.Instance.CtrlData.UnitData = Singleton<UnitDetailDataV2>.Instance.Data;
    Singleton<SkillUpGradeControllerV3>.Instance.CtrlData.isDetail = true;
    // GetSkillData runs after UnitData and isDetail are set, because it reads them.
    Singleton<SkillUpGradeControllerV3>.Instance.CtrlData.GetSkillData();
    Singleton<SkillUpGradeControllerV3>.Instance.CtrlObj.OtherCameraList.Add(Singleton<UnitDetailObjectV2>.Instance.UnitDetailCamera.GetComponent<Camera>());
    // Runs when the skill screen finishes. It recounts the balloon for owned units and plays
    // animation value 6 to bring this panel back, since this coroutine does not destroy it.
    Singleton<SkillUpGradeControllerV3>.Instance.EndAction = () => {
      if (Singleton<UnitDetailDataV2>.Instance.IsMyUnit) {
            SetSkillUpGradeBaloon();
      }
        SetSceneAnimation(6);
    };

    // Init is started as its own coroutine and not awaited. The second half wait runs alongside
    // it.
    StartCoroutine(Singleton<SkillUpGradeControllerV3>.Instance.Init());

    yield return new WaitForSeconds(AnimTime / 2);
    Singleton<UnitDetailInstanceV2>.Instance.DestroyUnitDetailCollider();
    Singleton<BackButtonManager>.Instance.SetEneble(true);
  }
  #region スキンボタンイベント
  /// <summary>
  /// Same transition as the level-up screen, for the skin screen. It receives the user record and
  /// the detail camera before Init.
  /// </summary>
  private IEnumerator SkinButtotnCoroutine() {
    Singleton<UnitDetailInstanceV2>.Instance.InstanceUnitDetailCollider();
    Singleton<BackButtonManager>.Instance.SetEneble(false);
    SetSceneAnimation(5);
    yield return new WaitForSeconds(AnimTime / 2);

    /// スキンシーン初期化処理
    GameObject instance = Singleton<UnitDetailInstanceV2>.Instance.InstanceUnitSkin();
    UnitSkinController ctrl = instance.GetComponent<UnitSkinController>();
    ctrl.CtrlData.Data = Singleton<UnitDetailDataV2>.Instance.Data;
    ctrl.CtrlData.CameraList.Add(Singleton<UnitDetailObjectV2>.Instance.UnitDetailCamera.GetComponent<Camera>());
    ctrl.Init();

    yield return new WaitForSeconds(AnimTime / 2);
    /// 全般削除
    Singleton<UnitDetailInstanceV2>.Instance.DestroyUnitDetailMain();
    Singleton<UnitDetailInstanceV2>.Instance.DestroyUnitDetailCollider();
    Singleton<BackButtonManager>.Instance.SetEneble(true);
  }
  #endregion
  #endregion
  /// <summary>
  /// スキルアップグレード吹き出し
  /// </summary>
  private void SetSkillUpGradeBaloon() {
    // スキル強化完了時の表示
    if (Singleton<UnitDetailDataV2>.Instance.isSkillMax) {
      CompleteObject.SetActive(true);
      InfoBaloon.SetActive(false);
      return;
    }
    // A skill is counted only if its rank is above 0, the level needed for its next rank is not
    // above the unit level, it is below its max rank, isUpgradeEnable returns true for its base id
    // and rank, and the balloon preference is on. Example: three such skills give a balloon
    // showing "3".
    int count = 0;
      foreach (KeyValuePair<int,Dictionary<int,Battle.Skill>> currentSkill in Singleton<UnitDetailDataV2>.Instance.AttackCommand) {
        foreach (KeyValuePair<int, Battle.Skill> subSkill in currentSkill.Value) {
          bool skilIstNull = subSkill.Value.SkillRank <= 0;
          bool isDisable = Singleton<UnitDetailDataV2>.Instance.GetNeedLevel(subSkill.Value.Index,subSkill.Value.SkillRank)
            > Singleton<UnitDetailDataV2>.Instance.Data.level;
          // Max rank comes from UnitDetailControllerV2, a different singleton from this class.
          // isUpgradeEnable is only asked when the skill is below max.
          bool isMax = Singleton<UnitDetailControllerV2>.Instance.GetSkillMaxRank(subSkill.Value.Index) <= subSkill.Value.SkillRank;
          bool canUpgrade = false;
          if (!isMax) {
            canUpgrade = Singleton<UnitDetailDataV2>.Instance.isUpgradeEnable(CacheManager.SkillMasterData[subSkill.Value.SkillID.ToString()].base_id,subSkill.Value.SkillRank);
          }
          // The preference is the same for every skill. When it is off the count stays 0 and the
          // balloon is hidden.
          bool isSetting = Singleton<GameDataManager>.Instance.prefsData.BalloonPrefs.isUnitSkill;
          if (canUpgrade
            && !skilIstNull
            && !isDisable
            && !isMax
            && isSetting
          ) {
            count++;
          }
        }
      }
    // Special attacks are counted the same way into the same total.
    foreach (KeyValuePair<int, Dictionary<int, Battle.Skill>> currentSkill in Singleton<UnitDetailDataV2>.Instance.SpAttackCommand) {
      foreach (KeyValuePair<int, Battle.Skill> subSkill in currentSkill.Value) {
        bool skilIstNull = subSkill.Value.SkillRank <= 0;
        bool isDisable = Singleton<UnitDetailDataV2>.Instance.GetNeedLevel(subSkill.Value.Index,subSkill.Value.SkillRank)
          > Singleton<UnitDetailDataV2>.Instance.Data.level;
        bool isMax = Singleton<UnitDetailControllerV2>.Instance.GetSkillMaxRank(subSkill.Value.Index) <= subSkill.Value.SkillRank;
        bool canUpgrade = false;
        if (!isMax) {
          canUpgrade = Singleton<UnitDetailDataV2>.Instance.isUpgradeEnable(CacheManager.SkillMasterData[subSkill.Value.SkillID.ToString()].base_id,subSkill.Value.SkillRank);
        }
        bool isSetting = Singleton<GameDataManager>.Instance.prefsData.BalloonPrefs.isUnitSkill;
        if (canUpgrade
          && !skilIstNull
          && !isDisable
          && !isMax
          && isSetting
        ) {
          count++;
        }
      }
    }
      // A zero count hides the balloon instead of showing "0".
      if (count != 0) {
        InfoBaloon.SetActive(true);
        InfoBaloonText.text = count.ToString();
      }
      else {
        InfoBaloon.SetActive(false);
      }
  }

  /// <summary>
  /// 統合力の計算表示
  /// </summary>
  public void SetComprehensivePower(){
    //ドクロ討伐戦に所属しているか
    if (Singleton<UnitDetailDataV2>.Instance.QuestComprehensionData != null) {
      int ownUnitPoint = Singleton<UnitDetailDataV2>.Instance.IsMyUnit ?
        ComprehensiveExtensions.GetPoint(
          Singleton<UnitDetailDataV2>.Instance.Data,
          Singleton<UnitDetailDataV2>.Instance.QuestComprehensionData.quest_type,
          Singleton<UnitDetailDataV2>.Instance.QuestComprehensionData.event_type,
          Singleton<UnitDetailDataV2>.Instance.QuestComprehensionData.enchant_value_2,
          Singleton<UnitDetailDataV2>.Instance.QuestComprehensionData.enchant_value_3
        ) :
        ComprehensiveExtensions.GetPoint(
          Singleton<UnitDetailDataV2>.Instance.Data,
          Singleton<UnitDetailDataV2>.Instance.AccessoryData,
          Singleton<UnitDetailDataV2>.Instance.MainWeaponData,
          Singleton<UnitDetailDataV2>.Instance.SubWeaponData,
          Singleton<UnitDetailDataV2>.Instance.QuestComprehensionData.quest_type,
          Singleton<UnitDetailDataV2>.Instance.QuestComprehensionData.event_type,
          Singleton<UnitDetailDataV2>.Instance.QuestComprehensionData.enchant_value_2,
          Singleton<UnitDetailDataV2>.Instance.QuestComprehensionData.enchant_value_3
        );
      // enchantPoint is used only for the bonus text. bonusPoint, which starts at 0, is added to
      // the displayed total.
      int enchantPoint = Singleton<UnitDetailDataV2>.Instance.IsMyUnit ?
        ComprehensiveExtensions.GetEnchantUpPoint(
          Singleton<UnitDetailDataV2>.Instance.Data,
          Singleton<UnitDetailDataV2>.Instance.QuestComprehensionData.quest_type,
          Singleton<UnitDetailDataV2>.Instance.QuestComprehensionData.event_type,
          Singleton<UnitDetailDataV2>.Instance.QuestComprehensionData.enchant_value_2,
          Singleton<UnitDetailDataV2>.Instance.QuestComprehensionData.enchant_value_3
        ) :
        ComprehensiveExtensions.GetEnchantUpPoint(
          Singleton<UnitDetailDataV2>.Instance.Data,
          Singleton<UnitDetailDataV2>.Instance.AccessoryData,
          Singleton<UnitDetailDataV2>.Instance.MainWeaponData,
          Singleton<UnitDetailDataV2>.Instance.SubWeaponData,
          Singleton<UnitDetailDataV2>.Instance.QuestComprehensionData.quest_type,
          Singleton<UnitDetailDataV2>.Instance.QuestComprehensionData.event_type,
          Singleton<UnitDetailDataV2>.Instance.QuestComprehensionData.enchant_value_2,
          Singleton<UnitDetailDataV2>.Instance.QuestComprehensionData.enchant_value_3
        );
      // bonusPoint stays 0 when BonusValueText is unassigned, because the element check below is
      // skipped entirely.
      int bonusPoint = 0;
      //BonusValue
      if (BonusValueText != null) {
        //属性ボーナス
        if (Singleton<UnitDetailDataV2>.Instance.QuestComprehensionData.element_ids != null &&
          Singleton<UnitDetailDataV2>.Instance.QuestComprehensionData.element_ids.Contains(Singleton<UnitDetailDataV2>.Instance.Data.unitDM.use_element)) {
          // The element bonus applies when the unit's use_element is listed in element_ids and
          // bonus_value is nonzero. It is added both to the bonus text and to the displayed total.
          if (Singleton<UnitDetailDataV2>.Instance.QuestComprehensionData.bonus_value != 0) {
            enchantPoint += Singleton<UnitDetailDataV2>.Instance.QuestComprehensionData.bonus_value;
            bonusPoint = Singleton<UnitDetailDataV2>.Instance.QuestComprehensionData.bonus_value;
          }
        }

        /// 表示
        if (enchantPoint != 0) {
          // Example: enchantPoint 120 is shown as "(+120)". A value of 0 hides the text.
          BonusValueText.gameObject.SetActive(true);
          string bonus_sign = enchantPoint >= 0 ? "+" : "-";
          BonusValueText.text = "(" + bonus_sign + enchantPoint.ToString() + ")";
        }
        else {
          BonusValueText.gameObject.SetActive(false);
        }
      }
      //統合力表示
      SynthesisValueText.text = (ownUnitPoint + bonusPoint).ToString();

      //光属性解放なら

      if(
        Singleton<UnitDetailDataV2>.Instance.QuestComprehensionData.required_light <= (ownUnitPoint + bonusPoint) &&
        Singleton<UnitDetailDataV2>.Instance.QuestComprehensionData.required_light != 0) {

        // Used only when required_light is nonzero and the total reaches it. Example: total 5300,
        // required_light 5000 and minnimum_light 4000 pass 1300 as the first argument, with the
        // curve coefficient raised to minnimum_light as the last.
        float[] ret = ComprehensiveExtensions.GetBuff(
          (ownUnitPoint + bonusPoint) - Singleton<UnitDetailDataV2>.Instance.QuestComprehensionData.minnimum_light,
          Singleton<UnitDetailDataV2>.Instance.QuestComprehensionData.light_base_coefficient,
          Singleton<UnitDetailDataV2>.Instance.QuestComprehensionData.light_atk_enchant_value,
          Singleton<UnitDetailDataV2>.Instance.QuestComprehensionData.light_def_enchant_value,
          ComprehensiveExtensions.Pow(
            Singleton<UnitDetailDataV2>.Instance.QuestComprehensionData.light_curve_coefficient,
            Singleton<UnitDetailDataV2>.Instance.QuestComprehensionData.minnimum_light
          )
        );

        // Both results from the returned array (index 0 for attack, 1 for defense) go through
        // ToRoundDownF with 1 as its second argument before the sign checks below.
        float retAtk = ComprehensiveExtensions.ToRoundDownF(ret[0],1);
        float retDef = ComprehensiveExtensions.ToRoundDownF(ret[1],1);

        // A positive value gets a "+" prefix and a negative one keeps its own sign. Zero shows
        // "-%".
        if (retAtk > 0) {
          AtkBonusValueText.text = "+" + retAtk.ToString() + "%";
        }
        else if (retAtk < 0) {
          AtkBonusValueText.text = retAtk.ToString() + "%";
        }
        else {
          AtkBonusValueText.text = "-%";
        }
        if (retDef > 0) {
          DefBonusValueText.text = "+" + retDef.ToString() + "%";
        }
        else if (retDef < 0) {
          DefBonusValueText.text = retDef.ToString() + "%";
        }
        else {
          DefBonusValueText.text = "-%";
        }

        //入ってなかったらカットする
        if (retAtk == 0 && retDef == 0) {
          AtkBonus.SetActive(false);
          DefBonus.SetActive(false);
        }
        else {
          AtkBonus.SetActive(true);
          DefBonus.SetActive(true);
        }
      }
      else {
        // Below the light threshold, or with no threshold set, the bonus rows stay hidden.
        AtkBonus.SetActive(false);
        DefBonus.SetActive(false);
      }

    }
    else {
      // Outside such an event only the base point is shown. There is no bonus text and the light
      // rows are left as they are.
      int ownUnitPoint = Singleton<UnitDetailDataV2>.Instance.IsMyUnit ?
        ComprehensiveExtensions.GetPoint(
          Singleton<UnitDetailDataV2>.Instance.Data
        ) :
        ComprehensiveExtensions.GetPoint(
          Singleton<UnitDetailDataV2>.Instance.Data,
          Singleton<UnitDetailDataV2>.Instance.AccessoryData,
          Singleton<UnitDetailDataV2>.Instance.MainWeaponData,
          Singleton<UnitDetailDataV2>.Instance.SubWeaponData
        );
      SynthesisValueText.text = ownUnitPoint.ToString();

    }
  }
  
  /// <summary>
  /// Response is built from the request before UnitRemove changes the party. RemoveCallback is
  /// invoked only if set. The whole detail canvas is destroyed at the end.
  /// </summary>
  private IEnumerator RemoveButtotnCoroutine() {
    Singleton<UnitDetailInstanceV2>.Instance.InstanceUnitDetailCollider();
    Singleton<BackButtonManager>.Instance.SetEneble(false);
    SetSceneAnimation(2);
    // The background animator sits on the parent of UnitDetailObjectV2's object. Its UnitBgFlag is
    // cleared so the background closes with the panel.
    Singleton<UnitDetailObjectV2>.Instance.gameObject.transform.parent.GetComponent<Animator>().SetBool("UnitBgFlag",false);
    yield return new WaitForSeconds(AnimTime / 2);

    UnitDetailDataV2.Response response = new UnitDetailDataV2.Response(Singleton<UnitDetailDataV2>.Instance.request);

    UnitRemove();
    
    if (Singleton<UnitDetailDataV2>.Instance.request.RemoveCallback != null){
      Singleton<UnitDetailDataV2>.Instance.request.RemoveCallback(response);   
    }

    yield return new WaitForSeconds(AnimTime / 2);
    Singleton<UnitDetailInstanceV2>.Instance.DestroyUnitDetailCollider();
    Singleton<BackButtonManager>.Instance.SetEneble(true);
    Destroy(Singleton<UnitDetailObjectV2>.Instance.UnitDetailCanvas);
  }

  /// <summary>
  /// Same as removal but without changing the party. The caller's ChangeCallback does the swap with
  /// the Response.
  /// </summary>
  private IEnumerator ChangeButtotnCoroutine() {
    Singleton<UnitDetailInstanceV2>.Instance.InstanceUnitDetailCollider();
    Singleton<BackButtonManager>.Instance.SetEneble(false);
    SetSceneAnimation(2);
    Singleton<UnitDetailObjectV2>.Instance.gameObject.transform.parent.GetComponent<Animator>().SetBool("UnitBgFlag",false);
    yield return new WaitForSeconds(AnimTime / 2);

    UnitDetailDataV2.Response response = new UnitDetailDataV2.Response(Singleton<UnitDetailDataV2>.Instance.request);
    if (Singleton<UnitDetailDataV2>.Instance.request.ChangeCallback != null){
      Singleton<UnitDetailDataV2>.Instance.request.ChangeCallback(response);   
    }

    yield return new WaitForSeconds(AnimTime / 2);
    Singleton<UnitDetailInstanceV2>.Instance.DestroyUnitDetailCollider();
    Singleton<BackButtonManager>.Instance.SetEneble(true);
    Destroy(Singleton<UnitDetailObjectV2>.Instance.UnitDetailCanvas);
  }
  /// <summary>
  /// The list is instantiated before the wait, and this panel is destroyed after the full AnimTime.
  /// Its enchant data is filled only afterwards, just before Init.
  /// </summary>
  private IEnumerator EffectListButtotnCoroutine() {
    Singleton<UnitDetailInstanceV2>.Instance.InstanceUnitDetailCollider();
    Singleton<BackButtonManager>.Instance.SetEneble(false);
    SetSceneAnimation(5);
    /// 切り替えアニメを終了してから初期化する
    EffectListController ctrlList = Singleton<UnitDetailInstanceV2>.Instance.InstanceEffectList().GetComponent<EffectListController>();
    yield return new WaitForSeconds(AnimTime);
    Singleton<UnitDetailInstanceV2>.Instance.DestroyUnitDetailMain();
    Singleton<UnitDetailInstanceV2>.Instance.DestroyUnitDetailCollider();
    Singleton<BackButtonManager>.Instance.SetEneble(true);
    // A unit the player does not own gets an empty enchant list. Another player's unit includes
    // its equipment arrays, and otherwise only the user record is used.
    if(Singleton<UnitDetailDataV2>.Instance.isNotOwnUnit) {
      ctrlList.EnchantData = new List<UnitEnchantDetail>();
    }
    else if(Singleton<UnitDetailDataV2>.Instance.IsMulti && !Singleton<UnitDetailDataV2>.Instance.IsMyUnit) {
      ctrlList.EnchantData = EnchantExtensions.GetUnitEnchantList(
        Singleton<UnitDetailDataV2>.Instance.Data,
        Singleton<UnitDetailDataV2>.Instance.AccessoryData,
        Singleton<UnitDetailDataV2>.Instance.MainWeaponData,
        Singleton<UnitDetailDataV2>.Instance.SubWeaponData);
    }
    else {
      ctrlList.EnchantData = EnchantExtensions.GetUnitEnchantList(Singleton<UnitDetailDataV2>.Instance.Data);
    }
    // Raised for the list's own back step. The list is expected to lower it when closed.
    Singleton<UnitDetailDataV2>.Instance.BackButtonCount++; //戻りのぶん +1
    ctrlList.Init();
  }
  /// <summary>
  /// Same transition as the enchant list. Another player's unit counts equipment from the arrays;
  /// the player's own unit counts from Data alone.
  /// </summary>
  private IEnumerator StackListButtotnCoroutine () {
    Singleton<UnitDetailInstanceV2>.Instance.InstanceUnitDetailCollider();
    Singleton<BackButtonManager>.Instance.SetEneble(false);
    SetSceneAnimation(5);
    StackListController ctrlList = Singleton<UnitDetailInstanceV2>.Instance.InstanceStackList().GetComponent<StackListController>();
    yield return new WaitForSeconds(AnimTime);
    Singleton<UnitDetailInstanceV2>.Instance.DestroyUnitDetailMain();
    Singleton<UnitDetailInstanceV2>.Instance.DestroyUnitDetailCollider();
    Singleton<BackButtonManager>.Instance.SetEneble(true);
    Singleton<UnitDetailDataV2>.Instance.BackButtonCount++; //戻りのぶん +1
    Dictionary<int,ComboExtensions.StackAbility> stack_data = 
      (!Singleton<UnitDetailDataV2>.Instance.IsMyUnit) ?
        ComboExtensions.GetStackAbilityAll(
          Singleton<UnitDetailDataV2>.Instance.Data,
          Singleton<UnitDetailDataV2>.Instance.AccessoryData,
          Singleton<UnitDetailDataV2>.Instance.MainWeaponData,
          Singleton<UnitDetailDataV2>.Instance.SubWeaponData
        ).GetData():
        ComboExtensions.GetStackAbilityAll(Singleton<UnitDetailDataV2>.Instance.Data).GetData();

    ctrlList.Init(stack_data);
  }

  /// <summary>
  /// テキストの設定
  /// </summary>
  private void SetText() {

    // 対象ユニットの名前のテキストを設定
    UnitNameText.text = Singleton<UnitDetailDataV2>.Instance.UnitData.nickname + Singleton<UnitDetailDataV2>.Instance.UnitData.name;
    // レベルのテキストを設定
    UnitLvText.text = Singleton<UnitDetailDataV2>.Instance.Data.level.ToString();
    // 最大レベルのテキストを設定
    UnitMaxLvText.text = Singleton<UnitDetailDataV2>.Instance.Data.max_lv.ToString();
    // HPのテキストを設定
    HpValueText.text = Singleton<UnitDetailDataV2>.Instance.Data.hp.ToString();
    // 攻撃力のテキストを設定
    AtkValueText.text = Singleton<UnitDetailDataV2>.Instance.Data.atk.ToString();
    // 俊敏性のテキストを設定
    AgiValueText.text = Singleton<UnitDetailDataV2>.Instance.Data.agi.ToString();
    // 経験値のテキストを設定
    ExpValueText.text =
      Singleton<UnitDetailDataV2>.Instance.Data.level >= Singleton<UnitDetailDataV2>.Instance.Data.max_lv ? //レベルが最大の時
        "0" : //強制で0
        (CacheManager.UnitExpMasterData[Singleton<UnitDetailDataV2>.Instance.Data.level.ToString()].exp -
          Singleton<UnitDetailDataV2>.Instance.Data.exp).ToString();
    // 特性テキストを設定
    PropertyText01.text = CacheManager.UnitMasterData[Singleton<UnitDetailDataV2>.Instance.UnitData.id.ToString()].Characteristic1;
    // All three characteristics are read from the same UnitMasterData record, keyed by the master
    // unit id.
    PropertyText02.text = CacheManager.UnitMasterData[Singleton<UnitDetailDataV2>.Instance.UnitData.id.ToString()].Characteristic2;
    PropertyText03.text = CacheManager.UnitMasterData[Singleton<UnitDetailDataV2>.Instance.UnitData.id.ToString()].Characteristic3;

    /// 声優のテキストを設定
    CvText.text = "CV:" + Singleton<UnitDetailDataV2>.Instance.UnitData.cv;

    // 統合力のテキストを設定
    SetComprehensivePower();

    // awake 0 hides both icons. A super awakening record shows icon 2 without a level, and
    // otherwise icon 1 shows the awake level.
    if (Singleton<UnitDetailDataV2>.Instance.Data.awake != 0) {
      if (Singleton<UnitDetailDataV2>.Instance.Data.AwakeDM.super_awakening_flag == 1) {
        AwakeIcon01.SetActive(false);
        AwakeIcon02.SetActive(true);
      }
      else {
        AwakeIcon01.SetActive(true);
        AwakeIcon02.SetActive(false);
        AwakeLvText.text = Singleton<UnitDetailDataV2>.Instance.Data.awake.ToString();
      }
    }
    else {
      AwakeIcon01.SetActive(false);
      AwakeIcon02.SetActive(false);
    }

  }


  /// <summary>
  /// 画像を設定
  /// </summary>
  private void SetRawImage() {
    // Stopping by name first means only one image load runs, even if this is called again before
    // the last one finished.
    StopCoroutine("SetRawImageCoroutine");
    StartCoroutine("SetRawImageCoroutine");
  }

  private IEnumerator SetRawImageCoroutine() {
    // A private copy of the material, so later changes affect only this image and not every user
    // of the shared material.
    Material mat = new Material(UnitImage.material);
    UnitImage.material = mat;
    UIAssetLoadController UnitLoader = UnitImage.GetComponent<UIAssetLoadController>();
    string unit_id = ((JsonData)Singleton<UnitDetailDataV2>.Instance.UnitData.id).ToInt32()
      .Complete(4);
    UnitLoader.LoadUIsize = LoadingController.LOAD_UI_SIZE.L64x64;
    // A unit the player does not own is loaded with skin 0, as in the zoom view.
    UnitAssetPath unitAsset = new UnitAssetPath(((JsonData)Singleton<UnitDetailDataV2>.Instance.UnitData.id).ToInt32(),
                                                Singleton<UnitDetailDataV2>.Instance.isNotOwnUnit ? 0 : Singleton<UnitDetailDataV2>.Instance.Data.skin_id);
    // The upper-body texture and its alpha texture are loaded as a pair through the game-wide icon
    // loader.
    UnitLoader.LoadWithAlpha(GameManager.Instance.IconLoader.GetUnitUpperBodyAssetPath(unitAsset),
                             GameManager.Instance.IconLoader.GetAlfaUnitUpperBodyAssetPath(unitAsset));
    // The first child is the loading placeholder. The image stays hidden until Unity reports that
    // child as destroyed, which makes the null check true.
    Transform obj = UnitLoader.transform.GetChild(0);
    UnitImage.enabled = false;
    while (obj != null) yield return 0;
    UnitImage.enabled = true;
  }

  /// <summary>
  /// bigイメージを設定
  /// </summary>
  private void SetImage() {
    // The job id is run through Complete(4), and the result is spliced into both icon paths below.
    string job_id = Singleton<UnitDetailDataV2>.Instance.UnitData.job_id
      .Complete(4);
    UIAssetLoadController JobIconLoader = JobIcon.GetComponent<UIAssetLoadController>();
    JobIconLoader.LoadUIsize = LoadingController.LOAD_UI_SIZE.L48x48;
    // Any previous loading placeholder is removed before a new load starts.
    JobIconLoader.DestroyAssetLoadParentObj();
    JobIconLoader.Load("/Image/icon/job_mini/jo" + job_id + "_mini_tex");

    // Material copy as in SetRawImageCoroutine, so the loaded logo does not change the shared
    // material.
    JobNameImage.material = new Material(JobNameImage.material);
    UIAssetLoadController JobNameLoader = JobNameImage.GetComponent<UIAssetLoadController>();
    JobNameLoader.LoadUIsize = LoadingController.LOAD_UI_SIZE.L48x48;
    JobNameLoader.DestroyAssetLoadParentObj();
    JobNameLoader.Load("/Image/icon/job_logo/jo" + job_id + "_logo_tex");

    //属性アイコン生成
    ElementTypeIconImage.sprite = Element[Singleton<UnitDetailDataV2>.Instance.UnitData.use_element];
  }

  /// <summary>
  /// その他情報の設定
  /// </summary>
  public List<Sprite> Element = new List<Sprite>();  // ユニットアイコン
  
  /// <summary>
  /// Another player's unit turns its UnitSkinList strings into ints, skipping empty entries, and
  /// appends them to UnitSkinIds for SetAccessoryStatus. Because it appends, each call adds the ids
  /// again.
  /// </summary>
  private void SetOtherData() {
    if (!Singleton<UnitDetailDataV2>.Instance.IsMyUnit &&
        Singleton<UnitDetailDataV2>.Instance.IsMulti) {
      for (int i = 0; i < Singleton<UnitDetailDataV2>.Instance.UnitSkinList.Count; i++) {
        if (Singleton<UnitDetailDataV2>.Instance.UnitSkinList[i] == string.Empty) continue;
        Singleton<UnitDetailDataV2>.Instance.UnitSkinIds.Add(Convert.ToInt32(Singleton<UnitDetailDataV2>.Instance.UnitSkinList[i]));
      }
    }

    // レアリティを設定
    for (int i = 0;i < 4; i++ ) {
      // Example: rarity 3 turns on entries 0, 1 and 2 and hides entry 3. The array is assumed to
      // hold four objects.
      if (Singleton<UnitDetailDataV2>.Instance.UnitData.rarity > i) {
        Rarity[i].SetActive(true);
      }else{
        Rarity[i].SetActive(false);
      }
    }
    // 経験値ゲージを設定
    ExpGauge.GetComponent<Slider>().value =
      Singleton<UnitDetailDataV2>.Instance.Data.level >= Singleton<UnitDetailDataV2>.Instance.Data.max_lv ? 1 :
        (float)Singleton<UnitDetailDataV2>.Instance.Data.exp /
        (float)CacheManager.UnitExpMasterData[Singleton<UnitDetailDataV2>.Instance.Data.level.ToString()].exp;

    // Shown only for the player's own unit whose user id matches the stored favorite id.
    FavoriteImage.SetActive(
      Singleton<UnitDetailDataV2>.Instance.IsMyUnit &&
      Singleton<GameDataManager>.Instance.userData.FavoriteUnitId ==
      Singleton<UnitDetailDataV2>.Instance.Data.id
    );
  }

  /// <summary>
  /// 限界突破を行ったときに実行するメソッド
  /// </summary>
  public void InitFromBreakLimit() {
    //限界突破が行われた結果をロードしなおす

    //UIを再構築する
    Singleton<UnitDetailDataV2>.Instance.Data = Singleton<GameDataManager>.Instance.userUnitData.GetData(Singleton<UnitDetailDataV2>.Instance.Data.id);
    // The user record is read again from GameDataManager so the new level cap and limit count are
    // shown. SetText then recomputes every text, including the comprehensive value.
    SetText();
    // Gauge fill is exp divided by the level's threshold, or full at max level. Example: exp 300
    // against a threshold of 1200 gives 0.25.
    ExpGauge.GetComponent<Slider>().value =
      Singleton<UnitDetailDataV2>.Instance.Data.level >= Singleton<UnitDetailDataV2>.Instance.Data.max_lv ? 1 :
        (float)Singleton<UnitDetailDataV2>.Instance.Data.exp /
        (float)CacheManager.UnitExpMasterData[Singleton<UnitDetailDataV2>.Instance.Data.level.ToString()].exp;


    //レベルが最大になっていたら
    if(Singleton<UnitDetailDataV2>.Instance.Data.level >=
      Singleton<UnitDetailDataV2>.Instance.Data.max_lv
    ) {
      // Same cascade as in SetButton. The extra else branch hides LimitOverButton once the cap is
      // raised above the current level.
      LvUpButton.interactable = false;
      if (CacheManager.RarityMasterData[Singleton<UnitDetailDataV2>.Instance.UnitData.rarity.ToString()].limit_break_value <= Singleton<UnitDetailDataV2>.Instance.Data.limit_over_num) {
        LvMaxBase.SetActive(
          Singleton<UnitDetailDataV2>.Instance.IsMyUnit
        );
      } else {
        LimitOverButton.gameObject.SetActive(
          Singleton<UnitDetailDataV2>.Instance.IsMyUnit
        );
      }
    }
    else {
      LimitOverButton.gameObject.SetActive(false);
      LvUpButton.interactable = Singleton<UnitDetailDataV2>.Instance.IsMyUnit;
    }
  }

  /// <summary>
  /// Walks the rarity's unlock table in dictionary enumeration order and returns the lv of the
  /// first entry whose flag for the asked slot is 1. It returns 0 if no entry matches or
  /// ability_num is outside 1 to 4. Example: the first entry with ability02 equal to 1 has lv 30,
  /// so slot 2 unlocks at 30.
  /// </summary>
  public int GetUnitUnlockId(int ability_num) {
    foreach(KeyValuePair<string,UnitUnlockDataModel> current in CacheManager.UnitUnlockMasterData[Singleton<UnitDetailDataV2>.Instance.UnitData.rarity.ToString()]){
      if (ability_num == 1) {
        if (current.Value.ability01 == 1) return current.Value.lv;
      }
      else  if (ability_num == 2) {
        if (current.Value.ability02 == 1) return current.Value.lv;
      }
      else  if (ability_num == 3) {
        if (current.Value.ability03 == 1) return current.Value.lv;
      }
      else  if (ability_num == 4)
      {
        if (current.Value.ability04 == 1) return current.Value.lv;
      }
    }
    return 0;
  }

  /// <summary>
  /// アビリティポップアップ生成
  /// </summary>
  /// <param name="detail">設定する文言</param>
  private void SetAbilityPopup(string title, string detail, string limitLv, string limitState) {
    // ポップアップを生成
    Singleton<UnitDetailInstanceV2>.Instance.InstanceAbilityPopup(); // 生成
    // The popup object is created first by UnitDetailInstanceV2 and then read back from
    // UnitDetailObjectV2.
    AbilityPopupV2 popup = Singleton<UnitDetailObjectV2>.Instance.AbilityPopup.GetComponent<AbilityPopupV2>();

    //戻りのぶん +1
    Singleton<UnitDetailDataV2>.Instance.BackButtonCount++;

    //ポップアップは戻る制御（小）で良い
    popup.CloseButton.OnClickAsObservable()
      .First(x => Input.touchCount < 2 && !(Input.GetKey(KeyCode.Escape)))
      .Subscribe(__ => {
        // The close button works once (First without Repeat). It lowers BackButtonCount, waits for
        // the close animation, removes the back event registered below with DeleteLastEvent, and
        // destroys the popup.
        Singleton<BackButtonManager>.Instance.SetEneble(false);
        Singleton<UnitDetailDataV2>.Instance.BackButtonCount--;
        popup.CloseAnim.WaitBooleanEndEvent("PopupFlag", false, () => {
          Singleton<BackButtonManager>.Instance.DeleteLastEvent();
          Singleton<BackButtonManager>.Instance.SetEneble(true);
          Destroy(Singleton<UnitDetailObjectV2>.Instance.AbilityPopup);
          Singleton<UnitDetailObjectV2>.Instance.AbilityPopup = null;
        });
      });
    // バックボタンイベントのセット
    Singleton<BackButtonManager>.Instance.SetEvent(this, () => {
      // When closed through the back button, the count decrement and destroy happen the same way,
      // without calling DeleteLastEvent.
      Singleton<BackButtonManager>.Instance.SetEneble(false);
      Singleton<UnitDetailDataV2>.Instance.BackButtonCount--;
      popup.CloseAnim.WaitBooleanEndEvent("PopupFlag", false, () => {
        Singleton<BackButtonManager>.Instance.SetEneble(true);
        Destroy(Singleton<UnitDetailObjectV2>.Instance.AbilityPopup);
        Singleton<UnitDetailObjectV2>.Instance.AbilityPopup = null;
      });
    }
    );

    // テキスト設定
    popup.TitleText.text = title.Replace("\n",string.Empty);                                                          // タイトル設定
    popup.DetailText.text = detail;                                                                                    // 説明テキストを設定
    // limitLv is the unlock level from the unit unlock table, and limitState is the unlocked or
    // locked label chosen in SetButton.
    popup.LimitLvText.text = limitLv;
    popup.LimitStateText.text = limitState;
  }

  /// <summary>
  /// ポップアップの生成
  /// </summary>
  private void PushAccessoryButton(int slotType) {
    // The accessory screen object is created for any unit, but the transition coroutine only
    // starts for the player's own unit.
    Singleton<UnitDetailInstanceV2>.Instance.InstanceAccessoryMain();
    if (Singleton<UnitDetailDataV2>.Instance.IsMyUnit) {
      StartCoroutine("AcceButtonCoroutine",slotType);
    }
  }



  /// <summary>
  /// Acts only for another player's unit in multi-play. slotType is 1-based, so slot 1 reads
  /// AccessoryData[0]. An empty slot shows nothing.
  /// </summary>
  public void DownNoMyunitAccessoryData(int slotType) {
    if (Singleton<UnitDetailDataV2>.Instance.IsMyUnit || !Singleton<UnitDetailDataV2>.Instance.IsMulti) return;
    if (Singleton<UnitDetailDataV2>.Instance.AccessoryData[slotType - 1] != null) {
      CreateAcceMultiPopup(Singleton<UnitDetailDataV2>.Instance.AccessoryData[slotType - 1]);
    }
    
  }
  /// <summary>
  /// A null weapon array or an empty slot shows nothing. A sub weapon popup is flagged with isSub =
  /// !isMain.
  /// </summary>
  public void DownNoMyunitWeaponData(int slotType, bool isMain) {

    if (Singleton<UnitDetailDataV2>.Instance.IsMyUnit || !Singleton<UnitDetailDataV2>.Instance.IsMulti) return;
    UserWeaponData data = null;
    if (isMain) {
      data = (Singleton<UnitDetailDataV2>.Instance.MainWeaponData == null) ? null :
        Singleton<UnitDetailDataV2>.Instance.MainWeaponData[slotType - 1];
    }
    else {
      data = (Singleton<UnitDetailDataV2>.Instance.SubWeaponData == null) ? null :
        Singleton<UnitDetailDataV2>.Instance.SubWeaponData[slotType - 1];
    }
    if (data != null) {
      CreateWeaponMultiPopup(data, !isMain);
    }
  }
  /// <summary>
  /// The popup is parented under this panel, so it is destroyed with it, and its rect is reset to
  /// unit scale.
  /// </summary>
  public void CreateAcceMultiPopup(UserAccessoryData data) {
    GameObject instance = (GameObject)Instantiate(Singleton<UnitDetailObjectV2>.Instance.AcceMultPopV2Pre, Vector3.zero, Quaternion.identity);
    instance.transform.SetParent(transform);
    Singleton<GameUIManager>.Instance.InitRectTransform(instance, new Vector3(1, 1, 1));
    AccessoryMultiPopV2 ctrl = instance.GetComponent<AccessoryMultiPopV2>();
    ctrl.gameObject.SetActive(true);
    ctrl.SetPop(data);
  }
  /// <summary>
  /// The last argument of InitUserWeapon is false for this read-only view.
  /// </summary>
  public void CreateWeaponMultiPopup(UserWeaponData data, bool isSub) {
    GameObject instance = (GameObject)Instantiate(Singleton<UnitDetailObjectV2>.Instance.MultiWeaponDetailPre, Vector3.zero, Quaternion.identity);
    instance.transform.SetParent(transform);
    Singleton<GameUIManager>.Instance.InitRectTransform(instance, new Vector3(1, 1, 1));
    WeaponDetailPopupController ctrl = instance.GetComponent<WeaponDetailPopupController>();
    ctrl.InitUserWeapon(data, isSub, false);
  }
  /// <summary>
  /// アクセサリー・武器の設定
  /// </summary>
  private void SetAccessory() {
    // Only another player's unit in multi-play shows equipment here. An accessory_id of 0 counts
    // as an empty slot.
    if (Singleton<UnitDetailDataV2>.Instance.IsMyUnit || !Singleton<UnitDetailDataV2>.Instance.IsMulti || Singleton<UnitDetailDataV2>.Instance.isNotOwnUnit) return;

    if (AccessoryView01 != null) {
      if (!Singleton<UnitDetailDataV2>.Instance.IsMyUnit && Singleton<UnitDetailDataV2>.Instance.AccessoryData[0] != null && Singleton<UnitDetailDataV2>.Instance.AccessoryData[0].accessory_id != 0) {
        AccessoryView01.Set(Singleton<UnitDetailDataV2>.Instance.AccessoryData[0]);
        AccessoryView01.Observe();
      }
      else {
        AccessoryView01.SetNull();
      }
    }
    if (AccessoryView02 != null) {
      if (!Singleton<UnitDetailDataV2>.Instance.IsMyUnit && Singleton<UnitDetailDataV2>.Instance.AccessoryData[1] != null && Singleton<UnitDetailDataV2>.Instance.AccessoryData[1].accessory_id != 0) {
        AccessoryView02.Set(Singleton<UnitDetailDataV2>.Instance.AccessoryData[1]);
        AccessoryView02.Observe();
      }
      else {
        AccessoryView02.SetNull();
      }
    }

  }
  /// <summary>
  /// Same early return as SetAccessory. Accessory icons use the id of the
  /// AccessoryUpgradeMasterData entry for the accessory's master id and rank, passed through
  /// Complete(4) into the icon path.
  /// </summary>
  private void SetEquipItemData() {
    if (Singleton<UnitDetailDataV2>.Instance.IsMyUnit || !Singleton<UnitDetailDataV2>.Instance.IsMulti || Singleton<UnitDetailDataV2>.Instance.isNotOwnUnit) return;
    // アクセサリーアイコン生成
    for (int i = 0; i < 2; i++) {
      if (EquipIcon[i] != null && Singleton<UnitDetailDataV2>.Instance.AccessoryData[i] != null && Singleton<UnitDetailDataV2>.Instance.AccessoryData[i].accessory_id != 0) {
        EquipIcon[i].gameObject.SetActive(true);
        EquipIcon[i].Load(
          "/Image/icon/Equip/eq" +
          CacheManager.AccessoryUpgradeMasterData[Singleton<UnitDetailDataV2>.Instance.AccessoryData[i].accessoryDM.id.ToString()][Singleton<UnitDetailDataV2>.Instance.AccessoryData[i].rank.ToString()].id.Complete(4) +
          "_tex");
      }
      else {
        EquipIcon[i].gameObject.SetActive(false);
      }
    }
    // ウエポンアイコン生成
    int size1 = (Singleton<UnitDetailDataV2>.Instance.MainWeaponData == null) ? 0 : Singleton<UnitDetailDataV2>.Instance.MainWeaponData.Length;
    int size2 = (Singleton<UnitDetailDataV2>.Instance.SubWeaponData == null) ? 0 : Singleton<UnitDetailDataV2>.Instance.SubWeaponData.Length;

    #region ウエポンアイコンのセット
    // Loop bounds follow the data arrays, not the icon arrays (one main and two sub icons). An
    // empty or weapon_id 0 slot hides its icon.
    for (int i = 0; i < size1; i++) {
      UserWeaponData data = Singleton<UnitDetailDataV2>.Instance.MainWeaponData[i];
      if (MainWeaponIcon[i] != null && data != null && data.weapon_id != 0) {
        MainWeaponIcon[i].gameObject.SetActive(true);
        MainWeaponIcon[i].SetIcon(CacheManager.WeaponMasterData[data.weapon_id.ToString()]);
        MainWeaponIcon[i].SetAwakeNum(data);
      }
      else if (MainWeaponIcon[i] != null) {
        MainWeaponIcon[i].gameObject.SetActive(false);
      }
    }
    for (int i = 0; i < size2; i++) {
      UserWeaponData data = Singleton<UnitDetailDataV2>.Instance.SubWeaponData[i];
      if (SubWeaponIcon[i] != null && data != null && data.weapon_id != 0) {
        SubWeaponIcon[i].gameObject.SetActive(true);
        SubWeaponIcon[i].SetIcon(CacheManager.WeaponMasterData[data.weapon_id.ToString()]);
        SubWeaponIcon[i].SetAwakeNum(data);
      }
      else if (SubWeaponIcon[i] != null) {
        SubWeaponIcon[i].gameObject.SetActive(false);
      }
    }
    #endregion
  }
  /// <summary>
  /// ギミック＆ブレイク策敵条件のアイコン生成
  /// </summary>
  private void SetGimmickBrakeIcon() {
    //スタック系のレイヤを初期化する
    foreach (Transform child in StackContent.transform) {
      // Old stack icons are removed first so repeated calls do not stack duplicates.
      MonoBehaviourCustom.Destroy(child.gameObject);
    }

    //スタックアイコン生成
    Dictionary<int, ComboExtensions.StackAbility> stack_data =
      (!Singleton<UnitDetailDataV2>.Instance.IsMyUnit) ?
        ComboExtensions.GetStackAbilityAll(
          Singleton<UnitDetailDataV2>.Instance.Data,
          Singleton<UnitDetailDataV2>.Instance.AccessoryData,
          Singleton<UnitDetailDataV2>.Instance.MainWeaponData,
          Singleton<UnitDetailDataV2>.Instance.SubWeaponData
        ).GetData() :
        ComboExtensions.GetStackAbilityAll(Singleton<UnitDetailDataV2>.Instance.Data).GetData();
    // Entries without an abilityDM go to the second list. Each list is sorted with CompareStack,
    // and the second list is appended after the first, so icons appear in that order.
    List<ComboExtensions.StackAbility> gimmickStack = new List<ComboExtensions.StackAbility>();
    List<ComboExtensions.StackAbility> brakeStack = new List<ComboExtensions.StackAbility>();
    foreach (KeyValuePair<int, ComboExtensions.StackAbility> abiility in stack_data) {
      if (abiility.Value.abilityDM == null) {
        brakeStack.Add(abiility.Value);
      }
      else {
        gimmickStack.Add(abiility.Value);
      }
    }
    gimmickStack.Sort(ComboExtensions.CompareStack);
    brakeStack.Sort(ComboExtensions.CompareStack);
    foreach (ComboExtensions.StackAbility brake in brakeStack) {
      gimmickStack.Add(brake);
    }
    foreach (ComboExtensions.StackAbility abiility in gimmickStack) {
      GameObject instance = Singleton<UnitDetailInstanceV2>.Instance.InstanceStackIcon(StackContent.transform);
      StackIconController ctrlStack = instance.GetComponent<StackIconController>();
      ctrlStack.StackAbility = abiility;
      ctrlStack.Init();
    }
    //ブレイク解禁条件を設定する
    Dictionary<int, Dictionary<int, EnchantMasterDataModel>> breakCollectionData = (Singleton<UnitDetailDataV2>.Instance.IsMulti) ?
      ComboExtensions.GetGimmickBreakTraits(
        Singleton<UnitDetailDataV2>.Instance.Data,
        Singleton<UnitDetailDataV2>.Instance.AccessoryData,
        Singleton<UnitDetailDataV2>.Instance.MainWeaponData,
        Singleton<UnitDetailDataV2>.Instance.SubWeaponData) :
        ComboExtensions.GetGimmickBreakTraits(Singleton<UnitDetailDataV2>.Instance.Data.unitDM.id);
    foreach (KeyValuePair<int, Dictionary<int, EnchantMasterDataModel>> current01 in breakCollectionData) {
      foreach (KeyValuePair<int, EnchantMasterDataModel> current02 in current01.Value) {
      }
    }
  }

  // ユニットパラメータ情報
  public void SetAccessoryStatus() {
    // Another player's unit in multi-play includes equipment and skin ids in the calculation; any
    // other case uses only the master unit id.
    UnitParameter statusParam;

    if(Singleton<UnitDetailDataV2>.Instance.IsMulti && !Singleton<UnitDetailDataV2>.Instance.IsMyUnit) {
      statusParam = ComboExtensions.GetUnitParameter(
        Singleton<UnitDetailDataV2>.Instance.Data,
        Singleton<UnitDetailDataV2>.Instance.AccessoryData,
        Singleton<UnitDetailDataV2>.Instance.MainWeaponData,
        Singleton<UnitDetailDataV2>.Instance.SubWeaponData,
        Singleton<UnitDetailDataV2>.Instance.UnitSkinIds);
    }
    else {
      statusParam = ComboExtensions.GetUnitParameter(
        (int)Singleton<UnitDetailDataV2>.Instance.Data.unit_id);
    }

    //デフォルトステータスは、現在のキャラステータスから引く(デフォ時に下がるのを解消したい為、やむなし)
    HpAcceText.text = (statusParam.HP - Singleton<UnitDetailDataV2>.Instance.Data.hp).ToString();
    AtkAcceText.text = (statusParam.Atk - Singleton<UnitDetailDataV2>.Instance.Data.atk).ToString();
    AgiAcceText.text = (statusParam.Agi - Singleton<UnitDetailDataV2>.Instance.Data.agi).ToString();

    // The stack icons are rebuilt every time the status texts are refreshed.
    SetGimmickBrakeIcon();
  }

  /// <summary>
  /// Gacha生成時のData格納
  /// </summary>
  private IEnumerator SetGachaDetail() {
    // Gacha views disable every editing button. The overlay's own Button becomes the only way
    // back.
    VoiceButton.interactable = false;
    LvUpButton.interactable = false;
    LimitOverButton.interactable = false;
    EquipButton.interactable = false;
    SkillButton.interactable = false;
    AwakeButton.interactable = false;
    SkinButton.interactable = false;

    GameObject instance = (GameObject)Instantiate(GachaDetailButton);
    instance.transform.SetParent(transform);
    GachaDetailAnim = instance.GetComponent<Animator>();
    GachaDetailAnim.SetInteger("DetailSceneFlag",1);
    // Waits one frame after instantiating before resetting the rect transform, then looks up the
    // overlay's child paths.
    yield return 0;
    Singleton<GameUIManager>.Instance.InitRectTransform(instance, new Vector3(1, 1, 1));

    Transform Sub = instance.transform.FindChild("UnitInfo/SubMenuBtn");
    Transform Status = instance.transform.FindChild("Status/StatusBase");
    Transform Ability = Status.FindChild("Ability");

    // These buttons move into the overlay so they stay usable on top of it, while the disabled
    // controls stay on the panel underneath.
    ImageZoomButton.transform.SetParent(Sub);
    BackStoryButton.transform.SetParent(Sub);
    ActiveStatusListButton.transform.SetParent(Status);
    AbilityButton01.transform.SetParent(Ability);                                                                                                                     // 能力解放ボタン
    AbilityButton02.transform.SetParent(Ability);                                                                                                                                                                                                          // 能力解放ボタン
    AbilityButton03.transform.SetParent(Ability);                                                                                                                                                                                                          // 能力解放ボタン
    AbilityButton04.transform.SetParent(Ability);                                                                                                                                                                                                          // 能力解放ボタン

    //戻る
    instance.GetComponent<Button>()
      .OnClickAsObservable()
      //1フレーム単位でタッチの数を数え1つ以下である場合に処理を通す
      .First(x => Input.touchCount < 2 && !(Input.GetKey(KeyCode.Escape)))
      .Repeat()
      .Subscribe(_ => {
			// The overlay button uses the same click filter as the rest and starts the exit
			// coroutine each time.
			StartCoroutine("GachaDetailBackButtonCoroutine");
		});
  }

  /// <summary>
  /// ガチャ・かけらガチャから生成した場合の戻るボタン
  /// </summary>
  /// <returns></returns>
  private IEnumerator GachaDetailBackButtonCoroutine() {
    // Unit voice sheets are removed first. Then the canvas is destroyed after two 0.15s waits, one
    // full AnimTime.
    Singleton<CriSoundLoader>.Instance.AllRemoveUnitVoiceSheet();
    Singleton<UnitDetailInstanceV2>.Instance.InstanceUnitDetailCollider();
    Singleton<BackButtonManager>.Instance.SetEneble(false);
    SetSceneAnimation(2);
    yield return new WaitForSeconds(0.15f);
    yield return new WaitForSeconds(0.15f);
    Destroy(Singleton<UnitDetailObjectV2>.Instance.UnitDetailCanvas);
    Singleton<UnitDetailInstanceV2>.Instance.DestroyUnitDetailCollider();
    Singleton<BackButtonManager>.Instance.SetEneble(true);
  }

  /// <summary>
  /// Flat bonuses (value1 0) are summed. Percentages (value1 1) above 100 add and below 100
  /// subtract, each taken from the base stat; exactly 100 is ignored. Example: atk 1000 with 120
  /// and 110 gives +300, then 80 gives −200, for 1100.
  /// </summary>
  private UnitParameter GetNoMyUnitParameter (UserUnitData userUnit,UserAccessoryData[] userAccessory) {

    UnitParameter retVal = new UnitParameter();

    //トレイトをカウントしてトレイトの結果を参照してステータスアップする
    List<int> enchantIds = GetTraitIDs(userUnit, userAccessory);

    retVal.Atk = userUnit.atk;
    retVal.HP = userUnit.hp;
    retVal.Agi = userUnit.agi;
    List<int> atkUp = new List<int>();
    List<int> hpUp = new List<int>();
    List<int> agiUp = new List<int>();
    List<int> atkDown = new List<int>();
    List<int> hpDown = new List<int>();
    List<int> agiDown = new List<int>();

    int atkUpBinary = 0;
    int hpUpBinary = 0;
    int agiUpBinary = 0;

    // enchant_id 1 feeds attack, 2 feeds HP and 3 feeds agility. Other ids are ignored.
    foreach (int current in enchantIds) {
      EnchantMasterDataModel enchant = CacheManager.EnchantMasterData[current.ToString()];
      if (enchant.enchant_id == 1) {
        if (enchant.enchant_value1 == 0) {
          atkUpBinary += enchant.enchant_value2;
        }
        else if (enchant.enchant_value1 == 1) {
          if (100 < enchant.enchant_value2) {
            atkUp.Add(enchant.enchant_value2);
          }
          else if (enchant.enchant_value2 < 100) {
            atkDown.Add(enchant.enchant_value2);
          }
        }
      }
      else if (enchant.enchant_id == 2) {
        if (enchant.enchant_value1 == 0) {
          hpUpBinary += enchant.enchant_value2;
        }
        else if (enchant.enchant_value1 == 1) {
          if (100 < enchant.enchant_value2) {
            hpUp.Add(enchant.enchant_value2);
          }
          else if (enchant.enchant_value2 < 100) {
            hpDown.Add(enchant.enchant_value2);
          }
        }
      }
      else if (enchant.enchant_id == 3) {
        if (enchant.enchant_value1 == 0) {
          agiUpBinary += enchant.enchant_value2;
        }
        else if (enchant.enchant_value1 == 1) {
          if (100 < enchant.enchant_value2) {
            agiUp.Add(enchant.enchant_value2);
          }
          else if (enchant.enchant_value2 < 100) {
            agiDown.Add(enchant.enchant_value2);
          }
        }
      }      
    }

    //減算は後に行う。加算に減算を積むのは、基礎ステータス計算前に行うため、アビリティサーチングを行う時に
    //数字が合わなくなるのを防止するため
    //基礎ステータス
    //加算
    float retAtk = 0;
    // Percent bonuses are summed as a float and truncated once, so 1000 at 105 and 103 adds 80.
    foreach (int atk in atkUp) {
      retAtk += userUnit.atk * (atk - 100) * .01f; 
    }
    retVal.Atk += (int)retAtk;
    retVal.Atk += atkUpBinary;

    //減算
    foreach (int atkDownNum in atkDown) {
      // Each decrease is base minus base times the percent, truncated. Example: hp 999 at 90
      // subtracts (int)99.9 = 99.
      retVal.Atk -= (int)(userUnit.atk - (userUnit.atk * atkDownNum * .01f));
    }
    

    //基礎ステータス
    //加算
    float retHp = 0;
    foreach (int hp in hpUp) {
      retHp += userUnit.hp * (hp - 100) * .01f; 
    }
    retVal.HP += (int)retHp;
    retVal.HP += hpUpBinary;
    //減算
    foreach (int hpDownNum in hpDown) {
      retVal.HP -= (int)(userUnit.hp - (userUnit.hp * hpDownNum * .01f));
    }

    //基礎ステータス
    //加算
    float retAgi = 0;
    foreach (int agi in agiUp) {
      retAgi += userUnit.agi * (agi - 100) * .01f; 
    }
    retVal.Agi += (int)retAgi;
    retVal.Agi += agiUpBinary;
    //減算
    foreach (int agiDownNum in agiDown) {
      retVal.Agi -= (int)(userUnit.agi - (userUnit.agi * agiDownNum * .01f));
    }
    //マイナス値はバグるので修正
    if (retVal.Atk <= 0) {
      // Any stat that ends at zero or below is raised to 1.
      retVal.Atk = 1;
    }
    if (retVal.HP <= 0) {
      retVal.HP = 1;
    }
    if (retVal.Agi <= 0) {
      retVal.Agi = 1;
    }
    return retVal;
  }

  /// <summary>
  /// ユニットのアビリティとアクセサリーからトレイトIDを取得するメソッド
  /// </summary>
  /// <param name="userUnit"></param>
  /// <param name="userAccessory"></param>
  /// <returns></returns>
  public List<int> GetTraitIDs(UserUnitData userUnit,UserAccessoryData[] userAccessory) {
    // Collects enchant ids in this order: abilities 1 to 4, then accessory slot 1, then slot 2. An
    // ability contributes only when both the unlock record and the master ability slot are
    // nonzero.
    List<int> enchantIds = new List<int>();

    UserUnitData currentUnit = userUnit;

    //ユニットの覚醒アビリティを取得する(あれば)
    UnitUnlockDataModel ability = currentUnit.GetUnitUnlock();
   
    //アビリティがあれば
    if (ability.ability01 != 0) {
      if(currentUnit.unitDM.ability01 != 0) {
        enchantIds.AddRange(currentUnit.GetAbilityTrait(currentUnit.unitDM.ability01));
      }
    }
    if (ability.ability02 != 0) {
      if (currentUnit.unitDM.ability02 != 0) {
        enchantIds.AddRange(currentUnit.GetAbilityTrait(currentUnit.unitDM.ability02));
      }
    }
    if (ability.ability03 != 0) {
      if (currentUnit.unitDM.ability03 != 0) {
        enchantIds.AddRange(currentUnit.GetAbilityTrait(currentUnit.unitDM.ability03));
      }
    }
    if (ability.ability04 != 0) {
      if (currentUnit.unitDM.ability04 != 0) {
        enchantIds.AddRange(currentUnit.GetAbilityTrait(currentUnit.unitDM.ability04));
      }
    }

    //ガジェット取得
    //アクセサリーを装備しているならトレイトを返す
    if (!Singleton<UnitDetailDataV2>.Instance.IsMyUnit) {
      // Another player's unit reads accessories from the passed array. An upgradeNum of 3 adds
      // magic1 to magic3 in that order.
      if (0 < currentUnit.accessories_id || userAccessory[0] != null) {
        UserAccessoryData tempAccessory = userAccessory[0];
        if (1 <= tempAccessory.upgradeNum) {
          enchantIds.Add(tempAccessory.accessoryDM.magic1);
        }
        if (2 <= tempAccessory.upgradeNum) {
          enchantIds.Add(tempAccessory.accessoryDM.magic2);
        }
        if (3 <= tempAccessory.upgradeNum) {
          enchantIds.Add(tempAccessory.accessoryDM.magic3);
        }
        if (4 <= tempAccessory.upgradeNum) {
          enchantIds.Add(tempAccessory.accessoryDM.magic4);
        }
        if (5 <= tempAccessory.upgradeNum) {
          enchantIds.Add(tempAccessory.accessoryDM.magic5);
        }
      }
      if(0 < currentUnit.accessories_id_2 || userAccessory[1] != null) {
        UserAccessoryData tempAccessory = userAccessory[1];
        if (1 <= tempAccessory.upgradeNum) {
          enchantIds.Add(tempAccessory.accessoryDM.magic1);
        }
        if (2 <= tempAccessory.upgradeNum) {
          enchantIds.Add(tempAccessory.accessoryDM.magic2);
        }
        if (3 <= tempAccessory.upgradeNum) {
          enchantIds.Add(tempAccessory.accessoryDM.magic3);
        }
        if (4 <= tempAccessory.upgradeNum) {
          enchantIds.Add(tempAccessory.accessoryDM.magic4);
        }
        if (5 <= tempAccessory.upgradeNum) {
          enchantIds.Add(tempAccessory.accessoryDM.magic5);
        }
      }
    }
    else {
      // The player's own unit reads accessories from the local inventory by the ids stored on the
      // unit. Ids of 0 or less mean an empty slot.
      if (0 < currentUnit.accessories_id) {
        UserAccessoryData tempAccessory =
          Singleton<GameDataManager>.Instance.userAccessoryData.Data[currentUnit.accessories_id];
        if (1 <= tempAccessory.upgradeNum) {
          enchantIds.Add(tempAccessory.accessoryDM.magic1);
        }
        if (2 <= tempAccessory.upgradeNum) {
          enchantIds.Add(tempAccessory.accessoryDM.magic2);
        }
        if (3 <= tempAccessory.upgradeNum) {
          enchantIds.Add(tempAccessory.accessoryDM.magic3);
        }
        if (4 <= tempAccessory.upgradeNum) {
          enchantIds.Add(tempAccessory.accessoryDM.magic4);
        }
        if (5 <= tempAccessory.upgradeNum) {
          enchantIds.Add(tempAccessory.accessoryDM.magic5);
        }
      }
      if (0 < currentUnit.accessories_id_2) {
        UserAccessoryData tempAccessory =
          Singleton<GameDataManager>.Instance.userAccessoryData.Data[currentUnit.accessories_id_2];
        if (1 <= tempAccessory.upgradeNum) {
          enchantIds.Add(tempAccessory.accessoryDM.magic1);
        }
        if (2 <= tempAccessory.upgradeNum) {
          enchantIds.Add(tempAccessory.accessoryDM.magic2);
        }
        if (3 <= tempAccessory.upgradeNum) {
          enchantIds.Add(tempAccessory.accessoryDM.magic3);
        }
        if (4 <= tempAccessory.upgradeNum) {
          enchantIds.Add(tempAccessory.accessoryDM.magic4);
        }
        if (5 <= tempAccessory.upgradeNum) {
          enchantIds.Add(tempAccessory.accessoryDM.magic5);
        }
      }
    }
    return enchantIds;
  }

  /// <summary>
  /// ユニットをレイドから外す
  /// </summary>
  public bool UnitRemove () {
    //リーダーのID入れといて、残ったら差し替えるようにする
    long leaderId = Singleton<UnitDetailDataV2>.Instance.CurrentPartyData.GetleaderId(
      Singleton<UnitDetailDataV2>.Instance.CurrentPartyData.leaderIndex
    );

    // Only the first slot holding this unit's id is cleared to 0.
    if(Singleton<UnitDetailDataV2>.Instance.CurrentPartyData.unit01_id ==
      Singleton<UnitDetailDataV2>.Instance.Data.id
    ) {
      Singleton<UnitDetailDataV2>.Instance.CurrentPartyData.SetUnitID(1,0);
    }
    else if (Singleton<UnitDetailDataV2>.Instance.CurrentPartyData.unit02_id ==
      Singleton<UnitDetailDataV2>.Instance.Data.id
    ) {
      Singleton<UnitDetailDataV2>.Instance.CurrentPartyData.SetUnitID(2,0);
    }
    else  if (Singleton<UnitDetailDataV2>.Instance.CurrentPartyData.unit03_id ==
      Singleton<UnitDetailDataV2>.Instance.Data.id
    ) {
      Singleton<UnitDetailDataV2>.Instance.CurrentPartyData.SetUnitID(3,0);
    }
    else  if (Singleton<UnitDetailDataV2>.Instance.CurrentPartyData.unit04_id ==
      Singleton<UnitDetailDataV2>.Instance.Data.id
    ) {
      Singleton<UnitDetailDataV2>.Instance.CurrentPartyData.SetUnitID(4,0);
    }

    //リーダーいなくなったら次を設定する
    if (leaderId == Singleton<UnitDetailDataV2>.Instance.Data.id) {
      // If the removed unit was the leader, the first slot still holding a unit becomes leader.
      // Its unit id is passed to SetleaderIndex. With all slots empty, no leader is set.
      if (Singleton<UnitDetailDataV2>.Instance.CurrentPartyData.unit01_id != 0) {
        Singleton<UnitDetailDataV2>.Instance.CurrentPartyData.SetleaderIndex(
          Singleton<UnitDetailDataV2>.Instance.CurrentPartyData.unit01_id
        );
      }
      else if(Singleton<UnitDetailDataV2>.Instance.CurrentPartyData.unit02_id != 0) {
        Singleton<UnitDetailDataV2>.Instance.CurrentPartyData.SetleaderIndex(
          Singleton<UnitDetailDataV2>.Instance.CurrentPartyData.unit02_id
        );
      }
      else if(Singleton<UnitDetailDataV2>.Instance.CurrentPartyData.unit03_id != 0) {
        Singleton<UnitDetailDataV2>.Instance.CurrentPartyData.SetleaderIndex(
          Singleton<UnitDetailDataV2>.Instance.CurrentPartyData.unit03_id
        );
      }
      else if(Singleton<UnitDetailDataV2>.Instance.CurrentPartyData.unit04_id != 0) {
        Singleton<UnitDetailDataV2>.Instance.CurrentPartyData.SetleaderIndex(
          Singleton<UnitDetailDataV2>.Instance.CurrentPartyData.unit04_id
        );
      }
    }
    // Returns true on every path.
    return true;
  }

  /// <summary>
  /// お気に入りユニット登録ポップアップ
  /// </summary>
  /// <param name="endAction"></param>
  private void InstanceSetFavoriteUnitPopup(Action endAction) {

    // The popup prefab is loaded from Resources and placed on the shared UI canvas. OK and cancel
    // each work once and remove the back event. Only OK runs endAction, and it runs before the
    // popup is destroyed.
    GameObject instatance = (GameObject)Instantiate(Resources.Load("Popup02Medium"));
    instatance.transform.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
    Singleton<GameUIManager>.Instance.InitRectTransform(instatance, new Vector3(1, 1, 1));
    PopupObjects com = instatance.GetComponent<PopupObjects>();
    com.titleText.text = "確認";
    com.detailText.text = "お気に入り登録すると\n" +
      "ホーム画面のユニットと\n" +
      "プロフィールに表示されるユニットが\n" +
      "お気に入りユニットに固定されます。\n" +
      "お気に入り登録しますか？";
    // OKボタンの設定
    com.positiveBtn.OnClickAsObservable()
      .First(x => Input.touchCount < 2 && !(Input.GetKey(KeyCode.Escape)))
      .Subscribe(_ => {
        Singleton<BackButtonManager>.Instance.SetEneble(false);
        com.closeAnim.WaitBooleanEndEvent(
        "PopupFlag",
        false,
        () => {
          Singleton<BackButtonManager>.Instance.SetEneble(true);
          Singleton<BackButtonManager>.Instance.DeleteLastEvent();
          endAction();
          Destroy(instatance);
          instatance = null;
        }
      );
      });
    // キャンセルボタンの設定
    com.negativeBtn.OnClickAsObservable()
      .First(x => Input.touchCount < 2 && !(Input.GetKey(KeyCode.Escape)))
      .Subscribe(_ => {
        Singleton<BackButtonManager>.Instance.SetEneble(false);
        com.closeAnim.WaitBooleanEndEvent(
        "PopupFlag",
        false,
        () => {
          Singleton<BackButtonManager>.Instance.SetEneble(true);
          Singleton<BackButtonManager>.Instance.DeleteLastEvent();
          Destroy(instatance);
          instatance = null;
        }
      );
      });
    // Closing through the back button dismisses the popup without running endAction.
    Singleton<BackButtonManager>.Instance.SetEvent(this, () => {
      Singleton<BackButtonManager>.Instance.SetEneble(false);
      com.closeAnim.WaitBooleanEndEvent(
        "PopupFlag",
        false,
        () => {
          Singleton<BackButtonManager>.Instance.SetEneble(true);
          Destroy(instatance);
          instatance = null;
        }
      );
    }, () => {
    });
  }
  /// <summary>
  /// お気に入りユニット解除ポップアップ
  /// </summary>
  /// <param name="endAction"></param>
  private void InstanceReleaseFavoriteUnitPopup(Action endAction) {

    // Same structure as the registration popup, with a release question. Its endAction sends 0 to
    // clear the favorite.
    GameObject instatance = (GameObject)Instantiate(Resources.Load("Popup02Medium"));
    instatance.transform.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
    Singleton<GameUIManager>.Instance.InitRectTransform(instatance, new Vector3(1, 1, 1));
    PopupObjects com = instatance.GetComponent<PopupObjects>();
    com.titleText.text = "確認";
    com.detailText.text = "お気に入りから解除しますか？";
    // OKボタンの設定
    com.positiveBtn.OnClickAsObservable()
      .First(x => Input.touchCount < 2 && !(Input.GetKey(KeyCode.Escape)))
      .Subscribe(_ => {
        Singleton<BackButtonManager>.Instance.SetEneble(false);
        com.closeAnim.WaitBooleanEndEvent(
     "PopupFlag",
     false,
     () => {
       Singleton<BackButtonManager>.Instance.SetEneble(true);
       Singleton<BackButtonManager>.Instance.DeleteLastEvent();
       endAction();
       Destroy(instatance);
       instatance = null;
     }
   );
      });
    // キャンセルボタンの設定
    com.negativeBtn.OnClickAsObservable()
      .First(x => Input.touchCount < 2 && !(Input.GetKey(KeyCode.Escape)))
      .Subscribe(_ => {
        Singleton<BackButtonManager>.Instance.SetEneble(false);
        com.closeAnim.WaitBooleanEndEvent(
        "PopupFlag",
        false,
        () => {
          Singleton<BackButtonManager>.Instance.SetEneble(true);
          Singleton<BackButtonManager>.Instance.DeleteLastEvent();
          Destroy(instatance);
          instatance = null;
        }
      );
      });
    // バックボタンイベントのセット
    Singleton<BackButtonManager>.Instance.SetEvent(this, () => {
      Singleton<BackButtonManager>.Instance.SetEneble(false);
      com.closeAnim.WaitBooleanEndEvent(
      "PopupFlag",
      false,
      () => {
        Singleton<BackButtonManager>.Instance.SetEneble(true);
        Destroy(instatance);
        instatance = null;
      }
    );
    }, () => {
    });
  }
  /// <summary>
  /// お気に入りユニット変更ポップアップ
  /// </summary>
  /// <param name="endAction"></param>
  private void InstanceChangeFavoriteUnitPopup(Action endAction) {

    // The prefab comes from UnitDetailObjectV2. Its alert controller is given the user record of
    // the current favorite so the popup can show the unit being replaced.
    GameObject instance = Instantiate(Singleton<UnitDetailObjectV2>.Instance.FavoriteUnitEquipAlertPopupPre);
    instance.transform.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
    Singleton<GameUIManager>.Instance.InitRectTransform(instance, new Vector3(1, 1, 1));
    PopupObjects com = instance.GetComponent<PopupObjects>();
    AccessoryEquipAlertController ctrl = instance.GetComponent<AccessoryEquipAlertController>();
    ctrl.SetData(Singleton<GameDataManager>.Instance.userUnitData.Data[Singleton<GameDataManager>.Instance.userData.FavoriteUnitId]);
    // OKボタンの設定
    com.positiveBtn.OnClickAsObservable()
      .First(x => Input.touchCount < 2 && !(Input.GetKey(KeyCode.Escape)))
      .Subscribe(_ => {
        Singleton<BackButtonManager>.Instance.SetEneble(false);
        com.closeAnim.WaitBooleanEndEvent(
        "PopupFlag",
        false,
        () => {
          Singleton<BackButtonManager>.Instance.SetEneble(true);
          Singleton<BackButtonManager>.Instance.DeleteLastEvent();
          endAction();
          Destroy(instance);
          instance = null;
        }
      );
      });
    // キャンセルボタンの設定
    com.negativeBtn.OnClickAsObservable()
      .First(x => Input.touchCount < 2 && !(Input.GetKey(KeyCode.Escape)))
      .Subscribe(_ => {
        Singleton<BackButtonManager>.Instance.SetEneble(false);
        com.closeAnim.WaitBooleanEndEvent(
        "PopupFlag",
        false,
        () => {
          Singleton<BackButtonManager>.Instance.SetEneble(true);
          Singleton<BackButtonManager>.Instance.DeleteLastEvent();
          Destroy(instance);
          instance = null;
        }
      );
      });
    // バックボタンイベントのセット
    Singleton<BackButtonManager>.Instance.SetEvent(this, () => {
      Singleton<BackButtonManager>.Instance.SetEneble(false);
      com.closeAnim.WaitBooleanEndEvent(
      "PopupFlag",
      false,
      () => {
        Singleton<BackButtonManager>.Instance.SetEneble(true);
        Destroy(instance);
        instance = null;
      }
    );
    }, () => {
    });
  }
  // お気に入りユニットの登録

  private IEnumerator ConnectFavoriteUnit(long id) {
    // Sends the unit id (0 releases) as the unit_id parameter to the favorite-unit endpoint while
    // a small loading window is shown. It polls IsDone every frame, and on success refreshes the
    // favorite mark from userData. The back button is enabled again after the request is disposed.
    Singleton<BackButtonManager>.Instance.SetEneble(false);

    Dictionary<string, string> QueryParams = new Dictionary<string, string>();
    QueryParams.Add("unit_id", id.ToString());

    Singleton<GameDataManager>.Instance.isConnect = true;

    Singleton<GameUIManager>.Instance.ctrlLoading.MakeSmallLoadingWindow(LoadingController.LoadType.Connect);

    using (var data = Singleton<NetworkManager>.Instance.Download(
    Singleton<GameDataManager>.Instance.GetServerProgramPath() + "api/user/favorite/unit/set",
    QueryParams, true, true, null, true)) {
      while (!data.IsDone) yield return 0;

      // Only the no-error path clears isConnect, closes the loading window and updates the mark.
      if (data.Error == null) {
        Singleton<GameDataManager>.Instance.isConnect = false;

        Singleton<GameUIManager>.Instance.ctrlLoading.DestroyLoadingWindow();

        FavoriteImage.SetActive(
          Singleton<UnitDetailDataV2>.Instance.IsMyUnit &&
          Singleton<GameDataManager>.Instance.userData.FavoriteUnitId ==
          Singleton<UnitDetailDataV2>.Instance.Data.id
        );
      }
    }
    Singleton<BackButtonManager>.Instance.SetEneble(true);
  }

  /// <summary>
  /// テキストの設定
  /// </summary>
  private void SetTextNotOwnUnit() {
    // 対象ユニットの名前のテキストを設定
    UnitNameText.text = Singleton<UnitDetailDataV2>.Instance.UnitData.nickname + Singleton<UnitDetailDataV2>.Instance.UnitData.name;
    // レベルのテキストを設定
    UnitLvText.text = "1";
    // 最大レベルのテキストを設定
    UnitMaxLvText.text =
      CacheManager.RarityMasterData[Singleton<UnitDetailDataV2>.Instance.UnitData.rarity.ToString()].max_lv.ToString();
    // HPのテキストを設定
    HpValueText.text = Singleton<UnitDetailDataV2>.Instance.UnitData.hp.ToString();
    // 攻撃力のテキストを設定
    AtkValueText.text = Singleton<UnitDetailDataV2>.Instance.UnitData.atk.ToString();
    // 俊敏性のテキストを設定
    AgiValueText.text = Singleton<UnitDetailDataV2>.Instance.UnitData.agi.ToString();
    // 経験値のテキストを設定
    ExpValueText.text = CacheManager.UnitExpMasterData["1"].exp.ToString();
    // 特性テキストを設定
    PropertyText01.text = CacheManager.UnitMasterData[Singleton<UnitDetailDataV2>.Instance.UnitData.id.ToString()].Characteristic1;
    PropertyText02.text = CacheManager.UnitMasterData[Singleton<UnitDetailDataV2>.Instance.UnitData.id.ToString()].Characteristic2;
    PropertyText03.text = CacheManager.UnitMasterData[Singleton<UnitDetailDataV2>.Instance.UnitData.id.ToString()].Characteristic3;

    /// 声優のテキストを設定
    CvText.text = "CV:" + Singleton<UnitDetailDataV2>.Instance.UnitData.cv;
    // Unlike SetText, this path shows level 1, the rarity's max_lv, master stats and the level "1"
    // threshold. The comprehensive value is fixed to "0" and SetComprehensivePower is not called.
    SynthesisValueText.text = "0";
  }

  /// <summary>
  /// その他情報の設定
  /// </summary>
  private void SetOtherDataNotOwnUnit() {
    // レアリティを設定
    for (int i = 0; i < 4; i++) {
      // Rarity marks are set the same way as in SetOtherData.
      if (Singleton<UnitDetailDataV2>.Instance.UnitData.rarity > i) {
        Rarity[i].SetActive(true);
      }
      else {
        Rarity[i].SetActive(false);
      }
    }

    // 経験値ゲージを設定
    ExpGauge.GetComponent<Slider>().value = 0f;
        // With no user record to compare, the mark is shown when the favorite unit's master id
        // equals this master unit id. A favorite id of 0 skips the lookup.
        FavoriteImage.SetActive(
      Singleton<GameDataManager>.Instance.userData.FavoriteUnitId != 0 &&
      Singleton<GameDataManager>.Instance.userUnitData.Data[Singleton<GameDataManager>.Instance.userData.FavoriteUnitId].unitDM.id ==
      Singleton<UnitDetailDataV2>.Instance.UnitData.id
    );
  }

  // ユニットパラメータ情報
  public void SetAccessoryStatusNotOwnUnit() {
    // Parameters come from the master record only, so the differences are measured against the
    // master stats.
    UnitParameter statusParam = ComboExtensions.GetUnitParameter(Singleton<UnitDetailDataV2>.Instance.UnitData);

    //デフォルトステータスは、現在のキャラステータスから引く(デフォ時に下がるのを解消したい為、やむなし)
    HpAcceText.text = (statusParam.HP - Singleton<UnitDetailDataV2>.Instance.UnitData.hp).ToString();
    AtkAcceText.text = (statusParam.Atk - Singleton<UnitDetailDataV2>.Instance.UnitData.atk).ToString();
    AgiAcceText.text = (statusParam.Agi - Singleton<UnitDetailDataV2>.Instance.UnitData.agi).ToString();
  }

  /// <summary>
  /// 持ってないユニット用のディティール
  /// </summary>
  /// <returns>The not own unit detail.</returns>
  private IEnumerator SetNotOwnUnitDetail() {
    // Like SetGachaDetail, but the overlay button is made non-interactable and gets no back
    // subscription, and the stack control is turned off too.
    VoiceButton.interactable = false;
    LvUpButton.interactable = false;
    LimitOverButton.interactable = false;
    EquipButton.interactable = false;
    SkillButton.interactable = false;
    SkinButton.interactable = false;
    AwakeButton.interactable = false;
    StackAbility.Interactible = false;

    GameObject instance = (GameObject)Instantiate(GachaDetailButton);
    instance.transform.SetParent(transform);
    GachaDetailAnim = instance.GetComponent<Animator>();
    GachaDetailAnim.SetInteger("DetailSceneFlag",1);
    instance.GetComponent<Button>().interactable = false;
    yield return 0;
    Singleton<GameUIManager>.Instance.InitRectTransform(instance,new Vector3(1,1,1));

    Transform Sub = instance.transform.FindChild("UnitInfo/SubMenuBtn");
    Transform Status = instance.transform.FindChild("Status/StatusBase");
    Transform Ability = Status.FindChild("Ability");

    ImageZoomButton.transform.SetParent(Sub);
    BackStoryButton.transform.SetParent(Sub);
    ActiveStatusListButton.transform.SetParent(Status);
    AbilityButton01.transform.SetParent(Ability);                                                                                                                     // 能力解放ボタン
    AbilityButton02.transform.SetParent(Ability);                                                                                                                                                                                                          // 能力解放ボタン
    AbilityButton03.transform.SetParent(Ability);                                                                                                                                                                                                          // 能力解放ボタン
    AbilityButton04.transform.SetParent(Ability);                                                                                                                                                                                                          // 能力解放ボタン
  }

  /// <summary>
  /// UnitModelのインスタンス
  /// </summary>
  public void InstanceUnitModel() {
    // The model load is restarted by name, so at most one load coroutine is running.
    StopCoroutine("InstanceUnitModelCoroutine");
    StartCoroutine("InstanceUnitModelCoroutine");
  }
  private IEnumerator InstanceUnitModelCoroutine() {
    // The previous model root is destroyed first, so reloading never leaves two models in the
    // scene.
    if (UnitModelParent != null) {
      MonoBehaviourCustom.Destroy(UnitModelParent);
      UnitModelParent = null;
    }
    // The new root carries a loader component whose placeholder object is the parent for the model
    // once it arrives.
    UnitModelParent = new GameObject();
    UnitModelParent.name = "ModelParent";
    UIAssetLoadController load = UnitModelParent.AddComponent<UIAssetLoadController>();
    load.LoadUIsize = LoadingController.LOAD_UI_SIZE.L48x48BC;
    GameObject work = load.MakeAssetLoadingObj(load.LoadUIsize, UnitModelParent.transform);
    work.transform.localPosition = Vector3.zero;
    int weaponID = 0;
    int skinID = 0;
    // A unit the player does not own uses no weapon and skin 0. The player's own unit looks up its
    // first main weapon in the local inventory. Another player's unit uses MainWeaponData[0], and
    // if that array is null both ids stay 0.
    if (Singleton<UnitDetailDataV2>.Instance.isNotOwnUnit) {
      weaponID = 0;
      skinID = 0;
    }
    else if (Singleton<UnitDetailDataV2>.Instance.IsMyUnit) {
      weaponID = (Singleton<UnitDetailDataV2>.Instance.Data.main_weapon_ids[0] != 0L)
        ? Singleton<GameDataManager>.Instance.userWeaponData.Data[Singleton<UnitDetailDataV2>.Instance.Data.main_weapon_ids[0]].weapon_id : 0;
      skinID = Singleton<UnitDetailDataV2>.Instance.Data.skin_id;
    }
    else if (Singleton<UnitDetailDataV2>.Instance.MainWeaponData != null) {
      weaponID = (Singleton<UnitDetailDataV2>.Instance.MainWeaponData[0] == null) ? 0 : Singleton<UnitDetailDataV2>.Instance.MainWeaponData[0].weapon_id;
      skinID = Singleton<UnitDetailDataV2>.Instance.Data.skin_id;
    }

    UnitAssetPath unitAsset = new UnitAssetPath(Singleton<UnitDetailDataV2>.Instance.UnitData.id, skinID);
    UnitAndWeapon unit = Singleton<UnitLoader>.Instance.LoadUnitSpecificAnimAndWeapon(
      unitAsset, weaponID, null, true, true, UnitModelParent);
    // Every transform under the root is moved to layer 28 now. The same is done again after the
    // model is attached below, since the model's objects are added later.
    Transform[] children = UnitModelParent.GetComponentsInChildren<Transform>(true);
    foreach (Transform child in children) {
      child.gameObject.layer = 28;
    }
    while (!unit.IsDone) { yield return 0; }
    // On timeout the coroutine stops, and the loading placeholder is left in place.
    if (unit.IsTimeout) { yield break; }

    GameObject unitModel = unit.UnitObj;
    unitModel.transform.parent = work.transform;
    // The model is first placed at an offset of 100, 100 inside the placeholder. After one frame,
    // once the placeholder is cleaned up, it is reset to the origin.
    unitModel.transform.localPosition = new Vector3(100f, 100f, 0f);
    unitModel.transform.localRotation = Quaternion.Euler(0, 180, 0);
    // Scale is raised by 1.13 on x and y, x is forced positive with Math.Abs, and z is set to 1.
    // Together with the 180° Y rotation this sets the model's facing.
    unitModel.transform.localScale = new Vector3(
      Math.Abs(unitModel.transform.localScale.x * 1.13f),
      unitModel.transform.localScale.y * 1.13f,
      1f
    );
    var UnitAnimation = unitModel.GetComponent<Animation>();
    Animator Anim = unitModel.GetComponent<Animator>();
    if (Anim != null) {
      // The Animator's WorldSpaceEffect flag is cleared when an Animator exists. Models without
      // one are left unchanged.
      Anim.SetBool("WorldSpaceEffect", false);
    }
    children = UnitModelParent.GetComponentsInChildren<Transform>(true);
    foreach (Transform child in children) {
      child.gameObject.layer = 28;
    }
    yield return 0;
    load.DestroyAssetLoadObj();

    // The model may be gone after the one-frame wait. In that case the shadow step is skipped.
    if (unitModel == null) { yield break; }
    unitModel.transform.localPosition = Vector3.zero;
    //影のセット
    GameObject ShadowInstance = Instantiate(UnitShadowPre);
    // The shadow is parented under the model's child named "shadow", pushed slightly back on z and
    // put on the same layer as the model.
    ShadowInstance.transform.SetParent(unitModel.transform.FindChild("shadow"));
    ShadowInstance.transform.localPosition = new Vector3(0f, 0f, -1f);
    ShadowInstance.transform.localScale = Vector3.one;
    ShadowInstance.layer = 28;
  }

  /// <summary>
  /// unit modelの削除
  /// </summary>
  public void DestroyModel() {
    // Safe to call repeatedly because the field is cleared after destroying.
    if (UnitModelParent != null) {
      MonoBehaviourCustom.Destroy(UnitModelParent);
      UnitModelParent = null;
    }
  }
  public void MakeVoiceOffPopup() {
    // Uses the single-button popup from Resources, stretched over the shared UI canvas by zeroing
    // sizeDelta.
    GameObject instance = (GameObject)Instantiate(Resources.Load("Popup01Medium"));
    RectTransform RecT = instance.GetComponent<RectTransform>();
    RecT.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
    RecT.localPosition = Vector3.zero;
    RecT.localScale = Vector3.one;
    RecT.sizeDelta = Vector2.zero;
    PopupObjects com = instance.GetComponent<PopupObjects>();
    com.titleText.text = "エラー";
    com.detailText.text = "ボイスのロードがOFFになっています。" +
      "\n" + "その他メニュー→オプション内のVOICEロードより" +
      "\n" + "設定をONにしてください。";
    // ボタンの設定
    Button posBtn = com.positiveBtn;
    posBtn.transform.FindChild("Text").GetComponent<Text>().text = "OK";
    // The OK button works once. It removes the back event first, then destroys the popup after the
    // close animation.
    if (posBtn != null) {
      posBtn.OnClickAsObservable()
        .First()
        .Subscribe(_ => {
          Singleton<BackButtonManager>.Instance.DeleteLastEvent();
          com.closeAnim.WaitBooleanEndEvent(
                    "PopupFlag",
                    false,
                    () => {
                      Destroy(instance);
                    }
                  );
        });
    }
    // The back path plays the OK_SMALL sound and closes the popup the same way, without calling
    // DeleteLastEvent.
    Singleton<BackButtonManager>.Instance.SetEvent(this, () => {
      com.closeAnim.WaitBooleanEndEvent(
                    "PopupFlag",
                    false,
                    () => {
                      Destroy(instance);
                    }
                  );
    }, SE_NAME.OK_SMALL, null);
  }
  #endregion
}
