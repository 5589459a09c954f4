/*
 * Sorts incoming Focus messages into MessageCollection groups held in a dictionary keyed by a
 * long. Clock-type events and data requests get a collection of their own under a timestamp key.
 * Check events share a collection keyed by seat, session, check date and event day. Each message
 * updates its collection's flags, counters and card amounts, which MessageProcessor later reads to
 * decide what to emit. A message that fails to parse is marked as invalid input instead of
 * stopping the batch.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PrisaZa.EZ360Parser.PreParser.PreParsers.Focus.Enums;
using PrisaZa.EZ360Parser.PreParser.PreParsers.RadiantDTT.Utilities.Extensions;
using PrisaZa.EZ360Parser.PreParser.PreParsers.Focus.Factories;
using PrisaZa.BriteFen.Objects.Logging;
using PrisaZa.BriteFen.Objects.Messages;
using System.Threading;

namespace PrisaZa.EZ360Parser.PreParser.PreParsers.Focus.Storages
{
    internal class MessageStorage
    {
        private readonly MainLogger _logger;
        #region Public Properties

        public IDictionary<long, MessageCollection> MessageCollection
        {
            get; set;
        }
        #endregion Public Properties

        #region Public Constructors
        public MessageStorage(MainLogger logger)
        {
            _logger = logger;
            MessageCollection = new Dictionary<long, MessageCollection>();
        }
        #endregion Public Constructors

        #region Public Methods

        public void RemoveMessages()
        {
            if (MessageCollection.Any(x => x.Value.ShouldBeRemoved()))
            {
                // The matches are copied to a list first, so entries can be removed from the
                // dictionary inside the loop.
                foreach (var kvp in MessageCollection.Where(x => x.Value.ShouldBeRemoved()).ToList())
                {
                    kvp.Value.UpdateStatuses(MessageStatus.PREPARSER_ERROR_NOT_OUTPUT_DATA);
                    MessageCollection.Remove(kvp);
                }
            }
        }

        public void CollectMessages(IEnumerable<Message> messages)
        {
            foreach (var message in messages)
            {
                try
                {
                    CollectMessage(message);
                }
                catch (Exception e)
                {
                    _logger.Error("Message collecting error", e);
                    // Any exception from parsing, such as a non-numeric field or a key too large
                    // for a long, is confined to this message.
                    message.Status = MessageStatus.PREPARSER_ERROR_INVAILD_INPUT_DATA;
                }
            }
        }

        #endregion Public Methods

        #region Private Methods
        private void CollectMessage(Message message)
        {
            var characterCount = message.Body.Count(c => c == ',');
            // Only bodies with exactly 13 commas, that is 14 fields, are accepted.
            if (characterCount == 13)
            {
                var messageParts = message.Body.Split(',');

                // Order matters: GetParameters reads these as the event time, event ID, check
                // date, seat number and session ID.
                var matchCollection = new string[] { messageParts[0], messageParts[3], messageParts[6], messageParts[8], messageParts[4] };
                GenerateCollection(message, matchCollection);
            }
            else
            {
                message.Status = MessageStatus.PREPARSER_ERROR_INVAILD_INPUT_DATA;
            }
        }

        private void GenerateCollection(Message message, string[] matchCollection)
        {
            var messageParts = message.Body.Trim().Split(',');
            MessageCollection messageCollection = null;
            var parameters = GetParameters(matchCollection);
            string date="";
            if (parameters != null)
            {
                // The event time's MMdd becomes the last part of the check key, so the same seat
                // and session on another day gets a separate collection.
                date = Convert.ToDateTime(parameters[2]).ToString("MMdd");
                // ClosedCheck and StartCheck events also land here. Because AddMessage flags those
                // IDs, their one-message collection is ready at once.
                if (Convert.ToInt32(parameters[0]) == (int)EventTypes.ClosedCheck || Convert.ToInt32(parameters[0]) == (int)EventTypes.StartCheck || Convert.ToInt32(parameters[0]) == (int)EventTypes.TimeClock || Convert.ToInt32(parameters[0]) == (int)EventTypes.TimeIn || Convert.ToInt32(parameters[0]) == (int)EventTypes.TimeOut)
                {
                    //Time clock
                    messageCollection = new MessageCollection();
                    MessageCollection.Add(Convert.ToInt64(parameters[4]),messageCollection);     
                    // The key is a millisecond timestamp, and Dictionary.Add throws on a repeated
                    // key. The short pause keeps the next message from getting the same timestamp.
                    Thread.Sleep(5);
                }
                else if (Convert.ToInt64(parameters[3]) < 0)
                {
                    //Data request
                    messageCollection = new MessageCollection();
                    MessageCollection.Add(Convert.ToInt64(parameters[4]), messageCollection);
                    Thread.Sleep(5);
                }
                else
                {
                    // The check key is built as a digit string. For seat 12, session 3, check date
                    // 45 and event day 0315, it is "1"+"12"+"3"+"45"+"0315", read as 1123450315.
                    // The leading 1 keeps any leading zeros of the seat number.
                    MessageCollection.TryGetValue(Convert.ToInt64(string.Concat(1, parameters[3]) + parameters[5] + parameters[1] + date),
                   out messageCollection);
                }
                if (messageCollection == null)
                {
                    if (Convert.ToInt32(parameters[0]) < (int)EventTypes.StartDay ||
                        Convert.ToInt32(parameters[0]) > (int)EventTypes.CheckCleared)
                    {
                        messageCollection = null;
                    }
                    else
                    {
                         messageCollection = new MessageCollection();
                         MessageCollection.Add(Convert.ToInt64(string.Concat(1, parameters[3]) + parameters[5] + parameters[1] + date),
                             messageCollection);
                        // Every stored collection, this new one included, is flagged ready, so
                        // opening a new check releases the collections already waiting.
                        UpdateOldcollectionStatus();
                    }
                }
                // Flags, counters and card amounts are set once here, for new and existing collections.
                if (messageCollection != null)
                {
                    if (Convert.ToInt64(parameters[0]) == (int)EventTypes.SeatRequest)
                    {
                        messageCollection.StartCheckDateTime = Convert.ToDateTime(parameters[2]);
                    }
                    messageCollection.AddMessage(message, Convert.ToDateTime(parameters[2]), Convert.ToInt32(parameters[0]));
                    if (Convert.ToInt64(parameters[0]) == (int)EventTypes.PickupInformation)
                    {
                        messageCollection.foundPaymentInCollection = true;
                        messageCollection.changeDueCount++;
                    }
                    if (Convert.ToInt64(parameters[0]) == (int)EventTypes.SeatRequest)
                    {
                        messageCollection.foundStartCheckOrAccess = true;
                    }
                    //Code for time clocks or data requests
                    if (Enum.IsDefined(typeof(EventTypesNotTransaction), (EventTypesNotTransaction)Convert.ToInt64(parameters[0])))
                    {
                        messageCollection.isTimeClockOrData = true;
                    }
                    if (Convert.ToInt64(parameters[0]) == (int)EventTypes.CheckSeatChanged)
                    {
                        messageCollection.newSeatCount++;
                    }
                    //If payment type is card, adding amount to array
                    if (Convert.ToInt64(parameters[0]) == (int)EventTypes.PaymentCheckProcess && !messageParts[12].Trim().ToLower().Contains("$") && !messageParts[12].Trim().ToLower().Contains("cash") && !messageParts[12].Trim().ToLower().Contains("char") && !messageParts[12].Trim().ToLower().Contains("even") && !messageParts[12].Trim().ToLower().Contains("gift"))
                    {
                        // Card payments are recognised by exclusion: field 12 must contain none of
                        // the listed words and no dollar sign, ignoring case.
                        messageCollection.cardPaymentValue.Add(Convert.ToDouble(messageParts[2]));
                    }
                    if (Convert.ToInt64(parameters[0]) == (int)EventTypes.CheckBalance && messageCollection.cardPaymentValue.Any())
                    {
                        // A balance is recorded only after a card payment, so balances seen before
                        // any card payment are ignored.
                        messageCollection.balanceDueValue.Add(Convert.ToDouble(messageParts[2]));
                    }
                    //Code that check the payment and balance due can be automaticlly paid by card
                    if (messageCollection.cardPaymentValue.Any() && messageCollection.balanceDueValue.Any())
                    {
                        // Compares only the latest values. A card payment of 25.00 against a
                        // balance of 20.00 sets the flag, and nothing here clears it again.
                        if (messageCollection.cardPaymentValue.Last() >= messageCollection.balanceDueValue.Last())
                        {
                            messageCollection.cardPyamnetDetected = true;
                        }
                    }
                }
                message.Status = MessageStatus.PARSED;
                // An event outside the grouped range has no collection and is only marked parsed.
                if (messageCollection != null && messageCollection.StartCheckDateTime != DateTime.MinValue)
                {
                    // Runs after every added message, so events older than the recorded
                    // SeatRequest time are dropped from the collection, including ones that arrive
                    // later.
                    messageCollection.RemoveMessage(Convert.ToDateTime(parameters[2]),messageCollection.StartCheckDateTime);
                }
            }
            else
            {
                message.Status = MessageStatus.PREPARSER_ERROR_INVAILD_INPUT_DATA;
            }
        }

        private void UpdateOldcollectionStatus()
        {
            MessageCollection.ForEach(x =>
            {
                x.Value.FoundNewCollection(true);
            });
        }

        private object[] GetParameters(string[] matchCollection)
        {
            object[] parameters = null;
            // The first field, with an STX character removed, is the event time. An empty first
            // field makes the whole message invalid.
            var m1 = matchCollection[0].Replace("\u0002", "");
            if (m1.Length > 0)
            {
                var eventID = matchCollection[1].GetParameter<int>();
                string checkDate = "";
                string seatNumber = "";
                long SimpleTableID = 0;
                int sessionID = matchCollection[4].GetParameter<int>();

                // SimpleTableID is always 0 at this point, so it always becomes a 16-digit value:
                // 1 followed by the current time as yyMMddHHmmssfff.
                if (SimpleTableID == default(long))
                    SimpleTableID = string.Concat(1, DateTime.Now.ToString("yyMMddHHmmssfff")).GetParameter<long>();

                checkDate = matchCollection[2].GetParameter<string>();
                seatNumber = matchCollection[3].GetParameter<string>();

                // When the check date is missing, the seat number falls back to the event-time
                // text, and the same happens when the seat number itself is missing.
                if (checkDate == null)
                    seatNumber = m1.GetParameter<string>();
                if (seatNumber == null)
                    seatNumber = m1.GetParameter<string>();

                // GenerateCollection relies on this index layout: 0 event ID, 1 check date, 2
                // event time, 3 seat number, 4 timestamp key, 5 session ID.
                parameters = new object[] { eventID, checkDate, m1, seatNumber, SimpleTableID, sessionID };
            }
            return parameters;
        }

        #endregion Private Methods
    }
}
