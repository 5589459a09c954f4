/*
 * Accumulates the messages of one check or one standalone event, together with flags, counters and
 * payment amounts that MessageStorage sets as messages arrive. The collection becomes ready to
 * send when a ClosedCheck or StartCheck event is added, or when storage flags it. It counts as
 * stale once more than two days pass without a new message. Read methods return the messages
 * sorted by event time.
 */
using PrisaZa.EZ360Parser.PreParser.PreParsers.Focus.Enums;
using PrisaZa.EZ360Parser.PreParser.PreParsers.RadiantDTT.Utilities.Extensions;
using PrisaZa.EZ360Parser.PreParser.PreParsers.Focus.Factories;
using PrisaZa.EZ360Parser.PreParser.PreParsers.Focus.Models;
using PrisaZa.BriteFen.Objects.Messages;
using System;
using System.Collections.Generic;
using System.Linq;

namespace PrisaZa.EZ360Parser.PreParser.PreParsers.Focus.Storages
{
    internal class MessageCollection
    {
        #region Private Fields

        /// <summary>
        /// Event IDs whose arrival alone marks the collection ready to send.
        /// </summary>
        private readonly IList<long> _timeClocks;
       
        private List<MessageModel> _messages;

        /// <summary>
        /// Local-clock time of the most recent AddMessage, which drives the two-day staleness
        /// check.
        /// </summary>
        private DateTime _addedDate;

        private bool _foundNewCollection;

        #endregion Private  Fields
        public bool foundPaymentInCollection;
        public bool foundStartCheckOrAccess;
        public bool isTimeClockOrData;
        public Int32 newSeatCount;
        public Int32 changeDueCount;
        public bool cardPyamnetDetected;
        public IList<double> balanceDueValue;
        public IList<double> cardPaymentValue;
        public DateTime StartCheckDateTime;
        #region Public Constructors

        public MessageCollection()
        {
            _messages = new List<MessageModel>();
            _timeClocks = new List<long>() { (long)EventTypes.ClosedCheck, (long)EventTypes.StartCheck };
            balanceDueValue = new List<double>();
            cardPaymentValue = new List<double>();
        }
        #endregion Public Constructors
        #region Public Methods

        public void AddMessage(Message message, DateTime eventTime, int eventID)
        {
            if (_timeClocks.Any(x => x == eventID))
            {
                _foundNewCollection = true;
            }
            _messages.Add(new MessageModel
            {
                Message = message,
                EventTime = eventTime,
                EventID = eventID
            });
            _addedDate = DateTime.Now;
        }

        public void RemoveMessage(DateTime eventTime,DateTime dt)
        {
            // Drops every message whose event time is earlier than dt. Storage passes the time of
            // the last SeatRequest, so events before that seat request are discarded.
            _messages.RemoveAll(x => x.EventTime < dt);
        }

        public void FoundNewCollection(bool foundNewCollection)
        {
            _foundNewCollection = foundNewCollection;
        }

        public bool ShouldBeSent()
        {
            return _foundNewCollection;
        }

        public bool ShouldBeRemoved()
        {
            var remove = false;
            // Staleness is measured from the last added message, not from creation, so a
            // collection that gets a message every day never goes stale.
            if ((DateTime.Now - _addedDate).TotalDays > 2)
            {
                remove = true;
            }
            return remove;
        }

        public void UpdateStatuses(MessageStatus status)
        {
            _messages.ForEach(x => x.Message.Status = status);
        }

        public IList<MessageModel> GetMessageModels()
        {
            // Returns a new sorted list on each call, so callers cannot reorder the stored
            // messages.
            return _messages
                .OrderBy(x => x.EventTime).ThenBy(t => t.EventTime.Millisecond).ToList();
        }
        public IEnumerable<Message> GetMessages()
        {
            return GetMessageModels().Select(x => x.Message);
        }

        public IList<string> GetMessageValues()
        {
            return GetMessageModels().Select(x => x.Message.Body).ToList();
        }

        public IList<DateTime> GetMessageEventTimes()
        {
            return GetMessageModels().Select(x => x.EventTime).ToList();
        }

        public MessageType GetMessageType()
        {
            // The type comes from the earliest event's ID parsed to EventTypes. An empty
            // collection makes FirstOrDefault return null, and the call throws.
            return MessageTypeFactory
                .GetMessageType(GetMessageModels().FirstOrDefault().EventID.ToString().ParseToEnum<EventTypes>());
        }

        #endregion Public Methods
    }
}
