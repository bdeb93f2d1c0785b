using System;
using Newtonsoft.Json;
using UnityEngine;

namespace DRARITEC.DormeNo.Model
{
    /// <summary>
    /// One playable character, saved in GameState.Characters.
    /// </summary>
    public class CharacterModel
    {
        public event Action<CharacterModel> FallenAsleep;
        public event Action<CharacterModel> WokeUp;
        public event Action<CharacterModel> ActiveStateChanged;
        public event Action LocationChanged;

        [JsonProperty("Position")]
        private Vector3 _position;
        private bool _isActive;

        public CharacterModel()
        {
            Energy = new CharacterEnergy(this);
        }

        public CharacterType CharacterType { get; set; }

        public Locations Location { get; set; }

        /// <summary>
        /// Ignored while the character is disabled; ChangePosition and ChangeLocation always move it.
        /// </summary>
        [JsonIgnore]
        public Vector3 Position
        {
            get { return _position; }
            set
            {
                if (IsEnabled)
                {
                    _position = value;
                }
            }
        }

        public bool IsActive
        {
            get { return _isActive; }
            set
            {
                if (_isActive == value)
                {
                    return;
                }
                _isActive = value;
                var handler = ActiveStateChanged;
                if (handler != null) handler(this);
            }
        }

        public bool IsSleeping { get; set; }

        public bool IsEnabled { get; set; }

        public bool IsVisible { get; set; }

        [JsonIgnore]
        public bool IsPaused { get; set; }

        public CharacterEnergy Energy { get; private set; }

        /// <summary>
        /// Called whenever the character is placed in a loaded location; enables it again after Disable.
        /// </summary>
        public void Init()
        {
            IsEnabled = true;
        }

        /// <summary>
        /// Freezes the character (no position updates, no energy spent), e.g. while a minigame runs.
        /// </summary>
        public void Disable()
        {
            IsEnabled = false;
        }

        public void ChangePosition(Vector3 position)
        {
            _position = position;
        }

        public void ChangeLocation(Locations location, Vector3 position)
        {
            Location = location;
            _position = position;
            var handler = LocationChanged;
            if (handler != null) handler();
        }

        internal void FallAsleep()
        {
            IsSleeping = true;
            var handler = FallenAsleep;
            if (handler != null) handler(this);
        }

        internal void WakeUp()
        {
            IsSleeping = false;
            var handler = WokeUp;
            if (handler != null) handler(this);
        }
    }
}
