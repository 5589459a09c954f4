/*
 * Turns raw Speedline XML messages into checks, time clocks and cash operations, and later sends
 * the finished ones out through the parser event module. Parse drops duplicates and reads each
 * message body as XML. It files the message by its TicketID, or by its Message name when there is
 * no ticket. It then sets the final message statuses. A ten-minute timer calls SendChecks, which
 * works on the same three repositories that Parse fills. Only closed checks are sent, so messages
 * of checks that are still open are left WAITING and come back on a later run.
 */
using PrisaZa.EZ360Parser.PreParser.Modules;
using PrisaZa.EZ360Parser.PreParser.PreParsers.Speedline.ActionPreParsers;
using PrisaZa.EZ360Parser.PreParser.PreParsers.Speedline.Models;
using PrisaZa.BriteFen.Objects;
using PrisaZa.BriteFen.Objects.CashOperations;
using PrisaZa.BriteFen.Objects.Locations;
using PrisaZa.BriteFen.Objects.Logging;
using PrisaZa.BriteFen.Objects.Logging.Abstraction;
using PrisaZa.BriteFen.Objects.Messages;
using PrisaZa.BriteFen.Objects.Parsers;
using PrisaZa.BriteFen.Objects.Transactions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Timers;
using System.Xml.Linq;

namespace PrisaZa.EZ360Parser.PreParser.PreParsers.Speedline;

internal class SpeedlinePreParser : PreParser
{
    private readonly string path;
    /// <summary>
    /// Created in the constructor. It is started only at the end of Parse, so nothing is sent
    /// before the first batch has been grouped.
    /// </summary>
    private Timer sendTimer;
    /// <summary>
    /// Shared with the timer callback. While Parse is running it is false, and a timer tick then
    /// does nothing.
    /// </summary>
    private bool parsingFinished;
    private readonly ParserEventModule parserEventModule;
    private readonly ILogging logger = MainLogger.GetLogger;

    internal SpeedlinePreParser(Repository repository, long processId) : base(repository, processId)
    {
        CheckRepository = new CheckRepository();
        TimeClockRepository = new TimeClockRepository();
        CashOperationRepository = new CashOperationRepository();
        TransactionPreParser = new TransactionPreParser();
        TimeClockPreParser = new TimeClockPreParser();
        CashOperationPreParser = new CashOperationPreParser();
        parserEventModule = ParserEventModule.GetInstance();

        // The interval is 600000 ms, which is ten minutes between send attempts.
        sendTimer = new Timer(600000);

        sendTimer.Elapsed += SendChecks;
    }

    public CheckRepository CheckRepository { get; }
    public TimeClockRepository TimeClockRepository { get; }
    public CashOperationRepository CashOperationRepository { get; }

    public TransactionPreParser TransactionPreParser { get; }
    public TimeClockPreParser TimeClockPreParser { get; }
    public CashOperationPreParser CashOperationPreParser { get; }

    public override ParserType ParserType => ParserType.SPEEDLINE;
    protected override MessageType SupportedMessageTypes => MessageType.ALL;


    public override void BeforeParse(IEnumerable<Message> messages)
    {
        logger.Trace("Before parse operations completed.");
    }

    public override void Parse(IEnumerable<Message> messages)
    {
        parsingFinished = false;

        logger.Trace("Parser - started parsing messages");

        // Every message still in PROCESSING is retagged as MessageType.ALL, matching
        // SupportedMessageTypes.
        messages
            .Where(m => m.Status == MessageStatus.PROCESSING)
            .ForEach(m => m.MessageType = MessageType.ALL);

        // Finds checksums that occur more than once, with their counts. For example, three
        // messages with the same checksum give Count 3.
        var groupedMessages = messages
            .GroupBy(y => y.Checksum)
            .Where(z => z.Count() > 1)
            .Select(k => new {Key = k.Key, Count = k.Count()});

        if (groupedMessages.Any())
        {
            // For each duplicated checksum, all but the last matching message are marked as
            // duplicates. With Count 3, the first two are marked and only the third is parsed.
            foreach (var i in groupedMessages)
                messages
                    .Where(m => m.Checksum == i.Key)
                    .Take(i.Count - 1)
                    .ForEach(m => m.Status = MessageStatus.PREPARSER_ERROR_DUPLICATE_DATA);
        }

        foreach (var message in messages.Where(m => m.Status != MessageStatus.PREPARSER_ERROR_DUPLICATE_DATA))
        {
            XElement element = null;
            try
            {
                // A body that is not well-formed XML throws here. The message is flagged and
                // skipped, so the rest of the batch still runs.
                element = XElement.Parse(message.Body);
            }
            catch (Exception)
            {
                message.Status = MessageStatus.PREPARSER_ERROR_INVALID_XML;
                logger.Error($"Invalid xml (MessageID={message.ID}).");
                continue;
            }

            // Not supported
            if (element == null)
            {
                message.Status = MessageStatus.PREPARSER_ERROR_NOT_SUPPORTED_DATA;
                logger.Warning($"Not supported data (element is null) (MessageID={message.ID}).");
                continue;
            }

            var spyMessage = new SpyMessage
            {
                Body = element,
                RawDataID = message.ID,
                UtcTime = message.UtcTime
            };

            // CheckID defaults to 0. When TicketID is missing, "0" is parsed. When TicketID is not
            // numeric, TryParse fails and the 0 set here stays.
            spyMessage.CheckID = 0;

            if (long.TryParse(element.Element(@"TicketID")?.Value ?? "0", out var checkID))
                spyMessage.CheckID = checkID;

            spyMessage.FunctionName = element.Element(@"Message")?.Value;

            // A nonzero ticket means the message is an action on a check. Zero means a check-less
            // event that is classified by its Message name below.
            if (spyMessage.CheckID != 0)
            {
                Check check = null;
                // The first action seen for a ticket creates the check, and later actions are
                // added to that same check through UpdateCheck.
                check = CheckRepository.CheckCollection.FirstOrDefault(x => x.CheckID == spyMessage.CheckID);

                if (check == null)
                {
                    try
                    {
                        var register = GetRegister(spyMessage);
                        if (register is null)
                            logger.Warning($"No register found for checkID: {spyMessage.CheckID}");

                        // The controller is always looked up by the number 1. A missing register
                        // or controller is only logged, and the check is still added with null.
                        var controller = Location.GetController(1);
                        if (controller is null)
                            logger.Warning($"No controller found for checkID: {spyMessage.CheckID}");

                        CheckRepository.AddNewCheck(spyMessage, message?.Checksum ?? 0, message?.Utc ?? 0, Location,
                            controller, register);
                    }
                    catch (Exception e)
                    {
                        message.Status = MessageStatus.PREPARSER_ERROR_INVALID_XML;
                        logger.Error(
                            $"Invalid xml while adding new check (MessageID={message.ID}). Exception details {e.Message}.");
                        continue;
                    }
                }
                else
                {
                    try
                    {
                        CheckRepository.UpdateCheck(check, spyMessage);
                    }
                    catch (Exception e)
                    {
                        message.Status = MessageStatus.PREPARSER_ERROR_INVALID_XML;
                        logger.Error(
                            $"Invalid xml while updating existing check (MessageID={message.ID}). Exception details {e.Message}");
                        continue;
                    }
                }
            }
            else
            {
                // The Message name decides the kind. The five cash-drawer names become
                // CashOperation and the two clock names become TimeClock.
                switch (spyMessage.FunctionName)
                {
                    case @"Pay-In":
                    case @"Pay-Out":
                    case @"Drop":
                    case @"Open Bank Account":
                    case @"Close Bank Account":
                        spyMessage.Type = @"CashOperation";
                        break;

                    case @"Clock In":
                    case @"Clock Out":
                        spyMessage.Type = @"TimeClock";
                        break;

                    // Any other check-less message is marked as not supported, and the continue
                    // skips the rest of its handling.
                    default:
                        message.Status = MessageStatus.PREPARSER_ERROR_NOT_SUPPORTED_DATA;
                        continue;
                }

                try
                {
                    var register = GetRegister(spyMessage);
                    if (register is null)
                        logger.Warning($"No register found for checkID: {spyMessage.CheckID}");

                    var controller = Location.GetController(1);
                    if (controller is null)
                        logger.Warning($"No controller found for checkID: {spyMessage.CheckID}");

                    // Type was set by the switch above, so exactly one of these repositories
                    // receives the item.
                    switch (spyMessage.Type)
                    {
                        case @"TimeClock":
                            TimeClockRepository.AddNewTimeClock(spyMessage, message?.Checksum ?? 0, message?.Utc ?? 0,
                                Location,
                                controller, register);
                            break;

                        case @"CashOperation":
                            CashOperationRepository.AddNewCashOperation(spyMessage, message?.Checksum ?? 0,
                                message?.Utc ?? 0,
                                Location, controller, register);
                            break;
                    }
                }
                catch (Exception e)
                {
                    message.Status = MessageStatus.PREPARSER_ERROR_INVALID_XML;
                    logger.Error(
                        $"Invalid xml while adding new time clock (MessageID={message.ID}). Exception details {e.Message}.");
                    continue;
                }
            }
        }

        logger.Trace("Parser - finished grouping actions into collections of the same check id.");

        try
        {
            // Set before the timer starts, so the first tick after this Parse is allowed to send.
            parsingFinished = true;

            if (!sendTimer.Enabled)
                sendTimer.Start();
        }
        catch (Exception e)
        {
            logger.Error($"Error while preparsing check collection. Exception details {e.Message}");
        }

        logger.Trace("Parser - finished sending messages.");

        // Every message still in PROCESSING or WAITING becomes PARSED, including those stored in
        // the time-clock and cash-operation repositories. Error statuses set earlier are left as
        // they are.
        messages
            .Where(m => m.Status == MessageStatus.PROCESSING || m.Status == MessageStatus.WAITING)
            .ForEach(m => m.Status = MessageStatus.PARSED);


        // Collects the actions of every check not yet sent, whether it is open or closed but
        // unsent, across all runs so far.
        if (CheckRepository.CheckCollection != null)
        {
            List<SpyMessage> actionCheckCollection = new List<SpyMessage>();
            foreach (var check in CheckRepository.CheckCollection)
                if (!check.IsProcessed)
                    actionCheckCollection.AddRange(check.Actions);


            if (actionCheckCollection != null)
            {
                // Any message in this batch whose ID belongs to such an action is set back to
                // WAITING. For example, an open check with three actions from this batch leaves
                // those three messages WAITING instead of PARSED.
                var messagesStillWaitingIDs = actionCheckCollection
                    .Select(x => x.RawDataID)
                    .ToList();

                messages
                    .Where(m => messagesStillWaitingIDs.Contains(m.ID))
                    .ForEach(m => m.Status = MessageStatus.WAITING);
            }

            logger.Trace("Parser - finished marking messages as sent.");
        }
    }

    public override void AfterParse(IEnumerable<Message> messages)
    {
    }

    /// <summary>
    /// Gives the first repository register whose controller's location matches this parser's
    /// location. When none matches, it gives a new register with Number 1 and ID 1. It never
    /// returns null.
    /// </summary>
    private Register GetRegister(SpyMessage spyMessage)
    {
        Register register = null;

        // Get register
        if (Repository.Registers.Values.Any(r => r.Controller.Location.ID == Location.ID))
            register = Repository.Registers.Values.FirstOrDefault(r => r.Controller.Location.ID == Location.ID);
        else
            // Register default
            register = new Register
            {
                Number = 1,
                ID = 1
            };

        return register;
    }

    /// <summary>
    /// Timer handler. It sends closed checks, then all pending time clocks, then all pending cash
    /// operations, and removes whatever was sent from its repository.
    /// </summary>
    private void SendChecks(object sender, ElapsedEventArgs elapsedEventArgs)
    {
        // Skips the tick while Parse is still building the collections.
        if (!parsingFinished)
            return;

        if (CheckRepository.CheckCollection != null && CheckRepository.CheckCollection.Count != 0)
        {
            var count = 0;

            // The timer is paused while checks are sent, so another tick does not start during
            // this section.
            if (sendTimer.Enabled)
                sendTimer.Stop();

            // Only checks that are closed and not yet sent are turned into a transaction. Open
            // checks stay for a later tick.
            foreach (var check in CheckRepository.CheckCollection)

                if (check.IsCheckClosed && !check.IsProcessed)
                    try
                    {
                        var transaction = TransactionPreParser.PreParseTransaction(check);
                        // Collects the raw message IDs of the check's actions, leaving out entries
                        // whose RawDataID is -1, so the event can be linked back to its source
                        // messages.
                        var ids = check.Actions
                            .Where(c => !(c.RawDataID == -1))
                            .Select(c => c.RawDataID)
                            .ToArray();

                        var element = XElement.Parse(transaction.RawData);

                        parserEventModule.OnSendTransaction(ParserType, transaction, element, ids);

                        count++;
                        // Set only after the event was raised. If anything above throws, the check
                        // stays unsent and is tried again on the next tick.
                        check.IsProcessed = true;
                    }
                    catch (Exception e)
                    {
                        logger.Error(
                            $"Error while preparsing transaction of checkID: {check.CheckID}. Exception details {e.Message}");
                    }

            // Removes the sent checks. Open checks and failed ones remain in the collection.
            CheckRepository.CheckCollection.RemoveAll(c => c.IsProcessed);

            if (count != 0)
                logger.Information($"Sent {count} transactions.");

            // Restarts the timer that was paused above, before time clocks and cash operations are
            // sent.
            if (!sendTimer.Enabled)
                sendTimer.Start();
        }

        if (TimeClockRepository.TimeClockCollection != null && TimeClockRepository.TimeClockCollection.Count != 0)
        {
            var count = 0;

            // Unlike checks, every unsent time clock is sent on the first tick; there is no
            // closed-state condition.
            foreach (var timeclock in TimeClockRepository.TimeClockCollection)
                if (!timeclock.IsProcessed)
                    try
                    {
                        var tc = TimeClockPreParser.PreParseTimeClock(timeclock);
                        var element = XElement.Parse(tc.RawData);
                        parserEventModule.OnSendTimeClock(ParserType, tc, element, new[] {tc.RawDataID});
                        timeclock.IsProcessed = true;
                        count++;
                    }

                    catch (Exception e)
                    {
                        logger.Error($"Error while preparsing timeclock. Exception details {e.Message}");
                    }

            // Sent time clocks are removed. A failed one stays and is tried again on the next
            // tick.
            TimeClockRepository.TimeClockCollection.RemoveAll(c => c.IsProcessed);

            if (count != 0)
                logger.Information($"Sent {count} time clocks.");
        }

        if (CashOperationRepository.CashOperationCollection != null &&
            CashOperationRepository.CashOperationCollection.Count != 0)
        {
            var count = 0;

            // Every unsent cash operation is sent here, each linked to its own single raw message
            // ID.
            foreach (var co in CashOperationRepository.CashOperationCollection)
                if (!co.IsProcessed)
                {
                    try
                    {
                        var op = CashOperationPreParser.PreParseCashOperation(co);
                        var element = XElement.Parse(op.RawData);
                        parserEventModule.OnSendCashOperation(ParserType, op, element, new[] {op.RawDataID});
                        co.IsProcessed = true;
                        count++;
                    }
                    catch (Exception e)
                    {
                        logger.Error($"Error while preparsing cash operation. Exception details {e.Message}");
                    }
                }

            // Sent cash operations are removed. A failed one stays and is tried again on the next
            // tick.
            CashOperationRepository.CashOperationCollection.RemoveAll(c => c.IsProcessed);

            if (count != 0)
                logger.Information($"Sent {count} cash operations.");
        }
    }
}
