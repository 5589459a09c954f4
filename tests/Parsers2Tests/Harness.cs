using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using PrisaZa.BriteFen.Objects;
using PrisaZa.BriteFen.Objects.Locations;
using PrisaZa.BriteFen.Objects.Messages;
using PrisaZa.BriteFen.Objects.Parsers;
using PrisaZa.EZ360DataInterface.Objects;
using PrisaZa.EZ360Parser.PreParser;
using PrisaZa.EZ360Parser.PreParser.Modules;
using PrisaZa.Tests.Shared;
using Xunit;

// ParserEventModule is one shared instance, so the tests must not run side by side.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace PrisaZa.Parsers2Tests
{
    /// <summary>
    /// A location (language EN-US) with controller 1 and register number 3 (ID 100), the modules
    /// ParserControllerModule is built from, and every XMessage ParserEventModule raises in Sent.
    /// </summary>
    internal sealed class Harness : ParserHarness<XMessage>
    {
        private readonly ParserControllerModule _controller;
        private readonly CancellationTokenSource _tokenSource = new CancellationTokenSource();

        public Harness()
            : base(new Location { ID = 1, Name = "STORE", LanguageCode = "EN-US" }, 10, new Register { ID = 100, Number = 3 }, 7, e => e.Message)
        {
            // The modules as MainProcess loads them: configuration and repository in place.
            var repositoryModule = new RepositoryControllerModule();
            typeof(RepositoryControllerModule).GetField("_repository", Private).SetValue(repositoryModule, Repository);

            _controller = new ParserControllerModule(repositoryModule, new AutoRecognitionModule(repositoryModule, ConfigurationModule), ConfigurationModule, new StatisticsModule());
            // StartParser sets the token source before the worker creates a parser.
            typeof(ParserControllerModule).GetField("_tokenSource", Private).SetValue(_controller, _tokenSource);
        }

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

        public override void Dispose()
        {
            _tokenSource.Cancel();
            base.Dispose();
        }
    }
}
