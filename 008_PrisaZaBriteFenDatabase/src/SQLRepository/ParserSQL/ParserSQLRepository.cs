/*
 * Registers one statement set per register system and routes lookups to it by ParserType. The
 * constructor first builds the instances and then indexes them by type. After construction,
 * GetQuery, GetVerify and GetParserSQL only read the index. An unregistered type gets an empty
 * string, an empty list or a fresh empty statement set instead of an exception.
 */
using System.Collections.Generic;

using PrisaZa.BriteFen.Database.SQLRepository.Enums;
using PrisaZa.BriteFen.Database.SQLRepository.Interfaces;
using PrisaZa.BriteFen.Objects.Parsers;

namespace PrisaZa.BriteFen.Database.SQLRepository.ParserSQL {
	internal class ParserSQLRepository : IParserSQLRepository {
		#region Constructor
		public ParserSQLRepository()
		{
			this.ParserRepositories = new List<IParserSQL>();
			this.ParserQueries = new SortedList<ParserType, IParserSQL>();
			this.SetParserRepositories();
			// Must follow SetParserRepositories, because it indexes the list that call fills. In
			// the reverse order the index would stay empty.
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
				// For example, COMTREX with TRANSACTION and VERIFY returns the Comtrex transaction
				// reset statement.
				value = this.ParserQueries[parserType].GetQuery(messageType, queryType);
			}

			return value;
		}

		public List<string> GetVerify(ParserType parserType, QueryType queryType)
		{
			var value = new List<string>();
			if (this.ParserQueries.ContainsKey(parserType)) {
				// The result is the list the statement set builds, not the empty list created
				// above.
				value = this.ParserQueries[parserType].GetVerify(queryType);
			}

			return value;
		}

		/// <summary>
		/// The statement set of one register system. An unknown register system gets an empty set,
		/// so every lookup in it returns empty.
		/// </summary>
		public IParserSQL GetParserSQL(ParserType parserType)
		{
			if (this.ParserQueries.ContainsKey(parserType)) {
				return this.ParserQueries[parserType];
			}

			// The fresh set is not stored, so each call for an unregistered type builds a new one.
			// All of its statements are empty.
			return new ParserSQL(parserType);
		}

		#endregion
		#region Methods

		/// <summary>
		/// When two instances share a ParserType, the first one in the list is kept and later ones
		/// are skipped rather than throwing.
		/// </summary>
		private void SetQueries()
		{
			foreach (IParserSQL item in this.ParserRepositories) {
				if (!this.ParserQueries.ContainsKey(item.ParserType)) {
					this.ParserQueries.Add(item.ParserType, item);
				}
			}
		}
		/// <summary>
		/// Each constructor here runs its own SetQueries, so every statement text is read once
		/// while the repository is built. A new register system needs a line here with its
		/// ParserType to become reachable by lookup.
		/// </summary>
		private void SetParserRepositories()
		{
			ParserRepositories.Add(new AlohaSQL(ParserType.ALOHA));
			ParserRepositories.Add(new ComtrexSQL(ParserType.COMTREX));
			ParserRepositories.Add(new GilbarcoSQL(ParserType.GILBARCO));
			ParserRepositories.Add(new MicrosSQL(ParserType.MICROS));
			ParserRepositories.Add(new MNAlohaSQL(ParserType.MNALOHA));
			ParserRepositories.Add(new MNCustomSerialSoloSQL(ParserType.MNCUSTOMSERIALSOLO));
			ParserRepositories.Add(new MNGilbarcoSQL(ParserType.MNGILBARCO));
			ParserRepositories.Add(new MNMarchSQL(ParserType.MNMARCH));
			ParserRepositories.Add(new MNRadiantSQL(ParserType.MNRADIANT));
			ParserRepositories.Add(new MNSicomSQL(ParserType.MNSICOM));
			ParserRepositories.Add(new MNSpeedlineSQL(ParserType.MNSPEEDLINE));
			ParserRepositories.Add(new MNVerifoneSQL(ParserType.MNVERIFONE));
			ParserRepositories.Add(new Panasonic7900SQL(ParserType.PANASONIC7900));
			ParserRepositories.Add(new ParSQL(ParserType.PAR));
			ParserRepositories.Add(new POSServiceSQL(ParserType.POSSERVICE));
			ParserRepositories.Add(new ProfiTrackSQL(ParserType.PROFITRACK));
			ParserRepositories.Add(new SoftPOSSQL(ParserType.SOFTPOS));
			ParserRepositories.Add(new RadiantSQL(ParserType.RADIANT));
			ParserRepositories.Add(new CapriSQL(ParserType.CAPRI));
			ParserRepositories.Add(new SicomSQL(ParserType.SICOM));
			ParserRepositories.Add(new SNSSQL(ParserType.IXNOLIN));
			ParserRepositories.Add(new Subshop2000SQL(ParserType.SUBSHOP2000));
			ParserRepositories.Add(new SubwayposSQL(ParserType.SUBWAYPOS));
			ParserRepositories.Add(new NCRSilverSQL(ParserType.NCRSILVER));
			ParserRepositories.Add(new MNCentralSQL(ParserType.MNCENTRAL));
			ParserRepositories.Add(new MNPinnacleSQL(ParserType.MNPINNACLE));
			ParserRepositories.Add(new MaitreDSQL(ParserType.MAITRED));
			ParserRepositories.Add(new DATAEXCHANGEAPISQL(ParserType.DATAEXCHANGEAPI));
			ParserRepositories.Add(new BrinkSQL(ParserType.BRINK));
			ParserRepositories.Add(new Micros3700SQL(ParserType.MICROS3700));
			ParserRepositories.Add(new ToastSQL(ParserType.TOAST));
			ParserRepositories.Add(new MicrosSimphonySQL(ParserType.MICROSSIMPHONY));
			ParserRepositories.Add(new XpientSQL(ParserType.XPIENT));
			ParserRepositories.Add(new RevelSQL(ParserType.REVEL));
			ParserRepositories.Add(new VerifoneSQL(ParserType.VERIFONE));
			ParserRepositories.Add(new RadiantDTTDTTSQL(ParserType.RADIANTDTT));
			ParserRepositories.Add(new ToshibaSQL(ParserType.TOSHIBA));
			ParserRepositories.Add(new SpeedlineSQL(ParserType.SPEEDLINE));
		}

		#endregion
	}
}
