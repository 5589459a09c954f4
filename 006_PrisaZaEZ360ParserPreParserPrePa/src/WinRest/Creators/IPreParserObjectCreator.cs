/*
 * Declares a generic factory that turns one IWinRestObject into any IPreParserObject type that has
 * a parameterless constructor.
 */
using PrisaZa.EZ360Parser.PreParser.PreParsers.WinRest.Models;
using PrisaZa.BriteFen.Objects.Transactions;

namespace PrisaZa.EZ360Parser.PreParser.PreParsers.WinRest.Creators
{
    internal interface IPreParserObjectCreator
    {
        T Create<T>(IWinRestObject winRestObject) where T : IPreParserObject, new();
    }
}
