/*
 * Supplies the device's local clock time through ILocalTimeProvider.
 */
using System;
using UnityDI.SceneObjectBinding;

namespace DRARITEC.Patrol.TimeManagement
{
	public class LocalTimeProvider : ILocalTimeProvider
	{
		public DateTime GetLocalTime()
		{
			return DateTime.Now;
		}
	}
}
