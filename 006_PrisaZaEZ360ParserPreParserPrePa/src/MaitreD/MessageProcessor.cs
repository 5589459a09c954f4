/*
 * Groups incoming MaitreD messages by source into receipts and releases each group once it is
 * complete. For each message, ParseMessages adds it to a group, collects every group marked full
 * and then drops those groups, so each group is returned once. Groups still open stay in the
 * shared list and wait for later messages. Message statuses are also set here.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PrisaZa.EZ360Parser.PreParser.PreParsers.MaitreD.Helpers;
using PrisaZa.EZ360Parser.PreParser.PreParsers.MaitreD.Models;
using PrisaZa.BriteFen.Objects.Locations;
using PrisaZa.BriteFen.Objects.Logging;
using PrisaZa.BriteFen.Objects.Messages;

namespace PrisaZa.EZ360Parser.PreParser.PreParsers.MaitreD
{
	class MessageProcessor
	{
		/// <summary>
		/// Holds open and just-completed groups for the processor's whole lifetime; only full
		/// groups are ever removed.
		/// </summary>
		readonly IList<MaitreDMessageGroup> _groupedMessages;
		readonly Location _location;
		readonly MainLogger _logger;

		public MessageProcessor(Location location)
		{
			_groupedMessages = new List<MaitreDMessageGroup>();
			_location = location;
			_logger = MainLogger.GetLogger;
		}

		public IList<MaitreDObject> ParseMessages(IEnumerable<Message> messages)
		{
			var maitreDObjects = new List<MaitreDObject>();
			foreach (Message message in messages)
			{
				try
				{
					if (string.IsNullOrEmpty(message.Body))
					{
						UpdateMessage(message, MessageStatus.PREPARSER_ERROR_INVAILD_INPUT_DATA);
						continue;
					}
					GroupMessage(message);
					maitreDObjects.AddRange(GenerateObjects());

					// Must run after GenerateObjects: removing earlier loses the groups just
					// completed, and not removing returns them again on the next message.
					RemoveFullMessageGroups();
				}
				catch (Exception ex)
				{
					UpdateMessage(message, MessageStatus.PREPARSER_ERROR_INVAILD_INPUT_DATA);
					_logger.Error("Message parsing error.", ex);
				}
			}
			return maitreDObjects;
		}

		void RemoveFullMessageGroups()
		{
			((List<MaitreDMessageGroup>)_groupedMessages).RemoveAll(x => x.Full);
		}

		public void UpdateMessage(Message message, MessageStatus messageStatus)
		{
			message.Status = messageStatus;
		}

		public void UpdateMessages(MaitreDObject maitreDObject)
		{
			maitreDObject.Messages.ForEach(x => x.Status = MessageStatus.PARSED);
		}

		public void UpdateMessages(IEnumerable<Message> messages)
		{
			messages.Where(x => x.Status == MessageStatus.PROCESSING).ForEach(x => x.Status = MessageStatus.PARSED);
		}

		void GroupMessage(Message message)
		{
			// The key is the part of Source before the first colon, e.g. "reg1:5" gives "reg1".
			string key = message.Source.Split(':')[0];
			MessageType messageType = MessageTypeSelector.GetMessageType(message.Body);

			if (messageType == MessageType.TIME_CLOCK)
			{
				var newGroup = new MaitreDMessageGroup()
				{
					MessageType = messageType,
					Key = key,
					Full = true,
					Messages = new List<Message> { message }
				};
				_groupedMessages.Add(newGroup);
				return;
			}
			if (messageType == MessageType.TRANSACTION)
			{
				// A new transaction start closes any still-open transaction with the same key, so
				// that transaction is emitted with the lines received so far.
				_groupedMessages.Where(x => x.Key == key && x.MessageType == MessageType.TRANSACTION).ForEach(x => x.Full = true);

				var newGroup = new MaitreDMessageGroup()
				{
					MessageType = messageType,
					Key = key,
					Full = false,
					Messages = new List<Message> { message }
				};
				_groupedMessages.Add(newGroup);
				return;
			}
			if (messageType == MessageType.DATA)
			{
				// The end marker joins the latest transaction group for the key and closes it;
				// with no such group, the message goes into no group.
				var group = _groupedMessages.LastOrDefault(x => x.Key == key && x.MessageType == MessageType.TRANSACTION);
				if (group != null)
				{
					group.Messages.Add(message);
					group.Full = true;
				}
				return;
			}

			// Any other line joins the latest transaction group for the key, or is put in no group
			// if none exists.
			var genericTextGroup = _groupedMessages.LastOrDefault(x => x.Key == key && x.MessageType == MessageType.TRANSACTION);
			genericTextGroup?.Messages.Add(message);
		}

		IEnumerable<MaitreDObject> GenerateObjects()
		{
			var maitreDObjects = _groupedMessages.Where(x => x.Full).Select(fullGroup => new MaitreDObject()
			{
				MessageType = fullGroup.MessageType,
				Messages = fullGroup.Messages,
				Location = _location
			}).ToList();

			return maitreDObjects;
		}
	}
}
