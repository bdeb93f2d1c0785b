namespace DRARITEC.DormeNo.Quest
{
    /// <summary>
    /// Data for a step that completes when the dragged object is dropped on the target object.
    /// </summary>
    public class DropInteractableStep : QuestStepData
    {
        public SceneInteractiveObjects InteractiveObject { get; set; }
        public SceneInteractiveObjects DropTargetId { get; set; }
        public bool DisableGraphicsAfterInteraction = true;
    }
}
