/*
 * Shows a level-up confirmation popup with the current level, the target level and the crystal
 * cost. OK copies the unlock data for the level range and the expected remaining crystals into
 * LvupCtrl, closes the popup and then starts LvupCtrl's level-up connection. Cancel and the back
 * button close the popup and reopen the simple level-up popup. Data, CurrentLv and LvupCtrl must
 * be set before Init, because the handlers and GetUnlockData read them.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System;
using UniRx;

public class LvupConfirmationController : MonoBehaviour
{

	public UserUnitData Data;

	[NonSerialized]
	public int CurrentLv;

	public Text NowLv;
	public Text DesignationLv;

	public Text AlertInfoText;

	public Button OkButton;
	public Button CancelButton;

	public OnEventWaitAnimator CloseAnim;

	[NonSerialized]
	public UnitLvUpMainControllerV2 LvupCtrl;




	public void Init(string now, string des, long need)
	{
		NowLv.text = now;

		DesignationLv.text = des;

		AlertInfoText.text = "ソウルクリスタルを" + need + "個消費し\nLvUPを行いますか？";

		// Clicks made with two or more touches or while Escape is held are ignored, and the button
		// is made non-interactable once a click is accepted.
		OkButton.OnClickAsObservable()
				.Where(_ => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape))
				.First()
				.Repeat()
				.Subscribe(_ =>
		{
			OkButton.interactable = false;
			GetUnlockData();
			// Remaining crystals are worked out locally; for example, 500 held and 120 needed
			// gives 380.
			LvupCtrl.CurrentSoulCristal = Singleton<GameDataManager>.Instance.userData.SoulCristal - need;
			LvupCtrl.isSimpleLvup = true;

			Singleton<BackButtonManager>.Instance.SetEneble(false);
			CloseAnim.WaitBooleanEndEvent("PopupFlag", false, () =>
			{
				Singleton<BackButtonManager>.Instance.DeleteLastEvent();
				Destroy(this.gameObject);
				LvupCtrl.LvUpConnection();
				Singleton<BackButtonManager>.Instance.SetEneble(true);
			});
		});


		CancelButton.OnClickAsObservable()
					.Where(_ => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape))
					.First()
					.Repeat()
					.Subscribe(_ =>
		{
			CancelButton.interactable = false;
			Singleton<BackButtonManager>.Instance.SetEneble(false);
			Singleton<BackButtonManager>.Instance.DeleteLastEvent();
			CloseAnim.WaitBooleanEndEvent("PopupFlag", false, () =>
			{
				Destroy(this.gameObject);
				CreateSimpleLvPop();
				Singleton<BackButtonManager>.Instance.SetEneble(true);
			});
		});


		Singleton<BackButtonManager>.Instance.SetEvent(this, () =>
		{
			Singleton<BackButtonManager>.Instance.SetEneble(false);
			CloseAnim.WaitBooleanEndEvent("PopupFlag", false, () =>
			{
				Destroy(this.gameObject);
				CreateSimpleLvPop();
				Singleton<BackButtonManager>.Instance.SetEneble(true);
			});
		});



	}


	public void GetUnlockData()
	{
		// Keys are read as levels in the table's enumeration order. With Data.level 10, CurrentLv
		// 25 and keys 5, 20 and 30, prev and now both take key 5, now then takes key 20, and the
		// loop stops at 30.
		Dictionary<string, UnitUnlockDataModel> unlockTable = CacheManager.UnitUnlockMasterData[Data.unitDM.rarity.ToString()];
		var prevUnlockData = new UnitUnlockDataModel();
		var nowUnlocData = new UnitUnlockDataModel();
		foreach (var kvp in unlockTable)
		{
			if (kvp.Key.ToInt32() <= Data.level)
			{
				prevUnlockData = kvp.Value;
				nowUnlocData = kvp.Value;
			}

			else if (kvp.Key.ToInt32() <= CurrentLv)
			{
				nowUnlocData = kvp.Value;
			}
			else
			{
				break;
			}
		}

		LvupCtrl.prevUnlockdata = prevUnlockData;
		LvupCtrl.nowUnlockdata = nowUnlocData;
	}


	private void CreateSimpleLvPop()
	{
		Singleton<UnitLvUpControllerV2>.Instance.InstanceSimpleLvup();
		var simple = Singleton<UnitLvUpControllerV2>.Instance.SimpleLvup.GetComponent<SimpleLvupController>();

		simple.LvupCtrl = this.LvupCtrl;
		simple.Init(this.Data);
	}
}
