/*
 * Parses the paid-user bonus state from server JSON. Keys that are absent keep their previous
 * values. isVip is decided once, at parse time, by comparing the current Unix time with
 * bonusEndTime.
 */
using UnityEngine;
using System;

public class UserVipData : BaseGameData
{
	// 有料ユーザーか
	public bool isVip { get; private set; }
	// 使用ラッキーボックスID
	public int luckyBoxId { get; private set; }
	// 1日ログインボーナス済みフラグ
	public bool todaysBonusReceived { get; private set; }
	// ボーナスのインデックス
	public int bonusIndex { get; private set; }
	// ログインボーナスが何日めか
	public int dayIndex { get; private set; }
	// 購入日
	public DateTime startDate { get; private set; }
	// 継続期間(日数)
	public int continuePeriod { get; private set; }
	// 1日が終わるタイムスタンプ
	public long dayEndTime { get; private set; }
	// 継続期間が終わるタイムスタンプ
	public long continueEndTime { get; private set; }
	// ボーナス期間が終わるタイムスタンプ
	public long bonusEndTime { get; private set; }
	// 現在のコース名
	public string bonusName { get; private set; }

	public void Set( LitJson.JsonData json )
	{
		if (json.Count > 0 && json.IsObject == true)
		{
			if( json.KeyExists("lucky_box_id"))
				this.luckyBoxId = Convert.ToInt32(json["lucky_box_id"].ToString());
			
			if (json.KeyExists("bonus_receive"))
				this.todaysBonusReceived = json["bonus_receive"].ToString() == "0" ? false : true;

			if (json.KeyExists("bonus_index"))
				this.bonusIndex = Convert.ToInt32(json["bonus_index"].ToString());

			if (json.KeyExists("day_index"))
				this.dayIndex = Convert.ToInt32(json["day_index"].ToString());

			if (json.KeyExists("start_date"))
				this.startDate = Convert.ToDateTime(json["start_date"].ToString());
			
			if (json.KeyExists("continue_period"))
				this.continuePeriod = Convert.ToInt32(json["continue_period"].ToString());
			
			if (json.KeyExists("day_end_time"))
				this.dayEndTime = Convert.ToInt64(json["day_end_time"].ToString());
			
			if (json.KeyExists("continue_end_time"))
				this.continueEndTime = json["continue_end_time"].ToString() == "False" ? 0 : Convert.ToInt64(json["continue_end_time"].ToString());
			
			if (json.KeyExists("bonus_end_time"))
				this.bonusEndTime = Convert.ToInt64(json["bonus_end_time"].ToString());
			
			if (json.KeyExists("course_name"))
				this.bonusName = json["course_name"].ToString();

			if (Singleton<GameDataManager>.Instance.GetCurrentUnixTime() < this.bonusEndTime)
				this.isVip = true;
			else
				this.isVip = false;
		}
		else
		{
			// An empty or non-object payload resets these fields only; the end timestamps and
			// bonusName keep their earlier values.
			this.isVip = false;
			this.luckyBoxId = 0;
			this.todaysBonusReceived = false;
			this.bonusIndex = 0;
			this.dayIndex = 0;
			this.startDate = new DateTime();
			this.continuePeriod = 0;
		}
	}
}
