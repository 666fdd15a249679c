/*
 * Shows the player's point total for one raid event and a virtual scroll list of that event's
 * point rewards, closed by Cancel or the back button. MakeList reloads the reward models from
 * master data and restarts the base class's InstanceImage coroutine, and the base class asks for
 * rows through SetData and GetDataCount. On an update rebuild it also shows a loading window and,
 * once instanceflag is set, restores now_scroll_value, which the row controller stores before
 * calling it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UniRx;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class SubjugationPointController : ScrollVirtualObjLineUpBase
{

	public Text HavePointText;

	public Button CancelBtn;

	public OnEventWaitAnimator CloseAnim;

	private List<RaidEventPointDataModel> raiddata = new List<RaidEventPointDataModel>();

	private int eventID;

	public float now_scroll_value;

	public Scrollbar scroll_bar;

	public void Init(int eventID)
	{
		this.SetUI(eventID);
		this.MakeList(eventID, false);
		this.CancelBtn.OnClickAsObservable().TakeUntilDestroy(this).Subscribe(delegate(Unit _)
		{
			Singleton<BackButtonManager>.Instance.DeleteLastEvent();
			this.CloseAnim.WaitBooleanEndEvent("PopupFlag", false, delegate
			{
				MonoBehaviourCustom.Destroy(base.gameObject);
			});
		}).AddTo(this);
		Singleton<BackButtonManager>.Instance.SetEvent(this, delegate()
		{
			this.CloseAnim.WaitBooleanEndEvent("PopupFlag", false, delegate()
			{
				MonoBehaviourCustom.Destroy(base.gameObject);
			});
		}, null);
	}

	public void SetUI(int eventID)
	{
		if (Singleton<GameDataManager>.Instance.userRaidEventData.Data.ContainsKey(eventID.ToString()))
		{
			// "#,#" adds thousands separators, so 12345 shows as "12,345"; a stored point of 0
			// formats as an empty string, while a missing entry shows "0".
			this.HavePointText.text = string.Format("{0:#,#}\r\n", Singleton<GameDataManager>.Instance.userRaidEventData.Data[eventID.ToString()].point);
		}
		else
		{
			this.HavePointText.text = "0";
		}
	}

	public void MakeList(int eventID, bool isUpdate = false)
	{
		this.raiddata.Clear();
		// The reward list is replaced with the Values of this event's point table, in that
		// dictionary's order.
		this.raiddata = new List<RaidEventPointDataModel>(CacheManager.RaidEventPointMasterData[eventID.ToString()].Values);
		this.eventID = eventID;
		this.DestroyAllObjectList();
		this.maxImageNum = this.raiddata.Count;
		if (!isUpdate)
		{
			// The coroutine is stopped by name before starting, so a rebuild does not run two
			// instancing passes at once.
			base.StopCoroutine("InstanceImage");
			base.StartCoroutine("InstanceImage");
		}
		else
		{
			Singleton<GameUIManager>.Instance.ctrlLoading.MakeSmallLoadingWindow(LoadingController.LoadType.Connect);
			base.StopCoroutine("InstanceImage");
			base.StartCoroutine("InstanceImage");
			base.StartCoroutine("WaitInstance");
		}
	}

	/// <summary>
	/// Polls once per frame until instancing finishes, then puts the scrollbar back where the row
	/// controller recorded it before the rebuild.
	/// </summary>
	private IEnumerator WaitInstance()
	{
		while (!this.instanceflag)
		{
			yield return 0;
		}
		this.scroll_bar.value = this.now_scroll_value;
		Singleton<GameUIManager>.Instance.ctrlLoading.DestroyLoadingWindow();
		yield break;
	}

	protected override void SetData(int num, GameObject obj)
	{
		// Each row gets the event ID and this controller, so its receive handler can refresh the
		// points and rebuild this list.
		obj.GetComponent<SubjugationPointListObjectController>().Init(this.eventID, this.raiddata[num], this);
	}

	protected override int GetDataCount()
	{
		return this.raiddata.Count;
	}
}
