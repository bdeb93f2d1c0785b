/*
 * Scene object whose GoToMiniGame asks the injected RelocationController to go to the minigame
 * chosen in the Inspector field `_miniGame`.
 */
using DRARITEC.Model;
using DRARITEC.UI;
using UnityDI;
using UnityDI.SceneObjectBinding;
using UnityEngine;

namespace DRARITEC.DormeNo
{
    public class MiniGameStartPoint : SceneObject
    {
        [SerializeField]
        private MiniGame _miniGame;

        [Dependency]
        public BaseUiController UIController { get; set; }

        [Dependency]
        public RelocationController RelocationController { get; set; }

        [Dependency]
        public GameModel GameModel { get; set; }

        /// <summary>
        /// The selected minigame is passed through as set in the scene; nothing here checks it
        /// first.
        /// </summary>
        public void GoToMiniGame()
        {
            RelocationController.GoToMinigame(_miniGame);
        }
    }
}
