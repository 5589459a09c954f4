/*
 * Abstract base for Aloha actions. It carries the raw XML element and its ID, the owning location,
 * controller and register, a checksum and three time values, and leaves output serialization to
 * each subclass through GenerateOutputRawData.
 */
using System.Xml.Linq;
using PrisaZa.BriteFen.Objects.Locations;

namespace PrisaZa.EZ360Parser.PreParser.PreParsers.Aloha.Models
{
    internal abstract class AlohaAction : IAlohaAction
    {
        public bool IsProcessed { get; set; }
        public XElement RawData { get; set; }
        public long RawDataID { get; set; }

        public Location Location { get; set; }
        public Controller Controller { get; set; }
        public Register Register { get; set; }
        public ulong Checksum { get; set; }
        public System.DateTime UtcTime { get; set; }
        public long Utc { get; set; }
        public System.DateTime LocalTime { get; set; }

        public abstract string GenerateOutputRawData();
    }
}
