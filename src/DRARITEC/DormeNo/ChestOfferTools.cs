using System;
using System.Xml.Linq;
using UnityEngine;

namespace DRARITEC.DormeNo
{
    /// <summary>
    /// The chest offer shown when the album has nothing to open. ChestOfferSettings.xml:
    /// &lt;ChestOfferSettings Days="1" N="3"/&gt;. From Days days after the first offer on, every N-th
    /// offer is the sale window "ChestsOfferWindow"; the others are "ChestsOfferWindowInfo".
    /// </summary>
    public static class ChestOfferTools
    {
        private const string DaysKey = "ChestOfferDays";
        private const string NKey = "ChestOfferN";
        private const string CountKey = "ChestOfferCount";
        private const string FirstTimeKey = "ChestOfferFirstTime";

        public static void SetChestOfferSettings(string xml)
        {
            var settings = XElement.Parse(xml);
            PlayerPrefs.SetInt(DaysKey, (int)settings.Attribute("Days"));
            PlayerPrefs.SetInt(NKey, (int)settings.Attribute("N"));
        }

        public static void GetChestOfferSettings(out int days, out int n)
        {
            days = PlayerPrefs.GetInt(DaysKey, 1);
            n = PlayerPrefs.GetInt(NKey, 3);
        }

        public static string GetChestOfferName(int days, int n)
        {
            if (!PlayerPrefs.HasKey(FirstTimeKey))
            {
                PlayerPrefs.SetString(FirstTimeKey, DateTime.UtcNow.Ticks.ToString());
            }
            var count = PlayerPrefs.GetInt(CountKey) + 1;
            PlayerPrefs.SetInt(CountKey, count);

            var firstTime = new DateTime(long.Parse(PlayerPrefs.GetString(FirstTimeKey)), DateTimeKind.Utc);
            if ((DateTime.UtcNow - firstTime).TotalDays >= days && count % n == 0)
            {
                return "ChestsOfferWindow";
            }
            return "ChestsOfferWindowInfo";
        }
    }
}
