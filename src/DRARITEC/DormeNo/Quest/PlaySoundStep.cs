using DRARITEC.Audio;

namespace DRARITEC.DormeNo.Quest
{
    /// <summary>
    /// Data for a step that plays a sound once and completes at once.
    /// </summary>
    public class PlaySoundStep : QuestStepData
    {
        public Sound Sound;
    }
}
