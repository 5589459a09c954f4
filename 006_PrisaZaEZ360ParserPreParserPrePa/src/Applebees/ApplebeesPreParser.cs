using System.Collections.Generic;
using System.Xml.Linq;
using PrisaZa.BriteFen.Objects;
using PrisaZa.BriteFen.Objects.Logging;
using PrisaZa.BriteFen.Objects.Logging.Abstraction;
using PrisaZa.BriteFen.Objects.Messages;
using PrisaZa.BriteFen.Objects.Parsers;
using PrisaZa.EZ360Parser.PreParser.Modules;

namespace PrisaZa.EZ360Parser.PreParser.PreParsers.Applebees
{
    /// <summary>
    /// No Applebees message format is known, so every message is forwarded as Data with its body
    /// as raw text, the way the other pre-parsers forward messages they do not recognise, and is
    /// marked parsed.
    /// </summary>
    internal class ApplebeesPreParser : PreParser
    {
        private readonly ILogging logger = MainLogger.GetLogger;
        private readonly ParserEventModule parserEventModule;

        internal ApplebeesPreParser(Repository repository, long processId) : base(repository, processId)
        {
            parserEventModule = ParserEventModule.GetInstance();
        }

        public override ParserType ParserType => ParserType.APPLEBEES;

        protected override MessageType SupportedMessageTypes => MessageType.DATA;

        public override void Parse(IEnumerable<Message> messages)
        {
            logger.Trace("Parser - started parsing messages");

            foreach (var message in messages)
            {
                message.Status = MessageStatus.PARSED;

                var xmlData = new XElement("POSOutput", new XAttribute("vendor", System.Enum.GetName(typeof(ParserType), ParserType)));
                xmlData.Add(new XElement("RawData", message.Body));

                parserEventModule.OnSendData(Location, ParserType, message, xmlData, new[] { message.ID });
            }
        }
    }
}
