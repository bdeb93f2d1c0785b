namespace DRARITEC.DormeNo.Quest
{
    /// <summary>
    /// Base of every step's data. Quest files hold a list of these, each with its "$type", and
    /// the quest line's progress is saved by serializing the same list.
    /// </summary>
    public class QuestStepData
    {
        public bool IsCompleted { get; set; }
    }
}
