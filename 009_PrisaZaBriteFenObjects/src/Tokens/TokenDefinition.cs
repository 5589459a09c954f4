/*
 * Recognises one token type in text using one or more regular expressions, kept in order of their
 * integer keys. IsMatch tests whether any pattern matches. Match fills a TokenData from the first
 * pattern that does. The single-pattern constructors store their pattern under key 0.
 */
namespace PrisaZa.BriteFen.Objects.Tokens
{
    using System.Collections.Generic;
    using System.Linq;
    using System.Text.RegularExpressions;

    public class TokenDefinition
    {
        /// <summary>
        /// Patterns are tried in ascending key order, whatever order the patterns dictionary had.
        /// </summary>
        private readonly SortedList<int, Regex> regexes = new SortedList<int, Regex>();

		public TokenDefinition(TokenType type, string language, string pattern)
			: this(type, language, new Dictionary<int, string>() { {0, pattern } }, false)
        { }

		public TokenDefinition(TokenType type, string language, string pattern, bool isExistManyTimes)
			: this(type, language, new Dictionary<int, string>() { { 0, pattern } }, isExistManyTimes)
		{ }

		public TokenDefinition(TokenType type, string language, Dictionary<int, string> patterns, bool isExistManyTimes)
        {
            Type = type;
			Language = language;
			IsExistManyTimes = isExistManyTimes;

            foreach(var pair in patterns)
            {
                var position = pair.Key;
                var pattern = pair.Value;
                // Singleline lets '.' match line breaks, so one pattern can span a multi-line
                // token.
                var regex = new Regex(pattern, RegexOptions.Singleline);
                regexes.Add(position, regex);
            }
        }

		public TokenType Type { get; }
		public string Language { get; }
		public bool IsExistManyTimes { get; }

		public bool IsMatch(string input)
        {
            var result = false;
            // Both branches return true when any regex matches. With no patterns at all, the
            // result is false.
            if (regexes.Count == 1)
            {
                result = regexes.First().Value.IsMatch(input);
            }
            else  // format for Multi-line tokens
            {
                foreach (var regex in regexes.Values)
                {
                    if (regex.IsMatch(input))
                    {
                        result = true;
                        break;
                    }
                }
            }
            return result;
		}

		public bool Match(TokenData td)
        {
            var result = false;

            foreach (var regex in regexes.Values)
            {
                var match = regex.Match(td.Line);
                if (match.Success)
                {
                    td.TokenType = Type;
                    // Group "0" is the whole match and is skipped. Unnamed groups would still
                    // appear under their numbers, such as "1".
                    var groupNames = regex.GetGroupNames().Where(n => n != "0");
                    foreach (var groupName in groupNames)
                    {
                        string value = match.Groups[groupName].Value.Trim();
                        // Values are trimmed, empty captures are skipped and existing keys are
                        // kept, so data from an earlier match on the same TokenData wins. Example:
                        // (?<id>\d+)\s+(?<name>.*) on "12  Bob " stores id=12 and name=Bob.
                        if (value.Length > 0 && !td.Data.ContainsKey(groupName))
						{
                            td.Data.Add(groupName, value);
                        }
                    }
                    result = true;
                    break;
                }
            }
			return result;
		}

		public override string ToString()
		{
			return $"[{GetType().Name}: Type={Type}, Language={Language}, IsExistManyTimes={IsExistManyTimes}, regexes=[{regexes.Count}]]";
		}
	}
}
