/*
 * Parses each message body as XML and marks bodies whose root is not "B" with a "D" child as
 * having no output. It passes the parsed tree to SubPreParser, which groups its records into
 * parser objects. Each object is then published through ParserEventModule with an XML envelope
 * built here. The message status records the outcome: PARSED, PREPARSER_ERROR_NOT_OUTPUT_DATA or
 * PREPARSER_ERROR_INVALID_XML.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;

using PrisaZa.EZ360Parser.PreParser.Modules;
using PrisaZa.EZ360Parser.PreParser.PreParsers.Panasonic7900.SubParsers;
using PrisaZa.EZ360Parser.PreParser.PreParsers.Panasonic7900.Utils;
using PrisaZa.BriteFen.Objects;
using PrisaZa.BriteFen.Objects.CashOperations;
using PrisaZa.BriteFen.Objects.Logging;
using PrisaZa.BriteFen.Objects.Logging.Abstraction;
using PrisaZa.BriteFen.Objects.Messages;
using PrisaZa.BriteFen.Objects.Parsers;
using PrisaZa.BriteFen.Objects.Data;
using PrisaZa.BriteFen.Objects.Transactions;
using PrisaZa.BriteFen.Objects.TimeClocks;

namespace PrisaZa.EZ360Parser.PreParser.PreParsers.Panasonic7900 {
	internal class Panasonic7900PreParser : PreParser {

		private IXmlHelper xmlHelper;
		private ISubPreParser subPreParser;
		private readonly ParserEventModule parserEventModule;

		public override ParserType ParserType => ParserType.PANASONIC7900;
		/// <summary>
		/// Flags are combined with bitwise OR, so this one value names all four supported message
		/// kinds.
		/// </summary>
		protected override MessageType SupportedMessageTypes => MessageType.TRANSACTION | MessageType.TIME_CLOCK | MessageType.CASH_OPERATION | MessageType.DATA;

		private readonly ILogging logger = MainLogger.GetLogger;

		public Panasonic7900PreParser(Repository repository, long processId) : base(repository, processId)
		{
			this.xmlHelper = new XmlHelper();
			// SubPreParser and its sub-parsers get the same XmlHelper instance that this class
			// uses.
			this.subPreParser = new SubPreParser(xmlHelper);
			this.parserEventModule = ParserEventModule.GetInstance();
		}

		public override void Parse(IEnumerable<Message> messages)
		{
			XElement parsedMessageBody;
			foreach (var message in messages)
			{
				try
				{
					// ParseMessageBody can set the status to NOT_OUTPUT_DATA without throwing, and
					// the check below reads that status so an incomplete body is skipped rather
					// than dispatched.
					parsedMessageBody = ParseMessageBody(message);
					if(message.Status == MessageStatus.PREPARSER_ERROR_NOT_OUTPUT_DATA)
					{
						continue;
					}
					if(message != null && message.Body != null)
                    {
						SaveElement(message, parsedMessageBody);
					}
				}
				catch (Exception ex)
				{
					// Every exception in the try block lands here, including ones from SaveElement
					// and the event calls, so a message can be marked INVALID_XML after some of
					// its objects were already published.
					message.Status = MessageStatus.PREPARSER_ERROR_INVALID_XML;
					logger.Error($"{ParserType} Invalid xml (MessageID={message.ID}). {ex}, {message}", null);
				}
			}
		}

		private void SaveElement(Message message, XElement xElement) {
			// A null list means SubPreParser swallowed an exception, and it is handled the same as
			// an empty list.
			var preParserObjects = subPreParser.Parse(message, xElement, Location);

			if(preParserObjects == null || preParserObjects.Count == 0)
            {
				message.Status = MessageStatus.PREPARSER_ERROR_NOT_OUTPUT_DATA;
				return;
            }

			foreach (var preParserObject in preParserObjects)
			{
				if(preParserObject == null)
					continue;

				switch(preParserObject)
                {
					case Transaction transaction:
						// GenerateXML reparses the object's RawData, so RawData must be one
						// well-formed XML element, or the exception reaches the catch in Parse.
						parserEventModule.OnSendTransaction(ParserType, transaction, GenerateXML(transaction), new long[] { transaction.RawDataID });
						break;
					case TimeClock timeClock:
						parserEventModule.OnSendTimeClock(ParserType, timeClock, GenerateXML(timeClock), new long[] { timeClock.RawDataID });
						break;
					case CashOperation cashOperation:
						parserEventModule.OnSendCashOperation(ParserType, cashOperation, GenerateXML(cashOperation), new long[] { cashOperation.RawDataID });
						break;
					case Data data:
						// Data objects are published with the whole message body and the message
						// ID, not with the object's own RawData or RawDataID.
						parserEventModule.OnSendData(Location, ParserType, message, GeneratDataXML(message), new long[] { message.ID });
						break;
					default:
						break;
				}
			}

            // This line is reached even when some entries were null or matched no case, so PARSED
            // means a non-empty list came back.
            message.Status = MessageStatus.PARSED;
		}

		private XElement ParseMessageBody(Message message)
		{
			XElement xElement = null;

			xElement = XElement.Parse(message.Body, LoadOptions.None);

			if (!xmlHelper.CheckMessageCompleteness(xElement))
			{
				message.Status = MessageStatus.PREPARSER_ERROR_NOT_OUTPUT_DATA;
			}

			return xElement;
		}

		private XElement GenerateXML(IPreParserObject preparserObject)
		{
			var posOutput = new XElement("POSOutput", new XAttribute("vendor", Enum.GetName(typeof(ParserType), ParserType)));
			var rawData = new XElement("RawData");

			// The raw XML is parsed into a child element rather than added as a string, so it
			// appears as nested markup under RawData, not as escaped text.
			rawData.Add(XElement.Parse(preparserObject.RawData, LoadOptions.None));

			posOutput.Add(rawData);

			return posOutput;
		}

		private XElement GeneratDataXML(Message message)
		{
			var posOutput = new XElement("POSOutput", new XAttribute("vendor", Enum.GetName(typeof(ParserType), ParserType)));
			var rawData = new XElement("RawData");

			rawData.Add(XElement.Parse(message.Body, LoadOptions.None));

			posOutput.Add(rawData);

			return posOutput;
		}
	}
}
