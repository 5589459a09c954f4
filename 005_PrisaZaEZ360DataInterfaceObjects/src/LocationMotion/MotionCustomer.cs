/*
 * Json.NET mapping for a queue-count motion record, which adds a queue ID, length, note ID, time,
 * duration and direction value.
 */
using Newtonsoft.Json;
using System;

namespace PrisaZa.EZ360DataInterface.Objects.LocationMotion
{
    public class MotionCustomer : MotionData
    {
        [JsonProperty("cash_desk")]
        public int QueueId { get; set; }

        [JsonProperty("qty")]
        public int QueuLength { get; set; }

        [JsonProperty("note_id")]
        public String NoteId { get; set; }

        [JsonProperty("time")]
        public DateTime? Date { get; set; }

        [JsonProperty("st")]
        public int Duration { get; set; }

        [JsonProperty("dir")]
        public int QueueModified { get; set; }
    }
}
