namespace PrisaZa.EZ360ControlCenterService.DataModel.Communication
{
    using System;

    /// <summary>
    /// Message recipient enum
    /// </summary>
    public enum MessageReceipient
    {
        /// <summary>
        /// Members take implicit values from 0 upward, so inserting or reordering members changes
        /// the number of every later one and breaks any stored or serialized value.
        /// </summary>
        DC,
        Controller,
        Service,
        DCService,
        DCStatus,
        Video,
        DCNode,
        Status
    }

    /// <summary>
    /// Message type enum
    /// </summary>
    public enum MessageType
    {
        /// <summary>
        /// Values are implicit from 0; Regular is the default when a message leaves MessageType
        /// unset, and adding members anywhere but the end renumbers the rest.
        /// </summary>
        Regular,
        Control,
        DCNode,
        Video,
        Install
    }

    /// <summary>
    /// Holds information for sender/receipient of message
    /// </summary>
    public class MessageProtocolUser
    {
        /// <summary>
        /// Gets or sets the system id.
        /// </summary>
        /// <value>
        /// The system unique identifier.
        /// </value>
        public long? SystemID { get; set; }

        /// <summary>
        /// Gets or sets the location id.
        /// </summary>
        /// <value>
        /// The location unique identifier.
        /// </value>
        public long? LocationID { get; set; }

        /// <summary>
        /// Gets or sets the controller id.
        /// </summary>
        /// <value>
        /// The controller unique identifier.
        /// </value>
        public long? ControllerID { get; set; }

        /// <summary>
        /// Gets or sets the service version unique identifier.
        /// </summary>
        /// <value>
        /// The service version unique identifier.
        /// </value>
        public long? ServiceVersionID { get; set; }

        /// <summary>
        /// Gets or sets the service suffix unique identifier.
        /// </summary>
        /// <value>
        /// The service suffix unique identifier.
        /// </value>
        public long? ServiceSuffixID { get; set; }

        /// <summary>
        /// Gets or sets the service unique identifier.
        /// </summary>
        /// <value>
        /// The service unique identifier.
        /// </value>
        public long? ServiceID { get; set; }

        /// <summary>
        /// Gets or sets the connection unique identifier.
        /// </summary>
        /// <value>
        /// The connection unique identifier.
        /// </value>
        public Guid? ConnectionID { get; set; }

        /// <summary>
        /// Gets or sets the message receipient.
        /// </summary>
        /// <value>
        /// The message receipient.
        /// </value>
        public MessageReceipient MessageRecipient { get; set; }
    }

    /// <summary>
    /// Holds information that will be received form app. that uses connectivity lib
    /// </summary>
    public class MessageProtocolv2
    {
        /// <summary>
        /// Gets or sets the request unique identifier.
        /// </summary>
        /// <value>
        /// The request unique identifier.
        /// </value>
        public Guid RequestGuid { get; set; }

        /// <summary>
        /// Gets or sets the sender.
        /// </summary>
        /// <value>
        /// The sender.
        /// </value>
        public MessageProtocolUser Sender { get; set; }

        /// <summary>
        /// Gets or sets the recipient.
        /// </summary>
        /// <value>
        /// The recipient.
        /// </value>
        public MessageProtocolUser Recipient { get; set; }

        /// <summary>
        /// Gets or sets the type of the message.
        /// </summary>
        /// <value>
        /// The type of the message.
        /// </value>
        public MessageType MessageType { get; set; }

        /// <summary>
        /// Gets or sets the message subject.
        /// </summary>
        /// <value>
        /// The message subject.
        /// </value>
        public string Subject { get; set; }

        /// <summary>
        /// Gets or sets the message body.
        /// </summary>
        /// <value>
        /// The message body.
        /// </value>
        public Object Body { get; set; }

        /// <summary>
        /// To messages the protocolv1.
        /// </summary>
        /// <returns></returns>
        public MessageProtocol ToMessageProtocolv1()
        {
            // Converts the v2 envelope to the v1 shape. The sender is not carried over, and the v1
            // fields RequestID, UserID and ApplicationID stay at 0.
            MessageProtocol msg = new MessageProtocol()
            {
                RequestGUID = RequestGuid,
                MessageSubject = Subject,
                MessageBody = Body,
                MessageType = MessageType
            };

            // With no recipient, every address field keeps its default: 0 for the non-nullable
            // ids, an empty Guid for the connection, null for service and suffix, and DC as the
            // recipient kind.
            if(Recipient != null)
            {
                // Only values that are present are copied, so a null id here leaves the matching
                // v1 field at its default instead of failing on Value.
                if(Recipient.ConnectionID.HasValue)
                {
                    // RequestConnectionID is a non-nullable Guid, so a missing connection becomes
                    // Guid.Empty, not null.
                    msg.RequestConnectionID = Recipient.ConnectionID.Value;
                }

                if (Recipient.ControllerID.HasValue)
                {
                    // ControllerID, LocationID, SystemID and ServiceVersionID are non-nullable
                    // longs in v1, so a missing value is indistinguishable from an id of 0.
                    msg.ControllerID = Recipient.ControllerID.Value;
                }

                if (Recipient.LocationID.HasValue)
                {
                    msg.LocationID = Recipient.LocationID.Value;
                }

                if (Recipient.SystemID.HasValue)
                {
                    msg.SystemID = Recipient.SystemID.Value;
                }

                if (Recipient.ServiceID.HasValue)
                {
                    // ServiceID and ServiceSuffixID are nullable in v1 too, so these two checks
                    // only skip an assignment that would have given the same null.
                    msg.ServiceID = Recipient.ServiceID.Value;
                }

                if (Recipient.ServiceSuffixID.HasValue)
                {
                    msg.ServiceSuffixID = Recipient.ServiceSuffixID.Value;
                }

                if (Recipient.ServiceVersionID.HasValue)
                {
                    msg.ServiceVersionID = Recipient.ServiceVersionID.Value;
                }

                // Copied without a check because the recipient kind is never null; an unset value
                // arrives as DC, the first member.
                msg.MessageReciepient = Recipient.MessageRecipient;
            }

            // A new object is returned on every call; later edits to this v2 instance do not reach
            // it, though Body is the same object reference.
            return msg;
        }
    }

    /// <summary>
    /// Holds information for sender of message
    /// </summary>
    public class SenderInfo
    {
        /// <summary>
        /// Gets or sets the sender service identifier.
        /// </summary>
        /// <value>
        /// The sender service identifier.
        /// </value>
        public long? SenderServiceID { get; set; }

        /// <summary>
        /// Gets or sets the sender recipient identifier.
        /// </summary>
        /// <value>
        /// The sender recipient identifier.
        /// </value>
        public MessageReceipient SenderRecipientID { get; set; }
    }

    /// <summary>
    /// Holds information that will be sent to app. that uses connectivity lib
    /// </summary>
    public class MessageProtocol
    {
        /// <summary>
        /// Gets or sets the request identifier.
        /// </summary>
        /// <value>
        /// The request identifier.
        /// </value>
        public long RequestID { get; set; }

        /// <summary>
        /// Gets or sets the request unique identifier.
        /// </summary>
        /// <value>
        /// The request unique identifier.
        /// </value>
        public Guid RequestGUID { get; set; }

        /// <summary>
        /// Gets or sets the request connection unique identifier.
        /// </summary>
        /// <value>
        /// The request connection unique identifier.
        /// </value>
        public Guid RequestConnectionID { get; set; }

        /// <summary>
        /// Gets or sets the user unique identifier.
        /// </summary>
        /// <value>
        /// The user unique identifier.
        /// </value>
        public long UserID { get; set; }

        /// <summary>
        /// Gets or sets the system id.
        /// </summary>
        /// <value>
        /// The system unique identifier.
        /// </value>
        public long SystemID { get; set; }

        /// <summary>
        /// Gets or sets the location id.
        /// </summary>
        /// <value>
        /// The location unique identifier.
        /// </value>
        public long LocationID { get; set; }

        /// <summary>
        /// Gets or sets the controller id.
        /// </summary>
        /// <value>
        /// The controller unique identifier.
        /// </value>
        public long ControllerID { get; set; }

        /// <summary>
        /// Gets or sets the service version unique identifier.
        /// </summary>
        /// <value>
        /// The service version unique identifier.
        /// </value>
        public long ServiceVersionID { get; set; }

        /// <summary>
        /// Gets or sets the service suffix unique identifier.
        /// </summary>
        /// <value>
        /// The service suffix unique identifier.
        /// </value>
        public long? ServiceSuffixID { get; set; }

        /// <summary>
        /// Gets or sets the service unique identifier.
        /// </summary>
        /// <value>
        /// The service unique identifier.
        /// </value>
        public long? ServiceID { get; set; }

        /// <summary>
        /// Gets or sets the application unique identifier.
        /// </summary>
        /// <value>
        /// The application unique identifier.
        /// </value>
        public long ApplicationID { get; set; }

        /// <summary>
        /// Gets or sets the message subject.
        /// </summary>
        /// <value>
        /// The message subject.
        /// </value>
        public string MessageSubject { get; set; }

        /// <summary>
        /// Gets or sets the message reciepient.
        /// </summary>
        /// <value>
        /// The message reciepient.
        /// </value>
        public MessageReceipient MessageReciepient { get; set; }

        /// <summary>
        /// Gets or sets the type of the message.
        /// </summary>
        /// <value>
        /// The type of the message.
        /// </value>
        public MessageType MessageType { get; set; }

        /// <summary>
        /// Gets or sets the message body.
        /// </summary>
        /// <value>
        /// The message body.
        /// </value>
        public Object MessageBody { get; set; }
    }
}
