/*
 * Carries one message record as a DBObject subclass. It holds the message type and status, the
 * controller, location and device it belongs to, a number and body, a data type, a checksum and
 * three time values. Every property is plainly settable, with no checks.
 */
using System;
using System.Xml.Serialization;

namespace PrisaZa.BriteFen.Objects.Messages
{
    public class Message : DBObject
    {
        public MessageType MessageType { get; set; }

        public long ControllerID { get; set; }

        public long LocationID { get; set; }

        public long DeviceID { get; set; }

        public string Number { get; set; }

        public string Body { get; set; }

        public MessageStatus Status { get; set; }

        public string DataType { get; set; }

        public ulong Checksum { get; set; }

        public long Utc { get; set; }

        public string Source { get; set; }

        public DateTime UtcTime { get; set; }

        public DateTime LocalTime { get; set; }

        /// <summary>
        /// The summary includes IsNew from the base but leaves out Body, ControllerID, DataType and
        /// Source.
        /// </summary>
        public override string ToString()
        {
            return
                $"[{GetType().Name}: MessageType={MessageType}, Number={Number}, LocationID={LocationID}, DeviceID={DeviceID}, IsNew={IsNew}, Checksum={Checksum}, Status={Status}, Utc={Utc}, UtcTime={UtcTime}, LocalTime={LocalTime}]";
        }
    }
}
