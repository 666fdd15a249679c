/*
 * Runs a level-up popup where the player dials a target level digit by digit and sees its soul
 * crystal cost. Init copies the unit's level and cap, reads the owned soul crystals, computes the
 * highest affordable level with GetCanMaxLv, wires the buttons and then calls SetLvParam once to
 * draw the starting state. LvupCtrl must be assigned before Init, because both cost methods call
 * its GetNextExp. Confirming hands the state to a confirmation popup and destroys this one.
 */
using UnityEngine;
using UnityEngine.UI;
using UniRx;

public class SimpleLvupController : MonoBehaviour {
	
	private UserUnitData Data;
	public Button[] LvUpButton;public Button[] LvDownButton;
	public Button LvupButton,CancelButton;
	public Text[] LvUpText;
	public Text MaxLvText, NeedSoulNumText, PossessionSoulNumText;
	public GameObject ConfirmationPop;
	public OnEventWaitAnimator CloseAnim;
	[System.NonSerialized]
	public UnitLvUpMainControllerV2 LvupCtrl;

	private string LvStr;
	private int CurrentLv;
	private int CurrentMaxLv;
	/// <summary>
	/// Highest level the owned souls can pay for, computed once in Init by GetCanMaxLv.
	/// </summary>
	private int CanMaxLv;
	[System.NonSerialized]
	public long NeedSoul;
	private long PossessionSoul;

	public void Init(UserUnitData data)
	{
		Data = data;
		CurrentLv = Data.level;
		CurrentMaxLv = Data.max_lv;
		NeedSoul = 0;
		PossessionSoul = Singleton<GameDataManager>.Instance.userData.SoulCristal;
		PossessionSoulNumText.text = PossessionSoul.ToString();
		MaxLvText.text = CurrentMaxLv.ToString();
		LvupButton.interactable = false;
		CanMaxLv = GetCanMaxLv();
		SetButton();
		SetLvParam(0, 0, 0);
	}

	/// <summary>
	/// Each click stream ignores clicks during multi-touch or while Escape is held.
	/// First().Repeat() takes one click and then re-subscribes, so the button keeps responding.
	/// </summary>
	void SetButton()
	{
		//強化するボタンの処理
		LvupButton.OnClickAsObservable()
			.Where(_ => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape))
				.First()
				.Repeat()
				.Subscribe(_ => {
					//現在の画面のバックボタン処理の無効化
					Singleton<BackButtonManager>.Instance.SetEneble(false);
					Singleton<BackButtonManager>.Instance.DeleteLastEvent();

					// The confirmation popup is created only after the close animation reports
					// PopupFlag false, and back handling is turned back on only at the end.
					CloseAnim.WaitBooleanEndEvent("PopupFlag", false, ()=> {
						var newpop = GameObject.Instantiate(ConfirmationPop) as GameObject;
						newpop.transform.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
						Singleton<GameUIManager>.Instance.InitRectTransform(newpop, Vector3.one);
						var ctrl = newpop.GetComponent<LvupConfirmationController>();
						//ポップアップに必要な情報の送信
						ctrl.LvupCtrl = LvupCtrl;
						ctrl.Data = Data;
						ctrl.CurrentLv = CurrentLv;
						ctrl.Init(Data.level.ToString(), CurrentLv.ToString(), NeedSoul);
						// The state was copied into the confirmation controller above, so
						// destroying this popup afterwards loses nothing that controller needs.
						GameObject.Destroy(gameObject);
						//前の画面のバックボタン処理の再度有効化
						Singleton<BackButtonManager>.Instance.SetEneble(true);
					});
		});

		CancelButton.OnClickAsObservable()
			.Where(_ => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape))
				.First()
				.Repeat()
				.Subscribe(_ => {
					//現在の画面のバックボタン処理の無効化
					Singleton<BackButtonManager>.Instance.SetEneble(false);
					Singleton<BackButtonManager>.Instance.DeleteLastEvent();	
					CloseAnim.WaitBooleanEndEvent("PopupFlag", false, ()=> {
						GameObject.Destroy(gameObject);
						//前の画面のバックボタン処理の再度有効化
						Singleton<BackButtonManager>.Instance.SetEneble(true);
					});
			});

		// The back action closes the popup the same way as Cancel, without opening the
		// confirmation.
		Singleton<BackButtonManager>.Instance.SetEvent(this, () => {
			//現在の画面のバックボタン処理の無効化
			Singleton<BackButtonManager>.Instance.SetEneble(false);
			CloseAnim.WaitBooleanEndEvent("PopupFlag", false, ()=> {
				GameObject.Destroy(gameObject);
				//前の画面のバックボタン処理の再度有効化
				Singleton<BackButtonManager>.Instance.SetEneble(true);
			});
		});				

		// Indexes 0, 1 and 2 raise the target by 100, 10 and 1; the matching LvDownButton entries
		// lower it by the same steps.
		LvUpButton[0].OnClickAsObservable().Where(_ => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)).First().Repeat().Subscribe(_ => SetLvParam(1, 0, 0));
		LvUpButton[1].OnClickAsObservable().Where(_ => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)).First().Repeat().Subscribe(_ => SetLvParam(0, 1, 0));
		LvUpButton[2].OnClickAsObservable().Where(_ => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)).First().Repeat().Subscribe(_ => SetLvParam(0, 0, 1));
		
		LvDownButton[0].OnClickAsObservable().Where(_ => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)).First().Repeat().Subscribe(_ => SetLvParam(-1, 0, 0));
		LvDownButton[1].OnClickAsObservable().Where(_ => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)).First().Repeat().Subscribe(_ => SetLvParam(0, -1, 0));
		LvDownButton[2].OnClickAsObservable().Where(_ => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)).First().Repeat().Subscribe(_ => SetLvParam(0, 0, -1));
	}

	private void SetLvParam(int idx1, int idx2, int idx3, bool isInit = false)
	{
		// Only the first nonzero argument is applied, so (1, 1, 0) adds 100, not 110.
		if(idx1 != 0)
		{
			CurrentLv += (idx1 * 100);
		}
		else if(idx2 != 0)
		{
			CurrentLv += (idx2 * 10);
		}
		else if(idx3 != 0)
		{
			CurrentLv += idx3;
		}
		//レベル関連の値

		//Lv上限に達していたらLvUpボタンを無効化、Lvが今のLvを下回ったら
		//下限ボタンを無効化
		if(Data.level == CanMaxLv)
		{
			// This branch runs when the unit's level already equals CanMaxLv, so no level is
			// affordable and every digit button is turned off.
			foreach(var b in LvDownButton)
			{
				b.interactable = false;
			}
			foreach(var b in LvUpButton)
			{
				b.interactable = false;
			}
		}
		else if(CurrentLv <= Data.level)
		{
			// Otherwise the target is clamped to the range Data.level to CanMaxLv. At level 10,
			// stepping down by 100 snaps the target back to 10.
			CurrentLv = Data.level;
			foreach(var b in LvDownButton)
			{
				b.interactable = false;
			}
			foreach(var b in LvUpButton)
			{
				b.interactable = true;
			}
		}
		else if(CurrentLv >= CanMaxLv)
		{
			CurrentLv = CanMaxLv;
			foreach(var b in LvDownButton)
			{
				b.interactable = true;
			}
			foreach(var b in LvUpButton)
			{
				b.interactable = false;
			}
		}
		else
		{
			foreach(var b in LvDownButton)
			{
				b.interactable = true;
			}
			foreach(var b in LvUpButton)
			{
				b.interactable = true;
			}
		}

		LvStr = CurrentLv.Complete(3);
		
		for(int i = 0; i < LvUpText.Length; ++i)
		{
			// Each character of LvStr fills one LvUpText entry in order, so LvStr needs at least
			// LvUpText.Length characters.
			LvUpText[i].text = LvStr[i].ToString();
		}
		
		//必要なソウルに現在のソウルが足りているかの判定などを行う
		NeedSoul = GetUseSoul();
		//強化ゲージも必要なソウルが0なら無効
		LvupButton.interactable = NeedSoul != 0 ? true : false;
		NeedSoulNumText.text = NeedSoul.ToString();
		if(NeedSoul > PossessionSoul)
		{
			PossessionSoulNumText.color = Color.red;
		}
	}
	
	private long GetUseSoul()
	{
		long useSoul = 0;

		// Example: level 10, exp for "10" = 500, GetNextExp() = 200, target 12, exp for "11" =
		// 600. The total starts at -300, then adds 500 and 600 to reach 800. With target 10 the
		// loop adds nothing, and -300 clamps to 0, which disables LvupButton.
		useSoul -= CacheManager.UnitExpMasterData[Data.level.ToString()].exp - LvupCtrl.GetNextExp();
		for(int i = Data.level; i < CurrentLv; ++i)
		{
			useSoul += CacheManager.UnitExpMasterData[i.ToString()].exp;
		}

		return (useSoul >= 0 ? useSoul : 0);
	}

	private int GetCanMaxLv()
	{
		long useSoul = 0;

		//ユニットの最大Lvと現在のLvまでにかかるソウルを足していき、その合計が
		//所持ソウルを超えていたらその超えた段階でのユニットのLvを返す
		useSoul -= CacheManager.UnitExpMasterData[Data.level.ToString()].exp - LvupCtrl.GetNextExp();
		// With the same numbers and 700 owned: after level 10 the total is 200, and after level 11
		// it is 800, which is over 700, so 11 is returned. If every level up to the cap fits, the
		// cap is returned.
		for(int i = Data.level; i < CurrentMaxLv; ++i)
		{
			useSoul += CacheManager.UnitExpMasterData[i.ToString()].exp;
			if(useSoul > PossessionSoul)
			{
				return i;
			}
		}

		return CurrentMaxLv;
	}
}
