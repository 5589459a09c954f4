namespace PrisaZa.BriteFen.Objects.Dictionaries
{
    /// <summary>
    /// The language dictionaries of a repository, one per upper-case language code. The factory
    /// fills the same collection this storage exposes.
    /// </summary>
    public class LanguageDictionaryStorage : ILanguageDictionaryStorage
    {
        public LanguageDictionaryStorage()
        {
            Dictionaries = new ConcurrentSortedList<string, LanguageDictionary>();
            LanguageDictionaryStorageFactory = new LanguageDictionaryStorageFactory(Dictionaries);
        }

        public string DefaultLanguageCode => "EN-US";

        public ConcurrentSortedList<string, LanguageDictionary> Dictionaries { get; }

        public LanguageDictionaryStorageFactory LanguageDictionaryStorageFactory { get; }

        /// <summary>
        /// Empties the factory's lists and, through it, the dictionaries.
        /// </summary>
        public void ClearAll()
        {
            LanguageDictionaryStorageFactory.ClearAll();
        }

        /// <summary>
        /// The dictionary of the code (any casing), else the default language's, else null.
        /// </summary>
        public LanguageDictionary GetLanguageDictionary(string languageCode)
        {
            if (languageCode != null && Dictionaries.TryGetValue(languageCode.ToUpperInvariant(), out var dictionary))
                return dictionary;
            return Dictionaries.TryGetValue(DefaultLanguageCode, out var fallback) ? fallback : null;
        }
    }
}
