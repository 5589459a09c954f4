/*
 * Three handlers, for promotion, category and tax dictionary messages. Each takes the parsed
 * XElement together with the Message it came from.
 */
using PrisaZa.BriteFen.Objects.Messages;
using System.Xml.Linq;

namespace PrisaZa.EZ360Parser.PreParser.PreParsers.Aloha.SubParsers
{
    interface IDictionaryPreParser
    {
        void ParsePromotionMessage(XElement xmlElement, Message message);
        void ParseCategoryMessage(XElement xmlElement, Message message);
        void ParseTaxDictionaryMessage(XElement xmlElement, Message message);
    }
}
