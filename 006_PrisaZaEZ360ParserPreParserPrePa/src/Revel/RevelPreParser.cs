/*
 * Turns a batch of Revel XML messages into transactions and time clocks. Parse first marks
 * duplicate checksums. It then reads each remaining message's first child element and routes order
 * actions into open checks in CheckRepository and clock actions into TimeClockRepository. Next,
 * SendChecks raises an event for each closed check and each new time clock. Both repositories live
 * as long as this instance, so an order left open in one batch keeps collecting actions in the
 * next, and its messages end the call as WAITING. Sent items are flagged IsProcessed and are
 * removed at the start of the following Parse call.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using PrisaZa.EZ360Parser.PreParser.PreParsers.Revel.Models;
using PrisaZa.BriteFen.Objects;
using PrisaZa.BriteFen.Objects.Locations;
using PrisaZa.BriteFen.Objects.Logging;
using PrisaZa.BriteFen.Objects.Logging.Abstraction;
using PrisaZa.BriteFen.Objects.Messages;
using PrisaZa.BriteFen.Objects.Parsers;
using System.Collections.Generic;
using PrisaZa.EZ360Parser.PreParser.Modules;
using PrisaZa.EZ360Parser.PreParser.PreParsers.Revel.ActionPreParsers;
using PrisaZa.EZ360Parser.PreParser.PreParsers.Sicom.Models;
using PrisaZa.BriteFen.Objects.Transactions;
// ReSharper disable once PossibleInvalidOperationException

namespace PrisaZa.EZ360Parser.PreParser.PreParsers.Revel
{
    // ReSharper disable once InconsistentNaming
    internal class RevelPreParser : PreParser
    {
        private readonly string path;
        /// <summary>
        /// Receives each built transaction and time clock in SendChecks, through OnSendTransaction
        /// and OnSendTimeClock.
        /// </summary>
        private readonly ParserEventModule parserEventModule;

        private readonly ILogging logger = MainLogger.GetLogger;
        internal RevelPreParser(Repository repository, long processId) : base(repository, processId)
        {
            // Created once per instance, so checks and time clocks persist across Parse calls
            // until they are sent and cleared.
            CheckRepository = new CheckRepository();
            TimeClockRepository = new TimeClockRepository();
            TransactionPreParser = new TransactionPreParser();
            TimeClockPreParser = new TimeClockPreParser();
            parserEventModule = ParserEventModule.GetInstance();
        }

        public CheckRepository CheckRepository { get; }

        public TimeClockRepository TimeClockRepository { get; }

        public TransactionPreParser TransactionPreParser { get; }

        public TimeClockPreParser TimeClockPreParser { get; }

        public override ParserType ParserType => ParserType.REVEL;

        protected override MessageType SupportedMessageTypes => (MessageType.TRANSACTION | MessageType.TIME_CLOCK);

        public override void BeforeParse(IEnumerable<Message> messages)
        {
            logger.Trace("Before parse operations completed.");
        }

        public override void Parse(IEnumerable<Message> messages)
        {
            logger.Trace("Parser - started parsing messages");
            // Every message still in PROCESSING is tagged with both types, because one batch can
            // carry order and clock actions alike.
            messages.Where(m => m.Status == MessageStatus.PROCESSING).ForEach(m => m.MessageType = (MessageType.TRANSACTION | MessageType.TIME_CLOCK));
            // Grouping covers every passed message whatever its status. The query is lazy and is
            // evaluated again by Any and by the loop.
            var duplications = messages.GroupBy(y => y.Checksum).Where(z => z.Count() > 1).Select(k => new { Key = k.Key, Count = k.Count() });
            if (duplications.Any()) 
            {
                // All but the last message of each checksum, in enumeration order, are marked
                // duplicate. With three messages sharing a checksum, the first two are marked and
                // the third goes on to be parsed.
                foreach (var i in duplications)
                    messages.Where(m => m.Checksum == i.Key).Take(i.Count - 1).ForEach(m => m.Status = MessageStatus.PREPARSER_ERROR_DUPLICATE_DATA);
            }

            // Items sent during an earlier call are dropped here. Unsent ones stay, so an open
            // check can gain actions from this batch.
            CheckRepository.CheckCollection.RemoveAll(c => c.IsProcessed);
            TimeClockRepository.TimeClockCollection.RemoveAll(c => c.IsProcessed);

            // Grouping messages to checks
            foreach (var rawData in messages.Where(m => m.Status != MessageStatus.PREPARSER_ERROR_DUPLICATE_DATA))
            {
                // Each message not marked duplicate is handled here, whatever other status it
                // holds.
                SpyMessage spyMessage;
                XElement message = null;
                try
                {
                    message = XElement.Parse(rawData.Body);
                   
                    // The payload is the root's first child node. If that node is not an element,
                    // the cast throws and the message is marked invalid XML; if the root has no
                    // children, the result is null.
                    message = (XElement)message.FirstNode;
                }
                catch (Exception)
                {
                    rawData.Status = MessageStatus.PREPARSER_ERROR_INVALID_XML;
                    logger.Error($"Invalid xml (MessageID={rawData.ID}).");
                    continue;
                }

                if (message == null)
                {
                    rawData.Status = MessageStatus.PREPARSER_ERROR_NOT_SUPPORTED_DATA;
                    logger.Warning($"Not supported data (element is null) (MessageID={rawData.ID}).");
                    continue;
                }

                spyMessage = new SpyMessage { Body = message, RawDataID =rawData.ID, UtcTime = rawData.UtcTime };

                spyMessage.CheckID = 0;

                long parsedTemp;

                // A missing OrderNumber parses as 0, and an unparseable one leaves CheckID at 0;
                // order actions with CheckID 0 are rejected below.
                if (long.TryParse(message?.Element("OrderNumber")?.Value ?? "0", out parsedTemp))
                    spyMessage.CheckID = parsedTemp;

                spyMessage.FunctionName = message?.Element("FunctionName")?.Value;

                // Matching uses the upper-cased name, so casing in the XML does not matter; a
                // missing FunctionName falls to the default case.
                switch ((spyMessage.FunctionName ?? string.Empty).ToUpperInvariant())
                {
                    case "CLOSE ORDER":
                    case "SEND ORDER":
                    case "START ORDER":
                    case "ADD ITEM":
                    case "ADD PAYMENT":
                    case "UPDATE ORDER":
                    case "UPDATE ITEM":
                    case "VOID ITEM":
                    case "REFUND PAYMENT":
                    case "RECALL ORDER":
                        // Without an order number the action cannot be tied to a check, so the
                        // message is marked invalid XML and nothing is stored.
                        if (spyMessage.CheckID != 0)
                        {
                            // Searching for existing check
                            Check check = null;

                            // Only open checks match, so an action carrying the ID of a check
                            // closed earlier starts a new check.
                            check = CheckRepository.CheckCollection.FirstOrDefault(x => x.CheckID == spyMessage.CheckID && !x.IsCheckClosed);

                            // There is no existing check - creating new check
                            if (check == null)
                            {
                                try
                                {
                                    var register = GetRegister(spyMessage);
                                    if (register == null)
                                        logger.Warning($"No register found for checkID: {spyMessage.CheckID}");
                                    // A missing controller only logs a warning; the check is still
                                    // created with a null controller.
                                    var controller = Location.GetController(1);
                                    if (controller == null)
                                        logger.Warning($"No controller found for checkID: {spyMessage.CheckID}");
                                    CheckRepository.AddNewCheck(spyMessage, rawData?.Checksum ?? 0, rawData?.Utc ?? 0, Location, controller, register);
                                    // ReSharper disable once CatchAllClause
                                }
                                catch (Exception e)
                                {
                                    // Any failure while building the check marks the message
                                    // invalid XML and skips it.
                                    rawData.Status = MessageStatus.PREPARSER_ERROR_INVALID_XML;

                                    logger.Error($"Invalid xml while adding new check (MessageID={rawData.ID}). Exception details {e.Message}.");
                                    continue;
                                }
                            }
                            else
                            {
                                // Adding to existing check

                                try
                                {
                                    // Appending the action also recomputes IsCheckClosed, so a
                                    // Close Order here closes the check for SendChecks.
                                    CheckRepository.UpdateCheck(check, spyMessage);
                                    // ReSharper disable once CatchAllClause
                                }
                                catch (Exception e)
                                {
                                    rawData.Status = MessageStatus.PREPARSER_ERROR_INVALID_XML;
                                    logger.Error($"Invalid xml while updating existing check (MessageID={rawData.ID}). Exception details {e.Message}");
                                    continue;
                                }
                            }
                        }
                        else
                        {
                            rawData.Status = MessageStatus.PREPARSER_ERROR_INVALID_XML;
                        }

                        break;

                    case "USER CLOCK IN":
                    case "USER CLOCK OUT":

                        try
                        {
                            var register = GetRegister(spyMessage);
                            if (register == null)
                                logger.Warning($"No register found for checkID: {spyMessage.CheckID}");
                            var controller = Location.GetController(1);
                            if (controller == null)
                                logger.Warning($"No controller found for checkID: {spyMessage.CheckID}");
                            // Clock actions do not need an order number, and each one is stored as
                            // its own TimeClockAction without looking for an earlier one.
                            TimeClockRepository.AddNewTimeClock(spyMessage, rawData?.Checksum ?? 0, rawData?.Utc ?? 0, Location, controller, register);
                            continue;
                            // ReSharper disable once CatchAllClause
                        }
                        catch (Exception e)
                        {
                            rawData.Status = MessageStatus.PREPARSER_ERROR_INVALID_XML;

                            logger.Error($"Invalid xml while adding new time clock (MessageID={rawData.ID}). Exception details {e.Message}.");
                            continue;
                        }
                    default:
                        // Unknown function names leave the message unused and flag it as not
                        // supported.
                        rawData.Status = MessageStatus.PREPARSER_ERROR_NOT_SUPPORTED_DATA;
                        break;
                }
            }

            logger.Trace("Parser - finished grouping actions into collections of the same check id.");

            try
            {
                // Failures are caught here so that the status updates below still run.
                SendChecks(messages);
            }
            // ReSharper disable once CatchAllClause
            catch (Exception e)
            {
                logger.Error($"Error while preparsing check collection. Exception details {e.Message}");
            }

            logger.Trace("Parser - finished sending messages.");

            // Marking message as parsed
            messages.Where(m => m.Status == MessageStatus.PROCESSING || m.Status == MessageStatus.WAITING).ForEach(m => m.Status = MessageStatus.PARSED);

            {
                // Messages still in PROCESSING or WAITING have just been marked PARSED. Those
                // whose IDs belong to an action of an unsent check, whether still open or failed
                // in sending, are switched back to WAITING.
                var messagesStillWaiting = new List<SpyMessage>();

                foreach (var check in CheckRepository.CheckCollection)
                {
                    if (check.IsProcessed)
                        continue;
                    messagesStillWaiting.AddRange(check.Actions);
                }

                if (messagesStillWaiting != null)
                {
                    var messagesStillWaitingIDs = messagesStillWaiting.Select(x => x.RawDataID).ToList();

                    // For example, a message holding the Add Item of an order still open at the
                    // end of this batch ends the call as WAITING, not PARSED.
                    messages.Where(m => messagesStillWaitingIDs.Contains(m.ID)).ForEach(m => m.Status = MessageStatus.WAITING);

                }

                logger.Trace("Parser - finished marking messages as sent.");
            }


        }

        public override void AfterParse(IEnumerable<Message> messages)
        {
        }

        /// <summary>
        /// Returns the first register whose controller belongs to the current Location. When no
        /// register matches, it builds a new one with Number 1 and ID 1.
        /// </summary>
        private Register GetRegister(SpyMessage spyMessage)
        {
            Register register = null;

            if (Repository.Registers.Values.Any(r => r.Controller.Location.ID == Location.ID))
            {
                register = Repository.Registers.Values.FirstOrDefault(r => r.Controller.Location.ID == Location.ID);
            }
            else
            {
                register = new Register
                {
                    Number = 1,
                    ID = 1
                };
            }

            return register;
        }

        private void SendChecks(IEnumerable<Message> messages)
        {
            // Only checks that are closed and not yet processed are sent. Each is converted by
            // TransactionPreParser and its raw XML is parsed back into an element. The event then
            // receives the IDs of all its actions except any equal to -1.
            if (CheckRepository.CheckCollection != null && CheckRepository.CheckCollection.Count != 0)
            {
                var sentTransactions = 0;
                foreach (var sendTransaction in CheckRepository.CheckCollection)
                {
                    if (sendTransaction.IsCheckClosed && !sendTransaction.IsProcessed)
                    {
                        try
                        {
                            var transaction = TransactionPreParser.PreParseTransaction(sendTransaction);

                            var relatedRawData = sendTransaction.Actions.Where(c => c.RawDataID != -1).Select(c => c.RawDataID).ToArray();
                            var message = XElement.Parse(transaction.RawData);
                            parserEventModule.OnSendTransaction(ParserType, transaction, message, relatedRawData);
                            sentTransactions++;
                            // IsProcessed is set only after the event returns. A check whose
                            // conversion or event throws therefore stays unsent and is tried again
                            // on the next Parse call, and its messages stay WAITING.
                            sendTransaction.IsProcessed = true;
                            // ReSharper disable once CatchAllClause
                        }
                        catch (Exception e)
                        {
                            logger.Error($"Error while preparsing transaction of checkID: {sendTransaction.CheckID}. Exception details {e.Message}");
                        }
                    }
                }

                if (sentTransactions != 0)
                {
                    logger.Information($"Sent {sentTransactions} transactions.");
                }
            }

            // Every unsent time clock is sent with its own source message ID as the only related
            // ID.
            if (TimeClockRepository.TimeClockCollection != null && TimeClockRepository.TimeClockCollection.Count != 0)
            {
                var sentTimeClocks = 0;
                foreach (var timeClockAction in TimeClockRepository.TimeClockCollection)
                {
                    if (!timeClockAction.IsProcessed)
                    {
                        try
                        {
                            var timeClock = TimeClockPreParser.PreParseTimeClock(timeClockAction);

                            var message = XElement.Parse(timeClock.RawData);
                            parserEventModule.OnSendTimeClock(ParserType, timeClock, message, new[] { timeClock.RawDataID });

                            // As with checks, a failure leaves IsProcessed false, so the action is
                            // tried again on the next call.
                            timeClockAction.IsProcessed = true;
                            sentTimeClocks++;
                        }
                        // ReSharper disable once CatchAllClause
                        catch (Exception e)
                        {
                            logger.Error($"Error while preparsing timeclock. Exception details {e.Message}");
                        }
                    }
                }

                if (sentTimeClocks != 0)
                {
                    logger.Information($"Sent {sentTimeClocks} time clocks.");
                }
            }
        }
    }
}
