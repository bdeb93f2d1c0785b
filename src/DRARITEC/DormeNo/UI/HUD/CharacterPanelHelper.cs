/*
 * Static helpers over a list of CharacterHUDInfo slots: moving the active flag from the currently
 * active slot to another, and toggling a slot's sleep icon.
 */
using System.Collections.Generic;
using System.Linq;
using UnityDI;
using UnityEngine;

namespace DRARITEC.DormeNo.UI.HUD
{
    public static class CharacterPanelHelper
    {
        /// <summary>
        /// The flag moves only when some slot is already active; with none active, nothing changes
        /// and currentCharacterInfo stays inactive.
        /// </summary>
        public static void RechageActivePosition(CharacterHUDInfo currentCharacterInfo, List<CharacterHUDInfo> _charactersInfo)
        {
            var currentActiveCharacterInfo = _charactersInfo.FirstOrDefault(x => x.IsActiveCharacter);
            if(currentActiveCharacterInfo != null)
            {
                currentActiveCharacterInfo.IsActiveCharacter = false;
                currentCharacterInfo.IsActiveCharacter = true;
            }

        }

        /// <summary>
        /// Same move without the null check, so a list with no active slot throws
        /// NullReferenceException.
        /// </summary>
        public static void RecscaleActivePosition(CharacterHUDInfo currentCharacterInfo, List<CharacterHUDInfo> _charactersInfo)
        {
            var currentActiveCharacterInfo = _charactersInfo.FirstOrDefault(x => x.IsActiveCharacter);
            currentActiveCharacterInfo.IsActiveCharacter = false;
            currentCharacterInfo.IsActiveCharacter = true;

        }


        /// <summary>
        /// An unknown characterType is ignored.
        /// </summary>
        public static void ChangeCharacterState(bool isSleep, CharacterType characterType, List<CharacterHUDInfo> _charactersInfo)
        {
            var characterInfo = _charactersInfo.FirstOrDefault(x => x.CharacterType == characterType);
            if(characterInfo == null)
                return;
            characterInfo.SleepIcon.SetActive(isSleep);
        }


    }
}
