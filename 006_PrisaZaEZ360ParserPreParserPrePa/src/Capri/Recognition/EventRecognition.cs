/*
 * Turns an event XML body into a RealEvent and routes it by its type-code. Each event first goes
 * through register registration and training lookup. It is then merged into a stored transaction
 * or cash operation (found by Matches or newly appended), sent at once as a standalone
 * transaction, or only recorded on the message status. End events send the matched transaction and
 * mark it SENT, and eod and eow also flag the register's remaining stored work as TO_SEND. The
 * stored lists are shared with the other recognizers through the base class, so their order and
 * contents matter beyond this class.
 */
using PrisaZa.EZ360Parser.PreParser.PreParsers.Capri.Entities;
using PrisaZa.BriteFen.Objects.Messages;
using System;
using System.Linq;
using System.Xml;

namespace PrisaZa.EZ360Parser.PreParser.PreParsers.Capri.Recognition
{
    class EventRecognition : Recognition
    {

        public EventRecognition(CapriPreParser baseParser, MessageSender messageSender,
            System.Collections.Generic.List<RealTransaction> storedTransactions,
            System.Collections.Generic.List<RealTransaction> storedCashOperations,
            RegisterList registerList) : base(baseParser,
                messageSender,
                storedTransactions,
                storedCashOperations,
                registerList)
        {

        }

        /// <summary>
        /// Registration must come before SetEventTraining because a business-day change turns
        /// training off, and the event should see that new state.
        /// </summary>
        public override void Recognise(XmlNode body, Message message)
        {
            RealEvent realEvent = GenerateRealEventFromEvent(body, message);
            PrerecognitionRegistration(realEvent);
            SetEventTraining(realEvent);

            _logger.Information(String.Format("Event of type: {0} registered, TransID: {1}, {2}", realEvent.EventType, realEvent.TransactionID, realEvent.RegisterID), _baseParser.ParserType, _baseParser.ProcessID);
            switch (realEvent.EventType)
            {
                // Events inside an order only join or open the stored transaction; nothing is sent
                // until an end event arrives.
                case "first-key": case "order-totaled": case "order-tendered":
                case "order-stored": case "order-recalled": case "tender":
                    {
                        ParseTransactionEvent(realEvent, message);
                        break;
                    }
                // These close an order: the matched or newly created transaction is sent and
                // marked SENT.
                case "drawer-closed": case "order-canceled": case "no-sale":
                    {
                        ParseTransactionEndEvent(realEvent, message);
                        break;
                    }
                case "sod": case "update-site-info": case "initialized":
                    {
                        ParseDataEvent(realEvent, message);
                        break;
                    }
                // The eod event itself is sent as data first, then the register taken from that
                // event is flushed.
                case "eod": case "eow":
                    {
                        int register = ParseEodEvent(realEvent, message);
                        PerformEndOfDay(message, register);
                        break;
                    }
                case "time-punch":
                    {
                        ParseTimeClockEvent(realEvent, message);
                        break;
                    }
                case "begin-cash":
                    {
                        ParseCashOperationEvent(realEvent, message);
                        break;
                    }
                case "drawer-loan": case "paid-out": case "drawer-pull":
                    {
                        ParseCashOperationEndEvent(realEvent, message);
                        break;
                    }
                case "training-on":
                    {
                        SetTrainingMode(realEvent, message, true);
                        break;
                    }
                case "training-off":
                    {
                        SetTrainingMode(realEvent, message, false);
                        break;
                    }
                // Known event types with no output; only the message status records them.
                case "car-sales": case "cashier-on": case "cashier-open": case "till-balance": case "cashier-off":
                case "cashier-close": case "security-override": case "duplicate-receipt": case "error-message":
                    {
                        message.Status = MessageStatus.PREPARSER_ERROR_NOT_OUTPUT_DATA;
                        break;
                    }
                default:
                    {
                        // Unknown types carrying a GUID are treated as in-order events. Others are
                        // still sent as data, and then the message is marked as invalid input.
                        if (CheckTransactionEvent(realEvent))
                        {
                            ParseTransactionEvent(realEvent, message);
                        }
                        else
                        {
                            _logger.Error(String.Format("Cannot parse message body. Unknown event type: {0}, TransID: {1}, {2}", realEvent.EventType, realEvent.TransactionID, realEvent.RegisterID), _baseParser.ParserType, _baseParser.ProcessID);
                            ParseDataEvent(realEvent, message);
                            message.Status = MessageStatus.PREPARSER_ERROR_INVAILD_INPUT_DATA;
                        }
                        break;
                    }

            }
        }

        /// <summary>
        /// Null counts as present here, unlike the IsNullOrEmpty checks in RealTransaction, so an
        /// event without an order-unique-id parameter also passes.
        /// </summary>
        private static bool CheckTransactionEvent(RealEvent realEvent)
        {
            return realEvent.TransactionGUID != "";
        }

        /// <summary>
        /// Training flags live on the register and are copied to later events by SetEventTraining.
        /// If the register is not found, only the message status changes.
        /// </summary>
        private void SetTrainingMode(RealEvent realEvent, Message message, bool value)
        {
            RealRegister register = _registerList.GetRegister(realEvent.RegisterID);
            if (register != null)
            {
                register.TrainingOn = value;
                _logger.Warning(String.Format("Training mode for register {0} set to {1}.", register.RegisterId, value));
            }
            message.Status = MessageStatus.PREPARSER_ERROR_NOT_OUTPUT_DATA;
        }

        /// <summary>
        /// Transaction id and GUID come from named parameters, while terminal, time and type come
        /// from child elements. Failed or absent parses leave 0 for the ids and the default
        /// DateTimeOffset for the date, and the UTC value is derived from that same date.
        /// </summary>
        private RealEvent GenerateRealEventFromEvent(XmlNode body, Message message)
        {
            int.TryParse(XMLTools.GetParameterByNameAttribute(body, "transaction-id")?.InnerText, out int trnID);
            string trnGUID = XMLTools.GetParameterByNameAttribute(body, "order-unique-id")?.InnerText;
            int.TryParse(body["terminal-id"]?.InnerText, out int terminalID);
            DateTimeOffset.TryParse(body["time"]?.InnerText, out DateTimeOffset date);
            string type = body["type-code"]?.InnerText;

            return new RealEvent(message, trnID, trnGUID, terminalID, date, date.UtcDateTime, type, body);
        }

        /// <summary>
        /// Time punches are never stored or matched; each becomes its own one-event transaction
        /// that is sent immediately.
        /// </summary>
        private void ParseTimeClockEvent(RealEvent realEvent, Message message)
        {
            RealTransaction transaction = new RealTransaction(realEvent);
            transaction.AddEvent(realEvent);

            _messageSender.SendTimeClock(transaction);
            transaction.Status = RealTransaction.RealTransactionStatus.SENT;
        }

        private void ParseTransactionEvent(RealEvent realEvent, Message message)
        {
            RealTransaction transaction = GetTransactionForEvent(realEvent, _storedTransactions, message);
            transaction.AddEvent(realEvent);
        }

        private void ParseTransactionEndEvent(RealEvent realEvent, Message message)
        {
            RealTransaction transaction = GetTransactionForEvent(realEvent, _storedTransactions, message);
            transaction.AddEvent(realEvent);

            _messageSender.SendTransaction(transaction);
            transaction.Status = RealTransaction.RealTransactionStatus.SENT;
        }

        /// <summary>
        /// Searches newest first by reversing the list in place, so when several stored
        /// transactions match, the most recently added one wins. Both exits reverse the list again,
        /// restoring the original order for the other users of the shared list.
        /// </summary>
        private RealTransaction GetTransactionForEvent(RealEvent realEvent, System.Collections.Generic.List<RealTransaction> collection, Message message)
        {
            collection.Reverse();

            foreach (RealTransaction transaction in collection)
            {
                if (transaction.Matches(realEvent))
                {
                    collection.Reverse();
                    return transaction;
                }
            }

            _logger.Trace(String.Format("Event of type: {0} was not matched to any transaction, new transaction is created. TransID: {1}, {2}", realEvent.EventType, realEvent.TransactionID, realEvent.RegisterID), _baseParser.ParserType, _baseParser.ProcessID);
            RealTransaction newTransaction = new RealTransaction(realEvent);
            // The new transaction is inserted at the front of the reversed list, so once the order
            // is restored it sits at the end like any other append.
            collection.Insert(0, newTransaction);
            // Set after creation so the new entry can be picked up by end-of-day and day-change
            // flushing.
            newTransaction.Status = RealTransaction.RealTransactionStatus.STORED;

            collection.Reverse();
            return newTransaction;
        }

        /// <summary>
        /// Cash operations use the separate list, so they never match sales transactions.
        /// </summary>
        private void ParseCashOperationEvent(RealEvent realEvent, Message message)
        {
            RealTransaction cashOperation = GetTransactionForEvent(realEvent, _storedCashOperations, message);
            cashOperation.AddEvent(realEvent);
        }

        /// <summary>
        /// Drawer loans, paid-outs and pulls close a cash operation, which is then sent and marked
        /// SENT.
        /// </summary>
        private void ParseCashOperationEndEvent(RealEvent realEvent, Message message)
        {
            RealTransaction cashOperation = GetTransactionForEvent(realEvent, _storedCashOperations, message);
            cashOperation.AddEvent(realEvent);

            _messageSender.SendCashOperation(cashOperation);
            cashOperation.Status = RealTransaction.RealTransactionStatus.SENT;
        }

        /// <summary>
        /// Builds a one-event transaction and sends it as data without storing it.
        /// </summary>
        private void ParseDataEvent(RealEvent realEvent, Message message)
        {
            RealTransaction transaction = new RealTransaction(realEvent);
            transaction.AddEvent(realEvent);

            _messageSender.SendData(transaction);
            transaction.Status = RealTransaction.RealTransactionStatus.SENT;
        }

        /// <summary>
        /// Returns the register of the event, which AddEvent copied onto the transaction.
        /// </summary>
        private int ParseEodEvent(RealEvent realEvent, Message message)
        {
            RealTransaction transaction = new RealTransaction(realEvent);
            transaction.AddEvent(realEvent);

            _messageSender.SendData(transaction);
            transaction.Status = RealTransaction.RealTransactionStatus.SENT;
            return transaction.RegisterID;
        }

        /// <summary>
        /// Only marks this register's STORED and RECALLED transactions and cash operations as
        /// TO_SEND. It sends nothing itself, and other statuses are left alone.
        /// </summary>
        private void PerformEndOfDay(Message message, int registerId)
        {
            _logger.Warning(String.Format("END OF DAY HAPPENED ON REGISTER NO. {0}, SENDING REMAINING TRANSACTIONS.", registerId));
            foreach (RealTransaction transaction in _storedTransactions.Where(t => t.RegisterID == registerId && (t.Status == RealTransaction.RealTransactionStatus.STORED || t.Status == RealTransaction.RealTransactionStatus.RECALLED)))
            {
                transaction.Status = RealTransaction.RealTransactionStatus.TO_SEND;
            }
            foreach (RealTransaction transaction in _storedCashOperations.Where(t => t.RegisterID == registerId && (t.Status == RealTransaction.RealTransactionStatus.STORED || t.Status == RealTransaction.RealTransactionStatus.RECALLED)))
            {
                transaction.Status = RealTransaction.RealTransactionStatus.TO_SEND;
            }
            message.Status = MessageStatus.PREPARSER_ERROR_NOT_OUTPUT_DATA;
        }
    }
}
