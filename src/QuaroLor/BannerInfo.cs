/*
 * Holds one banner entry as Json.NET reads it, mapping the JSON keys to properties and deriving
 * the click URL and the cached file names from them. Url parses the private link value again on
 * each read and returns its absolute form.
 */
using System;
using System.IO;
using Newtonsoft.Json;

namespace QuaroLor
{
    public class BannerInfo
    {
        [JsonProperty( PropertyName = "id" )]
        public string Id { get; set; }

        [JsonProperty( PropertyName = "type" )]
        public string Type { get; set; }

        [JsonProperty(PropertyName = "image")]
        public string ImageUrl { get; set; }

        [JsonProperty( PropertyName = "video" )]
        public string VideoUrl { get; set; }

        /// <summary>
        /// Json.NET fills this private property because it carries JsonProperty; it is read only
        /// through Url.
        /// </summary>
        [JsonProperty(PropertyName = "link")]
        private string UrlString { get; set; }

        public string Url
        {
            get
            {
                // The Uri constructor throws when the link is null or not an absolute URI, so
                // reading Url can throw.
                return new Uri( UrlString ).AbsoluteUri;
            }
        }

        [JsonProperty( PropertyName = "campaign_id" )]
        public string CampaignId { get; set; }

        public string ImageFilename
        {
            get
            {
                // Path.GetFileName keeps only the last path segment, so an image URL ending in
                // /media/pic.png gives pic.png, the name PictureCache looks up.
                return Path.GetFileName(ImageUrl);
            }
        }

        public string VideoFilename
        {
            get
            {
                // A null VideoUrl gives null here, and Banner.IsVideo treats that as a plain
                // picture banner.
                return Path.GetFileName(VideoUrl);
            }
        }

        public long ShowTimestamp { get; set; }
    }
}
