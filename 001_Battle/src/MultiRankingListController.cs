/*
 * Fills the multiplayer ranking screen from one Data bundle. Set turns the server ranking users
 * into MultiRankingUserView.Data rows and hands them to the scroll. It then fills the reused
 * own-record and daily-record objects and passes them to the MyRecord and DailyRecord views.
 * Observe redraws those two views and the update text, reading the data stored by Set, so Set must
 * run first. Tapping any row opens a room member popup through detail.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class MultiRankingListController : MonoBehaviour {

	[SerializeField]
	public BaseRankingView MyRecord;

	[SerializeField]
	public BaseRankingView DailyRecord;

	[SerializeField]
	public MultiRankingScrollLimited scroll;

	[SerializeField]
	public Text UpdateText;

	// ScrollRect の velocity を今だけ初期化したいがために直接ScrollRectにアクセスする
	[SerializeField]
	public ScrollRect scrollRect;

	// 詳細画面のプレハブを持ちたくない
	[SerializeField]
	public GameObject RoomMemberPref;

	protected Data data = null;

	/// <summary>
	/// Rows built by the latest Set. The same list is given to the scroll.
	/// </summary>
	List<MultiRankingUserView.Data> rankingList;

    /// <summary>
    /// Both record objects are created once and then reused. Their fields are overwritten on each
    /// Set, so an unchanged reference still carries new values.
    /// </summary>
    private MultiRankingUserView.Data myRecord = null;
    private MultiRankingUserView.Data dailyRecord = null;

	void Awake () {
		rankingList = new List<MultiRankingUserView.Data>();
	}

	List<MultiRankingUserView.Data> toViewData (Data data) {
		var datas = new List<MultiRankingUserView.Data>();
		for (int i = 0; i < data.multiData.rankingUsers.Count; i++) {
			var d = new MultiRankingUserView.Data();
			d.name = data.multiData.rankingUsers[i].room_name;
			d.clearTime =  new DateTime(0).Add(data.multiData.rankingUsers[i].clear_time);

			// rankOffset + 1〜なので
			d.rank = data.rankOffset + (i + 1);

			d.isEmptyRecord = false;

			d.isRankIn = true;

			// 詳細ではなく、どのユーザーを表示するかを渡すやり方
			d.tapAction = (x) => {
				// The popup receives the tapped row itself. If the argument is not a
				// MultiRankingUserView.Data, the cast yields null and detail returns without doing
				// anything.
				detail(x as MultiRankingUserView.Data);
			};

			d.roomUsers = new List<MultiRankingUserView.RoomUser>();
			for (int j = 0; j < data.multiData.rankingUsers[i].join_users.Count; j++) {
				d.roomUsers.Add(new MultiRankingUserView.RoomUser(data.multiData.rankingUsers[i].join_users[j]));
			}
			// サーバの isRankIn が apiのupdateの直後の場合下に出てくることを防ぐ
			if (data.multiData.myRanking != null) {
				// A row is marked as the player's own only when its computed rank equals the
				// player's ranking number.
				d.isMyRanking = (data.multiData.myRanking.ranking == d.rank);
			}

			datas.Add(d);
		}
		return datas;
	}

	void detail (MultiRankingUserView.Data data) {
		if (data == null) {
			return;
		}
		// The popup is placed under the root canvas and sized with a zero sizeDelta.
		// SetAsLastSibling draws it above the other UI. The back button is then bound to its
		// Close.
		var o = Instantiate (RoomMemberPref);
		o.transform.SetParent(transform.root);
		o.transform.localPosition = Vector3.zero;
		o.transform.localScale = Vector3.one;
		RectTransform rectTransform = o.GetComponent<RectTransform>();
		rectTransform.sizeDelta = Vector2.zero;
		rectTransform.SetAsLastSibling();

		var detailView = o.GetComponent<RankingRoomDetailPopup>();
		if (detailView != null) {
			detailView.Init(data);
			Singleton<BackButtonManager>.Instance.SetEvent (this, detailView.Close, null);
		}
	}

	public void Set (Data data) {
		// This overload places the scroll at offset 0.
		Set(data, 0);
	}

	public void Set (Data data, int rankOffset) {
		// Row ranks come from data.rankOffset, while the scroll position uses the rankOffset
		// parameter, so callers pass both.
		rankingList = toViewData(data);
		this.data = data;

		// The scroll's list is null only before the first call, so Create runs once and later
		// calls reposition through Set.
		if (scroll.DataList == null) {
			scroll.Create (rankingList);
		} else {
			scroll.Set (rankingList, rankOffset);
		}

		setMyRecord (data);
		setDailyRecord (data);
	}

	// ScrollRect の velocity を今だけ初期化したいがために直接ScrollRectにアクセスする
	public void InitScrollVelocity () {
		if (scrollRect != null) {
			scrollRect.velocity = Vector2.zero;
		}
	}

	public void Observe () {
		MyRecord.Observe();
		DailyRecord.Observe();
		if (UpdateText != null) {
			// Reads the text from the data stored by the last Set.
			UpdateText.text = data.multiData.recordEmpty.update_text;
		}
	}

	void setMyRecord (Data data) {
		if (myRecord == null) {
			myRecord = new MultiRankingUserView.Data();
		}
		// The event is looked up by the quest's eventId. The time check decides which empty-record
		// message is shown.
		var eData = CacheManager.EventMasterData [data.questData.eventId.ToString ()];
		var isOpen = EventTimeManager.CheckEventTime(
			eData.id,(GameDataManager.EventType)eData.event_type);

		// With no own ranking, only the empty flag and text change. The time, rank and room users
		// from an earlier Set stay in the object, but Observe shows only the empty message.
		myRecord.isEmptyRecord = (data.multiData.myRanking == null);
		// The invitation text includes the event name and level. It is replaced by a fixed ended
		// message when the event is no longer open.
		var addText = string.Format("イベント『{0}　{1}』に{2}参加して\n" + 
		"ランキング上位を目指そう！", 
			data.multiData.eventQuest.event_name, data.multiData.eventQuest.level, "『みんなで』");
		if (!isOpen) {
			addText = "イベントは終了しました。";
		}
		myRecord.emptyRecordText = addText;
		if (data.multiData.myRanking != null) {
			myRecord.clearTime =  new DateTime(0).Add(data.multiData.myRanking.record.clear_time);
			myRecord.rank = data.multiData.myRanking.ranking;
			myRecord.name = data.multiData.myRanking.record.room_name;
			myRecord.roomUsers = new List<MultiRankingUserView.RoomUser>();
			for (int i = 0; i < data.multiData.myRanking.record.join_users.Count; i++) {
				var user = new MultiRankingUserView.RoomUser(data.multiData.myRanking.record.join_users[i]);
				myRecord.roomUsers.Add(user);
			}
			// The server sends isRankIn as an integer, and only 1 counts as ranked.
			myRecord.isRankIn = (data.multiData.myRanking.isRankIn == 1);
			myRecord.tapAction = (x) => {
				detail(x as MultiRankingUserView.Data);
			};
		}
		MyRecord.Set(myRecord);
	}

	void setDailyRecord (Data data) {
		if (dailyRecord == null) {
			dailyRecord = new MultiRankingUserView.Data();
		}
		dailyRecord.isEmptyRecord = (data.multiData.myDaily == null);
		dailyRecord.emptyRecordText = "ベストレコードは\nランキングの\n更新と共に\n空になります。";
		if (data.multiData.myDaily != null) {
			dailyRecord.clearTime =  new DateTime(0).Add(data.multiData.myDaily.record.clear_time);
			dailyRecord.name = data.multiData.myDaily.record.room_name;
			// The daily record has no fixed ranking, so its rank is taken from expected_order.
			dailyRecord.rank = data.multiData.myDaily.expected_order;
			dailyRecord.roomUsers = new List<MultiRankingUserView.RoomUser>();
			for (int i = 0; i < data.multiData.myDaily.record.join_users.Count; i++) {
				var user = new MultiRankingUserView.RoomUser(data.multiData.myDaily.record.join_users[i]);
				dailyRecord.roomUsers.Add(user);
			}
			dailyRecord.isRankIn = (data.multiData.myDaily.isRankIn == 1);
			dailyRecord.tapAction = (x) => {
				detail(x as MultiRankingUserView.Data);
			};
		}
		DailyRecord.Set(dailyRecord);
	}

	/// <summary>
	/// Holds the server ranking response, the rank of the row before the first one, and the quest
	/// data used to find the event.
	/// </summary>
	public class Data {
		public RankingListController.Data questData;
		public int rankOffset = 0;
		public RankingDatabase.MultiRankingData multiData;

		public Data(
			RankingDatabase.MultiRankingData multi,
			int rankOffset,
			RankingListController.Data questData) {
			this.multiData = multi;
			this.rankOffset = rankOffset;
			this.questData = questData;
		}
	}

}
