/*
 * Gates shows by time: it is ready from construction until Reset moves the next show Timeout
 * ahead.
 */
using System;

namespace QuaroLor
{
    class BannerTimer
    {
        private DateTime _nextShowTime = DateTime.Now;

        public BannerTimer()
        {
            Timeout = TimeSpan.MaxValue;
        }

        public TimeSpan Timeout { get; set; }

        public bool TimeToShow()
        {
            return DateTime.Now >= _nextShowTime;
        }

        public void Reset()
        {
            DateTime now = DateTime.Now;
            // Clamps to DateTime.MaxValue so that a huge Timeout, such as the default, cannot
            // overflow the addition.
            _nextShowTime = Timeout >= DateTime.MaxValue - now ? DateTime.MaxValue : now + Timeout;
        }
    }
}
