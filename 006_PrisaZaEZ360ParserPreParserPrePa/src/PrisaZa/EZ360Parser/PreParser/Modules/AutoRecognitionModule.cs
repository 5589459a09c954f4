/*
 * Picks the pre-parser for the next raw message in the database. GetParserType reads the first
 * message and uses its DataType directly, unless DataType is COMMON in any letter case, in which
 * case the pattern submodule classifies the body. An unrecognised message gets an error status,
 * and the loop reads the first message again until cancellation is requested. IsMessageSupported
 * uses the same split between COMMON and named types to check a message against one given parser
 * type. Status updates take the process ID from the configuration module, so its configuration
 * must be loaded before GetParserType runs.
 */
using PrisaZa.BriteFen.Configurations;
using PrisaZa.BriteFen.Database;
using PrisaZa.BriteFen.Objects;
using PrisaZa.BriteFen.Objects.Logging.Abstraction;
using PrisaZa.BriteFen.Objects.Messages;
using PrisaZa.BriteFen.Objects.Parsers;
using System;
using System.Threading;
namespace PrisaZa.EZ360Parser.PreParser.Modules
{
    /// <summary>
    /// Component for automatic recognition of captured FKE data types.
    /// </summary>
    internal class AutoRecognitionModule
    {
        private const string ModuleName = "AUTORECOGNITION";
        private const string CommonTypeName = "COMMON";
        /// <summary>
        /// Static but assigned in the constructor, so each new instance replaces the logger that
        /// all instances use.
        /// </summary>
        private static ILogging _logger;
        private readonly RepositoryControllerModule _repositoryControllerModule;
        private readonly ConfigurationModule _configurationModule;
        private readonly PatternManagerSubmodule _patternManagerSubmodule;

        /// <summary>
        /// Construct auto recognition component.
        /// </summary>
        /// <param name="repositoryControllerModule">Repository controller.</param>
        /// <param name="configurationModule">Configuration component.</param>
        public AutoRecognitionModule(
            RepositoryControllerModule repositoryControllerModule,
            ConfigurationModule configurationModule)
        {
            _logger = new ModuleLogger(ModuleName);
            _patternManagerSubmodule = new PatternManagerSubmodule();
            _repositoryControllerModule = repositoryControllerModule;
            _configurationModule = configurationModule;
        }

        /// <summary>
        /// Get parser type from raw data.
        /// </summary>
        /// <returns>Parser type.</returns>
        internal ParserType GetParserType(CancellationToken cancellationToken)
        {
            DBCommunication dbCommunication = _repositoryControllerModule.GetDBCommunication;
            // A do-while, so at least one message is examined even if cancellation was requested
            // before the call.
            do
            {
                // Get mssage data type.
                Message message = dbCommunication.GetFirstMessage();
                // An empty queue, or a message without DataType, ends the search at once with
                // UNKNOWN, and that message's status is left unchanged.
                if (message == null || string.IsNullOrEmpty(message.DataType))
                {
                    _logger.Warning("Auto recognition -> No data in [IN].[_RAWDATA].");
                    return ParserType.UNKNOWN;
                }
                ParserType resultParserType = ParserType.UNKNOWN;
                string dataTypeUpper = message.DataType.ToUpperInvariant();
                // The comparison uses the upper-cased copy, so "Common" and "common" also take the
                // body path.
                if (dataTypeUpper == CommonTypeName)
                {
                    resultParserType = GetParserTypeFromMessageBody(message);
                }
                else
                {
                    // Any value here other than UNKNOWN counts as recognised below.
                    resultParserType = message.DataType.ToEnum<ParserType>();
                }
                // A recognised message is marked PROCESSING before returning: the row stays in the
                // queue for the chosen pre-parser to claim and parse.
                if (resultParserType != ParserType.UNKNOWN)
                {
                    dbCommunication.UpdateMessageStatus(
                        message.ID, 
                        _configurationModule.GetConfiguration.ProcessID, 
                        MessageStatus.PROCESSING);
                    return resultParserType;
                }
                _logger.Warning($"Auto recognition -> Unknown preparser type in [IN].[_RAWDATA], type={message.DataType}, rawdataid={message.ID}.");
                // Marking the message with an error status before looping means the next pass
                // reads the first message again rather than leaving this one in place.
                dbCommunication.UpdateMessageStatus(
                    message.ID,
                    _configurationModule.GetConfiguration.ProcessID,
                    MessageStatus.PREPARSER_ERROR_UNKNOWN_PREPARSER_TYPE);
            } while (!cancellationToken.IsCancellationRequested);
            // Reached only after an unrecognised message, once cancellation has been requested.
            return ParserType.UNKNOWN;
        }

        /// <summary>
        /// Get parser type from message body.
        /// </summary>
        /// <param name="message">Message.</param>
        /// <returns>Parser type.</returns>
        private ParserType GetParserTypeFromMessageBody(Message message)
        {
            _logger.Information($"Getting parser type from message body ({message.ID}).");
            // On this path the body alone decides the type, and UNKNOWN sends the message down the
            // error branch in GetParserType.
            ParserType parserType = _patternManagerSubmodule.GetParserTypeFromBody(message.Body);
            if (parserType == ParserType.UNKNOWN)
            {
                _logger.Information($"Message body matches no body syntax ({message.ID}).");
            }
            return parserType;
        }

        /// <summary>
        /// Is message supported.
        /// </summary>
        /// <param name="message">Message.</param>
        /// <param name="parserType">Parser type.</param>
        /// <returns>[True] is supported.</returns>
        public bool IsMessageSupported(Message message, ParserType parserType)
        {
            string dataTypeUpper = message.DataType.ToUpperInvariant();
            if (dataTypeUpper.Equals(CommonTypeName))
            {
                // For COMMON messages, support depends on whether the body matches the given
                // parser type's patterns.
                return _patternManagerSubmodule.IsParserSpecificData(message.Body, parserType);
            }
            // A named type matches only when the upper-cased DataType equals the enum name
            // exactly.
            return dataTypeUpper.Equals(parserType.ToString());
        }
    }
}
