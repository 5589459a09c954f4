/*
 * Writes the whole repository, not a single collection, as indented JSON to a text file in the
 * Dumps folder under the application base directory. Failures are logged as a warning with the
 * parser type and process ID and are not rethrown.
 */
using PrisaZa.BriteFen.Objects.Logging.Abstraction;
using PrisaZa.BriteFen.Objects.Parsers;
using Newtonsoft.Json;
using System;
using System.IO;

namespace PrisaZa.BriteFen.Objects.RepositoryDumps
{
    public class FullRepoDump : RepoDump
    {
        private readonly ILogging logger = Logging.MainLogger.GetLogger;
        public override void CreateDump(Repository repository, ParserType parserType,long processID)
        {
            try { 
                // Two dumps for the same parser type and process in the same second get the same
                // name, so the later one replaces the earlier.
                string dumpFileName = parserType.ToString() + "_" + processID.ToString() + "_" + DateTime.Now.ToString("yyyyMMdd_HHmmss") + "_FullRepoDump.txt";
                using (StreamWriter writer = new StreamWriter(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, FILES_DIRECTORY, dumpFileName)))
                {
                    // Serializes the Repository object itself, so the file holds whatever members
                    // Json.NET reads from it.
                    string jsonDump = JsonConvert.SerializeObject(repository, Formatting.Indented);
                    writer.Write(jsonDump);
                }
            }
            catch(Exception ex)
            {
                logger.Warning($"{nameof(FullRepoDump)} not created for {parserType.ToString()}:{processID.ToString()}. Exception: {ex.Message}");
            }
        }

    }
}
