/*
 * Json.NET mapping for a controller entry. It uses public fields rather than properties, and the
 * JSON "id" key is parsed into a Guid.
 */
using System;
using Newtonsoft.Json;

namespace PrisaZa.EZ360DataInterface.Objects.ExternalIntegrations.SOLLETIX
{
    public class SOLLETIXController
    {
        [JsonProperty("id")]
        public Guid ControllerGuid;

        [JsonProperty("logmein_id")]
        public string LogmeinIdentifier;

        [JsonProperty("cname")]
        public string ControllerName;

        [JsonProperty("machine_name")]
        public string MachineName;
    }
}
