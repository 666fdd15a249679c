/*
 * Parses one mission-reward record into models whose properties are settable only internally;
 * BattleResultDataController creates one per array element. Only the three asset fields are read,
 * each converted from its text form, so drop_type stays 0.
 */
using LitJson;
using System;

namespace Battle{
    /// <summary>ミッション報酬情報</summary>
    public class MissionReward
	{
        /// <summary>報酬タイプ</summary>
		public int drop_type { get; private set; }
        /// <summary>アイテムタイプID</summary>
        public int asset_type_id { get; private set; }
        /// <summary>アイテムID</summary>
        public int asset_id { get; private set; }
        /// <summary>数量</summary>
        public int asset_count { get; private set; }


        /// <summary>ミッション報酬設定</summary>
        /// <param name="json">サーバレスポンス</param>
        public void Set(JsonData json)
		{
			asset_type_id = Convert.ToInt32(json["asset_type_id"].ToString());
			asset_id = Convert.ToInt32(json["asset_id"].ToString());
			asset_count = Convert.ToInt32(json["asset_count"].ToString());
		}
	}
}
