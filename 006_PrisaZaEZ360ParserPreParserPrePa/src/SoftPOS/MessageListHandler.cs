/*
 * Sorts SoftPOS messages by time, gives each a body checksum, marks repeated bodies as duplicates,
 * parses the rest and marks what is left as parsed, and SoftPOSPreParser.Parse calls these steps
 * in that order on one list. Statuses tie the steps together: only PROCESSING messages are
 * grouped, parsed and finally set to PARSED. Bodies that fail to parse alone are held and joined
 * with the following failing ones until the joined text parses.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using PrisaZa.BriteFen.Objects.Logging;
using PrisaZa.BriteFen.Objects.Logging.Abstraction;
using PrisaZa.BriteFen.Objects.Messages;

namespace PrisaZa.EZ360Parser.PreParser.PreParsers.SoftPOS
{
    /// <summary>
    /// Manipulates message list
    /// </summary>
    internal class MessageListHandler
    {
        private readonly SoftPOSPreParser _softPOSPreParser;
        private readonly ILogging _logger = MainLogger.GetLogger;
        /// <summary>
        /// Holds a body that did not parse alone, with later failing bodies appended to it; as a
        /// field it can carry over into the next ParseMessages call on the same handler.
        /// </summary>
        private SoftMessage _messageSideTrack;

        public MessageListHandler(SoftPOSPreParser softPOSPreParser)
        {
            this._logger = MainLogger.GetLogger;            
            _softPOSPreParser = softPOSPreParser;
        }

        /// <summary>
        /// Parse file content
        /// </summary>
        /// <param name="messages"></param>
        internal void ParseMessages(IEnumerable<Message> messages)
        {
            var parser = new MessageProcessor(_softPOSPreParser);

            foreach (Message message in messages)
            {
                if (!parser.ParseMessage(new SoftMessage(message)))
                {
                    if (_messageSideTrack == null)
                    {
                        _messageSideTrack = new SoftMessage(message);
                        continue;
                    }

                    // Example: a body split into "<A><B/" and "></A>" fails in two pieces; the
                    // second is appended to the held first piece, "<A><B/></A>" parses, and the
                    // hold is cleared.
                    _messageSideTrack.Body += message.Body;
                    if (parser.ParseMessage(_messageSideTrack))
                    {
                        _messageSideTrack = null;
                        _logger.Trace("Messages were succesfully merged and parsed.");
                    }
                }
                else
                {
                    // A message that parses alone drops any held fragment.
                    _messageSideTrack = null;
                }
            }
        }

        /// <summary>
        /// Sets checksum value
        /// </summary>
        /// <param name="messages"></param>
        internal void CalculateChecksum(IEnumerable<Message> messages)
        {
            using (var md5 = System.Security.Cryptography.MD5.Create())
            {
                foreach (Message message in messages)
                {
                    // Encoding.ASCII turns each non-ASCII character into '?', so bodies that
                    // differ only in such characters get the same checksum.
                    var bytes = System.Text.Encoding.ASCII.GetBytes(message.Body);
                    // Only the first 8 of the 16 MD5 bytes are kept, read in the machine's byte
                    // order.
                    var hash = BitConverter.ToUInt64(md5.ComputeHash(bytes), 0);
                    message.Checksum = hash;
                }
            }
        }

        /// <summary>
        /// Removes duplicated messages
        /// </summary>
        /// <param name="messages"></param>
        internal IEnumerable<Message> RemoveDuplicates(IEnumerable<Message> messages)
        {
            foreach (Message message in messages)
            {
                // there could exist more than one pair
                var groupsOfDuplicates = messages
                    .Where(x => x.Status == MessageStatus.PROCESSING)
                    .GroupBy(y => y.Checksum)
                    .Where(z => z.Count() > 1)
                    .Select(k => new { Key = k.Key, Count = k.Count() });

                if (groupsOfDuplicates.Any())
                {
                    foreach (var duplicate in groupsOfDuplicates)
                    {
                        var dupes = messages.Where(m => m.Checksum == duplicate.Key);

                        // Example: three PROCESSING messages share a checksum, so Count is 3 and
                        // the first two in list order (the oldest after OrderMessages) are marked
                        // duplicate while the third stays PROCESSING.
                        var toBeRemoved = dupes.Take(duplicate.Count - 1);

                        toBeRemoved.ForEach(m =>
                        {
                            m.Status = MessageStatus.PREPARSER_ERROR_DUPLICATE_DATA;
                            _logger.Warning($"Duplicate (MessageID={m.ID})");
                        });
                    }
                }
            }

            return messages.Where(x => x.Status == MessageStatus.PROCESSING);
        }

        /// <summary>
        /// Orders messages from the oldest to the latest message
        /// </summary>
        /// <param name="messages"></param>
        internal IEnumerable<Message> OrderMessages(IEnumerable<Message> messages)
        {
            return messages.OrderBy(m => m.UtcTime).ToList();
        }

        /// <summary>
        /// Update message status
        /// </summary>
        /// <param name="messages"></param>
        internal void UpdateMessageStatus(IEnumerable<Message> messages)
        {
            // Duplicate and parse error statuses set earlier are left as they are.
            messages.Where(m => m.Status == MessageStatus.PROCESSING)
                .ForEach(m => m.Status = MessageStatus.PARSED);
        }
    }
}
