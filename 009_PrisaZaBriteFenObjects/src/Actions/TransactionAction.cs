/*
 * Holds the data shared by every transaction action and writes a minimal Action element from it.
 * Each subclass here supplies Name and replaces AsXml with its own attribute list, and some
 * override GroupID and ValueID, which default to 0 and null. None of those AsXml versions reads
 * the base Value or Description.
 */
using System;
using System.Xml.Linq;
using PrisaZa.BriteFen.Objects.Transactions;

namespace PrisaZa.BriteFen.Objects.Actions
{
	public class TransactionAction : DBObject
	{
		#region Fields
		private string _value;
		private string _description;
		#endregion

		#region Properties
		public Transaction Transaction { get; set; }

		public int Order { get; set; }

		public virtual int GroupID { get => 0; }

		public int Count { get; set; } = 1;

		public DateTime ReceivedOnTime { get; set; }

		public DateTime ActionDateTime { get; set; }

		public DateTime VideoDateTime { get; set; }

		public string Value
		{
			get { return _value; }
			// Assigning runs the text through RemoveSpecialCharacters, so reading Value back may
			// not give exactly what was assigned; Description behaves the same way.
			set { _value = value.RemoveSpecialCharacters(); }
		}

		public virtual long? ValueID { get => null; }

		public string Description
		{
			get { return _description; }
			set { _description = value.RemoveSpecialCharacters(); }
		}

		public int? Duration { get; set; } = 0;

		public int Index { get; set; }

		public bool IsParsed { get; set; } = false;
		#endregion

		#region Public Methods
		/// <summary>
		/// Null Duration is written as 0 here, while most subclasses pass Duration as it is.
		/// </summary>
		public virtual XElement AsXml()
		{
			return new XElement("Action",
				new XAttribute("name", Name),
				new XAttribute("count", Count),
				new XAttribute("order", Order),
				new XAttribute("created_on", ActionDateTime.ToString("yyyy-MM-dd HH:mm:ss")),
				new XAttribute("duration", Duration ?? 0));
		}
		#endregion
	}
}
