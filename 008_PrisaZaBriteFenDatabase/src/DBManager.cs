/*
 * Builds one data-access object per database from a single parser configuration and routes the
 * application's calls to the right one. The constructor gives each accessor the same process ID,
 * error delay, timeout settings and parser type, but its own connection string. Repository
 * refreshes fan out across several databases and finish by rebuilding the language dictionaries.
 * Generic object lookups choose a database from the requested type and pass the keys on to it.
 * Disposing the manager disposes every accessor it holds.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using PrisaZa.BriteFen.Objects;
using PrisaZa.BriteFen.Objects.Communication;
using PrisaZa.BriteFen.Objects.Configurations;
using PrisaZa.BriteFen.Objects.Discounts;
using PrisaZa.BriteFen.Objects.Locations;
using PrisaZa.BriteFen.Objects.Parsers;
using PrisaZa.BriteFen.Objects.Payments;
using PrisaZa.BriteFen.Objects.Products;
using PrisaZa.BriteFen.Objects.Taxes;
using System;
using System.Collections;
using System.Linq;


namespace PrisaZa.BriteFen.Database
{
	public class DBManager : IDisposable
	{
        /// <summary>
        /// Creates the eight accessors in a fixed order. Sales is the only one that also gets the
        /// caching flag and the cache connection string.
        /// </summary>
        public DBManager(long processID, ParserConfiguration config, ParserType parserType)
		{
			Archive = new DBArchive(DBID.ARCHIVE,
                                    processID,
									config.DBConnections.ArchiveConnectionString,
									config.DelayAfterDatabaseError,
									config.DatabaseTimeout,
									config.DatabaseTimeoutInterval,
                                    parserType);

			Sales = new DBSales(DBID.SALES,
                                processID,
                                config.DBConnections.SalesConnectionString,
								config.DelayAfterDatabaseError,
								config.DatabaseTimeout,
								config.DatabaseTimeoutInterval,
                                parserType,
                                config.IsDatabaseCachingEnabled,
                                config.DBConnections.CacheConnectionString);

            Labor = new DBLabor(DBID.LABOR,
                                processID,
                                config.DBConnections.LaborConnectionString,
                                config.DelayAfterDatabaseError,
                                config.DatabaseTimeout,
                                config.DatabaseTimeoutInterval,
                                parserType);

            Objects = new DBObjects(DBID.OBJECTS,
                                    processID,
                                    config.DBConnections.ObjectsConnectionString,
                                    config.DelayAfterDatabaseError,
                                    config.DatabaseTimeout,
                                    config.DatabaseTimeoutInterval,
                                    parserType);

            Communication = new DBCommunication(DBID.COMMUNICATION,
                                                processID,
                                                config.DBConnections.CommunicationConnectionString,
	                                            config.DelayAfterDatabaseError,
			                                    config.DatabaseTimeout,
			                                    config.DatabaseTimeoutInterval,
                                                parserType);

		    Reports = new DBReports(DBID.REPORTS,
        		                    processID,
        		                    config.DBConnections.ReportsConnectionString,
        		                    config.DelayAfterDatabaseError,
        		                    config.DatabaseTimeout,
        		                    config.DatabaseTimeoutInterval,
                        		    parserType);

		    Applications = new DBApplications(DBID.APPLICATIONS,
                		                      processID,
        		                              config.DBConnections.ApplicationsConnectionString,
        		                              config.DelayAfterDatabaseError,
        		                              config.DatabaseTimeout,
        		                              config.DatabaseTimeoutInterval,
                        		              parserType);

            Controllers = new DBControllers(DBID.CONTROLLERS,
										    processID,	
										    config.DBConnections.ControllersConnectionString,
										    config.DelayAfterDatabaseError,
										    config.DatabaseTimeout,
										    config.DatabaseTimeoutInterval,
										    parserType);
		}

		/// <summary>
		/// Only the disposing path does any work. A call with false releases nothing, because the
		/// manager holds no unmanaged resources of its own. Each accessor is checked for null
		/// before it is disposed. Applications is disposed before Communication, which is not the
		/// order they were built in.
		/// </summary>
		protected virtual void Dispose(bool disposing)
		{
			if (disposing)
			{
                if (Archive != null)
                {
                    Archive.Dispose();
                }

                if (Sales != null)
                {
                    Sales.Dispose();
                }

                if (Labor != null)
                {
                    Labor.Dispose();
                }

                if (Objects != null)
                {
                    Objects.Dispose();
                }

                if (Applications != null)
                {
                    Applications.Dispose();
                }

                if (Communication != null)
                {
                    Communication.Dispose();
                }

                if (Reports != null)
                {
                    Reports.Dispose();
                }

                if (Controllers != null)
                {
                    Controllers.Dispose();
                }
            }
        }

        public void Dispose()
        {
            Dispose(true);
            // Follows the standard dispose pattern. It stops a finalizer, for example one added in
            // a derived class, from running again after cleanup has already happened.
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// These get-only properties are assigned once in the constructor and never replaced.
        /// </summary>
        public DBArchive Archive { get; }
        
        public DBSales Sales { get; }

        public DBLabor Labor { get; }

        public DBObjects Objects { get; }

        public DBControllers Controllers { get; }

		public DBCommunication Communication { get; }

        public DBReports Reports { get; }

        public DBApplications Applications { get; }

        /// <summary>
        /// Returns the Communication database's own connection check, so it says nothing about the
        /// other databases.
        /// </summary>
        public bool CheckCommunicationConnection()
        {
			return Communication.CheckConnection();
        }

        /// <summary>
        /// Fills the repository from Objects, Labor, Sales, Reports and Applications, in that
        /// order. Archive, Communication and Controllers take no part. The true flag passed to
        /// Objects is what sets this apart from UpdateRepositoryObjects, which passes false for the
        /// same call.
        /// </summary>
        public void UpdateRepository(Repository repository,
                                     ParserType parserType,
                                     string identificationNumber,
                                     string identificationPrefix)
        {
            Objects.UpdateRepository(repository, parserType, identificationNumber, identificationPrefix, true);
            Labor.UpdateRepository(repository, parserType);
            Sales.UpdateRepository(repository, parserType);
            Reports.UpdateRepository(repository, parserType);
            Applications.UpdateRepository(repository, parserType);
            // Runs last so the dictionaries are built only after every database has loaded its
            // data into the repository.
            repository.DictionaryStorage.LanguageDictionaryStorageFactory.SetDictionaries();
        }

        /// <summary>
        /// Loads only the listed locations, and only through the Objects database. The rest of the
        /// repository is left untouched.
        /// </summary>
        public void UpdateLocationsByIDs(Repository repository, ParserType parserType, string identificationNumber, string identificationPrefix, List<long> missingLocationsIDs)
        {
            Objects.UpdateLocationsByIDs(repository, parserType, identificationNumber, identificationPrefix, missingLocationsIDs);
        }

        /// <summary>
        /// Refreshes just the Objects part of the repository, passing false where the full
        /// UpdateRepository passes true.
        /// </summary>
        public void UpdateRepositoryObjects(Repository repository,
                                            ParserType parserType,
                                            string identificationNumber,
                                            string identificationPrefix)
        {
            Objects.UpdateRepository(repository, parserType, identificationNumber, identificationPrefix, false);
        }

        /// <summary>
        /// Reads service version details for one location from the Controllers database.
        /// </summary>
        public List<ServiceDetails> LoadServicesVersion(long locationID)
        {
            return Controllers.LoadServicesVersion(locationID);
        }

        /// <summary>
        /// Uses DBOption.BY_IDS, so the key is treated as an ID.
        /// </summary>
        public T GetObject<T>(Repository repository,
                              long key) where T : DBObject
        {
            return GetObject<T>(repository, key, DBOption.BY_IDS);
        }

        public T GetObject<T>(Repository repository,
                              long key,
                              DBOption option) where T : DBObject
        {
            // Wraps the single key in a one-element array and reuses the batch lookup. It returns
            // the first value, or the default of T when nothing matched.
            return GetObjects<T>(repository, new[] { key }, option).Values.FirstOrDefault();
        }

		public ConcurrentSortedList<long, T> GetObjects<T>(Repository repository,
				                                           IEnumerable<long> keys) where T : DBObject
        {
            return GetObjects<T>(repository, keys, DBOption.BY_IDS);
        }

		/// <summary>
		/// Chooses the database from T. Discount, Payment, Product and Tax go to Sales, Employee
		/// goes to Labor, and Location and Register go to Objects. Any other type reaches the
		/// Default case, which throws NotSupportedException with the type in the message.
		/// </summary>
		public ConcurrentSortedList<long, T> GetObjects<T>(Repository repository,
				                                           IEnumerable<long> keys,
				                                           DBOption option) where T : DBObject
        {
			object result = null;
			DB db = null;

			new Switch(typeof(T))
                     .Case<Discount>(x => { db = Sales; })
                     .Case<Employee>(x => { db = Labor; })
                     .Case<Location>(x => { db = Objects; })
                     .Case<Payment>(x => { db = Sales; })
                     .Case<Product>(x => { db = Sales; })
                     .Case<Register>(x => { db = Objects; })
                     .Case<Tax>(x => { db = Sales; })
                     .Default(x => { throw new NotSupportedException(string.Format("Unknown type: {0}", x)); });

            // If no database was chosen, result stays null and is passed on to the cast below.
            if (db != null)
            {
                result = db.GetObjects<T>(repository, keys, option);
            }

			// Convert.ChangeType returns the object unchanged when it already is a
			// ConcurrentSortedList<long, T>. When result is null it returns null, because the
			// target is a reference type.
			return (ConcurrentSortedList<long, T>)Convert.ChangeType(result, typeof(ConcurrentSortedList<long, T>));
		}
	}
}
