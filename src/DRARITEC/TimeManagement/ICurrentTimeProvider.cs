/*
 * Contract exposing a single read-only DateTime property named CurrentTimeUtc.
 */
using System;

namespace DRARITEC.TimeManagement
{
    public interface ICurrentTimeProvider
    {
        DateTime CurrentTimeUtc { get; }
    }
}
