/*
 * Turns pre-parser results into XMessage envelopes and hands them to subscribers through events,
 * and asks subscribers for stored messages. The object is a single shared instance created lazily.
 * Transaction and action sends that take a TransactionGroup follow these steps: merge split item
 * actions, parse the transaction's raw XML, append Actions, Time and Location elements, mark the
 * group's unsent transactions as sent and collect their raw-data IDs. Most other sends go through
 * one of two CreateXMessage overloads, which append Time and Location (plus TOConfig for the
 * non-Message overload) to the caller's posOutput element. Every message is tagged with a parser
 * type from GetXParserType, which throws for unmapped names.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

using PrisaZa.EZ360DataInterface.Objects;

using PrisaZa.BriteFen.Objects;
using PrisaZa.BriteFen.Objects.Locations;
using PrisaZa.BriteFen.Objects.Logging.Abstraction;
using PrisaZa.BriteFen.Objects.Messages;
using PrisaZa.BriteFen.Objects.Parsers;
using PrisaZa.BriteFen.Objects.Parsers.Events;
using PrisaZa.BriteFen.Objects.TimeClocks;
using PrisaZa.BriteFen.Objects.CashOperations;
using PrisaZa.BriteFen.Objects.Configurations;
using PrisaZa.BriteFen.Objects.Reports;
using PrisaZa.BriteFen.Objects.Transactions;
using PrisaZa.BriteFen.Objects.Communication;
using PrisaZa.BriteFen.Objects.Actions;
using PrisaZa.BriteFen.Objects.Data;

namespace PrisaZa.EZ360Parser.PreParser.Modules
{
    /// <summary>
    /// Only reachable through GetInstance, because the constructor is private, so every caller
    /// subscribes to and raises the same events.
    /// </summary>
    internal class ParserEventModule
    {
        private const string ModuleName = "EVENT";

        /// <summary>
        /// Filled on the first GetInstance call and kept for the life of the process.
        /// </summary>
        private static ParserEventModule _instance;

        /// <summary>
        /// The Send events carry a finished XMessage out. Receive events work the other way:
        /// handlers write into the args, and the On methods read them back after invoking.
        /// </summary>
        public event EventHandler<ParserTransactionSendEventArgs> SendTransaction;
        public event EventHandler<ParserActionSendEventArgs> SendAction;
        public event EventHandler<ParserCashOperationSendEventArgs> SendCashOperation;
        public event EventHandler<ParserTimeClockSendEventArgs> SendTimeClock;
        public event EventHandler<ParserReportSendEventArgs> SendReport;
        public event EventHandler<ParserDataSendEventArgs> SendData;
        public event EventHandler<PreParserMessagesEventArgs> ReceiveMessages;
        public event EventHandler<PreParserHistoricalMessagesEventArgs> ReceiveHistoricalMessages;
        public event EventHandler<PreParserPushTextOverlayEventArgs> PushDataTextOverlay;

        private ConfigurationModule _configurationModule;

        private static ILogging _logger;

        private ParserEventModule()
        {
            _logger = new ModuleLogger(ModuleName);
        }

        public static ParserEventModule GetInstance()
        {
            // The first call builds the instance; every later call returns that same object.
            return _instance ?? (_instance = new ParserEventModule());
        }

        /// <summary>
        /// Needed before any send that uses the non-Message CreateXMessage overload, since that
        /// overload reads the configuration from this field.
        /// </summary>
        public void InitializeConfigModule(ConfigurationModule configurationModule)
        {
            this._configurationModule = configurationModule;
        }

        /// <summary>
        /// Subscribers fill e.Messages for the given date. With no subscriber, the list returned is
        /// whatever the args object holds after construction.
        /// </summary>
        public List<Message> OnReceiveMessages(DateTime lastActionDate)
        {
            PreParserMessagesEventArgs e = new PreParserMessagesEventArgs(lastActionDate);
            ReceiveMessages?.Invoke(this, e);
            return e.Messages;
        }

        /// <summary>
        /// Works like OnReceiveMessages, but the request is a span of past hours instead of a date.
        /// </summary>
        public List<Message> OnReceiveHistoricalMessages(int pastHours)
        {
            PreParserHistoricalMessagesEventArgs e = new PreParserHistoricalMessagesEventArgs(pastHours);
            ReceiveHistoricalMessages?.Invoke(this, e);
            return e.Messages;
        }

        /// <summary>
        /// Builds an ACTIONS message from the whole group. Only a PAID transaction gets entries in
        /// its Actions element, and its Order element is emptied. For any other status the Actions
        /// element stays empty. XElement.Parse throws if RawData is not well-formed XML.
        /// </summary>
        public void OnSendAction(ParserType parserType, TransactionGroup transactionGroup, Transaction transaction)
        {
            // Primeiro, corrigi a ordem das ações
            ReorganizeActions(transactionGroup);

            // Depois, tratando o RAW DATA...
            XElement rawData = XElement.Parse(transaction.RawData);

            //limpa tag Actions do rawdata
            XElement actions = new XElement("Actions");

            //verifica se é uma transação paga, para poder filtrar os itens que estao apos a acao de pago
            if (transaction.Status == TransactionStatus.PAID)
            {
                //procura se existe uma acao de pagamento
                var paidAction = transactionGroup.Actions.FirstOrDefault(a => a.GetType() == typeof(TransactionPaidAction));

                //se achou acao de pagamento, add tudo apos a acao de pagamento para ser exibido no texto
                if (paidAction != null)
                    transactionGroup.Actions.Where(a => a.Order > paidAction.Order).ForEach(e =>
                    {
                        // Takes actions ranked after the first TransactionPaidAction. Example:
                        // orders 1 to 5 with the paid action at 3 adds orders 4 and 5, in
                        // collection order.
                        actions.Add(e.AsXml());
                    });
                else //se nao achou acao de pagamento, add apenas as acoes de servido
                    transactionGroup.Actions.Where(a => a.GetType() == typeof(TransactionServedAction)).ForEach(e =>
                    {
                        // The type test is exact, so subclasses of TransactionServedAction are not
                        // picked up here.
                        actions.Add(e.AsXml());
                    });

                //remove qualquer order antes de envia view para pos quando for transacao paga/servida
                rawData.Element("Order")?.RemoveNodes();

            }

            // Time and Location are appended after Actions. A transaction without a location still
            // gets an empty Location element, so the body shape stays the same.
            XElement time = transactionGroup.Time.AsXml();
            XElement location = transaction.Location?.AsXml() ?? new XElement("Location");

            rawData.Add(actions);
            rawData.Add(time);
            rawData.Add(location);

            // Serialized only after all three appends, so the body and the event's string include
            // them.
            string rawDataString = rawData.ToString();

            // Atualizar transações que não foram enviadas.
            var notSendedTransactions = transactionGroup.Transactions.Where(t => t.IsSent == false).ToList();
            // IDs are read before the flags change. A later call on the same group then only
            // collects transactions added since this one.
            long[] rawDataIds = (from t in notSendedTransactions select t.RawDataID).ToArray();
            // Changes shared group state whether or not anyone is subscribed to SendAction.
            notSendedTransactions.ForEach(t => t.IsSent = true);

            // Depois montando o XMessage
            var xMessage = new XMessage
            {
                ID = transaction.ID,
                LocationID = transaction.Location?.ID ?? 0,
                ControllerID = transaction.Register?.Controller?.ID ?? 0,
                DeviceID = transaction.Register?.ID ?? 0,
                Number = transaction.NumberRaw ?? string.Empty,
                Type = XRequestType.ACTIONS,
                Parser = GetXParserType(parserType),
                Body = rawDataString,
                RawDataIDs = rawDataIds
            };

            // The args carry the envelope, the source transaction and the same body string.
            SendAction?.Invoke(this, new ParserActionSendEventArgs(xMessage, transaction, rawDataString));
        }

        /// <summary>
        /// CreateXMessage runs first and appends elements to posOutput in place. Because of that
        /// order, posOutput.ToString() here already holds Time, Location and TOConfig.
        /// </summary>
        public void OnSendAction(ParserType parserType, Transaction transaction, XElement posOutput, params long[] ids)
        {
            var xMessage = CreateXMessage(parserType, posOutput, transaction, XRequestType.ACTIONS, ids);
            SendAction?.Invoke(this, new ParserActionSendEventArgs(xMessage, transaction, posOutput.ToString()));
        }

        /// <summary>
        /// Same pattern as the posOutput action overload, with request type CASH_OPERATIONS.
        /// </summary>
        public void OnSendCashOperation(ParserType parserType, CashOperation cashOperation, XElement posOutput, params long[] ids)
        {
            var xMessage = CreateXMessage(parserType, posOutput, cashOperation, XRequestType.CASH_OPERATIONS, ids);
            SendCashOperation?.Invoke(this, new ParserCashOperationSendEventArgs(xMessage, cashOperation, posOutput.ToString()));
        }

        /// <summary>
        /// Uses the Message overload, so the location comes from the caller and no TOConfig is
        /// added.
        /// </summary>
        public void OnSendData(Location location, ParserType parserType, Message message, XElement posOutput, params long[] ids)
        {
            var xMessage = CreateXMessage(location, parserType, posOutput, message, XRequestType.DATA, ids);
            SendData?.Invoke(this, new ParserDataSendEventArgs(xMessage, posOutput.ToString()));
        }

        /// <summary>
        /// A report sent here goes out as DATA on SendData. OnSendReport uses REPORTS and
        /// SendReport.
        /// </summary>
        public void OnSendData(ParserType parserType, Report report, XElement posOutput, params long[] ids)
        {
            var xMessage = CreateXMessage(parserType, posOutput, report, XRequestType.DATA, ids);
            SendData?.Invoke(this, new ParserDataSendEventArgs(xMessage, posOutput.ToString()));
        }

        /// <summary>
        /// Same as the report overload above, for a Data object.
        /// </summary>
        public void OnSendData(ParserType parserType, Data data, XElement posOutput, params long[] ids)
        {
            var xMessage = CreateXMessage(parserType, posOutput, data, XRequestType.DATA, ids);
            SendData?.Invoke(this, new ParserDataSendEventArgs(xMessage, posOutput.ToString()));
        }

        /// <summary>
        /// Same as the report data overload, but typed REPORTS and raised on SendReport.
        /// </summary>
        public void OnSendReport(ParserType parserType, Report report, XElement posOutput, params long[] ids)
        {
            var xMessage = CreateXMessage(parserType, posOutput, report, XRequestType.REPORTS, ids);
            SendReport?.Invoke(this, new ParserReportSendEventArgs(xMessage, posOutput.ToString()));
        }

        /// <summary>
        /// Message-based counterpart of the report overload above.
        /// </summary>
        public void OnSendReport(Location location, ParserType parserType, Message message, XElement posOutput, params long[] ids)
        {
            var xMessage = CreateXMessage(location, parserType, posOutput, message, XRequestType.REPORTS, ids);
            SendReport?.Invoke(this, new ParserReportSendEventArgs(xMessage, posOutput.ToString()));
        }

        /// <summary>
        /// Same pattern, request type TIME_CLOCKS, with the time clock passed along in the args.
        /// </summary>
        public void OnSendTimeClock(ParserType parserType, TimeClock timeClock, XElement posOutput, params long[] ids)
        {
            var xMessage = CreateXMessage(parserType, posOutput, timeClock, XRequestType.TIME_CLOCKS, ids);
            SendTimeClock?.Invoke(this, new ParserTimeClockSendEventArgs(xMessage, timeClock, posOutput.ToString()));
        }

        /// <summary>
        /// Unlike OnSendAction, this includes every action in the group whatever the status, and
        /// first fills each action's Duration.
        /// </summary>
        public void OnSendTransaction(ParserType parserType, TransactionGroup transactionGroup, Transaction transaction)
        {
            // Primeiro, corrigi a ordem das ações
            ReorganizeActions(transactionGroup);

            // Depois, tratando o RAW DATA...

            XElement rawData = XElement.Parse(transaction.RawData);

            //limpa tag Actions do rawdata
            var actions = new XElement("Actions");

            // With a single action (or none), Duration is left unchanged.
            if (transactionGroup.Actions.Count > 1)
            {
                // Duration is the gap in whole seconds to the action before it by collection
                // position, and the first action gets 0. Example: 10:00:00, 10:00:30, 10:01:15
                // gives 0, 30 and 45. The int cast drops fractional seconds.
                for (int i = 0; i < transactionGroup.Actions.Count; i++)
                {
                    if (i == 0)
                        transactionGroup.Actions.ElementAt(i).Duration = 0;
                    else
                    {
                        var atualAction = transactionGroup.Actions.ElementAt(i);
                        var lastAction = transactionGroup.Actions.ElementAt(i - 1);

                        if (atualAction != null && lastAction != null)
                            atualAction.Duration = (int)(atualAction.ActionDateTime - lastAction.ActionDateTime).TotalSeconds;

                    }
                }
            }

            // Montando o RAW DATA com tags extras (TIME, LOCATION)

            //add tag actions
            transactionGroup.Actions.ForEach(e => {
                // Each action's XML is taken after Duration is set, so the computed values appear
                // in the body.
                actions.Add(e.AsXml());
            });

            // Same Time and Location handling as in OnSendAction, appended after Actions.
            XElement time = transactionGroup.Time.AsXml();
            XElement location = transaction.Location?.AsXml() ?? new XElement("Location");

            rawData.Add(actions);
            rawData.Add(time);
            rawData.Add(location);

            string rawDataString = rawData.ToString();

            // Atualizar transações que não foram enviadas.
            var notSendedTransactions = transactionGroup.Transactions.Where(t => t.IsSent == false).ToList();

            // Same collect-then-flag order as in OnSendAction, so a transaction's raw-data ID is
            // sent at most once per group through these paths.
            long[] rawDataIds = (from t in notSendedTransactions select t.RawDataID).ToArray();


            notSendedTransactions.ForEach(t => t.IsSent = true);

            // Depois montando o XMessage
            var xMessage = new XMessage
            {
                ID = transaction.ID,
                LocationID = transaction.Location?.ID ?? 0,
                ControllerID = transaction.Register?.Controller?.ID ?? 0,
                DeviceID = transaction.Register?.ID ?? 0,
                Number = transaction.NumberRaw ?? string.Empty,
                Type = XRequestType.TRANSACTIONS,
                Parser = GetXParserType(parserType),
                Body = rawDataString,
                RawDataIDs = rawDataIds
            };

            // Raised with the same body string that became the envelope's Body.
            SendTransaction?.Invoke(this, new ParserTransactionSendEventArgs(xMessage, transaction, rawDataString));
        }

        /// <summary>
        /// posOutput is changed by CreateXMessage before its ToString() is taken here.
        /// </summary>
        public void OnSendTransaction(ParserType parserType, Transaction transaction, XElement posOutput, params long[] ids)
        {
            var xMessage = CreateXMessage(parserType, posOutput, transaction, XRequestType.TRANSACTIONS, ids);
            SendTransaction?.Invoke(this, new ParserTransactionSendEventArgs(xMessage, transaction, posOutput.ToString()));
        }

        /// <summary>
        /// Each push gets a new Guid, so two pushes with identical text still differ.
        /// MultiLineMessage is false unless the caller passes it.
        /// </summary>
        public void OnPushDataToTextOverlay(string message, string registerId, DateTime videoDateTime, TextOverlayMode mode, bool multiLineMessage = false)
        {
            var ev = new PreParserPushTextOverlayEventArgs()
            {
                Message = message,
                RegisterGuid = Guid.NewGuid(),
                RegisterId = registerId,
                VideoDateTime = videoDateTime,
                Mode = mode,
                MultiLineMessage = multiLineMessage
            };
            // With no subscriber the overlay data is dropped.
            PushDataTextOverlay?.Invoke(this, ev);
        }

        /// <summary>
        /// Time is built from the object's local time, UTC time and offset, and Location is empty
        /// when absent. TOConfig copies the two text-overlay flags. All three are added to the
        /// caller's posOutput, so passing the same element twice appends them twice.
        /// </summary>
        private XMessage CreateXMessage(ParserType parserType, XElement posOutput, IPreParserObject preParserObject, XRequestType requestType, params long[] ids)
        {
            XElement time = new TimeInfo(preParserObject.LocalTime, preParserObject.UtcTime, preParserObject.Utc).AsXml();
            XElement location = preParserObject.Location?.AsXml() ?? new XElement("Location");

            // Configuration is read at send time, so a changed setting affects the next message.
            XElement tOConfig = new TOConfig(_configurationModule.GetConfiguration.EnableLocalLiveTextOverlay, _configurationModule.GetConfiguration.EnableLocalHistoricalTextOverlay).AsXml();


            posOutput.Add(time);
            posOutput.Add(location);
            posOutput.Add(tOConfig);
            string rawDataString = posOutput.ToString();


            return new XMessage
            {
                ID = preParserObject.ID,
                LocationID = preParserObject.Location?.ID ?? 0,
                ControllerID = preParserObject.Register?.Controller?.ID ?? 0,
                DeviceID = preParserObject.Register?.ID ?? 0,
                Number = preParserObject.NumberRaw ?? string.Empty,
                Type = requestType,
                Parser = GetXParserType(parserType),
                Body = rawDataString,
                RawDataIDs = ids
            };

        }

        /// <summary>
        /// A Message has no ID, register or controller, so those envelope fields are not set here.
        /// Only LocationID comes from the location parameter, as 0 when it is null.
        /// </summary>
        private XMessage CreateXMessage(Location location, ParserType parserType, XElement posOutput, Message message, XRequestType requestType, params long[] ids)
        {
            XElement time = new TimeInfo(message.LocalTime, message.UtcTime, message.Utc).AsXml();
            XElement loc = location?.AsXml() ?? new XElement("Location");

            posOutput.Add(time);
            posOutput.Add(loc);
            string rawDataString = posOutput.ToString();

            return new XMessage
            {
                LocationID = location?.ID ?? 0,
                Number = string.Empty,
                Type = requestType,
                Parser = GetXParserType(parserType),
                Body = rawDataString,
                RawDataIDs = ids
            };
        }

        /// <summary>
        /// Merges item actions of the six add/remove types that share a GroupID into the earliest
        /// one, then renumbers Order. Example: orders 1 to 5 where 2, 3 and 4 are products with
        /// GroupID 7. Order 2 gets Count 3, orders 3 and 4 are removed (any action with GroupID 7
        /// ranked later goes too), and order 5 becomes 3.
        /// </summary>
        private static void ReorganizeActions(TransactionGroup transactionGroup)
        {
            // Criar uma lista de ações que são de itens adicionados e removidos
            var itemActions = transactionGroup.Actions.Where(a => a.GetType() == typeof(TransactionMealAddedAction) || a.GetType() == typeof(TransactionMealRemovedAction) || a.GetType() == typeof(TransactionProductAddedAction) || a.GetType() == typeof(TransactionProductRemovedAction) || a.GetType() == typeof(TransactionQualifierAddedAction) || a.GetType() == typeof(TransactionQualifierRemovedAction)).ToList();
            // Se a lista não estiver vazia, significa que há uma ação que foi dividida e, portanto, precisará reorganizar as ações
            if (itemActions.Any())
            {
                // Primeiro, criar um grupo para todas as ações que possuem o mesmo GroupID
                var groups = itemActions.GroupBy(a => a.GroupID).Where(b => b.Count() > 1).Select(c => new { GroupID = c.Key, Count = c.Count(), Order = c.Min(d => d.Order) }).ToList();

                // Depois de criar os grupos, verificar se algum grupo existe
                if (groups.Any())
                {
                    // Depois, um por um, corrigir a contagem na primeira ação e remover o restante da lista
                    foreach (var group in groups)
                    {
                        // group.Order is the lowest Order among the group's item actions, so this
                        // finds the kept action.
                        transactionGroup.Actions.First(b => b.GroupID == group.GroupID && b.Order == group.Order).Count = group.Count;

                        // ToList takes a snapshot first, so removing from Actions does not disturb
                        // the loop.
                        foreach (var action in transactionGroup.Actions.Where(b => b.GroupID == group.GroupID && b.Order > group.Order).ToList())
                        {
                            transactionGroup.Actions.Remove(action);
                        }
                    }


                    // Reorganiza a ordem das ações
                    var orderIndex = 0;
                    // OrderBy sorts the whole sequence before the loop starts changing Order, so
                    // the new ranks follow the old Order values. Renumbering only happens when
                    // some group was merged.
                    foreach (var action in transactionGroup.Actions.OrderBy(b => b.Order))
                    {
                        action.Order = ++orderIndex;
                    }
                }
            }
        }

        /// <summary>
        /// Maps by name. The enum's name is parsed case-sensitively into XParserType. A value with
        /// no name becomes a numeric string that TryParse accepts, and IsDefined then rejects it.
        /// UNKNOWN and any missing name lead to NotSupportedException, which every send building an
        /// envelope passes on to its caller.
        /// </summary>
        private static XParserType GetXParserType(ParserType parserType)
        {
            XParserType convertedParserType;
            bool convertToEnum = Enum.TryParse(Convert.ToString(parserType), false, out convertedParserType);
            if (convertToEnum && Enum.IsDefined(typeof(XParserType), convertedParserType) && convertedParserType != XParserType.UNKNOWN)
            {
                return convertedParserType;
            }
            else
            {
                throw new NotSupportedException($"Error at converting ParserType to XParserType:  Parser is not supported: {parserType}");
            }
        }
    }
}
