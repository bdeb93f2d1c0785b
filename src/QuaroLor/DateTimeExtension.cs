/*
 * Converts a DateTime to whole Unix-epoch seconds as an int, dropping any fraction.
 */
using System;

namespace QuaroLor
{
    internal static class DateTimeExtension
    {
        private static readonly DateTime _origin = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        public static int ToUnixTimestamp(this DateTime dateTime)
        {
            return (int)(dateTime - _origin).TotalSeconds;
        }
    }
}
