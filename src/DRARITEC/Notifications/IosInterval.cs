/*
 * Flags enum whose units combine with |; Era is 2, Quarter 2048, and the value 1 is never
 * assigned.
 */
using System;

namespace DRARITEC.Notifications
{
    [Flags]
    public enum IosInterval {
	    None = 0,
	    Era = 1 << 1,
	    Year = 1 << 2,
	    Month = 1 << 3,
	    Day = 1 << 4,
	    Hour = 1 << 5,
	    Minute = 1 << 6,
	    Second = 1 << 7,
	    Week = 1 << 8,
	    Weekday = 1 << 9,
	    WeekdayOrdinal = 1 << 10,
	    Quarter = 1 << 11
    }
}
