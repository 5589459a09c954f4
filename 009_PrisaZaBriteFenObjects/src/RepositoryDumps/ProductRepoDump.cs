/*
 * Serializes repository.Products to indented JSON with Json.NET and writes it to a text file in
 * the Dumps folder under the application base directory. Any exception is logged as a warning
 * naming the parser type and process ID, and does not reach the caller.
 */
using PrisaZa.BriteFen.Objects.Logging.Abstraction;
using PrisaZa.BriteFen.Objects.Parsers;
using Newtonsoft.Json;
using System;
using System.IO;

namespace PrisaZa.BriteFen.Objects.RepositoryDumps
{
    public class ProductRepoDump : RepoDump
    {
        private readonly ILogging logger = Logging.MainLogger.GetLogger;
        public override void CreateDump(Repository repository, ParserType parserType, long processID)
        {
            try
            {
                // The name joins parser type, process ID, timestamp and a suffix with underscores,
                // e.g. process 7 gives <parserType>_7_<yyyyMMdd_HHmmss>_ProductRepoDump.txt.
                string dumpFileName = parserType.ToString() + "_" + processID.ToString() + "_" + DateTime.Now.ToString("yyyyMMdd_HHmmss") + "_ProductRepoDump.txt";
                using (StreamWriter writer = new StreamWriter(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, FILES_DIRECTORY, dumpFileName)))
                {
                    string jsonDump = JsonConvert.SerializeObject(repository.Products, Formatting.Indented);
                    writer.Write(jsonDump);
                }
            }
            catch (Exception ex)
            {
                logger.Warning($"{nameof(ProductRepoDump)} not created for {parserType.ToString()}:{processID.ToString()}. Exception: {ex.Message}");
            }
        }
    }
}
