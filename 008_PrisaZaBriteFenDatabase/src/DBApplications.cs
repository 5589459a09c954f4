/*
 * Loads the language dictionary data into a shared Repository. UpdateRepository runs three queries
 * through the inherited ReadList in a fixed sequence: languages, then report content tag
 * translations, then sale receipt tag translations. It assigns each list to a field of the
 * repository's LanguageDictionaryStorageFactory, replacing whatever list was there. After each
 * load it logs the row count tagged with the class name, parser type and process ID.
 */
using System.Data.SqlClient;
using PrisaZa.BriteFen.Database.SQLRepository;
using PrisaZa.BriteFen.Objects;
using PrisaZa.BriteFen.Objects.Dictionaries;
using PrisaZa.BriteFen.Objects.Parsers;


namespace PrisaZa.BriteFen.Database
{
    /// <summary>
    /// Applications's database layer.
    /// </summary>
    public class DBApplications : DB
    {
        private string type;
        public DBApplications(DBID id, long processID, string connectionString, int delayAfterError, int commandTimeout, int commandTimeoutInterval, ParserType parserType) : base(id, processID, connectionString, delayAfterError, commandTimeout, commandTimeoutInterval, parserType)
        {
                // Stored once so each log line names the runtime class, which is the subclass name
                // when a subclass is constructed.
                type = this.GetType().Name;
        }

        public void UpdateRepository(Repository repository, ParserType parserType)
        {
            // All three reads use NOLOCK, so they can see uncommitted rows; languages come back
            // ordered by LanguageID, with that column returned as ID.
            repository.DictionaryStorage.LanguageDictionaryStorageFactory.languages =
            this.ReadList<Language>(FACTORY.Create<Language>,
            @"SELECT
    [LanguageID] AS [ID]
    , [Name]	
    , [DisplayAs]
    , [Code]
    , [CultureCode]
FROM
	[LanguageDictionary].[Languages] WITH(nolock)
ORDER BY 
    [LanguageID]");

            logger.Information($"{type}: Languages: {repository.DictionaryStorage.LanguageDictionaryStorageFactory.languages.Count}", parserType, ProcessID);

            // Report and sale tags share the TagTranslation shape and differ only in their source
            // table.
            repository.DictionaryStorage.LanguageDictionaryStorageFactory.reportTagTranslation =
                this.ReadList<TagTranslation>(FACTORY.Create<TagTranslation>,
                @"SELECT
    [ElementID]
    , [LanguageID]	
    , [Value]
FROM
	[LanguageDictionary].[EZ360Reports_Register_ContentTags] WITH(nolock)
ORDER BY 
    [LanguageID] ASC;");

            logger.Information($"{type}: Report tags translations: {repository.DictionaryStorage.LanguageDictionaryStorageFactory.reportTagTranslation.Count}", parserType, ProcessID);

            repository.DictionaryStorage.LanguageDictionaryStorageFactory.saleTagTranslation =
                this.ReadList<TagTranslation>(FACTORY.Create<TagTranslation>,
                @"SELECT
    [ElementID]
    , [LanguageID]	
    , [Value]
FROM
	[LanguageDictionary].[EZ360Sales_Transaction_ReceiptTags] WITH(nolock)
ORDER BY 
    [LanguageID] ASC;");

            logger.Information($"{type}: Sale tags translations: {repository.DictionaryStorage.LanguageDictionaryStorageFactory.saleTagTranslation.Count}", parserType, ProcessID);
        }

    }
}
