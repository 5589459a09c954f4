/*
 * Declares setters that put a register number or the raw data of an XpientTransaction onto any
 * IPreParserObject.
 */
using PrisaZa.EZ360Parser.PreParser.PreParsers.Xpient.Entities;
using PrisaZa.BriteFen.Objects.Transactions;

namespace PrisaZa.EZ360Parser.PreParser.PreParsers.Xpient
{
    internal interface IPropertySetter
    {
        void SetRegister(IPreParserObject @object, int registerNumber);
        void SetRawData(IPreParserObject @object, XpientTransaction trnasaction);
    }
}
