using PrisaZa.EZ360Parser.PreParser.Modules;
using PrisaZa.BriteFen.Objects.Messages;
using System.Collections.Generic;

namespace PrisaZa.EZ360Parser.PreParser.PreParsers.Aloha.Models.Repositories
{
	/// <summary>
	/// Repository for Aloha preparser.
	/// </summary>
	internal class AlohaRepository : IAlohaRepository
	{
		/// <summary>
		/// Hours count to fetch historical messages.
		/// </summary>
		private const int PastHoursToReceive = 48;

		/// <summary>
		/// Constructor for <see cref="AlohaRepository"/>.
		/// </summary>
		public AlohaRepository()
		{
			CashDropRepository = new CashDropRepository();
			CheckRepository = new CheckRepository();
			NoSaleRepository = new NoSaleRepository();
			TimeClockRepository = new TimeClockRepository();

			// HistoricalMessages is not created here and stays null until LoadRepository assigns
			// it.
			CurrentTimeEventIds = new List<long>();
			EmployeeEventMessages = new List<Message>();
			GndMessages = new List<Message>();
		}

		/// <summary>
		/// Cash drop repository.
		/// </summary>
		public CashDropRepository CashDropRepository { get; set; }

		/// <summary>
		/// Check repository.
		/// </summary>
		public CheckRepository CheckRepository { get; set; }

		/// <summary>
		/// No sale repository.
		/// </summary>
		public NoSaleRepository NoSaleRepository { get; set; }

		/// <summary>
		/// Time clock repository.
		/// </summary>
		public TimeClockRepository TimeClockRepository { get; set; }

		/// <summary>
		/// List of current time event identifiers.
		/// </summary>
		public List<long> CurrentTimeEventIds { get; set; }

		/// <summary>
		/// List of current employee event <see cref="Message"/> instances.
		/// </summary>
		public List<Message> EmployeeEventMessages { get; set; }

		/// <summary>
		/// List of current GND messages.
		/// </summary>
		public List<Message> GndMessages { get; set; }

		/// <summary>
		/// List of current historical messages.
		/// </summary>
		public List<Message> HistoricalMessages { get; set; }

		/// <summary>
		/// Loads repostory with historical messages.
		/// </summary>
		public void LoadRepository(ParserEventModule eventModule)
		{
			// Asks the event module for messages from the last 48 hours and replaces any list that
			// was loaded before.
			HistoricalMessages = eventModule.OnReceiveHistoricalMessages(PastHoursToReceive);
		}

		/// <summary>
		/// Empties the per-run collections after the initial load, including HistoricalMessages, so
		/// LoadRepository must have run first or HistoricalMessages is still null here.
		/// CheckRepository and GndMessages are left untouched.
		/// </summary>
		public void ClearRepositoryAfterInit()
		{
			CashDropRepository.CashDropCollection.Clear();
			NoSaleRepository.NoSaleCollection.Clear();
			TimeClockRepository.TimeClockCollection.Clear();
			EmployeeEventMessages.Clear();
			HistoricalMessages.Clear();
		}
	}
}
