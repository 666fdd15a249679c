/*
 * Builds the job-craft popups and runs the reset flow. Reset asks for confirmation, checks that
 * some board has an open entry, asks again about the gem cost, checks the combined gem count, then
 * calls ResetConnect and shows a completion popup. Every cancel or dead end sets isCanSwipe back
 * to true, undoing the lock that JCButtonController applies when a popup opens.
 */
using System.Collections.Generic;
using UnityEngine;

public class JCPopupController : MonoBehaviourCustom
{
	public GameObject RootUI;

	public GameObject ChangeBoardUI;

	public void MakeUpStatusPopup()
	{
		GameObject popup = Object.Instantiate(SingletonMonoBehaviour<JobcraftObject>.Instance.UpStatusPopupPre);
		// Parented under the canvas content layer, and its RectTransform is reset to unit scale
		// before the back button is bound to Close and Init runs.
		popup.transform.SetParent(Singleton<GameUIManager>.Instance.Canvas.GetComponent<UIController>().contentLayer.transform);
		Singleton<GameUIManager>.Instance.InitRectTransform(popup, Vector3.one);
		UpStatusController upStatusController = popup.GetComponent<UpStatusController>();
		Singleton<BackButtonManager>.Instance.SetEvent(upStatusController, upStatusController.Close, null);
		upStatusController.Init();
	}

	public void ChangeBoardPopup()
	{
		MakeChangeBoardBase();
	}

	private void MakeChangeBoardBase()
	{
		GameObject changeBoard = Object.Instantiate(SingletonMonoBehaviour<JobcraftObject>.Instance.changeBoardPre);
		changeBoard.transform.SetParent(base.gameObject.transform);
		Singleton<GameUIManager>.Instance.InitRectTransform(changeBoard, Vector3.one);
		ChangeBoardUIController changeBoardUIController = changeBoard.GetComponent<ChangeBoardUIController>();
		// ctrlPopup is assigned before MakeChangeCraftBoard so the board UI has its owner while it
		// builds.
		changeBoardUIController.ctrlPopup = this;
		Singleton<BackButtonManager>.Instance.SetEvent(changeBoardUIController, changeBoardUIController.CloseBoard, null);
		changeBoardUIController.MakeChangeCraftBoard();
	}

	public void MakeResetPopup()
	{
		string title = "リセット確認";
		string message = "ジェム50個を消費し、\n全てのジョブクラフトボードで解放されている\n全てのギフトをリセットしＪＰの\n還元を行いますか？\n（スタミナやステータスが\n全て初期値に戻ります。）\n";
		Singleton<GameUIManager>.Instance.ctrlPopup.MakeTwoButtonPopup(title, message, "OK", "キャンセル", CheckOpenChip, delegate
		{
			SingletonMonoBehaviour<JobcraftDataManager>.Instance.isCanSwipe = true;
		});
	}

	private void CheckOpenChip()
	{
		bool hasOpenChip = false;
		// Stops at the first board with a non-empty list. If every list is empty, or there are no
		// boards, the flow ends with the nothing-open popup.
		foreach (List<JobcraftData> value in Singleton<GameDataManager>.Instance.jobcraftData.Data.Values)
		{
			if (value.Count > 0)
			{
				hasOpenChip = true;
				break;
			}
		}
		if (hasOpenChip)
		{
			MakeConsumptionCheckPopup();
		}
		else
		{
			MakeNoOpenPopup();
		}
	}

	private void MakeNoOpenPopup()
	{
		string title = "確認";
		string message = "開放しているギフトがありません。";
		Singleton<GameUIManager>.Instance.ctrlPopup.MakeOneButtonPopup(title, message, delegate
		{
			SingletonMonoBehaviour<JobcraftDataManager>.Instance.isCanSwipe = true;
		});
	}

	private void MakeConsumptionCheckPopup()
	{
		string title = "ジェム消費確認";
		string message = "ジェム50個を消費します。\nよろしいですか？";
		Singleton<GameUIManager>.Instance.ctrlPopup.MakeTwoButtonPopup(title, message, "はい", "いいえ", CheckJem, delegate
		{
			SingletonMonoBehaviour<JobcraftDataManager>.Instance.isCanSwipe = true;
		});
	}

	private void CheckJem()
	{
		long purchaseFree = Singleton<UserDataController>.Instance.PurchaseFree;
		long purchasePaid = Singleton<UserDataController>.Instance.PurchasePaid;
		// Free and paid gems are added together, so 30 free and 25 paid make 55, which meets the
		// threshold of 50.
		long totalGems = purchaseFree + purchasePaid;
		if (totalGems >= 50)
		{
			Singleton<JobcraftConnectController>.Instance.ResetConnect(delegate
			{
				MakeResetCompletePopup();
			});
		}
		else
		{
			// Swiping is unlocked before the shop popup opens, because this path never reaches the
			// completion popup that would unlock it.
			SingletonMonoBehaviour<JobcraftDataManager>.Instance.isCanSwipe = true;
			MakeDontHaveMoney();
		}
	}

	private void MakeResetCompletePopup()
	{
		string title = "リセット完了";
		string message = "すべてのジョブクラフトボードをリセットし\nジョブポイントを還元しました。";
		Singleton<GameUIManager>.Instance.ctrlPopup.MakeOneButtonPopup(title, message, delegate
		{
			JCButtonController jcButtonController = SingletonMonoBehaviour<JobcraftObject>.Instance.SceneObjRoot.GetComponent<JCButtonController>();
			// Parameters are refreshed before CancelAction clears the job selection. Board type 1
			// is then selected and rebuilt with job type 0, and swiping is unlocked last.
			jcButtonController.UpdateParam();
			jcButtonController.CancelAction();
			JobcraftBoardMaker boardMaker = SingletonMonoBehaviour<JobcraftObject>.Instance.Controller.GetComponent<JobcraftBoardMaker>();
			int boardType = 1;
			SingletonMonoBehaviour<JobcraftDataManager>.Instance.SetSelectBoardType(boardType);
			boardMaker.MakeBoard(boardType, 0, delegate
			{
			});
			SingletonMonoBehaviour<JobcraftDataManager>.Instance.isCanSwipe = true;
		});
	}

	public void MakeDontHaveMoney()
	{
		Singleton<GameUIManager>.Instance.ctrlShop.MakeEmptyPopup();
	}
}
