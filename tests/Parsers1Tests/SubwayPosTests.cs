/*
 * Exercises the Subway POS pre-parser with bodies that Body wraps in a SubwayPOSTransaction root
 * carrying a default namespace. The first test expects an OrderSale with a space-padded order
 * number to be sent as transaction 55 while the message itself stays WAITING. The second runs one
 * batch of seven messages and expects the first child element to pick the output kind. OrderSale
 * gives a transaction, UserClockingNew a time-clock record numbered from its TransactionId, and
 * CashDropNew a cash operation. An unknown child, a foreign root and a NoSale without a number
 * each get their own status.
 */
using PrisaZa.BriteFen.Objects.Messages;
using PrisaZa.EZ360DataInterface.Objects;
using PrisaZa.EZ360Parser.PreParser.PreParsers.SubwayPOS;
using Xunit;

namespace PrisaZa.Parsers1Tests
{
    public class SubwayPosTests
    {
        /// <summary>
        /// The default xmlns puts every child element, such as OrderSale, in the SubwayPOSDataAPI
        /// namespace rather than in no namespace.
        /// </summary>
        private static string Body(string content) => $"<SubwayPOSTransaction xmlns=\"SubwayPOSDataAPI\">{content}</SubwayPOSTransaction>";

        [Fact]
        public void OrderSaleIsSentAsTransaction()
        {
            using (var h = new Harness())
            {
                // The spaces around 55 are expected to be trimmed, as the Number assertion below
                // shows.
                var message = Harness.Message(1, Body("<OrderSale OrderNumber=\" 55 \"/>"));

                Harness.Run(new SubwayPosPreParser(h.Repository, h.Configuration.ProcessID), message);

                var sent = h.Single(XRequestType.TRANSACTIONS);
                Assert.Equal("55", sent.Number);
                Assert.Equal(XParserType.SUBWAYPOS, sent.Parser);
                Assert.Equal(MessageStatus.WAITING, message.Status);
            }
        }

        [Fact]
        public void MessagesAreSortedByFirstElementAndBadOnesMarked()
        {
            using (var h = new Harness())
            {
                var sale = Harness.Message(1, Body("<OrderSale OrderNumber=\"56\"/>"));
                var copy = Harness.Message(2, sale.Body);
                var clocking = Harness.Message(3, Body("<UserClockingNew TransactionId=\"9\"/>"));
                var drop = Harness.Message(4, Body("<CashDropNew Amount=\"20\"/>"));
                var unknown = Harness.Message(5, Body("<Something/>"));
                // A root other than SubwayPOSTransaction is expected to produce no output, which
                // is a status distinct from an unknown child under the right root.
                var otherRoot = Harness.Message(6, "<Other/>");
                var noNumber = Harness.Message(7, Body("<NoSale/>"));

                Harness.Run(new SubwayPosPreParser(h.Repository, h.Configuration.ProcessID), sale, copy, clocking, drop, unknown, otherRoot, noNumber);

                Assert.Equal("56", h.Single(XRequestType.TRANSACTIONS).Number);
                Assert.Equal("9", h.Single(XRequestType.TIME_CLOCKS).Number);
                h.Single(XRequestType.CASH_OPERATIONS);
                // Besides the three typed records, exactly one DATA record is expected from this
                // batch.
                h.Single(XRequestType.DATA);
                // The first of two equal bodies is the duplicate; the last copy is parsed.
                Assert.Equal(MessageStatus.PREPARSER_ERROR_DUPLICATE_DATA, sale.Status);
                Assert.Equal(MessageStatus.WAITING, copy.Status);
                Assert.Equal(MessageStatus.PREPARSER_ERROR_NOT_SUPPORTED_DATA, unknown.Status);
                Assert.Equal(MessageStatus.PREPARSER_ERROR_NOT_OUTPUT_DATA, otherRoot.Status);
                Assert.Equal(MessageStatus.PREPARSER_ERROR_INVAILD_INPUT_DATA, noNumber.Status);
            }
        }
    }
}
