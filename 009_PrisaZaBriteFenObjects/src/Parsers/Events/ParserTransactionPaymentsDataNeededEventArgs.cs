using System;

namespace PrisaZa.BriteFen.Objects.Parsers.Events
{
    /// <summary>
    /// Declared by IParser; carries no data.
    /// </summary>
    public class ParserTransactionPaymentsDataNeededEventArgs : EventArgs
    {
    }
}
