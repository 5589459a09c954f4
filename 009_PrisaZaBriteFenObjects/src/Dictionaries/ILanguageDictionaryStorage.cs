/*
 * Describes a store of LanguageDictionary objects held in a ConcurrentSortedList keyed by language
 * code, with a default code, a factory, lookup by code and clearing.
 */
using System.Collections.Concurrent;
using PrisaZa.EZ360Parser.Objects.Dictionaries;

namespace PrisaZa.BriteFen.Objects.Dictionaries
{
    public interface ILanguageDictionaryStorage
    {
        string DefaultLanguageCode { get; }
        ConcurrentSortedList<string, LanguageDictionary> Dictionaries { get; }
        LanguageDictionaryStorageFactory LanguageDictionaryStorageFactory { get; }
        
        void ClearAll();
        LanguageDictionary GetLanguageDictionary(string languageCode);
    }
}
