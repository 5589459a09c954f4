/*
 * Represents a paid-in cash operation and sets Type to PAIDIN in every constructor. It can be
 * built empty or from any CashOperation. When built from one, it copies the location, staff, date,
 * amount, raw data, key and time fields one by one. The source then fills this object's
 * InformationLines and clones its Payments against this object, and the message references are
 * copied over.
 */
using System;
using PrisaZa.BriteFen.Objects.Payments;
using PrisaZa.BriteFen.Objects.Transactions;
using PrisaZa.BriteFen.Objects.Messages;

namespace PrisaZa.BriteFen.Objects.CashOperations
{
    public class PaidIn : CashOperation
    {
        #region Constructors
        public PaidIn() : base()
        {
            this.Type = TransactionType.PAIDIN;
        }

        /// <summary>
        /// Chains to the parameterless constructor first. The source's own Type is never copied, so
        /// any CashOperation passed in becomes a PAIDIN here.
        /// </summary>
        public PaidIn(CashOperation cashOperation) : this()
        {
            this.Type = TransactionType.PAIDIN;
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

            // ClonePayments receives both the target Payments list and this new PaidIn as its
            // second argument.
            cashOperation.FillInformationLines(this.InformationLines);
            cashOperation.ClonePayments(this.Payments, this);
            this.CopyMessageReferences(cashOperation);
        }

        /// <summary>
        /// Runs the full copy first, so SetReference for the message happens after the source's
        /// references have already been copied in.
        /// </summary>
        public PaidIn(CashOperation cashOperation, Message message) : this(cashOperation)
        {
            this.SetReference(message);
        }
        #endregion
        public override string ToString()
        {
            return $"[{GetType().Name}: Location={Location}, Number={NumberRaw}, Register={Register}, Employee={Employee}, Manager={Manager}, BusinessDate={BusinessDate}, TransactionDate={TransactionDate}, Net={Net}]";
        }
    }
}
