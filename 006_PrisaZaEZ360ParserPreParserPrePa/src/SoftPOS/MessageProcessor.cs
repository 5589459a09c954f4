/*
 * Parses one SoftMessage's XML body: each direct child of the root element is typed by its element
 * name and handed to a new strategy object that builds and publishes a domain object. The gap
 * between the message time and the sender's SendTimeUTC attribute is computed once per message and
 * passed to every strategy. Invalid XML and unsupported child types are handled by logging and by
 * setting error statuses on the wrapper's Submessages, which are the original messages.
 */
namespace PrisaZa.EZ360Parser.PreParser.PreParsers.SoftPOS
{
    using System;

    using PrisaZa.BriteFen.Objects.Messages;
    using PrisaZa.BriteFen.Objects.Logging;
    using PrisaZa.BriteFen.Objects.Logging.Abstraction;
    using PrisaZa.EZ360Parser.PreParser.PreParsers.SoftPOS.Strategies;
    using System.Xml.Linq;

    /// <summary>
    /// Processes messages for passed message
    /// </summary>
    internal class MessageProcessor
    {
        private readonly ILogging _logger;
        private readonly SoftPOSPreParser _baseParser;

        public MessageProcessor(SoftPOSPreParser baseParser)
        {
            _baseParser = baseParser;
            _logger = MainLogger.GetLogger;
        }

        /// <summary>
        /// Checks message body and parse message content depends on message type
        /// </summary>
        /// <param name="message"></param>
        internal bool ParseMessage(SoftMessage message)
        {
            // XmlBody re-parses Body on every read, so this check, the time gap and the element
            // list each parse the text anew.
            if (message.XmlBody != null)
            {
                var diferenceBetweenTimeStamps = GetSenderTimeDifference(message);
                var bodies = message.XmlBody.Elements();

                foreach (var body in bodies)
                {
                    var messageType = GetMessageType(body, message);
                    IObjectPreParser parser = GetParsingStrategy(messageType, message);

                    if (parser != null)
                    {
                        parser.Parse(body, message, diferenceBetweenTimeStamps);
                    }
                }

                // True whenever the body is valid XML, even if no child had a usable type;
                // MessageListHandler only uses false to start or keep joining fragments.
                return true;
            }
            else
            {
                _logger.Error($"Message body cannot be recognised. Invaild XML (MessageID: {message.ID}).");
                message.Submessages.ForEach(s => s.Status = MessageStatus.PREPARSER_ERROR_INVALID_XML);
            }

            return false;
        }

        /// <summary>
        /// Gets proper parsing strategy for message
        /// </summary>
        /// <param name="messageType"></param>
        /// <param name="message"></param>
        private IObjectPreParser GetParsingStrategy(MessageType messageType, SoftMessage message)
        {
            // Null means the child is skipped; HEARTBEAT gives null with no log or status change.
            IObjectPreParser parser = null;

            switch (messageType)
            {
                case MessageType.CASH_OPERATION:
                    parser = new CashOperationsPreParser(_baseParser);
                    break;
                case MessageType.TIME_CLOCK:
                    parser = new TimeClockPreParser(_baseParser);
                    break;
                case MessageType.TRANSACTION:
                    parser = new TransactionPreParser(_baseParser);
                    break;
                case MessageType.IMAGE:
                case MessageType.TRANSACTION_VECTORS:
                    _logger.Error($"Unsupported message type. (MessageID: {message.ID})");
                    // Unsupported and unknown types mark every submessage of the whole message,
                    // not only this child, so one such child keeps the message from becoming
                    // PARSED.
                    message.Submessages.ForEach(s => s.Status = MessageStatus.PREPARSER_ERROR_NOT_SUPPORTED_MESSAGE_TYPE); 
                    break;
                case MessageType.HEARTBEAT:
                    break;
                case MessageType.UNKNOWN:
                default:
                    _logger.Error($"Unknown message type. (MessageID: {message.ID})");
                    message.Submessages.ForEach(s => s.Status = MessageStatus.PREPARSER_ERROR_NOT_SUPPORTED_MESSAGE_TYPE);
                    break;
            }

            return parser;
        }

        private MessageType GetMessageType(XElement body, SoftMessage message)
        {
            var messageType = MessageType.UNKNOWN;
            // XName.ToString includes the namespace in braces, so a namespaced element never
            // matches these plain names and ends up UNKNOWN.
            var root = body.Name.ToString();

            switch (root)
            {
                case "Order":
                    messageType = MessageType.TRANSACTION;
                    break;
                case "TimeClock":
                    messageType = MessageType.TIME_CLOCK;
                    break;
                case "CashOperation":
                    messageType = MessageType.CASH_OPERATION;
                    break;
                default:
                    // Such names are logged here and again by the default case of
                    // GetParsingStrategy.
                    _logger.Error($"Unknown message body root node: {root} Invaild XML (MessageID: {message.ID}).");
                    break;
            }

            return messageType;
        }

        /// <summary>
        /// Calculates difference between register transaction creation and register/waiter sent time
        /// </summary>
        /// <param name="xmlMessage"></param>
        /// <returns></returns>
        private double GetSenderTimeDifference(SoftMessage xmlMessage)
        {
            // A missing or unparseable attribute leaves senderUtcTime at DateTimeOffset.MinValue,
            // which the check below turns into a result of 0.
            DateTimeOffset.TryParse(xmlMessage.XmlBody?.Attribute("SendTimeUTC")?.Value, out DateTimeOffset senderUtcTime);
            var difference = xmlMessage.UtcTime - senderUtcTime.UtcDateTime;

            if (senderUtcTime != DateTimeOffset.MinValue && xmlMessage.UtcTime != DateTime.MinValue)
            {
                // Example: message UtcTime 12:00:05 and SendTimeUTC 12:00:00Z give 5000; a sender
                // time later than the message time gives a negative value.
                return difference.TotalMilliseconds;                
            }

            return 0;
        }
    }
}
