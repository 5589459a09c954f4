using System;

namespace PrisaZa.EZ360DataInterface.Objects
{
    /// <summary>POS/Controller device communication message.</summary>
    public class XPDIMessage
    {
        /// <summary>
        /// Holds the normalized text that the Type setter produces.
        /// </summary>
        string _type;

        /// <summary>Gets or sets the type.</summary>
        /// <value>The <b>type</b>.</value>
        public string Type
        {
            get { return _type; }
            set
            {
                int id;
                // A numeric string is replaced by the XRequestType member name for that number.
                // Digits with no matching member stay digits, because enum ToString prints the
                // number. Non-numeric text, including null, is stored unchanged.
                _type = Int32.TryParse(value, out id) ? ((XRequestType)id).ToString() : value;
            }
        }

        /// <summary>Gets or sets the x location ID.</summary>
        /// <value>The x location ID.</value>
        public long LocationID { get; set; }

        /// <summary>Gets or sets the number.</summary>
        /// <value>The <b>number</b>.</value>
        public string Number { get; set; }
        
        /// <summary>Gets or sets the controller ID.</summary>
        /// <value> <b>controller device id</b> </value>
        public long ControllerID { get; set; }
        /// <summary>Gets or sets the body.</summary>
        /// <value> Message content </value>
        public string Body { get; set; }

        /// <summary>Gets and sets the raw data IDs.</summary>
        /// <value>Collection of IDs of raw data records</value>
        public long[] RawDataIDs { get; set; }
    }
}
