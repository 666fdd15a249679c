/*
 * Shows the event point reward list as a scrollable popup built on ScrollVirtualObjLineUpBase.
 * Init loads the event item icon, shows the owned point-item count through SetUI, and builds rows
 * through MakeList. It also wires the cancel button and the back key to close the popup. Each row
 * calls SetUI and MakeList(eventID, true) after a successful claim, having stored now_scroll_value
 * so that WaitInstance can restore the scroll bar once the rows are rebuilt.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using UniRx;

public class EventQuestRewardController : ScrollVirtualObjLineUpBase
{
	public Button CancelBtn;
	public Text HaveValueText;
	public Text ResetText;

	public OnEventWaitAnimator CloseAnim;
	
	public GameObject EventItemIcon;

	private List<EventPointDataModel> raiddata = new List<EventPointDataModel>();

	public float now_scroll_value;
	public Scrollbar scroll_bar;
	private int eventID;

	public void Init(int eventID)
	{
		int itemid = 1;
		// Only the first entry is read; its request_item_id picks the icon here and the owned
		// count in SetUI.
		foreach(KeyValuePair<string, EventPointDataModel> pair in CacheManager.EventPointMasterData[eventID.ToString()])
		{
			itemid = pair.Value.request_item_id;
			break;
		}
		UIAssetLoadController eventicon = EventItemIcon.GetComponent<UIAssetLoadController>();
		eventicon.Load("/Image/icon/EventItem/ei" + CacheManager.EventItemMasterData[itemid.ToString()].id.Complete(4) + "_tex");
		SetUI(eventID);
		MakeList(eventID);

		this.Scroll.OnValueChangedAsObservable()
			.Subscribe(_ =>
			           {
			});

		//キャンセルボタン
		CancelBtn.OnClickAsObservable()
			.TakeUntilDestroy(this)
			.Subscribe(_ =>
			{
				// The cancel path drops the last back-key event before closing. Both paths destroy
				// the popup only after the close animation sets PopupFlag false.
				Singleton<BackButtonManager>.Instance.DeleteLastEvent();
				CloseAnim.WaitBooleanEndEvent("PopupFlag", false, delegate ()
				                              {
					Destroy(this.gameObject);
				});
			})
			.AddTo(this);
		
		Singleton<BackButtonManager>.Instance.SetEvent(this, delegate()
		{
			CloseAnim.WaitBooleanEndEvent("PopupFlag", false, delegate ()
			{
				Destroy(this.gameObject);
			});
		});
	}

	public void SetUI(int eventID)
	{
		int itemid = 0;
		foreach(KeyValuePair<string, EventPointDataModel> pair in CacheManager.EventPointMasterData[eventID.ToString()])
		{
			itemid = pair.Value.request_item_id;
			break;
		}

		// ownedNum stays 0 when the user has no entry for this event or item.
		long ownedNum = 0;
		if(Singleton<GameDataManager>.Instance.userEventItemData.Data.ContainsKey((long)eventID))
		{
			if(Singleton<GameDataManager>.Instance.userEventItemData.Data[(long)eventID].ContainsKey((long)itemid))
			{
				ownedNum = Singleton<GameDataManager>.Instance.userEventItemData.Data[(long)eventID][(long)itemid].num;
			}
			else
			{
				ownedNum = 0;
			}
		}

		// Zero is written literally because "#,#" prints nothing for 0; a count of 1500 becomes
		// "1,500".
		if(ownedNum != 0)
		{
			HaveValueText.text = string.Format("{0:#,#}\r\n", ownedNum);
		}
		else
		{
			HaveValueText.text = "0";
		}
	}

	public void MakeList(int eventID, bool isUpdate = false)
	{
		raiddata.Clear();
		// Entries are reloaded from master data, and eventID is kept for SetData, which the base
		// class calls once per row index.
		raiddata = new List<EventPointDataModel>(CacheManager.EventPointMasterData[eventID.ToString()].Values);
		this.eventID = eventID;
		DestroyAllObjectList();

		maxImageNum = raiddata.Count;
		if(!isUpdate)
		{
			// The named coroutine is stopped and restarted so only one InstanceImage run fills the
			// rows. On update a loading window is also shown, and WaitInstance closes it.
			StopCoroutine("InstanceImage");
			StartCoroutine("InstanceImage");
		}
		else
		{
			Singleton<GameUIManager>.Instance.ctrlLoading.MakeSmallLoadingWindow(LoadingController.LoadType.Connect);
			StopCoroutine("InstanceImage");
			StartCoroutine("InstanceImage");
			StartCoroutine("WaitInstance");
		}

	}

	private IEnumerator WaitInstance()
	{
		// instanceflag comes from the base class; once it is set, the saved scroll value is
		// restored.
		while (!instanceflag) { yield return 0;}

		scroll_bar.value = now_scroll_value;
		Singleton<GameUIManager>.Instance.ctrlLoading.DestroyLoadingWindow();
	}

	protected override void SetData(int num, GameObject obj )
	{
		EventQuestRewardListObjectController objpref = obj.GetComponent<EventQuestRewardListObjectController>();
		objpref.Init(this.eventID, raiddata[num], this);
	}

	protected override int GetDataCount ()
	{
		return raiddata.Count;
	}
}
