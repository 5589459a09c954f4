/*
 * Parses each Capri message body as XML and picks a recognition strategy from the name of the
 * element that follows the XML declaration. That strategy then updates the stored transaction
 * list, the cash-operation list and the register list. These three collections live as long as the
 * engine and are handed to every strategy, so transactions can be assembled across many messages
 * and batches. After a batch, the caller sends entries still marked TO_SEND, marks sent or
 * force-sent entries for removal, and removes them. Each failure path sets a specific error status
 * on the message and stops.
 */
using System.Collections.Generic;
using System.Linq;
using PrisaZa.BriteFen.Objects;
using PrisaZa.BriteFen.Objects.Logging;
using PrisaZa.BriteFen.Objects.Logging.Abstraction;
using PrisaZa.BriteFen.Objects.Messages;
using PrisaZa.EZ360Parser.PreParser.PreParsers.Capri.Entities;
using PrisaZa.EZ360Parser.PreParser.PreParsers.Capri.Recognition;

namespace PrisaZa.EZ360Parser.PreParser.PreParsers.Capri
{
    internal class ParseEngine
    {
        private CapriPreParser _baseParser;
        private MessageSender _messageSender;
        /// <summary>
        /// Holds pending transactions accumulated across messages. Entries stay until
        /// MarkTransactionsToRemove and RemoveMarkedTransactions drop them.
        /// </summary>
        private List<RealTransaction> _storedTransactions;
        private List<RealTransaction> _storedCashOperations;
        private static ILogging _logger;
        /// <summary>
        /// Shared with every strategy. The business-day keys of its registers decide when sent
        /// entries become removable.
        /// </summary>
        private RegisterList _registerList;

        public ParseEngine(CapriPreParser baseParser)
        {
            _baseParser = baseParser;
            _messageSender = new MessageSender(baseParser);
            _storedTransactions = new List<RealTransaction>();
            _storedCashOperations = new List<RealTransaction>();
            _registerList = new RegisterList();
            _logger = MainLogger.GetLogger;
        }

        public void ParseMessage(Message message)
        {
            // Bodies containing the FileRelay marker are rejected before any XML parsing.
            if (message.Body.Contains("[FileRelay]"))
            {
                message.Status = MessageStatus.PREPARSER_ERROR_NOT_SUPPORTED_DATA;
                return;
            }

            System.Xml.XmlNode documentElement = null;
            System.Xml.XmlDocument document = new System.Xml.XmlDocument();

            try
            {
                document.LoadXml(message.Body);
            }
            catch (System.Exception e)
            {
                _logger.Error(string.Format("Cannot parse xml: {0}", e.Message), _baseParser.ParserType,
                    _baseParser.ProcessID);
                message.Status = MessageStatus.PREPARSER_ERROR_INVALID_XML;
                return;
            }
            if (document != null)
            {
                // Recognition starts from the node after the XML declaration, so a body without
                // one is retried as a wrapper whose text content holds the real document.
                System.Xml.XmlNode xmlDeclaration = document.GetXmlDeclaration();
                if (xmlDeclaration == null)
                {
                    try
                    {
                        ReloadXmlDocument(document, message);
                    }
                    catch (System.Exception e)
                    {
                        _logger.Error(string.Format("Cannot parse xml: {0}", e.Message), _baseParser.ParserType,
                            _baseParser.ProcessID);
                        message.Status = MessageStatus.PREPARSER_ERROR_INVALID_XML;
                        return;
                    }
                    // For example, a body like <x>&lt;?xml version="1.0"?&gt;&lt;sale/&gt;</x> has
                    // no declaration. After its inner text is reloaded, the declaration is found
                    // and its next sibling is sale.
                    xmlDeclaration = document.GetXmlDeclaration();
                }

                if (xmlDeclaration != null)
                {
                    // The sibling right after the declaration is taken as the payload root, and
                    // its name selects the strategy.
                    documentElement = xmlDeclaration.NextSibling;
                }
                else
                {
                    _logger.Error("Cannot parse message body. No XML nodes found.", _baseParser.ParserType,
                        _baseParser.ProcessID);
                    message.Status = MessageStatus.PREPARSER_ERROR_INVALID_XML;
                    return;
                }
            }
            else
            {
                _logger.Error("Cannot parse message body. Unknown XML format.", _baseParser.ParserType,
                    _baseParser.ProcessID);
                message.Status = MessageStatus.PREPARSER_ERROR_INVALID_XML;
                return;
            }

            if (documentElement != null)
            {
                // An unknown root name yields no strategy, and the message is marked as an unknown
                // message type.
                IRecognition recognition = GetRecognitionStrategy(documentElement.Name);
                if (recognition != null)
                {
                    recognition.Recognise(documentElement, message);
                }
                else
                {
                    _logger.Error($"Cannot parse message body. Unknown message type: {documentElement.Name}",
                        _baseParser.ParserType, _baseParser.ProcessID);
                    message.Status = MessageStatus.PREPARSER_ERROR_UNKNOWN_MESSAGE_TYPE;
                    return;
                }
            }
            else
            {
                _logger.Error("Cannot parse message body. Unknown XML format.", _baseParser.ParserType,
                    _baseParser.ProcessID);
                message.Status = MessageStatus.PREPARSER_ERROR_INVALID_XML;
                return;
            }
        }

        /// <summary>
        /// Loads into the document that was passed in, replacing its content; if the inner text is
        /// not XML this throws, and ParseMessage marks the message as invalid XML.
        /// </summary>
        private void ReloadXmlDocument(System.Xml.XmlDocument document, Message message)
        {
            var rawDoc = new System.Xml.XmlDocument();
            var xDoc = System.Xml.Linq.XElement.Parse(message.Body);
            rawDoc.LoadXml(xDoc.ToString());
            document.LoadXml(rawDoc.InnerText);
        }


        /// <summary>
        /// A new strategy is built per message, but each one receives the same sender and shared
        /// collections, so the state lives in the engine rather than in the strategy.
        /// </summary>
        private IRecognition GetRecognitionStrategy(string name)
        {
            switch (name)
            {
                case "event":
                    return new EventRecognition(_baseParser, _messageSender, _storedTransactions, _storedCashOperations,
                        _registerList);
                case "sales-statistics":
                    return new StatsRecognition(_baseParser, _messageSender, _storedTransactions,
                        _storedCashOperations, _registerList);
                case "sale":
                    return new SaleRecognition(_baseParser, _messageSender, _storedTransactions, _storedCashOperations,
                        _registerList);
                default:
                    return null;
            }
        }

        /// <summary>
        /// Force-sends entries that a strategy left as TO_SEND at batch end. Recording them as
        /// FORCE_SENT makes the next step remove them instead of sending them again.
        /// </summary>
        internal void SendMarkedTransactions()
        {
            foreach (var st in _storedTransactions)
            {
                if (st.Status.Equals(RealTransaction.RealTransactionStatus.TO_SEND))
                {
                    _messageSender.SendTransaction(st);
                    st.Status = RealTransaction.RealTransactionStatus.FORCE_SENT;
                }
            }

            foreach (var st in _storedCashOperations)
            {
                if (st.Status.Equals(RealTransaction.RealTransactionStatus.TO_SEND))
                {
                    _messageSender.SendCashOperation(st);
                    st.Status = RealTransaction.RealTransactionStatus.FORCE_SENT;
                }
            }
        }

        /// <summary>
        /// An entry becomes TO_REMOVE if it was SENT on a register whose current business-day key
        /// is higher, or if it is FORCE_SENT. For example, register 3 at day key 20 marks a SENT
        /// register-3 entry with key 19 but keeps one with key 20. The FORCE_SENT test runs inside
        /// the register loop, so with no registers nothing is marked.
        /// </summary>
        internal void MarkTransactionsToRemove()
        {
            foreach (var register in _registerList.GetRegisters())
            {
                foreach (var transaction in _storedTransactions.Where(t =>
                    (t.RegisterID == register.RegisterId &&
                     t.BusinessDayKey < register.BussinessDayKey && t.Status == RealTransaction.RealTransactionStatus.SENT) ||
                    (t.Status == RealTransaction.RealTransactionStatus.FORCE_SENT)))
                    transaction.Status = RealTransaction.RealTransactionStatus.TO_REMOVE;

                foreach (var transaction in _storedCashOperations.Where(t =>
                    (t.RegisterID == register.RegisterId &&
                     t.BusinessDayKey < register.BussinessDayKey && t.Status == RealTransaction.RealTransactionStatus.SENT) ||
                    (t.Status == RealTransaction.RealTransactionStatus.FORCE_SENT)))
                    transaction.Status = RealTransaction.RealTransactionStatus.TO_REMOVE;
            }
        }

        /// <summary>
        /// RemoveAll deletes every TO_REMOVE entry in one pass after marking has finished, so the
        /// lists are never changed while being enumerated.
        /// </summary>
        internal void RemoveMarkedTransactions()
        {
            _storedTransactions.RemoveAll(t => t.Status == RealTransaction.RealTransactionStatus.TO_REMOVE);
            _storedCashOperations.RemoveAll(t => t.Status == RealTransaction.RealTransactionStatus.TO_REMOVE);
        }
    }
}
