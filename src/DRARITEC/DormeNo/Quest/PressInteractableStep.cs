namespace DRARITEC.DormeNo.Quest
{
    /// <summary>
    /// Data for a step that completes when the object has been held pressed for SecondsToHold in
    /// total; zero or less completes on the first press.
    /// </summary>
    public class PressInteractableStep : QuestStepData
    {
        public SceneInteractiveObjects InteractableObjectId { get; set; }
        public float SecondsToHold;
        public bool DisableAfterInteraction = true;
    }
}
