/*
 * Editor-made asset that pairs each CharacterType with two HUD sprites in a serialized list, for
 * whatever code reads the list.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DRARITEC.DormeNo.Data
{
    /// <summary>
    /// HUD icons of each character.
    /// </summary>
    [CreateAssetMenu(menuName = "DB/CharacterConfig")]
    public class CharacterConfig : ScriptableObject
    {
        [Serializable]
        public class CharacterImageInfo
        {
            public CharacterType CharacterType;
            public Sprite ActiveHUDIcon;
            public Sprite ChallengeHUDIcon;
        }

        /// <summary>
        /// Nothing here rejects two entries with the same CharacterType; the reader of the list
        /// decides which one it uses.
        /// </summary>
        public List<CharacterImageInfo> CharactersImageInfo;
    }
}
