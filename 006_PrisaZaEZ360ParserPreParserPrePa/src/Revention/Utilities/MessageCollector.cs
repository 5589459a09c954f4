/*
 * Turns incoming messages into ReventionObjects, using the body text to find boundaries. Clock and
 * No Sale messages each become an object of their own. A Logon or ##### message flushes the
 * buffered events into one object per source, and any other message is buffered. Every message is
 * first offered to the register selector so that events can pick up pos and station. The buffer
 * lives across calls, so an unflushed group waits for a later batch.
 */
using PrisaZa.EZ360Parser.PreParser.PreParsers.Revention.Models;
using PrisaZa.BriteFen.Objects.Messages;
using System.Collections.Generic;
using System.Linq;

namespace PrisaZa.EZ360Parser.PreParser.PreParsers.Revention.Utilities
{
    internal class MessageCollector
    {
        private readonly IList<ReventionEvent> _reventionEvents;
        private readonly RegisterSelector _registerSelector;

        public MessageCollector()
        {
            ReventionObjects = new List<ReventionObject>();
            _reventionEvents = new List<ReventionEvent>();
            _registerSelector = new RegisterSelector();
        }

        public IList<ReventionObject> ReventionObjects { get; set; }

        public void CollectMessages(IEnumerable<Message> messages)
        {
            foreach (var message in messages)
            {
                // Only the part before the first colon is kept, so sources such as a:1 and a:2
                // share one buffer group and one register entry.
                var source = message.Source.Split(':')[0];

                // Saved before the body checks so that a Logon or Start POS message supplies the
                // register for its own event.
                _registerSelector.SavePos(message);

                if (!string.IsNullOrEmpty(message.Body))
                {
                    // Branch order matters: a body containing both Clock and Logon becomes a
                    // single clock object and does not flush the buffer.
                    if (message.Body.Contains("Clock "))
                    {
                        AddSingleReventionObject(message, source);
                    }
                    else if (message.Body.Contains("No Sale"))
                    {
                        AddSingleReventionObject(message, source);
                    }
                    else if (message.Body.Contains("#####"))
                    {
                        AddReventionObjects();
                        // The ##### message is not stored as an event; it only ends the open
                        // groups. Its status is set first, so the PARSED update below leaves it
                        // unchanged.
                        UpdateMessageStatus(message, MessageStatus.PREPARSER_ERROR_NOT_OUTPUT_DATA);
                    }
                    else if (message.Body.Contains("Logon"))
                    {
                        // The flush runs before the Logon message is buffered, so Logon starts the
                        // next group instead of ending the previous one.
                        AddReventionObjects();
                        AddReventionEvent(message, source);
                    }
                    else
                    {
                        AddReventionEvent(message, source);
                    }
                    UpdateMessageStatus(message, MessageStatus.PARSED);
                }
                else
                {
                    UpdateMessageStatus(message, MessageStatus.PREPARSER_ERROR_INVAILD_INPUT_DATA);
                }
            }
        }
        /// <summary>
        /// Builds one object per source from the buffer and does nothing when the buffer is empty.
        /// Clear runs inside the loop after the first group, but GroupBy has already copied every
        /// group's events, so all sources still become objects.
        /// </summary>
        private void AddReventionObjects()
        {
            var GroupedList = _reventionEvents.GroupBy(x => x.Source).ToList();
            foreach (var item in GroupedList)
            {
                var _filteredReventionEvent = item.Select(x => x).ToList();

                if (_filteredReventionEvent.Count > 0)
                {
                    ReventionObjects.Add(new ReventionObject
                    {
                        Source = _filteredReventionEvent.First().Source,
                        ReventionEvents = _filteredReventionEvent
                    });

                    _reventionEvents.Clear();
                }
            }
        }

        private void AddSingleReventionObject(Message message, string source)
        {
            var reventionEvent = new ReventionEvent
            {
                Source = source,
                Body = message.Body,
                ID = message.ID,
                Utc = message.Utc,
                LocalTime = message.LocalTime,
                UtcTime = message.UtcTime,
                Register = _registerSelector.GetPos(source),
            };

            // Unlike grouped objects, single objects leave Source null. The buffer is not flushed,
            // so open events remain pending around this message.
            ReventionObjects.Add(new ReventionObject
            {
                ReventionEvents = { reventionEvent }
            });
        }

        private void AddReventionEvent(Message message, string source)
        {
            _reventionEvents.Add(new ReventionEvent
            {
                Source = source,
                Body = message.Body,
                ID = message.ID,
                Utc = message.Utc,
                LocalTime = message.LocalTime,
                UtcTime = message.UtcTime,
                Register = _registerSelector.GetPos(source),
            });
        }

        /// <summary>
        /// Only a PROCESSING message changes, so the first status set on a message wins.
        /// </summary>
        private void UpdateMessageStatus(Message message, MessageStatus messageStatus)
        {
            if (message.Status == MessageStatus.PROCESSING)
            {
                message.Status = messageStatus;
            }
        }
    }
}
