namespace PrisaZa.BriteFen.Objects
{
	using PrisaZa.BriteFen.Objects.Communication;
	using PrisaZa.BriteFen.Objects.Locations;
	using PrisaZa.BriteFen.Objects.Messages;
	using System;
	using System.Collections.Generic;

	/// <summary>
	/// Base of the objects a parser produces (transactions, cash operations, time clocks, reports,
	/// employee events): where and when they happened, and which messages they were built from.
	/// </summary>
	public abstract class DBParserObject : DBObject
	{
		protected DBParserObject()
		{
			MessageReferences = new List<MessageReference>();
		}

		public Location Location { get; set; }
		public Register Register { get; set; }
		public Employee Employee { get; set; }
		public DateTime LocalTime { get; set; }
		public DateTime UtcTime { get; set; }
		public long Utc { get; set; }
		public int BusinessDayKey { get; set; }
		public string NumberRaw { get; set; }
		public long Number { get; set; }

		/// <summary>
		/// The messages this object was built from.
		/// </summary>
		public List<MessageReference> MessageReferences { get; }

		/// <summary>
		/// Records the message this object was built from. Message has no creation time, so its
		/// UTC time stands for it.
		/// </summary>
		public void SetReference(Message message)
		{
			MessageReferences.Add(new MessageReference(message.ID, message.MessageType, message.UtcTime, this));
		}
	}
}
