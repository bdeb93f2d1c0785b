/*
 * Quest step data naming the window to open and its content; StepId is kept out of JSON.
 */
using Newtonsoft.Json;

namespace DRARITEC.DormeNo.Quest
{
    public class UiActionStep : QuestStepData
    {
        [JsonIgnore]
        public string StepId
        {
            get { return "UiActionStep"; }
        }

        public string WindowName { get; set; }
        public string WindowContent { get; set; }
    }
}
