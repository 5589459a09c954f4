/*
 * Turns a batch of messages into parsed objects, then raises one send event per object, choosing
 * the event by the object's message type. The message processor parses the whole batch first, and
 * UpdateOldCollections is called once before any object is sent. For each object, the processor's
 * UpdateMessages runs before SendObject, and its result replaces the messages sequence for the
 * next object. The object generator builds a Transaction, TimeClock or Data from the object, and
 * the event module sends it along with the object's XML and message IDs.
 */
using System;
using System.Collections.Generic;
using PrisaZa.EZ360Parser.PreParser.Modules;
using PrisaZa.EZ360Parser.PreParser.PreParsers.Focus.Models;
using PrisaZa.BriteFen.Objects;
using PrisaZa.BriteFen.Objects.Data;
using PrisaZa.BriteFen.Objects.Logging;
using PrisaZa.BriteFen.Objects.Messages;
using PrisaZa.BriteFen.Objects.Parsers;
using PrisaZa.BriteFen.Objects.Transactions;

namespace PrisaZa.EZ360Parser.PreParser.PreParsers.Focus
{
    internal class FocusPreParser : PreParser
    {
        public override ParserType ParserType => ParserType.FOCUS;

        /// <summary>
        /// These three flags are the same three types that SendObject's switch handles.
        /// </summary>
        protected override MessageType SupportedMessageTypes
            => MessageType.DATA | MessageType.TRANSACTION | MessageType.TIME_CLOCK;

        private readonly MessageProcessor _messageProcessor;
        private readonly ObjectGenerator _objectGenerator;
        private readonly ParserEventModule _parserEventModule;
        private readonly MainLogger _logger;

        public FocusPreParser(
            Repository repository,
            long processId) : base(repository, processId)
        {
            // Location is supplied by the PreParser base class, so the base constructor has set it
            // up before this line runs.
            _messageProcessor = new MessageProcessor(Location);
            _objectGenerator = new ObjectGenerator();
            _parserEventModule = ParserEventModule.GetInstance();
            _logger = MainLogger.GetLogger;
        }

        public override void Parse(IEnumerable<Message> messages)
        {
            // The whole batch is parsed before anything is sent, so a failure while sending cannot
            // undo or change the parsing of other objects.
            IList<FocusObject> parsedMessages = _messageProcessor.ParseMessages(messages);
            _messageProcessor.UpdateOldCollections();

            foreach (var val in parsedMessages)
            {
                // An error on one object is logged, its messages get an error status and the loop
                // goes on with the next.
                try
                {
                    // The updated sequence is kept, so each later object's update sees the changes
                    // made for the objects before it.
                    messages = _messageProcessor.UpdateMessages(messages, val);
                    SendObject(val);
                }
                catch (Exception e)
                {
                    _logger.Error("Message sending error.", e);
                    val.MessageCollection.UpdateStatuses(MessageStatus.PREPARSER_ERROR_INVAILD_INPUT_DATA);
                }
            }
        }

        private void SendObject(FocusObject focusObject)
        {
            // Any other type is not sent.
            switch (focusObject.MessageType)
            {
                case MessageType.TRANSACTION:
                    var transaction = _objectGenerator.GenerateObject<Transaction>(focusObject);
                    // Every event carries the same three extras: the ParserType, the object's XML
                    // element and the IDs of the messages it was built from.
                    _parserEventModule.OnSendTransaction(ParserType, transaction, focusObject.GetXelement(), focusObject.GetMessageIDs());
                    break;
                case MessageType.TIME_CLOCK:
                    var timeClock = _objectGenerator.GenerateObject<PrisaZa.BriteFen.Objects.TimeClocks.TimeClock>(focusObject);
                    _parserEventModule.OnSendTimeClock(ParserType, timeClock, focusObject.GetXelement(), focusObject.GetMessageIDs());
                    break;
                case MessageType.DATA:
                    var data = _objectGenerator.GenerateObject<Data>(focusObject);
                    _parserEventModule.OnSendData(ParserType, data, focusObject.GetXelement(), focusObject.GetMessageIDs());
                    break;
            }
        }
    }
}
