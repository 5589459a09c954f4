/*
 * Carries the location, cancellation token source and configuration together as one settable
 * object for the message parser.
 */
using PrisaZa.BriteFen.Objects.Locations;
using System.Threading;
using PrisaZa.BriteFen.Objects.Configurations;
using PrisaZa.EZ360Parser.PreParser.PreParsers.RadiantDTT.Parsing.Models.Parameters.Interfaces;

namespace PrisaZa.EZ360Parser.PreParser.PreParsers.RadiantDTT.Parsing.Models.Parameters
{
	class MessageParserParameters : IMessageParserParameters
	{
		public Location Location { get; set; }

		public CancellationTokenSource CancellationTokenSource { get; set; }

		public PreParserConfiguration Configuration { get; set; }
	}
}
