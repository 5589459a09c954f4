using System.Collections.Generic;

using PrisaZa.BriteFen.Database.SQLRepository.Enums;
using PrisaZa.BriteFen.Database.SQLRepository.Interfaces;
using PrisaZa.BriteFen.Objects.Parsers;

namespace PrisaZa.BriteFen.Database.SQLRepository.ParserSQL {
	/// <summary>
	/// Maps each register system to its statement set and answers lookups. An unknown register
	/// system gets an empty string or an empty list rather than an exception.
	/// </summary>
	internal class ParserSQLRepository : IParserSQLRepository {
		#region Constructor
		public ParserSQLRepository()
		{
			this.ParserRepositories = new List<IParserSQL>();
			this.ParserQueries = new SortedList<ParserType, IParserSQL>();
			// Must run before SetQueries, which indexes only the repositories already in the list.
			this.SetParserRepositories();
			this.SetQueries();
		}

		#endregion

		#region Properties

		private IList<IParserSQL> ParserRepositories { get; set; }
		private SortedList<ParserType, IParserSQL> ParserQueries { get; set; }

		public string GetQuery(ParserType parserType, Objects.Messages.MessageType messageType, QueryType queryType)
		{
			string value = string.Empty;
			if (this.ParserQueries.ContainsKey(parserType)) {
				value = this.ParserQueries[parserType].GetQuery(messageType, queryType);
			}

			return value;
		}

		public List<string> GetVerify(ParserType parserType, QueryType queryType)
		{
			var value = new List<string>();
			if (this.ParserQueries.ContainsKey(parserType)) {
				value = this.ParserQueries[parserType].GetVerify(queryType);
			}

			return value;
		}

		#endregion
		#region Methods

		private void SetQueries()
		{
			foreach (IParserSQL item in this.ParserRepositories) {
				// Keeps the first repository registered for a ParserType and silently skips any
				// later duplicate, so the order in SetParserRepositories decides which one wins.
				if (!this.ParserQueries.ContainsKey(item.ParserType)) {
					this.ParserQueries.Add(item.ParserType, item);
				}
			}
		}
		/// <summary>
		/// A register system left out of this list has no statements, and every lookup for it
		/// returns empty.
		/// </summary>
		private void SetParserRepositories()
		{
			ParserRepositories.Add(new AlohaSQL(ParserType.Aloha));
			ParserRepositories.Add(new ComtrexSQL(ParserType.Comtrex));
			ParserRepositories.Add(new GilbarcoSQL(ParserType.Gilbarco));
			ParserRepositories.Add(new MicrosSQL(ParserType.Micros));
			ParserRepositories.Add(new MNAlohaSQL(ParserType.MNAloha));
			ParserRepositories.Add(new MNCustomSerialSoloSQL(ParserType.MNCustomSerialSolo));
			ParserRepositories.Add(new MNGilbarcoSQL(ParserType.MNGilbarco));
			ParserRepositories.Add(new MNMarchSQL(ParserType.MNMarch));
			ParserRepositories.Add(new MNRadiantSQL(ParserType.MNRadiant));
			ParserRepositories.Add(new MNSicomSQL(ParserType.MNSicom));
			ParserRepositories.Add(new MNSpeedlineSQL(ParserType.MNSpeedline));
			ParserRepositories.Add(new MNVerifoneSQL(ParserType.MNVerifone));
			ParserRepositories.Add(new Panasonic7900SQL(ParserType.Panasonic7900));
			ParserRepositories.Add(new ParSQL(ParserType.Par));
			ParserRepositories.Add(new POSServiceSQL(ParserType.POSService));
			ParserRepositories.Add(new ProfiTrackSQL(ParserType.ProfiTrack));
			ParserRepositories.Add(new SoftPOSSQL(ParserType.SoftPOS));
			ParserRepositories.Add(new RadiantSQL(ParserType.Radiant));
			ParserRepositories.Add(new CapriSQL(ParserType.Capri));
			ParserRepositories.Add(new SicomSQL(ParserType.Sicom));
			ParserRepositories.Add(new SNSSQL(ParserType.SNS));
			ParserRepositories.Add(new Subshop2000SQL(ParserType.Subshop2000));
			ParserRepositories.Add(new SubwayposSQL(ParserType.Subwaypos));
			ParserRepositories.Add(new NCRSilverSQL(ParserType.NCRSilver));
			ParserRepositories.Add(new MNCentralSQL(ParserType.MNCentral));
			ParserRepositories.Add(new MNPinnacleSQL(ParserType.MNPinnacle));
			ParserRepositories.Add(new MaitreDSQL(ParserType.MaitreD));
			ParserRepositories.Add(new DATAEXCHANGEAPISQL(ParserType.DATAEXCHANGEAPI));
			ParserRepositories.Add(new BrinkSQL(ParserType.Brink));
			ParserRepositories.Add(new Micros3700SQL(ParserType.Micros3700));
			ParserRepositories.Add(new ToastSQL(ParserType.Toast));
			ParserRepositories.Add(new MicrosSimphonySQL(ParserType.MicrosSimphony));
			ParserRepositories.Add(new XpientSQL(ParserType.Xpient));
			ParserRepositories.Add(new RevelSQL(ParserType.Revel));
			ParserRepositories.Add(new VerifoneSQL(ParserType.Verifone));
			ParserRepositories.Add(new RadiantDTTDTTSQL(ParserType.RadiantDttDtt));
			ParserRepositories.Add(new ToshibaSQL(ParserType.Toshiba));
			ParserRepositories.Add(new SpeedlineSQL(ParserType.Speedline));
		}

		#endregion
	}
}
