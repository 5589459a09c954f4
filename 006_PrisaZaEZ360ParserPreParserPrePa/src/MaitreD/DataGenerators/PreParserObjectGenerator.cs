/*
 * Turns one transaction XML element into an MDData carrier and then into a Data object for the
 * location given at construction. Timestamps and the offset come from the source message, while
 * the number comes from the element through the shared xml processor.
 */
using System.Xml.Linq;
using PrisaZa.EZ360Parser.PreParser.PreParsers.MaitreD.Models;
using PrisaZa.EZ360Parser.PreParser.PreParsers.MaitreD.XMLProcessor;
using PrisaZa.BriteFen.Objects.Data;
using PrisaZa.BriteFen.Objects.Locations;
using PrisaZa.BriteFen.Objects.Transactions;
using PrisaZa.BriteFen.Objects.Messages;

namespace PrisaZa.EZ360Parser.PreParser.PreParsers.MaitreD.DataGenerators
{
    internal class PreParserObjectGenerator : IPreParserObjectGenerator
    {
        private readonly Location location;
        private readonly IXmlProcessor xmlProcessor;

        public PreParserObjectGenerator(Location location, IXmlProcessor xmlProcessor)
        {
            this.location = location;
            this.xmlProcessor = xmlProcessor;
        }

        public MDData GenerateMDModel(XElement element, Message message)
        {
            // GetNumber falls back to the current local time stamp when the element has no
            // InvoiceNumber child, so in that case the number depends on when this runs.
            return new MDData { MessageType = MessageType.TRANSACTION, Message = message, XElement = element, Location = location, Number = xmlProcessor.GetNumber(element) };
        }

        public IPreParserObject GeneratePreParserObject(MDData mDData)
        {
            IPreParserObject preParserObject = null;
            // Only TRANSACTION produces an object and any other type yields null, although
            // GenerateMDModel always sets TRANSACTION.
            switch (mDData.MessageType)
            {
                case MessageType.TRANSACTION:
                    preParserObject = GenerateDataObject(mDData);
                    break;
                default:
                    break;
            }

            return preParserObject;
        }

        private IPreParserObject GenerateDataObject(MDData mDData)
        {
            return new Data { Utc = mDData.Message.Utc, UtcTime = mDData.Message.UtcTime, LocalTime = mDData.Message.LocalTime, Location = mDData.Location, NumberRaw = mDData.Number, RawData = mDData.RawData };
        }
    }
}
