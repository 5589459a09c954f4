/*
 * Static logging front end. Each level method writes the message to NLog and also echoes it to the
 * console: gray for trace, debug and info, yellow for warnings, and red for errors and fatal
 * messages. The one-argument Write logs at Info level to NLog only, with no console output. The
 * two-argument Write takes any NLog level and prints in gray.
 */
using System;

namespace PrisaZa.EZ360Parser.PreParserService
{
    internal static class Log
    {
        /// <summary>
        /// One logger for the whole process, named after this class, so every entry carries the
        /// same logger name whatever the caller.
        /// </summary>
        private static readonly NLog.Logger logger = NLog.LogManager.GetCurrentClassLogger();
        internal static void Trace(string message)
        {
            logger.Trace(message);
            ConsoleColours.Foreground(ConsoleColor.Gray, () => { Console.WriteLine(message); });
        }
        internal static void Debug(string message)
        {
            logger.Debug(message);
            ConsoleColours.Foreground(ConsoleColor.Gray, () => { Console.WriteLine(message); });
        }
        internal static void Info(string message)
        {
            logger.Info(message);
            ConsoleColours.Foreground(ConsoleColor.Gray, () => { Console.WriteLine(message); });
        }
        internal static void Warn(string message)
        {
            logger.Warn(message);
            ConsoleColours.Foreground(ConsoleColor.Yellow, () => { Console.WriteLine(message); });
        }
        internal static void Error(string message)
        {
            logger.Error(message);
            ConsoleColours.Foreground(ConsoleColor.Red, () => { Console.WriteLine(message); });
        }
        internal static void Fatal(string message)
        {
            logger.Fatal(message);
            ConsoleColours.Foreground(ConsoleColor.Red, () => { Console.WriteLine(message); });
        }
        internal static void Write(string message)
        {
            logger.Log(NLog.LogLevel.Info, message);
        }
        internal static void Write(NLog.LogLevel level, string message)
        {
            logger.Log(level, message);
            ConsoleColours.Foreground(ConsoleColor.Gray, () => { Console.WriteLine(message); });
        }
    }
}
