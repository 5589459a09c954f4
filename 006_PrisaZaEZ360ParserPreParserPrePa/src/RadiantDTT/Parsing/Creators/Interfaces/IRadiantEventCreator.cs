/*
 * Declares how one RadiantEvent is built from a Message together with a regex MatchCollection
 * supplied by the caller.
 */
using PrisaZa.EZ360Parser.PreParser.PreParsers.RadiantDTT.Parsing.Models;
using PrisaZa.BriteFen.Objects.Messages;
using System.Text.RegularExpressions;

namespace PrisaZa.EZ360Parser.PreParser.PreParsers.RadiantDTT.Parsing.Creators.Interfaces
{
    internal interface IRadiantEventCreator
    {
        RadiantEvent Create(Message message, MatchCollection matchCollection);
    }
}
