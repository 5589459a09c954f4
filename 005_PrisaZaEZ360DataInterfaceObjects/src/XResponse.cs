using System;

namespace PrisaZa.EZ360DataInterface.Objects
{
    /// <summary>The <c>XResponse</c> object encapsulates the state of activities including service events and POS events and so forth within a virteil network.</summary>
    public class XResponse
    {
        /// <summary>Gets or sets the ID.</summary>
        /// <value>The ID.</value>
        public long ID { get; set; }

        /// <summary>Gets or sets the type.</summary>
        /// <value>The type.</value>
        public XRequestType Type { get; set; }

        /// <summary>Gets or sets the parser.</summary>
        /// <value>The parser.</value>
        public XParserType Parser { get; set; }

        /// <summary>Gets or sets the operation.</summary>
        /// <value>The operation.</value>
        public XOperationType Operation { get; set; }

        /// <summary>Gets and sets the message IDs.</summary>
        /// <value>Array of IDs of messages to transmit</value>
        public long[] Messages { get; set; }

        /// <summary>Gets and sets the resulting messages.</summary>
        /// <value>Collection of result messages</value>
        public XMessage[] ResultMessages { get; set; }

        /// <summary>Returns a <see cref="System.String" /> that represents this instance.</summary>
        /// <returns>A <see cref="System.String" /> that represents this instance.</returns>
        public override string ToString()
        {
            // A null Messages array is printed as a count of 0. ResultMessages is not part of the
            // text. The Type, Parser and Operation values print as enum names.
            return string.Format("[{0}: ID={1}, Type={2}, Parser={3}, Operation {4}, Messages=[{5}]]", this.GetType().Name, this.ID, this.Type, this.Parser, this.Operation, this.Messages == null ? 0 : this.Messages.Length);
        }
    }
}
