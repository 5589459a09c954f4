/*
 * Models a cash-in operation. Besides the fields copied from a generic CashOperation, it holds
 * counted and required cash breakdowns, inventory quantities, named entries, decimal totals and a
 * new-day flag.
 */
using System;
using System.Collections.Generic;
using PrisaZa.BriteFen.Objects.Communication;
using PrisaZa.BriteFen.Objects.Messages;
using PrisaZa.BriteFen.Objects.Payments;
using PrisaZa.BriteFen.Objects.Transactions;

namespace PrisaZa.BriteFen.Objects.CashOperations {
	public class CashIn : CashOperation {

        /// <summary>
        /// The four lists are created here. Their properties are getter-only and every constructor
        /// chains to this one, so they are never null and callers fill them in place.
        /// </summary>
        public CashIn()
        {
			this.Inventory = new List<InventoryItem>();
            this.ActualCashElements = new List<CashInItem>();
            this.RequiredCashElements = new List<CashInItem>();
            this.Entries = new List<EntryItem>();
            this.Type = TransactionType.CASHIN;
        }
        /// <summary>
        /// This copies identity, business-time keys, clock times, raw data, receipt, send flag and
        /// Net from the source. Net arrives already clamped to plus or minus 214748.36 by the
        /// source's getter.
        /// </summary>
        public CashIn(CashOperation cashOperation) : this ()
        {
            this.Type = TransactionType.CASHIN;
            this.UniqueKey = cashOperation.UniqueKey;
            this.TransactionDate = cashOperation.TransactionDate;
            this.Employee = cashOperation.Employee;
            this.Register = cashOperation.Register;
            this.Location = cashOperation.Location;
            this.BusinessDate = cashOperation.BusinessDate;
			this.BusinessDayKey = cashOperation.BusinessDayKey;
			this.BusinessTimeExtKey = cashOperation.BusinessTimeExtKey;
			this.BusinessTimeKey = cashOperation.BusinessTimeKey;
			this.VideoDateTime = cashOperation.VideoDateTime;
            this.Checksum = cashOperation.Checksum;
            this.LocalTime = cashOperation.LocalTime;
            this.NumberRaw = cashOperation.NumberRaw;
            this.RawData = cashOperation.RawData;
			this.RawDataID = cashOperation.RawDataID;
			this.BusinessTimeKey = cashOperation.BusinessTimeKey;
			this.BusinessTimeExtKey = cashOperation.BusinessTimeExtKey;
			this.ShiftNumber = cashOperation.ShiftNumber;
			this.LocalTime = cashOperation.LocalTime;
			this.UtcTime = cashOperation.UtcTime;
			this.VideoDateTime = cashOperation.VideoDateTime;
			this.Utc = cashOperation.Utc;
			this.Receipt = cashOperation.Receipt;
			this.IsSent = cashOperation.IsSent;
			this.Net = cashOperation.Net;
			// Information lines and payments are added to collections this object owns. Payments
			// are cloned with this CashIn as argument, and message references follow the same
			// pattern.
			cashOperation.FillInformationLines(this.InformationLines);
			cashOperation.ClonePayments(this.Payments, this);
            this.CopyMessageReferences(cashOperation);
        }

		/// <summary>
		/// The full copy runs first, then the given message is added as a reference.
		/// </summary>
		public CashIn(CashOperation cashOperation, Message message) : this (cashOperation) {
			this.SetReference(message);
		}

		/// <summary>
		/// Counted cash as CashInItem trees, where each element may nest further amounts in
		/// SubAmounts.
		/// </summary>
		public IList<CashInItem> ActualCashElements { get; }

		public IList<CashInItem> RequiredCashElements { get; }

		public IList<InventoryItem> Inventory { get; }

		public IList<EntryItem> Entries { get; }

		/// <summary>
		/// This is set independently; nothing here sums ActualCashElements into it, so the two can
		/// differ.
		/// </summary>
		public decimal ActualCash { get; set; }

		public decimal RequiredCash { get; set; }

		public bool IsBeginNewDay { get; set; } 

		public override string ToString() {
			return $"[{GetType().Name}: Location={Location}, Number={NumberRaw}, Register={Register}, Employee={Employee}, Manager={Manager}, BusinessDate={BusinessDate}, TransactionDate={TransactionDate}, Net={Net}]";
		}
	}
}
