/*
 * Turns a message whose body is an XML event document into a SimphonyEvent. GetEvent parses the
 * body and reads the event name, local date and time, and workstation from eventHeader. It reads
 * the check number and guid from eventBody, then converts the numbers and combines the timestamp.
 * It returns null when the body can't be parsed or lacks eventHeader or eventBody.
 */
using System;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using PrisaZa.EZ360Parser.PreParser.PreParsers.MicrosSimphony.Entities;
using PrisaZa.BriteFen.Objects.Logging;
using PrisaZa.BriteFen.Objects.Logging.Abstraction;
using PrisaZa.BriteFen.Objects.Messages;

namespace PrisaZa.EZ360Parser.PreParser.PreParsers.MicrosSimphony.Creators
{
    internal class EventCreator : IEventCreator
    {
        private readonly ILogging _logger;

        public EventCreator()
        {
            _logger = MainLogger.GetLogger;
        }

        public SimphonyEvent GetEvent(Message message)
        {
            var date = "";
            var time = "";
            var registerName = "";
            var registerId = "";
            var transactionGuid = "";
            var transactionId = "";

            var body = ParseXmlBody(message.Body);

            var header = body?.Element("eventHeader");
            // This covers both an unparsable body (body is null) and a document without
            // eventHeader. Only this case is logged.
            if (header == null)
            {
                _logger.Error($"Cannot parse message body (MessageID: {message.ID})");
                return null;
            }

            var eventName = header.Element("eventName")?.Value;
            var timeStamp = header.Element("timestamp");
            if (timeStamp != null)
            {
                date = timeStamp.Element("localDate")?.Value;
                time = timeStamp.Element("localTime")?.Value;
            }

            var workstation = header.Element("workstation");
            if (workstation != null)
            {
                registerName = workstation.Element("name")?.Value;
                registerId = workstation.Element("objectNumber")?.Value;
            }

            // A BeginCheck event keeps its check under checkOpen, while all other events read it
            // from check.
            var checkElementName = "check";
            if (!string.IsNullOrEmpty(eventName) && eventName.Equals("BeginCheck"))
            {
                checkElementName = "checkOpen";
            }

            // A missing eventBody returns null without logging.
            var eventBody = body.Element("eventBody");
            if (eventBody == null)
            {
                return null;
            }

            var check = eventBody.Element(checkElementName);
            if (check != null)
            {
                transactionGuid = check.Element("guid")?.Value;
                transactionId = check.Element("checkNumber")?.Value;
            }

            // Failed parses leave 0 and DateTime.MinValue rather than throwing, so a missing check
            // number gives TransactionId 0 and a missing timestamp gives DateTime.MinValue.
            int.TryParse(transactionId, out var transactionIdI);
            int.TryParse(registerId, out var registerIdI);
            DateTime.TryParse(date, out var localDate);
            DateTime.TryParse(time, out var localTime);
            // Date and time come from separate fields: the date part of localDate plus the time of
            // day of localTime. For example, a localTime of "14:30:00" puts 14:30 on localDate's
            // day.
            var eventDateTime = localDate.Date.Add(localTime.TimeOfDay);

            return new SimphonyEvent
            {
                Message = message,
                TransactionId = transactionIdI,
                TransactionGuid = transactionGuid,
                RegisterId = registerIdI,
                RegisterName = registerName,
                Date = eventDateTime,
                Utc = message.UtcTime,
                Type = eventName,
                Body = body
            };
        }

        private static XElement ParseXmlBody(string body)
        {
            try
            {
                return XElement.Parse(body, LoadOptions.None);
            }
            catch (Exception)
            {
                // On failure, this retries with the text from the first "<opsEvent" to the end,
                // dropping anything in front. With no match, the empty string fails to parse and
                // null is returned.
                body = Regex.Match(body, "<opsEvent[\\S\\s]+").Value;

                try
                {
                    return XElement.Parse(body, LoadOptions.None);
                }
                catch (Exception)
                {
                    return null;
                }
            }
        }
    }
}
