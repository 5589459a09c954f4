namespace PrisaZa.BriteFen.Objects.Dictionaries
{
    using global::PrisaZa.EZ360Parser.Objects.Dictionaries;
    using System;
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// Language dictionary
    /// </summary>
    public class LanguageDictionaryStorageFactory
    {
        /// <summary>
        /// Languages located at a storage point.
        /// </summary>
        public ConcurrentSortedList<long, Language> languages;

        /// <summary>
        /// Tags located at a storage point.
        /// </summary>
        public ConcurrentSortedList<long, TagContent> reportTags;

        /// <summary>
        /// Tags translation located at a storage point.
        /// </summary>
        public ConcurrentSortedList<long, TagTranslation> reportTagTranslation;

        /// <summary>
        /// Tags located at a storage point.
        /// </summary>
        public ConcurrentSortedList<long, TagContent> saleTags;

        /// <summary>
        /// Tags translation located at a storage point.
        /// </summary>
        public ConcurrentSortedList<long, TagTranslation> saleTagTranslation;

        /// <summary>
        /// The current list to join dictionaries.
        /// </summary>
        protected List<BasicDictionary> basicDictionaryList;

        /// <summary>
        /// Dictionaries located at a storage point.
        /// </summary>
        protected ConcurrentSortedList<string, LanguageDictionary> dictionaries;

        /// <summary>
        /// Initializes a new instance of the <see cref="LanguageDictionaryStorageFactory"/> class.
        /// </summary>
        /// <param name="languageDictionaries">
        /// The dictionaries to fill, kept by reference.
        /// </param>
        public LanguageDictionaryStorageFactory(ConcurrentSortedList<string, LanguageDictionary> languageDictionaries)
        {
            // The tag and translation lists start empty and are filled by the caller; only the
            // dictionary store is shared with the caller by reference.
            this.languages = new ConcurrentSortedList<long, Language>();
            this.reportTags = new ConcurrentSortedList<long, TagContent>();
            this.reportTagTranslation = new ConcurrentSortedList<long, TagTranslation>();
            this.saleTags = new ConcurrentSortedList<long, TagContent>();
            this.saleTagTranslation = new ConcurrentSortedList<long, TagTranslation>();
            this.dictionaries = languageDictionaries;
        }

        /// <summary>
        /// Clears all.
        /// </summary>
        public void ClearAll()
        {
            this.languages.Clear();
            this.reportTags.Clear();
            this.reportTagTranslation.Clear();
            this.saleTags.Clear();
            this.saleTagTranslation.Clear();
            // This also empties the caller's dictionary store, because the constructor keeps it by
            // reference rather than copying it.
            this.dictionaries.Clear();
        }

        /// <summary>
        /// Sets the dictionaries.
        /// </summary>
        public void SetDictionaries()
        {
            // Each language builds its word list into the shared basicDictionaryList field, so
            // languages must be processed one after another, never in parallel.
            foreach (var element in this.languages)
            {
                // Codes are upper-cased so that dictionary keys and the "EN-US" check below do not
                // depend on the casing stored in the data.
                var code = element.Value.Code.ToUpperInvariant();
                try
                {
                    // If building the translated list throws, the untranslated tag names and
                    // DisplayAs values are used instead, so the language still gets a dictionary.
                    this.SetDictionaryList(element.Key, code);
                }
                catch (Exception)
                {
                    // We're at a plant that has not data in the base.
                    this.SetDefaultDictionaryList();
                }

                // If for some reason the dictionary does not have words, do not create it.
                if (this.basicDictionaryList.Count > 0)
                {
                    // The match is ordinal and case-sensitive, so it only works because the code
                    // was upper-cased above.
                    if (string.Equals(code, "EN-US"))
                    {
                        // ENGLISH-GB language. This language has not database and we're going to add it coping EN language.
                        this.CreateLanguageDictionary("EN-GB", this.basicDictionaryList);
                    }

                    // Create the dictionary.
                    this.CreateLanguageDictionary(code, this.basicDictionaryList);

                    // Clean the list.
                    this.basicDictionaryList.Clear();
                }
            }
        }

        /// <summary>
        /// Creates the language dictionary.
        /// </summary>
        /// <param name="code">The code.</param>
        /// <param name="BasicDictionaryList">The basic dictionary list.</param>
        protected void CreateLanguageDictionary(string code, List<BasicDictionary> BasicDictionaryList)
        {
            // The first dictionary stored for a code wins; later calls with the same code are
            // ignored. This is why "EN-GB" keeps the EN-US words even if a language with the code
            // EN-GB comes later.
            if ((this.dictionaries != null) && (!this.dictionaries.ContainsKey(code)))
            {
                // The same list instance is passed to every dictionary created in one pass, and
                // SetDictionaries clears that list right afterwards. Any dictionary that kept the
                // reference instead of copying it would end up empty.
                var dictionary = new LanguageDictionary(code, BasicDictionaryList);
                if (dictionary != null)
                {
                    this.dictionaries.Add(code, dictionary);
                }
            }
        }

        /// <summary>
        /// Joins the dictionaries.
        /// </summary>
        /// <param name="saleFormatterList">The sale formatter list.</param>
        /// <param name="reportFormatterList">The report formatter list.</param>
        protected void JoinDictionaries(List<BasicDictionary> saleFormatterList, List<BasicDictionary> reportFormatterList)
        {
            // Union removes duplicates by reference, because BasicDictionary does not override
            // Equals. Entries with the same Tag from the sale and report lists are therefore both
            // kept, sale entries first.
            this.basicDictionaryList = saleFormatterList.Union(reportFormatterList).ToList();
        }

        /// <summary>
        /// Sets the dictionary list.
        /// </summary>
        /// <param name="id">The id.</param>
        /// <param name="code">The code.</param>
        protected void SetDictionaryList(long id, string code)
        {
            // Sale entries are built first so that they come first in the joined list.
            var saleFormatterList = this.SetSaleDictionaryList(id);
            var reportFormatterList = this.SetReportDictionaryList(id);

            this.JoinDictionaries(saleFormatterList, reportFormatterList);
        }

        /// <summary>
        /// Sets the default dictionary list.
        /// </summary>
        protected void SetDefaultDictionaryList()
        {
            // We're at a plant that has not data in the base.
            var saleFormatterList = this.saleTags.Select(tag => new BasicDictionary { Tag = tag.Value.Name, Translation = tag.Value.DisplayAs }).ToList();
            // This fallback ignores the language, so every language that takes it gets the same
            // words.
            var reportFormatterList = this.reportTags.Select(tag => new BasicDictionary { Tag = tag.Value.Name, Translation = tag.Value.DisplayAs }).ToList();

            // Join dictionaries.
            this.basicDictionaryList = saleFormatterList.Union(reportFormatterList).ToList();
        }

        /// <summary>
        /// Sets the report dictionary list.
        /// </summary>
        /// <param name="id">The identifier.</param>
        /// <returns></returns>
        protected List<BasicDictionary> SetReportDictionaryList(long id)
        {
            // This builds every pair of tag and translation and then keeps the matching ones, so
            // the cost grows as tags × translations. For example, 500 tags and 2,000 translations
            // give 1,000,000 pairs for each language. A tag with no translation for this language
            // is left out.
            return this.reportTags.SelectMany(
             (tag) => this.reportTagTranslation, // selector
             (tag, tagTranslation) => new { tag, tagTranslation })
             .Where(a => a.tagTranslation.Value.LanguageID == id)
             .Where(a => a.tag.Key == a.tagTranslation.Value.ElementID)
             .Select(a => new BasicDictionary { Tag = a.tag.Value.Name, Translation = a.tagTranslation.Value.DisplayAs })
             .ToList();
        }

        /// <summary>
        /// Sets the sale dictionary list.
        /// </summary>
        /// <param name="id">The identifier.</param>
        /// <returns></returns>
        protected List<BasicDictionary> SetSaleDictionaryList(long id)
        {
            // This is the same pairing as for the report tags, but over the sale lists; a sale tag
            // with no translation for this language is left out.
            return this.saleTags.SelectMany(
              (tag) => this.saleTagTranslation, // selector
              (tag, tagTranslation) => new { tag, tagTranslation })
              .Where(a => a.tagTranslation.Value.LanguageID == id)
              .Where(a => a.tag.Key == a.tagTranslation.Value.ElementID)
              .Select(a => new BasicDictionary { Tag = a.tag.Value.Name, Translation = a.tagTranslation.Value.DisplayAs })
              .ToList();
        }
    }
}
