/*
 * Json.NET mapping for a brand object with an id and a name.
 */
using Newtonsoft.Json;

namespace PrisaZa.EZ360DataInterface.Objects.ExternalIntegrations.SOLLETIX
{
	public class SOLLETIXBrand
	{
		[JsonProperty("id")]
		public long Id { get; set; }

		[JsonProperty("name")]
		public string Name { get; set; }
	}
}
