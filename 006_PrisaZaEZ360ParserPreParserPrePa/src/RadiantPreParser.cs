/*
 * Groups an ordered stream of raw Radiant printer messages into data sets, hands each finished set
 * to a sub-parser, and publishes the result through the parser event module along with an XML copy
 * of the raw lines. ParserLoop walks the messages by ascending ID and keeps three shared lists:
 * messages inside a started set (true), messages outside one (false), and blank, marker or failed
 * messages (empty), whose IDs are merged in when a set closes. When a boundary, time clock, cash
 * drop, report or transaction is detected, a Handle method cleans the set, parses and saves it,
 * then clears the lists. These lists are instance fields, so a set that is still open at the end
 * of one Parse call carries into the next call.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using System.Xml.Serialization;
using System.Data.Common;
using PrisaZa.EZ360Parser.PreParser.PreParsers.Radiant.Helpers;
using PrisaZa.BriteFen.Objects;
using PrisaZa.BriteFen.Objects.Logging.Abstraction;
using PrisaZa.BriteFen.Objects.Logging;
using PrisaZa.BriteFen.Objects.Transactions;
using PrisaZa.BriteFen.Objects.TimeClocks;
using PrisaZa.BriteFen.Objects.CashOperations;
using PrisaZa.BriteFen.Objects.Messages;
using PrisaZa.EZ360Parser.PreParser.Modules;
using PrisaZa.EZ360Parser.PreParser.PreParsers.Radiant.Enums;
using PrisaZa.BriteFen.Objects.Parsers;
using PrisaZa.EZ360Parser.PreParser.PreParsers.Radiant.Dictionaries.ExternalMethods;
using PrisaZa.EZ360Parser.PreParser.PreParsers.Radiant.SubPreParsers;
using PrisaZa.BriteFen.Objects.Reports;

namespace PrisaZa.EZ360Parser.PreParser.PreParsers
{
	class RadiantPreParser : PreParser
	{
		/// <summary>
		/// Decides where non-failed messages go: into trueDataSet when true, falseDataSet
		/// otherwise. It is set by a start marker, after a time clock, or by a body containing
		/// "Ph:".
		/// </summary>
		private bool hasBeginning;
		private ISubPreParser subPreParser;

		private readonly ILogging logger = MainLogger.GetLogger;
		private readonly ParserEventModule parserEventModule;
		private DictionariesOperations dataOperations;
		private StringsCleaner stringsCleaner;

		/// <summary>
		/// Holds lines collected after a start marker. falseDataSet holds lines seen without one.
		/// emptyDataSet holds blank, marker and failed messages whose IDs still travel with the
		/// next set that closes.
		/// </summary>
		private List<Message> trueDataSet;
		private List<Message> emptyDataSet;
		private List<Message> falseDataSet;


		public RadiantPreParser(Repository repository, long processId) : base(repository, processId)
		{
			dataOperations = new DictionariesOperations();
			stringsCleaner = new StringsCleaner();
			subPreParser = new SubPreParser(stringsCleaner);

			trueDataSet = new List<Message>();
			falseDataSet = new List<Message>();
			emptyDataSet = new List<Message>();

			parserEventModule = ParserEventModule.GetInstance();
		}

		#region Requirement Paremeters
		public override ParserType ParserType => ParserType.RADIANT;
		protected override MessageType SupportedMessageTypes => MessageType.DATA | MessageType.TRANSACTION | MessageType.REPORT;
		#endregion

		#region Before Parse
		public override void BeforeParse(IEnumerable<Message> messages)
        {
			//Clear unwanted characters and strings
			messages = stringsCleaner.ClearUnwantedCharacters(messages);
		}
		#endregion

		/// <summary>
		/// An exception that escapes the loop flags every message still PROCESSING as not
		/// supported. Failures inside the Handle methods are caught there instead and mark only
		/// that set's ids.
		/// </summary>
		public override void Parse(IEnumerable<Message> messages)
		{
			long[] ids = null;

			try
			{
				ParserLoop(messages, ref ids);
				UpdateStatus(messages, false);
			}
			catch (Exception ex)
			{
				logger.Error($"{ParserType} Validation error, mesages ids: {messages.FirstOrDefault().ID} - {messages.LastOrDefault().ID}. {ex}, {messages.FirstOrDefault()}.");
				UpdateStatus(messages, true);
			}
		}

		/// <summary>
		/// Strips \c hex characters from the set in place, asks DataValidator which DataType the
		/// set is, then saves it. Exceptions propagate to the calling Handle method, which logs
		/// them and marks the ids as invalid input.
		/// </summary>
		private void ChooseParseType(List<Message> dataSet, long[] ids)
		{
			try
            {
				//Clear all data from unwanted \c characters
				stringsCleaner.ClearHexCharacters(dataSet);

				var dataType = DataValidator.SpecifyParseType(dataSet);

				SaveElement(dataSet, dataType, ids);
			}
			catch (Exception ex)
			{
				throw ex;
			}
		}

		/// <summary>
		/// Routes the sub-parser's object by its runtime type to the matching event, each carrying
		/// the raw lines as XML. A null result or an unrecognised type sends nothing. The caller's
		/// list is cleared here, so it is empty once this returns.
		/// </summary>
		private void SaveElement(List<Message> dataSet, DataType dataType, long[] ids)
		{
			IPreParserObject preParserObject = subPreParser.Parse(dataSet, Location, dataType);

			if (preParserObject != null)
			{
				switch (preParserObject)
				{
					case Transaction transaction:
						parserEventModule.OnSendTransaction(ParserType, transaction, GenerateXML(dataSet, transaction, dataType), ids);
						break;
					case TimeClock timeClock:
						parserEventModule.OnSendTimeClock(ParserType, timeClock, GenerateXML(dataSet, timeClock, dataType), ids);
						break;
					case CashOperation cashOperation:
						parserEventModule.OnSendCashOperation(ParserType, cashOperation, GenerateXML(dataSet, cashOperation, dataType), ids);
						break;
					case Report report:
						ChooseSender(dataSet, report, dataType, ids);
						break;
					default:
						break;
				}
			}
			ids = null;
			dataSet.Clear();
		}

        /// <summary>
        /// Summary reports go out as reports with raw lines only. Any other data type goes out as
        /// data, whose XML also embeds the serialized report.
        /// </summary>
        private void ChooseSender(List<Message> dataSet, IPreParserObject preParserObject, DataType dataType, long[] ids)
		{
			switch (preParserObject)
			{
				case Report report:
                    {
						if (dataType == DataType.Summary)
						{
							parserEventModule.OnSendReport(ParserType, report, GenerateXML(dataSet, report, dataType), ids);
							break;
						}
                        else
                        {
							parserEventModule.OnSendData(ParserType, report, GenerateDataXML(dataSet, report, dataType), ids);
							break;
						}
					}
			}
		}

		private void ParserLoop(IEnumerable<Message> messages, ref long[] ids)
        {
			// Tracks the position in the ordered sequence so the next message can be peeked at
			// during the transaction check.
			int index = -1;
			
			// Ordering by ID puts the printer lines back in sequence; the lookahead at index + 1
			// reads this same ordered sequence.
			messages = messages.OrderBy(x => x.ID);

			foreach (var message in messages)
			{
				index++;
				// Blank bodies never join a set, but their IDs are kept for the raw-data list of
				// the next set.
				if(string.IsNullOrEmpty(message.Body))
                {
					emptyDataSet.Add(message);
					continue;
				}
				// A start marker is itself kept out of the set and switches routing to
				// trueDataSet.
				if (dataOperations.BeginningOfTheDataSet(message.Body, trueDataSet.Count(), true))
                {
					emptyDataSet.Add(message);
					hasBeginning = true;
					continue;
				}
				if (hasBeginning)
				{
					if (string.IsNullOrEmpty(message.Body))
								emptyDataSet.Add(message);
					else if (CheckIfFailedMessage(message.Body))
						emptyDataSet.Add(message);
					else
						trueDataSet.Add(message);

					// Time clocks are checked first once more than three lines are held. A match
					// consumes the clock lines, leaves hasBeginning true, and skips the end-marker
					// checks for this message.
					if (trueDataSet.Count > 3 && DataValidator.CheckIfTimeCLock(trueDataSet, out var timeClock))
					{
						ids = DataValidator.GetRawDataIds(timeClock, emptyDataSet);
						HandleTimeClock(messages, message, timeClock, ids);
						continue;
					}

					// An end marker closes the set. Whether the same line also starts a new set
					// decides if the following lines stay in trueDataSet.
					if (dataOperations.EndOfTheDataSet(message.Body, trueDataSet.Count)) //End of the true data set
					{
						hasBeginning = dataOperations.BeginningOfTheDataSet(message.Body, trueDataSet.Count, false);

						ids = DataValidator.GetRawDataIds(trueDataSet, emptyDataSet);

						HandleTrueDataSet(messages, message, ids, "Data");
					}
					else if (trueDataSet.Count > 5 && DataValidator.CheckIfCashDrop(trueDataSet, message))
                    {
						// Reached when more than five lines are held and the current message marks
						// a cash drop; the report check below needs more than eight lines.
						ids = DataValidator.GetRawDataIds(trueDataSet, emptyDataSet);

						HandleTrueDataSet(messages, message, ids, "Cashdrop");
					}
					else if (trueDataSet.Count > 8 && DataValidator.CheckIfReport(trueDataSet, message))
                    {
						ids = DataValidator.GetRawDataIds(trueDataSet, emptyDataSet);

						HandleTrueDataSet(messages, message, ids, "Report");
					}
				}
				else
				{

					// Outside a started set, the same routing fills falseDataSet, and the
					// detectors below run against it.
					if(string.IsNullOrEmpty(message.Body))
						emptyDataSet.Add(message);
					else if (CheckIfFailedMessage(message.Body))
						emptyDataSet.Add(message);
					else
						falseDataSet.Add(message);

					// Unlike the true branch, a time clock match here does not skip the later
					// checks, so the same message can still close a cash drop or report.
					if (falseDataSet.Count > 3 && DataValidator.CheckIfTimeCLock(falseDataSet, out var timeClock))
                    {
						ids = DataValidator.GetRawDataIds(timeClock, emptyDataSet);
						HandleTimeClock(messages, message, timeClock, ids);
					}

					if(falseDataSet.Count > 5 && DataValidator.CheckIfCashDrop(falseDataSet, message))
                    {
						ids = DataValidator.GetRawDataIds(falseDataSet, emptyDataSet);

						HandleFalseDataSet(messages, message, ids, "Cashdrop");
					}
					else if(falseDataSet.Count > 8 && DataValidator.CheckIfReport(falseDataSet, message))
                    {
						ids = DataValidator.GetRawDataIds(falseDataSet, emptyDataSet);

						HandleFalseDataSet(messages, message, ids, "Report");
					}
					else if (falseDataSet.Count > 8 && DataValidator.CheckIfTransaction(falseDataSet))
					{
						// A recognised transaction closes at an end marker; otherwise the next
						// message decides.
						if (dataOperations.EndOfTheDataSet(message.Body, falseDataSet.Count))
						{
							ids = DataValidator.GetRawDataIds(falseDataSet, emptyDataSet);

							HandleFalseDataSet(messages, message, ids, "Transaction");
						}
                        else
                        {
							//If it's timeclock message that contains a transaction
							var timeclockHolder = messages.ElementAtOrDefault(index + 1);

							// If the next line mentions "Clock", the transaction is closed now and
							// the current message is put back into the emptied set so that it
							// opens the following set.
							if (timeclockHolder != null && timeclockHolder.Body.Contains("Clock"))
							{
								ids = DataValidator.GetRawDataIds(falseDataSet, emptyDataSet);

								HandleFalseDataSet(messages, message, ids, "Transaction");

								falseDataSet.Add(message);
							}
                            else
                            {
								// Otherwise a next line without "$" closes the transaction. When
								// there is no next message, the set stays open.
								if (timeclockHolder != null && !timeclockHolder.Body.Contains("$"))
								{
									ids = DataValidator.GetRawDataIds(falseDataSet, emptyDataSet);

									HandleFalseDataSet(messages, message, ids, "Transaction");
								}
							}
						}
					}
					else if (dataOperations.EndOfTheDataSet(message.Body, falseDataSet.Count))//End of the false data set
					{
						// Lines of no recognised shape are still sent as a Data set once an end
						// marker arrives.
						ids = DataValidator.GetRawDataIds(falseDataSet, emptyDataSet);

						HandleFalseDataSet(messages, message, ids, "Data");
					}
				}
			}
		}

		/// <summary>
		/// With ids, only PROCESSING messages whose ID appears in ids are marked as invalid input.
		/// Without ids, every PROCESSING message becomes not supported. On success, every
		/// PROCESSING message becomes PARSED, so an error already set on a message survives the
		/// final pass.
		/// </summary>
		private void UpdateStatus(IEnumerable<Message> messages, bool error, long[] ids = null)
        {
			if (error)
			{
				if(ids != null)
					messages.Where(m => m.Status == MessageStatus.PROCESSING && m.ID == ids.Where(i => i == m.ID).FirstOrDefault()).ForEach(m => m.Status = MessageStatus.PREPARSER_ERROR_INVAILD_INPUT_DATA);
				else
					messages.Where(m => m.Status == MessageStatus.PROCESSING).ForEach(m => m.Status = MessageStatus.PREPARSER_ERROR_NOT_SUPPORTED_DATA);
			}
			else
				messages.Where(m => m.Status == MessageStatus.PROCESSING).ForEach(m => m.Status = MessageStatus.PARSED);
		}

		/// <summary>
		/// The time clock set is parsed only if at least two non-blank lines remain after cleaning.
		/// Either way, the empty and clock lists are cleared and hasBeginning is set true.
		/// </summary>
		private void HandleTimeClock(IEnumerable<Message> messages, Message message, List<Message> timeCLock, long[] ids)
        {
			ClearMessages(timeCLock);

			if (timeCLock.Count > 1)
			{
				try
				{
					ChooseParseType(timeCLock, ids);
				}
				catch (Exception ex)
				{
					UpdateStatus(messages, true, ids);
					logger.Error($"{ParserType} Timeclock extracting error. (MessageID={message.ID}). {ex}, {message}");
				}
			}
			emptyDataSet.Clear();
			timeCLock.Clear();
			hasBeginning = true;
        }

		/// <summary>
		/// Uses the same two-line rule as HandleTimeClock, but leaves hasBeginning as ParserLoop
		/// set it. The dataType string only labels the log entry.
		/// </summary>
		private void HandleTrueDataSet(IEnumerable<Message> messages, Message message, long[] ids, string dataType)
        {
			ClearMessages(trueDataSet);

			if (trueDataSet.Count > 1)
			{
				try
				{
					ChooseParseType(trueDataSet, ids);
				}
				catch (Exception ex)
				{
					UpdateStatus(messages, true, ids);
					logger.Error($"{ParserType} {dataType} error. (MessageID={message.ID}). {ex}, {message}");
				}
			}
			emptyDataSet.Clear();
			trueDataSet.Clear();
		}

		/// <summary>
		/// Also requires at least one non-blank body before parsing. A failure is logged with the
		/// label and marks only the ids as invalid input.
		/// </summary>
		private void HandleFalseDataSet(IEnumerable<Message> messages, Message message, long[] ids, string dataType)
        {
			ClearMessages(falseDataSet);

			if (falseDataSet.Count > 1)
			{
				if (falseDataSet.Any(x => !string.IsNullOrEmpty(x.Body)))
                {
					try
					{
						ChooseParseType(falseDataSet, ids);
					}
					catch (Exception ex)
					{
						UpdateStatus(messages, true, ids);
						logger.Error($"{ParserType} {dataType} extracting error. (MessageID={message.ID}). {ex}, {message}");
					};
				}
			}
			emptyDataSet.Clear();
			falseDataSet.Clear();
		}

        /// <summary>
        /// Lines left blank by ClearAll are copied into emptyDataSet and removed from the list
        /// ClearAll returns, so only content lines are counted and parsed.
        /// </summary>
        private void ClearMessages(List<Message> messages)
		{
			messages = stringsCleaner.ClearAll(messages);

			messages.Where(body => string.IsNullOrEmpty(body.Body)).ForEach(m => emptyDataSet.Add(m));
			messages.RemoveAll(m => string.IsNullOrEmpty(m.Body));
		}

        /// <summary>
        /// Clock-out lines with hours worked, and clock-in lines with AM or PM, count as failed and
        /// stay out of sets. A "Ph:" line is also failed but additionally switches routing to
        /// trueDataSet, as a start marker does.
        /// </summary>
        private bool CheckIfFailedMessage(string body)
		{
			var failed = false;

			if (DataValidator.CheckIfContains(body, "CLOCK OUTC") && DataValidator.CheckIfContains(body, "HOURS WORKED"))
				failed = true;
            else
            {
				if (DataValidator.CheckIfContains(body, "CLOCK INC"))
                {
					if (DataValidator.CheckIfContains(body, "PM") || DataValidator.CheckIfContains(body, "AM"))
					{
						failed = true;
						return failed;
					}
				}

				if (DataValidator.CheckIfContains(body, "Ph:"))
                {
					hasBeginning = true;
					failed = true;
				}
			}

			return failed;
		}

		/// <summary>
		/// Builds a POSOutput root carrying the vendor and data-type names, with a RawData child
		/// holding each body.
		/// </summary>
		private XElement GenerateXML(List<Message> messages, IPreParserObject preparserObject, DataType dataType)
		{
			var xml = new XElement("POSOutput",
				new XAttribute("vendor", Enum.GetName(typeof(ParserType), ParserType)),
				new XAttribute("type", Enum.GetName(typeof(DataType), dataType)));

			xml.Add(GenerateXMLElements(messages));
			return xml;
		}

		private XElement GenerateDataXML(List<Message> messages, IPreParserObject preparserObject, DataType dataType)
		{
			var xml = new XElement("POSOutput",
				new XAttribute("vendor", Enum.GetName(typeof(ParserType), ParserType)),
				new XAttribute("type", Enum.GetName(typeof(DataType), dataType)));

			// Undefined sets carry only raw lines; otherwise the serialized object goes under
			// Data, ahead of RawData.
			if (dataType != DataType.Undefined)
			{
				var data = new XElement("Data");
				data.Add(ConvertObjectToXML(preparserObject));
				xml.Add(data);
			}

			xml.Add(GenerateXMLElements(messages));
			return xml;
		}


		/// <summary>
		/// Serializes the object with XmlSerializer for its runtime type into memory, rewinds the
		/// stream, reads the text back and parses it. The type must therefore be serializable by
		/// XmlSerializer, meaning public with a parameterless constructor.
		/// </summary>
		private XElement ConvertObjectToXML(object classObject)
		{
			string xmlizedString = null;

			var xmlSerializer = new XmlSerializer(classObject.GetType());

			using (var memoryStream = new MemoryStream())
			{
				xmlSerializer.Serialize(memoryStream, classObject);

				memoryStream.Position = 0;

				xmlizedString = new StreamReader(memoryStream).ReadToEnd();
			}
			return XElement.Parse(xmlizedString);
		}

		/// <summary>
		/// Adds one trimmed Element per message, in the set's order.
		/// </summary>
		private XElement GenerateXMLElements(List<Message> messages)
		{
			var xml = new XElement("RawData");

			foreach (var message in messages)
			{
				xml.Add(new XElement("Element", message.Body.Trim()));
			}
			return xml;
		}
	}
}
