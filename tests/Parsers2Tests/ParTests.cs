/*
 * Runs the PAR pre-parser, created through Harness.Create, on a fixed four-line sale receipt. The
 * first test expects the ORDER SALE header to yield a SALE transaction numbered 12. The order
 * line's short date and 12-hour time must be rewritten as a full 24-hour order_time attribute. The
 * second expects two identical receipts in one batch to send only one transaction, with the
 * earlier marked duplicate and the later parsed. A body matching no receipt type is expected to be
 * sent as DATA and marked unknown.
 */
using PrisaZa.BriteFen.Objects.Messages;
using PrisaZa.BriteFen.Objects.Parsers;
using PrisaZa.EZ360DataInterface.Objects;
using Xunit;

namespace PrisaZa.Parsers2Tests
{
    public class ParTests
    {
        /// <summary>
        /// Lines are split by \n alone. The second line holds order number 12, a two-digit year and
        /// 10:15 AM, which the first test expects as a four-digit year and 10:15:00 in order_time.
        /// </summary>
        private const string Sale = "ORDER SALE\nORDER # 12 03/05/24 10:15 AM\n1 BURGER 5.00\nTOTAL 12.50";

        [Fact]
        public void OrderSaleReceiptIsSentAsTransactionWithTokensFromResources()
        {
            using (var h = new Harness())
            {
                var message = Harness.Message(1, Sale);
                Harness.Run(h.Create(ParserType.PAR), message);

                var sent = h.Single(XRequestType.TRANSACTIONS);
                Assert.Equal("12", sent.Number);
                Assert.Equal(XParserType.PAR, sent.Parser);
                Assert.Contains("type=\"SALE\"", sent.Body);
                Assert.Contains("order_time=\"2024-03-05 10:15:00\"", sent.Body);
                Assert.Equal(new long[] { 1 }, sent.RawDataIDs);
                Assert.Equal(MessageStatus.PARSED, message.Status);
            }
        }

        [Fact]
        public void DuplicateIsMarkedAndUnknownBodyGoesAsData()
        {
            using (var h = new Harness())
            {
                var first = Harness.Message(1, Sale);
                var copy = Harness.Message(2, Sale);
                var unknown = Harness.Message(3, "HELLO");
                Harness.Run(h.Create(ParserType.PAR), first, copy, unknown);

                Assert.Single(h.Sent, m => m.Type == XRequestType.TRANSACTIONS);
                Assert.Equal(new long[] { 3 }, h.Single(XRequestType.DATA).RawDataIDs);
                Assert.Equal(MessageStatus.PREPARSER_ERROR_DUPLICATE_DATA, first.Status);
                Assert.Equal(MessageStatus.PARSED, copy.Status);
                Assert.Equal(MessageStatus.PREPARSER_ERROR_UNKNOWN_MESSAGE_TYPE, unknown.Status);
            }
        }
    }
}
