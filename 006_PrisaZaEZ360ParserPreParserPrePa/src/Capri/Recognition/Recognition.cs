/*
 * Base for the event, sale and stats recognizers. It holds the parser, sender, logger, register
 * list and the two shared lists of stored transactions and cash operations. Subclasses call
 * PrerecognitionRegistration and then SetEventTraining on each new event before handling it.
 * Registration tracks each register's business day and, when a later day appears, flags that
 * register's unsent work from earlier days as TO_SEND.
 */
using PrisaZa.EZ360Parser.PreParser.PreParsers.Capri.Entities;
using PrisaZa.BriteFen.Objects.Logging;
using PrisaZa.BriteFen.Objects.Logging.Abstraction;
using PrisaZa.BriteFen.Objects.Messages;
using System.Linq;
using System.Xml;

namespace PrisaZa.EZ360Parser.PreParser.PreParsers.Capri.Recognition
{
    abstract class Recognition : IRecognition
    {
        protected CapriPreParser _baseParser;
        protected MessageSender _messageSender;
        protected ILogging _logger;
        protected System.Collections.Generic.List<RealTransaction> _storedTransactions;
        protected System.Collections.Generic.List<RealTransaction> _storedCashOperations;
        protected RegisterList _registerList;

        /// <summary>
        /// The lists are kept by reference, so each recognizer built with the same lists sees and
        /// changes the same transactions.
        /// </summary>
        public Recognition(CapriPreParser baseParser, MessageSender messageSender, System.Collections.Generic.List<RealTransaction> storedTransactions,
            System.Collections.Generic.List<RealTransaction> storedCashOperations, RegisterList registerList)
        {
            _baseParser = baseParser;
            _messageSender = messageSender;
            _storedTransactions = storedTransactions;
            _storedCashOperations = storedCashOperations;
            _registerList = registerList;
            _logger = MainLogger.GetLogger;
        }

        public abstract void Recognise(XmlNode body, Message message);

        /// <summary>
        /// A register seen for the first time is only added, with no business-day check on this
        /// event.
        /// </summary>
        protected void PrerecognitionRegistration(RealEvent realEvent)
        {
            RealRegister realRegister = _registerList.GetRegister(realEvent.RegisterID);
            if (realRegister != null)
            {
                CheckBussinessDayKey(realEvent.BusinessDayKey, realRegister);
            }
            else
            {
                _registerList.AddRegister(realEvent.RegisterID);
            }
        }

        protected void SetEventTraining(RealEvent realEvent)
        {
            RealRegister realRegister = _registerList.GetRegister(realEvent.RegisterID);
            if (realRegister != null)
            {
                realEvent.IsTraining = realRegister.TrainingOn;
            }
        }

        /// <summary>
        /// Acts only when the event's key is strictly greater, so an older or same-day event
        /// changes nothing and never moves the key back. For example, a register at key K that
        /// receives K+1 flags its STORED or RECALLED items with keys below K+1, stores K+1 and
        /// turns training off.
        /// </summary>
        private void CheckBussinessDayKey(int bussinessDayKey, RealRegister register)
        {
            if (bussinessDayKey > register.BussinessDayKey)
            {
                _logger.Warning(string.Format("BUSSINESS DAY KEY CHANGED ({0}) ON REGISTER {1}, SENDING REMAINING TRANSACTIONS.", bussinessDayKey, register.RegisterId));
                foreach (RealTransaction transaction in _storedTransactions
                    .Where(t => t.RegisterID == register.RegisterId && t.BusinessDayKey < bussinessDayKey && 
                    (t.Status == RealTransaction.RealTransactionStatus.STORED || t.Status == RealTransaction.RealTransactionStatus.RECALLED)))
                {
                    transaction.Status = RealTransaction.RealTransactionStatus.TO_SEND;
                }
                foreach (RealTransaction cashOperation in _storedCashOperations
                    .Where(t => t.RegisterID == register.RegisterId && t.BusinessDayKey < bussinessDayKey && 
                    (t.Status == RealTransaction.RealTransactionStatus.STORED || t.Status == RealTransaction.RealTransactionStatus.RECALLED)))
                {
                    cashOperation.Status = RealTransaction.RealTransactionStatus.TO_SEND;
                }
                register.BussinessDayKey = bussinessDayKey;
                register.TrainingOn = false;
            }
        }
    }
}
