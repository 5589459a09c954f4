/*
 * Runs the Uniwell, Revention and Verifone pre-parsers, each created through Harness.Create from
 * the controller module, on plain-text messages. Uniwell keeps a bill open across Run calls on the
 * same parser and sends it only when the closing line with date and time arrives. Revention groups
 * the events before a line of hashes into one transaction; the hash line itself produces no
 * output. Verifone groups lines by the register part of each message's Source, so interleaved
 * lines from two registers give two transactions.
 */
using System.Linq;
using PrisaZa.BriteFen.Objects.Messages;
using PrisaZa.BriteFen.Objects.Parsers;
using PrisaZa.EZ360DataInterface.Objects;
using Xunit;

namespace PrisaZa.Parsers2Tests
{
    /// <summary>
    /// Uniwell, Revention and Verifone: printed lines, one per message, grouped into objects.
    /// </summary>
    public class LineParsersTests
    {
        [Fact]
        public void UniwellBillIsSentWhenItsEndLineArrives()
        {
            using (var h = new Harness())
            {
                // The parser is kept so the second Run call sees the bill opened by the first; a
                // fresh Create would start without it.
                var parser = h.Create(ParserType.UNIWELL);
                var bill = Harness.Message(1, "BILL 0001 TABLE 5 123");
                var item = Harness.Message(2, "1 BURGER 5.00");
                Harness.Run(parser, bill, item);
                Assert.Empty(h.Sent);

                // This spaced line ending in a date and a 12-hour time is what completes the bill;
                // without it messages 1 and 2 stay unsent, as the empty Sent above shows.
                var end = Harness.Message(3, " 1   1  1234 1325 12/07/2016 9:27 AM");
                Harness.Run(parser, end);

                var sent = h.Single(XRequestType.TRANSACTIONS);
                Assert.Equal(XParserType.UNIWELL, sent.Parser);
                Assert.Equal(new long[] { 1, 2, 3 }, sent.RawDataIDs);
                Assert.All(new[] { bill, item, end }, m => Assert.Equal(MessageStatus.PARSED, m.Status));
            }
        }

        [Fact]
        public void ReventionEventsUpToTheHashLineAreOneTransactionOfTheStation()
        {
            using (var h = new Harness())
            {
                // Station2 at the end of the start line is expected to appear as station="2" in
                // the sent body.
                var start = Harness.Message(1, "Start POS 1 Station2");
                var item = Harness.Message(2, "1 Burger 5.00");
                var close = Harness.Message(3, "#####");
                Harness.Run(h.Create(ParserType.REVENTION), start, item, close);

                var sent = h.Single(XRequestType.TRANSACTIONS);
                Assert.Equal(XParserType.REVENTION, sent.Parser);
                // Only the start and item lines are linked; the hash line closes the group but is
                // not part of it.
                Assert.Equal(new long[] { 1, 2 }, sent.RawDataIDs);
                Assert.Contains("station=\"2\"", sent.Body);
                Assert.Equal(MessageStatus.PARSED, item.Status);
                Assert.Equal(MessageStatus.PREPARSER_ERROR_NOT_OUTPUT_DATA, close.Status);
            }
        }

        [Fact]
        public void VerifoneLinesOfOneRegisterAreOneTransactionOfThatRegister()
        {
            using (var h = new Harness())
            {
                var lines = new[]
                {
                    Harness.Message(1, "1 COFFEE 1.50", "pos1:3"),
                    Harness.Message(2, "PAY OUT 12.00", "pos1:4"),
                    Harness.Message(3, "TOTAL 1.50", "pos1:3")
                };
                Harness.Run(h.Create(ParserType.VERIFONE), lines);

                var sent = h.Sent.Where(m => m.Type == XRequestType.TRANSACTIONS).ToList();
                Assert.Equal(2, sent.Count);
                Assert.Equal(new long[] { 1, 3 }, sent[0].RawDataIDs);
                // pos1:3 corresponds to the harness register number 3, whose ID 100 is expected as
                // the DeviceID here.
                Assert.Equal(h.Register.ID, sent[0].DeviceID);
                Assert.Equal(new long[] { 2 }, sent[1].RawDataIDs);
                Assert.All(lines, m => Assert.Equal(MessageStatus.PARSED, m.Status));
            }
        }
    }
}
