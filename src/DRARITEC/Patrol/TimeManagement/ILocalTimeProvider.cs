/*
 * Contract returning a DateTime from a single GetLocalTime method call.
 */
using System;

namespace DRARITEC.Patrol.TimeManagement
{
    public interface ILocalTimeProvider
    {
        DateTime GetLocalTime();
    }
}
