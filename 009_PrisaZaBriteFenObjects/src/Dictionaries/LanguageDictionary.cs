namespace PrisaZa.BriteFen.Objects.Dictionaries
{
    using global::PrisaZa.EZ360Parser.Objects.Dictionaries;
    using System.Collections.Generic;

    /// <summary>
    /// The words of one language: each tag with its translation.
    /// </summary>
    public class LanguageDictionary : ILanguageDictionary
    {
        private readonly Dictionary<string, string> _words = new Dictionary<string, string>();

        /// <summary>
        /// The words are copied, because the factory clears its list right afterwards. Where a tag
        /// comes twice, the first translation is kept.
        /// </summary>
        public LanguageDictionary(string code, List<BasicDictionary> words)
        {
            LanguageCode = code;
            foreach (var word in words)
            {
                if (word.Tag != null && !_words.ContainsKey(word.Tag))
                    _words.Add(word.Tag, word.Translation);
            }
        }

        public string LanguageCode { get; }

        /// <summary>
        /// The data holds no currency per language.
        /// </summary>
        public string CurrencyCode => null;

        /// <summary>
        /// The translation of the tag, or the tag itself when the dictionary has none.
        /// </summary>
        public string GetWord(string word)
        {
            return word != null && _words.TryGetValue(word, out var translation) ? translation : word;
        }
    }
}
