/*
 * Base Json.NET mapping for motion records. The JSON keys are short codes mapped to readable
 * names, for example "dy", "dm" and "dd" to Year, Month and Day. Subtypes add their own fields.
 */
using Newtonsoft.Json;
using System;

namespace PrisaZa.EZ360DataInterface.Objects.LocationMotion
{
    public class MotionData
    {
        [JsonProperty("_id")]
        public string MotionId { get; set; }

        [JsonProperty("role_id")]
        public int ClientId { get; set; }

        [JsonProperty("dy")]
        public int Year { get; set; }

        [JsonProperty("dm")]
        public int Month { get; set; }

        [JsonProperty("dd")]
        public int Day { get; set; }
        
        /// <summary>
        /// Computed on every read and skipped by the serializer. Year*10000 + Month*100 + Day packs
        /// the date into digits, so Month 3 and Day 9 give 0309 as the last four digits.
        /// </summary>
        [JsonIgnore]
        public int BusinessDayKey { get { return 10000 * Year + 100 * Month + Day; } }

        [JsonProperty("dh")]
        public int Hour { get; set; }

        [JsonProperty("dw")]
        public int DayOfWeek { get; set; }

        [JsonProperty("t")]
        public int TimeId { get; set; }        

        [JsonProperty("created_at")]
        public DateTime? CreatedOn { get; set; }

        [JsonProperty("updated_at")]
        public DateTime? ModifiedOn { get; set; }
    }
}
