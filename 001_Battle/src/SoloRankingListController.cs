/*
 * Turns a solo ranking response into row data for a limited scroll list and into two summary
 * views, the player's own record and the daily best record. Set converts the response rows, builds
 * the scroll list on first use or refills it and scrolls to a given row later, then fills both
 * record views. Observe refreshes those views and the update text from the data of the last Set.
 * The record objects are made once and reused on every Set, and tapping a ranked row opens that
 * user's profile.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class SoloRankingListController : MonoBehaviour
{
    /// <summary>
    /// Bundles the ranking response, the offset added to row positions to get ranks, and the quest
    /// data used to find the event.
    /// </summary>
    public class Data
    {
        public RankingDatabase.SoloRankingData soloData;
        public int rankOffset;
        public RankingListController.Data questData;

        public Data(RankingDatabase.SoloRankingData solo, int rankOffset, RankingListController.Data questData)
        {
            this.soloData = solo;
            this.rankOffset = rankOffset;
            this.questData = questData;
        }
    }

    public BaseRankingView MyRecord;
    public BaseRankingView DailyRecord;
    public SoloRankingScrollLimited scroll;
    public Text UpdateText;
    public ScrollRect scrollRect;

    protected Data data;
    private List<SoloRankingUserView.Data> rankingList;
    private SoloRankingUserView.Data myRecord;
    private SoloRankingUserView.Data dailyRecord;

    void Awake()
    {
        rankingList = new List<SoloRankingUserView.Data>();
    }

    private List<SoloRankingUserView.Data> ToViewData(Data data)
    {
        int count = data.soloData.rankingUsers.Count;
        List<SoloRankingUserView.Data> list = new List<SoloRankingUserView.Data>();
        for (int i = 0; i < count; ++i)
        {
            var item = new SoloRankingUserView.Data();
            item.userId = data.soloData.rankingUsers[i].user_id;
            item.name = data.soloData.rankingUsers[i].user_name;
            item.iconId = data.soloData.rankingUsers[i].user_icon;
            // clear_time is added to a zero DateTime so the duration can be shown with date-time
            // formatting.
            item.clearTime = new DateTime(0).Add(data.soloData.rankingUsers[i].clear_time);
            // Ranks count from the offset: with rankOffset 100 the first row is rank 101.
            item.rank = data.rankOffset + (i + 1);
            item.isEmptyRecord = false;
            item.isRankIn = true;
            item.tapAction = new UnityAction<BaseRankingView.BaseData>(openProfile);

            if (data.soloData.myRanking != null)
            {
                // A row is marked as the player's when its rank equals the player's own ranking;
                // with no own ranking the flag keeps its default.
                item.isMyRanking = data.soloData.myRanking.ranking == item.rank;
            }

            list.Add(item);
        }
        return list;
    }

    public void Set(Data data)
    {
        Set(data, 0);
    }

    public void Set(Data data, int rankScrolValue)
    {
        rankingList = ToViewData(data);
        this.data = data;

        // The first Set builds the list with Create; later ones reuse it and scroll to
        // rankScrolValue.
        if (scroll.DataList == null)
        {
            scroll.Create(rankingList);
        }
        else
        {
            scroll.Set(rankingList, rankScrolValue);
        }
        setMyRecord(data);
        setDailyRecord(data);
    }

    public void Observe()
    {
        MyRecord.Observe();
        DailyRecord.Observe();
        if (UpdateText != null)
        {
            UpdateText.text = data.soloData.recordEmpty.update_text;
        }
    }

    void setMyRecord(Data data)
    {
        if (myRecord == null)
        {
            myRecord = new SoloRankingUserView.Data();
        }
        // The event is looked up in the cached master data with the quest's event id as a string
        // key.
        EventDataModel eventData = CacheManager.EventMasterData[data.questData.eventId.ToString()];
        bool isEventTimeOver = EventTimeManager.CheckEventTime(eventData.id, (GameDataManager.EventType)eventData.event_type);
        myRecord.isEmptyRecord = (data.soloData.myRanking == null);
        string emptyText = String.Format("イベント『{0}　{1}』に『{2}』参加して\nランキング上位を目指そう！", data.soloData.eventQuest.event_name, data.soloData.eventQuest.level, "ひとりで");
        // When CheckEventTime returns false, the prompt to join is replaced by the event-ended
        // message.
        if (!isEventTimeOver)
        {
            emptyText = "イベントは終了しました。";
        }
        myRecord.emptyRecordText = emptyText;

        // With no own ranking only the empty flag and text change, so values from an earlier Set
        // stay in the reused object.
        if (data.soloData.myRanking != null)
        {
            myRecord.clearTime = new DateTime(0).Add(data.soloData.myRanking.clear_time);
            myRecord.rank = data.soloData.myRanking.ranking;
            myRecord.iconId = data.soloData.myRanking.user_icon;
            myRecord.name = data.soloData.myRanking.user_name;
            // isRankIn arrives as an int, and only 1 counts as ranked.
            myRecord.isRankIn = (data.soloData.myRanking.isRankIn == 1);
        }

        MyRecord.Set(myRecord);
    }

    void setDailyRecord(Data data)
    {
        if (dailyRecord == null)
        {
            dailyRecord = new SoloRankingUserView.Data();
        }
        dailyRecord.isEmptyRecord = (data.soloData.myDaily == null);
        dailyRecord.emptyRecordText = "ベストレコードは\nランキングの\n更新と共に\n空になります。";

        if (data.soloData.myDaily != null)
        {
            dailyRecord.clearTime = new DateTime(0).Add(data.soloData.myDaily.clear_time);
            // The daily entry takes its icon and name from UserDataController rather than the
            // response, and its rank from expected_order.
            dailyRecord.iconId = Singleton<UserDataController>.Instance.IconId;
            dailyRecord.name = Singleton<UserDataController>.Instance.UserName;
            dailyRecord.rank = data.soloData.myDaily.expected_order;
            dailyRecord.isRankIn = (data.soloData.myDaily.isRankIn == 1);
        }

        DailyRecord.Set(dailyRecord);
    }

    private void openProfile(BaseRankingView.BaseData user)
    {
        SoloRankingUserView.Data target = user as SoloRankingUserView.Data;
        // Rows of another data type, and user ids of zero or below, open no profile.
        if (target == null) { return; }
        if (target.userId <= 0) { return; }

        Singleton<GameChatManager>.Instance.ctrlUserDetail.GetMyUserDetail(target.userId, PROFIEL_TYPE.NORMAL, string.Empty);
    }

    /// <summary>慣性移動停止</summary>
    public void InitScrollVelocity()
    {
        if (scrollRect != null)
        {
            scrollRect.velocity = Vector2.zero;
        }
    }
}
