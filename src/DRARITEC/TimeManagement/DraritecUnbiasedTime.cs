using System;

namespace DRARITEC.TimeManagement
{
	/// <summary>
	/// The game's clock; Now is in UTC, as ICurrentTimeProvider promises.
	/// </summary>
	public class DraritecUnbiasedTime
	{
		private static readonly DraritecUnbiasedTime _instance = new DraritecUnbiasedTime();

		public static DraritecUnbiasedTime Instance
		{
			get { return _instance; }
		}

		public DateTime Now()
		{
			return DateTime.UtcNow;
		}
	}
}
