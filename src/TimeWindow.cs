using System;

public sealed class TimeWindow
{
	/// <summary>
	/// The window is inclusive at both ends. Example: with begin at 07:00, any time from 06:30 to
	/// 07:00 matches.
	/// </summary>
	public static bool IsWithinWindow(DateTime begin, DateTime current)
	{
		DateTime dateTime = TimeWindow.GetWindowStart(begin);
		DateTime dateTime2 = TimeWindow.GetWindowEnd(begin);
		return current >= dateTime && current <= dateTime2;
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
