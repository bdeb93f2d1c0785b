namespace DRARITEC.DormeNo.Quest
{
    /// <summary>
    /// Data for a step that shows (or, with Enable false, hides) every visual object with the id.
    /// </summary>
    public class EnableVisualObjectStep : QuestStepData
    {
        public SceneInteractiveObjects VisualObjectId;
        public bool Enable = true;
    }
}
