/*
 * Copies an event's check number, start message, date, register name, type and language into a new
 * Micros3700Transaction.
 */
using PrisaZa.EZ360Parser.PreParser.PreParsers.Micros3700.Entities;

namespace PrisaZa.EZ360Parser.PreParser.PreParsers.Micros3700.Creators
{
	class TransactionCreator
	{
		public Micros3700Transaction CreateTransaction(Micros3700Event microsEvent)
		{
			return new Micros3700Transaction()
			{
				Id = microsEvent.TransactionId,
				StartingMessage = microsEvent.StartMessage,
				StartDate = microsEvent.Date,
				RegisterName = microsEvent.RegisterName,
				Type = microsEvent.Type,
				Language = microsEvent.Language
			};
		}
	}
}
