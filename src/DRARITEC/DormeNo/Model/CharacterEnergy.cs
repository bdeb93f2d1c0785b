using System;
using Newtonsoft.Json;
using UnityEngine;

namespace DRARITEC.DormeNo.Model
{
    /// <summary>
    /// Energy of a character in 0..1. The awake active character spends it while it plays; every
    /// other character recovers it by the clock, also while the game is closed. At 0 the character falls
    /// asleep, and a sleeping character wakes up once it is full again.
    /// </summary>
    public class CharacterEnergy
    {
        private readonly CharacterModel _character;
        private float _amount = 1f;

        public CharacterEnergy(CharacterModel character)
        {
            _character = character;
        }

        public float Amount
        {
            get { return _amount; }
            set { _amount = Mathf.Clamp01(value); }
        }

        /// <summary>
        /// Seconds to recover from 0 to 1.
        /// </summary>
        public float TimeToFullRecover { get; set; } = 3600f;

        /// <summary>
        /// Seconds of play that spend a full energy.
        /// </summary>
        public float TimeToFullSpend { get; set; } = 900f;

        /// <summary>
        /// UTC time of the last update; recovery is counted from it.
        /// </summary>
        public DateTime LastUpdateTime { get; set; }

        public void Add(float amount)
        {
            Amount += amount;
            CheckSleep();
        }

        public void UpdateEnergy()
        {
            var now = DateTime.UtcNow;
            if (_character.IsActive && !_character.IsSleeping)
            {
                if (_character.IsEnabled && !_character.IsPaused)
                {
                    Amount -= Time.deltaTime / TimeToFullSpend;
                }
            }
            else if (LastUpdateTime != default(DateTime) && now > LastUpdateTime)
            {
                Amount += (float)(now - LastUpdateTime).TotalSeconds / TimeToFullRecover;
            }
            LastUpdateTime = now;
            CheckSleep();
        }

        private void CheckSleep()
        {
            if (!_character.IsSleeping && Amount <= 0f)
            {
                _character.FallAsleep();
            }
            else if (_character.IsSleeping && Amount >= 1f)
            {
                _character.WakeUp();
            }
        }
    }
}
