using System.Collections.Generic;
using UnityEngine;

public class JCPopupController : MonoBehaviourCustom
{
	public GameObject RootUI;

	public GameObject ChangeBoardUI;

	public void MakeUpStatusPopup()
	{
		GameObject gameObject = Object.Instantiate(SingletonMonoBehaviour<JobcraftObject>.Instance.UpStatusPopupPre);
		gameObject.transform.SetParent(Singleton<GameUIManager>.Instance.Canvas.GetComponent<UIController>().contentLayer.transform);
		Singleton<GameUIManager>.Instance.InitRectTransform(gameObject, Vector3.one);
		UpStatusController component = gameObject.GetComponent<UpStatusController>();
		Singleton<BackButtonManager>.Instance.SetEvent(component, component.Close, null);
		component.Init();
	}

	public void ChangeBoardPopup()
	{
		MakeChangeBoardBase();
	}

	private void MakeChangeBoardBase()
	{
		GameObject gameObject = Object.Instantiate(SingletonMonoBehaviour<JobcraftObject>.Instance.changeBoardPre);
		gameObject.transform.SetParent(base.gameObject.transform);
		Singleton<GameUIManager>.Instance.InitRectTransform(gameObject, Vector3.one);
		ChangeBoardUIController component = gameObject.GetComponent<ChangeBoardUIController>();
		component.ctrlPopup = this;
		Singleton<BackButtonManager>.Instance.SetEvent(component, component.CloseBoard, null);
		component.MakeChangeCraftBoard();
	}

	public void MakeResetPopup()
	{
		string text = "リセット確認";
		// The two callbacks run on OK and on Cancel. Cancel re-enables swiping.
		string text2 = "ジェム50個を消費し、\n全てのジョブクラフトボードで解放されている\n全てのギフトをリセットしＪＰの\n還元を行いますか？\n（スタミナやステータスが\n全て初期値に戻ります。）\n";
		Singleton<GameUIManager>.Instance.ctrlPopup.MakeTwoButtonPopup(text, text2, "OK", "キャンセル", CheckOpenChip, delegate
		{
			SingletonMonoBehaviour<JobcraftDataManager>.Instance.isCanSwipe = true;
		});
	}

	/// <summary>
	/// The reset charge is offered only if at least one board has any gift data. Otherwise a notice
	/// is shown instead.
	/// </summary>
	private void CheckOpenChip()
	{
		bool flag = false;
		foreach (List<JobcraftData> value in Singleton<GameDataManager>.Instance.jobcraftData.Data.Values)
		{
			if (value.Count > 0)
			{
				flag = true;
				break;
			}
		}
		if (flag)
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
		string text = "確認";
		string text2 = "開放しているギフトがありません。";
		Singleton<GameUIManager>.Instance.ctrlPopup.MakeOneButtonPopup(text, text2, delegate
		{
			SingletonMonoBehaviour<JobcraftDataManager>.Instance.isCanSwipe = true;
		});
	}

	private void MakeConsumptionCheckPopup()
	{
		string text = "ジェム消費確認";
		string text2 = "ジェム50個を消費します。\nよろしいですか？";
		Singleton<GameUIManager>.Instance.ctrlPopup.MakeTwoButtonPopup(text, text2, "はい", "いいえ", CheckJem, delegate
		{
			SingletonMonoBehaviour<JobcraftDataManager>.Instance.isCanSwipe = true;
		});
	}

	private void CheckJem()
	{
		long purchaseFree = Singleton<UserDataController>.Instance.PurchaseFree;
		long purchasePaid = Singleton<UserDataController>.Instance.PurchasePaid;
		// Free and paid gems are added together for the 50-gem check. Which pool is charged is not
		// decided here.
		long num = purchaseFree + purchasePaid;
		if (num >= 50)
		{
			Singleton<JobcraftConnectController>.Instance.ResetConnect(delegate
			{
				MakeResetCompletePopup();
			});
		}
		else
		{
			SingletonMonoBehaviour<JobcraftDataManager>.Instance.isCanSwipe = true;
			MakeDontHaveMoney();
		}
	}

	private void MakeResetCompletePopup()
	{
		string text = "リセット完了";
		string text2 = "すべてのジョブクラフトボードをリセットし\nジョブポイントを還元しました。";
		Singleton<GameUIManager>.Instance.ctrlPopup.MakeOneButtonPopup(text, text2, delegate
		{
			// After a reset, parameters are refreshed, any job selection is cancelled, and board 1
			// is rebuilt with no job. Swiping is re-enabled last.
			JCButtonController component = SingletonMonoBehaviour<JobcraftObject>.Instance.SceneObjRoot.GetComponent<JCButtonController>();
			component.UpdateParam();
			component.CancelAction();
			JobcraftBoardMaker component2 = SingletonMonoBehaviour<JobcraftObject>.Instance.Controller.GetComponent<JobcraftBoardMaker>();
			int num = 1;
			SingletonMonoBehaviour<JobcraftDataManager>.Instance.SetSelectBoardType(num);
			component2.MakeBoard(num, 0, delegate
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
