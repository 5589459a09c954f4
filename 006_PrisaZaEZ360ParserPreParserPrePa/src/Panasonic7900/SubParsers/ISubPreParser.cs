/*
 * Takes the same inputs as IBasicPreParser (a Message, its XElement and a Location) but returns an
 * IList of IParserObject.
 */
using PrisaZa.BriteFen.Objects.Locations;
using PrisaZa.BriteFen.Objects.Messages;
using PrisaZa.BriteFen.Objects.Transactions;
using System.Collections.Generic;
using System.Xml.Linq;

namespace PrisaZa.EZ360Parser.PreParser.PreParsers.Panasonic7900.SubParsers
{
    interface ISubPreParser
    {
        IList<IParserObject> Parse(Message message, XElement xElement, Location location);
    }
}
