/*
 * Holds the game's state lists and last-opened details, with helpers that check, enforce and break
 * the rule that at most one character is active.
 */
using System;
using System.Linq;
using DRARITEC.DormeNo.Model;
using System.Collections.Generic;
using DRARITEC.DormeNo;
using UnityEngine;

namespace DRARITEC.State
{
    public class GameState
    {
        public List<CharacterModel> Characters = new List<CharacterModel>();
        public List<MiniGameModel>  Games      = new List<MiniGameModel>();
        public List<ComicsModel>    ComicsState = new List<ComicsModel>();
        public DiscountOfferInfo    DiscountOfferInfo = new DiscountOfferInfo();
        public DateTime             LastOpenGame = DateTime.MinValue;
        public Locations            LastOpenedLocation;
        //information about Pip active player on followed locations..
        public CharacterType        LastActiveCharacter;
        public Vector3              LastActiveCharacterPosition;
        public Locations            LastActiveCharacterLocation;
        public int DaysCounter = 0;

        public bool Validate()
        {
            // The state is valid with zero or one active character.
            if( Characters.Count(c=>c.IsActive) > 1 )
                return false;
            
            return true;
        }

        public void Fix()
        {
            var activeCharacters = Characters.Where(ch => ch.IsActive).ToList();
            // Starting at index 1 keeps the first active character in list order and deactivates
            // the rest, after which Validate returns true.
            for( int i = 1; i < activeCharacters.Count; i++ )
            {
                activeCharacters[i].IsActive = false;
            }
        }

        public void Break()
        {
            // Activates the first inactive character. First throws InvalidOperationException when
            // every character is already active or the list is empty.
            Characters.First( ch => ch.IsActive == false ).IsActive = true;
        }
    }
}
