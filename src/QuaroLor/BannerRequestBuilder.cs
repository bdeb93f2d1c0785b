/*
 * Builds every request URL for the banner service by joining a fixed server, the API version and
 * an endpoint, then adding query parameters that describe the app and device. GetBannersUrl adds
 * locale, screen resolution and connection type to the bundle id and platform. PutLogsUrl adds a
 * banner id and an action word. GetStaticUrl turns a scheme-less asset path into a full http
 * address. Device values are read from Unity at each call, so a URL reflects the device state at
 * the moment it is built.
 */
using System;
using System.Text;
using UnityEngine;

namespace QuaroLor
{
    static class BannerRequestBuilder
    {
        public static string GetFrequenceUrl()
        {
            var frequenceBuilder = new StringBuilder();
            // Each endpoint constant ends in '?', so the first parameter is appended without '&'
            // and the later ones with it.
            frequenceBuilder.Append(Server).Append(ApiVersion).Append(ApiFrequence);
            frequenceBuilder.Append("bundle_id=").Append(BundleId);
            frequenceBuilder.Append("&platform=").Append(Platform);
            return frequenceBuilder.ToString();
        }

        public static string GetBannersUrl()
        {
            var bannerBuilder = new StringBuilder();
            bannerBuilder.Append(Server).Append(ApiVersion).Append(ApiBanners);
            bannerBuilder.Append("bundle_id=").Append(BundleId);
            bannerBuilder.Append("&platform=").Append(Platform);
            bannerBuilder.Append("&locale=").Append(Locale);
            bannerBuilder.Append("&resolution=").Append(Resolution);
            // ConnectionType is read at call time and may be empty; the connection_type key is
            // still sent, just with no value.
            bannerBuilder.Append("&connection_type=").Append(ConnectionType);
            return bannerBuilder.ToString();
        }

        /// <summary>
        /// The action is sent as a lowercase word, not as its enum number. A UserAction value
        /// outside the four cases leaves action= with nothing after it.
        /// </summary>
        public static string PutLogsUrl(string bannerId, UserAction userAction)
        {
            var logBuilder = new StringBuilder();
            logBuilder.Append(Server).Append(ApiVersion).Append(ApiLogs);
            logBuilder.Append("bundle_id=").Append(BundleId);
            logBuilder.Append("&platform=").Append(Platform);
            logBuilder.Append("&banner_id=").Append(bannerId);
            logBuilder.Append("&action=");
            switch (userAction)
            {
                case UserAction.View:
                    logBuilder.Append("view");
                    break;
                case UserAction.Viewed:
                    logBuilder.Append("viewed");
                    break;
                case UserAction.Click:
                    logBuilder.Append("click");
                    break;
                case UserAction.Redirect:
                    logBuilder.Append("redirect");
                    break;
            }
            return logBuilder.ToString();
        }

        /// <summary>
        /// Only "http:" is prepended, so a usable result needs partUrl to start with // and a host,
        /// as a protocol-relative address does.
        /// </summary>
        public static string GetStaticUrl(string partUrl)
        {
            return Scheme + partUrl;
        }

        /*
PARAMETERS
*/
        public enum UserAction
        {
            /// <summary>
            /// PutLogsUrl maps these to the words it sends; the numeric values are never put in a
            /// URL.
            /// </summary>
            View = 0,
            Viewed = 1,
            Click = 2,
            Redirect = 3
        }

        private static string BundleId
        {
            // Application.bundleIdentifier is the package identifier Unity reports for the running
            // build.
            get { return Application.bundleIdentifier; }
        }

        private static string Platform
        {
            // Fixed value: every request declares the android platform, whatever device the code
            // runs on.
            get { return "android"; }
        }

        private static string Locale
        {
            get
            {
                // Maps Unity's SystemLanguage to short language codes. Unknown, and any language
                // without its own case, falls back to "en" through the default branch.
                switch (Application.systemLanguage)
                {
                    default:
                        return "en";
                    case SystemLanguage.Afrikaans: /**< Afrikaans */
                        return "af";
                    case SystemLanguage.Arabic: /**< Arabic */
                        return "ar";
                    case SystemLanguage.Basque: /**< Basque */
                        return "eu";
                    case SystemLanguage.Belarusian: /**< Belarusian */
                        return "by";
                    case SystemLanguage.Bulgarian: /**< Bulgarian */
                        return "bg";
                    case SystemLanguage.Catalan: /**< Catalan */
                        return "ca";
                    case SystemLanguage.Chinese: /**< Chinese */
                        return "zh";
                    // Simplified Chinese is sent in the region form zh-rCN, while plain Chinese
                    // sends just zh.
                    case SystemLanguage.ChineseSimplified: /**< Chinese (Simplified) */
                        return "zh-rCN";
                    case SystemLanguage.Czech: /**< Czech */
                        return "cs";
                    case SystemLanguage.Danish: /**< Danish */
                        return "da";
                    case SystemLanguage.Dutch: /**< Dutch */
                        return "nl";
                    case SystemLanguage.English: /**< English */
                        return "en";
                    case SystemLanguage.Estonian: /**< Estonian */
                        return "et";
                    case SystemLanguage.Faroese: /**< Faroese */
                        return "fo";
                    case SystemLanguage.Finnish: /**< Finnish */
                        return "fi";
                    case SystemLanguage.French: /**< French */
                        return "fr";
                    case SystemLanguage.German: /**< German */
                        return "de";
                    case SystemLanguage.Greek: /**< Greek */
                        return "el";
                    // Hebrew and Indonesian use the older ISO 639 codes iw and in, not he and id.
                    case SystemLanguage.Hebrew: /**< Hebrew */
                        return "iw";
                    case SystemLanguage.Hungarian: /**< Hungarian */
                        return "hu";
                    case SystemLanguage.Icelandic: /**< Icelandic */
                        return "is";
                    case SystemLanguage.Indonesian: /**< Indonesian */
                        return "in";
                    case SystemLanguage.Italian: /**< Italian */
                        return "it";
                    case SystemLanguage.Japanese: /**< Japanese */
                        return "ja";
                    case SystemLanguage.Korean: /**< Korean */
                        return "ko";
                    case SystemLanguage.Latvian: /**< Latvian */
                        return "lv";
                    case SystemLanguage.Lithuanian: /**< Lithuanian */
                        return "lt";
                    case SystemLanguage.Norwegian: /**< Norwegian */
                        return "no";
                    case SystemLanguage.Polish: /**< Polish */
                        return "pl";
                    case SystemLanguage.Portuguese: /**< Portuguese */
                        return "pt";
                    case SystemLanguage.Romanian: /**< Romanian */
                        return "ro";
                    case SystemLanguage.Russian: /**< Russian */
                        return "ru";
                    case SystemLanguage.SerboCroatian: /**< Croat-Roatian-Bosnian */
                        return "sh";
                    case SystemLanguage.Slovak: /**< Slovak */
                        return "sk";
                    case SystemLanguage.Slovenian: /**< Slovenian */
                        return "sl";
                    case SystemLanguage.Spanish: /**< Spanish */
                        return "es";
                    case SystemLanguage.Swedish: /**< Swedish */
                        return "sv";
                    case SystemLanguage.Thai: /**< Thai */
                        return "th";
                    case SystemLanguage.Turkish: /**< Turkish */
                        return "tr";
                    case SystemLanguage.Ukrainian: /**< Ukrainian */
                        return "uk";
                    case SystemLanguage.Unknown: /**< Unknown language */
                        return "en";
                    case SystemLanguage.Vietnamese: /**< Vietnamese */
                        return "vi";
                }
            }
        }

        private static string Resolution
        {
            // Width comes first, in current pixels, so the value follows screen orientation: a
            // 1080 by 1920 portrait screen sends 1080x1920.
            get { return Screen.width + "x" + Screen.height; }
        }
        private static string ConnectionType
        {
            get
            {
                // Only the two reachable states produce a value; NotReachable, or any other state,
                // yields an empty string.
                if (Application.internetReachability == NetworkReachability.ReachableViaLocalAreaNetwork)
                {
                    return "wifi";
                }
                if (Application.internetReachability == NetworkReachability.ReachableViaCarrierDataNetwork)
                {
                    return "mobile";
                }
                return String.Empty;
            }
        }

        /*
        URLS
        */
        private const string Scheme = "http:";
        /// <summary>
        /// URLs are joined in the order Server, ApiVersion, endpoint, so each piece carries its own
        /// trailing slash or question mark.
        /// </summary>
        private const string Server = "http://ads.example/";
		private const string ApiVersion = "api/v1/";
		private const string ApiFrequence = "frequence?";
		private const string ApiBanners = "banners?";
		private const string ApiLogs = "logs?";
    }
}
