using System;
using System.Globalization;

/// <summary>
/// DateTimeConvertクラス。
/// </summary>
public static class DateTimeConvert
{
	/// <summary>
	/// Unix時間。
	/// </summary>
	private static System.DateTime UNIX_EPOCH = new System.DateTime(1970, 1, 1, 0, 0, 0, System.DateTimeKind.Utc);

	/// <summary>
	/// DatetimeのUnix時間を取得する。
	/// </summary>
	/// <param name="dateTime">Date time.</param>
	public static long ToUnixTime(System.DateTime dateTime)
	{
		// Unspecified-kind values are treated as local time here; Utc values pass unchanged. The
		// cast drops any fractional second.
		dateTime = dateTime.ToUniversalTime();
		return (long)(dateTime - UNIX_EPOCH).TotalSeconds;
	}

	/// <summary>
	/// Unix時間からDatetimeを取得する。
	/// </summary>
	/// <returns>The unix time.</returns>
	/// <param name="unixTime">Unix time.</param>
	public static System.DateTime FromUnixTime(long unixTime)
	{
		//なぜか九時間足らない。
		return UNIX_EPOCH.AddSeconds(unixTime + 9 * 60 * 60/* 9時間*/);
	}

	/// <summary>
	/// 文字列からDateTimeを取得する。
	/// </summary>
	/// <param name="timeStr">Time string.</param>
	public static System.DateTime FromString(this string timeStr)
	{
		// ParseExact throws FormatException unless the text matches this pattern exactly, with
		// two-digit, zero-padded fields and a 24-hour clock.
		string dateTimeFormat = "yyyy-MM-dd HH:mm:ss";

		// 日付にパースする
		var dt = DateTime.ParseExact(timeStr, dateTimeFormat, CultureInfo.InvariantCulture);
		// The result has Unspecified kind, so ToUnixTime reads it as local time.
		return dt;
	}

	/// <summary>
	/// 曜日を漢字で取得する。
	/// </summary>
	/// <param name="date">Date.</param>
	public static string GetDayOfWeekStr(System.DateTime date)
	{
		// Format "d" yields 0 for Sunday through 6 for Saturday, which indexes this string, e.g.
		// Wednesday gives 3, which is 水.
		return "日月火水木金土".Substring(int.Parse(date.DayOfWeek.ToString("d")), 1);
	}
}
