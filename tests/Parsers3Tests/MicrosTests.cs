/*
 * Drives the pre-parser with XML built from row elements, each holding one ITEM whose type letter
 * decides the request. S gives a TRANSACTIONS request for the check, and P gives a CASH_OPERATIONS
 * request. Parse wraps one body in a message with ID 1, runs the pre-parser, and returns the
 * Harness's Sent list for the tests to inspect.
 */
using System.Collections.Generic;
using System.Linq;
using PrisaZa.BriteFen.Objects.Messages;
using PrisaZa.EZ360DataInterface.Objects;
using PrisaZa.EZ360Parser.PreParser.PreParsers.Micros;
using Xunit;

namespace PrisaZa.Parsers3Tests
{
    [Collection("ParserEvents")]
    public class MicrosTests
    {
        /// <summary>
        /// Builds one row for the given check number. The total fills both pymnt_ttl and the item's
        /// price, so the expected Price attribute and Amount element both equal it.
        /// </summary>
        private static string Row(string check, string type, string total) =>
            $"<row><ITEM><chk_num>{check}</chk_num><type>{type}</type><uws_seq>1</uws_seq><pymnt_ttl>{total}</pymnt_ttl><name>Burger</name><price>{total}</price><category>Food</category><sub_category>Mains</sub_category></ITEM></row>";

        /// <summary>
        /// Returns h.Sent itself, so the result holds every request raised during the call.
        /// </summary>
        private static List<XMessage> Parse(Harness h, string body, out Message message)
        {
            message = Harness.Message(1, body);
            new MicrosPreParser(h.Repository, h.Configuration.ProcessID).Parse(new List<Message> { message });
            return h.Sent;
        }

        [Fact]
        public void SaleItemBecomesTransactionOnItsRegister()
        {
            using (var h = new Harness())
            {
                var sent = Assert.Single(Parse(h, $"<root>{Row("12", "S", "9.50")}</root>", out var message));

                Assert.Equal(XRequestType.TRANSACTIONS, sent.Type);
                Assert.Equal("12", sent.Number);
                Assert.Equal(h.Register.ID, sent.DeviceID);
                Assert.Contains("<Item Name=\"Burger\" Price=\"9.50\"", sent.Body);
                Assert.Equal(MessageStatus.PARSED, message.Status);
            }
        }

        [Fact]
        public void PaymentTypePIsACashDrop()
        {
            using (var h = new Harness())
            {
                var sent = Assert.Single(Parse(h, $"<root>{Row("12", "P", "20.00")}</root>", out _));

                Assert.Equal(XRequestType.CASH_OPERATIONS, sent.Type);
                Assert.Contains("<Amount>20.00</Amount>", sent.Body);
            }
        }

        [Fact]
        public void CombinedMessageIsSplitIntoOneTransactionPerCheck()
        {
            using (var h = new Harness())
            {
                var sent = Parse(h, $"<root>{Row("12", "S", "9.50")}{Row("13", "S", "4.00")}</root>", out _);

                // The numbers are sorted before comparing, because the test asserts only that each
                // check gets its own transaction, not the order in which they are sent.
                Assert.Equal(new[] { "12", "13" }, sent.Select(s => s.Number).OrderBy(n => n));
            }
        }
    }
}
