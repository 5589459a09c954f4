/*
 * Parses a message body as XML, takes each child of Resto/FiscalDate, and sends each one as a
 * separate Data object with its POSOutput wrapper through the parser event module. Parse drives
 * the flow: the XmlProcessor locates the elements, the generator builds MDData and Data, the
 * output generator wraps the raw XML, and SendData publishes the result. Failures set the message
 * status and are logged rather than thrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using PrisaZa.EZ360Parser.PreParser.Modules;
using PrisaZa.EZ360Parser.PreParser.PreParsers.MaitreD.DataGenerators;
using PrisaZa.EZ360Parser.PreParser.PreParsers.MaitreD.Models;
using PrisaZa.EZ360Parser.PreParser.PreParsers.MaitreD.XMLProcessor;
using PrisaZa.BriteFen.Objects.Data;
using PrisaZa.BriteFen.Objects.Locations;
using PrisaZa.BriteFen.Objects.Logging;
using PrisaZa.BriteFen.Objects.Logging.Abstraction;
using PrisaZa.BriteFen.Objects.Messages;
using PrisaZa.BriteFen.Objects.Parsers;
using PrisaZa.BriteFen.Objects.Transactions;

namespace PrisaZa.EZ360Parser.PreParser.PreParsers.MaitreD.Processor
{
    internal class MessageProcessor : IMessageProcessor
    {
        private readonly ILogging logger;
        private readonly ParserType parserType;
        private readonly IXmlProcessor xmlProcessor;
        private readonly IPreParserObjectGenerator preParserObjectGenerator;
        private readonly IPosOutputGenerator posOutputGenerator;
        private readonly ParserEventModule parserEventModule;

        /// <summary>
        /// One XmlProcessor is shared with the object generator, so element lookup and number
        /// extraction use the same instance.
        /// </summary>
        public MessageProcessor(Location location, ParserType parserType)
        {
            logger = MainLogger.GetLogger;
            this.parserType = parserType;
            parserEventModule = ParserEventModule.GetInstance();
            xmlProcessor = new XmlProcessor();
            preParserObjectGenerator = new PreParserObjectGenerator(location, xmlProcessor);
            posOutputGenerator = new PosOutputGenerator(parserType);
        }

        /// <summary>
        /// Only a PROCESSING status is replaced, so a status set by an earlier failure is kept.
        /// </summary>
        public void UpdateStatus(Message message)
        {
            if (message.Status == PrisaZa.BriteFen.Objects.Messages.MessageStatus.PROCESSING)
            {
                message.Status = PrisaZa.BriteFen.Objects.Messages.MessageStatus.PARSED;
            }
        }

        public void Parse(Message message)
        {
            // On malformed XML this returns null and sets PREPARSER_ERROR_INVALID_XML.
            // GetDataFromXElement then returns null too, so the else branch below runs and logs
            // the error.
            XElement xElement = xmlProcessor.GetXElement(message);

            var mdObjects = xmlProcessor.GetDataFromXElement(xElement);
            if (mdObjects != null)
            {
                PrepareAndSendData(mdObjects, message);
            }
            else
            {
                message.Status = PrisaZa.BriteFen.Objects.Messages.MessageStatus.PREPARSER_ERROR_INVALID_XML;
                logger.Error("Error while parsing xml.");
            }
        }

        private void PrepareAndSendData(IEnumerable<XElement> xElements, Message message)
        {
            // Only the last element carries the message ID; for three elements, the IDs sent are
            // 0, 0 and message.ID.
            var checkTag = xElements.LastOrDefault();
            long id = 0;

            foreach (var xElement in xElements)
            {
                // XElement does not overload ==, so this is a reference comparison against the
                // last element.
                if (checkTag == xElement)
                {
                    id = message.ID;
                }

                var preparedData = PrepareData(xElement, message);
                // No value means PrepareData caught an exception and already set the status; the
                // loop goes on with the next element.
                if (preparedData.HasValue)
                {
                    SendData(preparedData.Value.preParserObject, preparedData.Value.posoutput, id);
                }
            }
        }

        private (PrisaZa.BriteFen.Objects.Transactions.IPreParserObject preParserObject, XElement posoutput)? PrepareData(XElement element, Message message)
        {
            try
            {
                var mdData = preParserObjectGenerator.GenerateMDModel(element, message);
                var preParserObject = preParserObjectGenerator.GeneratePreParserObject(mdData);
                var posOutput = posOutputGenerator.GeneratDataXML(message, preParserObject);
                return (preParserObject, posOutput);
            }
            catch (Exception e)
            {
                // The status is overwritten for every failing element, but elements already sent
                // are not withdrawn.
                message.Status = PrisaZa.BriteFen.Objects.Messages.MessageStatus.PREPARSER_ERROR_INVAILD_INPUT_DATA;
                logger.Error("Error while extracting data.", e);
            }

            return null;
        }

        private void SendData(IPreParserObject preParserObject, XElement posoutput, long id)
        {
            // Only Data instances are published; any other object, or null, is dropped without a
            // log entry.
            switch (preParserObject)
            {
                case Data data:
                    parserEventModule.OnSendData(parserType, data, posoutput, new[] { id });
                    break;
            }
        }
    }
}
