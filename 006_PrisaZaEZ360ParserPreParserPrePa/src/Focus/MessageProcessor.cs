/*
 * Groups raw Focus POS messages into check-level FocusObject records. Each ParseMessages call
 * feeds its batch into a MessageStorage that lives as long as this processor. It then wraps every
 * stored collection that is flagged ready and fits one of three shapes in a FocusObject for this
 * location, and drops that collection from storage. Collections not yet ready stay stored, so one
 * check can build up over several batches. UpdateOldCollections is the separate step that discards
 * collections left idle.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PrisaZa.EZ360Parser.PreParser.PreParsers.Focus.Models;
using PrisaZa.EZ360Parser.PreParser.PreParsers.Focus.Storages;
using PrisaZa.BriteFen.Objects.Locations;
using PrisaZa.BriteFen.Objects.Logging;
using PrisaZa.BriteFen.Objects.Messages;
using MessageTypeFactory = PrisaZa.EZ360Parser.PreParser.PreParsers.Focus.Factories.MessageTypeFactory;

namespace PrisaZa.EZ360Parser.PreParser.PreParsers.Focus
{
    internal class MessageProcessor
    {
        private readonly Location _location;

        private readonly MainLogger _logger;

        private readonly MessageStorage _messageStorage;

        public MessageProcessor(Location location)
        {
            _location = location;
            _logger = MainLogger.GetLogger;
            _messageStorage = new MessageStorage(_logger);
        }

        public IList<FocusObject> ParseMessages(IEnumerable<Message> messages)
        {
            var focusIbjects = new List<FocusObject>();
            CollectMessages(messages);
            // Collecting must come first, because the selection step reads the flags and counters
            // that collecting sets on each stored collection.
            ParseMessages(focusIbjects);
            return focusIbjects;
        }

        public IEnumerable<Message> UpdateMessages(IEnumerable<Message> messages,FocusObject focusIbject)
        {
            focusIbject.MessageCollection.UpdateStatuses(MessageStatus.PARSED);
            var enumerable = focusIbject.MessageCollection.GetMessages();
            // Union drops messages that compare equal under Message's equality, so messages
            // already in the input sequence are not returned twice.
            return messages.Union(enumerable);

        }

        public void UpdateOldCollections()
        {
            // Collections whose last message was added more than two days ago are removed, and
            // their messages are marked as not producing output.
            _messageStorage.RemoveMessages();
        }

        private void CollectMessages(IEnumerable<Message> messages)
        {
            _messageStorage.CollectMessages(messages);
        }

        /// <summary>
        /// A collection that meets more than one of the three rules is added only once;
        /// RemoveCollection would tolerate a second removal because Remove on a missing pair returns
        /// false.
        /// </summary>
        private void GetMessages(List<KeyValuePair<long, MessageCollection>> messageCollections)
        {
            // Each query becomes a list before AddRange, so the card query can check the list it
            // is adding to. For example, a seat change match needs two PickupInformation events
            // (changeDueCount 2) and one CheckSeatChanged event (newSeatCount 1).
            if (_messageStorage.MessageCollection.Any(x => x.Value.ShouldBeSent()))
            {
                //Seat change transations
                messageCollections.AddRange((
                    from x in _messageStorage.MessageCollection
                    where
                    x.Value.ShouldBeSent() && x.Value.foundPaymentInCollection && x.Value.foundStartCheckOrAccess &&
                    x.Value.newSeatCount == x.Value.changeDueCount - 1
                    select x).ToList());
                //Card Payments
                messageCollections.AddRange((from x in _messageStorage.MessageCollection
                                             where x.Value.ShouldBeSent() && x.Value.foundStartCheckOrAccess && x.Value.cardPyamnetDetected &&
                                             !messageCollections.Any(y => y.Key == x.Key)
                                             select x).ToList());
                //Non transactional messages
                messageCollections.AddRange((from x in _messageStorage.MessageCollection
                                             where x.Value.ShouldBeSent() && !x.Value.foundPaymentInCollection && !x.Value.foundStartCheckOrAccess && x.Value.isTimeClockOrData
                                             select x).ToList());
            }
        }

        private void ParseMessages(IList<FocusObject> focusObjects)
        {
            // The pairs are copied into this separate list, so RemoveCollection can take them out
            // of the storage dictionary while the loop runs.
            var messageCollections = new List<KeyValuePair<long, MessageCollection>>();
            GetMessages(messageCollections);
            if (messageCollections != null)
                foreach (var messageCollection in messageCollections)
                    try
                    {
                        var focusObject = new FocusObject
                        {
                            Key = messageCollection.Key.ToString(),
                            MessageCollection = messageCollection.Value,
                            MessageType = messageCollection.Value.GetMessageType(),
                            Location = _location
                        };
                        focusObjects.Add(focusObject);
                        // Removing a key/value pair from the dictionary succeeds only when both
                        // key and collection match. Once removed, the collection is not selected
                        // again.
                        RemoveCollection(messageCollection, focusObject.MessageType);
                    }
                    catch (Exception ex)
                    {
                        // If building the object fails, for example because GetMessageType finds
                        // no messages, the collection stays in storage and a later call tries it
                        // again.
                        messageCollection.Value.UpdateStatuses(MessageStatus.PREPARSER_ERROR_NOT_OUTPUT_DATA);
                        _logger.Error("Message parsing error.", ex);
                    }
        }

        private void RemoveCollection(KeyValuePair<long, MessageCollection> messageCollection,
            MessageType messageType)
        {
            _messageStorage.MessageCollection.Remove(messageCollection);
        }
    }
}
