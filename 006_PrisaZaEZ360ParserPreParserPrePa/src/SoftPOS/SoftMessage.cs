/*
 * Wraps a Message for SoftPOS parsing, adding an XML view of its body and a list of the original
 * messages it stands for. The copy constructor takes over the base properties and puts the source
 * message into Submessages, so status changes made through Submessages reach the original objects
 * while changes to the wrapper itself do not. GewMessage copies the properties back into a plain
 * Message.
 */
namespace PrisaZa.EZ360Parser.PreParser.PreParsers.SoftPOS
{
    using System.Collections.Generic;
    using System.Xml.Linq;
    using PrisaZa.BriteFen.Objects.Messages;

    internal class SoftMessage : Message
    {
        /// <summary>
        /// Contains list of merged messages
        /// </summary>
        public List<Message> Submessages;

        public XElement XmlBody
        {
            get
            {
                // Parsed on each read, not cached; any exception, including one from a null Body,
                // yields null.
                try
                {
                    return XElement.Parse(this.Body, LoadOptions.None);
                }
                catch (System.Exception)
                {
                    return null;
                }
            }
        }

        public SoftMessage()
        {
            Submessages = new List<Message>();
        }

        public SoftMessage(Message message)
        {
            Submessages = new List<Message>();

            this.Body = message.Body;
            this.Checksum = message.Checksum;
            this.ControllerID = message.ControllerID;
            this.DataType = message.DataType;
            this.DeviceID = message.DeviceID;
            this.DisplayAs = message.DisplayAs;
            this.ID = message.ID;
            this.IsNew = message.IsNew;
            this.LocalTime = message.LocalTime;
            this.LocationID = message.LocationID;
            this.MessageType = message.MessageType;
            this.Name = message.Name;
            this.Number = message.Number;
            this.Status = message.Status;
            this.Utc = message.Utc;
            this.UtcTime = message.UtcTime;

            Submessages.Add(message);
        }

        public Message GewMessage()
        {
            // Copies the same sixteen properties the constructor reads, so a round trip leaves
            // them equal.
            return new Message()
            {
                Body = this.Body,
                Checksum = this.Checksum,
                ControllerID = this.ControllerID,
                DataType = this.DataType,
                DeviceID = this.DeviceID,
                DisplayAs = this.DisplayAs,
                ID = this.ID,               
                IsNew = this.IsNew,     
                LocalTime = this.LocalTime,
                LocationID = this.LocationID,
                MessageType = this.MessageType,                
                Name = this.Name,
                Number = this.Number,                
                Status = this.Status,                
                Utc = this.Utc,
                UtcTime = this.UtcTime
            };
        }
    }
}
