/*
 * Drains the pending items held in an Aloha repository and forwards each one, as a pre-parsed
 * object plus its XML body, to the parser event module. SendChecks is the entry point and runs six
 * passes in a fixed order: closed checks, no-sale actions, time clocks, cash drops, employee event
 * messages and GND messages. Checks and queued actions are marked IsProcessed so later calls skip
 * them. Processed actions are removed at the start of the next pass over their collection, while
 * the employee event and GND message lists are cleared after sending. Each check transaction also
 * carries the repository's current time event ids, which are cleared after each check is sent.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using PrisaZa.EZ360Parser.PreParser.Modules;
using PrisaZa.EZ360Parser.PreParser.PreParsers.Aloha.ActionPreParsers;
using PrisaZa.EZ360Parser.PreParser.PreParsers.Aloha.Models;
using PrisaZa.EZ360Parser.PreParser.PreParsers.Aloha.Models.Dictionaries;
using PrisaZa.EZ360Parser.PreParser.PreParsers.Aloha.Models.Repositories;
using PrisaZa.BriteFen.Objects;
using PrisaZa.BriteFen.Objects.CashOperations;
using PrisaZa.BriteFen.Objects.Locations;
using PrisaZa.BriteFen.Objects.Logging.Abstraction;
using PrisaZa.BriteFen.Objects.Messages;
using PrisaZa.BriteFen.Objects.Parsers;
using PrisaZa.BriteFen.Objects.TimeClocks;
using PrisaZa.BriteFen.Objects.Transactions;

namespace PrisaZa.EZ360Parser.PreParser.PreParsers.Aloha.SubParsers
{
    internal class AlohaPreParserSender : IAlohaPreParserSender
    {
        private readonly ILogging _logger;
        private readonly IAlohaRepository _alohaRepository;
        private readonly IAlohaDictionaries _alohaDictionaries;
        private readonly IAlohaXmlParser _alohaXmlParser;
        private readonly TransactionPreParser _transactionPreParser;
        private readonly TimeClockPreParser _timeClockPreParser;
        private readonly ParserEventModule _parserEventModule;
        private readonly CashDropPreParser _cashDropPreParser;
        private readonly GndPreParser _gndPreParser;
        private readonly Location _location;
        private readonly Register _register;

        public AlohaPreParserSender(ILogging logger, IAlohaRepository alohaRepository, Location location, Repository repository, IAlohaDictionaries alohaDictionaries, ParserEventModule parserEventModule, IAlohaXmlParser alohaXmlParser)
        {
            _logger = logger;
            _alohaRepository = alohaRepository;
            _location = location;
            _alohaDictionaries = alohaDictionaries;
            _parserEventModule = parserEventModule;
            _alohaXmlParser = alohaXmlParser;
            _transactionPreParser = new TransactionPreParser();
            _timeClockPreParser = new TimeClockPreParser();
            _cashDropPreParser = new CashDropPreParser();
            _gndPreParser = new GndPreParser(alohaDictionaries, alohaRepository);

            // Uses the first register whose controller location has the same ID as this location.
            // If none matches, a register numbered 1 with ID 1 is used, so GND transactions built
            // in SendGnds always get a register.
            Register regio = repository.Registers.Values.FirstOrDefault(r => (r.Controller.Location).ID == location.ID);
            if (regio == null)
            {
                regio = new Register();
                regio.Number = 1;
                regio.ID = 1;
            }

            _register = regio;
        }

        /// <summary>
        /// The last five passes each catch and log their own exceptions, so a failure in one does
        /// not stop the passes after it; transaction checks are caught one check at a time instead.
        /// </summary>
        public void SendChecks()
        {
            _logger.Trace($"Collection count: {_alohaRepository.CheckRepository.CheckCollection.Count}.");
            SendTransactionChecks();
            SendNoSaleChecks();
            SendTimeClocks();
            SendCashDrops();
            SendEmployeeEvents();
            SendGnds();
        }

        private void SendTransactionChecks()
        {
            int counter = 0;
            // Only closed checks that are not yet processed are sent. A check whose preparation or
            // send throws skips the IsProcessed assignment through continue, so it is tried again
            // on the next SendChecks call.
            foreach (Check check in _alohaRepository.CheckRepository.CheckCollection.Where(check => check.IsCheckClosed && !check.IsProcessed))
            {
                try
                {
                    PrepareTransactionCheck(check, out Transaction transaction, out XElement posoutput, out List<long> idsCollection);

                    counter++;
                    _parserEventModule.OnSendTransaction(ParserType.ALOHA, transaction, posoutput, idsCollection.ToArray());
                    // Cleared after every sent check so that time event ids attached to this check
                    // are not also attached to the next one.
                    _alohaRepository.CurrentTimeEventIds.Clear();
                }
                catch (Exception e)
                {
                    _logger.Error($"Error while preparsing transaction of checkID: {check.CheckID}. Exception details {e.Message}");
                    continue;
                }

                // Set only after a successful send, which is what keeps a check from being sent
                // twice.
                check.IsProcessed = true;
            }

            if (counter != 0)
            {
                _logger.Information($"Sent {counter} transactions.");
            }
        }

        /// <summary>
        /// Rebuilds check.Actions through the dictionaries, pre-parses the check into a Transaction
        /// and parses its RawData as XML; invalid XML throws into the caller's catch. Cast requires
        /// every action to be a SpyMessage, or it throws as well. Ids equal to -1 are left out, so
        /// actions with ids 10, -1 and 12 give [10, 12], and the current time event ids are then
        /// appended.
        /// </summary>
        private void PrepareTransactionCheck(Check check, out Transaction transaction, out XElement posoutput, out List<long> idsCollection)
        {
            check.Actions = check.ProcessActionsIntoTransaction(_alohaDictionaries);
            transaction = _transactionPreParser.PreParseTransaction(check);

            posoutput = XElement.Parse(transaction.RawData);
            idsCollection = check.Actions.Cast<SpyMessage>().Where(c => c.RawDataID != -1L).Select(c => c.RawDataID).ToList();
            if (_alohaRepository.CurrentTimeEventIds.Count != 0)
            {
                idsCollection.AddRange(_alohaRepository.CurrentTimeEventIds);
            }
        }

        private void SendNoSaleChecks()
        {
            try
            {
                // A null or empty collection returns before anything is logged.
                if (_alohaRepository.NoSaleRepository.NoSaleCollection == null || _alohaRepository.NoSaleRepository.NoSaleCollection.Count == 0)
                {
                    return;
                }

                // Items marked processed in an earlier call are removed first. The ToList copy is
                // needed because removing from the collection while enumerating it would throw.
                List<NoSaleAction> noSaleTransactions = _alohaRepository.NoSaleRepository.NoSaleCollection.Where(noSaleTransaction => noSaleTransaction.IsProcessed).ToList();
                int counter = 0;
                foreach (NoSaleAction noSaleTransaction in noSaleTransactions)
                {
                    _alohaRepository.NoSaleRepository.NoSaleCollection.Remove(noSaleTransaction);
                }

                // An exception here ends the whole loop. The failing item and any after it stay
                // unprocessed and are retried on the next call.
                foreach (NoSaleAction noSaleTransaction in _alohaRepository.NoSaleRepository.NoSaleCollection)
                {
                    if (!noSaleTransaction.IsProcessed)
                    {
                        Transaction transactionNoSales = _transactionPreParser.PreParseTransactionWithNoSale(noSaleTransaction);
                        XElement messageBody = XElement.Parse(transactionNoSales.RawData);
                        _parserEventModule.OnSendTransaction(ParserType.ALOHA, transactionNoSales, messageBody, transactionNoSales.RawDataID);
                        noSaleTransaction.IsProcessed = true;
                        counter++;
                    }
                }
                if (counter != 0)
                {
                    _logger.Information($"Sent {counter} transactions with NoSale.");
                }
            }
            catch (Exception e)
            {
                _logger.Error($"Error while preparsing transaction with no sale. Exception details {e.Message}");
            }
        }

        /// <summary>
        /// Uses the same remove-then-send pattern as the no-sale pass. Each time clock is
        /// pre-parsed and its RawData parsed as the message body.
        /// </summary>
        private void SendTimeClocks()
        {
            try
            {
                if (_alohaRepository.TimeClockRepository.TimeClockCollection == null || _alohaRepository.TimeClockRepository.TimeClockCollection.Count == 0)
                {
                    return;
                }

                List<TimeClockAction> processedTimeClocks = _alohaRepository.TimeClockRepository.TimeClockCollection.Where(timeClock => timeClock.IsProcessed).ToList();
                int counter = 0;
                foreach (TimeClockAction processedTimeClock in processedTimeClocks)
                {
                    _alohaRepository.TimeClockRepository.TimeClockCollection.Remove(processedTimeClock);
                }

                foreach (TimeClockAction timeClock in _alohaRepository.TimeClockRepository.TimeClockCollection)
                {
                    if (!timeClock.IsProcessed)
                    {
                        TimeClock timeClockObject = _timeClockPreParser.PreParseTimeClock(timeClock);
                        XElement messageBody = XElement.Parse(timeClockObject.RawData);
                        _parserEventModule.OnSendTimeClock(ParserType.ALOHA, timeClockObject, messageBody, timeClockObject.RawDataID);
                        timeClock.IsProcessed = true;
                        counter++;
                    }
                }
                if (counter != 0)
                {
                    _logger.Information($"Sent {counter} time clocks.");
                }
            }
            catch (Exception e)
            {
                _logger.Error($"Error while preparsing time clock. Exception details {e.Message}");
            }
        }

        /// <summary>
        /// Uses the same remove-then-send pattern, but the body comes from
        /// GenerateCashOperationXml, which adds a checksum element and falls back to an empty
        /// posoutput element if the raw data cannot be parsed.
        /// </summary>
        private void SendCashDrops()
        {
            try
            {
                if (_alohaRepository.CashDropRepository.CashDropCollection == null || _alohaRepository.CashDropRepository.CashDropCollection.Count == 0)
                {
                    return;
                }

                List<CashDropAction> processedCashDrops = _alohaRepository.CashDropRepository.CashDropCollection.Where(cashDrop => cashDrop.IsProcessed).ToList();
                int counter = 0;
                foreach (CashDropAction processedCashDrop in processedCashDrops)
                {
                    _alohaRepository.CashDropRepository.CashDropCollection.Remove(processedCashDrop);
                }

                foreach (CashDropAction cashDrop in _alohaRepository.CashDropRepository.CashDropCollection)
                {
                    if (!cashDrop.IsProcessed)
                    {
                        CashOperation cashOperation = _cashDropPreParser.PreParseCashDrop(cashDrop);
                        XElement messageBody = _alohaXmlParser.GenerateCashOperationXml(cashOperation);
                        _parserEventModule.OnSendCashOperation(ParserType.ALOHA, cashOperation, messageBody, cashOperation.RawDataID);
                        cashDrop.IsProcessed = true;
                        counter++;
                    }
                }
                if (counter != 0)
                {
                    _logger.Warning($"Sent {counter} cash drops.");
                }
            }
            catch (Exception e)
            {
                _logger.Error($"Error while preparsing cash drops. Exception details {e.Message}");
            }
        }

        /// <summary>
        /// Employee event messages are forwarded unchanged with this location and are not
        /// pre-parsed. The list is cleared only after all of them are sent, so an exception partway
        /// through leaves every message, including those already sent, in the list for the next
        /// call.
        /// </summary>
        private void SendEmployeeEvents()
        {
            try
            {
                if (_alohaRepository.EmployeeEventMessages == null || _alohaRepository.EmployeeEventMessages.Count == 0)
                {
                    return;
                }

                int counter = 0;
                foreach (Message employeeEventMessage in _alohaRepository.EmployeeEventMessages)
                {
                    XElement posoutput = XElement.Parse(employeeEventMessage.Body);
                    _parserEventModule.OnSendData(_location, ParserType.ALOHA, employeeEventMessage, posoutput, employeeEventMessage.ID);
                    counter++;
                }

                if (counter != 0)
                {
                    _logger.Information($"Sent {counter} employee events.");
                }

                _alohaRepository.EmployeeEventMessages.Clear();
            }
            catch (Exception e)
            {
                _logger.Error($"Error while preparsing employee events. Exception details {e.Message}");
            }
        }

        /// <summary>
        /// Each GND body is pre-parsed into a transaction using this location and the register
        /// chosen in the constructor. GenerateGndEventXml then enriches the XML and confirms the
        /// GND receipt in the check repository before the send. As with employee events, the list
        /// is cleared only after the whole loop succeeds.
        /// </summary>
        private void SendGnds()
        {
            try
            {
                if (_alohaRepository.GndMessages == null || _alohaRepository.GndMessages.Count == 0)
                {
                    return;
                }

                int counter = 0;
                foreach (Message gndMessage in _alohaRepository.GndMessages)
                {
                    XElement posoutput = XElement.Parse(gndMessage.Body);
                    Transaction alohaTransaction = _gndPreParser.PreParseTransaction(posoutput, gndMessage, _location, _register);
                    XElement gndPosoutput = _alohaXmlParser.GenerateGndEventXml(posoutput, _alohaRepository, _gndPreParser, alohaTransaction);
                    _parserEventModule.OnSendTransaction(ParserType.ALOHA, alohaTransaction, gndPosoutput, alohaTransaction.RawDataID);
                    counter++;
                }

                if (counter != 0)
                {
                    _logger.Information($"Sent {counter} gnd events.");
                }

                _alohaRepository.GndMessages.Clear();
            }
            catch (Exception e)
            {
                _logger.Error($"Error while preparsing gnd events. Exception details {e.Message}");
            }
        }
    }
}
