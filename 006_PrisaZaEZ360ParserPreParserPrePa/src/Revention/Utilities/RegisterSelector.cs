/*
 * Remembers pos and station numbers per source, parsed from Start POS or Logon messages, so that
 * events can be tagged with their register. The first details seen for a source are kept, and
 * later ones are ignored. A lookup for an unknown source falls back to a stored entry from another
 * source, or to null when nothing is stored.
 */
using PrisaZa.EZ360Parser.PreParser.PreParsers.Revention.Models;
using PrisaZa.BriteFen.Objects.Messages;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace PrisaZa.EZ360Parser.PreParser.PreParsers.Revention.Utilities
{
    internal class RegisterSelector
    {
        private readonly IDictionary<string, ReventionPos> _reventionPosSources = new Dictionary<string, ReventionPos>();
        public void SavePos(Message message)
        {
            var posDetail = GetReventionPosDetails(message);
            if (posDetail != null)
            {
                var source = message.Source.Split(':')[0];
                // Without this check Add would throw on a repeated source. With it, a later Logon
                // cannot replace an earlier Start POS entry.
                if (!_reventionPosSources.ContainsKey(source))
                {
                    _reventionPosSources.Add(source, posDetail);
                }
            }
        }

        public ReventionPos GetPos(string key)
        {
            if (_reventionPosSources.TryGetValue(key, out ReventionPos reventionPos))
            {
                return reventionPos;
            }

            // An unknown source borrows another source's register instead of getting null.
            return _reventionPosSources.Values.FirstOrDefault();
        }

        private static ReventionPos GetReventionPosDetails(Message message)
        {
            if (message.Body == null)
            {
                return null;
            }
            // Start POS is tested first, so a body containing both phrases is read with the pos
            // pattern.
            if (message.Body.Contains("Start POS"))
            {
                // A body with "Start POS" but no "Station<digits>" gives null. A
                // missing POS group gives an empty string.
                var matches = Regex.Matches(message.Body, @"(\S+ POS\W(?<PosNumber>[0-9]+)\W+)?(Station(?<StationNumber>[0-9]+))");
                if (matches.Count == 0)
                {
                    return null;
                }

                // Only the first match is used. For example, Start POS 3 Station12 gives PosNumber
                // 3 and StationNumber 12.
                return new ReventionPos
                {
                    Pos = matches[0].Groups["PosNumber"]?.Value,
                    Station = matches[0].Groups["StationNumber"]?.Value
                };
            }
            else if (message.Body.Contains("Logon"))
            {
                // Logon Station7 gives station 7.
                var matches = Regex.Matches(message.Body, @"(Logon\W+)?(Station(?<StationNumber>[0-9]+))");
                if (matches.Count == 0)
                {
                    return null;
                }

                // Pos stays null here, unlike the empty string a missing group gives above; the
                // XML writer turns null into an empty attribute.
                return new ReventionPos
                {
                    Station = matches[0].Groups["StationNumber"]?.Value
                };
            }
            return null;
        }
    }
}
