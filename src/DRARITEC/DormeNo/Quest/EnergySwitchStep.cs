namespace DRARITEC.DormeNo.Quest
{
    /// <summary>
    /// Data for a step that fills (IsOn) or empties the active character's energy.
    /// </summary>
    public class EnergySwitchStep : QuestStepData
    {
        public bool IsOn = true;
    }
}
