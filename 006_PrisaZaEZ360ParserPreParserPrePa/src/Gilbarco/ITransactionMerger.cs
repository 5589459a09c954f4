/*
 * Merges a ProtoTransaction with another found by pump or by original number, and returns a
 * ProtoTransaction in both cases.
 */
using PrisaZa.EZ360Parser.PreParser.PreParsers.Gilbarco.Entities;
using System.Diagnostics.CodeAnalysis;

namespace PrisaZa.EZ360Parser.PreParser.PreParsers.Gilbarco
{
    [SuppressMessage("Microsoft.StyleCop.CSharp.DocumentationRules", "SA1600:ElementsMustBeDocumented", Justification = "No need for documentation in inernal interfaces.")]
    internal interface ITransactionMerger
    {
        /// <summary>
        /// The repository offers suspended-transaction lookups on the same two keys, pump id and
        /// original id.
        /// </summary>
        ProtoTransaction MergeTransactionByPump(ProtoTransaction protoTransaction);
        ProtoTransaction MergeTransactionByOriginalNumber(ProtoTransaction protoTransaction);
    }
}
