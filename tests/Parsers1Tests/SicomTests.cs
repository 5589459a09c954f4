/*
 * Tests for the Sicom preparser, run through Harness. They cover how order states open, send or
 * close a group keyed by order number, which error status each kind of bad input gets, and how
 * skims become cash drops. The Order helper builds one order message for terminal 3 and badge 7 in
 * which only the state and the number change.
 */
using System;
using System.Linq;
using PrisaZa.BriteFen.Objects.CashOperations;
using PrisaZa.BriteFen.Objects.Messages;
using PrisaZa.BriteFen.Objects.Parsers.Events;
using PrisaZa.EZ360DataInterface.Objects;
using PrisaZa.EZ360Parser.PreParser.PreParsers.Sicom;
using Xunit;

namespace PrisaZa.Parsers1Tests
{
    public class SicomTests
    {
        /// <summary>
        /// Every order from this helper has the same time, terminal and badge, so two calls with
        /// the same number and state produce identical messages.
        /// </summary>
        private static string Order(string state, string number = "12") =>
            $"<Msg terminal=\"3\" employee_badge=\"7\"><Order number=\"{number}\" order_time=\"1709632800\" state=\"{state}\"/></Msg>";

        [Fact]
        public void PaidOrderIsSentAsTransactionOfItsRegister()
        {
            using (var h = new Harness())
            {
                var message = Harness.Message(1, Order("PAID"));

                Harness.Run(new SicomPreParser(h.Repository, h.Configuration.ProcessID), message);

                var sent = h.Single(XRequestType.TRANSACTIONS);
                Assert.Equal("12", sent.Number);
                // Terminal 3 resolves to the register that Harness sets up, and its ID becomes the
                // request's DeviceID.
                Assert.Equal(h.Register.ID, sent.DeviceID);
                Assert.Equal(XParserType.SICOM, sent.Parser);
                Assert.Equal(new long[] { 1 }, sent.RawDataIDs);
                Assert.Equal(MessageStatus.PARSED, message.Status);
            }
        }

        [Fact]
        public void PaidOrderWithProductsWithoutCategoryIsSent()
        {
            using (var h = new Harness())
            {
                // Two of one product, then the same product on two lines; none has a category.
                var twice = Harness.Message(1, "<Msg terminal=\"3\" employee_badge=\"7\"><Order number=\"12\" order_time=\"1709632800\" state=\"PAID\">" +
                    "<MainOrder><ProductDetail><Product plu=\"100\" name=\"FRIES\" qty=\"2\" price=\"199\"/></ProductDetail></MainOrder></Order></Msg>");
                var twoLines = Harness.Message(2, "<Msg terminal=\"3\" employee_badge=\"7\"><Order number=\"13\" order_time=\"1709632800\" state=\"PAID\">" +
                    "<MainOrder><ProductDetail><Product plu=\"100\" name=\"FRIES\" qty=\"1\" price=\"199\"/><Product plu=\"100\" name=\"FRIES\" qty=\"1\" price=\"199\"/></ProductDetail></MainOrder></Order></Msg>");

                // Both messages must parse even though the product has no category and appears
                // either with quantity 2 or on two lines.
                Harness.Run(new SicomPreParser(h.Repository, h.Configuration.ProcessID), twice, twoLines);

                Assert.Equal(MessageStatus.PARSED, twice.Status);
                Assert.Equal(MessageStatus.PARSED, twoLines.Status);
                // Two transactions are expected, one for order 12 and one for order 13.
                Assert.Equal(2, h.Sent.Count(s => s.Message.Type == XRequestType.TRANSACTIONS));
            }
        }

        [Fact]
        public void OrderStatesDecideWhatIsSent()
        {
            using (var h = new Harness())
            {
                var parser = new SicomPreParser(h.Repository, h.Configuration.ProcessID);

                // NEW and INPROGRESS only open the group; PAID sends the transaction, and the
                // later SERVED goes out as an action of the same order.
                Harness.Run(parser, Harness.Message(1, Order("NEW")), Harness.Message(2, Order("INPROGRESS")));
                Assert.Empty(h.Sent);

                Harness.Run(parser, Harness.Message(3, Order("PAID")));
                // The NEW and INPROGRESS messages joined the group, so the PAID transaction lists
                // IDs 1, 2 and 3.
                Assert.Equal(new long[] { 1, 2, 3 }, h.Single(XRequestType.TRANSACTIONS).RawDataIDs);

                Harness.Run(parser, Harness.Message(4, Order("SERVED")));
                Assert.Equal("12", h.Single(XRequestType.ACTIONS).Number);

                // SERVED removed the group, so the same order number starts a new one, and an
                // order served without being paid is sent as a transaction.
                Harness.Run(parser, Harness.Message(5, Order("SERVED", "13")));
                // Two transactions are expected: the one from message 3 and the one for the unpaid
                // order 13.
                Assert.Equal(2, h.Sent.Count(s => s.Message.Type == XRequestType.TRANSACTIONS));
            }
        }

        [Fact]
        public void RepeatedOrUnreadableOrdersGetErrorStatuses()
        {
            using (var h = new Harness())
            {
                var parser = new SicomPreParser(h.Repository, h.Configuration.ProcessID);
                var first = Harness.Message(1, Order("NEW"));
                // This message is identical to the first: same number, same state, same body.
                var repeat = Harness.Message(2, Order("NEW"));
                // The Msg element has no terminal attribute, so no register can be found.
                var noTerminal = Harness.Message(3, "<Msg><Order number=\"14\" order_time=\"1709632800\" state=\"NEW\"/></Msg>");
                // EATEN is not one of the states the parser knows.
                var badState = Harness.Message(4, Order("EATEN", "15"));

                Harness.Run(parser, first, repeat, noTerminal, badState);

                Assert.Equal(MessageStatus.PARSED, first.Status);
                Assert.Equal(MessageStatus.PREPARSER_ERROR_DUPLICATE_DATA, repeat.Status);
                Assert.Equal(MessageStatus.PREPARSER_ERROR_NO_REGISTER, noTerminal.Status);
                Assert.Equal(MessageStatus.PREPARSER_ERROR_INVAILD_INPUT_DATA, badState.Status);
            }
        }

        [Fact]
        public void SkimIsSentAsCashDropWithAmountInCents()
        {
            using (var h = new Harness())
            {
                Harness.Run(new SicomPreParser(h.Repository, h.Configuration.ProcessID),
                    Harness.Message(1, "<Msg terminal=\"3\" employee_badge=\"7\"><Skim amount=\"2550\" manager=\"9\"/></Msg>"));

                // The cast gives access to CashOperation, which the generic sent args do not
                // expose.
                var sent = (ParserCashOperationSendEventArgs)Assert.Single(h.Sent);
                Assert.Equal(XRequestType.CASH_OPERATIONS, sent.Message.Type);
                Assert.Equal(h.Register.ID, sent.Message.DeviceID);
                Assert.IsType<CashDrop>(sent.CashOperation);
                // The 2550 in the message is in cents, so 2550 / 100 = 25.50.
                Assert.Equal(25.50m, sent.CashOperation.Net);
            }
        }

        [Fact]
        public void EveningSkimWestOfUtcIsBookedToItsLocalDay()
        {
            using (var h = new Harness())
            {
                // 21:00 on the 5th at a store five hours west of UTC is 02:00 UTC on the 6th.
                var message = Harness.Message(1, "<Msg terminal=\"3\" employee_badge=\"7\"><Skim amount=\"2550\" manager=\"9\"/></Msg>", new DateTime(2024, 3, 6, 2, 0, 0));
                // Utc is an offset in minutes, so -300 is five hours behind UTC. Added to the UTC
                // time, it gives the local evening before.
                message.Utc = -300;
                message.LocalTime = new DateTime(2024, 3, 5, 21, 0, 0);

                Harness.Run(new SicomPreParser(h.Repository, h.Configuration.ProcessID), message);

                var sent = (ParserCashOperationSendEventArgs)Assert.Single(h.Sent);
                // The business date follows the local day, not the UTC day, which falls one day
                // later.
                Assert.Equal(new DateTime(2024, 3, 5), sent.CashOperation.BusinessDate);
                Assert.Equal(message.LocalTime, sent.CashOperation.TransactionDate);
            }
        }
    }
}
