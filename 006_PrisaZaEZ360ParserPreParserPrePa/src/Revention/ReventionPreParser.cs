/*
 * Runs the Revention pipeline for one batch. The collector groups messages into objects, the
 * interpreter tags each object as time clock or transaction, and each object becomes a domain
 * object that is raised through the parser event module with its XML and message IDs. The
 * collector instance lives as long as the preparser, so events buffered without a flush carry over
 * into the next Parse call. An exception is logged and not rethrown; when one occurs, Clear is not
 * reached and the collected objects stay in the list.
 */
using PrisaZa.BriteFen.Objects;
using PrisaZa.BriteFen.Objects.Logging;
using PrisaZa.BriteFen.Objects.Messages;
using PrisaZa.BriteFen.Objects.Parsers;
using PrisaZa.BriteFen.Objects.Transactions;
using PrisaZa.EZ360Parser.PreParser.Modules;
using PrisaZa.EZ360Parser.PreParser.PreParsers.Revention.Utilities;
using System;
using System.Collections.Generic;

namespace PrisaZa.EZ360Parser.PreParser.PreParsers.Revention
{
    internal class ReventionPreParser : PreParser
    {
        private readonly MainLogger _logger;
        private readonly ParserEventModule _parserEventModule;
        private readonly MessageCollector _messageCollector;
        private readonly MessageInterpreter _messageInterpreter;
        private readonly ObjectGenerator _objectGenerator;

        public ReventionPreParser(Repository repository, long processId)
            : base(repository, processId)
        {
            _logger = MainLogger.GetLogger;
            _parserEventModule = ParserEventModule.GetInstance();
            _messageCollector = new MessageCollector();
            _messageInterpreter = new MessageInterpreter();
            // Location is inherited from the PreParser base and read once here, so every generated
            // object carries that same value.
            _objectGenerator = new ObjectGenerator(Location);
        }

        public override ParserType ParserType => ParserType.REVENTION;

        /// <summary>
        /// DATA is listed, but the interpreter here only ever assigns TIME_CLOCK or TRANSACTION.
        /// </summary>
        protected override MessageType SupportedMessageTypes => MessageType.TRANSACTION | MessageType.DATA | MessageType.TIME_CLOCK;

        public override void Parse(IEnumerable<Message> messages)
        {
            try
            {
                _messageCollector.CollectMessages(messages);
                _messageInterpreter.InterpretMessageTypes(_messageCollector.ReventionObjects);

                foreach (var reventionObject in _messageCollector.ReventionObjects)
                {
                    SendObject(reventionObject);
                }
                // Clearing keeps the same objects from being sent again on the next call. Events
                // still waiting in the collector's buffer are not touched.
                _messageCollector.ReventionObjects.Clear();
            }
            catch (Exception e)
            {
                _logger.Error("Parser encountered an error.", e);
            }
        }
        private void SendObject(Models.ReventionObject reventionObject)
        {
            var messageType = reventionObject.MessageType;
            // Only these three exact values send anything; any other MessageType, including a
            // combination of flags, is silently skipped.
            switch (messageType)
            {
                case MessageType.TRANSACTION:
                    var transaction = _objectGenerator.GenerateObject<Transaction>(reventionObject);
                    _parserEventModule.OnSendTransaction(ParserType, transaction, reventionObject.GetXelement(), reventionObject.GetMessageIDs());
                    break;
                case MessageType.TIME_CLOCK:
                    var timeClock = _objectGenerator.GenerateObject<BriteFen.Objects.TimeClocks.TimeClock>(reventionObject);
                    _parserEventModule.OnSendTimeClock(ParserType, timeClock, reventionObject.GetXelement(), reventionObject.GetMessageIDs());
                    break;
                case MessageType.DATA:
                    var data = _objectGenerator.GenerateObject<BriteFen.Objects.Data.Data>(reventionObject);
                    _parserEventModule.OnSendData(ParserType, data, reventionObject.GetXelement(), reventionObject.GetMessageIDs());
                    break;
            }
        }
    }
}
