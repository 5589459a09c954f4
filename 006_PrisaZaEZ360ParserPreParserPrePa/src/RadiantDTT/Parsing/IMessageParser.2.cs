using PrisaZa.BriteFen.Objects.Messages;
using System.Collections.Generic;

namespace PrisaZa.EZ360Parser.PreParser.PreParsers.RadiantDTT.Parsing
{
    /// <summary>
    /// Takes a whole batch so the parser can see messages in their sequence.
    /// </summary>
    internal interface IMessageParser
    {
        void Parse(IEnumerable<Message> messages);
    }
}
