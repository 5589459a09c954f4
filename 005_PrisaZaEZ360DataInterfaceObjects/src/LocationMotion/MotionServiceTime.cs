/*
 * Json.NET mapping for a service-time motion record, which adds a zone ID and a duration in
 * seconds.
 */
using Newtonsoft.Json;

namespace PrisaZa.EZ360DataInterface.Objects.LocationMotion
{
    public class MotionServiceTime : MotionData
    {
        [JsonProperty("zone")]
        public int ZoneId { get; set; }

        [JsonProperty("seconds")]
        public int Duration { get; set; }
    }
}
