/*
 * Represents a paid-out cash operation whose Type is TransactionType.PAIDOUT. Every other
 * constructor chains to the parameterless one, so Type is set before any data is copied. A PaidOut
 * can be built from a general Transaction, copying header, key and time fields plus message
 * references. It can also be built from another CashOperation, which also copies CreatedOn,
 * ShiftNumber, information lines and payments. The Message overload converts first and then
 * attaches the message as a reference.
 */
using System;
using PrisaZa.BriteFen.Objects.Messages;
using PrisaZa.BriteFen.Objects.Transactions;

namespace PrisaZa.BriteFen.Objects.CashOperations
{
    public sealed class PaidOut : CashOperation
    {
        public PaidOut()
        {
            Type = TransactionType.PAIDOUT;
        }

        /// <summary>
        /// Unlike the CashOperation overload, this one does not copy CreatedOn, ShiftNumber,
        /// information lines or payments from the transaction.
        /// </summary>
        public PaidOut(Transaction transaction) : this()
        {
            this.Location = transaction.Location;
            this.Register = transaction.Register;
            this.Employee = transaction.Employee;
            this.Manager = transaction.Manager;
            this.BusinessDate = transaction.BusinessDate;
            this.TransactionDate = transaction.TransactionDate;
            this.Net = transaction.Net;
            this.RawData = transaction.RawData;
            this.Checksum = transaction.Checksum;
            this.Status = transaction.Status;
            this.NumberRaw = transaction.NumberRaw;
            this.UniqueKey = transaction.UniqueKey;
            this.BusinessDayKey = transaction.BusinessDayKey;
            this.BusinessTimeKey = transaction.BusinessTimeKey;
            this.BusinessTimeExtKey = transaction.BusinessTimeExtKey;
            this.VideoDateTime = transaction.VideoDateTime;
            this.LocalTime = transaction.LocalTime;
            this.UtcTime = transaction.UtcTime;
            this.Utc = transaction.Utc;

            CopyMessageReferences(transaction);
        }

        /// <summary>
        /// A field-by-field copy like the CashDrop conversion, with payments cloned into this
        /// object's Payments and the new paid-out passed as the second argument.
        /// </summary>
        public PaidOut(CashOperation cashOperation) : this()
        {
            this.Type = TransactionType.PAIDOUT;
            this.Location = cashOperation.Location;
            this.Register = cashOperation.Register;
            this.Employee = cashOperation.Employee;
            this.Manager = cashOperation.Manager;
            this.BusinessDate = cashOperation.BusinessDate;
            this.TransactionDate = cashOperation.TransactionDate;
            this.Net = cashOperation.Net;
            this.RawData = cashOperation.RawData;
            this.Checksum = cashOperation.Checksum;
            this.CreatedOn = cashOperation.CreatedOn;
            this.Status = cashOperation.Status;
            this.NumberRaw = cashOperation.NumberRaw;
            this.UniqueKey = cashOperation.UniqueKey;
            this.BusinessDayKey = cashOperation.BusinessDayKey;
            this.BusinessTimeKey = cashOperation.BusinessTimeKey;
            this.BusinessTimeExtKey = cashOperation.BusinessTimeExtKey;
            this.ShiftNumber = cashOperation.ShiftNumber;
            this.VideoDateTime = cashOperation.VideoDateTime;
            this.LocalTime = cashOperation.LocalTime;
            this.UtcTime = cashOperation.UtcTime;
            this.Utc = cashOperation.Utc;
            cashOperation.FillInformationLines(this.InformationLines);
            cashOperation.ClonePayments(this.Payments, this);
            CopyMessageReferences(cashOperation);
        }

        /// <summary>
        /// The whole conversion finishes before SetReference runs, so the reference is added after
        /// the source's message references have been copied.
        /// </summary>
        public PaidOut(CashOperation cashOperation, Message message) : this(cashOperation)
        {
            SetReference(message);
        }

        public override string ToString()
        {
            // Produces a line such as "[PaidOut: Location=..., Number=..., ...]", and because the
            // class is sealed the name shown is always PaidOut.
            return string.Format("[{0}: Location={1}, Number={2}, Register={3}, Employee={4}, Manager={5}, BusinessDate={6}, TransactionDate={7}, Net={8}]", 
                GetType().Name, this.Location, this.NumberRaw, this.Register, this.Employee, 
                this.Manager, this.BusinessDate, this.TransactionDate, this.Net);
        }
    }
}
