/*
 * Carries one parsed Revel action: its XML body, source message ID and time, OrderNumber as
 * CheckID, and function name. AsXml stamps UtcTime onto the body once and returns that same
 * element.
 */
using System;
using System.Linq;
using System.Xml.Linq;

namespace PrisaZa.EZ360Parser.PreParser.PreParsers.Revel.Models
{
    public class SpyMessage
    {
        public long RawDataID { get; set; }
        public XElement Body { get; set; }
        public long CheckID { get; set; }
        public DateTime UtcTime { get; set; }
        public DateTime LocalTime { get; set; }
        public string FunctionName { get; set; }
        public XElement AsXml()
        {
            var attribute = new XAttribute("UtcTime", UtcTime.ToString());

            if(Body.Attributes().FirstOrDefault(x => x.Name == "UtcTime") == null)
                Body.Add(attribute);
            return Body;
        }
    }
}
