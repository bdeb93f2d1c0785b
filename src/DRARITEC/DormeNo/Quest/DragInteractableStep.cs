/*
 * Step data naming a draggable scene object; by default its graphics are disabled after
 * interaction.
 */
using DRARITEC.UI;
using Newtonsoft.Json;
using UniRx;
using UnityDI;

namespace DRARITEC.DormeNo.Quest
{
    public class DragInteractableStep : QuestStepData
    {
        public SceneInteractiveObjects InteractiveObject { get; set; }
        public bool DisableGraphicsAfterInteraction = true;
    }
}
