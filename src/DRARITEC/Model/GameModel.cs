using System;
using System.Linq;
using System.Xml.Linq;
using DRARITEC.DormeNo;
using DRARITEC.DormeNo.Data;
using DRARITEC.DormeNo.Model;
using DRARITEC.State;
using UnityDI;

namespace DRARITEC.Model
{
    /// <summary>
    /// The game's model: the saved GameState (loaded through IStateSerializer when injected), the
    /// active character and its changes, the current location, and the remote energy and offer
    /// settings.
    /// </summary>
    public class GameModel : IDependent
    {
        public event Action<CharacterType> CharacterChanging;
        public event Action<CharacterType, CharacterType> CharacterChanged;

        [Dependency]
        public IStateSerializer StateSerializer { get; set; }

        [Dependency]
        public GameSettings GameSettings { get; set; }

        public GameState GameState { get; set; }

        public Locations CurrentLocation { get; set; }

        public CharacterModel ActiveCharacter
        {
            get { return GameState.Characters.FirstOrDefault(character => character.IsActive); }
        }

        /// <summary>
        /// Loads the saved state (a fresh one on the first run), adds a model for every character
        /// and minigame it lacks, and counts a new day of playing.
        /// </summary>
        public void OnInjected()
        {
            GameState = StateSerializer.Load() ?? new GameState();
            foreach (CharacterType type in Enum.GetValues(typeof(CharacterType)))
            {
                if (GameState.Characters.All(character => character.CharacterType != type))
                {
                    GameState.Characters.Add(new CharacterModel { CharacterType = type, Location = GameState.LastOpenedLocation, IsEnabled = true, IsVisible = true });
                }
            }
            foreach (MiniGame type in Enum.GetValues(typeof(MiniGame)))
            {
                if (type != MiniGame.None && GameState.Games.All(game => game.MiniGameType != type))
                {
                    GameState.Games.Add(new MiniGameModel { MiniGameType = type });
                }
            }
            if (GameState.LastOpenGame.Date != DateTime.Now.Date)
            {
                GameState.DaysCounter++;
                GameState.LastOpenGame = DateTime.Now;
            }
        }

        public CharacterModel GetCharacterModelByType(CharacterType type)
        {
            return GameState.Characters.First(character => character.CharacterType == type);
        }

        public void OnCharacterChanging(CharacterType type)
        {
            var handler = CharacterChanging;
            if (handler != null) handler(type);
        }

        /// <summary>
        /// Makes the character of this type the only active one, in the current location.
        /// </summary>
        public void ChangeCharacter(CharacterType type)
        {
            var oldCharacter = ActiveCharacter;
            var newCharacter = GetCharacterModelByType(type);
            var oldType = oldCharacter != null ? oldCharacter.CharacterType : type;
            if (oldCharacter != null)
            {
                oldCharacter.IsActive = false;
            }
            newCharacter.Location = CurrentLocation;
            newCharacter.IsActive = true;
            GameState.LastActiveCharacter = type;

            var handler = CharacterChanged;
            if (handler != null) handler(oldType, type);
        }

        public void CheckForMultipleActiveCharacters()
        {
            if (!GameState.Validate())
            {
                GameState.Fix();
            }
        }

        /// <summary>
        /// Stops the active character spending energy, e.g. while a window is open.
        /// </summary>
        public void Pause()
        {
            GameState.Characters.ForEach(character => character.IsPaused = true);
        }

        public void Play()
        {
            GameState.Characters.ForEach(character => character.IsPaused = false);
        }

        /// <summary>
        /// CharactersEnergySettings.xml:
        /// &lt;CharactersEnergySettings&gt;&lt;Character Type="Leo" TimeToFullRecover="3600" TimeToFullSpend="900"/&gt;...
        /// (times in seconds); missing attributes keep their values.
        /// </summary>
        public void OnEnergySettingsLoaded(string xml)
        {
            foreach (var element in XElement.Parse(xml).Elements("Character"))
            {
                var type = (string)element.Attribute("Type");
                foreach (var character in GameState.Characters.Where(c => c.CharacterType.ToString() == type))
                {
                    character.Energy.TimeToFullRecover = (float?)element.Attribute("TimeToFullRecover") ?? character.Energy.TimeToFullRecover;
                    character.Energy.TimeToFullSpend = (float?)element.Attribute("TimeToFullSpend") ?? character.Energy.TimeToFullSpend;
                }
            }
        }

        /// <summary>
        /// OfferSettings.xml: &lt;OfferSettings Life="86400" ExtraLife="3600" DaysToShow="3" CooldownFrom="3" CooldownTo="5"/&gt;
        /// (Life and ExtraLife in seconds, the others in days); missing attributes keep their values.
        /// </summary>
        public void OnOfferSettingsLoaded(string xml)
        {
            var settings = XElement.Parse(xml);
            var offer = GameState.DiscountOfferInfo;
            offer.Life = (float?)settings.Attribute("Life") ?? offer.Life;
            offer.ExtraLife = (float?)settings.Attribute("ExtraLife") ?? offer.ExtraLife;
            offer.DaysToShow = (int?)settings.Attribute("DaysToShow") ?? offer.DaysToShow;
            offer.CooldownFrom = (int?)settings.Attribute("CooldownFrom") ?? offer.CooldownFrom;
            offer.CooldownTo = (int?)settings.Attribute("CooldownTo") ?? offer.CooldownTo;
        }
    }
}
