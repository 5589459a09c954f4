/*
 * Collects the pieces of one transaction that arrive in separate tables. Each added part ORs its
 * flag into Status and appends an id to MessageIds, whose first entry is the transaction's own raw
 * data id. The two completeness checks test the flags required for the transaction's type. Bodies
 * are kept only for the cash-related parts.
 */
using PrisaZa.BriteFen.Objects.Messages;
using PrisaZa.BriteFen.Objects.Transactions;
using System;


namespace PrisaZa.EZ360Parser.PreParser.PreParsers
{
	using System.Collections.Generic;
	using System.Linq;
	using System.Text;
	using System.Xml.Linq;

	internal class UnfinishedTransaction
	{
		/// <summary>
		/// Starts with four cash-related keys set to null. GetPart for any other part throws, while
		/// AddPart with another part adds a new key.
		/// </summary>
		private IDictionary<Subshop2000.TransactionPart, XElement> partsCollection;

		public Subshop2000.TransactionPart Status
		{
			get;
			private set;
		}

		public Transaction Transaction
		{
			get;
			set;
		}

		public IList<long> MessageIds
		{
			get;
		}

		public bool IsSent
		{
			get; set;
		}

		/// <summary>
		/// Flags accumulate by bitwise OR. Example: HEADER then ITEMS gives HEADER|ITEMS. Adding
		/// the same part again leaves Status unchanged but still appends the id.
		/// </summary>
		public void ChangeStatus(Subshop2000.TransactionPart part, long rawDataId)
		{
			MessageIds.Add(rawDataId);
			Status |= part;
		}

		public UnfinishedTransaction(Transaction transaction)
		{
			// The transaction is dereferenced here, so a null argument throws.
			MessageIds = new List<long>() { transaction.RawDataID };
			Transaction = transaction;
			partsCollection = new Dictionary<Subshop2000.TransactionPart, XElement>();
			partsCollection.Add(Subshop2000.TransactionPart.CASHDROP, null);
			partsCollection.Add(Subshop2000.TransactionPart.CASHIN, null);
			partsCollection.Add(Subshop2000.TransactionPart.CASHIN_ITEMS, null);
			partsCollection.Add(Subshop2000.TransactionPart.PAIDOUT, null);
		}

		/// <summary>
		/// Replaces any earlier body for the part and records the message ID, not a raw data id.
		/// </summary>
		public void AddPart(Subshop2000.TransactionPart part, XElement body, Message message)
		{
			partsCollection[part] = body;
			ChangeStatus(part, message.ID);

		}

		public XElement GetPart(Subshop2000.TransactionPart part)
		{
			return partsCollection[part];
		}

		/// <summary>
		/// Requires every part the type needs. Example: a CASHIN needs HEADER, CASHIN and
		/// CASHIN_ITEMS. Types not listed need only HEADER.
		/// </summary>
		public bool IsFullyCompleted()
		{
			if (Transaction.Type == TransactionType.SALE || Transaction.Type == TransactionType.NOSALE) // sale and no sale
			{
				return Status.HasFlag(Subshop2000.TransactionPart.HEADER) &&
					Status.HasFlag(Subshop2000.TransactionPart.PAYMENTS) &&
					Status.HasFlag(Subshop2000.TransactionPart.ITEMS);
			}
			else if (Transaction.Type == TransactionType.PAIDOUT) //cashpaid
			{
				return Status.HasFlag(Subshop2000.TransactionPart.HEADER) &&
					Status.HasFlag(Subshop2000.TransactionPart.PAIDOUT);
			}
			else if (Transaction.Type == TransactionType.CASHIN) // cashin
			{
				return Status.HasFlag(Subshop2000.TransactionPart.HEADER) &&
					Status.HasFlag(Subshop2000.TransactionPart.CASHIN) &&
					Status.HasFlag(Subshop2000.TransactionPart.CASHIN_ITEMS);
			}
			else if (Transaction.Type == TransactionType.CASHDROP) //cashdrop
			{
				return Status.HasFlag(Subshop2000.TransactionPart.HEADER) &&
					Status.HasFlag(Subshop2000.TransactionPart.CASHDROP);
			}

			return Status.HasFlag(Subshop2000.TransactionPart.HEADER);
		}

		/// <summary>
		/// Weaker test used by the day-start flush. A sale or no-sale needs HEADER and ITEMS, with
		/// payments optional. Every other type needs only HEADER.
		/// </summary>
		public bool IsMinimallyCompleted()
		{
			if(Transaction.Type == TransactionType.SALE || Transaction.Type == TransactionType.NOSALE) // sale and no sale
			{
				return Status.HasFlag(Subshop2000.TransactionPart.HEADER) &&
					Status.HasFlag(Subshop2000.TransactionPart.ITEMS);
			}
			else if(Transaction.Type == TransactionType.PAIDOUT || Transaction.Type == TransactionType.CASHIN) //cashpaid and cashin
			{
				return Status.HasFlag(Subshop2000.TransactionPart.HEADER);
			}

			return Status.HasFlag(Subshop2000.TransactionPart.HEADER); 
		}
    
        /// <summary>
        /// Empty slots still emit their separating space, for example "HEADER   SENT: False TYPE:
        /// SALE". Cash flags are not shown.
        /// </summary>
        public override string ToString()
        {
            var builder = new StringBuilder();


            builder
                .Append(Status.HasFlag(Subshop2000.TransactionPart.HEADER) ? Subshop2000.TransactionPart.HEADER.ToString() : "")
                .Append(" " + (Status.HasFlag(Subshop2000.TransactionPart.ITEMS) ? Subshop2000.TransactionPart.ITEMS.ToString() : ""))
                .Append(" " + (Status.HasFlag(Subshop2000.TransactionPart.PAYMENTS) ? Subshop2000.TransactionPart.PAYMENTS.ToString() : ""))
                .Append(" SENT: " + IsSent.ToString())
                .Append(" TYPE: " + Transaction?.Type);

            return builder.ToString();
        }
    }
}
