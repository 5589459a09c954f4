/*
 * Holds optional Enabled and Rows overrides for a message and resolves them against a general
 * MessageConfig, where null means "not set here". Merge fills each unset value from the general
 * config into a new object.
 */
using Newtonsoft.Json;

namespace PrisaZa.BriteFen.Objects.Configurations
{
    public class MessagePreConfig : MessageConfig
    {
        /// <summary>
        /// Null is skipped when serializing, so an unset override stays out of the JSON.
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public bool? Enabled
        {
            get { return _enabled; }
            set { _enabled = value; }
        }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public int? Rows
        {
            get { return _rows; }
            set { _rows = value; }
        }

        public object Clone()
        {
            var result = new MessagePreConfig
            {
                Enabled = Enabled,
                Rows = Rows
            };
            return result;
        }

        /// <summary>
        /// A value set here wins, and otherwise general's value is taken. For example, Rows 5 with
        /// general Rows 10 gives 5, and a null Enabled with general Enabled true gives true.
        /// </summary>
        public MessageConfig Merge(MessageConfig general)
        {
            var result = new MessagePreConfig();
            if (Enabled != null)
            {
                result.Enabled = Enabled;
            }
            else
            {
                result.Enabled = general.Enabled;
            }
            if (Rows != null)
            {
                result.Rows = Rows;
            }
            else
            {
                result.Rows = general.Rows;
            }
            return result;
        }

        public override string ToString()
        {
            return string.Format("[{0}: Enabled={1}, Rows={2}]", GetType().Name, Enabled, Rows);
        }
    }
}
