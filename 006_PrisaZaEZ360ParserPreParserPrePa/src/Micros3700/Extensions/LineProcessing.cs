/*
 * Provides extension helpers that turn a message body into origin-tagged lines and test whether an
 * event's body text already occurs in a list.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using PrisaZa.EZ360Parser.PreParser.PreParsers.Micros3700.Entities;
using PrisaZa.BriteFen.Objects.Messages;

namespace PrisaZa.EZ360Parser.PreParser.PreParsers.Micros3700.Extensions
{
    internal static class LineProcessing
    {
        public static IEnumerable<Line> GetLines(this Message message)
        {
            var lines = new List<Line>();

            string body = message.Body;
            // Trying \r\n first makes a CRLF pair one break instead of two; a null body yields a
            // single empty line so each message still contributes one line.
            string[] bodyLines = body != null ? Regex.Split(body, @"\r\n|\r|\n") : new[] { "" };

            lines.AddRange(bodyLines.Select(l => new Line(l, message)));

            return lines;
        }

        public static bool IsDuplicated(this IEnumerable<Micros3700Event> eventList, Micros3700Event incomingEvent)
        {
            // Relies on the event's body-line comparison, so an event with the same text but
            // another date still counts as duplicated.
            return eventList.Any(microsEvent => microsEvent.Equals(incomingEvent));
        }
    }
}
