using System;

namespace PrisaZa.EZ360DataInterface.Objects
{
    /// <summary>The <c>XMessage</c> object encapsulates the state of activities including service events and POS events and so forth within a virteil network.</summary>
    public class XMessage
    {
        /// <summary>Gets or sets the ID.</summary>
        /// <value>The ID.</value>
        public long ID { get; set; }

        /// <summary>Gets or sets the environment ID.</summary>
        /// <value>The environemnt ID.</value>
        public long LocationID { get; set; }

        /// <summary>Gets or sets the device ID.</summary>
        /// <value>The device ID.</value>
        public long ControllerID { get; set; }

        /// <summary>Gets or sets the POS ID.</summary>
        /// <value>The POS ID.</value>
        public long DeviceID { get; set; }

        /// <summary>Gets or sets the number.</summary>
        /// <value>The number.</value>
        public string Number { get; set; }

        /// <summary>Gets or sets the type.</summary>
        /// <value>The type.</value>
        public XRequestType Type { get; set; }

        /// <summary>Gets or sets the parser.</summary>
        /// <value>The parser.</value>
        public XParserType Parser { get; set; }

        /// <summary>Gets or sets the body.</summary>
        /// <value>The body.</value>
        public String Body { get; set; }

        /// <summary>Gets and sets the raw data IDs.</summary>
        /// <value>Collection of IDs of raw data records</value>
        public long[] RawDataIDs { get; set; }

        /// <summary>Returns a <see cref="System.String" /> that represents this instance.</summary>
        /// <returns>A <see cref="System.String" /> that represents this instance.</returns>
        public override string ToString() 
        {
            // Writes every field for logging, including the whole Body, so a long message body
            // shows up in full in the output. Type and Parser print as their enum member names. A
            // value with no named member prints as its number. RawDataIDs is not part of the text.
            return string.Format("[{0}: ID={1}, LocationID={2}, ControllerID={3}, DeviceID={4}, Number={5}, Type={6}, Parser={7} Body={8}]", this.GetType().Name, ID, LocationID, ControllerID, DeviceID, Number, Type, Parser, Body);
        }       
    }
}
