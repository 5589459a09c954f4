/*
 * Holds one parser's settings as read from JSON, where any setting may be absent, and feeds each
 * value into the inherited ParserConfiguration. Each public setter keeps the raw, possibly null
 * value in a private field and writes a converted, non-null value into the base member of the same
 * name, so null here means "not configured" while the base always holds something usable.
 * CompleteFromGeneral fills unset values from a general configuration and then from the private
 * defaults, merging nested objects. Correct fills them from the defaults alone. Both derive
 * missing connection strings from the connection patterns.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PrisaZa.BriteFen.Objects;
using PrisaZa.BriteFen.Objects.Parsers;
using Newtonsoft.Json;
using NLog;

namespace PrisaZa.BriteFen.Objects.Configurations
{
	/// <summary>
	/// Most public properties carry NullValueHandling.Ignore, so Json.NET skips nulls when writing
	/// and when reading. A partial JSON document therefore leaves the absent settings null until
	/// CompleteFromGeneral or Correct runs.
	/// </summary>
	public class ParserPreConfiguration : ParserConfiguration
	{
		/// <summary>
		/// Fallback patterns with every part set to an empty string, used when neither this object
		/// nor the general one has patterns.
		/// </summary>
		private DBConnectionPatterns DBConnectionPatternsDefault { get; } = new DBConnectionPatterns
		{
			PatternConnectionString = new PatternConnectionString
			{
				Server = string.Empty,
				User = string.Empty,
				Password = string.Empty
			},
			ArchiveCatalog = string.Empty,
			CommunicationCatalog = string.Empty,
			LaborCatalog = string.Empty,
			ObjectsCatalog = string.Empty,
			SalesCatalog = string.Empty,
			ReportsCatalog = string.Empty,
			ApplicationsCatalog = string.Empty,
			ControllersCatalog = string.Empty,
			CacheCatalog = string.Empty,
			OLAPCatalog = string.Empty
		};

		/// <summary>
		/// Fallback connection strings, all empty, for the nine connections named here;
		/// CacheConnectionString and OLAPConnectionString are not set by this initializer. Correct
		/// assigns this instance itself, so SetDBConnectionsFromPatterns then fills this same
		/// object.
		/// </summary>
		private DBConnections DBConnectionsDefault { get; } = new DBConnections
		{
			ArchiveConnectionString = string.Empty,
			CommunicationConnectionString = string.Empty,
			LaborConnectionString = string.Empty,
			ObjectsConnectionString = string.Empty,
			SalesConnectionString = string.Empty,
			ReportsConnectionString = string.Empty,
			ApplicationsConnectionString = string.Empty,
			ControllersConnectionString = string.Empty,
			AlertsConnectionString = string.Empty
		};

		/// <summary>
		/// Last-resort values for the matching nullable properties, applied only when both this
		/// object and the general configuration leave a property null. For example, TimerInterval
		/// falls back to 1000 and DatabaseConnectionTries to 3.
		/// </summary>
		private int TimerIntervalDefault { get; } = 1000;
		private int MaxReprocessNotificationDaysDiffDefault = 30;
		private int DatabaseTimeoutDefault { get; } = 60;
		private int DatabaseTimeoutIntervalDefault { get; } = 10;
		private int DatabaseConnectionTriesDefault { get; } = 3;
		private int DelayAfterDatabaseErrorDefault { get; } = 100;
		private int ParsingIntervalDefault { get; } = 1000;
		private int WaitingIntervalDefault { get; } = 10;

		private int DeletePreservedTransactionsAfterDefault { get; } = 24;

		/// <summary>
		/// Negative fallback: VideoTimeOffset becomes -10 when no configuration sets it.
		/// </summary>
		private int VideoTimeOffsetDefault { get; } = -10;

		/// <summary>
		/// Fresh, empty message settings, one per message group, used when neither side supplies
		/// that group. The Actions setter also hands ActionsDefault to the base when it is given
		/// null.
		/// </summary>
		private MessagePreConfig ActionsDefault { get; } = new MessagePreConfig();
		private MessagePreConfig CashOperationsDefault { get; } = new MessagePreConfig();
		private MessagePreConfig TimeClocksDefault { get; } = new MessagePreConfig();
		private MessagePreConfig TransactionsDefault { get; } = new MessagePreConfig();
		private MessagePreConfig DataDefault { get; } = new MessagePreConfig();
		private MessagePreConfig ReportsDefault { get; } = new MessagePreConfig();

		/// <summary>
		/// An empty sequence, so DBNotifications is not left null once either completion method has
		/// run.
		/// </summary>
		private IEnumerable<DBNotificationElement> DBNotificationsDefault { get; } = Enumerable.Empty<DBNotificationElement>();

		private string ControlCenterServiceURLDefault { get; } = "CCS_URL";
		private string HubNameDefault { get; } = "Controller";
		private int HubReconnectionTriesDefault { get; } = 3;
		private int HubReconnectionDelayDefault { get; } = 12;
		private int ReconnectingDelayTimeDefault { get; } = 100000;

		/// <summary>
		/// Dumper and pusher fallbacks. Both are disabled, so a configuration that never mentions
		/// them turns neither on.
		/// </summary>
		private TransactionDumperConfiguration TransactionDumperConfigurationDefault { get; } = new TransactionDumperConfiguration
		{
			DumpFolderPath = "",
			Enabled = false
		};
		private DeepBIPusherConfiguration PusherConfigurationDefault { get; } = new DeepBIPusherConfiguration
		{
			PushingInterval = 60000,
			MaxJsonMessageSize = 5,
			Enabled = false
		};

		/// <summary>
		/// Plain fields rather than getter-only properties; both accepting ranges fall back to -1.
		/// </summary>
		private int PastDaysAcceptingRangeDefault = -1;
		private int FutureDaysAcceptingRangeDefault = -1;

		/// <summary>
		/// Leaves every property null. Because this overload exists, a call with no arguments binds
		/// here rather than to the optional-argument overload. Json.NET also uses it, so
		/// deserialized objects start fully unset.
		/// </summary>
		public ParserPreConfiguration() { }

		/// <summary>
		/// With initialize true, creates empty nested objects so callers can set their members
		/// directly, while scalar settings stay null. Each assignment goes through the setters, so
		/// the base members receive the same objects. With false it behaves like the parameterless
		/// constructor.
		/// </summary>
		public ParserPreConfiguration(bool initialize = false)
		{
			if (initialize)
			{
				this.DBConnectionPatterns = new DBConnectionPatterns
				{
					PatternConnectionString = new PatternConnectionString()
				};
				this.DBConnections = new DBConnections();
				this.Actions = new MessagePreConfig();
				this.CashOperations = new MessagePreConfig();
				this.TimeClocks = new MessagePreConfig();
				this.Transactions = new MessagePreConfig();
				this.Data = new MessagePreConfig();
				this.Reports = new MessagePreConfig();
				DBNotifications = Enumerable.Empty<DBNotificationElement>();
				this.TransactionDumperConfiguration = new TransactionDumperConfiguration();
				PusherConfiguration = new DeepBIPusherConfiguration();
			}
		}

		/// <summary>
		/// Excluded from JSON by JsonIgnore, so it never round-trips through a saved configuration.
		/// </summary>
		[JsonIgnore]
		public bool IsChanged { get; set; }

		/// <summary>
		/// Unlike the other settings it has no backing field and writes nothing to the base.
		/// </summary>
		[JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
		public bool? IsGeneralConfiguration { get; set; }

		private string processID;
		/// <summary>
		/// The setter parses the text as a 64-bit integer into the base ProcessID and stores that
		/// value's ToString, so the getter returns a normalized number. For example, " +042"
		/// becomes "42", and null becomes "0" because Convert.ToInt64 returns 0 for null.
		/// Non-numeric text throws FormatException and out-of-range text throws OverflowException,
		/// which surfaces during deserialization.
		/// </summary>
		[JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
		public string ProcessID
        {
			get => processID;
			set
            {
				base.ProcessID = Convert.ToInt64(value);
				processID = base.ProcessID.ToString();
            }
        }

		/// <summary>
		/// No initializer, so it holds the enum's zero value.
		/// </summary>
		private ParserType ParserTypeDefault { get; }

		private ParserType? parserType;
		/// <summary>
		/// The getter returns the filtered value: anything that is not a defined ParserType member
		/// is stored as null, and the base receives 0. For example, a value of 99 cast to
		/// ParserType gives null here and 0 in the base, the same result as setting null.
		/// </summary>
		[JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
		public ParserType? ParserType
		{
			get => parserType;
			set
			{
				parserType = SetCorrectParserType(value);
				// SetCorrectParserType runs a second time for the base copy. It has no side
				// effects, so both calls agree.
				base.ParserType = SetCorrectParserType(value) ?? 0;
			}
		}

		/// <summary>
		/// Fallback for Enabled, so a parser that no configuration enables stays disabled.
		/// </summary>
		private bool EnabledDefault { get; } = false;

		private bool? enabled;
		/// <summary>
		/// Null is kept as null here but becomes false in the base, because Convert.ToBoolean
		/// returns false for a null object. The other nullable bool and int setters below follow
		/// the same pattern, with Convert.ToInt32 turning null into 0.
		/// </summary>
		[JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
		public bool? Enabled
		{
			get => enabled;
			set
			{
				enabled = value;
				base.Enabled = Convert.ToBoolean(value);
			}
		}

		/// <summary>
		/// A plain auto-property that is never passed to the base. It is read only when connection
		/// strings are derived, so it must be non-null before SetDBConnectionsFromPatterns runs.
		/// </summary>
		[JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
		public DBConnectionPatterns DBConnectionPatterns { get; set; }

		private DBConnections dbConnections;
		/// <summary>
		/// Passes the same reference to the base, so in-place changes such as those made by
		/// SetDBConnectionsFromPatterns are visible through both.
		/// </summary>
		[JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
		public DBConnections DBConnections {
			get => dbConnections;
			set
			{
				dbConnections = value;
				base.DBConnections = value;
			}
		}

		/// <summary>
		/// No initializer, so it is null. A DataInterfaceUri that no configuration sets is still
		/// null after either completion method.
		/// </summary>
		private string DataInterfaceUriDefault { get; }

		private string dataInterfaceUri;
		[JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
		public string DataInterfaceUri
		{
			get => dataInterfaceUri;
			set
			{
				dataInterfaceUri = value;
				base.DataInterfaceUri = value;
			}
		}

		private int? timerInterval;
		/// <summary>
		/// Null reaches the base as 0 through Convert.ToInt32, so reading the base before
		/// completion yields 0 rather than the 1000 fallback.
		/// </summary>
		[JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
		public int? TimerInterval {
			get => timerInterval;
			set
			{
				timerInterval = value;
				base.TimerInterval = Convert.ToInt32(value);
			}
		}

		private int? maxReprocessNotificationDaysDiff;
		[JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
		public int? MaxReprocessNotificationDaysDiff
        {
			get => maxReprocessNotificationDaysDiff;
			set
            {
				maxReprocessNotificationDaysDiff = value;
				base.MaxReprocessNotificationDaysDiff = Convert.ToInt32(value);
			}
        }

		private int? databaseTimeout;
		[JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
		public int? DatabaseTimeout
		{
			get => databaseTimeout;
			set {
				databaseTimeout = value;
				base.DatabaseTimeout = Convert.ToInt32(value);
			}
		}

		private int? databaseTimeoutInterval;
		[JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
		public int? DatabaseTimeoutInterval
		{
			get => databaseTimeoutInterval;
			set {
				databaseTimeoutInterval = value;
				base.DatabaseTimeoutInterval = Convert.ToInt32(value);
			}
		}

		private int? databaseConnectionTries;
		[JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
		public int? DatabaseConnectionTries
		{
			get => databaseConnectionTries;
			set {
				databaseConnectionTries = value;
				base.DatabaseConnectionTries = Convert.ToInt32(value);
			}
		}

		private int? delayAfterDatabaseError;
		[JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
		public int? DelayAfterDatabaseError
		{
			get => delayAfterDatabaseError;
			set {
				delayAfterDatabaseError = value;
				base.DelayAfterDatabaseError = Convert.ToInt32(value);
			}
		}

		private int? parsingInterval;
		[JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
		public int? ParsingInterval
		{
			get => parsingInterval;
			set {
				parsingInterval = value;
				base.ParsingInterval = Convert.ToInt32(value);
			}
		}

		private int? waitingInterval;
		[JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
		public int? WaitingInterval
		{
			get => waitingInterval;
			set
			{
				waitingInterval = value;
				base.WaitingInterval = Convert.ToInt32(value);
			}
		}

		private bool EnablePreserveSavedTransactionsDefault { get; } = false;

		private bool? enablePreserveSavedTransactions;
		[JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
		public bool? EnablePreserveSavedTransactions
		{
			get => enablePreserveSavedTransactions;
			set
			{
				enablePreserveSavedTransactions = value;
				base.EnablePreserveSavedTransactions = Convert.ToBoolean(value);
			}
		}

		private int? deletePreservedTransactionsAfter;
		[JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
		public int? DeletePreservedTransactionsAfter
		{
			get => deletePreservedTransactionsAfter;
			set
			{
				deletePreservedTransactionsAfter = value;
				base.DeletePreservedTransactionsAfter = Convert.ToInt32(value);
			}
		}

		private int? videoTimeOffset;
		[JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
		public int? VideoTimeOffset
		{
			get => videoTimeOffset;
			set
			{
				videoTimeOffset = value;
				base.VideoTimeOffset = Convert.ToInt32(value);
			}
		}

		private int TextOverlayVideoTimeOffsetDefault { get; } = 0;

		private int? textOverlayVideoTimeOffset;
		[JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
		public int? TextOverlayVideoTimeOffset
		{
			get => textOverlayVideoTimeOffset;
			set
			{
				textOverlayVideoTimeOffset = value;
				base.TextOverlayVideoTimeOffset = Convert.ToInt32(value);
			}
		}

		private MessagePreConfig actions;
		/// <summary>
		/// Unlike the other message groups, a null value makes the base fall back to
		/// ActionsDefault, while the getter here still returns null.
		/// </summary>
		[JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
		public MessagePreConfig Actions
		{
			get => actions;
			set
			{
				actions = value;
				base.Actions = value ?? ActionsDefault;
			}
		}

        private MessagePreConfig cashOpertions;
		/// <summary>
		/// Null is passed to the base unchanged, unlike Actions.
		/// </summary>
		[JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
		public MessagePreConfig CashOperations
		{
			get => cashOpertions;
			set
			{
				cashOpertions = value;
				base.CashOperations = value;
			}
		}

		private MessagePreConfig timeClocks;
		[JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
		public MessagePreConfig TimeClocks
		{
			get => timeClocks;
			set
			{
				timeClocks = value;
				base.TimeClocks = value;
			}
		}

		private MessagePreConfig transactions;
		[JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
		public MessagePreConfig Transactions
		{
			get => transactions;
			set
			{
				transactions = value;
				base.Transactions = value;
			}
		}

		private MessagePreConfig data;
		[JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
		public MessagePreConfig Data
		{
			get => data;
			set
			{
				data = value;
				base.Data = value;
			}
        }

		private MessagePreConfig reports;
		[JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
		public MessagePreConfig Reports
		{
			get => reports;
			set
			{
				reports = value;
				base.Reports = value;
			}
		}

		/// <summary>
		/// IdentificationPrefixDefault and IdentificationNumberDefault have no initializer, so
		/// falling back to them stores null.
		/// </summary>
		private string IdentificationPrefixDefault { get; }

		private string identificationPrefix;
		[JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
		public string IdentificationPrefix
		{
			get => identificationPrefix;
			set
			{
				identificationPrefix = value;
				base.IdentificationPrefix = value;
			}
		}

		private string IdentificationNumberDefault { get; }

		private string identificationNumber;
		[JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
		public string IdentificationNumber
		{
			get => identificationNumber;
			set {
				identificationNumber = value;
				base.IdentificationNumber = value;
			}
        }

		private IEnumerable<DBNotificationElement> dbNotifications;
		/// <summary>
		/// The same sequence object goes to the base. MergeDBNotifications replaces it with a new
		/// list rather than editing it in place.
		/// </summary>
		[JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
		public IEnumerable<DBNotificationElement> DBNotifications
		{
			get => dbNotifications;
			set
			{
				dbNotifications = value;
				base.DBNotifications = value;
			}
		}

		private bool EnableNewDataNotificationsDefault { get; } = false;

		private bool? enableNewDataNotifications;
		[JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
		public bool? EnableNewDataNotifications
        {
			get => enableNewDataNotifications;
			set
            {
				enableNewDataNotifications = value;
				base.EnableNewDataNotifications = Convert.ToBoolean(value);
            }
        }

		private string controlCenterServiceURL;
		[JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
		public string ControlCenterServiceURL
        {
			get => controlCenterServiceURL;
			set {
				controlCenterServiceURL = value;
				base.ControlCenterServiceURL = value;
            }
        }

		private string hubName;
		[JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
		public string HubName
        {
			get => hubName;
			set {
				hubName = value;
				base.HubName = value;
            }
        }

		private int? hubReconnectionTries;
		[JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
		public int? HubReconnectionTries {
			get => hubReconnectionTries;
			set
			{
				hubReconnectionTries = value;
				base.HubReconnectionTries = Convert.ToInt32(value);
			}
		}

		private int? hubReconnectionDelay;
		[JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
		public int? HubReconnectionDelay {
			get => hubReconnectionDelay;
			set
			{
				hubReconnectionDelay = value;
				base.HubReconnectionDelay = Convert.ToInt32(value);
			}
        }

        private int? reconnectionDelayTime;
		[JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
		public int? ReconnectingDelayTime {
			get => reconnectionDelayTime;
			set {
				reconnectionDelayTime = value;
				base.ReconnectingDelayTime = Convert.ToInt32(value);
            }
        }

		/// <summary>
		/// No initializer, so UseWebSocket falls back to false.
		/// </summary>
		private bool UseWebSocketDefault { get; }

        private bool? useWebSocket;
		[JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
		public bool? UseWebSocket
        {
			get => useWebSocket;
			set {
				useWebSocket = value;
				base.UseWebSocket = Convert.ToBoolean(value);
			}
        }

		private bool IsTextOverlaySupportedDefault { get; } = false;

		private bool? isTextOverlaySupported;
		[JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
		public bool? IsTextOverlaySupported
        {
			get => isTextOverlaySupported;
			set
            {
				isTextOverlaySupported = value;
				base.IsTextOverlaySupported = Convert.ToBoolean(value);
            }
        }

		private bool ForceSendMessageFDVUnitDefault { get; } = false;

		private bool? forceSendMessageFDVUnit;
		[JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
		public bool? ForceSendMessageFDVUnit
		{
			get => forceSendMessageFDVUnit;
			set
			{
				forceSendMessageFDVUnit = value;
				base.ForceSendMessageFDVUnit = Convert.ToBoolean(value);
			}
		}

		private bool IsSensorDefault { get; } = false;

		private bool? isSensor;
		[JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
		public bool? IsSensor
		{
			get => isSensor;
			set
			{
				isSensor = value;
				base.IsSensor = Convert.ToBoolean(value);
			}
		}

		private bool IsDatabaseCachingEnabledDefault { get; } = false;

		private bool? isDatabaseCachingEnabled;
		[JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
		public bool? IsDatabaseCachingEnabled
		{
			get => isDatabaseCachingEnabled;
			set
			{
				isDatabaseCachingEnabled = value;
				base.IsDatabaseCachingEnabled = Convert.ToBoolean(value);
			}
		}

		private bool IsTextOverlaySynchronizationEnabledDefault { get; } = false;

		private bool? isTextOverlaySynchronizationEnabled;
		[JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
		public bool? IsTextOverlaySynchronizationEnabled
		{
			get => isTextOverlaySynchronizationEnabled;
			set
			{
				isTextOverlaySynchronizationEnabled = value;
				base.IsTextOverlaySynchronizationEnabled = Convert.ToBoolean(value);
			}
		}

		/// <summary>
		/// This property and PusherConfiguration have no JsonProperty attribute, unlike their
		/// neighbours. Their null handling follows the serializer's own settings.
		/// </summary>
		private TransactionDumperConfiguration transactionDumperConfiguration;
		public TransactionDumperConfiguration TransactionDumperConfiguration
		{
			get => transactionDumperConfiguration;
			set
			{
				transactionDumperConfiguration = value;
				base.TransactionDumperConfiguration = value;
			}
        }

		private DeepBIPusherConfiguration pusherConfiguration;
		public DeepBIPusherConfiguration PusherConfiguration
		{
			get => pusherConfiguration;
			set
			{
				pusherConfiguration = value;
				base.PusherConfiguration = value;
			}
		}

		/// <summary>
		/// A field with no initializer, so BusinessDateRangeValidationEnabled falls back to false.
		/// </summary>
		private bool BusinessDateRangeValidationEnabledDefault;

		private bool? businessDateRangeValidationEnabled;
		[JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
		public bool? BusinessDateRangeValidationEnabled
        {
			get => businessDateRangeValidationEnabled;
			set
            {
				businessDateRangeValidationEnabled = value;
				base.BusinessDateRangeValidationEnabled = Convert.ToBoolean(value);
            }
        }

		private int? pastDaysAcceptingRange;
		[JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
		public int? PastDaysAcceptingRange
        {
			get => pastDaysAcceptingRange;
			set
            {
				pastDaysAcceptingRange = value;
				base.PastDaysAcceptingRange = Convert.ToInt32(value);
            }
        }

		private int? futureDaysAcceptingRange;
		[JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
		public int? FutureDaysAcceptingRange 
		{
			get => futureDaysAcceptingRange;
			set
			{
				futureDaysAcceptingRange = value;
				base.FutureDaysAcceptingRange = Convert.ToInt32(value);
			}
		}

		/// <summary>
		/// Returns the value only when it names a defined ParserType member, and null otherwise. A
		/// null input gives an empty string, which TryParse rejects. A number outside the enum,
		/// such as 99, still parses because TryParse accepts numeric strings, so the IsDefined
		/// check is what turns it into null. A defined member passes both checks and comes back
		/// unchanged.
		/// </summary>
		private ParserType? SetCorrectParserType(ParserType? type)
        {
			if (Enum.TryParse(type.ToString(), out ParserType parserTypeEnum))
			{
				if (Enum.IsDefined(typeof(ParserType), type) == true)
					return parserTypeEnum;
				else
					return null;
			}
			else
				return null;
		}

		/// <summary>
		/// Fills each of the eleven connection strings that is null or empty from the matching
		/// pattern getter, turning a null result into an empty string. Strings already set are
		/// kept, so an explicit connection string always beats the pattern. Both DBConnections and
		/// DBConnectionPatterns must be non-null, and both callers ensure this before calling. If a
		/// getter returns null, the entry becomes empty and will be filled again on the next call.
		/// </summary>
		private void SetDBConnectionsFromPatterns()
		{
			if (string.IsNullOrEmpty(this.DBConnections.ArchiveConnectionString))
				this.DBConnections.ArchiveConnectionString = this.DBConnectionPatterns.GetArchiveConnectionString() ?? string.Empty;
			if (string.IsNullOrEmpty(this.DBConnections.CommunicationConnectionString))
				this.DBConnections.CommunicationConnectionString = this.DBConnectionPatterns.GetCommunicationConnectionString() ?? string.Empty;
			if (string.IsNullOrEmpty(this.DBConnections.LaborConnectionString))
				this.DBConnections.LaborConnectionString = this.DBConnectionPatterns.GetLaborConnectionString() ?? string.Empty;
			if (string.IsNullOrEmpty(this.DBConnections.ObjectsConnectionString))
				this.DBConnections.ObjectsConnectionString = this.DBConnectionPatterns.GetObjectsConnectionString() ?? string.Empty;
			if (string.IsNullOrEmpty(this.DBConnections.SalesConnectionString))
				this.DBConnections.SalesConnectionString = this.DBConnectionPatterns.GetSalesConnectionString() ?? string.Empty;
			if (string.IsNullOrEmpty(this.DBConnections.ReportsConnectionString))
				this.DBConnections.ReportsConnectionString = this.DBConnectionPatterns.GetReportsConnectionString() ?? string.Empty;
			if (string.IsNullOrEmpty(this.DBConnections.ApplicationsConnectionString))
				this.DBConnections.ApplicationsConnectionString = this.DBConnectionPatterns.GetApplicationsConnectionString() ?? string.Empty;
			if (string.IsNullOrEmpty(this.DBConnections.ControllersConnectionString))
				this.DBConnections.ControllersConnectionString = this.DBConnectionPatterns.GetControllersConnectionString() ?? string.Empty;
			if (string.IsNullOrEmpty(this.DBConnections.CacheConnectionString))
				this.DBConnections.CacheConnectionString = this.DBConnectionPatterns.GetCacheConnectionString() ?? string.Empty;
			if (string.IsNullOrEmpty(this.DBConnections.OLAPConnectionString))
				this.DBConnections.OLAPConnectionString = this.DBConnectionPatterns.GetOLAPConnectionString() ?? string.Empty;
			if (string.IsNullOrEmpty(this.DBConnections.AlertsConnectionString))
				this.DBConnections.AlertsConnectionString = this.DBConnectionPatterns.GetAlertsConnectionString() ?? string.Empty;
		}

		/// <summary>
		/// Builds a new list: first the general entries, then this object's own entries merged onto
		/// them by Type. The list holds newly created elements, so Merge is never called on an
		/// element that belongs to the general configuration. For example, general types [A, B] and
		/// own types [B, C] give [A, B, C], where B is the general copy with the own B merged into
		/// it. A null general list is skipped. The own list must be non-null, which the caller
		/// guarantees.
		/// </summary>
		private IEnumerable<DBNotificationElement> MergeDBNotifications(IEnumerable<DBNotificationElement> generalDBNotifications)
		{
			List<DBNotificationElement> merged = new List<DBNotificationElement>();

			if (generalDBNotifications != null)
			{
				DBNotificationsUpdateOrInsert(merged, generalDBNotifications);
			}
			DBNotificationsUpdateOrInsert(merged, DBNotifications);

			return merged;
		}

		/// <summary>
		/// For each incoming element, finds the first target element with the same Type and calls
		/// Merge on it. If none matches, it appends a new element that carries only Type and
		/// Enabled. Two incoming elements with the same Type end up as one entry, because the
		/// second merges into the entry the first created. The cost grows with the product of the
		/// two list sizes.
		/// </summary>
		private void DBNotificationsUpdateOrInsert(List<DBNotificationElement> toNotifications, IEnumerable<DBNotificationElement> fromNotifications)
        {
			foreach (DBNotificationElement elementGeneral in fromNotifications)
			{
				bool found = false;
				foreach (DBNotificationElement elementMerged in toNotifications)
				{
					if (elementGeneral.Type == elementMerged.Type)
					{
						elementMerged.Merge(elementGeneral);
						found = true;
						break;
					}
				}
				if (!found)
				{
					DBNotificationElement elementToAdd = new DBNotificationElement
					{
						Type = elementGeneral.Type,
						Enabled = elementGeneral.Enabled
					};
					toNotifications.Add(elementToAdd);
				}
			}
		}

		/// <summary>
		/// For each setting, keeps this object's value, else takes the general configuration's,
		/// else the private default. Nested settings present on this object are merged with the
		/// general ones instead. general must be non-null, because its members are read without a
		/// check. Every assignment goes through the setters, so the base members are synced as
		/// values are filled. For example, TimerInterval null here and 500 in general gives 500;
		/// null in both gives 1000.
		/// </summary>
		public void CompleteFromGeneral(ParserPreConfiguration general)
		{
			// ParserType and Enabled never come from the general configuration: an unset type
			// becomes UNKNOWN and an unset flag becomes false.
			if (ParserType == null)
				ParserType = Parsers.ParserType.UNKNOWN;
			if (Enabled == null)
				Enabled = EnabledDefault;

			// Missing patterns are taken as a Clone of the general patterns rather than the same
			// reference. Existing patterns are merged in place with the general or default
			// patterns, and the return value of Merge is not used.
			if (DBConnectionPatterns == null)
				if (general.DBConnectionPatterns != null)
					DBConnectionPatterns = (DBConnectionPatterns)general.DBConnectionPatterns.Clone();
				else
					DBConnectionPatterns = DBConnectionPatternsDefault;
			else
				DBConnectionPatterns.Merge(general.DBConnectionPatterns ?? DBConnectionPatternsDefault);
			// A fresh DBConnections sets eight strings to empty. Cache, OLAP and Alerts keep the
			// type's own initial values, and the next step fills them if they are null or empty.
			// Patterns fill empty entries before the general connections are merged, so strings
			// derived from the already merged patterns are present when DBConnections.Merge runs.
			if (DBConnections == null)
			{
				DBConnections = new DBConnections
				{
					ArchiveConnectionString = string.Empty,
					CommunicationConnectionString = string.Empty,
					LaborConnectionString = string.Empty,
					ObjectsConnectionString = string.Empty,
					SalesConnectionString = string.Empty,
					ReportsConnectionString = string.Empty,
					ApplicationsConnectionString = string.Empty,
					ControllersConnectionString = string.Empty
				};
			}
			SetDBConnectionsFromPatterns();
            DBConnections.Merge(general.DBConnections ?? DBConnectionsDefault);

			// Strings checked with IsNullOrEmpty treat an empty value as unset and replace it.
			if (string.IsNullOrEmpty(DataInterfaceUri))
				DataInterfaceUri = general.DataInterfaceUri ?? DataInterfaceUriDefault;

			if (TimerInterval == null)
				TimerInterval = general.TimerInterval ?? TimerIntervalDefault;

			if (MaxReprocessNotificationDaysDiff == null)
				MaxReprocessNotificationDaysDiff = general.MaxReprocessNotificationDaysDiff ?? MaxReprocessNotificationDaysDiffDefault;

			if (DatabaseTimeout == null)
				DatabaseTimeout = general.DatabaseTimeout ?? DatabaseTimeoutDefault;

			if (DatabaseTimeoutInterval == null)
				DatabaseTimeoutInterval = general.DatabaseTimeoutInterval ?? DatabaseTimeoutIntervalDefault;

			if (DelayAfterDatabaseError == null)
				DelayAfterDatabaseError = general.DelayAfterDatabaseError ?? DelayAfterDatabaseErrorDefault;

			if (DatabaseConnectionTries == null)
				DatabaseConnectionTries = general.DatabaseConnectionTries ?? DatabaseConnectionTriesDefault;

			if (ParsingInterval == null)
				ParsingInterval = general.ParsingInterval ?? ParsingIntervalDefault;

			if (WaitingInterval == null)
				WaitingInterval = general.WaitingInterval ?? WaitingIntervalDefault;

			if (EnablePreserveSavedTransactions == null)
				EnablePreserveSavedTransactions = general.EnablePreserveSavedTransactions ?? EnablePreserveSavedTransactionsDefault;

			if (DeletePreservedTransactionsAfter == null)
				DeletePreservedTransactionsAfter = general.DeletePreservedTransactionsAfter ?? DeletePreservedTransactionsAfterDefault;

			if (VideoTimeOffset == null)
				VideoTimeOffset = general.VideoTimeOffset ?? VideoTimeOffsetDefault;

			if (TextOverlayVideoTimeOffset == null)
				TextOverlayVideoTimeOffset = general.TextOverlayVideoTimeOffset ?? TextOverlayVideoTimeOffsetDefault;

			// For each message group, a null group takes a Clone of the general group, or the
			// matching default. A present group is merged with the general or default group, and
			// the Merge result, cast back to MessagePreConfig, replaces it.
			if (Actions == null)
				if (general.Actions != null)
					Actions = (MessagePreConfig)general.Actions.Clone();
				else
					Actions = ActionsDefault;
			else
				Actions = (MessagePreConfig)Actions.Merge(general.Actions ?? ActionsDefault);
			if (CashOperations == null)
				if (general.CashOperations != null)
					CashOperations = (MessagePreConfig)general.CashOperations.Clone();
				else
					CashOperations = CashOperationsDefault;
			else
				CashOperations = (MessagePreConfig)CashOperations.Merge(general.CashOperations ?? CashOperationsDefault);
			if (TimeClocks == null)
				if (general.TimeClocks != null)
					TimeClocks = (MessagePreConfig)general.TimeClocks.Clone();
				else
					TimeClocks = TimeClocksDefault;
			else
				TimeClocks = (MessagePreConfig)TimeClocks.Merge(general.TimeClocks ?? TimeClocksDefault);
			if (Transactions == null)
				if (general.Transactions != null)
					Transactions = (MessagePreConfig)general.Transactions.Clone();
				else
					Transactions = TransactionsDefault;
			else
				Transactions = (MessagePreConfig)Transactions.Merge(general.Transactions ?? TransactionsDefault);
			if (Data == null)
				if (general.Data != null)
					Data = (MessagePreConfig)general.Data.Clone();
				else
					Data = DataDefault;
			else
				Data = (MessagePreConfig)Data.Merge(general.Data ?? DataDefault);
			if (Reports == null)
				if (general.Reports != null)
                    Reports = (MessagePreConfig)general.Reports.Clone();
				else
                    Reports = ReportsDefault;
			else
                Reports = (MessagePreConfig)Reports.Merge(general.Reports ?? ReportsDefault);

			if (string.IsNullOrEmpty(IdentificationPrefix))
				IdentificationPrefix = general.IdentificationPrefix ?? IdentificationPrefixDefault;
			if (string.IsNullOrEmpty(IdentificationNumber))
				IdentificationNumber = general.IdentificationNumber ?? IdentificationNumberDefault;

			// A null list takes a DeepCopy of the general list or the empty default. A present
			// list is rebuilt by MergeDBNotifications, with the general entries first.
			if (DBNotifications == null)
				if (general.DBNotifications != null)
					DBNotifications = general.DBNotifications.DeepCopy();
				else
					DBNotifications = DBNotificationsDefault;
			else
				DBNotifications = MergeDBNotifications(general.DBNotifications);

			// The general nullable value is copied as it is; it is non-null in that branch, so the
			// result is always set.
			if (EnableNewDataNotifications == null)
				if (general.EnableNewDataNotifications != null)
					EnableNewDataNotifications = general.EnableNewDataNotifications;
				else
					EnableNewDataNotifications = EnableNewDataNotificationsDefault;

			// These are compared with null only, so an empty URL or hub name already set here is
			// kept.
			if (ControlCenterServiceURL == null)
				ControlCenterServiceURL = general.ControlCenterServiceURL ?? ControlCenterServiceURLDefault;
			if (HubName == null)
				HubName = general.HubName ?? HubNameDefault;
			if (HubReconnectionTries == null)
				HubReconnectionTries = general.HubReconnectionTries ?? HubReconnectionTriesDefault;
			if (HubReconnectionDelay == null)
				HubReconnectionDelay = general.HubReconnectionDelay ?? HubReconnectionDelayDefault;
			if (ReconnectingDelayTime == null)
				ReconnectingDelayTime = general.ReconnectingDelayTime ?? ReconnectingDelayTimeDefault;
			if (UseWebSocket == null)
				UseWebSocket = general.UseWebSocket ?? UseWebSocketDefault;

			if (IsTextOverlaySupported == null)
				IsTextOverlaySupported = general.IsTextOverlaySupported ?? IsTextOverlaySupportedDefault;

			if (ForceSendMessageFDVUnit == null)
				ForceSendMessageFDVUnit = general.ForceSendMessageFDVUnit ?? ForceSendMessageFDVUnitDefault;

			if (IsSensor == null)
				IsSensor = general.IsSensor ?? IsSensorDefault;

			if (IsDatabaseCachingEnabled == null)
				IsDatabaseCachingEnabled = general.IsDatabaseCachingEnabled ?? IsDatabaseCachingEnabledDefault;

			if (IsTextOverlaySynchronizationEnabled == null)
				IsTextOverlaySynchronizationEnabled = general.IsTextOverlaySynchronizationEnabled ?? IsTextOverlaySynchronizationEnabledDefault;

			// The dumper and pusher follow the message-group pattern, except that their Clone and
			// Merge results are assigned without a cast.
			if(TransactionDumperConfiguration == null)
            {
				if(general.TransactionDumperConfiguration != null)
					TransactionDumperConfiguration = general.TransactionDumperConfiguration.Clone();
				else
					TransactionDumperConfiguration = TransactionDumperConfigurationDefault;
            }
			else
				TransactionDumperConfiguration = TransactionDumperConfiguration.Merge(general.TransactionDumperConfiguration ?? TransactionDumperConfigurationDefault);

			if (PusherConfiguration == null)
			{
				if (general.PusherConfiguration != null)
					PusherConfiguration = general.PusherConfiguration.Clone();
				else
					PusherConfiguration = PusherConfigurationDefault;
			}
			else
				PusherConfiguration = PusherConfiguration.Merge(general.PusherConfiguration ?? PusherConfigurationDefault);

			if (BusinessDateRangeValidationEnabled == null)
				BusinessDateRangeValidationEnabled = general.BusinessDateRangeValidationEnabled ?? BusinessDateRangeValidationEnabledDefault;

			// Both accepting ranges fall back to -1 when neither configuration sets them.
			if (PastDaysAcceptingRange == null)
				PastDaysAcceptingRange = general.PastDaysAcceptingRange ?? PastDaysAcceptingRangeDefault;

			if (FutureDaysAcceptingRange == null)
				FutureDaysAcceptingRange = general.FutureDaysAcceptingRange ?? FutureDaysAcceptingRangeDefault;
		}

		/// <summary>
		/// Fills every setting that is still null from the private defaults only, without merging;
		/// strings checked with IsNullOrEmpty are also replaced when empty. Values already set are
		/// left alone. As in CompleteFromGeneral, every assignment goes through the setters, so the
		/// base members stay in step.
		/// </summary>
		public void Correct()
		{
			if (ParserType == null)
				ParserType = Parsers.ParserType.UNKNOWN;
			if (Enabled == null)
				Enabled = EnabledDefault;

			// Here the default DBConnections instance itself is assigned, so
			// SetDBConnectionsFromPatterns then writes into that same object. No fresh instance is
			// built, unlike CompleteFromGeneral.
			if (DBConnectionPatterns == null)
				DBConnectionPatterns = DBConnectionPatternsDefault;
			if (DBConnections == null)
				DBConnections = DBConnectionsDefault;
			// Runs only after both the patterns and the connections have been made non-null just
			// above.
			SetDBConnectionsFromPatterns();

			if (string.IsNullOrEmpty(DataInterfaceUri))
				DataInterfaceUri = DataInterfaceUriDefault;

			if (TimerInterval == null)
				TimerInterval = TimerIntervalDefault;

			if (MaxReprocessNotificationDaysDiff == null)
				MaxReprocessNotificationDaysDiff = MaxReprocessNotificationDaysDiffDefault;

			if (DatabaseTimeout == null)
				DatabaseTimeout = DatabaseTimeoutDefault;

			if (DatabaseTimeoutInterval == null)
				DatabaseTimeoutInterval = DatabaseTimeoutIntervalDefault;

			if (DelayAfterDatabaseError == null)
				DelayAfterDatabaseError = DelayAfterDatabaseErrorDefault;

			if (DatabaseConnectionTries == null)
				DatabaseConnectionTries = DatabaseConnectionTriesDefault;

			if (ParsingInterval == null)
				ParsingInterval = ParsingIntervalDefault;

			if (WaitingInterval == null)
				WaitingInterval = WaitingIntervalDefault;

			if (EnablePreserveSavedTransactions == null)
				EnablePreserveSavedTransactions = EnablePreserveSavedTransactionsDefault;

			if (DeletePreservedTransactionsAfter == null)
				DeletePreservedTransactionsAfter = DeletePreservedTransactionsAfterDefault;

			if (VideoTimeOffset == null)
				VideoTimeOffset = VideoTimeOffsetDefault;

			if (TextOverlayVideoTimeOffset == null)
				TextOverlayVideoTimeOffset = TextOverlayVideoTimeOffsetDefault;

			// Null message groups get the matching default. Existing groups are not merged with
			// anything.
			if (Actions == null)
				Actions = ActionsDefault;
			if (CashOperations == null)
				CashOperations = CashOperationsDefault;
			if (TimeClocks == null)
				TimeClocks = TimeClocksDefault;
			if (Transactions == null)
				Transactions = TransactionsDefault;
			if (Data == null)
				Data = DataDefault;
			if (Reports == null)
				Reports = ReportsDefault;

			if (string.IsNullOrEmpty(IdentificationPrefix))
				IdentificationPrefix = IdentificationPrefixDefault;
			if (string.IsNullOrEmpty(IdentificationNumber))
				IdentificationNumber = IdentificationNumberDefault;

			if (DBNotifications == null)
				DBNotifications = DBNotificationsDefault;

			if(EnableNewDataNotifications == null)
				EnableNewDataNotifications = EnableNewDataNotificationsDefault;

			if (ControlCenterServiceURL == null)
				ControlCenterServiceURL = ControlCenterServiceURLDefault;
			if (HubName == null)
				HubName = HubNameDefault;
			if (HubReconnectionTries == null)
				HubReconnectionTries = HubReconnectionTriesDefault;
			if (HubReconnectionDelay == null)
				HubReconnectionDelay = HubReconnectionDelayDefault;
			if (ReconnectingDelayTime == null)
				ReconnectingDelayTime = ReconnectingDelayTimeDefault;
			if (UseWebSocket == null)
				UseWebSocket = UseWebSocketDefault;

			if (IsTextOverlaySupported == null)
				IsTextOverlaySupported = IsTextOverlaySupportedDefault;

			if (ForceSendMessageFDVUnit == null)
				ForceSendMessageFDVUnit = ForceSendMessageFDVUnitDefault;

			if (IsSensor == null)
				IsSensor = IsSensorDefault;

			if (IsDatabaseCachingEnabled == null)
				IsDatabaseCachingEnabled = IsDatabaseCachingEnabledDefault;

			if (IsTextOverlaySynchronizationEnabled == null)
				IsTextOverlaySynchronizationEnabled = IsTextOverlaySynchronizationEnabledDefault;

			if (TransactionDumperConfiguration == null)
				TransactionDumperConfiguration = TransactionDumperConfigurationDefault;

			if (PusherConfiguration == null)
				PusherConfiguration = PusherConfigurationDefault;

			if (BusinessDateRangeValidationEnabled == null)
				BusinessDateRangeValidationEnabled = BusinessDateRangeValidationEnabledDefault;

			if (PastDaysAcceptingRange == null)
				PastDaysAcceptingRange = PastDaysAcceptingRangeDefault;

			if (FutureDaysAcceptingRange == null)
				FutureDaysAcceptingRange = FutureDaysAcceptingRangeDefault;
		}
    }
}
