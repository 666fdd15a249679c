/*
 * Parses a server response into four data classes. TicketResponseData owns one BonusTicketData,
 * one TreasureBattleData and a list of BoxInfoData, and each is filled by its own Set from a
 * sub-object. Set reads everything. UpdateData refreshes only the two counts, the gold flag and
 * the box list, leaving the message, comment, schedule, bonus and treasure fields as they were. If
 * UpdateData runs before any Set, those other fields stay null or 0.
 */
namespace Guild
{
    using LitJson;
    using System.Collections.Generic;

    public class TicketResponseData
    {
        /// <summary> メッセージ </summary>
        public string message { get; private set; }
        /// <summary> 達成時メッセージ </summary>
        public string comment { get; private set; }
        /// <summary> 現在討伐中のアイテム </summary>
        public int schedule_id { get; private set; }
        /// <summary> ボーナス券フラグ </summary>
        public int bonus_flag { get; private set; }
        /// <summary> ボーナス券情報 </summary>
        public BonusTicketData bonus_ticket { get; private set; }
        /// <summary> 残り討伐回数 </summary>
        public int remaining_count { get; private set; }
        /// <summary> 今日戦える最大回数 </summary>
        public int max_remaining_count { get; private set; }
        /// <summary> 武勲お宝情報 </summary>
        public TreasureBattleData treasure_battle { get; private set; }
        /// <summary> お宝箱情報 </summary>
        public List<BoxInfoData> box_infos { get; private set; }
        /// <summary>
        /// Read in both Set and UpdateData, so it stays current after either call.
        /// </summary>
        public int gold_remaining_flag { get; private set; }


        public void Set( JsonData json )
        {
            message = json["message"].ToString();
            comment = json["comment"].ToString();
            schedule_id = json["schedule_id"].ToInt32();
            bonus_flag = json["bonus_flag"].ToInt32();
            // bonus_ticket is always created; it is filled only when the JSON value is an object,
            // otherwise both asset ids stay 0.
            bonus_ticket = new BonusTicketData();
            if( json["bonus_ticket"].IsObject ) {
                bonus_ticket.Set( json["bonus_ticket"] );
            }
            remaining_count = json["remaining_count"].ToInt32();
            max_remaining_count = json["max_remaining_count"].ToInt32();
            gold_remaining_flag = json["gold_remaining_flag"].ToInt32();
            treasure_battle = new TreasureBattleData();
            // Unlike the bonus ticket, treasure_battle is parsed with no type check, so the
            // response must hold an object with all seven keys TreasureBattleData reads.
            treasure_battle.Set( json["treasure_battle"] );
            box_infos = new List<BoxInfoData>();
            // Each element of box_info becomes a new BoxInfoData in server order; the loop relies
            // on box_info reporting a Count, as an array does.
            for( int i = 0; i < json["box_info"].Count; ++i ) {
                BoxInfoData box_info_data = new BoxInfoData();
                box_info_data.Set( json["box_info"][i] );
                box_infos.Add( box_info_data );
            }
        }

        public void UpdateData( JsonData json )
        {
            remaining_count = json["remaining_count"].ToInt32();
            max_remaining_count = json["max_remaining_count"].ToInt32();
            gold_remaining_flag = json["gold_remaining_flag"].ToInt32();
            // The list is created on demand when UpdateData runs before Set, then cleared and
            // refilled. Reusing the same instance means outside references to box_infos see the
            // new boxes, and no old entries remain.
            if( box_infos == null ) {
                box_infos = new List<BoxInfoData>();
            }
            box_infos.Clear();
            for( int i = 0; i < json["box_info"].Count; ++i ) {
                BoxInfoData box_info_data = new BoxInfoData();
                box_info_data.Set( json["box_info"][i] );
                box_infos.Add( box_info_data );
            }
        }
    }

    /// <summary>
    /// 武勲ボーナス済券情報
    /// </summary>
	public class BonusTicketData
    {
        /// <summary> 報酬アイテム（武勲ボーナス券） </summary>
        public int asset_type_id { get; private set; }
        public int asset_id { get; private set; }

        /// <summary>
        /// Both ids are read with no key check, so the object passed in must contain both keys.
        /// </summary>
        public void Set( JsonData json )
        {
            asset_type_id = json["asset_type_id"].ToInt32();
            asset_id = json["asset_id"].ToInt32();
        }
    }

    ///<summary>
    /// 武勲お宝情報
    /// </summary>
	public class TreasureBattleData
    {
        /// <summary> お宝箱アイテム </summary>
        public int item_id { get; private set; }
        /// <summary> ランダムクエスト用スクリプトURL </summary>
        public string url { get; private set; }
        /// <summary> お宝箱対象敵01 </summary>
        public int enemy01_id { get; private set; }
        /// <summary> お宝箱対象敵02 </summary>
        public int enemy02_id { get; private set; }
        /// <summary> お宝箱対象敵03 </summary>
        public int enemy03_id { get; private set; }
        /// <summary> お宝箱対象敵04 </summary>
        public int enemy04_id { get; private set; }
        /// <summary> お宝箱対象敵05 </summary>
        public int enemy05_id { get; private set; }

        /// <summary>
        /// The treasure item, a URL string and five separate enemy ids are read; every key must be
        /// present.
        /// </summary>
        public void Set( JsonData json )
        {
            item_id = json["item_id"].ToInt32();
            url = json["url"].ToString();
            enemy01_id = json["enemy01_id"].ToInt32();
            enemy02_id = json["enemy02_id"].ToInt32();
            enemy03_id = json["enemy03_id"].ToInt32();
            enemy04_id = json["enemy04_id"].ToInt32();
            enemy05_id = json["enemy05_id"].ToInt32();
        }
    }

    /// <summary>
    /// ボックス情報
    /// </summary>
	public class BoxInfoData
    {
        /// <summary> 配列INDEX </summary>
        public int index { get; private set; }
        /// <summary> お宝ランク </summary>
        public int box_grade { get; private set; }
        /// <summary> 報酬アイテムタイプ </summary>
        public int asset_type_id { get; private set; }
        /// <summary> 報酬アイテムID </summary>
        public int asset_id { get; private set; }
        /// <summary> 報酬アイテム個数 </summary>
        public int asset_count { get; private set; }
        /// <summary> 残り回数 </summary>
        public int remaining { get; private set; }
        /// <summary> 欠損回数 </summary>
        public int max_remaining { get; private set; }

        /// <summary>
        /// All seven keys are required; index comes from the JSON rather than from the element's
        /// position in box_info.
        /// </summary>
        public void Set( JsonData json )
        {
            index = json["index"].ToInt32();
            box_grade = json["box_grade"].ToInt32();
            asset_type_id = json["asset_type_id"].ToInt32();
            asset_id = json["asset_id"].ToInt32();
            asset_count = json["asset_count"].ToInt32();
            remaining = json["remaining"].ToInt32();
            max_remaining = json["max_remaining"].ToInt32();
        }
    }
}
