/*
 * Turns a generic CashOperation into a cash deposit record. It copies the source's identifying,
 * timing and amount fields and clones its information lines, payments and message references. An
 * overload also attaches a message reference.
 */
using System;
using PrisaZa.BriteFen.Objects.Communication;
using PrisaZa.BriteFen.Objects.Messages;
using PrisaZa.BriteFen.Objects.Payments;
using PrisaZa.BriteFen.Objects.Transactions;

namespace PrisaZa.BriteFen.Objects.CashOperations {
	public class CashDeposit : CashOperation {
        /// <summary>
        /// Type is fixed to CASHDEPOSIT here. The copy constructors chain through this constructor,
        /// so the base constructor's empty collections exist before copying starts.
        /// </summary>
        public CashDeposit()
        {
            this.Type = TransactionType.CASHDEPOSIT;
        }
		public CashDeposit(CashOperation cashOperation) : this () {
            this.Type = TransactionType.CASHDEPOSIT;
			this.Location = cashOperation.Location;
			this.Register = cashOperation.Register;
			this.Employee = cashOperation.Employee;
			this.Manager = cashOperation.Manager;
			this.BusinessDate = cashOperation.BusinessDate;
			this.TransactionDate = cashOperation.TransactionDate;
			// This reads the source's clamped Net getter. A stored net of 300000 arrives here as
			// 214748.36, and -300000 arrives as -214748.36.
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
			// Lines are appended to this object's own collection rather than sharing the source's.
			// Each payment is passed through Clone with this deposit as argument before being
			// added.
			cashOperation.FillInformationLines(this.InformationLines);
			cashOperation.ClonePayments(this.Payments, this);
			this.CopyMessageReferences(cashOperation);
		}

		/// <summary>
		/// The full copy runs first, then SetReference adds the given message on top of the copied
		/// references.
		/// </summary>
		public CashDeposit(CashOperation cashOperation, Message message) : this (cashOperation) {
			this.SetReference(message);
		}

		public override string ToString() {
			return $"[{GetType().Name}: Location={Location}, Number={NumberRaw}, Register={Register}, Employee={Employee}, Manager={Manager}, BusinessDate={BusinessDate}, TransactionDate={TransactionDate}, Net={Net}]";
		}
	}
}
