using PrisaZa.EZ360Parser.PreParser.PreParsers.POSiTouch.Entities;
using PrisaZa.BriteFen.Objects.Transactions;

namespace PrisaZa.EZ360Parser.PreParser.PreParsers.POSiTouch
{
    /// <summary>
    /// Decorates communication objects with properties like a Register or a RawData.
    /// </summary>
    internal interface IPropertySetter
    {
        /// <summary>
        /// Sets <see cref="Register"/> for a <see cref="IPreParserObject"/> object.
        /// </summary>
        /// <param name="transaction">Transaction to be decorated.</param>
        /// <param name="protoTransaction">Transacction from which info about the register nummber is derived from.</param>
        void SetRegister(IPreParserObject transaction, ProtoTransaction protoTransaction);

        /// <summary>
        /// Sets <see cref="IPreParserObject.RawData"/> for a <see cref="IPreParserObject"/> object.
        /// </summary>
        /// <param name="preParserObject">Object to be decorated.</param>
        /// <param name="trnasaction">Transacction from which info about the message body is derived from.</param>
        void SetRawData(IPreParserObject preParserObject, ProtoTransaction trnasaction);
    }
}
