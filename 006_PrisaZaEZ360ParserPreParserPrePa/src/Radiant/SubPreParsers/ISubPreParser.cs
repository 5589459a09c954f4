/*
 * Like IBasicPreParser, turns a list of Messages and a Location into one IPreParserObject. It also
 * receives the Radiant DataType, such as Sale, Refund or ClockIn.
 */
using System.Collections.Generic;
using PrisaZa.BriteFen.Objects.Locations;
using PrisaZa.BriteFen.Objects.Messages;
using PrisaZa.BriteFen.Objects.Transactions;
using PrisaZa.EZ360Parser.PreParser.PreParsers.Radiant.Enums;

namespace PrisaZa.EZ360Parser.PreParser.PreParsers.Radiant.SubPreParsers
{
    interface ISubPreParser
    {
        IPreParserObject Parse(List<Message> messages, Location location, DataType dataType);
    }
}
