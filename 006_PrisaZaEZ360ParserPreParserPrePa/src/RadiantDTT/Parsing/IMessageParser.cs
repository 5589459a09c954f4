using PrisaZa.BriteFen.Objects.Messages;
using System.Collections.Generic;

namespace PrisaZa.EZ360Parser.PreParser.PreParsers.RadiantDTT.Parsing
{
    /// <summary>
    /// Accepts a batch of raw messages for parsing.
    /// Takes a whole batch so the parser can see messages in their sequence.
    /// </summary>
    internal interface IMessageParser
    {
        void Parse(IEnumerable<Message> messages);
    }
}
