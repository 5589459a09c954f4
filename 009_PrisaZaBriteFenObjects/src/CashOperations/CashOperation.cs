using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using PrisaZa.BriteFen.Objects.Communication;
using PrisaZa.BriteFen.Objects.Locations;
using PrisaZa.BriteFen.Objects.Messages;
using PrisaZa.BriteFen.Objects.Payments;
using PrisaZa.BriteFen.Objects.Receipts;
using PrisaZa.BriteFen.Objects.Transactions;
using NLog;

namespace PrisaZa.BriteFen.Objects.CashOperations {
	/// <summary>
	/// Base cash drawer operation. A new one starts SERVED, with empty information line and payment
	/// collections.
	/// </summary>
	public class CashOperation : DBParserObject, IReceiptObject, IPreParserObject, IParserObject {
		public CashOperation() {
			Status = TransactionStatus.SERVED;
			InformationLines = new Collection<string>();
			Payments = new Collection<CashOperationPaymentItem>();
		}

		/// <param name="textOverlayVideTimeOffset">
		/// The amount of seconds the clock ON THE SCREEN is adjusted by. Generally 0, but can be other values in some places.
		/// </param>
		/// <param name="videoTimeOffset">
		/// An additional value the clock on the screen is adjusted by for the purpose of adding a buffer to our minimized video
		/// Generally -10 but can be other values in some places.
		/// </param>
		public CashOperation(int textOverlayVideTimeOffset, int videoTimeOffset) : this() {
			// Seconds applied to the on-screen clock; the defaults below are 0 and -10.
			this._textOverlayVideoTimeOffset = textOverlayVideTimeOffset;
			this._videoTimeOffset = videoTimeOffset;
		}

		private int _videoTimeOffset = -10;
		private int _textOverlayVideoTimeOffset = 0;

		public Manager Manager { get; set; }
		public DateTime BusinessDate { get; set; }
		public DateTime TransactionDate { get; set; }

		/// <summary>
		/// This field is used by the client to determine the date/time on the video (so we can figure out which video to grab from)
		/// </summary>
		public DateTime VideoDateTime { get; set; }
		/// <summary>
		/// The Payments associated with this TenderOperation
		/// </summary>
		public ICollection<CashOperationPaymentItem> Payments { get; }
		public ICollection<string> InformationLines { get; }

		private decimal _net;
		/// <summary>
		/// What is being input is probably not the net
		/// </summary>
		public decimal Net {
			// Caps the stored value to plus or minus MaxSmallMoney when it is read, leaving the
			// stored field unchanged. For example, 300000 reads as 214748.36 and -300000 reads as
			// -214748.36.
			get {
				if(_net > MaxSmallMoney) {
					return MaxSmallMoney;
				} else if(_net < -MaxSmallMoney) {
					return -MaxSmallMoney;
				} else {
					return _net;
				}
			}
			set {
				_net = value;
			}
		}

		public string RawData { get; set; }

		public ulong Checksum { get; set; }

		public DateTime CreatedOn { get; set; }

		/// <summary>
		/// Defines how the transaction ended basically
		/// </summary>
		public TransactionStatus Status { get; set; }

		/// <summary>
		/// The type of TenderOperation, so right now COD (cash out), CI (Cash in) either from POS, safe or Till
		/// </summary>
		public TransactionType Type { get; set; }

		/// <summary>
		/// The unique key.
		/// </summary>
		public long UniqueKey { get; set; }

		/// <summary>
		/// The numeric representation of the business time.
		/// </summary>
		public short BusinessTimeKey { get; set; }

		/// <summary>
		/// The business time ext key.
		/// </summary>
		public short BusinessTimeExtKey { get; set; }

		/// <summary>
		/// The shift number.
		/// </summary>
		public int ShiftNumber { get; set; }
		/// <summary>
		/// The receipt
		/// </summary>
		public Receipt Receipt { get; set; }

		public long RawDataID { get; set; }

		public bool IsSent { get; set; }

		/// <summary>
		/// The ceiling that the Net getter clamps to, in both directions.
		/// </summary>
		const decimal MaxSmallMoney = 214748.36m;
		/// <summary>
		/// Returns the text overlay video date time for this CashOperation, adjusted by the text overlay offset and the video time offset.
		/// </summary>
		/// <value>The text overlay video date time.</value>
		public DateTime TextOverlayVideoDateTime {
			get {
				// The text overlay offset minus the video offset. With the defaults, 0 - (-10)
				// gives VideoDateTime plus 10 seconds.
				return this.VideoDateTime.AddSeconds(this._textOverlayVideoTimeOffset - this._videoTimeOffset);
			}
		}

		public override string ToString() {
			return $"[{GetType().Name}: Location={Location}, Register={Register}, Employee={Employee}, Manager={Manager}, BusinessDate={BusinessDate}, TransactionDate={TransactionDate}, Net={Net}]";
		}

		public void FillInformationLines(ICollection<string> collection) {
			// Appends to the target collection without clearing it, so calling this twice
			// duplicates the lines.
			this.InformationLines.ToList().ForEach(x => collection.Add(x));
		}

		protected void CopyMessageReferences(DBParserObject parserObject) {
			// Each reference is cloned against this object, so the copies are owned by the new
			// operation and not the source.
			parserObject.MessageReferences.ForEach((mr) => {
				this.MessageReferences.Add(mr.Clone(this));
			});
		}

		/// <summary>
		/// Adds clones of this operation's payments to the given collection, each one re-parented
		/// to the given cash operation.
		/// </summary>
		public void ClonePayments(ICollection<CashOperationPaymentItem> payments, CashOperation cashOperation) {
			foreach(var item in this.Payments) {
				CashOperationPaymentItem nItem = null;
				nItem = item.Clone(cashOperation);
				payments.Add(nItem);
			}
		}
	}
}
