/*
 * Describes one guild quest room, built either from a Photon RoomInfo or from server JSON. RoomSet
 * reads quest and leader values from the room's custom properties, using key strings produced by
 * LobbyString. It zeroes the ids that rooms do not carry and keeps the RoomInfo itself. Set copies
 * only the keys present in the JSON. It then resets the lobby-only fields to fixed defaults: one
 * player, in battle, no RoomInfo. Fields that Set skips keep whatever value they held before.
 */
namespace Guild
{
    using System;
    using LitJson;
    using Photon;

    public class GuildQuestRoomData
    {
        /// <summary> 主催者ID </summary>
	    public long user_id { get; private set; }
        /// <summary> ユニットID </summary>
        public long unit_id { get; private set; }
        /// <summary> スキンID </summary>
        public int skin_id { get; private set; }
        /// <summary> 覚醒レベル </summary>
        public int awake { get; private set; }
        /// <summary> 急襲のタイプ </summary>
        public GameDataManager.QuestType questType { get; private set; }
        /// <summary> 急襲のタイプ </summary>
        public GameDataManager.EventType eventType { get; private set; }
        /// <summary> 急襲のID </summary>
        public int quest_id { get; private set; }
        /// <summary> 急襲の 難易度ID</summary>
        public int difficulty_id { get; private set; }
        /// <summary> 急襲の宴 難易度ID</summary>
        public int questDifficulty_id { get; private set; }
        /// <summary> VSエリアID</summary>
        public int zone_id { get; private set; }
        /// <summary> 登山ID</summary>
        public int story_id { get; private set; }
        /// <summary> 発掘ID</summary>
        public int facility_id { get; private set; }
        /// <summary> ボス戦 難易度ID</summary>
        public int boss_difficulty_id { get; private set; }
        /// <summary> ソロプレイかどうか </summary>
        public bool solo { get; private set; }
        /// <summary> ロビーのKey </summary>
	    public string room_key { get; private set; }
        /// <summary> PT数 </summary>
        public int room_player_num { get; private set; }
        /// <summary> パスワード </summary>
	    public string password { get; private set; }
        /// <summary> ランク制限スイッチ </summary>
        public bool limit_rank_switch { get; private set; }
        /// <summary> ランク制限</summary>
        public int limit_rank { get; private set; }
        /// <summary> 主催者のアイコンID </summary>
	    public string user_icon { get; private set; }
        /// <summary> ロビーのコメント </summary>
	    public string room_name { get; private set; }
        /// <summary> 主催者の名前 </summary>
	    public string master_name { get; private set; }
        /// <summary> 募集の開始日 </summary>
        public long room_create_time { get; private set; }
        /// <summary> 募集者の役職ID ' 0 ' '1' </summary>
        public string jods { get; private set; }
        /// <summary> 募集者のユーザーIDリスト カンマ区切 </summary>
        public string user_ids { get; private set; }
        /// <summary> 自分がGuildQuestWindowのリストで見た時 </summary>
        public bool IsJoin { get; private set; }
        /// <summary> 戦闘中のロビーか </summary>
        public bool IsBattle { get; private set; }
        /// <summary> RoomInfo </summary>
        public RoomInfo roomInfo { get; private set; }



        /// <summary>
        /// The join argument is stored unchanged as IsJoin; the rest comes from the room and its
        /// custom properties.
        /// </summary>
        public void RoomSet( RoomInfo room, bool join )
        {
            //-------------------------------------------------------------------------
            // Photon
            //-------------------------------------------------------------------------

            ExitGames.Client.Photon.Hashtable pro = room.customProperties;

            // LobbyString turns each ROOM_PROPATY value into the hashtable key string used to look
            // up the property.
            LobbyString cs = new LobbyString();

            //-------------------------------------------------------------------------
            // さらにそこからデータを切り分け
            //-------------------------------------------------------------------------

            user_id = Convert.ToInt64( pro[cs.GetRoomPropaty( LobbyString.ROOM_PROPATY.USER_IDS )].ToString().Split( ',' )[ 0 ] );
            unit_id = Convert.ToInt64( pro[cs.GetRoomPropaty( LobbyString.ROOM_PROPATY.LEADER_UNIT )].ToString() );
            skin_id = Convert.ToInt32( pro[cs.GetRoomPropaty( LobbyString.ROOM_PROPATY.LEADER_UNIT_SKIN_ID )].ToString() );
            awake = Convert.ToInt32( pro[cs.GetRoomPropaty( LobbyString.ROOM_PROPATY.LEADER_UNIT_AWAKENING )].ToString() );
            // QUEST_TYPE and EVENT_TYPE are unboxed straight to int, so the property must hold a
            // boxed int; a long or string there throws InvalidCastException.
            questType = ( GameDataManager.QuestType )( int )pro[cs.GetRoomPropaty( LobbyString.ROOM_PROPATY.QUEST_TYPE )];
            eventType = ( GameDataManager.EventType )( int )pro[cs.GetRoomPropaty( LobbyString.ROOM_PROPATY.EVENT_TYPE )];
            quest_id = Convert.ToInt32( pro[cs.GetRoomPropaty( LobbyString.ROOM_PROPATY.QUEST_ID )].ToString() );
            difficulty_id = Convert.ToInt32( pro[cs.GetRoomPropaty( LobbyString.ROOM_PROPATY.DIFFICULTY_ID )].ToString() );
            // Room properties carry none of these ids, so they are reset to 0 and solo to false;
            // this stops values from an earlier Set call on the same object from lingering.
            questDifficulty_id = 0;
            zone_id = 0;
            story_id = 0;
            facility_id = 0;
            boss_difficulty_id = 0;
            solo = false;
            // The key is the Photon room name, and the player count is read live from the room
            // rather than from properties.
            room_key = room.name;
            room_player_num = room.playerCount;
            password = pro[cs.GetRoomPropaty( LobbyString.ROOM_PROPATY.PASSWORD )].ToString();
            // LIMIT_RANK_SWITCH is cast directly to bool, so it must be stored as a boxed bool.
            limit_rank_switch = ( bool )pro[cs.GetRoomPropaty( LobbyString.ROOM_PROPATY.LIMIT_RANK_SWITCH )];
            limit_rank = Convert.ToInt32( pro[cs.GetRoomPropaty( LobbyString.ROOM_PROPATY.LIMIT_RANK )].ToString() );
            user_icon = pro[cs.GetRoomPropaty( LobbyString.ROOM_PROPATY.USER_ICON_ID )].ToString();
            room_name = pro[cs.GetRoomPropaty( LobbyString.ROOM_PROPATY.ROOM_NAME )].ToString();
            master_name = pro[cs.GetRoomPropaty( LobbyString.ROOM_PROPATY.USER_NAME )].ToString();
            // CREATE_TIME goes to Convert.ToInt64 without ToString, so any convertible numeric
            // type works here.
            room_create_time = Convert.ToInt64( pro[ cs.GetRoomPropaty( LobbyString.ROOM_PROPATY.CREATE_TIME ) ] );
            jods = pro[ cs.GetRoomPropaty( LobbyString.ROOM_PROPATY.JOBS ) ].ToString();
            // The full comma-separated list is kept, while user_id above holds only its first
            // entry.
            user_ids = pro[ cs.GetRoomPropaty( LobbyString.ROOM_PROPATY.USER_IDS ) ].ToString();
            IsJoin = join;
            // Any nonzero STATUS marks the room as in battle: 0 gives false, 2 gives true.
            IsBattle = ( int )pro[ cs.GetRoomPropaty( LobbyString.ROOM_PROPATY.STATUS ) ] != 0 ? true : false;
            roomInfo = room;
        }

        /// <summary>
        /// Each field is overwritten only when its key exists. Values pass through ToString and
        /// Convert, so both JSON numbers and numeric strings are accepted.
        /// </summary>
        public void Set( JsonData jsonData )
        {
            if( jsonData.KeyExists( "user_id" ) ) {
                user_id = Convert.ToInt64( jsonData["user_id"].ToString() ); ;
            }
            if( jsonData.KeyExists( "unit_id" ) ) {
                unit_id = Convert.ToInt64( jsonData["unit_id"].ToString() ); ;
            }
            if( jsonData.KeyExists( "skin_id" ) ) {
                skin_id = Convert.ToInt32( jsonData["skin_id"].ToString() );
            }
            if( jsonData.KeyExists( "awake" ) ) {
                awake = Convert.ToInt32( jsonData["awake"].ToString() );
            }
            if( jsonData.KeyExists( "quest_type" ) ) {
                questType = ( GameDataManager.QuestType )Convert.ToInt32( jsonData["quest_type"].ToString() );
            }
            if( jsonData.KeyExists( "event_type" ) ) {
                eventType = ( GameDataManager.EventType )Convert.ToInt32( jsonData["event_type"].ToString() );
            }
            if( jsonData.KeyExists( "quest_id" ) ) {
                quest_id = Convert.ToInt32( jsonData["quest_id"].ToString() );
            }
            if( jsonData.KeyExists( "difficulty_id" ) ) {
                difficulty_id = Convert.ToInt32( jsonData["difficulty_id"].ToString() );
            }
            if( jsonData.KeyExists( "quest_difficulty_id" ) ) {
                questDifficulty_id = Convert.ToInt32( jsonData["quest_difficulty_id"].ToString() );
            }
            if( jsonData.KeyExists( "zone_id" ) ) {
                zone_id = Convert.ToInt32( jsonData["zone_id"].ToString() );
            }
            if( jsonData.KeyExists( "story_id" ) ) {
                story_id = Convert.ToInt32( jsonData["story_id"].ToString() );
            }
            if( jsonData.KeyExists( "facility_id" ) ) {
                facility_id = Convert.ToInt32( jsonData["facility_id"].ToString() );
            }
            if( jsonData.KeyExists( "boss_difficulty_id" ) ) {
                boss_difficulty_id = Convert.ToInt32( jsonData["boss_difficulty_id"].ToString() );
            }
            if( jsonData.KeyExists( "solo" ) ) {
                // solo is true only for the value 1; 0, 2 or any other number gives false.
                solo = Convert.ToInt32( jsonData["solo"].ToString() ) == 1 ? true : false;
            }
            if( jsonData.KeyExists( "room_key" ) ) {
                room_key = jsonData["room_key"].ToString();
            }
            if( jsonData.KeyExists( "room_name" ) ) {
                room_name = jsonData["room_name"].ToString();
            }
            // These defaults are applied whether or not the JSON has matching keys. JSON-built
            // rooms therefore always report one player, IsBattle true and a null roomInfo, so
            // callers must null-check roomInfo.
            room_player_num = 1;
            password = string.Empty;
            limit_rank_switch = false;
            limit_rank = 0;
            user_icon = string.Empty;
            master_name = string.Empty;
            room_create_time = 0;
            jods = string.Empty;
            user_ids = string.Empty;
            IsJoin = false;
            IsBattle = true;
            roomInfo = null;
        }
    }
}
