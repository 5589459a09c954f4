/*
 * Maps an IAlteriaObject to any IPreParserObject type T. The new() constraint lets implementations
 * construct T themselves.
 */
using PrisaZa.EZ360Parser.PreParser.PreParsers.Alteria.Entities;
using PrisaZa.BriteFen.Objects.Transactions;

namespace PrisaZa.EZ360Parser.PreParser.PreParsers.Alteria.Creators.Interfaces
{
    interface IPreParserObjectCreator
    {
        T Create<T>(IAlteriaObject alteriaObject) where T : IPreParserObject, new();
    }
}
