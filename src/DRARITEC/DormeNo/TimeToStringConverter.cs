/*
 * Formats a number of seconds as HH:MM:SS and adds a DD: prefix only when the span reaches a full
 * day, e.g. 90061 gives 01:01:01:01 and 59 gives 00:00:59.
 */
using System;
using System.Text;

namespace DRARITEC.DormeNo
{
	public static class TimeToStringConverter
	{
		public static string SecondsToString(int seconds)
		{
			var result = new StringBuilder();
			var timeSpan = TimeSpan.FromSeconds(seconds);
			if (timeSpan.Days > 0)
			{
				result.Append(timeSpan.Days.ToString("00") + ":");
			}

			result.Append(timeSpan.Hours.ToString("00") + ":");
			result.Append(timeSpan.Minutes.ToString("00") + ":");
			result.Append(timeSpan.Seconds.ToString("00"));
			return result.ToString();
		}
	}
}
