/*
 * Serializes repository.Taxes to indented JSON with Json.NET and writes it to a text file in the
 * Dumps folder under the application base directory. Any exception is logged as a warning naming
 * the parser type and process ID, and does not reach the caller.
 */
using PrisaZa.BriteFen.Objects.Logging.Abstraction;
using PrisaZa.BriteFen.Objects.Parsers;
using Newtonsoft.Json;
using System;
using System.IO;

namespace PrisaZa.BriteFen.Objects.RepositoryDumps
{
    public class TaxRepoDump : RepoDump
    {
        private readonly ILogging logger = Logging.MainLogger.GetLogger;
        public override void CreateDump(Repository repository, ParserType parserType, long processID)
        {
            try
            {
                string dumpFileName = parserType.ToString() + "_" + processID.ToString() + "_" + DateTime.Now.ToString("yyyyMMdd_HHmmss") + "_TaxRepoDump.txt";
                using (StreamWriter writer = new StreamWriter(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, FILES_DIRECTORY, dumpFileName)))
                {
                    string jsonDump = JsonConvert.SerializeObject(repository.Taxes, Formatting.Indented);
                    writer.Write(jsonDump);
                }
            }
            catch (Exception ex)
            {
                // Only ex.Message is logged, without the stack trace or inner exception.
                logger.Warning($"{nameof(TaxRepoDump)} not created for {parserType.ToString()}:{processID.ToString()}. Exception: {ex.Message}");
            }
        }
    }
}
