/*
 * Drives the upgrade screen for one command slot's skill: it shows the current rank beside the
 * next, compares the runes that rank needs with those owned, and sends the upgrade to the server.
 * CreateDetail fills two detail pages, finds the unlock level with GetNeedLevel, builds the
 * next-rank Skill through GetSkill, and ends in SetData, which draws the texts and sets the
 * upgrade button. Confirming the popup runs TransmissionCoroutine, whose effect calls Result to
 * redraw through CreateDetail. The shown skill, rank and command live in the
 * SkillDetailMainController singleton; nextUpGradeData must be set before the rune buttons or
 * popup read it.
 */
using System.Linq;
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using UniRx;
using UnityEngine.UI;
using System.Text;
using Battle;


/// <summary>
/// スキル強化ComにアタッチされるController
/// </summary>
public class SkillUpGradeControllerV2 : MonoBehaviourCustom
{
	/// <summary>
	/// スキル詳細ページ（説明文とか）
	/// </summary>
	public GameObject SkillDetailPagePre;
	/// <summary>
	/// ルン消費確認ポップ
	/// </summary>
	public GameObject RuneUsePopupPrefab;
	/// <summary>
	/// ルン詳細ポップ
	/// </summary>
	public GameObject RunePopup;
	/// <summary>
	/// 現在の詳細表示のためのオブジェクト
	/// </summary>
	public GameObject BeforeSkillDetail;
	/// <summary>
	/// 強化後の詳細表示のためのオブジェクト
	/// </summary>
	public GameObject AfterSkillDetail;

	/// <summary>
	/// 詳細表示するポップオブジェクト
	/// </summary>
	public GameObject resultPopupObject { get; private set; }

	/// <summary>
	/// 強化ボタン
	/// </summary>
	public Button UpGradeButton;
	/// <summary>
	/// ルンボタン
	/// </summary>
	public Button[] RuneButton;

	/// <summary>
	/// ルン所有画像
	/// </summary>
	public RawImage[] RuneImage;

	/// <summary>
	/// 必要レベルダイアログ
	/// </summary>
	public Text NeedLevel;

	/// <summary>
	/// 解放時必要レベルダイアログ
	/// </summary>
	public Text UnLockText;
	/// <summary>
	/// ルン強化で　必要なルン数　
	/// </summary>
	public Text[] NeedNumTexts;
	/// <summary>
	/// ルン強化で　現在所有しているルン数　
	/// </summary>
	public Text[] HaveNumTexts;
	/// <summary>
	/// 現在のスキルステータス
	/// </summary>
	public Text[] BeforeStatusTexts;
	/// <summary>
	/// 強化後のスキルステータス
	/// </summary>
	public Text[] AfterStatusTexts;

	/// <summary>
	/// シーンのアニメーション
	///	0:open or none
	///　1:スキルリスト　へ強化画面から
	/// </summary>
	public Animator SceneAnim;
	/// <summary>
	/// アニメーション停止時間
	/// </summary>
	private float AnimTime = 0.3f;

	/// <summary>
	/// Detail pages for the current and the next rank; CreateDetail creates each once under its
	/// holder and reuses it on every later redraw, such as the one made from Result.
	/// </summary>
	GameObject beforeDetail;
	GameObject AfterDetail;

	/// <summary>
	/// 現在のスキルデータのマスター
	/// </summary>
	SkillDataModel skillData;
	/// <summary>
	/// 現在のスキル強化情報
	/// </summary>
	SkillUpgradeDataModel upGradeData;
	/// <summary>
	/// 次のスキル強化情報
	/// </summary>
	SkillUpgradeDataModel nextUpGradeData;
	/// <summary>
	/// Set by SetData and read by ChangeButtonState: needLv is the unit level that unlocks the next
	/// rank, or 0 when GetNeedLevel found no row, and nowLv is the unit's level.
	/// </summary>
	int needLv = 0;
	int nowLv = 0;
	/// <summary>
	/// Copied from the tutorial flag when sending starts, so Result knows to finish the tutorial
	/// step; Result sets it back to false when it does.
	/// </summary>
	bool isTutorial = false;

	/// <summary>
	/// Wires the buttons once. The three rune buttons look up the rune master by the ids in
	/// nextUpGradeData, so they only work after CreateDetail or SetData has filled it.
	/// </summary>
	void Start()
	{
		// ルン表示ボタン 0
		RuneButton[0].OnClickAsObservable ().Subscribe (_ => {
			RuneExtension.OpenRunePopup (RunePopup, 
				CacheManager.RuneMasterData[nextUpGradeData.upgrade_rune1.ToString()]);
		});
		// ルン表示ボタン 1
		RuneButton[1].OnClickAsObservable ().Subscribe (_ => {
			RuneExtension.OpenRunePopup (RunePopup, 
				CacheManager.RuneMasterData[nextUpGradeData.upgrade_rune2.ToString()]);
		});
		// ルン表示ボタン 2
		RuneButton[2].OnClickAsObservable ().Subscribe (_ => {
			RuneExtension.OpenRunePopup (RunePopup, 
				CacheManager.RuneMasterData[nextUpGradeData.upgrade_rune3.ToString()]);
		});

		// アップグレードボタン
		UpGradeButton.OnClickAsObservable ().Subscribe (_ => {
			// In multi mode, a true result from CheckPlayerReady (called with null) ends the click
			// here, so no confirmation popup opens.
			if(Singleton<UnitDetailDataV2>.Instance.IsMulti) 
			{
				LobbyString lobby = new LobbyString();
				if( lobby.CheckPlayerReady(null) ) return;
			}
			// ルン消費の確認
			CreateRuneUsePopup();
		});

		// ヘッダー名の変更
		Singleton<GameSceneManager>.Instance.ChangeHeaderName(HEADER_NAME.Unit_Detail_SkillUpGrade);
		// 戻るボタン処理の追加
		Singleton<BackButtonManager>.Instance.SetEvent(this, () =>
		{
			// StartCoroutine with a string finds the coroutine by name, so this text must stay
			// equal to the method name BackButtonCoroutine.
			StartCoroutine("BackButtonCoroutine");
		}, null);

		// ルート時用
		if(Singleton<UnitDetailDataV2>.Instance.isSkillUpGradeTuto) 
		{
			// During the skill upgrade tutorial the button object and the popup action are handed
			// to SkillDetailMainController, so the tutorial can point at the button and open the
			// same popup a click would.
			Singleton<SkillDetailMainController>.Instance.SkillUpGradeButton = UpGradeButton.gameObject;
			Singleton<SkillDetailMainController>.Instance.TutoAction = CreateRuneUsePopup;
		}
	}

	/// <summary>
	/// 戻るボタン
	/// </summary>
	IEnumerator BackButtonCoroutine()
	{
		// Leaves for the skill list in two halves of AnimTime, 0.15 s each with 0.3, with the back
		// button off and the unit detail collider placed for the whole move. After the first half
		// the list is created, positioned and animated; after the second this screen is destroyed
		// and the back button and collider are restored.
		Singleton<BackButtonManager>.Instance.SetEneble(false);
		Singleton<UnitDetailInstanceV2>.Instance.InstanceUnitDetailCollider();
		SceneAnim.SetBool("SceneAnimFlag", false);

		yield return new WaitForSeconds(AnimTime / 2);
		Singleton<GameSceneManager>.Instance.ChangeHeaderName(HEADER_NAME.Unit_Detail_SkillList);
		SkillDetailListController skillDetailPrefs = Singleton<SkillDetailMainController>.Instance
			.InstanceSkillDetailList().GetComponent<SkillDetailListController>();
		skillDetailPrefs.SetInitData();
		skillDetailPrefs.SetContentObjectPosition();

		skillDetailPrefs.SceneAnime.SetInteger("DetailSceneFlag", 4);

		yield return new WaitForSeconds(AnimTime / 2);
		Singleton<SkillDetailMainController>.Instance.DestroySkillUpgrade();
		Singleton<BackButtonManager>.Instance.SetEneble(true);
		Singleton<UnitDetailInstanceV2>.Instance.DestroyUnitDetailCollider();
	}

	/// <summary>
	/// Reloads skillData and upGradeData from the current skill id and rank; nextUpGradeData is
	/// left as it was. TransmissionCoroutine calls it after updating the rank, so
	/// upGradeData.skill_evolve then names the skill for the new rank.
	/// </summary>
	public void SetUpGradeData()
	{
		skillData = CacheManager.SkillMasterData[Singleton<SkillDetailMainController>
			.Instance.CurrentSkillId.ToString()];

		upGradeData = ComboExtensions.GetSkillUpgradeDataModel( skillData.base_id,
			Singleton<SkillDetailMainController>.Instance.CurrentSkillRank);
	}

	/// <summary>
	/// Only runs CreateDetail, which reads skillData for the base id, so skillData must already
	/// hold the current skill, as SetUpGradeData leaves it.
	/// </summary>
	public void CreateUpGradeWindow()
	{
		// 詳細部分を表示する
		CreateDetail ();
	}
	// 詳細部分
	void CreateDetail()
	{
		// 現在
		if( beforeDetail == null )
		{
			// Created on first use only; later calls keep the same page and just call SetData on
			// it again.
			beforeDetail = InstanceSkillDetailPage ( BeforeSkillDetail.transform );
		}
		SkillDetailPageController beforeController = beforeDetail.GetComponent<SkillDetailPageController> ();

		// The same maximum rank is shown on both pages.
		int maxRank = Singleton<UnitDetailControllerV2>.Instance.GetSkillMaxRank( 
			Singleton<SkillDetailMainController>.Instance.CurrentCommandId );

		beforeController.SetData(
			Singleton<SkillDetailMainController>.Instance.CurrentSkillId, 
			Singleton<SkillDetailMainController>.Instance.CurrentSkillRank,
			maxRank,
			Singleton<SkillDetailMainController>.Instance.CurrentSkill);

		// 強化後
		if( AfterDetail == null ) 
		{
			AfterDetail = InstanceSkillDetailPage ( AfterSkillDetail.transform );
		}

		SkillDetailPageController afterController = AfterDetail.GetComponent<SkillDetailPageController> ();

		// 解放するレベルを調べる
		int needLevel = GetNeedLevel ();

		// The next-rank page is filled only when GetNeedLevel returns a positive level; 0 means no
		// unlock row lies above the current rank, so the last back-button event is removed and the
		// screen goes back to the skill list instead.
		int afterSkillId = Singleton<SkillDetailMainController>.Instance.CurrentSkillId;
		// レベルに達していない場合は　次のランクを調べる
		if( needLevel <= 0 )
		{
			// IDを取得する
			skillData = CacheManager.SkillMasterData[Singleton<SkillDetailMainController>
				.Instance.CurrentSkillId.ToString()];
			// ランク上げを取得
			afterSkillId = ComboExtensions.GetSkillUpgradeDataModel(skillData.base_id, Singleton<SkillDetailMainController>.Instance
				.CurrentSkillRank).skill_evolve;

			Singleton<BackButtonManager>.Instance.DeleteLastEvent();
			// レベルに達していない場合は強制的に進化用スキル一覧画面に飛ばす
			StartCoroutine("BackButtonCoroutine");
			return;
		}

		// スキルの次のランクのものを取得
		nextUpGradeData = ComboExtensions.GetSkillUpgradeDataModel(skillData.base_id,
			Singleton<SkillDetailMainController>.Instance.CurrentSkillRank + 1);

		// The next-rank Skill is built from the unit id, the evolved skill id and rank + 1 with
		// that rank's modifiers applied, and kept on the singleton as NextSkill before the after
		// page shows it.
		Singleton<SkillDetailMainController>.Instance.NextSkill = 
			GetSkill(Singleton<UnitDetailDataV2>.Instance.Data.unitDM.id,
				nextUpGradeData.skill_evolve, 
				Singleton<SkillDetailMainController>.Instance.CurrentSkillRank + 1);

		afterController.SetData(
			nextUpGradeData.skill_evolve, 
			Singleton<SkillDetailMainController>.Instance.CurrentSkillRank + 1,
			maxRank,
			Singleton<SkillDetailMainController>.Instance.NextSkill);

		// Here afterSkillId still equals CurrentSkillId, so SetData reloads the current and next
		// upgrade rows of this skill and compares needLevel with the unit's level.
		SetData (afterSkillId, needLevel, Singleton<UnitDetailDataV2>.Instance.Data.level);
	}

	/// <summary>
	/// ルン消費確認を表示
	/// </summary>
	void CreateRuneUsePopup()
	{
		// Only one popup exists at a time: each closing path sets resultPopupObject back to null,
		// so a click while it is open does nothing.
		if( resultPopupObject != null ) 
		{
			return;
		}

		resultPopupObject = Instantiate( RuneUsePopupPrefab );
		// The popup is placed under the header's parent; zero position, unit scale and zero
		// sizeDelta make its rect match its anchors there.
		resultPopupObject.transform.SetParent( 
			SingletonMonoBehaviour<HeaderController>.Instance.gameObject.transform.parent);
		RectTransform rectTrans = resultPopupObject.GetComponent<RectTransform>();
		rectTrans.localPosition = Vector3.zero;
		rectTrans.localScale = Vector3.one;
		rectTrans.sizeDelta = Vector2.zero;
		PopupObjects popupData = resultPopupObject.GetComponent<PopupObjects>();
		// Both popup buttons below take only their first click and ignore clicks made with two or
		// more touches or while Escape is held.
		popupData.detailText.text = "マギアを消費してアップグレードしますか？";

		// ポップイベントを登録
		popupData.positiveBtn.OnClickAsObservable()
			.Where(_ => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape))
			.First()
			.Subscribe( _ => {
				// ボタンを操作不可にする
				Singleton<BackButtonManager>.Instance.SetEneble(false);
				// ポップを閉じる
				popupData.closeAnim.WaitBooleanEndEvent("PopupFlag", false, () => {
					// Runs when the close animation ends: the popup's back-button event is
					// removed, the popup destroyed and the request sent. The back button stays
					// disabled until Result turns it on again.
					Singleton<BackButtonManager>.Instance.DeleteLastEvent();
					Destroy (resultPopupObject);
					resultPopupObject = null;

					// 送信する
					Transmission();
				});
			});

		// キャンセルを押したとき
		popupData.negativeBtn.OnClickAsObservable()
			.Where(_ => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape))
			.First()
			.Subscribe( _ => {
				// ボタンを操作不可にする
				Singleton<BackButtonManager>.Instance.SetEneble(false);
				// ボタンの何度押しを避けるため、操作をブロック
				popupData.positiveBtn.enabled = false;
				// ポップを閉じる
				popupData.closeAnim.WaitBooleanEndEvent("PopupFlag", false, () => {
					// Cancel has already disabled the confirm button so it cannot fire during the
					// close animation; now the popup's back event is removed and the back button
					// restored.
					Singleton<BackButtonManager>.Instance.DeleteLastEvent();
					Destroy (resultPopupObject);
					resultPopupObject = null;
					// ボタンを操作ok
					Singleton<BackButtonManager>.Instance.SetEneble(true);
				});
			});

		// 戻るボタンを登録
		Singleton<BackButtonManager>.Instance.SetEvent(this, () => {
			// ボタンを操作不可にする
			Singleton<BackButtonManager>.Instance.SetEneble(false);
			// ボタンの何度押しを避けるため、操作をブロック
			popupData.positiveBtn.enabled = false;
			// ポップを閉じる
			popupData.closeAnim.WaitBooleanEndEvent("PopupFlag", false, () => {
				// The back key closes the popup the way Cancel does and turns the back button on
				// again.
				Destroy (resultPopupObject);
				resultPopupObject = null;
				// ボタンを操作ok
				Singleton<BackButtonManager>.Instance.SetEneble(true);
			});
		}, null);

		RuneUsePopupController runeCtrl = resultPopupObject.GetComponent<RuneUsePopupController>();
		// Icon paths are built only for non-zero rune ids, padded to four digits: id 12 gives
		// /Image/icon/Rune/ru0012_tex.
		List<string> runeUrl = new List<string> ();
		if (nextUpGradeData.upgrade_rune1 != 0) 
		{
			runeUrl.Add (string.Format ("/Image/icon/Rune/ru{0:D4}_tex", nextUpGradeData.upgrade_rune1));
		}
		if (nextUpGradeData.upgrade_rune2 != 0) 
		{
			runeUrl.Add (string.Format ("/Image/icon/Rune/ru{0:D4}_tex", nextUpGradeData.upgrade_rune2));
		}
		if (nextUpGradeData.upgrade_rune3 != 0) 
		{
			runeUrl.Add (string.Format ("/Image/icon/Rune/ru{0:D4}_tex", nextUpGradeData.upgrade_rune3));
		}

		// The popup controller receives the same need and have text arrays that DrawRuneData fills
		// on the screen.
		runeCtrl.SetDataSkillUpGrade (runeUrl, NeedNumTexts, HaveNumTexts, nextUpGradeData);

		// チュートリアル処理追加
		if( Singleton<UnitDetailDataV2>.Instance.isSkillUpGradeTuto) 
		{
			// In the tutorial the guide text shows, Cancel cannot be pressed and the back button
			// is off, so confirming is the only way on.
			runeCtrl.TutorialText.SetActive (true);
			popupData.negativeBtn.interactable = false;

			// 戻るボタンを無効化
			Singleton<BackButtonManager>.Instance.SetEneble(false);
		}
	}

	/// <summary>
	/// 開放するレベルを取得する
	/// </summary>
	int GetNeedLevel()
	{
		// Finds the level that unlocks the next rank of the current command. Rows for the unit's
		// rarity are scanned in the dictionary's enumeration order, and the first whose column for
		// command id 0-6 (command01-command07) exceeds the current rank gives its lv. With rank 2
		// and command01 values 1, 2, 3 in that order, the third row wins. No match, or a command
		// id outside 0-6, returns 0.
		Dictionary<string, UnitUnlockDataModel> unlocks = 
			CacheManager.UnitUnlockMasterData[Singleton<UnitDetailDataV2>.Instance.Data.unitDM.rarity.ToString()];

		UnitUnlockDataModel unlock = null;
		foreach( UnitUnlockDataModel data in unlocks.Values )
		{
			bool next = false;
			switch (Singleton<SkillDetailMainController>.Instance.CurrentCommandId)
			{
			// どの技が強化できるか調べる
			case 0:
				if( data.command01 > Singleton<SkillDetailMainController>.Instance.CurrentSkillRank )
				{
					next = true;
				}
				break;
			case 1:
				if( data.command02 > Singleton<SkillDetailMainController>.Instance.CurrentSkillRank )
				{
					next = true;
				}
				break;
			case 2:
				if( data.command03 > Singleton<SkillDetailMainController>.Instance.CurrentSkillRank )
				{
					next = true;
				}
				break;
			case 3:
				if( data.command04 > Singleton<SkillDetailMainController>.Instance.CurrentSkillRank )
				{
					next = true;
				}
				break;
			case 4:
				if( data.command05 > Singleton<SkillDetailMainController>.Instance.CurrentSkillRank )
				{
					next = true;
				}
				break;
			case 5:
				if( data.command06 > Singleton<SkillDetailMainController>.Instance.CurrentSkillRank )
				{
					next = true;
				}
				break;
			case 6:
				if( data.command07 > Singleton<SkillDetailMainController>.Instance.CurrentSkillRank )
				{
					next = true;
				}
				break;
			}

			if( next )
			{
				unlock = data;
				break;
			}
		}
		// Apart from the loop, the unlock label uses UnitDetailDataV2.GetNeedLevel: it is hidden
		// once the unit's level reaches that value, and otherwise shows it, e.g. LV 40 for 40.
		if(Singleton<UnitDetailDataV2>.Instance.GetNeedLevel(
			Singleton<SkillDetailMainController>.Instance.CurrentCommandId, 
			Singleton<SkillDetailMainController>.Instance.CurrentSkillRank) 
			<= Singleton<UnitDetailDataV2>.Instance.Data.level ) 
		{
			UnLockText.gameObject.SetActive(false);
		}
		else
		{
			UnLockText.gameObject.SetActive(true);
			UnLockText.text = "LV " + Singleton<UnitDetailDataV2>.Instance.GetNeedLevel(
				Singleton<SkillDetailMainController>.Instance.CurrentCommandId, 
				Singleton<SkillDetailMainController>.Instance.CurrentSkillRank) + "で解放";
		}

		if( unlock == null) return 0;

		return unlock.lv;
	}
	/// <summary>
	/// Builds a Skill for a skill id and rank: base parameters from the skill base master, one
	/// BattleSkillDetail per attack row, the up to three modifiers of that rank's upgrade row, then
	/// the command list and SubRole. A rank with no upgrade row keeps the base values.
	/// </summary>
	static Skill GetSkill(int unitID, int skillID, int skillRank)
	{
		Dictionary<string, UnitCommandDataModel> commandMaster = CacheManager.UnitCommandMasterData[unitID.ToString()];

		Skill ret = new Skill();
		ret.SkillID = skillID;
		ret.SkillBaseID = CacheManager.SkillMasterData[skillID.ToString()].base_id;
		ret.Root = new BattleSkillParams( CacheManager.SkillBaseMasterData[ret.SkillBaseID.ToString()], skillID );
		ret.Details = new List<BattleSkillDetail>();

		ret.SkillRank = skillRank;

		// スキル効果levelごとのデータを追加
		Dictionary<string, SkillAtkDataModel> atkMaster = CacheManager.SkillAtkMasterData[skillID.ToString()];
		foreach (SkillAtkDataModel data in atkMaster.Values) {
			ret.Details.Add( new BattleSkillDetail(data) );
		}

		// 強化情報処理
		SkillUpgradeDataModel upGradeData = ComboExtensions.GetSkillUpgradeDataModel(ret.SkillBaseID, ret.SkillRank);

		if( upGradeData != null )
		{
			SetUpgrade(ret, upGradeData.upgrade_type1, upGradeData.upgrade_value1);
			SetUpgrade(ret, upGradeData.upgrade_type2, upGradeData.upgrade_value2);
			SetUpgrade(ret, upGradeData.upgrade_type3, upGradeData.upgrade_value3);
		}

		SetCommand(ret, commandMaster );

		ret.SubRole = ret.Root .SubRole;

		return ret;
	}
	// パラメータを取得するメソッド
	internal static void SetUpgrade(Skill skill, int upgradeType, int upgradeValue ) 
	{
		switch( upgradeType ) 
		{
			case 1: // ダメージ
				skill.Root.Damage = skill.Root.Damage * ( upgradeValue * 0.01f);
				break;
			case 2: // CT
				skill.Root.RecastTime = (int) (skill.Root.RecastTime * (upgradeValue * 0.01f));
				break;
			case 3: // 強化時間
				foreach (BattleSkillDetail skillLv in skill.Details ) 
				{
					skillLv.BuffTime =(int) ( skillLv.BuffTime * (upgradeValue * 0.01f));
				}
				break;
			case 4: // 強化効果
				foreach (BattleSkillDetail skillLv in skill.Details) 
				{
					skillLv.BuffValue = (int) (skillLv.BuffValue * (upgradeValue * 0.01f));
				}
				break;
			case 5: // 状態異常スタック
				foreach (BattleSkillDetail skillLv in skill.Details) 
				{
					skillLv.DebuffStack = (int) (skillLv.DebuffStack * (upgradeValue * 0.01f));
				}
				break;
			case 6: // 敵を重くする値
				foreach (BattleSkillDetail skillLv in skill.Details) 
				{
					skillLv.GravityStack = (int) (skillLv.GravityStack * (upgradeValue * 0.01f));
				}
				break;
			case 7: // break
				skill.Root.Break = skill.Root.Break * (upgradeValue * 0.01f);
				break;
			case 8: // 浮遊割合
				foreach (BattleSkillDetail skillLv in skill.Details) 
				{
					skillLv.PowerX = (int) (skillLv.PowerX * (upgradeValue * 0.01f));
					skillLv.PowerY = (int) (skillLv.PowerY * (upgradeValue * 0.01f));
				}
				break;
			case 9: // ノックバック割合
				foreach (BattleSkillDetail skillLv in skill.Details) 
				{
					skillLv.KnockbackPower = (int) (skillLv.KnockbackPower * (upgradeValue * 0.01f));
					skillLv.ForceKnockbackPower = (int) (skillLv.ForceKnockbackPower  * (upgradeValue * 0.01f));
				}
				break;
			// 溜め時間
			case 10:
			case 11:
				skill.Root.CastTime = (int) (skill.Root.CastTime * ( upgradeValue * 0.01f ));
				break;
			default:
				break;
		}
	}
	/// <summary>
	/// Takes the first command master row whose skill_id equals the skill's base id, copies its
	/// index and turns each argument of its command string into a Command shifted by one, so "0"
	/// becomes (Command)1. Such a row must exist, or commands stays null and the loop below throws.
	/// </summary>
	static void SetCommand(Skill skill, Dictionary<string, UnitCommandDataModel> commandMaster ) 
	{
		skill.Command = new List<Command>();

		// 使用するコマンド
		string[] commands = null;

		// keepの指定は★7以上にのみ有効
		// Skillに対するCommandを取得する
		// まずCommandのインデックスを取得する
		foreach (UnitCommandDataModel unitCommand in commandMaster.Values) 
		{
			if (unitCommand.skill_id == skill.SkillBaseID) 
			{
				commands = unitCommand.command.GetArgs();
				skill.Index = unitCommand.index;
				break;
			}
		}

		foreach (string str in commands) 
		{
			skill.Command.Add(((Command)(str.ToInt32() + 1)));
		}
	}

	/// <summary>
	/// 強化情報送信
	/// </summary>
	void Transmission()
	{
		// Runs as a coroutine so the request can be polled frame by frame.
		StartCoroutine(TransmissionCoroutine());
	}
	IEnumerator TransmissionCoroutine()
	{
		// Posts the command index for this unit and, on success, moves the current rank, skill and
		// command into the Prev fields before playing the strengthen effect. isConnect set here is
		// cleared only in Result, and SetCloneDate before the request pairs with SetPrevData after
		// it.
		isTutorial = Singleton<UnitDetailDataV2>.Instance.isSkillUpGradeTuto;
		long user_unit_id = Singleton<UnitDetailDataV2>.Instance.Data.id;
		string url = GetURL ();
		Singleton<GameDataManager>.Instance.isConnect = true;

		Singleton<GameUIManager>.Instance.ctrlLoading.MakeSmallLoadingWindow(LoadingController.LoadType.Connect);
		Singleton<BackButtonManager>.Instance.SetCloneDate();
		using (NetworkManager.NetworkResponse response = Singleton<NetworkManager>.Instance.Download(url, CreatePostData(), true, true, null, true)) 
		{
			while (!response.IsDone) yield return 0;
			// After polling ends the loading window closes, the collider is placed, the back
			// button is disabled and the unit data is reloaded by id, whatever the outcome.
			Singleton<GameUIManager>.Instance.ctrlLoading.DestroyLoadingWindow();
			Singleton<UnitDetailInstanceV2>.Instance.InstanceUnitDetailCollider();
			Singleton<BackButtonManager>.Instance.SetEneble(false);

			Singleton<UnitDetailDataV2>.Instance.Data = null;
			Singleton<UnitDetailDataV2>.Instance.Data = Singleton<GameDataManager>.Instance.userUnitData.GetData( 
				user_unit_id);

			yield return 0;

			Singleton<BackButtonManager>.Instance.SetPrevData();
			// Only a null Error continues to the rank update and the effect.
			if (response.Error == null) 
			{ 
				if(Singleton<UnitDetailDataV2>.Instance.IsMulti) 
				{ 
					Singleton<UnitDetailDataV2>.Instance.MaltiUnitUpdata.Invoke(); 
				}

				// ランクアップ前のデータを保持
				Singleton<SkillDetailMainController>.Instance.PrevSkillRank = 
					Singleton<SkillDetailMainController>.Instance.CurrentSkillRank;
				// 新たなスキルランクを獲得
				Singleton<SkillDetailMainController>.Instance.CurrentSkillRank = 
					Singleton<UnitDetailDataV2>.Instance.Data.commandList[Singleton<SkillDetailMainController>.Instance.CurrentCommandId];
				// スキルランク更新後のデータを生成する
				SetUpGradeData();

				// ランクアップ前のデータを保持
				Singleton<SkillDetailMainController>.Instance.PrevSkillId = 
					Singleton<SkillDetailMainController>.Instance.CurrentSkillId;
				// Order matters: the rank was updated and SetUpGradeData run first, so upGradeData
				// is the row for the new rank and its skill_evolve is the new skill id.
				Singleton<SkillDetailMainController>.Instance.CurrentSkillId = 
					upGradeData.skill_evolve;

				Singleton<SkillDetailMainController>.Instance.PrevCommandId 
					= Singleton<SkillDetailMainController>.Instance.CurrentCommandId;
				Singleton<SkillDetailMainController>.Instance.CurrentCommandId
					= Singleton<SkillDetailMainController>.Instance.CurrentCommandId;

				// 現在と以前のスキル詳細を取得する
				List<int> skillIDs = ComboExtensions.GetSkillIDList (Singleton<UnitDetailDataV2>
					.Instance.Data.unitDM.id);
				List<int> skillRanks = ComboExtensions.GetSkillRanks (Singleton<UnitDetailDataV2>
					.Instance.Data.unitDM.id);
				// The unit's skills are rebuilt from the new ranks; CurrentSkill is then taken
				// from this list at the command id, so the list is read in command order.
				List<Skill> data = ComboExtensions.GetSkills (Singleton<UnitDetailDataV2>
					.Instance.Data.unitDM.id, skillIDs, skillRanks, ComboExtensions.GetSkillIndex (Singleton<UnitDetailDataV2>.Instance.Data.unitDM.id) );
	
				// ランクアップ前のデータを保持
				Singleton<SkillDetailMainController>.Instance.PrevSkill = 
					Singleton<SkillDetailMainController>.Instance.CurrentSkill;
				// データを更新
				Singleton<SkillDetailMainController>.Instance.CurrentSkill
					= data[Singleton<SkillDetailMainController>.Instance.CurrentCommandId];
				
				// ユニットステータスの更新
				Singleton<UnitDetailControllerV2>.Instance.SetUserUnitData ();

				// 演出
				Singleton<UnitDetailInstanceV2>.Instance.InstanceUnitStrengthCanvas();
				Singleton<UnitStrengthController>.Instance.Init (UnitStrengthController.StrengthType.SKILL);
				// Result runs as EndAction once the effect finishes.
				Singleton<UnitStrengthController>.Instance.EndAction = Result;
			}
		}
	}
	// ユニットステータスが終了した時のイベント処理
	void Result()
	{
		// チュートリアル処理追加
		if( isTutorial )
		{
			// When the upgrade was sent during the tutorial, the tutorial ends here: both flags
			// are cleared and the end-of-upgrade guide starts.
			Singleton<TutorialManager>.Instance.SetSkillUpGradeData(2);
			isTutorial = false;
			// チュートリアルを解除
			Singleton<UnitDetailDataV2>.Instance.isSkillUpGradeTuto = false;
			// クエスト患者紹介処理
			Singleton<UnitMainV2Object>.Instance.TutorialGuide.GetComponent<TutorialGuideController>()
				.Init(TutorialGuideController.GuideType.SKILL_UPGRADE_END, null);
		}
		// Undoes the collider, back-button and connection state set while sending, then redraws
		// for the new rank; CreateDetail may instead go back to the list when no higher unlock row
		// exists. At the maximum rank the header switches to the skill list name.
		Singleton<UnitDetailInstanceV2>.Instance.DestroyUnitDetailCollider ();
		Singleton<BackButtonManager>.Instance.SetEneble ( true );
		// 通信の終了
		Singleton<GameDataManager>.Instance.isConnect = false;
		// 再生成
		CreateDetail ();

		GameSceneManager gsm = Singleton<GameSceneManager>.Instance;
		// 強化できなくなっているかチェック
		int max = Singleton<UnitDetailControllerV2>.Instance
			.GetSkillMaxRank(Singleton<SkillDetailMainController>.Instance.CurrentCommandId);

		// スキルが強化マックスの時は　ヘッダーを変更
		if (max == Singleton<SkillDetailMainController>.Instance.CurrentSkillRank) 
		{
			gsm.ChangeHeaderName(HEADER_NAME.Unit_Detail_SkillList);
		}
	}
	string GetURL()
	{
		// The upgrade API path is appended to the server program path.
		string url = Singleton<NetworkManager>.Instance.GetUrl(Singleton<GameDataManager>.Instance.GetServerProgramPath() 
			+ "api/unit/skill/upgrade", null, true);

		return url;
	}
	Dictionary<string, string> CreatePostData()
	{
		// The server receives the user's unit id and the command index as cidx.
		Dictionary<string, string> param = new Dictionary<string, string>()
		{
			{"user_unit_id", Singleton<UnitDetailDataV2>.Instance.Data.id.ToString()},
			{"cidx", Singleton<SkillDetailMainController>.Instance.CurrentCommandId.ToString()}
		};
		return param;
	}

	/// <summary>
	/// ルンを進化に消費するといった　旨テキスト表示ボタン0~3 をタップされた時の処理
	/// </summary>
	void PushRuneIconButtonProcess()
	{
		Singleton<BackButtonManager>.Instance.SetEneble(false);
	}

	/// <summary>
	/// Reloads skillData from skillId and the upgrade rows for the current rank and rank + 1, then
	/// draws and sets the button. StartCoroutine runs DrawDataCoroutine up to its first yield at
	/// once, so DrawRuneData has set the rune images active before ChangeButtonState reads them.
	/// </summary>
	public void SetData(int skillId, int needLevel, int nowLevel)
	{
		needLv = needLevel;
		nowLv = nowLevel;
		skillData = CacheManager.SkillMasterData[skillId.ToString()];
		upGradeData = ComboExtensions.GetSkillUpgradeDataModel(skillData.base_id,
			Singleton<SkillDetailMainController>.Instance.CurrentSkillRank);

		nextUpGradeData = ComboExtensions.GetSkillUpgradeDataModel(skillData.base_id,
			Singleton<SkillDetailMainController>.Instance.CurrentSkillRank + 1);

		DrawData ();
		ChangeButtonState ();
	}

	/// <summary>
	/// スキル情報を描画
	/// </summary>
	void DrawData()
	{
		StartCoroutine (DrawDataCoroutine ());
	}
	/// <summary>
	/// Skills whose base skill_type is 3 describe type 1 as a heal amount instead of damage. Each
	/// of the three slots shows its modifier text and is hidden when that text is empty; the loop
	/// indexes AfterStatusTexts by BeforeStatusTexts' length, so both arrays must be equally long
	/// with at least three entries.
	/// </summary>
	IEnumerator DrawDataCoroutine()
	{
		NeedLevel.text = needLv.ToString ();
		foreach (Text tex in BeforeStatusTexts) 
		{
			tex.gameObject.SetActive(true);
		}
		foreach (Text tex in AfterStatusTexts) 
		{
			tex.gameObject.SetActive(true);
		}

		bool isHeal = CacheManager.SkillBaseMasterData[ upGradeData.base_id.ToString() ].skill_type == 3;
		bool isNextHeal = CacheManager.SkillBaseMasterData[ nextUpGradeData.base_id.ToString() ].skill_type == 3;

		BeforeStatusTexts [0].text = DrawStatus (
			upGradeData.upgrade_type1, upGradeData.upgrade_value1, isHeal );
		BeforeStatusTexts [1].text = DrawStatus (
			upGradeData.upgrade_type2, upGradeData.upgrade_value2, isHeal );
		BeforeStatusTexts [2].text = DrawStatus (
			upGradeData.upgrade_type3, upGradeData.upgrade_value3, isHeal );


		AfterStatusTexts [0].text = DrawStatus (
			nextUpGradeData.upgrade_type1, nextUpGradeData.upgrade_value1, isNextHeal );
		AfterStatusTexts [1].text = DrawStatus (
			nextUpGradeData.upgrade_type2, nextUpGradeData.upgrade_value2, isNextHeal );
		AfterStatusTexts [2].text = DrawStatus (
			nextUpGradeData.upgrade_type3, nextUpGradeData.upgrade_value3, isNextHeal );

		// 表示がない場合は　オブジェクトを削除していく
		for (int i = 0; i < BeforeStatusTexts.Length; i++) 
		{
			if ( BeforeStatusTexts [i].text == string.Empty) 
			{
				BeforeStatusTexts [i].gameObject.SetActive(false);
			} 
			else 
			{
				BeforeStatusTexts [i].gameObject.SetActive(true);
			}

			if ( AfterStatusTexts [i].text == string.Empty) 
			{
				AfterStatusTexts [i].gameObject.SetActive(false);
			} 
			else 
			{
				AfterStatusTexts [i].gameObject.SetActive(true);
			}
		}

		DrawRuneData ();
		yield return 0;
	}

	/// <summary>
	/// Builds a modifier's text from rate = value - 100: type 1 with 120 reads as a 20% increase,
	/// while types 2, 6, 10 and 11 print the negated rate, so 80 reads as 20% less. Type 12 picks
	/// increase or decrease by whether value exceeds 100. Type 0 and unknown types give an empty
	/// string, which DrawDataCoroutine hides.
	/// </summary>
	public static string DrawStatus(int type, int value, bool isHeal)
	{
		string res = string.Empty;
		int rate = value - 100;
		switch (type) 
		{
			case 0:
				res = string.Empty;
				break;
			case 1:
				if (!isHeal)
					res = "・ダメージが" + rate + "％増加";
				else
					res = "・回復量が" + rate + "％増加";	
				break;
			case 2:
				res = "・クールダウンが" + (-rate) + "％減少";
				break;
			case 3:
				res = "・強化効果の時間が" + rate + "％延長";
				break;
			case 4:
				res = "・強化効果の効果量が" + rate + "％増加";
				break;
			case 5:
				res = "・状態異常の蓄積量が" + rate + "％増加";
				break;
			case 6:
				res = "・技を当てた時の、敵が重くなる力が" + (-rate) + "％減少";
				break;
			case 7:
				res = "・BREAKゲージ削り量が" + rate + "％増加";
				break;
			case 8:
				res = "・敵に攻撃を当てた際の空中吹っ飛び量が" + rate + "％増加";
				break;
			case 9:
				res = "・敵に攻撃を当てた際のノックバック量が" + rate + "％増加";
				break;
			case 10:
				res = "・詠唱時間が" + (-rate) + "％減少";
				break;
			case 11:
				res = "・溜め時間が" + (-rate) + "％減少";
				break;
			case 12:
				if (value > 100) {
					res = "・敵から狙われる率が" + rate + "％増加";
				} else {
					res = "・敵から狙われる率が" + (-rate) + "％減少";
				}
				break;
		}

		return res;
	}
	/// <summary>
	/// True only for the three enchant changes paralysis, poison and rust; DebuffStatus below does
	/// the same for the matching ailments.
	/// </summary>
	public static bool BuffStatus(StatusChanges state)
	{
		if (state == StatusChanges.EnchantParalysis || state == StatusChanges.EnchantPoison || state == StatusChanges.EnchantRust) {
			return true;
		}
		return false;
	}
	public static bool DebuffStatus(StatusAilment state)
	{
		if(state == StatusAilment.Paralysis || state == StatusAilment.Poison || state == StatusAilment.Rust){
			return true;
		}
		return false;
	}

	/// <summary>
	/// For each rune slot with a non-zero id the icon shows, the needed count is written and the
	/// owned count shown, above 9999 as 9999+ (10050 gives 9999+). The owned text turns red when
	/// below the need or when the rune is not owned, shown as 0. Slots with id 0 hide their icon.
	/// </summary>
	void DrawRuneData()
	{
		if (nextUpGradeData.upgrade_rune1 != 0) {
			RuneImage [0].gameObject.SetActive(true);
			NeedNumTexts [0].text = nextUpGradeData.upgrade_rune_value1.ToString();
			if (Singleton<GameDataManager>.Instance.runeData.Data.ContainsKey(nextUpGradeData.upgrade_rune1)) {
				HaveNumTexts [0].text = Singleton<GameDataManager>.Instance.runeData.Data[nextUpGradeData.upgrade_rune1].num > 9999 ? 
					"9999+" : Singleton<GameDataManager>.Instance.runeData.Data[nextUpGradeData.upgrade_rune1].num.ToString ();
				if( nextUpGradeData.upgrade_rune_value1 > 
					Singleton<GameDataManager>.Instance.runeData.Data[nextUpGradeData.upgrade_rune1].num)
					HaveNumTexts [0].color = new Color (1.0f, 0, 0, 1.0f);
			} else {
				HaveNumTexts [0].text = "0";
				HaveNumTexts [0].color = new Color (1.0f, 0, 0, 1.0f);	
			}
		} else {
			RuneImage [0].gameObject.SetActive(false);
		}

		if (nextUpGradeData.upgrade_rune2 != 0) {
			RuneImage [1].gameObject.SetActive(true);
			NeedNumTexts [1].text = nextUpGradeData.upgrade_rune_value2.ToString();
			if (Singleton<GameDataManager>.Instance.runeData.Data.ContainsKey(nextUpGradeData.upgrade_rune2)) {
				HaveNumTexts [1].text = Singleton<GameDataManager>.Instance.runeData.Data[nextUpGradeData.upgrade_rune2].num > 9999 ? 
					"9999+" : Singleton<GameDataManager>.Instance.runeData.Data[nextUpGradeData.upgrade_rune2].num.ToString ();
				if( nextUpGradeData.upgrade_rune_value2 > 
					Singleton<GameDataManager>.Instance.runeData.Data[nextUpGradeData.upgrade_rune2].num)
					HaveNumTexts [1].color = new Color (1.0f, 0, 0, 1.0f);;
			} else {
				HaveNumTexts [1].text = "0";
				HaveNumTexts [1].color = new Color (1.0f, 0, 0, 1.0f);;
			}
		} else {
			RuneImage [1].gameObject.SetActive(false);
		}

		if (nextUpGradeData.upgrade_rune3 != 0) {
			RuneImage [2].gameObject.SetActive(true);
			NeedNumTexts [2].text = nextUpGradeData.upgrade_rune_value3.ToString();
			if (Singleton<GameDataManager>.Instance.runeData.Data.ContainsKey(nextUpGradeData.upgrade_rune3)) {
				HaveNumTexts [2].text = Singleton<GameDataManager>.Instance.runeData.Data[nextUpGradeData.upgrade_rune3].num > 9999 ? 
					"9999+" : Singleton<GameDataManager>.Instance.runeData.Data[nextUpGradeData.upgrade_rune3].num.ToString ();
				if( nextUpGradeData.upgrade_rune_value3 > 
					Singleton<GameDataManager>.Instance.runeData.Data[nextUpGradeData.upgrade_rune3].num)
					HaveNumTexts [2].color = new Color (1.0f, 0, 0, 1.0f);;
			} else {
				HaveNumTexts [2].text = "0";
				HaveNumTexts [2].color = new Color (1.0f, 0, 0, 1.0f);;
			}
		} else {
			RuneImage [2].gameObject.SetActive(false);
		}

		StartCoroutine(LoadRuneTexture());
	}
	IEnumerator LoadRuneTexture()
	{
		List<string> urls = new List<string> ();
		if (nextUpGradeData.upgrade_rune1 != 0) {
			urls.Add (string.Format ("/Image/icon/Rune/ru{0:D4}_tex", nextUpGradeData.upgrade_rune1));
		}
		if (nextUpGradeData.upgrade_rune2 != 0) {
			urls.Add (string.Format ("/Image/icon/Rune/ru{0:D4}_tex", nextUpGradeData.upgrade_rune2));
		}
		if (nextUpGradeData.upgrade_rune3 != 0) {
			urls.Add (string.Format ("/Image/icon/Rune/ru{0:D4}_tex", nextUpGradeData.upgrade_rune3));
		}

		// urls holds only the non-zero rune slots in order, so a separate counter advances through
		// it as each active image slot is loaded.
		int urlIndex = 0;
		// The images DrawRuneData set active match the non-zero rune ids in order, which keeps
		// urlIndex within urls; every loader gets the 48x48 size, but only active ones load.
		for (int i = 0; i < RuneImage.Length; i++) 
		{
			UIAssetLoadController loader = RuneImage[i].gameObject.GetComponent<UIAssetLoadController>();
			loader.LoadUIsize = LoadingController.LOAD_UI_SIZE.L48x48;
			if (RuneImage[i].gameObject.GetActive () == true) {
				loader.Load (urls [urlIndex++], false, true);
			}
		}

		yield return 0;
	}

	/// <summary>
	/// 強化できるか調べてボタンの状態を変える
	/// </summary>
	private void ChangeButtonState()
	{
		// 表示しているのがルートのID
		if (Singleton<UnitDetailDataV2>.Instance.isSkillUpGradeTuto) 
		{
			// In the skill upgrade tutorial the button is enabled whatever the level or runes.
			// Otherwise the checks below read needLv, nowLv and the rune images' active state, so
			// they rely on SetData and DrawRuneData having run.
			UpGradeButton.interactable = true;
			return;
		}
		// レベルに非到達の場合は強化不可
		if( needLv > nowLv || needLv <= 0) 
		{
			// Disabled when the unit is below the unlock level or no unlock level was found;
			// needLv 30 with level 29 disables it.
			UpGradeButton.interactable = false;
			return;
		}
		// ルン1が足りない時
		if (RuneImage [0].gameObject.GetActive ()) 
		{
			// Each active rune slot disables the button when the rune is not owned or owned fewer
			// than needed, e.g. 3 owned against 5 needed; only when every slot passes is it
			// enabled.
			if( Singleton<GameDataManager>.Instance.runeData.Data.ContainsKey(
				nextUpGradeData.upgrade_rune1) )
			{ if( Singleton<GameDataManager>.Instance.runeData.Data[nextUpGradeData.upgrade_rune1].num < 
					nextUpGradeData.upgrade_rune_value1)
				{
					UpGradeButton.interactable = false;
					return;
				}}
			else
			{
				UpGradeButton.interactable = false;
				return;
			}
		}
		// ルン2が足りない時
		if (RuneImage [1].gameObject.GetActive ()) 
		{
			if( Singleton<GameDataManager>.Instance.runeData.Data.ContainsKey(
				nextUpGradeData.upgrade_rune2) )
			{ if(Singleton<GameDataManager>.Instance.runeData.Data[nextUpGradeData.upgrade_rune2].num < 
				nextUpGradeData.upgrade_rune_value2)
				{
					UpGradeButton.interactable = false;
					return;
				}}
			else
			{
				UpGradeButton.interactable = false;
				return;
			}
		}
		// ルン3が足りない時
		if (RuneImage [2].gameObject.GetActive ()) 
		{
			if( Singleton<GameDataManager>.Instance.runeData.Data.ContainsKey(
				nextUpGradeData.upgrade_rune3) )
			{if(Singleton<GameDataManager>.Instance.runeData.Data[nextUpGradeData.upgrade_rune3].num < 
				nextUpGradeData.upgrade_rune_value3)
				{
					UpGradeButton.interactable = false;
					return;
				}}
			else
			{
				UpGradeButton.interactable = false;
				return;
			}
		}

		UpGradeButton.interactable = true;
	}

	// スキルの表示オブジェクト作成
	public GameObject InstanceSkillDetailPage( Transform parent )
	{
		// Creates a detail page under the given holder and lets InitRectTransform set up its rect
		// with scale one.
		GameObject ret = Instantiate (SkillDetailPagePre);
		ret.transform.SetParent (parent);
		Singleton<GameUIManager>.Instance.InitRectTransform (ret, Vector3.one);
		return ret;
	}
}
