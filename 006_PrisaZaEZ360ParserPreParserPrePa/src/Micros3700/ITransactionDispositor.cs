using PrisaZa.EZ360Parser.PreParser.PreParsers.Micros3700.Entities;
using System.Diagnostics.CodeAnalysis;

namespace PrisaZa.EZ360Parser.PreParser.PreParsers.Micros3700
{
    /// <summary>
    /// Distinguishes and passes <see cref="Micros3700Transaction"/> objects into appriopriate further process components.
    /// </summary>
    [SuppressMessage("Microsoft.StyleCop.CSharp.DocumentationRules", "SA1600:ElementsMustBeDocumented", Justification = "No need for documentation in inernal interfaces.")]
    internal interface ITransactionDispositor
    {
        /// <summary>
        /// Returns nothing, so the outcome is seen only through the component the transaction is
        /// passed to.
        /// </summary>
        void DirectTransaction(Micros3700Transaction transaction);
    }
}
