/*
 * Routes receipt text for video overlay to a text queue, used only when the video time is within
 * five minutes of now, and to a database picked by the old-system setting. Messages come either
 * through the public SendTextOverlay call or through the parser event subscribed in the
 * constructor, whose local messages are first wrapped to the configured line length. The two local
 * flags work in opposite directions: a flag that is on makes SendTextOverlay skip that sink and
 * makes the event path use it. Initialize must succeed first, since it loads the configuration and
 * both database objects.
 */
using PrisaZa.BriteFen.Database;
using PrisaZa.BriteFen.Objects.Communication;
using PrisaZa.BriteFen.Objects.Configurations;
using PrisaZa.BriteFen.Objects.Locations;
using PrisaZa.BriteFen.Objects.Logging.Abstraction;
using PrisaZa.BriteFen.Objects.Parsers;
using PrisaZa.BriteFen.Objects.Parsers.Events;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace PrisaZa.EZ360Parser.PreParser.Modules
{
    internal class TextOverlayModule
    {
        private readonly ILogging _logger;
        private const string ModuleName = "TEXTOVERLAY";
        private PreParserConfiguration _configuration;
        /// <summary>
        /// When true, the event path writes to the live queue and SendTextOverlay stops doing so;
        /// it stays false until Initialize reads the configuration.
        /// </summary>
        private bool _enableLocalLiveTextOverlay;
        /// <summary>
        /// When true, the event path writes history rows to the database and SendTextOverlay stops
        /// doing so.
        /// </summary>
        private bool _enableLocalHistoricalTextOverlay;
        private DBEZPOSParser _ezposParserDb;
        private DBVideo _videoDb;
        private RepositoryControllerModule _repositoryControllerModule;
        /// <summary>
        /// Starts true, so the EZPOSParser database is the target until Initialize overwrites it
        /// from the configuration.
        /// </summary>
        private bool _useOldSystem = true;

        /// <summary>
        /// The event is subscribed at construction, so local messages can arrive before Initialize;
        /// OnPushDataToTextOverlay drops them while the configuration is still null.
        /// </summary>
        public TextOverlayModule(RepositoryControllerModule repositoryControllerModule)
        {
            _logger = new ModuleLogger(ModuleName);
            var parserEventModule = ParserEventModule.GetInstance();

            parserEventModule.PushDataTextOverlay += OnPushDataToTextOverlay;
            _repositoryControllerModule = repositoryControllerModule;
        }

        /// <summary>
        /// Returns false and leaves every field unchanged when config is null. Otherwise it copies
        /// the three switches and creates both database objects, whichever system the switch
        /// selects.
        /// </summary>
        public bool Initialize(PreParserConfiguration config)
        {
            _logger.Information($"Initializing Text Overlay module.");

            if (config != null)
            {
                _configuration = config;
                _useOldSystem = _configuration?.TO_UseOldSystem ?? true;
                _enableLocalLiveTextOverlay = _configuration?.EnableLocalLiveTextOverlay ?? false;
                _enableLocalHistoricalTextOverlay = _configuration?.EnableLocalHistoricalTextOverlay ?? false;

                _logger.Information($"Loading EZPOSParser database.");
                _ezposParserDb = new DBEZPOSParser(DBID.EZPOSPARSER, config.ProcessID, config.EZPOSParserConnectionString, config.DelayAfterDatabaseError, config.DatabaseTimeout, config.DatabaseTimeoutInterval, default(ParserType));
                _logger.Information($"EZPOSParser loaded.");

                _logger.Information($"Loading DBVideo database.");
                _videoDb = new DBVideo(DBID.VIDEO, config.ProcessID, config.VideoConnectionString, config.DelayAfterDatabaseError, config.DatabaseTimeout, config.DatabaseTimeoutInterval, default(ParserType));
                _logger.Information($"DBVideo loaded.");

                return true;
            }

            _logger.Error($"Error during initialization of Text Overlay module, configuration is not loaded properly.");
            return false;
        }

        // For new parsers that supports dual video
        public void SendTextOverlay(TextOverlayMessageExtended textOverlayMessage)
        {
            // A zero or negative camera number falls back to the configured default. This reads
            // _configuration, so Initialize must have succeeded before such a message is sent.
            if (textOverlayMessage.CameraNumber <= 0)
            {
                textOverlayMessage.CameraNumber = _configuration.DefaultCameraNumber;
            }

            // The switch only chooses the database; both branches apply the same queue, flag and
            // camera rules.
            if (_useOldSystem)
            {
                SendTextOverlayOldSystem(textOverlayMessage);
            }
            else
            {
                SendTextOverlayModern(textOverlayMessage);
            }
        }

        /// <summary>
        /// Writes to the EZPOSParser database. Exceptions thrown by the database inserts surface in
        /// this try block and are only logged, so the caller never sees a failure.
        /// </summary>
        private void SendTextOverlayOldSystem(TextOverlayMessageExtended textOverlayMessage)
        {
            if (_ezposParserDb != null)
            {
                try
                {
                    _logger.Information($"Received text overlay message from Parser: VideoDateTime: {textOverlayMessage.VideoDateTime}, Camera number: {textOverlayMessage.CameraNumber}, Register number: {textOverlayMessage.RegisterNumber}, Register GUID: {textOverlayMessage.RegisterGUID}, VideoHQ: {textOverlayMessage.VideoHQ}, VideoLQ: {textOverlayMessage.VideoLQ}, Length: {textOverlayMessage.Receipt.Length}.");
                    _logger.Trace($"Message payload: \n{textOverlayMessage.Receipt}");

                    // With both quality flags set, the row is written twice: first under the given
                    // camera number, then under that number plus 100. For example, camera 3 gives
                    // rows for 3 and 103. The queue call comes first, so it sees the unchanged
                    // number.
                    if (textOverlayMessage.VideoLQ && textOverlayMessage.VideoHQ)
                    {
                        if (!_enableLocalLiveTextOverlay)
                        {
                            TryInsertTextOverlayToQueue(textOverlayMessage, GetTextOverlayModeString(TextOverlayMode.Default));
                        }

                        if (!_enableLocalHistoricalTextOverlay)
                        {
                            TryInsertTextOverlayToLegacyDb(textOverlayMessage);
                            textOverlayMessage.CameraNumber += 100;
                            TryInsertTextOverlayToLegacyDb(textOverlayMessage);
                        }
                    }
                    else
                    {
                        if (!_enableLocalLiveTextOverlay)
                        {
                            TryInsertTextOverlayToQueue(textOverlayMessage, GetTextOverlayModeString(TextOverlayMode.Default));
                        }

                        if (!_enableLocalHistoricalTextOverlay)
                        {
                            TryInsertTextOverlayToLegacyDb(textOverlayMessage);
                        }
                    }
                }
                catch (Exception e)
                {
                    _logger.Error($"Error during sending text overlay (EZPOSParser): {e.Message}.");
                }
            }
            else
            {
                _logger.Error($"Error during sending text overlay: EZPOSParser was not loaded properly.");
            }
        }

        /// <summary>
        /// Follows the same flow as SendTextOverlayOldSystem, with the video database as the target
        /// and its own error text.
        /// </summary>
        private void SendTextOverlayModern(TextOverlayMessageExtended textOverlayMessage)
        {
            if (_videoDb != null)
            {
                try
                {
                    _logger.Information($"Received text overlay message from Parser: VideoDateTime: {textOverlayMessage.VideoDateTime}, Camera number: {textOverlayMessage.CameraNumber}, Register number: {textOverlayMessage.RegisterNumber}, Register GUID: {textOverlayMessage.RegisterGUID}, VideoHQ: {textOverlayMessage.VideoHQ}, VideoLQ: {textOverlayMessage.VideoLQ}, Length: {textOverlayMessage.Receipt.Length}.");
                    _logger.Trace($"Message payload: \n{textOverlayMessage.Receipt}");

                    if (textOverlayMessage.VideoLQ && textOverlayMessage.VideoHQ)
                    {
                        if (!_enableLocalLiveTextOverlay)
                        {
                            TryInsertTextOverlayToQueue(textOverlayMessage, GetTextOverlayModeString(TextOverlayMode.Default));
                        }

                        if (!_enableLocalHistoricalTextOverlay)
                        {
                            TryInsertTextOverlayToVideoDb(textOverlayMessage);
                            textOverlayMessage.CameraNumber += 100;
                            TryInsertTextOverlayToVideoDb(textOverlayMessage);
                        }
                    }
                    else
                    {
                        if (!_enableLocalLiveTextOverlay)
                        {
                            TryInsertTextOverlayToQueue(textOverlayMessage, GetTextOverlayModeString(TextOverlayMode.Default));
                        }

                        if (!_enableLocalHistoricalTextOverlay)
                        {
                            TryInsertTextOverlayToVideoDb(textOverlayMessage);
                        }
                    }
                }
                catch (Exception e)
                {
                    _logger.Error($"Error during sending text overlay (DBVideo): {e.Message}.");
                }
            }
            else
            {
                _logger.Error($"Error during sending text overlay: DBVideo was not loaded properly.");
            }
        }

        // for local databases only
        private void OnPushDataToTextOverlay(object sender, PreParserPushTextOverlayEventArgs e)
        {
            // Without a loaded configuration nothing is sent, which also covers events raised
            // before Initialize.
            if (_configuration != null)
            {
                // Runs only when at least one local sink is on; with both off the message is
                // dropped with a warning.
                if (_enableLocalLiveTextOverlay || _enableLocalHistoricalTextOverlay)
                {
                    // The camera comes from the register-to-camera map. When the register id has
                    // no entry, the default camera is used.
                    var cameraNumber = _configuration.RegisterIdCameraNumberMatching.ContainsKey(e.RegisterId) ? _configuration.RegisterIdCameraNumberMatching[e.RegisterId] : _configuration.DefaultCameraNumber;
                    _logger.Information($"Local text overlay message: VideoDateTime: {e.VideoDateTime}, Camera number: {cameraNumber}, Register number: {e.RegisterId}, Length: {e.Message?.Length ?? 0}.");
                    _logger.Trace($"Message payload: \n{e.Message}");

                    // Null or empty text is skipped. Whitespace-only text passes this check and is
                    // trimmed to nothing before wrapping.
                    if (!string.IsNullOrEmpty(e.Message))
                    {
                        TryWrapAndInsertLocalTextOverlay(cameraNumber, e);
                    }
                    else
                    {
                        _logger.Warning($"Local text overlay message is empty");
                    }
                }
                else
                {
                    _logger.Warning($"Local live Text Overlay is disabled, message will not be saved to queue.");
                }
            }
            else
            {
                _logger.Error($"Configuration have not been properly loaded.");
            }
        }

        // Split and wrap message into pieces based on parameter (setting of max line length for example) and then insert to database with selected mode
        private void TryWrapAndInsertLocalTextOverlay(short cameraNumber, PreParserPushTextOverlayEventArgs e)
        {
            // The text is trimmed before wrapping. For a single-line message each wrapped piece
            // goes out as its own message; for a multi-line message the pieces are rejoined with
            // newlines into one message.
            var wrappedLines = GetWrappedLines(e.Message.Trim(), e.MultiLineMessage);
            if (!e.MultiLineMessage)
            {
                for (var i = 0; i < wrappedLines.Count; i++)
                {
                    // Every piece but the last uses the append mode, and the last carries the
                    // event's own mode. For example, three pieces get "a", "a", then the string
                    // for e.Mode. If wrapping yields no pieces, as for whitespace-only text, the
                    // loop sends nothing.
                    var mode = i == (wrappedLines.Count - 1) ? e.Mode : TextOverlayMode.Append;
                    var modeString = GetTextOverlayModeString(mode);
                    var message = new TextOverlayMessageExtended()
                    {
                        CameraNumber = cameraNumber,
                        Receipt = wrappedLines[i],
                        RegisterGUID = e.RegisterGuid,
                        VideoDateTime = e.VideoDateTime
                    };

                    // Put message to queue for software that handles text overlay for live transactions.
                    if (_enableLocalLiveTextOverlay)
                    {
                        // The queue insert happens before the database call, which can raise
                        // CameraNumber by 100 when both quality flags are set.
                        TryInsertTextOverlayToQueue(message, modeString);
                    }

                    // Insert message to database with selected mode. Valid modes - transaction, additional, overflow.
                    if (_enableLocalHistoricalTextOverlay)
                    {
                        TryInsertTextOverlayToDb(message, modeString);
                    }
                }
            }
            else
            {
                // Sent once, with the pieces joined by newlines. If wrapping yields nothing, the
                // receipt is an empty string and is still sent.
                var modeString = GetTextOverlayModeString(e.Mode);
                var message = new TextOverlayMessageExtended()
                {
                    CameraNumber = cameraNumber,
                    Receipt = string.Join("\n", wrappedLines.ToArray()),
                    RegisterGUID = e.RegisterGuid,
                    VideoDateTime = e.VideoDateTime
                };

                // Put message to queue for software that handles text overlay for live transactions.
                if (_enableLocalLiveTextOverlay)
                {
                    TryInsertTextOverlayToQueue(message, modeString);
                }

                // Insert message to database with mode selected. Valid modes - transaction, additional, overflow.
                if (_enableLocalHistoricalTextOverlay)
                {
                    TryInsertTextOverlayToDb(message, modeString);
                }
            }
        }

        // Translate TextOverlayMode to string
        private string GetTextOverlayModeString(TextOverlayMode mode)
        {
            // Append maps to "a" and Overflow to "n". Every other mode, including Default, becomes
            // "t".
            switch (mode)
            {
                case TextOverlayMode.Append:
                    return "a";

                case TextOverlayMode.Overflow:
                    return "n";

                default:
                    return "t";
            }
        }

        /// <summary>
        /// Used only by the local event path. It refreshes the quality flags from the camera
        /// repository before the old-system switch picks the database.
        /// </summary>
        private void TryInsertTextOverlayToDb(TextOverlayMessageExtended textOverlayMessage, string mode)
        {
            UpdateCameraProperties(textOverlayMessage);

            if (_useOldSystem)
            {
                SendLocalTextOverlayToDbOldSystem(textOverlayMessage, mode);
            }
            else
            {
                SendLocalTextOverlayToDbModern(textOverlayMessage, mode);
            }
        }

        private void UpdateCameraProperties(TextOverlayMessageExtended textOverlayMessage)
        {
            // Copies VideoHQ and VideoLQ from the first repository camera with the same number. If
            // no camera matches, the flags keep whatever the message already had, and the plus-100
            // write in the database methods depends on those values.
            if (_repositoryControllerModule.GetRepository.Cameras.Any(c => c.Value.Number == textOverlayMessage.CameraNumber))
            {
                var cameraProperties = _repositoryControllerModule.GetRepository.Cameras.FirstOrDefault(c => c.Value.Number == textOverlayMessage.CameraNumber);
                textOverlayMessage.VideoHQ = cameraProperties.Value.VideoHQ;
                textOverlayMessage.VideoLQ = cameraProperties.Value.VideoLQ;
            }
        }

        /// <summary>
        /// Always writes one row with the given mode, and a second under the camera number plus 100
        /// when both quality flags are set. No local flag is checked here because the caller
        /// already checked the historical flag.
        /// </summary>
        private void SendLocalTextOverlayToDbOldSystem(TextOverlayMessageExtended textOverlayMessage, string mode)
        {
            if (_ezposParserDb != null)
            {
                try
                {
                    _logger.Information($"Created local text overlay. VideoDateTime: {textOverlayMessage.VideoDateTime}, Camera number: {textOverlayMessage.CameraNumber}, Register number: {textOverlayMessage.RegisterNumber}, Register GUID: {textOverlayMessage.RegisterGUID}, VideoHQ: {textOverlayMessage.VideoHQ}, VideoLQ: {textOverlayMessage.VideoLQ}, Length: {textOverlayMessage.Receipt.Length}.");
                    _logger.Trace($"Message payload: \n{textOverlayMessage.Receipt}");

                    TryInsertLocalTextOverlayToLegacyDb(textOverlayMessage, mode);
                    if (textOverlayMessage.VideoLQ && textOverlayMessage.VideoHQ)
                    {
                        textOverlayMessage.CameraNumber += 100;
                        TryInsertLocalTextOverlayToLegacyDb(textOverlayMessage, mode);
                    }
                }
                catch (Exception e)
                {
                    // Exceptions from the insert are caught and logged here, so one failed piece
                    // does not stop the remaining wrapped pieces in the caller's loop.
                    _logger.Error($"Error during sending text overlay (EZPOSParser): {e.Message}.");
                }
            }
            else
            {
                _logger.Error($"Error during sending text overlay: EZPOSParser was not loaded properly.");
            }
        }

        /// <summary>
        /// Video database counterpart of SendLocalTextOverlayToDbOldSystem, with the same
        /// single-or-double write rule.
        /// </summary>
        private void SendLocalTextOverlayToDbModern(TextOverlayMessageExtended textOverlayMessage, string mode)
        {
            if (_videoDb != null)
            {
                try
                {
                    _logger.Information($"Created local text overlay. VideoDateTime: {textOverlayMessage.VideoDateTime}, Camera number: {textOverlayMessage.CameraNumber}, Register number: {textOverlayMessage.RegisterNumber}, Register GUID: {textOverlayMessage.RegisterGUID}, VideoHQ: {textOverlayMessage.VideoHQ}, VideoLQ: {textOverlayMessage.VideoLQ}, Length: {textOverlayMessage.Receipt.Length}.");
                    _logger.Trace($"Message payload: \n{textOverlayMessage.Receipt}");

                    TryInsertLocalTextOverlayToVideoDb(textOverlayMessage, mode);
                    if (textOverlayMessage.VideoLQ && textOverlayMessage.VideoHQ)
                    {
                        textOverlayMessage.CameraNumber += 100;
                        TryInsertLocalTextOverlayToVideoDb(textOverlayMessage, mode);
                    }
                }
                catch (Exception e)
                {
                    _logger.Error($"Error during sending text overlay (DBVideo): {e.Message}.");
                }
            }
            else
            {
                _logger.Error($"Error during sending text overlay: DBVideo was not loaded properly.");
            }
        }

        // Wrap string
        private IList<string> GetWrappedLines(string message, bool multiLineMessage = false)
        {
            try
            {
                // Picks the wrapper by the multi-line flag and passes the configured maximum line
                // length. If wrapping throws, for example because that length is below 1 and Split
                // rejects it, the error is logged and the trimmed message is returned whole as one
                // line.
                return multiLineMessage ?
                    WrapMultiLineMessage(message, _configuration.TextOverlayMaxLineLength) :
                    WrapMessage(message, _configuration.TextOverlayMaxLineLength);
            }
            catch (Exception e)
            {
                _logger.Error($"Error during wrapping text overlay: {e.Message}.");
                return new List<string>() { message };
            }
        }

        private void TryInsertTextOverlayToQueue(TextOverlayMessageExtended textOverlayMessage, string mode)
        {
            try
            {
                // Only messages whose video time is within five minutes of the local clock, in
                // either direction, reach the queue. For example, a time six minutes old is
                // skipped with a warning. The callers' database calls do not depend on this check.
                if (Math.Abs((DateTime.Now - textOverlayMessage.VideoDateTime).TotalMinutes) <= 5.0)
                {
                    _logger.Information("Trying to insert message to MSMQ.");
                    // The time is formatted with the invariant culture and the GUID is passed as a
                    // string. Queue failures are caught and logged here, so callers go on to their
                    // database step.
                    TextQueue.TQ.SaveMessage(    
                        textOverlayMessage.Receipt,
                        textOverlayMessage.VideoDateTime.ToString(CultureInfo.InvariantCulture), 
                        textOverlayMessage.CameraNumber,
                        textOverlayMessage.RegisterGUID.ToString(),
                        mode);
                }
                else
                {
                    _logger.Warning($"Message is too old to be inserted into queue. VideoDateTime: {textOverlayMessage.VideoDateTime}.");
                }
            }
            catch (Exception e)
            {
                _logger.Error($"Error during sending text overlay: Saving message to queue: {e.Message}.");
            }
        }

        private void TryInsertTextOverlayToLegacyDb(TextOverlayMessageExtended textOverlayMessage)
        {
            // A false result is only logged. Exceptions are not caught here and reach the try
            // block of SendTextOverlayOldSystem.
            var messageSaved = _ezposParserDb.SendTextOverlay(textOverlayMessage);

            if (!messageSaved)
            {
                _logger.Error($"Error during sending text overlay (EZPOSParser): RegisterNumber = {textOverlayMessage.RegisterNumber}, VideoDateTime = {textOverlayMessage.VideoDateTime}, Camera number: {textOverlayMessage.CameraNumber}, Register number: {textOverlayMessage.RegisterNumber}, Register GUID: {textOverlayMessage.RegisterGUID}, VideoHQ: {textOverlayMessage.VideoHQ}, VideoLQ: {textOverlayMessage.VideoLQ}.");
            }
        }

        private void TryInsertTextOverlayToVideoDb(TextOverlayMessageExtended textOverlayMessage)
        {
            // A false result is only logged. Exceptions pass up to the try block of
            // SendTextOverlayModern.
            var messageSaved = _videoDb.SendTextOverlay(textOverlayMessage);

            if (!messageSaved)
            {
                _logger.Error($"Error during sending text overlay (DBVideo): RegisterNumber = {textOverlayMessage.RegisterNumber}, VideoDateTime = {textOverlayMessage.VideoDateTime}, Camera number: {textOverlayMessage.CameraNumber}, Register number: {textOverlayMessage.RegisterNumber}, Register GUID: {textOverlayMessage.RegisterGUID}, VideoHQ: {textOverlayMessage.VideoHQ}, VideoLQ: {textOverlayMessage.VideoLQ}.");
            }
        }

        private void TryInsertLocalTextOverlayToLegacyDb(TextOverlayMessageExtended textOverlayMessage, string mode)
        {
            // Exceptions pass up to SendLocalTextOverlayToDbOldSystem, whose try block logs them.
            var messageSaved = _ezposParserDb.SendLocalTextOverlay(textOverlayMessage, mode);

            if (!messageSaved)
            {
                _logger.Error($"Error during sending local text overlay (EZPOSParser): VideoDateTime = {textOverlayMessage.VideoDateTime}, Camera number: {textOverlayMessage.CameraNumber}, Register number: {textOverlayMessage.RegisterNumber}, Register GUID: {textOverlayMessage.RegisterGUID}, VideoHQ: {textOverlayMessage.VideoHQ}, VideoLQ: {textOverlayMessage.VideoLQ}.");
            }
        }

        private void TryInsertLocalTextOverlayToVideoDb(TextOverlayMessageExtended textOverlayMessage, string mode)
        {
            // Exceptions pass up to SendLocalTextOverlayToDbModern, whose try block logs them.
            var messageSaved = _videoDb.SendLocalTextOverlay(textOverlayMessage, mode);

            if (!messageSaved)
            {
                _logger.Error($"Error during sending local text overlay (DBVideo): VideoDateTime = {textOverlayMessage.VideoDateTime}, Camera number: {textOverlayMessage.CameraNumber}, Register number: {textOverlayMessage.RegisterNumber}, Register GUID: {textOverlayMessage.RegisterGUID}, VideoHQ: {textOverlayMessage.VideoHQ}, VideoLQ: {textOverlayMessage.VideoLQ}.");
            }
        }

        // wrap each line by configurable size
        private static IList<string> WrapMultiLineMessage(string message, int wrapLength)
        {
            // Splits on '\n' and wraps each line on its own, so existing line breaks are kept and
            // empty lines are dropped. A line within the limit is added as it is, without
            // trimming. For example, "abc\n\ndef" with length 10 gives "abc" and "def".
            var lines = new List<string>();

            var splitLines = message.Split('\n');
            foreach (var line in splitLines)
            {
                var tmpLine = line;
                // Each cut trims the remainder, so the loop ends once the leftover fits within
                // wrapLength.
                while (tmpLine.Length > wrapLength)
                {
                    var splitline = Split(ref tmpLine, wrapLength);
                    lines.Add(splitline);
                    tmpLine = tmpLine.Trim();
                }

                if (tmpLine.Length > 0)
                {
                    lines.Add(tmpLine);
                }
            }

            return lines;
        }

        // wrap message by spaces
        private static IList<string> WrapMessage(string message, int wrapLength)
        {
            // Wraps the whole text as one run, cutting pieces of at most wrapLength characters
            // until the trimmed rest fits. The rest is added only if anything is left, so an empty
            // input with a non-negative length yields an empty list.
            var lines = new List<string>();

            while (message.Length > wrapLength)
            {
                var splitline = Split(ref message, wrapLength);
                lines.Add(splitline);
                message = message.Trim();
            }

            if (message.Length > 0)
            {
                lines.Add(message);
            }

            return lines;
        }

        // Cuts off the left part of the given message up to the position, breaking at whitespace where possible
        private static string Split(ref string input, int position)
        {
            // A position below 1 throws; GetWrappedLines catches that and falls back to the
            // unwrapped text.
            if (position < 1) throw new ArgumentOutOfRangeException(nameof(position));
            // wrappedPosition is the last index kept in the cut, one before position.
            var wrappedPosition = position - 1;

            // If the character just past the cut is not whitespace, a word would be broken, so the
            // scan moves back to the last whitespace at or before wrappedPosition. If there is
            // none, the cut stays hard at position characters. For example, "hello world foo" at 8
            // gives "hello" and "world foo", and "abcdefghij" at 4 gives "abcd" and "efghij".
            if (input.Length > position && !Char.IsWhiteSpace(input[position]))
            {
                for (var i = wrappedPosition; i >= 0; i--)
                {
                    if (Char.IsWhiteSpace(input[i]))
                    {
                        wrappedPosition = i;
                        break;
                    }
                }
            }

            // The returned piece and the remainder written back through ref are both trimmed, so
            // the break space ends up in neither.
            var result = input.Substring(0, wrappedPosition + 1).Trim();
            input = input.Substring(wrappedPosition + 1, input.Length - wrappedPosition - 1).Trim();
            return result;
        }
    }
}
