/*
 * Flat description of one token pattern: its language, type, pattern text, order, and the
 * IsMessage and IsExistManyTimes flags, with no logic beyond ToString.
 */
namespace PrisaZa.BriteFen.Objects.Tokens
{
	public class TokenDescription
	{
		public string Language { get; set; }
		public TokenType Type { get; set; }
		public string Pattern { get; set; }
		public int Order { get; set; }
		public bool IsMessage { get; set; }
		public bool IsExistManyTimes { get; set; }

		public override string ToString()
		{
			return $"[{GetType().Name}: Language={Language}, Type={Type}, IsMessage={IsMessage}, Pattern={Pattern}, IsExistManyTimes={IsExistManyTimes}, Order={Order}]";
		}
	}
}
