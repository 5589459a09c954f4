/*
 * Finds where a block of raw message text starts and ends by searching each body for registered
 * marker strings. The constructor fills one Dictionaries instance with fixed beginning, ending and
 * gap markers, numbered in insertion order. The three Boolean checks then test message bodies
 * against those sets. Matching is plain substring search, tried on both the raw body and its
 * upper-cased copy.
 */
using System.Linq;

namespace PrisaZa.EZ360Parser.PreParser.PreParsers.Radiant.Dictionaries.ExternalMethods
{
    public class DictionariesOperations
    {
        #region Dictionaries

        private Dictionaries dictionaries { get; set; }
        #endregion

        #region Constructors
        public DictionariesOperations()
        {
            dictionaries = new Dictionaries();
            // Markers must be registered before any check runs; with empty maps every check
            // returns false.
            AddConditions();
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Each new marker is numbered one past the value of the last enumerated entry. With
        /// entries numbered 0 and 1, the last value 1 gives the new marker index 2. Dictionary.Add
        /// throws if the same marker is registered twice.
        /// </summary>
        public void AddConditionsForBeginnings(string condition)
        {
            var count = 0;

            // An empty map always starts numbering at 0.
            if (dictionaries.dictionaryForBeginnings.Count().Equals(default(int)))
            {
                dictionaries.dictionaryForBeginnings.Add(condition, count);
                return;
            }

            var value = dictionaries.dictionaryForBeginnings.LastOrDefault();


            var index = value.Value + 1;

            if (!index.Equals(default(int)))
            {
                dictionaries.dictionaryForBeginnings.Add(condition, index);
            }

        }

        /// <summary>
        /// Uses the same numbering as for beginnings, kept in the endings map.
        /// </summary>
        public void AddConditionsForEndings(string condition)
        {
            var count = 0;

            if (dictionaries.dictionaryForEndings.Count().Equals(default(int)))
            {
                dictionaries.dictionaryForEndings.Add(condition, count);
                return;
            }

            var value = dictionaries.dictionaryForEndings.LastOrDefault();


            var index = value.Value + 1;

            if (!index.Equals(default(int)))
            {
                dictionaries.dictionaryForEndings.Add(condition, index);
            }

        }

        /// <summary>
        /// Uses the same numbering as for beginnings, kept in the gap map.
        /// </summary>
        public void AddConditionsForUnwantedDataGaps(string condition)
        {
            var count = 0;

            if (dictionaries.unwantedDataGaps.Count().Equals(default(int)))
            {
                dictionaries.unwantedDataGaps.Add(condition, count);
                return;
            }

            var value = dictionaries.unwantedDataGaps.LastOrDefault();


            var index = value.Value + 1;

            if (!index.Equals(default(int)))
            {
                dictionaries.unwantedDataGaps.Add(condition, index);
            }

        }

        /// <summary>
        /// Decides whether a body opens a new data set. The closing thank-you phrase or any dollar
        /// sign rules a body out before beginning markers are tried. So a body holding both a
        /// marker and an amount returns false.
        /// </summary>
        public bool BeginningOfTheDataSet(string messageBody, int count, bool isBeginning)
        {

            #region To Fix Refunded Data

            if (messageBody.ToUpperInvariant().Contains("THANK YOU COME BACK AGAIN"))
            {
                return false;
            }

            if (messageBody.Contains("$"))
            {
                return false;
            }

            // The upper-cased body matches keys written in capitals, such as the welcome phrase,
            // in any letter case. Keys holding lowercase letters can never match it.
            if (dictionaries.dictionaryForBeginnings.Where(x => messageBody.ToUpperInvariant().Contains(x.Key)).Any())
            {
                return true;
            }

            // Raw-case comparison catches the marker keys that contain lowercase letters.
            if (dictionaries.dictionaryForBeginnings.Where(x => messageBody.Contains(x.Key)).Any())
            {
                return true;
            }

            #endregion



            return false;
        }

        /// <summary>
        /// A body ends the current set when it holds any ending marker or any beginning marker, so
        /// the start of the next set also closes the previous one.
        /// </summary>
        public bool EndOfTheDataSet(string messageBody, int count)
        {
            if (dictionaries.dictionaryForEndings.Where(x => messageBody.Contains(x.Key)).Any())
            {
                return true;
            }

            if (dictionaries.dictionaryForEndings.Where(x => messageBody.ToUpperInvariant().Contains(x.Key)).Any())
            {
                return true;
            }

            // One marker sequence is registered as both a beginning and an ending, so it satisfies
            // this method through either map.
            if (dictionaries.dictionaryForBeginnings.Where(x => messageBody.Contains(x.Key)).Any())
            {
                return true;
            }

            if (dictionaries.dictionaryForBeginnings.Where(x => messageBody.ToUpperInvariant().Contains(x.Key)).Any())
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Null or empty bodies are rejected first. Otherwise a body is kept only when it holds a
        /// beginning marker, using the same raw and upper-cased tests. Unlike
        /// BeginningOfTheDataSet, a dollar sign or the thank-you phrase does not exclude it.
        /// </summary>
        public bool DataToAdd(string messageBody)
        {
            if (string.IsNullOrEmpty(messageBody))
            {
                return false;
            }

            if (dictionaries.dictionaryForBeginnings.Where(x => messageBody.Contains(x.Key)).Any())
            {
                return true;
            }

            if (dictionaries.dictionaryForBeginnings.Where(x => messageBody.ToUpperInvariant().Contains(x.Key)).Any())
            {
                return true;
            }

            return false;

        }

        #endregion

        #region Private Methods
        /// <summary>
        /// This is the fixed marker set loaded by the constructor: three beginnings numbered 0 to
        /// 2, four endings numbered 0 to 3 and one gap marker numbered 0.
        /// </summary>
        private void AddConditions()
        {
            AddConditionsForBeginnings("\0\u001bd\0\u001ba0");
            AddConditionsForBeginnings("WELCOME TO ELROTIA");

            AddConditionsForBeginnings("\u001bd\x01\u001bd\0\u001bd\0\u001ba0");

            AddConditionsForEndings("dV0");
            AddConditionsForEndings("\x1dV0");
            AddConditionsForEndings("\u001bd\x01\u001bd\0\u001bd\0\u001ba0");
            AddConditionsForEndings("THANK YOU COME BACK AGAIN");

            AddConditionsForUnwantedDataGaps("\u001bd\x01\u001ba0");

        }
        #endregion
    }
}
