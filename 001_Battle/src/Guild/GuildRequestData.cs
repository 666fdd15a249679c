/*
 * Parses one guild request record from JSON. The id, type, value and status fields go through
 * ToString and Convert, so numeric strings are accepted. The related guild and member objects are
 * always created and are filled only when their keys exist.
 */
namespace Guild
{
    using System;
    using LitJson;


    public class GuildRequestData
    {

        public long id { get; private set; } // 申請ID
        public long user_id { get; private set; } // ユーザーID
        public long guild_id { get; private set; } // ギルドID
        public int type { get; private set; } // 申請タイプ（GuildConst.REQUEST_TYPE）
        public string value { get; private set; } // 申請内容
        public int status { get; private set; } // 申請ステータス（GuildConst.REQUEST_STATUS）
        /// <summary>ギルドデータ</summary>
        public GuildData guild_data { get; private set; }
        /// <summary>メンバー情報 </summary>
        public GuildMemberData user_data { get; private set; }

        //-------------------------------------------------------------------------
        // Guild
        //-------------------------------------------------------------------------

        /// <summary>
        /// 関連ギルド情報作成
        /// </summary>
        /// <param name="json">Json.</param>
        public void Set( JsonData json )
        {
            id = Convert.ToInt64( json["id"].ToString() );
            user_id = Convert.ToInt64( json["user_id"].ToString() );
            guild_id = Convert.ToInt64( json["guild_id"].ToString() );
            type = Convert.ToInt32( json["type"].ToString() );
            value = json["value"].ToString();
            status = Convert.ToInt32( json["status"].ToString() );

            // guild_data and user_data are never null after Set; when the key is absent they stay
            // freshly constructed with default contents.
            guild_data = new GuildData();
            if( json.KeyExists( "guild_data" ) ) {
                guild_data.Set( json["guild_data"] );
            }
            user_data = new GuildMemberData();
            if( json.KeyExists( "user_data" ) ) {
                user_data.Set( json["user_data"] );
            }
        }
    }
}
