using System;

/// <summary>
/// Unix time in seconds for local times, and the countdown text.
/// </summary>
public class DateTimeUtil
{
	public static long GetUnixTime(DateTime time)
	{
		return new DateTimeOffset(time).ToUnixTimeSeconds();
	}

	public static DateTime ConvertTimeByUnix(int time)
	{
		return DateTimeOffset.FromUnixTimeSeconds(time).LocalDateTime;
	}

	/// <summary>
	/// Calendar days from one date to the other; negative when to is earlier.
	/// </summary>
	public static int DaysBetweenTwoDate(DateTime from, DateTime to)
	{
		return (to.Date - from.Date).Days;
	}

	/// <summary>
	/// Shows the last mode fields of hh:mm:ss (mode 3 gives 01:05:09).
	/// </summary>
	public static string GetTimeString(int seconds, int mode)
	{
		TimeSpan t = TimeSpan.FromSeconds(seconds);
		string s = string.Format("{0:00}:{1:00}:{2:00}", (int)t.TotalHours, t.Minutes, t.Seconds);
		return s.Substring(s.Length - Math.Min(mode, 3) * 3 + 1);
	}

	/// <summary>
	/// Unix time in milliseconds, for comparing times finer than a second.
	/// </summary>
	public static long GetUnixTimeDetail(DateTime time)
	{
		return new DateTimeOffset(time).ToUnixTimeMilliseconds();
	}
}
