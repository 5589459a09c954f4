/*
 * Splits a stream of text lines into events and drops repeats. AddLines queues the lines.
 * ProcessLines drains the queue into a ProtoEvent until a separator line, a signature line or a
 * double blank line closes it. It then passes the ProtoEvent to EventCreator and keeps an event
 * only if its checksum is new. Seen checksums and any half-built ProtoEvent stay in fields between
 * calls, so a later batch can finish an event that an earlier batch started. Cleanup forgets
 * checksums older than the retention window.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PrisaZa.EZ360Parser.PreParser.PreParsers.Micros3700.Creators;
using PrisaZa.EZ360Parser.PreParser.PreParsers.Micros3700.Entities;
using PrisaZa.BriteFen.Objects;
using PrisaZa.BriteFen.Objects.Logging;
using PrisaZa.BriteFen.Objects.Logging.Abstraction;
using PrisaZa.BriteFen.Objects.Messages;
using ParserExtensions = PrisaZa.EZ360Parser.PreParser.Extensions;

namespace PrisaZa.EZ360Parser.PreParser.PreParsers.Micros3700
{
    internal class LineCollector
    {
        /// <summary>
        /// Number of days a checksum is kept before Cleanup drops it. Within that span, an event
        /// with the same checksum counts as a duplicate.
        /// </summary>
        private const int ChecksumRetentionDays = 7;
        private readonly ILogging _logger;
        private readonly EventCreator _eventCreator;
        private readonly LinkedList<Line> _lines;
        /// <summary>
        /// Maps each accepted event's checksum to the local time it was accepted. It is used to
        /// detect duplicates and is aged out by Cleanup.
        /// </summary>
        private readonly Dictionary<string, DateTime> _checksumStorage;
        /// <summary>
        /// Holds the event being assembled, and is null between events. It is not reset at the end
        /// of ProcessLines, so lines left over from one batch are continued by the next.
        /// </summary>
        private ProtoEvent _livingProtoObject;

        public LineCollector()
        {
            _logger = MainLogger.GetLogger;
            _eventCreator = new EventCreator();
            _lines = new LinkedList<Line>();
            _checksumStorage = new Dictionary<string, DateTime>();
            _livingProtoObject = null;
        }

        public void AddLines(IEnumerable<Line> lines)
        {
            if (lines == null)
            {
                throw new ArgumentNullException(nameof(lines));
            }

            // AddFirst puts each new line at the front and ProcessLines reads from the back, so
            // lines come out in the order they were added, across batches too.
            ParserExtensions.ForEach(lines, l => _lines.AddFirst(l));
        }

        public List<Micros3700Event> ProcessLines()
        {
            // This is local to the call, so a blank line at the end of one call is not remembered
            // by the next.
            var lastLineEmpty = false;
            var events = new List<Micros3700Event>();

            while (_lines.Any())
            {
                var line = _lines.Last.Value;
                _lines.RemoveLast();
                // A line that carries several merged "Employee Signature" records is split. The
                // parts are requeued at the back in reverse, so the next loop iterations take them
                // in their original order.
                var separatedLines = SeparateMergedLines(line);
                var enumerable = separatedLines.ToList();

                if (enumerable.Any())
                {
                    foreach (var separatedLine in Enumerable.Reverse(enumerable))
                    {
                        _lines.AddLast(separatedLine);
                    }

                    continue;
                }

                if (_livingProtoObject == null)
                {
                    _livingProtoObject = new ProtoEvent(line.Origin);
                }

                _livingProtoObject.AddLine(line);

                // Because && binds tighter than ||, this reads: a separator line, or any signature
                // line, or a blank line (after trimming and removing non-XML characters) that
                // follows another blank line once more than two body lines are collected. The
                // closing line has already been added to the event above.
                if (line.Content.Contains("================================")
                    || line.Content.Contains("Employee Signature")
                    || string.IsNullOrEmpty(RemoveInvalidXmlChars(line.Content.Trim()))
                    && lastLineEmpty && _livingProtoObject.BodyLines.Count > 2)
                {
                    _logger.Trace("A new event was recognized.");
                    var @event = _eventCreator.CreateEvent(_livingProtoObject);

                    // CreateEvent may return null, and the ProtoEvent is dropped either way.
                    if (@event != null)
                    {
                        // Only the first event with a given checksum is returned. Later ones
                        // within the retention window are not returned, and their messages are
                        // marked as duplicate data instead.
                        if (!_checksumStorage.ContainsKey(@event.Checksum))
                        {
                            _logger.Trace("A new event was added to transaction.");
                            events.Add(@event);
                            _checksumStorage.Add(@event.Checksum, DateTime.Now);
                        }
                        else
                        {
                            _logger.Warning("Duplicated event found.");
                            ParserExtensions.ForEach(@event.Messages, 
                                m => m.Status = MessageStatus.PREPARSER_ERROR_DUPLICATE_DATA);
                        }
                    }

                    _livingProtoObject = null;
                    lastLineEmpty = false;
                }
                else
                {
                    lastLineEmpty = string.IsNullOrEmpty(RemoveInvalidXmlChars(line.Content.Trim()));
                }
            }

            // OrderBy is stable, so events with equal Date keep their queue order.
            return events.OrderBy(e => e.Date).ToList();
        }

        /// <summary>
        /// Returns an empty list unless the line starts with the signature text and has more after
        /// it. Example: "Employee SignatureABC" gives ["ABC", "Employee Signature"]. The parts no
        /// longer contain the signature text and the last one is exactly it, so nothing is split a
        /// second time.
        /// </summary>
        private IEnumerable<Line> SeparateMergedLines(Line line)
        {
            var result = new List<Line>();

            if (line.Content.StartsWith("Employee Signature")
                && line.Content != "Employee Signature")
            {
                foreach (var l in line.Content.Split(new[] {"Employee Signature"},
                    StringSplitOptions.RemoveEmptyEntries))
                {
                    result.Add(new Line(l, line.Origin));
                }
                result.Add(new Line("Employee Signature", line.Origin));
            }

            return result;
        }

        public void Cleanup()
        {
            // ToList copies the entries first, so keys can be removed while iterating.
            foreach (var keyValuePair in _checksumStorage
                .ToList()
                .Where(keyValuePair => keyValuePair.Value < DateTime.Now - TimeSpan.FromDays(ChecksumRetentionDays)))
            {
                _checksumStorage.Remove(keyValuePair.Key);
            }
        }

        /// <summary>
        /// Keeps only characters that XmlConvert.IsXmlChar accepts, so a line made only of control
        /// characters counts as blank.
        /// </summary>
        private static string RemoveInvalidXmlChars(string text)
        {
            return new string(text.Where(System.Xml.XmlConvert.IsXmlChar).ToArray());
        }
    }
}
