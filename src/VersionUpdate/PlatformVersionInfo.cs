using System;
using Newtonsoft.Json;

namespace Kowaris_ex.VersionUpdate
{
    class PlatformVersionInfo
    {
        /// <summary>
        /// JSON uses these one-letter keys; changing them breaks existing data.
        /// </summary>
        [JsonProperty(PropertyName = "P")]
        public int PlatformId { get; set; }

        /// <summary>
        /// Absent keys keep the empty default rather than null.
        /// </summary>
        [JsonProperty(PropertyName = "V")]
        public string Version { get; set; } = "";

        [JsonProperty(PropertyName = "I")]
        public string UpdateInfo { get; set; } = "";

        [JsonProperty(PropertyName = "U")]
        public string Url { get; set; } = "";
    }
}
