/*
 * Sets a register and raw data on an IPreParserObject. Unlike the Gilbarco and POSiTouch setters,
 * the register arrives as a plain int rather than from a transaction.
 */
using PrisaZa.EZ360Parser.PreParser.PreParsers.Micros3700.Entities;
using PrisaZa.BriteFen.Objects.Transactions;
using System.Diagnostics.CodeAnalysis;

namespace PrisaZa.EZ360Parser.PreParser.PreParsers.Micros3700
{
    [SuppressMessage("Microsoft.StyleCop.CSharp.DocumentationRules", "SA1600:ElementsMustBeDocumented", Justification = "No need for documentation in inernal interfaces.")]
    internal interface IPropertySetter
    {
        void SetRegister(IPreParserObject @object, int registerNumber);
        void SetRawData(IPreParserObject @object, Micros3700Transaction trnasaction);
    }
}
