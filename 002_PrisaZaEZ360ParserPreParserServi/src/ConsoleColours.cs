/*
 * Runs a console-writing action under a temporary background or foreground colour. The current
 * colour is saved first and restored after the action returns, so Log can colour one line without
 * changing later output.
 */
using System;

namespace PrisaZa.EZ360Parser.PreParserService
{
    internal static class ConsoleColours
    {
        public static void Background(ConsoleColor colour, Action action)
        {
            var initialColour = Console.BackgroundColor;
            Console.BackgroundColor = colour;
            action();
            Console.BackgroundColor = initialColour;
        }

        internal static void Foreground(ConsoleColor colour, Action action)
        {
            var initialColour = Console.ForegroundColor;
            Console.ForegroundColor = colour;
            action();
            Console.ForegroundColor = initialColour;
        }
    }
}
