/*
 * Json.NET mapping for one location record in a SOLLETIX payload. It nests an address, an
 * organization, a brand and an array of controllers. The [Required] attributes come from
 * DataAnnotations, so they take effect only where a validator checks them. Some members are public
 * fields rather than properties.
 */
using System;
using Newtonsoft.Json;
using System.ComponentModel.DataAnnotations;

	namespace PrisaZa.EZ360DataInterface.Objects.ExternalIntegrations.SOLLETIX
	{
		public class SOLLETIXLocation
		{
			/// <summary>
			/// Required members use nullable types. A missing JSON value therefore stays null and
			/// fails the Required check; a plain long would default to 0 and pass.
			/// </summary>
			[Required]
			[JsonProperty("id")]
			public long? GlobalId { get; set; }

			[Required]
			[JsonProperty("guid")]
			public Guid? LocationGuid { get; set; }

			[Required]
			[JsonProperty("franchise_number")]
			public string StoreNumber { get; set; }

			[Required]
			[JsonProperty("status")]
			public bool? IsActive { get; set; }

			[JsonProperty("lockdown")]
			public bool? IsLockedDown;

			[JsonProperty("payment_status_id")]
			public long? PaymentStatusId;

			[JsonProperty("sedona_site_id")]
			public long? SedonaSiteId;

			[JsonProperty("address")]
			public SOLLETIXAddress Address { get; set; }

			[Required]
			[JsonProperty("organization")]
			public SOLLETIXOrganization Organization { get; set; }

			[Required]
			[JsonProperty("brand")]
			public SOLLETIXBrand Brand { get; set; }

			[JsonProperty("time_zone")]
			public string TimezoneName;

			[JsonProperty("panel_type")]
			public string PanelType;

			[JsonProperty("controllers")]
			public SOLLETIXController[] Controllers { get; set; }
		}
	}
