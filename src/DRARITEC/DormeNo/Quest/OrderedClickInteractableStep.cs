using System.Collections.Generic;

namespace DRARITEC.DormeNo.Quest
{
    /// <summary>
    /// Data for a step that completes when the objects are clicked in the listed order.
    /// </summary>
    public class OrderedClickInteractableStep : QuestStepData
    {
        public List<SceneInteractiveObjects> InteractableObjectIds { get; set; }
        public bool DisableAfterInteraction = true;
    }
}
