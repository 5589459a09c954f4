/*
 * Maps an event and its register onto a new transaction started by the given message. The event
 * supplies the id, start date, register and employee numbers, and the register supplies the
 * training flag. The Events list starts empty.
 */
using PrisaZa.BriteFen.Objects.Messages;
using PrisaZa.EZ360Parser.PreParser.PreParsers.Xpient.Entities;

namespace PrisaZa.EZ360Parser.PreParser.PreParsers.Xpient.Creators
{
    internal class TransactionCreator : ITransactionCreator
    {
        public XpientTransaction CreateTransaction(XpientEvent xpientEvent, XpientRegister register, Message message)
        {
            return new XpientTransaction(message)
            {
                Id = xpientEvent.TransactionId,
                StartDate = xpientEvent.Date,
                RegisterNumber = xpientEvent.RegisterId,
                EmployeeNumber = xpientEvent.UserId,
                Register = register,
                Training = register.TrainingMode
            };
        }
    }
}
