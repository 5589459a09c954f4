/*
 * Declares a two-step contract: build an MDData model from an XML element and its message, then
 * turn that model into a pre-parser object.
 */
using PrisaZa.EZ360Parser.PreParser.PreParsers.MaitreD.Models;
using PrisaZa.BriteFen.Objects.Messages;
using PrisaZa.BriteFen.Objects.Transactions;
using System.Xml.Linq;

namespace PrisaZa.EZ360Parser.PreParser.PreParsers.MaitreD.DataGenerators
{
    interface IPreParserObjectGenerator
    {
        MDData GenerateMDModel(XElement element, Message message);
        IPreParserObject GeneratePreParserObject(MDData mDData);
    }
}
