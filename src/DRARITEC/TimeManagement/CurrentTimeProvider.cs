/*
 * Exposes the shared time instance's Now() as CurrentTimeUtc; the event starts with a no-op
 * handler.
 */
using System;

namespace DRARITEC.TimeManagement
{
	public class CurrentTimeProvider : ICurrentTimeProvider
	{
		public DateTime CurrentTimeUtc
		{
			get { return DraritecUnbiasedTime.Instance.Now(); }
		}

		public event Action<long> OnOffsetChange = x => { };
	}
}
