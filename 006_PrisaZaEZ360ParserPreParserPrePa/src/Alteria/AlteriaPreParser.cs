/*
 * Reads each incoming message's XML body into an intermediate object and turns it into a
 * transaction, time-clock or cash-operation record. Each record is stamped with the message's
 * times and the pre-parser's Location. It then raises the matching parser event, passing the
 * parsed element and the message ID, and marks the message parsed. One try block wraps the whole
 * loop. If any message throws, the error is logged once and the remaining messages are not
 * processed; earlier messages stay marked PARSED.
 */
using System;
using System.Collections.Generic;
using PrisaZa.EZ360Parser.PreParser.Modules;
using PrisaZa.EZ360Parser.PreParser.PreParsers.Alteria.Creators;
using PrisaZa.EZ360Parser.PreParser.PreParsers.Alteria.Creators.Interfaces;
using PrisaZa.EZ360Parser.PreParser.PreParsers.Alteria.Entities;
using PrisaZa.BriteFen.Objects;
using PrisaZa.BriteFen.Objects.CashOperations;
using PrisaZa.BriteFen.Objects.Logging;
using PrisaZa.BriteFen.Objects.Messages;
using PrisaZa.BriteFen.Objects.Parsers;
using PrisaZa.BriteFen.Objects.TimeClocks;
using PrisaZa.BriteFen.Objects.Transactions;

namespace PrisaZa.EZ360Parser.PreParser.PreParsers.Alteria
{
    internal class AlteriaPreParser : PreParser
    {
        private readonly MainLogger _logger;
        private readonly ParserEventModule _parserEventModule;
        private readonly IAlteriaObjectCreator _alteriaObjectCreator;
        private readonly IPreParserObjectCreator _preParserObjectCreator;

        public AlteriaPreParser(
            Repository repository,
            long processId)
            : base(
                repository,
                processId)
        {
            _logger = MainLogger.GetLogger;
            _parserEventModule = ParserEventModule.GetInstance();
            _alteriaObjectCreator = new AlteriaObjectCreator();
            // Location is read from the base class once, here, so every record built later carries
            // that same value.
            _preParserObjectCreator = new PreParserObjectCreator(Location);
        }

        /// <summary>
        /// This value is passed into every event raised by SendObject, so all three events report
        /// ParserType.UNKNOWN.
        /// </summary>
        public override ParserType ParserType => ParserType.UNKNOWN;

        public override void Parse(IEnumerable<Message> messages)
        {
            try
            {
                foreach (var message in messages)
                {
                    var alteriaObject = _alteriaObjectCreator.Create(message);

                    SendObject(alteriaObject);

                    // The status is set only after SendObject returns, so a message whose creation
                    // or event call throws is not marked PARSED.
                    message.Status = MessageStatus.PARSED;
                }
            }
            catch (Exception ex)
            {
                _logger.Error("Parser encountered an error.", ex);
            }
        }

        /// <summary>
        /// The three types are combined as bit flags with a bitwise OR.
        /// </summary>
        protected override MessageType SupportedMessageTypes =>
            MessageType.TRANSACTION |
                MessageType.TIME_CLOCK |
                MessageType.CASH_OPERATION;

        private void SendObject(IAlteriaObject alteriaObject)
        {
            // A message whose type attribute mapped to UNKNOWN matches no case and raises no
            // event, but the loop still marks it PARSED.
            switch (alteriaObject.MessageType)
            {
                case MessageType.TRANSACTION:
                    var transaction = _preParserObjectCreator
                        .Create<Transaction>(alteriaObject);

                    _parserEventModule
                        .OnSendTransaction(
                            ParserType,
                            transaction,
                            alteriaObject.XElement,
                            new[] { alteriaObject.Message.ID });
                    break;
                case MessageType.TIME_CLOCK:
                    var timeClock = _preParserObjectCreator
                        .Create<TimeClock>(alteriaObject);

                    _parserEventModule
                        .OnSendTimeClock(
                            ParserType,
                            timeClock,
                            alteriaObject.XElement,
                            new[] { alteriaObject.Message.ID });
                    break;
                case MessageType.CASH_OPERATION:
                    var cashOperation = _preParserObjectCreator
                        .Create<CashOperation>(alteriaObject);

                    _parserEventModule
                        .OnSendCashOperation(
                            ParserType,
                            cashOperation,
                            alteriaObject.XElement,
                            new[] { alteriaObject.Message.ID });
                    break;
            }
        }
    }
}
