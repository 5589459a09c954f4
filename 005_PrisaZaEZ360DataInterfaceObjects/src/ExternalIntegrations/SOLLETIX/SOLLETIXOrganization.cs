/*
 * Json.NET mapping for an organization; the JSON key "segmentation" maps to CustomerSegment.
 */
using Newtonsoft.Json;

namespace PrisaZa.EZ360DataInterface.Objects.ExternalIntegrations.SOLLETIX
{
	public class SOLLETIXOrganization
	{
		[JsonProperty("id")]
		public long Id { get; set; }

		[JsonProperty("name")]
		public string Name { get; set; }

		[JsonProperty("segmentation")]
		public string CustomerSegment { get; set; }
    }
}
