using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using PrisaZa.BriteFen.Objects;
using PrisaZa.BriteFen.Objects.CashOperations;
using PrisaZa.BriteFen.Objects.Logging;
using PrisaZa.BriteFen.Objects.Logging.Abstraction;
using PrisaZa.BriteFen.Objects.Messages;
using PrisaZa.BriteFen.Objects.Parsers;
using PrisaZa.BriteFen.Objects.Parsers.Events;
using PrisaZa.BriteFen.Objects.Transactions;
using PrisaZa.EZ360Parser.PreParser.Modules;
using PrisaZa.EZ360Parser.PreParser.PreParsers.Sicom.Models;
using PrisaZa.EZ360Parser.PreParser.PreParsers.Sicom.PreParsers;
using PrisaZa.EZ360Parser.PreParser.PreParsers.Sicom.PreParsers.Helpers;

namespace PrisaZa.EZ360Parser.PreParser.PreParsers.Sicom
{
    /// <summary>
    /// Pre-parser for Sicom XML messages. An Order child is grouped into a TransactionGroup by
    /// TransactionPreParser, which raises the sends; a Skim child is sent at once as a cash drop.
    /// </summary>
    internal class SicomPreParser : PreParser
    {
        private readonly ILogging logger = MainLogger.GetLogger;
        private readonly ParserEventModule parserEventModule;
        private readonly CashDropHelper cashDropHelper = new CashDropHelper();

        /// <summary>
        /// The same collection is handed to TransactionPreParser and to every SicomMessage, so a
        /// group removed on served is gone from both. It lives as long as the parser, so an order
        /// can be completed by a later batch.
        /// </summary>
        private readonly ICollection<TransactionGroup> groups = new List<TransactionGroup>();

        internal SicomPreParser(Repository repository, long processId) : base(repository, processId)
        {
            parserEventModule = ParserEventModule.GetInstance();

            TransactionPreParser = new TransactionPreParser(groups, repository);
            TransactionPreParser.SendEvent += TransactionPreParser_SendEvent;
        }

        public TransactionPreParser TransactionPreParser { get; }

        public override ParserType ParserType => ParserType.SICOM;

        protected override MessageType SupportedMessageTypes => MessageType.TRANSACTION | MessageType.ACTION | MessageType.CASH_OPERATION;

        /// <summary>
        /// Messages are handled in ID order. Whatever is still PROCESSING at the end becomes PARSED;
        /// statuses set by the helpers (duplicate, no register, ...) are kept.
        /// </summary>
        public override void Parse(IEnumerable<Message> messages)
        {
            var orderedMessages = messages.OrderBy(m => m.ID).ToList();

            foreach (var message in orderedMessages)
            {
                XElement body;
                try
                {
                    body = XElement.Parse(message.Body);
                }
                catch (Exception)
                {
                    message.Status = MessageStatus.PREPARSER_ERROR_INVALID_XML;
                    logger.Error($"Invalid xml (MessageID={message.ID}).");
                    continue;
                }

                var sicomMessage = new SicomMessage
                {
                    Location = Location,
                    Groups = groups,
                    Repository = Repository,
                    BaseMessage = message
                };

                try
                {
                    if (body.Element("Order") != null)
                    {
                        TransactionPreParser.ParseTransaction(sicomMessage);
                    }
                    else if (body.Element("Skim") != null)
                    {
                        ParseCashDrop(sicomMessage, body);
                    }
                    else
                    {
                        message.Status = MessageStatus.PREPARSER_ERROR_NOT_SUPPORTED_DATA;
                        logger.Warning($"Not supported data <{body.Name}> (MessageID={message.ID}).");
                    }
                }
                catch (Exception e)
                {
                    message.Status = MessageStatus.PREPARSER_ERROR_INVAILD_INPUT_DATA;
                    logger.Error($"Error during parsing message (MessageID={message.ID}).", e);
                }
            }

            orderedMessages.Where(m => m.Status == MessageStatus.PROCESSING).ForEach(m => m.Status = MessageStatus.PARSED);
        }

        /// <summary>
        /// A cash drop without a register is not sent; the helper has already set the message
        /// status.
        /// </summary>
        private void ParseCashDrop(SicomMessage message, XElement body)
        {
            var cashDrop = new CashDrop
            {
                Checksum = message.BaseMessage.Checksum,
                RawData = message.BaseMessage.Body,

                Utc = message.BaseMessage.Utc,
                UtcTime = message.BaseMessage.UtcTime,
                LocalTime = message.BaseMessage.LocalTime,
                Location = Location,

                RawDataID = message.BaseMessage.ID
            };

            if (!cashDropHelper.SetCashDropRegister(cashDrop, message, body))
            {
                return;
            }

            cashDropHelper.SetCashDropEmployee(cashDrop, message, body);
            cashDropHelper.SetCashDropManager(cashDrop, message, body);
            cashDropHelper.SetCashDropDate(cashDrop, message, body);
            cashDropHelper.SetCashDropNet(cashDrop, message, body);

            parserEventModule.OnSendCashOperation(ParserType, cashDrop, XElement.Parse(cashDrop.RawData), new[] { cashDrop.RawDataID });
        }

        private void TransactionPreParser_SendEvent(object sender, PreParserTransactionGroupEventArgs e)
        {
            if (e.Kind == "Transaction")
            {
                parserEventModule.OnSendTransaction(ParserType, e.TransactionGroup, e.Transaction);
            }
            else
            {
                parserEventModule.OnSendAction(ParserType, e.TransactionGroup, e.Transaction);
            }
        }
    }
}
