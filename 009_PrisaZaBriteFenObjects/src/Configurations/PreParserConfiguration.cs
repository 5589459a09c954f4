/*
 * Holds the startup settings for a parser process: identity, connection strings, service
 * endpoints, timer and batching values, hub settings and text overlay options. Most required
 * settings carry a Verify attribute that names unsupported values and a default, and this class
 * does no checking itself. The constructor creates only RegisterIdCameraNumberMatching, and the
 * other dictionaries stay null until set.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using PrisaZa.BriteFen.Objects.Parsers;

namespace PrisaZa.BriteFen.Objects.Configurations
{
    public class PreParserConfiguration
    {
        /// <summary>
        /// JsonIgnore keeps this flag out of both serialisation and deserialisation, so it only
        /// reflects changes made in memory.
        /// </summary>
        [JsonIgnore]
        public bool IsChanged { get; set; }

        public bool AutoRecognize { get; set; }

        /// <summary>
        /// The unsupported values and defaults are written as strings even for numeric and enum
        /// properties, such as "0" for ProcessID.
        /// </summary>
        [Verify(Necessary = true, NotSupportedValues = new object[] { "0" }, Default = "1234567890")]
        public long ProcessID { get; set; }

        /// <summary>
        /// UNKNOWN is listed as unsupported, which is the same ParserType a new MessageReference
        /// starts with.
        /// </summary>
        [Verify(Necessary = true, NotSupportedValues = new object[] { "UNKNOWN" }, Default = "SICOM")]
        public ParserType ParserType { get; set; }

        /// <summary>
        /// An empty string is the only unsupported value listed for the connection strings and
        /// endpoint addresses below, and null is not listed.
        /// </summary>
        [Verify(Necessary = true, NotSupportedValues = new object[] { "" }, Default = "Data Source = .\\EZ360; User ID = BriteFen; Password = <password>; Initial Catalog = EZ360Objects;")]
        public string ObjectsConnectionString { get; set; }

        [Verify(Necessary = true, NotSupportedValues = new object[] { "" }, Default = "Data Source = .\\EZ360; User ID = BriteFen; Password = <password>; Initial Catalog = EZ360Communication;")]
        public string CommunicationConnectionString { get; set; }

        [Verify(Necessary = true, NotSupportedValues = new object[] { "" }, Default = "Data Source = .\\SQLEXPRESS; User ID = sa; Password = <password>; Initial Catalog = EZPOSParser;")]
        public string EZPOSParserConnectionString { get; set; }

        [Verify(Necessary = true, NotSupportedValues = new object[] { "" }, Default = "Data Source = .\\EZ360; User ID = BriteFen; Password = <password>; Initial Catalog = EZ360Video;")]
        public string VideoConnectionString { get; set; }

        [Verify(Necessary = true, NotSupportedValues = new object[] { "" }, Default = "http://data-us-ps1.dataservice.example/PS1/EZ360DataInterface/Api/Transactions")]
        public string TransactionWebservice { get; set; }

        [Verify(Necessary = true, NotSupportedValues = new object[] { "" }, Default = "http://data-us-ps1.dataservice.example/PS1/EZ360DataInterface/Api/Actions")]
        public string ActionWebservice { get; set; }

        [Verify(Necessary = true, NotSupportedValues = new object[] { "" }, Default = "http://data-us-ps1.dataservice.example/PS1/EZ360DataInterface/Api/CashOperations")]
        public string CashOperationWebservice { get; set; }

        [Verify(Necessary = true, NotSupportedValues = new object[] { "" }, Default = "http://data-us-ps1.dataservice.example/PS1/EZ360DataInterface/Api/TimeClocks")]
        public string TimeClockWebservice { get; set; }

        [Verify(Necessary = true, NotSupportedValues = new object[] { "" }, Default = "http://data-us-ps1.dataservice.example/PS1/EZ360DataInterface/Api/Data")]
        public string DataWebservice { get; set; }

        [Verify(Necessary = true, NotSupportedValues = new object[] { "" }, Default = "http://data-us-ps1.dataservice.example/PS1/EZ360DataInterface/Api/Reports")]
        public string ReportWebservice { get; set; }

        /// <summary>
        /// For every timing and batching value below, 0 is the value listed as unsupported.
        /// </summary>
        [Verify(Necessary = true, NotSupportedValues = new object[] { "0" }, Default = "500")]
        public int TimerInterval { get; set; }

        [Verify(Necessary = true, NotSupportedValues = new object[] { "0" }, Default = "30")]
        public int DatabaseTimeout { get; set; }

        [Verify(Necessary = true, NotSupportedValues = new object[] { "0" }, Default = "10")]
        public int DatabaseTimeoutInterval { get; set; }

        [Verify(Necessary = true, NotSupportedValues = new object[] { "0" }, Default = "10")]
        public int DelayAfterDatabaseError { get; set; }

        [Verify(Necessary = true, NotSupportedValues = new object[] { "0" }, Default = "40")]
        public int DelayDeleteNotServedTransaction { get; set; }

        [Verify(Necessary = true, NotSupportedValues = new object[] { "0" }, Default = "500")]
        public int Rows { get; set; }

        [Verify(Necessary = true, NotSupportedValues = new object[] { "0" }, Default = "1000")]
        public int SenderTimerInterval { get; set; }

        [Verify(Necessary = true, NotSupportedValues = new object[] { "0" }, Default = "25")]
        public int MaxRowsToSend { get; set; }

        [Verify(Necessary = true, NotSupportedValues = new object[] { "0" }, Default = "250")]
        public int MaxSenderQueues { get; set; }
        
        /// <summary>
        /// Has no Verify attribute, so it stays false unless configured. The same holds for
        /// UseWebSocket and the text overlay flags below, except TO_UseOldSystem, which starts
        /// true.
        /// </summary>
        public bool CompressWebRequest { get; set; }
        
        [Verify(Necessary = true, NotSupportedValues = new object[] { "" }, Default = "http://localhost:9000/")]
        public string ControlCenterServiceURL { get; set; }

        [Verify(Necessary = true, NotSupportedValues = new object[] { "" }, Default = "Service")]
        public string HubName { get; set; }

        [Verify(Necessary = true, NotSupportedValues = new object[] { "0" }, Default = 3)]
        public int HubReconnectionTries { get; set; }

        [Verify(Necessary = true, NotSupportedValues = new object[] { "0" }, Default = 12)]
        public int HubReconnectionDelay { get; set; }

        public bool UseWebSocket { get; set; }

        public bool EnableLocalLiveTextOverlay { get; set; }

        /// <summary>
        /// Property initialisers supply these values when the JSON omits them: camera 1, line
        /// length 45, 15 lines and a display span of 15.
        /// </summary>
        public bool TO_UseOldSystem { get; set; } = true;
        public short DefaultCameraNumber { get; set; } = 1;
        public short TextOverlayMaxLineLength { get; set; } = 45;
        public short TextOverlayMaxLinesCount { get; set; } = 15;
        public short TextOverlayDisplayTimeSpan { get; set; } = 15;

        public int SynchronizationIntervalMinutes { get; set; } = 30;

        /// <summary>
        /// Maps a register ID string to a camera number, using short like
        /// TextOverlayMessage.CameraNumber.
        /// </summary>
        public Dictionary<string, short> RegisterIdCameraNumberMatching { get; set; }

        /// <summary>
        /// The constructor does not create this dictionary, so it is null until assigned or read
        /// from JSON, and the same applies to the next one.
        /// </summary>
        public Dictionary<string, bool> LocalLiveTOSettings { get; set; }

        public Dictionary<string, bool> LocalLiveTODataGroupSettings { get; set; }

        public bool EnableLocalHistoricalTextOverlay { get; set; }

        public PreParserConfiguration() 
        { 
            // Starting with an empty dictionary means a configuration without this section still
            // has an empty map. Newtonsoft adds JSON entries into this existing instance by
            // default.
            RegisterIdCameraNumberMatching = new Dictionary<string, short>();
        }

        public override string ToString()
        {
            return $"[{GetType().Name}: ProcessID={ProcessID}, ParserType={ParserType}, Rows={Rows}]";
        }
    }
}
