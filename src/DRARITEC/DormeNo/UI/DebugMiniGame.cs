/*
 * Parses the given name into a MiniGame value, asks the relocation controller to move to that
 * minigame, and then closes the window.
 */
using DRARITEC.UI;
using System;
using UnityDI;
using UnityEngine;
using UnityEngine.UI;

namespace DRARITEC.DormeNo.UI
{
    public class DebugMiniGame : Window
    {
        [Dependency] public RelocationController RelocationController { get; set; }

        public void GoToMiniGame(string minigame)
        {
            // A name that is not a MiniGame value makes Enum.Parse throw.
            this.RelocationController.GoToMinigame((MiniGame)Enum.Parse(typeof(MiniGame), minigame));
            this.Close();
        }
    }
}
