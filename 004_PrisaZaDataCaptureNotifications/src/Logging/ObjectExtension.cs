/*
 * Adds a Log method to any object. When LogManager.LoggerFactory is set, it finds or creates a
 * logger for the caller's runtime type. It then calls the ILog method for the given level, but
 * only if that level is enabled. The message is a delegate invoked after that check, so disabled
 * levels never build the string.
 */
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;

namespace PrisaZa.DataCaptureNotifications.Logging
{
    internal static class ObjectExtension
    {
        /// <summary>
        /// Keyed by runtime type, so a subclass gets its own logger. A type's logger stays cached
        /// even if the factory is later replaced.
        /// </summary>
        private static readonly IDictionary<Type, ILog> Loggers = new ConcurrentDictionary<Type, ILog>();

        public static void Log(this object o, LogLevel level, Func<string> messgeObject)
        {
            if (LogManager.LoggerFactory != null)
                _LogMessage(o.GetType(), level, messgeObject);
        }

        private static void _LogMessage(Type type, LogLevel level, Func<string> message)
        {
            if (!Loggers.ContainsKey(type))
                Loggers.Add(type, LogManager.LoggerFactory.Create(type));

            var logger = Loggers[type];

            switch (level)
            {
                case LogLevel.Trace:
                    if (logger.IsTraceEnabled)
                        logger.LogTrace(message());
                    break;
                case LogLevel.Debug:
                    if (logger.IsDebugEnabled)
                        logger.LogDebug(message());
                    break;
                case LogLevel.Info:
                    if (logger.IsInfoEnabled)
                        logger.LogInfo(message());
                    break;
                case LogLevel.Warn:
                    if (logger.IsWarnEnabled)
                        logger.LogWarn(message());
                    break;
                case LogLevel.Error:
                    if (logger.IsErrorEnabled)
                        logger.LogError(message());
                    break;
            }
        }
    }
}
