using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace PrisaZa.EZ360DataInterface.Objects
{
    /// <summary>POS/Controller device communication packet.</summary>
    public class XPDIRequest
    {
        /// <summary>
        /// Holds the normalized text that the Type setter produces.
        /// </summary>
        string _type;

        /// <summary>
        /// Holds the normalized text that the Parser setter produces.
        /// </summary>
        string _parser;

        /// <summary>Initializes a new instance of the <see cref="XPDIRequest"/> class.</summary>
        public XPDIRequest()
        {
            // Starts with an empty collection, so callers can add messages without a null check.
            Messages = new Collection<XPDIMessage>();
        }

        /// <summary>Gets or sets a value indicating whether [message level job] is enabled.</summary>
        /// <value>
        ///   <c>true</c> if [message level job] is enabled; otherwise, <c>false</c>.</value>
        public bool MessageTrackingEnabled { get; set; }

        /// <summary>Gets or sets the type.</summary>
        /// <value>The type.</value>
        public string Type
        {
            get { return _type; }
            set
            {
                int id;
                // A numeric string becomes the XRequestType member name. Any other text, including
                // null, is stored unchanged.
                _type = Int32.TryParse(value, out id) ? ((XRequestType)id).ToString() : value;
            }
        }

        /// <summary>Gets or sets the parser.</summary>
        /// <value>The <b>parser</b>.</value>
        public string Parser
        {
            get { return _parser; }
            set
            {
                int id;
                // Works like Type, but maps numbers through XParserType instead.
                _parser = Int32.TryParse(value, out id) ? ((XParserType)id).ToString() : value;
            }
        }

        /// <summary>Gets or sets the messages.</summary>
        /// <value>The <b>messages</b>.</value>
        public ICollection<XPDIMessage> Messages { get; set; }
    }
}
