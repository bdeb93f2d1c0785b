namespace DRARITEC.DormeNo.Quest
{
    /// <summary>
    /// Data for a step that turns on (or, with Enable false, off) the trigger of every zone with
    /// the id.
    /// </summary>
    public class EnableInteractableObjectTriggerStep : QuestStepData
    {
        public SceneInteractiveObjects InteractiveObjectId;
        public bool Enable = true;
    }
}
