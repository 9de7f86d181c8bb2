using System;

public sealed class TimeWindow
{
	/// <summary>
	/// The window is inclusive at both ends. Example: with alarmTime at 07:00, any time from 06:30 to
	/// 07:00 matches.
	/// </summary>
	public static bool IsWithinWindow(DateTime alarmTime, DateTime current)
	{
		DateTime windowStart = TimeWindow.GetWindowStart(alarmTime);
		DateTime windowEnd = TimeWindow.GetWindowEnd(alarmTime);
		return current >= windowStart && current <= windowEnd;
	}

	public static DateTime GetWindowStart(DateTime referenceDate)
	{
		return referenceDate.AddMinutes(-30.0);
	}

	public static DateTime GetWindowEnd(DateTime referenceDate)
	{
		return referenceDate;
	}
}
