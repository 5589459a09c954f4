/*
 * Serializes repository.Discounts to indented JSON with Json.NET and writes it to a text file in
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
    public class DiscountRepoDump : RepoDump
    {
        private readonly ILogging logger = Logging.MainLogger.GetLogger;
        public override void CreateDump(Repository repository, ParserType parserType, long processID)
        {
            try
            {
                // The name joins parser type, process ID, local time to the second and a suffix,
                // e.g. process 42 gives <parserType>_42_<yyyyMMdd_HHmmss>_DiscountRepoDump.txt.
                string dumpFileName = parserType.ToString() + "_" + processID.ToString() + "_" + DateTime.Now.ToString("yyyyMMdd_HHmmss") + "_DiscountRepoDump.txt";
                using (StreamWriter writer = new StreamWriter(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, FILES_DIRECTORY, dumpFileName)))
                {
                    string jsonDump = JsonConvert.SerializeObject(repository.Discounts, Formatting.Indented);
                    writer.Write(jsonDump);
                }
            }
            catch (Exception ex)
            {
                logger.Warning($"{nameof(DiscountRepoDump)} not created for {parserType.ToString()}:{processID.ToString()}. Exception: {ex.Message}");
            }
        }
    }
}
