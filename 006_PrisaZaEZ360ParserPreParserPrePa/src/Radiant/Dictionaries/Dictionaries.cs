/*
 * Holds three string-to-integer maps: beginning markers, ending markers and unwanted gap markers.
 * They are created empty here and filled by DictionariesOperations with sequential indexes.
 */
using System.Collections.Generic;

namespace PrisaZa.EZ360Parser.PreParser.PreParsers.Radiant.Dictionaries
{
    public class Dictionaries
    {
        public Dictionary<string, int> dictionaryForBeginnings;
        public Dictionary<string, int> dictionaryForEndings;
        public Dictionary<string, int> unwantedDataGaps;

        public Dictionaries()
        {
            dictionaryForBeginnings = new Dictionary<string, int>();
            dictionaryForEndings = new Dictionary<string, int>();
            unwantedDataGaps = new Dictionary<string, int>();
        }
    }
}
