/*
 * Quest step data naming the window to show and its content; StepId is kept out of JSON.
 */
using Newtonsoft.Json;

namespace DRARITEC.DormeNo.Quest
{
    public class UiShowStep : QuestStepData
    {
        [JsonIgnore]
        public string StepId
        {
            get { return "UiShowStep"; }
        }

        public string WindowName { get; set; }
        public string WindowContent { get; set; }
    }
}
