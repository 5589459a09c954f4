using PrisaZa.EZ360Parser.PreParser.PreParsers.Toshiba.Entities;
using PrisaZa.BriteFen.Objects.Transactions;

namespace PrisaZa.EZ360Parser.PreParser.PreParsers.Toshiba
{
    /// <summary>
    /// Implements methos for setting properties of the entities
    /// </summary>
    internal interface IPropertySetter
    {
        /// <summary>
        /// Copies ticket data onto any pre-parser object, so one setter serves transactions, cash
        /// operations and time clocks.
        /// </summary>
        void SetRawData(IPreParserObject preParserObject, ToshibaTicket ticket);
    }
}
