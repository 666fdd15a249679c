/*
 * Drives the job-craft screen's button bar: status, board change, reset, cancel, the job buttons
 * and a no-points message. Start keeps every button disabled until the tutorial flag clears, then
 * wires each button's click stream. Job buttons are keyed 1..N, and ChangeButtonAnim compares
 * those keys to JobcraftDataManager.selectJobType, where 0 means no job is selected. Popups opened
 * from here set isCanSwipe to false, and JCPopupController sets it back.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UniRx;

public class JCButtonController : MonoBehaviourCustom
{
	public Button CheckUpStatusButton;

	public Button ChengeBoardButton;

	public Button ResetButton;

	public List<GameObject> JobButtonList;

	public Button CancelButton;

	public GameObject NoPointTelop;

	private JobcraftBoardMaker ctrlBoardMaker;

	private JCPopupController ctrlPopup;

	private Dictionary<int, JobButtonController> JobButtonDic = new Dictionary<int, JobButtonController>();

	public IEnumerator Start()
	{
		ctrlBoardMaker = SingletonMonoBehaviour<JobcraftObject>.Instance.Controller.GetComponent<JobcraftBoardMaker>();
		ctrlPopup = GetComponent<JCPopupController>();
		SetCancelButtonActive(false);
		SetButtonInteractable(false);
		if (SingletonMonoBehaviour<JobcraftDataManager>.Instance.tutoData.isTutorial)
		{
			// During the tutorial the job buttons are set up early while everything stays
			// non-interactive. InitJobButton runs again afterwards, and its Clear keeps Add from
			// hitting a duplicate key.
			InitJobButton();
		}
		while (SingletonMonoBehaviour<JobcraftDataManager>.Instance.tutoData.isTutorial)
		{
			yield return 0;
		}
		SetButtonInteractable(true);
		InitJobButton();
		CtrlResetButton();
		CtrlUpStatusButton();
		CtrlChangeBoardButton();
		// CtrlChangeBoardButton runs after SetButtonInteractable(true), so its open-board check
		// has the final say on the change-board button.
		CtrlCancelButton();
	}

	private void SetButtonInteractable(bool isActive)
	{
		CheckUpStatusButton.interactable = isActive;
		ChengeBoardButton.interactable = isActive;
		ResetButton.interactable = isActive;
		for (int i = 0; i < JobButtonList.Count; i++)
		{
			JobButtonList[i].GetComponent<Button>().interactable = isActive;
		}
	}

	public void ResetButtonAnim()
	{
		foreach (JobButtonController value in JobButtonDic.Values)
		{
			value.SetAnimFlag(JOB_BUTTON_FLAG.NOT_SELECT);
		}
	}

	public void ChangeButtonAnim()
	{
		SetCancelButtonActive(false);
		foreach (int key in JobButtonDic.Keys)
		{
			if (key == SingletonMonoBehaviour<JobcraftDataManager>.Instance.selectJobType)
			{
				JobButtonDic[key].SetAnimFlag(JOB_BUTTON_FLAG.CAN_SELECT);
				// The cancel button is visible only when a job button's key matches selectJobType.
				// With selectJobType 0, no key from 1..N matches and the cancel button stays
				// hidden.
				SetCancelButtonActive(true);
			}
			else
			{
				JobButtonDic[key].SetAnimFlag(JOB_BUTTON_FLAG.NOT_SELECT);
			}
		}
	}

	private void CtrlResetButton()
	{
		// Clicks are ignored while two or more touches are down or Escape is held.
		// First().Repeat() resubscribes after each accepted click, and AddTo ends the stream with
		// this component.
		ResetButton.OnClickAsObservable().Where((Unit _) => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)).First().Repeat()
			.Subscribe(delegate
			{
				ctrlPopup.MakeResetPopup();
				SingletonMonoBehaviour<JobcraftDataManager>.Instance.isCanSwipe = false;
			})
			.AddTo(this);
	}

	private void InitJobButton()
	{
		JobButtonDic.Clear();
		for (int i = 0; i < JobButtonList.Count; i++)
		{
			JobButtonController jobButton = JobButtonList[i].GetComponent<JobButtonController>();
			jobButton.Init(this);
			// List index 0 becomes key 1, which keeps 0 free to mean no selection.
			JobButtonDic.Add(i + 1, jobButton);
		}
		ResetButtonAnim();
	}

	public void UpdateParam()
	{
		foreach (JobButtonController value in JobButtonDic.Values)
		{
			value.UpdateParam();
		}
		CheckBoardChangeButton();
	}

	private void CtrlUpStatusButton()
	{
		CheckUpStatusButton.OnClickAsObservable().Where((Unit _) => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)).First().Repeat()
			.Subscribe(delegate
			{
				ctrlPopup.MakeUpStatusPopup();
				SingletonMonoBehaviour<JobcraftDataManager>.Instance.isCanSwipe = false;
			})
			.AddTo(this);
	}

	private void CtrlChangeBoardButton()
	{
		ChengeBoardButton.OnClickAsObservable().Where((Unit _) => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape) && !SingletonMonoBehaviour<JobcraftDataManager>.Instance.isBoardMaking).First().Repeat()
			.Subscribe(delegate
			{
				ctrlPopup.ChangeBoardPopup();
			})
			.AddTo(this);
		CheckBoardChangeButton();
	}

	private void CheckBoardChangeButton()
	{
		// The board-change button is enabled only when at least two boards are open, because with
		// zero or one there is nothing to switch to.
		if (Singleton<GameDataManager>.Instance.jobcraftData.OpenBoardData.Count <= 1)
		{
			ChengeBoardButton.interactable = false;
		}
		else
		{
			ChengeBoardButton.interactable = true;
		}
	}

	private void CtrlCancelButton()
	{
		CancelButton.OnClickAsObservable().Where((Unit _) => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)).First().Repeat()
			.Subscribe(delegate
			{
				CancelAction();
			})
			.AddTo(this);
	}

	public void CancelAction()
	{
		SingletonMonoBehaviour<JobcraftDataManager>.Instance.isSelectJobType = false;
		SingletonMonoBehaviour<JobcraftObject>.Instance.AllocationLineOff();
		SingletonMonoBehaviour<JobcraftDataManager>.Instance.SetSelectJobType(0);
		ctrlBoardMaker.GiftButtonOnOff(true);
		SetCancelButtonActive(false);
		ResetButtonAnim();
		TelopOff();
	}

	public void SetCancelButtonActive(bool isActive)
	{
		CancelButton.gameObject.SetActive(isActive);
	}

	public void CheckJobPointTelop(int type)
	{
		UserJobCategoryDataController jobCategoryData = Singleton<GameDataManager>.Instance.jobCategoryData;
		UserJobCategoryData data = jobCategoryData.GetData(type);
		// The message shows when the job category has no data or has zero points, and hides
		// otherwise.
		if (data == null)
		{
			NoPointTelop.SetActive(true);
		}
		else if (data.point != 0)
		{
			NoPointTelop.SetActive(false);
		}
		else
		{
			NoPointTelop.SetActive(true);
		}
	}

	public void TelopOff()
	{
		NoPointTelop.SetActive(false);
	}
}
