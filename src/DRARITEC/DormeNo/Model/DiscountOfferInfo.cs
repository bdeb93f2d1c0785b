using System;

namespace DRARITEC.DormeNo.Model
{
    /// <summary>
    /// Saved state of the discount offer that OfferController runs; the tuning values come from
    /// OfferSettings.xml (GameModel.OnOfferSettingsLoaded).
    /// </summary>
    public class DiscountOfferInfo
    {
        public DateTime StartTime = DateTime.MinValue;
        public DateTime StopTime = DateTime.MinValue;
        public bool InCooldown;
        /// <summary>
        /// Seconds the offer runs with its countdown.
        /// </summary>
        public float Life = 86400f;
        /// <summary>
        /// Seconds the button flashes after Life ends.
        /// </summary>
        public float ExtraLife = 3600f;
        /// <summary>
        /// Days played before the offer may start.
        /// </summary>
        public int DaysToShow = 3;
        /// <summary>
        /// Cooldown in days, drawn from CooldownFrom..CooldownTo when the offer stops.
        /// </summary>
        public int CooldownFrom = 3;
        public int CooldownTo = 5;
        public int CurrentCooldown;
    }
}
