using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace PrisaZa.EZ360DataInterface.Objects
{
    /// <summary>The <c>XRequest</c> object encapsulates the state of a POS/Controller device communication request.</summary>
    public class XRequest
    {
        /// <summary>Initializes a new instance of the <see cref="XRequest" /> class.</summary>
        public XRequest()
        {
            // Starts with an empty collection, so callers can add messages and ToString can count
            // them.
            this.Messages = new Collection<XMessage>();
            // New requests default to CREATE unless the caller sets another operation.
            this.Operation = XOperationType.CREATE;
            // Message content is not requested back unless a caller opts in.
            ReturnMessagesContent = false;
        }

        /// <summary>Gets or sets the identifier.</summary>
        /// <value>The <b>identifier</b>.</value>
        public long ID { get; set; }

        /// <summary>Gets or sets the type.</summary>
        /// <value>The <b>type</b>.</value>
        public XRequestType Type { get; set; }

        /// <summary>Gets or sets the parser.</summary>
        /// <value>The <b>parser</b>.</value>
        public XParserType Parser { get; set; }

        /// <summary>Gets or sets the operation.</summary>
        /// <value>The <b>operation</b>.</value>
        public XOperationType Operation { get; set; }
        
        /// <summary>Gets or sets the messages.</summary>
        /// <value>The <b>messages</b>.</value>
        public ICollection<XMessage> Messages { get; set; }

        /// <summary>
        /// Defaults to false in the constructor.
        /// </summary>
        public bool ReturnMessagesContent { get; set; }

        /// <summary>Returns a <see cref="System.String" /> that represents this instance.</summary>
        /// <returns>A <see cref="System.String" /> that represents this instance.</returns>
        public override string ToString()
        {
            // Only the message count is printed, not the message content. Messages must be
            // non-null here, because Count is read without a check.
            return string.Format("[{0}: ID={1}, Type={2}, Parser={3}, Operation {4}, Messages=[{5}]]", this.GetType().Name, this.ID, this.Type, this.Parser, this.Operation, this.Messages.Count);
        }
    }
}
