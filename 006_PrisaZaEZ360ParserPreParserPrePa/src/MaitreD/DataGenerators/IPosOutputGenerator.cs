/*
 * Declares a contract that builds an XML element from a message and its pre-parser object.
 */
using PrisaZa.BriteFen.Objects.Messages;
using PrisaZa.BriteFen.Objects.Transactions;
using System.Xml.Linq;

namespace PrisaZa.EZ360Parser.PreParser.PreParsers.MaitreD.DataGenerators
{
    interface IPosOutputGenerator
    {
        XElement GeneratDataXML(Message message, IPreParserObject preParserObject);
    }
}
