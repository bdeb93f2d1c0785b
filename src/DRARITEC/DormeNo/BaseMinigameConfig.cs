using System;
using System.Collections.Generic;
using UnityEngine;

namespace DRARITEC.DormeNo
{
    /// <summary>
    /// Minigame settings: who leads each minigame, its briefing art and the score goals that give
    /// chests; and the comics shown in the challenge window.
    /// </summary>
    [CreateAssetMenu(menuName = "DB/BaseMinigameConfig")]
    public class BaseMinigameConfig : ScriptableObject
    {
        [Serializable]
        public class ScoreToChest
        {
            public int Score;
            public StickerPackTypes Chest;
            public string[] PredefinedStickers;
        }

        [Serializable]
        public class Minigame
        {
            public MiniGame MiniGameType;
            /// <summary>
            /// The character whose challenge this minigame is.
            /// </summary>
            public CharacterType CharacterType;
            public bool RepeatTutorial;
            public Sprite StartBriefCharacterImg;
            public Sprite StartBriefSadCharacterImg;
            public Sprite StartBriefNeutralCharacterImg;
            public List<ScoreToChest> ScoreList;
        }

        [Serializable]
        public class ComicsInfo
        {
            public CharacterType CharacterType;
            public Sprite ComicsCharacterImg;
            public Sprite ComicsBackImg;
            public string ComicsHelpText;
        }

        public List<Minigame> MinigameList;
        public List<ComicsInfo> ComicsList;
    }
}
