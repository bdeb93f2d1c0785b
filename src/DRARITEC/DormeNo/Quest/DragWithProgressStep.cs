namespace DRARITEC.DormeNo.Quest
{
    /// <summary>
    /// Data for a step that completes when the object has been dragged for SecondsToDrag in total.
    /// </summary>
    public class DragWithProgressStep : QuestStepData
    {
        public SceneInteractiveObjects InteractiveObject { get; set; }
        public float SecondsToDrag;
        public bool DisableGraphicsAfterInteraction = true;
    }
}
