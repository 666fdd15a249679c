/*
 * Converts a ranking response held in a LitJson JsonData into plain objects for the solo board and
 * the multiplayer board. SoloRankingData.DeSerialize and MultiRankingData.DeSerialize read the
 * same top-level keys and pass nested objects to the smaller DeSerialize methods. Multiplayer
 * entries are MultiRankingUser records, each of which expands four numbered member slots into
 * MultiJoinUser objects. A missing key leaves its field at the default of 0, null or
 * TimeSpan.Zero. Numbers arrive as text and are parsed with Convert, so a value that does not
 * parse throws a FormatException, and clear times given in seconds are stored as TimeSpan.
 */
using LitJson;
using System;
using System.Collections.Generic;


namespace RankingDatabase
{
    /// <summary>
    /// Result of one solo ranking request, filled only through DeSerialize.
    /// </summary>
    public class SoloRankingData
    {
        /// <summary>URL
        /// 報酬表示用URL
        /// </summary>
        public string rewardUrl;

        //最高順位
        public int rankingMax;

        public EventQuest eventQuest;
        public RecordEmpty recordEmpty;
        public SoloMyRanking myRanking;
        public SoloBestRecord myDaily;
        public List<SoloRankingUser> rankingUsers;

        public SoloRankingData()
        {
            // The list starts empty here, so a response without ranking_sort yields an empty list
            // rather than null.
            rankingUsers = new List<SoloRankingUser>();
        }

        /// <summary>
        /// データを変換する
        /// </summary>
        /// <param name="json"></param>
        /// <returns></returns>
        public static SoloRankingData DeSerialize(JsonData json)
        {
            SoloRankingData soloData = new SoloRankingData();

            //イベントクエスト情報
            if (json.KeyExists("eventMultiQuest"))
            {
                // The solo parser reads the same eventMultiQuest key as the multiplayer parser.
                soloData.eventQuest = EventQuest.DeSerialize(json["eventMultiQuest"]);
            }

            //ランキングの表示文等
            if (json.KeyExists("empty_text"))
            {
                soloData.recordEmpty = RecordEmpty.DeSerialize(json["empty_text"]);
            }

            //自分のランキング
            if (json.KeyExists("user_ranking") && json["user_ranking"] != null)
            {
                //自分の最高記録
                soloData.myRanking = SoloMyRanking.DeSerialize(json["user_ranking"]);
                // user_best_all adds name, icon and clear time on top of the id and rank taken
                // from user_ranking. It is read only inside this branch, so it is ignored when
                // user_ranking is absent or null.
                if (json.KeyExists("user_best_all"))
                {
                    if (json["user_best_all"].KeyExists("clear_time"))
                    {
                        // The value is parsed from its text form as seconds; for example "83.5"
                        // becomes a TimeSpan of 1 minute 23.5 seconds.
                        var clearTimeDouble = Convert.ToDouble(json["user_best_all"]["clear_time"].ToString());
                        soloData.myRanking.clear_time = TimeSpan.FromSeconds(clearTimeDouble);
                    }
                    if (json["user_best_all"].KeyExists("user_name"))
                    {
                        soloData.myRanking.user_name = json["user_best_all"]["user_name"].ToString();
                    }
                    if (json["user_best_all"].KeyExists("user_icon"))
                    {
                        soloData.myRanking.user_icon = Convert.ToInt32(json["user_best_all"]["user_icon"].ToString());
                    }
                }

                if (json.KeyExists("user_ranking_flag"))
                {
                    // The flag is stored as an int, and RankingListController enables its
                    // jump-to-my-rank button only when it is non-zero.
                    soloData.myRanking.isRankIn = Convert.ToInt32(json["user_ranking_flag"].ToString());
                }
            }

            //自分のデイリー記録
            if (json.KeyExists("user_best") && !json["user_best"].IsString)
            {
                // A string value under user_best counts as no daily record, which leaves myDaily
                // null.
                soloData.myDaily = new SoloBestRecord();
                // expected_order is optional; without it the field stays at its default.
                if (json.KeyExists("expected_order"))
                {
                    soloData.myDaily.expected_order = Convert.ToInt32(json["expected_order"].ToString());
                }
                // The daily clear time comes from inside user_best, while the expected order and
                // its flag come from top-level keys.
                var clearTimeDouble = Convert.ToDouble(json["user_best"]["clear_time"].ToString());
                soloData.myDaily.clear_time = TimeSpan.FromSeconds(clearTimeDouble);

                if (json.KeyExists("expected_order_flag"))
                {
                    soloData.myDaily.isRankIn = Convert.ToInt32(json["expected_order_flag"].ToString());
                }
            }

            //ランキング一覧
            if (json.KeyExists("ranking_sort") && json["ranking_sort"] != null)
            {
                // Entries are appended in array order, so list position follows the order the
                // server sent.
                for (var i = 0; i < json["ranking_sort"].Count; i++)
                {
                    var ranking = SoloRankingUser.DeSerialize(json["ranking_sort"][i]);
                    soloData.rankingUsers.Add(ranking);
                }
            }

            //報酬表示用URL
            if (json.KeyExists("url"))
            {
                // This is the URL the reward web view opens after this category has been shown.
                soloData.rewardUrl = json["url"].ToString();
            }

            //最高順位
            if (json.KeyExists("ranking_max"))
            {
                // rankingMax is handed to the rank-range picker when that picker is opened.
                soloData.rankingMax = Convert.ToInt32(json["ranking_max"].ToString());
            }

            return soloData;
        }
    }

    /// <summary>
    /// イベントクエスト情報
    /// </summary>
    public class EventQuest
    {
        public int quest_id;
        public string event_name;
        public string level;

        /// <summary>
        /// Each field is set only when its key exists; level is kept as text and is not parsed.
        /// </summary>
        public static EventQuest DeSerialize(JsonData json)
        {
            var eventQuest = new EventQuest();

            if (json.KeyExists("quest_id"))
            {
                eventQuest.quest_id = Convert.ToInt32(json["quest_id"].ToString());
            }
            if (json.KeyExists("event_name"))
            {
                eventQuest.event_name = json["event_name"].ToString();
            }
            if (json.KeyExists("level"))
            {
                eventQuest.level = json["level"].ToString();
            }

            return eventQuest;
        }
    }

    //ランキングの表示文言
    public class RecordEmpty
    {
        //タイトル
        public string title_text;
        //アップデート
        public string update_text;

        /// <summary>
        /// title_text becomes the board title in RankingListController. A response without
        /// empty_text leaves recordEmpty null.
        /// </summary>
        public static RecordEmpty DeSerialize(JsonData json)
        {
            var recordEmpty = new RecordEmpty();
            if (json.KeyExists("title_text"))
            {
                recordEmpty.title_text = json["title_text"].ToString();
            }
            if (json.KeyExists("update_text"))
            {
                recordEmpty.update_text = json["update_text"].ToString();
            }

            return recordEmpty;
        }
    }

    //自分のランキング
    public class SoloMyRanking
    {
        public int id;
        public int user_id;
        public string user_name;
        public int user_icon;
        public int ranking;
        public TimeSpan clear_time;

        public int isRankIn;

        /// <summary>
        /// Only id, user_id and ranking come from user_ranking; the caller fills name, icon, clear
        /// time and isRankIn from other keys.
        /// </summary>
        public static SoloMyRanking DeSerialize(JsonData json)
        {
            var myRanking = new SoloMyRanking();
            if (json.KeyExists("id"))
            {
                myRanking.id = Convert.ToInt32(json["id"].ToString());
            }
            if (json.KeyExists("user_id"))
            {
                myRanking.user_id = Convert.ToInt32(json["user_id"].ToString());
            }
            if (json.KeyExists("ranking"))
            {
                myRanking.ranking = Convert.ToInt32(json["ranking"].ToString());
            }

            return myRanking;
        }
    }


    /// <summary>
    /// Daily best that SoloRankingData.DeSerialize builds field by field; it has no parser of its
    /// own.
    /// </summary>
    public class SoloBestRecord
    {
        public TimeSpan clear_time;
        public int expected_order;
        public int isRankIn;
    }

    public class SoloRankingUser
    {
        public int user_id;
        public int user_icon;
        public string user_name;
        /// <summary>
        /// クリアタイム
        /// </summary>
        public TimeSpan clear_time;

        /// <summary>
        /// Each ranking_sort element is read on its own; a missing clear_time leaves TimeSpan.Zero.
        /// </summary>
        public static SoloRankingUser DeSerialize(JsonData json)
        {
            var soloRankingUser = new SoloRankingUser();

            if (json.KeyExists("user_id"))
            {
                soloRankingUser.user_id = Convert.ToInt32(json["user_id"].ToString());
            }
            if (json.KeyExists("user_icon"))
            {
                soloRankingUser.user_icon = Convert.ToInt32(json["user_icon"].ToString());
            }
            if (json.KeyExists("user_name"))
            {
                soloRankingUser.user_name = json["user_name"].ToString();
            }
            if (json.KeyExists("clear_time"))
            {
                var clearTimeDouble = Convert.ToDouble(json["clear_time"].ToString());
                soloRankingUser.clear_time = TimeSpan.FromSeconds(clearTimeDouble);
            }

            return soloRankingUser;
        }
    }



    //マルチランキングデータ
    public class MultiRankingData
    {
        /// <summary>
        /// 報酬表示用URL
        /// </summary>
        public string rewardUrl;
        /// <summary>ランキングの最高順位
        /// </summary>
        public int rankingMax;

        public EventQuest eventQuest;
        public RecordEmpty recordEmpty;
        public MultiMyRanking myRanking;
        public MultiBestRecord myDaily;

        public List<MultiRankingUser> rankingUsers;

        public MultiRankingData()
        {
            rankingUsers = new List<MultiRankingUser>();
        }

        /// <summary>
        /// マルチランキングデータを変換する
        /// </summary>
        /// <param name="json"></param>
        /// <returns></returns>
        public static MultiRankingData DeSerialize(JsonData json)
        {
            // Uses the same key layout as the solo parser, but the personal record and the daily
            // record are full room records parsed by MultiRankingUser.DeSerialize.
            var multiData = new MultiRankingData();

            //ランキングの表示文等
            if (json.KeyExists("empty_text"))
            {
                multiData.recordEmpty = RecordEmpty.DeSerialize(json["empty_text"]);
            }

            //イベントクエスト情報
            if (json.KeyExists("eventMultiQuest"))
            {
                multiData.eventQuest = EventQuest.DeSerialize(json["eventMultiQuest"]);
            }

            //自分のランキング
            if (json.KeyExists("user_ranking") && json["user_ranking"] != null)
            {
                //自分の最高記録
                multiData.myRanking = MultiMyRanking.DeSerialize(json["user_ranking"]);

                if (json.KeyExists("user_best_all"))
                {
                    // The best overall room record hangs off myRanking, so it exists only when
                    // user_ranking is present and non-null.
                    multiData.myRanking.record = MultiRankingUser.DeSerialize(json["user_best_all"]);
                }

                if (json.KeyExists("user_ranking_flag"))
                {
                    multiData.myRanking.isRankIn = Convert.ToInt32(json["user_ranking_flag"].ToString());
                }
            }

            //自分のデイリー記録
            if (json.KeyExists("user_best") && !json["user_best"].IsString)
            {
                multiData.myDaily = new MultiBestRecord();
                if (json.KeyExists("expected_order"))
                {
                    multiData.myDaily.expected_order = Convert.ToInt32(json["expected_order"].ToString());
                }
                // user_best is parsed as a complete room record, including its four member slots.
                multiData.myDaily.record = MultiRankingUser.DeSerialize(json["user_best"]);

                if (json.KeyExists("expected_order_flag"))
                {
                    multiData.myDaily.isRankIn = Convert.ToInt32(json["expected_order_flag"].ToString());
                }
            }

            //ランキング一覧
            if (json.KeyExists("ranking_sort") && json["ranking_sort"] != null)
            {
                for (var i = 0; i < json["ranking_sort"].Count; i++)
                {
                    var ranking = MultiRankingUser.DeSerialize(json["ranking_sort"][i]);
                    multiData.rankingUsers.Add(ranking);
                }
            }

            //報酬表示用URL
            if (json.KeyExists("url"))
            {
                multiData.rewardUrl = json["url"].ToString();
            }

            //最高順位
            if (json.KeyExists("ranking_max"))
            {
                multiData.rankingMax = Convert.ToInt32(json["ranking_max"].ToString());
            }

            return multiData;
        }
    }



    //マルチランキングの自分の順位
    public class MultiMyRanking
    {
        public int id;
        public int user_id;
        public int ranking;
        public int isRankIn;

        public MultiRankingUser record;

        /// <summary>
        /// Reads only id, user_id and ranking; MultiRankingData.DeSerialize sets record and
        /// isRankIn afterwards.
        /// </summary>
        public static MultiMyRanking DeSerialize(JsonData json)
        {
            var multiMyRanking = new MultiMyRanking();
            if (json.KeyExists("id"))
            {
                multiMyRanking.id = Convert.ToInt32(json["id"].ToString());
            }
            if (json.KeyExists("user_id"))
            {
                multiMyRanking.user_id = Convert.ToInt32(json["user_id"].ToString());
            }
            if (json.KeyExists("ranking"))
            {
                multiMyRanking.ranking = Convert.ToInt32(json["ranking"].ToString());
            }

            return multiMyRanking;
        }
    }

    //マルチランキングの自分のデイリー記録
    public class MultiBestRecord
    {
        public int expected_order;
        public int isRankIn;
        public MultiRankingUser record;
    }

    /// <summary>マルチランキングのルーム記録
    /// </summary>
    public class MultiRankingUser
    {
        /// <summary>
        /// クエストルーム名
        /// </summary>
        public string room_name;

        //アイコン
        public int user_icon;

        /// <summary>
        /// クリアタイム
        /// </summary>
        public TimeSpan clear_time;

        /// <summary>
        /// DeSerialize adds exactly four entries, one per member slot, even when a slot's keys are
        /// absent.
        /// </summary>
        public List<MultiJoinUser> join_users;

        public MultiRankingUser()
        {
            join_users = new List<MultiJoinUser>();
        }

        /// <summary>
        /// データを変換する
        /// </summary>
        /// <param name="json"></param>
        /// <returns></returns>
        public static MultiRankingUser DeSerialize(JsonData json)
        {
            var multiUser = new MultiRankingUser();

            if (json.KeyExists("room_name"))
            {
                multiUser.room_name = json["room_name"].ToString();
            }

            if (json.KeyExists("user_icon"))
            {
                multiUser.user_icon = Convert.ToInt32(json["user_icon"].ToString());
            }

            if (json.KeyExists("clear_time"))
            {
                var clearTimeDouble = Convert.ToDouble(json["clear_time"].ToString());
                multiUser.clear_time = TimeSpan.FromSeconds(clearTimeDouble);
            }


            // Slots are numbered from 1 with two digits, so i = 0 reads the member01_ keys for
            // user_id, unit_id, user_icon and user_name, and i = 3 reads the member04_ keys.
            for (int i = 0; i < 4; i++)
            {
                var user = new MultiJoinUser();
                string key = string.Format("member{0:D2}_user_id", i + 1);
                if (json.KeyExists(key))
                {
                    user.user_id = Convert.ToInt32(json[key].ToString());
                }

                key = string.Format("member{0:D2}_unit_id", i + 1);
                if (json.KeyExists(key))
                {
                    user.unit_id = Convert.ToInt32(json[key].ToString());
                }

                key = string.Format("member{0:D2}_user_icon", i + 1);
                if (json.KeyExists(key))
                {
                    user.user_icon_id = Convert.ToInt32(json[key].ToString());
                }

                key = string.Format("member{0:D2}_user_name", i + 1);
                if (json.KeyExists(key))
                {
                    user.user_name = json[key].ToString();
                }

                // Slots with no keys are added too; they keep user_id 0 and a null name, which
                // user_type reports as None.
                multiUser.join_users.Add(user);
            }

            return multiUser;
        }
    }

    /// <summary>
    /// 参加ユーザー
    /// </summary>
    public class MultiJoinUser
    {
        public int user_id;
        public int unit_id;
        public int user_icon_id;
        public string user_name;

        /// <summary>
        /// Computed on every read from user_name and user_id. Any other name counts as User, and so
        /// does a null name with a non-zero user_id, because null does not equal string.Empty.
        /// </summary>
        public UserType user_type
        {
            get
            {
                // A null name with user_id 0 is an empty slot and counts as None. An empty name
                // counts as None or NPC: None when user_id is 0, NPC otherwise.
                if (user_name == null && user_id == 0)
                {
                    return UserType.None;
                }
                if (user_name == string.Empty)
                {
                    return user_id == 0 ? UserType.None : UserType.Npc;
                }
                else
                {
                    return UserType.User;
                }
            }
        }
    }

}
