/*
 * Result of matching one line: the token type found and the named values captured from it.
 */
namespace PrisaZa.BriteFen.Objects.Tokens
{
	using System.Collections.Generic;

    public class TokenData
    {
		public IDictionary<string, string> Data { get; } = new Dictionary<string, string>();
		public TokenType TokenType { get; set; }
		public string Line { get; set; }

		/// <summary>
		/// Returns an empty string for a missing key instead of throwing.
		/// </summary>
		public string GetData(string key)
        {
			string result = string.Empty;
			if (Data.ContainsKey(key)) result = Data[key];
			return result;
		}

		public override string ToString()
        {
			return $"[{GetType().Name}: TokenType={TokenType}, Line={Line}, Data=[{Data.Count}]]";
		}
    }
}
