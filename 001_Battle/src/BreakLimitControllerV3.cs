/*
 * Runs the limit-break popup for one owned unit. Init reads the unit's current break count and its
 * rarity cap, and SetButton wires the step, decision and cancel buttons. Each step click goes
 * through SetBreakParam, which clamps the selected break count, toggles the buttons and prices the
 * selection with GetUseTears. The decision button opens a confirmation popup whose positive button
 * starts BreakLimitTransmissionCoroutine. That coroutine posts the step count to the server,
 * reloads the unit from GameDataManager and runs SetBreakProduct, which spawns the result effect,
 * closes both popups, refreshes the calling screen and plays the unit's voice.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System;
using UniRx;
using UnityEngine.Events;

public class BreakLimitControllerV3 : Singleton<BreakLimitControllerV3> {

	/// <summary>
	/// Chooses the extra refresh in SetBreakProduct: UNIT_DETAIL updates the multi-unit detail and
	/// stops its voice, UNIT_TOP pushes the new data to the unit top screen, and the other values
	/// get no extra handling here.
	/// </summary>
	public enum LimitBreakType {
		UNIT_DETAIL,
		UNIT_LIST,
		UNIT_LV_UP,
		UNIT_TOP
	}

	public UserUnitData Data;
	public LimitBreakType Type;

	public GameObject UnitStrengthPre;
	[NonSerialized]
	public GameObject UnitStrength;

	/// <summary>
	/// Confirmation popup from PushBreakLimitStartButtonProcess, kept so the transmission coroutine
	/// can close it after the request succeeds or fails.
	/// </summary>
	public	GameObject	PopupObject { get; private set; }

	public Button[] BreakUpButton;
	public Button[] BreakDownButton;
	public Button DecisionButton;
	public Button CancelButton;
	public Text[] BreakLimitUpText;
	public Text NowLevelText;
	public Text DesignationLevelText;
	public Text NeedTearsNumText;
	public Text PossessionTearsNumText;
	public OnEventWaitAnimator CloseAnim;

	string BreakLimitStr;
	int	CurrentLv;
	int	CurrentMaxLv;
	/// <summary>
	/// Selected break count as an absolute value, not relative to Data.limit_over_num;
	/// SetBreakParam clamps it between limit_over_num + 1 and CurrentMaxBreak.
	/// </summary>
	int	CurrentBreak;
	int	CurrentMaxBreak;

	/// <summary>
	/// Optional callbacks from the opening screen; whether each one is set also decides how many
	/// BackButtonManager events the close paths delete.
	/// </summary>
	public	System.Action	LvUpAction;
	public	System.Action	LvStatusAction;
	public	System.Action	DetailAction;

	public	bool	deleteSw = false;

	/// <summary>
	/// Break-limit voice started in SetBreakProduct and stopped by DestroyUnitVoice.
	/// </summary>
	private	CriAtomExPlayback?	UnitVoice = null;

	[NonSerialized]
	public int	BreakNum;

	/// <summary>
	/// CurrentBreak starts at the unit's current count, and SetBreakParam(0, 1) then moves it one
	/// step up, so the popup opens with the smallest possible break selected. Example: max_lv 50
	/// and limit_over_num 2 show a current level of 60, and after the +1 step the target shows 65.
	/// </summary>
	public void Init( UserUnitData data ) {

		Data = data;
		CurrentBreak = Data.limit_over_num;
		RarityDataModel rmodel = CacheManager.RarityMasterData[Data.unitDM.rarity.ToString()];

		CurrentMaxBreak = rmodel.limit_break_value;
		// Each break adds 5 levels to the rarity's max level.
		NowLevelText.text = (rmodel.max_lv + Data.limit_over_num * 5).ToString();
		DesignationLevelText.text = NowLevelText.text;

		PossessionTearsNumText.text = Singleton<GameDataManager>.Instance.userData.BreakLimitItem.ToString();

		NeedTearsNumText.text = "0";
		DecisionButton.interactable = false;

		SetButton();
		SetBreakParam(0, 1, false);
		
	}

	//ボタンの押したときの設定
	private void SetButton() {
		//決定ボタンをおしたとき
		this.DecisionButton.OnClickAsObservable()
		.Where(
		_ => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)
		)
		.First()
		.Repeat()
		.Subscribe(_ => {
			// Accepted clicks have fewer than two touches and Escape not held, and
			// First().Repeat() re-arms the stream after each click. Each click rechecks the cost
			// against the tears the player holds.
			int tearsNum = GetUseTears();
			// If the player is short of tears, only a one-button notice appears and the
			// confirmation popup is never reached.
			if(tearsNum > Singleton<GameDataManager>.Instance.userData.BreakLimitItem) {
				GameObject popObject01 = (GameObject)Instantiate(Resources.Load("Popup01Medium"));
				popObject01.transform.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
				Singleton<GameUIManager>.Instance.InitRectTransform(popObject01, Vector3.one);

				PopupObjects popObj = popObject01.GetComponent<PopupObjects>();
				popObj.titleText.text = "確認";
				popObj.detailText.text = "妖精の涙が不足しています。";
				Button button = popObj.positiveBtn;
				button.OnClickAsObservable().First().Subscribe(__ => {
					Singleton<BackButtonManager>.Instance.SetEneble(false);
					//PopUpClose
					popObj.closeAnim.WaitBooleanEndEvent("PopupFlag", false, ()=>{
						Singleton<BackButtonManager>.Instance.DeleteLastEvent();
						Singleton<BackButtonManager>.Instance.SetEneble(true);
						MonoBehaviourCustom.Destroy(popObject01);
						popObject01 = null;
					});
				});
				// The back key closes the notice with the same animation as its button.
				Singleton<BackButtonManager>.Instance.SetEvent(this, () => {
					Singleton<BackButtonManager>.Instance.SetEneble(false);
					popObj.closeAnim.WaitBooleanEndEvent("PopupFlag", false, ()=>{
						Singleton<BackButtonManager>.Instance.SetEneble(true);
						MonoBehaviourCustom.Destroy(popObject01);
						popObject01 = null;
					});
				});
				return;
			}

			PushBreakLimitStartButtonProcess();
		});

		//キャンセルボタンをおしたとき
		this.CancelButton.OnClickAsObservable()
		.Where(
		_ => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)
		)
		.First()
		.Subscribe(_ => {
			// Cancel has no Repeat, so it fires at most once. Back input stays disabled while the
			// close animation runs.
			Singleton<BackButtonManager>.Instance.SetEneble(false);
			//キャンセル時呼ばれるデリゲートを呼ぶ
			if( DetailAction != null ) {
				DetailAction();
			}
			//キャラ詳細をもとに戻すアニメ
			CloseAnim.WaitBooleanEndEvent("PopupFlag", false, ()=>{
				// Deletes the back events of the detail and level-up callers when they are
				// present, then this popup's own event, before destroying the popup.
				if( DetailAction != null ) {
					Singleton<BackButtonManager>.Instance.DeleteLastEvent();
				}
				if( LvUpAction != null ) {
					Singleton<BackButtonManager>.Instance.DeleteLastEvent();
				}
				Singleton<BackButtonManager>.Instance.DeleteLastEvent();
				Singleton<BackButtonManager>.Instance.SetEneble(true);
				MonoBehaviourCustom.Destroy(this.gameObject);
			});
		});
		// The back key runs the same close path as Cancel but leaves out the final
		// DeleteLastEvent.
		Singleton<BackButtonManager>.Instance.SetEvent(this, () => {
			Singleton<BackButtonManager>.Instance.SetEneble(false);
			//キャンセル時呼ばれるデリゲートを呼ぶ
			if( DetailAction != null ) {
				DetailAction();
			}
			//キャラ詳細をもとに戻すアニメ
			CloseAnim.WaitBooleanEndEvent("PopupFlag", false, ()=>{
				if( DetailAction != null ) {
					Singleton<BackButtonManager>.Instance.DeleteLastEvent();
				}
				if( LvUpAction != null ) {
					Singleton<BackButtonManager>.Instance.DeleteLastEvent();
				}
				Singleton<BackButtonManager>.Instance.SetEneble(true);
				MonoBehaviourCustom.Destroy(this.gameObject);
			});
		});

		//限界突破数アップ（10ずつ）
		this.BreakUpButton[0].OnClickAsObservable()
		.Where(
		_ => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)
		)
		.First()
		.Repeat()
		.Subscribe(_ => {
			// Index 0 of the up and down arrays moves the selection by 10 steps, and index 1 moves
			// it by one.
			SetBreakParam(+1, 0);
		});

		//限界突破数アップ（1ずつ）
		this.BreakUpButton[1].OnClickAsObservable()
		.Where(
		_ => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)
		)
		.First()
		.Repeat()
		.Subscribe(_ => {
			SetBreakParam(0, +1);
		});

		//限界突破数ダウン（10ずつ）
		this.BreakDownButton[0].OnClickAsObservable()
		.Where(
		_ => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)
		)
		.First()
		.Repeat()
		.Subscribe(_ => {
			SetBreakParam(-1, 0);
		});

		//限界突破数ダウン（1ずつ）
		this.BreakDownButton[1].OnClickAsObservable()
		.Where(
		_ => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)
		)
		.First()
		.Repeat()
		.Subscribe(_ => {
			SetBreakParam(0, -1);
		});
	}

	//各変数のセット
	private void SetBreakParam(int idx1, int idx2, bool isInit = false) {
		// A nonzero idx1 takes precedence over idx2, so one call changes the selection by ±10 or
		// by ±1, never both.
		if(idx1 != 0) {
			CurrentBreak += idx1 * 10;
		} else if(idx2 != 0) {
			CurrentBreak += idx2 * 1;
		}

		// When only one break is left to take, both directions are disabled and the selection
		// stays on that single step.
		if((Data.limit_over_num + 1) == CurrentMaxBreak) {
			for(int i = 0; i < BreakUpButton.Length; i++) {
				BreakUpButton[i].interactable = false;
				BreakDownButton[i].interactable = false;
			}
		} else if(CurrentBreak <= Data.limit_over_num + 1) {
			CurrentBreak = Data.limit_over_num + 1;
			for(int i = 0; i < BreakDownButton.Length; i++) {
				BreakDownButton[i].interactable = false;
				BreakUpButton[i].interactable = true;
			}
		} else if(CurrentBreak >= CurrentMaxBreak) {
			CurrentBreak = CurrentMaxBreak;
			for(int i = 0; i < BreakDownButton.Length; i++) {
				BreakDownButton[i].interactable = true;
				BreakUpButton[i].interactable = false;
			}
		} else {
			for(int i = 0; i < BreakDownButton.Length; i++) {
				BreakDownButton[i].interactable = true;
				BreakUpButton[i].interactable = true;
			}
		}

		// Shows the tens and ones digits of the step count; current 2 and selection 14 give 12,
		// shown as 1 and 2.
		BreakLimitUpText[0].text = ((CurrentBreak - Data.limit_over_num) / 10).ToString();
		BreakLimitUpText[1].text = ((CurrentBreak - Data.limit_over_num) % 10).ToString();

		int tearsNum = GetUseTears();
		NeedTearsNumText.text = tearsNum.ToString();
		// A zero cost leaves nothing to buy, so the decision button is disabled.
		DecisionButton.interactable = ((tearsNum != 0) ? true : false);

		// Turns the held-tears count red when it cannot cover the cost, without blocking the
		// decision button.
		if(Singleton<GameDataManager>.Instance.userData.BreakLimitItem < tearsNum)
			PossessionTearsNumText.color = Color.red;
		else
			PossessionTearsNumText.color = Color.white;

		// The target level uses the selected count, while NowLevelText keeps the current one.
		this.DesignationLevelText.text = (CacheManager.RarityMasterData[Data.unitDM.rarity.ToString()].max_lv + CurrentBreak * 5).ToString();
	}

	//限界突破に必要な涙を計算する
	private int GetUseTears() {
		// Sums the per-step tear cost from the rarity's limit-break table for steps limit_over_num
		// + 1 through CurrentBreak, keyed by step number as a string. With current 2 and selection
		// 4 it adds entries "3" and "4"; a selection at or below the current count sums nothing.
		// Each step up to the cap needs a table entry, or the Dictionary indexer throws
		// KeyNotFoundException.
		int tears = 0;
		Dictionary<string, LimitBreakDataModel> dmodel = CacheManager.LimitBreakMasterData[Data.unitDM.rarity.ToString()];
		for(int idx = Data.limit_over_num + 1; idx < CurrentBreak + 1; idx++) {
			tears += dmodel[idx.ToString()].tears;
		}
		return tears;
	}

	//限界突破スタートボタンを押したときの処理
	private void PushBreakLimitStartButtonProcess() {
		// Builds the confirmation popup quoting the tear cost and stores it in PopupObject so the
		// transmission coroutine can close it later.
		string tears = GetUseTears().ToString();
		string us = "妖精の涙を"+ tears +"個を消費し\n限界突破しますか？";
		GameObject popObject02 = (GameObject)Instantiate(Resources.Load("Popup02Medium"));
		popObject02.transform.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
		Singleton<GameUIManager>.Instance.InitRectTransform(popObject02, Vector3.one);

		PopupObjects popObj = popObject02.GetComponent<PopupObjects>();
		Button positiveButton = popObj.positiveBtn;
		Button negativeButton = popObj.negativeBtn;

		popObj.titleText.text = "限界突破";
		popObj.detailText.text = us;
		PopupObject = popObject02;
		positiveButton.OnClickAsObservable()
		.Where(
		_ => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)
		)
		.First()
		.Repeat()
		.Subscribe(_ => {
			//限界突破開始
			BreakLimitTransmission();
		});

		// The negative button closes only the confirmation and removes its back event, leaving the
		// limit-break popup open.
		negativeButton.OnClickAsObservable()
		.Where(
		_ => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)
		)
		.First()
		.Subscribe(_ => {
			Singleton<BackButtonManager>.Instance.SetEneble(false);
			//PopUpClose
			popObj.closeAnim.WaitBooleanEndEvent("PopupFlag", false, ()=>{
			Singleton<BackButtonManager>.Instance.SetEneble(true);
			Singleton<BackButtonManager>.Instance.DeleteLastEvent();
				MonoBehaviourCustom.Destroy(popObject02);
				popObject02 = null;
			});
		});
		// The back key closes the confirmation the same way.
		Singleton<BackButtonManager>.Instance.SetEvent(this, () => {
			Singleton<BackButtonManager>.Instance.SetEneble(false);
			popObj.closeAnim.WaitBooleanEndEvent("PopupFlag", false, ()=>{
				Singleton<BackButtonManager>.Instance.SetEneble(true);
				MonoBehaviourCustom.Destroy(popObject02);
				popObject02 = null;
			});
		});
	}

	//限界突破の処理を開始
	private void BreakLimitTransmission() {
		// The coroutine is looked up by its method name string, so this string must match the
		// method name.
		StartCoroutine("BreakLimitTransmissionCoroutine");
	}

	private IEnumerator BreakLimitTransmissionCoroutine() {
		// The id is captured first because Data is replaced after the request by the record
		// GameDataManager holds for this id.
		long user_unit_id = Data.id;
		// BreakNum must be set before CreatePostData, which sends it as the step count.
		BreakNum = this.CurrentBreak - Data.limit_over_num;
		string Url = GetBreakLimitURL();
		// BreakLimitEffectV2 sets this back to false when the result effect is dismissed.
		Singleton<GameDataManager>.Instance.isConnect = true;
		Singleton<GameUIManager>.Instance.ctrlLoading.MakeSmallLoadingWindow(LoadingController.LoadType.Connect);
		// Snapshot of the back-button state, restored by SetPrevData on both the error path and
		// the success path.
		Singleton<BackButtonManager>.Instance.SetCloneDate();
		using(NetworkManager.NetworkResponse response = Singleton<NetworkManager>.Instance.Download(Url, CreatePostData(), true, true, null, true)) {
			// Polls once per frame until the request finishes.
			while(!response.IsDone) {
				yield return 0;
			}

			Singleton<GameUIManager>.Instance.ctrlLoading.DestroyLoadingWindow();
			Singleton<GameUIManager>.Instance.ctrlLoading.MakeSmallLoadingWindow(LoadingController.LoadType.Load);
			// On error, only the confirmation popup closes, so the limit-break popup stays open
			// for another try.
			if(response.Error != null) {
				Singleton<GameUIManager>.Instance.ctrlLoading.DestroyLoadingWindow();
				yield return 0;
				Singleton<BackButtonManager>.Instance.SetEneble(false);
				Singleton<BackButtonManager>.Instance.SetPrevData();
				PopupObject.GetComponent<PopupObjects>().closeAnim.WaitBooleanEndEvent("PopupFlag", false, ()=>{
					Singleton<BackButtonManager>.Instance.DeleteLastEvent();
					MonoBehaviourCustom.Destroy(PopupObject);
                    PopupObject = null;
				});
				yield break;
			}
			// Unit voice data must be installed before the refreshed unit is read and the result
			// is shown.
			StartCoroutine(Singleton<CriSoundLoader>.Instance.InstallAndBindUnitVoice(Data.unitDM.id, () => {
				Data = Singleton<GameDataManager>.Instance.userUnitData.GetData(user_unit_id);
				StartCoroutine("SetBreakProduct");
			}, null));
		}
	}
	/// <summary>
	/// Spawns the strength effect, initialises UnitStrengthController in break-limit mode and waits
	/// a frame. It then restores the back-button state, closes both popups and refreshes the screen
	/// that opened this one.
	/// </summary>
	private IEnumerator SetBreakProduct() {

		Singleton<GameUIManager>.Instance.ctrlLoading.DestroyLoadingWindow();
		InstanceUnitStrength();
		Singleton<UnitStrengthController>.Instance.Init(UnitStrengthController.StrengthType.BREAK_LIMIT);
		yield return 0;
		Singleton<BackButtonManager>.Instance.SetEneble(false);
		Singleton<BackButtonManager>.Instance.SetPrevData();
		// With a level-up caller, DetailAction is cleared before LvUpAction runs.
		if(LvUpAction != null) {
			DetailAction = null;
			LvUpAction();
		}
		CloseAnim.WaitBooleanEndEvent("PopupFlag", false, null);

		// Deletes two back events for the limit-break popup and its confirmation, plus one more
		// when a level-up caller is present.
		PopupObject.GetComponent<PopupObjects>().closeAnim.WaitBooleanEndEvent("PopupFlag", false, ()=>{
				Singleton<BackButtonManager>.Instance.DeleteLastEvent();
				Singleton<BackButtonManager>.Instance.DeleteLastEvent();
				if(LvUpAction != null) {
					Singleton<BackButtonManager>.Instance.DeleteLastEvent();
				}
				MonoBehaviourCustom.Destroy(PopupObject);
                PopupObject = null;
		});

		//詳細の限界突破
		if(Type == LimitBreakType.UNIT_DETAIL && Singleton<UnitDetailDataV2>.Instance.IsMulti) {
			Singleton<UnitDetailDataV2>.Instance.MaltiUnitUpdata();
		}
		else if(Type == LimitBreakType.UNIT_TOP) {
			Singleton<UnitMainV2Data>.Instance.UnitData = Data;
			Singleton<UnitMainV2Controller>.Instance.SetLvUpButtonState(Data);
		}
		if(LvStatusAction != null) {
			LvStatusAction();
		}
		// Stops the detail screen's voice so it does not overlap the break-limit voice.
		if(Type == LimitBreakType.UNIT_DETAIL) {
			if(Singleton<UnitDetailDataV2>.Instance.UnitVoice != null) {
				Singleton<UnitDetailDataV2>.Instance.UnitVoice.Value.Stop();
				Singleton<UnitDetailDataV2>.Instance.UnitVoice = null;
			}
		}

		Singleton<CriSoundLoader>.Instance.LoadUnitEtcVoice(Data.unitDM.id, CriSoundModel.EtcVoice.BreakLimit);
		// Kept in UnitVoice so DestroyUnitVoice, called by BreakLimitEffectV2, can stop it.
		UnitVoice	= Singleton<CriSoundManager>.Instance.PlayEtcVoice(Data.unitDM.id, CriSoundModel.EtcVoice.BreakLimit);
	}

	//制限解放URL取得
	private string GetBreakLimitURL() {
		string Url = Singleton<NetworkManager>.Instance.GetUrl(Singleton<GameDataManager>.Instance.GetServerProgramPath() + "api/unit/summary/break_limit", null, true);

		return Url;
	}

	//送信用POSTパラメター作成
	private Dictionary<string, string> CreatePostData() {
		// num is the number of steps, not the target break count.
		Dictionary<string, string> paramDic = new Dictionary<string, string> {
			{ "user_unit_id", Data.id.ToString() },
			{ "num", this.BreakNum.ToString() }
		};
		return paramDic;
    }

	public	GameObject	InstanceUnitStrength() {
		GameObject pre = (GameObject)Instantiate(UnitStrengthPre);
		// Stored so DestroyUnitStrength can remove it when the effect closes.
		UnitStrength = pre;
		return pre;
	}
	public	void	DestroyUnitStrength() {
		if( UnitStrength == null ) return;
		MonoBehaviourCustom.Destroy(UnitStrength);
		UnitStrength = null;
	}
	
	public  void    DestroyUnitVoice() {
		if(UnitVoice == null)
			return;
		else
			UnitVoice.Value.Stop();
		UnitVoice = null;
	}
}
