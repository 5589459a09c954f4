/*
 * Helpers for the Par parsers. They build POSOutput envelopes for time clocks and transactions,
 * and they read the number, date, time and grand total from a plain-text body.
 * PrepareTransactionLines splits the body into TokenData lines and tests them against two
 * definitions. SetTransactionDate, SetTransactionGross and SetTransactionNumber then read the
 * first line with the matching TokenType. Each setter leaves the transaction unchanged when no
 * such line exists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using System.Collections;

using PrisaZa.BriteFen.Objects;
using PrisaZa.BriteFen.Objects.Messages;
using PrisaZa.BriteFen.Objects.Parsers;
using PrisaZa.BriteFen.Objects.Tokens;
using PrisaZa.BriteFen.Objects.TimeClocks;
using PrisaZa.BriteFen.Objects.Transactions;
using PrisaZa.EZ360Parser.PreParser.Common.Extensions;


namespace PrisaZa.EZ360Parser.PreParser.PreParsers.Par
{
    public class ParUtils
    {
        public XElement GenerateTimeClockXML(TimeClock timeClock, ParserType parserType)
        {
            var posOutput = new XElement("POSOutput", 
                                         new XAttribute("vendor", System.Enum.GetName(typeof(ParserType), parserType)));

            var order = new XElement("Order", new XAttribute("type", System.Enum.GetName(typeof(TimeClockType), timeClock.Type)));

            // RawData is added as string content, so any markup in it is escaped as text rather
            // than nested.
            order.Add(new XElement("RawData", timeClock.RawData));

            posOutput.Add(order);

            return posOutput;
        }

        public XElement GenerateTransactionXML(Transaction transaction, ParserType parserType)
        {
            var posOutput = new XElement("POSOutput", 
                                         new XAttribute("vendor", System.Enum.GetName(typeof(ParserType), parserType)));

            // XAttribute does not accept a null value, so NumberRaw must already be set here, as
            // SetTransactionNumber does.
            var order = new XElement("Order", 
                                     new XAttribute("number", transaction.NumberRaw), 
                                     new XAttribute("type", System.Enum.GetName(typeof(TransactionType), transaction.Type)), 
                                     new XAttribute("order_time", string.Format("{0:yyyy-MM-dd HH:mm:ss}", transaction.TransactionDate)));

            order.Add(new XElement("RawData", transaction.RawData));

            posOutput.Add(order);

            return posOutput;
        }

        /// <summary>
        /// Splits the body into non-empty lines and runs only the DateTime and Transaction
        /// definitions against them. Any line that does not match keeps TokenType.LINE_NOT_PARSED.
        /// </summary>
        public IList<TokenData> PrepareTransactionLines(Message message, IEnumerable<TokenDefinition> lineDefinitions)
        {
            // The body is split only at Environment.NewLine, so other line breaks stay inside a
            // line. RemoveEmptyEntries drops blank lines.
            var lines = (from l in message.Body.Split(new[] { System.Environment.NewLine }, System.StringSplitOptions.RemoveEmptyEntries)
                         select new TokenData() { TokenType = TokenType.LINE_NOT_PARSED, Line = l }).ToList();

            var recoverable = from d in lineDefinitions where d.Type == TokenType.PAR_LINE_NUMBER_AND_DATE_TIME || d.Type == TokenType.PAR_LINE_GRAND_TOTAL select d;

            var outOfScope = 2;
            var addedTokens = 0;

            foreach (var l in lines)
            {
                foreach (var d in recoverable)
                {
                    if (d.Match(l))
                    {
                        addedTokens++;
                        // Stopping at the first matching definition makes each line count at most
                        // once.
                        break;
                    }
                }

                if (addedTokens == outOfScope)
                {
                    break;
                }
            }

            return lines;
        }

        public bool SetTransactionDate(Transaction transaction, IList<TokenData> lines)
        {
            var dateTimeSet = false;
            // If several header lines exist, only the first is used.
            var dateTimeToken = lines.FirstOrDefault(l => l.TokenType == TokenType.PAR_LINE_NUMBER_AND_DATE_TIME);

            if (dateTimeToken != null)
            {
                var dateString = dateTimeToken.GetData("Date");
                var timeString = dateTimeToken.GetData("Time");

                DateTime date;

                // The date must be exactly MM/dd/yy in the invariant culture. The time goes
                // through TryParse with the current culture, so the accepted time formats depend
                // on that culture.
                if (!string.IsNullOrEmpty(dateString) && 
                    !string.IsNullOrEmpty(timeString) && 
                    DateTime.TryParseExact(string.Format("{0}", dateString), "MM/dd/yy", 
                                           System.Globalization.CultureInfo.InvariantCulture, 
                                           System.Globalization.DateTimeStyles.None, out date))
                {
                    DateTime time;

                    if (DateTime.TryParse(string.Format("{0}", timeString), out time))
                    {
                        // Year, month and day come from the date, and hour, minute and second from
                        // the time, so milliseconds are dropped. BusinessDate is the same day at
                        // midnight.
                        var dateTime = new DateTime(date.Year, date.Month, date.Day, time.Hour, time.Minute, time.Second);
                        transaction.BusinessDate = new DateTime(dateTime.Year, dateTime.Month, dateTime.Day);
                        transaction.TransactionDate = dateTime;
                    }

                    // This is set once the date parses, even if the time does not. In that case
                    // both dates on the transaction keep their previous values.
                    dateTimeSet = true;
                }
            }

            return dateTimeSet;
        }

        public void SetTransactionGross(Transaction transaction, IList<TokenData> lines)
        {
            var transactionToken = lines.FirstOrDefault(l => l.TokenType == TokenType.PAR_LINE_GRAND_TOTAL);

            if (transactionToken != null)
            {
                // Gross is written only when a grand total line exists; otherwise it keeps its
                // previous value.
                transaction.Gross = transactionToken.GetData("Gross").AsDecimal();
            }
        }

        public bool SetTransactionNumber(Transaction transaction, IList<TokenData> lines)
        {
            var numberSet = false;

            // Sales Header
            switch (transaction.Type)
            {
                case TransactionType.SALE_HEADER:
                {
                    var headerToken = lines.FirstOrDefault(l => l.TokenType == TokenType.PAR_LINE_NUMBER_AND_DATE_TIME);

                    if (headerToken != null)
                    {
                        var number = headerToken.GetData("Number");

                        if (!string.IsNullOrEmpty(number))
                        {
                            // A four-character number gets a 0 after its first two characters:
                            // "1234" gives NumberRaw "12034", while ID is still read from the
                            // unpadded "1234".
                            if (number.Length == 4)
                            {
                                transaction.NumberRaw = string.Format("{0}0{1}", number.Substring(0, 2), number.Substring(2, 2));
                            }
                            else
                            {
                                transaction.NumberRaw = number;
                            }

                            transaction.ID = number.AsLong();
                            numberSet = true;
                        }
                    }
                    break;
                }
                // NOSALE and every other type copy the number unchanged; only SALE_HEADER pads it.
                case TransactionType.NOSALE:
                {
                    var noSaleToken = lines.FirstOrDefault(l => l.TokenType == TokenType.PAR_LINE_NUMBER_AND_DATE_TIME);

                    if (noSaleToken != null)
                    {
                        var number = noSaleToken.GetData("Number");

                        if (!string.IsNullOrEmpty(number))
                        {
                            transaction.NumberRaw = number;
                            transaction.ID = number.AsLong();
                            numberSet = true;
                        }
                    }
                    break;
                }
                default:
                {
                    var headerToken = lines.FirstOrDefault(l => l.TokenType == TokenType.PAR_LINE_NUMBER_AND_DATE_TIME);

                    if (headerToken != null)
                    {
                        var number = headerToken.GetData("Number");

                        if (!string.IsNullOrEmpty(number))
                        {
                            transaction.NumberRaw = number;
                            transaction.ID = number.AsLong();
                            numberSet = true;
                        }
                    }
                    break;
                }
            }

            return numberSet;
        }
    }
}
