using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using PrisaZa.BriteFen.Objects;
using PrisaZa.BriteFen.Objects.Configurations;
using PrisaZa.BriteFen.Objects.Locations;
using PrisaZa.BriteFen.Objects.Messages;
using PrisaZa.BriteFen.Objects.Parsers.Events;
using PrisaZa.EZ360DataInterface.Objects;
using PrisaZa.EZ360Parser.PreParser;
using PrisaZa.EZ360Parser.PreParser.Modules;
using Xunit;

// ParserEventModule is one shared instance, so the tests must not run side by side.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace PrisaZa.Parsers1Tests
{
    /// <summary>
    /// One location with controller 1 and register number 3 (ID 100), a loaded configuration on
    /// ParserEventModule, and every send of ParserEventModule recorded in Sent.
    /// </summary>
    internal sealed class Harness : IDisposable
    {
        public static readonly DateTime Time = new DateTime(2024, 3, 5, 10, 15, 0);

        private readonly ParserEventModule _module = ParserEventModule.GetInstance();

        public Harness()
        {
            var location = new Location { ID = 1, Name = "STORE" };
            var controller = new Controller { ID = 10, Location = location, Model = new ControllerModel { ID = 1 } };
            location.Controllers.Add(controller);
            Register = new Register { ID = 100, Number = 3, Controller = controller };

            Repository = new Repository();
            Repository.Locations.Add(location.ID, location);
            Repository.Registers.Add(Register.ID, Register);

            Configuration = new PreParserConfiguration { ProcessID = 7 };
            var configurationModule = new ConfigurationModule();
            typeof(ConfigurationModule).GetField("_configuration", BindingFlags.NonPublic | BindingFlags.Instance)
                .SetValue(configurationModule, Configuration);
            _module.InitializeConfigModule(configurationModule);

            _module.SendTransaction += OnSend;
            _module.SendAction += OnSend;
            _module.SendCashOperation += OnSend;
            _module.SendTimeClock += OnSend;
            _module.SendReport += OnSend;
            _module.SendData += OnSend;
        }

        public Repository Repository { get; }

        public Register Register { get; }

        public PreParserConfiguration Configuration { get; }

        public List<ISendEventArgs> Sent { get; } = new List<ISendEventArgs>();

        public XMessage Single(XRequestType type)
        {
            return Assert.Single(Sent.Select(s => s.Message).Where(m => m.Type == type));
        }

        /// <summary>
        /// Runs a batch the way ParserControllerModule.ParseMessages does.
        /// </summary>
        public static void Run(PreParser parser, params Message[] messages)
        {
            parser.BeforeParse(messages);
            parser.Parse(messages);
            parser.AfterParse(messages);
        }

        /// <summary>
        /// A claimed row as DBCommunication.GetLocalMessages returns it: status 0 and the MD5
        /// checksum of the body.
        /// </summary>
        public static Message Message(long id, string body, DateTime? utcTime = null, string source = null)
        {
            using (var md5 = MD5.Create())
            {
                return new Message
                {
                    ID = id,
                    Body = body,
                    Source = source,
                    Status = MessageStatus.PROCESSING,
                    Checksum = BitConverter.ToUInt64(md5.ComputeHash(Encoding.ASCII.GetBytes(body)), 0),
                    UtcTime = utcTime ?? Time,
                    LocalTime = utcTime ?? Time
                };
            }
        }

        public void Dispose()
        {
            _module.SendTransaction -= OnSend;
            _module.SendAction -= OnSend;
            _module.SendCashOperation -= OnSend;
            _module.SendTimeClock -= OnSend;
            _module.SendReport -= OnSend;
            _module.SendData -= OnSend;
        }

        private void OnSend(object sender, ISendEventArgs e)
        {
            Sent.Add(e);
        }
    }
}
