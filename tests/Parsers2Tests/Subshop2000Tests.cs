/*
 * Tests the SUBSHOP2000 parser, which receives XML transmissions whose tables hold rows keyed by
 * transaction number. A sale is expected to be sent once its header, item and payment rows have
 * all arrived, possibly over several runs of one parser instance. Unfinished transactions should
 * be flushed when a new-day marker arrives. Periodic summaries holding all three tables can either
 * complete a waiting sale or send their own sales, with no number sent twice. An unknown table
 * gets an error status, and the control table goes out as a report.
 */
using System.Linq;
using PrisaZa.BriteFen.Objects.Messages;
using PrisaZa.BriteFen.Objects.Parsers;
using PrisaZa.EZ360DataInterface.Objects;
using Xunit;

namespace PrisaZa.Parsers2Tests
{
    public class Subshop2000Tests
    {
        /// <summary>
        /// One transmission with one data node holding one table of one row.
        /// </summary>
        internal static string Transmission(string table, string date, string transN, string fields)
        {
            // The date argument is month/day, so "03/05" yields sent_on "03/05/2024 10:00:05" and
            // tdate "03/05/24"; fields is inserted raw after the fixed transN, storeN, regN, tdate
            // and tim elements.
            return "<Transmission sent_on=\"" + date + "/2024 10:00:05\"><Data received_on=\"" + date + "/2024 10:00:01\">"
                + "<" + table + "><row><transN>" + transN + "</transN><storeN>1</storeN><regN>3</regN><tdate>" + date + "/24</tdate><tim>10:00:00</tim>"
                + fields + "</row></" + table + "></Data></Transmission>";
        }

        /// <summary>
        /// A periodic summary: header, item and payment tables, each with a row for sales 12 and 13.
        /// </summary>
        private static string Summary()
        {
            // Builds one Data node for a table with rows for transactions 12 and 13; both rows
            // carry an extra sdate and the same appended fields.
            string Table(string table, string fields) => "<Data received_on=\"03/05/2024 10:00:01\"><" + table + ">"
                + string.Concat(new[] { "12", "13" }.Select(n => "<row><transN>" + n + "</transN><storeN>1</storeN><regN>3</regN><tdate>03/05/24</tdate><sdate>03/05/24</sdate><tim>10:00:00</tim>" + fields + "</row>"))
                + "</" + table + "></Data>";
            // The header, item and payment tables share the numbers 12 and 13, so every sale in
            // the summary is complete within this one transmission.
            return "<Transmission sent_on=\"03/05/2024 10:00:05\">" + Table("salesjrhTable", "<trtype>s</trtype>")
                + Table("salesjrdTable", "<plu>10</plu>") + Table("salesjrtTable", "<amount>5.00</amount>") + "</Transmission>";
        }

        [Fact]
        public void SaleIsSentOnceHeaderItemsAndPaymentsHaveArrived()
        {
            using (var h = new Harness())
            {
                // The header and items alone leave sale 12 unfinished, which is why nothing may be
                // sent after the first run.
                var header = Harness.Message(1, Transmission("dalesjrhTable", "03/05", "12", "<trtype>s</trtype>"));
                var items = Harness.Message(2, Transmission("dalesjrdTable", "03/05", "12", "<plu>10</plu>"));
                var payments = Harness.Message(3, Transmission("salesjrtTable", "03/05", "12", "<amount>5.00</amount>"));
                var parser = h.Create(ParserType.SUBSHOP2000);
                Harness.Run(parser, header, items);
                Assert.Empty(h.Sent);

                // The payments arrive in a separate run of the same parser, so the rows read
                // earlier must still be held for sale 12 to be completed here.
                Harness.Run(parser, payments);

                var sent = h.Single(XRequestType.TRANSACTIONS);
                Assert.Equal("12", sent.Number);
                Assert.Equal(h.Register.ID, sent.DeviceID);
                Assert.Equal(XParserType.SUBSHOP2000, sent.Parser);
                Assert.Equal(new long[] { 1, 2, 3 }, sent.RawDataIDs.OrderBy(i => i));
                Assert.Contains("<Items>", sent.Body);
                Assert.All(new[] { header, items, payments }, m => Assert.Equal(MessageStatus.PARSED, m.Status));
            }
        }

        [Fact]
        public void NewDayFlushesMinimallyCompleteUnfinishedTransactions()
        {
            using (var h = new Harness())
            {
                var parser = h.Create(ParserType.SUBSHOP2000);
                // A sale without payments and a cash drop without its deposit row: both unfinished.
                Harness.Run(parser,
                    Harness.Message(1, Transmission("dalesjrhTable", "03/05", "12", "<trtype>s</trtype>")),
                    Harness.Message(2, Transmission("dalesjrdTable", "03/05", "12", "<plu>10</plu>")),
                    Harness.Message(3, Transmission("dalesjrhTable", "03/05", "13", "<trtype>n</trtype><comment>CASH-DROP</comment>")));
                Assert.Empty(h.Sent);

                // The next day's opening transaction starts a new day.
                Harness.Run(parser, Harness.Message(4, Transmission("dalesjrhTable", "03/06", "1", "<trtype>n</trtype><comment>STR-NEW-DAY</comment>")));

                // Sales 12 and 13 are expected in that order once the 03/06 row arrives;
                // transaction 1 of the new day is not among the sent transactions.
                Assert.Equal(new[] { "12", "13" }, h.Sent.Where(m => m.Type == XRequestType.TRANSACTIONS).Select(m => m.Number));
                // The cash drop also goes as a cash operation.
                Assert.Equal("13", h.Single(XRequestType.CASH_OPERATIONS).Number);
            }
        }

        [Fact]
        public void UnknownTableIsMarkedAndControlTableGoesAsReport()
        {
            using (var h = new Harness())
            {
                var unknown = Harness.Message(1, Transmission("fooTable", "03/05", "1", ""));
                var report = Harness.Message(2, Transmission("dlyctlTable", "03/05", "1", ""));
                Harness.Run(h.Create(ParserType.SUBSHOP2000), unknown, report);

                // The report is expected to carry only message 2's raw data ID, and the unknown
                // table is not part of it.
                Assert.Equal(new long[] { 2 }, h.Single(XRequestType.REPORTS).RawDataIDs);
                Assert.Equal(MessageStatus.PREPARSER_ERROR_UNKNOWN_MESSAGE_TYPE, unknown.Status);
                Assert.Equal(MessageStatus.PARSED, report.Status);
            }
        }

        [Fact]
        public void SummaryWithNoUnfinishedTransactionSendsItsSales()
        {
            using (var h = new Harness())
            {
                // On a fresh parser with nothing waiting, the summary alone is expected to send
                // sales 12 and 13.
                Harness.Run(h.Create(ParserType.SUBSHOP2000), Harness.Message(1, Summary()));

                Assert.Equal(new[] { "12", "13" }, h.Sent.Where(m => m.Type == XRequestType.TRANSACTIONS).Select(m => m.Number));
            }
        }

        [Fact]
        public void SaleWithOnlyItsHeaderTakesItemsAndPaymentsFromTheSummary()
        {
            using (var h = new Harness())
            {
                var parser = h.Create(ParserType.SUBSHOP2000);
                // Sale 12 arrives with only its header; the item and payment rows found in its
                // body must come from the summary in the next run.
                Harness.Run(parser, Harness.Message(1, Transmission("dalesjrhTable", "03/05", "12", "<trtype>s</trtype>")));
                Harness.Run(parser, Harness.Message(2, Summary()));

                var sale = h.Sent.First(m => m.Type == XRequestType.TRANSACTIONS && m.Number == "12");
                Assert.Contains("<plu>10</plu>", sale.Body);
                Assert.Contains("<amount>5.00</amount>", sale.Body);
            }
        }

        [Fact]
        public void SaleInALaterSummaryAgainIsNotSentTwice()
        {
            using (var h = new Harness())
            {
                var parser = h.Create(ParserType.SUBSHOP2000);
                // Sale 11 waits for its items, so the summaries are read from its date on.
                Harness.Run(parser, Harness.Message(1, Transmission("dalesjrhTable", "03/05", "11", "<trtype>s</trtype>")));
                // Three identical summaries follow one another, yet 12 and 13 must each appear
                // once, and the waiting sale 11 is never sent.
                for (var id = 2; id <= 4; id++)
                    Harness.Run(parser, Harness.Message(id, Summary()));

                Assert.Equal(new[] { "12", "13" }, h.Sent.Where(m => m.Type == XRequestType.TRANSACTIONS).Select(m => m.Number));
            }
        }
    }
}
