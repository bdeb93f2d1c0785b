/*
 * Tracks a single cooldown. The next allowed time is the current local time plus the timeout, set
 * at construction and again on each Reset, and TimeToShow reports whether that time has been
 * reached.
 */
using System;
using UnityEngine;

namespace DRARITEC.AppodealAds
{
    public class AppodealTimer
    {
        private readonly TimeSpan _timeout;
        private DateTime _nextShowTime;

        public AppodealTimer(TimeSpan timeout)
        {
            _timeout = timeout;
            _nextShowTime = DateTime.Now + _timeout;
        }

        public bool TimeToShow()
        {
            return DateTime.Now >= _nextShowTime;
        }

        public void Reset()
        {
            _nextShowTime = DateTime.Now + _timeout;
            Debug.Log("Timer was reseted. Next time: " + _nextShowTime);
        }
    }
}
