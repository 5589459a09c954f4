using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using PrisaZa.BriteFen.Objects;
using PrisaZa.BriteFen.Objects.Locations;
using PrisaZa.BriteFen.Objects.Messages;
using PrisaZa.BriteFen.Objects.Parsers.Events;
using PrisaZa.EZ360DataInterface.Objects;
using PrisaZa.EZ360Parser.PreParser;
using PrisaZa.Tests.Shared;
using Xunit;

// ParserEventModule is one shared instance, so the tests must not run side by side.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace PrisaZa.Parsers1Tests
{
    /// <summary>
    /// One location with controller 1 and register number 3 (ID 100), a loaded configuration on
    /// ParserEventModule, and every send of ParserEventModule recorded in Sent.
    /// </summary>
    internal sealed class Harness : ParserHarness<ISendEventArgs>
    {
        public Harness()
            : base(new Location { ID = 1, Name = "STORE" }, 10, new Register { ID = 100, Number = 3 }, 7, e => e)
        {
            Events.SendAction += Collect;
        }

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

        public override void Dispose()
        {
            Events.SendAction -= Collect;
            base.Dispose();
        }
    }
}
