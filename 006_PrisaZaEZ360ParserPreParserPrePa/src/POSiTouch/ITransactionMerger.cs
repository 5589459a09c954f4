/*
 * Merges a ProtoTransaction by its original number only. Unlike the Gilbarco merger, it has no
 * merge by pump.
 */
using PrisaZa.EZ360Parser.PreParser.PreParsers.POSiTouch.Entities;
using System.Diagnostics.CodeAnalysis;

namespace PrisaZa.EZ360Parser.PreParser.PreParsers.POSiTouch
{
    [SuppressMessage("Microsoft.StyleCop.CSharp.DocumentationRules", "SA1600:ElementsMustBeDocumented", Justification = "No need for documentation in inernal interfaces.")]
    internal interface ITransactionMerger
    {
        ProtoTransaction MergeTransactionByOriginalNumber(ProtoTransaction protoTransaction);
    }
}
