using System;
using System.Collections.Generic;
using System.Reflection;
using PrisaZa.BriteFen.Objects;
using PrisaZa.BriteFen.Objects.Configurations;
using PrisaZa.BriteFen.Objects.Locations;
using PrisaZa.BriteFen.Objects.Messages;
using PrisaZa.BriteFen.Objects.Parsers.Events;
using PrisaZa.EZ360DataInterface.Objects;
using PrisaZa.EZ360Parser.PreParser.Modules;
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
    internal sealed class Harness : IDisposable
    {
        private readonly ParserEventModule _events = ParserEventModule.GetInstance();

        public Harness()
        {
            Location = new Location { ID = 1, Name = "Store 1" };
            var controller = new Controller { ID = 1, Location = Location, Model = new ControllerModel { ID = 1 } };
            Location.Controllers.Add(controller);
            Register = new Register { ID = 11, Number = 1, Name = "REG1", Controller = controller };
            Repository.Locations.Add(Location.ID, Location);
            Repository.Registers.Add(Register.ID, Register);

            // The configuration the controller would have loaded from configuration.json.
            var configurationModule = new ConfigurationModule();
            typeof(ConfigurationModule).GetField("_configuration", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(configurationModule, Configuration);
            _events.InitializeConfigModule(configurationModule);

            _events.SendTransaction += Collect;
            _events.SendCashOperation += Collect;
            _events.SendTimeClock += Collect;
            _events.SendReport += Collect;
            _events.SendData += Collect;
            _events.ReceiveHistoricalMessages += History;
        }

        public Repository Repository { get; } = new Repository();
        public Location Location { get; }
        public Register Register { get; }
        public PreParserConfiguration Configuration { get; } = new PreParserConfiguration { ProcessID = 1 };
        public List<XMessage> Sent { get; } = new List<XMessage>();

        /// <summary>What the database answers to Aloha's history request.</summary>
        public List<Message> StoredMessages { get; } = new List<Message>();

        public static Message Message(long id, string body)
        {
            return new Message { ID = id, Body = body, Checksum = (ulong)id, Status = MessageStatus.PROCESSING, UtcTime = DateTime.UtcNow, LocalTime = DateTime.Now };
        }

        public void Dispose()
        {
            _events.SendTransaction -= Collect;
            _events.SendCashOperation -= Collect;
            _events.SendTimeClock -= Collect;
            _events.SendReport -= Collect;
            _events.SendData -= Collect;
            _events.ReceiveHistoricalMessages -= History;
        }

        private void Collect(object sender, ISendEventArgs e) => Sent.Add(e.Message);

        private void History(object sender, PreParserHistoricalMessagesEventArgs e) => e.Messages = new List<Message>(StoredMessages);
    }
}
