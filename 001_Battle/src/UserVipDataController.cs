/*
 * Wraps the parsed paid-user data and answers status questions by comparing the current Unix time
 * with its timestamps. SetData must run before the other methods, since they read Data without a
 * null check.
 */
using UnityEngine;

public class UserVipDataController : SuperDataController 
{
	public UserVipData Data{ get; private set; }
	/// <summary>
	/// Bonus index cap; at or above it the paid bonus counts as finished.
	/// </summary>
	int MAX_BONUS_INDEX = 25;

	public override void SetData(LitJson.JsonData json)
	{
		if( json == null )
		{
			return;
		}

		// Each call builds a new data object, so fields absent from this payload do not carry
		// over; null input keeps the old object.
		this.Data = null;
		this.Data = new UserVipData();

		lock( this.Data )
		{
			this.Data.Set(json);
		}
	}

	/// <summary>
	/// Rechecks time because isVip was only fixed when the data was parsed. It is also false when
	/// the bonus ends with today and today's bonus has been taken, or when the index has reached
	/// the cap.
	/// </summary>
	public bool IsVip()
	{
		if (this.Data.isVip)
		{
			if (Singleton<GameDataManager>.Instance.GetCurrentUnixTime() > this.Data.bonusEndTime)
				return false;
			if (this.Data.bonusEndTime == this.Data.dayEndTime && this.Data.todaysBonusReceived == true)
				return false;
			if (this.Data.bonusIndex >= MAX_BONUS_INDEX)
				return false;		
			return true;
		}
		return false;
	}

	public bool IsUpdatable()
	{
		// Only applies while the user is not currently treated as paid and a continuation end time
		// is set and still in the future.
		if (this.IsVip() == false && this.Data.continueEndTime != 0 && this.Data.continueEndTime > Singleton<GameDataManager>.Instance.GetCurrentUnixTime())
		{
			if (this.Data.bonusIndex >= MAX_BONUS_INDEX && this.Data.continueEndTime > Singleton<GameDataManager>.Instance.GetCurrentUnixTime())
				return true;
			if (this.Data.bonusIndex < MAX_BONUS_INDEX && this.Data.bonusEndTime < Singleton<GameDataManager>.Instance.GetCurrentUnixTime() && Singleton<GameDataManager>.Instance.GetCurrentUnixTime() < this.Data.continueEndTime)				
				return true;
			if (this.Data.bonusIndex < MAX_BONUS_INDEX && this.Data.bonusEndTime == this.Data.dayEndTime && this.Data.todaysBonusReceived == true)
				return true;
		}
		return false;
	}

	public int GetRemainUpdatableDays()
	{
		int days = 0;
		if (this.IsUpdatable())
		{
			var now = Singleton<GameDataManager>.Instance.GetCurrentUnixTime();
			if (now < this.Data.continueEndTime)
			{
				// Whole days remaining, truncated, e.g. 200000 seconds gives 2.
				days = (int)(this.Data.continueEndTime - now) / 60 / 60 / 24;
			}
		}
		return days;
	}

	public string GetRemainUpdatableTime()
	{
		int tc = 0;
		if (this.IsUpdatable())
		{
			var now = Singleton<GameDataManager>.Instance.GetCurrentUnixTime();
			if (now < this.Data.continueEndTime)
			{
				// Reports the largest unit with a positive count, e.g. 200000 s gives "2日", 5000 s
				// "1時間", 90 s "1分", 30 s "30秒"; when not updatable the result is "0日".
				tc = (int)(this.Data.continueEndTime - now) / 60 / 60 / 24;
				if (tc > 0)
					return tc + "日";
				
				tc = (int)(this.Data.continueEndTime - now) / 60 / 60;
				if (tc > 0)
					return tc + "時間";
				
				tc = (int)(this.Data.continueEndTime - now) / 60;
				if (tc > 0)
					return tc + "分";
				
				tc = (int)(this.Data.continueEndTime - now);
				return tc + "秒";
			}
		}
		return tc + "日";
	}

	public bool IsTodayRecieved()
	{
		// The received flag only counts until the current day's end timestamp.
		if (this.Data.todaysBonusReceived && Singleton<GameDataManager>.Instance.GetCurrentUnixTime() < this.Data.dayEndTime)
		{
			return true;
		}
		return false;
	}
}
