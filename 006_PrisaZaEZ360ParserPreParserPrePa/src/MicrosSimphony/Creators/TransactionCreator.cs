/*
 * Builds a ProtoTransaction from a SimphonyEvent, copying its message, transaction id and guid,
 * event date and UTC time.
 */
using PrisaZa.EZ360Parser.PreParser.PreParsers.MicrosSimphony.Entities;

namespace PrisaZa.EZ360Parser.PreParser.PreParsers.MicrosSimphony.Creators
{
    internal class TransactionCreator
    {
        /// <summary>
        /// The register is optional, and without one RegisterNumber is 0.
        /// </summary>
        public ProtoTransaction GetTransaction
            (SimphonyEvent simEvent, SimphonyRegister register = null)
        {
            return new ProtoTransaction(simEvent.Message)
            {
                Id = simEvent.TransactionId,
                Guid = simEvent.TransactionGuid,
                StartDate = simEvent.Date,
                UtcDate = simEvent.Utc,
                Register = register,
                RegisterNumber = register?.Id ?? 0
            };
        }
    }
}
