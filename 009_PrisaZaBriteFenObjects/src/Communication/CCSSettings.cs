/*
 * Holds the hub connection settings: hub name, server URLs, reconnection counts and delays,
 * service name and version, and whether to use WebSockets. Every member is a plain get/set
 * property whose default sits in its backing field, and no value is checked.
 */
namespace PrisaZa.BriteFen.Objects.Communication
{
    public class CCSSettings
    {
        private string hubName = "Service";
        public string HubName
        {
            get { return hubName; }
            set { hubName = value; }
        }

        private string serverUrl = string.Empty;
        public string ServerUrl
        {
            get { return serverUrl; }
            set { serverUrl = value; }
        }

        private string optionalServerUrl = string.Empty;
        public string OptionalServerUrl
        {
            get { return optionalServerUrl; }
            set { optionalServerUrl = value; }
        }
        private string optionalServerUrlExtended = string.Empty;
        public string OptionalServerUrlExtended
        {
            get { return optionalServerUrlExtended; }
            set { optionalServerUrlExtended = value; }
        }

        /// <summary>
        /// The defaults of 3 here and 12 below match the Verify defaults for the same-named
        /// properties in PreParserConfiguration.
        /// </summary>
        private int hubReconnectionTries = 3;
        public int HubReconnectionTries
        {
            get { return hubReconnectionTries; }
            set { hubReconnectionTries = value; }
        }

        private int hubReconnectionDelay = 12;
        public int HubReconnectionDelay
        {
            get { return hubReconnectionDelay; }
            set { hubReconnectionDelay = value; }
        }

        /// <summary>
        /// This is the backing field for ReconnectingDelayTime even though the names differ, and it
        /// defaults to 100000.
        /// </summary>
        private int reconnectionDelayTime = 100000;
        public int ReconnectingDelayTime
        {
            get { return reconnectionDelayTime; }
            set { reconnectionDelayTime = value; }
        }

        private string serviceName = "EZ360Parser";
        public string ServiceName
        {
            get { return serviceName; }
            set { serviceName = value; }
        }

        /// <summary>
        /// The version is kept as a string and defaults to "0".
        /// </summary>
        private string serviceVersion = "0";
        public string ServiceVersion
        {
            get { return serviceVersion; }
            set { serviceVersion = value; }
        }

        private bool useWebSocket = true;

        public bool UseWebSocket
        {
            get { return useWebSocket; }
            set { useWebSocket = value; }
        }

        /// <summary>
        /// This is the only auto-property here, so it starts at 0.
        /// </summary>
        public int SendAttempt { get; set; }
    }
}
