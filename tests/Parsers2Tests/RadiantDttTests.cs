/*
 * Covers the Radiant DTT pre-parser and the sender that maps event types to request types. The
 * pre-parser reads comma-separated key=value events, and its output is sent from a background loop
 * rather than during Run. The first test parses a StartTran and a StoreTran for transaction 77 on
 * terminal 2. It expects both messages PARSED at once, then polls Sent until the loop has produced
 * one transaction linking both. The second test hands RadiantEventSender one single-event packet
 * per event type and expects the request types in the same order.
 */
using System;
using System.Linq;
using System.Threading;
using PrisaZa.BriteFen.Objects.Messages;
using PrisaZa.BriteFen.Objects.Parsers;
using PrisaZa.EZ360DataInterface.Objects;
using PrisaZa.EZ360Parser.PreParser.PreParsers.RadiantDTT.Parsing.Models;
using PrisaZa.EZ360Parser.PreParser.PreParsers.RadiantDTT.Parsing.Senders;
using PrisaZa.EZ360Parser.PreParser.PreParsers.RadiantDTT.Utilities.Enums;
using Xunit;

namespace PrisaZa.Parsers2Tests
{
    public class RadiantDttTests
    {
        [Fact]
        public void StoredTransactionIsSentByTheBackgroundLoop()
        {
            using (var h = new Harness())
            {
                h.Configuration.TextOverlayDisplayTimeSpan = 0;
                var start = Harness.Message(1, "EventId=1000, EventDesc=StartTran, EventTime=3-05-2024 10:00:00, TerminalNumber=2, TransactionNumber=77");
                var store = Harness.Message(2, "EventId=1020, EventDesc=StoreTran, EventTime=3-05-2024 10:01:00, TerminalNumber=2, TransactionNumber=77");
                Harness.Run(h.Create(ParserType.RADIANTDTT), start, store);

                Assert.Equal(MessageStatus.PARSED, start.Status);
                Assert.Equal(MessageStatus.PARSED, store.Status);

                // The loop wakes every 5 seconds.
                for (var i = 0; i < 80 && !h.Sent.Any(); i++)
                {
                    // Eighty waits of 100 ms allow up to eight seconds, longer than one 5-second
                    // wake of the loop; polling stops as soon as anything appears in Sent.
                    Thread.Sleep(100);
                }

                var sent = h.Single(XRequestType.TRANSACTIONS);
                Assert.Equal("77", sent.Number);
                Assert.Equal(XParserType.RADIANTDTT, sent.Parser);
                Assert.Equal(new long[] { 1, 2 }, sent.RawDataIDs);
            }
        }

        [Fact]
        public void PacketTypesFromTheFactoryAreTheOnesTheSenderSends()
        {
            using (var h = new Harness())
            {
                // The sender is used directly, with no parser, yet its output still lands in
                // h.Sent because the harness collects what ParserEventModule raises.
                var sender = new RadiantEventSender();
                // Each packet carries one event, so each pass yields one message; the expected
                // array pairs StartTran, ClockIn, PaidOut and Sod with transactions, time clocks,
                // cash operations and data.
                foreach (var type in new[] { EventType.StartTran, EventType.ClockIn, EventType.PaidOut, EventType.Sod })
                {
                    var packet = new RadiantEventPacket { Location = h.Location, Number = 5 };
                    // The event type's numeric value is reused as the message ID, giving each
                    // packet a distinct raw message.
                    packet.RadiantEvents.Add(new RadiantEvent { EventType = type, Message = Harness.Message((int)type, "x") });
                    sender.SendRadiantEventPacket(packet);
                }

                Assert.Equal(new[] { XRequestType.TRANSACTIONS, XRequestType.TIME_CLOCKS, XRequestType.CASH_OPERATIONS, XRequestType.DATA },
                    h.Sent.Select(m => m.Type).ToArray());
            }
        }
    }
}
