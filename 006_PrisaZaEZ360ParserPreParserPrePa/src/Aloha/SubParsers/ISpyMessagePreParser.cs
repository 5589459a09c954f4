/*
 * One Parse call taking a parsed XElement and the Message it came from.
 */
using PrisaZa.BriteFen.Objects.Messages;
using System.Xml.Linq;

namespace PrisaZa.EZ360Parser.PreParser.PreParsers.Aloha.SubParsers
{
    interface ISpyMessagePreParser
    {
        void Parse(XElement xmlElement, Message message);
    }
}
