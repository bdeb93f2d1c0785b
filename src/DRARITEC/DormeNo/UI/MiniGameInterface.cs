/*
 * Overlay interface for a minigame. At Start it closes "NpcWindow(Clone)", finds the scene's
 * MinigameBase and hides the pause button for the two Memory and two Simon games. The back and
 * pause buttons are ignored while _lock is set. It starts set, clears one second after Start, and
 * is set again when the minigame reports done or when back is pressed.
 */
using System.Collections;
using DRARITEC.DormeNo.Minigames;
using DRARITEC.UI;
using UnityEngine;
using MasterAudio = DarkTonic.MasterAudio.MasterAudio;

namespace DRARITEC.DormeNo.UI
{
    public class MiniGameInterface : Interface {


        [SerializeField]
        private GameObject _btnPause;

        private MinigameBase _minigame;

        private bool isPressBack;

        /// <summary>
        /// Starts locked so taps during the first second after Start are ignored.
        /// </summary>
        private bool _lock = true;
        public void Start()
        {
            StartCoroutine(WaitAndUnlock());
            UIController.CloseWindow("NpcWindow(Clone)");
            isPressBack = false;
            _minigame = FindObjectOfType<MinigameBase>();
            _minigame.MinigameDone += MinigameDone;
            if (_btnPause)
            {
                if (_minigame.CurrentGame == MiniGame.Memory_Leo || _minigame.CurrentGame == MiniGame.Memory_Yara || _minigame.CurrentGame == MiniGame.Simon_Mila || _minigame.CurrentGame == MiniGame.Simon_Tig)
                {
                    _btnPause.SetActive(false);
                }
            }
        }

        private IEnumerator WaitAndUnlock()
        {
            yield return new WaitForSeconds(1);
            _lock = false;
        }

        private void MinigameDone(MinigameBase minigame)
        {
            _lock = true;
        }

        public void ButtonBackClicked()
        {
            if (_lock)
                return;
            _lock = true;
            // Back calls Done at most once. _lock is set as well, and nothing in this class clears
            // isPressBack after Start.
            if (!isPressBack)
            {
                isPressBack = true;
                _minigame.Done();
            }
        }

        public void ButtonPauseClicked()
        {
            if (_lock)
                return;
            _minigame.Pause();
        }

        private void OnDestroy()
        {
            // Removes the handler that Start added to the minigame's MinigameDone event.
            _minigame.MinigameDone -= MinigameDone;
        }
    }
}
