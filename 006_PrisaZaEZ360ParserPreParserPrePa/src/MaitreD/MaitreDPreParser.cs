/*
 * Turns raw MaitreD messages into typed objects and publishes them. Parse hands the batch to
 * MessageProcessor, which groups messages by source and returns the completed groups.
 * ObjectGenerator builds each group into a typed object, which is sent through the shared
 * ParserEventModule with its XML raw-data element and message IDs. A failure while sending one
 * group marks only that group's messages with an error status, and the loop goes on to the next
 * group.
 */
using System.Collections.Generic;
using PrisaZa.EZ360Parser.PreParser.Modules;
using PrisaZa.EZ360Parser.PreParser.PreParsers.MaitreD.Models;
using PrisaZa.BriteFen.Objects;
using PrisaZa.BriteFen.Objects.Logging;
using PrisaZa.BriteFen.Objects.Messages;
using PrisaZa.BriteFen.Objects.Parsers;
using PrisaZa.BriteFen.Objects.TimeClocks;
using PrisaZa.BriteFen.Objects.Transactions;
using Data = PrisaZa.BriteFen.Objects.Data.Data;

namespace PrisaZa.EZ360Parser.PreParser.PreParsers.MaitreD
{
	class MaitreDPreParser : PreParser
	{
		readonly MessageProcessor _messageProcessor;
		readonly ObjectGenerator _objectGenerator;
		readonly ParserEventModule _parserEventModule;
		readonly MainLogger _logger;

		internal MaitreDPreParser(Repository repository, long processId)
			: base(repository, processId)
		{
			// The processor keeps its grouping state between Parse calls, so a transaction started
			// in one batch can be completed in a later one.
			_messageProcessor = new MessageProcessor(Location);
			_objectGenerator = new ObjectGenerator();
			_parserEventModule = ParserEventModule.GetInstance();
			_logger = MainLogger.GetLogger;
		}


		public override ParserType ParserType => ParserType.MAITRED;
		protected override MessageType SupportedMessageTypes => MessageType.TRANSACTION | MessageType.CASH_OPERATION | MessageType.TIME_CLOCK;

		public override void Parse(IEnumerable<Message> messages)
		{
			IList<MaitreDObject> maitreDObjects = _messageProcessor.ParseMessages(messages);
			foreach (MaitreDObject maitreDObject in maitreDObjects)
			{
				try
				{
					SendObject(maitreDObject);
				}
				catch (System.Exception e)
				{
					_logger.Error("Message sending error.", e);
					maitreDObject.Messages.ForEach(x => _messageProcessor.UpdateMessage(x, MessageStatus.PREPARSER_ERROR_INVAILD_INPUT_DATA));
				}
			}
			// Only messages still PROCESSING become PARSED, so error statuses set during grouping or
			// sending are kept.
			_messageProcessor.UpdateMessages(messages);
		}

		void SendObject(MaitreDObject maitreDObject)
		{
			MessageType messageType = maitreDObject.MessageType;
			// Dispatch is by the group's type; a type with no case here is neither built nor sent.
			switch (messageType)
			{
				case MessageType.TRANSACTION:
					Transaction transaction = _objectGenerator.GenerateObject<Transaction>(maitreDObject);
					_parserEventModule.OnSendTransaction(ParserType, transaction, maitreDObject.GetXelement(),maitreDObject.GetMessageIDs());
					break;

				case MessageType.TIME_CLOCK:
					TimeClock timeClock = _objectGenerator.GenerateObject<TimeClock>(maitreDObject);
					_parserEventModule.OnSendTimeClock(ParserType, timeClock, maitreDObject.GetXelement(), maitreDObject.GetMessageIDs());
					break;

				case MessageType.DATA:
					Data data = _objectGenerator.GenerateObject<Data>(maitreDObject);
					_parserEventModule.OnSendData(ParserType, data, maitreDObject.GetXelement(), maitreDObject.GetMessageIDs());
					break;
			}
		}
	}
}
