/*
 * Turns one message whose body is a JSON object into a WinRest object. It parses the body, wraps
 * an indented copy of the JSON in a Transaction/Raw XML element, and reads the document number,
 * process id and event kind. The event kind decides whether the object is later sent as a
 * transaction, stored as an action or rejected as data. Any failure is logged, gives the message
 * an invalid-JSON status and returns null, so callers must check for null.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using PrisaZa.EZ360Parser.PreParser.PreParsers.WinRest.Models;
using PrisaZa.BriteFen.Objects.Logging.Abstraction;
using PrisaZa.BriteFen.Objects.Logging;
using PrisaZa.BriteFen.Objects.Messages;

namespace PrisaZa.EZ360Parser.PreParser.PreParsers.WinRest.Creators
{
    internal class WinRestObjectCreator : IWinRestObjectCreator
    {
        private readonly ILogging _logger;

        public WinRestObjectCreator()
        {
            _logger = MainLogger.GetLogger;
        }
        public IWinRestObject Create(Message message)
        {
            try
            {
                var jWinRestObject = JObject.Parse(message.Body);
                // The Raw child keeps the full JSON as text, and events attached later are
                // appended after it.
                var xWinRestObject = new XElement("Transaction",
                    new XElement("Raw", jWinRestObject.ToString(Formatting.Indented)));

                var number = GetNumber(jWinRestObject);
                var messageType = GetMessageType(jWinRestObject);
                var process =  GetProcess(jWinRestObject);

                // SourceIds starts with only this message's ID; AttachEvents later adds the IDs of
                // the matched events.
                return new WinRestObject
                {
                    Message = message,
                    Body = message.Body,
                    Number = number,
                    MessageType = messageType,
                    XElement = xWinRestObject,
                    Process = process,
                    SourceIds = new List<long>{ message.ID }
                };
            }
            catch (Exception exception)
            {
                _logger.Error("Error while preparing WinRest transaction object", exception);
                // The status is set before null is returned, and the caller, which skips null
                // objects, leaves this status in place.
                message.Status = MessageStatus.PREPARSER_ERROR_INVALID_JSON;
                return null;
            }
        }

        private static long GetProcess(JObject jWinRestObject)
        {
            return jWinRestObject.Value<long>("process");
        }

        private static MessageType GetMessageType(JObject jWinRestObject)
        {
            var eventName = jWinRestObject.GetValue("event_name")?.ToString();
            switch (eventName)
            {
                case "SaleTransaction":
                case "RefundTransaction":
                case "CancelSaleTransaction":
                case "CancelRefundTransaction":
                    return MessageType.TRANSACTION;
                case "CashDrawerOpen":
                    // An opened cash drawer counts as a transaction only when it is not marked
                    // justified; a justified opening is treated as data.
                    return IsDrawerOpenJustified(jWinRestObject)
                        ? MessageType.DATA
                        : MessageType.TRANSACTION;
                case "ProductAdd":
                case "ProductRemove" :
                case "DiscountOffer":
                    return MessageType.ACTION;
                default:
                    return MessageType.DATA;
            }
        }

        private string GetNumber(JObject element)
        {
            var number = element.GetValue("document_number") ?? "";

            if (!string.IsNullOrWhiteSpace(number.ToString()))
            {
                var splittedDocumentNumber = number.ToString().Split('/');

                // Only the part after the first slash counts, and only if it parses as an int:
                // "A/123" gives "123" and "A/12/3" gives "12", while "123" or "A/B" give "0".
                if (splittedDocumentNumber.Length > 1 && int.TryParse(splittedDocumentNumber[1], out var _))
                {
                    return splittedDocumentNumber[1];
                }
            }

            return "0";
        }

        private static bool IsDrawerOpenJustified(JObject cashDrawerEvent)
        {
            return cashDrawerEvent.Value<bool>("justified");
        }
    }
}
