/*
 * Models a cash-out operation. It copies a generic CashOperation's identity, business-time keys,
 * times, raw data, receipt, send flag and Net. It clones the source's information lines, payments
 * and message references, and adds its own entry list and opening time.
 */
using System;
using System.Collections.Generic;
using PrisaZa.BriteFen.Objects.Communication;
using PrisaZa.BriteFen.Objects.Locations;
using PrisaZa.BriteFen.Objects.Messages;
using PrisaZa.BriteFen.Objects.Payments;
using PrisaZa.BriteFen.Objects.Receipts;
using PrisaZa.BriteFen.Objects.Transactions;

namespace PrisaZa.BriteFen.Objects.CashOperations
{
  public class CashOut : CashOperation
  {
    /// <summary>
    /// Entries is created here and is getter-only, so it is never null. Type is fixed to CASHOUT.
    /// </summary>
    public CashOut()
    {
      Entries = new List<EntryItem>();
      this.Type = TransactionType.CASHOUT;
    }
		/// <summary>
		/// Net is taken through the source's clamped getter, so 250000 becomes 214748.36. Lines are
		/// appended to this object's own collection. Payments are cloned with this CashOut as
		/// argument.
		/// </summary>
		public CashOut(CashOperation cashOperation) : this ()
    {
      this.Type = TransactionType.CASHOUT;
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
		cashOperation.FillInformationLines(this.InformationLines);
		cashOperation.ClonePayments(this.Payments, this);
	  this.CopyMessageReferences(cashOperation);
		}
		/// <summary>
		/// The full copy runs first, then SetReference adds the given message to the copied
		/// references.
		/// </summary>
		public CashOut(CashOperation cashOperation, Message message) : this (cashOperation) {
			this.SetReference(message);
		}

    /// <summary>
    /// Callers add EntryItem records to this list in place because the property cannot be
    /// reassigned.
    /// </summary>
    public IList<EntryItem> Entries { get; }

    /// <summary>
    /// This is not copied from the source operation, so it stays default(DateTime) until it is set.
    /// </summary>
    public DateTime OpenTime { get; set; }
  }
}
