using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using PrisaZa.BriteFen.Objects;
using PrisaZa.BriteFen.Objects.Configurations;
using PrisaZa.BriteFen.Objects.Locations;
using PrisaZa.BriteFen.Objects.Messages;
using PrisaZa.BriteFen.Objects.Parsers;
using PrisaZa.BriteFen.Objects.Parsers.Events;
using PrisaZa.EZ360DataInterface.Objects;
using PrisaZa.EZ360Parser.PreParser;
using PrisaZa.EZ360Parser.PreParser.Modules;
using Xunit;

// ParserEventModule is one shared instance, so the tests must not run side by side.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace PrisaZa.Parsers2Tests
{
    /// <summary>
    /// A location (language EN-US) with controller 1 and register number 3 (ID 100), the modules
    /// ParserControllerModule is built from, and every XMessage ParserEventModule raises in Sent.
    /// </summary>
    internal sealed class Harness : IDisposable
    {
        public static readonly DateTime Time = new DateTime(2024, 3, 5, 10, 15, 0);

        private static readonly BindingFlags Private = BindingFlags.NonPublic | BindingFlags.Instance;

        private readonly ParserEventModule _events = ParserEventModule.GetInstance();
        private readonly ParserControllerModule _controller;
        private readonly CancellationTokenSource _tokenSource = new CancellationTokenSource();

        public Harness()
        {
            Location = new Location { ID = 1, Name = "STORE", LanguageCode = "EN-US" };
            var controller = new Controller { ID = 10, Location = Location, Model = new ControllerModel { ID = 1 } };
            Location.Controllers.Add(controller);
            Register = new Register { ID = 100, Number = 3, Controller = controller };
            Repository.Locations.Add(Location.ID, Location);
            Repository.Registers.Add(Register.ID, Register);

            // The modules as MainProcess loads them: configuration and repository in place.
            var configurationModule = new ConfigurationModule();
            typeof(ConfigurationModule).GetField("_configuration", Private).SetValue(configurationModule, Configuration);
            var repositoryModule = new RepositoryControllerModule();
            typeof(RepositoryControllerModule).GetField("_repository", Private).SetValue(repositoryModule, Repository);
            _events.InitializeConfigModule(configurationModule);

            _controller = new ParserControllerModule(repositoryModule, new AutoRecognitionModule(repositoryModule, configurationModule), configurationModule, new StatisticsModule());
            // StartParser sets the token source before the worker creates a parser.
            typeof(ParserControllerModule).GetField("_tokenSource", Private).SetValue(_controller, _tokenSource);

            _events.SendTransaction += Collect;
            _events.SendCashOperation += Collect;
            _events.SendTimeClock += Collect;
            _events.SendReport += Collect;
            _events.SendData += Collect;
        }

        public Repository Repository { get; } = new Repository();
        public Location Location { get; }
        public Register Register { get; }
        public PreParserConfiguration Configuration { get; } = new PreParserConfiguration { ProcessID = 7 };
        public List<XMessage> Sent { get; } = new List<XMessage>();

        /// <summary>
        /// The pre-parser ParserControllerModule.CreatePreParser makes for the configured type.
        /// </summary>
        public PreParser Create(ParserType type)
        {
            var parser = _controller.CreatePreParser(type);
            Assert.NotNull(parser);
            Assert.Equal(type, parser.ParserType);
            return parser;
        }

        /// <summary>
        /// One batch the way ParserControllerModule.ParseMessages runs it.
        /// </summary>
        public static void Run(PreParser parser, params Message[] messages)
        {
            IEnumerable<Message> batch = messages.Where(m => m.Status == MessageStatus.PROCESSING);
            parser.BeforeParse(batch);
            parser.Parse(batch);
            parser.AfterParse(batch);
        }

        /// <summary>
        /// A claimed row: status 0, a checksum per body.
        /// </summary>
        public static Message Message(long id, string body, string source = "pos1:1", DateTime? time = null)
        {
            return new Message
            {
                ID = id,
                Body = body,
                Source = source,
                Status = MessageStatus.PROCESSING,
                Checksum = (ulong)body.GetHashCode(),
                UtcTime = time ?? Time,
                LocalTime = time ?? Time
            };
        }

        public XMessage Single(XRequestType type)
        {
            return Assert.Single(Sent, m => m.Type == type);
        }

        public void Dispose()
        {
            _tokenSource.Cancel();
            _events.SendTransaction -= Collect;
            _events.SendCashOperation -= Collect;
            _events.SendTimeClock -= Collect;
            _events.SendReport -= Collect;
            _events.SendData -= Collect;
        }

        private void Collect(object sender, ISendEventArgs e)
        {
            lock (Sent)
            {
                Sent.Add(e.Message);
            }
        }
    }
}
