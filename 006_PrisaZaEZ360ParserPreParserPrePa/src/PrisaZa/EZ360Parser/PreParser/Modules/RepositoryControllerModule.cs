/*
 * Opens the objects and communication database connections and reads the repository from the
 * objects database. If opening or reading throws, it tries again after a 30 second pause, for up
 * to five attempts. A repository with no locations or no controllers ends the load at once with
 * false. LoadRepository disposes connections left from an earlier attempt or load before it
 * creates new ones, so it holds one pair at a time. On success it raises the repository-loaded
 * event through the shared event module. The getters then hand out the same connection and
 * repository instances to other modules until CleanUp disposes the connections and drops the
 * repository.
 */
using PrisaZa.BriteFen.Database;
using PrisaZa.BriteFen.Objects;
using PrisaZa.BriteFen.Objects.Configurations;
using PrisaZa.BriteFen.Objects.Logging.Abstraction;
using PrisaZa.BriteFen.Objects.Parsers;

using System;
using System.Linq;
using System.Threading;

namespace PrisaZa.EZ360Parser.PreParser.Modules
{
    /// <summary>
    /// This module is used for creating local repository. In this repository there are all 
    /// information that are necessary for sorting raw messages, setting locatinID and cameraID
    /// and setting DateTime for parsed messages.
    /// </summary>
    internal class RepositoryControllerModule
    {
        private const string ModuleName = "REPOSITORY";
        /// <summary>
        /// This counts attempts that throw. An empty repository does not use further attempts; it
        /// returns false on the spot.
        /// </summary>
        private const int MaxLoadAttempts = 5;
        /// <summary>
        /// This is in milliseconds for Thread.Sleep, so 30 seconds. Five failing attempts block the
        /// caller for about 150 seconds in total, because the last failure sleeps too.
        /// </summary>
        private const int LoadDelay = 30000;
        private ILogging _logger;

        private DBObjects _dbObjects;
        private DBCommunication _dbCommunication;
        private Repository _repository;
        private EventModule _eventModule;

        public RepositoryControllerModule()
        {
            _logger = new ModuleLogger(ModuleName);

            _eventModule = EventModule.GetInstance();
        }

        /// <summary>
        /// Check if repository is loaded. 
        /// </summary>
        public Boolean RepositoryIsLoaded
        {
            // An empty repository that made LoadRepository return false still counts as loaded
            // here, because all three fields stay set after that return.
            get { return _repository != null && _dbCommunication != null && _dbObjects != null; }
        }

        /// <summary>
        /// Method fill repository by data from database.
        /// </summary>
        /// <param name="config">PreParser configuration</param>
        public Boolean LoadRepository(PreParserConfiguration config)
        {
            _logger.Information("Loading repository.");
            bool loaded;

            int count = 0;
            while (count < MaxLoadAttempts)
            {
                count++;
                loaded = false;
                _logger.Information($"Loading repository, loop={count}.");

                // Connections from the previous attempt or an earlier load are disposed before
                // reopening, so a retry does not keep the pair it replaces open.
                if (_dbObjects != null)
                {
                    _dbObjects.Dispose();
                    _dbObjects = null;
                }
                if (_dbCommunication != null)
                {
                    _dbCommunication.Dispose();
                    _dbCommunication = null;
                }

                try
                {
                    _dbObjects = new DBObjects(DBID.OBJECTS, config.ProcessID, config.ObjectsConnectionString,
                                            config.DelayAfterDatabaseError, config.DatabaseTimeout, config.DatabaseTimeoutInterval,
                                            ParserType.UNKNOWN);
                    _dbCommunication = new DBCommunication(DBID.COMMUNICATION, config.ProcessID, config.CommunicationConnectionString,
                                            config.DelayAfterDatabaseError, config.DatabaseTimeout, config.DatabaseTimeoutInterval,
                                            ParserType.UNKNOWN);
                    // This is reached only when both constructors succeed. If the second one
                    // throws, the first stays assigned and is disposed at the start of the next
                    // attempt.
                    loaded = true;
                }
                catch (Exception)
                {
                    _logger.Warning("Can't create access to database.");
                    Thread.Sleep(LoadDelay);
                }

                if (loaded)
                {
                    try
                    {
                        _repository = _dbObjects.GetRepositoryForController();

                        // An empty location list or controller list is final. It returns false
                        // without sleeping or retrying, unlike the exception paths.
                        if (_repository.Locations.Count == 0 || !_repository.Controllers.Any())
                        {
                            _logger.Error("Cannot find any available location or controller");

                            return false;
                        }

                        _logger.Information("Load repository successful.");
                        // Subscribers receive the loaded repository through this event before the
                        // caller sees true.
                        _eventModule.OnRepositoryLoaded(_repository);
                        return true;
                    }
                    catch (Exception)
                    {
                        _logger.Warning("Can't read repository from database.");
                        Thread.Sleep(LoadDelay);
                    }
                }
            }

            _logger.Information("Load repository failed.");
            return false;
        }

        /// <summary>
        /// Get ObjectsDatabase object.
        /// </summary>
        public DBObjects GetDBObjects
        {
            get { return _dbObjects; }
        }

        /// <summary>
        /// Get CommunicationDatabase object.
        /// </summary>
        public DBCommunication GetDBCommunication
        {
            get { return _dbCommunication; }
        }

        /// <summary>
        /// Get Repository object.
        /// </summary>
        public Repository GetRepository
        {
            get { return _repository; }
        }

        /// <summary>
        /// Cleanup.
        /// </summary>
        public void CleanUp()
        {
            // This is the same disposal as in the retry loop. Afterwards all three getters return
            // null and RepositoryIsLoaded is false.
            if (_dbObjects != null)
            {
                _dbObjects.Dispose();
                _dbObjects = null;
            }
            if (_dbCommunication != null)
            {
                _dbCommunication.Dispose();
                _dbCommunication = null;
            }
            _repository = null;
        }
    }
}
