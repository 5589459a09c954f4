/*
 * Checks that a ticket's events stay in WAITING status until the private timer callback SendChecks
 * runs. The Clock In event of ticket 0 is marked PARSED at once, yet it also goes out only on that
 * tick, after the transaction. The test reaches the callback by reflection and passes null for
 * both of its arguments.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using PrisaZa.BriteFen.Objects.Messages;
using PrisaZa.EZ360DataInterface.Objects;
using PrisaZa.EZ360Parser.PreParser.PreParsers.Speedline;
using Xunit;

namespace PrisaZa.Parsers3Tests
{
    [Collection("ParserEvents")]
    public class SpeedlineTests
    {
        /// <summary>
        /// The message ID becomes the last seconds digit of DateTime, so IDs must stay below 10 to
        /// give a valid time.
        /// </summary>
        private static Message Event(long id, string ticket, string function) =>
            Harness.Message(id, $"<Event><TicketID>{ticket}</TicketID><Message>{function}</Message><DateTime>12:00:0{id}</DateTime></Event>");

        [Fact]
        public void SavedTicketWaitsForTheSendTimerThenGoesOutAsOneTransaction()
        {
            using (var h = new Harness())
            {
                var parser = new SpeedlinePreParser(h.Repository, h.Configuration.ProcessID);
                var messages = new List<Message> { Event(1, "42", "Add Item"), Event(2, "42", "Save Ticket"), Event(3, "0", "Clock In") };
                parser.Parse(messages);

                Assert.Empty(h.Sent);
                Assert.Equal(new[] { MessageStatus.WAITING, MessageStatus.WAITING, MessageStatus.PARSED }, messages.Select(m => m.Status).ToArray());

                // The ten-minute timer's tick.
                typeof(SpeedlinePreParser).GetMethod("SendChecks", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(parser, new object[] { null, null });

                Assert.Equal(new[] { XRequestType.TRANSACTIONS, XRequestType.TIME_CLOCKS }, h.Sent.Select(s => s.Type).ToArray());
                Assert.Equal("42", h.Sent[0].Number);
                Assert.Equal(h.Register.ID, h.Sent[0].DeviceID);
                // Both events of ticket 42 are merged into one transaction, in arrival order.
                Assert.Equal(new long[] { 1, 2 }, h.Sent[0].RawDataIDs);
            }
        }
    }
}
