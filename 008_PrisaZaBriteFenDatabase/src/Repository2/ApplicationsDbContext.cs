using PrisaZa.BriteFen.Objects.Dictionaries;
using PrisaZa.BriteFen.Objects.Parsers;

namespace PrisaZa.BriteFen.Database.Repository2
{
    /// <summary>
    /// Context for the Applications database, which holds the languages and the tag translations
    /// the language dictionaries are built from.
    /// </summary>
    public class ApplicationsDbContext : DbContext
    {
        public ApplicationsDbContext(long processID, string connectionString, int commandTimeout, int commandTimeoutInterval, ParserType parserType, int databaseConnectionTries, int delayAfterDatabaseError) :
            base(processID, connectionString, commandTimeout, commandTimeoutInterval, parserType, "Applications", databaseConnectionTries, delayAfterDatabaseError)
        {
        }

        /// <summary>
        /// Replaces the languages and both tag translation lists of the dictionary factory, as
        /// DBApplications.UpdateRepository does. SetDictionaries must run afterwards.
        /// </summary>
        public void UpdateRepository(Objects.Repository repository)
        {
            LogInformation($"Repository is being updated.");

            var factory = repository.DictionaryStorage.LanguageDictionaryStorageFactory;

            factory.languages = Read<Language>(SQL2.DICTIONARIES.SELECT_LANGUAGES)
                .AsConcurrentSortedList();

            LogInformation($"Languages: {factory.languages.Count}");

            factory.reportTagTranslation = ReadTranslations(SQL2.DICTIONARIES.SELECT_REPORT_TRANSLATION);

            LogInformation($"Report tags translations: {factory.reportTagTranslation.Count}");

            factory.saleTagTranslation = ReadTranslations(SQL2.DICTIONARIES.SELECT_SALE_TRANSLATION);

            LogInformation($"Sale tags translations: {factory.saleTagTranslation.Count}");

            LogInformation($"Repository has been updated.");
        }

        /// <summary>
        /// Translation rows have no ID of their own; the key is built as in FACTORY, ElementID * 10
        /// + LanguageID.
        /// </summary>
        private Objects.ConcurrentSortedList<long, TagTranslation> ReadTranslations(string sqlCommand)
        {
            var translations = Read<TagTranslation>(sqlCommand);

            foreach (var translation in translations)
                translation.ID = translation.ElementID * 10 + translation.LanguageID;

            return translations.AsConcurrentSortedList();
        }
    }
}
