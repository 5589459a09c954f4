/*
 * Groups Uniwell text messages into transaction and data objects. ParseMessages walks the messages
 * in order. A body starting with BILL opens or extends a transaction keyed by the number at its
 * end. Later bodies join the current transaction until one matches the transaction end pattern.
 * Bodies outside a transaction collect as data until one matches a data end pattern or a new BILL
 * arrives. The buffers and current number are instance fields, so a run left unfinished in one
 * call carries over to the next call on the same instance.
 */
using PrisaZa.EZ360Parser.PreParser.PreParsers.Uniwell.Models;
using PrisaZa.BriteFen.Objects.Locations;
using PrisaZa.BriteFen.Objects.Messages;
using PrisaZa.BriteFen.Objects.Logging;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text.RegularExpressions;

namespace PrisaZa.EZ360Parser.PreParser.PreParsers.Uniwell
{
    /// <summary>
    /// Class for matching transactions with reports. Taking out invalid xml characters.
    /// </summary>
    internal class MessageProcessor
    {
        private readonly Location _location;

        private readonly MainLogger _logger;

        /// <summary>
        /// Open transactions keyed by bill number; an entry is removed when its end line has been
        /// seen.
        /// </summary>
        private readonly IDictionary<long, List<Message>> _transactionMessages = new Dictionary<long, List<Message>>();

        /// <summary>
        /// Data messages collected since the last flush; cleared by GenerateData.
        /// </summary>
        private readonly List<Message> _dataMessages = new List<Message>();

        /// <summary>
        /// Dictionary constains the list of known transaction end patterns.
        /// </summary>
        private readonly Collection<string> DATA_END_PATTERNS = new Collection<string>
        {
            "^\\s*" + "\\d+" + "\\s+" + "\\d\\d[/]\\d\\d[/]\\d\\d\\d\\d" + "\\s*" + "\\b((1[0-2]|0?[1-9])[:]([0-5][0-9]) ([AaPp][Mm]))", // e.g. " 1 12/08/2019 1:00 AM"
            "^\\s*" + "\\d+" + "\\s+" + "\\d\\d[/]\\d\\d[/]\\d\\d\\d\\d" + "\\s*" + "\\b((1[0-2]|0?[1-9])[:]([0-5][0-9]) ([AaPp][Mm]))" + "\\s*[R]", // e.g " 1 12/08/2019 1:00 AM R"
            "^PREVIOUS BALANCE" + "\\s+\\d+[.]\\d+" //e.g. "Previous Balance 0.00"
        };

        /// <summary>
        /// Unique transaction end pattern.
        /// </summary>
        private const string TRANSACTION_END_PATTERN = "\\s*" + "\\d+" + "\\s+" + "\\d+" + "\\s+" + "\\d+"
                                                       + "\\s+" + "\\d+" + "\\s+" + "\\d\\d[/]\\d\\d[/]\\d\\d\\d\\d" //e.g. " 1   1  1234 1325 12/07/2016"
                                                       + "\\s*" + "\\b((1[0-2]|0?[1-9])[:]([0-5][0-9]) ([AaPp][Mm]))"; // e.g. 9:27 AM 

        /// <summary>
        /// Number of the transaction that non-BILL messages join; 0 when no transaction is current.
        /// </summary>
        private long _currentTransactionNumber;

        /// <summary>
        /// Concructor.
        /// </summary>
        /// <param name="location"></param>
        public MessageProcessor(Location location)
        {
            _location = location;
            _logger = MainLogger.GetLogger;
        }

        /// <summary>
        /// Parse messages and get uniwell objects.
        /// </summary>
        /// <param name="messages">Source messages.</param>
        /// <returns>Processed uniwell objects.</returns>
        public IList<UniwellObject> ParseMessages(IEnumerable<Message> messages)
        {
            var uniwellObjects = new List<UniwellObject>();

            foreach (var message in messages)
            {
                // The cleaned body replaces the original on the message itself, so the objects
                // built here carry the stripped text.
                message.Body = CleanInvalidXmlChars(message.Body);

                // The check is case-sensitive and ignores leading whitespace.
                if (message.Body.Trim().StartsWith("BILL"))
                {
                    //// Get transaction number from top of transaction bill.

                    if (long.TryParse(message.Body.Split().Last(x => !string.IsNullOrEmpty(x)), out var tranNumber))
                    {
                        // Split() breaks on whitespace and Last skips empty tokens, so "BILL  1234
                        // " gives 1234. A repeated number appends to the existing transaction. If
                        // the last token is not a number, as in a body of just "BILL", the message
                        // is stored in neither buffer.
                        if (_transactionMessages.Keys.Any(x => x == tranNumber))
                        {
                            _currentTransactionNumber = tranNumber;
                            _transactionMessages[tranNumber].Add(message);
                        }
                        else
                        {
                            _transactionMessages.Add(tranNumber, new List<Message> { message });
                            _currentTransactionNumber = tranNumber;
                        }
                    }

                    //// End previous data.

                    if (_dataMessages.Any())
                    {
                        // A new bill closes any pending data run even without a data end line, so
                        // data and transaction messages never share one object.
                        var uniwellObject = GenerateData();

                        if (uniwellObject != null)
                            uniwellObjects.Add(uniwellObject);
                    }
                }
                else if (_transactionMessages.ContainsKey(_currentTransactionNumber) && _transactionMessages[_currentTransactionNumber].Any())
                {
                    // A message joins the current transaction only while that transaction still
                    // has messages. After GenerateTransaction the current number moves to another
                    // open transaction or to 0.
                    _transactionMessages[_currentTransactionNumber].Add(message);

                    // The match is unanchored: four numbers, a dd/dd/dddd date and an h:mm AM/PM
                    // time anywhere in the body end the transaction. The BILL message itself is
                    // never tested against this pattern.
                    if (Regex.IsMatch(message.Body, TRANSACTION_END_PATTERN))
                    {
                        var uniwellObject = GenerateTransaction();

                        if (uniwellObject != null)
                            uniwellObjects.Add(uniwellObject);
                    }
                }
                else
                {
                    _dataMessages.Add(message);

                    // The data patterns are anchored to the start of the body. The balance pattern
                    // needs uppercase PREVIOUS BALANCE, since no ignore-case option is given.
                    if (DATA_END_PATTERNS.Any(x => Regex.IsMatch(message.Body, x)))
                    {
                        var uniwellObject = GenerateData();

                        if (uniwellObject != null)
                            uniwellObjects.Add(uniwellObject);
                    }
                }
            }

            return uniwellObjects;
        }

        /// <summary>
        /// Update sent messages status.
        /// </summary>
        /// <param name="messages">The list of messages.</param>
        public void UpdateMessages(IEnumerable<Message> messages)
        {
            messages
                .Where(x => x.Status == MessageStatus.PROCESSING)
                .ForEach(x => x.Status = MessageStatus.PARSED);
        }

        private UniwellObject GenerateTransaction()
        {
            var uniwellObject = new UniwellObject
            {
                MessageType = MessageType.TRANSACTION,
                Messages = _transactionMessages[_currentTransactionNumber].ToList(),
                Location = _location
            };

            // The finished transaction is dropped. The current number becomes whatever key Last()
            // yields from the remaining entries, or 0 when none remain, so later messages attach
            // to that transaction.
            _transactionMessages.Remove(_currentTransactionNumber);

            if (_transactionMessages.Any())
                _currentTransactionNumber = _transactionMessages.Last().Key;
            else
                _currentTransactionNumber = 0;

            return uniwellObject;
        }

        private UniwellObject GenerateData()
        {
            var uniwellObject = new UniwellObject();
            uniwellObject.MessageType = MessageType.DATA;
            // The messages are copied before Clear so the returned object keeps them.
            uniwellObject.Messages = _dataMessages.ToList();
            uniwellObject.Location = _location;
            _dataMessages.Clear();
            return uniwellObject;
        }

        /// <summary>
        /// This function replaces not allowed XML characters with empty spaces.
        /// </summary>
        /// <param name="text">Raw message text.</param>
        /// <returns>Text without non valid XML characters.</returns>
        public static string CleanInvalidXmlChars(string text)
        {
            // Tab, LF, CR and the listed ranges are kept, and every other character is deleted.
            // For example, "A\x01B" becomes "AB", and \x0B is dropped too.
            var re = @"[^\x09\x0A\x0D\x20-\uD7FF\uE000-\uFFFD\uD800-\uDFFF]";
            return Regex.Replace(text, re, "");
        }
    }
}
