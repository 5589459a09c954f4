using System;
using System.Collections.Generic;
using PrisaZa.BriteFen.Objects;
using PrisaZa.BriteFen.Objects.Locations;
using PrisaZa.BriteFen.Objects.Messages;
using PrisaZa.BriteFen.Objects.Parsers.Events;
using PrisaZa.EZ360DataInterface.Objects;
using PrisaZa.EZ360Parser.PreParser.Modules;
using PrisaZa.Tests.Shared;
using Xunit;

namespace PrisaZa.Parsers3Tests
{
    /// <summary>
    /// ParserEventModule is one shared instance, so every test class runs in this one collection.
    /// </summary>
    [CollectionDefinition("ParserEvents", DisableParallelization = true)]
    public class ParserEventsCollection
    {
    }

    /// <summary>
    /// One location with controller 1 and register number 1 (ID 11), a loaded configuration in
    /// ParserEventModule, and every XMessage it raises collected in Sent.
    /// </summary>
    internal sealed class Harness : ParserHarness<XMessage>
    {
        public Harness()
            : base(new Location { ID = 1, Name = "Store 1" }, 1, new Register { ID = 11, Number = 1, Name = "REG1" }, 1, e => e.Message)
        {
            Events.ReceiveHistoricalMessages += History;
        }

        /// <summary>What the database answers to Aloha's history request.</summary>
        public List<Message> StoredMessages { get; } = new List<Message>();

        public static Message Message(long id, string body)
        {
            return new Message { ID = id, Body = body, Checksum = (ulong)id, Status = MessageStatus.PROCESSING, UtcTime = DateTime.UtcNow, LocalTime = DateTime.Now };
        }

        public override void Dispose()
        {
            Events.ReceiveHistoricalMessages -= History;
            base.Dispose();
        }

        private void History(object sender, PreParserHistoricalMessagesEventArgs e) => e.Messages = new List<Message>(StoredMessages);
    }
}
