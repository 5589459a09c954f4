/*
 * Loads two database objects from a pre-parser configuration and routes text overlay messages to
 * one of them. TO_UseOldSystem chooses the route on each call: when true, a message goes only to
 * the EZPOSParser database; when false, it goes to the video database and, when recent, also to
 * the TextQueue queue. The matching load method must run before SendTextOverlay, because a null
 * database object for the chosen route makes it log an error and return without sending. Send and
 * queue failures inside the try blocks are logged and not rethrown, and SendTextOverlay returns
 * nothing, so callers learn the outcome only from the log.
 */
using PrisaZa.BriteFen.Configurations;
using PrisaZa.BriteFen.Database;
using PrisaZa.BriteFen.Objects.Communication;
using PrisaZa.BriteFen.Objects.Configurations;
using PrisaZa.BriteFen.Objects.Logging.Abstraction;
using PrisaZa.BriteFen.Objects.Parsers;
using System;


namespace PrisaZa.EZ360Parser.PreParser.Modules
{
    class ControlCenterServiceModule
    {
        /// <summary>
        /// Name given to the module logger in the constructor.
        /// </summary>
        private const string ModuleName = "CCS MODULE";
        /// <summary>
        /// Stays null until LoadEZPOSParser succeeds; SendTextOverlay checks it before use on the
        /// old route.
        /// </summary>
        private DBEZPOSParser _dbezposparser;
        /// <summary>
        /// Stays null until LoadDBVideo succeeds; SendTextOverlay checks it before use on the new
        /// route.
        /// </summary>
        private DBVideo _dbvideo;

        private readonly ILogging _logger;

        /// <summary>
        /// Public and mutable, and read on every SendTextOverlay call, so changing it switches the
        /// route for later messages without reloading anything; both databases can be loaded
        /// whatever its value.
        /// </summary>
        public bool TO_UseOldSystem = true;

        public ControlCenterServiceModule()
        {
            _logger = new ModuleLogger(ModuleName);
        }

        /// <summary>
        /// Builds the EZPOSParser database object from the configuration's connection string, delay
        /// and timeout settings; only a null config is rejected, which returns false and leaves any
        /// earlier object in place.
        /// </summary>
        public bool LoadEZPOSParser(PreParserConfiguration config)
        {
            _logger.Information("Loading EZPOSParser database.");

            if (config != null)
            {
                // default(ParserType) passes the zero value of that enum.
                _dbezposparser = new DBEZPOSParser(DBID.EZPOSPARSER, config.ProcessID, config.EZPOSParserConnectionString, config.DelayAfterDatabaseError, config.DatabaseTimeout, config.DatabaseTimeoutInterval, default(ParserType));
                _logger.Information("EZPOSParser loaded.");
                return true;
            }
            else
            {
                _logger.Error("Error during loading EZPOSParser, configuration is not loaded properly.");
                return false;
            }
        }

        /// <summary>
        /// Same pattern as LoadEZPOSParser but with the video connection string; a second
        /// successful call replaces the earlier DBVideo object.
        /// </summary>
        public bool LoadDBVideo(PreParserConfiguration config)
        {
            _logger.Information("Loading DBVideo database.");

            if (config != null)
            {
                _dbvideo = new DBVideo(DBID.VIDEO, config.ProcessID, config.VideoConnectionString, config.DelayAfterDatabaseError, config.DatabaseTimeout, config.DatabaseTimeoutInterval, default(ParserType));
                _logger.Information("DBVideo loaded.");
                return true;
            }
            else
            {
                _logger.Error("Error during loading DBVideo, configuration is not loaded properly.");
                return false;
            }
        }

        public void SendTextOverlay(TextOverlayMessageExtended textOverlayMessage)
        {
            // Old route: one database send, with no queue write and no check of the video flags or
            // the message age.
            if (TO_UseOldSystem)
            {
                if (_dbezposparser != null)
                {
                    _logger.Information($"Received text overlay message from Parser: RegisterNumber: {textOverlayMessage.RegisterNumber}, VideoDateTime: {textOverlayMessage.VideoDateTime}, Camera number: {textOverlayMessage.CameraNumber}, Register number: {textOverlayMessage.RegisterNumber}, Register GUID: {textOverlayMessage.RegisterGUID}, VideoHQ: {textOverlayMessage.VideoHQ}, VideoLQ: {textOverlayMessage.VideoLQ}.");

                    // A false return and a thrown exception both end in an error log; neither
                    // reaches the caller.
                    try
                    {
                        if (!_dbezposparser.SendTextOverlay(textOverlayMessage))
                        {
                            _logger.Error($"Error during sending text overlay (EZPOSParser): RegisterNumber = {textOverlayMessage.RegisterNumber}, VideoDateTime = {textOverlayMessage.VideoDateTime}, Camera number: {textOverlayMessage.CameraNumber}, Register number: {textOverlayMessage.RegisterNumber}, Register GUID: {textOverlayMessage.RegisterGUID}, VideoHQ: {textOverlayMessage.VideoHQ}, VideoLQ: {textOverlayMessage.VideoLQ}.");
                        }
                    }
                    catch (Exception e)
                    {
                        _logger.Error($"Error during sending text overlay (EZPOSParser): {e.Message}.");
                    }
                }
                else
                {
                    _logger.Error("Error during sending text overlay: EZPOSParser was not loaded properly.");
                    return;
                }
            }
            else
            {
                // New route: the VideoLQ and VideoHQ flags decide whether the message is sent
                // once, twice or not at all.
                if (_dbvideo != null)
                {
                    _logger.Information($"Received text overlay message from Parser: RegisterNumber: {textOverlayMessage.RegisterNumber}, VideoDateTime: {textOverlayMessage.VideoDateTime}, Camera number: {textOverlayMessage.CameraNumber}, Register number: {textOverlayMessage.RegisterNumber}, Register GUID: {textOverlayMessage.RegisterGUID}, VideoHQ: {textOverlayMessage.VideoHQ}, VideoLQ: {textOverlayMessage.VideoLQ}.");

                    // Exactly one flag set gives one queue attempt and one database send; for
                    // example, VideoLQ true and VideoHQ false takes this branch. When neither flag
                    // is set, no branch matches and the message is only logged as received.
                    if ((textOverlayMessage.VideoLQ == true && textOverlayMessage.VideoHQ == false) || (textOverlayMessage.VideoHQ == true && textOverlayMessage.VideoLQ == false))
                    {
                        try
                        {
                            // The inner try isolates the queue write, so a queue failure is logged
                            // and the database send below still runs.
                            try
                            {
                                // Only messages whose video time lies within five minutes of now,
                                // on either side, are queued, since Math.Abs also covers future
                                // times; for example, 3 minutes old is queued, while 6 minutes old
                                // or 6 minutes ahead is skipped but still sent to the database.
                                if (Math.Abs((DateTime.Now - textOverlayMessage.VideoDateTime).TotalMinutes) <= 5)
                                {
                                    _logger.Information("Trying to insert message to MSMQ.");
                                    // VideoDateTime is formatted with ToString() under the current
                                    // culture, and CameraNumber is cast to int.
                                    TextQueue.TQ.SaveMessage(textOverlayMessage.Receipt, textOverlayMessage.VideoDateTime.ToString(), (int)textOverlayMessage.CameraNumber, textOverlayMessage.RegisterGUID.ToString(), "t");
                                }
                            }
                            catch (Exception e)
                            {
                                _logger.Error($"Error during sending text overlay: Saving message to queue: {e.Message}.");
                            }

                            if (!_dbvideo.SendTextOverlay(textOverlayMessage))
                            {
                                _logger.Error($"Error during sending text overlay (DBVideo): RegisterNumber = {textOverlayMessage.RegisterNumber}, VideoDateTime = {textOverlayMessage.VideoDateTime}, Camera number: {textOverlayMessage.CameraNumber}, Register number: {textOverlayMessage.RegisterNumber}, Register GUID: {textOverlayMessage.RegisterGUID}, VideoHQ: {textOverlayMessage.VideoHQ}, VideoLQ: {textOverlayMessage.VideoLQ}.");
                            }
                        }
                        catch (Exception e)
                        {
                            _logger.Error($"Error during sending text overlay (DBVideo): {e.Message}.");
                        }
                    }
                    else if (textOverlayMessage.VideoLQ == true && textOverlayMessage.VideoHQ == true)
                    {
                        try
                        {
                            try
                            {
                                if (Math.Abs((DateTime.Now - textOverlayMessage.VideoDateTime).TotalMinutes) <= 5)
                                {
                                    _logger.Information("Trying to insert message to MSMQ.");
                                    TextQueue.TQ.SaveMessage(textOverlayMessage.Receipt, textOverlayMessage.VideoDateTime.ToString(), (int)textOverlayMessage.CameraNumber, textOverlayMessage.RegisterGUID.ToString(), "t");
                                }
                            }
                            catch (Exception e)
                            {
                                _logger.Error($"Error during sending text overlay: Saving message to queue: {e.Message}.");
                            }

                            if (!_dbvideo.SendTextOverlay(textOverlayMessage))
                            {
                                _logger.Error($"Error during sending text overlay (DBVideo): RegisterNumber = {textOverlayMessage.RegisterNumber}, VideoDateTime = {textOverlayMessage.VideoDateTime}, Camera number: {textOverlayMessage.CameraNumber}, Register number: {textOverlayMessage.RegisterNumber}, Register GUID: {textOverlayMessage.RegisterGUID}, VideoHQ: {textOverlayMessage.VideoHQ}, VideoLQ: {textOverlayMessage.VideoLQ}.");
                            }

                            // Offsets the camera for the second pass, so camera 3 becomes 103; the
                            // offset is written into textOverlayMessage rather than a local, so
                            // the later logs in this branch report 103.
                            textOverlayMessage.CameraNumber += 100;

                            try
                            {
                                // The age check is evaluated again with a fresh DateTime.Now, so a
                                // message near the five-minute edge can be queued on the first
                                // pass and skipped on the second.
                                if (Math.Abs((DateTime.Now - textOverlayMessage.VideoDateTime).TotalMinutes) <= 5)
                                {
                                    _logger.Information("Trying to insert message to MSMQ.");
                                    TextQueue.TQ.SaveMessage(textOverlayMessage.Receipt, textOverlayMessage.VideoDateTime.ToString(), (int)textOverlayMessage.CameraNumber, textOverlayMessage.RegisterGUID.ToString(), "t");
                                }
                            }
                            catch (Exception e)
                            {
                                _logger.Error($"Error during sending text overlay: Saving message to queue: {e.Message}.");
                            }

                            if (!_dbvideo.SendTextOverlay(textOverlayMessage))
                            {
                                _logger.Error($"Error during sending text overlay (DBVideo): RegisterNumber = {textOverlayMessage.RegisterNumber}, VideoDateTime = {textOverlayMessage.VideoDateTime}, Camera number: {textOverlayMessage.CameraNumber}, Register number: {textOverlayMessage.RegisterNumber}, Register GUID: {textOverlayMessage.RegisterGUID}, VideoHQ: {textOverlayMessage.VideoHQ}, VideoLQ: {textOverlayMessage.VideoLQ}.");
                            }
                        }
                        catch (Exception e)
                        {
                            _logger.Error($"Error during sending text overlay (DBVideo): {e.Message}.");
                        }
                    }
                }
                else
                {
                    // Logs and returns with no fallback to EZPOSParser, even when that database is
                    // loaded.
                    _logger.Error("Error during sending text overlay: DBVideo was not loaded properly.");
                    return;
                }
            }
        }
    }
}
