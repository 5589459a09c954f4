/*
 * Declares a generic factory that builds, from one RadiantEventPacket, any IPreParserObject type
 * that has a parameterless constructor.
 */
using PrisaZa.EZ360Parser.PreParser.PreParsers.RadiantDTT.Parsing.Models;
using PrisaZa.BriteFen.Objects.Transactions;

namespace PrisaZa.EZ360Parser.PreParser.PreParsers.RadiantDTT.Parsing.Creators.Interfaces
{
    internal interface IParserObjectCreator
    {
        T CreateObject<T>(RadiantEventPacket radiantEventPacket) where T : IPreParserObject, new();
    }
}
