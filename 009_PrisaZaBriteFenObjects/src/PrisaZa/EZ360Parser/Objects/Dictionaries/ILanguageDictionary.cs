namespace PrisaZa.EZ360Parser.Objects.Dictionaries
{
    /// <summary>
    /// Specify object as language dictionary
    /// </summary>
    public interface ILanguageDictionary
    {
        /// <summary>
        /// Get a word from the dictionary
        /// </summary>
        /// <param name="word">Word id</param>
        /// <returns>Word</returns>
        string GetWord(string word);

        /// <summary>
        /// Language code - ISO 639-1
        /// </summary>
        string LanguageCode { get; }

        /// <summary>
        /// Currency code - ISO 4217
        /// </summary>
        string CurrencyCode { get; }
    }
}
