/*
 * Json.NET mapping for an address object in a SOLLETIX payload. Each JsonProperty attribute maps a
 * JSON key to a property with a different name, for example "address1" to Street and "phone1" to
 * Phone.
 */
using Newtonsoft.Json;

namespace PrisaZa.EZ360DataInterface.Objects.ExternalIntegrations.SOLLETIX
{
	public class SOLLETIXAddress
	{
		[JsonProperty("id")]
		public long Id { get; set; }

		[JsonProperty("address1")]
		public string Street { get; set; }

		[JsonProperty("city")]
		public string CityName { get; set; }

		[JsonProperty("state")]
		public string StateCode { get; set; }

		[JsonProperty("zip")]
		public string ZipCode { get; set; }

		[JsonProperty("country")]
		public string Country { get; set; }

		[JsonProperty("phone1")]
		public string Phone { get; set; }

		/// <summary>
		/// Nullable, so an address without coordinates deserializes to null rather than zero.
		/// </summary>
		[JsonProperty("latitude")]
		public float? Latitude { get; set; }

		[JsonProperty("longitude")]
		public float? Longitude { get; set; }
	}
}
