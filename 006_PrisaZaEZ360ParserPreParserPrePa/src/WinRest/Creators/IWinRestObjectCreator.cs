/*
 * Declares how a raw Message is turned into an IWinRestObject model.
 */
using PrisaZa.EZ360Parser.PreParser.PreParsers.WinRest.Models;
using PrisaZa.BriteFen.Objects.Messages;

namespace PrisaZa.EZ360Parser.PreParser.PreParsers.WinRest.Creators
{
    internal interface IWinRestObjectCreator
    {
        IWinRestObject Create(Message message);
    }
}
