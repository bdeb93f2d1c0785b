/*
 * Typed funnel values reach the log as their enum names, turned into text with ToString. Every
 * public overload ends in the private Log, which sends a single-entry dictionary through
 * StatsCollector.
 */
using System.Collections.Generic;
using DRARITEC.Statistics;

namespace DRARITEC.DormeNo {
    /// <summary>
    /// Purchase-funnel analytics: an event named after the group, with the key and its value as
    /// its one parameter.
    /// </summary>
    public static class IAPLoggingHelper {
        /// <summary>
        /// Where the album was last opened from, reported when it opens.
        /// </summary>
        public static IAPLogVals AlbumWhereOpened { get; set; }

        /// <summary>
        /// Group, key and value all become their enum names, so renaming an enum member changes the
        /// logged text.
        /// </summary>
        public static void LogIAPEvent(IAPGroups group, IAPLogKeys key, IAPLogVals value) {
            Log(group.ToString(), key.ToString(), value.ToString());
        }

        public static void LogIAPEvent(IAPGroups group, IAPLogKeys key, string value) {
            Log(group.ToString(), key.ToString(), value);
        }

        /// <summary>
        /// Same as the typed overloads, but the key is passed as plain text.
        /// </summary>
        public static void LogIAPEvent(IAPGroups group, string key, string value) {
            Log(group.ToString(), key, value);
        }

        /// <summary>
        /// The group is passed as plain text instead of an IAPGroups value.
        /// </summary>
        public static void LogIAPEvent(string group, IAPLogKeys key, IAPLogVals value) {
            Log(group, key.ToString(), value.ToString());
        }

        /// <summary>
        /// Maps where a character purchase came from to its log value. Any value without its own
        /// case, including members added later, is logged as char_select.
        /// </summary>
        public static IAPLogVals ConvertFromInappChar(FromInAppChar from) {
            switch (from) {
                case FromInAppChar.OnLocationChar:
                    return IAPLogVals.on_location;
                case FromInAppChar.RelocationChar:
                    return IAPLogVals.relocation;
                case FromInAppChar.SelectCharSleep:
                    return IAPLogVals.char_select_sleep;
                case FromInAppChar.GuestCharacter:
                    return IAPLogVals.guest_npc;
                default:
                    return IAPLogVals.char_select;
            }
        }

        private static void Log(string group, string key, string value) {
            // A new dictionary per event, holding just the one key and its value.
            StatsCollector.LogEvent(group, new Dictionary<string, string> { { key, value } });
        }
    }
}
