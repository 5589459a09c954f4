/*
 * Wraps the raw XML of a pre-parsed object in a POSOutput element whose vendor attribute is the
 * name of the configured parser type.
 */
using System;
using System.Xml.Linq;
using PrisaZa.BriteFen.Objects.Messages;
using PrisaZa.BriteFen.Objects.Parsers;
using PrisaZa.BriteFen.Objects.Transactions;

namespace PrisaZa.EZ360Parser.PreParser.PreParsers.MaitreD.DataGenerators
{
    internal class PosOutputGenerator : IPosOutputGenerator
    {
        private readonly ParserType parserType;

        public PosOutputGenerator(ParserType parserType)
        {
            this.parserType = parserType;
        }

        public XElement GeneratDataXML(Message message, IPreParserObject preParserObject)
        {
            var posOutput = new XElement("POSOutput", new XAttribute("vendor", Enum.GetName(typeof(ParserType), parserType)));
            var rawData = new XElement("RawData");
            // RawData is parsed again, so text that is not well-formed XML throws here;
            // MessageProcessor.PrepareData catches that and skips the element.
            rawData.Add(XElement.Parse(preParserObject.RawData));
            posOutput.Add(rawData);
            return posOutput;
        }
    }
}
