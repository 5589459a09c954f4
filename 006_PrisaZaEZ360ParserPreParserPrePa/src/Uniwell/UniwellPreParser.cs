using PrisaZa.EZ360Parser.PreParser.Modules;
using PrisaZa.BriteFen.Objects;
using PrisaZa.BriteFen.Objects.Data;
using PrisaZa.BriteFen.Objects.Logging;
using PrisaZa.BriteFen.Objects.Messages;
using PrisaZa.BriteFen.Objects.Parsers;
using PrisaZa.BriteFen.Objects.TimeClocks;
using PrisaZa.BriteFen.Objects.Transactions;
using PrisaZa.EZ360Parser.PreParser.PreParsers.Uniwell.Models;
using System.Collections.Generic;
using System;

namespace PrisaZa.EZ360Parser.PreParser.PreParsers.Uniwell
{
    internal class UniwellPreParser : PreParser
    {
        private readonly MessageProcessor _messageProcessor;

        private readonly ObjectGenerator _objectGenerator;

        private readonly ParserEventModule _parserEventModule;

        private readonly MainLogger _logger;

        internal UniwellPreParser(Repository repository, long processId) : base(repository, processId)
        {
            _messageProcessor = new MessageProcessor(Location);
            _objectGenerator = new ObjectGenerator();
            _parserEventModule = ParserEventModule.GetInstance();
            _logger = MainLogger.GetLogger;
        }

        public override ParserType ParserType => ParserType.UNIWELL;

        protected override MessageType SupportedMessageTypes => MessageType.TRANSACTION | MessageType.DATA;

        /// <summary>
        /// A failure in one object is logged and its messages get an error status, so the others
        /// are still sent; the remaining messages are marked processed afterwards.
        /// </summary>
        public override void Parse(IEnumerable<Message> messages)
        {
            var uniwellObjects = _messageProcessor.ParseMessages(messages);

            foreach (var uniwellObject in uniwellObjects)
            {
                try
                {
                    SendObject(uniwellObject);
                }
                catch (Exception ex)
                {
                    _logger.Error("Message sending error.", ex);
                    uniwellObject.Messages.ForEach(x => x.Status = MessageStatus.PREPARSER_ERROR_INVAILD_INPUT_DATA);
                }
            }

            // Messages still held in open groups are also marked processed here, even before their
            // object is sent.
            _messageProcessor.UpdateMessages(messages);
        }

        private void SendObject(UniwellObject uniwellObject)
        {
            // Types without a case are dropped silently; ParseMessages itself only produces
            // UTransaction and Data.
            switch (uniwellObject.MessageType)
            {
                case MessageType.TRANSACTION:
                    var uTransaction = _objectGenerator.GenerateObject<Transaction>(uniwellObject);
                    _parserEventModule.OnSendTransaction(ParserType, uTransaction, uniwellObject.GetXElement(), uniwellObject.GetMessageIDs());
                    break;
                case MessageType.TIME_CLOCK:
                    var uTimeClock = _objectGenerator.GenerateObject<TimeClock>(uniwellObject);
                    _parserEventModule.OnSendTimeClock(ParserType, uTimeClock, uniwellObject.GetXElement(), uniwellObject.GetMessageIDs());
                    break;
                case MessageType.DATA:
                    var uData = _objectGenerator.GenerateObject<Data>(uniwellObject);
                    _parserEventModule.OnSendData(ParserType, uData, uniwellObject.GetXElement(), uniwellObject.GetMessageIDs());
                    break;
            }
        }
    }
}
