/*
 * Represents a cash drop as a CashOperation whose Type is set to TransactionType.CASHDROP by every
 * constructor. An instance can be built empty, with two time offsets handed to the base, or by
 * converting an existing CashOperation. The conversion copies the source's fields, information
 * lines, payments and message references, and the Message overload converts first and then sets a
 * reference.
 */
using System;
using PrisaZa.BriteFen.Objects.Transactions;
using PrisaZa.BriteFen.Objects.Messages;

namespace PrisaZa.BriteFen.Objects.CashOperations
{
    public class CashDrop : CashOperation
    {
        public CashDrop()
        {
            Type = TransactionType.CASHDROP;
        }

        /// <summary>
        /// Passes both offsets unchanged to the base constructor, so only the transaction type is
        /// set here.
        /// </summary>
        public CashDrop(int textOverlayVideTimeOffset, int videoTimeOffset) : base(textOverlayVideTimeOffset, videoTimeOffset)
        {
            Type = TransactionType.CASHDROP;
        }

        /// <summary>
        /// This conversion does not chain to the parameterless constructor, so Type has to be set
        /// explicitly. Information lines and payments are written into this object's own
        /// InformationLines and Payments collections, and the new drop is passed as the second
        /// argument to ClonePayments.
        /// </summary>
        public CashDrop(CashOperation cashOperation)
        {
            this.Type = TransactionType.CASHDROP;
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

        public CashDrop(CashOperation cashOperation, Message message) : this(cashOperation)
        {
            SetReference(message);
        }

        public override string ToString()
        {
            // Uses the runtime type name, so a subclass prints its own name, and NumberRaw appears
            // under the label Number.
            return string.Format("[{0}: Location={1}, Number={2}, Register={3}, Employee={4}, Manager={5}, BusinessDate={6}, TransactionDate={7}, Net={8}]", 
                GetType().Name, this.Location, this.NumberRaw, this.Register, this.Employee, 
                this.Manager, this.BusinessDate, this.TransactionDate, this.Net);
        }

    }
}
