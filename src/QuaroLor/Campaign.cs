using Newtonsoft.Json;

namespace QuaroLor
{
    /// <summary>
    /// One campaign from the banner response, with its id and an integer priority read from JSON.
    /// </summary>
    internal class Campaign
    {
        [JsonProperty( PropertyName = "id" )]
        public string Id { get; set; }

        [JsonProperty( PropertyName = "priority" )]
        public int Priority { get; set; }
    }
}
