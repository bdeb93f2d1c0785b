/*
 * Quest step data holding how many seconds the step waits before it completes.
 */
namespace DRARITEC.DormeNo.Quest
{
    public class WaitForSecondsStep : QuestStepData
    {
        public float SecondsToWait;
    }
}
