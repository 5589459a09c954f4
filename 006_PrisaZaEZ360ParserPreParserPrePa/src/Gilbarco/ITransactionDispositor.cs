using PrisaZa.EZ360Parser.PreParser.PreParsers.Gilbarco.Entities;
using System.Diagnostics.CodeAnalysis;

namespace PrisaZa.EZ360Parser.PreParser.PreParsers.Gilbarco
{
    /// <summary>
    /// Distinguishes and passes <see cref="ProtoTransaction"/> objects into appriopriate further process components.
    /// </summary>
    [SuppressMessage("Microsoft.StyleCop.CSharp.DocumentationRules", "SA1600:ElementsMustBeDocumented", Justification = "No need for documentation in inernal interfaces.")]
    internal interface ITransactionDispositor
    {
        /// <summary>
        /// Routes by the transaction's type. It returns nothing, so the outcome is seen only
        /// through the components it passes to.
        /// </summary>
        void DirectTransactionByType(ProtoTransaction transaction);
    }
}
