/*
 * Holds one guild board message parsed from JSON, together with the members who answered it. Set
 * reads the scalar fields and then builds three member lists from response_data under the keys
 * "1", "2" and "3". Those keys match the my_response codes for join, pending and not join. Every
 * Set call creates new lists, so a second call replaces earlier data rather than appending to it.
 */
namespace Guild
{
    using System.Collections.Generic;
    using LitJson;


    public class GuildMessageData
    {
        /**
		 * 掲示板メッセージ情報クラス
		 */


        public long id { get; private set; } // メッセージID
        public long user_id { get; private set; } // ユーザーID
        public int role { get; private set; } // 役割
        public string post_user_name { get; private set; }
        public string message { get; private set; } //　メッセージ　
        public string post_time  { get; private set; }// メッセージのポスト時間

        public int my_response { get; private set; } // 自分のレスポンス状態（0：未投稿　1：参加　2：保留　3：不参加）

        /// <summary> メッセージに参加を表明したプレイヤーデータ </summary>
        public List<GuildMemberData> Joins { get; private set; }
        /// <summary> メッセージに保留を表明したプレイヤーデータ </summary>
        public List<GuildMemberData> Pendings { get; private set; }
        /// <summary> メッセージに不参加を表明したプレイヤーデータ </summary>
        public List<GuildMemberData> NotJoins { get; private set; }

        //-------------------------------------------------------------------------
        // Information
        //-------------------------------------------------------------------------

        public void Set(JsonData json)
        {
            id = json["id"].ToInt64();
            user_id = json["user_id"].ToInt64();
            role = json["role"].ToInt32();
            message = json["message"].ToString();
            post_user_name = json["post_user_name"].ToString();
            post_time = json["post_time"].ToString();
            // Read as an int; per the field comment, 0 means no answer yet and 1 to 3 match the
            // response_data keys below.
            my_response = json["my_response"].ToInt32();

            // The list is created before the IsArray check, so when the entry is not an array the
            // property holds an empty list instead of null.
            Joins = new List<GuildMemberData>();
            if (json["response_data"]["1"].IsArray)
            {
                // Each array element becomes its own GuildMemberData through its Set, keeping
                // server order.
                for (int i = 0; i < json["response_data"]["1"].Count; ++i)
                {
                    GuildMemberData data = new GuildMemberData();
                    data.Set(json["response_data"]["1"][i]);
                    Joins.Add(data);
                }
            }

            Pendings = new List<GuildMemberData>();
            if (json["response_data"]["2"].IsArray)
            {
                for (int i = 0; i < json["response_data"]["2"].Count; ++i)
                {
                    GuildMemberData data = new GuildMemberData();
                    data.Set(json["response_data"]["2"][i]);
                    Pendings.Add(data);
                }
            }

            // Key "3" fills the not-join list, matching my_response value 3.
            NotJoins = new List<GuildMemberData>();
            if (json["response_data"]["3"].IsArray)
            {
                for (int i = 0; i < json["response_data"]["3"].Count; ++i)
                {
                    GuildMemberData data = new GuildMemberData();
                    data.Set(json["response_data"]["3"][i]);
                    NotJoins.Add(data);
                }
            }
        }
    }
}
