/*
 * Describes the banner list response as Json.NET reads it: a status flag, a count, the campaigns
 * array and the banners keyed by string.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace QuaroLor
{
    internal class BannersObject
    {
        [JsonProperty(PropertyName = "campaigns")]
        public Campaign[] Campaigns;

        [JsonProperty(PropertyName = "status")]
        public bool Status { get; set; }
        
        [JsonProperty(PropertyName = "count")]
        public int Count { get; set; }


        [JsonProperty(PropertyName = "banners")]
        public Dictionary<string, BannerInfo> Banners { get; set; }
    }
}
