/*
 * Quest step data naming the scene whose load completes the step; StepId is kept out of JSON.
 */
using Newtonsoft.Json;

namespace DRARITEC.DormeNo.Quest
{
    public class WaitForSceneIsLoaded : QuestStepData
    {
        [JsonIgnore]
        public string StepId
        {
            get { return "WaitForSceneIsLoaded"; }
        }

        public string SceneName;
    }
}
