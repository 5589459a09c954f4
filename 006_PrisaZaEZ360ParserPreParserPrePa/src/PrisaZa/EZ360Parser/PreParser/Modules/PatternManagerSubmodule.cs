using PrisaZa.BriteFen.Configurations;
using PrisaZa.BriteFen.Objects.Logging.Abstraction;
using PrisaZa.BriteFen.Objects.Parsers;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace PrisaZa.EZ360Parser.PreParser.Modules
{
    /// <summary>
    /// This module is used for selecting the type of parser that will be used to parse raw data.
    /// </summary>
    internal class PatternManagerSubmodule
    {
        private const string ModuleName = "PATTERN MANAGER";
        private List<PatternEntity> _patternsCollection;
        private readonly ILogging _logger;

        public PatternManagerSubmodule()
        {
            _logger = new ModuleLogger(ModuleName);
            _patternsCollection = new List<PatternEntity>();

            InitializeCollection();
        }

        /// <summary>
        /// This method check message body if it follows specific pattern and determines 
        /// which parser will recognize the pattern.
        /// </summary>
        /// <param name="messageBody">Message body that will be checked.</param>
        /// <returns>Parser type that will be responsible for parsing that type of message body.</returns>
        public ParserType GetParserTypeFromBody(string messageBody)
        {
            // Patterns are tried in configured order and the first match wins, so a broader
            // pattern listed earlier shadows any later, narrower one.
            foreach (var pattern in _patternsCollection)
            {
                // A new Regex is built for every pattern on every call; an invalid pattern string
                // throws here rather than when the configuration loads.
                Regex regex = new Regex(pattern.Pattern);
                if (regex.IsMatch(messageBody))
                {
                    return pattern.ParserType;
                }
            }
            // General is the fallback when no pattern matches, including when the collection is
            // empty because loading failed.
            return ParserType.UNKNOWN;
        }

        /// <summary>
        /// This method check message body if it follows specific pattern and determines 
        /// which parser will recognize the pattern.
        /// </summary>
        /// <param name="messageBody">Message body that will be checked.</param>
        /// <returns>Parser type that will be responsible for parsing that type of message body.</returns>
        public ParserType GetParserTypeFromBody(string messageBody, MessageBodyType dataType)
        {
            // Only patterns whose DataType equals dataType are tried; the first match in
            // configured order wins, otherwise General is returned.
            foreach (var pattern in _patternsCollection.Where(p => p.DataType == dataType))
            {
                Regex regex = new Regex(pattern.Pattern);
                if (regex.IsMatch(messageBody))
                {
                    return pattern.ParserType;
                }
            }
            return ParserType.UNKNOWN;
        }

        /// <summary>
        /// This method checks if message body matches any pattern of the given parser type.
        /// </summary>
        /// <param name="messageBody">Message body that will be checked.</param>
        /// <param name="parserType">Parser type whose patterns are checked.</param>
        /// <returns>True if the message body matches a pattern of the parser type.</returns>
        public bool IsParserSpecificData(string messageBody, ParserType parserType)
        {
            // Answers whether any pattern of this parser type matches; an empty collection or a
            // type with no patterns gives false.
            foreach (var pattern in _patternsCollection.Where(p => p.ParserType == parserType))
            {
                Regex regex = new Regex(pattern.Pattern);
                if (regex.IsMatch(messageBody))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Helper method for initializing message's patterns collection.
        /// </summary>
        private void InitializeCollection()
        {
            try
            {
                // The list comes from configuration, so its order sets matching priority.
                _patternsCollection = ConfigManager.Load<List<PatternEntity>>(ConfigFile.PREPARSER_RECOGNITION_PATTERNS);
            }
            catch (Exception ex)
            {
                _logger.Error("Error initializing autorecognition repository collection.", ex);
                // On failure the collection stays empty instead of null, so every lookup still
                // runs and returns General or false.
                _patternsCollection = new List<PatternEntity>();
            }
        }
    }
}
