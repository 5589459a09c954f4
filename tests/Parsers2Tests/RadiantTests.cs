/*
 * Tests the RADIANT parser through Harness by feeding receipt lines as messages with consecutive
 * IDs. Each test expects the lines of one receipt to be sent as a single TRANSACTIONS request that
 * carries all of their raw data IDs. The tests also expect a receipt split across two runs of one
 * parser instance to be joined. Printer control codes should be dropped, and characters above
 * Latin-1 kept.
 */
using System.Linq;
using PrisaZa.BriteFen.Objects.Messages;
using PrisaZa.BriteFen.Objects.Parsers;
using PrisaZa.EZ360DataInterface.Objects;
using Xunit;

namespace PrisaZa.Parsers2Tests
{
    public class RadiantTests
    {
        /// <summary>
        /// Six lines that form one complete receipt; the tests slice it with Take and Skip to split
        /// it across runs or to replace its first and last lines.
        /// </summary>
        private static readonly string[] Receipt =
        {
            "WELCOME TO ELROTIA", "EAT IN", "03/05/24 10:15 AM", "1 BURGER 5.00", "TOTAL 5.00", "THANK YOU COME BACK AGAIN"
        };

        /// <summary>
        /// Gives the bodies consecutive IDs starting at firstId, so Lines(5, a, b) yields messages
        /// 5 and 6 and the asserted ID sets line up with positions in Receipt.
        /// </summary>
        private static Message[] Lines(int firstId, params string[] bodies)
        {
            return bodies.Select((b, i) => Harness.Message(firstId + i, b)).ToArray();
        }

        [Fact]
        public void ReceiptSetIsSentAsOneTransactionAndItsLinesAreDone()
        {
            using (var h = new Harness())
            {
                var lines = Lines(1, Receipt);
                Harness.Run(h.Create(ParserType.RADIANT), lines);

                var sent = h.Single(XRequestType.TRANSACTIONS);
                Assert.Equal(XParserType.RADIANT, sent.Parser);
                Assert.Contains("type=\"Sale\"", sent.Body);
                Assert.Equal(new long[] { 1, 2, 3, 4, 5, 6 }, sent.RawDataIDs.OrderBy(i => i));
                // Ready is the status new messages have, so every line leaves the claimable state.
                Assert.All(lines, l => Assert.Equal(MessageStatus.PARSED, l.Status));
            }
        }

        [Fact]
        public void SetOpenedInOneBatchIsClosedByTheEndMarkerOfTheNext()
        {
            using (var h = new Harness())
            {
                var parser = h.Create(ParserType.RADIANT);
                // The first four lines stop before the TOTAL and closing lines, so nothing is
                // expected yet; the second run reuses this parser, which must keep the open set.
                Harness.Run(parser, Lines(1, Receipt.Take(4).ToArray()));
                Assert.Empty(h.Sent);

                Harness.Run(parser, Lines(5, Receipt.Skip(4).ToArray()));
                Assert.Equal(new long[] { 1, 2, 3, 4, 5, 6 }, h.Single(XRequestType.TRANSACTIONS).RawDataIDs.OrderBy(i => i));
            }
        }

        [Fact]
        public void ReceiptFramedByPrinterEscapeCodesIsOneSaleWithoutControlCodes()
        {
            using (var h = new Harness())
            {
                // NUL ESC d NUL ESC a 0 opens the receipt, GS V 0 cuts it.
                var lines = Lines(1, new[] { "\0\u001bd\0\u001ba0" }.Concat(Receipt.Skip(1).Take(4)).Concat(new[] { "\u001dV0" }).ToArray());
                Harness.Run(h.Create(ParserType.RADIANT), lines);

                var sent = h.Single(XRequestType.TRANSACTIONS);
                Assert.Contains("type=\"Sale\"", sent.Body);
                // da0 is what would be left of the opening sequence if only its non-printable
                // characters were removed, so its absence shows the whole escape sequence is gone.
                Assert.DoesNotContain("da0", sent.Body);
                Assert.Equal(new long[] { 1, 2, 3, 4, 5, 6 }, sent.RawDataIDs.OrderBy(i => i));
            }
        }

        [Fact]
        public void ReceiptLineKeepsLettersAndSignsAboveLatin1()
        {
            using (var h = new Harness())
            {
                // Z with dot above (U+017B) and the euro sign (U+20AC).
                var lines = Lines(1, Receipt.Take(3).Concat(new[] { "1 \u017BUREK \u20AC5.00" }).Concat(Receipt.Skip(4)).ToArray());
                Harness.Run(h.Create(ParserType.RADIANT), lines);

                // The item line must appear verbatim inside an Element tag, with the euro sign and
                // the dotted Z neither replaced nor escaped.
                Assert.Contains("<Element>1 \u017BUREK \u20AC5.00</Element>", h.Single(XRequestType.TRANSACTIONS).Body);
            }
        }
    }
}
