/*
 * Takes a list of Messages and a Location and returns one IPreParserObject; ISubPreParser also
 * takes a DataType.
 */
using System.Collections.Generic;
using PrisaZa.BriteFen.Objects.Locations;
using PrisaZa.BriteFen.Objects.Messages;
using PrisaZa.BriteFen.Objects.Transactions;

namespace PrisaZa.EZ360Parser.PreParser.PreParsers.Radiant.SubPreParsers
{
    interface IBasicPreParser
    {
        IPreParserObject Parse(List<Message> messages, Location location);
    }
}
