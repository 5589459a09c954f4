/*
 * Removes non-printing marker sequences from message bodies in place, using regular-expression
 * alternations held as static fields. Each method rewrites Message.Body on the objects it is
 * given, so callers see the changes through their own references. The two methods that return a
 * collection return the same one they received.
 */
using PrisaZa.BriteFen.Objects.Messages;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace PrisaZa.EZ360Parser.PreParser.PreParsers.Radiant.Helpers
{
    public class StringsCleaner
    {
        #region Constructor
        public StringsCleaner()
        {

        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Runs three independent checks per message, in order. A body equal to the blank-space
        /// marker, ignoring case, is emptied. A body containing that marker is stripped of PATTERN
        /// and trimmed. Any other body lacking both the beginning and special-end markers is also
        /// stripped and trimmed. A null Body throws at the first Contains call.
        /// </summary>
        public IEnumerable<Message> ClearUnwantedCharacters(IEnumerable<Message> messages)
        {
            var clean = string.Empty;

            foreach (var message in messages)
            {
                if (string.Equals(message.Body, SET_BLANK_SPACE, StringComparison.InvariantCultureIgnoreCase))
                {
                    message.Body = string.Empty;
                }

                if (message.Body.Contains(SET_BLANK_SPACE))
                {
                    clean = Regex.Replace(message.Body, PATTERN, string.Empty);
                    message.Body = clean.Trim();
                }

                // Bodies holding the beginning or special-end marker, but not the blank-space
                // marker, skip stripping and keep their markers.
                if (!message.Body.Contains(BEGINNING_OF_TRANSACTIONS) &&
                    !message.Body.Contains(SET_BLANK_SPACE) &&
                    !message.Body.Contains(SPECIAL_END_OF_TRANSACTIONS))
                {
                    clean = Regex.Replace(message.Body, PATTERN, string.Empty);
                    message.Body = clean.Trim();
                }
            }

            return messages;
        }

        public List<Message> ClearAll(List<Message> messages)
        {
            foreach (var message in messages)
            {
                // The nested calls run innermost first: PATTERN, then the end, special-end and
                // beginning markers. Unlike the other methods, the result is not trimmed.
                var clean = Regex.Replace(
                                  Regex.Replace(
                                   Regex.Replace(
                                    Regex.Replace(
                                     message.Body, PATTERN, string.Empty), END_OF_TRANSACTIONS, string.Empty),
                                      SPECIAL_END_OF_TRANSACTIONS, string.Empty),
                        BEGINNING_OF_TRANSACTIONS, string.Empty);
                message.Body = clean;
            }

            return messages;
        }

        public void ClearHexCharacters(List<Message> messages)
        {
            foreach (var message in messages)
            {
                // The first pass removes the extended alternation. The second removes every
                // character outside tab, line feed, carriage return and the span from space to
                // U+FFFD, surrogate halves included. So any other control characters and U+FFFE
                // and U+FFFF are dropped, and both passes trim.
                var cleanFirstPass = Regex.Replace(message.Body, FIRST_CLEAN, string.Empty).Trim();
                message.Body = Regex.Replace(cleanFirstPass, SECOND_CLEAN, string.Empty).Trim();
            }
        }
        #endregion


        #region Private Methods


        #endregion

        #region Fields
        /// <summary>
        /// These strings are regular-expression patterns, not literals: each '|' separates
        /// alternatives, and every match is replaced with nothing.
        /// </summary>
        private static readonly string PATTERN = "\0|\n|\x1bG|\u001bd|\x01|\u001ba0|\x0B|\x1d!|\x11|\u001ba0|\x02|\x10|\x02";
        private static readonly string BEGINNING_OF_TRANSACTIONS = "\0\u001bd\0\u001ba0";
        private static readonly string END_OF_TRANSACTIONS = "\x1dV0";
        private static readonly string SPECIAL_END_OF_TRANSACTIONS = "\u001bd\x01\u001bd\0\u001bd\0\u001ba0";
        private static readonly string FIRST_CLEAN = "\0|\n|\x1bG|\u001bd|\x01|\u001ba0|\x0B|\x1d!|\x11|\u001ba0|\x02|\x10|\x02|\x1dV0|\u001bd|\u001ba0|\x01|\x1d|";
        private static readonly string SECOND_CLEAN = @"[^\x09\x0A\x0D\x20-\uD7FF\uE000-\uFFFD\uD800-\uDFFF]";
        private static readonly string SET_BLANK_SPACE = "\u001bd\x01\u001ba0";
        #endregion

    }
}
