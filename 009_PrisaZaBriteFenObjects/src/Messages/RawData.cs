/*
 * Holds one raw data row as plain settable properties: an identifier, type, source, port and data
 * text, an integer status and process ID, a sent flag with a send time difference, and creation
 * and modification stamps, where ModifiedOn may be null.
 */
using System;

namespace PrisaZa.BriteFen.Objects.Messages
{
    public class RawData
    {
        public long INRawDataID { get; set; }

        public string Type { get; set; }

        public string Source { get; set; }

        public string Port { get; set; }

        public string Data { get; set; }

        public int Status { get; set; }

        public long ProcessID { get; set; }

        public bool IsSent { get; set; }

        public int SendTimeDiff { get; set; }

        public int UTC { get; set; }

        public DateTime CreatedOn { get; set; }

        public long CreatedBy { get; set; }

        public DateTime? ModifiedOn { get; set; }

        public long ModifiedBy { get; set; }
    }
}
