/*
 * Carries one parser's settings as read from JSON: process and parser identity, database
 * connections, timing values, one MessageConfig block per message type and the hub settings.
 * IsEnabled turns a MessageType into the Enabled flag of the matching block. MessageConfig keeps
 * nullable backing values so it can tell a value that was never set from one set to the default.
 * Its Merge relies on that to layer specific settings over general ones.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using PrisaZa.BriteFen.Objects.Parsers;
using PrisaZa.BriteFen.Objects.Messages;

namespace PrisaZa.BriteFen.Objects.Configurations
{
    public class ParserConfiguration
    {
        /// <summary>
        /// Both accepting ranges read as -1 rather than 0 when the JSON omits them.
        /// </summary>
        public int PastDaysAcceptingRange { get; set; } = -1;
        public int FutureDaysAcceptingRange { get; set; } = -1;

        // basic configuration
        public long ProcessID { get; set; }

        /// <summary>
        /// StringEnumConverter reads and writes ParserType by name, so the JSON holds text such as
        /// UNKNOWN rather than a number.
        /// </summary>
        [JsonConverter(typeof(StringEnumConverter))]
        public ParserType ParserType { get; set; }

        public bool Enabled { get; set; }

        public DBConnections DBConnections { get; set; }

        public string DataInterfaceUri { get; set; }

        public int TimerInterval { get; set; }

        public int DatabaseTimeout { get; set; }

        public int DatabaseTimeoutInterval { get; set; }

        public int DatabaseConnectionTries { get; set; }

        public int DelayAfterDatabaseError { get; set; }

        public int ParsingInterval { get; set; }

        public int WaitingInterval { get; set; }

        public int MaxReprocessNotificationDaysDiff { get; set; }

        public bool EnablePreserveSavedTransactions { get; set; }

        public int DeletePreservedTransactionsAfter { get; set; }

        public int VideoTimeOffset { get; set; }

        public int TextOverlayVideoTimeOffset { get; set; }

        // message configuration

        public MessageConfig Actions { get; set; }

        public MessageConfig CashOperations { get; set; }

        public MessageConfig Transactions { get; set; }

        public MessageConfig TimeClocks { get; set; }

        public MessageConfig Data { get; set; }

        public MessageConfig Reports { get; set; }

        public string IdentificationPrefix { get; set; }
        public string IdentificationNumber { get; set; }

        public IEnumerable<DBNotificationElement> DBNotifications { get; set; }

        public bool EnableNewDataNotifications { get; set; }

        public string ControlCenterServiceURL { get; set; }

        public string HubName { get; set; }

        public int HubReconnectionTries { get; set; }

        public int HubReconnectionDelay { get; set; }

        public int ReconnectingDelayTime { get; set; }

        public bool UseWebSocket { get; set; }
        public bool IsTextOverlaySupported { get; set; }

        public bool ForceSendMessageFDVUnit { get; set; }

        public bool IsSensor { get; set; }

        public bool IsDatabaseCachingEnabled { get; set; }
        public bool IsTextOverlaySynchronizationEnabled { get; set; }

        public DeepBIPusherConfiguration PusherConfiguration { get; set; }

        public TransactionDumperConfiguration TransactionDumperConfiguration { get; set; }
        public bool BusinessDateRangeValidationEnabled { get; set; }

        /// <summary>
        /// Each message type reads its own block, so a null block for the requested type throws
        /// NullReferenceException. Types not listed return false.
        /// </summary>
        public bool IsEnabled(MessageType mt)
        {
            switch (mt)
            {
                case MessageType.TRANSACTION: return Transactions.Enabled;
                case MessageType.ACTION: return Actions.Enabled;
                case MessageType.CASH_OPERATION: return CashOperations.Enabled; 
                case MessageType.TIME_CLOCK: return TimeClocks.Enabled;
                case MessageType.DATA: return Data.Enabled;
                case MessageType.REPORT: return Reports.Enabled;
                default: return false; 
            }
        }

        public override string ToString()
        {
            return $"[{GetType().Name}: ProcessID={ProcessID}, ParserType={ParserType}, Enabled={Enabled},Transactions={Transactions}, Actions={Actions}, CashOperations={CashOperations}, Data={Data}, Reports={Reports}...]";
        }
    }

    public class MessageConfig : ICloneable
    {
        /// <summary>
        /// This is non-public, so Newtonsoft's default contract skips it. Null means the flag was
        /// never set, and Enabled then reads as false.
        /// </summary>
        protected bool? _enabled { get; set; }
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public bool Enabled { 
            get {
                return _enabled ?? false;
            } 
            set {
                _enabled = value;
            } 
        }

        /// <summary>
        /// The row count follows the same pattern: null when never set, in which case Rows reports
        /// 100.
        /// </summary>
        protected int? _rows { get; set; }
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public int Rows {
            get
            {
                return _rows ?? 100;
            }
            set
            {
                _rows = value;
            }
        }

        /// <summary>
        /// Copies through the public getters, so both values are explicitly set in the clone. An
        /// unset Rows becomes 100, and a later Merge on the clone will no longer take the general
        /// values.
        /// </summary>
        public object Clone()
        {
            return new MessageConfig
            {
                Enabled = Enabled,
                Rows = Rows
            };
        }

        /// <summary>
        /// Builds a new config and leaves both inputs unchanged. Each value comes from this object
        /// when set, and otherwise from general's getter. For example, Enabled true and Rows unset
        /// here, with general Rows 250, gives Enabled true and Rows 250. If general's Rows is also
        /// unset, the result is 100. A null general throws when either value here is unset.
        /// </summary>
        public MessageConfig Merge(MessageConfig general)
        {
            MessageConfig mc = new MessageConfig();
            if (this._enabled != null)
            {
                mc.Enabled = this.Enabled;
            }
            else
            {
                mc.Enabled = general.Enabled;
            }
            if (this._rows != null)
            {
                mc.Rows = this.Rows;
            }
            else
            {
                mc.Rows = general.Rows;
            }
            return mc;
        }

        public override string ToString()
        {
            return $"[{GetType().Name}: Enabled={Enabled}, Rows={Rows}]";
        }
    }
}
